/*
 * A modal dialog for editing the connection settings of a Tester device. The constructor fills the
 * combo boxes with the allowed serial options and the available port names, and preselects the
 * device's current values. Choosing an interface shows either the serial fields or the TCP fields.
 * OK or Enter calls Apply, which parses the controls back into the device's RTU and TCP drivers
 * and closes the dialog with a true result. Cancel or Escape closes it with a false result and
 * changes nothing.
 */
using BelriZa.Core.Model.Devices;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.Test
{
    /// <summary>
    /// Логика взаимодействия для DeviceWindow.xaml
    /// </summary>
    public partial class DeviceWindow : Window
    {
        public Boolean port_changed = false;
        Tester device = null;
        /// <summary>
        /// The passed device is kept and edited in place. Apply writes to it directly, so the
        /// caller sees the changes through its own reference.
        /// </summary>
        public DeviceWindow(Tester _device)
        {
                   
            InitializeComponent();
            this.device = _device;

            // One timeout box serves both drivers. It is loaded from the TCP driver, but Apply
            // writes it to both drivers.
            tbTimeout.Text = device.driverTCP.Settings_TimeOut.ToString();
            cbParity.Items.Add(Parity.None);
            cbParity.Items.Add(Parity.Even);
            cbParity.Items.Add(Parity.Odd);
            cbParity.SelectedItem = device.driverRTU.Settings_Parity;
            cbStopBits.Items.Add(StopBits.One);
            cbStopBits.Items.Add(StopBits.Two);
            cbStopBits.SelectedItem = device.driverRTU.Settings_StopBits;
            // The items are boxed Int32 values, so SelectedItem matches the driver's integer baud
            // rate by value. Their Text is the plain number, for example "9600", which Apply
            // parses back.
            cbBaud.Items.Add((Int32)1200);
            cbBaud.Items.Add((Int32)2400);
            cbBaud.Items.Add((Int32)4800);
            cbBaud.Items.Add((Int32)9600);
            cbBaud.Items.Add((Int32)14400);
            cbBaud.Items.Add((Int32)19200);
            cbBaud.Items.Add((Int32)38400);
            cbBaud.Items.Add((Int32)57600);
            cbBaud.Items.Add((Int32)115200);
            cbBaud.Items.Add((Int32)230400);
            cbBaud.Items.Add((Int32)460800);
            cbBaud.Items.Add((Int32)921600);
            cbBaud.SelectedItem = device.driverRTU.Settings_BaudRate;
            // If the saved port name is not among the ports found now, SelectedItem leaves the
            // combo with no selection.
            foreach (String s in SerialPort.GetPortNames())//заполняем список доступными портами
                cb_PortName.Items.Add(s);
            cb_PortName.SelectedItem = device.driverRTU.Settings_PortName;
            cbInterface.Items.Add("RS-485");
            cbInterface.Items.Add("Ethernet");
            // The handler is attached before SelectedIndex is set. The first assignment then
            // raises the event and sets the initial field visibility.
            cbInterface.SelectionChanged += CbInterface_SelectionChanged;
            // The combo index is the enum's integer value. Item 0 "RS-485" and item 1 "Ethernet"
            // must stay in the same order as Settings.Interfaces.
            cbInterface.SelectedIndex = Convert.ToInt32(device.Settings_Interface);
            tb_TCP_Port.Text = device.driverTCP.Settings_TCP_Port.ToString();
            tb_TCP_IP.Text = device.driverTCP.Settings_TCP_IP;
         
            LoadColors();

        }
        /// <summary>
        /// Index 0 shows the serial fields and hides the TCP fields. Any other index, including -1
        /// with no selection, does the reverse. The timeout box stays visible in both cases.
        /// </summary>
        private void CbInterface_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Boolean rtu_choice = cbInterface.SelectedIndex == 0;
            tb_TCP_IP.Visibility = rtu_choice?Visibility.Collapsed: Visibility.Visible;
            tb_TCP_Port.Visibility = rtu_choice ? Visibility.Collapsed : Visibility.Visible;

            brdBaud.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            brdStopBits.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            brdParity.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            brdPortName.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;

            lbl_TCP_IP.Visibility = rtu_choice ? Visibility.Collapsed: Visibility.Visible;
            lbl_TCP_Port.Visibility = rtu_choice ? Visibility.Collapsed : Visibility.Visible;
                        
            lblBaud.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            lblStopBits.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            lblParity.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;
            lblPortName.Visibility = rtu_choice ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// Applies the shared colors palette to the window, the buttons, the labels, the input
        /// boxes and the border elements.
        /// </summary>
        private void LoadColors()
        {
            this.Background = colors.Canvas_Background;
            this.Foreground = colors.Block_Foreground;

            btnOk.Background = colors.Block_Background;
            btnOk.BorderBrush = colors.Block_Border;
            btnOk.Foreground = colors.Block_Foreground;

            btnNo.Background = colors.Block_Background;
            btnNo.BorderBrush = colors.Block_Border;
            btnNo.Foreground = colors.Block_Foreground;

            lbl0.Foreground = colors.Block_Foreground;
            lblPortName.Foreground = colors.Block_Foreground;
            lblParity.Foreground = colors.Block_Foreground;
            lblStopBits.Foreground = colors.Block_Foreground;
            lblBaud.Foreground = colors.Block_Foreground;
            lbl_TCP_IP.Foreground = colors.Block_Foreground;
            lbl_TCP_Port.Foreground = colors.Block_Foreground;
            lbl6.Foreground = colors.Block_Foreground;

            tbTimeout.Foreground = colors.Block_Foreground;
            cbBaud.Foreground = colors.Block_Foreground;
            cbParity.Foreground = colors.Block_Foreground;
            cbStopBits.Foreground = colors.Block_Foreground;
            cb_PortName.Foreground = colors.Block_Foreground;
            cbInterface.Foreground = colors.Block_Foreground;
            cbInterface.BorderBrush = colors.Block_Border;
            cbInterface.Background = colors.Block_Background;

            tb_TCP_IP.Foreground = colors.Block_Foreground;
            tb_TCP_Port.Foreground = colors.Block_Foreground;
            tb_TCP_IP.BorderBrush = colors.Block_Border;
            tb_TCP_Port.BorderBrush = colors.Block_Border;
            tb_TCP_IP.Background = colors.Block_Background;
            tb_TCP_Port.Background = colors.Block_Background;


            tbTimeout.BorderBrush = colors.Block_Border;

            brdPortName.BorderBrush = colors.Block_Border;
            brdBaud.BorderBrush = colors.Block_Border;
            brdStopBits.BorderBrush = colors.Block_Border;
            brdParity.BorderBrush = colors.Block_Border;
            brd4.BorderBrush = colors.Block_Border;

            tbTimeout.Background = colors.Block_Background;
            cbBaud.Background = colors.Block_Background;
            cbParity.Background = colors.Block_Background;
            cbStopBits.Background = colors.Block_Background;
            cb_PortName.Background = colors.Block_Background;
        }
        /// <summary>
        /// Enter and Escape act like the OK and Cancel buttons.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) btnNo_Click(sender, e);
            if (e.Key == Key.Return) btnOk_Click(sender, e);
        }

        /// <summary>
        /// Assignments run in order, and parsing can throw. For example, a TCP port of "abc" makes
        /// Convert.ToInt32 throw a FormatException. By then the interface and RTU settings are
        /// already written to the device.
        /// </summary>
        private void Apply()
        {
            // Enum.ToObject does not check the index, so any integer becomes an enum value.
            device.Settings_Interface = (Settings.Interfaces)Enum.ToObject(typeof(Settings.Interfaces), cbInterface.SelectedIndex);

            device.driverRTU.Settings_TimeOut = Convert.ToInt32(tbTimeout.Text);
            device.driverRTU.Settings_BaudRate = Convert.ToInt32(cbBaud.Text);
            // Parses the selected item's text without regard to case, so "Even" becomes
            // Parity.Even.
            device.driverRTU.Settings_Parity = (Parity)Enum.Parse(typeof(Parity), cbParity.Text, true);
            device.driverRTU.Settings_StopBits = (StopBits)Enum.Parse(typeof(StopBits), cbStopBits.Text, true);
            device.driverRTU.Settings_PortName = cb_PortName.Text;

            
            device.driverTCP.Settings_TimeOut = Convert.ToInt32(tbTimeout.Text);
            device.driverTCP.Settings_TCP_Port = Convert.ToInt32(tb_TCP_Port.Text);
            device.driverTCP.Settings_TCP_IP = tb_TCP_IP.Text;

        }

        /// <summary>
        /// If Apply throws, the message is shown and the dialog stays open. The user can then
        /// correct the input, and DialogResult is not set.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Apply();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ef)
            {
                MessageBox.Show(ef.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Setting DialogResult to false lets the caller of ShowDialog tell a cancel from a
        /// confirmed edit.
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

       
    }
}
