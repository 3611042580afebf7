using System;
using System.Collections.Generic;
using System.Text;

namespace BelriZa.Core.Model {
    public class TRegister_Child : IRegisterVision {
        public event SenderDelegate IsAlarmChanged;
        public bool IsAlarm {
            get {
                return isAlarm;
            }
            set {
                // IsAlarmChanged fires only on a real change. TPage relies on this to recompute
                // only when needed.
                if (isAlarm == value)
                    return;
                isAlarm = value;
                if (IsAlarmChanged != null) IsAlarmChanged(this);
            }
        }

        //признак того, что бит является расширенным (отвечает за расширенные настройки)
        public bool IsExtended {
            get {
                return isExtended;
            }
            set {
                isExtended = value;
            }
        }
        //событие, вызываемое при изменении заголовка бита (для отображения)
        public event SenderDelegate HeaderChanged;
        //событие, вызываемое при изменении состояния отображения бита (скрыт - не скрыт)
        public event SenderDelegate IsHiddenChanged;
        //событие, вызываемое при изменении состояния доступа (r - w)
        public event SenderDelegate IsReadOnlyChanged;

        //событие, вызываемое при считывании значения регистра
        public event RegisterValueReadedDelegate OnValueReaded;
        //событие, вызываемое при изменении значения регистра программно
        public event RegisterValueChangedDelegate OnValueChanged;
        //событие вызываемое если нужно обновить комбобокс
        public event SenderResultBoolDelegate ComboBoxValuesChanged;
        /// <summary>
        /// Raises both events, so views refresh the item list and then the shown value.
        /// </summary>
        public void ComboBoxValuesChange() {
            if (ComboBoxValuesChanged != null) ComboBoxValuesChanged(this);
            if (OnValueChanged != null) OnValueChanged(this, value);
        }
        public void CallOnValueChanged() {
            if (OnValueChanged != null) OnValueChanged(this, value);
        }

        //признак отображения значений регистра
        public bool IsOpacity {
            get {
                return isOpacity;
            }
            set {
                if (isOpacity == value)
                    return;
                isOpacity = value;
                if (OpacityChanged != null) OpacityChanged(this);
            }
        }
        //признак об изменении состояния отображения значений регистра
        public event SenderDelegate OpacityChanged;

        public byte Length {
            get {
                return length;
            }
        }
        public bool IsSingleWrite {
            get {
                return isSingleWrite;
            }
        }
        /// <summary>
        /// только для чтения бит или нет
        /// </summary>
        public bool IsReadOnly {
            get {
                return isReadOnly;
            }
            set {
                isReadOnly = value;
                if (IsReadOnlyChanged != null) IsReadOnlyChanged(this);
            }
        }

        //наличие состояния аварии
        public bool IsAlarming {
            get {
                return isAlarming;
            }
            set {
                isAlarming = value;
            }
        }
        public string ToolTip {
            get {
                return toolTip;
            }
            set {
                toolTip = value;
            }
        }
        public bool IsHidden {
            get {
                return isHidden;
            }
            set {
                isHidden = value;
                if (IsHiddenChanged != null) IsHiddenChanged(this);
            }
        }
        /// <summary>
        /// Булева переменная, указывающая, является ли регистр расширенным.
        /// </summary>
        public bool IsEx {
            get {
                // Parent must be set. The bit is extended exactly when its parent register is.
                return Parent.IsEx;
            }
        }

        public double Multiplexor {
            get {
                return multiplexor;
            }
            set {
                bool b = false;
                // A change is reported only for Multiplexor vision, because only then does the
                // shown value depend on it.
                if ((multiplexor != value) && (visionType == ERegVisionType.Multiplexor))
                    b = true;
                multiplexor = value;
                if (b) CallOnValueChanged();
            }
        }

        /// <summary>
        /// ссылка на родительский регистр (регистр 16 бит в случае 8)
        /// </summary>
        public IRegisterMemory Parent {
            get {
                return parent;
            }
        }
        /// <summary>
        /// страница устройства
        /// </summary>
        public IPage Page {
            get {
                return page;
            }
        }
        /// <summary>
        /// смещение в памяти
        /// </summary>
        public UInt32 Offset {
            get {
                return offset;
            }
        }
        /// <summary>
        /// значение в памяти
        /// </summary>
        public object Value {
            get {
                return value;
            }
            set {
                // Boxed Equals also compares types, so (short)0 against (byte)0 counts as a
                // change. A null current value throws here.
                bool b = !this.value.Equals(value);
                this.value = value;
                if (b && OnValueChanged != null) OnValueChanged(this, value);
            }
        }
        /// <summary>
        /// значение по умолчанию
        /// </summary>
        public object Default {
            get {
                return _default;
            }
        }
        /// <summary>
        /// заголовок регистра
        /// </summary>
        public string Header {
            get {
                return header;
            }
            set {
                header = value;
                if (HeaderChanged != null) HeaderChanged(this);
            }
        }
        /// <summary>
        /// тип данных, хранящихся в регистре
        /// </summary>
        public ERegValueType ValueType {
            get {
                return valueType;
            }
        }
        //тип отображения в графическом интерфейсе        
        public ERegVisionType VisionType {
            get {
                return visionType;
            }
        }

        //признак наличия состояния аварии
        private bool isAlarm = false;
        //признак того, что бит является расширенным (отвечает за расширенные настройки)
        private bool isExtended = false;

        //признак отображения значений регистра
        private bool isOpacity = false;

