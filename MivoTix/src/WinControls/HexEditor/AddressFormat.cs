/*
 * Two notations, decimal or hexadecimal, for presenting address values.
 */
namespace MivoTix.WinControls.HexEditor
{
    public enum AddressFormat
    {
        Decimal,
        Hex
    }
}
