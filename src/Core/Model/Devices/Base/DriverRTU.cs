using System;
using System.Linq;
using System.IO.Ports;
using System.Threading;
using System.Collections.Generic;
using BelriZa.Core.Model.Devices.Base;
using System.Diagnostics;

/// <summary>
/// Драйвер для связи по RS-485 интерфейсу. Драйвер работает через SerialPort, на отдельном потоке,
/// асинхронно. На данный момент драйвер поддерживает только общепринятый стандарт протокола MODBUS RTU. В будущем возможна
/// установка других режимов (например - принудительная переинициализация при сбросе в 0 байтов), так что возможно его изменение.
/// </summary>
namespace BelriZa.Core.Model.Devices.Base
{
  /// <summary>
  /// Serial MODBUS RTU driver. A background thread collects incoming bytes into sBuffer, and the
  /// send side takes requests from packList one at a time. A request counts as answered only after
  /// onAnswer accepts the reply, or after its retries run out.
  /// </summary>
  public class DriverRTU
  {
    /// <summary>
    /// Объект, для использования его в синхронизированных операциях - lock
    /// </summary>
    public object locker { get { return packList; } }

    /// <summary>
    /// Принудительный таймаут при ожидании перед отправкой следующей команды. Рекомендуемое время 200 миллисекунд.
    /// </summary>
    private int forcedTimeOut = 0;

    /// <summary>
    /// Принудительный таймаут при ожидании перед отправкой следующей команды. Рекомендуемое время 200 миллисекунд.
    /// </summary>
    public int ForcedTimeOut
    {
      get { return forcedTimeOut; }
      set { forcedTimeOut = value; }
    }

    /// <summary>
    /// Событие которое вызывается когда отправляемый пакет не был получен на запрос.
    /// </summary>
    public event SenderDelegate OnNotRecived;

    #region Делегаты и события
    /// <summary>
    /// Определяет правильный ли принятый пакет. Принятый пакет передается параметром rPack. А пакет на который он пришел ответом находится в свойстве SendedPack
    /// </summary>
    public event PackAnswerDelegate onAnswer;

    /// <summary>
    /// Событие вызывается при изменении размера очереди.
    /// </summary>
    public event SenderIntDelegate OnQueueModed;

    /// <summary>
    /// Событие вызывается после закрытия порта.
    /// </summary>
    public event SenderDelegate onStop;

    /// <summary>
    /// Событие вызывается если требуется закрытие порта, но на контроллер об этом не слалось.
    /// </summary>
    public event SenderDelegate onNeedStop;

    /// <summary>
    /// Событие вызывается после открытия порта.
    /// </summary>
    public event SenderDelegate onStart;

    /// <summary>
    /// Событие вызывается при изменении количества попыток после получения сообщения об ошибке.
    /// </summary>
    public event SenderDelegate OnReplacesChanged;

    /// <summary>
    /// Событие вызывается когда один пакет был успешно отправлен.
    /// </summary>
    public event SenderDelegate onPackSended;

    /// <summary>
    /// Событие вызывается когда возникает ошибка Драйвера.
    /// </summary>
    public event ObjectExceptionDelegate onException;

    /// <summary>
    /// Событие вызывается когда не получилось запустить драйвер. Например не удалось открыть порт.
    /// </summary>
    public event ObjectExceptionDelegate onUnStarted;

    #endregion
    #region Переменные
    /// <summary>
    /// Скорость передачи данных на порту.
    /// </summary>
    public int Settings_BaudRate = 115200;
    /// <summary>
    /// Стоп битов.
    /// </summary>
    public StopBits Settings_StopBits = StopBits.One;
    /// <summary>
    /// Контроль четности на порту.
    /// </summary>
    public Parity Settings_Parity = Parity.None;
    /// <summary>
    /// Название порта для работы.
    /// </summary>
    public String Settings_PortName = "COM3";
    /// <summary>
    /// Таймаут ответа от контроллера.
    /// </summary>
    public int Settings_TimeOut = 250;
    /// <summary>
    /// Количество повторов в случае ошибки, или не получения ответа.
    /// </summary>
    public int Settings_Replaces = 5;

