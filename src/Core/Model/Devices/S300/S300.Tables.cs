/*
 * Builds the S300 controller's register pages from the board types fitted in the left and right
 * slots (SLOT_L, SLOT_R). NewPage, AddSimply, AddMega, AddBits and AddChannelType each create a
 * page or register, key it by its offset in the page's Registers and return it for further setup.
 * CreateTables first makes the shared identification, passport, status and interface pages. Then,
 * for each slot that has channels, it adds channel, configuration, HART and calibration pages
 * sized by ChannelsCount and CalibrCount. Along the way it fills the per-slot lists, page indexes
 * and handler subscriptions that the header, footer and periodic reading use afterwards.
 */
using System;
using System.Collections.Generic;
using BelriZa.Core.Model.Devices.Base;
using BelriZa.Core.View.S100;
using BelriZa.Core.View.S300;

namespace BelriZa.Core.Model.Devices.S300
{
    public partial class S300 : Driver, IDevice
    {
        #region Registers
        /// <summary>
        /// Имена регистров каналов: тип канала, минимум и максимум диапазона (шаг 4 регистра на канал)
        /// </summary>
        private enum Registers
        {
            /// <summary>
            /// Each member takes the value of a board constant, so casting a Registers member gives
            /// the same register address as the matching DEF constant.
            /// </summary>
            LUA_CHN_0_TYPE = DEF1_TC_F_CHTYPE, LUA_3TC_15_MIN = DEF1_TC_F_MINIMUM, LUA_3TC_15_MAX = DEF1_TC_F_MAXIMUM,
            RUA_CHN_0_TYPE = DEF2_TC_F_CHTYPE, RUA_3TC_31_MIN = DEF2_TC_F_MINIMUM, RUA_3TC_31_MAX = DEF2_TC_F_MAXIMUM,
            LCT_CHN_0_TYPE = DEF1_AO_F_CHTYPE, LCT_3AO_09_MIN = DEF1_AO_F_MINIMUM, LCT_3AO_09_MAX = DEF1_AO_F_MAXIMUM,
            RCT_CHN_0_TYPE = DEF2_AO_F_CHTYPE, RCT_3AO_09_MIN = DEF2_AO_F_MINIMUM, RCT_3AO_09_MAX = DEF2_AO_F_MAXIMUM,
            LCA_CHN_0_TYPE = DEF1_AI_F_CHTYPE, LCA_3AI_14_MIN = DEF1_AI_F_MINIMUM, LCA_3AI_14_MAX = DEF1_AI_F_MAXIMUM,
            RCA_CHN_0_TYPE = DEF2_AI_F_CHTYPE, RCA_3AI_30_MIN = DEF2_AI_F_MINIMUM, RCA_3AI_30_MAX = DEF2_AI_F_MAXIMUM,
            LRT_CHN_0_TYPE = DEF1_RTD_F_CHTYPE, LRT_3RT_11_MIN = DEF1_RTD_F_MINIMUM, LRT_3RT_11_MAX = DEF1_RTD_F_MAXIMUM,
            RRT_CHN_0_TYPE = DEF2_RTD_F_CHTYPE, RRT_3RT_27_MIN = DEF2_RTD_F_MINIMUM, RRT_3RT_27_MAX = DEF2_RTD_F_MAXIMUM
        }
        #endregion

        #region Tables
        /// <summary>
        /// Калибровочные коэффициенты плат: K с начала, B через 64 регистра (по 32 точки), регистры хранения.
        /// Адреса предположены: свободное место после последней константы платы, DEF2 = DEF1 + 500
        /// </summary>
        public const int DEF1_CALIBR_F_COEFS = 500;
        /// <summary>
        /// With at most 32 points the left board uses 500..563 for K and 564..627 for B; the right
        /// board uses 1000..1063 and 1064..1127.
        /// </summary>
        public const int DEF2_CALIBR_F_COEFS = 1000;

        /// <summary>
        /// Число каналов платы
        /// </summary>
        private static int ChannelsCount(SLOTTYPE slot)
        {
            // A slot type that returns 0 here is skipped entirely by CreateTables, so it gets no
            // channel, configuration, HART or calibration pages.
            switch (slot)
            {
                case SLOTTYPE.DI: case SLOTTYPE.DO: return 16;
                case SLOTTYPE.RTD: return 6;
                case SLOTTYPE.RO: case SLOTTYPE.TC: case SLOTTYPE.AI: case SLOTTYPE.AIh: case SLOTTYPE.AO: return 8;
                case SLOTTYPE.AOh: case SLOTTYPE.AIh4: return 4;
                default: return 0;
            }
        }

