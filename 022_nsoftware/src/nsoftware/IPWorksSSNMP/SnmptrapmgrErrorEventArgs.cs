/*
 * Event data for an error report: a numeric code and a text description, read-only to callers and
 * set through internal fields.
 */
namespace nsoftware.IPWorksSSNMP {
  using System;
  using System.ComponentModel;
  using System.Security.Permissions;
  using System.Runtime.CompilerServices;
  using nsoftware.async;
  using MibParsing;
  
  /// <summary>
  /// Error event.
  /// </summary>
  public class SnmptrapmgrErrorEventArgs : EventArgs {
    internal string Charset = null;
    
    /// <summary>
    /// Defaults to 0, and Description to null, until assigned.
    /// </summary>
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
  
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
}
