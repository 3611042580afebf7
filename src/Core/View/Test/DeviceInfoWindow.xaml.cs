/*
 * Edits one DeviceInfo in a WPF dialog. The constructor copies the object's values into text boxes
 * and combo boxes. Two selection handlers then show or hide the fields that fit the chosen mode
 * and, in Discrete mode, the chosen Read or Write access. OK or Return runs Apply, which parses
 * every control and writes the results into the same DeviceInfo the caller passed in, then closes
 * with DialogResult true. Cancel or Escape closes with false and leaves the object as it was.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static BelriZa.Core.Model.Devices.Tester;

namespace BelriZa.Core.View.Test
{
    /// <summary>
    /// Логика взаимодействия для DeviceInfoWindow.xaml
    /// </summary>
    public partial class DeviceInfoWindow : Window
    {
        /// <summary>
        /// Holds the caller's object itself, since a null initializer rules out a struct. Apply
        /// changes it in place, so the caller sees the edits through its own reference after OK.
        /// </summary>
        private DeviceInfo Info = null;
        /// <summary>
        /// info must not be null, because its members are read straight away. The mode handler is
        /// subscribed before the combo selections are set, so assigning cb_mode.SelectedItem below
        /// fires it and lays out the fields for the starting mode.
        /// </summary>
        public DeviceInfoWindow(DeviceInfo info)
        {
            InitializeComponent();
            
            Info = info;

            this.tbDescr.Text = Info.Description;

            this.tbAddres.Text = Info.Address.ToString();
            this.tb_none_offset.Text = Info.None_Offset.ToString();
            this.tb_none_count.Text = Info.None_Count.ToString();


            // The items are the enum values themselves, so SelectedItem can be cast straight back
            // to the enum in the handlers and in Apply.
            this.cb_order.Items.Add(DeviceInfo.Orders.F1032);
            this.cb_order.Items.Add(DeviceInfo.Orders.F2301);
            this.cb_order.Items.Add(DeviceInfo.Orders.F0123);
            this.cb_order.Items.Add(DeviceInfo.Orders.F3210);

            this.cb_mode.Items.Add(DeviceInfo.Modes.Float);
            this.cb_mode.Items.Add(DeviceInfo.Modes.Int16);
            this.cb_mode.Items.Add(DeviceInfo.Modes.Int32);
            this.cb_mode.Items.Add(DeviceInfo.Modes.Discrete);

            this.cb_mode.SelectionChanged += new SelectionChangedEventHandler(Cb_mode_SelectionChanged);
            

            this.cb_discr_writeable.Items.Add(DeviceInfo.Writeables.Read);
            this.cb_discr_writeable.Items.Add(DeviceInfo.Writeables.Write);
            cb_discr_writeable.SelectionChanged += new SelectionChangedEventHandler(Cb_discr_writeable_SelectionChanged);

            // The items are boxed bools, and selection matches by value, so info.Discrete_Value
            // picks the false or true entry.
            this.cb_discr_value.Items.Add(false);
            this.cb_discr_value.Items.Add(true);
            this.cb_discr_value.SelectedItem = info.Discrete_Value;

            this.cb_iswriteable.Items.Add(false);
            this.cb_iswriteable.Items.Add(true);
            this.cb_iswriteable.SelectedItem = info.IsWriteable;

            // Order matters here. Mode is selected before access, so when the mode handler runs
            // the access box has no selection yet and brd_discr3 is hidden. Selecting the access
            // value next runs Cb_discr_writeable_SelectionChanged, which sets brd_discr3 and the
            // writeable controls for the real value.
            this.cb_order.SelectedItem = info.Order;
            this.cb_mode.SelectedItem = info.Mode;
            this.cb_discr_writeable.SelectedItem = info.Discrete_Writeable;

            this.tb_discr_offset.Text = info.Discrete_Offset.ToString();

            LoadColors();
        }

        /// <summary>
        /// Switches between two layouts. Float, Int16 and Int32 show offset, count, byte order and
        /// the writeable choice, and hide every discrete field. Discrete hides offset, count and
        /// order and shows the discrete labels and offset box. Whether brd_discr3 and the writeable
        /// choice appear then depends on the access combo.
        /// </summary>
        private void Cb_mode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection can be null while it is being cleared, and then there is nothing to
            // lay out.
            if (this.cb_mode.SelectedItem == null)
                return;

            DeviceInfo.Modes type = (DeviceInfo.Modes)this.cb_mode.SelectedItem;

            if (type != DeviceInfo.Modes.Discrete)
            {
                this.lbl_none2.Visibility = Visibility.Visible;
                this.lbl_none3.Visibility = Visibility.Visible;

                this.tb_none_offset.Visibility = Visibility.Visible;
                this.tb_none_count.Visibility = Visibility.Visible;

                this.lbl_discr1.Visibility = Visibility.Hidden;
                this.lbl_discr2.Visibility = Visibility.Hidden;
                this.lbl_discr3.Visibility = Visibility.Hidden;
                this.brd_discr1.Visibility = Visibility.Hidden;
                this.tb_discr_offset.Visibility = Visibility.Hidden;
                this.brd_discr3.Visibility = Visibility.Hidden;

                this.lbl_order.Visibility = Visibility.Visible;
                this.brd_order.Visibility = Visibility.Visible;

                this.lbl_none1.Visibility = Visibility.Visible;
                this.cb_iswriteable.Visibility = Visibility.Visible;
                this.brd_iswriteable.Visibility = Visibility.Visible;
            }
            else
            {
                this.lbl_none2.Visibility = Visibility.Hidden;
                this.lbl_none3.Visibility = Visibility.Hidden;

                this.tb_none_offset.Visibility = Visibility.Hidden;
                this.tb_none_count.Visibility = Visibility.Hidden;

                this.lbl_discr1.Visibility = Visibility.Visible;
                this.lbl_discr2.Visibility = Visibility.Visible;
                this.lbl_discr3.Visibility = Visibility.Visible;
                this.brd_discr1.Visibility = Visibility.Visible;
                this.tb_discr_offset.Visibility = Visibility.Visible;

                this.lbl_order.Visibility = Visibility.Hidden;
                this.brd_order.Visibility = Visibility.Hidden;


                // Write access shows brd_discr3 and hides the writeable choice, because Apply
                // forces IsWriteable to true for discrete writes. Read does the reverse. With no
                // access chosen, only brd_discr3 is hidden and the writeable controls keep their
                // current visibility.
                if (this.cb_discr_writeable.SelectedItem != null)
                {
                    DeviceInfo.Writeables wr = (DeviceInfo.Writeables)this.cb_discr_writeable.SelectedItem;

                    if (wr == DeviceInfo.Writeables.Write)
                        this.brd_discr3.Visibility = Visibility.Visible;
                    else
                        this.brd_discr3.Visibility = Visibility.Hidden;

                    if ((DeviceInfo.Writeables)this.cb_discr_writeable.SelectedItem == DeviceInfo.Writeables.Write)
                    {
                        this.lbl_none1.Visibility = Visibility.Hidden;
                        this.cb_iswriteable.Visibility = Visibility.Hidden;
                        this.brd_iswriteable.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        this.lbl_none1.Visibility = Visibility.Visible;
                        this.cb_iswriteable.Visibility = Visibility.Visible;
                        this.brd_iswriteable.Visibility = Visibility.Visible;
                    }
                }
                else
                    this.brd_discr3.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Applies the same Read/Write rules as the discrete branch of the mode handler, but only
        /// while Discrete mode is selected. In every other state it just hides brd_discr3 and
        /// leaves the writeable controls as the mode handler set them.
        /// </summary>
        private void Cb_discr_writeable_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cb_mode.SelectedItem != null)
            {
                DeviceInfo.Modes type = (DeviceInfo.Modes)this.cb_mode.SelectedItem;

                if (type == DeviceInfo.Modes.Discrete)
                {
                    if (this.cb_discr_writeable.SelectedItem != null)
                    {
                        DeviceInfo.Writeables wr = (DeviceInfo.Writeables)this.cb_discr_writeable.SelectedItem;

                        if (wr == DeviceInfo.Writeables.Write)
                        {
                            this.brd_discr3.Visibility = Visibility.Visible;
                            this.lbl_none1.Visibility = Visibility.Hidden;
                            this.cb_iswriteable.Visibility = Visibility.Hidden;
                            this.brd_iswriteable.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            this.brd_discr3.Visibility = Visibility.Hidden;
                            this.lbl_none1.Visibility = Visibility.Visible;
                            this.cb_iswriteable.Visibility = Visibility.Visible;
                            this.brd_iswriteable.Visibility = Visibility.Visible;
                        }
                    }
                    else
                        this.brd_discr3.Visibility = Visibility.Hidden;
                }
                else
                    this.brd_discr3.Visibility = Visibility.Hidden;
            }
            else
                this.brd_discr3.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Gives the window the canvas background and block foreground. Buttons, combo boxes and
        /// text boxes get the block background, border and foreground, and labels get the block
        /// foreground. It is called once, from the constructor.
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

            brd_iswriteable.BorderBrush = colors.Block_Border;
            brd_mode.BorderBrush = colors.Block_Border;
            brd_discr1.BorderBrush = colors.Block_Border;

            this.lbl_mode.Foreground = colors.Block_Foreground;
            this.lbl2.Foreground = colors.Block_Foreground;

            this.lbl_none1.Foreground = colors.Block_Foreground;
            this.lbl_none2.Foreground = colors.Block_Foreground;
            this.lbl_none3.Foreground = colors.Block_Foreground;

            this.lbl_discr1.Foreground = colors.Block_Foreground;
            this.lbl_discr2.Foreground = colors.Block_Foreground;
            this.lbl_discr3.Foreground = colors.Block_Foreground;
            this.lbl_4.Foreground = colors.Block_Foreground;

            this.lbl_order.Foreground = colors.Block_Foreground;

            this.cb_order.Foreground = colors.Block_Foreground;
            this.cb_order.BorderBrush = colors.Block_Border;
            this.cb_order.Background = colors.Block_Background;

            this.cb_mode.Foreground = colors.Block_Foreground;
            this.cb_mode.BorderBrush = colors.Block_Border;
            this.cb_mode.Background = colors.Block_Background;

            this.cb_iswriteable.Foreground = colors.Block_Foreground;
            this.cb_iswriteable.BorderBrush = colors.Block_Border;
            this.cb_iswriteable.Background = colors.Block_Background;

            this.tb_none_offset.Foreground = colors.Block_Foreground;
            this.tb_none_offset.BorderBrush = colors.Block_Border;
            this.tb_none_offset.Background = colors.Block_Background;

            this.tb_none_count.Foreground = colors.Block_Foreground;
            this.tb_none_count.BorderBrush = colors.Block_Border;
            this.tb_none_count.Background = colors.Block_Background;

            this.tbDescr.Foreground = colors.Block_Foreground;
            this.tbDescr.BorderBrush = colors.Block_Border;
            this.tbDescr.Background = colors.Block_Background;

            this.tbAddres.Foreground = colors.Block_Foreground;
            this.tbAddres.BorderBrush = colors.Block_Border;
            this.tbAddres.Background = colors.Block_Background;

            this.cb_discr_writeable.Foreground = colors.Block_Foreground;
            this.tb_discr_offset.Foreground = colors.Block_Foreground;
            this.cb_discr_value.Foreground = colors.Block_Foreground;

            this.cb_discr_writeable.BorderBrush = colors.Block_Border;
            this.tb_discr_offset.BorderBrush = colors.Block_Border;
            this.cb_discr_value.BorderBrush = colors.Block_Border;

            this.cb_discr_writeable.Background = colors.Block_Background;
            this.tb_discr_offset.Background = colors.Block_Background;
            this.cb_discr_value.Background = colors.Block_Background;
        }

        /// <summary>
        /// Escape acts as Cancel and Return as OK. KeyEventArgs derives from RoutedEventArgs, so
        /// the arguments pass straight to the click handlers.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                btnNo_Click(sender, e);
            if (e.Key == Key.Return)
                btnOk_Click(sender, e);
        }

        /// <summary>
        /// Reads every control into locals before touching Info, so a bad entry throws before
        /// anything is written. Hidden fields are parsed too, so the offset and count boxes must
        /// hold numbers even in Discrete mode, and the discrete offset box must hold one in the
        /// other modes. The address must fit a byte: "300" throws OverflowException and "12a"
        /// throws FormatException. The offsets and the count must fit 0 to 65535, and an empty
        /// combo selection fails on its cast.
        /// </summary>
        private void Apply()
        {
            byte address = Convert.ToByte(this.tbAddres.Text);
            DeviceInfo.Modes mode = (DeviceInfo.Modes)this.cb_mode.SelectedItem;
            DeviceInfo.Orders order = (DeviceInfo.Orders)this.cb_order.SelectedItem;
            bool isWriteable = (bool)this.cb_iswriteable.SelectedItem;
            ushort noneOffset = Convert.ToUInt16(this.tb_none_offset.Text);
            ushort noneCount = Convert.ToUInt16(this.tb_none_count.Text);
            DeviceInfo.Writeables discrWriteable = (DeviceInfo.Writeables)cb_discr_writeable.SelectedItem;
            ushort discrOffset = Convert.ToUInt16(this.tb_discr_offset.Text);
            bool discrValue = (bool)cb_discr_value.SelectedItem;

            Info.Description = this.tbDescr.Text;

            Info.Address = address;
            Info.Mode = mode;
            Info.Order = order; 
            Info.IsWriteable = isWriteable;
            Info.None_Offset = noneOffset;
            Info.None_Count = noneCount;

            Info.Discrete_Writeable = discrWriteable;
            // Discrete write access overrides the hidden writeable combo. For example, Discrete
            // with Write while that combo shows false still saves IsWriteable as true.
            if (Info.Mode == DeviceInfo.Modes.Discrete && Info.Discrete_Writeable == DeviceInfo.Writeables.Write)
                Info.IsWriteable = true;
            Info.Discrete_Offset = discrOffset;
            Info.Discrete_Value = discrValue;
        }

        /// <summary>
        /// Any exception from Apply, parse errors included, is shown in an error box and the dialog
        /// stays open for correction. DialogResult is set only after Apply succeeds.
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

        /// <summary>
        /// Closes without calling Apply, so Info keeps the values it had when the window opened.
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
