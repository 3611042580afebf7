/*
 * Hosts a test tree in which each child panel is a TestBranch for one device's connection, and
 * each branch holds TestLeaf items. The control keeps the branches both in its own list and in
 * pnlBody, adds and removes them through AddBranch and the branch's delete event, and forwards
 * branch messages to its own OnMessage. The play button flips IsStarted, which starts every
 * branch, or stops them all on worker threads and then asks each for its result. Save and open
 * write and rebuild the whole tree as an XML file with a Ports root, one Port element per branch
 * and one Info element per leaf. A dashed connector drawing in imgPen is rebuilt whenever the body
 * panel changes size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace BelriZa.Core.View.Test
{
    public partial class TestTree : UserControl
    {
        /// <summary>
        /// Raised with this control as sender when the back image is clicked, if anyone has
        /// subscribed.
        /// </summary>
        public event SenderDelegate OnBack;
        /// <summary>
        /// Carries status text raised by this control itself and text forwarded from any branch.
        /// </summary>
        public event SenderStringDelegate OnMessage;
        /// <summary>
        /// Holds the threads started by the most recent stop, so the stop path can poll them until
        /// all have finished; it is cleared at the start of each stop.
        /// </summary>
        private List<System.Threading.Thread> stopped_tsk = new List<System.Threading.Thread>();
        /// <summary>
        /// Setting this property does the real work of starting and stopping. The getter only reads
        /// the backing field, so the toolbar and hover code can use it freely.
        /// </summary>
        private bool IsStarted
        {
            get { return isStarted; }
            set
            {
                // The field is set first, so the IsStarted reads further down in this setter
                // already see the new value.
                isStarted = value;

                if (value)
                {
                    // Starting is synchronous: each branch is switched on in turn on the calling
                    // thread.
                    foreach (TestBranch branch in branches)
                        branch.IsStarted = true;
                }
                else
                {
                    // The control is disabled while the branches stop, so no clicks reach it
                    // during the wait below.
                    this.IsEnabled = false;

                    stopped_tsk.Clear();

                    // Stopping runs each branch's own stop on a separate thread, so the branches
                    // stop in parallel rather than one after another.
                    for (int i = 0; i < branches.Count; i++)
                    {
                        System.Threading.Thread tsk = new System.Threading.Thread(delegate(object obj){
                            TestBranch branch = (TestBranch)obj;
                            branch.IsStarted = false;
                        });

                        // Background threads do not keep the process alive if the application
                        // closes during a stop.
                        tsk.IsBackground = true;

                        stopped_tsk.Add(tsk);

                        tsk.Start(branches[i]);
                    }

                    // This loop blocks the caller and checks every 10 ms until no stop thread is
                    // still alive. The setter therefore returns only after every branch has
                    // finished stopping, and only then are results generated.
                    bool r = true;
                    
                    while (r)
                    {
                        System.Threading.Thread.Sleep(10);
                        r = false;
                        for (int i = 0; i < stopped_tsk.Count; i++)
                            if (stopped_tsk[i].IsAlive)
                                r = true;
                    }

                    this.IsEnabled = true;
                }

                // While testing runs, the add, back, save and open images are disabled.
                // img_IsEnabledChanged dims them, and the play image becomes a stop image.
                if (IsStarted)
                {
                    imgPlus.IsEnabled = false;
                    imgBack.IsEnabled = false;
                    imgSave.IsEnabled = false;
                    imgOpen.IsEnabled = false;
                    imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_stop.png", UriKind.Relative));
                    imgPlay.ToolTip = "Остановить тестирование";

                    OnMessage(this, "Тестирование запущено");
                }
                else
                {
                    imgPlus.IsEnabled = true;
                    imgBack.IsEnabled = true;
                    imgSave.IsEnabled = true;
                    imgOpen.IsEnabled = true;
                    imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_play.png", UriKind.Relative));
                    imgPlay.ToolTip = "Запустить тестирование";

                    OnMessage(this, "Тестирование завершено!");
                    
                    // Results are generated only on the stop path and only after the wait above,
                    // so every branch has already been switched off.
                    foreach (TestBranch branch in branches)
                        branch.GenerateResult();
                }
            }
        }
        /// <summary>
        /// Backing field for IsStarted. The control starts in the stopped state.
        /// </summary>
        private bool isStarted = false;
        /// <summary>
        /// The branches in the order they were added. It matches the order of pnlBody.Children
        /// because AddBranch and Branch_OnCastDelete change both together.
        /// </summary>
        private List<TestBranch> branches = new List<TestBranch>();
        /// <summary>
        /// Passed on to every TestBranch and TestLeaf created here.
        /// </summary>
        private Window OwnerWindow = null;
                
        public TestTree(Window ownerWindow)
        {
            InitializeComponent();

            OwnerWindow = ownerWindow;
            // Hooked before the first branch is added, so the connector is drawn once the panel
            // first gets its size.
            pnlBody.SizeChanged += PnlBody_SizeChanged;
            
            loadColors();

            // A new tree shows one branch at once. Branches loaded from a file are created with
            // false instead.
            AddBranch(new TestBranch(OwnerWindow, this, true));
        }

        /// <summary>
        /// Copies brushes from the shared colors object onto the background, header and text
        /// blocks. It runs once, from the constructor.
        /// </summary>
        private void loadColors()
        {
            this.Background = colors.Canvas_Background;
            brdDirection.Background = colors.Canvas_Background;
            tblHeader.Foreground = colors.Block_Foreground;
            tb1.Foreground = colors.Block_Foreground;
            tb2.Foreground = colors.Block_Foreground;
            tb3.Foreground = colors.Block_Foreground;
            tb4.Foreground = colors.Block_Foreground;
        }

        /// <summary>
        /// Every branch must come in through here, or removal through its delete event and message
        /// forwarding will not work for it.
        /// </summary>
        public void AddBranch(TestBranch branch)
        {
            branches.Add(branch);
            pnlBody.Children.Add(branch);
            branch.OnCastDelete += Branch_OnCastDelete;
            branch.OnMessage += Branch_OnMessage;
        }

        private void Branch_OnMessage(object sender, string message)
        {
            if (OnMessage != null)
                OnMessage(sender, message);
        }

        /// <summary>
        /// Undoes everything AddBranch did: it removes the branch from the list and the panel and
        /// unhooks both handlers, so a deleted branch no longer forwards messages.
        /// </summary>
        private void Branch_OnCastDelete(object sender)
        {
            TestBranch w = sender as TestBranch;

            branches.Remove(w);
            pnlBody.Children.Remove(w);
            
            w.OnCastDelete -= Branch_OnCastDelete;
            w.OnMessage -= Branch_OnMessage;
        }

        private void PnlBody_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePen();
        }

        /// <summary>
        /// Draws a vertical dashed line with one short horizontal tick per child. Example with two
        /// children 40 and 60 high: the vertical runs from y 0 to 10 + 40 + 2 = 52, and the ticks
        /// sit at y 10.5 and 10.5 + 42 = 52.5. The vertical line therefore ends level with the last
        /// child's tick.
        /// </summary>
        private void UpdatePen()
        {
            // With no branches the drawing is cleared rather than left stale.
            if (pnlBody.Children.Count == 0)
            {
                imgPen.Data = null;
                return;
            }

            GeometryGroup geometry = new GeometryGroup();

            double length = 10;

            // Only the heights of the children before the last one are added, so the line stops at
            // the last tick instead of running past the bottom of the last child. Each child is
            // expected to be a UserControl, and 2 is added as the gap between children.
            for (int i = 0; i < pnlBody.Children.Count-1; i++)
                length +=  (pnlBody.Children[i]as UserControl).ActualHeight + 2;

            LineGeometry linMain = new LineGeometry();
            linMain.StartPoint = new Point(10, 0);
            linMain.EndPoint = new Point(10, length);

            geometry.Children.Add(linMain);

            double height = 10.5;

            // Each tick runs from x 10 to x 20, starting at the main line.
            for (int i = 0; i < pnlBody.Children.Count; i++)
            {
                LineGeometry linLvL = new LineGeometry();
                linLvL.StartPoint = new Point(10, height);
                linLvL.EndPoint = new Point(20, height);
                geometry.Children.Add(linLvL);

                height += (pnlBody.Children[i] as UserControl).ActualHeight + 2;
            }

            imgPen.Stroke = colors.Canvas_Foreground;
            imgPen.StrokeThickness = 1;
            // Dashes are 3 units on and 2 units off, scaled by the stroke thickness of 1.
            imgPen.StrokeDashArray = new DoubleCollection(new double[] { 3, 2 });
            imgPen.Data = geometry;

            imgPen.UpdateLayout();
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
           
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
           
        }

        private void imgPlus_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AddBranch(new TestBranch(OwnerWindow, this, true));
        }

        private void imgBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnBack != null)
                OnBack(this);
        }

        /// <summary>
        /// Toggles the run state. All the starting, stopping and toolbar work happens in the
        /// IsStarted setter.
        /// </summary>
        private void imgPlay_MouseDown(object sender, MouseButtonEventArgs e)
        {   
            IsStarted = !IsStarted;
        }

        private void imgPlus_MouseEnter(object sender, MouseEventArgs e)
        {
            imgPlus.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_plus_dir.png", UriKind.Relative));
        }

        private void imgPlus_MouseLeave(object sender, MouseEventArgs e)
        {
            imgPlus.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_plus.png", UriKind.Relative));
        }

        /// <summary>
        /// The hover image depends on the current state, so that it matches the play or stop image
        /// the setter left behind.
        /// </summary>
        private void imgPlay_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsStarted)
                imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_stop_dir.png", UriKind.Relative));
            else
                imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_play_dir.png", UriKind.Relative));
        }

        private void imgPlay_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsStarted )
                imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_stop.png", UriKind.Relative));
            else
                imgPlay.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_play.png", UriKind.Relative));
        }

        private void imgBack_MouseEnter(object sender, MouseEventArgs e)
        {
            imgBack.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_home_dir.png", UriKind.Relative));
        }

        private void imgBack_MouseLeave(object sender, MouseEventArgs e)
        {
            imgBack.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_home.png", UriKind.Relative));
        }

        /// <summary>
        /// Shared by the toolbar images: an image drawn at 30% opacity is disabled and one at full
        /// opacity is enabled.
        /// </summary>
        private void img_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Image).Opacity = (bool)e.NewValue ? 1 : 0.3; 
        }
        
        private void imgSave_MouseEnter(object sender, MouseEventArgs e)
        {
            imgSave.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_save_dir.png", UriKind.Relative));
        }

        private void imgOpen_MouseEnter(object sender, MouseEventArgs e)
        {
            imgOpen.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_open_dir.png", UriKind.Relative));
        }

        private void imgSave_MouseLeave(object sender, MouseEventArgs e)
        {
            imgSave.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_save.png", UriKind.Relative));
        }

        private void imgOpen_MouseLeave(object sender, MouseEventArgs e)
        {
            imgOpen.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/tree_open.png", UriKind.Relative));
        }

        /// <summary>
        /// The default file name is PortsTest with an .xml extension. The tree is written only when
        /// the dialog returns true.
        /// </summary>
        private void imgSave_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog Dialog = new Microsoft.Win32.SaveFileDialog();
            Dialog.InitialDirectory = System.Reflection.Assembly.GetExecutingAssembly().Location;
            Dialog.FileName = "PortsTest";
            Dialog.DefaultExt = ".xml";
            Dialog.Filter = "xml-file |*.xml";
            if (Dialog.ShowDialog().GetValueOrDefault())
                SaveAs(new FileInfo(Dialog.FileName));  
        }

        /// <summary>
        /// A failed load here is not reported, because the result of Read is ignored.
        /// </summary>
        private void imgOpen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog Dialog = new Microsoft.Win32.OpenFileDialog();
            Dialog.InitialDirectory = @System.Reflection.Assembly.GetExecutingAssembly().Location;
            Dialog.DefaultExt = ".xml";
            Dialog.Filter = "xml-file |*.xml";
            if (Dialog.ShowDialog().GetValueOrDefault())
                Read(new FileInfo(Dialog.FileName));   
        }

        /// <summary>
        /// Rebuilds the whole tree from an XML file. It returns false on any exception, such as a
        /// missing file, malformed XML, an unknown enum name, or a number that does not fit its
        /// type (an Address above 255 overflows a byte, for example).
        /// </summary>
        public bool Read(FileInfo file)
        {
            try
            {
                while (branches.Count > 0) branches[0].imgDel_MouseDown(this,null);

                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.Load(file.FullName);

                System.Xml.XmlNode startNode = doc.DocumentElement;
                // If the root is not named Ports, nothing is loaded and the method still returns
                // true, leaving the tree empty.
                if (startNode.Name.Equals("Ports"))
                {
                	foreach (System.Xml.XmlNode portNode in startNode.ChildNodes)
                    {
                        TestBranch branch = new TestBranch(OwnerWindow, this, false);

                        var device = branch.Device;

                        // The branch is added to the tree before its device settings are applied,
                        // and its header is refreshed once they are all set.
                        AddBranch(branch);

                        foreach (System.Xml.XmlAttribute portAtribute in portNode.Attributes)
                        {
                            // Attributes are matched by name, so their order in the file does not
                            // matter. Unknown names are ignored, and any setting that is missing
                            // keeps the default set up by the new branch.
                            switch (portAtribute.Name)
                            {
                                case "Settings_Interface": device.Settings_Interface = (Settings.Interfaces)Enum.Parse(typeof(Settings.Interfaces), portAtribute.Value); break;
                                case "Settings_BaudRate": device.driverRTU.Settings_BaudRate = Convert.ToInt32(portAtribute.Value); break;
                                case "Settings_StopBits": device.driverRTU.Settings_StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), portAtribute.Value); break;
                                case "Settings_Parity": device.driverRTU.Settings_Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), portAtribute.Value); break;
                                case "Settings_PortName": device.driverRTU.Settings_PortName = portAtribute.Value; break;
                                case "Settings_Interval": device.Settings_Interval = Convert.ToInt32(portAtribute.Value); break;
                                // A single stored timeout is applied to both the RTU and TCP
                                // drivers.
                                case "Settings_TimeOut":
                                    device.driverRTU.Settings_TimeOut = Convert.ToInt32(portAtribute.Value);
                                    device.driverTCP.Settings_TimeOut = Convert.ToInt32(portAtribute.Value);
                                    break;
                                case "Settings_TCP_IP": device.driverTCP.Settings_TCP_IP = portAtribute.Value; break;
                                case "Settings_TCP_Port": device.driverTCP.Settings_TCP_Port = Convert.ToInt32(portAtribute.Value); break;
                            }
                        }

                        branch.UpdateHeader();

                        // Each child element of a Port becomes one leaf, whatever its element
                        // name, with its fields read from its attributes in the same way as the
                        // branch.
                        foreach (System.Xml.XmlNode infoNode in portNode.ChildNodes)
                        {
                            TestLeaf leaf = new TestLeaf(OwnerWindow, this, branch);

                            var info = leaf.Info;

                            branch.AddLeaf(leaf);

                            foreach (System.Xml.XmlAttribute infoAtribute in infoNode.Attributes)
                            {
                                switch (infoAtribute.Name)
                                {
                                    case "Address":info.Address = Convert.ToByte(infoAtribute.Value); break;
                                    case "Mode":info.Mode = (Model.Devices.Tester.DeviceInfo.Modes)Enum.Parse(typeof(Model.Devices.Tester.DeviceInfo.Modes), infoAtribute.Value);break;

                                    case "Order":info.Order =  (Model.Devices.Tester.DeviceInfo.Orders)Enum.Parse( typeof(Model.Devices.Tester.DeviceInfo.Orders), infoAtribute.Value);break;
                                    case "IsWriteable":info.IsWriteable = Convert.ToBoolean(infoAtribute.Value);break;
                                    case "None_Offset":info.None_Offset = Convert.ToUInt16(infoAtribute.Value);break;
                                    case "None_Count":info.None_Count = Convert.ToUInt16(infoAtribute.Value);break;

                                    case "Discrete_Writeable":info.Discrete_Writeable =(Model.Devices.Tester.DeviceInfo.Writeables)Enum.Parse(typeof(Model.Devices.Tester.DeviceInfo.Writeables), infoAtribute.Value);break;
                                    case "Discrete_Offset":info.Discrete_Offset = Convert.ToUInt16(infoAtribute.Value);break;
                                    case "Discrete_Value":info.Discrete_Value = Convert.ToBoolean(infoAtribute.Value);break;

                                    case "Description":info.Description = Convert.ToString(infoAtribute.Value);break;

                                }
                            }

                            leaf.UpdateHeader();
                        }
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes every branch and its leaves to XML in the order held by branches, and returns
        /// true on success. The attribute names match the cases that Read accepts.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            try
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                System.Xml.XmlElement startNode = doc.CreateElement("Ports");

                for (int i = 0; i < branches.Count; i++)
                {
                    var device = branches[i].Device;

                    System.Xml.XmlElement portNode = doc.CreateElement("Port");
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_Interface", device.Settings_Interface.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_TCP_IP", device.driverTCP.Settings_TCP_IP.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_TCP_Port", device.driverTCP.Settings_TCP_Port.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_BaudRate", device.driverRTU.Settings_BaudRate.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_Parity", device.driverRTU.Settings_Parity.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_PortName", device.driverRTU.Settings_PortName.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_StopBits", device.driverRTU.Settings_StopBits.ToString());
                    // Only the RTU driver's timeout is written. Read copies this one value into
                    // both drivers.
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_TimeOut", device.driverRTU.Settings_TimeOut.ToString());
                    Settings.CreateAttributeForElement(ref portNode, doc, "Settings_Interval", device.Settings_Interval.ToString());

                    for (int j = 0; j < branches[i].Count; j++)
                    {
                        var info = branches[i].GetLeaf(j).Info;

                        System.Xml.XmlElement infoNode = doc.CreateElement("Info");
                        Settings.CreateAttributeForElement(ref infoNode, doc, "Address", info.Address.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "Mode", info.Mode.ToString());

                        Settings.CreateAttributeForElement(ref infoNode, doc, "Order",info.Order.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "IsWriteable",info.IsWriteable.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "None_Offset",info.None_Offset.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "None_Count",info.None_Count.ToString());

                        Settings.CreateAttributeForElement(ref infoNode, doc, "Discrete_Writeable",info.Discrete_Writeable.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "Discrete_Offset",info.Discrete_Offset.ToString());
                        Settings.CreateAttributeForElement(ref infoNode, doc, "Discrete_Value",info.Discrete_Value.ToString());

                        // Description is written as it is, without ToString, unlike the other
                        // fields.
                        Settings.CreateAttributeForElement(ref infoNode, doc, "Description",info.Description);

                        portNode.AppendChild(infoNode);
                    }

                    startNode.AppendChild(portNode);         
                }

                doc.AppendChild(startNode);
                doc.Save(file.FullName);
                
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("Не удалось сохранить файл портов", "EprConfigurator", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            
        }
       
        /// <summary>
        /// Shared fixed flag that a right-click copies onto all branches.
        /// </summary>
        private bool isFixed = false;
        private void img1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a right-click when Settings.IsFactory is true has any effect. Each such click
            // flips the flag, shows it by dimming img1 to 0.8 opacity, and copies it to the
            // branches present at that moment.
            if (e.ChangedButton == MouseButton.Right && Settings.IsFactory)
            {
                isFixed = !isFixed;

                img1.Opacity = isFixed ? 0.8 : 1;

                foreach (TestBranch branch in branches)
                    branch.IsFixed = isFixed;
            }
        }
    }
}
