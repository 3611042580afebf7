/*
 * Models one six-channel resistance-thermometer module on a Modbus line. The constructor builds
 * five register pages, and those pages call back into Page_NeedRead or Page_NeedWrite_config,
 * which turn each request into a frame, queue it and start sending. Every reply comes back through
 * AnalyzeAnswerRTU, which marks the matching page as read or written and copies the reply words
 * into each register whose offset was requested. A background loop switched on by IsTaskCircler
 * keeps re-reading the status, identification and input pages, and also the current page when it
 * is a different one. SaveAs and Read move register values to and from an XML file, and a change
 * to any channel-type field relabels the matching input row.
 */
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.View.S100;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Xml;

namespace BelriZa.Core.Model.Devices.S100 {
    /// <summary>
    /// The pages list and its register dictionaries are shared by the constructor, the polling
    /// thread, the reply handler and the file routines. Each page dictionary is keyed by the
    /// register's own offset, so every method below uses offsets directly as lookup keys.
    /// </summary>
    public class S100RTD : Driver, IDevice {
        /// <summary>
        /// These are indices into pages, in the order the constructor adds them. The methods below
        /// index pages with literal numbers in that same order, so reordering the Add calls changes
        /// what all of them touch.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_INTERFACE = 3;
        public const int CONST_PAGEINDEX_CHANNELS = 4;

        /// <summary>
        /// Runs TaskProcessing. TaskCirclerModed creates a new one only after the previous thread
        /// is no longer alive.
        /// </summary>
        Thread threadTaskCircler;
        /// <summary>
        /// Backing flag for IsTaskCircler. TaskProcessing checks it before every pass and leaves
        /// its loop once it is false.
        /// </summary>
        bool isTaskCircler;

        /// <summary>
        /// Filled once by the constructor. Pages returns this same instance.
        /// </summary>
        List<IPage> pages = new List<IPage>();
        /// <summary>
        /// The page the polling loop reads besides pages 0 to 2. The constructor sets it to
        /// pages[0].
        /// </summary>
        IPage currentPage = null;

        /// <summary>
        /// Both views are built once at the end of the constructor over existing registers of pages
        /// 0, 1 and 2. vFooter and vHeader hand them out.
        /// </summary>
        UserControl vfooter = null;
        UserControl vheader = null;

        #region constructor

        /// <summary>
        /// Order matters here. The reply handler is attached before anything can be queued. The
        /// five pages are added in index order. The channel-type handlers are attached by looking
        /// registers up through pages[0]. The views are built last, over registers that must
        /// already exist.
        /// </summary>
        public S100RTD(byte _addres)
            : base(_addres) {
            // AnalyzeAnswerRTU receives every sent/received pack pair for this device.
            onAnswer += AnalyzeAnswerRTU;
            #region страница 0
            // The identification page gets a read handler but no write handler. It and the input
            // and status pages are built with 4 and 0, while the two writable pages use 3 and 16.
            IPage p0 = new TPage(this, 4, 0, true, false, "Идентификатор", true);
            p0.NeedRead += Page_NeedRead;
            pages.Add(p0);

            // Module type word, defaulting to 106, which this list names RTD-6. SaveAs shifts the
            // value left by eight bits to build the file's Type. So 106 becomes 0x6A00, the 27136
            // that Read and the header view compare against.
            p0.Registers.Add(30000, new TRegister_Simply(p0, 30000, true, "Тип модуля", ERegValueType.UInt16, 106, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("DI-16", 103))
                .AddComboBoxValue(new ComboBoxValue("DO-16", 104))
                .AddComboBoxValue(new ComboBoxValue("RO-8", 112))
                .AddComboBoxValue(new ComboBoxValue("AI-6", 101))
                .AddComboBoxValue(new ComboBoxValue("AO-4", 102))
                .AddComboBoxValue(new ComboBoxValue("UI-4", 108))
                .AddComboBoxValue(new ComboBoxValue("UAI-4", 109))
                .AddComboBoxValue(new ComboBoxValue("RTD-6", 106))
                .AddComboBoxValue(new ComboBoxValue("TC-8", 107)) as TRegister_Simply);

            // Each identification word is one plain 16-bit register. The third argument is true on
            // every register of pages 0 to 2 and false on those of pages 3 and 4, the only pages
            // that also have a write handler.
            p0.Registers.Add(30001, new TRegister_Simply(p0, 30001, true, "Версия ВПО", ERegValueType.UInt16, 0, ERegVisionType.Hex));
            p0.Registers.Add(30002, new TRegister_Simply(p0, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, 0, ERegVisionType.Numeric));
            p0.Registers.Add(30003, new TRegister_Simply(p0, 30003, true, "Заводской номер", ERegValueType.UInt16, 0, ERegVisionType.Numeric));
            p0.Registers.Add(30004, new TRegister_Simply(p0, 30004, true, "Дата производства", ERegValueType.UInt16, (ushort)279, ERegVisionType.DateS100));
            p0.Registers.Add(30005, new TRegister_Simply(p0, 30005, true, "Версия метрологической части", ERegValueType.UInt16, 0, ERegVisionType.Hex));
            p0.Registers.Add(30006, new TRegister_Simply(p0, 30006, true, "CRC метрологической части", ERegValueType.UInt16, 0, ERegVisionType.Hex));

            // Channel types 1 to 4 share word 30007 as four 4-bit fields at bit offsets 0, 4, 8
            // and 12. Each field offers codes 0 to 10 and 15, and 15 is the entry
            // channel_type_OnValueChanged tests for. Children are added in channel order, so a
            // child's Childs index is its channel number minus one.
            TRegister_Parent t_channel_type_1_6 = new TRegister_Parent(p0, 30007);
            p0.Registers.Add(30007, t_channel_type_1_6
                .AddChild(new TRegister_Child(p0, t_channel_type_1_6, 0, 4, true, "Тип канала 1", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p0, t_channel_type_1_6, 4, 4, true, "Тип канала 2", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p0, t_channel_type_1_6, 8, 4, true, "Тип канала 3", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p0, t_channel_type_1_6, 12, 4, true, "Тип канала 4", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15))));


