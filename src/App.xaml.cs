/*
 * Lets only one copy of the app run at a time, using a named mutex and .NET Remoting IPC. The
 * first instance takes the mutex, publishes an IpcMessage object on an IPC server channel, then
 * sets the UI culture, creates the logger, reads the /silent flag and runs the download-folder
 * migration. A later launch fails to take the mutex, so it connects as a client, sends
 * "MainWindowShow" and shuts itself down. In the first instance that message goes through the UI
 * dispatcher to ReceiveIpcMessage and then to MainWindow. The static Log and ShowLogger route
 * through Current to the single logger.
 */
using System;
using System.Windows;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Threading;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;

using IWshRuntimeLibrary;

namespace SoftwareUpdateUtility
{
	/// <summary>
	/// Callback type that IpcMessage invokes on the UI dispatcher with the arguments another
	/// process sent.
	/// </summary>
	public delegate void    IpcReceiveHandler(string[] args);

	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		private const string	SERVER_CHANNEL = "9f4c40a8-b74e-4a27-94a9-61afad3dc4b4";
		private const string	CHANNEL_NAME = "ipcMessage";
		private const string	IPC_URL = "ipc://" + SERVER_CHANNEL + "/" + CHANNEL_NAME;

		// Ipc通信用の引数.
		private const string	IPC_ARG_MAIN_WINDOWSHOW = "MainWindowShow";

		/// <summary>
		/// Without a Global\ prefix, Windows keeps this mutex name in the current session's
		/// namespace, so the single-instance check applies per logon session.
		/// </summary>
		private const string	MUTEX_NAME = "SoftwareUpdateUtility{78b7268d-b09a-42c8-acf3-b629b1a34b96}";

        /// <summary>
        /// Arguments are lower-cased before comparison, so this constant must stay lower case to
        /// ever match.
        /// </summary>
        public const string ARG_SILENT = "/silent";

		/// <summary>
		/// Logger.
		/// </summary>
		private Logger logger;

		/// <summary>
		/// アプリケーションのインスタンスを取得.
		/// </summary>
		public static new App Current
		{
			get { return (App)Application.Current; }
		}

		/// <summary>
		/// Logger.
		/// </summary>
		public  LoggerWindow    loggerWindow { get; private set; }

		/// <summary>
		/// IPC 受信側.
		/// </summary>
		public IpcMessage IpcMessageObject { get; set; }

        /// <summary>
        /// Static, so other code can read the silent flag without an App reference; only ever set
        /// to true during startup.
        /// </summary>
        public static bool SilentArg { get; set; }
		
		// Mutexオブジェクト.
		private System.Threading.Mutex mutex = new Mutex(false, MUTEX_NAME);
		

		/// <summary>
		/// Maps the saved language setting to a culture name and applies it through
		/// CultureResources, before the logger and windows are created.
		/// </summary>
		private void SetLanguage()
		{
			// 設定された言語を取得.
			String		settingLangString = SettingUtils.GetLanguageSetting();

			// Get the culture name for the language setting.
			String		defaultLangString = CultureResources.GetCultureName(settingLangString);

			// Create CultureInfo.
			System.Globalization.CultureInfo	cultureInfo = new System.Globalization.CultureInfo(defaultLangString, false);

			// Set current culture.
			CultureResources.ChangeCulture(cultureInfo);
		}

