/*
 * Declares the thread message kinds and a rectangle held as four integer edges.
 */
namespace Jalsavex.Manager
{
	public enum MessageType{
		Start,
		Message,
		Header,
		Error,
		Stop
	}

	public struct RECT 
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
	}
}
