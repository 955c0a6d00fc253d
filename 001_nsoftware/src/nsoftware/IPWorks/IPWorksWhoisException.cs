/*
 * Defines the exception type that the Whois component throws. It has the standard constructors, a
 * serialization constructor and a GetObjectData override that defer to the base, and an internal
 * constructor that wraps a caught VOw.
 */
using System;
using System.Runtime.Serialization;
using norviNor;

namespace nsoftware.IPWorks {
  [Serializable()]
  public class IPWorksWhoisException: IPWorksException {
    public IPWorksWhoisException() : base() {}
    public IPWorksWhoisException(string msg) : base(msg) {}
    public IPWorksWhoisException(string msg, Exception e) : base(msg, e) {}
    protected IPWorksWhoisException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    [System.Security.SecurityCritical]
      public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }
    /// <summary>
    /// Whois properties and methods use this to turn a VOw caught from their wrapped object into
    /// this public exception type.
    /// </summary>
    internal IPWorksWhoisException(VOw e) : base(e) {}
  }
}
