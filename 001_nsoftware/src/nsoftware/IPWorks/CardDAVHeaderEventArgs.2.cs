using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fired every time a header line comes in.
	/// </summary>
	/// <remarks>
	///   This event is fired whenever a complete header (or header line) is read from the server. The Field parameter contains the header field name and the Value parameter contains header field value. 
	///   The OtherHeaders property contains a collection of any headers received that are not programmatically retrievable by other means.  These headers can be sent to the server via the OtherHeaders config property.
	/// </remarks>
	public class CardDAVHeaderEventArgs : EventArgs {
		/// <summary>
		/// Set by the component when raising the event. The public constructor and the copy
		/// property leave it null.
		/// </summary>
		private String _charset;

		/// <summary>
		/// The character set used by the control. UTF-8 is used if no value is set. Other commonly used values include Windows-1252 and ISO-8859-1.
		/// </summary>
		public String Charset { get { return _charset; } set { _charset = value; } }

	  

		/// <summary>
		/// The header field name.
		/// </summary> 
		public string Field { get { return _Field;} }

		/// <summary>
		/// The header field value.
		/// </summary> 
		public string Value { get { return _Value;} }

		/// <summary>
		/// One instance per header line, so a repeated field name arrives as separate events.
		/// </summary>
		internal string _Field;
		internal string _Value;

		/// <summary>Internal constructor for specialized Header event.</summary>
		internal CardDAVHeaderEventArgs() {
		}

		/// <exclude/>
		public CardDAVHeaderEventArgs(string field, string value) {
			_Field = field;
			_Value = value;
		}
		/// <exclude/>
		public CardDAVHeaderEventArgs HeaderEventArgs {
		  // Copies field and value only. Charset is not carried over.
		  get { return new CardDAVHeaderEventArgs(_Field, _Value); }
		}
	}
}
