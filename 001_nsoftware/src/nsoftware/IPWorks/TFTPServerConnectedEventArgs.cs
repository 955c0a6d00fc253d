/*
 * Event argument types for a TFTP server's connection events. One reports a connection's id,
 * status code and description. The other describes an incoming request, including host, port, file
 * name, transfer mode and operation, and lets the handler answer it.
 */
using System.ComponentModel;

namespace nsoftware.IPWorks {
  using Asn1Support;
  using CertificateTools;
  using System;
  using System.Security;
  
  public class TFTPServerConnectedEventArgs : EventArgs {
    
    internal string Charset;
    internal string _ConnectionId;
    internal int _StatusCode;
    internal string _Description;
    
    public string ConnectionId {
      get {
        return _ConnectionId;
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
  }
  
  public class TFTPServerConnectionRequestEventArgs : EventArgs {
    
    internal string Charset;
    
    internal string _RemoteHost;
    
    internal int _RemotePort;
    internal string _FileName;
    internal string _TransferMode;
    internal int _Operation;
    internal bool _Accept;
    
    public string RemoteHost {
      get {
        return _RemoteHost;
      }
    }
    
    public int RemotePort {
      get {
        return _RemotePort;
      }
    }
    
    public string FileName {
      get {
        return _FileName;
      }
    }
    
    public string TransferMode {
      get {
        return _TransferMode;
      }
    }
    
    public int Operation {
      get {
        return _Operation;
      }
    }
    
    /// <summary>
    /// The only property in these types with a setter, so an event handler can write its decision
    /// back into the arguments object for the code that raised the event to read.
    /// </summary>
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
  }
}
