using System.Linq;
using System.Windows.Controls;

namespace BelriZa.Core.View.S100
{
    /// <summary>
    /// Положение DIP-переключателей модуля по типу и диапазону каждого канала
    /// </summary>
    public partial class UAI_DIP : UserControl
    {
        /// <summary>
        /// Colours come from the shared palette rather than XAML, so the block follows the palette
        /// in use.
        /// </summary>
        public UAI_DIP()
        {
            InitializeComponent();
            brdBody.Background = colors.Block_Background;
            brdBody.BorderBrush = colors.Block_Border;
            tblHeader.Foreground = colors.Windows_Foreground;
        }

        /// <summary>
        /// Обновление: пары (тип, диапазон) для каналов 1-4
        /// </summary>
        public void Update(params IRegisterVision[] type_range)
        {
            // Runs on the UI thread, so Update may be called from any thread.
            Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
            {
                while (spChannels.Children.Count > 1) spChannels.Children.RemoveAt(1);
                // Arguments come in (type, range) pairs, and an odd trailing element is ignored.
                // Example: six registers give channels 1 to 3.
                for (int i = 0; i + 1 < type_range.Length; i += 2)
                    spChannels.Children.Add(new TextBlock
                    {
                        Foreground = colors.Block_Foreground,
                        Text = "Канал " + (i / 2 + 1) + ": " + ValueHeader(type_range[i]) + ", " + ValueHeader(type_range[i + 1])
                    });
            });
        }

        private static string ValueHeader(IRegisterVision register)
        {
            var value = register.ComboBoxValues.FirstOrDefault(v => v.Value.Equals(register.Value));
            // When no combo entry matches the current value, the raw value is shown instead of a
            // header.
            return (value != null) ? value.Header : register.Value.ToString();
        }
    }
}
