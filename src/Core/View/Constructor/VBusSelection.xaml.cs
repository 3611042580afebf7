/*
 * A WPF user control that shows a caption inside a set of frames coloured from the shared palette.
 * It consumes its own mouse-down clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// Прототип управляющего элемента перезаписи модулей для конструктора
    /// </summary>
    public partial class VBusSelection: UserControl
    {

        /// <summary>
        /// Конструктор
        /// </summary>
        public VBusSelection()
        {
            InitializeComponent();
            // The named frames and text block exist only after InitializeComponent, so the palette
            // is applied after it. Three frames take the window foreground brush and two take the
            // canvas brush.
            this.Background = colors.Block_Background_selected;
            brd1.BorderBrush = colors.Windows_Foreground;
            brd2.BorderBrush = colors.Windows_Foreground;
            brd3.BorderBrush = colors.Windows_Foreground;
            brd4.BorderBrush = colors.Canvas_Background;
            brd5.BorderBrush = colors.Canvas_Background;
            tbl.Background = colors.Block_Background_selected;
            tbl.Foreground = colors.Windows_Background;
        }
        /// <summary>
        /// Установка подписи
        /// </summary>
        /// <param name="text">Текст подписи</param>
        public void SetText(string text)
        {
            // The caption is the only content that changes after construction.
            tbl.Text = text;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the routed event as handled stops MouseDown from bubbling to the parent
            // elements that contain this control.
            e.Handled = true;
        }
    }
}
