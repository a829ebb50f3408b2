/*
 * Two ways a selection can run: across whole lines or as a block of columns.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum SelectionMode
    {
        Lines,
        Columns
    }
}
