/*
 * Shows a two-line message window tied to an S300 device and keeps its close button in step with
 * the device's forced pause. The constructor fills both text blocks, applies the colour scheme and
 * subscribes to IsForcedPauseChanged. The handler then updates the window on the UI thread, going
 * through the Dispatcher when the event is raised from another thread. While the pause is on, the
 * button cannot dismiss the window and the title carries the event's message.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;
using System.Threading;
using BelriZa.Core.Model.Devices.S300;

namespace BelriZa.Core.View.S300
{
    /// <summary>
    /// Логика взаимодействия для WindowMessageBox.xaml
    /// </summary>
    public partial class WindowMessageBox : Window
    {
        BelriZa.Core.Model.Devices.S300.S300 device;
        public WindowMessageBox(string header1, string header2, BelriZa.Core.Model.Devices.S300.S300 _device)
        {
            InitializeComponent();
            loadColors();
            this.device = _device;
            tbText1.Text = header1;
            tbText2.Text = header2;
            // The subscription is made last, once the texts and colours are in place, so the first
            // pause change overrides the initial look.
            device.IsForcedPauseChanged += Device_IsForcedPauseChanged;
        }


        /// <summary>
        /// The event passes the pause state as a boxed bool in the sender argument, so a sender of
        /// any other type makes the cast throw.
        /// </summary>
        private void Device_IsForcedPauseChanged(object sender, string message)
        {
            // The event may arrive from a non-UI thread. BeginInvoke queues the same update
            // without blocking the code that raised it, and both branches do identical work.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    bool val = (bool)sender;
                    if (val)
                    {
                        btnClose.IsEnabled = false;
                        tbText1.Foreground = colors.Canvas_Foreground;
                        // For a message "X" the title becomes "EprConfigurator <X>".
                        this.Title = "EprConfigurator <" + message + ">";
                    }
                    else
                    {
                        btnClose.IsEnabled = true;
                        tbText1.Foreground = colors.Block_Foreground;
                        this.Title = "EprConfigurator";
                    }
                }));
            }
            else
            {
                bool val = (bool)sender;
                if (val)
                {
                    btnClose.IsEnabled = false;
                    tbText1.Foreground = colors.Canvas_Foreground;
                    this.Title = "EprConfigurator <" + message + ">";
                }
                else
                {
                    btnClose.IsEnabled = true;
                    tbText1.Foreground = colors.Block_Foreground;
                    this.Title = "EprConfigurator";
                }
            }
        }



        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult only works on a window opened with ShowDialog. WPF throws
            // otherwise.
            this.DialogResult = true;
            this.Close();
        }

        private void loadColors()
        {
            this.Background = colors.Windows_Background;
            tbText1.Foreground = colors.Block_Foreground;
            tbText2.Foreground = colors.Canvas_Foreground;
            btnClose.BorderBrush = colors.Block_Border;
            btnClose.Background = colors.Block_Background;
            btnClose.Foreground = colors.Block_Foreground;
        }

        /// <summary>
        /// A disabled button is dimmed to 0.6 opacity, so a forced pause is also visible.
        /// </summary>
        private void btnClose_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as UIElement).Opacity = (sender as UIElement).IsEnabled ? 1 : 0.6;
        }
    }
}