    private bool isFailConnection = false;
    /// <summary>
    /// onNeedStop fires only when the value changes from false to true, so repeated failures report
    /// once until a good reply resets it.
    /// </summary>
    protected bool IsFailConnection
    {
      get { return isFailConnection; }
      set
      {
        if (isFailConnection == value) return;
        isFailConnection = value;
        if (value) if (onNeedStop != null) onNeedStop("устройство не отвечает.");
      }
    }

    /// <summary>
    /// Истина, если устройство не отвечает на запросы.
    /// </summary>
    public bool IsFail { get { return IsFailConnection; } }

    /// <summary>
    /// Сам порт.
    /// </summary>
    private SerialPort spPort = null;

    /// <summary>
    /// Поток в котором было запущено чтение порта.
    /// </summary>
    private Thread tdRead = null;

    /// <summary>
    /// Была ли уже вызвана передача пользовательскому уровню (Фрейму) информации об ошибках чтения получения данных с порта. Предназначения - подождать при таймаутах, если пакет частично пришел
    /// </summary>
    private bool isFailTimeOuts = false;

    /// <summary>
    /// Список пакетов отправляемых драйверу.
    /// </summary>
    protected Queue packList = null;

    /// <summary>
    /// Текущий отправитель.
    /// </summary>
    public byte Addres
    {
      get { return addres; }
      set { addres = value; }
    }
    private byte addres = 0x01;

    /// <summary>
    /// Отправляется ли в текущий момент сообщение.
    /// </summary>
    public bool isSending = false;

    /// <summary>
    /// Буффер считанных с порта байт.
    /// </summary>
    protected List<byte> sBuffer = null;

    /// <summary>
    /// Истина, если подключен порт.
    /// </summary>
    public bool isConnected
    {
      get
      {
        return !is_finaly_closed;
      }
    }

    /// <summary>
    /// Порт, форму работы которого контролирует драйвер.
    /// </summary>
    public SerialPort Port
    {
      get { return spPort; }
      set { spPort = value; }
    }

    /// <summary>
    /// Можно ли отправить сейчас пакет без его накопления в драйвере.
    /// </summary>
    public bool isCanSend
    {
      get
      {
        lock (packList)
          return packList.Count > 0 && isConnected;
      }
    }

    /// <summary>
    /// Количество пакетов в очереди.
    /// </summary>
    public int QueueCount
    {
      get
      {
        lock (packList)
          return packList.Count;
      }
    }

    /// <summary>
    /// Последний пакет в очереди, если возможна отправка.
    /// </summary>
    public Pack Queue_Last
    {
      get
      {
        lock (packList)
          return isCanSend ? packList.Last : null;
      }
    }

    /// <summary>
    /// Последний отправленный пакет.
    /// </summary>
    public Pack LastSendedPack
    {
      get
      {
        lock (packList)
          return packList.SendedPack;
      }
    }

    /// <summary>
    /// Measures the time since the last reply, so the pause before the next request can be
    /// shortened by time already spent.
    /// </summary>
    private Stopwatch sw = new Stopwatch();

    /// <summary>
    /// Функция вызывается при остановке работы драйвера.
    /// </summary>
    public void CallOnStop()
    {
      if (onStop != null) onStop(this);
    }

    private int countReplaces = 5;
    /// <summary>
    /// Установка количества повторов в случае ошибки или не получения ответа.
    /// </summary>
    public int CountReplaces
    {
      get { return countReplaces; }
      // Setting the limit also refills the current counter, so a new limit takes effect for the
      // request in progress.
      set
      {
        countReplaces = value;
        CurrentReplaces = value;
      }
    }

    private int currentReplaces = 5;

    private int CurrentReplaces
    {
      get { return currentReplaces; }
      set
      {
        currentReplaces = value;
        if (OnReplacesChanged != null) OnReplacesChanged(this);
      }
    }



    bool isReSendOnTimeOut = true;
    /// <summary>
    /// Отпралять ли сообщении об ошибке при таймаутах. В драйвере при ошибках где таймаут - он пытается отправить пакет повторно, если эта переменная - истина.
    /// </summary>
    public bool IsReSendOnTimeOut
    {
      get { return isReSendOnTimeOut; }
      set { isReSendOnTimeOut = value; }
    }

