/*
 * Scans one /24 IPv4 subnet for devices and lets the user pick one. The constructor takes the
 * first three octets of the configured address and starts a SearcherTCP for each final octet from
 * 0 to 254. Searcher events arrive on background threads, so each Searcher_ handler hands them to
 * a matching dispatcher_ method on the UI thread. A searcher that finishes is stopped, and one
 * that stops or fails to start is unhooked and removed, which advances the progress text. Choosing
 * an enabled device stores its info in Result and closes the dialog with DialogResult true.
 */
using BelriZa.Core;
using BelriZa.Core.Model.Devices;
using BelriZa.Core.View;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO.Ports;
using System.Threading;
using System.Linq.Expressions;

namespace BelriZa
{
    public partial class SearchWindowTCP : Window
    {
        /// <summary>
        /// Starts as a DeviceInfo with all null fields, so a caller that reads Result after a
        /// cancelled dialog gets an empty object rather than null.
        /// </summary>
        private SearchWindow.DeviceInfo result;
        public SearchWindow.DeviceInfo Result { get { return result; } }

        /// <summary>
        /// Holds only the searchers still running; its remaining count drives the progress text and
        /// the final status message.
        /// </summary>
        List<SearcherTCP> searchers = new List<SearcherTCP>();
        List<SearchElement> devices = new List<SearchElement>();
        /// <summary>
        /// The single currently selected element, kept so it can be deselected when another one is
        /// selected.
        /// </summary>
        SearchElement selection=null;

        public SearchWindowTCP()
        {
            InitializeComponent();
            result = new SearchWindow.DeviceInfo(null, null, null);
            Background = colors.Windows_Background;
            pbProgress.BorderBrush = colors.Windows_Border;
            pbProgress.Background = colors.Canvas_Background;
            pbProgress.Foreground = colors.Block_Grid_Line1;
            tbContent.Foreground = colors.Block_Foreground;
            if (Settings.Interface == Settings.Interfaces.Ethernet)
            {
                string str = Settings.TCP_IP;
                string[] parts = str.Split('.');
                byte part1 = 0; byte part2 = 0; byte part3 = 0;
                bool part1Ok = parts.Length > 0 && byte.TryParse(parts[0], out part1);
                bool part2Ok = parts.Length > 1 && byte.TryParse(parts[1], out part2);
                bool part3Ok = parts.Length > 2 && byte.TryParse(parts[2], out part3);

                if (part1Ok && part2Ok && part3Ok)
                {
                    // The byte counter stops at 254, so 255 searchers cover host addresses .0
                    // through .254, which matches the "/ 255" total shown in the progress text.
                    for (byte i = 0; i < 255; i++)
                    {
                        var s = new SearcherTCP(Settings.Addres);
                        s.driverTCP.isSearcher = true;
                        searchers.Add(s);
                        s.OnDeviceFound += Searcher_OnDeviceFound;
                        s.OnFinish += Searcher_OnFinish;
                        s.onStart += Searcher_onStart;
                        s.onStop += Searcher_onStop;
                        s.onNeedStop += Searcher_onNeedStop;
                        s.onUnStarted += Searcher_onUnStarted;
                        s.driverTCP.Settings_TCP_IP = part1.ToString() + "." + part2.ToString() + "." + part3.ToString() + "." + i.ToString();
                        s.Start(true, true);
                        s.SetCountReplaces(1);
                    }
                }
                else
                {
                    tbContent.Foreground = colors.Block_Foreground_error;
                    tbContent.Text = "Нераспознаваемый IP-адресс";
                }
            }
        }

