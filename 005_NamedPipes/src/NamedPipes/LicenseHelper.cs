using System;
using System.ComponentModel;

namespace NamedPipes {
  // Runtime licence checks of the async components. No key is held here, so every check refuses.
  internal class LicenseHelper {
    public static string GetRuntimeKey(int product, Type type, ref int error) {
      error = -1;
      return null;
    }
    public static string GetRuntimeLicense(int product, Type type, ref int error) { return GetRuntimeKey(product, type, ref error); }
    public static string GetLicenseKey(int product, Type type, ref int error) { return GetRuntimeKey(product, type, ref error); }
    public static void ValidateRuntimeKey(int product, Type type, string rtk) {
      throw new MailException(MailException.GeneralError, "No valid runtime license for " + type.Name + ".");
    }
    public static void CheckRuntimeKey(int product, Type type, string rtk) { ValidateRuntimeKey(product, type, rtk); }
    public static void CheckRuntimeLicense(int product, Type type, string rtk) { ValidateRuntimeKey(product, type, rtk); }
    public static string GetLicenseInfo(int product, Type type, string rtk, string extra) { return "No valid license."; }
    public static void CheckFipsLicense(string rtk) { ValidateRuntimeKey(0, typeof(LicenseHelper), rtk); }
    public static void EnableFips(string rtk) { ValidateRuntimeKey(0, typeof(LicenseHelper), rtk); }
  }

  // License object returned by the providers; a null key means no licence.
  internal class LicenseBlob : License {
    private byte[] key;
    public LicenseBlob(byte[] key) { this.key = key; }
    public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key); } }
    public override void Dispose() { }
  }

  internal class RuntimeLicenseContext : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
  }

  internal class NodeIdentity {
    public static string GetNodeId() { return Environment.MachineName; }
  }

  // Platform and FIPS switches. The FIPS bypass stays off.
  internal class FipsState {
    // Named pipes are reached through the kernel32 calls of NamedPipeChannel.
    public static bool _KEb() { return true; }
    public static bool IsActive() { return false; }
    public static bool IsEnabled() { return false; }
    public static bool UseNativeErrorCodes() { return Type.GetType("Mono.Runtime") != null; }
  }
}
