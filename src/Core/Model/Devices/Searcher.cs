/*
 * Scans bus addresses 1 to 247 one at a time and reports what answers at each one. For every
 * address, ReadNextAddress queues an identify request (function 0x11), a one-register read of
 * input register 30000 (function 0x04), or both, depending on the static flags IsSearchCS and
 * IsSearchS100, and then starts sending through the Driver base class. Each reply reaches
 * AnalyzeAnswer, which decodes the identify bytes or a module code into a ModulTypes value and
 * raises OnDeviceFound with the current Addres. A missing reply reaches Searcher_OnNotRecived
 * instead. Both paths move to the next address only when the send queue is empty, and OnFinish
 * fires after address 247 or when both flags are off. ParseS300 is a static helper that uses the
 * same S300 table as AnalyzeAnswer for a single register value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using BelriZa.Core.Model.Devices.Base;

namespace BelriZa.Core.Model.Devices
{
    /// <summary>
    /// Класс сканирования на наличие устройств
    /// </summary>
    public class Searcher :Driver, IDevice
    {
        /// <summary>
        /// Индификатор
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;

        /// <summary>
        /// Типы устройств для сканирования на ШД
        /// </summary>
        public enum ModulTypes : int
        {
            /// <summary>
            /// Unindefined is pinned to 0 through CONST_PAGEINDEX_INDENTIFY, and every later member
            /// takes the next integer in declaration order: CS1 = 1, CS2 = 2, S100DI = 12,
            /// S300_None_None = 21. Inserting or reordering members therefore shifts every value
            /// after the change. AnalyzeAnswer reports this member for an identify reply shorter
            /// than 12 bytes or with unexpected manufacturer or family bytes, and for an answer to
            /// a read at any offset other than 30000.
            /// </summary>
            Unindefined = CONST_PAGEINDEX_INDENTIFY,
            /// <summary>
            /// CS1 and CS2 come only from an identify (0x11) reply whose byte 0 is 61 and byte 2 is
            /// 10 or 11. AnalyzeAnswer picks CS1 when the firmware word from bytes 8 to 11 is at
            /// most 0x0100030D, and CS2 when it is above that.
            /// </summary>
            CS1,
            CS2,
            
            /// <summary>
            /// No method in this class reports the CPU_ or POWER members; they only occupy values 3
            /// to 11 in the numbering.
            /// </summary>
            CPU_S10,
            CPU_S100,
            CPU_S300,
            
            POWER1,
            POWER2,
            POWER3,
            POWER4,
            POWER5,
            POWER6,
            
            /// <summary>
            /// The S100 members are reported from a register-30000 reply whose first data byte is
            /// 0x00. Each one maps to a single second-byte code in AnalyzeAnswer; for example, 0x67
            /// gives S100DI and 0x6D gives S100UAI. The codes are not in enum order: 0x70 gives
            /// S100RO, and 0x65 gives S100AI.
            /// </summary>
            S100DI,
            S100DO,
            S100RO,
            
            S100AI,
            S100RTD,
            S100TC,
            
            S100AO,
            
            S100UI,
            S100UAI,
            
            /// <summary>
            /// The 121 S300 members form an 11 by 11 grid. The first slot of each name is the outer
            /// group and the second slot the inner one, and both run None, DI, DO, RO, RTD, TC, AI,
            /// AIh, AO, AOh, AIh4. Because of this order, a member's distance from S300_None_None
            /// equals its first index times 11 plus its second index. For example, S300_DI_DO lies
            /// 1*11+2 = 13 past it, which is value 34.
            /// </summary>
            S300_None_None,
            S300_None_DI,
            S300_None_DO,
            S300_None_RO,
    
            S300_None_RTD,
            S300_None_TC,
            
            S300_None_AI,
            S300_None_AIh,
            S300_None_AO,
            S300_None_AOh,
            S300_None_AIh4,
            
            S300_DI_None,
            S300_DI_DI,
            S300_DI_DO,
            S300_DI_RO,
    
            S300_DI_RTD,
            S300_DI_TC,
            
            S300_DI_AI,
            S300_DI_AIh,
            S300_DI_AO,
            S300_DI_AOh,
            S300_DI_AIh4,
            
            S300_DO_None,
            S300_DO_DI,
            S300_DO_DO,
            S300_DO_RO,
    
            S300_DO_RTD,
            S300_DO_TC,
            
            S300_DO_AI,
            S300_DO_AIh,
            S300_DO_AO,
            S300_DO_AOh,
            S300_DO_AIh4,
            
            S300_RO_None,
            S300_RO_DI,
            S300_RO_DO,
            S300_RO_RO,
    
            S300_RO_RTD,
            S300_RO_TC,
            
            S300_RO_AI,
            S300_RO_AIh,
            S300_RO_AO,
            S300_RO_AOh,
            S300_RO_AIh4,
            
            S300_RTD_None,
            S300_RTD_DI,
            S300_RTD_DO,
            S300_RTD_RO,
    
            S300_RTD_RTD,
            S300_RTD_TC,
            
            S300_RTD_AI,
            S300_RTD_AIh,
            S300_RTD_AO,
            S300_RTD_AOh,
            S300_RTD_AIh4,
            
            S300_TC_None,
            S300_TC_DI,
            S300_TC_DO,
            S300_TC_RO,
    
            S300_TC_RTD,
            S300_TC_TC,
            
            S300_TC_AI,
            S300_TC_AIh,
            S300_TC_AO,
            S300_TC_AOh,
            S300_TC_AIh4,
            
            S300_AI_None,
            S300_AI_DI,
            S300_AI_DO,
            S300_AI_RO,
    
            S300_AI_RTD,
            S300_AI_TC,
            
            S300_AI_AI,
            S300_AI_AIh,
            S300_AI_AO,
            S300_AI_AOh,
            S300_AI_AIh4,
            
            S300_AIh_None,
            S300_AIh_DI,
            S300_AIh_DO,
            S300_AIh_RO,
    
            S300_AIh_RTD,
            S300_AIh_TC,
            
            S300_AIh_AI,
            S300_AIh_AIh,
            S300_AIh_AO,
            S300_AIh_AOh,
            S300_AIh_AIh4,
            
            S300_AO_None,
            S300_AO_DI,
            S300_AO_DO,
            S300_AO_RO,
    
            S300_AO_RTD,
            S300_AO_TC,
            
            S300_AO_AI,
            S300_AO_AIh,
            S300_AO_AO,
            S300_AO_AOh,
            S300_AO_AIh4,
            
            S300_AOh_None,
            S300_AOh_DI,
            S300_AOh_DO,
            S300_AOh_RO,
    
            S300_AOh_RTD,
            S300_AOh_TC,
            
            S300_AOh_AI,
            S300_AOh_AIh,
            S300_AOh_AO,
            S300_AOh_AOh,
            S300_AOh_AIh4,
            
            S300_AIh4_None,
            S300_AIh4_DI,
            S300_AIh4_DO,
            S300_AIh4_RO,
    
            S300_AIh4_RTD,
            S300_AIh4_TC,
            
            S300_AIh4_AI,
            S300_AIh4_AIh,
            S300_AIh4_AO,
            S300_AIh4_AOh,
            S300_AIh4_AIh4 
        }

        /// <summary>
        /// Состояние модуля протокола S-300 в текущем регистре
        /// </summary>
        /// <param name="value">Значения регистра</param>
        /// <returns>Занимаемый ModelType</returns>
        public static ModulTypes? ParseS300(ushort value)
        {
            // The register value is split into its high byte pB[0] and low byte pB[1]. Only a high
            // byte of 0x30 is decoded; any other high byte falls straight through to the null
            // return.
            byte[] pB = new byte[2];
            pB[0] = (byte)(value >> 8);
            pB[1] = (byte)(value);
            if (pB[0] == 0x30)
            {
                // Within the low byte, the low nibble (0x0 to 0xA) picks the first slot of the
                // name and the high nibble (0x0 to 0xA) picks the second, each in the order None,
                // DI, DO, RO, RTD, TC, AI, AIh, AO, AOh, AIh4. For example, 0x3021 gives pB =
                // {0x30, 0x21}: low nibble 1 is DI and high nibble 2 is DO, so the result is
                // S300_DI_DO. AnalyzeAnswer repeats this same table, so the two must stay in step
                // for both to decode a module alike.
                switch (pB[1])
                {
                    case 0x00:
                        return ModulTypes.S300_None_None;
                    case 0x10:
                        return ModulTypes.S300_None_DI;
                    case 0x20:
                        return ModulTypes.S300_None_DO;
                    case 0x30:
                        return ModulTypes.S300_None_RO;
                    case 0x40:
                        return ModulTypes.S300_None_RTD;
                    case 0x50:
                        return ModulTypes.S300_None_TC;
                    case 0x60:
                        return ModulTypes.S300_None_AI;
                    case 0x70:
                        return ModulTypes.S300_None_AIh;
                    case 0x80:
                        return ModulTypes.S300_None_AO;
                    case 0x90:
                        return ModulTypes.S300_None_AOh;
                    case 0xA0:
                        return ModulTypes.S300_None_AIh4;
                    case 0x01:
                        return ModulTypes.S300_DI_None;
                    case 0x11:
                        return ModulTypes.S300_DI_DI;
                    case 0x21:
                        return ModulTypes.S300_DI_DO;
                    case 0x31:
                        return ModulTypes.S300_DI_RO;
                    case 0x41:
                        return ModulTypes.S300_DI_RTD;
                    case 0x51:
                        return ModulTypes.S300_DI_TC;
                    case 0x61:
                        return ModulTypes.S300_DI_AI;
                    case 0x71:
                        return ModulTypes.S300_DI_AIh;
                    case 0x81:
                        return ModulTypes.S300_DI_AO;
                    case 0x91:
                        return ModulTypes.S300_DI_AOh;
                    case 0xA1:
                        return ModulTypes.S300_DI_AIh4;
                    case 0x02:
                        return ModulTypes.S300_DO_None;
                    case 0x12:
                        return ModulTypes.S300_DO_DI;
                    case 0x22:
                        return ModulTypes.S300_DO_DO;
                    case 0x32:
                        return ModulTypes.S300_DO_RO;
                    case 0x42:
                        return ModulTypes.S300_DO_RTD;
                    case 0x52:
                        return ModulTypes.S300_DO_TC;
                    case 0x62:
                        return ModulTypes.S300_DO_AI;
                    case 0x72:
                        return ModulTypes.S300_DO_AIh;
                    case 0x82:
                        return ModulTypes.S300_DO_AO;
                    case 0x92:
                        return ModulTypes.S300_DO_AOh;
                    case 0xA2:
                        return ModulTypes.S300_DO_AIh4;
                    case 0x03:
                        return ModulTypes.S300_RO_None;
                    case 0x13:
                        return ModulTypes.S300_RO_DI;
                    case 0x23:
                        return ModulTypes.S300_RO_DO;
                    case 0x33:
                        return ModulTypes.S300_RO_RO;
                    case 0x43:
                        return ModulTypes.S300_RO_RTD;
                    case 0x53:
                        return ModulTypes.S300_RO_TC;
                    case 0x63:
                        return ModulTypes.S300_RO_AI;
                    case 0x73:
                        return ModulTypes.S300_RO_AIh;
                    case 0x83:
                        return ModulTypes.S300_RO_AO;
                    case 0x93:
                        return ModulTypes.S300_RO_AOh;
                    case 0xA3:
                        return ModulTypes.S300_RO_AIh4;
                    case 0x04:
                        return ModulTypes.S300_RTD_None;
                    case 0x14:
                        return ModulTypes.S300_RTD_DI;
                    case 0x24:
                        return ModulTypes.S300_RTD_DO;
                    case 0x34:
                        return ModulTypes.S300_RTD_RO;
                    case 0x44:
                        return ModulTypes.S300_RTD_RTD;
                    case 0x54:
                        return ModulTypes.S300_RTD_TC;
                    case 0x64:
                        return ModulTypes.S300_RTD_AI;
                    case 0x74:
                        return ModulTypes.S300_RTD_AIh;
                    case 0x84:
                        return ModulTypes.S300_RTD_AO;
                    case 0x94:
                        return ModulTypes.S300_RTD_AOh;
                    case 0xA4:
                        return ModulTypes.S300_RTD_AIh4;
                    case 0x05:
                        return ModulTypes.S300_TC_None;
                    case 0x15:
                        return ModulTypes.S300_TC_DI;
                    case 0x25:
                        return ModulTypes.S300_TC_DO;
                    case 0x35:
                        return ModulTypes.S300_TC_RO;
                    case 0x45:
                        return ModulTypes.S300_TC_RTD;
                    case 0x55:
                        return ModulTypes.S300_TC_TC;
                    case 0x65:
                        return ModulTypes.S300_TC_AI;
                    case 0x75:
                        return ModulTypes.S300_TC_AIh;
                    case 0x85:
                        return ModulTypes.S300_TC_AO;
                    case 0x95:
                        return ModulTypes.S300_TC_AOh;
                    case 0xA5:
                        return ModulTypes.S300_TC_AIh4;
                    case 0x06:
                        return ModulTypes.S300_AI_None;
                    case 0x16:
                        return ModulTypes.S300_AI_DI;
                    case 0x26:
                        return ModulTypes.S300_AI_DO;
                    case 0x36:
                        return ModulTypes.S300_AI_RO;
                    case 0x46:
                        return ModulTypes.S300_AI_RTD;
                    case 0x56:
                        return ModulTypes.S300_AI_TC;
                    case 0x66:
                        return ModulTypes.S300_AI_AI;
                    case 0x76:
                        return ModulTypes.S300_AI_AIh;
                    case 0x86:
                        return ModulTypes.S300_AI_AO;
                    case 0x96:
                        return ModulTypes.S300_AI_AOh;
                    case 0xA6:
                        return ModulTypes.S300_AI_AIh4;
                    case 0x07:
                        return ModulTypes.S300_AIh_None;
                    case 0x17:
                        return ModulTypes.S300_AIh_DI;
                    case 0x27:
                        return ModulTypes.S300_AIh_DO;
                    case 0x37:
                        return ModulTypes.S300_AIh_RO;
                    case 0x47:
                        return ModulTypes.S300_AIh_RTD;
                    case 0x57:
                        return ModulTypes.S300_AIh_TC;
                    case 0x67:
                        return ModulTypes.S300_AIh_AI;
                    case 0x77:
                        return ModulTypes.S300_AIh_AIh;
                    case 0x87:
                        return ModulTypes.S300_AIh_AO;
                    case 0x97:
                        return ModulTypes.S300_AIh_AOh;
                    case 0xA7:
                        return ModulTypes.S300_AIh_AIh4;
                    case 0x08:
                        return ModulTypes.S300_AO_None;
                    case 0x18:
                        return ModulTypes.S300_AO_DI;
                    case 0x28:
                        return ModulTypes.S300_AO_DO;
                    case 0x38:
                        return ModulTypes.S300_AO_RO;
                    case 0x48:
                        return ModulTypes.S300_AO_RTD;
                    case 0x58:
                        return ModulTypes.S300_AO_TC;
                    case 0x68:
                        return ModulTypes.S300_AO_AI;
                    case 0x78:
                        return ModulTypes.S300_AO_AIh;
                    case 0x88:
                        return ModulTypes.S300_AO_AO;
                    case 0x98:
                        return ModulTypes.S300_AO_AOh;
                    case 0xA8:
                        return ModulTypes.S300_AO_AIh4;
                    case 0x09:
                        return ModulTypes.S300_AOh_None;
                    case 0x19:
                        return ModulTypes.S300_AOh_DI;
                    case 0x29:
                        return ModulTypes.S300_AOh_DO;
                    case 0x39:
                        return ModulTypes.S300_AOh_RO;
                    case 0x49:
                        return ModulTypes.S300_AOh_RTD;
                    case 0x59:
                        return ModulTypes.S300_AOh_TC;
                    case 0x69:
                        return ModulTypes.S300_AOh_AI;
                    case 0x79:
                        return ModulTypes.S300_AOh_AIh;
                    case 0x89:
                        return ModulTypes.S300_AOh_AO;
                    case 0x99:
                        return ModulTypes.S300_AOh_AOh;
                    case 0xA9:
                        return ModulTypes.S300_AOh_AIh4;
                    case 0x0A:
                        return ModulTypes.S300_AIh4_None;
                    case 0x1A:
                        return ModulTypes.S300_AIh4_DI;
                    case 0x2A:
                        return ModulTypes.S300_AIh4_DO;
                    case 0x3A:
                        return ModulTypes.S300_AIh4_RO;
                    case 0x4A:
                        return ModulTypes.S300_AIh4_RTD;
                    case 0x5A:
                        return ModulTypes.S300_AIh4_TC;
                    case 0x6A:
                        return ModulTypes.S300_AIh4_AI;
                    case 0x7A:
                        return ModulTypes.S300_AIh4_AIh;
                    case 0x8A:
                        return ModulTypes.S300_AIh4_AO;
                    case 0x9A:
                        return ModulTypes.S300_AIh4_AOh;
                    case 0xAA:
                        return ModulTypes.S300_AIh4_AIh4;
                }
            }
            // Reached when the high byte is not 0x30, or when either nibble of the low byte is
            // above 0xA (for example 0x0B or 0xB0). Callers must therefore handle a null result.
            return null;
        }

        /// <summary>
        /// Пролистываемые страницы
        /// </summary>
        private List<IPage> pages;


        /// <summary>
        /// Вернет true если устройство поддерживает операцию установки и блокировки калибровочных коэффициентов. 
        /// </summary>
        public bool IsNeedLockCalibr
        {
            // Constant true for every instance, independent of address or scan state.
            get { return true; }
        }
        /// <summary>
        /// Событие при нахождении устройства
        /// </summary>
        public event SenderByteModulDelegate OnDeviceFound;
        /// <summary>
        /// Событие на завершение
        /// </summary>
        public event SenderDelegate OnFinish;

        public event SenderStringDelegate onMessage;
        /// <summary>
        /// Событие на шаг
        /// </summary>
        public event SenderDelegate OnNext;
        /// <summary>
        /// Заводской номер устройства  
        /// </summary>
        public string FactoryNumber
        {
            get;
        }
        /// <summary>
        /// Наименование устройства  
        /// </summary>
        public string Name
        {
            // Fixed name, the same for every instance and every probed address.
            get { return "searcher"; }
        }

        /// <summary>
        /// Raised by AnalyzeAnswer for every answer before any decoding, with text in the form
        /// "sent =&gt; received" built from the two packs' ToString results. This includes
        /// exception replies and replies that are later rejected.
        /// </summary>
        public event SenderStringDelegate onPackRecived;

        /// <summary>
        /// Событие на неободимость завершения симуляции
        /// </summary>
        public event SenderDelegate onNeedStop;

        /// <summary>
        ///  Событие на вызов обработчика ошибок
        /// </summary>
        public event ObjectExceptionDelegate onException;
        /// <summary>
        /// Событие на вызов обработчика ошибок что не начато выполнения симуляции
        /// </summary>
        public event ObjectExceptionDelegate onUnStarted;
        /// <summary>
        /// Событие на необходимость произведения калибровки
        /// </summary>
        public event SenderWindowDelegate OnWantCalibr;
        /// <summary>
        /// Declared again in this class, so inside Searcher the name onStart means this event. For
        /// that reason, the constructor and Dispose write base.onStart to reach the Driver event
        /// that actually starts the scan.
        /// </summary>
        public event SenderDelegate onStart;
        public event SenderDelegate IsTaskCirclerModed;
        public event SenderByteDelegate OnNeedChangeAddres;

        /// <summary>
        /// Static, so the setting is shared by every Searcher instance. ReadNextAddress reads it
        /// afresh at each address, so changing it during a scan only affects later addresses. When
        /// true, each address except Settings.Addres gets an identify (0x11) request.
        /// </summary>
        public static bool IsSearchCS = true;
        /// <summary>
        /// Static and shared in the same way as IsSearchCS. When true, every address, including
        /// Settings.Addres, gets a read of one input register at offset 30000. With both flags
        /// false, the first ReadNextAddress call raises OnFinish without sending anything.
        /// </summary>
        public static bool IsSearchS100 = true;
        /// <summary>
        /// Подпись к обходу адресов
        /// </summary>
        public bool IsTaskCircler
        {
            get; set;
        }

        public event SenderDelegate onStop;

        /// <summary>
        /// Нижний контрол, вызывается после формирования страниц устройства
        /// </summary>
        public UserControl vFooter
        {
            get;
        }
        /// <summary>
        /// Верхний контрол, вызывается после формирования страниц устройства
        /// </summary>
        public UserControl vHeader
        {
            get;
        }

        /// <summary>
        /// Сохранить устройство как файл
        /// </summary>
        /// <param name="file">Имя файла</param>
        /// <returns>Возвращает true если ошибок не возникло, иначе false.</returns>
        public bool SaveAs(FileInfo file)
        {
            return false;
        }
        /// <summary>
        /// Читать устройство с файла
        /// </summary>
        /// <param name="file">Имя файла</param>
        /// <returns>Возвращает true если ошибок не возникло, иначе false</returns>
        public bool Read(FileInfo file)
        {
            return false;
        }
        /// <summary>
        /// Прочесть все
        /// </summary>
        public void ReadAll()
        {
            
        }
        /// <summary>
        /// Страницы устройств для Query ожидание ответа
        /// </summary>
        public List<IPage> Pages
        {
            get
            {
                // Returns the live list, not a copy. Dispose looks up the identify page at index
                // CONST_PAGEINDEX_INDENTIFY (0), so that page must stay first in the list.
                return pages;
            }
        }
        /// <summary>
        /// Текущая открытая страница
        /// </summary>
        private IPage currentPage;
        /// <summary>
        /// Текущая открытая страница
        /// </summary>
        public IPage CurrentPage
        {
            set
            {
                // Plain store with no notification or checks. The constructor sets it to the
                // identify page.
                currentPage = value;
            }
            get
            {
                return currentPage;
            }
        }

        /// <summary>
        /// Detaches the four handlers that the constructor attached, so the base driver no longer
        /// calls AnalyzeAnswer, Searcher_onStart or Searcher_OnNotRecived, and the identify page no
        /// longer calls Page_NeedRead_Identify. The page is found by index 0, which relies on it
        /// still being first in Pages.
        /// </summary>
        public void Dispose()
        {

            onAnswer -= AnalyzeAnswer;
            Pages[CONST_PAGEINDEX_INDENTIFY].NeedRead -= Page_NeedRead_Identify;
            base.onStart -= Searcher_onStart;
            onNotRecived -= Searcher_OnNotRecived;
        }

        /// <summary>
        /// Handler for the identify page's NeedRead event. The function, offset and count arguments
        /// are ignored; whatever was asked for, one 0x11 request for the current Addres is queued
        /// and sent.
        /// </summary>
        private void Page_NeedRead_Identify(byte function, ushort offset, ushort count_regs)
        {
            // The pack holds only the address and the function code, with no data bytes. Addres is
            // whatever the constructor or the last scan step left there, so during a scan this
            // goes to the address being probed.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x11}));
            // Sends the queue straight away instead of waiting for a scan step. The answer still
            // arrives through AnalyzeAnswer, which may then advance the scan if the queue is
            // empty.
            StartSend();
        }
        

        /// <summary>
        /// Last address probed: 0 before a scan, and 1 to 247 during one. Only Searcher_onStart
        /// resets it to 0, and only ReadNextAddress advances it.
        /// </summary>
        private byte addrCounter;
        /// <summary>
        /// Builds the single identify page, makes it CurrentPage, and hooks the base driver's
        /// answer, start and no-reply events; Dispose undoes exactly these subscriptions. The
        /// _addres passed to the base is only the initial Addres, because each scan step overwrites
        /// it with the probed address.
        /// </summary>
        public Searcher(byte _addres)
            :
            base(_addres)
        {
            
            pages = new List<IPage>();
            currentPage = null;
            addrCounter = 0;

            //подключение событий
            onAnswer += AnalyzeAnswer;

            IPage page = null;
            // Identify page read with function 0x11. As the first page added, it lands at index 0,
            // which Dispose relies on through CONST_PAGEINDEX_INDENTIFY.
            page = new TPage(this, 0x11, (byte)0, true, false, "Идентификатор", false);
            page.NeedRead += Page_NeedRead_Identify;
           
            pages.Add(page);
            // Register 0 is the manufacturer field, with the single combo value 61. AnalyzeAnswer
            // tests the same number in byte 0 of an identify reply.
            page.Registers.Add(0, new TRegister_Simply(page, 0, true, "Производитель", ERegValueType.UInt16, (UInt16)61, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Pelravio", (UInt16)61)) as IRegisterMemory);
            TRegister_Parent reg1 = new TRegister_Parent(page, 1);
            // Register 1 is a parent split into two 8-bit children, the second starting at 8. The
            // first is the family, with values 10 and 11, which match AnalyzeAnswer's test on byte
            // 2. The second is the type, with values 0 and 1.
            page.Registers.Add(1, reg1.AddChild(new TRegister_Child(page, reg1, 0, 8, true, "Семейство", ERegValueType.UInt8, (byte)10, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("CS-A", (byte)10)).AddComboBoxValue(new ComboBoxValue("CS-AEx", (byte)11)) as TRegister_Child).AddChild(new TRegister_Child(page, reg1, 8, 8, true, "Тип", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("Базовая модель", (byte)0)).AddComboBoxValue(new ComboBoxValue("RS485", (byte)1))) as IRegisterMemory);
            // Registers 2 and 3 are 16-bit values shown in version format. Register 4 is a 32-bit
            // firmware version, also shown in version format. AnalyzeAnswer takes its own firmware
            // word from bytes 8 to 11 of the identify reply.
            page.Registers.Add(2, new TRegister_Simply(page, 2, true, "Версия платы", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version) as IRegisterMemory);
            page.Registers.Add(3, new TRegister_Simply(page, 3, true, "Версия загрузчика", ERegValueType.UInt16, (UInt16)0, ERegVisionType.Version) as IRegisterMemory);
            page.Registers.Add(4, new TRegister_Mega(page, 4, true, "Версия прошивки", ERegValueType.UInt32, (UInt32)0, ERegVisionType.Version) as IRegisterMemory);
            // Set before the event hooks so that a page is current as soon as the object exists.
            CurrentPage = page;
            // Subscribed through base. because this class redeclares onStart. When the driver
            // starts, Searcher_onStart resets the counter and probes address 1.
            base.onStart += Searcher_onStart;
            // Without this handler, an address that never answers would stop the scan, since only
            // a reply or this no-reply path calls ReadNextAddress.
            onNotRecived += Searcher_OnNotRecived;
        }
        /// <summary>
        /// Установка счетчика повторений
        /// </summary>
        /// <param name="count">Число повторений</param>
        public new void SetCountReplaces(int count)
        {
            // Only forwards to the base. Because it is declared with new rather than override, it
            // is reached only through a Searcher-typed reference; a base-typed call goes to the
            // base method directly, which does the same thing here.
            base.SetCountReplaces(count);
        }

        private void Searcher_OnNotRecived(object sender)
        {
            // Runs when a request gets no reply. If nothing is left queued, the scan moves to the
            // next address. Otherwise the remaining request is sent first (for example, the
            // register-30000 read after an unanswered 0x11), so Addres does not change while a
            // request for it is still queued.
            if (QueueCount == 0)
                ReadNextAddress();
            else StartSend();
        }

        private void ReadNextAddress()
        {
            // The counter is advanced before it is used, so after a reset to 0 the first probed
            // address is 1 and the last is 247. A call when the counter is already 247 ends the
            // scan instead of wrapping, so the byte counter never overflows.
            if (addrCounter < 247)
                addrCounter++;
            else
            {
                // The counter stays at 247 after finishing, so any further call raises OnFinish
                // again until Searcher_onStart resets it.
                if (OnFinish != null) OnFinish(this);
                return;
            }

            // The queued packs embed this address in their first byte, and AnalyzeAnswer reports
            // it in OnDeviceFound. It must therefore be set before the packs are built and must
            // not change until their answers are handled.
            Addres = addrCounter;
            if (IsSearchCS || IsSearchS100)
            {
                // The address equal to Settings.Addres is skipped for the identify request only;
                // the register-30000 read below is still queued for it when IsSearchS100 is on.
                if (IsSearchCS && Addres != Settings.Addres)
                    AddPackToList(GeneratePack(new byte[] { Addres, 0x11}));
                // Read input registers (0x04): start offset 117*256+48 = 30000, count 0*256+1 = 1.
                // AnalyzeAnswer recognises the reply by that 30000 offset in the sent pack.
                if (IsSearchS100)
                    AddPackToList(GeneratePack(new byte[] { Addres, 0x04, 117, 48, 0, 0x1 }));//S-100
                // Sending starts once, after the packs for this address are queued, so both go out
                // under the same Addres.
                StartSend();
                // Raised once per address after sending starts. With the flags unchanged, a full
                // scan raises it 247 times.
                if (OnNext != null) OnNext(this);
            }
            else
            {
                // Both flags are off, so nothing is queued and the scan ends at the first step.
                // The counter is left at 1.
                if (OnFinish != null) OnFinish(this);
            }
        }
        private void Searcher_onStart(object sender)
        {
            // Resetting to 0 makes every start rescan from address 1, even if an earlier scan
            // stopped partway.
            addrCounter = 0;
            ReadNextAddress();
        }



        /// <summary>
        /// Анализ ответов на запросы
        /// </summary>
        /// <param name="sPack">Посыланный пакет</param>
        /// <param name="rPack">Полученный пакет</param>
        /// <returns>Возвращает true если пакет наше был обработан иначе - false</returns>
        protected bool AnalyzeAnswer(Pack sPack, Pack rPack)
        {

            bool flg = false;
            // Logs the raw exchange before any check, so exception replies and unusable replies
            // are logged too.
            if (onPackRecived != null) onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());

            // An exception reply carries the request's function code plus 128: 0x84 for the 0x04
            // read, or 0x91 for the 0x11 identify. Such a reply never produces OnDeviceFound.
            if (rPack.Function == sPack.Function + 128)
            {
                // Exception code 6 returns false without advancing, so the exchange is reported to
                // the base driver as not handled. Any other code means the address answered with
                // an error; the scan moves on once nothing else is queued, and true is returned.
                if (rPack.Buffer[rPack.ErrCodeIndex] == 6)
                    return false;
                else
                {
                    if (QueueCount == 0) ReadNextAddress();
                    return true;
                }
            }
            // GetRegsBuffer gives the reply's data bytes. A null buffer returns false before any
            // device is reported and without advancing the scan.
            byte[] buffer = rPack.GetRegsBuffer();
            if (buffer == null) return false;
            // The function code of the sent request, not the reply, decides how the bytes are
            // read: 0x11 means an identify reply, and any other function is treated as the
            // register read.
            if (sPack.Function == 0x11)
            {
                // Fewer than 12 bytes cannot include bytes 8 to 11, so such a reply still counts
                // as a device at this address, but of Unindefined type.
                if (buffer.Length >= 12)
                {
                    // Byte 0 must be 61 and byte 2 must be 10 or 11, the values offered on the
                    // identify page's manufacturer and family registers. Any other combination is
                    // reported as Unindefined.
                    if (buffer[0] == 61 && (buffer[2] == 10 || buffer[2] == 11))
                    {
                        // Bytes 8 to 11 are copied in reverse so that BitConverter, on a
                        // little-endian machine, reads byte 8 as the most significant. For
                        // example, bytes 01 00 03 0D give 0x0100030D.
                        byte[] pB = new byte[]
                        {
                            buffer[11],
                            buffer[10],
                            buffer[9],
                            buffer[8]
                        };
                        UInt32 version = BitConverter.ToUInt32(pB, 0);
                        // A value equal to the threshold still counts as CS1: 0x0100030D gives
                        // CS1, while 0x0100030E and 0x01010000 give CS2.
                        if (version <= 0x0100030D)
                        {
                            OnDeviceFound(this, Addres, ModulTypes.CS1);
                        }
                        else
                        {
                            OnDeviceFound(this, Addres, ModulTypes.CS2);
                        }
                        flg = true;
                    }
                    else
                    {
                        // Manufacturer or family bytes did not match, but the address still
                        // answered the identify request, so a device is reported with type
                        // Unindefined.
                        OnDeviceFound(this, Addres, ModulTypes.Unindefined);
                        flg = true;
                    }
                }
                else
                {
                    
                    // A short identify reply is still proof that something answered at this
                    // address, so it is reported rather than ignored.
                    OnDeviceFound(this, Addres, ModulTypes.Unindefined);
                    flg = true;
                }
            }
            else
            {
                // For the register read, the start offset of the sent pack decides the decoding.
                // Only 30000, the offset ReadNextAddress uses, is decoded; any other offset is
                // reported as Unindefined.
                int offset = sPack.GetFirstOffset();
                if (offset == 30000)
                {
                    // A first byte of 0x00 selects the S100 codes. A second byte outside the nine
                    // listed values raises no event, yet the method still advances the scan and
                    // returns true.
                    if (buffer.Length >= 2 && buffer[0] == 0x00)
                    {
                        switch (buffer[1])
                        {
                            case 0x67:
                                OnDeviceFound(this, Addres, ModulTypes.S100DI);
                                flg = true;
                                break;
                            case 0x68:
                                OnDeviceFound(this, Addres, ModulTypes.S100DO);
                                flg = true;
                                break;
                            case 0x70:
                                OnDeviceFound(this, Addres, ModulTypes.S100RO);
                                flg = true;
                                break;
                            case 0x65:
                                OnDeviceFound(this, Addres, ModulTypes.S100AI);
                                flg = true;
                                break;
                            case 0x6A:
                                OnDeviceFound(this, Addres, ModulTypes.S100RTD);
                                flg = true;
                                break;
                            case 0x6B:
                                OnDeviceFound(this, Addres, ModulTypes.S100TC);
                                flg = true;
                                break;
                            case 0x66:
                                OnDeviceFound(this, Addres, ModulTypes.S100AO);
                                flg = true;
                                break;
                            case 0x6C:
                                OnDeviceFound(this, Addres, ModulTypes.S100UI);
                                flg = true;
                                break;
                            case 0x6D:
                                OnDeviceFound(this, Addres, ModulTypes.S100UAI);
                                flg = true;
                                break;
                        }
                    }
                    // A first byte of 0x30 selects the S300 codes, decoded with the same nibble
                    // table as ParseS300; for example, bytes 30 21 give S300_DI_DO. The two
                    // first-byte tests exclude each other, so at most one event is raised per
                    // reply, and a first byte that is neither 0x00 nor 0x30 raises none.
                    if (buffer.Length >= 2 && buffer[0] == 0x30)
                    {
                        switch (buffer[1])
                        {
                            case 0x00:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_None);
                                flg = true;
                                break;
                            case 0x10:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_DI);
                                flg = true;
                                break;
                            case 0x20:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_DO);
                                flg = true;
                                break;
                            case 0x30:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_RO);
                                flg = true;
                                break;
                            case 0x40:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_RTD);
                                flg = true;
                                break;
                            case 0x50:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_TC);
                                flg = true;
                                break;
                            case 0x60:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_AI);
                                flg = true;
                                break;
                            case 0x70:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_AIh);
                                flg = true;
                                break;
                            case 0x80:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_AO);
                                flg = true;
                                break;
                            case 0x90:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_AOh);
                                flg = true;
                                break;
                            case 0xA0:
                                OnDeviceFound(this, Addres, ModulTypes.S300_None_AIh4);
                                flg = true;
                                break;
                            case 0x01:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_None);
                                flg = true;
                                break;
                            case 0x11:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_DI);
                                flg = true;
                                break;
                            case 0x21:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_DO);
                                flg = true;
                                break;
                            case 0x31:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_RO);
                                flg = true;
                                break;
                            case 0x41:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_RTD);
                                flg = true;
                                break;
                            case 0x51:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_TC);
                                flg = true;
                                break;
                            case 0x61:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_AI);
                                flg = true;
                                break;
                            case 0x71:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_AIh);
                                flg = true;
                                break;
                            case 0x81:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_AO);
                                flg = true;
                                break;
                            case 0x91:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_AOh);
                                flg = true;
                                break;
                            case 0xA1:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DI_AIh4);
                                flg = true;
                                break;
                            case 0x02:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_None);
                                flg = true;
                                break;
                            case 0x12:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_DI);
                                flg = true;
                                break;
                            case 0x22:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_DO);
                                flg = true;
                                break;
                            case 0x32:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_RO);
                                flg = true;
                                break;
                            case 0x42:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_RTD);
                                flg = true;
                                break;
                            case 0x52:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_TC);
                                flg = true;
                                break;
                            case 0x62:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_AI);
                                flg = true;
                                break;
                            case 0x72:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_AIh);
                                flg = true;
                                break;
                            case 0x82:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_AO);
                                flg = true;
                                break;
                            case 0x92:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_AOh);
                                flg = true;
                                break;
                            case 0xA2:
                                OnDeviceFound(this, Addres, ModulTypes.S300_DO_AIh4);
                                flg = true;
                                break;
                            case 0x03:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_None);
                                flg = true;
                                break;
                            case 0x13:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_DI);
                                flg = true;
                                break;
                            case 0x23:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_DO);
                                flg = true;
                                break;
                            case 0x33:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_RO);
                                flg = true;
                                break;
                            case 0x43:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_RTD);
                                flg = true;
                                break;
                            case 0x53:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_TC);
                                flg = true;
                                break;
                            case 0x63:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_AI);
                                flg = true;
                                break;
                            case 0x73:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_AIh);
                                flg = true;
                                break;
                            case 0x83:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_AO);
                                flg = true;
                                break;
                            case 0x93:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_AOh);
                                flg = true;
                                break;
                            case 0xA3:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RO_AIh4);
                                flg = true;
                                break;
                            case 0x04:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_None);
                                flg = true;
                                break;
                            case 0x14:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_DI);
                                flg = true;
                                break;
                            case 0x24:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_DO);
                                flg = true;
                                break;
                            case 0x34:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_RO);
                                flg = true;
                                break;
                            case 0x44:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_RTD);
                                flg = true;
                                break;
                            case 0x54:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_TC);
                                flg = true;
                                break;
                            case 0x64:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_AI);
                                flg = true;
                                break;
                            case 0x74:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_AIh);
                                flg = true;
                                break;
                            case 0x84:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_AO);
                                flg = true;
                                break;
                            case 0x94:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_AOh);
                                flg = true;
                                break;
                            case 0xA4:
                                OnDeviceFound(this, Addres, ModulTypes.S300_RTD_AIh4);
                                flg = true;
                                break;
                            case 0x05:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_None);
                                flg = true;
                                break;
                            case 0x15:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_DI);
                                flg = true;
                                break;
                            case 0x25:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_DO);
                                flg = true;
                                break;
                            case 0x35:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_RO);
                                flg = true;
                                break;
                            case 0x45:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_RTD);
                                flg = true;
                                break;
                            case 0x55:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_TC);
                                flg = true;
                                break;
                            case 0x65:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_AI);
                                flg = true;
                                break;
                            case 0x75:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_AIh);
                                flg = true;
                                break;
                            case 0x85:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_AO);
                                flg = true;
                                break;
                            case 0x95:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_AOh);
                                flg = true;
                                break;
                            case 0xA5:
                                OnDeviceFound(this, Addres, ModulTypes.S300_TC_AIh4);
                                flg = true;
                                break;
                            case 0x06:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_None);
                                flg = true;
                                break;
                            case 0x16:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_DI);
                                flg = true;
                                break;
                            case 0x26:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_DO);
                                flg = true;
                                break;
                            case 0x36:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_RO);
                                flg = true;
                                break;
                            case 0x46:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_RTD);
                                flg = true;
                                break;
                            case 0x56:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_TC);
                                flg = true;
                                break;
                            case 0x66:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_AI);
                                flg = true;
                                break;
                            case 0x76:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_AIh);
                                flg = true;
                                break;
                            case 0x86:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_AO);
                                flg = true;
                                break;
                            case 0x96:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_AOh);
                                flg = true;
                                break;
                            case 0xA6:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AI_AIh4);
                                flg = true;
                                break;
                            case 0x07:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_None);
                                flg = true;
                                break;
                            case 0x17:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_DI);
                                flg = true;
                                break;
                            case 0x27:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_DO);
                                flg = true;
                                break;
                            case 0x37:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_RO);
                                flg = true;
                                break;
                            case 0x47:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_RTD);
                                flg = true;
                                break;
                            case 0x57:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_TC);
                                flg = true;
                                break;
                            case 0x67:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_AI);
                                flg = true;
                                break;
                            case 0x77:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_AIh);
                                flg = true;
                                break;
                            case 0x87:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_AO);
                                flg = true;
                                break;
                            case 0x97:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_AOh);
                                flg = true;
                                break;
                            case 0xA7:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh_AIh4);
                                flg = true;
                                break;
                            case 0x08:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_None);
                                flg = true;
                                break;
                            case 0x18:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_DI);
                                flg = true;
                                break;
                            case 0x28:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_DO);
                                flg = true;
                                break;
                            case 0x38:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_RO);
                                flg = true;
                                break;
                            case 0x48:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_RTD);
                                flg = true;
                                break;
                            case 0x58:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_TC);
                                flg = true;
                                break;
                            case 0x68:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_AI);
                                flg = true;
                                break;
                            case 0x78:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_AIh);
                                flg = true;
                                break;
                            case 0x88:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_AO);
                                flg = true;
                                break;
                            case 0x98:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_AOh);
                                flg = true;
                                break;
                            case 0xA8:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AO_AIh4);
                                flg = true;
                                break;
                            case 0x09:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_None);
                                flg = true;
                                break;
                            case 0x19:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_DI);
                                flg = true;
                                break;
                            case 0x29:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_DO);
                                flg = true;
                                break;
                            case 0x39:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_RO);
                                flg = true;
                                break;
                            case 0x49:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_RTD);
                                flg = true;
                                break;
                            case 0x59:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_TC);
                                flg = true;
                                break;
                            case 0x69:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_AI);
                                flg = true;
                                break;
                            case 0x79:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_AIh);
                                flg = true;
                                break;
                            case 0x89:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_AO);
                                flg = true;
                                break;
                            case 0x99:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_AOh);
                                flg = true;
                                break;
                            case 0xA9:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AOh_AIh4);
                                flg = true;
                                break;
                            case 0x0A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_None);
                                flg = true;
                                break;
                            case 0x1A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_DI);
                                flg = true;
                                break;
                            case 0x2A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_DO);
                                flg = true;
                                break;
                            case 0x3A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_RO);
                                flg = true;
                                break;
                            case 0x4A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_RTD);
                                flg = true;
                                break;
                            case 0x5A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_TC);
                                flg = true;
                                break;
                            case 0x6A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_AI);
                                flg = true;
                                break;
                            case 0x7A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_AIh);
                                flg = true;
                                break;
                            case 0x8A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_AO);
                                flg = true;
                                break;
                            case 0x9A:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_AOh);
                                flg = true;
                                break;
                            case 0xAA:
                                OnDeviceFound(this, Addres, ModulTypes.S300_AIh4_AIh4);
                                flg = true;
                                break;
                        }

                    }
                    
                }
                else
                {
                    // The sent read started at an offset other than 30000, so the answer cannot be
                    // decoded and is reported as Unindefined at this address.
                    OnDeviceFound(this, Addres, ModulTypes.Unindefined);
                    flg = true;                    
                }
            }
            // Advancing only when the queue is empty keeps Addres fixed until both requests for
            // this address have been answered or have gone unanswered. An answer to the second
            // request is therefore still reported under the right address.
            if (QueueCount == 0)
                ReadNextAddress();
            // Every answer that passed the exception and null-buffer checks returns true, whether
            // or not an event was raised.
            return true;
        }
    }
}
