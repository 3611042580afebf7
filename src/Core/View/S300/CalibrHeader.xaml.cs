/*
 * A WPF header control for a multi-step calibration view that highlights the text blocks of the
 * current step and shows a three-state toggle icon. Setting Step repaints three groups: tbh0 with
 * tb0–tb2 for step 0, tbh1 with tb3–tb5 for step 1, and tbh3 with tb8–tb9 for step 2. Clicking the
 * icon flips IsCalcing and raises IsCalcingChanged, and the icon file name is built from the
 * current state plus a hover suffix. loadColors runs once, after InitializeComponent, to give the
 * named elements their base brushes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace BelriZa.Core.View.S300
{
    /// <summary>
    /// Interaction logic for CalibrHeader.xaml
    /// </summary>
    public partial class CalibrHeader : UserControl
    {
        /// <summary>
        /// Any value other than 0, 1 or 2 leaves all three groups in the plain colors. tbh2, tb6
        /// and tb7 are not touched here and keep the colors from loadColors.
        /// </summary>
        public int Step
        {
            get => step;
            set
            {
                step = value;


                // Each line compares the field just assigned, so for Step = 1 the step-0 group
                // gets Canvas_Background and Block_Foreground while tbh1 and tb3–tb5 get the moded
                // brushes.
                tbh0.Background = (Step == 0) ? colors.Block_Background_moded : colors.Canvas_Background;
                tbh0.Foreground = (Step == 0) ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb0.Background = (Step == 0) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb0.Foreground = (Step == 0) ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb1.Background = (Step == 0) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb1.Foreground = (Step == 0) ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb2.Background = (Step == 0) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb2.Foreground = (Step == 0) ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tbh1.Background = (Step == 1) ? colors.Block_Background_moded : colors.Canvas_Background;
                tbh1.Foreground = (Step == 1) ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb3.Background = (Step == 1) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb3.Foreground = (Step == 1) ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb4.Background = (Step == 1) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb4.Foreground = (Step == 1) ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb5.Background = (Step == 1) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb5.Foreground = (Step == 1) ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tbh3.Background = (Step == 2) ? colors.Block_Background_moded : colors.Canvas_Background;
                tbh3.Foreground = (Step == 2) ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb8.Background = (Step == 2) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb8.Foreground = (Step == 2) ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb9.Background = (Step == 2) ? colors.Block_Background_moded : colors.Canvas_Background;
                tb9.Foreground = (Step == 2) ? colors.Block_Foreground_moded : colors.Block_Foreground;
            }
        }
        /// <summary>
        /// The constructor does not run the Step setter, so the step-0 highlight appears only after
        /// Step is first assigned.
        /// </summary>
        private int step = 0;

        /// <summary>
        /// Starts as true, but the icon image is not set from it until IsCalcing is assigned or the
        /// mouse enters the enabler.
        /// </summary>
        private bool? isCalcing = true;
        
        /// <summary>
        /// Raised only by a mouse click on the enabler, not when IsCalcing is assigned from code,
        /// and passes this control as the sender.
        /// </summary>
        public event SenderDelegate IsCalcingChanged;

        public CalibrHeader()
        {
            InitializeComponent();
            loadColors();
        }

        public bool? IsCalcing
        {
            get { return isCalcing; }
            set 
            { 
                isCalcing = value;

                // postfix is read after the assignment, so it reflects the new state. For example,
                // false loads enabler2_dis.png from the SolviRex resources.
                img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + postfix + ".png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Maps the three states of IsCalcing to file name parts: true gives "en", false gives
        /// "dis" and null gives "null".
        /// </summary>
        private string postfix
        {
            get
            {
                if (IsCalcing == true) return "en";
                else if (IsCalcing == false) return "dis";
                else return "null";
            }
        }

        private void tbl_enabler_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover variant adds "_directed", for example enabler2_en_directed.png, and
            // MouseLeave restores the plain image.
            img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + postfix + "_directed.png", UriKind.Relative));
        }

        private void tbl_enabler_MouseLeave(object sender, MouseEventArgs e)
        {
            img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + postfix + ".png", UriKind.Relative));
        }

        private void tbl_enabler_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both true and null become false, and only false becomes true, so a click never
            // produces null. The property setter also swaps back to the non-hover image while the
            // pointer is still over the enabler.
            if (IsCalcing == false) IsCalcing = true;
            else IsCalcing = false;

            IsCalcingChanged?.Invoke(this);
        }

        private void tbl_enabler_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The enabler is drawn at 0.8 opacity when enabled and 0.3 when disabled.
            tbl_enabler.Opacity = tbl_enabler.IsEnabled ? 0.8 : 0.3;
        }

        /// <summary>
        /// Sets only foregrounds and borders on the text blocks. Their backgrounds are left to the
        /// Step setter.
        /// </summary>
        private void loadColors()
        {
            this.Background   = colors.Canvas_Background;
            this.Foreground   = colors.Block_Foreground;

            lbl0.Foreground   = colors.Block_Foreground;
            lbl0.BorderBrush  = colors.Block_Border;

            tbh0.Foreground   = colors.Block_Foreground;
            tbh0.BorderBrush  = colors.Block_Border;
            tbh1.Foreground   = colors.Block_Foreground;
            tbh1.BorderBrush  = colors.Block_Border;
            tbh2.Foreground   = colors.Block_Foreground;
            tbh2.BorderBrush  = colors.Block_Border;
            tbh3.Foreground   = colors.Block_Foreground;
            tbh3.BorderBrush  = colors.Block_Border;

            tb0.Foreground = colors.Block_Foreground;
            tb0.BorderBrush = colors.Block_Border;
            tb1.Foreground = colors.Block_Foreground;
            tb1.BorderBrush = colors.Block_Border;
            tb2.Foreground = colors.Block_Foreground;
            tb2.BorderBrush = colors.Block_Border;
            tb3.Foreground = colors.Block_Foreground;
            tb3.BorderBrush = colors.Block_Border;
            tb4.Foreground = colors.Block_Foreground;
            tb4.BorderBrush = colors.Block_Border;
            tb5.Foreground = colors.Block_Foreground;
            tb5.BorderBrush = colors.Block_Border;
            tb6.Foreground = colors.Block_Foreground;
            tb6.BorderBrush = colors.Block_Border;
            tb7.Foreground = colors.Block_Foreground;
            tb7.BorderBrush = colors.Block_Border;
            tb8.Foreground = colors.Block_Foreground;
            tb8.BorderBrush = colors.Block_Border;
            tb9.Foreground = colors.Block_Foreground;
            tb9.BorderBrush = colors.Block_Border;
        }
    }
}
