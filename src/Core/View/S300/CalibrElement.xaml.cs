/*
 * Shows one calibration channel and walks it through a three-step procedure driven by the Step
 * property: step 0 captures the lower point, step 1 the upper point, and step 2 derives a new
 * offset B and gain K from the two. In input mode the control listens to register and averages its
 * readings over an eight-slot ring buffer with the extremes dropped. In output mode it writes the
 * preset minimum or maximum to register, lets the user type the measured value, and records the
 * code read from reg_AO_code. Every Step change clears the ring buffer, recolours the fields and
 * rechecks the entered text, and any failure goes through IsError, which switches calculation off.
 * Register callbacks are queued onto the dispatcher before they touch controls, and the owning
 * window decides which element is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BelriZa.Core.View.S300
{
    /// <summary>
    /// Логика взаимодействия для CalibrElement.xaml
    /// </summary>
    public partial class CalibrElement : UserControl
    {
        /// <summary>
        /// Text shown in tbl_name; set once by the constructor.
        /// </summary>
        string header;

        /// <summary>
        /// Current calibration step: 0 is the lower point, 1 the upper point and 2 the result; it
        /// is changed through Step, whose setter does all the work.
        /// </summary>
        int step = 0;
        bool isError = false;
        /// <summary>
        /// While set, the IsError setter turns every assignment into true, so the element stays in
        /// error until IsForceError is cleared.
        /// </summary>
        bool isForceError = false;
        /// <summary>
        /// Only exposed through IsI; nothing in this class branches on it.
        /// </summary>
        bool isI = false;
        /// <summary>
        /// Fixed for the element's lifetime. True means readings come from register and are
        /// averaged; false means presets are written to register and the measured values are typed
        /// in.
        /// </summary>
        bool isInput = false;

        /// <summary>
        /// register is read in input mode and written in output mode; reg_AO_code supplies the code
        /// shown in the code boxes and is set only by the first constructor.
        /// </summary>
        public IRegisterVision
            register,
            reg_AO_code;

        /// <summary>
        /// minimum and maximum are the preset points of steps 0 and 1. oldB and oldK are the
        /// coefficients passed in, and newB and newK hold the step-2 result, starting at 0 and 1.
        /// </summary>
        float
            minimum = 0f,
            maximum = 10f,
            oldB = 0f,
            oldK = 1f,
            newB = 0f,
            newK = 1f;

        /// <summary>
        /// Starts true so the first Step assignment acts unless an error intervenes.
        /// </summary>
        bool isCalcing = true;
        /// <summary>
        /// Ring buffer of the last eight input readings, with NaN marking an empty slot; the array
        /// is also the lock shared by the Step setter and register_OnValueReaded.
        /// </summary>
        float[] input_values = { float.NaN, float.NaN, float.NaN, float.NaN, float.NaN, float.NaN, float.NaN, float.NaN };
        /// <summary>
        /// Index of the next slot to write in input_values, wrapping from 7 back to 0; it is also
        /// the lamp lit in grdLambs.
        /// </summary>
        int input_correte = 0;

        /// <summary>
        /// Assigning Step is how the procedure moves on: it highlights the fields of the new step,
        /// revalidates the text, clears the averaging buffer and, while calculating, drives the
        /// register or computes the result.
        /// </summary>
        public int Step { get {
                return step;
            } set {
                step = value;
                
                // Code colours depend on the step, so they are refreshed with the new value first.
                update_step_code_color();

                //Окрашивание
                tb_min_Preset.Background = Step == 0 ? colors.Block_Background_moded : colors.Block_Background;
                tb_min_Preset.Foreground = Step == 0 ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb_min_Value.Background = Step == 0 ? colors.Block_Background_moded : colors.Block_Background;
                tb_min_Value.Foreground = Step == 0 ? colors.Block_Foreground_moded : colors.Block_Foreground;
                // In input mode the measured value comes from averaging, so the field stays
                // read-only even on its own step.
                tb_min_Value.IsEnabled = Step == 0 && !IsInput;
                
                tb_max_Preset.Background = Step == 1 ? colors.Block_Background_moded : colors.Block_Background;
                tb_max_Preset.Foreground = Step == 1 ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb_max_Value.Background = Step == 1 ? colors.Block_Background_moded : colors.Block_Background;
                tb_max_Value.Foreground = Step == 1 ? colors.Block_Foreground_moded : colors.Block_Foreground;
                tb_max_Value.IsEnabled = Step == 1 && !IsInput;

                tb_new_B.Background = Step == 2 ? colors.Block_Background_moded : colors.Block_Background;
                tb_new_B.Foreground = Step == 2 ? colors.Block_Foreground_moded : colors.Block_Foreground;

                tb_new_K.Background = Step == 2 ? colors.Block_Background_moded : colors.Block_Background;
                tb_new_K.Foreground = Step == 2 ? colors.Block_Foreground_moded : colors.Block_Foreground;

                // Only at step 2 can the computed coefficients be edited by hand.
                tb_new_B.IsEnabled = Step == 2;
                tb_new_K.IsEnabled = Step == 2;

                //Сбрасываем ошибки
                if (Step == 0)
                {
                    // At step 0 nothing has been entered yet, so any earlier error is dropped
                    // unless IsForceError holds it.
                    IsError = false;
                }
                
                // Step 1 needs a parsable lower value. A failure sets IsError, which also sets
                // IsCalcing false, so the register write below is skipped.
                if (Step == 1)
                {
                    float test;
                    // Dots become commas before parsing; only success matters here and the parsed
                    // value is discarded.
                    bool can = float.TryParse(tb_min_Value.Text.Replace(".", ","), out test);
                    IsError = !can;
                }

                if (Step == 2)
                {
                    float test;
                    float test2;
                    bool can = float.TryParse(tb_min_Value.Text.Replace(".", ","), out test);
                    bool can2 = float.TryParse(tb_max_Value.Text.Replace(".", ","), out test2);
                    // Step 2 requires both measured values to parse.
                    IsError = !(can && can2);
                }

                // Each step change starts averaging afresh, so samples from the previous point do
                // not leak into the next one.
                lock (input_values)
                {
                    for (int i = 0; i < input_values.Length; i++)
                        input_values[i] = float.NaN;
                    input_correte = 0;
                }


                //Перевод на новую ступень
                if (IsCalcing)
                {
                    //Переводим на новую ступень
                    if (!IsInput)
                    {
                        // Output mode: the preset of the new step is written to the register, and
                        // the matching field gets focus with its text selected for typing the
                        // measured value.
                        if (step == 0)
                        {
                            register.Value = fMinimum;
                            tb_min_Value.SelectAll();
                            tb_min_Value.Focus();
                        }
                        else if (step == 1)
                        {
                            register.Value = fMaximum;
                            tb_max_Value.SelectAll();
                            tb_max_Value.Focus();
                        }
                    }

                    //Обрабатываем
                    if (step == 2)
                    {
                        // A parse failure or a bad hex code lands in the catch and raises the
                        // error instead of throwing out of the setter.
                        try
                        {
                            // Text is normalised with the application's separator pair before
                            // conversion.
                            float current_min = Convert.ToSingle(tb_min_Value.Text.Replace(App.WrongSeparator, App.ValidSeparator));
                            float current_max = Convert.ToSingle(tb_max_Value.Text.Replace(App.WrongSeparator, App.ValidSeparator));

                            // Input example: oldK 1, oldB 0, presets 0 and 10, averaged readings
                            // 0.2 and 9.8 give K = 10/9.6 = 1.0417 and B = 0 + (9.8*0 - 10*0.2)/10
                            // = -0.2.
                            if (IsInput)
                            {
                                newK = Calc_input_K(oldK, current_min, current_max, minimum, maximum);
                                newB = Calc_input_B(oldB, current_min, current_max, minimum, maximum);
                            }
                            else
                            {
                                // Codes are shown as "0x..." text; base-16 Convert.ToInt32 accepts
                                // that prefix, so the displayed text parses back to the number.
                                Int32 current_code_min = Convert.ToInt32(tb_min_code.Text, 16);
                                Int32 current_code_max = Convert.ToInt32(tb_max_code.Text, 16);
                                // Output example: measured 0 and 10 at codes 256 and 3840 give K =
                                // 10/3584 = 0.00279 and B = (0*3840 - 10*256)/10 = -256, so
                                // K*(code + B) returns 0 and 10 at the two codes.
                                newK = Calc_output_K(current_min, current_max, current_code_min, current_code_max);
                                newB = Calc_output_B(current_min, current_max, current_code_min, current_code_max);
                            }

                            // Results are shown before they are validated, so invalid values
                            // remain visible.
                            tb_new_B.Text = newB.ToString();
                            tb_new_K.Text = newK.ToString();

                            // Equal readings or equal codes make a denominator zero. Float
                            // division then yields NaN or infinity rather than an exception, so
                            // this check is what catches them.
                            if (float.IsNaN(newB) || float.IsInfinity(newB) || float.IsNaN(newK) || float.IsInfinity(newK)) 
                                IsError = true;
                        }
                        catch
                        {
                            IsError = true;
                        }
                    }
                }
            } }
        /// <summary>
        /// True switches calculation off and disables the enabler so the user cannot turn it back
        /// on. False re-enables both only if the enabler had been disabled, so a user's own
        /// switch-off survives clearing.
        /// </summary>
        bool IsError
        {
            get { return isError; }
            set {
                // A forced error overrides any value, including the false assigned at step 0.
                if(isForceError)
                {
                    value = true;
                }
                isError = value;
                
                if(isError)
                {
                    IsCalcing = false;
                    tbl_enabler.IsEnabled = false;
                    this.Background = colors.Block_Background_error;
                }
                else
                {
                    if (!tbl_enabler.IsEnabled)
                    {
                        tbl_enabler.IsEnabled = true;
                        IsCalcing = true;
                    }
                    this.Background = colors.Canvas_Background;
                }
            }
        }

        /// <summary>
        /// Setting true puts the element in error at once; setting false also clears the error
        /// through IsError.
        /// </summary>
        public bool IsForceError
        {
            get { return isForceError; }
            set
            {
                isForceError = value;
                IsError = value;
            }
        }

        /// <summary>
        /// Asked by update_step_code_color whether this element is the one being calibrated now.
        /// </summary>
        private WindowCalibr owner;

        /// <summary>
        /// Constructor that also takes the code register. In output mode it subscribes to
        /// reg_AO_code and shows the code boxes; in input mode it subscribes to register and builds
        /// the eight lamp cells.
        /// </summary>
        public CalibrElement(string _header, bool _isInput, IRegisterVision _register, float _minimum, float _maximum, float _oldB, float _oldK, bool _isI, IRegisterVision _reg_AO_code, WindowCalibr _owner)
        {
            InitializeComponent();
            owner = _owner;
            loadColors();
            header = _header;
            isInput = _isInput;
            isI = _isI;
            register = _register;
            reg_AO_code = _reg_AO_code;

            minimum = _minimum;
            maximum = _maximum;

            oldB = _oldB;
            oldK = _oldK;

            tbl_name.Content = header;
            tb_min_Preset.Text = minimum.ToString();
            tb_max_Preset.Text = maximum.ToString();

            tb_old_B.Text = oldB.ToString();
            tb_old_K.Text = oldK.ToString();

            tb_new_B.Text = oldB.ToString();
            tb_new_K.Text= oldK.ToString();

            if (isInput)
            {
                register.OnValueReaded += new RegisterValueReadedDelegate(Register_OnValueReaded);
            }
            else
            {
                reg_AO_code.OnValueReaded += new RegisterValueReadedDelegate(Reg_AO_code_OnValueReaded);
                tb_min_code.Visibility = Visibility.Visible;
                tb_max_code.Visibility = Visibility.Visible;
            }
                            
            tb_new_B.Text = oldB.ToString();
            tb_new_K.Text = oldK.ToString();

            // Called directly once to give the enabler its initial opacity, since the event fires
            // only on later changes.
            tbl_enabler_IsEnabledChanged(null, new DependencyPropertyChangedEventArgs());

            //Добавляем ячейки для будущего усреднения
            if(IsInput)
            for (int i = 0; i < input_values.Length; i++)
            {
                // One grid row with a Border per ring-buffer slot, so slot i is drawn in row i.
                grdLambs.RowDefinitions.Add(new RowDefinition());
                Border bor = new Border();
                bor.BorderThickness = new Thickness(0);
                bor.Background = colors.Canvas_Background;
                grdLambs.Children.Add(bor);
                Grid.SetRow(bor, i);
            }
        }

        /// <summary>
        /// Overload without reg_AO_code. In output mode no code register is subscribed, the code
        /// boxes are not made visible here, and reg_AO_code stays null.
        /// </summary>
        public CalibrElement(string _header, bool _isInput, IRegisterVision _register, float _minimum, float _maximum, float _oldB, float _oldK, bool _isI, WindowCalibr _owner)
        {
            InitializeComponent();
            owner = _owner;
            loadColors();
            header = _header;
            isInput = _isInput;
            isI = _isI;
            register = _register;
            

            minimum = _minimum;
            maximum = _maximum;

            oldB = _oldB;
            oldK = _oldK;

            tbl_name.Content = header;
            tb_min_Preset.Text = minimum.ToString();
            tb_max_Preset.Text = maximum.ToString();

            tb_old_B.Text = oldB.ToString();
            tb_old_K.Text = oldK.ToString();

            tb_new_B.Text = oldB.ToString();
            tb_new_K.Text = oldK.ToString();

            if (isInput)
            {
                register.OnValueReaded += new RegisterValueReadedDelegate(Register_OnValueReaded);
            }
            
            tb_new_B.Text = oldB.ToString();
            tb_new_K.Text = oldK.ToString();

            tbl_enabler_IsEnabledChanged(null, new DependencyPropertyChangedEventArgs());

            //Добавляем ячейки для будущего усреднения
            if (IsInput)
                for (int i = 0; i < input_values.Length; i++)
                {
                    grdLambs.RowDefinitions.Add(new RowDefinition());
                    Border bor = new Border();
                    bor.BorderThickness = new Thickness(0);
                    bor.Background = colors.Canvas_Background;
                    grdLambs.Children.Add(bor);
                    Grid.SetRow(bor, i);
                }
        }

        public bool IsI
        {
            get { return isI; }
        }

        public bool IsInput
        {
            get { return isInput; }
        }

        /// <summary>
        /// Preset points: written to register in output mode and used as target values in the input
        /// formulas.
        /// </summary>
        public float fMinimum
        {
            get { return minimum; }
        }
        public float fMaximum
        {
            get { return maximum; }
        }

        public float OldB
        {
            get { return oldB; }
        }
        public float OldK
        {
            get { return oldK; }
        }
        /// <summary>
        /// Set whenever step 2 computes; until then they keep their initial 0 and 1.
        /// </summary>
        public float NewB
        {
            get { return newB; }
        }
        public float NewK
        {
            get { return newK; }
        }

        public delegate void SenderDelegate(object sender);
        /// <summary>
        /// Raised on every assignment to IsCalcing, even when the value is unchanged.
        /// </summary>
        public event SenderDelegate IsCalcingChanged;
        /// <summary>
        /// Whether this element takes part in calibration. When it is off, the fields are dimmed to
        /// half opacity and the enabler icon changes; it is set by the enabler click and by
        /// IsError.
        /// </summary>
        public bool IsCalcing
        {
            get { return isCalcing; }
            set
            {
                isCalcing = value;

                double opacity_value = (isCalcing ? 1.0 : 0.5);

                tbl_name.Opacity = opacity_value;
                tb_min_Preset.Opacity = opacity_value;
                tb_min_Value.Opacity = opacity_value;

                tb_max_Preset.Opacity = opacity_value;
                tb_max_Value.Opacity = opacity_value;

                tb_old_B.Opacity = opacity_value;
                tb_old_K.Opacity = opacity_value;

                tb_new_B.Opacity = opacity_value;
                tb_new_K.Opacity = opacity_value;

                // The icon path is built from the state, "en" or "dis", as a relative resource
                // path.
                img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + (IsCalcing ? "en" : "dis") + ".png", UriKind.Relative));

                if (IsCalcingChanged != null)
                    IsCalcingChanged.Invoke(this);
            }
        }


        /// <summary>
        /// The event arguments are ignored and the handler re-reads the register. Off the UI thread
        /// the work is queued asynchronously on the dispatcher; otherwise it runs at once.
        /// </summary>
        private void Reg_AO_code_OnValueReaded(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { reg_AO_code_OnValueReaded(); }));
            }
            else
            { // This is the UI thread 
                reg_AO_code_OnValueReaded();
            }
        }

        /// <summary>
        /// Same dispatching as above, for the input register.
        /// </summary>
        private void Register_OnValueReaded(object sender, object value)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() => { register_OnValueReaded(); }));
            }
            else
            { // This is the UI thread 
                register_OnValueReaded();
            }
        }

        /// <summary>
        /// Shows the latest output code as hex with at least four digits in the box of the current
        /// step, so 3840 becomes "0x0F00". At step 2 nothing is written and only the colours
        /// refresh.
        /// </summary>
        void reg_AO_code_OnValueReaded()
        {
            if (Step == 0)
                tb_min_code.Text = "0x" + Convert.ToInt32(reg_AO_code.Value).ToString("X4");
            else if (Step == 1)
                tb_max_code.Text = "0x" + Convert.ToInt32(reg_AO_code.Value).ToString("X4");

            update_step_code_color();
        }

        /// <summary>
        /// Colours the two code boxes: full opacity for the current element or at step 2, half
        /// otherwise. A code of zero or below, or two equal codes, get the error colour because the
        /// output formulas need two different codes.
        /// </summary>
        void update_step_code_color()
        {
            try
            {
                if (isCalcing || IsError)
                {
                    if (owner.IsCurrentElement(this) || step == 2)
                    {
                        tb_min_code.Opacity = 1d;
                        tb_max_code.Opacity = 1d;
                    }
                    else
                    {
                        tb_min_code.Opacity = 0.5;
                        tb_max_code.Opacity = 0.5;
                    }
                        
                    // Box text that does not parse as hex, such as an empty box, throws, and the
                    // catch marks both boxes.
                    int current_min_value = Convert.ToInt32(tb_min_code.Text, 16);
                    if (current_min_value > 0)
                        tb_min_code.Foreground = step == 0 ? colors.Block_Foreground_moded : colors.Canvas_Foreground;
                    else
                        tb_min_code.Foreground = colors.Block_Foreground_error;

                    int current_max_value = Convert.ToInt32(tb_max_code.Text, 16);
                    if (current_max_value > 0)
                        tb_max_code.Foreground = step == 1 ? colors.Block_Foreground_moded : colors.Canvas_Foreground;
                    else
                        tb_max_code.Foreground = colors.Block_Foreground_error;

                    if(current_min_value == current_max_value)
                    {
                        tb_min_code.Foreground = colors.Block_Foreground_error;
                        tb_max_code.Foreground = colors.Block_Foreground_error;
                    }
                }
                else
                {
                    // Neither calculating nor in error: both codes use the plain colour.
                    tb_min_code.Foreground = colors.Canvas_Foreground;
                    tb_max_code.Foreground = colors.Canvas_Foreground;
                }
            }
            catch
            {
                tb_min_code.Foreground = colors.Block_Foreground_error;
                tb_max_code.Foreground = colors.Block_Foreground_error;
            }
        }

        /// <summary>
        /// True for NaN or either infinity.
        /// </summary>
        bool input_isillegal(float input)
        {
            return float.IsInfinity(input) || float.IsNaN(input);
        }

        /// <summary>
        /// Input-mode averaging. Each reading at steps 0 and 1 overwrites the next ring slot; then
        /// one lowest and one highest entry are dropped and the rest averaged in double precision.
        /// </summary>
        void register_OnValueReaded()
        {
            lock (input_values)
            {
                //Если мы в первом или нулевом шаге измерения, то записываем данные
                if (Step == 0 || Step == 1)
                {
                    //Заполняем значения и двигаем указатель дальше
                    input_values[input_correte] = Convert.ToSingle(register.Value);
                    input_correte++;

                    //Обнуляем указатель, если надо
                    if (input_correte >= input_values.Length)
                        input_correte = 0;

                    //Схлопываем все значения в одно усредненное
                    float average = 0f;

                    // Example: samples 5.0, 5.1, 4.9, 5.0, 5.2, 5.0, 4.8, 5.0 lose 4.8 and 5.2,
                    // and the other six average to 5.0.
                    List<float> filtrated_values = input_values.ToList();

                    // While empty slots remain, Min() returns NaN, so the first removal takes a
                    // NaN slot, while Max() ignores NaN. With a single real sample v the list is
                    // empty after both removals and the NaN filter, so the raw register value is
                    // shown instead.
                    filtrated_values.Remove(filtrated_values.Min());
                    filtrated_values.Remove(filtrated_values.Max());
                    filtrated_values.RemoveAll((t) => { return float.IsNaN(t); });
                    filtrated_values.RemoveAll((t) => { return float.IsInfinity(t); });

                    if (filtrated_values.Count > 0)
                    {
                        double d_average = 0;
                        foreach (var elem in filtrated_values)
                            d_average += elem;
                        d_average /= filtrated_values.Count;

                        average = Convert.ToSingle(d_average);
                    }
                    else
                        average = Convert.ToSingle(register.Value);

                    //Выводим среднее у нужного шага
                    if(Step == 0)
                            tb_min_Value.Text = average.ToString();
                    else if(Step == 1)
                            tb_max_Value.Text = average.ToString();
                }
            }

            //Задаем цвета виртуального слежения по времени
            for (int i = 0; i < grdLambs.Children.Count; i++)
            {
                // During steps 0 and 1 the cell of the slot to be written next is lit; otherwise
                // every cell shows the background.
                Border bor = grdLambs.Children[i] as Border;
                if (bor != null)
                {
                    if ((Step == 0 || Step == 1) && input_correte == i)
                        bor.Background = colors.Windows_Foreground;
                    else
                        bor.Background = colors.Canvas_Background;
                }
            }
        }

        /// <summary>
        /// Input gain: scales old by the ratio of the preset span to the measured span; equal
        /// measured values divide by zero.
        /// </summary>
        public float Calc_input_K(float old, float R1, float R2, float U1, float U2)
        {
            return (U2-U1)/(R2-R1)*old;
        }
        /// <summary>
        /// Input offset: adds to old the shift that maps the measured pair onto the presets; equal
        /// presets divide by zero.
        /// </summary>
        public float Calc_input_B(float old, float R1, float R2, float U1, float U2)
        {
            return old + (R2 * U1 - U2 * R1) / (U2 - U1);
        }

        /// <summary>
        /// Output gain: measured span per code step. The argument order is lower value, upper
        /// value, lower code, upper code, as passed from Step, and the int difference is promoted
        /// to float.
        /// </summary>
        public float Calc_output_K(float V2, float V1, Int32 X2, Int32 X1)
        {
            return (V1 - V2) / (X1 - X2);
        }
        /// <summary>
        /// Output offset in code units, chosen so that K*(X + B) reproduces both measured values.
        /// </summary>
        public float Calc_output_B(float V2, float V1, Int32 X2, Int32 X1)
        {
            return (V2 * X1 - V1 * X2) / (V1 - V2);
        }

        /// <summary>
        /// Removes the input-mode subscription; a new delegate for the same method and target
        /// compares equal, so it detaches the one added in the constructor.
        /// </summary>
        public void Dispose()
        {
            if (isInput)
            {
                register.OnValueReaded -= new RegisterValueReadedDelegate(Register_OnValueReaded);
            }
        }

        /// <summary>
        /// Base palette for all fields; the Step setter later overrides the highlighted ones.
        /// </summary>
        private void loadColors()
        {

            this.Background = colors.Canvas_Background;
            this.Foreground = colors.Canvas_Foreground;

            tbl_enabler.Foreground = colors.Block_Foreground;

            tbl_name.Background = colors.Canvas_Background;
            tbl_name.Foreground = colors.Block_Foreground;
            tbl_name.BorderBrush = colors.Block_Border;
            
            tb_min_Preset.Background = colors.Block_Background;
            tb_min_Preset.Foreground = colors.Block_Foreground;
            tb_min_Preset.BorderBrush = colors.Block_Border;
            
            tb_min_Value.Background = colors.Block_Background;
            tb_min_Value.Foreground = colors.Block_Foreground;
            tb_min_Value.BorderBrush = colors.Block_Border;

            tb_max_Preset.Background = colors.Block_Background;
            tb_max_Preset.Foreground = colors.Block_Foreground;
            tb_max_Preset.BorderBrush = colors.Block_Border;
            
            tb_max_Value.Background = colors.Block_Background;
            tb_max_Value.Foreground = colors.Block_Foreground;
            tb_max_Value.BorderBrush = colors.Block_Border;

            tb_old_B.Background = colors.Block_Background;
            tb_old_B.Foreground = colors.Block_Foreground;
            tb_old_B.BorderBrush = colors.Block_Border;

            tb_old_K.Background = colors.Block_Background;
            tb_old_K.Foreground = colors.Block_Foreground;
            tb_old_K.BorderBrush = colors.Block_Border;

            tb_new_B.Background = colors.Block_Background;
            tb_new_B.Foreground = colors.Block_Foreground;
            tb_new_B.BorderBrush = colors.Block_Border;

            tb_new_K.Background = colors.Block_Background;
            tb_new_K.Foreground = colors.Block_Foreground;
            tb_new_K.BorderBrush = colors.Block_Border;
        }

        /// <summary>
        /// While hovered, the "_directed" variant of the current icon is shown; MouseLeave restores
        /// the plain one.
        /// </summary>
        private void tbl_enabler_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + (IsCalcing ? "en_directed" : "dis_directed") + ".png", UriKind.Relative));
        }

        private void tbl_enabler_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            img_enabler.Source = new BitmapImage(new Uri("/SolviRex;component/Icons/enabler2_" + (IsCalcing ? "en" : "dis") + ".png", UriKind.Relative));
        }

        /// <summary>
        /// Clicking toggles calculation; while in error the enabler is disabled and receives no
        /// click.
        /// </summary>
        private void tbl_enabler_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsCalcing = !IsCalcing;
        }

        /// <summary>
        /// Dims the enabler to 0.5 when it is disabled and sets 0.8 otherwise.
        /// </summary>
        private void tbl_enabler_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            tbl_enabler.Opacity = tbl_enabler.IsEnabled ? 0.8 : 0.5;
        }
    }
}
