using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// Keeps the log entries at or above its level, as lines of time, level, tag and message.
    /// AddLog may be called from any thread; Lines is changed only on the UI thread.
    /// </summary>
    public class Logger
    {
        private readonly Dispatcher mDispatcher;
        private readonly int mLogLevel;
        private readonly object mLiveLogLock = new object();
        private StreamWriter mLiveLogWriter = null;

        /// <summary>
        /// The entries, shown by LoggerWindow.
        /// </summary>
        public ObservableCollection<string> Lines { get; private set; }

        public Logger(Dispatcher dispatcher, int logLevel)
        {
            this.mDispatcher = dispatcher;
            this.mLogLevel = logLevel;
            this.Lines = new ObservableCollection<string>();
        }

        public void AddLog(LogLevel level, string tag, string message)
        {
            if ((int)level < this.mLogLevel)
            {
                return;
            }

            string line = String.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, level, tag, message);

            lock (this.mLiveLogLock)
            {
                if (this.mLiveLogWriter != null)
                {
                    this.mLiveLogWriter.WriteLine(line);
                }
            }

            if (this.mDispatcher.CheckAccess())
            {
                this.Lines.Add(line);
            }
            else
            {
                this.mDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => { this.Lines.Add(line); }));
            }
        }

        /// <summary>
        /// Writes each later entry to the file. szLoggerFileWildCard stands for szLoggerFileName in
        /// the program's own folder; any other value is the file's path.
        /// </summary>
        public void StartLiveLog(string file)
        {
            string path = file;
            if (file == Common.szLoggerFileWildCard)
            {
                path = Path.Combine(Common.GetSelfDirectory(), Common.szLoggerFileName);
            }

            lock (this.mLiveLogLock)
            {
                this.mLiveLogWriter = new StreamWriter(path, true);
                this.mLiveLogWriter.AutoFlush = true;
            }
        }

        public void StopLiveLog()
        {
            lock (this.mLiveLogLock)
            {
                if (this.mLiveLogWriter != null)
                {
                    this.mLiveLogWriter.Close();
                    this.mLiveLogWriter = null;
                }
            }
        }
    }
}
