/*
 * Settings dialog that copies values from Core.Settings into its controls when constructed and
 * writes them back only when OK or Enter succeeds. Apply converts the controls' text back into
 * typed values. If a conversion throws, btnOk_Click shows the message and keeps the window open.
 * Switching between RS-485 and Ethernet hides the serial fields or the TCP fields. Escape or the
 * No button closes with DialogResult false without writing anything. Every brush comes from
 * Core.colors.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;


namespace BelriZa
{
    /// <summary>
    /// Interaction logic for WindowSettings.xaml
    /// </summary>
    public partial class WindowSettings : Window
    {
        public bool port_changed = false;
        public WindowSettings()
        {
            InitializeComponent();

            tbTimeout.Text = Core.Settings.TimeOut.ToString();
            tbReplaces.Text = Core.Settings.Replaces.ToString();
            tbInterval.Text = Core.Settings.Interval.ToString();
            tbAddres.Text = Core.Settings.Addres.ToString();

            cbParity.Items.Add(Parity.None);
            cbParity.Items.Add(Parity.Even);
            cbParity.Items.Add(Parity.Odd);
            // A stored value that is not one of the three added items leaves the box with no
            // selection. The box shows enum names, which Apply parses back.
            cbParity.SelectedItem = Core.Settings.Parity;

            cbStopBits.Items.Add(StopBits.One);
            cbStopBits.Items.Add(StopBits.Two);
            cbStopBits.SelectedItem = Core.Settings.StopBits;

            // Items are int values, and Apply reads cbBaud.Text back through Convert.ToInt32. A
            // stored rate absent from this list leaves the box unselected.
            cbBaud.Items.Add(1200);
            cbBaud.Items.Add(2400);
            cbBaud.Items.Add(4800);
            cbBaud.Items.Add(9600);
            cbBaud.Items.Add(14400);
            cbBaud.Items.Add(19200);
            cbBaud.Items.Add(38400);
            cbBaud.Items.Add(57600);
            cbBaud.Items.Add(115200);
            cbBaud.Items.Add(230400);
            cbBaud.Items.Add(460800);
            cbBaud.Items.Add(921600);
            cbBaud.SelectedItem = Core.Settings.BaudRate;

            // Reuses the refresh handler to fill the port list on startup and to reselect the
            // saved port name.
            btnPorts_Click(this, new RoutedEventArgs());

            cbInterface.Items.Add("RS-485");
            cbInterface.Items.Add("Ethernet");
            // Subscribed before SelectedIndex is set, so applying the saved interface also runs
            // the visibility toggle. Index 0 is RS-485 and index 1 is Ethernet. These indexes must
            // match the underlying values of Core.Settings.Interfaces, because Apply maps the
            // index back with Enum.ToObject.
            cbInterface.SelectionChanged += CbInterface_SelectionChanged;
            cbInterface.SelectedIndex = Convert.ToInt32(Core.Settings.Interface);

            tb_TCP_Port.Text = Core.Settings.TCP_Port.ToString();
            tb_TCP_IP.Text = Core.Settings.TCP_IP;

           
            LoadColors();

        }
        private void CbInterface_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
            // Index 0 shows the serial controls (port, baud, stop bits, parity, refresh button).
            // Any other index shows the IP and TCP port instead.
            bool port = (cbInterface.SelectedIndex == 0);
            tb_TCP_IP.Visibility = port?Visibility.Collapsed:Visibility.Visible;
            tb_TCP_Port.Visibility = port ? Visibility.Collapsed : Visibility.Visible;
            brdBaud.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            brdStopBits.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            brdParity.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            brdPortName.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            btnPorts.Visibility = port ? Visibility.Visible : Visibility.Collapsed;

            lbl_TCP_IP.Visibility = port ? Visibility.Collapsed : Visibility.Visible;
            lbl_TCP_Port.Visibility = port ? Visibility.Collapsed : Visibility.Visible;
            lblBaud.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            lblStopBits.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            lblParity.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
            lblPortName.Visibility = port ? Visibility.Visible : Visibility.Collapsed;
		}
        /// <summary>
        /// Window background uses Canvas_Background. Buttons, boxes and borders share the Block_*
        /// brushes.
        /// </summary>
        private void LoadColors()
        {
            Background = Core.colors.Canvas_Background;
            Foreground = Core.colors.Block_Foreground;
            btnOk.Background = Core.colors.Block_Background;
            btnOk.BorderBrush = Core.colors.Block_Border;
            btnOk.Foreground = Core.colors.Block_Foreground;

            btnNo.Background = Core.colors.Block_Background;
            btnNo.BorderBrush = Core.colors.Block_Border;
            btnNo.Foreground = Core.colors.Block_Foreground;

            lbl0.Foreground = Core.colors.Block_Foreground;
            lblPortName.Foreground = Core.colors.Block_Foreground;
            lbl2.Foreground = Core.colors.Block_Foreground;
            lblParity.Foreground = Core.colors.Block_Foreground;
            lblStopBits.Foreground = Core.colors.Block_Foreground;
            lblBaud.Foreground = Core.colors.Block_Foreground;
            lbl_TCP_IP.Foreground = Core.colors.Block_Foreground;
            lbl_TCP_Port.Foreground = Core.colors.Block_Foreground;
            lbl6.Foreground = Core.colors.Block_Foreground;
            lbl7.Foreground = Core.colors.Block_Foreground;
            lbl8.Foreground = Core.colors.Block_Foreground;

            btnPorts.Background = Core.colors.Block_Background;
            btnPorts.BorderBrush = Core.colors.Block_Border;

            tbInterval.Foreground = Core.colors.Block_Foreground;
            tbReplaces.Foreground = Core.colors.Block_Foreground;
            tbTimeout.Foreground = Core.colors.Block_Foreground;
            tbAddres.Foreground = Core.colors.Block_Foreground;
            cbBaud.Foreground = Core.colors.Block_Foreground;
            cbParity.Foreground = Core.colors.Block_Foreground;
            cbStopBits.Foreground = Core.colors.Block_Foreground;
            cb_PortName.Foreground = Core.colors.Block_Foreground;

            cbInterface.Foreground = Core.colors.Block_Foreground;
            cbInterface.BorderBrush = Core.colors.Block_Border;
            cbInterface.Background = Core.colors.Block_Background;

            tb_TCP_IP.Foreground = Core.colors.Block_Foreground;
            tb_TCP_Port.Foreground = Core.colors.Block_Foreground;

            tb_TCP_IP.BorderBrush = Core.colors.Block_Border;
            tb_TCP_Port.BorderBrush = Core.colors.Block_Border;
            tb_TCP_IP.Background = Core.colors.Block_Background;
            tb_TCP_Port.Background = Core.colors.Block_Background;

            tbInterval.BorderBrush = Core.colors.Block_Border;
            tbReplaces.BorderBrush = Core.colors.Block_Border;
            tbTimeout.BorderBrush = Core.colors.Block_Border;
            tbAddres.BorderBrush = Core.colors.Block_Border;

            brdPortName.BorderBrush = Core.colors.Block_Border;
            brdBaud.BorderBrush = Core.colors.Block_Border;
            brdStopBits.BorderBrush = Core.colors.Block_Border;
            brdParity.BorderBrush = Core.colors.Block_Border;
            brd4.BorderBrush = Core.colors.Block_Border;

            tbInterval.Background = Core.colors.Block_Background;
            tbReplaces.Background = Core.colors.Block_Background; 
            tbTimeout.Background = Core.colors.Block_Background;
            tbAddres.Background = Core.colors.Block_Background; 
            cbBaud.Background = Core.colors.Block_Background;
            cbParity.Background = Core.colors.Block_Background; 
            cbStopBits.Background = Core.colors.Block_Background; 
            cb_PortName.Background = Core.colors.Block_Background;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape and Return run the same handlers as the No and OK buttons. KeyEventArgs is
            // passed as the RoutedEventArgs they expect.
            if (e.Key == Key.Escape) btnNo_Click(sender, e);
            if (e.Key == Key.Return) btnOk_Click(sender, e);
        }

        /// <summary>
        /// Assigns settings one at a time in this order. If a conversion throws, the settings
        /// assigned before it keep their new values, and the exception propagates to btnOk_Click.
        /// </summary>
        private void Apply()
        {
            Core.Settings.Interval = Convert.ToInt32(tbInterval.Text);
            Core.Settings.Replaces = Convert.ToInt32(tbReplaces.Text);
            Core.Settings.TimeOut = Convert.ToInt32(tbTimeout.Text);
            // Convert.ToByte accepts 0 to 255. For example, "300" throws OverflowException and
            // "abc" throws FormatException.
            Core.Settings.Addres = Convert.ToByte(tbAddres.Text);

            Core.Settings.BaudRate = Convert.ToInt32(cbBaud.Text);
            // Parsing ignores case and matches the enum name displayed in the box, such as "Even".
            Core.Settings.Parity = (Parity)System.Enum.Parse(typeof(Parity), cbParity.Text, true);
            Core.Settings.StopBits = (StopBits)System.Enum.Parse(typeof(StopBits), cbStopBits.Text, true);
            // Taken from the combo text, so it is empty when no port is selected.
            Core.Settings.PortName = cb_PortName.Text;

            Core.Settings.Interface = (Core.Settings.Interfaces)Enum.ToObject(typeof(Core.Settings.Interfaces), cbInterface.SelectedIndex);
            Core.Settings.TCP_Port = Convert.ToInt32(tb_TCP_Port.Text);
            Core.Settings.TCP_IP = tb_TCP_IP.Text;
        }

        /// <summary>
        /// Normalises the text only and does not touch Core.Settings. Empty or non-integer text
        /// reverts to the stored interval, and values below 50 are raised to 50. For example, "20"
        /// becomes "50" and "abc" becomes the current Core.Settings.Interval.
        /// </summary>
        private void tbInterval_LostFocus(object sender, RoutedEventArgs e)
        {
            int tmp = Core.Settings.Interval;
            int parsed;
            if (!string.IsNullOrEmpty(tbInterval.Text) && int.TryParse(tbInterval.Text, out parsed))
            {
                tmp = parsed;
                if (tmp < 50) tmp = 50;
            }
            tbInterval.Text = tmp.ToString();
        }

        /// <summary>
        /// DialogResult becomes true only after Apply finishes without throwing. Any exception
        /// shows an error box, leaves DialogResult unset and keeps the dialog open.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Apply();
                this.DialogResult = true;
                this.Close();
            }
            catch (Exception ex)
            {

                MessageBox.Show(ex.Message, "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Rebuilds the list from SerialPort.GetPortNames each time. The saved PortName is
        /// reselected only if that port is currently present.
        /// </summary>
        private void btnPorts_Click(object sender, RoutedEventArgs e)
        {
            cb_PortName.Items.Clear();
            foreach (string s in System.IO.Ports.SerialPort.GetPortNames()) { cb_PortName.Items.Add(s); }
            cb_PortName.SelectedItem = Core.Settings.PortName;
        }
    }
}
