/*
 * Shows progress for a device's queue and closes itself when the queue drains. Each OnQueueModed
 * value is moved to the UI thread and becomes the progress bar's Maximum. A value of zero ends the
 * dialog with DialogResult true.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using BelriZa.Core;
using BelriZa.Core.Model.Devices;

namespace BelriZa
{
    /// <summary>
    /// Логика взаимодействия для WindowProcess.xaml
    /// </summary>
    public partial class WindowProcess : Window
    {
        private IDevice device;

        public WindowProcess(IDevice _device, string header)
        {
            InitializeComponent();
            Title = header;
            device = _device;
            device.OnQueueModed += Device_OnQueueModed;
            loadColors();
            // Starting with 1 gives the bar a nonzero maximum and avoids the immediate close that
            // zero would cause.
            device_OnQueueModed(1);
        }

        private void loadColors()
        {
            Foreground = colors.Windows_Foreground;
            Background = colors.Windows_Background;
            BorderBrush = colors.Windows_Border;
            pb.Foreground = colors.Windows_Foreground;
            pb.Background = colors.Windows_Background;
            pb.BorderBrush = colors.Windows_Background;
        }

        private void Device_OnQueueModed(object sender, int value)
        {
            if (!Dispatcher.CheckAccess())
            { Dispatcher.BeginInvoke(new ThreadStart(() => { device_OnQueueModed(value); })); }
            else { device_OnQueueModed(value); }
        }

        void device_OnQueueModed(int value)
        {
            pb.Maximum = value;
            // Setting DialogResult throws when the window was not opened with ShowDialog. The
            // empty catch lets Close still run in that case.
            if (value == 0) { try { DialogResult = true; } catch { } Close(); }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Unsubscribing stops the device from calling into this window after it has closed.
            device.OnQueueModed -= Device_OnQueueModed;
        }
    }
}
