/*
 * Holds one multi-word register value for a device page and converts between raw byte buffers and
 * a typed boxed Value, raising change events along the way. SetValue takes bytes read from the
 * device, optionally swaps the bytes of each 16-bit word, decodes them by ValueType into Value and
 * fires OnValueReaded. GetValue encodes Value back into bytes. Length counts 16-bit words and is
 * set once in the constructor from ValueType. Float32 registers have an optional fixing mode: it
 * keeps the last ten readings in a ring buffer and, once fixed, replays them instead of decoding
 * new data.
 */
using System;
using System.Collections.Generic;
namespace BelriZa.Core.Model
{
    public class TRegister_Mega : IRegisterMemory, IRegisterVision
    {
        #region IRegisterMemory
        private bool isAlarm = false;
        private double multiplexor = 1;
        private bool isExtended = false;
        public event SenderDelegate IsAlarmChanged;
        public event SenderDelegate HeaderChanged;
        public event SenderDelegate IsHiddenChanged;
        public event SenderDelegate IsReadOnlyChanged;
        public event RegisterValueReadedDelegate OnValueReaded;
        public event RegisterValueChangedDelegate OnValueChanged;
        /// <summary>
        /// Raises IsAlarmChanged only on a real change. IsHidden, IsReadOnly and Header below raise
        /// their events on every assignment, even when the value is the same.
        /// </summary>
        public bool IsAlarm { get {  return isAlarm; }
            set {
                if (isAlarm == value) return;
                isAlarm = value; 
                IsAlarmChanged?.Invoke(this); } }
        public double Multiplexor
        {
            get
            {
                return multiplexor;
            }
            // Always stores the new factor, but raises OnValueChanged only when the factor differs
            // and VisionType is Multiplexor.
            set
            {
                bool isChanged = false;
                if (multiplexor != value && VisionType == ERegVisionType.Multiplexor) isChanged = true;
                multiplexor = value;
                if (isChanged) CallOnValueChanged();
            }
        }
        public bool IsExtended { get { return isExtended; } set { isExtended = value; } }
        public event SenderResultBoolDelegate ComboBoxValuesChanged;
        /// <summary>
        /// Notifies ComboBoxValuesChanged subscribers first, then raises OnValueChanged with the
        /// current Value whatever they return.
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
        private bool isEx = false;
        private bool isSingleWrite = false;
        /// <summary>
        /// Read-only flags fixed at construction. The shorter constructor overloads leave them
        /// false.
        /// </summary>
        public bool IsEx => isEx;
        public bool IsSingleWrite => isSingleWrite;
        private bool isOpacity = false;
        public bool IsOpacity { get { return isOpacity; } set { if (isOpacity == value) return; isOpacity = value; OpacityChanged?.Invoke(this); } }
        public event SenderDelegate OpacityChanged;
        private string toolTip = "";
        public string ToolTip { get { return toolTip; } set { toolTip = value; } }

        private bool isHidden = false;
        public bool IsHidden { get { return isHidden; } set { isHidden = value; IsHiddenChanged?.Invoke(this); } }

        private bool isReadOnly = false;
        public bool IsReadOnly { get { return isReadOnly; } set { isReadOnly = value; IsReadOnlyChanged?.Invoke(this); } }

        private bool isAlarming = false;
        public bool IsAlarming { get { return isAlarming; } set { isAlarming = value; } }

