/*
 * Holds a DTLS server object together with its own copy of a byte range taken from a caller's
 * buffer, and releases that copy on Destroy.
 */
using System;
using SBUtils;
using SBBufferUtils;
using SBDTLSServer;

namespace SBDTLSServer
{
  internal class TElDTLSServerObjBufferPair : SBBaseClasses.TSBDisposableBase 
  {
    private TElDTLSServer FObj;
    private byte[] FBuffer;

    public TElDTLSServerObjBufferPair(TElDTLSServer Obj, byte[] Buffer, int StartIndex, int Size)
    {
      FObj = Obj;
      FBuffer = SBBufferUtils.__Global.CloneArray(Buffer, StartIndex, Size);
    }

    public override void Destroy()
    {
      // Only the reference is dropped: Destroy never disposes the server, so its lifetime stays
      // with whoever created it.
      FObj = null;

      SBUtils.__Global.ReleaseArray(ref FBuffer);

      base.Destroy();
    }

    public TElDTLSServer Obj
    {
      get
      {
        return FObj;
      }
    }
    
    public byte[] Buffer
    {
      get
      {
        return FBuffer;
      }
    }
  }
}