        /// <summary>
        /// Число точек калибровки платы (каналы на число калибруемых диапазонов, порядок окна калибровки)
        /// </summary>
        private static int CalibrCount(SLOTTYPE slot)
        {
            switch (slot)
            {
                // For RTD, AI and AIh4 the point count differs from the channel count. The
                // largest, 32 points of two registers each, exactly fills the 64 registers between
                // the K block and the B block.
                case SLOTTYPE.RTD: return 12;
                case SLOTTYPE.AI: return 32;
                case SLOTTYPE.AIh4: return 8;
                // Zero points makes CreateTables build no calibration pages for discrete boards.
                case SLOTTYPE.DI: case SLOTTYPE.DO: case SLOTTYPE.RO: return 0;
                // Other analog boards get one point per channel, for example 8 for TC or AO and 4
                // for AOh.
                default: return ChannelsCount(slot);
            }
        }

        private TPage NewPage(byte rFunc, byte wFunc, bool isReadOnly, bool isFactory, string header)
        {
            // Every page made here is wired to Page_NeedRead and appended to pages. Its position
            // in pages is what the periodic index lists and debug_page_index store later.
            TPage page = new TPage(this, rFunc, wFunc, isReadOnly, isFactory, header);
            page.NeedRead += Page_NeedRead;
            pages.Add(page);
            return page;
        }

        private static TRegister_Simply AddSimply(IPage page, int offset, bool isReadOnly, string header, ERegVisionType vision = ERegVisionType.Numeric)
        {
            // A single 16-bit register whose initial value is 0 until the first read.
            TRegister_Simply reg = new TRegister_Simply(page, (uint)offset, isReadOnly, header, ERegValueType.UInt16, (ushort)0, vision);
            page.Registers.Add((uint)offset, reg);
            return reg;
        }

        private static TRegister_Mega AddMega(IPage page, int offset, bool isReadOnly, string header, ERegValueType type, ERegVisionType vision)
        {
            // The initial value matches the value type, so the register holds a correctly typed
            // object before the first read: 0f for Float32, 0u for UInt32, 0ul for UInt64, a
            // 6-byte array for UInt48, and a 12-byte array for every other type, such as the
            // UInt96 MAC.
            object value = (type == ERegValueType.Float32) ? (object)0f : (type == ERegValueType.UInt32) ? (object)0u : (type == ERegValueType.UInt64) ? (object)0ul : new byte[(type == ERegValueType.UInt48) ? 6 : 12];
            TRegister_Mega reg = new TRegister_Mega(page, (uint)offset, isReadOnly, header, type, value, vision);
            page.Registers.Add((uint)offset, reg);
            return reg;
        }

