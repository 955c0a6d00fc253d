/*
 * Declares the exception type and event-argument classes of an authenticator component. Each
 * argument class keeps its data in internal fields, so only code in this assembly fills them, and
 * exposes that data through properties. Most properties are read-only, while a few have setters
 * that a handler can assign. Every class also carries a charset, kept as an internal field in all
 * classes except the intercept arguments, where Charset is a public read-write property.
 */
namespace nsoftware.SecureBlackbox
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;


    [Serializable]
    public class SecureBlackboxAuthenticatorException : SecureBlackboxException
    {
        public SecureBlackboxAuthenticatorException()
            : base()
        {
        }

        public SecureBlackboxAuthenticatorException(string msg)
            : base(msg)
        {
        }

        public SecureBlackboxAuthenticatorException(string msg, Exception e)
            : base(msg, e)
        {
        }

        internal SecureBlackboxAuthenticatorException(Core.SecureBlackboxException2 e)
            : base(e)
        {
        }
    }

    /// <summary>
    /// Carries an operation number, an identifier and an untyped object, none of which a handler
    /// can change; only Charset is writable.
    /// </summary>
    public class AuthenticatorSupercoreInterceptEventArgs : EventArgs
    {
        /// <summary>
        /// Backs the public Charset property; the other argument classes keep Charset as a plain
        /// internal field instead.
        /// </summary>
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
    /// AuthRes and RemainingAuthMethods have setters, so a handler can replace the result and the
    /// remaining method list; UserID and AuthMethod stay fixed.
    /// </summary>
    public class AuthenticatorAuthAttemptResultEventArgs : EventArgs
    {
        internal string Charset;
        internal string _UserID;
        internal string _AuthMethod;
        internal int _AuthRes;
        internal string _RemainingAuthMethods;

        public string UserID
        {
            get
            {
                return _UserID;
            }
        }

        public string AuthMethod
        {
            get
            {
                return _AuthMethod;
            }
        }

        public int AuthRes
        {
            get
            {
                return _AuthRes;
            }
            set
            {
                _AuthRes = value;
            }
        }

        public string RemainingAuthMethods
        {
            get
            {
                return _RemainingAuthMethods;
            }
            set
            {
                _RemainingAuthMethods = value;
            }
        }
    }

    /// <summary>
    /// All properties are read-only here, unlike the result arguments for the same attempt.
    /// </summary>
    public class AuthenticatorAuthAttemptStartEventArgs : EventArgs
    {
        internal string Charset;
        internal string _UserID;
        internal string _AuthMethod;
        internal string _RemainingAuthMethods;

        public string UserID
        {
            get
            {
                return _UserID;
            }
        }

        public string AuthMethod
        {
            get
            {
                return _AuthMethod;
            }
        }

        public string RemainingAuthMethods
        {
            get
            {
                return _RemainingAuthMethods;
            }
        }
    }

    /// <summary>
    /// A handler can reassign AuthMethods but not UserID.
    /// </summary>
    public class AuthenticatorAuthStartEventArgs : EventArgs
    {
        internal string Charset;
        internal string _UserID;
        internal string _AuthMethods;

        public string UserID
        {
            get
            {
                return _UserID;
            }
        }

        public string AuthMethods
        {
            get
            {
                return _AuthMethods;
            }
            set
            {
                _AuthMethods = value;
            }
        }
    }

    /// <summary>
    /// Valid is the only settable property; the user, method, token and method data are read-only.
    /// </summary>
    public class AuthenticatorAuthVerifyEventArgs : EventArgs
    {
        internal string Charset;
        internal string _UserID;
        internal string _AuthMethod;
        internal string _AuthToken;
        internal string _AuthMethodData;
        internal bool _Valid;

        public string UserID
        {
            get
            {
                return _UserID;
            }
        }

        public string AuthMethod
        {
            get
            {
                return _AuthMethod;
            }
        }

        public string AuthToken
        {
            get
            {
                return _AuthToken;
            }
        }

        public string AuthMethodData
        {
            get
            {
                return _AuthMethodData;
            }
        }

        public bool Valid
        {
            get
            {
                return _Valid;
            }
            set
            {
                _Valid = value;
            }
        }
    }

    /// <summary>
    /// AuthMethodPars and AuthMethodData both have setters; UserID and AuthMethod are read-only.
    /// </summary>
    public class AuthenticatorCustomAuthStartEventArgs : EventArgs
    {
        internal string Charset;
        internal string _UserID;
        internal string _AuthMethod;
        internal string _AuthMethodPars;
        internal string _AuthMethodData;

        public string UserID
        {
            get
            {
                return _UserID;
            }
        }

        public string AuthMethod
        {
            get
            {
                return _AuthMethod;
            }
        }

        public string AuthMethodPars
        {
            get
            {
                return _AuthMethodPars;
            }
            set
            {
                _AuthMethodPars = value;
            }
        }

        public string AuthMethodData
        {
            get
            {
                return _AuthMethodData;
            }
            set
            {
                _AuthMethodData = value;
            }
        }
    }

    /// <summary>
    /// Reports an error as a numeric code plus a text description, both read-only.
    /// </summary>
    public class AuthenticatorErrorEventArgs : EventArgs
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
    /// Carries an event identifier and one parameter string, both read-only.
    /// </summary>
    public class AuthenticatorNotificationEventArgs : EventArgs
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
}
