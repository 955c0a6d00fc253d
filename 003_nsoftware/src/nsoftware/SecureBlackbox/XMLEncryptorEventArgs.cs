/*
 * Defines the event-argument classes handed to XML encryptor event handlers. Each class keeps its
 * data in internal fields that are filled inside the assembly and exposes them through properties.
 * Most properties are read-only, but a few have setters so a handler can pass a value back:
 * Charset, the tag whitespace and the text.
 */
using Core;
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox {

	/// <summary>
	/// Charset is the only settable value here; OpId, Id and Obj are read-only for handlers.
	/// </summary>
	public class XMLEncryptorSupercoreInterceptEventArgs : EventArgs {
		internal string _charset;
		internal int _opId;
		internal string _id;
		internal object _obj;

		public int OpId {
			get {
				return _opId;
			}
		}

		public string Id {
			get {
				return _id;
			}
		}

		public Object Obj {
			get {
				return _obj;
			}
		}

		public string Charset {
			get {
				return _charset;
			}
			set {
				_charset = value;
			}
		}
	}

	public class XMLEncryptorErrorEventArgs : EventArgs {
		/// <summary>
		/// This Charset is an internal field with no public property, so handlers cannot read or
		/// change it.
		/// </summary>
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		public string Description {
			get {
				return _Description;
			}
		}
	}

	public class XMLEncryptorFormatElementEventArgs : EventArgs {
		internal string Charset;
		internal string _StartTagWhitespace;
		internal string _EndTagWhitespace;
		internal int _Level;
		internal string _Path;
		internal bool _HasChildElements;

		/// <summary>
		/// Both whitespace properties are settable, so a handler can replace the values it
		/// receives, while Level, Path and HasChildElements stay read-only.
		/// </summary>
		public string StartTagWhitespace {
			get {
				return _StartTagWhitespace;
			}
			set {
				_StartTagWhitespace = value;
			}
		}

		public string EndTagWhitespace {
			get {
				return _EndTagWhitespace;
			}
			set {
				_EndTagWhitespace = value;
			}
		}

		public int Level {
			get {
				return _Level;
			}
		}

		public string Path {
			get {
				return _Path;
			}
		}

		public bool HasChildElements {
			get {
				return _HasChildElements;
			}
		}

	}

	public class XMLEncryptorFormatTextEventArgs : EventArgs {
		internal string Charset;
		internal string _Text;
		internal int _TextType;
		internal int _Level;
		internal string _Path;

		public string Text {
			get {
				return _Text;
			}
			// Text has a setter, unlike TextType, Level and Path, so a handler can replace it.
			set {
				_Text = value;
			}
		}

		public int TextType {
			get {
				return _TextType;
			}
		}

		public int Level {
			get {
				return _Level;
			}
		}

		public string Path {
			get {
				return _Path;
			}
		}
	}

	public class XMLEncryptorNotificationEventArgs : EventArgs {
		internal string Charset;
		internal string _EventID;
		internal string _EventParam;

		public string EventID {
			get {
				return _EventID;
			}
		}

		public string EventParam {
			get {
				return _EventParam;
			}
		}
	}

	
	/// <summary>
	/// Unlike the other classes in this file, this one has no Charset field and carries only an
	/// error code and description.
	/// </summary>
	public class XMLEncryptorAsyncCompletedEventArgs : EventArgs {
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}

		public string Description {
			get {
				return _Description;
			}
		}
	}
}