        private IPage page = null;
        /// <summary>
        /// Length in 16-bit words. The default of 2 covers Bool, UInt8, Int32, UInt32 and Float32.
        /// The constructor raises it to 3, 4 or 6 for UInt48, UInt64 and UInt96, which hold 6, 8
        /// and 12 bytes.
        /// </summary>
        private byte length = 2;
        private uint offset = 0;
        /// <summary>
        /// Starts as a boxed uint 0. Equals on boxed values also compares types, so a later
        /// assignment of int 0 still counts as a change.
        /// </summary>
        private object value = 0u;
        private object _default = 0u;
        private string header = "mega";
        private ERegValueType valueType = ERegValueType.UInt32;
        private ERegVisionType visionType = ERegVisionType.Numeric;
        public byte Length => length;
        public IPage Page => page;
        public uint Offset => offset;
        /// <summary>
        /// Returns early without OnValueChanged when the new value equals the current one. Byte
        /// arrays are compared element by element because Equals on arrays matches only the same
        /// instance. For example, a current {1,2,3} and a new {1,2,3} return early, while {1,2,4}
        /// is stored.
        /// </summary>
        public object Value { get { return value; } set { if (Value.Equals(value) ) return; if (value is byte[] && Value is byte[] )
                {
                    int a1 = (value as byte[]).Length;
                    int b1 = (Value as byte[]).Length;
                    if (a1==b1)
                    {
                        bool e = true;
                        for (int i = 0; i<a1; i++ )
                        {
                            if ((value as byte[])[i] != (Value as byte[])[i])
                            { e = false;break; }
                            
                        }
                        if (e) return;
                    }
                    
                }
                // The array reference itself is stored, not a copy.
                this.value = value; OnValueChanged?.Invoke(this, value); } }
        public object Default => _default;
        public string Header { get { return header; } set { header = value; HeaderChanged?.Invoke(this); } }
        public ERegValueType ValueType => valueType;
        public ERegVisionType VisionType => visionType;
        #endregion

        #region  IRegisterVision
        private List<ComboBoxValue> comboBoxValues = new List<ComboBoxValue>();
        public List<ComboBoxValue> ComboBoxValues => comboBoxValues;
        public IRegisterVision AddComboBoxValue(ComboBoxValue value)
        {
            comboBoxValues.Add(value);
            return this;
        }
        #endregion

