/*
 * Event argument classes that CertificateStorage fills in and passes to its event handlers. Most
 * values sit in internal fields that the component sets before raising the event, so handlers can
 * only read them. The exception is the password prompt, whose Password and Cancel a handler may
 * change and which are then passed back to the caller.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox
{
	// supercore intercept event params
	public class CertificateStorageSupercoreInterceptEventArgs : System.EventArgs {		
		public int OpId { get { return _opId; } }
		internal int _opId;
		
		public string Id { get { return _id; } }
		internal string _id;

		public object Obj { get { return _obj; } }
		internal object _obj;

		/// <summary>
		/// Before the handler runs, CertificateStorage sets this from obj.GetName(). Only this
		/// class makes it public and writable; the other argument classes keep it as an internal
		/// field.
		/// </summary>
		public string Charset{ get {return _charset; } set { _charset = value; } }
		internal string _charset;


	}

	// error event params
	public class CertificateStorageErrorEventArgs : System.EventArgs {		
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;

		public string Description { get { return _Description; } }
        internal string _Description;
        
        internal string Charset;
	}

	// notification event params
	public class CertificateStorageNotificationEventArgs : System.EventArgs {		
        public string EventID { get { return _EventID; } }
        internal string _EventID;

		public string EventParam { get { return _EventParam; } }
        internal string _EventParam;
        
        internal string Charset;
	}

	// password needed event params
	public class CertificateStoragePasswordNeededEventArgs : System.EventArgs {		
        public string NeededFor { get { return _NeededFor; } }
        internal string _NeededFor;

		/// <summary>
		/// After the handler returns, FirePasswordNeeded copies Password and Cancel back into the
		/// caller's one-element arrays. It does this even when the handler threw.
		/// </summary>
		public string Password { get { return _Password; } set { _Password = value; } }
        internal string _Password;

		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
        internal bool _Cancel;
        
        internal string Charset;
	}


    // async method event params
	public class CertificateStorageAsyncCompletedEventArgs : System.EventArgs {		
        /// <summary>
        /// When the async operation succeeds this stays 0 and Description stays null, because both
        /// are filled only from a caught core error.
        /// </summary>
        public int ErrorCode { get { return _ErrorCode; } }
        internal int _ErrorCode;

		public string Description { get { return _Description; } }
        internal string _Description;
	}
}
