/*
 * A WPF user control that draws one power module, of six types, in the owner's module strip
 * (owner.spPowers). The module type sets its header text, dimensions, capacity and a load bar,
 * where used load is compared against a configurable maximum percent. The control also handles
 * selection styling, pinning to the top or bottom through the owner, stepping the type up or down,
 * a settings dialog, and drag and drop. Dragging works through state held on the owner:
 * Modul_DraggedPoint is recorded on mouse down, then Modul_Dragged and Modul_DropIndex are set
 * during the drag and read back after the drop.
 */
using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelriZa.Core.View.Constructor
{
    public partial class VPower : UserControl
    {
        public bool GenerateSelectionEvent = true;

        #region OPTIONS
        
        #region LOCK POWERS
        
        /// <summary>
        /// TOP and BOTTOM pin the module to one end of the owner's strip; NONE means it is free.
        /// </summary>
        public enum LockDirections { TOP, BOTTOM, NONE }

        LockDirections lockdirection = LockDirections.NONE;
        /// <summary>
        /// The setter enables the three lock menu items and dims the one matching the current
        /// direction to opacity 0.4. For example, TOP disables brd_lock1 and leaves brd_unlock and
        /// brd_lock2 usable; NONE disables only brd_unlock.
        /// </summary>
        public LockDirections LockDirection 
            {   get { return lockdirection; } 
                set  { 
                    lockdirection = value;
                    brd_lock1.IsEnabled = lockdirection != LockDirections.TOP;
                    brd_unlock.IsEnabled = !(lockdirection == LockDirections.NONE);
                    brd_lock2.IsEnabled = !(lockdirection == LockDirections.BOTTOM);
                    brd_lock1.Opacity = lockdirection != LockDirections.TOP ?  1 : 0.4; 
                    brd_unlock.Opacity = lockdirection != LockDirections.NONE ? 1 : 0.4; 
                    brd_lock2.Opacity = lockdirection != LockDirections.BOTTOM ? 1 : 0.4;
        } }
        /// <summary>
        /// The position passed to owner.MovePower when locking; SetIsLocked assigns it before each
        /// move.
        /// </summary>
        public int LOCKED_POWER_INDEX { set; get; }

        bool isLocked = false;

        public bool IsLocked { get { return isLocked; } }

        /// <summary>
        /// Passes endreverce as false, so the module is placed at the last index reported for that
        /// direction's locked group.
        /// </summary>
        public void SetIsLocked(bool value, LockDirections direction)
        {
            SetIsLocked(value, direction, false);
        }

        public void SetIsLocked(bool value, LockDirections direction, bool endreverce)
        {
            isLocked = value;
            // The old direction is captured before the LockDirection setter overwrites it, because
            // the unlock branch must tell the owner which group the module left.
            var olddirection = LockDirection;
            LockDirection = direction;
            if (isLocked)
            {
                brdBG1.Visibility = Visibility.Visible;
                // TOP puts brdBG1 in row 0 and brdBG2 in row 1; any other direction, including
                // NONE with value true, puts brdBG1 in row 2 and brdBG2 in row 0.
                if (LockDirection == LockDirections.TOP)
                {
                    Grid.SetRow(brdBG1, 0);
                    Grid.SetRow(brdBG2, 1);
                }
                else
                {
                    Grid.SetRow(brdBG1, 2);
                    Grid.SetRow(brdBG2, 0);
                }
                // With endreverce the module goes to index 0. Otherwise the index is the owner's
                // locked-group count minus one; for example, three entries from GetLockedPowers
                // give index 2.
                if (endreverce)
                {
                    LOCKED_POWER_INDEX = 0;
                    owner.MovePower(this, LOCKED_POWER_INDEX, direction);
                }
                else
                {
                    LOCKED_POWER_INDEX = owner.GetLockedPowers(direction).Count - 1;
                    owner.MovePower(this, LOCKED_POWER_INDEX, direction);
                }
                // Picks the same locked background the IsSelected setter would choose, so locking
                // a selected module looks the same as selecting a locked one.
                if (IsSelected) brdBG2.Background = (this.Resources["BG_LOCKED1"] as ImageBrush);
                else brdBG2.Background = (this.Resources["BG_LOCKED2"] as ImageBrush);
            }
            else
            {
                // The unlock path hides the lock band, clears the background and reports the
                // previous direction to owner.Unlocked. The unlock menu item therefore sends NONE
                // only when the module was not locked before.
                brdBG1.Visibility = Visibility.Collapsed;
                brdBG2.Background = Brushes.Transparent;
                owner.Unlocked(this, olddirection);
            }
        }

        #endregion

        #region BASE PROPS
        
        /// <summary>
        /// Raised only when the module becomes selected, never on deselection.
        /// </summary>
        public event SenderDelegate OnSelection;
        bool isSelected = false;
        public bool IsSelected
        {
            set
            {
                // Assigning the current value does nothing: no event and no restyle.
                if (isSelected != value) {

                    isSelected = value;

                    // The event fires before the visuals change, so handlers still see the old
                    // styling.
                    if (OnSelection != null) if (value) OnSelection(this);

                    if (isLocked)
                    { if (IsSelected) brdBG2.Background = (this.Resources["BG_LOCKED1"] as ImageBrush); 
                    else brdBG2.Background = (this.Resources["BG_LOCKED2"] as ImageBrush); }
                    else brdBG2.Background = Brushes.Transparent;

                    // Selection swaps the body to the selected palette and shows cnv1 and the
                    // "max:" label (tbl_v5); deselection restores the constructor's defaults and
                    // hides both.
                    if (isSelected)
                    {
                        brdBody.Background = colors.Block_Background_selected;
                        brdBody.BorderBrush = colors.Windows_Foreground;
                        tb_h1.Foreground = colors.Block_Background;
                        tb_h2.Foreground = colors.Block_Background;
                        cnv1.Visibility = Visibility.Visible;
                        tbl_v4.Foreground = colors.Canvas_Background;
                        tbl_v5.Visibility = Visibility.Visible;
                        pbBar.Background = colors.Canvas_Foreground;
                    }
                    else
                    {
                        brdBody.Background = colors.Block_Background;
                        brdBody.BorderBrush = colors.Canvas_Foreground;
                        tb_h1.Foreground = colors.Canvas_Foreground;
                        tb_h2.Foreground = colors.Canvas_Foreground;
                        pbBar.Background = colors.Block_Background;
                        cnv1.Visibility = Visibility.Collapsed;
                        tbl_v4.Foreground = colors.Canvas_Foreground;
                        tbl_v5.Visibility = Visibility.Collapsed;
                    }
                }
            }
            get { return isSelected; }
        }
        /// <summary>
        /// The length shown in tbl_v2: POWER2 and POWER3 share 40, and an unrecognised type falls
        /// back to 50.
        /// </summary>
        public int PowerLength
        {
            get
            {
                switch (type)
                {
                    case ModulTypes.POWER1:
                        return 32;
                    case ModulTypes.POWER2:
                        return 40;
                    case ModulTypes.POWER3:
                        return 40;
                    case ModulTypes.POWER4:
                        return 63;
                    case ModulTypes.POWER5:
                        return 86;
                    case ModulTypes.POWER6:
                        return 110;
                    default:
                        return 50;
                }
            }
        }
        /// <summary>
        /// All six types share a height of 126; any other type gives 0.
        /// </summary>
        public int PowerHeight
        {
            get
            {
                switch (type)
                {
                    case ModulTypes.POWER1:
                    case ModulTypes.POWER2:
                    case ModulTypes.POWER3:
                    case ModulTypes.POWER4:
                    case ModulTypes.POWER5:
                    case ModulTypes.POWER6:
                        return 126;
                    default:
                        return 0;
                }
            }
        }
        /// <summary>
        /// The first header is the same for every known type and "???" for any other type.
        /// </summary>
        public string ModulHeader1
        {
            get
            {
                switch (type)
                {
                    case ModulTypes.POWER1:
                    case ModulTypes.POWER2:
                    case ModulTypes.POWER3:
                    case ModulTypes.POWER4:
                    case ModulTypes.POWER5:
                    case ModulTypes.POWER6:
                        return "БП";
                    default:
                        return "???";
                }
            }
        }
        public string ModulHeader2
        {
            get
            {
                switch (type)
                {
                    case ModulTypes.POWER1:
                        return "75 W";
                    case ModulTypes.POWER2:
                        return "120 W";
                    case ModulTypes.POWER3:
                        return "150 W";
                    case ModulTypes.POWER4:
                        return "240 W";
                    case ModulTypes.POWER5:
                        return "480 W";
                    case ModulTypes.POWER6:
                        return "960 W";
                    default:
                        return "???";
                }
            }
        }
        /// <summary>
        /// Public and reassigned by Upgrade and Downgrade. The Unindefined default makes every
        /// lookup return its fallback value.
        /// </summary>
        public ModulTypes type = ModulTypes.Unindefined;
        public VConstructor owner;
        double usedPower = 0;
        /// <summary>
        /// Every assignment redraws the labels and the bar, even when the value has not changed.
        /// </summary>
        public double UsedPower
        {
            set
            {
                usedPower = value;
                updatelabels();
            }
            get { return usedPower; }
        }

        /// <summary>
        /// Per-type capacity used as the bar maximum and as the basis for SafePower; unknown types
        /// give 0.
        /// </summary>
        public double Power
        {
            get
            {
                switch (type)
                {
                    case ModulTypes.POWER1:
                        return 3.2;
                    case ModulTypes.POWER2:
                        return 5;
                    case ModulTypes.POWER3:
                        return 6.5;
                    case ModulTypes.POWER4:
                        return 10;
                    case ModulTypes.POWER5:
                        return 20;
                    case ModulTypes.POWER6:
                        return 40;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Capacity scaled by the allowed percent; for example, POWER4 at 75 gives 10 * 0.75 = 7.5.
        /// </summary>
        public double SafePower
        {
            get { return Power * (MaxPowerPercent / 100.0); }
        }

        /// <summary>
        /// Uses the same table as Power but for any type passed in, so callers can ask about
        /// another type without changing this module.
        /// </summary>
        public double GetTypePower(ModulTypes type)
        {
            switch (type)
            {
                case ModulTypes.POWER1:
                    return 3.2;
                case ModulTypes.POWER2:
                    return 5;
                case ModulTypes.POWER3:
                    return 6.5;
                case ModulTypes.POWER4:
                    return 10;
                case ModulTypes.POWER5:
                    return 20;
                case ModulTypes.POWER6:
                    return 40;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Defaults to 75. The settings dialog sets it to 100 minus the chosen reserve, and every
        /// assignment refreshes the grid and labels.
        /// </summary>
        int maxPowerPercent=75;
        public int MaxPowerPercent { 
            get { return maxPowerPercent; } 
            set { 
                maxPowerPercent = value;
                updatelabels();
            } 
        }

        #endregion

        #endregion

        #region CREATE

        /// <summary>
        /// InitializeComponent must run first because every named element used below is created by
        /// it. The owner and type are stored before the headers and sizes are read, since those
        /// properties depend on type, and updatelabels runs last so the bar and text match the
        /// initial state.
        /// </summary>
        public VPower(VConstructor _owner, ModulTypes _type)
        {
            InitializeComponent();

            owner = _owner;
            type = _type;

            brdBody.Background = colors.Block_Background;
            brdBody.BorderBrush = colors.Canvas_Foreground;

            tb_h1.Foreground = colors.Canvas_Foreground;
            tb_h2.Foreground = colors.Canvas_Foreground;

            cnv1.Visibility = Visibility.Collapsed;
            tbl_v4.Foreground = colors.Canvas_Foreground;
            tbl_v5.Foreground = colors.Canvas_Background;
            tbl_v5.Visibility = Visibility.Collapsed;

            pbBar.Background = colors.Block_Background;
            pbBar.Foreground = colors.Block_Foreground_good_t;
            pbBar.BorderBrush = colors.Block_Border;
            brd1s.BorderBrush = colors.Windows_Foreground;
            brd2s.BorderBrush = colors.Block_Foreground_error;

            tbl_v1.Foreground = colors.Canvas_Foreground;
            tbl_v2.Foreground = colors.Canvas_Foreground;

            brd1.Background = colors.Canvas_Foreground;
            brd2.Background = colors.Canvas_Foreground;
            brd3.Background = colors.Canvas_Foreground;
            brd4.Background = colors.Canvas_Foreground;
            brd5.Background = colors.Canvas_Foreground;
            brd6.Background = colors.Canvas_Foreground;

            tb_h1.Text = ModulHeader1;
            tb_h2.Text = ModulHeader2;

            int len = PowerLength;
            int h = PowerHeight;
            tbl_v1.Text = h.ToString();
            tbl_v2.Text = len.ToString();
            updatelabels();
        }

        void updateGrid()
        {
            // Splits the bar columns by star weights: at 75 percent, cd_1 gets 70 and cd_3 gets
            // 25. MaxPowerPercent is expected to be between 5 and 100, because GridLength rejects
            // a negative value.
            cd_1.Width = new GridLength(MaxPowerPercent - 5, GridUnitType.Star);
            cd_3.Width = new GridLength(100 - MaxPowerPercent, GridUnitType.Star);
        }

        void updatelabels()
        {
            updateGrid();
            // Produces text such as "3.50/10.00 А", with both numbers fixed to two decimals.
            tbl_v4.Text = UsedPower.ToString("0.00") + "/" + Power.ToString("0.00") + " А";
            tbl_v5.Text = "max: " + SafePower.ToString("0.00") + " А";
            // The warning threshold sits 5 points below the allowed percent; for POWER4 at 75 it
            // is 10 * 0.70 = 7.0. A load of 7.0 or more switches the bar to Windows_Foreground.
            double flimit = (Power * ((MaxPowerPercent - 5) / 100.0));
            if (usedPower >= flimit)
                pbBar.Foreground = colors.Windows_Foreground;
            else
                pbBar.Foreground = colors.Block_Foreground_good;
            // The bar runs from 0 to the type's capacity, so an unknown type gives a zero-width
            // range.
            pbBar.Maximum = Power;
            pbBar.Value = usedPower;
        }

        /// <summary>
        /// Shows or hides the bar and its two marker borders together.
        /// </summary>
        public void ReadyToPrint(bool visible)
        {
            pbBar.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            brd1s.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            brd2s.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region DOWN/UP GRADES

        /// <summary>
        /// A locked module cannot change type. POWER1 is the lowest step and cannot go down.
        /// </summary>
        public bool IsCanDowngrade
        {
            get
            {
                if (IsLocked) return false;
                switch (type)
                {
                    case ModulTypes.POWER2:
                    case ModulTypes.POWER3:
                    case ModulTypes.POWER4:
                    case ModulTypes.POWER5:
                    case ModulTypes.POWER6:
                        return true;
                    default:
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// POWER6 is the top step, so only POWER1 to POWER5 can go up.
        /// </summary>
        public bool IsCanUpgrade
        {
            get
            {
                if (IsLocked) return false;
                switch (type)
                {
                    case ModulTypes.POWER1:
                    case ModulTypes.POWER2:
                    case ModulTypes.POWER3:
                    case ModulTypes.POWER4:
                    case ModulTypes.POWER5:
                        return true;
                    default:
                        break;
                }
                return false;
            }
        }

        public void Downgrade()
        {
            // Returns early when locked, so by the time isLocked is set true below it was false,
            // and resetting it to false afterwards restores the earlier state.
            if (!IsCanDowngrade) return;
            switch (type)
            {
                case ModulTypes.POWER2:
                    type = ModulTypes.POWER1;
                    break;
                case ModulTypes.POWER3:
                    type = ModulTypes.POWER2;
                    break;
                case ModulTypes.POWER4:
                    type = ModulTypes.POWER3;
                    break;
                case ModulTypes.POWER5:
                    type = ModulTypes.POWER4;
                    break;
                case ModulTypes.POWER6:
                    type = ModulTypes.POWER5;
                    break;
                default:
                    break;
            }
            // isLocked is set directly, not through SetIsLocked, so nothing moves and no
            // backgrounds change. While owner.CheckPowers runs, IsLocked reads true for this
            // module.
            isLocked = true;
            tb_h1.Text = ModulHeader1;
            tb_h2.Text = ModulHeader2;
            updatelabels();
            int len = PowerLength;
            int h = PowerHeight;
            tbl_v1.Text = h.ToString();
            tbl_v2.Text = len.ToString();
            owner.CheckPowers();
            isLocked = false;
        }

        /// <summary>
        /// Has no guard of its own; callers check IsCanUpgrade first. For POWER6 or an unknown type
        /// the switch leaves the type unchanged, but labels still refresh and CheckPowers still
        /// runs.
        /// </summary>
        public void Upgrade()
        {
            switch (type)
            {
                case ModulTypes.POWER1:
                    type = ModulTypes.POWER2;
                    break;
                case ModulTypes.POWER2:
                    type = ModulTypes.POWER3;
                    break;
                case ModulTypes.POWER3:
                    type = ModulTypes.POWER4;
                    break;
                case ModulTypes.POWER4:
                    type = ModulTypes.POWER5;
                    break;
                case ModulTypes.POWER5:
                    type = ModulTypes.POWER6;
                    break;
                default:
                    break;
            }
            tb_h1.Text = ModulHeader1;
            tb_h2.Text = ModulHeader2;
            updatelabels();
            int len = PowerLength;
            int h = PowerHeight;
            tbl_v1.Text = h.ToString();
            tbl_v2.Text = len.ToString();
            // Unlike Downgrade, the lock flag is not raised around this call.
            owner.CheckPowers();
        }
        #endregion

        #region DRAG AND DROP

        /// <summary>
        /// Нажатие мышью на панель
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Selects on any button. Only a left click records the start point, in spPowers
            // coordinates, which MouseMove and DragOver measure against; marking the event handled
            // stops it reaching parent elements.
            if (!IsSelected) IsSelected = true;
            if (e.ChangedButton == MouseButton.Left) owner.Modul_DraggedPoint = e.GetPosition(owner.spPowers);
            e.Handled = true;
        }

        /// <summary>
        /// Showing or hiding the top marker tells the user where a drop would land.
        /// </summary>
        bool isDragOver = false;
        public bool IsDragOver
        {
            set
            {
                isDragOver = value;
                brdDragOver_top.Visibility = isDragOver ? Visibility.Visible : Visibility.Collapsed;
            }
            get { return isDragOver; }
        }
        /// <summary>
        /// White marks an allowed drop position and orange-red a refused one.
        /// </summary>
        bool isDragOverOk = true;
        public bool IsDragOverOk
        {
            set { 
                isDragOverOk = value; 
                brdDragOver_top.Background = isDragOverOk ? Brushes.White : Brushes.OrangeRed; 
            }
            get { return isDragOverOk; }
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Locked modules cannot be dragged.
                if (IsLocked) return;
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var pos = e.GetPosition(owner.spPowers);
                    // A drag starts only after the pointer moves more than 4 units on either axis
                    // from the point recorded on mouse down. For example, moving from (10,10) to
                    // (13,15) starts a drag because the Y difference is 5.
                    if (Math.Abs(pos.X - owner.Modul_DraggedPoint.X) > 4 || Math.Abs(pos.Y - owner.Modul_DraggedPoint.Y) > 4)
                    {
                        owner.Modul_Dragged = this;
                        // The drop index starts at this module's own position, so if no other
                        // target overwrites it the comparisons below see no change and nothing
                        // happens.
                        owner.Modul_DropIndex = owner.spPowers.Children.IndexOf(this);
                        if ((owner.Modul_Dragged != null) && IsSelected)
                        {
                            // DoDragDrop blocks until the drop finishes. By then the DragOver
                            // handlers of the target modules have updated owner.Modul_DropIndex.
                            var result = DragDrop.DoDragDrop(this, this, DragDropEffects.Copy | DragDropEffects.Move);
                            if ((result & DragDropEffects.Copy) == DragDropEffects.Copy || (result & DragDropEffects.Move) == DragDropEffects.Move)
                            {
                                // The Ctrl key state at drop time, not the returned effect,
                                // decides between copying and moving.
                                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                                {
                                    if (owner.spPowers.Children.IndexOf(this) != owner.Modul_DropIndex)
                                        owner.CopyPower(owner.Modul_Dragged as VPower, owner.Modul_DropIndex);
                                }
                                else
                                {
                                    if (owner.spPowers.Children.IndexOf(this) != owner.Modul_DropIndex)
                                        owner.DroppedPower(owner.Modul_Dragged as VPower, owner.Modul_DropIndex);
                                }
                            }
                            // The shared drag reference is cleared once the drop completes; any
                            // exception in this handler is caught and ignored.
                            owner.Modul_Dragged = null;
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                // Dragging over the module being dragged is refused and clears any drop highlight.
                if (owner.Modul_Dragged == this)
                {
                    e.Effects = DragDropEffects.None;
                    owner.Set_DragOver(null, true);
                    e.Handled = true;
                    return;
                }

                // Only module data or library items are accepted; anything else is refused and
                // clears the highlight.
                bool datapresent = e.Data.GetDataPresent(typeof(VPower));
                bool dataLib = e.Data.GetDataPresent(typeof(VLibItem));

                if (!datapresent && !dataLib)
                {
                    e.Effects = DragDropEffects.None;
                    owner.Set_DragOver(null, true);
                    e.Handled = true;
                    return;
                }

                var pos = e.GetPosition(owner.spPowers);
                if (Math.Abs(pos.X - owner.Modul_DraggedPoint.X) > 4 || Math.Abs(pos.Y - owner.Modul_DraggedPoint.Y) > 4)
                {
                    // Library items get a Link effect; modules get Copy while Ctrl is held and
                    // Move otherwise, matching the check in MouseMove.
                    if (dataLib)
                    {
                        e.Effects = DragDropEffects.Link;
                    }
                    else
                    {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                            e.Effects = DragDropEffects.Copy;
                        else
                            e.Effects = DragDropEffects.Move;
                    }
                    owner.Set_DragOver(this, true);
                    // Records this module as the drop target: the other drop index is reset to 0,
                    // and owner.Modul_DropIndex takes this module's index for the dragging side to
                    // read after DoDragDrop returns.
                    owner.DIN_DropIndex = 0;
                    owner.Modul_DropIndex = owner.GetPowerIndex(this);
                    e.Handled = true;
                }
            }
            catch (Exception ex) { }
        }

        #endregion  

        #region CONTEXT MENU

        private void brd_lock1_Click(object sender, RoutedEventArgs e)
        {
            // The first lock item pins the module to the top group, placed at the end of that
            // group.
            SetIsLocked(true, LockDirections.TOP);
        }

        private void brd_unlock_Click(object sender, RoutedEventArgs e)
        {
            // Unlocking passes NONE, which re-enables both lock items and disables the unlock
            // item.
            SetIsLocked(false, LockDirections.NONE);
        }

        private void brd_lock2_Click(object sender, RoutedEventArgs e)
        {
            // The second lock item pins the module to the bottom group.
            SetIsLocked(true, LockDirections.BOTTOM);
        }

        /// <summary>
        /// Only raised here; removing the module is left to subscribers.
        /// </summary>
        public event SenderDelegate OnDelete;

        private void brd_delete_Click(object sender, RoutedEventArgs e)
        {
            if (OnDelete != null) OnDelete(this);
        }

        private void brd_downgrade_Click(object sender, RoutedEventArgs e)
        {
            // The menu item is disabled when not allowed, but the check is repeated before acting.
            if (IsCanDowngrade) Downgrade();
        }

        private void brd_upgrade_Click(object sender, RoutedEventArgs e)
        {
            if (IsCanUpgrade) Upgrade();
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Recomputed on every opening, because the type and the lock state can change between
            // openings.
            bool upgrade = IsCanUpgrade;
            bool downgrade = IsCanDowngrade;
            brd_downgrade.IsEnabled = downgrade;
            brd_downgrade.Opacity = downgrade ? 1 : 0.4;
            brd_upgrade.IsEnabled = upgrade;
            brd_upgrade.Opacity = upgrade ? 1 : 0.4;
        }

        private void brd_config_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current percent. On confirmation its Reserve becomes the
            // allowed percent; for example, a reserve of 25 gives 75. The MaxPowerPercent setter
            // already redraws, and the owner then rechecks all modules.
            VPowerWindow ww = new VPowerWindow(MaxPowerPercent);
            ww.Owner = owner.WindowOwner;
            ww.ShowInTaskbar = false;
            if (ww.ShowDialog() == true)
            {
                MaxPowerPercent = 100-ww.Reserve;
                updatelabels();
                updateGrid();
                owner.CheckPowers();
            }
        }

        #endregion

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click opens the same settings dialog as the context menu item, with the
            // same update steps on confirmation.
            VPowerWindow ww = new VPowerWindow(MaxPowerPercent);
            ww.Owner = owner.WindowOwner;
            ww.ShowInTaskbar = false;
            if (ww.ShowDialog() == true)
            {
                MaxPowerPercent = 100 - ww.Reserve;
                updatelabels();
                updateGrid();
                owner.CheckPowers();
            }
        }
    }
}
