/*
 * Driver for an S100 discrete-input module that talks Modbus RTU. The constructor builds six
 * register pages in a fixed order (identify, inputs, status, counters, interface, configuration),
 * and the rest of the class finds them by that position. Each page's read and write requests go to
 * ReadPage, WritePage or WritePage_config, which build request frames and queue them for sending.
 * Every answer arrives in AnalyzeAnswerRTU, which tells the matching pages and spreads the
 * returned words into registers by address. A background polling thread rereads status, identify
 * and inputs, and SaveAs/Read save register values to XML and load them back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.View.S100;
using System.Linq;

namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Adds the device pages, the polling loop, XML persistence and answer parsing on top of
    /// Driver. Frame queueing, sending and CRC handling come from the base class.
    /// </summary>
    public class S100DI : Driver, IDevice
    {
        /// <summary>
        /// The order of Pages.Add calls fixes the page indices. Those indices must agree with the
        /// CONST_PAGEINDEX values and with every Pages[n] lookup in this class. AnalyzeAnswerRTU is
        /// hooked to onAnswer before any page exists, so every reply goes through it.
        /// </summary>
        public S100DI(byte _addres):base(_addres)
        {
            onAnswer += AnalyzeAnswerRTU;

            // The identify page uses function 0x04, which in Modbus is read input registers. It
            // holds five consecutive registers starting at 0x7530.
            TPage page = new TPage(this, 0x04, 0x00, true, false, "Идентификатор", true);

            page.NeedRead += ReadPage;
            Pages.Add(page);
            // Module type register. Its default of 103 is 0x0067, the "DI-16" combo entry. SaveAs
            // shifts this value left by 8 to write the Type attribute, so 0x0067 becomes "6700".
            // Read checks for that same 0x6700, and the header also receives it.
            page.Registers.Add(0x7530, new TRegister_Simply(page, 0x7530, true, "Тип модуля", ERegValueType.UInt16, (ushort)103, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("DI-16", (ushort)0x0067)).AddComboBoxValue(new ComboBoxValue("DO-16", (ushort)0x0068)).AddComboBoxValue(new ComboBoxValue("RO-8", (ushort)0x0070)).AddComboBoxValue(new ComboBoxValue("AI-6", (ushort)0x0065)).AddComboBoxValue(new ComboBoxValue("AO-4", (ushort)0x0066)).AddComboBoxValue(new ComboBoxValue("UI-4", (ushort)0x006C)).AddComboBoxValue(new ComboBoxValue("UAI-4", (ushort)0x006D)).AddComboBoxValue(new ComboBoxValue("RTD-6", (ushort)0x006A)).AddComboBoxValue(new ComboBoxValue("TC-8", (ushort)0x006B)) as TRegister_Simply);
            page.Registers.Add(0x7531, new TRegister_Simply(page, 0x7531, true, "Версия ВПО", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Hex));
            page.Registers.Add(0x7532, new TRegister_Simply(page, 0x7532, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Numeric));
            // FactoryNumber reads the serial number back from this register.
            page.Registers.Add(0x7533, new TRegister_Simply(page, 0x7533, true, "Заводской номер", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Numeric));
            page.Registers.Add(0x7534, new TRegister_Simply(page, 0x7534, true, "Дата производства", ERegValueType.UInt16, (ushort)279, ERegVisionType.DateS100));
            

            // The inputs page has a single register, 0x7543. AnalyzeAnswerRTU watches that address
            // to signal this page.
            TPage page2 = new TPage(this, 0x04, 0x00, true, false, "Входы", true);
            page2.NeedRead += ReadPage;
            Pages.Add(page2);
            // One 16-bit word split into sixteen children. The two numbers after the parent run
            // 0..15 with width 1 here, and 0/8 with width 8 on the byte-sized children further
            // down, so they mark the start bit and the bit count within the word.
            var p_DI = new TRegister_Parent(page2, 0x7543);
            page2.Registers.Add(0x7543, p_DI.AddChild(new TRegister_Child(page2, p_DI, 0, 1, false, "DI-1", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 1, 1, false, "DI-2", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 2, 1, false, "DI-3", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 3, 1, false, "DI-4", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 4, 1, false, "DI-5", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 5, 1, false, "DI-6", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 6, 1, false, "DI-7", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 7, 1, false, "DI-8", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 8, 1, false, "DI-9", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 9, 1, false, "DI-10", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 10, 1, false, "DI-11", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 11, 1, false, "DI-12", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 12, 1, false, "DI-13", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 13, 1, false, "DI-14", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 14, 1, false, "DI-15", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page2, p_DI, 15, 1, false, "DI-16", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child));


            // The status page is polled on every cycle of TaskProcessing. The footer also shows
            // it.
            TPage page3 = new TPage(this, 0x04, 0x00, true, true, "Статус", true);
            page3.NeedRead += ReadPage;
            Pages.Add(page3);
            var p_Status = new TRegister_Parent(page3, 0x754B);
            // Status word 0x754B holds eleven flag bits at positions 0 to 10. Bits 11 to 15 have
            // no child.
            page3.Registers.Add(0x754B, p_Status.AddChild(new TRegister_Child(page3, p_Status, 0, 1, false, "Ошибка канала", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 1, 1, false, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 2, 1, false, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 3, 1, false, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 4, 1, false, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 5, 1, false, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 6, 1, false, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 7, 1, false, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 8, 1, false, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 9, 1, false, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child).AddChild(new TRegister_Child(page3, p_Status, 10, 1, false, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child));
            // Signed 16-bit temperature with a 0.1 factor. The footer receives this register
            // together with the status word.
            page3.Registers.Add(0x754E, new TRegister_Simply(page3, 0x754E, true, "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor){Multiplexor = 0.1});

           

            // Counters use functions 3 and 16, the Modbus read holding registers and write
            // multiple registers codes. Writes go through the plain WritePage, with no access
            // frame sent first.
            TPage page4 = new TPage(this, 3, 16, false, false, "Счетчики");
            page4.NeedRead += ReadPage;
            page4.NeedWrite += WritePage;
            Pages.Add(page4);
            // Each counter is a 32-bit value spanning two 16-bit registers. That is why the
            // addresses step by 2, from 0x9C41 up to 0x9C5F. AnalyzeAnswerRTU uses
            // TRegister_Mega.Length to copy both words.
            page4.Registers.Add(0x9C41, new TRegister_Mega(page4, 0x9C41, false, "Счетчик 1", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C43, new TRegister_Mega(page4, 0x9C43, false, "Счетчик 2", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C45, new TRegister_Mega(page4, 0x9C45, false, "Счетчик 3", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C47, new TRegister_Mega(page4, 0x9C47, false, "Счетчик 4", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C49, new TRegister_Mega(page4, 0x9C49, false, "Счетчик 5", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C4B, new TRegister_Mega(page4, 0x9C4B, false, "Счетчик 6", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C4D, new TRegister_Mega(page4, 0x9C4D, false, "Счетчик 7", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C4F, new TRegister_Mega(page4, 0x9C4F, false, "Счетчик 8", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C51, new TRegister_Mega(page4, 0x9C51, false, "Счетчик 9", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C53, new TRegister_Mega(page4, 0x9C53, false, "Счетчик 10", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C55, new TRegister_Mega(page4, 0x9C55, false, "Счетчик 11", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C57, new TRegister_Mega(page4, 0x9C57, false, "Счетчик 12", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C59, new TRegister_Mega(page4, 0x9C59, false, "Счетчик 13", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C5B, new TRegister_Mega(page4, 0x9C5B, false, "Счетчик 14", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C5D, new TRegister_Mega(page4, 0x9C5D, false, "Счетчик 15", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));
            page4.Registers.Add(0x9C5F, new TRegister_Mega(page4, 0x9C5F, false, "Счетчик 16", ERegValueType.UInt32, (uint)0, ERegVisionType.Numeric));


            // Interface settings are written through WritePage_config, so each write is preceded
            // by the access frame.
            TPage page5 = new TPage(this, 3, 16, false, false, "Интерфейс");
            page5.NeedRead += ReadPage;
            page5.NeedWrite += WritePage_config;
            Pages.Add(page5);

            // The address is the low 8 bits of 0xAFC8, held as a child of a parent register.
            var r_Address = new TRegister_Parent(page5, 0xAFC8);
            // Combo values are the baud rate divided by 100. For example, 1152 stands for 115200,
            // and that is also the default.
            var r_Speed = new TRegister_Simply(page5, 0xAFC9, false, "Скорость", ERegValueType.UInt16, (ushort)1152, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("2400", (uint)24)).AddComboBoxValue(new ComboBoxValue("4800", (uint)48)).AddComboBoxValue(new ComboBoxValue("9600", (uint)96)).AddComboBoxValue(new ComboBoxValue("14400", (uint)144)).AddComboBoxValue(new ComboBoxValue("19200", (uint)192)).AddComboBoxValue(new ComboBoxValue("38400", (uint)384)).AddComboBoxValue(new ComboBoxValue("57600", (uint)576)).AddComboBoxValue(new ComboBoxValue("115200", (uint)1152)).AddComboBoxValue(new ComboBoxValue("230400", (uint)2304)) as TRegister_Simply;
            var r_Parity = new TRegister_Simply(page5, 0xAFCA, false, "Четность", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("нет", (uint)0)).AddComboBoxValue(new ComboBoxValue("even", (uint)1)).AddComboBoxValue(new ComboBoxValue("odd", (uint)2)) as TRegister_Simply;
            var r_StopBits = new TRegister_Simply(page5, 0xAFCB, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("1", (uint)1)).AddComboBoxValue(new ComboBoxValue("2", (uint)2)) as TRegister_Simply;
            // The timeout is scaled by 0.1 and the label is in seconds, so the default of 50 shows
            // as 5.0 s. The tooltip says a zero disables the timeout.
            var r_Timeout = new TRegister_Simply(page5, 0xAFCC, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)50, ERegVisionType.Multiplexor){ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются", Multiplexor = 0.1};
            page5.Registers.Add(0xAFC8, r_Address.AddChild(new TRegister_Child(page5, r_Address, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)0x01, ERegVisionType.Numeric)));
            page5.Registers.Add(0xAFC9, r_Speed);
            page5.Registers.Add(0xAFCA, r_Parity);
            page5.Registers.Add(0xAFCB, r_StopBits);
            page5.Registers.Add(0xAFCC, r_Timeout);


            // Configuration uses functions 0x03 and 0x10 (3 and 16, the same codes as the
            // counters) and the config write path with the access frame.
            TPage page6 = new TPage(this, 0x03, 0x10, false, false, "Конфигурация");
            page6.NeedRead += ReadPage;
            page6.NeedWrite += WritePage_config;
            Pages.Add(page6);
            // Sixteen debounce times, one per channel, at 0xAFD2..0xAFE1. Each has a default raw
            // 10 and a 0.1 factor.
            page6.Registers.Add(0xAFD2, new TRegister_Simply(page6, 0xAFD2, false, "Канал-1, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD3, new TRegister_Simply(page6, 0xAFD3, false, "Канал-2, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD4, new TRegister_Simply(page6, 0xAFD4, false, "Канал-3, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD5, new TRegister_Simply(page6, 0xAFD5, false, "Канал-4, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD6, new TRegister_Simply(page6, 0xAFD6, false, "Канал-5, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD7, new TRegister_Simply(page6, 0xAFD7, false, "Канал-6, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD8, new TRegister_Simply(page6, 0xAFD8, false, "Канал-7, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFD9, new TRegister_Simply(page6, 0xAFD9, false, "Канал-8, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDA, new TRegister_Simply(page6, 0xAFDA, false, "Канал-9, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDB, new TRegister_Simply(page6, 0xAFDB, false, "Канал-10, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDC, new TRegister_Simply(page6, 0xAFDC, false, "Канал-11, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDD, new TRegister_Simply(page6, 0xAFDD, false, "Канал-12, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDE, new TRegister_Simply(page6, 0xAFDE, false, "Канал-13, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFDF, new TRegister_Simply(page6, 0xAFDF, false, "Канал-14, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFE0, new TRegister_Simply(page6, 0xAFE0, false, "Канал-15, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});
            page6.Registers.Add(0xAFE1, new TRegister_Simply(page6, 0xAFE1, false, "Канал-16, время устранения дребезга, мс.", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor){Multiplexor = 0.1});

            // Despite its name, p_AFDA wraps register 0xAFEA, as do the next three parents for
            // 0xAFEB..0xAFED. Each word holds two 8-bit mode fields: bits 0..7 and bits 8..15.
            // Each field covers a pair of inputs and takes the combo values 0, 17 or 34.
            var p_AFDA = new TRegister_Parent(page6, 0xAFEA);
            // AnalyzeAnswerRTU uses 0xAFEA as the key register for signalling page 5.
            page6.Registers.Add(0xAFEA, p_AFDA.AddChild(new TRegister_Child(page6, p_AFDA, 0, 8, false, "Режим счётчиков входов 1 и 2", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child).AddChild(new TRegister_Child(page6, p_AFDA, 8, 8, false, "Режим счётчиков входов 3 и 4", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child));
            var p_AFDB = new TRegister_Parent(page6, 0xAFEB);
            page6.Registers.Add(0xAFEB, p_AFDB.AddChild(new TRegister_Child(page6, p_AFDB, 0, 8, false, "Режим счётчиков входов 5 и 6", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child).AddChild(new TRegister_Child(page6, p_AFDB, 8, 8, false, "Режим счётчиков входов 7 и 8", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child));
            var p_AFDC = new TRegister_Parent(page6, 0xAFEC);
            page6.Registers.Add(0xAFEC, p_AFDC.AddChild(new TRegister_Child(page6, p_AFDC, 0, 8, false, "Режим счётчиков входов 9 и 10", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child).AddChild(new TRegister_Child(page6, p_AFDC, 8, 8, false, "Режим счётчиков входов 11 и 12", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child));
            var p_AFDD = new TRegister_Parent(page6, 0xAFED);
            page6.Registers.Add(0xAFED, p_AFDD.AddChild(new TRegister_Child(page6, p_AFDD, 0, 8, false, "Режим счётчиков входов 13 и 14", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child).AddChild(new TRegister_Child(page6, p_AFDD, 8, 8, false, "Режим счётчиков входов 15 и 16", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Только инкремент", (byte)17)).AddComboBoxValue(new ComboBoxValue("Инкремент и декремент", (byte)34)) as TRegister_Child));

           




            // The footer and header are bound by page index and register key. Reordering the pages
            // above, or changing these addresses, breaks the casts, and the cast of a missing
            // match gives null.
            vfooter = new VFooterS100(Pages[2].Registers[0x754B] as TRegister_Parent, Pages[2].Registers[0x754E] as TRegister_Simply);
            vheader = new VHeaderS100(Pages[1].Registers[0x7543] as TRegister_Parent, Pages[0].Registers[0x7530] as TRegister_Simply, "DI-16", 0x6700);

            // Both the stop event and the stop request run the same cleanup. It re-enables read
            // events and clears IsOpacity.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;

            // Starts on the identify page. The polling loop only reads CurrentPage on its own when
            // it is not one of the first three pages.
            CurrentPage = Pages[0];
        }


        /// <summary>
        /// Always true for this module.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }


        #region TextExchange
        /// <summary>
        /// Raised once per answer with "sent =&gt; received" frame text, before the answer is
        /// parsed.
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        #endregion

        #region IsTaskCircler

        public event SenderDelegate IsTaskCirclerModed;

        private bool isTaskCircler = false;
        /// <summary>
        /// Setting the same value again does nothing. Otherwise the polling thread is started or
        /// stopped first, and then IsTaskCirclerModed is raised.
        /// </summary>
        public bool IsTaskCircler
        {
            get
            {
                return isTaskCircler;
            }
            set
            {
                if (isTaskCircler == value) return;

                isTaskCircler = value;
                TaskCirclerModed(value);

                if (IsTaskCirclerModed != null) IsTaskCirclerModed(this);
            }
        }
        #endregion
        #region TaskCircler

        /// <summary>
        /// Holds the single polling thread. It is replaced only when the previous one is no longer
        /// alive.
        /// </summary>
        System.Threading.Thread threadTaskCircler;

        /// <summary>
        /// When turning polling off, the thread is aborted if it is running. When turning it on,
        /// the method returns early if a live thread already exists, so repeated calls never start
        /// a second loop. A failure to create or start the thread stops the driver through
        /// Stop(true).
        /// </summary>
        void TaskCirclerModed(bool circler)
        {
            if (!circler)
            {
                if (threadTaskCircler != null)
                    if (threadTaskCircler.IsAlive) threadTaskCircler.Abort();
                return;
            }

            try
            {
                if (threadTaskCircler != null && threadTaskCircler.IsAlive) return;
                threadTaskCircler = new System.Threading.Thread(TaskProcessing);
                threadTaskCircler.Name = "Controller_Circler";
                threadTaskCircler.IsBackground = true;
                threadTaskCircler.Start();

            }
            catch
            {
                Stop(true);
            }

        }
        /// <summary>
        /// Runs until IsTaskCircler goes false. Each pass sleeps Settings_Interval first and then
        /// queues reads. Any exception, including the abort issued by TaskCirclerModed, ends the
        /// loop without being reported.
        /// </summary>
        void TaskProcessing()
        {
            try
            {
                while (IsTaskCircler)
                {
                    System.Threading.Thread.Sleep(Settings_Interval);
                    // A pass is skipped while frames are still queued, so polling never stacks new
                    // reads on top of unanswered ones.
                    if (QueueCount != 0) continue;

                    // Status, identify and inputs are read on every pass, in this order.
                    Pages[2].Read();
                    Pages[0].Read();
                    Pages[1].Read();

                    // The current page gets an extra read only if it is not one of the three pages
                    // already read above, so no page is requested twice in a pass.
                    if (Pages[2] != CurrentPage &&
                        Pages[0] != CurrentPage &&
                        Pages[1] != CurrentPage
                        )
                        CurrentPage.Read();
                }
            }
            catch
            {
            }
        }

        #endregion
        #region Pages

        /// <summary>
        /// These values mirror the order of Pages.Add in the constructor. The methods below still
        /// use literal indices, so both must change together.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_COUNTERS = 3;
        public const int CONST_PAGEINDEX_INTERFACE = 4;
        public const int CONST_PAGEINDEX_CHANNELS = 5;

        List<IPage> pages = new List<IPage>();

        public List<IPage> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// Null until the constructor sets it to the identify page. The setter accepts any page
        /// without checks.
        /// </summary>
        IPage currentPage = null;

        public IPage CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }
        #endregion
        #region Save/Read
        /// <summary>
        /// Writes Modul/Identify(Name, Type) followed by Modul/Pages/Page(Header)/Register(Offset,
        /// Value). Offsets are four hex digits and values come from ParseBuffer on the raw register
        /// bytes. Any exception is reported through MakeException and returns false; no partial
        /// result is returned.
        /// </summary>
        public bool SaveAs(System.IO.FileInfo file)
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlElement xml_modul = doc.CreateElement("Modul");

                System.Xml.XmlElement xml_identify = doc.CreateElement("Identify");
                // Read looks up Name and Type by attribute position, so these two must stay first
                // and in this order.
                CreateAttributeForElement(doc, ref xml_identify, "Name", "S100");
                // The type register is shifted into the high byte. A value of 0x0067 becomes
                // 0x6700 and is written as "6700".
                CreateAttributeForElement(doc, ref xml_identify, "Type", (Convert.ToUInt16((Pages[0].Registers[0x7530] as IRegisterVision).Value) << 8).ToString("X4"));
                xml_modul.AppendChild(xml_identify);

                System.Xml.XmlElement xml_pages = doc.CreateElement("Pages");
                foreach (IPage page in Pages)
                {
                    System.Xml.XmlElement xml_page = doc.CreateElement("Page");
                    CreateAttributeForElement(doc, ref xml_page, "Header", page.Header);
                    // Every register is saved, including read-only identify and status values.
                    // Page order and register order follow the live collections.
                    foreach (IRegisterMemory reg in page.Registers.Values)
                    {
                        System.Xml.XmlElement xml_reg = doc.CreateElement("Register");
                        CreateAttributeForElement(doc, ref xml_reg, "Offset", (reg.Offset).ToString("X4"));
                        CreateAttributeForElement(doc, ref xml_reg, "Value", ParseBuffer(reg.GetValue()));
                        xml_page.AppendChild(xml_reg);
                    }
                    xml_pages.AppendChild(xml_page);

                }
                xml_modul.AppendChild(xml_pages);
                doc.AppendChild(xml_modul);
                doc.Save(file.FullName);
                return true;
            }
            catch (Exception)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }

        }
        /// <summary>
        /// Loads a file written by SaveAs. Read events are suppressed on all pages while values are
        /// applied, and every exit path turns them back on. It returns true only when the whole
        /// file is walked without an exception. Values applied before a failure stay in the
        /// registers.
        /// </summary>
        public bool Read(System.IO.FileInfo file)
        {
            try
            {

                uint offset;
                string header;

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(file.FullName);

                var snode = doc.DocumentElement;

                foreach (IPage page in Pages) page.GenerateReadEvents = false;

                // The first child of the root is Identify, and its attribute 0 is Name, both
                // matched by position rather than by name.
                var modul = snode.ChildNodes[0].Attributes[0].Value.ToString();//Модуль
                if (modul != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage page in Pages) page.GenerateReadEvents = true;
                    return false;
                }

                // Type is parsed as hex. Only 0x6700, the value SaveAs writes for type 0x0067, is
                // accepted.
                var type = Convert.ToUInt16(snode.ChildNodes[0].Attributes[1].Value, 16);
                if (type != 0x6700)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем DI16!");
                    foreach (IPage page in Pages) page.GenerateReadEvents = true;
                    return false;
                }

                // The second child of the root is Pages. Each Page element is matched to live
                // pages by its Header text.
                foreach (System.Xml.XmlNode xml_pages in snode.ChildNodes[1])
                {
                    // Any other element aborts loading. The throw lands in the catch below, which
                    // reports the file as damaged.
                    if (xml_pages.Name != "Page") throw new Exception();
                    header = xml_pages.Attributes["Header"].Value;

                    foreach (IPage page in Pages)
                    {
                        if (page.Header.Equals(header))
                        {
                            foreach (System.Xml.XmlNode xml_regs in xml_pages.ChildNodes)
                            {
                                // Offsets are hex, as SaveAs wrote them.
                                offset = Convert.ToUInt32(xml_regs.Attributes["Offset"].Value, 16);
                                var ans = UnParseBuffer(xml_regs.Attributes["Value"].Value);
                                // Offsets that the matched page does not have are skipped
                                // silently, so files with extra registers still load.
                                if (page.Registers.ContainsKey(offset))
                                    page.Registers[offset].SetValue(ans);
                            }
                        }
                        else continue;
                    }
                }
                foreach (IPage page in Pages) page.GenerateReadEvents = true;
                return true;
            }
            catch (Exception)
            {
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage page in Pages) page.GenerateReadEvents = true;
                return false;
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Does nothing. It does not stop the polling thread.
        /// </summary>
        public void Dispose()
        {
            return;
        }
        #endregion
        /// <summary>
        /// Queues a read of all six pages. The order is identify, inputs, status, interface,
        /// counters, configuration.
        /// </summary>
        public void ReadAll()
        {
            Pages[0].Read();
            Pages[1].Read();
            Pages[2].Read();
            Pages[4].Read();
            Pages[3].Read();
            Pages[5].Read();

        }

        #region ReadWrite
        /// <summary>
        /// Used by the interface and configuration pages. It first queues the fixed frame that the
        /// comment marks as opening write access, then the write itself, and only then starts
        /// sending, so both frames go out in that order.
        /// </summary>
        private void WritePage_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            //Открытие доступа к записи
            this.AddPackToList(GeneratePack(new byte[] { this.Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));

            // The frame layout is address, function, start offset (high byte, low byte), register
            // count (high byte, low byte), byte count, then data. For example, five registers from
            // 0xAFC8 give AF C8 00 05 0A. The byte count is a single byte, so this form holds at
            // most 127 registers.
            byte[] data = new byte[7 + buffer.Length];
            data[0] = Addres;
            data[1] = function;
            data[2] = (byte)(offset >> 8);
            data[3] = (byte)(offset & 0x00FF);
            data[4] = (byte)(count_regs >> 8);
            data[5] = (byte)(count_regs & 0x00FF);
            data[6] = (byte)(count_regs * 2);
            // The buffer is copied unchanged after the seven header bytes. Its length is expected
            // to equal count_regs * 2.
            for (int i = 0; i < buffer.Length; i++) data[7 + i] = buffer[i];
            this.AddPackToList(GeneratePack(data));
            this.StartSend();
        }
        /// <summary>
        /// Same frame as WritePage_config but without the access frame. The counters page uses it.
        /// </summary>
        private void WritePage(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] data = new byte[7 + buffer.Length];
            data[0] = Addres;
            data[1] = function;
            data[2] = (byte)(offset >> 8);
            data[3] = (byte)(offset & 0x00FF);
            data[4] = (byte)(count_regs >> 8);
            data[5] = (byte)(count_regs & 0x00FF);
            data[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++) data[7 + i] = buffer[i];
            this.AddPackToList(GeneratePack(data));
            this.StartSend();
        }
        /// <summary>
        /// The read request is address, function, start offset and register count, each of the last
        /// two split high then low. For example, offset 0x7530 with a count of 5 gives 75 30 00 05.
        /// </summary>
        private void ReadPage(byte function, ushort offset, ushort count_regs)
        {
            this.AddPackToList(GeneratePack(new byte[] { this.Addres, function, (byte)(offset >> 8), (byte)(offset & 0x00FF), (byte)(count_regs >> 8), (byte)(count_regs & 0x00FF) }));
            this.StartSend();
        }
        #endregion

        #region Name/Number

        /// <summary>
        /// Unboxes the serial number register as ushort and pads it to eight digits. For example,
        /// 1234 becomes "00001234".
        /// </summary>
        public string FactoryNumber
        {
            get { return string.Format("{0:00000000}", (ushort)(Pages[0].Registers[0x7533] as IRegisterVision).Value); }
        }

        public string Name
        {
            get { return "S100-DI"; }
        }
        /// <summary>
        /// Resets every page after a stop. Read events are re-enabled, and IsOpacity is cleared on
        /// each visible register and on each child of a parent register.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (IPage page in Pages)
            {
                page.GenerateReadEvents = true;
                foreach (var register in page.Registers.Values)
                {
                    if (register is IRegisterVision) (register as IRegisterVision).IsOpacity = false;
                    else if (register is TRegister_Parent)
                        foreach (var childitem in (register as TRegister_Parent).Childs)
                            childitem.IsOpacity = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Both are created once in the constructor and returned by vFooter and vHeader.
        /// </summary>
        private UserControl vfooter = null;
        private UserControl vheader = null;

        #region Pasers
        /// <summary>
        /// Matches each answer against the request that produced it. The method returns false only
        /// for exception code 0x06 or when there is no data buffer, and true in every other case,
        /// including reported errors.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            if (onPackRecived != null) onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());

            // A Modbus exception answer carries the request function plus 0x80. For example, 0x83
            // answers a function 0x03 request, and the error code is at ErrCodeIndex.
            if (rPack.Function == sPack.Function + 0x80)
            {
                string er_str = "";

                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01: er_str = "Принятый код функции не поддерживается"; break;
                    case 0x02: er_str = "Указанный адрес данных не доступен"; break;
                    case 0x03: er_str = "Недопустимая величина данных"; break;
                    case 0x04: er_str = "Заблокирован от записи"; break;
                    // Code 0x06 returns false right away, without calling MakeException.
                    case 0x06: er_str = "Нужно повторить"; return false;
                    default: er_str = "Неидентефицируемый код ошибки"; break;
                }
                MakeException("Некорректное обращение к ПЛК: " + er_str);
                return true;

            }
            else
            {
                // The register numbers always come from the sent request. For a write the data is
                // taken from the request, and for a read from the reply.
                uint[] regs = sPack.GetRegNums();
                byte[] buffer = (sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer());
                if (buffer == null) return false;

                // Each page is signalled when its key register is in the request. The pairs are
                // 0xAFEA for page 5, 0xAFC8 for 4, 0x9C41 for 3, 0x7543 for 1, 0x754B for 2 and
                // 0x7530 for 0. Pages are signalled before the values are copied below.
                if (regs.Contains(0xAFEAu))
                    if (sPack.isWrite) Pages[5].CallWrited(); else Pages[5].CallReaded();
                if (regs.Contains(0xAFC8u))
                    if (sPack.isWrite) Pages[4].CallWrited(); else Pages[4].CallReaded();
                if (regs.Contains(0x9C41u))
					if (sPack.isWrite) Pages[3].CallWrited(); else Pages[3].CallReaded();
                if (regs.Contains(0x7543u))
                    if (sPack.isWrite) Pages[1].CallWrited(); else Pages[1].CallReaded();
                if (regs.Contains(0x754Bu))
                    if (sPack.isWrite) Pages[2].CallWrited(); else Pages[2].CallReaded();
                if (regs.Contains(0x7530u))
                    if (sPack.isWrite) Pages[0].CallWrited(); else Pages[0].CallReaded();

                try
                {
                    // regs[i] takes its bytes from buffer position i * 2. For a request from
                    // 0x9C41, the counter at i = 0 copies bytes 0..3 and the one at i = 2 copies
                    // bytes 4..7. Entries whose address is not a key are skipped.
                    for (int i = 0; i < regs.Length; i++)
                    {
                        uint addr = regs[i];
                        // Every page that has this address receives the bytes. Addresses are
                        // unique across the pages built above, so at most one matches.
                        foreach (IPage page in Pages)
                        {
                            if (page.Registers.ContainsKey(addr))
                            {
                                int len = 1;
                                var reg = page.Registers[addr];
                                // Mega registers take Length words, and all other registers take
                                // one word.
                                if (reg is TRegister_Mega)
                                    len = (reg as TRegister_Mega).Length;

                                byte[] record = new byte[len * 2];
                                for (uint j = 0; j < len; j++)
                                {
                                    record[j * 2] = buffer[(j + i) * 2];
                                    record[j * 2 + 1] = buffer[(j + i) * 2 + 1];
                                }
                                reg.SetValue(record);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MakeException(ex.Message);
                }

                return true;
            }
        }

        #endregion

        public event SenderByteDelegate OnNeedChangeAddres;


        #region Infrastructure
        public System.Windows.Controls.UserControl vFooter
        {
            get { return vfooter; }
        }
        public System.Windows.Controls.UserControl vHeader
        {
            get { return vheader; }
        }
        #endregion
    }

}
