/*
 * Hands raw commands from a caller to a sending side and passes single replies back. PushCmd
 * clears stale replies and queues the command, then polls every 50 ms, for up to about 8 seconds,
 * until the sending side sets CommandSent. PopCmd takes the next command, or null when none is
 * queued. The reply queue keeps at most one response, and FlushReply preserves a reply with
 * Bootloader status. The mode, media id, button, stop and stopped values each have their own lock
 * object, so access to one does not block the others.
 */
using System;
using System.Collections;
using System.Threading;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Jalsavex.IDBlue.Common.Commands;
using Jalsavex.IDBlue.Common.Utils;

namespace Jalsavex.IDBlue.Lowlevel
{
    internal class SyncedCommandBuffer
	{
		/// <summary>
		/// Milliseconds PushCmd keeps waiting for CommandSent before it stops waiting.
		/// </summary>
		private const int TransmitTimeout = 8000;

		private bool _commandSent = false;
		public bool CommandSent
		{
			get
			{
				return _commandSent;
			}
			set
			{ 
				_commandSent = value;
			}
		}

		/// <summary>
		/// PushCmd enqueues and PopCmd dequeues under SyncRoot.
		/// </summary>
		public Queue cmds = new Queue();
		private Queue reply = new Queue();

		private object objStop = new object();
		private object objStopped = new object();
		private object buttonPressedObj = new object();
		private object accessModeObj = new object();
		private object mediaIdObj = new object();
        private Logging log;

        public SyncedCommandBuffer()
		{
            log = Logging.Instance;
		}

		private ConnectedOpMode accessMode;
		public ConnectedOpMode AccessMode 
		{
			get 
			{
				ConnectedOpMode mode;
				lock (accessModeObj) 
				{
					mode = accessMode;
				}
				return mode;
			}
			set 
			{ 
				lock (accessModeObj)
				{
					accessMode = value;	
				}
			}
		}

		private string mId;

		public string mediaId 
		{
			get 
			{
				string id;
				lock (mediaIdObj) 
				{
					id = mId;
				}
				return id;
			}
			set 
			{ 
				lock (mediaIdObj)
				{
					mId = value;					
				}
			}
		}

		private bool buttonPressed;
		public bool ButtonPressed
		{
			get
			{
				bool val;
				lock (buttonPressedObj)
					val = buttonPressed;
				return val;
			}
			set
			{
				lock (buttonPressedObj)
					buttonPressed = value;
			}
		}

		public void PushCmd(Command cmd)
		{
			// Runs before the enqueue so a reply left from an earlier command is not taken as this
			// command's reply.
			FlushReply();
			// Resetting the flag first stops a true left over from the last command from ending
			// this wait at once.
			CommandSent = false;

			lock (cmds.SyncRoot)
			{
				cmds.Enqueue(cmd);
			}
			
			// This code forces the command thread to wait until
			// the cmd is sent, which it will signal by changing
			// CommandSent to true
			DateTime start = DateTime.Now;
			bool timeout = false;
			
			// Returns the same way after a send or a timeout. Because the sleep follows the check,
			// the wait can run about 50 ms past TransmitTimeout.
			while (!timeout)
			{
				if (CommandSent == true)
				{
					return;
				}
				TimeSpan diff = (DateTime.Now).Subtract(start);
                if (diff.TotalMilliseconds > TransmitTimeout)
				{
					timeout = true;
				}
				Thread.Sleep(50);
			}
		}

		public Command PopCmd()
		{
			Command ret = null;
			// Returns null when the queue is empty, so the sender can poll without blocking.
			lock (cmds.SyncRoot)
			{
				if (cmds.Count > 0)
					ret = (Command)cmds.Dequeue();
			}
			return ret;			
		}

        public void PushReply(Response rep)
        {
            // Any older reply, including one with Bootloader status, is dropped so the queue holds
            // only the newest.
            lock (reply.SyncRoot)
            {
                // ensure only one response is in the queue
                if (reply.Count > 0)
                {
                    reply.Clear();
                }

                reply.Enqueue(rep);
            }
        }

        public Response PopReply()
		{
            Response ret = null;
			lock (reply.SyncRoot)
			{
                if (reply.Count > 0)
                    ret = (Response)reply.Dequeue();
            }
			return ret;
		}

        public void FlushReply()
        {
            Response bootcmd;
            lock (reply.SyncRoot)
            {
                // Keeps only the first reply with Bootloader status and discards all others; with
                // none, the queue ends empty.
                bootcmd = null;
                // we MUST preserve bootloader reply packet
                // as we send boot commands w/o flushing the input thread
                // Note: this boot assumption is that even the bootload byte
                // is stuck in the input stream w/ boot reply
                foreach (Response rep in reply)
                {
                    if (rep.Status == CommandStatus.Bootloader)
                    {
                        bootcmd = rep;
                        break;
                    }
                }

                reply.Clear();

                if (bootcmd != null)
                    reply.Enqueue(bootcmd);
            }
        }
		/// <summary>
		/// Stop and Stopped use separate lock objects, and their backing fields are declared at the
		/// end of the class.
		/// </summary>
		public bool Stop
		{
			get
			{
				bool val;
				lock(objStop)
                    val = stop;
				return val;
			}
			set
			{
				lock(objStop)
					stop = value;
			}
		}
		public bool Stopped
		{
			get
			{
				bool val;
				lock(objStopped)
                    val = stopped;
				return val;
			}
			set
			{
				lock(objStopped)
					stopped = value;
			}
		}
		private bool stop;
		private bool stopped;
    }

    /// <summary>
    /// Carries one raw request; the constructor keeps the given array itself, not a copy.
    /// </summary>
    internal class Command
    {
        public byte[] Data;

        public Command()
        {
        }

        public Command(byte[] d)
        {
            Data = d;
        }
    }
}
