/*
 * A modal dialog for editing one width value and four flags. The constructor copies the caller's
 * values into the fields and the controls. Only a successful OK writes the edited values back into
 * the fields and sets DialogResult to true. The caller then reads the values through the read-only
 * properties. Enter and Escape route to the OK and cancel handlers, and the width box changes
 * colour while its text fails to parse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.Constructor {
    /// <summary>
    /// Interaction logic for VConfigWindow.xaml
    /// </summary>
    public partial class VConfigWindow : Window {

        /// <summary>
        /// These return the constructor's values until OK succeeds, so they are only meaningful to
        /// read after the dialog returned true.
        /// </summary>
        public int DinWidth { get { return dinWidth; } }
        public bool IsBusBold { get { return isBusBold; } }
        public bool IsScale { get { return isScale; } }
        public bool IsChainSolid { get { return isChainSolid; } }
        public bool IsChainGray { get { return isChainGray; } }

        int dinWidth = 600;
        bool isBusBold = false;
        bool isScale = false;
        bool isChainSolid = false;
        bool isChainGray = false;

        public VConfigWindow(int _dinWidth, bool _isBusBold, bool _isScale, bool _isChainSolid, bool _isChainGray) {
            InitializeComponent();

            dinWidth = _dinWidth;
            isBusBold = _isBusBold;
            isScale = _isScale;
            isChainSolid = _isChainSolid;
            isChainGray = _isChainGray;

            // The checkbox states are read back only in btnOk_Click, so toggling them and
            // cancelling leaves the fields untouched.
            tbDinWidth.Text = dinWidth.ToString();
            chb_IsBusBold.IsChecked = isBusBold;
            chb_IsScale.IsChecked = isScale;
            chb_IsChainGray.IsChecked = IsChainGray;
            chb_IsChainSolid.IsChecked = IsChainSolid;

            LoadColors();

            // Focusing and selecting all text lets the user type a new width straight over the old
            // one.
            tbDinWidth.Focus();
            tbDinWidth.SelectAll();
        }

        private void LoadColors() {
            // The same brushes from colors are reused in tbDinWidth_TextChanged when the box goes
            // back to its normal state.
            this.Background = colors.Canvas_Background;
            this.Foreground = colors.Block_Foreground;

            btnOk.Background = colors.Block_Background;
            btnOk.BorderBrush = colors.Block_Border;
            btnOk.Foreground = colors.Block_Foreground;

            btnNo.Background = colors.Block_Background;
            btnNo.BorderBrush = colors.Block_Border;
            btnNo.Foreground = colors.Block_Foreground;

            lbl0.Foreground = colors.Block_Foreground;
            lbl1.Foreground = colors.Block_Foreground;
            lbl2.Foreground = colors.Block_Foreground;
            lbl3.Foreground = colors.Block_Foreground;
            lbl4.Foreground = colors.Block_Foreground;

            tbDinWidth.Foreground = colors.Block_Foreground;
            tbDinWidth.BorderBrush = colors.Block_Border;
            tbDinWidth.Background = colors.Block_Background;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e) {
            // Enter goes through the OK path, so unparseable width text keeps the window open even
            // though the key is marked handled.
            if(e.Key == Key.Enter) {
                btnOk_Click(this, e);
                e.Handled = true;
            } else if(e.Key == Key.Escape) {
                btnNo_Click(this, e);
                e.Handled = true;
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            int width = 0;
            // When parsing fails, nothing is saved and the window stays open; a parsed width is
            // clamped, e.g. 120 becomes 250, 1500 becomes 1000, -5 becomes 250.
            if(Int32.TryParse(tbDinWidth.Text, out width)) {
                if(width < 250)
                    width = 250;
                if(width > 1000)
                    width = 1000;
                dinWidth = width;
                // IsChecked is a nullable bool, and null counts as false.
                isBusBold = chb_IsBusBold.IsChecked ?? false;
                isScale = chb_IsScale.IsChecked ?? false;
                isChainGray = chb_IsChainGray.IsChecked ?? false;
                isChainSolid = chb_IsChainSolid.IsChecked ?? false;
                DialogResult = true;
                Close();
            }
        }

        private void btnNo_Click(object sender, RoutedEventArgs e) {
            // Cancelling skips all field updates, so the properties keep the constructor's values.
            DialogResult = false;
            Close();
        }

        private void tbDinWidth_TextChanged(object sender, TextChangedEventArgs e) {
            int width = 0;
            // Only the colours react here: a parseable but out-of-range number such as 50 still
            // shows normal colours and is clamped at OK.
            if(Int32.TryParse(tbDinWidth.Text, out width)) {
                tbDinWidth.Foreground = colors.Block_Foreground;
                tbDinWidth.Background = colors.Block_Background;
            } else {
                tbDinWidth.Foreground = colors.Block_Foreground_error;
                tbDinWidth.Background = colors.Block_Background_error;
            }
        }
    }
}
