using System;

namespace MibParsing
{
    /// <summary>
    /// Licence check of the components. No key passes here: every check refuses and no key is
    /// produced, so a component fails as its own code does on a bad key.
    /// </summary>
    internal static class LicenseHelper
    {
        internal static void j(int product, Type type, string key)
        {
            throw new SnmpException(9999, "No valid runtime license key was found for " + type.Name + ".");
        }
        internal static void CheckLicense(int product, Type type, string key) { j(product, type, key); }
        internal static string L(int product, Type type, ref int error) { error = -1; return null; }
        internal static string GetLicenseKey(int product, Type type, ref int error) { return L(product, type, ref error); }
        internal static string GetDesignTimeKey(int product, Type type, ref int error) { return L(product, type, ref error); }
        internal static string GetRuntimeKey(int product, Type type, ref int error) { return L(product, type, ref error); }
    }

    /// <summary>Licence object the providers hand back (the key bytes, or null without one).</summary>
    internal sealed class ByteLicense : System.ComponentModel.License
    {
        private readonly byte[] key;
        internal ByteLicense(byte[] key) { this.key = key; }
        public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key); } }
        public override void Dispose() { }
    }

    /// <summary>Runtime licence context the components switch to for a validation.</summary>
    internal sealed class RuntimeLicenseContext : System.ComponentModel.LicenseContext
    {
        public override System.ComponentModel.LicenseUsageMode UsageMode { get { return System.ComponentModel.LicenseUsageMode.Runtime; } }
    }
}
