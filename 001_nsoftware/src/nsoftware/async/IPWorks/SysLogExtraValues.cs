using System;
using System.Text;
using System.Threading;
using System.ComponentModel;


namespace nsoftware.@async.IPWorks {
#region SysLogExtraValues
  /// <summary>
  /// Supplies a license from a saved runtime key when one exists; otherwise it requests a key,
  /// stores it in the context and returns a license built from null.
  /// </summary>
  internal class SysLogExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      TlsHandshake.ProductLicense  lic = null;

      // A null context yields no license rather than an exception.
      if (context == null) return null;
    
      // Only runtime use looks for a saved key; design-time use always goes on to request one.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedKey = null;
        try {
          // A failure while reading the saved key is swallowed and treated as no key, so control
          // falls through to requesting one.
          savedKey = context.GetSavedLicenseKey(type, null);
        } catch (Exception) {}
        if (savedKey != null) {
          // The key gets a trailing NUL before being encoded with the system default code page.
          // The next line casts instance to SysLog, so once a saved key exists any other instance
          // type throws InvalidCastException.
          lic = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(savedKey+'\u0000'));
          ((SysLog) instance).RuntimeLicense = savedKey;
        }

        if (lic != null) 
          return lic;
      }
      
      // lic is always null here, because a runtime saved key has already returned.
      if (lic == null) { 
        string key = null;
        int    type_ = 0; 
      
        try {
          // type_ is passed by reference but never read afterwards. If the request throws, key
          // stays null and nothing is saved.
          key = TlsHandshake.LicenseHelper.RequestLicenseKey(62, type,  ref type_);
        } catch (Exception) {}
      
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }
      
      // Every path except a runtime saved key ends here. A key obtained above is only written to
      // the context; the license returned is always built from null.
      return new TlsHandshake.ProductLicense(null);
    }
  }
#endregion

    ///<summary>Fires when a connection is accepted by an AsyncTCPClient. This event only applies when in listening mode (see <see cref="StartListening"/> for more information). </summary>
    public class TCPClientConnectedEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal int _StatusCode;
      internal string _Description;

      public TCPClientConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>The status code reported by the server.</summary>
      public int StatusCode { get { return _StatusCode;} }
      ///<summary>The status message reported by the server.</summary>
      public string Description { get { return _Description;} }
    }

    ///<summary>Fires to signal the progress of the connection.</summary>
    public class TCPClientConnectionStatusEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal string _ConnectionEvent;
      internal int _StatusCode;
      internal string _Description;

      public TCPClientConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>This parameter indicates what connection event has occurred. Possible values are DNSSolved, Connected and Disconnected. </summary>
      public string ConnectionEvent { get { return _ConnectionEvent;} }
      ///<summary>An HTTP result code. As an example, "200". The value of this parameter will only be set during the Disconnected event. </summary>
      public int StatusCode { get { return _StatusCode;} }
      ///<summary>An HTTP result string. As an example, "OK". These values are based on the connection status.</summary>
      public string Description { get { return _Description;} }
    }

    ///<summary>Fires when data is received, one line per event, from the remote host. </summary>
    public class TCPClientDataInEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal byte[] _TextB;
      internal bool _EOL;

      public TCPClientDataInEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>The data being sent from the remote host.</summary>
      public byte[] TextB { get { return _TextB;} }
      /// <summary>
      /// Decoded from TextB with Charset on every read; the result is not cached.
      /// </summary>
      public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
      ///<summary>True if there is more data to process for the line; false when this is the last event for the line.
      ///	</summary>
      public bool EOL { get { return _EOL;} }
    }

    ///<summary>Fires when a connection is closed.</summary>
    public class TCPClientDisconnectedEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal int _StatusCode;
      internal string _Description;

      public TCPClientDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>The status code reported by the server.</summary>
      public int StatusCode { get { return _StatusCode;} }
      ///<summary>The status message reported by the server.</summary>
      public string Description { get { return _Description;} }
    }

    ///<summary>Information about errors during data delivery.</summary>
    public class TCPClientErrorEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal int _ErrorCode;
      internal string _Description;

      public TCPClientErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>The error code.</summary>
      public int ErrorCode { get { return _ErrorCode;} }
      ///<summary>The error description.</summary>
      public string Description { get { return _Description;} }
    }

    ///<summary>Fires when the TCP stack is ready for data to be written.</summary>
    public class TCPClientReadyToSendEventArgs : AsyncEventArgs {
      internal string Charset;
      

      public TCPClientReadyToSendEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
    }

    ///<summary>Information about the server's certificate. You need to set Accept to True to accept the certificate.</summary>
    public class TCPClientSSLServerAuthenticationEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal byte[] _CertEncodedB;
      internal string _CertSubject;
      internal string _CertIssuer;
      internal string _Status;
      internal bool _Accept;

      public TCPClientSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>The Base64 encoded certificate.</summary>
      public byte[] CertEncodedB { get { return _CertEncodedB;} }
      /// <summary>
      /// Decoded from CertEncodedB with Charset on every read, like Text.
      /// </summary>
      public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
      ///<summary>The certificate subject.</summary>
      public string CertSubject { get { return _CertSubject;} }
      ///<summary>The certificate issuer.</summary>
      public string CertIssuer { get { return _CertIssuer;} }
      ///<summary>The server authentication status.</summary>
      public string Status { get { return _Status;} }
      ///<summary>Set to True to accept the certificate.</summary>
      public bool Accept {
        // Accept is the only writable member here, so it is how a handler reports its decision on
        // the certificate.
        get { return _Accept;}
        set { _Accept = value;}
      }
    }

    ///<summary>Shows the progress of the secure connection.</summary>
    public class TCPClientSSLStatusEventArgs : AsyncEventArgs {
      internal string Charset;
      
      internal string _Message;

      public TCPClientSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken){}
      ///<summary>A descriptive message detailing the SSL status.</summary>
      public string Message { get { return _Message;} }
    }
}
