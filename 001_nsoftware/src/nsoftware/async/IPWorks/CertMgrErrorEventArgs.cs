#pragma warning disable CS1591
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Fires when communication with the remote host results in an error.</summary>
	public class CertMgrErrorEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		/// <summary>
		/// Internal fields: handlers can read the error code and description but not change them.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;

		public CertMgrErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
