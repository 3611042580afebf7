/*
 * Runs an external uploader to write a .hex firmware image to a device. The constructor looks for
 * epruploader.exe in a "firmware" folder beside the executing assembly and, if it is found,
 * preselects the newest .hex file there. Browse can replace that choice. The program_exist and
 * hex_exist flags decide whether Start does anything. Start runs process on a background Task with
 * arguments taken from Settings for RS-485 (RTU) or TCP, and disables the window until the
 * uploader exits. The result is then passed back through the Dispatcher, and after a success the
 * same button closes the dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Threading;
using System.Diagnostics;

namespace BelriZa.Core.View.S300
{
    /// <summary>
    /// Логика взаимодействия для WindowWriteFirmware.xaml
    /// </summary>
    public partial class WindowWriteFirmware : Window
    {
        /// <summary>
        /// Set in the constructor. It is both the uploader's folder and the browse dialog's
        /// starting folder.
        /// </summary>
        string fulldir = "";
        string subdir = "firmware";
        private bool program_exist = true;
        private bool hex_exist = false;
        private string hex_name = "";

        /// <summary>
        /// Switches Start from launching the uploader to closing the window. Only a zero exit code
        /// sets it.
        /// </summary>
        private bool isFinish = false;
        public WindowWriteFirmware()
        {
            InitializeComponent();
            loadColors();
            
            // The folder of the running assembly plus "\firmware" gives fulldir, for example
            // "dir\firmware".
            FileInfo info = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string dir = info.DirectoryName;
            fulldir = dir + "\\" + subdir;

            // проверяем наличие файла 
            if (!isexist(fulldir, "epruploader.exe"))
            {
                // Without the uploader, both buttons are disabled and program_exist is false, so
                // Start returns at once.
                tbl_error.Text = "Загрузчик не найден!";
                tbl_error.Visibility = Visibility.Visible;
                tbl_error.Foreground = colors.Block_Foreground_error;
                this.btnBrowse.IsEnabled = false;
                btnStart.IsEnabled = false;
                program_exist = false;
            }
            else
            {
                program_exist = true;
                // проверка файла прошивки в папке
                DirectoryInfo dinfo = new DirectoryInfo(fulldir);
                // Only .hex files directly in the folder are considered, not those in subfolders.
                FileInfo[] Files = dinfo.GetFiles("*.hex", SearchOption.TopDirectoryOnly);
                if (Files.Length != 0)
                {
                    // берем последний созданный 
                    FileInfo fileinfo = Files.OrderBy(x => x.CreationTime).Last();
                    tbl_error.Text = "";
                    tbl_error.Visibility = Visibility.Hidden;
                    tbl_filename.Text = fileinfo.Name;

                    btnStart.IsEnabled = true;

                    hex_exist = true;
                    hex_name = fileinfo.FullName;
                }
                else
                {
                    tbl_error.Text = "Прошивка не найдена!";
                    tbl_error.Visibility = Visibility.Visible;
                    tbl_error.Foreground = colors.Block_Foreground_error;

                    btnStart.IsEnabled = false;
                    hex_exist = false;
                }
            }
        }

        // проверяем файл программы
        private bool isexist(string directory, string filename)
        {
            // Any exception while building or checking the path is treated as a missing file.
            try
            {
                string path = directory + "\\" + filename; // полный путь
                if (File.Exists(path)) return true;
                else return false;

            }
            catch
            {
                return false;
            }
        }


        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".hex";
            dialog.Filter = "hex-file |*.hex";
            dialog.InitialDirectory = fulldir;

            // Cancelling the dialog also lands in the else branch. It clears an earlier valid
            // choice by setting hex_exist to false, which disables Start.
            if (dialog.ShowDialog() == true && !String.IsNullOrEmpty(dialog.FileName))
            {
                FileInfo info1 = new FileInfo(dialog.FileName);

                tbl_error.Text = "";
                tbl_error.Visibility = Visibility.Hidden;
                tbl_filename.Text = info1.Name;

                btnStart.IsEnabled = true;

                hex_exist = true;
                hex_name = info1.FullName;
            }
            else
            {
                tbl_error.Text = "Прошивка не найдена!";
                tbl_error.Visibility = Visibility.Visible;
                tbl_error.Foreground = colors.Block_Foreground_error;

                btnStart.IsEnabled = false;
                hex_exist = false;
            }
        }

        private void loadColors()
        {
            this.Background = colors.Windows_Background;
            this.Foreground = colors.Windows_Foreground;
            tbl_error.Foreground = colors.Block_Foreground;
            
            this.btnStart.Background = colors.Canvas_Background;
            this.btnStart.Foreground = colors.Block_Foreground;
            this.btnStart.BorderBrush = colors.Block_Border;

            this.btnBrowse.Background = colors.Canvas_Background;
            this.btnBrowse.Foreground = colors.Block_Foreground;
            this.btnBrowse.BorderBrush = colors.Block_Border;

        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Both the uploader and a chosen image are required, so this guards against clicks
            // while either is missing.
            if (!hex_exist || !program_exist) return;
            if (isFinish)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                // Disabling the whole window blocks a second click while the uploader runs. The
                // Dispatcher callback in process re-enables it.
                this.IsEnabled = false;
                tbl_error.Text = "Выполнение...";
                tbl_error.Visibility = Visibility.Visible;
                tbl_error.Foreground = colors.Windows_Foreground;
                // The Task runs process on the thread pool, so waiting for the uploader does not
                // freeze the UI.
                Task t = new Task(process);
                t.Start();
            }
        }

        private void process()
        {
            Process p;
            if(Settings.Interface == Settings.Interfaces.RS_485)
            {
                // RS-485 gives "--protocol rtu --address PortName --baudrate BaudRate --unit_id
                // Addres --file "hex_name"". The TCP variant has no baudrate. The file path is
                // quoted so spaces in it survive.
                p = Process.Start(fulldir + "\\epruploader.exe", "--protocol rtu --address " + Settings.PortName +
             " --baudrate " + Settings.BaudRate.ToString() + " --unit_id " + Settings.Addres.ToString() + " --file \"" + hex_name + "\"");
            }
            else
            {
                p = Process.Start(fulldir + "\\epruploader.exe", "--protocol tcp --address " + Settings.TCP_IP + " --unit_id "+ Settings.Addres.ToString() + " --file \"" + hex_name + "\"");
            }
            
            // Blocks the pool thread until the uploader ends. Any nonzero exit code counts as
            // failure.
            p.WaitForExit();
            int ExitCode = p.ExitCode;

            bool err = ExitCode != 0 ? true : false;

            // This code runs off the UI thread, so control updates are queued to the Dispatcher.
            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
            {
                if (err)
                {
                    // isFinish stays false after a failure, so the next click runs the uploader
                    // again with the same file.
                    btnStart.Content = "Повторить";
                    tbl_error.Text = "Ошибка!";
                    tbl_error.Foreground = colors.Block_Foreground_error;
                }
                else
                {
                    // After a success, Browse is locked and the next Start click closes the window
                    // with DialogResult true.
                    isFinish = true;
                    btnBrowse.IsEnabled = false;
                    btnStart.Content = "Завершить";
                    tbl_error.Text = "Прошивка успешно записана.";
                    tbl_error.Foreground = colors.Block_Foreground_good;
                }
                this.IsEnabled = true;
            }
                ));


        }

        /// <summary>
        /// Disabled buttons are dimmed to 0.6 opacity.
        /// </summary>
        private void btnBrowse_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Button).Opacity = (sender as Button).IsEnabled ? 1 : 0.6;
        }
    }
}
