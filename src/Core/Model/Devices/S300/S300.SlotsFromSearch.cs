using BelriZa.Core.Model.Devices.Base;

namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300 : Driver, IDevice
    {
        #region Slots

        /// <summary>
        /// Maps a search result to the two slot fields and the combined SLOTS value. Every path
        /// writes all three fields, so nothing from an earlier call survives. Each case name lists
        /// the left slot first and the right slot second, and SLOTS always matches that pair. For
        /// example, S300_DI_RO gives SLOT_L = DI, SLOT_R = RO and SLOTS = DI_RO.
        /// </summary>
        private void ParseSlots(Searcher.ModulTypes? input)
        {
            #region Check Input

            //Wenn der Input nicht befüllt ist dann
            if (input == null)
            {
                //Defaultwerte (Serie 300) festlegen.
                SLOT_L = SLOTTYPE.NONE;
                SLOT_R = SLOTTYPE.NONE;

                // The if has no return, so execution goes on into the switch below. For null, the
                // default branch runs after this block, and its values are the ones that remain.
                SLOTS = MODULTYPE.NONE_NONE;
            }
            #endregion

            // Each side can hold one of 11 slot types: NONE, DI, DO, RO, RTD, TC, AI, AIh, AIh4,
            // AO and AOh. That gives 11 × 11 = 121 cases, one per left/right pair. A new slot type
            // needs 11 + 11 - 1 = 21 new cases (new_X, X_new and new_new), plus matching SLOTTYPE
            // and MODULTYPE members. A pair left out here compiles without error and falls to
            // default as NONE_NONE. A pair listed twice is rejected by the compiler as a duplicate
            // case label.
            switch (input)
            {
                #region S300_None_X

                //Left = None, Right = None
                case Searcher.ModulTypes.S300_None_None:
                    // These are the same three values as the default branch. An empty device and
                    // an input with no case here leave the fields in the same state, so the two
                    // cannot be told apart from these fields afterwards.
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.NONE_NONE;
                    break;
                //Left = None, Right = DI Modul
                case Searcher.ModulTypes.S300_None_DI:
                    SLOT_L = SLOTTYPE.NONE;
                    // In this region only the right slot varies. The left side stays NONE, and the
                    // MODULTYPE names start with NONE_, upper case, while the search names use
                    // None.
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.NONE_DI;
                    break;
                //Left = None, Right = DO Modul
                case Searcher.ModulTypes.S300_None_DO:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.NONE_DO;
                    break;
                //Left = None, Right = RO Modul
                case Searcher.ModulTypes.S300_None_RO:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.NONE_RO;
                    break;
                //Left = None, Right = RTD Modul
                case Searcher.ModulTypes.S300_None_RTD:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.NONE_RTD;
                    break;
                //Left = None, Right = TC Modul
                case Searcher.ModulTypes.S300_None_TC:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.NONE_TC;
                    break;
                //Left = None, Right = AI Modul
                case Searcher.ModulTypes.S300_None_AI:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.NONE_AI;
                    break;
                //Left = None, Right = AIh Modul
                case Searcher.ModulTypes.S300_None_AIh:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.NONE_AIh;
                    break;
                //Left = None, Right = AO Modul
                case Searcher.ModulTypes.S300_None_AO:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.NONE_AO;
                    break;
                //Left = None, Right = AOh Modul
                case Searcher.ModulTypes.S300_None_AOh:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.NONE_AOh;
                    break;
                //Left = None, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_None_AIh4:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.NONE_AIh4;
                    break;
                #endregion
                #region S300_DI_X

                //Left = DI, Right = None
                case Searcher.ModulTypes.S300_DI_None:
                    // From here on, each region fixes the left slot to the type in its region
                    // name. Within a region, the right slot runs through None, DI, DO, RO, RTD,
                    // TC, AI, AIh, AO, AOh and then AIh4.
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.DI_NONE;
                    break;
                //Left = DI, Right = DI Modul
                case Searcher.ModulTypes.S300_DI_DI:
                    // Both slots can hold the same type. The pair still maps to its own MODULTYPE
                    // value, here DI_DI, and is not folded into a single-slot value.
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.DI_DI;
                    break;
                //Left = DI, Right = DO Modul
                case Searcher.ModulTypes.S300_DI_DO:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.DI_DO;
                    break;
                //Left = DI, Right = RO Modul
                case Searcher.ModulTypes.S300_DI_RO:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.DI_RO;
                    break;
                //Left = DI, Right = RTD Modul
                case Searcher.ModulTypes.S300_DI_RTD:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.DI_RTD;
                    break;
                //Left = DI, Right = TC Modul
                case Searcher.ModulTypes.S300_DI_TC:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.DI_TC;
                    break;
                //Left = DI, Right = AI Modul
                case Searcher.ModulTypes.S300_DI_AI:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.DI_AI;
                    break;
                //Left = DI, Right = AIh Modul
                case Searcher.ModulTypes.S300_DI_AIh:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.DI_AIh;
                    break;
                //Left = DI, Right = AO Modul
                case Searcher.ModulTypes.S300_DI_AO:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.DI_AO;
                    break;
                //Left = DI, Right = AOh Modul
                case Searcher.ModulTypes.S300_DI_AOh:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.DI_AOh;
                    break;
                //Left = DI, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_DI_AIh4:
                    SLOT_L = SLOTTYPE.DI;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.DI_AIh4;
                    break;
                #endregion
                #region S300_DO_X

                //Left = DO, Right = None
                case Searcher.ModulTypes.S300_DO_None:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.DO_NONE;
                    break;
                //Left = DO, Right = DI Modul
                case Searcher.ModulTypes.S300_DO_DI:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.DO_DI;
                    break;
                //Left = DO, Right = DO Modul
                case Searcher.ModulTypes.S300_DO_DO:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.DO_DO;
                    break;
                //Left = DO, Right = RO Modul
                case Searcher.ModulTypes.S300_DO_RO:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.DO_RO;
                    break;
                //Left = DO, Right = RTD Modul
                case Searcher.ModulTypes.S300_DO_RTD:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.DO_RTD;
                    break;
                //Left = DO, Right = TC Modul
                case Searcher.ModulTypes.S300_DO_TC:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.DO_TC;
                    break;
                //Left = DO, Right = AI Modul
                case Searcher.ModulTypes.S300_DO_AI:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.DO_AI;
                    break;
                //Left = DO, Right = AIh Modul
                case Searcher.ModulTypes.S300_DO_AIh:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.DO_AIh;
                    break;
                //Left = DO, Right = AO Modul
                case Searcher.ModulTypes.S300_DO_AO:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.DO_AO;
                    break;
                //Left = DO, Right = AOh Modul
                case Searcher.ModulTypes.S300_DO_AOh:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.DO_AOh;
                    break;
                //Left = DO, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_DO_AIh4:
                    SLOT_L = SLOTTYPE.DO;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.DO_AIh4;
                    break;
                #endregion
                #region S300_RO_X

                //Left = RO, Right = None
                case Searcher.ModulTypes.S300_RO_None:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.RO_NONE;
                    break;
                //Left = RO, Right = DI Modul
                case Searcher.ModulTypes.S300_RO_DI:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.RO_DI;
                    break;
                //Left = RO, Right = DO Modul
                case Searcher.ModulTypes.S300_RO_DO:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.RO_DO;
                    break;
                //Left = RO, Right = RO Modul
                case Searcher.ModulTypes.S300_RO_RO:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.RO_RO;
                    break;
                //Left = RO, Right = RTD Modul
                case Searcher.ModulTypes.S300_RO_RTD:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.RO_RTD;
                    break;
                //Left = RO, Right = TC Modul
                case Searcher.ModulTypes.S300_RO_TC:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.RO_TC;
                    break;
                //Left = RO, Right = AI Modul
                case Searcher.ModulTypes.S300_RO_AI:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.RO_AI;
                    break;
                //Left = RO, Right = AIh Modul
                case Searcher.ModulTypes.S300_RO_AIh:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.RO_AIh;
                    break;
                //Left = RO, Right = AO Modul
                case Searcher.ModulTypes.S300_RO_AO:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.RO_AO;
                    break;
                //Left = RO, Right = AOh Modul
                case Searcher.ModulTypes.S300_RO_AOh:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.RO_AOh;
                    break;
                //Left = RO, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_RO_AIh4:
                    SLOT_L = SLOTTYPE.RO;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.RO_AIh4;
                    break;
                #endregion
                #region S300_RTD_X

                //Left = RTD, Right = None
                case Searcher.ModulTypes.S300_RTD_None:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.RTD_NONE;
                    break;
                //Left = RTD, Right = DI Modul
                case Searcher.ModulTypes.S300_RTD_DI:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.RTD_DI;
                    break;
                //Left = RTD, Right = DO Modul
                case Searcher.ModulTypes.S300_RTD_DO:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.RTD_DO;
                    break;
                //Left = RTD, Right = RO Modul
                case Searcher.ModulTypes.S300_RTD_RO:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.RTD_RO;
                    break;
                //Left = RTD, Right = RTD Modul
                case Searcher.ModulTypes.S300_RTD_RTD:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.RTD_RTD;
                    break;
                //Left = RTD, Right = TC Modul
                case Searcher.ModulTypes.S300_RTD_TC:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.RTD_TC;
                    break;
                //Left = RTD, Right = AI Modul
                case Searcher.ModulTypes.S300_RTD_AI:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.RTD_AI;
                    break;
                //Left = RTD, Right = AIh Modul
                case Searcher.ModulTypes.S300_RTD_AIh:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.RTD_AIh;
                    break;
                //Left = RTD, Right = AO Modul
                case Searcher.ModulTypes.S300_RTD_AO:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.RTD_AO;
                    break;
                //Left = RTD, Right = AOh Modul
                case Searcher.ModulTypes.S300_RTD_AOh:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.RTD_AOh;
                    break;
                //Left = RTD, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_RTD_AIh4:
                    SLOT_L = SLOTTYPE.RTD;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.RTD_AIh4;
                    break;
                #endregion
                #region S300_TC_X

                //Left = TC, Right = None
                case Searcher.ModulTypes.S300_TC_None:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.TC_NONE;
                    break;
                //Left = TC, Right = DI Modul
                case Searcher.ModulTypes.S300_TC_DI:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.TC_DI;
                    break;
                //Left = TC, Right = DO Modul
                case Searcher.ModulTypes.S300_TC_DO:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.TC_DO;
                    break;
                //Left = TC, Right = RO Modul
                case Searcher.ModulTypes.S300_TC_RO:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.TC_RO;
                    break;
                //Left = TC, Right = RTD Modul
                case Searcher.ModulTypes.S300_TC_RTD:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.TC_RTD;
                    break;
                //Left = TC, Right = TC Modul
                case Searcher.ModulTypes.S300_TC_TC:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.TC_TC;
                    break;
                //Left = TC, Right = AI Modul
                case Searcher.ModulTypes.S300_TC_AI:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.TC_AI;
                    break;
                //Left = TC, Right = AIh Modul
                case Searcher.ModulTypes.S300_TC_AIh:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.TC_AIh;
                    break;
                //Left = TC, Right = AO Modul
                case Searcher.ModulTypes.S300_TC_AO:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.TC_AO;
                    break;
                //Left = TC, Right = AOh Modul
                case Searcher.ModulTypes.S300_TC_AOh:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.TC_AOh;
                    break;
                //Left = TC, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_TC_AIh4:
                    SLOT_L = SLOTTYPE.TC;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.TC_AIh4;
                    break;
                #endregion
                #region S300_AI_X

                //Left = AI, Right = None
                case Searcher.ModulTypes.S300_AI_None:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.AI_NONE;
                    break;
                //Left = AI, Right = DI Modul
                case Searcher.ModulTypes.S300_AI_DI:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.AI_DI;
                    break;
                //Left = AI, Right = DO Modul
                case Searcher.ModulTypes.S300_AI_DO:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.AI_DO;
                    break;
                //Left = AI, Right = RO Modul
                case Searcher.ModulTypes.S300_AI_RO:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.AI_RO;
                    break;
                //Left = AI, Right = RTD Modul
                case Searcher.ModulTypes.S300_AI_RTD:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.AI_RTD;
                    break;
                //Left = AI, Right = TC Modul
                case Searcher.ModulTypes.S300_AI_TC:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.AI_TC;
                    break;
                //Left = AI, Right = AI Modul
                case Searcher.ModulTypes.S300_AI_AI:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.AI_AI;
                    break;
                //Left = AI, Right = AIh Modul
                case Searcher.ModulTypes.S300_AI_AIh:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.AI_AIh;
                    break;
                //Left = AI, Right = AO Modul
                case Searcher.ModulTypes.S300_AI_AO:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.AI_AO;
                    break;
                //Left = AI, Right = AOh Modul
                case Searcher.ModulTypes.S300_AI_AOh:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.AI_AOh;
                    break;
                //Left = AI, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_AI_AIh4:
                    SLOT_L = SLOTTYPE.AI;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.AI_AIh4;
                    break;
                #endregion
                #region S300_AIh_X

                //Left = AIh, Right = None
                case Searcher.ModulTypes.S300_AIh_None:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.AIh_NONE;
                    break;
                //Left = AIh, Right = DI Modul
                case Searcher.ModulTypes.S300_AIh_DI:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.AIh_DI;
                    break;
                //Left = AIh, Right = DO Modul
                case Searcher.ModulTypes.S300_AIh_DO:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.AIh_DO;
                    break;
                //Left = AIh, Right = RO Modul
                case Searcher.ModulTypes.S300_AIh_RO:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.AIh_RO;
                    break;
                //Left = AIh, Right = RTD Modul
                case Searcher.ModulTypes.S300_AIh_RTD:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.AIh_RTD;
                    break;
                //Left = AIh, Right = TC Modul
                case Searcher.ModulTypes.S300_AIh_TC:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.AIh_TC;
                    break;
                //Left = AIh, Right = AI Modul
                case Searcher.ModulTypes.S300_AIh_AI:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.AIh_AI;
                    break;
                //Left = AIh, Right = AIh Modul
                case Searcher.ModulTypes.S300_AIh_AIh:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.AIh_AIh;
                    break;
                //Left = AIh, Right = AO Modul
                case Searcher.ModulTypes.S300_AIh_AO:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.AIh_AO;
                    break;
                //Left = AIh, Right = AOh Modul
                case Searcher.ModulTypes.S300_AIh_AOh:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.AIh_AOh;
                    break;
                //Left = AIh, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_AIh_AIh4:
                    SLOT_L = SLOTTYPE.AIh;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.AIh_AIh4;
                    break;
                #endregion
                #region S300_AIh4_X

                //Left = AIh4, Right = None
                case Searcher.ModulTypes.S300_AIh4_None:
                    // The AIh4 region sits between AIh and AO. The order of regions and cases has
                    // no effect on matching, because each label is a distinct constant.
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.AIh4_NONE;
                    break;
                //Left = AIh4, Right = DI Modul
                case Searcher.ModulTypes.S300_AIh4_DI:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.AIh4_DI;
                    break;
                //Left = AIh4, Right = DO Modul
                case Searcher.ModulTypes.S300_AIh4_DO:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.AIh4_DO;
                    break;
                //Left = AIh4, Right = RO Modul
                case Searcher.ModulTypes.S300_AIh4_RO:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.AIh4_RO;
                    break;
                //Left = AIh4, Right = RTD Modul
                case Searcher.ModulTypes.S300_AIh4_RTD:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.AIh4_RTD;
                    break;
                //Left = AIh4, Right = TC Modul
                case Searcher.ModulTypes.S300_AIh4_TC:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.AIh4_TC;
                    break;
                //Left = AIh4, Right = AI Modul
                case Searcher.ModulTypes.S300_AIh4_AI:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.AIh4_AI;
                    break;
                //Left = AIh4, Right = AIh Modul
                case Searcher.ModulTypes.S300_AIh4_AIh:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.AIh4_AIh;
                    break;
                //Left = AIh4, Right = AO Modul
                case Searcher.ModulTypes.S300_AIh4_AO:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.AIh4_AO;
                    break;
                //Left = AIh4, Right = AOh Modul
                case Searcher.ModulTypes.S300_AIh4_AOh:
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.AIh4_AOh;
                    break;
                //Left = AIh4, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_AIh4_AIh4:
                    // AIh4 in both slots maps to AIh4_AIh4, in the same way as the other same-type
                    // pairs.
                    SLOT_L = SLOTTYPE.AIh4;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.AIh4_AIh4;
                    break;
                #endregion
                #region S300_AO_X

                //Left = AO, Right = None
                case Searcher.ModulTypes.S300_AO_None:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.AO_NONE;
                    break;
                //Left = AO, Right = DI Modul
                case Searcher.ModulTypes.S300_AO_DI:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.AO_DI;
                    break;
                //Left = AO, Right = DO Modul
                case Searcher.ModulTypes.S300_AO_DO:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.AO_DO;
                    break;
                //Left = AO, Right = RO Modul
                case Searcher.ModulTypes.S300_AO_RO:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.AO_RO;
                    break;
                //Left = AO, Right = RTD Modul
                case Searcher.ModulTypes.S300_AO_RTD:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.AO_RTD;
                    break;
                //Left = AO, Right = TC Modul
                case Searcher.ModulTypes.S300_AO_TC:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.AO_TC;
                    break;
                //Left = AO, Right = AI Modul
                case Searcher.ModulTypes.S300_AO_AI:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.AO_AI;
                    break;
                //Left = AO, Right = AIh Modul
                case Searcher.ModulTypes.S300_AO_AIh:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.AO_AIh;
                    break;
                //Left = AO, Right = AO Modul
                case Searcher.ModulTypes.S300_AO_AO:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.AO_AO;
                    break;
                //Left = AO, Right = AOh Modul
                case Searcher.ModulTypes.S300_AO_AOh:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.AO_AOh;
                    break;
                //Left = AO, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_AO_AIh4:
                    SLOT_L = SLOTTYPE.AO;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.AO_AIh4;
                    break;
                #endregion
                #region S300_AOh_X

                //Left = AOh, Right = None
                case Searcher.ModulTypes.S300_AOh_None:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.AOh_NONE;
                    break;
                //Left = AOh, Right = DI Modul
                case Searcher.ModulTypes.S300_AOh_DI:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.DI;
                    SLOTS = MODULTYPE.AOh_DI;
                    break;
                //Left = AOh, Right = DO Modul
                case Searcher.ModulTypes.S300_AOh_DO:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.DO;
                    SLOTS = MODULTYPE.AOh_DO;
                    break;
                //Left = AOh, Right = RO Modul
                case Searcher.ModulTypes.S300_AOh_RO:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.RO;
                    SLOTS = MODULTYPE.AOh_RO;
                    break;
                //Left = AOh, Right = RTD Modul
                case Searcher.ModulTypes.S300_AOh_RTD:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.RTD;
                    SLOTS = MODULTYPE.AOh_RTD;
                    break;
                //Left = AOh, Right = TC Modul
                case Searcher.ModulTypes.S300_AOh_TC:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.TC;
                    SLOTS = MODULTYPE.AOh_TC;
                    break;
                //Left = AOh, Right = AI Modul
                case Searcher.ModulTypes.S300_AOh_AI:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.AI;
                    SLOTS = MODULTYPE.AOh_AI;
                    break;
                //Left = AOh, Right = AIh Modul
                case Searcher.ModulTypes.S300_AOh_AIh:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.AIh;
                    SLOTS = MODULTYPE.AOh_AIh;
                    break;
                //Left = AOh, Right = AO Modul
                case Searcher.ModulTypes.S300_AOh_AO:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.AO;
                    SLOTS = MODULTYPE.AOh_AO;
                    break;
                //Left = AOh, Right = AOh Modul
                case Searcher.ModulTypes.S300_AOh_AOh:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.AOh;
                    SLOTS = MODULTYPE.AOh_AOh;
                    break;
                //Left = AOh, Right = AIh4 Modul
                case Searcher.ModulTypes.S300_AOh_AIh4:
                    SLOT_L = SLOTTYPE.AOh;
                    SLOT_R = SLOTTYPE.AIh4;
                    SLOTS = MODULTYPE.AOh_AIh4;
                    break;
                #endregion

                // This branch is reached for null and for any ModulTypes value that has no case
                // above. All three fields are reset to NONE, so a value outside this table never
                // leaves a partly set pair.
                default:
                    SLOT_L = SLOTTYPE.NONE;
                    SLOT_R = SLOTTYPE.NONE;
                    SLOTS = MODULTYPE.NONE_NONE;
                    break;
            }
        }

        #endregion
    }
}
