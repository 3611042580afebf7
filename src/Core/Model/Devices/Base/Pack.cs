/*
 * Defines the abstract Modbus packet that the RTU and TCP forms share, and the send queue that
 * DriverRTU drives. Pack holds the raw bytes plus the address and function code. PreFunction maps
 * custom codes onto standard read or write codes, so isWrite and the subclass length rules can
 * treat them alike. Queue keeps the waiting packs and the pack in flight. DriverRTU's onPackSended
 * calls OnSendPack, which records the sent pack and drops the head of the list, and every change
 * raises OnQueueChanged so the driver can report the queue size.
 */
using System;
using System.Collections.Generic;

namespace BelriZa.Core.Model.Devices.Base
{
  public abstract class Pack
  {
    /// <summary>
    /// Буффер, готовый в отправке, или полученный с порта.
    /// </summary>
    public byte[] Buffer;
    /// <summary>
    /// Адрес контроллера.
    /// </summary>
    public byte Addres;

    public abstract ushort FileNumber
    {
      get;
    }

    public abstract ushort RecordNumber
    {
      get;
    }


    /// <summary>
    /// Требуемая функция работы с пакетом.
    /// </summary>
    public byte Function;

    /// <summary>
    /// Дополнительная функция для работы пакета. вычисляется автоматически.
    /// </summary>
    public int PreFunction
    {
      get
      {
        switch (Function)
        {
          case 0x01:
            return 0x01;
          case 0x02:
            return 0x02;
          case 0x03:
            return 0x03;
          case 0x04:
            return 0x04;
          case 0x05:
            return 0x05;
          case 0x06:
            return 0x06;
          case 0x0f:
            return 0x0f;
          case 0x10:
            return 0x10;
          case 0x11:
            return 0x11;
          case 0x14:
            return 0x14;
          case 0x15:
            return 0x15;
          case 0x47:
            return 0x47;
        }
        // Unlisted codes are mapped by parity: 0x42 (even) is treated as write 0x10, and 0x41
        // (odd) as read 0x03.
        return Function % 2 == 0 ? 0x10 : 0x03;
      }
    }

    /// <summary>
    /// Истина, если функция была выбрана для записи.
    /// </summary>
    public bool isWrite
    {
      get
      {
        if (PreFunction == 0x47)
        {
          // In PackTCP, index 8 is the byte right after the function code at 7. The mask 0x5F
          // clears bits 0x20 and 0x80, so 0x04, 0x24, 0x84 and 0xA4 all count as a read.
          int Index = (this is PackRTU) ? 2 : 8;
          if ((Buffer[Index] & 0x5F) == 0x04)
            return false;
        }
        if (Function == 0x14) return false;
        if (Function == 0x11) return false;
        // After mapping, only 0x01–0x04 are reads. An odd custom code (mapped to 0x03) is
        // therefore a read, and an even one (mapped to 0x10) is a write.
        return (PreFunction >= 0x01 && PreFunction <= 0x04) ? false : true;
      }
    }

    /// <summary>
    /// The byte length the reply is expected to have. DriverRTU waits for more bytes while fewer
    /// than this have arrived, and uses it to cut the last bytes out of a buffer whose CRC fails.
    /// </summary>
    public abstract int CountReplace { get; }

    public abstract byte ErrCodeIndex { get; }

    public abstract ushort GetFirstOffset();

    public abstract uint[] GetRegNums();

    public abstract byte[] GetRegsBuffer();
  }


  /// <summary>
  /// Реализация очереди отправки для драйвера.
  /// </summary>
  public class Queue
  {
    /// <summary>
    /// The pack most recently handed to the port. It stays here after leaving waitingPacks, so
    /// DriverRTU can resend it and match the reply against it.
    /// </summary>
    private Pack sendedPack;

    public event SenderDelegate OnQueueChanged;

    public Pack SendedPack
    {
      get { return sendedPack; }
    }

    List<Pack> waitingPacks;

    public int Count { get { return waitingPacks.Count; } }

    /// <summary>
    /// On an empty list, index -1 throws and is caught, so Last returns null.
    /// </summary>
    public Pack Last { get { try { return waitingPacks[Count - 1]; } catch { return null;}} }

    public Pack First
    {
      get
      {
        try
        {
          lock (this)
          {
            if (waitingPacks.Count == 0) return null;
            // Null entries at the head are removed and the lookup is repeated, so First returns
            // the first non-null pack, or null. The lock is re-entrant, so the recursive call does
            // not block.
            if (waitingPacks[0] == null)
            {
              waitingPacks.RemoveAt(0);
              return First;
            }
            return waitingPacks[0];
          }
        }
        catch { return null; }
      }
    }

    public void Add(Pack pack)
    {
      lock (this) waitingPacks.Add(pack);
      if (OnQueueChanged != null) OnQueueChanged(this);
    }

    /// <summary>
    /// DriverRTU resends by inserting SendedPack at index 0, so the RemoveAt(0) in OnSendPack takes
    /// it back out.
    /// </summary>
    public void Insert(int index, Pack pack)
    {
      lock (this) waitingPacks.Insert(index, pack);
      if (OnQueueChanged != null) OnQueueChanged(this);
    }

    public void Clear()
    {
      lock (this) waitingPacks.Clear();
      if (OnQueueChanged != null) OnQueueChanged(this);
    }

    public Queue()
    {
      sendedPack = null;
      waitingPacks = new List<Pack>();
    }

    public void changeSendedPack(Pack newPack)
    {
      sendedPack = newPack;
    }

    /// <summary>
    /// DriverRTU raises onPackSended just before it writes the bytes. This treats the sent pack as
    /// the head of the list and removes index 0. On an empty list the error is swallowed and
    /// OnQueueChanged is not raised.
    /// </summary>
    public void OnSendPack(object pack)
    {
      changeSendedPack(pack as Pack);
      try
      {
        lock (this) waitingPacks.RemoveAt(0);
        if (OnQueueChanged != null) OnQueueChanged(this);
      }
      catch 
      { }
    }
  }
}
