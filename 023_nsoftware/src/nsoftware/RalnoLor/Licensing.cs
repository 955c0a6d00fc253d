using System;
using System.ComponentModel;

namespace nsoftware.RalnoLor {
  /// <summary>
  /// Runtime-licence lookups of the components. No licence store exists here: no key is found and
  /// no key passes, so a component fails the way it does on a bad key.
  /// </summary>
  internal static class LicenseKeyLookup {
    private static string editionAndPlat = "";

    public static string GetLicenseKey(int product, Type type, ref int result) {
      result = -1;
      return null;
    }

    public static void CheckLicense(int product, Type type, string key) {
      throw new LicenseException(type, null, "No valid runtime license for " + type.Name + " (product " + product + ").");
    }

    public static string GetLicenseInfo(int product, Type type, string key, string extra) {
      return "No valid license found.";
    }

    public static void SetEditionAndPlat(string value) { editionAndPlat = value ?? ""; }

    public static void CheckFipsLicense(string key) {
      throw new LicenseException(typeof(LicenseKeyLookup), null, "No valid FIPS license.");
    }

    public static string s(int product, Type type, ref int result) { return GetLicenseKey(product, type, ref result); }
    public static void c(int product, Type type, string key) { CheckLicense(product, type, key); }
    public static string q(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
    public static void d(string value) { SetEditionAndPlat(value); }
    public static void v(string key) { CheckFipsLicense(key); }
  }

  /// <summary>The licence a provider hands back; it carries the saved key bytes (or none).</summary>
  internal sealed class LicenseKeyLicense : License {
    private readonly byte[] key;
    public LicenseKeyLicense(byte[] key) { this.key = key; }
    public override string LicenseKey { get { return key == null ? "" : System.Text.Encoding.Default.GetString(key).TrimEnd('\0'); } }
    public override void Dispose() {}
  }

  /// <summary>Local runtime licence context swapped in while validating under ASP.NET.</summary>
  internal class RalnoLorLicenseContext : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
  }

  internal class KT : RalnoLorLicenseContext {}

  internal static class MVK {
    public static bool d(object syncObj, int milliseconds) { return Archiving.MonitorHelper.Wait(syncObj, milliseconds); }
  }

  internal static class MVc {
    public static string y() { return Archiving.NodeInfo.GetNodeId(); }
  }

  /// <summary>Exception the RalnoLor components throw; carries the engine's error code.</summary>
  public class RalnoLorException : Exception {
    private readonly int code;

    public RalnoLorException() : base() {}
    public RalnoLorException(string msg) : base(msg) {}
    public RalnoLorException(string msg, Exception e) : base(msg, e) {}

    internal RalnoLorException(Archiving.ArchiveException2 e) : base(e.GetDescription(), e) {
      code = e.GetCode();
    }

    internal RalnoLorException(Archiving.ArchiveException e) : base(e.Message, e) {
      code = e.mD();
    }

    internal RalnoLorException(nsoftware.core.CoreException e) : base(e.Message, e) {
      code = e.Code;
    }

    internal RalnoLorException(Archiving.ArchiveException2 e, string component) : base(component + ": " + e.GetDescription(), e) {
      code = e.GetCode();
    }

    public int Code { get { return code; } }
  }

  public class AboutZipStreamTypeEditor : System.Drawing.Design.UITypeEditor {}

  public class ZipStreamCompressedDataEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _DataB = null;
    public byte[] DataB { get { return _DataB; } }
    public string Data { get { return Archiving.TextCodec2.Decode(DataB, Charset); } }
  }

  public class ZipStreamDecompressedDataEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _DataB = null;
    public byte[] DataB { get { return _DataB; } }
    public string Data { get { return Archiving.TextCodec2.Decode(DataB, Charset); } }
  }

  public class ZipStreamErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode = 0;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description = null;
    public string Description { get { return _Description; } }
  }
}

namespace nsoftware.RalnoLor {
  public class AboutOfficeDocTypeEditor : System.Drawing.Design.UITypeEditor {}

  /// <summary>Licence provider of OfficeDoc, the same way ZipStreamExtraValues provides for ZipStream.</summary>
  internal sealed class OfficeDocExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try { key = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
        if (key != null) {
          ((OfficeDoc)instance).RuntimeLicense = key;
          return new LicenseKeyLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        }
      }
      string found = null; int ret = 0;
      try { found = LicenseKeyLookup.s(41, type, ref ret); } catch (Exception) {}
      if (found != null) context.SetSavedLicenseKey(type, found);
      return new LicenseKeyLicense(null);
    }
  }
}
