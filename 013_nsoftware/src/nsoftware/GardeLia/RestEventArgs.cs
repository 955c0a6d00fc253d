using System;
using System.Security.Permissions;
using FtpClient;

namespace nsoftware.GardeLia {
  /// <summary>
  /// Event data for character content. One block of text may arrive over several events.
  /// </summary>
  public class RestCharactersEventArgs : EventArgs{
    /**
     * A string containing the character data.
     *
     * Note that CharactersEvent may fire multiple times for a single block of
     * character data. The application is must concatenate the Text value of
     * each event to obtain the complete string.
     *
     */
    public string Text {
      get { return _Text;}
    }

    /// <summary>
    /// In every event-args class, Charset is the encoding used to turn raw bytes into the string
    /// properties. It is null until the component sets it.
    /// </summary>
    internal string Charset = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data for a comment. One comment may arrive over several events, and Text must be joined
  /// by the handler.
  /// </summary>
  public class RestCommentEventArgs : EventArgs{
    /**
     * A string containing the content of the comment.
     *
     * Note that CommentEvent may fire multiple times for a single block of
     * character data. The application is must concatenate the Text value of
     * each event to obtain the complete string.
     *
     */
    public string Text {
      get { return _Text;}
    }

    internal string Charset = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data raised once the server's first response line has been read.
  /// </summary>
  public class RestConnectedEventArgs : EventArgs{
    /**
     * The HTTP status code received from the server.
     *
     * This is the numeric code from the first line of the HTTP response. On a successful connection, this will
     * typically be 200. A value of 100 indicates the client should continue, and therefore StatusCode will
     * not be 100 in ConnectedEvent. Other common status codes include 301, 305, and 404.
     *
     */
    public int StatusCode {
      get { return _StatusCode;}
    }

    /**
     * The HTTP status description received from the server.
     *
     * This is the text associated with StatusCode, on the first line of the HTTP response. If the status code
     * is 200, the description will typically be "OK".
     *
     */
    public string Description {
      get { return _Description;}
    }

    internal string Charset = null;
    /// <summary>
    /// This stays 0 until the component fills it. A 100 (continue) status is never reported here.
    /// </summary>
    internal int _StatusCode = 0;
    internal string _Description = null;

  }
  /// <summary>
  /// Event data for connection progress. It carries the phase name with the current status line.
  /// </summary>
  public class RestConnectionStatusEventArgs : EventArgs{
    /**
     * The current event.
     *
     * This will indicate "waitingformessages" or "performinghandshake".
     *
     */
    public string ConnectionEvent {
      get { return _ConnectionEvent;}
    }

    /**
     * The HTTP status code received from the server.
     *
     * This is the numeric code from the first line of the HTTP response. On a successful connection, this will
     * typically be 200. A value of 100 indicates the client should continue, and therefore StatusCode will
     * not be 100 in ConnectedEvent. Other common status codes include 301, 305, and 404.
     *
     */
    public int StatusCode {
      get { return _StatusCode;}
    }

    /**
     * The HTTP status description received from the server.
     *
     * This is the text associated with StatusCode, on the first line of the HTTP response. If the status code
     * is 200, the description will typically be "OK".
     *
     */
    public string Description {
      get { return _Description;}
    }

    internal string Charset = null;
    internal string _ConnectionEvent = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

  }
  /// <summary>
  /// Event data for a closed connection, with the last status seen.
  /// </summary>
  public class RestDisconnectedEventArgs : EventArgs{
    /**
     * The HTTP status code received from the server.
     *
     * This is the numeric code from the first line of the HTTP response. On a successful connection, this will
     * typically be 200. A value of 100 indicates the client should continue, and therefore StatusCode will
     * not be 100 in ConnectedEvent. Other common status codes include 301, 305, and 404.
     *
     */
    public int StatusCode {
      get { return _StatusCode;}
    }

    /**
     * The HTTP status description received from the server.
     *
     * This is the text associated with StatusCode, on the first line of the HTTP response. If the status code
     * is 200, the description will typically be "OK".
     *
     */
    public string Description {
      get { return _Description;}
    }

    internal string Charset = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

  }
  /// <summary>
  /// Event data for a closing XML element.
  /// </summary>
  public class RestEndElementEventArgs : EventArgs{
    /**
     * The namespace URI of the element being closed.
     *
     * Namespace may be empty if no namespace is associated with the element (e.g. QName may be ns:item so Namespace is empty).
     *
     */
    public string Namespace {
      get { return _Namespace;}
    }

    /**
     * The local name of the element (ex: item).
     *
     */
    public string Element {
      get { return _Element;}
    }

    /**
     * The qualified name of the element (ex: ns:item).
     *
     */
    public string QName {
      get { return _QName;}
    }

