/*
 * Defines the argument types for the EzCrypt component's error and progress events: read-only
 * public properties over internal fields that the component fills in before raising each event.
 */
using System;

#pragma warning disable 1591

namespace nsoftware.IPWorksEncrypt {
  ///<summary>EventArgs for the EzCrypt.OnError event.</summary>
  public class EzCryptErrorEventArgs : EventArgs {
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }

    /// <summary>
    /// The component sets these internal fields; Charset is not exposed publicly.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;
  }

  ///<summary>EventArgs for the EzCrypt.OnProgress event.</summary>
  public class EzCryptProgressEventArgs : EventArgs {
    /// <summary>
    /// BytesProcessed is a long so that counts past the int range can be reported; PercentProcessed
    /// is a separate int.
    /// </summary>
    public long BytesProcessed { get { return _BytesProcessed; } }
    public int PercentProcessed { get { return _PercentProcessed; } }

    internal string Charset = null;
    internal long _BytesProcessed = 0;
    internal int _PercentProcessed = 0;
  }
}
#pragma warning restore 1591
