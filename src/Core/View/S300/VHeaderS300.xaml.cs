/*
 * Draws a status header for an S300 device: a family cell, two slot-name cells and two rows of
 * channel cells, one row per slot. The constructor builds the channel cells and subscribes to the
 * family register, each channel register and the device's start and stop events. Every handler
 * moves its work onto the UI thread before it changes any visuals. The last family value read sets
 * family_correct, isWrongModul and current_namevalue. ShowMenu uses those fields to choose which
 * right-click actions to offer: reinitialising the plates, writing firmware, inverting discrete
 * outputs or calibrating.
 */
using BelriZa.Core;
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices.S300;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;


namespace BelriZa.Core.View.S300
{
    using S300 = BelriZa.Core.Model.Devices.S300.S300;
    /// <summary>
    /// Логика взаимодействия для VHeaderS300.xaml
    /// </summary>
    public partial class VHeaderS300 : UserControl
    {
        #region Fields

        /// <summary>
        /// Expected slot names. These are compared as strings against the names decoded from the
        /// family register value, and they also label the two slot cells.
        /// </summary>
        private String default_namestring1 = "RO8";
        private String default_namestring2 = "RO8";
        /// <summary>
        /// Set only when the family byte is correct but a slot name differs from the expected one.
        /// It adds the reinitialise item to the menu and removes the calibrate item.
        /// </summary>
        private Boolean isWrongModul = false;
        private Boolean family_correct = false;
        /// <summary>
        /// The raw family value from the last check. It is passed unchanged to CallInitPlates when
        /// the user asks to reinitialise.
        /// </summary>
        private UInt16 current_namevalue = 0;
        /// <summary>
        /// Expected slot codes taken from the low nibble (SL) and the next nibble (SR) of
        /// default_namevalue.
        /// </summary>
        private UInt16 default_namevalue_SL = 0;
        private UInt16 default_namevalue_SR = 0;
        private UInt16 default_namevalue = (UInt16)Convert.ToUInt16(0x3000);
        private S300 device = null;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The constructor needs _family, because it subscribes to _family and to its page's device
        /// events with no null check.
        /// </summary>
        public VHeaderS300(
            S300 _device,
            TRegister_Parent _status1,
            TRegister_Parent _status2,
            List<IRegisterVision> _ch_values1,
            List<IRegisterVision> _ch_values2,
            List<TRegister_Parent> _ch_status1,
            List<TRegister_Parent> _ch_status2,
            TRegister_Simply _family = null,
            String namestring1 = "RO8",
            String namestring2 = "RO8",
            UInt16 namevalue = (UInt16)0x3000,
            List<IRegisterVision> _ch_codes_sl = null,
            List<IRegisterVision> _ch_codes_sr = null)
        {
            InitializeComponent();
            // The header stays hidden until the device raises onStart.
            Visibility = Visibility.Collapsed;
            device = _device;
            status1 = _status1;
            status2 = _status2;
            ch_values1 = _ch_values1;
            ch_values2 = _ch_values2;
            ch_status1 = _ch_status1;
            ch_status2 = _ch_status2;
            ch_codes_sl = _ch_codes_sl;
            ch_codes_sr = _ch_codes_sr;
            family = _family;
            default_namestring1 = namestring1;
            default_namestring2 = namestring2;
            default_namevalue = namevalue;
            // Splits the expected value into nibbles. For example, 0x3012 gives SL = 0x2 and SR =
            // 0x1, while the default 0x3000 gives 0 for both.
            default_namevalue_SL = Convert.ToUInt16((default_namevalue) & 0x0f);
            default_namevalue_SR = Convert.ToUInt16((default_namevalue & 0xf0) >> 4);
            // Sets neutral colours before any register value arrives. Later checks override the
            // family and slot cells.
            LoadColors();

            tbl_s300_slot_l.Text = default_namestring1;
            tbl_s300_slot_r.Text = default_namestring2;



            // Builds the channel cells and subscribes to each channel register. This happens
            // before any value can be reported for them.
            Init_analog();

            family.OnValueReaded += family_OnValueChanged;
            family.Page.Device.onStop += Device_onStop;
            family.Page.Device.onStart += Device_onStart;
            grdFamily.PreviewMouseUp += GrdFamily_PreviewMouseUp;
            // Runs the check with 0x0000 so the cells start in a defined state. The high byte 0x00
            // is not 0x30, so the header first shows the "not S-300" error until the family
            // register is read.
            dispetcher_familyValueChanged(0x0000);


        }

