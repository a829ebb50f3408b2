/*
 * Carries one raw command packet's bytes as a single queueable object.
 */
namespace Jalsavex.IDBlue.Lowlevel
{
    class Command
    {
        public byte[] Data = null;

        public Command() { }
        public Command(byte[] d)
        {
            Data = d;
        }
    }
}
