/*
 * Declares calibration events: a request to calibrate that carries a Window, and start, message
 * and finish notifications that carry text. It also declares Dispose.
 */
using System.Windows;

namespace BelriZa.Core {
    public interface IDeviceHeader
    {
        event SenderWindowDelegate OnWantCalibr;

        event SenderStringDelegate OnCalibrStart;
        event SenderStringDelegate OnCalibrMessage;
        event SenderStringDelegate OnCalibrFinish;

        void Dispose();
    }
}
