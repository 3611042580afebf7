/*
 * Reacts to value changes of an S300 device's registers and builds the request packets sent to it.
 * Each change handler gets the changed register as sender and its new value, and works out a
 * channel index from the register's offset past a channel-0 type register. It then writes float
 * min/max registers on the same page, rewrites that channel's header in regvalues_sl or
 * regvalues_sr, or sets IsHidden/IsAlarm flags. Handlers marked SL or 1 serve the first slot
 * (SLOT_L, L-prefixed registers) and their SR or 2 twins serve the second slot with the same
 * logic. Packet methods build a byte array, wrap it with GeneratePack, queue it with AddPackToList
 * and then call StartSend. The isConfirmWrite and isConfirmReload flags decide whether a
 * confirmation packet is queued after each file-record write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices.Base;
using System.Reflection.Emit;

namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300: Driver, IDevice
    {
        #region Поля
        #endregion

        #region Свойства
        #region Подтверждение записи
        /// <summary>
        /// Включить/выключить опросы по каждой группе
        /// </summary>
        public bool IsConfirmAll
        {
            // Write-only, since there is no getter. Both flags first take value directly, so
            // passing false clears both confirmations and sends nothing to the device.
            set
            {
                isConfirmWrite = value;
                isConfirmReload = value;

                // Only true reaches the device. The line below goes through the IsConfirmReload
                // property, whose setter queues a confirm-reload packet and calls StartSend.
                // isConfirmWrite is assigned as a plain field, so no confirm-write packet is
                // queued from here.
                if(value)
                {
                    isConfirmWrite = true;
                    IsConfirmReload = true;
                }
            }
        }

        /// <summary>
        /// Включить/выключить опросы по группе записи
        /// </summary>
        public bool IsConfirmWrite
        {
            get
            {
                return isConfirmWrite;
            }
            // Setting true does two things. It stores the flag that Page_NeedWrite_FileRecord
            // checks before adding a confirm packet after each write, and it sends one confirm
            // packet at once. Setting false only clears the flag.
            set
            {
                isConfirmWrite = value;

                // The check reads the field just assigned, so the packet goes out on every true
                // assignment, including repeated ones.
                if (isConfirmWrite)
                {
                    // Byte layout: device address Addres, the byte 0x06, a zero high byte and
                    // DEF_CONFIRM as a two-byte register number, then the WriteType.WRITE value
                    // split high byte first. For a value of 0x0102 the last two bytes would be
                    // 0x01 then 0x02.
                    AddPackToList(GeneratePack(new byte[] { Addres, 0x06, 0x00, S300.DEF_CONFIRM, (byte)((int)WriteType.WRITE >> 8), (byte)((int)WriteType.WRITE & 0xFF) }));
                    // Queue first, then StartSend. Every sending method in this class part uses
                    // this order.
                    StartSend();
                }
            }
        }
        /// <summary>
        /// Включить выключить опрос страницк перезагрузки
        /// </summary>
        public bool IsConfirmReload
        {
            get
            {
                return isConfirmReload;
            }

            // Mirrors IsConfirmWrite for reloads. True stores the flag checked by
            // Page_NeedWrite_FileRecord_Reload and immediately sends one confirm packet carrying
            // WriteType.RELOAD. False only clears the flag.
            set
            {
                isConfirmReload = value;

                if (isConfirmReload)
                {
                    // Same layout as the confirm-write packet. Only the last two bytes differ:
                    // they hold the WriteType.RELOAD value, high byte first.
                    AddPackToList(GeneratePack(new byte[] { Addres, 0x06, 0x00, S300.DEF_CONFIRM, (byte)((int)WriteType.RELOAD >> 8), (byte)((int)WriteType.RELOAD & 0xFF) }));
                    StartSend();
                }
            }
        }
        #endregion
        #endregion

        #region Сортировка регистров по актуальнм параметрам

        #region Харт

        /// <summary>
        /// Измененине настроек первого слота при выборе Харт точек
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void HART_MultiPoint1_Changed(object sender, object value)
        {
            // Handles the first slot's HART multipoint mask register. Each of its low 8 bits
            // decides, per point, whether that point's page or its plain register is shown. The
            // sender must be a TRegister_Simply. The value argument is ignored, and the mask is
            // read from the register itself.
            TRegister_Simply regMultiPoint = sender as TRegister_Simply;
            ushort byteMUltiPoint = (ushort)regMultiPoint.Value;

            // Exactly 8 points are processed, so hart_multipoint_pages1 and hart_multipoint_regs1
            // must each hold at least 8 entries.
            for (int i = 0; i < 8; i++)
            {
                // Bit i of the mask is point i's state. For example, mask 0x05 sets points 0 and 2
                // and clears the rest.
                bool state = (byteMUltiPoint & (1 << i)) > 0;
                // With this override an analog-output slot never shows pages; its visible points
                // always show their plain register.
                if (SLOT_L == SLOTTYPE.AOh) state = false; //для аналоговго выхода всегда считаем 0

                // Points start hidden. An AIh slot shows all 8, because i < 8 always holds inside
                // this loop. AOh and AIh4 slots show only points 0 to 3. Any other slot type hides
                // every point.
                bool ishidden = true;
                if ((SLOT_L == SLOTTYPE.AIh) && (i < 8)) ishidden = false;
                else if (((SLOT_L == SLOTTYPE.AOh) || (SLOT_L == SLOTTYPE.AIh4)) && (i < 4)) ishidden = false;

                // Page and register are complementary. A visible point shows its page when its bit
                // is set and its register when the bit is clear, and ishidden hides both. Trace
                // for AIh with mask 0x05: point 2 shows the page, point 1 shows the register. On
                // an AIh4 slot, point 5 hides both.
                hart_multipoint_pages1[i].IsHidden = (!state) | ishidden;
                // The | on bools is the non-short-circuit OR; the result is the same as with ||,
                // and both operands are cheap.
                hart_multipoint_regs1[i].IsHidden = (state) | ishidden;
            }
        }

        /// <summary>
        /// Измененине настроек второго слота при выборе Харт точек
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void HART_MultiPoint2_Changed(object sender, object value)
        {
            // Second-slot twin of HART_MultiPoint1_Changed. It uses the same bit logic, keyed on
            // SLOT_R, and writes hart_multipoint_pages2 and hart_multipoint_regs2.
            TRegister_Simply regMultiPoint = sender as TRegister_Simply;
            ushort byteMUltiPoint = (ushort)regMultiPoint.Value;

            for (int i = 0; i < 8; i++)
            {
                bool state = (byteMUltiPoint & (1 << i)) > 0;
                // As in the first slot, an AOh second slot reads every bit as clear, so its
                // visible points show registers only.
                if (SLOT_R == SLOTTYPE.AOh) state = false; //для аналоговго выхода всегда считаем 0

                bool ishidden = true;
                // Visibility rule as in the first slot: all 8 points for AIh, points 0 to 3 for
                // AOh and AIh4, none otherwise.
                if ((SLOT_R == SLOTTYPE.AIh) && (i < 8)) ishidden = false;
                else if (((SLOT_R == SLOTTYPE.AOh) || (SLOT_R == SLOTTYPE.AIh4)) && (i < 4)) ishidden = false;

                // Both target arrays for the second slot must hold at least 8 entries, because
                // every index 0 to 7 is written.
                hart_multipoint_pages2[i].IsHidden = (!state) | ishidden;
                hart_multipoint_regs2[i].IsHidden = (state) | ishidden;
            }
        }
        #endregion

        #region Автодиапазонирование для TC 
        /// <summary>
        /// Изменение диапазончков в случае изменения типа термоэлектрического
        /// преобразователя в первом слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SL_TC_ChangeDiapasone(object sender, object value)
        {
            // Handles a first-slot thermocouple channel type register. When IsAutoDiapasoned is
            // false the min/max registers are left as they are, so any range the user set by hand
            // is kept.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            // The min/max registers are looked up on the sender's own Page, so a type register and
            // its range registers must sit on the same page.
            IPage page = reg.Page as IPage;

            // The channel index is the distance from the channel-0 type register, which requires
            // consecutive type registers per channel. Offset LUA_CHN_0_TYPE + 2 gives channel 2.
            uint Channel = (uint)(reg.Offset - (uint)Registers.LUA_CHN_0_TYPE);
            // value must be a boxed ushort. The cast is an unboxing, so a boxed int throws
            // InvalidCastException.
            ushort Type = (ushort)value;

            // Range registers use a stride of 4 per channel. For channel 2, reg_min is
            // LUA_3TC_15_MIN + 8 and reg_max is LUA_3TC_15_MAX + 8.
            uint reg_min = (uint)((uint)Registers.LUA_3TC_15_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.LUA_3TC_15_MAX + (Channel * 4));

            // Each known type code writes a fixed min/max pair as floats. Codes outside 0 to 12
            // match no case and leave both registers unchanged. The registers found at reg_min and
            // reg_max must be TRegister_Mega, or the as-cast yields null before Value is set.
            switch (Type)
            {
                // Codes 0 and 1 share the range 0 to 1760.
                case 0: //B                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1760;
                    break;
                case 1: //E
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1760;
                    break;
                case 2: //J
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(250);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1820);
                    break;
                case 3: //K
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1200);
                    break;
                case 4: //L 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(400);
                    break;
                case 5: //N
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1000);
                    break;
                case 6: //R                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1370);
                    break;
                case 7: //S
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1300);
                    break;
                case 8: //T                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(2450);
                    break;
                case 9: //M_0
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1800);
                    break;
                case 10: //M_1
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1800);
                    break;
                case 11: //A1
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(800);
                    break;
                // Code 12 is the only millivolt entry in this table, with range -20 to 200. The
                // header handler picks the mV unit separately, by comparing with
                // DEF_PASSPORT_R_FL_CHT.
                case 12: //Милливольты
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
            }
        }
        /// <summary>
        /// Изменение диапазончков в случае изменения типа термоэлектрического
        /// преобразователя во втором слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SR_TC_ChangeDiapasone(object sender, object value)
        {
            // Second-slot twin of S300_SL_TC_ChangeDiapasone, with the same type table. Offsets
            // are taken from RUA_CHN_0_TYPE and RUA_3TC_31_MIN/MAX instead.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset RUA_CHN_0_TYPE + 1 gives channel 1.
            uint Channel = (uint)(reg.Offset - (uint)Registers.RUA_CHN_0_TYPE);
            ushort Type = (ushort)value;

            // The stride is 4 here too, so channel 1 writes RUA_3TC_31_MIN + 4 and RUA_3TC_31_MAX
            // + 4.
            uint reg_min = (uint)((uint)Registers.RUA_3TC_31_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.RUA_3TC_31_MAX + (Channel * 4));

            // The values match the first-slot table case for case, so a change to one table
            // normally needs the same change in the other.
            switch (Type)
            {
                case 0: //B                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1760;
                    break;
                case 1: //E
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1760;
                    break;
                case 2: //J
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(250);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1820);
                    break;
                case 3: //K
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1200);
                    break;
                case 4: //L 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(400);
                    break;
                case 5: //N
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1000);
                    break;
                case 6: //R                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1370);
                    break;
                case 7: //S
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1300);
                    break;
                case 8: //T                    
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(2450);
                    break;
                case 9: //M_0
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1800);
                    break;
                case 10: //M_1
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(1800);
                    break;
                case 11: //A1
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-100);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(800);
                    break;
                case 12: //Милливольты
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
            }
        }
        #endregion

        #region Автодиапазонирование для AO
        /// <summary>
        /// Изменение диапазончков в случае изменения типа аналогового вывода
        /// в первом слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SL_AO_ChangeDiapasone(object sender, object value)
        {
            // Handles a first-slot analog output type register. It returns at once when automatic
            // ranging is off.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset LCT_CHN_0_TYPE + 1 is channel 1, whose range registers are LCT_3AO_09_MIN + 4
            // and LCT_3AO_09_MAX + 4.
            uint Channel = (uint)(reg.Offset - (uint)Registers.LCT_CHN_0_TYPE);
            ushort Type = (ushort)value;

            uint reg_min = (uint)((uint)Registers.LCT_3AO_09_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.LCT_3AO_09_MAX + (Channel * 4));

            // Only codes 0 to 2 are known here. Codes 0 and 1 give 4 to 20, and code 2 gives 0 to
            // 10; code 2 is also the one ChangeChannelHeader_AO_SL labels in volts. Any other
            // code, 3 included, leaves the range as it was.
            switch (Type)
            {
                case 0:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)4;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)20;
                    break;
                case 1:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)4;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)20;
                    break;
                case 2:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)10;
                    break;
            }
        }
        /// <summary>
        /// Изменение диапазончков в случае изменения типа аналогового вывода
        /// во втором слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SR_AO_ChangeDiapasone(object sender, object value)
        {
            // Handles a second-slot analog output type register. Unlike the first slot it knows
            // four codes: 0 and 1 give 0 to 20, 2 gives 0 to 10 and 3 gives 4 to 20.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset RCT_CHN_0_TYPE + 2 is channel 2, which writes RCT_3AO_09_MIN + 8 and
            // RCT_3AO_09_MAX + 8.
            uint Channel = (uint)(reg.Offset - (uint)Registers.RCT_CHN_0_TYPE);
            ushort Type = (ushort)value;

            uint reg_min = (uint)((uint)Registers.RCT_3AO_09_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.RCT_3AO_09_MAX + (Channel * 4));

            // The same code can produce different ranges per slot. For example, code 0 gives 4 to
            // 20 in the first slot but 0 to 20 here.
            switch (Type)
            {
                case 0:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)20;
                    break;
                case 1:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)20;
                    break;
                case 2:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)10;
                    break;
                case 3:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)4;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)20;
                    break;
            }
        }
        #endregion

        #region Автодиапазонирование для AI
        /// <summary>
        /// Изменение диапазончков в случае изменения типа аналогового ввода
        /// в первом слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SL_AI_ChangeDiapasone(object sender, object value)
        {
            // Handles a first-slot analog input type register. Its codes cover the 0x00xx group
            // and the 0x01xx and 0x02xx groups on the same channels.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset LCA_CHN_0_TYPE + 3 is channel 3, so reg_min becomes LCA_3AI_14_MIN + 12.
            uint Channel = (uint)(reg.Offset - (uint)Registers.LCA_CHN_0_TYPE);
            ushort Type = (ushort)value;

            uint reg_min = (uint)((uint)Registers.LCA_3AI_14_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.LCA_3AI_14_MAX + (Channel * 4));

            // The high byte of the code picks the group. Listed codes are 0x0000 to 0x0004,
            // 0x0100, 0x0102, 0x0103 and 0x0200 to 0x0204. Every other code, such as 0x0101 or
            // 0x0005, leaves the range unchanged.
            switch (Type)
            {   //У нас типы TC и AI на одних и тех же каналах
                #region TC
                // Ranges in the 0x00xx group: 0x0000 is -1000 to 1000, 0x0001 is 0 to 1000, 0x0002
                // is -5 to 5, 0x0003 is 0 to 10 and 0x0004 is -10 to 10. The header handler labels
                // the first two mV and the rest V.
                case (ushort)0x0000:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-1000);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1000;
                    break;
                case (ushort)0x0001:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1000;
                    break;
                case (ushort)0x0002:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-5);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;
                case (ushort)0x0003:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(10);
                    break;
                case (ushort)0x0004:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-10);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(10);
                    break;
                    #endregion
                    #region AI
                // 0x0100 and 0x0200 both give 0 to 5. Only the 0x02xx group has the two bipolar
                // ranges, 0x0201 (-5 to 5) and 0x0204 (-20 to 20).
                case (ushort)0x0100: // 1  начало диапазона 0 мА, конец диапазона 5 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;

                case (ushort)0x0102: // 2 начало диапазона 0 мА, конец диапазона 20 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0103: // 3 начало диапазона 4 мА, конец диапазона 20 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(4);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0200: // 1 начало диапазона 0 мА, конец диапазона 5 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;
                case (ushort)0x0201: // 1 начало диапазона -5 мА, конец диапазона 5 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-5);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;

                case (ushort)0x0202: // 2 начало диапазона 0 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0203: // 3 начало диапазона 4 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(4);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0204: // 4 начало диапазона -20 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;
                    #endregion

            }
        }
        /// <summary>
        /// Изменение диапазончков в случае изменения типа аналогового ввода
        /// во втором слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SR_AI_ChangeDiapasone(object sender, object value)
        {
            // Second-slot twin of S300_SL_AI_ChangeDiapasone, with identical codes and ranges.
            // Offsets are taken from RCA_CHN_0_TYPE and RCA_3AI_30_MIN/MAX.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset RCA_CHN_0_TYPE + 1 is channel 1.
            uint Channel = (uint)(reg.Offset - (uint)Registers.RCA_CHN_0_TYPE);
            ushort Type = (ushort)value;

            // With the stride of 4, channel 1 writes RCA_3AI_30_MIN + 4 and RCA_3AI_30_MAX + 4.
            uint reg_min = (uint)((uint)Registers.RCA_3AI_30_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.RCA_3AI_30_MAX + (Channel * 4));

            // Unlisted codes, including 0x0101, 0x0005 and 0x0006, write nothing.
            switch (Type)
            {   //У нас типы TC и AI на одних и тех же каналах
                #region TC
                case (ushort)0x0000:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-1000);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1000;
                    break;
                case (ushort)0x0001:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)1000;
                    break;
                case (ushort)0x0002:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-5);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;
                case (ushort)0x0003:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(10);
                    break;
                case (ushort)0x0004:
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-10);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(10);
                    break;
                #endregion
                #region AI
                case (ushort)0x0100: // 1  начало диапазона 0 мА, конец диапазона 5 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;

                case (ushort)0x0102: // 2 начало диапазона 0 мА, конец диапазона 20 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0103: // 3 начало диапазона 4 мА, конец диапазона 20 мА
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(4);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0200: // 1 начало диапазона 0 мА, конец диапазона 5 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;
                case (ushort)0x0201: // 1 начало диапазона -5 мА, конец диапазона 5 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-5);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(5);
                    break;

                case (ushort)0x0202: // 2 начало диапазона 0 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(0);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0203: // 3 начало диапазона 4 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(4);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;

                case (ushort)0x0204: // 4 начало диапазона -20 мА, конец диапазона 20 мА 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-20);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(20);
                    break;
                    #endregion

            }
        }
        #endregion

        #region Автодиапазонирование для RTD
        /// <summary>
        /// Изменение диапазончков в случае изменения типа термометра сопротивления
        /// в первом слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SL_RTD_ChangeDiapasone(object sender, object value)
        {
            // Handles a first-slot resistance thermometer type register. It writes nothing while
            // IsAutoDiapasoned is false.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset LRT_CHN_0_TYPE + 2 is channel 2, whose range registers are LRT_3RT_11_MIN + 8
            // and LRT_3RT_11_MAX + 8.
            uint Channel = (uint)(reg.Offset - (uint)Registers.LRT_CHN_0_TYPE);
            ushort Type = (ushort)value;

            uint reg_min = (uint)((uint)Registers.LRT_3RT_11_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.LRT_3RT_11_MAX + (Channel * 4));

            // Codes come in groups that share one range: 0 to 5 give -200 to 850, 6 and 7 give -50
            // to 200, 8 and 9 give -180 to 200, and 10 and 11 give -60 to 180. Codes 12 to 16 each
            // have their own range, and codes above 16 leave the range untouched.
            switch (Type)
            {
                case 0: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 1: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 2: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;

                case 3: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 4: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 5: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;

                case 6: //М 50;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
                case 7: //М 50;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;

                case 8: //М 100;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-180);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
                case 9: //М 100;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-180);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;

                case 10://М 100 (γ=0.00391) 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;
                case 11: //М 100 (γ=0.00391)
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;

                case 12: // M500
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;
                case 13: //Cu50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(650);
                    break;
                case 14: //ТСП «Pt 100-ОСВН-3.850»
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(250);
                    break;
                // Codes 15 and 16 are the resistance ranges, 0 to 400 and 0 to 4000.
                // ChangeChannelHeader_RTD_SL tests the same two codes to label the channel in
                // ohms, so both places must change together.
                case 15: // Ом 400
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)400;
                    break;
                case 16: // Ом 4000
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)4000;
                    break;

            }
        }
        /// <summary>
        /// Изменение диапазончков в случае изменения типа термометра сопротивления
        /// во втором слоте
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        private void S300_SR_RTD_ChangeDiapasone(object sender, object value)
        {
            // Second-slot twin of S300_SL_RTD_ChangeDiapasone. Offsets are taken from
            // RRT_CHN_0_TYPE and RRT_3RT_27_MIN/MAX.
            if (!IsAutoDiapasoned) return;

            TRegister_Simply reg = sender as TRegister_Simply;
            IPage page = reg.Page as IPage;

            // Offset RRT_CHN_0_TYPE + 1 is channel 1.
            uint Channel = (uint)(reg.Offset - (uint)Registers.RRT_CHN_0_TYPE);
            ushort Type = (ushort)value;

            // The stride is 4, so channel 1 writes RRT_3RT_27_MAX + 4.
            uint reg_min = (uint)((uint)Registers.RRT_3RT_27_MIN + (Channel * 4));
            uint reg_max = (uint)((uint)Registers.RRT_3RT_27_MAX + (Channel * 4));

            // Groups and ranges are identical to the first-slot table, and codes above 16 also
            // write nothing here.
            switch (Type)
            {
                case 0: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 1: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 2: //П 50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;

                case 3: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 4: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;
                case 5: //П 100
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)850;
                    break;

                case 6: //М 50;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
                case 7: //М 50;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;

                case 8: //М 100;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-180);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;
                case 9: //М 100;
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-180);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(200);
                    break;

                case 10://М 100 (γ=0.00391) 
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;
                case 11: //М 100 (γ=0.00391)
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;

                case 12: // M500
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-50);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(180);
                    break;
                case 13: //Cu50
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-200);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(650);
                    break;
                case 14: //ТСП «Pt 100-ОСВН-3.850»
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)(-60);
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)(250);
                    break;
                case 15: // Ом 400
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)400;
                    break;
                case 16: // Ом 4000
                    (page.Registers[reg_min] as TRegister_Mega).Value = (float)0;
                    (page.Registers[reg_max] as TRegister_Mega).Value = (float)4000;
                    break;

            }
        }
        #endregion

        #region Авто сокрытие нулей
        /// <summary>
        /// Метод слежения за нулевыми значениями регистров авариий
        /// Создан во избежании изменения уже работающих форм
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void alarm_OnValueReaded(object sender, object value)
        {
            // Makes an alarm register visible only while it is active. Convert.ToInt32 turns a
            // null value into 0 and throws OverflowException for numbers outside the int range,
            // for example a uint above int.MaxValue.
            int val = Convert.ToInt32(value);
            // The sender must implement IRegisterVision; otherwise reg is null and setting its
            // flags fails.
            var reg = sender as IRegisterVision;
            // Value 3 gives IsHidden false and IsAlarm true. Value 0 or null gives IsHidden true
            // and IsAlarm false.
            if (val == 0)
            {
                reg.IsHidden = true;
                reg.IsAlarm = false;
            }
            else
            {
                reg.IsHidden = false;
                reg.IsAlarm = true;
            }
        }
        #endregion

        #region Заголовоки каналов TC
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Термоэлектрический преобразователь первого слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_TC_SL(object sender, object value)
        {
            // Everything sits in a try with an empty catch. An unconvertible value or a channel
            // index outside regvalues_sl therefore leaves the header unchanged and raises nothing.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // This is the same base the first-slot TC range handler uses. The result indexes
                // regvalues_sl directly, so the slot's first channel must be entry 0 of that list.
                uint iChannel = offset - (uint)(Registers.LUA_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Only the code DEF_PASSPORT_R_FL_CHT is labelled in millivolts. Every other code
                // gets degrees Celsius, written with the degree sign \x00B0.
                if (val == DEF_PASSPORT_R_FL_CHT) measure = ", мВ";
                else measure = ", \x00B0" + "C";

                // The header is "TC-", the 1-based channel number and the unit. Channel index 0
                // with a Celsius type gives "TC-1, °C".
                regvalues_sl[(int)iChannel].Header = "TC" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Термоэлектрический преобразователь второго слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_TC_SR(object sender, object value)
        {
            // Second-slot twin of ChangeChannelHeader_TC_SL. Errors are swallowed the same way.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index is measured from RUA_CHN_0_TYPE and must fall inside regvalues_sr.
                uint iChannel = offset - (uint)(Registers.RUA_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                if (val == DEF_PASSPORT_R_FL_CHT) measure = ", мВ";
                else measure = ", \x00B0" + "C";

                // Offset RUA_CHN_0_TYPE + 1 with a Celsius type gives "TC-2, °C" on regvalues_sr
                // entry 1.
                regvalues_sr[(int)iChannel].Header = "TC" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        #endregion

        #region Заголовоки каналов RTD
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Термометр сопротивления первого слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_RTD_SL(object sender, object value)
        {
            // Labels a first-slot resistance thermometer channel. Any exception leaves the header
            // as it was.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index counts from LRT_CHN_0_TYPE, the same base the RTD range handler uses.
                uint iChannel = offset - (uint)(Registers.LRT_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Codes 15 and 16 are labelled in ohms. All other codes, including ones the range
                // handler does not know, are labelled Celsius.
                if (val == 15 || val == 16) measure = ", Ом";
                else measure = ", \x00B0" + "C";

                // Offset LRT_CHN_0_TYPE + 2 with code 16 gives "RTD-3, Ом".
                regvalues_sl[(int)iChannel].Header = "RTD" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Термометр сопротивления второго слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_RTD_SR(object sender, object value)
        {
            // Second-slot twin of ChangeChannelHeader_RTD_SL, writing into regvalues_sr.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                uint iChannel = offset - (uint)(Registers.RRT_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Same unit rule as the first slot: 15 and 16 are ohms, everything else is
                // Celsius.
                if (val == 15 || val == 16) measure = ", Ом";
                else measure = ", \x00B0" + "C";

                // Code 5 on channel index 0 gives "RTD-1, °C".
                regvalues_sr[(int)iChannel].Header = "RTD" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        #endregion

        #region Заголовоки каналов AI
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Аналоговй ввод первого слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_AI_SL(object sender, object value)
        {
            // Labels a first-slot analog input channel. A failure anywhere inside leaves the
            // header unchanged.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index counts from LCA_CHN_0_TYPE, as in the AI range handler.
                uint iChannel = offset - (uint)(Registers.LCA_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Codes 0x0000, 0x0001, 0x0005 and 0x0006 get mV, and 0x0002 to 0x0004 get V.
                // Every listed 0x01xx or 0x02xx code gets mA. An unlisted code such as 0x0101
                // keeps measure empty, so the header has no unit, e.g. "AI-2".
                switch (val)
                {
                    #region TC
                    case (ushort)0x0000:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0001:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0002:
                        measure = ", В";
                        break;
                    case (ushort)0x0003:
                        measure = ", В";
                        break;
                    case (ushort)0x0004:
                        measure = ", В";
                        break;
                    case (ushort)0x0005:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0006:
                        measure = ", мВ";
                        break;
                    #endregion

                    #region AI
                    case (ushort)0x0100:
                        measure = ", мА";
                        break;
                    case (ushort)0x0102:
                        measure = ", мА";
                        break;
                    case (ushort)0x0103:
                        measure = ", мА";
                        break;
                    case (ushort)0x0200:
                        measure = ", мА";
                        break;
                    case (ushort)0x0201:
                        measure = ", мА";
                        break;
                    case (ushort)0x0202:
                        measure = ", мА";
                        break;
                    case (ushort)0x0203:
                        measure = ", мА";
                        break;
                    case (ushort)0x0204:
                        measure = ", мА";
                        break;
                    #endregion
                }

                // The TC, RTD and AO header handlers of this slot write the same regvalues_sl
                // entries. Whichever of them runs last sets the header.
                regvalues_sl[(int)iChannel].Header = "AI" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Аналоговй ввод второго слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_AI_SR(object sender, object value)
        {
            // Second-slot twin of ChangeChannelHeader_AI_SL, writing into regvalues_sr.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index counts from RCA_CHN_0_TYPE.
                uint iChannel = offset - (uint)(Registers.RCA_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Same code-to-unit table as the first slot; unlisted codes produce a header
                // without a unit.
                switch (val)
                {
                    #region TC
                    case (ushort)0x0000:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0001:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0002:
                        measure = ", В";
                        break;
                    case (ushort)0x0003:
                        measure = ", В";
                        break;
                    case (ushort)0x0004:
                        measure = ", В";
                        break;
                    case (ushort)0x0005:
                        measure = ", мВ";
                        break;
                    case (ushort)0x0006:
                        measure = ", мВ";
                        break;
                    #endregion

                    #region AI
                    case (ushort)0x0100:
                        measure = ", мА";
                        break;
                    case (ushort)0x0102:
                        measure = ", мА";
                        break;
                    case (ushort)0x0103:
                        measure = ", мА";
                        break;
                    case (ushort)0x0200:
                        measure = ", мА";
                        break;
                    case (ushort)0x0201:
                        measure = ", мА";
                        break;
                    case (ushort)0x0202:
                        measure = ", мА";
                        break;
                    case (ushort)0x0203:
                        measure = ", мА";
                        break;
                    case (ushort)0x0204:
                        measure = ", мА";
                        break;
                    #endregion
                }

                // Offset RCA_CHN_0_TYPE + 1 with code 0x0203 gives "AI-2, мА".
                regvalues_sr[(int)iChannel].Header = "AI" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        #endregion

        #region Заголовоки каналов AO
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Аналоговой вывод первого слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_AO_SL(object sender, object value)
        {
            // Labels a first-slot analog output channel. Exceptions are swallowed and leave the
            // header unchanged.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index counts from LCT_CHN_0_TYPE, as in the AO range handler.
                uint iChannel = offset - (uint)(Registers.LCT_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Only code 0x0002 is labelled in volts, matching the 0 to 10 range the range
                // handlers give it. All other codes are labelled mA.
                if (val == 0x0002) measure = ", В";
                else measure = ", мА";

                // Channel index 1 with code 0x0002 gives "AO-2, В".
                regvalues_sl[(int)iChannel].Header = "AO" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        /// <summary>
        /// Метод изменения надписи в процессе смены типа конфигурации
        /// Аналоговой вывод второго слота
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="value"></param>
        void ChangeChannelHeader_AO_SR(object sender, object value)
        {
            // Second-slot twin of ChangeChannelHeader_AO_SL, writing into regvalues_sr.
            try
            {
                //Определяем регистр отправителя сообщения
                IRegisterVision reg = sender as IRegisterVision;
                //Проверяем не пустой ли  он
                if (reg == null) return;
                //Считываем адрес. По нему будем определять номер канала
                uint offset = reg.Offset;
                //Считываем не пустое значние
                ushort val = Convert.ToUInt16(value);

                // The index counts from RCT_CHN_0_TYPE.
                uint iChannel = offset - (uint)(Registers.RCT_CHN_0_TYPE);
                //Переменная обозначающая единицу измерения
                string measure = "";

                // Code 3, which the second-slot range handler maps to 4 to 20, falls into the mA
                // branch.
                if (val == 0x0002) measure = ", В";
                else measure = ", мА";

                // Code 0 on channel index 0 gives "AO-1, мА".
                regvalues_sr[(int)iChannel].Header = "AO" + "-" + (iChannel + 1).ToString() + measure;
            }
            catch { }
        }
        #endregion

        #region Сокрытие нулевых активных связей
        /// <summary>
        /// Hides a register whose value is zero and shows it otherwise. The width of the conversion
        /// follows the register's ValueType, so a 32-bit value is compared whole rather than
        /// truncated.
        /// </summary>
        private void AutoHideZeroRegister(object sender, object value)
        {
            IRegisterVision reg = sender as IRegisterVision;
            // A sender that is not an IRegisterVision ends the call without any change.
            if (reg == null) return;

            // Any ValueType other than UInt32 goes through the 16-bit branch.
            if (reg.ValueType == ERegValueType.UInt32)
            {
                UInt32 val = Convert.ToUInt32(value);
                // A null value converts to 0 and hides the register.
                reg.IsHidden = val == 0;
            }
            else
            {
                UInt16 val = Convert.ToUInt16(value);
                // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535, e.g.
                // 70000 on a register not typed UInt32.
                reg.IsHidden = val == 0;
            }
        }
        #endregion
        #endregion

        #region Варианты опросов для S300
        /// <summary>
        /// Перезаписать регистры
        /// </summary>
        public void WritePreCalibration()
        {
            // Queues a single confirm packet with WriteType.CALIBR in its last two bytes, in the
            // same layout as the IsConfirmWrite packet. This does not depend on isConfirmWrite or
            // isConfirmReload.
            AddPackToList(GeneratePack(new byte[] { Addres, 0x06, 0x00, S300.DEF_CONFIRM, (byte)((int)WriteType.CALIBR >> 8), (byte)((int)WriteType.CALIBR & 0xFF) }));

            // This is the only send in the method, so nothing else is queued with the calibration
            // request.
            StartSend();
        }
        /// <summary>
        /// Послать пакет с информацией о том что нужно считать регистры
        /// файловой записи
        /// </summary>
        /// <param name="fileNumber"></param>
        /// <param name="recordNumber"></param>
        void Page_NeedRead_FileRecord(ushort fileNumber, ushort recordNumber,byte function, ushort offset, ushort count_regs)
        {
            //Количество байт для байта длинны
            byte byteCount = (byte)7;

            //Совмещаем все в один массив
            Pack p = GeneratePack(new byte[] { Addres,
                                               function,
                                               byteCount,
                                               0x06,
                                               (byte)(fileNumber >> 8),
                                               (byte)(fileNumber & 0xFF),
                                               (byte)(recordNumber >> 8),
                                               (byte)(recordNumber & 0xFF),
                                               (byte)(count_regs >> 8),
                                               (byte)((count_regs & 0xFF))
                                               });
            // Request layout: Addres, function, byteCount, the byte 0x06, then fileNumber,
            // recordNumber and count_regs, each high byte first. byteCount is fixed at 7 because
            // it counts the bytes after it: one for 0x06 and two for each of the three 16-bit
            // fields. fileNumber 1, recordNumber 0x0010 and count_regs 4 end in 0x06, 0x00, 0x01,
            // 0x00, 0x10, 0x00, 0x04.
            AddPackToList(p);

            // No confirmation packet follows a read, unlike the two write methods.
            StartSend();
        }
        /// <summary>
        /// Послать пакет с информацией о том что нужно записать регистры
        /// файловой записи
        /// </summary>
        /// <param name="fileNumber"></param>
        /// <param name="recordNumber"></param>
        void Page_NeedWrite_FileRecord(ushort fileNumber, ushort recordNumber, byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            //Количество байт для байта длинны
            byte byteCount = (byte)((7) + buffer.Length);

            // byteCount above is 7 plus buffer.Length; a 4-byte buffer gives 11, covering the 7
            // header bytes and the data. buffer must be non-null. The byte cast keeps only the low
            // 8 bits, so the count is exact only while buffer holds at most 248 bytes.
            List<byte> lstBytes = new List<byte>();

            // The header is the same as in the read request; only byteCount differs.
            lstBytes.AddRange(new byte[] { Addres,
                                            function,
                                            byteCount,
                                            0x06,
                                            (byte)(fileNumber >> 8),
                                            (byte)(fileNumber & 0xFF),
                                            (byte)(recordNumber >> 8),
                                            (byte)(recordNumber & 0xFF),
                                            (byte)(count_regs >> 8),
                                            (byte)((count_regs & 0xFF))});
            // The data bytes follow the header in the order given, without reordering.
            lstBytes.AddRange(buffer);

            //Совмещаем все в один массив
            Pack p = GeneratePack(lstBytes.ToArray());
            // The data packet is queued before the optional confirmation, so the confirmation
            // always follows the write it belongs to.
            AddPackToList(p);

            // With IsConfirmWrite true, a confirm-write packet identical to the one the
            // IsConfirmWrite setter sends is added right after the data.
            if(IsConfirmWrite)
                AddPackToList(GeneratePack(new byte[] { Addres, 0x06, 0x00, S300.DEF_CONFIRM, (byte)((int)WriteType.WRITE >> 8), (byte)((int)WriteType.WRITE & 0xFF) }));
            
            // StartSend runs once for both queued packets.
            StartSend();
        }
        /// <summary>
        /// Послать пакет с информацией о том что нужно записать регистры
        /// файловой записи - конфигурация устройства
        /// </summary>
        /// <param name="fileNumber"></param>
        /// <param name="recordNumber"></param>
        void Page_NeedWrite_FileRecord_Reload(ushort fileNumber, ushort recordNumber,  byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            //Количество байт для байта длинны
            byte byteCount = (byte)((7) + buffer.Length);

            // Same framing as Page_NeedWrite_FileRecord: byteCount counts the 7 header bytes plus
            // the buffer, with the same 248-byte limit for an exact count.
            List<byte> lstBytes = new List<byte>();

            lstBytes.AddRange(new byte[] { Addres,
                                            function,
                                            byteCount,
                                            0x06,
                                            (byte)(fileNumber >> 8),
                                            (byte)(fileNumber & 0xFF),
                                            (byte)(recordNumber >> 8),
                                            (byte)(recordNumber & 0xFF),
                                            (byte)(count_regs >> 8),
                                            (byte)((count_regs & 0xFF))});
            // The buffer is appended after the header, as in the plain write.
            lstBytes.AddRange(buffer);

            //Совмещаем все в один массив
            Pack p = GeneratePack(lstBytes.ToArray());
            // The data packet goes into the queue ahead of any reload confirmation.
            AddPackToList(p);

            // This is the only difference from Page_NeedWrite_FileRecord. The check uses
            // IsConfirmReload, and the added packet carries WriteType.RELOAD.
            if (IsConfirmReload)
                AddPackToList(GeneratePack(new byte[] { Addres, 0x06, 0x00, S300.DEF_CONFIRM, (byte)((int)WriteType.RELOAD >> 8), (byte)((int)WriteType.RELOAD & 0xFF) }));
            
            // One StartSend covers the data packet and, if queued, the reload confirmation.
            StartSend();
        }
        #endregion
    }
}
