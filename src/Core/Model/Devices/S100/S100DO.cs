/*
 * Drives a sixteen-output discrete module over a Modbus-style register protocol. The constructor
 * builds six register pages: identity, outputs, status, limits, interface and configuration. It
 * routes each page's read and write requests to the frame builders below, which queue frames on
 * the inherited driver and start sending. Replies return through AnalyzeAnswerRTU, which reports
 * exception replies, notifies the pages whose watched register was requested and copies each
 * returned word into the matching registers. Setting IsTaskCircler starts or aborts a background
 * thread that keeps re-reading the status, identity and output pages, plus the page on screen.
 * SaveAs and Read move register contents to and from an XML file keyed by page header and hex
 * offset.
 */
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.View.S100;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Xml;

namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Модуль дискретного вывода DO-16
    /// </summary>
    public class S100DO : Driver, IDevice
    {
        #region Константы

        /// <summary>
        /// Indices into Pages. They are correct only because the constructor adds the pages in
        /// exactly this order: identity, outputs, status, limits, interface, configuration.
        /// Reordering the pages.Add calls points every lookup in this class (polling, ReadAll, the
        /// reply notifications, the header and footer wiring) at the wrong page without any error.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_OUTPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_LIMITS = 3;
        public const int CONST_PAGEINDEX_INTERFACE = 4;
        public const int CONST_PAGEINDEX_CHANNELS = 5;

        #endregion Константы

        #region Делегаты

        /// <summary>
        /// Raised for every answer handled by AnalyzeAnswerRTU, with the text "sent =&gt; received"
        /// built from both packets' ToString. It fires before any error check, so exception replies
        /// are reported too.
        /// </summary>
        public event SenderStringDelegate onPackRecived;

        /// <summary>
        /// Raised by the IsTaskCircler setter after the polling thread has been started or aborted,
        /// and only when the value really changed.
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;

        public event SenderByteDelegate OnNeedChangeAddres;

        #endregion Делегаты

        #region Переменные

        /// <summary>
        /// Background thread running TaskProcessing. A new Thread object is created each time
        /// polling is switched on while no earlier thread is alive.
        /// </summary>
        Thread threadTaskCircler;

        /// <summary>
        /// Always true for this module; nothing in this class changes it.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }

        private bool isTaskCircler;

        /// <summary>
        /// Switching this flag is the only way this class starts or stops polling; Dispose does
        /// nothing.
        /// </summary>
        public bool IsTaskCircler
        {
            get { return isTaskCircler; }
            set
            {
                // Returning on an unchanged value means TaskCirclerModed and the change event run
                // only on real transitions, so listeners are never told twice about the same
                // state.
                if (isTaskCircler == value)
                    return;
                isTaskCircler = value;
                // The field is assigned before TaskCirclerModed starts the thread, because
                // TaskProcessing loops only while IsTaskCircler is true and would leave at once if
                // the flag were still false.
                TaskCirclerModed(value);

                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }

        /// <summary>
        /// Pages in index order, filled once in the constructor; the CONST_PAGEINDEX constants
        /// refer to positions in this list.
        /// </summary>
        List<IPage> pages = new List<IPage>();

        /// <summary>
        /// Returns the internal list itself, not a copy, so a caller that adds, removes or reorders
        /// pages changes what every CONST_PAGEINDEX lookup in this class resolves to.
        /// </summary>
        public List<IPage> Pages { get { return pages; } }

        /// <summary>
        /// Page the user is looking at. The polling thread reads it in addition to the three pages
        /// it always polls.
        /// </summary>
        IPage currentPage = null;

        public IPage CurrentPage
        { get { return currentPage; } set { currentPage = value; } }

        /// <summary>
        /// Footer and header views, built once in the constructor from specific registers and
        /// returned as they are by vFooter and vHeader.
        /// </summary>
        UserControl vfooter = null, vheader = null;

        #endregion Переменные

        #region Конструктор

        /// <summary>
        /// Builds the whole register map and subscribes each page's requests to the frame builders
        /// below. It also wires the answer and stop handlers. The address goes to the base Driver
        /// constructor, and Addres is the first byte of every frame this class builds.
        /// </summary>
        public S100DO(byte _addres):base(_addres)
        {
            // Answers raised by the base driver through onAnswer go to AnalyzeAnswerRTU, the only
            // place in this class where replies update register values.
            onAnswer += AnalyzeAnswerRTU;
            #region Страница 0

            // Identity page, keyed by register numbers 30000–30004. It subscribes only to
            // NeedRead, so nothing on it is ever written to the module.
            IPage page0 = new TPage(this, 4, 0, true, false, "Идентификатор", true);
            page0.NeedRead += Page_NeedRead;
            pages.Add(page0);

            // Module-type register. Its default 0x0068 is the "DO-16" entry in the list. SaveAs
            // shifts this value left by 8 to write the type 0x6800, and Read accepts only that
            // type.
            page0.Registers.Add(30000, new TRegister_Simply(page0, 30000, true, "Тип модуля", ERegValueType.UInt16, (ushort)0x0068, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("DI-16", (ushort)0x0067))
                .AddComboBoxValue(new ComboBoxValue("DO-16", (ushort)0x0068))
                .AddComboBoxValue(new ComboBoxValue("RO-8", (ushort)0x70))
                .AddComboBoxValue(new ComboBoxValue("AI-6", (ushort)0x0065))
                .AddComboBoxValue(new ComboBoxValue("AO-4", (ushort)0x0066))
                .AddComboBoxValue(new ComboBoxValue("UI-4", (ushort)0x006C))
                .AddComboBoxValue(new ComboBoxValue("UAI-4", (ushort)0x006D))
                .AddComboBoxValue(new ComboBoxValue("RTD-6", (ushort)0x006A))
                .AddComboBoxValue(new ComboBoxValue("TC-8", (ushort)0x006B)) as TRegister_Simply);
            // Firmware version, shown in hex; the raw default is 0 until a read fills it.
            page0.Registers.Add(30001, new TRegister_Simply(page0, 30001, true, "Версия ВПО", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            page0.Registers.Add(30002, new TRegister_Simply(page0, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            // Register 30003 is the one FactoryNumber formats as an eight-digit string.
            page0.Registers.Add(30003, new TRegister_Simply(page0, 30003, true, "Заводской номер", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            page0.Registers.Add(30004, new TRegister_Simply(page0, 30004, true, "Дата производства", ERegValueType.UInt16, (ushort)279, ERegVisionType.DateS100));

            #endregion Страница 0

            #region Страница 1

            // Outputs page. It is the only page whose NeedWrite goes to Page_NeedWrite, so output
            // changes are sent without the preamble frame that the limits, interface and
            // configuration pages queue first.
            IPage page1 = new TPage(this, 3, 16, false, false, "Выходы", true);
            page1.NeedRead += Page_NeedRead;
            page1.NeedWrite += Page_NeedWrite;
            pages.Add(page1);

            // All sixteen outputs share one parent register, 40000. The children use positions 0
            // through 15 with width 1, so DO-1 is position 0 and DO-16 is position 15.
            // AnalyzeAnswerRTU checks for this register as 0x9c40, the same number in hex, and the
            // header view receives this parent.
            TRegister_Parent doParent = new TRegister_Parent(page1, 40000);
            page1.Registers.Add(40000, (IRegisterMemory)doParent

                .AddChild(new TRegister_Child(page1, doParent, 0, 1, false, "DO-1", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 1, 1, false, "DO-2", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 2, 1, false, "DO-3", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 3, 1, false, "DO-4", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 4, 1, false, "DO-5", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 5, 1, false, "DO-6", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 6, 1, false, "DO-7", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 7, 1, false, "DO-8", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 8, 1, false, "DO-9", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 9, 1, false, "DO-10", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 10, 1, false, "DO-11", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 11, 1, false, "DO-12", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 12, 1, false, "DO-13", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 13, 1, false, "DO-14", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 14, 1, false, "DO-15", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page1, doParent, 15, 1, false, "DO-16", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)

                );



            #endregion Страница 1

            #region Страница 2

            // Status page, read-only. Its parent 30027 and the temperature register 30030 feed the
            // footer view, and 30027 appearing in a request triggers this page's read
            // notification.
            IPage page2 = new TPage(this, 4, 0, true, true, "Статус", true);
            page2.NeedRead += Page_NeedRead;
            pages.Add(page2);


            // Eleven single-flag children at positions 0–10 of register 30027, covering channel,
            // temperature, memory, converter and communication conditions. The footer view
            // receives the whole parent register.
            TRegister_Parent statusBool = new TRegister_Parent(page2, 30027);

            // Added without the IRegisterMemory cast used for 40000; the chained AddChild result
            // is stored directly.
            page2.Registers.Add(30027, statusBool
                .AddChild(new TRegister_Child(page2, statusBool, 0, 1, false, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 1, 1, false, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 2, 1, false, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 3, 1, false, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 4, 1, false, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 5, 1, false, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 6, 1, false, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 7, 1, false, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 8, 1, false, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 9, 1, false, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, statusBool, 10, 1, false, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)

                );

            // Condition codes for channels 1–8. Each child starts at 0, 2, …, 14 with a width
            // argument of 2 and offers four values, 0 to 3. The default 3 is the normal-operation
            // entry.
            TRegister_Parent status1 = new TRegister_Parent(page2, 30028);

            // Values 0, 1 and 2 name a ground fault, an open load and an overload or short
            // circuit, so any code other than 3 is a fault.
            page2.Registers.Add(30028, status1
                .AddChild(new TRegister_Child(page2, status1, 0, 2, false, "Ошибка канала 1", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 2, 2, false, "Ошибка канала 2", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 4, 2, false, "Ошибка канала 3", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 6, 2, false, "Ошибка канала 4", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 8, 2, false, "Ошибка канала 5", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 10, 2, false, "Ошибка канала 6", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 12, 2, false, "Ошибка канала 7", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status1, 14, 2, false, "Ошибка канала 8", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)


                );

            // Same layout as 30028 for channels 9–16. Channel n starts at position (n − 9) × 2, so
            // channel 12 starts at 6 and channel 16 at 14.
            TRegister_Parent status2 = new TRegister_Parent(page2, 30029);

            // The four combo values repeat the 30028 lists, so a code means the same condition in
            // both registers.
            page2.Registers.Add(30029, status2
                .AddChild(new TRegister_Child(page2, status2, 0, 2, false, "Ошибка канала 9", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 2, 2, false, "Ошибка канала 10", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 4, 2, false, "Ошибка канала 11", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 6, 2, false, "Ошибка канала 12", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 8, 2, false, "Ошибка канала 13", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 10, 2, false, "Ошибка канала 14", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 12, 2, false, "Ошибка канала 15", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page2, status2, 14, 2, false, "Ошибка канала 16", ERegValueType.UInt8, (byte)0x3, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("Замыкание на землю", (byte)0))
                            .AddComboBoxValue(new ComboBoxValue("Обрыв нагрузки", (byte)1))
                            .AddComboBoxValue(new ComboBoxValue("Перегрузка, КЗ", (byte)2))
                            .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0x3)) as TRegister_Child)


                );

            // Signed module temperature with a Multiplexor factor of 0.1. The footer view is given
            // this register directly, so its key and type must stay as they are.
            page2.Registers.Add(30030, new TRegister_Simply(page2, 30030, true, "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor)
                { Multiplexor = .1 });
            #endregion Страница 2

            #region Страница 3

            // Limits page: sixteen independent UInt16 registers 40001–40016, one per channel, all
            // written through Page_NeedWrite_config. AnalyzeAnswerRTU notifies this page when
            // 40001 is among the requested registers.
            IPage page3 = new TPage(this, 3, 16, false, false, "Ограничения");
            page3.NeedRead += Page_NeedRead;
            page3.NeedWrite += Page_NeedWrite_config;
            pages.Add(page3);


            // Only channel 1 carries the tooltip saying that 0 disables the limit; the other
            // fifteen registers have no hint.
            page3.Registers.Add(40001, new TRegister_Simply(page3, 40001, false, "Канал-1 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric) { ToolTip = "0 – откл." });
            page3.Registers.Add(40002, new TRegister_Simply(page3, 40002, false, "Канал-2 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40003, new TRegister_Simply(page3, 40003, false, "Канал-3 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40004, new TRegister_Simply(page3, 40004, false, "Канал-4 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40005, new TRegister_Simply(page3, 40005, false, "Канал-5 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40006, new TRegister_Simply(page3, 40006, false, "Канал-6 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40007, new TRegister_Simply(page3, 40007, false, "Канал-7 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40008, new TRegister_Simply(page3, 40008, false, "Канал-8 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40009, new TRegister_Simply(page3, 40009, false, "Канал-9 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40010, new TRegister_Simply(page3, 40010, false, "Канал-10 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40011, new TRegister_Simply(page3, 40011, false, "Канал-11 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40012, new TRegister_Simply(page3, 40012, false, "Канал-12 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40013, new TRegister_Simply(page3, 40013, false, "Канал-13 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40014, new TRegister_Simply(page3, 40014, false, "Канал-14 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40015, new TRegister_Simply(page3, 40015, false, "Канал-15 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
            page3.Registers.Add(40016, new TRegister_Simply(page3, 40016, false, "Канал-16 Ограничение длительности выходного сигнала (мс)", ERegValueType.UInt16, (uint)0, ERegVisionType.Numeric));
         
            #endregion Страница 3

            #region Страница 4

            // Interface page for the bus settings, written through Page_NeedWrite_config. 45000 in
            // a request (0xAFC8 in AnalyzeAnswerRTU) fires this page's notifications.
            IPage page4 = new TPage(this, 3, 16, false, false, "Интерфейс");
            page4.NeedRead += Page_NeedRead;
            page4.NeedWrite += Page_NeedWrite_config;
            pages.Add(page4);
            // Register 45000 exposes one child of width 8 at position 0 for the bus address, so
            // only that part of the register is presented.
            TRegister_Parent settingParent = new TRegister_Parent(page4, 45000);

            page4.Registers.Add(45000, settingParent
                        .AddChild(new TRegister_Child(page4, settingParent, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)0x1, ERegVisionType.Numeric)));

            // Baud rates are stored divided by 100: the entry "9600" stores 96, and "115200"
            // stores 1152. That is the default 0x0480 given here.
            page4.Registers.Add(45001, new TRegister_Simply(page4, 45001, false, "Скорость", ERegValueType.UInt16, (ushort)0x0480, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("2400", (uint)24))
                            .AddComboBoxValue(new ComboBoxValue("4800", (uint)48))
                            .AddComboBoxValue(new ComboBoxValue("9600", (uint)96))
                            .AddComboBoxValue(new ComboBoxValue("14400", (uint)144))
                            .AddComboBoxValue(new ComboBoxValue("19200", (uint)192))
                            .AddComboBoxValue(new ComboBoxValue("38400", (uint)384))
                            .AddComboBoxValue(new ComboBoxValue("57600", (uint)576))
                            .AddComboBoxValue(new ComboBoxValue("115200", (uint)1152))
                            .AddComboBoxValue(new ComboBoxValue("230400", (uint)2304)) as TRegister_Simply);
            // Parity is stored as 0, 1 or 2 for none, even and odd; the default is 0.
            page4.Registers.Add(45002, new TRegister_Simply(page4, 45002, false, "Четность", ERegValueType.UInt16, (ushort)0x00, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("нет", (uint)0))
                            .AddComboBoxValue(new ComboBoxValue("even", (uint)1))
                            .AddComboBoxValue(new ComboBoxValue("odd", (uint)2)) as TRegister_Simply);
            // Stop bits are stored as the count itself, 1 or 2, with 1 as the default.
            page4.Registers.Add(45003, new TRegister_Simply(page4, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)0x01, ERegVisionType.ComboBox)
                            .AddComboBoxValue(new ComboBoxValue("1", (uint)1))
                            .AddComboBoxValue(new ComboBoxValue("2", (uint)2)) as TRegister_Simply);

            // The raw default 0x32 is 50, paired with a Multiplexor factor of 0.1. Per the
            // tooltip, a zero value switches the timeout indication off.
            page4.Registers.Add(45004, new TRegister_Simply(page4, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)0x32, ERegVisionType.Multiplexor)
                {
                    ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются",
                    Multiplexor = 0.1
                });
            #endregion Страница 4

            #region Страница 5

            // Configuration page at index CONST_PAGEINDEX_CHANNELS. It has two sixteen-flag
            // parents, 45009 and 45026, both written through Page_NeedWrite_config.
            IPage page5 = new TPage(this, 3, 16, false, false, "Конфигурация");
            page5.NeedRead += Page_NeedRead;
            page5.NeedWrite += Page_NeedWrite_config;
            pages.Add(page5);


            // One error-indication enable flag per channel, at positions 0–15 of register 45009.
            TRegister_Parent workResetParent = new TRegister_Parent(page5, 45009);

            page5.Registers.Add(45009, workResetParent
                        .AddChild(new TRegister_Child(page5, workResetParent, 0, 1, false, "Канал 1 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 1, 1, false, "Канал 2 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 2, 1, false, "Канал 3 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 3, 1, false, "Канал 4 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 4, 1, false, "Канал 5 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 5, 1, false, "Канал 6 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 6, 1, false, "Канал 7 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 7, 1, false, "Канал 8 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 8, 1, false, "Канал 9 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 9, 1, false, "Канал 10 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 10, 1, false, "Канал 11 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 11, 1, false, "Канал 12 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 12, 1, false, "Канал 13 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 13, 1, false, "Канал 14 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 14, 1, false, "Канал 15 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, workResetParent, 15, 1, false, "Канал 16 - Разрешение индикации ошибок", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
            );
            // Set after the chain is built because the chain keeps no handle on the child.
            // Childs[0] is channel 1's child, the only one given this hint.
            workResetParent.Childs[0].ToolTip = "разрешает включениеиндикатора Er2 при наличии ошибки в выбранном канале";

            // Sixteen preset-value flags, one per channel at positions 0–15. 45026 is the register
            // AnalyzeAnswerRTU watches to notify this page.
            TRegister_Parent defaultStatusParent = new TRegister_Parent(page5, 45026);

            page5.Registers.Add(45026, defaultStatusParent
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 0, 1, false, "Канал 1 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 1, 1, false, "Канал 2 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 2, 1, false, "Канал 3 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 3, 1, false, "Канал 4 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 4, 1, false, "Канал 5 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 5, 1, false, "Канал 6 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 6, 1, false, "Канал 7 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 7, 1, false, "Канал 8 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 8, 1, false, "Канал 9 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 9, 1, false, "Канал 10 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 10, 1, false, "Канал 11 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 11, 1, false, "Канал 12 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 12, 1, false, "Канал 13 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 13, 1, false, "Канал 14 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 14, 1, false, "Канал 15 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                        .AddChild(new TRegister_Child(page5, defaultStatusParent, 15, 1, false, "Канал 16 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                        .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                        .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
            );

            #endregion Страница 5
            // Registers are fetched by key and cast with as. If a key is renamed or its register
            // type changes, the footer receives null instead of this line failing.
            vfooter = new VFooterS100(Pages[CONST_PAGEINDEX_STATUS].Registers[30027] as TRegister_Parent, Pages[CONST_PAGEINDEX_STATUS].Registers[30030] as TRegister_Simply);
           

            // The header gets the outputs parent, the type register, the display name and 0x6800,
            // the same type value Read requires of a saved file.
            vheader = new VHeaderS100(Pages[CONST_PAGEINDEX_OUTPUTS].Registers[40000] as TRegister_Parent,
                                      Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as TRegister_Simply,
                                      "DO-16",
                                      0x6800);

            // A normal stop and a requested stop run the same cleanup, which re-enables read
            // events and clears opacity on every register.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;

            // Starting on the identity page means TaskProcessing adds no extra read until the user
            // switches to a page outside the three it always polls.
            CurrentPage = pages[CONST_PAGEINDEX_INDENTIFY];
        }

        #endregion Конструктор
        #region Процедуры и функции

        /// <summary>
        /// Starts or stops polling. It is called only from the IsTaskCircler setter, after the
        /// field has been updated.
        /// </summary>
        private void TaskCirclerModed(bool circler)
        {
            if (!circler)
            {
                // Switching off aborts a live thread instead of waiting for the loop to see the
                // flag. The abort raises an exception inside TaskProcessing, whose catch lets the
                // thread end.
                if (threadTaskCircler != null)
                    if (threadTaskCircler.IsAlive)
                        threadTaskCircler.Abort();
            }
            else
            {
                try
                {
                    // If an earlier thread is still alive, no second one is started, so at most
                    // one polling thread is created from here.
                    if (threadTaskCircler != null && threadTaskCircler.IsAlive)
                        return;

                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // A background thread does not keep the process running when the application
                    // exits.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    // If the thread cannot be created or started, the whole driver is stopped with
                    // Stop(true) rather than left half running.
                    Stop(true);
                }
            }
        }

        /// <summary>
        /// Polling loop. Each pass sleeps Settings_Interval and then, only when QueueCount is 0,
        /// queues reads. Skipping busy passes keeps poll requests from accumulating while earlier
        /// frames are still waiting to be sent.
        /// </summary>
        private void TaskProcessing()
        {
            // Any exception, including the one Abort raises, ends the loop without being reported.
            try
            {
                while (IsTaskCircler)
                {
                    Thread.Sleep(Settings_Interval);
                    if (QueueCount == 0)
                    {
                        // Status, identity and outputs are requested on every idle pass, whichever
                        // page is on screen.
                        Pages[CONST_PAGEINDEX_STATUS].Read();
                        Pages[CONST_PAGEINDEX_INDENTIFY].Read();
                        Pages[CONST_PAGEINDEX_OUTPUTS].Read();
                        // The current page is read as well only when it is not one of the three
                        // already read, so no page is requested twice in a pass. With the limits
                        // page open, a pass requests four pages; with the outputs page open, it
                        // requests three.
                        if (Pages[CONST_PAGEINDEX_STATUS] != CurrentPage &&
                            Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage &&
                            Pages[CONST_PAGEINDEX_OUTPUTS] != CurrentPage)
                            CurrentPage.Read();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes every page's registers to an XML file. The Modul root holds an Identify element,
        /// with Name "S100" and Type, followed by Pages. Each Page holds its Header and one
        /// Register per dictionary entry, with a hex Offset and the text ParseBuffer makes of the
        /// value. Any exception, including one from the save, is reported through MakeException and
        /// returns false.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            try
            {
                
                XmlDocument xDoc = new XmlDocument();

                XmlElement xModul = xDoc.CreateElement("Modul");


                XmlElement xIdentify = xDoc.CreateElement("Identify");
                // Name is written as the first attribute and Type as the second, because Read
                // finds them by position.
                CreateAttributeForElement(xDoc, ref xIdentify, "Name", "S100");
                // Type is the module-type value shifted left by 8, written as hex: 0x0068 gives
                // 0x6800, written as "6800", which Read compares with 0x6800.
                CreateAttributeForElement(xDoc, ref xIdentify, "Type", (Convert.ToUInt16((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as IRegisterVision).Value) << 8).ToString("X4"));
                xModul.AppendChild(xIdentify);

                XmlElement xPages = xDoc.CreateElement("Pages");

                // Pages are written in list order and matched back by Header, so renaming a page
                // header makes older files no longer load into that page.
                foreach (IPage p in Pages)
                {
                    XmlElement xPage = xDoc.CreateElement("Page");

                    CreateAttributeForElement(xDoc, ref xPage, "Header", p.Header);

                    // Parent registers are written as a single entry under their own key, so all
                    // their children travel together in one value.
                    foreach (IRegisterMemory r in p.Registers.Values)
                    {
                        XmlElement xReg = xDoc.CreateElement("Register");

                        // Offsets are written as four-digit hex of the register key, so 40001
                        // becomes "9C41"; Read parses them back with base 16.
                        CreateAttributeForElement(xDoc, ref xReg, "Offset", r.Offset.ToString("X4"));
                        // ParseBuffer turns the raw value bytes into text that Read feeds back
                        // through UnParseBuffer, so the two must stay inverse.
                        CreateAttributeForElement(xDoc, ref xReg, "Value", ParseBuffer(r.GetValue()));

                        xPage.AppendChild(xReg);
                    }

                    xPages.AppendChild(xPage);
                }
                xModul.AppendChild(xPages);

                xDoc.AppendChild(xModul);

                // The file is written only after the whole document is built, so an exception
                // while collecting register values leaves an existing file untouched.
                xDoc.Save(file.FullName);


                return true;
            }
            catch (Exception exc)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        /// <summary>
        /// Loads values written by SaveAs into the existing registers. It returns true on success,
        /// or false after reporting through MakeException. Registers not mentioned in the file keep
        /// their current values.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                uint regNum;
                string pageName;

                XmlDocument xDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while loading.
                xDoc.XmlResolver = null;

                xDoc.Load(file.FullName);

                XmlNode root = xDoc.DocumentElement;

                // Read events are switched off for the load, and every exit path below, including
                // the catch, switches them back on.
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = false;

                // The identity is found by position: the root's first child and that child's first
                // attribute, which SaveAs writes as Name. A file with reordered elements or
                // attributes fails this check or throws into the catch.
                string prefics = root.ChildNodes[0].Attributes[0].Value.ToString();
                if (prefics != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");

                    foreach (IPage p in Pages)
                        p.GenerateReadEvents = true;

                    return false;
                }

                // The second attribute is parsed as hex, so "6800" gives 0x6800, the only type
                // accepted. A non-hex value throws and ends in the corrupt-file message.
                ushort typeId = Convert.ToUInt16(root.ChildNodes[0].Attributes[1].Value, 16);
                if (typeId != 0x6800)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем DO16!");

                    foreach (IPage p in Pages)
                        p.GenerateReadEvents = true;

                    return false;
                }

                // The root's second child must contain only Page elements; anything else,
                // including comments or whitespace nodes, throws into the generic corrupt-file
                // message.
                foreach (XmlNode node in root.ChildNodes[1].ChildNodes)
                {
                    if (node.Name != "Page")
                        throw new Exception();

                    // A Page without a Header attribute makes this index return null, and reading
                    // Value then throws into the catch.
                    pageName = node.Attributes["Header"].Value;

                    // Each saved page is applied to every page whose Header matches; saved pages
                    // with no matching header are ignored.
                    foreach (IPage p in Pages)
                    {
                        if (p.Header.Equals(pageName))
                        {
                            foreach (XmlNode regs in node.ChildNodes)
                            {
                                // The offset is parsed back from hex, so "9C41" gives 40001.
                                regNum = Convert.ToUInt32(regs.Attributes["Offset"].Value, 16);

                                byte[] Buffer = UnParseBuffer(regs.Attributes["Value"].Value);

                                // Offsets with no matching register key are skipped, so extra
                                // registers in the file do not fail the load.
                                if (p.Registers.ContainsKey(regNum))
                                    p.Registers[regNum].SetValue(Buffer);
                            }
                        }
                        else
                        {
                        }
                    }
                }
                // Read events are restored only after all values are set.
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = true;

                return true;
            }
            catch (Exception exc)
            {
                // Any exception during the load, from a missing file to a bad attribute, ends here
                // with one message. Values already set before the failure are kept.
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = true;
                return false;
            }
        }
        /// <summary>
        /// Releases nothing; the polling thread ends through IsTaskCircler.
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// Requests every page once, in this order. Each page was subscribed to Page_NeedRead in
        /// the constructor, which is where its requests become queued frames.
        /// </summary>
        public void ReadAll()
        {
            Pages[CONST_PAGEINDEX_INDENTIFY].Read();
            Pages[CONST_PAGEINDEX_OUTPUTS].Read();
            Pages[CONST_PAGEINDEX_STATUS].Read();
            Pages[CONST_PAGEINDEX_INTERFACE].Read();
            Pages[CONST_PAGEINDEX_LIMITS].Read();
            Pages[CONST_PAGEINDEX_CHANNELS].Read();
        }

        /// <summary>
        /// Write handler for the limits, interface and configuration pages. It queues a fixed
        /// preamble frame with this module's address, then the same write frame Page_NeedWrite
        /// builds. Both frames are queued before sending starts.
        /// </summary>
        void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            // The bytes after the address are the same on every configuration write; only the
            // first byte depends on the module.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));
            // The frame holds the address, function, start offset high and low bytes, register
            // count high and low bytes and a byte count, followed by the data. For offset 0x9C41
            // and one register with data 00 0A, the bytes are Addres, function, 9C, 41, 00, 01,
            // 02, 00, 0A.
            byte[] pack = new byte[7 + buffer.Length];
            pack[0] = Addres;
            pack[1] = function;
            pack[2] = (byte)(offset >> 8);
            pack[3] = (byte)(offset & 0xFF);
            pack[4] = (byte)(count_regs >> 8);
            pack[5] = (byte)(count_regs & 0xFF);
            // The byte-count field is count_regs × 2, so 3 registers give 6. The copy below takes
            // the whole buffer.
            pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                pack[i + 7] = buffer[i];
            AddPackToList(GeneratePack(pack));
            StartSend();
        }

        /// <summary>
        /// Write handler for the outputs page. It builds the same frame as Page_NeedWrite_config
        /// without the preamble frame, queues it and starts sending.
        /// </summary>
        void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] pack = new byte[7 + buffer.Length];
            pack[0] = Addres;
            pack[1] = function;
            pack[2] = (byte)(offset >> 8);
            pack[3] = (byte)(offset & 0xFF);
            pack[4] = (byte)(count_regs >> 8);
            pack[5] = (byte)(count_regs & 0xFF);
            pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                pack[i + 7] = buffer[i];
            AddPackToList(GeneratePack(pack));
            StartSend();

        }

        /// <summary>
        /// Builds a six-byte read request: address, function, start offset high and low, register
        /// count high and low. Offset 0x7530 with 5 registers gives Addres, function, 75, 30, 00,
        /// 05. GeneratePack turns it into a Pack before it is queued.
        /// </summary>
        void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            AddPackToList(GeneratePack(new byte[] { Addres, function, (byte)(offset >> 8), (byte)(offset & 0xFF), (byte)(count_regs >> 8), (byte)(count_regs & 0xFF) }));
            StartSend();
        }

        #endregion Процедуры и функции
        #region Описание свойств

        /// <summary>
        /// Reads register 30003 and pads it to eight digits, so 1234 is returned as "00001234".
        /// </summary>
        public string FactoryNumber { get { return string.Format("{0:00000000}", (ushort)(Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30003] as IRegisterVision).Value); } }

        public string Name
        {
            // Display name. The XML identity written by SaveAs and checked by Read is "S100", not
            // this string.
            get { return "S100-DO"; }
        }

        /// <summary>
        /// Stop cleanup for both onStop and onNeedStop. It turns read events back on for every page
        /// and clears IsOpacity on each visible register. For parent registers that are not
        /// themselves visible, it clears IsOpacity on each child instead.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (IPage p in Pages)
            {
                p.GenerateReadEvents = true;
                foreach (IRegisterMemory r in p.Registers.Values)
                {
                    if (r is IRegisterVision)
                        (r as IRegisterVision).IsOpacity = false;
                    else
                    if (r is TRegister_Parent)
                        foreach (IRegisterVision rChild in (r as TRegister_Parent).Childs)
                            rChild.IsOpacity = false;
                }
            }
        }

        public UserControl vFooter
        {
            get { return vfooter; }
        }

        public UserControl vHeader
        {
            get { return vheader; }
        }

        /// <summary>
        /// Обработка ответа приборов
        /// </summary>
        /// <param name="sPack">отправленный пакет</param>
        /// <param name="rPack">принятый пакет</param>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            
            // Listeners get every exchange first, including exception replies and replies whose
            // data cannot be applied.
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());

            // An exception reply carries the request's function code plus 0x80. Its code byte is
            // mapped to a message and reported, and true is returned without touching any
            // register.
            if (rPack.Function == sPack.Function + 0x80)
            {
                string AnswerStr = "";
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01: AnswerStr = "Принятый код функции не поддерживается"; break;
                    case 0x02: AnswerStr = "Указанный адрес данных не доступен"; break;
                    case 0x03: AnswerStr = "Недопустимая величина данных"; break;
                    case 0x04: AnswerStr = "Заблокирован от записи";  break;
                    // Code 0x06 returns false straight from the switch, so it is not reported
                    // through MakeException, unlike every other code.
                    case 0x06: AnswerStr = "Нужно повторить"; return false;
                    default: AnswerStr = "Неидентефицируемый код ошибки"; break;
                };
                MakeException("Некорректное обращение к ПЛК: " + AnswerStr);
                return true;
            }
            
            // Register numbers always come from the sent packet, because the request names them.
            uint[] mRegNums = sPack.GetRegNums();

            // Writes apply the data that was sent; reads apply the data in the reply.
            byte[] mRegBuffer = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            


            // With no data there is nothing to apply, and false is returned before any page is
            // notified.
            if (mRegBuffer == null)
                return false;

            // Each page is notified when its watched register is among those requested: 45026 for
            // configuration, 0xAFC8 (45000) for interface, 40001 for limits, 0x9c40 (40000) for
            // outputs, 30027 for status and 0x7530 (30000) for identity. A request covering
            // several of these notifies each page. Notifications happen before the values are
            // stored.
            if (mRegNums.Contains(45026u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_CHANNELS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_CHANNELS].CallReaded();

            if (mRegNums.Contains(0x0000u + 0xAFC8u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INTERFACE].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INTERFACE].CallReaded();

            if (mRegNums.Contains(40001u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_LIMITS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_LIMITS].CallReaded();

            if (mRegNums.Contains(0x9c40u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_OUTPUTS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_OUTPUTS].CallReaded();

            if (mRegNums.Contains(30027u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_STATUS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_STATUS].CallReaded();

            if (mRegNums.Contains(0x0000u + 0x7530u))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallReaded();

            // Register m of the request takes the two bytes at offset m × 2 of the data. For a
            // read of 30000–30004, m = 3 selects bytes 6 and 7 for 30003.
            try
            {
                for (int m = 0; m < mRegNums.Length; m++)
                {
                    uint regNum = mRegNums[m];
                    // Every page holding the key gets the value, not just the first page found.
                    foreach (IPage p in Pages)
                    {
                        if (p.Registers.ContainsKey(regNum))
                        {
                            int regWeight = 1;
                            IRegisterMemory regOut = p.Registers[regNum];
                            // A TRegister_Mega takes Length consecutive words starting at its own
                            // position, so a Length of 2 at m = 1 takes bytes 2 to 5.
                            if (regOut is TRegister_Mega)
                                regWeight = (regOut as TRegister_Mega).Length;
                            byte[] reb = new byte[regWeight * 2];
                            for (uint i = 0; i < regWeight; i++)
                            {
                                reb[i * 2] = mRegBuffer[(i + m) * 2];
                                reb[i * 2 + 1] = mRegBuffer[(i + m) * 2 + 1];
                            }
                            // SetValue receives the register's share of the data as a new array,
                            // two bytes per word.
                            regOut.SetValue(reb);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                // Any failure while applying values, such as data shorter than the registers need,
                // is reported with its message. Registers set before the failure keep their new
                // values.
                MakeException(exc.Message);
            }
            // True means the answer was handled, also after an error while applying values.
            return true;
        }


        #endregion Описание свойств

    }
}
