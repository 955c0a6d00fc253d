/*
 * Keeps the address, port and SSL connection details for one server-side connection. Address and
 * port are plain settable values, while the connection info object is created in the constructor,
 * exposed read-only and released in Destroy.
 */
namespace SBSSLServer
{
using System;

using SBUtils;

using SBConstants;

using SBSSLCommon;


using SBBaseClasses;
using ArrayOfByte = System.Byte[];


#pragma warning disable 1591

public class TElSimpleSSLServerConnectionInfo : TSBDisposableBase
{
    protected internal string FAddress;
    protected internal int FPort;
    protected internal TElSSLConnectionInfo FConnectionInfo;
    public TElSimpleSSLServerConnectionInfo() : base()
    {
       this.FAddress = "";
       this.FPort = 0;
       // Created up front, so ConnectionInfo returns this instance rather than null until Destroy
       // runs.
       this.FConnectionInfo = new TElSSLConnectionInfo(null);
    }
    
    public override void Destroy()
    {
       SBUtils.__Global.ReleaseString(ref this.FAddress);
       // The call takes a ref object, so the field goes through an object local and whatever comes
       // back is cast into the field again.
       object tempVar = this.FConnectionInfo;
       SBUtils.__Global.FreeAndNil(ref tempVar);
       this.FConnectionInfo = (TElSSLConnectionInfo)(tempVar);
       base.Destroy();
    }
    
    public string Address
    {
       get
       {
          return this.FAddress;
       }
       set
       {
          this.FAddress = value;
       }
    }
    public int Port
    {
       get
       {
          return this.FPort;
       }
       set
       {
          this.FPort = value;
       }
    }
    /// <summary>
    /// No setter: callers share the instance this object creates and releases.
    /// </summary>
    public TElSSLConnectionInfo @ConnectionInfo
    {
       get
       {
          return this.FConnectionInfo;
       }
    }
}


#pragma warning restore 1591
}
