using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox

{
	/// <summary>
    /// Thrown in case of SecureBlackbox errors.
	/// </summary>

	[Serializable()]
	public class SecureBlackboxCryptoKeyManagerException : SecureBlackboxException
	{

		#region Constructors and destructors

		/// <summary>
		/// Constructs a new exception instance. 
		/// </summary>
		public SecureBlackboxCryptoKeyManagerException() : base()
		{
		}
		/// <summary>
		/// Constructs a new exception instance with the specified detail message.
		/// </summary>
		public SecureBlackboxCryptoKeyManagerException(string msg) : base(msg)
		{
		}
		/// <summary>
		/// Constructs a new exception instance with the specified detail message
		/// and cause.
		/// </summary>
		public SecureBlackboxCryptoKeyManagerException(string msg, Exception e) : base(msg, e)
		{
		}
		/// <summary>
		/// Wraps the library's internal exception type. It is internal, so only library code can
		/// create it this way.
		/// </summary>
		internal SecureBlackboxCryptoKeyManagerException(Core.SecureBlackboxException2 e) : base(e)
		{
		}

		#endregion

	}

	/// <summary>
	/// Only Charset can be changed by a handler. The other values are filled in by the library
	/// before the event is raised.
	/// </summary>
	public class CryptoKeyManagerSupercoreInterceptEventArgs : System.EventArgs
	{
		/// <summary>
		/// Read-only to handlers. It is set through this internal field.
		/// </summary>
		internal int _opId;
		/// <summary>
		/// Returns the operation identifier. 
		/// </summary>

		public int OpId
		{
			get
			{
				return this._opId;
			}
		}
		internal String _id;

		/// <summary>
		/// Returns the object identifier.
		/// </summary>

		public String Id
		{
			get
			{
				return this._id;
			}
		}

		internal object _obj;

		/// <summary>
		/// Returns the associated object. 
		/// </summary>

		public object Obj
		{
			get
			{
				return this._obj;
			}
		}

		internal string _charset;

		/// <summary>
		/// Returns or changes the character set.
		/// </summary>

		public string Charset
		{
			get
			{
				return this._charset;
			}
			set
			{
				this._charset = value;
			}
		}
	}

	public class CryptoKeyManagerErrorEventArgs : System.EventArgs
	{
		#pragma warning disable 0649
		/// <summary>
		/// This field is never assigned in the code shown, so compiler warning 0649 is suppressed.
		/// </summary>
		internal string Charset;
		#pragma warning restore 0649
		
		/// <summary>
		/// Both values are filled in internally. Handlers can only read them.
		/// </summary>
		internal int _ErrorCode;
		/// <summary>
		/// Contains the code of the error which occurred.
		/// </summary>

		public int ErrorCode
		{
			get
			{
				return this._ErrorCode;
			}
		}
		
		internal string _Description;

		/// <summary>
		/// Contains the textual description of the error which occurred.
		/// </summary>

		public string Description
		{
			get
			{
				return this._Description;
			}
		}
	}

	/// <summary>
	/// Carries a notification as a text identifier plus a text parameter. Both are read-only to
	/// handlers.
	/// </summary>
	public class CryptoKeyManagerNotificationEventArgs : System.EventArgs
	{
		#pragma warning disable 0649
        internal string Charset;
        #pragma warning restore 0649
		
		internal string _EventID;

		/// <summary>
		/// Contains the textual identifier of the notification event. 
		/// </summary>

		public string EventID
		{
			get
			{
				return this._EventID;
			}
		}
		internal string _EventParam;

		/// <summary>
		/// Contains the parameter of the notification event.
		/// </summary>

		public string EventParam
		{
			get
			{
				return this._EventParam;
			}
		}
	}

	/// <summary>
	/// A handler answers by setting Password, or by setting Cancel to true to stop the operation.
	/// The library reads these values back once the event returns.
	/// </summary>
	public class CryptoKeyManagerPasswordNeededEventArgs : System.EventArgs
	{
		#pragma warning disable 0649
		internal string Charset;
		#pragma warning restore 0649
		
		internal string _NeededFor;

		/// <summary>
		/// Contains the textual identifier of the object the password is needed for. 
		/// </summary>

		public string NeededFor
		{
			get
			{
				return this._NeededFor;
			}
		}

		internal string _Password;

		/// <summary>
		/// Allows you to provide a password.
		/// </summary>

		public string Password
		{
			get
			{
				return this._Password;
			}
			set
			{
				this._Password = value;
			}
		}

		internal bool _Cancel;
		/// <summary>
		/// Allows you to cancel the operation.
		/// </summary>

		public bool Cancel
		{
			get
			{
				return this._Cancel;
			}
			set
			{
				this._Cancel = value;
			}
		}
	}
}