		/// <summary>
		/// WaitOne(0, false) tries to take the mutex without waiting; true means no other instance
		/// currently holds it.
		/// </summary>
		private void Application_Startup(object sender, StartupEventArgs e)
		{
            // 多重起動をチェック
            // 1つしか起動していない場合 - 
            if (mutex.WaitOne(0, false) == true)
            {
                // Registered first, so the IPC port is open for later launches before the rest of
                // startup runs.
                CreateIpcServer();

				// 言語の設定.
				SetLanguage();

                logger = new Logger(this.Dispatcher, SettingUtils.GetSettings()._LogLevel);

				// Debug設定からログファイル出力のの設定を見て、Logに追加.
				Setting settingData = SettingUtils.GetSettings();
				// A null _LogFile leaves live file logging off; the logger still exists for Log
				// and ShowLogger.
				if(settingData._LogFile != null)
				{
					logger.StartLiveLog(settingData._LogFile);
				}

                foreach (string arg in e.Args)
                {
                    // ToLower makes matching case-insensitive, e.g. "/SILENT" sets SilentArg;
                    // unknown arguments are ignored.
                    switch (arg.ToLower())
                    {
                        case ARG_SILENT:    // サイレント起動の場合 
                            SilentArg = true;
                            break;
                        default:
                            break;
                    }
                }

                SettingWindow.RenameStartUp();

                UpdateAfterVersionUp();
            }
            // 既に起動済みの場合 - 
            else
            {
                // IPC送信側を作成.
                IpcMessage clientObject = CreateIpcClient();
                
                // 引数.
                string[] args = { IPC_ARG_MAIN_WINDOWSHOW };
                
                // 受け取り処理のメソッドを呼び出す.
                clientObject.SendMessage(args);

                // Mutexを解放して、アプリケーションを終了.
                mutex.Close();
                // Cleared so Application_Exit, raised by the Shutdown below, does not close the
                // handle a second time.
                mutex = null;
                Current.Shutdown();
            }
		}

		/// <summary>
		/// Only the first instance has a logger, so the null check covers the second instance's
		/// exit; the mutex is closed here unless startup already cleared it.
		/// </summary>
		private void Application_Exit(object sender, ExitEventArgs e)
		{
			if(logger != null)
			{
				logger.StopLiveLog();
			}

			// Mutexを解放.
			if (mutex != null)
			{
				mutex.Close();
				mutex = null;
			}
		}

		

		/// <summary>
		/// Drops the message when there is no App or logger yet, e.g. before startup or in an
		/// instance that is shutting down at once.
		/// </summary>
		public static void Log(LogLevel level, string tag, string message)
		{
			if (Current != null && Current.logger != null)
			{
				Current.logger.AddLog(level, tag, message);
			}
		}

		public static void ShowLogger()
		{
			// A LoggerWindow that is not loaded (never shown, or already closed) is replaced by a
			// new one over the same logger.
			if (Current.loggerWindow == null || !Current.loggerWindow.IsLoaded)
			{
				Current.loggerWindow = new LoggerWindow(Current.logger);
			}

			Current.loggerWindow.Show();
		}

		public static string ApplicationVersion
		{
			get
			{
				System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				System.Version v = a.GetName().Version;
				return v.ToString();
			}
		}

		public static string ApplicationPath
		{
			get
			{
				System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
				// Full file-system path of the running assembly.
				return a.Location;
			}
		}

		
		/// <summary>
		/// IPC通信を使用して、別アプリケーションから送られてきた引数を処理する.
		/// </summary>
		/// <param name="args"></param>
		public void ReceiveIpcMessage(string[] args)
		{
			// Runs on the UI thread, because IpcMessage.SendMessage reaches it through
			// Dispatcher.BeginInvoke; unrecognised arguments are skipped.
			foreach(string arg in args)
			{
				switch(arg)
				{
				case IPC_ARG_MAIN_WINDOWSHOW:
					// The as-cast gives null when no MainWindow of this type exists yet, and the
					// show request is then dropped.
					MainWindow mainWindow = this.MainWindow as MainWindow;
					if(mainWindow != null)
					{
						// 表示する.
						mainWindow.ReceiveIpcMessage();
					}
					break;
				}
			}
		}

		/// <summary>
		/// IPCのサーバーを作成する. 
		/// </summary>
		private void CreateIpcServer()
		{
			IpcServerChannel serverChannel = new IpcServerChannel(SERVER_CHANNEL);
			// Passing true to RegisterChannel turns on channel security (ensureSecurity).
			ChannelServices.RegisterChannel(serverChannel, true);

			IpcMessageObject = new IpcMessage();
			// Remote calls to SendMessage on this object end up in this instance's
			// ReceiveIpcMessage.
			IpcMessageObject.ReceiveHandler = ReceiveIpcMessage;

			// Publishes this existing instance under CHANNEL_NAME, so a client that resolves
			// IPC_URL gets a proxy to it.
			RemotingServices.Marshal(IpcMessageObject, CHANNEL_NAME, typeof(IpcMessage));
		}


