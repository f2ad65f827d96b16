/*
 * Tests two forms of settings storage: the key=value config file read and written by FileIni, and
 * the AppConfig that GlobalData saves as JSON. Both touch process-wide state. Each test therefore
 * redirects or backs up the real file first and restores it in a finally block.
 */
using System.IO;
using Newtonsoft.Json;
using NorriTia.Common;
using NorriTia.Model;
using NorriTia.Utils;
using Xunit;

namespace NorriTia.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// FileIni loads its file once, so the line rules and the rewrite share one file.
        /// </summary>
        [Fact]
        public void ConfigFileLinesFollowTheLineRulesAndSurviveAWrite()
        {
            string file = Path.GetTempFileName();
            string original = Constants.CONFIG_FILE;
            try
            {
                // Each line probes one parsing rule. Spaces around the key and before the value
                // are dropped, but a trailing space is kept ("en "). A key with an inner space
                // does not match "a". Empty values and lines with no "=" read as null. An "="
                // inside a value survives.
                File.WriteAllLines(file, new[] { "lang = en ", "a b=c", "empty=", "noequals", "url=  http://x/?a=b" });
                Constants.CONFIG_FILE = file;

                Assert.Equal("en ", FileIni.ReadConfig("lang"));
                Assert.Null(FileIni.ReadConfig("a"));
                Assert.Null(FileIni.ReadConfig("empty"));
                Assert.Null(FileIni.ReadConfig("noequals"));
                Assert.Equal("http://x/?a=b", FileIni.ReadConfig("url"));
                Assert.Null(FileIni.ReadConfig("missing"));

                FileIni.WriteConfig("theme", "dark");
                FileIni.WriteConfig("lang", "zh");

                Assert.Equal("zh", FileIni.ReadConfig("lang"));
                // The rewrite normalises every line to key=value with no spaces, so "a b=c"
                // becomes "a=" and "noequals" becomes "noequals=". "lang" is replaced in place,
                // and the new key "theme" is appended last.
                Assert.Equal(new[] { "lang=zh", "a=", "empty=", "noequals=", "url=http://x/?a=b", "theme=dark" }, File.ReadAllLines(file));
            }
            finally
            {
                Constants.CONFIG_FILE = original;
                File.Delete(file);
            }
        }

        [Fact]
        public void SavedAppConfigReadsBack()
        {
            // The existing file is kept, if there is one, so the finally block can restore it, or
            // delete the file the test created when there was none.
            string saved = File.Exists(AppConfig.SavePath) ? File.ReadAllText(AppConfig.SavePath) : null;
            // GlobalData.Config is shared static state, so the two fields changed below are
            // remembered here and reset afterwards.
            string lang = GlobalData.Config.Lang;
            bool notDisplay = GlobalData.Config.AbsHelpNotDisplay;
            try
            {
                GlobalData.Config.Lang = LanguageUtil.LANGUAGE_EN_US;
                GlobalData.Config.AbsHelpNotDisplay = true;
                GlobalData.Save();

                AppConfig read = JsonConvert.DeserializeObject<AppConfig>(File.ReadAllText(AppConfig.SavePath));
                // Reading the file back with JsonConvert checks the stored form itself.
                // LANGUAGE_EN_US must be saved as the string "en".
                Assert.Equal("en", read.Lang);
                Assert.True(read.AbsHelpNotDisplay);
            }
            finally
            {
                GlobalData.Config.Lang = lang;
                GlobalData.Config.AbsHelpNotDisplay = notDisplay;
                if (saved == null)
                {
                    File.Delete(AppConfig.SavePath);
                }
                else
                {
                    File.WriteAllText(AppConfig.SavePath, saved);
                }
            }
        }
    }
}