    /**
     * True if the element was an empty element, and false otherwise.
     *
     * This is often useful for determining the original form of the document.
     *
     */
    public bool IsEmpty {
      get { return _IsEmpty;}
    }

    internal string Charset = null;
    internal string _Namespace = null;
    internal string _Element = null;
    internal string _QName = null;
    /// <summary>
    /// This is true for a self-closing tag, so no separate start and end text existed.
    /// </summary>
    internal bool _IsEmpty = false;

  }
  /// <summary>
  /// Event data for the end of a namespace prefix's scope.
  /// </summary>
  public class RestEndPrefixMappingEventArgs : EventArgs{
    /**
     * The namespace prefix.
     *
     */
    public string Prefix {
      get { return _Prefix;}
    }

    internal string Charset = null;
    internal string _Prefix = null;

  }
  /// <summary>
  /// Event data for the end of a body transfer. Direction 0 means the request is being sent and 1
  /// means the response is being read.
  /// </summary>
  public class RestEndTransferEventArgs : EventArgs{
    /**
     * The direction of the data.
     *
     * This parameter indicates whether the resource is being sent to the server
     * or being read from the server.
     * Possible values are:
     *   0 (Output, default) 	The request body is being sent to the server.
     *   1 (Input)          	The response body is being read.
     *
     */
    public int Direction {
      get { return _Direction;}
    }

    internal string Charset = null;
    internal int _Direction = 0;

  }
  /// <summary>
  /// Event data for an error, with its code and text.
  /// </summary>
  public class RestErrorEventArgs : EventArgs{
    /**
     * The error code.
     *
     */
    public int ErrorCode {
      get { return _ErrorCode;}
    }

    /**
     * A description of the error.
     *
     */
    public string Description {
      get { return _Description;}
    }

    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

  }
  /// <summary>
  /// Event data for an entity found while parsing. The handler may supply the text to substitute.
  /// </summary>
  public class RestEvalEntityEventArgs : EventArgs{
    /**
     * The name of the entity (including the ampersand and semi-colon).
     *
     */
    public string Entity {
      get { return _Entity;}
    }

    /**
     * The value to be substituted for the entity (including the ampersand
     * and semi-colon). For instance, use "&amp;" to substitute the ampersand
     * (&) character.
     *
     * Note that you are responsible for masking characters such as ampersand (&)
     * and left-less-than (<) in your output document. As a result, these
     * characters will have to be masked before being assigned to this parameter.
     *
     */
    public string Value {
      get { return _Value;}
      // The handler sets this. The value is used as written, so any ampersand or less-than sign in
      // it must already be escaped.
      set { _Value = value;}
    }

    internal string Charset = null;
    internal string _Entity = null;
    internal string _Value = null;

  }
  /// <summary>
  /// Event data for one response header. There is one event per header line.
  /// </summary>
  public class RestHeaderEventArgs : EventArgs{
    /**
     * A header field (e.g. Server).
     *
     */
    public string Field {
      get { return _Field;}
    }

    /**
     * The value of the field (e.g. Microsoft-IIS/4.0).
     *
     */
    public string Value {
      get { return _Value;}
    }

    internal string Charset = null;
    internal string _Field = null;
    internal string _Value = null;

  }
  /// <summary>
  /// Event data for whitespace that the parser treats as insignificant.
  /// </summary>
  public class RestIgnorableWhitespaceEventArgs : EventArgs{
    /**
     * Represents the space.
     *
     */
    public string Text {
      get { return _Text;}
    }

    internal string Charset = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data for one log entry. LogType is one of Info, Error, RecvHeader, SendHeader or Cookie.
  /// </summary>
  public class RestLogEventArgs : EventArgs{
    /**
     * The event's verbosity level.
     *
     */
    public int LogLevel {
      get { return _LogLevel;}
    }

    /**
     * The log message.
     *
     */
    public string Message {
      get { return _Message;}
    }

    /**
     * The type of message being logged.
     *
     * This specifies the type of log entry being written to the LogEvent.
     * Possible values are:
     * Info
     * Error
     * RecvHeader
     * SendHeader
     * Cookie
     *
     */
    public string LogType {
      get { return _LogType;}
    }

    internal string Charset = null;
    internal int _LogLevel = 0;
    internal string _Message = null;
    internal string _LogType = null;

  }
  /// <summary>
  /// Event data for a meta tag's content.
  /// </summary>
  public class RestMetaEventArgs : EventArgs{
    /**
     * A string containing the content of the meta tag.
     *
     */
    public string Text {
      get { return _Text;}
    }

    internal string Charset = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data for a processing instruction's content.
  /// </summary>
  public class RestPIEventArgs : EventArgs{
    /**
     * A string containing the content of the processing instruction.
     *
     */
    public string Text {
      get { return _Text;}
    }

