/*
 * Colours a row of eleven bordered cells from the bits of one parent register, and shows or hides
 * the row as the device starts or stops. The constructor reads each child's Header into a tooltip
 * and subscribes to every child's value change and to the device's start and stop events. Value
 * changes can arrive on any thread. register_OnValueChanged moves them onto the UI thread, and
 * dispetcher_OnValueChanged then picks the cell by the child's index. Dispose detaches the same
 * handlers and should be called before the control is dropped.
 */
using System.Windows;
using System.Windows.Controls;

using BelriZa.Core.Model;

namespace BelriZa.Core.View.CS
{
    /// <summary>
    /// Логика взаимодействия для VFoot.xaml
    /// </summary>
    public partial class VFoot : UserControl
    {
        /// <summary>
        /// Expected to be a TRegister_Parent: every access casts it that way and indexes its Childs
        /// list.
        /// </summary>
        private IRegisterMemory register;

        public VFoot(IRegisterMemory _register)
        {
            InitializeComponent();

            register = _register;

            // Childs 0 to 10 are indexed directly, so the parent needs at least eleven children or
            // construction fails here.
            this.brd_dscr_0.ToolTip = (register as TRegister_Parent).Childs[0].Header;
            this.brd_dscr_1.ToolTip = (register as TRegister_Parent).Childs[1].Header;
            this.brd_dscr_2.ToolTip = (register as TRegister_Parent).Childs[2].Header;
            this.brd_dscr_3.ToolTip = (register as TRegister_Parent).Childs[3].Header;
            this.brd_dscr_4.ToolTip = (register as TRegister_Parent).Childs[4].Header;
            this.brd_dscr_5.ToolTip = (register as TRegister_Parent).Childs[5].Header;
            this.brd_dscr_6.ToolTip = (register as TRegister_Parent).Childs[6].Header;
            this.brd_dscr_7.ToolTip = (register as TRegister_Parent).Childs[7].Header;
            this.brd_dscr_8.ToolTip = (register as TRegister_Parent).Childs[8].Header;
            this.brd_dscr_9.ToolTip = (register as TRegister_Parent).Childs[9].Header;
            this.brd_dscr_10.ToolTip = (register as TRegister_Parent).Childs[10].Header;

            // All cells start in the normal colour until a child reports a value.
            this.brd_dscr_0.Background = colors.Block_Background;
            this.brd_dscr_1.Background = colors.Block_Background;
            this.brd_dscr_2.Background = colors.Block_Background;
            this.brd_dscr_3.Background = colors.Block_Background;
            this.brd_dscr_4.Background = colors.Block_Background;
            this.brd_dscr_5.Background = colors.Block_Background;
            this.brd_dscr_6.Background = colors.Block_Background;
            this.brd_dscr_7.Background = colors.Block_Background;
            this.brd_dscr_8.Background = colors.Block_Background;
            this.brd_dscr_9.Background = colors.Block_Background;
            this.brd_dscr_10.Background = colors.Block_Background;

            // One handler serves every child; it tells them apart later by their position in the
            // parent's Childs list.
            foreach (IRegisterVision v in (register as TRegister_Parent).Childs)
                v.OnValueChanged += register_OnValueChanged;

            // The device's event lists hold a reference to this control until Dispose removes
            // these handlers.
            register.Page.Device.onStop += Device_onStop;
            register.Page.Device.onStart += Device_onStart;
        }

        /// <summary>
        /// Removes exactly the handlers added in the constructor, walking the same Childs list.
        /// </summary>
        public void Dispose()
        {
            foreach (IRegisterVision v in (register as TRegister_Parent).Childs)
                v.OnValueChanged -= register_OnValueChanged;

            register.Page.Device.onStop -= Device_onStop;
            register.Page.Device.onStart -= Device_onStart;
        }

        private void Device_onStart(object sender)
        {
            // Device events may come from a worker thread. Visibility can only be set on the
            // control's own dispatcher, so off-thread calls are queued with BeginInvoke and do not
            // block the caller.
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { Visibility = System.Windows.Visibility.Visible; });
            else
                Visibility = System.Windows.Visibility.Visible;
        }
        private void Device_onStop(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { Visibility = System.Windows.Visibility.Hidden; });
            else
                Visibility = System.Windows.Visibility.Hidden;
        }

        private void dispetcher_OnValueChanged(IRegisterVision sender)
        {
            // The cell is chosen by the sender's index in its parent's Childs. A child at index 11
            // or higher, or one not found (index -1), matches no case and changes nothing.
            switch (((sender as TRegister_Child).Parent as TRegister_Parent).Childs.IndexOf(sender))
            {
                // Only a byte value of exactly 1 selects the error colour. For example, child 3
                // reporting 1 turns brd_dscr_3 to Block_Background_error, while 0 or 2 restores
                // Block_Background.
                case 0: this.brd_dscr_0.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 1: this.brd_dscr_1.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 2: this.brd_dscr_2.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 3: this.brd_dscr_3.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 4: this.brd_dscr_4.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 5: this.brd_dscr_5.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 6: this.brd_dscr_6.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 7: this.brd_dscr_7.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 8: this.brd_dscr_8.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 9: this.brd_dscr_9.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
                case 10: this.brd_dscr_10.Background = ((byte)sender.Value == 1) ? colors.Block_Background_error : colors.Block_Background; break;
            }
        }

        private void register_OnValueChanged(object sender, object value)
        {
            // BeginInvoke queues the update asynchronously, so the register thread never waits on
            // the UI.
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { dispetcher_OnValueChanged((sender as IRegisterVision)); });
            else
                dispetcher_OnValueChanged((sender as IRegisterVision));

        }

    }
}
