using System;

namespace nsoftware.@async.IPWorks {
	/// <summary>
	///   Used in the Http Connected event.
	/// </summary>
	public class HttpConnectedEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// Fields are internal so only the component's assembly can fill them, while handlers see
		/// read-only properties. A StatusCode left at 0 is not a real HTTP status and means the
		/// value was never set.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		

		//Properties
		/// <summary>
		///   The numeric status code returned by the server.
		/// </summary>
		public int StatusCode  {
			get{
				return _StatusCode;
			}
		}
		
		/// <summary>
		///   The Response-Line's description of the StatusCode.
		/// </summary>
		public string Description  {
			get{
				return _Description;
			}
		}

	}

	/// <summary>
	///   Used in the Http ConnectionStatus event.
	/// </summary>
	public class HttpConnectionStatusEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// ConnectionEvent is a plain string, not an enum. Handlers must compare it against the
		/// exact text "connected" or "disconnected".
		/// </summary>
		internal string _ConnectionEvent = null;
		/// <summary>
		/// As in the Connected arguments, 0 here means no status code was filled in.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		

		//Properties
		/// <summary>
		///   The type of connection event, either "connected" or "disconnected".
		/// </summary>
		public string ConnectionEvent  {
			get{
				return _ConnectionEvent;
			}
		}
		
		/// <summary>
		///   The numeric status code returned by the server.
		/// </summary>
		public int StatusCode  {
			get{
				return _StatusCode;
			}
		}
		
		/// <summary>
		///   The Response-Line's description of the StatusCode.
		/// </summary>
		public string Description  {
			get{
				return _Description;
			}
		}

	}

	/// <summary>
	///   Used in the Http Disconnected event.
	/// </summary>
	public class HttpDisconnectedEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// On disconnection a StatusCode of 0 means no status was filled in.
		/// </summary>
		internal int _StatusCode = 0;
		internal string _Description = null;
		

		//Properties
		/// <summary>
		///   The numeric status code returned by the server.
		/// </summary>
		public int StatusCode  {
			get{
				return _StatusCode;
			}
		}
		
		/// <summary>
		///   The Response-Line's description of the StatusCode.
		/// </summary>
		public string Description  {
			get{
				return _Description;
			}
		}

	}

	/// <summary>
	///   Used in the Http Error event.
	/// </summary>
	public class HttpErrorEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// ErrorCode 0 stands both for a non-socket error and for an unset field. Handlers cannot
		/// tell those two cases apart from this value alone.
		/// </summary>
		internal int _ErrorCode = 0;
		internal string _Description = null;
		

		//Properties
		/// <summary>
		///   If this is a socket error, this will be the socket error code. Otherwise, this 
		///   will be "0".
		/// </summary>
		public int ErrorCode  {
			get{
				return _ErrorCode;
			}
		}
		
		/// <summary>
		///   The error message.
		/// </summary>
		public string Description  {
			get{
				return _Description;
			}
		}

	}

	/// <summary>
	///   Used in the Http Log event.
	/// </summary>
	public class HttpLogEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// LogLevel starts at 0. The meaning of each level number is set by the component, not by
		/// this class.
		/// </summary>
		internal int _LogLevel = 0;
		internal string _Message = null;
		/// <summary>
		/// LogType is free text with no fixed set of values shown here.
		/// </summary>
		internal string _LogType = null;
		

		//Properties
		/// <summary>
		///   This indicates the level for the log event.
		/// </summary>
		public int LogLevel  {
			get{
				return _LogLevel;
			}
		}
		
		/// <summary>
		///   The message associated with this log event.
		/// </summary>
		public string Message  {
			get{
				return _Message;
			}
		}
		
		/// <summary>
		///   The type of log event occurring.
		/// </summary>
		public string LogType  {
			get{
				return _LogType;
			}
		}

	}

	/// <summary>
	///   Used in the Http SetCookie event.
	/// </summary>
	public class HttpSetCookieEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		internal string _Name = null;
		internal string _Value = null;
		/// <summary>
		/// Expires is kept as the raw string, not a DateTime. Handlers must parse it themselves and
		/// cope with null or an empty value.
		/// </summary>
		internal string _Expires = null;
		internal string _Domain = null;
		internal string _Path = null;
		/// <summary>
		/// Secure starts false, matching the documented default of sending the cookie over any
		/// channel.
		/// </summary>
		internal bool _Secure = false;
		

		//Properties
		/// <summary>
		///   The name of the cookie.
		/// </summary>
		public string Name  {
			get{
				return _Name;
			}
		}
		
		/// <summary>
		///   The value of the cookie.
		/// </summary>
		public string Value  {
			get{
				return _Value;
			}
		}
		
		/// <summary>
		///   The expiration date of the cookie.
		/// </summary>
		public string Expires  {
			get{
				return _Expires;
			}
		}
		
		/// <summary>
		///   The domain in which the cookie is valid.
		/// </summary>
		public string Domain  {
			get{
				return _Domain;
			}
		}
		
		/// <summary>
		///   The path in which the cookie is valid.
		/// </summary>
		public string Path  {
			get{
				return _Path;
			}
		}
		
		/// <summary>
		///   If true, this cookie will only be sent over a secure channel (HTTPS) If false 
		///   (default), the cookie will be sent over both secure and non-secured channels.
		/// </summary>
		public bool Secure  {
			get{
				return _Secure;
			}
		}

	}

	/// <summary>
	///   Used in the Http SSLStatus event.
	/// </summary>
	public class HttpSSLStatusEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// Message may stay null when the server sends nothing during negotiation.
		/// </summary>
		internal string _Message = null;
		

		//Properties
		/// <summary>
		///   An informational message, which may be sent by the server during the SSL negotiation.
		/// </summary>
		public string Message  {
			get{
				return _Message;
			}
		}

	}

	/// <summary>
	///   Used in the Http Status event.
	/// </summary>
	public class HttpStatusEventArgs : System.EventArgs{

		//Private Fields
		internal string Charset = null;
		/// <summary>
		/// HTTPVersion holds only the number from the status line. For "HTTP/1.1 404 Not Found" it
		/// is "1.1", StatusCode is 404 and Description is "Not Found".
		/// </summary>
		internal string _HTTPVersion = null;
		internal int _StatusCode = 0;
		internal string _Description = null;
		

		//Properties
		/// <summary>
		///   The version of HTTP that the server is running. For instance, from the Status 
		///   Line "HTTP/1.0 200 OK", this would be "1.0".
		/// </summary>
		public string HTTPVersion  {
			get{
				return _HTTPVersion;
			}
		}
		
		/// <summary>
		///   The numeric status code returned by the server.
		/// </summary>
		public int StatusCode  {
			get{
				return _StatusCode;
			}
		}
		
		/// <summary>
		///   The Response-Line's description of the StatusCode.
		/// </summary>
		public string Description  {
			get{
				return _Description;
			}
		}

	}

}
