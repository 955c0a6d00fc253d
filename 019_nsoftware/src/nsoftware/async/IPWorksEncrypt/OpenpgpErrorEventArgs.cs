/*
 * Event argument classes that carry data to handlers of the OpenPGP component's error, passphrase,
 * progress, recipient, signature, status and verification events. Each public property reads an
 * internal field that code in the same assembly fills in before the event is raised. Only
 * Passphrase and IsEOF have setters, so these are the only values a handler can pass back.
 */
using System;

namespace nsoftware.async.IPWorksEncrypt {
    public class OpenpgpErrorEventArgs : EventArgs {
        /// <summary>
        /// Charset is internal, and no member of these classes reads it.
        /// </summary>
        internal String Charset = null;

        public int ErrorCode { get { return _ErrorCode; } }
         internal int _ErrorCode = 0;
        public string Description { get { return _Description; } }
         internal string _Description = null;
    }

    public class OpenpgpKeyPassphraseEventArgs : EventArgs {
        internal String Charset = null;

        public string UserId { get { return _UserId; } }
         internal string _UserId = null;
        public string KeyId { get { return _KeyId; } }
         internal string _KeyId = null;
        /// <summary>
        /// Starts null; a handler can assign the passphrase for the key named by UserId and KeyId.
        /// </summary>
        public string Passphrase {
            get { return _Passphrase; }
            set { _Passphrase = value;}
        }
         internal string _Passphrase = null;
    }

    public class OpenpgpProgressEventArgs : EventArgs {
        internal String Charset = null;

        public long BytesProcessed { get { return _BytesProcessed; } }
         internal long _BytesProcessed = 0;
        public int PercentProcessed { get { return _PercentProcessed; } }
         internal int _PercentProcessed = 0;
        public int Operation { get { return _Operation; } }
         internal int _Operation = 0;
        /// <summary>
        /// Unlike the other progress values, IsEOF can be changed by the handler; it starts false.
        /// </summary>
        public bool IsEOF {
            get { return _IsEOF; }
            set { _IsEOF = value;}
        }
         internal bool _IsEOF = false;
    }

    public class OpenpgpRecipientInfoEventArgs : EventArgs {
        internal String Charset = null;

        /// <summary>
        /// KeyId and PublicKeyAlgorithm are null until the assembly sets them.
        /// </summary>
        public string KeyId { get { return _KeyId; } }
         internal string _KeyId = null;
        public string PublicKeyAlgorithm { get { return _PublicKeyAlgorithm; } }
         internal string _PublicKeyAlgorithm = null;
    }

    public class OpenpgpSignatureInfoEventArgs : EventArgs {
        internal String Charset = null;

        public string KeyId { get { return _KeyId; } }
         internal string _KeyId = null;
        public string SigningAlgorithm { get { return _SigningAlgorithm; } }
         internal string _SigningAlgorithm = null;
        public string PublicKeyAlgorithm { get { return _PublicKeyAlgorithm; } }
         internal string _PublicKeyAlgorithm = null;
    }

    public class OpenpgpStatusEventArgs : EventArgs {
        internal String Charset = null;

        public string Message { get { return _Message; } }
         internal string _Message = null;
    }

    public class OpenpgpVerificationStatusEventArgs : EventArgs {
        internal String Charset = null;

        public string KeyId { get { return _KeyId; } }
         internal string _KeyId = null;
        /// <summary>
        /// Status is an integer code whose meanings are not defined here; it reads 0 unless set
        /// internally.
        /// </summary>
        public int Status { get { return _Status; } }
         internal int _Status = 0;
    }
}
