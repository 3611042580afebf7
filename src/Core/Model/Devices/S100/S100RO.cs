/*
 * Models an eight-relay Modbus module as five register pages: identification, relay outputs,
 * status, interface settings and output presets. The constructor builds the pages, wires their
 * read and write requests to the packet builders, and hooks AnalyzeAnswerRTU to the driver's
 * answer event, so each reply is copied back into the registers it addresses. An optional
 * background thread polls the status, identification and output pages, plus the page on screen,
 * every cycle. SaveAs and Read move the register values to and from an XML file, and Driver_onStop
 * resets page and register display state whenever the driver stops. The order in which pages are
 * added fixes their indexes, and the constants, ReadAll and AnalyzeAnswerRTU all rely on that
 * order.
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
    /// Плата Модбаса с релейными выходами
    /// </summary>
    public class S100RO : Driver, IDevice
    {
        /// <summary>
        /// Byte values 0 and 1 used as the stored values of the False/True combo-box entries on
        /// every one-bit register below.
        /// </summary>
        private enum FALSETRUE : byte { FALSE = 0, TRUE = 1 }
        /// <summary>
        /// Constant true for this module; nothing in this class reads it.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }
        /// <summary>
        /// событие вызывается после обработки поступающего пакета
        /// аргументом передаётся строка запроса ответа
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        /// <summary>
        /// Выноим ID страниц в константы
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0X00; //ID
        /// <summary>
        /// These indexes must match the order of the pages.Add calls in the constructor:
        /// identification 0, outputs 1, status 2, interface 3, output presets 4.
        /// </summary>
        public const int CONST_PAGEINDEX_OUTPUTS = 0X01; //8RO
        public const int CONST_PAGEINDEX_STATUS = 0X02; //status
        public const int CONST_PAGEINDEX_INTERFACE = 0X03; //interface
        public const int CONST_PAGEINDEX_CHANNELS = 0X04; //channels

        /// <summary>
        /// Background polling thread; it exists only while cyclic polling is on and is replaced
        /// each time polling restarts.
        /// </summary>
        private Thread threadTaskCircler;
        
        /// <summary>
        /// Backing field for IsTaskCircler; the polling loop re-reads it through the property on
        /// every pass to know when to exit.
        /// </summary>
        private bool isTaskCircler;
        #region Описание контроллера

        /// <summary>
        /// Turning this on starts the polling thread and turning it off aborts it.
        /// </summary>
        public bool IsTaskCircler
        {
            get { return isTaskCircler; }
            set
            {
                // Setting the current value again does nothing, so the thread is not restarted and
                // IsTaskCirclerModed fires only on a real change.
                if (isTaskCircler == value) return;
                isTaskCircler = value;
                // The field is assigned before the thread starts because TaskProcessing exits as
                // soon as it sees IsTaskCircler false.
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null) IsTaskCirclerModed(this);
            }
        }
        /// <summary>
        /// событие возникает после изменения режима циклического опроса
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;

        /// <summary>
        /// метод переключения режима циклического опроса
        /// </summary>
        /// <param name="circler"></param>
        private void TaskCirclerModed(bool circler)
        {
            // Stopping aborts the thread if it is still running; a thread that has already ended
            // is left as is.
            if (circler == false)
            {
                if (threadTaskCircler != null)
                    if (threadTaskCircler.IsAlive) threadTaskCircler.Abort();
            }
            else
            {
                try
                {
                    // Guards against a second polling thread when one is still alive.
                    if (threadTaskCircler != null && threadTaskCircler.IsAlive) return;
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();

                }
                catch
                {
                    // If the thread cannot be created or started, the driver is stopped instead.
                    Stop(true);
                }
            }
        }

        /// <summary>
        /// событие, вызываемое нужно изменения адреса ведомого, если произошла смена седения
        /// </summary>
        public event SenderByteDelegate OnNeedChangeAddres;

        /// <summary>
        /// циклическая обработки
        /// </summary>
        private void TaskProcessing()
        {
            try
            {
                // One pass per Settings_Interval for as long as polling is enabled; any exception,
                // including the abort from TaskCirclerModed, ends the loop silently.
                while (IsTaskCircler)
                {
                    Thread.Sleep(Settings_Interval);

                    // A pass is skipped while packets are still queued, so polling never adds
                    // requests on top of unanswered ones.
                    if (QueueCount != 0) continue;
                    Pages[CONST_PAGEINDEX_STATUS].Read();  //статусы выделяем в первую очередь - высокий приоритет
                    Pages[CONST_PAGEINDEX_INDENTIFY].Read();
                    Pages[CONST_PAGEINDEX_OUTPUTS].Read();
                    // The page on screen is read only if it is not one of the three already read,
                    // so no page is requested twice in one pass. CurrentPage is set in the
                    // constructor, so it is not null here.
                    if (Pages[CONST_PAGEINDEX_STATUS] != CurrentPage &&
                        Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage &&
                        Pages[CONST_PAGEINDEX_OUTPUTS] != CurrentPage) CurrentPage.Read();
                }
            }
            catch
            {
            }
        }

        #endregion Описание контроллера
        #region Память управления контроллером
        /// <summary>
        /// Register pages in index order; Pages exposes this same list, not a copy.
        /// </summary>
        private List<IPage> pages = new List<IPage>();
        #endregion Память управления  контроллером
        #region IDevice Members

        public List<IPage> Pages { get { return pages; } }
        /// <summary>
        /// Page currently shown; the polling loop reads it in addition to the three fixed pages.
        /// </summary>
        private IPage currentPage = null;
        public IPage CurrentPage { get { return currentPage; } set { this.currentPage = value; } }

        #endregion
        #region Создание устройства
        /// <summary>
        /// Создание контроллера для разработки
        /// </summary>
        /// <param name="_addres">райтинированный адрес контроллера</param>
        public S100RO(byte _addres)
                    :
            base(_addres)
        {
            #region Подключение сервисных методов
            // Routes every answer the driver receives to AnalyzeAnswerRTU, which updates the
            // registers.
            onAnswer += AnalyzeAnswerRTU;
            #endregion
            #region Создание страниц регистров
            #region Идентификация
            // Page 0, identification. The numeric arguments are passed as raw bytes; requests from
            // this page go through Page_NeedRead.
            IPage page_identify = new TPage(this,
                (byte)4,
                (byte)0,
                true, false, "Идентификатор", true);
            page_identify.NeedRead += Page_NeedRead;
            pages.Add(page_identify);

            // 0x7530 is 30000, so the identification registers run from 30000 to 30004. The type
            // register defaults to 112, the value listed for "RO-8".
            page_identify.Registers.Add(0x7530, new TRegister_Simply(page_identify, 0x7530, true,
                "Тип модуля", ERegValueType.UInt16, (ushort)112, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("DI-16", (ushort)103))
                .AddComboBoxValue(new ComboBoxValue("DO-16", (ushort)104))
                .AddComboBoxValue(new ComboBoxValue("RO-8", (ushort)112))
                .AddComboBoxValue(new ComboBoxValue("AI-6", (ushort)101))
                .AddComboBoxValue(new ComboBoxValue("AO-4", (ushort)102))
                .AddComboBoxValue(new ComboBoxValue("UI-4", (ushort)108))
                .AddComboBoxValue(new ComboBoxValue("UAI-4", (ushort)109))
                .AddComboBoxValue(new ComboBoxValue("RTD-6", (ushort)106))
                .AddComboBoxValue(new ComboBoxValue("TC-8", (ushort)107)) as TRegister_Simply);
            page_identify.Registers.Add(0x7531, new TRegister_Simply(page_identify, 0x7531, true,
                "Версия ВПО", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            page_identify.Registers.Add(0x7532, new TRegister_Simply(page_identify, 0x7532, true,
                "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            page_identify.Registers.Add(0x7533, new TRegister_Simply(page_identify, 0x7533, true,
                "Заводской номер", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            page_identify.Registers.Add(0x7534, new TRegister_Simply(page_identify, 0x7534, true,
                "Дата производства", ERegValueType.UInt16, (ushort)0x0117, ERegVisionType.DateS100));
            #endregion
            #region Страницы выхода
            // Page 1, relay outputs. It is both readable and writable, with writes sent by the
            // plain Page_NeedWrite and no access packet first.
            IPage page_outputs = new TPage(this,
                Read_Holdings,
                Write_Group,
                false, false, "Выходы", true);
            page_outputs.NeedRead += Page_NeedRead;
            page_outputs.NeedWrite += Page_NeedWrite;
            pages.Add(page_outputs);
            // The eight relays share one parent register at 0x9C40 (40000). Each child takes one
            // position from 0 to 7, with a width argument of 1.
            TRegister_Parent reg_outputs = new TRegister_Parent(page_outputs, 0x9C40);
            page_outputs.Registers.Add(0x9C40, reg_outputs
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 0, 1, false,
                "RO-1", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 1, 1, false,
                "RO-2", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 2, 1, false,
                "RO-3", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 3, 1, false,
                "RO-4", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 4, 1, false,
                "RO-5", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 5, 1, false,
                "RO-6", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 6, 1, false,
                "RO-7", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs, reg_outputs, 7, 1, false,
                "RO-8", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                );
            #endregion

            #region Статус
            // Page 2, status. The parent register 30027 and the temperature register 30030 are the
            // two registers the footer view is built from.
            IPage page_status = new TPage(this,
                (byte)4,
                (byte)0,
                true, true, "Статус", true);//вывести в UI
            page_status.NeedRead += Page_NeedRead;
            pages.Add(page_status);
            // Eleven one-bit flags at positions 0 to 10 of a single status register.
            TRegister_Parent reg_status = new TRegister_Parent(page_status, 30027);
            page_status.Registers.Add(30027, reg_status
                .AddChild(new TRegister_Child(page_status, reg_status, 0, 1,
                false, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 1, 1,
                false, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 2, 1,
                false, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 3, 1,
                false, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 4, 1,
                false, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 5, 1,
                false, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 6, 1,
                false, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 7, 1,
                false, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 8, 1,
                false, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 9, 1,
                false, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_status, reg_status, 10, 1,
                false, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                );
            // Signed 16-bit temperature displayed through a Multiplexor of 0.1.
            page_status.Registers.Add(30030, new TRegister_Simply(page_status, 30030, true,
                "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            #endregion

            #region Интерфейс
            // Page 3, interface settings. Its writes go through Page_NeedWrite_config, which
            // queues the access packet before the data write.
            IPage page_interface_config = new TPage(this, Read_Holdings, Write_Group, false, false, "Интерфейс");
            page_interface_config.NeedRead += Page_NeedRead;
            page_interface_config.NeedWrite += Page_NeedWrite_config;
            pages.Add(page_interface_config);
            TRegister_Parent rp_io_port = new TRegister_Parent(page_interface_config, (ushort)45000);
            // The Modbus address is one child spanning positions 0 to 8 of register 45000, typed
            // UInt8, with default 1.
            page_interface_config.Registers.Add(45000, rp_io_port.AddChild
                (new TRegister_Child(page_interface_config, rp_io_port, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)1, ERegVisionType.Numeric)));
            // The stored speed is the baud rate divided by 100. For example, the default 1152
            // selects the "115200" entry and 96 selects "9600".
            page_interface_config.Registers.Add(45001, new TRegister_Simply(page_interface_config, 45001, false, "Скорость", ERegValueType.UInt16, (ushort)1152, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("2400", (uint)24))
                .AddComboBoxValue(new ComboBoxValue("4800", (uint)48))
                .AddComboBoxValue(new ComboBoxValue("9600", (uint)96))
                .AddComboBoxValue(new ComboBoxValue("14400", (uint)144))
                .AddComboBoxValue(new ComboBoxValue("19200", (uint)192))
                .AddComboBoxValue(new ComboBoxValue("38400", (uint)384))
                .AddComboBoxValue(new ComboBoxValue("57600", (uint)576))
                .AddComboBoxValue(new ComboBoxValue("115200", (uint)1152))
                .AddComboBoxValue(new ComboBoxValue("230400", (uint)2304)) as TRegister_Simply);
            page_interface_config.Registers.Add(45002, new TRegister_Simply(page_interface_config, 45002, false, "Четность",
                ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("нет", (uint)0))
                .AddComboBoxValue(new ComboBoxValue("even", (uint)1))
                .AddComboBoxValue(new ComboBoxValue("odd", (uint)2)) as TRegister_Simply);
            page_interface_config.Registers.Add(45003, new TRegister_Simply(page_interface_config, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)1, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("1", (uint)1))
                .AddComboBoxValue(new ComboBoxValue("2", (uint)2)) as TRegister_Simply);
            // Network timeout, also shown through a Multiplexor of 0.1. The tooltip states that
            // zero disables the timeout action.
            page_interface_config.Registers.Add(45004, new TRegister_Simply(page_interface_config, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)50, ERegVisionType.Multiplexor) { ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются", Multiplexor = 0.1 });
            #endregion

            #region Конфигурация выходов
            // Page 4, output presets. Like the interface page, it is written through
            // Page_NeedWrite_config.
            IPage page_outputs_config = new TPage(this, Read_Holdings, Write_Group, false, false, "Конфигурация");
            page_outputs_config.NeedRead += Page_NeedRead;
            page_outputs_config.NeedWrite += Page_NeedWrite_config;
            pages.Add(page_outputs_config);
            // Eight one-bit preset values, one per channel, packed into register 45026.
            TRegister_Parent rp_outputs_config = new TRegister_Parent(page_outputs_config, 45026);
            page_outputs_config.Registers.Add(45026, rp_outputs_config
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 0, 1, false,
                "Канал 1 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 1, 1, false,
                "Канал 2 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 2, 1, false,
                "Канал 3 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 3, 1, false,
                "Канал 4 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 4, 1, false,
                "Канал 5 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 5, 1, false,
                "Канал 6 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 6, 1, false,
                "Канал 7 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                .AddChild(new TRegister_Child(page_outputs_config, rp_outputs_config, 7, 1, false,
                "Канал 8 - Предустановленное значение", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)FALSETRUE.FALSE)).AddComboBoxValue(new ComboBoxValue("True", (byte)FALSETRUE.TRUE)) as TRegister_Child)
                );
            #endregion
            #region Создание View
            // The views take register objects straight out of the pages, so they must be built
            // after the status, outputs and identification pages are filled.
            footer = new VFooterS100(Pages[CONST_PAGEINDEX_STATUS].Registers[30027] as TRegister_Parent, Pages[CONST_PAGEINDEX_STATUS].Registers[30030] as TRegister_Simply);
            // 0x7000 is 112 << 8, the RO-8 type shifted into the high byte. It is the same value
            // Read checks as 28672.
            header = new VHeaderS100(Pages[CONST_PAGEINDEX_OUTPUTS].Registers[0X9C40] as TRegister_Parent, Pages[CONST_PAGEINDEX_INDENTIFY].Registers[0x7530] as TRegister_Simply, "RO-8", 0x7000);
            #endregion
            // Both a normal stop and a requested stop run the same reset of page and register
            // state.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;
            // Starts on the identification page so the polling loop always has a non-null
            // CurrentPage.
            CurrentPage = pages[0];
            #endregion
        }
        #endregion


        #region Работа с файлами
        /// <summary>
        /// Сохранение памяти в XML файл
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool SaveAs(FileInfo file)
        {
            try
            {
                // The file layout is a Modul root holding an Identify element with Name and Type,
                // then a Pages element with one Page per page and one Register per register. Read
                // relies on this order.
                XmlDocument xDoc = new XmlDocument();
                XmlElement element_modul = xDoc.CreateElement("Modul");

                #region Добваляем идентификацию

                XmlElement el_ID = xDoc.CreateElement("Identify");
                CreateAttributeForElement(xDoc, ref el_ID, "Name", "S100");
                // Type is the type register shifted left by 8 and written as hex. For RO-8, 112 <<
                // 8 = 0x7000, written "7000".
                CreateAttributeForElement(xDoc, ref el_ID, "Type", (Convert.ToUInt16((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[0x7530] as IRegisterVision).Value) << 8).ToString("X4"));
                element_modul.AppendChild(el_ID);
                #endregion

                #region Запись регистров
                XmlElement element_Pages = xDoc.CreateElement("Pages");
                // Pages are written in list order, and registers in dictionary value order, keyed
                // by their Header and hex Offset.
                foreach (IPage page in Pages)
                {
                    XmlElement element_Page = xDoc.CreateElement("Page");
                    CreateAttributeForElement(xDoc, ref element_Page, "Header", page.Header);
                    foreach (IRegisterMemory reg in page.Registers.Values)
                    {
                        XmlElement element_reg = xDoc.CreateElement("Register");
                        CreateAttributeForElement(xDoc, ref element_reg, "Offset", reg.Offset.ToString("X4"));
                        // Each register's raw bytes are turned into text by Driver.ParseBuffer;
                        // Read reverses this with Driver.UnParseBuffer.
                        CreateAttributeForElement(xDoc, ref element_reg, "Value", Driver.ParseBuffer(reg.GetValue()));
                        element_Page.AppendChild(element_reg);
                    }
                    element_Pages.AppendChild(element_Page);
                }
                element_modul.AppendChild(element_Pages);
                #endregion

                xDoc.AppendChild(element_modul);
                // XmlDocument.Save overwrites any existing file at that path.
                xDoc.Save(file.FullName);

                return true;
            }
            catch (Exception)
            {
                // Any failure while building or saving is reported through MakeException and
                // returns false, not an exception.
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        /// <summary>
        /// Загрузка памяти из XML файла
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public bool Read(FileInfo file)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(file.FullName);
                XmlNode modulElement = xDoc.DocumentElement;
                // Read events are switched off on every page while values are loaded, and switched
                // back on at every exit below.
                foreach (IPage tPage in Pages)
                    tPage.GenerateReadEvents = false;
                // The first attribute of the first child is taken as Name. This depends on the
                // attribute order SaveAs writes.
                string _ttx = modulElement.ChildNodes[0].Attributes[0].Value;
                if (_ttx != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage tPage in Pages)
                        tPage.GenerateReadEvents = true;
                    return false;
                }

                // Type is parsed as hex. A file saved from an RO-8 module holds "7000", which is
                // 28672.
                ushort type = Convert.ToUInt16(modulElement.ChildNodes[0].Attributes[1].Value, 16);
                // A file from any other S100 module type is rejected, and no register is touched.
                if (type != 28672)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем RO8!");
                    foreach (IPage tPage in Pages)
                        tPage.GenerateReadEvents = true;
                    return false;
                }

                // The second child of the root is taken as the Pages element.
                foreach (XmlNode pageNode in modulElement.ChildNodes[1].ChildNodes)
                {
                    // A non-Page child throws, which the catch below reports as a damaged file.
                    if (pageNode.Name != "Page") throw new Exception();
                    String header = pageNode.Attributes["Header"].Value;
                    foreach (IPage page in Pages)
                    {
                        // Pages are matched by Header text. File pages with no matching header are
                        // ignored, and a header that matches several pages loads into each of
                        // them.
                        if (page.Header.Equals(header))
                        {
                            foreach (XmlNode regNode in pageNode.ChildNodes)
                            {
                                // Offsets are read back from the hex strings SaveAs wrote, for
                                // example "AFC9" becomes 45001.
                                UInt32 offset = Convert.ToUInt32(regNode.Attributes["Offset"].Value, 16);
                                byte[] buffer = Driver.UnParseBuffer(regNode.Attributes["Value"].Value);
                                // Offsets this page does not contain are skipped, so files with
                                // extra registers still load.
                                if (page.Registers.ContainsKey(offset))
                                    page.Registers[offset].SetValue(buffer);
                            }
                        }
                    }
                }
                // Values already set before a failure stay set; only the read events are restored.
                foreach (IPage tPage in Pages)
                    tPage.GenerateReadEvents = true;
                return true;
            }
            catch (Exception)
            {
                // Any parse error, including missing attributes or nodes, ends up here with read
                // events restored and false returned.
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage tPage in Pages)
                    tPage.GenerateReadEvents = true;
                return false;
            }
        }
        #endregion


        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region IDevice Members


        public void ReadAll()
        {
            // Requests every page in index order; each Read raises the page's NeedRead, which
            // queues a packet through Page_NeedRead.
            Pages[0].Read();
            Pages[1].Read();
            Pages[2].Read();
            Pages[3].Read();
            Pages[4].Read();
        }

        #endregion

        #region Методы обработчики событий страниц для записи-чтения
        void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            // This packet is queued before the data write, so it is sent ahead of it.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A })); // Открываем доступ
            byte[] bbb;
            // The frame is 7 header bytes plus the data: address, function, offset high and low,
            // register count high and low, then the byte count.
            bbb = new byte[7 + buffer.Length];
            bbb[0] = Addres;
            bbb[1] = function;
            // Offset split big-endian. For example, 45001 = 0xAFC9 gives 0xAF then 0xC9.
            bbb[2] = (byte)(offset >> 8);
            bbb[3] = (byte)(offset & 0xFF);
            bbb[4] = (byte)(count_regs >> 8);
            bbb[5] = (byte)(count_regs & 0xFF);
            // The byte count is two bytes per register, so a two-register write gives 4. The cast
            // keeps only the low 8 bits.
            bbb[6] = (byte)(count_regs * 2);
            // The data bytes are copied as given. Nothing checks that buffer.Length matches
            // count_regs * 2.
            for (int i = 0; i < buffer.Length; i++)
                bbb[7 + i] = buffer[i];
            AddPackToList(GeneratePack(bbb));
            StartSend();
        }

        /// <summary>
        /// Same frame as Page_NeedWrite_config without the access packet; used only by the relay
        /// outputs page.
        /// </summary>
        void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] bbb;
            bbb = new byte[7 + buffer.Length];
            bbb[0] = Addres;
            bbb[1] = function;
            bbb[2] = (byte)(offset >> 8);
            bbb[3] = (byte)(offset & 0xFF);
            bbb[4] = (byte)(count_regs >> 8);
            bbb[5] = (byte)(count_regs & 0xFF);
            bbb[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                bbb[7 + i] = buffer[i];

            AddPackToList(GeneratePack(bbb));
            StartSend();
        }

        void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            // A read request is just address, function, big-endian start offset and big-endian
            // register count. For example, 30027 for 1 register gives 0x75 0x4B 0x00 0x01.
            AddPackToList(GeneratePack(new byte[]{ Addres, function,
                          (byte)(offset >> 8),
                          (byte)(offset & 0xFF),
                          (byte)(count_regs >> 8),
                          (byte)(count_regs & 0xFF)
                          }));
            StartSend();
        }
        #endregion

        #region Семантика - только для использования приложением и не для изменения конфигурации
        /// <summary>
        /// Получает заводской номер контроллера
        /// </summary>
        public string FactoryNumber
        {
            // The serial register is cast to ushort and padded to eight digits, so 1234 gives
            // "00001234".
            get { return String.Format("{0:00000000}", (ushort)((Pages[CONST_PAGEINDEX_INDENTIFY].Registers[0x7533] as IRegisterVision).Value)); }
        }

        /// <summary>
        /// только для вывода в окне сообщений
        /// </summary>
        public string Name { get { return "S100-RO"; } }
        #endregion


        public UserControl vFooter { get { return footer; } }
        public UserControl vHeader { get { return header; } }
        private VFooterS100 footer = null;
        private VHeaderS100 header = null;

        /// <summary>
        /// Runs on both stop events. It turns read events back on, in case a stop interrupted
        /// Read(FileInfo), and clears IsOpacity on every visible register.
        /// </summary>
        void Driver_onStop(object sender)
        {
            foreach (IPage page in Pages)
            {

                page.GenerateReadEvents = true;
                foreach (IRegisterMemory reg in page.Registers.Values)
                {
                    // Registers that are not visible themselves but are parents have their visible
                    // children cleared instead.
                    if (reg is IRegisterVision) (reg as IRegisterVision).IsOpacity = false;
                    else if (reg is TRegister_Parent)
                    {
                        foreach (IRegisterVision iVR in (reg as TRegister_Parent).Childs)
                            iVR.IsOpacity = false;
                    }
                }
            }
        }


        /// <summary>
        /// специфическая часть драйвера - обработка пакетов
        /// </summary>
        /// <param name="sPack"></param>
        /// <param name="rPack"></param>
        /// <returns></returns>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            // Every answer is reported first as "request => reply", even when it turns out to be
            // an error.
            if (onPackRecived != null) onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            // A reply whose function code is the request's plus 0x80 is treated as an error reply,
            // and its code is read at ErrCodeIndex.
            if (rPack.Function == sPack.Function + 0x80)
            {//Ошибка функции
                //ответ ошибки от сервера, фиксируем ошибку в соответствующий регистр
                string errCode = "";
                // Codes 0x01 to 0x04 and unknown codes are reported through MakeException and
                // return true.
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01:
                        errCode = "Принятый код функции не поддерживается";
                        break;
                    case 0x02:
                        errCode = "Указанный адрес данных не доступен";
                        break;
                    case 0x03:
                        errCode = "Недопустимая величина данных";
                        break;
                    case 0x04:
                        errCode = "Заблокирован от записи";
                        break;
                    // Code 0x06 returns false straight away, with no report.
                    case 0x06:
                        errCode = "Нужно повторить";
                        return false;
                    default:
                        errCode = "Неидентефицируемый код ошибки";
                        break;
                }
                // A reported error still counts as a handled answer; no registers are updated.
                MakeException("Некорректное обращение к ПЛК: " + errCode);

                return true;
            }
            else
            {
                //нормальный ответ
                uint[] regs_address = sPack.GetRegNums();
                // For a write, the data is taken from the sent packet, because the reply carries
                // none. For a read, it comes from the reply. A null buffer returns false.
                byte[] regs_buffer = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
                if (regs_buffer == null) return false;

                // Each page is recognized by the address of its first register, and gets
                // CallWrited or CallReaded depending on the request direction. Pages 3 and 4 only
                // fire when the packet includes 45000 or 45026.
                if (regs_address.Contains(45026u))
                    if (sPack.isWrite)
                        Pages[4].CallWrited();
                    else Pages[4].CallReaded();

                if (regs_address.Contains(45000u))
                    if (sPack.isWrite)
                        Pages[3].CallWrited();
                    else Pages[3].CallReaded();

                if (regs_address.Contains(0x9C40u))
                    if (sPack.isWrite)
                        Pages[1].CallWrited();
                    else Pages[1].CallReaded();

                if (regs_address.Contains(30027u))
                    if (sPack.isWrite)
                        Pages[2].CallWrited();
                    else Pages[2].CallReaded();

                if (regs_address.Contains(0x7530u))
                    if (sPack.isWrite)
                        Pages[0].CallWrited();
                    else Pages[0].CallReaded();

                #region Теневая память
                // Copies the data into each register the request covers. Register i of the request
                // takes the bytes starting at i * 2.
                try
                {
                    // For example, a read of 45000 to 45004 gives 10 bytes, and register 45002 (i
                    // = 2) receives bytes 4 and 5.
                    for (int i = 0; i < regs_address.Length; i++)
                    {
                        uint reg_offset = regs_address[i];
                        foreach (IPage page in Pages)
                        {
                            // An offset found in several pages is written into each of them.
                            // Offsets with no register are skipped.
                            if (page.Registers.ContainsKey(reg_offset))
                            {
                                int length = 1;
                                IRegisterMemory regg = page.Registers[reg_offset];
                                // Most registers take 2 bytes. A TRegister_Mega takes Length * 2
                                // bytes, running on into the following registers' slots.
                                if (regg is TRegister_Mega)
                                    length = (regg as TRegister_Mega).Length;
                                byte[] buf = new byte[length * 2];
                                for (uint uj = 0; uj < length; uj++)
                                {
                                    // If a multi-register value runs past the end of the buffer,
                                    // the index error is caught below and reported, and registers
                                    // already set keep their new values.
                                    buf[uj*2] = regs_buffer[(uj + i) * 2];
                                    buf[uj*2+1] = regs_buffer[(uj + i) * 2 + 1];
                                }
                                regg.SetValue(buf);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure while copying is only reported, and the answer still returns true.
                    MakeException(e.Message);
                }
                #endregion
                // Reaching here means the answer was applied, even if the copy step reported an
                // error.
                return true;
            }
        }
    }
}
