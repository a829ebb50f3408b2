namespace MivoTix.WinControls.HexEditor
{

    /// <summary>
    /// Scroll bar options: none, horizontal, vertical or both, with horizontal, vertical and both
    /// each also having a forced variant.
    /// </summary>
    public enum HexEditScrollBars
    {
        None,
        Both,
        ForcedBoth,
        ForcedHorizontal,
        ForcedVertical,
        Horizontal,
        Vertical,
    }
}