    /// <summary>
    /// Количество отправленных пакетов
    /// </summary>
    private int countsended = 0;
    #endregion

    /// <summary>
    /// Конструктор класса драйвера.
    /// </summary>
    public DriverRTU(byte _addres)
    {
      sBuffer = new List<byte>();
      packList = new Queue();
      // Every send passes through this handler. It moves the head of the queue into SendedPack and
      // removes it from the waiting list, so anything that raises onPackSended must leave the pack
      // it sends at index 0 first.
      onPackSended += packList.OnSendPack;

      packList.OnQueueChanged += new SenderDelegate(PackList_OnQueueChanged);
    }

    private void PackList_OnQueueChanged(object sender)
    {
      if (OnQueueModed != null)
      {
        OnQueueModed(this, packList.Count);
      }
    }

    /// <summary>
    /// Инициализация драйвера, на основе выставленных настроек.
    /// </summary>
    private void initialize()
    {
      try
      {
        Port = new SerialPort(Settings_PortName);
      }
      catch
      {
        // If the configured name is rejected by the constructor, COM1 is used instead, and Start
        // reports errors under that name.
        Port = new SerialPort("COM1");
      }
      Port.StopBits = Settings_StopBits;
      Port.BaudRate = Settings_BaudRate;
      Port.Parity = Settings_Parity;

      // The write timeout is never below 500 ms, while the read timeout follows the setting
      // exactly. For example, 250 gives write 500 and read 250.
      Port.WriteTimeout = Settings_TimeOut > 500 ? Settings_TimeOut : 500;
      Port.ReadTimeout = Settings_TimeOut;
      CountReplaces = Settings_Replaces;
    }

    /// <summary>
    /// Добавление пакета в очередь.
    /// </summary>
    public void AddPackToList(Pack pack)
    {
      packList.Add(pack);
    }

    /// <summary>
    /// Ошибка драйвера.
    /// </summary>
    public void MakeException(string message)
    {
      if (onException != null) onException(this, new Exception(message));
    }

    /// <summary>
    /// Отдельный поток для чтения данных с порта.
    /// </summary>
    private void Read()
    {
      try
      {
        while (!is_finaly_closed)
        {
          try
          {
            if (Port == null) continue;
            // Blocks for up to ReadTimeout. A timeout here is the only way the loop learns that a
            // reply has ended or never came.
            var now = (byte)Port.BaseStream.ReadByte();
            sBuffer.Add(now);
            // When no more bytes are pending, the collected bytes are treated as a possible frame.
            // Fewer than 5 bytes cannot hold address, function, one data byte and a two-byte CRC,
            // so the loop keeps waiting.
            if (Port.BytesToRead == 0)
            {
              if (sBuffer.Count < 5) continue;
              Readed();
            }
          }
          catch (TimeoutException)
          {
            // The first timeout only sets the flag, and the second one in a row runs Timed. With
            // ReadTimeout 250, a missing reply is therefore detected after about 500 ms.
            if (isFailTimeOuts)
            {
              Timed();
              isFailTimeOuts = false;
            }
            else
              //Если буффер 0 то просто игнорируем. Таймауты могут происходить по разным причинам.
              isFailTimeOuts = true;

            continue;
          }
          catch (ObjectDisposedException)
          {

            return;
          }
          catch (NullReferenceException e)
          {

            continue;
          }
          catch (System.IO.IOException)
          {
            // A lost port ends the reader thread. The owner is asked to stop through onNeedStop.
            Disconnected();
            return;
          }
          catch (ThreadAbortException)
          {
            return;
          }
          //Нельзя изменять поток драйвера, нельзя пытаться изменить данные свойства свойства порта из неправильного потока.
          catch (InvalidOperationException x)
          {
            onNeedStop(x.Message);
          }
          catch (StackOverflowException e)
          {
            Disconnected();
            //Отсюда будет когда выдернут коннектор и Read будетт неактивным.
          }
          catch (Exception e)
          {
            MakeException(e.Message);
          }
        }
      }
      catch (ThreadAbortException)
      {

      }
      catch (Exception e)
      {
        MakeException(e.Message);
      }
    }

