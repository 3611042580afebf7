/*
 * Shows one tester address entry as a tree leaf with a header, a description, an OK/Bad status,
 * sent, loss and PRC counters, and a current value. The constructor creates its own DeviceInfo and
 * registers it with the owner branch's device. Setting IsStarted subscribes to or unsubscribes
 * from that DeviceInfo's events and locks or unlocks the config and delete icons. Event handlers
 * may run on any thread, so each one queues its control updates on the dispatcher when called off
 * the UI thread. In discrete writeable mode, clicking the value image flips Discrete_Value.
 */
using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;

namespace BelriZa.Core.View.Test {
  /// <summary>
  /// Interaction logic for TestLeaf.xaml
  /// </summary>
  public partial class TestLeaf : UserControl {
    /// <summary>
    /// Raised by a click on the delete icon, with this leaf as the sender, so the owner can remove
    /// it.
    /// </summary>
    public event SenderDelegate OnCastDelete;
    public event SenderStringDelegate OnMessage;
    /// <summary>
    /// Taken from the owner branch in the constructor; the leaf's Info is registered with it.
    /// </summary>
    public Tester Device = null;
    /// <summary>
    /// Created by this leaf in the constructor; every handler and the config dialog read and edit
    /// this one object.
    /// </summary>
    public Tester.DeviceInfo Info = null;