        /// <summary>
        /// The three constructor overloads differ only in how isEx and isSingleWrite are set.
        /// </summary>
        public TRegister_Mega(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType, bool _isEx, bool _isSingleWrite)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = _isEx;
            // Length stays at 2 words unless the type is one of these three.
            if (_valueType == ERegValueType.UInt48) { this.length = 3; }
            if (_valueType == ERegValueType.UInt64) { this.length = 4; }
            if (_valueType == ERegValueType.UInt96) { this.length = 6; }
            this.isSingleWrite = _isSingleWrite;
            // SetDefault goes through the Value setter, and no handlers can be attached yet, so it
            // raises nothing. When Default is null, SetDefault returns false and the switch below
            // writes a zero of the matching type straight into the field, for example 12 zero
            // bytes for UInt96. Types not listed keep the initial uint 0.
            SetDefault();
            if (Default == null)
            {
                switch (_valueType)
                {
                    case ERegValueType.Bool: value = (Boolean)false; break;
                    case ERegValueType.Float32: value = (Single)0; break;
                    case ERegValueType.Int16: value = (Int16)0; break;
                    case ERegValueType.UInt16: value = (UInt16)0; break;
                    case ERegValueType.Int32: value = (Int32)0; break;
                    case ERegValueType.UInt32: value = (UInt32)0; break;
                    case ERegValueType.UInt48: value = new byte[6]; break;
                    case ERegValueType.UInt64: value = (UInt64)0; break;
                    case ERegValueType.UInt96: value = new byte[12]; break;
                    case ERegValueType.UInt8: value = (byte)0; break;
                }
            }
        }
        /// <summary>
        /// Same as the full overload, but isSingleWrite stays false.
        /// </summary>
        public TRegister_Mega(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType, bool _isEx)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = _isEx;
            if (_valueType == ERegValueType.UInt48) { this.length = 3; }
            if (_valueType == ERegValueType.UInt64) { this.length = 4; }
            if (_valueType == ERegValueType.UInt96) { this.length = 6; }
            SetDefault();
            if (Default == null)
            {
                switch (_valueType)
                {
                    case ERegValueType.Bool: value = (Boolean)false; break;
                    case ERegValueType.Float32: value = (Single)0; break;
                    case ERegValueType.Int16: value = (Int16)0; break;
                    case ERegValueType.UInt16: value = (UInt16)0; break;
                    case ERegValueType.Int32: value = (Int32)0; break;
                    case ERegValueType.UInt32: value =(UInt32)0; break;
                    case ERegValueType.UInt48: value = new byte[6]; break;
                    case ERegValueType.UInt64: value = (UInt64)0; break;
                    case ERegValueType.UInt96: value = new byte[12]; break;
                    case ERegValueType.UInt8: value = (byte)0; break;
                }
            }
        }
        /// <summary>
        /// Both isEx and isSingleWrite stay false here.
        /// </summary>
        public TRegister_Mega(IPage _page, uint _offset, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType)
        {
            page = _page;
            offset = _offset;
            isReadOnly = _isReadOnly;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;
            isEx = false;
            if (_valueType == ERegValueType.UInt48) { this.length = 3; }
            if (_valueType == ERegValueType.UInt64) { this.length = 4; }
            if (_valueType == ERegValueType.UInt96) { this.length = 6; }
            SetDefault();
            if (Default == null)
            {
                switch (_valueType)
                {
                    case ERegValueType.Bool: value = (Boolean)false; break;
                    case ERegValueType.Float32: value = (Single)0; break;
                    case ERegValueType.Int16: value = (Int16)0; break;
                    case ERegValueType.UInt16: value = (UInt16)0; break;
                    case ERegValueType.Int32: value = (Int32)0; break;
                    case ERegValueType.UInt32: value = (UInt32)0; break;
                    case ERegValueType.UInt48: value = new byte[6]; break;
                    case ERegValueType.UInt64: value = (UInt64)0; break;
                    case ERegValueType.UInt96: value = new byte[12]; break;
                    case ERegValueType.UInt8: value = (byte)0; break;
                }
            }
        }
        /// <summary>
        /// Returns false and leaves Value untouched when no default was given. Otherwise it assigns
        /// Default through Value, which fires OnValueChanged if the value differs.
        /// </summary>
        public bool SetDefault()
        {
            if (Default != null)
            {
                Value = Default;
                return true;
            }
            else return false;
        }
        /// <summary>
        /// Encodes Value into the bytes sent to the device. BitConverter uses the host byte order,
        /// so on a little-endian host UInt32 5 becomes {5,0,0,0}. Int16 and UInt16 are accepted by
        /// the constructor but fall to the default branch here and throw.
        /// </summary>
        public byte[] GetValue()
        {
            switch (ValueType)
            {
                case ERegValueType.Bool:
                    {
                        // Bool and UInt8 fill a two-word buffer with their byte in the last
                        // position, the same position SetValue reads it back from.
                        return new byte[] { 0, 0, 0,Convert.ToByte(Value)};
                    }
                case ERegValueType.UInt8:
                    {
                        return new byte[] { 0, 0, 0, Convert.ToByte(Value) };
                    }
                case ERegValueType.Int32:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToInt32(Value));
                        return b;
                    }
                case ERegValueType.UInt32:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToUInt32(Value));
                        return b;
                    }
                case ERegValueType.UInt48:
                    {
                        // Returns the stored array itself, so writing into the result changes
                        // Value without raising OnValueChanged.
                        byte[] b = Value as byte[];
                        return b;
                    }
                case ERegValueType.UInt64:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToUInt64(Value));
                        return b;
                    }
                case ERegValueType.UInt96:
                    {
                        byte[] b = Value as byte[];
                        return b;
                    }
                case ERegValueType.Float32:
                    {
                        byte[] b = BitConverter.GetBytes(Convert.ToSingle(Value));
                        return b;
                    }
                default: throw new Exception("неверно указан тип данных регистра");
            }
        }

        private static Random random = new Random();
        private bool isFixed = false;
        /// <summary>
        /// Can become true only while IsFixable is set. In that case each assignment, true or
        /// false, also snapshots the current Value as the fallback float, so Value must be
        /// convertible to float.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return isFixed;
            }
            set
            {
                if (IsFixable)
                    {
                    isFixed = value;
                    fixedValue= Convert.ToSingle(Value);
                    }
                else isFixed = false;
            }
        }
        private bool isFixable = false;
        /// <summary>
        /// Only Float32 registers accept the flag. On a Float32 register any assignment, true or
        /// false, allocates a fresh ten-slot sample buffer and resets the write index and the
        /// sample count. Other types force the flag to false and drop the buffer.
        /// </summary>
        public bool IsFixable
        {
            get
            {
                return isFixable;
            }
            set
            {
                if (ValueType == ERegValueType.Float32) { isFixable = value; fixable_values = new float[10]; correte = 0; collected = 0; }
                else { isFixable = false; fixable_values = null; }
            }
        }
        private float fixedValue = 0;
        /// <summary>
        /// Next slot to overwrite in fixable_values, wrapping from 9 back to 0. The field after it
        /// counts filled slots up to 10, so after 12 readings the index is 2 and the count is 10.
        /// </summary>
        private int correte = 0;
        private int collected = 0;
        private float[] fixable_values = null;
        /// <summary>
        /// Decodes a device buffer into Value, then raises OnValueReaded; OnValueChanged also fires
        /// when the setter sees a change. Every multi-byte type needs exactly Length*2 bytes and
        /// throws otherwise.
        /// </summary>
        public void SetValue(byte[] _buffer)
        {
            // While fixed, the buffer is ignored and a random slot from 0 to 9 is picked. A filled
            // slot returns its stored sample; an unfilled one returns the snapshot. With 4 samples
            // collected, c=2 gives fixable_values[2] and c=7 gives fixedValue. No new samples are
            // recorded in this mode.
            if (IsFixed)
            {
                int c = random.Next(0, 10);
                this.Value = c < collected ? fixable_values[c] : fixedValue; OnValueReaded?.Invoke(this, Value);
                return;
            }
            byte[] buffer = null;
            // For reversed Modbus order, the two bytes of each of the first Length words are
            // swapped into a new array, leaving the caller's buffer untouched. For Length 2,
            // {A,B,C,D} becomes {B,A,D,C}. The input must hold at least Length*2 bytes.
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
                case ERegValueType.Bool:
                    {
                        // Reads only the last byte and turns any nonzero value into 1, stored as a
                        // byte rather than a bool, so {0,0,0,5} gives 1.
                        byte v = buffer[buffer.Length-1];
                        this.Value = v == 0 ? (byte)0 : (byte)1; OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt8:
                    {
                        byte v = buffer[buffer.Length - 1];
                        this.Value = (byte)v; OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.Int32:
                    {
                        if (buffer.Length != 4) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = BitConverter.ToInt32(buffer, 0); OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt32:
                    {
                        if (buffer.Length != 4) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value =BitConverter.ToUInt32(buffer,0);OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt48:
                    {
                        if (buffer.Length != 6) throw new Exception("В метод SetValue подано неверное число байт");
                        // The clone gives Value its own array, so later reuse of the buffer by the
                        // caller cannot change the stored value.
                        this.Value = buffer.Clone();OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt64:
                    {
                        if (buffer.Length != 8) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = (UInt64)BitConverter.ToUInt64(buffer, 0);OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.UInt96:
                    {
                        if (buffer.Length != 12) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = buffer.Clone();OnValueReaded?.Invoke(this, Value);
                        break;
                    }
                case ERegValueType.Float32:
                    {
                        if (buffer.Length != 4) throw new Exception("В метод SetValue подано неверное число байт");
                        this.Value = BitConverter.ToSingle(buffer, 0);
                        // While fixing is enabled, each decoded float goes into the ring buffer,
                        // so IsFixed later has recent readings to replay.
                        if (IsFixable)
                        {
                            fixable_values[correte] = (float)this.Value;
                            correte++; if (correte >= 10) correte = 0;
                            if (collected < 10) collected++;
                        }
                        OnValueReaded?.Invoke(this, Value); break;
                    }
                default: throw new Exception("неверно указан тип данных регистра");
            }
        }

    }
}
