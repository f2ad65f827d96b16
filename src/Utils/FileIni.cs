/*
 * Keeps application settings as key=value lines in one config file, cached in a shared static
 * dictionary. The first ReadConfig or WriteConfig call loads the whole file once and parses each
 * line into a key and a value. Later reads come from the cache only, so changes made to the file
 * outside this class are not seen. Each WriteConfig updates the cache and then rewrites the entire
 * file from it, one key=value line per entry with CRLF line ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using NorriTia.Common;

namespace NorriTia.Utils
{
    class FileIni
    {
        /// <summary>
        /// Write text.
        /// </summary>
        private static string WriteText(string FilePath, string data)
        {
            // Append is false, so the file is truncated and replaced by data, and it is created if
            // absent.
            StreamWriter file = new StreamWriter(FilePath, false);
            file.Write(data);
            file.Close();
            file.Dispose();
            return FilePath;
        }

        /// <summary>
        /// Read text to list<string>.
        /// </summary>
        private static List<string> ReadTextToList(string filePath)
        {
            List<string> list = new List<string> ();
            try
            {
                string text = null;
                using (StreamReader reader = new StreamReader(filePath))
                {
                    // ReadLine drops the line terminators, and an empty line is added as an empty
                    // string.
                    while ((text = reader.ReadLine()) != null)
                    {
                        list.Add(text);
                    }
                }
            }
            catch (Exception e)
            {
                // A part read is not handed on: the next write would rewrite the file from it and
                // lose the settings not read.
                Log.Error(e);
                throw;
            }
            return list;
        }

        /// <summary>
        /// Is Space Or Tab Char?
        /// </summary>
        private static bool IsSpaceOrTabChar(char ch)
        {
            if (ch == ' ' || ch == '\t')
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Analyse One Line.
        /// </summary>
        private static LineStruct AnalyseOneLine(string strin)
        {
            // Left and Right start null and grow by appending, so a part never reached stays null,
            // for example Right on a line with no '='.
            LineStruct readlineTemp = new LineStruct();
            // States: 0 is the first character, 1 is inside the key, 2 is spaces after the key, 3
            // is spaces after '=', and 4 is the value.
            int state状态 = 0;
            for (int count = 0; count < strin.Length; count++)
            {
                char chTemp = strin[count];
                switch (state状态)
                {
                    case 0:
                        // The first character always goes into the key, whatever it is, so a line
                        // starting with '=' or a space gets that character as its key.
                        readlineTemp.Left += chTemp.ToString();
                        state状态++;
                        continue;

                    case 1:
                        if (IsSpaceOrTabChar(chTemp))//There are spaces after left.
                        {
                            state状态++;//have space behind left.
                        }
                        else if (chTemp == '=')//Direct = 
                        {
                            // Jumps over state 2, since there are no spaces to pass before the
                            // value.
                            state状态 += 2;
                        }
                        else
                        {
                            readlineTemp.Left += chTemp;
                        }
                        continue;

                    case 2:
                        if (chTemp == '=')//Direct = 
                        {
                            state状态++;
                        }
                        else if (IsSpaceOrTabChar(chTemp))//There are spaces after left.
                        {
                            continue;
                        }
                        else
                        {
                            // A second word before any '=' ends parsing, so 'a b=c' gives Left "a"
                            // and Right null.
                            return readlineTemp;
                        }
                        continue;

                    case 3:
                        if (IsSpaceOrTabChar(chTemp))//Space.
                        {
                            // Spaces between '=' and the value are dropped, so 'lang =  en' gives
                            // Right "en".
                            continue;
                        }
                        else//No space.
                        {
                            state状态++;
                            readlineTemp.Right += chTemp;
                        }
                        continue;

                    case 4:
                        // Everything from the first value character on is kept, including inner
                        // and trailing spaces and any further '=' signs.
                        readlineTemp.Right += chTemp;
                        break;
                }
            }
            return readlineTemp;
        }

        /// <summary>
        /// Set once the file has been loaded or found missing and never reset here, so the file is
        /// read successfully at most once per process.
        /// </summary>
        private static bool IsReadAll = false;

        /// <summary>
        /// Read All Config.
        /// </summary>
        private static void ReadAllConfig()
        {
            if (!File.Exists(Constants.CONFIG_FILE))
            {
                // A missing file leaves an empty cache, and the first write then creates the file.
                ConfigBuf.Clear();
                IsReadAll = true;
                return;
            }
            LineStruct lineTemp = null;
            // A read exception propagates before anything is added, leaving IsReadAll false so the
            // next call tries again.
            List<string> filebuf = ReadTextToList(Constants.CONFIG_FILE);
            for (int count = 0; count < filebuf.Count; count++)
            {
                lineTemp = AnalyseOneLine(filebuf.ElementAt(count));
                // Add needs each parsed key to be non-null and not already present, while the
                // value may be null.
                ConfigBuf.Add(lineTemp.Left, lineTemp.Right);
            }
            IsReadAll = true;
        }

        /// <summary>
        /// Read Config.
        /// </summary>
        public static string ReadConfig(string Key)
        {
            if (!IsReadAll)
            {
                ReadAllConfig();
            }
            string data = "";
            // TryGetValue sets data to null when the key is absent, so a missing key, or a key
            // stored with no value, returns null and not an empty string.
            ConfigBuf.TryGetValue(Key, out data);
            return data;
        }

        /// <summary>
        /// Dictionary to string.
        /// </summary>
        private static string Dictionary_to_string(Dictionary<string, string> dic)
        {
            string strbuf = "";
            string strtemp = null;
            for (int count = 0; count < dic.Count; count++)
            {
                if (StringUtil.IsNullOrEmpty(dic.ElementAt(count).Key))
                {
                    continue;//If the key is an empty string, skip it.
                }
                strtemp = dic.ElementAt(count).Key.ToString();
                strtemp += "=";
                // A null or empty value is written as 'key=', which parses back with Right null.
                if (!StringUtil.IsNullOrEmpty(dic.ElementAt(count).Value))
                {
                    strtemp += dic.ElementAt(count).Value.ToString();
                }
                strtemp = strtemp ?? "";
                // Every entry ends with CRLF, so the written text ends with a line break.
                strbuf += strtemp + "\r\n";
            }
            return strbuf;
        }

        /// <summary>
        /// Write Config.
        /// </summary>
        public static void WriteConfig(string Key, string data)
        {
            // Loading first keeps the settings already in the file, because the rewrite below is
            // built from the cache alone.
            if (!IsReadAll)
            {
                ReadAllConfig();
            }
            UpdateKeyValue(Key, data);
            // The whole file is rewritten on every call, even when the value is unchanged.
            WriteText(Constants.CONFIG_FILE, Dictionary_to_string(ConfigBuf));
        }

        /// <summary>
        /// Update Key Value.
        /// </summary>
        private static void UpdateKeyValue(string Key, string data)
        {
            if (ConfigBuf == null)
            {
                return;
            }
            if (!ConfigBuf.ContainsKey(Key))
            {
                ConfigBuf.Add(Key, data);
                return;
            }
            // An existing key takes the new value. Data may be null, which is then written as
            // 'key='.
            ConfigBuf[Key] = data;
        }

        /// <summary>
        /// Process-wide cache of key to value, filled by ReadAllConfig, changed by UpdateKeyValue
        /// and serialized by WriteConfig.
        /// </summary>
        private static Dictionary<string, string> ConfigBuf = new Dictionary<string, string>();
        
        /// <summary>
        /// Result of parsing one line: Left holds the key and Right the value.
        /// </summary>
        public class LineStruct
        {
            public string Left;

            public string Right;
        }
    }
}
