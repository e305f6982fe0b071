/*
 * Shared constants and static helpers: names of the XML data files and log, Latin letter tests, a
 * dotted version comparer, and path and folder helpers. GetUpdatedVersionCompResult uses
 * IsUpperLatin and IsLowerLatin to rank letter components. The parameterless CreateDownloadFolder
 * reads the folder path from SettingUtils and passes it to the path overload. Nothing here keeps
 * state; each method works only on its arguments, the executing assembly or the file system.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;

namespace SoftwareUpdateUtility
{
    public class Common
    {
        // SystemInfo.Xmlのファイル名を定義する
        public const string szSystemInfoXMLFileName     = "systeminfo.xml";
        // SoftwareInfo.Xmlのファイル名を定義する
        public const string szSoftwareInfoXMLFileName   = "softwareinfo.xml";
        // DownHistory.Xmlのファイル名を定義する
        public const string szHistoryInfoXMLFileName    = "downloadhistory.xml";
        // FilterSetting.Xmlのファイル名を定義する
        public const string szFilterSettingXMLFileName  = "filtersetting.xml";
 
        // PrivateUrlInfo.Xmlのファイル名を定義する
        public const string szPrivateUrlXMLFileName     = "privateurlinfo.xml";

        // ターゲットプロダクトは「Michigan2-80」
        public const string szTargetProduct             = "Michigan2-80";

        // ロガーファイルのワイルドカード
        public const string szLoggerFileWildCard = "local";
        // ロガーファイル名
        public const string szLoggerFileName = "SoftwareUpdateUtil.log";

        // 指定文字列中の指定の文字数を算出する
        public static int CountChar(string s, Char c)
        {
            // Removing every occurrence and subtracting the lengths gives the count, e.g. "1.2.3"
            // with '.' gives 5 - 3 = 2.
            return s.Length - s.Replace(c.ToString(), "").Length;
        }

        // 大文字チェック
        public static Boolean IsUpperLatin(Char c)
        {
            // Full-width letters count too, so both 'A' and 'Ａ' pass; IsLowerLatin below does the
            // same for lowercase.
            return ('A' <= c && c <= 'Z') ||
                ('Ａ' <= c && c <= 'Ｚ');
        }

        // 小文字チェック
        public static Boolean IsLowerLatin(Char c)
        {
            return ('a' <= c && c <= 'z') ||
                ('ａ' <= c && c <= 'ｚ');
        }

 
        // 最新バージョン文字列比較時のヘルパメソッド
        // 戻り値は eVersionCompareResult で定義された値を使用すること
        public static eVersionCompareResult GetUpdatedVersionCompResult(string currentVer, string updatedVer)
        {
            Char period = '.';
            
            // Split runs before the try block, so a null argument throws to the caller instead of
            // returning CompareError.
            string[] currentVerComp = currentVer.Split(period);
            string[] updatedVerComp = updatedVer.Split(period);

            try
            {
                int iCnt = 0;

                // ドット（.）で分割した結果、どちらかの配列数が小さい場合は
                // それぞれの配列数を大きい方に合わせて、足りない要素を設定する。
                if (currentVerComp.Length != updatedVerComp.Length)
                {
                    int lengthSmall = 0;
                    int lengthBig = 0;

                    if (currentVerComp.Length < updatedVerComp.Length)
                    {
                        lengthSmall = currentVerComp.Length;
                        lengthBig = updatedVerComp.Length;

                        Array.Resize(ref currentVerComp, lengthBig);
                        for (int i = lengthSmall; i < lengthBig; ++i)
                        {
                            // The marker stands for a missing component, e.g. "1.2" against
                            // "1.2.3" becomes 1, 2, NO_MINOR against 1, 2, 3.
                            currentVerComp[i] = "NO_MINOR";
                        }
                    }
                    else
                    {
                        lengthSmall = updatedVerComp.Length;
                        lengthBig = currentVerComp.Length;

                        Array.Resize(ref updatedVerComp, lengthBig);
                        for (int i = lengthSmall; i < lengthBig; ++i)
                        {
                            updatedVerComp[i] = "NO_MINOR";
                        }
                    }
                }

                do
                {
                    // マイナーリビジョンのない Ver は比較対象外。    

                    // 現在設定（または登録済み）のパッケージ Ver にマイナーリビジョンがない場合
                    if (currentVerComp[iCnt] == "NO_MINOR")
                    {
                        return eVersionCompareResult.Newer;
                    }
                    // 新たに登録する方のパッケージ Ver にマイナーリビジョンがない場合
                    else if (updatedVerComp[iCnt] == "NO_MINOR")
                    {
                        return eVersionCompareResult.Older;
                    }

                    // 整数値による Ver の場合
                    int iCurrentVerComp = 0;
                    int iUpdatedVerComp = 0;
                    // Components that both parse as integers are compared as numbers, so current
                    // "1.9" with updated "1.10" returns Newer. Equal numbers reach continue, which
                    // jumps to the while test and the next component.
                    if (int.TryParse(currentVerComp[iCnt], out iCurrentVerComp) && int.TryParse(updatedVerComp[iCnt], out iUpdatedVerComp))
                    {
                        if (iUpdatedVerComp > iCurrentVerComp)
                            return eVersionCompareResult.Newer;
                        else if (iUpdatedVerComp == iCurrentVerComp)
                            continue;
                        else
                            return eVersionCompareResult.Older;    
                    }
                    else 
                    {
                        // Only the first character of each component is used, so "a1" and "a2"
                        // count as equal. An empty component, as in "1..2", makes ElementAt throw,
                        // and the catch returns CompareError.
                        Char cCurrentVerComp = currentVerComp[iCnt].ElementAt(0);
                        Char cUpdatedVerComp = updatedVerComp[iCnt].ElementAt(0);

                        // Case is checked before alphabetical order: an uppercase current with a
                        // lowercase updated gives Older, and the reverse gives Newer. For example,
                        // current "1.A" with updated "1.b" gives Older.
                        if(IsUpperLatin(cCurrentVerComp) && IsLowerLatin(cUpdatedVerComp))
                            return eVersionCompareResult.Older;

                        if (IsLowerLatin(cCurrentVerComp) && IsUpperLatin(cUpdatedVerComp))
                            return eVersionCompareResult.Newer;

                        cCurrentVerComp = Char.ToLowerInvariant(cCurrentVerComp);
                        cUpdatedVerComp = Char.ToLowerInvariant(cUpdatedVerComp);

                        // When both have the same case, letters are compared alphabetically after
                        // lowering, so current "1.a" with updated "1.c" gives Newer. A digit
                        // against a letter, such as "1" against "a", or any non-Latin character
                        // gives CompareError.
                        if (IsLowerLatin(cCurrentVerComp) && IsLowerLatin(cUpdatedVerComp))
                        {
                            int iAlphaCompValue = cCurrentVerComp.CompareTo(cUpdatedVerComp);
                            if (iAlphaCompValue < 0) return eVersionCompareResult.Newer;
                            if (iAlphaCompValue > 0) return eVersionCompareResult.Older;
                            if (iAlphaCompValue == 0) continue;
                        }
                        else
                        {
                            return eVersionCompareResult.CompareError;
                        }
                    }
                }
                while (++iCnt < currentVerComp.Length);


                // The loop ends only when every component matched, so "1.2" against "1.2" returns
                // Same.
                return eVersionCompareResult.Same;
            }
            catch (Exception)
            {
                return eVersionCompareResult.CompareError;
            }
        }

        // 自身のパスを返す
        public static string GetSelfPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        // 自身のパスのディレクトリ名を返す
        public static string GetSelfDirectory()
        {
            return Path.GetDirectoryName(Common.GetSelfPath());
        }

        // アプリの設定画面で設定した格納先のフォルダを作成する
        public static bool CreateDownloadFolder()
        {
            // Errors come back as false from the path overload, not as an exception.
            return Common.CreateDownloadFolder(SettingUtils.GetSettings().DownloadFolderPath);
        }

        // アプリの設定画面で設定した格納先、またはパラメータで指定した格納先に
        // ファイルをDLする時のフォルダを作成する
        // アプリの設定画面で設定した格納先の場合はフォルダが存在していることが約束されているが、
        // パラメータで指定した格納先は既存のフォルダを指定する可能性もあるので。
        // ここでフォルダの作成をしておく。
        public static bool CreateDownloadFolder(string path)
        {
            // Returns true when the folder already exists or is created. Any exception from the
            // check or from creating the folder, such as an invalid path or a denied permission,
            // gives false.
            bool res = true;
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }

    }
}
