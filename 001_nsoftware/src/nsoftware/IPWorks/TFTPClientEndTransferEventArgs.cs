/*
 * Carries the direction of a finished client transfer to OnEndTransfer handlers;
 * TFTPClient.FireEndTransfer fills it.
 */
namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.Security;
  
  public class TFTPClientEndTransferEventArgs : EventArgs {
    
    internal string Charset;
    internal int _Direction;
    
    public int Direction {
      get {
        return _Direction;
      }
    }
  }
}
