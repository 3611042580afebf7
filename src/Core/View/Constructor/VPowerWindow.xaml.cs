/*
 * Dialog for choosing a reserve percentage between 25 and 75. A text box and a slider both feed
 * the Reserve property, which clamps the value and pushes it back to the other control. The caller
 * reads Reserve after OK sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelriZa.Core.Model;

namespace BelriZa.Core.View.Constructor {
    /// <summary>
    /// Interaction logic for VPowerWindow.xaml
    /// </summary>
    public partial class VPowerWindow : Window {
        public int Reserve {
            get {
                return reserve;
            }
            set {
                // Clamps out-of-range input, so 90 becomes 75 and 10 becomes 25.
                if (value < 25) value = 25;
                if (value > 75) value = 75;
                reserve = value;
                // isprint is false while the text box itself is driving the change, so the user's
                // text is not rewritten under them.
                if(isprint) tbValue.Text = reserve.ToString();
                // Skipped while sldValue is still null.
                if(sldValue != null) sldValue.Value = reserve;
            }
        }
        private int reserve = 75;
        private bool isprint = true;
        public VPowerWindow(int _usedPower) {
            InitializeComponent();
            LoadColors();

            // Reserve is the complement of the used power, so a used power of 30 gives 70. Writing
            // the field directly bypasses clamping here.
            reserve = 100 - _usedPower;

            // If this changes the slider, sldValue_ValueChanged passes the value through Reserve,
            // which clamps it and fills the text box.
            sldValue.Value = 100 - _usedPower;
            tbValue.Focus();
            tbValue.SelectAll();
        }
        void LoadColors() {
            Background = colors.Canvas_Background;
            Foreground = colors.Block_Foreground;
            btnOk.Background = colors.Block_Background;
            btnOk.BorderBrush = colors.Block_Border;
            btnOk.Foreground = colors.Block_Foreground;

            btnNo.Background = colors.Block_Background;
            btnNo.BorderBrush = colors.Block_Border;
            btnNo.Foreground = colors.Block_Foreground;

            lbl0.Foreground = colors.Block_Foreground;
            lbl1.Foreground = colors.Canvas_Foreground;
            lbl2.Foreground = colors.Canvas_Foreground;

            tbValue.Foreground = colors.Block_Foreground;
            tbValue.BorderBrush = colors.Block_Border;
            tbValue.Background = colors.Block_Background;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            // Enter acts as OK and Escape as Cancel. Handled stops the key from being routed
            // further.
            if (e.Key == Key.Return) { btnOk_Click(this, e); e.Handled = true; }
            else if (e.Key == Key.Escape) { btnNo_Click(this, e); e.Handled = true; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void tbValue_TextChanged(object sender, TextChangedEventArgs e) {
            int ii = 0;
            // Only integers from 25 to 75 are applied. Text such as "80" or "abc" leaves Reserve
            // unchanged and shows error colors.
            if (int.TryParse(tbValue.Text, out ii) && ii >=25 && ii <=75) {
                isprint = false;
                Reserve = ii;
                isprint = true;
                tbValue.Foreground = colors.Block_Foreground;
                tbValue.Background = colors.Block_Background;
            } else {
                tbValue.Foreground = colors.Block_Foreground_error;
                tbValue.Background = colors.Block_Background_error;
            }
        }

        private void sldValue_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // The slider's double is truncated, so 42.7 becomes 42.
            Reserve = (int)sldValue.Value;
        }
    }
}
