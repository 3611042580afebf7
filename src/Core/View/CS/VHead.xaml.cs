/*
 * Shows a device's live input, output and discrete readings as text, and runs a calibration
 * sequence. Register change events, which may come from any thread, are marshalled to the UI
 * dispatcher and then formatted with units chosen from type and range registers. The button click
 * drops the device's cyclic polling and starts calibration_full on a worker task. That task reads
 * the configuration and loads a temporary input/output type into the register model. It writes
 * that to the device and opens a VCalibrationWindow through the UI thread. It then queues writes
 * that restore the saved types and resumes polling. While isCalibrating is set, the text handlers
 * leave the "-" placeholders untouched.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices;

namespace BelriZa.Core.View.CS
{
    /// <summary>
    /// Логика взаимодействия для VHead.xaml
    /// </summary>
    public partial class VHead : UserControl, IDeviceHeader
    {
        /// <summary>
        /// OnCalibrStart and OnCalibrMessage are raised on the calibration task's thread;
        /// OnCalibrFinish and OnWantCalibr are raised inside Dispatcher.Invoke, on the UI thread.
        /// </summary>
        public event SenderWindowDelegate OnWantCalibr;
        public event SenderStringDelegate OnCalibrStart;
        public event SenderStringDelegate OnCalibrMessage;
        public event SenderStringDelegate OnCalibrFinish;

        private BelriZa.Core.Model.Devices.CS device;

        /// <summary>
        /// inputValue2, inputValue3 and output2Value are not displayed here; they are only handed
        /// to the calibration window.
        /// </summary>
        private IRegisterVision inputValue1;
        private IRegisterVision inputValue2;
        private IRegisterVision inputValue3;
        private IRegisterVision inputType;
        private IRegisterVision inputDiapasone;

        private IRegisterVision outputType;
        private IRegisterVision outputDiapasone;
        private IRegisterVision output1Value;
        private IRegisterVision output2Value;

        private IRegisterVision discreteValue;
        private IRegisterVision outputScalling;

        public VHead(BelriZa.Core.Model.Devices.CS _device,
                IRegisterVision _inputValue1,
                IRegisterVision _inputValue2,
                IRegisterVision _inputValue3,
                IRegisterVision _inputType,
                IRegisterVision _inputDiapasone,

                IRegisterVision _output1Value,
                IRegisterVision _output2Value,
                IRegisterVision _outputType,
                IRegisterVision _outputDiapasone,

                IRegisterVision _discreteValue,
                IRegisterVision _outputScalling)
        {
            InitializeComponent();

            Background = Brushes.Transparent;
            // Stays hidden until the device raises onStart.
            Visibility = System.Windows.Visibility.Hidden;

            tbDiscrete.Foreground = colors.Block_Foreground;
            tbInput.Foreground = colors.Windows_Foreground;
            tbOutput.Foreground = colors.Windows_Foreground;
            lblT1.Foreground = colors.Block_Foreground;
            lblT2.Foreground = colors.Block_Foreground;

            this.sep0.Background = colors.Block_Foreground;
            this.sep1.Background = colors.Block_Foreground;
            this.sep2.Background = colors.Block_Foreground;

            // The calibration button is collapsed, taking no layout space, unless
            // Settings.IsFactory is set.
            btn_Calibr.Visibility = Settings.IsFactory ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            btn_Calibr.Background = colors.Canvas_Background;
            btn_Calibr.Foreground = colors.Canvas_Foreground;
            btn_Calibr.BorderBrush = colors.Canvas_Border;

            device = _device;
            inputValue1 = _inputValue1;
            inputValue2 = _inputValue2;
            inputValue3 = _inputValue3;
            inputType = _inputType;
            inputDiapasone = _inputDiapasone;

            output1Value = _output1Value;
            output2Value = _output2Value;
            outputType = _outputType;
            outputDiapasone = _outputDiapasone;

            discreteValue = _discreteValue;
            outputScalling = _outputScalling;

            device.onStop += Device_onStop;
            device.onStart += Device_onStart;

            // The type and range registers share the input handler because they change the units
            // suffix, so the text is rebuilt whenever any of the three changes.
            inputValue1.OnValueChanged += new RegisterValueChangedDelegate(inputValue_OnValueChanged);
            inputType.OnValueChanged += new RegisterValueChangedDelegate(inputValue_OnValueChanged);
            inputDiapasone.OnValueChanged += new RegisterValueChangedDelegate(inputValue_OnValueChanged);

            outputType.OnValueChanged += new RegisterValueChangedDelegate(outputValue_OnValueChanged);
            output1Value.OnValueChanged += new RegisterValueChangedDelegate(outputValue_OnValueChanged);

            discreteValue.OnValueChanged += new RegisterValueChangedDelegate(discreteValue_OnValueChanged);

            // Tracks changes to the device's cyclic-task mode so the readings can be coloured as
            // stale when it is off.
            device.IsTaskCirclerModed += Device_IsTaskCirclerModed;
        }

        public void Dispose()
        {
            device.onStop -= Device_onStop;
            device.onStart -= Device_onStart;

            // A new delegate built from the same method and target compares equal, so this removes
            // the one added in the constructor.
            inputValue1.OnValueChanged -= new RegisterValueChangedDelegate(inputValue_OnValueChanged);
            inputType.OnValueChanged -= new RegisterValueChangedDelegate(inputValue_OnValueChanged);
            inputDiapasone.OnValueChanged -= new RegisterValueChangedDelegate(inputValue_OnValueChanged);

            outputType.OnValueChanged -= new RegisterValueChangedDelegate(outputValue_OnValueChanged);
            output1Value.OnValueChanged -= new RegisterValueChangedDelegate(outputValue_OnValueChanged);

            discreteValue.OnValueChanged -= new RegisterValueChangedDelegate(discreteValue_OnValueChanged);
            device.IsTaskCirclerModed -= Device_IsTaskCirclerModed;
        }

        private void Device_IsTaskCirclerModed(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { dispatcher_IsTaskCirclerModed(sender); });
            else
                dispatcher_IsTaskCirclerModed(sender);
        }
        private void dispatcher_IsTaskCirclerModed(object sender)
        {
            // While the cyclic task runs, the normal colours are used. Otherwise all three
            // readings switch to the error foreground, which is also the case during calibration,
            // since the click clears IsTaskCircler.
            if (device.IsTaskCircler)
            {
                tbDiscrete.Foreground = colors.Block_Foreground;
                tbInput.Foreground = colors.Windows_Foreground;
                tbOutput.Foreground = colors.Windows_Foreground;
            }
            else
            {
                tbDiscrete.Foreground = colors.Block_Foreground_error;
                tbInput.Foreground = colors.Block_Foreground_error;
                tbOutput.Foreground = colors.Block_Foreground_error;
            }
        }

        private string GetInputUnits()
        {
            // Splits the range register into its low and high bytes. Only the high byte is
            // consulted below.
            byte inputType_byte0 = (byte)((ushort)inputDiapasone.Value & 0x00FF);
            byte inputType_byte1 = (byte)(((ushort)inputDiapasone.Value >> 8) & 0x00FF);

            // The unit depends on the input type. Type 3 also uses the range's high byte: for
            // example, a range of 0x0100 gives byte1 = 1 and so " °C", while 0x0005 gives " Ом".
            // Any type outside 0 to 4 yields an empty suffix.
            switch ((byte)inputType.Value)
            {
                case 0: return " мА";
                case 1: return " В";
                case 2: return (inputType_byte0 == 0) ? " В" : " В";
                case 3: return (inputType_byte1 == 0) ? " Ом" : " °C";
                case 4: return " °C";
            }
            return "";
        }

        private string GetOutputUnits()
        {
            // Output type 0 gives milliamps and 1 gives volts; any other value shows the number
            // with no unit.
            switch ((byte)outputType.Value)
            {
                case 0: return " мА";
                case 1: return " В";
            }
            return "";
        }

        private string FloatToString(float value)
        {
            // Keeps at most four digits after a comma decimal separator: "12,345678" becomes
            // "12,3456". The pattern matches only a comma, so the result depends on the current
            // culture's ToString output.
            string s = System.Text.RegularExpressions.Regex.Replace(value.ToString(),
                @"(\d+,\d{4})\d+", "$1");
            // Tiny values print in exponent form such as "1E-05". These are shown as a signed zero
            // instead, chosen by the value's sign.
            if (s.Contains("E-"))
            {
                if (System.Convert.ToSingle(value) > 0) return "+0.0000";
                else return "-0.0000";
            }
            return s;
        }

        private void dispetcher_inputChanged()
        {
            // During calibration the "-" placeholders set by the click must survive incoming
            // updates.
            if (isCalibrating) return;
            tbInput.Text = FloatToString(System.Convert.ToSingle(inputValue1.Value)) + GetInputUnits();
        }

        private void dispetcher_outputChanged()
        {
            if (isCalibrating) return;
            tbOutput.Text = FloatToString(System.Convert.ToSingle(output1Value.Value)) + GetOutputUnits();
        }

        private void dispetcher_discreteChanged()
        {
            if (isCalibrating) return;

            // Any nonzero value counts as active and is shown as "1" in the window foreground;
            // zero shows "0" in the dimmer block foreground.
            if ((ushort)discreteValue.Value != 0)
            {
                tbDiscrete.Text = "1";
                tbDiscrete.Foreground = colors.Windows_Foreground;
            }
            else
            {
                tbDiscrete.Text = "0";
                tbDiscrete.Foreground = colors.Block_Foreground;
            }
        }

        private void discreteValue_OnValueChanged(object sender, object value)
        {
            // Queued with BeginInvoke when off the UI thread, so the register thread does not wait
            // for the redraw.
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { dispetcher_discreteChanged(); });
            else
                dispetcher_discreteChanged();
        }

        private void outputValue_OnValueChanged(object sender, object value)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { dispetcher_outputChanged(); });
            else
                dispetcher_outputChanged();
        }

        private void inputValue_OnValueChanged(object sender, object value)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { dispetcher_inputChanged(); });
            else
                dispetcher_inputChanged();
        }

        /// <summary>
        /// Same show/hide pattern as the footer: the header is visible only while the device runs.
        /// </summary>
        private void Device_onStart(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { Visibility = System.Windows.Visibility.Visible; });
            else
                Visibility = System.Windows.Visibility.Visible;
        }
        private void Device_onStop(object sender)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke((System.Threading.ThreadStart)delegate { Visibility = System.Windows.Visibility.Hidden; });
            else
                Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Set on the UI thread by the click and cleared at the end of calibration_full on the
        /// worker thread. It both blocks a second calibration and freezes the text displays.
        /// </summary>
        bool isCalibrating = false;
        private void calibration_full()
        {
            // Start followed by Wait runs the read step synchronously on this worker, so the
            // snapshot below sees freshly read register values.
            Task pre_start = new Task(precalibration_start);
            pre_start.Start();
            pre_start.Wait();

            #region Сохранение конфигурации c С2-54

            // Snapshot of input type, range, filter, output type and output low/high limits. The
            // input and output types are restored after the calibration window is created.
            byte loadcfg_InputType = Convert.ToByte((device.Pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].Value);
            byte loadcfg_InputDiapasone = Convert.ToByte((device.Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].Value);
            ushort loadcfg_FilterValue = Convert.ToUInt16((device.Pages[2].Registers[0x4100] as TRegister_Simply).Value);
            byte loadcfg_OutputType = Convert.ToByte((device.Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].Value);
            float loadcfg_OutputValueLow = Convert.ToSingle((device.Pages[3].Registers[0x420C] as TRegister_Mega).Value);
            float loadcfg_OutputValueHigh = Convert.ToSingle((device.Pages[3].Registers[0x420E] as TRegister_Mega).Value);

            #endregion
            #region Подготовка конфигурации на С2-54 для откалиброванного напряжения

            (device.Pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].Value = (byte)0x01; //Входной тип - "напряжение 0..10В"
            (device.Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].Value = (byte)0x00; //Выходной тип - "токовый 4..20мА"
            (device.Pages[3].Registers[0x4200] as TRegister_Parent).Childs[1].Value = loadcfg_InputDiapasone;

            (device.Pages[2].Registers[0x4100] as TRegister_Simply).Value = loadcfg_FilterValue;


            (device.Pages[3].Registers[0x420C] as TRegister_Mega).Value = loadcfg_OutputValueLow;
            (device.Pages[3].Registers[0x420E] as TRegister_Mega).Value = loadcfg_OutputValueHigh;

            #endregion

            // Pushes the temporary types to the device and waits until the send queue drains
            // before the window is opened.
            Task pre_finish = new Task(precalibration_finish);
            pre_finish.Start();
            pre_finish.Wait();

            VCalibrationWindow cw = null;
            // Invoke blocks this worker until the window is built and both events have been raised
            // on the UI thread. The restore below therefore runs as soon as the OnWantCalibr
            // handlers return.
            Dispatcher.Invoke((System.Threading.ThreadStart)delegate
            {
                cw = new VCalibrationWindow(device, inputValue2,
                    inputType, inputDiapasone,

                    output2Value,
                    outputType, outputDiapasone,
                    inputValue3);
                // OnCalibrFinish fires before OnWantCalibr, so listeners see the status text
                // before receiving the window.
                if (OnCalibrFinish != null) OnCalibrFinish(this, "Завершено!");
                if (OnWantCalibr != null) OnWantCalibr(this, cw);
            });

            #region Сохранение конфигурации из С2-54

            (device.Pages[3].Registers[0x4200] as TRegister_Parent).Childs[0].Value = loadcfg_InputType;
            (device.Pages[3].Registers[0x4201] as TRegister_Parent).Childs[0].Value = loadcfg_OutputType;
            // The same unlock frame precedes the register writes here as in precalibration_finish.
            byte[] unlock_calibr = { device.Addres, 0x06, 0x3F, 0xF0, 0xA5, 0x5A };
            device.AddPackToList(device.GeneratePack(unlock_calibr));

            byte[] loadcfg_devInputType = device.Pages[3].Registers[0x4200].GetValue();
            byte[] loadcfg_devFilterValue = device.Pages[2].Registers[0x4100].GetValue();
            byte[] loadcfg_devOutputType = device.Pages[3].Registers[0x4201].GetValue();

            // Each frame is address, the page's write function, register address bytes (0x42, 0x00
            // for register 0x4200), a count of 0x0001, a byte count of 2, then the two GetValue
            // bytes in reverse index order.
            device.AddPackToList(device.GeneratePack(new byte[] { device.Addres, device.Pages[3].WFunc, 0x42, 0x00, 0x00, 0x01, 0x02, loadcfg_devInputType[1], loadcfg_devInputType[0] }));
            device.AddPackToList(device.GeneratePack(new byte[] { device.Addres, device.Pages[2].WFunc, 0x41, 0x00, 0x00, 0x01, 0x02, loadcfg_devFilterValue[1], loadcfg_devFilterValue[0] }));
            device.AddPackToList(device.GeneratePack(new byte[] { device.Addres, device.Pages[3].WFunc, 0x42, 0x01, 0x00, 0x01, 0x02, loadcfg_devOutputType[1], loadcfg_devOutputType[0] }));

            // Unlike precalibration_finish, this does not wait for the queue to drain before
            // polling resumes and the guard is cleared.
            device.StartSend();

            // Restarts the cyclic task that the click stopped, which also lets the readings leave
            // the error colour.
            device.IsTaskCircler = true;

            #endregion

            // From here on, the display handlers update the texts again on the next register
            // change.
            isCalibrating = false;
        }
        private void precalibration_start()
        {
            if (OnCalibrStart != null) OnCalibrStart(this, "Чтение конфигурации...");

            // Queues reads of pages 6, 7, 4, 2 and 3.
            device.Pages[6].Read();
            device.Pages[7].Read();
            device.Pages[4].Read();
            device.Pages[2].Read();
            device.Pages[3].Read();

            // Polls every 100 ms until the device's queue is empty. The method has no timeout, so
            // it returns only when the queue drains.
            while (device.QueueCount > 0)
                System.Threading.Thread.Sleep(100);
        }
        private void precalibration_finish()
        {

            if (OnCalibrMessage != null) OnCalibrMessage(this, "Запись конфигурации...");
            // Queued ahead of the writes so it is sent before them.
            byte[] unlock_calibr = { device.Addres, 0x06, 0x3F, 0xF0, 0xA5, 0x5A };
            device.AddPackToList(device.GeneratePack(unlock_calibr));

            byte[] loadcfg_devInputType = device.Pages[3].Registers[0x4200].GetValue();
            // Takes the current model bytes, which hold the temporary types set in
            // calibration_full.
            byte[] loadcfg_devOutputType = device.Pages[3].Registers[0x4201].GetValue();

            device.AddPackToList(device.GeneratePack(new byte[] { device.Addres, device.Pages[3].WFunc, 0x42, 0x00, 0x00, 0x01, 0x02, loadcfg_devInputType[1], loadcfg_devInputType[0] }));
            device.AddPackToList(device.GeneratePack(new byte[] { device.Addres, device.Pages[3].WFunc, 0x42, 0x01, 0x00, 0x01, 0x02, loadcfg_devOutputType[1], loadcfg_devOutputType[0] }));

            device.StartSend();

            // Blocks until these writes leave the queue, so the window opens only after the device
            // has the temporary configuration.
            while (device.QueueCount > 0)
                System.Threading.Thread.Sleep(100);
        }

        private void btn_Calibr_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ignores clicks while a calibration is in progress.
            if (isCalibrating) return;
            isCalibrating = true;

            // Stops the cyclic task before the sequence issues its own reads and writes, and
            // replaces the readings with "-" until the guard is cleared.
            device.IsTaskCircler = false;
            tbInput.Text = "-";
            tbOutput.Text = "-";
            tbDiscrete.Text = "-";

            // Runs on a pool thread so the UI stays responsive during the blocking waits. The task
            // is not awaited, so the click returns immediately.
            Task calibr = new Task(calibration_full);
            calibr.Start();
        }
    }
}
