using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Media.Effects;
using System.Security.Cryptography;
using BelriZa.Core;
using BelriZa.Core.Model;



namespace BelriZa.Core.View
{
    /// <summary>
    /// Логика взаимодействия для VRegister.xaml
    /// </summary>
    public partial class VRegister : UserControl
    {
        /// <summary>
        /// Shared by every instance: each non-alarming row reads it and then flips it, so rows
        /// built one after another alternate between the two line backgrounds. For example, the
        /// first row sees false and gets Block_Grid_Line2, and the next row sees true and gets
        /// Block_Grid_Line1. Because it is static, the pattern continues across pages unless other
        /// code resets it.
        /// </summary>
        public static bool LineCounter = false;
        /// <summary>
        /// The model that every handler in this control reads and writes. It is assigned once in
        /// the constructor and is not replaced afterwards.
        /// </summary>
        public IRegisterVision register;
        /// <summary>
        /// The editor control placed in brdValue. Every branch of the constructor assigns it, and
        /// the handlers cast it with `as` to the one type they were wired for.
        /// </summary>
        private UIElement valuePresenter = null;
        /// <summary>
        /// Gate for read notifications. Edits and value-change redraws set it true;
        /// dispetcher_OnValueReaded sets it false after restoring the plain colours. Further reads
        /// are then ignored until the next edit or change.
        /// </summary>
        private bool ApplyReadEvents = true;
        /// <summary>
        /// Row background picked once in the constructor: the alarm brush, or one of the two
        /// alternating line brushes.
        /// </summary>
        private SolidColorBrush BackColor;
        public VRegister(IRegisterVision _register)
        {
            // This must run before anything else, because btnWrite, colValue, brdValue and the
            // text blocks used below are created from the XAML here.
            InitializeComponent();
            register = _register;

            // Only single-write registers show the write button and widen the value column to 216
            // pixels. They also follow device start and stop so the button is enabled only while
            // the device runs.
            if (register.IsSingleWrite)
            {
                btnWrite.Visibility = Visibility.Visible;
                colValue.Width = new GridLength(216, GridUnitType.Pixel);
                btnWrite.IsEnabledChanged += Btn_IsEnabledChanged;
                // These handlers can be raised from a thread other than the UI thread, so
                // Device_onStart and Device_onStop marshal through the Dispatcher.
                register.Page.Device.onStart += new SenderDelegate(Device_onStart);
                register.Page.Device.onStop += new SenderDelegate(Device_onStop);
            }

            // Extended registers get a 400-pixel value column. Because this runs after the
            // single-write branch, it overrides the 216-pixel width when both flags are set.
            if (register.IsExtended)
                colValue.Width = new GridLength(400, GridUnitType.Pixel);

            // Called once by hand so the button's opacity matches its starting IsEnabled state;
            // IsEnabledChanged fires only on later changes. The empty event args are never read by
            // the handler.
            Btn_IsEnabledChanged(btnWrite, new DependencyPropertyChangedEventArgs());

            // The handler is subscribed and then invoked once straight away, so the row starts at
            // the register's current opacity.
            register.OpacityChanged += new SenderDelegate(Register_OpacityChanged);
            Register_OpacityChanged(this);

            // The starting visibility looks only at IsHidden. Later changes go through
            // register_IsHiddenChanged, which also collapses the row when the register IsEx and
            // the page has IsExEnabled off.
            this.Visibility = register.IsHidden ? Visibility.Collapsed : Visibility.Visible;

            register.HeaderChanged += new SenderDelegate(register_HeaderChanged);
            register.IsHiddenChanged += new SenderDelegate(register_IsHiddenChanged);
            register.OnValueReaded += new RegisterValueReadedDelegate(register_OnValueReaded);

            // The brush is cast to SolidColorBrush, so colors.Block_Border must hold that type or
            // this line throws.
            brdValue.BorderBrush = (SolidColorBrush)colors.Block_Border;

            // The tooltip badge appears only when the register has non-empty tooltip text;
            // otherwise it keeps its XAML visibility.
            if (!String.IsNullOrEmpty(register.ToolTip))
            {
                brdToolTip.Visibility = Visibility.Visible;
                brdToolTip.ToolTip = register.ToolTip;
            }


            // Snapshot of the read-only flag, used while choosing and creating the editor. Later
            // changes reach text-box and combo-box editors through their IsReadOnlyChanged
            // handlers; no IsReadOnlyChanged handler is attached for the other editors.
            bool isreadonly = register.IsReadOnly;
            // Alarming rows take the alarm background and leave LineCounter untouched, so the
            // alternation skips over them.
            if (register.IsAlarming)
                BackColor = colors.Block_Grid_Alarm;
            else
            {
                // Picks the line brush from the shared counter, then flips the counter for the
                // next row built.
                BackColor = LineCounter ? colors.Block_Grid_Line1 : colors.Block_Grid_Line2;
                LineCounter = !LineCounter;
            }
            this.Background = BackColor;
            tb_header.Foreground = colors.Block_Foreground;
            tb_addr.Foreground = colors.Canvas_Foreground;

            tb_header.Text = register.Header;

            // Simple and mega registers show their offset in square brackets. ToString("") formats
            // the same as ToString(), so offset 12 shows as "[12]".
            if (register is TRegister_Simply)
            {
                tb_addr.Text = "[" + register.Offset.ToString("") + "]";
            }
            if (register is TRegister_Mega)
            {
                tb_addr.Text = "[" + register.Offset.ToString("") + "]";
            }
            // Child registers show the parent offset, their own offset and their length. For
            // example, parent offset 10, offset 3 and length 2 give "[10:3:2)]".
            if (register is TRegister_Child)
            {
                tb_addr.Text = "[" + (register as TRegister_Child).Parent.Offset.ToString("")
                    + ":" + register.Offset.ToString()
                    + ":" + register.Length.ToString() + ")]";
            }

            // The chain below creates exactly one editor. Each branch assigns valuePresenter,
            // places it in brdValue and pairs an editor-side change handler with a register-side
            // OnValueChanged handler for the same format.
            if (register.VisionType == ERegVisionType.ComboBox)
            {
                // The combo box lists the register's named values. It is disabled rather than made
                // read-only when the register cannot be written.
                ComboBox _presenter = new ComboBox();
                _presenter.IsEnabled = !isreadonly;
                _presenter.BorderThickness = new Thickness(1);
                _presenter.Foreground = colors.Block_Foreground_moded;
                _presenter.Background = colors.Block_Background_moded;
                _presenter.BorderBrush = colors.Block_Border;
                _presenter.FontSize = 13;
                valuePresenter = _presenter;
                // IsEditable is false, so the user can only pick from the list and never types
                // free text.
                _presenter.IsEditable = false;

                brdValue.Child = _presenter;
                brdValue.BorderThickness = new Thickness(1);
                Grid.SetColumn(_presenter, 2);

                // The items are filled before SelectionChanged is attached, so picking the
                // starting item does not write back to the register. Both sides are compared as
                // Int32. If several items carry the same value, the last one wins.
                foreach (ComboBoxValue item in register.ComboBoxValues)
                {
                    ComboBoxItem _item = new ComboBoxItem();
                    _item.Content = item.Header;
                    _item.Tag = item.Value;
                    _presenter.Items.Add(_item);

                    if (Convert.ToInt32(register.Value).Equals(Convert.ToInt32(item.Value)))
                        _presenter.SelectedItem = _item;
                }

                // A register value that matches no item leaves nothing selected and paints the
                // combo box with the error colours.
                if (_presenter.SelectedItem == null)
                {
                    _presenter.Background = colors.Block_Background_error;
                    _presenter.Foreground = colors.Block_Foreground_error;
                }


                // The four subscriptions made here are the ones the combo-box branch of Dispose
                // removes.
                _presenter.SelectionChanged += new SelectionChangedEventHandler(cbValue_SelectionChanged);
                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_ComboBox);
                // When the register's list of values changes, fillComboBoxItems rebuilds the items
                // and reselects the current value.
                register.ComboBoxValuesChanged += new SenderResultBoolDelegate(fillComboBoxItems);
                register.IsReadOnlyChanged += new SenderDelegate(register_IsReadOnlyChanged_ComboBox);
            }
            else
                if (register.VisionType == ERegVisionType.BitControl4)
                {
                    // The four-bit control. Every bit-control row is set to 28 pixels high, and
                    // its starting value is converted to UInt16 before it is shown.
                    int bitcount = 4;
                    this.Height = 28;
                    ElementBitControl _presenter = new ElementBitControl(bitcount);
                    _presenter.IsEnabled = !isreadonly;
                    valuePresenter = _presenter;

                    brdValue.Child = _presenter;
                    brdValue.BorderThickness = new Thickness(1);
                    Grid.SetColumn(_presenter, 2);

                    // Convert.ToUInt16 throws for negative or oversized values, so the register
                    // value must fit 0 to 65535 here.
                    _presenter.SetValue(Convert.ToUInt16(register.Value), false);


                    // Clicking a bit raises OnChanged, which writes the assembled value back to
                    // the register. The register handler redraws the bits when the value changes
                    // elsewhere.
                    _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_bits);
                    register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_bits);
                }
                else
                    if (register.VisionType == ERegVisionType.BitControl6)
                    {
                        // The six-bit control, set up the same way as the four-bit case; only the
                        // bit count differs.
                        int bitcount = 6;
                        this.Height = 28;
                        ElementBitControl _presenter = new ElementBitControl(bitcount);
                        _presenter.IsEnabled = !isreadonly;
                        valuePresenter = _presenter;

                        brdValue.Child = _presenter;
                        brdValue.BorderThickness = new Thickness(1);
                        Grid.SetColumn(_presenter, 2);

                        _presenter.SetValue(Convert.ToUInt16(register.Value), false);


                        _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_bits);
                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_bits);
                    }
                    else
                        if (register.VisionType == ERegVisionType.BitControl8)
                        {
                            // The eight-bit control, set up the same way as the other bit widths.
                            int bitcount = 8;
                            this.Height = 28;
                            ElementBitControl _presenter = new ElementBitControl(bitcount);
                            _presenter.IsEnabled = !isreadonly;
                            valuePresenter = _presenter;

                            brdValue.Child = _presenter;
                            brdValue.BorderThickness = new Thickness(1);
                            Grid.SetColumn(_presenter, 2);

                            _presenter.SetValue(Convert.ToUInt16(register.Value), false);


                            _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_bits);
                            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_bits);
                        }
                        else
                            if (register.VisionType == ERegVisionType.BitControl16)
                            {
                                // The sixteen-bit control. The value passes through UInt16, which
                                // is exactly wide enough for the sixteen bits shown.
                                int bitcount = 16;
                                this.Height = 28;
                                ElementBitControl _presenter = new ElementBitControl(bitcount);
                                _presenter.IsEnabled = !isreadonly;
                                valuePresenter = _presenter;

                                brdValue.Child = _presenter;
                                brdValue.BorderThickness = new Thickness(1);
                                Grid.SetColumn(_presenter, 2);

                                _presenter.SetValue(Convert.ToUInt16(register.Value), false);


                                _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_bits);
                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_bits);
                            }
                            else
                                if (register.VisionType == ERegVisionType.IP64)
                                {
                                    // The IP control receives the register value converted to
                                    // UInt64. Its edits go through bbValue_TextChanged_ip64 and
                                    // its redraws through register_OnValueChanged_ip64.
                                    ElementControlIP _presenter = new ElementControlIP();
                                    _presenter.IsEnabled = !isreadonly;
                                    valuePresenter = _presenter;

                                    brdValue.Child = _presenter;
                                    brdValue.BorderThickness = new Thickness(1);
                                    Grid.SetColumn(_presenter, 2);

                                    _presenter.SetValue(Convert.ToUInt64(register.Value), false);


                                    _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_ip64);
                                    register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_ip64);
                                }
                                else if (register.VisionType == ERegVisionType.HART)
                                {
                                    // The HART control receives the register value as a byte
                                    // array. The `as` cast yields null when Value holds some other
                                    // type.
                                    ElementControlHART _presenter = new ElementControlHART();
                                    _presenter.IsEnabled = !isreadonly;
                                    valuePresenter = _presenter;

                                    brdValue.Child = _presenter;
                                    brdValue.BorderThickness = new Thickness(1);
                                    Grid.SetColumn(_presenter, 2);

                                    _presenter.SetValue(register.Value as byte[], false);


                                    _presenter.OnChanged += new SenderDelegate(bbValue_TextChanged_HART);
                                    register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_HART);
                                }
                                else
                                {
                                    // Every other vision type uses a text box. Focus, typed digits
                                    // or separators, and delete or paste keys all clear the
                                    // device's IsTaskCircler flag through the three handlers
                                    // attached here.
                                    TextBox _presenter = new TextBox();
                                    _presenter.GotFocus += new RoutedEventHandler(tbValue_GotFocus);
                                    _presenter.PreviewTextInput += new TextCompositionEventHandler(tbValue_TextInput);
                                    _presenter.PreviewKeyDown += new KeyEventHandler(tbValue_PreviewKeyDown);
                                    _presenter.IsReadOnly = isreadonly;
                                    // Read-only text boxes get a hand cursor and a right-click
                                    // menu for copying their text, because the text cannot be
                                    // selected and edited there.
                                    if (isreadonly)
                                    {
                                        _presenter.Cursor = Cursors.Hand;
                                        _presenter.PreviewMouseDown += new MouseButtonEventHandler(tbValue_MouseDown);
                                    }
                                    _presenter.Foreground = colors.Block_Foreground_moded;
                                    _presenter.Background = colors.Block_Background_moded;
                                    _presenter.BorderBrush = colors.Block_Border;
                                    _presenter.FontSize = 13;
                                    valuePresenter = _presenter;

                                    brdValue.Child = _presenter;
                                    // No border on brdValue here, unlike the other editors,
                                    // because the text box draws its own border with Block_Border.
                                    brdValue.BorderThickness = new Thickness(0);
                                    Grid.SetColumn(_presenter, 2);

                                    // Keeps the text box's IsReadOnly and the write button in step
                                    // with later changes to the register's read-only flag.
                                    register.IsReadOnlyChanged += new SenderDelegate(register_IsReadOnlyChanged_TextBox);

                                    // Plain numbers are shown with Value.ToString(). Alarming
                                    // numeric rows are set to Hidden, which keeps their layout
                                    // space, unlike the Collapsed used for hidden registers.
                                    if (register.VisionType == ERegVisionType.Numeric)
                                    {
                                        if (register.IsAlarming)
                                            this.Visibility = Visibility.Hidden;

                                        // The text is set before TextChanged is attached, so
                                        // filling in the starting value does not write it back to
                                        // the register.
                                        _presenter.Text = register.Value.ToString();
                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_numeric);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_numeric);
                                    }

                                    else if (register.VisionType == ERegVisionType.NumericReverced)
                                    {
                                        if (register.IsAlarming)
                                            this.Visibility = Visibility.Hidden;

                                        // Byte-reversed numbers are decoded from the raw bytes of
                                        // GetValue() by NumericRevercedToString.
                                        _presenter.Text = NumericRevercedToString(register.GetValue());
                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_numericReverced);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_numericReverced);
                                    }

                                    else if (register.VisionType == ERegVisionType.Multiplexor)
                                    {
                                        // The scaled view shows the raw value multiplied by
                                        // register.Multiplexor. Value types not listed in the
                                        // switch leave result at 0.
                                        double result = 0;
                                        switch (register.ValueType)
                                        {
                                            case ERegValueType.UInt8:
                                                byte b = Convert.ToByte(register.Value);
                                                result = Convert.ToDouble(b) * register.Multiplexor;
                                                break;
                                            case ERegValueType.Int16:
                                                Int16 s = Convert.ToInt16(register.Value);
                                                result = Convert.ToDouble(s) * register.Multiplexor;
                                                break;
                                            case ERegValueType.UInt16:
                                                UInt16 us = Convert.ToUInt16(register.Value);
                                                result = Convert.ToDouble(us) * register.Multiplexor;
                                                break;
                                            case ERegValueType.Int32:
                                                Int32 i = Convert.ToInt32(register.Value);
                                                result = Convert.ToDouble(i) * register.Multiplexor;
                                                break;
                                            case ERegValueType.UInt32:
                                                UInt32 ui = Convert.ToUInt32(register.Value);
                                                result = Convert.ToDouble(ui) * register.Multiplexor;
                                                break;
                                        }
                                        // The number of decimals depends on the multiplier. With
                                        // raw 123: multiplier 0.01 gives 1.23 shown as "1.23"; 0.5
                                        // gives 61.5 shown as "61.5"; 2 gives 246 shown as "246".
                                        if (register.Multiplexor < 0.1)
                                            _presenter.Text = result.ToString("0.00");
                                        else
                                            if (register.Multiplexor < 1)
                                                _presenter.Text = result.ToString("0.0");
                                            else
                                                _presenter.Text = result.ToString();

                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_multiplexor);
                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_multiplexor);
                                    }

                                    else if (register.VisionType == ERegVisionType.Hex)
                                    {
                                        // The hex width follows the value type: two digits for
                                        // Bool and UInt8, four for 16-bit, eight for 32-bit and
                                        // sixteen for UInt64. Signed values print in two's
                                        // complement, so Int16 -1 shows as "FFFF". Other value
                                        // types leave the text empty and attach no handlers.
                                        switch (register.ValueType)
                                        {
                                            case ERegValueType.Bool:
                                                _presenter.Text = Convert.ToByte(register.Value).ToString("X2");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.UInt8:
                                                _presenter.Text = Convert.ToByte(register.Value).ToString("X2");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.Int16:
                                                _presenter.Text = Convert.ToInt16(register.Value).ToString("X4");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.UInt16:
                                                _presenter.Text = Convert.ToUInt16(register.Value).ToString("X4");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.Int32:
                                                _presenter.Text = Convert.ToInt32(register.Value).ToString("X8");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.UInt32:
                                                _presenter.Text = Convert.ToUInt32(register.Value).ToString("X8");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                            case ERegValueType.UInt64:
                                                _presenter.Text = Convert.ToUInt64(register.Value).ToString("X16");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                                                break;
                                        }
                                    }
                                    else if (register.VisionType == ERegVisionType.Hex5)
                                    {
                                        // Hex5 applies only to UInt64 and pads to at least ten hex
                                        // digits, so 0x12345 shows as "0000012345". X10 sets a
                                        // minimum width, so larger values print more digits.
                                        switch (register.ValueType)
                                        {
                                            case ERegValueType.UInt64:
                                                _presenter.Text = Convert.ToUInt64(register.Value).ToString("X10");
                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex5);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex5);
                                                break;
                                        }
                                    }
                                    else if (register.VisionType == ERegVisionType.Float)
                                    {
                                        // Floats are shown with the current culture's formatting.
                                        // tbValue_TextChanged_float parses them back the same way.
                                        _presenter.Text = register.Value.ToString();
                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_float);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_float);
                                    }
                                    else if (register.VisionType == ERegVisionType.Version)
                                    {
                                        byte[] b = register.GetValue();
                                        String str = b[0].ToString();
                                        for (int j = 1; j < b.Length; j++)
                                            str += "." + b[j].ToString();
                                        _presenter.Text = str;

                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_version);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_version);
                                    }
                                    else if (register.VisionType == ERegVisionType.FNumberUInt32)
                                    {
                                        // The unboxing cast needs Value to be boxed exactly as
                                        // UInt32, or it throws InvalidCastException. The text is
                                        // zero-padded to eight digits, so 42 shows as "00000042".
                                        _presenter.Text = ((UInt32)register.Value).ToString("00000000");

                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_FNumberUInt32);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt32);
                                    }
                                    else if (register.VisionType == ERegVisionType.FNumberUInt16)
                                    {
                                        // The same pattern for UInt16 with four digits: Value must
                                        // be a boxed UInt16, and 42 shows as "0042".
                                        _presenter.Text = ((UInt16)register.Value).ToString("0000");

                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_FNumberUInt16);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt16);
                                    }
                                    else if (register.VisionType == ERegVisionType.Date)
                                    {
                                        // Dates are unpacked from a boxed ushort by UnParseDate
                                        // into day.month.year text.
                                        _presenter.Text = UnParseDate((ushort)register.Value);

                                        _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_date);
                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_date);
                                    }
                                    else if (register.VisionType == ERegVisionType.DateS100)
                                    {
                                        // DateS100 attaches only the register-side handler. No
                                        // TextChanged handler is attached, so typing into this box
                                        // never changes the register.
                                        _presenter.Text = UnParseDateS100((ushort)register.Value);

                                        register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_dateS100);
                                    }
                                    else if (register.VisionType == ERegVisionType.S300MAC_Dis)
                                    {
                                        // S300MAC_Dis handles only UInt96 values. The box is
                                        // always read-only, but a writable register still gets the
                                        // hand cursor and copy menu here; a read-only register
                                        // already received them above.
                                        switch (register.ValueType)
                                        {
                                            case ERegValueType.UInt96:

                                                if (!isreadonly)
                                                {
                                                    _presenter.Cursor = Cursors.Hand;
                                                    _presenter.PreviewMouseDown += new MouseButtonEventHandler(tbValue_MouseDown);
                                                }
                                                _presenter.IsReadOnly = true;
                                                _presenter.TextAlignment = TextAlignment.Right;

                                                // Only the even-indexed bytes are shown, each as two
                                                // hex digits followed by a colon. The last colon is
                                                // then removed. A 12-byte value gives six groups,
                                                // for example "0A:1B:2C:3D:4E:5F". An empty array
                                                // would make Remove(-1, 1) throw.
                                                byte[] d = register.Value as byte[];
                                                String st = "";
                                                for (int ii = 0; ii < d.Length; ii += 2)
                                                    st += d[ii].ToString("X2") + ":";

                                                st = st.Remove(st.Length - 1, 1);
                                                _presenter.Text = st;

                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_S300MAC);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_S300MAC);
                                                break;
                                        }

                                    }
                                    else if (register.VisionType == ERegVisionType.S300MAC_En)
                                    {
                                        // S300MAC_En shows the same colon-separated text as
                                        // S300MAC_Dis but stays editable, so
                                        // tbValue_TextChanged_S300MAC can parse typed input back
                                        // into the register.
                                        switch (register.ValueType)
                                        {
                                            case ERegValueType.UInt96:
                                                _presenter.TextAlignment = TextAlignment.Right;

                                                byte[] d = register.Value as byte[];
                                                String st = "";
                                                for (int ii = 0; ii < d.Length; ii += 2)
                                                    st += d[ii].ToString("X2") + ":";

                                                st = st.Remove(st.Length - 1, 1);
                                                _presenter.Text = st;

                                                _presenter.TextChanged += new TextChangedEventHandler(tbValue_TextChanged_S300MAC);
                                                register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_S300MAC);
                                                break;
                                        }

                                    }
            }
        }

        /// <summary>
        /// Backspace, Delete, Ctrl+V and Ctrl+X clear IsTaskCircler. &amp;&amp; binds tighter than
        /// ||, so the Control test applies only to V and X. Because Modifiers is compared for
        /// equality, Ctrl+Shift+V does not match. The key itself is never blocked.
        /// </summary>
        private void tbValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Back) ||
                (e.Key == Key.Delete) ||
                (e.Key == Key.V) && (Keyboard.Modifiers == ModifierKeys.Control) ||
                (e.Key == Key.X) && (Keyboard.Modifiers == ModifierKeys.Control))
                register.Page.Device.IsTaskCircler = false;

        }
        /// <summary>
        /// Digits, dot and comma clear IsTaskCircler. Other characters are not suppressed (Handled
        /// stays false); they simply leave the flag as it was.
        /// </summary>
        private void tbValue_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text == "0" ||
                e.Text == "1" ||
                e.Text == "2" ||
                e.Text == "3" ||
                e.Text == "4" ||
                e.Text == "5" ||
                e.Text == "6" ||
                e.Text == "7" ||
                e.Text == "8" ||
                e.Text == "9" ||
                e.Text == "." ||
                e.Text == ",")
                register.Page.Device.IsTaskCircler = false;

        }
        /// <summary>
        /// Only the right button opens the copy menu. Marking the event handled stops the text box
        /// from processing that press itself.
        /// </summary>
        private void tbValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                ShowMenu();
                e.Handled = true;
            }

        }
        /// <summary>
        /// A new menu with one copy item is built on each right-click. It is placed relative to the
        /// whole row and opened by setting IsOpen.
        /// </summary>
        private void ShowMenu()
        {
            ContextMenu cm = new ContextMenu();
            MenuItem mh1 = new MenuItem();
            mh1.Header = "Копировать";
            mh1.Click += new RoutedEventHandler(Mh1_Click);
            cm.Items.Add(mh1);
            cm.PlacementTarget = this;
            cm.IsOpen = true;
        }
        /// <summary>
        /// Copies the text box text to the clipboard. Any exception, whether from the clipboard or
        /// from valuePresenter not being a TextBox, is swallowed, so a failed copy does nothing
        /// visible.
        /// </summary>
        private void Mh1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Clipboard.SetText((valuePresenter as TextBox).Text);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Reverses the byte order, then decodes with BitConverter in machine order. On a
        /// little-endian machine, bytes {0x01, 0x02} for UInt16 become {0x02, 0x01}, which reads as
        /// 0x0102 = 258. The array must be at least as long as the type; unlisted types return the
        /// text "wrong vision type!".
        /// </summary>
        private String NumericRevercedToString(byte[] arr)
        {
            byte[] ba = new byte[arr.Length];
            for (int j = 0; j < arr.Length; j++)
                ba[j] = arr[arr.Length - 1 - j];
            switch (register.ValueType)
            {
                case ERegValueType.UInt16:
                    return Convert.ToUInt16(BitConverter.ToUInt16(ba, 0)).ToString();
                case ERegValueType.Int32:
                    return Convert.ToString(BitConverter.ToInt32(ba, 0)).ToString();
                case ERegValueType.UInt32:
                    return Convert.ToString(BitConverter.ToUInt32(ba, 0)).ToString();
                case ERegValueType.Int16:
                    return Convert.ToString(BitConverter.ToInt16(ba, 0)).ToString();
                case ERegValueType.Float32:
                    return Convert.ToString(BitConverter.ToSingle(ba, 0)).ToString();
                default:
                    return "wrong vision type!";
            }
        }
        /// <summary>
        /// Removes the subscriptions made in the constructor. Handlers are matched by target and
        /// method, so a newly built delegate removes the one added earlier. Until this runs, the
        /// register and device events keep references to this control.
        /// </summary>
        public void Dispose()
        {
            btnWrite.IsEnabledChanged -= Btn_IsEnabledChanged;
            register.Page.Device.onStart -= new SenderDelegate(Device_onStart);
            register.Page.Device.onStop -= new SenderDelegate(Device_onStop);
            register.OpacityChanged -= new SenderDelegate(Register_OpacityChanged);
            register.HeaderChanged -= new SenderDelegate(register_HeaderChanged);
            register.IsHiddenChanged -= new SenderDelegate(register_IsHiddenChanged);
            register.OnValueReaded -= new RegisterValueReadedDelegate(register_OnValueReaded);

            // The branch follows the editor type, because each editor type subscribed to a
            // different set of register events.
            if (valuePresenter as ComboBox != null)
            {
                (valuePresenter as ComboBox).SelectionChanged -= new SelectionChangedEventHandler(cbValue_SelectionChanged);
                (valuePresenter as ComboBox).GotFocus -= new RoutedEventHandler(tbValue_GotFocus);
                register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_ComboBox);
                register.ComboBoxValuesChanged -= new SenderResultBoolDelegate(fillComboBoxItems);
                register.IsReadOnlyChanged -= new SenderDelegate(register_IsReadOnlyChanged_ComboBox);
            }
            else
                if (valuePresenter as TextBox != null)
                {
                    register.IsReadOnlyChanged -= new SenderDelegate(register_IsReadOnlyChanged_TextBox);

                    (valuePresenter as TextBox).PreviewMouseDown -= new MouseButtonEventHandler(tbValue_MouseDown);

                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_numeric);
                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_hex);
                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_float);
                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_version);
                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_date);
                    (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_S300MAC);
                    (valuePresenter as TextBox).PreviewTextInput -= new TextCompositionEventHandler(tbValue_TextInput);
                    (valuePresenter as TextBox).PreviewKeyDown -= new KeyEventHandler(tbValue_PreviewKeyDown);

                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_numeric);
                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_hex);
                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_float);
                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_version);
                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_date);
                    register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_S300MAC);
                }
        }
        /// <summary>
        /// Disables the write button when the device stops. Off the UI thread the change is queued
        /// with BeginInvoke and takes effect after this method returns.
        /// </summary>
        private void Device_onStop(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        btnWrite.IsEnabled = false;
                    }));
            else
                btnWrite.IsEnabled = false;
        }
        /// <summary>
        /// Enables the write button only when the register is writable, single-write and its device
        /// reports isConnected. The same three-part test appears in the IsReadOnlyChanged handlers.
        /// </summary>
        private void Device_onStart(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
                    }));
            else
                btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
        }
        /// <summary>
        /// The button shows at full opacity when enabled and at 0.3 when disabled. The sender must
        /// be a Button.
        /// </summary>
        private void Btn_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Button).Opacity = ((sender as Button).IsEnabled ? 1 : 0.3);
        }
        /// <summary>
        /// Sends the register's bytes to the page as a write request. Only IRegisterMemory
        /// registers are handled; other registers return without doing anything.
        /// </summary>
        private void btnWrite_Click(object sender, RoutedEventArgs e)
        {
            if (!(register is IRegisterMemory))
                return;
            // Convert.ToUInt16 throws OverflowException for offsets outside 0 to 65535.
            UInt16 addr = Convert.ToUInt16(register.Offset);
            // The length passed to the page is 1 unless the register is a TRegister_Mega, which
            // supplies its own Length.
            UInt16 len = 1;
            if (register is TRegister_Mega)
                len = (register as TRegister_Mega).Length;

            List<byte> value = new List<byte>();
            byte[] arr = (register as IRegisterMemory).GetValue();

            // Swaps each pair of bytes while copying, looping over IRegisterMemory.Length pairs.
            // For example, {0x34, 0x12, 0x78, 0x56} becomes {0x12, 0x34, 0x56, 0x78}. GetValue()
            // must hold at least twice Length bytes.
            for (int i = 0; i < (register as IRegisterMemory).Length; i++)
            {
                value.Add(arr[i * 2 + 1]);
                value.Add(arr[i * 2]);
            }
            register.Page.CallNeedWrite(addr, len, value.ToArray());
        }


        /// <summary>
        /// Applies the register's new read-only flag to the text box and recomputes the write
        /// button's enabled state, queuing the work on the UI thread when called from another
        /// thread.
        /// </summary>
        private void register_IsReadOnlyChanged_TextBox(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        (valuePresenter as TextBox).IsReadOnly = register.IsReadOnly;
                        btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
                    }));
            else
            {
                (valuePresenter as TextBox).IsReadOnly = register.IsReadOnly;
                btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
            }
        }
        /// <summary>
        /// The combo-box version of the read-only handler: it enables or disables the combo box and
        /// recomputes the write button the same way.
        /// </summary>
        private void register_IsReadOnlyChanged_ComboBox(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        (valuePresenter as ComboBox).IsEnabled = !register.IsReadOnly;
                        btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
                    }));
            else
            {
                (valuePresenter as ComboBox).IsEnabled = !register.IsReadOnly;
                btnWrite.IsEnabled = !register.IsReadOnly && register.IsSingleWrite && register.Page.Device.isConnected;
            }
        }

        /// <summary>
        /// Dims the whole row to 0.4 opacity while register.IsOpacity is set, and restores full
        /// opacity otherwise.
        /// </summary>
        private void Register_OpacityChanged(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        this.Opacity = register.IsOpacity ? 0.4 : 1;
                    }));
            else
                this.Opacity = register.IsOpacity ? 0.4 : 1;
        }

        /// <summary>
        /// Focusing any text editor clears IsTaskCircler, the same as typing into it.
        /// </summary>
        private void tbValue_GotFocus(object sender, RoutedEventArgs e)
        {
            register.Page.Device.IsTaskCircler = false;
        }
        /// <summary>
        /// Returns true when the rebuilt list has no item matching the current value. When called
        /// off the UI thread, the rebuild is only queued and false is returned at once, whatever
        /// the outcome.
        /// </summary>
        private bool fillComboBoxItems(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                       delegate()
                       {
                           updatecomboboxitems();
                       }));
                return false;
            }
            else
            {
                return updatecomboboxitems();
            }
        }
        /// <summary>
        /// Rebuilds the combo-box items from register.ComboBoxValues. SelectionChanged is detached
        /// for the whole rebuild, so clearing the items and reselecting does not write to the
        /// register or change IsAlarm.
        /// </summary>
        private bool updatecomboboxitems()
        {
            bool res = false;
            ApplyReadEvents = true;
            (valuePresenter as ComboBox).SelectionChanged -= new SelectionChangedEventHandler(cbValue_SelectionChanged);
            (valuePresenter as ComboBox).Items.Clear();
            foreach (ComboBoxValue item in register.ComboBoxValues)
            {
                // An entry with a null Header becomes a Separator. It is not a ComboBoxItem, so
                // the value-matching loops skip it.
                if (item.Header == null)
                {
                    Separator sep = new Separator();
                    (valuePresenter as ComboBox).Items.Add(sep);
                    continue;
                }
                ComboBoxItem _item = new ComboBoxItem();
                _item.Content = item.Header;
                _item.Tag = item.Value;
                (valuePresenter as ComboBox).Items.Add(_item);

                // Both sides are compared as Int32, the same way as in the constructor, and the
                // last matching entry is the one left selected.
                if (Convert.ToInt32(register.Value).Equals(Convert.ToInt32(item.Value)))
                    (valuePresenter as ComboBox).SelectedItem = _item;
            }

            // When nothing matches, error colours are set and true is returned. A match does not
            // reset the colours here; the next value change or selection does that.
            if ((valuePresenter as ComboBox).SelectedItem == null)
            {
                (valuePresenter as ComboBox).Background = colors.Block_Background_error;
                (valuePresenter as ComboBox).Foreground = colors.Block_Foreground_error;
                res = true;
            }
            (valuePresenter as ComboBox).SelectionChanged += new SelectionChangedEventHandler(cbValue_SelectionChanged);

            return res;
        }
        /// <summary>
        /// Restores the plain block colours after a read, marking the value as matching the device.
        /// ApplyReadEvents is cleared only when the page generates read events, so later reads are
        /// skipped until an edit or change sets it true again.
        /// </summary>
        private void dispetcher_OnValueReaded()
        {
            if (!register.Page.GenerateReadEvents)
                return;
            ApplyReadEvents = false;
            // Each editor type keeps its colours in different properties, so each one is checked
            // in turn; only the type actually in valuePresenter matches.
            if (valuePresenter as TextBox != null)
            {
                (valuePresenter as TextBox).Background = colors.Block_Background;
                (valuePresenter as TextBox).Foreground = colors.Block_Foreground;
            }
            if (valuePresenter as ComboBox != null)
            {
                (valuePresenter as ComboBox).Background = colors.Block_Background;
                (valuePresenter as ComboBox).Foreground = colors.Block_Foreground;
            }
            if (valuePresenter as ElementBitControl != null)
            {
                (valuePresenter as ElementBitControl).BG = colors.Block_Background;
                (valuePresenter as ElementBitControl).FG = colors.Block_Foreground;
            }
            if (valuePresenter as ElementControlIP != null)
            {
                (valuePresenter as ElementControlIP).BG = colors.Block_Background;
                (valuePresenter as ElementControlIP).FG = colors.Block_Foreground;
            }
            if (valuePresenter as ElementControlHART != null)
            {
                (valuePresenter as ElementControlHART).BG = colors.Block_Background;
                (valuePresenter as ElementControlHART).FG = colors.Block_Foreground;
            }
        }
        /// <summary>
        /// Read notifications are dropped while ApplyReadEvents is false, before any thread switch,
        /// so repeated reads of an unchanged value do nothing.
        /// </summary>
        private void register_OnValueReaded(object sender, object value)
        {
            if (!ApplyReadEvents)
                return;
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueReaded();
                    }));
            else
                dispetcher_OnValueReaded();
        }

        /// <summary>
        /// The row collapses when the register is hidden, or when it IsEx and the page does not
        /// have IsExEnabled; otherwise it is shown.
        /// </summary>
        private void register_IsHiddenChanged(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        this.Visibility = (register.IsHidden || (register.IsEx && !register.Page.IsExEnabled)) ? Visibility.Collapsed : Visibility.Visible;
                    }));
            else
                this.Visibility = (register.IsHidden || (register.IsEx && !register.Page.IsExEnabled)) ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// Copies the register's new header into the header text block, on the UI thread.
        /// </summary>
        private void register_HeaderChanged(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        tb_header.Text = register.Header;
                    }));
            else
                tb_header.Text = register.Header;
        }

        /// <summary>
        /// Parses "XX:XX:XX:XX:XX:XX" text into a 12-byte value. Register redraws are detached
        /// during the write so the text being typed is not reformatted.
        /// </summary>
        private void tbValue_TextChanged_S300MAC(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            String str = (sender as TextBox).Text;
            byte[] bf = null;

            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_S300MAC);
            try
            {
                bool w = true;
                // The text must be exactly 17 characters and split into six two-character groups.
                // Any other shape paints error colours and leaves the register as it was.
                if (str.Length != 17)
                    w = false;
                string[] spl = str.Split(new char[] { ':' });
                if (spl.Length != 6)
                    w = false;
                foreach (String si in spl)
                    if (si.Length != 2)
                    {
                        w = false;
                        break;
                    }
                if (w)
                {
                    switch (register.ValueType)
                    {
                        case ERegValueType.UInt96:
                            // Each hex pair goes into an even byte and a zero into the following
                            // odd byte. "0A:1B:..." becomes {0x0A, 0, 0x1B, 0, ...}. A group that
                            // is not valid hex makes Convert.ToByte throw, and the catch below
                            // paints error colours.
                            bf = new byte[12];
                            for (int i = 0; i < spl.Length; i++)
                            {
                                bf[i * 2] = Convert.ToByte(spl[i], 16);
                                bf[i * 2 + 1] = 0;
                            }
                            register.Value = bf;
                            break;
                        default:
                            (sender as TextBox).Background = colors.Block_Background_error;
                            (sender as TextBox).Foreground = colors.Block_Foreground_error;
                            return;
                    }
                    (sender as TextBox).Background = colors.Block_Background_moded;
                    (sender as TextBox).Foreground = colors.Block_Foreground_moded;
                }
                else
                {
                    (sender as TextBox).Background = colors.Block_Background_error;
                    (sender as TextBox).Foreground = colors.Block_Foreground_error;
                }
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_S300MAC);
        }
        /// <summary>
        /// Parses the text as hex for the register's value type. Register redraws are detached
        /// during the write so the box is not reformatted while the user types.
        /// </summary>
        private void tbValue_TextChanged_hex(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            String str = (sender as TextBox).Text;

            object currentvalue = null;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_hex);
            try
            {
                // Hex input is read as two's complement for signed types, so "FFFF" becomes Int16
                // -1. Text that is too long for the type, such as "1FF" for UInt8, or that is
                // empty or holds non-hex characters, throws and is shown with error colours.
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        currentvalue = Convert.ToByte(str, 16);
                        break;
                    case ERegValueType.UInt8:
                        currentvalue = Convert.ToByte(str, 16);
                        break;
                    case ERegValueType.Int16:
                        currentvalue = Convert.ToInt16(str, 16);
                        break;
                    case ERegValueType.UInt16:
                        currentvalue = Convert.ToUInt16(str, 16);
                        break;
                    case ERegValueType.Int32:
                        currentvalue = Convert.ToInt32(str, 16);
                        break;
                    case ERegValueType.UInt32:
                        currentvalue = Convert.ToUInt32(str, 16);
                        break;
                    case ERegValueType.UInt64:
                        currentvalue = Convert.ToUInt64(str, 16);
                        break;
                    default:
                        (sender as TextBox).Background = colors.Block_Background_error;
                        (sender as TextBox).Foreground = colors.Block_Foreground_error;
                        return;
                }
                register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex);
        }
        /// <summary>
        /// Same as the hex handler, but only for UInt64 values. Any other value type shows error
        /// colours without writing.
        /// </summary>
        private void tbValue_TextChanged_hex5(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            String str = (sender as TextBox).Text;

            object currentvalue = null;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_hex5);
            try
            {
                switch (register.ValueType)
                {
                    case ERegValueType.UInt64:
                        currentvalue = Convert.ToUInt64(str, 16);
                        break;
                    default:
                        (sender as TextBox).Background = colors.Block_Background_error;
                        (sender as TextBox).Foreground = colors.Block_Foreground_error;
                        return;
                }
                register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_hex5);
        }
        /// <summary>
        /// TryParse rejects the text without throwing, and a rejected value leaves the register
        /// unchanged. Leading zeros are accepted, so "0042" stores 42.
        /// </summary>
        private void tbValue_TextChanged_FNumberUInt16(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            UInt16 result;
            bool b = UInt16.TryParse((sender as TextBox).Text, out result);
            if (!b)
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
                return;
            }

            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt16);
            try
            {
                register.Value = result;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt16);
        }
        /// <summary>
        /// The UInt32 counterpart of the four-digit handler: invalid text paints error colours and
        /// the register keeps its value.
        /// </summary>
        private void tbValue_TextChanged_FNumberUInt32(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            UInt32 result;
            bool b = UInt32.TryParse((sender as TextBox).Text, out result);
            if (!b)
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
                return;
            }

            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt32);
            try
            {
                register.Value = result;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_FNumberUInt32);
        }
        private void tbValue_TextChanged_version(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            try
            {
                String[] vs = (sender as TextBox).Text.Split(new Char[] { '.' });
                if ((vs.Length < 2) || ((vs.Length % 2) != 0))
                    return;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_version);
            try
            {
                // Each part must fit in a byte; "1.256" overflows and is shown in error colours.
                // The resulting byte array is passed to register.SetValue rather than assigned to
                // Value.
                String[] vs = (sender as TextBox).Text.Split(new Char[] { '.' });
                byte[] bv = new byte[vs.Length];
                for (int i = 0; i < bv.Length; i++)
                    bv[i] = Convert.ToByte(vs[i]);
                register.SetValue(bv);

                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_version);
        }
        /// <summary>
        /// Packs "dd.MM.yyyy" into a ushort as day | month &lt;&lt; 5 | (year - 2000) &lt;&lt; 9.
        /// For example, "15.03.2024" gives 15 + 96 + 12288 = 12399. Fewer than three parts, or a
        /// year before 2000, throws and shows error colours.
        /// </summary>
        private void tbValue_TextChanged_date(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_date);
            try
            {
                String[] vs = (sender as TextBox).Text.Split(new Char[] { '.' });
                UInt16 newvalue = 0;
                newvalue |= Convert.ToByte(vs[0]);
                newvalue |= (UInt16)(Convert.ToByte(vs[1]) << 5);
                newvalue |= (UInt16)(Convert.ToByte(Convert.ToInt16(vs[2]) - 2000) << 9);

                register.Value = newvalue;

                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_date);
        }
        /// <summary>
        /// The text is first normalised with App.WrongSeparator and App.ValidSeparator. Text ending
        /// in its only comma, such as "3,", is left unparsed so the user can keep typing the
        /// fraction.
        /// </summary>
        private void tbValue_TextChanged_float(object sender, TextChangedEventArgs e)
        {
            ApplyReadEvents = true;
            String str = (sender as TextBox).Text.Replace(App.WrongSeparator, App.ValidSeparator);
            if (str.EndsWith(",") && (str.ToCharArray().Where(c => c == ',').Count() == 1))
                return;
            object currentvalue = null;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_float);
            try
            {
                // Convert.ToSingle uses the current culture. The register is written only when the
                // parsed float differs from the stored value, so retyping the same number does not
                // raise a change.
                currentvalue = Convert.ToSingle(str);
                if (!currentvalue.Equals(register.Value))
                    register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_float);
        }
        /// <summary>
        /// Collects the bits from the control and converts them to the register's value type.
        /// IsTaskCircler is cleared first, the same as for keyboard edits.
        /// </summary>
        private void bbValue_TextChanged_bits(object sender)
        {
            register.Page.Device.IsTaskCircler = false;
            object currentvalue = (sender as ElementBitControl).GetValue();
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_bits);
            ApplyReadEvents = true;
            try
            {
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        currentvalue = Convert.ToByte(currentvalue);
                        break;
                    // UInt6 keeps only the low six bits, so 0x7F is stored as 0x3F. Types not
                    // listed pass through with the control's value unchanged.
                    case ERegValueType.UInt6:
                        byte t = Convert.ToByte(currentvalue);
                        t &= 0x3f;
                        currentvalue = t;
                        break;
                    case ERegValueType.UInt8:
                        currentvalue = Convert.ToByte(currentvalue);
                        break;
                    case ERegValueType.Int16:
                        currentvalue = Convert.ToInt16(currentvalue);
                        break;
                    case ERegValueType.UInt16:
                        currentvalue = Convert.ToUInt16(currentvalue);
                        break;
                    case ERegValueType.UInt32:
                        currentvalue = Convert.ToUInt32(currentvalue);
                        break;
                    case ERegValueType.Int32:
                        currentvalue = Convert.ToInt32(currentvalue);
                        break;
                }
                register.Value = currentvalue;
                (sender as ElementBitControl).BG = colors.Block_Background_moded;
                (sender as ElementBitControl).FG = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as ElementBitControl).BG = colors.Block_Background_error;
                (sender as ElementBitControl).FG = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_bits);
        }
        private void bbValue_TextChanged_HART(object sender)
        {
        }
        /// <summary>
        /// Reads the IP control's value and stores it as UInt64 for UInt64 registers; other value
        /// types store the control's value as it was returned. Register redraws are detached during
        /// the write.
        /// </summary>
        private void bbValue_TextChanged_ip64(object sender)
        {
            register.Page.Device.IsTaskCircler = false;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_ip64);
            ApplyReadEvents = true;
            try
            {
                object currentvalue = (sender as ElementControlIP).GetValue();
                switch (register.ValueType)
                {
                    case ERegValueType.UInt64:
                        currentvalue = Convert.ToUInt64(currentvalue);
                        break;
                }
                register.Value = currentvalue;

                (sender as ElementControlIP).BG = colors.Block_Background_moded;
                (sender as ElementControlIP).FG = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as ElementControlIP).BG = colors.Block_Background_error;
                (sender as ElementControlIP).FG = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_ip64);
        }
        /// <summary>
        /// Reverses the scaling by dividing the typed number by Multiplexor. Converting a double to
        /// an integer type rounds to nearest with ties to even. With multiplier 0.5, "61.5" stores
        /// 123 and "61.75" gives 123.5, which stores 124.
        /// </summary>
        private void tbValue_TextChanged_multiplexor(object sender, TextChangedEventArgs e)
        {
            String str = (sender as TextBox).Text;
            object currentvalue = null;

            ApplyReadEvents = true;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_multiplexor);
            try
            {
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        // A zero multiplier gives infinity, and a result outside the target type's
                        // range throws OverflowException. Either case ends in the catch and shows
                        // error colours.
                        currentvalue = Convert.ToByte(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                    case ERegValueType.UInt8:
                        currentvalue = Convert.ToByte(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                    case ERegValueType.Int16:
                        currentvalue = Convert.ToInt16(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                    case ERegValueType.UInt16:
                        currentvalue = Convert.ToUInt16(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                    case ERegValueType.UInt32:
                        currentvalue = Convert.ToUInt32(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                    case ERegValueType.Int32:
                        currentvalue = Convert.ToInt32(Convert.ToDouble(str) / register.Multiplexor);
                        break;
                }
                register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_multiplexor);
        }
        /// <summary>
        /// Multiplies the typed number by ten before storing it, with the same rounding rules as
        /// the multiplier handler. "12.3" stores 123.
        /// </summary>
        private void tbValue_TextChanged_div10(object sender, TextChangedEventArgs e)
        {
            String str = (sender as TextBox).Text;
            object currentvalue = null;

            ApplyReadEvents = true;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_div10);
            try
            {
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        currentvalue = Convert.ToByte(Convert.ToDouble(str) * 10);
                        break;
                    case ERegValueType.UInt8:
                        currentvalue = Convert.ToByte(Convert.ToDouble(str) * 10);
                        break;
                    case ERegValueType.Int16:
                        currentvalue = Convert.ToInt16(Convert.ToDouble(str) * 10);
                        break;
                    case ERegValueType.UInt16:
                        currentvalue = Convert.ToUInt16(Convert.ToDouble(str) * 10);
                        break;
                    case ERegValueType.UInt32:
                        currentvalue = Convert.ToUInt32(Convert.ToDouble(str) * 10);
                        break;
                    case ERegValueType.Int32:
                        currentvalue = Convert.ToInt32(Convert.ToDouble(str) * 10);
                        break;
                }
                register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_div10);
        }

        /// <summary>
        /// Parses plain decimal text for the register's value type with the current culture. Bool
        /// registers are stored as a byte. Text that is not a number, or is out of range, shows
        /// error colours.
        /// </summary>
        private void tbValue_TextChanged_numeric(object sender, TextChangedEventArgs e)
        {
            String str = (sender as TextBox).Text;
            object currentvalue = null;

            ApplyReadEvents = true;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_numeric);
            try
            {
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        currentvalue = Convert.ToByte(str);
                        break;
                    case ERegValueType.UInt8:
                        currentvalue = Convert.ToByte(str);
                        break;
                    case ERegValueType.Int16:
                        currentvalue = Convert.ToInt16(str);
                        break;
                    case ERegValueType.UInt16:
                        currentvalue = Convert.ToUInt16(str);
                        break;
                    case ERegValueType.UInt32:
                        currentvalue = Convert.ToUInt32(str);
                        break;
                    case ERegValueType.Int32:
                        currentvalue = Convert.ToInt32(str);
                        break;
                }
                register.Value = currentvalue;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_numeric);
        }
        /// <summary>
        /// Stores the value with its byte order reversed. The number is serialised, the bytes are
        /// flipped and then read back, so on a little-endian machine "258" (0x0102) for UInt16 is
        /// stored as 0x0201 = 513. NumericRevercedToString undoes this for display.
        /// </summary>
        private void tbValue_TextChanged_numericReverced(object sender, TextChangedEventArgs e)
        {
            String str = (sender as TextBox).Text;
            register.OnValueChanged -= new RegisterValueChangedDelegate(register_OnValueChanged_numericReverced);
            ApplyReadEvents = true;
            try
            {
                byte[] arr = null;
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        // Bool and UInt8 are widened to Int16 first, so after the flip the
                        // original low byte sits at index 1. For example, 5 becomes {0x05, 0x00},
                        // flips to {0x00, 0x05}, and ba[1] is 5.
                        arr = BitConverter.GetBytes(Convert.ToInt16(Convert.ToByte(str)));
                        break;
                    case ERegValueType.UInt8:
                        arr = BitConverter.GetBytes(Convert.ToInt16(Convert.ToByte(str)));
                        break;
                    case ERegValueType.Int16:
                        arr = BitConverter.GetBytes(Convert.ToInt16(str));
                        break;
                    case ERegValueType.UInt16:
                        arr = BitConverter.GetBytes(Convert.ToUInt16(str));
                        break;
                    case ERegValueType.Int32:
                        arr = BitConverter.GetBytes(Convert.ToInt32(str));
                        break;
                    case ERegValueType.UInt32:
                        arr = BitConverter.GetBytes(Convert.ToUInt32(str));
                        break;
                    case ERegValueType.Float32:
                        arr = BitConverter.GetBytes(Convert.ToSingle(str));
                        break;
                }

                byte[] ba = new byte[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                    ba[i] = arr[arr.Length - 1 - i];
                object ob = null;
                switch (register.ValueType)
                {
                    case ERegValueType.Bool:
                        // For Bool, ToBoolean reads index 1, so any non-zero input byte stores
                        // true.
                        ob = BitConverter.ToBoolean(ba, 1);
                        break;
                    case ERegValueType.UInt8:
                        ob = ba[1];
                        break;
                    case ERegValueType.Int16:
                        ob = BitConverter.ToInt16(ba, 0);
                        break;
                    case ERegValueType.UInt16:
                        ob = BitConverter.ToUInt16(ba, 0);
                        break;
                    case ERegValueType.Int32:
                        ob = BitConverter.ToInt32(ba, 0);
                        break;
                    case ERegValueType.UInt32:
                        ob = BitConverter.ToUInt32(ba, 0);
                        break;
                    case ERegValueType.Float32:
                        ob = BitConverter.ToSingle(ba, 0);
                        break;
                }
                register.Value = ob;
                (sender as TextBox).Background = colors.Block_Background_moded;
                (sender as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            catch
            {
                (sender as TextBox).Background = colors.Block_Background_error;
                (sender as TextBox).Foreground = colors.Block_Foreground_error;
            }
            register.OnValueChanged += new RegisterValueChangedDelegate(register_OnValueChanged_numericReverced);
        }

        /// <summary>
        /// Writes the selected item's Tag to the register and clears IsAlarm. When nothing is
        /// selected, error colours are shown and IsAlarm is set.
        /// </summary>
        private void cbValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            register.Page.Device.IsTaskCircler = false;
            ApplyReadEvents = true;
            ComboBoxItem _item = (sender as ComboBox).SelectedItem as ComboBoxItem;
            // A Separator is not a ComboBoxItem, so the `as` cast gives null for it and it is
            // handled like an empty selection.
            if (_item != null)
            {
                register.Value = _item.Tag;
                (sender as ComboBox).Background = colors.Block_Background_moded;
                (sender as ComboBox).Foreground = colors.Block_Foreground_moded;
                register.IsAlarm = false;
            }
            else
            {
                (sender as ComboBox).Background = colors.Block_Background_error;
                (sender as ComboBox).Foreground = colors.Block_Foreground_error;
                register.IsAlarm = true;
            }
        }

        /// <summary>
        /// Unpacks bits 0 to 4 as the day, bits 5 to 8 as the month and bits 9 to 15 as the year
        /// after 2000. For example, 12399 gives day 15, month 3 and year 24, shown as "15.03.2024".
        /// </summary>
        private String UnParseDate(ushort value)
        {
            byte day = (byte)(value & 0x1f);
            byte month = (byte)((value & 0x1E0) >> 5);
            byte year = (byte)((value & 0xFE00) >> 9);
            return day.ToString("00") + "." + month.ToString("00") + "." + (year + (short)2000).ToString("0000");
        }
        /// <summary>
        /// The high byte selects a month name for months 1 to 12, and the low byte, held in day, is
        /// added to 2000 as the year. 0x0318 gives month 3 and 24, shown as "Март 2024г.". Any
        /// other month value shows only the year.
        /// </summary>
        private String UnParseDateS100(ushort value)
        {
            byte day = (byte)(value & 0xff);
            byte month = (byte)((value & 0xFF00) >> 8);
            switch (month)
            {
                case 1: return "Январь " + (day + 2000).ToString("0000") + "г.";
                case 2: return "Февраль " + (day + 2000).ToString("0000") + "г.";
                case 3: return "Март " + (day + 2000).ToString("0000") + "г.";
                case 4: return "Апрель " + (day + 2000).ToString("0000") + "г.";
                case 5: return "Май " + (day + 2000).ToString("0000") + "г.";
                case 6: return "Июнь " + (day + 2000).ToString("0000") + "г.";
                case 7: return "Июль " + (day + 2000).ToString("0000") + "г.";
                case 8: return "Август " + (day + 2000).ToString("0000") + "г.";
                case 9: return "Сентябрь " + (day + 2000).ToString("0000") + "г.";
                case 10: return "Октябрь " + (day + 2000).ToString("0000") + "г.";
                case 11: return "Ноябрь " + (day + 2000).ToString("0000") + "г.";
                case 12: return "Декабрь " + (day + 2000).ToString("0000") + "г.";
                default: return (day + 2000).ToString("0000") + "г.";
            }

        }
        /// <summary>
        /// Redraws the date text. tbValue_TextChanged_date stays attached, so the new text is
        /// parsed again and written back to register.Value; that handler detaches
        /// register_OnValueChanged_date during its write, which stops a loop.
        /// </summary>
        private void dispetcher_OnValueChanged_date()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).Text = UnParseDate((ushort)register.Value);
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
        }
        /// <summary>
        /// Redraws the DateS100 text. No edit handler is attached to this box, so nothing is
        /// written back.
        /// </summary>
        private void dispetcher_OnValueChanged_dateS100()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).Text = UnParseDateS100((ushort)register.Value);
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
        }
        /// <summary>
        /// Rebuilds the dotted version text from GetValue(). tbValue_TextChanged_version is still
        /// attached and parses the new text back, detaching this redraw path during its own write.
        /// </summary>
        private void dispetcher_OnValueChanged_version()
        {
            ApplyReadEvents = true;
            byte[] b = register.GetValue();
            String str = b[0].ToString();
            for (int j = 1; j < b.Length; j++)
                str += "." + b[j].ToString();
            (valuePresenter as TextBox).Text = str;
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
        }
        /// <summary>
        /// The unboxing cast needs Value to be a boxed UInt16. tbValue_TextChanged_FNumberUInt16
        /// stays attached and re-parses the padded text.
        /// </summary>
        private void dispetcher_OnValueChanged_FNumberUInt16()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).Text = ((UInt16)register.Value).ToString("0000");
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
        }
        /// <summary>
        /// The UInt32 counterpart: Value must be a boxed UInt32, and the eight-digit text is parsed
        /// back by its still-attached handler.
        /// </summary>
        private void dispetcher_OnValueChanged_FNumberUInt32()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).Text = ((UInt32)register.Value).ToString("00000000");
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
        }

        /// <summary>
        /// When called off the UI thread, the redraw is queued with BeginInvoke and runs after this
        /// method returns; on the UI thread it runs directly. Each register_OnValueChanged_*
        /// wrapper below follows this pattern.
        /// </summary>
        private void register_OnValueChanged_FNumberUInt16(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueChanged_FNumberUInt16();
                    }));
            else
                dispetcher_OnValueChanged_FNumberUInt16();
        }
        private void register_OnValueChanged_FNumberUInt32(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueChanged_FNumberUInt32();
                    }));
            else
                dispetcher_OnValueChanged_FNumberUInt32();
        }
        private void register_OnValueChanged_version(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueChanged_version();
                    }));
            else
                dispetcher_OnValueChanged_version();
        }
        private void register_OnValueChanged_date(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueChanged_date();
                    }));
            else
                dispetcher_OnValueChanged_date();
        }
        private void register_OnValueChanged_dateS100(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispetcher_OnValueChanged_dateS100();
                    }));
            else
                dispetcher_OnValueChanged_dateS100();
        }

        /// <summary>
        /// Repeats the constructor's scaling and decimal rules, so the text looks the same whether
        /// it comes from construction or from a change. The moded colours apply only when both the
        /// register and its page are writable.
        /// </summary>
        private void dispacher_OnValueChanged_multiplexor()
        {
            ApplyReadEvents = true;
            double result = 0;
            switch (register.ValueType)
            {
                case ERegValueType.UInt8:
                    byte b = Convert.ToByte(register.Value);
                    result = Convert.ToDouble(b) * register.Multiplexor;
                    break;
                case ERegValueType.Int16:
                    Int16 s = Convert.ToInt16(register.Value);
                    result = Convert.ToDouble(s) * register.Multiplexor;
                    break;
                case ERegValueType.UInt16:
                    UInt16 us = Convert.ToUInt16(register.Value);
                    result = Convert.ToDouble(us) * register.Multiplexor;
                    break;
                case ERegValueType.UInt32:
                    uint ui = Convert.ToUInt32(register.Value);
                    result = Convert.ToDouble(ui) * register.Multiplexor;
                    break;
                case ERegValueType.Int32:
                    Int32 i = Convert.ToInt32(register.Value);
                    result = Convert.ToDouble(i) * register.Multiplexor;
                    break;
            }
            if (register.Multiplexor < 0.1)
                (valuePresenter as TextBox).Text = result.ToString("0.00");
            else
                if (register.Multiplexor < 1)
                    (valuePresenter as TextBox).Text = result.ToString("0.0");
                else
                    (valuePresenter as TextBox).Text = result.ToString();

            if (!register.IsReadOnly && !register.Page.IsReadOnly)
            {
                (valuePresenter as TextBox).Background = colors.Block_Background_moded;
                (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            }
        }
        /// <summary>
        /// Shows the raw value divided by ten with one decimal, so 123 shows as "12.3". Types not
        /// listed in the switch leave the text as it was.
        /// </summary>
        private void dispacher_OnValueChanged_div10()
        {
            ApplyReadEvents = true;
            switch (register.ValueType)
            {
                case ERegValueType.UInt8:
                    byte b = Convert.ToByte(register.Value);
                    double db = Convert.ToDouble(b) / 10;
                    (valuePresenter as TextBox).Text = db.ToString("0.0");
                    break;
                case ERegValueType.Int16:
                    Int16 s = Convert.ToInt16(register.Value);
                    double ds = Convert.ToDouble(s) / 10;
                    (valuePresenter as TextBox).Text = ds.ToString("0.0");
                    break;
                case ERegValueType.UInt16:
                    UInt16 us = Convert.ToUInt16(register.Value);
                    double dus = Convert.ToDouble(us) / 10;
                    (valuePresenter as TextBox).Text = dus.ToString("0.0");
                    break;
                case ERegValueType.UInt32:
                    uint ui = Convert.ToUInt32(register.Value);
                    double dui = Convert.ToDouble(ui) / 10;
                    (valuePresenter as TextBox).Text = dui.ToString("0.0");
                    break;
                case ERegValueType.Int32:
                    Int32 i = Convert.ToInt32(register.Value);
                    double di = Convert.ToDouble(i) / 10;
                    (valuePresenter as TextBox).Text = di.ToString("0.0");
                    break;
            }

            if (!register.IsReadOnly && !register.Page.IsReadOnly)
            {
                (valuePresenter as TextBox).Background = colors.Block_Background_moded;
                (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            }
        }
        /// <summary>
        /// Detaches the hex5 edit handler before setting the text, so the redraw does not parse and
        /// write the value back.
        /// </summary>
        private void dispacher_OnValueChanged_hex5()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_hex5);
            switch (register.ValueType)
            {
                case ERegValueType.UInt64:
                    (valuePresenter as TextBox).Text = Convert.ToUInt64(register.Value).ToString("X10");
                    break;
            }
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex5);

        }
        /// <summary>
        /// Rebuilds the colon-separated MAC text from the even-indexed bytes, with the edit handler
        /// detached, then reattaches it.
        /// </summary>
        private void dispacher_OnValueChanged_S300MAC()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_S300MAC);
            switch (register.ValueType)
            {
                case ERegValueType.UInt96:

                    byte[] d = register.Value as byte[];
                    String st = "";
                    for (int ii = 0; ii < d.Length; ii += 2)
                        st += d[ii].ToString("X2") + ":";

                    st = st.Remove(st.Length - 1, 1);
                    (valuePresenter as TextBox).Text = st;

                    break;
            }
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_S300MAC);

        }
        /// <summary>
        /// Reformats the hex text with the same digit widths as the constructor, keeping
        /// tbValue_TextChanged_hex detached so the register is not rewritten.
        /// </summary>
        private void dispacher_OnValueChanged_hex()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_hex);
            switch (register.ValueType)
            {
                case ERegValueType.Bool:
                    (valuePresenter as TextBox).Text = Convert.ToByte(register.Value).ToString("X2");
                    break;
                case ERegValueType.UInt8:
                    (valuePresenter as TextBox).Text = Convert.ToByte(register.Value).ToString("X2");
                    break;
                case ERegValueType.Int16:
                    (valuePresenter as TextBox).Text = Convert.ToInt16(register.Value).ToString("X4");
                    break;
                case ERegValueType.UInt16:
                    (valuePresenter as TextBox).Text = Convert.ToUInt16(register.Value).ToString("X4");
                    break;
                case ERegValueType.Int32:
                    (valuePresenter as TextBox).Text = Convert.ToInt32(register.Value).ToString("X8");
                    break;
                case ERegValueType.UInt32:
                    (valuePresenter as TextBox).Text = Convert.ToUInt32(register.Value).ToString("X8");
                    break;
                case ERegValueType.UInt64:
                    (valuePresenter as TextBox).Text = Convert.ToUInt64(register.Value).ToString("X16");
                    break;
            }
            (valuePresenter as TextBox).Background = colors.Block_Background_moded;
            (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_hex);
        }

        private void register_OnValueChanged_multiplexor(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_multiplexor();
                    }));
            else
                dispacher_OnValueChanged_multiplexor();
        }
        private void register_OnValueChanged_div10(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_div10();
                    }));
            else
                dispacher_OnValueChanged_div10();
        }
        private void register_OnValueChanged_hex5(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_hex5();
                    }));
            else
                dispacher_OnValueChanged_hex5();
        }
        private void register_OnValueChanged_hex(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_hex();
                    }));
            else
                dispacher_OnValueChanged_hex();
        }
        private void register_OnValueChanged_S300MAC(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_S300MAC();
                    }));
            else
                dispacher_OnValueChanged_S300MAC();
        }

        /// <summary>
        /// Sets the bits with the OnChanged handler detached, so pushing a value into the control
        /// does not write back to the register.
        /// </summary>
        private void dispacher_OnValueChanged_bits()
        {
            ApplyReadEvents = true;

            (valuePresenter as ElementBitControl).OnChanged -= new SenderDelegate(bbValue_TextChanged_bits);
            (valuePresenter as ElementBitControl).SetValue(Convert.ToUInt16(register.Value), false);
            (valuePresenter as ElementBitControl).BG = colors.Block_Background_moded;
            (valuePresenter as ElementBitControl).FG = colors.Block_Foreground_moded;
            (valuePresenter as ElementBitControl).OnChanged += new SenderDelegate(bbValue_TextChanged_bits);
        }
        /// <summary>
        /// Sets the HART bytes with OnChanged detached and uses the plain block colours, not the
        /// moded ones the other editors use on a change.
        /// </summary>
        private void dispacher_OnValueChanged_HART()
        {
            ApplyReadEvents = true;
            (valuePresenter as ElementControlHART).OnChanged -= new SenderDelegate(bbValue_TextChanged_HART);

            (valuePresenter as ElementControlHART).SetValue(register.Value as byte[], false);

            (valuePresenter as ElementControlHART).BG = colors.Block_Background;
            (valuePresenter as ElementControlHART).FG = colors.Block_Foreground;

            (valuePresenter as ElementControlHART).OnChanged += new SenderDelegate(bbValue_TextChanged_HART);
        }
        /// <summary>
        /// Pushes the value as UInt64 into the IP control with OnChanged detached, then shows the
        /// moded colours.
        /// </summary>
        private void dispacher_OnValueChanged_ip64()
        {
            ApplyReadEvents = true;
            (valuePresenter as ElementControlIP).OnChanged -= new SenderDelegate(bbValue_TextChanged_ip64);

            (valuePresenter as ElementControlIP).SetValue(Convert.ToUInt64(register.Value), false);

            (valuePresenter as ElementControlIP).BG = colors.Block_Background_moded;
            (valuePresenter as ElementControlIP).FG = colors.Block_Foreground_moded;

            (valuePresenter as ElementControlIP).OnChanged += new SenderDelegate(bbValue_TextChanged_ip64);
        }
        /// <summary>
        /// Writes Value.ToString() with the numeric edit handler detached. The moded colours apply
        /// only when both the register and its page are writable.
        /// </summary>
        private void dispacher_OnValueChanged_numeric()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_numeric);

            (valuePresenter as TextBox).Text = register.Value.ToString();
            if (!register.IsReadOnly && !register.Page.IsReadOnly)
            {
                (valuePresenter as TextBox).Background = colors.Block_Background_moded;
                (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_numeric);
        }
        /// <summary>
        /// Decodes the reversed bytes for display with the edit handler detached, so the register
        /// is not rewritten by the redraw.
        /// </summary>
        private void dispacher_OnValueChanged_numericReverced()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_numericReverced);

            (valuePresenter as TextBox).Text = NumericRevercedToString(register.GetValue());
            if (!register.IsReadOnly && !register.Page.IsReadOnly)
            {
                (valuePresenter as TextBox).Background = colors.Block_Background_moded;
                (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
            }
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_numericReverced);
        }

        private void register_OnValueChanged_HART(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_HART();
                    }));
            else
                dispacher_OnValueChanged_HART();
        }
        private void register_OnValueChanged_ip64(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_ip64();
                    }));
            else
                dispacher_OnValueChanged_ip64();
        }
        private void register_OnValueChanged_bits(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_bits();
                    }));
            else
                dispacher_OnValueChanged_bits();
        }
        private void register_OnValueChanged_numericReverced(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_numericReverced();
                    }));
            else
                dispacher_OnValueChanged_numericReverced();
        }
        private void register_OnValueChanged_numeric(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_numeric();
                    }));
            else
                dispacher_OnValueChanged_numeric();
        }

        /// <summary>
        /// The text is replaced only when the formatted value differs from what is shown. Equal
        /// text leaves the box untouched, including its caret, while the user types.
        /// </summary>
        private void dispacher_OnValueChanged_float()
        {
            ApplyReadEvents = true;
            (valuePresenter as TextBox).TextChanged -= new TextChangedEventHandler(tbValue_TextChanged_float);
            String str = register.Value.ToString();
            if (!String.Equals(str, (valuePresenter as TextBox).Text))
            {
                (valuePresenter as TextBox).Text = str;
                if (!register.IsReadOnly && !register.Page.IsReadOnly)
                {
                    (valuePresenter as TextBox).Background = colors.Block_Background_moded;
                    (valuePresenter as TextBox).Foreground = colors.Block_Foreground_moded;
                }
            }
            (valuePresenter as TextBox).TextChanged += new TextChangedEventHandler(tbValue_TextChanged_float);
        }
        /// <summary>
        /// Marshals float redraws to the UI thread in the same way as the other
        /// register_OnValueChanged_* wrappers.
        /// </summary>
        private void register_OnValueChanged_float(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_float();
                    }));
            else
                dispacher_OnValueChanged_float();
        }

        /// <summary>
        /// Selects the item whose Tag equals the new value, with both compared as UInt32.
        /// Separators are skipped, and the last match wins. With SelectionChanged detached, a
        /// missing match clears the selection, shows error colours and sets IsAlarm.
        /// </summary>
        private void dispacher_OnValueChanged_ComboBox(object value)
        {
            ApplyReadEvents = true;
            (valuePresenter as ComboBox).SelectionChanged -= new SelectionChangedEventHandler(cbValue_SelectionChanged);

            ComboBoxItem selectetedItem = (ComboBoxItem)(valuePresenter as ComboBox).SelectedItem;
            ComboBoxItem newSelectitem = null;

            foreach (object item in (valuePresenter as ComboBox).Items)
                if (item is ComboBoxItem)
                    if (Convert.ToUInt32((item as ComboBoxItem).Tag).Equals(Convert.ToUInt32(value)))
                        newSelectitem = (ComboBoxItem)item;
            // SelectedItem is assigned only when the match differs, so an unchanged value leaves
            // the current selection in place.
            if (selectetedItem != newSelectitem)
                (valuePresenter as ComboBox).SelectedItem = newSelectitem;

            if ((valuePresenter as ComboBox).SelectedItem == null)
            {
                (valuePresenter as ComboBox).Background = colors.Block_Background_error;
                (valuePresenter as ComboBox).Foreground = colors.Block_Foreground_error;
                register.IsAlarm = true;
            }
            else
            {
                (valuePresenter as ComboBox).Background = colors.Block_Background_moded;
                (valuePresenter as ComboBox).Foreground = colors.Block_Foreground_moded;
                register.IsAlarm = false;
            }
            (valuePresenter as ComboBox).SelectionChanged += new SelectionChangedEventHandler(cbValue_SelectionChanged);
        }
        /// <summary>
        /// The new value is captured by the queued delegate, so the redraw uses the value from this
        /// event rather than reading the register again.
        /// </summary>
        private void register_OnValueChanged_ComboBox(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(
                    delegate()
                    {
                        dispacher_OnValueChanged_ComboBox(value);
                    }));
            else
                dispacher_OnValueChanged_ComboBox(value);
        }
    }

}
