using System;
using System.IO;
using SelveLix.Common;

namespace SelveLix.Sensors.Tests
{
    /// <summary>One settings file and device list for the process (SettingsWrapper reads its file once).</summary>
    internal static class Env
    {
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "slx26-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        static Env()
        {
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Dir + "devices.txt", "TA1234 1A2B COM3 21.5,35\nTB5678 00FF COM4 21.5");
            File.WriteAllText(Dir + "settings.xml",
                "<Settings><Monitor><Serial>TA1234</Serial><Units>F</Units><Offset>0.5</Offset><HighAlarm>90</HighAlarm></Monitor></Settings>");
            Environment.SetEnvironmentVariable("FTDI_DEVICES", Dir + "devices.txt");
            Environment.SetEnvironmentVariable("SELVELIX_SETTINGS", Dir + "settings.xml");
            ExceptionHandler.LogDirectory = Dir;
        }

        public static void Init() { }
    }
}
