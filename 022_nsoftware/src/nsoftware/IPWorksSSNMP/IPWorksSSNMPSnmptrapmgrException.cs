/*
 * Serializable exception for the trap manager that adds no state of its own, so each constructor
 * simply forwards to IPWorksSSNMPException.
 */
namespace nsoftware.IPWorksSSNMP {

using MibParsing;
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

/// <summary>
/// The exception that is thrown when a IPWorks SSNMP component error occurs.
/// </summary>
[Serializable]
public class IPWorksSSNMPSnmptrapmgrException : IPWorksSSNMPException {
  public IPWorksSSNMPSnmptrapmgrException() : base() { }
  public IPWorksSSNMPSnmptrapmgrException(string msg) : base(msg) { }
  public IPWorksSSNMPSnmptrapmgrException(string msg, Exception e) : base(msg, e) { }
  /// <summary>
  /// The serialization runtime needs this constructor to rebuild the exception.
  /// </summary>
  protected IPWorksSSNMPSnmptrapmgrException(SerializationInfo info, StreamingContext context) : base(info, context) { }

  [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
  public override void GetObjectData(SerializationInfo info, StreamingContext context) {
    base.GetObjectData(info, context);
  }
  /// <summary>
  /// Internal-only path that turns a SnmpException into this public type through the base
  /// constructor.
  /// </summary>
  internal IPWorksSSNMPSnmptrapmgrException(SnmpException e) : base(e) {}
}
}
