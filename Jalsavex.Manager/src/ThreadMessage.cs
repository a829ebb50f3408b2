namespace Jalsavex.Manager
{
	/// <summary>
	/// A message passed between threads, tagged with the kind of message it is.
	/// </summary>
	public class ThreadMessage
	{
		/// <summary>
		/// Pairs a MessageType with its text; msg may be null.
		/// </summary>
		public ThreadMessage(MessageType t, string m)
		{
			type = t;
			msg = m;
		}
		public MessageType type;
		public string msg;
	}
}
