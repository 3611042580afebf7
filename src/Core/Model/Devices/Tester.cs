/*
 * Polls a list of Modbus points over RTU or TCP in round-robin order, decodes each reply into text
 * and keeps per-point statistics. Tester_onStart checks the list and sends the first request.
 * After that, each answer (AnalyzeAnswer) or timeout (Tester_OnNotRecived) updates the matching
 * entry and sends the next request, so polling runs as a chain driven by the base driver's events
 * while the link is connected. GetDeviceIndex maps a sent frame back to its DeviceInfo entry by
 * address, function code and start offset. DeviceInfo holds each point's settings, last value,
 * state and sent/lost counters, and raises events on every change. All handlers share
 * deviceInfoList and CurrentDeviceIndex.
 */
using BelriZa.Core.Model.Devices.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace BelriZa.Core.Model.Devices
{
    /// <summary>
    /// A driver for a configurable set of Modbus points, each described by a DeviceInfo entry. It
    /// is driven entirely through the event handlers hooked up in the constructor.
    /// </summary>
    public class Tester : Driver, IDevice
    {
         public bool IsNeedLockCalibr { get { return true; } }



        /// <summary>
        /// Requests are not re-sent on timeout (IsReSendOnTimeOut is false); a timeout is counted
        /// as a loss and polling moves on. Both the RTU and the TCP driver are set up from
        /// Settings, and Settings_Interface decides which check Tester_onStart runs. The TCP
        /// ForcedTimeOut set here is overwritten in Tester_onStart for TCP polling.
        /// </summary>
        public Tester(byte _addres):base(_addres)
        {
            UpdateSettingsOption = UpdateSettingsOptions.None;
            IsReSendOnTimeOut = false;

            this.onAnswer += new PackAnswerDelegate(AnalyzeAnswer);
            this.onStart += new SenderDelegate(Tester_onStart);
            onNotRecived += new SenderDelegate(Tester_OnNotRecived);

            onPackSended += new SenderDelegate(Tester_onPackSended);

            driverRTU.ForcedTimeOut = 10;
            driverTCP.ForcedTimeOut = 100;
            Settings_Interface = Settings.Interface;

            driverRTU.Settings_TimeOut = Settings.TimeOut;
            driverRTU.Settings_BaudRate = Settings.BaudRate;
            driverRTU.Settings_Parity = Settings.Parity;
            driverRTU.Settings_StopBits = Settings.StopBits;
            driverRTU.Settings_PortName = Settings.PortName;
            driverTCP.Settings_TimeOut = Settings.TimeOut;
            driverTCP.Settings_TCP_Port = Settings.TCP_Port;
            driverTCP.Settings_TCP_IP = Settings.TCP_IP;
            driverTCP.OnFailReconnect += new SenderDelegate(DriverTCP_OnFailReconnect);
        }

        /// <summary>
        /// When the TCP link fails to reconnect and no stop has been requested, every entry gets
        /// one more sent and one more lost request. Its current values are cleared, so the view
        /// stops showing stale readings while the link is down.
        /// </summary>
        private void DriverTCP_OnFailReconnect(object sender)
        {
            if (!driverTCP.is_have_stop_event)
            {
                foreach (var s in deviceInfoList)
                {
                    // Each Sended and Loss assignment recomputes PRC through the setters, so both
                    // counters move together and the percentage stays consistent.
                    s.Sended++;
                    s.Loss++;

                    s.Discrete_CurrentValue = null;
                    s.Float_CurrentValue = null;
                }
            }
        }

        /// <summary>
        /// Counts one sent request for the entry that GetDeviceIndex matches to the outgoing frame.
        /// </summary>
        private void Tester_onPackSended(object sender)
        {
            Pack pack = sender as Pack;
            int index = GetDeviceIndex(pack);
            deviceInfoList[index].Sended++;
        }
        /// <summary>
        /// Passes the count straight to the base implementation. Tester_OnNotRecived calls it with
        /// 1 after each missed reply.
        /// </summary>
        public void SetCountReplaces(int count)
        {
            base.SetCountReplaces(count);
        }
        
        #region DeviceInfo
        /// <summary>
        /// One polled point: target address, function choice, register range or coil offset, byte
        /// order and value mode. It also holds the last decoded value, the success state and the
        /// traffic counters. Setters for the live values raise events so a view can follow them.
        /// </summary>
        public class DeviceInfo
        {
            public enum Modes
            {
                Float,Int16,Int32, Discrete
            }
            public enum Writeables
            {
                Read,Write
            }
            /// <summary>
            /// Byte-order choices applied in AnalyzeAnswer. For 32-bit values F2301 swaps the two
            /// 16-bit words, F1032 swaps bytes inside each word, F3210 reverses all four bytes and
            /// F0123 keeps them as received before conversion.
            /// </summary>
            public enum Orders
            {
                F0123, F3210, F1032, F2301
            }
            public string Description
            {
                get { return cfg_descr; }
                set { cfg_descr = value; }
            }
            public byte Address
            {
                get { return cfg_address; }
                set { cfg_address = value; }
            }
            public Orders Order
            {
                get
                {
                    return order;
                }

                set
                {
                    order = value;
                }
            }

            /// <summary>
            /// Changing the mode raises On_tester_ModeChanged. The mode picks both the request type
            /// in SendPack and the decoder in AnalyzeAnswer.
            /// </summary>
            public Modes Mode
            {
                get
                {
                    return mode;
                }
                set
                {
                    mode = value;
                    if (On_tester_ModeChanged != null)
                        On_tester_ModeChanged(this);
                }
            }
            
            /// <summary>
            /// For discrete entries, Read polls the coil or input with function 0x01 or 0x02. Write
            /// sends function 0x05 with Discrete_Value instead.
            /// </summary>
            public Writeables Discrete_Writeable
            {
                get
                {
                    return cfg_writeable;
                }
                set
                {
                    
                   cfg_writeable = value;
                }
            }
            public ushort Discrete_Offset
            {
                get
                {
                    return cfg_discrete_offset;
                }
                set
                {
                   cfg_discrete_offset = value;
                }
            }
            /// <summary>
            /// Value written by function 0x05 when Discrete_Writeable is Write: true is sent as
            /// 0xFF 0x00, false as 0x00 0x00.
            /// </summary>
            public bool Discrete_Value
            {
                get
                {
                    return cfg_discrete_value;
                }
                set
                {
                    
                    cfg_discrete_value = value;
                }
            }
            /// <summary>
            /// Null means no valid reading. The State setter sets it to null when a request fails,
            /// and DriverTCP_OnFailReconnect does the same.
            /// </summary>
            public bool? Discrete_CurrentValue
            {
                get
                {
                    return discrete_CurrentValue;
                }
                set
                {
                    discrete_CurrentValue = value;
                    if (On_tester_ValueChanged != null)
                        On_tester_ValueChanged(this);
                }
            }
            public bool IsFixed
            {
                get
                {
                    return isFixed;
                }

                set
                {
                    isFixed = value;
                }
            }
            /// <summary>
            /// The generator is static, so one instance is shared by all entries. It picks which
            /// stored reading Float_CurrentValue reports while IsFixed is set.
            /// </summary>
            private static Random random = new Random();
            private bool isFixed = false;
            /// <summary>
            /// Write position in fixable_values. It cycles 0..9 so the array always holds the last
            /// ten single readings.
            /// </summary>
            private int correte = 0;
            private float[] fixable_values = new float[10];
            /// <summary>
            /// While IsFixed is false, the text is stored as given. A single value with no "\r\n"
            /// is also parsed to float and written into the ten-slot ring, so the text from the
            /// Int32 and Float decoders must parse under the current culture. While IsFixed is
            /// true, the incoming value is ignored and one of the ten stored readings is reported
            /// at random, formatted with two decimals. Both paths raise On_tester_ValueChanged.
            /// </summary>
            public string Float_CurrentValue
            {
                get
                {
                    return float_CurrentValue;
                }
                set
                {
                    if (IsFixed)
                    {
                        int flag = random.Next(0, 10);
                        float_CurrentValue = fixable_values[flag].ToString("0.00");
                        if (On_tester_ValueChanged != null)
                            On_tester_ValueChanged(this);
                    }
                    else
                    {
                        float_CurrentValue = value;
                        if (float_CurrentValue != null)
                        {
                            if (!float_CurrentValue.Contains("\r\n"))
                            {
                                fixable_values[correte] = System.Convert.ToSingle(float_CurrentValue);
                                correte++;
                                if (correte >= 10) correte = 0;
                            }
                        }
                        if (On_tester_ValueChanged != null)
                            On_tester_ValueChanged(this);
                    }
                }
            }

            private string float_CurrentValue = null;
            /// <summary>
            /// Picks the function code used for this entry. For register modes, true sends 0x03 and
            /// false sends 0x04. For discrete reads, true sends 0x01 and false sends 0x02.
            /// GetDeviceIndex uses the same rule to match replies back.
            /// </summary>
            public bool IsWriteable 
            {
                get
                {
                    return iswriteable;
                }
                set
                {
                    iswriteable = value;
                }
            }

            private bool iswriteable = true;
            /// <summary>
            /// Смещение при чтении\записи регистров
            /// </summary>
            public ushort None_Offset
            {
                get
                {
                    return cfg_offset;
                }
                set
                {
                    cfg_offset = value;
                }
            }
            /// <summary>
            /// Количество регистров при чтении/записи
            /// </summary>
            public ushort None_Count
            {
                get
                {
                    return cfg_count;
                }
                set
                {
                    cfg_count = value;
                }
            }
            public event SenderDelegate OnSendedChanged;
            public event SenderDelegate OnLossChanged;
            public event SenderDelegate OnPRCChanged;
            public event SenderDelegate On_tester_ModeChanged;
            public event SenderDelegate On_tester_ValueChanged;
            public event SenderDelegate On_tester_OK;
            public event SenderDelegate On_tester_BAD;
            public event SenderDelegate On_tester_NULL;
            /// <summary>
            /// True raises On_tester_OK. False raises On_tester_BAD and clears the current value
            /// that fits the mode, which also raises On_tester_ValueChanged. Null raises
            /// On_tester_NULL.
            /// </summary>
            public bool? State
            {
                get
                {
                    return state;
                }

                set
                {
                    state = value;
                    if (state == true)
                    {
                        if (On_tester_OK != null)
                            On_tester_OK(this);
                    }
                    else if (state == false)
                    {
                        if (On_tester_BAD != null)
                            On_tester_BAD(this);
                        if (mode == Modes.Discrete)
                            Discrete_CurrentValue = null;
                        else
                          if (mode != Modes.Discrete)
                            Float_CurrentValue = null;
                    }
                    else
                    {
                        if (On_tester_NULL != null)
                            On_tester_NULL(this);
                    }
                }
            }
            /// <summary>
            /// Each change recomputes PRC as 100 / (sended / loss), which is the lost share in
            /// percent. For example, sended 10 and loss 2 gives 100 / 5 = 20.
            /// </summary>
            public int Sended
            {
                get
                {
                    return sended;
                }
                set
                {
                    sended = value;
                    if(OnSendedChanged!=null)
                        OnSendedChanged(this);
                    double s = (double)sended;
                    double l = (double)loss;
                    PRC = 100.0 / (s / l);
                }
            }
            /// <summary>
            /// Uses the same PRC formula as Sended. For example, after loss goes from 2 to 3 with
            /// sended 10, PRC becomes 100 / (10 / 3) = 30.
            /// </summary>
            public int Loss
            {
                get
                {
                    return loss;
                }
                set
                {
                    loss = value;
                    if (OnLossChanged != null)
                        OnLossChanged(this);
                    double s = (double)sended;
                    double l = (double)loss;
                    PRC = 100.0 / (s / l);
                }
            }
            /// <summary>
            /// Normally derived from Sended and Loss. ResetDeviceInfo also sets it directly.
            /// </summary>
            public double PRC
            {
                get
                {
                    return prc;
                }
                set
                {
                    prc = value;
                    if (OnPRCChanged != null)
                        OnPRCChanged(this);
                }
            }
            /// <summary>
            /// Defaults for a new entry: address 1, float mode, word-swapped order, reading two
            /// registers from offset 2, and a writable coil at offset 2 with value true.
            /// </summary>
            private string cfg_descr = "";
            private byte cfg_address = 1;
            private Orders order=Orders.F2301;
            private Modes mode = Modes.Float;
            private  Writeables cfg_writeable = Writeables.Write;
            private ushort cfg_discrete_offset = 2;
            private bool cfg_discrete_value = true;
            private bool? discrete_CurrentValue = null;
            private  ushort cfg_offset = 2;
            private ushort cfg_count = 2;
            private int sended =0;
            private int loss = 0;
            private double prc = 0;
            private bool? state = null;
        }
        #endregion

        #region Для конфигуратора
        /// <summary>
        /// The poll order is the list order. GetDeviceIndex also picks the first match in this
        /// order, so when two entries share address, function and offset, the earlier one gets
        /// every reply.
        /// </summary>
        private List<DeviceInfo> deviceInfoList=new List<DeviceInfo>();

        /// <summary>
        /// Получить количество линий представления
        /// </summary>
        /// <returns>Количество линий представления</returns>
        public int DeviceInfo_Count()
        {
            return deviceInfoList.Count;
        }
        /// <summary>
        /// Получит линию представления
        /// </summary>
        /// <param name="index">Адрес линии представления</param>
        /// <returns>Линия представления</returns>
        public DeviceInfo DeviceInfo_Get(int index)
        {
            return deviceInfoList[index];
        }
        /// <summary>
        /// Добавить линию представления
        /// </summary>
        /// <param name="value">Новая линия представления</param>
        public void DeviceInfo_Add(DeviceInfo value)
        {
            deviceInfoList.Add(value);
        }
        /// <summary>
        /// Удалить линию представления
        /// </summary>
        /// <param name="value">Линия представления для удаления</param>
        public void DeviceInfo_Remove(DeviceInfo value)
        {
            deviceInfoList.Remove(value);
        }
        public void Dispose()
        {
           
        }
        #endregion

        #region Algorithm
        /// <summary>
        /// Index of the entry that the next SendPack(CurrentDeviceIndex) call polls. SendPack
        /// advances it and wraps it to 0 after the last entry.
        /// </summary>
        int CurrentDeviceIndex = 0;


        #endregion

        #region Обслуживание логики

        /// <summary>
        /// Setting Sended and Loss to zero makes their setters compute PRC from zero counts. PRC is
        /// therefore assigned 0 last so it ends as a plain zero.
        /// </summary>
        public void ResetDeviceInfo()
        {
            foreach (var s in deviceInfoList)
            {
                s.Sended = 0;
                s.Loss = 0;
                s.PRC = 0;
            }
        }


        /// <summary>
        /// Builds a six-byte request, queues it through GeneratePack/AddPackToList and starts
        /// sending, but only while connected. If not connected, nothing is sent and the poll chain
        /// stops. The 16-bit offset and count are split high byte first, so offset 0x1234 becomes
        /// 0x12, 0x34.
        /// </summary>
        private void SendPack(int i)
        {
            if (isConnected)
            {
                if (deviceInfoList[i].Mode != DeviceInfo.Modes.Discrete)
                    AddPackToList(GeneratePack(new byte[] {
                                    deviceInfoList[i].Address,
                                    (deviceInfoList[i].IsWriteable)?(byte)0x03:(byte)0x04,
                                    (byte)(deviceInfoList[i].None_Offset>>8),
                                    (byte)(deviceInfoList[i].None_Offset&0xFF),
                                    (byte)(deviceInfoList[i].None_Count>>8),
                                    (byte)(deviceInfoList[i].None_Count&0xFF)
                    }));
                else
                {
                    // A discrete read asks for exactly one item (count bytes 0, 1) at
                    // Discrete_Offset.
                    if(deviceInfoList[i].Discrete_Writeable==DeviceInfo.Writeables.Read)
                    {
                        AddPackToList(GeneratePack(new byte[] {
                        deviceInfoList[i].Address,                        
                        (deviceInfoList[i].IsWriteable)?(byte)0x01:(byte)0x02,
                        (byte)(deviceInfoList[i].Discrete_Offset>>8),
                        (byte)(deviceInfoList[i].Discrete_Offset&0xFF),
                        0,
                        1}));
                    }
                    else
                    {
                        // Function 0x05 writes one coil. The value field is 0xFF 0x00 for on and
                        // 0x00 0x00 for off, so the request shape is the same as the others.
                        AddPackToList(GeneratePack(new byte[] {
                        deviceInfoList[i].Address,
                        0x05,
                        (byte)(deviceInfoList[i].Discrete_Offset>>8),
                        (byte)(deviceInfoList[i].Discrete_Offset&0xFF),
                        (deviceInfoList[i].Discrete_Value)?(byte)0xFF:(byte)0x00,
                        0x00
                        }));
                    }
                }
                    
                // The index advances no matter which i was sent. Callers always pass
                // CurrentDeviceIndex, so with three entries successive calls poll 0, 1, 2, 0, and
                // so on.
                StartSend();
                if (CurrentDeviceIndex + 1 < deviceInfoList.Count)
                    CurrentDeviceIndex++;
                else           
                    CurrentDeviceIndex = 0;
                  
            }
        }

        #region Команды
        private void Tester_onStart(object sender)
        {
            // An empty list stops the driver before anything is sent.
            if (deviceInfoList.Count == 0) { CallNeedStop("Нет устройств для опроса"); return; }
            // On RS-485, all entries share one bus, so polling stops if any two entries have the
            // same address. The loop compares each pair (a, b) with b > a and leaves at the first
            // duplicate. For example, addresses 1, 3, 1 stop at pair (0, 2).
            if(Settings_Interface==Settings.Interfaces.RS_485)
            {
                bool f = false;
                for(int a=0;a<deviceInfoList.Count;a++)
                {
                    int v = deviceInfoList[a].Address;
                    for(int b=a+1;b < deviceInfoList.Count;b++)
                    {
                        int c = deviceInfoList[b].Address;
                        if(v==c)
                        {
                            f = true;
                            break;
                        }
                    }
                    if(f)
                    {
                        break;
                    }
                }
                if(f)
                {
                    CallNeedStop("Обнаружены неуникальные адреса");
                    return;
                }
            }
            else
            {                
                // On TCP, the forced timeout is split across the entries using integer division.
                // For example, 4 entries give 25 and 3 entries give 33.
                driverTCP.ForcedTimeOut = 100 / deviceInfoList.Count;
            }
            // Sends the first request. Each later request is sent from AnalyzeAnswer or
            // Tester_OnNotRecived, so nothing else keeps the poll going.
            SendPack(CurrentDeviceIndex);
        }

       


        /// <summary>
        /// Handles a missed reply: the entry that sent the last frame is marked failed and gets one
        /// more loss. If frames are still queued, sending continues with the queue; otherwise the
        /// next entry in the rotation is polled.
        /// </summary>
        private void Tester_OnNotRecived(object sender)
        {
            Pack sPack = LastSendedPack;
            int index = GetDeviceIndex(sPack);
            deviceInfoList[index].State = false;
            deviceInfoList[index].Loss++;
            SetCountReplaces(1);
            if (QueueCount == 0)
                SendPack(CurrentDeviceIndex);
            else
                StartSend();
        }
        /// <summary>
        /// Matching follows the function code. For 0x01 or 0x05, it looks for a discrete entry
        /// whose Discrete_Writeable is Write exactly when the function is 0x05. For 0x02, it looks
        /// for a discrete read entry. Any other code is matched against register entries by the
        /// IsWriteable rule for 0x03 and 0x04. Address and first offset must match as well.
        /// </summary>
        private int GetDeviceIndex(Pack sPack)
        {
            try
            {
                int index = -1;

                byte addres = sPack.Addres;
                ushort function = sPack.Function;
                #region Дискреты
                
                // The condition (Writeable == Write) == (function == 0x05) covers both cases at
                // once. Function 0x05 needs a Write entry, and function 0x01 needs a Read entry.
                if (function == 0x01 || function == 0x05)
                {
                    ushort offset = sPack.GetFirstOffset();
                    for (int a = 0; a < deviceInfoList.Count; a++)
                    {
                        if (deviceInfoList[a].Mode == DeviceInfo.Modes.Discrete)
                        {
                            if ((deviceInfoList[a].Discrete_Writeable == DeviceInfo.Writeables.Write) == (function == 0x05))
                            {
                                if (deviceInfoList[a].Address == addres)
                                {
                                    if (deviceInfoList[a].Discrete_Offset == offset)
                                    {
                                        index = a;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (function == 0x02)
                    {
                        ushort offset = sPack.GetFirstOffset();
                        for (int a = 0; a < deviceInfoList.Count; a++)
                        {
                            if (deviceInfoList[a].Mode == DeviceInfo.Modes.Discrete)
                            {
                                if (deviceInfoList[a].Discrete_Writeable == DeviceInfo.Writeables.Read)
                                {
                                    if (deviceInfoList[a].Address == addres)
                                    {
                                        if (deviceInfoList[a].Discrete_Offset == offset)
                                        {
                                            index = a;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ushort offset = sPack.GetFirstOffset();
                        for (int a = 0; a < deviceInfoList.Count; a++)
                        {
                            // FLAG holds only when the function code agrees with how SendPack
                            // picks it: 0x03 for writeable entries and 0x04 for the others.
                            bool FLAG = ((function == 0x03 && deviceInfoList[a].IsWriteable) || (function == 0x04 && !deviceInfoList[a].IsWriteable));
                            if (deviceInfoList[a].Mode != DeviceInfo.Modes.Discrete && deviceInfoList[a].Address == addres && FLAG)
                            {
                                if (deviceInfoList[a].None_Offset == offset)
                                {
                                    index = a;
                                    break;
                                }
                            }
                        }
                    }
                }
                #endregion 
                
                // When no exact match exists, the first entry with the same address is used. For
                // example, if entries 0 and 2 both have address 5, an unmatched reply from address
                // 5 goes to entry 0. If no entry has that address, -1 is returned.
                if (index == -1)
                {
                    for(int a=0;a<deviceInfoList.Count;a++)
                    {
                        if(deviceInfoList[a].Address==addres)
                        {
                            index = a;
                            break;
                        }
                    }
                }

                return index;
            }
            catch
            {
                // If reading the frame throws, the driver is stopped and 0 is returned, so callers
                // still get a valid index when the list is not empty.
                CallNeedStop("Нераспознаваемый пакет данных!");
                return 0;
            }
        }
        /// <summary>
        /// Reports the request/reply pair as text, then finds the entry and applies the reply. On
        /// success it decodes by Mode and stores the text in Float_CurrentValue or
        /// Discrete_CurrentValue. Any exception while decoding is caught, and the next request is
        /// sent in every case except an unmatched frame.
        /// </summary>
        protected bool AnalyzeAnswer(Pack sPack,Pack rPack)
        {
            if (onPackRecived != null)
                onPackRecived(this, sPack.ToString()+" => "+rPack.ToString());

            try
            {           

                int index = GetDeviceIndex(sPack);
                // An unmatched frame stops polling and returns without sending the next request.
                if (index == -1)
                { CallNeedStop("Нераспознаваемый пакет данных!"); return true; }
                // Modbus reports an error by returning the request's function code plus 0x80, for
                // example 0x83 for 0x03. Such a reply counts as a loss and a failed state.
                if (rPack.Function == sPack.Function + 128)
                {
                    deviceInfoList[index].Loss++;
                    deviceInfoList[index].State = false;
                }
                else
                {
                    deviceInfoList[index].State = true;
                    if (deviceInfoList[index].Mode == DeviceInfo.Modes.Discrete)
                    {
                        
                        // Both branches decode the same way: the value is true if any byte of the
                        // returned data is non-zero. For example, a write echo with 0xFF 0x00
                        // gives true, and a read reply of 0x00 gives false.
                        if(deviceInfoList[index].Discrete_Writeable == DeviceInfo.Writeables.Write)
                        {
                            byte[] regs = rPack.GetRegsBuffer();
                            bool boolvalue = false;
                            foreach (var r in regs)
                                boolvalue |= (r > 0x00);
                            deviceInfoList[index].Discrete_CurrentValue = boolvalue;
                        }
                        else
                        {
                            byte[] regs = rPack.GetRegsBuffer();
                            bool boolvalue = false;
                            foreach (var r in regs)
                                boolvalue |= (r > 0x00);
                            deviceInfoList[index].Discrete_CurrentValue = boolvalue;
                        }
                    }
                    else
                    if(deviceInfoList[index].Mode==DeviceInfo.Modes.Int16)
                    {
                        // Each 16-bit value takes two bytes. F3210 and F1032 reverse the pair,
                        // while F0123 and F2301 keep it as received, and BitConverter then reads
                        // it in the machine's byte order. For example, bytes 0x01 0x02 under F3210
                        // become 0x02 0x01, which reads as 258 on a little-endian machine.
                        byte[] regs = rPack.GetRegsBuffer();
                        if(regs.Length>=2)
                        {
                            DeviceInfo.Orders curOrder = deviceInfoList[index].Order;
                            StringBuilder builer = null;
                            bool isContinue = true;
                            int offset = 0;
                            // The loop continues while at least two more bytes remain. Values are
                            // joined with "\r\n", so 6 bytes give three lines and a fifth byte out
                            // of 5 is ignored.
                            while(isContinue)
                            {
                                if (builer == null)
                                    builer = new StringBuilder();
                                else
                                    builer.Append("\r\n");
                                byte[] buf = null;
                                switch (curOrder)
                                {
                                    case DeviceInfo.Orders.F3210:buf = new byte[] {
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                    };break;
                                    case DeviceInfo.Orders.F0123:buf = new byte[] {
                                                                                   regs[offset+0],
                                                                                    regs[offset+1],
                                    }; break;
                                    case DeviceInfo.Orders.F2301:buf = new byte[] {
                                                                                    regs[offset+0],
                                                                                    regs[offset+1],
                                    }; break;
                                    case DeviceInfo.Orders.F1032:buf = new byte[] {
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                                                  }; break;
                                }
                                short value = (System.BitConverter.ToInt16(buf, 0));
                                builer.Append(value.ToString());

                                offset += 2;
                                isContinue = regs.Length >= (offset + 2);
                            }
                            deviceInfoList[index].Float_CurrentValue = builer.ToString();

                        }
                        else
                        {
                            // A reply with fewer than two data bytes leaves no reading, and the
                            // value is cleared.
                            deviceInfoList[index].Float_CurrentValue = null;
                        }
                    }
                    else
                    if (deviceInfoList[index].Mode == DeviceInfo.Modes.Int32)
                    {
                        // Each 32-bit value takes four bytes, reordered by Order before
                        // BitConverter reads them in machine byte order. For example, bytes 0x00
                        // 0x01 0x00 0x00 under F3210 become 0x00 0x00 0x01 0x00, which reads as
                        // 65536 on a little-endian machine.
                        byte[] regs = rPack.GetRegsBuffer();
                        if (regs.Length >= 4)
                        {
                            DeviceInfo.Orders curOrder = deviceInfoList[index].Order;
                            StringBuilder builer = null;
                            bool isContinue = true;
                            int offset = 0;
                            while (isContinue)
                            {
                                if (builer == null)
                                    builer = new StringBuilder();
                                else
                                    builer.Append("\r\n");
                                byte[] buf = null;
                                switch (curOrder)
                                {
                                    case DeviceInfo.Orders.F3210:buf = new byte[] {
                                                                                    regs[offset+3],
                                                                                    regs[offset+2],
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                        }; break;
                                    case DeviceInfo.Orders.F0123:buf = new byte[] {
                                                                                   regs[offset+0],
                                                                                    regs[offset+1],
                                                                                    regs[offset+2],
                                                                                    regs[offset+3],
                                        }; break;
                                    case DeviceInfo.Orders.F2301:buf = new byte[] {
                                                                                    regs[offset+2],
                                                                                    regs[offset+3],
                                                                                    regs[offset+0],
                                                                                    regs[offset+1],
                                        }; break;
                                    case DeviceInfo.Orders.F1032:buf = new byte[] {
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                                                                    regs[offset+3],
                                                                                    regs[offset+2],
                                                                  }; break;
                                }
                                int value = (System.BitConverter.ToInt32(buf, 0));
                                builer.Append(value.ToString());

                                offset += 4;
                                // The loop continues while four more bytes remain. For example, 8
                                // bytes give two lines, and bytes left over past a multiple of
                                // four are ignored.
                                isContinue = regs.Length >= (offset + 4);
                            }
                            deviceInfoList[index].Float_CurrentValue = builer.ToString();

                        }
                        else
                        {
                            deviceInfoList[index].Float_CurrentValue = null;
                        }
                    }
                    else
                    {
                        // Float mode and any other non-discrete mode not handled above land here.
                        // The same four-byte reordering is used, then each float is formatted with
                        // two decimals and joined with "\r\n".
                        byte[] regs = rPack.GetRegsBuffer();
                        if (regs.Length >= 4)
                        {
                            DeviceInfo.Orders curOrder = deviceInfoList[index].Order;
                            StringBuilder builer = null;
                            bool isContinue = true;
                            int offset = 0;
                            while (isContinue)
                            {
                                if (builer == null)
                                    builer = new StringBuilder();
                                else
                                    builer.Append("\r\n");
                                byte[] buf = null;
                                switch (curOrder)
                                {
                                    case DeviceInfo.Orders.F3210:buf = new byte[] {
                                                                                    regs[offset+3],
                                                                                    regs[offset+2],
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                        }; break;
                                    case DeviceInfo.Orders.F0123:buf = new byte[] {
                                                                                   regs[offset+0],
                                                                                    regs[offset+1],
                                                                                    regs[offset+2],
                                                                                    regs[offset+3],
                                        }; break;
                                    case DeviceInfo.Orders.F2301:buf = new byte[] {
                                                                                    regs[offset+2],
                                                                                    regs[offset+3],
                                                                                    regs[offset+0],
                                                                                    regs[offset+1],
                                        }; break;
                                    case DeviceInfo.Orders.F1032:buf = new byte[] {
                                                                                    regs[offset+1],
                                                                                    regs[offset+0],
                                                                                    regs[offset+3],
                                                                                    regs[offset+2],
                                                                  }; break;
                                }
                                float value = (System.BitConverter.ToSingle(buf, 0));
                                builer.Append(value.ToString("0.00"));

                                offset += 4;
                                isContinue = regs.Length >= (offset + 4);
                            }
                            deviceInfoList[index].Float_CurrentValue = builer.ToString();

                        }
                        else
                        {
                            deviceInfoList[index].Float_CurrentValue = null;
                        }
                    }
                    
                }
            }
            catch
            {

            }
            // The next request is sent whether decoding succeeded, failed or threw, so one bad
            // reply does not stop the poll. The method always reports the answer as handled.
            SendPack(CurrentDeviceIndex);
            return true;
        }
        #endregion

        #endregion


        #region Общие настройки

        public event SenderDelegate OnFinish;
        public event SenderStringDelegate onMessage;
        public event SenderDelegate OnNext;
        public string FactoryNumber { get; }
        /// <summary>
        /// A fixed identifier, the same for every instance.
        /// </summary>
        public string Name { get { return "tester"; } }
        public event SenderStringDelegate onPackRecived;

        public bool IsTaskCircler { get; set; }

        public event SenderDelegate IsTaskCirclerModed;
        public event SenderByteDelegate OnNeedChangeAddres;
        public UserControl vFooter { get; }
        public UserControl vHeader { get; }
        /// <summary>
        /// Saving and loading a file are not supported here: both methods return false without
        /// touching the file.
        /// </summary>
        public bool SaveAs(FileInfo file)
        {
            return false;
        }
        public bool Read(FileInfo file)
        {
            return false;
        }
        public void ReadAll()
        {

        }

        /// <summary>
        /// The page list starts empty. CurrentPage is only stored here and does not affect polling.
        /// </summary>
        public List<IPage> Pages { get { return pages; } }
        public IPage CurrentPage { get { return currentPage; } set { currentPage = value; } }

        private List<IPage> pages = new List<IPage>();
        private IPage currentPage = null;

      
        #endregion

    }
}
