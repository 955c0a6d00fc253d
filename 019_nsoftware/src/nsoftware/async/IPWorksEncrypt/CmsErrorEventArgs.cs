/*
 * Event data for a CMS error: the library fills the internal fields, and handlers read the error
 * code and description through read-only properties.
 */
using System;
using System.ComponentModel;
using nsoftware.async.IPWorksEncrypt;

namespace nsoftware.async.IPWorksEncrypt {
	using ipc220B;
 public class CmsErrorEventArgs : EventArgs {		
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
		public CmsErrorEventArgs() {
		}
	}
}
