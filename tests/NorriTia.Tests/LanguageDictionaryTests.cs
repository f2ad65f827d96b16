using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace NorriTia.Tests
{
    public class LanguageDictionaryTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string SourceDir()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "NorriTia.csproj")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "src");
        }

        private static Dictionary<string, string> Load(string lang)
        {
            XDocument doc = XDocument.Load(Path.Combine(SourceDir(), "Resources", "Language", lang + ".xaml"));
            return doc.Root.Elements().ToDictionary(e => (string)e.Attribute(Xaml + "Key"), e => e.Value);
        }

        private static int Placeholders(string text)
        {
            return Regex.Matches(text, @"\{(\d+)\}").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value) + 1).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// Keys named in code as string literals and in XAML as DynamicResource, and the titles
        /// and region names that reach PopupWindowBase as keys.
        /// </summary>
        private static IEnumerable<string> KeysTheCodeNames()
        {
            string src = SourceDir();
            IEnumerable<Match> code = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"((?:tcc|software)(?:\\.\\w+){2,})\"").Cast<Match>());
            IEnumerable<Match> xaml = Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories)
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"\{DynamicResource ([\w.]+)\}").Cast<Match>());
            return code.Concat(xaml).Select(m => m.Groups[1].Value)
                .Concat(new[] { "Tip", "Error", "International", "Domestic" }).Distinct();
        }

        [Fact]
        public void BothDictionariesHoldTheSameKeysWithTheSamePlaceholders()
        {
            Dictionary<string, string> zh = Load("zh_CN"), en = Load("en_US");

            Assert.Equal(zh.Keys.OrderBy(k => k), en.Keys.OrderBy(k => k));
            Assert.DoesNotContain(zh.Keys, k => Placeholders(zh[k]) != Placeholders(en[k]));
        }

        [Fact]
        public void EveryKeyTheCodeNamesIsInBothDictionaries()
        {
            Dictionary<string, string> zh = Load("zh_CN"), en = Load("en_US");
            List<string> keys = KeysTheCodeNames().ToList();

            Assert.Contains("tcc.device.manager.message.adb.scan.nofound", keys);
            Assert.DoesNotContain(keys, k => !zh.ContainsKey(k) || !en.ContainsKey(k));
            Assert.Equal(3, Placeholders(en["tcc.device.manager.message.usb.device.arrival"]));
        }
    }
}
