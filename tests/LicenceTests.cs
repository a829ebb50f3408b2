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
            ReaderFixture.StartMessageLoop();
            var e = Assert.Throws<IDBlueInitException>(() => new IDBlueNET(IDBlueConnectionMethod.Franson));
            Assert.IsType<BlueToolsException>(e.InnerException);
        }
    }
}
