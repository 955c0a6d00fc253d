/*
 * Carries symmetric-crypto results to callers through an exception type for failures and EventArgs
 * classes. Code inside the assembly fills their fields through internal members, while handlers
 * can only read most of the values. Progress Cancel and Intercept Charset are the only writable
 * members, so a handler can pass a value back through the same object it received.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// ComVisible(false) keeps this editor out of COM type exposure even when the assembly is
    /// visible to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutSSHKeyManagerTypeEditor : TypeEditorBase {
        public AboutSSHKeyManagerTypeEditor() { }
    }

    [Serializable]
    public class SecureBlackboxSymmetricCryptoException : SecureBlackboxException {
        public SecureBlackboxSymmetricCryptoException() { }
        public SecureBlackboxSymmetricCryptoException(string msg) : base(msg) { }
        public SecureBlackboxSymmetricCryptoException(string msg, Exception e) : base(msg, e) { }
        /// <summary>
        /// Because this constructor is internal, only code in this assembly can wrap a
        /// SecureBlackboxException2 in this type.
        /// </summary>
        internal SecureBlackboxSymmetricCryptoException(SecureBlackboxException2 e) : base(e) { }
    }
    public class SymmetricCryptoSupercoreInterceptEventArgs : EventArgs {
        /// <summary>
        /// Unlike the other argument classes, this one gives charset a public setter, so a handler
        /// may change it.
        /// </summary>
        internal string _charset; 
        internal int _opId;
        internal string _id;
        internal object _obj;
        public int OpId { get { return _opId; }}
        public string Id { get { return _id;} }
        public object Obj { get { return _obj;} }
        public string Charset {
            get { return _charset; }
            set { _charset = value; } 
        }
    }

    public class SymmetricCryptoErrorEventArgs : EventArgs {
        /// <summary>
        /// Charset stays internal here, so handlers cannot see it.
        /// </summary>
        internal string Charset; 
        internal int _ErrorCode;
        internal string _Description;
        public int ErrorCode { get { return _ErrorCode;} }
        public string Description { get { return _Description;} }
    }

    public class SymmetricCryptoNotificationEventArgs : EventArgs {
        internal string Charset; 
        internal string _EventID;
        internal string _EventParam;
        public string EventID { get { return _EventID;} }
        public string EventParam { get { return _EventParam;} }
    }

    public class SymmetricCryptoProgressEventArgs : EventArgs {
        internal string Charset;
        internal long _Total;
        internal long _Current;
        /// <summary>
        /// A new object starts with this set to false, and handlers write it through Cancel.
        /// </summary>
        internal bool _Cancel;
        public long Total { get { return _Total;} }
        public long Current { get { return _Current;} }
        public bool Cancel {
            get { return _Cancel; }
            set { _Cancel = value; } 
        }
    }

    /// <summary>
    /// Unlike the other event argument classes, this one has no charset field.
    /// </summary>
    public class SymmetricCryptoAsyncCompletedEventArgs : EventArgs {
        internal int _ErrorCode;
        internal string _Description;
        public int ErrorCode { get { return _ErrorCode;} }
        public string Description { get { return _Description;} }
    }
}
