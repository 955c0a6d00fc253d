/*
 * Event argument classes for the SMTP client, one per event, each holding that event's data.
 * Fields are internal, so only code in this assembly fills them in, while handlers read them
 * through public getters. A few properties also have setters (Charset on the intercept args,
 * TryAgain, SignedData, Cancel, Accept, Abort), and these are the only way a handler can write a
 * value into the object it was handed. Apart from the intercept args, Charset is a bare internal
 * field with no public property, and the async-completed args have no Charset at all.
 */
using System;

namespace nsoftware.SecureBlackbox
{
using Core;

    public class SMTPClientSupercoreInterceptEventArgs:System.EventArgs
    {
        internal string _charset;
        
        internal int _opId;
        internal string _id;
        /// <summary>
        /// Held as object with no type check, so a handler must cast it to whatever was stored, and
        /// it is null if nothing was.
        /// </summary>
        internal object _obj;

        /* properties */
        public int OpId
        {
            get{return _opId;}
        }

        public string Id
        {
            get{return _id;}
        }

        public object Obj
        {
            get{return _obj;}
        }

        public string Charset
        {
            get {return _charset;}
            // Stores any value, null included, without checking it.
            set
            {
                _charset = value;
            }
        }
    }

    public class SMTPClientAuthFailedEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Auth;
        internal int _ErrorCode;
        internal string _ErrorMessage;
        internal string _ServerReply;
        /// <summary>
        /// Starts false, the bool default, unless assembly code sets it first; a value a handler
        /// writes stays on this args object after the handler returns.
        /// </summary>
        internal bool _TryAgain;

        /* properties */
        public string Auth
        {
            get{return _Auth;}
        }

        public int ErrorCode
        {
            get{return _ErrorCode;}
        }

        public string ErrorMessage
        {
            get{return _ErrorMessage;}
        }

        public string ServerReply
        {
            get{return _ServerReply;}
        }

