namespace TlsHandshake {
	// Absent address-list helper of the mail engines, written from its callers (ActionRunner's To/Cc/Bcc): the
	// sync core's OptionParser.ReplaceEntries/JoinValues over the async recipient record NamedTag (rank = kind).
	internal static class AddressFormatter {
		// The entries of one kind are replaced by the addresses of the text ("Name <a@b>, c@d").
		public static void SetAddresses(Asn1Support.ObjectList entries, string text, int rank) {
			for (int i = entries.Count - 1; i >= 0; i--)
				if (((NamedTag)entries[i]).GetRank() == rank)
					entries.RemoveAt(i);
			CertificateTools.OptionParser parser = new CertificateTools.OptionParser(text);
			while (parser.AdvanceToken())
				entries.Add(new NamedTag(parser.Key(), parser.Value(), "", rank));
		}

		// The entries of one kind, joined with ", ".
		public static string GetAddresses(Asn1Support.ObjectList entries, int rank) {
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = 0; i < entries.Count; i++) {
				NamedTag entry = (NamedTag)entries[i];
				if (entry.GetRank() == rank) {
					if (result.Length != 0)
						result.Append(", ");
					result.Append(entry.Format());
				}
			}
			return result.ToString();
		}
	}
}
