/*
 * Drives one Modbus RTU device that has an analog input, an analog output and a discrete output,
 * modelled as nine register pages built in the constructor. Each page's position in the pages list
 * comes from the order of the Add calls, and every handler reaches pages by that index. Page
 * NeedRead and NeedWrite events become request frames, queued with AddPackToList and sent by
 * StartSend. Replies reach AnalyzeAnswerRTU through onAnswer, which copies the data into every
 * page holding the address. Value-changed handlers keep visibility, highlighting, default ranges
 * and output scaling in step; a background thread polls live values, and Read and SaveAs move
 * register sets to and from XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.View.CS;
using Button = System.Windows.Controls.Button;
using Label = System.Windows.Controls.Label;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Text;
using System.Windows.Controls;
using System.Linq;

namespace BelriZa.Core.Model.Devices {
    /// <summary>
    /// Device model built on CS. Almost every member reaches registers as
    /// Pages[index].Registers[address] and then casts with as. Reordering the pages, or changing a
    /// register's kind, therefore turns those lookups into null results or wrong-page accesses.
    /// </summary>
    public class CS2 : CS, IDevice {
        /// <summary>
        /// Fixed false for this device. The class itself never reads it; it exists to satisfy
        /// IDevice.
        /// </summary>
        public bool IsNeedLockCalibr => false;
        /// <summary>
        /// Declared with new, so it hides the base event of the same name. Only handlers attached
        /// through a CS2-typed reference receive the "sent =&gt; received" text that
        /// AnalyzeAnswerRTU raises.
        /// </summary>
        public new event SenderStringDelegate onPackRecived;
        /// <summary>
        /// Raised by the IsTaskCircler setter after the polling thread has been started or aborted.
        /// It fires only when the value really changed.
        /// </summary>
        public override event SenderDelegate IsTaskCirclerModed;
        /// <summary>
        /// Raised after a reply confirms a write whose register list included 0x4000. It carries
        /// the Modbus address held locally in the 0x4006 child, which is the address the device was
        /// just given.
        /// </summary>
        public event SenderByteDelegate OnNeedChangeAddres;
        /// <summary>
        /// Polling thread. TaskCirclerModed creates a fresh Thread every time polling is switched
        /// on, because a .NET Thread that has finished cannot be started again.
        /// </summary>
        private Thread threadTaskCircler;
        private bool isTaskCircler;
        /// <summary>
        /// Turning polling on starts TaskProcessing on a background thread, and turning it off
        /// aborts that thread. TaskProcessing also loops on this property, so the loop ends at its
        /// next check once the field is false.
        /// </summary>
        public override bool IsTaskCircler {
            get {
                return isTaskCircler;
            }
            set {
                // Assigning the current value again returns here. No second thread starts and
                // IsTaskCirclerModed is not raised twice.
                if (isTaskCircler == value)
                    return;
                isTaskCircler = value;
                // The field must be set before TaskCirclerModed runs. TaskProcessing's loop
                // condition reads IsTaskCircler, and a thread started while it was still false
                // would exit at once.
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }

        /// <summary>
        /// Starts or stops the polling thread for the new mode. Stopping uses Thread.Abort, which
        /// raises a ThreadAbortException inside TaskProcessing; a poll in progress ends in its
        /// catch block.
        /// </summary>
        void TaskCirclerModed(bool circler) {
            if (!circler) {
                // Only a live thread is aborted. When polling was never started, the field is null
                // and nothing happens.
                if (threadTaskCircler != null)
                    if (threadTaskCircler.IsAlive)
                        threadTaskCircler.Abort();
            }
            else {
                try {
                    // When the previous poller is still alive, switching on again keeps that
                    // thread instead of starting a second one.
                    if (threadTaskCircler != null && threadTaskCircler.IsAlive)
                        return;
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // Background thread, so a poller that is still running does not keep the
                    // process alive when the application exits.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                } catch {
                    // Any failure while creating or starting the thread stops the driver through
                    // the base Stop, with true as its argument.
                    Stop(true);
                }
            }
        }

        /// <summary>
        /// Returns the live list itself, not a copy. Callers see the same page order that the
        /// index-based handlers depend on.
        /// </summary>
        public override List<IPage> Pages {
            get {
                return pages;
            }
        }
        /// <summary>
        /// Page the poller refreshes on each idle round, in addition to its fixed live reads. The
        /// constructor sets it to the identification page.
        /// </summary>
        public IPage CurrentPage {
            get {
                return currentPage;
            }
            set {
                currentPage = value;
            }
        }

        /// <summary>
        /// Index order after construction: 0 identification (function 0x11), 1 interface, 2 analog
        /// input, 3 analog output, 4 discrete output, 5 live inputs/outputs, 6 input calibration, 7
        /// output calibration, 8 factory identification. The handlers, Dispose, ReadAll,
        /// AnalyzeAnswerRTU and the view construction all use these numbers directly.
        /// </summary>
        List<IPage> pages = new List<IPage>();


        /// <summary>
        /// Body of the polling thread. Each round waits Settings_Interval through Thread.Sleep.
        /// Only when the send queue is empty does it queue the identification read, the fixed live
        /// reads and a read of the current page. Any exception, including the abort from
        /// TaskCirclerModed, ends the loop without a report.
        /// </summary>
        void TaskProcessing() {
            try {
                while (IsTaskCircler) {
                    Thread.Sleep(Settings_Interval);
                    // Rounds are skipped while earlier requests are still queued. On a slow link,
                    // poll requests therefore do not pile up behind one another.
                    if (QueueCount == 0) {
                        // Page_NeedRead_Identify ignores the 6 and 1 and always sends the bare
                        // function 0x11 request.
                        Page_NeedRead_Identify(pages[0].RFunc, 6, 1);
                        // These calls go straight to Page_NeedRead rather than through each page's
                        // NeedRead event, so analoginput_needread, analogoutput_needread and
                        // readScalling do not fire for polled values. Each count is taken from the
                        // register's own Length, so a two-word Float32 such as 0x1000 is read as
                        // two registers.
                        Page_NeedRead(pages[2].RFunc, 0x1000, pages[2].Registers[0x1000].Length);
                        Page_NeedRead(pages[3].RFunc, 0x1002, pages[3].Registers[0x1002].Length);
                        // 0x1010 is on the same page as 0x1002 but is not adjacent to it, so it
                        // gets its own request. The discrete output value 0x1004 is read from page
                        // 4.
                        Page_NeedRead(pages[3].RFunc, 0x1010, pages[3].Registers[0x1010].Length);
                        Page_NeedRead(pages[4].RFunc, 0x1004, pages[4].Registers[0x1004].Length);
                        // Unlike the direct calls above, this read goes through the page object.
                        // Whatever handlers that page has wired to its own reads can add extra
                        // requests here.
                        if (CurrentPage != null)
                            CurrentPage.Read();
                    }
                }
            } catch {
            }
        }
        /// <summary>
        /// Backing field for CurrentPage. It is null until the constructor's last step.
        /// </summary>
        IPage currentPage = null;
        /// <summary>
        /// Gate checked by CalcDefoultInputDiapazone and CalcDefoultOutputDiapoze. It starts true
        /// and this class does not change it, so the default-range handlers stay active.
        /// </summary>
        bool IsCalcScalling = true;

        /// <summary>
        /// Footer and header views, built once in the constructor and exposed by vFooter and
        /// vHeader. Both hold references to this instance's register objects.
        /// </summary>
        UserControl vfooter = null;
        UserControl vheader = null;
        /// <summary>
        /// Builds every page and register, wires page events and value-changed handlers, then
        /// creates the views. The order matters: the five user pages are added first so the factory
        /// pages land at indexes 5 to 8, and the index-based subscriptions near the end only work
        /// after all nine pages are in the list.
        /// </summary>
        public CS2(byte _addres)
            : base(_addres) {
            // Every decoded request/reply pair arrives through onAnswer; Dispose removes this link
            // again.
            onAnswer += AnalyzeAnswerRTU;
            // Live-value page, read with Modbus function 0x03 and written with 0x10. It is added
            // to the list late and ends up at index 5.
            IPage c_pge_4096 = new TPage(this, 0x03, 0x10, false, true, "{F}: входы/выходы");
            c_pge_4096.NeedRead += Page_NeedRead;
            c_pge_4096.NeedWrite += Page_NeedWrite_factory;
            // Float32 and UInt32 values are TRegister_Mega and span two 16-bit words, so the next
            // address after one skips by two (0x1000 then 0x1002). Single-word TRegister_Simply
            // registers such as 0x100E and 0x100F are consecutive.
            c_pge_4096.Registers.Add(0x1000, new TRegister_Mega(c_pge_4096, 0x1000, true, "Значение аналогово входа", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_4096.Registers.Add(0x1002, new TRegister_Mega(c_pge_4096, 0x1002, false, "Значение аналогово выхода", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // The combo box offers only 0 and 1. The same address also exists on the
            // discrete-output page, and a reply updates both objects.
            c_pge_4096.Registers.Add(0x1004, new TRegister_Simply(c_pge_4096, 0x1004, false, "Значение дискретного выхода", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (ushort)0)).AddComboBoxValue(new ComboBoxValue("True", (ushort)1)) as TRegister_Simply);
            c_pge_4096.Registers.Add(0x1006, new TRegister_Mega(c_pge_4096, 0x1006, true, "Статус", ERegValueType.UInt32, 0u, ERegVisionType.Hex));
            c_pge_4096.Registers.Add(0x1008, new TRegister_Mega(c_pge_4096, 0x1008, true, "AIN - физическая величина 1", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_4096.Registers.Add(0x100A, new TRegister_Mega(c_pge_4096, 0x100A, true, "AIN - физическая величина 2", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_4096.Registers.Add(0x100C, new TRegister_Mega(c_pge_4096, 0x100C, true, "AIN - физическая величина 3", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // Raw converter counts are single UInt16 words, which is why 0x100E, 0x100F and later
            // 0x1012 sit directly after each other.
            c_pge_4096.Registers.Add(0x100E, new TRegister_Simply(c_pge_4096, 0x100E, true, "AIN - АЦП 1", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_4096.Registers.Add(0x100F, new TRegister_Simply(c_pge_4096, 0x100F, true, "AIN - АЦП 2", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_4096.Registers.Add(0x1010, new TRegister_Mega(c_pge_4096, 0x1010, true, "AOUT - физическая величина", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_4096.Registers.Add(0x1012, new TRegister_Simply(c_pge_4096, 0x1012, true, "AOUT - ЦАП", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_4096.Registers.Add(0x1013, new TRegister_Mega(c_pge_4096, 0x1013, true, "AIN - количество срывов измерения", ERegValueType.UInt32, 0u, ERegVisionType.Numeric));
            c_pge_4096.Registers.Add(0x1015, new TRegister_Mega(c_pge_4096, 0x1015, true, "AIN - значение до коррекции", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // Analog-input calibration page, index 6. Its writes go through
            // Page_NeedWrite_factory, so every data write is preceded by that handler's fixed
            // single-register write to 0x7000.
            IPage c_pge_A000 = new TPage(this, 0x03, 0x10, false, true, "{F}: аналоговый вход");
            c_pge_A000.NeedRead += Page_NeedRead;
            c_pge_A000.NeedWrite += Page_NeedWrite_factory;
            // 0xA000 is one word split into two children. The first selects the input kind (0
            // current, 1 voltage 10 V, 2 voltage 1 V, 3 resistance, 4 thermocouple) and triggers
            // CalcInputDiapasones; the second selects the cold-junction sensor.
            TRegister_Parent c_tpar_A000 = new TRegister_Parent(c_pge_A000, 0xA000);
            c_pge_A000.Registers.Add(0xA000, c_tpar_A000
                .AddChild(new TRegister_Child(c_pge_A000, c_tpar_A000, 0x00, 0x08, false, "Тип аналогового входа", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 10В", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 1В", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара", (byte)4)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_A000, c_tpar_A000, 0x08, 0x08, false, "Тип термосопротивления для измерения холодного спая", ERegValueType.UInt8, (byte)0x02, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Настраивает пользователь", (byte)0xFF))
                .AddComboBoxValue(new ComboBoxValue("Pt1000 (385)", (byte)0x02))
                .AddComboBoxValue(new ComboBoxValue("1000П (391)", (byte)0x07))
                .AddComboBoxValue(new ComboBoxValue("Ni1000 (500)", (byte)27)) as TRegister_Child)
            );
            // From here, each input range has a Float32 coefficient/offset pair at consecutive
            // even addresses. ChangeHightlightAnalogInput picks out the pair for the selected kind
            // and range. The constructor values are only defaults until the device is read or a
            // file is loaded.
            c_pge_A000.Registers.Add(0xA002, new TRegister_Mega(c_pge_A000, 0xA002, false, "Ток 20мА - Коэффициент", ERegValueType.Float32, 0.0008817703f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA004, new TRegister_Mega(c_pge_A000, 0xA004, false, "Ток 20мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA006, new TRegister_Mega(c_pge_A000, 0xA006, false, "Ток 5мА - Коэффициент", ERegValueType.Float32, 0.0002204426f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA008, new TRegister_Mega(c_pge_A000, 0xA008, false, "Ток 5мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA00A, new TRegister_Mega(c_pge_A000, 0xA00A, false, "Напряжение 10В - Коэффициент", ERegValueType.Float32, 0.0003669402f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA00C, new TRegister_Mega(c_pge_A000, 0xA00C, false, "Напряжение 10В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA00E, new TRegister_Mega(c_pge_A000, 0xA00E, false, "Напряжение 5В - Коэффициент", ERegValueType.Float32, 0.0001834701f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA010, new TRegister_Mega(c_pge_A000, 0xA010, false, "Напряжение 5В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA012, new TRegister_Mega(c_pge_A000, 0xA012, false, "Напряжение 1В - Коэффициент", ERegValueType.Float32, 0.00004400034f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA014, new TRegister_Mega(c_pge_A000, 0xA014, false, "Напряжение 1В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA016, new TRegister_Mega(c_pge_A000, 0xA016, false, "Напряжение 100мВ - Коэффициент", ERegValueType.Float32, 0.000005500042f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA018, new TRegister_Mega(c_pge_A000, 0xA018, false, "Напряжение 100мВ - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA01A, new TRegister_Mega(c_pge_A000, 0xA01A, false, "Сопротивление(4-проводное) 4000Ом - Коэффициент", ERegValueType.Float32, 0.08085409f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA01C, new TRegister_Mega(c_pge_A000, 0xA01C, false, "Сопротивление(4-проводное) 4000Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA01E, new TRegister_Mega(c_pge_A000, 0xA01E, false, "Сопротивление(4-проводное) 400Ом - Коэффициент", ERegValueType.Float32, 0.01010676f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA020, new TRegister_Mega(c_pge_A000, 0xA020, false, "Сопротивление(4-проводное) 400Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA022, new TRegister_Mega(c_pge_A000, 0xA022, false, "Сопротивление(3-проводное) 4000Ом - Коэффициент", ERegValueType.Float32, 0.08085409f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA024, new TRegister_Mega(c_pge_A000, 0xA024, false, "Сопротивление(3-проводное) 4000Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA026, new TRegister_Mega(c_pge_A000, 0xA026, false, "Сопротивление(3-проводное) 400Ом - Коэффициент", ERegValueType.Float32, 0.01010676f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA028, new TRegister_Mega(c_pge_A000, 0xA028, false, "Сопротивление(3-проводное) 400Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA02A, new TRegister_Mega(c_pge_A000, 0xA02A, false, "Термосопротивление холодного спая - Коэффициент", ERegValueType.Float32, 0.06561379f, ERegVisionType.Float));
            c_pge_A000.Registers.Add(0xA02C, new TRegister_Mega(c_pge_A000, 0xA02C, false, "Термосопротивление холодного спая - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // The two resistance nonlinearity compensations. ChangeHightlightAnalogInput clears
            // them together with the 4-wire 4000 Ω pair when resistance with range option 0 is
            // chosen.
            c_pge_A000.Registers.Add(0xA02E, new TRegister_Mega(c_pge_A000, 0xA02E, false, "Компенсация нелинейности измерения сопративления - 0-4000 Ом", ERegValueType.Float32, 400000f, ERegVisionType.Float) { ToolTip = "Значение паразиного сопративления" });
            c_pge_A000.Registers.Add(0xA030, new TRegister_Mega(c_pge_A000, 0xA030, false, "Компенсация нелинейности измерения сопративления - 0-400 Ом", ERegValueType.Float32, 8100000f, ERegVisionType.Float) { ToolTip = "Значение паразиного сопративления" });
            // Analog-output calibration page, index 7. The first child of 0xB200 (0 current, 1
            // voltage) triggers ChangeHightlightAnalogOutput and is read by
            // CalcDefoultOutputDiapoze.
            IPage c_pge_B200 = new TPage(this, 0x03, 0x10, false, true, "{F}: аналоговый выход");
            c_pge_B200.NeedRead += Page_NeedRead;
            c_pge_B200.NeedWrite += Page_NeedWrite_factory;
            TRegister_Parent c_tpar_B200 = new TRegister_Parent(c_pge_B200, 0xB200);
            c_pge_B200.Registers.Add(0xB200, c_tpar_B200
                .AddChild(new TRegister_Child(c_pge_B200, c_tpar_B200, 0x00, 0x08, false, "Тип аналогового выхода", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Напряжение", (byte)1)) as TRegister_Child)
            );
            // DAC gain/offset pairs are plain UInt16 words from 0xB202 to 0xB209, followed by
            // Float32 pairs from 0xB20A. For each output range, ChangeHightlightAnalogOutput
            // clears one UInt16 pair and one Float32 pair.
            c_pge_B200.Registers.Add(0xB202, new TRegister_Simply(c_pge_B200, 0xB202, false, "ЦАП - Ток 20мА - Усиление", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB203, new TRegister_Simply(c_pge_B200, 0xB203, false, "ЦАП - Ток 20мА - Смещение", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB204, new TRegister_Simply(c_pge_B200, 0xB204, false, "ЦАП - Ток 5мА - Усиление", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB205, new TRegister_Simply(c_pge_B200, 0xB205, false, "ЦАП - Ток 5мА - Смещение", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB206, new TRegister_Simply(c_pge_B200, 0xB206, false, "ЦАП - Напряжение 5В - Усиление", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB207, new TRegister_Simply(c_pge_B200, 0xB207, false, "ЦАП - Напряжение 5В - Смещение", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB208, new TRegister_Simply(c_pge_B200, 0xB208, false, "ЦАП - Напряжение 10В - Усиление", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB209, new TRegister_Simply(c_pge_B200, 0xB209, false, "ЦАП - Напряжение 10В- Смещение", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            c_pge_B200.Registers.Add(0xB20A, new TRegister_Mega(c_pge_B200, 0xB20A, false, "Внутренняя - Ток 20мА - Коэффициент", ERegValueType.Float32, 2730.625f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB20C, new TRegister_Mega(c_pge_B200, 0xB20C, false, "Внутренняя - Ток 20мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB20E, new TRegister_Mega(c_pge_B200, 0xB20E, false, "Внутренняя - Ток 5мА - Коэффициент", ERegValueType.Float32, 3276.75f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB210, new TRegister_Mega(c_pge_B200, 0xB210, false, "Внутренняя - Ток 5мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB212, new TRegister_Mega(c_pge_B200, 0xB212, false, "Внутренняя - Напряжение 5В - Коэффициент", ERegValueType.Float32, 11915.45f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB214, new TRegister_Mega(c_pge_B200, 0xB214, false, "Внутренняя - Напряжение 5В - Смещение", ERegValueType.Float32, 0.00390625f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB216, new TRegister_Mega(c_pge_B200, 0xB216, false, "Внутренняя - Напряжение 10В - Коэффициент", ERegValueType.Float32, 5957.727f, ERegVisionType.Float));
            c_pge_B200.Registers.Add(0xB218, new TRegister_Mega(c_pge_B200, 0xB218, false, "Внутренняя - Напряжение 10В- Смещение", ERegValueType.Float32, 0.00390625f, ERegVisionType.Float));
            // Factory identification page, index 8. It is written through Page_NeedWrite_factory;
            // its defaults fill in a new unit's identity before anything is read.
            IPage c_pge_7F00 = new TPage(this, 0x03, 0x10, false, true, "{F}: идентификация");
            c_pge_7F00.NeedRead += Page_NeedRead;
            c_pge_7F00.NeedWrite += Page_NeedWrite_factory;
            // Default manufacturer and type codes match the ones on the identification page, so
            // both pages start with the same values.
            c_pge_7F00.Registers.Add(0x7F00, new TRegister_Simply(c_pge_7F00, 0x7F00, false, "Производитель", ERegValueType.UInt16, (ushort)0x003D, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Pelravio", (ushort)0x003D)) as TRegister_Simply);
            c_pge_7F00.Registers.Add(0x7F01, new TRegister_Simply(c_pge_7F00, 0x7F01, false, "Тип", ERegValueType.UInt16, (ushort)0x000A, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("CS-A", (ushort)0x000A)).AddComboBoxValue(new ComboBoxValue("CS-AEx", (ushort)0x000B)) as TRegister_Simply);
            // Packs the current PC date into one word: day in bits 0-4, month in bits 5-8, years
            // since 2000 in bits 9-15, i.e. day + 32·month + 512·(year − 2000). The word becomes
            // the default of both manufacturing-date registers, 0x7F0A here and 0x0A on the
            // identification page.
            ushort date = 0;
            date |= Convert.ToByte(DateTime.Now.Day);
            date |= (ushort)(Convert.ToByte(DateTime.Now.Month) << 5);
            // After the shift by 9, the year offset has seven bits. Offsets up to 127 fit in the
            // 16-bit word.
            date |= (ushort)(Convert.ToByte(Convert.ToInt16(DateTime.Now.Year) - 2000) << 9);
            // Default factory number built as decimal text: two-digit month, two-digit year
            // offset, then four zeros, so it equals month·1000000 + offset·10000. Convert.ToUInt32
            // drops a leading zero of a single-digit month; FactoryNumber pads the number back to
            // eight digits when shown.
            uint fnumber = Convert.ToUInt32(DateTime.Now.Month.ToString("00") + (DateTime.Now.Year - 2000).ToString("00") + "0000");
            // Two-word UInt32 at 0x7F08, so the next key is 0x7F0A. FactoryNumber formats this
            // register.
            c_pge_7F00.Registers.Add(0x7F08, new TRegister_Mega(c_pge_7F00, 0x7F08, false, "Заводской номер", ERegValueType.UInt32, fnumber, ERegVisionType.FNumberUInt32));
            c_pge_7F00.Registers.Add(0x7F0A, new TRegister_Simply(c_pge_7F00, 0x7F0A, false, "Дата изготовления", ERegValueType.UInt16, (ushort)date, ERegVisionType.Date));
            c_pge_7F00.Registers.Add(0x7F0B, new TRegister_Simply(c_pge_7F00, 0x7F0B, false, "Версия метрологически значимой части программы", ERegValueType.UInt16, (ushort)0x010E, ERegVisionType.Version));
            c_pge_7F00.Registers.Add(0x7F0C, new TRegister_Simply(c_pge_7F00, 0x7F0C, false, "Контрольная сумма метрологически значимой части программы", ERegValueType.UInt16, (ushort)0x7F6A, ERegVisionType.Hex));
            // Identification page read with Modbus function 0x11 (report server ID). Its write
            // code is 0x00 and it gets no NeedWrite handler, so this driver only reads it. It is
            // the first page added and sits at index 0.
            IPage c_pge_x11 = new TPage(this, 0x11, 0x00, true, false, "Идентификатор", false);
            c_pge_x11.NeedRead += Page_NeedRead_Identify;
            // Index 0. TaskProcessing and the constructor's last step address it as pages[0].
            pages.Add(c_pge_x11);
            // Keys run from 0x00 to 0x0D because a 0x11 request names no addresses.
            // AnalyzeAnswerRTU lays the reply data over exactly these fourteen keys, in order.
            c_pge_x11.Registers.Add(0x00, new TRegister_Simply(c_pge_x11, 0x00, true, "Производитель", ERegValueType.UInt16, (ushort)0x003D, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Pelravio", (ushort)0x003D)) as TRegister_Simply);
            c_pge_x11.Registers.Add(0x01, new TRegister_Simply(c_pge_x11, 0x01, true, "Тип", ERegValueType.UInt16, (ushort)0x000A, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("CS-A", (ushort)0x000A)).AddComboBoxValue(new ComboBoxValue("CS-AEx", (ushort)0x000B)) as TRegister_Simply);
            c_pge_x11.Registers.Add(0x02, new TRegister_Simply(c_pge_x11, 0x02, true, "Версия платы", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Version));
            c_pge_x11.Registers.Add(0x03, new TRegister_Simply(c_pge_x11, 0x03, true, "Версия загрузчика", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Version));
            // Firmware version is a two-word value at 0x04, hence the next key is 0x06. SaveAs
            // writes it as eight hex digits.
            c_pge_x11.Registers.Add(0x04, new TRegister_Mega(c_pge_x11, 0x04, true, "Версия прошивки", ERegValueType.UInt32, (uint)0x00000000, ERegVisionType.Version));
            // Status word 0x06 has one-bit children at bits 0-6, 8-10 and 15. Each child is hidden
            // from the list and flagged as alarming, and the whole register is handed to the
            // footer view.
            TRegister_Parent reg_stat = new TRegister_Parent(c_pge_x11, 0x06);
            c_pge_x11.Registers.Add(0x06, reg_stat
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x00, 1, true, "Устройство функионирует неправильно", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x01, 1, true, "Аналоговый вход функционирует неправильно", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x02, 1, true, "Значение аналогового входа за пределами заводского диапазона ", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x03, 1, true, "Значение аналогового входа за пределами пользовательского диапазона", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x04, 1, true, "Аналоговый выход функционирует неправильно ", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x05, 1, true, "Значение аналогового выхода за пределами заводского диапазона", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x06, 1, true, "Значение аналогового выхода за пределами пользовательского диапазона", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x08, 1, true, "Сетевой таймаут", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x09, 1, true, "Обрыв термопары", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x0A, 1, true, "Обрыв датчика холодного спая", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true })
                .AddChild(new TRegister_Child(c_pge_x11, reg_stat, 0x0F, 1, true, "Устройства в режиме загрузки ПО", ERegValueType.Bool, (byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true }));
            // Model word 0x07 has two children: the input type covers 10 bits from bit 0, and the
            // output type 3 bits from bit 10. Each combo value is the raw field value as the
            // device reports it.
            TRegister_Parent reg_model = new TRegister_Parent(c_pge_x11, 0x07);
            c_pge_x11.Registers.Add(0x07, reg_model
                .AddChild(new TRegister_Child(c_pge_x11, reg_model, 0x00, 10, true, "Тип входа", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток 4-20мА", (ushort)0x0000))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-20мА", (ushort)0x0040))
                .AddComboBoxValue(new ComboBoxValue("Ток -20-20мА", (ushort)0x0080))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-5мА", (ushort)0x0008))
                .AddComboBoxValue(new ComboBoxValue("Ток -5-5мА", (ushort)0x0048))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-10В", (ushort)0x0001))
                .AddComboBoxValue(new ComboBoxValue("Напряжение -0-10В", (ushort)0x0041))
                .AddComboBoxValue(new ComboBoxValue("Напряжение -5-5В", (ushort)0x0009))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-5В", (ushort)0x0049))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-1В", (ushort)0x0002))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-100мВ", (ushort)0x000A))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(4-проводное) 0-4000Ом", (ushort)0x0003))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt1000(385)", (ushort)0x0043))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 1000П(391)", (ushort)0x0083))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Ni1000(500)", (ushort)0x00C3))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(4-проводное) 0-400Ом", (ushort)0x000B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt50(385)", (ushort)0x004B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt100(385)", (ushort)0x008B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50П(391)", (ushort)0x00CB))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100П(391)", (ushort)0x010B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 46П(391)", (ushort)0x014B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50М(426)", (ushort)0x018B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100М(426)", (ushort)0x01CB))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 53М(426)", (ushort)0x020B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50М(428)", (ushort)0x024B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100М(428)", (ushort)0x028B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100H(617)", (ushort)0x02CB))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(3-проводное) 0-4000Ом", (ushort)0x0013))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3-проводное) Pt1000(385)", (ushort)0x0053))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3-проводное) 1000П(391)", (ushort)0x0093))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Ni1000(500)", (ushort)0x00D3))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(3 - проводное) 0 - 400Ом", (ushort)0x001B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Pt50(385)", (ushort)0x005B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Pt100(385)", (ushort)0x009B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50П(391)", (ushort)0x00DB))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100П(391)", (ushort)0x011B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 46П(391)", (ushort)0x015B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50М(426)", (ushort)0x019B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100М(426)", (ushort)0x01DB))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 53М(426)", (ushort)0x021B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50М(428)", (ushort)0x025B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100М(428)", (ushort)0x029B))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100H(617)", (ushort)0x02DB))
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (ushort)0x0004))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (ushort)0x0044))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (ushort)0x0084))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (ushort)0x00C4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (ushort)0x0104))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (ushort)0x0144))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (ushort)0x0184))
                .AddComboBoxValue(new ComboBoxValue("Термопара A1", (ushort)0x01C4))
                .AddComboBoxValue(new ComboBoxValue("Термопара A2", (ushort)0x0204))
                .AddComboBoxValue(new ComboBoxValue("Термопара A3", (ushort)0x0244))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (ushort)0x0284)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x11, reg_model, 0x0A, 3, true, "Тип выхода", ERegValueType.UInt8, (ushort)0x0000, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток 4-20мА", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-20мА", (byte)0x02))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-5мА", (byte)0x04))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-5В", (byte)0x01))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-10В", (byte)0x03)) as TRegister_Child)
                );
            // Two-word factory number at 0x08, hence the next key 0x0A.
            c_pge_x11.Registers.Add(0x08, new TRegister_Mega(c_pge_x11, 0x08, true, "Заводской номер", ERegValueType.UInt32, 0u, ERegVisionType.FNumberUInt32));
            // Starts with the packed date from above until the first 0x11 reply replaces it.
            c_pge_x11.Registers.Add(0x0A, new TRegister_Simply(c_pge_x11, 0x0A, true, "Дата изготовления", ERegValueType.UInt16, (ushort)date, ERegVisionType.Date) as TRegister_Simply);
            c_pge_x11.Registers.Add(0x0B, new TRegister_Simply(c_pge_x11, 0x0B, true, "Версия метрологически значимой части программы", ERegValueType.UInt16, (ushort)0x00, ERegVisionType.Version));
            c_pge_x11.Registers.Add(0x0C, new TRegister_Simply(c_pge_x11, 0x0C, true, "Контрольная сумма метрологически значимой части программы", ERegValueType.UInt16, (ushort)0x00, ERegVisionType.Hex));
            c_pge_x11.Registers.Add(0x0D, new TRegister_Simply(c_pge_x11, 0x0D, true, "Версия реализации ModbusRTU/TCP протокола", ERegValueType.UInt16, (ushort)0x0000, ERegVisionType.Version));
            // Interface settings page, index 1, written through Page_NeedWrite_config. A confirmed
            // write that includes 0x4000 makes AnalyzeAnswerRTU raise OnNeedChangeAddres.
            IPage c_pge_x40 = new TPage(this, 0x03, 0x10, false, false, "Интерфейс");
            c_pge_x40.NeedRead += Page_NeedRead;
            c_pge_x40.NeedWrite += Page_NeedWrite_config;
            // Index 1. AnalyzeAnswerRTU and Dispose address it as pages[1].
            pages.Add(c_pge_x40);
            // Baud rate stored as a two-word UInt32. Only the listed rates are offered, and 115200
            // is the default.
            c_pge_x40.Registers.Add(0x4000, new TRegister_Mega(c_pge_x40, 0x4000, false, "Скорость", ERegValueType.UInt32, (uint)115200, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("1200", 1200u))
                .AddComboBoxValue(new ComboBoxValue("2400", 2400u))
                .AddComboBoxValue(new ComboBoxValue("4800", 4800u))
                .AddComboBoxValue(new ComboBoxValue("9600", 9600u))
                .AddComboBoxValue(new ComboBoxValue("19200", 19200u))
                .AddComboBoxValue(new ComboBoxValue("38400", 38400u))
                .AddComboBoxValue(new ComboBoxValue("57600", 57600u))
                .AddComboBoxValue(new ComboBoxValue("115200", 115200u))
                .AddComboBoxValue(new ComboBoxValue("230400", 230400u)) as TRegister_Mega);
            // 0x4002 has parity in its first child and stop bits in its second.
            TRegister_Parent reg_4002 = new TRegister_Parent(c_pge_x40, 0x4002);
            c_pge_x40.Registers.Add(0x4002, reg_4002
                .AddChild(new TRegister_Child(c_pge_x40, reg_4002, 0x00, 0x08, false, "Паритет", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("нет", (byte)0x0))
                    .AddComboBoxValue(new ComboBoxValue("нечёт.", (byte)0x2))
                    .AddComboBoxValue(new ComboBoxValue("чёт.", (byte)0x3)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x40, reg_4002, 0x08, 0x08, false, "Стоп бит", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("один", (byte)0x0))
                    .AddComboBoxValue(new ComboBoxValue("два", (byte)0x2)) as TRegister_Child)
                );
            TRegister_Parent reg_4003 = new TRegister_Parent(c_pge_x40, 0x4003);
            c_pge_x40.Registers.Add(0x4003, reg_4003
                .AddChild(new TRegister_Child(c_pge_x40, reg_4003, 0x00, 0x08, false, "Пауза 2.5 символа после отправки данных", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                );
            // Two-word network timeout in milliseconds, default 1000. The next key is therefore
            // 0x4006.
            c_pge_x40.Registers.Add(0x4004, new TRegister_Mega(c_pge_x40, 0x4004, false, "Сетевой таймаут, мс", ERegValueType.UInt32, (uint)1000, ERegVisionType.Numeric) { ToolTip = "При отсутствии запросов от ведущего указанного количества мс, устройство переходит в состояние Сетевого таймаута" });
            TRegister_Parent reg_4006 = new TRegister_Parent(c_pge_x40, 0x4006);
            // 0x4006 holds only the Modbus address child. AnalyzeAnswerRTU reads this child when
            // raising OnNeedChangeAddres, so the address passed on is the local value, not one
            // read back from the device.
            c_pge_x40.Registers.Add(0x4006, reg_4006.AddChild(new TRegister_Child(c_pge_x40, reg_4006, 0x00, 0x08, false, "Modbus адрес", ERegValueType.UInt8, (byte)1, ERegVisionType.Numeric)));
            // Analog-input page, index 2. Its reads get extra requests from analoginput_needread
            // and readScalling, and its writes from writeScalling.
            IPage c_pge_x41 = new TPage(this, 0x03, 0x10, false, false, "Аналоговый вход");
            // Subscribed before Page_NeedRead, so the extra one-register 0xA000 read is queued
            // ahead of the page's own read request.
            c_pge_x41.NeedRead += analoginput_needread;
            c_pge_x41.NeedRead += Page_NeedRead;
            c_pge_x41.NeedWrite += Page_NeedWrite_config;
            // Index 2. Handlers address it as pages[2] or Pages[2].
            pages.Add(c_pge_x41);
            // 0x1000 also exists on the live page 5. AnalyzeAnswerRTU updates every page holding
            // an address, so both objects get the same data.
            c_pge_x41.Registers.Add(0x1000, new TRegister_Mega(c_pge_x41, 0x1000, true, "Значение аналогово входа", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // The three current ranges set here last only until CalcInputDiapasones runs for the
            // selected input kind. The handlers read the word's low byte as the base range and its
            // high byte as the sub-variant.
            TRegister_Simply reg_4100 = new TRegister_Simply(c_pge_x41, 0x4100, false, "Диапазон токового входа", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox);
            c_pge_x41.Registers.Add(0x4100, reg_4100
                .AddComboBoxValue(new ComboBoxValue("4-20мА", (ushort)0x0000))
                .AddComboBoxValue(new ComboBoxValue("0-20мА", (ushort)0x0100))
                .AddComboBoxValue(new ComboBoxValue("-20-20мА", (ushort)0x0200)) as TRegister_Simply);
            // 0x4101 has the ADC rate code in its first child. The second child starts hidden with
            // no header; CalcInputDiapasones fills and shows it only for thermocouple inputs.
            TRegister_Parent reg_4101 = new TRegister_Parent(c_pge_x41, 0x4101, true);
            c_pge_x41.Registers.Add(0x4101, reg_4101
                .AddChild(new TRegister_Child(c_pge_x41, reg_4101, 0x00, 0x08, false, "Частота измерения АЦП",
                ERegValueType.UInt8, (byte)0x01, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("470 Гц", (byte)0x01))
                .AddComboBoxValue(new ComboBoxValue("242 Гц", (byte)0x02))
                .AddComboBoxValue(new ComboBoxValue("123 Гц", (byte)0x03))
                .AddComboBoxValue(new ComboBoxValue("62 Гц", (byte)0x04))
                .AddComboBoxValue(new ComboBoxValue("50 Гц", (byte)0x05))
                .AddComboBoxValue(new ComboBoxValue("39 Гц", (byte)0x06))
                .AddComboBoxValue(new ComboBoxValue("33.2 Гц", (byte)0x07))
                .AddComboBoxValue(new ComboBoxValue("19.6 Гц", (byte)0x08))
                .AddComboBoxValue(new ComboBoxValue("16.7 Гц", (byte)0x09))
                .AddComboBoxValue(new ComboBoxValue("16.7 Гц(фильтрация помехи 50Гц)", (byte)0x0A))
                .AddComboBoxValue(new ComboBoxValue("12.5 Гц", (byte)0x0B))
                .AddComboBoxValue(new ComboBoxValue("10 Гц", (byte)0x0C))
                .AddComboBoxValue(new ComboBoxValue("8.33 Гц", (byte)0x0D))
                .AddComboBoxValue(new ComboBoxValue("6.25 Гц", (byte)0x0E))
                .AddComboBoxValue(new ComboBoxValue("4.17 Гц", (byte)0x0F)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x41, reg_4101, 0x08, 0x08, false, "", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true })
                );
            // The input user range limits start with a null value. CalcOutputScaling casts all
            // four limits to float, so they need real values from a read, from the default-range
            // handlers or from a loaded file.
            c_pge_x41.Registers.Add(0x4102, new TRegister_Mega(c_pge_x41, 0x4102, false, "Пользовательский диапазон - минимум", ERegValueType.Float32, null, ERegVisionType.Float) { ToolTip = "* При выходе значения за предел пользовательского диапазона - будет сформирован соответствующий бит статуса ошибки\r\n" + "* Возможность задавать выходу значение ошибки при выходе входа за предел диапазона\r\n" + "* Участвует в расчтёте масштабируемых коэффициентов, при управлении выхода от входа" });
            c_pge_x41.Registers.Add(0x4104, new TRegister_Mega(c_pge_x41, 0x4104, false, "Пользовательский диапазон - максимум", ERegValueType.Float32, null, ERegVisionType.Float));
            // Filter, zero correction and span correction are Float32 pairs at 0x4106, 0x4108 and
            // 0x410A.
            c_pge_x41.Registers.Add(0x4106, new TRegister_Mega(c_pge_x41, 0x4106, false, "Коэффициент фильтрации", ERegValueType.Float32, 1.0f, ERegVisionType.Float, true) { ToolTip = "Чем меньше значение, тем сильнее фильтрация" });
            c_pge_x41.Registers.Add(0x4108, new TRegister_Mega(c_pge_x41, 0x4108, false, "Коррекция нуля", ERegValueType.Float32, 0.0f, ERegVisionType.Float, true));
            c_pge_x41.Registers.Add(0x410A, new TRegister_Mega(c_pge_x41, 0x410A, false, "Коррекция диапазона", ERegValueType.Float32, 1.0f, ERegVisionType.Float, true));
            // Builds the correction-formula tooltip and assigns it to 0x410A. The builder is only
            // used for this text.
            StringBuilder sb = new StringBuilder();
            sb.Append("T = Tимз + a + (Тизм * b), где:");
            sb.Append("\r\n\tТ - Итоговое значение,");
            sb.Append("\r\n\tТизм - Измеренное прибором значение,");
            sb.Append("\r\n\ta - Пользовательский коэффициент коррекции нуля (значение в диапазоне [-300;300]),");
            sb.Append("\r\n\tb - Пользовательский коэффициент коррекции диапазона (значение в диапазоне [-1;1]).");
            (c_pge_x41.Registers[0x410A] as TRegister_Mega).ToolTip = sb.ToString();
            // 0x1015 and 0x1008 mirror live-page registers. 0x1008 starts hidden, and
            // CalcInputDiapasones shows it only for thermocouple inputs.
            c_pge_x41.Registers.Add(0x1015, new TRegister_Mega(c_pge_x41, 0x1015, true, "Значение входа до коррекции", ERegValueType.Float32, 0f, ERegVisionType.Float, true));
            c_pge_x41.Registers.Add(0x1008, new TRegister_Mega(c_pge_x41, 0x1008, true, "Холодный спай", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            // A change of the range selector recomputes the calibration highlighting. A change of
            // the input kind on page 6 rebuilds this page's range list.
            reg_4100.OnValueChanged += ChangeHightlightAnalogInput;
            c_tpar_A000.Childs[0].OnValueChanged += CalcInputDiapasones;
            // Analog-output page, index 3. Its handler chain mirrors the analog-input page, with
            // analogoutput_needread running first.
            IPage c_pge_x42 = new TPage(this, 0x03, 0x10, false, false, "Аналоговый выход");
            // For requests starting at 0x1002, analogoutput_needread queues a read of 0xB200
            // before Page_NeedRead queues the page's own read.
            c_pge_x42.NeedRead += analogoutput_needread;
            c_pge_x42.NeedRead += Page_NeedRead;
            c_pge_x42.NeedWrite += Page_NeedWrite_config;
            // Index 3. Handlers address it as pages[3] or Pages[3].
            pages.Add(c_pge_x42);
            // CalcAnalogOutputControl sets IsReadOnly on this register from the control mode, so
            // it is writable only in manual mode.
            c_pge_x42.Registers.Add(0x1002, new TRegister_Mega(c_pge_x42, 0x1002, true, "Значение аналогово выхода", ERegValueType.Float32, 0f, ERegVisionType.Float, false, true));
            // Live value after scaling. The poller reads it separately because it is not adjacent
            // to 0x1002.
            c_pge_x42.Registers.Add(0x1010, new TRegister_Mega(c_pge_x42, 0x1010, true, "Значение на выходе", ERegValueType.Float32, 0f, ERegVisionType.Float) { ToolTip = "Значение после применения масштабирующих коэффициентов" });
            // 0x4200 has the control mode in its first child (0 off, 1 manual, 2 from input) and
            // the output range in its second. ChangeHightlightAnalogOutput rebuilds the range list
            // for the current output kind.
            TRegister_Parent reg_4200 = new TRegister_Parent(c_pge_x42, 0x4200);
            c_pge_x42.Registers.Add(0x4200, reg_4200
                .AddChild(new TRegister_Child(c_pge_x42, reg_4200, 0x00, 0x08, false, "Управление", ERegValueType.UInt8, (byte)0x02, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Отключён", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("Ручное управление", (byte)0x01))
                .AddComboBoxValue(new ComboBoxValue("Управление от входа", (byte)0x02)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x42, reg_4200, 0x08, 0x08, false, "Диапазон токового выхода", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("4-20мА", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("0-20мА", (byte)0x01))
                .AddComboBoxValue(new ComboBoxValue("0-5мА", (byte)0x02)) as TRegister_Child)
                );

            // Bit 0 of 0x4201 switches scaling on and, through ChangeScallingVisibility, shows
            // 0x4208/0x420A. Bit 1 is the safe-state flag, which CalcAnalogOutputControl shows
            // only in manual mode.
            TRegister_Parent reg_4201 = new TRegister_Parent(c_pge_x42, 0x4201, true);
            c_pge_x42.Registers.Add(0x4201, reg_4201
                .AddChild(new TRegister_Child(c_pge_x42, reg_4201, 0x00, 0x01, false, "Применять масштабирование", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x42, reg_4201, 0x01, 0x01, false, "Переход в безопасное состояние", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                );
            // Tooltips are set through child indexes, so they depend on the order in which the
            // children were added.
            reg_4201.Childs[1].ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение безопасного состояния";

            // Bits 1-3 of 0x4202 choose which input faults send the output to its error value.
            // CalcAnalogOutputControl shows them only when the output follows the input.
            TRegister_Parent reg_4202 = new TRegister_Parent(c_pge_x42, 0x4202, true);
            c_pge_x42.Registers.Add(0x4202, reg_4202
                .AddChild(new TRegister_Child(c_pge_x42, reg_4202, 0x01, 0x01, false, "Переход к значению ошибки - вход недействителен", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x42, reg_4202, 0x02, 0x01, false, "Переход к значению ошибки - вход вне заводского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x42, reg_4202, 0x03, 0x01, false, "Переход к значению ошибки - вход вне пользовательского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                );
            // Index 0 here is the bit-1 child, because 0x4202 has no child for bit 0.
            reg_4202.Childs[0].ToolTip = "Если значение входа недействительно, то на выход устанавливается значение ошибки";
            reg_4202.Childs[1].ToolTip = "Если значение входа за пределами заводского диапазона, то на выход устанавливается значение ошибки";
            reg_4202.Childs[2].ToolTip = "Если значение входа за пределами пользовательского диапазона, то на выход устанавливается значение ошибки";

            // The safe value and the error value both start hidden. CalcAnalogOutputControl shows
            // at most one of them, depending on the mode.
            c_pge_x42.Registers.Add(0x4204, new TRegister_Mega(c_pge_x42, 0x4204, false, "Значение безопасного состояния", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            c_pge_x42.Registers.Add(0x4206, new TRegister_Mega(c_pge_x42, 0x4206, false, "Значение ошибки", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            // The scaling coefficient and offset are computed locally by CalcOutputScaling, sent
            // by writeScalling and read back by readScalling. Both start hidden.
            c_pge_x42.Registers.Add(0x4208, new TRegister_Mega(c_pge_x42, 0x4208, true, "Масштабирование - коэффициент", ERegValueType.Float32, 1f, ERegVisionType.Float, true) { IsHidden = true });
            c_pge_x42.Registers.Add(0x420A, new TRegister_Mega(c_pge_x42, 0x420A, true, "Масштабирование - смещение", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            // Output user range. Together with the input user range it defines the linear map in
            // CalcOutputScaling. CalcDefoultOutputDiapoze fills it when the output range changes.
            c_pge_x42.Registers.Add(0x420C, new TRegister_Mega(c_pge_x42, 0x420C, false, "Пользовательский диапазон - минимум", ERegValueType.Float32, null, ERegVisionType.Float));
            c_pge_x42.Registers.Add(0x420E, new TRegister_Mega(c_pge_x42, 0x420E, false, "Пользовательский диапазон - максимум", ERegValueType.Float32, null, ERegVisionType.Float));
            (reg_4200.Childs[0] as TRegister_Child).OnValueChanged += CalcAnalogOutputControl;
            (reg_4200.Childs[1] as TRegister_Child).OnValueChanged += ChangeHightlightAnalogOutput;
            // Both the range child of 0x4200 and the output-kind child of 0xB200 trigger this
            // handler. The handler tells the two apart by the sender's parent.
            c_tpar_B200.Childs[0].OnValueChanged += ChangeHightlightAnalogOutput;
            // Scaling visibility follows bit 0 of 0x4201 only.
            reg_4201.Childs[0].OnValueChanged += ChangeScallingVisibility;
            // Discrete-output page, index 4, written through Page_NeedWrite_config.
            IPage c_pge_x43 = new TPage(this, 0x03, 0x10, false, false, "Дискретный выход");
            c_pge_x43.NeedRead += Page_NeedRead;
            c_pge_x43.NeedWrite += Page_NeedWrite_config;
            // Index 4. Handlers address it as pages[4] or Pages[4].
            pages.Add(c_pge_x43);
            // CalcDiscreteOutputControl sets IsReadOnly on this register from the 0x4300 mode, so
            // it is writable only in manual mode.
            c_pge_x43.Registers.Add(0x1004, new TRegister_Simply(c_pge_x43, 0x1004, true, "Значение дискретного выхода", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox, false, true).AddComboBoxValue(new ComboBoxValue("False", (ushort)0)).AddComboBoxValue(new ComboBoxValue("True", (ushort)1)) as TRegister_Simply);
            // 0x4300 holds the mode in the low byte, inversion at bit 8, safe-state enable at bit
            // 9 and the safe value at bit 15.
            TRegister_Parent reg_4300 = new TRegister_Parent(c_pge_x43, 0x4300);
            c_pge_x43.Registers.Add(0x4300, reg_4300
                .AddChild(new TRegister_Child(c_pge_x43, reg_4300, 0x00, 0x08, false, "Управление", ERegValueType.UInt8, (byte)0x00, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Отключён", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("Ручное управление", (byte)0x01))
                .AddComboBoxValue(new ComboBoxValue("Управление от входа", (byte)0x02))
                .AddComboBoxValue(new ComboBoxValue("Управление от выхода", (byte)0x03))
                .AddComboBoxValue(new ComboBoxValue("Сигнализация ошибки", (byte)0x04)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4300, 0x08, 0x01, false, "Инверсия выхода", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4300, 0x09, 0x01, false, "Переход в безопасное состояние", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4300, 0x0F, 0x01, false, "Значение безопасного состояния", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                );

            (reg_4300.Childs[2] as TRegister_Child).ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение безопасного состояния";
            // 0x4301 has eight one-bit error triggers at bits 0-6 and 8, shown only in
            // error-signalling mode. The tooltips below are set by child indexes 0 to 7, in the
            // order the children are added.
            TRegister_Parent reg_4301 = new TRegister_Parent(c_pge_x43, 0x4301);
            c_pge_x43.Registers.Add(0x4301, reg_4301
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x00, 0x01, false, "Переход к значению ошибки - общая ошибка", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x01, 0x01, false, "Переход к значению ошибки - входа недействителен", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x02, 0x01, false, "Переход к значению ошибки - вход вне заводского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x03, 0x01, false, "Переход к значению ошибки - вход вне пользовательского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x04, 0x01, false, "Переход к значению ошибки - выход недействителен", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x05, 0x01, false, "Переход к значению ошибки - выход вне заводского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (byte)0x00))
                .AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x06, 0x01, false, "Переход к значению ошибки - выход вне пользовательского диапазона", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }.AddComboBoxValue(new ComboBoxValue("False", (byte)0x00)).AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                .AddChild(new TRegister_Child(c_pge_x43, reg_4301, 0x08, 0x01, false, "Переход к значению ошибки - сетевой таймаут", ERegValueType.Bool, (byte)0x00, ERegVisionType.ComboBox) { IsHidden = true }.AddComboBoxValue(new ComboBoxValue("False", (byte)0x00)).AddComboBoxValue(new ComboBoxValue("True", (byte)0x01)) as TRegister_Child)
                );
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[0].ToolTip = "Если устройство функционирует неправильно, то на выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[1].ToolTip = "Если значение входа недействительно, то на выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[2].ToolTip = "Если значение входа за пределами заводского диапазона, то на выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[3].ToolTip = "Если значение входа за пределами пользовательского диапазона, то на выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[4].ToolTip = "Если значение аналогового выхода недействительно, то на цифровой выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[5].ToolTip = "Если значение аналогового выхода за пределами заводского, то на цифровой выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[6].ToolTip = "Если значение аналогового выхода за пределами пользовательского, то на цифровой выход устанавливается значение ошибки";
            ((TRegister_Parent)c_pge_x43.Registers[0x4301]).Childs[7].ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение ошибки";

            // Switch-on and switch-off thresholds. They are shown only in modes 2 and 3, when the
            // output follows the analog input or the analog output.
            c_pge_x43.Registers.Add(0x4302, new TRegister_Mega(c_pge_x43, 0x4302, false, "Значение установки в 1", ERegValueType.Float32, 0f, ERegVisionType.Float) { IsHidden = true });
            c_pge_x43.Registers.Add(0x4304, new TRegister_Mega(c_pge_x43, 0x4304, false, "Значение сброса в 0", ERegValueType.Float32, 0f, ERegVisionType.Float) { IsHidden = true });
            (c_pge_x43.Registers[0x4302] as TRegister_Mega).ToolTip = "Значение аналоговых входа или выхода, при котором цифровой выход переходит в состояние логической 1";
            (c_pge_x43.Registers[0x4304] as TRegister_Mega).ToolTip = "Значение аналоговых входа или выхода, при котором цифровой выход переходит в состояние логического 0";
            (reg_4300.Childs[0] as TRegister_Child).OnValueChanged += CalcDiscreteOutputControl;
            // The factory pages go last, so the user pages keep indexes 0 to 4 and these become 5
            // to 8.
            pages.Add(c_pge_4096);
            pages.Add(c_pge_A000);
            pages.Add(c_pge_B200);
            pages.Add(c_pge_7F00);


            (pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged += CalcDefoultInputDiapazone;
            (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged += CalcDefoultOutputDiapoze;
            (pages[2].Registers[0x4102] as TRegister_Mega).OnValueChanged += CalcOutputScaling;
            (pages[2].Registers[0x4104] as TRegister_Mega).OnValueChanged += CalcOutputScaling;
            (pages[3].Registers[0x420C] as TRegister_Mega).OnValueChanged += CalcOutputScaling;
            (pages[3].Registers[0x420E] as TRegister_Mega).OnValueChanged += CalcOutputScaling;
            // Added after Page_NeedWrite_config and Page_NeedRead on these pages. Multicast
            // delegates run in subscription order, so the extra scaling frames queue behind the
            // page's own frames for the same event.
            pages[2].NeedWrite += writeScalling;
            pages[3].NeedWrite += writeScalling;
            pages[2].NeedRead += readScalling;
            pages[3].NeedRead += readScalling;
            // Hands the status register of the identification page to the footer view.
            vfooter = new VFoot(Pages[0].Registers[0x0006]);
            // The header view receives register objects from pages 2 to 7 by index. It can only be
            // built once every page is in the list.
            vheader = new VHead(this, Pages[2].Registers[0x1000] as IRegisterVision, Pages[5].Registers[0x1008] as IRegisterVision,
                                Pages[5].Registers[0x100A] as IRegisterVision, (Pages[6].Registers[0xA000] as TRegister_Parent).Childs[0] as IRegisterVision,
                                Pages[2].Registers[0x4100] as TRegister_Simply, Pages[3].Registers[0x1010] as IRegisterVision,
                                Pages[3].Registers[0x1002] as IRegisterVision, (Pages[7].Registers[0xB200] as TRegister_Parent).Childs[0] as IRegisterVision,
                                (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1] as IRegisterVision, (pages[4].Registers[0x1004] as IRegisterVision),
                                (Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0] as IRegisterVision);
            // Both stop paths run Driver_onStop, which turns read events back on and clears
            // highlighting.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;
            // In factory mode, CallOnValueChanged is called on each selector that has handlers.
            // The visibility, range-list and highlight handlers then match the default values
            // before anything is read.
            if (Settings.IsFactory) {
                (pages[2].Registers[0x4100] as TRegister_Simply).CallOnValueChanged();
                (pages[6].Registers[0xA000] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].CallOnValueChanged();
                (pages[7].Registers[0xB200] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].CallOnValueChanged();
            }
            // The poller begins by refreshing the identification page.
            CurrentPage = pages[0];
        }

        /// <summary>
        /// Removes the constructor's subscriptions page by page, reaching pages by the same indexes
        /// the constructor left them at. Once it finishes, replies are no longer decoded into this
        /// instance's registers.
        /// </summary>
        public void Dispose() {
            onStop -= Driver_onStop;
            onNeedStop -= Driver_onStop;

            (pages[2].Registers[0x4102] as TRegister_Mega).OnValueChanged -= CalcOutputScaling;
            (pages[2].Registers[0x4104] as TRegister_Mega).OnValueChanged -= CalcOutputScaling;
            (pages[3].Registers[0x420C] as TRegister_Mega).OnValueChanged -= CalcOutputScaling;
            (pages[3].Registers[0x420E] as TRegister_Mega).OnValueChanged -= CalcOutputScaling;
            pages[2].NeedWrite -= writeScalling;
            pages[3].NeedWrite -= writeScalling;
            pages[2].NeedRead -= readScalling;
            pages[3].NeedRead -= readScalling;
            (pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged -= CalcDefoultInputDiapazone;
            (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged -= CalcDefoultOutputDiapoze;

            (pages[4].Registers[0x4300] as TRegister_Parent).Childs[0].OnValueChanged -= CalcDiscreteOutputControl;
            // The discrete-output page loses its plain read and its config write.
            pages[4].NeedRead -= Page_NeedRead;
            pages[4].NeedWrite -= Page_NeedWrite_config;

            (pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].OnValueChanged -= CalcAnalogOutputControl;
            (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged -= ChangeHightlightAnalogOutput;
            (pages[7].Registers[0xB200] as TRegister_Parent).Childs[0].OnValueChanged -= ChangeHightlightAnalogOutput;
            (pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].OnValueChanged -= ChangeScallingVisibility;
            // The analog-output page loses its extra 0xB200 read before its plain read and its
            // config write.
            pages[3].NeedRead -= analogoutput_needread;
            pages[3].NeedRead -= Page_NeedRead;
            pages[3].NeedWrite -= Page_NeedWrite_config;

            (pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged -= ChangeHightlightAnalogInput;
            (pages[6].Registers[0xA000] as TRegister_Parent).Childs[0].OnValueChanged -= CalcInputDiapasones;
            // The analog-input page loses its extra 0xA000 read, its plain read and its config
            // write.
            pages[2].NeedRead -= analoginput_needread;
            pages[2].NeedRead -= Page_NeedRead;
            pages[2].NeedWrite -= Page_NeedWrite_config;

            pages[1].NeedRead -= Page_NeedRead;
            pages[1].NeedWrite -= Page_NeedWrite_config;

            // The identification page was wired to Page_NeedRead_Identify, not to Page_NeedRead.
            pages[0].NeedRead -= Page_NeedRead_Identify;

            // Pages 5 to 8 drop their plain reads and factory writes.
            pages[6].NeedRead -= Page_NeedRead;
            pages[7].NeedRead -= Page_NeedRead;
            pages[5].NeedRead -= Page_NeedRead;
            pages[8].NeedRead -= Page_NeedRead;

            pages[6].NeedWrite -= Page_NeedWrite_factory;
            pages[7].NeedWrite -= Page_NeedWrite_factory;
            pages[5].NeedWrite -= Page_NeedWrite_factory;
            pages[8].NeedWrite -= Page_NeedWrite_factory;

            onAnswer -= AnalyzeAnswerRTU;
        }

        /// <summary>
        /// Queues a one-register read of 0xA000, the input kind, on every read request of the
        /// analog-input page. It has no offset filter and does not call StartSend; Page_NeedRead
        /// runs next and starts sending.
        /// </summary>
        void analoginput_needread(byte function, ushort offset, ushort count_regs) {
            AddPackToList(GeneratePack(new byte[] { Addres, 0x03, 0xA0, 0x00, 0x00, 0x01 }));
        }

        /// <summary>
        /// Sets IsOpacity on the page-6 calibration registers so that only the pair matching the
        /// input kind (first child of 0xA000) and range option (low byte of 0x4100) is false.
        /// Example: kind 3 (resistance) with option 2 clears 0xA022/0xA024, the 3-wire 4000 Ω pair,
        /// and sets all the others true.
        /// </summary>
        void ChangeHightlightAnalogInput(object sender, object value) {
            IPage pg_identify = Pages[2];
            IPage pg_calibrations = Pages[6];
            TRegister_Simply reg_4100 = pg_identify.Registers[0x4100] as TRegister_Simply;
            TRegister_Parent reg_a000 = pg_calibrations.Registers[0xA000] as TRegister_Parent;
            // Only the low byte counts. For resistance it encodes wiring and span: 0 is 4-wire
            // 4000 Ω, 1 is 4-wire 400 Ω, 2 is 3-wire 4000 Ω, 3 is 3-wire 400 Ω. For current and
            // voltage it is the base range.
            byte option = (byte)(((ushort)reg_4100.Value) & 0xFF);
            switch (option) {
                // Option 0 is the only branch that also sets the cold-junction selector (second
                // child of 0xA000) and 0xA02E/0xA030. The other options leave those three
                // unchanged.
                case 0:
                    switch ((byte)(reg_a000.Childs[0].Value))
                    {
                    // Current with option 0 clears the 20 mA pair 0xA002/0xA004.
                    case 0://Ток
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = true;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = false;
                        break;

                    // 10 V voltage with option 0 clears 0xA00A/0xA00C.
                    case 1://напряжение 10В
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = true;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // 1 V voltage with option 0 clears 0xA012/0xA014.
                    case 2://напряжение 1В
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = true;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // Resistance with option 0 clears the 4-wire 4000 Ω pair 0xA01A/0xA01C and
                    // both nonlinearity compensations.
                    case 3://Сопротивление
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = true;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // A thermocouple clears the 100 mV pair 0xA016/0xA018, the cold-junction pair
                    // 0xA02A/0xA02C and the cold-junction selector.
                    case 4://Термопара
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = false;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // An unknown kind clears nothing and sets every listed register true.
                    default:
                        (pg_calibrations.Registers[0xA000] as TRegister_Parent).Childs[1].IsOpacity = true;
                        (pg_calibrations.Registers[0xA02E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA030] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;
                    }
                    break;

                // Option 1 selects the second pair of each kind: 5 mA for current, 5 V for 10 V
                // voltage, 100 mV for 1 V voltage, 4-wire 400 Ω for resistance. A thermocouple
                // kind falls to the default branch.
                case 1:
                    switch ((byte)(reg_a000.Childs[0].Value))
                    {
                    // Current with option 1 clears the 5 mA pair 0xA006/0xA008.
                    case 0://Ток
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // 10 V voltage with option 1 clears the 5 V pair 0xA00E/0xA010.
                    case 1://Напряжение 10В
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // 1 V voltage with option 1 clears the 100 mV pair 0xA016/0xA018.
                    case 2://Напряжение 1В
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    // Resistance with option 1 clears the 4-wire 400 Ω pair 0xA01E/0xA020.
                    case 3://Сопротивление
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    default:
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;
                    }
                    break;

                // Option 2 is only matched for resistance, where it clears the 3-wire 4000 Ω pair
                // 0xA022/0xA024. Every other kind sets all pairs true.
                case 2:
                    switch ((byte)(reg_a000.Childs[0].Value))
                    {
                    case 3://Сопротивление
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    default:
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;
                    }
                    break;
                // Option 3 is only matched for resistance, where it clears the 3-wire 400 Ω pair
                // 0xA026/0xA028.
                case 3:
                    switch ((byte)(reg_a000.Childs[0].Value))
                    {
                    case 3://Сопротивление
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;

                    default:
                        (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                        break;
                    }
                    break;

                // Any option above 3 sets every pair true. It does not touch the cold-junction
                // selector or the compensations.
                default:
                    (pg_calibrations.Registers[0xA02C] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA02A] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA028] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA026] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA024] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA022] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA020] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA01E] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA01C] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA01A] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA018] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA016] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA014] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA012] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA010] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA00E] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA00C] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA00A] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA008] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA006] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA004] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xA002] as IRegisterVision).IsOpacity = true;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the 0x4100 range list and the cold-junction child of 0x4101 for the input kind
        /// in the first child of 0xA000, and shows 0x1008 only for thermocouples. Each combo value
        /// is the full word, low byte base range and high byte sub-variant.
        /// CalcDefoultInputDiapazone and ChangeHightlightAnalogInput decode the same split.
        /// </summary>
        void CalcInputDiapasones(object sender, object value) {
            IPage pg_identify = Pages[2];
            IPage pg_calibrations = Pages[6];
            TRegister_Simply reg_4100 = pg_identify.Registers[0x4100] as TRegister_Simply;
            TRegister_Parent reg_4101 = pg_identify.Registers[0x4101] as TRegister_Parent;
            TRegister_Parent reg_a000 = pg_calibrations.Registers[0xA000] as TRegister_Parent;
            TRegister_Mega reg_1008 = pg_identify.Registers[0x1008] as TRegister_Mega;
            // Headers and lists are cleared first, so every branch starts empty. A kind outside
            // 0-4 ends with both selectors empty and hidden.
            reg_4100.Header = "";
            reg_4101.Childs[1].Header = "";
            reg_4101.Childs[1].ComboBoxValues.Clear();
            reg_4100.ComboBoxValues.Clear();
            switch ((byte)(reg_a000.Childs[0].Value))
            {
                // Current: 0x0000, 0x0100 and 0x0200 are sub-variants 0-2 of base range 0. 0x0001
                // and 0x0101 are sub-variants 0-1 of base range 1.
                case 0://Ток
                    reg_1008.IsHidden = true;
                    reg_4100.Header = "Диапазон токового входа";
                    reg_4100.AddComboBoxValue(new ComboBoxValue("4-20 мА", (ushort)(0x0000)))
                            .AddComboBoxValue(new ComboBoxValue("0-20 мА", (ushort)(0x0100)))
                            .AddComboBoxValue(new ComboBoxValue("-20-20 мА", (ushort)(0x0200)))
                            .AddComboBoxValue(new ComboBoxValue("0-5 мА", (ushort)(0x0001)))
                            .AddComboBoxValue(new ComboBoxValue("-5-5 мА", (ushort)(0x0101)));
                    reg_4101.Childs[1].IsHidden = true;
                    break;

                // 10 V voltage: base 0 holds 0-10 and −10-10. Base 1 holds −5-5 (sub 0) and 0-5
                // (sub 1), the order CalcDefoultInputDiapazone follows.
                case 1://Напряжение 10В
                    reg_1008.IsHidden = true;
                    reg_4100.Header = "Диапазон входа напряжения";
                    reg_4100.AddComboBoxValue(new ComboBoxValue("0-10 В", (ushort)(0x0000)))
                            .AddComboBoxValue(new ComboBoxValue("-10-10 В", (ushort)(0x0100)))
                            .AddComboBoxValue(new ComboBoxValue("-5-5 В", (ushort)(0x0001)))
                            .AddComboBoxValue(new ComboBoxValue("0-5 В", (ushort)(0x0101)));
                    reg_4101.Childs[1].IsHidden = true;
                    break;

                // 1 V voltage has two base ranges and no sub-variants.
                case 2://Напряжение 1В
                    reg_1008.IsHidden = true;
                    reg_4100.Header = "Диапазон входа напряжения";
                    reg_4100.AddComboBoxValue(new ComboBoxValue("0-1 В", (ushort)(0x0000)))
                            .AddComboBoxValue(new ComboBoxValue("0-100 мВ", (ushort)(0x0001)));
                    reg_4101.Childs[1].IsHidden = true;
                    break;

                // Resistance values carry the sensor in the high byte and the wiring/span in the
                // low byte. Example: 0x0203 is sub-variant 2 with low byte 3, the 3-wire 400 Ω
                // path, for which CalcDefoultInputDiapazone sets −200 to 850.
                case 3://Сопротивление
                    reg_1008.IsHidden = true;
                    reg_4100.Header = "Диапазон входа сопротивления";
                    reg_4100.AddComboBoxValue(new ComboBoxValue("50М (3-х проводная схема)", (ushort)(0x0903)))
                            .AddComboBoxValue(new ComboBoxValue("50М (4-х проводная схема)", (ushort)(0x0901)))
                            .AddComboBoxValue(new ComboBoxValue("100М (3-х проводная схема)", (ushort)(0x0A03)))
                            .AddComboBoxValue(new ComboBoxValue("100М (4-х проводная схема)", (ushort)(0x0A01)))
                            .AddComboBoxValue(new ComboBoxValue("Cu50 (3-х проводная схема)", (ushort)(0x0603)))
                            .AddComboBoxValue(new ComboBoxValue("Cu50 (4-х проводная схема)", (ushort)(0x0601)))
                            .AddComboBoxValue(new ComboBoxValue("Cu100 (3-х проводная схема)", (ushort)(0x0703)))
                            .AddComboBoxValue(new ComboBoxValue("Cu100 (4-х проводная схема)", (ushort)(0x0701)))
                            .AddComboBoxValue(new ComboBoxValue("Pt50 (3-х проводная схема)", (ushort)(0x0103)))
                            .AddComboBoxValue(new ComboBoxValue("Pt50 (4-х проводная схема)", (ushort)(0x0101)))
                            .AddComboBoxValue(new ComboBoxValue("Pt100 (3-х проводная схема)", (ushort)(0x0203)))
                            .AddComboBoxValue(new ComboBoxValue("Pt100 (4-х проводная схема)", (ushort)(0x0201)))
                            .AddComboBoxValue(new ComboBoxValue("Pt1000 (3-х проводная схема)", (ushort)(0x0102)))
                            .AddComboBoxValue(new ComboBoxValue("Pt1000 (4-х проводная схема)", (ushort)(0x0100)))
                            .AddComboBoxValue(new ComboBoxValue("50П (3-х проводная схема)", (ushort)(0x0303)))
                            .AddComboBoxValue(new ComboBoxValue("50П (4-х проводная схема)", (ushort)(0x0301)))
                            .AddComboBoxValue(new ComboBoxValue("100П (3-х проводная схема)", (ushort)(0x0403)))
                            .AddComboBoxValue(new ComboBoxValue("100П (4-х проводная схема)", (ushort)(0x0401)))
                            .AddComboBoxValue(new ComboBoxValue("1000П (3-х проводная схема)", (ushort)(0x0202)))
                            .AddComboBoxValue(new ComboBoxValue("1000П (4-х проводная схема)", (ushort)(0x0200)))
                            .AddComboBoxValue(new ComboBoxValue("гр23 (3-х проводная схема)", (ushort)(0x0803)))
                            .AddComboBoxValue(new ComboBoxValue("гр23 (4-х проводная схема)", (ushort)(0x0801)))
                            .AddComboBoxValue(new ComboBoxValue("гр21 (3-х проводная схема)", (ushort)(0x0503)))
                            .AddComboBoxValue(new ComboBoxValue("гр21 (4-х проводная схема)", (ushort)(0x0501)))
                            .AddComboBoxValue(new ComboBoxValue("100Н (3-х проводная схема)", (ushort)(0x0B03)))
                            .AddComboBoxValue(new ComboBoxValue("100Н (4-х проводная схема)", (ushort)(0x0B01)))
                            .AddComboBoxValue(new ComboBoxValue("Ni1000 (3-х проводная схема)", (ushort)(0x0302)))
                            .AddComboBoxValue(new ComboBoxValue("Ni1000 (4-х проводная схема)", (ushort)(0x0300)))
                            .AddComboBoxValue(new ComboBoxValue("400 Ом (3-х проводная схема)", (ushort)(0x0003)))
                            .AddComboBoxValue(new ComboBoxValue("400 Ом (4-х проводная схема)", (ushort)(0x0001)))
                            .AddComboBoxValue(new ComboBoxValue("4000 Ом (3-х проводная схема)", (ushort)(0x0002)))
                            .AddComboBoxValue(new ComboBoxValue("4000 Ом (4-х проводная схема)", (ushort)(0x0000)));
                    reg_4101.Childs[1].IsHidden = true;
                    break;

                // Thermocouples carry the type in the high byte (0 for R up to 10 for L), with low
                // byte 0. The cold-junction list gets the same three sensor codes that the second
                // child of 0xA000 offers, minus the user-defined entry.
                case 4://Термопара
                    reg_1008.IsHidden = false;
                    reg_4100.Header = "Диапазон входа термопары";
                    reg_4100.AddComboBoxValue(new ComboBoxValue("100 мВ, Тип R", (ushort)(0x0000)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип S", (ushort)(0x0100)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип J", (ushort)(0x0200)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип T", (ushort)(0x0300)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип E", (ushort)(0x0400)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип K", (ushort)(0x0500)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип N", (ushort)(0x0600)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A1", (ushort)(0x0700)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A2", (ushort)(0x0800)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A3", (ushort)(0x0900)))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип L", (ushort)(0x0A00)));
                    reg_4101.Childs[1].Header = "Тип термосопротивления для измерения холодного спая";
                    reg_4101.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt1000 (385)", (byte)0x02)).AddComboBoxValue(new ComboBoxValue("1000П (391)", (byte)0x07)).AddComboBoxValue(new ComboBoxValue("Ni1000 (500)", (byte)27));
                    // ComboBoxValuesChange is called on the cold-junction child after its list is
                    // rebuilt. The 0x4100 list gets the same call once, after the switch.
                    reg_4101.Childs[1].ComboBoxValuesChange();
                    reg_4101.Childs[1].IsHidden = false;
                    break;

                // An unknown kind hides 0x1008, the range selector itself and the cold-junction
                // child.
                default:
                    reg_1008.IsHidden = true;
                    reg_4100.IsHidden = true;
                    reg_4101.Childs[1].IsHidden = true;
                    break;
            }
            reg_4100.ComboBoxValuesChange();
        }

        /// <summary>
        /// Queues a one-register read of 0xB200, the output kind, only for requests that start at
        /// 0x1002. Other requests of the analog-output page pass through untouched. Sending is left
        /// to Page_NeedRead, which runs next.
        /// </summary>
        void analogoutput_needread(byte function, ushort offset, ushort count_regs) {
            if (offset != 0x1002)
                return;
            AddPackToList(GeneratePack(new byte[] { Addres, 0x03, 0xB2, 0x00, 0x00, 0x01 }));
        }

        /// <summary>
        /// Applies the analog-output control mode from the first child of 0x4200. The mode decides
        /// whether 0x1002 is writable and which of the safe-state flag, the three error triggers,
        /// the scaling switch, the safe value and the error value are visible.
        /// </summary>
        void CalcAnalogOutputControl(object sender, object value) {
            IPage pg_identify = Pages[3];
            TRegister_Parent reg_4200 = pg_identify.Registers[0x4200] as TRegister_Parent;
            TRegister_Parent reg_4201 = pg_identify.Registers[0x4201] as TRegister_Parent;
            TRegister_Parent reg_4202 = pg_identify.Registers[0x4202] as TRegister_Parent;
            (pg_identify.Registers[0x1002] as TRegister_Mega).IsReadOnly = ((byte)reg_4200.Childs[0].Value == 0x01) ? false : true;
            // Off and unknown modes show only the scaling switch. Manual mode shows the safe-state
            // flag and safe value. Following the input shows the error triggers, the error value
            // and the scaling switch.
            switch ((byte)reg_4200.Childs[0].Value)
            {
                case 0x00://Отключён
                    reg_4201.Childs[1].IsHidden = true;
                    reg_4202.Childs[0].IsHidden = true;
                    reg_4202.Childs[1].IsHidden = true;
                    reg_4202.Childs[2].IsHidden = true;
                    reg_4201.Childs[0].IsHidden = false;
                    (pg_identify.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;

                case 0x01://Ручное управление
                    reg_4201.Childs[1].IsHidden = false;
                    reg_4202.Childs[0].IsHidden = true;
                    reg_4202.Childs[1].IsHidden = true;
                    reg_4202.Childs[2].IsHidden = true;
                    reg_4201.Childs[0].IsHidden = true;
                    // Manual mode hides the scaling switch and also sets bit 0 of 0x4201 to 0, so
                    // scaling is off rather than merely hidden.
                    reg_4201.Childs[0].Value = (byte)0x00;
                    (pg_identify.Registers[0x4204] as TRegister_Mega).IsHidden = false;
                    (pg_identify.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;

                case 0x02://Управление от входа
                    reg_4201.Childs[1].IsHidden = true;
                    reg_4202.Childs[0].IsHidden = false;
                    reg_4202.Childs[1].IsHidden = false;
                    reg_4202.Childs[2].IsHidden = false;
                    reg_4201.Childs[0].IsHidden = false;
                    (pg_identify.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4206] as TRegister_Mega).IsHidden = false;
                    break;

                default:
                    reg_4201.Childs[1].IsHidden = true;
                    reg_4202.Childs[0].IsHidden = true;
                    reg_4202.Childs[1].IsHidden = true;
                    reg_4202.Childs[2].IsHidden = true;
                    reg_4201.Childs[0].IsHidden = false;
                    (pg_identify.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the output-range list for the output kind in the first child of 0xB200. It then
        /// sets IsOpacity on the page-7 calibration registers so only the DAC pair and the internal
        /// pair for the selected range are false.
        /// </summary>
        void ChangeHightlightAnalogOutput(object sender, object value) {
            IPage pg_identify = Pages[3];
            IPage pg_calibrations = Pages[7];
            TRegister_Parent reg_4200 = pg_identify.Registers[0x4200] as TRegister_Parent;
            TRegister_Parent reg_b200 = pg_calibrations.Registers[0xB200] as TRegister_Parent;
            // The list is rebuilt only when the change came from outside 0x4200. Rebuilding while
            // the range child's own change is handled would clear the list the user just picked
            // from.
            bool IsCalcCombo = true;
            if (sender is TRegister_Child)
                if ((sender as TRegister_Child).Parent == reg_4200)
                    IsCalcCombo = false;
            if (IsCalcCombo) {
                reg_4200.Childs[1].Header = "";
                reg_4200.Childs[1].ComboBoxValues.Clear();
            }
            switch ((byte)reg_b200.Childs[0].Value)
            {
                case 0://ток
                    if (IsCalcCombo) {
                        reg_4200.Childs[1].Header = "Диапазон токового выхода";
                        reg_4200.Childs[1].AddComboBoxValue(new ComboBoxValue("4-20мА", (byte)0x00))
                                .AddComboBoxValue(new ComboBoxValue("0-20мА", (byte)0x01))
                                .AddComboBoxValue(new ComboBoxValue("0-5мА", (byte)0x02));
                        reg_4200.Childs[1].ComboBoxValuesChange();
                        reg_4200.Childs[1].IsHidden = false;
                    }
                    // Current: ranges 0 (4-20 mA) and 1 (0-20 mA) share the 20 mA pairs
                    // 0xB202/0xB203 and 0xB20A/0xB20C. Range 2 (0-5 mA) uses 0xB204/0xB205 and
                    // 0xB20E/0xB210. Any other value sets all true.
                    if ((byte)reg_4200.Childs[1].Value == 0x00 || (byte)reg_4200.Childs[1].Value == 0x01) {
                        (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                    }
                    else
                        if ((byte)reg_4200.Childs[1].Value == 0x02) {
                            (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                        }
                        else {
                            (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                        }
                    break;
                case 1://напряжение
                    if (IsCalcCombo) {
                        reg_4200.Childs[1].Header = "Диапазон выхода по напряжению";
                        reg_4200.Childs[1].AddComboBoxValue(new ComboBoxValue("0-5В", (byte)0x00))
                                .AddComboBoxValue(new ComboBoxValue("0-10В", (byte)0x01));
                        reg_4200.Childs[1].ComboBoxValuesChange();
                        reg_4200.Childs[1].IsHidden = false;
                    }
                    // Voltage: range 0 (0-5 V) uses 0xB206/0xB207 and 0xB212/0xB214; range 1 (0-10
                    // V) uses 0xB208/0xB209 and 0xB216/0xB218. Any other range falls back to the
                    // 0-5 V pairs.
                    if ((byte)reg_4200.Childs[1].Value == 0x00) {
                        (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = false;
                        (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                        (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                    }
                    else
                        if ((byte)reg_4200.Childs[1].Value == 0x01) {
                            (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = false;
                        }
                        else {
                            (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = false;
                            (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                            (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                        }
                    break;
                // An unknown output kind hides the range selector and sets every calibration
                // register true.
                default:
                    reg_4200.Childs[1].IsHidden = true;
                    (pg_calibrations.Registers[0xB202] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB203] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB204] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB205] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB206] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB207] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB208] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB209] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB20A] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB20C] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB20E] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB210] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB212] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB214] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB216] as IRegisterVision).IsOpacity = true;
                    (pg_calibrations.Registers[0xB218] as IRegisterVision).IsOpacity = true;
                    break;
            }
        }

        /// <summary>
        /// Hides the scaling coefficient and offset whenever bit 0 of 0x4201 is 0, and shows them
        /// otherwise.
        /// </summary>
        void ChangeScallingVisibility(object sender, object value) {
            IPage pg_identify = Pages[3];
            (pg_identify.Registers[0x4208] as TRegister_Mega).IsHidden = ((byte)((pg_identify.Registers[0x4201] as TRegister_Parent).Childs[0]).Value == 0x00);
            (pg_identify.Registers[0x420A] as TRegister_Mega).IsHidden = ((byte)((pg_identify.Registers[0x4201] as TRegister_Parent).Childs[0]).Value == 0x00);
        }

        /// <summary>
        /// Applies the discrete-output mode from the first child of 0x4300. 0x1004 is writable and
        /// the safe-state children are shown only in manual mode (1). Thresholds 0x4302/0x4304
        /// appear when following the input or the analog output (2, 3). The eight error triggers
        /// appear only in error-signalling mode (4).
        /// </summary>
        void CalcDiscreteOutputControl(object sender, object value) {
            IPage pg_identify = Pages[4];
            TRegister_Parent reg_4300 = Pages[4].Registers[0x4300] as TRegister_Parent;
            TRegister_Parent reg_4301 = Pages[4].Registers[0x4301] as TRegister_Parent;

            (pg_identify.Registers[0x1004] as TRegister_Simply).IsReadOnly = ((byte)reg_4300.Childs[0].Value == 0x01) ? false : true;
            switch ((byte)reg_4300.Childs[0].Value)
            {
                // Off hides every optional field on the page.
                case 0x00://Отключён
                    reg_4300.Childs[2].IsHidden = true;
                    reg_4300.Childs[3].IsHidden = true;
                    reg_4301.Childs[0].IsHidden = true;
                    reg_4301.Childs[1].IsHidden = true;
                    reg_4301.Childs[2].IsHidden = true;
                    reg_4301.Childs[3].IsHidden = true;
                    reg_4301.Childs[4].IsHidden = true;
                    reg_4301.Childs[5].IsHidden = true;
                    reg_4301.Childs[6].IsHidden = true;
                    reg_4301.Childs[7].IsHidden = true;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;

                // Manual shows only the safe-state enable and safe value.
                case 0x01://Ручное управление
                    reg_4300.Childs[2].IsHidden = false;
                    reg_4300.Childs[3].IsHidden = false;
                    reg_4301.Childs[0].IsHidden = true;
                    reg_4301.Childs[1].IsHidden = true;
                    reg_4301.Childs[2].IsHidden = true;
                    reg_4301.Childs[3].IsHidden = true;
                    reg_4301.Childs[4].IsHidden = true;
                    reg_4301.Childs[5].IsHidden = true;
                    reg_4301.Childs[6].IsHidden = true;
                    reg_4301.Childs[7].IsHidden = true;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;

                // Following the analog input shows the two thresholds.
                case 0x02://Управление от входа
                    reg_4300.Childs[2].IsHidden = true;
                    reg_4300.Childs[3].IsHidden = true;
                    reg_4301.Childs[0].IsHidden = true;
                    reg_4301.Childs[1].IsHidden = true;
                    reg_4301.Childs[2].IsHidden = true;
                    reg_4301.Childs[3].IsHidden = true;
                    reg_4301.Childs[4].IsHidden = true;
                    reg_4301.Childs[5].IsHidden = true;
                    reg_4301.Childs[6].IsHidden = true;
                    reg_4301.Childs[7].IsHidden = true;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = false;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = false;
                    break;

                // Following the analog output also uses the two thresholds.
                case 0x03://Управление от выхода
                    reg_4300.Childs[2].IsHidden = true;
                    reg_4300.Childs[3].IsHidden = true;
                    reg_4301.Childs[0].IsHidden = true;
                    reg_4301.Childs[1].IsHidden = true;
                    reg_4301.Childs[2].IsHidden = true;
                    reg_4301.Childs[3].IsHidden = true;
                    reg_4301.Childs[4].IsHidden = true;
                    reg_4301.Childs[5].IsHidden = true;
                    reg_4301.Childs[6].IsHidden = true;
                    reg_4301.Childs[7].IsHidden = true;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = false;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = false;
                    break;

                // Error signalling shows all eight triggers of 0x4301 and hides the thresholds.
                case 0x04://Сигнализация ошибки
                    reg_4300.Childs[2].IsHidden = true;
                    reg_4300.Childs[3].IsHidden = true;
                    reg_4301.Childs[0].IsHidden = false;
                    reg_4301.Childs[1].IsHidden = false;
                    reg_4301.Childs[2].IsHidden = false;
                    reg_4301.Childs[3].IsHidden = false;
                    reg_4301.Childs[4].IsHidden = false;
                    reg_4301.Childs[5].IsHidden = false;
                    reg_4301.Childs[6].IsHidden = false;
                    reg_4301.Childs[7].IsHidden = false;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;

                // Unknown modes hide every optional field, as in off mode.
                default:
                    reg_4300.Childs[2].IsHidden = true;
                    reg_4300.Childs[3].IsHidden = true;
                    reg_4301.Childs[0].IsHidden = true;
                    reg_4301.Childs[1].IsHidden = true;
                    reg_4301.Childs[2].IsHidden = true;
                    reg_4301.Childs[3].IsHidden = true;
                    reg_4301.Childs[4].IsHidden = true;
                    reg_4301.Childs[5].IsHidden = true;
                    reg_4301.Childs[6].IsHidden = true;
                    reg_4301.Childs[7].IsHidden = true;
                    (pg_identify.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pg_identify.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;
            }
        }

        /// <summary>
        /// Sets the input user range 0x4102/0x4104 to the nominal limits of the selected range.
        /// Combinations without a case leave the limits untouched. Both registers are subscribed to
        /// CalcOutputScaling, so the output scaling can follow.
        /// </summary>
        void CalcDefoultInputDiapazone(object sender, object value) {
            if (!IsCalcScalling)
                return;
            // Example: 0x4100 = 0x0100 gives base 0 and sub-variant 1. With kind 0 (current), that
            // sets 0 to 20.
            byte BaseDiap = (byte)(((ushort)(pages[2].Registers[0x4100] as TRegister_Simply).Value) & 0xFF);
            byte SubVariant = (byte)(((ushort)(pages[2].Registers[0x4100] as TRegister_Simply).Value >> 8) & 0xFF);
            object inputType = (pages[6].Registers[0xA000] as TRegister_Parent).Childs[0].Value;
            // A kind that is not a boxed byte returns early, since the unboxing cast below would
            // throw on it.
            if (!(inputType is byte))
                return;
            switch ((byte)inputType)
            {
                // Current: base 0 gives 4-20, 0-20 or −20-20 for sub-variants 0-2. Base 1 gives
                // 0-5 or −5-5.
                case 0:
                    switch (BaseDiap)
                    {
                        case 0:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 4f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                                case 1:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                                case 2:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -20f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                            }
                            break;
                        case 1:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                                case 1:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -5f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                            }
                            break;
                    }
                    break;
                // 10 V voltage: base 0 gives 0-10 or −10-10. Base 1 gives −5-5 (sub 0) or 0-5 (sub
                // 1).
                case 1:
                    switch (BaseDiap)
                    {
                        case 0:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 10f;
                                    break;
                                case 1:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -10f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 10f;
                                    break;
                            }
                            break;
                        case 1:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -5f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                                case 1:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                            }
                            break;
                    }
                    break;
                // 1 V voltage: base 0 is 0-1 and base 1 is 0-100, the 100 mV range. The
                // sub-variant is ignored.
                case 2:
                    switch (BaseDiap)
                    {
                        case 0:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1f;
                            break;
                        case 1:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 100f;
                            break;
                    }
                    break;
                // Resistance: bases 0 and 2 are the 4000 Ω paths and bases 1 and 3 the 400 Ω
                // paths; the sub-variant picks the sensor.
                case 3:
                    switch (BaseDiap)
                    {
                        // Sub 0 is the plain 0-4000 range. Subs 1 and 2 (Pt1000, 1000П) get −200
                        // to 850, and sub 3 (Ni1000) gets −60 to 180.
                        case 0:
                        case 2:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 4000f;
                                    break;
                                case 1:
                                case 2:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -200f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 850f;
                                    break;
                                case 3:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -60f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 180f;
                                    break;
                            }
                            break;
                        // Sub 0 is plain 0-400. Subs 1-5 (Pt50, Pt100, 50П, 100П, гр21) get −200
                        // to 850, subs 6-8 (Cu50, Cu100, гр23) −50 to 200, subs 9-10 (50М, 100М)
                        // −180 to 200, and sub 11 (100Н) −60 to 180.
                        case 1:
                        case 3:
                            switch (SubVariant)
                            {
                                case 0:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 400f;
                                    break;
                                case 1:
                                case 2:
                                case 3:
                                case 4:
                                case 5:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -200f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 850f;
                                    break;
                                case 6:
                                case 7:
                                case 8:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -50f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 200f;
                                    break;
                                case 9:
                                case 10:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -180f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 200f;
                                    break;
                                case 11:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -60f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 180f;
                                    break;
                            }
                            break;
                    }
                    break;
                // Thermocouple: only the high byte (type) is used. R and S give 0-1760, J
                // −100-1200, T −100-400, E −100-1000, K −100-1370, N −100-1300, A1 20-2450, A2 and
                // A3 20-1800, L −100-800.
                case 4:
                    switch (SubVariant)
                    {
                        case 0:
                        case 1:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1760f;
                            break;
                        case 2:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1200f;
                            break;
                        case 3:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 400f;
                            break;
                        case 4:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1000f;
                            break;
                        case 5:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1370f;
                            break;
                        case 6:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1300f;
                            break;
                        case 7:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 20f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 2450f;
                            break;
                        case 8:
                        case 9:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 20f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1800f;
                            break;
                        case 10:
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 800f;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the output user range 0x420C/0x420E from the output kind (first child of 0xB200)
        /// and the range (second child of 0x4200). Current: 0 gives 4-20, 1 gives 0-20, 2 gives
        /// 0-5. Voltage: 0 gives 0-5, 1 gives 0-10. Other combinations leave the range unchanged.
        /// </summary>
        void CalcDefoultOutputDiapoze(object sender, object value) {
            if (!IsCalcScalling)
                return;
            object outputType = (pages[7].Registers[0xB200] as TRegister_Parent).Childs[0].Value;
            object outputRange = (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].Value;
            // Both values must be boxed bytes, otherwise the method returns without touching the
            // range.
            if (!(outputType is byte) || !(outputRange is byte))
                return;
            switch ((byte)outputType)
            {
                case 0://токовый выход
                    switch ((byte)outputRange)
                    {
                        case 0://4-20
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 4f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 20f;
                            break;

                        case 1://0-20
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 20f;
                            break;

                        case 2://0-5
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 5f;
                            break;
                    }
                    break;

                case 1://выход напряжения
                    switch ((byte)outputRange) {
                        case 0://0-5
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 5f;
                            break;

                        case 1://0-10
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 10f;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Extra NeedWrite handler on pages 2 and 3 that sends the local scaling and output
        /// protection settings with certain page writes. It builds two write-multiple frames:
        /// 0x4208 onward from 0x4208/0x420A, and 0x4201 onward from 0x4201, 0x4202, a zero word and
        /// 0x4204.
        /// </summary>
        void writeScalling(byte function, ushort offset, ushort count, byte[] some) {
            // Only write requests starting at 0x4100, 0x4102 or 0x420C can trigger it. Every other
            // chunk of those pages returns at once.
            if (offset != 0x4100 && offset != 0x4102 && offset != 0x420C)
                return;
            // Pages[2].IsExEnabled decides which input-page offset triggers. When false, 0x4100 is
            // ignored and 0x4102 triggers; when true, it is the other way round. 0x420C triggers
            // in both cases.
            if (!Pages[2].IsExEnabled) {
                if (offset == 0x4100)
                    return;
            }
            else {
                if (offset == 0x4102)
                    return;
            }
            // Each register adds its GetValue bytes. Two Float32 values give 8 bytes, so the frame
            // announces 4 registers and a byte count of 8.
            List<byte> vals = new List<byte>();
            vals.AddRange(pages[3].Registers[0x4208].GetValue());
            vals.AddRange(pages[3].Registers[0x420A].GetValue());
            // Frame layout: address, function, start high/low, register count high/low, byte
            // count, data. That is 7 header bytes plus the data.
            byte[] buffer = new byte[4 + 3 + vals.Count];
            buffer[0] = Addres;
            buffer[1] = pages[3].WFunc;
            buffer[2] = (byte)(0x4208 >> 8);
            buffer[3] = (byte)(0x4208 & 0xFF);
            buffer[4] = (byte)((vals.Count / 2) >> 8);
            buffer[5] = (byte)((vals.Count / 2) & 0xFF);
            buffer[6] = (byte)(vals.Count & 0xFF);
            // Copies the data while swapping the two bytes of every word. With an odd byte count,
            // the last byte is never copied and stays 0.
            for (int i = 0; i < vals.Count - 1; i += 2) {
                buffer[7 + i] = vals[i + 1];
                buffer[8 + i] = vals[i];
            }
            // With two bytes each from 0x4201 and 0x4202, the zero word at 0x4203 and four bytes
            // from 0x4204, this totals 10 bytes, i.e. 5 registers from 0x4201.
            List<byte> vals1 = new List<byte>();
            vals1.AddRange(pages[3].Registers[0x4201].GetValue());
            vals1.AddRange(pages[3].Registers[0x4202].GetValue());
            // 0x4203 has no register on this page. The zero word keeps 0x4204's bytes at the right
            // position in the contiguous write.
            vals1.AddRange(new byte[2]);
            vals1.AddRange(pages[3].Registers[0x4204].GetValue());
            byte[] buffer1 = new byte[4 + 3 + vals1.Count];
            buffer1[0] = Addres;
            buffer1[1] = pages[3].WFunc;
            buffer1[2] = (byte)(0x4201 >> 8);
            buffer1[3] = (byte)(0x4201 & 0xFF);
            buffer1[4] = (byte)((vals1.Count / 2) >> 8);
            buffer1[5] = (byte)((vals1.Count / 2) & 0xFF);
            buffer1[6] = (byte)(vals1.Count & 0xFF);
            for (int i = 0; i < vals1.Count - 1; i += 2) {
                buffer1[7 + i] = vals1[i + 1];
                buffer1[8 + i] = vals1[i];
            }
            // Both frames are queued in this order, behind anything earlier handlers queued for
            // the same write, and then sending starts.
            AddPackToList(GeneratePack(buffer));
            AddPackToList(GeneratePack(buffer1));
            StartSend();
        }

        /// <summary>
        /// Extra NeedRead handler on pages 2 and 3. For requests starting at 0x4100 or 0x4204, it
        /// queues a read of four registers from 0x4208, so the scaling coefficient and offset come
        /// back together with the page.
        /// </summary>
        void readScalling(byte function, ushort offset, ushort count) {
            if (offset != 0x4100 && offset != 0x4204)
                return;
            // Six-byte read frame: address, page 3's read function, start 0x4208, count 4.
            // AnalyzeAnswerRTU spreads the reply over 0x4208 and 0x420A.
            byte[] buffer = new byte[6];
            buffer[0] = Addres;
            buffer[1] = pages[3].RFunc;
            buffer[2] = (byte)(0x4208 >> 8);
            buffer[3] = (byte)(0x4208 & 0xFF);
            buffer[4] = (byte)(4 >> 8);
            buffer[5] = (byte)(4 & 0xFF);
            AddPackToList(GeneratePack(buffer));
            StartSend();
        }

        /// <summary>
        /// Recomputes the linear map from the input user range [0x4102, 0x4104] to the output user
        /// range [0x420C, 0x420E] whenever one of the four limits changes. Example: input 4-20 and
        /// output 0-10 give coefficient 10/16 = 0.625 and offset 0 − 4·0.625 = −2.5, so 20 maps to
        /// 10.
        /// </summary>
        void CalcOutputScaling(object s, object e) {
            float ia = (float)(pages[2].Registers[0x4102] as TRegister_Mega).Value;
            float iaz = (float)(pages[2].Registers[0x4104] as TRegister_Mega).Value;
            float a = (float)(pages[3].Registers[0x420C] as TRegister_Mega).Value;
            float az = (float)(pages[3].Registers[0x420E] as TRegister_Mega).Value;
            // Float division: equal input limits give an infinite or NaN coefficient rather than
            // an exception. All four values must already be boxed floats for the casts above.
            float pp = (az - a) / (iaz - ia);
            float pm = a - ia * pp;
            (pages[3].Registers[0x4208] as TRegister_Mega).Value = pp;
            (pages[3].Registers[0x420A] as TRegister_Mega).Value = pm;
        }

        /// <summary>
        /// Queues reads in this order: calibration pages 6 and 7, discrete output, analog input,
        /// analog output, interface. In factory mode it also reads pages 5 to 8, which reads 6 and
        /// 7 a second time.
        /// </summary>
        public void ReadAll() {
            Pages[6].Read();
            Pages[7].Read();
            Pages[4].Read();
            Pages[2].Read();
            Pages[3].Read();
            Pages[1].Read();
            if (Settings.IsFactory) {
                Pages[5].Read();
                Pages[6].Read();
                Pages[7].Read();
                Pages[8].Read();
            }
        }
        /// <summary>
        /// Factory number from 0x7F08 on page 8, as eight zero-padded digits; for example 4500
        /// becomes "00004500". The register value must be a boxed uint.
        /// </summary>
        public string FactoryNumber {
            get {
                uint FN = (uint)((Pages[8].Registers[0x7F08] as IRegisterVision).Value);
                return string.Format("{0:00000000}", FN);
            }
        }

        /// <summary>
        /// Fixed device name, independent of the type code read from the device.
        /// </summary>
        public string Name {
            get {
                return "CSA";
            }
        }
        /// <summary>
        /// Runs on stop. It turns read events back on for every page and sets IsOpacity false on
        /// every vision register. For parent registers that are not vision registers themselves, it
        /// does the same for each child, which undoes the calibration highlighting.
        /// </summary>
        void Driver_onStop(object sender) {
            foreach (IPage pge in Pages) {
                pge.GenerateReadEvents = true;
                foreach (IRegisterMemory rg in pge.Registers.Values)
                    if (rg is IRegisterVision)
                        (rg as IRegisterVision).IsOpacity = false;
                    else
                        if (rg is TRegister_Parent) {
                            foreach (IRegisterVision rr in (rg as TRegister_Parent).Childs)
                                rr.IsOpacity = false;
                        }
            }
        }
        public UserControl vFooter {
            get {
                return vfooter;
            }
        }
        public UserControl vHeader {
            get {
                return vheader;
            }
        }

        /// <summary>
        /// Handles one request/reply pair. It reports the pair through onPackRecived and turns
        /// Modbus exception replies into messages. Otherwise it notifies the pages whose marker
        /// address was involved and stores the data into every matching register on every page.
        /// Returns false for a busy exception or a missing data buffer, and true otherwise.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Base.Pack sPack, Base.Pack rPack) {
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            // A Modbus exception reply carries the request function plus 0x80 and an error code at
            // ErrCodeIndex.
            if (rPack.Function == (sPack.Function + 0x80)) {
                string errStr = "";
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case (1):
                        errStr = "Принятый код функции не поддерживается"; break;
                    case (2):
                        errStr = "Указанный адрес данных не доступен"; break;
                    case (3):
                        errStr = "Недопустимая величина данных"; break;
                    case (4):
                        errStr = "Заблокирован от записи"; break;
                    // Code 6 (device busy) returns false without raising MakeException. Every
                    // other code raises it and returns true.
                    case (6):
                        errStr = "Нужно повторить"; return false;
                    default:
                        errStr = "Неидентефицируемый код ошибки"; break;
                }
                MakeException("Некорректное обращение к ПЛК: " + errStr);
                return true;
            }
            else {
                // Addresses come from the sent request. A function 17 (0x11) request names none,
                // so its reply is laid over identification keys 0x00 to 0x0D in order.
                uint[] regs = sPack.GetRegNums();
                if (regs.Length == 0)
                    if (sPack.Function == 17)
                        regs = new uint[] { 0x0000, 0x0001, 0x0002, 0x0003, 0x0004, 0x0005, 0x0006, 0x0007, 0x0008, 0x0009, 0x000A, 0x000B, 0x000C, 0x000D };
                // Writes store the data that was sent and reads store what came back, so local
                // registers also echo a confirmed write.
                byte[] val = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
                if (val == null)
                    return false;

                // Page notifications are keyed by marker addresses in the request: 0x4000 for page
                // 1, 0x1006 for page 5 (reads only), 0x4100 for page 2, 0x4200 for page 3, 0x4300
                // for page 4, 0xA000 for page 6, 0xB200 for page 7, 0x7F00 for page 8. A request
                // without a marker notifies no page.
                if (regs.Contains(0x4000u))
                    if (sPack.isWrite) {
                        Pages[1].CallWrited();
                        // After a confirmed interface write, the address taken from the 0x4006
                        // child is passed on through OnNeedChangeAddres.
                        if (OnNeedChangeAddres != null) {
                            byte adr = (byte)(((pages[1].Registers[0x4006] as TRegister_Parent).Childs[0].Value));
                            OnNeedChangeAddres(this, adr);
                        }
                    }
                    else
                        Pages[1].CallReaded();
                if (regs.Contains(0x1006u))
                    if (!sPack.isWrite)
                        Pages[5].CallReaded();
                if (regs.Contains(0x4100u))
                    if (sPack.isWrite)
                        Pages[2].CallWrited();
                    else
                        Pages[2].CallReaded();
                if (regs.Contains(0x4200u))
                    if (sPack.isWrite)
                        Pages[3].CallWrited();
                    else
                        Pages[3].CallReaded();
                if (regs.Contains(0x4300u))
                    if (sPack.isWrite)
                        Pages[4].CallWrited();
                    else
                        Pages[4].CallReaded();
                if (regs.Contains(0xA000u))
                    if (sPack.isWrite)
                        Pages[6].CallWrited();
                    else
                        Pages[6].CallReaded();
                if (regs.Contains(0xB200u))
                    if (sPack.isWrite)
                        Pages[7].CallWrited();
                    else
                        Pages[7].CallReaded();
                if (regs.Contains(0x7F00u))
                    if (sPack.isWrite)
                        Pages[8].CallWrited();
                    else
                        Pages[8].CallReaded();
                // Stores the data word by word. Request address i uses the bytes from i·2, and a
                // two-word register also takes the following word. Example: a read of
                // 0x4208-0x420B gives 0x4208 bytes 0-3, skips 0x4209 (no such key) and gives
                // 0x420A bytes 4-7.
                try {
                    for (int i = 0; i < regs.Length; i++) {
                        uint reg = regs[i];
                        // Every page is searched, so an address present on two pages, such as
                        // 0x1000 on pages 2 and 5, updates both register objects.
                        foreach (IPage page in Pages) {
                            if (page.Registers.ContainsKey(reg)) {
                                int len = 1;
                                IRegisterMemory rg = page.Registers[reg];
                                if (rg is TRegister_Mega)
                                    len = (rg as TRegister_Mega).Length;
                                // If the data is shorter than the registers it should fill, the
                                // copy throws IndexOutOfRangeException. The catch below reports it
                                // through MakeException, and registers stored before the failure
                                // keep their new values.
                                byte[] rVal = new byte[len * 2];
                                for (uint ui = 0; ui < len; ui++) {
                                    rVal[ui * 2] = val[(ui + i) * 2];
                                    rVal[ui * 2 + 1] = val[(ui + i) * 2 + 1];
                                }
                                rg.SetValue(rVal);
                            }
                        }
                    }
                } catch (Exception exc) {
                    MakeException(exc.Message);
                }
                // Returns true even after a storage exception, so the pair counts as handled.
                return true;
            }
        }
        /// <summary>
        /// Write path for calibration, live and factory pages. It queues a single-register write
        /// (function 0x06) of a fixed word to 0x7000, then the data write, so the device receives
        /// them in that order.
        /// </summary>
        void Page_NeedWrite_factory(byte function, ushort offset, ushort count_regs, byte[] buffer) {
            byte[] buf = new byte[] { Addres, 0x06, 0x70, 0x00, 0xE5, 0x91 };
            AddPackToList(GeneratePack(buf));
            byte[] buffer1 = new byte[7 + buffer.Length];
            buffer1[0] = Addres;
            buffer1[1] = function;
            buffer1[2] = (byte)(offset >> 8);
            buffer1[3] = (byte)(offset & 0xFF);
            buffer1[4] = (byte)(count_regs >> 8);
            buffer1[5] = (byte)(count_regs & 0xFF);
            // The byte count is count·2 truncated to one byte; for example, 3 registers give 6.
            // The data buffer is copied unchanged after the 7-byte header.
            buffer1[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buffer1[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buffer1));
            StartSend();
        }
        /// <summary>
        /// Same frame building as the factory write, but led by a function 0x06 write of a
        /// different fixed word to 0x3FF0. It serves the interface, analog input, analog output and
        /// discrete-output pages.
        /// </summary>
        void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer) {
            byte[] buf = new byte[] { Addres, 0x06, 0x3F, 0xF0, 0xA5, 0x5A };
            AddPackToList(GeneratePack(buf));
            byte[] buffer1 = new byte[7 + buffer.Length];
            buffer1[0] = Addres;
            buffer1[1] = function;
            buffer1[2] = (byte)(offset >> 8);
            buffer1[3] = (byte)(offset & 0xFF);
            buffer1[4] = (byte)(count_regs >> 8);
            buffer1[5] = (byte)(count_regs & 0xFF);
            buffer1[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buffer1[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buffer1));
            StartSend();
        }
        /// <summary>
        /// Plain write-multiple frame, without the leading 0x06 write that the two handlers above
        /// add.
        /// </summary>
        void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer) {
            byte[] buffer1 = new byte[7 + buffer.Length];
            buffer1[0] = Addres;
            buffer1[1] = function;
            buffer1[2] = (byte)(offset >> 8);
            buffer1[3] = (byte)(offset & 0xFF);
            buffer1[4] = (byte)(count_regs >> 8);
            buffer1[5] = (byte)(count_regs & 0xFF);
            buffer1[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                buffer1[7 + i] = buffer[i];
            AddPackToList(GeneratePack(buffer1));
            StartSend();
        }
        /// <summary>
        /// Six-byte read frame. Example: address 1, function 3, offset 0x1000, 2 registers gives 01
        /// 03 10 00 00 02. Sending starts right after queueing.
        /// </summary>
        void Page_NeedRead(byte function, ushort offset, ushort count_regs) {
            AddPackToList(GeneratePack(new byte[] { Addres, function, (byte)(offset >> 8), (byte)(offset & 0xFF), (byte)(count_regs >> 8), (byte)(count_regs & 0xFF) }));
            StartSend();
        }
        /// <summary>
        /// Identification read of only the address and function 0x11. Offset and count are ignored.
        /// </summary>
        void Page_NeedRead_Identify(byte function, ushort offset, ushort count_regs) {
            AddPackToList(GeneratePack(new byte[] { Addres, (byte)(0x11) }));
            StartSend();
        }
        #region Read/Write File
        /// <summary>
        /// Loads register values from an XML file laid out as SaveAs writes it. Page read events
        /// are off during the load and turned back on afterwards, also after a failure. A parse
        /// error or unexpected layout is reported through MakeException and returns false.
        /// </summary>
        public bool Read(FileInfo file) {
            try {
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops XmlDocument from resolving external resources such as
                // DTDs while the file loads.
                doc.XmlResolver = null;
                doc.Load(file.FullName);
                XmlNode el = doc.DocumentElement;
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = false;
                uint offset;
                string PageHeader;
                Dictionary<uint, byte[]> writeLater = new Dictionary<uint, byte[]>();
                // The four user-range limits are held back until all other values are set. Setting
                // 0x4100 or the output range can run the default-range handlers, which would
                // overwrite the limits taken from the file.
                uint[] cWrite = new uint[] { 0x4102, 0x4104, 0x420C, 0x420E };
                // ChildNodes[1] is the Pages element, because SaveAs writes Identify first. Any
                // child there not named Page aborts the load.
                foreach (XmlNode pge in el.ChildNodes[1].ChildNodes) {
                    if (pge.Name != "Page")
                        throw new Exception();
                    PageHeader = pge.Attributes["Header"].Value;
                    foreach (IPage p in Pages) {
                        // Pages are matched by header text. A page whose header no longer matches
                        // has its saved values skipped without any error.
                        if (p.Header.Equals(PageHeader)) {
                            foreach (XmlNode rg in pge.ChildNodes) {
                                // Offsets are parsed as hex, matching SaveAs's X4 format. Offsets
                                // that are not keys of the matched page are ignored.
                                offset = Convert.ToUInt32(rg.Attributes["Offset"].Value, 16);
                                byte[] val = Driver.UnParseBuffer(rg.Attributes["Value"].Value);
                                // A file that lists the same limit twice fails at Dictionary.Add
                                // and is reported as a damaged file.
                                if (cWrite.Contains(offset))
                                    writeLater.Add(offset, val);
                                else
                                    if (p.Registers.ContainsKey(offset))
                                        p.Registers[offset].SetValue(val);
                            }
                        }
                    }
                }
                // Deferred limits are set on every page that holds the address, not only on the
                // page they were listed under.
                foreach (KeyValuePair<uint, byte[]> pp in writeLater) {
                    foreach (IPage p in Pages)
                        if (p.Registers.ContainsKey(pp.Key))
                            p.Registers[pp.Key].SetValue(pp.Value);
                }
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = true;
                return true;
            } catch (Exception) {
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage p in Pages)
                    p.GenerateReadEvents = true;
                return false;
            }
        }

        /// <summary>
        /// Writes a Modul root with an Identify element (manufacturer, type and firmware version
        /// from page 0, as hex) and a Pages element. Pages gets one Page per page except the
        /// identification page, and each register is stored as a hex offset plus ParseBuffer text
        /// of its value.
        /// </summary>
        public bool SaveAs(FileInfo file) {
            try {
                XmlDocument doc = new XmlDocument();
                XmlElement modul = doc.CreateElement("Modul");
                XmlElement identify = doc.CreateElement("Identify");
                // X1 gives at least one hex digit, so 0x000A becomes "A". X8 pads the version to
                // eight digits.
                Driver.CreateAttributeForElement(doc, ref identify, "Name", Convert.ToUInt16((pages[0].Registers[0x00] as IRegisterVision).Value).ToString("X1"));
                Driver.CreateAttributeForElement(doc, ref identify, "Type", Convert.ToUInt16((pages[0].Registers[0x01] as IRegisterVision).Value).ToString("X1"));
                Driver.CreateAttributeForElement(doc, ref identify, "Version", Convert.ToUInt32((pages[0].Registers[0x04] as IRegisterVision).Value).ToString("X8"));
                modul.AppendChild(identify);
                XmlElement pagesNode = doc.CreateElement("Pages");
                foreach (IPage p in Pages) {
                    // The identification page is skipped by its header text, so Read never sees
                    // it.
                    if (p.Header == "Идентификатор")
                        continue;
                    XmlElement page = doc.CreateElement("Page");
                    Driver.CreateAttributeForElement(doc, ref page, "Header", p.Header);
                    foreach (IRegisterMemory rg in p.Registers.Values) {
                        XmlElement reg = doc.CreateElement("Register");
                        // Offsets are written as four hex digits; Read parses them back with base
                        // 16.
                        Driver.CreateAttributeForElement(doc, ref reg, "Offset", rg.Offset.ToString("X4"));
                        Driver.CreateAttributeForElement(doc, ref reg, "Value", Driver.ParseBuffer(rg.GetValue()));
                        page.AppendChild(reg);
                    }
                    pagesNode.AppendChild(page);
                }
                modul.AppendChild(pagesNode);
                // Modul becomes the document root only after both children are attached. Identify
                // comes first, which is the position Read relies on.
                doc.AppendChild(modul);
                doc.Save(file.FullName);
                return true;
            } catch (Exception) {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        #endregion
    }
}
