/*
 * Declares two settings objects, each with a fixed save path: LocalConfig holds a version
 * defaulting to 1.0.0 and an international flag, and AppConfig holds a skip-hint flag and a
 * language defaulting to automatic.
 */
using NorriTia.Common;
using NorriTia.Utils;

namespace NorriTia.Model
{
    public class LocalConfig
    {
        public static readonly string SavePath = Constants.APP_FOLDER + "config.tcc";
        public string version { get; set; } = "1.0.0";
        public bool international { get; set; }
    }

    class AppConfig
    {
        public static readonly string SavePath = Constants.TEMP_RESOURCE_PATH + "AppConfig.json";
        //未操作跳过提示
        public bool AbsHelpNotDisplay{ get; set; }
        //多语言，默认为自动
        public string Lang {  get; set; }  = LanguageUtil.LANGUAGE_AUTO;
    }   
}
