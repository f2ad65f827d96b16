using System;
using System.IO;
using Newtonsoft.Json;
using NorriTia.Model;

namespace NorriTia.Common
{
    /// <summary>
    /// The two settings files, read once as JSON; a missing or unreadable file gives the defaults.
    /// </summary>
    class GlobalData
    {
        public static LocalConfig LoConfig { get; set; } = Read<LocalConfig>(LocalConfig.SavePath);

        public static AppConfig Config { get; set; } = Read<AppConfig>(AppConfig.SavePath);

        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(AppConfig.SavePath));
                File.WriteAllText(AppConfig.SavePath, JsonConvert.SerializeObject(Config));
            }
            catch (Exception e)
            {
                Log.Error("[GlobalData] Save config failed.", e);
            }
        }

        private static T Read<T>(string path) where T : new()
        {
            try
            {
                if (File.Exists(path))
                {
                    return JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) ?? new T();
                }
            }
            catch (Exception e)
            {
                Log.Error("[GlobalData] Read " + path + " failed.", e);
            }
            return new T();
        }
    }
}
