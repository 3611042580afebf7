/*
 * One register entry on an IPage: its offset, its length in bytes and its write flags, with raw
 * byte access through GetValue, SetValue and SetDefault.
 */
using BelriZa.Core.Model.Devices;

namespace BelriZa.Core {
    public interface IRegisterMemory
    {
        IPage Page { get; }
        bool IsEx { get; }
        bool IsSingleWrite { get; }

        uint Offset { get; }
        byte Length { get; }

        bool SetDefault();

        byte[] GetValue();
        void SetValue(byte[] buffer);
    }
}