        //размер памяти, занимаемый значением
        private byte length = 1;
        private bool isSingleWrite = false;
        //только для чтения бит или нет
        private bool isReadOnly = false;

        //наличие состояния аварии
        private bool isAlarming = false;

        //тултип
        private string toolTip = "";
        //отображается бит на форме или нет
        private bool isHidden = false;

        //ссылка на родительский регистр (регистр 16 бит в случае 8)
        private IRegisterMemory parent = null;
        /// <summary>
        /// страница устройства
        /// </summary>
        private IPage page = null;
        //смещение в памяти
        private UInt32 offset = 0;
        //значение в памяти
        private object value = (short)0;
        //значение по умолчанию
        private object _default = (short)0;

        //заголовок регистра
        private string header = "bits";

        //мультиплексор значения регистра при отображении
        private double multiplexor = 1;

        //тип данных, хранящихся в регистре
        private ERegValueType valueType = ERegValueType.Int16;
        //тип отображения в графическом интерфейсе        
        private ERegVisionType visionType = ERegVisionType.Numeric;
        /// <summary>
        /// конструктор класса
        /// </summary>
        /// <param name="_page">указатель на страницу</param>
        /// <param name="_parent">указатель на родительский регистр</param>
        /// <param name="_offset">смещение в области памяти относительно старта страницы</param>
        /// <param name="_length">размер памяти, занимаемый значением</param>
        /// <param name="_isReadOnly">только для чтения</param>
        /// <param name="_header">заголовок</param>
        /// <param name="_valueType">тип значения</param>
        /// <param name="__default">значение по умолчанию</param>
        /// <param name="_visionType">тип отображения на форме</param>
        public TRegister_Child(IPage _page, IRegisterMemory _parent, uint _offset,
                            byte _length, bool _isReadOnly, string _header, ERegValueType _valueType, object __default, ERegVisionType _visionType) {
            page = _page;
            parent = _parent;
            offset = _offset;
            isReadOnly = _isReadOnly;
            length = _length;
            header = _header;
            _default = __default;
            valueType = _valueType;
            visionType = _visionType;

            // Goes through the setter, so a null default throws. Any default that is not a boxed
            // short 0 takes the changed path.
            Value = Default; //устанавливаем значения по умолчанию (value = defualt)
        }

        //комбо-бокс значения бита
        private List<ComboBoxValue> comboBoxValues = new List<ComboBoxValue>();
        public List<ComboBoxValue> ComboBoxValues {
            get {
                return comboBoxValues;
            }
        }
        /// <summary>
        /// добавление кобо-бокса для значения регистра
        /// </summary>
        /// <param name="value">значение комбо-бокса с заголовком</param>
        /// <returns>этот же регистр</returns>
        public IRegisterVision AddComboBoxValue(ComboBoxValue value) {
            comboBoxValues.Add(value);
            return this;
        }

        /// <summary>
        /// установка значения по умолчанию
        /// </summary>
        /// <returns>true, если значение установлено</returns>
        public bool SetDefault() {
            // Read-only bits keep their value, and false tells the caller nothing was reset.
            if (!IsReadOnly) {
                Value = Default;
                return true;
            } else return false;
        }

        /// <summary>
        /// получение памяти из значения для отправки в устройство
        /// </summary>
        /// <returns>буффер с данными</returns>
        public byte[] GetValue() {
            // Only Bool, UInt8 and UInt16 are supported, and any other type throws, including the
            // Int16 field default. Convert.ToByte throws for values outside 0..255.
            switch (ValueType) {
                case ERegValueType.Bool:
                    return new byte[] { 0x00, Convert.ToByte(Value) };
                case ERegValueType.UInt8:
                    return new byte[] { 0x00, Convert.ToByte(Value) };
                case ERegValueType.UInt16:
                    // Byte order follows BitConverter.IsLittleEndian. On a little-endian machine
                    // 0x1234 gives {0x34, 0x12}.
                    return BitConverter.GetBytes(Convert.ToUInt16(Value));
                default:
                    throw new System.Exception("неверно указан тип данных регистра");
            }
        }
        /// <summary>
        /// установка значения в соответствии с областью памяти, полученной из устройства
        /// </summary>
        /// <param name="buffer">буффер с данными</param>
        public void SetValue(byte[] buffer) {
            switch (ValueType) {
                case ERegValueType.Bool:
                    // Any non-zero first byte is stored as byte 1. Extra bytes are ignored, and an
                    // empty buffer throws.
                    byte b = buffer[0];
                    Value = (byte)((b != 0) ? 1 : 0);
                    if (OnValueReaded != null) OnValueReaded(this, Value);
                    break;
                case ERegValueType.UInt8:
                    byte bb = buffer[0];
                    Value = bb;
                    if (OnValueReaded != null) OnValueReaded(this, Value);
                    break;
                case ERegValueType.UInt16:
                    // Exactly two bytes are required. On a little-endian machine {0x34, 0x12}
                    // becomes 0x1234.
                    if (buffer.Length != 2)
                        throw new Exception("В метод SetValue подано неверное число байт");
                    Value = BitConverter.ToUInt16(buffer, 0);
                    // OnValueReaded fires on every read, while OnValueChanged fires only through
                    // the setter when the value differs.
                    if (OnValueReaded != null) OnValueReaded(this, Value);
                    break;
                default:
                    throw new System.Exception("неверно указан тип данных регистра");
            }
        }
    }
}
