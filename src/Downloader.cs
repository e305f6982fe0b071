/*
 * Runs update-related downloads through one shared WebClientEx: the server info XML, the software
 * info XML, and a batch of software files. One status field, guarded by DownloaderStatusLock, acts
 * as a state machine. Each public request starts only from Idle, sets a Get* status and starts
 * DownloadFileAsync; DownloadClient_DownloadFileCompleted then reads that status to decide which
 * completion event to raise. In a file batch, each finished transfer starts a new thread on
 * DoFileDownloadAsync, which checks size and MD5, renames the file into the download folder,
 * records history and either starts the next file or reports the batch result. A timer restarted
 * on each progress callback ends stalled transfers, and URLs under the secure prefix get a login
 * cookie once per instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Timers;
using System.Threading;
using System.IO;
using SoftwareUpdateUtility.DownloaderArgs;
using System.Security.Cryptography;
using SoftwareUpdateUtility;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// Owns the WebClientEx and the watchdog timer, and Dispose releases both. The four events are
    /// invoked directly, with no null check, so a handler must be attached before the matching
    /// request is made.
    /// </summary>
    internal class Downloader : IDisposable
    {
        //=========================================================
        const string TAG = "Downloader";

        /// <summary>
        /// Define constants
        /// </summary>
        private const int DOWNLOAD_TIMEOUT_SEC = 30;    // ダウンロード再開判定のタイムアウト時間(秒)
        /// <summary>
        /// Appended to a file's name while it downloads into the work directory and removed again
        /// on save; for example "setup.exe" is written as "setup.exe.dling".
        /// </summary>
        private const string m_szDownloadingFileTempSuffix = ".dling";

        //--------------------------------------------------------
        // enum
        //--------------------------------------------------------
        public enum eResult
        {
            /// <summary>
            /// Every completion event's args carries one of these values in its Result field; an
            /// empty file list is reported as Cancel rather than Success.
            /// </summary>
            Success,                   //成功
            Cancel,                    //キャンセル
            Err_ConnectServer,         //サーバ接続エラー/ネットワークエラー
            Err_InfoGetFailed,           //情報取得失敗
            Err_DownloadFaild,         //ダウンロード失敗
            Err_DriveFull,             //ドライブ空き容量不足
            Err_SaveFailed,            //ファイル保存先不正
        }

        /// <summary>
        /// GetServerInfo, GetSoftwareInfo and GetFileStart mean a transfer is in flight.
        /// GetFileCompletedOneFile, GetFileError and GetFileCancelled are short-lived states set by
        /// the completion or cancel paths and consumed by DoFileDownloadAsync, which moves on to
        /// Idle or GetFileStart.
        /// </summary>
        private enum eStatus
        {
            Idle,                       // 待機中
            GetServerInfo,              // System情報取得中
            GetSoftwareInfo,            // software情報取得中
            GetFileStart,               // ファイル取得開始 status
            GetFileCompletedOneFile,    // ファイルの取得完了（１ファイル） status
            GetFileError,               // ファイルの取得エラー status
            GetFileCancelled            // ファイルの取得キャンセル status
        }

        //--------------------------------------------------------
        // event
        //--------------------------------------------------------
        internal delegate void RequestServerInfoCompletedEvent(RequestServerInfoCompletedEventArgs arg);
        /// <summary>
        /// Each event has its own delegate type taking the matching args class, so subscribers get
        /// a typed result for that request kind.
        /// </summary>
        internal delegate void RequestSoftwareInfoCompletedEvent(RequestSoftwareInfoCompletedEventArgs arg);
        internal delegate void RequestFileDownloadProgressChangedEvent(RequestFileDownloadProgressChangedEventArgs arg);
        internal delegate void RequestFileDownloadCompletedEvent(RequestFileDownloadCompletedEventArgs arg);

        //--------------------------------------------------------
        // variable
        //--------------------------------------------------------
        readonly object DownloaderStatusLock = new object();

        /// <summary>
        /// Events are raised on whichever thread finds the outcome: the calling thread for early
        /// failures, the client's callbacks, the timer's Elapsed thread, or a worker thread running
        /// DoFileDownloadAsync.
        /// </summary>
        internal event RequestServerInfoCompletedEvent      RequestServerInfoCompleted;
        internal event RequestSoftwareInfoCompletedEvent    RequestSoftwareInfoCompleted;
        internal event RequestFileDownloadProgressChangedEvent RequestFileDownloadProgressChanged;
        internal event RequestFileDownloadCompletedEvent    RequestFileDownloadCompleted;

        /// <summary>
        /// A single client serves every request kind, so only one transfer can run at a time; the
        /// Idle check at the start of each public request keeps to this.
        /// </summary>
        private WebClientEx                           m_DownloadClient = null;
        /// <summary>
        /// Builds the URIs for the server info and software info requests; a null URI from it is
        /// reported as Err_InfoGetFailed.
        /// </summary>
        private DownloaderURLManager m_UrlMan = null;
        /// <summary>
        /// The progress, completion and timer handlers read this value to decide which event, if
        /// any, to raise.
        /// </summary>
        private eStatus m_status = eStatus.Idle;    // DownloaderStatusLockとlockすること
        /// <summary>
        /// Holds the current file's list index, software info and temp path. Validation, renaming,
        /// deletion and progress reporting all read it, so it must be set before each transfer
        /// starts.
        /// </summary>
        private DownloadingFile m_DownloadingFile = null;
        /// <summary>
        /// Files still to fetch, keyed by index. Because it is a SortedDictionary, the first entry
        /// enumerated is the smallest key, so files download in ascending key order. An entry is
        /// removed only after its file is saved.
        /// </summary>
        private SortedDictionary<int,ServerInfoSoftware> m_DownloadingFileList = null;
        /// <summary>
        /// Highest percentage already sent for the current file; only higher values are reported.
        /// It is reset to 0 when a file starts.
        /// </summary>
        private int m_ProgressPercantageReported = 0;
        /// <summary>
        /// Watchdog timer. It is created in the constructor but started only by
        /// RestartProgressWatchTimer.
        /// </summary>
        private System.Timers.Timer mTimer = null;
        /// <summary>
        /// Latest percentage from the progress callback. The timer handler compares it with
        /// m_DownloadProgressLast.
        /// </summary>
        private int m_DownloadProgressCurrent = 0;
        /// <summary>
        /// Snapshot taken at the last timer tick; if it equals the current value at the next tick,
        /// no progress has been seen.
        /// </summary>
        private int m_DownloadProgressLast = 0;
        /// <summary>
        /// Cookie container from a successful login. It is reused for every later secure request,
        /// and it is null until a login succeeds or after a login fails.
        /// </summary>
        System.Net.CookieContainer m_cc = null;
        //=========================================================
        // Start of public access methods
        //=========================================================
        //---------------------------------------------------------
        // Method Name	：Downloader
        // Input Value	：none
        // Return Value	：none
        // Description	：コンストラクタ
        //---------------------------------------------------------
        public Downloader()
        {
            // mTimer is still null here, so this call takes the "progress watch NULL" branch and
            // only sets the status.
            ChangeDownloaderStatus(eStatus.Idle);

            // download client初期化
            m_DownloadClient = new WebClientEx();
            // These handlers are attached once for the object's lifetime and serve all three
            // request kinds, telling them apart by m_status.
            m_DownloadClient.DownloadProgressChanged += DownloadClient_DownloadProgressChanged;
            m_DownloadClient.DownloadFileCompleted += DownloadClient_DownloadFileCompleted;
 
            // progress監視タイマ初期化
            mTimer = new System.Timers.Timer();
            // 30 * 1000 = 30000 ms. The handler stops the timer when it fires, and
            // RestartProgressWatchTimer starts it again.
            mTimer.Interval = DOWNLOAD_TIMEOUT_SEC * 1000; // in msecs
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so the timeout path runs
            // alongside the client's callbacks and competes with them for the lock.
            mTimer.Elapsed += OnElapsed_DownloadProgressWatch;

            // URL manager
            m_UrlMan = new DownloaderURLManager();

            // プレデファインディレクトリの作成
            DownloaderWorkDir.InitDirectories();
        }
        
        /// <summary>
        /// Change the downloader status
        /// </summary>
        /// <param name="status">
        /// the new status
        /// </param>
        private void ChangeDownloaderStatus(eStatus status)
        {
            // mutex 獲得
            lock (DownloaderStatusLock)
            {
                // This is the only place the status changes together with the timer side effects
                // below; DoFileDownloadAsync writes m_status directly instead when it returns to
                // Idle.
                m_status = status;

                // for status to GetFileStart, initialize percentage value.
                if (status == eStatus.GetFileStart)
                {
                    // Each new file starts its reporting from 0, so the first callback above 0% is
                    // sent for every file in a batch.
                    m_ProgressPercantageReported = 0;
                }

                // for progress transfer, initialize and restart watch timer.
                // for progress, stop watch.
                if (status == eStatus.GetFileStart || status == eStatus.GetServerInfo || status == eStatus.GetSoftwareInfo)
                {
                    // Entering any in-flight state gives the new transfer a full 30 s window and
                    // zeroes both progress counters.
                    RestartProgressWatchTimer();
                }
                else if (mTimer != null)
                {
                    Console.WriteLine("progress watch stopped");
                    // Every other state stops the watchdog, so Idle and the short-lived GetFile*
                    // states never time out.
                    mTimer.Stop();
                }
                else
                {
                    // Reached only during construction, before mTimer exists, or after Dispose has
                    // set it to null.
                    Console.WriteLine("progress watch NULL");
                }
            }
        }

        //---------------------------------------------------------
        // Method Name	：RequestServerInfoAsync
        // Input Value	：none
        // Return Value	：none
        // Description	：サーバ情報取得要求（非同期）
        //---------------------------------------------------------
        public void RequestServerInfoAsync()
        {
            // Logs through App.Log as well as the console, unlike most paths in this class.
            App.Log(LogLevel.Info, TAG, "[RequestServerInfoAsync] called.");

            // One args object is filled in by whichever failure path runs below; a success result
            // is built later, in the completion handler.
            RequestServerInfoCompletedEventArgs retArg = new RequestServerInfoCompletedEventArgs();
            {
                // mutex 獲得
                lock (DownloaderStatusLock)
                {
                    // A request made while another is running returns with no event at all, so a
                    // caller that hears nothing should assume the downloader was busy.
                    if (m_status != eStatus.Idle)
                    {
                        Console.WriteLine("RequestServerInfoAsync(): not Idle status, exit (" + m_status.ToString() + ")");
                        return;
                    }
                }

                // Network status check
                if (IsNetworkError())
                {
                    // IsNetworkError only checks whether any network interface is up, so an
                    // unreachable server still passes this step and fails later.
                    App.Log(LogLevel.Info, TAG, "[RequestServerInfoAsync] Network error.");
                    // The status is already Idle here; the call also stops the watchdog.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_ConnectServer;
                    retArg.Info = null;
                    // Raised synchronously on the caller's thread, before RequestServerInfoAsync
                    // returns.
                    RequestServerInfoCompleted(retArg);
                    return;
                }

                // Exceptions from building the URI, logging in or starting the transfer are all
                // reported as Err_InfoGetFailed.
                try
                {
                    // URI取得
                    Uri requestUrl = m_UrlMan.GetUriForRequestServerInfo();
                    // A null URI from the URL manager is reported as Err_InfoGetFailed, not as a
                    // connection error.
                    if (requestUrl != null)
                    {
                        // 認証情報が必要な場合はcookieを取得する
                        bool isAuthReady = true;
                        // Logs in only for secure-prefix URLs and only when no cookie is held yet,
                        // so one login serves every later request on this instance.
                        if (IsAuthInfoNeeded(requestUrl.ToString()) && m_cc == null)
                        {
                            // Shows a modal login dialog and blocks this thread until the user
                            // logs in successfully or closes it.
                            isAuthReady = GetCookieForSecureServer();
                        }

                        // エラーの場合は処理終了
                        if (!isAuthReady)
                        {
                            // A cancelled or failed login is reported as Err_ConnectServer.
                            ChangeDownloaderStatus(eStatus.Idle);
                            retArg.Result = eResult.Err_ConnectServer;
                            retArg.Info = null;
                            RequestServerInfoCompleted(retArg);
                            return;
                        }

                        // 格納先ファイルパス取得
                        string localFileFullPath = GetLocalServerInfoFilePath();
                        // The status must be set before the transfer starts so the completion
                        // handler knows to raise RequestServerInfoCompleted; this also starts the
                        // watchdog.
                        ChangeDownloaderStatus(eStatus.GetServerInfo);

                        // Returns at once; the result arrives later through
                        // DownloadClient_DownloadFileCompleted or the timeout handler.
                        DoDownloadFileAsync(requestUrl, localFileFullPath);

                    }
                    else
                    {
                        // Logged so that a URI the URL manager could not build can be told apart
                        // from a network failure.
                        App.Log(LogLevel.Info, TAG, "[RequestServerInfoAsync] uri is null.");
                        ChangeDownloaderStatus(eStatus.Idle);
                        retArg.Result = eResult.Err_InfoGetFailed;
                        retArg.Info = null;
                        RequestServerInfoCompleted(retArg);
                    }
                }
                catch (Exception ex)
                {
                    // The full exception text goes to the log, and the caller gets only
                    // Err_InfoGetFailed.
                    App.Log(LogLevel.Info, TAG, "[RequestServerInfoAsync] Exception : " + ex.ToString());
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_InfoGetFailed;
                    retArg.Info = null;
                    RequestServerInfoCompleted(retArg);
                }
            }
        }


        //---------------------------------------------------------
        // Method Name	：RequestSoftwareInfoAsync
        // Input Value	： string url, string date
        // Return Value	： none
        // Description	： ソフトウェア情報取得（非同期）
        //---------------------------------------------------------
        public void RequestSoftwareInfoAsync(string url, string date)
        {
            // Same flow as RequestServerInfoAsync, but the URI depends on the given url and date,
            // and a success also carries FilterInfo.
            RequestSoftwareInfoCompletedEventArgs retArg = new RequestSoftwareInfoCompletedEventArgs();
            {
                // mutex 獲得
                lock (DownloaderStatusLock)
                {
                    // Rejects the request silently, with no event, if any other request is
                    // running.
                    if (m_status != eStatus.Idle)
                    {
                        Console.WriteLine("RequestSoftwareInfoAsync(): not Idle status, exit (" + m_status.ToString() + ")");
                        return;
                    }
                }

                // Network status check
                if (IsNetworkError())
                {
                    // On this early failure FilterInfo is not set, so it keeps whatever value the
                    // new args object has by default.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_ConnectServer;
                    retArg.Info = null;
                    RequestSoftwareInfoCompleted(retArg);
                    return;
                }

                try
                {
                    // URI取得
                    Uri requestUrl = m_UrlMan.GetUriForRequestSoftwareInfo(url, date);
                    if (requestUrl != null)
                    {
                        // 認証情報が必要な場合はcookieを取得する
                        bool isAuthReady = true;
                        // The login cookie is shared with the other request kinds, so a login made
                        // for a server info request also covers this one.
                        if (IsAuthInfoNeeded(requestUrl.ToString()) && m_cc == null)
                        {
                            isAuthReady = GetCookieForSecureServer();
                        }

                        // A cancelled or failed login is reported as Err_ConnectServer.
                        if (!isAuthReady)
                        {
                            ChangeDownloaderStatus(eStatus.Idle);
                            retArg.Result = eResult.Err_ConnectServer;
                            retArg.Info = null;
                            RequestSoftwareInfoCompleted(retArg);
                            return;
                        }

                        // 格納先ファイルパス取得
                        string localFileFullPath = GetLocalSoftwareInfoFilePath();
                        // Setting GetSoftwareInfo tells the completion handler to parse the
                        // downloaded XML as both software info and filter info.
                        ChangeDownloaderStatus(eStatus.GetSoftwareInfo);

                        // The XML is saved to the fixed work-directory path, overwriting any
                        // earlier copy.
                        DoDownloadFileAsync(requestUrl, localFileFullPath);
                       
                    }
                    else
                    {
                        App.Log(LogLevel.Info, TAG, "[RequestSoftwareInfoAsync] uri is null.");
                        ChangeDownloaderStatus(eStatus.Idle);
                        retArg.Result = eResult.Err_InfoGetFailed;
                        retArg.Info = null;
                        // Both Info and FilterInfo are nulled on this path, so subscribers can
                        // check either one.
                        retArg.FilterInfo = null;
                        RequestSoftwareInfoCompleted(retArg);
                    }
                }
                catch (Exception)
                {
                    // Exceptions here are not logged; the caller gets only Err_InfoGetFailed.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_InfoGetFailed;
                    retArg.Info = null;
                    retArg.FilterInfo = null;
                    RequestSoftwareInfoCompleted(retArg);
                }
            }
        }

        //---------------------------------------------------------
        // Method Name	：RequestFileDownloadAsync
        // Input Value	：Dictionary<int,ServerInfoSoftware> softList  // ダウンロード対象リスト
        // Return Value	： none
        // Description	： ファイルのダウンロード要求（非同期）
        //---------------------------------------------------------
        public void RequestFileDownloadAsync(Dictionary<int,ServerInfoSoftware> softList)
        {
            // Console-only trace; this request is not written to App.Log.
            Console.WriteLine("RequestFileDownloadAsync() called");

            // All the early failures below raise RequestFileDownloadCompleted on the caller's
            // thread before this method returns.
            RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
            {
                // mutex 獲得
                lock (DownloaderStatusLock)
                {
                    // Only one batch or info request can run at a time; a call made while busy
                    // returns with no event.
                    if (m_status != eStatus.Idle)
                    {
                        Console.WriteLine("RequestFileDownloadAsync(): not Idle status, exit (" + m_status.ToString() + ")");
                        return;
                    }
                }

                // Network status check
                if (IsNetworkError())
                {
                    // The batch is rejected before any file is touched.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_ConnectServer;
                    RequestFileDownloadCompleted(retArg);
                    return;
                }

                // empty list
                if (softList.Count == 0)
                {
                    // An empty list is reported as Cancel, not Success, and no thread is started.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Cancel;
                    RequestFileDownloadCompleted(retArg);
                    return;
                }

                // drive: check available size
                if (!IsDriveFreeSizeValid(softList))
                {
                    // Err_DriveFull is also the result when the size check throws, for example on
                    // an unusable download folder path.
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_DriveFull;
                    RequestFileDownloadCompleted(retArg);
                    return;
                }

                // 認証情報が必要な場合はcookieを取得する
                bool isAuthReady = true;
                // One secure URL anywhere in the list is enough to require a login before any file
                // starts.
                if (IsAuthInfoNeeded(softList) && m_cc == null)
                {
                    // Unlike the info requests, this path catches login exceptions here and
                    // reports them as Err_ConnectServer.
                    try
                    {
                        isAuthReady = GetCookieForSecureServer();
                    }
                    catch (Exception)
                    {
                        isAuthReady = false;
                    }
                }

                // A login failure is reported before any list state or status is changed.
                if (!isAuthReady)
                {
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_ConnectServer;
                    RequestFileDownloadCompleted(retArg);
                    return;
                }
            }

          
            // Clears the previous run's list, which may still hold entries left over from a batch
            // that failed partway.
            if (m_DownloadingFileList != null) 
            {
                m_DownloadingFileList.Clear();              
            }
            // The list is copied, so removing finished entries never changes the caller's
            // dictionary.
            m_DownloadingFileList = new SortedDictionary<int, ServerInfoSoftware>(softList);            //ダウンロード対象リストを作成

             // Replaces the previous run's instance; DoFileDownloadAsync overwrites it with the
             // first entry's details before any transfer starts.
             m_DownloadingFile = new DownloadingFile();                                              //ダウンロード対象インスタンスを作成
             // The percentage is reset again in ChangeDownloaderStatus; both resets happen before
             // the first progress callback.
             m_ProgressPercantageReported = 0;

            // DoFileDownloadAsync accepts GetFileStart as a starting state, and this also starts
            // the watchdog for the time before the first transfer.
            ChangeDownloaderStatus(eStatus.GetFileStart);

            // スレッドの生成start
            Thread tr = new Thread(DoFileDownloadAsync);
            // The caller's UI culture is copied so anything formatted on the worker uses the same
            // culture.
            tr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            // Returns straight away; the first transfer and every later event happen off the
            // calling thread.
            tr.Start(this);
        }

        //---------------------------------------------------------
        // Method Name	：RequestFileDownloadCancelAsync
        // Input Value	：なし
        // Return Value	：なし
        // Description	：ファイルのダウンロードのキャンセル要求（非同期）
        //---------------------------------------------------------
        public void RequestFileDownloadCancelAsync()
        {
            // mutex 獲得
            lock (DownloaderStatusLock)
            {
                // Only file batches can be cancelled; Idle and info requests make this call a
                // no-op.
                if (m_status == eStatus.Idle || m_status == eStatus.GetServerInfo || m_status == eStatus.GetSoftwareInfo)
                {
                    Console.WriteLine("RequestFileDownloadCancelAsync(): not Idle status, exit (" + m_status.ToString() + ")");
                    return;
                }
            }
            // キャンセルの要求
            if (m_DownloadClient.IsBusy)
            {
                Console.WriteLine("Call WebClient.CancelAsync()");
                // The client then completes with Cancelled, and the completion handler sets
                // GetFileCancelled and runs DoFileDownloadAsync, which deletes the temp file and
                // raises Cancel.
                m_DownloadClient.CancelAsync();
            }
            else
            {
                lock (DownloaderStatusLock)
                {
                    // When no transfer is active, only the status changes here. No event is raised
                    // and no thread is started from this path.
                    if (m_status == eStatus.GetFileStart || m_status == eStatus.GetFileCompletedOneFile)
                    {
                        Console.WriteLine("Change status to cancelled");
                        ChangeDownloaderStatus(eStatus.GetFileCancelled);
                    }
                }
            }
        }

        /// <summary>
        /// Do file download async
        /// </summary>
        /// <param name="parameter">
        /// the parameter
        /// </param>
        private void DoFileDownloadAsync(Object parameter)
        {
            // The count covers files not yet saved, including the one about to start or just
            // finished.
            Console.WriteLine("DoFileDownloadAsync() - count: "+ m_DownloadingFileList.Count);

            // status 確認
            lock (DownloaderStatusLock)
            {
                // The whole method runs while holding DownloaderStatusLock, so the progress,
                // completion, timer and cancel paths wait for it, including while the events below
                // are raised.
                if (m_status != eStatus.GetFileStart &&
                    m_status != eStatus.GetFileError &&
                    m_status != eStatus.GetFileCompletedOneFile &&
                    m_status != eStatus.GetFileCancelled)
                {
                    Console.WriteLine("DoFileDownloadAsync(): bad status, exit (" + m_status.ToString() + ")");
                    return;
                }

                // ステータス：ダウンロード(ファイル)成功
                if (m_status == eStatus.GetFileCompletedOneFile)
                {
                    // ダウンロードしたファイルに問題ないか確認
                    // => 保存先へ移動および履歴ファイル上書き

                    // チェック後、保存とともに、movedFileFolder, movedFileNameにパスを格納する
                    bool isSaveByCorrectNameSuccess = false;
                    // These stay empty unless the save succeeds; SaveFileByCorrectName fills them
                    // with the final folder and file name.
                    string movedFileFolder = string.Empty;
                    string movedFileName = string.Empty;
                    // Size and MD5 are checked before renaming. A mismatch skips the save, so a
                    // corrupt download is reported as Err_SaveFailed rather than as a download
                    // error.
                    if (IsDownLoadFileValid())
                    {
                        // May change the name to "name(n).ext" if the plain name is taken; the out
                        // values hold the name actually used.
                        isSaveByCorrectNameSuccess = SaveFileByCorrectName(out movedFileFolder, out movedFileName);
                    }

                    // A history entry is written only after the file is in its final place.
                    if (isSaveByCorrectNameSuccess)
                    {
                        // ファイル保存成功の場合、履歴情報を上書き保存
                        DateTime nowDt = DateTime.Now;
                        // Produces a 14-digit string made of year, month, day, hour, minute and
                        // second.
                        string downloadDate = FormatDate(nowDt);   // yyyyMMddHHmmss format

                        // The record stores the final file name and folder, including any "(n)"
                        // suffix added on collision.
                        HistoryInfo historyInfo = new HistoryInfo(
                            m_DownloadingFile.SoftInfo.p_szAppTag,
                            m_DownloadingFile.SoftInfo.p_szDisplayName,
                            m_DownloadingFile.SoftInfo.p_szVersionNumber,
                            downloadDate,
                            movedFileName,
                            movedFileFolder    );

                        // Written once per saved file, so a batch that fails partway still records
                        // the files already saved.
                        HistoryInfoUtil.UpdateHistoryInfo(historyInfo);

                        //--------------------------
                        // 終わり方さまざまな今回は、ここでダウンロードのパーセンテージを報告しておく
                        RequestFileDownloadProgressChangedEventArgs progressArg = new RequestFileDownloadProgressChangedEventArgs();
                        // This is the only place 100% is sent; the progress handler caps its own
                        // reports at 99 until the file has been validated and saved.
                        progressArg.Index = m_DownloadingFile.Index;
                        progressArg.Percentage = 100;
                        progressArg.ReceivedByte = m_DownloadingFile.SoftInfo.FileSize;
                        progressArg.TotalByte = m_DownloadingFile.SoftInfo.FileSize;
                        RequestFileDownloadProgressChanged(progressArg);
                        //--------------------------

                        // 該当ダウンロード対象インスタンスを削除
                        m_DownloadingFileList.Remove(m_DownloadingFile.Index);
                        // The entry has just been removed, so an index that appears here is never
                        // downloaded again in this run.
                        Console.WriteLine("DoFileDownloadAsync() - download complete: #" + m_DownloadingFile.Index);

                        // ダウンロード対象が無くなったら、ダウンロード成功という通知、
                        // まだ残っていたら、ダウンロード対象インスタンス作成に続ける
                        if (m_DownloadingFileList.Count == 0)
                        {
                            // The last entry has been saved; the batch ends with Success.
                            Console.WriteLine("DoFileDownloadAsync() - all task finished");
                            // The status is set directly, not through ChangeDownloaderStatus; the
                            // watchdog was already stopped when GetFileCompletedOneFile was
                            // entered.
                            m_status = eStatus.Idle;
                            RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
                            retArg.Result = eResult.Success;
                            // Raised on this worker thread while the lock is still held.
                            RequestFileDownloadCompleted(retArg);
                            return;
                        }
                    }
                    else       // ファイル保存に失敗した場合
                    {
                        // One failed save ends the whole batch; entries still in the list are not
                        // attempted, and the next request clears them.
                        Console.WriteLine("DoFileDownloadAsync() - file save failed");

                        // 一時ファイルを削除
                        DeleteDownloadedTempFile();

                        // Idle lets the caller start a new request as soon as it handles
                        // Err_SaveFailed.
                        m_status = eStatus.Idle;
                        RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
                        retArg.Result = eResult.Err_SaveFailed;
                        RequestFileDownloadCompleted(retArg);
                        return;
                    }
                }
                else
                {
                    // ステータス：ダウンロード(ファイル)失敗
                    if (m_status == eStatus.GetFileError)
                    {
                        // The client reported an error for the current file; the batch stops here.
                        Console.WriteLine("DoFileDownloadAsync() - GetFileError Exit");
                        // Removes the partial .dling file; deletion errors are ignored.
                        DeleteDownloadedTempFile();
                        m_status = eStatus.Idle;
                        RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
                        retArg.Result = eResult.Err_DownloadFaild;
                        // If the network is down at this moment, the error is reported as
                        // Err_ConnectServer instead of Err_DownloadFaild.
                        if (IsNetworkError())
                        {
                            retArg.Result = eResult.Err_ConnectServer;
                        }
                        RequestFileDownloadCompleted(retArg);
                        return;
                    }

                    // ステータス：ダウンロードのキャンセル
                    if (m_status == eStatus.GetFileCancelled)
                    {
                        // Reached after a cancel that came through the client's completion
                        // callback.
                        Console.WriteLine("DoFileDownloadAsync() - GetFile Cancelled");
                        DeleteDownloadedTempFile();
                        // Idle is set before Cancel is raised, so a handler may start a new
                        // request at once.
                        m_status = eStatus.Idle;
                        RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
                        retArg.Result = eResult.Cancel;
                        RequestFileDownloadCompleted(retArg);
                        return;
                    }
                }

                // 次ダウンロード対象の取得
                KeyValuePair<int,ServerInfoSoftware> targetKeyValSoft = new KeyValuePair<int,ServerInfoSoftware>();
                // Takes the first entry, which is the smallest key; the list cannot be empty here
                // because empty lists are rejected and the last save returns above.
                foreach (KeyValuePair<int,ServerInfoSoftware> entry in m_DownloadingFileList)
                {
                    targetKeyValSoft = new KeyValuePair<int,ServerInfoSoftware>(entry.Key,entry.Value);
                    break;
                }
                // p_szDownloadUrl must be an absolute URI.
                Uri uri = new Uri(targetKeyValSoft.Value.p_szDownloadUrl);  //ソフトウェアのURL

                // 保存時テンポラリファイル名、パス作成
                string tempFileName = Path.GetFileName(Uri.UnescapeDataString(uri.AbsolutePath));
                // For example, a URL path ending "/Setup%20Tool.exe" is unescaped to "Setup
                // Tool.exe", which becomes "Setup Tool.exe.dling" in the work directory.
                string tempFileNameWithSuffix = MakeTempFileName(tempFileName);
                // Temp files share the work directory with the info XML files.
                string tempFileDestinatonFilePath = Path.Combine(GetDownloadTempFolderPath(), tempFileNameWithSuffix);
                // Console trace of the source URI and the temp path for each file.
                Console.WriteLine(targetKeyValSoft.Value.p_szDisplayName + " - uri: " + uri.ToString() + " --> " + tempFileDestinatonFilePath);

                // 保存先情報をDownloadingFile classのインスタンスを利用して一時保持してから、ダウンロードを行う
                m_DownloadingFile = new DownloadingFile(targetKeyValSoft.Key,targetKeyValSoft.Value, tempFileDestinatonFilePath, tempFileNameWithSuffix);
 
                // ダウンロードを開始
                try
                {
                    // Resets the percentage and restarts the watchdog for this file before the
                    // transfer begins.
                    ChangeDownloaderStatus(eStatus.GetFileStart);
                    // The transfer's outcome comes back through
                    // DownloadClient_DownloadFileCompleted, which starts a new thread on this
                    // method again.
                    DoDownloadFileAsync(uri, tempFileDestinatonFilePath);
                }
                catch (Exception)
                {
                    // If the transfer cannot be started, the batch ends as Err_DownloadFaild.
                    RequestFileDownloadCompletedEventArgs retArg = new RequestFileDownloadCompletedEventArgs();
                    ChangeDownloaderStatus(eStatus.Idle);
                    retArg.Result = eResult.Err_DownloadFaild;
                    RequestFileDownloadCompleted(retArg);
                }
            }
        }

        /// <summary>
        /// Determine whether the download file is valid
        /// </summary>
        /// <returns>
        /// true if download file is valid
        /// </returns>
        private bool IsDownLoadFileValid()
        {
            // Called only after a successful transfer, while DoFileDownloadAsync holds the lock.
            Console.WriteLine("IsDownLoadFileValid() called");
            // Any exception, such as a locked file or a null expected MD5, makes the file count as
            // invalid.
            try
            {
                // ファイルの存在確認
                if (File.Exists(m_DownloadingFile.FilePath))
                {
                    // The file must exist before its size and hash are checked.
                    Console.WriteLine("file exist ");
                    // ファイルサイズの確認
                    if (new FileInfo(m_DownloadingFile.FilePath).Length == m_DownloadingFile.SoftInfo.FileSize)
                    {
                        // The byte length matched the expected FileSize exactly.
                        Console.WriteLine("file size OK " + m_DownloadingFile.SoftInfo.FileSize);

                        // MD5 check
                        if (m_DownloadingFile.SoftInfo.p_szMD5.Equals(ComputeMD5Hash(m_DownloadingFile.FilePath)))
                        {
                            // String.Equals is ordinal and case-sensitive, and ComputeMD5Hash
                            // yields lowercase hex, so the expected MD5 must be lowercase to
                            // match.
                            Console.WriteLine("MD5 OK " + m_DownloadingFile.SoftInfo.p_szMD5);
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            // Returns false when the file is missing, when its size differs from FileSize, or when
            // its MD5 does not match.
            return false;
        }


        /// <summary>
        /// Save the file by correct name
        /// </summary>
        /// <param name="out_folder">
        /// The destination folder
        /// </param>
        /// <param name="out_filename">
        /// The destination file name
        /// </param>
        /// <returns>
        /// true if the file was saved
        /// </returns>
        private bool SaveFileByCorrectName(out string out_folder, out string out_filename)
        {
            // ディレクトリパス, 
            string destFolderPath = GetDownloadFolderPath();

            // ダウンロードしたファイルの「一時ファイル」からファイル名を取得
            string tmpFileName = Path.GetFileName(m_DownloadingFile.FilePath);
            // Strips the temp suffix: "Setup Tool.exe.dling" becomes "Setup Tool.exe".
            string destFileName = MakeOrigFileName(tmpFileName);

            // 保存先ディレクトリパスと保存ファイル名を合わせてファイルパスを作成
            string destFilePath = Path.Combine(destFolderPath, destFileName);

            // Console trace of the first candidate path, before any collision handling.
            Console.WriteLine("destFilePath:" + destFilePath);

            // 該当ファイル名のファイルが存在してしまった場合
            int index = 1;
            // Tries at most 9999 numbered names before giving up.
            int max = 9999;
            bool notFileNameFound = false;
            // The outs are set before the loop, so when there is no collision the plain name is
            // returned.
            out_folder = destFolderPath;
            out_filename = destFileName;
            // Each candidate is built from the original destFileName, so the names tried are
            // "name(1).ext", "name(2).ext" and so on, never "name(1)(2).ext".
            while (System.IO.File.Exists(destFilePath))
            {
                // With "name.ext" through "name(9999).ext" all taken, the search gives up.
                if (index > max)
                {
                    notFileNameFound = true;
                    break;
                }

                // ファイル名を作成
                string ext = System.IO.Path.GetExtension(destFileName); // .exeなど
                // The extension is split off and added back after the counter, so the number sits
                // before it.
                string destFileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(destFileName);
                // Despite the variable's name, the result includes the extension: "Setup Tool.exe"
                // with index 2 becomes "Setup Tool(2).exe".
                destFileNameWithoutExt = destFileNameWithoutExt + "(" + index + ")" + ext;

                // Console trace of each numbered candidate tried.
                Console.WriteLine("destFileNameWithoutExt:" + destFileNameWithoutExt);

                // ファイルパスを更新
                destFilePath = Path.Combine(destFolderPath, destFileNameWithoutExt);

                // 返却用パスを更新
                out_filename = destFileNameWithoutExt;

                // The counter goes up only after a candidate was found to exist.
                index++;
            }

            // The caller sees false with empty outs and reports Err_SaveFailed.
            if (notFileNameFound)
            {
                out_folder = String.Empty;
                out_filename = String.Empty;
                return false;
            }

            // 一時ファイルを、destFilePathのパスを持つファイルに変更する
            try
            {
                // Any exception from the move also yields false; the temp file is then deleted by
                // the caller.
                File.Move(m_DownloadingFile.FilePath, destFilePath);
            }
            catch (Exception)
            {
                out_folder = String.Empty;
                out_filename = String.Empty;
                return false;
            }

            // The out values now hold the folder and name the file was actually saved under.
            return true;
        }

        /// <summary>
        /// Deletes the current temp file and ignores every exception, since this runs on error and
        /// cleanup paths.
        /// </summary>
        private void DeleteDownloadedTempFile()
        {
            // console.writeは処理重いので確認中以外はやめる ("すでに削除されています、の例外処理")
            try
            {
                // File.Delete does not throw when the file is already gone.
                File.Delete(m_DownloadingFile.FilePath);
            }
            catch(Exception)
            {
            }
 
        }

        /// <summary>
        /// Waits up to 10 × 300 ms = 3 s for the client to stop; if it is still busy after ten
        /// tries, nothing is deleted.
        /// </summary>
        private void DeleteDownloadedTempFileWithWait()
        {
            // Ten polls at 300 ms each give a limit of about 3 s.
            int tryCnt = 10;
            try
            {
                while (tryCnt > 0)
                {
                    if (m_DownloadClient.IsBusy)
                    {
                        // Sleeps on the calling thread, which may be the timer thread or the
                        // thread calling Dispose.
                        Thread.Sleep(300);
                        tryCnt--;
                        Console.WriteLine("wait ( " + tryCnt + " )");
                    }
                    else
                    {
                        DeleteDownloadedTempFile();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Calc the MD5
        /// </summary>
        /// <param name="path">
        /// The target file path
        /// </param>
        /// <returns>
        /// the MD5 strings
        /// </returns>
        private string ComputeMD5Hash(string path)
        {
            // ファイルのMD5ハッシュ値を算出し、16進文字列に変換する
            string ret;
            // The file is hashed as a stream, and each byte is formatted as two lowercase hex
            // digits, giving a 32-character string; for example, byte 10 becomes "0a".
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(path))
                ret = string.Join("",md5.ComputeHash(stream).Select(x => string.Format("{0:x2}", x)));
            // The result is compared with p_szMD5 in IsDownLoadFileValid.
            return ret;
        }

        //---------------------------------------------------------
        // Method Name	：RequestHistory
        // Input Value	：none
        // Return Value	：List<HistoryInfo> history
        // Description	：履歴情報取得要求
        //---------------------------------------------------------
        public List<HistoryInfo> RequestHistory()
        {
            // 履歴情報をファイルから取得する
            List<HistoryInfo> history = HistoryInfoUtil.GetHistoryInfo();

            // Returns what HistoryInfoUtil has stored, including the entries DoFileDownloadAsync
            // adds after each saved file.
            return history;
        }

        //=========================================================
        // Start of private methods and event handlers
        //=========================================================
        private void DownloadClient_DownloadProgressChanged(Object sender, DownloadProgressChangedEventArgs e)
        {
            // Every callback, from any request kind, takes the lock and pushes the watchdog back.
            lock (DownloaderStatusLock)
            {
                // Recorded for the timeout handler's comparison.
                m_DownloadProgressCurrent = e.ProgressPercentage;
                // Restarting the timer also sets both counters back to 0, so a timeout fires only
                // after 30 s with no progress callback at all, and at that point the counters are
                // equal.
                RestartProgressWatchTimer();

                // skip in the case of get info
                if (m_status != eStatus.GetFileStart)
                {
                    // Info downloads keep the watchdog alive but report no progress.
                    return;
                }
            }
            // Any exception while reporting progress is ignored, so a failing handler does not
            // affect the transfer.
            try
            {
                if (e.ProgressPercentage % 1 == 0 && e.ProgressPercentage > m_ProgressPercantageReported)
                {
                    // 進捗を報告
                    m_ProgressPercantageReported = e.ProgressPercentage;
                    // Console trace of the percentage and byte counts for each reported step.
                    Console.WriteLine("{0}% ({1}byte 中 {2}byte) ダウンロードが終了しました。", e.ProgressPercentage, e.TotalBytesToReceive, e.BytesReceived);

                    RequestFileDownloadProgressChangedEventArgs retArg = new RequestFileDownloadProgressChangedEventArgs();
                    // The index lets the subscriber match this progress to an entry of the list it
                    // passed in.
                    retArg.Index = m_DownloadingFile.Index;
                    retArg.Percentage = e.ProgressPercentage;
                    // A 100% callback is reported as 99, so completion is shown only after
                    // validation and saving succeed.
                    if (e.ProgressPercentage == 100)
                    {
                        retArg.Percentage = 99;
                        // 99%ダウンロードし終わって100%にならない！（なるべき100%の表記抑えてみる）
                        // 終了処理の中で表示すると、"履歴"は表示されるが%終了画面には%が残らないで完了してしまう
                    }
                    // The byte counts come straight from the client; TotalBytesToReceive is -1
                    // when the server sends no length.
                    retArg.ReceivedByte = e.BytesReceived;
                    retArg.TotalByte = e.TotalBytesToReceive;

                    // Raised on the client's callback thread.
                    RequestFileDownloadProgressChanged(retArg);
                }
            }
            catch
            {
                // ダウンロードでエラー発生ー
            }
        }

        /// <summary>
        /// Routes the end of every transfer, whether cancelled, failed or successful, to the event
        /// that matches the status at that moment.
        /// </summary>
        private void DownloadClient_DownloadFileCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            // 取得ステータスの判定
            eStatus status;
            // The status is read once under the lock, and the branches below act on this snapshot.
            lock (DownloaderStatusLock)
            {
                status = m_status;
            }

            // already in idle, do nothing
            if (status == eStatus.Idle)
            {
                // Idle means the timer or Dispose has already ended the request and reported it,
                // so a late completion is ignored.
                Console.WriteLine("DownloadClient_DownloadFileCompleted() called. Already in idle, do nothing");
                return;
            }

            // "キャンセル"時
            if (e.Cancelled)
            {
                // Cancellation is checked before Error, so a cancelled transfer is never reported
                // as a failure.
                Console.WriteLine("キャンセルされました。");

                // Info requests report Cancel directly; a file batch goes through
                // DoFileDownloadAsync so its temp file gets deleted.
                switch (status)
                {
                    case eStatus.GetServerInfo: // System情報取得時
                        // Idle is set before the event so a handler can start another request.
                        ChangeDownloaderStatus(eStatus.Idle);
                        RequestServerInfoCompletedEventArgs retCanSystemArg = new RequestServerInfoCompletedEventArgs();
                        retCanSystemArg.Result = eResult.Cancel;
                        retCanSystemArg.Info = null;
                        RequestServerInfoCompleted(retCanSystemArg);
                        return;
                    case eStatus.GetSoftwareInfo: // soft情報取得時			
                        // Cancel carries no software or filter info.
                        ChangeDownloaderStatus(eStatus.Idle);
                        RequestSoftwareInfoCompletedEventArgs retCanSoftArg = new RequestSoftwareInfoCompletedEventArgs();
                        retCanSoftArg.Result = eResult.Cancel;
                        retCanSoftArg.Info = null;
                        RequestSoftwareInfoCompleted(retCanSoftArg);
                        return;
                    // The cancelled state is handled by DoFileDownloadAsync on a new thread, so
                    // this callback returns without waiting for the lock held there.
                    case eStatus.GetFileStart:
                        // ここに飛んでくるのでキャンセル判定かますなら「DoFileDownloadAsyncで」<- 新規ステータスも
                        ChangeDownloaderStatus(eStatus.GetFileCancelled);
                        Thread tr = new Thread(DoFileDownloadAsync);
                        tr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        tr.Start(this);
                        return;
                    // The short-lived GetFile* states are ignored here.
                    default:
                        return;
                }
            }
            // "異常終了時"
            if (e.Error != null)
            {
                // Only the message is printed; the exception itself is not passed to subscribers.
                Console.WriteLine("エラー:{0}", e.Error.Message);

                switch (status)
                {
                    // An info error is reported as Err_ConnectServer when no network interface is
                    // up, and as Err_InfoGetFailed otherwise.
                    case eStatus.GetServerInfo: // System情報取得時
                        ChangeDownloaderStatus(eStatus.Idle);
                        RequestServerInfoCompletedEventArgs retSystemArg = new RequestServerInfoCompletedEventArgs();
                        retSystemArg.Result = eResult.Err_InfoGetFailed;
                        if (IsNetworkError())
                        {
                            retSystemArg.Result = eResult.Err_ConnectServer;
                        }

                        retSystemArg.Info = null;
                        RequestServerInfoCompleted(retSystemArg);
                        return;
                    case eStatus.GetSoftwareInfo: // soft情報取得時			
                        // Same mapping as the server info case, for the software info event.
                        ChangeDownloaderStatus(eStatus.Idle);
                        RequestSoftwareInfoCompletedEventArgs retSoftArg = new RequestSoftwareInfoCompletedEventArgs();
                        retSoftArg.Result = eResult.Err_InfoGetFailed;
                        if (IsNetworkError())
                        {
                            retSoftArg.Result = eResult.Err_ConnectServer;
                        }
                        retSoftArg.Info = null;
                        RequestSoftwareInfoCompleted(retSoftArg);
                        return;
                    // A failed file transfer is reported by DoFileDownloadAsync, which deletes the
                    // partial file and chooses between Err_DownloadFaild and Err_ConnectServer.
                    case eStatus.GetFileStart:
                        ChangeDownloaderStatus(eStatus.GetFileError);
                        Thread tr = new Thread(DoFileDownloadAsync);
                        tr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        tr.Start(this);
                        return;
                    default:
                        return;
                }
            }

            // "正常終了時"
            Console.WriteLine("ダウンロードが完了しました。(" + status + ")");

            // Success branch: info requests parse their XML here, and file transfers hand over to
            // the worker thread.
            switch (status)
            {
                case eStatus.GetServerInfo:         // System情報取得時
                    // The XML downloaded to the work directory is loaded into this object.
                    RequestServerInfoCompletedEventArgs retSystemArg = new RequestServerInfoCompletedEventArgs();
                    ServerInfoSystem systemInfo = new ServerInfoSystem();
                    // Check file exist before load
                    string systemFilePath = GetLocalServerInfoFilePath();
                    // A finished transfer with no file on disk is reported as Err_DownloadFaild.
                    if (!File.Exists(systemFilePath))
                    {
                        ChangeDownloaderStatus(eStatus.Idle);
                        retSystemArg.Result = eResult.Err_DownloadFaild;
                        retSystemArg.Info = null; 
                        RequestServerInfoCompleted(retSystemArg);
                        return;
                    }

                    try
                    {
                        // Idle is set before loading and reporting, so a handler can start the
                        // next request from inside the event.
                        ChangeDownloaderStatus(eStatus.Idle);
                        // Parse errors land in the catch below and are reported as
                        // Err_DownloadFaild.
                        ServerInfoBase.LoadFromFile<ServerInfoSystem>(ref systemInfo, systemFilePath );
 
                        retSystemArg.Result = eResult.Success;
                        // A clone is sent, so the subscriber's copy is separate from this local
                        // object.
                        retSystemArg.Info = (ServerInfoSystem)systemInfo.Clone();

                        Console.WriteLine("reporting");
                        // The event is raised on the client's callback thread.
                        RequestServerInfoCompleted(retSystemArg);
                        Console.WriteLine("reported");
                   
                    }
                    catch (Exception)
                    {
                        // The status is already Idle; this call repeats it on the failure path.
                        ChangeDownloaderStatus(eStatus.Idle);
                        retSystemArg.Result = eResult.Err_DownloadFaild;
                        retSystemArg.Info = null;
                        RequestServerInfoCompleted(retSystemArg);
                    }
                    finally
                    {
                        // The XML is deleted whether or not parsing succeeded, so each request
                        // reads a freshly downloaded file.
                        File.Delete(systemFilePath);
                    }
                        
                    // Leaves the switch; nothing follows it in this method.
                    break;

                case eStatus.GetSoftwareInfo: // soft情報取得時
                    RequestSoftwareInfoCompletedEventArgs retSoftArg = new RequestSoftwareInfoCompletedEventArgs();
                    // Starts as an empty list, so a success with no usable entries reports an
                    // empty list rather than null.
                    retSoftArg.Info = new List<ServerInfoSoftware>();
                    List<ServerInfoSoftware> softList = new List<ServerInfoSoftware>();
                    List<SeriesInfo> serieslist = new List<SeriesInfo>();

                    // Check file exist before load
                    string softwareFilePath = GetLocalSoftwareInfoFilePath();
                    // A missing file is reported as Err_DownloadFaild, with Info and FilterInfo
                    // both null.
                    if (!File.Exists(softwareFilePath))
                    {
                        ChangeDownloaderStatus(eStatus.Idle);
                        retSoftArg.Result = eResult.Err_DownloadFaild;
                        retSoftArg.Info = null;
                        retSoftArg.FilterInfo = null; 
                        RequestSoftwareInfoCompleted(retSoftArg);
                        return;
                    }

                    try
                    {
                        // Idle is set first so handlers can start new requests from the event.
                        ChangeDownloaderStatus(eStatus.Idle);
                        // The same XML is read twice: once as the software list and once, below,
                        // as filter info.
                        ServerInfoBase.LoadFromFileAsList<ServerInfoSoftware>(ref softList, softwareFilePath );
 
                        // Both the list and the filter info must load, or the whole result becomes
                        // Err_DownloadFaild.
                        FilterInfo filterInfo = FilterInfo.LoadFromFile(softwareFilePath);  //softwareのXMLはフィルタ情報でもあるため

                        retSoftArg.Result = eResult.Success;

                        foreach (ServerInfoSoftware item in softList)
                        {
                            // Entries with an empty or missing p_szAppTag are dropped, and the
                            // rest are cloned into the result.
                            if (!string.IsNullOrEmpty(item.p_szAppTag))
                            {
                                retSoftArg.Info.Add((ServerInfoSoftware)item.Clone());
                            }
                        }
                        // Filter info is attached only on success.
                        retSoftArg.FilterInfo = filterInfo;

                        // The event is raised on the client's callback thread.
                        RequestSoftwareInfoCompleted(retSoftArg);
                    }
                    catch (Exception ex)
                    {
                        // The exception is printed to the console only; the caller gets
                        // Err_DownloadFaild.
                        Console.WriteLine("Exception: " + ex);
                        ChangeDownloaderStatus(eStatus.Idle);
                        retSoftArg.Result = eResult.Err_DownloadFaild;
                        retSoftArg.Info = null;
                        retSoftArg.FilterInfo = null;
                        RequestSoftwareInfoCompleted(retSoftArg);
                    }
                    finally
                    {
                        // The XML is removed on both success and failure.
                        File.Delete(softwareFilePath);
                    }

                    // Leaves the switch; nothing follows it in this method.
                    break;

                case eStatus.GetFileStart:
                    // This state stops the watchdog while DoFileDownloadAsync validates and saves
                    // the file.
                    ChangeDownloaderStatus(eStatus.GetFileCompletedOneFile);
                    // スレッドの生成を開始する。
                    Thread tr = new Thread(DoFileDownloadAsync);
                    tr.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                    // DoFileDownloadAsync runs on a new thread, so validation, hashing and the
                    // start of the next transfer happen outside this callback.
                    tr.Start(this);
                    break; 

                default:
                    // Any other status at completion is ignored.
                    return;
            }
        }

        /// <summary>
        /// Get the local server info file path
        /// </summary>
        /// <returns>
        /// the file path
        /// </returns>
        private string GetLocalServerInfoFilePath()
        {
            // The fixed path is used both as the download target and as the file that gets parsed,
            // so only one server info request can use it at a time.
            string filePath = Path.Combine(DownloaderWorkDir.WorkDirectory, Common.szSystemInfoXMLFileName);

            return filePath;
        }

        /// <summary>
        /// Get the local software info file path
        /// </summary>
        /// <returns>
        /// the software info file path
        /// </returns>
        /// <remarks>
        /// filter info is also included in this file.
        /// </remarks>
        private string GetLocalSoftwareInfoFilePath()
        {
            // Filter info is read from this same file, so one download serves both results.
            string filePath = Path.Combine(DownloaderWorkDir.WorkDirectory, Common.szSoftwareInfoXMLFileName);

            return filePath;
        }

        /// <summary>
        /// Get the download folder path
        /// </summary>
        /// <returns>
        /// The fulfil path
        /// </returns>
        private string GetDownloadFolderPath()
        {
            // Read from the settings on every call, so a changed download folder applies to the
            // next save and the next space check.
            Setting setting = SettingUtils.GetSettings();
            return setting.DownloadFolderPath;
        }

        /// <summary>
        /// Get the download temporary folder path
        /// </summary>
        /// <returns>
        /// The fulfil path
        /// </returns>
        private string GetDownloadTempFolderPath()
        {
            // Temp files and the info XMLs both live in the work directory.
            return DownloaderWorkDir.WorkDirectory;
        }

        /// <summary>
        /// Make temporary file name
        /// </summary>
        /// <param name="fileName">
        /// The prior file name
        /// </param>
        /// <returns>
        /// The new file name
        /// </returns>
        private string MakeTempFileName(string fileName)
        {
            // For example, "a.exe" becomes "a.exe.dling".
            return ChangeFileName(true,fileName);
        }

        /// <summary>
        /// Make original file name
        /// </summary>
        /// <param name="fileName">
        /// The prior file name
        /// </param>
        /// <returns>
        /// The new file name
        /// </returns>
        private string MakeOrigFileName(string fileName)
        {
            // For example, "a.exe.dling" becomes "a.exe".
            return ChangeFileName(false,fileName);
        }

        /// <summary>
        /// Change file name
        /// </summary>
        /// <param name="addTemp">
        /// true if want to change ".dling" 
        /// </param>
        /// <param name="fileName">
        /// The new file name
        /// </param>
        /// <returns>
        /// The file name
        /// </returns>
        private string ChangeFileName(bool addTemp, string fileName)
        {
            // 想定外の入力はとりあえず返却
            // => エラー処理は行いません。最後の失敗処理にたどり着くはず。
            if (fileName == null)
            {
                // A null name is passed through unchanged, and callers fail later at the file
                // operation.
                return null;
            }

            // ファイル名編集 - ".dling"を付け加えたり取り去ったり。
            if (addTemp)
            {
                // The suffix is appended; the extension is not replaced.
                return fileName + m_szDownloadingFileTempSuffix;
            }

            // 付け加えたファイル名末の「.dling」を取り去る。
            string newFileName = fileName.Replace(m_szDownloadingFileTempSuffix, "");
            // Replace removes every occurrence of the suffix, not just a trailing one; for
            // example, "a.dling.exe.dling" becomes "a.exe".
            return newFileName;
        }

        /// <summary>
        /// Determine whether the drive free size is valid
        /// </summary>
        /// <param name="softList">
        /// The software list
        /// </param>
        /// <returns>
        /// true if it succeeds
        /// </returns>
        private bool IsDriveFreeSizeValid(Dictionary<int ,ServerInfoSoftware> softList)
        {
            // The total of all files must fit on the destination drive.
            long sumFileSize = 0;
            // Only the largest file must fit on the temp drive, because each file is moved out
            // before the next one starts.
            long maxFileSize = 0;

            try
            {
                // For example, with sizes of 100 MB and 300 MB, the temp drive needs more than 300
                // MB free and the destination drive more than 400 MB.
                foreach (ServerInfoSoftware si in softList.Values)
                {
                    sumFileSize = sumFileSize + si.FileSize;
                    if (maxFileSize < si.FileSize)
                    {
                        maxFileSize = si.FileSize;
                    }
                }

                // 一時保存用ドライブの空き容量　> それぞれのソフトウェアのファイル容量のうち最大のもの　であることをチェック
                string tempDLFolderPath = GetDownloadTempFolderPath();
                // The drive is taken from the first character of the path root, so a root of "C:\"
                // gives "C".
                string sRoot = System.IO.Path.GetPathRoot(tempDLFolderPath);
                string sDriveLetter = sRoot.Substring(0,1);
                // This drive check does not test the character first; a non-letter root throws,
                // and the catch then returns false.
                System.IO.DriveInfo tempDriveInfo = new System.IO.DriveInfo(sDriveLetter);

                // A temp drive that is not ready fails the check.
                if (tempDriveInfo.IsReady)
                {
                    long tempDriveFreeSpace = tempDriveInfo.TotalFreeSpace;

                    // Free space equal to the largest file still counts as too little.
                    if (tempDriveFreeSpace <= maxFileSize)
                    {
                        return false;
                    }
                    else
                    {
                        // Console trace of the largest file size against the temp drive's free
                        // space.
                        Console.WriteLine(
                            "IsDriveFreeSizeValid() Max: " +
                            maxFileSize + " / temp Free: " +
                            tempDriveFreeSpace + " -> OK"
                        );
                    }
                }
                else
                {
                    // Not ready means the drive cannot be used right now.
                    return false;
                }

                // 保存先用ドライブの空き容量　> それぞれのソフトウェアのファイル容量の合計
                string destDLFolderPath = GetDownloadFolderPath();
                // The destination folder may be on a different drive from the temp folder.
                sRoot = System.IO.Path.GetPathRoot(destDLFolderPath);
                Console.WriteLine("sRoot: "+sRoot);
                // A network root such as "\\server\share" begins with a backslash, which is not a
                // letter.
                sDriveLetter = sRoot.Substring(0, 1);
                // Non-letter roots skip the destination size check entirely and return true.
                if (!IsDriveLetterVaild(System.Convert.ToChar(sDriveLetter)))
                {
                    Console.WriteLine("Drive letter: *"+ sDriveLetter + "* should be network path. Skip size check");
                    return true;
                }
                // Reached only when the root begins with a letter.
                System.IO.DriveInfo destDriveInfo = new System.IO.DriveInfo(sDriveLetter);
                Console.WriteLine("Drive: " + sDriveLetter);
                // A destination that is not ready falls through to the false below.
                if (destDriveInfo.IsReady)
                {
                    long destDriveFreeSpace = destDriveInfo.TotalFreeSpace;

                    // Free space must be strictly greater than the total of all file sizes.
                    if (destDriveFreeSpace > sumFileSize)
                    {
                        Console.WriteLine(
                            "IsDriveFreeSizeValid() Total: " +
                            sumFileSize + " / free: " +
                            destDriveFreeSpace + " -> OK"
                        );

                        return true;
                    }
                }

                // The destination drive is not ready or lacks space; the caller reports
                // Err_DriveFull.
                return false;
            }
            catch
            {
                // if there is invalid path, false will be returned.
                return false;
            }
        }

        /// <summary>
        /// Returns whether the letter is valid
        /// </summary>
        /// <param name="c">
        /// A character
        /// </param>
        /// <returns>
        /// returns true if the letter is valid for drive letter.
        /// </returns>
        private bool IsDriveLetterVaild(char c)
        {
            // English letter
            if ('a' <= c && c <= 'z'
             || 'A' <= c && c <= 'Z')
            {
                // Only ASCII letters count; any other character, including a backslash, makes the
                // caller treat the path as a network path.
                return true;
            }

            // Any character outside a to z and A to Z is rejected.
            return false;
        }

        /// <summary>
        /// Format the date
        /// </summary>
        /// <param name="dt">
        /// The DateTime
        /// </param>
        /// <returns>
        /// Return YYYYMMDDHMS
        /// </returns>
        private string FormatDate(DateTime dt)
        {
            // ZERO padding 
            string year = string.Format("{0:D4}", dt.Year);
            // D4 and D2 pad with zeros, so every part has a fixed width and the joined string is
            // always 14 digits long.
            string month = string.Format("{0:D2}", dt.Month);
            string day = string.Format("{0:D2}", dt.Day);
            // DateTime.Hour is 0 to 23, so this is a 24-hour clock.
            string hour = string.Format("{0:D2}", dt.Hour);
            string min = string.Format("{0:D2}", dt.Minute);
            string sec = string.Format("{0:D2}", dt.Second);

            // 結合
            string dateStr = year + month + day + hour + min + sec;

            // The result is stored as the download date in each history entry.
            return dateStr;
        }

        //---------------------------------------------------------
        // Method Name	：IsNetworkError
        // Input Value	：none
        // Return Value	：none
        // Description	：ネットワークに接続できているか確認
        //---------------------------------------------------------
        private bool IsNetworkError()
        {
            bool isNetWorkErr = false;

            // GetIsNetworkAvailable is true when any non-loopback, non-tunnel interface is up; it
            // does not show that the server can be reached.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                isNetWorkErr = true;
            }

            // true means no usable network interface was found.
            return isNetWorkErr;
        }


        //---------------------------------------------------------
        // Method Name ：Dispose
        // Input Value ：none
        // Return Value ：none
        // Description ：disposeの実装
        //---------------------------------------------------------
        public void Dispose()
        {
            // timer dispose
            if (mTimer != null)
            {
                // The timer is stopped and detached first so that no timeout runs during teardown.
                mTimer.Stop();
                // Unsubscribing keeps a tick that is already queued from calling the handler
                // again.
                mTimer.Elapsed -= OnElapsed_DownloadProgressWatch;
                // With mTimer null, ChangeDownloaderStatus and RestartProgressWatchTimer skip the
                // timer from now on.
                mTimer = null;
            }

            // download clientを止めて、状態を戻す
            ChangeDownloaderStatus(eStatus.Idle);
            // The status is already Idle, so the completion callback caused by CancelAsync returns
            // early and no event is raised during disposal.
            if (m_DownloadClient.IsBusy)
            {
                Console.WriteLine("Call WebClient.CancelAsync()");
                m_DownloadClient.CancelAsync();
            }
            // After disposal, the wait that follows polls IsBusy for up to 3 s before deleting the
            // current temp file.
            m_DownloadClient.Dispose();

            // 一時ファイルを削除
            // ファイル削除が非同期中だと通らないことがあったので、ダウンロード停止まで待機する。
            DeleteDownloadedTempFileWithWait();

        }

        //---------------------------------------------------------
        // Method Name  ：RestartProgressWatchTimer
        // Input Value  ：none
        // Return Value ：none
        // Description  ：Precondition - mTimer shall be initialized correctly。
        //---------------------------------------------------------
        private void RestartProgressWatchTimer()
        {
            // Zeroing both counters makes a later tick compare equal unless a progress callback
            // arrives after this point.
            m_DownloadProgressCurrent = 0;
            m_DownloadProgressLast = 0;

            if (mTimer != null)
            {
                // Stopping and then starting again resets the countdown to the full 30 s.
                mTimer.Stop();
                mTimer.Start(); 
            }
        }

        //---------------------------------------------------------
        // Method Name  ：OnElapsed_DownloadProgressWatch
        // Input Value  ：none
        // Return Value ：none
        // Description  ：Check the download progress every DOWNLOAD_TIMEOUT_SEC seconds.
        //                If the time is expired, stop everything and 
        //                report error (networking error).
        //---------------------------------------------------------
        private void OnElapsed_DownloadProgressWatch(object sender, EventArgs e)
        {
            // Exceptions are printed and swallowed, because nothing above a timer thread could
            // handle them.
            try
            {
                // The timer is stopped first, so it cannot fire again while the timeout is being
                // handled.
                mTimer.Stop();
                
                string msg = "";
                eStatus status = eStatus.Idle;
                lock (DownloaderStatusLock)
                {
                    // The status is taken as a snapshot here; the switch below acts on this value.
                    status = m_status;
                    msg = "[OnElapsed_DownloadProgressWatch] activated(timeout). - " + status;
                    msg = msg + " - last: " + m_DownloadProgressLast + ", current: " + m_DownloadProgressCurrent;
                }
                App.Log(LogLevel.Info, TAG, msg );
                Console.WriteLine(msg);

                // 異常終了処理
                lock (DownloaderStatusLock)
                {
                    // Counters that differ mean progress has been seen since the last tick, so the
                    // new value is stored and the timer keeps waiting.
                    if (m_DownloadProgressCurrent != m_DownloadProgressLast)
                    {
                        // progress has been detected. No problem.
                        Console.WriteLine("Download is ongoing, continue");
                        m_DownloadProgressLast = m_DownloadProgressCurrent;
                        // The timer is restarted for another 30 s window.
                        mTimer.Start();
                        return;
                    }
                }

                // From here on the request is ended, whatever state it is in.
                Console.WriteLine("OnElapsed_DownloadProgressWatch, report error - " + status);

                // 各ステータスで異常終了する
                switch (status)
                {
                    // A timed-out info request is reported as Err_InfoGetFailed even when the
                    // network is down.
                    case eStatus.GetServerInfo: // System情報取得時
                        RequestServerInfoCompletedEventArgs retInfoArg = new RequestServerInfoCompletedEventArgs();
                        Console.WriteLine("before idle");
                        // Idle is set before the client is cancelled, so its later completion
                        // callback returns early and no second event is raised.
                        ChangeDownloaderStatus(eStatus.Idle);
                        Console.WriteLine("after idle");
                        retInfoArg.Result = eResult.Err_InfoGetFailed;
                        retInfoArg.Info = null;
                        RequestServerInfoCompleted(retInfoArg);
                        break;
                    // Same handling as the server info case, for the software info event.
                    case eStatus.GetSoftwareInfo: // soft情報取得時			
                        RequestSoftwareInfoCompletedEventArgs retSoftArg = new RequestSoftwareInfoCompletedEventArgs();
                        ChangeDownloaderStatus(eStatus.Idle);
                        retSoftArg.Result = eResult.Err_InfoGetFailed;
                        retSoftArg.Info = null;
                        RequestSoftwareInfoCompleted(retSoftArg);
                        break;
                    // A timed-out file transfer ends the whole batch; with the status at Idle,
                    // DoFileDownloadAsync is not started again.
                    case eStatus.GetFileStart:
                        // Download 失敗時にファイルをもし保存していたら消去
                        RequestFileDownloadCompletedEventArgs retTargetArg = new RequestFileDownloadCompletedEventArgs();
                        ChangeDownloaderStatus(eStatus.Idle);
                        retTargetArg.Result = eResult.Err_DownloadFaild;
                        // Raised on the timer thread before the transfer is cancelled below.
                        RequestFileDownloadCompleted(retTargetArg);
                        break;
                 }

                // Runs for every status, including ones not named in the switch above.
                if (m_DownloadClient.IsBusy)
                {
                    Console.WriteLine("Call WebClient.CancelAsync()");
                    m_DownloadClient.CancelAsync();
                }
                // May block the timer thread for up to 3 s while the cancel finishes.
                DeleteDownloadedTempFileWithWait();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[OnElapsed_DownloadProgressWatch] exception: " + ex);
            }
        }

        /// <summary>
        /// Diagnostic only: it logs which proxy, if any, the client would use for the URI, and
        /// ignores every error.
        /// </summary>
        private void ConfirmProxyInfo(Uri uri)
        {
            try
            {
                // The log line always carries the "[RequestServerInfoAsync]" tag, whichever
                // request called this method.
                App.Log(LogLevel.Info, TAG, "[RequestServerInfoAsync] URI: " + uri.ToString());
                IWebProxy proxy = m_DownloadClient.Proxy;
                Uri proxyUri = proxy.GetProxy(uri);
                bool isbypassed = proxy.IsBypassed(uri);
                // A null proxy URI is logged as the text "null".
                string proxyUriStr = proxyUri == null ? "null" : proxyUri.ToString();
                string msg = "Proxy URI: " + proxyUriStr + " / bypassed: " + isbypassed;
                App.Log(LogLevel.Info, TAG, msg);
                Console.WriteLine(msg);
            }
            catch (Exception)
            {
            }
            
        }

        /// <summary>
        /// Determine whether the url needs authentication
        /// </summary>
        /// <param name="url">
        /// the url string
        /// </param>
        /// <remarks> the secure server is using the old cookie authentication method. </remarks>
        /// <returns>
        /// true if the url is authentication needed.
        /// </returns>
        private bool IsAuthInfoNeeded(string url)
        {
            // A case-sensitive prefix test against a fixed secure host; a URL that differs only in
            // letter case does not match.
            if(url.StartsWith("https://secure.vendor.example"))
            {
                return true;
            }

            return false;
        }

            /// <summary>
            /// Determine whether any download target needs authentication
            /// </summary>
            /// <param name="softList">
            /// the software list
            /// </param>
        private bool IsAuthInfoNeeded(Dictionary<int,ServerInfoSoftware> softList)
        {
            // examine all dl target server
            try
            {
                // Returns true as soon as any one entry needs a login.
                foreach (ServerInfoSoftware softInfo in softList.Values)
                {
                    if (IsAuthInfoNeeded(softInfo.p_szDownloadUrl))
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Also reached after an exception such as a null URL, which is then treated as needing
            // no login.
            return false;
        }
        /// <summary>
        /// Do the async download
        /// </summary>
        /// <param name="uri">
        /// the url
        /// </param>
        /// <param name="filePath">
        /// the file path
        /// </param>
        private void DoDownloadFileAsync(Uri uri, string filePath)
        {
            // The proxy lookup is logged first; then the stored cookie container is attached for
            // secure-prefix URIs and cleared for all others, so the session cookies go only to the
            // secure prefix.
            ConfirmProxyInfo(uri);

            // 認証情報が必要なリクエストであるか？ yesならDownloadを行う直前に行っているcookie認証を行う
            if (IsAuthInfoNeeded(uri.ToString()))
            {
                // m_ccをset
                m_DownloadClient.CookieContainer = m_cc;
                Console.WriteLine("[DoDownloadFileAsync] Set CookieContainer");
            }
            else
            {
                // Cleared so cookies from an earlier secure request are not sent to this URI.
                m_DownloadClient.CookieContainer = null;
                Console.WriteLine("[DoDownloadFileAsync] Clear CookieContainer");
            }

            // WebClient throws if a transfer is already running; every caller wraps this call in a
            // try block.
            m_DownloadClient.DownloadFileAsync(uri, filePath);
        }

        /// <summary>
        /// Get cookie for the secure download server
        /// </summary>
        /// <returns>
        /// Returns true if success
        /// </returns>
        private bool GetCookieForSecureServer()
        {
            // The dialog is shown again until a login succeeds or the user cancels it.
            bool isCookieSettingFinished = false;

            while (isCookieSettingFinished == false)
            {
                LoginInformationWindow loginInfoWindow = new LoginInformationWindow();

                // ShowDialog blocks until the window closes; the calling thread must be able to
                // show a WPF window.
                bool? windowresult = loginInfoWindow.ShowDialog();
                // Only an explicit false ends the loop; a null result is treated like true and
                // goes on to check the user name.
                if (windowresult == false)
                {
                    break;
                }
                else 
                {
                    // ユーザIDとパスワードが入っていることの確認
                    if (loginInfoWindow.strUserName != null && loginInfoWindow.strUserName.Length > 0)
                    {
                        // name and password are not empty.
                        string userName = loginInfoWindow.strUserName;
                        // Only the user name is checked for content; an empty password is still
                        // posted.
                        string password = loginInfoWindow.strPassword;

                        string loginFormType = "pwd";
                        // The login form is posted to a fixed URL on the secure host.
                        string postUrl = "https://secure.vendor.example/pkmslogin.form";

                        Hashtable parameters = new Hashtable();
                        parameters["username"] = userName;
                        parameters["password"] = password;
                        // The form sends three fields: username, password and login-form-type.
                        parameters["login-form-type"] = loginFormType;

                        string strPost = "";
                        // The body is built as "key=value&" for each field, with a trailing "&";
                        // Hashtable gives no fixed field order.
                        foreach (string key in parameters.Keys)
                        {
                            // EscapeDataString percent-encodes every value, so the ASCII encoding
                            // below loses no characters.
                            strPost += String.Format("{0}={1}&", key, Uri.EscapeDataString(Convert.ToString(parameters[key])));
                        }

                        // These bytes form the request body, and their length sets ContentLength.
                        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(strPost);

                        // A new container for each attempt collects the cookies set by the login
                        // response.
                        CookieContainer cc = new CookieContainer();

                        System.Net.HttpWebRequest httpReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(postUrl);
                        httpReq.Method = "POST";
                        httpReq.ContentType = "application/x-www-form-urlencoded";
                        // ContentLength must equal the number of bytes written to the request
                        // stream.
                        httpReq.ContentLength = bytes.Length;
                        httpReq.CookieContainer = cc;
 
                        // Opening the request stream connects to the server, and a connection
                        // failure throws from here to the caller.
                        System.IO.Stream reqStream = httpReq.GetRequestStream();
                        reqStream.Write(bytes, 0, bytes.Length);
                        reqStream.Close();

                        System.Net.WebResponse webRes = null;
                        System.IO.Stream resStream = null;
                        System.IO.StreamReader srReadResponse = null;

                        try
                        {
                            // HTTP error statuses throw here, and the exception passes out of this
                            // method after the finally block runs.
                            webRes = httpReq.GetResponse();
                            resStream = webRes.GetResponseStream();
                            // The response body is read as UTF-8.
                            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
                            srReadResponse = new System.IO.StreamReader(resStream, enc);
                            string resStr = srReadResponse.ReadToEnd();

                            // Success is recognized only by this exact title text in the body; the
                            // cookies collected in cc are then kept in m_cc for later requests.
                            if (resStr.Contains("<title>login success</title>"))
                            {
                                // m_cc(WebRequest.CookieContainer)にセットする
                                // このclassは終わるまでは破棄がないので、class scopeのm_ccに代入する。
                                m_cc = cc;

                                // Returning true lets the caller go ahead with the request using
                                // the stored cookie.
                                Console.WriteLine("[SetCookieForSecureServer] Successfully Get CookieContainer");
                                return true;
                            }
                            else
                            {
                                // Any other page means the login failed, and the dialog is shown
                                // again.
                                isCookieSettingFinished = false;
                            }
                        }
                        finally
                        {
                            // The reader, the stream and the response are closed on every outcome,
                            // including exceptions.
                            if (srReadResponse != null)
                            {
                                srReadResponse.Close();
                            }

                            if (resStream != null)
                            {
                                resStream.Close();
                            }

                            if (webRes != null)
                            {
                                webRes.Close();
                            }
                        }
                    }
                }
            }

            // Reached only when the user cancels the dialog; with m_cc null, the next secure
            // request prompts for a login again.
            m_DownloadClient.CookieContainer = null;
            Console.WriteLine("[SetCookieForSecureServer] Error in Set CookieContainer");
            m_cc = null;
            return false;
        }

    }
}
