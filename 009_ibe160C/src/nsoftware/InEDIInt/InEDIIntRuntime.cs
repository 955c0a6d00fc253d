// The small runtime Oftpclient is written against (namespace nsoftware.InEDIInt), joined to this
// part's runtime: errors are ibe160C.EdiEngineException, licences go through ibe160C.n (which refuses every key),
// certificates and firewall settings are the engine objects behind the public wrappers.
namespace nsoftware.InEDIInt {
  internal class InEDIException : ibe160C.EdiEngineException {
    public InEDIException(int code, string message) : base(code, message) { }
    public InEDIException(System.Exception cause, int code, string message) : base(cause, code, message) { }
    public int get_ErrorCode() { return U(); }
    public string get_Message() { return w(); }
  }

  internal static class AddonManager {
    /// <summary>Whether a licence key is built in: none is.</summary>
    public static bool get_LicenseKeyExists() { return false; }
    public static void LoadLicense(int product, System.Type type, string key) { ibe160C.n.s(product, type, key); }
    public static string get_RuntimeLicense(int product, System.Type type, ref int error) { return ibe160C.n.E(product, type, ref error); }
    public static string get_MachineID() { return ibe160C.J.m(); }
  }

  internal sealed class RuntimeLicenseContext : System.ComponentModel.LicenseContext {
    public override System.ComponentModel.LicenseUsageMode UsageMode { get { return System.ComponentModel.LicenseUsageMode.Runtime; } }
  }

  internal static class Waiter {
    public static void Wait(object locked, int ms) { ibe160C.wx.J(locked, ms); }
  }

  /// <summary>A certificate handed out by the engine; keeps the engine object it came from.</summary>
  internal sealed class Certificate : ibe160C.CertificateObject {
    internal readonly ibe160C.CertificateObject Source;
    public Certificate(ibe160C.CertificateObject source) : base(source.pm()) { Source = source; }
    internal static ibe160C.CertificateObject Of(ibe160C.CertificateObject value) { return value is Certificate ? ((Certificate)value).Source : value; }
    internal static Certificate To(ibe160C.CertificateObject value) { return value == null ? null : value as Certificate ?? new Certificate(value); }
  }

  internal sealed class Firewall : ibe160C.FirewallSettings {
  }

  namespace Constants {
    internal interface IOftpclient { }
  }

  // Events the OFTP client engine raises on its component.
  internal interface IEventSink {
    void FireAcceptFile(string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription);
    void FireCertificateReceived(string certificateFileName, int certificateExchangeType);
    void FireEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction);
    void FireEndTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse);
    void FireError(int errorCode, string description);
    void FirePITrail(int direction, byte[] data, int commandId, string commandDescription);
    void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string message);
    void FireStartTransfer(int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator);
    void FireTransfer(int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text);
  }
}
