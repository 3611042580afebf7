/*
 * A Modbus TCP packet. The buffer is a six-byte header (PackNumber in bytes 0–1, zeros in 2–4,
 * length in byte 5), then the address at 6, the function at 7 and the data from 8. One constructor
 * copies a received frame and sizes it from byte 5; another wraps a bare address/function/data
 * payload in a header built from a counter. The overrides read fields at these fixed offsets to
 * give file and record numbers, the expected reply length, the register numbers and the data
 * bytes.
 */
using System;
using System.Collections.Generic;

namespace BelriZa.Core.Model.Devices.Base
{
    public class PackTCP : Pack
    {
        public ushort PackNumber;
        public override ushort FileNumber
        {
            get
            {
                // For file functions 0x14 and 0x15, the file number is bytes 10–11, big-endian: 00
                // 05 gives 5. Other functions report 0.
                return (Function == 0x14 || Function == 0x15) ? (ushort)(((Buffer[10] << 0x08) + (Buffer[11]))) : (ushort)(0);
            }
        }

        public override ushort RecordNumber
        {
            get
            {
                return (Function == 0x14 || Function == 0x15) ? (ushort)(((Buffer[12] << 0x08) + (Buffer[13]))) : (ushort)(0);
            }
        }

        public override int CountReplace
        {
            get
            {
                // This switches on PreFunction, so custom codes land in the 0x03 or 0x10 case.
                switch (PreFunction)
                {
                    case 0x01:
                        return 12;
                    case 0x02:
                        return 12;
                    case 0x03:
                        // 9 bytes are the header, address, function and byte count; for example,
                        // 10 registers gives 10*2+9 = 29 bytes.
                        return (Buffer[11] + (Buffer[10] << 8)) * 2 + 9;
                    case 0x04:
                        return (Buffer[11] + (Buffer[10] << 8)) * 2 + 9;
                    case 0x05:
                        return 12;
                    case 0x06:
                        return 12;
                    case 0x0f:
                        return 12;
                    case 0x10:
                        return 12;
                    case 0x11:
                        return 26;
                    case 0x14:
                        // The record length in words is at bytes 14–15; for example, 4 words gives
                        // 4*2+11 = 19 bytes.
                        return ((Buffer[15] + (Buffer[14] << 8)) * 2) + 11;
                    case 0x15:
                        // The reply to a file write echoes the request, so it has this buffer's
                        // length.
                        return Buffer.Length;
                    default:
                        return 12;

                }
            }
        }

        public override byte ErrCodeIndex { get { return 0x08; } }

        public PackTCP(PackTCP newPack)
            : this(newPack.Buffer)
        {
        }

        /// <summary>
        /// Only 6 plus byte 5 bytes are copied, and byte 4 is ignored. Any extra bytes are dropped,
        /// and a shorter array throws IndexOutOfRangeException.
        /// </summary>
        public PackTCP(byte[] buffer)
        {
            Buffer = new byte[6 + buffer[5]];
            for (int i = 0; i < Buffer.Length; i++)
                Buffer[i] = buffer[i];
            InicializePack();
        }

        /// <summary>
        /// Builds the header: the counter big-endian in bytes 0–1, zeros in 2–4, the payload length
        /// in 5, then the payload. Counter 0x0102 with a 6-byte payload gives 01 02 00 00 00 06.
        /// The length is cast to byte, so a payload over 255 bytes wraps.
        /// </summary>
        public PackTCP(byte[] buffer, short counter)
        {
            var New = new byte[buffer.Length + 6];
            New[0] = (byte)(counter >> 8);
            New[1] = (byte)(counter & 0xFF);
            New[2] = 0;
            New[3] = 0;
            New[4] = 0;
            New[5] = (byte)buffer.Length;

            for (int i = 0; i < buffer.Length; i++)
                New[i + 6] = buffer[i];

            Buffer = new byte[New.Length];
            for (int i = 0; i < Buffer.Length; i++)
                Buffer[i] = New[i];

            InicializePack();

        }

        private void InicializePack()
        {
            try
            {
                // If the buffer has fewer than 8 bytes, the catch resets all three fields to 0,
                // including any already read.
                PackNumber = (ushort)((Buffer[0] << 8) + Buffer[1]);
                Addres = Buffer[6];
                Function = Buffer[7];
            }
            catch
            {
                Addres = 0;
                Function = 0;
                PackNumber = 0;
            }
        }

        public override string ToString()
        {
            string resulted = "";
            foreach (var b in Buffer)
            {
                // Produces a hex dump with a trailing space: {0x01,0xAB} gives "01 AB ".
                resulted = resulted + b.ToString("X2") + " ";
            }
            return resulted;
        }


