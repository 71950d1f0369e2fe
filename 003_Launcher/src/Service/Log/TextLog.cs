using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Launcher.Service.Log
{
    /// <summary>
    /// Это поточно-упаравляемый класс для создания и ведения лог-файлов.
    /// Он позволяет записывать события в HTML-формате и поддерживает
    /// подчиненное отображение записей. Существующий файл дополняется в конец.
    /// </summary>
    public class TextLog : ILog
    {
        #region Private fields
        /// <summary>
        /// Формат времени записи событий
        /// </summary>
        private readonly string TimeFormat = "HH:mm:ss.fff";

        /// <summary>
        /// Set only after the stream, writer and background thread are all in place; every public
        /// method except Initialize returns early while it is false.
        /// </summary>
        private bool _isInitialized = false;       // Флаг инициализации
        private Stream _lowLevelStream = null;     // Указатель на выходной поток
        private StreamWriter _streamWriter = null; // Указатель на писателя
        /// <summary>
        /// Nesting depth of the current entry: Root resets it to 0, FirstChild adds one,
        /// MessagesLevelUp takes one off but never below 0.
        /// </summary>
        private int _currentSubordinatesNum = 0;   // Ордината текущей записи

        /// <summary>
        /// Для использования в очереди сообщений и ожидания прерывания потока.
        /// </summary>
        private Queue<string> _eventsQueue = new Queue<string>();
        /// <summary>
        /// Lets Close wake the writer thread at once instead of waiting out the one-second poll.
        /// </summary>
        private ManualResetEvent EventWaiter = new ManualResetEvent(false);
        /// <summary>
        /// Held for a whole flush, so the background thread and Close never write to the stream at
        /// the same time.
        /// </summary>
        private object QueueLocker = new object();

        /// <summary>
        /// Background thread, so it never keeps the process alive; entries still queued when the
        /// process ends are lost unless Close was called.
        /// </summary>
        private Thread _writingThread = null;
        private bool _isActive = false;
        #endregion

        #region Public properties

        /// <summary>
        /// Сообщения.
        /// </summary>
        public int MessagesCount
        {
            get
            {
                // Read without either lock, so the count may already be stale when the caller sees
                // it.
                return _eventsQueue.Count;
            }
        }

        #endregion

        #region Protected functions
        /// <summary>
        /// Эта функция позволяет переопределить создание потока.
        /// По-умолчанию поток создается на основании <paramref name="target"/>
        /// и открывается для совместного чтения и записи.
        /// </summary>
        /// <param name="target">Адрес создаваемого потока.</param>
        /// <returns>Готовый к записи поток. При ошибке выбрасывает исключение.</returns>
        protected virtual Stream OnCreateStream(String target)
        {
            // An existing file is appended to; if it cannot be opened for appending, the fallback
            // recreates it and its old contents are lost.
            if (File.Exists(target))
            {
                try
                {
                    return new FileStream(target, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                catch (Exception ex)
                {
                    DebugPrint("OnCreateStream: " + ex.Message);
                    return new FileStream(target, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
            }
            else
            {
                return new FileStream(target, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
        }

        /// <summary>
        /// Вставить заголовок.
        /// </summary>
        private void InsertHeader()
        {
            // The header goes in only when the stream is empty, so an appended file keeps a single
            // head section.
            this._streamWriter.WriteLine("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=cp-1251\">");
            this._streamWriter.WriteLine("<style type=\"text/css\">WAR{ color: #00FF00; }</style>");
            this._streamWriter.WriteLine("<style type=\"text/css\">EX{ color: #DC8C28; }</style>");
            this._streamWriter.WriteLine("<style type=\"text/css\">FATAL{ color: #FF0000; }</style>");
            this._streamWriter.WriteLine("</head><body>");
        }

        /// <summary>
        /// Вставить логовую запись
        /// </summary>
        private void InsertRecord()
        {
            // Marks the start of each session in the file with a bold time stamp.
            this._streamWriter.WriteLine("<BR><b>" + DateTime.Now.ToString(TimeFormat) + "</b><BR>");
        }

        /// <summary>
        /// Поточная функция.
        /// </summary>
        private void ThreadRoutine()
        {
            // Polls about once a second; an exception from a flush is swallowed so that one failed
            // write does not stop later flushes.
            while (this._isActive)
            {
                try
                {
                    FlushMessages();
                }
                catch (Exception) { }
                // Returns early when Close sets the event, and the loop then ends because
                // _isActive is already false.
                EventWaiter.WaitOne(1000);
            }
        }

        /// <summary>
        /// Производит фактическую запись в лог-файл
        /// </summary>
        private void FlushMessages()
        {
            // Entries are dequeued under the queue's own lock, the same one DebugPrint takes to
            // enqueue, so producers are not blocked during the write itself.
            lock (QueueLocker)
            {
                // Счетчик прочитанных событий
                int flushedCount = 0;

                while (_eventsQueue.Count != 0)
                {
                    // Получаем очередное событие из очереди сообщений
                    string timeString = String.Empty;
                    lock (_eventsQueue)
                    {
                        timeString = _eventsQueue.Dequeue();
                    }

                    // Протоколируем событие (если это не пустая строка)
                    if (timeString != String.Empty)
                    {
                        // Every entry is written on its own HTML line; empty strings are dropped
                        // and are not counted.
                        _streamWriter.WriteLine(timeString + "<BR>");
                        flushedCount++;
                    }
                }

                // Вызываем сброс потока, если были записаны данные 
                if (flushedCount != 0) _streamWriter.Flush();
            }
        }
        #endregion

        #region Public functions

        /// <summary>
        /// Инициализировать лог-файл.
        /// target - путь к создаваемому лог-файлу.
        /// В случае ошибки во время создания поток закрывается,
        /// а объект остается неинициализированным.
        /// </summary>
        public void Initialize(string target)
        {
            // A second call is refused even when the first one ended in failure.
            if (_isInitialized)
            {
                throw new Exception("Object was already initialized");
            }

            try
            {
                // Создаем поток. При любой ошибке выбрасывается исключение. 
                _lowLevelStream = OnCreateStream(target);

                // Если у нас получился нормальный поток
                if (_lowLevelStream != null)
                {
                    // Windows-1251, which the header's charset declaration assumes (Encoding.Default
                    // is UTF-8 on .NET; code pages need their provider registered).
                    Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                    _streamWriter = new StreamWriter(_lowLevelStream, Encoding.GetEncoding(1251));

                    // Если у нас новый файл на целевом пути, то выводим HTML хэдер.
                    if (_lowLevelStream.Length == 0) InsertHeader();

                    // Вставляем отметку времени начала записи
                    InsertRecord();
                }
                else
                {
                    throw new Exception("Cannot create stream on target " + target);
                }

                // Флаг инициализации
                _isInitialized = true;

                // Флаг того что мы вызвали поток
                this._isActive = true;

                // Инициализация нового писательского потока и его запуск.
                _writingThread = new Thread(new ThreadStart(ThreadRoutine));
                // Thread settings must be applied before Start.
                _writingThread.IsBackground = true;
                _writingThread.Priority = ThreadPriority.BelowNormal;
                _writingThread.Start();
            }
            catch (Exception ex)
            {
                // On any failure the stream is closed and references are cleared, so the object
                // stays uninitialized and later calls are no-ops; the exception is not rethrown.
                if (_lowLevelStream != null) _lowLevelStream.Close();
                _lowLevelStream = null;
                _streamWriter = null;
                _isInitialized = false;
            }
        }

        /// <summary>
        /// Закрыть лог-файл.
        /// В случае любой ошибки ссылки на поток все равно сбрасываются.
        /// </summary>
        public void Close()
        {
            if (!_isInitialized) return;

            try
            {
                // Cleared before the event is set so that the woken thread sees it and leaves its
                // loop.
                this._isActive = false;

                // Пробуждаем писательский поток
                EventWaiter.Set();

                // Вызываем сброс потока
                FlushMessages();

                // Closing the writer writes what it still holds and closes the file.
                _streamWriter.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                // The file is released and references are dropped in every case, even when the
                // final flush throws.
                _lowLevelStream.Close();
                _lowLevelStream = null;
                _streamWriter = null;
            }

            _isInitialized = false;
        }

        /// <summary>
        /// Вывести событие в лог-файл
        /// </summary>
        /// <param name="message">сообщение, которое будет записано в лог-файл</param>
        /// <param name="ordinate">определяет подчиненность данного сообщения</param>
        /// <param name="level">определяет важность сообщения</param>
        public void DebugPrint(string message, LogMessageSubordinate ordinate, LogMessageLevel level)
        {
            // Messages sent before Initialize, or after Close, are silently discarded.
            if (!_isInitialized) return;

            // Определяем подчиненность сообщения
            switch (ordinate)
            {
                case LogMessageSubordinate.Root:
                    _currentSubordinatesNum = 0;
                    break;

                case LogMessageSubordinate.FirstChild:
                    _currentSubordinatesNum++;
                    break;
            }

            // Определяем формат вывода (задаем жирный шрифт)
            string mesTimePref = "<b>[" + DateTime.Now.ToString(TimeFormat) + "]</b>";

            string mesLeftPref = String.Empty;

            // Формируем отступ в зависимости от подчиненности сообщения
            int formatLength = 1 + (_currentSubordinatesNum * 4);

            for (int i = 0; i < formatLength; i++)
            {
                // At depth 0 the prefix is a single space. At depth 2 it is 9 characters: a space,
                // six dashes, ">" and a space, giving " ------> ".
                if (i == 0 || i == formatLength - 1 || _currentSubordinatesNum == 0)
                    mesLeftPref += " ";
                else if (i == formatLength - 2)
                    mesLeftPref += ">";
                else
                    mesLeftPref += "-";
            }

            // Устанавливаем формат сообщения
            switch (level)
            {
                // ... как важный
                case LogMessageLevel.Important:
                    // The message text is inserted without HTML escaping, so any markup in it is
                    // rendered by the browser.
                    message = "<ins><b>" + message + "</b></ins>";
                    break;

                // ... как назидательный
                case LogMessageLevel.Notice:
                    message = "<i>" + message + "</i>";
                    break;
            }

            // код событий в <code>
            string fixedMessage = "<code>" + mesTimePref + mesLeftPref + message + "</code>";

            // Добавляем событие в очередь сообщений
            lock (_eventsQueue)
            {
                // The time stamp is taken now, so the written time is when the entry was queued,
                // not when it was flushed.
                _eventsQueue.Enqueue(fixedMessage);
            }
        }

        /// <summary>
        /// Вывести событие в лог-файл
        /// </summary>
        /// <param name="message">сообщение</param>
        /// <param name="ordinate">определяет подчиненность данного сообщения</param>
        public void DebugPrint(String message, LogMessageSubordinate ordinate)
        {
            // LogMessageLevel.Normal
            DebugPrint(message, ordinate, LogMessageLevel.Normal);
        }

        /// <summary>
        /// Вывести событие в лог-файл
        /// </summary>
        /// <param name="message">сообщение</param>
        public void DebugPrint(String message)
        {
            // LogMessageSubordinate.Root, LogMessageLevel.Normal
            DebugPrint(message, LogMessageSubordinate.Root, LogMessageLevel.Normal);
        }

        /// <summary>
        /// Повысить уровень иерархии журнала.
        /// </summary>
        public void MessagesLevelUp()
        {
            // Depth is clamped at 0, so calling this at root level does nothing.
            if (_currentSubordinatesNum > 0)
            {
                _currentSubordinatesNum--;
            }
        }

        #endregion
    }
}
