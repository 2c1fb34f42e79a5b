/*
 * Builds TSettings from the stored server URL, ID and password plus the saved tasks.
 */
using TClient.TServiceDB;
using LanteLix.TServiceDB;
using Jp.Zendebex.Client.Core.Proxy;

namespace LanteLix.TServiceBL {
	public class SettingManager {
        public static TSettings Load() {
            TSettings settings = new TSettings();
            settings.サーバのURL = TServiceCommon.CoreProxyWrapper.サーバのURL;
            settings.サーバID = TServiceCommon.CoreProxyWrapper.サーバID;
            settings.サーバPASS = TServiceCommon.CoreProxyWrapper.サーバPASS;
            // If any of the three credentials is missing, the result is null and no tasks are
            // loaded.
            if (settings.サーバのURL == null || settings.サーバID == null || settings.サーバPASS == null)
                return null;
            settings.Tasks.AddRange(TTask.Load().ToArray());
            return settings;
        }
    }
}