        /// <summary>
        /// Lists the register or coil numbers the request touches. The start is at bytes 8–9 and
        /// the count at 10–11, so start 100 with count 3 gives 100, 101, 102. Codes without a
        /// listed case, such as 0x47, give an empty array.
        /// </summary>
        public override uint[] GetRegNums()
        {
            var result = new List<uint>();
            switch (PreFunction)
            {
                case 0x01:
                    {
                        var offset = (uint)(Buffer[9] + (Buffer[8] << 8));
                        var count = (uint)(Buffer[11] + (Buffer[10] << 8));
                        for (uint i = 0; i < count; i++)
                            result.Add(offset + i);
                        break;
                    }
                case 0x02:
                    goto case 0x01;

                case 0x03:
                    {
                        var offset = (uint)(Buffer[9] + (Buffer[8] << 8));
                        var count = (uint)(Buffer[11] + (Buffer[10] << 8));

                        for (uint i = 0; i < count; i++)
                            result.Add(offset + i);
                        break;
                    }
                case 0x04:
                    goto case 0x03;

                case 0x05:
                    // A single write names one register, at bytes 8–9.
                    result.Add((uint)(Buffer[9] + (Buffer[8] << 8)));
                    break;
                case 0x06:
                    goto case 0x05;
                case 0x0F:
                    {
                        var offset = (uint)(Buffer[9] + (Buffer[8] << 8));
                        var count = (uint)(Buffer[11] + (Buffer[10] << 8));

                        for (uint i = 0; i < count; i++)
                            result.Add(offset + i);
                        break;
                    }
                case 0x10:
                    goto case 0x0F;
                // For the file functions (20 = 0x14, 21 = 0x15), the list runs from 0 to twice the
                // record length at bytes 14–15, minus one; it does not count from a start address.
                // A length of 3 gives 0–5.
                case 20:
                    var c = (ushort)((Buffer[14] << 8) + Buffer[15]);

                    for (uint i = 0; i < c * 2; i++)
                        result.Add(i);
                    break;
                case 21:
                    c = (ushort)((Buffer[14] << 8) + Buffer[15]);

                    for (uint i = 0; i < c * 2; i++)
                        result.Add(i);
                    break;
                case 17:
                    break;
                case 0x12:
                    break;
                case 0x13:
                    break;
            }
            return result.ToArray();
        }

        public override ushort GetFirstOffset()
        {
            // The start offset is bytes 8–9, big-endian. Frames shorter than 10 bytes give 0.
            return Buffer.Length < 10 ? (ushort)0 : (ushort)((Buffer[9]) + (Buffer[8] << 8));
        }

        /// <summary>
        /// Returns the data bytes of the frame. Any indexing error returns null.
        /// </summary>
        public override byte[] GetRegsBuffer()
        {
            try
            {
                if (Function == 0x14)
                {
                    var buffers = new List<byte>();
                    // Byte 9 is the sub-response length, which includes the reference-type byte at
                    // 10. The data is therefore Buffer[9]-1 bytes starting at 11: a value of 9
                    // gives 8 bytes.
                    var count = (byte)(Buffer[9] - 1);
                    var result = new byte[count];
                    for (var i = 0; i < count; i++)
                        result[i] = Buffer[11 + i];
                    return result;
                }

                if (Function == 0x15)
                {
                    var buffers = new List<byte>();
                    // The record length in words is the low byte at 15, and the data starts at 16:
                    // 4 words gives 8 bytes. The doubled count is cast to byte, so 128 words gives
                    // 0.
                    var count = (byte)(Buffer[15] * 2);
                    var result = new byte[count];
                    for (var i = 0; i < count; i++)
                        result[i] = Buffer[16 + i];
                    return result;
                }

                if (isWrite == true)
                {
                    switch (PreFunction)
                    {
                        case 0x05:
                            // For single writes, the value is bytes 10–11.
                            return new[] { Buffer[10], Buffer[11] };
                        case 0x06:
                            return new[] { Buffer[10], Buffer[11] };
                        case 0x10:
                            // For 0x10, and even custom codes mapped to it, byte 12 is the byte
                            // count and the data follows from 13.
                            var start = 0;
                            if (Function == 0x15) start = 3;
                            var buffers = new List<byte>();
                            for (int i = 0; i < Buffer[12 + start]; i++)
                                buffers.Add(Buffer[13 + i + start]);
                            return buffers.ToArray();
                        case 0x47:
                            // For 0x47, the byte count is at 9 and the data follows from 10.
                            var buffer = new List<byte>();
                            for (int i = 0; i < Buffer[9]; i++)
                                buffer.Add(Buffer[10 + i]);
                            return buffer.ToArray();
                        default:
                            return null;
                    }
                }
                else
                {
                    // In read replies the byte count is at 8, or at 9 for 0x47, which has a
                    // sub-byte first. The data follows the count: a count of 4 at byte 8 copies
                    // bytes 9–12.
                    var point = PreFunction == 0x47 ? 9 : 8;
                    var buffers = new List<byte>();
                    for (int i = 0; i < Buffer[point]; i++)
                    {
                        buffers.Add(Buffer[point + 1 + i]);
                    }
                    return buffers.ToArray();
                }

            }
            catch (Exception e)
            {
                return null;
            }

        }
    }
}
