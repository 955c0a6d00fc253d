/*
 * Exception type for the netcode component's errors. Every constructor, including the internal one
 * that wraps a VOw, forwards to IPWorksException, and GetObjectData adds nothing beyond the base
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using norviNor;

namespace nsoftware.IPWorks {
[Serializable]
public class IPWorksNetcodeException : IPWorksException {
  public IPWorksNetcodeException() : base() { }

  public IPWorksNetcodeException(string msg) : base(msg) { }

  public IPWorksNetcodeException(string msg, Exception e) : base(msg, e) { }

  protected IPWorksNetcodeException(SerializationInfo info, StreamingContext context) : base(info, context) { }

  [System.Security.SecurityCritical]
  public override void GetObjectData(SerializationInfo info, StreamingContext context)
  {
    base.GetObjectData(info, context);
  }

  internal IPWorksNetcodeException(norviNor.VOw e) : base(e) { }

}
}
