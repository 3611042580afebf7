/*
 * Runs the module searchers against the ModbusDevice stub over TCP, and over Modbus RTU through a
 * socat pseudo-terminal pair, and checks which module type each reply is classified as. The
 * searchers take their interface, port, address and timeout from the static Settings, so each scan
 * sets Settings before creating a searcher, and the RS-485 test restores the timeout it lowers.
 * Results arrive through OnDeviceFound, and each test blocks on a ManualResetEventSlim until the
 * expected replies come in or a timeout fails it. Two smaller tests check S300 slot decoding
 * against S300.ParseSlots and the HART unit names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BelriZa.Core;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.Model.Devices.S300;
using SolviRex.Tests.Stubs;
using Xunit;

namespace SolviRex.Tests
{
    public class SearcherTests
    {
        // report slave id: maker 0x3D, family 0x0A (CS-A), firmware version in bytes 8-11
        private static byte[] SlaveId(uint version)
        {
            // Fifteen bytes in all, with the version split high byte first: 0x01000400 becomes
            // 0x01, 0x00, 0x04, 0x00.
            return new byte[] { 0x3D, 0x00, 0x0A, 0x00, 0x01, 0x00, 0x01, 0x00,
                (byte)(version >> 24), (byte)(version >> 16), (byte)(version >> 8), (byte)version, 0, 0, 0 };
        }

        // as SearchWindowTCP does for one address: the first answer found stops the searcher
        private static List<Searcher.ModulTypes> ScanTcp(ModbusDevice device)
        {
            // Settings is set before SearcherTCP is created, because the searcher is built from
            // Settings.Addres and the scan uses the port the stub has just opened.
            Settings.Interface = Settings.Interfaces.Ethernet;
            Settings.TCP_Port = device.StartTcp();
            Settings.Addres = 1;
            var found = new List<Searcher.ModulTypes>();
            var stopped = new ManualResetEventSlim();
            var searcher = new SearcherTCP(Settings.Addres);
            searcher.driverTCP.isSearcher = true;
            // The lock keeps additions to found from racing if callbacks overlap.
            searcher.OnDeviceFound += (s, ip, type) => { lock (found) found.Add(type); };
            searcher.onNeedStop += s => stopped.Set();
            searcher.driverTCP.Settings_TCP_IP = "127.0.0.1";
            searcher.Start(true, false);
            searcher.SetCountReplaces(1);
            // If the searcher never signals onNeedStop within five seconds, the scan counts as a
            // failure.
            Assert.True(stopped.Wait(5000), "the TCP scan found nothing");
            searcher.Stop(false);
            return found;
        }

        [Fact]
        public void ScanTcp_FindsS100S300AndCsModules()
        {
            // Each device sits in its own using block, so its TCP port is released before the next
            // scan begins.
            using (var di = new ModbusDevice())
            {
                di.Inputs[30000] = 0x0067;
                // Exactly one type is expected per scan, because the first answer stops the
                // searcher.
                Assert.Equal(new[] { Searcher.ModulTypes.S100DI }, ScanTcp(di));
            }
            using (var s300 = new ModbusDevice())
            {
                s300.Inputs[30000] = 0x3021;          // SR: DO16, SL: DI16
                Assert.Equal(new[] { Searcher.ModulTypes.S300_DI_DO }, ScanTcp(s300));
            }
            using (var cs = new ModbusDevice())
            {
                cs.SlaveId = SlaveId(0x01000400);
                Assert.Equal(new[] { Searcher.ModulTypes.CS2 }, ScanTcp(cs));
            }
        }

        [Fact]
        public void ScanTcp_ShortSlaveIdReplyIsAnUnknownDevice()
        {
            using (var cs = new ModbusDevice())
            {
                cs.SlaveId = new byte[] { 0x3D, 0x00, 0x0A };
                // A reply of only 3 bytes, against the 15 that SlaveId builds, must still be
                // reported, but as Unindefined.
                Assert.Equal(new[] { Searcher.ModulTypes.Unindefined }, ScanTcp(cs));
            }
        }

        [Fact]
        public void ScanRs485_FindsTheModuleThroughAPseudoTerminal()
        {
            string dir = Path.Combine(Path.GetTempPath(), "solvirex-pty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // socat links two raw pseudo-terminals, a and b: the searcher opens a and the stub
            // serves b.
            Process socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={dir}/a pty,raw,echo=0,link={dir}/b") { UseShellExecute = false });
            try
            {
                // Waits up to 50 × 100 ms for socat to create both links.
                for (int i = 0; i < 50 && !(File.Exists(dir + "/a") && File.Exists(dir + "/b")); i++) Thread.Sleep(100);
                using (var device = new ModbusDevice { Address = 1 })
                using (var end = new FileStream(dir + "/b", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
                {
                    device.SlaveId = SlaveId(0x0100030D);
                    device.Inputs[30000] = 0x006D;
                    device.ServeRtu(end);

                    Settings.Interface = Settings.Interfaces.RS_485;
                    Settings.PortName = dir + "/a";
                    Settings.Addres = 1;
                    // The shorter timeout keeps unanswered requests from slowing the scan; finally
                    // puts it back to 250.
                    Settings.TimeOut = 100;
                    Func<List<(byte, Searcher.ModulTypes)>> scan = () =>
                    {
                        var found = new List<(byte, Searcher.ModulTypes)>();
                        var both = new ManualResetEventSlim();
                        var searcher = new Searcher(Settings.Addres);
                        // The scan is done only when two types are found, one from the slave-id
                        // reply and one from the input register.
                        searcher.OnDeviceFound += (s, address, type) => { lock (found) { found.Add((address, type)); if (found.Count == 2) both.Set(); } };
                        Assert.True(searcher.Start(false, true));
                        searcher.SetCountReplaces(1);
                        // Reading the current page is what sends the first requests.
                        searcher.CurrentPage.Read();
                        Assert.True(both.Wait(10000), "the RS-485 scan found nothing");
                        searcher.Stop(false);
                        return found;
                    };
                    Assert.Equal(new[] { ((byte)1, Searcher.ModulTypes.CS1), ((byte)1, Searcher.ModulTypes.S100UAI) }, scan());

                    device.Address = 2;   // both requests go to address 2; the scan moves on only when both are answered
                    // The device now answers only at address 2, so this checks that the scan moves
                    // past address 1 and reports address 2.
                    Assert.Equal(new[] { ((byte)2, Searcher.ModulTypes.CS1), ((byte)2, Searcher.ModulTypes.S100UAI) }, scan());
                }
            }
            finally
            {
                socat.Kill();
                Directory.Delete(dir, true);
                Settings.TimeOut = 250;
            }
        }

        [Fact]
        public void ParseS300_AgreesWithTheSlotPairsOfS300()
        {
            foreach (S300.SLOTTYPE left in Enum.GetValues(typeof(S300.SLOTTYPE)))
                foreach (S300.SLOTTYPE right in Enum.GetValues(typeof(S300.SLOTTYPE)))
                    Assert.Equal(S300.ParseSlots(left, right), Searcher.ParseS300((ushort)(0x3000 | ((int)right << 4) | (int)left)));
            // A value outside that pattern must give null.
            Assert.Null(Searcher.ParseS300(0x6700));
        }

        [Fact]
        public void HartUnits_NameTheCodes()
        {
            // HART unit codes map to display strings; 10 and 6 serve as spot checks.
            Assert.Equal("kg/cm²", HART.GetUnits(10));
            Assert.Equal("psi", HART.GetUnits(6));
        }
    }
}
