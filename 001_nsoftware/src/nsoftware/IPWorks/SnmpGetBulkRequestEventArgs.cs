/*
 * Event data for an incoming bulk get request: the request id, the community, the non-repeater and
 * max-repetition counts, and the sender's address and port. Callers can only read the properties;
 * the backing fields are internal, so only this assembly sets them.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpGetBulkRequestEventArgs : EventArgs
  {
    internal int _RequestId;
    public int RequestId {
      get { return _RequestId; }
    }
    internal string _Community;
    public string Community {
      get { return _Community; }
    }
    internal int _NonRepeaters;
    public int NonRepeaters {
      get { return _NonRepeaters; }
    }
    internal int _MaxRepetitions;
    public int MaxRepetitions {
      get { return _MaxRepetitions; }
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
