#pragma warning disable CS1591
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Fires when the class log location changes or when the cert store is signed, encrypted, or imported.</summary>
	public class CertMgrLogEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		/// <summary>
		/// The level is reported as is; this class filters nothing, so handlers decide what to
		/// keep.
		/// </summary>
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		public CertMgrLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public int LogLevel { get { return _LogLevel; } }
		public string Message { get { return _Message; } }
		public string LogType { get { return _LogType; } }
	}
}
