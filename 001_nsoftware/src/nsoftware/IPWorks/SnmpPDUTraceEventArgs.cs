/*
 * Event data that holds a raw PDU as bytes together with its source address.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpPDUTraceEventArgs : EventArgs
  {
    internal byte[] _PDUB;
    public byte[] PDUB {
      get { return _PDUB; }
    }
    /// <summary>
    /// Computed again on each read: it returns the string that ipw50m.a gives for PDUB.
    /// </summary>
    public string PDU {
      get { return ipw50m.a(PDUB); }
    }
    internal string _SourceAddress;
    public string SourceAddress {
      get { return _SourceAddress; }
    }
  }
}
