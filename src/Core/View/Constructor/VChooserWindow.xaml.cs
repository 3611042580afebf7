/*
 * A modal WPF dialog that walks the user through a two-level menu of device lines and their
 * modules, then reports the pick through Result and SubResult. Every choice funnels into
 * chooser_OnChoosed, whatever its source: a ChooserElement click, the S300Chooser, the public
 * Chose method or the back controls. That handler first unhooks and removes all chooser controls
 * on screen. It then either builds the next menu into the three panels, or fills Result and
 * SubResult and closes with DialogResult true. lastAction remembers which level is shown, so BACK
 * and the back label know where to return. Escape, or going back from the top level, closes the
 * dialog with DialogResult false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using static BelriZa.Core.Model.Devices.Searcher;
using BelriZa.Core.View.S300;

namespace BelriZa.Core.View.Constructor
{
    /// <summary>
    /// Логика взаимодействия для VChooserWindow.xaml
    /// </summary>
    public partial class VChooserWindow : Window
    {
        public event SenderDelegate OnChoosedCNSTR;
        public event SenderDelegate OnChoosedTEST;
        public event SenderDelegate OnChoosedCFG;
        public event SenderDelegate OnChoosedSCAN;
        public event SenderDelegate OnChoosedDEVICE;
        public event SenderDelegate OnChoosedS300;

        /// <summary>
        /// The action that ended the dialog. It stays null when the dialog is cancelled. It is set
        /// to S300 when an S300Chooser reports a ModulTypes value, and otherwise to the chosen leaf
        /// action itself, for example CPU_S100.
        /// </summary>
        public ChooserElement.ChooserActions? Result = null;

        /// <summary>
        /// The concrete module type of the pick. For most leaves it is the ModulTypes member of the
        /// same name, for example POWER3 gives ModulTypes.POWER3. CS maps to ModulTypes.CS1, and
        /// S300 takes whatever ModulTypes value the S300Chooser passed in.
        /// </summary>
        public ModulTypes? SubResult = null;

        /// <summary>
        /// Controls currently placed in spBody1, spBody2 or spBody3. chooser_OnChoosed empties this
        /// list and those panels before building the next level, so the list and the panels hold
        /// the same controls.
        /// </summary>
        private List<IChooser> choosers = new List<IChooser>();
        /// <summary>
        /// The action most recently passed to chooser_OnChoosed, used as the level now on screen.
        /// It starts at ADD to match the constructor's first call and is overwritten on every
        /// choice, including BACK.
        /// </summary>
        ChooserElement.ChooserActions lastAction = ChooserElement.ChooserActions.ADD;

        public VChooserWindow()
        {
            InitializeComponent();
            // Theme brushes are applied before any menu is built. The back label starts dimmed at
            // 0.7 opacity, the same state that Label_MouseLeave restores.
            Background = (Brush)colors.Block_Background;
            tblHeader1.Foreground = (Brush)colors.Windows_Foreground;
            tblHeader2.Foreground = (Brush)colors.Block_Foreground;
            lblBack.Foreground = (Brush)colors.Canvas_Foreground;
            lblBack.Opacity = 0.7;
            lbl1.Foreground = (Brush)colors.Block_Foreground;
            lbl2.Foreground = (Brush)colors.Block_Foreground;
            // Builds the top menu through the common handler; since ADD cannot go back, the back
            // label starts collapsed.
            chooser_OnChoosed(ChooserElement.ChooserActions.ADD);
        }


        /// <summary>
        /// True only for the five second-level menus (S100, S300, CS, CPU, POWER). ADD, BACK_ADD
        /// and every other action give false, which hides the back label on the top menu.
        /// </summary>
        bool IsCanBack(ChooserElement.ChooserActions pla)
        {
            if (pla == ChooserElement.ChooserActions.ADD) return false;

            else if (pla == ChooserElement.ChooserActions.BACK_ADD) return false;
            else if (pla == ChooserElement.ChooserActions.S100) return true;
            else if (pla == ChooserElement.ChooserActions.S300) return true;
            else if (pla == ChooserElement.ChooserActions.CS) return true;
            else if (pla == ChooserElement.ChooserActions.CPU) return true;
            else if (pla== ChooserElement.ChooserActions.POWER) return true;
            return false;
        }
        /// <summary>
        /// Goes back one level from the given level. From any of the five second-level menus it
        /// rebuilds the top menu via BACK_ADD. From anything else, including the top menu itself,
        /// it cancels the dialog. Example: on the POWER menu a right-click calls BACK(POWER), which
        /// calls chooser_OnChoosed(BACK_ADD) and shows the five device lines again.
        /// </summary>
        void BACK(ChooserElement.ChooserActions pla)
        {
            if (pla == ChooserElement.ChooserActions.S100) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
            else if (pla == ChooserElement.ChooserActions.S300) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
            else if (pla == ChooserElement.ChooserActions.CS) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
            else if (pla == ChooserElement.ChooserActions.CPU) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
            else if (pla == ChooserElement.ChooserActions.POWER) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);

            else
            {
                this.DialogResult = false;
                this.Close();
            }

        }

        /// <summary>
        /// Lets a caller drive the dialog by the same path as a click. Chose(S100) shows the nine
        /// S-100 modules, and Chose(POWER2) ends it with SubResult POWER2.
        /// </summary>
        public void Chose(ChooserElement.ChooserActions action)
        {
            chooser_OnChoosed(action);
        }

        /// <summary>
        /// Handles every choice. sender carries the chosen value, not the control that raised it. A
        /// ModulTypes value ends the dialog as an S-300 pick; anything else is unboxed to
        /// ChooserElement.ChooserActions and dispatched in the switch below.
        /// </summary>
        void chooser_OnChoosed(object sender)
        {
            // All shown controls are unhooked and taken off the screen first, so an old menu never
            // stays visible and a removed control can no longer call this handler. Each control is
            // looked up in spBody1, then spBody2, and is otherwise removed from spBody3.
            while (choosers.Count > 0)
            {
                choosers[0].OnChoosed -= chooser_OnChoosed;
                if (spBody1.Children.Contains(choosers[0] as UIElement)) spBody1.Children.Remove(choosers[0] as UIElement);
                else if (spBody2.Children.Contains(choosers[0] as UIElement)) spBody2.Children.Remove(choosers[0] as UIElement);
                else spBody3.Children.Remove(choosers[0] as UIElement);

                choosers.RemoveAt(0);
            }

            // This check must come before the cast to ChooserActions further down. Such a value
            // ends the dialog at once with Result S300 and the reported module as SubResult.
            if (sender is ModulTypes)
            {
                Result = ChooserElement.ChooserActions.S300;
                SubResult = (ModulTypes)sender;
                this.DialogResult = true;
                this.Close();
                return;
            }

            // last keeps the level that was on screen, because a BACK action has to be resolved
            // against it. lastAction is updated before the switch so UpdateBackButton reflects the
            // new level.
            ChooserElement.ChooserActions last = lastAction;
            ChooserElement.ChooserActions current = (ChooserElement.ChooserActions)sender;
            lastAction = current;
            UpdateBackButton();
            switch (current)
            {
                // lastAction is now BACK, so the back label is hidden for a moment. BACK(last)
                // then either rebuilds the top menu, which sets lastAction to BACK_ADD, or closes
                // the dialog when last was already the top level.
                case (ChooserElement.ChooserActions.BACK):
                    {
                        BACK(last);
                    } break;
                // Builds the same five-entry top menu as ADD. It is reached from BACK, so
                // lastAction ends as BACK_ADD and the back label stays hidden.
                case (ChooserElement.ChooserActions.BACK_ADD):
                    {
                        tblHeader2.Text = "Выберите линейку приборов:";
                        ChooserElement e1 = new ChooserElement(ChooserElement.ChooserActions.CS);
                        ChooserElement e2 = new ChooserElement(ChooserElement.ChooserActions.S100);
                        ChooserElement e3 = new ChooserElement(ChooserElement.ChooserActions.S300);
                        ChooserElement e4 = new ChooserElement(ChooserElement.ChooserActions.CPU);
                        ChooserElement e5 = new ChooserElement(ChooserElement.ChooserActions.POWER);
                        choosers.Add(e1);
                        choosers.Add(e2);
                        choosers.Add(e3);
                        choosers.Add(e4);
                        choosers.Add(e5);
                        spBody1.Children.Add(e1);
                        spBody1.Children.Add(e2);
                        spBody1.Children.Add(e3);
                        spBody1.Children.Add(e4);
                        spBody1.Children.Add(e5);
                        e1.OnChoosed += chooser_OnChoosed;
                        e2.OnChoosed += chooser_OnChoosed;
                        e3.OnChoosed += chooser_OnChoosed;
                        e4.OnChoosed += chooser_OnChoosed;
                        e5.OnChoosed += chooser_OnChoosed;
                    } break;
                // Top level: five device lines in spBody1. Each is wired to this handler, so
                // clicking one comes back here with its own action, for example S100 or POWER.
                case (ChooserElement.ChooserActions.ADD):
                    {
                        tblHeader2.Text = "Выберите линейку приборов:";
                        ChooserElement e1 = new ChooserElement(ChooserElement.ChooserActions.CS);
                        ChooserElement e2 = new ChooserElement(ChooserElement.ChooserActions.S100);
                        ChooserElement e3 = new ChooserElement(ChooserElement.ChooserActions.S300);
                        ChooserElement e4 = new ChooserElement(ChooserElement.ChooserActions.CPU);
                        ChooserElement e5 = new ChooserElement(ChooserElement.ChooserActions.POWER);
                        choosers.Add(e1);
                        choosers.Add(e2);
                        choosers.Add(e3);
                        choosers.Add(e4);
                        choosers.Add(e5);
                        spBody1.Children.Add(e1);
                        spBody1.Children.Add(e2);
                        spBody1.Children.Add(e3);
                        spBody1.Children.Add(e4);
                        spBody1.Children.Add(e5);
                        e1.OnChoosed += chooser_OnChoosed;
                        e2.OnChoosed += chooser_OnChoosed;
                        e3.OnChoosed += chooser_OnChoosed;
                        e4.OnChoosed += chooser_OnChoosed;
                        e5.OnChoosed += chooser_OnChoosed;
                    } break;
                // Three CPU variants, all in spBody1, each spaced by a 60-unit margin on every
                // side.
                case (ChooserElement.ChooserActions.CPU):
                    {
                        tblHeader2.Text = "Выберите модуль CPU:";
                        ChooserElement e1 = new ChooserElement(ChooserElement.ChooserActions.CPU_S10);
                        ChooserElement e2 = new ChooserElement(ChooserElement.ChooserActions.CPU_S100);
                        ChooserElement e3 = new ChooserElement(ChooserElement.ChooserActions.CPU_S300);
                        e1.Margin = new Thickness(60);
                        e2.Margin = new Thickness(60);
                        e3.Margin = new Thickness(60);
                        choosers.Add(e1);
                        choosers.Add(e2);
                        choosers.Add(e3);
                        spBody1.Children.Add(e1);
                        spBody1.Children.Add(e2);
                        spBody1.Children.Add(e3);
                        e1.OnChoosed += chooser_OnChoosed;
                        e2.OnChoosed += chooser_OnChoosed;
                        e3.OnChoosed += chooser_OnChoosed;
                    } break;
                // Six power supply units, split three and three between spBody1 and spBody2.
                case (ChooserElement.ChooserActions.POWER):
                    {
                        tblHeader2.Text = "Выберите блок питания:";
                        ChooserElement e1 = new ChooserElement(ChooserElement.ChooserActions.POWER1);
                        ChooserElement e2 = new ChooserElement(ChooserElement.ChooserActions.POWER2);
                        ChooserElement e3 = new ChooserElement(ChooserElement.ChooserActions.POWER3);
                        ChooserElement e4 = new ChooserElement(ChooserElement.ChooserActions.POWER4);
                        ChooserElement e5 = new ChooserElement(ChooserElement.ChooserActions.POWER5);
                        ChooserElement e6 = new ChooserElement(ChooserElement.ChooserActions.POWER6);
                        choosers.Add(e1);
                        choosers.Add(e2);
                        choosers.Add(e3);
                        choosers.Add(e4);
                        choosers.Add(e5);
                        choosers.Add(e6);
                        spBody1.Children.Add(e1);
                        spBody1.Children.Add(e2);
                        spBody1.Children.Add(e3);
                        spBody2.Children.Add(e4);
                        spBody2.Children.Add(e5);
                        spBody2.Children.Add(e6);
                        e1.OnChoosed += chooser_OnChoosed;
                        e2.OnChoosed += chooser_OnChoosed;
                        e3.OnChoosed += chooser_OnChoosed;
                        e4.OnChoosed += chooser_OnChoosed;
                        e5.OnChoosed += chooser_OnChoosed;
                        e6.OnChoosed += chooser_OnChoosed;
                    } break;
                // Nine S-100 modules laid out three per panel in spBody1, spBody2 and spBody3. The
                // -5 bottom margin pulls the entries in each panel closer together.
                case (ChooserElement.ChooserActions.S100):
                    {
                        tblHeader2.Text = "Выберите модуль S-100:";
                        ChooserElement e1 = new ChooserElement(ChooserElement.ChooserActions.S100DI);
                        ChooserElement e2 = new ChooserElement(ChooserElement.ChooserActions.S100DO);
                        ChooserElement e3 = new ChooserElement(ChooserElement.ChooserActions.S100RO);
                        ChooserElement e4 = new ChooserElement(ChooserElement.ChooserActions.S100AI);
                        ChooserElement e5 = new ChooserElement(ChooserElement.ChooserActions.S100AO);
                        ChooserElement e6 = new ChooserElement(ChooserElement.ChooserActions.S100RTD);
                        ChooserElement e7 = new ChooserElement(ChooserElement.ChooserActions.S100TC);
                        ChooserElement e8 = new ChooserElement(ChooserElement.ChooserActions.S100UI);
                        ChooserElement e9 = new ChooserElement(ChooserElement.ChooserActions.S100UAI);
                        e1.Margin = new Thickness(0,0,0,-5);
                        e2.Margin = new Thickness(0, 0, 0, -5);
                        e3.Margin = new Thickness(0, 0, 0, -5);
                        e4.Margin = new Thickness(0, 0, 0, -5);
                        e5.Margin = new Thickness(0, 0, 0, -5);
                        e6.Margin = new Thickness(0, 0, 0, -5);
                        e7.Margin = new Thickness(0, 0, 0, -5);
                        e8.Margin = new Thickness(0, 0, 0, -5);
                        e9.Margin = new Thickness(0, 0, 0, -5);
                        choosers.Add(e1);
                        choosers.Add(e2);
                        choosers.Add(e3);
                        choosers.Add(e4);
                        choosers.Add(e5);
                        choosers.Add(e6);
                        choosers.Add(e7);
                        choosers.Add(e8);
                        choosers.Add(e9);
                        spBody1.Children.Add(e1);
                        spBody1.Children.Add(e2);
                        spBody1.Children.Add(e3);
                        spBody2.Children.Add(e4);
                        spBody2.Children.Add(e5);
                        spBody2.Children.Add(e6);
                        spBody3.Children.Add(e7);
                        spBody3.Children.Add(e8);
                        spBody3.Children.Add(e9);
                        e1.OnChoosed += chooser_OnChoosed;
                        e2.OnChoosed += chooser_OnChoosed;
                        e3.OnChoosed += chooser_OnChoosed;
                        e4.OnChoosed += chooser_OnChoosed;
                        e5.OnChoosed += chooser_OnChoosed;
                        e6.OnChoosed += chooser_OnChoosed;
                        e7.OnChoosed += chooser_OnChoosed;
                        e8.OnChoosed += chooser_OnChoosed;
                        e9.OnChoosed += chooser_OnChoosed;
                    } break;
                // Removes the height limit on row1 so the S300Chooser can take the space it needs.
                // A ModulTypes value it passes to this handler is dealt with by the check at the
                // top.
                case (ChooserElement.ChooserActions.S300):
                    {
                        tblHeader2.Text = "Выберите состав плат:";
                        row1.MaxHeight = double.PositiveInfinity;
                        var e = new S300Chooser();
                        choosers.Add(e);
                        spBody1.Children.Add(e);
                        e.OnChoosed += chooser_OnChoosed;
                    } break;
                // CS has no sub-menu: choosing it on the top menu ends the dialog at once with
                // SubResult CS1.
                case (ChooserElement.ChooserActions.CS):
                    {
                        Result = current;
                        SubResult = ModulTypes.CS1;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                // Leaf choices from here on each set Result to the action itself and SubResult to
                // the matching ModulTypes member, then close with DialogResult true.
                case (ChooserElement.ChooserActions.CPU_S10):
                    {
                        Result = current;
                        SubResult = ModulTypes.CPU_S10;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.CPU_S100):
                    {
                        Result = current;
                        SubResult = ModulTypes.CPU_S100;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.CPU_S300):
                    {
                        Result = current;
                        SubResult = ModulTypes.CPU_S300;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                // Power supply leaves follow the same pattern; POWER1 to POWER6 map one-to-one
                // onto the ModulTypes members of the same names.
                case (ChooserElement.ChooserActions.POWER1):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER1;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.POWER2):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER2;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.POWER3):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER3;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.POWER4):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER4;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.POWER5):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER5;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.POWER6):
                    {
                        Result = current;
                        SubResult = ModulTypes.POWER6;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                // S-100 leaves follow the same pattern. An action with no case in this switch
                // leaves the panels empty, since they were already cleared above.
                case (ChooserElement.ChooserActions.S100AI):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100AI;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100AO):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100AO;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100DI):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100DI;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100DO):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100DO;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100RO):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100RO;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100RTD):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100RTD;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100TC):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100TC;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100UI):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100UI;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                case (ChooserElement.ChooserActions.S100UAI):
                    {
                        Result = current;
                        SubResult = ModulTypes.S100UAI;
                        this.DialogResult = true;
                        this.Close();
                    } break;
                    
            }
            
        }

        /// <summary>
        /// A right-click anywhere on the window steps back through BACK(lastAction). On a
        /// second-level menu it returns to the top menu, and on the top menu it cancels the dialog.
        /// Marking the event handled stops it from routing further.
        /// </summary>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                BACK(lastAction);
                e.Handled = true;
            }
        }



        /// <summary>
        /// Collapsed rather than hidden, so the label takes no layout space on levels where going
        /// back is not offered.
        /// </summary>
        void UpdateBackButton()
        {
            if (IsCanBack(lastAction)) lblBack.Visibility = Visibility.Visible;
            else lblBack.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Hover highlight for the back label: full opacity with the window foreground brush,
        /// undone by Label_MouseLeave.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            lblBack.Foreground = (Brush)colors.Windows_Foreground;
            lblBack.Opacity = 1;

        }

        /// <summary>
        /// Restores the dimmed look set in the constructor.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            lblBack.Foreground = (Brush)colors.Canvas_Foreground;
            lblBack.Opacity = 0.7;

        }

        /// <summary>
        /// A click on the back label does the same as a right-click on the window, resolved against
        /// lastAction.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BACK(lastAction);
        }

        /// <summary>
        /// Escape cancels from any level. Result and SubResult stay null, since any choice that
        /// sets them closes the window at once.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
                e.Handled = true;
                Close();
            }
        }
    }
}
