using BelriZa.Core.Model.Devices.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolviRex.Tests
{
    public class PackTests
    {
        [Fact]
        public void PackRTU_AddsModbusCrc16()
        {
            // True makes PackRTU append the CRC. 0x2B, 0xC9 is the Modbus CRC-16 of the six bytes,
            // low byte first.
            var pack = new PackRTU(new byte[] { 0x01, 0x04, 0x75, 0x30, 0x00, 0x01 }, true);
            Assert.Equal(new byte[] { 0x01, 0x04, 0x75, 0x30, 0x00, 0x01, 0x2B, 0xC9 }, pack.Buffer);
            Assert.True(pack.CheckCRC());
            // A single flipped bit in the body must make the check fail.
            pack.Buffer[3] ^= 1;
            Assert.False(pack.CheckCRC());
        }

        [Fact]
        public void PackRTU_ExpectsReplyLengthOfItsFunction()
        {
            // Function 3 with 3 registers: address, function, byte count, 6 data bytes and 2 CRC
            // bytes = 11.
            Assert.Equal(3 * 2 + 5, new PackRTU(new byte[] { 0x01, 0x03, 0x00, 0x10, 0x00, 0x03 }, true).CountReplace);
            // A function 6 reply echoes the 8-byte request.
            Assert.Equal(8, new PackRTU(new byte[] { 0x01, 0x06, 0x00, 0x92, 0xAA, 0xBD }, true).CountReplace);
            Assert.Equal(20, new PackRTU(new byte[] { 0x01, 0x11 }, true).CountReplace);
            // Function 20 for 12 registers: 24 data bytes plus 7.
            Assert.Equal(12 * 2 + 7, new PackRTU(new byte[] { 0x01, 0x14, 0x07, 0x06, 0x00, 0x28, 0x00, 0x00, 0x00, 0x0C }, true).CountReplace);
        }

        [Fact]
        public void PackTCP_FramesRequestsAndNamesTheirRegisters()
        {
            var read = new PackTCP(new byte[] { 0x01, 0x03, 0x00, 0x93, 0x00, 0x04 }, 7);
            // MBAP header: transaction 7, protocol 0, then length 6, which counts the unit id and
            // the PDU.
            Assert.Equal(new byte[] { 0x00, 0x07, 0x00, 0x00, 0x00, 0x06, 0x01, 0x03, 0x00, 0x93, 0x00, 0x04 }, read.Buffer);
            Assert.Equal(new uint[] { 0x93, 0x94, 0x95, 0x96 }, read.GetRegNums());
            Assert.False(read.isWrite);

            // Byte count 4 bounds the data, so the trailing 0xFF bytes are left out.
            var reply = new PackTCP(new byte[] { 0x00, 0x07, 0x00, 0x00, 0x00, 0x07, 0x01, 0x03, 0x04, 0x12, 0x34, 0x56, 0x78, 0xFF, 0xFF });
            Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, reply.GetRegsBuffer());
        }

        [Fact]
        public void PackTCP_FileRecordWriteTakesItsLengthFromTheRecordHeader()
        {
            // function 21, file 40, record 0, two registers: the length stands at bytes 14-15, as for function 20
            var write = new PackTCP(new byte[] { 0x01, 0x15, 0x0B, 0x06, 0x00, 0x28, 0x00, 0x00, 0x00, 0x02, 0x30, 0x21, 0x00, 0x05 }, 1);
            Assert.Equal(40, write.FileNumber);
            Assert.Equal(0, write.RecordNumber);
            var read = new PackTCP(new byte[] { 0x01, 0x14, 0x07, 0x06, 0x00, 0x28, 0x00, 0x00, 0x00, 0x02 }, 1);
            // Both requests name file 40, record 0 and two registers, so they must give the same
            // register numbers.
            Assert.Equal(read.GetRegNums(), write.GetRegNums());
        }
    }
}
