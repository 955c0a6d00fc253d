using System;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  [Serializable]
  public class SecureBlackboxCertificatevalidatorException : SecureBlackboxException {
    public SecureBlackboxCertificatevalidatorException() {}
    public SecureBlackboxCertificatevalidatorException(string msg) : base(msg) {}
    public SecureBlackboxCertificatevalidatorException(string msg, Exception e) : base(msg, e) {}


#if !WIN32COM
    protected SecureBlackboxCertificatevalidatorException(
     System.Runtime.Serialization.SerializationInfo info,
     System.Runtime.Serialization.StreamingContext context
    ) : base(info, context) { }

    [System.Security.SecurityCritical]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData(info, context);
    }
#endif

    internal SecureBlackboxCertificatevalidatorException(zi e) : base(e) {}

  }
}
