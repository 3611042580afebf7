/*
 * Declares the delegate signatures shared by devices, pages, headers and the driver for their
 * events and callbacks. Most take the raising object as the first argument, so one handler can
 * serve several sources and still tell which one fired.
 */
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;
using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Windows;

namespace BelriZa.Core {
    public delegate void SenderDelegate(object sender);
    public delegate void SenderStringDelegate(object sender, string message);
    public delegate void SenderByteDelegate(object sender, byte value);
    public delegate bool SenderResultBoolDelegate(object sender);
    public delegate void SenderStringModulDelegate(object sender, string value, ModulTypes type);
    public delegate void SenderIntDelegate(object sender, int val);
    public delegate void SenderByteModulDelegate(object sender, byte value, ModulTypes type);



    public delegate void SenderWindowDelegate(object sender, Window value);
    public delegate void SenderSenderDelegate(object sender1, object sender2); //Этот делегат нельзя удалять, нужно для процесса инициализации.

    /// <summary>
    /// Page read and write requests carry the Modbus function code, the starting register offset
    /// and the register count. The file variants add file and record numbers, and the write
    /// variants add the data bytes.
    /// </summary>
    public delegate void PageReadFileDelegate(UInt16 fileNumber, ushort recordNumber, byte function, ushort offset, ushort count_regs);
    public delegate void PageWriteFileDelegate(UInt16 fileNumber, ushort recordNumber, byte function, ushort offset, ushort count_regs, byte[] buffer);
    public delegate void PageReadDelegate(byte function, ushort offset, ushort count_regs);
    public delegate void PageWriteDelegate(byte function, ushort offset, ushort count_regs, byte[] buffer);


    /// <summary>
    /// DriverRTU calls this with the pack it last sent and the reply it just received. Returning
    /// false makes it wait and resend the same pack; true lets it move on to the next queued pack.
    /// With no handler attached, the reply is treated as rejected.
    /// </summary>
    public delegate bool PackAnswerDelegate(Model.Devices.Base.Pack sPack, Model.Devices.Base.Pack rPack);

    public delegate void ObjectExceptionDelegate(object sender, Exception e);

    public delegate void RegisterValueReadedDelegate(object sender, object value);
    public delegate void RegisterValueChangedDelegate(object sender, object value);
}
