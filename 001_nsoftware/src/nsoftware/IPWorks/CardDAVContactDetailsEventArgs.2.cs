using System;
#pragma warning disable CS1591

namespace nsoftware.IPWorks {
	/// <summary>
	///   Fires for each contact received.
	/// </summary>
	/// <remarks>
	///   Fires for each contact received for each addressbook. If the contact is in an addressbook blacklisted by a filter to which this contact does not abide, the event will not fire.
	/// </remarks>
	public class CardDAVContactDetailsEventArgs : EventArgs {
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
		/// ResourceURI
		/// </summary> 
		public string ResourceURI { get { return _ResourceURI;} }

		/// <summary>
		/// Response Status
		/// </summary> 
		public string ResponseStatus { get { return _ResponseStatus;} }

		/// <summary>
		/// E tag.
		/// </summary> 
		public string ETag { get { return _ETag;} }

		/// <summary>
		/// VCF encoded string.
		/// </summary> 
		public string ContactData { get { return _ContactData;} }

		/// <summary>
		/// All four values are the strings the client received for one contact. ContactData is
		/// vCard text suitable for ImportVCF.
		/// </summary>
		internal string _ResourceURI;
		internal string _ResponseStatus;
		internal string _ETag;
		internal string _ContactData;

		/// <summary>Internal constructor for specialized ContactDetails event.</summary>
		internal CardDAVContactDetailsEventArgs() {
		}

		/// <exclude/>
		public CardDAVContactDetailsEventArgs(string resourceURI, string responseStatus, string ETag, string contactData) {
			_ResourceURI = resourceURI;
			_ResponseStatus = responseStatus;
			_ETag = ETag;
			_ContactData = contactData;
		}
		/// <exclude/>
		public CardDAVContactDetailsEventArgs ContactDetailsEventArgs {
		  // Copies the four strings only. Charset is not carried over.
		  get { return new CardDAVContactDetailsEventArgs(_ResourceURI, _ResponseStatus, _ETag, _ContactData); }
		}
	}
}
