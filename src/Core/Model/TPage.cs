using System;
using System.Collections.Generic;
using System.Linq;

namespace BelriZa.Core.Model {
    public class TPage : IPage {
        //собитие, вызываемое при изменении состояния аларминга среди регистров
        public event SenderDelegate IsAlarmChanged;
        //событие, вызываемое при изменении состояния скрытости страницы
        public event SenderDelegate IsHiddenChanged;

        //Проверка факта, что страница - файл
        public bool IsFile {
            get {
                return isFile;
            }
        }
        //Номер файла, если таковой является страницей
        public ushort FileNumber {
            get {
                return fileNumber;
            }
        }
        //Номер записи, если страница является файлом
        public ushort RecordNumber {
            get {
                return recordNumber;
            }
        }

        //Присвоения страницы в качестве файла прибора
        public IPage SetFileAs(bool _isFile, ushort _fileNumber, ushort _recordNumber) {
            isFile = _isFile;
            fileNumber = _fileNumber;
            recordNumber = _recordNumber;
            return this;
        }

        //страница является файлом. Номера файла и записи
        private bool isFile = false;
        private ushort fileNumber = 0;
        private ushort recordNumber = 0;


        //вызов события для записи содержимого страницы
        public void CallNeedWrite(ushort _offset, ushort _count, byte[] _buffer) {
            NeedWrite(wFunc, _offset, _count, _buffer);
        }

        //событие, возникающее при считывании данных с устройства
        public event SenderDelegate Readed;
        //событие, возникающее при записи данных на устройство
        public event SenderDelegate Writed;

        //и их возникновения
        public void CallReaded() {
            if (Readed != null) Readed(this);
        }
        public void CallWrited() {
            if (Writed != null) Writed(this);
        }

        public event PageReadFileDelegate NeedReadFile;
        public event PageWriteFileDelegate NeedWriteFile;

        //событие, возникающее при необходимости чтения регистров
        public event PageReadDelegate NeedRead;
        //событие, возникающее при необходимости записи регистров
        public event PageWriteDelegate NeedWrite;

        /// <summary>
        /// Включен ли режим расширенных настроек
        /// </summary>
        public bool IsExEnabled {
            get {
                return isExEnabled;
            }
            // The event is raised only on an actual change, so setting the same value twice stays
            // silent.
            set {
                if (isExEnabled == value)
                    return;
                isExEnabled = value;
                if (OnIsExEnabledChanged != null) OnIsExEnabledChanged(this);
            }
        }
        //событие, вызываемое при изменениии состояния включенности расширенных настроек
        public event SenderDelegate OnIsExEnabledChanged;
        //событие, вызываемое при окончании записи страницы
        public event SenderDelegate OnWriteEnd;

        private bool isExEnabled = false;

        //устройство, на котором находится страница
        private IDevice device = null;

        //признак переворачивания регистра для записи на устройство
        private bool isModbusReverced = true;
        //функция чтения (0x03 - Чтение таблицы хо-ольдинговых регистров)
        private byte rFunc = 0x03;
        //функция записи (0x05 - Запись одиночного выходного дискретного сигнала)
        private byte wFunc = 0x05;

        /// <summary>
        /// проверка факта наличия в странице расширения
        /// </summary>
        public bool IsExExist {
            get {
                // Scans every register on each access, so the cost grows with page size. An empty
                // page returns false.
                foreach (var reg in Registers.Values) if (reg.IsEx) return true;
                return false;
            }
        }

        //Только для чтения
        private bool isReadOnly = false;
        //редактирование только для проги
        private bool isFactory = false;
        //заголовок страницы
        private string header = "page";
        //коллекция регистров
        private Dictionary<uint, IRegisterMemory> registers = new Dictionary<uint, IRegisterMemory>();

