/*
 * Describes a page of registers that belongs to an IDevice: its Modbus read and write function
 * codes, its register entries, and flags such as hidden, alarm, read-only and file mode. Its
 * events let a page ask for register or file reads and writes through delegates that carry the
 * function, offset, count and data, and announce when reading or writing has finished.
 */
using BelriZa.Core.Model.Devices;
using System.Collections.Generic;

namespace BelriZa.Core {
    public interface IPage
    {
        event SenderDelegate IsAlarmChanged;
        event SenderDelegate IsHiddenChanged;
        event SenderDelegate Readed;
        event SenderDelegate Writed;
        event SenderDelegate OnIsExEnabledChanged;
        event PageReadFileDelegate NeedReadFile;
        event PageWriteFileDelegate NeedWriteFile;
        event PageReadDelegate NeedRead;
        event PageWriteDelegate NeedWrite;
        event SenderDelegate OnWriteEnd;

        bool IsHidden { get; set; }
        bool IsCollapsed { get; set; }
        bool IsAlarm { get; }

        void CallNeedWrite(ushort _offset, ushort _count, byte[] _buffer);
        void CallReaded();
        void CallWrited();
        /// <summary>
        /// Оснастка
        /// </summary>
        bool IsFile { get; }

        ushort FileNumber { get; }
        ushort RecordNumber { get; }

        /// <summary>
        /// Returns an IPage, so the call can be chained onto the code that creates the page.
        /// </summary>
        IPage SetFileAs(bool _isFile, ushort _fileNumber, ushort _recordNumber);

        bool IsExEnabled { get; set; }
        bool IsExExist { get; }

        IDevice Device { get; }
        bool GenerateReadEvents { get; set; }
        bool IsModbusReverced { get; }
        byte RFunc { get; }
        byte WFunc { get; }
        bool IsReadOnly { get; }
        bool IsFactory { get; }
        string Header { get; }
        Dictionary<uint, IRegisterMemory> Registers { get; }

        void Default();
        void Read();
        void Write();

        void SubscribeAlarming();
    }
}
