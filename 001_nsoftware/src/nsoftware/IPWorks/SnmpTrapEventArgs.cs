/*
 * Event data for a received trap: the community, the enterprise, the agent address, the generic
 * and specific types, the timestamp, and the sender's address and port. Callers can only read
 * these values; the backing fields are internal, so only this assembly fills them.
 */
using System;
using nsoftware.core;
using nsoftware.core.j2cs;
namespace nsoftware.IPWorks
{
  public class SnmpTrapEventArgs : EventArgs
  {
    internal string _Community;
    public string Community {
      get { return _Community; }
    }
    internal string _Enterprise;
    public string Enterprise {
      get { return _Enterprise; }
    }
    internal string _AgentAddress;
    public string AgentAddress {
      get { return _AgentAddress; }
    }
    internal int _GenericType;
    public int GenericType {
      get { return _GenericType; }
    }
    internal int _SpecificType;
    public int SpecificType {
      get { return _SpecificType; }
    }
    internal int _TimeStamp;
    public int TimeStamp {
      get { return _TimeStamp; }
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
