/*
 * Declares a handler delegate and an argument class for each of the eight events that Htmlmailer
 * raises. Htmlmailer builds each argument object with the internal parameterless constructor and
 * writes the internal backing fields directly. Before it invokes handlers, it also sets Charset
 * from its message builder. The public constructors let other code build the same objects in one
 * call. Handlers get read-only values, except for the writable Accept on SSL server authentication
 * arguments, and byte payloads are stored raw and turned into strings only when read.
 */
using System;
using System.ComponentModel;
using FtpClient;
namespace nsoftware.@async.GardeLia {
    /// <summary>
    /// Each delegate takes the sender first and then the matching argument class defined further
    /// down.
    /// </summary>
    public delegate void HtmlmailerConnectionStatusEventHandler(object sender, HtmlmailerConnectionStatusEventArgs e);

    public delegate void HtmlmailerEndTransferEventHandler(object sender, HtmlmailerEndTransferEventArgs e);

    public delegate void HtmlmailerErrorEventHandler(object sender, HtmlmailerErrorEventArgs e);

    public delegate void HtmlmailerPITrailEventHandler(object sender, HtmlmailerPITrailEventArgs e);

    public delegate void HtmlmailerSSLServerAuthenticationEventHandler(object sender, HtmlmailerSSLServerAuthenticationEventArgs e);

    public delegate void HtmlmailerSSLStatusEventHandler(object sender, HtmlmailerSSLStatusEventArgs e);

    public delegate void HtmlmailerStartTransferEventHandler(object sender, HtmlmailerStartTransferEventArgs e);

    public delegate void HtmlmailerTransferEventHandler(object sender, HtmlmailerTransferEventArgs e);

    public class HtmlmailerConnectionStatusEventArgs : System.EventArgs {
        /// <summary>
        /// Used by FireConnectionStatus, which then fills the fields one at a time rather than
        /// through the public constructor.
        /// </summary>
        internal HtmlmailerConnectionStatusEventArgs() {
        }
        public HtmlmailerConnectionStatusEventArgs(string charset, string connectionEvent, int statusCode, string description) {
            this._Charset = charset;
            this._ConnectionEvent = connectionEvent;
            this._StatusCode = statusCode;
            this._Description = description;
        }
        internal string _Charset;
        /// <summary>
        /// The setter is internal, so only code in this assembly can change the charset; handlers
        /// can only read it.
        /// </summary>
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal string _ConnectionEvent;
        /// <summary>
        /// The backing fields are internal and the public properties have getters only, so a
        /// handler cannot change what other handlers of the same event see.
        /// </summary>
        public string ConnectionEvent { get { return _ConnectionEvent; } }
        internal int _StatusCode;
        public int StatusCode { get { return _StatusCode; } }
        internal string _Description;
        public string Description { get { return _Description; } }
    }

    public class HtmlmailerEndTransferEventArgs : System.EventArgs {
        internal HtmlmailerEndTransferEventArgs() {
        }
        public HtmlmailerEndTransferEventArgs(string charset, int direction) {
            this._Charset = charset;
            this._Direction = direction;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal int _Direction;
        public int Direction { get { return _Direction; } }
    }

    /// <summary>
    /// Built in two places: FireError, and ReportEventError, which copies the code and description
    /// from an EngineException thrown by another event's handler.
    /// </summary>
    public class HtmlmailerErrorEventArgs : System.EventArgs {
        internal HtmlmailerErrorEventArgs() {
        }
        public HtmlmailerErrorEventArgs(string charset, int errorCode, string description) {
            this._Charset = charset;
            this._ErrorCode = errorCode;
            this._Description = description;
        }
        internal string _Charset;
        /// <summary>
        /// ReportEventError never assigns Charset, so error arguments that report a failing handler
        /// carry a null Charset.
        /// </summary>
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal int _ErrorCode;
        public int ErrorCode { get { return _ErrorCode; } }
        internal string _Description;
        public string Description { get { return _Description; } }
    }

