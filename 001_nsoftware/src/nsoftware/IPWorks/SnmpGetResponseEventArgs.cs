/*
 * Event data for a received get response: the request id, the community, the error status and
 * error index it reports, and the sender's address and port. Each property only reads an internal
 * field that code in this assembly sets.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpGetResponseEventArgs : EventArgs
  {
    internal int _RequestId;
    public int RequestId {
      get { return _RequestId; }
    }
    internal string _Community;
    public string Community {
      get { return _Community; }
    }
    internal int _ErrorStatus;
    public int ErrorStatus {
      get { return _ErrorStatus; }
    }
    internal int _ErrorIndex;
    public int ErrorIndex {
      get { return _ErrorIndex; }
    }
    internal string _SourceAddress;
    public string SourceAddress {
      get { return _SourceAddress; }
    }
    internal int _SourcePort;
    public int SourcePort {
      get { return _SourcePort; }
    }
  }
}
