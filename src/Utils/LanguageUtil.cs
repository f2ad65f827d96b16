/*
 * Chooses the UI language and swaps the matching XAML resource dictionary into the WPF
 * application. The saved flag ('zh', 'en' or 'auto') is copied into USE_LANGUAGE. For 'auto', the
 * current thread's culture is reduced to a two-letter flag, and Chinese is used when no known
 * language matches. ControlLangResources maps the resolved flag to a pack URI under the language
 * folder and replaces the loaded language dictionary. GetLanguageStr looks strings up in the
 * application resources.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using NorriTia.Common;

namespace NorriTia.Utils
{
    class LanguageUtil
    {
        
        public static string LANGUAGE_AUTO = "auto";

        public static string LANGUAGE_ZH_CN = "zh";

        public static string LANGUAGE_EN_US = "en";

        /// <summary>
        /// The flag in effect, set from the saved config by LoadCurrentLanguage, starting as auto.
        /// </summary>
        public static string USE_LANGUAGE = LANGUAGE_AUTO;

        private static string LANGUAGE_SEPARATOR = "-";

        /// <summary>
        /// Flags accepted when matching the system culture name.
        /// </summary>
        private static List<string> LANGS_FLAG = new List<string>()
        {
            LANGUAGE_ZH_CN, LANGUAGE_ZH_CN + LANGUAGE_SEPARATOR,
            LANGUAGE_EN_US, LANGUAGE_EN_US + LANGUAGE_SEPARATOR
        };

        /// <summary>
        /// Maps a flag to the base name of its XAML file under Resources/Language. A flag missing
        /// here makes the indexer lookup throw.
        /// </summary>
        public static Dictionary<string, string> LANGS_PACK = new Dictionary<string, string>() {
            { LANGUAGE_ZH_CN, "zh_CN" },
            { LANGUAGE_EN_US, "en_US" }
        };

        /// <summary>
        /// Control Language Change.
        /// </summary>
        /// <param name="langName">Language Flag.</param>
        public static void UpdateLanguage(string langName)
        {
            // Equals throws when langName is null. An unchanged flag skips the save and the
            // resource swap.
            if (langName.Equals(GlobalData.Config.Lang))
            {
                return;
            }

            GlobalData.Config.Lang = langName;
            GlobalData.Save();
            // USE_LANGUAGE must be updated before the swap. For 'auto', ControlLangResources calls
            // GetCurrentLanguage, which returns the old USE_LANGUAGE unless it is 'auto'.
            LoadCurrentLanguage();
            ControlLangResources(langName);
        }
        
        /// <summary>
        /// Load Language What User Set.
        /// </summary>
        public static void LoadCurrentLanguage()
        {
            try
            {
                USE_LANGUAGE = GlobalData.Config.Lang;
                Log.Info("Current Lang = { " + USE_LANGUAGE + " }.");
            }
            catch (Exception e)
            {
                // A failure is only logged, and the previous USE_LANGUAGE stays in effect.
                Log.Error("Load Language error.  " + e.ToString());
            }
        }

        /// <summary>
        /// Get Actual Currnet Language.
        /// </summary>
        /// <returns>Language Flag.</returns>
        public static string GetCurrentLanguage()
        {
            if (StringUtil.EqualsIgnoreCase(LANGUAGE_AUTO, USE_LANGUAGE))
            {
                string currentCultureName = Thread.CurrentThread.CurrentCulture.Name;
                if (!StringUtil.IsNullOrEmpty(currentCultureName))
                {
                    // For example, 'zh-CN' becomes 'zh_cn', which is not a flag, so it is then cut
                    // to 'zh'. 'en-US' likewise gives 'en'.
                    currentCultureName = currentCultureName.ToLower().Replace(LANGUAGE_SEPARATOR, "_");
                    if (LANGS_FLAG.Contains(currentCultureName))
                    {
                        return currentCultureName;
                    }
                    if (currentCultureName.Length > 1)
                    {
                        currentCultureName = currentCultureName.Substring(0, 2);
                    }
                    if (LANGS_FLAG.Contains(currentCultureName) || LANGS_FLAG.Contains(currentCultureName + LANGUAGE_SEPARATOR))
                    {
                        return currentCultureName;
                    }
                }
            }
            else
            {
                return USE_LANGUAGE;
            }
            // Reached when the culture name is empty or its first two letters are not a known
            // flag, for example 'fr-FR', so Chinese is the default.
            return LANGUAGE_ZH_CN;
        }

        /// <summary>
        /// Replace Language.
        /// </summary>
        /// <param name="lang">Language Flag.</param>
        public static void ControlLangResources(string lang)
        {
            try
            {
                if (lang.Equals(LANGUAGE_AUTO))
                {
                    // Only 'auto' is resolved here. Any other flag is used as given and must be a
                    // key of LANGS_PACK.
                    lang = GetCurrentLanguage();
                }
                var mergedDicts = System.Windows.Application.Current.Resources.MergedDictionaries;
                if (mergedDicts != null && mergedDicts.Count > 0)
                {
                    for (int i = 0; i < mergedDicts.Count; i++)
                    {
                        // Each dictionary loaded from the language folder is replaced at the same
                        // index, keeping the merge order, and other dictionaries are kept as they
                        // are.
                        if (mergedDicts[i].Source.OriginalString.Contains("pack://application:,,,/NorriTia;component/Resources/Language/"))
                        {
                            mergedDicts[i] = new ResourceDictionary { Source = new Uri("pack://application:,,,/NorriTia;component/Resources/Language/" + LANGS_PACK[lang] + ".xaml") };
                        }
                    }
                }
                else
                {
                    // The language pack is added only when no dictionaries are merged yet.
                    mergedDicts.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/NorriTia;component/Resources/Language/" + LANGS_PACK[lang] + ".xaml") });
                }
            }
            catch (Exception e)
            {
                // An unknown flag or a bad resource path is logged, and the dictionaries stay as
                // they were at that point.
                Log.Error("Resources lang change Err. " + e.Message);
            }
        }

        /// <summary>
        /// Get String In Resources XAML.
        /// </summary>
        /// <param name="key">Key Name.</param>
        /// <returns>Value.</returns>
        public static string GetLanguageStr(string key)
        {
            // Returns null when no resource has the key, and the cast throws if the resource is
            // not a string.
            return (string)System.Windows.Application.Current.Resources[key];
        }

        /// <summary>
        /// Is Language Flag ZH-CN?
        /// </summary>
        /// <returns></returns>
        public static bool Chinese()
        {
            // Also true when 'auto' falls back to Chinese for an unmatched culture.
            if (LANGUAGE_ZH_CN.Equals(GetCurrentLanguage()))
            {
                return true;
            }
            return false;
        }
    }
}
