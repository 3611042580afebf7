/*
 * Builds one clickable tile for a chooser menu: the constructor turns a ChooserActions value into
 * a caption, an optional tooltip and an icon from the component's embedded resources. Mouse enter
 * and leave enlarge or restore the icon and switch between two colour schemes. A mouse press
 * raises OnChoosed: the left button sends the action the tile was built with, and the right button
 * sends BACK. The tile stores no other state, so the value passed to the constructor decides both
 * what it shows and what it reports.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BelriZa.Core.View
{
    public partial class ChooserElement : UserControl, IChooser
    {
        /// <summary>
        /// Each value is both a display choice for the constructor's switch and the payload handed
        /// to OnChoosed, so a new value needs its own case below or it shows only the XAML
        /// defaults.
        /// </summary>
        public enum ChooserActions
        {
            ADD,
            /// <summary>
            /// The numbered CS, CPU_ and POWER values are variants of one family. They share that
            /// family's icon and differ only in caption, for example POWER3 shows "150 W".
            /// </summary>
            CS, CS1, CS2, CS3, CS4,
            S100, S100DI, S100DO, S100RO, S100AI, S100UI, S100UAI, S100AO, S100TC, S100RTD,
            CPU, CPU_S10, CPU_S100, CPU_S300,
            POWER, POWER1, POWER2, POWER3, POWER4, POWER5, POWER6,
            S300,
            /// <summary>
            /// BACK_ADD and BACK_START look the same on screen. They differ only in the value
            /// reported on a left click, so a listener can tell which screen to return to.
            /// </summary>
            SCAN, BACK_ADD, BACK_START,
            CFG, TEST,
            CNSTR,
            /// <summary>
            /// BACK has no case in the constructor. In this class it is raised only by a right
            /// click on any tile.
            /// </summary>
            BACK
        }
        /// <summary>
        /// Raised from the mouse-down handler with a ChooserActions value, never from the
        /// constructor, so a subscriber added after construction still gets every click.
        /// </summary>
        public event SenderDelegate OnChoosed;

        /// <summary>
        /// Chains to the two-argument constructor with an empty appendix, so all setup happens in
        /// one place.
        /// </summary>
        public ChooserElement(ChooserActions _action)
            : this(_action, "")
        {
        }
        /// <summary>
        /// The ADD initializer is replaced in the constructor before any handler can run. It
        /// matters only if that assignment is removed.
        /// </summary>
        private ChooserActions action = ChooserActions.ADD;
        public ChooserElement(ChooserActions _action, string appendix)
        {
            // InitializeComponent must run first: imgImage and tblText are created by the XAML and
            // would be null before this call.
            InitializeComponent();
            action = _action;
            // The 0.8 opacity and Block_ colours set here are the resting look.
            // UserControl_MouseLeave restores the same values, so the two places must be changed
            // together.
            imgImage.Opacity = 0.8;
            this.Background = colors.Block_Background;
            tblText.Foreground = colors.Block_Foreground;
            // Each case sets the caption, in most cases the tooltip, and the icon URI. Cases that
            // do not assign ToolTip leave whatever value the XAML gives it.
            switch (action)
            {
                // A null ToolTip removes the tooltip entirely. With an empty string, WPF would
                // still show an empty popup.
                case ChooserActions.BACK_ADD:
                    tblText.Text = "Назад";
                    this.ToolTip = null;
                    // Relative pack URIs of the form /assembly;component/path resolve to resources
                    // compiled into that assembly. Renaming the assembly or moving the icon breaks
                    // the image at run time, not at compile time.
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_BACK.png", UriKind.Relative));
                    break;
                case ChooserActions.BACK_START:
                    tblText.Text = "Назад";
                    this.ToolTip = null;
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_BACK.png", UriKind.Relative));
                    break;
                // ADD is the field's default, but it still needs this case because the switch runs
                // on the value actually passed in.
                case ChooserActions.ADD:
                    tblText.Text = "Оффлайн режим...";
                    this.ToolTip = "Инициализирует работу с выбранным устройством.\r\nПри корректной настройке порта вы можете подключится к нему позже.";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_ADD.png", UriKind.Relative));
                    break;
                case ChooserActions.CS:
                    tblText.Text = "CS-A";
                    this.ToolTip = "Преобразователь сигналов, барьер искрозащиты";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CS.png", UriKind.Relative));
                    break;
                case ChooserActions.CS1:
                    tblText.Text = "CS-A ver <= 1.0.3.13";
                    this.ToolTip = "Преобразователь сигналов, барьер искрозащиты";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CS.png", UriKind.Relative));
                    break;
                case ChooserActions.CS2:
                    tblText.Text = "CS-A ver > 1.0.3.13";
                    this.ToolTip = "Преобразователь сигналов, барьер искрозащиты";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CS.png", UriKind.Relative));
                    break;
                case ChooserActions.CS3:
                    tblText.Text = "CS-A c активным токовым входом";
                    this.ToolTip = "Преобразователь сигналов, барьер искрозащиты";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CS.png", UriKind.Relative));
                    break;
                case ChooserActions.CS4:
                    tblText.Text = "CS-A без активного токового входа";
                    this.ToolTip = "Преобразователь сигналов, барьер искрозащиты";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CS.png", UriKind.Relative));
                    break;
                // These CPU variants, like POWER1 to POWER6 below, set only the caption and icon,
                // not the tooltip.
                case ChooserActions.CPU:
                    tblText.Text = "Модуль CPU";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CPU.png", UriKind.Relative));
                    break;
                case ChooserActions.CPU_S10:
                    tblText.Text = "Модуль Simbi-10";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CPU.png", UriKind.Relative));
                    break;
                case ChooserActions.CPU_S100:
                    tblText.Text = "Модуль S100-CPU";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CPU.png", UriKind.Relative));
                    break;
                case ChooserActions.CPU_S300:
                    tblText.Text = "Модуль S300-CPU";
                    this.ToolTip = "Модуль центрального процессора линейки S300";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CPU.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER:
                    tblText.Text = "Блок питания";
                    this.ToolTip = "Модуль центрального процессора";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER1:
                    tblText.Text = "75 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER2:
                    tblText.Text = "120 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER3:
                    tblText.Text = "150 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER4:
                    tblText.Text = "240 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER5:
                    tblText.Text = "480 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                case ChooserActions.POWER6:
                    tblText.Text = "960 W";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_POWER.png", UriKind.Relative));
                    break;
                // S100 and S300 are group entries with their own icons. The S100 module cases
                // below reuse the S100 icon and differ only in caption and tooltip.
                case ChooserActions.S100:
                    tblText.Text = "Модули S-100...";
                    this.ToolTip = "Линейка модулей S-100";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S300:
                    tblText.Text = "Модули S-300...";
                    this.ToolTip = "Линейка модулей S-300";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S300.png", UriKind.Relative));
                    break;
                case ChooserActions.S100DI:
                    tblText.Text = "S-100-DI16";
                    this.ToolTip = "Модуль дискретных входов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100DO:
                    tblText.Text = "S-100-DO16";
                    this.ToolTip = "Модуль дискретных выходов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100RO:
                    tblText.Text = "S-100-RO8";
                    this.ToolTip = "Модуль релейных выходов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100AI:
                    tblText.Text = "S-100-AI6";
                    this.ToolTip = "Модуль аналоговых входов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100UI:
                    tblText.Text = "S-100-UI4";
                    this.ToolTip = "Модуль универсальных аналоговых входов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100UAI:
                    tblText.Text = "S-100-UAI4";
                    this.ToolTip = "Модуль универсальных аналоговых активных входов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100AO:
                    tblText.Text = "S-100-AO4";
                    this.ToolTip = "Модуль аналоговых выходов";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100TC:
                    tblText.Text = "S-100-TC8";
                    this.ToolTip = "Модуль входов сигналов термопар";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                case ChooserActions.S100RTD:
                    tblText.Text = "S-100-RTD6";
                    this.ToolTip = "Модуль входов сигналов термосопротивления";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_S100.png", UriKind.Relative));
                    break;
                // SCAN, TEST, CFG and CNSTR are menu commands rather than device types. What each
                // one does is decided by whoever handles OnChoosed.
                case ChooserActions.SCAN:
                    tblText.Text = "Поиск устройств...";
                    this.ToolTip = "Сканирует RS-шину порта с выбранными настройками.";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_SEARCH.png", UriKind.Relative));
                    break;
                case ChooserActions.TEST:
                    tblText.Text = "Тест связи";
                    this.ToolTip = "Открывает окно проверки линии связи.";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_TEST.png", UriKind.Relative));
                    break;
                case ChooserActions.CFG:
                    tblText.Text = "Конфигурация";
                    this.ToolTip = null;
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CFG.png", UriKind.Relative));
                    break;
                case ChooserActions.CNSTR:
                    tblText.Text = "Конструктор";
                    this.ToolTip = "Открывает окно конструктора.";
                    imgImage.Source = new BitmapImage(new Uri(@"/SolviRex;component/Icons/MM_CNSTR.png", UriKind.Relative));
                    break;
            }
        }

        /// <summary>
        /// Hover feedback: the icon grows and the caption switches to the window foreground colour.
        /// Nothing here changes the action or raises an event.
        /// </summary>
        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The image moves from cell (2,2) spanning 3×3 to cell (1,1) spanning 5×5. It grows by
            // one grid track on every side while staying centred, provided the XAML grid has at
            // least 7 rows and columns.
            Grid.SetRow(imgImage, 1); Grid.SetColumn(imgImage, 1);
            Grid.SetRowSpan(imgImage, 5); Grid.SetColumnSpan(imgImage, 5);
            // Full opacity marks the hovered tile, compared with the 0.8 set at rest.
            imgImage.Opacity = 1;
            tblText.Foreground = colors.Windows_Foreground;
        }

        /// <summary>
        /// Undoes UserControl_MouseEnter exactly, returning to the state the constructor set up.
        /// </summary>
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Cell (2,2) spanning 3×3 must match the XAML's initial placement. Otherwise the first
            // hover and leave would leave the icon in a different place than at startup.
            Grid.SetRow(imgImage, 2); Grid.SetColumn(imgImage, 2);
            Grid.SetRowSpan(imgImage, 3); Grid.SetColumnSpan(imgImage, 3);
            imgImage.Opacity = 0.8;
            tblText.Foreground = colors.Block_Foreground;
        }

        /// <summary>
        /// Raises OnChoosed from the press, not the release, so the choice fires as soon as a
        /// button goes down.
        /// </summary>
        private void UserControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the left and right buttons are handled. Middle and extra buttons fall through
            // with no event and are not marked handled.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            { // Нажатие левой кнопки мышью
                // The null check avoids a NullReferenceException when no one has subscribed. The
                // left click is not marked handled, so the press keeps bubbling to parent
                // elements.
                if (OnChoosed != null)
                    OnChoosed(action);
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            { // Нажатие правой кнопки мышью
                // The right button always reports BACK, whatever action this tile was built with.
                // Any tile therefore doubles as a back control.
                if (OnChoosed != null)
                    OnChoosed(ChooserActions.BACK);
                // Marking the right click handled stops it from bubbling to parent elements.
                e.Handled = true;
            }
        }

    }

}
