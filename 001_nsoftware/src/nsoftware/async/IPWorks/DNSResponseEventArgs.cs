using System.Threading;
using Common;
/// <summary>
/// Reports extended response data whenever data is returned by a DNS server in response to a received command
/// </summary>
/// <remarks>
/// If an error occurred, the StatusCode will be nonzero and the Description will contain a description of the error.
/// </remarks>
namespace nsoftware.@async.IPWorks {

/// <summary>
/// Every value is read-only for handlers and is set by the component before the event is raised.
/// The cancellation token comes from the constructor.
/// </summary>
public class DNSResponseEventArgs : AsyncEventArgs
{
  internal string Charset;
  internal int _RequestId;
  internal string _Domain;
  internal int _StatusCode;
  internal string _Description;
  internal bool _Authoritative;

        public DNSResponseEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
        {
        }
        public int RequestId {
    get {
      return _RequestId;
    } 
  }
  public string Domain {
    get {
      return _Domain;
    } 
  }
  public int StatusCode {
    get {
      return _StatusCode;
    } 
  }
  public string Description {
    get {
      return _Description;
    } 
  }
  public bool Authoritative {
    get {
      return _Authoritative;
    } 
  }
  
}


}
