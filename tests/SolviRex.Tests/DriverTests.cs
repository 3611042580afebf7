using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using BelriZa.Core;
using BelriZa.Core.Model.Devices;
using SolviRex.Tests.Stubs;
using Xunit;

namespace SolviRex.Tests
{
    /// <summary>
    /// These tests change the static Settings, so they depend on the assembly attribute that turns
    /// off test parallelization.
    /// </summary>
    public class DriverTests
    {
        [Fact]
        public void LinkTest_ReadsAndWritesTheDeviceOverTcp()
        {
            using (var device = new ModbusDevice())
            {
                byte[] f = BitConverter.GetBytes(12.5f);
                // The float's bytes are placed as 2,3 in register 100 and 0,1 in register 101, the
                // order Float mode decodes. This assumes BitConverter gives little-endian bytes.
                device.Holdings[100] = (ushort)((f[2] << 8) | f[3]);   // order F2301
                device.Holdings[101] = (ushort)((f[0] << 8) | f[1]);
                device.Coils[7] = true;
                Settings.Interface = Settings.Interfaces.Ethernet;
                Settings.TCP_IP = "127.0.0.1";
                // Settings point at the stub's listening port before the tester is created and
                // started.
                Settings.TCP_Port = device.StartTcp();

                var tester = new Tester(0);
                // Two entries share coil 7: this one only reads it, and the next one writes false
                // to it.
                var coilRead = new Tester.DeviceInfo { Address = 1, Mode = Tester.DeviceInfo.Modes.Discrete, Discrete_Offset = 7, IsWriteable = true, Discrete_Writeable = Tester.DeviceInfo.Writeables.Read };
                var coilWrite = new Tester.DeviceInfo { Address = 1, Mode = Tester.DeviceInfo.Modes.Discrete, Discrete_Offset = 7, Discrete_Writeable = Tester.DeviceInfo.Writeables.Write, Discrete_Value = false };
                var holding = new Tester.DeviceInfo { Address = 1, Mode = Tester.DeviceInfo.Modes.Float, None_Offset = 100, IsWriteable = true };
                tester.DeviceInfo_Add(coilRead);
                tester.DeviceInfo_Add(coilWrite);
                tester.DeviceInfo_Add(holding);
                Assert.True(tester.Start(true, false));
                // Polls for at most 100 × 50 ms = 5 s, until both values have arrived and the coil
                // is off. On timeout the asserts below fail.
                for (int i = 0; i < 100 && (holding.Float_CurrentValue == null || coilRead.Discrete_CurrentValue == null || device.Coils[7]); i++) Thread.Sleep(50);
                tester.Stop(false);

                // The value comes back as a string that may use a comma as decimal separator, so
                // it is normalised before an invariant parse.
                Assert.Equal(12.5, double.Parse(holding.Float_CurrentValue.Replace(',', '.'), CultureInfo.InvariantCulture));
                Assert.NotNull(coilRead.Discrete_CurrentValue);   // a coil read answers the read entry, not the write entry
                Assert.False(device.Coils[7]);                     // the write entry switched the coil off
            }
        }

        [Fact]
        public void LinkTest_WithNoLinesAsksToStopInsteadOfFailing()
        {
            using (var device = new ModbusDevice())
            {
                Settings.Interface = Settings.Interfaces.Ethernet;
                Settings.TCP_IP = "127.0.0.1";
                Settings.TCP_Port = device.StartTcp();
                var tester = new Tester(0);
                string reason = null;
                // If the event never fires, reason stays null and the assertion fails.
                tester.onNeedStop += s => reason = s as string;
                // Start succeeds even with an empty list; the empty list is reported through
                // onNeedStop.
                Assert.True(tester.Start(true, false));
                tester.Stop(false);
                Assert.Equal("Нет устройств для опроса", reason);
            }
        }

        [Fact]
        public void Start_OverTcpConnectsTimeAfterTimeButNeverToAnAbsentDevice()
        {
            Settings.Interface = Settings.Interfaces.Ethernet;
            Settings.TCP_IP = "127.0.0.1";
            using (var device = new ModbusDevice())
            {
                Settings.TCP_Port = device.StartTcp();
                var tester = new Tester(0);
                // Twelve start/stop cycles on one tester: each Stop must leave the link able to
                // connect again.
                for (int i = 0; i < 12; i++)
                {
                    Assert.True(tester.Start(true, false), "start " + (i + 1));
                    tester.Stop(false);
                }
            }
            // The stub is disposed here, so nothing listens on that port. Start must fail, and
            // fail again on a second try.
            var absent = new Tester(0);
            Assert.False(absent.Start(true, false));
            Assert.False(absent.Start(true, false));
        }

        [Fact]
        public void Settings_AreSavedAndReadBack()
        {
            string file = new FileInfo(typeof(Settings).Assembly.Location).DirectoryName + "\\" + Settings.SettingsFile;
            try
            {
                Settings.Interface = Settings.Interfaces.Ethernet;
                Settings.PortName = "/dev/ttyUSB1";
                Settings.Addres = 17;
                Settings.TCP_IP = "127.0.0.1";
                Settings.TCP_Port = 1502;
                Settings.Save();
                // Every field is changed before Read, so each assertion proves the value came from
                // the file.
                Settings.Interface = Settings.Interfaces.RS_485;
                Settings.PortName = "COM5";
                Settings.Addres = 1;
                Settings.TCP_IP = "";
                Settings.TCP_Port = 502;
                Settings.Read();
                Assert.Equal(Settings.Interfaces.Ethernet, Settings.Interface);
                Assert.Equal("/dev/ttyUSB1", Settings.PortName);
                Assert.Equal(17, Settings.Addres);
                Assert.Equal("127.0.0.1", Settings.TCP_IP);
                Assert.Equal(1502, Settings.TCP_Port);
            }
            finally
            {
                // Removes the file and puts Addres back to 1 for the tests that follow.
                File.Delete(file);
                Settings.Addres = 1;
            }
        }
    }
}
