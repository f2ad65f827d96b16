/*
 * Fetches the list of remote versions from one of two endpoints, chosen by
 * GlobalData.LoConfig.international, and turns it into VersionData items. Request makes up to
 * three attempts spaced at least 5000 ms apart. Each attempt calls StartRequestServer, which does
 * one HTTP GET, parses the JSON, fills the out collection and returns whether it succeeded.
 */
namespace NorriTia.Biz
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;
    using System.Collections.ObjectModel;
    using NorriTia.Common;
    using NorriTia.Model;
    using NorriTia.Utils;

    /// <summary>
    /// Version management and interface request for remote updates
    /// </summary>
    public class GetRemoteVersions
    {
        public static void Request(out ObservableCollection<VersionData> versions)
        {
            versions = new ObservableCollection<VersionData>();
            // count holds failed attempts and timeout is the minimum gap in ms between attempt
            // starts; because lastTime starts at 0, the first pass requests at once whenever the
            // clock reading is at least 5000.
            int count = 0, timeout = 5000;
            long lastTime = 0, receivedTime;
            while (count < 3) {
                receivedTime = Constants.getCurrentTimeMillis();
                // When the last attempt was too recent, this sleeps out the remainder and loops
                // without counting, so an attempt at T that fails and loops back at T+20 sleeps
                // 4980 ms and retries near T+5000.
                if (receivedTime - lastTime < timeout) {
                    Thread.Sleep((int)(timeout - (receivedTime - lastTime)));
                } else {
                    lastTime = receivedTime;
                    // Each attempt replaces versions, so after three failures the caller gets what
                    // the last attempt left.
                    if (StartRequestServer(out versions)) {
                        break;
                    }
                    count++;
                }
            }
        }

        private static bool StartRequestServer(out ObservableCollection<VersionData> versions)
        {
            versions = new ObservableCollection<VersionData>();
            string resultStr;
            if (GlobalData.LoConfig.international) {
                resultStr = HttpHelper.HttpGet(Constants.GET_VERS_INTERNATIONALITY);
            } else {
                resultStr = HttpHelper.HttpGet(Constants.GET_VERS_DOMESTIC);
            }

            Log.Info("[RemoteVersion] Response the reslutStr: " + resultStr);
            if (!string.IsNullOrEmpty(resultStr) && !"null".Equals(resultStr)) {
                try {
                    JObject allItem = (JObject)JsonConvert.DeserializeObject(resultStr);
                    // Only a JSON object with a true "sucess" member counts; a false value, a
                    // missing key, or a payload that is not an object (the cast throws) ends in
                    // the warning and false.
                    if (allItem != null && allItem.ContainsKey("sucess") && allItem.GetValue("sucess").Value<Boolean>()) {
                        Log.Info("[RemoteVersion] Request success.");
                        try {
                            object obj = allItem["result"];
                            if (obj == null) {
                                Log.Info("[RemoteVersion] Request no data.");
                                return false;
                            }
                            // Each property of result gives one item whose key fills Version and
                            // RealVersion and whose string value is URL. For example {"2.1":"u"}
                            // gives one item, and an empty object still returns true. Items added
                            // before an exception stay in versions even though false is returned.
                            foreach (KeyValuePair<string, JToken> kv in JObject.FromObject(obj)) {
                                versions.Add(new VersionData() {
                                    Version = kv.Key, 
                                    RealVersion = kv.Key,
                                    URL = kv.Value.Value<string>()
                                });
                            }
                            return true;
                        } catch (Exception e) {
                            Log.Error("[RemoteVersion] Request data exception. " + e.ToString());
                        }
                    }
                } catch (Exception e) {
                    Log.Error("[RemoteVersion] Request exception. " + e.ToString());
                }
            }
            Log.Warning("[RemoteVersion] Request failed.");
            return false;
        }
    }
}
