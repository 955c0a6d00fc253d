/*
 * Lists the local IIS application pool names by querying the root\MicrosoftIISv2 WMI namespace and
 * keeping the last slash-separated segment of each pool's Name. Any exception is swallowed, so
 * callers get an empty or partial list instead of an error.
 */
using System.Collections.Generic;
using System.IO;
using System.Management;

namespace Lordenia.Layer1
{

    public static class SM6
    {
    public static List<string> GetApplicationPools()
        {
            List<string> lApplicationPoolNameList = new List<string>();
            try
        {
            // WMI is queried only when w3wp.exe exists under the Windows directory; otherwise the
            // list stays empty.
            if (File.Exists(System.Environment.GetEnvironmentVariable("windir") + "\\system32\\inetsrv\\w3wp.exe"))
                {
                    var scope = new ManagementScope("\\\\.\\root\\MicrosoftIISv2");
                    scope.Connect();

                    var query = new ObjectQuery("Select * from IIsApplicationPoolSetting");
                    var searcher = new ManagementObjectSearcher(scope, query);

                    foreach (ManagementObject obj in searcher.Get())
                    {

                        string lResult = obj["Name"].ToString();
                        string[] lNames = lResult.Split('/');
                        // A Name such as "A/B/Pool" yields "Pool"; a Name without slashes is kept
                        // whole.
                        string lFinalName = lNames.GetValue(lNames.Length - 1).ToString();
                        lApplicationPoolNameList.Add(lFinalName);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // Because failures are caught silently, pools read before an exception are still
            // returned.
            return lApplicationPoolNameList;
        }
    }
}
