using System.Threading;
using Common;
/// <summary>
/// This event is fired when log data is sent or received.
/// </summary>
namespace nsoftware.@async.IPWorks {

/// <summary>
/// All members are read-only to handlers. The component fills them in before the event fires.
/// </summary>
public class DNSLogEventArgs : AsyncEventArgs
{
  internal string Charset;
  internal int _LogLevel;
  internal string _Message;
  internal string _LogType;

        public DNSLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken)
        {
        }
        public int LogLevel {
    get {
      return _LogLevel;
    } 
  }
  public string Message {
    get {
      return _Message;
    } 
  }
  public string LogType {
    get {
      return _LogType;
    } 
  }
  
}


}
