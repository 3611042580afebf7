/*
 * Combines the slot kinds reported for the left and right positions of an S300 into one MODULTYPE
 * value held in SLOTS. A single private method does the work with two nested switches. The outer
 * switch picks the left kind and the inner switch picks the right kind. Each of the 121 handled
 * pairs writes the MODULTYPE member whose name is the left name, an underscore and the right name.
 * Nothing is returned, so code that needs the combination reads SLOTS after the call, and a pair
 * that matches no case leaves SLOTS holding whatever it held before.
 */
namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300 : BelriZa.Core.Model.Devices.Base.Driver, IDevice
    {
        /// <summary>
        /// Argument order matters because slot_l selects the outer case and slot_r the inner one.
        /// So parseSlots(SLOTTYPE.DI, SLOTTYPE.DO) sets DI_DO, while parseSlots(SLOTTYPE.DO,
        /// SLOTTYPE.DI) sets DO_DI, a different member. The method reads no other state and only
        /// assigns SLOTS, so calling it twice with the same pair gives the same result. Equal kinds
        /// in both slots, such as TC and TC, are an ordinary case that maps to TC_TC.
        /// </summary>
        private void parseSlots(SLOTTYPE slot_l, SLOTTYPE slot_r)
        {
            // Neither level has a default section, so a SLOTTYPE value outside the eleven listed
            // here skips every assignment and SLOTS keeps its earlier value. An integer cast to
            // SLOTTYPE that matches no case is one example. A new slot kind needs three things: an
            // outer case with its own inner switch, a case in every existing inner switch, and the
            // matching MODULTYPE members. Without them, pairs using it leave SLOTS unchanged
            // without any error.
            switch (slot_l)
            {
                // An empty left slot still combines with each right kind. For example, NONE with
                // RTD yields NONE_RTD, and NONE with NONE yields NONE_NONE rather than leaving
                // SLOTS untouched.
                case SLOTTYPE.NONE:
                    // Every outer branch holds an inner switch on slot_r with the same eleven
                    // cases in the same order; only the prefix of the assigned member changes.
                    // Each inner section assigns and then breaks at once, so a matched pair causes
                    // exactly one assignment.
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.NONE_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.NONE_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.NONE_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.NONE_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.NONE_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.NONE_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.NONE_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.NONE_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.NONE_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.NONE_AOh;
                            break;
                        // AIh4 is handled last in each inner switch, so for a left NONE and a
                        // right AIh4 the result is NONE_AIh4.
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.NONE_AIh4;
                            break;
                    }
                    // This break ends the outer case after the inner switch has run. C# does not
                    // allow control to fall from one case section into the next, so every outer
                    // section has to close with one.
                    break;
                // For a left DI, the right kind becomes the suffix: DI with AOh gives DI_AOh, and
                // DI with NONE gives DI_NONE.
                case SLOTTYPE.DI:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.DI_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.DI_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.DI_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.DI_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.DI_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.DI_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.DI_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.DI_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.DI_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.DI_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.DI_AIh4;
                            break;
                    }
                    break;
                // Trace for DO and RO: the outer switch matches DO, the inner one matches RO,
                // DO_RO is assigned, and the two breaks leave both switches.
                case SLOTTYPE.DO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.DO_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.DO_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.DO_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.DO_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.DO_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.DO_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.DO_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.DO_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.DO_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.DO_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.DO_AIh4;
                            break;
                    }
                    break;
                // Left RO follows the same pattern, so RO with DO gives RO_DO, which is a distinct
                // member from DO_RO set by the reversed pair.
                case SLOTTYPE.RO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.RO_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.RO_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.RO_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.RO_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.RO_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.RO_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.RO_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.RO_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.RO_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.RO_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.RO_AIh4;
                            break;
                    }
                    break;
                // With RTD on the left, RTD and TC gives RTD_TC. The reversed pair, TC and RTD, is
                // handled in the next branch and gives TC_RTD.
                case SLOTTYPE.RTD:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.RTD_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.RTD_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.RTD_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.RTD_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.RTD_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.RTD_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.RTD_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.RTD_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.RTD_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.RTD_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.RTD_AIh4;
                            break;
                    }
                    break;
                // A TC left slot with an empty right slot yields TC_NONE, which keeps the fact
                // that only the left position is filled.
                case SLOTTYPE.TC:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.TC_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.TC_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.TC_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.TC_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.TC_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.TC_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.TC_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.TC_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.TC_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.TC_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.TC_AIh4;
                            break;
                    }
                    break;
                // AI, AIh and AIh4 are separate SLOTTYPE cases with separate result families. So
                // AI with AIh gives AI_AIh and never collapses into AI_AI, and AI with AIh4 gives
                // AI_AIh4.
                case SLOTTYPE.AI:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.AI_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.AI_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.AI_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.AI_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.AI_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.AI_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.AI_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.AI_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.AI_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.AI_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.AI_AIh4;
                            break;
                    }
                    break;
                // For a left AIh the inner lookup runs the same way, so AIh with AIh4 gives
                // AIh_AIh4 and AIh with AI gives AIh_AI.
                case SLOTTYPE.AIh:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.AIh_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.AIh_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.AIh_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.AIh_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.AIh_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.AIh_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.AIh_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.AIh_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.AIh_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.AIh_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.AIh_AIh4;
                            break;
                    }
                    break;
                // In the outer switch AIh4 comes before AO and AOh, while every inner switch lists
                // it last. Case order has no effect on which member is chosen, because C# matches
                // each case by value. The difference only matters when reading the table by eye.
                case SLOTTYPE.AIh4:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.AIh4_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.AIh4_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.AIh4_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.AIh4_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.AIh4_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.AIh4_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.AIh4_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.AIh4_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.AIh4_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.AIh4_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.AIh4_AIh4;
                            break;
                    }
                    break;
                // AO and AOh likewise stay distinct: AO with AOh gives AO_AOh, and AO with AO
                // gives AO_AO.
                case SLOTTYPE.AO:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.AO_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.AO_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.AO_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.AO_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.AO_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.AO_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.AO_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.AO_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.AO_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.AO_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.AO_AIh4;
                            break;
                    }
                    break;
                // AOh is the final outer case. For example, AOh with NONE gives AOh_NONE, and AOh
                // with AIh4 gives AOh_AIh4.
                case SLOTTYPE.AOh:
                    switch (slot_r)
                    {
                        case SLOTTYPE.NONE:
                            SLOTS = MODULTYPE.AOh_NONE;
                            break;
                        case SLOTTYPE.DI:
                            SLOTS = MODULTYPE.AOh_DI;
                            break;
                        case SLOTTYPE.DO:
                            SLOTS = MODULTYPE.AOh_DO;
                            break;
                        case SLOTTYPE.RO:
                            SLOTS = MODULTYPE.AOh_RO;
                            break;
                        case SLOTTYPE.RTD:
                            SLOTS = MODULTYPE.AOh_RTD;
                            break;
                        case SLOTTYPE.TC:
                            SLOTS = MODULTYPE.AOh_TC;
                            break;
                        case SLOTTYPE.AI:
                            SLOTS = MODULTYPE.AOh_AI;
                            break;
                        case SLOTTYPE.AIh:
                            SLOTS = MODULTYPE.AOh_AIh;
                            break;
                        case SLOTTYPE.AO:
                            SLOTS = MODULTYPE.AOh_AO;
                            break;
                        case SLOTTYPE.AOh:
                            SLOTS = MODULTYPE.AOh_AOh;
                            break;
                        case SLOTTYPE.AIh4:
                            SLOTS = MODULTYPE.AOh_AIh4;
                            break;
                    }
                    // After this last break control leaves the method, since nothing follows the
                    // outer switch. The assignment to SLOTS is therefore the only effect of a
                    // call.
                    break;
            }
        }
    }
}
