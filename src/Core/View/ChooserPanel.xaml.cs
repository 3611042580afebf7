/*
 * Drives a multi-level menu of choice tiles, plus an icon that refreshes and launches an external
 * updater program. chooser_OnChoosed is the single entry point for tile clicks, Chose calls and
 * back requests. It first tears down the current tiles, then either builds the next level (start
 * actions, device lines, module lists, the S300 board composer) or raises one of the public events
 * for a final choice. lastAction holds the level currently shown, and IsCanBack, BACK and
 * UpdateBackButton read it to decide whether back is possible and where it leads. Update runs on
 * the UI thread: it fetches a version string, may replace the updater file, then starts the
 * updater and leaves a background thread watching it, so a second launch is refused while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.IO;
using System.Reflection;
using static BelriZa.Core.Model.Devices.Searcher;


namespace BelriZa.Core.View
{
	/// <summary>
	/// Логика взаимодействия для ChooserPanel.xaml
	/// </summary>
	public partial class ChooserPanel : UserControl
	{
		/// <summary>
		/// Событие, вызываемое при выборе действия CNSTR.
		/// </summary>
		public event SenderDelegate OnChoosedCNSTR;
		/// <summary>
		/// Событие, вызываемое при выборе действия TEST.
		/// </summary>
		public event SenderDelegate OnChoosedTEST;
		/// <summary>
		/// Событие, вызываемое при выборе действия CFG.
		/// </summary>
		public event SenderDelegate OnChoosedCFG;
		/// <summary>
		/// Событие, вызываемое при выборе действия SCAN.
		/// </summary>
		public event SenderDelegate OnChoosedSCAN;
		/// <summary>
		/// Событие, вызываемое при выборе любого модуля.
		/// </summary>
		public event SenderDelegate OnChoosedDEVICE;
		/// <summary>
		/// Событие, вызываемое при выборе действия S300.
		/// </summary>
		public event SenderDelegate OnChoosedS300;
		/// <summary>
		/// Контроллер над элементами-выбирателями.
		/// </summary>
		private List<IChooser> choosers = new List<IChooser>();
		/// <summary>
		/// Последнее совершённое на этой панеле действие.
		/// </summary>
		private ChooserElement.ChooserActions lastAction = ChooserElement.ChooserActions.BACK_START;
		/// <summary>
		/// Процесс открытия обновлятора.
		/// </summary>
		private Process evsabexUpdaterProcess = null;
		/// <summary>
		/// Поток ожидания перезагрузки конфигуратора.
		/// </summary>
		private Thread tdUpdater = null;

		/// <summary>
		/// Applies theme brushes from colors and hides the update icon in factory mode. It then
		/// builds the start level; lastAction already equals BACK_START, so the back label ends up
		/// hidden.
		/// </summary>
		public ChooserPanel()
		{
			InitializeComponent();

			Background = (Brush)colors.Block_Background;
			tblHeader1.Foreground = (Brush)colors.Windows_Foreground;
			tblHeader2.Foreground = (Brush)colors.Block_Foreground;
			lblBack.Foreground = (Brush)colors.Canvas_Foreground;
			lblBack.Opacity = 0.7;
			lbl1.Foreground = (Brush)colors.Block_Foreground;
			lbl2.Foreground = (Brush)colors.Block_Foreground;
			if (Settings.IsFactory) micon_update.Visibility = Visibility.Hidden;
			chooser_OnChoosed(ChooserElement.ChooserActions.BACK_START);
		}

		/// <summary>
		/// True only for levels that have a parent: ADD and BACK_ADD (the device-line choice) and
		/// S100, S300 and CS (module levels). Every other action, including BACK_START and the
		/// final choices, has nothing to go back to.
		/// </summary>
		private bool IsCanBack(ChooserElement.ChooserActions pla)
		{
			if (pla == ChooserElement.ChooserActions.ADD) return true;
			else if (pla == ChooserElement.ChooserActions.BACK_ADD) return true;
			else if (pla == ChooserElement.ChooserActions.S100) return true;
			else if (pla == ChooserElement.ChooserActions.S300) return true;
			else if (pla == ChooserElement.ChooserActions.CS) return true;
			else return false;
		}

		/// <summary>
		/// Maps a level to its parent and rebuilds that parent through chooser_OnChoosed. ADD and
		/// BACK_ADD return to BACK_START, while S100, S300 and CS return to BACK_ADD. Any other
		/// value does nothing.
		/// </summary>
		private void BACK(ChooserElement.ChooserActions pla)
		{
			if (pla == ChooserElement.ChooserActions.ADD) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_START);
			else if (pla == ChooserElement.ChooserActions.BACK_ADD) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_START);
			else if (pla == ChooserElement.ChooserActions.S100) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
			else if (pla == ChooserElement.ChooserActions.S300) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
			else if (pla == ChooserElement.ChooserActions.CS) chooser_OnChoosed(ChooserElement.ChooserActions.BACK_ADD);
		}

		/// <summary>
		/// Lets outside code jump straight to a level or fire a choice, taking the same path as a
		/// tile click.
		/// </summary>
		public void Chose(ChooserElement.ChooserActions action)
		{
			chooser_OnChoosed(action);
		}

		/// <summary>
		/// Обработчик клика по любому выбирателю.
		/// </summary>
		/// <param name="sender"></param>
		private void chooser_OnChoosed(object sender)
		{
			// A BACK request is dropped when the shown level has no parent. Returning here, before
			// the teardown below, keeps the current tiles on screen.
			if (sender is ChooserElement.ChooserActions)
			{
				if ((ChooserElement.ChooserActions)sender == ChooserElement.ChooserActions.BACK)
				{
					if (!IsCanBack(lastAction)) return;
				}
			}
			// Detaches the handler and removes every current tile from whichever of the three
			// panels holds it, so each level starts from empty panels. Without the unsubscribe, a
			// removed tile could still call back into this handler.
			while (choosers.Count > 0)
			{
				choosers[0].OnChoosed -= chooser_OnChoosed;
				if (spBody1.Children.Contains(choosers[0] as UIElement)) spBody1.Children.Remove(choosers[0] as UIElement);
				else if (spBody2.Children.Contains(choosers[0] as UIElement)) spBody2.Children.Remove(choosers[0] as UIElement);
				else spBody3.Children.Remove(choosers[0] as UIElement);
				choosers.RemoveAt(0);
			}

			// A ModulTypes value is passed on to OnChoosedS300 and lastAction is left as it was,
			// so back navigation still treats the S300 level as current.
			if (sender is ModulTypes)
			{
				if (OnChoosedS300 != null) OnChoosedS300((ModulTypes)(object)sender);
			}
			else
			{
				// The previous level is saved before lastAction is overwritten, because BACK needs
				// it to find the parent. Example: while S100 is shown a BACK arrives. lastAction
				// briefly becomes BACK, which hides the back label. BACK(S100) then recurses with
				// BACK_ADD, which rebuilds the device-line level and sets lastAction to BACK_ADD.
				ChooserElement.ChooserActions prevLastAction = lastAction;
				lastAction = (ChooserElement.ChooserActions)sender;
				UpdateBackButton();

				// Level actions fill the panels with new tiles wired back to this handler. Final
				// actions (CFG, TEST, CNSTR, SCAN and each module) raise their event and leave the
				// panels empty until another level is chosen.
				switch ((ChooserElement.ChooserActions)sender)
				{
					case ChooserElement.ChooserActions.BACK:
					{
						BACK(prevLastAction);
						break;
					}
					case ChooserElement.ChooserActions.BACK_START:
					{
						tblHeader2.Text = "Выберите действие:";

						// The start level puts five tiles into spBody1 in this order.
						ChooserElement add = new ChooserElement(ChooserElement.ChooserActions.ADD);
						ChooserElement scan = new ChooserElement(ChooserElement.ChooserActions.SCAN);
						ChooserElement cfg = new ChooserElement(ChooserElement.ChooserActions.CFG);
						ChooserElement test = new ChooserElement(ChooserElement.ChooserActions.TEST);
						ChooserElement cnstr = new ChooserElement(ChooserElement.ChooserActions.CNSTR);
						choosers.Add(add); choosers.Add(scan); choosers.Add(cfg); choosers.Add(test); choosers.Add(cnstr);
						spBody1.Children.Add(add); spBody1.Children.Add(scan); spBody1.Children.Add(cfg); spBody1.Children.Add(test); spBody1.Children.Add(cnstr);
						add.OnChoosed += chooser_OnChoosed;
						scan.OnChoosed += chooser_OnChoosed;
						cfg.OnChoosed += chooser_OnChoosed;
						test.OnChoosed += chooser_OnChoosed;
						cnstr.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.CFG:
					{
						// Action events pass the panel itself as the sender.
						if (OnChoosedCFG != null) OnChoosedCFG(this);
						break;
					}
					case ChooserElement.ChooserActions.TEST:
					{
						if (OnChoosedTEST != null) OnChoosedTEST(this);
						break;
					}
					case ChooserElement.ChooserActions.CNSTR:
					{
						if (OnChoosedCNSTR != null) OnChoosedCNSTR(this);
						break;
					}
					case ChooserElement.ChooserActions.SCAN:
					{
						if (OnChoosedSCAN != null) OnChoosedSCAN(this);
						break;
					}
					// BACK_ADD builds the same device-line level as ADD, and IsCanBack and BACK
					// treat the two the same way.
					case ChooserElement.ChooserActions.BACK_ADD:
					{
						tblHeader2.Text = "Выберите линейку приборов:";

						ChooserElement cs = new ChooserElement(ChooserElement.ChooserActions.CS);
						ChooserElement s100 = new ChooserElement(ChooserElement.ChooserActions.S100);
						ChooserElement s300 = new ChooserElement(ChooserElement.ChooserActions.S300);
						choosers.Add(cs);
						choosers.Add(s100);
						choosers.Add(s300);
						spBody1.Children.Add(cs);
						spBody1.Children.Add(s100);
						spBody1.Children.Add(s300);
						cs.OnChoosed += chooser_OnChoosed;
						s100.OnChoosed += chooser_OnChoosed;
						s300.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.ADD:
					{
						tblHeader2.Text = "Выберите линейку приборов:";

						ChooserElement cs = new ChooserElement(ChooserElement.ChooserActions.CS);
						ChooserElement s100 = new ChooserElement(ChooserElement.ChooserActions.S100);
						ChooserElement s300 = new ChooserElement(ChooserElement.ChooserActions.S300);
						choosers.Add(cs);
						choosers.Add(s100);
						choosers.Add(s300);
						spBody1.Children.Add(cs);
						spBody1.Children.Add(s100);
						spBody1.Children.Add(s300);
						cs.OnChoosed += chooser_OnChoosed;
						s100.OnChoosed += chooser_OnChoosed;
						s300.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.CS:
					{
						tblHeader2.Text = "Выберите модуль CS-A:";

						ChooserElement cs1 = new ChooserElement(ChooserElement.ChooserActions.CS1);
						ChooserElement cs2 = new ChooserElement(ChooserElement.ChooserActions.CS2);
						cs1.Margin = new Thickness(60);
						cs2.Margin = new Thickness(60);
						choosers.Add(cs1);
						choosers.Add(cs2);
						spBody1.Children.Add(cs1);
						spBody1.Children.Add(cs2);
						cs1.OnChoosed += chooser_OnChoosed;
						cs2.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.CS1:
					{
						// Module choices forward the action value rather than the panel, so
						// subscribers can tell which module was picked.
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.CS2:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100:
					{
						tblHeader2.Text = "Выберите модуль S-100:";

						ChooserElement s100di = new ChooserElement(ChooserElement.ChooserActions.S100DI);
						ChooserElement s100do = new ChooserElement(ChooserElement.ChooserActions.S100DO);
						ChooserElement s100ro = new ChooserElement(ChooserElement.ChooserActions.S100RO);
						ChooserElement s100ai = new ChooserElement(ChooserElement.ChooserActions.S100AI);
						ChooserElement s100ao = new ChooserElement(ChooserElement.ChooserActions.S100AO);
						ChooserElement s100rtd = new ChooserElement(ChooserElement.ChooserActions.S100RTD);
						ChooserElement s100tc = new ChooserElement(ChooserElement.ChooserActions.S100TC);
						ChooserElement s100ui = new ChooserElement(ChooserElement.ChooserActions.S100UI);
						ChooserElement s100uai = new ChooserElement(ChooserElement.ChooserActions.S100UAI);
						// A negative bottom margin packs the nine module tiles closer together.
						s100di.Margin = new Thickness(0, 0, 0, -5);
						s100do.Margin = new Thickness(0, 0, 0, -5);
						s100ro.Margin = new Thickness(0, 0, 0, -5);
						s100ai.Margin = new Thickness(0, 0, 0, -5);
						s100ao.Margin = new Thickness(0, 0, 0, -5);
						s100rtd.Margin = new Thickness(0, 0, 0, -5);
						s100tc.Margin = new Thickness(0, 0, 0, -5);
						s100ui.Margin = new Thickness(0, 0, 0, -5);
						s100uai.Margin = new Thickness(0, 0, 0, -5);
						choosers.Add(s100di);
						choosers.Add(s100do);
						choosers.Add(s100ro);
						choosers.Add(s100ai);
						choosers.Add(s100ao);
						choosers.Add(s100rtd);
						choosers.Add(s100tc);
						choosers.Add(s100ui);
						choosers.Add(s100uai);
						// The nine tiles are split three per panel across spBody1, spBody2 and
						// spBody3, which is why the teardown loop checks all three panels.
						spBody1.Children.Add(s100di);
						spBody1.Children.Add(s100do);
						spBody1.Children.Add(s100ro);
						spBody2.Children.Add(s100ai);
						spBody2.Children.Add(s100ao);
						spBody2.Children.Add(s100rtd);
						spBody3.Children.Add(s100tc);
						spBody3.Children.Add(s100ui);
						spBody3.Children.Add(s100uai);
						s100di.OnChoosed += chooser_OnChoosed;
						s100do.OnChoosed += chooser_OnChoosed;
						s100ro.OnChoosed += chooser_OnChoosed;
						s100ai.OnChoosed += chooser_OnChoosed;
						s100ao.OnChoosed += chooser_OnChoosed;
						s100rtd.OnChoosed += chooser_OnChoosed;
						s100tc.OnChoosed += chooser_OnChoosed;
						s100ui.OnChoosed += chooser_OnChoosed;
						s100uai.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.S300:
					{
						tblHeader2.Text = "Выберите состав плат:";

						// Only the S300 level clears the MaxHeight cap on row1, and nothing in
						// this class sets it back.
						row1.MaxHeight = double.PositiveInfinity;
						// The S300 composer is one IChooser wired to this handler; a ModulTypes
						// value it sends is forwarded by the branch near the top of this handler.
						S300.S300Chooser s300c = new S300.S300Chooser();
						choosers.Add(s300c);
						spBody1.Children.Add(s300c);
						s300c.OnChoosed += chooser_OnChoosed;
						break;
					}
					case ChooserElement.ChooserActions.S100AI:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100AO:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100DI:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100DO:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100RO:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100RTD:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100TC:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100UI:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
					case ChooserElement.ChooserActions.S100UAI:
					{
						if (OnChoosedDEVICE != null) OnChoosedDEVICE(sender);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Обработчик нажатия мыши в любом месте панели. Применяет действие возврата.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A right click anywhere on the panel acts as back when the shown level allows it.
			// Setting Handled stops the click from reaching parent elements.
			if (e.ChangedButton == MouseButton.Right && IsCanBack(lastAction))
			{
				BACK(lastAction);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Обновить видимость кнопки "назад".
		/// </summary>
		private void UpdateBackButton()
		{
			// Hidden rather than collapsed, so the label keeps its layout space and nothing shifts
			// when it appears.
			if (IsCanBack(lastAction)) lblBack.Visibility = Visibility.Visible;
			else lblBack.Visibility = Visibility.Hidden;
		}

		private void Label_MouseEnter(object sender, MouseEventArgs e)
		{
			// Hover highlight for the back label; leaving restores the dimmed 0.7 look set in the
			// constructor.
			lblBack.Foreground = (Brush)colors.Windows_Foreground;
			lblBack.Opacity = 1;
		}

		private void Label_MouseLeave(object sender, MouseEventArgs e)
		{
			lblBack.Foreground = (Brush)colors.Canvas_Foreground;
			lblBack.Opacity = 0.7;
		}

		private void Label_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// BACK acts only on the five back-capable levels, so a click on any other level does
			// nothing; the label is hidden at those times anyway.
			BACK(lastAction);
		}

		private void lbl3_MouseEnter(object sender, MouseEventArgs e)
		{
			micon_update.Opacity = 1;
		}

		private void lbl3_MouseLeave(object sender, MouseEventArgs e)
		{
			micon_update.Opacity = 0.25;
		}

		private void lbl3_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Update returns at once in factory mode, where the icon is also hidden.
			Update();
		}

		/// <summary>
		/// Отслеживание выхода из обновлятора.
		/// </summary>
		private void td_eprupdater_process()
		{
			// Polls every 500 ms until the started updater process exits. Update checks whether
			// this thread is alive to refuse a second launch.
			while (!evsabexUpdaterProcess.HasExited)
			{
				Thread.Sleep(500);
			}
		}

		/// <summary>
		/// Обновить конфигуратор.
		/// </summary>
		private void Update()
		{
			if (Settings.IsFactory) return;

			// While the watcher thread is alive the updater is still running, so only an error box
			// is shown.
			if (tdUpdater != null && tdUpdater.IsAlive)
			{
				MessageBox.Show("EvsabexUpdater.exe уже запущен.", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else
			{

				// The directory of the running assembly with a trailing backslash, used as the
				// prefix for every updater path below.
				string path = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName + "\\";

				string defaultVersion = "0.0.0.0";
				if (File.Exists(path + "EvsabexUpdater.exe"))
				{
					defaultVersion = FileVersionInfo.GetVersionInfo(path + "EvsabexUpdater.exe").FileVersion;
				}

				// The wait cursor covers the version request and the download, which run
				// synchronously and block the UI thread.
				this.Cursor = System.Windows.Input.Cursors.Wait;
				if (GetLastVersionEvsabexUpdater(defaultVersion) != defaultVersion)
				{
					// Any failure in the download or the file swap is swallowed, and execution
					// goes on to launch whatever executable is present.
					try
					{
						WebClient wc = new WebClient();
						// Forces TLS 1.2 for the request; ServicePointManager applies this setting
						// to the whole process.
						ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
						// The file is downloaded under a temporary name first. If the download
						// throws, the old executable has not been deleted yet. Only then is the
						// old file replaced and the temporary copy removed.
						wc.DownloadFile("https://updates.example/wp-content/uploads/media/programs/updates/EvsabexUpdater.Update.exe", path + "New.EvsabexUpdater.exe");

						if (File.Exists(path + "EvsabexUpdater.exe")) File.Delete(path + "EvsabexUpdater.exe");
						File.Copy(path + "New.EvsabexUpdater.exe", path + "EvsabexUpdater.exe");
						File.Delete(path + "New.EvsabexUpdater.exe");
					}
					catch (Exception)
					{
					}
				}

				this.Cursor = System.Windows.Input.Cursors.Arrow;
				// A launch is attempted whether or not a download took place; only a missing file
				// produces the error message.
				if (File.Exists(path + "EvsabexUpdater.exe"))
				{
					// Starts the updater with a fixed argument, then starts a background watcher
					// thread so the watcher does not keep the application alive at exit.
					evsabexUpdaterProcess = Process.Start(path + "EvsabexUpdater.exe", "SolviRex");
					tdUpdater = new Thread(td_eprupdater_process);
					tdUpdater.IsBackground = true;
					tdUpdater.Start();
				}
				else
				{
					MessageBox.Show("Не удалось найти исполняемый файл EvsabexUpdater.exe.", "Ошибка!", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Запросить номер последней версии обновляющей программы.
		/// </summary>
		private string GetLastVersionEvsabexUpdater(string defaultversion)
		{
			// Returns the trimmed text of the remote version file, or the caller's default on any
			// exception, which Update reads as "nothing newer".
			try
			{
				string url = "https://updates.example/wp-content/uploads/media/programs/updates/EvsabexUpdater.Version.txt";
				WebClient wc = new WebClient();
				// The body is decoded as UTF-8, and Trim drops surrounding spaces and newlines so
				// the text can equal a FileVersion string exactly.
				wc.Encoding = Encoding.UTF8;
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
				String result = wc.DownloadString(url).Trim();
				return result;
			}
			catch (Exception)
			{
				return defaultversion;
			}
		}
	}
}
