/*
 * Implements IOuterLayer by forwarding Ack and Exchange to callbacks held in static fields. A
 * stores both callbacks, creates a Qyb and passes it with tuBuf to ConnectOuterLayer, using a
 * length of 0 when tuBuf is null.
 */
using System;
using SBTypes;
using SBUtils;
using sbx220c;

namespace sbx220w
{
  public class Qyb:SBUtils.IOuterLayer
  {
    /// <summary>
    /// Because these fields are static, a later call to A replaces the callbacks seen by every Qyb
    /// instance.
    /// </summary>
    private static Qym ackCallback;
    private static QyE sendCallback;
    private static Qyb outerLayer;
    
    public static void A(Qym qyAckCB, QyE qySendCB, Byte[] tuBuf)
    {
      ackCallback = qyAckCB;
      sendCallback = qySendCB;

      outerLayer = new Qyb();
      SBUtils.__Global.ConnectOuterLayer(outerLayer, tuBuf, 0, 
        tuBuf != null ? tuBuf.Length : 0);
    }
    
    /// <summary>
    /// With no ack callback set, Ack answers SBSSLConstants.ackContinue. Exchange likewise returns
    /// the zE.d() result when no send callback is set.
    /// </summary>
    public int Ack(Byte[] data)
    {
      if (ackCallback != null)
        return ackCallback(data);
      return SBSSLConstants.ackContinue;
    } // IOuterLayer.Ack
    
    public Byte[] Exchange(Byte[] tuInput)
    {
      if (sendCallback != null)
        return sendCallback(tuInput);
      return zE.d();
    } // IOuterLayer.Exchange

}
}
