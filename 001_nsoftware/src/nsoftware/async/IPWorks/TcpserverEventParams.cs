/*
 * Event argument types for a TCP server's connect, disconnect, error and SSL status notifications.
 * Each exposes read-only public properties over internal fields, so only code in the same assembly
 * can fill them in before the event is raised.
 */
using System;
using System.ComponentModel;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
  public class TcpserverConnectedEventArgs : EventArgs {
    public string ConnectionId { get { return _ConnectionId; } }
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }

    /// <summary>
    /// No property of this class exposes Charset, so it is visible only inside the assembly.
    /// </summary>
    internal string Charset = null;
    internal string _ConnectionId  = null;
    internal int _StatusCode  = 0;
    internal string _Description  = null;
    
    /// <summary>
    /// The constructor sets nothing, so the properties return null or 0 until fields are assigned.
    /// </summary>
    public TcpserverConnectedEventArgs() {
    }
  }
  public class TcpserverDisconnectedEventArgs : EventArgs {
    public string ConnectionId { get { return _ConnectionId; } }
    public int StatusCode { get { return _StatusCode; } }
    public string Description { get { return _Description; } }

    internal string Charset = null;
    internal string _ConnectionId  = null;
    internal int _StatusCode  = 0;
    internal string _Description  = null;
    
    public TcpserverDisconnectedEventArgs() {
    }
  }
  public class TcpserverErrorEventArgs : EventArgs {
    public string ConnectionId { get { return _ConnectionId; } }
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }

    internal string Charset = null;
    internal string _ConnectionId  = null;
    /// <summary>
    /// ErrorCode reads 0 until assigned.
    /// </summary>
    internal int _ErrorCode  = 0;
    internal string _Description  = null;
    
    public TcpserverErrorEventArgs() {
    }
  }
  public class TcpserverSSLStatusEventArgs : EventArgs {
    public string ConnectionId { get { return _ConnectionId; } }
    public string Message { get { return _Message; } }

    internal string Charset = null;
    internal string _ConnectionId  = null;
    /// <summary>
    /// Message and ConnectionId read null until assigned.
    /// </summary>
    internal string _Message  = null;
    
    public TcpserverSSLStatusEventArgs() {
    }
  }
}
