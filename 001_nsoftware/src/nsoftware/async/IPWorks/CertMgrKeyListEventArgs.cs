#pragma warning disable CS1591
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.IPWorks {
	/// <summary>Lists any key containers available on the machine (including certain smart cards and other physical storage media for certificates).</summary>
	public class CertMgrKeyListEventArgs : AsyncEventArgs {
		/// <summary>The character set used in the parameters.</summary>
		internal string Charset;
		/// <summary>
		/// Set only inside this assembly; handlers see each value through a read-only property.
		/// </summary>
		internal string _KeyContainer;
		internal int _KeyType;
		internal string _AlgId;
		/// <summary>
		/// KeyType and KeyLen are passed through as plain integers; no range or unit is applied
		/// here.
		/// </summary>
		internal int _KeyLen;

		public CertMgrKeyListEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }


		public string KeyContainer { get { return _KeyContainer; } }
		public int KeyType { get { return _KeyType; } }
		public string AlgId { get { return _AlgId; } }
		public int KeyLen { get { return _KeyLen; } }
	}
}
