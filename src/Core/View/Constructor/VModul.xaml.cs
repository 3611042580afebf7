/*
 * Draws one module block on a DIN rail in the constructor view and holds its type-driven data. Its
 * width, header texts, base power draw and configurable channel count all come from switch tables
 * over the type field. The owning VConstructor and the VDIN assigned through DIN must both be set
 * before the block is locked, selected or measured, because those paths call into din and owner
 * directly. Locking pins the block to the left or right end of its rail through VDIN.MoveModul and
 * then re-runs the rail and power checks. Dragging hands the block to owner through Modul_Dragged
 * and the drop indexes that DragOver records, and the owner then copies or moves it. Channel edits
 * from the dialog change CurActiveCount, which feeds the power label at 25 per active channel.
 */
using static BelriZa.Core.Model.Devices.Searcher;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelriZa.Core.View.Constructor
{
  /// <summary>
  /// Interaction logic for VModul.xaml
  /// </summary>
  public partial class VModul : UserControl
  {
    public bool GenerateSelectionEvent = true;
    /// <summary>
    /// Side of the rail the block is pinned to, and NONE while unlocked. It is kept apart from
    /// isLocked, and SetIsLocked writes isLocked first.
    /// </summary>
    private LockDirections lockdirection = LockDirections.NONE;
    private bool isLocked = false;
    /// <summary>
    /// Setting a direction disables and dims to 0.4 opacity the button for the side already chosen.
    /// For LEFT, the left-lock button is greyed while unlock and right-lock stay active; NONE
    /// disables only the unlock button.
    /// </summary>
    public LockDirections LockDirection
    {
      get { return lockdirection; }
      set
      {
        lockdirection = value;
        brd_lock1.IsEnabled = (lockdirection != LockDirections.LEFT);
        brd_unlock.IsEnabled = (lockdirection != LockDirections.NONE);
        brd_lock2.IsEnabled = (lockdirection != LockDirections.RIGHT);
        brd_lock1.Opacity = (lockdirection != LockDirections.LEFT ? 1 : 0.4);
        brd_unlock.Opacity = (lockdirection != LockDirections.NONE ? 1 : 0.4);
        brd_lock2.Opacity = (lockdirection != LockDirections.RIGHT ? 1 : 0.4);
      }
    }

    /// <summary>
    /// Index of the block's rail among the children of owner.spDINs, captured each time the block
    /// is locked.
    /// </summary>
    public int LOCKED_DIN_INDEX { get; set; }
    /// <summary>
    /// Position passed to VDIN.MoveModul when locking: 0 when endreverce is set, otherwise the
    /// number of modules locked on that side minus one.
    /// </summary>
    public int LOCKED_MODUL_INDEX { get; set; }

    public bool IsLocked { get { return isLocked; } }
    /// <summary>
    /// Overload that places the block last among the modules already locked on that side, rather
    /// than first.
    /// </summary>
    public void SetIsLocked(bool value, LockDirections direction)
    {
      SetIsLocked(value, direction, false);
    }
    /// <summary>
    /// Needs owner and din to be set. It writes isLocked and the direction first, then either shows
    /// the lock backdrop and moves the block on its rail, or hides the backdrop and tells the rail
    /// which side the block was freed from. Both branches end by re-checking the rail's modules and
    /// then the owner's power totals.
    /// </summary>
    public void SetIsLocked(bool value, LockDirections direction, bool endreverce)
    {
      isLocked = value;
      // Captured before the setter overwrites it, because VDIN.Unlocked needs the side the block
      // was locked to, not NONE.
      LockDirections old_lock = LockDirection;
      LockDirection = direction;
      if (isLocked)
      {
        brdBG1.Visibility = Visibility.Visible;
        // LEFT puts the first backdrop in column 0 and the second in column 1. RIGHT, or any
        // direction other than LEFT, puts the first backdrop in column 2 and the second in column
        // 0.
        if (LockDirection == LockDirections.LEFT)
        {
          Grid.SetColumn(brdBG1, 0);
          Grid.SetColumn(brdBG2, 1);
        }
        else
        {
          Grid.SetColumn(brdBG1, 2);
          Grid.SetColumn(brdBG2, 0);
        }

        // Read from the owner's rail list, so din must already be one of the children of
        // owner.spDINs; otherwise IndexOf gives -1.
        LOCKED_DIN_INDEX = owner.spDINs.Children.IndexOf(DIN);

        // endreverce puts the block first in the locked list for its side instead of last.
        if (endreverce)
        {
          LOCKED_MODUL_INDEX = 0;
          din.MoveModul(this, LOCKED_MODUL_INDEX, direction);
        }
        else
        {
          // Example: if GetLockedModuls returns three entries for this side, the block is moved to
          // index 2.
          LOCKED_MODUL_INDEX = din.GetLockedModuls(direction).Count - 1;
          din.MoveModul(this, LOCKED_MODUL_INDEX, direction);
        }
        // Selected locked blocks use BG_LOCKED1 and unselected ones use BG_LOCKED2. The IsSelected
        // setter applies the same rule when the selection changes later.
        if (IsSelected)
          brdBG2.Background = (this.Resources["BG_LOCKED1"] as ImageBrush);
        else
          brdBG2.Background = (this.Resources["BG_LOCKED2"] as ImageBrush);
      }
      else
      {
        brdBG1.Visibility = Visibility.Hidden;
        // Unlocked blocks get a transparent backdrop whether or not they are selected.
        brdBG2.Background = Brushes.Transparent;
        din.Unlocked(this, old_lock);
      }
      din.CheckModuls();
      owner.CheckPowers();
    }

    private bool isSelected;
    /// <summary>
    /// Only a real change does anything. OnSelection fires only when the block becomes selected,
    /// and it fires before the visuals are updated, so handlers see the new flag while the block
    /// still has its old look.
    /// </summary>
    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
        if (!(isSelected == value))
        {
          isSelected = value;
          if (OnSelection != null && value) OnSelection(this);
          if (isLocked)
          {
            if (IsSelected)
              brdBG2.Background = (this.Resources["BG_LOCKED1"] as ImageBrush);
            else
              brdBG2.Background = (this.Resources["BG_LOCKED2"] as ImageBrush);
          }
          else
            brdBG2.Background = Brushes.Transparent;
          if (isSelected)
          {
            // Refreshing the before and after lengths goes through din, so a block must have a
            // rail before it can be selected.
            UpdateLength();
            cnv1.Visibility = Visibility.Visible;
            cnv2.Visibility = Visibility.Visible;
            cnv3.Visibility = Visibility.Visible;
            // Selected blocks show the measurement canvases and the power label. They switch to
            // the selected background and recolour the header texts and breaker border with the
            // block background.
            brdBody.Background = colors.Block_Background_selected;
            brdBody.BorderBrush = colors.Windows_Foreground;
            brdBusBreaker.BorderBrush = colors.Block_Background;
            tb_h1.Foreground = colors.Block_Background;
            tb_h2.Foreground = colors.Block_Background;
            tb_h3.Foreground = colors.Block_Background;
            tbl_v4.Visibility = Visibility.Visible;
          }
          else
          {
            // Restores the same colours and hidden canvases that the constructor sets.
            brdBody.Background = colors.Block_Background;
            brdBody.BorderBrush = colors.Canvas_Foreground;
            brdBusBreaker.BorderBrush = colors.Canvas_Foreground;
            tb_h1.Foreground = colors.Canvas_Foreground;
            tb_h2.Foreground = colors.Canvas_Foreground;
            tb_h3.Foreground = colors.Canvas_Foreground;
            cnv1.Visibility = Visibility.Hidden;
            cnv2.Visibility = Visibility.Hidden;
            cnv3.Visibility = Visibility.Hidden;
            tbl_v4.Visibility = Visibility.Hidden;
          }
        }
      }
    }
    /// <summary>
    /// Host view used for drag state, drop indexes, the rail list and the power checks; it is
    /// assigned in the constructor.
    /// </summary>
    public VConstructor owner;
    private VDIN din;
    /// <summary>
    /// Assigning a rail immediately recomputes the length labels through the rail's GetLengthBefore
    /// and GetLengthAfter.
    /// </summary>
    public VDIN DIN
    {
      get { return din; }
      set
      {
        din = value;
        UpdateLength();
      }
    }
    /// <summary>
    /// Width in the constructor's length units, chosen by type; every S-300 I/O combination falls
    /// to the default of 50. GetTypeLength returns the same numbers for a non-null type, and the
    /// block is drawn at 1.3 times this value.
    /// </summary>
    public int ModulLength
    {
      get
      {
        switch (type)
        {
          case ModulTypes.Unindefined:
            return 50;
          //Плата CPU
          case ModulTypes.CS1:
          case ModulTypes.CS2:
            return 24;
          case ModulTypes.CPU_S10:
            return 170;
          case ModulTypes.CPU_S100:
            return 105;
          case ModulTypes.CPU_S300:
            return 82;
          //Модули S-100
          case ModulTypes.S100DI:
          case ModulTypes.S100DO:
          case ModulTypes.S100RO:
          case ModulTypes.S100AI:
          case ModulTypes.S100RTD:
          case ModulTypes.S100TC:
          case ModulTypes.S100AO:
          case ModulTypes.S100UI:
          case ModulTypes.S100UAI:
            return 55;
          //Модули питания
          case ModulTypes.POWER1:
          case ModulTypes.POWER2:
          case ModulTypes.POWER3:
          case ModulTypes.POWER4:
          case ModulTypes.POWER5:
          case ModulTypes.POWER6:
            return 60;
        }
        return 50;
      }
    }
    /// <summary>
    /// Top header text. Types that are not listed, which includes every S300_ I/O combination, fall
    /// through to S-300.
    /// </summary>
    public string ModulHeader1
    {
      get
      {
        switch (type)
        {
          case ModulTypes.Unindefined:
            return "???";
          //Плата CPU
          case ModulTypes.CS1:
          case ModulTypes.CS2:
            return "CS";
          case ModulTypes.CPU_S10:
            return "Simbi-10";
          case ModulTypes.CPU_S100:
            return "S-100";
          case ModulTypes.CPU_S300:
            return "S-300";
          //Модули S-100
          case ModulTypes.S100DI:
          case ModulTypes.S100DO:
          case ModulTypes.S100RO:
          case ModulTypes.S100AI:
          case ModulTypes.S100RTD:
          case ModulTypes.S100TC:
          case ModulTypes.S100AO:
          case ModulTypes.S100UI:
          case ModulTypes.S100UAI:
            return "S-100";
          //Модули питания
          case ModulTypes.POWER1:
          case ModulTypes.POWER2:
          case ModulTypes.POWER3:
          case ModulTypes.POWER4:
          case ModulTypes.POWER5:
          case ModulTypes.POWER6:
            return "БП";
        }
        return "S-300";
      }
    }
    /// <summary>
    /// Second header line. For S-300 I/O it gives the channel kind and the total count over both
    /// halves: S300_AI_AI gives AI16, while S300_AI_None and S300_None_AI give AI8.
    /// </summary>
    public string ModulHeader2
    {
      get
      {
        switch (type)
        {
          case ModulTypes.Unindefined:
            return "";
          //Плата CPU
          case ModulTypes.CS1:
          case ModulTypes.CS2:
            return "";
          case ModulTypes.CPU_S10:
          case ModulTypes.CPU_S100:
          case ModulTypes.CPU_S300:
            return "CPU";
          //Модули S-100
          case ModulTypes.S100AI:
            return "AI6";
          case ModulTypes.S100AO:
            return "AO4";
          case ModulTypes.S100DI:
            return "DI16";
          case ModulTypes.S100DO:
            return "DO16";
          case ModulTypes.S100RO:
            return "RO8";
          case ModulTypes.S100RTD:
            return "RTD6";
          case ModulTypes.S100TC:
            return "TC8";
          case ModulTypes.S100UI:
            return "UI4";
          case ModulTypes.S100UAI:
            return "UAI4";
          //Модули питания
          case ModulTypes.POWER1:
          case ModulTypes.POWER2:
          case ModulTypes.POWER3:
          case ModulTypes.POWER4:
          case ModulTypes.POWER5:
          case ModulTypes.POWER6:
            return "";
          //Модули S-300
          case ModulTypes.S300_None_None:
            return "empty";
          case ModulTypes.S300_None_AIh4:
          case ModulTypes.S300_AIh4_None:
            return "AI4-hart";
          case ModulTypes.S300_None_AIh:
          case ModulTypes.S300_AIh_None:
          case ModulTypes.S300_AIh4_AIh4:
            return "AI8-hart";
          case ModulTypes.S300_AIh_AIh:
            return "AI16-hart";
          case ModulTypes.S300_None_AI:
          case ModulTypes.S300_AI_None:
            return "AI8";
          case ModulTypes.S300_AI_AI:
            return "AI16";
          case ModulTypes.S300_None_AOh:
          case ModulTypes.S300_AOh_None:
            return "AO4-hart";
          case ModulTypes.S300_AOh_AOh:
            return "AO8-hart";
          case ModulTypes.S300_None_AO:
          case ModulTypes.S300_AO_None:
            return "AO8";
          case ModulTypes.S300_AO_AO:
            return "AO16";
          case ModulTypes.S300_None_DI:
          case ModulTypes.S300_DI_None:
            return "DI16";
          case ModulTypes.S300_DI_DI:
            return "DI32";
          case ModulTypes.S300_None_DO:
          case ModulTypes.S300_DO_None:
            return "DO16";
          case ModulTypes.S300_DO_DO:
            return "DO32";
          case ModulTypes.S300_None_RO:
          case ModulTypes.S300_RO_None:
            return "RO8";
          case ModulTypes.S300_RO_RO:
            return "RO16";
          case ModulTypes.S300_None_RTD:
          case ModulTypes.S300_RTD_None:
            return "RTD6";
          case ModulTypes.S300_RTD_RTD:
            return "RTD12";
          case ModulTypes.S300_None_TC:
          case ModulTypes.S300_TC_None:
            return "TC8";
          case ModulTypes.S300_TC_TC:
            return "TC16";
        }
        return "???";
      }
    }
    private int curActiveCount = 0;
    /// <summary>
    /// Changing the active count immediately rewrites the power label but does not refresh IsActive
    /// or tb_h3; Check does both.
    /// </summary>
    public int CurActiveCount { get { return curActiveCount; } set { curActiveCount = value; UpdateModulPower(); } }
    /// <summary>
    /// Upper bound offered by the channel dialog. It stays 0 for types that FillChannelIsActive
    /// does not list, which disables channel configuration.
    /// </summary>
    private int maxActiveCount = 0;
    /// <summary>
    /// Base power of the type plus 25 per active channel. Example: S100AI starts with 6 active
    /// channels, giving 100 + 6 * 25 = 250.
    /// </summary>
    public int ModulPower
    {
      get
      {
        int cnt = typePower;
        cnt += (curActiveCount * 25);
        return cnt;
      }
    }

    /// <summary>
    /// Base draw of the type before any channels are counted; power supplies and unknown types give
    /// 0.
    /// </summary>
    private int typePower
    {
      get
      {
        switch (type)
        {
          case ModulTypes.Unindefined:
            return 0;
          //Плата CPU
          case ModulTypes.CS1:
          case ModulTypes.CS2:
            return 50;
          case ModulTypes.CPU_S10:
            return 250;
          case ModulTypes.CPU_S100:
            return 180;
          case ModulTypes.CPU_S300:
            return 200;
          //Модули S-100
          case ModulTypes.S100DI:
          case ModulTypes.S100UI:
          case ModulTypes.S100UAI:
            return 250;
          case ModulTypes.S100AO:
            return 150;
          case ModulTypes.S100DO:
          case ModulTypes.S100RTD:
          case ModulTypes.S100TC:
            return 60;
          case ModulTypes.S100RO:
          case ModulTypes.S100AI:
            return 100;
          //Модули питания
          case ModulTypes.POWER1:
          case ModulTypes.POWER2:
          case ModulTypes.POWER3:
          case ModulTypes.POWER4:
          case ModulTypes.POWER5:
          case ModulTypes.POWER6:
            return 0;
          //Модули S-300
          case ModulTypes.S300_None_None:
            return 100;
          case ModulTypes.S300_None_DO:
          case ModulTypes.S300_None_RTD:
          case ModulTypes.S300_DO_None:
          case ModulTypes.S300_RTD_None:
            return 110;
          case ModulTypes.S300_DO_DO:
          case ModulTypes.S300_RTD_RTD:
            return 130;
          case ModulTypes.S300_None_TC:
          case ModulTypes.S300_None_AIh:
          case ModulTypes.S300_TC_None:
          case ModulTypes.S300_AIh_None:
            return 150;
          case ModulTypes.S300_None_RO:
          case ModulTypes.S300_RO_None:
            return 170;
          case ModulTypes.S300_None_AOh:
          case ModulTypes.S300_None_AIh4:
          case ModulTypes.S300_TC_TC:
          case ModulTypes.S300_AIh_AIh:
          case ModulTypes.S300_AOh_None:
          case ModulTypes.S300_AIh4_None:
            return 200;
          case ModulTypes.S300_None_DI:
          case ModulTypes.S300_None_AI:
          case ModulTypes.S300_None_AO:
          case ModulTypes.S300_DI_None:
          case ModulTypes.S300_AI_None:
          case ModulTypes.S300_AO_None:
          case ModulTypes.S300_AOh_AOh:
          case ModulTypes.S300_AIh4_AIh4:
            return 250;
          case ModulTypes.S300_RO_RO:
            return 300;
          case ModulTypes.S300_AI_AI:
          case ModulTypes.S300_AO_AO:
            return 400;
          case ModulTypes.S300_DI_DI:
            return 420;
        }
        return 0;
      }
    }
    /// <summary>
    /// Static size lookup for a type that may be absent, for example when only a library item is
    /// known. Null gives 0, while a non-null type that is not listed gives 50.
    /// </summary>
    public static int GetTypeLength(ModulTypes? typemodul)
    {
      if (!typemodul.HasValue) return 0;
      switch (typemodul.Value)
      {
        case ModulTypes.Unindefined:
          return 50;
        //Плата CPU
        case ModulTypes.CS1:
        case ModulTypes.CS2:
          return 24;
        case ModulTypes.CPU_S10:
          return 170;
        case ModulTypes.CPU_S100:
          return 105;
        case ModulTypes.CPU_S300:
          return 82;
        //Модули S-100
        case ModulTypes.S100DI:
        case ModulTypes.S100DO:
        case ModulTypes.S100RO:
        case ModulTypes.S100AI:
        case ModulTypes.S100RTD:
        case ModulTypes.S100TC:
        case ModulTypes.S100AO:
        case ModulTypes.S100UI:
        case ModulTypes.S100UAI:
          return 55;
        //Модули питания
        case ModulTypes.POWER1:
        case ModulTypes.POWER2:
        case ModulTypes.POWER3:
        case ModulTypes.POWER4:
        case ModulTypes.POWER5:
        case ModulTypes.POWER6:
          return 60;
      }
      return 50;
    }
    /// <summary>
    /// Static power for a type with every configurable channel active. For each type it equals
    /// typePower plus 25 times the channel maximum that FillChannelIsActive sets. For example,
    /// S300_AI_AI gives 400 + 16 * 25 = 800, types without channels give their base value, and null
    /// gives 0.
    /// </summary>
    public static int GetTypePower(ModulTypes? typemodul)
    {
      if (!typemodul.HasValue) return 0;
      switch (typemodul.Value)
      {
        case ModulTypes.Unindefined:
          return 0;
        //Плата CPU
        case ModulTypes.CS1:
        case ModulTypes.CS2:
          return 100;
        case ModulTypes.CPU_S10:
          return 250;
        case ModulTypes.CPU_S100:
          return 180;
        case ModulTypes.CPU_S300:
          return 200;
        //Модули S-100
        case ModulTypes.S100UAI:
          return 350;
        case ModulTypes.S100DI:
        case ModulTypes.S100AI:
        case ModulTypes.S100AO:
        case ModulTypes.S100UI:
          return 250;
        case ModulTypes.S100RO:
          return 100;
        case ModulTypes.S100DO:
        case ModulTypes.S100RTD:
        case ModulTypes.S100TC:
          return 60;
        //Модули S-300
        case ModulTypes.S300_None_None:
          return 100;
        case ModulTypes.S300_None_DO:
        case ModulTypes.S300_None_RTD:
        case ModulTypes.S300_DO_None:
        case ModulTypes.S300_RTD_None:
          return 110;
        case ModulTypes.S300_DO_DO:
        case ModulTypes.S300_RTD_RTD:
          return 130;
        case ModulTypes.S300_None_TC:
        case ModulTypes.S300_None_AIh:
        case ModulTypes.S300_TC_None:
        case ModulTypes.S300_AIh_None:
          return 150;
        case ModulTypes.S300_None_RO:
        case ModulTypes.S300_RO_None:
          return 170;
        case ModulTypes.S300_TC_TC:
        case ModulTypes.S300_AIh_AIh:
          return 200;
        case ModulTypes.S300_None_DI:
        case ModulTypes.S300_DI_None:
          return 250;
        case ModulTypes.S300_None_AOh:
        case ModulTypes.S300_None_AIh4:
        case ModulTypes.S300_RO_RO:
        case ModulTypes.S300_AOh_None:
        case ModulTypes.S300_AIh4_None:
          return 300;
        case ModulTypes.S300_DI_DI:
          return 420;
        case ModulTypes.S300_None_AI:
        case ModulTypes.S300_None_AO:
        case ModulTypes.S300_AI_None:
        case ModulTypes.S300_AO_None:
        case ModulTypes.S300_AOh_AOh:
        case ModulTypes.S300_AIh4_AIh4:
          return 450;
        case ModulTypes.S300_AI_AI:
        case ModulTypes.S300_AO_AO:
          return 800;
      }
      return 0;
    }

    /// <summary>
    /// NONE also serves as the unlocked state for LockDirection.
    /// </summary>
    public enum LockDirections { LEFT, RIGHT, NONE }

    /// <summary>
    /// Read by every lookup property. It is a plain field, so assigning it after construction does
    /// not redo the headers, width or channel limits that the constructor computes once.
    /// </summary>
    public ModulTypes type = ModulTypes.Unindefined;

    private bool isAlert = false;
    /// <summary>
    /// Shows the alert icon when set and collapses it otherwise.
    /// </summary>
    public bool IsAlert
    {
      get { return isAlert; }
      set
      {
        isAlert = value;
        imgAlert.Visibility = (isAlert ? Visibility.Visible : Visibility.Collapsed);
        if (isAlert)
          imgAlert.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/L_ALERT1.png", UriKind.Relative));
      }
    }
    private bool isAlertColorReverce = false;
    /// <summary>
    /// Switches the bus-breaker fill between a fixed opaque colour and the theme foreground. While
    /// an alert is shown, it also swaps to the matching icon variant.
    /// </summary>
    public bool IsAlertColorReverce
    {
      get { return isAlertColorReverce; }
      set
      {
        isAlertColorReverce = value;
        brdBusBreaker.Background = (value ? new SolidColorBrush(Color.FromArgb(255, 0, 128, 255)) : colors.Windows_Foreground);
        if (isAlert)
        {
          if (IsAlertColorReverce)
            imgAlert.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/L_ALERT2.png", UriKind.Relative));
          else
            imgAlert.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/L_ALERT1.png", UriKind.Relative));
        }
      }
    }
    /// <summary>
    /// True for the S-300 CPU and for every S300_ I/O type. This gates the bus-breaker menu item
    /// and the IsBusBreaker flag.
    /// </summary>
    public bool IsS300
    {
      get
      {
        switch (type)
        {
          case ModulTypes.CPU_S300:
          case ModulTypes.S300_None_None:
          case ModulTypes.S300_None_DO:
          case ModulTypes.S300_None_RTD:
          case ModulTypes.S300_DO_None:
          case ModulTypes.S300_RTD_None:
          case ModulTypes.S300_DO_DO:
          case ModulTypes.S300_RTD_RTD:
          case ModulTypes.S300_None_TC:
          case ModulTypes.S300_None_AIh:
          case ModulTypes.S300_TC_None:
          case ModulTypes.S300_AIh_None:
          case ModulTypes.S300_None_RO:
          case ModulTypes.S300_RO_None:
          case ModulTypes.S300_None_AOh:
          case ModulTypes.S300_None_AIh4:
          case ModulTypes.S300_TC_TC:
          case ModulTypes.S300_AIh_AIh:
          case ModulTypes.S300_AOh_None:
          case ModulTypes.S300_AIh4_None:
          case ModulTypes.S300_None_DI:
          case ModulTypes.S300_None_AI:
          case ModulTypes.S300_None_AO:
          case ModulTypes.S300_DI_None:
          case ModulTypes.S300_AI_None:
          case ModulTypes.S300_AO_None:
          case ModulTypes.S300_AOh_AOh:
          case ModulTypes.S300_AIh4_AIh4:
          case ModulTypes.S300_RO_RO:
          case ModulTypes.S300_AI_AI:
          case ModulTypes.S300_AO_AO:
          case ModulTypes.S300_DI_DI:
            return true;
          default:
            return false;
        }
      }
    }
    /// <summary>
    /// Only the three CPU boards count; CS1 and CS2 do not.
    /// </summary>
    public bool IsCPU
    {
      get
      {
        switch (type)
        {
          case ModulTypes.CPU_S10:
          case ModulTypes.CPU_S100:
          case ModulTypes.CPU_S300:
            return true;
          default:
            return false;
        }
      }
    }

    /// <summary>
    /// Place of the block within a bus segment. Only In and End show the bus bar, so Start and None
    /// hide it.
    /// </summary>
    public enum BusOption { None, Start, In, End }
    private BusOption isbus = BusOption.None;
    public BusOption IsBus
    {
      get { return isbus; }
      set
      {
        isbus = value;
        brdBus.Visibility = (isbus == BusOption.In || isbus == BusOption.End ? Visibility.Visible : Visibility.Collapsed);
      }
    }
    private bool isBusBreaker = false;
    /// <summary>
    /// The stored flag is ignored for blocks that are not S-300, so reading it on them gives false
    /// even after it has been set. Every set re-runs the owner's rail and power checks, so it must
    /// not run before owner is assigned.
    /// </summary>
    public bool IsBusBreaker
    {
      get { return isBusBreaker && IsS300; }
      set
      {
        isBusBreaker = value;
        brdBusBreaker.Visibility = (IsBusBreaker ? Visibility.Visible : Visibility.Collapsed);
        mi_busbreaker.IsChecked = IsBusBreaker;
        owner.CheckDins();
        owner.CheckPowers();
      }
    }
    /// <summary>
    /// Stored values with no side effects when set.
    /// </summary>
    private int isBus_StartIndex = 0;
    public int IsBus_StartIndex
    {
      get { return isBus_StartIndex; }
      set
      {
        isBus_StartIndex = value;
      }
    }
    private int isBus_StopIndex = 0;
    public int IsBus_StopIndex
    {
      get { return isBus_StopIndex; }
      set
      {
        isBus_StopIndex = value;
      }
    }
    private int isBus_mA = 0;
    public int IsBus_mA
    {
      get { return isBus_mA; }
      set
      {
        isBus_mA = value;
      }
    }

    /// <summary>
    /// Requires din. It writes the length before, of and after this block, then shifts the first
    /// two labels left by their digit count. A before-length of 120 moves tbl_v1 to 3 * -7 - 2 =
    /// -23, and a length of 55 moves tbl_v2 to (2 - 1) * -4 = -4.
    /// </summary>
    public void UpdateLength()
    {
      tbl_v1.Text = din.GetLengthBefore(this).ToString();
      tbl_v2.Text = ModulLength.ToString();
      tbl_v3.Text = din.GetLengthAfter(this).ToString();
      int left = tbl_v1.Text.Length * (-7) - 2;
      int left2 = (tbl_v2.Text.Length - 1) * (-4);
      Canvas.SetLeft(tbl_v1, left);
      Canvas.SetLeft(tbl_v2, left2);
    }

    /// <summary>
    /// Sets the channel limit and starts with all channels active. Each assignment goes through
    /// CurActiveCount, so the power label is rewritten too. Types that are not listed keep both
    /// counts at 0.
    /// </summary>
    private void FillChannelIsActive()
    {
      switch (type)
      {
        case ModulTypes.CS1:
        case ModulTypes.CS2:
          maxActiveCount = 2;
          CurActiveCount = 2;
          break;

        case ModulTypes.S100AI:
          maxActiveCount = 6;
          CurActiveCount = 6;
          break;

        case ModulTypes.S100AO:
        case ModulTypes.S100UAI:
          maxActiveCount = 4;
          CurActiveCount = 4;
          break;

        case ModulTypes.S300_AIh4_None:
        case ModulTypes.S300_None_AIh4:
        case ModulTypes.S300_AOh_None:
        case ModulTypes.S300_None_AOh:
          maxActiveCount = 4;
          CurActiveCount = 4;
          break;

        case ModulTypes.S300_AIh4_AIh4:
        case ModulTypes.S300_AI_None:
        case ModulTypes.S300_None_AI:
        case ModulTypes.S300_AOh_AOh:
        case ModulTypes.S300_AO_None:
        case ModulTypes.S300_None_AO:
          maxActiveCount = 8;
          CurActiveCount = 8;
          break;

        case ModulTypes.S300_AI_AI:
        case ModulTypes.S300_AO_AO:
          maxActiveCount = 16;
          CurActiveCount = 16;
          break;
      }
    }

    /// <summary>
    /// Order matters here. InitializeComponent creates the named elements that every later line
    /// touches. type must be set before the header, channel and size lookups. FillChannelIsActive
    /// must run before the config button check and check_is_active. DIN is not set here, so the
    /// length labels are not computed until a rail is assigned.
    /// </summary>
    public VModul(VConstructor _owner, ModulTypes _type)
    {
      InitializeComponent();
      owner = _owner;
      type = _type;
      tbl_v1.Foreground = colors.Canvas_Foreground;
      tbl_v2.Foreground = colors.Canvas_Foreground;
      tbl_v3.Foreground = colors.Canvas_Foreground;
      // The power label uses the canvas background colour, unlike the three length labels.
      tbl_v4.Foreground = colors.Canvas_Background;
      brd1.Background = colors.Canvas_Foreground;
      brd2.Background = colors.Canvas_Foreground;
      brd3.Background = colors.Canvas_Foreground;
      brd4.Background = colors.Canvas_Foreground;
      brd5.Background = colors.Canvas_Foreground;
      // The bus bar fill follows the owner's IsBusBold setting as it is at construction time.
      brdBus.Background = (owner.IsBusBold ? colors.Canvas_Foreground : colors.Block_Background);
      brdBus.BorderBrush = colors.Canvas_Foreground;
      tb_h1.Text = ModulHeader1;
      tb_h2.Text = ModulHeader2;
      FillChannelIsActive();
      // Types without configurable channels get a disabled, dimmed config button.
      if (maxActiveCount == 0)
      {
        brd_config.IsEnabled = false;
        brd_config.Opacity = 0.4;
      }
      UpdateModulPower();
      int len = ModulLength;
      // Width is 1.3 times the type length, so 55 gives 71.5, and the inner bar is 11 narrower
      // than that.
      this.Width = len * 1.3;
      brd3.Width = (len * 1.3) - 11;
      check_is_active();
      mi_busbreaker.Visibility = (IsS300 ? Visibility.Visible : Visibility.Collapsed);
      brdBody.Background = (colors.Block_Background);
      brdBody.BorderBrush = colors.Canvas_Foreground;
      brdBusBreaker.Background = colors.Windows_Foreground;
      brdBusBreaker.BorderBrush = colors.Canvas_Foreground;
      tb_h1.Foreground = colors.Canvas_Foreground;
      tb_h2.Foreground = colors.Canvas_Foreground;
      tb_h3.Foreground = colors.Canvas_Foreground;
      cnv1.Visibility = Visibility.Hidden;
      cnv2.Visibility = Visibility.Hidden;
      cnv3.Visibility = Visibility.Hidden;
      tbl_v4.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Refreshes the power label and the active flag from the current channel count, then lets the
    /// owner update its bus highlighting.
    /// </summary>
    public void Check()
    {
      UpdateModulPower();
      check_is_active();
      owner.UpdateBusSelection();
    }

    private bool isDragOver = false;
    /// <summary>
    /// Shows or hides the left-edge drop marker used while something is dragged over this block.
    /// </summary>
    public bool IsDragOver
    {
      get { return isDragOver; }
      set
      {
        isDragOver = value;
        brdDragOver_Left.Visibility = (isDragOver ? Visibility.Visible : Visibility.Collapsed);
      }
    }
    private bool isDragOverOk = true;
    /// <summary>
    /// The marker colour tells whether the drop is allowed: white when it is, orange-red when it is
    /// not.
    /// </summary>
    public bool IsDragOverOk
    {
      get { return isDragOverOk; }
      set
      {
        isDragOverOk = value;
        brdDragOver_Left.Background = (isDragOverOk ? Brushes.White : Brushes.OrangeRed);
      }
    }

    /// <summary>
    /// Set by check_is_active, and true when at least one channel is active.
    /// </summary>
    public bool IsActive = false;

    /// <summary>
    /// CS1 and CS2 show the bare number; every other type gets a unit suffix.
    /// </summary>
    private void UpdateModulPower()
    {
      tbl_v4.Text = ModulPower.ToString();
      if (type != ModulTypes.CS1 && type != ModulTypes.CS2)
        tbl_v4.Text += " мА";
    }
    private void check_is_active()
    {
      bool res = CurActiveCount > 0;
      tb_h3.Visibility = (res ? Visibility.Visible : Visibility.Collapsed);
      IsActive = res;
    }

    public event SenderDelegate OnSelection;
    public event SenderDelegate OnDelete;

    /// <summary>
    /// Selects the block on any button press. For the left button it records the press point
    /// relative to the rail panel, so that MouseMove and DragOver can measure distance from it.
    /// Marking the event handled stops it from routing further up.
    /// </summary>
    private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
    {
      if (!IsSelected)
        IsSelected = true;
      if (e.ChangedButton == MouseButton.Left)
        owner.Modul_DraggedPoint = e.GetPosition((IInputElement)owner.spDINs);
      e.Handled = true;
    }

    /// <summary>
    /// Locked blocks never start a drag. A drag begins only once the pointer moves more than 4
    /// units on either axis from the recorded press point, for example from (10, 10) to (15, 11).
    /// DoDragDrop blocks until the drop ends. The drop indexes written by DragOver then decide
    /// where the owner copies or moves the block, and Ctrl held at that moment chooses a copy.
    /// </summary>
    private void UserControl_MouseMove(object sender, MouseEventArgs e)
    {
      try
      {
        if (IsLocked)
          return;
        if (e.LeftButton == MouseButtonState.Pressed)
        {
          Point cur = e.GetPosition((IInputElement)owner.spDINs);
          if (Math.Abs(cur.X - owner.Modul_DraggedPoint.X) > 4.0 ||
              Math.Abs(cur.Y - owner.Modul_DraggedPoint.Y) > 4.0)
          {
            owner.Modul_Dragged = this;
            if (owner.Modul_Dragged != null && IsSelected)
            {
              DragDropEffects res = DragDrop.DoDragDrop(this, this, DragDropEffects.Copy | DragDropEffects.Move);
              if ((res & DragDropEffects.Copy) == DragDropEffects.Copy ||
                  (res & DragDropEffects.Move) == DragDropEffects.Move)
              {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                  owner.CopyModul(owner.Modul_Dragged as VModul, owner.DIN_DropIndex, owner.Modul_DropIndex);
                }
                else
                {
                  owner.DroppedModul(owner.Modul_Dragged as VModul, owner.DIN_DropIndex, owner.Modul_DropIndex);
                }
              }
              // Cleared after each drag this block starts, so later DragOver calls no longer treat
              // this block as the source.
              owner.Modul_Dragged = null;
            }
          }
        }
      }
      catch (Exception)
      { }
    }
    /// <summary>
    /// Runs on the block under the pointer. Over the dragged block itself, or with data that is
    /// neither a module nor a library item, it refuses the drop and clears the marker. Otherwise,
    /// once past the same 4-unit threshold, it picks the effect, checks whether this rail can take
    /// the item, shows the marker and stores the rail and module indexes used by the drop.
    /// </summary>
    private void UserControl_DragOver(object sender, DragEventArgs e)
    {
      try
      {
        if (owner.Modul_Dragged == this)
        {
          e.Effects = DragDropEffects.None;
          owner.Set_DragOver(null, true);
          e.Handled = true;
          return;
        }
        // Accepting both kinds of data lets library items be dropped onto existing blocks as well
        // as blocks being rearranged.
        bool data_modul = e.Data.GetDataPresent(typeof(VModul));
        bool data_libitm = e.Data.GetDataPresent(typeof(VLibItem));
        if (!data_modul && !data_libitm)
        {
          e.Effects = DragDropEffects.None;
          owner.Set_DragOver(null, true);
          e.Handled = true;
          return;
        }
        Point cur = e.GetPosition((IInputElement)owner.spDINs);
        if (Math.Abs(cur.X - owner.Modul_DraggedPoint.X) > 4.0 ||
            Math.Abs(cur.Y - owner.Modul_DraggedPoint.Y) > 4.0)
        {
          // Library items always link, while modules copy with Ctrl held and move otherwise.
          if (data_libitm)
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
          bool dragOverPositionOk = true;
          if (owner.Modul_Dragged is VModul)
          {
            dragOverPositionOk = din.CanAddModul(owner.Modul_Dragged as VModul);
          }
          // The library item check runs after the module check, so it overrides that result when
          // both apply.
          if (owner.source_is_modul(owner.Dragged_LibItem))
          {
            dragOverPositionOk = din.CanAddModul(owner.Dragged_LibItem);
          }
          // A move within the same rail is always allowed, whatever CanAddModul returned.
          if (e.Effects == DragDropEffects.Move)
          {
            if (owner.Modul_Dragged is VModul)
            {
              if ((owner.Modul_Dragged as VModul).DIN == din)
              {
                dragOverPositionOk = true;
              }
            }
          }
          owner.Set_DragOver(this, dragOverPositionOk);
          // These are the indexes that MouseMove passes to CopyModul or DroppedModul once
          // DoDragDrop returns.
          owner.DIN_DropIndex = owner.GetDinIndex(this);
          owner.Modul_DropIndex = owner.GetModulIndex(this);
          e.Handled = true;
        }
      }
      catch (Exception)
      { }
    }

    /// <summary>
    /// Lock buttons pin the block to the chosen end of the rail, after the modules already locked
    /// there.
    /// </summary>
    private void brd_lock1_Click(object sender, RoutedEventArgs e)
    {
      SetIsLocked(true, LockDirections.LEFT);
    }

    /// <summary>
    /// Releases the block; SetIsLocked hands the previous side to the rail.
    /// </summary>
    private void brd_unlock_Click(object sender, RoutedEventArgs e)
    {
      SetIsLocked(false, LockDirections.NONE);
    }

    private void brd_lock2_Click(object sender, RoutedEventArgs e)
    {
      SetIsLocked(true, LockDirections.RIGHT);
    }

    /// <summary>
    /// Only raises OnDelete; removing the block is left to the subscriber.
    /// </summary>
    private void brd_delete_Click(object sender, RoutedEventArgs e)
    {
      if (OnDelete != null)
        OnDelete(this);
    }

    /// <summary>
    /// Flips the effective flag, and the setter then refreshes the check mark and re-runs the
    /// owner's rail and power checks.
    /// </summary>
    private void mi_busbreaker_Click(object sender, RoutedEventArgs e)
    {
      IsBusBreaker = !IsBusBreaker;
    }

    /// <summary>
    /// Opens the channel dialog with the current and maximum counts. On confirmation, the new count
    /// updates the power label, and then the rail check and the owner's power check run in that
    /// order.
    /// </summary>
    private void brd_config_Click(object sender, RoutedEventArgs e)
    {
      if (maxActiveCount > 0)
      {
        VChannelsWindow wnd = new VChannelsWindow(CurActiveCount, maxActiveCount);
        wnd.Owner = owner.WindowOwner;
        wnd.ShowInTaskbar = false;
        if (wnd.ShowDialog() == true)
        {
          CurActiveCount = wnd.Count;
          din.CheckModuls();
          owner.CheckPowers();
        }
      }
    }

    /// <summary>
    /// Same dialog flow as the config button, so double-clicking a block that has no configurable
    /// channels does nothing.
    /// </summary>
    private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (maxActiveCount > 0)
      {
        VChannelsWindow wnd = new VChannelsWindow(CurActiveCount, maxActiveCount);
        wnd.Owner = owner.WindowOwner;
        wnd.ShowInTaskbar = false;
        if (wnd.ShowDialog() == true)
        {
          CurActiveCount = wnd.Count;
          din.CheckModuls();
          owner.CheckPowers();
        }
      }
    }
  }
}
