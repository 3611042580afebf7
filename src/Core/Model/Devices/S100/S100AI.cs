/*
 * Drives one six-channel analog input module over Modbus by describing its registers as five pages
 * and keeping their values in step with the device. The constructor builds the pages in a fixed
 * order: identification, inputs, status, interface, configuration. The index constants and every
 * hard-coded Pages[n] rely on that order. Each page's read and write requests go to frame builders
 * that queue packets and start sending. Every reply returns through AnalyzeAnswerRTU, which
 * reports Modbus exceptions, signals the pages the packet touched and copies register data into
 * them; a background thread switched by IsTaskCircler polls, and SaveAs and Read store and restore
 * all values as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.IO;
using System.Xml;
using System.Threading;
using System.Windows.Controls;

using BelriZa.Core.View.S100;

using BelriZa.Core.Model.Devices.Base;

using System.Windows;
using System.Printing;

namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Holds the page list, the two view controls and the polling thread for one module instance;
    /// the address given to the constructor goes to the base driver, and every frame built here
    /// starts with the inherited Addres.
    /// </summary>
    public class S100AI : Driver, IDevice
    {
        /// <summary>
        /// These are indices into pages and hold only because the constructor adds the pages in
        /// exactly this order, with 4 being the configuration page. Inserting or reordering a page
        /// shifts every index and the hard-coded Pages[n] uses in the constructor, ReadAll and
        /// AnalyzeAnswerRTU.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_INTERFACE = 3;
        public const int CONST_PAGEINDEX_CHANNELS = 4;
        //Конструктор класса
        public S100AI(byte _addres) : base(_addres)
        {
            #region Инициализация обработчиков
            // Every reply is routed here together with the packet it answers, and this is where
            // register values are actually updated.
            this.onAnswer += AnalyzeAnswerRTU;
            #endregion
            #region ' Страница Опознавание
            // The identification page gets a read handler but no write handler, like the inputs
            // and status pages, so its registers are only ever read from the device.
            IPage Page_ind = new TPage(this, 4, 0, true, false, "Идентификатор", true);
            Page_ind.NeedRead += Page_NeedRead;
            pages.Add(Page_ind);
            // The default 101 matches the "AI-6" entry. SaveAs shifts this value left by 8 to form
            // the file type, so 101 (0x65) becomes "6500", the only type Read accepts.
            Page_ind.Registers.Add(30000, new TRegister_Simply(Page_ind, 30000, true, "Тип модуля", ERegValueType.UInt16, (UInt16)101, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("DI-16", (UInt16)103)).AddComboBoxValue(new ComboBoxValue("DO-16", (UInt16)104)).AddComboBoxValue(new ComboBoxValue("RO-8", (UInt16)112)).AddComboBoxValue(new ComboBoxValue("AI-6", (UInt16)101)).AddComboBoxValue(new ComboBoxValue("AO-4", (UInt16)102)).AddComboBoxValue(new ComboBoxValue("UI-4", (UInt16)108)).AddComboBoxValue(new ComboBoxValue("UAI-4", (UInt16)109)).AddComboBoxValue(new ComboBoxValue("RTD-6", (UInt16)106)).AddComboBoxValue(new ComboBoxValue("TC-8", (UInt16)107)) as TRegister_Simply);
            Page_ind.Registers.Add(30001, new TRegister_Simply(Page_ind, 30001, true, "Версия ВПО", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Hex));
            Page_ind.Registers.Add(30002, new TRegister_Simply(Page_ind, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            Page_ind.Registers.Add(30003, new TRegister_Simply(Page_ind, 30003, true, "Заводской номер", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            Page_ind.Registers.Add(30004, new TRegister_Simply(Page_ind, 30004, true, "Дата производства", ERegValueType.UInt16, (UInt16)0x117, ERegVisionType.DateS100));
            Page_ind.Registers.Add(30005, new TRegister_Simply(Page_ind, 30005, true, "Версия метрологической части", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Hex));
            Page_ind.Registers.Add(30006, new TRegister_Simply(Page_ind, 30006, true, "CRC метрологической части", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Hex));
            // One register, 30007, carries six channel-type children, each with a width argument
            // of 2 and a start argument stepping 0, 2, …, 10; the combo values 0, 1 and 3 all fit
            // in two bits. Only the first AddChild result is stored under key 30007, and the later
            // children attach to the same parent object.
            TRegister_Parent _TRegister_Parent_30007 = new TRegister_Parent(Page_ind, 30007);
            Page_ind.Registers.Add(30007, _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 0, 2, true, "Тип канала 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child));
            _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 2, 2, true, "Тип канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child);
            _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 4, 2, true, "Тип канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child);
            _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 6, 2, true, "Тип канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child);
            _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 8, 2, true, "Тип канала 5", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child);
            _TRegister_Parent_30007.AddChild(new TRegister_Child(Page_ind, _TRegister_Parent_30007, 10, 2, true, "Тип канала 6", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0)).AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1)).AddComboBoxValue(new ComboBoxValue("0-10 В", (byte)3)) as TRegister_Child);
            #endregion
            #region ' Страница Входы
            IPage Page_inp = new TPage(this, 4, 0, true, false, "Входы", true);
            Page_inp.NeedRead += Page_NeedRead;
            pages.Add(Page_inp);
            // The six input registers 30019–30024 are consecutive, one per channel in channel
            // order; channel_type_OnValueChanged finds channel n's register as 30019 + n, so the
            // numbering must stay contiguous.
            Page_inp.Registers.Add(30019, new TRegister_Simply(Page_inp, 30019, true, "Канал-1 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            Page_inp.Registers.Add(30020, new TRegister_Simply(Page_inp, 30020, true, "Канал-2 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            Page_inp.Registers.Add(30021, new TRegister_Simply(Page_inp, 30021, true, "Канал-3 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            Page_inp.Registers.Add(30022, new TRegister_Simply(Page_inp, 30022, true, "Канал-4 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            Page_inp.Registers.Add(30023, new TRegister_Simply(Page_inp, 30023, true, "Канал-5 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            Page_inp.Registers.Add(30024, new TRegister_Simply(Page_inp, 30024, true, "Канал-6 Значение силы тока, мкА", ERegValueType.Int16, (Int16)0, ERegVisionType.Numeric));
            #endregion
            #region ' Страница Статус
            // Among the read-only pages, the status page differs only in its fifth constructor
            // argument, which is true here.
            IPage Page_stus = new TPage(this, 4, 0, true, true, "Статус", true);
            Page_stus.NeedRead += Page_NeedRead;
            pages.Add(Page_stus);
            // Register 30027 holds one-wide flags with start arguments 0 to 10, shown as
            // False/True combos; the footer view receives this parent object.
            TRegister_Parent _TRegister_Parent_30027 = new TRegister_Parent(Page_stus, 30027);
            Page_stus.Registers.Add(30027, _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 0, 1, true, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child));
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 1, 1, true, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 2, 1, true, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 3, 1, true, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 4, 1, true, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 5, 1, true, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 6, 1, true, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 7, 1, true, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 8, 1, true, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 9, 1, true, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_30027.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30027, 10, 1, true, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            // Register 30028 holds six two-wide per-channel modes with values 0 to 3; the header
            // view receives this parent object.
            TRegister_Parent _TRegister_Parent_30028 = new TRegister_Parent(Page_stus, 30028);
            Page_stus.Registers.Add(30028, _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 0, 2, true, "Режим работы, канал 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child));
            _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 2, 2, true, "Режим работы, канал 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child);
            _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 4, 2, true, "Режим работы, канал 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child);
            _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 6, 2, true, "Режим работы, канал 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child);
            _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 8, 2, true, "Режим работы, канал 5", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child);
            _TRegister_Parent_30028.AddChild(new TRegister_Child(Page_stus, _TRegister_Parent_30028, 10, 2, true, "Режим работы, канала 6", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Перегрузка", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Авария", (Byte)3)) as TRegister_Child);
            // This signed temperature register carries a factor of 0.1 and is handed to the footer
            // view.
            Page_stus.Registers.Add(30030, new TRegister_Simply(Page_stus, 30030, true, "Температура модуля", ERegValueType.Int16, (Int16)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            #endregion
            #region ' Страница Интерфейс
            // The interface and configuration pages are the only ones with a write handler, and
            // both use Page_NeedWrite_config, so every write from them is preceded by the fixed
            // frame built there.
            IPage Page_reg = new TPage(this, 3, 16, false, false, "Интерфейс");
            Page_reg.NeedRead += Page_NeedRead;
            Page_reg.NeedWrite += Page_NeedWrite_config;
            pages.Add(Page_reg);
            TRegister_Parent _TRegister_Parent_45000 = new TRegister_Parent(Page_reg, 45000);
            // Register 45000 is described here by a single child with width 8 at start 0.
            Page_reg.Registers.Add(45000, _TRegister_Parent_45000.AddChild(new TRegister_Child(Page_reg, _TRegister_Parent_45000, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)1, ERegVisionType.Numeric)));
            Page_reg.Registers.Add(45001, new TRegister_Simply(Page_reg, 45001, false, "Скорость", ERegValueType.UInt16, (UInt16)0x480, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("2400", (UInt32)0x18)).AddComboBoxValue(new ComboBoxValue("4800", (UInt32)0x30)).AddComboBoxValue(new ComboBoxValue("9600", (UInt32)0x60)).AddComboBoxValue(new ComboBoxValue("14400", (UInt32)0x90)).AddComboBoxValue(new ComboBoxValue("19200", (UInt32)0xC0)).AddComboBoxValue(new ComboBoxValue("38400", (UInt32)0x180)).AddComboBoxValue(new ComboBoxValue("57600", (UInt32)0x240)).AddComboBoxValue(new ComboBoxValue("115200", (UInt32)0x480)).AddComboBoxValue(new ComboBoxValue("230400", (UInt32)0x900)) as TRegister_Simply);
            Page_reg.Registers.Add(45002, new TRegister_Simply(Page_reg, 45002, false, "Четность", ERegValueType.UInt16, (UInt16)0x00, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("нет", (UInt32)0x000)).AddComboBoxValue(new ComboBoxValue("even", (UInt32)0x001)).AddComboBoxValue(new ComboBoxValue("odd", (UInt32)0x002)) as TRegister_Simply);
            Page_reg.Registers.Add(45003, new TRegister_Simply(Page_reg, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (UInt16)0x001, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("1", (UInt32)0x1)).AddComboBoxValue(new ComboBoxValue("2", (UInt32)0x2)) as TRegister_Simply);
            // The default 0x32 is 50; the tooltip states that a value of 0 turns the timeout
            // action off.
            Page_reg.Registers.Add(45004, new TRegister_Simply(Page_reg, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Multiplexor) { ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются", Multiplexor = 0.1 });
            #endregion
            #region ' Страница Конфигурация
            IPage Page_cfginp = new TPage(this, 3, 16, false, false, "Конфигурация");
            Page_cfginp.NeedRead += Page_NeedRead;
            Page_cfginp.NeedWrite += Page_NeedWrite_config;
            pages.Add(Page_cfginp);            
            // Six one-wide poll flags default to 1, so every channel starts enabled in the model.
            TRegister_Parent _TRegister_Parent_45009 = new TRegister_Parent(Page_cfginp, 45009);
            Page_cfginp.Registers.Add(45009, _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 0, 1, false, "Канал-1: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child));
            _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 1, 1, false, "Канал-2: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 2, 1, false, "Канал-3: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 3, 1, false, "Канал-4: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 4, 1, false, "Канал-5: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            _TRegister_Parent_45009.AddChild(new TRegister_Child(Page_cfginp, _TRegister_Parent_45009, 5, 1, false, "Канал-6: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            // The defaults are 0xED8 = 3800 µA for minimum current and 0x5014 = 20500 µA for
            // maximum. The voltage limits below default to 0 mV and 0x2904 = 10500 mV.
            Page_cfginp.Registers.Add(45010, new TRegister_Simply(Page_cfginp, 45010, false, "Минимальное рабочее значение тока, мкА", ERegValueType.UInt16, (UInt16)0xED8, ERegVisionType.Numeric) { ToolTip = "ток ниже указанного будет генерировать аварию «обрыв цепи»\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)" });
            Page_cfginp.Registers.Add(45011, new TRegister_Simply(Page_cfginp, 45011, false, "Максимальное рабочее значение тока, мкА", ERegValueType.UInt16, (UInt16)0x5014, ERegVisionType.Numeric) { ToolTip = "ток выше указанного будет генерировать аварию «перегрузка»\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)" });
            Page_cfginp.Registers.Add(45012, new TRegister_Simply(Page_cfginp, 45012, false, "Минимальное рабочее значение напряжения, мВ", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric) { ToolTip = "напряжение ниже указанного будет генерировать аварию «обрыв цепи»\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)" });
            Page_cfginp.Registers.Add(45013, new TRegister_Simply(Page_cfginp, 45013, false, "Максимальное рабочее значение напряжения, мВ", ERegValueType.UInt16, (UInt16)0x2904, ERegVisionType.Numeric) { ToolTip = "напряжение выше указанного будет генерировать аварию «перегрузка»\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)" });            
            // Register numbers jump from 45013 to 45034. The default 0x32 = 50 becomes 0.5 s under
            // the header's n·0.01 s unit, and AnalyzeAnswerRTU signals this page only when a
            // packet covers 45034.
            Page_cfginp.Registers.Add(45034, new TRegister_Simply(Page_cfginp, 45034, false, "Канал-1 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            Page_cfginp.Registers.Add(45035, new TRegister_Simply(Page_cfginp, 45035, false, "Канал-2 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            Page_cfginp.Registers.Add(45036, new TRegister_Simply(Page_cfginp, 45036, false, "Канал-3 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            Page_cfginp.Registers.Add(45037, new TRegister_Simply(Page_cfginp, 45037, false, "Канал-4 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            Page_cfginp.Registers.Add(45038, new TRegister_Simply(Page_cfginp, 45038, false, "Канал-5 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            Page_cfginp.Registers.Add(45039, new TRegister_Simply(Page_cfginp, 45039, false, "Канал-6 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (UInt16)0x32, ERegVisionType.Numeric));
            #endregion
            #region ' Установка действий при изменении регистров
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[0].OnValueChanged += channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[1].OnValueChanged += channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[2].OnValueChanged += channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[3].OnValueChanged += channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[4].OnValueChanged += channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[5].OnValueChanged += channel_type_OnValueChanged;
            #endregion
            #region ' Установка представления футтера
            // The footer and header views get the live register objects, so they depend on status
            // being page 2, inputs page 1 and identification page 0.
            vfooter = new VFooterS100(Pages[2].Registers[30027] as TRegister_Parent, Pages[2].Registers[30030] as TRegister_Simply);
            #endregion
            #region ' Установка представления хедера
            List<TRegister_Simply> regs = new List<TRegister_Simply>();
            // Every register on the inputs page is a TRegister_Simply, so the as casts here yield
            // no nulls; the list follows the page's enumeration order.
            foreach (KeyValuePair<uint, IRegisterMemory> kvp in Pages[1].Registers)
                regs.Add(kvp.Value as TRegister_Simply);
            // "AI-6" and 0x6500 match the type-register default and the type that Read checks in
            // files.
            vheader = new VHeaderS100(regs, Pages[0].Registers[30000] as TRegister_Simply, "AI-6", 0x6500, Pages[2].Registers[30028] as TRegister_Parent);
            #endregion
            // Both stop events run the same cleanup, which restores read events and clears opacity
            // on all registers.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;
            // Starting on page 0 means the poll loop adds no extra read until another page, such
            // as interface or configuration, becomes current.
            CurrentPage = pages[0];
        }
        #region ' Свойства и методы для осцилографа
        /// <summary>
        /// Always true for this module.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }
        /// <summary>
        /// Raised from AnalyzeAnswerRTU with "sent =&gt; received" text for each answered packet,
        /// when there is a subscriber.
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        #endregion
        /// <summary>
        /// The polling thread is created and aborted only inside TaskCirclerModed.
        /// </summary>
        private Thread threadTaskCircler;
        private bool isTaskCircler = false;
        public event SenderDelegate IsTaskCirclerModed;        
        /// <summary>
        /// Setting the same value again does nothing, so the thread is not restarted and the event
        /// does not fire twice. The thread is started or aborted before IsTaskCirclerModed is
        /// raised.
        /// </summary>
        public bool IsTaskCircler
        {
            get { return isTaskCircler; }
            set
            {
                if (isTaskCircler == value)
                    return;
                isTaskCircler = value;
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }
        /// <summary>
        /// Switching off aborts a living thread. Switching on starts a new thread only when none is
        /// alive, so repeated starts never run two loops; a failure to start calls Stop(true).
        /// </summary>
        private void TaskCirclerModed(bool circler)
        {
            if (!circler)
            {
                if (threadTaskCircler != null)
                    if (threadTaskCircler.IsAlive)
                        threadTaskCircler.Abort();
            }
            else
            {
                try
                {
                    if (threadTaskCircler != null)
                        if (threadTaskCircler.IsAlive)
                            return;
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // Marked as a background thread so it does not keep the process alive on exit.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    Stop(true);
                }
            }
        }
        public event SenderByteDelegate OnNeedChangeAddres;
        /// <summary>
        /// Runs while IsTaskCircler stays true and reads pages only when the send queue is empty,
        /// so poll reads do not stack up behind pending packets. Any exception ends the loop and
        /// polling silently.
        /// </summary>
        private void TaskProcessing()
        {
            try
            {
                while (IsTaskCircler)
                {
                    // The first poll happens one Settings_Interval after the thread starts, not
                    // immediately.
                    Thread.Sleep(Settings_Interval);
                    if (QueueCount == 0)
                    {
                        Pages[CONST_PAGEINDEX_STATUS].Read();
                        Pages[CONST_PAGEINDEX_INDENTIFY].Read();
                        Pages[CONST_PAGEINDEX_INPUTS].Read();
                        // The current page is read as well only when it is not one of the three
                        // already read, so the interface or configuration page refreshes only
                        // while it is current.
                        if (Pages[CONST_PAGEINDEX_STATUS] != CurrentPage && 
                            Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage && 
                            Pages[CONST_PAGEINDEX_INPUTS]!=CurrentPage)
                            CurrentPage.Read();
                    }
                }
            }
            catch
            {
            }
        }        
        #region ' Перечень страниц драйвера
        /// <summary>
        /// The order of entries equals the CONST_PAGEINDEX values.
        /// </summary>
        private List<IPage> pages = new List<IPage>();
        public List<IPage> Pages
        {
            get
            {
                return pages;
            }
        }
        #endregion
        #region ' Перечень представлений драйвера
        private IPage currentPage = null;
        /// <summary>
        /// A plain setter with no checks; TaskProcessing calls Read on whatever page is set here.
        /// </summary>
        public IPage CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
            }
        }
        #endregion
        /// <summary>
        /// Takes the channel number from the child's position in its parent's list, then relabels
        /// the matching input register: type 3 means voltage in mV, and any other value means
        /// current in µA. Example: setting the third child (index 2) to 3 renames register 30021 to
        /// "Канал-3 Значение напряжения, мВ". The value must arrive boxed as a byte for the cast to
        /// succeed.
        /// </summary>
        private void channel_type_OnValueChanged(object sender, object value)
        {            
            int channel = ((sender as TRegister_Child).Parent as TRegister_Parent).Childs.IndexOf(sender as TRegister_Child);
            byte type = (byte)value;
            bool is_current = type != 3;
            (pages[CONST_PAGEINDEX_INPUTS].Registers[(uint)(30019 + channel)] as TRegister_Simply).Header = "Канал-" + (channel + 1).ToString() + " Значение " + (is_current ? "силы тока, мкА" : "напряжения, мВ");
        }
        #region ' Реализация IDevice - IDevice ' +
        #region ' Представления '
        /// <summary>
        /// Both views are created once in the constructor and exposed through vFooter and vHeader.
        /// </summary>
        private UserControl vfooter = null;
        private UserControl vheader = null;
        #endregion

        #region ' Методы работы с файлом '
        /// <summary>
        /// Writes each page's registers as Modul/Identify/Pages/Page/Register elements, and Read
        /// expects exactly this child order and attribute order. Any exception is reported through
        /// MakeException and the method returns false.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            try
            {
                XmlDocument _XmlDocument = new XmlDocument();
                XmlElement ModulElem = _XmlDocument.CreateElement("Modul");
                XmlElement IdentifyElem = _XmlDocument.CreateElement("Identify");
                CreateAttributeForElement(_XmlDocument, ref IdentifyElem, "Name", "S100");
                // Example: a type register holding 101 gives 101 << 8 = 0x6500, which is written
                // as "6500".
                CreateAttributeForElement(_XmlDocument, ref IdentifyElem, "Type", (Convert.ToUInt16((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as IRegisterVision).Value) << 8).ToString("X4"));
                ModulElem.AppendChild(IdentifyElem);
                XmlElement PagesElem = _XmlDocument.CreateElement("Pages");
                foreach (IPage Page in Pages)
                {
                    XmlElement PageElem = _XmlDocument.CreateElement("Page");
                    // Pages are saved under their Header text, and Read uses that text to find
                    // them again.
                    CreateAttributeForElement(_XmlDocument, ref PageElem, "Header", Page.Header);
                    foreach (IRegisterMemory Reg in Page.Registers.Values)
                    {
                        XmlElement RegElem = _XmlDocument.CreateElement("Register");
                        // Offsets are written as four hex digits, so 45000 becomes "AFC8" and
                        // 30000 becomes "7530". Values go out through ParseBuffer and come back
                        // through UnParseBuffer.
                        CreateAttributeForElement(_XmlDocument, ref RegElem, "Offset", Reg.Offset.ToString("X4"));
                        CreateAttributeForElement(_XmlDocument, ref RegElem, "Value", ParseBuffer(Reg.GetValue()));
                        PageElem.AppendChild(RegElem);
                    }
                    PagesElem.AppendChild(PageElem);
                }
                ModulElem.AppendChild(PagesElem);
                _XmlDocument.AppendChild(ModulElem);
                _XmlDocument.Save(file.FullName);
                return true;
            }
            catch (Exception ex)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        /// <summary>
        /// Loads a file written by SaveAs and applies its values. Returns true on success, or false
        /// after a MakeException message.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                UInt32 offset;
                String headerPage;
                XmlDocument _XmlDocument = new XmlDocument();
                // With no resolver set, loading does not fetch external resources referenced by
                // the file.
                _XmlDocument.XmlResolver = null;
                _XmlDocument.Load(file.FullName);
                XmlNode xnode = _XmlDocument.DocumentElement;
                //Блокировка обработики событий записи чтения регистров
                foreach (IPage Page in Pages)
                    Page.GenerateReadEvents = false;
                // Page read events stay off from here until each of the four exits, so the
                // SetValue calls below fire no read events. Identify is taken as the root's first
                // child and Name as its first attribute, which relies on SaveAs writing Name
                // before Type.
                String Name = (xnode.ChildNodes[0].Attributes[0].Value).ToString();
                if (Name != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage Page in Pages)
                        Page.GenerateReadEvents = true;
                    return false;
                }
                // The type attribute is parsed as hex and must equal 0x6500, the value SaveAs
                // writes when the type register holds 101.
                UInt16 type = Convert.ToUInt16(xnode.ChildNodes[0].Attributes[1].Value, 16);
                if (type != 0x6500)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем AI6!");
                    foreach (IPage page in Pages)
                        page.GenerateReadEvents = true;
                    return false;
                }
                // Pages are taken from the root's second child. Any child that is not a Page
                // element throws, and the catch reports the file as damaged while values already
                // applied stay in place.
                foreach (XmlNode PageNode in xnode.ChildNodes[1].ChildNodes)
                {
                    if (PageNode.Name != "Page") throw new Exception();
                    headerPage = PageNode.Attributes["Header"].Value;
                    foreach (IPage page in Pages)
                    {
                        // A file page is matched to the model only by its Header; model pages
                        // absent from the file keep their current values.
                        if (page.Header.Equals(headerPage))
                        {
                            foreach (XmlNode RegNode in PageNode.ChildNodes)
                            {
                                offset = Convert.ToUInt32(RegNode.Attributes["Offset"].Value, 16);
                                Byte[] val = UnParseBuffer(RegNode.Attributes["Value"].Value);
                                // Offsets in the file that have no matching register are skipped
                                // without error.
                                if (page.Registers.ContainsKey(offset))
                                    page.Registers[offset].SetValue(val);
                            }
                        }
                        else continue;
                    }
                }
                //Разблокировка обработики событий записи чтения регистров
                foreach (IPage Page in Pages)
                    Page.GenerateReadEvents = true;
                return true;
            }
            catch (Exception ex)
            {
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage Page in Pages)
                    Page.GenerateReadEvents = true;
                return false;
            }
        }            
        #endregion
        /// <summary>
        /// Removes the six handlers added in the constructor; nothing else is released here.
        /// </summary>
        public void Dispose()
        {
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[1].OnValueChanged -= channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[2].OnValueChanged -= channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[3].OnValueChanged -= channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[4].OnValueChanged -= channel_type_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[5].OnValueChanged -= channel_type_OnValueChanged;            
        }               
        /// <summary>
        /// Queues reads for all five pages in index order.
        /// </summary>
        public void ReadAll()
        {
            Pages[0].Read();
            Pages[1].Read();
            Pages[2].Read();
            Pages[3].Read();
            Pages[4].Read();
        }
        #region ' События и обработчики страниц '
        #region ' Регистров конфигурации '
        /// <summary>
        /// Queues two frames, a fixed frame and then the data frame, and only then starts sending.
        /// The data frame is address, function, offset high and low byte, count high and low byte,
        /// byte count, then data. Example: offset 45009 (0xAFD1) with 6 registers gives AF D1 00 06
        /// 0C followed by 12 data bytes.
        /// </summary>
        private void Page_NeedWrite_config(byte function, UInt16 offset, UInt16 count_regs, byte[] buffer)
        {
            // This fixed byte sequence is passed through GeneratePack as its own frame and is
            // added ahead of every configuration write.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));
            Byte[] bufpack = new Byte[7 + buffer.Length];
            bufpack[0] = Addres;
            bufpack[1] = function;
            bufpack[2] = (Byte)(offset >> 8);
            bufpack[3] = (Byte)(offset & 0xFF);
            bufpack[4] = (Byte)(count_regs >> 8);
            bufpack[5] = (Byte)(count_regs & 0xFF);
            // The byte count is count_regs * 2 cut to one byte, so it is exact only up to 127
            // registers.
            bufpack[6] = (Byte)(count_regs * 2);
            for (int ib = 0; ib < buffer.Length; ib++)
                bufpack[7 + ib] = buffer[ib];
            AddPackToList(GeneratePack(bufpack));
            StartSend();
        }
        #endregion
        #region ' Регистров модбаса '
        /// <summary>
        /// Builds the same data frame as Page_NeedWrite_config but without the fixed leading frame.
        /// </summary>
        private void Page_NeedWrite(byte function, UInt16 offset, UInt16 count_regs, byte[] buffer)
        {
            Byte[] bufpack = new Byte[7 + buffer.Length];
            bufpack[0] = Addres;
            bufpack[1] = function;
            bufpack[2] = (Byte)(offset >> 8);
            bufpack[3] = (Byte)(offset & 0xFF);
            bufpack[4] = (Byte)(count_regs >> 8);
            bufpack[5] = (Byte)(count_regs & 0xFF);
            bufpack[6] = (Byte)(count_regs * 2);
            for (int ib = 0; ib < buffer.Length; ib++)
                bufpack[7 + ib] = buffer[ib];
            AddPackToList(GeneratePack(bufpack));
            StartSend();
        }
        #endregion
        /// <summary>
        /// A read request is address, function, offset and count, with each 16-bit value high byte
        /// first. Example: 6 registers from 30019 (0x7543) give 75 43 00 06.
        /// </summary>
        private void Page_NeedRead(byte function, UInt16 offset, UInt16 count_regs)
        {
            AddPackToList(GeneratePack(new Byte[] { Addres, function, (Byte)(offset >> 8), (Byte)(offset & 0xFF), (Byte)(count_regs >> 8), (Byte)(count_regs & 0xFF) }));
            StartSend();
        }
        #endregion
        #endregion
        /// <summary>
        /// Reads the serial-number register and pads it to eight digits, so 1234 becomes
        /// "00001234"; the value must be boxed as UInt16.
        /// </summary>
        public String FactoryNumber { get { return string.Format("{0:00000000}", (UInt16)(Pages[0].Registers[30003] as IRegisterVision).Value); } }
        #region ' Реализация IDriver - IDriver '
        public string Name
        {
            get { return "S100-AI"; }
        }
        #endregion
        /// <summary>
        /// For every page, restores read events and clears IsOpacity on plain registers and on each
        /// child of a parent register. A parent register reaches the second branch only when it is
        /// not itself an IRegisterVision.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (IPage Page in Pages)
            {
                Page.GenerateReadEvents = true;
                foreach (IRegisterMemory Reg in Page.Registers.Values)
                    if (Reg is IRegisterVision)
                        (Reg as IRegisterVision).IsOpacity = false;
                    else if (Reg is TRegister_Parent)
                        foreach (IRegisterVision RegVision in (Reg as TRegister_Parent).Childs)
                            RegVision.IsOpacity = false;
            }
        }

        public UserControl vFooter { get { return vfooter; } }

        public UserControl vHeader { get { return vheader; } }
        #region ' Анализатор пакета '
        /// <summary>
        /// Handles one reply against the packet it answers. Returns false for exception code 6 and
        /// when no register data is found. Every other path returns true, including exception
        /// replies and copy errors, which are reported through MakeException.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            #region ' Если ошибка пакета '
            // A Modbus exception reply carries the request function plus 0x80, so a request with
            // function 3 is answered with 0x83; the error byte is then at ErrCodeIndex.
            if (rPack.Function == sPack.Function + 0x80)
            {
                string error = "";
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x1:
                        error = "Принятый код функции не поддерживается";
                        break;
                    case 0x2:
                        error = "Указанный адрес данных не доступен";
                        break;
                    case 0x3:
                        error = "Недопустимая величина данных";
                        break;
                    case 0x04:
                        error = "Заблокирован от записи";
                        break;
                    case 0x06:
                        error = "Нужно повторить";
                        // Code 6 leaves without a report and returns false, unlike every other
                        // code.
                        return false;
                    default: error = "Неидентефицируемый код ошибки"; break;
                }
                MakeException("Некорректное обращение к ПЛК: " + error);
                return true;
            }
            #endregion
            // These are the register numbers the request covers; the position i of each in this
            // array is also its slot in the data buffer.
            UInt32[] offsets = sPack.GetRegNums();
            // A write reply carries no register data, so the sent values are applied; for a read,
            // the reply's data is used.
            Byte[] bufferSPack = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            if (bufferSPack == null) return false;
            #region ' определили какие страницы коснулись и вызвали у них события Read | Write '
            // A page is signalled only when the packet covers its marker register: 45034 for
            // configuration, 45000 for interface, 30019 for inputs, 30027 for status and 30000 for
            // identification. A packet covering only other registers of a page, such as 45009
            // alone, signals nothing.
            if (offsets.Contains(45034u))
                if (sPack.isWrite) Pages[4].CallWrited(); else Pages[4].CallReaded();
            if (offsets.Contains(45000u))
                if (sPack.isWrite) Pages[3].CallWrited(); else Pages[3].CallReaded();
            if (offsets.Contains(30019u))
                if (sPack.isWrite) Pages[1].CallWrited(); else Pages[1].CallReaded();
            if (offsets.Contains(30027u))
                if (sPack.isWrite) Pages[2].CallWrited(); else   Pages[2].CallReaded();
            if (offsets.Contains(30000u))
                if (sPack.isWrite) Pages[0].CallWrited(); else Pages[0].CallReaded();
            #endregion
            #region ' Установка значений регистров страниц '
            try
            {
                for (int i = 0; i < offsets.Length; i++)
                {
                    UInt32 offset = offsets[i];
                    // A register is set in every page that holds the offset as a key, not just the
                    // first such page.
                    foreach (IPage page in Pages)
                        if (page.Registers.ContainsKey(offset))
                        {
                            // A plain register takes two bytes; a TRegister_Mega takes two bytes
                            // per unit of its Length, from consecutive slots.
                            int regXComplCount = 1;
                            IRegisterMemory reg = page.Registers[offset] as IRegisterMemory;
                            if (reg is TRegister_Mega)
                                regXComplCount = (reg as TRegister_Mega).Length;
                            Byte[] bufferRPack = new Byte[regXComplCount * 2];
                            for (uint bi = 0; bi < regXComplCount; bi++)
                            {
                                // Example: a TRegister_Mega of Length 2 at position i = 3 copies
                                // buffer bytes 6 to 9. A buffer that is too short raises an index
                                // error, which is caught below.
                                bufferRPack[bi * 2] = bufferSPack[(bi + i) * 2];
                                bufferRPack[bi * 2 + 1] = bufferSPack[(bi + i) * 2 + 1];
                            }
                            reg.SetValue(bufferRPack);
                        }
                }
            }
            catch (Exception ex)
            {
                // The loop stops at the first error, so later registers keep their old values, and
                // the method still returns true.
                MakeException(ex.Message);
            }
            #endregion
            return true;
        }
        #endregion
    }
}
