/*
 * Builds the header strip of an S-100 module view: one cell per channel register, plus a family
 * block and a name block that are checked against an expected module code. Each constructor stores
 * its registers and defaults, paints the fixed blocks, builds the channel cells and subscribes to
 * the registers' value events and to the device's start and stop events. Those events can arrive
 * on another thread, so each handler forwards its work to the Dispatcher. The dispatched method
 * finds the cell through its Tag and repaints it. The header stays hidden until the device starts,
 * and Dispose removes every subscription the chosen constructor made.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelriZa.Core.Model;

namespace BelriZa.Core.View.S100
{
    /// <summary>
    /// Прототип заголовка для модулей из линейки S-100
    /// Должен состоять из блоков со значениями каналов
    /// Блок с именем семейства модуля
    /// Блок с именем исполнения модуля
    /// </summary>
    public partial class VHeaderS100: UserControl
    {        
        /// <summary>
        /// Both defaults are overwritten by each constructor. The name is shown before any family
        /// value arrives, and the code is the value the family register must match.
        /// </summary>
        private string default_namestring = "DI16";                         //  значение имени по умолчанию
        private ushort default_namevalue = 0x6700;                          //  код модуля по умолчанию
        private TRegister_Parent errors1;   //  для диагностики
        private TRegister_Parent errors2;   //  для диагностики
        /// <summary>
        /// This is set only by the discrete constructor. Dispose uses whether it is null to decide
        /// which set of subscriptions to remove.
        /// </summary>
        private TRegister_Parent channels_discrete; //  для дискретных каналов
        /// <summary>
        /// Entries may be null and are skipped. Element 0 supplies the device, so it must not be
        /// null.
        /// </summary>
        private List<TRegister_Simply> channels_analog; //  для аналоговых каналов
        private TRegister_Simply family;    //  для кода модуля
        /// <summary>
        /// Загрузка цветов из справочника
        /// </summary>
        private void LoadColors()
        {
            brd_s100_family.Background = colors.Canvas_Background;
            brd_s100_family.BorderBrush = colors.Block_Border;
            tbl_s100_family.Foreground = colors.Block_Foreground;
            brd_s100_name.Background = colors.Canvas_Background;
            brd_s100_name.BorderBrush = colors.Block_Border;
            tbl_s100_name.Foreground = colors.Block_Foreground;
        }
        /// <summary>
        /// Инициализация пользовательского управления
        /// </summary>
        private void Init_discrete()
        {
            tbl_s100_name.Text = default_namestring;
            // Each child register gets a 21-wide column and an empty rounded Border. The Border's
            // Tag holds the register itself, which is how the discrete dispatcher later finds the
            // cell to recolour.
            for (int i = 0; i < channels_discrete.Childs.Count; i++)
            {
                ColumnDefinition cld = new ColumnDefinition();
                cld.Width = new GridLength(21);
                grdBody.ColumnDefinitions.Insert(0, cld);
                Border brd = new Border();
                brd.BorderThickness = new Thickness(1);
                brd.Background = colors.Block_Background;
                brd.BorderBrush = colors.Block_Border;
                brd.Margin = new Thickness(2, 10, 2, 10);
                brd.CornerRadius = new CornerRadius(4);
                brd.ToolTip = channels_discrete.Childs[i].Header;
                brd.Tag = channels_discrete.Childs[i];
                Grid.SetRow(brd, 0);
                Grid.SetColumn(brd, i);
                grdBody.Children.Add(brd);
                // This subscription holds a reference to this control, so Dispose must remove it.
                // Otherwise the register keeps the control alive and keeps repainting it.
                channels_discrete.Childs[i].OnValueChanged += channels_OnValueChanged_discrete;
            }
            family.OnValueChanged += family_OnValueChanged;
            // The device is reached through the channel register's page, and the header's
            // visibility follows that device's start and stop.
            channels_discrete.Page.Device.onStop += Device_onStop;
            channels_discrete.Page.Device.onStart += Device_onStart;
        }
        /// <summary>
        /// Инициализация пользовательского управления
        /// </summary>
        private void Init_analog()
        {
            tbl_s100_name.Text = default_namestring;
            for (int i = 0; i < channels_analog.Count; i++)
            {
                // A null entry gets no column, no cell and no subscription.
                if (channels_analog[i] == null) continue;
                ColumnDefinition cld = new ColumnDefinition();
                cld.Width = new GridLength(58);
                grdBody.ColumnDefinitions.Insert(0, cld);
                Border brd = new Border();
                brd.BorderThickness = new Thickness(1);
                brd.Background = colors.Block_Background;
                brd.BorderBrush = colors.Block_Border;
                brd.ToolTip = channels_analog[i].Header;
                brd.Tag = channels_analog[i];
                Grid.SetRow(brd, 0);
                Grid.SetColumn(brd, i);
                grdBody.Children.Add(brd);
                TextBlock tbl = new TextBlock();
                // The cell shows the register's current value unformatted until its first change
                // event, when the analog dispatcher applies its formatting rules.
                tbl.Text = channels_analog[i].Value.ToString();
                tbl.Foreground = colors.Block_Foreground;
                tbl.Padding = new Thickness(1, 1, 2, 1);
                tbl.TextAlignment = TextAlignment.Right;
                tbl.VerticalAlignment = VerticalAlignment.Center;
                brd.Child = tbl;
                brd.Margin = new Thickness(1, 10, 1, 10);
                brd.CornerRadius = new CornerRadius(0);
                channels_analog[i].OnValueChanged += channels_OnValueChanged_analog;
            }
            family.OnValueChanged += family_OnValueChanged;
            // The device comes from element 0 only, so the first list entry must be a real
            // register.
            channels_analog[0].Page.Device.onStop += Device_onStop;
            channels_analog[0].Page.Device.onStart += Device_onStart;
        }
        /// <summary>
        /// Конструктор для дискретных каналов
        /// </summary>
        public VHeaderS100(TRegister_Parent _channels, TRegister_Simply _family, string namestring, UInt16 namevalue)
        {
            InitializeComponent();
            // The header starts hidden; Device_onStart shows it.
            this.Visibility = Visibility.Hidden;
            channels_discrete = _channels;
            family = _family;
            default_namestring = namestring;
            default_namevalue = namevalue;
            LoadColors();
            Init_discrete();
        }
        /// <summary>
        /// Конструктор для аналоговых каналов
        /// </summary>
        public VHeaderS100(List<TRegister_Simply> _channels, TRegister_Simply _family, string namestring, UInt16 namevalue, TRegister_Parent _errors1)
        {
            InitializeComponent();
            // The header starts hidden here too; _errors1 is not stored.
            this.Visibility = Visibility.Hidden;
            channels_analog = _channels;
            family = _family;
            default_namestring = namestring;
            default_namevalue = namevalue;
            LoadColors();
            Init_analog();
        }
        /// <summary>
        /// Метод удаления подписок
        /// </summary>
        public void Dispose()
        {
            if (channels_discrete != null)
            {
                foreach (IRegisterVision item in channels_discrete.Childs) item.OnValueChanged -= channels_OnValueChanged_discrete;
                channels_discrete.Page.Device.onStop -= Device_onStop;
                channels_discrete.Page.Device.onStart -= Device_onStart;
            }
            else
            {
                foreach (TRegister_Simply item in channels_analog) if (item != null) item.OnValueChanged -= channels_OnValueChanged_analog;
                channels_analog[0].Page.Device.onStop -= Device_onStop;
                channels_analog[0].Page.Device.onStart -= Device_onStart;
            }
        }
        private void Device_onStart(object sender)
        {
            // BeginInvoke queues the change asynchronously when called off the UI thread. On the
            // UI thread, the property is set at once.
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { this.Visibility = Visibility.Visible; }));
            else this.Visibility = Visibility.Visible;
        }
        private void Device_onStop(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { this.Visibility = Visibility.Hidden; }));
            else this.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Диспетчер заполнения значений каналов
        /// </summary>
        private void dispetcher_channelsValueChanged_discrete(IRegisterVision sender)
        {
            // The loop returns at the first Border whose Tag is the same register object. A value
            // of 1 lights the cell with the foreground brush, and any other byte gives the canvas
            // brush. The unboxing cast needs Value to be a boxed byte.
            foreach (object item in grdBody.Children)
            {
                if (item is Border)
                {
                    if ((item as Border).Tag == sender)
                    { (item as Border).Background = (byte)sender.Value == 1 ? colors.Windows_Foreground : colors.Canvas_Background; return; }
                }
            }
        }
        /// <summary>
        /// Диспетчер заполнения значений каналов
        /// </summary>
        private void dispetcher_channelsValueChanged_analog(IRegisterVision sender)
        {
            // Unlike the discrete version, this loop scans every child even after a match.
            foreach (object item in grdBody.Children)
            {
                if (item is Border)
                {
                    Border brd = item as Border;
                    if (brd.Tag == sender)
                    {
                        double val = Convert.ToDouble(sender.Value);
                        string txt = val.ToString();
                        // A Multiplexor register shows the scaled value with default formatting.
                        // For example, a raw 250 with Multiplexor 0.1 shows as 25. A Float32
                        // register always shows three decimals, so 1.5 becomes "1.500" with the
                        // current culture's separator.
                        if (sender.VisionType == ERegVisionType.Multiplexor)
                        {
                            val = val * sender.Multiplexor;
                            txt = val.ToString();
                        }
                        else
                        {
                            if (sender.ValueType == ERegValueType.Float32) 
                                txt = val.ToString("0.000");
                            else txt = val.ToString();
                        }
                        
                        (brd.Child as TextBlock).Text = txt;
                        (brd.Child as TextBlock).Foreground = colors.Block_Foreground;
                        // The text and cell colours are reset on every update.
                        brd.Background = colors.Block_Background;
                    }
                }
            }
        }
        /// <summary>
        /// Диспетчер заполнения значений модуля
        /// </summary>
        private void dispetcher_familyValueChanged(IRegisterVision sender)
        {
            bool ch_family = false;
            bool ch_name = false;
            string module_name = null;
            // The register's value is taken as the high byte of the code. For example, 0x68
            // becomes 0x6800. In the default unchecked context, the cast keeps only the low 16
            // bits, so only the low byte of the value matters.
            UInt16 code = (UInt16)(Convert.ToUInt16(sender.Value) << 8);
            // The family block counts as correct when the code is one of these nine S-100 codes.
            if (code == 0x6700 ||
                    code == 0x6800 ||
                    code == 0x7000 ||
                    code == 0x6500 ||
                    code == 0x6600 ||
                    code == 0x6C00 ||
                    code == 0x6D00 ||
                    code == 0x6A00 ||
                    code == 0x6B00) ch_family = true;
            // The name check is separate from the family check: it passes only when the code
            // equals the value given to the constructor.
            if (code == default_namevalue) ch_name = true;
            else
            {
                if (ch_family)
                {
                    // A suggested name is looked up only when the code is a known family member
                    // that differs from the expected one. For example, with an expected 0x6700 and
                    // a received 0x6800, the tooltip names "DO-16".
                    switch (code)
                    {
                        case 0x6700: module_name = "DI-16"; break;
                        case 0x6800: module_name = "DO-16"; break;
                        case 0x7000: module_name = "RO-8"; break;
                        case 0x6500: module_name = "AI-6"; break;
                        case 0x6600: module_name = "AO-4"; break;
                        case 0x6C00: module_name = "UI-4"; break;
                        case 0x6D00: module_name = "UAI-4"; break;
                        case 0x6A00: module_name = "RTD-6"; break;
                        case 0x6B00: module_name = "TC-8"; break;
                    }
                }
            }
            // Each failed check paints its block with the error brushes, and a passing check
            // restores the normal brushes.
            brd_s100_family.Background = ch_family ? colors.Canvas_Background : colors.Block_Background_error;
            brd_s100_family.BorderBrush = ch_family ? colors.Block_Border : colors.Block_Foreground_error;
            brd_s100_name.Background = ch_name ? colors.Canvas_Background : colors.Block_Background_error;
            brd_s100_name.BorderBrush = ch_name ? colors.Block_Border : colors.Block_Foreground_error;
            // A matching name clears any earlier error tooltip. Otherwise, the tooltip either
            // suggests the correct name or says the module is outside the S-100 line.
            if (ch_name) grdFamily.ToolTip = null;
            else
            {
                if (module_name != null) grdFamily.ToolTip = "Ошибка: корректное имя модуля \"" + module_name + "\".";
                else grdFamily.ToolTip = "Ошибка: модуль не принадлежит линейки S-100!";
            }
        }
        /// <summary>
        /// Обработчик события изменения значения МОДУЛЯ
        /// </summary>
        private void family_OnValueChanged(object sender, object value)
        {
            // The sender is passed through as the register. Its Value, not the value argument,
            // drives the redraw.
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { dispetcher_familyValueChanged(sender as IRegisterVision); }));
            else dispetcher_familyValueChanged(sender as IRegisterVision);
        }
        /// <summary>
        /// Обработчик события изменения значения КАНАЛА
        /// </summary>
        private void channels_OnValueChanged_discrete(object sender, object value)
        {
            // This follows the same thread marshalling as the family handler, applied to one
            // discrete channel cell.
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { dispetcher_channelsValueChanged_discrete(sender as IRegisterVision); }));
            else dispetcher_channelsValueChanged_discrete(sender as IRegisterVision);
        }
        /// <summary>
        /// Обработчик события изменения значения КАНАЛА
        /// </summary>
        private void channels_OnValueChanged_analog(object sender, object value)
        {
            // This follows the same thread marshalling, applied to one analog channel cell.
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { dispetcher_channelsValueChanged_analog(sender as IRegisterVision); }));
            else dispetcher_channelsValueChanged_analog(sender as IRegisterVision);
        }
    }



}
