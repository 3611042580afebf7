using BelriZa.Core.Model;
using BelriZa.Core.Model.Devices.Base;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace BelriZa.Core {
    /// <summary>
    /// Contract for a module being configured. It covers the register pages, the port lifecycle
    /// (UpdateSettings, Start, Stop, ClearQueue), the header and footer panels, and the owner
    /// window for dialogs. Code that needs exclusive use of the module must hold locker.
    /// </summary>
    public interface IDevice
    {
        bool IsNeedLockCalibr { get; }

        /// <summary>
        /// Синхронизационный для использования в lock объект, чтоб быть уверенным что модуль не используется другими методами.
        /// </summary>
        object locker { get; }

        /// <summary>
        /// In Driver this event's second argument is a Searcher.ModulTypes? and may be null.
        /// </summary>
        event SenderSenderDelegate OnNeedReInit;

        /// <summary>
        /// Обновление настроек порта.
        /// </summary>
        /// <param name="option"></param>
        void UpdateSettings(Driver.UpdateSettingsOptions option);

        /// <summary>
        /// Очистка очереди данных отправляемых на модуль.
        /// </summary>
        void ClearQueue();

        /// <summary>
        /// Освобождение ресурсов устройства.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Казенный номер подсоединенного к настройке модуля.
        /// </summary>
        string FactoryNumber { get; }

        /// <summary>
        /// Имя прошивки модуля.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Событие вызывается при получении нового пакета. Т.е. произошел обмен данными между модулем и устройством.
        /// </summary>
        event SenderStringDelegate onPackRecived;

        /// <summary>
        /// Событие вызывается при изменении размера очереди.
        /// </summary>
        event SenderIntDelegate OnQueueModed;

        /// <summary>
        /// Событие вызывается при полной остановке драйвера и закрытия порта.
        /// </summary>
        event SenderDelegate onStop;

        /// <summary>
        /// Событие вызывается когда контроллер не ответил на запрос от драйвера, или берет дополнитильную паузу на обработку команды.
        /// </summary>
        event SenderDelegate onNeedStop;

        /// <summary>
        /// Событие вызывается если требуется вывести сообщение в диалоговом окне о тех или иных событиях
        /// </summary>
        event SenderStringDelegate onMessage;

        /// <summary>
        /// Событие вызывается если возникла необработанная ошибка, требующая остановки работы.
        /// </summary>
        event ObjectExceptionDelegate onException;

        /// <summary>
        /// Событие вызывается если требуется остановить порт.
        /// </summary>
        event ObjectExceptionDelegate onUnStarted;

        /// <summary>
        /// Событие вызывается при запуске драйвера и открытии порта.
        /// </summary>
        event SenderDelegate onStart;

        /// <summary>
        /// Событие вызывается при установке драйвера для работы в фреме (в MainWindow).
        /// </summary>
        event SenderDelegate IsTaskCirclerModed;

        /// <summary>
        /// The byte argument has the same width and meaning as Addres.
        /// </summary>
        event SenderByteDelegate OnNeedChangeAddres;

        /// <summary>
        /// Текущий адрес устройства.
        /// </summary>
        byte Addres { get; set; }

        /// <summary>
        /// Страницы в устройстве.
        /// </summary>
        List<IPage> Pages { get; }

        /// <summary>
        /// Выбранная страница из списка pages.
        /// </summary>
        IPage CurrentPage { get; set; }

        /// <summary>
        /// Истина, если устройство будет использовато в фрейме (MainWindow)
        /// </summary>
        bool IsTaskCircler { get; set; }

        /// <summary>
        /// Материнское окно для модуля. Слой, на который будут выводиться окна о запросах пароля, или сообщений об ошибке.
        /// </summary>
        Window OwnerWindow { get; set; }

        /// <summary>
        /// Нижняя панелька интерфейса.
        /// </summary>
        UserControl vFooter { get; }

        /// <summary>
        /// Верхняя панелька интерфейса.
        /// </summary>
        UserControl vHeader { get; }

        /// <summary>
        /// Представляет собой устройство физически подсоединенным к настройщику.
        /// </summary>
        bool isConnected { get; }

        /// <summary>
        /// Сохранить состояние настроек на диск.
        /// </summary>
        /// <param name="file">Файл, куда будут сохранены настройки.</param>
        bool SaveAs(FileInfo file);

        /// <summary>
        /// Считать с диска настройки, сохраненные с помощью метода SaveAs.
        /// </summary>
        /// <param name="file">Файл, из которого будут считаны настройки</param>
        bool Read(FileInfo file);

        /// <summary>
        /// Считать состояние всех страниц с устройства.
        /// </summary>
        void ReadAll();

        /// <summary>
        /// Остановить драйвер.
        /// </summary>
        /// <param name="param"></param>
        void Stop(bool param);

        /// <summary>
        /// Запустить драйвер.
        /// </summary>
        /// <param name="param"></param>
        /// <param name="trybackground"></param>
        /// <returns></returns>
        bool Start(bool param, bool trybackground);
    }
}
