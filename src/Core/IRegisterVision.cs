/*
 * Declares the contract for a register shown on a device page. Two enums name the value's binary
 * layout and its display format, and the interface joins them with display flags, change events,
 * combo-box choices, position fields and raw byte access.
 */
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices.Base;
using System;
using System.Collections.Generic;

namespace BelriZa.Core {
    /// <summary>
    /// Binary layouts a register value can take; an implementer reports one through ValueType.
    /// </summary>
    public enum ERegValueType
    {
        Bool,
        //2 bool каждый из них по 4 бита.
        UInt6,
        UInt8,
        Int16,
        UInt16,
        Int32,
        UInt32,
        UInt48,
        UInt64,
        UInt96,
        Float32
    }
    /// <summary>
    /// Display formats for a register; an implementer reports one through VisionType, next to its
    /// ValueType.
    /// </summary>
    public enum ERegVisionType
    {
        Numeric,
        NumericReverced,
        BitControl4,
        BitControl6,
        BitControl8,
        BitControl16,
        Float,
        Hex,
        Hex5,
        IP64,
        HART,
        ComboBox,
        Version,
        Date,
        DateS100,
        FNumberUInt32,
        FNumberUInt16,
        S300MAC_Dis,
        S300MAC_En,
        Multiplexor
    }

    public interface IRegisterVision
    {
        /// <summary>
        /// Several settable flags and Header below are declared beside a Changed event of matching
        /// name; when those events fire is left to implementers.
        /// </summary>
        event SenderDelegate IsAlarmChanged;
        bool IsAlarm { get; set; }
        event SenderDelegate OpacityChanged;
        event SenderResultBoolDelegate ComboBoxValuesChanged;
        event SenderDelegate HeaderChanged;
        event SenderDelegate IsHiddenChanged;
        event SenderDelegate IsReadOnlyChanged;

        void ComboBoxValuesChange();

        event RegisterValueReadedDelegate OnValueReaded;
        event RegisterValueChangedDelegate OnValueChanged;

        void CallOnValueChanged();

        bool IsExtended { get; set; }
        IPage Page { get; }
        bool IsEx { get; }
        bool IsSingleWrite { get; }
        string Header { get; set; }
        string ToolTip { get; set; }
        bool IsReadOnly { get; set; }
        bool IsAlarming { get; set; }
        bool IsOpacity { get; set; }
        bool IsHidden { get; set; }
        double Multiplexor { get; set; }

        List<ComboBoxValue> ComboBoxValues { get; }
        /// <summary>
        /// Returns the interface itself, so AddComboBoxValue calls can be chained when building the
        /// choice list.
        /// </summary>
        IRegisterVision AddComboBoxValue(ComboBoxValue value);

        uint Offset { get; }
        byte Length { get; }

        object Value { get; set; }
        object Default { get; }

        ERegValueType ValueType { get; }
        ERegVisionType VisionType { get; }

        bool SetDefault();

        /// <summary>
        /// Together with SetValue, moves the register's value as a raw byte array, beside the
        /// object-typed Value property.
        /// </summary>
        byte[] GetValue();
        void SetValue(byte[] buffer);
    }
}
