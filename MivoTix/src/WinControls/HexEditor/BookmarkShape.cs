/*
 * Five shapes a bookmark marker can take, one of them a custom image.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum BookmarkShape
    {
        Circle,
        Diamond,
        Image,
        Square,
        Triangle
    }
}