        private void StopSearcher(SearcherTCP searcher)
        {
            if (searcher != null) searcher.Stop(true);
        }
        private void ClearSercher(SearcherTCP searcher)
        {
            searcher.OnDeviceFound -= Searcher_OnDeviceFound;
            searcher.OnFinish -= Searcher_OnFinish;
            searcher.onStart -= Searcher_onStart;
            searcher.onStop -= Searcher_onStop;
            searcher.onNeedStop -= Searcher_onNeedStop;
            searcher.onUnStarted -= Searcher_onUnStarted;
            // Removing the searcher from the list is what advances the progress; the messages
            // below are only set once the last searcher has been removed.
            if (searchers.Contains(searcher)) searchers.Remove(searcher);
            searcher = null;
            if (searchers.Count == 0)
            {
                if (devices.Count == 0)
                {
                    tbContent.Foreground = colors.Block_Foreground_error;
                    tbContent.Text = "Устройства не обнаружены";
                }
                else
                {
                    tbContent.Text = "Сканирование завершено";
                }
            }
            else
            {
                // The number of searchers already removed: after 5 of 255 are cleared, this shows
                // "5/ 255".
                tbContent.Text = (255-searchers.Count).ToString() + "/ 255";
            }
        }
        private void dispatcher_onUnStarted(object sender, Exception e)
        {
            var sr = sender as SearcherTCP;

            ClearSercher(sr);
        }
        private void dispatcher_onNeedStop(object sender)
        {
            var sr = sender as SearcherTCP;

            StopSearcher(sr);
        }
        private void dispatcher_onStop(object sender)
        {
            var sr = sender as SearcherTCP;
            ClearSercher(sr);
        }
        private void dispatcher_onStart(object sender)
        {
            var sr = sender as SearcherTCP;
        }
        private void dispatcher_OnFinish(object sender)
        {
            var sr = sender as SearcherTCP;

            StopSearcher(sr);
        }
        private void dispatcher_OnDeviceFound(object sender, string ip, Searcher.ModulTypes type)
        {
            var info = new SearchWindow.DeviceInfo(null, ip, type);
            var se = new SearchElement(info);
            // Elements whose type is 0 are still listed but disabled and get no handlers, so they
            // cannot be selected or chosen.
            if (type != 0)
            {
                se.OnChoosen += Se_OnChoosen;
                se.OnSelected += Se_OnSelected;
            }
            else se.IsEnabled = false;
            devices.Add(se);
            spDevices.Children.Add(se);
        }
        private void Se_OnSelected(object sender)
        {
            // Clearing the previous element keeps at most one element selected at a time.
            if (selection != null) selection.IsSelected = false;
            selection = sender as SearchElement;
        }
        private void Se_OnChoosen(object sender)
        {
            var se = sender as SearchElement;
            var info = se.Info;
            // The chosen element's info is what the caller reads through Result.
            this.DialogResult = true;
            result = info;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Detaches both handlers from every listed element and empties the list, so the
            // elements hold no references back to this window.
            while (devices.Count > 0)
            {
                var se = devices[0];
                se.OnSelected -= Se_OnSelected;
                se.OnChoosen -= Se_OnChoosen;
                devices.RemoveAt(0);
            }
        }
        private void Searcher_onUnStarted(object sender, Exception e)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new ThreadStart(() => { dispatcher_onUnStarted(sender, e); }));
            else dispatcher_onUnStarted(sender, e);
        }

        private void Searcher_onNeedStop(object sender)
        {
            // Unlike the other handlers, this one is not marshalled, because StopSearcher only
            // calls Stop and touches no controls.
            dispatcher_onNeedStop(sender);
        }

        private void Searcher_onStop(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new ThreadStart(() => { dispatcher_onStop(sender); }));
            else dispatcher_onStop(sender);
        }

        private void Searcher_onStart(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new ThreadStart(() => { dispatcher_onStart(sender); }));
            else dispatcher_onStart(sender);
        }

        private void Searcher_OnFinish(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new ThreadStart(() => { dispatcher_OnFinish(sender); }));
            else dispatcher_OnFinish(sender);
        }

        private void Searcher_OnDeviceFound(object sender, string ip, Searcher.ModulTypes type)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new ThreadStart(() => { dispatcher_OnDeviceFound(sender, ip, type); }));
            else dispatcher_OnDeviceFound(sender, ip, type);
        }
        private void tbContent_MouseEnter(object sender, MouseEventArgs e)
        {
        }
    }
}
