// STAND-IN, NOT THE PRODUCT: a small Modbus device (an S100 module, an S300 or a CS controller) for the tests.
// No real device is at hand, so this one answers the requests the program sends: over Modbus TCP on 127.0.0.1,
// and over Modbus RTU on any stream (a pseudo-terminal made by socat). Every reply is computed from the request
// and from the register tables that the test fills: 0x01 coil and 0x03/0x04 register reads, 0x05 coil write, 0x06 and 0x10 writes,
// 0x11 report slave id, S100's unlock 0x44, and a Modbus exception for an unknown function or register.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SolviRex.Tests.Stubs
{
    /// <summary>
    /// Answers Modbus requests from the register, coil and slave-id tables the test fills, over TCP
    /// on a loopback port from StartTcp or over RTU on a given stream, each served on its own
    /// background thread; Dispose closes the listener and every stream.
    /// </summary>
    public class ModbusDevice : IDisposable
    {
        public byte Address = 1;
        public readonly Dictionary<ushort, ushort> Inputs = new Dictionary<ushort, ushort>();
        public readonly Dictionary<ushort, ushort> Holdings = new Dictionary<ushort, ushort>();
        public readonly Dictionary<ushort, bool> Coils = new Dictionary<ushort, bool>();
        public byte[] SlaveId;
        public bool Unlocked;

        private TcpListener listener;
        private readonly List<IDisposable> open = new List<IDisposable>();
        private volatile bool stopped;

        public int StartTcp()
        {
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Run(() =>
            {
                while (!stopped)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (open) open.Add(client);
                    Run(() => ServeTcp(client.GetStream()));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void ServeRtu(Stream stream)
        {
            lock (open) open.Add(stream);
            Run(() =>
            {
                var frame = new List<byte>();
                while (!stopped)
                {
                    int b = stream.ReadByte();
                    if (b < 0) return;
                    frame.Add((byte)b);
                    int length = RtuLength(frame);
                    if (length == 0 || frame.Count < length) continue;
                    byte[] request = frame.GetRange(0, length).ToArray();
                    frame.Clear();
                    Crc(request, length - 2, out byte lo, out byte hi);
                    // Frames are cut by the length the function code implies, not by the
                    // 3.5-character silence the RTU standard uses, and address 0 is dropped where
                    // a standard slave would carry out a broadcast write without replying.
                    if (request[0] != Address || lo != request[length - 2] || hi != request[length - 1]) continue;
                    byte[] reply = Answer(request.AsSpan(1, length - 3).ToArray());
                    byte[] rtu = new byte[reply.Length + 3];
                    rtu[0] = Address;
                    reply.CopyTo(rtu, 1);
                    Crc(rtu, rtu.Length - 2, out rtu[rtu.Length - 2], out rtu[rtu.Length - 1]);
                    stream.Write(rtu, 0, rtu.Length);
                    stream.Flush();
                }
            });
        }

        private void ServeTcp(NetworkStream stream)
        {
            var header = new byte[7];
            while (!stopped && Fill(stream, header))
            {
                var pdu = new byte[((header[4] << 8) | header[5]) - 1];
                if (!Fill(stream, pdu)) return;
                byte[] reply = Answer(pdu);
                var adu = new byte[7 + reply.Length];
                Array.Copy(header, adu, 4);
                adu[4] = (byte)((reply.Length + 1) >> 8);
                adu[5] = (byte)(reply.Length + 1);
                adu[6] = header[6];
                reply.CopyTo(adu, 7);
                stream.Write(adu, 0, adu.Length);
            }
        }

        /// <summary>The reply PDU (function and data) to a request PDU.</summary>
        public byte[] Answer(byte[] pdu)
        {
            byte function = pdu[0];
            ushort first = pdu.Length >= 3 ? (ushort)((pdu[1] << 8) | pdu[2]) : (ushort)0;
            ushort count = pdu.Length >= 5 ? (ushort)((pdu[3] << 8) | pdu[4]) : (ushort)0;
            switch (function)
            {
                case 0x03:
                case 0x04:
                    {
                        var table = function == 0x03 ? Holdings : Inputs;
                        // No quantity check: the standard answers a read count outside 1 to 125
                        // with exception 03, while here only the table lookups decide and the byte
                        // count wraps above 127 registers.
                        var reply = new byte[2 + count * 2];
                        reply[0] = function;
                        reply[1] = (byte)(count * 2);
                        for (int i = 0; i < count; i++)
                        {
                            if (!table.TryGetValue((ushort)(first + i), out ushort value)) return Exception(function, 0x02);
                            reply[2 + i * 2] = (byte)(value >> 8);
                            reply[3 + i * 2] = (byte)value;
                        }
                        return reply;
                    }
                case 0x01:
                    {
                        var reply = new byte[2 + (count + 7) / 8];
                        reply[0] = function;
                        reply[1] = (byte)(reply.Length - 2);
                        for (int i = 0; i < count; i++)
                        {
                            if (!Coils.TryGetValue((ushort)(first + i), out bool on)) return Exception(function, 0x02);
                            if (on) reply[2 + i / 8] |= (byte)(1 << (i % 8));
                        }
                        return reply;
                    }
                case 0x05:
                    if (!Coils.ContainsKey(first)) return Exception(function, 0x02);
                    // Any value whose high byte is not 0xFF turns the coil off, whereas the
                    // standard accepts only FF00 and 0000 and answers other values with exception
                    // 03.
                    Coils[first] = pdu[3] == 0xFF;
                    return (byte[])pdu.Clone();
                case 0x06:
                    if (!Holdings.ContainsKey(first)) return Exception(function, 0x02);
                    Holdings[first] = count;
                    return (byte[])pdu.Clone();
                case 0x10:
                case 0x44:
                    for (int i = 0; i < count; i++)
                    {
                        ushort value = (ushort)((pdu[6 + i * 2] << 8) | pdu[7 + i * 2]);
                        if (function == 0x44) Unlocked = value == 0xA55A;
                        else if (Holdings.ContainsKey((ushort)(first + i))) Holdings[(ushort)(first + i)] = value;
                        else return Exception(function, 0x02);
                    }
                    return new[] { function, pdu[1], pdu[2], pdu[3], pdu[4] };
                case 0x11:
                    if (SlaveId == null) return Exception(function, 0x01);
                    var id = new byte[2 + SlaveId.Length];
                    id[0] = function;
                    id[1] = (byte)SlaveId.Length;
                    SlaveId.CopyTo(id, 2);
                    return id;
                default:
                    return Exception(function, 0x01);
            }
        }

        private static byte[] Exception(byte function, byte code)
        {
            return new[] { (byte)(function | 0x80), code };
        }

        /// <summary>Length of an RTU request frame once enough of it has arrived (0 while unknown).</summary>
        private static int RtuLength(List<byte> frame)
        {
            if (frame.Count < 2) return 0;
            switch (frame[1])
            {
                case 0x11: return 4;
                case 0x10:
                case 0x44: return frame.Count < 7 ? 0 : 9 + frame[6];
                default: return 8;
            }
        }

        private static void Crc(byte[] buffer, int length, out byte lo, out byte hi)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= buffer[i];
                for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            lo = (byte)crc;
            hi = (byte)(crc >> 8);
        }

        private static bool Fill(Stream stream, byte[] buffer)
        {
            for (int done = 0; done < buffer.Length;)
            {
                int n = stream.Read(buffer, done, buffer.Length - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }

        private void Run(Action action)
        {
            new Thread(() => { try { action(); } catch (Exception) when (stopped) { } catch (IOException) { } catch (SocketException) { } catch (ObjectDisposedException) { } }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            listener?.Stop();
            lock (open) foreach (var o in open) o.Dispose();
        }
    }
}
