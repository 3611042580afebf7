/*
 * Holds a single 16-bit register value for a device page and decodes raw bytes into a boxed Value
 * and encodes it back, with the same events as the multi-word register. SetValue optionally swaps
 * the two bytes of the word, decodes by ValueType and raises OnValueReaded. GetValue produces the
 * two bytes to write. The small types keep their byte in one half of the word, and
 * TRegister_Parent reads that byte when packing several children into one word as bit fields.
 */
using System;
using System.Collections.Generic;
namespace BelriZa.Core.Model
{
    public class TRegister_Simply : IRegisterMemory, IRegisterVision
    {
        #region IRegisterMemory
        public event SenderDelegate IsAlarmChanged;
        public event SenderDelegate HeaderChanged;
        public event SenderDelegate IsHiddenChanged;
        public event SenderDelegate IsReadOnlyChanged;
        public event RegisterValueReadedDelegate OnValueReaded;
        public event RegisterValueChangedDelegate OnValueChanged;
        public event SenderResultBoolDelegate ComboBoxValuesChanged;
        /// <summary>
        /// Notifies ComboBoxValuesChanged subscribers, then raises OnValueChanged with the
        /// unchanged Value whatever they return.
        /// </summary>
        public void ComboBoxValuesChange()
        {
            bool result = false;
            if (ComboBoxValuesChanged != null) result = ComboBoxValuesChanged(this);
            OnValueChanged?.Invoke(this, Value);
        }
        public void CallOnValueChanged()
        {
            OnValueChanged?.Invoke(this, Value);
        }

        private bool isExtended = false;

        public bool IsExtended { get { return isExtended; } set { isExtended = value; } }
        private bool isAlarm = false;
        /// <summary>
        /// Raises its event only on a real change. IsHidden, IsReadOnly and Header raise theirs on
        /// every assignment.
        /// </summary>
        public bool IsAlarm { get { return isAlarm; } set { if (isAlarm == value) return; isAlarm = value; IsAlarmChanged?.Invoke(this); } }
        private double multiplexor = 1;
        public double Multiplexor
        {
            get
            {
                return multiplexor;
            }
            // Always stores the factor, but raises OnValueChanged only when it differs and
            // VisionType is Multiplexor.
            set
            {
                bool isChanged = false;
                if (multiplexor != value && VisionType == ERegVisionType.Multiplexor) isChanged = true;
                multiplexor = value;
                if (isChanged) CallOnValueChanged();
            }
        }
        private bool isEx = false;
        private bool isSingleWrite = false;
        public bool IsEx => isEx;
        public bool IsSingleWrite => isSingleWrite;
        private bool isOpacity = false;
        public bool IsOpacity { get { return isOpacity; } set { if (isOpacity == value) return; isOpacity = value; OpacityChanged?.Invoke(this); } }
        public event SenderDelegate OpacityChanged;
        /// <summary>
        /// Always one 16-bit word, so SetValue swaps only bytes 0 and 1 and the 16-bit types need
        /// exactly two bytes.
        /// </summary>
        public byte Length => (byte)1;
        private string toolTip = "";
        public string ToolTip { get { return toolTip; } set { toolTip = value; } }

        private bool isHidden = false;
        public bool IsHidden { get { return isHidden; } set { isHidden = value; IsHiddenChanged?.Invoke(this); } }

        private bool isReadOnly = false;
        public bool IsReadOnly { get { return isReadOnly; } set { isReadOnly = value; IsReadOnlyChanged?.Invoke(this); } }

        private bool isAlarming = false;
        public bool IsAlarming { get { return isAlarming; } set { isAlarming = value;  } }

        private IPage page = null;
        private uint offset = 0;
        /// <summary>
        /// The initial value is a boxed Int16 0. Boxed Equals also compares types, so a default of
        /// another type, such as byte 0, still counts as a change.
        /// </summary>
        private object value = (Int16)0;
        private object _default = (Int16)0;
        private string header = "register";
        private ERegValueType valueType = ERegValueType.Int16;
        private ERegVisionType visionType = ERegVisionType.Numeric;
        public IPage Page => page;
        public uint Offset => offset;
        /// <summary>
        /// Returns early when Equals reports the same value, so OnValueChanged fires only on a
        /// change. Unlike the multi-word register, there is no element-wise array comparison.
        /// </summary>
        public object Value { get { return value; } set { if (this.value.Equals(value)) return; this.value = value; OnValueChanged?.Invoke(this, value); } }
        public object Default => _default;
        public string Header { get { return header; } set { header = value; HeaderChanged?.Invoke(this); } }
        public ERegValueType ValueType => valueType;
        public ERegVisionType VisionType => visionType;

