/*
 * Event data for an incoming get request, with the request id, the community and the sender's
 * address and port exposed as read-only properties over internal fields.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpGetRequestEventArgs : EventArgs
  {
    internal int _RequestId;
    public int RequestId {
      get { return _RequestId; }
    }
    internal string _Community;
    public string Community {
      get { return _Community; }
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
