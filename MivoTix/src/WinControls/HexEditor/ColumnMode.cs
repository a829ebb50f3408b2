/*
 * Two-state choice between a fixed and a variable column layout.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum ColumnMode
    {
        Fixed,
        Variable
    }
}