    /// <summary>
    /// The backing field is written before anything else in the setter, so the value refresh it
    /// triggers already sees the new state.
    /// </summary>
    private bool isStarted = false;
    public bool IsStarted {
      get {
        return isStarted;
      }
      set {
        isStarted = value;
        // Resets the status to "-" on both start and stop, so a result from an earlier run is not
        // shown.
        IsError = null;
        if (IsStarted) {
          AddHandlers();
          // The setter can be called off the UI thread; in that case the icon changes are queued
          // with BeginInvoke and applied later, not before the setter returns.
          if (!this.Dispatcher.CheckAccess()) {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
              imgCfg.IsEnabled = false;
              imgDel.IsEnabled = false;
            }));
          } else {
            imgCfg.IsEnabled = false;
            imgDel.IsEnabled = false;
          }
        } else {
          RemoveHandlers();
          if (!this.Dispatcher.CheckAccess()) {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
              imgCfg.IsEnabled = true;
              imgDel.IsEnabled = true;
              // With isStarted now false, this hides both the value image and the value label.
              info_On_tester_ValueChanged(this);
            }));
          } else {
            imgCfg.IsEnabled = true;
            imgDel.IsEnabled = true;
            info_On_tester_ValueChanged(this);
          }
        }
      }
    }

    /// <summary>
    /// Three states: true shows "Bad", false shows "OK", null shows "-".
    /// </summary>
    private bool? isError = null;
    /// <summary>
    /// True only between AddHandlers and RemoveHandlers; the queued handlers check it when they
    /// run, so an OK/BAD result queued before a stop but run after it is dropped.
    /// </summary>
    bool allowerror = false;
    public bool? IsError {
      get {
        return isError;
      }
      set {
        isError = value;
        if (IsError == true) {
          if (!this.Dispatcher.CheckAccess()) {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
              tb1.Text = "Bad";
              tb1.Foreground = colors.Block_Foreground_error_t;
            }));
          } else {
            tb1.Text = "Bad";
            tb1.Foreground = colors.Block_Foreground_error_t;
          }
        } else if (IsError == false) {
          if (!this.Dispatcher.CheckAccess()) {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
              tb1.Text = "OK";
              tb1.Foreground = colors.Block_Foreground_good_t;
            }));
          } else {
            tb1.Text = "OK";
            tb1.Foreground = colors.Block_Foreground_good_t;
          }
        } else {
          if (!this.Dispatcher.CheckAccess()) {
            this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
              tb1.Text = "-";
              tb1.Foreground = colors.Canvas_Foreground;
            }));
          } else {
            tb1.Text = "-";
            tb1.Foreground = colors.Canvas_Foreground;
          }
        }
      }
    }

    /// <summary>
    /// Resets only the status text, leaving isError and the subscriptions unchanged; it has no
    /// dispatcher check, so it must be called on the UI thread.
    /// </summary>
    public void Stop() {
      tb1.Text = "-";
      tb1.Foreground = colors.Canvas_Foreground;
    }

    /// <summary>
    /// Each start must be paired with a stop, because subscribing twice makes every handler run
    /// twice per event.
    /// </summary>
    private void AddHandlers() {
      allowerror = true;
      Info.OnSendedChanged += Device_OnSendedChanged;
      Info.OnLossChanged += Device_OnLossChanged;
      Info.OnPRCChanged += Device_OnPRCChanged;
      Info.On_tester_OK += Device_On_testerOK;
      Info.On_tester_BAD += Device_On_testerBAD;
      Info.On_tester_NULL += Device_On_testerNull;

      Info.On_tester_ModeChanged += Info_On_tester_ModeChanged;
      Info.On_tester_ValueChanged += Info_On_tester_ValueChanged;
    }

    /// <summary>
    /// UI thread only. In discrete mode it shows the image, and in any other mode it shows the
    /// label; when not started it hides both. While the mouse is over a writeable discrete value,
    /// the icon follows Discrete_Value, the value to be written; otherwise it follows
    /// Discrete_CurrentValue, the value read back.
    /// </summary>
    private void info_On_tester_ValueChanged(object sender) {
      bool isDiscrete = Info.Mode == Tester.DeviceInfo.Modes.Discrete;

      if (isStarted) {
        if (isDiscrete) {
          bool? discreteValue = Info.Discrete_CurrentValue;
          imgValue.Visibility = Visibility.Visible;
          lblValue.Visibility = Visibility.Hidden;
          if (isDiscrete && isStarted && Info.Discrete_Writeable == Tester.DeviceInfo.Writeables.Write && imgValue.IsMouseOver)
            if (Info.Discrete_Value)
              imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_en_directed.png", UriKind.Relative));
            else
              imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_dis_directed.png", UriKind.Relative));
          else {
            // A null read-back value gets its own icon, so "unknown" is distinct from on and off.
            if (discreteValue == true) imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_en.png", UriKind.Relative));
            else if (discreteValue == false) imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_dis.png", UriKind.Relative));
            else imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_null_directed.png", UriKind.Relative));
          }
        } else {
          imgValue.Visibility = Visibility.Hidden;
          lblValue.Visibility = Visibility.Visible;
          if (Info.Float_CurrentValue != null) {
            // A multi-line value does not fit the label, so it becomes an info mark with the full
            // text in a tooltip; "12.5" is shown as is, while "a\r\nb" shows "ⓘ". Only "\r\n"
            // counts as a line break here.
            if (Info.Float_CurrentValue.Contains("\r\n")) {
              lblValue.Content = "ⓘ";
              lblValue.ToolTip = Info.Float_CurrentValue;
            } else {
              lblValue.Content = Info.Float_CurrentValue;
              lblValue.ToolTip = null;
            }
          } else {
            lblValue.Content = "-";
            lblValue.ToolTip = null;
          }
        }
      } else {
        imgValue.Visibility = Visibility.Hidden;
        lblValue.Visibility = Visibility.Hidden;
      }
    }

    /// <summary>
    /// The entry point subscribed to the DeviceInfo event; it moves the refresh onto the UI thread.
    /// </summary>
    private void Info_On_tester_ValueChanged(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          info_On_tester_ValueChanged(sender);
        }));
      } else {
        info_On_tester_ValueChanged(sender);
      }
    }

    private void Info_On_tester_ModeChanged(object sender) {
    }

    /// <summary>
    /// Removes the same delegates AddHandlers attached, then clears allowerror and the status so
    /// that no later result changes it.
    /// </summary>
    private void RemoveHandlers() {
      Info.OnSendedChanged -= Device_OnSendedChanged;
      Info.OnLossChanged -= Device_OnLossChanged;
      Info.OnPRCChanged -= Device_OnPRCChanged;
      Info.On_tester_OK -= Device_On_testerOK;
      Info.On_tester_BAD -= Device_On_testerBAD;
      Info.On_tester_NULL -= Device_On_testerNull;
      Info.On_tester_ModeChanged -= Info_On_tester_ModeChanged;
      Info.On_tester_ValueChanged -= Info_On_tester_ValueChanged;

      allowerror = false;
      IsError = null;
    }

    /// <summary>
    /// Sets the status to "Bad" only while allowerror is set, checked at run time.
    /// </summary>
    private void Device_On_testerBAD(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          if (allowerror) {
            IsError = true;
          }
        }));
      } else {
        if (allowerror) IsError = true;
      }
    }

    /// <summary>
    /// Sets the status to "OK" under the same allowerror gate.
    /// </summary>
    private void Device_On_testerOK(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          if (allowerror) {
            IsError = false;
          }
        }));
      } else {
        if (allowerror) IsError = false;
      }
    }

    /// <summary>
    /// Sets the status to "-" under the same allowerror gate.
    /// </summary>
    private void Device_On_testerNull(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          if (allowerror) IsError = null;
        }));
      } else {
        if (allowerror) IsError = null;
      }
    }

    /// <summary>
    /// Shows PRC with one decimal in the current culture; for example, 97.46 is shown as "97.5".
    /// </summary>
    private void Device_OnPRCChanged(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          tb5.Text = Info.PRC.ToString("0.0");
          tb5.Foreground = colors.Block_Foreground;
        }));
      } else {
        tb5.Text = Info.PRC.ToString("0.0");
        tb5.Foreground = colors.Block_Foreground;
      }
    }

    /// <summary>
    /// Any loss above zero turns the counter to the error colour; zero keeps the normal colour.
    /// </summary>
    private void Device_OnLossChanged(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          tb3.Text = Info.Loss.ToString();
          tb3.Foreground = Info.Loss > 0 ? colors.Block_Foreground_error : colors.Block_Foreground;
        }));
      } else {
        tb3.Text = Info.Loss.ToString();
        tb3.Foreground = Info.Loss > 0 ? colors.Block_Foreground_error : colors.Block_Foreground;
      }
    }

    /// <summary>
    /// Shows the Sended counter as plain text.
    /// </summary>
    private void Device_OnSendedChanged(object sender) {
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          tb2.Text = Info.Sended.ToString();
        }));
      } else
        tb2.Text = Info.Sended.ToString();
    }

    /// <summary>
    /// Used as the owner of the modal config dialog.
    /// </summary>
    private Window OwnerWindow = null;
    /// <summary>
    /// Supplies the Device this leaf registers its Info with, so it must not be null.
    /// </summary>
    private TestBranch OwnerBranch = null;
    private TestTree OwnerTree = null;

    /// <summary>
    /// Конструктор TestLeaf
    /// </summary>
    public TestLeaf(Window ownerWindow, TestTree ownerTree, TestBranch ownerBranch) {
      // Must come first: the named controls that loadColors and UpdateHeader use are only created
      // here.
      InitializeComponent();
      loadColors();

      OwnerWindow = ownerWindow;
      OwnerBranch = ownerBranch;
      OwnerTree = ownerTree;
      Device = OwnerBranch.Device;
      Info = new Tester.DeviceInfo();

      // The Info is registered before UpdateHeader reads its Address and Description.
      Device.DeviceInfo_Add(Info);
      UpdateHeader();
    }

    /// <summary>
    /// Shows the address in brackets; an address of 5 becomes "[5]".
    /// </summary>
    public void UpdateHeader() {
      tblHeader.Text = "[" + Info.Address.ToString() + "]";
      tblDescr.Text = Info.Description;
    }

    /// <summary>
    /// Sets the idle colours; the hover handlers later switch between these and the block colours.
    /// </summary>
    private void loadColors() {
      this.Background = colors.Canvas_Background;
      brdDirection.Background = colors.Canvas_Background;
      tblHeader.Foreground = colors.Canvas_Foreground;
      tblDescr.Foreground = colors.Canvas_Foreground;
      tb1.Foreground = colors.Canvas_Foreground;
      tb2.Foreground = colors.Block_Foreground;
      tb3.Foreground = colors.Block_Foreground;
      tb5.Foreground = colors.Block_Foreground;
      lblValue.Foreground = colors.Canvas_Foreground;
    }

    /// <summary>
    /// The config and delete icons appear only while the mouse is over the leaf; when disabled they
    /// are still shown, but faded.
    /// </summary>
    private void UserControl_MouseEnter(object sender, MouseEventArgs e) {
      this.Background = colors.Block_Background;
      brdDirection.Background = colors.Block_Background_moded;
      imgCfg.Visibility = Visibility.Visible;
      imgDel.Visibility = Visibility.Visible;
    }

    private void UserControl_MouseLeave(object sender, MouseEventArgs e) {
      this.Background = colors.Canvas_Background;
      brdDirection.Background = colors.Canvas_Background;
      imgCfg.Visibility = Visibility.Hidden;
      imgDel.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// The modal dialog edits Info in place; the header is refreshed after it closes because the
    /// address or description may have changed.
    /// </summary>
    private void imgCfg_MouseDown(object sender, MouseButtonEventArgs e) {
      var dlg = new DeviceInfoWindow(Info);
      dlg.Owner = OwnerWindow;
      dlg.ShowInTaskbar = false;
      dlg.ShowDialog();

      UpdateHeader();
    }

    private void imgDel_MouseDown(object sender, MouseButtonEventArgs e) {
      if (OnCastDelete != null)
        OnCastDelete.Invoke(this);
    }

    /// <summary>
    /// Each icon pair swaps to its highlighted image on enter and back to the plain one on leave.
    /// </summary>
    private void imgCfg_MouseEnter(object sender, MouseEventArgs e) {
      imgCfg.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_cfg_dir.png", UriKind.Relative));
    }

    private void imgCfg_MouseLeave(object sender, MouseEventArgs e) {
      imgCfg.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_cfg.png", UriKind.Relative));
    }

    private void imgDel_MouseEnter(object sender, MouseEventArgs e) {
      imgDel.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_del_dir.png", UriKind.Relative));
    }

    private void imgDel_MouseLeave(object sender, MouseEventArgs e) {
      imgDel.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_del.png", UriKind.Relative));
    }

    /// <summary>
    /// Shared by the icons: enabled icons are fully opaque, and disabled ones are shown at 0.3.
    /// </summary>
    private void img_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
      (sender as Image).Opacity = (bool)e.NewValue ? (double)1 : 0.3;
    }

    /// <summary>
    /// The highlight applies only when the value is discrete, writeable and started, and it
    /// reflects Discrete_Value, the value a click would flip.
    /// </summary>
    private void imgValue_MouseEnter(object sender, MouseEventArgs e) {
      bool isDiscrete = Info.Mode == Tester.DeviceInfo.Modes.Discrete;
      isDiscrete &= Info.Discrete_Writeable == Tester.DeviceInfo.Writeables.Write;
      isDiscrete &= isStarted;

      bool discreteValue = Info.Discrete_Value;
      if (isDiscrete) {
        if (discreteValue) {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_en_directed.png", UriKind.Relative));
        } else {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_dis_directed.png", UriKind.Relative));
        }
      }
    }

    /// <summary>
    /// Restores the plain icon under the same three conditions as the mouse-enter handler.
    /// </summary>
    private void imgValue_MouseLeave(object sender, MouseEventArgs e) {
      bool isDiscrete = Info.Mode == Tester.DeviceInfo.Modes.Discrete;
      isDiscrete &= Info.Discrete_Writeable == Tester.DeviceInfo.Writeables.Write;
      isDiscrete &= isStarted;
      bool discreteValue = Info.Discrete_Value;

      if (isDiscrete) {
        if (discreteValue) {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_en.png", UriKind.Relative));
        } else {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_dis.png", UriKind.Relative));
        }
      }
    }

    /// <summary>
    /// Flips the value to be written and then shows the highlighted icon for the new value; an old
    /// value of false gives the enabled icon. Outside discrete, writeable and started mode, a click
    /// does nothing.
    /// </summary>
    private void imgValue_MouseDown(object sender, MouseButtonEventArgs e) {
      bool isDiscrete = Info.Mode == Tester.DeviceInfo.Modes.Discrete;
      isDiscrete &= Info.Discrete_Writeable == Tester.DeviceInfo.Writeables.Write;
      isDiscrete &= isStarted;
      bool discreteValue = Info.Discrete_Value;

      if (isDiscrete) {
        Info.Discrete_Value = !discreteValue;
        if (discreteValue == false) {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_en_directed.png", UriKind.Relative));
        } else {
          imgValue.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_dis_directed.png", UriKind.Relative));
        }
      }
    }

    private bool isFixed = false;
    /// <summary>
    /// Setting it also copies the value into Info.IsFixed, so the device side sees the same flag.
    /// </summary>
    public bool IsFixed {
      get {
        return isFixed;
      }
      set {
        isFixed = value;
        Info.IsFixed = isFixed;
      }
    }
  }
}
