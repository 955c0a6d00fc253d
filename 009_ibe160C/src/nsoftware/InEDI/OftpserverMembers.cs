using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using nsoftware.InEDI;

namespace nsoftware.InEDI
{

  #region EventArg Classes
	
  /// <summary>The event args class for <see cref="Oftpserver.OnAcceptConnection"/>.</summary>
  public class OftpserverAcceptConnectionEventArgs : EventArgs
  {
    /// <summary>
    /// The internal fields are filled by Oftpserver before the handler runs. Properties without a
    /// setter are read-only to handlers, so only the settable ones carry a decision back.
    /// </summary>
    internal string _ConnectionId;
    internal string _ClientSSIDCode;
    internal string _ClientPassword;
    internal int _ClientVersion;
    internal int _ServerVersion;
    internal bool _Accept;
    internal int _ErrorCode;
    internal string _ErrorDescription;

    /// <summary>The connection ID of the client.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The client's Second Level Indentification code.</summary>
    public string ClientSSIDCode {
      get {return _ClientSSIDCode;}
    }
    /// <summary>The client's password.</summary>
    public string ClientPassword {
      get {return _ClientPassword;}
    }
    /// <summary>The client's version.</summary>
    public int ClientVersion {
      get {return _ClientVersion;}
    }
    /// <summary>The server's version.</summary>
    public int ServerVersion {
      // ServerVersion, Accept, ErrorCode and ErrorDescription are the only writable members;
      // FireAcceptConnection copies these four back to the caller once all handlers have run.
      get {return _ServerVersion;}
      set {_ServerVersion = value;}
    }
    /// <summary>Indicates whether the connection should be accepted.</summary>
    public bool Accept {
      get {return _Accept;}
      set {_Accept = value;}
    }
    /// <summary>The outgoing response reason/error code.</summary>
    public int ErrorCode {
      get {return _ErrorCode;}
      set {_ErrorCode = value;}
    }
    /// <summary>A human readable supplementary response reason/error code.</summary>
    public string ErrorDescription {
      get {return _ErrorDescription;}
      set {_ErrorDescription = value;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Every string field is dereferenced here, so all of them must be non-null before this is
      // called; an unset description or password makes the call throw rather than print an empty
      // value.
      return "connectionId = " + this._ConnectionId.ToString() + ", clientSSIDCode = " + this._ClientSSIDCode.ToString() + ", clientPassword = " + this._ClientPassword.ToString() + ", clientVersion = " + this._ClientVersion.ToString() + ", serverVersion = " + this._ServerVersion.ToString() + ", accept = " + this._Accept.ToString() + ", errorCode = " + this._ErrorCode.ToString() + ", errorDescription = " + this._ErrorDescription.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnAcceptFile"/>.</summary>
  public class OftpserverAcceptFileEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal string _VirtualFileName;
    internal string _VirtualFileDate;
    internal string _Destination;
    internal string _Originator;
    internal bool _Accept;
    internal string _Filename;
    internal bool _Overwrite;
    internal int _ErrorCode;
    internal string _ErrorDescription;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The name of the virtual document (file).</summary>
    public string VirtualFileName {
      get {return _VirtualFileName;}
    }
    /// <summary>The creation date of the virtual document (file).</summary>
    public string VirtualFileDate {
      get {return _VirtualFileDate;}
    }
    /// <summary>The destination ID of the file to send.</summary>
    public string Destination {
      get {return _Destination;}
    }
    /// <summary>The originator ID of the file to send.</summary>
    public string Originator {
      get {return _Originator;}
    }
    /// <summary>Indicates whether to accept the file.</summary>
    public bool Accept {
      get {return _Accept;}
      set {_Accept = value;}
    }
    /// <summary>The local file name, including local path.</summary>
    public string Filename {
      get {return _Filename;}
      set {_Filename = value;}
    }
    /// <summary>Indicates whether to overwrite existing files.</summary>
    public bool Overwrite {
      get {return _Overwrite;}
      set {_Overwrite = value;}
    }
    /// <summary>The outgoing response reason/error code.</summary>
    public int ErrorCode {
      get {return _ErrorCode;}
      set {_ErrorCode = value;}
    }
    /// <summary>A human readable supplementary response reason/error code.</summary>
    public string ErrorDescription {
      get {return _ErrorDescription;}
      set {_ErrorDescription = value;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Each string field is dereferenced, so Filename and ErrorDescription must be non-null here
      // even when the file is rejected.
      return "connectionId = " + this._ConnectionId.ToString() + ", virtualFileName = " + this._VirtualFileName.ToString() + ", virtualFileDate = " + this._VirtualFileDate.ToString() + ", destination = " + this._Destination.ToString() + ", originator = " + this._Originator.ToString() + ", accept = " + this._Accept.ToString() + ", filename = " + this._Filename.ToString() + ", overwrite = " + this._Overwrite.ToString() + ", errorCode = " + this._ErrorCode.ToString() + ", errorDescription = " + this._ErrorDescription.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnCertificateReceived"/>.</summary>
  public class OftpserverCertificateReceivedEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal string _CertificateFileName;
    internal int _CertificateExchangeType;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The name of the local certificate file.</summary>
    public string CertificateFileName {
      get {return _CertificateFileName;}
    }
    /// <summary>The OFTP type of certificate.</summary>
    public int CertificateExchangeType {
      get {return _CertificateExchangeType;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // CertificateFileName must be non-null before this is called, because it is dereferenced.
      return "connectionId = " + this._ConnectionId.ToString() + ", certificateFileName = " + this._CertificateFileName.ToString() + ", certificateExchangeType = " + this._CertificateExchangeType.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnConnected"/>.</summary>
  public class OftpserverConnectedEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _StatusCode;
    internal string _Description;

    /// <summary>The connection ID of the client.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The status code of the event.</summary>
    public int StatusCode {
      get {return _StatusCode;}
    }
    /// <summary>Descriptive information about the connection (if available).</summary>
    public string Description {
      get {return _Description;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Description is dereferenced, so it must be set, even to an empty string, before ToString
      // is used.
      return "connectionId = " + this._ConnectionId.ToString() + ", statusCode = " + this._StatusCode.ToString() + ", description = " + this._Description.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnConnectionRequest"/>.</summary>
  public class OftpserverConnectionRequestEventArgs : EventArgs
  {
    internal string _Address;
    internal int _Port;
    internal bool _Accept;

    /// <summary>The address requesting a connection.</summary>
    public string Address {
      get {return _Address;}
    }
    /// <summary>The port the connection request is coming from.</summary>
    public int Port {
      get {return _Port;}
    }
    /// <summary>Whether to accept the connection.</summary>
    public bool Accept {
      get {return _Accept;}
      set {_Accept = value;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Address must be non-null. Port is an int and always formats.
      return "address = " + this._Address.ToString() + ", port = " + this._Port.ToString() + ", accept = " + this._Accept.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnDisconnected"/>.</summary>
  public class OftpserverDisconnectedEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _StatusCode;
    internal string _Description;

    /// <summary>The connection ID of the client.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The status code of the event.</summary>
    public int StatusCode {
      get {return _StatusCode;}
    }
    /// <summary>Descriptive information about the event.</summary>
    public string Description {
      get {return _Description;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Description is dereferenced, so a disconnect reported without a description must pass an
      // empty string rather than null for this to work.
      return "connectionId = " + this._ConnectionId.ToString() + ", statusCode = " + this._StatusCode.ToString() + ", description = " + this._Description.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnEndResponse"/>.</summary>
  public class OftpserverEndResponseEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal string _VirtualFileName;
    internal string _VirtualFileDate;
    internal string _Destination;
    internal string _Originator;
    internal string _Creator;
    internal int _ReasonCode;
    internal string _ReasonText;
    internal string _FileHash;
    internal string _Signature;
    internal int _Direction;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The name of the virtual document (file).</summary>
    public string VirtualFileName {
      get {return _VirtualFileName;}
    }
    /// <summary>The creation date of the virtual document (file).</summary>
    public string VirtualFileDate {
      get {return _VirtualFileDate;}
    }
    /// <summary>The destination ID of the file to confirm.</summary>
    public string Destination {
      get {return _Destination;}
    }
    /// <summary>The originator ID of the file to confirm.</summary>
    public string Originator {
      get {return _Originator;}
    }
    /// <summary>The creator of the response.</summary>
    public string Creator {
      get {return _Creator;}
    }
    /// <summary>The result code for the receipt of delivery.</summary>
    public int ReasonCode {
      get {return _ReasonCode;}
    }
    /// <summary>A human readable description of the end response.</summary>
    public string ReasonText {
      get {return _ReasonText;}
    }
    /// <summary>A MIC (message integrity code) on the end response.</summary>
    public string FileHash {
      // FileHash is the only writable member, and FireEndResponse copies it back through
      // fileHash[0] after the handlers run.
      get {return _FileHash;}
      set {_FileHash = value;}
    }
    /// <summary>The EESSNRP/EERP message digest.</summary>
    public string Signature {
      get {return _Signature;}
    }
    /// <summary>The direction of the EERP or EESSNRP (1=received, 2=sent).</summary>
    public int Direction {
      get {return _Direction;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // FileHash and Signature are dereferenced like the other strings, so both must be non-null
      // even when no hash or signature was exchanged.
      return "connectionId = " + this._ConnectionId.ToString() + ", virtualFileName = " + this._VirtualFileName.ToString() + ", virtualFileDate = " + this._VirtualFileDate.ToString() + ", destination = " + this._Destination.ToString() + ", originator = " + this._Originator.ToString() + ", creator = " + this._Creator.ToString() + ", reasonCode = " + this._ReasonCode.ToString() + ", reasonText = " + this._ReasonText.ToString() + ", fileHash = " + this._FileHash.ToString() + ", signature = " + this._Signature.ToString() + ", direction = " + this._Direction.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnEndTransfer"/>.</summary>
  public class OftpserverEndTransferEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _Direction;
    internal string _LocalFile;
    internal string _VirtualFileName;
    internal string _VirtualFileDate;
    internal string _Destination;
    internal string _Originator;
    internal int _ReasonCode;
    internal string _ReasonText;
    internal long _FileSize;
    internal string _FileHash;
    internal bool _SendEndResponse;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The direction of the transfer (File direction relative to IN).</summary>
    public int Direction {
      get {return _Direction;}
    }
    /// <summary>The name of the local file.</summary>
    public string LocalFile {
      get {return _LocalFile;}
    }
    /// <summary>The name of the virtual file (as negotiated with the trading partner).</summary>
    public string VirtualFileName {
      get {return _VirtualFileName;}
    }
    /// <summary>The creation date of the virtual file.</summary>
    public string VirtualFileDate {
      get {return _VirtualFileDate;}
    }
    /// <summary>The destination ID of the transfer.</summary>
    public string Destination {
      get {return _Destination;}
    }
    /// <summary>The originator ID of the transfer.</summary>
    public string Originator {
      get {return _Originator;}
    }
    /// <summary>A response code, usually indicating a transfer error.</summary>
    public int ReasonCode {
      get {return _ReasonCode;}
    }
    /// <summary>A human readable supplementary response code.</summary>
    public string ReasonText {
      get {return _ReasonText;}
    }
    /// <summary>The size of the file transferred.</summary>
    public long FileSize {
      get {return _FileSize;}
    }
    /// <summary>A MIC (message integrity code) on the transmission.</summary>
    public string FileHash {
      get {return _FileHash;}
    }
    /// <summary>Whether an end response is sent, negotiating the receipt of an exchange.</summary>
    public bool SendEndResponse {
      get {return _SendEndResponse;}
      set {_SendEndResponse = value;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // LocalFile, ReasonText and FileHash are dereferenced along with the rest, so a failed
      // transfer must still supply non-null strings.
      return "connectionId = " + this._ConnectionId.ToString() + ", direction = " + this._Direction.ToString() + ", localFile = " + this._LocalFile.ToString() + ", virtualFileName = " + this._VirtualFileName.ToString() + ", virtualFileDate = " + this._VirtualFileDate.ToString() + ", destination = " + this._Destination.ToString() + ", originator = " + this._Originator.ToString() + ", reasonCode = " + this._ReasonCode.ToString() + ", reasonText = " + this._ReasonText.ToString() + ", fileSize = " + this._FileSize.ToString() + ", fileHash = " + this._FileHash.ToString() + ", sendEndResponse = " + this._SendEndResponse.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnError"/>.</summary>
  public class OftpserverErrorEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _ErrorCode;
    internal string _Description;

    /// <summary>The connection ID of the client.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The error code sent by the data delivery process.</summary>
    public int ErrorCode {
      get {return _ErrorCode;}
    }
    /// <summary>A human-readable explanation of the error code.</summary>
    public string Description {
      get {return _Description;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Description is dereferenced, so error reports must carry a non-null description for this
      // to format.
      return "connectionId = " + this._ConnectionId.ToString() + ", errorCode = " + this._ErrorCode.ToString() + ", description = " + this._Description.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnPITrail"/>.</summary>
  public class OftpserverPITrailEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _Direction;
    internal byte[] _DataB;
    internal int _CommandId;
    internal string _CommandDescription;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The direction of the data (0 = incoming, 1 = outgoing).</summary>
    public int Direction {
      get {return _Direction;}
    }
    /// <summary>A buffer containing the command sent.</summary>
    public byte[] DataB {
      get {return _DataB;}
    }
    /// <summary>The command ID.</summary>
    public int CommandId {
      get {return _CommandId;}
    }
    /// <summary>The command description.</summary>
    public string CommandDescription {
      get {return _CommandDescription;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // The byte buffer is rendered through Core.BytesToString instead of ToString, so the dump
      // shows contents rather than the type name.
      return "connectionId = " + this._ConnectionId.ToString() + ", direction = " + this._Direction.ToString() + ", data = " + Core.BytesToString(this._DataB) + ", commandId = " + this._CommandId.ToString() + ", commandDescription = " + this._CommandDescription.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnReadyToSend"/>.</summary>
  public class OftpserverReadyToSendEventArgs : EventArgs
  {
    internal string _ConnectionId;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // ConnectionId must be non-null for this to format.
      return "connectionId = " + this._ConnectionId.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnSSLClientAuthentication"/>.</summary>
  public class OftpserverSSLClientAuthenticationEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The certificate of the client to be accepted or rejected.</summary>
    public byte[] CertEncodedB {
      get {return _CertEncodedB;}
    }
    /// <summary>The subject of the client certificate.</summary>
    public string CertSubject {
      get {return _CertSubject;}
    }
    /// <summary>The issuer of the client certificate.</summary>
    public string CertIssuer {
      get {return _CertIssuer;}
    }
    /// <summary>The validation status of the client certificate.</summary>
    public string Status {
      get {return _Status;}
    }
    /// <summary>Whether to accept the client certificate.</summary>
    public bool Accept {
      get {return _Accept;}
      set {_Accept = value;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // All four strings are dereferenced, so subject, issuer and status must be non-null.
      return "connectionId = " + this._ConnectionId.ToString() + ", certEncoded = " + Core.BytesToString(this._CertEncodedB) + ", certSubject = " + this._CertSubject.ToString() + ", certIssuer = " + this._CertIssuer.ToString() + ", status = " + this._Status.ToString() + ", accept = " + this._Accept.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnSSLStatus"/>.</summary>
  public class OftpserverSSLStatusEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal string _Message;

    /// <summary>The connection ID of the client.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>Information about the SSL connection.</summary>
    public string Message {
      get {return _Message;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // Message must be non-null for this to format.
      return "connectionId = " + this._ConnectionId.ToString() + ", message = " + this._Message.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnStartTransfer"/>.</summary>
  public class OftpserverStartTransferEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _Direction;
    internal string _LocalFile;
    internal string _VirtualFileName;
    internal string _VirtualFileDate;
    internal string _Destination;
    internal string _Originator;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The direction of the transfer (File direction relative to IN).</summary>
    public int Direction {
      get {return _Direction;}
    }
    /// <summary>The name of the local file.</summary>
    public string LocalFile {
      // This is the only writable member. FireStartTransfer seeds it from localFile[0] and writes
      // it back, so a handler can redirect where the file is read from or written to.
      get {return _LocalFile;}
      set {_LocalFile = value;}
    }
    /// <summary>The virtual file name.</summary>
    public string VirtualFileName {
      get {return _VirtualFileName;}
    }
    /// <summary>The creation date of the virtual file.</summary>
    public string VirtualFileDate {
      get {return _VirtualFileDate;}
    }
    /// <summary>The destination ID of the transfer.</summary>
    public string Destination {
      get {return _Destination;}
    }
    /// <summary>The originator ID of the transfer.</summary>
    public string Originator {
      get {return _Originator;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // LocalFile is dereferenced too, so a handler must not set it to null if ToString is used
      // afterwards.
      return "connectionId = " + this._ConnectionId.ToString() + ", direction = " + this._Direction.ToString() + ", localFile = " + this._LocalFile.ToString() + ", virtualFileName = " + this._VirtualFileName.ToString() + ", virtualFileDate = " + this._VirtualFileDate.ToString() + ", destination = " + this._Destination.ToString() + ", originator = " + this._Originator.ToString();
		}
  }
	
  /// <summary>The event args class for <see cref="Oftpserver.OnTransfer"/>.</summary>
  public class OftpserverTransferEventArgs : EventArgs
  {
    internal string _ConnectionId;
    internal int _Direction;
    internal string _LocalFile;
    internal string _VirtualFileName;
    internal string _VirtualFileDate;
    internal string _Destination;
    internal string _Originator;
    internal long _BytesTransferred;
    internal byte[] _TextB;

    /// <summary>The ID of the connection.</summary>
    public string ConnectionId {
      get {return _ConnectionId;}
    }
    /// <summary>The direction of the transfer (File direction relative to IN).</summary>
    public int Direction {
      get {return _Direction;}
    }
    /// <summary>The name of the local file.</summary>
    public string LocalFile {
      get {return _LocalFile;}
    }
    /// <summary>The virtual file name.</summary>
    public string VirtualFileName {
      get {return _VirtualFileName;}
    }
    /// <summary>The creation date of the virtual file.</summary>
    public string VirtualFileDate {
      get {return _VirtualFileDate;}
    }
    /// <summary>The destination ID of the transfer.</summary>
    public string Destination {
      get {return _Destination;}
    }
    /// <summary>The originator ID of the transfer.</summary>
    public string Originator {
      get {return _Originator;}
    }
    /// <summary>The total number of bytes transferred thus far.</summary>
    public long BytesTransferred {
      get {return _BytesTransferred;}
    }
    /// <summary>A buffer to hold a chunk of data.</summary>
    public byte[] TextB {
      get {return _TextB;}
    }

    /// <summary>The character set in effect.</summary>
    public string Charset { set; get; }
    /// <summary>Returns a string containing a formatted version of the parameters to the event.</summary>
    public override string ToString() {
      // The chunk is formatted through Core.BytesToString. The other strings, including LocalFile,
      // must be non-null.
      return "connectionId = " + this._ConnectionId.ToString() + ", direction = " + this._Direction.ToString() + ", localFile = " + this._LocalFile.ToString() + ", virtualFileName = " + this._VirtualFileName.ToString() + ", virtualFileDate = " + this._VirtualFileDate.ToString() + ", destination = " + this._Destination.ToString() + ", originator = " + this._Originator.ToString() + ", bytesTransferred = " + this._BytesTransferred.ToString() + ", text = " + Core.BytesToString(this._TextB);
		}
  }
	
  #endregion
}
