/*
 * A dialog lets the user choose a channel count from zero up to a maximum, keeping a text box and
 * a slider in step through Count. Valid typed text sets Count without rewriting the text box.
 * Slider moves set Count, which rewrites the text. Enter or Escape closes the dialog with a true
 * or false DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BelriZa.Core;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// Interaction logic for VChannelsWindow.xaml
    /// </summary>
    public partial class VChannelsWindow : Window
    {
        public Int32 Count
        {
            get { return count; }
            // Clamps into [0, max] before storing, so with max 4 a value of 7 becomes 4 and -2
            // becomes 0; both controls then show the clamped value.
            set
            {
                if (value < 0) value = 0;
                if (value > max) value = max;
                count = value;
                if (isprint) tbValue.Text = count.ToString();
                if (sldValue != null) sldValue.Value = count;
            }
        }

        private Int32 max = 4;
        private Int32 count = 4;
        /// <summary>
        /// Cleared while the text box is the source of a change, so the setter does not overwrite
        /// what the user is typing.
        /// </summary>
        private bool isprint = true;

        public VChannelsWindow(Int32 _count, Int32 _max)
        {
            InitializeComponent();
            LoadColors();
            // Assigns the field directly, skipping the setter's clamp; the slider's Maximum is set
            // before its Value.
            count = _count;
            max = _max;
            sldValue.Maximum = max;
            sldValue.Value = _count;
            lbl2.Content = max.ToString();
            tbValue.Focus();
            tbValue.SelectAll();
        }

        private void LoadColors()
        {
            this.Background = colors.Canvas_Background;
            this.Foreground = colors.Block_Foreground;
            btnOk.Background = colors.Block_Background; btnOk.BorderBrush = colors.Block_Border; btnOk.Foreground = colors.Block_Foreground;
            btnNo.Background = colors.Block_Background; btnNo.BorderBrush = colors.Block_Border; btnNo.Foreground = colors.Block_Foreground;
            lbl0.Foreground = colors.Block_Foreground; lbl1.Foreground = colors.Canvas_Foreground; lbl2.Foreground = colors.Canvas_Foreground;
            tbValue.Foreground = colors.Block_Foreground; tbValue.BorderBrush = colors.Block_Border; tbValue.Background = colors.Block_Background;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Escape reuse the button handlers; marking the event handled stops further
            // key processing.
            if (e.Key == Key.Return)
            {
                btnOk_Click(this, e);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                btnNo_Click(this, e);
                e.Handled = true;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void tbValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            Int32 ch_count = 0;
            // Out-of-range or non-numeric text leaves Count unchanged and only switches to error
            // colors, so the slider keeps the last valid value.
            if (Int32.TryParse(tbValue.Text, out ch_count) && ch_count >= 0 && ch_count <= max)
            {
                isprint = false;
                Count = ch_count;
                isprint = true;
                tbValue.Foreground = colors.Block_Foreground;
                tbValue.Background = colors.Block_Background;
            }
            else
            {
                tbValue.Foreground = colors.Block_Foreground_error;
                tbValue.Background = colors.Block_Background_error;
            }
        }

        private void sldValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates the slider's double, so 2.7 becomes 2.
            Count = (Int32)sldValue.Value;
        }
    }
}
