/*
 * Defines the message encryptor's exception type and its event-argument classes. The exception
 * type provides the standard constructors plus an internal one that wraps a
 * SecureBlackboxException2. Each argument class exposes read-only values that are filled through
 * internal fields.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox
{
	[Serializable]
	public class SecureBlackboxMessageEncryptorException : SecureBlackboxException
	{
		public SecureBlackboxMessageEncryptorException() : base()
		{
		}

		public SecureBlackboxMessageEncryptorException(string msg) : base(msg)
		{
		}

		public SecureBlackboxMessageEncryptorException(string msg, Exception e) : base(msg, e)
		{
		}

		internal SecureBlackboxMessageEncryptorException(SecureBlackboxException2 e) : base(e)
		{
		}
	}

	/// <summary>
	/// Only Charset can be set from outside; OpId, Id and Obj are read-only to callers.
	/// </summary>
	public class MessageEncryptorSupercoreInterceptEventArgs : System.EventArgs
	{
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId { 
            get { return _opId; }
        }

		public string Id { 
            get { return _id; }
        }

		public object Obj {
            get { return _obj; }
        }

		public string Charset {
            get { return _charset; }
            set { _charset = value; }
        }
	}

	/// <summary>
	/// Reports an error code with its description; both values are set internally.
	/// </summary>
	public class MessageEncryptorErrorEventArgs : System.EventArgs 
	{
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { 
            get { return _ErrorCode; }
        }
		public string Description { 
            get { return _Description; }
        }
	}

	/// <summary>
	/// Carries an event ID and its parameter as text, in the same form as the decryptor's
	/// "Progress" notification.
	/// </summary>
	public class MessageEncryptorNotificationEventArgs : System.EventArgs 
	{
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID { 
            get { return _EventID; }
        }
		public string EventParam { 
            get { return _EventParam; }
        }
	} 
	/// <summary>
	/// Holds the completion result as an error code and description, both read-only to callers.
	/// </summary>
	public class MessageEncryptorAsyncCompletedEventArgs : System.EventArgs 
	{
        internal int _ErrorCode;
        internal string _Description;

        public int ErrorCode {
            get { return _ErrorCode; }
        }

        public string Description {
            get { return _Description; }
        }
    }
}
