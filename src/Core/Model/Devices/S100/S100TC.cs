/*
 * Models an eight-channel thermocouple input module on a Modbus RTU link as five register pages:
 * identity, inputs, status, interface and configuration. The constructor builds every register and
 * hooks channel-type changes on the identity page so they relabel the matching input register. It
 * also creates the header and footer views from the input, status and identity registers. Page
 * reads and writes become request frames queued through Page_NeedRead and Page_NeedWrite_config,
 * and each answer returns through AnalyzeAnswerRTU, which confirms pages and copies the returned
 * words into every register with a matching number. A background thread, switched by
 * IsTaskCircler, repeats status, identity and input reads plus the current page whenever the send
 * queue is empty, while SaveAs and Read store and restore register values as XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelriZa.Core.Model.Devices.Base;
using System.Xml;
using System.IO;
using System.Windows.Controls;
using System.Threading;
using BelriZa.Core.View.S100;

namespace BelriZa.Core.Model.Devices.S100
{
    /// <summary>
    /// Queueing (AddPackToList, StartSend, QueueCount), frame building (GeneratePack), stopping and
    /// error reporting (MakeException) are inherited from Driver. This class supplies the register
    /// map of the TC-8 module and the glue between its pages and request frames.
    /// </summary>
    public class S100TC : Driver, IDevice
    {
        /// <summary>
        /// These indexes follow the order in which the constructor adds pages: 0 identity, 1
        /// inputs, 2 status, 3 interface, and 4 the page headed Конфигурация. Reordering the page
        /// blocks in the constructor shifts every use of these constants, and of the literal
        /// indexes 0 to 4 in AnalyzeAnswerRTU and Dispose.
        /// </summary>
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INPUTS = 1;
        public const int CONST_PAGEINDEX_STATUS = 2;
        public const int CONST_PAGEINDEX_INTERFACE = 3;
        public const int CONST_PAGEINDEX_CHANNELS = 4;


        /// <summary>
        /// Fixed at true for this module; the value does not depend on any register.
        /// </summary>
        public bool IsNeedLockCalibr
        { get { return true; } }

        /// <summary>
        /// The address byte goes to the Driver base and is read back as Addres, the first byte of
        /// every frame built below. Pages must be created in the order the CONST_PAGEINDEX values
        /// assume. The channel-type handlers and the views are attached only after all pages exist,
        /// because they look registers up through pages and Pages.
        /// </summary>
        public S100TC(byte _addres)
            : base(_addres)
        {
            // Routes every request/answer pair from the base to AnalyzeAnswerRTU, which is the
            // only place in this class where values from the device reach the registers.
            onAnswer += new PackAnswerDelegate(AnalyzeAnswerRTU);
            IPage page;

            // Identity page. Like the inputs and status pages, it subscribes only NeedRead, so
            // nothing on it leads to a write frame in this class.
            page = new TPage(this, 4, 0, true, false, "Идентификатор", true);
            page.NeedRead+=new PageReadDelegate(Page_NeedRead);
            pages.Add(page);
            // Module type register. The combo box maps each module name to its code, and the
            // default 107 is the TC-8 entry. SaveAs stores this value shifted left by eight bits
            // as the file's Type, so 107 becomes 0x6B00, the value that Read demands and the code
            // passed to the header view.
            page.Registers.Add(30000, new TRegister_Simply(page, 30000, true, "Тип модуля", ERegValueType.UInt16, (ushort)107, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("DI-16", (ushort)103))
                .AddComboBoxValue(new ComboBoxValue("DO-16", (ushort)104))
                .AddComboBoxValue(new ComboBoxValue("RO-8", (ushort)112))
                .AddComboBoxValue(new ComboBoxValue("AI-6", (ushort)101))
                .AddComboBoxValue(new ComboBoxValue("AO-4", (ushort)102))
                .AddComboBoxValue(new ComboBoxValue("UI-4", (ushort)108))
                .AddComboBoxValue(new ComboBoxValue("UAI-4", (ushort)109))
                .AddComboBoxValue(new ComboBoxValue("RTD-6", (ushort)106))
                .AddComboBoxValue(new ComboBoxValue("TC-8", (ushort)107)) as TRegister_Simply);
            // Shown in hex, like the two metrology registers at 30005 and 30006.
            page.Registers.Add(30001, new TRegister_Simply(page, 30001, true, "Версия ВПО", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            page.Registers.Add(30002, new TRegister_Simply(page, 30002, true, "Конструктивное исполнение модуля", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            // FactoryNumber pads this 16-bit value to eight digits, so 1234 is shown as 00001234.
            page.Registers.Add(30003, new TRegister_Simply(page, 30003, true, "Заводской номер", ERegValueType.UInt16, (ushort)0, ERegVisionType.Numeric));
            // The raw value is rendered through the DateS100 display type; 279 is only the initial
            // raw content before a read replaces it.
            page.Registers.Add(30004, new TRegister_Simply(page, 30004, true, "Дата производства", ERegValueType.UInt16,(ushort)279, ERegVisionType.DateS100));
            page.Registers.Add(30005, new TRegister_Simply(page, 30005, true, "Версия метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            page.Registers.Add(30006, new TRegister_Simply(page, 30006, true, "CRC метрологической части", ERegValueType.UInt16, (ushort)0, ERegVisionType.Hex));
            // Register 30007 packs the types of channels 1 to 4 as four children with starts 0, 4,
            // 8 and 12 and width 4, which tiles its sixteen bits. Each child offers the same
            // twelve codes, 0 to 11 without 2, plus 15. The constructor later hooks each child to
            // channel_type_OnValueChanged.
            TRegister_Parent _parent = new TRegister_Parent(page, 30007);
            page.Registers.Add(30007, _parent
                .AddChild(new TRegister_Child(page,_parent,0,4,true,"Тип канала 1",ERegValueType.UInt8,(byte)0,ERegVisionType.ComboBox)                
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))

                )
                .AddChild(new TRegister_Child(page, _parent, 4, 4, true, "Тип канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))                
                )
                .AddChild(new TRegister_Child(page, _parent, 8, 4, true, "Тип канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))
                )
                .AddChild(new TRegister_Child(page, _parent, 12, 4, true, "Тип канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))  
                )
                );
            // Channels 5 to 8 use the same layout in register 30008; channel_type_OnValueChanged
            // tells the two parents apart by offset and adds 4 for this one.
            TRegister_Parent _parent2 = new TRegister_Parent(page, 30008);
            page.Registers.Add(30008, _parent2
                .AddChild(new TRegister_Child(page, _parent2, 0, 4, true, "Тип канала 5", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))

                )
                .AddChild(new TRegister_Child(page, _parent2, 4, 4, true, "Тип канала 6", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))
                )
                .AddChild(new TRegister_Child(page, _parent2, 8, 4, true, "Тип канала 7", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))
                )
                .AddChild(new TRegister_Child(page, _parent2, 12, 4, true, "Тип канала 8", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))  
                )
                 );

            // Inputs page: the cold-junction temperature at 30018, then one value per channel at
            // 30019 to 30026, which makes nine consecutive registers. All are Int16, so negative
            // temperatures keep their sign.
            page = new TPage(this, 4, 0, true, false, "Входы", true);
            page.NeedRead += new PageReadDelegate(Page_NeedRead);
            pages.Add(page);
            // Multiplexor 0.1 pairs with the °C label. For the channel registers below,
            // channel_type_OnValueChanged switches Multiplexor between 0.1 and 1.0, but that
            // handler never touches this cold-junction register.
            page.Registers.Add(30018, new TRegister_Simply(page, 30018, true, "Температура холодного спая, °С", ERegValueType.Int16, (short)0,ERegVisionType.Multiplexor) { Multiplexor = 0.1 }); 
            // Channel n sits at register 30018 + n. channel_type_OnValueChanged relies on this by
            // indexing 30019 plus the zero-based channel, so channel 8 is 30019 + 7 = 30026.
            page.Registers.Add(30019, new TRegister_Simply(page, 30019, true, "Канал-1 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30020, new TRegister_Simply(page, 30020, true, "Канал-2 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30021, new TRegister_Simply(page, 30021, true, "Канал-3 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30022, new TRegister_Simply(page, 30022, true, "Канал-4 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30023, new TRegister_Simply(page, 30023, true, "Канал-5 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30024, new TRegister_Simply(page, 30024, true, "Канал-6 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30025, new TRegister_Simply(page, 30025, true, "Канал-7 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });
            page.Registers.Add(30026, new TRegister_Simply(page, 30026, true, "Канал-8 Значение температуры, °С", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });

            // Status page. Its register 30027 is the marker AnalyzeAnswerRTU uses to confirm a
            // status read, and registers 30027 and 30030 feed the footer view.
            page = new TPage(this, 4, 0, true, true, "Статус", true);
            page.NeedRead += new PageReadDelegate(Page_NeedRead);
            pages.Add(page);
            // Eleven one-bit flags at starts 0 to 10 of register 30027, each shown as False/True.
            // Bits 11 to 15 have no child here.
            TRegister_Parent _parent3 = new TRegister_Parent(page, 30027);
            page.Registers.Add(30027, _parent3
                .AddChild(new TRegister_Child(page, _parent3, 0, 1, true, "Ошибка канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 1, 1, true, "Авария канала", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 2, 1, true, "Превышена температура модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 3, 1, true, "Изменены настройки модуля", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 4, 1, true, "Ошибка памяти CPU", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 5, 1, true, "Ошибка АЦП", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 6, 1, true, "Ошибка данных на приёме", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 7, 1, true, "Ошибка коммуникации CRC", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 8, 1, true, "Был широковещательный запрос", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 9, 1, true, "Был перерыв питания", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent3, 10, 1, true, "Был сетевой тайм-аут", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                );
            // Eight two-bit fields at starts 0, 2, …, 14 fill register 30028, one per channel; two
            // bits hold exactly the four states 0 to 3 listed. The header view receives this
            // parent to show the state of each channel.
            TRegister_Parent _parent4 = new TRegister_Parent(page, 30028);
            page.Registers.Add(30028, _parent4
                .AddChild(new TRegister_Child(page, _parent4, 0, 2, true, "Ошибка канала 1", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 2, 2, true, "Ошибка канала 2", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 4, 2, true, "Ошибка канала 3", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 6, 2, true, "Ошибка канала 4", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 8, 2, true, "Ошибка канала 5", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 10, 2, true, "Ошибка канала 6", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 12, 2, true, "Ошибка канала 7", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3)))
                .AddChild(new TRegister_Child(page, _parent4, 14, 2, true, "Ошибка канала 8", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Штатная работа", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Обрыв цепи тока", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Перегрузка", (byte)2))
                .AddComboBoxValue(new ComboBoxValue("Авария", (byte)3))) 
                 );
            // Module temperature, the second register the footer view takes. No page defines
            // 30029, so if an answer includes that number, the distribution loop in
            // AnalyzeAnswerRTU finds no register for it and skips the word.
            page.Registers.Add(30030, new TRegister_Simply(page, 30030, true, "Температура модуля", ERegValueType.Int16, (short)0, ERegVisionType.Multiplexor) { Multiplexor = 0.1 });

            // Interface page. Writes from this page and from the configuration page go through
            // Page_NeedWrite_config, so the service-mode frame always precedes them.
            page = new TPage(this, 3, 0x10, false, false, "Интерфейс");
            page.NeedRead += new PageReadDelegate(Page_NeedRead);
            page.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);
            pages.Add(page);
            // This parent has a single eight-bit child at start 0, with default address 1; the
            // upper eight bits of 45000 have no child.
            TRegister_Parent _parent5 = new TRegister_Parent(page, 45000); // для адреса
            page.Registers.Add(45000, _parent5
                .AddChild(new TRegister_Child(page, _parent5, 0, 8, false, "Modbus адрес", ERegValueType.UInt8, (byte)1, ERegVisionType.Numeric))
                 );
            // The baud rate is stored as the rate divided by 100, so the 115200 entry is value
            // 1152 and 230400 is 2304; the default 1152 selects 115200.
            page.Registers.Add(45001, new TRegister_Simply(page, 45001, false, "Скорость", ERegValueType.UInt16, (ushort)1152, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("2400", 24u))
                .AddComboBoxValue(new ComboBoxValue("4800", 48u))
                .AddComboBoxValue(new ComboBoxValue("9600", 96u))
                .AddComboBoxValue(new ComboBoxValue("14400", 144u))
                .AddComboBoxValue(new ComboBoxValue("19200", 192u))
                .AddComboBoxValue(new ComboBoxValue("38400", 384u))
                .AddComboBoxValue(new ComboBoxValue("57600", 576u))
                .AddComboBoxValue(new ComboBoxValue("115200", 1152u))
                .AddComboBoxValue(new ComboBoxValue("230400", 2304u)) as TRegister_Simply);
            page.Registers.Add(45002, new TRegister_Simply(page, 45002, false, "Четность", ERegValueType.UInt16, (ushort)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("нет", 0u))
                .AddComboBoxValue(new ComboBoxValue("even", 1u))
                .AddComboBoxValue(new ComboBoxValue("odd", 2u)) as TRegister_Simply);
            page.Registers.Add(45003, new TRegister_Simply(page, 45003, false, "Количество стоп-бит", ERegValueType.UInt16, (ushort)1, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("1", 1u))
                .AddComboBoxValue(new ComboBoxValue("2", 2u)) as TRegister_Simply);
            // Multiplexor 0.1 against a seconds label makes the default raw 50 stand for 5.0 s.
            // The tooltip text is built by plain concatenation, with a line break between its two
            // sentences.
            page.Registers.Add(45004, new TRegister_Simply(page, 45004, false, "Сетевой таймаут, сек.", ERegValueType.UInt16, (ushort)50, ERegVisionType.Multiplexor) { ToolTip = "Отсутствие обращений к модулю больше сетевого таймаута, вызывает включение" + "индикатора Er1." + Environment.NewLine + "Если значение в регистре равно нулю, то указанные действия не" + "выполняются", Multiplexor = 0.1 });

            // Configuration page, index 4 (CONST_PAGEINDEX_CHANNELS). AnalyzeAnswerRTU confirms it
            // through register 45034, the first filter-time register.
            page = new TPage(this, 3, 0x10, false, false, "Конфигурация");
            page.NeedRead += new PageReadDelegate(Page_NeedRead);
            page.NeedWrite += new PageWriteDelegate(Page_NeedWrite_config);
            pages.Add(page);
            // Register 45009: bits 0 to 7 enable polling of channels 1 to 8, all on by default.
            // Setting bit 8 to 1 disables cold-junction compensation; its default 0 leaves
            // compensation on.
            TRegister_Parent _parent6 = new TRegister_Parent(page, 45009);
            page.Registers.Add(45009, _parent6
                .AddChild(new TRegister_Child(page, _parent6, 0, 1, false, "Канал-1: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 1, 1, false, "Канал-2: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 2, 1, false, "Канал-3: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 3, 1, false, "Канал-4: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 4, 1, false, "Канал-5: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 5, 1, false, "Канал-6: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 6, 1, false, "Канал-7: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 7, 1, false, "Канал-8: опрос", ERegValueType.Bool, (byte)1, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                .AddChild(new TRegister_Child(page, _parent6, 8, 1, false, "Отключение компенсации свободных концов", ERegValueType.Bool, (byte)0, ERegVisionType.ComboBox).AddComboBoxValue(new ComboBoxValue("False", (byte)0)).AddComboBoxValue(new ComboBoxValue("True", (byte)1)))
                );
            // Lower limit, default raw 3800, and upper limit at 45011, default raw 20500. Both are
            // Int16 with Multiplexor 0.1 under a °C label, which makes them 380.0 and 2050.0. An
            // Int16 caps the raw value at 32767.
            page.Registers.Add(45010, new TRegister_Simply(page, 45010, false, "Минимальное рабочее значение температуры (°С)", ERegValueType.Int16, (short)3800, ERegVisionType.Multiplexor) { ToolTip = "Сопротивление ниже указанного будет генерировать аварию «обрыв цепи»" + Environment.NewLine + "(светодиод соответствующего канала мигает с периодом 1,5 с и горит Er2)", Multiplexor=0.1 });
            page.Registers.Add(45011, new TRegister_Simply(page, 45011, false, "Максимальное рабочее значение температуры (°С)", ERegValueType.Int16, (short)20500, ERegVisionType.Multiplexor) { ToolTip = "ток выше указанного будет генерировать аварию «перегрузка»" + Environment.NewLine + "(светодиод соответствующего канала мигает с периодом 0,5 с и горит Er2)", Multiplexor=0.1 });
            // Signal types for channels 1 to 4, with the same four-bit layout and code list as
            // 30007 on the identity page. These children are writable and are not hooked to
            // channel_type_OnValueChanged, so relabelling follows 30007 and 30008 as read back,
            // not this register.
            TRegister_Parent _parent7 = new TRegister_Parent(page, 45016);
            page.Registers.Add(45016, _parent7                
                .AddChild(new TRegister_Child(page,_parent7,0,4,false,"Канал-1 - тип сигнала",ERegValueType.UInt8,(byte)0,ERegVisionType.ComboBox)                
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))  
                )
                .AddChild(new TRegister_Child(page, _parent7, 4, 4, false, "Канал-2 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))   
                )
                .AddChild(new TRegister_Child(page, _parent7, 8, 4, false, "Канал-3 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15)) 
                )
                .AddChild(new TRegister_Child(page, _parent7, 12, 4, false, "Канал-4 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))   
                )
                 );
            // Signal types for channels 5 to 8, laid out as in 45016.
            TRegister_Parent _parent8= new TRegister_Parent(page, 45017);
            page.Registers.Add(45017, _parent8                
                .AddChild(new TRegister_Child(page,_parent8,0,4,false,"Канал-5 - тип сигнала",ERegValueType.UInt8,(byte)0,ERegVisionType.ComboBox)                
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))  
                )
                .AddChild(new TRegister_Child(page, _parent8, 4, 4, false, "Канал-6 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))   
                )
                .AddChild(new TRegister_Child(page, _parent8, 8, 4, false, "Канал-7 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15)) 
                )
                .AddChild(new TRegister_Child(page, _parent8, 12, 4, false, "Канал-8 - тип сигнала", ERegValueType.UInt8, (byte)0, ERegVisionType.ComboBox)
                .AddComboBoxValue(new ComboBoxValue("Термопара R", (byte)0))
                .AddComboBoxValue(new ComboBoxValue("Термопара S", (byte)1))
                .AddComboBoxValue(new ComboBoxValue("Термопара J", (byte)3))
                .AddComboBoxValue(new ComboBoxValue("Термопара T", (byte)4))
                .AddComboBoxValue(new ComboBoxValue("Термопара E", (byte)5))
                .AddComboBoxValue(new ComboBoxValue("Термопара K", (byte)6))
                .AddComboBoxValue(new ComboBoxValue("Термопара N", (byte)7))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-1", (byte)8))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-2", (byte)9))
                .AddComboBoxValue(new ComboBoxValue("Термопара A-3", (byte)10))
                .AddComboBoxValue(new ComboBoxValue("Термопара L", (byte)11))
                .AddComboBoxValue(new ComboBoxValue("-10...+100 мВ напряжение", (byte)15))   
                )
                 );
            // One filter time per channel at 45034 to 45041. The label gives the unit as 0.01 s,
            // so the default 50 is 0.5 s.
            page.Registers.Add(45034, new TRegister_Simply(page, 45034, false, "Канал-1 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45035, new TRegister_Simply(page, 45035, false, "Канал-2 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45036, new TRegister_Simply(page, 45036, false, "Канал-3 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45037, new TRegister_Simply(page, 45037, false, "Канал-4 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45038, new TRegister_Simply(page, 45038, false, "Канал-5 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45039, new TRegister_Simply(page, 45039, false, "Канал-6 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45040, new TRegister_Simply(page, 45040, false, "Канал-7 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            page.Registers.Add(45041, new TRegister_Simply(page, 45041, false, "Канал-8 Время фильтрации, n·0,01 с", ERegValueType.UInt16, (ushort)50, ERegVisionType.Numeric));
            (pages[0].Registers[30007] as TRegister_Parent).Childs[0].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[1].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[2].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[3].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[0].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[1].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[2].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[3].OnValueChanged += new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            

            //Header
            vfooter = new VFooterS100((Pages[CONST_PAGEINDEX_STATUS].Registers[30027] as TRegister_Parent), (Pages[CONST_PAGEINDEX_STATUS].Registers[30030] as TRegister_Simply));
            // The footer view built above takes the status flags (30027) and the module
            // temperature (30030). The header gets every register of the inputs page, cold
            // junction included, in the order the Registers collection enumerates them. Each one
            // is cast with as, so a register there that is not a TRegister_Simply would be passed
            // as null.
            List<TRegister_Simply> l=new List<TRegister_Simply>();
            foreach(var value in Pages[CONST_PAGEINDEX_INPUTS].Registers) l.Add(value.Value as TRegister_Simply);
            // The header also gets the module type register, the name TC-8, the code 0x6B00 that
            // matches Read's type check, and the per-channel state register 30028.
            vheader = new VHeaderS100(l, Pages[CONST_PAGEINDEX_INDENTIFY].Registers[30000] as TRegister_Simply, "TC-8", (ushort)0x6B00, Pages[CONST_PAGEINDEX_STATUS].Registers[30028] as TRegister_Parent);
            // Both stop events share one handler, which re-enables read events and clears opacity
            // on every register.
            onStop += new SenderDelegate(Driver_onStop);
            onNeedStop += new SenderDelegate(Driver_onStop);

            // The identity page is the starting current page. TaskProcessing already polls it, so
            // no extra read happens until the current page becomes the interface or configuration
            // page.
            CurrentPage = pages[CONST_PAGEINDEX_INDENTIFY];
        }

        /// <summary>
        /// Relabels and rescales the input register of one channel when that channel's type on the
        /// identity page changes. sender must be a child of 30007 or 30008: the parent's offset
        /// picks the bank, and the child's position in Childs gives 0 to 3. value must be a boxed
        /// byte, or the unboxing cast throws.
        /// </summary>
        void channel_type_OnValueChanged(object sender,object value)
        {
            // Any parent other than 30007 counts as the second bank; only children of 30007 and
            // 30008 are subscribed.
            int page_offset= (((sender as TRegister_Child).Parent as TRegister_Parent).Offset==30007) ? 0:1;
            int index=(((sender as TRegister_Child).Parent as TRegister_Parent).Childs.IndexOf(sender as IRegisterVision));
            // Example: the third child (index 2) of 30008 gives 1 * 4 + 2 = 6, which is channel 7,
            // whose value register is 30019 + 6 = 30025.
            int editing_channel = (page_offset * 4) + index;
            byte channel_value=(byte)value;
            // Code 15 is the only entry in the list that is not a thermocouple. It gets
            // Multiplexor 1.0 and a different unit label; every other code gets 0.1 and °C.
            bool btemperature=(channel_value!=15);
            ((pages[CONST_PAGEINDEX_INPUTS].Registers[(uint)(30019 + editing_channel)] as TRegister_Simply)).Header = "Канал-" + (editing_channel+1).ToString() + " Значение " + (btemperature?"температуры, °С":"сопротивления, Ом");
            ((pages[CONST_PAGEINDEX_INPUTS].Registers[(uint)(30019 + editing_channel)] as TRegister_Simply)).Multiplexor = (btemperature?0.1:1.0);            
        }

        #region Saveable
        /// <summary>
        /// Writes every page and register to an XML file. The root Modul holds an Identify element
        /// with Name S100 and Type, then Pages with one Page per page, keyed by Header. Each Page
        /// holds one Register per register, with its hex offset and the text ParseBuffer makes of
        /// GetValue. Any exception, including I/O failures from Save, is reported with one message
        /// and yields false.
        /// </summary>
        public bool SaveAs(System.IO.FileInfo file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement rootElement = doc.CreateElement("Modul");
                XmlElement identifyElement = doc.CreateElement("Identify");
                CreateAttributeForElement(doc, ref identifyElement, "Name", "S100");
                // Type is the module type shifted left eight bits, as four hex digits: 107 gives
                // 0x6B00, written as 6B00.
                CreateAttributeForElement(doc, ref identifyElement, "Type", (Convert.ToUInt16((pages[0].Registers[30000] as IRegisterVision).Value) << 8).ToString("X4"));
                rootElement.AppendChild(identifyElement);
                XmlElement pagesElement = doc.CreateElement("Pages");
                foreach (IPage page in pages)
                {
                    XmlElement pageElement = doc.CreateElement("Page");
                    CreateAttributeForElement(doc, ref pageElement, "Header", page.Header);
                    // Parents are stored under their own register number, so the file holds one
                    // entry per register number, not one per child field.
                    foreach (IRegisterMemory r in page.Registers.Values)
                    {
                        XmlElement registerElement = doc.CreateElement("Register");
                        // Offsets are written as four hex digits, so 30000 becomes 7530 and 45009
                        // becomes AFD1; Read parses them back with base 16.
                        CreateAttributeForElement(doc, ref registerElement, "Offset", r.Offset.ToString("X4"));
                        CreateAttributeForElement(doc, ref registerElement, "Value", ParseBuffer(r.GetValue()));
                        pageElement.AppendChild(registerElement);
                    }
                    pagesElement.AppendChild(pageElement);
                }
                rootElement.AppendChild(pagesElement);
                doc.AppendChild(rootElement);
                // Nothing is written to disk until the whole document is built, so a failure while
                // building leaves any existing file untouched.
                doc.Save(file.FullName);
                return true;
            }
            catch (Exception ex)
            {
                MakeException("Не удалось сохранить файл регистров");
                return false;
            }
        }
        /// <summary>
        /// Loads a file written by SaveAs into the registers of this instance. Read events are
        /// switched off for the whole load and switched back on at every exit: success, rejection
        /// or exception. The file must be S100 with type 6B00. Pages are matched by Header text and
        /// registers by hex offset, and anything without a match is skipped, so a file with a
        /// different layout loads only the registers it shares with this one.
        /// </summary>
        public bool Read(System.IO.FileInfo file)
        {
            try
            {
                UInt32 offset;
                string header;
                XmlDocument doc = new XmlDocument();
                // A missing file or malformed XML throws here and ends in the catch with the
                // damaged-file message.
                doc.Load(file.FullName);
                XmlNode rootNode = doc.DocumentElement;
                // This must happen before any SetValue below. Each return path has to restore it,
                // or the pages stay with GenerateReadEvents false.
                foreach (IPage page in pages) page.GenerateReadEvents = false;

                // Access is by position: Name must be the first attribute of the root's first
                // child, and Type its second attribute. A reordered or hand-edited file fails
                // these checks or throws.
                string name = rootNode.ChildNodes[0].Attributes[0].Value.ToString();
                if (name != "S100")
                {
                    MakeException("Модуль в файле не принадлежит линейке S100!");
                    foreach (IPage page in pages) page.GenerateReadEvents = true;
                    return false;
                }
                // Type is parsed as hex, so 6B00 becomes 0x6B00. A file saved from another module
                // type is rejected here; for example, code 109 gives 6D00.
                ushort type = Convert.ToUInt16(rootNode.ChildNodes[0].Attributes[1].Value, 16);
                if (type != 0x6B00)
                {
                    MakeException("Тип сохранённой конфигурации не совпадает с модулем TC8!");
                    foreach (IPage page in pages) page.GenerateReadEvents = true;
                    return false;
                }

                // The second child of the root must be the Pages element, and any child of it not
                // named Page throws and is reported as a damaged file.
                foreach (XmlNode i in rootNode.ChildNodes[1].ChildNodes)
                {
                    if (i.Name != "Page") throw new System.Exception();

                    // A Page element without a Header attribute throws a NullReferenceException
                    // here, which the catch reports the same way.
                    header = i.Attributes["Header"].Value;
                    foreach (IPage page in pages)
                    {
                        // String.Equals compares ordinally, so values saved under a header that
                        // differs in any character are ignored.
                        if (page.Header.Equals(header))
                        {
                            //Обработка регистров
                            foreach (XmlNode ir in i.ChildNodes)
                            {
                                // Each Register needs Offset and Value attributes. The offset must
                                // match a key on this same page, so a value saved under another
                                // page is not moved across.
                                offset = Convert.ToUInt32(ir.Attributes["Offset"].Value, 16);
                                // UnParseBuffer reverses the ParseBuffer text written by SaveAs,
                                // and the bytes go to SetValue of the register with that offset.
                                byte[] buffer = UnParseBuffer(ir.Attributes["Value"].Value);
                                if (page.Registers.ContainsKey(offset))
                                    page.Registers[offset].SetValue(buffer);
                            }

                        }
                        else { /* Пропускаем страницы которых нету, нафига ругаться-то? */ }
                    }
                }
                // Restored on success; the two rejection branches and the catch restore it
                // themselves.
                foreach (IPage page in pages) page.GenerateReadEvents = true;
                return true;
            }
            catch (Exception ex)
            {
                // Values are applied one register at a time, so a failure partway through leaves
                // the registers handled before it already set from the file.
                MakeException("Файл регистров повреждён либо имеет неверный формат");
                foreach (IPage page in pages) page.GenerateReadEvents = true;
                return false;
            }
        }
