/*
 * Shows a left and a right row of slot-type buttons, plus a middle row that is visible only while
 * both slots are tied, and turns the two picks into one module type when Next is clicked. The SL
 * and SR setters own the selected look: each unpaints the old value's button, stores the new value
 * and highlights the new button, and SL then reruns FillRightEnablers. That method limits the
 * right row to NONE and the left slot's type unless the slots are tied or the left is NONE, and
 * clears SR when it falls outside that set. Mouse handlers add hover feedback, which is mirrored
 * across all three rows in tied mode.
 */
using BelriZa.Core.Model.Devices;
using BelriZa.Core.Model.Devices.S300;
using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.S300
{
    using S300 = BelriZa.Core.Model.Devices.S300.S300;

    /// <summary>
    /// Interaction logic for S300Chooser.xaml
    /// </summary>
    public partial class S300Chooser : UserControl, IChooser
    {
        /// <summary>
        /// Backing field for the left slot's type. It starts as DI, but the constructor assigns SL
        /// = NONE. Because the setter first unpaints whatever sl holds, the left DI button is the
        /// one reset on that first call.
        /// </summary>
        private S300.SLOTTYPE sl = S300.SLOTTYPE.DI;
        /// <summary>
        /// Backing field for the right slot's type, starting as DI like sl. The SR setter unpaints
        /// the button for this stored value before replacing it, so the field must always name the
        /// right button currently drawn as selected. It should only be changed through SR.
        /// </summary>
        private S300.SLOTTYPE sr = S300.SLOTTYPE.DI;
        /// <summary>
        /// True while the two slots are tied to the same type. Change it only through
        /// IsEqualsSlots, because that setter also shows or hides the middle row, aligns SR and
        /// reruns FillRightEnablers.
        /// </summary>
        private bool isEqualsSlots = false;
        /// <summary>
        /// Raised only by btnNext_Click, with the module type parsed from SL and SR. Picking
        /// buttons never raises it, so subscribers see a result only when the user confirms.
        /// </summary>
        public event SenderDelegate OnChoosed;
        /// <summary>
        /// Tied-mode flag. The getter returns the field. The setter keeps the middle row's
        /// visibility, the right slot's value and the right row's enabled state consistent with the
        /// new mode.
        /// </summary>
        public bool IsEqualsSlots { get {
                return this.isEqualsSlots;
            }
            set {
                // The field is stored first because FillRightEnablers, called at the end, reads
                // IsEqualsSlots to choose between enabling every right button and enabling only
                // the restricted set.
                this.isEqualsSlots = value;
                // Each of the eleven middle-row borders, one per slot type, is visible only in
                // tied mode. Collapsed, unlike Hidden, gives the border no layout space. A middle
                // border left out of this list would stay in its previous state when the mode
                // changes.
                brd_sm_none.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_DI.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_DO.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_RO.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_AI.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_AO.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_RTD.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_TC.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_AI8HP.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_AI4H.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                brd_sm_AO4H.Visibility = this.isEqualsSlots ? Visibility.Visible : Visibility.Collapsed;
                // On entering tied mode the right slot is forced to match the left, e.g. SL = AI
                // and SR = NONE become AI and AI. The right side is the one overwritten, so the
                // left choice survives the switch. When leaving tied mode neither slot changes,
                // and that pair stays valid because the right then holds the left's type, whose
                // button remains enabled.
                if (isEqualsSlots) if (!SR.Equals(SL)) SR = SL;
                // Runs after the visibility changes and the SR alignment. With tied mode on it
                // enables every right button. With it off it keeps only NONE and the left type
                // enabled, and since SR normally equals SL at that moment no reset to NONE
                // follows.
                FillRightEnablers();
            }
        }
        /// <summary>
        /// Left slot type. Setting it repaints the left button and its middle-row twin, then
        /// recomputes which right buttons are allowed, so it can also change SR.
        /// </summary>
        public S300.SLOTTYPE SL { get {
                return sl;
            } set {
                // First pass: the button of the value being replaced goes back to its unselected
                // look (canvas background, plain border, normal text) and down to z-index -3.
                // Assigning the same value again is harmless, because the button is reset here and
                // highlighted again in the second pass.
                switch (sl) {
                    // The middle-row border gets Block_Background for both fill and outline in
                    // this pass and again in the select pass, so only the left button visibly
                    // changes. The middle one is just returned to its resting colours after any
                    // hover.
                    case S300.SLOTTYPE.NONE: brd_sl_none.Background = colors.Canvas_Background; brd_sm_none.Background = colors.Block_Background; brd_sl_none.BorderBrush = colors.Block_Border; brd_sm_none.BorderBrush = colors.Block_Background; tbl_sl_none.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_none, -3); break;
                    case S300.SLOTTYPE.DI: brd_sl_DI.Background = colors.Canvas_Background; brd_sm_DI.Background = colors.Block_Background; brd_sl_DI.BorderBrush = colors.Block_Border; brd_sm_DI.BorderBrush = colors.Block_Background; tbl_sl_DI.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_DI, -3); break;
                    case S300.SLOTTYPE.DO: brd_sl_DO.Background = colors.Canvas_Background; brd_sm_DO.Background = colors.Block_Background; brd_sl_DO.BorderBrush = colors.Block_Border; brd_sm_DO.BorderBrush = colors.Block_Background; tbl_sl_DO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_DO, -3); break;
                    case S300.SLOTTYPE.RO: brd_sl_RO.Background = colors.Canvas_Background; brd_sm_RO.Background = colors.Block_Background; brd_sl_RO.BorderBrush = colors.Block_Border; brd_sm_RO.BorderBrush = colors.Block_Background; tbl_sl_RO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_RO, -3); break;
                    case S300.SLOTTYPE.AI: brd_sl_AI.Background = colors.Canvas_Background; brd_sm_AI.Background = colors.Block_Background; brd_sl_AI.BorderBrush = colors.Block_Border; brd_sm_AI.BorderBrush = colors.Block_Background; tbl_sl_AI.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_AI, -3); break;
                    case S300.SLOTTYPE.AO: brd_sl_AO.Background = colors.Canvas_Background; brd_sm_AO.Background = colors.Block_Background; brd_sl_AO.BorderBrush = colors.Block_Border; brd_sm_AO.BorderBrush = colors.Block_Background; tbl_sl_AO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_AO, -3); break;
                    case S300.SLOTTYPE.RTD: brd_sl_RTD.Background = colors.Canvas_Background; brd_sm_RTD.Background = colors.Block_Background; brd_sl_RTD.BorderBrush = colors.Block_Border; brd_sm_RTD.BorderBrush = colors.Block_Background; tbl_sl_RTD.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_RTD, -3); break;
                    case S300.SLOTTYPE.TC: brd_sl_TC.Background = colors.Canvas_Background; brd_sm_TC.Background = colors.Block_Background; brd_sl_TC.BorderBrush = colors.Block_Border; brd_sm_TC.BorderBrush = colors.Block_Background; tbl_sl_TC.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_TC, -3); break;
                    // The AIh enum value is drawn by the controls named AI8HP, AIh4 by those named
                    // AI4H, and AOh by those named AO4H. Every switch and handler in the class
                    // uses this same pairing, so a new slot type needs its own case in each of
                    // them.
                    case S300.SLOTTYPE.AIh: brd_sl_AI8HP.Background = colors.Canvas_Background; brd_sm_AI8HP.Background = colors.Block_Background; brd_sl_AI8HP.BorderBrush = colors.Block_Border; brd_sm_AI8HP.BorderBrush = colors.Block_Background; tbl_sl_AI8HP.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_AI8HP, -3); break;
                    case S300.SLOTTYPE.AIh4: brd_sl_AI4H.Background = colors.Canvas_Background; brd_sm_AI4H.Background = colors.Block_Background; brd_sl_AI4H.BorderBrush = colors.Block_Border; brd_sm_AI4H.BorderBrush = colors.Block_Background; tbl_sl_AI4H.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_AI4H, -3); break;
                    case S300.SLOTTYPE.AOh: brd_sl_AO4H.Background = colors.Canvas_Background; brd_sm_AO4H.Background = colors.Block_Background; brd_sl_AO4H.BorderBrush = colors.Block_Border; brd_sm_AO4H.BorderBrush = colors.Block_Background; tbl_sl_AO4H.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sl_AO4H, -3); break;
                }
                // Stored between the two passes: the first switch must see the old value and the
                // second the new one.
                sl = value;
                // Second pass: the new value's button gets a Block_Foreground_moded border and
                // text and is raised to z-index 1. Among siblings in the same panel, a higher
                // z-index is drawn on top, so the selected button is drawn above the unselected
                // ones at -3.
                switch (sl) {
                    // NONE gets the same highlight as any other type, so an empty left slot is
                    // shown as selected like a real choice.
                    case S300.SLOTTYPE.NONE: brd_sl_none.Background = colors.Block_Background; brd_sm_none.Background = colors.Block_Background; brd_sl_none.BorderBrush = colors.Block_Foreground_moded; brd_sm_none.BorderBrush = colors.Block_Background; tbl_sl_none.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_none, 1); break;
                    case S300.SLOTTYPE.DI: brd_sl_DI.Background = colors.Block_Background; brd_sm_DI.Background = colors.Block_Background; brd_sl_DI.BorderBrush = colors.Block_Foreground_moded; brd_sm_DI.BorderBrush = colors.Block_Background; tbl_sl_DI.Foreground = colors.Block_Foreground_moded;  Panel.SetZIndex(brd_sl_DI, 1);break;
                    case S300.SLOTTYPE.DO: brd_sl_DO.Background = colors.Block_Background; brd_sm_DO.Background = colors.Block_Background; brd_sl_DO.BorderBrush = colors.Block_Foreground_moded; brd_sm_DO.BorderBrush = colors.Block_Background; tbl_sl_DO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_DO, 1); break;
                    case S300.SLOTTYPE.RO: brd_sl_RO.Background = colors.Block_Background; brd_sm_RO.Background = colors.Block_Background; brd_sl_RO.BorderBrush = colors.Block_Foreground_moded; brd_sm_RO.BorderBrush = colors.Block_Background; tbl_sl_RO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_RO, 1); break;
                    case S300.SLOTTYPE.AI: brd_sl_AI.Background = colors.Block_Background; brd_sm_AI.Background = colors.Block_Background; brd_sl_AI.BorderBrush = colors.Block_Foreground_moded; brd_sm_AI.BorderBrush = colors.Block_Background; tbl_sl_AI.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_AI, 1); break;
                    case S300.SLOTTYPE.AO: brd_sl_AO.Background = colors.Block_Background; brd_sm_AO.Background = colors.Block_Background; brd_sl_AO.BorderBrush = colors.Block_Foreground_moded; brd_sm_AO.BorderBrush = colors.Block_Background; tbl_sl_AO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_AO, 1); break;
                    case S300.SLOTTYPE.RTD: brd_sl_RTD.Background = colors.Block_Background; brd_sm_RTD.Background = colors.Block_Background; brd_sl_RTD.BorderBrush = colors.Block_Foreground_moded; brd_sm_RTD.BorderBrush = colors.Block_Background; tbl_sl_RTD.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_RTD, 1); break;
                    case S300.SLOTTYPE.TC: brd_sl_TC.Background = colors.Block_Background; brd_sm_TC.Background = colors.Block_Background; brd_sl_TC.BorderBrush = colors.Block_Foreground_moded; brd_sm_TC.BorderBrush = colors.Block_Background; tbl_sl_TC.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_TC,1); break;
                    case S300.SLOTTYPE.AIh: brd_sl_AI8HP.Background = colors.Block_Background; brd_sm_AI8HP.Background = colors.Block_Background; brd_sl_AI8HP.BorderBrush = colors.Block_Foreground_moded; brd_sm_AI8HP.BorderBrush = colors.Block_Background; tbl_sl_AI8HP.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_AI8HP, 1); break;
                    case S300.SLOTTYPE.AIh4: brd_sl_AI4H.Background = colors.Block_Background; brd_sm_AI4H.Background = colors.Block_Background; brd_sl_AI4H.BorderBrush = colors.Block_Foreground_moded; brd_sm_AI4H.BorderBrush = colors.Block_Background; tbl_sl_AI4H.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_AI4H, 1); break;
                    case S300.SLOTTYPE.AOh: brd_sl_AO4H.Background = colors.Block_Background; brd_sm_AO4H.Background = colors.Block_Background; brd_sl_AO4H.BorderBrush = colors.Block_Foreground_moded; brd_sm_AO4H.BorderBrush = colors.Block_Background; tbl_sl_AO4H.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sl_AO4H, 1); break;
                }
                // Rerun after every SL change because the allowed right types depend on the left
                // type. For example, going from NONE to RO in untied mode disables every right
                // button except NONE and RO.
                FillRightEnablers();
            }
        }
        /// <summary>
        /// Sets IsEnabled and Opacity on each right-row button from IsEqualsSlots and sl. In untied
        /// mode it also drops SR to NONE when SR's button ends up disabled. Disabled buttons are
        /// dimmed to 0.4 so the restriction can be seen, and enabled ones are set back to full
        /// opacity.
        /// </summary>
        private void FillRightEnablers() {
            // Tied mode: every right type is a legal pick, because a right click also sets the
            // left slot through the click handlers.
            if (IsEqualsSlots) {
                brd_sr_none.IsEnabled = true;
                // Re-enabling every button also undoes the disabling from an earlier untied pass,
                // and the opacity lines below undo the matching 0.4 dimming.
                brd_sr_DI.IsEnabled = true;
                brd_sr_DO.IsEnabled = true;
                brd_sr_RO.IsEnabled = true;
                brd_sr_AI.IsEnabled = true;
                brd_sr_AO.IsEnabled = true;
                brd_sr_RTD.IsEnabled = true;
                brd_sr_TC.IsEnabled = true;
                brd_sr_AI8HP.IsEnabled = true;
                brd_sr_AI4H.IsEnabled = true;
                brd_sr_AO4H.IsEnabled = true;
                brd_sr_none.Opacity = 1;
                brd_sr_DI.Opacity = 1;
                brd_sr_DO.Opacity = 1;
                brd_sr_RO.Opacity = 1;
                brd_sr_AI.Opacity = 1;
                brd_sr_AO.Opacity = 1;
                brd_sr_RTD.Opacity = 1;
                brd_sr_TC.Opacity = 1;
                brd_sr_AI8HP.Opacity = 1;
                brd_sr_AI4H.Opacity = 1;
                brd_sr_AO4H.Opacity = 1;
            }else {
                // Untied mode starts by disabling the whole right row, then the switch below
                // re-enables only what the left type allows. Doing it in this order means each
                // case only has to list the buttons it permits.
                brd_sr_none.IsEnabled = false;
                brd_sr_DI.IsEnabled = false;
                brd_sr_DO.IsEnabled = false;
                brd_sr_RO.IsEnabled = false;
                brd_sr_AI.IsEnabled = false;
                brd_sr_AO.IsEnabled = false;
                brd_sr_RTD.IsEnabled = false;
                brd_sr_TC.IsEnabled = false;
                brd_sr_AI8HP.IsEnabled = false;
                brd_sr_AI4H.IsEnabled = false;
                brd_sr_AO4H.IsEnabled = false;
                // 0.4 is the dimmed opacity. Any button that the switch below re-enables is set
                // back to 1 in the same case.
                brd_sr_none.Opacity = 0.4;
                brd_sr_DI.Opacity = 0.4;
                brd_sr_DO.Opacity = 0.4;
                brd_sr_RO.Opacity = 0.4;
                brd_sr_AI.Opacity = 0.4;
                brd_sr_AO.Opacity = 0.4;
                brd_sr_RTD.Opacity = 0.4;
                brd_sr_TC.Opacity = 0.4;
                brd_sr_AI8HP.Opacity = 0.4;
                brd_sr_AI4H.Opacity = 0.4;
                brd_sr_AO4H.Opacity = 0.4;
                // A left type of NONE places no limit, so all eleven right buttons come back. Any
                // other left type allows only NONE and that same type. For example, sl = TC
                // re-enables brd_sr_none and brd_sr_TC and leaves the other nine disabled at 0.4.
                switch (sl) {
                    // With the left slot at NONE the result is the same as tied mode: everything
                    // is enabled at full opacity.
                    case S300.SLOTTYPE.NONE:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_DI.IsEnabled = true;
                        brd_sr_DO.IsEnabled = true;
                        brd_sr_RO.IsEnabled = true;
                        brd_sr_AI.IsEnabled = true;
                        brd_sr_AO.IsEnabled = true;
                        brd_sr_RTD.IsEnabled = true;
                        brd_sr_TC.IsEnabled = true;
                        brd_sr_AI8HP.IsEnabled = true;
                        brd_sr_AI4H.IsEnabled = true;
                        brd_sr_AO4H.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_DI.Opacity = 1;
                        brd_sr_DO.Opacity = 1;
                        brd_sr_RO.Opacity = 1;
                        brd_sr_AI.Opacity = 1;
                        brd_sr_AO.Opacity = 1;
                        brd_sr_RTD.Opacity = 1;
                        brd_sr_TC.Opacity = 1;
                        brd_sr_AI8HP.Opacity = 1;
                        brd_sr_AI4H.Opacity = 1;
                        brd_sr_AO4H.Opacity = 1;
                        break;
                    // Left DI permits right NONE or DI only. If SR currently holds, say, RO, its
                    // button stays disabled and the check after this switch resets SR to NONE.
                    case S300.SLOTTYPE.DI:
                        // NONE is re-enabled in every case. That is why the SR check after this
                        // switch has no NONE case: a right slot of NONE is always allowed.
                        brd_sr_none.IsEnabled = true;
                        brd_sr_DI.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_DI.Opacity = 1;
                        break;
                    case S300.SLOTTYPE.DO:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_DO.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_DO.Opacity = 1;
                        break;
                    // Left RO permits right NONE or RO. Example: SR = AO; AO stays disabled, so SR
                    // becomes NONE.
                    case S300.SLOTTYPE.RO:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_RO.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_RO.Opacity = 1;
                        break;
                    case S300.SLOTTYPE.AI:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_AI.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_AI.Opacity = 1;
                        break;
                    case S300.SLOTTYPE.AO:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_AO.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_AO.Opacity = 1;
                        break;
                    case S300.SLOTTYPE.RTD:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_RTD.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_RTD.Opacity = 1;
                        break;
                    case S300.SLOTTYPE.TC:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_TC.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_TC.Opacity = 1;
                        break;
                    // AIh enables the button named AI8HP, following the same enum-to-control
                    // pairing as the setters.
                    case S300.SLOTTYPE.AIh:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_AI8HP.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_AI8HP.Opacity = 1;
                        break;
                    // AIh4 enables the button named AI4H.
                    case S300.SLOTTYPE.AIh4:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_AI4H.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_AI4H.Opacity = 1;
                        break;
                    // AOh enables the button named AO4H. This is the last type with a case. If a
                    // new enum value had no case here, only the right NONE button would be
                    // re-enabled for it.
                    case S300.SLOTTYPE.AOh:
                        brd_sr_none.IsEnabled = true;
                        brd_sr_AO4H.IsEnabled = true;
                        brd_sr_none.Opacity = 1;
                        brd_sr_AO4H.Opacity = 1;
                        break;
                }
                // Clears an SR whose button is now disabled. Example: SR = DO, then SL becomes DI
                // in untied mode. brd_sr_DO was just disabled, so SR is set to NONE, and the SR
                // setter unpaints DO and highlights NONE. An SR equal to the left type, or to
                // NONE, is left alone.
                switch (sr) {
                    // The reset goes through the SR setter rather than the field, so the old right
                    // highlight is removed before NONE is painted.
                    case S300.SLOTTYPE.DI: if (!brd_sr_DI.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.DO: if (!brd_sr_DO.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.RO: if (!brd_sr_RO.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.AI: if (!brd_sr_AI.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.AO: if (!brd_sr_AO.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.RTD: if (!brd_sr_RTD.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.TC: if (!brd_sr_TC.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    // AIh is checked against brd_sr_AI8HP, matching the control that was enabled
                    // for it above.
                    case S300.SLOTTYPE.AIh: if (!brd_sr_AI8HP.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.AIh4: if (!brd_sr_AI4H.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                    case S300.SLOTTYPE.AOh: if (!brd_sr_AO4H.IsEnabled) SR = S300.SLOTTYPE.NONE; break;
                }
            }
        }
        /// <summary>
        /// Right slot type. Unlike SL, its setter only repaints the right button: it leaves the
        /// middle-row border alone and does not call FillRightEnablers. The allowed right set
        /// therefore depends only on the left slot.
        /// </summary>
        public S300.SLOTTYPE SR { get {
                return sr;
            }set {
                // Unpaints the button of the value being replaced, using the same colours and
                // z-index -3 as the left row.
                switch (sr) {
                    // Right buttons are reset on background, border, text and z-index only; this
                    // setter never touches a middle-row twin.
                    case S300.SLOTTYPE.NONE: brd_sr_none.Background = colors.Canvas_Background; brd_sr_none.BorderBrush = colors.Block_Border; tbl_sr_none.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_none, -3); break;
                    case S300.SLOTTYPE.DI: brd_sr_DI.Background = colors.Canvas_Background; brd_sr_DI.BorderBrush = colors.Block_Border; tbl_sr_DI.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_DI, -3); break;
                    case S300.SLOTTYPE.DO: brd_sr_DO.Background = colors.Canvas_Background; brd_sr_DO.BorderBrush = colors.Block_Border; tbl_sr_DO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_DO, -3); break;
                    case S300.SLOTTYPE.RO: brd_sr_RO.Background = colors.Canvas_Background; brd_sr_RO.BorderBrush = colors.Block_Border; tbl_sr_RO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_RO, -3); break;
                    case S300.SLOTTYPE.AI: brd_sr_AI.Background = colors.Canvas_Background; brd_sr_AI.BorderBrush = colors.Block_Border; tbl_sr_AI.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_AI, -3); break;
                    case S300.SLOTTYPE.AO: brd_sr_AO.Background = colors.Canvas_Background; brd_sr_AO.BorderBrush = colors.Block_Border; tbl_sr_AO.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_AO, -3); break;
                    case S300.SLOTTYPE.RTD: brd_sr_RTD.Background = colors.Canvas_Background; brd_sr_RTD.BorderBrush = colors.Block_Border; tbl_sr_RTD.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_RTD, -3); break;
                    case S300.SLOTTYPE.TC: brd_sr_TC.Background = colors.Canvas_Background; brd_sr_TC.BorderBrush = colors.Block_Border; tbl_sr_TC.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_TC, -3); break;
                    // As on the left, AIh is shown by the AI8HP-named border and text.
                    case S300.SLOTTYPE.AIh: brd_sr_AI8HP.Background = colors.Canvas_Background; brd_sr_AI8HP.BorderBrush = colors.Block_Border; tbl_sr_AI8HP.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_AI8HP, -3); break;
                    case S300.SLOTTYPE.AIh4: brd_sr_AI4H.Background = colors.Canvas_Background; brd_sr_AI4H.BorderBrush = colors.Block_Border; tbl_sr_AI4H.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_AI4H, -3); break;
                    case S300.SLOTTYPE.AOh: brd_sr_AO4H.Background = colors.Canvas_Background; brd_sr_AO4H.BorderBrush = colors.Block_Border; tbl_sr_AO4H.Foreground = colors.Block_Foreground; Panel.SetZIndex(brd_sr_AO4H, -3); break;
                }
                // Stored between the passes so the first switch resets the old button and the
                // second highlights the new one.
                sr = value;
                // Highlights the new right button and raises it to z-index 1. The setter accepts
                // any type. Keeping SR within the enabled set is done by FillRightEnablers, which
                // resets SR to NONE when needed.
                switch (sr) {
                    // Painting NONE here is also the visible result of a reset made by
                    // FillRightEnablers.
                    case S300.SLOTTYPE.NONE: brd_sr_none.Background = colors.Block_Background; brd_sr_none.BorderBrush = colors.Block_Foreground_moded; tbl_sr_none.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_none, 1); break;
                    case S300.SLOTTYPE.DI: brd_sr_DI.Background = colors.Block_Background; brd_sr_DI.BorderBrush = colors.Block_Foreground_moded; tbl_sr_DI.Foreground = colors.Block_Foreground_moded;Panel.SetZIndex(brd_sr_DI, 1); break;
                    case S300.SLOTTYPE.DO: brd_sr_DO.Background = colors.Block_Background; brd_sr_DO.BorderBrush = colors.Block_Foreground_moded; tbl_sr_DO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_DO, 1); break;
                    case S300.SLOTTYPE.RO: brd_sr_RO.Background = colors.Block_Background; brd_sr_RO.BorderBrush = colors.Block_Foreground_moded; tbl_sr_RO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_RO, 1); break;
                    case S300.SLOTTYPE.AI: brd_sr_AI.Background = colors.Block_Background; brd_sr_AI.BorderBrush = colors.Block_Foreground_moded; tbl_sr_AI.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_AI, 1); break;
                    case S300.SLOTTYPE.AO: brd_sr_AO.Background = colors.Block_Background; brd_sr_AO.BorderBrush = colors.Block_Foreground_moded; tbl_sr_AO.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_AO, 1); break;
                    case S300.SLOTTYPE.RTD: brd_sr_RTD.Background = colors.Block_Background; brd_sr_RTD.BorderBrush = colors.Block_Foreground_moded; tbl_sr_RTD.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_RTD, 1); break;
                    case S300.SLOTTYPE.TC: brd_sr_TC.Background = colors.Block_Background; brd_sr_TC.BorderBrush = colors.Block_Foreground_moded; tbl_sr_TC.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_TC, 1); break;
                    case S300.SLOTTYPE.AIh: brd_sr_AI8HP.Background = colors.Block_Background; brd_sr_AI8HP.BorderBrush = colors.Block_Foreground_moded; tbl_sr_AI8HP.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_AI8HP, 1); break;
                    case S300.SLOTTYPE.AIh4: brd_sr_AI4H.Background = colors.Block_Background; brd_sr_AI4H.BorderBrush = colors.Block_Foreground_moded; tbl_sr_AI4H.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_AI4H, 1); break;
                    case S300.SLOTTYPE.AOh: brd_sr_AO4H.Background = colors.Block_Background; brd_sr_AO4H.BorderBrush = colors.Block_Foreground_moded; tbl_sr_AO4H.Foreground = colors.Block_Foreground_moded; Panel.SetZIndex(brd_sr_AO4H, 1); break;
                }
            }
        }

        /// <summary>
        /// Builds the visual tree and paints the resting palette. It then subscribes hover, leave
        /// and press handlers on all 33 borders (eleven per row) and finally selects NONE on both
        /// sides.
        /// </summary>
        public S300Chooser()
        {
            // Must come first: it creates the named elements that loadColors and every
            // subscription below use.
            InitializeComponent();
            // Paints every button in its unselected colours, so the SL and SR assignments at the
            // end only have to highlight the chosen ones.
            this.loadColors();
            // Enter handlers give hover feedback. Left and right ones always highlight their own
            // button; middle ones do nothing unless the slots are tied.
            brd_sl_none.MouseEnter += Brd_sl_none_MouseEnter;
            brd_sl_DI.MouseEnter += Brd_sl_DI_MouseEnter;
            brd_sl_DO.MouseEnter += Brd_sl_DO_MouseEnter;
            brd_sl_RO.MouseEnter += Brd_sl_RO_MouseEnter;
            brd_sl_AI.MouseEnter += Brd_sl_AI_MouseEnter;
            brd_sl_AO.MouseEnter += Brd_sl_AO_MouseEnter;
            brd_sl_RTD.MouseEnter += Brd_sl_RTD_MouseEnter;
            brd_sl_TC.MouseEnter += Brd_sl_TC_MouseEnter;
            brd_sl_AI8HP.MouseEnter += Brd_sl_AI8HP_MouseEnter;
            brd_sl_AI4H.MouseEnter += Brd_sl_AI4H_MouseEnter;
            brd_sl_AO4H.MouseEnter += Brd_sl_AO4H_MouseEnter;
            brd_sr_none.MouseEnter += Brd_sr_none_MouseEnter;
            brd_sr_DI.MouseEnter += Brd_sr_DI_MouseEnter;
            brd_sr_DO.MouseEnter += Brd_sr_DO_MouseEnter;
            brd_sr_RO.MouseEnter += Brd_sr_RO_MouseEnter;
            brd_sr_AI.MouseEnter += Brd_sr_AI_MouseEnter;
            brd_sr_AO.MouseEnter += Brd_sr_AO_MouseEnter;
            brd_sr_RTD.MouseEnter += Brd_sr_RTD_MouseEnter;
            brd_sr_TC.MouseEnter += Brd_sr_TC_MouseEnter;
            brd_sr_AI8HP.MouseEnter += Brd_sr_AI8HP_MouseEnter;
            brd_sr_AI4H.MouseEnter += Brd_sr_AI4H_MouseEnter;
            brd_sr_AO4H.MouseEnter += Brd_sr_AO4H_MouseEnter;
            brd_sm_none.MouseEnter += Brd_sm_none_MouseEnter;
            brd_sm_DI.MouseEnter += Brd_sm_DI_MouseEnter;
            brd_sm_DO.MouseEnter += Brd_sm_DO_MouseEnter;
            brd_sm_RO.MouseEnter += Brd_sm_RO_MouseEnter;
            brd_sm_AI.MouseEnter += Brd_sm_AI_MouseEnter;
            brd_sm_AO.MouseEnter += Brd_sm_AO_MouseEnter;
            brd_sm_RTD.MouseEnter += Brd_sm_RTD_MouseEnter;
            brd_sm_TC.MouseEnter += Brd_sm_TC_MouseEnter;
            brd_sm_AI8HP.MouseEnter += Brd_sm_AI8HP_MouseEnter;
            brd_sm_AI4H.MouseEnter += Brd_sm_AI4H_MouseEnter;
            brd_sm_AO4H.MouseEnter += Brd_sm_AO4H_MouseEnter;

            // Leave handlers undo the hover by repainting from the current selection. They read SL
            // or SR at that moment instead of storing the colours from before the hover, so a
            // click made during the hover is reflected.
            brd_sl_none.MouseLeave += Brd_sl_none_MouseLeave;
            brd_sl_DI.MouseLeave += Brd_sl_DI_MouseLeave;
            brd_sl_DO.MouseLeave += Brd_sl_DO_MouseLeave;
            brd_sl_RO.MouseLeave += Brd_sl_RO_MouseLeave;
            brd_sl_AI.MouseLeave += Brd_sl_AI_MouseLeave;
            brd_sl_AO.MouseLeave += Brd_sl_AO_MouseLeave;
            brd_sl_RTD.MouseLeave += Brd_sl_RTD_MouseLeave;
            brd_sl_TC.MouseLeave += Brd_sl_TC_MouseLeave;
            brd_sl_AI8HP.MouseLeave += Brd_sl_AI8HP_MouseLeave;
            brd_sl_AI4H.MouseLeave += Brd_sl_AI4H_MouseLeave;
            brd_sl_AO4H.MouseLeave += Brd_sl_AO4H_MouseLeave;
            brd_sr_none.MouseLeave += Brd_sr_none_MouseLeave;
            brd_sr_DI.MouseLeave += Brd_sr_DI_MouseLeave;
            brd_sr_DO.MouseLeave += Brd_sr_DO_MouseLeave;
            brd_sr_RO.MouseLeave += Brd_sr_RO_MouseLeave;
            brd_sr_AI.MouseLeave += Brd_sr_AI_MouseLeave;
            brd_sr_AO.MouseLeave += Brd_sr_AO_MouseLeave;
            brd_sr_RTD.MouseLeave += Brd_sr_RTD_MouseLeave;
            brd_sr_TC.MouseLeave += Brd_sr_TC_MouseLeave;
            brd_sr_AI8HP.MouseLeave += Brd_sr_AI8HP_MouseLeave;
            brd_sr_AI4H.MouseLeave += Brd_sr_AI4H_MouseLeave;
            brd_sr_AO4H.MouseLeave += Brd_sr_AO4H_MouseLeave;
            brd_sm_none.MouseLeave += Brd_sm_none_MouseLeave;
            brd_sm_DI.MouseLeave += Brd_sm_DI_MouseLeave;
            brd_sm_DO.MouseLeave += Brd_sm_DO_MouseLeave;
            brd_sm_RO.MouseLeave += Brd_sm_RO_MouseLeave;
            brd_sm_AI.MouseLeave += Brd_sm_AI_MouseLeave;
            brd_sm_AO.MouseLeave += Brd_sm_AO_MouseLeave;
            brd_sm_RTD.MouseLeave += Brd_sm_RTD_MouseLeave;
            brd_sm_TC.MouseLeave += Brd_sm_TC_MouseLeave;
            brd_sm_AI8HP.MouseLeave += Brd_sm_AI8HP_MouseLeave;
            brd_sm_AI4H.MouseLeave += Brd_sm_AI4H_MouseLeave;
            brd_sm_AO4H.MouseLeave += Brd_sm_AO4H_MouseLeave;

            // Press handlers are the only place where user clicks change the selection. They go
            // through the SL and SR setters, so painting and the right-row rules are applied on
            // every click.
            brd_sl_none.MouseDown += Brd_sl_none_MouseDown;
            brd_sl_DI.MouseDown += Brd_sl_DI_MouseDown;
            brd_sl_DO.MouseDown += Brd_sl_DO_MouseDown;
            brd_sl_RO.MouseDown += Brd_sl_RO_MouseDown;
            brd_sl_AI.MouseDown += Brd_sl_AI_MouseDown;
            brd_sl_AO.MouseDown += Brd_sl_AO_MouseDown;
            brd_sl_RTD.MouseDown += Brd_sl_RTD_MouseDown;
            brd_sl_TC.MouseDown += Brd_sl_TC_MouseDown;
            brd_sl_AI8HP.MouseDown += Brd_sl_AI8HP_MouseDown;
            brd_sl_AI4H.MouseDown += Brd_sl_AI4H_MouseDown;
            brd_sl_AO4H.MouseDown += Brd_sl_AO4H_MouseDown;
            brd_sr_none.MouseDown += Brd_sr_none_MouseDown;
            brd_sr_DI.MouseDown += Brd_sr_DI_MouseDown;
            brd_sr_DO.MouseDown += Brd_sr_DO_MouseDown;
            brd_sr_RO.MouseDown += Brd_sr_RO_MouseDown;
            brd_sr_AI.MouseDown += Brd_sr_AI_MouseDown;
            brd_sr_AO.MouseDown += Brd_sr_AO_MouseDown;
            brd_sr_RTD.MouseDown += Brd_sr_RTD_MouseDown;
            brd_sr_TC.MouseDown += Brd_sr_TC_MouseDown;
            brd_sr_AI8HP.MouseDown += Brd_sr_AI8HP_MouseDown;
            brd_sr_AI4H.MouseDown += Brd_sr_AI4H_MouseDown;
            brd_sr_AO4H.MouseDown += Brd_sr_AO4H_MouseDown;
            brd_sm_none.MouseDown += Brd_sm_none_MouseDown;
            brd_sm_DI.MouseDown += Brd_sm_DI_MouseDown;
            brd_sm_DO.MouseDown += Brd_sm_DO_MouseDown;
            brd_sm_RO.MouseDown += Brd_sm_RO_MouseDown;
            brd_sm_AI.MouseDown += Brd_sm_AI_MouseDown;
            brd_sm_AO.MouseDown += Brd_sm_AO_MouseDown;
            brd_sm_RTD.MouseDown += Brd_sm_RTD_MouseDown;
            brd_sm_TC.MouseDown += Brd_sm_TC_MouseDown;
            brd_sm_AI8HP.MouseDown += Brd_sm_AI8HP_MouseDown;
            brd_sm_AI4H.MouseDown += Brd_sm_AI4H_MouseDown;
            brd_sm_AO4H.MouseDown += Brd_sm_AO4H_MouseDown;
            // sl still holds DI from its initializer, so this call unpaints the left DI button and
            // highlights NONE. Its FillRightEnablers call (untied, left NONE) then enables the
            // whole right row and finds nothing to reset.
            SL = S300.SLOTTYPE.NONE;
            // SR is assigned after SL, so the right row is already fully enabled. sr still holds
            // DI here, so the right DI button is unpainted and NONE is highlighted.
            SR = S300.SLOTTYPE.NONE;
        }
        //MouseDowns
        private void Brd_sr_AO4H_MouseDown(object sender, MouseEventArgs e) {
            // A right-row click picks the right slot's type, then in tied mode copies it to the
            // left. SR is set first and SL second. The SL setter's FillRightEnablers call sees
            // tied mode and keeps every right button enabled, so the new SR survives.
            SR = S300.SLOTTYPE.AOh;
            // In untied mode the left slot is not touched, so a right pick never alters SL. The
            // right row only offers NONE and the left type anyway, unless the left is NONE.
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.AOh;
        }
        private void Brd_sr_AI4H_MouseDown(object sender, MouseEventArgs e) {
            // The AI4H button stands for AIh4. In tied mode the left highlight follows through the
            // SL setter.
            SR = S300.SLOTTYPE.AIh4;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.AIh4;
        }
        private void Brd_sr_AI8HP_MouseDown(object sender, MouseEventArgs e) {
            // The AI8HP button stands for AIh. A disabled element does not receive mouse input in
            // WPF, so in untied mode this handler only runs when the left slot is NONE or AIh.
            SR = S300.SLOTTYPE.AIh;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.AIh;
        }
        private void Brd_sr_TC_MouseDown(object sender, MouseEventArgs e) {
            // Untied example: with SL = NONE every right button is enabled, so SL = NONE and SR =
            // TC can coexist after this click.
            SR = S300.SLOTTYPE.TC;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.TC;
        }
        private void Brd_sr_RTD_MouseDown(object sender, MouseEventArgs e) {
            // Untied example: with SL = RTD the right RTD button stays enabled, and this click
            // makes the pair RTD and RTD without entering tied mode.
            SR = S300.SLOTTYPE.RTD;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.RTD;
        }
        private void Brd_sr_AO_MouseDown(object sender, MouseEventArgs e) {
            // Tied example: SL = SR = DI and the right AO button is clicked. SR becomes AO, then
            // SL becomes AO, and the left DI button is unpainted by the SL setter.
            SR = S300.SLOTTYPE.AO;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.AO;
        }
        private void Brd_sr_AI_MouseDown(object sender, MouseEventArgs e) {
            // With SL = AO in untied mode the right AI button is disabled and dimmed, so this
            // handler does not run for it.
            SR = S300.SLOTTYPE.AI;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.AI;
        }
        private void Brd_sr_RO_MouseDown(object sender, MouseEventArgs e) {
            // Setting SL here in tied mode also repaints the middle RO border to its resting
            // colours, via the SL setter's two passes.
            SR = S300.SLOTTYPE.RO;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.RO;
        }
        private void Brd_sr_DO_MouseDown(object sender, MouseEventArgs e) {
            // The same order applies: right slot first, left only in tied mode.
            SR = S300.SLOTTYPE.DO;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.DO;
        }
        private void Brd_sr_DI_MouseDown(object sender, MouseEventArgs e) {
            // In tied mode, clicking the already selected DI button reassigns the same value to
            // both setters. Each resets and then re-highlights DI, so nothing visible changes.
            SR = S300.SLOTTYPE.DI;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.DI;
        }
        private void Brd_sr_none_MouseDown(object sender, MouseEventArgs e) {
            // Picking NONE on the right is always possible, because brd_sr_none is enabled in
            // every case of FillRightEnablers. In tied mode it also clears the left slot to NONE.
            SR = S300.SLOTTYPE.NONE;
            if (IsEqualsSlots)
                SL = S300.SLOTTYPE.NONE;
        }

        private void Brd_sl_AO4H_MouseDown(object sender, MouseEventArgs e) {
            // A left-row click sets the left type first, and the SL setter runs FillRightEnablers,
            // which in untied mode may drop SR to NONE. Example untied: SL = DI, SR = DI, then
            // left AO4H is clicked. SL becomes AOh, the right DI button is disabled, and SR
            // becomes NONE.
            SL = S300.SLOTTYPE.AOh;
            // In tied mode the right follows. Because tied FillRightEnablers never resets SR, the
            // SR value assigned here is final.
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.AOh;
        }
        private void Brd_sl_AI4H_MouseDown(object sender, MouseEventArgs e) {
            // Untied example: SR = AIh4 and SL switches from NONE to AIh4. The right AI4H button
            // stays enabled, so SR keeps its value.
            SL = S300.SLOTTYPE.AIh4;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.AIh4;
        }
        private void Brd_sl_AI8HP_MouseDown(object sender, MouseEventArgs e) {
            // Left AI8HP sets AIh. In untied mode a right slot of AIh4 does not match, so it is
            // reset to NONE even though both are analog-named types; only an exact enum match is
            // kept.
            SL = S300.SLOTTYPE.AIh;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.AIh;
        }
        private void Brd_sl_TC_MouseDown(object sender, MouseEventArgs e) {
            // After this click, untied, the right row offers exactly two buttons: NONE and TC.
            SL = S300.SLOTTYPE.TC;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.TC;
        }
        private void Brd_sl_RTD_MouseDown(object sender, MouseEventArgs e) {
            // Clicking left RTD when SL is already RTD still reruns FillRightEnablers, which
            // recomputes the same enabled set and leaves SR unchanged.
            SL = S300.SLOTTYPE.RTD;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.RTD;
        }
        private void Brd_sl_AO_MouseDown(object sender, MouseEventArgs e) {
            // Tied example: SL = SR = RO, left AO clicked. SL becomes AO, the tied
            // FillRightEnablers enables everything, then SR becomes AO.
            SL = S300.SLOTTYPE.AO;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.AO;
        }
        private void Brd_sl_AI_MouseDown(object sender, MouseEventArgs e) {
            // Untied with SR = NONE: nothing is reset, and the right row narrows to NONE and AI.
            SL = S300.SLOTTYPE.AI;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.AI;
        }
        private void Brd_sl_RO_MouseDown(object sender, MouseEventArgs e) {
            // The middle RO border is not highlighted by this click, because the SL setter gives
            // it Block_Background in both passes.
            SL = S300.SLOTTYPE.RO;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.RO;
        }
        private void Brd_sl_DO_MouseDown(object sender, MouseEventArgs e) {
            // If SR was DO before and tied mode is off, it is kept, because the right DO button
            // stays enabled.
            SL = S300.SLOTTYPE.DO;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.DO;
        }
        private void Brd_sl_DI_MouseDown(object sender, MouseEventArgs e) {
            // A left DI click in untied mode resets any right type other than NONE or DI.
            SL = S300.SLOTTYPE.DI;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.DI;
        }
        private void Brd_sl_none_MouseDown(object sender, MouseEventArgs e) {
            // Choosing NONE on the left frees the right row completely: FillRightEnablers
            // re-enables all eleven right buttons and leaves SR as it was.
            SL = S300.SLOTTYPE.NONE;
            if (IsEqualsSlots)
                SR = S300.SLOTTYPE.NONE;
        }

        private void Brd_sm_AO4H_MouseDown(object sender, MouseEventArgs e) {
            // Middle buttons are only visible in tied mode, and this guard makes them inert
            // otherwise. When active, they set both slots, left first.
            if (IsEqualsSlots) {
                // SL is set first, so its FillRightEnablers call (tied mode, all enabled) runs
                // before SR is set. SR then moves the right highlight to the same type.
                SL = S300.SLOTTYPE.AOh;
                SR = S300.SLOTTYPE.AOh;
            }
        }
        private void Brd_sm_AI4H_MouseDown(object sender, MouseEventArgs e) {
            // Same double assignment for AIh4. Both sides always end on the same type, which keeps
            // the tied-mode invariant that SL equals SR.
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.AIh4;
                SR = S300.SLOTTYPE.AIh4;
            }
        }
        private void Brd_sm_AI8HP_MouseDown(object sender, MouseEventArgs e) {
            // AIh on both sides; the AI8HP-named left and right buttons receive the highlight.
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.AIh;
                SR = S300.SLOTTYPE.AIh;
            }
        }
        private void Brd_sm_TC_MouseDown(object sender, MouseEventArgs e) {
            // With tied mode on, clicking middle TC from SL = SR = NONE unpaints both NONE buttons
            // and highlights both TC buttons.
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.TC;
                SR = S300.SLOTTYPE.TC;
            }
        }
        private void Brd_sm_RTD_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.RTD;
                SR = S300.SLOTTYPE.RTD;
            }
        }
        private void Brd_sm_AO_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.AO;
                SR = S300.SLOTTYPE.AO;
            }
        }
        private void Brd_sm_AI_MouseDown(object sender, MouseEventArgs e) {
            // The middle row offers no action of its own beyond setting both slots, so hover and
            // leave handlers supply all of its visual response.
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.AI;
                SR = S300.SLOTTYPE.AI;
            }
        }
        private void Brd_sm_RO_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.RO;
                SR = S300.SLOTTYPE.RO;
            }
        }
        private void Brd_sm_DO_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.DO;
                SR = S300.SLOTTYPE.DO;
            }
        }
        private void Brd_sm_DI_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                SL = S300.SLOTTYPE.DI;
                SR = S300.SLOTTYPE.DI;
            }
        }
        private void Brd_sm_none_MouseDown(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                // Clears both slots at once. The left and right NONE buttons are highlighted by
                // the two setters, while the middle one is repainted by the hover handlers only.
                SL = S300.SLOTTYPE.NONE;
                SR = S300.SLOTTYPE.NONE;
            }
        }
        //MouseLeaves
        private void Brd_sm_AO4H_MouseLeave(object sender, MouseEventArgs e) {
            // Middle-row leave: the pressed state comes from SR. In tied mode SR and SL hold the
            // same type, as the click handlers and the IsEqualsSlots setter keep them, so one
            // comparison serves both the left and right twins.
            bool isPressed = SR == S300.SLOTTYPE.AOh;
            // Outside tied mode the middle row is collapsed, so nothing is repainted.
            if (IsEqualsSlots) {
                // A selected button returns to its highlighted colours and an unselected one to
                // the canvas colours, matching what the SL and SR setters paint. Hover changes
                // neither text colour nor z-index, so those need no restore.
                brd_sr_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                // The middle border always returns to Block_Background fill and outline, whether
                // or not its type is selected.
                brd_sm_AO4H.Background = colors.Block_Background;
                brd_sm_AO4H.BorderBrush = colors.Block_Background;
                brd_sl_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                // Thickness is left, top, right, bottom. -3 on both sides restores the resting
                // width after the hover widened the middle border to -5, which is 2 units further
                // out on each side.
                brd_sm_AO4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_AI4H_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.AIh4;
            if (IsEqualsSlots) {
                brd_sr_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI4H.Background = colors.Block_Background;
                brd_sm_AI4H.BorderBrush = colors.Block_Background;
                brd_sl_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_AI8HP_MouseLeave(object sender, MouseEventArgs e) {
            // For AIh the comparison uses the enum value, while the repainted controls carry the
            // AI8HP names.
            bool isPressed = SR == S300.SLOTTYPE.AIh;
            if (IsEqualsSlots) {
                brd_sr_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI8HP.Background = colors.Block_Background;
                brd_sm_AI8HP.BorderBrush = colors.Block_Background;
                brd_sl_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI8HP.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_TC_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.TC;
            if (IsEqualsSlots) {
                brd_sr_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_TC.Background = colors.Block_Background;
                brd_sm_TC.BorderBrush = colors.Block_Background;
                brd_sl_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_TC.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_RTD_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.RTD;
            if (IsEqualsSlots) {
                brd_sr_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RTD.Background = colors.Block_Background;
                brd_sm_RTD.BorderBrush = colors.Block_Background;
                brd_sl_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RTD.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_AO_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.AO;
            if (IsEqualsSlots) {
                brd_sr_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO.Background = colors.Block_Background;
                brd_sm_AO.BorderBrush = colors.Block_Background;
                brd_sl_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_AI_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.AI;
            if (IsEqualsSlots) {
                brd_sr_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI.Background = colors.Block_Background;
                brd_sm_AI.BorderBrush = colors.Block_Background;
                brd_sl_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_RO_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.RO;
            if (IsEqualsSlots) {
                brd_sr_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RO.Background = colors.Block_Background;
                brd_sm_RO.BorderBrush = colors.Block_Background;
                brd_sl_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_DO_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.DO;
            if (IsEqualsSlots) {
                brd_sr_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DO.Background = colors.Block_Background;
                brd_sm_DO.BorderBrush = colors.Block_Background;
                brd_sl_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_DI_MouseLeave(object sender, MouseEventArgs e) {
            bool isPressed = SR == S300.SLOTTYPE.DI;
            if (IsEqualsSlots) {
                brd_sr_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DI.Background = colors.Block_Background;
                brd_sm_DI.BorderBrush = colors.Block_Background;
                brd_sl_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sm_none_MouseLeave(object sender, MouseEventArgs e) {
            // For the NONE column, isPressed is true when SR is NONE, which is the state right
            // after construction.
            bool isPressed = SR == S300.SLOTTYPE.NONE;
            if (IsEqualsSlots) {
                brd_sr_none.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_none.Background = colors.Block_Background;
                brd_sm_none.BorderBrush = colors.Block_Background;
                brd_sl_none.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_none.Margin = new Thickness(-3, 1, -3, 1);
            }
        }

        private void Brd_sr_AO4H_MouseLeave(object sender, MouseEventArgs e) {
            // Right-row leave: its own button is restored from SR even outside tied mode, because
            // left and right buttons react to hover in both modes.
            var isPressed = SR == S300.SLOTTYPE.AOh;
            brd_sr_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            // Only in tied mode are the middle and left twins restored too, mirroring what the
            // enter handler painted on them.
            if (IsEqualsSlots) {
                brd_sm_AO4H.Background = colors.Block_Background;
                brd_sm_AO4H.BorderBrush = colors.Block_Background;
                // The left twin is restored from SR rather than SL, which gives the same answer
                // while the slots are tied.
                brd_sl_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_AI4H_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.AIh4;
            brd_sr_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI4H.Background = colors.Block_Background;
                brd_sm_AI4H.BorderBrush = colors.Block_Background;
                brd_sl_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_AI8HP_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.AIh;
            brd_sr_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI8HP.Background = colors.Block_Background;
                brd_sm_AI8HP.BorderBrush = colors.Block_Background;
                brd_sl_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI8HP.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_TC_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.TC;
            brd_sr_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_TC.Background = colors.Block_Background;
                brd_sm_TC.BorderBrush = colors.Block_Background;
                brd_sl_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_TC.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_RTD_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.RTD;
            brd_sr_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_RTD.Background = colors.Block_Background;
                brd_sm_RTD.BorderBrush = colors.Block_Background;
                brd_sl_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RTD.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_AO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.AO;
            brd_sr_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AO.Background = colors.Block_Background;
                brd_sm_AO.BorderBrush = colors.Block_Background;
                brd_sl_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_AI_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.AI;
            brd_sr_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI.Background = colors.Block_Background;
                brd_sm_AI.BorderBrush = colors.Block_Background;
                brd_sl_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_RO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.RO;
            brd_sr_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_RO.Background = colors.Block_Background;
                brd_sm_RO.BorderBrush = colors.Block_Background;
                brd_sl_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_DO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.DO;
            brd_sr_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_DO.Background = colors.Block_Background;
                brd_sm_DO.BorderBrush = colors.Block_Background;
                brd_sl_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_DI_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SR == S300.SLOTTYPE.DI;
            brd_sr_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_DI.Background = colors.Block_Background;
                brd_sm_DI.BorderBrush = colors.Block_Background;
                brd_sl_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sl_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sr_none_MouseLeave(object sender, MouseEventArgs e) {
            // If SR was reset to NONE by FillRightEnablers during the hover, leaving now repaints
            // NONE as selected.
            var isPressed = SR == S300.SLOTTYPE.NONE;
            brd_sr_none.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sr_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_none.Background = colors.Block_Background;
                brd_sm_none.BorderBrush = colors.Block_Background;
                brd_sl_none.Background =isPressed ?  colors.Block_Background : colors.Canvas_Background;
                brd_sl_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_none.Margin = new Thickness(-3, 1, -3, 1);
            }
        }

        private void Brd_sl_AO4H_MouseLeave(object sender, MouseEventArgs e) {
            // Left-row leave mirrors the right-row one: it reads SL, restores its own button, and
            // in tied mode also restores the middle and right twins of the same type.
            var isPressed = SL == S300.SLOTTYPE.AOh;
            brd_sl_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AO4H.Background = colors.Block_Background;
                brd_sm_AO4H.BorderBrush = colors.Block_Background;
                brd_sr_AO4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AO4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_AI4H_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.AIh4;
            brd_sl_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI4H.Background = colors.Block_Background;
                brd_sm_AI4H.BorderBrush = colors.Block_Background;
                brd_sr_AI4H.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI4H.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI4H.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_AI8HP_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.AIh;
            brd_sl_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI8HP.Background = colors.Block_Background;
                brd_sm_AI8HP.BorderBrush = colors.Block_Background;
                brd_sr_AI8HP.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI8HP.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI8HP.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_TC_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.TC;
            brd_sl_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_TC.Background = colors.Block_Background;
                brd_sm_TC.BorderBrush = colors.Block_Background;
                brd_sr_TC.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_TC.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_TC.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_RTD_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.RTD;
            brd_sl_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_RTD.Background = colors.Block_Background;
                brd_sm_RTD.BorderBrush = colors.Block_Background;
                brd_sr_RTD.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_RTD.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RTD.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_AO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.AO;
            brd_sl_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AO.Background = colors.Block_Background;
                brd_sm_AO.BorderBrush = colors.Block_Background;
                brd_sr_AO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_AI_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.AI;
            brd_sl_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_AI.Background = colors.Block_Background;
                brd_sm_AI.BorderBrush = colors.Block_Background;
                brd_sr_AI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_AI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_AI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_RO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.RO;
            brd_sl_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_RO.Background = colors.Block_Background;
                brd_sm_RO.BorderBrush = colors.Block_Background;
                brd_sr_RO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_RO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_RO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_DO_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.DO;
            brd_sl_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_DO.Background = colors.Block_Background;
                brd_sm_DO.BorderBrush = colors.Block_Background;
                brd_sr_DO.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_DO.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DO.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_DI_MouseLeave(object sender, MouseEventArgs e) {
            var isPressed = SL == S300.SLOTTYPE.DI;
            brd_sl_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_DI.Background = colors.Block_Background;
                brd_sm_DI.BorderBrush = colors.Block_Background;
                brd_sr_DI.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_DI.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_DI.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        private void Brd_sl_none_MouseLeave(object sender, MouseEventArgs e) {
            // If the left slot is NONE, the left NONE button goes back to its highlighted look;
            // otherwise it goes back to the canvas look.
            var isPressed = SL == S300.SLOTTYPE.NONE;
            brd_sl_none.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
            brd_sl_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
            if (IsEqualsSlots) {
                brd_sm_none.Background = colors.Block_Background;
                brd_sm_none.BorderBrush = colors.Block_Background;
                brd_sr_none.Background = isPressed ? colors.Block_Background : colors.Canvas_Background;
                brd_sr_none.BorderBrush = isPressed ? colors.Block_Foreground_moded : colors.Block_Border;
                brd_sm_none.Margin = new Thickness(-3, 1, -3, 1);
            }
        }
        //MouseEnters
        private void Brd_sm_AO4H_MouseEnter(object sender, MouseEventArgs e) {
            // Middle-row enter: in tied mode it lights all three borders of the column with the
            // hover colours and widens the middle one, so one hover shows that a click sets both
            // slots.
            if (IsEqualsSlots) {
                brd_sr_AO4H.Background = colors.Block_Background_moded;
                brd_sr_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO4H.Background = colors.Block_Background_moded;
                brd_sl_AO4H.Background = colors.Block_Background_moded;
                brd_sm_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sl_AO4H.BorderBrush = colors.Windows_Foreground;
                // Margin -5 on left and right moves the middle border 2 units further out on each
                // side than its resting -3, making it 4 units wider in total.
                brd_sm_AO4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_AI4H_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_AI4H.Background = colors.Block_Background_moded;
                brd_sr_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI4H.Background = colors.Block_Background_moded;
                brd_sl_AI4H.Background = colors.Block_Background_moded;
                brd_sm_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_AI8HP_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_AI8HP.Background = colors.Block_Background_moded;
                brd_sr_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI8HP.Background = colors.Block_Background_moded;
                brd_sl_AI8HP.Background = colors.Block_Background_moded;
                brd_sm_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI8HP.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_TC_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_TC.Background = colors.Block_Background_moded;
                brd_sr_TC.BorderBrush = colors.Windows_Foreground;
                brd_sm_TC.Background = colors.Block_Background_moded;
                brd_sl_TC.Background = colors.Block_Background_moded;
                brd_sm_TC.BorderBrush = colors.Windows_Foreground;
                brd_sl_TC.BorderBrush = colors.Windows_Foreground;
                brd_sm_TC.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_RTD_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_RTD.Background = colors.Block_Background_moded;
                brd_sr_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sm_RTD.Background = colors.Block_Background_moded;
                brd_sl_RTD.Background = colors.Block_Background_moded;
                brd_sm_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sl_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sm_RTD.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_AO_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_AO.Background = colors.Block_Background_moded;
                brd_sr_AO.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO.Background = colors.Block_Background_moded;
                brd_sl_AO.Background = colors.Block_Background_moded;
                brd_sm_AO.BorderBrush = colors.Windows_Foreground;
                brd_sl_AO.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_AI_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_AI.Background = colors.Block_Background_moded;
                brd_sr_AI.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI.Background = colors.Block_Background_moded;
                brd_sl_AI.Background = colors.Block_Background_moded;
                brd_sm_AI.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_RO_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_RO.Background = colors.Block_Background_moded;
                brd_sr_RO.BorderBrush = colors.Windows_Foreground;
                brd_sm_RO.Background = colors.Block_Background_moded;
                brd_sl_RO.Background = colors.Block_Background_moded;
                brd_sm_RO.BorderBrush = colors.Windows_Foreground;
                brd_sl_RO.BorderBrush = colors.Windows_Foreground;
                brd_sm_RO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_DO_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_DO.Background = colors.Block_Background_moded;
                brd_sr_DO.BorderBrush = colors.Windows_Foreground;
                brd_sm_DO.Background = colors.Block_Background_moded;
                brd_sl_DO.Background = colors.Block_Background_moded;
                brd_sm_DO.BorderBrush = colors.Windows_Foreground;
                brd_sl_DO.BorderBrush = colors.Windows_Foreground;
                brd_sm_DO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_DI_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_DI.Background = colors.Block_Background_moded;
                brd_sr_DI.BorderBrush = colors.Windows_Foreground;
                brd_sm_DI.Background = colors.Block_Background_moded;
                brd_sl_DI.Background = colors.Block_Background_moded;
                brd_sm_DI.BorderBrush = colors.Windows_Foreground;
                brd_sl_DI.BorderBrush = colors.Windows_Foreground;
                brd_sm_DI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sm_none_MouseEnter(object sender, MouseEventArgs e) {
            if (IsEqualsSlots) {
                brd_sr_none.Background = colors.Block_Background_moded;
                brd_sr_none.BorderBrush = colors.Windows_Foreground;
                brd_sm_none.Background = colors.Block_Background_moded;
                brd_sl_none.Background = colors.Block_Background_moded;
                brd_sm_none.BorderBrush = colors.Windows_Foreground;
                brd_sl_none.BorderBrush = colors.Windows_Foreground;
                brd_sm_none.Margin = new Thickness(-5, 1, -5, 1);
            }
        }

        private void Brd_sr_AO4H_MouseEnter(object sender, MouseEventArgs e) {
            // Right-row enter paints its own border in every mode. The hover also covers a
            // selected button's look, which the leave handler restores from SR.
            brd_sr_AO4H.Background = colors.Block_Background_moded;
            brd_sr_AO4H.BorderBrush = colors.Windows_Foreground;
            // In tied mode the middle and left borders of the same column light up as well, since
            // a click here will set both slots.
            if (IsEqualsSlots) {
                brd_sm_AO4H.Background = colors.Block_Background_moded;
                brd_sl_AO4H.Background = colors.Block_Background_moded;
                brd_sm_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sl_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_AI4H_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_AI4H.Background = colors.Block_Background_moded;
            brd_sr_AI4H.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI4H.Background = colors.Block_Background_moded;
                brd_sl_AI4H.Background = colors.Block_Background_moded;
                brd_sm_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_AI8HP_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_AI8HP.Background = colors.Block_Background_moded;
            brd_sr_AI8HP.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI8HP.Background = colors.Block_Background_moded;
                brd_sl_AI8HP.Background = colors.Block_Background_moded;
                brd_sm_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI8HP.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_TC_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_TC.Background = colors.Block_Background_moded;
            brd_sr_TC.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_TC.Background = colors.Block_Background_moded;
                brd_sl_TC.Background = colors.Block_Background_moded;
                brd_sm_TC.BorderBrush = colors.Windows_Foreground;
                brd_sl_TC.BorderBrush = colors.Windows_Foreground;
                brd_sm_TC.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_RTD_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_RTD.Background = colors.Block_Background_moded;
            brd_sr_RTD.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_RTD.Background = colors.Block_Background_moded;
                brd_sl_RTD.Background = colors.Block_Background_moded;
                brd_sm_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sl_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sm_RTD.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_AO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_AO.Background = colors.Block_Background_moded;
            brd_sr_AO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AO.Background = colors.Block_Background_moded;
                brd_sl_AO.Background = colors.Block_Background_moded;
                brd_sm_AO.BorderBrush = colors.Windows_Foreground;
                brd_sl_AO.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_AI_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_AI.Background = colors.Block_Background_moded;
            brd_sr_AI.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI.Background = colors.Block_Background_moded;
                brd_sl_AI.Background = colors.Block_Background_moded;
                brd_sm_AI.BorderBrush = colors.Windows_Foreground;
                brd_sl_AI.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_RO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_RO.Background = colors.Block_Background_moded;
            brd_sr_RO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_RO.Background = colors.Block_Background_moded;
                brd_sl_RO.Background = colors.Block_Background_moded;
                brd_sm_RO.BorderBrush = colors.Windows_Foreground;
                brd_sl_RO.BorderBrush = colors.Windows_Foreground;
                brd_sm_RO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_DO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_DO.Background = colors.Block_Background_moded;
            brd_sr_DO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_DO.Background = colors.Block_Background_moded;
                brd_sl_DO.Background = colors.Block_Background_moded;
                brd_sm_DO.BorderBrush = colors.Windows_Foreground;
                brd_sl_DO.BorderBrush = colors.Windows_Foreground;
                brd_sm_DO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_DI_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_DI.Background = colors.Block_Background_moded;
            brd_sr_DI.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_DI.Background = colors.Block_Background_moded;
                brd_sl_DI.Background = colors.Block_Background_moded;
                brd_sm_DI.BorderBrush = colors.Windows_Foreground;
                brd_sl_DI.BorderBrush = colors.Windows_Foreground;
                brd_sm_DI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sr_none_MouseEnter(object sender, MouseEventArgs e) {
            brd_sr_none.Background = colors.Block_Background_moded;
            brd_sr_none.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_none.Background = colors.Block_Background_moded;
                brd_sl_none.Background = colors.Block_Background_moded;
                brd_sm_none.BorderBrush = colors.Windows_Foreground;
                brd_sl_none.BorderBrush = colors.Windows_Foreground;
                brd_sm_none.Margin = new Thickness(-5, 1, -5, 1);
            }
        }

        private void Brd_sl_AO4H_MouseEnter(object sender, MouseEventArgs e) {
            // Left-row enter always paints its own border with the hover colours, whether or not
            // the button is selected.
            brd_sl_AO4H.Background = colors.Block_Background_moded;
            brd_sl_AO4H.BorderBrush = colors.Windows_Foreground;
            // In tied mode the middle and right twins are lit too. Right buttons are never
            // disabled in tied mode, so their twin's highlight always matches a clickable button.
            if (IsEqualsSlots) {
                brd_sm_AO4H.Background = colors.Block_Background_moded;
                brd_sr_AO4H.Background = colors.Block_Background_moded;
                brd_sm_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sr_AO4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_AI4H_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_AI4H.Background = colors.Block_Background_moded;
            brd_sl_AI4H.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI4H.Background = colors.Block_Background_moded;
                brd_sr_AI4H.Background = colors.Block_Background_moded;
                brd_sm_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sr_AI4H.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI4H.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_AI8HP_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_AI8HP.Background = colors.Block_Background_moded;
            brd_sl_AI8HP.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI8HP.Background = colors.Block_Background_moded;
                brd_sr_AI8HP.Background = colors.Block_Background_moded;
                brd_sm_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sr_AI8HP.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI8HP.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_TC_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_TC.Background = colors.Block_Background_moded;
            brd_sl_TC.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_TC.Background = colors.Block_Background_moded;
                brd_sr_TC.Background = colors.Block_Background_moded;
                brd_sm_TC.BorderBrush = colors.Windows_Foreground;
                brd_sr_TC.BorderBrush = colors.Windows_Foreground;
                brd_sm_TC.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_RTD_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_RTD.Background = colors.Block_Background_moded;
            brd_sl_RTD.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_RTD.Background = colors.Block_Background_moded;
                brd_sr_RTD.Background = colors.Block_Background_moded;
                brd_sm_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sr_RTD.BorderBrush = colors.Windows_Foreground;
                brd_sm_RTD.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_AO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_AO.Background = colors.Block_Background_moded;
            brd_sl_AO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AO.Background = colors.Block_Background_moded;
                brd_sr_AO.Background = colors.Block_Background_moded;
                brd_sm_AO.BorderBrush = colors.Windows_Foreground;
                brd_sr_AO.BorderBrush = colors.Windows_Foreground;
                brd_sm_AO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_AI_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_AI.Background = colors.Block_Background_moded;
            brd_sl_AI.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_AI.Background = colors.Block_Background_moded;
                brd_sr_AI.Background = colors.Block_Background_moded;
                brd_sm_AI.BorderBrush = colors.Windows_Foreground;
                brd_sr_AI.BorderBrush = colors.Windows_Foreground;
                brd_sm_AI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_RO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_RO.Background = colors.Block_Background_moded;
            brd_sl_RO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_RO.Background = colors.Block_Background_moded;
                brd_sr_RO.Background = colors.Block_Background_moded;
                brd_sm_RO.BorderBrush = colors.Windows_Foreground;
                brd_sr_RO.BorderBrush = colors.Windows_Foreground;
                brd_sm_RO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_DO_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_DO.Background = colors.Block_Background_moded;
            brd_sl_DO.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_DO.Background = colors.Block_Background_moded;
                brd_sr_DO.Background = colors.Block_Background_moded;
                brd_sm_DO.BorderBrush = colors.Windows_Foreground;
                brd_sr_DO.BorderBrush = colors.Windows_Foreground;
                brd_sm_DO.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_DI_MouseEnter(object sender, MouseEventArgs e) {
            brd_sl_DI.Background = colors.Block_Background_moded;
            brd_sl_DI.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_DI.Background = colors.Block_Background_moded;
                brd_sr_DI.Background = colors.Block_Background_moded;
                brd_sm_DI.BorderBrush = colors.Windows_Foreground;
                brd_sr_DI.BorderBrush = colors.Windows_Foreground;
                brd_sm_DI.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        private void Brd_sl_none_MouseEnter(object sender, MouseEventArgs e) {
            // Outside tied mode, hovering left NONE highlights only that button.
            brd_sl_none.Background = colors.Block_Background_moded;
            brd_sl_none.BorderBrush = colors.Windows_Foreground;
            if (IsEqualsSlots) {
                brd_sm_none.Background = colors.Block_Background_moded;
                brd_sr_none.Background = colors.Block_Background_moded;
                brd_sm_none.BorderBrush = colors.Windows_Foreground;
                brd_sr_none.BorderBrush = colors.Windows_Foreground;
                brd_sm_none.Margin = new Thickness(-5, 1, -5, 1);
            }
        }
        /// <summary>
        /// Applies the resting palette to the whole control: its background, the check box, labels
        /// tb0 to tb5, the Next button, and all eleven buttons in each row. It selects nothing; the
        /// constructor's SL and SR assignments add the highlights afterwards.
        /// </summary>
        void loadColors() {
            this.Background = colors.Block_Background;
            chb_eq.Foreground = colors.Block_Foreground;
            tb0.Foreground = colors.Canvas_Foreground;
            tb1.Foreground = colors.Canvas_Foreground;
            tb2.Foreground = colors.Canvas_Foreground;
            tb3.Foreground = colors.Canvas_Foreground;
            tb4.Foreground = colors.Canvas_Foreground;
            tb5.Foreground = colors.Canvas_Foreground;
            btnNext.Background = colors.Canvas_Background;
            btnNext.BorderBrush = colors.Canvas_Border;
            btnNext.Foreground = colors.Block_Foreground;
            tbl_sl_none.Foreground = colors.Block_Foreground;
            tbl_sl_DI.Foreground = colors.Block_Foreground;
            tbl_sl_DO.Foreground = colors.Block_Foreground;
            tbl_sl_RO.Foreground = colors.Block_Foreground;
            tbl_sl_AI.Foreground = colors.Block_Foreground;
            tbl_sl_AO.Foreground = colors.Block_Foreground;
            tbl_sl_RTD.Foreground = colors.Block_Foreground;
            tbl_sl_TC.Foreground = colors.Block_Foreground;
            tbl_sl_AI8HP.Foreground = colors.Block_Foreground;
            tbl_sl_AI4H.Foreground = colors.Block_Foreground;
            tbl_sl_AO4H.Foreground = colors.Block_Foreground;
            // Left and right buttons rest on Canvas_Background with a Block_Border outline, the
            // same colours the setters use to unpaint a deselected button, so both paths produce
            // the same resting look.
            brd_sl_none.Background = colors.Canvas_Background;
            brd_sl_DI.Background = colors.Canvas_Background;
            brd_sl_DO.Background = colors.Canvas_Background;
            brd_sl_RO.Background = colors.Canvas_Background;
            brd_sl_AI.Background = colors.Canvas_Background;
            brd_sl_AO.Background = colors.Canvas_Background;
            brd_sl_RTD.Background = colors.Canvas_Background;
            brd_sl_TC.Background = colors.Canvas_Background;
            brd_sl_AI8HP.Background = colors.Canvas_Background;
            brd_sl_AI4H.Background = colors.Canvas_Background;
            brd_sl_AO4H.Background = colors.Canvas_Background;
            brd_sl_none.BorderBrush = colors.Block_Border;
            brd_sl_DI.BorderBrush = colors.Block_Border;
            brd_sl_DO.BorderBrush = colors.Block_Border;
            brd_sl_RO.BorderBrush = colors.Block_Border;
            brd_sl_AI.BorderBrush = colors.Block_Border;
            brd_sl_AO.BorderBrush = colors.Block_Border;
            brd_sl_RTD.BorderBrush = colors.Block_Border;
            brd_sl_TC.BorderBrush = colors.Block_Border;
            brd_sl_AI8HP.BorderBrush = colors.Block_Border;
            brd_sl_AI4H.BorderBrush = colors.Block_Border;
            brd_sl_AO4H.BorderBrush = colors.Block_Border;
            tbl_sr_none.Foreground = colors.Block_Foreground;
            tbl_sr_DI.Foreground = colors.Block_Foreground;
            tbl_sr_DO.Foreground = colors.Block_Foreground;
            tbl_sr_RO.Foreground = colors.Block_Foreground;
            tbl_sr_AI.Foreground = colors.Block_Foreground;
            tbl_sr_AO.Foreground = colors.Block_Foreground;
            tbl_sr_RTD.Foreground = colors.Block_Foreground;
            tbl_sr_TC.Foreground = colors.Block_Foreground;
            tbl_sr_AI8HP.Foreground = colors.Block_Foreground;
            tbl_sr_AI4H.Foreground = colors.Block_Foreground;
            tbl_sr_AO4H.Foreground = colors.Block_Foreground;
            brd_sr_none.Background = colors.Canvas_Background;
            brd_sr_DI.Background = colors.Canvas_Background;
            brd_sr_DO.Background = colors.Canvas_Background;
            brd_sr_RO.Background = colors.Canvas_Background;
            brd_sr_AI.Background = colors.Canvas_Background;
            brd_sr_AO.Background = colors.Canvas_Background;
            brd_sr_RTD.Background = colors.Canvas_Background;
            brd_sr_TC.Background = colors.Canvas_Background;
            brd_sr_AI8HP.Background = colors.Canvas_Background;
            brd_sr_AI4H.Background = colors.Canvas_Background;
            brd_sr_AO4H.Background = colors.Canvas_Background;
            brd_sr_none.BorderBrush = colors.Block_Border;
            brd_sr_DI.BorderBrush = colors.Block_Border;
            brd_sr_DO.BorderBrush = colors.Block_Border;
            brd_sr_RO.BorderBrush = colors.Block_Border;
            brd_sr_AI.BorderBrush = colors.Block_Border;
            brd_sr_AO.BorderBrush = colors.Block_Border;
            brd_sr_RTD.BorderBrush = colors.Block_Border;
            brd_sr_TC.BorderBrush = colors.Block_Border;
            brd_sr_AI8HP.BorderBrush = colors.Block_Border;
            brd_sr_AI4H.BorderBrush = colors.Block_Border;
            brd_sr_AO4H.BorderBrush = colors.Block_Border;

            // Middle borders use Block_Background for both fill and outline, the same values the
            // SL setter and the leave handlers assign, so they match their resting state from the
            // start.
            brd_sm_none.Background = colors.Block_Background;
            brd_sm_DI.Background = colors.Block_Background;
            brd_sm_DO.Background = colors.Block_Background;
            brd_sm_RO.Background = colors.Block_Background;
            brd_sm_AI.Background = colors.Block_Background;
            brd_sm_AO.Background = colors.Block_Background;
            brd_sm_RTD.Background = colors.Block_Background;
            brd_sm_TC.Background = colors.Block_Background;
            brd_sm_AI8HP.Background = colors.Block_Background;
            brd_sm_AI4H.Background = colors.Block_Background;
            brd_sm_AO4H.Background = colors.Block_Background;
            brd_sm_none.BorderBrush = colors.Block_Background;
            brd_sm_DI.BorderBrush = colors.Block_Background;
            brd_sm_DO.BorderBrush = colors.Block_Background;
            brd_sm_RO.BorderBrush = colors.Block_Background;
            brd_sm_AI.BorderBrush = colors.Block_Background;
            brd_sm_AO.BorderBrush = colors.Block_Background;
            brd_sm_RTD.BorderBrush = colors.Block_Background;
            brd_sm_TC.BorderBrush = colors.Block_Background;
            brd_sm_AI8HP.BorderBrush = colors.Block_Background;
            brd_sm_AI4H.BorderBrush = colors.Block_Background;
            brd_sm_AO4H.BorderBrush = colors.Block_Background;
            // brdBG is outlined in Block_Foreground_moded, the colour the setters use for a
            // selected button's border and text.
            brdBG.Background = colors.Block_Background;
            brdBG.BorderBrush = colors.Block_Foreground_moded;
        }

        /// <summary>
        /// Checking the box turns tied mode on, which copies SL into SR, shows the middle row and
        /// enables the whole right row.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            IsEqualsSlots = true;
        }

        /// <summary>
        /// Unchecking turns tied mode off. Both slots keep the shared type, the middle row
        /// collapses, and the right row is limited by the left type.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            IsEqualsSlots = false;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Combines the two slot types into one module type through S300.ParseSlots. The result
            // is nullable and is passed to subscribers unchanged.
            ModulTypes? sendedModule = S300.ParseSlots(this.SL, this.SR);
            // With no subscribers the event field is null, so the check avoids a
            // NullReferenceException and the click simply has no effect.
            if (this.OnChoosed != null)
                this.OnChoosed(sendedModule);
        }
    }
}