		/// <summary>
		/// IPCのクライアントを作成する。
		/// </summary>
		/// <returns></returns>
		private IpcMessage CreateIpcClient()
		{
			// Client channels take no port; the server address comes from IPC_URL.
			IpcClientChannel clientChannel = new IpcClientChannel();
			ChannelServices.RegisterChannel(clientChannel, true);

			// GetObject only builds a proxy, with no contact to the server; the connection happens
			// on the first call, SendMessage.
			IpcMessageObject = Activator.GetObject(typeof(IpcMessage), IPC_URL) as IpcMessage;

			return IpcMessageObject;
		}


        #region Update
        // Function to update app after version up
        private void UpdateAfterVersionUp()
        {
            // If there is a download folder in appdata folder. 
            string defaultOldDownloadFolder = SettingUtils.GetDefaultOldDownloadFolderPath();
            // Migrates only when the old download folder exists, the new default folder does not,
            // and the registry holds no download path. It then writes the default path, creates
            // the folder and puts a shortcut to the old folder in it.
            if (Directory.Exists(defaultOldDownloadFolder))
			{
				// If there is no two folder on below
				string defaultDownloadFolderPath = SettingUtils.GetDefaultDownloadFolderPath();
				if (!Directory.Exists(defaultDownloadFolderPath))
				{
					if (!SettingUtils.IsExistDownloadFolderPathInReg())
					{
						SettingUtils.ForceWriteDefaultDownloadFolderPathToRegistry();

						Common.CreateDownloadFolder();

						CreateShortcutToOldFolder();
					}
				}
            }
        }
		#endregion

        #region Private Method

        /// <summary>
        /// Function to create shortcut to old download folder.
        /// </summary>
        private void CreateShortcutToOldFolder()
        {
            // Declared outside try so the finally block can release the COM object.
            IWshShortcut shortcut = null;

            try
            {
                string filePath = SettingUtils.GetDefaultDownloadFolderPath();
                // The shortcut is written inside the new download folder with a fixed .lnk name
                // and points at the old folder.
                filePath = System.IO.Path.Combine(filePath, "TouchDisplayDownloader.lnk");
                
                string oldFilePath = SettingUtils.GetDefaultOldDownloadFolderPath();

                // Create a new instance of IWshRuntimeLibrary.WshShell
                WshShell shell = new IWshRuntimeLibrary.WshShell();


                // CreateShortcut only builds the object in memory; nothing is written to disk
                // until Save.
                shortcut = (IWshShortcut)shell.CreateShortcut(filePath);

                // Set the shortcut properties
                shortcut.TargetPath = oldFilePath;

                // Any failure here is swallowed, so startup goes on without the shortcut.
                shortcut.Save();
            }
            catch (Exception)
            {
            }
            finally
            {
                if (shortcut != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(shortcut);
                    }
                    catch (Exception)
                    {
                    }

                }
            }
        } 
        #endregion
    }

	/// <summary>
	/// Derives from MarshalByRefObject, so clients hold a proxy while SendMessage runs in the
	/// server process on a remoting thread.
	/// </summary>
	public class IpcMessage : MarshalByRefObject
	{
		public void SendMessage(string[] args)
		{
			// BeginInvoke queues the handler on the server's UI thread and returns without
			// waiting, so the client's call does not block on window handling.
			App.Current.Dispatcher.BeginInvoke(ReceiveHandler, new object[] {args});
		}

		/// <summary>
		/// Assigned only in CreateIpcServer; the client never sets it, because the call executes on
		/// the server's instance.
		/// </summary>
		public IpcReceiveHandler ReceiveHandler { get; set; }

		public override object InitializeLifetimeService()
		{
			// A null lease means the object lives forever, so the published object is not
			// disconnected when remoting's default lifetime runs out.
			return null;
		}
	}


}
