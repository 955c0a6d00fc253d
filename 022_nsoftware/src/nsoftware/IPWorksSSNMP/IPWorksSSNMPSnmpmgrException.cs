using System;
using System.Runtime.Serialization;
using MibParsing;

namespace nsoftware.IPWorksSSNMP {
  #if !LITE
  [Serializable]
  #endif
  public class IPWorksSSNMPSnmpmgrException : IPWorksSSNMPException
  {
    public IPWorksSSNMPSnmpmgrException()
      : base () {}

    public IPWorksSSNMPSnmpmgrException(String msg)
      : base (msg) {}

    public IPWorksSSNMPSnmpmgrException(String msg, System.Exception ex) : base(msg, ex) { }
    #if !LITE
    protected IPWorksSSNMPSnmpmgrException(SerializationInfo info, StreamingContext context)
      : base (info, context) {}

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData (info, context);
    }
    #endif
    internal IPWorksSSNMPSnmpmgrException(SnmpException e) : base(e) {}
  }
} // namespace
