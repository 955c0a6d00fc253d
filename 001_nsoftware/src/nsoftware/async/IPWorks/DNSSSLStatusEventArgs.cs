using System.Threading;
using Common;
/// <summary>
/// This event reports changes in the status of the secure connection.
/// </summary>
namespace nsoftware.@async.IPWorks {

/// <summary>
/// Read-only for handlers. The remote address and port identify the peer whose secure connection
/// the Message describes.
/// </summary>
public class DNSSSLStatusEventArgs : AsyncEventArgs
{
  internal string Charset;
  internal string _RemoteAddress;
  internal int _RemotePort;
  internal string _Message;

        public DNSSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
        {
        }
        public string RemoteAddress {
    get {
      return _RemoteAddress;
    } 
  }
  public int RemotePort {
    get {
      return _RemotePort;
    } 
  }
  public string Message {
    get {
      return _Message;
    } 
  }
  
}


}
