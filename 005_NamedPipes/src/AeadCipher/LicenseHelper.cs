using System;

namespace AeadCipher {
  // Runtime licence checks of the components. No key is held here, so every check refuses.
  internal class LicenseHelper {
    public static string GetRuntimeKey(int product, Type type, ref int error) {
      error = -1;
      return null;
    }
    public static void CheckRuntimeKey(int product, Type type, string rtk) {
      throw new ServiceException(ServiceException.GeneralError, "No valid runtime license for " + type.Name + ".");
    }
    public static string GetLicenseInfo(int product, Type type, string rtk, string extra) {
      return "No valid license.";
    }
    public static void SetEditionAndPlatform(string value) {
      CheckRuntimeKey(0, typeof(LicenseHelper), null);
    }
    public static void ApplyFipsSetting(string rtk) {
      CheckRuntimeKey(0, typeof(LicenseHelper), rtk);
    }
    public static void EnableFips(string rtk) {
      CheckRuntimeKey(0, typeof(LicenseHelper), rtk);
    }
  }

  // License object returned by the providers; a null key means no licence.
  internal class ValidatedLicense : System.ComponentModel.License {
    private byte[] key;
    public ValidatedLicense(byte[] key) { this.key = key; }
    public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key); } }
    public override void Dispose() { }
  }

  internal class RuntimeLicenseContext : System.ComponentModel.LicenseContext {
    public override System.ComponentModel.LicenseUsageMode UsageMode { get { return System.ComponentModel.LicenseUsageMode.Runtime; } }
  }

  internal class MachineIdentity {
    public static string GetNodeId() { return Environment.MachineName; }
  }
}
