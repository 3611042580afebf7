using System.Collections.Generic;
using System;
namespace BelriZa.Core.Model
{
    /// <summary>
    /// Базовый регистр MODBUS  с 16 битными значениями
    /// </summary>
    public class TRegister_Parent : IRegisterMemory
    {
        #region  IRegisterMemory
        /// <summary>
        /// One 16-bit register, so when byte order is reversed SetValue swaps only bytes 0 and 1.
        /// </summary>
        public byte Length => (byte)1;
        public IPage Page => page;
        public bool IsEx => isEx;

        private bool isSingleWrite = false;
        /// <summary>
        /// Never set in this class, so always false.
        /// </summary>
        public bool IsSingleWrite => isSingleWrite;
        public uint Offset => offset;
        #endregion
        #region IRegisterVision
        private List<IRegisterVision> childs = new List<IRegisterVision>();
        /// <summary>
        /// Список дочерних регистров
        /// </summary>
        public List<IRegisterVision> Childs => childs;
        /// <summary>
        /// Добавление дочернего регистра
        /// </summary>
        public TRegister_Parent AddChild(IRegisterVision value)
        {
            // Returns this so children can be added in a chain. The parent reads a child's Offset
            // as the position of its lowest bit and its Length as its width in bits.
            Childs.Add(value); return this;
        }
        #endregion

        /// <summary>
        /// Страница регистров
        /// </summary>
        private IPage page = null;

        private uint offset = 0;
        /// <summary>
        /// Признак наличия бита расширения
        /// </summary>
        private bool isEx = false;

        /// <summary>
        /// Конструктор Регистра
        /// </summary>
        /// <param name="_page">Страница регистров драйвера</param>
        /// <param name="_offset">Смещение регистра</param>
        /// <param name="_isEx">Наличие бита расширения</param>
        public TRegister_Parent(IPage _page, uint _offset, bool _isEx)
        {
            page = _page;
            offset = _offset;
            isEx = _isEx;
        }
        /// <summary>
        /// Конструктор Регистра
        /// </summary>
        /// <param name="_page">Страница регистров драйвера</param>
        /// <param name="_offset">Смещение регистра</param>
        public TRegister_Parent(IPage _page, uint _offset)
        {
            page = _page;
            offset = _offset;
            isEx = false;
        }
        /// <summary>
        /// Метод устанавливает значение по умолчанию всем дочерним регистрам
        /// </summary>
        public bool SetDefault()
        {
            // Uses & without short-circuit, so every child is reset even after one fails. An empty
            // list yields true.
            bool ret = true;
            foreach (IRegisterVision child in Childs)
                ret &= child.SetDefault();
            return ret;
        }
        /// <summary>
        /// Запись значения регистра
        /// </summary>
        public byte[] GetValue()
        {
            // Children are ORed in, so overlapping bit ranges merge. A child of 8 bits or fewer
            // supplies byte 1 of its buffer: {0, 5} at Offset 4 gives 0x0050. Bits shifted past
            // bit 15 are lost in the cast.
            UInt16 ret = 0;
            foreach (IRegisterVision child in Childs)
            {
                byte[] buffer = child.GetValue();
                if (child.Length <= 8)
                {
                    byte low_byte = buffer[1];
                    ret |= (UInt16)(low_byte << (int)child.Offset);
                }
                else
                {
                    UInt16 value = BitConverter.ToUInt16(buffer, 0);
                    ret |= (UInt16)(value << (int)child.Offset);
                }
            }
            // Bytes come out in BitConverter order. IsModbusReverced is not applied here.
            return BitConverter.GetBytes(ret);
        }
        /// <summary>
        /// Метод возвращает значение бита массива байт
        /// </summary>
        /// <param name="buffer">Входной массив байт</param>
        /// <param name="index">Требуемый бит</param>
        /// <returns>Если значение бита "0" возвращается false в противном случае - true</returns>
        private bool GetBitOfByte(byte[] buffer, int index)
        {
            //Выясняем какой по счету байт входной последовательности
            int t1 = index / 8;
            // Bit index counts from bit 0 of byte 0, so index 9 is bit 1 of buffer[1]. An index
            // past the buffer throws.
            if (t1 >= buffer.Length) throw new IndexOutOfRangeException();
            //Выясняем какой по счету в этом байте нам нужен
            int t2 = index % 8;
            //Используем оператор & для того что-бы обнулить все остальные биты
            if ((buffer[t1] & (1 << t2)) > 0) return true;
            else return false;
        }
        /// <summary>
        /// Запись значения регистра
        /// </summary>
        public void SetValue(byte[] _buffer)
        {
            //Если модбас работает с обратным порядком байт то производим перестановку байт в полученномм буфере
            byte[] buffer = null;
            // The input needs at least 2 bytes. Any bytes beyond the first two stay zero in the
            // copy and are not taken from the input.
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
            
            //Устанавливаем значения по каждому дочернему регистру
            foreach (IRegisterVision child in childs)
            {
                //Строим массив, побитного чтения родительского регистра
                if (child.Length <= 8)
                {
                    // Collects Length bits upward from Offset. With byte 0 equal to 0x70, Offset 4
                    // and Length 3 give 7, which is passed on as {7, 0}.
                    byte value = 0;
                    //Устанавливаем значения каждого дочернего регистра
                    for (int i = 0; i < child.Length; i++)
                        if (GetBitOfByte(buffer, (int)child.Offset + i)) value |= (byte)(1 << (i));
                    child.SetValue(new byte[] { value, 0 });
                }
                else
                {
                    UInt16 value = 0;
                    //Устанавливаем значения каждого дочернего регистра
                    for (int i = 0; i < child.Length; i++)
                        if (GetBitOfByte(buffer, (int)child.Offset + i)) value |= (UInt16)(1 << (i));

                    child.SetValue(BitConverter.GetBytes(value));
                }
            }
        }
    }
}
