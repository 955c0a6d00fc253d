/*
 * Defines the exception type for the Wsclient component. It has standard constructors, a
 * serialization constructor and a GetObjectData override that defer to IPWorksException, and an
 * internal constructor that wraps a VOw.
 */
using System;
using System.Runtime.Serialization;
using norviNor;

namespace nsoftware.IPWorks {
  [Serializable()]
  public class IPWorksWsclientException: IPWorksException {
    public IPWorksWsclientException() : base() {}
    public IPWorksWsclientException(string msg) : base(msg) {}
    public IPWorksWsclientException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksWsclientException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [System.Security.SecurityCritical]
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }
    /// <summary>
    /// Converts a caught VOw into this public type, in the same way as the matching Whois exception
    /// constructor.
    /// </summary>
    internal IPWorksWsclientException(VOw e) : base(e) {}
  }
}