        #endregion Constructors

        #region Properties

        public S300 Device
        {
            get { return device; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Opens the menu on a right-button release. Marking the event handled also stops release
        /// events of other buttons from reaching ancestor elements.
        /// </summary>
        private void GrdFamily_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                ShowMenu();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds a new context menu on each request, and only when the last family value had the
        /// S-300 family byte. Items are added in this order: reinitialise (wrong module only), then
        /// the factory items, then calibrate (factory mode with the module names matching).
        /// </summary>
        private void ShowMenu()
        {
            if (family_correct)
            {
                ContextMenu cm = new ContextMenu();
                if (isWrongModul)
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = "Несоответствие платы - переинициализировать";
                    mi.Click += M2_Click;
                    cm.Items.Add(mi);

                    cm.Items.Add(new Separator());
                }
                if (Settings.IsFactory)
                {
                    MenuItem mi0 = new MenuItem();
                    mi0.Header = "Записать прошивку..";
                    mi0.Click += Mh1_Click;
                    cm.Items.Add(mi0);

                    cm.Items.Add(new Separator());
                    // Inversion is offered only when at least one slot holds a discrete output
                    // type (DO or RO), because Mh3_Click toggles only such slots.
                    if ((device.slot_l == S300.SLOTTYPE.DO) ||                             (device.slot_l == S300.SLOTTYPE.RO) ||                             (device.slot_r == S300.SLOTTYPE.DO) ||                             (device.slot_r == S300.SLOTTYPE.RO))
                    {
                        MenuItem mi31 = new MenuItem();
                        mi31.Header = "Инверсировать дискретные сигналы.";
                        mi31.Click += Mh3_Click;
                        cm.Items.Add(mi31);
                        cm.Items.Add(new Separator());
                    }


                }

                if (!isWrongModul && Settings.IsFactory)
                {
                    MenuItem mi3 = new MenuItem();
                    mi3.Header = "Калибровать..";
                    mi3.Click += Mh2_Click;
                    cm.Items.Add(mi3);
                }
                // If nothing was added, for example with the names matching and factory mode off,
                // no menu opens.
                if (cm.Items.Count > 0)
                {
                    cm.PlacementTarget = this;
                    cm.IsOpen = true;
                }
                else
                {
                    cm = null;
                }
            }
        }

        private void M2_Click(object sender, RoutedEventArgs e)
        {
            if (isWrongModul)
            {
                // Sends back the value exactly as read, so the device reinitialises its plates
                // from what it reported.
                device.CallInitPlates(current_namevalue);
            }
        }

        private void M1_Click(object sender, RoutedEventArgs e)
        {
            if (isWrongModul)
            {
                if (MessageBox.Show(
                    "Вы уверены что хотите записать в прибор конфигурацию \"" 
                    + default_namestring1 + ", " + default_namestring2 + "\"?",
                     "SolviRex",
                     MessageBoxButton.YesNo,
                     MessageBoxImage.Question) ==
                     MessageBoxResult.Yes)
                    device.SetPlates(default_namevalue_SL, default_namevalue_SR);
            }
        }
        /// <summary>
        /// Saves the task-cycling flag and clears it, and stops a connected device, before the
        /// modal firmware dialog opens. After the dialog closes, it restarts the device only if it
        /// is not connected and restores the saved flag.
        /// </summary>
        private void Mh1_Click(object sender, RoutedEventArgs e)
        {
            Boolean _taskcircler = device.IsTaskCircler;
            device.IsTaskCircler = false;
            if (device != null && device.isConnected)
            {
                device.Stop(true);
            }
            WindowWriteFirmware wwf = new WindowWriteFirmware();
            wwf.Owner = device.OwnerWindow;
            wwf.ShowInTaskbar = false;
            wwf.ShowDialog();
            if (device != null && device.isConnected==false)
            {
                device.Start(true, true);
            }
            device.IsTaskCircler = _taskcircler;
        }

        /// <summary>
        /// Raises IsCalibrating for the whole calibration sequence and lowers it again whether or
        /// not the progress window succeeds.
        /// </summary>
        private void Mh2_Click(object sender, RoutedEventArgs e)
        {
            Device.IsCalibrating = true;
            // Queues a read of every page twice. The WindowProcess dialog then waits on the device
            // and returns true only on success.
            foreach (IPage page in device.Pages) page.Read();
            foreach (IPage page in device.Pages) page.Read();
            WindowProcess wp1 = new WindowProcess(device, "Чтение параметров...");
            wp1.Owner = device.OwnerWindow;
            wp1.ShowInTaskbar = false;
            Boolean result = wp1.ShowDialog().GetValueOrDefault();
            if (result)
            {
                // The calibration window receives both slots' channel values, offsets, gates and
                // code lists.
                WindowCalibr wc = new WindowCalibr(
                    Device,
                    ch_values1, ch_values2,
                    Device.offsets_sl, Device.offsets_sr,
                    Device.gates_sl, Device.gates_sr,
                    ch_codes_sl, ch_codes_sr);
                wc.Owner = device.OwnerWindow;
                wc.ShowInTaskbar = false;
                // The dialog result is read but not acted on. IsCalibrating is cleared below
                // either way.
                if (wc.ShowDialog().GetValueOrDefault())
                {
                }
            }
            Device.IsCalibrating = false;

        }

        /// <summary>
        /// Inverts each discrete output of each slot whose type is DO or RO. For each slot, it
        /// finds the first non-file page holding the slot's parent register (address 0x00 for the
        /// left slot, 0x08 for the right). It flips each child and writes that page back. If no
        /// page has the address, that slot is skipped.
        /// </summary>
        private void Mh3_Click(object sender, RoutedEventArgs e)
        {
                Int32 index1 = -1;
                if ((device.slot_l == S300.SLOTTYPE.DO) || (device.slot_l == S300.SLOTTYPE.RO))
                {
                    foreach (IPage page in device.Pages)
                    {
                        if (!page.IsFile)
                        {
                            if (page.Registers.ContainsKey(0x00))
                            {
                                index1 = device.Pages.IndexOf(page);
                                break;
                            }
                        }
                    }
                    if (index1 != -1)
                    {
                        List<IRegisterVision> list = (device.Pages[index1].Registers[0x00] as TRegister_Parent).Childs;
                        foreach (IRegisterVision elem in list)
                        {
                            // Only a zero becomes 1. Any nonzero value, not just 1, becomes 0.
                            if (Convert.ToByte(elem.Value) == 0) elem.Value = (Byte)0x01;
                            else elem.Value = (Byte)0x00;
                        }
                        // Writes the whole page so the toggled children reach the device in one
                        // write.
                        device.Pages[index1].Write();
                    }
                }
                // Same steps for the right slot, whose parent register sits at address 0x08.
                Int32 index2 = -1;
                if ((device.slot_r == S300.SLOTTYPE.DO) || (device.slot_r == S300.SLOTTYPE.RO))
                {
                    foreach (IPage page in device.Pages)
                    {
                        if (!page.IsFile)
                        {
                            if (page.Registers.ContainsKey(0x08))
                            {
                                index2 = device.Pages.IndexOf(page);
                                break;
                            }
                        }
                    }
                    if (index2 != -1)
                    {
                        List<IRegisterVision> _list = (device.Pages[index2].Registers[0x08] as TRegister_Parent).Childs;
                        foreach (IRegisterVision elem in _list)
                        {
                            if (Convert.ToByte(elem.Value) == 0) elem.Value = (Byte)0x01;
                            else elem.Value = (Byte)0x00;
                        }
                        device.Pages[index2].Write();
                    }
                } 
            }

        /// <summary>
        /// Device events can arrive on another thread. Visibility is a dependency property, so the
        /// change is posted to the dispatcher when the caller is not on the UI thread.
        /// </summary>
        private void Device_onStart(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((ThreadStart)(() => { Visibility = System.Windows.Visibility.Visible; }), null);
            else Visibility = System.Windows.Visibility.Visible;

        }

        /// <summary>
        /// Hides the header whenever the device stops, posting to the UI thread in the same way as
        /// Device_onStart.
        /// </summary>
        private void Device_onStop(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((ThreadStart)(() => { Visibility = System.Windows.Visibility.Collapsed; }), null);
            else Visibility = System.Windows.Visibility.Collapsed;

        }

        /// <summary>
        /// Updates the cell whose Tag is the register that reported. The alarm state comes from the
        /// status parent at the same list index, so ch_status1 and ch_status2 must be index-aligned
        /// with ch_values1 and ch_values2.
        /// </summary>
        private void dispetcher_channelsValueChanged(IRegisterVision sender)
        {

            // A register that is in neither list is ignored by the empty final branch.
            if (ch_values1.Contains(sender))
            {
                foreach (Border b in grdChannels1.Children)
                {
                    if (b.Tag == sender)
                    {
                        Int32 index = ch_values1.IndexOf(sender);
                        TRegister_Parent s = ch_status1[index];
                        Boolean _alarm = false;
                        // The cell is in alarm if any child status register reports an alarm.
                        foreach (IRegisterVision v in s.Childs)
                            if (v.IsAlarm) _alarm = true;
                        b.BorderBrush = _alarm ?
                            colors.Block_Grid_Alarm :
                            colors.Block_Border;
                        // A Bool channel is drawn as a lamp: Windows_Foreground when the value is
                        // exactly 1, and Canvas_Background otherwise.
                        if (sender.ValueType == ERegValueType.Bool)
                        {
                            b.Background = ((Byte)sender.Value == 0x01) ?
                                colors.Windows_Foreground :
                                colors.Canvas_Background;
                        }
                        else
                        {
                            (b.Child as TextBlock).Text = Convert.ToDouble(sender.Value).ToString("0.000");
                            (b.Child as TextBlock).Foreground = _alarm ?
                            colors.Block_Foreground : colors.Block_Foreground;
                            // A numeric channel shows three decimals, so 12.34567 is shown as
                            // "12.346". In alarm, the background also turns to the alarm colour.
                            b.Background = _alarm ?
                            colors.Block_Grid_Alarm : colors.Block_Background;
                        }
                    }
                }
            }
            else if (ch_values2.Contains(sender))
            {
                foreach (Border b in grdChannels2.Children)
                {
                    if (b.Tag == sender)
                    {
                        // Same update for the right-slot row, using ch_status2 at the matching
                        // index.
                        Int32 index = ch_values2.IndexOf(sender);
                        TRegister_Parent s = ch_status2[index];
                        Boolean _alarm = false;
                        foreach (IRegisterVision v in s.Childs)
                            if (v.IsAlarm) _alarm = true;
                        b.BorderBrush = _alarm ?
                            colors.Block_Grid_Alarm :
                            colors.Block_Border;
                        if (sender.ValueType == ERegValueType.Bool)
                        {
                            b.Background = ((Byte)sender.Value == 0x01) ?
                                colors.Windows_Foreground :
                                colors.Canvas_Background;
                        }
                        else
                        {
                            (b.Child as TextBlock).Text = Convert.ToDouble(sender.Value).ToString("0.000");
                            (b.Child as TextBlock).Foreground = _alarm ?
                             colors.Block_Foreground :
                             colors.Block_Foreground;
                            b.Background = _alarm ?
                                colors.Block_Grid_Alarm :
                                colors.Block_Background;
                        }
                    }
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Checks a family register value against the expected module. The high byte must be 0x30
        /// for the module to count as S-300. An exact match with default_namevalue accepts both
        /// slots at once. Otherwise each nibble is decoded to a slot name and compared with the
        /// expected name.
        /// </summary>
        private void dispetcher_familyValueChanged(UInt16 _value)
        {

            Boolean isCorrectSlots1 = false;
            Boolean isCorrectSlots2 = false;
            String currentnamestring1 = null;
            String currentnamestring2 = null;
            UInt16 temp_value = _value;
            current_namevalue = temp_value;
            // Shifting a UInt16 right by 8 leaves only the high byte. For example, 0x3021 >> 8 =
            // 0x30, so the family is correct, while 0x2021 gives 0x20 and fails.
            family_correct = (((temp_value) >> 8) == 0x0030);
            if (temp_value == default_namevalue)
            {
                isCorrectSlots1 = true;
                isCorrectSlots2 = true;

            }
            else if (family_correct == true)
            {
                // For 0x3021, the left slot code is 0x1 and the right slot code is 0x2. Each is
                // turned into a name and compared as text with the expected name.
                UInt16 current_slot_l = Convert.ToUInt16(temp_value & 0x0f);
                UInt16 current_slot_r = Convert.ToUInt16((temp_value & 0xf0) >> 4);
                currentnamestring1 = S300.UnParceSLOTTYPE((S300.SLOTTYPE)current_slot_l);
                currentnamestring2 = S300.UnParceSLOTTYPE((S300.SLOTTYPE)current_slot_r); ;

                if (currentnamestring1 == default_namestring1) isCorrectSlots1 = true;
                if (currentnamestring2 == default_namestring2) isCorrectSlots2 = true;
            }
            // Each cell turns to the error colours independently, so a correct family with one
            // wrong slot marks only that slot cell.
            brd_s300_family.Background =
                family_correct ?
                colors.Canvas_Background :
                colors.Block_Background_error;
            brd_s300_family.BorderBrush =
                family_correct ?
                colors.Block_Border :
                colors.Block_Foreground_error;

            brd_s300_slot_l.Background =
                isCorrectSlots1 ?
                colors.Canvas_Background :
                colors.Block_Background_error;
            brd_s300_slot_l.BorderBrush =
                isCorrectSlots1 ?
                colors.Block_Border :
                colors.Block_Foreground_error;

            brd_s300_slot_r.Background =
                isCorrectSlots2 ?
                colors.Canvas_Background :
                colors.Block_Background_error; ;
            brd_s300_slot_r.BorderBrush =
                isCorrectSlots2 ?
                colors.Block_Border :
                colors.Block_Foreground_error;



            if (family_correct)
            {
                // Both slots must match for the module to be accepted. The non-short-circuit & is
                // harmless here because both operands are plain booleans.
                if (isCorrectSlots1 == true & isCorrectSlots2 == true)
                {
                    grdFamily.ToolTip = null;
                    isWrongModul = false;
                }
                else
                {
                    // The tooltip lists the expected and the read names side by side. It is shown
                    // only when the family byte is correct but the names differ.
                    StringBuilder sb = new StringBuilder("Ошибка: корректное имя модуля:\r\n"+
                        "ожидалось \"" + default_namestring1 + ", " + default_namestring2 +"\";\r\n");
                    sb.Append("прочитано \"" + currentnamestring1 + ", " + currentnamestring2 + "\".");
                    grdFamily.ToolTip = sb.ToString();   
                    isWrongModul = true;
                }
            }
            else
            {
                // A wrong family clears isWrongModul and sets family_correct to false, so ShowMenu
                // offers no menu at all.
                grdFamily.ToolTip = "Ошибка: модуль не принадлежит линейки S-300!";
                isWrongModul = false;
            }
        }
        #region other pubic EVENTs

        /// <summary>
        /// Reads the value from the sender rather than from the event argument. It converts the
        /// value to UInt16 before checking, and posts the check to the UI thread when called from
        /// another thread.
        /// </summary>
        private void family_OnValueChanged(object sender, Object value)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((ThreadStart)(() =>
                {
                    dispetcher_familyValueChanged(Convert.ToUInt16((sender as IRegisterVision).Value));
                }), null);
            else dispetcher_familyValueChanged(Convert.ToUInt16((sender as IRegisterVision).Value));
        }

        /// <summary>
        /// Forwards a channel update to the UI thread. The sender must be one of the registers
        /// subscribed in Init_analog.
        /// </summary>
        private void channels_OnValueChanged(object sender, Object value)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((ThreadStart)(() =>
                {
                    dispetcher_channelsValueChanged(sender as IRegisterVision);
                }), null);
            else dispetcher_channelsValueChanged(sender as IRegisterVision);
        }



        #endregion other pubic EVENTs

        #endregion Methods


        /// <summary>
        /// The family register whose value identifies the module line and the two slot types.
        /// </summary>
        private TRegister_Simply family;
        private TRegister_Parent status1;
        private TRegister_Parent status2;
        /// <summary>
        /// Channel value registers for the left (1) and right (2) slots. The same objects serve as
        /// border Tags and are matched against the senders of events.
        /// </summary>
        private List<IRegisterVision> ch_values1;
        private List<IRegisterVision> ch_values2;
        private List<IRegisterVision> ch_codes_sl;
        private List<IRegisterVision> ch_codes_sr;
        /// <summary>
        /// Status parents aligned by index with the value lists. Their children carry the alarm
        /// flags.
        /// </summary>
        private List<TRegister_Parent> ch_status1;
        private List<TRegister_Parent> ch_status2;

        #region Methods

        /// <summary>
        /// Applies the neutral palette to the family cell, the slot cells and the four b0 to b3
        /// borders.
        /// </summary>
        private void LoadColors()
        {

            brd_s300_family.Background = colors.Canvas_Background;
            brd_s300_family.BorderBrush = colors.Block_Border;
            tbl_s300_family.Foreground = colors.Block_Foreground;

            brd_s300_slot_l.Background = colors.Canvas_Background;
            brd_s300_slot_l.BorderBrush = colors.Block_Border;
            tbl_s300_slot_l.Foreground = colors.Block_Foreground;

            brd_s300_slot_r.Background = colors.Canvas_Background;
            brd_s300_slot_r.BorderBrush = colors.Block_Border;
            tbl_s300_slot_r.Foreground = colors.Block_Foreground;

            brd_b0.BorderBrush = colors.Block_Foreground;
            brd_b1.BorderBrush = colors.Block_Foreground;
            brd_b2.BorderBrush = colors.Block_Foreground;
            brd_b3.BorderBrush = colors.Block_Foreground;
        }

        /// <summary>
        /// Adds one grid column and one bordered cell per channel in each row, at column i in row
        /// 0. Float32 channels get a right-aligned text child for the value. Every other type gets
        /// an empty rounded cell, which the Bool branch of the update colours as a lamp. Each
        /// border's Tag holds its register, which lets the update handler find the cell.
        /// </summary>
        private void Init_analog()
        {
            for (Int32 i = 0; i < ch_values1.Count; i++)
            {
                Border _border = new Border();
                _border.BorderThickness = new Thickness(1);
                _border.Background = colors.Block_Background;
                _border.BorderBrush = colors.Block_Border;
                Grid.SetRow(_border, 0);
                ColumnDefinition cd = new ColumnDefinition();
                grdChannels1.ColumnDefinitions.Add(cd);
                Grid.SetColumn(_border, i);
                Grid.SetColumnSpan(_border, 1);
                if (ch_values1[i].ValueType == ERegValueType.Float32)
                {
                    TextBlock _tb = new TextBlock();

                    _tb.Text = ch_values1[i].Value.ToString();
                    _tb.Foreground = colors.Block_Foreground;
                    _tb.Padding = new Thickness(1, 1, 2, 1);
                    _tb.TextAlignment = TextAlignment.Right;
                    _border.Child = _tb;
                    _border.Margin = new Thickness(1);
                    _border.CornerRadius = new CornerRadius(0);
                }
                else
                {
                    _border.Margin = new Thickness(2);
                    _border.CornerRadius = new CornerRadius(4);
                }
                _border.ToolTip = ch_values1[i].Header;
                _border.Tag = ch_values1[i];
                grdChannels1.Children.Add(_border);
                // Subscribes after the cell has been added to the grid, so an update can always
                // find its border.
                ch_values1[i].OnValueReaded += channels_OnValueChanged;
            }
            // Same layout for the right-slot row. Only the padding differs: 1 on all sides here,
            // against 1, 1, 2, 1 on the left.
            for (Int32 i = 0; i < ch_values2.Count; i++)
            {
                Border _border = new Border();
                _border.BorderThickness = new Thickness(1);
                _border.Background = colors.Block_Background;
                _border.BorderBrush = colors.Block_Border;
                Grid.SetRow(_border, 0);
                ColumnDefinition cd = new ColumnDefinition();
                grdChannels2.ColumnDefinitions.Add(cd);
                Grid.SetColumn(_border, i);
                Grid.SetColumnSpan(_border, 1);
                if (ch_values2[i].ValueType == ERegValueType.Float32)
                {
                    TextBlock _tb = new TextBlock();
                    _tb.Text = ch_values2[i].Value.ToString();
                    _tb.Foreground = colors.Block_Foreground;
                    _tb.Padding = new Thickness(1);
                    _tb.TextAlignment = TextAlignment.Right;
                    _border.Child = _tb;
                    _border.Margin = new Thickness(1);
                    _border.CornerRadius = new CornerRadius(0);
                }
                else
                {
                    _border.Margin = new Thickness(2);
                    _border.CornerRadius = new CornerRadius(4);
                }
                _border.ToolTip = ch_values2[i].Header;
                _border.Tag = ch_values2[i];
                grdChannels2.Children.Add(_border);
                ch_values2[i].OnValueReaded += channels_OnValueChanged;
            }
        }



        #endregion Methods
    }
}