        //вызывается при интевале чтения внутри страницы или нет
        private bool generateReadEvents = true;
        //сворачивание/разворачивание страницы
        private bool isCollapsed = false;
        //скрытость страницы
        private bool isHidden = false;
        public bool IsCollapsed {
            get {
                return isCollapsed;
            }
            set {
                isCollapsed = value;
            }
        }
        //наличие факта - скрыта данная страница или нет
        public bool IsHidden {
            get {
                return isHidden;
            }
            // Unlike IsExEnabled, this raises IsHiddenChanged on every assignment, even when the
            // value does not change.
            set {
                isHidden = value;
                if (IsHiddenChanged != null) IsHiddenChanged(this);
            }
        }
        //признак - вызывается при интевале чтения внутри страницы или нет
        public bool GenerateReadEvents {
            get {
                return generateReadEvents;
            }
            set {
                generateReadEvents = value;
            }
        }

        //Свойства класса для получения полей из закрытого контекста
        public IDevice Device {
            get {
                return device;
            }
        }

        public bool IsModbusReverced {
            get {
                return isModbusReverced;
            }
        }
        public byte RFunc {
            get {
                return rFunc;
            }
        }
        public byte WFunc {
            get {
                return wFunc;
            }
        }
        public bool IsReadOnly {
            get {
                return isReadOnly;
            }
        }
        public bool IsFactory {
            get {
                return isFactory;
            }
        }
        public string Header {
            get {
                return header;
            }
        }
        public Dictionary<uint, IRegisterMemory> Registers {
            get {
                return registers;
            }
        }

        /// <summary>
        /// признак наличия аварии среди регистров страницы
        /// </summary>
        public bool IsAlarm {
            get {
                return isAlarm;
            }
        }
        private bool isAlarm = false;

        /// <summary>
        /// конструктор класса страницы
        /// </summary>
        /// <param name="_device">ссылка на устройство</param>
        /// <param name="_rFunc">формат чтения</param>
        /// <param name="_wFunc">формат записи</param>
        /// <param name="_isReadOnly">признак - только чтение</param>
        /// <param name="_isFactory">признак - только для программирования</param>
        /// <param name="_header">признак - заголовок страницы</param>
        public TPage(IDevice _device, byte _rFunc, byte _wFunc, bool _isReadOnly, bool _isFactory, string _header) {
            device = _device;
            rFunc = _rFunc;
            wFunc = _wFunc;
            isReadOnly = _isReadOnly;
            isFactory = _isFactory;
            header = _header;
        }
        public TPage(IDevice _device, byte _rFunc, byte _wFunc, bool _isReadOnly, bool _isFactory, string _header, bool _isModbusReverced) {
            device = _device;
            rFunc = _rFunc;
            wFunc = _wFunc;
            isReadOnly = _isReadOnly;
            isFactory = _isFactory;
            header = _header;
            isModbusReverced = _isModbusReverced;
        }

        /// <summary>
        /// подписка на события регистров, которые осуществляют аварию
        /// </summary>
        public void SubscribeAlarming() {
            // Vision registers are watched directly. Parent registers are watched only through
            // their Childs, so a parent's own alarm state is never consulted. Calling this twice
            // attaches the handler twice, which only repeats the same recomputation.
            foreach (var reg in Registers.Values) {
                if (reg is IRegisterVision) (reg as IRegisterVision).IsAlarmChanged += Reg_IsAlarmChanged;
                else if (reg is TRegister_Parent) {
                    var rparent = (reg as TRegister_Parent);
                    foreach (var cregv in rparent.Childs) cregv.IsAlarmChanged += Reg_IsAlarmChanged;
                }
            }
            // Computes the initial alarm state at once rather than waiting for the first register
            // change.
            Reg_IsAlarmChanged(this);
        }
        /// <summary>
        /// Recomputes the page alarm from scratch whatever the sender is. Hidden registers and
        /// hidden bits never count, and IsAlarmChanged fires only when the aggregate flips.
        /// </summary>
        private void Reg_IsAlarmChanged(object sender) {
            bool isalarm = false;
            //16 bit
            foreach (var reg in Registers.Values) {
                if (reg is IRegisterVision) {
                    if ((reg as IRegisterVision).IsHidden)
                        continue;
                    if ((reg as IRegisterVision).IsAlarm) {
                        isalarm = true;
                        break;
                    }
                } else if (reg is TRegister_Parent) {
                    var rparent = (reg as TRegister_Parent);
                    //8 bit
                    foreach (var cregv in rparent.Childs) {
                        if (cregv.IsHidden)
                            continue; //такое случается при включении/отключении ресинхронизатора
                        if (cregv.IsAlarm) {
                            isalarm = true;
                            break;
                        }
                    }
                    if (isalarm) break;
                }
            }

            // isAlarm is assigned before the event fires, so handlers read the new value.
            if (isalarm != IsAlarm) {
                isAlarm = isalarm;
                if (IsAlarmChanged != null) IsAlarmChanged(this);
            }
        }

