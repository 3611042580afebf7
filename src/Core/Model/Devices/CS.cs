/*
 * Declares the abstract base for drivers derived from Driver, which passes the address byte to the
 * base. It adds nine page index constants numbered 0 to 8, an abstract list of register pages, and
 * an abstract IsTaskCircler flag paired with its IsTaskCirclerModed event. Subclasses supply all
 * of these.
 */
using BelriZa.Core.Model.Devices.Base;
using System.Collections.Generic;

namespace BelriZa.Core.Model.Devices
{
    /// <summary>
    /// Базоавый драйвер
    /// </summary>
    public abstract class CS : Driver
    {
        public const int CONST_PAGEINDEX_INDENTIFY = 0;
        public const int CONST_PAGEINDEX_INTERFACE = 1;
        public const int CONST_PAGEINDEX_ANALOGINPUT = 2;
        public const int CONST_PAGEINDEX_ANALOGOUTPUT = 3;
        public const int CONST_PAGEINDEX_DISCRETEOUTPUT = 4;
        public const int CONST_PAGEINDEX_F_DATA = 5;
        public const int CONST_PAGEINDEX_F_ANALOGINPUT = 6;
        public const int CONST_PAGEINDEX_F_ANALOGOUTPUT = 7;
        public const int CONST_PAGEINDEX_F_INDENTIFY = 8;
        /// <summary>
        /// Конструктор драйвера
        /// </summary>
        public CS(byte _addres) : base(_addres)
        { }
        /// <summary>
        /// Регистры микросхемы
        /// </summary>
        public abstract List<IPage> Pages { get; }
        /// <summary>
        /// The event and the flag are both abstract, so each subclass decides whether and when the
        /// event fires as the flag changes.
        /// </summary>
        public abstract event SenderDelegate IsTaskCirclerModed;
        public abstract bool IsTaskCircler { get; set; }
    }
}
