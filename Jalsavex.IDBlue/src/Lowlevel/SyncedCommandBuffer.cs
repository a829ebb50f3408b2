/*
 * Passes commands and replies between threads through two locked queues. PushCmd clears stale
 * replies, queues a command and polls until something sets CommandSent or about eight seconds
 * pass, while PopCmd hands queued commands out in order and returns null when none are waiting.
 * PushReply replaces any reply still held, so the reply queue never holds more than one entry, and
 * PopReply takes it. The mode, media ID, button and stop values are each guarded by their own lock
 * object.
 */
using Jalsavex.IDBlue.Common.Commands.Responses;
using System;
using System.Collections;
using System.Threading;

namespace Jalsavex.IDBlue.Lowlevel
{
    class SyncedCommandBuffer
    {
        /// <summary>
        /// Milliseconds PushCmd waits for CommandSent before giving up.
        /// </summary>
        const int TransmitTimeout = 8000;
        object accessModeObj = new object();

        ConnectedOpMode accessMode;
        public ConnectedOpMode AccessMode
        {
            set
            {
                lock (accessModeObj)
                {
                    accessMode = value;
                }
            }
            get
            {
                lock (accessModeObj)
                {
                    return accessMode;
                }
            }
        }

        // buffers
        public Queue cmds = new Queue();
        /// <summary>
        /// Holds at most one reply, because both places that enqueue into it clear it first.
        /// </summary>
        Queue reply = new Queue();

        bool _commandSent = false; // true if command has been sent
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

        bool stop = false;
        bool stopped = false;
        object objStop = new object();
        object objStopped = new object();

        bool buttonPressed = false;
        object buttonPressedObj = new object();

        Common.Utils.Logging log = null;

        public SyncedCommandBuffer()
        {
            log = Common.Utils.Logging.Instance;
        }

        object mediaIdObj = new object();
        string mId;
        public string mediaId
        {
            get
            {
                lock (mediaIdObj)
                {
                    return mId;
                }
            }
            set
            {
                lock (mediaIdObj)
                {
                    mId = value;
                }
            }
        }

        public bool ButtonPressed
        {
            get
            {
                lock (buttonPressedObj)
                {
                    return buttonPressed;
                }
            }
            set
            {
                lock (buttonPressedObj)
                {
                    buttonPressed = value;
                }
            }
        }

        /// <summary>
        /// Flushes replies first so that a reply to an earlier command is not read as this one's,
        /// and clears CommandSent before queuing so that an old true value cannot end the wait
        /// early. It polls every 50 ms, so a timeout returns after roughly 8000–8050 ms without
        /// signalling anything and without removing the command from the queue.
        /// </summary>
        public void PushCmd(Command cmd)
        {
            FlushReply();

            CommandSent = false;
            lock (cmds.SyncRoot)
            {
                cmds.Enqueue(cmd);
            }

            // Wait for command to send 
            DateTime start = DateTime.Now;

            bool done = false;
            while (!done)
            {
                if (CommandSent)
                    return;

                TimeSpan delta = DateTime.Now.Subtract(start);

                if (delta.TotalMilliseconds > TransmitTimeout)
                    done = true;

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Returns the oldest queued command, or null when the queue is empty, so callers can poll
        /// without blocking.
        /// </summary>
        public Command PopCmd()
        {
            Command cmd = null;

            lock (cmds.SyncRoot)
            {
                if (cmds.Count > 0)
                {
                    cmd = (Command)cmds.Dequeue();
                }
            }

            return cmd;
        }

        /// <summary>
        /// Drops any reply not yet taken before storing the new one, so only the latest reply is
        /// kept.
        /// </summary>
        public void PushReply(Jalsavex.IDBlue.Common.Commands.Responses.Response rep)
        {
            lock (reply.SyncRoot)
            {
                if (reply.Count > 0)
                {
                    reply.Clear();
                }

                reply.Enqueue(rep);
            }
        }

        public Jalsavex.IDBlue.Common.Commands.Responses.Response PopReply()
        {
            Jalsavex.IDBlue.Common.Commands.Responses.Response res = null;

            lock (reply.SyncRoot)
            {
                if (reply.Count > 0)
                {
                    res = (Jalsavex.IDBlue.Common.Commands.Responses.Response)reply.Dequeue();
                }
            }

            return res;
        }

        /// <summary>
        /// Empties the reply queue but keeps the first reply whose status is Bootloader, so a
        /// bootloader report survives the flush that PushCmd performs.
        /// </summary>
        public void FlushReply()
        {
            lock (reply.SyncRoot)
            {
                Jalsavex.IDBlue.Common.Commands.Responses.Response bootloaderResp = null;

                foreach (Jalsavex.IDBlue.Common.Commands.Responses.Response r in reply)
                {
                    if (r.Status == CommandStatus.Bootloader)
                    {
                        bootloaderResp = r;
                        break;
                    }
                }

                reply.Clear();

                if (bootloaderResp != null)
                    reply.Enqueue(bootloaderResp);
            }
        }

        #region Properties synced
        /// <summary>
        /// Each flag has its own lock object, so reading one never waits on another.
        /// </summary>
        public bool Stop
        {
            get
            {
                lock (objStop)
                {
                    return stop;
                }
            }
            set
            {
                lock (objStop)
                {
                    stop = value;
                }
            }
        }

        public bool Stopped
        {
            get
            {
                lock (objStopped)
                {
                    return stopped;
                }
            }
            set
            {
                lock (objStopped)
                {
                    stopped = value;
                }
            }
        }
        #endregion
    }
}
