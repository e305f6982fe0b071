/*
 * Supplies the localization parts of the WPF interface: localized location names, the fixed set of
 * supported cultures, switching the resource culture at run time, and conversions between
 * two-letter codes, culture names, the Language enum and per-language ServerMessage text.
 * ChangeCulture sets Resources.Culture and then refreshes the ObjectDataProvider taken from the
 * application's resources, so bound text is read again in the new language. The four code-based
 * conversions accept the same eleven codes as the cultures list, so a new language has to be added
 * to all of them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using SoftwareUpdateUtility.Properties;

namespace SoftwareUpdateUtility
{
    public class LocationListSource
    {
        public string[] ItemsSource
        {
            get;
            private set;
        }

        public LocationListSource()
        {
            // The strings are read once here, so the array keeps the language in effect at
            // construction and does not follow a later ChangeCulture.
            ItemsSource = new string[]
            {
                Properties.Resources.S_LOCATION_JAPAN,
                Properties.Resources.S_LOCATION_US,
                Properties.Resources.S_LOCATION_CHINA, 
                Properties.Resources.S_LOCATION_EUROPE,
                Properties.Resources.S_LOCATION_AUSTRALIA,
                Properties.Resources.S_LOCATION_ASIA,
                Properties.Resources.S_LOCATION_MEA,
                Properties.Resources.S_LOCATION_HONGKONG
            };
        }
    }

    public class CultureResources
    {
        /// <summary>
        /// Filled once by the static constructor, in a fixed order. Cultures returns this same
        /// list, so a caller that changes it changes it for every user.
        /// </summary>
        static readonly List<CultureInfo> cultures = new List<CultureInfo>();

        static CultureResources()
        {
            cultures.Add(CultureInfo.GetCultureInfo("ja-JP"));
            cultures.Add(CultureInfo.GetCultureInfo("en-US"));
            cultures.Add(CultureInfo.GetCultureInfo("zh-CN"));
            cultures.Add(CultureInfo.GetCultureInfo("ru-RU"));
            cultures.Add(CultureInfo.GetCultureInfo("es-ES"));
            cultures.Add(CultureInfo.GetCultureInfo("fr-FR"));
            cultures.Add(CultureInfo.GetCultureInfo("de-DE"));
            cultures.Add(CultureInfo.GetCultureInfo("it-IT"));
            cultures.Add(CultureInfo.GetCultureInfo("nl-NL"));
            cultures.Add(CultureInfo.GetCultureInfo("pt-BR"));
            cultures.Add(CultureInfo.GetCultureInfo("zh-TW"));

        }

        public static IList<CultureInfo> Cultures
        {
            get { return cultures; }
        }

        /// <summary>
        /// Each call returns a new Resources object.
        /// </summary>
        public Resources GetResourceInstance()
        {
            return new Resources();
        }

        static ObjectDataProvider provider;
        public static ObjectDataProvider ResourceProvider
        {
            get
            {
                // The provider is looked up only while an Application exists, and it is cached
                // after the first hit. With no Application it returns null, and FindResource
                // throws if the "ResourcesInstance" key is missing.
                if (provider == null && Application.Current != null)
                    provider = (ObjectDataProvider)Application.Current.FindResource("ResourcesInstance");
                return provider;
            }
        }

        public static void ChangeCulture(CultureInfo culture)
        {
            // The culture has to be set before Refresh so that the provider's re-query picks it
            // up. This needs ResourceProvider to be non-null, which requires a running
            // Application.
            Resources.Culture = culture;
            ResourceProvider.Refresh();
        }

        /// <summary>
        /// コード(ja、en等)から相当する文字列(ja-JP、en-US等)を返す
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string GetCultureName(string lang)
        {
            // Codes are matched case-insensitively. Any code not listed, e.g. "ko", falls back to
            // "en-US", and a null code throws in ToLower.
            string retVal = "en-US";
            switch (lang.ToLower())
            {
                case "ja":
                    retVal = "ja-JP";
                    break;
                case "en":
                    retVal = "en-US";
                    break;
                case "zh":
                    retVal = "zh-CN";
                    break;
                case "ru":
                    retVal = "ru-RU";
                    break;
                case "es":
                    retVal = "es-ES";
                    break;
                case "fr":
                    retVal = "fr-FR";
                    break;
                case "de":
                    retVal = "de-DE";
                    break;
                case "it":
                    retVal = "it-IT";
                    break;
                case "nl":
                    retVal = "nl-NL";
                    break;
                case "pt":
                    retVal = "pt-BR";
                    break;
                // "tw" is a code of its own and gives "zh-TW", while "zh" gives "zh-CN".
                case "tw":
                    retVal = "zh-TW";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// サーバーメッセージからカルチャー情報に応じたメッセージ文字列を返す
        /// </summary>
        /// <param name="langCode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static string GetCultureInfoMessage(string langCode, ServerMessage msg)
        {
            // Because the English text is the starting value, any code not listed, e.g. "ko",
            // returns p_szEn_US.
            string retVal = msg.p_szEn_US;
            switch (langCode.ToLower())
            {
                case "ja":
                    retVal = msg.p_szJa_JP;
                    break;
                case "en":
                    retVal = msg.p_szEn_US;
                    break;
                case "zh":
                    retVal = msg.p_szZh_CN;
                    break;
                case "ru":
                    retVal = msg.p_szRu_RU;
                    break;
                case "es":
                    retVal = msg.p_szEs_ES;
                    break;
                case "fr":
                    retVal = msg.p_szFr_FR;
                    break;
                case "de":
                    retVal = msg.p_szDe_DE;
                    break;
                case "it":
                    retVal = msg.p_szIt_IT;
                    break;
                case "nl":
                    retVal = msg.p_szNl_NL;
                    break;
                case "pt":
                    retVal = msg.p_szPt_BR;
                    break;
                case "tw":
                    retVal = msg.p_szZh_TW;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// 文字列からEnumのLanguageへの変換を行う
        /// </summary>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static Language ConvertLangFromString(string lang)
        {
            // A code not listed gives Language.Unknown, not English as in GetCultureName.
            Language retVal = Language.Unknown;
            switch (lang.ToLower())
            {
                case "ja":
                    retVal = Language.Ja;
                    break;
                case "en":
                    retVal = Language.En;
                    break;
                case "zh":
                    retVal = Language.Zh;
                    break;
                case "ru":
                    retVal = Language.Ru;
                    break;
                case "es":
                    retVal = Language.Es;
                    break;
                case "fr":
                    retVal = Language.Fr;
                    break;
                case "de":
                    retVal = Language.De;
                    break;
                case "it":
                    retVal = Language.It;
                    break;
                case "nl":
                    retVal = Language.Nl;
                    break;
                case "pt":
                    retVal = Language.Pt;
                    break;
                case "tw":
                    retVal = Language.Tw;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// EnumのLanguageから文字列を返す
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static string ConvertStringFromLanguage(Language language)
        {
            // The reverse of ConvertLangFromString; Language.Unknown or any other value not listed
            // returns an empty string.
            string retVal = "";
            switch (language)
            {
                case Language.Ja:
                    retVal = "ja";
                    break;
                case Language.En:
                    retVal = "en";
                    break;
                case Language.Zh:
                    retVal = "zh";
                    break;
                case Language.Ru:
                    retVal = "ru";
                    break;
                case Language.Es:
                    retVal = "es";
                    break;
                case Language.Fr:
                    retVal = "fr";
                    break;
                case Language.De:
                    retVal = "de";
                    break;
                case Language.It:
                    retVal = "it";
                    break;
                case Language.Nl:
                    retVal = "nl";
                    break;
                case Language.Pt:
                    retVal = "pt";
                    break;
                case Language.Tw:
                    retVal = "tw";
                    break;
        }

            return retVal;
        }
    }
}
