/*
 * Exception type for REST errors in this namespace. Every constructor hands its arguments to
 * GardeLiaException, and GetObjectData adds no fields of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using FtpClient;

namespace nsoftware.GardeLia {
[Serializable()]
public class GardeLiaRestException: GardeLiaException {
  public GardeLiaRestException() : base() { }

  public GardeLiaRestException(string msg) : base(msg) { }

  public GardeLiaRestException(string msg, Exception e) : base(msg, e) { }

  protected GardeLiaRestException(SerializationInfo info, StreamingContext context) : base(info, context) { }

  [System.Security.SecurityCritical]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Wraps an EngineException2 by passing it to the base constructor, and only code in the same
  /// assembly can call it.
  /// </summary>
  internal GardeLiaRestException(EngineException2 e) : base(e) {}
}
} // nsoftware.GardeLia
