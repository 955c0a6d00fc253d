using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutMessageTimestamperTypeEditor : TypeEditorBase
	{
		/// <summary>
		/// Parameterless constructor required for design-time creation of the editor.
		/// </summary>
		public AboutMessageTimestamperTypeEditor() { }
	}

	/// <summary>
	/// The exception that is thrown when a SecureBlackbox MessageTimestampVerifier component error occurs.
	/// </summary> 
	[Serializable()]
	public class SecureBlackboxMessageTimestampVerifierException : nsoftware.SecureBlackbox.SecureBlackboxException
	{
		public SecureBlackboxMessageTimestampVerifierException() : base() { }
		public SecureBlackboxMessageTimestampVerifierException(string msg) : base(msg) { }
		public SecureBlackboxMessageTimestampVerifierException(string msg, Exception e) : base(msg, e) { }
		internal SecureBlackboxMessageTimestampVerifierException(SecureBlackboxErrorBase e) : base(e) { }
	}
  
	/// <summary>
	/// Arguments for the SupercoreIntercept event of SecureBlackbox MessageTimestampVerifier.
	/// </summary>
	public class MessageTimestampVerifierSupercoreInterceptEventArgs : EventArgs { 
		// Used internally to store character encoding of the event data
        internal string _charset;
        internal int OpIdValue;
		public int OpId
		{
			get
			{
				return OpIdValue;
			}
		}
        internal string IdValue;
		public string Id
		{
			get
			{
				return IdValue;
			}
		}
        internal object _obj;
		public object Obj
		{
			get
			{
				return _obj;
			}
		}
        public string Charset { get { return _charset; }
        set { _charset = value; } }
  }
	
	/// <summary>
	/// Arguments for the OnError event of SecureBlackbox MessageTimestampVerifier.
	/// </summary>
	public class MessageTimestampVerifierErrorEventArgs : EventArgs { 
        internal int _ErrorCode;
		
		/// <summary>
		/// An error code.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
        internal string _Description;
		
		/// <summary>
		/// A text description of the error.
		/// </summary>
        public string Description
		{
			get
			{
				return _Description;
			}
		}

		/// <summary>
		/// Character encoding for the event strings, kept internal and not exposed to handlers.
		/// </summary>
		internal string Charset;
	}

	/// <summary>
	/// Arguments for the OnNotification event of SecureBlackbox MessageTimestampVerifier.
	/// </summary>
	public class MessageTimestampVerifierNotificationEventArgs : EventArgs { 
		// Used internally to store character encoding of the event data
		internal string Charset;
        internal string _EventID;
		
		/// <summary>
		/// The event identifier.
		/// </summary>
		public string EventID
		{
			get
			{
				return _EventID;
			}
		}
        internal string _EventParam;
		
		/// <summary>
		/// A short event-specific message.
		/// </summary>
		public string EventParam
		{
			get
			{
				return _EventParam;
			}
		}
	}

	/// <summary>
	/// Arguments for the AsyncCompleted event of SecureBlackbox MessageTimestampVerifier.
	/// </summary>
	public class MessageTimestampVerifierAsyncCompletedEventArgs : EventArgs { 
        internal int _ErrorCode;
		
		/// <summary>
		/// An error code.
		/// </summary>
		public int ErrorCode
		{
			get
			{
				return _ErrorCode;
			}
		}
        internal string _Description;
		
		/// <summary>
		/// A text description of the error.
		/// </summary>
        public string Description
		{
			get
			{
				return _Description;
			}
		}
	}
}
