/*
 * Tests the register model by itself: each test builds a TPage, attaches registers and checks how
 * SetValue turns wire bytes into Value and how GetValue turns Value back into bytes. Three tests
 * cover one register kind each: a plain register, a parent whose bits are split among children,
 * and a value spanning several registers. The last test fills a page's Registers table and records
 * the requests the page raises through NeedRead, NeedWrite and NeedReadFile, so no device or link
 * is involved.
 */
using System.Collections.Generic;
using BelriZa.Core;
using BelriZa.Core.Model;
using Xunit;

namespace SolviRex.Tests
{
    public class RegisterTests
    {
        [Fact]
        public void Simply_TakesModbusOrderOnReversedPagesAndGivesItBackForWrite()
        {
            // The two pages differ only in their last constructor argument, which decides whether
            // a register's bytes are taken in Modbus (big-endian) order.
            var reversed = new TPage(null, 0x04, 0x00, true, false, "Идентификатор", true);
            var direct = new TPage(null, 0x04, 0x00, true, false, "Идентификатор", false);
            var onReversed = new TRegister_Simply(reversed, 30000, true, "Тип модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex);
            var onDirect = new TRegister_Simply(direct, 30000, true, "Тип модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex);
            // Both registers get the same two bytes, so any difference in Value comes from the
            // page flag alone.
            onReversed.SetValue(new byte[] { 0x30, 0x21 });
            onDirect.SetValue(new byte[] { 0x30, 0x21 });
            // On the reversed page 0x30 becomes the high byte (0x3021); on the direct page it
            // becomes the low byte (0x2130).
            Assert.Equal((ushort)0x3021, onReversed.Value);
            Assert.Equal((ushort)0x2130, onDirect.Value);
            // GetValue on the reversed page yields low byte first, 0x21 then 0x30, which is the
            // form the write path expects.
            Assert.Equal(new byte[] { 0x21, 0x30 }, onReversed.GetValue());
        }

        [Fact]
        public void Parent_SpreadsBitsOverItsChildrenAndGathersThemBack()
        {
            var page = new TPage(null, 0x03, 0x10, false, false, "Конфигурация", true);
            // The parent owns the single register 45050 and holds no fields itself; children name
            // a start bit and a width within it.
            var parent = new TRegister_Parent(page, 45050);
            var type = new TRegister_Child(page, parent, 0, 8, false, "Канал 1 - тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox);
            var bit9 = new TRegister_Child(page, parent, 9, 1, false, "Бит 9", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox);
            // AddChild returns the parent, so children can be chained in one statement.
            parent.AddChild(type).AddChild(bit9);

            parent.SetValue(new byte[] { 0x02, 0x05 });   // register 0x0205 on the wire
            // Bits 0-7 of 0x0205 are 0x05, and bit 9 is set because 0x0200 is 1 shifted left by 9.
            Assert.Equal((byte)0x05, type.Value);
            Assert.Equal((byte)1, bit9.Value);

            // Writing the children rebuilds the parent: 0x08 in bits 0-7 and bit 9 cleared gives
            // 0x0008, returned low byte first.
            type.Value = (byte)0x08;
            bit9.Value = (byte)0;
            Assert.Equal(new byte[] { 0x08, 0x00 }, parent.GetValue());
        }

        [Fact]
        public void Mega_ReadsTwoRegistersAsOneValue()
        {
            var page = new TPage(null, 0x04, 0x00, true, false, "Каналы", true);
            // A UInt32 spans two 16-bit registers, so Length is 2.
            var number = new TRegister_Mega(page, 1, true, "Заводской номер", ERegValueType.UInt32, 0u, ERegVisionType.Numeric);
            var value = new TRegister_Mega(page, 16, true, "AI-1", ERegValueType.Float32, 0f, ERegVisionType.Float);
            Assert.Equal(2, number.Length);

            byte[] wire = System.BitConverter.GetBytes(12.5f);   // low word first, each word big-endian on the wire
            // Each word's two bytes are swapped before being passed in, matching the word order
            // described above.
            value.SetValue(new byte[] { wire[1], wire[0], wire[3], wire[2] });
            Assert.Equal(12.5f, value.Value);
            value.IsFixable = true;                          // S300 fixed readings: fixed after a single reading, it shows that reading
            value.SetValue(new byte[] { wire[1], wire[0], wire[3], wire[2] });
            // Once IsFixed is set, later readings must not change Value; twenty all-zero readings
            // still leave 12.5.
            value.IsFixed = true;
            for (int i = 0; i < 20; i++)
            {
                value.SetValue(new byte[4]);
                Assert.Equal(12.5f, value.Value);
            }
            // Low word 0x5BA0 comes first and high word 0x0001 second, giving 0x00015BA0.
            number.SetValue(new byte[] { 0x5B, 0xA0, 0x00, 0x01 });
            Assert.Equal(0x00015BA0u, number.Value);
        }

        [Fact]
        public void Page_GroupsContiguousRegistersIntoRequests()
        {
            var page = new TPage(null, 0x03, 0x10, false, false, "Интерфейс", true);
            // Register spans: 147 takes 1, the 96-bit MAC takes 148-153, the 64-bit IP takes
            // 154-157, and 166 takes 1.
            page.Registers.Add(147, new TRegister_Simply(page, 147, false, "DHCP", ERegValueType.UInt16, (ushort)1, ERegVisionType.Numeric));
            page.Registers.Add(148, new TRegister_Mega(page, 148, true, "MAC", ERegValueType.UInt96, new byte[12], ERegVisionType.S300MAC_Dis));
            page.Registers.Add(154, new TRegister_Mega(page, 154, false, "IP", ERegValueType.UInt64, 0ul, ERegVisionType.IP64));
            page.Registers.Add(166, new TRegister_Simply(page, 166, false, "Таймаут", ERegValueType.UInt16, (ushort)0x0102, ERegVisionType.Numeric));

            var reads = new List<(byte, ushort, ushort)>();
            page.NeedRead += (f, o, c) => reads.Add((f, o, c));
            // 147-157 has no gap, so it is read as one block of 11 registers; 158-165 is empty, so
            // 166 needs a request of its own.
            page.Read();
            Assert.Equal(new[] { ((byte)0x03, (ushort)147, (ushort)11), ((byte)0x03, (ushort)166, (ushort)1) }, reads);

            // the read-only MAC splits the write; each block is sent big-endian
            var writes = new List<(ushort, ushort, byte[])>();
            page.NeedWrite += (f, o, c, b) => writes.Add((o, c, b));
            page.Write();
            Assert.Equal(new ushort[] { 147, 154, 166 }, writes.ConvertAll(w => w.Item1));
            Assert.Equal(new ushort[] { 1, 4, 1 }, writes.ConvertAll(w => w.Item2));
            // The timeout 0x0102 is written as 0x01, 0x02, high byte first.
            Assert.Equal(new byte[] { 0x01, 0x02 }, writes[2].Item3);

            // SetFileAs turns the page into a file-record page; the test expects Read to raise
            // NeedReadFile with file number 40 and never NeedRead.
            var file = new TPage(null, 0x14, 0x00, true, false, "Паспорт", true).SetFileAs(true, 40, 0);
            file.Registers.Add(0, new TRegister_Simply(file, 0, true, "Тип", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            ushort? fileNumber = null;
            file.NeedReadFile += (n, r, f, o, c) => fileNumber = n;
            file.NeedRead += (f, o, c) => Assert.Fail("a file page reads file records");
            file.Read();
            Assert.Equal((ushort)40, fileNumber);
        }
    }
}
