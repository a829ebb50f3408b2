/*
 * Runs the IDBlueNET reader API against an in-process simulated reader and checks each answer
 * against the simulator's state. Each test gets the reader and simulator from the injected
 * ReaderFixture. It changes the simulator directly (presents or removes a tag, seeds the tag
 * store, presses the trigger) and then asserts on the ErrorCode and data that the reader returns.
 * Tests in the "reader" collection share one fixture, so a test that changes handlers or modes
 * sets them back. ReaderTimeoutTests builds its own fixture so it can stop the simulator without
 * affecting the others.
 */
using System;
using System.Collections;
using System.Threading;
using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;
using ReaderSimulator;
using Xunit;

namespace Tests
{
    /// <summary>The reader jobs through IDBlueNET with the Serial method against the simulated reader.</summary>
    [Collection("reader")]
    public class SerialReaderTests
    {
        /// <summary>
        /// The tag presented in most tests; its bytes printed as uppercase hex give the id
        /// "E004010012345678" that several tests expect.
        /// </summary>
        static readonly byte[] TagId = { 0xE0, 0x04, 0x01, 0x00, 0x12, 0x34, 0x56, 0x78 };
        readonly ReaderFixture f;

        public SerialReaderTests(ReaderFixture fixture)
        {
            f = fixture;
            // xUnit builds a new instance for each test, so this puts the tag back in the field
            // even after a test has removed it.
            f.Sim.PresentTag(TagId, 1);
        }

        [Fact]
        public void Scan_reads_the_tag_id_and_reports_an_empty_field()
        {
            SelectMediaObject tag;
            Assert.Equal(ErrorCode.Success, f.Reader.ScanMediaId(out tag));
            Assert.Equal("E004010012345678", tag.MediaIDToString());

            f.Sim.RemoveTag();
            // With the tag removed, the same scan must report MediaNotFound rather than return
            // stale data.
            Assert.Equal(ErrorCode.MediaNotFound, f.Reader.ScanMediaId(out tag));
        }

        [Fact]
        public void Blocks_are_written_read_and_locked()
        {
            Assert.Equal(ErrorCode.Success, f.Reader.WriteBlock(2, new Block(new byte[] { 1, 2, 3, 4 })));
            Block block;
            Assert.Equal(ErrorCode.Success, f.Reader.ReadBlock(2, out block));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, block.Data);

            ArrayList blocks = new ArrayList { new Block(new byte[] { 5, 6, 7, 8 }), new Block(new byte[] { 9, 10, 11, 12 }) };
            Assert.Equal(ErrorCode.Success, f.Reader.WriteBlocks(4, blocks));
            ArrayList read;
            // Reads two blocks starting at block 4, so read[1] is block 5, which holds the second
            // block written above.
            Assert.Equal(ErrorCode.Success, f.Reader.ReadBlocks(4, 2, out read));
            Assert.Equal(new byte[] { 9, 10, 11, 12 }, ((Block)read[1]).Data);

            Assert.Equal(ErrorCode.Success, f.Reader.LockBlock(6));
            // Block 6 was locked just before, so writing it must fail with WriteFailed.
            Assert.Equal(ErrorCode.WriteFailed, f.Reader.WriteBlock(6, new Block(new byte[] { 1, 1, 1, 1 })));
            // A block past the tag's memory is refused with a NACK.
            Assert.NotEqual(ErrorCode.Success, f.Reader.ReadBlock(200, out block));
        }

