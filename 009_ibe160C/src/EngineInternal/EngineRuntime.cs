// The engine-side types Mllpserver is written against (namespace EngineInternal), joined to this
// part's runtime: errors, the licence check (refusing, through ibe160C.n), waits and certificates.
namespace EngineInternal {
    /// <summary>An engine error: a code and a message.</summary>
    internal class EngineException : System.Exception {
        private readonly int code;

        public EngineException(int code, string message) : base(message) { this.code = code; }
        public EngineException(System.Exception inner, int code, string message) : base(message, inner) { this.code = code; }

        public int GetCode() { return code; }
        public string GetMessage() { return Message; }
    }

    /// <summary>The licence check: every key is refused (ibe160C.n), no development licence is found.</summary>
    internal static class Licensing {
        public static void ValidateComponent(int product, System.Type type, string key) { ibe160C.n.s(product, type, key); }
        public static string GetRTKey(int product, System.Type type, ref int status) { return ibe160C.n.E(product, type, ref status); }
    }

    internal static class LicenseChecker {
        public static string GetNodeID() { return ibe160C.J.m(); }
    }

    internal static class EngineMain {
        public static void WaitOne(object locked, int ms) { ibe160C.wx.J(locked, ms); }
    }

    /// <summary>The licence context used while a web request is served.</summary>
    internal sealed class HttpAwareLicenseContext : System.ComponentModel.LicenseContext {
    }

    /// <summary>A certificate handed between a component and its engine.</summary>
    internal sealed class EngineCertificate {
        private readonly ibe160C.CertificateObject cert;
        public EngineCertificate(ibe160C.CertificateObject cert) { this.cert = cert; }
        public static implicit operator ibe160C.CertificateObject(EngineCertificate value) { return value == null ? null : value.cert; }
    }

    /// <summary>The settings every engine shares: the sync object and the text charset; licensing is never skipped.</summary>
    internal abstract class UnmanagedData {
        public object SyncRoot { get; protected set; }
        public string Charset { get { return "utf-8"; } }
        public static bool IsLicenseCheckSkipped() { return false; }
    }

    /// <summary>Marks a component whose messages come from resource strings; nothing is read through it.</summary>
    internal interface IUseResourceStrings {
    }

    /// <summary>Events the MLLP server engine raises on its component.</summary>
    internal interface IComponentEvents {
        void FireAckIn(string connectionId, bool accepted);
        void FireAckOut(string connectionId, bool[] accept);
        void FireConnected(string connectionId, int statusCode, string description);
        void FireConnectionRequest(string address, int port, bool[] accept);
        void FireDisconnected(string connectionId, int statusCode, string description);
        void FireEndTransfer(string connectionId);
        void FireError(string connectionId, int errorCode, string description);
        void FireStartTransfer(string connectionId);
        void FireTransfer(string connectionId, long bytesTransferred, byte[] data);
    }
}
