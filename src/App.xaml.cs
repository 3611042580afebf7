/*
 * Logs unhandled exceptions from the application domain to a text file, and exposes the current
 * culture's decimal separator alongside a fixed "." separator as shared static strings.
 * Application_Startup subscribes CurrentDomain_UnhandledException to the domain-wide event. The
 * handler then builds a timestamped file under an Errors folder next to the executing assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace BelriZa
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Taken once from the current culture when the class is first used, so a later change of
        /// culture is not reflected here.
        /// </summary>
        public static string ValidSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        public static string WrongSeparator = ".";
        void Application_Startup(object sender, StartupEventArgs e)
        {
            // After this subscription, any exception not caught on any thread reaches the logger
            // below.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Thread aborts and disposed-object exceptions are ignored and leave no error file.
            if ((e.ExceptionObject is ThreadAbortException) || (e.ExceptionObject is ObjectDisposedException)) return;

            //Запись ошибки в файл 
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // Errors is a subfolder of the folder holding the executing assembly, created on first
            // use.
            string error_dir = fi.DirectoryName + "\\Errors";
            if (!Directory.Exists(error_dir)) Directory.CreateDirectory(error_dir);
            // Name pattern is DD.MM.YYYY HH.mm.ss.fff error.txt, with zero padding on each part.
            // Each part reads DateTime.Now separately.
            string error_filename = error_dir + "\\" + DateTime.Now.Day.ToString("00") + "." + DateTime.Now.Month.ToString("00") + "." +
                DateTime.Now.Year.ToString("0000") + " " + DateTime.Now.Hour.ToString("00") + "." + DateTime.Now.Minute.ToString("00") + "." +
                                                           DateTime.Now.Second.ToString("00") + "." + DateTime.Now.Millisecond.ToString("000") + " error.txt";
            List<string> error = new List<string>();
            error.Add("ToString: " + e.ToString());
            error.Add("source: " + (e.ExceptionObject as Exception).Source);
            error.Add("message: " + (e.ExceptionObject as Exception).Message);
            string method = "method: ";
            if ((e.ExceptionObject as Exception).TargetSite != null) method += (e.ExceptionObject as Exception).TargetSite.Name;
            error.Add(method);
            error.Add("trace:");
            error.Add((e.ExceptionObject as Exception).StackTrace);

            // WriteAllLines creates or overwrites the file, one list entry per line.
            File.WriteAllLines(error_filename, error);
        }
    }
}
