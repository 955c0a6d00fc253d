using Asn1Support;

namespace CertificateTools {
	/// <summary>
	/// Holds the entries read from a credential cache file.
	/// </summary>
	internal class CredentialCache2 {
		/// <summary>The file version.</summary>
		public int FileVersion;

		/// <summary>The header tag.</summary>
		public int HeaderTag;

		/// <summary>The entries.</summary>
		public ObjectList Credentials = new ObjectList();

		/// <summary>The cache location.</summary>
		public TextBuffer Principal = new TextBuffer();

		public TextBuffer ServerPrincipal = new TextBuffer();

		public TextBuffer Realm = new TextBuffer();

		public TextBuffer PathBuilder = new TextBuffer();

		/// <summary>Read the entries from the cache file.</summary>
		public void Load() {
			FrameBuffer reader;
			CredentialEntry rec;

			// Principal holds the file path read here. The header is two shorts. Entries follow
			// until no bytes remain.
			byte[] r = KeyCodec.ReadFileBytes(Principal.GetText());
			reader = new FrameBuffer(r);
			FileVersion = reader.ReadShort();
			HeaderTag = reader.ReadShort();
			while (reader.Remaining() > 0) {
				rec = new CredentialEntry();
				// The header tag is passed as the entry version, so it decides whether each entry
				// carries a name type.
				rec.Read(HeaderTag, reader);
				Credentials.Add(rec);
			}
		}

		/// <summary>Reduce the entries by all tests. Returns true and fills the result fields from the first remaining entry if successful.</summary>
		/// <param name="type">the encryption type</param>
		/// <param name="realm">the realm</param>
		/// <param name="time">the time value</param>
		/// <returns>true if an entry was found</returns>
		public bool TryFindCredential(int type, string realm, int time) {
			int n;

			// With an empty Principal no filtering happens and the result is always false.
			if (Principal.Length()>0) {
				ObjectList recs2 = new ObjectList();
				// step 1: eliminate different encryption types
				for (int i=0; i<Credentials.Count; i++) {
					CredentialEntry rec = (CredentialEntry)Credentials[i];
					if (type==rec.EncryptionType) {
						// recs2 holds indices into Credentials, not the entries themselves.
						recs2.Add(i);
					}
				}
				// step 2: compare realm
				if (recs2.Count>1 && !(StringUtil.IsNullOrEmpty(realm))) {
					// Walks backwards so RemoveAt never shifts unvisited items. It stops once one
					// candidate remains, so this step never empties the list. The lowest-index
					// candidate is kept even if its realm differs.
					for (n=recs2.Count-1; n>=0 && recs2.Count>1; n--) {
						if (!((CredentialEntry)Credentials.Get((int)recs2[n])).Realm.EqualsText(realm)) {
							recs2.RemoveAt(n);
						}
					}
				}
				// step 3: compare time
				if (recs2.Count>1 && time>0) {
					for (n=recs2.Count-1; n>=0 && recs2.Count>1; n--) {
						CredentialEntry rec3 = (CredentialEntry)Credentials.Get((int)recs2[n]);
						// RenewTill is used when positive, else EndTime. The value must equal time
						// exactly. Like the realm step, this keeps at least one candidate.
						int p = (rec3.RenewTill>0? rec3.RenewTill : rec3.EndTime);
						if (p<=0 || p!=time) {
							recs2.RemoveAt(n);
						}
					}
				}
				if (recs2.Count>0) {
					CredentialEntry rec = (CredentialEntry)Credentials.Get((int)recs2[0]);
					// ServerPrincipal receives the key bytes of the first remaining entry.
					// PathBuilder joins the components with "/". Example: "HTTP" and "host" give
					// "HTTP/host".
					ServerPrincipal.Set(rec.Key.GetBytes(), rec.Key.Length());
					Realm.CopyFrom(rec.Realm);
					PathBuilder.Clear();
					for (int m=0; m<rec.ComponentCount; m++) {
						if (m!=0) {
							PathBuilder.Append("/");
						}
						PathBuilder.Append(rec.Components.Get(m));
					}
					return true;
				}
			}
			// no entries were reduced.
			return false;
		}

		/// <summary>Reset the cache.</summary>
		public void Reset() {
			FileVersion =0;
			HeaderTag = 0;
			Credentials.Clear();
			Principal.Clear();
			ServerPrincipal.Clear();
			Realm.Clear();
			PathBuilder.Clear();
		}

	}
}
