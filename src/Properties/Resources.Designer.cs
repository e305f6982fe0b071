namespace SoftwareUpdateUtility.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SoftwareUpdateUtility.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをすべての
        ///   リソース ルックアップで使用するために上書きします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   ダウンロードを完了しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_COMPLETED_DOWNLOAD {
            get {
                return ResourceManager.GetString("MSG_COMPLETED_DOWNLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロードに失敗しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FAILED_DOWNLOAD {
            get {
                return ResourceManager.GetString("MSG_FAILED_DOWNLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新情報の取得に失敗しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FAILED_GETINFO {
            get {
                return ResourceManager.GetString("MSG_FAILED_GETINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダの作成に失敗しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FAILED_MAKE_FOLDER {
            get {
                return ResourceManager.GetString("MSG_FAILED_MAKE_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダを開けませんでした に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FAILED_OPEN_FOLDER {
            get {
                return ResourceManager.GetString("MSG_FAILED_OPEN_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルの保存に失敗しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FAILED_SAVE_FILE {
            get {
                return ResourceManager.GetString("MSG_FAILED_SAVE_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   情報ファイルが更新済みです に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FILTER_INFO_IS_UPDATED {
            get {
                return ResourceManager.GetString("MSG_FILTER_INFO_IS_UPDATED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新ファイルが見つかりました。ダウンロードを開始します に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_FOUND_UPDATE {
            get {
                return ResourceManager.GetString("MSG_FOUND_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   確認中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_GETTINGINFO {
            get {
                return ResourceManager.GetString("MSG_GETTINGINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ネットワークに問題が発生しました。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_NETWORK_ERROR {
            get {
                return ResourceManager.GetString("MSG_NETWORK_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   空き容量が足りません に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_NO_FREE_SPACE {
            get {
                return ResourceManager.GetString("MSG_NO_FREE_SPACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   対象製品名がありません に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_NO_PRODUCT_NAME {
            get {
                return ResourceManager.GetString("MSG_NO_PRODUCT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新はありません に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_NO_UPDATE {
            get {
                return ResourceManager.GetString("MSG_NO_UPDATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ファイルのダウンロード場所を指定してください に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_SELECT_LOCATION {
            get {
                return ResourceManager.GetString("MSG_SELECT_LOCATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   対象製品名を選択してください に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MSG_SELECT_PRODUCT_NAME {
            get {
                return ResourceManager.GetString("MSG_SELECT_PRODUCT_NAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Touch &amp; Display Downloader に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_APPNAME {
            get {
                return ResourceManager.GetString("S_APPNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_CANCEL {
            get {
                return ResourceManager.GetString("S_CANCEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   変更 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_CHANGE {
            get {
                return ResourceManager.GetString("S_CHANGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   完了 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_COMPLETE {
            get {
                return ResourceManager.GetString("S_COMPLETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_DOWNLOAD {
            get {
                return ResourceManager.GetString("S_DOWNLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロードフォルダ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_DOWNLOAD_FOLDER {
            get {
                return ResourceManager.GetString("S_DOWNLOAD_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード済バージョン に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_DOWNLOADED_VERSION {
            get {
                return ResourceManager.GetString("S_DOWNLOADED_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ダウンロード中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_DOWNLOADING {
            get {
                return ResourceManager.GetString("S_DOWNLOADING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_EXIT {
            get {
                return ResourceManager.GetString("S_EXIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   失敗 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_FAILED {
            get {
                return ResourceManager.GetString("S_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   インストール済み に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_INSTALLED_VERSION {
            get {
                return ResourceManager.GetString("S_INSTALLED_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入手可能なバージョン に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LATEST_VERSION {
            get {
                return ResourceManager.GetString("S_LATEST_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ロケーション に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION {
            get {
                return ResourceManager.GetString("S_LOCATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Asia に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_ASIA {
            get {
                return ResourceManager.GetString("S_LOCATION_ASIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Australia に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_AUSTRALIA {
            get {
                return ResourceManager.GetString("S_LOCATION_AUSTRALIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   China に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_CHINA {
            get {
                return ResourceManager.GetString("S_LOCATION_CHINA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Europe に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_EUROPE {
            get {
                return ResourceManager.GetString("S_LOCATION_EUROPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hong Kong に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_HONGKONG {
            get {
                return ResourceManager.GetString("S_LOCATION_HONGKONG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Japan に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_JAPAN {
            get {
                return ResourceManager.GetString("S_LOCATION_JAPAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MEA に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_MEA {
            get {
                return ResourceManager.GetString("S_LOCATION_MEA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   US に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_LOCATION_US {
            get {
                return ResourceManager.GetString("S_LOCATION_US", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未ダウンロード に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_NOTDOWNLOADED {
            get {
                return ResourceManager.GetString("S_NOTDOWNLOADED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_OK {
            get {
                return ResourceManager.GetString("S_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   旧アプリケーション名 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_OLD_APPNAME {
            get {
                return ResourceManager.GetString("S_OLD_APPNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開く に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_OPEN {
            get {
                return ResourceManager.GetString("S_OPEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フォルダを開く に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_OPEN_FOLDER {
            get {
                return ResourceManager.GetString("S_OPEN_FOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   進捗 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_PROGRESS {
            get {
                return ResourceManager.GetString("S_PROGRESS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Windows起動時にアプリを実行 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_REGISTER_STARTUP {
            get {
                return ResourceManager.GetString("S_REGISTER_STARTUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_SETTING {
            get {
                return ResourceManager.GetString("S_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   フィルタ設定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_SHOW_FILTER_SETTING {
            get {
                return ResourceManager.GetString("S_SHOW_FILTER_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   更新ファイルをダウンロード日時の新しい順に表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_SHOW_ONLY_UPDATED {
            get {
                return ResourceManager.GetString("S_SHOW_ONLY_UPDATED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Touch &amp; Display Downloader に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_TITLE {
            get {
                return ResourceManager.GetString("S_TITLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   情報更新 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_UPDATE_INFO {
            get {
                return ResourceManager.GetString("S_UPDATE_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   対象製品名のみチェックする際はチェックしてください に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_USE_FILTER_SETTING {
            get {
                return ResourceManager.GetString("S_USE_FILTER_SETTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョン: に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_VERSION {
            get {
                return ResourceManager.GetString("S_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   待機中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string S_WAITING {
            get {
                return ResourceManager.GetString("S_WAITING", resourceCulture);
            }
        }
    }
}
