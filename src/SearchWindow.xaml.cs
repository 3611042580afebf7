/*
 * Runs a device scan through a Searcher and lists each module it reports as a SearchElement, so
 * the user can pick one and the caller can read it back from Result. The constructor subscribes to
 * the searcher's three events and applies theme colours. It then starts scanning only when the
 * configured interface is RS-485 and Start succeeds; otherwise it shows an error text instead.
 * Searcher callbacks are checked with Dispatcher.CheckAccess and re-posted to the UI thread before
 * any control is touched. Choosing an enabled element stores its DeviceInfo and closes the window
 * with DialogResult true, and closing detaches every handler and stops the searcher.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

using BelriZa.Core;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.View;

namespace BelriZa
{
    /// <summary>
    /// Interaction logic for SearchWindow.xaml
    /// </summary>
    public partial class SearchWindow
    {
        #region Свойства

        /// <summary>
        /// Read-only value describing one found device: a bus address, an IP string and a module
        /// type. Each part may be missing, and each Get...String method renders a missing part as
        /// "{null}".
        /// </summary>
        public struct DeviceInfo
        {
            private string ip;
            private byte? address;
            private Core.Model.Devices.Searcher.ModulTypes? type;

            public string IP { get { return ip; } }
            public byte? Address { get { return address; } }
            public Core.Model.Devices.Searcher.ModulTypes? Type { get { return type; } }

            public DeviceInfo(byte? _address, string _ip, Core.Model.Devices.Searcher.ModulTypes? _type)
            {
                address = _address;
                ip = _ip;
                type = _type;
            }

            /// <summary>
            /// A null or empty ip gives "{null}"; any other value is wrapped in square brackets, so
            /// "abc" becomes "[abc]".
            /// </summary>
            public string GetIPString()
            {
                if (string.IsNullOrEmpty(ip)) return "{null}";
                return "["+ip+"]";
            }

            /// <summary>
            /// Concatenating the nullable byte prints its value, so address 12 yields "[12]"; an
            /// address with no value yields "{null}".
            /// </summary>
            public string GetAddressString()
            {
                if (!address.HasValue) return "{null}";
                return "[" + address + "]";
            }

            /// <summary>
            /// Maps the module type to its display label. A null type gives "{null}", and a value
            /// with no matching case falls to "{undefined}".
            /// </summary>
            public string GetTypeString()
            {
                if (!type.HasValue) return ("{null}");
                // Once HasValue has been checked, GetValueOrDefault returns the stored type, never
                // the default.
                switch (type.GetValueOrDefault())
                {
                    case Searcher.ModulTypes.Unindefined: return ("Unindefined");
                    case Searcher.ModulTypes.CS1: return ("CS-A");
                    case Searcher.ModulTypes.CS2: return ("CS-A");
                    case Searcher.ModulTypes.S100DI: return ("S-100-DI16");
                    case Searcher.ModulTypes.S100DO: return ("S-100-DO16");
                    case Searcher.ModulTypes.S100RO: return ("S-100-RO8");
                    case Searcher.ModulTypes.S100AI: return ("S-100-AI6");
                    case Searcher.ModulTypes.S100RTD: return ("S-100-RTD6");
                    case Searcher.ModulTypes.S100TC: return ("S-100-TC8");
                    case Searcher.ModulTypes.S100AO: return ("S-100-AO4");
                    case Searcher.ModulTypes.S100UI: return ("S-100-UI4");
                    case Searcher.ModulTypes.S100UAI: return ("S-100-UAI4");

                    // Each S300 value names two parts, and its label is "S-300-" followed by the
                    // label of each part, so S300_DI_AOh becomes "S-300-DI16-AO4H". A part named
                    // None shows as "None".
                    case Searcher.ModulTypes.S300_None_None: return ("S-300-None-None");
                    case Searcher.ModulTypes.S300_None_DI: return ("S-300-None-DI16"); 
                    case Searcher.ModulTypes.S300_None_DO: return ("S-300-None-DO16");
                    case Searcher.ModulTypes.S300_None_RO: return ("S-300-None-RO8"); 
                    case Searcher.ModulTypes.S300_None_TC: return ("S-300-None-TC8");
                    case Searcher.ModulTypes.S300_None_RTD: return ("S-300-None-RTD6"); 
                    case Searcher.ModulTypes.S300_None_AI: return ("S-300-None-AI8");   
                    case Searcher.ModulTypes.S300_None_AIh: return ("S-300-None-AI8H"); 
                    case Searcher.ModulTypes.S300_None_AO: return ("S-300-None-AO8");   
                    case Searcher.ModulTypes.S300_None_AOh: return ("S-300-None-AO4H");
                    case Searcher.ModulTypes.S300_None_AIh4: return ("S-300-None-AI4H");

                    case Searcher.ModulTypes.S300_DI_None: return ("S-300-DI16-None");
                    case Searcher.ModulTypes.S300_DI_DI: return ("S-300-DI16-DI16");  
                    case Searcher.ModulTypes.S300_DI_DO: return ("S-300-DI16-DO16");  
                    case Searcher.ModulTypes.S300_DI_RO: return ("S-300-DI16-RO8");   
                    case Searcher.ModulTypes.S300_DI_TC: return ("S-300-DI16-TC8");   
                    case Searcher.ModulTypes.S300_DI_RTD: return ("S-300-DI16-RTD6"); 
                    case Searcher.ModulTypes.S300_DI_AI: return ("S-300-DI16-AI8");   
                    case Searcher.ModulTypes.S300_DI_AIh: return ("S-300-DI16-AI8H"); 
                    case Searcher.ModulTypes.S300_DI_AO: return ("S-300-DI16-AO8");   
                    case Searcher.ModulTypes.S300_DI_AOh: return ("S-300-DI16-AO4H"); 
                    case Searcher.ModulTypes.S300_DI_AIh4: return ("S-300-DI16-AI4H");
                        
                    case Searcher.ModulTypes.S300_DO_None: return ("S-300-DO16-None");
                    case Searcher.ModulTypes.S300_DO_DI: return ("S-300-DO16-DI16");  
                    case Searcher.ModulTypes.S300_DO_DO: return ("S-300-DO16-DO16");  
                    case Searcher.ModulTypes.S300_DO_RO: return ("S-300-DO16-RO8");    
                    case Searcher.ModulTypes.S300_DO_TC: return ("S-300-DO16-TC8");   
                    case Searcher.ModulTypes.S300_DO_RTD: return ("S-300-DO16-RTD6"); 
                    case Searcher.ModulTypes.S300_DO_AI: return ("S-300-DO16-AI8");    
                    case Searcher.ModulTypes.S300_DO_AIh: return ("S-300-DO16-AI8H"); 
                    case Searcher.ModulTypes.S300_DO_AO: return ("S-300-DO16-AO8");    
                    case Searcher.ModulTypes.S300_DO_AOh: return ("S-300-DO16-AO4H");  
                    case Searcher.ModulTypes.S300_DO_AIh4: return ("S-300-DO16-AI4H");

                    case Searcher.ModulTypes.S300_RO_None: return ("S-300-RO8-None");
                    case Searcher.ModulTypes.S300_RO_DI: return ("S-300-RO8-DI16");  
                    case Searcher.ModulTypes.S300_RO_DO: return ("S-300-RO8-DO16");  
                    case Searcher.ModulTypes.S300_RO_RO: return ("S-300-RO8-RO8");   
                    case Searcher.ModulTypes.S300_RO_TC: return ("S-300-RO8-TC8");   
                    case Searcher.ModulTypes.S300_RO_RTD: return ("S-300-RO8-RTD6"); 
                    case Searcher.ModulTypes.S300_RO_AI: return ("S-300-RO8-AI8");   
                    case Searcher.ModulTypes.S300_RO_AIh: return ("S-300-RO8-AI8H"); 
                    case Searcher.ModulTypes.S300_RO_AO: return ("S-300-RO8-AO8");   
                    case Searcher.ModulTypes.S300_RO_AOh: return ("S-300-RO8-AO4H");
                    case Searcher.ModulTypes.S300_RO_AIh4: return ("S-300-RO8-AI4H");
                        
                    case Searcher.ModulTypes.S300_RTD_None: return ("S-300-RTD6-None");
                    case Searcher.ModulTypes.S300_RTD_DI: return ("S-300-RTD6-DI16");  
                    case Searcher.ModulTypes.S300_RTD_DO: return ("S-300-RTD6-DO16");  
                    case Searcher.ModulTypes.S300_RTD_RO: return ("S-300-RTD6-RO8");   
                    case Searcher.ModulTypes.S300_RTD_TC: return ("S-300-RTD6-TC8");   
                    case Searcher.ModulTypes.S300_RTD_RTD: return ("S-300-RTD6-RTD6"); 
                    case Searcher.ModulTypes.S300_RTD_AI: return ("S-300-RTD6-AI8");   
                    case Searcher.ModulTypes.S300_RTD_AIh: return ("S-300-RTD6-AI8H"); 
                    case Searcher.ModulTypes.S300_RTD_AO: return ("S-300-RTD6-AO8");   
                    case Searcher.ModulTypes.S300_RTD_AOh: return ("S-300-RTD6-AO4H");
                    case Searcher.ModulTypes.S300_RTD_AIh4: return ("S-300-RTD6-AI4H");

                    case Searcher.ModulTypes.S300_TC_None: return ("S-300-TC8-None");
                    case Searcher.ModulTypes.S300_TC_DI: return ("S-300-TC8-DI16");  
                    case Searcher.ModulTypes.S300_TC_DO: return ("S-300-TC8-DO16");  
                    case Searcher.ModulTypes.S300_TC_RO: return ("S-300-TC8-RO8");   
                    case Searcher.ModulTypes.S300_TC_TC: return ("S-300-TC8-TC8");   
                    case Searcher.ModulTypes.S300_TC_RTD: return ("S-300-TC8-RTD6"); 
                    case Searcher.ModulTypes.S300_TC_AI: return ("S-300-TC8-AI8");   
                    case Searcher.ModulTypes.S300_TC_AIh: return ("S-300-TC8-AI8H"); 
                    case Searcher.ModulTypes.S300_TC_AO: return ("S-300-TC8-AO8");   
                    case Searcher.ModulTypes.S300_TC_AOh: return ("S-300-TC8-AO4H");
                    case Searcher.ModulTypes.S300_TC_AIh4: return ("S-300-TC8-AI4H");    

                    case Searcher.ModulTypes.S300_AI_None: return ("S-300-AI8-None");
                    case Searcher.ModulTypes.S300_AI_DI: return ("S-300-AI8-DI16");  
                    case Searcher.ModulTypes.S300_AI_DO: return ("S-300-AI8-DO16");  
                    case Searcher.ModulTypes.S300_AI_RO: return ("S-300-AI8-RO8");   
                    case Searcher.ModulTypes.S300_AI_TC: return ("S-300-AI8-TC8");   
                    case Searcher.ModulTypes.S300_AI_RTD: return ("S-300-AI8-RTD6"); 
                    case Searcher.ModulTypes.S300_AI_AI: return ("S-300-AI8-AI8");   
                    case Searcher.ModulTypes.S300_AI_AIh: return ("S-300-AI8-AI8H"); 
                    case Searcher.ModulTypes.S300_AI_AO: return ("S-300-AI8-AO8");   
                    case Searcher.ModulTypes.S300_AI_AOh: return ("S-300-AI8-AO4H"); 
                    case Searcher.ModulTypes.S300_AI_AIh4: return ("S-300-AI8-AI4H"); 

                    case Searcher.ModulTypes.S300_AIh_None: return ("S-300-AI8H-None");
                    case Searcher.ModulTypes.S300_AIh_DI: return ("S-300-AI8H-DI16");  
                    case Searcher.ModulTypes.S300_AIh_DO: return ("S-300-AI8H-DO16");  
                    case Searcher.ModulTypes.S300_AIh_RO: return ("S-300-AI8H-RO8");   
                    case Searcher.ModulTypes.S300_AIh_TC: return ("S-300-AI8H-TC8");   
                    case Searcher.ModulTypes.S300_AIh_RTD: return ("S-300-AI8H-RTD6"); 
                    case Searcher.ModulTypes.S300_AIh_AI: return ("S-300-AI8H-AI8");   
                    case Searcher.ModulTypes.S300_AIh_AIh: return ("S-300-AI8H-AI8H"); 
                    case Searcher.ModulTypes.S300_AIh_AO: return ("S-300-AI8H-AO8");   
                    case Searcher.ModulTypes.S300_AIh_AOh: return ("S-300-AI8H-AO4H"); 
                    case Searcher.ModulTypes.S300_AIh_AIh4: return ("S-300-AI8H-AI4H"); 

                    case Searcher.ModulTypes.S300_AO_None: return ("S-300-AO8-None");
                    case Searcher.ModulTypes.S300_AO_DI: return ("S-300-AO8-DI16"); 
                    case Searcher.ModulTypes.S300_AO_DO: return ("S-300-AO8-DO16"); 
                    case Searcher.ModulTypes.S300_AO_RO: return ("S-300-AO8-RO8");  
                    case Searcher.ModulTypes.S300_AO_TC: return ("S-300-AO8-TC8");  
                    case Searcher.ModulTypes.S300_AO_RTD: return ("S-300-AO8-RTD6");
                    case Searcher.ModulTypes.S300_AO_AI: return ("S-300-AO8-AI8");  
                    case Searcher.ModulTypes.S300_AO_AIh: return ("S-300-AO8-AI8H");
                    case Searcher.ModulTypes.S300_AO_AO: return ("S-300-AO8-AO8");  
                    case Searcher.ModulTypes.S300_AO_AOh: return ("S-300-AO8-AO4H");
                    case Searcher.ModulTypes.S300_AO_AIh4: return ("S-300-AO8-AI4H");

                    case Searcher.ModulTypes.S300_AOh_None: return ("S-300-AO4H-None");
                    case Searcher.ModulTypes.S300_AOh_DI: return ("S-300-AO4H-DI16"); 
                    case Searcher.ModulTypes.S300_AOh_DO: return ("S-300-AO4H-DO16"); 
                    case Searcher.ModulTypes.S300_AOh_RO: return ("S-300-AO4H-RO8");  
                    case Searcher.ModulTypes.S300_AOh_TC: return ("S-300-AO4H-TC8");  
                    case Searcher.ModulTypes.S300_AOh_RTD: return ("S-300-AO4H-RTD6");
                    case Searcher.ModulTypes.S300_AOh_AI: return ("S-300-AO4H-AI8");  
                    case Searcher.ModulTypes.S300_AOh_AIh: return ("S-300-AO4H-AI8H");
                    case Searcher.ModulTypes.S300_AOh_AO: return ("S-300-AO4H-AO8");  
                    case Searcher.ModulTypes.S300_AOh_AOh: return ("S-300-AO4H-AO4H");
                    case Searcher.ModulTypes.S300_AOh_AIh4: return ("S-300-AO4H-AI4H");

                    case Searcher.ModulTypes.S300_AIh4_None: return ("S-300-AI4H-None");
                    case Searcher.ModulTypes.S300_AIh4_DI: return ("S-300-AI4H-DI16"); 
                    case Searcher.ModulTypes.S300_AIh4_DO: return ("S-300-AI4H-DO16"); 
                    case Searcher.ModulTypes.S300_AIh4_RO: return ("S-300-AI4H-RO8");  
                    case Searcher.ModulTypes.S300_AIh4_TC: return ("S-300-AI4H-TC8");  
                    case Searcher.ModulTypes.S300_AIh4_RTD: return ("S-300-AI4H-RTD6");
                    case Searcher.ModulTypes.S300_AIh4_AI: return ("S-300-AI4H-AI8");  
                    case Searcher.ModulTypes.S300_AIh4_AIh: return ("S-300-AI4H-AI8H");
                    case Searcher.ModulTypes.S300_AIh4_AO: return ("S-300-AI4H-AO8");  
                    case Searcher.ModulTypes.S300_AIh4_AOh: return ("S-300-AI4H-AO4H");
                    case Searcher.ModulTypes.S300_AIh4_AIh4: return ("S-300-AI4H-AI4H");
                    default: return ("{undefined}");
                }
            }

            /// <summary>
            /// Only address and type are shown, so the IP never appears here. For example, address
            /// 5 with type S100DI gives "[5] - S-100-DI16", and a fully empty DeviceInfo gives
            /// "{null} - {null}".
            /// </summary>
            public override string ToString()
            {
                return GetAddressString() + " - " + GetTypeString();
            }
        }

        /// <summary>
        /// Set to an all-null DeviceInfo in the constructor and replaced only when an element is
        /// chosen. After a cancel or a failed start, a caller reading Result gets nulls in every
        /// part.
        /// </summary>
        private DeviceInfo result;
        public DeviceInfo Result { get { return result; } }

        /// <summary>
        /// Created in the constructor and set to null in Window_Closing, so handlers must not use
        /// it after the window has closed.
        /// </summary>
        Searcher searcher = null;
        /// <summary>
        /// Stays true until the searcher reports finish; after that, further OnNext notifications
        /// no longer move the progress display.
        /// </summary>
        bool isProgress = true;
        /// <summary>
        /// Counts OnNext notifications and is never reset, so it only ever grows during the life of
        /// the window.
        /// </summary>
        int progress = 0;
        /// <summary>
        /// Holds every element that was added, enabled or not, so that Window_Closing can detach
        /// their handlers.
        /// </summary>
        List<SearchElement> devices = new List<SearchElement>();
        /// <summary>
        /// The last element that raised OnSelected; it is used to clear the previous highlight when
        /// a new one is selected.
        /// </summary>
        SearchElement selection = null;

        #endregion

        #region Конструкторы

        public SearchWindow()
        {
            this.InitializeComponent();
            // All three parts are null until the user chooses a device.
            result = new DeviceInfo(null, null, null);

            // The searcher is built from Settings.Addres.
            searcher = new Searcher(Settings.Addres);
            // Handlers are attached before Start is called, so events raised as soon as scanning
            // begins already reach this window.
            searcher.OnDeviceFound += Searcher_OnDeviceFound;
            searcher.OnNext += Searcher_OnNext;
            searcher.OnFinish += Searcher_OnFinish;

            this.Background = colors.Windows_Background;
            this.pbProgress.BorderBrush = colors.Windows_Border;
            this.pbProgress.Background = colors.Canvas_Background;
            this.pbProgress.Foreground = colors.Block_Grid_Line1;
            this.tbContent.Foreground = colors.Block_Foreground;


            // Because && short-circuits, Start is only called when the interface is RS-485. A
            // non-RS-485 interface and a failed Start both fall into the else branch.
            if ((Settings.Interface == Settings.Interfaces.RS_485) && (searcher.Start(false, true)))
            {
                // These calls run only after Start has returned true.
                searcher.SetCountReplaces(1);
                searcher.CurrentPage.Read();
            }
            else
            {
                // Both failures use the error colour. The text says which condition failed: the
                // interface check or the port connection.
                this.tbContent.Foreground = colors.Block_Foreground_error;
                if (Settings.Interface != Settings.Interfaces.RS_485) tbContent.Text = "Поиск по Ethernet временно недоступен";
                else tbContent.Text = "Подключение к порту не удалось";
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// CheckAccess is false when this is called from a thread other than the window's.
        /// BeginInvoke then queues the work on the UI thread without blocking the caller; on the UI
        /// thread the work runs directly.
        /// </summary>
        private void Searcher_OnFinish(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    dispatcher_OnFinish(sender);
                }), new object[] { });
            else
                dispatcher_OnFinish(sender);
        }

        /// <summary>
        /// Same marshalling as Searcher_OnFinish, so the progress bar and text are only changed on
        /// the UI thread.
        /// </summary>
        private void Searcher_OnNext(object sender)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    dispatcher_OnNext(sender);
                }), new object[] { });
            else
                dispatcher_OnNext( sender);
        }

        /// <summary>
        /// Same marshalling; the address byte and module type are captured by the lambda and passed
        /// on unchanged.
        /// </summary>
        private void Searcher_OnDeviceFound(object sender, byte value, Searcher.ModulTypes type)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    dispatcher_OnDeviceFound(sender, value, type);
                }), new object[] { });
            else
                dispatcher_OnDeviceFound(sender, value, type);
        }

        /// <summary>
        /// Ends progress updates. A message is shown only when nothing was found; otherwise the
        /// last "n/247" text stays visible above the list.
        /// </summary>
        void dispatcher_OnFinish(object sender)
        {
            isProgress = false;
           
            if (devices.Count == 0)
            {
                this.tbContent.Text = "Устройства не обнаружены!";
                this.tbContent.Foreground = colors.Block_Foreground_error;
            }
        }

        /// <summary>
        /// Each call adds one to the counter and shows it both on the bar and as text out of 247.
        /// For example, the tenth call sets Value to 10 and the text to "10/247". Calls that come
        /// after finish are ignored.
        /// </summary>
        void dispatcher_OnNext(object sender)
        {
            if (isProgress)
            {
                progress++;
                pbProgress.Value = progress;
                this.tbContent.Text = progress.ToString() + "/247";
            }
        }

        /// <summary>
        /// Builds an element for the reported address and type; the IP is always null for these
        /// results. Elements whose type is Unindefined are disabled and get no handlers, so they
        /// are listed but can be neither selected nor chosen.
        /// </summary>
        void dispatcher_OnDeviceFound(object sender, byte value, Searcher.ModulTypes type)
        {
            DeviceInfo info = new DeviceInfo(value, null, type);
            SearchElement se = new SearchElement(info);
            if (type != BelriZa.Core.Model.Devices.Searcher.ModulTypes.Unindefined)
            {
                se.OnChoosen += Se_OnChoosen;
                se.OnSelected += Se_OnSelected;
            }
            else se.IsEnabled = false;
            // Added both to the tracking list used at close and to the visible panel, in the order
            // the devices are reported.
            devices.Add(se);
            spDevices.Children.Add(se);
        }

        /// <summary>
        /// Keeps at most one highlighted element: the previous selection is cleared first, then the
        /// sender is remembered. A sender that is not a SearchElement leaves selection null.
        /// </summary>
        private void Se_OnSelected(object sender)
        {
            if (selection != null) selection.IsSelected = false;
            selection = sender as SearchElement;
        }

        /// <summary>
        /// The chosen element's Info becomes Result, and the window closes with DialogResult true.
        /// Setting DialogResult requires the window to have been opened with ShowDialog.
        /// </summary>
        private void Se_OnChoosen(object sender)
        {
            SearchElement se = sender as SearchElement;
            DeviceInfo info = se.Info;
            this.DialogResult = true;
            result = info;
            this.Close();
        }

        /// <summary>
        /// Cancel path: DialogResult false, and Result keeps its all-null value.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// Detaches the searcher events first, so callbacks that come in while or after the window
        /// closes do not reach its handlers. Then it detaches each element's handlers and stops the
        /// searcher.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            searcher.OnDeviceFound -= Searcher_OnDeviceFound;
            searcher.OnNext -= Searcher_OnNext;
            searcher.OnFinish -= Searcher_OnFinish;
            // Always taking index 0 and removing it empties the list, so the loop ends once every
            // tracked element has been handled. The elements stay in spDevices; only the tracking
            // list is cleared.
            while(devices.Count > 0)
            {
                SearchElement se = devices[0];
                se.OnSelected -= Se_OnSelected;
                se.OnChoosen -= Se_OnChoosen;
                devices.RemoveAt(0);
            }

            // Stopped after the handlers are detached; the reference is then dropped, so searcher
            // is null from here on.
            searcher.Stop(false);
            searcher = null;
        }

        #endregion
    }
}
