using System;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   Provides data for the RecipientFound event.
	/// </summary>
	public class ArchivereaderRecipientFoundEventArgs : EventArgs {
	
		internal string Charset = null;
		/// <summary>
		/// The getter returns the array itself, so changes to its contents show up in this field.
		/// </summary>
		internal byte[] _RecipientHash = null;
		public byte[] RecipientHash { get { return _RecipientHash; } }
		internal bool _CertFound = false;
		public bool CertFound { get { return _CertFound; } }
	
	}
	
}