        private static TRegister_Parent AddBits(IPage page, int offset, bool isReadOnly, int count, Func<int, string> header)
        {
            // The bits become children of one parent register at the offset, with child i being
            // bit i. header(i) is called inside this loop, so lambdas that capture an outer loop
            // counter still see its value for the current iteration.
            TRegister_Parent parent = new TRegister_Parent(page, (uint)offset);
            for (int i = 0; i < count; i++)
                parent.AddChild(new TRegister_Child(page, parent, (uint)i, 1, isReadOnly, header(i), ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox)
                    .AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)));
            page.Registers.Add((uint)offset, parent);
            return parent;
        }

        /// <summary>
        /// Тип канала: значения из CHANNELTYPE платы (младшие 12 бит)
        /// </summary>
        private static TRegister_Simply AddChannelType(IPage page, int offset, string header, int kind)
        {
            // Only CHANNELTYPE members whose bits above 12 equal kind are offered, each with its
            // lower 12 bits as the value. For example, a member equal to 0x4003 belongs to kind 4
            // and is offered as 3.
            TRegister_Simply reg = AddSimply(page, offset, false, header, ERegVisionType.ComboBox);
            foreach (CHANNELTYPE type in Enum.GetValues(typeof(CHANNELTYPE)))
                if (((int)type >> 12) == kind) reg.AddComboBoxValue(new ComboBoxValue(UnParceCHANNELTYPE(type), (ushort)((int)type & 0x0FFF)));
            return reg;
        }

        /// <summary>
        /// The array order gives the bit numbers, from bit 0 to bit 10. Its length of 11 sets how
        /// many bits AddBits creates for the module status.
        /// </summary>
        private static readonly string[] status_headers = { "Ошибка канала", "Авария канала", "Превышена температура модуля",
            "Изменены настройки модуля", "Ошибка памяти CPU", "Ошибка АЦП", "Ошибка данных на приёме", "Ошибка коммуникации CRC",
            "Был широковещательный запрос", "Был перерыв питания", "Был сетевой тайм-аут" };

        /// <summary>
        /// Создание страниц и регистров контроллера по установленным платам SLOT_L/SLOT_R
        /// </summary>
        private void CreateTables()
        {
            #region Идентификатор, паспорт
            // Read through input registers with write function 0, so the page is read-only.
            TPage identify = NewPage(Read_Inputs, 0x00, true, false, "Идентификатор");
            // Built directly rather than through AddSimply so that its initial value is the
            // configured SLOTS code instead of 0; the same register is later handed to
            // VHeaderS300.
            TRegister_Simply family = new TRegister_Simply(identify, DEF_TYPE, true, "Тип модуля", ERegValueType.UInt16, (ushort)SLOTS, ERegVisionType.Hex);
            identify.Registers.Add(DEF_TYPE, family);

            // The passport is read as a file record with Modbus function 0x14 through
            // Page_NeedRead_FileRecord, in addition to the Page_NeedRead hook that NewPage
            // attaches.
            TPage passport = NewPage(0x14, 0x00, true, false, "Паспорт");
            passport.SetFileAs(true, 40, 0);
            passport.NeedReadFile += Page_NeedRead_FileRecord;
            AddSimply(passport, DEF_PASSPORT_R_TYPE, true, "Тип модуля", ERegVisionType.Hex);
            AddMega(passport, DEF_PASSPORT_R_FNUM, true, "Заводской номер", ERegValueType.UInt32, ERegVisionType.FNumberUInt32);
            AddSimply(passport, DEF_PASSPORT_R_HWV, true, "Версия платы", ERegVisionType.Hex);
            AddMega(passport, DEF_PASSPORT_R_FWV, true, "Версия ВПО", ERegValueType.UInt32, ERegVisionType.Version);
            AddSimply(passport, DEF_PASSPORT_R_MWV1, true, "Версия метрологической части SL", ERegVisionType.Hex);
            AddSimply(passport, DEF_PASSPORT_R_MWV2, true, "Версия метрологической части SR", ERegVisionType.Hex);
            AddMega(passport, DEF_PASSPORT_R_CRC1, true, "CRC метрологической части SL", ERegValueType.UInt32, ERegVisionType.Hex);
            AddMega(passport, DEF_PASSPORT_R_CRC2, true, "CRC метрологической части SR", ERegValueType.UInt32, ERegVisionType.Hex);

            // Created with new TPage instead of NewPage, so it gets no Page_NeedRead handler. Read
            // function 0 and write function 0x15 make it a write-only factory page served by
            // Page_NeedWrite_FileRecord.
            TPage plates = new TPage(this, 0x00, 0x15, false, true, "Паспорт: запись");
            plates.SetFileAs(true, 40, 0);
            plates.NeedWriteFile += Page_NeedWrite_FileRecord;
            pages.Add(plates);
            AddSimply(plates, DEF_PASSPORT_W_SL, false, "Плата SL", ERegVisionType.Hex);
            AddSimply(plates, DEF_PASSPORT_W_SR, false, "Плата SR", ERegVisionType.Hex);
            AddSimply(plates, DEF_PASSPORT_W_FN1, false, "Заводской номер (старшее слово)", ERegVisionType.Hex);
            AddSimply(plates, DEF_PASSPORT_W_FN2, false, "Заводской номер (младшее слово)", ERegVisionType.Hex);
            #endregion

            #region Статус
            TPage status = NewPage(Read_Inputs, 0x00, true, false, "Статус");
            // The same module status register is passed to both the header and the footer at the
            // end.
            TRegister_Parent status_modul = AddBits(status, DEF_STATUS, true, status_headers.Length, i => status_headers[i]);
            // Creates four bits in this order: SL not responding, SL mismatch, SR not responding,
            // SR mismatch. i < 2 picks the slot and i % 2 picks the fault.
            TRegister_Parent status_slots = AddBits(status, DEF_SL_SR_STATUS, true, 4, i => ((i < 2) ? "SL: " : "SR: ") + ((i % 2 == 0) ? "плата не отвечает" : "несоответствие платы"));
            TRegister_Simply cpu_t = AddSimply(status, DEF_CPU_T, true, "Температура модуля", ERegVisionType.Multiplexor);
            // The raw value is scaled by 0.1, so a raw 253 is shown as 25.3.
            cpu_t.Multiplexor = 0.1;
            // A cold-junction register exists only for a slot holding a TC board.
            if (SLOT_L == SLOTTYPE.TC) AddMega(status, DEF1_TC_CS, true, "SL: температура холодного спая, °C", ERegValueType.Float32, ERegVisionType.Float);
            if (SLOT_R == SLOTTYPE.TC) AddMega(status, DEF2_TC_CS, true, "SR: температура холодного спая, °C", ERegValueType.Float32, ERegVisionType.Float);
            // Filled in the slot loop with one three-bit status register per channel, then passed
            // to VHeaderS300.
            List<TRegister_Parent> ch_status_sl = new List<TRegister_Parent>();
            List<TRegister_Parent> ch_status_sr = new List<TRegister_Parent>();
            #endregion

            #region Интерфейс
            // Writes to the interface page go through the config_reload handlers, unlike the
            // channel pages, which use Page_NeedWrite.
            TPage iface = NewPage(Read_Holdings, Write_Group, false, false, "Интерфейс");
            iface.NeedWrite += Page_NeedWrite_config_reload;
            iface.OnWriteEnd += Page_OnWriteEnd_config_reload;
            AddSimply(iface, DEF_ETH_DHCP, false, "Ethernet: DHCP", ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Выключен", (ushort)0)).AddComboBoxValue(new ComboBoxValue("Включен", (ushort)1));
            // Read-only; AddMega gives it a 12-byte buffer.
            AddMega(iface, DEF_ETH_F_MAC, true, "Ethernet: MAC", ERegValueType.UInt96, ERegVisionType.S300MAC_Dis);
            AddMega(iface, DEF_ETH_F_IP, false, "Ethernet: IP-адрес", ERegValueType.UInt64, ERegVisionType.IP64);
            AddMega(iface, DEF_ETH_F_MASK, false, "Ethernet: маска подсети", ERegValueType.UInt64, ERegVisionType.IP64);
            AddMega(iface, DEF_ETH_F_GATE, false, "Ethernet: шлюз", ERegValueType.UInt64, ERegVisionType.IP64);
            AddSimply(iface, DEF_ETH_TIMEOUT, false, "Ethernet: сетевой таймаут, сек.");
            AddSimply(iface, DEF_ETH_SAFESTATE, false, "Ethernet: безопасное состояние");
            // Each RS-485 port occupies six consecutive registers starting at its ID register. For
            // example, the port 2 speed is at DEF_RS2_ID + 3.
            for (int rs = 0; rs < 2; rs++)
            {
                int d = (rs == 0) ? DEF_RS1_ID : DEF_RS2_ID;
                string p = "RS-485-" + (rs + 1) + ": ";
                AddSimply(iface, d, false, p + "Modbus адрес");
                AddSimply(iface, d + 1, false, p + "количество стоп-бит");
                AddSimply(iface, d + 2, false, p + "четность");
                AddSimply(iface, d + 3, false, p + "скорость, /100 бод");
                AddSimply(iface, d + 4, false, p + "сетевой таймаут, сек.");
                AddSimply(iface, d + 5, false, p + "безопасное состояние");
            }
            #endregion

            // The debug page is created lazily, through debug ?? NewPage, by the first board that
            // needs ADC or DAC codes, so both boards share one "Отладка" page. It stays null when
            // neither slot is RTD, TC or AO, and debug_page_index is then left unchanged.
            TPage debug = null;
            // The left slot is processed first, so its pages come before the right slot's pages in
            // pages.
            foreach (bool left in new[] { true, false })
            {
                SLOTTYPE slot = left ? SLOT_L : SLOT_R;
                int count = ChannelsCount(slot);
                if (count == 0) continue;
                string s = left ? "SL" : "SR";
                int d = left ? 0 : 1;
                // These selections point at per-slot collections, so everything added in this
                // iteration lands in the SL or SR lists handed to VHeaderS300.
                List<IRegisterVision> values = left ? regvalues_sl : regvalues_sr;
                List<IRegisterVision> codes = left ? regcodes_sl : regcodes_sr;
                List<TRegister_Parent> ch_status = left ? ch_status_sl : ch_status_sr;
                bool isDiscrete = (slot == SLOTTYPE.DI) || (slot == SLOTTYPE.DO) || (slot == SLOTTYPE.RO);
                bool isOutput = (slot == SLOTTYPE.DO) || (slot == SLOTTYPE.RO) || (slot == SLOTTYPE.AO) || (slot == SLOTTYPE.AOh);
                // Sets the title prefix: AIh and AIh4 become AI, AOh becomes AO, and other types
                // use the enum name, giving channel titles such as "AI-1".
                string name = (slot == SLOTTYPE.AIh || slot == SLOTTYPE.AIh4) ? "AI" : (slot == SLOTTYPE.AOh) ? "AO" : slot.ToString();

                #region Каналы
                // Output boards get a writable holding-register page that writes through
                // Page_NeedWrite; input boards get a read-only input-register page.
                TPage channels = isOutput ? NewPage(Read_Holdings, Write_Group, false, false, left ? DEFS_SL_CHANNELS : DEFS_SR_CHANNELS)
                                          : NewPage(Read_Inputs, 0x00, true, false, left ? DEFS_SL_CHANNELS : DEFS_SR_CHANNELS);
                if (isOutput) channels.NeedWrite += Page_NeedWrite;
                // Registers the channel page for periodic reading by its index in pages, which is
                // why the page must already be added.
                periodic_reader_indexes.Add(pages.IndexOf(channels));
                if (isDiscrete)
                    values.AddRange(AddBits(channels, left ? DEF1_DISCRETE_CHANNELS : DEF2_DISCRETE_CHANNELS, !isOutput, count, i => name + "-" + (i + 1)).Childs);
                else
                    for (int i = 0; i < count; i++)
                    {
                        // Each analog channel takes two registers, so channel i starts at base +
                        // 2i; for example, channel 3 starts at base + 4.
                        TRegister_Mega value = AddMega(channels, (left ? DEF1_ANALOG_F_CHANNELS : DEF2_ANALOG_F_CHANNELS) + i * 2, !isOutput, name + "-" + (i + 1), ERegValueType.Float32, ERegVisionType.Float);
                        values.Add(value);
                        // Only input channel values are marked fixable and collected into
                        // fixable_registers.
                        if (!isOutput) { value.IsFixable = true; fixable_registers.Add(value); }
                    }
                for (int i = 0; i < count; i++)
                {
                    // Adds a status register per channel at base + i on the shared status page.
                    // Its bits 0, 1 and 2 mean open circuit, short circuit and out of range. The
                    // children start hidden and are handled by alarm_OnValueReaded on every read.
                    TRegister_Parent chs = AddBits(status, (left ? DEF1_CH_F_STATUS : DEF2_CH_F_STATUS) + i, true, 3,
                        b => s + ":" + name + "-" + (i + 1) + ((b == 0) ? ": обрыв" : (b == 1) ? ": короткое замыкание" : ": выход за диапазон"));
                    foreach (IRegisterVision child in chs.Childs)
                    {
                        child.IsHidden = true;
                        child.OnValueReaded += alarm_OnValueReaded;
                    }
                    ch_status.Add(chs);
                }
                #endregion

                #region Конфигурация
                // Each slot gets its own configuration page, which writes through the config
                // handlers.
                TPage config = NewPage(Read_Holdings, Write_Group, false, false, s + " - конфигурация");
                config.NeedWrite += Page_NeedWrite_config;
                config.OnWriteEnd += Page_OnWriteEnd_config;
                AddSimply(config, left ? DEF1_ENABLERS : DEF2_ENABLERS, false, "Опрос каналов (маска)", ERegVisionType.Hex);
                // A zero type_f or filter_f means the board has no such registers, and the loops
                // that follow add nothing. kind selects the CHANNELTYPE group offered by the type
                // registers.
                int type_f = 0, min_f = 0, filter_f = 0, kind = 0;
                // These stay null for discrete boards. They are used only when type_f is set, and
                // every case that sets type_f also sets both of them.
                RegisterValueChangedDelegate diapasone = null, header = null;
                switch (slot)
                {
                    case SLOTTYPE.DI:
                        // Two separate bit masks select counting on the rising edge and on the
                        // falling edge for each DI channel.
                        AddBits(config, left ? DEF1_DI_F_DIRECTION1 : DEF2_DI_F_DIRECTION1, false, count, i => "DI-" + (i + 1) + ": счёт по фронту");
                        AddBits(config, left ? DEF1_DI_F_DIRECTION2 : DEF2_DI_F_DIRECTION2, false, count, i => "DI-" + (i + 1) + ": счёт по спаду");
                        filter_f = left ? DEF1_DI_F_FILTER : DEF2_DI_F_FILTER;
                        AddChannelType(config, left ? DEF1_DI_COMTYPE : DEF2_DI_COMTYPE, "Тип общего провода", 1);
                        AddSimply(config, left ? DEF1_DI_MINTH : DEF2_DI_MINTH, false, "Нижний порог, В");
                        AddSimply(config, left ? DEF1_DI_MAXTH : DEF2_DI_MAXTH, false, "Верхний порог, В");
                        // Only DI boards get a counters page. Each UInt32 counter takes two
                        // registers, and AutoHideZeroRegister runs on every read of it.
                        TPage counters = NewPage(Read_Holdings, Write_Group, false, false, s + " - счётчики");
                        counters.NeedWrite += Page_NeedWrite;
                        for (int i = 0; i < count; i++)
                            AddMega(counters, (left ? DEF1_DI_F_COUNTERS : DEF2_DI_F_COUNTERS) + i * 2, false, "DI-" + (i + 1) + ": счётчик", ERegValueType.UInt32, ERegVisionType.Numeric).OnValueReaded += AutoHideZeroRegister;
                        break;
                    case SLOTTYPE.DO:
                        AddSimply(config, left ? DEF1_DO_SHIM_FREQ : DEF2_DO_SHIM_FREQ, false, "Частота ШИМ, Гц");
                        for (int i = 0; i < count; i++) AddSimply(config, (left ? DEF1_DO_F_SHIM_FILL : DEF2_DO_F_SHIM_FILL) + i, false, "DO-" + (i + 1) + ": заполнение ШИМ, %");
                        for (int i = 0; i < count; i++) AddSimply(config, (left ? DEF1_DO_F_LIMIT : DEF2_DO_F_LIMIT) + i, false, "DO-" + (i + 1) + ": ограничение");
                        AddBits(config, left ? DEF1_DO_SAFEVALUE : DEF2_DO_SAFEVALUE, false, count, i => "DO-" + (i + 1) + ": безопасное значение");
                        AddBits(config, left ? DEF1_DO_SAFEBIT : DEF2_DO_SAFEBIT, false, count, i => "DO-" + (i + 1) + ": безопасное состояние");
                        AddSimply(config, left ? DEF1_DO_SAFESHIM : DEF2_DO_SAFESHIM, false, "Безопасное заполнение ШИМ, %");
                        break;
                    case SLOTTYPE.RO:
                        for (int i = 0; i < count; i++) AddSimply(config, (left ? DEF1_RO_F_LIMIT : DEF2_RO_F_LIMIT) + i, false, "RO-" + (i + 1) + ": ограничение");
                        AddBits(config, left ? DEF1_RO_SAFEVALUE : DEF2_RO_SAFEVALUE, false, count, i => "RO-" + (i + 1) + ": безопасное значение");
                        AddBits(config, left ? DEF1_RO_SAFEBIT : DEF2_RO_SAFEBIT, false, count, i => "RO-" + (i + 1) + ": безопасное состояние");
                        break;
                    case SLOTTYPE.RTD:
                        type_f = left ? DEF1_RTD_F_CHTYPE : DEF2_RTD_F_CHTYPE; min_f = left ? DEF1_RTD_F_MINIMUM : DEF2_RTD_F_MINIMUM;
                        filter_f = left ? DEF1_RTD_F_FILTER : DEF2_RTD_F_FILTER; kind = 4;
                        diapasone = left ? (RegisterValueChangedDelegate)S300_SL_RTD_ChangeDiapasone : S300_SR_RTD_ChangeDiapasone;
                        header = left ? (RegisterValueChangedDelegate)ChangeChannelHeader_RTD_SL : ChangeChannelHeader_RTD_SR;
                        // An RTD board always gets 12 ADC code registers, independent of its 6
                        // channels.
                        for (int i = 0; i < 12; i++) codes.Add(AddSimply(debug = debug ?? NewPage(Read_Inputs, 0x00, true, true, "Отладка"), (left ? DEF1_RTD_F_DEBUG : DEF2_RTD_F_DEBUG) + i, true, s + ": код АЦП " + (i + 1)));
                        break;
                    case SLOTTYPE.TC:
                        type_f = left ? DEF1_TC_F_CHTYPE : DEF2_TC_F_CHTYPE; min_f = left ? DEF1_TC_F_MINIMUM : DEF2_TC_F_MINIMUM;
                        filter_f = left ? DEF1_TC_F_FILTER : DEF2_TC_F_FILTER; kind = 5;
                        diapasone = left ? (RegisterValueChangedDelegate)S300_SL_TC_ChangeDiapasone : S300_SR_TC_ChangeDiapasone;
                        header = left ? (RegisterValueChangedDelegate)ChangeChannelHeader_TC_SL : ChangeChannelHeader_TC_SR;
                        AddSimply(config, left ? DEF1_TC_CRASH : DEF2_TC_CRASH, false, "Значение при обрыве");
                        // The number of TC code registers is the gap from this board's TC debug
                        // base to the next debug constant, so the codes fill that whole span.
                        for (int i = 0; i < (left ? DEF2_RTD_F_DEBUG - DEF1_TC_F_DEBUG : DEF1_AO_F_DEBUG - DEF2_TC_F_DEBUG); i++) codes.Add(AddSimply(debug = debug ?? NewPage(Read_Inputs, 0x00, true, true, "Отладка"), (left ? DEF1_TC_F_DEBUG : DEF2_TC_F_DEBUG) + i, true, s + ": код АЦП " + (i + 1)));
                        break;
                    // The three AI variants share the same constants and group 6, and they get no
                    // debug code registers.
                    case SLOTTYPE.AI: case SLOTTYPE.AIh: case SLOTTYPE.AIh4:
                        type_f = left ? DEF1_AI_F_CHTYPE : DEF2_AI_F_CHTYPE; min_f = left ? DEF1_AI_F_MINIMUM : DEF2_AI_F_MINIMUM;
                        filter_f = left ? DEF1_AI_F_FILTER : DEF2_AI_F_FILTER; kind = 6;
                        diapasone = left ? (RegisterValueChangedDelegate)S300_SL_AI_ChangeDiapasone : S300_SR_AI_ChangeDiapasone;
                        header = left ? (RegisterValueChangedDelegate)ChangeChannelHeader_AI_SL : ChangeChannelHeader_AI_SR;
                        break;
                    case SLOTTYPE.AO: case SLOTTYPE.AOh:
                        // AO boards set no filter_f, so they get no filter registers.
                        type_f = left ? DEF1_AO_F_CHTYPE : DEF2_AO_F_CHTYPE; min_f = left ? DEF1_AO_F_MINIMUM : DEF2_AO_F_MINIMUM; kind = 7;
                        diapasone = left ? (RegisterValueChangedDelegate)S300_SL_AO_ChangeDiapasone : S300_SR_AO_ChangeDiapasone;
                        header = left ? (RegisterValueChangedDelegate)ChangeChannelHeader_AO_SL : ChangeChannelHeader_AO_SR;
                        // Safe output values are Float32 values at base + 2i, placed before the
                        // safe-state bits.
                        for (int i = 0; i < count; i++) AddMega(config, (left ? DEF1_AO_F_SAFEVALUE : DEF2_AO_F_SAFEVALUE) + i * 2, false, "AO-" + (i + 1) + ": безопасное значение", ERegValueType.Float32, ERegVisionType.Float);
                        AddBits(config, left ? DEF1_AO_SAFEBIT : DEF2_AO_SAFEBIT, false, count, i => "AO-" + (i + 1) + ": безопасное состояние");
                        for (int i = 0; i < count; i++) codes.Add(AddSimply(debug = debug ?? NewPage(Read_Inputs, 0x00, true, true, "Отладка"), (left ? DEF1_AO_F_DEBUG : DEF2_AO_F_DEBUG) + i, true, s + ": AO-" + (i + 1) + ": код ЦАП"));
                        break;
                }
                // Gives each channel a type register at type_f + i, plus Float32 minimum and
                // maximum values at min_f + 4i and min_f + 4i + 2. For example, channel 2 uses
                // type_f + 1, min_f + 4 and min_f + 6.
                for (int i = 0; (type_f != 0) && (i < count); i++)
                {
                    TRegister_Simply type = AddChannelType(config, type_f + i, name + "-" + (i + 1) + ": тип", kind);
                    AddMega(config, min_f + i * 4, false, name + "-" + (i + 1) + ": минимум диапазона", ERegValueType.Float32, ERegVisionType.Float);
                    AddMega(config, min_f + i * 4 + 2, false, name + "-" + (i + 1) + ": максимум диапазона", ERegValueType.Float32, ERegVisionType.Float);
                    // Attaching both handlers to the type register makes a type change update the
                    // range and the channel titles.
                    type.OnValueChanged += diapasone;
                    type.OnValueChanged += header;
                    // The header handler is called once here with the current value so the titles
                    // are set before the first read.
                    header(type, type.Value);
                }
                for (int i = 0; (filter_f != 0) && (i < count); i++)
                    AddSimply(config, filter_f + i, false, name + "-" + (i + 1) + ": фильтр");
                #endregion

                #region HART
                // A HART page is added only for the AIh, AIh4 and AOh boards.
                if ((slot == SLOTTYPE.AIh) || (slot == SLOTTYPE.AIh4) || (slot == SLOTTYPE.AOh))
                {
                    TPage hart = NewPage(Read_Holdings, Write_Group, false, false, s + " - HART");
                    hart.NeedWrite += Page_NeedWrite_config_reload_confirm;
                    hart.OnWriteEnd += Page_OnWriteEnd_config_reload_confirm;
                    AddSimply(hart, left ? DEF1_HART_CMD : DEF2_HART_CMD, false, "HART: команда");
                    AddSimply(hart, left ? DEF1_HART_PERIOD : DEF2_HART_PERIOD, false, "HART: период опроса, мс");
                    TRegister_Simply multipoint = AddSimply(hart, left ? DEF1_HART_MODE : DEF2_HART_MODE, false, "HART: многоточечный режим (маска каналов)", ERegVisionType.Hex);
                    // Eight HART address registers and eight point pages are created per board
                    // regardless of count, so this also happens for four-channel boards.
                    for (int i = 0; i < 8; i++)
                    {
                        (left ? hart_multipoint_regs1 : hart_multipoint_regs2).Add(AddSimply(hart, (left ? DEF1_HART_F_ARRAY : DEF2_HART_F_ARRAY) + i, false, name + "-" + (i + 1) + ": HART адрес"));
                        TPage point = NewPage(Read_Inputs, 0x00, true, false, s + " - HART " + name + "-" + (i + 1));
                        foreach (string v in new[] { "PV", "SV", "TV", "QV" })
                            AddMega(point, (left ? DEF1_HART_PT_F : DEF2_HART_PT_F) + i * 24 + point.Registers.Count * 3, true, "HART " + v, ERegValueType.UInt48, ERegVisionType.HART);
                        (left ? hart_multipoint_pages1 : hart_multipoint_pages2).Add(point);
                    }
                    multipoint.OnValueChanged += left ? (RegisterValueChangedDelegate)HART_MultiPoint1_Changed : HART_MultiPoint2_Changed;
                    // The multipoint handler is called once with the current value so its initial
                    // setting takes effect without waiting for a change.
                    if (left) HART_MultiPoint1_Changed(multipoint, multipoint.Value); else HART_MultiPoint2_Changed(multipoint, multipoint.Value);
                }
                #endregion

                #region Калибровка
                int calibr = CalibrCount(slot);
                if (calibr > 0)
                {
                    // K and B sit on separate factory pages. Both pages write through
                    // Page_NeedWrite_config and finish in Page_OnWriteEnd_autocalibr.
                    TPage coefs = NewPage(Read_Holdings, Write_Group, false, true, s + " - калибровка K");
                    TPage coefs_b = NewPage(Read_Holdings, Write_Group, false, true, s + " - калибровка B");
                    coefs.NeedWrite += Page_NeedWrite_config;
                    coefs.OnWriteEnd += Page_OnWriteEnd_autocalibr;
                    coefs_b.NeedWrite += Page_NeedWrite_config;
                    coefs_b.OnWriteEnd += Page_OnWriteEnd_autocalibr;
                    for (int i = 0; i < calibr; i++)
                    {
                        // For point i, K is at base + 2i and B is at base + 64 + 2i. For example,
                        // left point 3 uses 504 for K and 568 for B.
                        TRegister_Mega k = AddMega(coefs, (left ? DEF1_CALIBR_F_COEFS : DEF2_CALIBR_F_COEFS) + i * 2, false, "Точка " + (i + 1) + ": K", ERegValueType.Float32, ERegVisionType.Float);
                        TRegister_Mega b = AddMega(coefs_b, (left ? DEF1_CALIBR_F_COEFS : DEF2_CALIBR_F_COEFS) + 64 + i * 2, false, "Точка " + (i + 1) + ": B", ERegValueType.Float32, ERegVisionType.Float);
                        // K starts at 1 while B stays at AddMega's 0, giving an identity
                        // correction until real values are read.
                        k.Value = 1f;
                        (left ? gates_sl : gates_sr).Add(k);
                        (left ? offsets_sl : offsets_sr).Add(b);
                    }
                }
                #endregion
            }

            // The status page joins periodic reading after all channel pages and is also placed in
            // the calibration index list.
            periodic_reader_indexes.Add(pages.IndexOf(status));
            periodic_calibrdenice_indexes.Add(pages.IndexOf(status));
            if (debug != null) debug_page_index = pages.IndexOf(debug);

            // The identification page is the first page shown.
            currentPage = identify;
            // The header receives the channel values, status registers, family register and code
            // lists collected above.
            vheader = new VHeaderS300(this, status_modul, status_slots, regvalues_sl, regvalues_sr, ch_status_sl, ch_status_sr,
                family, UnParceSLOTTYPE(SLOT_L), UnParceSLOTTYPE(SLOT_R), (ushort)SLOTS, regcodes_sl, regcodes_sr);
            vfooter = new VFooterS100(status_modul, cpu_t);
        }
        #endregion
    }
}