        public bool TryAgain
        {
            get{return _TryAgain;}
            set
            {
                _TryAgain = value;
            }
        }
    }

    public class SMTPClientAuthStartEventArgs:System.EventArgs
    {
        internal string Charset;
        /// <summary>
        /// Held as one string rather than a list, so splitting it into separate entries is left to
        /// the handler.
        /// </summary>
        internal string _UsableAuths;

        /* properties */
        public string UsableAuths
        {
            get{return _UsableAuths;}
        }
    }

    public class SMTPClientAuthSucceededEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Auth;

        /* properties */
        public string Auth
        {
            get{return _Auth;}
        }
    }

    public class SMTPClientCommandEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Cmd;

        /* properties */
        public string Cmd
        {
            get{return _Cmd;}
        }
    }

    public class SMTPClientCommandDataEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Cmd;
        internal string _Data;

        /* properties */
        public string Cmd
        {
            get{return _Cmd;}
        }

        public string Data
        {
            get{return _Data;}
        }
    }

    public class SMTPClientCommandReplyEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Cmd;
        internal string _Reply;

        /* properties */
        public string Cmd
        {
            get{return _Cmd;}
        }

        public string Reply
        {
            get{return _Reply;}
        }
    }

    public class SMTPClientErrorEventArgs:System.EventArgs
    {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;

        /* properties */
        public int ErrorCode
        {
            get{return _ErrorCode;}
        }

        public string Description
        {
            get{return _Description;}
        }
    }

    public class SMTPClientExternalSignEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _OperationId;
        internal string _HashAlgorithm;
        internal string _Pars;
        internal string _Data;
        /// <summary>
        /// The other four fields are read-only to handlers, so SignedData is the one value a
        /// handler can put back on this object.
        /// </summary>
        internal string _SignedData;

        /* properties */
        public string OperationId
        {
            get{return _OperationId;}
        }

        public string HashAlgorithm
        {
            get{return _HashAlgorithm;}
        }

        public string Pars
        {
            get{return _Pars;}
        }

        public string Data
        {
            get{return _Data;}
        }

        public string SignedData
        {
            get{return _SignedData;}
            set
            {
                _SignedData = value;
            }
        }
    }

    public class SMTPClientNotificationEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;

        /* properties */
        public string EventID
        {
            get{return _EventID;}
        }

        public string EventParam
        {
            get{return _EventParam;}
        }
    }

    public class SMTPClientProgressEventArgs:System.EventArgs
    {
        internal string Charset;
        /// <summary>
        /// Both counts are long, so values past int.MaxValue (about 2.1 billion) fit; neither is
        /// bounded here, so a handler computing a percentage, such as Current 500 over Total 2000
        /// giving 25, should guard against Total being 0.
        /// </summary>
        internal long _Total;
        internal long _Current;
        internal bool _Cancel;

        /* properties */
        public long Total
        {
            get{return _Total;}
        }

        public long Current
        {
            get{return _Current;}
        }

        /// <summary>
        /// Starts false unless assembly code set it; setting it true leaves that value on the
        /// shared args object.
        /// </summary>
        public bool Cancel
        {
            get{return _Cancel;}
            set
            {
                _Cancel = value;
            }
        }
    }

    public class SMTPClientTLSCertNeededEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _CANames;

        /* properties */
        public string Host
        {
            get{return _Host;}
        }

        public string CANames
        {
            get{return _CANames;}
        }
    }

    public class SMTPClientTLSCertValidateEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _ServerHost;
        internal string _ServerIP;
        /// <summary>
        /// Holds whatever assembly code stored, or false if nothing did, so a handler that never
        /// touches Accept leaves that value in place.
        /// </summary>
        internal bool _Accept;

        /* properties */
        public string ServerHost
        {
            get{return _ServerHost;}
        }

        public string ServerIP
        {
            get{return _ServerIP;}
        }

        public bool Accept
        {
            get{return _Accept;}
            set
            {
                _Accept = value;
            }
        }
    }

    public class SMTPClientTLSEstablishedEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _Version;
        internal string _Ciphersuite;
        /// <summary>
        /// The getter returns this same array, not a copy, so a handler that writes into it changes
        /// the field's contents; it is null if never set.
        /// </summary>
        internal byte[] _ConnectionId;
        internal bool _Abort;

        /* properties */
        public string Host
        {
            get{return _Host;}
        }

        public string Version
        {
            get{return _Version;}
        }

        public string Ciphersuite
        {
            get{return _Ciphersuite;}
        }

        public byte[] ConnectionId
        {
            get{return _ConnectionId;}
        }

        /// <summary>
        /// Writable like the handshake args' Abort; a handler's value remains on this object once
        /// the handler returns.
        /// </summary>
        public bool Abort
        {
            get{return _Abort;}
            set
            {
                _Abort = value;
            }
        }
    }

    public class SMTPClientTLSHandshakeEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal bool _Abort;

        /* properties */
        public string Host
        {
            get{return _Host;}
        }

        public bool Abort
        {
            get{return _Abort;}
            set
            {
                _Abort = value;
            }
        }
    }

    /// <summary>
    /// Host and Hint are read-only and there is no setter at all, so a handler outside this
    /// assembly cannot change anything on these args.
    /// </summary>
    public class SMTPClientTLSPSKEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Host;
        internal string _Hint;

        /* properties */
        public string Host
        {
            get{return _Host;}
        }

        public string Hint
        {
            get{return _Hint;}
        }
    }

    public class SMTPClientTLSShutdownEventArgs:System.EventArgs
    {
        internal string Charset;
        internal string _Host;

        /* properties */
        public string Host
        {
            get{return _Host;}
        }
    }

    /// <summary>
    /// ErrorCode reads 0 and Description null until assembly code sets them, so a handler sees
    /// those defaults if nothing was filled in.
    /// </summary>
    public class SMTPClientAsyncCompletedEventArgs:System.EventArgs
    {
        internal int _ErrorCode;
        internal string _Description;

        /* properties */
        public int ErrorCode
        {
            get{return _ErrorCode;}
        }

        public string Description
        {
            get{return _Description;}
        }
    }

}