            // Word 30008 holds channel types 5 and 6 in its two lowest nibbles.
            // channel_type_OnValueChanged treats any parent other than 30007 as this one and adds
            // 4 to the child index.
            TRegister_Parent t_channel_type_5_6 = new TRegister_Parent(p0, 30008);
            p0.Registers.Add(30008, t_channel_type_5_6
                .AddChild(new TRegister_Child(p0, t_channel_type_5_6, 0, 4, true, "Тип канала 5", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p0, t_channel_type_5_6, 4, 4, true, "Тип канала 6", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15))));
            #endregion страница 0
            #region страница 1

            // The input page holds six consecutive signed 16-bit words, one per channel, each with
            // a Multiplexor of 0.1. channel_type_OnValueChanged rewrites their headers at run
            // time, and the whole set goes to the header view.
            IPage p1 = new TPage(this, 4, 0, true, false, "Входы", true);
            p1.NeedRead += Page_NeedRead;
            pages.Add(p1);

            // Channel n sits at offset 30018 + n. channel_type_OnValueChanged relies on this
            // spacing when it computes 30019 + index.
            p1.Registers.Add(30019, new TRegister_Simply(p1, 30019, true, "Канал-1 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            p1.Registers.Add(30020, new TRegister_Simply(p1, 30020, true, "Канал-2 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            p1.Registers.Add(30021, new TRegister_Simply(p1, 30021, true, "Канал-3 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            p1.Registers.Add(30022, new TRegister_Simply(p1, 30022, true, "Канал-4 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            p1.Registers.Add(30023, new TRegister_Simply(p1, 30023, true, "Канал-5 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            p1.Registers.Add(30024, new TRegister_Simply(p1, 30024, true, "Канал-6 Значение температуры, °С", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });

            #endregion страница 1
            #region страница 2

            // Unlike the other read-only pages, the status page has true as its fifth constructor
            // argument. AnalyzeAnswerRTU treats any pack that includes 30027 as a read or write of
            // this page.
            IPage p2 = new TPage(this, 4, 0, true, true, "Статус", true);
            p2.NeedRead += Page_NeedRead;
            pages.Add(p2);

            // Word 30027 splits into eleven one-bit flags at bits 0 to 10, each shown as False or
            // True. The footer view receives this same parent.
            TRegister_Parent t_regErrorStatusBit = new TRegister_Parent(p2, 30027);
            p2.Registers.Add(30027, t_regErrorStatusBit
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 0, 1, true, "Ошибка канала", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 1, 1, true, "Авария канала", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 2, 1, true, "Превышена температура модуля", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 3, 1, true, "Изменены настройки модуля", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 4, 1, true, "Ошибка памяти CPU", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 5, 1, true, "Ошибка АЦП", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 6, 1, true, "Ошибка данных на приёме", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 7, 1, true, "Ошибка коммуникации CRC", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 8, 1, true, "Был широковещательный запрос", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 9, 1, true, "Был перерыв питания", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p2, t_regErrorStatusBit, 10, 1, true, "Был сетевой тайм-аут", ERegValueType.Bool, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1))));

            // Word 30028 packs six 2-bit codes, from channel 1 in bits 0 and 1 up to channel 6 in
            // bits 10 and 11. Each code runs from 0 to 3. The header view receives this parent.
            TRegister_Parent t_channel_error_1_6 = new TRegister_Parent(p2, 30028);
            p2.Registers.Add(30028, t_channel_error_1_6
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 0, 2, true, "Ошибка канала 1", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3)))
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 2, 2, true, "Ошибка канала 2", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3)))
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 4, 2, true, "Ошибка канала 3", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3)))
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 6, 2, true, "Ошибка канала 4", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3)))
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 8, 2, true, "Ошибка канала 5", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3)))
                .AddChild(new TRegister_Child(p2, t_channel_error_1_6, 10, 2, true, "Ошибка канала 6", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("Штатная работа", 0))
                  .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", 1))
                  .AddComboBoxValue(new ComboBoxValue("Перегрузка", 2))
                  .AddComboBoxValue(new ComboBoxValue("Авария", 3))));

            // Module temperature at 30030. No register exists at 30029, so the copy loop in
            // AnalyzeAnswerRTU skips any reply word for that offset.
            p2.Registers.Add(30030, new TRegister_Simply(p2, 30030, true, "Температура модуля", ERegValueType.Int16, 0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });

            #endregion страница 2
            #region страница 3

            // The interface page is writable. Besides the read handler it gets
            // Page_NeedWrite_config, which puts a fixed extra packet in front of every write.
            IPage p3 = new TPage(this, 3, 16, false, false, "Интерфейс");
            p3.NeedRead += Page_NeedRead;
            // Writes from this page and from page 4 go through the same handler.
            p3.NeedWrite += Page_NeedWrite_config;
            pages.Add(p3);

            // The address is one 8-bit field at bit 0 of word 45000, defaulting to 1. The upper
            // byte of that word has no child.
            TRegister_Parent t_Modbus_addres = new TRegister_Parent(p3, 45000);
            p3.Registers.Add(45000, t_Modbus_addres
                .AddChild(new TRegister_Child(p3, t_Modbus_addres, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, 1, ERegVisionType.Numeric)));

            // Speed codes are the baud rate divided by 100. For example, 9600 is stored as 96, and
            // the default 1152 stands for 115200.
            p3.Registers.Add(45001, new TRegister_Simply(p3, 45001, false, "Скорость", ERegValueType.UInt16, 1152, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("2400", 24))
                    .AddComboBoxValue(new ComboBoxValue("4800", 48))
                    .AddComboBoxValue(new ComboBoxValue("9600", 96))
                    .AddComboBoxValue(new ComboBoxValue("14400", 144))
                    .AddComboBoxValue(new ComboBoxValue("19200", 192))
                    .AddComboBoxValue(new ComboBoxValue("38400", 384))
                    .AddComboBoxValue(new ComboBoxValue("57600", 576))
                    .AddComboBoxValue(new ComboBoxValue("115200", 1152))
                    .AddComboBoxValue(new ComboBoxValue("230400", 2304)) as TRegister_Simply);

            // Parity is stored as code 0, 1 or 2.
            p3.Registers.Add(45002, new TRegister_Simply(p3, 45002, false, "Четность", ERegValueType.UInt16, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("нет", 0))
                    .AddComboBoxValue(new ComboBoxValue("even", 1))
                    .AddComboBoxValue(new ComboBoxValue("odd", 2)) as TRegister_Simply);

            // Stop bits are stored as the plain number 1 or 2, defaulting to 1.
            p3.Registers.Add(45003, new TRegister_Simply(p3, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, 1, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("1", 1))
                    .AddComboBoxValue(new ComboBoxValue("2", 2)) as TRegister_Simply);

            // The raw default is 50 with a Multiplexor of 0.1. Per its tooltip, a value of zero
            // turns the timeout action off.
            p3.Registers.Add(45004, new TRegister_Simply(p3, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, 50, ERegVisionType.Multiplexor) { Multiplexor = 0.1, ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются" });

            #endregion страница 3
            #region страница 4

            // Also written through Page_NeedWrite_config. AnalyzeAnswerRTU treats any pack that
            // contains 45034 as a read or write of this page.
            IPage p4 = new TPage(this, 3, 16, false, false, "Конфигурация");
            p4.NeedRead += Page_NeedRead;
            p4.NeedWrite += Page_NeedWrite_config;
            pages.Add(p4);

            // Six polling flags sit at bits 0 to 5 of word 45009, and each defaults to 1.
            TRegister_Parent t_channel_polling = new TRegister_Parent(p4, 45009);
            p4.Registers.Add(45009, t_channel_polling
                .AddChild(new TRegister_Child(p4, t_channel_polling, 0, 1, false, "Канал-1: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p4, t_channel_polling, 1, 1, false, "Канал-2: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p4, t_channel_polling, 2, 1, false, "Канал-3: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p4, t_channel_polling, 3, 1, false, "Канал-4: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p4, t_channel_polling, 4, 1, false, "Канал-5: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1)))
                .AddChild(new TRegister_Child(p4, t_channel_polling, 5, 1, false, "Канал-6: опрос", ERegValueType.Bool, 1, ERegVisionType.ComboBox)
                  .AddComboBoxValue(new ComboBoxValue("False", 0))
                  .AddComboBoxValue(new ComboBoxValue("True", 1))));


            // Both resistance limits are plain 16-bit numbers, with defaults 3800 and 20500. The
            // tooltips describe the alarms the module raises outside them.
            p4.Registers.Add(45010, new TRegister_Simply(p4, 45010, false, "Минимальное рабочее значение сопротивления(Ом)", ERegValueType.UInt16, 3800, ERegVisionType.Numeric) { ToolTip = "Сопротивление ниже указанного будет генерировать аварию «обрыв цепи»\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)" });
            p4.Registers.Add(45011, new TRegister_Simply(p4, 45011, false, "Максимальное рабочее значение сопротивления (Ом)", ERegValueType.UInt16, 20500, ERegVisionType.Numeric) { ToolTip = "ток выше указанного будет генерировать аварию «перегрузка»\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)" });

            // A writable copy of the 30007 layout: four 4-bit fields at bits 0, 4, 8 and 12 with
            // the same code list. Only the fields of 30007 and 30008 are hooked to
            // channel_type_OnValueChanged. Input headers therefore follow the values read back
            // there, not edits made here.
            TRegister_Parent t_channel_type_1_6_config = new TRegister_Parent(p4, 45016);
            p4.Registers.Add(45016, t_channel_type_1_6_config
                .AddChild(new TRegister_Child(p4, t_channel_type_1_6_config, 0, 4, false, "Канал-1 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p4, t_channel_type_1_6_config, 4, 4, false, "Канал-2 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p4, t_channel_type_1_6_config, 8, 4, false, "Канал-3 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p4, t_channel_type_1_6_config, 12, 4, false, "Канал-4 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15))));


            // Channels 5 and 6 sit in the two lowest nibbles of 45017, matching the 30008 layout.
            TRegister_Parent t_channel_type_5_6_config = new TRegister_Parent(p4, 45017);
            p4.Registers.Add(45017, t_channel_type_5_6_config
                .AddChild(new TRegister_Child(p4, t_channel_type_5_6_config, 0, 4, false, "Канал-5 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15)))
                .AddChild(new TRegister_Child(p4, t_channel_type_5_6_config, 4, 4, false, "Канал-6 - тип сигнала", ERegValueType.UInt8, 0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Pt 100 с α = 0,00385", 0))
                    .AddComboBoxValue(new ComboBoxValue("100 П [Pt (391) 100] с α = 0,00391", 1))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00428", 2))
                    .AddComboBoxValue(new ComboBoxValue("100 М с α = 0,00426", 3))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0,00428", 4))
                    .AddComboBoxValue(new ComboBoxValue("50 М с α = 0, 00426", 5))
                    .AddComboBoxValue(new ComboBoxValue("100 Н с α = 0,00617", 6))
                    .AddComboBoxValue(new ComboBoxValue("Pt 50 с α = 0,00385", 7))
                    .AddComboBoxValue(new ComboBoxValue("50 П [Pt (391) 50] с α = 0,00391", 8))
                    .AddComboBoxValue(new ComboBoxValue("гр. 23 с α = 0,00426", 9))
                    .AddComboBoxValue(new ComboBoxValue("гр. 21 с α = 0,00391", 10))
                    .AddComboBoxValue(new ComboBoxValue("сопротивление 20…400 Ом", 15))));

            // Filter times use one word per channel, from 45034 to 45039, each defaulting to 50.
            // By the header label a count n means n·0.01 s, so 50 is 0.5 s.
            p4.Registers.Add(45034, new TRegister_Simply(p4, 45034, false, "Канал-1 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            p4.Registers.Add(45035, new TRegister_Simply(p4, 45035, false, "Канал-2 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            p4.Registers.Add(45036, new TRegister_Simply(p4, 45036, false, "Канал-3 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            p4.Registers.Add(45037, new TRegister_Simply(p4, 45037, false, "Канал-4 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            p4.Registers.Add(45038, new TRegister_Simply(p4, 45038, false, "Канал-5 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            p4.Registers.Add(45039, new TRegister_Simply(p4, 45039, false, "Канал-6 Время фильтрации, n·0,01 с", ERegValueType.UInt16, 50, ERegVisionType.Numeric));
            #endregion страница 4

            #region подписись на ивенты

            ((pages[0].Registers[30007] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[2] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[3] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;
            ((pages[0].Registers[30008] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;
            ((pages[0].Registers[30008] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged += channel_type_OnValueChanged;

            // The footer gets the status flag word and the module temperature. The header gets the
            // input registers, the type register, a model label, the expected type word 27136 (106
            // shifted left by eight) and the channel error word.
            vfooter = new VFooterS100(Pages[2].Registers[30027] as TRegister_Parent, Pages[2].Registers[30030] as TRegister_Simply);
            // All six input registers were built as TRegister_Simply, so none of the casts in the
            // loop below yields null.
            List<TRegister_Simply> invisibleRegistersList = new List<TRegister_Simply>();
            foreach (var r in Pages[1].Registers)
                invisibleRegistersList.Add(r.Value as TRegister_Simply);
            // 27136 here is the same value Read requires in a saved file's Type attribute.
            vheader = new VHeaderS100(invisibleRegistersList, Pages[0].Registers[30000] as TRegister_Simply, "RTD-6", 27136, Pages[2].Registers[30028] as TRegister_Parent);

            // Both stop events share one handler. It turns read events back on and clears
            // IsOpacity on every register.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;

            // Pages[0] is the start page. TaskProcessing reads it anyway, so until CurrentPage is
            // set to page 3 or 4 the loop does no extra read.
            CurrentPage = pages[0];
            #endregion подписись на ивенты
        }

        #endregion constructor

        #region подписись на ивенты
        /// <summary>
        /// Relabels the input row of the channel whose type field changed. Example: the second
        /// child of 30008 changes to 15, so modulNum is 1, channelNum is 1 and index is 5. Register
        /// 30024 then reads "Канал-6 Значение сопротивления, Ом". Any code other than 15 restores
        /// the temperature wording.
        /// </summary>
        private void channel_type_OnValueChanged(object sender, object value) {
            // Only the parent offset decides the group: 30007 gives 0, and anything else gives 1.
            int modulNum = (sender as TRegister_Child).Parent.Offset == 30007 ? 0 : 1;
            // IndexOf returns the child's position within its parent. This equals its channel slot
            // because the children were added in bit order.
            int channelNum = ((sender as TRegister_Child).Parent as TRegister_Parent).Childs.IndexOf(sender as TRegister_Child);
            int index = modulNum * 4 + channelNum;
            // The value arrives as object. An unboxing cast to byte succeeds only when the boxed
            // value is a byte.
            byte signal = (byte)value;
            bool b = signal != 15;
            ((pages[1].Registers[(uint)(30019 + index)] as TRegister_Simply)).Header = "Канал-" + (index + 1).ToString() + " Значение " + (b ? "температуры, °С" : "сопротивления, Ом");
        }
        #endregion подписученки

        #region опрос

        /// <summary>
        /// Always true for this module.
        /// </summary>
        public bool IsNeedLockCalibr {
            get { return true; }
        }

        /// <summary>
        /// Raised after IsTaskCircler really changes, once the polling thread has been started or
        /// stopped.
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;
        public event SenderByteDelegate OnNeedChangeAddres;

        /// <summary>
        /// Assigning the current value again does nothing. The thread is started or stopped, and
        /// the event raised, only on a real change.
        /// </summary>
        public bool IsTaskCircler {
            get { return isTaskCircler; }
            set {
                if (isTaskCircler == value) return;
                isTaskCircler = value;
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }

        /// <summary>
        /// Stopping aborts a live thread. Starting returns early while a thread is still alive, so
        /// a new thread is created only when none is running. If creating or starting the thread
        /// throws, Stop(true) is called instead.
        /// </summary>
        void TaskCirclerModed(bool circler) {
            if (!circler) {
                if (threadTaskCircler != null && threadTaskCircler.IsAlive)
                    threadTaskCircler.Abort();
            } else {
                try {
                    if (threadTaskCircler != null && threadTaskCircler.IsAlive)
                        return;
                    // Marked as a background thread, so it does not keep the process running on
                    // its own.
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                } catch {
                    Stop(true);
                }
            }
        }

        /// <summary>
        /// Each pass waits Settings_Interval, then polls only when QueueCount is zero, so a pass is
        /// skipped while earlier requests are still queued. It reads status, identification and
        /// inputs in that order. It then reads CurrentPage only when it is none of those three, so
        /// no page is requested twice in one pass.
        /// </summary>
        void TaskProcessing() {
            // Any exception raised while polling ends the loop here without a report. This
            // includes the one Abort raises in this thread, and a null CurrentPage when the last
            // read is reached.
            try {
                while (IsTaskCircler) {
                    Thread.Sleep(Settings_Interval);
                    if (QueueCount == 0) {
                        Pages[2].Read();
                        Pages[0].Read();
                        Pages[1].Read();
                        if (Pages[2] != CurrentPage && Pages[0] != CurrentPage && Pages[1] != CurrentPage)
                            CurrentPage.Read();
                    }
                }
            } catch {
            }
        }

        /// <summary>
        /// Returns the list the constructor filled, not a copy. Callers see, and can change, the
        /// very pages the poller and reply handler use.
        /// </summary>
        public List<IPage> Pages {
            get { return pages; }
        }

        /// <summary>
        /// The setter does no check. The value must be non-null while polling runs, or the next
        /// pass throws and ends the loop.
        /// </summary>
        public IPage CurrentPage {
            get { return currentPage; }
            set { currentPage = value; }
        }
        #endregion опрос

        #region save/read/dispose/reedAll

        /// <summary>
        /// Writes a root Modul element with Identify first (Name "S100", then Type) and Pages
        /// second. Pages has one Page per page, carrying its Header and one Register per dictionary
        /// entry. Each Register carries Offset as four hex digits and the text ParseBuffer makes of
        /// the register's buffer. Read depends on this element order and on Name and Type being the
        /// first two attributes.
        /// </summary>
        public bool SaveAs(System.IO.FileInfo file) {
            try {
                XmlDocument xDoc = new XmlDocument();
                XmlElement sModul = xDoc.CreateElement("Modul");

                XmlElement sIndetify = xDoc.CreateElement("Identify");
                CreateAttributeForElement(xDoc, ref sIndetify, "Name", "S100");
                // Example: type 106 becomes 106 << 8 = 27136, written as "6A00".
                CreateAttributeForElement(xDoc, ref sIndetify, "Type", (Convert.ToUInt16((Pages[0].Registers[30000] as IRegisterVision).Value) << 8).ToString("X4"));
                sModul.AppendChild(sIndetify);

                XmlElement sPages = xDoc.CreateElement("Pages");
                foreach (var page in Pages) {
                    XmlElement sPage = xDoc.CreateElement("Page");
                    CreateAttributeForElement(xDoc, ref sPage, "Header", page.Header);

                    foreach (var register in page.Registers.Values) {
                        XmlElement sRegister = xDoc.CreateElement("Register");
                        // Offset 45000 is written as "AFC8", and Read parses it back in base 16.
                        CreateAttributeForElement(xDoc, ref sRegister, "Offset", register.Offset.ToString("X4"));
                        CreateAttributeForElement(xDoc, ref sRegister, "Value", ParseBuffer(register.GetValue()));
                        sPage.AppendChild(sRegister);
                    }

                    sPages.AppendChild(sPage);
                }
                sModul.AppendChild(sPages);

                xDoc.AppendChild(sModul);
                xDoc.Save(file.FullName);
                return true;
            } catch (Exception) {
                // Any failure, from building the document to writing the file, is reported once
                // and turns into false.
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }

        /// <summary>
        /// Loads a file written by SaveAs into the register objects only; nothing here queues a
        /// write to the module. Read events are off on every page during the load and are switched
        /// back on along every return path, including the catch.
        /// </summary>
        public bool Read(System.IO.FileInfo file) {
            try {
                uint offset;
                string pageHeader;
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(file.FullName);

                XmlNode xnode = xDoc.DocumentElement;


                foreach (var page in Pages) page.GenerateReadEvents = false;
                // The name comes from the first attribute of the first child. A file whose
                // Identify element lists its attributes in another order fails this check.
                string name = xnode.ChildNodes[0].Attributes[0].Value.ToString();

                // A file from another module line is rejected before any register changes.
                if (name != "S100") {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (var page in Pages) page.GenerateReadEvents = true;
                    return false;
                }
                // The Type attribute is parsed as hex and must equal 27136, which is "6A00". A
                // non-hex string throws and lands in the catch below.
                ushort type = Convert.ToUInt16(xnode.ChildNodes[0].Attributes[1].Value, 16);
                if (type != 27136) {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем RTD6!");
                    foreach (var page in Pages) page.GenerateReadEvents = true;
                    return false;
                }

                // Every child of Pages must be a Page element. Anything else throws, and the whole
                // load is reported as a damaged file. Registers set before that point keep their
                // new values.
                foreach (XmlNode node in xnode.ChildNodes[1].ChildNodes) {
                    if (node.Name != "Page")
                        throw new Exception();

                    pageHeader = node.Attributes["Header"].Value;
                    // Pages are matched by header text. Within a matched page, only offsets
                    // already present in its dictionary are set, so unknown offsets in the file
                    // are skipped silently.
                    foreach (var p in Pages) {
                        if (p.Header.Equals(pageHeader)) {

                            foreach (XmlNode fregister in node.ChildNodes) {
                                offset = Convert.ToUInt32(fregister.Attributes["Offset"].Value, 16);
                                // The Value text is turned back into bytes by UnParseBuffer, the
                                // counterpart of the ParseBuffer call in SaveAs.
                                var buff = UnParseBuffer(fregister.Attributes["Value"].Value);
                                if (p.Registers.ContainsKey(offset))
                                    p.Registers[offset].SetValue(buff);
                            }
                        }
                    }
                }
                foreach (var page in Pages) page.GenerateReadEvents = true;
                return true;
            } catch (Exception) {
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (var page in Pages) page.GenerateReadEvents = true;
                return false;
            }
        }

        /// <summary>
        /// Detaches exactly the six handlers the constructor attached. It must run while pages[0]
        /// still holds the 30007 and 30008 parents.
        /// </summary>
        public void Dispose() {
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[2] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
            ((pages[0].Registers[30007] as TRegister_Parent).Childs[3] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
            ((pages[0].Registers[30008] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
            ((pages[0].Registers[30008] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged -= channel_type_OnValueChanged;
        }

        /// <summary>
        /// Reads every page once, in index order 0 to 4. Unlike the polling loop, it does not wait
        /// for QueueCount to reach zero.
        /// </summary>
        public void ReadAll() {
            Pages[0].Read();
            Pages[1].Read();
            Pages[2].Read();
            Pages[3].Read();
            Pages[4].Read();
        }
        #endregion save/read/dispose/reedAll

        #region реализация нужного

        /// <summary>
        /// Queues two frames before a single StartSend. The first is the fixed nine-byte frame
        /// built from Addres and constant bytes, and the second is the write. The write frame holds
        /// the address, function, start offset high and low, register count high and low, byte
        /// count, then the data. Example: three registers from 45009 (0xAFD1) give bytes 2 to 6 as
        /// AF D1 00 03 06.
        /// </summary>
        void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer) {
            // This frame is always queued ahead of the write frame, so both go out in the same
            // StartSend.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));
            byte[] buff = new byte[7 + buffer.Length];
            buff[0] = Addres;
            buff[1] = function;
            buff[2] = (byte)(offset >> 8);
            buff[3] = (byte)(offset & 0xFF);
            buff[4] = (byte)(count_regs >> 8); ;
            buff[5] = (byte)(count_regs & 0xFF);
            // The byte count comes from count_regs, not buffer.Length, so the caller must pass
            // exactly two bytes per register. The count fits in one byte only for up to 127
            // registers.
            buff[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buff[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buff));
            StartSend();
        }

        /// <summary>
        /// Builds the same write frame as Page_NeedWrite_config but without the fixed packet in
        /// front. The constructor attaches only the config variant.
        /// </summary>
        void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer) {
            byte[] buff = new byte[7 + buffer.Length];
            buff[0] = Addres;
            buff[1] = function;
            buff[2] = (byte)(offset >> 8);
            buff[3] = (byte)(offset & 0xFF);
            buff[4] = (byte)(count_regs >> 8); ;
            buff[5] = (byte)(count_regs & 0xFF);
            buff[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buff[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buff));
            StartSend();
        }

        /// <summary>
        /// The read request holds the address, function, start offset and register count, each
        /// 16-bit field sent high byte first. Example: reading 6 registers from 30019 (0x7543)
        /// gives the bytes 75 43 00 06 after the address and function.
        /// </summary>
        void Page_NeedRead(byte function, ushort offset, ushort count_regs) {
            AddPackToList(GeneratePack(new byte[] { Addres, function, (byte)(offset >> 8), (byte)(offset & 0xFF), (byte)(count_regs >> 8), (byte)(count_regs & 0xFF) }));
            StartSend();
        }
        #endregion плюшки

        #region props

        /// <summary>
        /// Pads a numeric serial to eight digits, so 1234 gives "00001234".
        /// </summary>
        public string FactoryNumber {
            get { return string.Format("{0:00000000}", (Pages[0].Registers[30003] as IRegisterVision).Value); }
        }

        /// <summary>
        /// Fixed display name, separate from the "S100" that SaveAs and Read put in the file.
        /// </summary>
        public string Name {
            get { return "S100-RTD"; }
        }
        #endregion props

        #region события, возможности

        #region onPackRecived event

        /// <summary>
        /// Raised for every answer with the sent and received packs as text, before any other
        /// handling in AnalyzeAnswerRTU.
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        #endregion onPackRecived event
       
        #region реализация нужного

        /// <summary>
        /// Turns read events back on for every page. It clears IsOpacity on each register that is
        /// an IRegisterVision, and on each child of any register that is not one but is a
        /// TRegister_Parent.
        /// </summary>
        void Driver_onStop(object sender) {
            foreach (var page in Pages) {
                page.GenerateReadEvents = true;
                foreach (var register in page.Registers.Values) {
                    if (register is IRegisterVision)
                        (register as IRegisterVision).IsOpacity = false;
                    else if (register is TRegister_Parent) {
                        foreach (var r in (register as TRegister_Parent).Childs)
                            r.IsOpacity = false;
                    }
                }
            }
        }
        #endregion реализация нужного

        #region props
        public System.Windows.Controls.UserControl vFooter {
            get { return vfooter; }
        }

        public System.Windows.Controls.UserControl vHeader {
            get { return vheader; }
        }
        #endregion props
        #endregion события, возможности

        #region обработка статусов ПЛК 
        #region AnalyzeAnswerRTU
        /// <summary>
        /// Handles one request/answer pair. A reply function equal to the sent one plus 0x80 is a
        /// Modbus exception reply. For that reply, code 0x06 returns false with no message, and
        /// every other code is reported and returns true. Otherwise the register numbers always
        /// come from the sent pack, and the data from the sent pack for writes or from the reply
        /// for reads.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack) {
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            if (rPack.Function == sPack.Function + 0x80) {
                string errMessage = "";
                // The error code byte is read at the position the received pack reports through
                // ErrCodeIndex.
                switch (rPack.Buffer[rPack.ErrCodeIndex]) {
                    case 0x01:
                        errMessage = "Принятый код функции не поддерживается";
                        break;
                    case 0x02:
                        errMessage = "Указанный адрес данных не доступен";
                        break;
                    case 0x03:
                        errMessage = "Недопустимая величина данных";
                        break;
                    case 0x04:
                        errMessage = "Заблокирован от записи";
                        break;
                    case 0x06:
                        errMessage = "Нужно повторить";
                        // Only this code leaves without a MakeException call, and it returns false
                        // where the other codes return true.
                        return false;
                    default:
                        errMessage = "Неидентефицируемый код ошибки";
                        break;
                }
                MakeException("Некорректное обращение к ПЛК: " + errMessage);
                return true;
            } else {
                // Offsets come from the request, because a write reply need not carry the data
                // back.
                uint[] offssets = sPack.GetRegNums();
                var buffor = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();

                // With no data to copy, the method returns false without marking any page.
                if (buffor == null)
                    return false;

                // Each page is recognised by one offset it contains: 45034 for page 4, 45000 for
                // page 3, 30019 for page 1, 30027 for page 2 and 30000 for page 0. One pack can
                // mark several pages. These calls all happen before the register values below are
                // updated.
                if (offssets.Contains((uint)45034))
                    if (sPack.isWrite) Pages[4].CallWrited(); else Pages[4].CallReaded();

                if (offssets.Contains((uint)45000))
                    if (sPack.isWrite) Pages[3].CallWrited(); else Pages[3].CallReaded();

                if (offssets.Contains((uint)30019))
                    if (sPack.isWrite) Pages[1].CallWrited(); else Pages[1].CallReaded();

                if (offssets.Contains((uint)30027))
                    if (sPack.isWrite) Pages[2].CallWrited(); else Pages[2].CallReaded();

                if (offssets.Contains((uint)30000))
                    if (sPack.isWrite) Pages[0].CallWrited(); else Pages[0].CallReaded();

                // Word i of the buffer belongs to the i-th requested offset. Example: for a read
                // of 30019 to 30024, i = 2 copies bytes 4 and 5 into 30021. A TRegister_Mega takes
                // Length consecutive words starting at its own slot. An offset with no register on
                // any page is skipped.
                try {
                    for (int i = 0; i < offssets.Length; i++) {
                        var pos = offssets[i];
                        foreach (var page in Pages) {
                            if (page.Registers.ContainsKey(pos)) {
                                int count = 1;
                                IRegisterMemory hreg = page.Registers[pos];
                                if (hreg is TRegister_Mega)
                                    count = (hreg as TRegister_Mega).Length;
                                byte[] h = new byte[count * 2];
                                for (uint j = 0; j < count; j++) {
                                    h[j * 2] = buffor[((i + j) * 2)];
                                    h[j * 2 + 1] = buffor[((i + j) * 2) + 1];
                                }
                                hreg.SetValue(h);
                            }
                        }
                    }
                } catch (Exception ex) {
                    // Any copy error, such as a buffer too short for a multi-word register, is
                    // reported with its message. Registers already set keep their values, and the
                    // method still returns true.
                    MakeException(ex.Message);
                }
                return true;
            }
        }
        #endregion AnalyzeAnswerRTU
        #endregion обработка статусов ПЛК
    }
}
