/*
 * A WPF control for one port node in a test tree. It owns a Tester device and a list of TestLeaf
 * children stacked in pnlBody, and draws dashed connector lines to those children. Setting
 * IsStarted to true attaches device and TCP driver handlers, starts the device and disables the
 * edit icons. Setting it to false detaches the handlers, stops the device and shows "Closed".
 * Device and driver callbacks may arrive off the UI thread, so UI updates go through the
 * Dispatcher. Leaf messages are relayed through this control's OnMessage, and OnCastDelete is
 * raised when the whole branch is deleted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.View;
using BelriZa.Core.Model.Devices.Base;
using System.Windows.Media;
using System.Threading;

namespace BelriZa.Core.View.Test
{
    /// <summary>
    /// Логика взаимодействия для TestBranch.xaml
    /// </summary>
    public partial class TestBranch
    {
        /// <summary>
        /// Children in insertion order, kept in step with pnlBody.Children by AddLeaf and
        /// Leaf_OnCastDelete, so index i in both refers to the same leaf.
        /// </summary>
        List<TestLeaf> leafs = new List<TestLeaf>();
        /// <summary>
        /// The constructor sets this device's driver to reconnect on abort, and AddHandlers
        /// subscribes to this instance's events, so the field is expected to stay the same object
        /// while started.
        /// </summary>
        public Tester Device = new Tester(0);
        private Window OwnerWindow = null;
        private TestTree OwnerTree = null;
        /// <summary>
        /// Raised by imgDel_MouseDown only after every leaf has been removed, so the owner can
        /// discard this branch.
        /// </summary>
        public event SenderDelegate OnCastDelete;
        /// <summary>
        /// Carries this branch's own texts (errors, sent and received packs, results) and texts
        /// relayed from leaves; for relayed texts the sender is the leaf, not this branch.
        /// </summary>
        public event SenderStringDelegate OnMessage;

        public int Count
        {
            get
            {
                return leafs.Count;
            }
        }

        private bool isStarted = false;
        public bool IsStarted
        {
            get
            {
                return isStarted;
            }
            set
            {
                // The field is stored before the leaves are updated, so each leaf and the later
                // IsStarted checks see the new value.
                isStarted = value;
                foreach (TestLeaf leaf in leafs)
                    leaf.IsStarted = this.IsStarted;
                if (IsStarted)
                {
                    IsError = false;
                    // Handlers are attached before Device.Start is called, so events raised during
                    // the start already find them subscribed.
                    AddHandlers();
                    Device.Start(true, true);
                    Device.SetCountReplaces(1);
                    // While running, the add, config and delete icons are disabled, and
                    // img_IsEnabledChanged dims each one to 0.3 opacity.
                    this.imgPlus.IsEnabled = false;
                    this.imgCfg.IsEnabled = false;
                    this.imgDel.IsEnabled = false;
                    Device.ResetDeviceInfo();
                }
                else
                {
                    // Handlers come off before Device.Stop, so an onStop raised by that stop does
                    // not reach Device_onStop; the "Closed" text is set here instead, in the
                    // neutral colour.
                    RemoveHandlers();
                    Device.Stop(true);
                    // If the caller is not on the UI thread, the control updates are queued with
                    // BeginInvoke; otherwise they run at once. Every handler below follows the
                    // same pattern.
                    if (!Dispatcher.CheckAccess())
                    {
                        Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            this.imgPlus.IsEnabled = true;
                            this.imgCfg.IsEnabled = true;
                            this.imgDel.IsEnabled = true;
                            this.tb1.Foreground = colors.Canvas_Foreground;
                            this.tb1.Text = "Closed";
                        }));
                    }
                    else
                    {
                        this.imgPlus.IsEnabled = true;
                        this.imgCfg.IsEnabled = true;
                        this.imgDel.IsEnabled = true;
                        this.tb1.Foreground = colors.Canvas_Foreground;
                        this.tb1.Text = "Closed";
                    }
                }
            }
        }

        /// <summary>
        /// Called when a driver reconnect attempt fails: shows "Connecting" in the error colour and
        /// marks every leaf as errored. A later good reconnect changes only the text and colour,
        /// not the leaves' flags.
        /// </summary>
        private void DriverTCP_OnFailReconnect(object sender)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    tb1.Foreground = colors.Block_Foreground_error;
                    tb1.Text = "Connecting";
                    foreach (TestLeaf i in leafs)
                    {
                        i.IsError = true;
                    }
                }));
            }
            else
            {
                tb1.Foreground = colors.Block_Foreground_error;
                tb1.Text = "Connecting";
                foreach (TestLeaf i in leafs)
                    i.IsError = true;
            }
        }

        private void DriverTCP_OnGoodReconnect(object sender)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    tb1.Foreground = colors.Block_Foreground_good;
                    tb1.Text = "Opened";
                }));
            }
            else
            {
                tb1.Foreground = colors.Block_Foreground_good;
                tb1.Text = "Opened";
            }
        }

        /// <summary>
        /// Sends a header line with the port name, then one line per leaf, then an empty line as a
        /// separator; with no leaves only the header and the empty line go out.
        /// </summary>
        public void GenerateResult()
        {
            string pString = "Порт { " + this.Device.GetPortName() + " }:";
            if (OnMessage != null)
                OnMessage(this, pString);
            foreach (TestLeaf child in leafs)
            {
                // For a leaf at address 5 with 200 sent, 3 lost and PRC 1.5 this gives "[5]: 200,
                // потеряно: 3, потери: 1.50%;", with the decimal separator taken from the current
                // culture.
                pString = "[" + child.Info.Address.ToString() + "]: " + child.Info.Sended.ToString() + ", потеряно: " + child.Info.Loss.ToString() + ", потери: "+ child.Info.PRC.ToString("0.00")+"%;";
                if (OnMessage != null)
                    OnMessage(this, pString);
            }
            if (OnMessage != null)
                OnMessage(this, "");
        }
        /// <summary>
        /// Setting true turns the header red and marks every leaf errored; setting false only
        /// restores the header colour and leaves the leaves' flags unchanged.
        /// </summary>
        public bool IsError
        {
            get
            {
                return isError;
            }
            set
            {
                isError = value;
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        // In the queued lambda, isError is read when the dispatcher runs it, not
                        // at the moment the setter was called.
                        this.tblHeader.Foreground = isError ? colors.Block_Foreground_error : colors.Block_Foreground;
                        if (IsError)
                        {
                            foreach (TestLeaf i in leafs)
                            {
                                i.IsError = true;
                            }
                        }
                    }));
                }
                else
                {
                    this.tblHeader.Foreground = isError ? colors.Block_Foreground_error : colors.Block_Foreground;
                    if (IsError)
                    {
                        foreach (TestLeaf i in leafs)
                            i.IsError = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// With createleaf set to true the branch starts with one new leaf; with false it starts
        /// with an empty body and leaves are added through AddLeaf.
        /// </summary>
        public TestBranch(Window ownerWindow, TestTree ownerTree, bool createleaf)
        {
            InitializeComponent();
            OwnerWindow = ownerWindow;
            OwnerTree = ownerTree;
            this.Device.driverTCP.IsReconnectingOnAbort = true;
            // Connector lines depend on the children's actual heights, so they are redrawn when
            // the body panel changes size rather than inside AddLeaf.
            this.pnlBody.SizeChanged += new SizeChangedEventHandler(PnlBody_SizeChanged);
            this.loadColors();
            this.UpdateHeader();
            if (createleaf)
                this.AddLeaf(new TestLeaf(OwnerWindow, OwnerTree, this));
        }

        private void loadColors()
        {
            this.Background = colors.Canvas_Background;
            this.brdDirection.Background = colors.Canvas_Background;
            this.tblHeader.Foreground = colors.Block_Foreground;
            this.tb1.Foreground = colors.Canvas_Foreground;
            this.tb2.Foreground = colors.Block_Foreground;
            this.tb3.Foreground = colors.Block_Foreground;
            this.tb4.Foreground = colors.Block_Foreground;            
        }

        /// <summary>
        /// isError backs IsError. allowerror is true only between AddHandlers and RemoveHandlers,
        /// and the device error handlers report only while it is set.
        /// </summary>
        private bool isError = false;
        private bool allowerror = false;

        /// <summary>
        /// No bounds check: an index outside 0..Count-1 throws ArgumentOutOfRangeException from the
        /// list.
        /// </summary>
        public TestLeaf GetLeaf(int index)
        {
            return leafs[index];
        }

        /// <summary>
        /// The leaf goes into both the list and the panel, and this branch subscribes to its
        /// events; Leaf_OnCastDelete reverses all four steps.
        /// </summary>
        public void AddLeaf(TestLeaf leaf)
        {
            leafs.Add(leaf);
            this.pnlBody.Children.Add(leaf);
            leaf.OnCastDelete += new SenderDelegate(Leaf_OnCastDelete);
            leaf.OnMessage += new SenderStringDelegate(Leaf_OnMessage);
        }

        private void PnlBody_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdatePen();
        }
        /// <summary>
        /// Draws one dashed vertical line at x=10 and one tick from x=10 to x=20 for each child; an
        /// empty body clears the drawing.
        /// </summary>
        private void UpdatePen()
        {
            if (this.pnlBody.Children.Count == 0)
            {
                this.imgPen.Data = null;
                return;
            }
            System.Windows.Media.GeometryGroup pGroup = new System.Windows.Media.GeometryGroup();
            // The vertical line runs from 0 to 10 plus each child's height and a 2 px gap, leaving
            // out the last child, so it ends at the last tick. With three children 30 px high:
            // pHeight = 10 + 32 + 32 = 74, and the ticks sit at 10.5, 42.5 and 74.5.
            double pHeight = 10;
            for (int i = 0; i < pnlBody.Children.Count - 1; i++)
                pHeight += (pnlBody.Children[i] as System.Windows.Controls.UserControl).ActualHeight + 2;

            System.Windows.Media.LineGeometry p1 = new System.Windows.Media.LineGeometry();
            p1.StartPoint = new Point(10, 0);
            p1.EndPoint = new Point(10, pHeight);
            pGroup.Children.Add(p1);

            double pPosition = 10.5;
            for (int i = 0; i < pnlBody.Children.Count; i++)
            {
                System.Windows.Media.LineGeometry px = new System.Windows.Media.LineGeometry();
                px.StartPoint = new Point(10, pPosition);
                px.EndPoint = new Point(20, pPosition);
                pGroup.Children.Add(px);
                pPosition += (pnlBody.Children[i] as System.Windows.Controls.UserControl).ActualHeight + 2;
            }
            this.imgPen.Stroke = colors.Canvas_Foreground;
            this.imgPen.StrokeThickness = 1;
            this.imgPen.StrokeDashArray = new DoubleCollection(new double[] { 3, 2 });
            this.imgPen.Data = pGroup;
            this.imgPen.UpdateLayout();
        }

        /// <summary>
        /// Hovering highlights the branch and shows the action icons. Hidden keeps their layout
        /// space, so nothing shifts when they appear or disappear.
        /// </summary>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = colors.Block_Background;
            this.brdDirection.Background = colors.Block_Background;
            this.imgPlus.Visibility = Visibility.Visible;
            this.imgCfg.Visibility = Visibility.Visible;
            this.imgDel.Visibility = Visibility.Visible;
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = colors.Canvas_Background;
            this.brdDirection.Background = colors.Canvas_Background;
            this.imgPlus.Visibility = Visibility.Hidden;
            this.imgCfg.Visibility = Visibility.Hidden;
            this.imgDel.Visibility = Visibility.Hidden;
        }
        
        private void imgPlus_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.AddLeaf(new TestLeaf(OwnerWindow, OwnerTree, this));
        }

        public void UpdateHeader()
        {
            this.tblHeader.Text = this.Device.GetPortName();
        }

        /// <summary>
        /// Opens the device settings modally for this Tester, then refreshes the header once the
        /// dialog closes.
        /// </summary>
        private void imgCfg_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DeviceWindow pWindow = new DeviceWindow(Device);
            pWindow.Owner = OwnerWindow;
            pWindow.ShowInTaskbar = false;
            pWindow.ShowDialog();
            this.UpdateHeader();
        }

        /// <summary>
        /// The leaf's info is removed from the device before the leaf leaves the list and panel,
        /// and then its handlers are detached. The sender must be a TestLeaf.
        /// </summary>
        private void Leaf_OnCastDelete(object sender)
        {
            TestLeaf pLeaf = sender as TestLeaf;
            this.Device.DeviceInfo_Remove(pLeaf.Info);
            leafs.Remove(pLeaf);
            pnlBody.Children.Remove(pLeaf);
            pLeaf.OnCastDelete -= Leaf_OnCastDelete;
            pLeaf.OnMessage -= Leaf_OnMessage;
        }
        private void Leaf_OnMessage(object sender, string message)
        {
            if (OnMessage != null)
                OnMessage(sender, message);
        }

        /// <summary>
        /// Always deletes leafs[0], because each Leaf_OnCastDelete call shrinks the list; the loop
        /// ends when the list is empty, and then OnCastDelete is raised. The branch does not remove
        /// itself from its parent.
        /// </summary>
        public void imgDel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            while (leafs.Count > 0)
                Leaf_OnCastDelete(leafs[0]);
            if (OnCastDelete != null)
                OnCastDelete(this);
        }

        /// <summary>
        /// Each icon switches to its "_dir" image on hover and back to the plain image on leave.
        /// The images load from relative pack URIs.
        /// </summary>
        private void imgPlus_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgPlus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_plus_dir.png", UriKind.Relative));
        }

        private void imgPlus_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgPlus.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_plus.png", UriKind.Relative));
        }

        private void imgCfg_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgCfg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_cfg_dir.png", UriKind.Relative));
        }

        private void imgCfg_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgCfg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_cfg.png", UriKind.Relative));
        }

        private void imgDel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgDel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_del_dir.png", UriKind.Relative));
        }

        private void imgDel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            imgDel.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/SolviRex;component/Icons/tree_del.png", UriKind.Relative));
        }

        /// <summary>
        /// Shared IsEnabledChanged handler for the icons: full opacity when enabled, 0.3 when
        /// disabled.
        /// </summary>
        private void img_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as System.Windows.Controls.Image).Opacity = ((bool)e.NewValue) ? 1 : 0.3;
        }

        /// <summary>
        /// Enables error reporting, then subscribes to the device start, stop, failure and
        /// need-stop events, and to the driver's reconnect and traffic events.
        /// </summary>
        private void AddHandlers()
        {
            allowerror = true;
            Device.onStart += new SenderDelegate(Device_onStart);
            Device.onStop += new SenderDelegate(Device_onStop);
            Device.onUnStarted += new ObjectExceptionDelegate(Device_onUnStarted);
            Device.onNeedStop += new SenderDelegate(Device_onNeedStop);
            Device.driverTCP.OnGoodReconnect += new SenderDelegate(DriverTCP_OnGoodReconnect);
            Device.driverTCP.OnFailReconnect += new SenderDelegate(DriverTCP_OnFailReconnect);
            Device.driverTCP.onPackSended += new SenderDelegate(DriverTCP_onPackSended);
            Device.driverTCP.onAnswer += new PackAnswerDelegate(DriverTCP_onAnswer);
        }
        /// <summary>
        /// Logs each received pack prefixed with "&lt;&lt;" and always returns true. Sent packs are
        /// logged with "&gt;&gt;" by DriverTCP_onPackSended, using the sender's ToString.
        /// </summary>
        private bool DriverTCP_onAnswer(Pack sPack, Pack rPack)
        {
            if (OnMessage != null)
                OnMessage(this, "<<" + rPack.ToString());
            return true;
        }
        private void DriverTCP_onPackSended(object sender)
        {
            if (OnMessage != null)
                OnMessage(this, ">>" + sender.ToString());
        }
        /// <summary>
        /// Mirrors AddHandlers. Removing with a new delegate instance works because delegates with
        /// the same target and method compare equal.
        /// </summary>
        private void RemoveHandlers()
        {
            allowerror = false;
            Device.onStart -= new SenderDelegate(Device_onStart);
            Device.onStop -= new SenderDelegate(Device_onStop);
            Device.onUnStarted -= new ObjectExceptionDelegate(Device_onUnStarted);
            Device.onNeedStop -= new SenderDelegate(Device_onNeedStop);
            Device.driverTCP.OnGoodReconnect -= new SenderDelegate(DriverTCP_OnGoodReconnect);
            Device.driverTCP.OnFailReconnect -= new SenderDelegate(DriverTCP_OnFailReconnect);
            Device.driverTCP.onPackSended -= new SenderDelegate(DriverTCP_onPackSended);
            Device.driverTCP.onAnswer -= new PackAnswerDelegate(DriverTCP_onAnswer);
        }
        /// <summary>
        /// Reports the error only while allowerror is set, but stops the device in every case.
        /// </summary>
        private void Device_onNeedStop(object sender)
        {
            if (allowerror)
            {
                IsError = true;
                string perror = "{" + this.Device.GetPortName() + "} - Ошибка!\r\n" + sender.ToString() + "\r\n";
                if (OnMessage != null)
                    OnMessage(this, perror);
            }
            Device.Stop(true);
        }
        /// <summary>
        /// Reports the exception message while allowerror is set, then reuses Device_onStop to show
        /// "Closed" and stop the leaves.
        /// </summary>
        private void Device_onUnStarted(object sender, Exception e)
        {
            if (allowerror)
            {
                IsError = true;
                string perror = "{" + this.Device.GetPortName() + "} - Ошибка!\r\n" + e.Message + "\r\n";
                if (OnMessage != null)
                    OnMessage(this, perror);
            }
            Device_onStop(sender);
        }

        /// <summary>
        /// Unlike the IsStarted=false path, this shows "Closed" in the error colour and also calls
        /// Stop on every leaf.
        /// </summary>
        private void Device_onStop(object sender)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    tb1.Foreground = colors.Block_Foreground_error;
                    tb1.Text = "Closed";
                    foreach (TestLeaf i in leafs)
                    {
                        i.Stop();
                    }
                }));
            }
            else
            {
                tb1.Foreground = colors.Block_Foreground_error;
                tb1.Text = "Closed";
                foreach (TestLeaf i in leafs)
                    i.Stop();
            }
        }

        /// <summary>
        /// Shows "Opened" in the good colour, the same display as a successful reconnect.
        /// </summary>
        private void Device_onStart(object sender)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    tb1.Foreground = colors.Block_Foreground_good;
                    tb1.Text = "Opened";
                }));
            }
            else
            {
                tb1.Foreground = colors.Block_Foreground_good;
                tb1.Text = "Opened";
            }
        }

        private bool isFixed = false;
        /// <summary>
        /// Setting this dims img1 to 0.8 opacity when fixed and copies the value to each current
        /// leaf; leaves added later are not updated by this setter.
        /// </summary>
        public bool IsFixed
        {
            get
            {
                return isFixed;
            }
            set
            {
                isFixed = value;
                this.img1.Opacity = isFixed ? 0.8 : 1;
                foreach (TestLeaf leaf in leafs)
                    leaf.IsFixed = isFixed;
            }
        }
    }
}
