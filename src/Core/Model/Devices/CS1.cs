/*
 * Models one Modbus RTU device as nine register pages and drives it from the host side. The
 * constructor builds each page with its registers, choice lists and bit fields, connects page read
 * and write requests to methods that build request frames, and subscribes handlers that rebuild
 * choice lists, set visibility, mark calibration registers and fill default limits when selector
 * registers change. Requests are queued with the inherited AddPackToList and sent with StartSend.
 * AnalyzeAnswerRTU, hooked to onAnswer, pairs each answer with its request, copies register words
 * into every page holding that offset and tells the affected page it was read or written. A
 * background thread switched by IsTaskCircler polls status while the queue is idle, and every
 * handler finds pages by their index in Pages, so the order in which the constructor adds them is
 * a contract for the whole class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Xml;
using System.Windows.Controls;
using BelriZa.Core.Model.Devices.Base;

namespace BelriZa.Core.Model.Devices
{
    /// <summary>
    /// Uses inherited members that are not declared here (Addres, AddPackToList, GeneratePack,
    /// StartSend, QueueCount, onAnswer, MakeException, Settings_Interval). The indices of Pages are
    /// fixed by the constructor: 0 identification through function 0x11, 1 interface, 2 analog
    /// input, 3 analog output, 4 discrete output, then the four pages whose headers start with {F}:
    /// 5 inputs/outputs, 6 analog input, 7 analog output and 8 identification.
    /// </summary>
    public class CS1 : CS, IDevice
    {

        /// <summary>
        /// Raised by AnalyzeAnswerRTU for every answer before any check, with the text of the sent
        /// frame and the received frame joined by an arrow.
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        /// <summary>
        /// Raised after a write whose register list includes 0x4000, carrying the Modbus address
        /// held at that moment in the low byte of register 0x4006 on the interface page.
        /// </summary>
        public event SenderByteDelegate OnNeedChangeAddres;
        /// <summary>
        /// The polling thread started by TaskCirclerModed. It is kept so that a second start is
        /// refused while it is alive and so that it can be aborted when polling is switched off.
        /// </summary>
        private Thread threadTaskCircler;

        public bool IsNeedLockCalibr
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the same list instance the constructor fills. Callers therefore see pages in the
        /// index order that every handler here depends on, and adding or removing pages from
        /// outside shifts those indices.
        /// </summary>
        public override List<IPage> Pages
        {
            get { return pages; }
        }

        /// <summary>
        /// The page that the polling loop reads on each idle cycle in addition to its fixed status
        /// reads. A null value stops those extra reads. The constructor starts it at the
        /// identification page.
        /// </summary>
        public IPage CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }

        private List<IPage> pages = new List<IPage>();
        private IPage currentPage = null;

        private bool isTaskCircler;
        public override event SenderDelegate IsTaskCirclerModed;
        /// <summary>
        /// Setting the value it already has does nothing, so the thread is neither started nor
        /// aborted twice and IsTaskCirclerModed fires only on a real change.
        /// </summary>
        public override bool IsTaskCircler
        {
            get { return isTaskCircler; }
            set
            {
                if (isTaskCircler == value)
                    return;
                // The field is assigned before TaskCirclerModed runs, because the new thread's
                // loop condition reads this property and would end at once if it still saw the old
                // false.
                isTaskCircler = value;
                // Runs before the event is raised, so subscribers see the thread already started
                // or already aborted.
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }

        /// <summary>
        /// Starts or stops the polling thread to match the new flag. Stopping calls Thread.Abort on
        /// a thread that is still alive. Starting is skipped while an earlier thread is alive, so
        /// two loops never run at once.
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
                    // Guard against a second loop when the flag is set while the earlier thread
                    // has not yet ended.
                    if (threadTaskCircler != null && threadTaskCircler.IsAlive)
                        return;

                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // A background thread does not keep the process running after the foreground
                    // threads have ended.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    // Any exception while creating or starting the thread is handled by calling
                    // the inherited Stop with true.
                    Stop(true);
                }
            }
        }

        /// <summary>
        /// Polling loop run on threadTaskCircler. After each sleep, and only when the send queue is
        /// empty, it queues the identification request, the live values 0x1000, 0x1002, 0x1010 and
        /// 0x1004 with word counts taken from the registers themselves, and a read of CurrentPage.
        /// Any exception, including the abort used to stop it, is swallowed by the empty catch, so
        /// the loop ends and the thread exits without a report.
        /// </summary>
        private void TaskProcessing()
        {
            try
            {

                // The flag is re-read on every cycle, so clearing IsTaskCircler ends the loop at
                // the next check.
                while (IsTaskCircler)
                {
                    // The sleep comes before the first poll, so the first requests leave one
                    // interval after polling is switched on. Thread.Sleep takes milliseconds.
                    Thread.Sleep(Settings_Interval);
                    // Status reads are queued only when nothing is waiting to be sent, so a slow
                    // device never collects a backlog of repeated polls.
                    if (QueueCount==0)
                    {
                        // Offset 6 and count 1 are passed, but Page_NeedRead_Identify ignores its
                        // arguments and always sends the bare 0x11 request.
                        Page_NeedRead_Identify(Pages[0].RFunc, 6, 1);
                        // These offsets are written in decimal: 4096 is 0x1000 on the analog input
                        // page, read with that register's Length in words.
                        Page_NeedRead(Pages[2].RFunc, 4096, (ushort)Pages[2].Registers[4096].Length);
                        // 4098 is 0x1002 and 4112 is 0x1010, the two live output values on the
                        // analog output page.
                        Page_NeedRead(Pages[3].RFunc, 4098, (ushort)Pages[3].Registers[4098].Length);
                        Page_NeedRead(Pages[3].RFunc, 4112, (ushort)Pages[3].Registers[4112].Length);
                        // 4100 here is decimal, which is 0x1004 on the discrete output page, not
                        // the range register 0x4100.
                        Page_NeedRead(Pages[4].RFunc, 4100, (ushort)Pages[4].Registers[4100].Length);
                        if (CurrentPage != null)
                            CurrentPage.Read();
                    }
                }
            }
            catch
            {

            }

        }
        /// <summary>
        /// Gate for CalcDefoultInputDiapazone and CalcDefoultOutputDiapoze; both return at once
        /// without writing limits when it is false.
        /// </summary>
        private bool IsCalcScalling = true;
        /// <summary>
        /// Views built once at the end of the constructor from register objects of several pages
        /// and exposed through vFooter and vHeader.
        /// </summary>
        private UserControl vfooter = null;
        private UserControl vheader = null;
        
        #region Init
        /// <summary>
        /// Builds all nine pages, their registers and the handlers between them, then creates the
        /// views. Pages are added in a different order from the one in which they are built:
        /// identification, interface, analog input, analog output and discrete output first, then
        /// the four {F} pages, so index 5 is inputs/outputs, 6 analog input, 7 analog output and 8
        /// identification. Everything after the AddPages region uses these numbers and must stay
        /// after every Add call.
        /// </summary>
        public CS1(byte _addres)
            : base(_addres)
        {
            // Subscribed first, so every answer the base class pairs with a request is decoded by
            // AnalyzeAnswerRTU. Dispose removes the subscription again.
            onAnswer += new PackAnswerDelegate(AnalyzeAnswerRTU);
            #region Pages

            // Built now but added at index 5. The codes 0x03 and 0x10 are the Modbus read holding
            // registers and write multiple registers functions. Its offsets 0x1000, 0x1002, 0x1004
            // and 0x1010 also appear on pages 2 to 4, and AnalyzeAnswerRTU writes an answer into
            // every page holding the offset, so both copies receive the same bytes.
            IPage page3 = new TPage(this, 0x03, 0x10, false, true, "{F}: входы/выходы");
            page3.NeedRead += new PageReadDelegate(Page_NeedRead);
            // Writes on all four {F} pages go through Page_NeedWrite_factory, which sends a
            // single-register write to 0x7000 before each page write.
            page3.NeedWrite += new PageWriteDelegate(Page_NeedWrite_factory);
            // Registry keys are Modbus word offsets. A 32-bit value such as this float takes two
            // words, which is why the next key is 0x1002 and not 0x1001.
            page3.Registers.Add(0x1000, new TRegister_Mega(page3, 0x1000, true, "Значение аналогово входа", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page3.Registers.Add(0x1002, new TRegister_Mega(page3, 0x1002, false, "Значение аналогово выхода", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // AddComboBoxValue returns the base register type, so the chain is cast back with as
            // before the register is added.
            page3.Registers.Add(0x1004, new TRegister_Simply(page3, 0x1004, false, "Значение дискретного выхода", ERegValueType.UInt16, (UInt16)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (UInt16)0))
                .AddComboBoxValue(new ComboBoxValue("True", (UInt16)1)) as TRegister_Simply
                );
            page3.Registers.Add(0x1006, new TRegister_Mega(page3, 0x1006, true, "Статус", ERegValueType.UInt32, 0u, ERegVisionType.Hex));
            page3.Registers.Add(0x1008, new TRegister_Mega(page3, 0x1008, true, "AIN - физическая величина 1", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page3.Registers.Add(0x100A, new TRegister_Mega(page3, 0x100A, true, "AIN - физическая величина 2", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page3.Registers.Add(0x100C, new TRegister_Mega(page3, 0x100C, true, "AIN - физическая величина 3", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // Each 16-bit register takes one word, so 0x100E and 0x100F sit side by side, and
            // 0x1010 follows as the next free word.
            page3.Registers.Add(0x100E, new TRegister_Simply(page3, 0x100E, true, "AIN - АЦП 1", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page3.Registers.Add(0x100F, new TRegister_Simply(page3, 0x100F, true, "AIN - АЦП 2", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page3.Registers.Add(0x1010, new TRegister_Mega(page3, 0x1010, true, "AOUT - физическая величина", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page3.Registers.Add(0x1012, new TRegister_Simply(page3, 0x1012, true, "AOUT - ЦАП", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            // This 32-bit counter covers words 0x1013 and 0x1014, straight after the one-word DAC
            // value at 0x1012.
            page3.Registers.Add(0x1013, new TRegister_Mega(page3, 0x1013, true, "AIN - количество срывов измерения", ERegValueType.UInt32, 0u, ERegVisionType.Numeric));

            // Added at index 6. Key 0x7100 holds a parent whose two 8-bit children split the word:
            // bits 0 to 7 hold the input type and bits 8 to 15 the type of resistance thermometer
            // used for the cold junction. ChangeHightlightAnalogInput, CalcInputDiapasones and
            // CalcDefoultInputDiapazone all read child 0 as the input type.
            IPage page4 = new TPage(this, 0x03, 0x10, false, true, "{F}: аналоговый вход");
            page4.NeedRead += new PageReadDelegate(Page_NeedRead);
            page4.NeedWrite += new PageWriteDelegate(Page_NeedWrite_factory);
            // AddChild returns the parent, so the chained calls both fill reg710D and pass it to
            // Registers.Add under key 0x7100.
            TRegister_Parent reg710D = new TRegister_Parent(page4, 0x7100);
            // Child arguments give the bit position and width inside the word: position 0 width 8
            // is the low byte, position 8 width 8 the high byte. Child 0 is the first one added.
            page4.Registers.Add(0x7100, reg710D.AddChild(new TRegister_Child(page4, reg710D, 0x0000, 8, false, "Тип аналогового входа", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 10В", (Byte)1))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 1В", (Byte)2))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление", (Byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара", (Byte)4)) as TRegister_Child
                ).AddChild(new TRegister_Child(page4, reg710D, 0x0008, 8, false, "Тип термосопротивления для измерения холодного спая", ERegValueType.UInt8, (Byte)2, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Настраивает пользователь", (Byte)255))
                .AddComboBoxValue(new ComboBoxValue("Pt1000 (385)", (Byte)2))
                .AddComboBoxValue(new ComboBoxValue("1000П (391)", (Byte)7))
                .AddComboBoxValue(new ComboBoxValue("Ni1000 (500)", (Byte)27)) as TRegister_Child));

            // From here each measuring range has a float coefficient at one address and its offset
            // at the next, from 0x7102/0x7104 for 20 mA up to 0x712A/0x712C for the cold junction
            // sensor. ChangeHightlightAnalogInput refers to each pair by these keys.
            page4.Registers.Add(0x7102, new TRegister_Mega(page4, 0x7102, false, "Ток 20мА - Коэффициент", ERegValueType.Float32, 0.0008817703f, ERegVisionType.Float));
            page4.Registers.Add(0x7104, new TRegister_Mega(page4, 0x7104, false, "Ток 20мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x7106, new TRegister_Mega(page4, 0x7106, false, "Ток 5мА - Коэффициент", ERegValueType.Float32, 0.0002204426f, ERegVisionType.Float));
            page4.Registers.Add(0x7108, new TRegister_Mega(page4, 0x7108, false, "Ток 5мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x710A, new TRegister_Mega(page4, 0x710A, false, "Напряжение 10В - Коэффициент", ERegValueType.Float32, 0.0003669402f, ERegVisionType.Float));
            page4.Registers.Add(0x710C, new TRegister_Mega(page4, 0x710C, false, "Напряжение 10В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x710E, new TRegister_Mega(page4, 0x710E, false, "Напряжение 5В - Коэффициент", ERegValueType.Float32, 0.0001834701f, ERegVisionType.Float));
            page4.Registers.Add(0x7110, new TRegister_Mega(page4, 0x7110, false, "Напряжение 5В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x7112, new TRegister_Mega(page4, 0x7112, false, "Напряжение 1В - Коэффициент", ERegValueType.Float32, (Single)4.400034E-05, ERegVisionType.Float));
            page4.Registers.Add(0x7114, new TRegister_Mega(page4, 0x7114, false, "Напряжение 1В - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x7116, new TRegister_Mega(page4, 0x7116, false, "Напряжение 100мВ - Коэффициент", ERegValueType.Float32, (Single)5.500042E-06, ERegVisionType.Float));
            page4.Registers.Add(0x7118, new TRegister_Mega(page4, 0x7118, false, "Напряжение 100мВ - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x711A, new TRegister_Mega(page4, 0x711A, false, "Сопротивление(4-проводное) 4000Ом - Коэффициент", ERegValueType.Float32, 0.08085409f, ERegVisionType.Float));
            page4.Registers.Add(0x711C, new TRegister_Mega(page4, 0x711C, false, "Сопротивление(4-проводное) 4000Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x711E, new TRegister_Mega(page4, 0x711E, false, "Сопротивление(4-проводное) 400Ом - Коэффициент", ERegValueType.Float32, 0.01010676f, ERegVisionType.Float));
            page4.Registers.Add(0x7120, new TRegister_Mega(page4, 0x7120, false, "Сопротивление(4-проводное) 400Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x7122, new TRegister_Mega(page4, 0x7122, false, "Сопротивление(3-проводное) 4000Ом - Коэффициент", ERegValueType.Float32, 0.08085409f, ERegVisionType.Float));
            page4.Registers.Add(0x7124, new TRegister_Mega(page4, 0x7124, false, "Сопротивление(3-проводное) 4000Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x7126, new TRegister_Mega(page4, 0x7126, false, "Сопротивление(3-проводное) 400Ом - Коэффициент", ERegValueType.Float32, 0.01010676f, ERegVisionType.Float));
            page4.Registers.Add(0x7128, new TRegister_Mega(page4, 0x7128, false, "Сопротивление(3-проводное) 400Ом - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page4.Registers.Add(0x712A, new TRegister_Mega(page4, 0x712A, false, "Термосопротивление холодного спая - Коэффициент", ERegValueType.Float32, 0.06561379f, ERegVisionType.Float));
            page4.Registers.Add(0x712C, new TRegister_Mega(page4, 0x712C, false, "Термосопротивление холодного спая - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            // The two values at 0x712E and 0x7130 are marked only for a resistance input whose
            // range low byte is 0, together with the 4-wire 4000 Ohm pair.
            page4.Registers.Add(0x712E, new TRegister_Mega(page4, 0x712E, false, "Компенсация нелинейности измерения сопративления - 0-4000 Ом", ERegValueType.Float32, 400000f, ERegVisionType.Float)
            { ToolTip = "Значение паразиного сопративления" });
            page4.Registers.Add(0x7130, new TRegister_Mega(page4, 0x7130, false, "Компенсация нелинейности измерения сопративления - 0-400 Ом", ERegValueType.Float32, 8100000f,  ERegVisionType.Float)
            { ToolTip = "Значение паразиного сопративления" });

            // Added at index 7. Child 0 of 0x7200, the low byte, is the output type, 0 current and
            // 1 voltage, read by ChangeHightlightAnalogOutput and CalcDefoultOutputDiapoze.
            IPage page5 = new TPage(this, 0x03, 0x10, false, true, "{F}: аналоговый выход");
            page5.NeedRead += new PageReadDelegate(Page_NeedRead);
            page5.NeedWrite += new PageWriteDelegate(Page_NeedWrite_factory);
            TRegister_Parent reg7200 = new TRegister_Parent(page5, 0x7200);
            page5.Registers.Add(0x7200, reg7200.AddChild(new TRegister_Child(page5, reg7200, 0x0000, 8, false, "Тип аналогового выхода", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("Напряжение", (Byte)1)) as TRegister_Child));
            // The DAC gain and offset pairs are one-word registers from 0x7202 to 0x7209, followed
            // by float coefficient and offset pairs from 0x720A. ChangeHightlightAnalogOutput
            // marks, in both groups, the pair that belongs to the selected output range.
            page5.Registers.Add(0x7202, new TRegister_Simply(page5, 0x7202, false, "ЦАП - Ток 20мА - Усиление", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7203, new TRegister_Simply(page5, 0x7203, false, "ЦАП - Ток 20мА - Смещение", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7204, new TRegister_Simply(page5, 0x7204, false, "ЦАП - Ток 5мА - Усиление", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7205, new TRegister_Simply(page5, 0x7205, false, "ЦАП - Ток 5мА - Смещение", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7206, new TRegister_Simply(page5, 0x7206, false, "ЦАП - Напряжение 5В - Усиление", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7207, new TRegister_Simply(page5, 0x7207, false, "ЦАП - Напряжение 5В - Смещение", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7208, new TRegister_Simply(page5, 0x7208, false, "ЦАП - Напряжение 10В - Усиление", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x7209, new TRegister_Simply(page5, 0x7209, false, "ЦАП - Напряжение 10В- Смещение", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Numeric));
            page5.Registers.Add(0x720A, new TRegister_Mega(page5, 0x720A, false, "Внутренняя - Ток 20мА - Коэффициент", ERegValueType.Float32, 2730.625f, ERegVisionType.Float));
            page5.Registers.Add(0x720C, new TRegister_Mega(page5, 0x720C, false, "Внутренняя - Ток 20мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page5.Registers.Add(0x720E, new TRegister_Mega(page5, 0x720E, false, "Внутренняя - Ток 5мА - Коэффициент", ERegValueType.Float32, 3276.75f, ERegVisionType.Float));
            page5.Registers.Add(0x7210, new TRegister_Mega(page5, 0x7210, false, "Внутренняя - Ток 5мА - Смещение", ERegValueType.Float32, 0f, ERegVisionType.Float));
            page5.Registers.Add(0x7212, new TRegister_Mega(page5, 0x7212, false, "Внутренняя - Напряжение 5В - Коэффициент", ERegValueType.Float32, 11915.45f, ERegVisionType.Float));
            page5.Registers.Add(0x7214, new TRegister_Mega(page5, 0x7214, false, "Внутренняя - Напряжение 5В - Смещение", ERegValueType.Float32, 0.00390625f, ERegVisionType.Float));
            page5.Registers.Add(0x7216, new TRegister_Mega(page5, 0x7216, false, "Внутренняя - Напряжение 10В - Коэффициент", ERegValueType.Float32, 5957.727f, ERegVisionType.Float));
            page5.Registers.Add(0x7218, new TRegister_Mega(page5, 0x7218, false, "Внутренняя - Напряжение 10В- Смещение", ERegValueType.Float32, 0.00390625f, ERegVisionType.Float));

            // Added at index 8. FactoryNumber reads its 0x7F08 register. The defaults for the
            // production date and the serial number are computed below from the clock at
            // construction.
            IPage page6 = new TPage(this, 0x03, 0x10, false, true, "{F}: идентификация");
            page6.NeedRead += new PageReadDelegate(Page_NeedRead);
            page6.NeedWrite += new PageWriteDelegate(Page_NeedWrite_factory);
            page6.Registers.Add(0x7F00, new TRegister_Simply(page6, 0x7F00, false, "Производитель", ERegValueType.UInt16, (UInt16)0x3D, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Pelravio", (UInt16)0x3D)) as TRegister_Simply);

            page6.Registers.Add(0x7F01, new TRegister_Simply(page6, 0x7F01, false, "Тип", ERegValueType.UInt16, (UInt16)(0x0A), ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("CS-A", (UInt16)(0x0A)))
                .AddComboBoxValue(new ComboBoxValue("CS-AEx", (UInt16)(0x10B))) as TRegister_Simply);
            // Packs the current date into one word: day in bits 0 to 4, month in bits 5 to 8 and
            // the year minus 2000 in bits 9 to 15. For example day 31 fills the low bits with
            // 0x1F, and month 12 adds 12 << 5 = 0x180.
            UInt16 dt = 0;
            dt |= Convert.ToByte(DateTime.Now.Day);
            dt |= (UInt16)(Convert.ToByte(DateTime.Now.Month) << 5);
            // Convert.ToByte throws OverflowException when the year difference lies outside 0 to
            // 255, and only seven bits remain above bit 8 after the cast to UInt16.
            dt |= (UInt16)(Convert.ToByte(((Int16)DateTime.Now.Year) - 2000) << 9);
            // Default serial number built as text: two-digit month, two-digit year offset and four
            // zeros, then parsed. Month 9 with year offset 12 gives "09120000", the number
            // 9120000; FactoryNumber pads it back to eight digits and restores the leading zero.
            UInt32 fn = Convert.ToUInt32(DateTime.Now.Month.ToString("00") + (DateTime.Now.Year - 2000).ToString("00") + "0000");
            page6.Registers.Add(0x7F08, new TRegister_Mega(page6, 0x7F08, false, "Заводской номер", ERegValueType.UInt32, fn, ERegVisionType.FNumberUInt32));
            page6.Registers.Add(0x7F0A, new TRegister_Simply(page6, 0x7F0A, false, "Дата изготовления", ERegValueType.UInt16, dt, ERegVisionType.Date));
            page6.Registers.Add(0x7F0B, new TRegister_Simply(page6, 0x7F0B, false, "Версия метрологически значимой части программы", ERegValueType.UInt16, (UInt16)0x10E, ERegVisionType.Version));
            page6.Registers.Add(0x7F0C, new TRegister_Simply(page6, 0x7F0C, false, "Контрольная сумма метрологически значимой части программы", ERegValueType.UInt16, (UInt16)0x7F6A, ERegVisionType.Hex));
            #endregion

            #region Settings

            // Index 0. Built with function 0x11, the Modbus report server ID request. Its reads go
            // through Page_NeedRead_Identify, and AnalyzeAnswerRTU maps the answer bytes onto keys
            // 0 to 13, because a 0x11 request names no registers.
            IPage pageI = new TPage(this, 0x11, 0x00, true, false, "Идентификатор", false);
            pageI.NeedRead += Page_NeedRead_Identify;
            Pages.Add(pageI);
            // These keys are word positions inside the identification answer, not Modbus register
            // addresses.
            pageI.Registers.Add(0x0000, new TRegister_Simply(pageI, 0x0000, true, "Производитель", ERegValueType.UInt16, (UInt16)0x3D, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Pelravio", (UInt16)0x3D)) as TRegister_Simply);

            pageI.Registers.Add(0x0001, new TRegister_Simply(pageI, 0x0001, true, "Тип", ERegValueType.UInt16, (UInt16)(0x0A), ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("CS-A", (UInt16)(0x0A)))
                .AddComboBoxValue(new ComboBoxValue("CS-AEx", (UInt16)(0x10B))) as TRegister_Simply);

            pageI.Registers.Add(0x0002, new TRegister_Simply(pageI, 0x0002, true, "Версия платы", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version));
            pageI.Registers.Add(0x0003, new TRegister_Simply(pageI, 0x0003, true, "Версия загрузчика", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version));
            // A 32-bit value, so it covers positions 4 and 5 and the next key is 6.
            pageI.Registers.Add(0x0004, new TRegister_Mega(pageI, 0x0004, true, "Версия прошивки", ERegValueType.UInt32, 0u, ERegVisionType.Version));

            // Status word in which each child is a single hidden, alarming bit. Bits 7 and 11 to
            // 14 have no child. The footer view is built from this register.
            TRegister_Parent reg06 = new TRegister_Parent(pageI, 0x0006);
            pageI.Registers.Add(0x0006, reg06.AddChild(new TRegister_Child(pageI, reg06, 0, 1, true, "Устройство функионирует неправильно", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 1, 1, true, "Аналоговый вход функционирует неправильно", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 2, 1, true, "Значение аналогового входа за пределами заводского диапазона ", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 3, 1, true, "Значение аналогового входа за пределами пользовательского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 4, 1, true, "Аналоговый выход функционирует неправильно ", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 5, 1, true, "Значение аналогового выхода за пределами заводского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 6, 1, true, "Значение аналогового выхода за пределами пользовательского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 8, 1, true, "Сетевой таймаут", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 9, 1, true, "Обрыв термопары", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 10, 1, true, "Обрыв датчика холодного спая", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric)
            { IsHidden = true, IsAlarming = true }).AddChild(new TRegister_Child(pageI, reg06, 15, 1, true, "Устройства в режиме загрузки ПО", ERegValueType.Bool, (Byte)0, ERegVisionType.Numeric) { IsHidden = true, IsAlarming = true }));


            // Bits 0 to 9 hold the input type code and bits 10 to 12 the output type code. The
            // 10-bit field holds every listed input code, the largest being 731, and the 3-bit
            // field every output code up to 4.
            TRegister_Parent reg07 = new TRegister_Parent(pageI, 0x0007);
            pageI.Registers.Add(0x0007, reg07.AddChild(new TRegister_Child(pageI, reg07, 0, 10, true, "Тип входа", ERegValueType.UInt16, (UInt16)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток 4-20мА", (UInt16)0))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-20мА", (UInt16)64))
                .AddComboBoxValue(new ComboBoxValue("Ток -20-20мА", (UInt16)128))
                .AddComboBoxValue(new ComboBoxValue("Ток 0-5мА", (UInt16)8))
                .AddComboBoxValue(new ComboBoxValue("Ток -5-5мА", (UInt16)72))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-10В", (UInt16)1))
                .AddComboBoxValue(new ComboBoxValue("Напряжение -0-10В", (UInt16)65))
                .AddComboBoxValue(new ComboBoxValue("Напряжение -5-5В", (UInt16)9))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-5В", (UInt16)73))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-1В", (UInt16)2))
                .AddComboBoxValue(new ComboBoxValue("Напряжение 0-100мВ", (UInt16)10))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(4-проводное) 0-4000Ом", (UInt16)3))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt1000(385)", (UInt16)67))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 1000П(391)", (UInt16)131))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Ni1000(500)", (UInt16)195))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(4-проводное) 0-400Ом", (UInt16)11))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt50(385)", (UInt16)75))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) Pt100(385)", (UInt16)139))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50П(391)", (UInt16)203))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100П(391)", (UInt16)267))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 46П(391)", (UInt16)331))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50М(426)", (UInt16)395))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100М(426)", (UInt16)459))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 53М(426)", (UInt16)523))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 50М(428)", (UInt16)587))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100М(428)", (UInt16)651))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(4-проводное) 100H(617)", (UInt16)715))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(3-проводное) 0-4000Ом", (UInt16)19))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3-проводное) Pt1000(385)", (UInt16)83))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3-проводное) 1000П(391)", (UInt16)147))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Ni1000(500)", (UInt16)211))
                .AddComboBoxValue(new ComboBoxValue("Сопротивление(3 - проводное) 0 - 400Ом", (UInt16)27))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Pt50(385)", (UInt16)91))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) Pt100(385)", (UInt16)155))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50П(391)", (UInt16)219))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100П(391)", (UInt16)283))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 46П(391)", (UInt16)347))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50М(426)", (UInt16)411))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100М(426)", (UInt16)475))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 53М(426)", (UInt16)539))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 50М(428)", (UInt16)603))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100М(428)", (UInt16)667))
                .AddComboBoxValue(new ComboBoxValue("Термосопротивление(3 - проводное) 100H(617)", (UInt16)731))


                .AddComboBoxValue(new ComboBoxValue("Термопара R", (UInt16)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (UInt16)68))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (UInt16)132))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (UInt16)196))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (UInt16)260))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (UInt16)324))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (UInt16)388))
                .AddComboBoxValue(new ComboBoxValue("Термопара A1", (UInt16)452))
                .AddComboBoxValue(new ComboBoxValue("Термопара A2", (UInt16)516))
                .AddComboBoxValue(new ComboBoxValue("Термопара A3", (UInt16)580))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (UInt16)644)) as TRegister_Child
                ).AddChild(new TRegister_Child(pageI, reg07, 10, 3, true, "Тип выхода", ERegValueType.UInt8, (UInt16)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Ток 4-20мА", (Byte)0)).AddComboBoxValue(new ComboBoxValue("Ток 0-20мА", (Byte)2)).AddComboBoxValue(new ComboBoxValue("Ток 0-5мА", (Byte)4)).AddComboBoxValue(new ComboBoxValue("Напряжение 0-5В", (Byte)1)).AddComboBoxValue(new ComboBoxValue("Напряжение 0-10В", (Byte)3)) as TRegister_Child));


            // The serial on this page starts at 0 and is filled from the identification answer.
            // The factory copy at 0x7F08 instead gets the clock-based default.
            pageI.Registers.Add(0x0008, new TRegister_Mega(pageI, 0x0008, true, "Заводской номер", ERegValueType.UInt32, 0u, ERegVisionType.FNumberUInt32));
            pageI.Registers.Add(0x000A, new TRegister_Simply(pageI, 0x000A, true, "Дата изготовления", ERegValueType.UInt16, dt, ERegVisionType.Date));
            pageI.Registers.Add(0x000B, new TRegister_Simply(pageI, 0x000B, true, "Версия метрологически значимой части программы", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version));
            pageI.Registers.Add(0x000C, new TRegister_Simply(pageI, 0x000C, true, "Контрольная сумма метрологически значимой части программы", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Hex));
            pageI.Registers.Add(0x000D, new TRegister_Simply(pageI, 0x000D, true, "Версия реализации ModbusRTU/TCP протокола", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version));
            
            // Index 1. Writes go through Page_NeedWrite_config, which sends a single-register
            // write to 0x3FF0 before each page write. AnalyzeAnswerRTU treats any request that
            // includes 0x4000 as belonging to this page.
            IPage pageIC = new TPage(this, 0x03, 0x10, false, false, "Интерфейс");
            pageIC.NeedRead += new PageReadDelegate(Page_NeedRead);
            pageIC.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);
            Pages.Add(pageIC);
            // The baud rate is stored as a 32-bit value in words 0x4000 and 0x4001, so parity and
            // stop bits start at 0x4002.
            pageIC.Registers.Add(0x4000, new TRegister_Mega(pageIC, 0x4000, false, "Скорость", ERegValueType.UInt32, 115200u, ERegVisionType.ComboBox)
               .AddComboBoxValue(new ComboBoxValue("1200", 1200u))
               .AddComboBoxValue(new ComboBoxValue("2400", 2400u))
               .AddComboBoxValue(new ComboBoxValue("4800", 4800u))
               .AddComboBoxValue(new ComboBoxValue("9600", 9600u))
               .AddComboBoxValue(new ComboBoxValue("19200", 19200u))
               .AddComboBoxValue(new ComboBoxValue("38400", 38400u))
               .AddComboBoxValue(new ComboBoxValue("57600", 57600u))
               .AddComboBoxValue(new ComboBoxValue("115200", 115200u))
               .AddComboBoxValue(new ComboBoxValue("230400", 230400u)) as TRegister_Mega);

           

            TRegister_Parent reg4002 = new TRegister_Parent(pageIC, 0x4002);
            // Low byte parity and high byte stop bits, each an 8-bit child.
            pageIC.Registers.Add(0x4002, reg4002.AddChild(new TRegister_Child(pageIC, reg4002, 0x00, 8, false, "Паритет", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("нет", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("нечёт.", (Byte)2))
                .AddComboBoxValue(new ComboBoxValue("чёт.", (Byte)3)) as TRegister_Child
                ).AddChild(new TRegister_Child(pageIC, reg4002, 0x08, 8, false, "Стоп бит", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("один", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("два", (Byte)2)) as TRegister_Child));


            TRegister_Parent reg4003 = new TRegister_Parent(pageIC, 0x4003);
            // Only the low byte is defined: a pause of 2.5 characters after sending, off or on.
            pageIC.Registers.Add(0x4003, reg4003.AddChild(new TRegister_Child(pageIC, reg4003, 0x00, 8, false, "Пауза 2.5 символа после отправки данных", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child));

            // Milliseconds as a 32-bit value in words 0x4004 and 0x4005, so the address word is
            // 0x4006.
            pageIC.Registers.Add(0x4004, new TRegister_Mega(pageIC, 0x4004, false, "Сетевой таймаут, мс", ERegValueType.UInt32, 1000u, ERegVisionType.Numeric) { ToolTip = "При отсутствии запросов от ведущего указанного количества мс, устройство переходит в состояние Сетевого таймаута" });

            TRegister_Parent reg4006 = new TRegister_Parent(pageIC, 0x4006);
            // Only the low byte is defined. AnalyzeAnswerRTU reads this child after a write that
            // includes 0x4000 and passes it to OnNeedChangeAddres.
            pageIC.Registers.Add(0x4006, reg4006.AddChild(new TRegister_Child(pageIC, reg4006, 0x0, 8, false, "Modbus адрес", ERegValueType.UInt8, (Byte)1, ERegVisionType.Numeric)));
            #endregion

            #region AnalogInput
            // Index 2. Two read handlers are attached in this order: analoginput_needread queues a
            // read of 0x7100 without sending, then Page_NeedRead queues the page's own read and
            // calls StartSend. Multicast delegates run in subscription order, so the input type
            // request is queued first and both leave together. The Events region later also adds
            // readScalling and writeScalling to this page.
            IPage pageAI = new TPage(this, 0x03, 0x10, false, false, "Аналоговый вход");
            pageAI.NeedRead += new PageReadDelegate(this.analoginput_needread);
            pageAI.NeedRead += new PageReadDelegate(Page_NeedRead);
            pageAI.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);
            Pages.Add(pageAI);

            // A second copy of 0x1000 from the inputs/outputs page, so that this page also holds
            // the live input value.
            pageAI.Registers.Add(0x1000, new TRegister_Mega(pageAI, 0x1000, true, "Значение аналогово входа", ERegValueType.Float32, 0f, ERegVisionType.Float));

            // Range word of the analog input. These three choices are replaced by
            // CalcInputDiapasones whenever the input type at 0x7100 changes. Its low byte selects
            // the calibration pair in ChangeHightlightAnalogInput and, together with the high
            // byte, the default limits in CalcDefoultInputDiapazone.
            TRegister_Simply reg4100 = new TRegister_Simply(pageAI, 0x4100, false, "Диапазон токового входа", ERegValueType.UInt16, (UInt16)0, ERegVisionType.ComboBox);
            pageAI.Registers.Add(0x4100, reg4100.AddComboBoxValue(new ComboBoxValue("4-20мА", (UInt16)0))
                .AddComboBoxValue(new ComboBoxValue("0-20мА", (UInt16)256))
                .AddComboBoxValue(new ComboBoxValue("-20-20мА", (UInt16)512)) as TRegister_Simply);

            // Low byte ADC rate. The high byte is a hidden child whose header and choices
            // CalcInputDiapasones fills only for a thermocouple input.
            TRegister_Parent reg4101 = new TRegister_Parent(pageAI, 0x4101, true);
            pageAI.Registers.Add(0x4101, reg4101.AddChild((new TRegister_Child(pageAI, reg4101, 0x0000, 8, false, "Частота измерения АЦП", ERegValueType.UInt8, (Byte)1, ERegVisionType.ComboBox))
                .AddComboBoxValue(new ComboBoxValue("470 Гц", (Byte)1))
                .AddComboBoxValue(new ComboBoxValue("242 Гц", (Byte)2))
                .AddComboBoxValue(new ComboBoxValue("123 Гц", (Byte)3))
                .AddComboBoxValue(new ComboBoxValue("62 Гц", (Byte)4))
                .AddComboBoxValue(new ComboBoxValue("50 Гц", (Byte)5))
                .AddComboBoxValue(new ComboBoxValue("39 Гц", (Byte)6))
                .AddComboBoxValue(new ComboBoxValue("33.2 Гц", (Byte)7))
                .AddComboBoxValue(new ComboBoxValue("19.6 Гц", (Byte)8))
                .AddComboBoxValue(new ComboBoxValue("16.7 Гц", (Byte)9))
                .AddComboBoxValue(new ComboBoxValue("16.7 Гц(фильтрация помехи 50Гц)", (Byte)10))
                .AddComboBoxValue(new ComboBoxValue("12.5 Гц", (Byte)11))
                .AddComboBoxValue(new ComboBoxValue("10 Гц", (Byte)12))
                .AddComboBoxValue(new ComboBoxValue("8.33 Гц", (Byte)13))
                .AddComboBoxValue(new ComboBoxValue("6.25 Гц", (Byte)14))
                .AddComboBoxValue(new ComboBoxValue("4.17 Гц", (Byte)15)) as TRegister_Child).AddChild(new TRegister_Child(pageAI, reg4101, 0x0008, 8, false, "", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }));

            // The user range limits start with no value. CalcDefoultInputDiapazone fills them from
            // the range, and CalcOutputScaling reads both as floats.
            pageAI.Registers.Add(0x4102, new TRegister_Mega(pageAI, 0x4102, false, "Пользовательский диапазон - минимум", ERegValueType.Float32, null, ERegVisionType.Float) { ToolTip = "* При выходе значения за предел пользовательского диапазона - будет сформирован соответствующий бит статуса ошибки\r\n* Возможность задавать выходу значение ошибки при выходе входа за предел диапазона\r\n* Участвует в расчтёте масштабируемых коэффициентов, при управлении выхода от входа" });
            pageAI.Registers.Add(0x4104, new TRegister_Mega(pageAI, 0x4104, false, "Пользовательский диапазон - максимум", ERegValueType.Float32, null, ERegVisionType.Float));
            pageAI.Registers.Add(0x4106, new TRegister_Mega(pageAI, 0x4106, false, "Коэффициент фильтрации", ERegValueType.Float32, 1f, ERegVisionType.Float, true) { ToolTip = "Чем меньше значение, тем сильнее фильтрация" });
            
            // A range change updates the calibration marking, and an input type change rebuilds
            // the range choices. CalcDefoultInputDiapazone is hooked to 0x4100 later, in the
            // Events region.
            reg4100.OnValueChanged += new RegisterValueChangedDelegate(this.ChangeHightlightAnalogInput);
            // Child 0 of the 0x7100 parent on the {F} analog input page, which is the input type.
            reg710D.Childs[0].OnValueChanged += new RegisterValueChangedDelegate(CalcInputDiapasones);
            #endregion

            #region AnalogOutput

            // Index 3. As on page 2, analogoutput_needread is attached before Page_NeedRead, so
            // its extra 0x7200 read is queued ahead of the page's own read and leaves with the
            // same StartSend. That extra read is added only for a request starting at 0x1002.
            IPage pageAO = new TPage(this, 0x03, 0x10, false, false, "Аналоговый выход");
            pageAO.NeedRead += new PageReadDelegate(this.analogoutput_needread);
            pageAO.NeedRead += new PageReadDelegate(Page_NeedRead);
            pageAO.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);

            // pages is the same list that Pages returns, so this still appends at index 3.
            pages.Add(pageAO);
            // The live output value, also held on page 5. CalcAnalogOutputControl makes it
            // writable only in manual mode.
            pageAO.Registers.Add(0x1002, new TRegister_Mega(pageAO, 0x1002, true, "Значение аналогово выхода", ERegValueType.Float32, 0f, ERegVisionType.Float, false, true));
            pageAO.Registers.Add(0x1010, new TRegister_Mega(pageAO, 0x1010, true, "Значение на выходе", ERegValueType.Float32, 0f, ERegVisionType.Float)
            { ToolTip = "Значение после применения масштабирующих коэффициентов" });

            // Low byte control mode (0 off, 1 manual, 2 from input), high byte output range. The
            // range choices given here are the current ones, and ChangeHightlightAnalogOutput
            // rebuilds them when the output type changes.
            TRegister_Parent reg4200 = new TRegister_Parent(pageAO, 0x4200);
            pageAO.Registers.Add(0x4200, reg4200.AddChild(new TRegister_Child(pageAO, reg4200, 0x0000, 8, false, "Управление", ERegValueType.UInt8, (Byte)2, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Отключён", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("Ручное управление", (Byte)1))
                .AddComboBoxValue(new ComboBoxValue("Управление от входа", (Byte)2)) as TRegister_Child
                ).AddChild(new TRegister_Child(pageAO, reg4200, 0x0008, 8, false, "Диапазон токового выхода", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("4-20мА", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("0-20мА", (Byte)1))
                .AddComboBoxValue(new ComboBoxValue("0-5мА", (Byte)2)) as TRegister_Child));

            TRegister_Parent reg4201 = new TRegister_Parent(pageAO, 0x4201, true);
            // Bit 0 turns scaling on; bit 1 selects the safe state on a network timeout.
            pageAO.Registers.Add(0x4201, reg4201.AddChild(new TRegister_Child(pageAO, reg4201, 0x0000, 1, false, "Применять масштабирование", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child
                ).AddChild(new TRegister_Child(pageAO, reg4201, 0x0001, 1, false, "Переход в безопасное состояние", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child));
            reg4201.Childs[1].ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение безопасного состояния";

            TRegister_Parent reg4202 = new TRegister_Parent(pageAO, 0x4202, true);
            // The error triggers sit at bits 1 to 3, and bit 0 has no child. Childs[0] is
            // therefore bit 1, so the tooltip and visibility code count from 0 while the bits
            // start at 1.
            pageAO.Registers.Add(0x4202, reg4202.AddChild(new TRegister_Child(pageAO, reg4202, 0x0001, 1, false, "Переход к значению ошибки - вход недействителен", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageAO, reg4202, 0x0002, 1, false, "Переход к значению ошибки - вход вне заводского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageAO, reg4202, 0x0003, 1, false, "Переход к значению ошибки - вход вне пользовательского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child));

            reg4202.Childs[0].ToolTip = "Если значение входа недействительно, то на выход устанавливается значение ошибки";
            reg4202.Childs[1].ToolTip = "Если значение входа за пределами заводского диапазона, то на выход устанавливается значение ошибки";
            reg4202.Childs[2].ToolTip = "Если значение входа за пределами пользовательского диапазона, то на выход устанавливается значение ошибки";

            // Safe value and error value, both hidden until CalcAnalogOutputControl shows the one
            // that fits the mode.
            pageAO.Registers.Add(0x4204, new TRegister_Mega(pageAO, 0x4204, false, "Значение безопасного состояния", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            pageAO.Registers.Add(0x4206, new TRegister_Mega(pageAO, 0x4206, false, "Значение ошибки", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            // Scaling factor and offset, computed by CalcOutputScaling from the input and output
            // user ranges and sent by writeScalling in a frame of their own. They are shown only
            // while scaling is on.
            pageAO.Registers.Add(0x4208, new TRegister_Mega(pageAO, 0x4208, true, "Масштабирование - коэффициент", ERegValueType.Float32, 1f, ERegVisionType.Float, true) { IsHidden = true});
            pageAO.Registers.Add(0x420A, new TRegister_Mega(pageAO, 0x420A, true, "Масштабирование - смещение", ERegValueType.Float32, 0f, ERegVisionType.Float, true) { IsHidden = true });
            // Output user range limits, with no value until CalcDefoultOutputDiapoze fills them
            // from the output type and range.
            pageAO.Registers.Add(0x420C, new TRegister_Mega(pageAO, 0x420C, false, "Пользовательский диапазон - минимум", ERegValueType.Float32, null, ERegVisionType.Float));
            pageAO.Registers.Add(0x420E, new TRegister_Mega(pageAO, 0x420E, false, "Пользовательский диапазон - максимум", ERegValueType.Float32, null, ERegVisionType.Float));
            
            // A mode change sets visibility. A change of range or of output type re-marks the
            // calibration registers on page 7. The scaling flag shows or hides the factor and
            // offset.
            reg4200.Childs[0].OnValueChanged += new RegisterValueChangedDelegate(CalcAnalogOutputControl);
            reg4200.Childs[1].OnValueChanged += new RegisterValueChangedDelegate(ChangeHightlightAnalogOutput);
            reg7200.Childs[0].OnValueChanged += new RegisterValueChangedDelegate(ChangeHightlightAnalogOutput);
            reg4201.Childs[0].OnValueChanged += new RegisterValueChangedDelegate(ChangeScallingVisibility);
            #endregion

            #region DiscreteOutput

            // Index 4.
            IPage pageDO = new TPage(this, 0x03, 0x10, false, false, "Дискретный выход");
            pageDO.NeedRead += new PageReadDelegate(Page_NeedRead);
            pageDO.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);
            pages.Add(pageDO);
            pageDO.Registers.Add(0x1004, new TRegister_Simply(pageDO, 0x1004, true, "Значение дискретного выхода", ERegValueType.UInt16, (UInt16)0, ERegVisionType.ComboBox, false, true)
            .AddComboBoxValue(new ComboBoxValue("False", (UInt16)0)).AddComboBoxValue(new ComboBoxValue("True", (UInt16)1)) as TRegister_Simply);

            // Low byte control mode 0 to 4. Bit 8 inverts the output, bit 9 enables the safe state
            // and bit 15 holds the safe value.
            TRegister_Parent reg4300 = new TRegister_Parent(pageDO, 0x4300);
            pageDO.Registers.Add(0x4300, reg4300.AddChild(new TRegister_Child(pageDO, reg4300, 0x0000, 8, false, "Управление", ERegValueType.UInt8, (Byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("Отключён", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("Ручное управление", (Byte)1))
                    .AddComboBoxValue(new ComboBoxValue("Управление от входа", (Byte)2))
                    .AddComboBoxValue(new ComboBoxValue("Управление от выхода", (Byte)3))
                    .AddComboBoxValue(new ComboBoxValue("Сигнализация ошибки", (Byte)4)) as TRegister_Child
                    ).AddChild(new TRegister_Child(pageDO, reg4300, 0x0008, 1, false, "Инверсия выхода", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child
                    ).AddChild(new TRegister_Child(pageDO, reg4300, 0x0009, 1, false, "Переход в безопасное состояние", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4300, 0x000F, 1, false, "Значение безопасного состояния", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child));
            reg4300.Childs[2].ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение безопасного состояния";


            TRegister_Parent reg4301 = new TRegister_Parent(pageDO, 0x4301);
            // One bit per error source. Bit 7 has no child, so Childs[7] is bit 8, the network
            // timeout.
            pageDO.Registers.Add(0x4301, reg4301.AddChild(new TRegister_Child(pageDO, reg4301, 0x0000, 1, false, "Переход к значению ошибки - общая ошибка", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0001, 1, false, "Переход к значению ошибки - входа недействителен", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0002, 1, false, "Переход к значению ошибки - вход вне заводского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0003, 1, false, "Переход к значению ошибки - вход вне пользовательского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0004, 1, false, "Переход к значению ошибки - выход недействителен", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0005, 1, false, "Переход к значению ошибки - выход вне заводского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0006, 1, false, "Переход к значению ошибки - выход вне пользовательского диапазона", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child).AddChild(new TRegister_Child(pageDO, reg4301, 0x0008, 1, false, "Переход к значению ошибки - сетевой таймаут", ERegValueType.Bool, (Byte)0, ERegVisionType.ComboBox) { IsHidden = true }
                    .AddComboBoxValue(new ComboBoxValue("False", (Byte)0))
                    .AddComboBoxValue(new ComboBoxValue("True", (Byte)1)) as TRegister_Child));
            reg4301.Childs[0].ToolTip = "Если устройство функционирует неправильно, то на выход устанавливается значение ошибки";
            reg4301.Childs[1].ToolTip = "Если значение входа недействительно, то на выход устанавливается значение ошибки";
            reg4301.Childs[2].ToolTip = "Если значение входа за пределами заводского диапазона, то на выход устанавливается значение ошибки";
            reg4301.Childs[3].ToolTip = "Если значение входа за пределами пользовательского диапазона, то на выход устанавливается значение ошибки";
            reg4301.Childs[4].ToolTip = "Если значение аналогового выхода недействительно, то на цифровой выход устанавливается значение ошибки";
            reg4301.Childs[5].ToolTip = "Если значение аналогового выхода за пределами заводского, то на цифровой выход устанавливается значение ошибки";
            reg4301.Childs[6].ToolTip = "Если значение аналогового выхода за пределами пользовательского, то на цифровой выход устанавливается значение ошибки";
            reg4301.Childs[7].ToolTip = "При возникновение сетевого таймаута по RS-485, на выход устанавливается значение ошибки";
            // Thresholds for switching to 1 and to 0. CalcDiscreteOutputControl shows them only in
            // modes 2 and 3, where the output follows the input or the analog output.
            pageDO.Registers.Add(0x4302, new TRegister_Mega(pageDO, 0x4302, false, "Значение установки в 1", ERegValueType.Float32, 0f, ERegVisionType.Float) { IsHidden = true });
            pageDO.Registers.Add(0x4304, new TRegister_Mega(pageDO, 0x4304, false, "Значение сброса в 0", ERegValueType.Float32, 0f, ERegVisionType.Float) { IsHidden = true });
            (pageDO.Registers[0x4302] as TRegister_Mega).ToolTip = "Значение аналоговых входа или выхода, при котором цифровой выход переходит в состояние логической 1";
            (pageDO.Registers[0x4304] as TRegister_Mega).ToolTip = "Значение аналоговых входа или выхода, при котором цифровой выход переходит в состояние логического 0";

            // Dispose removes this handler through Pages[4], which is this page.
            reg4300.Childs[0].OnValueChanged += new RegisterValueChangedDelegate(CalcDiscreteOutputControl);
              #endregion

            #endregion

            #region AddPages

            // Adding the four {F} pages last puts them at indices 5 to 8, after the five pages
            // already added.
            Pages.Add(page3);
            Pages.Add(page4);
            Pages.Add(page5);
            Pages.Add(page6);
            #endregion
            #region Events

            (Pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged += new RegisterValueChangedDelegate(CalcDefoultInputDiapazone);
            (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged += new RegisterValueChangedDelegate(CalcDefoultOutputDiapoze);
            (Pages[2].Registers[0x4102] as TRegister_Mega).OnValueChanged += new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[2].Registers[0x4104] as TRegister_Mega).OnValueChanged += new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[3].Registers[0x420C] as TRegister_Mega).OnValueChanged += new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[3].Registers[0x420E] as TRegister_Mega).OnValueChanged += new RegisterValueChangedDelegate(CalcOutputScaling);

            // Pages 2 and 3 each gain writeScalling and readScalling on top of their own handlers,
            // and each of the two checks the offset before acting. The four limit registers
            // subscribed just above all feed CalcOutputScaling, so a change to either range
            // recomputes the factor and offset.
            Pages[2].NeedWrite += new PageWriteDelegate(writeScalling);
            Pages[3].NeedWrite += new PageWriteDelegate(writeScalling);
            Pages[2].NeedRead += new PageReadDelegate(readScalling);
            Pages[3].NeedRead += new PageReadDelegate(readScalling);
            #endregion

           
            // The views take register objects directly and so show the same instances that the
            // handlers update. Here Pages[5] is the {F} inputs/outputs page, 6 analog input, 7
            // analog output and 4 discrete output.
            vfooter = new View.CS.VFoot(Pages[0].Registers[0x0006]);
            vheader = new View.CS.VHead(this, Pages[2].Registers[0x1000] as IRegisterVision, Pages[5].Registers[0x1008] as IRegisterVision, Pages[5].Registers[0x100A] as IRegisterVision, (Pages[6].Registers[0x7100] as TRegister_Parent).Childs[0], Pages[2].Registers[0x4100] as TRegister_Simply, Pages[3].Registers[0x1010] as IRegisterVision, Pages[3].Registers[0x1002] as IRegisterVision, (Pages[7].Registers[0x7200] as TRegister_Parent).Childs[0], (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1], Pages[4].Registers[0x1004] as IRegisterVision, (Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0]);
            // Both stop notifications run Driver_onStop, which re-enables read events and clears
            // all marking.
            onStop += new SenderDelegate(Driver_onStop);
            onNeedStop += new SenderDelegate(Driver_onStop);
            // In factory mode the selector handlers run once now with the default values, so
            // choice lists, visibility, marking and default limits are set up before the first
            // read. Outside factory mode they wait for the first value change.
            if (Settings.IsFactory)
            {
                (Pages[2].Registers[0x4100] as TRegister_Simply).CallOnValueChanged();
                (Pages[6].Registers[0x7100] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].CallOnValueChanged();
                (Pages[7].Registers[0x7200] as TRegister_Parent).Childs[0].CallOnValueChanged();
                (Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].CallOnValueChanged();
            }
              
            // The polling loop reads this page on each idle cycle.
            CurrentPage = Pages[0];
        }

        #region CalculateRegVisible
        /// <summary>
        /// Removes the subscriptions made in the constructor, finding each register through the
        /// same page indices. Removing a newly created delegate works because two delegates with
        /// the same target and method compare equal. It needs all nine pages in place, since it
        /// indexes up to Pages[8].
        /// </summary>
        public void Dispose()
        {
            onStop -= new SenderDelegate(Driver_onStop);
            onNeedStop -= new SenderDelegate(Driver_onStop);

            //Расчитывать диапазон Analog Output
            (Pages[2].Registers[0x4102] as TRegister_Mega).OnValueChanged -= new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[2].Registers[0x4104] as TRegister_Mega).OnValueChanged -= new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[3].Registers[0x420C] as TRegister_Mega).OnValueChanged -= new RegisterValueChangedDelegate(CalcOutputScaling);
            (Pages[3].Registers[0x420E] as TRegister_Mega).OnValueChanged -= new RegisterValueChangedDelegate(CalcOutputScaling);

            // The scaling hooks of the analog input and analog output pages.
            Pages[2].NeedWrite -= new PageWriteDelegate(writeScalling);
            Pages[3].NeedWrite -= new PageWriteDelegate(writeScalling);
            Pages[2].NeedRead -= new PageReadDelegate(readScalling);
            Pages[3].NeedRead -= new PageReadDelegate(readScalling);

            (Pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged -= new RegisterValueChangedDelegate(CalcDefoultInputDiapazone);
            (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged -= new RegisterValueChangedDelegate(CalcDefoultOutputDiapoze);
            (Pages[4].Registers[0x4300] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(CalcDiscreteOutputControl);

            // Page 4 is the discrete output page.
            Pages[4].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[4].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_config);


            (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(CalcAnalogOutputControl);
            (Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].OnValueChanged -= new RegisterValueChangedDelegate(ChangeHightlightAnalogOutput);
            (Pages[7].Registers[0x7200] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(ChangeHightlightAnalogOutput);
            (Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(ChangeScallingVisibility);

            // Page 3 had analogoutput_needread and Page_NeedRead, page 2 analoginput_needread and
            // Page_NeedRead.
            Pages[3].NeedRead -= new PageReadDelegate(this.analogoutput_needread);
            Pages[3].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[3].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_config);

            (Pages[2].Registers[0x4100] as TRegister_Simply).OnValueChanged -= new RegisterValueChangedDelegate(this.ChangeHightlightAnalogInput);
            (Pages[6].Registers[0x7100] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(CalcInputDiapasones);

            Pages[2].NeedRead -= new PageReadDelegate(this.analoginput_needread);
            Pages[2].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[2].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_config);

            // Page 1 is the interface page.
            Pages[1].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[1].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_config);

            Pages[0].NeedRead -= new PageReadDelegate(Page_NeedRead_Identify);

            // Pages 5 to 8 are the {F} pages, all of which used Page_NeedRead and
            // Page_NeedWrite_factory.
            Pages[6].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[7].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[5].NeedRead -= new PageReadDelegate(Page_NeedRead);
            Pages[8].NeedRead -= new PageReadDelegate(Page_NeedRead);

            Pages[6].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_factory);
            Pages[7].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_factory);
            Pages[5].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_factory);
            Pages[8].NeedWrite -= new PageWriteDelegate(Page_NeedWrite_factory);


            // After this line, answers are no longer passed to AnalyzeAnswerRTU.
            onAnswer -= new PackAnswerDelegate(AnalyzeAnswerRTU);
        }

        #region AnalogInput
        /// <summary>
        /// Queues a read, with function 0x03, of one register at 0x7100, the input type word,
        /// whatever block the page asked for. It does not call StartSend and relies on the
        /// Page_NeedRead handler attached after it. Frame bytes: address, function, start 0x7100
        /// high byte then low byte, count 1.
        /// </summary>
        private void analoginput_needread(byte function, ushort offset, ushort count_regs)
        {
            AddPackToList(GeneratePack(new byte[] { Addres, 0x03, 0x71, 0x00, 0x00, 0x01 }));
        }

        /// <summary>
        /// Marks which calibration pair on the {F} analog input page applies to the current
        /// selection. The chosen pair gets IsOpacity false and every other coefficient gets true.
        /// The choice depends on the input type, the low byte of 0x7100, and on the low byte of the
        /// range word 0x4100, which names one of up to four ranges within that type, matching the
        /// values that CalcInputDiapasones offers.
        /// </summary>
        private void ChangeHightlightAnalogInput(object sender, object value)
        {
            IPage pageAI = Pages[2];
            IPage pageIO = Pages[6];

            TRegister_Simply reg4100 = pageAI.Registers[0x4100] as TRegister_Simply;
            TRegister_Parent reg710D = pageIO.Registers[0x7100] as TRegister_Parent;
            // Only the low byte counts. For a current input, the range 0x0101 (-5 to 5 mA) gives
            // iotype 1, the 5 mA pair, the same as 0x0001.
            Byte iotype = (Byte)((UInt16)reg4100.Value & 0x00FF);
            
            switch (iotype)
            {
                // Low byte 0: the first range of each type. It is the only branch that handles the
                // thermocouple and sets the cold junction child.
                case 0x00:
                    // The unboxing cast needs the child value to be a boxed Byte; any other type
                    // throws InvalidCastException.
                    switch ((Byte)reg710D.Childs[0].Value)
                    {
                        // Current, low byte 0 (4-20, 0-20 or -20 to 20 mA): marks the 20 mA pair
                        // 0x7102/0x7104.
                        case 0: // ток
                            reg710D.Childs[1].IsOpacity = true;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = false;
                            break;
                        // Voltage 10 V type, low byte 0 (0-10 or -10 to 10 V): the 10 V pair
                        // 0x710A/0x710C.
                        case 1:
                            reg710D.Childs[1].IsOpacity = true;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity=true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Voltage 1 V type, low byte 0 (0-1 V): the 1 V pair 0x7112/0x7114.
                        case 2:
                            reg710D.Childs[1].IsOpacity = true;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Resistance codes with low byte 0, the 4-wire 4000 Ohm range and the
                        // sensor codes 0x100, 0x200 and 0x300: the 4-wire 4000 Ohm pair
                        // 0x711A/0x711C, plus both nonlinearity values 0x712E and 0x7130.
                        case 3:
                            reg710D.Childs[1].IsOpacity = true;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Thermocouple: the only case that clears the cold junction child (bits 8
                        // to 15 of 0x7100). It marks the cold junction pair 0x712A/0x712C and the
                        // 100 mV pair 0x7116/0x7118.
                        case 4:
                            reg710D.Childs[1].IsOpacity = false;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Unknown input type: every pair and the cold junction child get true.
                        default:
                            reg710D.Childs[1].IsOpacity = true;
                            (pageIO.Registers[0x7130] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                    }
                    break;
                // Low byte 1: the second range of each type. This branch and the two that follow
                // leave the cold junction child and the nonlinearity values 0x712E/0x7130 as they
                // were.
                case 0x01:
                    switch ((Byte)reg710D.Childs[0].Value) {
                        // Current 0-5 or -5 to 5 mA: the 5 mA pair 0x7106/0x7108.
                        case 0:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Voltage 10 V type, -5 to 5 or 0-5 V: the 5 V pair 0x710E/0x7110.
                        case 1:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Voltage 1 V type, 0-100 mV: the 100 mV pair 0x7116/0x7118.
                        case 2:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // Resistance codes with low byte 1, the 4-wire 400 Ohm range and sensor
                        // codes such as 0x101 or 0x901: the 4-wire 400 Ohm pair 0x711E/0x7120.
                        case 3:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        // The thermocouple and unknown types have no second range, so every pair
                        // gets true.
                        default:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                    }
                    break;
                // Low byte 2 is offered only for resistance, by the 3-wire 4000 Ohm codes 0x002 to
                // 0x302.
                case 0x02:
                    switch ((Byte)reg710D.Childs[0].Value)
                    {
                        // The 3-wire 4000 Ohm pair 0x7122/0x7124.
                        case 3:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        default:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                    }
                    break;
                // Low byte 3 is offered only for resistance, by the 3-wire 400 Ohm codes such as
                // 0x003 and 0xB03.
                case 0x03:
                    switch ((Byte)reg710D.Childs[0].Value)
                    {
                        // The 3-wire 400 Ohm pair 0x7126/0x7128.
                        case 3:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = false;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                        default:
                            (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                            (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                            break;
                    }
                    break;
                // Low bytes above 3 match no range: every pair gets true, and the cold junction
                // child and nonlinearity values are left untouched.
                default:
                    (pageIO.Registers[0x712C] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x712A] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7128] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7126] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7124] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7122] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7120] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x711E] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x711C] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x711A] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7118] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7116] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7114] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7112] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7110] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x710E] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x710C] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x710A] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7108] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7106] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7104] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7102] as IRegisterVision).IsOpacity = true;
                    break;

            }
        }

        /// <summary>
        /// Rebuilds the range choices of 0x4100 and the high-byte choices of 0x4101 for the input
        /// type in child 0 of 0x7100; it runs whenever that child changes. Both headers and both
        /// lists are cleared first, so no choice from the previous type remains. The high byte of
        /// 0x4101 is shown only for a thermocouple, where it selects the cold junction sensor. Each
        /// range code holds the range in its low byte and a variant in its high byte.
        /// </summary>
        private void CalcInputDiapasones(object sender, object value)
        {
            IPage pageAI = Pages[2];
            IPage pageIO = Pages[6];

            TRegister_Simply reg4100 = pageAI.Registers[0x4100] as TRegister_Simply;
            TRegister_Parent reg4101 = pageAI.Registers[0x4101] as TRegister_Parent;
            TRegister_Parent reg710D = pageIO.Registers[0x7100] as TRegister_Parent;
            reg4100.Header = "";
            reg4101.Childs[1].Header = "";
            reg4101.Childs[1].ComboBoxValues.Clear();
            reg4100.ComboBoxValues.Clear();
            // Type codes as in the combo on page 6: 0 current, 1 voltage 10 V, 2 voltage 1 V, 3
            // resistance, 4 thermocouple.
            switch ((Byte)reg710D.Childs[0].Value)//0 - Ток 1 - Напряжение 10В 2 - Напряжение 1В 3 - сопротивление 4 - термопара
            {
                case 0x00: //ток
                    reg4100.Header = "Диапазон токового входа";
                    // Low byte selects the 20 mA or the 5 mA range and high byte the span, so
                    // 0x0100 is 0-20 mA and 0x0101 is -5 to 5 mA.
                    reg4100.AddComboBoxValue(new ComboBoxValue("4-20 мА", (UInt16)0x0000))
                            .AddComboBoxValue(new ComboBoxValue("0-20 мА", (UInt16)0x0100))
                            .AddComboBoxValue(new ComboBoxValue("-20-20 мА", (UInt16)0x0200))
                            .AddComboBoxValue(new ComboBoxValue("0-5 мА", (UInt16)0x0001))
                            .AddComboBoxValue(new ComboBoxValue("-5-5 мА", (UInt16)0x0101));
                    reg4101.Childs[1].IsHidden = true;
                    break;//ток
                case 0x01://напряжение
                    reg4100.Header = "Диапазон входа напряжения";
                    // Same layout for voltage: low byte 0 is the 10 V range and 1 the 5 V range;
                    // 0x0001 is -5 to 5 V and 0x0101 is 0-5 V.
                    reg4100.AddComboBoxValue(new ComboBoxValue("0-10 В", (UInt16)0x0000))
                            .AddComboBoxValue(new ComboBoxValue("-10-10 В", (UInt16)0x0100))
                            .AddComboBoxValue(new ComboBoxValue("-5-5 В", (UInt16)0x0001))
                            .AddComboBoxValue(new ComboBoxValue("0-5 В", (UInt16)0x0101));
                    reg4101.Childs[1].IsHidden = true;
                    break;
                case 0x02:
                    reg4100.Header = "Диапазон входа напряжения";
                    reg4100.AddComboBoxValue(new ComboBoxValue("0-1 В", (UInt16)0x0000))
                            .AddComboBoxValue(new ComboBoxValue("0-100 мВ", (UInt16)0x0001));
                    reg4101.Childs[1].IsHidden = true;
                    break;
                case 0x03:
                    reg4100.Header = "Диапазон входа сопротивления";
                    // Low byte 0 to 3 selects 4-wire 4000, 4-wire 400, 3-wire 4000 or 3-wire 400
                    // Ohm measurement, and high byte the sensor curve. For example 0x201, Pt100
                    // 4-wire, has low byte 1 for the 400 Ohm range and high byte 2, which
                    // CalcDefoultInputDiapazone turns into limits of -200 and 850.
                    reg4100.AddComboBoxValue(new ComboBoxValue("50М (3-х проводная схема)", (UInt16)0x903))
                            .AddComboBoxValue(new ComboBoxValue("50М (4-х проводная схема)", (UInt16)0x901))
                            .AddComboBoxValue(new ComboBoxValue("100М (3-х проводная схема)", (UInt16)0xA03))
                            .AddComboBoxValue(new ComboBoxValue("100М (4-х проводная схема)", (UInt16)0xA01))

                            .AddComboBoxValue(new ComboBoxValue("Cu50 (3-х проводная схема)", (UInt16)0x603))
                            .AddComboBoxValue(new ComboBoxValue("Cu50 (4-х проводная схема)", (UInt16)0x601))
                            .AddComboBoxValue(new ComboBoxValue("Cu100 (3-х проводная схема)", (UInt16)0x703))
                            .AddComboBoxValue(new ComboBoxValue("Cu100 (4-х проводная схема)", (UInt16)0x701))
                            .AddComboBoxValue(new ComboBoxValue("Pt50 (3-х проводная схема)", (UInt16)0x103))
                            .AddComboBoxValue(new ComboBoxValue("Pt50 (4-х проводная схема)", (UInt16)0x101))
                            .AddComboBoxValue(new ComboBoxValue("Pt100 (3-х проводная схема)", (UInt16)0x203))
                            .AddComboBoxValue(new ComboBoxValue("Pt100 (4-х проводная схема)", (UInt16)0x201))
                            .AddComboBoxValue(new ComboBoxValue("Pt1000 (3-х проводная схема)", (UInt16)0x102))
                            .AddComboBoxValue(new ComboBoxValue("Pt1000 (4-х проводная схема)", (UInt16)0x100))

                            .AddComboBoxValue(new ComboBoxValue("50П (3-х проводная схема)", (UInt16)0x303))
                            .AddComboBoxValue(new ComboBoxValue("50П (4-х проводная схема)", (UInt16)0x301))
                            .AddComboBoxValue(new ComboBoxValue("100П (3-х проводная схема)", (UInt16)0x403))
                            .AddComboBoxValue(new ComboBoxValue("100П (4-х проводная схема)", (UInt16)0x401))
                            .AddComboBoxValue(new ComboBoxValue("1000П (3-х проводная схема)", (UInt16)0x202))
                            .AddComboBoxValue(new ComboBoxValue("1000П (4-х проводная схема)", (UInt16)0x200))
                            .AddComboBoxValue(new ComboBoxValue("гр23 (3-х проводная схема)", (UInt16)0x803))
                            .AddComboBoxValue(new ComboBoxValue("гр23 (4-х проводная схема)", (UInt16)0x801))
                            .AddComboBoxValue(new ComboBoxValue("гр21 (3-х проводная схема)", (UInt16)0x503))
                            .AddComboBoxValue(new ComboBoxValue("гр21 (4-х проводная схема)", (UInt16)0x501))
                            .AddComboBoxValue(new ComboBoxValue("100Н (3-х проводная схема)", (UInt16)0xB03))
                            .AddComboBoxValue(new ComboBoxValue("100Н (4-х проводная схема)", (UInt16)0xB01))
                            .AddComboBoxValue(new ComboBoxValue("Ni1000 (3-х проводная схема)", (UInt16)0x302))
                            .AddComboBoxValue(new ComboBoxValue("Ni1000 (4-х проводная схема)", (UInt16)0x300))

                            .AddComboBoxValue(new ComboBoxValue("400 Ом (3-х проводная схема)", (UInt16)0x003))
                            .AddComboBoxValue(new ComboBoxValue("400 Ом (4-х проводная схема)", (UInt16)0x001))
                            .AddComboBoxValue(new ComboBoxValue("4000 Ом (3-х проводная схема)", (UInt16)0x002))
                            .AddComboBoxValue(new ComboBoxValue("4000 Ом (4-х проводная схема)", (UInt16)0x000));
                    reg4101.Childs[1].IsHidden = true;
                    break;
                case 0x04://термопара
                    reg4100.Header = "Диапазон входа термопары";
                    // Thermocouple codes keep low byte 0 and use the high byte for the type, from
                    // 0x0000 (R) up to 0x0A00 (L).
                    reg4100.AddComboBoxValue(new ComboBoxValue("100 мВ, Тип R", (UInt16)0x0000))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип S", (UInt16)0x0100))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип J", (UInt16)0x0200))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип T", (UInt16)0x0300))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип E", (UInt16)0x0400))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип K", (UInt16)0x0500))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип N", (UInt16)0x0600))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A1", (UInt16)0x0700))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A2", (UInt16)0x0800))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип A3", (UInt16)0x0900))
                            .AddComboBoxValue(new ComboBoxValue("100 мВ, Тип L", (UInt16)0x0A00));

                    // Only a thermocouple gives the hidden high byte of 0x4101 a header and
                    // choices. 0x1b is 27, the same code the {F} page uses for Ni1000 (500) in the
                    // high byte of 0x7100.
                    reg4101.Childs[1].Header = "Тип термосопротивления для измерения холодного спая";
                    reg4101.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt1000 (385)", (Byte)(0x02)))
                                     .AddComboBoxValue(new ComboBoxValue("1000П (391)", (Byte)(0x07)))
                                     .AddComboBoxValue(new ComboBoxValue("Ni1000 (500)", (Byte)(0x1b)));
                    // Called once the list has been rebuilt, as is done for 0x4100 after the
                    // switch.
                    reg4101.Childs[1].ComboBoxValuesChange();
                    reg4101.Childs[1].IsHidden = false;
                    break;
                // Unknown type: both lists stay empty and both registers are hidden.
                default:
                    reg4100.IsHidden = true;
                    reg4101.Childs[1].IsHidden = true;
                    break;
            }
            reg4100.ComboBoxValuesChange();
        }


        #endregion

        #region AnalogOutput
        /// <summary>
        /// Adds a read of the output type word 0x7200 only when the page asks for the block that
        /// starts at 0x1002; other blocks of page 3 get no extra request. Like its input
        /// counterpart, it only queues and leaves StartSend to Page_NeedRead.
        /// </summary>
        private void analogoutput_needread(byte function, ushort offset, ushort count_regs)
        {
            if(offset==0x1002)
                AddPackToList(GeneratePack(new byte[] { Addres, 0x03, 0x72, 0x00, 0x00, 0x01 }));
        }


        /// <summary>
        /// Applies the control mode from the low byte of 0x4200. The live output 0x1002 is writable
        /// only in manual mode (1). Manual mode shows the safe state flag and safe value and turns
        /// scaling off and hides it. Control from the input (2) shows the three error triggers and
        /// the error value. Mode 0 and unknown modes hide all of these and show the scaling flag.
        /// </summary>
        private void CalcAnalogOutputControl(object sender, object value)
        {
            IPage pageAO = Pages[3];
            TRegister_Parent reg4200 = (pageAO.Registers[0x4200] as TRegister_Parent);
            TRegister_Parent reg4201 = (pageAO.Registers[0x4201] as TRegister_Parent);
            TRegister_Parent reg4202 = (pageAO.Registers[0x4202] as TRegister_Parent);
            (pageAO.Registers[0x1002] as TRegister_Mega).IsReadOnly = ((Byte)reg4200.Childs[0].Value != 1);
            switch ((Byte)reg4200.Childs[0].Value)
            {
                // Off: no safe-state or error options; the scaling choice stays visible.
                case 0:
                    reg4201.Childs[1].IsHidden = true;
                    reg4202.Childs[0].IsHidden = true;
                    reg4202.Childs[1].IsHidden = true;
                    reg4202.Childs[2].IsHidden = true;
                    reg4201.Childs[0].IsHidden = false;
                    (pageAO.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pageAO.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;
                // Manual: only the safe-state option and value apply. Scaling is cleared as well
                // as hidden.
                case 1:
                    reg4201.Childs[1].IsHidden = false;
                    reg4202.Childs[0].IsHidden = true;
                    reg4202.Childs[1].IsHidden = true;
                    reg4202.Childs[2].IsHidden = true;
                    reg4201.Childs[0].IsHidden = true;
                    reg4201.Childs[0].Value = (Byte)0;
                    (pageAO.Registers[0x4204] as TRegister_Mega).IsHidden = false;
                    (pageAO.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;
                // From input: the error triggers and error value apply, and scaling may be used.
                case 2:
                    reg4201.Childs[1].IsHidden = true;
                    reg4202.Childs[0].IsHidden = false;
                    reg4202.Childs[1].IsHidden = false;
                    reg4202.Childs[2].IsHidden = false;
                    reg4201.Childs[0].IsHidden = false;
                    (pageAO.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pageAO.Registers[0x4206] as TRegister_Mega).IsHidden = false;
                    break;
                default: 
                    reg4201.Childs[1].IsHidden = true;
                    reg4202.Childs[0].IsHidden = true;
                    reg4202.Childs[1].IsHidden = true;
                    reg4202.Childs[2].IsHidden = true;
                    reg4201.Childs[0].IsHidden = false;
                    (pageAO.Registers[0x4204] as TRegister_Mega).IsHidden = true;
                    (pageAO.Registers[0x4206] as TRegister_Mega).IsHidden = true;
                    break;
            }
        }

        /// <summary>
        /// Runs when the output type (child 0 of 0x7200) or the output range (child 1 of 0x4200)
        /// changes. On an output type change it clears and rebuilds the range choices for that
        /// type. When the range itself raised the event, flag is false and the list of the child
        /// that raised it is left alone. In both cases it then marks the DAC and internal
        /// coefficient pairs on page 7 that belong to the selected range.
        /// </summary>
        private void ChangeHightlightAnalogOutput(object sender, object value)
        {
            IPage pageAO = Pages[3];
            IPage pageIO = Pages[7];

            TRegister_Parent reg4200 = pageAO.Registers[0x4200] as TRegister_Parent;
            TRegister_Parent reg7200 = pageIO.Registers[0x7200] as TRegister_Parent;

            // flag stays true for any sender that is not a child of 0x4200, including the output
            // type child.
            bool flag = true;
            if (sender is TRegister_Child)
                if ((sender as TRegister_Child).Parent == reg4200) flag = false;

           
            if (flag)
            {
                reg4200.Childs[1].Header = "";
                reg4200.Childs[1].ComboBoxValues.Clear();
            }
            
            // Output type 0 is current and 1 voltage. The range codes differ per type: 0 means
            // 4-20 mA for current but 0-5 V for voltage.
            switch ((Byte)reg7200.Childs[0].Value)//0 - Ток 1 - Напряжение
            {
                case 0://ток
                    if (flag)
                    {
                        reg4200.Childs[1].Header = "Диапазон токового выхода";
                        reg4200.Childs[1].AddComboBoxValue(new ComboBoxValue("4-20мА", (Byte)0))
                                                        .AddComboBoxValue(new ComboBoxValue("0-20мА", (Byte)1))
                                                        .AddComboBoxValue(new ComboBoxValue("0-5мА", (Byte)2));
                        reg4200.Childs[1].ComboBoxValuesChange();
                        reg4200.Childs[1].IsHidden = false;
                    }
                    // Ranges 0 (4-20 mA) and 1 (0-20 mA) share the 20 mA pairs 0x7202/0x7203 and
                    // 0x720A/0x720C. Range 2 (0-5 mA) uses the 5 mA pairs 0x7204/0x7205 and
                    // 0x720E/0x7210. Any other value marks every pair true.
                    if ((Byte)reg4200.Childs[1].Value == (Byte)0 || (Byte)reg4200.Childs[1].Value == 1)
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    }
                    else if ((Byte)reg4200.Childs[1].Value == 2)
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    }
                    else
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    }
                    break;
                case 1://напряжение
                    if (flag)
                    {
                        reg4200.Childs[1].Header = "Диапазон выхода по напряжению";
                        reg4200.Childs[1].AddComboBoxValue(new ComboBoxValue("0-5В", (Byte)0))
                                                        .AddComboBoxValue(new ComboBoxValue("0-10В", (Byte)1));
                        reg4200.Childs[1].ComboBoxValuesChange();
                        reg4200.Childs[1].IsHidden = false;
                    }
                    // Range 0 (0-5 V) marks the 5 V pairs 0x7206/0x7207 and 0x7212/0x7214, and
                    // range 1 (0-10 V) the 10 V pairs 0x7208/0x7209 and 0x7216/0x7218. Any other
                    // value gets the same marking as range 0.
                    if ((Byte)reg4200.Childs[1].Value == (Byte)0)
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    }
                    else if ((Byte)reg4200.Childs[1].Value == (Byte)1)
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = false;
                    }
                    else
                    {
                        (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = false;
                        (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                        (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    }
                    break;
                // Unknown output type: the range is hidden and every pair gets true.
                default:
                    reg4200.Childs[1].IsHidden = true;
                    (pageIO.Registers[0x7202] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7203] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7204] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7205] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7206] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7207] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7208] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7209] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x720A] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x720C] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x720E] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7210] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7212] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7214] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7216] as IRegisterVision).IsOpacity = true;
                    (pageIO.Registers[0x7218] as IRegisterVision).IsOpacity = true;
                    break;
            }
        }
         
        /// <summary>
        /// Hides the scaling factor 0x4208 and offset 0x420A while bit 0 of 0x4201 is 0, and shows
        /// them otherwise. The unboxing cast needs that child's value to be a Byte.
        /// </summary>
        private void ChangeScallingVisibility(object sender, object value)
        {
            IPage pageAO = Pages[3];
            (pageAO.Registers[0x4208] as TRegister_Mega).IsHidden = (Byte)(pageAO.Registers[0x4201] as TRegister_Parent).Childs[0].Value == 0;
            (pageAO.Registers[0x420A] as TRegister_Mega).IsHidden = (Byte)(pageAO.Registers[0x4201] as TRegister_Parent).Childs[0].Value == 0;
        }
        #endregion
        #region DiscreteOutput
        /// <summary>
        /// Applies the discrete output mode from the low byte of 0x4300. 0x1004 is writable only in
        /// manual mode (1), which also shows the safe-state enable and value bits. Modes 2 and 3
        /// (from input, from output) show the set and reset thresholds 0x4302/0x4304. Mode 4 (error
        /// signalling) shows all eight error triggers of 0x4301. Mode 0 and unknown values hide
        /// every optional register.
        /// </summary>
        private void CalcDiscreteOutputControl(object sender, object value)
        {
            IPage pageDO = Pages[4];
            TRegister_Parent reg4300 = Pages[4].Registers[0x4300] as TRegister_Parent;
            TRegister_Parent reg4301 = Pages[4].Registers[0x4301] as TRegister_Parent;
            (pageDO.Registers[0x1004] as TRegister_Simply).IsReadOnly = ((Byte)reg4300.Childs[0].Value != 1);
            switch ((Byte)reg4300.Childs[0].Value)
            {
                // Off: nothing optional is shown.
                case 0:
                    reg4300.Childs[2].IsHidden = true;
                    reg4300.Childs[3].IsHidden = true;
                    reg4301.Childs[0].IsHidden = true;
                    reg4301.Childs[1].IsHidden = true;
                    reg4301.Childs[2].IsHidden = true;
                    reg4301.Childs[3].IsHidden = true;
                    reg4301.Childs[4].IsHidden = true;
                    reg4301.Childs[5].IsHidden = true;
                    reg4301.Childs[6].IsHidden = true;
                    reg4301.Childs[7].IsHidden = true;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;
                // Manual: only the safe-state bits 9 and 15 are shown.
                case 1:
                    reg4300.Childs[2].IsHidden = false;
                    reg4300.Childs[3].IsHidden = false;
                    reg4301.Childs[0].IsHidden = true;
                    reg4301.Childs[1].IsHidden = true;
                    reg4301.Childs[2].IsHidden = true;
                    reg4301.Childs[3].IsHidden = true;
                    reg4301.Childs[4].IsHidden = true;
                    reg4301.Childs[5].IsHidden = true;
                    reg4301.Childs[6].IsHidden = true;
                    reg4301.Childs[7].IsHidden = true;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;
                // Modes 2 and 3 differ only in the source; both show the two thresholds.
                case 2:
                    reg4300.Childs[2].IsHidden = true;
                    reg4300.Childs[3].IsHidden = true;
                    reg4301.Childs[0].IsHidden = true;
                    reg4301.Childs[1].IsHidden = true;
                    reg4301.Childs[2].IsHidden = true;
                    reg4301.Childs[3].IsHidden = true;
                    reg4301.Childs[4].IsHidden = true;
                    reg4301.Childs[5].IsHidden = true;
                    reg4301.Childs[6].IsHidden = true;
                    reg4301.Childs[7].IsHidden = true;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = false;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = false;
                    break;
                case 3:
                    reg4300.Childs[2].IsHidden = true;
                    reg4300.Childs[3].IsHidden = true;
                    reg4301.Childs[0].IsHidden = true;
                    reg4301.Childs[1].IsHidden = true;
                    reg4301.Childs[2].IsHidden = true;
                    reg4301.Childs[3].IsHidden = true;
                    reg4301.Childs[4].IsHidden = true;
                    reg4301.Childs[5].IsHidden = true;
                    reg4301.Childs[6].IsHidden = true;
                    reg4301.Childs[7].IsHidden = true;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = false;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = false;
                    break;
                // Error signalling: all eight error triggers are shown, and the thresholds are
                // hidden.
                case 4:
                    reg4300.Childs[2].IsHidden = true;
                    reg4300.Childs[3].IsHidden = true;
                    reg4301.Childs[0].IsHidden = false;
                    reg4301.Childs[1].IsHidden = false;
                    reg4301.Childs[2].IsHidden = false;
                    reg4301.Childs[3].IsHidden = false;
                    reg4301.Childs[4].IsHidden = false;
                    reg4301.Childs[5].IsHidden = false;
                    reg4301.Childs[6].IsHidden = false;
                    reg4301.Childs[7].IsHidden = false;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;
                default:
                    reg4300.Childs[2].IsHidden = true;
                    reg4300.Childs[3].IsHidden = true;
                    reg4301.Childs[0].IsHidden = true;
                    reg4301.Childs[1].IsHidden = true;
                    reg4301.Childs[2].IsHidden = true;
                    reg4301.Childs[3].IsHidden = true;
                    reg4301.Childs[4].IsHidden = true;
                    reg4301.Childs[5].IsHidden = true;
                    reg4301.Childs[6].IsHidden = true;
                    reg4301.Childs[7].IsHidden = true;
                    (pageDO.Registers[0x4302] as TRegister_Mega).IsHidden = true;
                    (pageDO.Registers[0x4304] as TRegister_Mega).IsHidden = true;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Writes default user range limits, 0x4102 as minimum and 0x4104 as maximum, for the
        /// chosen input range; it runs when 0x4100 changes. The low byte of the range word is
        /// called diapazone and the high byte sign_bit, and together with the input type they
        /// select a fixed pair of limits. Codes with no case, such as a current input with low byte
        /// 2, leave the limits unchanged.
        /// </summary>
        private void CalcDefoultInputDiapazone(object sender, object value)
        {
            if (!IsCalcScalling)
                return;
            // Example: the current range 0x0100 gives diapazone 0 and sign_bit 1, so the limits
            // become 0 and 20.
            Byte diapazone = (Byte)(((UInt16)(pages[2].Registers[0x4100] as TRegister_Simply).Value) & 0x00ff);
            Byte sign_bit = (Byte)((((UInt16)(pages[2].Registers[0x4100] as TRegister_Simply).Value) >> 8) & 0x00ff);

            // The type comes from the {F} analog input page. A value that is not a boxed byte
            // stops the method without changes.
            object inputType = (pages[6].Registers[0x7100] as TRegister_Parent).Childs[0].Value;
            if (!(inputType is byte))
                return;

            switch ((byte)inputType)
            {
                case 0x00: // Ток
                    switch (diapazone)
                    {
                        case 0x00: // 4-20  0-20  -20-20
                            // High byte 0 is 4-20, 1 is 0-20 and 2 is -20 to 20 mA.
                            switch (sign_bit)
                            {
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 4f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                                case 0x01:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                                case 0x02:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -20f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 20f;
                                    break;
                            }
                            break;
                        // High byte 0 is 0-5 mA and 1 is -5 to 5 mA.
                        case 0x01://0-5мА -5-5мА
                            switch (sign_bit)
                            {
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                                case 0x01://0-5мА -5-5мА
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -5f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                            }
                            break;
                    }
                    break;
                case 0x01: //Напряжение
                    switch (diapazone)
                    {
                        case 0x00://0-10В,-10-10В
                            switch (sign_bit)
                            {
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 10f;
                                    break;
                                case 0x01:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -10f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 10f;
                                    break;
                            }
                            break;
                        // For the 10 V type with low byte 1, high byte 0 is -5 to 5 V and 1 is 0
                        // to 5 V, matching 0x0001 and 0x0101 in CalcInputDiapasones.
                        case 0x01://0-5V, -5-5В
                            switch (sign_bit)
                            {
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -5f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                                case 0x01:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 5f;
                                    break;
                            }
                            break;
                    }
                    break;
                // The 1 V type ignores the high byte.
                case 0x02://Напряжение 1В
                    switch (diapazone)
                    {
                        case 0x00://0-1V
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1f;
                            break;
                        case 0x01://0-100 mV
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 100f;
                            break;
                    }
                    break;
                // Resistance: low bytes 2 and 3 (3-wire) jump to the 4-wire cases 0 and 1, so the
                // wiring does not change the limits, and within a case the high byte selects the
                // sensor family.
                case 0x03://Термосопротивление
                    switch (diapazone)
                    {
                        case 0x00:
                            switch (sign_bit)
                            {
                                // Plain 4000 Ohm resistance: 0 to 4000.
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 4000f;
                                    break;
                                // With low byte 0, high bytes 1 and 2 give -200 to 850 and 3 gives
                                // -60 to 180.
                                case 0x01:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -200f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 850f;
                                    break;
                                case 0x02:
                                    goto case 0x01;
                                case 0x03:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -60f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 180f;
                                    break;
                            }
                            break;
                        case 0x01:
                            switch (sign_bit)
                            {
                                // Plain 400 Ohm resistance: 0 to 400. High bytes 1 to 5 give -200
                                // to 850, 6 to 8 give -50 to 200, 9 and 0x0a give -180 to 200, and
                                // 0x0b gives -60 to 180. For example 0x0903 reaches case 0x01
                                // through the goto, and sign_bit 9 then sets -180 and 200.
                                case 0x00:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 400f;
                                    break;
                                case 0x01:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -200f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 850f;
                                    break;
                                case 0x02:
                                    goto case 0x01;
                                case 0x03:
                                    goto case 0x01;
                                case 0x04:
                                    goto case 0x01;
                                case 0x05:
                                    goto case 0x01;
                                case 0x06:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -50f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 200f;
                                    break;
                                case 0x07:
                                    goto case 0x06;
                                case 0x08:
                                    goto case 0x06;
                                case 0x09:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -180f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 200f;
                                    break;
                                case 0x0a:
                                    goto case 0x09;
                                case 0x0b:
                                    (pages[2].Registers[0x4102] as TRegister_Mega).Value = -60f;
                                    (pages[2].Registers[0x4104] as TRegister_Mega).Value = 180f;
                                    break;
                            }
                            break;
                        // These goto statements target the labels of this inner switch, and the
                        // break of the target case ends it, after which the outer case 0x03
                        // breaks.
                        case 0x02:
                            goto case 0x00;
                        case 0x03:
                            goto case 0x01;
                    }
                    break;
                case 0x04://Термопара
                    // Thermocouple limits depend only on the high byte, the type from R (0) to L
                    // (0x0a). S reuses the 0 to 1760 of R.
                    switch (sign_bit)
                    {
                        case 0x00://Тип R
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 0f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1760f;
                            break;
                        case 0x01://Тип S
                            goto case 0x00;
                        case 0x02://Тип J
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1200f;
                            break;
                        case 0x03://Тип T
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 400f;
                            break;
                        case 0x04://Тип E
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1000f;
                            break;
                        case 0x05://Тип K
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1370f;
                            break;
                        case 0x06://Тип N
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1300f;
                            break;
                        case 0x07://Тип A1
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 20f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 2450f;
                            break;
                        case 0x08://Тип A2
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 20f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1800f;
                            break;
                        case 0x09://Тип A3
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = 20f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 1800f;
                            break;
                        case 0x0a://Тип L
                            (pages[2].Registers[0x4102] as TRegister_Mega).Value = -100f;
                            (pages[2].Registers[0x4104] as TRegister_Mega).Value = 800f;
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes default output limits 0x420C and 0x420E from the output type (child 0 of 0x7200)
        /// and the range (child 1 of 0x4200); it runs when the range changes. Both values must be
        /// boxed bytes or nothing is written. Current ranges 0, 1 and 2 give 4-20, 0-20 and 0-5;
        /// voltage ranges 0 and 1 give 0-5 and 0-10. Any other combination leaves the limits as
        /// they were.
        /// </summary>
        private void CalcDefoultOutputDiapoze(object sender, object value)
        {
            if (!IsCalcScalling)
                return;
            object outputType = (pages[7].Registers[0x7200] as TRegister_Parent).Childs[0].Value;
            if (!(outputType is byte))
                return;
            object outputRange = (pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].Value;
            if (!(outputRange is byte))
                return;

            switch ((byte)outputType)
            {
                case 0x00:
                    switch ((byte)outputRange)
                    {
                        case 0x00:
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 4f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 20f;
                            break;
                        case 0x01:
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 20f;
                            break;
                        case 0x02:
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 5f;
                            break;
                    }
                    break;
                case 0x01:
                    switch ((byte)outputRange)
                    {
                        case 0x00:
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 5f;
                            break;
                        case 0x01:
                            (pages[3].Registers[0x420C] as TRegister_Mega).Value = 0f;
                            (pages[3].Registers[0x420E] as TRegister_Mega).Value = 10f;
                            break;
                    }
                    break;
                default:
                    break;


            }
        }

        /// <summary>
        /// Sends the scaling factor and offset and the output option block when page 2 or 3 writes
        /// certain blocks. Two frames are queued and sent together: a write of four registers from
        /// 0x4208 (factor and offset), then a write of five registers from 0x4201 covering 0x4201,
        /// 0x4202, a zero word for 0x4203 and the safe value 0x4204.
        /// </summary>
        private void writeScalling(byte function, ushort offset, ushort count, byte[] some)
        {
            // Only write requests starting at 0x4100, 0x4102 or 0x420C trigger the extra frames;
            // the page that raised the request is not checked.
            if (offset != 0x4100 && offset != 0x4102 && offset != 0x420C)
                return;

            // Of 0x4100 and 0x4102 only one qualifies, chosen by IsExEnabled of page 2: 0x4100
            // when it is true, 0x4102 when it is false.
            if (!this.Pages[2].IsExEnabled && offset == 0x4100)
                return;
            if (this.Pages[2].IsExEnabled && offset == 0x4102)
                return;

            List<byte> write_buf = new List<byte>();
            // The first frame has room for 8 data bytes, so each of the two float registers must
            // return 4 bytes from GetValue.
            write_buf.AddRange(pages[3].Registers[0x4208].GetValue());
            write_buf.AddRange(pages[3].Registers[0x420A].GetValue());

            // Frame layout: address, write function of page 3, start 0x4208, count 4, byte count
            // 8, then the data. Seven header bytes plus eight data bytes make 15.
            byte[] pack = new byte[15];
            pack[0] = Addres;
            pack[1] = pages[3].WFunc;
            pack[2] = 0x42;
            pack[3] = 0x08;
            pack[4] = 0x00;
            pack[5] = 0x04;
            pack[6] = 0x08;

            // Each byte pair is swapped on the way in: GetValue bytes a, b, c, d become b, a, d, c
            // in the frame. The page write handlers below copy their buffer without this swap.
            for (int i = 0; i < write_buf.Count - 1; i = i + 2)
            {
                pack[7 + i] = write_buf[i + 1];
                pack[8 + i] = write_buf[i];
            }

            // Ten bytes in all: 2 each for 0x4201 and 0x4202, two zero bytes for 0x4203, which has
            // no register object, and 4 for the float at 0x4204. The frame is 7 + 10 = 17 bytes
            // long.
            List<byte> write_buf1 = new List<byte>();
            write_buf1.AddRange(pages[3].Registers[0x4201].GetValue());
            write_buf1.AddRange(pages[3].Registers[0x4202].GetValue());
            write_buf1.AddRange(new byte[] { 0x00, 0x00 });
            write_buf1.AddRange(pages[3].Registers[0x4204].GetValue());

            // Header: start 0x4201, count 5, byte count 10 (0x0A).
            byte[] pack2 = new byte[17];
            pack2[0] = Addres;
            pack2[1] = pages[3].WFunc;
            pack2[2] = 0x42;
            pack2[3] = 0x01;
            pack2[4] = 0x00;
            pack2[5] = 0x05;
            pack2[6] = 0x0A;

            for (int i = 0; i < write_buf1.Count - 1; i = i + 2)
            {
                pack2[7 + i] = write_buf1[i + 1];
                pack2[8 + i] = write_buf1[i];
            }

            // Both frames are queued before a single StartSend, the factor and offset first.
            AddPackToList(GeneratePack(pack));
            AddPackToList(GeneratePack(pack2));
            StartSend();
        }

        /// <summary>
        /// When page 2 or 3 reads a block starting at 0x4100 or 0x4204, queues a read of four
        /// registers from 0x4208 with the read function of page 3 and starts sending. When the
        /// request lists 0x4208 to 0x420B in order, AnalyzeAnswerRTU stores answer words 0 and 1 in
        /// 0x4208 and words 2 and 3 in 0x420A.
        /// </summary>
        private void readScalling(byte function, ushort offset, ushort count)
        {
            if (offset != 0x4100 && offset != 0x4204)
                return;
            byte[] pack = new byte[6];
            pack[0] = Addres;
            pack[1] = pages[3].RFunc;
            pack[2] = 0x42;
            pack[3] = 0x08;
            pack[4] = 0x00;
            pack[5] = 0x04;
            AddPackToList(GeneratePack(pack));
            StartSend();
        }



        /// <summary>
        /// Computes the straight line that maps the input user range onto the output user range, k
        /// = (out_h - out_l) / (in_h - in_l) and o = out_l - in_l * k, and stores them in 0x4208
        /// and 0x420A. For input 4 to 20 and output 0 to 10, k = 10 / 16 = 0.625 and o = -2.5, so
        /// an input of 20 gives 12.5 - 2.5 = 10. Equal input limits make a float division by zero,
        /// which yields an infinite or NaN factor instead of an exception.
        /// </summary>
        private void CalcOutputScaling(object s, object e)
        {
            // Each cast unboxes a float. A limit that still holds its initial null throws
            // NullReferenceException, and a value of another type throws InvalidCastException.
            float in_l = (float)((pages[2].Registers[0x4102] as TRegister_Mega).Value);
            float in_h = (float)((pages[2].Registers[0x4104] as TRegister_Mega).Value);
            float out_l = (float)((pages[3].Registers[0x420C] as TRegister_Mega).Value);
            float out_h = (float)((pages[3].Registers[0x420E] as TRegister_Mega).Value);

            float k = (out_h - out_l) / (in_h - in_l);
            float o = out_l - (in_l * k);

            (pages[3].Registers[0x4208] as TRegister_Mega).Value = k;
            (pages[3].Registers[0x420A] as TRegister_Mega).Value = o;
        }
        #endregion

        #region ReadWrite

        /// <summary>
        /// Queues reads in a fixed order: the {F} analog input and output pages, then discrete
        /// output, analog input, analog output and interface. Pages 6 and 7 are read even outside
        /// factory mode; they hold the type words 0x7100 and 0x7200 that the range and marking
        /// handlers read. In factory mode all four {F} pages are read in addition.
        /// </summary>
        public void ReadAll()
        {
            Pages[6].Read();
            Pages[7].Read();
            Pages[4].Read();
            Pages[2].Read();
            Pages[3].Read();
            Pages[1].Read();
            if (Settings.IsFactory)
            {
                Pages[5].Read();
                Pages[6].Read();
                Pages[7].Read();
                Pages[8].Read();
            }
        }

        /// <summary>
        /// Serial number from the {F} identification page at 0x7F08, zero-padded to eight digits,
        /// so 1234 becomes "00001234". The cast needs the value to be a boxed UInt32.
        /// </summary>
        public string FactoryNumber
        {
            get
            {
                UInt32 vf = (UInt32)(Pages[8].Registers[0x7F08] as IRegisterVision).Value;
                return string.Format("{0:00000000}", vf);
            }
        }
        public string Name
        {
            get { return "CSA"; }
        }

        #endregion

        #region IDevice
        /// <summary>
        /// Runs on both stop events. It re-enables read events on every page and clears IsOpacity
        /// on every register. A parent's children are cleared only when the parent is not itself an
        /// IRegisterVision, since the else branch is then the one taken.
        /// </summary>
        void Driver_onStop(object sender)
        {
            foreach (IPage page in this.Pages)
            {
                page.GenerateReadEvents = true;
                foreach (IRegisterMemory reg in page.Registers.Values)
                {
                    if (reg is IRegisterVision)
                        (reg as IRegisterVision).IsOpacity = false;
                    else if (reg is TRegister_Parent)
                    {
                        // foreach casts each child to IRegisterVision, and a child of another type
                        // throws InvalidCastException.
                        foreach (IRegisterVision regC in (reg as TRegister_Parent).Childs)
                            regC.IsOpacity = false;
                    }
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

        #endregion

        #region Analyze
        /// <summary>
        /// Decodes one answer against the request that produced it. A Modbus exception answer
        /// (function + 0x80) is reported through MakeException and returns true, except code 6,
        /// which returns false without a report. Otherwise it takes the register numbers from the
        /// request, picks the data from the request for writes and from the answer for reads,
        /// notifies the pages whose marker register is included, and copies word runs into every
        /// page that holds each offset.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());

            // Example: a read with function 0x03 answered with 0x83 is an exception answer, and
            // its code byte sits at rPack.ErrCodeIndex.
            if (rPack.Function == sPack.Function + 0x80)
            {
                string errstr = "";
                switch (rPack.Buffer[(int)rPack.ErrCodeIndex])
                {
                    case 1:
                        errstr = "Принятый код функции не поддерживается";
                        break;
                    case 2:
                        errstr = "Указанный адрес данных не доступен";
                        break;
                    case 3:
                        errstr = "Недопустимая величина данных";
                        break;
                    case 4:
                        errstr = "Заблокирован от записи";
                        break;
                    // Code 6 leaves the method with false before MakeException is reached.
                    case 0x06:
                        errstr = "Нужно повторить";
                        return false;
                    default:
                        errstr = "Неидентефицируемый код ошибки";
                        break;
                }
                MakeException("Некорректное обращение к ПЛК: " + errstr);
                return true;
            }

            // The register numbers come from the request, because an answer to a Modbus read
            // carries only data.
            UInt32[] nums = sPack.GetRegNums();

            // A 0x11 request names no registers, so its answer is mapped onto the identification
            // page's word positions 0 to 13.
            if (nums.Length == 0 && sPack.Function == (byte)0x11)
                nums = new UInt32[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 };


            // An answer to a Modbus multi-register write echoes only start and count, so the
            // written values are taken from the request itself. For reads they come from the
            // answer. With no buffer the method returns false before anything is stored.
            byte[] send_buffer = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            if (send_buffer == null)
                return false;

            #region Debug Handler
             // Each marker offset below is the first register of one page's configuration block.
             // Its presence in the request decides which page gets CallWrited or CallReaded,
             // before the values themselves are stored further down.
             if (nums.Contains<UInt32>(0x4000))
                if (sPack.isWrite)
                {
                    // After a write to the interface block, the address in the low byte of 0x4006
                    // is passed to OnNeedChangeAddres. This happens for every write that includes
                    // 0x4000, whether or not the address changed.
                    Pages[1].CallWrited();
                    if (OnNeedChangeAddres != null)
                    {
                        byte newaddres = (byte)(((pages[1].Registers[0x4006] as TRegister_Parent).Childs[0]).Value);
                        OnNeedChangeAddres(this, newaddres);
                    }
                }
                else
                    Pages[1].CallReaded();
                

             // 0x1006 is the status word on the {F} inputs/outputs page, index 5; only reads are
             // reported.
             if (nums.Contains<UInt32>(0x1006))
                if (!sPack.isWrite)
                     Pages[5].CallReaded();

             if (nums.Contains<UInt32>(0x4100))
                 if (sPack.isWrite)
                    Pages[2].CallWrited();
                 else
                     Pages[2].CallReaded();

             if (nums.Contains<UInt32>(0x4200))
                 if (sPack.isWrite)
                     Pages[3].CallWrited();
                 else
                     Pages[3].CallReaded();
             if (nums.Contains<UInt32>(0x4300))
                 if (sPack.isWrite)
                     Pages[4].CallWrited();
                 else
                     Pages[4].CallReaded();

             // 0x7100, 0x7200 and 0x7F00 start the {F} analog input, analog output and
             // identification pages, indices 6 to 8.
             if (nums.Contains<UInt32>(0x7100))
                 if (sPack.isWrite)
                     Pages[6].CallWrited();
                 else
                     Pages[6].CallReaded();
             if (nums.Contains<UInt32>(0x7200))
                 if (sPack.isWrite)
                     Pages[7].CallWrited();
                 else
                     Pages[7].CallReaded();
             if (nums.Contains<UInt32>(0x7F00))
                 if (sPack.isWrite)
                     Pages[8].CallWrited();
                 else
                     Pages[8].CallReaded();

            #endregion
            try
            {
                // nums[i] is taken to own word i of the buffer. A register found on any page
                // copies Length words from there, or one word for single-word registers. Example:
                // a read of 0x1000 with two words stores bytes 0 to 3 into 0x1000 on both page 2
                // and page 5, and the next number, 0x1001, is no key and is skipped.
                for (int i = 0; i < nums.Length; i++) //Проверка регистров в пакете
                {
                    var num = nums[i];
                    // All pages are searched because some offsets exist on more than one page, and
                    // each copy gets the same bytes.
                    foreach (IPage page in Pages) //Проверяем на каждой странице
                    {
                        if (page.Registers.ContainsKey(num)) //Есть ли регистр
                        {
                            int lenght = 1;
                            IRegisterMemory reg = page.Registers[num];
                            if (reg is TRegister_Mega)
                                lenght = (reg as TRegister_Mega).Length;
                            // Length counts words of two bytes. A TRegister_Mega reports its own
                            // Length, and any other register counts as one word.
                            byte[] buf = new byte[lenght * 2]; //Его длина слова
                            for (uint j = 0; j < lenght; j++)
                            {
                                // An answer shorter than its register list reads past send_buffer.
                                // The IndexOutOfRangeException is caught below and reported, and
                                // registers already set keep their new values.
                                buf[j * 2] =  send_buffer[(j + i) * 2];
                                buf[j * 2 + 1] = send_buffer[(j + i) * 2 + 1];
                            }
                            reg.SetValue(buf);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MakeException(e.Message);
            }
            // true is returned even after the catch, so a decoding failure is visible only through
            // MakeException.
            return true;


        }

        #endregion




        /// <summary>
        /// Write path of the four {F} pages. It first queues a single-register write (Modbus
        /// function 0x06) of a fixed two-byte value to register 0x7000, then the page's
        /// multi-register write built from the given function, offset and count, and then starts
        /// sending, so the two frames leave in that order.
        /// </summary>
        private void Page_NeedWrite_factory(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] p1 = new byte[6];
            p1[0] = Addres;
            p1[1] = 0x06;
            p1[2] = 0x70;
            p1[3] = 0x00;
            p1[4] = 0xE5;
            p1[5] = 0x91;
            AddPackToList(GeneratePack(p1));
            // Multi-register frame: address, function, start high and low byte, count high and low
            // byte, byte count, then the page's buffer unchanged. Example: offset 0x7102 with 4
            // registers gives 0x71 0x02 0x00 0x04 0x08 followed by 8 data bytes.
            byte[] topack = new byte[7 + buffer.Length];
            topack[0] = Addres;
            topack[1] = function;
            topack[2] = (byte)(offset >> 8);
            topack[3] = (byte)(offset & 0xff);
            topack[4] = (byte)(count_regs >> 8);
            topack[5] = (byte)(count_regs & 0xff);
            // The byte count is count_regs * 2 cast to a byte, so counts above 127 wrap (128
            // registers give 0). The frame itself is sized from buffer.Length, so buffer.Length
            // has to equal count_regs * 2 for the header to match the data.
            topack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                topack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(topack));
            StartSend();
        }

        /// <summary>
        /// Same frame as Page_NeedWrite_factory, used by the interface, analog input, analog output
        /// and discrete output pages. The single-register write that goes first targets 0x3FF0 and
        /// carries a different fixed value.
        /// </summary>
        private void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] p1 = new byte[6];
            p1[0] = Addres;
            p1[1] = 0x06;
            p1[2] = 0x3F;
            p1[3] = 0xF0;
            p1[4] = 0xA5;
            p1[5] = 0x5A;
            AddPackToList(GeneratePack(p1));
            byte[] topack = new byte[7 + buffer.Length];
            topack[0] = Addres;
            topack[1] = function;
            topack[2] = (byte)(offset >> 8);
            topack[3] = (byte)(offset & 0xff);
            topack[4] = (byte)(count_regs >> 8);
            topack[5] = (byte)(count_regs & 0xff);
            topack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                topack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(topack));
            StartSend();
        }

        /// <summary>
        /// The same multi-register write with no single-register write before it, sent at once.
        /// </summary>
        private void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] topack = new byte[7 + buffer.Length];
            topack[0] = Addres;
            topack[1] = function;
            topack[2] = (byte)(offset >> 8);
            topack[3] = (byte)(offset & 0xff);
            topack[4] = (byte)(count_regs >> 8);
            topack[5] = (byte)(count_regs & 0xff);
            topack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++)
                topack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(topack));
            StartSend();
        }

        /// <summary>
        /// Builds a six-byte read request: address, function, then start and count, each high byte
        /// first. Example: function 0x03, offset 0x4100 and count 7 give the address, 0x03, 0x41,
        /// 0x00, 0x00, 0x07. StartSend after queueing also sends anything the other read handlers
        /// queued just before.
        /// </summary>
        private void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            byte[] buffers = new byte[6];
            buffers[0] = Addres;
            buffers[1] = function;
            buffers[2] = (byte)(offset >> 8);
            buffers[3] = (byte)(offset & 0xff);
            buffers[4] = (byte)(count_regs >> 8);
            buffers[5] = (byte)(count_regs & 0xff);
            AddPackToList(GeneratePack(buffers));
            StartSend();
        }

        /// <summary>
        /// Ignores all three arguments and queues the two-byte request made of the address and
        /// 0x11, the Modbus report server ID function. AnalyzeAnswerRTU maps its answer onto page
        /// 0.
        /// </summary>
        private void Page_NeedRead_Identify(byte function, ushort offset, ushort count_regs)
        {
            byte[] buffers = new byte[2];
            buffers[0] = Addres;
            buffers[1] = 0x11;
            AddPackToList(GeneratePack(buffers));
            StartSend();
        }
        #region XML


        /// <summary>
        /// Loads register values from an XML file in the layout SaveAs writes and returns false
        /// with a message on any failure. Read events are switched off on every page while loading
        /// and switched back on at the end or in the catch. Pages are found by their header text
        /// and registers by their hex offset, so the saved values of a renamed page or of an offset
        /// no longer present are skipped without notice.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched.
                xdoc.XmlResolver = null;
                xdoc.Load(file.FullName);
                XmlNode root = xdoc.DocumentElement;
                // Turned off before any value is set and turned back on for every page on both the
                // success and the failure path.
                foreach (IPage page in Pages)
                    page.GenerateReadEvents = false;

                Dictionary<uint, byte[]> vars = new Dictionary<uint, byte[]>();
                string header;
                // The four user range limits are held back and applied after everything else, so
                // that any limits the type and range handlers write while other registers load are
                // replaced by the file's values.
                UInt32[] NeedInCount = new uint[] {0x4102,0x4104,0x420C,0x420E};
                UInt32 offset;
                #region Pages
                // ChildNodes[1] is the Pages element, the second child after Identify in the
                // layout SaveAs writes. Any other node name inside it throws and ends in the
                // failure message.
                foreach (XmlNode xpage in root.ChildNodes[1].ChildNodes)
                {
                    if (xpage.Name != "Page")
                        throw new Exception();
                    // A Page or Register node without its Header, Offset or Value attribute throws
                    // NullReferenceException, which the catch below reports.
                    header = xpage.Attributes["Header"].Value;
                    foreach (IPage page in Pages)
                    {
                        if (page.Header.Equals(header))
                        {
                            #region Registers
                            foreach (XmlNode xreg in xpage.ChildNodes)
                            {
                                // Offsets are parsed as hexadecimal, matching the X4 format SaveAs
                                // writes, so "4102" gives 0x4102.
                                offset = Convert.ToUInt32(xreg.Attributes["Offset"].Value, 16);
                                byte[] buffer = Driver.UnParseBuffer(xreg.Attributes["Value"].Value);
                                // A deferred offset that appears twice in the file makes
                                // Dictionary.Add throw, so the whole load fails.
                                if (NeedInCount.Contains<UInt32>(offset))
                                    vars.Add(offset, buffer);
                                else if (page.Registers.ContainsKey(offset))
                                    page.Registers[offset].SetValue(buffer);
                            }
                            #endregion
                        }
                        else
                            continue;
                    }
                }
                #endregion

                // Deferred values are written into every page that has the offset, as the answer
                // decoder does.
                foreach (KeyValuePair<UInt32, byte[]> va in vars)
                {
                    foreach (IPage page in Pages)
                        if (page.Registers.ContainsKey(va.Key))
                            page.Registers[va.Key].SetValue(va.Value);
                }

               
                foreach (IPage page in Pages)
                    page.GenerateReadEvents = true;

                return true;
                }
                catch (Exception)
                {
                    MakeException("Файл регистров повреждён либо имеет неверный формат");
                    foreach (IPage page in Pages)
                        page.GenerateReadEvents = true;

                    return false;
                }
        }

        /// <summary>
        /// Writes a Modul element holding an Identify element (manufacturer, type and firmware
        /// version in hex from page 0) and a Pages element with one Page per page, except the
        /// identification page, each with one Register per key: Offset as four hex digits and Value
        /// as text from Driver.ParseBuffer. Any exception is reported and returns false.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {

            try
            {
                XmlDocument xdoc = new XmlDocument();

                XmlElement xModul = xdoc.CreateElement("Modul");

                XmlElement xIdent = xdoc.CreateElement("Identify");
                // Format X1 writes at least one hex digit, so type 0x0A becomes "A", while the
                // version is padded to eight digits.
                Driver.CreateAttributeForElement(xdoc, ref xIdent, "Name", Convert.ToUInt16((pages[0].Registers[0x0000] as IRegisterVision).Value).ToString("X1"));
                Driver.CreateAttributeForElement(xdoc, ref xIdent, "Type", Convert.ToUInt16((pages[0].Registers[0x0001] as IRegisterVision).Value).ToString("X1"));
                Driver.CreateAttributeForElement(xdoc, ref xIdent, "Version", Convert.ToUInt32((pages[0].Registers[0x0004] as IRegisterVision).Value).ToString("X8"));
                xModul.AppendChild(xIdent);

                XmlElement xPages = xdoc.CreateElement("Pages");

                foreach (IPage page in Pages)
                {
                    // The identification page is skipped, so a saved file never holds or restores
                    // its values.
                    if (page.Header == "Идентификатор")
                        continue;
                    XmlElement xPage = xdoc.CreateElement("Page");
                    // The header written here is the key Read uses to find the page again.
                    Driver.CreateAttributeForElement(xdoc, ref xPage, "Header", page.Header);
                    
                    foreach (IRegisterMemory reg in page.Registers.Values)
                    {

                        XmlElement xRegister = xdoc.CreateElement("Register");
                        // Written as four hex digits, which Read parses back with base 16.
                        Driver.CreateAttributeForElement(xdoc, ref xRegister, "Offset", reg.Offset.ToString("X4"));
                        Driver.CreateAttributeForElement(xdoc, ref xRegister, "Value", Driver.ParseBuffer(reg.GetValue()));
                        xPage.AppendChild(xRegister);
                    }

                    xPages.AppendChild(xPage);
                }
                xModul.AppendChild(xPages);
                
                xdoc.AppendChild(xModul);
                // The file is written only after the whole document has been built, so an
                // exception while building leaves the target file untouched.
                xdoc.Save(file.FullName);
                return true;
            }
            catch (Exception)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
            
        }
        #endregion
    }




}
