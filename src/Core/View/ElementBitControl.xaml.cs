/*
 * Shows a bit field as a row of numbered check boxes and converts between that row and a ushort.
 * The constructor lays out one grid column per bit, with a thin separator column before each group
 * of eight. SetValue writes the bits into the boxes on the UI dispatcher while IsChanging
 * suppresses OnChanged, and GetValue reads them back. OnChanged fires for box changes made outside
 * SetValue.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;

namespace BelriZa.Core.View
{
	/// <summary>
	/// Логика взаимодействия для ElementBitControl.xaml
	/// </summary>
	public partial class ElementBitControl : UserControl
	{
		/// <summary>
		/// Событие, вызываемое при изменении значения элемента.
		/// </summary>
		public event SenderDelegate OnChanged;
		/// <summary>
		/// Контроллер над элементами-чб.
		/// </summary>
		List<CheckBox> checkboxes = new List<CheckBox>();
		/// <summary>
		/// Количество элементов-чб.
		/// </summary>
		int count = 0;

		/// <summary>
		/// The BG and FG setters keep the backing field and the control's own brush in step.
		/// </summary>
		private Brush bg = (Brush)colors.Block_Background;
		public Brush BG
		{
			get { return bg; }
			set
			{
				bg = value;
				Background = bg;
			}
		}

		private Brush fg = (Brush)colors.Block_Foreground;
		public Brush FG
		{
			get { return fg; }
			set
			{
				fg = value;
				Foreground = fg;
			}
		}

		/// <summary>
		/// Идёт ли изменение объекта в данный момент.
		/// </summary>
		private bool IsChanging = false;

		/// <summary>
		/// activenumber is the next free grid column. Example for count 16: separator at column 0,
		/// bits 1–8 at columns 1–8, separator at column 9, bits 9–16 at columns 10–17, so 18
		/// columns in all.
		/// </summary>
		public ElementBitControl(int _count)
		{
			InitializeComponent();
			count = _count;

			BG = (Brush)colors.Block_Background;
			FG = (Brush)colors.Block_Foreground;

			int activenumber = 0;
			for (int i = 0; i < count; i++)
			{
				// A one-pixel separator column comes before bits 0, 8, 16 and so on, and spans
				// both rows.
				if (i % 8 == 0)
				{
					ColumnDefinition cd = new ColumnDefinition();
					cd.Width = new GridLength(1, GridUnitType.Pixel);
					grdBody.ColumnDefinitions.Add(cd);

					Border bdr = new Border();
					bdr.Background = (Brush)colors.Block_Foreground;
					bdr.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
					bdr.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
					bdr.Margin = new Thickness(0, 1, 0, 1);
					grdBody.Children.Add(bdr);
					Grid.SetRowSpan(bdr, 2);
					Grid.SetColumn(bdr, activenumber);
					activenumber++;
				}

				ColumnDefinition cd2 = new ColumnDefinition();
				grdBody.ColumnDefinitions.Add(cd2);

				CheckBox chb = new CheckBox();
				chb.VerticalAlignment = VerticalAlignment.Center;
				chb.HorizontalAlignment = HorizontalAlignment.Center;
				chb.Checked += Chb_Checked;
				chb.Unchecked += Chb_Checked;
				grdBody.Children.Add(chb);
				// Row 0 holds the box and row 1 its number label, in the same column.
				Grid.SetRow(chb, 0);
				Grid.SetColumn(chb, activenumber);
				checkboxes.Add(chb);

				Label lab = new Label();
				lab.VerticalAlignment = VerticalAlignment.Center;
				lab.HorizontalAlignment = HorizontalAlignment.Center;
				lab.Foreground = (Brush)colors.Block_Foreground;
				lab.Content = i;
				lab.Padding = new Thickness(0, -1, 0, 1);
				lab.Margin = new Thickness(0, -1, 0, 1);
				lab.FontFamily = new FontFamily("courier new");
				lab.FontSize = 9;
				// This overrides the earlier Content = i, so labels are numbered from 1.
				lab.Content = i + 1;

				grdBody.Children.Add(lab);
				Grid.SetRow(lab, 1);
				Grid.SetColumn(lab, activenumber);

				activenumber++;
			}
		}

		/// <summary>
		/// Установить новое значение.
		/// </summary>
		/// <param name="value">Новое значение.</param>
		/// <param name="readed">Это значение считано с устройства или выставлено пользователем?</param>
		public void SetValue(ushort value, bool readed)
		{
			// The update is queued on the dispatcher, so callers may be on any thread. Because it
			// runs later, a GetValue called right afterwards may still see the old boxes. Bit i
			// maps to checkboxes[i]: value 0x0005 checks the boxes labelled 1 and 3.
			Dispatcher.BeginInvoke((ThreadStart)(() =>
			{
				// IsChanging is set around the loop so the Checked and Unchecked handlers do not
				// raise OnChanged for values written here.
				IsChanging = true;
				for (int i = 0; i < count; i++)
				{
					ushort mask = (ushort)(1 << i);
					checkboxes[i].IsChecked = ((value & mask) > 0);
				}
				IsChanging = false;
			}));
		}

		/// <summary>
		/// Получить значение.
		/// </summary>
		/// <returns>Значение.</returns>
		public ushort GetValue()
		{
			ushort resultvalue = 0;
			for (int i = 0; i < count; i++)
			{
				ushort mask = (ushort)(1 << i);
				// An indeterminate (null) box counts as unchecked. The boxes are read directly, so
				// this must run on the UI thread.
				if (checkboxes[i].IsChecked ?? false) resultvalue = (ushort)(resultvalue | mask);
			}
			return resultvalue;
		}

		/// <summary>
		/// Hooked to both Checked and Unchecked, so toggling either way raises OnChanged.
		/// </summary>
		private void Chb_Checked(object sender, RoutedEventArgs e)
		{
			if (!IsChanging)
				if (OnChanged != null) OnChanged(this);
		}
	}
}
