// Stand-in for the cloud service of SelveLix's online mode: the program a person starts to host CloudService on the
// addresses of 027's SelveLix.exe.config.
//     mono SelveLixCloud.exe [-low:CELSIUS] [-high:CELSIUS] EMAIL:PASSWORD [EMAIL:PASSWORD ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace SelveLixCloud
{
    public static class Program
    {
        public const string BaseAddress = "http://127.0.0.1:18734/";

        public static int Main(string[] args)
        {
            // The monitor's default limits (SelveLix.Common's MonitorConfiguration), 50 F and 90 F.
            double lowAlarm = (50 - 32) / 1.8, highAlarm = (90 - 32) / 1.8;
            Dictionary<string, string> accounts = new Dictionary<string, string>();
            foreach (string arg in args)
            {
                if (arg.StartsWith("-low:")) lowAlarm = double.Parse(arg.Substring(5), CultureInfo.InvariantCulture);
                else if (arg.StartsWith("-high:")) highAlarm = double.Parse(arg.Substring(6), CultureInfo.InvariantCulture);
                else if (arg.IndexOf(':') > 0) accounts[arg.Substring(0, arg.IndexOf(':'))] = arg.Substring(arg.IndexOf(':') + 1);
            }
            if (accounts.Count == 0)
            {
                Console.Error.WriteLine("usage: mono SelveLixCloud.exe [-low:CELSIUS] [-high:CELSIUS] EMAIL:PASSWORD [EMAIL:PASSWORD ...]");
                return 1;
            }

            new CloudService(accounts, lowAlarm, highAlarm).Open(BaseAddress);
            Console.WriteLine("cloud stand-in on {0} (query, report, admin); alarms below {1:0.##} C and above {2:0.##} C; accounts: {3}",
                BaseAddress, lowAlarm, highAlarm, string.Join(", ", accounts.Keys));
            // Runs until it is stopped (Ctrl-C or kill); nothing is kept on disk.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
