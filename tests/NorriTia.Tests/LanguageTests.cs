using System.Globalization;
using System.Threading;
using NorriTia.Utils;
using Xunit;

namespace NorriTia.Tests
{
    public class LanguageTests
    {
        private static string ResolveUnder(string setting, string culture)
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            string used = LanguageUtil.USE_LANGUAGE;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                LanguageUtil.USE_LANGUAGE = setting;
                return LanguageUtil.GetCurrentLanguage() + (LanguageUtil.Chinese() ? "/chinese" : "");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
                LanguageUtil.USE_LANGUAGE = used;
            }
        }

        [Fact]
        public void AutoFollowsTheCultureAndFallsBackToChinese()
        {
            Assert.Equal("en", ResolveUnder("auto", "en-US"));
            Assert.Equal("zh/chinese", ResolveUnder("auto", "fr-FR"));
        }

        [Fact]
        public void ASetLanguageWinsOverTheCulture()
        {
            Assert.Equal("en", ResolveUnder("en", "zh-CN"));
            Assert.Equal("zh/chinese", ResolveUnder("zh", "en-US"));
        }
    }
}
