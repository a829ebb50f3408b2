using System;
using System.Threading;
using System.Windows.Forms;
using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.Manager.Data;

namespace IDBlue.Manager.Util
{
	/// <summary>
	/// The firmware being uploaded and how far it has got. ibf is the loaded .ibf file; setting it
	/// splits its image into the pages the upload sends.
	/// </summary>
	public class BootloadData : BootloaderData
	{
		public event EventHandler ActivityTextChanged;
		private string activityText = string.Empty;
		private volatile bool stopOperation;

		public FirmwareData ibf
		{
			get { return Firmware; }
			set
			{
				Firmware = value;
				LoadPages();
			}
		}

		public string ActivityText
		{
			get { return activityText; }
			set
			{
				activityText = value;
				if (ActivityTextChanged != null)
					ActivityTextChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Set to ask a running upload to stop before its next page.
		/// </summary>
		public bool StopOperation
		{
			get { return stopOperation; }
			set { stopOperation = value; }
		}
	}

	/// <summary>
	/// Uploads firmware to the connected IDBlue through its bootloader, in the exchange the desktop
	/// Manager's FirmwareControl speaks: start, synchronise, then each page that holds data as
	/// address, 256 bytes and checksum, answered OK, verify or checksum failure, or a boot notify
	/// that asks for another pass; the end address, then power down. Its events are raised on the
	/// owner form's thread.
	/// </summary>
	public class Bootloader
	{
		private const byte OK = 0x21, BOOT_NOTIFY = 0x3C, BOOT_ACK = 0x3E;
		private const int MAX_ERRORS = 4;

		public event EventHandler BootloadSuccess;
		public event EventHandler BootloadFailed;
		public event EventHandler BootloadCanceled;

		private Form owner;
		private IDBlueNET idblue;
		private BootloadData data = new BootloadData();

		public Bootloader(Form owner, IDBlueNET idblue)
		{
			this.owner = owner;
			this.idblue = idblue;
		}

		public BootloadData Data
		{
			get { return data; }
		}

		/// <summary>
		/// Runs the whole upload on the calling (worker) thread. A failure raises BootloadFailed
		/// and is rethrown.
		/// </summary>
		public void BootLoaderThread()
		{
			DeviceManagement management = idblue.Management;
			try
			{
				if (data.ibf == null)
					throw new Exception("Please load a firmware file.");
				Activity("Entering bootloader ...");
				if (management.EnterBootloaderMode() != ErrorCode.Success)
					throw new Exception("The device did not enter bootloader mode.");
				data.State = BootloaderState.Bootloading;
				management.Flush();
				management.Write(new byte[] { 0x30, 0, 0, 0x30 });
				bool done = false;
				while (!done)
				{
					Activity("Synchronizing ...");
					data.State = BootloaderState.Synchronizing;
					Synch(management);
					data.State = BootloaderState.Bootloading;
					Activity("Writing firmware ...");
					done = SendPages(management);
				}
				if (data.State == BootloaderState.Cancelled)
				{
					management.LeaveBootloaderMode();
					Raise(BootloadCanceled);
					return;
				}
				management.Write(new byte[] { 0xFF, 0xFF });
				management.Flush();
				data.State = BootloaderState.Idle;
				management.LeaveBootloaderMode();
				idblue.PowerDown();
				idblue.Disconnect();
				Raise(BootloadSuccess);
			}
			catch (Exception)
			{
				data.State = BootloaderState.Idle;
				management.LeaveBootloaderMode();
				Raise(BootloadFailed);
				throw;
			}
		}

		/// <summary>
		/// Waits for OK, answering a boot notify with an ack; four read or write errors end the
		/// wait.
		/// </summary>
		private void Synch(DeviceManagement management)
		{
			byte[] buffer = new byte[1];
			int errors = 0;
			while (errors < MAX_ERRORS)
			{
				int read = 0;
				try
				{
					read = management.Read(buffer, 1);
					if (read > 0 && buffer[0] == BOOT_NOTIFY)
						management.Write(new byte[] { BOOT_ACK });
				}
				catch (Exception)
				{
					errors++;
				}
				if (read > 0 && buffer[0] == OK)
					break;
			}
			management.Flush();
		}

		/// <summary>
		/// One pass over the pages up to the highest that holds data. Returns false when the
		/// device asked for another pass; a cancel ends the pass as done.
		/// </summary>
		private bool SendPages(DeviceManagement management)
		{
			BootloaderPage[] pages = data.Pages;
			int uppermost = 0;
			for (int i = 0; i < pages.Length; i++)
				if (!pages[i].Clean)
					uppermost = i;
			bool again = false;
			int errors = 0;
			for (int page = 0; page <= uppermost; )
			{
				if (data.StopOperation)
				{
					data.State = BootloaderState.Cancelled;
					return true;
				}
				if (errors >= MAX_ERRORS)
					throw new Exception("Too many errors occured during update process");
				Progress(uppermost > 0 ? page * 100 / uppermost : 0);
				if (pages[page].Clean)
				{
					page++;
					continue;
				}
				uint addr = pages[page].StartAddress;
				management.Flush();
				management.Write(new byte[] { (byte)((addr & 0xFF00) >> 8), (byte)(addr & 0xFF) });
				Thread.Sleep(100);
				management.Write(pages[page].Data);
				Thread.Sleep(100);
				management.Write(new byte[] { pages[page].Checksum });
				Thread.Sleep(100);
				switch (ReadReply(management))
				{
					case OK:
						page++;
						break;
					case BOOT_NOTIFY:
						// the device restarted its boot: another pass follows this one
						again = true;
						break;
					default:
						// a verify or checksum failure, or no answer: the page is sent again
						errors++;
						break;
				}
				management.Flush();
			}
			Progress(100);
			return !again;
		}

		/// <summary>
		/// The device's answer to a page, waited for up to 250 ms; 0 when none came.
		/// </summary>
		private byte ReadReply(DeviceManagement management)
		{
			byte[] buffer = new byte[1];
			for (int wait = 0; wait < 50; wait++)
			{
				if (management.BytesAvailable > 0 && management.Read(buffer, 1) > 0)
					return buffer[0];
				Thread.Sleep(5);
			}
			return 0;
		}

		private void Activity(string text)
		{
			owner.Invoke(new MethodInvoker(delegate { data.ActivityText = text; }));
		}

		private void Progress(int percent)
		{
			owner.Invoke(new MethodInvoker(delegate { data.Progress = percent; }));
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
				owner.Invoke(handler, new object[] { this, EventArgs.Empty });
		}
	}
}
