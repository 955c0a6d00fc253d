using System;

namespace MibParsing
{
    /// <summary>
    /// Root of the engines the components create: settings (Config), charset and sync root, and
    /// the static switches. The FIPS/licence bypass U() stays false.
    /// </summary>
    internal class FipsSettings
    {
        internal static readonly byte[] N = new byte[0];
        internal static readonly string em = System.IO.Path.DirectorySeparatorChar.ToString();
        internal static bool g = false;

        internal static bool U() { return false; }
        internal static bool IsLicenseCheckSkipped() { return false; }

        internal object er;
        /// <summary>An exception an event handler left for the running operation.</summary>
        internal SnmpException H;
        internal string charset = "";

        internal FipsSettings(object owner) { er = owner ?? new object(); }

        internal object GetSyncObject() { return er; }
        internal void SetSyncObject(object value) { er = value; }
        internal string GetCharsetName() { return charset; }
        internal string GetCharset() { return charset; }
        internal object GetSyncRoot() { return GetSyncObject(); }
        internal void SetSyncRoot(object value) { SetSyncObject(value); }
        internal string Config(string setting) { return DoConfig(setting); }

        /// <summary>Config: "name=value" sets, "name" reads.</summary>
        internal string DoConfig(string setting)
        {
            return GetOption(new ISettings(setting));
        }

        protected internal virtual string GetOption(ISettings option)
        {
            if (option.E("Charset") || option.E("CodePage"))
            {
                if (option.g()) return charset;
                charset = option.c();
                return "";
            }
            return "";
        }
    }
}
