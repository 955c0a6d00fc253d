/*
 * Event argument classes for the office decryptor's intercept, password-needed, error,
 * notification and async-completed events. Values reach them through internal fields set by
 * whatever raises the event, and most properties are read-only to handlers. The intercept's
 * Charset and CancelDecryption have setters, so a handler's value can be read back after the event
 * returns.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class OfficeDecryptorSupercoreInterceptEventArgs : EventArgs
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

		public OfficeDecryptorSupercoreInterceptEventArgs() { }
	}

	public class OfficeDecryptorDecryptionPasswordNeededEventArgs : EventArgs
	{
		internal string Charset;

		internal bool _CancelDecryption;

		/// <summary>
		/// Writable so the value a handler sets can be read back by the code that raised the event.
		/// </summary>
		public bool CancelDecryption
		{
			get
			{
				return _CancelDecryption;
			}
			set
			{
				_CancelDecryption = value;
			}
		}

		public OfficeDecryptorDecryptionPasswordNeededEventArgs() { }
	}

	public class OfficeDecryptorErrorEventArgs : EventArgs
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

		public OfficeDecryptorErrorEventArgs() { }
	}

	public class OfficeDecryptorNotificationEventArgs : EventArgs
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

		public OfficeDecryptorNotificationEventArgs() { }
	}

	/// <summary>
	/// Reports how an asynchronous operation ended, as an error code and a description.
	/// </summary>
	public class OfficeDecryptorAsyncCompletedEventArgs : EventArgs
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

		public OfficeDecryptorAsyncCompletedEventArgs() { }
	}
}