    /// <summary>
    /// Очистка очереди пакетов.
    /// </summary>
    public void ClearQueue()
    {
      lock (packList)
        packList.Clear();
    }

    /// <summary>
    /// Пакет был получен.
    /// </summary>
    protected void PackRecived(PackRTU pack, bool CorrectCRC)
    {
      try
      {
        sw.Reset();
        sw.Start();

        answerexist = true;
        IsFailConnection = false;
        // A bad CRC reaches here only from Timed, after two timeouts. Re-sending with
        // resetReplaces true does not use up a retry.
        if (CorrectCRC == false)
        {
          if (isFailTimeOuts == false) return;
          if (IsReSendOnTimeOut == true)
          {
            MakeException("Ошибка: Контрольная сумма полученного ответа не верна");
            if (OnNotRecived != null) OnNotRecived(this);
            ReSend(true);
            sBuffer.Clear();
            return;
          }
          else
            MakeException("Ошибка: Контрольная сумма полученного ответа не верна");
          if (OnNotRecived != null) OnNotRecived(this);
        }
        else //Если получили правильный пакет вне связки таймаутных ошибок, то вызываем события  получения правильного пакета.
        {
          try
          {
            var now = false;
            // A false result re-sends the same request with a refilled counter. Without a
            // subscriber, now stays false, so every reply is re-sent.
            if (onAnswer != null)
              now = onAnswer(packList.SendedPack as PackRTU, pack);
            if (now == false)
            {
              sw.Stop();
              Thread.Sleep(GetSleepTime(sw.ElapsedMilliseconds));
              ReSend(true);
              return;
            }
          }
          catch (ThreadAbortException)
          {
            //Работает асинхронное чтение - нужно его прервать.
          }
          catch (StackOverflowException)
          {
            return;
          }
          catch (Exception e)
          {
            MakeException(e.Message);
          }
        }

        // Wait out the inter-frame gap before the next request goes on the line.
        sw.Stop();
        Thread.Sleep(GetSleepTime(sw.ElapsedMilliseconds));
        sBuffer.Clear();
        TrySendNext();
      }
      catch (StackOverflowException e)
      {
      }
    }

    private int GetSleepTime(double elapsedMilliseconds)
    {
      // 3.5 character times at 11 bits per character, in milliseconds. At 9600 baud this is about
      // 4.0 ms, and at 115200 about 0.33 ms.
      double target = (11 * 1000 * 3.5) / Port.BaudRate;

      double current = elapsedMilliseconds;

      var need = target - current;

      // Never less than 15 ms, so at usual baud rates the floor decides the pause.
      if (need < 15)
        need = 15;
      return Convert.ToInt32(need);
    }

    /// <summary>
    /// Перепосылка пакета на который не пришел во-время ответ.
    /// </summary>
    /// <param name="resetReplaces">Сбросить счетчик повторных посылок.</param>
    protected void ReSend(bool resetReplaces)
    {
      if (resetReplaces)
        CurrentReplaces = CountReplaces;
      else
      {
        // With CountReplaces 5, TrySendNext sends once and timeouts re-send at 4, 3, 2 and 1. When
        // the counter reaches 0, the request is dropped, the link is marked failed and the next
        // pack is tried: five sends in all.
        if (--CurrentReplaces <= 0)
        {
          IsFailConnection = true;
          TrySendNext();
          return;
        }
      }
      try
      {
        if (Port == null || !Port.IsOpen)
        {
          onNeedStop("Порт закрыт");
          return;
        }
        sBuffer.Clear();
        // The pack is put back at the head first because the onPackSended handler removes index 0
        // and makes it SendedPack again. The queue is left unchanged.
        packList.Insert(0, packList.SendedPack);
        if (onPackSended != null) onPackSended(packList.SendedPack as PackRTU);
        Port.BaseStream.Write(packList.SendedPack.Buffer, 0, packList.SendedPack.Buffer.Count());

      }
      catch (StackOverflowException)
      {
        //Работает асинхронное чтение - нужно его прервать.

      }
      catch (ObjectDisposedException)
      {
        //Работает асинхронное чтение - нужно его прервать.

      }
      catch (NullReferenceException)
      {
        //Работает асинхронное чтение - нужно его прервать.
      }
      //Нельзя изменять поток драйвера, нельзя пытаться изменить данные свойства свойства порта из неправильного потока.
      catch (InvalidOperationException e)
      {
        //Попытка отправки при закрытии программы
      }
      catch (System.IO.IOException e)
      {
        Disconnected();
      }
      catch (Exception e)
      {
        MakeException(e.Message);
        //Отсюда будет когда выдернут коннектор и SendNext будетт неактивным.
      }
    }

