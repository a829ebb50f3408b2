/*
 * Runs the IDBlue library on its Bluetooth connection method against one simulated reader. The
 * fixture sets BM_DLL_READERS to the reader's address, an equals sign and whatever Sim.Start(0)
 * returned, before the library object is created, and then points the library at that address. All
 * three tests share that one fixture, so each attaches its event handlers before acting and
 * detaches them at the end. Each test also sets the PIN it needs rather than relying on what an
 * earlier test left.
 */
using System;
using System.Threading;
using Jalsavex.IDBlue;
using ReaderSimulator;
using Xunit;

namespace Tests
{
    /// <summary>A simulated reader in Bluetooth range and the library on the Bluetooth method (the Baracoda stack).</summary>
    public sealed class BluetoothFixture : IDisposable
    {
        public const string Address = "00:11:22:33:44:66";
        public readonly SimulatedReader Sim = new SimulatedReader("Dock 7", "5678");
        public readonly IDBlueNET Reader;

        public BluetoothFixture()
        {
            Environment.SetEnvironmentVariable("BM_DLL_READERS", Address + "=" + Sim.Start(0));
            Reader = Ui.Run(() => new IDBlueNET(IDBlueConnectionMethod.Bluetooth));
            Reader.Device = Address;
        }

        public void Dispose()
        {
            Reader.Dispose();
            Sim.Dispose();
        }
    }

    public class BluetoothTests : IClassFixture<BluetoothFixture>
    {
        readonly BluetoothFixture f;

        public BluetoothTests(BluetoothFixture fixture)
        {
            f = fixture;
        }

        [Fact]
        public void Search_lists_the_readers_in_range()
        {
            ManualResetEvent done = new ManualResetEvent(false);
            SearchComplete onDone = delegate { done.Set(); };
            f.Reader.OnSearchComplete += onDone;
            // StartDeviceSearch only starts the search; the device list is read after
            // OnSearchComplete fires, and the wait is bounded at five seconds.
            Assert.True(f.Reader.StartDeviceSearch());
            Assert.True(done.WaitOne(5000));
            f.Reader.OnSearchComplete -= onDone;
            // Assert.Single requires exactly one reader in range: the simulator registered under
            // Address, with the name it was built with.
            Device found = Assert.Single(f.Reader.GetDevices());
            Assert.Equal("Dock 7", found.Name);
            Assert.Equal(BluetoothFixture.Address, found.AddressStr);
        }

        [Fact]
        public void A_wrong_pin_is_refused()
        {
            ManualResetEvent failed = new ManualResetEvent(false);
            DeviceEvent onFailed = delegate { failed.Set(); };
            f.Reader.OnConnectFailed += onFailed;
            // The simulator was built with PIN 5678, so 0000 must be refused. BeginConnection
            // still returns Success, and the refusal arrives later through OnConnectFailed.
            f.Reader.PIN = "0000";
            Assert.Equal(ErrorCode.Success, f.Reader.BeginConnection());
            Assert.True(failed.WaitOne(5000));
            f.Reader.OnConnectFailed -= onFailed;
            Assert.False(f.Reader.ReaderActivated);
        }

        [Fact]
        public void Connect_talk_trigger_and_disconnect()
        {
            ManualResetEvent activated = new ManualResetEvent(false), deactivated = new ManualResetEvent(false), tagRead = new ManualResetEvent(false);
            DeviceActivated onActivated = delegate { activated.Set(); };
            DeviceDeactivated onDeactivated = delegate { deactivated.Set(); };
            AsyncTagID onTag = delegate { tagRead.Set(); };
            f.Reader.OnDeviceActivated += onActivated;
            f.Reader.OnDeviceDeactivated += onDeactivated;
            f.Reader.OnAsyncTagID += onTag;
            // The PIN is set back to the simulator's PIN because the fixture is shared and the
            // wrong-PIN test may have run first.
            f.Reader.PIN = "5678";
            Assert.Equal(ErrorCode.Success, f.Reader.BeginConnection());
            Assert.True(activated.WaitOne(5000));

            IDBlueStatus status;
            Assert.Equal(ErrorCode.Success, f.Reader.GetStatus(out status));
            Assert.Equal(f.Sim.Firmware, status.FirmwareVersion);

            // The eight ID bytes come back in AsyncData.TagId as uppercase hex pairs in the same
            // order: E0, 04, 01, 00, AB, CD, EF, 01 give E0040100ABCDEF01.
            f.Sim.PresentTag(new byte[] { 0xE0, 4, 1, 0, 0xAB, 0xCD, 0xEF, 1 }, 1);
            // The tag is placed and TAGID mode is set before the trigger is pressed, so the press
            // raises OnAsyncTagID.
            Assert.Equal(ErrorCode.Success, f.Reader.SetConnectedMode(ConnectedOpMode.TAGID));
            f.Sim.PressTrigger();
            Assert.True(tagRead.WaitOne(5000));
            Assert.Equal("E0040100ABCDEF01", f.Reader.AsyncData.TagId);

            // Disconnect returns at once, while the deactivation itself is awaited through
            // OnDeviceDeactivated.
            Assert.Equal(ErrorCode.Success, f.Reader.Disconnect());
            Assert.True(deactivated.WaitOne(5000));
            Assert.False(f.Reader.ReaderActivated);
            f.Reader.OnDeviceActivated -= onActivated;
            f.Reader.OnDeviceDeactivated -= onDeactivated;
            f.Reader.OnAsyncTagID -= onTag;
        }
    }
}
