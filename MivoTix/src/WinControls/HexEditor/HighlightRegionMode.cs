/*
 * Four choices of where highlighting applies: nowhere, the hex area, the ASCII area, or both.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum HighlightRegionMode
    {
        None,
        Hex,
        Ascii,
        Both
    }
}