        #endregion
        #region IRegisterVision

        private List<ComboBoxValue> comboBoxValues = new List<ComboBoxValue>();
        public List<ComboBoxValue> ComboBoxValues => comboBoxValues;
        public IRegisterVision AddComboBoxValue(ComboBoxValue value)
        {
            comboBoxValues.Add(value);
            return this;
        }
        #endregion
        /// <summary>
        /// The overloads differ only in isEx and isSingleWrite, which the shorter ones leave false.
        /// Each overload ends by copying Default into Value.
        /// </summary>
        public TRegister_Simply(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType, bool _isEx, bool _isSingleWrite)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = _isEx;
            isSingleWrite = _isSingleWrite;
            SetDefault();
        }
        public TRegister_Simply(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType, bool _isEx)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = _isEx;
            SetDefault();
        }
        public TRegister_Simply(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = false;
            SetDefault();
        }
        /// <summary>
        /// Always assigns Default and returns true, even when Default is null. The multi-word
        /// register instead returns false and keeps its value in that case.
        /// </summary>
        public bool SetDefault()
        {
            Value = Default;
            return true;
        }
        /// <summary>
        /// Bool, UInt6 and UInt8 return a zero followed by their byte. TRegister_Parent.GetValue
        /// reads exactly that second byte and shifts it left by the child's Offset into the packed
        /// word. Int16 and UInt16 use BitConverter, so on a little-endian host UInt16 0x1234 gives
        /// {0x34,0x12}.
        /// </summary>
        public byte[] GetValue()
        {
            switch (ValueType)
            {
                case ERegValueType.Bool:
                    {
                        return new byte[] { 0, Convert.ToByte(Value) };
                    }
                case ERegValueType.UInt6:
                    {
                        return new byte[] { 0, Convert.ToByte(Value) };
                    }
                case ERegValueType.UInt8:
                    {
                        return new byte[] { 0, Convert.ToByte(Value) };
                    }
                case ERegValueType.Int16:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToInt16(Value));
                        return b;
                    }
                case ERegValueType.UInt16:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToUInt16(Value));
                        return b;
                    }
                default: throw new Exception("неверно указан тип данных регистра");
            }
        }
        public void SetValue(byte[] _buffer)
        {
            byte[] buffer = null;
            // With reversed Modbus order, the two bytes are swapped into a new array, so
            // {0x12,0x34} becomes {0x34,0x12}. BitConverter on a little-endian host then reads
            // that as 0x1234. The input needs at least two bytes.
            if (page.IsModbusReverced)
            {
                buffer = new byte[_buffer.Length];
                for (int i = 0; i < this.Length; i++)
                {
                    buffer[i * 2] = _buffer[i * 2 + 1];
                    buffer[i * 2 + 1] = _buffer[i * 2];
                }
            }
            else buffer = _buffer;
            switch (ValueType)
            {
                // The small types read the first byte with no length check.
                // TRegister_Parent.SetValue passes a two-byte buffer with the child's bits in its
                // first byte. Bool turns any nonzero byte into byte 1, not into bool true.
                case ERegValueType.Bool:
                    {
                        byte v = buffer[0];
                        this.Value = v == 0 ? (byte)0 : (byte)1; OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                // The whole byte is stored, with no masking to six bits.
                case ERegValueType.UInt6:
                    {
                        byte v = buffer[0];
                        this.Value = (byte)v; OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt8:
                    {
                        byte v = buffer[0];
                        this.Value = (byte)v; OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.Int16:
                    {
                        // Needs exactly Length*2 = 2 bytes, throws otherwise, and decodes from
                        // offset 0.
                        if (buffer.Length != Length * 2) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = BitConverter.ToInt16(buffer, 0); OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt16:
                    {
                        if (buffer.Length != Length * 2) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = BitConverter.ToUInt16(buffer, 0); OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                default: throw new Exception("неверно указан тип данных регистра");
            }
        }
    }
}
