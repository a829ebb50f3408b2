/*
 * Holds the reader's replies as plain data objects. The base Response carries the command, a
 * CommandStatus and the raw reply buffer, and each subclass adds one public field for a typed
 * value. Command classes such as ReadBlock and ScanTagID create these with the full buffer and
 * then assign the typed field. A field left unassigned keeps the default shown here.
 */
using System;
using System.Collections;

namespace Jalsavex.IDBlue.Common.Commands.Responses
{
	/// <summary>
	/// Reply returned by the reader for a command.
	/// </summary>
	internal class Response
	{
        public Definitions.CMD Command;
		public CommandStatus Status;
		public byte [] Buffer;
		/// <summary>
		/// No constructor sets isAsync, so it stays false unless assigned afterward.
		/// </summary>
		public bool isAsync;

        /// <summary>
        /// Leaves Command and Status at their enum defaults and Buffer null.
        /// </summary>
        public Response()
        {
        }

        public Response(CommandStatus status)
        {
            Status = status;
        }

        public Response(CommandStatus status, Definitions.CMD command)
        {
            Status = status;
            Command = command;
        }

        /// <summary>
        /// Buffer keeps the same array reference that was passed in; every typed subclass chains to
        /// this constructor.
        /// </summary>
        public Response(byte[] buffer, CommandStatus status, Definitions.CMD command)
        {
            Status = status;
            Command = command;
            Buffer = buffer;
        }
	}

    internal class BoolResponse : Response
    {
        /// <summary>
        /// Stays false until the parser assigns it.
        /// </summary>
        public bool data = false;

        public BoolResponse(byte[] buffer, CommandStatus status, Definitions.CMD command) : base(buffer, status, command)
        {
        }
    }

    internal class ByteArrayResponse : Response
    {
        public byte[] data;

        public ByteArrayResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ByteResponse : Response
    {
        public byte data;

        public ByteResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ConnectedOpModeResponse : Response
    {
        /// <summary>
        /// Defaults to REACTIVE until assigned.
        /// </summary>
        public ConnectedOpMode opMode = ConnectedOpMode.REACTIVE;

        public ConnectedOpModeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class DateTimeResponse : Response
    {
        /// <summary>
        /// Starts at DateTime.MinValue until a parser assigns it.
        /// </summary>
        public DateTime dt = DateTime.MinValue;

        public DateTimeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class DisconnectedModeResponse : Response
    {
        public DisconnectedOpMode opMode = DisconnectedOpMode.TAG_VERIFY;

        public DisconnectedModeResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class IntegerResponse : Response
    {
        /// <summary>
        /// Stays 0 until assigned.
        /// </summary>
        public int number = 0;

        public IntegerResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ReadBlockResponse : Response
    {
        public byte[] tagId;
        /// <summary>
        /// ReadBlock sets both fields: tagId already reversed back from reply order, and data from
        /// the bytes after the status byte.
        /// </summary>
        public Block data;

        public ReadBlockResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ReadBlocksResponse : Response
    {
        public byte[] tagId;
        /// <summary>
        /// ReadBlocks fills dataList with one Block per block, in reply order; it is null until
        /// then.
        /// </summary>
        public ArrayList dataList;

        public ReadBlocksResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }

    internal class ProtocolResponse : Response
    {
        public RFIDProtocol protocol;

        public ProtocolResponse(byte[] buffer, CommandStatus status, Definitions.CMD command)
            : base(buffer, status, command)
        {
        }
    }
}
