/*
 * Runs the update utility's main window. Server info is requested from the Downloader on a
 * background thread, and the software list is requested only when the server's update stamp has
 * changed. That list is merged with the local install history into an observable collection bound
 * to the list view, and checked rows are sent back to the Downloader for download. Downloader
 * callbacks that arrive off the UI thread are re-posted through the Dispatcher before they touch
 * controls. A Hidden window marks silent mode: results go to a tray balloon, failures retry on a
 * 30-minute timer, and the tray menu, a balloon click or an IPC message reveal the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Globalization;
using SoftwareUpdateUtility.DownloaderArgs;
using SoftwareUpdateUtility.Properties;

namespace SoftwareUpdateUtility
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Single Downloader owned by the window; Initialize subscribes its four events and
        /// MainWindow_Closed disposes it and detaches them.
        /// </summary>
        private Downloader mDownloader = new Downloader();
        /// <summary>
        /// Install history keyed by p_szAppTag, replaced wholesale by SendRequestHistory; the list
        /// views use it to decide whether a server item is installed and whether its version is
        /// newer.
        /// </summary>
        private Dictionary<string, HistoryInfo> mHistoryInfoList = new Dictionary<string, HistoryInfo>();
        /// <summary>
        /// Last software list received from the server, kept so the rows can be rebuilt without a
        /// new request: when the stamp is unchanged, when hide-old is toggled, or when the product
        /// filter changes.
        /// </summary>
        private List<ServerInfoSoftware> mSoftList = new List<ServerInfoSoftware>();
        /// <summary>
        /// Server info from the last successful request; null before the first success and reset to
        /// null on failure, which makes CheckSoftwareListUpdate treat the next response as changed.
        /// </summary>
        private ServerInfoSystem mServerInfo;
        /// <summary>
        /// Number of rows checked for the current download batch; it is the denominator shown in
        /// the progress text.
        /// </summary>
        private int mDownloadTotal = 0;
        /// <summary>
        /// Number of distinct rows that have started reporting progress in the current batch,
        /// capped at mDownloadTotal.
        /// </summary>
        private int mDownloadCnt = 0;
        /// <summary>
        /// UiIndex of the row most recently reported by a progress event; -1 makes the first report
        /// of a batch count as a new row.
        /// </summary>
        private int mDownloadingIndex = -1;
        private const string TAG = "MainUI";
        /// <summary>
        /// App tags downloaded during this session; GetDownloaedStatus uses it to keep the complete
        /// status when rows are rebuilt. A tag is removed when the row is queued again or when a
        /// newer version is seen.
        /// </summary>
        private List<string> mDownloadedTagList = new List<string>();
        /// <summary>
        /// Rows bound to the list view. Each adapter's UiIndex equals its position here, because
        /// rows are added after a Clear with a counter that only advances for added rows; the
        /// progress handler indexes this collection directly by arg.Index.
        /// </summary>
        private ObservableCollection<SoftwareInfoAdapter> mSoftwareInfoItems;

        // Tray icon
        private NotifyIcon mNotifyIcon;
        /// <summary>
        /// Tray context menu; notifyIcon_MouseUp attaches it to the icon only while it is being
        /// shown.
        /// </summary>
        private ContextMenuStrip mContextMenuStrip;
        private ToolStripMenuItem mStripMenuOpen;
        private ToolStripMenuItem mStripMenuExit;

        /// <summary>
        /// True while a server request started from silent mode, the tray or the retry timer is in
        /// flight; DoMenuOpen checks it so that revealing the window does not start a second
        /// request. Both completion handlers clear it.
        /// </summary>
        private bool mNotifyRequest = false;
        /// <summary>
        /// Silent-mode retry timer, created by RestartSilentTimer; it stays null until a request
        /// fails in silent mode.
        /// </summary>
        private DispatcherTimer mDispatcherTimer;
        /// <summary>
        /// Set once the server's info message has been shown, so it appears at most once for the
        /// life of the window.
        /// </summary>
        private bool mShowInfoMessage = false;

        // Easter egg for staff. Shift + 7 click to open the logger.
        private const long DebugAvailableTime = 100000000;
        /// <summary>
        /// End tick of the current seven-click window; DebugAvailableTime is 100,000,000 ticks of
        /// 100 ns, which is 10 seconds.
        /// </summary>
        private long DebugAvailableTickCount = 0;
        /// <summary>
        /// Shift-clicks counted inside the current window.
        /// </summary>
        private int DebugClickCount = 0;

        /// <summary>
        /// Process when explanation area is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void TextBlockExplanation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // open logger with easter egg.
            if (e.LeftButton == MouseButtonState.Pressed && Keyboard.IsKeyDown(Key.LeftShift))
            {
                // DateTime ticks are 100 ns units, the same unit as DebugAvailableTickCount.
                long now = DateTime.Now.Ticks;
                // Once the window has expired, the next click opens a new 10-second window with
                // the count at zero. For example, six clicks, a pause of 11 seconds and then one
                // click leave the count at 1.
                if (now > this.DebugAvailableTickCount)
                {
                    this.DebugAvailableTickCount = now + MainWindow.DebugAvailableTime;
                    this.DebugClickCount = 0;
                }  
                this.DebugClickCount++;
                // Only the seventh click in a window opens the logger; an eighth click in the same
                // window would not match.
                if (this.DebugClickCount == 7)
                {
                    App.ShowLogger();
                    // Moving the window's end to now makes the next shift-click start a fresh
                    // window, so seven more clicks are needed to open the logger again.
                    this.DebugAvailableTickCount = now;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow()
        {
            // Constructor order matters: the resource, then the XAML, then Initialize, then the
            // optional silent request.
            App.Log(LogLevel.Info, MainWindow.TAG, "[MainWindow]Start.");

            // Create item list.
            this.mSoftwareInfoItems = new ObservableCollection<SoftwareInfoAdapter>();
            // Registered before InitializeComponent, so markup that looks up this resource while
            // loading finds the collection.
            this.Resources["SoftwareInfoItems"] = this.mSoftwareInfoItems;

            InitializeComponent();
            // Initialize hides the window when the silent argument is set, so it must run before
            // IsSilentMode is checked below.
            this.Initialize();

            App.Log(LogLevel.Info, MainWindow.TAG, "[MainWindow]Initialize complete.");

            // A hidden window is not rendered, so the silent path cannot wait for
            // MainWindow_ContentRendered and starts its first server request here.
            if (this.IsSilentMode() == true)
            {
                this.SendRequestServerInfo();
            }
        }

        #region Child window event

        /// <summary>
        /// Process when the content is displayed.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // In normal mode, the first server request starts once content is rendered, so the
            // progress panel is visible during the fetch.
            if (App.SilentArg == false)
            {
                // 通常起動
                this.SendRequestServerInfo();
            }
            else
            {
                // サイレント起動
                if (this.WindowState == WindowState.Minimized)
                {
                    // With the silent argument set, rendering only happens after DoMenuOpen makes
                    // the window visible; DoMenuOpen already handles the request, so this branch
                    // only restores the window.
                    this.WindowState = WindowState.Normal;
                }
                // ShowInfoMessage stays silent while the window is hidden, so a message held back
                // during the silent fetch can now appear.
                this.ShowInfoMessage();
            }
        }

        #endregion

        #region Control event

        /// <summary>
        /// Process when update button is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Manual refresh: rows are cleared first so stale entries are not shown while the
            // request is pending.
            App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonUpdate_Click]UpDate Button Click.");
            // If the server stamp turns out unchanged, RequestServerInfoCompletedEvent rebuilds
            // these rows from the cached mSoftList.
            this.ClearSoftInfoList();
            // Also reloads the install history, so rows rebuilt later reflect installs made since
            // the last refresh.
            this.SendRequestServerInfo();
        }

        /// <summary>
        /// Process when download button is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonDownLoad_Click(object sender, RoutedEventArgs e)
        {
            // Starts a batch download of every checked row.
            App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonDownLoad_Click]Download Button Click.");

            // Deferred query: Count() and the foreach below each evaluate it, and both run before
            // anything here changes Check.
            IEnumerable<SoftwareInfoAdapter> list = this.mSoftwareInfoItems.Where(p => p.Check == true);

            // With nothing checked, the method returns after logging and leaves the UI unchanged.
            this.mDownloadTotal = list.Count();
            if (this.mDownloadTotal == 0)
            {
                App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonDownLoad_Click]Download file is not selected.");
                return;
            }
            // The folder is created before the UI switches to DOWNLOADING, so a failure leaves the
            // window in its normal state.
            if (Common.CreateDownloadFolder() == false)
            {
                App.Log(LogLevel.Error, MainWindow.TAG, "[ButtonDownLoad_Click]Failed to create the save folder.");
                this.ShowMessage(Properties.Resources.MSG_FAILED_MAKE_FOLDER);
                return;
            }

            // Initialize the progress bar.
            this.ProgressBar.Value = 0.0;

            // Per-batch counters reset; -1 for the downloading index makes the first progress
            // event count as row 1.
            this.mDownloadCnt = 0;
            this.mDownloadingIndex = -1;
            // Disables everything except the cancel button until RequestFileDownloadCompletedEvent
            // runs.
            this.SetEnableUI(UI_STATUS.DOWNLOADING);

            // Request download.
            Dictionary<int, ServerInfoSoftware> dic = new Dictionary<int, ServerInfoSoftware>();
            foreach (SoftwareInfoAdapter item in list)
            {
                App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonDownLoad_Click]UIIndex = " + item.UiIndex + " AppTag = " + item.Info.p_szAppTag + "  Name = " + item.Name);
                // A re-downloaded app loses its complete mark, so GetDownloaedStatus stops
                // reporting it until this download finishes.
                this.mDownloadedTagList.Remove(item.Info.p_szAppTag);
                // S_WAITING marks queued rows; RequestFileDownloadCompletedEvent clears it for
                // rows that never started.
                item.Status = Properties.Resources.S_WAITING;
                // Keys are UiIndex values, which equal positions in mSoftwareInfoItems and are
                // distinct within one build of the list, so Add does not meet a duplicate key.
                dic.Add(item.UiIndex, item.Info);
            }
            // Unlike the info requests, this call is made on the UI thread; progress and the final
            // result come back through the events hooked in Initialize.
            this.SendRequestDownload(dic);
        }

        /// <summary>
        /// Process when folder button is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            // Opens the download folder from settings, creating it first when it does not exist.
            App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonOpenFolder_Click]Open Save Folder Button Click.");

            // Path is read from the current settings each time, so a change made in the settings
            // dialog takes effect here.
            String path = SettingUtils.GetSettings().DownloadFolderPath;
            if (System.IO.Directory.Exists(path) == true)
            {
                // Process.Start with a folder path opens it through the shell.
                System.Diagnostics.Process.Start(path);
            }
            else
            {
                // A missing folder is opened only when Common.CreateDownloadFolder reports
                // success; otherwise an error dialog is shown.
                if (Common.CreateDownloadFolder() == true)
                {
                    System.Diagnostics.Process.Start(path);
                }
                else
                {
                    App.Log(LogLevel.Error, MainWindow.TAG, "[ButtonOpenFolder_Click]Failed to open the save folder.");
                    // ShowMessage shows nothing while the window is hidden.
                    this.ShowMessage(Properties.Resources.MSG_FAILED_OPEN_FOLDER);
                }
            }
        }

        /// <summary>
        /// Process when setting button is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonSetting_Click(object sender, RoutedEventArgs e)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonSetting_Click]Settings Button Click.");
            // Settings dialog owned by this window and shown modally; its result is not used, and
            // the list is not rebuilt afterwards.
            SettingWindow dialog = new SettingWindow();
            dialog.Owner = this;
            dialog.ShowDialog();
        }

        /// <summary>
        /// Process when cancel button on progress area is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonProgressCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only the DOWNLOADING state enables this button, so cancel is only sent during a
            // download.
            App.Log(LogLevel.Info, MainWindow.TAG, "[ButtonProgressCancel_Click]Cancel Button Click.");
            // The outcome arrives later through RequestFileDownloadCompletedEvent with
            // eResult.Cancel.
            this.SendRequestCancel();
        }

        /// <summary>
        /// Process when this window closed.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Teardown: the Downloader is disposed and its four handlers, the tray handlers and
            // the timer handler are detached.
            this.mDownloader.Dispose();

            this.mDownloader.RequestServerInfoCompleted -= new Downloader.RequestServerInfoCompletedEvent(this.RequestServerInfoCompletedEvent);
            this.mDownloader.RequestSoftwareInfoCompleted -= new Downloader.RequestSoftwareInfoCompletedEvent(this.RequestSoftwareInfoCompletedEvent);
            this.mDownloader.RequestFileDownloadProgressChanged -= new Downloader.RequestFileDownloadProgressChangedEvent(this.RequestFileDownloadProgressChangedEvent);
            this.mDownloader.RequestFileDownloadCompleted -= new Downloader.RequestFileDownloadCompletedEvent(this.RequestFileDownloadCompletedEvent);

            // Tray icon
            this.mNotifyIcon.MouseUp -= new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseUp);
            // Tray handlers detached before the menu items and icon are disposed below.
            this.mNotifyIcon.BalloonTipClicked -= new System.EventHandler(this.notifyIcon_BalloonTipClicked);
            this.mStripMenuOpen.Click -= new System.EventHandler(this.StripMenuOpen_Click);
            this.mStripMenuExit.Click -= new System.EventHandler(this.StripMenuExit_Click);

            // The timer only exists if a silent-mode failure has called RestartSilentTimer.
            if (this.mDispatcherTimer != null)
            {
                this.mDispatcherTimer.Stop();
                this.mDispatcherTimer.Tick -= new System.EventHandler(this.DispatcherTimer_Tick);
            }

            this.mStripMenuOpen.Dispose();
            this.mStripMenuExit.Dispose();
            this.mContextMenuStrip.Dispose();
            // The tray icon is hidden before it is disposed.
            this.mNotifyIcon.Visible = false;
            this.mNotifyIcon.Dispose();

            App.Log(LogLevel.Info, MainWindow.TAG, "[MainWindow_Closed]MainWindow Closed.");
        }
        #endregion

        #region Downloader Event

        /// <summary>
        /// Called when Downloader complete acquisition of the server information
        /// </summary>
        /// <param name="arg">acquisition result</param>
        internal void RequestServerInfoCompletedEvent(RequestServerInfoCompletedEventArgs arg)
        {
            // Downloader callbacks may come from a worker thread; BeginInvoke queues a call back
            // into this method with the same arg on the UI thread, and the return keeps the body
            // from running twice.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // 別のスレッドからのUI操作は、UIスレッドに作業を依頼する
                this.Dispatcher.BeginInvoke(new System.Action(() => { this.RequestServerInfoCompletedEvent(arg); }));
                return;
            }
            // Result decides between fetching a new list, reusing the cached list, or reporting an
            // error.
            App.Log(LogLevel.Info, MainWindow.TAG, "[RequestServerInfoCompletedEvent]Result = " + arg.Result);
            if (arg.Result == Downloader.eResult.Success)
            {
                // Check the update file.
                if (this.CheckSoftwareListUpdate(arg.Info.p_szUpdateDate) == true)
                {
                    App.Log(LogLevel.Info, MainWindow.TAG, "[RequestServerInfoCompletedEvent]Infomation has been updated.");
                    // mServerInfo is replaced only when the stamp changed; SendRequestSoftwareList
                    // reads it from its worker thread.
                    this.mServerInfo = arg.Info;
                    this.SendRequestSoftwareList();
                    // Runs while the list request is still pending, using the freshly stored
                    // server info.
                    this.ShowInfoMessage();
                }
                else
                {
                    App.Log(LogLevel.Info, MainWindow.TAG, "[RequestServerInfoCompletedEvent]Infomation has not been updated.");
                    // Same stamp: no list request is made, and the UI returns to normal at once.
                    this.SetEnableUI(UI_STATUS.NORMAL);
                    // The cached list is rebuilt against the history that SendRequestServerInfo
                    // reloaded; false means no server item is uninstalled or newer than what is
                    // installed.
                    bool resultSoftList = this.SetSoftInfoList(this.mSoftList);
                    if (resultSoftList == false)
                    {
                        this.ShowMessage(Properties.Resources.MSG_NO_UPDATE);
                    }
                    // No request is in flight any more, so DoMenuOpen may start another.
                    this.mNotifyRequest = false;
                }
            }
            else
            {
                // Failure path: the UI is re-enabled before the error is reported.
                this.SetEnableUI(UI_STATUS.NORMAL);
                // Clearing the stored info makes the next successful response count as changed, so
                // the list will be requested again.
                this.mServerInfo = null;
                // A hidden window shows no dialog; a retry is scheduled in 30 minutes instead.
                if (this.IsSilentMode() == true)
                {
                    this.RestartSilentTimer();
                }
                else
                {
                    // Visible window: the result is turned into a localized dialog, and results
                    // without a mapping show nothing.
                    this.ShowServerErrorMessage(arg.Result);
                }
                this.mNotifyRequest = false;
            }
        }

        /// <summary>
        /// Called when Downloader complete acquisition of the software list
        /// </summary>
        /// <param name="arg">acquisition result</param>
        internal void RequestSoftwareInfoCompletedEvent(RequestSoftwareInfoCompletedEventArgs arg)
        {
            // Same thread hand-off as RequestServerInfoCompletedEvent: queue a call back into this
            // method on the UI thread and return.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // 別のスレッドからのUI操作は、UIスレッドに作業を依頼する
                this.Dispatcher.BeginInvoke(new System.Action(() => { this.RequestSoftwareInfoCompletedEvent(arg); }));
                return;
            }
            App.Log(LogLevel.Info, MainWindow.TAG, "[RequestSoftwareInfoCompletedEvent]Result = " + arg.Result);
            // On success, the filter settings are reconciled with the server's filter info, the
            // rows are rebuilt, and the silent or visible outcome is reported.
            if (arg.Result == Downloader.eResult.Success)
            {
                // Save file count
                App.Log(LogLevel.Info, MainWindow.TAG, "[RequestSoftwareInfoCompletedEvent]Release file Count = " + arg.Info.Count);

                // download software information
                FilterSetting filterSetting = FilterSettingUtil.GetFilterSetting();
                // When IsNeedResetSetting reports that the saved filter no longer fits the
                // server's, the product filter is switched off and all products count as selected.
                if (filterSetting.IsNeedResetSetting(arg.FilterInfo) == true)
                {
                    // The user is told only when the saved filter had series entries, that is,
                    // when there was a selection to lose.
                    if (filterSetting.FilterInfo.SeriesInfo.Count != 0)
                    {
                        this.ShowUpdatedFilterMessage();
                    }
                    // Setting IsChecked in code does not raise Click, so CheckBoxUseFilter_Click
                    // does not run; the filter button and the saved UseFilter are updated here
                    // instead.
                    CheckBoxUseProductFilter.IsChecked = false;
                    SetEnabledProductFilterButton(false);
                    // New server filter info stored and saved, together with UseFilter false and
                    // IsCheckAll true.
                    filterSetting.FilterInfo = arg.FilterInfo;
                    filterSetting.UseFilter = false;
                    filterSetting.IsCheckAll = true;
                    FilterSettingUtil.UpdateFilterSetting(filterSetting);
                }
                else
                {
                    // If the server sends no series, every product counts as selected.
                    if (arg.FilterInfo.SeriesInfo.Count == 0)
                    {
                        filterSetting.IsCheckAll = true;
                    }
                    else if (filterSetting.IsCheckAll == true)
                    {
                        filterSetting.CheckedProductName = filterSetting.FilterInfo.GetAllProductName();
                    }
                    // Saved before the rows are rebuilt, so the rebuild below reads the updated
                    // setting.
                    filterSetting.FilterInfo = arg.FilterInfo;
                    FilterSettingUtil.UpdateFilterSetting(filterSetting);
                }
                // Rebuilt before mSoftList is replaced; result is true when any server item is
                // uninstalled or newer.
                bool result = this.SetSoftInfoList(arg.Info);
                // Cached so later rebuilds (hide-old toggle, filter change, unchanged stamp) need
                // no new request.
                this.mSoftList = arg.Info;
                // Fetch is done, so the controls are re-enabled before any dialog or tray notice.
                this.SetEnableUI(UI_STATUS.NORMAL);
                if (this.IsSilentMode() == true)
                {
                    if (result == true)
                    {
                        // Silent mode with something to update: the tray tooltip changes and a
                        // balloon shows for 10000 ms; clicking it reveals the window through
                        // DoMenuOpen.
                        this.mNotifyIcon.Text = Properties.Resources.S_APPNAME + "-" + Properties.Resources.MSG_FOUND_UPDATE;
                        this.mNotifyIcon.ShowBalloonTip(10000, Properties.Resources.S_APPNAME, Properties.Resources.MSG_FOUND_UPDATE, ToolTipIcon.Info);
                    }
                    else
                    {
                        // Silent mode with nothing to update closes the hidden window, which runs
                        // the MainWindow_Closed cleanup.
                        this.Close();
                    }
                }
                else
                {
                    // Visible window with nothing to update tells the user so.
                    if (result == false)
                    {
                        this.ShowMessage(Properties.Resources.MSG_NO_UPDATE);
                    }
                }
            }
            else
            {
                // An empty stamp fails Int64.TryParse in CheckSoftwareListUpdate, so the next
                // server info counts as changed.
                this.mServerInfo.p_szUpdateDate = ""; // Re-acquire the list next time.
                // Failure path: controls are re-enabled before a retry is scheduled or an error is
                // shown.
                this.SetEnableUI(UI_STATUS.NORMAL);
                if (this.IsSilentMode() == true)
                {
                    // In silent mode the failure is not shown; the 30-minute retry starts again.
                    this.RestartSilentTimer();
                }
                else
                {
                    this.ShowServerErrorMessage(arg.Result);
                }
            }
            // Cleared on both paths so DoMenuOpen can start a new request.
            this.mNotifyRequest = false;
        }

        /// <summary>
        /// Called when Downloader notice download status
        /// </summary>
        /// <param name="arg">download status</param>
        internal void RequestFileDownloadProgressChangedEvent(RequestFileDownloadProgressChangedEventArgs arg)
        {
            // Progress events are also moved to the UI thread before they touch rows or the
            // progress bar.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // 別のスレッドからのUI操作は、UIスレッドに作業を依頼する
                this.Dispatcher.BeginInvoke(new System.Action(() => { this.RequestFileDownloadProgressChangedEvent(arg); }));
                return;
            }

            // Each event carries the row index and that row's own percentage.
            App.Log(LogLevel.Info, MainWindow.TAG, "[RequestFileDownloadProgressChangedEvent]Index = " + arg.Index + "  Percentage = " + arg.Percentage);

            // A new arg.Index means the next row has started. For example, a batch of rows 4, 7
            // and 9 moves mDownloadCnt to 1, 2 and then 3, and the cap stops it from passing
            // mDownloadTotal.
            if (this.mDownloadingIndex != arg.Index)
            {
                this.mDownloadingIndex = arg.Index;
                if (this.mDownloadCnt < this.mDownloadTotal)
                {
                    this.mDownloadCnt++;
                }
            }
            // At 100 percent the history is reloaded, so later rebuilds see the newly installed
            // version.
            if (arg.Percentage >= 100)
            {
                this.SendRequestHistory();
                // Indexes the collection by arg.Index; this relies on UiIndex matching position
                // and on the rows not being rebuilt during the download, which the DOWNLOADING
                // state prevents by disabling the list and refresh controls.
                SoftwareInfoAdapter info = this.mSoftwareInfoItems[arg.Index];
                // Tag recorded so the complete status survives rebuilds through
                // GetDownloaedStatus.
                this.mDownloadedTagList.Add(info.Info.p_szAppTag);
                // A finished row is unchecked, marked complete, and shows its latest version as
                // downloaded.
                info.Check = false;
                info.Status = Properties.Resources.S_COMPLETE;
                info.DownloadedVersion = info.LatestVersion;
            }
            else
            {
                // Any percentage below 100 marks the row as downloading;
                // RequestFileDownloadCompletedEvent later finds unfinished rows by this status.
                this.mSoftwareInfoItems[arg.Index].Status = Properties.Resources.S_DOWNLOADING;
            }
            // Placeholders are out of order on purpose: {3} is the percentage and {1}/{2} the row
            // count, giving text like "label: 40 % - 2/3".
            String strCntInfo = String.Format("{0}: {3} % - {1}/{2}",
                Properties.Resources.S_PROGRESS, this.mDownloadCnt, this.mDownloadTotal, arg.Percentage);
            this.TextBlockProgress.Text = strCntInfo;

            // The bar shows the current row's percentage, not the whole batch, and restarts with
            // each row.
            this.ProgressBar.Value = arg.Percentage;
        }

        /// <summary>
        /// Called when Downloader download is completed
        /// </summary>
        /// <param name="arg">download result</param>
        internal void RequestFileDownloadCompletedEvent(RequestFileDownloadCompletedEventArgs arg)
        {
            // Completion event, also moved to the UI thread before it changes controls.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // 別のスレッドからのUI操作は、UIスレッドに作業を依頼する
                this.Dispatcher.BeginInvoke(new System.Action(() => { this.RequestFileDownloadCompletedEvent(arg); }));
                return;
            }
            App.Log(LogLevel.Info, MainWindow.TAG, "[RequestFileDownloadCompletedEvent]Result = " + arg.Result);
            // Normal UI is restored whatever the result.
            this.SetEnableUI(UI_STATUS.NORMAL);
            if (arg.Result == Downloader.eResult.Success)
            {
                // Success is reported with a dialog only; ShowMessage does nothing while the
                // window is hidden.
                this.ShowMessage(Properties.Resources.MSG_COMPLETED_DOWNLOAD);
            }
            else
            {
                // Rows are matched by their localized status text; rows still downloading become
                // cancelled or failed, and rows already complete keep S_COMPLETE.
                IEnumerable<SoftwareInfoAdapter> list = this.mSoftwareInfoItems.Where(p => p.Status == Properties.Resources.S_DOWNLOADING);
                foreach (SoftwareInfoAdapter item in list)
                {
                    if (arg.Result == Downloader.eResult.Cancel)
                    {
                        item.Status = Properties.Resources.S_CANCEL;
                    }
                    else
                    {
                        item.Status = Properties.Resources.S_FAILED;
                    }
                }
            }
            {
                // Runs for every result: queued rows that never started lose their waiting mark.
                IEnumerable<SoftwareInfoAdapter> list = this.mSoftwareInfoItems.Where(p => p.Status == Properties.Resources.S_WAITING);
                foreach (SoftwareInfoAdapter item in list)
                {
                    item.Status = "";
                }
            }
            // Cancel shows no dialog; other failures go through ShowServerErrorMessage, which maps
            // only some codes to messages.
            if (arg.Result != Downloader.eResult.Success && arg.Result != Downloader.eResult.Cancel)
            {
                this.ShowServerErrorMessage(arg.Result);
            }
        }

        #endregion

        #region Private Function

        /// <summary>
        /// Initialize control
        /// </summary>
        private void Initialize()
        {
            // Downloader
            this.mDownloader.RequestServerInfoCompleted += new Downloader.RequestServerInfoCompletedEvent(this.RequestServerInfoCompletedEvent);
            // These subscriptions are mirrored by the -= lines in MainWindow_Closed.
            this.mDownloader.RequestSoftwareInfoCompleted += new Downloader.RequestSoftwareInfoCompletedEvent(this.RequestSoftwareInfoCompletedEvent);
            this.mDownloader.RequestFileDownloadProgressChanged += new Downloader.RequestFileDownloadProgressChangedEvent(this.RequestFileDownloadProgressChangedEvent);
            this.mDownloader.RequestFileDownloadCompleted += new Downloader.RequestFileDownloadCompletedEvent(this.RequestFileDownloadCompletedEvent);

            // Tray icon
            Assembly asm = Assembly.GetEntryAssembly();
            // The tray icon is created and made visible in normal mode as well as silent mode.
            this.mNotifyIcon = new NotifyIcon();
            // The icon is read from a resource embedded in the entry assembly under the given
            // manifest name.
            this.mNotifyIcon.Icon = new System.Drawing.Icon(asm.GetManifestResourceStream("SoftwareUpdateUtility.Images.NotifyIcon.ico"));
            this.mNotifyIcon.Visible = true;
            // The menu is not left on the icon; notifyIcon_MouseUp attaches it, opens it and
            // detaches it on each click.
            this.mNotifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseUp);
            this.mNotifyIcon.BalloonTipClicked += new System.EventHandler(this.notifyIcon_BalloonTipClicked);

            // Menu built once here and reused for every tray click; it is disposed in
            // MainWindow_Closed.
            this.mContextMenuStrip = new ContextMenuStrip();
            this.mStripMenuOpen = new ToolStripMenuItem();
            this.mStripMenuOpen.Text = Properties.Resources.S_OPEN;
            this.mStripMenuOpen.Click += new System.EventHandler(this.StripMenuOpen_Click);
            this.mStripMenuExit = new ToolStripMenuItem();
            this.mStripMenuExit.Text = Properties.Resources.S_EXIT;
            this.mStripMenuExit.Click += new System.EventHandler(this.StripMenuExit_Click);
            this.mContextMenuStrip.Items.Add(this.mStripMenuOpen);
            this.mContextMenuStrip.Items.Add(this.mStripMenuExit);

            // Silent mode flag
            if (App.SilentArg == true)
            {
                // Hidden is the marker IsSilentMode reads; mNotifyRequest is set because the
                // constructor is about to send the first request.
                this.Visibility = Visibility.Hidden;
                this.mNotifyRequest = true;
            }

            // filter setting
            FilterSetting filterSetting = FilterSettingUtil.GetFilterSetting();
            // The checkbox is restored from the saved setting before any rows are built, so
            // IsProductFilterUsed matches the saved choice.
            this.CheckBoxUseProductFilter.IsChecked = filterSetting.UseFilter;
        }

        /// <summary>
        /// Check to silent mode
        /// </summary>
        /// <returns>Silent flag</returns>
        private bool IsSilentMode()
        {
            // Only Hidden counts as silent; Visible or Collapsed return false. Silent mode ends
            // when DoMenuOpen sets Visible.
            if (this.Visibility == Visibility.Hidden)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Determine whether it is necessary to upround
        /// </summary>
        /// <param name="newTime">server update time</param>
        /// <returns>Judgement result</returns>
        private bool CheckSoftwareListUpdate(string newTime)
        {
            // True when there is no stored info, when either stamp is not a whole number, or when
            // the two differ. Stored "100" against new "100" gives false; a stored "" gives true.
            bool result = false;
            if (this.mServerInfo == null)
            {
                result = true;
            }
            else
            {
                long now = 0;
                bool resultNow = Int64.TryParse(newTime, out now);
                long last = 0;
                bool resultLast = Int64.TryParse(this.mServerInfo.p_szUpdateDate, out last);
                if (resultNow == false || resultLast == false || last != now)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Send a request to server information acquisition.
        /// </summary>
        private void SendRequestServerInfo()
        {
            this.SetEnableUI(UI_STATUS.REQUEST_INFO);
            // The request runs on a new STA thread so the UI thread is not blocked; the result
            // comes back through RequestServerInfoCompletedEvent.
            Thread thread = new Thread(() =>
            {
                App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestServerInfo] Call RequestServerInfoAsync().");
                this.mDownloader.RequestServerInfoAsync();
                App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestServerInfo] Accepted RequestServerInfoAsync().");
            });
            // Thread made STA before Start, since the apartment state cannot change once the
            // thread is running.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // History is loaded on the UI thread while the request runs; a completion posted
            // through the Dispatcher cannot run until this method returns, so the history is in
            // place by then.
            this.SendRequestHistory();
        }
        
        /// <summary>
        /// Send a request to history acquisition.
        /// </summary>
        private void SendRequestHistory()
        {
            // Cleared first, then replaced by a new dictionary below.
            this.mHistoryInfoList.Clear();
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestHistory] Call RequestHistory().");
            // Synchronous call on the caller's thread; its size is logged.
            List<HistoryInfo> list = this.mDownloader.RequestHistory();
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestHistory] Accepted RequestHistory(). History Size = " + list.Count);
            // Keyed by p_szAppTag with the default case-sensitive comparer; ToDictionary throws if
            // two history entries share a tag.
            this.mHistoryInfoList = list.ToDictionary(data => data.p_szAppTag, data => data);
        }

        /// <summary>
        /// Acquisition of requests download software.
        /// </summary>
        /// <param name="list">list</param>
        private void SendRequestDownload(Dictionary<int, ServerInfoSoftware> list)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestDownload] Call RequestFileDownloadAsync(). Count = " + list.Keys.Count);
            // Results arrive through RequestFileDownloadProgressChangedEvent and
            // RequestFileDownloadCompletedEvent.
            this.mDownloader.RequestFileDownloadAsync(list);
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestDownload] Accepted RequestFileDownloadAsync().");
        }

        /// <summary>
        /// A request to cancel download.
        /// </summary>
        private void SendRequestCancel()
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestCancel] Call RequestFileDownloadCancelAsync().");
            // The cancel outcome is reported through RequestFileDownloadCompletedEvent with
            // eResult.Cancel.
            this.mDownloader.RequestFileDownloadCancelAsync();
            App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestCancel] Accepted RequestFileDownloadCancelAsync().");
        }
        
        /// <summary>
        /// Requests an acquisition of software information.
        /// </summary>
        private void SendRequestSoftwareList()
        {
            // Does nothing while mServerInfo is null; the only caller runs it right after storing
            // fresh info.
            if (this.mServerInfo != null)
            {
                // Keeps the UI in its fetching state for the second request.
                this.SetEnableUI(UI_STATUS.REQUEST_INFO);
                // The lambda reads mServerInfo when the thread runs, not when it is created; the
                // URL and stamp are passed to the Downloader.
                Thread thread = new Thread(() =>
                {
                    App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestSoftwareList] Call RequestSoftwareInfoAsync(). URL = " + this.mServerInfo.p_szServerUrl);
                    this.mDownloader.RequestSoftwareInfoAsync(this.mServerInfo.p_szServerUrl, this.mServerInfo.p_szUpdateDate);
                    App.Log(LogLevel.Info, MainWindow.TAG, "[SendRequestSoftwareList] Accepted. RequestSoftwareInfoAsync()");
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        /// <summary>
        /// Change the window control availability.
        /// </summary>
        /// <param name="mode">mode</param>
        private void SetEnableUI(UI_STATUS mode)
        {
            // Three states: NORMAL enables everything and hides the progress panel, REQUEST_INFO
            // disables everything including cancel and shows an indeterminate bar, DOWNLOADING
            // leaves only cancel enabled and shows a determinate bar.
            switch (mode)
            {
                case UI_STATUS.NORMAL:
                    this.ListViewPanel.IsEnabled = true;
                    this.CheckBoxHideOldItems.IsEnabled = true;
                    this.ButtonUpdate.IsEnabled = true;
                    this.ButtonDownLoad.IsEnabled = true;
                    this.ButtonOpenFolder.IsEnabled = true;
                    this.ButtonSetting.IsEnabled = true;
                    this.ButtonProgressCancel.IsEnabled = true;
                    this.ProgressPanel.Visibility = Visibility.Hidden;
                    this.CheckBoxUseProductFilter.IsEnabled = true;
                    // Passing true still enables the filter button only when the product filter
                    // checkbox is checked.
                    SetEnabledProductFilterButton(true);
                    break;
                case UI_STATUS.REQUEST_INFO:
                    this.ListViewPanel.IsEnabled = false;
                    this.CheckBoxHideOldItems.IsEnabled = false;
                    this.ButtonUpdate.IsEnabled = false;
                    this.ButtonDownLoad.IsEnabled = false;
                    this.ButtonOpenFolder.IsEnabled = false;
                    this.ButtonSetting.IsEnabled = false;
                    this.ButtonProgressCancel.IsEnabled = false;
                    // No cancel during info requests; the indeterminate bar with left-aligned text
                    // stands for an unknown duration.
                    this.ProgressBar.IsIndeterminate = true;
                    this.TextBlockProgress.TextAlignment = TextAlignment.Left;
                    this.TextBlockProgress.Text = Properties.Resources.MSG_GETTINGINFO;
                    this.ProgressPanel.Visibility = Visibility.Visible;
                    this.CheckBoxUseProductFilter.IsEnabled = false;
                    SetEnabledProductFilterButton(false);
                    break;
                case UI_STATUS.DOWNLOADING:
                    this.ListViewPanel.IsEnabled = false;
                    this.CheckBoxHideOldItems.IsEnabled = false;
                    this.ButtonUpdate.IsEnabled = false;
                    this.ButtonDownLoad.IsEnabled = false;
                    this.ButtonOpenFolder.IsEnabled = false;
                    this.ButtonSetting.IsEnabled = false;
                    this.ButtonProgressCancel.IsEnabled = true;
                    // Determinate bar with right-aligned, empty text; progress events fill in
                    // both.
                    this.ProgressBar.IsIndeterminate = false;
                    this.TextBlockProgress.Text = "";
                    this.TextBlockProgress.TextAlignment = TextAlignment.Right;
                    this.ProgressPanel.Visibility = Visibility.Visible;
                    this.CheckBoxUseProductFilter.IsEnabled = false;
                    SetEnabledProductFilterButton(false);
                    break;
            }
        }

        /// <summary>
        /// Displays a message corresponding to the server request results
        /// </summary>
        /// <param name="result">results</param>
        private void ShowServerErrorMessage(Downloader.eResult result)
        {
            // An empty message means the result had no mapping (success, cancel or others), and no
            // dialog is shown.
            String message = String.Empty;
            switch (result)
            {
                case Downloader.eResult.Err_DownloadFaild:
                    message = Properties.Resources.MSG_FAILED_DOWNLOAD;
                    break;
                case Downloader.eResult.Err_ConnectServer:
                    message = Properties.Resources.MSG_NETWORK_ERROR;
                    break;
                case Downloader.eResult.Err_InfoGetFailed:
                    message = Properties.Resources.MSG_FAILED_GETINFO;
                    break;
                case Downloader.eResult.Err_SaveFailed:
                    message = Properties.Resources.MSG_FAILED_SAVE_FILE;
                    break;
                case Downloader.eResult.Err_DriveFull:
                    message = Properties.Resources.MSG_NO_FREE_SPACE;
                    break;
            }
            // Only mapped errors reach the dialog.
            if (message != String.Empty)
            {
                this.ShowMessage(message);
            }
        }

        /// <summary>
        /// Show a message
        /// </summary>
        /// <param name="msg">message</param>
        private void ShowMessage(String msg)
        {
            // Dialogs are suppressed while the window is hidden, so silent mode never blocks on a
            // message box; the window is passed as owner.
            if (this.Visibility == Visibility.Visible)
            {
                System.Windows.MessageBox.Show(this, msg);
            }
        }

        /// <summary>
        /// Software information is displayed in the list
        /// </summary>
        /// <param name="softList">software list</param>
        /// <returns>previous item exist</returns>
        private bool SetSoftInfoList(List<ServerInfoSoftware> softList)
        {
            // Rebuilds all rows from softList. The return value is true when any item is
            // uninstalled or newer, and it is set before the product filter can skip the item, so
            // hidden rows still count.
            this.ClearSoftInfoList();

            // read filter
            FilterSetting filterSetting = FilterSettingUtil.GetFilterSetting();
            // Checked product names as saved; they only apply when the product filter is in use
            // and not every product is selected.
            List<string> checkedProductNames = filterSetting.CheckedProductName;

            bool result = false;
            int cnt = 0;
            foreach (ServerInfoSoftware soft in softList)
            {
                // Installed items compare the server version with the version in history.
                if (this.mHistoryInfoList.ContainsKey(soft.p_szAppTag) == true)
                {
                    HistoryInfo history = this.mHistoryInfoList[soft.p_szAppTag];
                    // True only when the server version is newer, per CheckUpdateTargetVersion.
                    bool updateFlag = this.CheckUpdateTargetVersion(soft.p_szVersionNumber, history.p_szVersionNumber);
                    // With hide-old checked, installed items that are not newer get no row.
                    if (this.CheckBoxHideOldItems.IsChecked.Value == true && updateFlag == false)
                    {
                        continue;
                    }
                    if (updateFlag == true)
                    {
                        // A newer version drops the session's complete mark for this tag.
                        this.mDownloadedTagList.Remove(soft.p_szAppTag);
                        result = true;
                    }
                    // filter
                    if ((IsProductFilterUsed()) && (filterSetting.IsCheckAll == false))
                    {
                        bool isHideItem = true;
                        foreach (string product in checkedProductNames)
                        {
                            // p_szProduct holds newline-separated names; the item stays when any
                            // of them exactly matches a checked name. For example, "A\nB" with
                            // ["B"] checked is shown.
                            String[] softProductNames = soft.p_szProduct.Split('\n');
                            if ((softProductNames != null) && (softProductNames.Contains(product)))
                            {
                                isHideItem = false;
                                break;
                            }
                        }
                        if (isHideItem == true)
                        {
                            continue;
                        }
                    }
                    // The fifth argument here is updateFlag, so newer items start pre-checked;
                    // FilterSoftInfoList passes the earlier check state in that slot.
                    this.mSoftwareInfoItems.Add(new SoftwareInfoAdapter(cnt, soft.p_szDisplayName,
                        history.p_szVersionNumber, soft.p_szVersionNumber, updateFlag,
                        this.GetDownloaedStatus(soft.p_szAppTag), soft));
                }
                else
                {
                    // Since the support target is not installed.
                    this.mDownloadedTagList.Remove(soft.p_szAppTag);
                    // An item with no history counts as an update, and any session complete mark
                    // for it is dropped.
                    result = true; //previous item exist
                    // filter
                    if ((IsProductFilterUsed()) && (filterSetting.IsCheckAll == false))
                    {
                        bool isShowItem = false;
                        foreach (string product in checkedProductNames)
                        {
                            String[] softProductNames = soft.p_szProduct.Split('\n');
                            if ((softProductNames != null) && (softProductNames.Contains(product)))
                            {
                                isShowItem = true;
                                break;
                            }
                        }                        
                        if (isShowItem == false)
                        {
                            continue;
                        }
                    }
                    // Uninstalled items show S_NOTDOWNLOADED as the current version and start with
                    // true in the fifth argument.
                    this.mSoftwareInfoItems.Add(new SoftwareInfoAdapter(cnt, soft.p_szDisplayName,
                        Properties.Resources.S_NOTDOWNLOADED, soft.p_szVersionNumber, true,
                        this.GetDownloaedStatus(soft.p_szAppTag), soft));
                }
                // Reached only for added rows, so UiIndex values run 0..n-1 and match positions in
                // the collection.
                cnt++;
            }
            return result;
        }

        /// <summary>
        /// Software information is cleared from the list
        /// </summary>
        private void ClearSoftInfoList()
        {
            // Also empties the description pane, since the selection goes away with the rows.
            this.mSoftwareInfoItems.Clear();
            // Cleared so the description of a removed row does not stay on screen.
            this.TextBlockExplanation.Text = String.Empty;
        }

        /// <summary>
        /// Called when the list selection changes
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ListViewPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, for example by a rebuild; that
            // case is ignored.
            SoftwareInfoAdapter info = this.ListViewPanel.SelectedItem as SoftwareInfoAdapter;
            if (info != null)
            {
                App.Log(LogLevel.Info, MainWindow.TAG, "[ListViewPanel_SelectionChanged]Selected item = " + info.Name);
                this.TextBlockExplanation.Text = info.Info.p_szDescription;
                // New description scrolled to its top-left corner.
                this.Scroller.ScrollToTop();
                this.Scroller.ScrollToLeftEnd();
            }
        }

        /// <summary>
        /// Called when key is push
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">key information</param>
        private void ListViewPanel_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Space toggles the check of the selected row, which gives keyboard users a way to
                // pick rows for download.
                case Key.Space:
                    SoftwareInfoAdapter info = this.ListViewPanel.SelectedItem as SoftwareInfoAdapter;
                    if (info != null)
                    {
                        info.Check = !info.Check;
                    }
                    break;
                default:
                break;

            }
        }

        /// <summary>
        /// Determines whether the update target version.
        /// </summary>
        /// <param name="newVersion">target version</param>
        /// <param name="nowVersion">installed version</param>
        /// <returns>Judgement result</returns>
        private bool CheckUpdateTargetVersion(String newVersion, String nowVersion)
        {
            // Argument order flips: Common.GetUpdatedVersionCompResult takes the installed version
            // first. Only Newer gives true; every other result gives false.
            eVersionCompareResult result = Common.GetUpdatedVersionCompResult(nowVersion, newVersion);
            switch (result)
            {
                case eVersionCompareResult.Newer:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Called when hiding updated item check changes
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void CheckBoxHideOldItems_Click(object sender, RoutedEventArgs e)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[CheckBoxHideOldItems_Click] Check = " + this.CheckBoxHideOldItems.IsChecked);
            // Rebuilds with the new checkbox state while keeping the user's checks.
            this.FilterSoftInfoList((bool)this.CheckBoxHideOldItems.IsChecked);
        }

        /// <summary>
        /// Filter Software information list
        /// </summary>
        /// <param name="filter">filter target software</param>
        private void FilterSoftInfoList(bool filter)
        {
            // Check marks are collected by app tag before the Clear below, so they can be restored
            // after the rebuild.
            List<string> checkedItem = new List<string>();
            IEnumerable<string> list = this.mSoftwareInfoItems.Where(p => p.Check == true).Select(p => p.Info.p_szAppTag);
            foreach (string tag in list)
            {
                checkedItem.Add(tag);
            }

            List<ServerInfoSoftware> targetList = new List<ServerInfoSoftware>();
            // With hide-old on, only uninstalled items and items newer than history are kept;
            // otherwise the whole cached list is used.
            if (filter == true)
            {
                foreach (ServerInfoSoftware soft in this.mSoftList)
                {
                    if (this.mHistoryInfoList.ContainsKey(soft.p_szAppTag) == true)
                    {
                        HistoryInfo history = this.mHistoryInfoList[soft.p_szAppTag];
                        if (this.CheckUpdateTargetVersion(soft.p_szVersionNumber, history.p_szVersionNumber) == true)
                        {
                            targetList.Add(soft);
                        }
                    }
                    else
                    {
                        targetList.Add(soft);
                    }
                }
            }
            else
            {
                // targetList refers to mSoftList itself; it is only read below.
                targetList = this.mSoftList;
            }
            // Checks were collected above, so clearing now loses no state.
            this.ClearSoftInfoList();
            int cnt = 0;

            FilterSetting filterSetting = FilterSettingUtil.GetFilterSetting();
            List<string> checkedProductNames = filterSetting.CheckedProductName;
            foreach (ServerInfoSoftware soft in targetList)
            {
                // Same product-name rule as in SetSoftInfoList.
                if ((IsProductFilterUsed()) && (filterSetting.IsCheckAll == false))
                {
                    bool isShowItem = false;
                    foreach (string product in checkedProductNames)
                    {
                        String[] softProductNames = soft.p_szProduct.Split('\n');
                        if ((softProductNames != null) && (softProductNames.Contains(product)))
                        {
                            isShowItem = true;
                            break;
                        }
                    }
                    if (isShowItem == false)
                    {
                        continue;
                    }
                }
                // Checks come only from the earlier rows, so unlike SetSoftInfoList, newer items
                // are not pre-checked here.
                bool check = checkedItem.Contains(soft.p_szAppTag);
                // Unlike SetSoftInfoList, this rebuild leaves mDownloadedTagList alone and returns
                // nothing.
                if (this.mHistoryInfoList.ContainsKey(soft.p_szAppTag) == true)
                {
                    HistoryInfo history = this.mHistoryInfoList[soft.p_szAppTag];
                    this.mSoftwareInfoItems.Add(new SoftwareInfoAdapter(cnt, soft.p_szDisplayName,
                        history.p_szVersionNumber, soft.p_szVersionNumber, check,
                        this.GetDownloaedStatus(soft.p_szAppTag), soft));
                }
                else
                {
                    this.mSoftwareInfoItems.Add(new SoftwareInfoAdapter(cnt, soft.p_szDisplayName,
                        Properties.Resources.S_NOTDOWNLOADED, soft.p_szVersionNumber, check,
                        this.GetDownloaedStatus(soft.p_szAppTag), soft));
                }
                // Only advances for added rows, so UiIndex still matches position.
                cnt++;
            }
        }

        /// <summary>
        /// Get the download state
        /// </summary>
        /// <param name="appTag">AppTag</param>
        /// <returns>Downloaded status</returns>
        private string GetDownloaedStatus(string appTag)
        {
            // Empty status unless the tag was downloaded in this session.
            string result = "";
            if (this.mDownloadedTagList.Contains(appTag) == true)
            {
                result = Properties.Resources.S_COMPLETE;
            }
            return result;
        }

        #endregion
        #region Tray Icon

        /// <summary>
        /// Tray menu Open click
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void StripMenuOpen_Click(object sender, EventArgs e)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[StripMenuOpen_Click]Notify open menu click.");
            this.DoMenuOpen();
        }

        /// <summary>
        /// Process when open this window.
        /// </summary>
        private void DoMenuOpen()
        {
            // When hidden, revealing the window ends silent mode, and the pending retry is
            // stopped.
            if (this.IsSilentMode() == true)
            {
                // Silent起動の場合
                App.Log(LogLevel.Info, MainWindow.TAG, "[DoMenuOpen]Show MainWindow.");
                if (this.mDispatcherTimer != null)
                {
                    this.mDispatcherTimer.Stop();
                }
                // Becoming visible lets ShowMessage dialogs appear from now on.
                this.Visibility = Visibility.Visible;
                // A fresh request starts only when none is in flight; otherwise the pending
                // completion fills the list.
                if (this.mNotifyRequest == false)
                {
                    this.mNotifyRequest = true;
                    this.ClearSoftInfoList();
                    this.SendRequestServerInfo();
                }
            }
            else
            {
                // Already visible: restore from minimized and bring to the front.
                if (this.WindowState == WindowState.Minimized)
                {
                    this.WindowState = WindowState.Normal;
                }
                this.Activate();
            }
        }

        /// <summary>
        /// Tray menu Exit click
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void StripMenuExit_Click(object sender, EventArgs e)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[NotifyOpen]Notify exit menu click.");
            // Close runs MainWindow_Closed, which removes the tray icon.
            this.Close();
        }

        /// <summary>
        /// Th elapse of boot intervals is already timeout.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so each RestartSilentTimer gives exactly one retry; a new failure
            // calls RestartSilentTimer again.
            this.mDispatcherTimer.Stop();
            App.Log(LogLevel.Info, MainWindow.TAG, "[DispatcherTimer_Tick]Silent request. Server request start.");
            // Marks a request as in flight before it starts, so DoMenuOpen will not send a second
            // one.
            this.mNotifyRequest = true;
            this.ClearSoftInfoList();
            this.SendRequestServerInfo();
        }

        /// <summary>
        /// Called when the tray icon clicked
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void notifyIcon_MouseUp(Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The menu is attached only for this call so that the non-public ShowContextMenu,
            // looked up by reflection, opens it for a mouse-up of any button.
            this.mNotifyIcon.ContextMenuStrip = this.mContextMenuStrip;

            MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu",
                BindingFlags.Instance | BindingFlags.NonPublic);
            mi.Invoke(this.mNotifyIcon, null);

            // Detached again, so no menu stays attached to the icon between clicks.
            this.mNotifyIcon.ContextMenuStrip = null;
        }

        /// <summary>
        /// Tray icon balloon tip pop-up when you click
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void notifyIcon_BalloonTipClicked(object sender, System.EventArgs e)
        {
            App.Log(LogLevel.Info, MainWindow.TAG, "[notifyIcon_BalloonTipClicked]BalloonTip click.");
            // Clicking the "update found" balloon reveals the window like the Open menu item.
            this.DoMenuOpen();
        }

        /// <summary>
        /// In doing silent restart interval timer
        /// </summary>
        private void RestartSilentTimer()
        {
            // Any earlier timer is stopped and detached so only one retry timer ticks.
            if (this.mDispatcherTimer != null)
            {
                this.mDispatcherTimer.Stop();
                this.mDispatcherTimer.Tick -= new System.EventHandler(this.DispatcherTimer_Tick);
                this.mDispatcherTimer = null;
            }
            this.mDispatcherTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // Retries the silent server request 30 minutes after a failure.
            this.mDispatcherTimer.Interval = new System.TimeSpan(0, 30, 0);
            this.mDispatcherTimer.Tick += new System.EventHandler(this.DispatcherTimer_Tick);
            // DispatcherTimer ticks on the UI thread, so DispatcherTimer_Tick may touch controls
            // directly.
            this.mDispatcherTimer.Start();
        }

        /// <summary>
        /// Display information messages.
        /// </summary>
        private void ShowInfoMessage()
        {
            // Nothing to show without server info or without a message in it.
            if (this.mServerInfo == null || this.mServerInfo.p_CMessage == null)
            {
                return;
            }
            try
            {
                string startDate = this.mServerInfo.p_CMessage.p_szStartDate;
                string endDate = this.mServerInfo.p_CMessage.p_szEndDate;
                // yyyyMMddHHmmss形式 (and UTC)
                string format = "yyyyMMddHHmmss";

                // Both dates must match yyyyMMddHHmmss exactly; they are compared against UtcNow.
                DateTime startDateT = DateTime.ParseExact(startDate, format, CultureInfo.InvariantCulture);
                DateTime endDateT = DateTime.ParseExact(endDate, format, CultureInfo.InvariantCulture);
                DateTime nowDateT = DateTime.UtcNow;
                
                //表示期間中なら
                if (startDateT.CompareTo(nowDateT) <= 0 && endDateT.CompareTo(nowDateT) >= 0)
                {
                    // The message text is chosen for the language setting; null means none for
                    // that language.
                    string msg = CultureResources.GetCultureInfoMessage(SettingUtils.GetLanguageSetting(), this.mServerInfo.p_CMessage);
                    // Shown once per window, and only when not silent; the ContentRendered path
                    // calls this again once the window becomes visible.
                    if ((msg != null) && (this.mShowInfoMessage == false) && (this.IsSilentMode() == false))
                    {
                        this.mShowInfoMessage = true;
                        this.ShowMessage(msg);
                    }
                }
            }
            catch (Exception)
            {
                // Invalid format, so nothing to do.
            }
        }

        /// <summary>
        /// Display filter updated message.
        /// </summary>
        private void ShowUpdatedFilterMessage()
        {
            try
            {
                string msg = Properties.Resources.MSG_FILTER_INFO_IS_UPDATED;
                // Not shown in silent mode; ShowMessage also requires the window to be visible.
                if (this.IsSilentMode() == false)
                {
                    this.ShowMessage(msg);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region IPC Server

        /// <summary>
        /// Receive IPC message.
        /// </summary>
        public void ReceiveIpcMessage()
        {
            // IPC may arrive on another thread, so the call is queued onto the UI thread and this
            // invocation returns.
            if (this.Dispatcher.CheckAccess() == false)
            {
                // 別のスレッドからのUI操作は、UIスレッドに作業を依頼する
                this.Dispatcher.BeginInvoke(new System.Action(() => { ReceiveIpcMessage(); }));
                return;
            }
            App.Log(LogLevel.Info, MainWindow.TAG, "[ReceiveIpcMessage]Receive IPC Message.");
            // Same effect as the tray Open item.
            this.DoMenuOpen();
        }

        #endregion

        #region Touch
        private void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The right panel may grow only as far as leaves the left panel its minimum width plus
            // the splitter. For example, 800 - (200 + 5) = 595.
            rightPanel.MaxWidth = container.ActualWidth - (leftPanel.MinWidth + Splitter.Width);
            // Writes the new maximum width to the console.
            Console.WriteLine(rightPanel.MaxWidth);
        }

        /// <summary>
        /// Double-tap window of 10,000,000 ticks, which is one second.
        /// </summary>
        private const long m_ListViewHeaderAvailableTime = 10000000;
        /// <summary>
        /// End tick of the current tap window; the count restarts once it passes.
        /// </summary>
        private long m_ListViewHeaderAvailableTickCount = 0;
        /// <summary>
        /// Taps counted in the current window, including taps on other columns.
        /// </summary>
        private int m_ListViewHeaderTapCount = 0;
        /// <summary>
        /// Tag of the last tapped column; the first tap is compared against this starting value.
        /// </summary>
        private String m_lastTapedColumnTag = "---";

        private void GridViewColumnHeader_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Writes the event to the console.
            Console.WriteLine("Header Touch down");
            
            // Only GridViewColumnHeader senders are handled.
            GridViewColumnHeader gridHeader = sender as GridViewColumnHeader;
            if (gridHeader == null)
            {
                return;
            }

            Console.WriteLine("Touched column : " + gridHeader.Tag.ToString());

            // Same tick-window scheme as the seven-click logger, with a one-second window.
            long now = DateTime.Now.Ticks;
            if (now > this.m_ListViewHeaderAvailableTickCount)
            {
                this.m_ListViewHeaderAvailableTickCount = now + MainWindow.m_ListViewHeaderAvailableTime;
                this.m_ListViewHeaderTapCount = 0;
            }
            // Counted before the column check, so a tap on another column still adds to the count.
            this.m_ListViewHeaderTapCount++;

            // A tap on a different column only records it. For example, A then A within one second
            // gives count 2 and auto-sizes; A, B, B gives 1, 2 (B recorded), 3, and auto-sizes on
            // the third tap.
            if (gridHeader.Tag.ToString() != m_lastTapedColumnTag) {
                m_lastTapedColumnTag = gridHeader.Tag.ToString();
                return;
                // original gridViewColumnHeader function will be invoked here.
            }

            if (this.m_ListViewHeaderTapCount >= 2)
            {
                // Count reset after sizing so the next double tap is needed again.
                this.AutoSizeColumns ();
                this.m_ListViewHeaderTapCount = 0;
            }
        }

        /// <summary>
        /// 先頭カラムの余白を埋めるように、全カラムの幅を自動調節する
        /// </summary>
        public void AutoSizeColumns ()
        {
            var gridView = ListViewPanel.View as GridView;
            if (gridView != null)
            {
                foreach (var column in gridView.Columns)
                {
                    // A column already at NaN gets its actual width first, so that setting NaN
                    // below is a real change and the column measures itself again.
                    if (double.IsNaN(column.Width))
                    {
                        column.Width = column.ActualWidth;
                    }
                    // NaN lets the column size itself to its content.
                    column.Width = double.NaN;
                }
            }
        }
        #endregion

        #region Filter
        /// <summary>
        /// Called when Filter menu button is clicked.
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void ButtonShowFilterSetting_Click(object sender, RoutedEventArgs e)
        {
            FilterSettingWindow subWindow = new FilterSettingWindow();
            subWindow.Owner = this;
            subWindow.ShowDialog();
            // Rows are rebuilt only when the dialog returns true; null or false leaves them as
            // they are.
            if ((subWindow.DialogResult != null) && ((bool)subWindow.DialogResult))
            {
                this.FilterSoftInfoList((bool)this.CheckBoxHideOldItems.IsChecked);
            }
        }
        /// <summary>
        /// Called when Filter Enabled check state changes
        /// </summary>
        /// <param name="sender">instance</param>
        /// <param name="e">parameter</param>
        private void CheckBoxUseFilter_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after the toggle, so this is the new state.
            bool isChecked = IsProductFilterUsed();
            SetEnabledProductFilterButton(isChecked);
            // The rebuild reads the checkbox through IsProductFilterUsed rather than the saved
            // UseFilter, so it can run before the save.
            this.FilterSoftInfoList((bool)this.CheckBoxHideOldItems.IsChecked);

            // update setting
            FilterSetting filterSetting = FilterSettingUtil.GetFilterSetting();
            filterSetting.UseFilter = isChecked;
            // UseFilter saved so the next launch restores it in Initialize.
            FilterSettingUtil.UpdateFilterSetting(filterSetting);
        }

        /// <summary>
        /// Enabled / Disabled show filter configuration button
        /// </summary>
        /// <param name="isEnabled">enabled</param>
        private void SetEnabledProductFilterButton(bool isEnabled)
        {
            // true only allows the button: it is enabled when the product filter checkbox is
            // checked; false disables it in all cases.
            if (isEnabled == true)
            {
                this.ButtonShowProductFilterSetting.IsEnabled = IsProductFilterUsed();
            }
            else
            {
                this.ButtonShowProductFilterSetting.IsEnabled = false;
            }
        }

        /// <summary>
        /// Is set the product filter?
        /// </summary>
        /// <returns>checked?</returns>
        private bool IsProductFilterUsed()
        {
            // An indeterminate (null) checkbox counts as filter off.
            if (this.CheckBoxUseProductFilter.IsChecked != null)
            {
                return (bool)this.CheckBoxUseProductFilter.IsChecked;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// UI Status enum.
        /// </summary>
        private enum UI_STATUS
        {
            /// <summary>
            /// Idle state: all controls enabled, progress panel hidden.
            /// </summary>
            NORMAL,
            /// <summary>
            /// Server info or list request in flight.
            /// </summary>
            REQUEST_INFO,
            /// <summary>
            /// Batch download in flight; only cancel is available.
            /// </summary>
            DOWNLOADING,
        }
    }
}
