/*
 * Modal text-input dialog whose caption and starting text come from the constructor. The text
 * starts focused and fully selected so typing replaces it. OK or Enter copies the text into Result
 * and closes with DialogResult true. Cancel or Escape closes with false and leaves Result
 * untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa
{
    /// <summary>
    /// Interaction logic for WindowStringDialog.xaml
    /// </summary>
    public partial class WindowStringDialog : Window
    {
        /// <summary>
        /// Stays "" unless the dialog is confirmed, so callers should check DialogResult first.
        /// </summary>
        public string Result = "";
        public WindowStringDialog(string caption, string init)
        {
            InitializeComponent();
            loadColors();
            Title = caption;
            tbResult.Text = init;
            tbResult.Focus();
            tbResult.SelectAll();
        }
        private void loadColors()
        {
            Background = Core.colors.Windows_Background;
            btnOK.Background = Core.colors.Block_Background;
            btnCancel.Background = Core.colors.Block_Background;
            tbResult.Background = Core.colors.Block_Background;

            btnOK.Foreground = Core.colors.Block_Foreground;
            btnCancel.Foreground = Core.colors.Block_Foreground;
            tbResult.Foreground = Core.colors.Block_Foreground;

            btnOK.BorderBrush = Core.colors.Block_Border;
            btnCancel.BorderBrush = Core.colors.Block_Border;
            tbResult.BorderBrush = Core.colors.Block_Border;
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = tbResult.Text;
            this.DialogResult = true;
            this.Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the TextBox sees the key. Marking it Handled stops
            // Return and Escape from also being processed by the box.
            if (e.Key == Key.Return) {e.Handled = true;  btnOK_Click(sender, e);}
            if (e.Key == Key.Escape) { e.Handled = true; btnCancel_Click(sender, e); }
        }
    }
}