#endregion

#region IDisposable
        /// <summary>
        /// Detaches the eight channel-type handlers attached in the constructor. Removing a newly
        /// created delegate works because delegates compare equal by target and method. The polling
        /// thread and the views are not touched here.
        /// </summary>
        public void Dispose()
        {
            (pages[0].Registers[30007] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[1].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[2].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30007] as TRegister_Parent).Childs[3].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[0].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[1].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[2].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
            (pages[0].Registers[30008] as TRegister_Parent).Childs[3].OnValueChanged -= new RegisterValueChangedDelegate(channel_type_OnValueChanged);
        }
#endregion

        /// <summary>
        /// Polling state. Only the IsTaskCircler setter changes it, and TaskProcessing reads it
        /// through that property on the polling thread.
        /// </summary>
        private bool isTaskCircler = false;
        /// <summary>
        /// The thread running TaskProcessing. It is null until polling is first switched on and is
        /// kept after it ends, so TaskCirclerModed can check IsAlive.
        /// </summary>
        private Thread threadTaskCircler;

        /// <summary>
        /// Reads the five pages once, in index order. Each of these pages subscribes NeedRead to
        /// Page_NeedRead, which queues a request frame and calls StartSend.
        /// </summary>
        public void ReadAll()
        {
            Pages[CONST_PAGEINDEX_INDENTIFY].Read();
            Pages[CONST_PAGEINDEX_INPUTS].Read();
            Pages[CONST_PAGEINDEX_STATUS].Read();
            Pages[CONST_PAGEINDEX_INTERFACE].Read();
            Pages[CONST_PAGEINDEX_CHANNELS].Read();
        }
        /// <summary>
        /// Sends a write from the interface or configuration page as two frames: a fixed
        /// service-mode frame, then the data frame, both queued before one StartSend. The data
        /// frame follows the Modbus write-multiple layout: address, function, start register high
        /// and low, register count high and low, byte count, then the data bytes as given.
        /// </summary>
        private void Page_NeedWrite_config(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            //вход в сервисный режим
            AddPackToList(GeneratePack(new byte[] { this.Addres, 0x44, 0x4E, 0x21, 0x00, 0x01, 0x02, 0xA5, 0x5A }));
            //отсылка данных
            byte[] _pack = new byte[7 + buffer.Length];
            // Example: offset 45009 (0xAFD1) and 3 registers give the bytes Addres, function,
            // 0xAF, 0xD1, 0x00, 0x03, 0x06, followed by six data bytes.
            _pack[0] = this.Addres;
            _pack[1] = function;
            _pack[2] = (byte)(offset >> 8);
            _pack[3] = (byte)offset;
            _pack[4] = (byte)(count_regs >> 8);
            _pack[5] = (byte)count_regs;
            // The byte count comes from count_regs rather than buffer.Length, and the cast keeps
            // only the low eight bits, so counts up to 127 are represented.
            _pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++) _pack[7 + i] = buffer[i];
                AddPackToList(GeneratePack(_pack));
            
            // Both frames are queued, in the order they are to go out, before sending starts.
            StartSend();

        }
        /// <summary>
        /// Builds the same data frame as Page_NeedWrite_config, without the service-mode frame in
        /// front.
        /// </summary>
        private void Page_NeedWrite(byte function, ushort offset, ushort count_regs, byte[] buffer)
        {
            byte[] _pack = new byte[7 + buffer.Length];
            _pack[0] = this.Addres;
            _pack[1] = function;
            _pack[2] = (byte)(offset >> 8);
            _pack[3] = (byte)offset;
            _pack[4] = (byte)(count_regs >> 8);
            _pack[5] = (byte)count_regs;
            _pack[6] = (byte)(count_regs * 2);
            for (int i = 0; i < buffer.Length; i++) _pack[7 + i] = buffer[i];
            AddPackToList(GeneratePack(_pack));
            StartSend();
        }
        /// <summary>
        /// Queues a six-byte read request (address, function, start high and low, count high and
        /// low) and starts sending. For example, offset 30018 and 9 registers give 0x75, 0x42,
        /// 0x00, 0x09 after the address and function bytes.
        /// </summary>
        private void Page_NeedRead(byte function, ushort offset, ushort count_regs)
        {
            AddPackToList(GeneratePack(new byte[] { this.Addres, function, (byte)(offset >> 8), (byte)offset, (byte)(count_regs >> 8), (byte)count_regs }));
            StartSend();
        }

        /// <summary>
        /// Formats register 30003 as an unsigned number padded to eight digits, so 42 becomes
        /// 00000042. The cast unboxes, so Value must be a boxed ushort.
        /// </summary>
        public string FactoryNumber
        {
            get { return string.Format("{0:00000000}", (ushort)(Pages[0].Registers[30003] as IRegisterVision).Value); }
        }
        public string Name
        {
            get { return "S100-TC"; }
        }

        /// <summary>
        /// Switches background polling; setting the current value again does nothing. The field
        /// changes before TaskCirclerModed runs, so the new thread's loop sees true on its first
        /// check. IsTaskCirclerModed fires after the thread has been started or aborted.
        /// </summary>
        public bool IsTaskCircler
        {
            get { return isTaskCircler; }
            set
            {
                if (isTaskCircler == value) return;
                isTaskCircler = value;
                TaskCirclerModed(value);
                if (IsTaskCirclerModed != null) IsTaskCirclerModed(this);
            }
        }
        /// <summary>
        /// Stopping aborts a live polling thread. Starting returns early while an earlier thread is
        /// still alive, instead of creating a second one. If creating or starting the thread
        /// throws, the driver is stopped with Stop(true).
        /// </summary>
        private void TaskCirclerModed(bool circler)
        {
            if (!circler)
            {
                if (threadTaskCircler != null) if (threadTaskCircler.IsAlive) threadTaskCircler.Abort();
            }
            else
            {
                try
                {
                    if ((threadTaskCircler != null) && (threadTaskCircler.IsAlive)) return;
                    threadTaskCircler = new Thread(TaskProcessing);
                    threadTaskCircler.Name = "Controller_Circler";
                    // A background thread does not keep the process alive when the application
                    // exits.
                    threadTaskCircler.IsBackground = true;
                    threadTaskCircler.Start();
                }
                catch
                {
                    Stop(true);
                }
            }
        }
        /// <summary>
        /// Polling loop on the background thread. Every Settings_Interval it reads the status,
        /// identity and input pages, plus the current page when that is none of those three. It
        /// adds requests only when the send queue is empty, so nothing is queued while earlier
        /// requests are still waiting. Any exception, including the abort from TaskCirclerModed,
        /// leaves the loop and ends the thread quietly.
        /// </summary>
        private void TaskProcessing()
        {
            try
            {               
                while (IsTaskCircler)
                {
                    // Sleeping first means the first poll comes one interval after polling is
                    // switched on.
                    Thread.Sleep(Settings_Interval);
                    if (QueueCount == 0)
                    { 
                        Pages[CONST_PAGEINDEX_STATUS].Read();
                        Pages[CONST_PAGEINDEX_INDENTIFY].Read();
                        Pages[CONST_PAGEINDEX_INPUTS].Read();
                        // The comparison is by reference, so the extra read covers only the
                        // interface and configuration pages. Example: with the interface page
                        // current, each idle cycle issues four page reads; with the inputs page
                        // current, it issues three.
                        if((Pages[CONST_PAGEINDEX_STATUS] != CurrentPage)&&(Pages[CONST_PAGEINDEX_INDENTIFY] != CurrentPage)&&(Pages[CONST_PAGEINDEX_INPUTS] != CurrentPage))CurrentPage.Read(); 
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Raised by AnalyzeAnswerRTU with the sent and received packs as text joined by =&gt;,
        /// before any checking.
        /// </summary>
        public event SenderStringDelegate onPackRecived;
        /// <summary>
        /// Raised by the IsTaskCircler setter after each real change.
        /// </summary>
        public event SenderDelegate IsTaskCirclerModed;
        public event SenderByteDelegate OnNeedChangeAddres;
        /// <summary>
        /// The page list in CONST_PAGEINDEX order. Pages returns this same instance, so callers see
        /// and change the same list.
        /// </summary>
        private List<IPage> pages = new List<IPage>();
        /// <summary>
        /// Set by callers through CurrentPage with no check. TaskProcessing reads it on the polling
        /// thread to decide the extra read.
        /// </summary>
        private IPage currentPage = null;

        public List<IPage> Pages
        {
            get { return pages; }
        }

        public IPage CurrentPage
        {
            get { return currentPage; }
            set
            {                
                currentPage = value;                
            }
        }

        /// <summary>
        /// Built in the constructor and exposed as vFooter and vHeader.
        /// </summary>
        private System.Windows.Controls.UserControl vfooter = null;
        private System.Windows.Controls.UserControl vheader = null;


        /// <summary>
        /// Handler for both onStop and onNeedStop. It turns read events back on for every page and
        /// clears IsOpacity on every register. Registers that implement IRegisterVision are handled
        /// directly, and a TRegister_Parent that does not is handled through its Childs.
        /// </summary>
        private void Driver_onStop(object sender)
        {
            foreach (var page in Pages)
            {
                page.GenerateReadEvents = true;
                foreach (var register in page.Registers.Values)
                {
                    if (register is IRegisterVision) (register as IRegisterVision).IsOpacity = false;
                    else if (register is TRegister_Parent)
                    {
                        foreach (var subregister in (register as TRegister_Parent).Childs) subregister.IsOpacity = false;
                    }
                }
            }
        }

        public UserControl vFooter { get { return vfooter; } }
        public UserControl vHeader { get { return vheader; } }

        /// <summary>
        /// Handles one request/answer pair. A Modbus exception answer (function code + 128) is
        /// reported by its code, except code 6, which returns false like a missing data buffer. Any
        /// other answer has its register numbers taken from the sent pack. The pages whose marker
        /// register is among those numbers are confirmed as read or written, and the words are
        /// copied into every register with a matching number.
        /// </summary>
        protected bool AnalyzeAnswerRTU(Pack sPack, Pack rPack)
        {
            if (onPackRecived != null) onPackRecived(this, sPack.ToString() + " => " + rPack.ToString());
            //синтаксически пакет корректен??
            if (rPack.Function == sPack.Function + 128)
            {
                //ошибка запроса
                string exception="";
                // Codes 1 to 4 and 6 are the standard Modbus exception codes named here; any other
                // code gets the generic text.
                switch (rPack.Buffer[rPack.ErrCodeIndex])
                {
                    case 0x01: exception = "Принятый код функции не поддерживается"; break;
                    case 0x02: exception = "Указанный адрес данных не доступен"; break;
                    case 0x03: exception = "Недопустимая величина данных"; break;
                    case 0x04: exception = "Заблокирован от записи"; break;
                    // Code 6 returns before MakeException, so no message is shown and the method
                    // answers false.
                    case 0x06: exception = "Нужно повторить"; return false;
                    default: exception = "Неидентефицируемый код ошибки"; break;
                }
                MakeException("Некорректное обращение к ПЛК: " + exception);
                return true;
            }
            // Register numbers come from the request, because a Modbus answer to a read carries
            // only data and an answer to a write carries no register values. For writes, the
            // values are taken from the request, so the registers end up holding what was sent.
            UInt32[] offset_array = sPack.GetRegNums();
            byte[] buffer=(sPack.isWrite) ? sPack.GetRegsBuffer() : rPack.GetRegsBuffer();
            // Without a buffer, no page is confirmed and no register is assigned.
            if (buffer == null) return false;

            //Верификация порций чтения
            if (offset_array.Contains<UInt32>(45034)) { if (sPack.isWrite) Pages[4].CallWrited(); else Pages[4].CallReaded(); }
            // Each page is confirmed by one marker register: 45034 for page 4, 45000 for page 3,
            // 30019 for page 1, 30027 for page 2 and 30000 for page 0. A read of 30018 to 30026
            // contains 30019, so it confirms the inputs page; a range without a page's marker
            // confirms nothing for that page.
            if (offset_array.Contains<UInt32>(45000)) { if (sPack.isWrite) Pages[3].CallWrited(); else Pages[3].CallReaded(); }
            if (offset_array.Contains<UInt32>(30019)) { if (sPack.isWrite) Pages[1].CallWrited(); else Pages[1].CallReaded(); }
            if (offset_array.Contains<UInt32>(30027)) { if (sPack.isWrite) Pages[2].CallWrited(); else Pages[2].CallReaded(); }
            if (offset_array.Contains<UInt32>(30000)) { if (sPack.isWrite) Pages[0].CallWrited(); else Pages[0].CallReaded(); }
            //Распределение по местам в страницы
            try
            {
                // Word i of the buffer belongs to offset_array[i], which assumes the register
                // numbers follow buffer order one word each. For example, i = 2 copies buffer
                // bytes 4 and 5.
                for (int i = 0; i < offset_array.Length; i++)
                {
                    uint offset = offset_array[i];
                    // All pages are searched, so a number defined on two pages would be set on
                    // both; the numbers defined in this class are distinct across pages.
                    foreach (IPage page in pages)
                    {
                        if (page.Registers.ContainsKey(offset))
                        {
                            int length = 1;
                            IRegisterMemory _register = page.Registers[offset];
                            // A TRegister_Mega takes Length words starting at the same position,
                            // so with Length 2 at position i it copies bytes 2i to 2i+3. A buffer
                            // that is too short throws IndexOutOfRangeException, which is caught
                            // below.
                            if (_register is TRegister_Mega) length = (_register as TRegister_Mega).Length;
                            byte[] _register_value = new byte[length * 2];
                            for (uint j = 0; j < length; j++)
                            {
                                _register_value[j * 2] = buffer[(j + i) * 2];
                                _register_value[(j * 2) + 1] = buffer[((j + i) * 2) + 1];
                            }
                            _register.SetValue(_register_value);
                        }
                    }
                }
            }
            catch (Exception ex) { MakeException(ex.Message); }
            // Also reached after a distribution failure, which is reported only through
            // MakeException.
            return true;
        }


       
    }
}
