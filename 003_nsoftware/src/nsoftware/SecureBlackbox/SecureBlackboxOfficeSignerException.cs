namespace nsoftware.SecureBlackbox {
	using System;

	///<summary>OfficeSigner exception.</summary>
	[Serializable()]
	public class SecureBlackboxOfficeSignerException : SecureBlackboxException  {
		///<summary>Constructs a default OfficeSignerException.</summary>
		public SecureBlackboxOfficeSignerException() {}
		///<summary>Constructs an OfficeSignerException with the specified message.</summary>
		///<param name="msg">The message that describes the error.</param>
		public SecureBlackboxOfficeSignerException(string msg) : base(msg) {}
		///<summary>Constructs an OfficeSignerException with the specified message and inner exception.</summary>
		///<param name="msg">The message that describes the error.</param>
		///<param name="e">The inner exception.</param>
		public SecureBlackboxOfficeSignerException(string msg, Exception e) : base(msg, e) {}

		/// <summary>
		/// Internal so that only library code can wrap a core error object into this exception
		/// type; callers use the string-based constructors.
		/// </summary>
		internal SecureBlackboxOfficeSignerException(Core.SecureBlackboxErrorBase e) : base(e) {}
	}
}
