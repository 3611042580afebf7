using BelriZa.Core.Model.Devices.Base;
using Xunit;

namespace SolviRex.Tests
{
    public class PackTests
    {
        [Fact]
        public void PackRTU_AddsModbusCrc16()
        {
            var pack = new PackRTU(new byte[] { 0x01, 0x04, 0x75, 0x30, 0x00, 0x01 }, true);
            Assert.Equal(new byte[] { 0x01, 0x04, 0x75, 0x30, 0x00, 0x01, 0x2B, 0xC9 }, pack.Buffer);
            Assert.True(pack.CheckCRC());
        }
    }
}
