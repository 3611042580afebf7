/*
 * Turns S300 replies into register values, builds the request frames that pages ask for, and saves
 * or loads the register configuration as XML. Page callbacks build raw frames, wrap them with
 * GeneratePack, queue them with AddPackToList and start transmission with StartSend. Each
 * sent/received pair then reaches AnalyzeAnswer. It checks for an error reply or a mismatch,
 * handles confirm commands with timed pauses, and otherwise copies data into the registers of
 * every matching page. SaveAs writes the register values to a file and Read loads them back, but
 * only if the file's identity matches this module. The enums give the codes for slots, channels,
 * module combinations and confirm commands.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.Model.Devices.Base;
using System.Windows;

namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300 : Driver, IDevice
    {
        /// <summary>
        /// Handles one exchange and returns true when the exchange was consumed, even after an
        /// error or a pause, and false when the reply carries error code 0x05 or 0x06 or when there
        /// is no data to unpack. Any exception from register updates is reported through
        /// MakeException rather than thrown.
        /// </summary>
        protected bool AnalyzeAnswer(Pack sPack, Pack rPack)
        {   
            // Both lists keep a short history of exchanges. Each is emptied completely, not
            // trimmed, once its count exceeds DEF1_CH_F_STATUS, so it grows to that limit plus one
            // and then starts again from zero.
            spacks.Add(sPack);
            rpacks.Add(rPack);
            if (spacks.Count > DEF1_CH_F_STATUS) spacks.Clear();
            if (rpacks.Count > DEF1_CH_F_STATUS) rpacks.Clear();
            // Listeners get the sent and received packs rendered as text and joined by an arrow.
            // This fires before any check, so error replies are reported too.
            if (onPackRecived != null) onPackRecived.Invoke(this, sPack.ToString() + " => " + rPack.ToString());
            // Проверка на ошибку протокола

            if (rPack.Function == sPack.Function + 0x80)
            {
                string err = "";

                // An error reply repeats the request's function with 0x80 added. For example, a
                // failed 0x03 comes back as 0x83, and its error code is read from the position the
                // received pack gives in ErrCodeIndex.
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01: err = "Принятый код функции не поддерживается";
                        break;
                    case 0x02: err = "Указанный адрес данных не доступен";
                        break;
                    case 0x03: err = "Недопустимая величина данных";
                        break;
                    case 0x04: err = "Заблокирован от записи"; break;
                    case 0x05: err = "Устройство думает";
                        // Codes 0x05 and 0x06 are reported without the "incorrect access" prefix
                        // and make the method return false, unlike every other code.
                        MakeException(err);
                        return false;
                    case 0x06: err = "Устройство думает";
                        MakeException(err);
                        return false;
                    default: err = "Неидентефицируемый код ошибки";
                        break;
                }

                // Codes 0x01 to 0x04 and any unknown code get the prefixed message, and the
                // exchange still counts as handled.
                MakeException("Некорректное обращение к модулю: " + err);
                return true;
            }

            // Проверка целостности регистровых данных
            if (rPack.Function != sPack.Function ||
                sPack.CountReplace != rPack.Buffer.Length)
            {
                // A reply counts as inconsistent when its function differs from the request's, or
                // when its buffer length differs from the sent pack's CountReplace. Both interface
                // branches pause for the same 1000 ms before returning true, so nothing is
                // unpacked.
                if (Settings_Interface == Settings.Interfaces.RS_485)
                {
                    Pause(1000, "Ошибка чтения");
                }
                else
                {
                    Pause(1000, "Ошибка чтения");
                }

                return true;
            }
            else
            {
                // Распаковка пакетов
                uint[] addrs = sPack.GetRegNums();
                // For a write, the values come from the sent pack, because those are what the
                // device now holds. For a read, they come from the reply.
                byte[] data = (sPack.isWrite) ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();

                // Ответ при подтверждении записи / рестарте / перезагрузке
                if (addrs.Length > 0 && addrs[0] == DEF_CONFIRM)
                {
                    // Extra settle time for a confirm command is 500 ms for each slot fitted with
                    // an AI card, tripled during calibration. With both slots AI and IsCalibrating
                    // set, that is (500 + 500) * 3 = 3000 ms, so a WRITE confirm pauses 500 + 3000
                    // = 3500 ms.
                    bool isEthernet = (Settings_Interface == Settings.Interfaces.Ethernet);
                    int addTime = 0;

                    if (SLOT_L == SLOTTYPE.AI) addTime += 500;
                    if (SLOT_R == SLOTTYPE.AI) addTime += 500;
                    if (IsCalibrating) addTime *= 3;

                    // The first two data bytes hold the WriteType code, high byte first. It is
                    // matched the same way the OnWriteEnd handlers encode it, so a WRITE confirm
                    // is 0xAA followed by 0xBD.
                    if (data[0] == (byte)(((int)WriteType.WRITE) >> 8) &&
                        data[1] == (byte)(((int)WriteType.WRITE) & 0xFF)) Pause(500 + addTime, "Применение конфигурации");

                    if (data[0] == (byte)(((int)WriteType.DEFAULT) >> 8) &&
                        data[1] == (byte)(((int)WriteType.DEFAULT) & 0xFF)) Pause(750 + addTime, "Сброс конфигурации");

                    if (data[0] == (byte)(((int)WriteType.CALIBR) >> 8) &&
                        data[1] == (byte)(((int)WriteType.CALIBR) & 0xFF)) Pause(1000 + addTime, "Автокалибровка");

                    if (data[0] == (byte)(((int)WriteType.RELOAD) >> 8) &&
                        data[1] == (byte)(((int)WriteType.RELOAD) & 0xFF))
                    {
                        // On Ethernet the driver is stopped before the reboot pause and the TCP
                        // link is reconnected after it, because the module drops the connection
                        // while restarting. Serial links only wait.
                        if (isEthernet) CallOnStop();

                        Pause(2500 + addTime, "Перезагрузка модуля");

                        if (isEthernet) driverTCP.SimplyRecconect();
                    }
                    // A confirm exchange never updates page registers, whichever command it
                    // carried, including an unknown code.
                    return true;
                }

                if (data == null) return false;

                // The flag stays false while registers are being filled and is set back to true
                // afterwards, even when an exception was caught.
                IsAutoDiapasoned = false;
                try
                {
                    if (addrs.Length > 0)
                    {
                        uint main_addr = addrs[0];
                        
                        // Every page whose read or write function equals the pack's function is
                        // tried, so more than one page can receive the same data.
                        foreach (var page in Pages)
                        {
                            byte func = (sPack.isWrite) ? page.WFunc : page.RFunc;
                            byte pfunc = sPack.Function;

                            if (func != pfunc) continue;

                            // For the file-record functions 0x14 and 0x15, a page matches by the
                            // file and record numbers in the sent pack. For all other functions, a
                            // page matches when it owns a register at the first requested address.
                            if (func == 0x14 || func == 0x15)
                            {
                                ushort fnum = sPack.FileNumber;
                                ushort rnum = sPack.RecordNumber;
                        
                                if (fnum == page.FileNumber && rnum == page.RecordNumber)
                                {
                                    // если событие, то сбор данных с блоков страницы
                                    if (sPack.isWrite) page.CallWrited(); 
                                    else page.CallReaded();
                                    // The page's read or write event fires before its registers
                                    // get the new values. Address i maps to word i of the data,
                                    // that is, bytes i*2 and i*2+1.
                                    for (int i = 0; i < addrs.Length; i++)
                                    {
                                        uint addr = addrs[i];

                                        if (page.Registers.ContainsKey(addr))
                                        {
                                            // распаковка данных для mega регистров
                                            int len = 1;
                                            var register = page.Registers[addr];
                                            if (register is TRegister_Mega) len = (register as TRegister_Mega).Length;

                                            // A TRegister_Mega takes Length consecutive words
                                            // starting at its own position. With addresses [100,
                                            // 101, 102] and a Mega of length 2 at index 1, it
                                            // receives bytes 2 to 5. Any register at address 102
                                            // still gets its own word.
                                            byte[] internal_data = new byte[len * 2];

                                            for (uint c = 0; c < len; c++)
                                            {
                                                internal_data[c * 2] = data[((c + i) * 2)];
                                                internal_data[c * 2 + 1] = data[((c + i) * 2) + 1];
                                            }

                                            register.SetValue(internal_data);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The same unpacking as the file-record branch, keyed by the first
                                // address instead of file and record numbers.
                                if (page.Registers.ContainsKey(main_addr))
                                {
                                    // если событие, то сбор данных с блоков страницы
                                    if (sPack.isWrite) page.CallWrited(); 
                                    else page.CallReaded();
                                    
                                    for (int i = 0; i < addrs.Length; i++)
                                    {
                                        uint addr = addrs[i];

                                        if (page.Registers.ContainsKey(addr))
                                        {
                                            // распаковка данных для mega регистров
                                            int len = 1;
                                            var register = page.Registers[addr];
                                            if (register is TRegister_Mega) len = (register as TRegister_Mega).Length;

                                            byte[] internal_data = new byte[len * 2];

                                            for (uint c = 0; c < len; c++)
                                            {
                                                internal_data[c * 2] = data[((c + i) * 2)];
                                                internal_data[c * 2 + 1] = data[((c + i) * 2) + 1];
                                            }

                                            register.SetValue(internal_data);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is reported. Registers set before the failure keep their
                    // new values.
                    MakeException(ex.Message);
                }
                IsAutoDiapasoned = true;

                return true;
            }
        }

        /// <summary>
        /// The frame is laid out as address, function, start offset (high, low), register count
        /// (high, low), a byte count of twice the register count, and then the caller's bytes. It
        /// is queued and sending starts at once. This layout is shared with
        /// Page_NeedWrite_config_reload, Page_NeedWrite_config and Page_NeedWrite.
        /// </summary>
        private void Page_NeedWrite_config_reload_confirm(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] package = new byte[7 + buffer.Length];

            package[0] = Addres;
            package[1] = function;
            package[2] = (byte)(offset >> 8);
            package[3] = (byte)(offset & 0xFF);
            package[4] = (byte)(count_regs >> 8);
            package[5] = (byte)(count_regs & 0xFF);
            package[6] = (byte)(count_regs * 2);

            // The caller's buffer is copied as is from byte 7 on. Its length is not checked
            // against count_regs.
            for (int i = 0; i < buffer.Length; i++)
                package[7 + i] = buffer[i];

            AddPackToList(GeneratePack(package));
            StartSend();
        }

        private void Page_NeedWrite_config_reload(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] package = new byte[7 + buffer.Length];

            package[0] = Addres;
            package[1] = function;
            package[2] = (byte)(offset >> 8);
            package[3] = (byte)(offset & 0xFF);
            package[4] = (byte)(count_regs >> 8);
            package[5] = (byte)(count_regs & 0xFF);
            package[6] = (byte)(count_regs * 2);

            for (int i = 0; i < buffer.Length; i++)
                package[7 + i] = buffer[i];

            AddPackToList(GeneratePack(package));
            StartSend();
        }

        /// <summary>
        /// Runs after a configuration page finishes writing. If IsConfirmWrite is set, it sends a
        /// single-register write (function 0x06) of the WRITE code to register DEF_CONFIRM, and
        /// AnalyzeAnswer answers that with the "apply configuration" pause.
        /// </summary>
        private void Page_OnWriteEnd_config(object sender)
        {
            if (IsConfirmWrite)
            {
                var package = GeneratePack(new byte[]
                {
                            Addres,
                            0x06,
                            0x00,
                            DEF_CONFIRM,
                            (byte)(((int)WriteType.WRITE) >> 8),
                            (byte)(((int)WriteType.WRITE) & 0xFF)
                        });

                AddPackToList(package);
                StartSend();
            }
        }

        /// <summary>
        /// Sends the RELOAD code to DEF_CONFIRM once writing ends, but only when IsConfirmReload is
        /// set. Its reply triggers the Ethernet stop, pause and reconnect sequence in
        /// AnalyzeAnswer.
        /// </summary>
        private void Page_OnWriteEnd_config_reload(object sender)
        {
            if (IsConfirmReload)
            {
                var package = GeneratePack(new byte[]
                {
                            Addres,
                            0x06,
                            0x00,
                            DEF_CONFIRM,
                            (byte)(((int)WriteType.RELOAD) >> 8),
                            (byte)(((int)WriteType.RELOAD) & 0xFF)
                        });

                AddPackToList(package);
                StartSend();
            }
        }

        /// <summary>
        /// Also sends the RELOAD code, but it is gated by IsConfirmWrite rather than
        /// IsConfirmReload.
        /// </summary>
        private void Page_OnWriteEnd_config_reload_confirm(object sender)
        {
            if (IsConfirmWrite)
            {
                var package = GeneratePack(new byte[]
                {
                            Addres,
                            0x06,
                            0x00,
                            DEF_CONFIRM,
                            (byte)(((int)WriteType.RELOAD) >> 8),
                            (byte)(((int)WriteType.RELOAD) & 0xFF)
                        });

                AddPackToList(package);
                StartSend();
            }
        }

        /// <summary>
        /// Sends the CALIBR code when IsConfirmWrite is set. The reply makes AnalyzeAnswer pause
        /// 1000 ms plus the AI slot allowance.
        /// </summary>
        private void Page_OnWriteEnd_autocalibr(object sender)
        {
            if (IsConfirmWrite)
            {
                var package = GeneratePack(new byte[]
                {
                            Addres,
                            0x06,
                            0x00,
                            DEF_CONFIRM,
                            (byte)(((int)WriteType.CALIBR) >> 8),
                            (byte)(((int)WriteType.CALIBR) & 0xFF)
                        });

                AddPackToList(package);
                StartSend();
            }
        }

        private void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] package = new byte[7 + buffer.Length];

            package[0] = Addres;
            package[1] = function;
            package[2] = (byte)(offset >> 8);
            package[3] = (byte)(offset & 0xFF);
            package[4] = (byte)(count_regs >> 8);
            package[5] = (byte)(count_regs & 0xFF);
            package[6] = (byte)(count_regs * 2);

            for (int i = 0; i < buffer.Length; i++)
                package[7 + i] = buffer[i];

            AddPackToList(GeneratePack(package));
            StartSend();
        }

        private void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] package = new byte[7 + buffer.Length];

            package[0] = Addres;
            package[1] = function;
            package[2] = (byte)(offset >> 8);
            package[3] = (byte)(offset & 0xFF);
            package[4] = (byte)(count_regs >> 8);
            package[5] = (byte)(count_regs & 0xFF);
            package[6] = (byte)(count_regs * 2);

            for (int i = 0; i < buffer.Length; i++)
                package[7 + i] = buffer[i];

            AddPackToList(GeneratePack(package));
            StartSend();
        }

        /// <summary>
        /// A read request is the address, function, start offset and register count, each 16-bit
        /// value sent high byte first, with no byte count or data.
        /// </summary>
        private void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            AddPackToList(GeneratePack(new byte[]{
                Addres,
                function,
                (byte)(offset >> 8),
                (byte)(offset & 0xFF),
                (byte)(count_regs >> 8),
                (byte)(count_regs & 0xFF)
                }));

            StartSend();
        }

        /// <summary>
        /// Loads a file written by SaveAs into the pages' registers and returns false on a wrong
        /// module or on any parse error. Values applied before a failure stay applied.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(file.FullName);
                XmlNode node = xmlDoc.DocumentElement;

                // GenerateReadEvents is switched off for every page during the import and restored
                // on every exit path, including the early returns and the catch block.
                foreach (IPage page in Pages)
                    page.GenerateReadEvents = false;

                // Определяем заголовок устройства
                string model = node.ChildNodes[0].Attributes[0].Value.ToString();
                // The identity is read by attribute position: the first attribute is the name and
                // the second is the module type in hex. This matches the order in which SaveAs
                // creates Name and Type.
                if (model != "S300")
                {
                    MakeException("Модуль в файле не принадлежит линейке S300!");

                    foreach (IPage page in Pages)
                        page.GenerateReadEvents = true;

                    return false;
                }
                // Определяем тип устройства
                UInt16 typeModul = Convert.ToUInt16(node.ChildNodes[0].Attributes[1].Value.ToString(), 16);
                // For example, a file written with Type "3061" parses to 0x3061 and loads only
                // into a module whose SLOTS value is 0x3061.
                if (typeModul != (int)this.SLOTS)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с данным модулем S300!");

                    foreach (IPage page in Pages)
                        page.GenerateReadEvents = true;

                    return false;
                }

                // Обработка страниц
                string page_header;

                foreach (XmlNode page_node in node.ChildNodes[1].ChildNodes)
                {
                    // Any child of the second element that is not a Page throws, and the catch
                    // turns that into the "file damaged" report.
                    if (page_node.Name != "Page") throw new Exception();

                    page_header = page_node.Attributes["Header"].Value;

                    foreach (IPage page in Pages)
                    {
                        // Pages are matched by their Header text. A page in the file with no
                        // matching header is skipped silently.
                        if (page.Header.Equals(page_header))
                        {
                            uint offset;
                            // Обработка регистров
                            foreach (XmlNode reg_node in page_node.ChildNodes)
                            {
                                // Offsets are stored in hex, so "0064" addresses register key 100.
                                // Offsets this module does not have are ignored.
                                offset = Convert.ToUInt32(reg_node.Attributes["Offset"].Value, 16);
                                byte[] data = UnParseBuffer(reg_node.Attributes["Value"].Value);

                                if (page.Registers.ContainsKey(offset)) page.Registers[offset].SetValue(data);
                            }
                        }
                    }
                }

                // Events are enabled again only after every register has been set.
                foreach (IPage page in Pages)
                    page.GenerateReadEvents = true;

                return true;
            }
            catch(Exception ex)
            {
                // Every failure inside the import, from a missing attribute to a bad hex number,
                // ends here with the same message.
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage page in Pages)
                    page.GenerateReadEvents = true;
                return false;
            }
        }

        /// <summary>
        /// Writes a Modul root element with an Identify element (Name and Type) and a Pages section
        /// holding one Register element per register. Returns false after reporting any failure.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            try
            {

                // Создать основной узел XML документа
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement xModul = xmlDoc.CreateElement("Modul");
                XmlElement xModul_Ident = xmlDoc.CreateElement("Identify");
                // Name must be created before Type, because Read looks the two up by position.
                // Type is the value of register key 30000 on the first page, written as four hex
                // digits.
                CreateAttributeForElement(xmlDoc, ref xModul_Ident, "Name", "S300");
                // Создаем заголовок
                CreateAttributeForElement(xmlDoc, ref xModul_Ident, "Type", Convert.ToUInt16((Pages[0].Registers[30000] as IRegisterVision).Value).ToString("X4"));
                xModul.AppendChild(xModul_Ident);
                // Создаем разделы
                XmlElement xModul_Pages = xmlDoc.CreateElement("Pages");

                foreach (IPage page in Pages)
                {
                    // The page with this header is not saved, so Read never overwrites its
                    // registers.
                    if (page.Header == "Идентификатор") continue;

                    var xPage = xmlDoc.CreateElement("Page");
                    CreateAttributeForElement(xmlDoc, ref xPage, "Header", page.Header);

                    // Создаем регистры
                    foreach (IRegisterMemory reg in page.Registers.Values)
                    {
                        var xReg = xmlDoc.CreateElement("Register");
                        // Offsets are written as four hex digits and read back by Read with base
                        // 16.
                        CreateAttributeForElement(xmlDoc, ref xReg, "Offset", reg.Offset.ToString("X4"));
                        // Values are turned into text by ParseBuffer. Read passes that text back
                        // through UnParseBuffer before calling SetValue.
                        CreateAttributeForElement(xmlDoc, ref xReg, "Value", ParseBuffer(reg.GetValue()));
                        xPage.AppendChild(xReg);
                    }

                    xModul_Pages.AppendChild(xPage);
                }
                xModul.AppendChild(xModul_Pages);
                // Сохраняем конфигурацию
                xmlDoc.AppendChild(xModul);
                // The file is written in one step at the end, so an exception while building the
                // document leaves any existing file untouched.
                xmlDoc.Save(file.FullName);

                return true;
            }
            catch(Exception ex)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }

        #region Core
        /// <summary>
        /// The high nibble groups channels by kind and the low bits number the channel within it.
        /// Analog inputs have three subgroups: 0x60, 0x61 and 0x62.
        /// </summary>
        public enum CHANNELTYPE
        {
            NONE = 0x0000,

            DI00 = 0x1000,
            DI01 = 0x1001,
            DI02 = 0x1002,

            DO00 = 0x2000,

            RO00 = 0x3000,

            RTD00 = 0x4000,
            RTD01 = 0x4001,
            RTD02 = 0x4002,
            RTD03 = 0x4003,
            RTD04 = 0x4004,
            RTD05 = 0x4005,
            RTD06 = 0x4006,
            RTD07 = 0x4007,
            RTD08 = 0x4008,
            RTD09 = 0x4009,
            RTD0A = 0x400A,
            RTD0B = 0x400B,
            RTD0C = 0x400C,
            RTD0D = 0x400D,
            RTD0E = 0x400E,
            RTD0F = 0x400F,
            RTD10 = 0x4010,

            TC00 = 0x5000,
            TC01 = 0x5001,
            TC02 = 0x5002,
            TC03 = 0x5003,
            TC04 = 0x5004,
            TC05 = 0x5005,
            TC06 = 0x5006,
            TC07 = 0x5007,
            TC08 = 0x5008,
            TC09 = 0x5009,
            TC0a = 0x500a,
            TC0b = 0x500b,
            TC0c = 0x500c,

            AIa0 = 0x6000,
            AIa1 = 0x6001,
            AIa2 = 0x6002,
            AIa3 = 0x6003,
            AIa4 = 0x6004,
            AIa5 = 0x6005,
            AIa6 = 0x6006,
            AIb0 = 0x6100,
            AIb1 = 0x6102,
            AIb2 = 0x6103,
            AIc0 = 0x6200,
            AIc1 = 0x6201,
            AIc2 = 0x6202,
            AIc3 = 0x6203,
            AIc4 = 0x6204,

            AO00 = 0x7000,
            AO01 = 0x7001,
            AO02 = 0x7002
        }

        /// <summary>
        /// One code per card kind that can sit in a slot. The value is used as a nibble in
        /// MODULTYPE.
        /// </summary>
        public enum SLOTTYPE
        {
            NONE = 0x00,
            DI = 0x01,
            DO = 0x02,
            RO = 0x03,
            RTD = 0x04,
            TC = 0x05,
            AI = 0x06,
            AIh = 0x07,
            AO = 0x08,
            AOh = 0x09,
            AIh4 = 0x0A
        }

        /// <summary>
        /// Each value is 0x3000 plus the SLOTTYPE of the first part of the name plus sixteen times
        /// the SLOTTYPE of the second part. For example, RTD_AI is 0x3000 + 0x04 + 0x60 = 0x3064.
        /// </summary>
        public enum MODULTYPE
        {
              NONE_NONE = 0x3000,

                NONE_DI = 0x3010,
                NONE_DO = 0x3020,
                NONE_RO = 0x3030,
               NONE_RTD = 0x3040,
                NONE_TC = 0x3050,
                NONE_AI = 0x3060,
               NONE_AIh = 0x3070,
                NONE_AO = 0x3080,
               NONE_AOh = 0x3090,
              NONE_AIh4 = 0x30A0,

                DI_NONE = 0x3001,
                   DI_DI = 0x3011,
                   DI_DO = 0x3021,
                   DI_RO = 0x3031,
                  DI_RTD = 0x3041,
                   DI_TC = 0x3051,
                   DI_AI = 0x3061,
                  DI_AIh = 0x3071,
                   DI_AO = 0x3081,
                  DI_AOh = 0x3091,
                 DI_AIh4 = 0x30A1,

                DO_NONE = 0x3002,
                   DO_DI = 0x3012,
                   DO_DO = 0x3022,
                   DO_RO = 0x3032,
                  DO_RTD = 0x3042,
                   DO_TC = 0x3052,
                   DO_AI = 0x3062,
                  DO_AIh = 0x3072,
                   DO_AO = 0x3082,
                  DO_AOh = 0x3092,
                 DO_AIh4 = 0x30A2,

                RO_NONE = 0x3003,
                   RO_DI = 0x3013,
                   RO_DO = 0x3023,
                   RO_RO = 0x3033,
                  RO_RTD = 0x3043,
                   RO_TC = 0x3053,
                   RO_AI = 0x3063,
                  RO_AIh = 0x3073,
                   RO_AO = 0x3083,
                  RO_AOh = 0x3093,
                 RO_AIh4 = 0x30A3,

               RTD_NONE = 0x3004,
                  RTD_DI = 0x3014,
                  RTD_DO = 0x3024,
                  RTD_RO = 0x3034,
                 RTD_RTD = 0x3044,
                  RTD_TC = 0x3054,
                  RTD_AI = 0x3064,
                 RTD_AIh = 0x3074,
                  RTD_AO = 0x3084,
                 RTD_AOh = 0x3094,
                RTD_AIh4 = 0x30A4,

                TC_NONE = 0x3005,
                   TC_DI = 0x3015,
                   TC_DO = 0x3025,
                   TC_RO = 0x3035,
                  TC_RTD = 0x3045,
                   TC_TC = 0x3055,
                   TC_AI = 0x3065,
                  TC_AIh = 0x3075,
                   TC_AO = 0x3085,
                  TC_AOh = 0x3095,
                 TC_AIh4 = 0x30A5,

                AI_NONE = 0x3006,
                   AI_DI = 0x3016,
                   AI_DO = 0x3026,
                   AI_RO = 0x3036,
                  AI_RTD = 0x3046,
                   AI_TC = 0x3056,
                   AI_AI = 0x3066,
                  AI_AIh = 0x3076,
                   AI_AO = 0x3086,
                  AI_AOh = 0x3096,
                 AI_AIh4 = 0x30A6,

               AIh_NONE = 0x3007,
                  AIh_DI = 0x3017,
                  AIh_DO = 0x3027,
                  AIh_RO = 0x3037,
                 AIh_RTD = 0x3047,
                  AIh_TC = 0x3057,
                  AIh_AI = 0x3067,
                 AIh_AIh = 0x3077,
                  AIh_AO = 0x3087,
                 AIh_AOh = 0x3097,
                AIh_AIh4 = 0x30A7,

                AO_NONE = 0x3008,
                   AO_DI = 0x3018,
                   AO_DO = 0x3028,
                   AO_RO = 0x3038,
                  AO_RTD = 0x3048,
                   AO_TC = 0x3058,
                   AO_AI = 0x3068,
                  AO_AIh = 0x3078,
                   AO_AO = 0x3088,
                  AO_AOh = 0x3098,
                 AO_AIh4 = 0x30A8,

               AOh_NONE = 0x3009,
                  AOh_DI = 0x3019,
                  AOh_DO = 0x3029,
                  AOh_RO = 0x3039,
                 AOh_RTD = 0x3049,
                  AOh_TC = 0x3059,
                  AOh_AI = 0x3069,
                 AOh_AIh = 0x3079,
                  AOh_AO = 0x3089,
                 AOh_AOh = 0x3099,
                AOh_AIh4 = 0x30A9,

              AIh4_NONE = 0x300A,
                 AIh4_DI = 0x301A,
                 AIh4_DO = 0x302A,
                 AIh4_RO = 0x303A,
                AIh4_RTD = 0x304A,
                 AIh4_TC = 0x305A,
                 AIh4_AI = 0x306A,
                AIh4_AIh = 0x307A,
                 AIh4_AO = 0x308A,
                AIh4_AOh = 0x309A,
               AIh4_AIh4 = 0x30AA

        }

        /// <summary>
        /// Each code is sent to register DEF_CONFIRM as two bytes, high byte first, and recognised
        /// again in AnalyzeAnswer by the same split.
        /// </summary>
        public enum WriteType
        {
            DEFAULT = 0xAABC,   // Сброс конфигурации  в контроллере
            WRITE = 0xAABD, // Подтверждение после записи
            RELOAD = 0xAABB,    // Перезапуск
            CALIBR = 0xAABE // Запуск автокалибровки
        }

        #endregion

        #region INTERFACE: IDevice
        /// <summary>
        /// Returns the driver's own list rather than a copy, so changes made by callers affect the
        /// driver.
        /// </summary>
        public List<IPage> Pages
        {
            get { return pages; }
        }

        public IPage CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }

        public string FactoryNumber
        {
            get 
            { 
                // The factory number is register key 1 on the second page, shown as eight hex
                // digits. A value of 0x1A2B gives "00001A2B".
                return Convert.ToUInt32((Pages[1].Registers[1] as IRegisterVision).Value).ToString("X8");
            }
        }

        public string Name
        {
            get { return "S300"; }
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Asks every page to read, in list order.
        /// </summary>
        public void ReadAll()
        {
            foreach (IPage page in Pages) page.Read();
        }

        #region Footer
        /// <summary>
        /// Returns the stored footer control.
        /// </summary>
        public UserControl vFooter
        {
            get
            {
                return vfooter;
            }
        }
        #endregion

        #region Header
        public UserControl vHeader
        {
            get
            {
                return vheader;
            }
        }
        #endregion
        #endregion
    }
}
