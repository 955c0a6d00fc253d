/*
 * Gives IMAP failures their own exception type under GardeLiaException, so they can be caught
 * separately. Every constructor and GetObjectData only forward to the base class.
 */
using System;

using System.Security;
using System.Runtime.Serialization;

namespace nsoftware.@async.GardeLia {
  [Serializable()]
  public class GardeLiaImapException : GardeLiaException {

    public GardeLiaImapException() : base() { }
    public GardeLiaImapException(string msg) : base(msg) { }
    public GardeLiaImapException(string msg, Exception e) : base(msg, e) { }
    protected GardeLiaImapException(SerializationInfo info, StreamingContext context) : base(info,context) { }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info,context);
    }

    /// <summary>
    /// Internal, so only this assembly can wrap an engine exception this way.
    /// </summary>
    internal GardeLiaImapException(FtpClient.EngineException e) : base(e) {
    }

  }
}
