/*
 * Defines the argument objects passed to handlers of the REST-prefixed events, covering parse
 * callbacks, status, redirects, cookies, certificate checks, transfers and logging. Each class
 * keeps its data in internal fields, which only code in this assembly can assign, and exposes them
 * to handlers through read-only public properties. The redirect and server-authentication classes
 * also expose a writable Accept flag, so a handler's decision is carried back in the same object.
 * Byte-array payloads get a companion string property that is computed on every read from the
 * bytes and the instance's Charset field.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using Asn1Support;
namespace nsoftware.IPWorks {
    public class RESTIgnorableWhitespaceEventArgs : EventArgs {
        /// <summary>
        /// Internal, so only code in this assembly can set it; the text conversions in the
        /// server-authentication and transfer classes are the only shown members that read their
        /// own Charset.
        /// </summary>
        internal string Charset;
        #region Properties

        internal string _Text;
        public string Text { get { return _Text; } }

        #endregion
    }

    public class RESTLogEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal int _LogLevel;
        public int LogLevel { get { return _LogLevel; } }
        internal string _Message;
        public string Message { get { return _Message; } }
        internal string _LogType;
        public string LogType { get { return _LogType; } }

        #endregion
    }

    public class RESTMetaEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Text;
        public string Text { get { return _Text; } }

        #endregion
    }

    public class RESTPIEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Text;
        public string Text { get { return _Text; } }

        #endregion
    }

    public class RESTRedirectEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        /// <summary>
        /// Read-only to the handler; Accept below is the only member of this class a handler can
        /// change.
        /// </summary>
        internal string _Location;
        public string Location { get { return _Location; } }
        /// <summary>
        /// Accept has a setter, unlike most properties here: a handler's answer is written into
        /// _Accept on this instance, where it stays for code holding the same object to read after
        /// the handler returns.
        /// </summary>
        internal bool _Accept;
        public bool Accept { get { return _Accept; } set { _Accept = value; } }

        #endregion
    }

    public class RESTSetCookieEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Name;
        public string Name { get { return _Name; } }
        internal string _Value;
        public string Value { get { return _Value; } }
        internal string _Expires;
        public string Expires { get { return _Expires; } }
        internal string _Domain;
        public string Domain { get { return _Domain; } }
        internal string _Path;
        public string Path { get { return _Path; } }
        internal bool _Secure;
        public bool Secure { get { return _Secure; } }

        #endregion
    }

    public class RESTSpecialSectionEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _SectionId;
        public string SectionId { get { return _SectionId; } }
        internal string _Text;
        public string Text { get { return _Text; } }

        #endregion
    }

    public class RESTSSLServerAuthenticationEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        /// <summary>
        /// The raw certificate bytes are returned as stored, with no copy made by this getter, so a
        /// caller holding the array sees whatever is in _CertEncodedB.
        /// </summary>
        internal byte[] _CertEncodedB;
        public byte[] CertEncodedB { get { return _CertEncodedB; } }
        /// <summary>
        /// Not stored: each read calls ToText with the current bytes and this instance's Charset,
        /// so the text always follows whatever those two fields hold at that moment.
        /// </summary>
        public string CertEncoded => Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset);
        internal string _CertSubject;
        public string CertSubject { get { return _CertSubject; } }
        internal string _CertIssuer;
        public string CertIssuer { get { return _CertIssuer; } }
        internal string _Status;
        public string Status { get { return _Status; } }
        /// <summary>
        /// Writable for the same reason as in the redirect arguments: the handler records its
        /// verdict on the presented certificate in _Accept.
        /// </summary>
        internal bool _Accept;
        public bool Accept { get { return _Accept; } set { _Accept = value; } }

        #endregion
    }

    public class RESTSSLStatusEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Message;
        public string Message { get { return _Message; } }

        #endregion
    }

    public class RESTStartElementEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Namespace;
        public string Namespace { get { return _Namespace; } }
        internal string _Element;
        public string Element { get { return _Element; } }
        internal string _QName;
        public string QName { get { return _QName; } }
        internal bool _IsEmpty;
        public bool IsEmpty { get { return _IsEmpty; } }

        #endregion
    }

    public class RESTStartPrefixMappingEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _Prefix;
        public string Prefix { get { return _Prefix; } }
        internal string _URI;
        public string URI { get { return _URI; } }

        #endregion
    }

    public class RESTStartTransferEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal int _Direction;
        public int Direction { get { return _Direction; } }

        #endregion
    }

    public class RESTStatusEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal string _HTTPVersion;
        public string HTTPVersion { get { return _HTTPVersion; } }
        internal int _StatusCode;
        public int StatusCode { get { return _StatusCode; } }
        internal string _Description;
        public string Description { get { return _Description; } }

        #endregion
    }

    public class RESTTransferEventArgs : EventArgs {
        internal string Charset;
        #region Properties

        internal int _Direction;
        public int Direction { get { return _Direction; } }
        /// <summary>
        /// A long, so the byte count can go past the int range that the other numeric fields here
        /// use.
        /// </summary>
        internal long _BytesTransferred;
        public long BytesTransferred { get { return _BytesTransferred; } }
        internal int _PercentDone;
        public int PercentDone { get { return _PercentDone; } }
        /// <summary>
        /// The transfer payload is held as bytes, and Text below converts it only when it is read.
        /// </summary>
        internal byte[] _TextB;
        public byte[] TextB { get { return _TextB; } }
        /// <summary>
        /// Built the same way as CertEncoded, from TextB and Charset on every access, so handlers
        /// that need the exact bytes should read TextB instead.
        /// </summary>
        public string Text => Asn1Support.EncodingHelper.ToText(TextB, Charset);

        #endregion
    }
}
