/*
 * Hosts the main window of a tool that connects to one device at a time and edits its register
 * pages. The chooser panel selects a device model, a bus scan, the settings dialog, the test view
 * or the constructor view. CreateDevice builds the IDevice, adds a button per visible page that
 * wraps the page in a VPage, places the device's header and footer, and subscribes to device and
 * page events. DisposeDevice removes all of that again, so it must run before another device is
 * created in the shared device field. Device and page events may arrive on any thread, so handlers
 * route control updates through the Dispatcher, and many handlers take device.locker before
 * touching the device.
 */
using Microsoft.Win32;
using BelriZa.Core;
using BelriZa.Core.Model.Devices;
using static BelriZa.Core.Model.Devices.Base.Driver;
using BelriZa.Core.Model.Devices.S300;
using static BelriZa.Core.Model.Devices.Searcher;
using BelriZa.Core.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelriZa
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The single active device shared by every handler; it is null between DisposeDevice and
        /// the next CreateDevice, and handlers that lock device.locker expect it to be set.
        /// </summary>
        IDevice device = null;

        /// <summary>
        /// Called once from the constructor; page buttons get their brushes separately in
        /// CreateDevice, and the selected one is repainted in pgButton_Click.
        /// </summary>
        void LoadColors() //Загрузка цветов для объектов
        {
            toolBar.Background = (Brush)colors.Windows_Border;
            brdStatus.Background = (Brush)colors.Windows_Border;
            brdStatus.BorderBrush = (Brush)colors.Block_Border;
            grdChooser.Background = (Brush)colors.Windows_Background;
            grdTest.Background = (Brush)colors.Windows_Background;
            this.Background = (Brush)colors.Windows_Background;
            brdPage.Background = (Brush)colors.Canvas_Background;
            lblPort.BorderBrush = (Brush)colors.Block_Border;
            lblPort.Foreground = (Brush)colors.Windows_Foreground;
            lblState.Foreground = (Brush)colors.Block_Foreground;
            pbProgress.Foreground = (Brush)colors.Windows_Foreground;
            pbProgress.Background = (Brush)colors.Block_Border;
            pbProgress.BorderBrush = (Brush)colors.Windows_Border;
            btnSearch.Background = (Brush)colors.Windows_Background;
            btnSearch.BorderBrush = (Brush)colors.Windows_Border;
            brdLocker1.Background = (Brush)colors.Windows_Background;
            brdLocker2.BorderBrush = (Brush)colors.Windows_Foreground;
            tbl1.Foreground = (Brush)colors.Windows_Foreground;
        }

        /// <summary>
        /// The page button whose VPage is currently shown in brdPage; it is kept disabled so it
        /// cannot be clicked again until another page is chosen.
        /// </summary>
        Button selectedButton = null;
        /// <summary>
        /// Buttons created by CreateDevice, one per page that is not collapsed, in the order of
        /// device.Pages; DisposeDevice empties it and page_CalcVisible searches it.
        /// </summary>
        List<Button> pageButtons = new List<Button>();

        /// <summary>
        /// True only while a calibration dialog is open; while it is true Device_onPackRecived
        /// shows each received packet message in lblState.
        /// </summary>
        bool IsCalibrating = false;

        /// <summary>
        /// Wires the chooser, test and constructor panels to this window; no device exists yet, so
        /// the main grid stays empty until a chooser event calls CreateDevice.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The title adds a factory mark when Settings.IsFactory is set, and the executing
            // assembly's version number.
            this.Title = "SolviRex " + ((Settings.IsFactory) ? "[factory] " : "") + "ver. " + ((new AssemblyName(Assembly.GetExecutingAssembly().FullName)).Version?.ToString());
            Settings.Read();

            // The status bar shows the serial port name for the RS_485 interface and the TCP
            // address otherwise; the same expression is repeated wherever settings may have
            // changed.
            lblPort.Content = (Settings.Interface == Settings.Interfaces.RS_485) ? Settings.PortName : Settings.TCP_IP;
            // These three menu buttons change opacity with their enabled state, through
            // Btn_IsEnabledChanged.
            mbtn_Write.IsEnabledChanged += Btn_IsEnabledChanged;
            mbtn_Read.IsEnabledChanged += Btn_IsEnabledChanged;
            mbtn_Circler.IsEnabledChanged += Btn_IsEnabledChanged;
            MakeMessage("Программа запущена");
            LoadColors();
            pnlChooser.OnChoosedCNSTR += PnlChooser_OnChoosedCNSTR;
            pnlChooser.OnChoosedTEST += PnlChooser_OnChoosedTEST;
            pnlChooser.OnChoosedCFG += PnlChooser_OnChoosedCFG;
            pnlChooser.OnChoosedSCAN += PnlChooser_OnChoosedSCAN;
            pnlChooser.OnChoosedDEVICE += PnlChooser_OnChoosedDEVICE;
            pnlChooser.OnChoosedS300 += PnlChooser_OnChoosedS300;
            pnlTest.Initialize(this);
            // The test and constructor panels share one back handler that returns to the chooser.
            pnlTest.OnBack += PnlTest_OnBack;
            pnlConstructor.OnBack += PnlTest_OnBack;
            pnlConstructor.WindowOwner = this;
        }

        //Действия с формами

        void PnlTest_OnBack(object sender)
        {
            // Shows only the chooser and hides the device grid, test and constructor views; no
            // device is disposed here.
            this.grdChooser.Visibility = Visibility.Visible;
            this.grdGrid.Visibility = Visibility.Hidden;
            this.grdTest.Visibility = Visibility.Hidden;
            this.grdConstructor.Visibility = Visibility.Hidden;
            // Resets the chooser to its starting choice so the user picks again from the top.
            pnlChooser.Chose(Core.View.ChooserElement.ChooserActions.BACK_START);
        }

        /// <summary>
        /// The chooser passes the chosen module type as the sender; it is cast to a nullable
        /// ModulTypes and handed to the S300 constructor with the stored address.
        /// </summary>
        private void PnlChooser_OnChoosedS300(object sender)
        {
            CreateDevice(new S300((Core.Model.Devices.Searcher.ModulTypes?)sender, Settings.Addres));
        }

        /// <summary>
        /// The sender carries a ChooserActions value; each listed action builds its device class at
        /// Settings.Addres.
        /// </summary>
        private void PnlChooser_OnChoosedDEVICE(object sender)
        {
            Core.View.ChooserElement.ChooserActions action = (Core.View.ChooserElement.ChooserActions)sender;
            switch (action)
            {
                case Core.View.ChooserElement.ChooserActions.CS1:
                    CreateDevice(new Core.Model.Devices.CS1(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.CS2:
                    CreateDevice(new Core.Model.Devices.CS2(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100DI:
                    CreateDevice(new Core.Model.Devices.S100.S100DI(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100DO:
                    CreateDevice(new Core.Model.Devices.S100.S100DO(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100RO:
                    CreateDevice(new Core.Model.Devices.S100.S100RO(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100AI:
                    CreateDevice(new Core.Model.Devices.S100.S100AI(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100RTD:
                    CreateDevice(new Core.Model.Devices.S100.S100RTD(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100TC:
                    CreateDevice(new Core.Model.Devices.S100.S100TC(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100AO:
                    CreateDevice(new Core.Model.Devices.S100.S100AO(Settings.Addres));
                    break;

                case Core.View.ChooserElement.ChooserActions.S100UI:
                    CreateDevice(new Core.Model.Devices.S100.S100UI(Settings.Addres));
                    break;
                case Core.View.ChooserElement.ChooserActions.S100UAI:
                    CreateDevice(new Core.Model.Devices.S100.S100UAI(Settings.Addres));
                    break;

                // Any action not listed here builds no device and resets the chooser instead.
                default:
                    pnlChooser.Chose(Core.View.ChooserElement.ChooserActions.BACK_START);
                    break;
            }
        }

        /// <summary>
        /// Runs the serial search dialog; if it returns true with a module type, the found address
        /// is stored in Settings and a device of that type is created, started and, when connected,
        /// set to poll with its first two pages read.
        /// </summary>
        private void ScanRTU()
        {
            SearchWindow wnd = new SearchWindow();
            wnd.ShowInTaskbar = false;
            wnd.Owner = this;
            if ((bool)wnd.ShowDialog())
            {
                // The address is only used when a type was found; storing it in Settings.Addres
                // makes later rebuilds and the saved settings use the same address.
                byte? adr = wnd.Result.Address;
                ModulTypes? type = (ModulTypes?)(wnd.Result.Type);
                if (type != null)
                {
                    Settings.Addres = adr.Value;
                    // Known CS and S100 types map to their own classes; every other ModulTypes
                    // value is handled by S300, which receives the type itself.
                    switch (type)
                    {
                        case ModulTypes.CS1:
                            CreateDevice(new CS1(Settings.Addres));
                            break;

                        case ModulTypes.CS2:
                            CreateDevice(new CS2(Settings.Addres));
                            break;

                        case ModulTypes.S100DI:
                            CreateDevice(new Core.Model.Devices.S100.S100DI(Settings.Addres));
                            break;

                        case ModulTypes.S100DO:
                            CreateDevice(new Core.Model.Devices.S100.S100DO(Settings.Addres));
                            break;

                        case ModulTypes.S100RO:
                            CreateDevice(new Core.Model.Devices.S100.S100RO(Settings.Addres));
                            break;

                        case ModulTypes.S100AI:
                            CreateDevice(new Core.Model.Devices.S100.S100AI(Settings.Addres));
                            break;

                        case ModulTypes.S100RTD:
                            CreateDevice(new Core.Model.Devices.S100.S100RTD(Settings.Addres));
                            break;

                        case ModulTypes.S100TC:
                            CreateDevice(new Core.Model.Devices.S100.S100TC(Settings.Addres));
                            break;

                        case ModulTypes.S100AO:
                            CreateDevice(new Core.Model.Devices.S100.S100AO(Settings.Addres));
                            break;
                        case ModulTypes.S100UI:
                            CreateDevice(new Core.Model.Devices.S100.S100UI(Settings.Addres));
                            break;
                        case ModulTypes.S100UAI:
                            CreateDevice(new Core.Model.Devices.S100.S100UAI(Settings.Addres));
                            break;
                        default:
                            CreateDevice(new S300(type, Settings.Addres));
                            break;
                    }
                    grdGrid.Visibility = Visibility.Visible;
                    // After Start the connection state is checked directly; if not connected, the
                    // device stays created with polling off and pages unread.
                    device.Start(true, true);
                    if (!device.isConnected) return;
                    device.IsTaskCircler = true;
                    // Only pages 0 and 1 are read at once, so a device needs at least two pages
                    // here; the other pages are left to polling or ReadAll.
                    device.Pages[0].Read(); device.Pages[1].Read();
                }
            }
            else
            {
                // Cancelling the search dialog returns to the chooser at its starting choice.
                grdChooser.Visibility = Visibility.Visible;
                pnlChooser.Chose(Core.View.ChooserElement.ChooserActions.BACK_START);
            }
        }

        /// <summary>
        /// TCP variant of ScanRTU: the dialog returns an IP instead of an address, and the device
        /// is built at the address already in Settings.
        /// </summary>
        private void ScanTCP()
        {
            SearchWindowTCP wnd = new SearchWindowTCP();
            wnd.ShowInTaskbar = false;
            wnd.Owner = this;
            if ((bool)wnd.ShowDialog())
            {
                string IP = (string)(wnd.Result.IP);
                ModulTypes? type = (ModulTypes?)(wnd.Result.Type);
                if (type != null)
                {
                    // The found IP becomes the stored TCP address and the status label is
                    // refreshed before the device is built.
                    Settings.TCP_IP = IP;

                    lblPort.Content = (Settings.Interface == Settings.Interfaces.RS_485) ? Settings.PortName : Settings.TCP_IP;
                    switch (type)
                    {
                        case ModulTypes.CS1:
                            CreateDevice(new CS1(Settings.Addres));
                            break;

                        case ModulTypes.CS2:
                            CreateDevice(new CS2(Settings.Addres));
                            break;

                        case ModulTypes.S100DI:
                            CreateDevice(new Core.Model.Devices.S100.S100DI(Settings.Addres));
                            break;

                        case ModulTypes.S100DO:
                            CreateDevice(new Core.Model.Devices.S100.S100DO(Settings.Addres));
                            break;

                        case ModulTypes.S100RO:
                            CreateDevice(new Core.Model.Devices.S100.S100RO(Settings.Addres));
                            break;

                        case ModulTypes.S100AI:
                            CreateDevice(new Core.Model.Devices.S100.S100AI(Settings.Addres));
                            break;

                        case ModulTypes.S100RTD:
                            CreateDevice(new Core.Model.Devices.S100.S100RTD(Settings.Addres));
                            break;

                        case ModulTypes.S100TC:
                            CreateDevice(new Core.Model.Devices.S100.S100TC(Settings.Addres));
                            break;

                        case ModulTypes.S100AO:
                            CreateDevice(new Core.Model.Devices.S100.S100AO(Settings.Addres));
                            break;
                        case ModulTypes.S100UI:
                            CreateDevice(new Core.Model.Devices.S100.S100UI(Settings.Addres));
                            break;
                        case ModulTypes.S100UAI:
                            CreateDevice(new Core.Model.Devices.S100.S100UAI(Settings.Addres));
                            break;
                        default:
                            CreateDevice(new S300(type, Settings.Addres));
                            break;
                    }

                    // Here the return value of Start decides whether polling starts and the first
                    // two pages are read.
                    if (device.Start(true, false))
                    {
                        device.IsTaskCircler = true;
                        device.Pages[0].Read(); device.Pages[1].Read();
                    }
                }
            }
            else
            {
                pnlChooser.Chose(Core.View.ChooserElement.ChooserActions.BACK_START);
                grdChooser.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The old device is released first so the scan builds a new one into an empty page list;
        /// the configured interface picks the serial or TCP search.
        /// </summary>
        private void PnlChooser_OnChoosedSCAN(object sender)
        {
            DisposeDevice();

            if (Settings.Interface == Settings.Interfaces.RS_485) ScanRTU();
            else ScanTCP();
        }

        /// <summary>
        /// Opening the constructor view first releases any device and hides the other three views.
        /// </summary>
        private void PnlChooser_OnChoosedCNSTR(object sender)
        {
            DisposeDevice();

            this.grdChooser.Visibility = Visibility.Hidden;
            this.grdGrid.Visibility = Visibility.Hidden;
            this.grdTest.Visibility = Visibility.Hidden;
            this.grdConstructor.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opening the test view first releases any device and hides the other three views.
        /// </summary>
        private void PnlChooser_OnChoosedTEST(object sender)
        {
            DisposeDevice();

            this.grdChooser.Visibility = Visibility.Hidden;
            this.grdGrid.Visibility = Visibility.Hidden;
            this.grdConstructor.Visibility = Visibility.Hidden;
            this.grdTest.Visibility=Visibility.Visible;
        }

        /// <summary>
        /// A connected device is stopped before the settings dialog opens; the dialog result is not
        /// checked, and the device settings are not updated here, unlike mbtn_Config_Click.
        /// </summary>
        private void PnlChooser_OnChoosedCFG(object sender)
        {
            if (device != null&&device.isConnected) device.Stop(true);
            WindowSettings wnd = new WindowSettings();
            wnd.Owner = this;
            wnd.ShowInTaskbar = false;
            wnd.ShowDialog();
            pnlChooser.Chose(Core.View.ChooserElement.ChooserActions.BACK_START);
            lblPort.Content = (Settings.Interface== Settings.Interfaces.RS_485)? Settings.PortName:Settings.TCP_IP;
        }

        /// <summary>
        /// Undoes CreateDevice: unsubscribes page buttons and page events, disposes each VPage,
        /// clears the page list, then under device.locker stops the device, detaches every handler,
        /// disposes header and footer, and sets device to null. Calling it with no device only
        /// clears the page panel.
        /// </summary>
        void DisposeDevice()
        {
            // Each pass takes the first button, detaches its click, hover and page handlers,
            // disposes its VPage and removes it, so the loop ends when pageButtons is empty.
            while(pageButtons.Count>0)
            {
                Button b = pageButtons[0];
                var vpage = (b.Tag != null ? b.Tag as Core.View.VPage : null);
                var page = vpage?.Page;
                b.Click -= pgButton_Click;
                b.MouseEnter -= pgButton_MouseEnter;
                b.MouseLeave -= pgButton_MouseLeave;

                if (page!=null)
                {
                    page.IsAlarmChanged -= Page_IsAlarmChanged;
                    page.IsHiddenChanged -= Page_IsHiddenChanged;
                }

                vpage?.Dispose();
                spPages.Children.Remove(b);
                pageButtons.Remove(b);
            }

            // spPages can hold children that are not in pageButtons, such as the DIPS element
            // added for S100UI and S100UAI, so the panel is emptied separately.
            while (spPages.Children.Count > 0)
            {
               spPages.Children.RemoveAt(0);
            }

            if (device == null) return;
            // Work on the device is done under its lock so it does not interleave with handlers
            // that also lock device.locker.
            lock (device.locker)
            {
                if (device.isConnected) device.Stop(true);
                device.onStop -= Device_onStop;
                device.onStart -= Device_onStart;
                device.OnNeedReInit -= Device_OnNeedReInit;
                // Calibration events exist only when the header implements IDeviceHeader, matching
                // the subscription in CreateDevice.
                if (device.vHeader is Core.IDeviceHeader)
                {
                    (device.vHeader as Core.IDeviceHeader).OnWantCalibr -= VHeader_OnWantCalibr;
                    (device.vHeader as Core.IDeviceHeader).OnCalibrStart -= VHeader_OnCalibrStart;
                    (device.vHeader as Core.IDeviceHeader).OnCalibrMessage -= VHeader_OnCalibrMessage;
                    (device.vHeader as Core.IDeviceHeader).OnCalibrFinish -= VHeader_OnCalibrFinish;
                }
                if (device.vFooter is Core.IDeviceFooter)
                    (device.vFooter as Core.IDeviceFooter).Dispose();
                if (device.vHeader is Core.IDeviceHeader)
                    (device.vHeader as Core.IDeviceHeader).Dispose();
                // Removes the device's footer and header controls from the status grid and the
                // header area where CreateDevice placed them.
                grdStatus.Children.Remove(device.vFooter);
                brdHeader.Children.Remove(device.vHeader);
                if (device is S300)
                    (device as S300).IsForcedPauseChanged -= S300_IsForcedPauseChanged;
                device.onException -= Device_onException;
                device.onMessage -= Device_onMessage;
                device.onUnStarted -= Device_onUnStarted;
                device.onNeedStop -= Device_onNeedStop;
                device.onPackRecived -= Device_onPackRecived;
                device.OnQueueModed -= Device_OnQueueModed;
                device.IsTaskCirclerModed -= Device_IsTaskCirclerModed;
                device.OnNeedChangeAddres -= Device_OnNeedChangeAddres;
                foreach (var p in device.Pages)
                {
                    p.Readed -= Page_Readed;
                    p.Writed -= Page_Writed;
                }
                // Clears the current page and the shown page before the device is disposed, so
                // brdPage no longer holds a VPage of the old device.
                device.CurrentPage = null;
                brdPage.Child = null;
                device.Dispose();
                device = null;
            }
        }

        /// <summary>
        /// The sender is a boolean pause flag: true disables the device grid and shows the locker
        /// overlay with the header text, false restores them. Invoke waits until the UI has been
        /// updated.
        /// </summary>
        private void S300_IsForcedPauseChanged(object sender, string header)
        {
            this.Dispatcher.Invoke(new ThreadStart(() => {
                var b = (bool)sender;
                grdGrid.IsEnabled = !b;
                grdLocker.Visibility = (b) ? Visibility.Visible : Visibility.Collapsed;
                tbl1.Text = header;
            }));
            }

        /// <summary>
        /// Takes ownership of the new device, builds its page buttons, selects the first one,
        /// places header and footer, subscribes to all device and page events and shows the device
        /// grid. device must be null or already released when this runs.
        /// </summary>
        void CreateDevice(IDevice _dev)
        {
            device = _dev;
            device.OwnerWindow = this;
            foreach (var p in device.Pages)
            {
                // Collapsed pages get no button at all, so pageButtons can be shorter than
                // device.Pages.
                if (p.IsCollapsed) continue;
                Button bt = new Button();
                // A button is visible when the page is not hidden and is either not a factory page
                // or the program runs in factory mode; for example a factory page with IsFactory
                // false in Settings is collapsed.
                bt.Visibility = ((p.IsHidden == false) && ((p.IsFactory == false) || (Settings.IsFactory == true))) ? Visibility.Visible : Visibility.Collapsed;
                bt.Style = this.FindResource("TreeButton") as Style;
                pageButtons.Add(bt);
                bt.FontSize = 15;
                bt.Height = 26;
                bt.Content = p.Header;
                bt.HorizontalContentAlignment = HorizontalAlignment.Left;
                bt.VerticalContentAlignment = VerticalAlignment.Center;
                bt.Padding = new Thickness(10, 0, 0, 0);
                bt.Background = (Brush)colors.Block_Background;
                bt.Foreground = (Brush)colors.Windows_Foreground;
                bt.BorderBrush = (Brush)colors.Block_Border;
                // The button's Tag holds the VPage that displays the page; click handling,
                // visibility updates and DisposeDevice all reach the page through this Tag.
                bt.Tag = new Core.View.VPage(p);
                spPages.Children.Add(bt);
                bt.Click += pgButton_Click;
                bt.MouseEnter += pgButton_MouseEnter;
                bt.MouseLeave += pgButton_MouseLeave;
                p.IsAlarmChanged += Page_IsAlarmChanged;
                p.IsHiddenChanged += Page_IsHiddenChanged;
                // Called after the alarm and hidden handlers are attached.
                p.SubscribeAlarming();
            }
            // For these two module types an extra DIPS element is added below the page buttons; it
            // is not tracked in pageButtons.
            if (device is Core.Model.Devices.S100.S100UI)
            {
                var dip_page = (device as Core.Model.Devices.S100.S100UI).DIPS;
                spPages.Children.Add(dip_page);
            }

            else if (device is Core.Model.Devices.S100.S100UAI)
            {
                var dip_page = (device as Core.Model.Devices.S100.S100UAI).DIPS;
                spPages.Children.Add(dip_page);
            }

            // The first button is selected as if clicked, which sets brdPage and
            // device.CurrentPage; this needs at least one page that is not collapsed.
            pgButton_Click(pageButtons[0], null);

            // The footer goes into column 2 of the status grid and the header into column 1 of the
            // header area; DisposeDevice removes both.
            if (device.vFooter != null)
            {
                grdStatus.Children.Add(device.vFooter);
                Grid.SetColumn(device.vFooter, 2);
            }
            if (device.vHeader != null)
            {
                brdHeader.Children.Add(device.vHeader);
                Grid.SetColumn(device.vHeader, 1);
            }

            device.onStop += Device_onStop;
            device.onStart += Device_onStart;
            device.OnNeedReInit += Device_OnNeedReInit;
           
            if (device.vHeader is Core.IDeviceHeader)
            {
                (device.vHeader as Core.IDeviceHeader).OnWantCalibr += VHeader_OnWantCalibr;
                (device.vHeader as Core.IDeviceHeader).OnCalibrStart += VHeader_OnCalibrStart;
                (device.vHeader as Core.IDeviceHeader).OnCalibrMessage += VHeader_OnCalibrMessage;
                (device.vHeader as Core.IDeviceHeader).OnCalibrFinish += VHeader_OnCalibrFinish;
            }
            if (device is S300)
                (device as S300).IsForcedPauseChanged += S300_IsForcedPauseChanged;
            device.onMessage += Device_onMessage;
            device.onException += Device_onException;
            device.onUnStarted += Device_onUnStarted;
            device.onNeedStop += Device_onNeedStop;
            device.onPackRecived += Device_onPackRecived;
            device.OnQueueModed += Device_OnQueueModed;
            device.IsTaskCirclerModed += Device_IsTaskCirclerModed;
            device.OnNeedChangeAddres += Device_OnNeedChangeAddres;
            // Sets the polling icon and message for the device's initial polling state, since no
            // modification event has fired yet.
            dispatcher_CirclerModed();
            foreach (var p in device.Pages)
            {
                p.Readed += Page_Readed;
                p.Writed += Page_Writed;
            }
            grdChooser.Visibility = Visibility.Hidden;
            grdConstructor.Visibility = Visibility.Hidden;
            grdTest.Visibility = Visibility.Hidden;
            grdGrid.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The device asks to be rebuilt as another module type; anything that is not a ModulTypes
        /// value is ignored. The old device is released and the new one is built at the stored
        /// address, then started.
        /// </summary>
        private void Device_OnNeedReInit(object sender, object newType)
        {
            ModulTypes? type = newType as ModulTypes?;
            if (type == null)
                return;
            DisposeDevice();
            switch (type)
            {
                case ModulTypes.CS1:
                    CreateDevice(new CS1(Settings.Addres));
                    break;

                case ModulTypes.CS2:
                    CreateDevice(new CS2(Settings.Addres));
                    break;

                case ModulTypes.S100DI:
                    CreateDevice(new Core.Model.Devices.S100.S100DI(Settings.Addres));
                    break;

                case ModulTypes.S100DO:
                    CreateDevice(new Core.Model.Devices.S100.S100DO(Settings.Addres));
                    break;

                case ModulTypes.S100RO:
                    CreateDevice(new Core.Model.Devices.S100.S100RO(Settings.Addres));
                    break;

                case ModulTypes.S100AI:
                    CreateDevice(new Core.Model.Devices.S100.S100AI(Settings.Addres));
                    break;

                case ModulTypes.S100RTD:
                    CreateDevice(new Core.Model.Devices.S100.S100RTD(Settings.Addres));
                    break;

                case ModulTypes.S100TC:
                    CreateDevice(new Core.Model.Devices.S100.S100TC(Settings.Addres));
                    break;

                case ModulTypes.S100AO:
                    CreateDevice(new Core.Model.Devices.S100.S100AO(Settings.Addres));
                    break;
                case ModulTypes.S100UI:
                    CreateDevice(new Core.Model.Devices.S100.S100UI(Settings.Addres));
                    break;
                case ModulTypes.S100UAI:
                    CreateDevice(new Core.Model.Devices.S100.S100UAI(Settings.Addres));
                    break;
                default:
                    CreateDevice(new S300(type, Settings.Addres));
                    break;
            }
            // If not connected right after Start, the loop checks again up to 200 times with 10 ms
            // pauses, so it waits at most about 2 seconds before stopping the device and
            // returning.
            device.Start(true,true);
            if (!device.isConnected)
            {
                for (int i = 0; i < 200; i++)
                {
                    Thread.Sleep(10); 
                    if (device.isConnected)
                    {
                        break;
                    }
                }
                if(!device.isConnected)
                {
                    device.Stop(true); return;
                }
        }
            // On connection polling is switched on and pages 0 and 1 are read, as after a scan.
            device.IsTaskCircler = true;
            device.Pages[0].Read();device.Pages[1].Read();
        }

        /// <summary>
        /// The change can be raised off the UI thread; the recalculation then runs through
        /// BeginInvoke.
        /// </summary>
        private void Page_IsHiddenChanged(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                page_CalcVisible(sender);
            }));
            else page_CalcVisible(sender);
        }

        /// <summary>
        /// Alarm changes use the same recalculation as hidden changes.
        /// </summary>
        private void Page_IsAlarmChanged(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                page_CalcVisible(sender);
            }));
            else page_CalcVisible(sender);
        }

        /// <summary>
        /// Finds the page button whose VPage wraps the sender page and updates its colour for the
        /// alarm state and its visibility for the hidden state.
        /// </summary>
        void page_CalcVisible(object sender)
        {
            Button btn = null;
            IPage page = null;
            if (sender is IPage)
            {
                page = sender as IPage;
                foreach (var b in pageButtons)
                {
                    if (b.Tag != null && b.Tag is Core.View.VPage)
                        if ((b.Tag as Core.View.VPage).Page == page)
                        {
                            btn = b;
                            break;
                        }
                }
            }
            // Pages without a button, for example collapsed pages or a sender that is not an
            // IPage, are ignored.
            if (btn == null) return;
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                btn.Foreground = (Brush)((page.IsAlarm) ? colors.Block_Foreground_error : colors.Windows_Foreground);
        // Visibility is set from IsHidden alone here, without the factory check CreateDevice
        // applies.
        btn.Visibility = (page.IsHidden) ? Visibility.Collapsed : Visibility.Visible;
            }));
        }

        /// <summary>
        /// The progress bar maximum is the queue size plus one, so a size of 0 gives a maximum of 1
        /// and a size of 9 gives 10.
        /// </summary>
        private void Device_OnQueueModed(object sender, int val)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                pbProgress.Maximum = val + 1;
            }));
            else pbProgress.Maximum = val + 1;
        }

        /// <summary>
        /// Updates the stored address and the device address together under the device lock, so
        /// later rebuilds use the new address.
        /// </summary>
        private void Device_OnNeedChangeAddres(object sender, byte value)
        {
            lock(device.locker)
            {
                Settings.Addres = value;
                device.Addres = value;
            }
        }

        /// <summary>
        /// Packet messages are shown in the status label only while a calibration is running.
        /// </summary>
        private void Device_onPackRecived(object sender, string message)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (IsCalibrating) { lblState.Content = message; }
            }));
            else if (IsCalibrating) lblState.Content = message;
        }

        /// <summary>
        /// Reports the disconnect as an error naming the device, then under the lock turns polling
        /// off, stops the device, restores the start icon and disables the write, read and polling
        /// buttons.
        /// </summary>
        private void Device_onNeedStop(object sender)
        {
            Device_onException(device, new Exception("Отключение от устройства: " + device.ToString()));
            lock (device.locker)
            {
                if (device != null)
                {
                    device.IsTaskCircler = false;
                    device.Stop(true);
                    if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Start.png", UriKind.Relative));
                        mbtn_Write.IsEnabled = false;
                        mbtn_Read.IsEnabled = false;
                        mbtn_Circler.IsEnabled = false;
                    }));
                    else
                    {
                        mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Start.png", UriKind.Relative));
                        mbtn_Write.IsEnabled = false;
                        mbtn_Read.IsEnabled = false;
                        mbtn_Circler.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// A failed start turns polling off, stops the device and reports the exception in the
        /// status label.
        /// </summary>
        private void Device_onUnStarted(object sender, Exception e)
        {
            lock (device.locker)
            {
                device.IsTaskCircler = false;
                device.Stop(true);
                Device_onException(sender, e);
            }
        }

        /// <summary>
        /// Device messages appear in the normal status colour; exceptions below use the error
        /// colour.
        /// </summary>
        private void Device_onMessage(object sender, string e)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            { MakeMessage(e); }));
            else MakeMessage(e);
        }

        private void Device_onException(object sender, Exception e)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            { MakeException(e.Message); }));
            else MakeException(e.Message);
        }

        /// <summary>
        /// Writes and reads of a page are reported with the page header.
        /// </summary>
        private void Page_Writed(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            { MakeMessage("Записана страница: " + (sender as IPage).Header); }));
            else MakeMessage("Записана страница: " + (sender as IPage).Header);
        }

        private void Page_Readed(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            { MakeMessage("Прочитана страница: " + (sender as IPage).Header); }));
            else MakeMessage("Прочитана страница: " + (sender as IPage).Header);
        }

        /// <summary>
        /// Shows the text after the current time and paints the label in the error colour; for
        /// 9:05:03 the prefix is "[09:05:03] ".
        /// </summary>
        void MakeException(string text)
        {
            string time = "[" + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00") + "] ";
            lblState.Content = time + text;
            lblState.Foreground = (Brush)colors.Block_Foreground_error;
        }

        /// <summary>
        /// Same time prefix as MakeException but with the normal status colour.
        /// </summary>
        void MakeMessage(string text)
        {
            string time = "[" + DateTime.Now.Hour.ToString("00") + ":" + DateTime.Now.Minute.ToString("00") + ":" + DateTime.Now.Second.ToString("00") + "] ";
            lblState.Content = time + text;
            lblState.Foreground = (Brush)colors.Block_Foreground;
        }

        /// <summary>
        /// Locks the device grid behind the overlay and shows the calibration text; Invoke blocks
        /// the calling thread until this is done.
        /// </summary>
        private void VHeader_OnCalibrStart(object sender, string value)
        {
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                grdGrid.IsEnabled = false;
                grdLocker.Visibility = Visibility.Visible;
                tbl1.Text = value;
            }));
        }

        /// <summary>
        /// Only replaces the overlay text during calibration.
        /// </summary>
        private void VHeader_OnCalibrMessage(object sender, string value)
        {
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                tbl1.Text = value;
            }));
        }

        /// <summary>
        /// Shows the final text, re-enables the device grid and hides the overlay.
        /// </summary>
        private void VHeader_OnCalibrFinish(object sender, string value)
        {
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                tbl1.Text = value;
                grdGrid.IsEnabled = true;
                grdLocker.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Shows the calibration window supplied by the header as a modal dialog owned by this
        /// window. On a true result polling is switched on and success is reported; on any other
        /// result, or when no window is given, an interruption is reported.
        /// </summary>
        private void VHeader_OnWantCalibr(object sender, Window value)
        {
            // When the device requires it, the whole modal dialog runs while holding
            // device.locker, so other code that locks it waits until the dialog closes.
            if (device.IsNeedLockCalibr)
            {
                lock (device.locker)
                {
                    MakeMessage("Запущен процесс калибровки");
                    IsCalibrating = true;
                    if (value != null)
                    {
                        value.ShowInTaskbar = false;
                        value.Owner = this;
                        if ((bool)value.ShowDialog())
                        {
                            device.IsTaskCircler = true;
                            MakeMessage("Калибровка завершена, записаны новые коэффициенты");
                        }
                        else
                            MakeException("Калибровка прервана!");
                    }
                    else
                        MakeException("Калибровка прервана!");
                    // Cleared after the dialog in both outcomes so packet messages stop going to
                    // the status label.
                    IsCalibrating = false;
                }
            }
            else
            {
                MakeMessage("Запущен процесс калибровки");
                IsCalibrating = true;
                if (value != null)
                {
                    value.ShowInTaskbar = false;
                    value.Owner = this;

                    if ((bool)value.ShowDialog())
                    {
                        device.IsTaskCircler = true;
                        MakeMessage("Калибровка завершена, записаны новые коэффициенты");
                    }
                    else
                        MakeException("Калибровка прервана!");
                }
                else
                    MakeException("Калибровка прервана!");
                IsCalibrating = false;
            }
        }

        /// <summary>
        /// Toggles periodic polling; the icon and message follow through the IsTaskCirclerModed
        /// event.
        /// </summary>
        private void mbtn_Circler_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                device.IsTaskCircler = !device.IsTaskCircler;
            }
        }

        /// <summary>
        /// Sets the polling icon and status message from the device's current polling state; it
        /// does nothing when device is null.
        /// </summary>
        private void dispatcher_CirclerModed()
        {
                lock (device.locker)
                {
                    if (device != null)
                    {
                        if (device.IsTaskCircler)
                        {
                            mimg_Circler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_circler_enabled.png", UriKind.Relative));
                            MakeMessage("Включен периодический опрос данных");
                        }
                        else
                        {
                            mimg_Circler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_circler_disabled.png", UriKind.Relative));
                            MakeMessage("Выключен периодический опрос данных");
                        }
                    }
                }
        }

        /// <summary>
        /// Runs the icon update on the UI thread, queued when the event comes from elsewhere.
        /// </summary>
        private void Device_IsTaskCirclerModed(object sender)
        {
            if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                dispatcher_CirclerModed();
            }));
            else dispatcher_CirclerModed();
        }

        /// <summary>
        /// Enabled buttons are fully opaque and disabled ones drop to 0.3.
        /// </summary>
        void Btn_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Button).Opacity = ((sender as Button).IsEnabled == true) ? 1 : 0.3;
        }

        /// <summary>
        /// On start the search button is hidden, the play icon becomes stop, and the write, read
        /// and polling buttons are enabled.
        /// </summary>
        private void Device_onStart(object sender)
        {
            lock (device.locker)
            {
                if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    btnSearch.Visibility = Visibility.Hidden;
                    mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Stop.png", UriKind.Relative));
                    mbtn_Write.IsEnabled = true;
                    mbtn_Read.IsEnabled = true;
                    mbtn_Circler.IsEnabled = true;
                    MakeMessage("Установка соединения с устройством...");
                }));
                else
                {
                    btnSearch.Visibility = Visibility.Hidden;
                    mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Stop.png", UriKind.Relative));
                    mbtn_Write.IsEnabled = true;
                    mbtn_Read.IsEnabled = true;
                    mbtn_Circler.IsEnabled = true;
                    MakeMessage("Установка соединения с устройством...");
                }
            }
        }

        /// <summary>
        /// On stop the search button returns, the icon goes back to start, and the write, read and
        /// polling buttons are disabled.
        /// </summary>
        private void Device_onStop(object sender)
        {
                lock (device.locker)
                {
                    if (!this.Dispatcher.CheckAccess()) this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        btnSearch.Visibility = Visibility.Visible;
                        mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Start.png", UriKind.Relative));
                        mbtn_Write.IsEnabled = false;
                        mbtn_Read.IsEnabled = false;
                        mbtn_Circler.IsEnabled = false;
                        MakeMessage("Отключение от устройства");
                    }));
                    else
                    {
                        btnSearch.Visibility = Visibility.Visible;
                        mimg_Play.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/m_Start.png", UriKind.Relative));
                        mbtn_Write.IsEnabled = false;
                        mbtn_Read.IsEnabled = false;
                        mbtn_Circler.IsEnabled = false;
                        MakeMessage("Отключение от устройства");
                    }
                }
        }

        /// <summary>
        /// Hover highlight for page buttons: the border uses the foreground brush while the pointer
        /// is over the button.
        /// </summary>
        private void pgButton_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Button).BorderBrush = (Brush)colors.Block_Border;
        }

        private void pgButton_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).BorderBrush = (Brush)colors.Windows_Foreground;
        }

        /// <summary>
        /// Restores the previously selected button, then disables and recolours the clicked one,
        /// shows its VPage in brdPage and makes its page the device's current page.
        /// </summary>
        private void pgButton_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                if (selectedButton != null)
                {
                    selectedButton.Background = (Brush)colors.Block_Background;
                    selectedButton.IsEnabled = true;
                }
                selectedButton = sender as Button;
                // Disabling the selected button keeps a second click from reselecting the page
                // already shown.
                selectedButton.IsEnabled = false;
                selectedButton.Background = (Brush)colors.Canvas_Background;
                brdPage.Child = selectedButton.Tag as Core.View.VPage;
                device.CurrentPage = (selectedButton.Tag as Core.View.VPage).Page;
            }
        }

        /// <summary>
        /// Toggles the connection: a connected device has its queue cleared, polling turned off and
        /// is stopped; otherwise it is started and, if Start succeeds, polling is on and pages 0
        /// and 1 are read.
        /// </summary>
        private void mbtn_Play_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                device.ClearQueue();
                
                if (device.isConnected)
                {
                    device.IsTaskCircler = false;
                    device.Stop(true);
                    
                }
                else
                {
                    if (device.Start(true,true))
                    {
                        device.IsTaskCircler = true;
                        device.Pages[0].Read(); device.Pages[1].Read();
                    }
                }
            }
        }

        /// <summary>
        /// Requests every page and turns polling on.
        /// </summary>
        private void mbtn_Read_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                device.ReadAll();
                device.IsTaskCircler = true;
            }
        }

        /// <summary>
        /// Writes every page that is neither factory nor read-only, from the last page to the
        /// first; for S300 IsConfirmAll is false during the loop and true afterwards, and polling
        /// is turned on at the end.
        /// </summary>
        private void mbtn_Write_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                if (device is S300) (device as S300).IsConfirmAll = false;
                // With four pages the order is 3, 2, 1, 0.
                for (int i = device.Pages.Count - 1; i >= 0; i--)
                {
                    IPage p = device.Pages.ElementAt(i);
                    if ((p.IsFactory == true)||(p.IsReadOnly==true)) continue;
                    p.Write();
                }
                if (device is S300) (device as S300).IsConfirmAll = true;
                device.IsTaskCircler = true;
            }
        }

        /// <summary>
        /// Stops a connected device, opens settings, and only when the dialog returns true applies
        /// all settings to the device and refreshes the port label.
        /// </summary>
        private void mbtn_Config_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                if (device != null && device.isConnected) device.Stop(true);
                WindowSettings wnd = new WindowSettings();
                wnd.Owner = this;
                wnd.ShowInTaskbar = false;
                if ((bool)wnd.ShowDialog())
                {
                    device.UpdateSettings(UpdateSettingsOptions.All); lblPort.Content = (Settings.Interface == Settings.Interfaces.RS_485) ? Settings.PortName : Settings.TCP_IP;
                }
            }
        }


        /// <summary>
        /// Settings, including addresses stored by scans and address changes, are written when the
        /// window closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Settings.Save();
        }

        /// <summary>
        /// Proposes a file name from the device name and its factory number padded to eight digits,
        /// for example 1234 gives "00001234"; success is reported only when SaveAs returns true.
        /// </summary>
        private void mbtn_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                string series = string.Format("{0:00000000}", device.FactoryNumber);
                dlg.FileName = device.Name + "-" + series;
                dlg.DefaultExt = ".xml";
                dlg.Filter = "xml-file |*.xml";
                if (dlg.ShowDialog() == true)
                    if(device.SaveAs(new FileInfo(dlg.FileName)))
                    MakeMessage("Сохранён файл конфигурации регистров: " + (new FileInfo(dlg.FileName)).Name);
            }
        }

        /// <summary>
        /// Polling is turned off before the dialog and stays off after a file is loaded; a message
        /// is shown only when Read returns true.
        /// </summary>
        private void mbtn_Open_Click(object sender, RoutedEventArgs e)
        {
            lock (device.locker)
            {
                device.IsTaskCircler = false;
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.DefaultExt = ".xml";
                dlg.Filter = "xml-file |*.xml";
                if (dlg.ShowDialog() == true)
                    if (device.Read(new FileInfo(dlg.FileName))) MakeMessage("Открыт файл конфигурации регистров: " + (new FileInfo(dlg.FileName)).Name);
            }
        }

        /// <summary>
        /// After a Yes confirmation the current device is released and a new scan runs over the
        /// configured interface.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes != MessageBox.Show("Вы хотите прервать работу с текущим устройством и запустить сканирование?", "SolviRex", MessageBoxButton.YesNo, MessageBoxImage.Question)) return;
            DisposeDevice();
            this.grdGrid.Visibility = Visibility.Hidden;
            this.grdTest.Visibility = Visibility.Hidden;
            if (Settings.Interface == Settings.Interfaces.RS_485) ScanRTU(); else ScanTCP();
        }

        /// <summary>
        /// Opens Help.chm from the executable's folder; any failure to start it is ignored.
        /// </summary>
        private void help_click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start((new FileInfo(Assembly.GetExecutingAssembly().Location)).DirectoryName + @"\Help.chm");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// After a Yes confirmation the device is released and the chooser is shown at its starting
        /// choice.
        /// </summary>
        private void mbtn_Dispose_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes != MessageBox.Show("Вы хотите прервать работу с текущим устройством и вернуться на начальный экран?", "SolviRex", MessageBoxButton.YesNo, MessageBoxImage.Question)) return;
            DisposeDevice();
            this.grdGrid.Visibility = Visibility.Hidden;
            this.grdTest.Visibility = Visibility.Hidden;
            this.grdChooser.Visibility = Visibility.Visible;
            pnlChooser.Chose(ChooserElement.ChooserActions.BACK_START);
        }

        /// <summary>
        /// Left click copies the status text to the clipboard; right click, in factory mode with an
        /// S300 device, toggles its IsFixed flag.
        /// </summary>
        private void lblState_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ChangedButton== MouseButton.Left) Clipboard.SetText((sender as Label).Content.ToString());
            else if (e.ChangedButton== MouseButton.Right)
            {
                if(Settings.IsFactory&&device is S300)
                {
                    (device as S300).IsFixed = !(device as S300).IsFixed;
                }
            }
        }

        /// <summary>
        /// While the constructor view is visible, every key press is sent to it first and marked
        /// handled, so other controls in the window do not receive it.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.grdConstructor.Visibility == Visibility.Visible) 
            {
                pnlConstructor.UserControl_KeyDown(sender, e);
                e.Handled = true;
            }
        }
    }
}
