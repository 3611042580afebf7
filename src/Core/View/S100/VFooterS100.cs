using System.Windows.Controls;
using BelriZa.Core.Model;
using BelriZa.Core.View.CS;

namespace BelriZa.Core.View.S100
{
    /// <summary>
    /// Подвал для модулей из линейки S-100: биты статуса (как у VFoot) и температура модуля
    /// </summary>
    public class VFooterS100 : VFoot, IDeviceFooter
    {
        private TRegister_Simply temperature;
        private TextBlock tbl_temperature = new TextBlock();

        public VFooterS100(TRegister_Parent _status, TRegister_Simply _temperature)
            : base(_status)
        {
            temperature = _temperature;
            DockPanel dp = new DockPanel();
            // The grid built by the base class is detached before it is re-added, because an
            // element can have only one parent.
            var grid = Content as System.Windows.UIElement;
            Content = null;
            tbl_temperature.Foreground = colors.Block_Foreground;
            tbl_temperature.Margin = new System.Windows.Thickness(8, 0, 4, 0);
            tbl_temperature.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Docked right and added before the grid, so the grid, as the last child, takes the
            // remaining space.
            DockPanel.SetDock(tbl_temperature, Dock.Right);
            dp.Children.Add(tbl_temperature);
            dp.Children.Add(grid);
            Content = dp;
            temperature.OnValueChanged += temperature_OnValueChanged;
        }

        /// <summary>
        /// This hides the base method rather than overriding it. A call through a VFoot-typed
        /// reference runs only the base cleanup and leaves the temperature subscription in place.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            temperature.OnValueChanged -= temperature_OnValueChanged;
        }

        private void temperature_OnValueChanged(object sender, object value)
        {
            // Value events may arrive off the UI thread, so the text is set through the
            // dispatcher.
            Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
            {
                // The raw value is multiplied by the scale and shown with one decimal. Example:
                // 253 with a scale of 0.1 shows "25.3 °C".
                tbl_temperature.Text = (System.Convert.ToDouble(temperature.Value) * temperature.Multiplexor).ToString("0.0") + " °C";
            });
        }
    }
}
