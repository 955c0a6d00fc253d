/*
 * Holds the data handed to event handlers: an operation number with an id and an object, an error
 * code with its text, a notification id with its parameter, and a password request. Fields are
 * internal, so only code in this assembly fills them, and handlers read them through getters.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {	
	public class CryptokeymanagerSupercoreInterceptEventArgs: System.EventArgs {
		internal int _opId = 0;
		public int OpId { get { return this._opId; } }
		/// <summary>
		/// Unlike the other classes' Charset fields, this one is exposed through a settable public
		/// property.
		/// </summary>
		internal string _charset = null;
		public string Charset {
			get { return _charset; }
			set {_charset = value;}
		}
		internal string _id = null;
		public string Id { get { return this._id; } }
		internal object _obj = null;
		public object Obj { get { return this._obj; } }
	}

	public class CryptokeymanagerErrorEventArgs: System.EventArgs {
		/// <summary>
		/// Internal with no property, so handlers cannot read this charset.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return this._ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return this._Description; } }
	}

	public class CryptokeymanagerNotificationEventArgs: System.EventArgs {
		internal string Charset = null;
		internal string _EventID = null;
		public string EventID { get { return this._EventID; } }
		internal string _EventParam = null;
		public string EventParam { get { return this._EventParam; } }
	}

	public class CryptokeymanagerPasswordNeededEventArgs: System.EventArgs {
		internal string Charset = null;
		internal string _NeededFor = null;
		public string NeededFor { get { return this._NeededFor; } }
		internal string _Password = null;
		/// <summary>
		/// Password and Cancel are this class's only members a handler can assign.
		/// </summary>
		public string Password {
			get { return _Password; }
			set {_Password = value;}
		}
		internal bool _Cancel = false;
		public bool Cancel {
			get { return _Cancel; }
			set {_Cancel = value;}
		}
	}
}
