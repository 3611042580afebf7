using System;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelriZa.Core.View
{
	/// <summary>
	/// Логика взаимодействия для ElementControlHART.xaml
	/// </summary>
	public partial class ElementControlHART : UserControl
	{
		/// <summary>
		/// Событие, вызываемое при изменении значения элемента.
		/// </summary>
		public event SenderDelegate OnChanged;
		/// <summary>
		/// Идёт ли изменение объекта в данный момент.
		/// </summary>
		private bool IsChanging = false;

		public ElementControlHART()
		{
			InitializeComponent();
			BG = (Brush)colors.Block_Background_moded;
			FG = (Brush)colors.Block_Foreground_moded;

			tb_code.TextChanged += tb_ip_TextChanged;
			tb_value.TextChanged += tb_ip_TextChanged;
			tb_unit.TextChanged += tb_ip_TextChanged;
		}

		public Brush BG
		{
			get { return Background; }
			// The text boxes carry their own brushes, so the colour is set on each one.
			set
			{
				Background = value;
				tb_code.Background = value;
				tb_value.Background = value;
				tb_unit.Background = value;
			}
		}

		public Brush FG
		{
			get { return Foreground; }
			set
			{
				Foreground = value;
				tb_code.Foreground = value;
				tb_value.Foreground = value;
				tb_unit.Foreground = value;
			}
		}

		private void tb_ip_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (!IsChanging)
				if (OnChanged != null) OnChanged(this);
		}

		/// <summary>
		/// Установить новое значение.
		/// </summary>
		/// <param name="value">Новое значение.</param>
		/// <param name="readed">Это значение считано с устройства или выставлено пользователем?</param>
		public void SetValue(byte[] value, bool readed)
		{
			// The flag is set inside the queued callback, so the TextChanged events from these
			// writes do not raise OnChanged.
			Dispatcher.BeginInvoke((ThreadStart)(() =>
			{
				IsChanging = true;
				// value needs at least six bytes: a big-endian code in bytes 0–1 and a float in
				// bytes 2–5. The unit comes from byte 1 only, so {0x01, 0x20, …} gives code 0x0120
				// with the units for 0x20.
				string unit = HART.GetUnits(value[1]);
				ushort code = (ushort)((value[0] << 8) + value[1]);
				// BitConverter reads these bytes in the machine's byte order.
				float sval = BitConverter.ToSingle(value, 2);

				tb_code.Text = "0x" + code.ToString("X4");
				tb_value.Text = sval.ToString();
				tb_unit.Text = unit;
				IsChanging = false;
			}));
		}

		/// <summary>
		/// Получить значение.
		/// </summary>
		/// <returns>Значение.</returns>
		public ulong GetValue()
		{
			ulong value = 0uL;
			return value;
		}
	}
}
