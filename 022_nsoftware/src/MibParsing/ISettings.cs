using System;

namespace MibParsing
{
    /// <summary>One Config setting: a name, and a value when it is an assignment.</summary>
    internal sealed class ISettings
    {
        private readonly string name;
        private readonly string value;

        internal ISettings(string setting)
        {
            int eq = setting.IndexOf('=');
            name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
            value = eq < 0 ? null : setting.Substring(eq + 1);
        }

        internal bool E(string option) { return string.Equals(name, option, StringComparison.OrdinalIgnoreCase); }
        internal bool g() { return value == null; }
        internal string c() { return value; }
        internal string Q() { return value; }
        internal int I() { return int.Parse(value.Trim()); }
        internal bool T()
        {
            string v = value.Trim();
            return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