    private bool Disconnected()
    {
      // Always returns false. Only onNeedStop tells the owner.
      onNeedStop("потеряна связь с модулем.");
      return false;
    }
    /// <summary>
    /// Попытка отправки следующего по очереди пакета.
    /// </summary>
    protected void TrySendNext()
    {
      sBuffer.Clear();
      // Every new request starts with a full retry counter and an empty receive buffer.
      CurrentReplaces = CountReplaces;
      try
      {
        if (isCanSend)
        {
          SendNextPack();
          isSending = true;
        }
        else isSending = false;
      }
      catch (System.IO.IOException e)
      {
        Disconnected();
      }
      catch (ObjectDisposedException e)
      {
        TrySendNext();
        //Нельзя изменять поток драйвера, нельзя пытаться изменить данные свойства свойства порта из неправильного потока.
      }
      catch (StackOverflowException e)
      {
      }
      catch
      {
        //Отсюда будет когда выдернут коннектор и SendNext будетт неактивным.

        isSending = false;
      }
    }

    /// <summary>
    /// Контроллер прислал какой-то ответ на отправленный ему запрос.
    /// </summary>
    protected void Readed()
    {
      if (packList.SendedPack == null) return;
      // If fewer bytes arrived than the expected reply length and the function byte matches the
      // request, wait for more. A reply whose function byte differs is checked at once.
      if ((packList.SendedPack as PackRTU).CountReplace > sBuffer.Count)
        if (sBuffer.Count > 1)
          if (sBuffer[1] == packList.SendedPack.Buffer[1])
            return;
      var buffer = sBuffer.ToArray();
      var newPack = new PackRTU(buffer, false);
      // Frames with a bad CRC are left in sBuffer, so Timed can still recover a frame from their
      // tail.
      if (newPack.CheckCRC())
        PackRecived(newPack, true);
    }

    /// <summary>
    /// Таймаут между получением сообщений.
    /// </summary>
    protected void Timed()
    {
      try
      {
        // Timeouts while no request is outstanding are ignored.
        if (isSending)
        {
          if (sBuffer.Count >= 5)
          {
            var buffer = sBuffer.ToArray();
            var newPack = new PackRTU(buffer, false);
            bool result = newPack.CheckCRC();


            // If the whole buffer fails, only its last CountReplace bytes are checked, which drops
            // leading noise. For example, with 12 bytes received and 8 expected, bytes 4 to 11 are
            // checked.
            if (result == false)
            {
              int cr = LastSendedPack.CountReplace;
              if (cr < buffer.Length)
              {
                byte[] buff = new byte[cr];
                Array.Copy(buffer, buffer.Length - cr, buff, 0, cr);
                newPack = new PackRTU(buff, false);
                result = newPack.CheckCRC();
              }
            }

            sBuffer.Clear();
            PackRecived(newPack, result);
          }
          else
          {
            // Fewer than 5 bytes counts as no reply. With re-sending on, each such timeout uses
            // one retry; with it off, sending stops until StartSend.
            if (IsReSendOnTimeOut == true)
            {
              MakeException("тайм-аут");
              if (OnNotRecived != null)
                OnNotRecived(this);
              ReSend(false);
            }
            else
            {
              isSending = false;
              MakeException("тайм-аут");
              if (OnNotRecived != null)
                OnNotRecived(this);
            }

          }
        }
      }
      catch (StackOverflowException)
      {
      }
      catch (Exception)
      {
        //Случается от сюда когда вынули контрол и надо остановить отправку данных. т.к. порт был уже закрыт драйвером.
      }

    }