    public class HtmlmailerPITrailEventArgs : System.EventArgs {
        internal HtmlmailerPITrailEventArgs() {
        }
        public HtmlmailerPITrailEventArgs(string charset, int direction, string message) {
            this._Charset = charset;
            this._Direction = direction;
            this._Message = message;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal int _Direction;
        public int Direction { get { return _Direction; } }
        internal string _Message;
        public string Message { get { return _Message; } }
    }

    public class HtmlmailerSSLServerAuthenticationEventArgs : System.EventArgs {
        internal HtmlmailerSSLServerAuthenticationEventArgs() {
        }
        /// <summary>
        /// Takes accept as a single bool, while FireSSLServerAuthentication passes the flag through
        /// the first element of a bool array.
        /// </summary>
        public HtmlmailerSSLServerAuthenticationEventArgs(string charset, byte[] certEncoded, string certSubject, string certIssuer, string status, bool accept) {
            this._Charset = charset;
            this._CertEncodedB = certEncoded;
            this._CertSubject = certSubject;
            this._CertIssuer = certIssuer;
            this._Status = status;
            this._Accept = accept;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        /// <summary>
        /// The certificate is kept as raw bytes; CertEncoded converts them on each read and does
        /// not cache the result.
        /// </summary>
        internal byte[] _CertEncodedB;
        public string CertEncoded {
            get {
                // A null byte array gives a null string instead of being passed on to ibc.f.
                if (_CertEncodedB == null)
                    return null;
                return ibc.f(_CertEncodedB);
            }
        }
        internal string _CertSubject;
        public string CertSubject { get { return _CertSubject; } }
        internal string _CertIssuer;
        public string CertIssuer { get { return _CertIssuer; } }
        internal string _Status;
        public string Status { get { return _Status; } }
        internal bool _Accept;
        /// <summary>
        /// This is the only writable property in these classes. FireSSLServerAuthentication copies
        /// accept[0] into it before the handlers run and copies it back afterwards. If a handler
        /// throws, the catch block finishes first, so any value set before the exception still
        /// reaches the caller.
        /// </summary>
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
    }

    public class HtmlmailerSSLStatusEventArgs : System.EventArgs {
        internal HtmlmailerSSLStatusEventArgs() {
        }
        public HtmlmailerSSLStatusEventArgs(string charset, string message) {
            this._Charset = charset;
            this._Message = message;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal string _Message;
        public string Message { get { return _Message; } }
    }

    public class HtmlmailerStartTransferEventArgs : System.EventArgs {
        internal HtmlmailerStartTransferEventArgs() {
        }
        public HtmlmailerStartTransferEventArgs(string charset, int direction) {
            this._Charset = charset;
            this._Direction = direction;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal int _Direction;
        public int Direction { get { return _Direction; } }
    }

    public class HtmlmailerTransferEventArgs : System.EventArgs {
        internal HtmlmailerTransferEventArgs() {
        }
        public HtmlmailerTransferEventArgs(string charset, int direction, long bytesTransferred, int percentDone, byte[] text) {
            this._Charset = charset;
            this._Direction = direction;
            this._BytesTransferred = bytesTransferred;
            this._PercentDone = percentDone;
            this._TextB = text;
        }
        internal string _Charset;
        public string Charset { get { return _Charset; } internal set { _Charset = value; } }
        internal int _Direction;
        public int Direction { get { return _Direction; } }
        /// <summary>
        /// BytesTransferred is a long, unlike the other numeric fields, so byte counts above the
        /// int range are not truncated.
        /// </summary>
        internal long _BytesTransferred;
        public long BytesTransferred { get { return _BytesTransferred; } }
        internal int _PercentDone;
        public int PercentDone { get { return _PercentDone; } }
        /// <summary>
        /// Like the certificate bytes, the transferred chunk is held unconverted and turned into a
        /// string only when Text is read.
        /// </summary>
        internal byte[] _TextB;
        public string Text {
            get {
                // Returns null when there are no bytes, so a handler has to check for null before
                // using Text.
                if (_TextB == null)
                    return null;
                return ibc.f(_TextB);
            }
        }
    }

}
