/*
 * Exception type for errors on the Oftpserver side, derived from InEDIException. It offers the
 * usual message and inner-exception constructors plus the serialization pair, so instances can be
 * serialized and rebuilt.
 */
using System;
using System.Runtime.Serialization;

namespace nsoftware.InEDI {
  [Serializable]
  public class InEDIOftpserverException : InEDIException {
    public InEDIOftpserverException() : base() { }
    public InEDIOftpserverException(string msg) : base(msg) { }
    public InEDIOftpserverException(string msg, Exception e) : base(msg, e) { }
    /// <summary>
    /// The serializer uses this protected constructor to rebuild an instance, so it has to stay
    /// next to the [Serializable] attribute or deserialization fails.
    /// </summary>
    protected InEDIOftpserverException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// GetObjectData adds no state of its own and only forwards to the base. The attribute requires
    /// callers to hold the serialization formatter permission.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand,SerializationFormatter=true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData (info, context);
    }

    /// <summary>
    /// Internal so only code within this assembly can wrap an ibe160C.EdiEngineException error.
    /// </summary>
    internal InEDIOftpserverException (ibe160C.EdiEngineException e) : base(e) {
    }
  }
}
