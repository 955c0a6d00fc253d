using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.SecureBlackbox {
  [Serializable]
  public class SecureBlackboxXadesverifierException : SecureBlackboxException {
    public SecureBlackboxXadesverifierException() : base() { }
    public SecureBlackboxXadesverifierException(string msg) : base(msg) { }
    public SecureBlackboxXadesverifierException(string msg, Exception e) : base(msg, e) { }

#if !DOTNETCORE
    protected SecureBlackboxXadesverifierException(SerializationInfo info, StreamingContext context) : base(info, context) { }
#endif

#if !DOTNETCORE
    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }
#endif
        
    internal SecureBlackboxXadesverifierException(sbx220w.zi e) : base(e) {}
  }
}