        public void Default() {
            foreach (var kvp in Registers) {
                kvp.Value.SetDefault();
            }
        }

        /// <summary>
        /// чтение всей страницы
        /// </summary>
        public void Read() {
            // Splits the page into contiguous blocks, one read request each. For example, keys 10,
            // 11, 12 (length 1) and 20 give blocks (10, 3) and (20, 1).
            List<ushort> offsets = new List<ushort>();
            List<ushort> counts = new List<ushort>();

            int r = 1;

            // Keys are sorted so that adjacency can be tested by offset arithmetic. An empty page
            // throws here because there is no first key.
            List<uint> registers_keysort = Registers.Keys.ToList();
            registers_keysort.Sort();
            uint lastoffset = registers_keysort[0];
            // Keys above 65535 are truncated by this cast.
            offsets.Add((ushort)lastoffset);
            ushort lastlength = 1;
            if (Registers[lastoffset] is TRegister_Mega) lastlength = (Registers[lastoffset] as TRegister_Mega).Length;
            counts.Add(lastlength);

            for (int i = 1; i < registers_keysort.Count; i++) {
                // A block keeps growing while it is under 100 words, so it can end above 100. A
                // length of 99 followed by a TRegister_Mega of length 10 gives 109.
                if (((lastlength < 100)) && ((lastoffset + lastlength) == registers_keysort[i])) {
                    ushort curlenght = 1;
                    if (Registers[registers_keysort[i]] is TRegister_Mega) curlenght = (Registers[registers_keysort[i]] as TRegister_Mega).Length;
                    lastlength += curlenght;
                    counts[r - 1] = lastlength;
                } else {
                    // r always equals offsets.Count and counts.Count. A gap or the size limit
                    // starts a new block.
                    r++;
                    lastoffset = registers_keysort[i];
                    ushort curlenght = 1;
                    if (Registers[registers_keysort[i]] is TRegister_Mega) curlenght = (Registers[registers_keysort[i]] as TRegister_Mega).Length;
                    lastlength = curlenght;
                    offsets.Add((ushort)lastoffset);
                    counts.Add(lastlength);
                }
            }

            //чтение файлов
            if (IsFile) {
                for (int i = 0; i < r; i++)
                    if (NeedReadFile != null) NeedReadFile(FileNumber, RecordNumber, rFunc, offsets[i], counts[i]);
            } else {
                for (int i = 0; i < r; i++)
                    if (NeedRead != null) NeedRead(rFunc, offsets[i], counts[i]);
            }
        }

