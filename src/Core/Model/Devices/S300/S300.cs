/*
 * Drives an S-300 controller whose left and right slots each hold an optional I/O module, keeping
 * the decoded slot layout, its page tables and a background polling thread. Turning IsTaskCircler
 * on starts a thread that, every Settings_Interval milliseconds and only while QueueCount is zero,
 * reads the periodic pages and then either the calibration debug page or the page currently on
 * view. IsCalibrating switches that cycle between its normal and calibration forms by moving the
 * calibration page indexes out of and back into the periodic list under one shared lock, and it
 * turns polling on. Static helpers render the module, slot and channel enums as display text.
 * SetPlates writes new slot codes through the file-40 page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BelriZa.Core.Model.Devices.Base;

using System.Windows.Controls;

namespace BelriZa.Core.Model.Devices.S300
{

    #region Driver

    public partial class S300 : Driver, IDevice
    {
        #region Fields
        /// <summary>
        /// Starts true; nothing in this code reads or changes it.
        /// </summary>
        private bool IsAutoDiapasoned = true;
        /// <summary>
        /// Combined left/right module layout. It stays NONE_NONE until ParseSlots in the
        /// constructor sets it, and it feeds both ToString and the public slots property.
        /// </summary>
        private MODULTYPE SLOTS = MODULTYPE.NONE_NONE;
        /// <summary>
        /// Left and right slot types, exposed read-only through slot_l and slot_r; like SLOTS they
        /// start as NONE.
        /// </summary>
        private SLOTTYPE SLOT_L = SLOTTYPE.NONE;
        private SLOTTYPE SLOT_R = SLOTTYPE.NONE;
        /// <summary>
        /// Backing value for IsCalibrating. Writing it directly would skip the moving of
        /// calibration page indexes that the property setter does.
        /// </summary>
        private bool isCalibrating = false;

        /// <summary>
        /// Indexes into Pages that the polling thread reads on every cycle. The polling thread and
        /// IsCalibrating both take a lock on this list, and the thread reads from a copy so it does
        /// not walk the list while it changes.
        /// </summary>
        private List<Int32> periodic_reader_indexes = new List<int>();
        /// <summary>
        /// Indexes of calibration pages. They are part of the periodic reads only while
        /// IsCalibrating is false, and the polling thread never reads one of them as the current
        /// page.
        /// </summary>
        private List<Int32> periodic_calibrdenice_indexes = new List<Int32>();
        #endregion

        #region Life Cicle
        /// <summary>
        /// The address goes to the Driver base; the optional module type sets up the slot fields
        /// before the page tables are built.
        /// </summary>
        public S300(Searcher.ModulTypes? type, Byte _address) : base(_address)
        {
            ParseSlots(type);
            // Answers reported by the base driver are routed to AnalyzeAnswer for the life of this
            // object; nothing here unsubscribes it.
            onAnswer += AnalyzeAnswer;
            CreateTables();
        }
        #endregion

        #region Work Cicle
        #region Work
        #region Pause
        /// <summary>
        /// Raised with true before a Pause and with false after it, carrying the same message both
        /// times.
        /// </summary>
        public event SenderStringDelegate IsForcedPauseChanged;
        /// <summary>
        /// Blocks the calling thread for ms milliseconds. Called from the polling thread, it also
        /// delays the next cycle by that amount.
        /// </summary>
        private void Pause(Int32 ms, string message)
        {
            if (IsForcedPauseChanged != null)
                IsForcedPauseChanged(true, message);
            Thread.Sleep(ms);
            if (IsForcedPauseChanged != null)
                IsForcedPauseChanged(false, message);
        }
        #endregion

        /// <summary>
        /// Raised with this device after IsTaskCircler actually changes value.
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;
        /// <summary>
        /// Returns "S-300-" followed by the enum name of the slot layout. For example, a DI16 left
        /// module and an AI8 right module give "S-300-DI_AI".
        /// </summary>
        public override string ToString()
        {
            return "S-300-" + 
                slots.ToString();
        }
        /// <summary>
        /// Switches background polling. Setting the value it already has returns at once, so
        /// neither the thread nor the event is touched a second time.
        /// </summary>
        public Boolean IsTaskCircler
        {
            get
            {
                return isTaskCircler;
            }
            set
            {
                if (isTaskCircler == value)
                    return;
                isTaskCircler = value;
                // The thread is started or stopped before listeners hear of the change, so
                // handlers see the new state already in effect.
                TaskCirclerModed(value);

                if (IsTaskCirclerModed != null)
                    IsTaskCirclerModed(this);
            }
        }
        /// <summary>
        /// When turned off, stops the polling thread with Thread.Abort if it is alive. When turned
        /// on, it creates a new thread only if none is alive, so repeated starts never run two
        /// loops.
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
                    // A background thread does not keep the process alive, so the process can exit
                    // while polling is still running.
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    // If creating or starting the thread throws, Stop(true) is called.
                    Stop(true);
                }
            }
        }
        /// <summary>
        /// Body of the polling thread. It loops until IsTaskCircler turns false and rechecks the
        /// flag after each sleep, so a stop that happens during the wait skips that cycle's reads.
        /// </summary>
        private void TaskProcessing()
        {
            try
            {
                while (IsTaskCircler)
                {
                    // Any exception inside a cycle is swallowed here, so one failed read does not
                    // end polling; the loop waits and tries again.
                    try
                    {
                    Thread.Sleep(Settings_Interval);
                    // Requests are added only when QueueCount is zero. A cycle that finds items
                    // queued does no reads at all and is retried after the next interval.
                    if (IsTaskCircler && QueueCount == 0 //если не прервался и не отключен и есть место
                        )
                    {
                        Int32[] readers;
                        // The list is copied under the lock and read outside it, so IsCalibrating
                        // can edit the list while pages are being read.
                        lock (periodic_reader_indexes)
                            readers = periodic_reader_indexes.ToArray();
                        foreach (Int32 index in readers)
                            Pages[index].Read();
                        // The position of the page on view is used to avoid reading it twice. With
                        // readers {0, 1} and current page 1, only pages 0 and 1 are read; with
                        // current page 3, pages 0, 1 and 3 are read.
                        var i = Pages.IndexOf(CurrentPage);
                        // During calibration the debug page, if one is set, is read on every cycle
                        // in place of the current page.
                        if (IsCalibrating)
                            if (debug_page_index != null)
                                Pages[(int)debug_page_index].Read();
                        // The current page is read only when it is neither a periodic page nor a
                        // calibration page, and never while calibrating.
                        if (!readers.Contains(i))
                            if (!periodic_calibrdenice_indexes.Contains(i))
                                if (!IsCalibrating)
                                {
                                    if (CurrentPage != null)
                                        CurrentPage.Read();
                                }
                    }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        #region Information
        public event SenderStringDelegate onPackRecived;
        #endregion

        #region World Slots

        /// <summary>
        /// Read-only views of the slot state parsed in the constructor.
        /// </summary>
        public MODULTYPE slots { get { return SLOTS; } }
        public SLOTTYPE slot_l { get { return SLOT_L; } }
        public SLOTTYPE slot_r { get { return SLOT_R; } }
        /// <summary>
        /// Turns a combined module layout into "SL:&lt;left&gt;, SR:&lt;right&gt;" text, naming
        /// each side the way UnParceSLOTTYPE does. For instance, DO_RTD gives "SL:DO16, SR:RTD6".
        /// Any value without a case gives "unindefined".
        /// </summary>
        public static string UnParceMODULTYPE(MODULTYPE value)
        {
            switch (value)
            {
                case MODULTYPE.NONE_NONE:return "SL:None, SR:None";
                case MODULTYPE.NONE_DI:return "SL:None, SR:DI16";
                case MODULTYPE.NONE_DO:return "SL:None, SR:DO16";
                case MODULTYPE.NONE_RO:return "SL:None, SR:RO8";
                case MODULTYPE.NONE_RTD:return "SL:None, SR:RTD6";
                case MODULTYPE.NONE_TC:return "SL:None, SR:TC8";
                case MODULTYPE.NONE_AI:return "SL:None, SR:AI8";
                case MODULTYPE.NONE_AIh:return "SL:None, SR:AI8 HART P";
                case MODULTYPE.NONE_AO:return "SL:None, SR:AO8";
                case MODULTYPE.NONE_AOh:return "SL:None, SR:AO4 HART";
                case MODULTYPE.NONE_AIh4: return "SL:None, SR:AI4 HART";

                case MODULTYPE.DI_NONE:   return "SL:DI16, SR:None";
                case MODULTYPE.DI_DI:     return "SL:DI16, SR:DI16";
                case MODULTYPE.DI_DO:     return "SL:DI16, SR:DO16";
                case MODULTYPE.DI_RO:     return "SL:DI16, SR:RO8";
                case MODULTYPE.DI_RTD:    return "SL:DI16, SR:RTD6";
                case MODULTYPE.DI_TC:     return "SL:DI16, SR:TC8";
                case MODULTYPE.DI_AI:     return "SL:DI16, SR:AI8";
                case MODULTYPE.DI_AIh:    return "SL:DI16, SR:AI8 HART P";
                case MODULTYPE.DI_AO:     return "SL:DI16, SR:AO8";
                case MODULTYPE.DI_AOh:    return "SL:DI16, SR:AO4 HART";
                case MODULTYPE.DI_AIh4:  return "SL:DI16, SR:AI4 HART";

                case MODULTYPE.DO_NONE:   return "SL:DO16, SR:None";
                case MODULTYPE.DO_DI:     return "SL:DO16, SR:DI16";
                case MODULTYPE.DO_DO:     return "SL:DO16, SR:DO16";
                case MODULTYPE.DO_RO:     return "SL:DO16, SR:RO8";
                case MODULTYPE.DO_RTD:    return "SL:DO16, SR:RTD6";
                case MODULTYPE.DO_TC:     return "SL:DO16, SR:TC8";
                case MODULTYPE.DO_AI:     return "SL:DO16, SR:AI8";
                case MODULTYPE.DO_AIh:    return "SL:DO16, SR:AI8 HART P";
                case MODULTYPE.DO_AO:     return "SL:DO16, SR:AO8";
                case MODULTYPE.DO_AOh:    return "SL:DO16, SR:AO4 HART";
                case MODULTYPE.DO_AIh4: return "SL:DO16, SR:AI4 HART";

                case MODULTYPE.RO_NONE:   return "SL:RO8, SR:None";
                case MODULTYPE.RO_DI:     return "SL:RO8, SR:DI16";
                case MODULTYPE.RO_DO:     return "SL:RO8, SR:DO16";
                case MODULTYPE.RO_RO:     return "SL:RO8, SR:RO8";
                case MODULTYPE.RO_RTD:    return "SL:RO8, SR:RTD6";
                case MODULTYPE.RO_TC:     return "SL:RO8, SR:TC8";
                case MODULTYPE.RO_AI:     return "SL:RO8, SR:AI8";
                case MODULTYPE.RO_AIh:    return "SL:RO8, SR:AI8 HART P";
                case MODULTYPE.RO_AO:     return "SL:RO8, SR:AO8";
                case MODULTYPE.RO_AOh:    return "SL:RO8, SR:AO4 HART";
                case MODULTYPE.RO_AIh4: return "SL:RO8, SR:AI4 HART";

                case MODULTYPE.RTD_NONE:   return "SL:RTD6, SR:None";
                case MODULTYPE.RTD_DI:     return "SL:RTD6, SR:DI16";
                case MODULTYPE.RTD_DO:     return "SL:RTD6, SR:DO16";
                case MODULTYPE.RTD_RO:     return "SL:RTD6, SR:RO8";
                case MODULTYPE.RTD_RTD:    return "SL:RTD6, SR:RTD6";
                case MODULTYPE.RTD_TC:     return "SL:RTD6, SR:TC8";
                case MODULTYPE.RTD_AI:     return "SL:RTD6, SR:AI8";
                case MODULTYPE.RTD_AIh:    return "SL:RTD6, SR:AI8 HART P";
                case MODULTYPE.RTD_AO:     return "SL:RTD6, SR:AO8";
                case MODULTYPE.RTD_AOh:    return "SL:RTD6, SR:AO4 HART";
                case MODULTYPE.RTD_AIh4: return "SL:RTD6, SR:AI4 HART";

                case MODULTYPE.TC_NONE:   return "SL:TC8, SR:None";
                case MODULTYPE.TC_DI:     return "SL:TC8, SR:DI16";
                case MODULTYPE.TC_DO:     return "SL:TC8, SR:DO16";
                case MODULTYPE.TC_RO:     return "SL:TC8, SR:RO8";
                case MODULTYPE.TC_RTD:    return "SL:TC8, SR:RTD6";
                case MODULTYPE.TC_TC:     return "SL:TC8, SR:TC8";
                case MODULTYPE.TC_AI:     return "SL:TC8, SR:AI8";
                case MODULTYPE.TC_AIh:    return "SL:TC8, SR:AI8 HART P";
                case MODULTYPE.TC_AO:     return "SL:TC8, SR:AO8";
                case MODULTYPE.TC_AOh:    return "SL:TC8, SR:AO4 HART";
                case MODULTYPE.TC_AIh4: return "SL:TC8, SR:AI4 HART";

                case MODULTYPE.AI_NONE:   return "SL:AI8, SR:None";
                case MODULTYPE.AI_DI:     return "SL:AI8, SR:DI16";
                case MODULTYPE.AI_DO:     return "SL:AI8, SR:DO16";
                case MODULTYPE.AI_RO:     return "SL:AI8, SR:RO8";
                case MODULTYPE.AI_RTD:    return "SL:AI8, SR:RTD6";
                case MODULTYPE.AI_TC:     return "SL:AI8, SR:TC8";
                case MODULTYPE.AI_AI:     return "SL:AI8, SR:AI8";
                case MODULTYPE.AI_AIh:    return "SL:AI8, SR:AI8 HART P";
                case MODULTYPE.AI_AO:     return "SL:AI8, SR:AO8";
                case MODULTYPE.AI_AOh:    return "SL:AI8, SR:AO4 HART";
                case MODULTYPE.AI_AIh4: return "SL:AI8, SR:AI4 HART";

                case MODULTYPE.AIh_NONE:   return "SL:AI8 HART P, SR:None";
                case MODULTYPE.AIh_DI:     return "SL:AI8 HART P, SR:DI16";
                case MODULTYPE.AIh_DO:     return "SL:AI8 HART P, SR:DO16";
                case MODULTYPE.AIh_RO:     return "SL:AI8 HART P, SR:RO8";
                case MODULTYPE.AIh_RTD:    return "SL:AI8 HART P, SR:RTD6";
                case MODULTYPE.AIh_TC:     return "SL:AI8 HART P, SR:TC8";
                case MODULTYPE.AIh_AI:     return "SL:AI8 HART P, SR:AI8";
                case MODULTYPE.AIh_AIh:    return "SL:AI8 HART P, SR:AI8 HART P";
                case MODULTYPE.AIh_AO:     return "SL:AI8 HART P, SR:AO8";
                case MODULTYPE.AIh_AOh:    return "SL:AI8 HART P, SR:AO4 HART";
                case MODULTYPE.AIh_AIh4: return "SL:AI8 HART P, SR:AI4 HART";

                case MODULTYPE.AO_NONE:   return "SL:AO8, SR:None";
                case MODULTYPE.AO_DI:     return "SL:AO8, SR:DI16";
                case MODULTYPE.AO_DO:     return "SL:AO8, SR:DO16";
                case MODULTYPE.AO_RO:     return "SL:AO8, SR:RO8";
                case MODULTYPE.AO_RTD:    return "SL:AO8, SR:RTD6";
                case MODULTYPE.AO_TC:     return "SL:AO8, SR:TC8";
                case MODULTYPE.AO_AI:     return "SL:AO8, SR:AI8";
                case MODULTYPE.AO_AIh:    return "SL:AO8, SR:AI8 HART P";
                case MODULTYPE.AO_AO:     return "SL:AO8, SR:AO8";
                case MODULTYPE.AO_AOh:    return "SL:AO8, SR:AO4 HART";
                case MODULTYPE.AO_AIh4: return "SL:AO8, SR:AI4 HART";

                case MODULTYPE.AOh_NONE:   return "SL:AO4 HART, SR:None";
                case MODULTYPE.AOh_DI:     return "SL:AO4 HART, SR:DI16";
                case MODULTYPE.AOh_DO:     return "SL:AO4 HART, SR:DO16";
                case MODULTYPE.AOh_RO:     return "SL:AO4 HART, SR:RO8";
                case MODULTYPE.AOh_RTD:    return "SL:AO4 HART, SR:RTD6";
                case MODULTYPE.AOh_TC:     return "SL:AO4 HART, SR:TC8";
                case MODULTYPE.AOh_AI:     return "SL:AO4 HART, SR:AI8";
                case MODULTYPE.AOh_AIh:    return "SL:AO4 HART, SR:AI8 HART P";
                case MODULTYPE.AOh_AO:     return "SL:AO4 HART, SR:AO8";
                case MODULTYPE.AOh_AOh:    return "SL:AO4 HART, SR:AO4 HART";
                case MODULTYPE.AOh_AIh4: return "SL:AO4 HART, SR:AI4 HART";

                case MODULTYPE.AIh4_NONE: return "SL:AI4 HART, SR:None";
                case MODULTYPE.AIh4_DI: return "SL:AI4 HART, SR:DI16";
                case MODULTYPE.AIh4_DO: return "SL:AI4 HART, SR:DO16";
                case MODULTYPE.AIh4_RO: return "SL:AI4 HART, SR:RO8";
                case MODULTYPE.AIh4_RTD: return "SL:AI4 HART, SR:RTD6";
                case MODULTYPE.AIh4_TC: return "SL:AI4 HART, SR:TC8";
                case MODULTYPE.AIh4_AI: return "SL:AI4 HART, SR:AI8";
                case MODULTYPE.AIh4_AIh: return "SL:AI4 HART, SR:AI8 HART P";
                case MODULTYPE.AIh4_AO: return "SL:AI4 HART, SR:AO8";
                case MODULTYPE.AIh4_AOh: return "SL:AI4 HART, SR:AO4 HART";
                case MODULTYPE.AIh4_AIh4: return "SL:AI4 HART, SR:AI4 HART";

                // All three helpers use this same fallback text for values that have no case.
                default: return "unindefined";
            }
        }
        /// <summary>
        /// Gives the display label for a channel setting; the cases are grouped by DI, DO, RO, RTD,
        /// TC, AI and AO prefixes. Unmatched values fall to "unindefined".
        /// </summary>
        public static string UnParceCHANNELTYPE(CHANNELTYPE value)
        {
            switch (value)
            {
                case CHANNELTYPE.NONE: return "None";
                case CHANNELTYPE.DI00: return "DI (COM = GND)";
                case CHANNELTYPE.DI01: return "DI (COM = +24)";
                case CHANNELTYPE.DI02: return "DI (COM = -24)";
                case CHANNELTYPE.DO00: return "DO";
                case CHANNELTYPE.RO00: return "RO";
                case CHANNELTYPE.RTD00: return "RTD - Pt50, a=0,00385";
                case CHANNELTYPE.RTD01: return "RTD - Pt100, a=0,00385";
                case CHANNELTYPE.RTD02: return "RTD - Pt1000, a=0,00385";
                case CHANNELTYPE.RTD03: return "RTD - 50П, a=0,00391";
                case CHANNELTYPE.RTD04: return "RTD - 100П, a=0,00391";
                case CHANNELTYPE.RTD05: return "RTD - 1000П, a=0,00391";
                case CHANNELTYPE.RTD06: return "RTD - 50М, a=0,00426";
                case CHANNELTYPE.RTD07: return "RTD - 100М, a=0,00426";
                case CHANNELTYPE.RTD08: return "RTD - 50М, a=0,00428";
                case CHANNELTYPE.RTD09: return "RTD - 100М, a=0,00428";
                case CHANNELTYPE.RTD0A: return "RTD - 100H, a=0,00617";
                case CHANNELTYPE.RTD0B: return "RTD - 1000H, a=0,00617";
                case CHANNELTYPE.RTD0C: return "RTD - ТСМ гр.23, a=0,00426";
                case CHANNELTYPE.RTD0D: return "RTD - ТСП гр.21, a=0,00391";
                case CHANNELTYPE.RTD0E: return "RTD - Ni 1000, a=0,00500";
                case CHANNELTYPE.RTD0F: return "RTD - R (0…400 Ом)";
                case CHANNELTYPE.RTD10: return "RTD - R (0…4000 Ом)";
                case CHANNELTYPE.TC00: return "TC - Термопара R";
                case CHANNELTYPE.TC01: return "TC - Термопара S";
                case CHANNELTYPE.TC02: return "TC - Термопара B";
                case CHANNELTYPE.TC03: return "TC - Термопара J";
                case CHANNELTYPE.TC04: return "TC - Термопара T";
                case CHANNELTYPE.TC05: return "TC - Термопара E";
                case CHANNELTYPE.TC06: return "TC - Термопара K";
                case CHANNELTYPE.TC07: return "TC - Термопара N";
                case CHANNELTYPE.TC08: return "TC - Термопара A-1";
                case CHANNELTYPE.TC09: return "TC - Термопара A-2";
                case CHANNELTYPE.TC0a: return "TC - Термопара A-3";
                case CHANNELTYPE.TC0b: return "TC - Термопара L";
                case CHANNELTYPE.TC0c: return "TC - V (-20…+200 мВ)";
                // AI labels give the signal kind and its range in the units shown. The voltage
                // ranges are AIa, active current is AIb and passive current is AIc.
                case CHANNELTYPE.AIa0: return "AI - Напряжение [-1000…1000] мВ";
                case CHANNELTYPE.AIa1: return "AI - Напряжение [0…1000] мВ";
                case CHANNELTYPE.AIa2: return "AI - Напряжение [-5…5] В";
                case CHANNELTYPE.AIa3: return "AI - Напряжение [0…10] В";
                case CHANNELTYPE.AIa4: return "AI - Напряжение [-10…10] В";
                case CHANNELTYPE.AIa5: return "AI - Напряжение [0…2000] мВ";
                case CHANNELTYPE.AIa6: return "AI - Напряжение [400…2000] мВ";
                case CHANNELTYPE.AIb0: return "AI - Ток активный [0…5] мА";
                case CHANNELTYPE.AIb1: return "AI - Ток активный [0…20] мА";
                case CHANNELTYPE.AIb2: return "AI - Ток активный [4…20] мА";
                case CHANNELTYPE.AIc0: return "AI - Ток пассивный [0…5] мА";
                case CHANNELTYPE.AIc1: return "AI - Ток пассивный [-5…5] мА";
                case CHANNELTYPE.AIc2: return "AI - Ток пассивный [0…20] мА";
                case CHANNELTYPE.AIc3: return "AI - Ток пассивный [4…20] мА";
                case CHANNELTYPE.AIc4: return "AI - Ток пассивный [-20…20] мА";
                case CHANNELTYPE.AO00: return "AO - Ток активный";
                case CHANNELTYPE.AO01: return "AO - Ток пассивный";
                case CHANNELTYPE.AO02: return "AO - Напряжение";
                default: return "unindefined";
            }
        }
        /// <summary>
        /// Names a single slot module. Each name is the same text used for that side in
        /// UnParceMODULTYPE.
        /// </summary>
        public static string UnParceSLOTTYPE(SLOTTYPE value)
        {
            switch (value)
            {
                case SLOTTYPE.NONE: return "None";
                case SLOTTYPE.DI: return "DI16";
                case SLOTTYPE.DO: return "DO16";
                case SLOTTYPE.RO: return "RO8";
                case SLOTTYPE.RTD: return "RTD6";
                case SLOTTYPE.TC: return "TC8";
                case SLOTTYPE.AI: return "AI8";
                case SLOTTYPE.AIh: return "AI8 HART P";
                case SLOTTYPE.AO: return "AO8";
                case SLOTTYPE.AOh: return "AO4 HART";
                case SLOTTYPE.AIh4: return "AI4 HART";
                default: return "unindefined";
            }
        }
        #endregion

        #region Manual Tools

        public event SenderByteDelegate OnNeedChangeAddres;
        #endregion

        #region Calibrate

        /// <summary>
        /// Turning calibration on also forces polling on, but turning it off does not stop polling.
        /// Unlike IsTaskCircler, the setter does not compare against the old value, so every
        /// assignment changes the periodic list.
        /// </summary>
        public System.Boolean IsCalibrating
        {
            get
            {
                return isCalibrating;
            }
            set
            {
                isCalibrating = value;
                if(isCalibrating)
                {
                    // Polling is started first, so the debug page begins to be read as soon as
                    // calibration is on.
                    IsTaskCircler = true;
                    // Remove leaves the list unchanged when an index is already absent, so setting
                    // true twice gives the same list as setting it once.
                    lock (periodic_reader_indexes)
                    foreach (Int32 index in periodic_calibrdenice_indexes)
                        periodic_reader_indexes.Remove(index);
                }
                else
                {
                    // Each false assignment adds the calibration indexes again without checking
                    // for them. Two false writes in a row put each index in the list twice, and
                    // the polling thread then reads those pages twice per cycle.
                    lock (periodic_reader_indexes)
                    foreach (Int32 index in periodic_calibrdenice_indexes)
                        periodic_reader_indexes.Add(index);
                }
            }
        }

        #region Fields
        /// <summary>
        /// The register lists come in pairs split by the _sl and _sr suffixes. The offset and gate
        /// lists are public, while the value and code lists are private.
        /// </summary>
        public List<IRegisterVision> offsets_sl = new List<IRegisterVision>();
        public List<IRegisterVision> offsets_sr = new List<IRegisterVision>();
        public List<IRegisterVision> gates_sl = new List<IRegisterVision>();
        public List<IRegisterVision> gates_sr = new List<IRegisterVision>();
        private List<IRegisterVision> regvalues_sl = new List<IRegisterVision>();
        private List<IRegisterVision> regvalues_sr = new List<IRegisterVision>();
        private List<IRegisterVision> regcodes_sl = new List<IRegisterVision>();
        private List<IRegisterVision> regcodes_sr = new List<IRegisterVision>();

        /// <summary>
        /// Registers that follow IsFixed; only the TRegister_Mega entries among them are changed by
        /// it.
        /// </summary>
        private List<IRegisterVision> fixable_registers = new List<IRegisterVision>();

        private bool isFixed = false;
        public event SenderDelegate IsFixedModed;
        /// <summary>
        /// Every set, even to the same value, pushes the value into each TRegister_Mega in
        /// fixable_registers and raises IsFixedModed. Other register types in the list are skipped.
        /// </summary>
        public Boolean IsFixed
        {
            get
            {
                return isFixed;
            }
            set
            {
                isFixed = value;
                foreach(IRegisterVision reg in fixable_registers)
                    if (reg is TRegister_Mega)
                        (reg as TRegister_Mega).IsFixed = value;
                if (IsFixedModed != null)
                    IsFixedModed(this);
            }
        }


        /// <summary>
        /// Index into Pages of the page read on each cycle while calibrating; null means no extra
        /// page is read.
        /// </summary>
        private Int32? debug_page_index = null;
        #endregion
        #endregion

        #region Configure
        /// <summary>
        /// Writes new left and right slot codes. It does nothing unless page 2 is a file page for
        /// file 40 that holds registers 0 and 1, both TRegister_Simply, so a table that does not
        /// match drops the request without any signal.
        /// </summary>
        public void SetPlates(UInt16 sl, UInt16 sr)
        {
            // Checks the page count before Pages[2] is used, so a short table returns instead of
            // indexing past the end.
            if (pages.Count < 3)
                return;
            var FM40 = Pages[2] as TPage;
            if (FM40 == null)
                return;
            if (!FM40.IsFile)
                return;
            if (FM40.FileNumber != 40)
                return;
            if (!FM40.Registers.ContainsKey(0))
                return;
            if (!FM40.Registers.ContainsKey(1))
                return;
            if (!((FM40.Registers[0]) is TRegister_Simply))
                return;
            if (!((FM40.Registers[1]) is TRegister_Simply))
                return;
            (FM40.Registers[0] as TRegister_Simply).Value = sl;
            (FM40.Registers[1] as TRegister_Simply).Value = sr;
            // The two register values are set locally first and then their bytes are sent. Each
            // register's bytes are appended in the reverse of the order GetValue returns them,
            // left register before right.
            var buffer = new List<byte>();
            buffer.AddRange(((FM40.Registers[0]) as TRegister_Simply).GetValue().Reverse());
            buffer.AddRange(((FM40.Registers[1]) as TRegister_Simply).GetValue().Reverse());
            // Sends the built buffer as a file-record write for file 40, the same file number
            // checked above.
            this.Page_NeedWrite_FileRecord_Reload(40, 0, 21, 0, 2, buffer.ToArray());
        }
        /// <summary>
        /// Decodes a raw slot code into a module type with Searcher.ParseS300 and reinitialises the
        /// device with it. The result is nullable and is passed on unchanged.
        /// </summary>
        public void CallInitPlates(UInt16 value)
        {
            Searcher.ModulTypes? val = null;
            val = Searcher.ParseS300(value);
            CallReInit(val);
        }
        #endregion

        #region Confirms
        /// <summary>
        /// Both confirmation flags start true; nothing in this code changes them.
        /// </summary>
        private Boolean isConfirmWrite = true;
        private Boolean isConfirmReload = true;
        #endregion

        #region Logic Packages
        private List<Pack> spacks = new List<Pack>();
        private List<Pack> rpacks = new List<Pack>();
        #endregion

        #region Data
        /// <summary>
        /// Backing list of pages; SetPlates checks its count before it indexes Pages.
        /// </summary>
        List<IPage> pages = new List<IPage>();

        #region Multipoin

        /// <summary>
        /// Two parallel sets of multipoint register and page lists, numbered 1 and 2, which all
        /// start empty.
        /// </summary>
        List<IRegisterVision> hart_multipoint_regs1 = new List<IRegisterVision>();
        List<IRegisterVision> hart_multipoint_regs2 = new List<IRegisterVision>();

        List<IPage> hart_multipoint_pages1 = new List<IPage>();
        List<IPage> hart_multipoint_pages2 = new List<IPage>();
        #endregion

        private IPage currentPage = null;

        UserControl vfooter = null;
        UserControl vheader = null;

        #endregion
    }


    #endregion
}
