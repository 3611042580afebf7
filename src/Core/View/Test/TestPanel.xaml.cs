/*
 * Hosts a test tree and a read-only message log. Initialize must be called once after
 * construction: it creates the tree, passes on the tree's back request as this panel's OnBack, and
 * routes the tree's messages into the log. Each message gets a time stamp and is appended on the
 * UI thread, and the log is then scrolled to the end.
 */
using BelriZa.Core.Model;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelriZa.Core.View.Test {
  /// <summary>
  /// Interaction logic for TestPanel.xaml
  /// </summary>
  public partial class TestPanel : UserControl {
    private MainWindow OwnerWindow;

    public event SenderDelegate OnBack;

    public TestPanel() {
      InitializeComponent();
      loadColors();
    }

    /// <summary>
    /// Builds the tree here, not in the constructor, because the tree needs the main window.
    /// </summary>
    public void Initialize(MainWindow ownerWindow) {
      OwnerWindow = ownerWindow;

      TestTree tree = new TestTree(ownerWindow);
      tree.OnBack += Tree_OnBack;
      tree.OnMessage += Tree_OnMessage;
      spList.Children.Add(tree);

      MakeMessage("Программа запущена\r\n");
    }

    /// <summary>
    /// Passes the request on with this panel, not the tree, as the sender.
    /// </summary>
    private void Tree_OnBack(object sender) {
      if (OnBack != null)
        OnBack.Invoke(this);
    }

    /// <summary>
    /// Делегат обработки сообщений о работе тестовых компонентов (модуль)
    /// </summary>
    /// <param name="sender">Генератор события</param>
    /// <param name="message">Текст сообщения</param>
    private void Tree_OnMessage(object sender, string message) {
      // Tree messages can arrive from worker threads, so they are queued on the dispatcher before
      // the log is touched.
      if (!this.Dispatcher.CheckAccess()) {
        this.Dispatcher.BeginInvoke(new ThreadStart(delegate {
          MakeMessage(message);
        }));
      } else {
        MakeMessage(message);
      }
    }

    /// <summary>
    /// Выводит без вариаций сообщение в окно сообщений
    /// </summary>
    /// <param name="text">Сообщение</param>
    private void MakeMessage(string text) {
      // A null or empty message adds a blank line without a time stamp.
      if (string.IsNullOrEmpty(text)) {
        tbLog.Text += "\r\n";
        tbLog.ScrollToEnd();
        svLog.ScrollToBottom();
      } else {
        // For example, "Started" at 9:05:03 is added as "[09:05:03] - Started" plus a line break.
        string result = GetCurrentTime() + " - " + text + "\r\n";
        tbLog.Text += result;
        tbLog.ScrollToEnd();
        svLog.ScrollToBottom();
      }
    }

    /// <summary>
    /// Formats the local time as a bracketed, zero-padded 24-hour time.
    /// </summary>
    private string GetCurrentTime() {
      StringBuilder sb = new StringBuilder();
      sb.Append("[");
      sb.Append(DateTime.Now.Hour.ToString("00"));
      sb.Append(":");
      sb.Append(DateTime.Now.Minute.ToString("00"));
      sb.Append(":");
      sb.Append(DateTime.Now.Second.ToString("00"));
      sb.Append("]");
      return sb.ToString();
    }

    private void loadColors() {
      this.Background = Brushes.Transparent;
      gst_v.Background = colors.Canvas_Background;
      tbLog.Background = colors.Block_Background;
      tbLog.Foreground = colors.Block_Foreground;
      // Read-only but with a visible caret, so the log can be selected and copied but not edited.
      tbLog.IsReadOnly = true;
      tbLog.IsReadOnlyCaretVisible = true;
    }
  }
}
