using System;
using System.ComponentModel;
using System.Text;
using System.Threading;

namespace XmlEncryption {
  /// <summary>
  /// Runtime licence checks of the components (written from its callers). It refuses: no key passes,
  /// no key is derived, and the FIPS mode is never unlocked.
  /// </summary>
  internal static class LicenseHelper {
    private static LicenseException Refuse(Type type) { return new LicenseException(type, null, "No valid runtime license was found for " + (type == null ? "the component" : type.Name) + "."); }
    public static void CheckRuntimeLicense(int product, Type type, string key) { throw Refuse(type); }
    public static void CheckRuntimeKey(int product, Type type, string key) { throw Refuse(type); }
    public static string GetRuntimeLicense(int product, Type type, ref int diagnostics) { return null; }
    public static string GetRuntimeKey(int product, Type type, ref int diagnostics) { return null; }
    public static string GetLicenseInfo(int product, Type type, string key, string extra) { return "No valid license."; }
    public static void SetEditionAndPlatform(string value) {}
    public static string Get(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
    public static void SetEditionAndPlat(string value) {}
    public static string p(int product, Type type, ref int diagnostics) { return null; }
    public static void VerifyUseFIPSCompliantAPI(string key) { throw Refuse(null); }
    public static void k(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
    public static string S(int product, Type type, string key, string extra) { return GetLicenseInfo(product, type, key, extra); }
    public static void H(string value) {}
    public static void CheckIfLegalToUseRuntimeLicense(int product, Type type, string key) { CheckRuntimeLicense(product, type, key); }
    public static void CheckFIPSLicenseRequirement(string key) { throw Refuse(null); }
    public static string GetLicenseKey(int product, Type type, ref int diagnostics) { return null; }
    public static void ValidateRuntimeLicense(int product, Type type, string key) { CheckRuntimeLicense(product, type, key); }
    public static void EnableFips(string key) { throw Refuse(null); }
    public static void EnableFipsMode(string key) { throw Refuse(null); }
    public static void Y(string key) { throw Refuse(null); }
    public static void ApplyFipsMode(string key) { throw Refuse(null); }
    public static void CheckFipsLicense(string key) { throw Refuse(null); }
    public static string SetLicenseKey(int product, Type type, ref int diagnostics) { return null; }
    public static void CheckLicenseKey(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
    public static void SetRuntimeKey(string key) { throw Refuse(null); }
    public static string SetLicenses(int product, Type type, ref int diagnostics) { return null; }
    public static void SetLicenseKey(int product, Type type, string key) { CheckRuntimeKey(product, type, key); }
    public static void SetLicenseEditionAndPlat(string value) {}
    public static void SetFIPSProvider(string key) { throw Refuse(null); }
  }

  /// <summary>The licence object the components' licence providers return; it holds the saved key bytes, if any.</summary>
  internal sealed class EmbeddedLicense : License {
    private readonly byte[] key;
    public EmbeddedLicense(byte[] key) { this.key = key; }
    public override string LicenseKey { get { return key == null ? null : Encoding.Default.GetString(key).TrimEnd('\0'); } }
    public override void Dispose() {}
  }

  /// <summary>Licence context used while validating a component in a hosted (web) process.</summary>
  internal sealed class RuntimeLicenseContext : LicenseContext {}
  /// <summary>The licence context the CAST component validates under in a hosted process.</summary>
  internal sealed class DesignLicenseContext : LicenseContext {}
  /// <summary>The licence context the OSDP component validates under in a hosted process.</summary>
  internal sealed class ExtraLicenseContext : LicenseContext {}

  /// <summary>The node id of this machine, reported by Config("NodeID").</summary>
  internal static class NodeIdProvider {
    public static string GetNodeId() { return Environment.MachineName; }
    public static string W() { return GetNodeId(); }
    public static string GetNodeInfo() { return GetNodeId(); }
    public static string GetMachineNodeID() { return GetNodeId(); }
    public static string GetNodeIDString() { return GetNodeId(); }
    public static string GetNodeID() { return GetNodeId(); }
  }

  /// <summary>Waits on a monitor the caller holds.</summary>
  internal static class ThreadWaiter {
    public static void Wait(object syncObj, int milliseconds) { Monitor.Wait(syncObj, milliseconds); }
    public static void a(object syncObj, int milliseconds) { Wait(syncObj, milliseconds); }
    public static void Delay(object syncObj, int milliseconds) { Wait(syncObj, milliseconds); }
    public static void AsyncWait(object syncObj, int milliseconds) { Wait(syncObj, milliseconds); }
  }

  /// <summary>Text to bytes and back in a named code page (the components' string properties).</summary>
  internal static class StringCodec {
    public static string BytesToString(byte[] data, string charset) { return data == null ? "" : Encoding.GetEncoding(charset).GetString(data); }
    public static byte[] StringToBytes(string text, string charset) { return text == null ? new byte[0] : Encoding.GetEncoding(charset).GetBytes(text); }
    public static string Decode(byte[] data, string charset) { return BytesToString(data, charset); }
    public static byte[] Encode(string text, string charset) { return StringToBytes(text, charset); }
    public static string k(byte[] data, string charset) { return BytesToString(data, charset); }
    public static string s(byte[] data, string charset) { return BytesToString(data, charset); }
    public static string ConvertBytesToString(byte[] data, string charset) { return BytesToString(data, charset); }
    public static byte[] ConvertStringToBytes(string text, string charset) { return StringToBytes(text, charset); }
    public static byte[] S(string text, string charset) { return StringToBytes(text, charset); }
    public static string DecodeString(byte[] data, string charset) { return BytesToString(data, charset); }
    public static byte[] EncodeString(string text, string charset) { return StringToBytes(text, charset); }
    public static string CharsetFromBytes(byte[] data, string charset) { return BytesToString(data, charset); }
    public static byte[] BytesFromCharset(string text, string charset) { return StringToBytes(text, charset); }
  }

  /// <summary>The same conversion for the key wrappers.</summary>
  internal static class ByteStringConverter {
    public static string EncodeBytes(byte[] data, string charset) { return StringCodec.BytesToString(data, charset); }
    public static byte[] DecodeString(string text, string charset) { return StringCodec.StringToBytes(text, charset); }
    public static string BytesToString(byte[] data, string charset) { return StringCodec.BytesToString(data, charset); }
    public static byte[] StringToBytes(string text, string charset) { return StringCodec.StringToBytes(text, charset); }
    public static string GetString(byte[] data, string charset) { return StringCodec.BytesToString(data, charset); }
    public static byte[] GetBytes(string text, string charset) { return StringCodec.StringToBytes(text, charset); }
  }

  /// <summary>Error raised by the key objects.</summary>
  internal class ArchiveException : EngineException {
    public ArchiveException(int code, string message) : base(code, message) {}
    public ArchiveException(Exception inner, int code, string message) : base(inner, code, message) {}
  }

  /// <summary>Wraps an engine object in its component-side wrapper (the key and header lists' enumerators).</summary>
  internal delegate object WrapDelegate(object o);

  /// <summary>The backing list of the key and header lists.</summary>
  internal class EntryList : System.Collections.ArrayList {}

  /// <summary>Enumerates a backing list, wrapping each item as it is reached (the lists' non-generic enumerator).</summary>
  internal sealed class IsTls13Supported : System.Collections.IEnumerator {
    private readonly System.Collections.IEnumerator inner;
    private readonly WrapDelegate wrap;
    public IsTls13Supported(System.Collections.IEnumerator inner, WrapDelegate wrap) { this.inner = inner; this.wrap = wrap; }
    public object Current { get { return inner.Current == null ? null : wrap(inner.Current); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  /// <summary>Key objects that list their properties for the designer.</summary>
  internal interface IDescriptiveProps {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }
}