    internal string Charset = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data for a redirect. The handler decides whether the redirect is followed.
  /// </summary>
  public class RestRedirectEventArgs : EventArgs{
    /**
     * The URL to which redirection will occur.
     *
     */
    public string Location {
      get { return _Location;}
    }

    /**
     * Whether or not to accept the redirect.
     *
     * This can be set from the event to cause redirection to proceed (True) or cancel
     * (False). The default value for this field is the current setting of the
     * FollowRedirect configuration setting.
     *
     */
    public bool Accept {
      get { return _Accept;}
      // The starting value comes from the FollowRedirect setting. Setting this to false cancels
      // the redirect and setting it to true lets it proceed.
      set { _Accept = value;}
    }

    internal string Charset = null;
    internal string _Location = null;
    internal bool _Accept = false;

  }
  /// <summary>
  /// Event data for a cookie received from the server. Optional attributes stay null when they are
  /// absent.
  /// </summary>
  public class RestSetCookieEventArgs : EventArgs{
    /**
     * The cookie name as specified in the cookie string.
     *
     */
    public string Name {
      get { return _Name;}
    }

    /**
     * The cookie value as specified in the cookie string.
     *
     */
    public string Value {
      get { return _Value;}
    }

    /**
     * The cookie expiration as specified in the cookie string (if specified).
     *
     */
    public string Expires {
      get { return _Expires;}
    }

    /**
     * The cookie domain as specified in the cookie string (if specified).
     *
     */
    public string Domain {
      get { return _Domain;}
    }

    /**
     * The cookie path as specified in the cookie string (if specified).
     *
     */
    public string Path {
      get { return _Path;}
    }

    /**
     * Whether or not the cookie is marked as secure.
     *
     */
    public bool Secure {
      get { return _Secure;}
    }

    internal string Charset = null;
    internal string _Name = null;
    internal string _Value = null;
    internal string _Expires = null;
    internal string _Domain = null;
    internal string _Path = null;
    internal bool _Secure = false;

  }
  /// <summary>
  /// Event data for a special section such as a character data block. Text may be split across
  /// several events.
  /// </summary>
  public class RestSpecialSectionEventArgs : EventArgs{
    /**
     * The SectionId being echoed (see table below).
     *
     */
    public string SectionId {
      get { return _SectionId;}
    }

    /**
     * A string containing all the text enclosed within the character data blocks.

Note that CharactersEvent may fire multiple times for a single block of character data. The application must concatenate the Text value of each event to obtain the complete string.
     *
     */
    public string Text {
      get { return _Text;}
    }

    internal string Charset = null;
    internal string _SectionId = null;
    internal string _Text = null;

  }
  /// <summary>
  /// Event data for checking the server certificate. The handler decides whether the certificate is
  /// accepted.
  /// </summary>
  public class RestSSLServerAuthenticationEventArgs : EventArgs{
    /**
     * The certificate to be validated, in Base64 format.
     *
     */
    public byte[] CertEncodedB {
      get { return _CertEncodedB;}
    }
    /// <summary>
    /// This decodes the raw bytes with Charset on every read. No decoded copy is cached.
    /// </summary>
    public string CertEncoded {
      get { return StringConverter.F(CertEncodedB, Charset);}
}

    /**
     * The certificate's subject.
     *
     */
    public string CertSubject {
      get { return _CertSubject;}
    }

    /**
     * The certificate issuer's name.
     *
     */
    public string CertIssuer {
      get { return _CertIssuer;}
    }

    /**
     * A description of the validation result.
     *
     */
    public string Status {
      get { return _Status;}
    }

    /**
     * Whether or not the certificate is accepted. To accept the certificate, set this argument to True. Set this
     * to False if the certificate is not accepted.
     *
     */
    public bool Accept {
      get { return _Accept;}
      // This must be set to true to accept the certificate. It starts false here, but the
      // component may fill in another value before the event is raised.
      set { _Accept = value;}
    }

    internal string Charset = null;
    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;
    internal string _CertIssuer = null;
    internal string _Status = null;
    internal bool _Accept = false;

  }
  /// <summary>
  /// Event data for an SSL status message.
  /// </summary>
  public class RestSSLStatusEventArgs : EventArgs{
    /**
     * The text of the SSL status message.
     *
     */
    public string Message {
      get { return _Message;}
    }

    internal string Charset = null;
    internal string _Message = null;

  }
  /// <summary>
  /// Event data for an opening XML element. It mirrors RestEndElementEventArgs.
  /// </summary>
  public class RestStartElementEventArgs : EventArgs{
    /**
     * The namespace URI of the element being closed.
     *
     * Namespace may be empty if no namespace is associated with the element (e.g. QName may be ns:item so Namespace is empty).
     *
     */
    public string Namespace {
      get { return _Namespace;}
    }

