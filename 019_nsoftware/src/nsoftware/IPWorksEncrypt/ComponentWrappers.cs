using System;
using System.ComponentModel;
using System.Drawing.Design;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {
  /// <summary>Error raised by the components: the engine's code and message (written from its callers).</summary>
  public class IPWorksEncryptException : Exception {
    private readonly int code;
    internal IPWorksEncryptException(EngineException ex, string component) : base(ex.Message, ex) { code = ex.Code; }
    internal IPWorksEncryptException(EngineException ex) : this(ex, null) {}
    public int Code { get { return code; } }
  }

  /// <summary>A certificate as the components show it; wraps the engine's certificate reference.</summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Certificate {
    private readonly CertificateHandle handle;
    internal Certificate(CertificateHandle handle) { this.handle = handle; }
    internal CertificateHandle Unwrap() { return handle; }
  }

  /// <summary>Designer editor of the certificate properties.</summary>
  public class CertificateUITypeEditor : UITypeEditor {}

  /// <summary>The components' view of an engine certificate list (the list itself, not a copy).</summary>
  public class CertificateList {
    private readonly System.Collections.IList list;
    internal CertificateList(System.Collections.IList list, bool readOnly) { this.list = list; }
    public int Count { get { return list.Count; } }
    public Certificate this[int index] { get { return new Certificate((CertificateHandle)list[index]); } }
  }
}
