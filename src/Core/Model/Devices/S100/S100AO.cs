/*
 * Drives an S100-line analog output module over register frames. The constructor builds five
 * register pages: identification, outputs, status, interface and configuration. Their read and
 * write requests become frames queued through the base driver, and replies come back through
 * AnalyzeAnswerRTU, which copies register words into the matching page registers and signals the
 * pages. An optional background thread polls the status, identification and output pages, plus the
 * current page, whenever the send queue is empty. Register values can be saved to an XML file and
 * loaded back only if its identify block names S100 and the AO type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Controls;
using System.Threading;
using BelriZa.Core.View.S100;

namespace BelriZa.Core.Model.Devices.S100
{
    public class S100AO : Base.Driver,IDevice
    {
        #region Опрос

        /// <summary>
        /// Holds the polling thread; a new thread replaces it whenever polling is switched on and
        /// no earlier thread is still alive.
        /// </summary>
        Thread threadTaskCircler;
        /// <summary>
        /// Raised from AnalyzeAnswerRTU for every reply, before any error check, with the sent and
        /// received packs rendered as "sent =&gt; received" text.
        /// </summary>
        public event SenderStringDelegate onPackRecived;

        /// <summary>
        /// Indices into Pages. They hold only because the constructor adds the pages in exactly
        /// this order, so reordering the adds without changing these breaks every lookup below.
        /// Index 1 is the outputs page and index 4 is the configuration page.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_INTERFACE = 3;
        public const int CONST_PAGEINDEX_CHANNELS = 4;

        /// <summary>
        /// Backing flag read by the polling loop on every pass; once it is false, the loop exits
        /// after its current sleep if the thread was not aborted first.
        /// </summary>
        bool isTaskCircler = false;

        /// <summary>
        /// Устанавливает/определяет состояние циклического опроса по таймзонам
        /// </summary>
        public bool IsTaskCircler
        {
            get
            {
                return isTaskCircler;
            }
            set
            {
                // Setting the same value again does nothing, so the thread is not restarted and
                // the event does not fire a second time.
                if (isTaskCircler == value) return;
                isTaskCircler = value;
                // The thread is started or stopped before subscribers are notified, so a handler
                // already sees the new polling state.
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }
        /// <summary>
        /// Ивент на изменение состояния циклического опроса
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;

        public event SenderByteDelegate OnNeedChangeAddres;
        /// <summary>
        /// Включает/выключает циклический опрос по таймзонам
        /// </summary>
        /// <param name="circler">значение вкл/выкл</param>
        private void TaskCirclerModed(bool circler)
        {
            // Switching off aborts a running thread; a thread that has already ended is left as it
            // is.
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
                    // A live thread is kept, so turning polling on twice never runs two loops.
                    if (threadTaskCircler != null)
                        if (threadTaskCircler.IsAlive)
                            return;

                    threadTaskCircler = new System.Threading.Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // As a background thread it does not keep the process alive when the
                    // application exits.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    // Any failure while creating or starting the thread stops the driver through
                    // the base Stop method.
                    Stop(true);
                }
            }
        }
        /// <summary>
        /// Выполняет циклически опрос по таймзонам
        /// </summary>
        private void TaskProcessing()
        {
            // Any exception ends the loop without changing IsTaskCircler, and the setter ignores
            // an unchanged value. To start a fresh thread afterwards, the flag has to be set to
            // false and then to true again.
            try
            {
                while (IsTaskCircler)
                {
                    // The pause comes first, so the first poll happens one Settings_Interval after
                    // polling is switched on.
                    System.Threading.Thread.Sleep(Settings_Interval);
                    // Reads are queued only when nothing is waiting to be sent, so automatic polls
                    // never pile up behind user writes or earlier polls.
                    if (QueueCount == 0)
                    {
                        // Status first, then identification and outputs, each queued as a read
                        // request through its page's NeedRead handler.
                        Pages[CONST_PAGEINDEX_STATUS].Read();
    
                        Pages[CONST_PAGEINDEX_INDENTIFY].Read();
                        
                        Pages[CONST_PAGEINDEX_INPUTS].Read();

                        // The current page is read as well unless it is one of the three already
                        // read, which keeps a page from being requested twice in one pass. With
                        // the constructor's default of the identification page, nothing extra is
                        // read.
                        if (Pages[CONST_PAGEINDEX_STATUS] != CurrentPage && Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage && Pages[CONST_PAGEINDEX_INPUTS] != CurrentPage)
                            CurrentPage.Read();
                    }
                }
            }
            catch { }
        }
        #endregion опрос

        /// <summary>
        /// Always true for this module.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }

        /// <summary>
        /// Ordered list of pages; positions are fixed by the order of the adds in the constructor
        /// and named by the CONST_PAGEINDEX constants.
        /// </summary>
        private List<IPage> pages = new List<IPage>();

        public List<IPage> Pages 
		{
			get { return pages; }
		}

        private IPage currentPage = null;

        /// <summary>
        /// The page the poller reads in addition to the three fixed pages; the setter does not
        /// check that the value is one of Pages.
        /// </summary>
        public IPage CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }

        private UserControl vfooter = null;
        private UserControl vheader = null;
        public S100AO(Byte _addres)
            : base(_addres)
		{
            // Every reply from the base driver comes through AnalyzeAnswerRTU, which routes the
            // register data into these pages.
            onAnswer += AnalyzeAnswerRTU;

            #region Добавление страниц

            #region Страница инедификации
            IPage page;
            TRegister_Parent parent;
            // Page at index 0 holds the read-only identification registers starting at 30000. It
            // is the initial CurrentPage and the source of the module type and the factory number.
            pages.Add(page = new TPage(this, 4, 0, true, false, "Идентификатор", true));

            // Only reads are wired here, so this page never produces write frames.
            page.NeedRead += Page_NeedRead;
            
            // Module type register; its default 0x66 is the "AO-4" entry, the same value that
            // SaveAs writes in shifted form and Read checks.
            page.Registers.Add(30000, new TRegister_Simply(page, 30000, true, "Тип модуля", ERegValueType.UInt16, (ushort)0x66, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("DI-16", (UInt16)0x67))
                .AddComboBoxValue(new ComboBoxValue("DO-16", (UInt16)0x68))
                .AddComboBoxValue(new ComboBoxValue("RO-8", (UInt16)0x70))
                .AddComboBoxValue(new ComboBoxValue("AI-6", (UInt16)0x65))
                .AddComboBoxValue(new ComboBoxValue("AO-4", (UInt16)0x66))
                .AddComboBoxValue(new ComboBoxValue("UI-4", (UInt16)0x6C))
                .AddComboBoxValue(new ComboBoxValue("UAI-4", (UInt16)0x6D))
                .AddComboBoxValue(new ComboBoxValue("RTD-6", (UInt16)0x6A))
                .AddComboBoxValue(new ComboBoxValue("TC-8", (UInt16)0x6B))
                as TRegister_Simply);

            page.Registers.Add(30001, new TRegister_Simply(page, 30001, true, "Версия ВПО", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));

            page.Registers.Add(30002, new TRegister_Simply(page, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));

            page.Registers.Add(30003, new TRegister_Simply(page, 30003, true, "Заводской номер", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));

            page.Registers.Add(30004, new TRegister_Simply(page, 30004, true, "Дата производства", ERegValueType.UInt16, (ushort)279, ERegVisionType.DateS100));

            page.Registers.Add(30005, new TRegister_Simply(page, 30005, true, "Версия метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));

            page.Registers.Add(30006, new TRegister_Simply(page, 30006, true, "CRC метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));

            // Register 30007 packs four channel-type fields at positions 0, 2, 4 and 6, each two
            // wide, with three choices each. The constructor later hooks changes to these fields
            // so that they relabel the output registers.
            parent = new TRegister_Parent(page, 30007);
            page.Registers.Add(30007, parent
                .AddChild(new TRegister_Child(page, parent, 0, 2, true, "Тип канала 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("0-10 В напряжение", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 2, 2, true, "Тип канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("0-10 В напряжение", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 4, 2, true, "Тип канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("0-10 В напряжение", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 6, 2, true, "Тип канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА активный", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("4-20 мА пассивный", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("0-10 В напряжение", (byte)2)) as TRegister_Child));
            #endregion

            #region Страница выходы (INPUTS)
            // Page at index 1, under the INPUTS constant, holds four writable output registers,
            // 40000 to 40003, one per channel, read and written through the plain handlers.
            pages.Add(page = new TPage(this, 3, 16, false, false, "Выходы", true));
            page.NeedRead += Page_NeedRead;
            page.NeedWrite += Page_NeedWrite;

            page.Registers.Add(40000, new TRegister_Simply(page, 40000, false, "Канал-1 Значение силы тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Numeric));

            page.Registers.Add(40001, new TRegister_Simply(page, 40001, false, "Канал-1 Значение силы тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Numeric));

            page.Registers.Add(40002, new TRegister_Simply(page, 40002, false, "Канал-1 Значение силы тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Numeric));

            // These four registers are relabelled by Channel_type_OnValueChanged. The
            // subscriptions that follow link child i of register 30007 to register 40000 + i, and
            // Dispose removes them.
            page.Registers.Add(40003, new TRegister_Simply(page, 40003, false, "Канал-1 Значение силы тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Numeric));

            ((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged += Channel_type_OnValueChanged;
            ((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged += Channel_type_OnValueChanged;
            ((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[2] as TRegister_Child).OnValueChanged += Channel_type_OnValueChanged;
            ((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[3] as TRegister_Child).OnValueChanged += Channel_type_OnValueChanged;
            #endregion

            #region Страница Статус (Status)
            // Page at index 2 holds the read-only status registers: register 30027 carries eleven
            // one-wide flags at positions 0 to 10, and register 30028 carries four channel error
            // fields.
            pages.Add(page = new TPage(this, 4, 0, true, true, "Статус", true));
            page.NeedRead += Page_NeedRead;

            parent = new TRegister_Parent(page, 30027);
            page.Registers.Add(30027, parent
                .AddChild(new TRegister_Child(page, parent, 0, 1, true, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 1, 1, true, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 2, 1, true, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 3, 1, true, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 4, 1, true, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 5, 1, true, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 6, 1, true, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 7, 1, true, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 8, 1, true, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 9, 1, true, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 10, 1, true, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
            );

            // Each channel error field is two wide, at positions 0, 2, 4 and 6, and reports normal
            // operation, below minimum or above maximum.
            parent = new TRegister_Parent(page, 30028);
            page.Registers.Add(30028, parent
                .AddChild(new TRegister_Child(page, parent, 0, 2, true, "Ошибка канала 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("Ниже минимального", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("Выше максимального", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 2, 2, true, "Ошибка канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("Ниже минимального", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("Выше максимального", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 4, 2, true, "Ошибка канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("Ниже минимального", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("Выше максимального", (byte)2)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parent, 6, 2, true, "Ошибка канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("Ниже минимального", (byte)1))
                    .AddComboBoxValue(new ComboBoxValue("Выше максимального", (byte)2)) as TRegister_Child));

            // Module temperature is a signed value displayed through the 0.1 multiplier.
            page.Registers.Add(30030, new TRegister_Simply(page, 30030, true, "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor)
            { Multiplexor = 0.1 });
            #endregion

            #region Страница Интерфейс (Interface)
            //Страница Интерфейс (Interface)
            pages.Add(page = new TPage(this, 3, 16, false, false, "Интерфейс"));
            // Writes from the interface page go through Page_NeedWrite_config, which queues a
            // fixed frame ahead of each write.
            page.NeedRead += Page_NeedRead;
            page.NeedWrite += Page_NeedWrite_config;

            // The Modbus address is a single child at position 0, eight wide, with default 1.
            parent = new TRegister_Parent(page, 45000);
            page.Registers.Add(45000, parent.AddChild(new TRegister_Child(page, parent, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)1, ERegVisionType.Numeric)));

            // The baud rate is stored divided by 100: the default 1152 maps to the "115200" entry,
            // and 24 maps to "2400".
            page.Registers.Add(45001, new TRegister_Simply(page, 45001, false, "Скорость", ERegValueType.UInt16, (ushort)1152, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("2400", (UInt32)24))
                .AddComboBoxValue(new ComboBoxValue("4800", (UInt32)48))
                .AddComboBoxValue(new ComboBoxValue("9600", (UInt32)96))
                .AddComboBoxValue(new ComboBoxValue("14400", (UInt32)144))
                .AddComboBoxValue(new ComboBoxValue("19200", (UInt32)192))
                .AddComboBoxValue(new ComboBoxValue("38400", (UInt32)384))
                .AddComboBoxValue(new ComboBoxValue("57600", (UInt32)576))
                .AddComboBoxValue(new ComboBoxValue("115200", (UInt32)1152))
                .AddComboBoxValue(new ComboBoxValue("230400", (UInt32)2304))
                as TRegister_Simply);

            page.Registers.Add(45002, new TRegister_Simply(page, 45002, false, "Четность", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("нет", (UInt32)0))
                .AddComboBoxValue(new ComboBoxValue("even", (UInt32)1))
                .AddComboBoxValue(new ComboBoxValue("odd", (UInt32)2))
                as TRegister_Simply);

            page.Registers.Add(45003, new TRegister_Simply(page, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)1, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("1", (UInt32)1))
                .AddComboBoxValue(new ComboBoxValue("2", (UInt32)2))
                as TRegister_Simply);

            // The network timeout carries a 0.1 multiplier, so the default raw value 50 is 5 in
            // the label's seconds; the tooltip states that zero disables the timeout.
            page.Registers.Add(45004, new TRegister_Simply(page, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)50, ERegVisionType.Multiplexor)
            { ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются", Multiplexor = 0.1 });
            #endregion Страница Интерфейс (Interface)

            #region Страница Конфигурация

            //Страница Конфигурация
            pages.Add(page = new TPage(this, 3, 16, false, false, "Конфигурация"));
            // Page at index 4, under the CHANNELS constant, holds current and voltage limits plus
            // per-channel safe-state values, written the same way as the interface page.
            page.NeedRead += Page_NeedRead;
            page.NeedWrite += Page_NeedWrite_config;
            page.Registers.Add(45010, new TRegister_Simply(page, 45010, false, "Минимальное рабочее значение тока (мкА)", ERegValueType.UInt16, (ushort)3800, ERegVisionType.Numeric) { ToolTip = "Ток ниже указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)" });

            page.Registers.Add(45011, new TRegister_Simply(page, 45011, false, "Максимальное рабочее значение тока (мкА)", ERegValueType.UInt16, (ushort)20500, ERegVisionType.Numeric) { ToolTip = "Ток выше указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)" });

            page.Registers.Add(45012, new TRegister_Simply(page, 45012, false, "Минимальное рабочее значение напряжение (мВ)", ERegValueType.UInt16, (ushort)3800, ERegVisionType.Numeric) { ToolTip = "Напряжение ниже указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)" });

            page.Registers.Add(45013, new TRegister_Simply(page, 45013, false, "Максимальное рабочее значение напряжение (мВ)", ERegValueType.UInt16, (ushort)20500, ERegVisionType.Numeric) { ToolTip = "Напряжение выше указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)" });
            // Registers 45026 to 45029 hold one safe-state value per channel, default 4000 each.
            // Numbers between 45013 and 45026 are not defined, so a reply covering them leaves
            // those positions unused.
            page.Registers.Add(45026, new TRegister_Simply(page, 45026, false, "Канал-1 Значение безопасного состояния", ERegValueType.UInt16, (ushort)4000, ERegVisionType.Numeric));
            page.Registers.Add(45027, new TRegister_Simply(page, 45027, false, "Канал-2 Значение безопасного состояния", ERegValueType.UInt16, (ushort)4000, ERegVisionType.Numeric));
            page.Registers.Add(45028, new TRegister_Simply(page, 45028, false, "Канал-3 Значение безопасного состояния", ERegValueType.UInt16, (ushort)4000, ERegVisionType.Numeric));
            page.Registers.Add(45029, new TRegister_Simply(page, 45029, false, "Канал-4 Значение безопасного состояния", ERegValueType.UInt16, (ushort)4000, ERegVisionType.Numeric));

            #endregion Страница Конфигурация
            #endregion Добавление страниц
            // The footer view is bound to the status flags and temperature registers, so it
            // reflects every status read.
            vfooter = new View.S100.VFooterS100(Pages[CONST_PAGEINDEX_STATUS].Registers[30027] as TRegister_Parent, Pages[CONST_PAGEINDEX_STATUS].Registers[30030] as TRegister_Simply);
            List<TRegister_Simply> headerSimply = new List<TRegister_Simply>();
            // Collects every output-page register for the header view, in the order the page's
            // register collection enumerates them.
            foreach(KeyValuePair<uint, IRegisterMemory> kk in Pages[CONST_PAGEINDEX_INPUTS].Registers)
            {
                headerSimply.Add(kk.Value as TRegister_Simply);
            }
            // The header view also receives the module type register, the "AO-4" label with a
            // fixed type value, and the channel error register 30028.
            vheader = new View.S100.VHeaderS100(headerSimply, Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as TRegister_Simply, "AO-4", 26112, Pages[CONST_PAGEINDEX_STATUS].Registers[30028] as TRegister_Parent);
            // Both stop notifications run the same reset of read events and opacity.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;
            // Starting on the identification page means the poller reads no extra page until
            // CurrentPage is changed.
            CurrentPage = pages[0];
        }

        #region H. Другое
        /// <summary>
        /// Relabels the output register that belongs to the changed channel-type field. The child's
        /// position in its parent gives the channel index, and register 40000 + index gets a
        /// voltage label when the new value is 2 and a current label otherwise. For example,
        /// channel 3 set to 2 gives index 2, register 40002, and the header "Канал-3 Значение
        /// напряжения, мВ".
        /// </summary>
        void Channel_type_OnValueChanged(object sender, Object value)
        {
            int index = ((sender as TRegister_Child).Parent as TRegister_Parent).Childs.IndexOf(sender as TRegister_Child);
            // The cast unboxes, so the event value must be a boxed byte; any other boxed type
            // throws InvalidCastException.
            byte col = (byte)value;
            bool isCurr = col != 2;
            (Pages[CONST_PAGEINDEX_INPUTS].Registers[(uint)(40000 + index)] as TRegister_Simply).Header = "Канал-" + (index + 1) + " Значение " + (isCurr ? "силы тока, мкА" : "напряжения, мВ");
        }
        #endregion

        /// <summary>
        /// Writes all register values to XML: a Modul root with an Identify element (Name, Type)
        /// and a Pages element holding one Page per page, each with Register children. Offsets are
        /// written as four hex digits, so 45010 becomes "AFD2", and values go through ParseBuffer.
        /// Any failure is reported through MakeException and the method returns false.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            try
            {
                // Создаём XmlDocument
                XmlDocument doc = new XmlDocument();

                // Создаём корневой элемент
                XmlElement root = doc.CreateElement("Modul");

                // Создаём дочерний элемент
                XmlElement xe = doc.CreateElement("Identify");

                // создаём атрибуты
                CreateAttributeForElement(doc, ref xe, "Name", "S100");
                // Type is the module type register shifted left by 8 and written as four hex
                // digits, so 0x66 becomes "6600", the exact value Read accepts. Name is added
                // before Type, and Read finds both by attribute position, so their order matters.
                CreateAttributeForElement(doc, ref xe, "Type", (Convert.ToUInt16((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as IRegisterVision).Value) << 8).ToString("X4"));
                // Добавляем дочерний элемент к корневому элементу

                root.AppendChild(xe);

                // Создаём дочерний элемент
                XmlElement xe2 = doc.CreateElement("Pages");

                foreach (IPage pp in Pages)
                {
                    // Создаём дочерний элемент
                    XmlElement xe3 = doc.CreateElement("Page");
                    // Loading matches pages back by this header text, so headers must stay
                    // distinct and unchanged.
                    CreateAttributeForElement(doc, ref xe3, "Header", pp.Header);
                    foreach (IRegisterMemory im in pp.Registers.Values)
                    {
                        // Создаём дочерний элемент
                        XmlElement xe4 = doc.CreateElement("Register");
                        CreateAttributeForElement(doc, ref xe4, "Offset", im.Offset.ToString("X4"));
                        CreateAttributeForElement(doc, ref xe4, "Value", ParseBuffer(im.GetValue()));

                        xe3.AppendChild(xe4);
                    }
                    // Добавляем дочерний элемент к корневому элементу
                    xe2.AppendChild(xe3);
                }
                root.AppendChild(xe2);

                // Добавляем корневой элемент
                doc.AppendChild(root);

                // Записываем в файл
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
        /// Loads register values saved by SaveAs. Read events are switched off on every page while
        /// values are set, and every exit path switches them back on. The identify element must be
        /// the first child and the pages element the second; anything else fails by index or
        /// attribute lookup and ends in the catch.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                UInt32 offset;
                String name;
                // Создаём экземпляр класса XmlDocument
                XmlDocument doc = new XmlDocument();
                // With no resolver set, external references in the file are not fetched while
                // loading.
                doc.XmlResolver = null;
                // Загружаем наш документ
                doc.Load(file.FullName);

                XmlNode elem = doc.DocumentElement;

                foreach (IPage pp in Pages)
                    pp.GenerateReadEvents = false;

                // Attribute 0 of the first child is taken as the line name, which SaveAs writes
                // first.
                String type_modul = elem.ChildNodes[0].Attributes[0].Value.ToString();
                if (type_modul != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage pp in Pages)
                        pp.GenerateReadEvents = true;
                    return false;
                }
          
                // Parsed as hex, so "6600" gives 0x6600; a file saved from any other module type
                // is refused.
                UInt16 tipe = Convert.ToUInt16(elem.ChildNodes[0].Attributes[1].Value, 16);
                if (tipe != 0x6600)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем AO4!");
                    foreach (IPage pp in Pages)
                        pp.GenerateReadEvents = true;
                    return false;
                }

                foreach (XmlNode p in elem.ChildNodes[1])
                {
                    // A child that is not a Page element throws, and the catch reports that as a
                    // damaged or malformed file.
                    if (p.Name != "Page") throw new Exception();
                    name = p.Attributes["Header"].Value;
                    foreach (IPage pp in Pages)
                    {
                        // Saved pages whose header matches no page here are skipped.
                        if (pp.Header.Equals(name))
                        {
                            foreach (XmlNode n in p.ChildNodes)
                            {
                                // Offsets are parsed back from hex; register numbers not defined
                                // on the matched page are skipped silently.
                                offset = Convert.ToUInt32(n.Attributes["Offset"].Value, 16);
                                Byte[] buf = UnParseBuffer(n.Attributes["Value"].Value);
                                if (pp.Registers.ContainsKey(offset))
                                    pp.Registers[offset].SetValue(buf);
                            }
                        }
                    }
                }
                foreach (IPage pp in Pages)
                    pp.GenerateReadEvents = true;
                return true;
            }
            catch (Exception)
            {
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage pp in Pages)
                    pp.GenerateReadEvents = true;
                return false;
            }
        }

        #region Y. Запись и чтение
        /// <summary>
        /// Removes the four channel-type handlers added in the constructor; nothing else is
        /// released.
        /// </summary>
        public void Dispose()
        {
            ((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[0] as TRegister_Child).OnValueChanged -= Channel_type_OnValueChanged;
            ((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[1] as TRegister_Child).OnValueChanged -= Channel_type_OnValueChanged;
            ((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[2] as TRegister_Child).OnValueChanged -= Channel_type_OnValueChanged;
            ((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007] as TRegister_Parent).Childs[3] as TRegister_Child).OnValueChanged -= Channel_type_OnValueChanged;
        }

        /// <summary>
        /// Requests all five pages in index order; each Read produces frames through that page's
        /// NeedRead handler.
        /// </summary>
        public void ReadAll()
        {
            Pages[CONST_PAGEINDEX_INDENTIFY].Read();
            Pages[CONST_PAGEINDEX_INPUTS].Read();
            Pages[CONST_PAGEINDEX_STATUS].Read();
            Pages[CONST_PAGEINDEX_INTERFACE].Read();
            Pages[CONST_PAGEINDEX_CHANNELS].Read();

        }

        /// <summary>
        /// Adds a fixed frame addressed to this device to the send list, then builds the write
        /// frame the same way as Page_NeedWrite and starts sending. As a result, every interface or
        /// configuration write is preceded by that frame.
        /// </summary>
        void Page_NeedWrite_config(Byte function, UInt16 offset, UInt16 count_regs, Byte[] buffer)
        {
            AddPackToList(GeneratePack(new Byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A}));
            // Frame layout: address, function, offset high and low, register count high and low,
            // byte count, then the data bytes.
            Byte[] buf = new Byte[7 + buffer.Length];
            buf[0] = this.Addres;
            buf[1] = function;
            buf[2] = (Byte)(offset >> 8);
            buf[3] = (Byte)(offset & 0xFF);
            buf[4] = (Byte)(count_regs >> 8);
            buf[5] = (Byte)(count_regs & 0xFF);
            // The byte count is two per register, cast to one byte, so 4 registers give 8 and only
            // the low 8 bits of larger products are kept.
            buf[6] = (Byte)(count_regs * 2);
                                                               
            for (int i = 0; i < buffer.Length; i++)
                buf[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buf));
            StartSend();

        }
        /// <summary>
        /// Builds a write frame for the output page. For example, function 16, offset 40000
        /// (0x9C40) and 4 registers give the bytes address, 0x10, 0x9C, 0x40, 0x00, 0x04, 0x08,
        /// followed by the eight data bytes.
        /// </summary>
        void Page_NeedWrite(Byte function, UInt16 offset, UInt16 count_regs, Byte[] buffer)
        {
            Byte[] buf = new Byte[7 + buffer.Length];
            buf[0] = this.Addres;
            buf[1] = function;
            buf[2] = (Byte)(offset >> 8);
            buf[3] = (Byte)(offset & 0xFF);
            buf[4] = (Byte)(count_regs >> 8);
            buf[5] = (Byte)(count_regs & 0xFF);
            buf[6] = (Byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buf[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buf));
            StartSend();
        }
        /// <summary>
        /// Builds a six-byte read request with the offset and the count each split high byte first.
        /// For example, offset 30027 (0x754B) and count 4 give address, function, 0x75, 0x4B, 0x00,
        /// 0x04.
        /// </summary>
        void Page_NeedRead(Byte function, UInt16 offset, UInt16 count_regs)
        {
            AddPackToList(GeneratePack(new Byte[6] { Addres, function, (Byte)(offset >> 8), (Byte)(offset & 0xFF), (Byte)(count_regs >> 8), (Byte)(count_regs & 0xFF) }));
            StartSend();
        }
        #endregion

        public string FactoryNumber
        {
            // The factory number is register 30003 zero-padded to eight digits, so 1234 becomes
            // "00001234"; the cast requires the value to be a boxed UInt16.
            get { return String.Format("{0:00000000}", (UInt16)(Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30003] as IRegisterVision).Value); }
        }

        public string Name
        {
            get { return "S100-AO"; }
        }

        /// <summary>
        /// Restores read events on all pages and clears IsOpacity on every register, going one
        /// level into parent registers so that each child field is cleared too.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (IPage pp in Pages)
            {
                pp.GenerateReadEvents = true;
                foreach (IRegisterMemory rr in pp.Registers.Values)
                {
                    if (rr is IRegisterVision)
                        (rr as IRegisterVision).IsOpacity = false;
                    else if (rr is TRegister_Parent)
                        foreach (IRegisterVision rrr in (rr as TRegister_Parent).Childs)
                            rrr.IsOpacity = false;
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
        /// Handles each reply paired with its request. An exception reply, recognised by the
        /// function code plus 0x80, is turned into a message. Otherwise the pages whose first
        /// register the request covers are told that a read or write completed, and the register
        /// values are then copied into every page that defines those numbers.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Base.Pack sPack, Base.Pack rPack)
        {
                if (onPackRecived != null)
                    onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());


            // For example, a request with function 3 answered with function 0x83 lands here.
            if (rPack.Function == (sPack.Function + 0x80))
            {
                String error = "";
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01: error = "Принятый код функции не поддерживается"; break;
                    case 0x02: error = "Указанный адрес данных не доступен"; break;
                    case 0x03: error = "Недопустимая величина данных"; break;
                    case 0x04: error = "Заблокирован от записи"; break;
                    // Code 0x06 returns false at once without a message, unlike the other codes,
                    // which report and return true.
                    case 0x06: error = "Нужно повторить"; return false;
                    default: error = "Неидентефицируемый код ошибки"; break;
                }
                MakeException("Некорректное обращение к ПЛК: " + error);
                return true;
            }
            UInt32[] regs1 = sPack.GetRegNums();
            // For writes the values are taken from the sent pack, since they are what was written;
            // for reads they come from the reply.
            Byte[] buf = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            // Without data the reply is reported as not handled.
            if (buf == null)
                return false;

            // A page is signalled only when the request covers that page's first register. These
            // callbacks run before the values below are copied in.
            if (regs1.Contains(45010u))
            {
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_CHANNELS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_CHANNELS].CallReaded();
            }

            if (regs1.Contains(45000u))
            {
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INTERFACE].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INTERFACE].CallReaded();
            }

            if (regs1.Contains(40000u))
            {
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INPUTS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INPUTS].CallReaded();
            }

            if (regs1.Contains(30027u))
            {
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_STATUS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_STATUS].CallReaded();
            }

            if (regs1.Contains(30000u))
            {
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallReaded();
            }

            try
            {
                // Position j in the request's register list selects word j of the data. For
                // example, with registers 30027 to 30030, register 30030 takes bytes 6 and 7.
                // Numbers that no page defines, such as 30029, are skipped but still occupy their
                // position.
                for (int j = 0; j < regs1.Length; j++)
                {
                    UInt32 reg = regs1[j];
                    foreach (IPage pp in Pages)
                    {
                        if (pp.Registers.ContainsKey(reg))
                        {
                            int index = 1;
                            IRegisterMemory reg1 = pp.Registers[reg];
                            // A TRegister_Mega takes Length consecutive words, starting at its own
                            // position in the data.
                            if (reg1 is TRegister_Mega)
                                index = (reg1 as TRegister_Mega).Length;

                            Byte[] buff = new Byte[index * 2];

                            for (uint x = 0; x < index; x++)
                            {
                                buff[x * 2] = buf[(x + j) * 2];
                                buff[x * 2 + 1] = buf[(x + j) * 2 + 1];
                            }
                            reg1.SetValue(buff);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Reading past the end of the data throws; the message is reported here, and the
                // method still returns true.
                MakeException(e.Message);
            }
            return true;
        }
    }
}
