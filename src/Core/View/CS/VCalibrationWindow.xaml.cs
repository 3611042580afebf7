/*
 * Runs a five-step two-point calibration of one analog input and one analog output of a CS
 * controller, then writes the corrected coefficients back. The constructor finds the K and B
 * registers for the active input and output ranges on the pages of the type registers and sets the
 * default reference values. A 500 ms timer keeps re-reading the input page while
 * InputValue_OnValueReaded shows the current reading. ShowStep prepares each step and
 * btnNext_Click records its point, computing new K and B with Calc_K and Calc_B after each pair.
 * Window_Closed stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;

using BelriZa.Core.Model;

namespace BelriZa.Core.View.CS
{
    /// <summary>
    /// Калибровка аналогового входа и выхода контроллеров CS по двум эталонным точкам.
    /// Коэффициенты лежат на заводских страницах: вход - за регистром типа входа (K, B по 4 регистра на диапазон),
    /// выход - внутренние коэффициенты за регистром типа выхода (с 0x0A)
    /// </summary>
    public partial class VCalibrationWindow : Window
    {
        /// <summary>
        /// Пары входа: 20 мА, 5 мА, 10 В, 5 В, 1 В, 100 мВ, 4000 и 400 Ом (4-проводное), 4000 и 400 Ом (3-проводное)
        /// </summary>
        private static readonly string[] input_units = { "мА", "мА", "В", "В", "В", "мВ", "Ом", "Ом", "Ом", "Ом" };
        /// <summary>
        /// Row n holds the lower and upper reference for pair n, in the unit input_units[n].
        /// </summary>
        private static readonly float[,] input_points = { { 4f, 20f }, { 1f, 5f }, { 1f, 10f }, { 0.5f, 5f }, { 0.1f, 1f }, { 10f, 100f }, { 400f, 3900f }, { 40f, 390f }, { 400f, 3900f }, { 40f, 390f } };
        /// <summary>
        /// Активная пара по типу входа и младшему байту диапазона 0x4100, как её подсвечивает ChangeHightlightAnalogInput
        /// </summary>
        private static readonly int[][] input_pairs = { new[] { 0, 1 }, new[] { 2, 3 }, new[] { 4, 5 }, new[] { 6, 7, 8, 9 }, new[] { 5 } };
        /// <summary>
        /// Пары выхода: 20 мА, 5 мА, 5 В, 10 В
        /// </summary>
        private static readonly string[] output_units = { "мА", "мА", "В", "В" };
        private static readonly float[,] output_points = { { 4f, 20f }, { 1f, 5f }, { 0.5f, 5f }, { 1f, 10f } };

        private Model.Devices.CS device;
        private IRegisterVision inputValue;
        private IRegisterVision inputValue2;
        private IRegisterVision outputValue;
        private TRegister_Mega inputK, inputB, outputK, outputB;
        private string inputUnit, outputUnit;
        private float[] references = new float[4];
        private float[] measured = new float[4];
        private float newInputK, newInputB, newOutputK, newOutputB;
        private int step = 0;
        private DispatcherTimer timer = new DispatcherTimer();

        public VCalibrationWindow(Model.Devices.CS _device, IRegisterVision _inputValue,
            IRegisterVision _inputType, IRegisterVision _inputDiapasone,
            IRegisterVision _outputValue,
            IRegisterVision _outputType, IRegisterVision _outputDiapasone,
            IRegisterVision _inputValue2)
        {
            InitializeComponent();
            loadColors();
            device = _device;
            inputValue = _inputValue;
            inputValue2 = _inputValue2;
            outputValue = _outputValue;

            // The input type is clamped to the last row and the range's low byte to the row
            // length. For example, type 1 with range 0x0101 gives pairs {2, 3} and index 1, so
            // pair 3 is used, in В, with references 0.5 and 5.
            int[] pairs = input_pairs[Math.Min(Convert.ToInt32(_inputType.Value), input_pairs.Length - 1)];
            int input_range = Convert.ToInt32(_inputDiapasone.Value);
            int input_pair = pairs[Math.Min(input_range & 0xFF, pairs.Length - 1)];
            IPage input_page = _inputType.Page;
            // Expects _inputType to be a TRegister_Child. K for pair n is at the parent offset + 2
            // + 4n and B two registers later; for example, pair 3 uses +14 and +16.
            uint input_base = (_inputType as TRegister_Child).Parent.Offset + 2 + 4 * (uint)input_pair;
            inputK = input_page.Registers[input_base] as TRegister_Mega;
            inputB = input_page.Registers[input_base + 2] as TRegister_Mega;
            inputUnit = input_units[input_pair];
            // For pair 0 with a nonzero range, the lower reference becomes 0 instead of 4.
            references[0] = (input_pair == 0 && input_range != 0) ? 0f : input_points[input_pair, 0];
            references[1] = input_points[input_pair, 1];

            int output_range = Convert.ToInt32(_outputDiapasone.Value);
            // Output type 0 picks pair 1 for range 2 and pair 0 otherwise. Any other type picks
            // pair 3 for range 1 and pair 2 otherwise.
            int output_pair = (Convert.ToInt32(_outputType.Value) == 0) ? ((output_range == 2) ? 1 : 0) : ((output_range == 1) ? 3 : 2);
            IPage output_page = _outputType.Page;
            // Output coefficients start at offset 0x0A; for example, pair 2 has K at the parent
            // offset + 0x12 and B at + 0x14.
            uint output_base = (_outputType as TRegister_Child).Parent.Offset + 0x0A + 4 * (uint)output_pair;
            outputK = output_page.Registers[output_base] as TRegister_Mega;
            outputB = output_page.Registers[output_base + 2] as TRegister_Mega;
            outputUnit = output_units[output_pair];
            references[2] = (output_pair == 0 && output_range != 0) ? 0f : output_points[output_pair, 0];
            references[3] = output_points[output_pair, 1];

            inputValue.OnValueReaded += InputValue_OnValueReaded;
            timer.Interval = TimeSpan.FromMilliseconds(500);
            // The input page is read only when the device queue is empty, so polling does not add
            // requests while others are pending.
            timer.Tick += (s, e) => { if (device.QueueCount == 0) inputValue.Page.Read(); };
            timer.Start();
            ShowStep();
        }

        private void loadColors()
        {
            Background = colors.Windows_Background;
            foreach (var tb in new[] { tblStep, tblValue, tblReference, tblMeasured, tblResult }) tb.Foreground = colors.Windows_Foreground;
            foreach (var c in new System.Windows.Controls.Control[] { tbReference, tbMeasured, btnNext, btnCancel })
            {
                c.Background = colors.Block_Background;
                c.Foreground = colors.Block_Foreground;
                c.BorderBrush = colors.Block_Border;
            }
        }

        private void InputValue_OnValueReaded(object sender, object value)
        {
            // The text is set through the Dispatcher so it runs on the UI thread, whatever thread
            // raises OnValueReaded.
            Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate
            {
                tblValue.Text = "Вход: " + Convert.ToSingle(inputValue.Value).ToString("0.0000") + " " + inputUnit +
                    ((inputValue2 != null) ? ";  величина 2: " + Convert.ToSingle(inputValue2.Value).ToString("0.0000") : "");
            });
        }

        /// <summary>
        /// Шаги: 0, 1 - точки входа; 2, 3 - точки выхода; 4 - запись коэффициентов
        /// </summary>
        private void ShowStep()
        {
            bool isInput = step < 2;
            // The measured field is shown only on output steps, and the reference can be edited
            // only on input steps, because on output steps the window itself drives the output.
            spMeasured.Visibility = (step == 2 || step == 3) ? Visibility.Visible : Visibility.Collapsed;
            tbReference.IsEnabled = step < 2;
            if (step < 4) tbReference.Text = references[step].ToString();
            tbMeasured.Text = "";
            if (isInput)
                tblStep.Text = "Шаг " + (step + 1) + " из 5. Подайте на аналоговый вход " + ((step == 0) ? "нижнее" : "верхнее") +
                    " эталонное значение, " + inputUnit + ", дождитесь установления показаний и нажмите «Далее».";
            else if (step < 4)
            {
                tblStep.Text = "Шаг " + (step + 1) + " из 5. На аналоговом выходе установлено " + ((step == 2) ? "нижнее" : "верхнее") +
                    " эталонное значение, " + outputUnit + ". Измерьте его и введите измеренное значение.";
                // The reference is written to the output as soon as the step is shown, so the user
                // measures what the device is actually outputting.
                outputValue.Value = references[step];
                outputValue.Page.Write();
            }
            else
            {
                tblStep.Text = "Шаг 5 из 5. Записать новые коэффициенты в прибор?";
                btnNext.Content = "Записать";
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (step == 4)
            {
                // Each B register is on the same page as its K, so one Write per page sends both
                // coefficients.
                inputK.Value = newInputK; inputB.Value = newInputB;
                outputK.Value = newOutputK; outputB.Value = newOutputB;
                inputK.Page.Write();
                outputK.Page.Write();
                DialogResult = true;
                return;
            }
            float reference, value = 0f;
            bool isOutput = (step == 2 || step == 3);
            // The separator is swapped before parsing. On invalid text the step does not advance
            // and nothing is stored.
            if (!float.TryParse(tbReference.Text.Replace(App.WrongSeparator, App.ValidSeparator), out reference) ||
                (isOutput && !float.TryParse(tbMeasured.Text.Replace(App.WrongSeparator, App.ValidSeparator), out value)))
            {
                tblResult.Text = "Неверное значение";
                return;
            }
            references[step] = reference;
            // Input steps take the last value read from the device, while output steps take the
            // value the user typed.
            measured[step] = isOutput ? value : Convert.ToSingle(inputValue.Value);
            if (step == 1 || step == 3)
            {
                int i = step - 1;
                // After the second point of a pair, i indexes the first point. For example, old K
                // 1 and B 0 with input readings 4.1 and 20.3 against references 4 and 20 give K ≈
                // 0.9877 and B = -0.05.
                float k = Calc_K(Convert.ToSingle((step == 1 ? inputK : outputK).Value), measured[i], measured[step], references[i], references[step]);
                float b = Calc_B(Convert.ToSingle((step == 1 ? inputB : outputB).Value), measured[i], measured[step], references[i], references[step]);
                if (float.IsNaN(k) || float.IsInfinity(k) || float.IsNaN(b) || float.IsInfinity(b))
                {
                    tblResult.Text = "Ошибка расчёта: точки совпадают, повторите измерения";
                    // Equal points make a coefficient NaN or infinite, so the dialog returns to
                    // the first point of the pair.
                    step = i;
                    ShowStep();
                    return;
                }
                if (step == 1) { newInputK = k; newInputB = b; } else { newOutputK = k; newOutputB = b; }
                tblResult.Text = "Вход: K = " + newInputK + ", B = " + newInputB + ((step == 3) ? ";  выход: K = " + newOutputK + ", B = " + newOutputB : "");
            }
            step++;
            ShowStep();
        }

        /// <summary>
        /// Коэффициенты по двум точкам: R - измеренные, U - эталонные значения (как в калибровке S300)
        /// </summary>
        private static float Calc_K(float old, float R1, float R2, float U1, float U2)
        {
            // Scales the old K by the reference span divided by the measured span: with old K 1,
            // 16 / 16.2 ≈ 0.9877.
            return (U2 - U1) / (R2 - R1) * old;
        }
        private static float Calc_B(float old, float R1, float R2, float U1, float U2)
        {
            // Adds a shift to the old B: with R values 4.1 and 20.3 and U values 4 and 20, (81.2 -
            // 82) / 16 = -0.05.
            return old + (R2 * U1 - U2 * R1) / (U2 - U1);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer and detaching the handler means the closed window no longer polls
            // the device or receives readings.
            timer.Stop();
            inputValue.OnValueReaded -= InputValue_OnValueReaded;
        }
    }
}
