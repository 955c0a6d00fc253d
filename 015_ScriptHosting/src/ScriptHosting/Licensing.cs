namespace ScriptHosting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The runtime licence check. No key passes it here, and no key is handed out.
    /// </summary>
    internal static class LicenseHelper
    {
        public static void M(int product, Type type, string key)
        {
            throw new LicenseException(type, null, "No valid runtime license key for " + type.FullName + ".");
        }

        public static string K(int product, Type type, ref int status)
        {
            return null;
        }
    }

    internal sealed class RuntimeLicense : License
    {
        private readonly byte[] key;

        public RuntimeLicense(byte[] key)
        {
            this.key = key;
        }

        public override string LicenseKey
        {
            get { return this.key == null ? null : System.Text.Encoding.Default.GetString(this.key).TrimEnd('\0'); }
        }

        public override void Dispose()
        {
        }
    }

    /// <summary>A plain runtime context, swapped in while a web application validates.</summary>
    internal sealed class LicenseContextStub : LicenseContext
    {
    }
}
