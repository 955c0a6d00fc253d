namespace FtpClient {
	/// <summary>
	/// One e-mail address of a header: display name, address, the address type (0 To, 1 Cc …),
	/// and a value of the caller's.
	/// </summary>
	internal sealed class AddressEntry {
		private string displayName, address, value;
		private int type;

		public AddressEntry(string displayName, string address, string value, int type) {
			this.displayName = displayName ?? "";
			this.address = address ?? "";
			this.value = value ?? "";
			this.type = type;
		}

		public int M() {
			return type;
		}

		public string GetAddress() {
			return address;
		}

		public string GetDisplayName() {
			return displayName;
		}

		/// <summary>The address as a header writes it: "Name &lt;address&gt;", or the bare address.</summary>
		public string r() {
			return displayName.Length == 0 ? address : "\"" + displayName + "\" <" + address + ">";
		}
	}

	internal static class HeaderParser {
		/// <summary>Adds every address of a header value to the list with the given type.</summary>
		public static void AddAddresses(DirEntryList2 list, string value, int type) {
			AddressListParser parser = new AddressListParser(value);
			while (parser.MoveNext()) list.Add(new AddressEntry(parser.GetDisplayName(), parser.GetAddress(), "", type));
		}
	}
}