        /// <summary>
        /// запись всей страницы
        /// </summary>
        public void Write() {
            // Builds write blocks from contiguous writable registers. Unlike Read, there is no
            // size limit here.
            List<ushort> offsets = new List<ushort>();
            List<List<byte>> valueblocs = new List<List<byte>>();
            List<ushort> lengths = new List<ushort>();


            int r = 0;
            ushort lastoffset = 65535;
            ushort lastlength = 0;
            List<byte> valueblock = new List<byte>();


            List<uint> registers_keysort = Registers.Keys.ToList();
            registers_keysort.Sort();


            // When true, the next writable register starts a new block. Set after an ignored
            // register or when the next key is not adjacent.
            bool _addOnLastIter = true;
            //через цикл собираем группы регистров, которые можно записать одной транзакцией
            for (int i = 0; i < registers_keysort.Count; i++) {
                //проверим регистр
                //если это векторный регистр и он readonly или (это экстендед регистр и они отключены), то просто прибавляем счётчик
                bool isignorered = ((Registers[registers_keysort[i]] is IRegisterVision)
                                    && ((Registers[registers_keysort[i]] as IRegisterVision).IsReadOnly));
                isignorered |= ((Registers[registers_keysort[i]].IsEx) && (!IsExEnabled));
                if (isignorered) {
                    _addOnLastIter = true;
                } else {
                    //если до этого регистр команд не формировался или последний сформированный больше не актуален - формируем новый
                    if (_addOnLastIter) {
                        lastoffset = (ushort)registers_keysort[i];
                        lastlength = 1;
                        if (Registers[registers_keysort[i]] is TRegister_Mega) lastlength = (Registers[registers_keysort[i]] as TRegister_Mega).Length;

                        valueblock = new List<byte>();
                        //получаем входной массив данных
                        IRegisterMemory reg = Registers[lastoffset];
                        byte[] bb = reg.GetValue();
                        // Swaps each two-byte word of GetValue. bb must hold at least 2 × Length
                        // bytes. For example, {0x34, 0x12} is sent as 0x12, 0x34.
                        for (int dI = 0; dI < reg.Length; dI++) {
                            valueblock.Add(bb[dI * 2 + 1]);
                            valueblock.Add(bb[dI * 2 + 0]);
                        }

                        r++;
                        //если входит в массив id и регистр следующий и (индекс регистра + длина регистра = индекс следующего регистра) - продолжаем группу
                        if ((i == registers_keysort.Count - 1) || ((lastoffset + lastlength) != registers_keysort[i + 1]))
                            _addOnLastIter = true;
                        else _addOnLastIter = false;
                    } else {
                        ushort l = 1;
                        ushort a = (ushort)registers_keysort[i];
                        if (Registers[a] is TRegister_Mega) l = (Registers[a] as TRegister_Mega).Length;
                        lastlength += l;

                        //получаем входной массив данных
                        IRegisterMemory reg = Registers[a];
                        byte[] bb = reg.GetValue();
                        for (int dI = 0; dI < reg.Length; dI++) {
                            valueblock.Add(bb[dI * 2 + 1]);
                            valueblock.Add(bb[dI * 2 + 0]);
                        }


                        //если входит в массив id и регистр следующий и (индекс регистра + длина регистра = индекс следующего регистра) - продолжаем группу
                        if ((i == registers_keysort.Count - 1) || ((a + l) != registers_keysort[i + 1]))
                            _addOnLastIter = true;
                        else _addOnLastIter = false;
                    }
                }

                //если регистр конечный или следующий регистр в группе отсутствует в странице - сохраняем наработанную группу
                if (_addOnLastIter && lastlength > 0) {
                    offsets.Add(lastoffset);
                    valueblocs.Add(valueblock);
                    lengths.Add(lastlength);

                    //и на новую итерацию сбрасываем переменные
                    lastoffset = 65535;
                    valueblock = new List<byte>();
                    lastlength = 0;
                }
            }


            //запись файлов
            if (IsFile) {
                // Blocks whose first register is not IsSingleWrite go first and the others follow.
                // Only a block's first register decides its group.
                if (NeedWriteFile != null) {
                    //не векторные 
                    for (int i = 0; i < r; i++) {
                        if (!Registers[offsets[i]].IsSingleWrite)
                            NeedWriteFile(FileNumber, RecordNumber, wFunc, offsets[i], lengths[i], valueblocs[i].ToArray());
                    }
                    //векторные
                    for (int i = 0; i < r; i++) {
                        if (Registers[offsets[i]].IsSingleWrite)
                            NeedWriteFile(FileNumber, RecordNumber, wFunc, offsets[i], lengths[i], valueblocs[i].ToArray());
                    }
                }
            } else {
                if (NeedWrite != null) {
                    //не векторные 
                    for (int i = 0; i < r; i++)
                        if (!Registers[offsets[i]].IsSingleWrite)
                            NeedWrite(wFunc, offsets[i], lengths[i], valueblocs[i].ToArray());
                    //векторные
                    for (int i = 0; i < r; i++)
                        if (Registers[offsets[i]].IsSingleWrite)
                            NeedWrite(wFunc, offsets[i], lengths[i], valueblocs[i].ToArray());
                }
            }
            // Raised even when nothing was sent, for an empty page, with every register skipped,
            // or with no write subscriber.
            if (OnWriteEnd != null) OnWriteEnd(this);
        }
    }
}
