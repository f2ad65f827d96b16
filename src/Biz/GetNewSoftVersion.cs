using System;
using System.Collections.ObjectModel;
using NorriTia.Common;
using NorriTia.Model;
using NorriTia.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json.Serialization;
using System.Windows;

namespace NorriTia.Biz
{
    public class GetNewSoftVersion
    {
        public static void Request(out ObservableCollection<VersionData> versions)
        {
            versions = new ObservableCollection<VersionData>();

            int retryCount = 0;
            int retryMaxCount = 3;
            long lastRequestTime = 0;
            int requestInterval = 5 * 1000;
            while (retryCount < retryMaxCount)
            {
                // Control the request interval
                long current = Constants.getCurrentTimeMillis();
                if (current - lastRequestTime < requestInterval)
                {
                    System.Threading.Thread.Sleep((int)(requestInterval - (current - lastRequestTime)));
                    continue;
                }

                lastRequestTime = current;
                if (StartRequestServer(out versions))
                {
                    return;
                }
                retryCount++;
            }
        }

        static bool StartRequestServer(out ObservableCollection<VersionData> versions)
        {
            versions = new ObservableCollection<VersionData>();
            String queryResult;
            if (GlobalData.LoConfig.international)
            {
                queryResult = HttpHelper.HttpGet(Constants.GET_NEW_SOFT_VERS_INTERNATIONALITY + "&version=" + GlobalData.LoConfig.version);
            }
            else
            {
                queryResult = HttpHelper.HttpGet(Constants.GET_NEW_SOFT_VERS_DOMESTIC + "&version=" + GlobalData.LoConfig.version);
            }
            Log.Info("[NewSoftVersion] Response the reslutStr: " + queryResult);
#if UNITY_TEST
            queryResult = "{\"sucess\":true,\"message\":\"\",\"result\":{\"url\":\"http:\\/\\/www.baidu.com\"}}";
#endif
            if ((!String.IsNullOrEmpty(queryResult)) && (!"null".Equals(queryResult)))
            {
                try
                {
                    JObject jsonObj = (JObject)JsonConvert.DeserializeObject(queryResult);

                    if ((jsonObj != null) && jsonObj.ContainsKey("sucess") && (Boolean)jsonObj.GetValue("sucess"))
                    {
                        Log.Info("[NewSoftVersion] Request success.");
                        try
                        {
                            Object data = jsonObj["result"];
                            if (data == null)
                            {
                                Log.Info("[NewSoftVersion] Request no data.");
                                return false;
                            }
                            JObject jsonData = JObject.FromObject(data);
                            if (jsonData.ContainsKey("url"))
                            {
                                string url = jsonData["url"].ToString();
                                Log.Info("[NewSoftVersion] Get the download address of the new version of the software: " + url);
                                //Tips pop-up window
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                                {
                                    MsgTips.ShowSoftUpdatedWnd(url);
                                }));
                                return true;
                            }
                            else
                            {
                                Log.Warning("[NewSoftVersion] Illegal parameter url. ");
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error("[NewSoftVersion] Request data exception. " + e.ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("[NewSoftVersion] Request exception. " + e.ToString());
                }
            }
            Log.Warning("[NewSoftVersion] Request failed.");
            return false;
        }
    }
}
