/*
 * Grouping sizes whose numeric values equal their width in bytes, from one to sixteen.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum ByteFormat
    {
        Byte    = 1,
        Word    = 2,
        DWord   = 4,
        Quad    = 8,
        DQuad   = 16 
    }
}
