/*
 * Drives one S100-series input module over Modbus frames and keeps a local register model of it
 * for the user interface. The constructor builds six register pages (identification, inputs,
 * status, counters, interface, configuration). It wires value-change handlers that relabel and
 * rescale channel readings whenever a channel type or range changes, and it creates the header,
 * footer and DIP views. Page read and write requests arrive at Page_NeedRead, Page_NeedWrite and
 * Page_NeedWrite_config, which build raw frames and queue them on the base Driver. Each answer
 * then passes through AnalyzeAnswerRTU, which signals page completion and copies the returned
 * bytes into the matching registers, while SaveAs and Read store and restore all register values
 * as XML checked against the module type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Windows.Controls;
using System.Threading;
using BelriZa.Core.View.S100;
using BelriZa.Core.Model.Devices.Base;

namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Класс для устройства S100-UAI
    /// </summary>
    public class S100UAI : Driver, IDevice
    {
        #region Реалия
        /// <summary>
        /// Indexes into pages. They must follow the order of the pages.Add calls in the
        /// constructor: identification, inputs, status, counters, interface, configuration. Every
        /// lookup below goes through these constants rather than through page headers, so inserting
        /// or reordering a page would send the handlers, the poll loop and AnalyzeAnswerRTU to the
        /// wrong page. The last constant, named CHANNELS, refers to the page headed "Конфигурация".
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_COUNTERS = 3;
        public const int CONST_PAGEINDEX_INTERFACE = 4;
        public const int CONST_PAGEINDEX_CHANNELS = 5;
        /// <summary>
        /// Background poll thread. TaskCirclerModed creates it when polling is switched on and
        /// keeps it while it is still alive.
        /// </summary>
        private Thread threadTaskCircler = null;
		/// <summary>
		/// Backing field for IsTaskCircler. The poll loop rereads it through the property on every
		/// pass, so clearing it also ends the loop after the current sleep and read round.
		/// </summary>
		bool isTaskCircler = false;
        /// <summary>
        /// Always true for this module; it is a fixed answer and is not derived from any register.
        /// </summary>
        public bool IsNeedLockCalibr { get { return true; } }    
        /// <summary>
        /// Raised from AnalyzeAnswerRTU for every answer, with the sent and received frames as text
        /// joined by " =&gt; ", before any error handling or register update.
        /// </summary>
        public event SenderStringDelegate onPackRecived;	
        /// <summary>
        /// Raised after a real change of IsTaskCircler, once the poll thread has been started or
        /// stopped.
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;
        public event SenderByteDelegate OnNeedChangeAddres;    
        /// <summary>
        /// Switches background polling on or off; TaskCirclerModed is reached only through this
        /// setter.
        /// </summary>
        public bool IsTaskCircler
        {
			get{ return isTaskCircler; }
			set
			{
				// Assigning the current value again is ignored, so the thread is not restarted and
				// IsTaskCirclerModed is not raised twice.
				if (isTaskCircler == value) return;
				// The field is stored before the thread starts because TaskProcessing loops on
				// IsTaskCircler; starting the thread first could let the loop read false and exit
				// at once.
				isTaskCircler = value;
				TaskCirclerModed(value);
				if (IsTaskCirclerModed != null) IsTaskCirclerModed(this);
			}
		}            
		/// <summary>
		/// Starts or stops the poll thread to match the new IsTaskCircler value; it is called only
		/// from the setter, after the field has changed.
		/// </summary>
		void TaskCirclerModed(bool circler)
		{
			if (!circler)
			{
				// Stopping aborts the poll thread only when one exists and is still running; a
				// thread that has already left its loop is left alone.
				if (threadTaskCircler != null) if (threadTaskCircler.IsAlive) threadTaskCircler.Abort();
				return;
			}
                        try
                        {
                            // An alive thread is kept, so switching polling on twice never runs
                            // two loops; a thread that has finished is replaced by a new one.
                            if ((threadTaskCircler != null) && (threadTaskCircler.IsAlive)) return;
                            threadTaskCircler = new Thread(TaskProcessing);
                            threadTaskCircler.Name = "Controller_Circler";
                            // A background thread, so a poll loop that is still running does not
                            // keep the process alive when the foreground threads end.
                            threadTaskCircler.IsBackground = true;
                            threadTaskCircler.Start();                            
                        }
                        catch
                        {
                            // If creating or starting the thread throws, the base Stop(true) is
                            // called; IsTaskCircler keeps the value the setter already stored.
                            Stop(true);
                        }
		} 
        /// <summary>
        /// Poll loop run on the background thread. Each round waits, then queues reads of the three
        /// fixed pages and of the page on screen, but only while the driver's send queue is empty.
        /// </summary>
        void TaskProcessing()
        {
            // Any exception, including one from a page read or from a null CurrentPage, is
            // swallowed and ends the loop. The thread then exits quietly without changing
            // IsTaskCircler.
            try
            {
                while (IsTaskCircler)
                {            
                    // The pause comes before each round, so the first requests go out one
                    // Settings_Interval after polling starts.
                    Thread.Sleep(this.Settings_Interval);                  
                    // A round is queued only when QueueCount is zero, so polls never pile up
                    // behind pending requests such as writes; while the queue stays non-empty,
                    // nothing is polled.
                    if (QueueCount == 0)
                    {   
                        // Status is requested first, then identification, then inputs. These three
                        // pages are read on every round, whatever page the user is viewing.
                        Pages[CONST_PAGEINDEX_STATUS].Read();                        
                        Pages[CONST_PAGEINDEX_INDENTIFY].Read();                        
                        Pages[CONST_PAGEINDEX_INPUTS].Read();
                        // The page on screen is added only when it is none of the three already
                        // read, so no page is requested twice in one round. Example: with the
                        // counters page shown, a round requests four pages; with the inputs page
                        // shown, it requests three.
                        if ((Pages[CONST_PAGEINDEX_STATUS] != CurrentPage) && (Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage) && (Pages[CONST_PAGEINDEX_INPUTS] != CurrentPage)) CurrentPage.Read();
                    }
                }
            }catch
            {            
            }
        }
        #endregion
        #region Параметры   
       
        /// <summary>
        /// Returns the live page list itself, not a copy; callers index it with the
        /// CONST_PAGEINDEX_* constants.
        /// </summary>
        public  List<IPage> Pages 
        { 
            get 
            { 
                return pages; 
            } 
        }
        /// <summary>
        /// The page the user is viewing; the poll loop reads it on each round unless it is one of
        /// the always-polled pages. The constructor sets it to the identification page, and a null
        /// value would end polling through the loop's catch.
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
        /// <summary>
        /// Filled only in the constructor, in the order the index constants assume.
        /// </summary>
        private List<IPage> pages = new List<IPage>();
        private IPage currentPage = null;
        /// <summary>
        /// DIP view refreshed from the type and range fields of registers 45050–45053 and exposed
        /// through DIPS.
        /// </summary>
        BelriZa.Core.View.S100.UAI_DIP dips = null;
        /// <summary>
        /// Footer view bound to the diagnostic register 30027 and the module temperature 30030.
        /// </summary>
        UserControl vfooter = null;
        /// <summary>
        /// Header view bound to the input registers, the module-type register and the channel
        /// diagnostics register.
        /// </summary>
        UserControl vheader = null;
        #endregion
        #region Обмен
        /// <summary>
        /// Module type code fixed at construction. It seeds register 30000, Read compares a file's
        /// Type against it shifted left 8 bits, and the header view receives the same shifted
        /// value.
        /// </summary>
        private readonly ushort moduleType;
        /// <summary>
        /// Display name passed to the header and used in Read's wrong-type message; the Name
        /// property does not use it.
        /// </summary>
        private readonly string moduleName;
        /// <summary>
        /// Public entry point. 0x6D is the code listed as "UAI-4" in the module-type combo box of
        /// register 30000, so a plain S100UAI starts out as that module.
        /// </summary>
        public S100UAI(byte _addres) : this(_addres, 0x6D, "UAI-4") { }
        /// <summary>
        /// Protected so a derived driver can reuse the whole register map with its own type code
        /// and name. The code becomes the initial value of register 30000 and is the only type Read
        /// accepts from a file.
        /// </summary>
        protected S100UAI(byte _addres, ushort _moduleType, string _moduleName)
            : base(_addres)
        {
            moduleType = _moduleType;
            moduleName = _moduleName;
            // Each answer the base Driver reports through onAnswer is handed to AnalyzeAnswerRTU
            // together with its request; that is where this class copies device data into
            // registers.
            onAnswer += AnalyzeAnswerRTU;
#region Создаём регистры           

            #region Идентификация
            // page is reused for each new page in turn, and the registers added below attach to
            // whichever page it refers to at that point.
            IPage page;
            // Identification page (index 0): module type, versions, factory data and the four
            // channel type codes 30007–30010, which drive the labels of the input values.
            pages.Add(page = new TPage(this, 4, 0, true, false, "Идентификатор", true));/*Страница регистров*/ 
            page.NeedRead += Page_NeedRead;
            // Module type. Its initial value is the constructor's moduleType, and the combo box
            // maps codes to model names. SaveAs writes this register's current value as the file's
            // Type.
            page.Registers.Add(30000, new TRegister_Simply(page, 30000, true, "Тип модуля", ERegValueType.UInt16, moduleType, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("DI-16", (ushort)0x67)).AddComboBoxValue(new ComboBoxValue("DO-16", (ushort)0x68)).AddComboBoxValue(new ComboBoxValue("RO-8", (ushort)0x70)).AddComboBoxValue(new ComboBoxValue("AI-6", (ushort)0x65)).AddComboBoxValue(new ComboBoxValue("AO-4", (ushort)0x66)).AddComboBoxValue(new ComboBoxValue("UI-4", (ushort)0x6C)).AddComboBoxValue(new ComboBoxValue("UAI-4", (ushort)0x6D)).AddComboBoxValue(new ComboBoxValue("RTD-6", (ushort)0x6A)).AddComboBoxValue(new ComboBoxValue("TC-8", (ushort)0x6B)) as TRegister_Simply);/*Регистр "Тип модуля"*/
            page.Registers.Add(30001, new TRegister_Simply(page, 30001, true, "Версия ВПО", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));/*Регистр "Версия ВПО"*/
            page.Registers.Add(30002, new TRegister_Simply(page, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));/*Регистр "Конструктивное исполнение модуля"*/
            // Factory number; FactoryNumber formats it to eight digits.
            page.Registers.Add(30003, new TRegister_Simply(page, 30003, true, "Заводской номер", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));/*Регистр "Заводской номер"*/
            page.Registers.Add(30004, new TRegister_Simply(page, 30004, true, "Дата производства", ERegValueType.UInt16, (ushort)0x117, ERegVisionType.DateS100));/*Регистр "Дата производства"*/
            page.Registers.Add(30005, new TRegister_Simply(page, 30005, true, "Версия метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));/*Регистр "Версия метрологической части"*/
            page.Registers.Add(30006, new TRegister_Simply(page, 30006, true, "CRC метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));/*Регистр "CRC метрологической части"*/            
            // Channel 1 type as one 16-bit code. The low byte is the measurement kind and the high
            // byte is the range or sensor, using the same byte values as the two fields of
            // configuration register 45050. Example: 0x401 is kind 0x01 (voltage) with range 0x04,
            // listed as 0...1 V. channel_type1_OnValueChanged splits the code the same way to
            // relabel and rescale input 30019.
            page.Registers.Add(30007, new TRegister_Simply(page, 30007, true, "Тип канала 1", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 4...20 мА", (ushort)0x0)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...20 мА", (ushort)0x100)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...5 мА", (ushort)0x400)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - -5...5 мА", (ushort)0x500)).AddComboBoxValue(new ComboBoxValue("Ток активный - 4...20 мА", (ushort)0x8)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...20 мА", (ushort)0x108)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...5 мА", (ushort)0x408)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...10 В", (ushort)0x1)).AddComboBoxValue(new ComboBoxValue("Напряжение - -10...10 В", (ushort)0x101)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...1 В", (ushort)0x401)).AddComboBoxValue(new ComboBoxValue("Напряжение - -1...1 В", (ushort)0x501)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...100 мВ", (ushort)0x801)).AddComboBoxValue(new ComboBoxValue("Напряжение - -100...100 мВ", (ushort)0x901)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип R", (ushort)0x2)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип S", (ushort)0x102)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип J", (ushort)0x302)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип T", (ushort)0x402)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип E", (ushort)0x502)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип K", (ushort)0x602)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип N", (ushort)0x702)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A1", (ushort)0x802)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A2", (ushort)0x902)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A3", (ushort)0xA02)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип L", (ushort)0xB02)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...400 Ом", (ushort)0x3)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...4000 Ом", (ushort)0x103)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 21 α=0,00391", (ushort)0x4)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 23 α=0,00426", (ushort)0x104)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt50 α=0,00385", (ushort)0x204)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50П α=0,00391", (ushort)0x304)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00426", (ushort)0x404)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00428", (ushort)0x504)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt100 α=0,00385", (ushort)0x704)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100П α=0,00391", (ushort)0x804)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00426", (ushort)0x904)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00428", (ushort)0xA04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100Н α=0,00617", (ushort)0xB04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt1000 α=0,00385", (ushort)0xC04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000П α=0,00391", (ushort)0xD04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000Н α=0,00617", (ushort)0x1004)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Ni1000 α=0,00500", (ushort)0x1104)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...400 Ом", (ushort)0x5)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...4000 Ом", (ushort)0x105)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 21 α=0,00391", (ushort)0x6)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 23 α=0,00426", (ushort)0x106)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt50 α=0,00385", (ushort)0x206)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50П α=0,00391", (ushort)0x306)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00426", (ushort)0x406)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00428", (ushort)0x506)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt100 α=0,00385", (ushort)0x706)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100П α=0,00391", (ushort)0x806)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00426", (ushort)0x906)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00428", (ushort)0xA06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100Н α=0,00617", (ushort)0xB06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt1000 α=0,00385", (ushort)0xC06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000П α=0,00391", (ushort)0xD06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000Н α=0,00617", (ushort)0x1006)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Ni1000 α=0,00500", (ushort)0x1106)) as TRegister_Simply);/*Регистр "Тип канала 1"*/
            // Channel 2 type, with the same code table as channel 1; it drives the label and
            // factor of input 30020.
            page.Registers.Add(30008, new TRegister_Simply(page, 30008, true, "Тип канала 2", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 4...20 мА", (ushort)0x0)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...20 мА", (ushort)0x100)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...5 мА", (ushort)0x400)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - -5...5 мА", (ushort)0x500)).AddComboBoxValue(new ComboBoxValue("Ток активный - 4...20 мА", (ushort)0x8)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...20 мА", (ushort)0x108)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...5 мА", (ushort)0x408)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...10 В", (ushort)0x1)).AddComboBoxValue(new ComboBoxValue("Напряжение - -10...10 В", (ushort)0x101)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...1 В", (ushort)0x401)).AddComboBoxValue(new ComboBoxValue("Напряжение - -1...1 В", (ushort)0x501)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...100 мВ", (ushort)0x801)).AddComboBoxValue(new ComboBoxValue("Напряжение - -100...100 мВ", (ushort)0x901)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип R", (ushort)0x2)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип S", (ushort)0x102)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип J", (ushort)0x302)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип T", (ushort)0x402)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип E", (ushort)0x502)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип K", (ushort)0x602)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип N", (ushort)0x702)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A1", (ushort)0x802)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A2", (ushort)0x902)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A3", (ushort)0xA02)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип L", (ushort)0xB02)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...400 Ом", (ushort)0x3)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...4000 Ом", (ushort)0x103)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 21 α=0,00391", (ushort)0x4)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 23 α=0,00426", (ushort)0x104)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt50 α=0,00385", (ushort)0x204)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50П α=0,00391", (ushort)0x304)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00426", (ushort)0x404)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00428", (ushort)0x504)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt100 α=0,00385", (ushort)0x704)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100П α=0,00391", (ushort)0x804)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00426", (ushort)0x904)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00428", (ushort)0xA04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100Н α=0,00617", (ushort)0xB04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt1000 α=0,00385", (ushort)0xC04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000П α=0,00391", (ushort)0xD04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000Н α=0,00617", (ushort)0x1004)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Ni1000 α=0,00500", (ushort)0x1104)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...400 Ом", (ushort)0x5)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...4000 Ом", (ushort)0x105)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 21 α=0,00391", (ushort)0x6)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 23 α=0,00426", (ushort)0x106)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt50 α=0,00385", (ushort)0x206)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50П α=0,00391", (ushort)0x306)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00426", (ushort)0x406)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00428", (ushort)0x506)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt100 α=0,00385", (ushort)0x706)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100П α=0,00391", (ushort)0x806)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00426", (ushort)0x906)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00428", (ushort)0xA06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100Н α=0,00617", (ushort)0xB06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt1000 α=0,00385", (ushort)0xC06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000П α=0,00391", (ushort)0xD06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000Н α=0,00617", (ushort)0x1006)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Ni1000 α=0,00500", (ushort)0x1106)) as TRegister_Simply);/*Регистр "Тип канала 2"*/
            // Channel 3 type, with the same code table; it drives input 30021.
            page.Registers.Add(30009, new TRegister_Simply(page, 30009, true, "Тип канала 3", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 4...20 мА", (ushort)0x0)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...20 мА", (ushort)0x100)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...5 мА", (ushort)0x400)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - -5...5 мА", (ushort)0x500)).AddComboBoxValue(new ComboBoxValue("Ток активный - 4...20 мА", (ushort)0x8)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...20 мА", (ushort)0x108)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...5 мА", (ushort)0x408)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...10 В", (ushort)0x1)).AddComboBoxValue(new ComboBoxValue("Напряжение - -10...10 В", (ushort)0x101)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...1 В", (ushort)0x401)).AddComboBoxValue(new ComboBoxValue("Напряжение - -1...1 В", (ushort)0x501)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...100 мВ", (ushort)0x801)).AddComboBoxValue(new ComboBoxValue("Напряжение - -100...100 мВ", (ushort)0x901)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип R", (ushort)0x2)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип S", (ushort)0x102)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип J", (ushort)0x302)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип T", (ushort)0x402)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип E", (ushort)0x502)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип K", (ushort)0x602)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип N", (ushort)0x702)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A1", (ushort)0x802)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A2", (ushort)0x902)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A3", (ushort)0xA02)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип L", (ushort)0xB02)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...400 Ом", (ushort)0x3)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...4000 Ом", (ushort)0x103)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 21 α=0,00391", (ushort)0x4)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 23 α=0,00426", (ushort)0x104)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt50 α=0,00385", (ushort)0x204)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50П α=0,00391", (ushort)0x304)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00426", (ushort)0x404)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00428", (ushort)0x504)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt100 α=0,00385", (ushort)0x704)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100П α=0,00391", (ushort)0x804)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00426", (ushort)0x904)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00428", (ushort)0xA04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100Н α=0,00617", (ushort)0xB04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt1000 α=0,00385", (ushort)0xC04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000П α=0,00391", (ushort)0xD04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000Н α=0,00617", (ushort)0x1004)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Ni1000 α=0,00500", (ushort)0x1104)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...400 Ом", (ushort)0x5)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...4000 Ом", (ushort)0x105)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 21 α=0,00391", (ushort)0x6)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 23 α=0,00426", (ushort)0x106)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt50 α=0,00385", (ushort)0x206)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50П α=0,00391", (ushort)0x306)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00426", (ushort)0x406)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00428", (ushort)0x506)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt100 α=0,00385", (ushort)0x706)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100П α=0,00391", (ushort)0x806)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00426", (ushort)0x906)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00428", (ushort)0xA06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100Н α=0,00617", (ushort)0xB06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt1000 α=0,00385", (ushort)0xC06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000П α=0,00391", (ushort)0xD06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000Н α=0,00617", (ushort)0x1006)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Ni1000 α=0,00500", (ushort)0x1106)) as TRegister_Simply);/*Регистр "Тип канала 3"*/
            // Channel 4 type, with the same code table; it drives input 30022.
            page.Registers.Add(30010, new TRegister_Simply(page, 30010, true, "Тип канала 4", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 4...20 мА", (ushort)0x0)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...20 мА", (ushort)0x100)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - 0...5 мА", (ushort)0x400)).AddComboBoxValue(new ComboBoxValue("Ток пассивный - -5...5 мА", (ushort)0x500)).AddComboBoxValue(new ComboBoxValue("Ток активный - 4...20 мА", (ushort)0x8)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...20 мА", (ushort)0x108)).AddComboBoxValue(new ComboBoxValue("Ток активный - 0...5 мА", (ushort)0x408)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...10 В", (ushort)0x1)).AddComboBoxValue(new ComboBoxValue("Напряжение - -10...10 В", (ushort)0x101)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...1 В", (ushort)0x401)).AddComboBoxValue(new ComboBoxValue("Напряжение - -1...1 В", (ushort)0x501)).AddComboBoxValue(new ComboBoxValue("Напряжение - 0...100 мВ", (ushort)0x801)).AddComboBoxValue(new ComboBoxValue("Напряжение - -100...100 мВ", (ushort)0x901)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип R", (ushort)0x2)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип S", (ushort)0x102)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип J", (ushort)0x302)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип T", (ushort)0x402)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип E", (ushort)0x502)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип K", (ushort)0x602)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип N", (ushort)0x702)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A1", (ushort)0x802)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A2", (ushort)0x902)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип A3", (ushort)0xA02)).AddComboBoxValue(new ComboBoxValue("Температура TC - тип L", (ushort)0xB02)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...400 Ом", (ushort)0x3)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3х - 0...4000 Ом", (ushort)0x103)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 21 α=0,00391", (ushort)0x4)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - ТСП гр 23 α=0,00426", (ushort)0x104)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt50 α=0,00385", (ushort)0x204)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50П α=0,00391", (ushort)0x304)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00426", (ushort)0x404)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 50М α=0,00428", (ushort)0x504)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt100 α=0,00385", (ushort)0x704)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100П α=0,00391", (ushort)0x804)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00426", (ushort)0x904)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100М α=0,00428", (ushort)0xA04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 100Н α=0,00617", (ushort)0xB04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Pt1000 α=0,00385", (ushort)0xC04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000П α=0,00391", (ushort)0xD04)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - 1000Н α=0,00617", (ushort)0x1004)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x - Ni1000 α=0,00500", (ushort)0x1104)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...400 Ом", (ushort)0x5)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4х - 0...4000 Ом", (ushort)0x105)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 21 α=0,00391", (ushort)0x6)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - ТСП гр 23 α=0,00426", (ushort)0x106)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt50 α=0,00385", (ushort)0x206)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50П α=0,00391", (ushort)0x306)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00426", (ushort)0x406)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 50М α=0,00428", (ushort)0x506)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt100 α=0,00385", (ushort)0x706)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100П α=0,00391", (ushort)0x806)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00426", (ushort)0x906)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100М α=0,00428", (ushort)0xA06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 100Н α=0,00617", (ushort)0xB06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Pt1000 α=0,00385", (ushort)0xC06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000П α=0,00391", (ushort)0xD06)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - 1000Н α=0,00617", (ushort)0x1006)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4x - Ni1000 α=0,00500", (ushort)0x1106)) as TRegister_Simply);/*Регистр "Тип канала 4"*/
            #endregion
            #region Входы
            // Inputs page (index 1): cold-junction temperature, the four channel values and the
            // discrete input bits. The header view receives every register of this page.
            pages.Add(page = new TPage(this, 4, 0, true, false, "Входы", true));/*Страница регистров*/ 
            page.NeedRead += Page_NeedRead;
            // Signed 16-bit value with a fixed factor of 0.1; unlike the channel values, the type
            // handlers never rescale it.
            page.Registers.Add(30018, new TRegister_Simply(page, 30018, true, "Температура холодного спая, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });/*Регистр "Температура холодного спая"*/
            // Channel values start labelled as current in µA with factor 1.
            // channel_type1_OnValueChanged rewrites both the Header and the Multiplexor of
            // register 30019 + channel index whenever the identification type code changes.
            page.Registers.Add(30019, new TRegister_Simply(page, 30019, true, "Канал-1 Значение тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал-1 Значение тока"*/             
            page.Registers.Add(30020, new TRegister_Simply(page, 30020, true, "Канал-2 Значение тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал-2 Значение тока"*/
            page.Registers.Add(30021, new TRegister_Simply(page, 30021, true, "Канал-3 Значение тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал-3 Значение тока"*/
            page.Registers.Add(30022, new TRegister_Simply(page, 30022, true, "Канал-4 Значение тока, мкА", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал-4 Значение тока"*/  
            TRegister_Parent parentDI;
            // Parent register that holds the four discrete inputs as one-bit children at positions
            // 0–3, all taken from this one 16-bit word.
            page.Registers.Add(30023, parentDI = new TRegister_Parent(page, 30023));/*Регистр "Состояние дискретных входов"*/
            parentDI
                .AddChild(new TRegister_Child(page, parentDI, 0, 1, true, "DI-1", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDI, 1, 1, true, "DI-2", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDI, 2, 1, true, "DI-3", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDI, 3, 1, true, "DI-4", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            #endregion
            #region Статус
            // Status page (index 2): diagnostic words, channel error fields, cold-junction
            // diagnostics, module temperature and cycle time. AnalyzeAnswerRTU signals its
            // completion when a request covers 30027.
            pages.Add(page = new TPage(this, 4, 0, true, true, "Статус", true));/*Страница регистров*/ 
            (page as TPage).NeedRead += Page_NeedRead;
            TRegister_Parent parentDIAG;
            // Diagnostic word split into eleven one-bit flags at positions 0–10; the footer view
            // receives this parent register.
            page.Registers.Add(30027, parentDIAG = new TRegister_Parent(page, 30027));/*Регистр "Диагностика 1"*/
            parentDIAG
                .AddChild(new TRegister_Child(page, parentDIAG, 0, 1, true, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 1, 1, true, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 2, 1, true, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 3, 1, true, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 4, 1, true, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 5, 1, true, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 6, 1, true, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 7, 1, true, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 8, 1, true, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 9, 1, true, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAG, 10, 1, true, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            TRegister_Parent parentDIAGCH;
            // Channel diagnostics packed as four 2-bit fields at positions 0, 2, 4 and 6, one per
            // channel, each holding a code 0–3 from the list: normal, below minimum, above
            // maximum, open circuit. Example: raw 0x0C is binary 00001100, so the channel 2 field
            // (bits 2–3) reads 3 and the others read 0. The header view receives this parent
            // register.
            page.Registers.Add(30028, parentDIAGCH = new TRegister_Parent(page, 30028));/*Регистр "Диагностика каналов"*/
            parentDIAGCH
                .AddChild(new TRegister_Child(page, parentDIAGCH, 0, 2, true, "Ошибка канала 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ниже минимального значения", (byte)1)).AddComboBoxValue(new ComboBoxValue("Выше максемального значения", (byte)2)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи (авария)", (byte)3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAGCH, 2, 2, true, "Ошибка канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ниже минимального значения", (byte)1)).AddComboBoxValue(new ComboBoxValue("Выше максемального значения", (byte)2)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи (авария)", (byte)3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAGCH, 4, 2, true, "Ошибка канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ниже минимального значения", (byte)1)).AddComboBoxValue(new ComboBoxValue("Выше максемального значения", (byte)2)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи (авария)", (byte)3)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentDIAGCH, 6, 2, true, "Ошибка канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ниже минимального значения", (byte)1)).AddComboBoxValue(new ComboBoxValue("Выше максемального значения", (byte)2)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи (авария)", (byte)3)) as TRegister_Child); 
            page.Registers.Add(30029, new TRegister_Simply(page, 30029, true, "Холодный спай. Ошибки канала", ERegValueType.UInt16, (ushort)0x480, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ниже минимального значения", (byte)1)).AddComboBoxValue(new ComboBoxValue("Выше максемального значения", (byte)2)).AddComboBoxValue(new ComboBoxValue("Обрыв цепи (авария)", (byte)3)) as TRegister_Simply);/*Регистр "Диагностика холодного спая"*/
            // Module temperature with a factor of 0.1; the footer view also receives it.
            page.Registers.Add(30030, new TRegister_Simply(page, 30030, true, "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });/*Регистр "Температура модуля"*/
            // Offset 30031 has no register, so any value returned for it in a read spanning it is
            // skipped by AnalyzeAnswerRTU.
            page.Registers.Add(30032, new TRegister_Simply(page, 30032, true, "Время цикла измерения модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });/*Регистр "Время цикла измерения модуля"*/
            #endregion
            #region Счётчики
            // Counters page (index 3): written through Page_NeedWrite, without the extra frame
            // that the interface and configuration pages send.
            pages.Add(page = new TPage(this, 3, 0x10, false, false, "Счетчики"));/*Страница регистров*/ 
            (page as TPage).NeedRead += Page_NeedRead;
            (page as TPage).NeedWrite += Page_NeedWrite;
            // Each TRegister_Mega spans several 16-bit registers, so the offsets step by 2 (40002,
            // 40004 and so on). AnalyzeAnswerRTU copies Length registers' worth of bytes into each
            // one, starting from its own position in the request.
            page.Registers.Add(40002, new TRegister_Mega(page, 40002, false, "Счетчик 1", ERegValueType.UInt32, (UInt32)0, ERegVisionType.Numeric));/*Регистр "Счетчик 1"*/
            page.Registers.Add(40004, new TRegister_Mega(page, 40004, false, "Счетчик 2", ERegValueType.UInt32, (UInt32)0, ERegVisionType.Numeric));/*Регистр "Счетчик 2"*/
            page.Registers.Add(40006, new TRegister_Mega(page, 40006, false, "Счетчик 3", ERegValueType.UInt32, (UInt32)0, ERegVisionType.Numeric));/*Регистр "Счетчик 3"*/
            page.Registers.Add(40008, new TRegister_Mega(page, 40008, false, "Счетчик 4", ERegValueType.UInt32, (UInt32)0, ERegVisionType.Numeric));/*Регистр "Счетчик 4"*/
            #endregion
            #region Интерфейс
            // Interface page (index 4): communication settings written through
            // Page_NeedWrite_config, so each write is preceded by the fixed frame built there.
            pages.Add(page = new TPage(this, 3, 0x10, false, false, "Интерфейс"));/*Страница регистров*/ 
            (page as TPage).NeedRead += Page_NeedRead;
            (page as TPage).NeedWrite += Page_NeedWrite_config;
            TRegister_Parent parentINTERFACE_1;
            // The Modbus address is an 8-bit child at position 0 of register 45000. Any request
            // that covers 45000 also signals the whole interface page in AnalyzeAnswerRTU.
            page.Registers.Add(45000, parentINTERFACE_1 = new TRegister_Parent(page, 45000));/*Регистр "Modbus адрес"*/
            parentINTERFACE_1
                .AddChild(new TRegister_Child(page, parentINTERFACE_1, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (Byte)1, ERegVisionType.Numeric));
            // The baud rate is stored as the rate divided by 100; the default 0x480 is 1152, which
            // is the "115200" entry.
            page.Registers.Add(45001, new TRegister_Simply(page, 45001, false, "Скорость", ERegValueType.UInt16, (ushort)0x480, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("2400", (uint)24)).AddComboBoxValue(new ComboBoxValue("4800", (uint)48)).AddComboBoxValue(new ComboBoxValue("9600", (uint)96)).AddComboBoxValue(new ComboBoxValue("14400", (uint)144)).AddComboBoxValue(new ComboBoxValue("19200", (uint)192)).AddComboBoxValue(new ComboBoxValue("38400", (uint)384)).AddComboBoxValue(new ComboBoxValue("57600", (uint)576)).AddComboBoxValue(new ComboBoxValue("115200", (uint)1152)).AddComboBoxValue(new ComboBoxValue("230400", (uint)2304)) as TRegister_Simply);/*Регистр "Скорость"*/
            page.Registers.Add(45002, new TRegister_Simply(page, 45002, false, "Четность", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("нет", (uint)0)).AddComboBoxValue(new ComboBoxValue("even", (uint)1)).AddComboBoxValue(new ComboBoxValue("odd", (uint)2)) as TRegister_Simply);/*Регистр "Четность"*/
            page.Registers.Add(45003, new TRegister_Simply(page, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)0x1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("1", (uint)1)).AddComboBoxValue(new ComboBoxValue("2", (uint)2)) as TRegister_Simply);/*Регистр "Количество стоп-бит"*/
            // Network timeout with a factor of 0.1; the tooltip states that a value of 0 turns the
            // timeout reaction off.
            page.Registers.Add(45004, new TRegister_Simply(page, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)0x32, ERegVisionType.Multiplexor) { ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включениеиндикатора Er1.\r\nЕсли значение в регистре равно нулю, то указанные действия невыполняются", Multiplexor = 0.1 });/*Регистр "Сетевой таймаут"*/
            #endregion
            #region Конфигурация
            // Configuration page (index CONST_PAGEINDEX_CHANNELS): function switches, thresholds,
            // filters, counter modes and the per-channel type and range registers 45050–45053, all
            // written through Page_NeedWrite_config.
            pages.Add(page = new TPage(this, 3, 0x10, false, false, "Конфигурация"));/*Страница регистров*/ 
            (page as TPage).NeedRead += Page_NeedRead;
            (page as TPage).NeedWrite += Page_NeedWrite_config;
            #region Переключатели
            TRegister_Parent parentCONFIG;
            // Ten one-bit switches. For channel n, the analog enable sits at position 2(n−1) and
            // the discrete enable at 2(n−1)+1; bits 8 and 9 control cold-junction compensation and
            // the correction coefficients.
            page.Registers.Add(45009, parentCONFIG = new TRegister_Parent(page, 45009));/*Регистр "Выбор функций"*/
            parentCONFIG
                .AddChild(new TRegister_Child(page, parentCONFIG, 0, 1, false, "Канал-1: аналоговые измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 1, 1, false, "Канал-1: дискретные измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 2, 1, false, "Канал-2: аналоговые измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 3, 1, false, "Канал-2: дискретные измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 4, 1, false, "Канал-3: аналоговые измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 5, 1, false, "Канал-3: дискретные измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 6, 1, false, "Канал-4: аналоговые измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 7, 1, false, "Канал-4: дискретные измерения", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 8, 1, false, "Отключение компенсации холодного спая", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentCONFIG, 9, 1, false, "Отключение поправочных коэффициентов", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)) as TRegister_Child);
            #endregion
            #region Пороги
            // Thresholds occupy the pairs 45010+2·index (low) and 45011+2·index (high).
            // channel_type1_cfg_OnValueChanged depends on this layout to relabel and rescale them
            // for the channel's type and range. Example: channel 3 (index 2) uses 45014 and 45015.
            page.Registers.Add(45010, new TRegister_Simply(page, 45010, false, "Канал 1 - нижнее пороговое значение", ERegValueType.Int16, (ushort)3800, ERegVisionType.Multiplexor) { ToolTip = "Значение канала ниже указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)", Multiplexor = 1 });/*Регистр "Канал 1 - нижнее пороговое значение"*/
            page.Registers.Add(45011, new TRegister_Simply(page, 45011, false, "Канал 1 - верхнее пороговое значение", ERegValueType.Int16, (ushort)20500, ERegVisionType.Multiplexor) { ToolTip = "Значение канала выше указанного будет генерировать аварию\r\n(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)", Multiplexor = 1 });/*Регистр "Канал 1 - верхнее пороговое значение"*/
            page.Registers.Add(45012, new TRegister_Simply(page, 45012, false, "Канал 2 - нижнее пороговое значение", ERegValueType.Int16, (ushort)3800, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 2 - нижнее пороговое значение"*/
            page.Registers.Add(45013, new TRegister_Simply(page, 45013, false, "Канал 2 - верхнее пороговое значение", ERegValueType.Int16, (ushort)20500, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 2 - верхнее пороговое значение"*/
            page.Registers.Add(45014, new TRegister_Simply(page, 45014, false, "Канал 3 - нижнее пороговое значение", ERegValueType.Int16, (ushort)3800, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 3 - нижнее пороговое значение"*/
            page.Registers.Add(45015, new TRegister_Simply(page, 45015, false, "Канал 3 - верхнее пороговое значение", ERegValueType.Int16, (ushort)20500, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 3 - верхнее пороговое значение"*/
            page.Registers.Add(45016, new TRegister_Simply(page, 45016, false, "Канал 4 - нижнее пороговое значение", ERegValueType.Int16, (ushort)3800, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 4 - нижнее пороговое значение"*/
            page.Registers.Add(45017, new TRegister_Simply(page, 45017, false, "Канал 4 - верхнее пороговое значение", ERegValueType.Int16, (ushort)20500, ERegVisionType.Multiplexor) { Multiplexor = 1 });/*Регистр "Канал 4 - верхнее пороговое значение"*/
            #endregion
            #region Фильтры
            // Filter time constants 45034–45037 and debounce times 45038–45041, each with a factor
            // of 0.01. 45034 is the register AnalyzeAnswerRTU looks for to signal that this page
            // was read or written, so any request for this page must include it.
            page.Registers.Add(45034, new TRegister_Simply(page, 45034, false, "Канал 1 - постоянная времени фильтра, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 1 - постоянная времени фильтра"*/
            page.Registers.Add(45035, new TRegister_Simply(page, 45035, false, "Канал 2 - постоянная времени фильтра, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 2 - постоянная времени фильтра"*/
            page.Registers.Add(45036, new TRegister_Simply(page, 45036, false, "Канал 3 - постоянная времени фильтра, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 3 - постоянная времени фильтра"*/
            page.Registers.Add(45037, new TRegister_Simply(page, 45037, false, "Канал 4 - постоянная времени фильтра, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 4 - постоянная времени фильтра"*/
            page.Registers.Add(45038, new TRegister_Simply(page, 45038, false, "Канал 1 - время устранения дребезга, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 1 - время устранения дребезга"*/
            page.Registers.Add(45039, new TRegister_Simply(page, 45039, false, "Канал 2 - время устранения дребезга, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 2 - время устранения дребезга"*/
            page.Registers.Add(45040, new TRegister_Simply(page, 45040, false, "Канал 3 - время устранения дребезга, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 3 - время устранения дребезга"*/
            page.Registers.Add(45041, new TRegister_Simply(page, 45041, false, "Канал 4 - время устранения дребезга, сек", ERegValueType.UInt16, (ushort)10, ERegVisionType.Multiplexor) { Multiplexor = 0.01 });/*Регистр "Канал 4 - время устранения дребезга"*/
            #endregion
            #region Счётчики
            TRegister_Parent parentTYPECOUNTERS;
            // Counter modes: one 8-bit field per channel pair, with channels 1–2 in the low byte
            // and channels 3–4 in the high byte; the value 0 turns the pair off.
            page.Registers.Add(45042, parentTYPECOUNTERS = new TRegister_Parent(page, 45042));/*Регистр "Выбор режима счётчиков"*/
            parentTYPECOUNTERS
                .AddChild(new TRegister_Child(page, parentTYPECOUNTERS, 0, 8, false, "Канал 1,2 - режим счётчиков", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Инкремент", (byte)0x11)).AddComboBoxValue(new ComboBoxValue("Инкремент-декремент", (byte)0x22)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentTYPECOUNTERS, 8, 8, false, "Канал 3,4 - режим счётчиков", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Отключен", (byte)0)).AddComboBoxValue(new ComboBoxValue("Инкремент", (byte)0x11)).AddComboBoxValue(new ComboBoxValue("Инкремент-декремент", (byte)0x22)) as TRegister_Child);
            #endregion
            #region Выбор типов измерений
            TRegister_Parent parentTYPECH1;
            // Channel 1 type in the low byte and range in the high byte, the same split as the
            // identification code 30007. The type child feeds three handlers: the range-list
            // rebuild, the unit and factor update of the thresholds, and the DIP view. The range
            // child feeds the last two.
            page.Registers.Add(45050, parentTYPECH1 = new TRegister_Parent(page, 45050));/*Регистр "Стандартные входы  , Весь аттрибут"*/
            // The range child starts with the current ranges in its list;
            // channel_type2_OnValueChanged replaces that list once the type child changes.
            parentTYPECH1
                .AddChild(new TRegister_Child(page, parentTYPECH1, 0, 8, false, "Канал 1 - тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ток активный", (byte)0x8)).AddComboBoxValue(new ComboBoxValue("Напряжение", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("Температура TC", (byte)0x2)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3x", (byte)0x3)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4x", (byte)0x5)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4X", (byte)0x6)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentTYPECH1, 8, 8, false, "Канал 1 - диапазон", ERegValueType.UInt8, (byte)0x1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА", (byte)0x0)).AddComboBoxValue(new ComboBoxValue("0-20 мА", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("0-5 мА", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("-5-5 мА", (byte)0x5)) as TRegister_Child);
            TRegister_Parent parentTYPECH2;
            // Channel 2 type and range, wired to the same handlers as 45050.
            page.Registers.Add(45051, parentTYPECH2 = new TRegister_Parent(page, 45051));/*Регистр "Стандартные входы  , Весь аттрибут"*/
            parentTYPECH2
                .AddChild(new TRegister_Child(page, parentTYPECH2, 0, 8, false, "Канал 2 - тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ток активный", (byte)0x8)).AddComboBoxValue(new ComboBoxValue("Напряжение", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("Температура TC", (byte)0x2)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3x", (byte)0x3)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4x", (byte)0x5)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4X", (byte)0x6)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentTYPECH2, 8, 8, false, "Канал 2 - диапазон", ERegValueType.UInt8, (byte)0x1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА", (byte)0x0)).AddComboBoxValue(new ComboBoxValue("0-20 мА", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("0-5 мА", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("-5-5 мА", (byte)0x5)) as TRegister_Child);
            TRegister_Parent parentTYPECH3;
            // Channel 3 type and range, wired to the same handlers as 45050.
            page.Registers.Add(45052, parentTYPECH3 = new TRegister_Parent(page, 45052));/*Регистр "Стандартные входы  , Весь аттрибут"*/
            parentTYPECH3
                .AddChild(new TRegister_Child(page, parentTYPECH3, 0, 8, false, "Канал 3 - тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ток активный", (byte)0x8)).AddComboBoxValue(new ComboBoxValue("Напряжение", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("Температура TC", (byte)0x2)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3x", (byte)0x3)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4x", (byte)0x5)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4X", (byte)0x6)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentTYPECH3, 8, 8, false, "Канал 3 - диапазон", ERegValueType.UInt8, (byte)0x1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА", (byte)0x0)).AddComboBoxValue(new ComboBoxValue("0-20 мА", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("0-5 мА", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("-5-5 мА", (byte)0x5)) as TRegister_Child);
            TRegister_Parent parentTYPECH4;
            // Channel 4 type and range, wired to the same handlers as 45050.
            page.Registers.Add(45053, parentTYPECH4 = new TRegister_Parent(page, 45053));/*Регистр "Стандартные входы  , Весь аттрибут"*/
            parentTYPECH4
                .AddChild(new TRegister_Child(page, parentTYPECH4, 0, 8, false, "Канал 4 - тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Ток пассивный", (byte)0)).AddComboBoxValue(new ComboBoxValue("Ток активный", (byte)0x8)).AddComboBoxValue(new ComboBoxValue("Напряжение", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("Температура TC", (byte)0x2)).AddComboBoxValue(new ComboBoxValue("Сопротивление 3x", (byte)0x3)).AddComboBoxValue(new ComboBoxValue("Температура RTD 3x", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("Сопротивление 4x", (byte)0x5)).AddComboBoxValue(new ComboBoxValue("Температура RTD 4X", (byte)0x6)) as TRegister_Child)
                .AddChild(new TRegister_Child(page, parentTYPECH4, 8, 8, false, "Канал 4 - диапазон", ERegValueType.UInt8, (byte)0x1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("4-20 мА", (byte)0x0)).AddComboBoxValue(new ComboBoxValue("0-20 мА", (byte)0x1)).AddComboBoxValue(new ComboBoxValue("0-5 мА", (byte)0x4)).AddComboBoxValue(new ComboBoxValue("-5-5 мА", (byte)0x5)) as TRegister_Child);
            #endregion
            #endregion
#endregion
#region Прикрузываем событий
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007U] as TRegister_Simply).OnValueChanged += channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30008U] as TRegister_Simply).OnValueChanged += channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30009U] as TRegister_Simply).OnValueChanged += channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30010U] as TRegister_Simply).OnValueChanged += channel_type1_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type2_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1].OnValueChanged += channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1].OnValueChanged += channel_type1_cfg_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1].OnValueChanged += channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1].OnValueChanged += channel_dips_OnValueChanged;
#endregion

            // Must exist before any configuration type or range value changes, because
            // channel_dips_OnValueChanged calls DIPS.Update on it.
            dips = new BelriZa.Core.View.S100.UAI_DIP();

            // The footer reads the diagnostic register 30027 and the module temperature 30030 from
            // the status page.
            vfooter = new VFooterS100((pages[CONST_PAGEINDEX_STATUS].Registers[30027U] as TRegister_Parent),(pages[CONST_PAGEINDEX_STATUS].Registers[30030U] as TRegister_Simply));

            List<TRegister_Simply> temp = new List<TRegister_Simply>();
            // Collects every inputs-page register as TRegister_Simply for the header. The as
            // operator yields null for a register of another type, and that null is still added,
            // so the list has one entry per register of the page.
            foreach (KeyValuePair<uint, IRegisterMemory> reg in Pages[CONST_PAGEINDEX_INPUTS].Registers) temp.Add((reg.Value as TRegister_Simply));
            // The header receives the type register, the module name, the type code shifted into
            // the high byte (0x6D becomes 0x6D00) and the channel diagnostics parent 30028.
            vheader = new VHeaderS100(temp, (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000U] as TRegister_Simply), moduleName, (ushort)(moduleType << 8), (pages[CONST_PAGEINDEX_STATUS].Registers[30028U] as TRegister_Parent));

            // onStop and onNeedStop both run Driver_onStop, which re-enables read events and
            // clears IsOpacity on every register.
            onStop += Driver_onStop;
            onNeedStop += Driver_onStop;
            // The identification page is shown first, so at the start the poll loop reads only its
            // three fixed pages.
            CurrentPage = pages[CONST_PAGEINDEX_INDENTIFY];

            // Pushes the initial type and range of all four channels into the DIP view in channel
            // order, type before range; later changes repeat this through
            // channel_dips_OnValueChanged.
            DIPS.Update((pages[CONST_PAGEINDEX_CHANNELS].Registers[45050] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053] as TRegister_Parent).Childs[1]);

            // Sets the initial label and factor of inputs 30019–30022 from 0, the registers'
            // initial value, which takes the current-in-µA branch with factor 1. The argument must
            // be a boxed ushort because the handler unboxes it as UInt16.
            channel_type1_OnValueChanged((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007U] as TRegister_Simply),(ushort)0);
            channel_type1_OnValueChanged((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30008U] as TRegister_Simply),(ushort)0);
            channel_type1_OnValueChanged((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30009U] as TRegister_Simply),(ushort)0);
            channel_type1_OnValueChanged((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30010U] as TRegister_Simply),(ushort)0);

            // Sets the initial units and factor of the threshold pairs 45010–45017 from each
            // channel's default type and range. The handler reads both children itself, so the
            // value argument is ignored; with the defaults, type 0 and range 1, this gives ", мкА"
            // and factor 1.
            channel_type1_cfg_OnValueChanged((pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1],(ushort)1);
            channel_type1_cfg_OnValueChanged((pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1],(ushort)1);
            channel_type1_cfg_OnValueChanged((pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1],(ushort)1);
            channel_type1_cfg_OnValueChanged((pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1],(ushort)1);
        }           
        /// <summary>
        /// Gives access to the DIP view created in the constructor.
        /// </summary>
        public BelriZa.Core.View.S100.UAI_DIP DIPS 
        { 
            get 
            { 
                return dips; 
            } 
        }
        /// <summary>
        /// Relabels and rescales one channel's threshold pair from that channel's type and range
        /// fields; it runs when either field changes.
        /// </summary>
        private void channel_type1_cfg_OnValueChanged(object sender, object value)
        {
            // The channel index comes from the parent's offset: 45050 gives 0 and 45053 gives 3.
            // The sender must be a child of one of those parents, which holds for both the type
            // child and the range child.
            UInt32 index = ((sender as TRegister_Child).Parent.Offset - 45050);
            // Both fields are reread from the parent instead of using value, so the result is the
            // same whichever child changed.
            byte config_type = (byte)((((sender as TRegister_Child).Parent as TRegister_Parent).Childs[0]).Value);
            byte config_range = (byte)((((sender as TRegister_Child).Parent as TRegister_Parent).Childs[1]).Value);
            // Defaults for any type or range without a case below: no unit suffix and factor 1.
            // Both thresholds of the channel, 45010+2·index and 45011+2·index, receive the same
            // Header suffix and Multiplexor.
            string multstr = "";
            double multipl = 1;
            // Passive current (0x00) and active current (0x08) give µA with factor 1 whatever the
            // range.
            switch (config_type)
            {
                case 0x00:
                    multstr = ", мкА";
                    multipl = 1;
                    break;
                case 0x08:
                    multstr = ", мкА";
                    multipl = 1;
                    break;
                // For voltage, the factor depends on the range code. Example: range 0x04 (0...1 V)
                // gives mV with factor 0.1, range 0x08 (0...100 mV) gives 0.01, and ranges 0x00
                // and 0x01 keep factor 1; any other range leaves the defaults.
                case 0x01:
                    switch (config_range)
                    {
                        case 0x00:
                            multstr = ", мВ";
                            multipl = 1;
                            break;
                        case 0x01:
                            multstr = ", мВ";
                            multipl = 1;
                            break;
                        case 0x04:
                            multstr = ", мВ";
                            multipl = 0.1;
                            break;
                        case 0x05:
                            multstr = ", мВ";
                            multipl = 0.1;
                            break;
                        case 0x08:
                            multstr = ", мВ";
                            multipl = 0.01;
                            break;
                        case 0x09:
                            multstr = ", мВ";
                            multipl = 0.01;
                            break;

                    }
                    break;
                // Thermocouple temperature is shown in °C with a factor of 0.1 for every sensor
                // type.
                case 0x02:
                    multstr = ", °С";
                    multipl = 0.1;
                    break;
                // Resistance with three wires: range 0 (0...400 Ω) uses factor 0.1 and any other
                // range uses factor 1.
                case 0x03:
                    if (config_range == 0)
                    {
                        multstr = ", Ом";
                        multipl = 0.1;
                    }
                    else 
                    {
                        multstr = ", Ом";
                        multipl = 1;
                    }
                    break;
                // RTD temperature with three wires: °C with a factor of 0.1 for every sensor.
                case 0x04:
                    multstr = ", °С";
                    multipl = 0.1;
                    break;
                // Four-wire resistance follows the same range rule as the three-wire case.
                case 0x05:
                    if (config_range == 0)
                    {
                        multstr = ", Ом";
                        multipl = 0.1;
                    }
                    else 
                    {
                        multstr = ", Ом";
                        multipl = 1;
                    }
                    break;
                case 0x06:
                    multstr = ", °С";
                    multipl = 0.1;
                    break;
            }

            ((pages[CONST_PAGEINDEX_CHANNELS].Registers[45010 + index * 2] as TRegister_Simply)).Header = "Канал " + (index + 1).ToString() + " нижнее пороговое значение" + multstr;
            ((pages[CONST_PAGEINDEX_CHANNELS].Registers[45011 + index * 2] as TRegister_Simply)).Header = "Канал " + (index + 1).ToString() + " верхнее пороговое значение" + multstr;
            ((pages[CONST_PAGEINDEX_CHANNELS].Registers[45010 + index * 2] as TRegister_Simply)).Multiplexor = multipl;
            ((pages[CONST_PAGEINDEX_CHANNELS].Registers[45011 + index * 2] as TRegister_Simply)).Multiplexor = multipl;
        }
        /// <summary>
        /// Relabels and rescales one input value register from the identification type code of its
        /// channel.
        /// </summary>
        private void channel_type1_OnValueChanged(object sender, object value)
        {
            // index = offset − 30007, so the identification registers 30007–30010 map to channels
            // 0–3 and to the inputs 30019 + index.
            UInt32 index = ((sender as TRegister_Simply).Offset - 30007);
            // value must be a boxed ushort; any other boxed type fails the unboxing cast.
            UInt16 ch_type_value = (UInt16)value;
            // The high byte goes into ch_type and the low byte into ch_range. The outer switch
            // runs on ch_range, which holds the measurement kind, and the inner choices on
            // ch_type, which holds the range. Example: 0x801 gives ch_range 0x01 and ch_type 0x08,
            // that is voltage 0...100 mV, so the label becomes "напряжения, мВ" and the factor
            // 0.01.
            byte ch_type = (byte)((ch_type_value & 0xFF00) >> 8);
            byte ch_range = (byte)(ch_type_value & 0xFF);
            // Unknown codes leave an empty unit text and factor 1, so the header ends in "Значение
            // " with nothing after it. The result goes to the Header and Multiplexor of input
            // 30019 + index.
            string multstr = "";
            double multipl = 1;
            // Kinds 0x00 and 0x08 are current and always give µA with factor 1.
            switch (ch_range)
            {
                case 0x00:
                    multstr = "тока, мкА";
                    multipl = 1;
                    break;
                case 0x08:
                    multstr = "тока, мкА";
                    multipl = 1;
                    break;
                // For voltage, the high byte selects the factor: 0x00 and 0x01 give 1, 0x04 and
                // 0x05 give 0.1, and 0x08 and 0x09 give 0.01.
                case 0x01:
                    switch (ch_type)
                    {
                        case 0x00:
                            multstr = "напряжения, мВ";
                            multipl = 1;
                            break;
                        case 0x01:
                            multstr = "напряжения, мВ";
                            multipl = 1;
                            break;
                        case 0x04:
                            multstr = "напряжения, мВ";
                            multipl = 0.1;
                            break;
                        case 0x05:
                            multstr = "напряжения, мВ";
                            multipl = 0.1;
                            break;
                        case 0x08:
                            multstr = "напряжения, мВ";
                            multipl = 0.01;
                            break;
                        case 0x09:
                            multstr = "напряжения, мВ";
                            multipl = 0.01;
                            break;

                    }
                    break;
                case 0x02:
                    multstr = "температуры TC, °С";
                    multipl = 0.1;
                    break;
                // Resistance: a high byte of 0 (0...400 Ω) gives factor 0.1 and anything else
                // gives 1; the four-wire case below follows the same rule.
                case 0x03:
                    if (ch_type == 0)
                    {
                        multstr = "сопротивления 3x, Ом";
                        multipl = 0.1;
                    }
                    else 
                    {
                        multstr = "сопротивления 3x, Ом";
                        multipl = 1;
                    }
                    break;
                // RTD and thermocouple kinds always give °C with a factor of 0.1, whatever sensor
                // the high byte names.
                case 0x04:
                    multstr = "температуры RTD 3x, °С";
                    multipl = 0.1;
                    break;
                case 0x05:
                    if (ch_type == 0)
                    {
                        multstr = "сопротивления 4x, Ом";
                        multipl = 0.1;
                    }
                    else 
                    {
                        multstr = "сопротивления 4x, Ом";
                        multipl = 1;
                    }
                    break;
                case 0x06:
                    multstr = "температуры RTD 4x, °С";
                    multipl = 0.1;
                    break;
            }
            (pages[CONST_PAGEINDEX_INPUTS].Registers[30019 + index] as TRegister_Simply).Header = "Канал-" + (index + 1).ToString() + " Значение " + multstr;
            (pages[CONST_PAGEINDEX_INPUTS].Registers[30019 + index] as TRegister_Simply).Multiplexor = multipl;
        }
        /// <summary>
        /// Ignores sender and value and resends all eight type and range children to the DIP view,
        /// so one change refreshes every channel. The argument order must match the DIPS.Update
        /// call in the constructor.
        /// </summary>
        private void channel_dips_OnValueChanged(object sender, object value)
        {
            DIPS.Update((pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0],
                       (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1]);
        }
        /// <summary>
        /// Rebuilds the list of range choices for one channel from the channel's current type.
        /// </summary>
        private void channel_type2_OnValueChanged(object sender, object value)
        {
            // The sender must be the type child (Childs[0]). Its parent is one of 45050–45053, and
            // Childs[1] is that channel's range field.
            TRegister_Parent parent = ((sender as TRegister_Child).Parent as TRegister_Parent);

            // The range list is emptied first, so any type code without a case below (anything
            // other than 0x00–0x06 and 0x08) leaves an empty list.
            parent.Childs[1].ComboBoxValues.Clear();
            // The type is reread from the parent rather than taken from value.
            byte ch_type = (byte)parent.Childs[0].Value;
            switch (ch_type)
            {
                // Active current (0x08) offers three ranges; passive current (0x00) adds -5...5 mA
                // as a fourth.
                case 0x08:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("4...20 мА", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...20 мА", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...5 мА", (byte)4));
                    break;
                case 0x00:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("4...20 мА", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...20 мА", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...5 мА", (byte)4));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("-5...5 мА", (byte)5));
                    break;
                // The voltage range codes 0, 1, 4, 5, 8 and 9 match the high byte of the
                // identification type codes; for example, 0x401 is 0...1 V.
                case 0x01:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...10 В", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("-10...10 В", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...1 В", (byte)4));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("-1...1 В", (byte)5));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...100 мВ", (byte)8));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("-100...100 мВ", (byte)9));
                    break;
                // Thermocouple codes skip 2, so the list runs 0, 1, 3 and then on to 11.
                case 0x02:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип R", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип S", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип J", (byte)3));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип T", (byte)4));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип E", (byte)5));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип K", (byte)6));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип N", (byte)7));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип A1", (byte)8));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип A2", (byte)9));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип A3", (byte)10));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Тип L", (byte)11));
                    break;
                case 0x03:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...400 Ом", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...4000 Ом", (byte)1));
                    break;
                // RTD sensor codes skip 6, 14 and 15; the same list is repeated for the four-wire
                // kind (0x06).
                case 0x04:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("ТСП гр 21 α=0,00391", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("ТСП гр 23 α=0,00426", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt50 α=0,00385", (byte)2));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50П α=0,00391", (byte)3));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50М α=0,00426", (byte)4));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50М α=0,00428", (byte)5));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt100 α=0,00385", (byte)7));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100П α=0,00391", (byte)8));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100М α=0,00426", (byte)9));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100М α=0,00428", (byte)10));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100Н α=0,00617", (byte)11));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt1000 α=0,00385", (byte)12));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("1000П α=0,00391", (byte)13));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("1000Н α=0,00617", (byte)16));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Ni1000 α=0,00500", (byte)17));
                    break;
                case 0x05:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...400 Ом", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("0...4000 Ом", (byte)1));
                    break;
                case 0x06:
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("ТСП гр 21 α=0,00391", (byte)0));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("ТСП гр 23 α=0,00426", (byte)1));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt50 α=0,00385", (byte)2));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50П α=0,00391", (byte)3));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50М α=0,00426", (byte)4));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("50М α=0,00428", (byte)5));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt100 α=0,00385", (byte)7));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100П α=0,00391", (byte)8));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100М α=0,00426", (byte)9));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100М α=0,00428", (byte)10));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("100Н α=0,00617", (byte)11));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Pt1000 α=0,00385", (byte)12));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("1000П α=0,00391", (byte)13));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("1000Н α=0,00617", (byte)16));
                    parent.Childs[1].AddComboBoxValue(new ComboBoxValue("Ni1000 α=0,00500", (byte)17));
                    break;
            }

            // Called once, after the new list is complete, rather than after each entry is added.
            parent.Childs[1].ComboBoxValuesChange();    
        }
        /// <summary>
        /// Writes every register of every page to an XML file and reports success as true or false.
        /// </summary>
        public bool SaveAs(System.IO.FileInfo file)/*Сохранить регистры в файл*/
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // Root element. Read expects the layout written below: Identify as the first child
                // with the Name and Type attributes in that order, and Pages as the second child.
                XmlElement elem = xDoc.CreateElement("Modul");
                            XmlElement element = xDoc.CreateElement("Identify");
                                // Read checks the first attribute of Identify, by position,
                                // against "S100".
                                CreateAttributeForElement(xDoc, ref element , "Name", "S100");
                                // Type is the current value of register 30000 shifted into the
                                // high byte and written as four hex digits; 0x6D becomes "6D00".
                                // Because it comes from the register rather than from moduleType,
                                // a device reporting another type produces a file that Read on
                                // this driver rejects.
                                CreateAttributeForElement(xDoc, ref element , "Type", (Convert.ToUInt16((pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000U] as IRegisterVision).Value) << 8).ToString("X4"));
                    elem.AppendChild(element);
                            XmlElement pel = xDoc.CreateElement("Pages");
                            // One Page element per page, identified only by its Header text, which
                            // Read uses to find the page again.
                            foreach (IPage page in Pages)
                            {
                                XmlElement pageelem = xDoc.CreateElement("Page");
                                    CreateAttributeForElement(xDoc, ref pageelem, "Header", page.Header);
                                // Every register of the page is written, parent registers as a
                                // whole word without their children, in the order the page's
                                // register dictionary enumerates them.
                                foreach (IRegisterMemory register in page.Registers.Values)
                                {
                                        XmlElement regelem = xDoc.CreateElement("Register");
                                        // The offset is written in hex with at least four digits,
                                        // so 45010 becomes "AFD2"; Read parses it back with base
                                        // 16.
                                        CreateAttributeForElement(xDoc, ref regelem, "Offset", register.Offset.ToString("X4"));
                                        // Value holds the register's bytes as produced by
                                        // ParseBuffer; Read turns them back with UnParseBuffer.
                                        CreateAttributeForElement(xDoc, ref regelem, "Value",ParseBuffer(register.GetValue()));
                                        pageelem.AppendChild(regelem);
                                }
                                pel.AppendChild(pageelem);
                            }
                    elem.AppendChild(pel);
                xDoc.AppendChild(elem);
                // Any failure while building or writing the file, including IO errors, ends in the
                // catch.
                xDoc.Save(file.FullName);
                return true;
            }
            catch (Exception)
            {
                // Errors are reported through MakeException with a fixed message, and the method
                // returns false instead of throwing.
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        /// <summary>
        /// Loads register values from an XML file written by SaveAs, after checking the module
        /// family and type.
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                UInt32 offset;
                string name;
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(file.FullName);
                XmlNode xRoot = xDoc.DocumentElement;
                // Read events are switched off on every page while values are loaded, and each of
                // the three exits below switches them back on. Any new return path must do the
                // same.
                foreach (IPage page in Pages) page.GenerateReadEvents = false;
                // The module family is taken from the first attribute of the first child, so the
                // file must keep SaveAs' element and attribute order; a missing node or attribute
                // throws into the catch.
                string head_string = (string)(((xRoot.ChildNodes[0] as XmlNode).Attributes[0] as XmlAttribute).Value);
                if (head_string != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage page in Pages) page.GenerateReadEvents = true;
                    return false;
                }
                // Type is parsed as hex and compared with moduleType shifted left 8 bits. For
                // UAI-4, "6D00" is 0x6D00 = 27904, which matches 0x6D << 8.
                UInt32 type_string = Convert.ToUInt16(((xRoot.ChildNodes[0] as XmlNode).Attributes[1] as XmlAttribute).Value, 16);
                if (type_string != moduleType << 8)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем " + moduleName + "!");
                    foreach (IPage page in Pages) page.GenerateReadEvents = true;
                    return false;
                }
                // Pages are taken from the second child of the root. Each child must be a Page
                // element; any other element throws and leads to the "damaged file" message.
                foreach (XmlNode childnode in (xRoot.ChildNodes[1] as XmlNode).ChildNodes)
                {
                    if (childnode.Name != "Page") throw (new Exception());
                    name = (string)(childnode.Attributes["Header"].Value);
                    foreach (IPage page in Pages)
                    {
                        // Pages are matched by Header text; a saved Page whose header matches no
                        // page is skipped.
                        if (page.Header.Equals(name))
                        {
                            foreach (XmlNode registernode in (childnode as XmlNode).ChildNodes)
                            {
                                // Offsets unknown to the page are skipped, so a file from a map
                                // with extra or missing registers loads partly without any error.
                                offset = Convert.ToUInt32(registernode.Attributes["Offset"].Value, 16);
                                byte[] buffer = UnParseBuffer((string)(registernode.Attributes["Value"].Value));
                                // SetValue is applied as each register is found, so if a later
                                // node fails, the values already set stay loaded even though false
                                // is returned.
                                if (page.Registers.ContainsKey(offset))  page.Registers[offset].SetValue(buffer);
                            }
                        }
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

        /// <summary>
        /// Removes the value handlers attached in the constructor's event block. Each -= here must
        /// mirror a += there, with the same register and child index, or that handler stays
        /// attached.
        /// </summary>
        public void Dispose()
        {
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30007U] as TRegister_Simply).OnValueChanged -= channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30008U] as TRegister_Simply).OnValueChanged -= channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30009U] as TRegister_Simply).OnValueChanged -= channel_type1_OnValueChanged;
            (pages[CONST_PAGEINDEX_INDENTIFY].Registers[30010U] as TRegister_Simply).OnValueChanged -= channel_type1_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type2_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type2_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_type1_cfg_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_type1_cfg_OnValueChanged;

            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[0].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45050U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45051U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45052U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_dips_OnValueChanged;
            (pages[CONST_PAGEINDEX_CHANNELS].Registers[45053U] as TRegister_Parent).Childs[1].OnValueChanged -= channel_dips_OnValueChanged;
        }
        /// <summary>
        /// Requests all six pages in index order, unlike the poll loop, which reads only status,
        /// identification, inputs and the page on screen.
        /// </summary>
        public void ReadAll()
        {
            Pages[CONST_PAGEINDEX_INDENTIFY].Read();
            Pages[CONST_PAGEINDEX_INPUTS].Read();
            Pages[CONST_PAGEINDEX_STATUS].Read();
            Pages[CONST_PAGEINDEX_COUNTERS].Read();
            Pages[CONST_PAGEINDEX_INTERFACE].Read();
            Pages[CONST_PAGEINDEX_CHANNELS].Read();
        }
        /// <summary>
        /// Write handler for the interface and configuration pages: it queues a fixed frame, then
        /// the register write, then starts sending.
        /// </summary>
        private void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            // Before each write, a fixed frame made of the device address and constant bytes is
            // queued, so it sits ahead of the write in the send list.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));
            // The write frame is: address, function, start offset (high byte first), register
            // count (high byte first), byte count and data. Its length is therefore 7 plus the
            // data length.
            byte[] pack = new byte[7 + buffer.Length];
            pack[0] = Addres;
            pack[1] = function;
            pack[2] = (byte)(offset >> 8);
            pack[3] = (byte)(offset & 0xFF);
            pack[4] = (byte)(count_regs >> 8);
            pack[5] = (byte)(count_regs & 0xFF);
            // The byte count is count_regs·2 truncated to 8 bits. It equals the data length only
            // when buffer holds exactly two bytes per register and count_regs is at most 127.
            pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++) pack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(pack));
            // StartSend is called once, after both frames are queued.
            StartSend();
        }
        /// <summary>
        /// Write handler for the counters page: the same frame as Page_NeedWrite_config, without
        /// the leading fixed frame.
        /// </summary>
        private void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            // Example: offset 0x1234 with 2 registers and 4 data bytes gives address, function,
            // 0x12, 0x34, 0x00, 0x02, 0x04, then the data, which is 11 bytes in total.
            byte[] pack = new byte[7 + buffer.Length];
            pack[0] = Addres;
            pack[1] = function;
            pack[2] = (byte)(offset >> 8);
            pack[3] = (byte)(offset & 0xFF);
            pack[4] = (byte)(count_regs >> 8);
            pack[5] = (byte)(count_regs & 0xFF);
            pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++) pack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(pack));
            StartSend();
        }
        /// <summary>
        /// Read handler shared by every page: it queues one request for the page's register range
        /// and starts sending.
        /// </summary>
        private void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            // The six-byte request is address, function, offset and register count, each 16-bit
            // value high byte first; 11 registers from 0x0010 give 0x00 0x10 0x00 0x0B.
            AddPackToList(GeneratePack(new byte[] { Addres, function, (byte)(offset >> 8), (byte)(offset & 0xFF), (byte)(count_regs >> 8), (byte)(count_regs & 0xFF) }));
            StartSend();
        }
        /// <summary>
        /// Factory number as text, built from register 30003 of the identification page.
        /// </summary>
        public string FactoryNumber
        {
            get
            {
                // The value is unboxed as ushort and padded to eight digits, so 1234 becomes
                // "00001234"; the largest value, 65535, still fits.
                return string.Format("{0:00000000}", (ushort)(Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30003U] as IRegisterVision).Value);
            }
        }
        /// <summary>
        /// A constant "S100-UAI", whatever moduleName the constructor received.
        /// </summary>
        public string Name
        {
            get
            {
                return "S100-UAI";
            }
        }
        /// <summary>
        /// Runs when the driver stops or needs to stop. It restores every page and register to a
        /// neutral display state.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (IPage page in Pages)
            {
                // Re-enables read events on every page, including any left switched off by an
                // import.
                page.GenerateReadEvents = true;
                foreach (IRegisterMemory register in page.Registers.Values)
                {
                    // Visual registers are cleared directly. Registers that are not
                    // IRegisterVision but are parents have each child cleared instead, so packed
                    // bit fields are reset as well.
                    if (register is IRegisterVision) (register as IRegisterVision).IsOpacity = false;
                    else if (register is TRegister_Parent)
                    {
                        foreach (IRegisterVision child in (register as TRegister_Parent).Childs) child.IsOpacity = false;
                    }
                }
            }
        }
        /// <summary>
        /// Footer view created in the constructor.
        /// </summary>
        public UserControl vFooter
        {
            get
            {
                return vfooter;
            }
        }
        /// <summary>
        /// Header view created in the constructor.
        /// </summary>
        public UserControl vHeader
        {
            get
            {
                return vheader;
            }
        }
        /// <summary>
        /// Handles one answer: it reports exception replies, signals page completion, then copies
        /// the register data into the model.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            // The trace event fires for every answer, exception replies included.
            if (onPackRecived != null) onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            // An exception reply carries the request's function code plus 128, so a read with
            // function 3 answered with 0x83 (131) takes this branch.
            if (rPack.Function == sPack.Function + 128)
            {
                string errorString = "";
                // The error byte is read at ErrCodeIndex of the reply buffer.
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x1:
                        errorString = "Принятый код функции не поддерживается";
                        break;
                    case 0x2:
                        errorString = "Указанный адрес данных не доступен";
                        break;
                    case 0x3:
                        errorString = "Недопустимая величина данных";
                        break;
                    case 0x4:
                        errorString = "Заблокирован от записи";
                        break;
                    // Code 6 returns false at once, without MakeException. Every other code
                    // reports the error and returns true, so an exception reply never updates
                    // register values.
                    case 0x6:
                        errorString = "Нужно повторить";
                        return false;
                    default:
                        errorString = "Неидентефицируемый код ошибки";
                        break;
                }
                MakeException("Некорректное обращение к ПЛК: " + errorString);
                return true;
            }
            // The register numbers covered by the request drive the update. On a write, the data
            // is taken from the sent frame; on a read, it comes from the received frame.
            uint[] arrayRegNumsSend = sPack.GetRegNums();
            byte[] regsBuffer = sPack.isWrite ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            // A null data buffer returns false before any page signal or register update.
            if (regsBuffer == null) return false;
            // Completion is signalled per page when the request includes one marker register:
            // 45034 for configuration, 45000 for interface, 30019 for inputs, 30027 for status,
            // 30000 for identification. The counters page has no marker. These signals fire before
            // the new values are stored below.
            if (arrayRegNumsSend.Contains(45034U))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_CHANNELS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_CHANNELS].CallReaded();
            if (arrayRegNumsSend.Contains(45000U))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INTERFACE].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INTERFACE].CallReaded();
            if (arrayRegNumsSend.Contains(30019U))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INPUTS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INPUTS].CallReaded();
            if (arrayRegNumsSend.Contains(30027U))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_STATUS].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_STATUS].CallReaded();
            if (arrayRegNumsSend.Contains(30000U))
                if (sPack.isWrite)
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallWrited();
                else
                    Pages[CONST_PAGEINDEX_INDENTIFY].CallReaded();
            try
            {
                // regsBuffer is indexed by the register's position i in the request, two bytes per
                // register.
                for (int i = 0; i < arrayRegNumsSend.Length; i++)
                {
                    uint RegNum = arrayRegNumsSend[i];
                    // Every page is searched for the number; numbers with no register, such as
                    // 30031, are skipped while i still advances.
                    foreach (IPage page in Pages)
                    {
                        if (page.Registers.ContainsKey(RegNum))
                        {
                            int regsLen = 1;
                            IRegisterMemory reg = page.Registers[RegNum];
                            // A TRegister_Mega takes Length consecutive registers' bytes, starting
                            // at its own position. Example: a read of 30018–30023 returns 12
                            // bytes, and for 30019 (i = 1) the copied bytes are 2 and 3.
                            if (reg is TRegister_Mega) regsLen = (reg as TRegister_Mega).Length;
                            byte[] buffer = new byte[regsLen * 2];
                            for (int j = 0; j < regsLen; j++)
                            {
                                buffer[j * 2] = regsBuffer[(j + i) * 2];
                                buffer[j * 2 + 1] = regsBuffer[(j + i) * 2 + 1];
                            }
                            reg.SetValue(buffer);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If a multi-register value runs past the end of regsBuffer, the index error lands
                // here and is reported with its message; registers set earlier in the loop keep
                // their new values.
                MakeException(e.Message);
            }
            // Returns true even when the copy loop hit an exception.
            return true;
        }
        #endregion
    }
}
