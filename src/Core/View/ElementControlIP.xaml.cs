/*
 * Shows one address as four decimal boxes and converts it to and from a UInt64 in which each part
 * takes a 16-bit slot at shifts 0, 16, 32 and 48, keeping only the low byte of each slot. SetValue
 * is called from code and queues the box updates on the UI thread. GetValue reads the boxes back
 * synchronously. Edits the user types raise OnChanged, but the shared IsChanging flag hides the
 * TextChanged events caused by SetValue. Left and right arrow keys move between boxes when the
 * caret reaches a box edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelriZa.Core.View
{
    public partial class ElementControlIP : UserControl
    {
        /// <summary>
        /// Raised with this control as sender when any of the four boxes changes, but not while
        /// SetValue is writing them.
        /// </summary>
        public event SenderDelegate OnChanged;

        /// <summary>
        /// True only inside the queued SetValue body. Text setters raise TextChanged synchronously,
        /// so the handler sees the flag while it is set.
        /// </summary>
        bool IsChanging = false;

        public ElementControlIP()
        {
            // The four boxes exist only after InitializeComponent, so colours and handlers are
            // applied after it.
            InitializeComponent();
            BG = colors.Block_Background_moded;
            FG = colors.Block_Foreground_moded;
            tb_ip0.TextChanged += tb_ip_TextChanged;
            tb_ip1.TextChanged += tb_ip_TextChanged;
            tb_ip2.TextChanged += tb_ip_TextChanged;
            tb_ip3.TextChanged += tb_ip_TextChanged;
        }

        /// <summary>
        /// Sets the control and all four boxes to one brush, so the boxes never show a different
        /// background.
        /// </summary>
        public Brush BG
        {
            get { return this.Background; }
            set
            {
                this.Background = value;
                tb_ip0.Background = value;
                tb_ip1.Background = value;
                tb_ip2.Background = value;
                tb_ip3.Background = value;
            }
        }

        public Brush FG
        {
            get { return this.Foreground; }
            set
            {
                this.Foreground = value;
                tb_ip0.Foreground = value;
                tb_ip1.Foreground = value;
                tb_ip2.Foreground = value;
                tb_ip3.Foreground = value;
            }
        }

        /// <summary>
        /// One handler serves all four boxes.
        /// </summary>
        private void tb_ip_TextChanged(object sender, TextChangedEventArgs e)
        {            
            if(!IsChanging) if(OnChanged != null) OnChanged(this);
        }

        /// <summary>
        /// BeginInvoke lets any thread call this, but the boxes change later on the UI thread, not
        /// before the method returns.
        /// </summary>
        public void SetValue(UInt64 value, bool readed)
        {
            this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                IsChanging = true;
                // Each part is masked to 0..255 before Convert.ToByte, so the conversion cannot
                // overflow. For example, (4<<48)+(3<<32)+(2<<16)+1 gives boxes 1, 2, 3, 4.
                Byte by0 = Convert.ToByte((value & 0x00000000000000FF) >> 0);
                Byte by1 = Convert.ToByte((value >> 16) & 0x00000000000000FF);
                Byte by2 = Convert.ToByte((value >> 32) & 0x00000000000000FF);
                Byte by3 = Convert.ToByte((value >> 48) & 0x00000000000000FF);
                
                tb_ip0.Text = by0.ToString();
                tb_ip1.Text = by1.ToString();
                tb_ip2.Text = by2.ToString();
                tb_ip3.Text = by3.ToString();
                IsChanging = false;
            }));
        }

        /// <summary>
        /// This is the inverse of SetValue's layout. Boxes 1, 2, 3, 4 give 1 + (2&lt;&lt;16) +
        /// (3&lt;&lt;32) + (4&lt;&lt;48). Convert.ToByte throws FormatException for empty or
        /// non-numeric text and OverflowException for numbers above 255. It reads the boxes
        /// directly, so it must run on the UI thread.
        /// </summary>
        public UInt64 GetValue()
        {
            UInt64 ip = 0;
            UInt64 by0 = Convert.ToUInt64(Convert.ToByte(tb_ip0.Text));
            UInt64 by1 = Convert.ToUInt64(Convert.ToByte(tb_ip1.Text)) << 16;
            UInt64 by2 = Convert.ToUInt64(Convert.ToByte(tb_ip2.Text)) << 32;
            UInt64 by3 = Convert.ToUInt64(Convert.ToByte(tb_ip3.Text)) << 48;

            // The parts occupy separate bit ranges, so adding them gives the same result as OR.
            ip = by0 + by1 + by2 + by3;

            return ip;
        }

        /// <summary>
        /// Right arrow at the end of the text jumps to the next box with its text selected. Setting
        /// Handled stops the default caret move. The first box has no left neighbour, so it handles
        /// only Right.
        /// </summary>
        private void tb_ip0_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Right)
            {
                if(tb_ip0.CaretIndex >=tb_ip0.Text.Length)
                {
                    tb_ip1.Focus();
                    tb_ip1.SelectAll();
                    e.Handled = true;
                }
            }
        }

        private void tb_ip1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                if (tb_ip1.CaretIndex >= tb_ip1.Text.Length)
                {
                    tb_ip2.Focus();
                    tb_ip2.SelectAll();
                    e.Handled = true;
                }
            }
            // Left arrow at caret position 0 goes back to the previous box and selects its text.
            if (e.Key == Key.Left)
            {
                if (tb_ip1.CaretIndex <= 0)
                {
                    tb_ip0.Focus();
                    tb_ip0.SelectAll();
                    e.Handled = true;
                }
            }
        }

        private void tb_ip2_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                if (tb_ip2.CaretIndex >= tb_ip2.Text.Length)
                {
                    tb_ip3.Focus();
                    tb_ip3.SelectAll();
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Left)
            {
                if (tb_ip2.CaretIndex <= 0)
                {
                    tb_ip1.Focus();
                    tb_ip1.SelectAll();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The last box has no right neighbour, so it handles only Left.
        /// </summary>
        private void tb_ip3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                if (tb_ip3.CaretIndex <= 0)
                {
                    tb_ip2.Focus();
                    tb_ip2.SelectAll();
                    e.Handled = true;
                }
            }
        }
    }
}