        [Fact]
        public void Properties_and_configuration_are_set_saved_and_restored()
        {
            f.Reader.BuzzerEnabled = false;
            Assert.False(f.Reader.BuzzerEnabled);
            // The legacy buzzer commands read back what they set.
            bool buzzer;
            Assert.Equal(ErrorCode.Success, f.Reader.SetBuzzer(true));
            Assert.Equal(ErrorCode.Success, f.Reader.GetBuzzer(out buzzer));
            Assert.True(buzzer);
            // Continuous scan is switched back off after the check so the shared reader does not
            // keep scanning in later tests.
            f.Reader.ContinuousScanEnabled = true;
            Assert.True(f.Reader.ContinuousScanEnabled);
            f.Reader.ContinuousScanEnabled = false;
            f.Reader.DuplicateElimination = 1300;
            // The reader does not keep the value as written: 1300 reads back as 1250.
            Assert.Equal(1250, f.Reader.DuplicateElimination);

            Configuration conf;
            Assert.Equal(ErrorCode.Success, f.Reader.GetSessionConfig(out conf));
            // Saves the settings as they stand before DisconnectedMode is changed, so
            // RestoreDefaults below can bring back TAG_VERIFY.
            Assert.Equal(ErrorCode.Success, f.Reader.SaveDefaults());
            conf.DisconnectedMode = DisconnectedOpMode.TAG_STORE;
            Assert.Equal(ErrorCode.Success, f.Reader.SetSessionConfig(conf));
            Assert.Equal(DisconnectedOpMode.TAG_STORE, f.Reader.DisconnectedMode);
            Assert.Equal(ErrorCode.Success, f.Reader.RestoreDefaults());
            Assert.Equal(DisconnectedOpMode.TAG_VERIFY, f.Reader.DisconnectedMode);
        }

        [Fact]
        public void Bluetooth_name_and_pin_are_set_and_read()
        {
            string name, pin;
            Assert.Equal(ErrorCode.Success, f.Reader.Management.SetName("Warehouse 2"));
            Assert.Equal(ErrorCode.Success, f.Reader.Management.GetName(out name));
            Assert.Equal("Warehouse 2", name);
            Assert.Equal(ErrorCode.Success, f.Reader.Management.SetPinCode("4321"));
            Assert.Equal(ErrorCode.Success, f.Reader.Management.GetPinCode(out pin));
            Assert.Equal("4321", pin);
        }

        [Fact]
        public void Clock_is_set_and_read()
        {
            DateTime set = new DateTime(2025, 6, 1, 8, 30, 0);
            Assert.Equal(ErrorCode.Success, f.Reader.SetTime(set));
            DateTime read;
            Assert.Equal(ErrorCode.Success, f.Reader.GetTime(out read));
            // The range allows up to five seconds for the clock to run on between SetTime and
            // GetTime.
            Assert.InRange(read, set, set.AddSeconds(5));
        }

