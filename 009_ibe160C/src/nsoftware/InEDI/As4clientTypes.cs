using System;
using System.ComponentModel;

namespace nsoftware.InEDI {
  /// <summary>Error raised by As4client; carries the engine error's code and text.</summary>
  public class InEDIAs4clientException : InEDIException {
    internal InEDIAs4clientException(ibe160C.EdiEngineException e) : base(e) {
    }
  }

  /// <summary>Compression of the payloads (the engine's compression mode: 1 gzips them).</summary>
  public enum As4clientCompressionFormats {
    ebcfNone = 0,
    ebcfGZIP = 1
  }

  /// <summary>AS4 profile: 1 compresses and detects duplicates; 2 also requires signed and encrypted messages with binary security tokens.</summary>
  public enum As4clientProfiles {
    ebpfStandard = 0,
    ebpfENTSOG = 1,
    ebpfEDelivery = 2
  }

  /// <summary>How the receipt is expected: in the reply (0), sent later (1), or not at all (2).</summary>
  public enum As4clientReceiptReplyModes {
    rrmSync = 0,
    rrmAsync = 1,
    rrmNone = 2
  }

  /// <summary>UsernameToken password form: digest (0) or plain text (1).</summary>
  public enum As4clientTokenPasswordTypes {
    tptDigest = 0,
    tptText = 1
  }

  /// <summary>Severity of an ebMS error (the engine's 0 warning, 1 failure).</summary>
  public enum EBSeverityTypes {
    ebstWarning = 0,
    ebstFailure = 1
  }

  /// <summary>One payload of an AS4 message (a view over the engine's part).</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class EBData {
    private ibe160C.IvE obj;

    public EBData() { obj = new ibe160C.IvE(); }
    public EBData(byte[] data, string ediType) { obj = new ibe160C.IvE(data, ediType); }
    public EBData(string inputFile, string ediType) { obj = new ibe160C.IvE(inputFile, ediType); }
    internal EBData(ibe160C.IvE obj) { this.obj = obj; }
    internal ibe160C.IvE Unwrap() { return obj; }

    /// <summary>The payload.</summary>
    public byte[] Data { get { return obj.K(); } set { obj.e(value); } }
    /// <summary>The payload's content type.</summary>
    public string EDIType { get { return obj.T(); } set { obj.r(value); } }
    /// <summary>The file the payload is read from (sets FileName too).</summary>
    public string InputFile { get { return obj.S(); } set { obj.x(value); } }
    /// <summary>The payload's file name.</summary>
    public string FileName { get { return obj.i(); } set { obj.QQ(value); } }
    /// <summary>The payload's Content-ID.</summary>
    public string ContentId { get { return obj.m(); } set { obj.Qg(value); } }
  }

  /// <summary>The payloads of a message (a view over the engine's list).</summary>
  public sealed class EBDataList : System.Collections.ObjectModel.Collection<EBData> {
    internal EBDataList(ibe160C.EngineArrayList list, bool readOnly)
      : base(new EngineList<EBData>(list, readOnly, item => new EBData((ibe160C.IvE)item), data => data.Unwrap())) {
    }
  }

  /// <summary>An ebMS party: its id, id type and role (a view over the engine's party).</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class EBPartyInfo {
    private ibe160C.IvJ obj;

    public EBPartyInfo() { obj = new ibe160C.IvJ(); }
    public EBPartyInfo(string id, string role) { obj = new ibe160C.IvJ(id, role); }
    internal EBPartyInfo(ibe160C.IvJ obj) { this.obj = obj; }
    internal ibe160C.IvJ Unwrap() { return obj; }

    /// <summary>The party's (first) id.</summary>
    public string Id { get { return obj.e(); } set { obj.r(value); } }
    /// <summary>The type of the party's (first) id.</summary>
    public string IdType { get { return obj.r(); } set { obj.P(value); } }
    /// <summary>The party's role.</summary>
    public string Role { get { return obj.C(); } set { obj.x(value); } }
  }
}

namespace nsoftware.InEDI.EdiCore {
  /// <summary>The engine's error as the item wrappers of InEDI.cs catch it.</summary>
  internal class CoreException : ibe160C.EdiEngineException {
    public CoreException(int code, string message) : base(code, message) {
    }
  }

  /// <summary>An item that names the properties a designer shows.</summary>
  public interface IDescriptive {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }

  /// <summary>Wraps an engine item in its public class.</summary>
  internal delegate object WrapFunc(object item);

  /// <summary>Enumerates an engine list, wrapping each item.</summary>
  internal sealed class WrappingEnumerator : System.Collections.IEnumerator {
    private System.Collections.IEnumerator inner;
    private WrapFunc wrap;

    public WrappingEnumerator(System.Collections.IEnumerator inner, WrapFunc wrap) {
      this.inner = inner;
      this.wrap = wrap;
    }

    public object Current { get { return inner.Current == null ? null : wrap(inner.Current); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }

  /// <summary>An engine list (the engines' EngineArrayList).</summary>
  internal sealed class ObjectList : ibe160C.EngineArrayList {
  }
}

namespace ibe160C {
  // Events an AS4 client engine (As4ClientEngine) raises on the component that owns it.
  internal interface Iux : JS {
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireEndTransfer(int direction);
    void FireError(int errorCode, string description);
    void FireHeader(string field, string value);
    void FireLog(string logType, string logMessage);
    void FireRecipientInfo(string issuer, string serialNumber, string encryptionAlgorithm, string subjectKeyIdentifier);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }
}
