/*
 * A contract with one member, Dispose, for releasing whatever the implementer holds.
 */
namespace BelriZa.Core {
    public interface IDeviceFooter
    {
        void Dispose();
    }
}
