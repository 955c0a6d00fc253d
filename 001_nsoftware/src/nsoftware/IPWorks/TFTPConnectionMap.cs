using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	/// <summary>
	/// TFTPServer's Connections, absent from the shipped files and written from its call: a view over
	/// the server's live table of transfers (connection id to transfer), each read as a TFTPConnection.
	/// The server adds and removes the transfers, so the view is read-only.
	/// </summary>
	public sealed class TFTPConnectionMap : IEnumerable<KeyValuePair<object, TFTPConnection>> {
		private readonly IDictionary map;

		internal TFTPConnectionMap(IDictionary map) {
			this.map = map;
		}

		public int Count { get { return map.Count; } }

		public bool ContainsKey(object key) { return map.Contains(key); }

		public TFTPConnection this[object key] {
			get {
				object o = map[key];
				return o == null ? null : new TFTPConnection((CertificateTools.TftpTransferContext)o);
			}
		}

		public ICollection<object> Keys { get { return new KeyCollection(map.Keys, true); } }

		public IEnumerator<KeyValuePair<object, TFTPConnection>> GetEnumerator() {
			IDictionaryEnumerator e = map.GetEnumerator();
			while (e.MoveNext()) {
				yield return new KeyValuePair<object, TFTPConnection>(e.Key, new TFTPConnection((CertificateTools.TftpTransferContext)e.Value));
			}
		}

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
