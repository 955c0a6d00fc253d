using System;
using System.ComponentModel;

namespace PaymentGateway {
  /// <summary>Licence helper written to refuse: no development key is found and no runtime key passes.</summary>
  internal static class LicenseHelper {
    public static string K(int product, Type type, ref int result) { result = 0; return null; }
    public static string GetDevelopmentLicenseKey(int product, Type type, ref int result) { return K(product, type, ref result); }
    public static string GetRuntimeKey(int product, Type type, ref int result) { return K(product, type, ref result); }
    public static string GetRuntimeLicense(int product, Type type, ref int result) { return K(product, type, ref result); }
    public static void Y(int product, Type type, string runtimeKey) {
      throw new GatewayException(-1, "No valid runtime license for " + type.Name + ".");
    }
    public static void ValidateRuntimeLicense(int product, Type type, string runtimeKey) { Y(product, type, runtimeKey); }
    public static void ValidateRuntimeKey(int product, Type type, string runtimeKey) { Y(product, type, runtimeKey); }
    public static void CheckRuntimeKey(int product, Type type, string runtimeKey) { Y(product, type, runtimeKey); }
    public static string w(int product, Type type, string runtimeKey, string extra) { return "Not licensed."; }
    public static string GetLicenseInfo(int product, Type type, string runtimeKey, string extra) { return w(product, type, runtimeKey, extra); }
  }

  /// <summary>The licence object the providers return; it carries the key bytes only.</summary>
  internal sealed class ByteLicense : License {
    private readonly byte[] key;
    public ByteLicense(byte[] key) { this.key = key; }
    public override string LicenseKey { get { return key == null ? "" : System.Text.Encoding.Default.GetString(key).TrimEnd('\0'); } }
    public override void Dispose() {}
  }

  /// <summary>Runtime licence context used for web-hosted validation; it holds no saved keys.</summary>
  internal sealed class RuntimeLicenseContext : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
  }

  internal static class BuildInfo {
    public static string Y() { return Environment.MachineName; }
    public static string GetNodeId() { return Y(); }
  }

  internal static class ThreadWaiter {
    public static void L(object sync, int milliseconds) { System.Threading.Monitor.Wait(sync, milliseconds); }
    public static void Wait(object sync, int milliseconds) { L(sync, milliseconds); }
  }

  /// <summary>About box editor of the components' About property.</summary>
  public class TypeEditorBase : System.Drawing.Design.UITypeEditor {
    protected object h(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return value; }
    protected object EditAboutValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return h(product, context, provider, value); }
  }
}
