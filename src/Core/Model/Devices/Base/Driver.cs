/*
 * Gives the rest of the program one Modbus-style device driver that talks over either a serial
 * RS-485 link or a TCP link, chosen per call by Settings_Interface. Driver owns one DriverRTU and
 * one DriverTCP, copies Settings into both, and passes each call on to whichever one is active. It
 * also re-raises the inner drivers' events under its own events. DriverTCP keeps a queue of packs,
 * sends them one at a time, and reads replies on a background thread, matching each reply to the
 * pack it sent; a missing or rejected reply leads to a resend or a stop. PackRTU builds serial
 * frames, appending and checking the standard Modbus CRC-16 and reading register and file-record
 * fields out of the buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml;

namespace BelriZa.Core.Model.Devices.Base
{

    /// <summary>
    /// Facade over the two transport drivers: the constructor creates and wires both, and every
    /// per-transport member checks Settings_Interface on each call, so switching the interface
    /// takes effect on the next call without rebuilding anything.
    /// </summary>
    public class Driver
    {
        #region Константы
        public const byte Read_Inputs = 0x04; //четыре считать входные регистры
        public const byte Read_Holdings = 0x03; //три считать регистры хранения
        /// <summary>
        /// Modbus "write multiple registers" function code.
        /// </summary>
        public const byte Write_Group = 0x10; //16    
        #endregion

        #region Глобальные переменные
        /// <summary>
        /// Returns the inner driver's lock object, so callers can hold the same lock the active
        /// driver uses around its queue; the object returned changes if Settings_Interface changes.
        /// </summary>
        public object locker
        {
            get
            {
                if (Settings_Interface == Settings.Interfaces.RS_485)
                    return driverRTU.locker;
                else
                    return driverTCP.locker;
            }
        }

        /// <summary>
        /// Public events that mirror the inner drivers' events; the constructor subscribes private
        /// handlers that re-raise them here.
        /// </summary>
        public event PackAnswerDelegate onAnswer;
        public event SenderIntDelegate OnQueueModed;
        public event SenderDelegate onStop;
        public event SenderDelegate onNeedStop;
        public event SenderStringDelegate onMessage;
        public event ObjectExceptionDelegate onException;
        public event ObjectExceptionDelegate onUnStarted;
        public event SenderDelegate onStart;
        public event SenderDelegate onNotRecived;
        public event SenderDelegate onPackSended;
        public event SenderSenderDelegate OnNeedReInit;
        /// <summary>
        /// Lets code outside the drivers ask subscribers to rebuild with an optional module type;
        /// nothing happens if no one is subscribed.
        /// </summary>
        public void CallReInit(Searcher.ModulTypes? type)
        {
            if (OnNeedReInit != null)
                OnNeedReInit(this, type);
        }

		//Здесь все глобальные настройки контроллера
		public Settings.Interfaces Settings_Interface = Settings.Interfaces.RS_485;
		/// <summary>
		/// Copied from Settings by UpdateSettings.
		/// </summary>
		public int Settings_Interval = 1000;
		private bool isReSendOnTimeOut = true; //Переотправлять ли сообщение если устройство не отвечает
        /// <summary>
        /// The setter reaches only the serial driver; the TCP driver has no matching setting here.
        /// </summary>
        public bool IsReSendOnTimeOut
        {
            get { return isReSendOnTimeOut; }
            set {
                isReSendOnTimeOut = value;
                driverRTU.IsReSendOnTimeOut = value;
            }
        }

		/// <summary>
		/// Pushes Settings into both drivers: None changes nothing, NoIP copies everything except
		/// the TCP address, and All copies everything. The interface and interval are copied as
		/// well, so the active transport can change here.
		/// </summary>
		public void UpdateSettings(UpdateSettingsOptions option)
		{
            if (option == UpdateSettingsOptions.All || option == UpdateSettingsOptions.NoIP)
            {
                Settings_Interface = Settings.Interface;
                Settings_Interval = Settings.Interval;
                driverTCP.Addres = Settings.Addres;
                // Only the All option overwrites the TCP IP, so NoIP keeps an address set directly
                // on driverTCP.
                if (option == UpdateSettingsOptions.All)
                    driverTCP.Settings_TCP_IP = Settings.TCP_IP;
                driverTCP.Settings_TCP_Port = Settings.TCP_Port;
                driverTCP.Settings_TimeOut = Settings.TimeOut;
                driverTCP.Settings_Replaces = Settings.Replaces;
                driverRTU.Addres = Settings.Addres;
                driverRTU.Settings_BaudRate = Settings.BaudRate;
                driverRTU.Settings_StopBits = Settings.StopBits;
                driverRTU.Settings_Parity = Settings.Parity;
                driverRTU.Settings_PortName = Settings.PortName;
                driverRTU.Settings_TimeOut = Settings.TimeOut;
                driverRTU.Settings_Replaces = Settings.Replaces;
            }
		}

        private Window owner_window;
        public Window OwnerWindow
        {
            get { return owner_window; }
            set { owner_window = value; }
        }

        //Здесь все объекты драйверов
        public DriverRTU driverRTU=null;						//Драйвер RS-485
		public DriverTCP driverTCP=null;						//Драйвер TCP/IP

        /// <summary>
        /// Used by UpdateSettings and, through UpdateSettingsOption, by Start.
        /// </summary>
        public enum UpdateSettingsOptions
        {
            None, NoIP, All
        }
        /// <summary>
        /// The option Start applies before every connect; it defaults to All, so each Start reloads
        /// every setting, IP included.
        /// </summary>
        protected UpdateSettingsOptions UpdateSettingsOption = UpdateSettingsOptions.All;
        #endregion

        #region Конструктор
        /// <summary>
        /// Both drivers get the same device address and are wired to the same private handlers, so
        /// subscribers see one stream of events whichever transport is active.
        /// </summary>
        public Driver(byte _address)
		{
			driverRTU = new DriverRTU(_address);
			driverTCP = new DriverTCP(_address); 

			driverRTU.onAnswer += new PackAnswerDelegate(Driver_onAnswer);
			driverRTU.OnQueueModed += new SenderIntDelegate(Driver_OnQueueModed);
			driverRTU.onStop += new SenderDelegate(Driver_onStop);
			driverRTU.onNeedStop += new SenderDelegate(Driver_onNeedStop);
            driverRTU.onException += new ObjectExceptionDelegate(Driver_onException);
            driverRTU.onUnStarted += new ObjectExceptionDelegate(Driver_onUnStarted);
            driverRTU.onStart += new SenderDelegate(Driver_onStart);
			driverRTU.onPackSended += new SenderDelegate(DriverRTU_onPackSended);
			

			// The TCP driver names some events differently (needStop, UnStarted), but they go to
			// the same handlers as the serial ones.
			driverTCP.onAnswer += new PackAnswerDelegate(Driver_onAnswer);
			driverTCP.OnQueueModed += new SenderIntDelegate(Driver_OnQueueModed);
			driverTCP.onStop += new SenderDelegate(Driver_onStop);
			driverTCP.needStop +=new SenderDelegate(Driver_onNeedStop);
			driverTCP.onException += new ObjectExceptionDelegate(Driver_onException);
			driverTCP.UnStarted += new ObjectExceptionDelegate(Driver_onUnStarted);
			driverTCP.onStart += new SenderDelegate(Driver_onStart);
			driverTCP.onPackSended += new SenderDelegate(DriverTCP_onPackSended);


            // Both transports' no-reply events share one handler, which reports this Driver as the
            // sender.
            driverRTU.OnNotRecived += new SenderDelegate(DriverRTU_OnNotRecived);
            driverTCP.OnNotRecived += new SenderDelegate(DriverRTU_OnNotRecived);
		}
		#endregion

        private void DriverTCP_onPackSended(object sender)
        {
            if (onPackSended != null)
                onPackSended(sender);
        }
        private void DriverRTU_onPackSended(object sender)
        {
            if (onPackSended != null)
                onPackSended(sender);
        }

        /// <summary>
        /// Empties both queues, not only the active one.
        /// </summary>
        public void ClearQueue()
        {
			driverTCP.ClearQueue();
			driverRTU.ClearQueue();
		}
        /// <summary>
        /// Sets the retry count on both drivers; on DriverTCP this also resets its current retry
        /// counter.
        /// </summary>
        protected void SetCountReplaces(int count)
        {
            driverRTU.CountReplaces = count;
            driverTCP.CountReplaces = count;
        }

        /// <summary>
        /// Re-raised with this Driver as the sender, not the inner driver.
        /// </summary>
        private void DriverRTU_OnNotRecived(object sender)
        {
            if (onNotRecived != null)
                onNotRecived(this);
        }
        protected void MakeMessage(String message)
        {
            if (onMessage != null)
                onMessage(this, message);
        }


        #region Обработчики событий внутренних драйверов
        private void Driver_onStart(object sender)
        {
            if (onStart != null)
                onStart(this);
        }

        private void Driver_onUnStarted(object sender, Exception e)
        {
            if (onUnStarted != null)
                onUnStarted(this, e);
        }

        /// <summary>
        /// Unlike most handlers here, this keeps the inner driver as the sender.
        /// </summary>
        private void Driver_onException(object sender, Exception e)
		{
			if(onException!=null) onException(sender,e);
		}
		
		private void Driver_onNeedStop(object sender)
		{
			if(onNeedStop!=null) onNeedStop(this);
		}
        /// <summary>
        /// Here the reason text is passed as the sender argument of onNeedStop.
        /// </summary>
        protected void CallNeedStop(string reason)
        {
            if (onNeedStop != null) onNeedStop(reason);
        }
		
		private void Driver_onStop(object sender)
		{
			if(onStop!=null) onStop(this);
		}

		/// <summary>
		/// Keeps the inner driver as the sender and passes its queue length on unchanged.
		/// </summary>
		private void Driver_OnQueueModed(object sender, int val)
		{
			if(OnQueueModed!=null) OnQueueModed(sender, val);
		}

		/// <summary>
		/// With no subscriber the answer counts as accepted (true), so the inner driver goes on to
		/// the next pack instead of resending.
		/// </summary>
		private bool Driver_onAnswer(Pack sPack, Pack rPack)
		{
            if (onAnswer != null)
                return onAnswer(sPack, rPack);
            else return true;
        }
        #endregion

        #region Функции для связи со другими драйверами
        /// <summary>
        /// Returns the serial port name for RS-485, otherwise the TCP IP address.
        /// </summary>
        public String GetPortName()
        {
            if (Settings_Interface == Settings.Interfaces.RS_485)
                return driverRTU.Settings_PortName;
            else
                return driverTCP.Settings_TCP_IP;
        }
        /// <summary>
        /// Reads from the active driver, but the setter writes both so they stay on the same device
        /// address.
        /// </summary>
        public byte Addres
        {
            get
            {
                if (Settings_Interface == Settings.Interfaces.RS_485)
                    return driverRTU.Addres;
                else
                    return driverTCP.Addres;
            }
            set
            {
                driverRTU.Addres = value;
                driverTCP.Addres = value;
            }
        }
        public bool isConnected
        {
            get
            {
                if (Settings_Interface == Settings.Interfaces.RS_485)
                    return driverRTU.isConnected;
                else
                    return driverTCP.IsConnected;
            }
        }
        /// <summary>
        /// Applies the settings first, then connects the active transport. For TCP with
        /// trybackground it returns true at once, and the real result arrives only through onStart,
        /// onUnStarted or onException.
        /// </summary>
        public bool Start(bool showEvents,bool trybackground)
		{
            UpdateSettings(UpdateSettingsOption);
			if(Settings_Interface==Settings.Interfaces.RS_485)
				return driverRTU.Start(showEvents);
			else
            {
                if (!trybackground)
                {
                    return driverTCP.Start(showEvents);
                }
                else {
                    // Resets the TCP reconnect-attempt counter so a background start with
                    // showEvents is not refused for earlier attempts.
                    driverTCP.reconnecting_current = 0;
                    // Background thread, so a connect that is still waiting does not keep the
                    // process alive.
                    System.Threading.Thread td = new System.Threading.Thread(() => { driverTCP.Start(showEvents); });
                    td.IsBackground = true;
                    td.Start();
                    return true;
                }
            }
		}
        /// <summary>
        /// Raises the active driver's stop event without closing anything.
        /// </summary>
        public void CallOnStop()
        {
            if (Settings_Interface == Settings.Interfaces.RS_485)
                driverRTU.CallOnStop();
            else
                driverTCP.CallOnStop();
        }
		public void Stop(bool showEvents)
		{
			if(Settings_Interface==Settings.Interfaces.RS_485)
				driverRTU.Stop(showEvents);
			else
				driverTCP.Stop(showEvents);
		}
		/// <summary>
		/// Routes the pack to the active queue; for TCP a null pack is ignored.
		/// </summary>
		public void AddPackToList(Pack pack)
		{
			if(Settings_Interface==Settings.Interfaces.RS_485)
				driverRTU.AddPackToList(pack);
			else
				driverTCP.AddPackToList(pack);
		}
		public void MakeException(String message)
		{
			if(Settings_Interface==Settings.Interfaces.RS_485)
				driverRTU.MakeException(message);
			else
				driverTCP.MakeException(message);
		}
		public void StartSend()
		{
			if(Settings_Interface==Settings.Interfaces.RS_485)
				driverRTU.StartSend();
			else
				driverTCP.StartSend();
		}
		public int QueueCount
		{
			get
			{
				if(Settings_Interface==Settings.Interfaces.RS_485)
					return driverRTU.QueueCount;
				else
					return driverTCP.QueueCount;
			}
		}
		public Pack LastSendedPack
		{
			get
			{
				if(Settings_Interface==Settings.Interfaces.RS_485)
					return driverRTU.LastSendedPack;
				else
					return driverTCP.LastSendedPack;
			}
		}
		/// <summary>
		/// Serial packs get a CRC appended; TCP packs take driverTCP.counter, which AddPackToList
		/// raises for each queued pack and Start resets to zero.
		/// </summary>
		public Pack GeneratePack(byte[] buffer)
		{
			if(Settings_Interface==Settings.Interfaces.RS_485)
				return new PackRTU(buffer, true);
			else
				return new PackTCP(buffer, driverTCP.counter);
		}
        /// <summary>
        /// The attribute is created by FileXML, so elem must belong to that same document;
        /// XmlElement.SetAttributeNode rejects an attribute from another document.
        /// </summary>
        public static void CreateAttributeForElement(XmlDocument FileXML, ref XmlElement elem, String attrName, String attrVal)
        {
            XmlAttribute att = FileXML.CreateAttribute(attrName);
            att.Value = attrVal;
            elem.SetAttributeNode(att);
        }
        /// <summary>
        /// Example: {0x01, 0xA0} gives "01 A0 ", with a trailing space after the last byte.
        /// </summary>
        public static string ParseBuffer(byte[] buffer)
        {
            string result = "";
            foreach (byte b in buffer)
                result += b.ToString("X2") + " ";
            return result;
        }
        /// <summary>
        /// Parses hex tokens separated by single spaces, then swaps each pair: "01 02 03 04" gives
        /// {0x02, 0x01, 0x04, 0x03}. The token count must be even for the pairwise loop to stay in
        /// range.
        /// </summary>
        public static byte[] UnParseBuffer(string buffer)
        {
            List<byte> result = new List<byte>();
            string[] ss = buffer.Trim().Split(' ');
            foreach(string s in ss)
            {
                result.Add(Convert.ToByte(s,16));
            }
            byte[] res = new byte[result.Count];
            // Steps by two and writes each pair in reverse order.
            for(int i = 0; i < res.Length; i+=2)
            {
                res[i] = result[i + 1];
                res[i + 1] = result[i];
            }
            return res;
        }
        #endregion
    }

    /// <summary>
    /// TCP transport: one connection, one queue of packs sent in order, and a background Read
    /// thread that pairs each reply with the last sent pack. packList is the lock for all queue and
    /// send state.
    /// </summary>
    public class DriverTCP
    {
        /// <summary>
        /// Milliseconds slept before every send in SendNextPack; 0 sends immediately.
        /// </summary>
        private int forcedTimeOut = 0; //принудительный таймаут ожидания ответа
        public int ForcedTimeOut
        {
            get { return forcedTimeOut; }
            set { forcedTimeOut = value; }
        }
        /// <summary>
        /// Raised by Reconnect and SimplyRecconect after a reconnect succeeds or fails;
        /// SimplyRecconect falls back to onStart or onStop when no one is subscribed.
        /// </summary>
        public event SenderDelegate OnGoodReconnect;
        public event SenderDelegate OnFailReconnect;

        public event PackAnswerDelegate onAnswer;
        public event SenderDelegate onStop;
        public event SenderDelegate onStart;
        public event ObjectExceptionDelegate UnStarted;
        public event SenderIntDelegate OnQueueModed;
        public event SenderDelegate onFailChanged;
        public event SenderDelegate onPackSended;
        public event SenderDelegate needStop;
        public event SenderDelegate OnPacksAnswer;

        public event SenderDelegate OnReplacesChanged;
        public event SenderDelegate OnNotRecived;
        public event ObjectExceptionDelegate onException;

        /// <summary>
        /// Connection defaults, overwritten by Driver.UpdateSettings; the port is the standard
        /// Modbus TCP port.
        /// </summary>
        public string Settings_TCP_IP = "192.168.1.203";
        public int Settings_TCP_Port = 502;
        /// <summary>
        /// Milliseconds; used as both the read and the write timeout on the stream.
        /// </summary>
        public int Settings_TimeOut = 250;
        public int Settings_Replaces = 5;
        private byte addres = 0x01; //адрес устройства в сети
        public static string Name = "ModBus TCP";
        /// <summary>
        /// The queue object doubles as the lock, so outside callers synchronise with every
        /// lock(packList) in this class.
        /// </summary>
        public object locker
        {
            get { return packList; }
        }
        public string pName
        {
            get { return Name; }
        }

        /// <summary>
        /// Raised once per queued pack and reset to zero on each successful connect;
        /// Driver.GeneratePack passes it to new TCP packs.
        /// </summary>
        public short counter = 0;
        private System.Net.Sockets.TcpClient tcpclient = null;
        public System.Net.Sockets.NetworkStream Stream;
        public System.Net.Sockets.TcpClient Client
        { get { return tcpclient; } }
        /// <summary>
        /// Created in the constructor, so it is never null when the lock statements run.
        /// </summary>
        private Queue packList = null;
        private bool is_sending = false; //true если передача в данный момент идёт
        private System.Threading.Thread tdRead = null; //Поток для чтения
        /// <summary>
        /// Cleared on every connect, send and resend; the shown code only ever clears it.
        /// </summary>
        private System.Collections.Generic.List<byte> sBuffer = null; //Буфер для хранения входящих байт

        /// <summary>
        /// Cleared before each send; the shown code never sets it to true.
        /// </summary>
        private bool isfailTimeout = false; //Превышено колличество попыток передачи
        public bool isFailTimeOuts
        {
            get { return isfailTimeout; }
        }
		
		/// <summary>
		/// The setter does nothing when the value is unchanged; changing it to true raises needStop
		/// with a reason.
		/// </summary>
		private bool isFailConnection = false; //Превышено колличество попыток передачи
		protected bool IsFailConnection
		{
			get{return isFailConnection;}
			set
			{
				if(isFailConnection==value) return;
				isFailConnection=value;				
				if(value && needStop!=null)
					needStop("устройство не отвечает.");
			}
		}
		public bool IsFail
		{
            get { return IsFailConnection; }
        }

        /// <summary>
        /// Cap on counted Start attempts; only calls with showEvents raise reconnecting_current.
        /// </summary>
        private int reconnecting_max = 10;
        public int reconnecting_current = 0;
        public bool is_have_stop_event = true; //если true то при переподключении показывается сообщение о переподключении
        /// <summary>
        /// True when closed on purpose. Read loops only while it is false, and IsConnected is its
        /// inverse, so "connected" means not stopped rather than a live socket.
        /// </summary>
        private bool is_finaly_closed = true;
        public bool IsConnected
        {
            get
            {
                return !is_finaly_closed;
            }
        }
        /// <summary>Открывает соединение с портом</summary>
		public bool Start(bool showEvents)
		{
            // Each start that shows events counts as one attempt; on the eleventh attempt in a row
            // it reports UnStarted and gives up. A silent start clears the counter instead.
            if (showEvents)
                {reconnecting_current++;
                if (reconnecting_current > reconnecting_max)
                {
                    UnStarted(this, new Exception("Подключение не удалось."));
                    return false;
                }
            }
            else
            {
                reconnecting_current = 0;
            }
            // A driver that has not been stopped counts as connected, so a second Start does
            // nothing.
            if (IsConnected)
                return true;
            // Cleared before connecting so Reconnect, called from the failure paths below, is not
            // refused for looking closed.
            is_finaly_closed = false;
            try
			{
				lock(packList)
				{
					tcpclient = new System.Net.Sockets.TcpClient();
					// The connect runs asynchronously, and the loop below polls Connected every 10
					// ms for up to 100 tries (about one second) while holding the queue lock.
					tcpclient.BeginConnect(System.Net.IPAddress.Parse(Settings_TCP_IP), Settings_TCP_Port, null, null);
					int cur = 100;
					for (int i = 0;i<cur;i++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (tcpclient.Connected)
                        {
                            break;
                        }
                    }
					// On failure it either reconnects, when IsReconnectingOnAbort is set, or marks
					// the driver closed and reports UnStarted.
					if(!tcpclient.Connected)
                    {
                        if (IsReconnectingOnAbort)
                        {
                            if (OnFailReconnect != null)
                                OnFailReconnect(this);
                            return Reconnect(showEvents);
                        }
						if(UnStarted!=null)
                        {
                            is_finaly_closed = true;
                            UnStarted(this, new Exception("Подключение не удалось."));
                            return false;
                        }
						
					}
					// Timeouts are set on the stream, so a read with no reply in time surfaces in
					// Read as an IOException.
					Stream = tcpclient.GetStream();
					Stream.ReadTimeout = Settings_TimeOut;
					Stream.WriteTimeout = Settings_TimeOut;
                    // A new connection starts with an empty queue, a cleared buffer, no send in
                    // progress and the counter back at zero.
                    ClearQueue();
					sBuffer.Clear();
					is_sending = false;
					counter = 0;
					isFailConnection=false;
					// A new reader thread for each connection; it ends by itself once
					// is_finaly_closed is set.
					tdRead = new System.Threading.Thread(Read);
                    tdRead.Name = "DriverTCP_Reading";
                    tdRead.IsBackground = true;
					tdRead.Start();
                    if (onStart!=null & showEvents)
                    onStart(this);
                        // After a start that shows events, a later Stop counts as not yet
                        // reported.
                        if(showEvents)
					 is_have_stop_event = false;
					reconnecting_current = 0;
					return true;
				}
			}
			catch(Exception e)
            {
                // Any exception while connecting is handled like a failed connect: reconnect if
                // enabled, otherwise Stop and report onException.
                if (IsReconnectingOnAbort)
                {
                    if (OnFailReconnect != null)
                        OnFailReconnect(this);
                    return Reconnect(showEvents);
                }
                Stop(showEvents);
                if (onException!=null)
					onException(this, e);
                return false;
			}
		}
        /// <summary>Закрывает соединение с портом</summary>
		public void Stop(bool showEvents)
		{
            // Marks the driver closed first, so Read leaves its loop, then closes the stream and
            // the client.
            if (showEvents)
                is_have_stop_event = true;
            is_finaly_closed = true;
            try
			{
                if(Stream!=null)
				Stream.Close();
                if(tcpclient!=null)
				tcpclient.Close();			
				is_sending=false;
				if(tdRead!=null)
					if(tdRead.IsAlive)
                {
                        
                        // The abort runs on its own short-lived thread and its exception is
                        // swallowed. When Stop is called from Read itself, the reading thread is
                        // not aborted inside its own call.
                        System.Threading.Thread td = new System.Threading.Thread(() => { try { tdRead.Abort(); } catch {} } );
                        td.Name = "DriverTCP_JoinRead";
                        td.IsBackground = true;
                        td.Start();
                    }
				
                    // onStop is raised only when showEvents is set.
                    if(onStop!=null & showEvents) 
                        onStop(this);                
			}
            catch (System.Threading.ThreadStateException)
            {
            }
            catch (System.Threading.ThreadAbortException)
			{}
			catch(Exception e)
			{
				if(onException!=null) onException(this,e);
			}
		}
		public void SetProperties(byte _addres)
		{
			Addres=_addres;
		}
		public void MakeException(String message)
		{
			if(onException!=null) onException(this, new Exception(message));
		}
		/// <summary>
		/// Starts the send chain unless a send is already running. Later packs are sent from
		/// PackRecived and ReSend as replies come in; an empty queue or a stopped driver is
		/// reported through onException.
		/// </summary>
		public void StartSend()
		{
			if(isSending) return;
			if(CanSend)
			{
				lock(packList)
				{
					is_sending = true;						//Устанавливаем состояние передачи в TRUE
					SendNextPack();							//Отсылаем следующий пакет на передачу
				}
			}
			else if(onException!=null) onException(this, new Exception("Очередь пуста"));
		}
		/// <summary>
		/// Sends the head of the queue. Raising onPackSended first also reaches the queue's own
		/// OnSendPack handler, which the constructor subscribed.
		/// </summary>
		private void SendNextPack()
		{
			try
            {
                // The forced pause happens even when the queue turns out to be empty.
                System.Threading.Thread.Sleep(ForcedTimeOut);
				if(packList.First==null) return;
				byte[] buffer = packList.First.Buffer;
				if(onPackSended!=null) onPackSended(packList.First);
				isfailTimeout = false;
				Stream.Write(buffer, 0, buffer.Length);
			}
            catch (System.IO.IOException ioe)
            {
                // A write I/O error drops the connection through Disconnect.
                if(Disconnect()) ReSend(true);
            }
            catch (InvalidOperationException ioe)
            {
                // Ends the send chain, so StartSend can begin it again.
                is_sending = false;
            }
            catch (Exception e)
			{
			}
			
		}

        /// <summary>
        /// Closes the socket while ignoring close errors, stops sending, clears the buffer and
        /// raises needStop with a reason. is_finaly_closed is left unchanged, so Read keeps
        /// looping.
        /// </summary>
        private bool Disconnect()
        {
            lock(packList)
            {
                try
                {
                    try
                    {
                        Stream.Close();
                        tcpclient.Close();
                    }catch{}
                    is_sending = false;
                    sBuffer.Clear();
                    needStop("потеряна связь с контроллером.");
                    return false;
                }
                catch(Exception e)
                {
                    return Disconnect();
                }
            }
        }

		/// <summary>
		/// Reader loop for one connection: while a send is in progress it waits for a reply;
		/// otherwise it sleeps 10 ms and checks again. It leaves the loop when the driver is
		/// closed, or when the stream has been disposed.
		/// </summary>
		private void Read()
		{
			try
			{
                while (!is_finaly_closed)
                {
                    if (is_sending)
                    {
                        try
                        {
                            // Reads at most 256 bytes in one call; a reply split across reads is
                            // not put back together here.
                            byte[] resivedBuf = new byte[257];
                            int cnt = Stream.Read(resivedBuf, 0, 256);
                            if (cnt >= 5)
                            {
                                // Any read of five or more bytes ends the pending-timeout state,
                                // even if the reply belongs to another pack.
                                timeout_missing = false;
                                // The first two bytes, read big-endian, are the Modbus TCP
                                // transaction identifier; a reply whose identifier differs from
                                // the sent pack's is dropped.
                                if (((resivedBuf[0] << 8) | resivedBuf[1]) == ((packList.SendedPack.Buffer[0] << 8) | packList.SendedPack.Buffer[1]))
                                {
                                    PackTCP rPack = new PackTCP(resivedBuf);
                                    PackRecived(rPack);
                                }
                            }
                            else
                            {
                                // A short read with nothing left to read counts as a miss only the
                                // second time in a row. The first miss sets timeout_missing, and
                                // the next one triggers the no-reply handling.
                                if (!Stream.DataAvailable)
                                {
                                    if (timeout_missing)
                                    {
                                        // In paranoid mode a missed reply stops the driver at once
                                        // instead of resending.
                                        if(Settings.TCP_Paranoid)
                                        {
                                            needStop("Устройство не отвечает");
                                            onException(this, new Exception("Устройство не отвечает"));
                                            return;
                                        }
                                        if (OnNotRecived != null)
                                            OnNotRecived(this);
                                        ReSend(false);
                                    }
                                    timeout_missing = true;
                                }
                            }
                        }
                        catch (System.IO.IOException ioe)
                        {
                            // This catch handles read timeouts as well as dropped connections.
                            // With reconnect enabled it reconnects and resends with a full retry
                            // count; otherwise it resends and uses up one retry.
                            if (IsReconnectingOnAbort)
                            {
                                if (Reconnect(false))
                                    ReSend(true);
                            }
                            else
                            {
                                ReSend(false);
                            }                            
                        }
                        catch (System.ObjectDisposedException ode)
                        {
                            // The stream was closed under the reader, by Stop or Disconnect, so
                            // the reader ends.
                            Stop(false);
                            return;
                        }
                    }
                    else
                        System.Threading.Thread.Sleep(1000 / 100);
                }
                // Reached when Stop has set is_finaly_closed; this call repeats the close without
                // raising onStop.
                Stop(false);
			}
			catch(System.Threading.ThreadAbortException e)
			{
            }
        }

        /// <summary>
        /// Refuses if the driver was stopped on purpose. Otherwise it closes everything and runs
        /// Start again with the same showEvents, then reports success through OnGoodReconnect.
        /// </summary>
        public bool Reconnect(bool showEvents)
        {
            if (is_finaly_closed)
                return false;
            // Stop sets is_finaly_closed, and Start clears it again.
            Stop(false);
            bool good = Start(showEvents);
            if(good)
                if (OnGoodReconnect != null)
                    OnGoodReconnect(this);
            return good;
        }

        public void CallOnStop()
        {
            if(onStop!=null)
                onStop(this);
        }

        /// <summary>
        /// Swaps in a new socket without Stop, so the existing Read thread keeps running and picks
        /// up the new Stream. The connect is polled every 100 ms for up to 100 tries, about ten
        /// seconds.
        /// </summary>
        public bool SimplyRecconect()
        {
            if (is_finaly_closed)
                return false;
            try
            {
                if (Stream != null)
                    Stream.Close();
                if (tcpclient != null)
                    tcpclient.Close();
                tcpclient = new System.Net.Sockets.TcpClient();
                tcpclient.BeginConnect(System.Net.IPAddress.Parse(Settings_TCP_IP), Settings_TCP_Port, null, null);
                int cur = 100;
                for (int i = 0; i < cur; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    if (tcpclient.Connected)
                    {
                        break;
                    }
                }
                if(!tcpclient.Connected)
                {
                    if(UnStarted!=null)
                    {
                        UnStarted(this, new Exception("Подключение не удалось."));
                        return false;
                    }

                }
                // Restores the retry count from settings, which also resets the current retries.
                this.CountReplaces = Settings_Replaces;
                Stream = tcpclient.GetStream();
                Stream.ReadTimeout = Settings_TimeOut;
                Stream.WriteTimeout = Settings_TimeOut;
                ClearQueue();
                sBuffer.Clear();
                is_sending = false;
                counter = 0;
                isFailConnection = false;
                // OnGoodReconnect takes priority; onStart is raised only when nothing handles the
                // reconnect event.
                if (OnGoodReconnect != null)
                    OnGoodReconnect(this);
                else
                {
                    if(onStart!=null)
                        onStart(this);
                }
                return true;
            }
            catch(Exception e)
            {
                // Likewise, onStop is the fallback when no one handles OnFailReconnect.
                if (OnFailReconnect != null)
                    OnFailReconnect(this);
                else
                {
                    if (onStop != null)
                        onStop(this);
                }
                return false;
            }
        }

        /// <summary>
        /// Handles a reply whose transaction identifier matched. It marks the link as working, asks
        /// onAnswer whether the reply is acceptable, then stops, resends or moves on to the next
        /// pack.
        /// </summary>
        private void PackRecived(PackTCP pack)
        {
			{
				IsFailConnection = false;
				bool good = false;
				// With no subscriber, good stays false and the reply counts as rejected.
				if(onAnswer!=null)
					good = onAnswer(packList.SendedPack as PackTCP, pack);
                // In searcher mode, a normal reply (function below 0x80, the Modbus exception bit
                // not set) or an empty queue ends the search through needStop.
                if(isSearcher && (pack.Function < 0x80 || packList.Count == 0))
                {
                    needStop("Что-то найдено");
                }
                else
                if(!good)
                {
                    // A rejected reply is resent with the retry count refilled.
                    ReSend(true);
                }
                else
					TrySendNext();
			}   
		}
		/// <summary>
		/// Configured retry count; setting it also resets CurrentReplaces.
		/// </summary>
		private int countReplaces = 5;
		public int CountReplaces
		{
			get{return countReplaces;}
			set
			{
				countReplaces=value;
				CurrentReplaces=value;
			}
		}

		/// <summary>
		/// Retries left for the current pack; every change raises OnReplacesChanged.
		/// </summary>
		private int currentReplaces = 5;
		private int CurrentReplaces
		{
			get{return currentReplaces;}
			set
			{
				currentReplaces=value;
                if (OnReplacesChanged != null)
                    OnReplacesChanged(this);
			}
		}
        /// <summary>
        /// Search mode: running out of retries moves on to the next pack instead of stopping, and
        /// PackRecived stops when something is found.
        /// </summary>
        public bool isSearcher = false;
        /// <summary>
        /// Resends the last sent pack. With resetReplaces the retry count is refilled; otherwise
        /// one retry is used, and going below zero gives up. Example with 5: misses leave 4, 3, 2,
        /// 1, 0 (each resent), and the sixth miss in a row gives -1 and gives up.
        /// </summary>
        protected void ReSend(bool resetReplaces)
        {
            if (resetReplaces)
                CurrentReplaces = CountReplaces;
            else
            {
                int change = CurrentReplaces - 1;
                CurrentReplaces = change;
                if (change < 0)
                {
                    // On give-up, a searcher skips to the next queued pack (doing nothing if the
                    // queue is empty); otherwise the driver asks to stop and reports an exception.
                    if (isSearcher)
                    {
                        if (packList.Count > 0)                        
                            TrySendNext();
                    }
                    else
                    {
                        needStop("Устройство не отвечает");
                        onException(this, new Exception("Устройство не отвечает"));
                    }
                    return;
                }
            }
            try
			{
				is_sending = true;						
				sBuffer.Clear();						
				// The sent pack is put back at the front of the queue and announced through
				// onPackSended before it is written again.
				packList.Insert(0, packList.SendedPack);

				if(onPackSended!=null) onPackSended(packList.SendedPack);
				Stream.Write(packList.SendedPack.Buffer, 0, packList.SendedPack.Buffer.Length);
			}
            catch (StackOverflowException)
            {
            }
            catch (IOException ioe)
            {
                if (Disconnect())
                    ReSend(true);
            }
            catch (ObjectDisposedException ode)
            {
            }
            catch (Exception e)
			{
                if (onException != null)
                    onException(this, e);
            }
		}

		/// <summary>
		/// Moves on after an accepted reply: clears the buffer, refills the retries, and either
		/// sends the next pack or marks sending as finished when nothing can be sent.
		/// </summary>
		protected void TrySendNext()
		{
			sBuffer.Clear();						//Чистю буфер
			CurrentReplaces = CountReplaces;//Количество попыток
			lock(packList)
            {
                try
                {
                    if (CanSend)					//Если есть чего оправлять
                    {
                        SendNextPack();			//Отсылаем следующий пакет
                        is_sending = true;			//Устанавливаем состояние передачи в TRUE
                    }
                    else
                        is_sending = false;	//Устанавливаем состояние передачи в FALSE
                }
                catch(IOException ioe)                
                {
                    if (Disconnect())
                        ReSend(true);
                }
                catch (StackOverflowException e)
                {
                    return;
                }
                catch
                {
                    TrySendNext();
                }
            }
		}
        /// <summary>
        /// Locks so that it does not race with a send or an enqueue on another thread.
        /// </summary>
        public void ClearQueue()
        {
            lock (packList)
            {
                packList.Clear();
            }
        }
		public int QueueCount
		{
			get{return packList.Count;}
		}
        /// <summary>
        /// Null packs are skipped and do not raise counter.
        /// </summary>
        public void AddPackToList(Pack pack)
        {
            lock (packList)
            {
                if (pack != null)
                {
                    packList.Add(pack);
                    counter++;
                }
            }
        }

        /// <summary>
        /// True only when the queue has packs and the driver has not been stopped; the socket state
        /// is not checked.
        /// </summary>
        private bool CanSend
        {
            get
            {
                lock (packList)
                {
                    return packList.Count > 0 && IsConnected;
                }
            }
        }
        /// <summary>
        /// Read under the queue lock; the sent pack itself is held by the queue.
        /// </summary>
        public Pack LastSendedPack
        {
            get
            {
                lock (packList)
                {
                    return packList.SendedPack;
                }
            }
        }
        public byte Addres
        {
            get { return addres; }
            set { addres = value; }
        }

        public bool isSending
        {
            get { return is_sending; }
        }

        /// <summary>
        /// Set after one short read with no data waiting; a second one in a row counts as a missed
        /// reply in Read.
        /// </summary>
        private bool timeout_missing = false;
        /// <summary>
        /// When true, failed connects and read I/O errors lead to Reconnect instead of reporting
        /// the failure.
        /// </summary>
        public bool IsReconnectingOnAbort = false;

        /// <summary>
        /// The queue must exist before any method locks on it. The queue hears about sends through
        /// onPackSended, and queue changes come back through PackList_OnQueueChanged.
        /// </summary>
        public DriverTCP(byte _addres)
        {
            sBuffer = new System.Collections.Generic.List<byte>();
            packList = new Queue();
            // Subscribes the queue to this driver's send event, so each announced send reaches the
            // queue.
            onPackSended += packList.OnSendPack;
            packList.OnQueueChanged += new SenderDelegate(PackList_OnQueueChanged);
        }
        /// <summary>
        /// Reports the new queue length under the lock, so the count matches the queue at the time
        /// of the change.
        /// </summary>
        private void PackList_OnQueueChanged(object sender)
        {
            if (OnQueueModed != null)
            {
                lock (packList)
                {
                    OnQueueModed(this, packList.Count);
                }
            }
        }
    }

    #region PackRTU
    /// <summary>
    /// Serial Modbus frame: Buffer holds the whole frame including the two trailing CRC bytes, and
    /// the fields below are read straight from fixed offsets in it.
    /// </summary>
    public class PackRTU : Pack
    {
        /// <summary>
        /// The last two bytes of Buffer, low byte first; InicializePack sets it.
        /// </summary>
        public byte[] CRC;

        /// <summary>
        /// Only file-record functions 0x14 and 0x15 carry a file number, read big-endian from bytes
        /// 4–5; any other function gives 0.
        /// </summary>
        public override ushort FileNumber
        {
            get
            {
                if (Function != 0x14 && Function != 0x15)
                    return 0;
                return (ushort)((Buffer[4] << 8) + Buffer[5]);
            }
        }
        public override ushort RecordNumber
        {
            get
            {
                if (Function != 0x14 && Function != 0x15)
                    return 0;
                return (ushort)((Buffer[6] << 8) + Buffer[7]);
            }
        }
        /// <summary>
        /// A length in bytes worked out from the request. For 3 and 4 it is the quantity in bytes
        /// 4–5 times two plus five; for 0x14 it is bytes 8–9 times two plus seven; for 0x15 it is
        /// the frame's own length; fixed values are used otherwise.
        /// </summary>
        public override int CountReplace
        {
            get
            {
                switch (PreFunction)
                {
                    case 1:
                        return 6;
                    case 2:
                        return 6;
                    case 3:
                        // Example: quantity 10 gives 10 * 2 + 5 = 25.
                        return (((((int)Buffer[4]) << 8) + Buffer[5])) * 2 + 5;
                    case 4:
                        return (((((int)Buffer[4]) << 8) + Buffer[5])) * 2 + 5;
                    case 5:
                        return 8;
                    case 6:
                        return 8;
                    case 0x0E:
                        return 8;
                    case 0x0F:
                        return 8;
                    case 0x10:
                        return 8;
                    case 0x11:
                        return 20;
                    case 0x14:
                        // Example: a length of 3 in bytes 8–9 gives 3 * 2 + 7 = 13.
                        return ((((int)Buffer[8]) << 8) + Buffer[9]) * 2 + 7;
                    case 0x15:
                        return Buffer.Length;
                    default:
                        return 7;
                }
            }
        }

        /// <summary>
        /// In a Modbus RTU exception reply the error code follows the address and function bytes,
        /// at index 2.
        /// </summary>
        public override byte ErrCodeIndex
        {
            get
            {
                return 2;
            }
        }
        /// <summary>
        /// The source buffer already ends with a CRC, so none is added again.
        /// </summary>
        public PackRTU(PackRTU newPack) : this(newPack.Buffer, false)
        {
        }

        /// <summary>
        /// Copies the caller's array so later changes to it do not affect the pack; with needCRC,
        /// two CRC bytes are appended.
        /// </summary>
        public PackRTU(byte[] buffer, bool needCRC)
        {

            Buffer = new byte[buffer.Length];
            for (int i = 0; i < Buffer.Length; i++)
                Buffer[i] = buffer[i];
            if (needCRC)
                AddCRC();
            InicializePack();
        }

        /// <summary>
        /// Reads the address, function and trailing CRC from Buffer. If the buffer is too short for
        /// any of those reads, all three fall back to zero values.
        /// </summary>
        private void InicializePack()
        {
            try
            {
                CRC = new byte[2];
                Addres = Buffer[0];
                Function = Buffer[1];
                CRC[0] = Buffer[Buffer.Length - 2];
                CRC[1] = Buffer[Buffer.Length - 1];
            }
            catch
            {
                Addres = 0;
                Function = 0;
                CRC = new byte[2];
            }
        }

        /// <summary>
        /// Same "XX " hex format as Driver.ParseBuffer, with a trailing space.
        /// </summary>
        public override string ToString()
        {
            String str = "";
            foreach (byte t in Buffer)
                str += t.ToString("X2") + " ";
            return str;
        }

        /// <summary>
        /// Lists the register addresses a request covers. The start address is in bytes 2–3 and the
        /// count in bytes 4–5, both big-endian. For file records it lists indexes 0 up to twice the
        /// record length, and for 0x11 it lists nothing.
        /// </summary>
        public override uint[] GetRegNums()
        {
            List<uint> result = new List<uint>();
            switch (PreFunction)
            {
                case 1://0x01
                case 2:
                    {
                        // Example: bytes 2–5 = 00 10 00 03 give start 16 and count 3, so the list
                        // is 16, 17, 18.
                        uint firstoffset = Buffer[3] + ((uint)Buffer[2] << 8);
                        uint cnt = Buffer[5] + (((uint)Buffer[4]) << 8);
                        for (uint i = 0; i < cnt; i++)
                            result.Add(firstoffset + i);
                    }
                    break;
                case 3:
                case 4:
                    {
                        uint firstoffset = Buffer[3] + ((uint)Buffer[2] << 8);
                        uint cnt = Buffer[5] + (((uint)Buffer[4]) << 8);
                        for (uint i = 0; i < cnt; i++)
                            result.Add(firstoffset + i);
                    }
                    break;
                case 5:
                case 6:
                    result.Add(Buffer[3] + ((uint)Buffer[2] << 8));
                    break;
                case 0x0F:
                case 0x10:
                    {
                        uint firstoffset = Buffer[3] + ((uint)Buffer[2] << 8);
                        uint cnt = Buffer[5] + (((uint)Buffer[4]) << 8);
                        for (uint i = 0; i < cnt; i++)
                            result.Add(firstoffset + i);
                    }
                    break;
                case 0x11:
                    break;
                // Not addresses but 0 to 2*rL-1, one entry per byte of the record data.
                case 0x14:
                    {
                        ushort rL = (ushort)((Buffer[8] << 8) + Buffer[9]);
                        for (uint i = 0; i < (((uint)rL) * 2); i++)
                        {
                            result.Add(i);
                        }
                    }
                    break;
                case 0x15:
                    {
                        ushort rL = (ushort)((Buffer[8] << 8) + Buffer[9]);
                        for (uint i = 0; i < (rL * 2); i++)
                        {
                            result.Add(i);
                        }
                    }
                    break;
            }
            return result.ToArray();
        }

        /// <summary>
        /// Frames of four bytes or fewer have no start address, so 0 is returned.
        /// </summary>
        public override ushort GetFirstOffset()
        {
            if (Buffer.Length <= 4)
                return 0;
            return (ushort)(Buffer[3] + (Buffer[2] << 8));
        }
        /// <summary>
        /// Pulls the data bytes out of the frame. Where the byte count and the data start depends
        /// on the function and on whether it is a write. Any index past the end of the buffer makes
        /// the method return null through the catch.
        /// </summary>
        public override byte[] GetRegsBuffer()
        {
            try
            {
                if (Function == 0x14)
                {
                    // The byte at index 3 minus one gives the number of data bytes, copied from
                    // index 5 onward.
                    byte bytes = (byte)(Buffer[3] - 1);
                    byte[] result = new byte[bytes];
                    for (int i = 0; i < bytes; i++)
                        result[i] = Buffer[5 + i];
                    return result;
                }
                if (Function == 0x15)
                {
                    // The count at index 9 is doubled, and data is copied from index 10.
                    byte bytes = (byte)(Buffer[9] * 2);
                    byte[] result = new byte[bytes];
                    for (int i = 0; i < bytes; i++)
                        result[i] = Buffer[10 + i];
                    return result;
                }
                if (isWrite)
                {
                    switch (PreFunction)
                    {
                        case 5:
                            return new byte[] { Buffer[4], Buffer[5] };
                        case 6:
                            return new byte[] { Buffer[4], Buffer[5] };
                        // In a multi-register write request the byte count is at index 6, and the
                        // values start at index 7.
                        case 0x10:
                            {
                                List<byte> res = new List<byte>();
                                for (int i = 0; i < Buffer[6]; i++)
                                    res.Add(Buffer[7 + i]);
                                return res.ToArray();
                            }
                        case 0x47:
                            {
                                List<byte> res = new List<byte>();
                                for (int i = 0; i < Buffer[3]; i++)
                                    res.Add(Buffer[4 + i]);
                                return res.ToArray();
                            }
                        default:
                            {
                                return null;
                            }
                    }
                }
                else
                {
                    // For reads the byte count is at index 2, or at index 3 for 0x47, and the data
                    // follows right after it.
                    int dataByte = (PreFunction == 0x47 ? 3 : 2);
                    List<byte> res = new List<byte>();
                    for (int i = 0; i < Buffer[dataByte]; i++)
                        res.Add(Buffer[dataByte + 1 + i]);
                    return res.ToArray();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Computes CRC-16 (Modbus variant: start 0xFFFF, reflected polynomial 0xA001) over the
        /// current bytes, appends it low byte first, and reinitialises the fields so CRC matches
        /// the new tail.
        /// </summary>
        private void AddCRC()
        {
            byte[] newbuffer = new byte[Buffer.Length + 2];
            for (int i = 0; i < Buffer.Length; i++)
                newbuffer[i] = Buffer[i];
            int crc = 0xffff;
            for (int i = 0; i < Buffer.Length; i++)
            {
                crc ^= newbuffer[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 1) == 1)
                    {
                        crc >>= 1;
                        crc ^= 0xA001;
                    }
                    else
                        crc >>= 1;
                }
            }
            // Low byte first, as Modbus RTU puts it on the wire.
            byte b1 = (byte)(crc & 0xff);
            byte b2 = (byte)(crc >> 8);
            newbuffer[newbuffer.Length - 2] = b1;
            newbuffer[newbuffer.Length - 1] = b2;
            Buffer = newbuffer;
            InicializePack();
        }
        /// <summary>
        /// Recomputes the CRC over everything but the last two bytes and compares it with them. A
        /// buffer shorter than two bytes fails in the catch and returns false.
        /// </summary>
        public bool CheckCRC()
        {
            try
            {
                byte[] crcbuffer = new byte[Buffer.Length - 2];
                for (int i = 0; i < crcbuffer.Length; i++)
                    crcbuffer[i] = Buffer[i];
                int crc = 0xffff;
                for (int i = 0; i < crcbuffer.Length; i++)
                {
                    crc ^= crcbuffer[i];
                    for (int j = 0; j < 8; j++)
                    {
                        if ((crc & 1) == 1)
                        {
                            crc >>= 1;
                            crc ^= 0xA001;
                        }
                        else
                            crc >>= 1;
                    }
                }
                byte b1 = (byte)(crc & 0xff);
                byte b2 = (byte)(crc >> 8);
                byte c1 = Buffer[Buffer.Length - 2];
                byte c2 = Buffer[Buffer.Length - 1];
                if (b1 == c1 && b2 == c2)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the CRC as {low, high}. With fullBuffer it covers every byte, so a frame with a
        /// correct trailing CRC gives {0, 0}; otherwise it leaves out the last two bytes, and a
        /// buffer of two or fewer bytes uses only its first byte.
        /// </summary>
        public byte[] GetCRC(bool fullBuffer)
        {
            // Picks how many leading bytes go into the CRC: all of them, all but the trailing two,
            // or just one for very short buffers.
            int length = fullBuffer ? Buffer.Length : (Buffer.Length > 2 ? Buffer.Length - 2 : 1);
            byte[] crcbuffer = new byte[length];
            for (int i = 0; i < crcbuffer.Length; i++)
                crcbuffer[i] = Buffer[i];
            int crc = 0xffff;
            for (int i = 0; i < crcbuffer.Length; i++)
            {
                crc ^= crcbuffer[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 1) == 1)
                    {
                        crc >>= 1;
                        crc ^= 0xA001;
                    }
                    else
                        crc >>= 1;
                }
            }
            byte b1 = (byte)(crc & 0xff);
            byte b2 = (byte)(crc >> 8);
            return new byte[] { b1, b2 };
        }
    }
    #endregion
}
