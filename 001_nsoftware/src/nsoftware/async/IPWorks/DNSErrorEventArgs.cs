using System.Threading;
using Common;
/// <summary>
/// The ErrorCode and Description properties respectively represent the error code, and description received from the server.
/// </summary>
namespace nsoftware.@async.IPWorks {

/// <summary>
/// Handlers can only read these values. The component sets the internal fields before it raises the
/// event.
/// </summary>
public class DNSErrorEventArgs : AsyncEventArgs
{
  internal string Charset;
  internal int _ErrorCode;
  internal string _Description;

        public DNSErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
        {
        }
        public int ErrorCode {
    get {
      return _ErrorCode;
    } 
  }
  public string Description {
    get {
      return _Description;
    } 
  }
  
}


}