    /**
     * The local name of the element (ex: item).
     *
     */
    public string Element {
      get { return _Element;}
    }

    /**
     * The qualified name of the element (ex: ns:item).
     *
     */
    public string QName {
      get { return _QName;}
    }

    /**
     * True if the element was an empty element, and false otherwise.
     *
     * This is often useful for determining the original form of the document.
     *
     */
    public bool IsEmpty {
      get { return _IsEmpty;}
    }

    internal string Charset = null;
    internal string _Namespace = null;
    internal string _Element = null;
    internal string _QName = null;
    internal bool _IsEmpty = false;

  }
  /// <summary>
  /// Event data for the start of a namespace prefix's scope. An empty Prefix means the default
  /// namespace.
  /// </summary>
  public class RestStartPrefixMappingEventArgs : EventArgs{
    /**
     * The namespace prefix (e.g. ns). This may be empty (e.g. the default namespace).
     *
     */
    public string Prefix {
      get { return _Prefix;}
    }

    /**
     * The namespace URI.
     *
     */
    public string URI {
      get { return _URI;}
    }

    internal string Charset = null;
    internal string _Prefix = null;
    internal string _URI = null;

  }
  /// <summary>
  /// Event data for the start of a body transfer. It uses the same Direction values as the end
  /// event.
  /// </summary>
  public class RestStartTransferEventArgs : EventArgs{
    /**
     * The direction of the data.
     *
     * This parameter indicates whether the resource is being sent to the server
     * or being read from the server.
     * Possible values are:
     *   0 (Output, default) 	The request body is being sent to the server.
     *   1 (Input)          	The response body is being read.
     *
     */
    public int Direction {
      get { return _Direction;}
    }

    internal string Charset = null;
    internal int _Direction = 0;

  }
  /// <summary>
  /// Event data for the response status line, with the version, code and text.
  /// </summary>
  public class RestStatusEventArgs : EventArgs{
    /**
     * A string indicating the highest HTTP version supported by the server.
     *
     * When connecting to a server that supports HTTP 1.1 this value will be
     * "1.1", otherwise it will be "1.0". If the server explicitly returns
     * a non-standard version number, that version number will be returned in HTTPVersion.
     *
     */
    public string HTTPVersion {
      get { return _HTTPVersion;}
    }

    /**
     * The HTTP status code received from the server.
     *
     * StatusCode is the numeric code from the first line of the response.
     * On a successful connection, this will typically be 200.
     * Other common status codes include 301, 305 and 404.
     *
     */
    public int StatusCode {
      get { return _StatusCode;}
    }

    /**
     * The HTTP status description received from the server.
     *
     * Description is the text associated with StatusCode, always
     * on the first line of the server response.
     * If the status code is 200, the description will typically be
     * "OK".
     *
     */
    public string Description {
      get { return _Description;}
    }

    internal string Charset = null;
    internal string _HTTPVersion = null;
    internal int _StatusCode = 0;
    internal string _Description = null;

  }
  /// <summary>
  /// Event data for transfer progress. BytesTransferred is a running total of all bytes moved so
  /// far.
  /// </summary>
  public class RestTransferEventArgs : EventArgs{
    /**
     * The direction of the data.
     *
     * This parameter indicates whether the resource is being sent to the server
     * or being read from the server.
     * Possible values are:
     * 0 (Output, default) 	The request body is being sent to the server.
     * 1 (Input)          	The response body is being read.
     *
     */
    public int Direction {
      get { return _Direction;}
    }

    /**
     * The total number of bytes that have been sent or received.
     *
     */
    public long BytesTransferred {
      get { return _BytesTransferred;}
    }

    /**
     * The percentage of the file that has been transferred.
     *
     */
    public int PercentDone {
      get { return _PercentDone;}
    }

    /**
     * The data being received, or null (Nothing in VB.NET, nil in Delphi) if the data is Sent.
     *
     */
    public byte[] TextB {
      // This returns the stored array itself, so changes made by the handler affect the same
      // bytes.
      get { return _TextB;}
    }
    /**
     * A string containing the data that was read or written.
     *
     * Note: this property will only be valid while in the TransferEvent,
     * it will not be valid while in the ProgressEvent.
     *
     */
    public string Text {
      // This decodes TextB with Charset on each read.
      get { return StringConverter.F(TextB, Charset);}
}

    internal string Charset = null;
    internal int _Direction = 0;
    internal long _BytesTransferred = 0;
    internal int _PercentDone = 0;
    internal byte[] _TextB = null;

  }
}
