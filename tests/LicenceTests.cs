/*
 * Checks that creating the library on the Franson method fails with an IDBlueInitException
 * wrapping a BlueToolsException.
 */
using Franson.BlueTools;
using Jalsavex.IDBlue;
using Xunit;

namespace Tests
{
    public class LicenceTests
    {
        [Fact]
        public void Franson_method_stops_at_the_unlicensed_stack()
        {
            var e = Assert.IsType<IDBlueInitException>(Ui.Run(() => Record.Exception(() => new IDBlueNET(IDBlueConnectionMethod.Franson))));
            Assert.IsType<BlueToolsException>(e.InnerException);
        }
    }
}
