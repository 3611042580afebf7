/*
 * Runs a wizard window that calibrates the channels in the left (SL) and right (SR) slots of an
 * S300 device, then writes new gain and offset values back to it. The constructor finds each
 * slot's type-register page and saves the current channel types. It then builds one CalibrElement
 * row per calibration range and drives the first analog output. The Back and Next buttons move a
 * cursor (flat channel index plus step) through Prev and Next, and every move ends in UpdateItems,
 * which switches input modes through Write_InputCFG and refreshes the help text. WriteCalibr
 * copies each selected row's NewK and NewB into the gate and offset registers and restores the
 * saved types; Window_Closing restores them instead if that never ran.
 */
using BelriZa.Core.Model.Devices.S300;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
namespace BelriZa.Core.View.S300 {
    using S300 = BelriZa.Core.Model.Devices.S300.S300;

    /// <summary>
    /// Логика взаимодействия для WindowCalibr.xaml
    /// </summary>
    public partial class WindowCalibr : Window {
        /// <summary>
        /// Register views per side, supplied by the caller. Value lists hold what a channel
        /// measures or outputs. Gate and offset lists are indexed in step with sl_Items and
        /// sr_Items and receive NewK and NewB in WriteCalibr.
        /// </summary>
        List<IRegisterVision> ch_values_sl, ch_values_sr;
        List<IRegisterVision> ch_offsets_sl, ch_offsets_sr;
        List<IRegisterVision> ch_gates_sl, ch_gates_sr;
        /// <summary>
        /// Code registers, passed only to the rows of AO and AOh slots.
        /// </summary>
        List<IRegisterVision> ch_codes_sl, ch_codes_sr;

        /// <summary>
        /// Device whose pages and registers this window reads and writes; the constructor
        /// subscribes to its events.
        /// </summary>
        S300 device;

        /// <summary>
        /// Channel type codes written into a slot's type registers when a range needs another input
        /// mode. Write_InputCFG compares the current types against them before writing, and the AO
        /// setup reuses the value of newtype_ai_10V as a type match.
        /// </summary>
        const ushort newtype_rtd_400 = 15;
        const ushort newtype_rtd_4000 = 16;
        const ushort newtype_ai_2V = 5;
        const ushort newtype_ai_10V = 3;
        const ushort newtype_ai_mA_Passive = 515;
        const ushort newtype_ai_mA_Active = 259;
        const ushort newtype_tc = 12;

        /// <summary>
        /// Flat cursor over sl_Items followed by sr_Items; -1 means there is no current row.
        /// </summary>
        int channel_index = 0;
        /// <summary>
        /// Wizard step: 0 feeds the minimum, 1 the maximum, 2 waits for "Записать", and 3 means
        /// written and finished.
        /// </summary>
        int channel_step = 0;
        /// <summary>
        /// Walk order. MinMax does the minimum and then the maximum of each channel; Minimums does
        /// every minimum first and then every maximum.
        /// </summary>
        Modes mode = Modes.MinMax;
        /// <summary>
        /// Set once the saved channel types have been written back, so Window_Closing does not
        /// write them a second time.
        /// </summary>
        bool IsRestoredCFG = false;

        /// <summary>
        /// Header row whose tri-state check box mirrors, and can set, IsCalcing of every row.
        /// </summary>
        CalibrHeader cHeader = null;
        List<CalibrElement> sl_Items = new List<CalibrElement>();
        List<CalibrElement> sr_Items = new List<CalibrElement>();
        /// <summary>
        /// Channel types read before calibration and restored by WriteCalibr or Window_Closing.
        /// They are filled only for RTD (6), TC (8), AI (8) and AIh4 (4), the same counts those
        /// methods restore.
        /// </summary>
        List<ushort> oldtypes_sl = new List<ushort>();
        List<ushort> oldtypes_sr = new List<ushort>();

        /// <summary>
        /// Register key of the first channel type of each slot; later channels sit at consecutive
        /// keys, type_f_sl + i.
        /// </summary>
        uint type_f_sl = 0;
        uint type_f_sr = 0;

        /// <summary>
        /// Key of the register written 0x00 before a type switch and 0xFF after it on that side.
        /// </summary>
        readonly uint sl_enablers = 180;
        readonly uint sr_enablers = 680;

        /// <summary>
        /// Index in device.Pages of the page that holds type_f_sl or type_f_sr. It stays -1 when no
        /// page has the key, and that sets iserror.
        /// </summary>
        int pageindex_sl = -1;
        int pageindex_sr = -1;

        /// <summary>
        /// True when the slot's page was not found. Every row of that side is then forced to error,
        /// and its types are never restored.
        /// </summary>
        bool iserror_sl = false;
        bool iserror_sr = false;