    bool answerexist = false;
    /// <summary>
    /// Отправка следующего пакета.
    /// </summary>
    private void SendNextPack()
    {
      // Fixed pause before every new request, separate from the gap in GetSleepTime.
      Thread.Sleep(ForcedTimeOut);
      var next = packList.First;
      if (next == null) return;
      var bytes = next.Buffer;
      // Each new request needs two fresh timeouts before Timed runs.
      isFailTimeOuts = false;
      try
      {
        // SendedPack is set before the bytes go out, so a reply cannot arrive before the request
        // it answers is known.
        if (onPackSended != null) onPackSended(next as PackRTU);
        Port.BaseStream.Write(bytes, 0, bytes.Length);
        countsended++;
      }
      catch (Exception e)
      {
        MakeException(e.Message);
        // A failed write uses one retry like a timeout.
        ReSend(false);
      }

    }

    /// <summary>
    /// Запуск цикла отправки пакетов, если уже идет отправка - прервет ее, и отправит пакет из буффера.
    /// </summary>
    public void StartSend()
    {
      // Runs on its own thread under the queue lock and starts sending only when no request is
      // outstanding. An exchange in progress is left to finish.
      Thread thr = new Thread(() =>
      {
        lock (packList)
          if (!isSending)
            TrySendNext();
      });

      thr.Name = "DriverRTU_StartSend";
      thr.IsBackground = true;
      thr.Start();
    }

    private bool is_finaly_closed = true;
    /// <summary>
    /// Запуск драйвера.
    /// </summary>
    /// <param name="showEvents">Показывать события (например - начало работы драйвера).</param>
    /// <returns>Истина, если драйвер успешно запущен.</returns>
    public bool Start(bool showEvents)
    {
      try
      {
        answerexist = false;
        // A new SerialPort is built from the Settings_ fields on every start, so changed settings
        // apply at the next Start.
        initialize();
        sBuffer.Clear();

        Port.Open();
        // Must be cleared before the reader thread starts, because its loop exits as soon as the
        // flag is true.
        is_finaly_closed = false;


        tdRead = new Thread(Read);
        tdRead.Name = "DriverRTU_Reading";
        tdRead.IsBackground = true;
        tdRead.Start();
        isSending = false;
        // The field is set directly, so clearing the failure here raises no event.
        isFailConnection = false;
        if (onStart != null & showEvents) onStart(this);

        return true;
      }
      catch (System.IO.IOException e)
      {
        if (onUnStarted != null) onUnStarted(this, new Exception("Порт " + Port.PortName + " не найден."));
        return false;
      }
      catch (ArgumentException e)
      {
        if (onUnStarted != null) onUnStarted(this, new Exception("Неверное имя \"" + Port.PortName + "\" порта."));
        return false;
      }
      catch (UnauthorizedAccessException e)
      {
        if (onUnStarted != null) onUnStarted(this, new Exception("Порт " + Port.PortName + " используется другим приложением."));
        return false;
      }
      catch (Exception e)
      {
        if (onUnStarted != null) onUnStarted(this, e);
        return false;
      }
    }

    /// <summary>
    /// Остановка работы драйвера.
    /// </summary>
    /// <param name="showEvents">Показывать события (например - остановку драйвера).</param>
    public void Stop(bool showEvents)
    {
      // Set first so the reader loop stops before the port goes away.
      is_finaly_closed = true;
      try
      {
        isSending = false; //Чтобы не побить запись казенного номера.
        if (Port != null && Port.IsOpen)
        {
          // Closing the port releases the blocked ReadByte in the reader thread.
          Port.Close();
          Port.Dispose();
          Port = null;
        }
      }
      catch (ThreadAbortException)
      {
        //Работает асинхронное чтение - нужно его прервать.
      }
      catch (Exception e)
      {
      }

      // Gives the reader thread time to leave its loop before Abort is tried.
      Thread.Sleep(100);
      try
      {
        if (tdRead != null) tdRead.Abort();
      }
      catch (ThreadAbortException)
      {
        //Работает асинхронное чтение - нужно его прервать.
      }
      catch (Exception e)
      {
        MakeException(e.Message);
      }

      // Waiting packs are dropped, so a later Start begins with an empty queue.
      packList.Clear();
      Thread.Sleep(500);
      if (onStop != null & showEvents) onStop(this);
    }
  }
}
