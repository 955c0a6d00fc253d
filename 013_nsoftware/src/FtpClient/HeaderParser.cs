namespace FtpClient {
	internal static class HeaderParser {
		/// <summary>Adds every address of a header value to the list with the given type.</summary>
		public static void AddAddresses(DirEntryList2 list, string value, int type) {
			AddressListParser parser = new AddressListParser(value);
			while (parser.MoveNext()) list.Add(new NamedEndpoint(parser.GetDisplayName(), parser.GetAddress(), "", type));
		}

		/// <summary>Replaces the addresses of the given type by those of the header value.</summary>
		public static void P(ObjectList list, string value, int type) {
			AddressListParser.ReplaceGroupAddresses(list, value, type);
		}

		/// <summary>The addresses of the given type as a header value.</summary>
		public static string T(ObjectList list, int type) {
			return AddressListParser.JoinAddresses(list, type);
		}
	}
}