        /// <summary>
        /// Output levels per AO channel that Write_AO sends on step 0 and step 1. The constructor
        /// overwrites them from each AO channel's type; AOh sets only the first four.
        /// </summary>
        float[] ao_minimum_sl = new float[] { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        float[] ao_minimum_sr = new float[] { 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f, 0.1f };
        float[] ao_maximum_sl = new float[] { 10, 10, 10, 10, 10, 10, 10, 10 };
        float[] ao_maximum_sr = new float[] { 10, 10, 10, 10, 10, 10, 10, 10 };

        /// <summary>
        /// Raised while Header_IsCalcingChanged sets every row, so the row events it triggers are
        /// not handled one by one.
        /// </summary>
        bool IgnoreIsCalcingEvents = false;

        /// <summary>
        /// Walk orders chosen in cbMode; index 1 maps to MinMax and any other index to Minimums.
        /// </summary>
        public enum Modes {
            MinMax = 0,
            Minimums = 1,
        }

        /// <summary>
        /// Lets a row, which receives this window in its constructor, ask whether it is the row
        /// under the cursor. The check is by reference against GetCalibrElement(channel_index).
        /// </summary>
        public bool IsCurrentElement(CalibrElement element) {
            return GetCalibrElement(channel_index) == element;
        }

        /// <summary>
        /// Searches forward from current for the next row with IsCalcing set and returns its flat
        /// index, or -1 once the search runs past the last row of both sides. With three rows whose
        /// IsCalcing values are true, false, true, a call with 0 skips index 1 and returns 2. A
        /// call with 2 reaches index 3, gets null and returns -1. The row at current itself is
        /// never returned.
        /// </summary>
        int GetNextChannel(int current) {
            int i = current;

            bool finded = false;
            bool overflow = false;
            while (!finded) {
                i++;
                CalibrElement element = GetCalibrElement(i);
                // GetCalibrElement returns null past the end, which stops the loop; the search
                // never wraps around.
                if (element == null) {
                    finded = true;
                    overflow = true;
                } else {
                    if (element.IsCalcing)
                        finded = true;
                }
            }
            if (overflow)
                return -1;

            return i;
        }
        /// <summary>
        /// Backward counterpart of GetNextChannel. It returns -1 when it steps below index 0,
        /// because GetCalibrElement returns null for any negative index. Passing the total row
        /// count starts the search at the last row.
        /// </summary>
        int GetPrevChannel(int current) {
            int i = current;

            bool finded = false;
            bool overflow = false;
            while (!finded) {
                i--;
                CalibrElement element = GetCalibrElement(i);
                if (element == null) {
                    finded = true;
                    overflow = true;
                } else {
                    if (element.IsCalcing)
                        finded = true;
                }
            }

            if (overflow)
                return -1;

            return i;
        }

        /// <summary>
        /// Moves the wizard one step back according to mode, drives the AO channel for the new
        /// position and ends with UpdateItems so the rows and help text follow.
        /// </summary>
        void Prev() {
            switch (mode) {
                case Modes.Minimums:
                    // Minimums, step 0: the cursor walks back over selected rows. Before the first
                    // one, Back is disabled and the mode box is unlocked again.
                    if (channel_step == 0) {
                        channel_index = GetPrevChannel(channel_index);
                        if (channel_index == -1) {
                            btnBack.IsEnabled = false;
                            cbMode.IsEnabled = true;
                        } else {
                            Write_AO(channel_index, channel_step == 0);
                        }
                    } else if (channel_step == 1) {
                        // Minimums, step 1: stepping back before the first maximum returns to step
                        // 0 at the last flat index, the end of the minimum pass.
                        channel_index = GetPrevChannel(channel_index);
                        if (channel_index == -1) {
                            channel_step = 0;
                            // The last flat index is sl_Items.Count + sr_Items.Count - 1; with 8
                            // left and 12 right rows that is 19.
                            channel_index = sl_Items.Count + sr_Items.Count - 1;
                            Write_AO(channel_index, channel_step == 0);
                        } else {
                            Write_AO(channel_index, channel_step == 0);
                        }
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 2) {
                        // From the ready state, Back returns to the maximum pass at the last flat
                        // index and restores the Next caption.
                        channel_step = 1;
                        channel_index = sl_Items.Count + sr_Items.Count - 1;
                        Write_AO(channel_index, channel_step == 0);
                        btnNext.Content = "Далее";
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    }
                    UpdateItems(); break;

                case Modes.MinMax:
                    // MinMax: going back from a channel's maximum returns to its minimum on the
                    // same row. Back stays enabled only when flat indexes remain before this one.
                    if (channel_step == 1) {
                        channel_step = 0;
                        Write_AO(channel_index, channel_step == 0);
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = channel_index > 0;
                    } else if (channel_step == 0) {
                        // From a minimum the cursor moves to the maximum of the previous selected
                        // row. When there is none, channel_step becomes 2 and channel_index stays
                        // -1.
                        channel_index = GetPrevChannel(channel_index);
                        if (channel_index == -1) {
                            channel_step = 2;
                        } else {
                            channel_step = 1;
                            Write_AO(channel_index, channel_step == 0);
                        }
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 2) {
                        channel_step = 1;

                        // Leaving the ready state reselects the last selected row at its maximum,
                        // which GetPrevChannel finds when it starts at the total count.
                        // IsForceError is cleared on every row.
                        channel_index = GetPrevChannel(sl_Items.Count + sr_Items.Count);
                        Write_AO(channel_index, channel_step == 0);
                        foreach (CalibrElement element in sl_Items)
                            element.IsForceError = false;
                        foreach (CalibrElement element in sr_Items)
                            element.IsForceError = false;

                        btnNext.Content = "Далее";
                        btnNext.IsEnabled = true;
                    }
                    UpdateItems(); break;
            }
        }
        /// <summary>
        /// Moves the wizard one step forward according to mode. The first press locks the mode box,
        /// so the walk order cannot change mid-run. From step 2 it runs WriteCalibr, and step 3
        /// leaves both buttons disabled for good.
        /// </summary>
        void Next() {
            cbMode.IsEnabled = false;
            switch (mode) {
                case Modes.Minimums:
                    if (channel_step == 0) {
                        // Minimums, step 0: when no selected row follows, the maximum pass starts
                        // again at flat index 0.
                        channel_index = GetNextChannel(channel_index);
                        if (channel_index == -1) {
                            channel_step = 1;
                            channel_index = 0;
                            Write_AO(channel_index, channel_step == 0);
                        } else {
                            Write_AO(channel_index, channel_step == 0);
                        }
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 1) {
                        // Minimums, step 1: after the last selected row the wizard enters the
                        // ready state with no current row, and Next becomes "Записать".
                        channel_index = GetNextChannel(channel_index);
                        if (channel_index == -1) {
                            channel_step = 2;
                            channel_index = -1;
                            btnNext.Content = "Записать";
                        } else {
                            Write_AO(channel_index, channel_step == 0);
                        }
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 2) {
                        // Writes the coefficients and restores the types. The cursor is then
                        // cleared so UpdateItems shows only the final text.
                        WriteCalibr();

                        channel_index = -1;
                        channel_step = 3;
                        btnNext.IsEnabled = false;
                        btnBack.IsEnabled = false;
                    }
                    UpdateItems(); break;

                case Modes.MinMax:
                    // MinMax: step 0 turns into step 1 on the same row, so only the AO level
                    // changes.
                    if (channel_step == 0) {
                        channel_step = 1;
                        Write_AO(channel_index, channel_step == 0);
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 1) {
                        // After a maximum the cursor moves to the next selected row at its
                        // minimum, or to the ready state when no selected row follows.
                        channel_index = GetNextChannel(channel_index);
                        if (channel_index == -1) {
                            channel_step = 2;
                            btnNext.Content = "Записать";
                        } else {
                            channel_step = 0;
                            Write_AO(channel_index, channel_step == 0);
                        }
                        btnNext.IsEnabled = true;
                        btnBack.IsEnabled = true;
                    } else if (channel_step == 2) {
                        WriteCalibr();

                        channel_index = -1;
                        channel_step = 3;
                        btnNext.IsEnabled = false;
                        btnBack.IsEnabled = false;
                    }
                    UpdateItems(); break;
            }


        }

        /// <summary>
        /// True when a flat index falls in the left slot, judged by the count of left offset
        /// registers. Negative indexes also count as left.
        /// </summary>
        bool GetIsLeft_Channel(int calibrElementIndex) {
            if (calibrElementIndex < ch_offsets_sl.Count)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Turns a flat index into a channel index inside its slot. With 32 left offsets, index 35
        /// becomes 3 on the right, and -1 becomes 0 on the left.
        /// </summary>
        int GetIndex_Channel(int calibrElementIndex) {
            if (calibrElementIndex < ch_offsets_sl.Count)
                return calibrElementIndex < 0 ? 0 : calibrElementIndex;
            return calibrElementIndex - ch_offsets_sl.Count;
        }
        /// <summary>
        /// Puts the AO slot holding ce_index into test output. The selected channel gets its
        /// minimum or maximum level, every other channel of that slot gets 0, and the page is
        /// written once through the first value register. Nothing happens when that slot is not AO
        /// or AOh. Example: left AO, ce_index 2, isMin false gives the values 0, 0,
        /// ao_maximum_sl[2], 0 and so on.
        /// </summary>
        void Write_AO(int ce_index, bool isMin) {
            if ((device.slot_l == S300.SLOTTYPE.AO || device.slot_l == S300.SLOTTYPE.AOh) && GetIsLeft_Channel(ce_index)) {
                int ch_index = GetIndex_Channel(ce_index);
                for (int i = 0; i < ch_values_sl.Count; i++) {
                    if (i != ch_index)
                        ch_values_sl[i].Value = 0.0f;
                    else
                        ch_values_sl[i].Value = isMin ? ao_minimum_sl[i] : ao_maximum_sl[i];
                }
                // After the loop only one channel of the slot carries a non-zero level, and every
                // channel value goes out in this single write.
                ch_values_sl[0].Page.Write();
            }
            if ((device.slot_r == S300.SLOTTYPE.AO || device.slot_r == S300.SLOTTYPE.AOh) && !GetIsLeft_Channel(ce_index)) {
                int ch_index = GetIndex_Channel(ce_index);
                for (int i = 0; i < ch_values_sr.Count; i++) {
                    if (i != ch_index)
                        ch_values_sr[i].Value = 0.0f;
                    else
                        ch_values_sr[i].Value = isMin ? ao_minimum_sr[i] : ao_maximum_sr[i];
                }
                ch_values_sr[0].Page.Write();
            }
        }
        /// <summary>
        /// Makes sure the input channels of the slot under ce_index run in the mode that row's
        /// range needs, and switches them when not. AI maps blocks of eight rows to 2 V, 10 V,
        /// passive mA and active mA. AIh4 uses blocks of four for passive and active mA, and RTD
        /// uses blocks of six for its two codes. Negative indexes are ignored, so the ready and
        /// finished states never switch anything.
        /// </summary>
        void Write_InputCFG(int ce_index) {
            if (ce_index < 0) return;

            bool isLeft = GetIsLeft_Channel(ce_index);
            if (isLeft) {
                if (device.slot_l == S300.SLOTTYPE.AI) {
                    int ch_index = GetIndex_Channel(ce_index);
                    // All type registers of the slot are compared with the first. If any differs,
                    // the working value becomes 0xFFFF, which matches none of the codes, so the
                    // switch always runs on mixed types.
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl] as IRegisterVision).Value);
                    for (uint q = 0; q < 8; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    // An AI switch runs in a fixed order. The enabler goes to 0x00 and the page is
                    // written. A modal message then waits for the operator to close it, and only
                    // afterwards are all eight types and enabler 0xFF sent in a second write.
                    // Example: AI row 10 lies in the 8 to 15 block, so the 10 V branch below runs
                    // instead, unless all eight types already hold newtype_ai_10V.
                    if ((ch_index >= 0 && ch_index <= 7) && (type_value != newtype_ai_2V)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Напряжение 2000мВ\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        // Every type register of the slot gets the same code, because one mode
                        // serves all its channels during this block.
                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_2V;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                    // Same sequence for the 10 V block, rows 8 to 15.
                    if ((ch_index >= 8 && ch_index <= 15) && (type_value != newtype_ai_10V)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Напряжение 10В\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_10V;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                    // Same sequence for passive current, rows 16 to 23.
                    if ((ch_index >= 16 && ch_index <= 23) && (type_value != newtype_ai_mA_Passive)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Ток пассивный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                    // Same sequence for active current, rows 24 to 31.
                    if ((ch_index >= 24 && ch_index <= 31) && (type_value != newtype_ai_mA_Active)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Ток активный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Active;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                } else if (device.slot_l == S300.SLOTTYPE.AIh4) {
                    int ch_index = GetIndex_Channel(ce_index);
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl] as IRegisterVision).Value);
                    for (uint q = 0; q < 4; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    if ((ch_index >= 0 && ch_index <= 3) && (type_value != newtype_ai_mA_Passive)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Ток пассивный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x04; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                    if ((ch_index >= 4 && ch_index <= 7) && (type_value != newtype_ai_mA_Active)) {
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sl].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SL:AI будут переключены в режим \"Ток активный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x04; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Active;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                } else if (device.slot_l == S300.SLOTTYPE.RTD) {
                    int ch_index = GetIndex_Channel(ce_index);
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl] as IRegisterVision).Value);
                    for (uint q = 0; q < 6; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    if ((ch_index >= 0 && ch_index <= 5) && (type_value != newtype_rtd_400)) {
                        for (ushort index = 0x00; index < 0x06; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_rtd_400;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                    if ((ch_index >= 6 && ch_index <= 11) && (type_value != newtype_rtd_4000)) {
                        for (ushort index = 0x00; index < 0x06; index++)
                            (device.Pages[pageindex_sl].Registers[type_f_sl + index] as IRegisterVision).Value = (ushort)newtype_rtd_4000;
                        (device.Pages[pageindex_sl].Registers[sl_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sl].Write();
                    }
                }
            } else {
                // Right slot: the same checks as on the left, using pageindex_sr, type_f_sr and
                // sr_enablers. GetIndex_Channel has already counted ch_index from the first right
                // row.
                if (device.slot_r == S300.SLOTTYPE.AI) {
                    int ch_index = GetIndex_Channel(ce_index);
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr] as IRegisterVision).Value);
                    for (uint q = 0; q < 8; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    if ((ch_index >= 0 && ch_index <= 7) && (type_value != newtype_ai_2V)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Напряжение 2000мВ\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_2V;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                    if ((ch_index >= 8 && ch_index <= 15) && (type_value != newtype_ai_10V)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Напряжение 10В\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_10V;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                    if ((ch_index >= 16 && ch_index <= 23) && (type_value != newtype_ai_mA_Passive)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Ток пассивный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                    if ((ch_index >= 24 && ch_index <= 31) && (type_value != newtype_ai_mA_Active)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Ток активный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x08; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Active;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                } else if (device.slot_r == S300.SLOTTYPE.AIh4) {
                    int ch_index = GetIndex_Channel(ce_index);
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr] as IRegisterVision).Value);
                    for (uint q = 0; q < 4; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    if ((ch_index >= 0 && ch_index <= 3) && (type_value != newtype_ai_mA_Passive)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Ток пассивный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x04; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                    if ((ch_index >= 4 && ch_index <= 7) && (type_value != newtype_ai_mA_Active)) {
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0x00);
                        device.Pages[pageindex_sr].Write();

                        WindowMessageBox window = new WindowMessageBox($"Каналы SR:AI будут переключены в режим \"Ток активный\"", "Сделайте чёнить с калибратором", device);
                        window.Owner = this;
                        window.ShowInTaskbar = false;
                        window.ShowDialog();

                        for (ushort index = 0x00; index < 0x04; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_ai_mA_Active;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                } else if (device.slot_r == S300.SLOTTYPE.RTD) {
                    int ch_index = GetIndex_Channel(ce_index);
                    ushort type_value = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr] as IRegisterVision).Value);
                    for (uint q = 0; q < 6; q++) {
                        ushort current = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + q] as IRegisterVision).Value);
                        if (type_value != current)
                            type_value = 0xFFFF;
                    }

                    if ((ch_index >= 0 && ch_index <= 5) && (type_value != newtype_rtd_400)) {
                        for (ushort index = 0x00; index < 0x06; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_rtd_400;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                    if ((ch_index >= 6 && ch_index <= 11) && (type_value != newtype_rtd_4000)) {
                        for (ushort index = 0x00; index < 0x06; index++)
                            (device.Pages[pageindex_sr].Registers[type_f_sr + index] as IRegisterVision).Value = (ushort)newtype_rtd_4000;
                        (device.Pages[pageindex_sr].Registers[sr_enablers] as IRegisterVision).Value = (ushort)(0xFF);
                        device.Pages[pageindex_sr].Write();
                    }
                }
            }
        }
        /// <summary>
        /// Finishes a calibration run, and the order of steps matters. A modal message first tells
        /// the operator about the revert. Selected rows then put NewK into the gate and NewB into
        /// the offset register at the same index, and each side's pages are written only if a row
        /// there was selected. AO outputs are zeroed and the saved types go back, all while
        /// IsConfirmWrite is false. Finally a progress window runs.
        /// </summary>
        void WriteCalibr() {
            WindowMessageBox window2 = new WindowMessageBox($"Все типы каналов будут возвращены на дефолт", "Отключите калибратор", device);
            window2.Owner = this;
            window2.ShowInTaskbar = false;
            window2.ShowDialog();

            // Held false through the bulk writes below and set true again only after the types are
            // restored.
            device.IsConfirmWrite = false;
            bool changed_sl = false;
            bool changed_sr = false;
            // Unselected rows keep the coefficients already in their registers, because only
            // selected rows are assigned.
            for (int i = 0; i < sl_Items.Count; i++) {
                if (sl_Items[i].IsCalcing) {
                    changed_sl = true;
                    ch_gates_sl[i].Value = sl_Items[i].NewK;
                    ch_offsets_sl[i].Value = sl_Items[i].NewB;
                }
            }
            for (int i = 0; i < sr_Items.Count; i++) {
                if (sr_Items[i].IsCalcing) {
                    changed_sr = true;
                    ch_gates_sr[i].Value = sr_Items[i].NewK;
                    ch_offsets_sr[i].Value = sr_Items[i].NewB;
                }
            }

            // Each list goes out through its first register's page, one write per list. A side
            // with no selected row writes nothing here.
            if (changed_sl) {
                ch_gates_sl[0].Page.Write();
                ch_offsets_sl[0].Page.Write();
            }
            if (changed_sr) {
                ch_gates_sr[0].Page.Write();
                ch_offsets_sr[0].Page.Write();
            }

            // AO outputs on both slots go back to 0, so no test level stays on after calibration.
            if (device.slot_l == S300.SLOTTYPE.AO || device.slot_l == S300.SLOTTYPE.AOh) {
                for (int i = 0; i < ch_values_sl.Count; i++)
                    ch_values_sl[i].Value = 0.0f;
                ch_values_sl[0].Page.Write();
            }
            if (device.slot_r == S300.SLOTTYPE.AO || device.slot_r == S300.SLOTTYPE.AOh) {
                for (int i = 0; i < ch_values_sr.Count; i++)
                    ch_values_sr[i].Value = 0.0f;
                ch_values_sr[0].Page.Write();
            }

            // Number of saved types per slot type: RTD 6, TC 8, AI 8, AIh4 4, and 0 for AIh, AO,
            // AOh or any type outside the switch. This matches how many oldtypes entries the
            // constructor stored. A side whose page was never found is skipped.
            if (!iserror_sl) {
                int count = 0;
                switch (device.slot_l) {
                    case S300.SLOTTYPE.RTD: count = 6; break;
                    case S300.SLOTTYPE.TC: count = 8; break;
                    case S300.SLOTTYPE.AI: count = 8; break;
                    case S300.SLOTTYPE.AIh4: count = 4; break;
                    case S300.SLOTTYPE.AIh: count = 0; break;
                    case S300.SLOTTYPE.AO: count = 0; break;
                    case S300.SLOTTYPE.AOh: count = 0; break;
                }

                if (count > 0) {
                    for (uint i = 0; i < count; i++)
                        (device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value = oldtypes_sl[(int)i];
                    device.Pages[pageindex_sl].Write();
                }
            }
            if (!iserror_sr) {
                int count = 0;
                switch (device.slot_r) {
                    case S300.SLOTTYPE.RTD: count = 6; break;
                    case S300.SLOTTYPE.TC: count = 8; break;
                    case S300.SLOTTYPE.AI: count = 8; break;
                    case S300.SLOTTYPE.AIh4: count = 4; break;
                    case S300.SLOTTYPE.AIh: count = 0; break;
                    case S300.SLOTTYPE.AO: count = 0; break;
                    case S300.SLOTTYPE.AOh: count = 0; break;
                }

                if (count > 0) {
                    for (uint i = 0; i < count; i++)
                        (device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value = oldtypes_sr[(int)i];
                    device.Pages[pageindex_sr].Write();
                }
            }

            // From here on, closing the window leaves the types as they are.
            IsRestoredCFG = true;
            device.IsConfirmWrite = true;

            // Modal progress window owned by device.OwnerWindow, not by this window.
            WindowProcess window = new WindowProcess(device, "Запись параметров...");
            window.Owner = device.OwnerWindow;
            window.ShowInTaskbar = false;
            window.ShowDialog();
        }
        /// <summary>
        /// Brings the rows, header and help text into line with channel_index and channel_step
        /// after every move; Window_Loaded calls it for the first position. Every row first gets
        /// step -1 (or 2 in the ready state), and then only the current row gets the live step.
        /// Write_InputCFG runs before the text is set, so any mode-switch message appears before
        /// the instruction for the row.
        /// </summary>
        void UpdateItems() {
            cHeader.Step = channel_step;
            foreach (CalibrElement element in sl_Items)
                element.Step = channel_step == 2 ? 2 : -1;
            foreach (CalibrElement element in sr_Items)
                element.Step = channel_step == 2 ? 2 : -1;

            Write_InputCFG(channel_index);
            var target = GetCalibrElement(channel_index);
            if (target != null) {
                target.Step = channel_step;
                bool isInput = target.IsInput;
                if (isInput) {
                    // Input rows ask the operator to feed fMinimum on step 0 or fMaximum on step
                    // 1. Other rows ask for the measured reading near that value.
                    tblHelp.Text = $"Подайте на канал \"{target.register.Header}\" значение {(channel_step == 0 ? target.fMinimum.ToString() : target.fMaximum.ToString())}";
                } else {
                    tblHelp.Text = $"Измерьте показания канала \"{target.register.Header}\" и введите их (~{(channel_step == 0 ? target.fMinimum.ToString() : target.fMaximum.ToString())})";
                }
            }

            // The ready and finished states override any row text; channel_index is -1 there, so
            // no row was targeted.
            if (channel_step == 2) tblHelp.Text = "Нажмите на \"Записать\" для записи получившихся калибровок";
            if (channel_step == 3) tblHelp.Text = "Калибровка завершена. Можете закрывать текущее окно";
        }
        /// <summary>
        /// Maps a flat index to its row: left rows first, then right rows, and null for a negative
        /// index or one past the end. With 8 left and 12 right rows, 10 gives sr_Items[2] and 20
        /// gives null.
        /// </summary>
        CalibrElement GetCalibrElement(int index) {
            if (index < 0) return null;
            if (index < sl_Items.Count)
                return sl_Items[index];

            index -= sl_Items.Count;
            if (index < sr_Items.Count)
                return sr_Items[index];

            return null;
        }

        // При принудительной остановке
        private void Device_IsForcedPauseChanged(object sender, string message) {
            // The event can arrive from another thread, so the UI change runs synchronously on the
            // dispatcher. sender carries the paused flag as a boxed bool; while it is true the
            // grid is disabled and the locker overlay shows message.
            this.Dispatcher.Invoke(new System.Threading.ThreadStart(() => {
                bool v = (bool)sender;
                grdGrid.IsEnabled = !v;
                grdLocker.Visibility = v ? Visibility.Visible : Visibility.Collapsed;
                t1bl1.Text = message;
            }));
        }

        /// <summary>
        /// Runs UpdateItems for the starting row, then sets the mode box before subscribing its
        /// handler. That way this programmatic selection never reaches CbMode_SelectionChanged, and
        /// mode already matches it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            UpdateItems();
            cbMode.SelectedIndex = mode == Modes.MinMax ? 1 : 0;
            cbMode.SelectionChanged += CbMode_SelectionChanged;

            // Called once the window is shown, after the first UpdateItems.
            device.WritePreCalibration();
        }

        /// <summary>
        /// Builds the window for a device and its register lists. For each slot it locates the
        /// type-register page and saves the channel types that get switched. It then fills per-row
        /// minimum, maximum and inverse lists and creates one CalibrElement per gate register in
        /// the panel. It ends by driving the minimum of flat index 0 through Write_AO.
        /// </summary>
        public WindowCalibr(S300 _device,
            List<IRegisterVision> _ch_values_sl, List<IRegisterVision> _ch_values_sr,
            List<IRegisterVision> _ch_offsets_sl, List<IRegisterVision> _ch_offsets_sr,
            List<IRegisterVision> _ch_gates_sl, List<IRegisterVision> _ch_gates_sr,
            List<IRegisterVision> _ch_codes_sl, List<IRegisterVision> _ch_codes_sr) {
            InitializeComponent();
            device = _device;
            // onNeedStop shares the onStop handler, so both show the reconnect button.
            device.IsForcedPauseChanged += Device_IsForcedPauseChanged;
            device.onStart += Device_onStart;
            device.onStop += Device_onStop;
            device.onNeedStop += Device_onStop;

            // Colours are applied before any row is built.
            loadColors();
            ch_values_sl = _ch_values_sl;
            ch_values_sr = _ch_values_sr;
            ch_offsets_sl = _ch_offsets_sl;
            ch_offsets_sr = _ch_offsets_sr;
            ch_gates_sl = _ch_gates_sl;
            ch_gates_sr = _ch_gates_sr;
            ch_codes_sl = _ch_codes_sl;
            ch_codes_sr = _ch_codes_sr;

            // The header is added to the panel first, so it sits above every row.
            cHeader = new CalibrHeader();
            cHeader.IsCalcingChanged += Header_IsCalcingChanged;
            sp.Children.Add(cHeader);

            // Per-row lists, in the order of the gate registers: the minimum and maximum
            // calibration points and the inverse flag passed to each CalibrElement.
            List<float> minimal_in_sl = new List<float>();
            List<float> maximal_in_sl = new List<float>();
            List<float> minimal_in_sr = new List<float>();
            List<float> maximal_in_sr = new List<float>();
            List<bool> to_inverse_sl = new List<bool>();
            List<bool> to_inverse_sr = new List<bool>();

            switch (device.slot_l) {
                case S300.SLOTTYPE.RTD:
                    type_f_sl = 310;
                    // The loop has no break, so the last page that holds the key wins.
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl)) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // RTD rows 0 to 5 calibrate 20 to 390 and rows 6 to 11 calibrate 20 to
                        // 3900. Only the six type registers are saved here; Write_InputCFG changes
                        // the types later.
                        for (uint i = 0; i < 6; i++) {
                            oldtypes_sl.Add(Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value));
                            minimal_in_sl.Add(20.0f);
                            maximal_in_sl.Add(390.0f);
                            to_inverse_sl.Add(false);
                        }
                        for (uint i = 0; i < 6; i++) {
                            minimal_in_sl.Add(20.0f);
                            maximal_in_sl.Add(3900.0f);
                            to_inverse_sl.Add(false);
                        }
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.TC:
                    type_f_sl = (uint)346;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl)) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // TC saves all eight types and immediately sets them to newtype_tc with
                        // one page write, so the thermocouple mode holds for the whole run.
                        for (uint i = 0; i < 8; i++) {
                            oldtypes_sl.Add(Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value));
                            (device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value = (ushort)newtype_tc;
                            minimal_in_sl.Add(-10.0f);
                            maximal_in_sl.Add(100.0f);
                            to_inverse_sl.Add(false);
                        }
                        device.Pages[pageindex_sl].Write();
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.AI:
                    type_f_sl = (uint)262;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl)) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // AI builds four blocks of eight rows: 100 to 2000, 0.1 to 10, and two 4
                        // to 20 blocks with the inverse flag. Only the eight types are saved here.
                        for (uint i = 0; i < 8; i++) {
                            oldtypes_sl.Add(Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value));
                            minimal_in_sl.Add(100.0f);
                            maximal_in_sl.Add(2000.0f);
                            to_inverse_sl.Add(false);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sl.Add(0.1f);
                            maximal_in_sl.Add(10.0f);
                            to_inverse_sl.Add(false);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            to_inverse_sl.Add(true);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            to_inverse_sl.Add(true);
                        }
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.AIh:
                    type_f_sl = (uint)262;
                    foreach (IPage p in device.Pages) {
                        // AIh and AIh4 also require the page's RFunc to be 3 when locating the
                        // type register.
                        if (p.Registers.ContainsKey(type_f_sl) && p.RFunc == 3) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // AIh builds eight 4 to 20 rows with inverse set and saves no types, so
                        // nothing is restored for it later.
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            to_inverse_sl.Add(true);
                        }
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.AIh4:
                    type_f_sl = (uint)262;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl) && p.RFunc == 3) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // AIh4 saves its four types and sets them to passive current right away.
                        // It then adds four more 4 to 20 rows for the active block, followed by
                        // one page write.
                        for (uint i = 0; i < 4; i++) {
                            oldtypes_sl.Add(Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value));
                            (device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            to_inverse_sl.Add(true);
                        }
                        for (uint i = 0; i < 4; i++) {
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            to_inverse_sl.Add(true);
                        }
                        device.Pages[pageindex_sl].Write();
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.AO:
                    type_f_sl = (uint)395;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl)) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // For each AO channel the type register picks the range. Type 2 gives 0.1
                        // to 10, a type equal to newtype_ai_10V gives 4 to 20, and any other type
                        // gives 0.1 to 20 with inverse set. The same values fill ao_minimum_sl and
                        // ao_maximum_sl, so Write_AO drives the levels the row expects.
                        for (uint i = 0; i < 8; i++) {
                            ushort type = Convert.ToUInt16((device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value);

                            if (type == 2) {
                                minimal_in_sl.Add(0.1f);
                                maximal_in_sl.Add(10.0f);
                                ao_minimum_sl[i] = 0.1f;
                                ao_maximum_sl[i] = 10.0f;
                                to_inverse_sl.Add(false);
                            } else if (type == newtype_ai_10V) {
                                minimal_in_sl.Add(4.0f);
                                maximal_in_sl.Add(20.0f);
                                ao_minimum_sl[i] = 4.0f;
                                ao_maximum_sl[i] = 20.0f;
                                to_inverse_sl.Add(false);
                            } else {
                                minimal_in_sl.Add(0.1f);
                                maximal_in_sl.Add(20.0f);
                                ao_minimum_sl[i] = 0.1f;
                                ao_maximum_sl[i] = 20.0f;
                                to_inverse_sl.Add(true);
                            }
                        }
                    } else {
                        iserror_sl = true;
                    }
                    break;
                case S300.SLOTTYPE.AOh:
                    type_f_sl = (uint)395;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sl)) pageindex_sl = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sl != -1) {
                        // AOh has four channels at 4 to 20 with inverse set; the later entries of
                        // the AO level arrays keep their defaults.
                        for (uint i = 0; i < 4; i++) {
                            minimal_in_sl.Add(4.0f);
                            maximal_in_sl.Add(20.0f);
                            ao_minimum_sl[i] = 4.0f;
                            ao_maximum_sl[i] = 20.0f;
                            to_inverse_sl.Add(true);
                        }
                    } else {
                        iserror_sl = true;
                    }
                    break;
            }
            // Right slot: the same setup as on the left, with the sr fields and their own type
            // register keys.
            switch (device.slot_r) {
                case S300.SLOTTYPE.RTD:
                    type_f_sr = 810;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr)) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 6; i++) {
                            oldtypes_sr.Add(Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value));
                            minimal_in_sr.Add(20.0f);
                            maximal_in_sr.Add(390.0f);
                            to_inverse_sr.Add(false);
                        }
                        for (uint i = 0; i < 6; i++) {
                            minimal_in_sr.Add(20.0f);
                            maximal_in_sr.Add(3900.0f);
                            to_inverse_sr.Add(false);
                        }
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.TC:
                    type_f_sr = (uint)846;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr)) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 8; i++) {
                            oldtypes_sr.Add(Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value));
                            (device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value = (ushort)newtype_tc;
                            minimal_in_sr.Add(-10.0f);
                            maximal_in_sr.Add(100.0f);
                            to_inverse_sr.Add(false);
                        }
                        device.Pages[pageindex_sr].Write();
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.AI:
                    type_f_sr = (uint)762;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr)) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 8; i++) {
                            oldtypes_sr.Add(Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value));
                            minimal_in_sr.Add(100.0f);
                            maximal_in_sr.Add(2000.0f);
                            to_inverse_sr.Add(false);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sr.Add(0.1f);
                            maximal_in_sr.Add(10.0f);
                            to_inverse_sr.Add(false);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            to_inverse_sr.Add(true);
                        }
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            to_inverse_sr.Add(true);
                        }
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.AIh:
                    type_f_sr = (uint)762;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr) && p.RFunc == 3) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 8; i++) {
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            to_inverse_sr.Add(true);
                        }
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.AIh4:
                    type_f_sr = (uint)762;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr) && p.RFunc == 3) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 4; i++) {
                            oldtypes_sr.Add(Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value));
                            (device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value = (ushort)newtype_ai_mA_Passive;
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            to_inverse_sr.Add(true);
                        }
                        for (uint i = 0; i < 4; i++) {
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            to_inverse_sr.Add(true);
                        }
                        device.Pages[pageindex_sr].Write();
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.AO:
                    type_f_sr = (uint)895;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr)) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 8; i++) {
                            ushort type = Convert.ToUInt16((device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value);

                            if (type == 2) {
                                minimal_in_sr.Add(0.1f);
                                maximal_in_sr.Add(10.0f);
                                ao_minimum_sr[i] = 0.1f;
                                ao_maximum_sr[i] = 10.0f;
                                to_inverse_sr.Add(false);
                            } else if (type == newtype_ai_10V) {
                                minimal_in_sr.Add(4.0f);
                                maximal_in_sr.Add(20.0f);
                                ao_minimum_sr[i] = 4.0f;
                                ao_maximum_sr[i] = 20.0f;
                                to_inverse_sr.Add(false);
                            } else {
                                minimal_in_sr.Add(0.1f);
                                maximal_in_sr.Add(20.0f);
                                ao_minimum_sr[i] = 0.1f;
                                ao_maximum_sr[i] = 20.0f;
                                to_inverse_sr.Add(true);
                            }
                        }
                    } else {
                        iserror_sr = true;
                    }
                    break;
                case S300.SLOTTYPE.AOh:
                    type_f_sr = (uint)895;
                    foreach (IPage p in device.Pages) {
                        if (p.Registers.ContainsKey(type_f_sr)) pageindex_sr = device.Pages.IndexOf(p);
                    }
                    if (pageindex_sr != -1) {
                        for (uint i = 0; i < 4; i++) {
                            minimal_in_sr.Add(4.0f);
                            maximal_in_sr.Add(20.0f);
                            ao_minimum_sr[i] = 4.0f;
                            ao_maximum_sr[i] = 20.0f;
                            to_inverse_sr.Add(true);
                        }
                    } else {
                        iserror_sr = true;
                    }
                    break;
            }

            // One AI row per gate register. number = 1 + i % 8 names the physical channel and
            // selects its value register, so four rows share one. With i = 19 the row is "SL:AI-4
            // [Ток пассивный]" and reads ch_values_sl[3], while its offset and gate come from
            // index 19. The current offset and gate values become the row's starting coefficients.
            if (device.slot_l == S300.SLOTTYPE.AI) {
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    int number = 1 + (i % 8);
                    string suffix = "";
                    if (i >= 0 && i <= 7) suffix = " [Напряжение 0…2000 мВ]";
                    if (i >= 8 && i <= 15) suffix = " [Напряжение 0…10 В]";
                    if (i >= 16 && i <= 23) suffix = " [Ток пассивный]";
                    if (i >= 24 && i <= 31) suffix = " [Ток активный]";

                    string prefix = "SL:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sl[number - 1].IsReadOnly, ch_values_sl[number - 1], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    // A side whose page was not found shows every row as an error.
                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_l == S300.SLOTTYPE.AIh) {
                // Every AIh row uses the passive-current label, with the channel number repeating
                // every eight rows.
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    int number = 1 + (i % 8);
                    string prefix = "SL:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + $" [Ток пассивный]", ch_values_sl[number - 1].IsReadOnly, ch_values_sl[number - 1], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl)
                        item.IsForceError = true;
                }
            } else if (device.slot_l == S300.SLOTTYPE.AIh4) {
                // AIh4 rows repeat four physical channels, so i = 5 gives "SL:AI-2 [Ток
                // активный]".
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    int number = 1 + (i % 4);
                    string suffix = "";
                    if (i >= 0 && i <= 3) suffix = " [Ток пассивный]";
                    if (i >= 4 && i <= 7) suffix = " [Ток активный]";

                    string prefix = "SL:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sl[number - 1].IsReadOnly, ch_values_sl[number - 1], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_l == S300.SLOTTYPE.RTD) {
                // RTD rows repeat six channels: the first six use the 400 Ω range and the next six
                // the 4000 Ω range.
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    int number = 1 + (i % 6);
                    string suffix = "";
                    if ((i >= 0 && i <= 5)) suffix = " [сопротивление 0…400 Ом]";
                    if ((i >= 6 && i <= 11)) suffix = " [сопротивление 0…4000 Ом]";

                    string prefix = "SL:RTD-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sl[number - 1].IsReadOnly, ch_values_sl[number - 1], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_l == S300.SLOTTYPE.AO) {
                // AO rows are named after their value register's header and also receive the
                // matching code register.
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    string prefix = "SL:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sl[i].Header, ch_values_sl[i].IsReadOnly, ch_values_sl[i], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], ch_codes_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_l == S300.SLOTTYPE.AOh) {
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    string prefix = "SL:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sl[i].Header, ch_values_sl[i].IsReadOnly, ch_values_sl[i], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], ch_codes_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            } else {
                // Any other slot type, TC included, gets one row per gate register, named after
                // its value register.
                for (int i = 0; i < ch_gates_sl.Count; i++) {
                    string prefix = "SL:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sl[i].Header, ch_values_sl[i].IsReadOnly, ch_values_sl[i], minimal_in_sl[i], maximal_in_sl[i], Convert.ToSingle(ch_offsets_sl[i].Value), Convert.ToSingle(ch_gates_sl[i].Value), to_inverse_sl[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sl_Items.Add(item);

                    if (iserror_sl) {
                        item.IsForceError = true;
                    }
                }
            }

            // Right slot rows are built the same way with "SR:" prefixes, and they follow every
            // left row in the flat index.
            if (device.slot_r == S300.SLOTTYPE.AI) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    int number = 1 + (i % 8);
                    string suffix = "";
                    if (i >= 0 && i <= 7) suffix = " [Напряжение 0…2000 мВ]";
                    if (i >= 8 && i <= 15) suffix = " [Напряжение 0…10 В]";
                    if (i >= 16 && i <= 23) suffix = " [Ток пассивный]";
                    if (i >= 24 && i <= 31) suffix = " [Ток активный]";

                    string prefix = "SR:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sr[number - 1].IsReadOnly, ch_values_sr[number - 1], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_r == S300.SLOTTYPE.AIh) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    int number = 1 + (i % 8);
                    string prefix = "SR:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + $" [Ток пассивный]", ch_values_sr[number - 1].IsReadOnly, ch_values_sr[number - 1], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) item.IsForceError = true;
                }
            } else if (device.slot_r == S300.SLOTTYPE.AIh4) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    int number = 1 + (i % 4);
                    string suffix = "";
                    if (i >= 0 && i <= 3) suffix = " [Ток пассивный]";
                    if (i >= 4 && i <= 7) suffix = " [Ток активный]";

                    string prefix = "SR:AI-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sr[number - 1].IsReadOnly, ch_values_sr[number - 1], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_r == S300.SLOTTYPE.RTD) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    int number = 1 + (i % 6);
                    string suffix = "";
                    if ((i >= 0 && i <= 5)) suffix = " [сопротивление 0…400 Ом]";
                    if ((i >= 6 && i <= 11)) suffix = " [сопротивление 0…4000 Ом]";

                    string prefix = "SR:RTD-";
                    CalibrElement item = new CalibrElement(prefix + number.ToString() + suffix, ch_values_sr[number - 1].IsReadOnly, ch_values_sr[number - 1], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_r == S300.SLOTTYPE.AO) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    string prefix = "SR:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sr[i].Header, ch_values_sr[i].IsReadOnly, ch_values_sr[i], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], ch_codes_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            } else if (device.slot_r == S300.SLOTTYPE.AOh) {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    string prefix = "SR:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sr[i].Header, ch_values_sr[i].IsReadOnly, ch_values_sr[i], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], ch_codes_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            } else {
                for (int i = 0; i < ch_gates_sr.Count; i++) {
                    string prefix = "SR:";
                    CalibrElement item = new CalibrElement(prefix + ch_values_sr[i].Header, ch_values_sr[i].IsReadOnly, ch_values_sr[i], minimal_in_sr[i], maximal_in_sr[i], Convert.ToSingle(ch_offsets_sr[i].Value), Convert.ToSingle(ch_gates_sr[i].Value), to_inverse_sr[i], this);
                    item.IsCalcingChanged += Elem_IsCalcingChanged;
                    sp.Children.Add(item);
                    sr_Items.Add(item);

                    if (iserror_sr) {
                        item.IsForceError = true;
                    }
                }
            }

            // Starts the run by driving the minimum of flat index 0 when that row lies on an AO
            // slot; other slot types write nothing.
            Write_AO(channel_index, channel_step == 0);
        }

        /// <summary>
        /// Shows the reconnect button when the device stops or asks to stop. Off the UI thread the
        /// change is queued with BeginInvoke.
        /// </summary>
        private void Device_onStop(object sender) {
            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => {
                    btnReconnect.Visibility = Visibility.Visible;
                }));
            } else {
                btnReconnect.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Hides the reconnect button and sets IsTaskCircler once the device starts, on the UI
        /// thread.
        /// </summary>
        private void Device_onStart(object sender) {
            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => {
                    btnReconnect.Visibility = Visibility.Collapsed;
                    device.IsTaskCircler = true;
                }));
            } else {
                btnReconnect.Visibility = Visibility.Collapsed;
                device.IsTaskCircler = true;
            }
        }
        /// <summary>
        /// Handles a row's IsCalcing change. It is skipped while the header is setting all rows;
        /// otherwise the header state is recomputed on the UI thread.
        /// </summary>
        private void Elem_IsCalcingChanged(object sender) {
            if (IgnoreIsCalcingEvents) return;

            if (!this.Dispatcher.CheckAccess()) {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => {
                    elem_IsCalcingChanged(sender);
                }));
            } else {
                elem_IsCalcingChanged(sender);
            }
        }
        /// <summary>
        /// Derives the header's tri-state value: true when every row is selected, false when none
        /// is, and null when they differ or there are no rows. b starts from the first right row
        /// when one exists, otherwise from the first left row. Any row that differs sets it to
        /// null, which no bool then equals. Example: rows true, true, false give null; rows false,
        /// false give false.
        /// </summary>
        void elem_IsCalcingChanged(object sender) {
            bool? b = null;
            if (sl_Items.Count > 0)
                b = sl_Items[0].IsCalcing;
            if (sr_Items.Count > 0)
                b = sr_Items[0].IsCalcing;

            foreach (CalibrElement item in sl_Items)
                if (b != item.IsCalcing)
                    b = null;
            foreach (CalibrElement item in sr_Items)
                if (b != item.IsCalcing)
                    b = null;

            cHeader.IsCalcing = b;
        }
        /// <summary>
        /// Applies the header's choice to every row, treating null as false. The flag stops each
        /// row change from recomputing the header on its own. A single recomputation runs after the
        /// flag is cleared.
        /// </summary>
        private void Header_IsCalcingChanged(object sender) {
            if (IgnoreIsCalcingEvents) return;

            IgnoreIsCalcingEvents = true;
            bool r = cHeader.IsCalcing ?? false;
            foreach (CalibrElement item in sl_Items)
                item.IsCalcing = r;
            foreach (CalibrElement item in sr_Items)
                item.IsCalcing = r;
            IgnoreIsCalcingEvents = false;

            Elem_IsCalcingChanged(null);
        }

        /// <summary>
        /// Index 1 in the mode box is MinMax and any other index is Minimums. Next locks the box
        /// after the first press.
        /// </summary>
        private void CbMode_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            mode = cbMode.SelectedIndex == 1 ? Modes.MinMax : Modes.Minimums;
        }

        /// <summary>
        /// Applies the theme brushes from colors to the window, panel, buttons, mode box and pause
        /// overlay.
        /// </summary>
        void loadColors() {
            this.Background = colors.Windows_Background;
            this.Foreground = colors.Windows_Foreground;

            sv.Background = colors.Canvas_Background;
            sp.Background = colors.Canvas_Background;

            btnReconnect.Background = colors.Block_Background;
            btnReconnect.Foreground = colors.Block_Foreground;
            btnReconnect.BorderBrush = colors.Block_Border;
            btnBack.Background = colors.Block_Background;
            btnBack.Foreground = colors.Block_Foreground;
            btnBack.BorderBrush = colors.Block_Border;
            btnNext.Background = colors.Block_Background;
            btnNext.Foreground = colors.Block_Foreground;
            btnNext.BorderBrush = colors.Block_Border;
            tblHelp.Foreground = colors.Canvas_Foreground;

            cbMode.Background = colors.Block_Background;
            cbMode.Foreground = colors.Block_Foreground;
            cbMode.BorderBrush = colors.Block_Border;
            brd4.BorderBrush = colors.Block_Border;

            b1rdLocker1.Background = colors.Windows_Background;
            b1rdLocker2.BorderBrush = colors.Windows_Foreground;
            t1bl1.Foreground = colors.Windows_Foreground;
        }

        /// <summary>
        /// On close, unsubscribes the pause handler. If WriteCalibr never restored the types, it
        /// writes the saved channel types back with IsConfirmWrite false, using the same per-slot
        /// counts. Rows are disposed in every case.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            device.IsForcedPauseChanged -= Device_IsForcedPauseChanged;
            if (!IsRestoredCFG) {
                device.IsConfirmWrite = false;
                int count = 0;
                switch (device.slot_l) {
                    case S300.SLOTTYPE.RTD: count = 6; break;
                    case S300.SLOTTYPE.TC: count = 8; break;
                    case S300.SLOTTYPE.AI: count = 8; break;
                    case S300.SLOTTYPE.AIh4: count = 4; break;
                    case S300.SLOTTYPE.AIh: count = 0; break;
                    case S300.SLOTTYPE.AO: count = 0; break;
                    case S300.SLOTTYPE.AOh: count = 0; break;
                }

                if (count > 0 && !iserror_sl) {
                    for (uint i = 0; i < count; i++)
                        (device.Pages[pageindex_sl].Registers[type_f_sl + i] as IRegisterVision).Value = oldtypes_sl[(int)i];
                    device.Pages[pageindex_sl].Write();
                }
                // count is reset before the right slot, so a slot type outside the switch stays at
                // 0 and skips the restore.
                count = 0;
                switch (device.slot_r) {
                    case S300.SLOTTYPE.RTD: count = 6; break;
                    case S300.SLOTTYPE.TC: count = 8; break;
                    case S300.SLOTTYPE.AI: count = 8; break;
                    case S300.SLOTTYPE.AIh4: count = 4; break;
                    case S300.SLOTTYPE.AIh: count = 0; break;
                    case S300.SLOTTYPE.AO: count = 0; break;
                    case S300.SLOTTYPE.AOh: count = 0; break;
                }

                if (count > 0 && !iserror_sr) {
                    for (uint i = 0; i < count; i++)
                        (device.Pages[pageindex_sr].Registers[type_f_sr + i] as IRegisterVision).Value = oldtypes_sr[(int)i];
                    device.Pages[pageindex_sr].Write();
                }

                IsRestoredCFG = true;
                device.IsConfirmWrite = true;
            }

            foreach (CalibrElement item in sl_Items)
                item.Dispose();
            foreach (CalibrElement item in sr_Items)
                item.Dispose();
        }
        private void btnBack_Click(object sender, RoutedEventArgs e) {
            Prev();
        }
        private void btnNext_Click(object sender, RoutedEventArgs e) {
            Next();
        }

        /// <summary>
        /// Greys a disabled button to 60% opacity and restores full opacity when it is enabled.
        /// </summary>
        private void btnBack_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            (sender as UIElement).Opacity = (sender as UIElement).IsEnabled ? 1.0 : 0.6;
        }
        /// <summary>
        /// Asks the device to start again after a stop.
        /// </summary>
        private void btnReconnect_Click(object sender, RoutedEventArgs e) {
            device.Start(true, true);
        }
    }
}
