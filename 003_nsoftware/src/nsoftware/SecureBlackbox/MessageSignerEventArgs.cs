/*
 * Declares the event argument classes for a message signer, together with the signer's exception
 * type and an empty type editor for the message encryptor. Each argument class exposes its values
 * through properties backed by internal fields, so only code in this assembly can fill them.
 * Handlers can change only a few members: Charset on the intercept args, SignedData,
 * TimestampResponse, SuppressDefault, Accept and Abort.
 */
using Core;
using System;

namespace nsoftware.SecureBlackbox
{

    /// <summary>
    /// Has no members of its own, so all of its behaviour comes from TypeEditorBase. It is hidden
    /// from COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutMessageEncryptorTypeEditor : TypeEditorBase
    {
    }

    /// <summary>
    /// Serializable, with four constructors: an empty one, one taking a message, one taking a
    /// message and an inner exception, and an internal one that wraps an error object.
    /// </summary>
    [Serializable()]
    public class SecureBlackboxMessageSignerException : SecureBlackboxException
    {
        public SecureBlackboxMessageSignerException()
        {
        }

        public SecureBlackboxMessageSignerException(string msg) : base(msg)
        {
        }

        public SecureBlackboxMessageSignerException(string msg, Exception e) : base(msg, e)
        {
        }

        /// <summary>
        /// Internal, so only this assembly can build the exception from a SecureBlackboxErrorBase.
        /// </summary>
        internal SecureBlackboxMessageSignerException(SecureBlackboxErrorBase e) : base(e)
        {
        }
    }

    /// <summary>
    /// A handler can change only Charset here. The operation id, identifier and object are fixed in
    /// internal fields that only this assembly sets.
    /// </summary>
    public class MessageSignerSupercoreInterceptEventArgs : EventArgs
    {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal object _obj;

        public int OpId
        {
            get
            {
                return _opId;
            }
        }

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public object Obj
        {
            get
            {
                return _obj;
            }
        }

        public string Charset
        {
            get
            {
                return _charset;
            }

            set
            {
                _charset = value;
            }
        }
    }

    /// <summary>
    /// Charset is a plain internal field in this class and the classes after it, not a property as
    /// in the intercept args, so handlers cannot read it.
    /// </summary>
    public class MessageSignerErrorEventArgs : EventArgs
    {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode
        {
            get
            {
                return _ErrorCode;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }
    }

    /// <summary>
    /// Handlers read the operation id, hash algorithm, parameters and data as strings, and
    /// SignedData is the only member they can set.
    /// </summary>
    public class MessageSignerExternalSignEventArgs : EventArgs
    {
        internal string Charset;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        internal string _SignedData;

        public string OperationId
        {
            get
            {
                return _OperationId;
            }
        }

        public string HashAlgorithm
        {
            get
            {
                return _HashAlgorithm;
            }
        }

        public string Pars
        {
            get
            {
                return _Pars;
            }
        }

        public string Data
        {
            get
            {
                return _Data;
            }
        }

        public string SignedData
        {
            get
            {
                return _SignedData;
            }

            set
            {
                _SignedData = value;
            }
        }
    }

    /// <summary>
    /// Holds an event id and one parameter string, and neither can be changed by a handler.
    /// </summary>
    public class MessageSignerNotificationEventArgs : EventArgs
    {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;

        public string EventID
        {
            get
            {
                return _EventID;
            }
        }

        public string EventParam
        {
            get
            {
                return _EventParam;
            }
        }
    }

    /// <summary>
    /// TimestampResponse and SuppressDefault are the two members a handler can set.
    /// </summary>
    public class MessageSignerTimestampRequestEventArgs : EventArgs
    {
        internal string Charset;
        internal string _TSA;
        internal string _TimestampRequest;
        internal string _TimestampResponse;
        internal bool _SuppressDefault;

        public string TSA
        {
            get
            {
                return _TSA;
            }
        }

        public string TimestampRequest
        {
            get
            {
                return _TimestampRequest;
            }
        }

        public string TimestampResponse
        {
            get
            {
                return _TimestampResponse;
            }

            set
            {
                _TimestampResponse = value;
            }
        }

        public bool SuppressDefault
        {
            get
            {
                return _SuppressDefault;
            }

            set
            {
                _SuppressDefault = value;
            }
        }
    }

    /// <summary>
    /// Has no settable member, so a handler cannot send anything back through these args.
    /// </summary>
    public class MessageSignerTLSCertNeededEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _CANames;

        public string Host
        {
            get
            {
                return _Host;
            }
        }

        public string CANames
        {
            get
            {
                return _CANames;
            }
        }
    }

    /// <summary>
    /// Accept is the only value a handler can change.
    /// </summary>
    public class MessageSignerTLSCertValidateEventArgs : EventArgs
    {
        internal string Charset;
        internal string _ServerHost;
        internal string _ServerIP;
        internal bool _Accept;

        public string ServerHost
        {
            get
            {
                return _ServerHost;
            }
        }

        public string ServerIP
        {
            get
            {
                return _ServerIP;
            }
        }

        public bool Accept
        {
            get
            {
                return _Accept;
            }

            set
            {
                _Accept = value;
            }
        }
    }

    /// <summary>
    /// ConnectionId returns the internal array itself, so a handler that changes its elements
    /// changes the stored bytes.
    /// </summary>
    public class MessageSignerTLSEstablishedEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _Version;
        internal string _Ciphersuite;
        internal byte[] _ConnectionId;
        internal bool _Abort;

        public string Host
        {
            get
            {
                return _Host;
            }
        }

        public string Version
        {
            get
            {
                return _Version;
            }
        }

        public string Ciphersuite
        {
            get
            {
                return _Ciphersuite;
            }
        }

        public byte[] ConnectionId
        {
            get
            {
                return _ConnectionId;
            }
        }

        public bool Abort
        {
            get
            {
                return _Abort;
            }

            set
            {
                _Abort = value;
            }
        }
    }

    /// <summary>
    /// Abort is the only value a handler can change.
    /// </summary>
    public class MessageSignerTLSHandshakeEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal bool _Abort;

        public string Host
        {
            get
            {
                return _Host;
            }
        }

        public bool Abort
        {
            get
            {
                return _Abort;
            }

            set
            {
                _Abort = value;
            }
        }
    }

    /// <summary>
    /// Carries only the host, which is read-only.
    /// </summary>
    public class MessageSignerTLSShutdownEventArgs : EventArgs
    {
        internal string Charset;
        internal string _Host;

        public string Host
        {
            get
            {
                return _Host;
            }
        }
    }

    /// <summary>
    /// Unlike the other argument classes, it has no Charset field and carries only an error code
    /// and a description.
    /// </summary>
    public class MessageSignerAsyncCompletedEventArgs : EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode
        {
            get
            {
                return _ErrorCode;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
        }
    }
}