        [Fact]
        public void Tag_store_is_counted_listed_and_cleared()
        {
            // The record goes straight into the simulator's store, so the count and list below
            // come only from what the reader reports about it.
            f.Sim.Store.Add(new StoredTag { Time = new DateTime(2026, 3, 4, 5, 6, 7), Uid = TagId, Type = 1 });
            int count;
            Assert.Equal(ErrorCode.Success, f.Reader.GetTagCount(out count));
            Assert.Equal(1, count);
            Tag[] tags;
            Assert.Equal(ErrorCode.Success, f.Reader.GetTagList(out tags));
            Assert.Equal("E004010012345678", tags[0].Id);
            Assert.Equal(new DateTime(2026, 3, 4, 5, 6, 7), tags[0].Timestamp);
            Assert.Equal(ErrorCode.Success, f.Reader.ClearTagList());
            Assert.Equal(ErrorCode.Success, f.Reader.GetTagCount(out count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void Status_reports_the_firmware()
        {
            IDBlueStatus status;
            Assert.Equal(ErrorCode.Success, f.Reader.GetStatus(out status));
            Assert.Equal(f.Sim.Firmware, status.FirmwareVersion);
            Assert.Equal(f.Sim.Battery, status.BatteryLevel);
        }

        [Fact]
        public void Trigger_raises_the_event_of_the_connected_mode()
        {
            ManualResetEvent tagRead = new ManualResetEvent(false), pressed = new ManualResetEvent(false);
            string seen = null;
            // The handler copies the tag id from AsyncData and signals the wait below, because the
            // event arrives asynchronously from the simulated trigger.
            AsyncTagID onTag = delegate { seen = f.Reader.AsyncData.TagId; tagRead.Set(); };
            ButtonPressed onButton = delegate { pressed.Set(); };
            f.Reader.OnAsyncTagID += onTag;
            f.Reader.OnAsyncButtonPress += onButton;
            try
            {
                Assert.Equal(ErrorCode.Success, f.Reader.SetConnectedMode(ConnectedOpMode.TAGID));
                f.Sim.PressTrigger();
                // Waits at most five seconds; a missing event fails the test instead of hanging
                // it.
                Assert.True(tagRead.WaitOne(5000));
                Assert.Equal("E004010012345678", seen);

                Assert.Equal(ErrorCode.Success, f.Reader.SetConnectedMode(ConnectedOpMode.REACTIVE));
                f.Sim.PressTrigger();
                Assert.True(pressed.WaitOne(5000));
            }
            finally
            {
                // The handlers are removed even when an assert fails, so they cannot fire during
                // later tests on the shared reader.
                f.Reader.OnAsyncTagID -= onTag;
                f.Reader.OnAsyncButtonPress -= onButton;
            }
        }

        [Fact]
        public void Bootloader_takes_pages_and_refuses_a_bad_checksum()
        {
            DeviceManagement m = f.Reader.Management;
            Assert.Equal(ErrorCode.Success, m.EnterBootloaderMode());
            try
            {
                // Discards any bytes already waiting so that the next ReadByte sees only the reply
                // to this write.
                m.Flush();
                m.Write(new byte[] { 0x30, 0, 0, 0x30 });
                Assert.Equal(0x21, ReadByte(m));

                // The record is 259 bytes: a leading byte of 1, a zero byte, 256 data bytes
                // holding 0 to 255, and a checksum byte.
                byte[] record = new byte[259];
                record[0] = 0x01;
                for (int i = 0; i < 256; i++) record[2 + i] = (byte)i;
                // The checksum is the XOR of the first 258 bytes, kept in the last byte.
                for (int i = 0; i < 258; i++) record[258] ^= record[i];
                // Flipping every bit makes the checksum wrong, and the reader must answer 0x40
                // instead of 0x21; the next flip restores it.
                record[258] ^= 0xFF;
                m.Write(record);
                Assert.Equal(0x40, ReadByte(m));
                record[258] ^= 0xFF;
                m.Write(record);
                Assert.Equal(0x21, ReadByte(m));
                m.Write(new byte[] { 0xFF, 0xFF });
            }
            finally
            {
                // Runs even when an assert fails, so the reader is not left in bootloader mode for
                // the other tests.
                m.LeaveBootloaderMode();
            }
            // Data byte 255 of the accepted record carries the value 255, which must now sit at
            // index 255 of page 1 in the simulator.
            Assert.Equal(255, f.Sim.FirmwarePages[1][255]);
            IDBlueStatus status;
            // A successful status call shows the reader answers normal commands again after
            // leaving the bootloader.
            Assert.Equal(ErrorCode.Success, f.Reader.GetStatus(out status));
        }

        /// <summary>
        /// Polls up to 200 times with 10 ms sleeps, about two seconds in all, and returns the first
        /// byte read, or -1 if none arrives.
        /// </summary>
        static int ReadByte(DeviceManagement m)
        {
            byte[] b = new byte[1];
            for (int i = 0; i < 200; i++)
            {
                if (m.BytesAvailable > 0 && m.Read(b, 1) == 1) return b[0];
                Thread.Sleep(10);
            }
            return -1;
        }
    }

    public class ReaderTimeoutTests
    {
        [Fact]
        public void A_silent_reader_times_out()
        {
            using (ReaderFixture f = new ReaderFixture())
            {
                // Stopping the simulator leaves the reader without any reply, so the status
                // request must time out with CommandFailed.
                f.Sim.Dispose();
                IDBlueStatus status;
                Assert.Equal(ErrorCode.CommandFailed, f.Reader.GetStatus(out status));
            }
        }
    }
}
