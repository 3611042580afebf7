/*
 * Turns the module types reported for the left and right slots of an S300 device into one combined
 * module-type value for the searcher, or null when the pair is not recognised. A single static
 * method does the work and keeps no state. An outer switch picks the left slot and an inner switch
 * picks the right slot, and each matched pair returns at once. A pair that no case matches falls
 * out of both switches to the final null, so callers must check for null. Argument order matters:
 * DI on the left with DO on the right gives a different value than DO on the left with DI on the
 * right.
 */
using BelriZa.Properties;
using BelriZa.Core.Model.Devices.Base;

namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300 : Base.Driver, IDevice
    {
        /// <summary>
        /// Reads only its two arguments and touches no instance state, so it needs no device object
        /// and gives the same answer for the same pair. The nullable return separates "pair not
        /// classified" from every real combination, including two empty slots. Example:
        /// ParseSlots(SLOTTYPE.RTD, SLOTTYPE.NONE) enters the RTD outer case, then the NONE inner
        /// case, and returns S300_RTD_None.
        /// </summary>
        public static Searcher.ModulTypes? ParseSlots(SLOTTYPE slot_l, SLOTTYPE slot_r)
        {
            // The outer switch looks only at the left slot. Each of its eleven cases holds a full
            // inner switch on the right slot over the same eleven values, which gives 121 pairs
            // that return a value.
            switch (slot_l)
            {
                // An empty left slot still counts as a combination: NONE on the left returns one
                // of the S300_None_ values, not null.
                case SLOTTYPE.NONE:
                    switch (slot_r)
                    {
                        // Two empty slots are a recognised result in their own right,
                        // S300_None_None. Null is kept for unmatched input.
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_None_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_None_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_None_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_None_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_None_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_None_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_None_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_None_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_None_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_None_AOh;
                        case SLOTTYPE.AIh4:
                            // AIh4 is matched on its own and is not treated as a kind of AIh, so
                            // (NONE, AIh4) and (NONE, AIh) give different results.
                            return Searcher.ModulTypes.S300_None_AIh4;
                    }
                    // Control reaches this break only when slot_r matched none of the inner cases.
                    // The break skips the remaining outer cases and goes straight to the final
                    // null return.
                    break;
                // For a DI module on the left, the right slot chooses the suffix. For example,
                // (DI, TC) returns S300_DI_TC, while (TC, DI) is handled in the TC case below and
                // returns S300_TC_DI.
                case SLOTTYPE.DI:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_DI_None;
                        // When the same type sits in both slots, the result is its doubled value,
                        // S300_DI_DI. There is no separate branch for identical slots.
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_DI_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_DI_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_DI_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_DI_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_DI_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_DI_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_DI_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_DI_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_DI_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_DI_AIh4;
                    }
                    // As in every outer case, reaching this break means the right slot was
                    // unmatched, and the method ends with null.
                    break;
                // A DO left slot follows the same pattern. For example, (DO, RO) returns
                // S300_DO_RO, and (DO, NONE) returns S300_DO_None, not null.
                case SLOTTYPE.DO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_DO_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_DO_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_DO_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_DO_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_DO_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_DO_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_DO_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_DO_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_DO_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_DO_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_DO_AIh4;
                    }
                    break;
                // An RO left slot is told apart from DO. (RO, DO) returns S300_RO_DO, while (DO,
                // RO) above returns S300_DO_RO.
                case SLOTTYPE.RO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_RO_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_RO_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_RO_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_RO_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_RO_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_RO_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_RO_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_RO_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_RO_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_RO_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_RO_AIh4;
                    }
                    break;
                // An RTD left slot, for example (RTD, AI), returns S300_RTD_AI. The inner cases
                // appear in the same order as under every other left value.
                case SLOTTYPE.RTD:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_RTD_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_RTD_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_RTD_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_RTD_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_RTD_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_RTD_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_RTD_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_RTD_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_RTD_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_RTD_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_RTD_AIh4;
                    }
                    break;
                // A TC left slot works the same way: (TC, TC) returns S300_TC_TC and (TC, AOh)
                // returns S300_TC_AOh.
                case SLOTTYPE.TC:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_TC_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_TC_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_TC_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_TC_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_TC_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_TC_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_TC_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_TC_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_TC_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_TC_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_TC_AIh4;
                    }
                    break;
                // AI, AIh and AIh4 on the left are three separate outer cases. Here (AI, AIh)
                // returns S300_AI_AIh, not S300_AI_AI.
                case SLOTTYPE.AI:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_AI_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_AI_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_AI_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_AI_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_AI_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_AI_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_AI_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_AI_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_AI_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_AI_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_AI_AIh4;
                    }
                    break;
                // An AIh left slot, for example (AIh, AIh4), returns S300_AIh_AIh4, which differs
                // from the (AIh4, AIh) result further down.
                case SLOTTYPE.AIh:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_AIh_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_AIh_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_AIh_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_AIh_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_AIh_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_AIh_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_AIh_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_AIh_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_AIh_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_AIh_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_AIh_AIh4;
                    }
                    break;
                // The AIh4 outer case comes before AO and AOh, while AIh4 is last in each inner
                // switch. Cases on distinct constants do not depend on their order, so this
                // placement changes no result.
                case SLOTTYPE.AIh4:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_AIh4_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_AIh4_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_AIh4_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_AIh4_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_AIh4_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_AIh4_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_AIh4_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_AIh4_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_AIh4_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_AIh4_AOh;
                        case SLOTTYPE.AIh4:
                            // Both slots holding AIh4 return S300_AIh4_AIh4. This is the last AIh4
                            // pairing before the AO cases.
                            return Searcher.ModulTypes.S300_AIh4_AIh4;
                    }
                    break;
                // An AO left slot, for example (AO, DI), returns S300_AO_DI. AO and AOh are
                // separate cases on both sides.
                case SLOTTYPE.AO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_AO_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_AO_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_AO_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_AO_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_AO_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_AO_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_AO_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_AO_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_AO_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_AO_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_AO_AIh4;
                    }
                    break;
                // AOh on the left is the last outer case. For example, (AOh, AO) returns
                // S300_AOh_AO, while (AO, AOh) above returns S300_AO_AOh.
                case SLOTTYPE.AOh:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            return Searcher.ModulTypes.S300_AOh_None;
                        case SLOTTYPE.DI:
                            return Searcher.ModulTypes.S300_AOh_DI;
                        case SLOTTYPE.DO:
                            return Searcher.ModulTypes.S300_AOh_DO;
                        case SLOTTYPE.RO:
                            return Searcher.ModulTypes.S300_AOh_RO;
                        case SLOTTYPE.RTD:
                            return Searcher.ModulTypes.S300_AOh_RTD;
                        case SLOTTYPE.TC:
                            return Searcher.ModulTypes.S300_AOh_TC;
                        case SLOTTYPE.AI:
                            return Searcher.ModulTypes.S300_AOh_AI;
                        case SLOTTYPE.AIh:
                            return Searcher.ModulTypes.S300_AOh_AIh;
                        case SLOTTYPE.AO:
                            return Searcher.ModulTypes.S300_AOh_AO;
                        case SLOTTYPE.AOh:
                            return Searcher.ModulTypes.S300_AOh_AOh;
                        case SLOTTYPE.AIh4:
                            return Searcher.ModulTypes.S300_AOh_AIh4;

                    }
                    // Like the earlier breaks, this one is reached only when slot_r matched
                    // nothing in this inner switch.
                    break;
            }
            // Reached when slot_l or slot_r is none of the eleven listed values, for example an
            // integer cast to SLOTTYPE that names no member. Null here means the pair could not be
            // classified, not that both slots are empty, because that case returns S300_None_None.
            return null;
        }
    }

}
