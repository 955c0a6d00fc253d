/*
 * Turns a text search filter such as (&(cn=a*)(!(sn=b))) into a tree of Asn1Detector nodes tagged
 * with the LDAP filter choices: 0xa0 and, 0xa1 or, 0xa2 not, 0xa3 equality, 0xa4 substrings, and
 * so on. Parse reads the opening parenthesis. A single comparison goes to ParseItem, while for &,
 * | and ! ReadSubFilter cuts out each nested group, which a fresh FilterParser over the same bytes
 * then parses. GetFilter builds the result lazily, and any failure surfaces as MailException
 * 0x14f.
 */
using System;
using IPWorks.KeyChecks;

namespace KerberosClient {
	internal class FilterParser  {

		private byte[] filterBytes;
		private int position;
		const byte AmpersandChar = 0x26; // '&'
		const byte PipeChar = 0x7c; // '|'
		const byte ExclamationChar = 0x21; // '!'
		const byte AsteriskChar = 0x2a; // '*'
		const byte TildeChar = 126;
		const byte EqualsChar = 0x3d; // '='
		const byte GreaterChar = 0x3e; // '>'
		const byte LessChar = 0x3c; // '<'
		const byte OpenParen = 0x28; // '('
		const byte CloseParen = 0x29; // ')'
		const byte BackslashChar = 92;
		const byte ColonChar = 0x3a; // ':'
		const int TagAnd = 0xa0;
		const int TagOr = 0xa1;
		const int TagNot = 0xa2;
		const int TagEqualityMatch = 0xa3;
		const int TagSubstrings = 0xa4;
		const int TagGreaterOrEqual = 0xa5;
		const int TagLessOrEqual = 0xa6;
		const int TagPresent = 0x87;
		const int TagApproxMatch = 0xa8;
		const int TagExtensibleMatch = 0xa9;
		const int TagInitial = 0x80;
		const int TagAny = 0x81;
		const int TagFinal = 130;
		private Asn1Detector filterNode;

		internal FilterParser(byte[] filter, int start){
			this.filterBytes = filter;
			this.position = start;
		}

		/// <summary>
		/// Skips whitespace, then returns null when the next byte is not '('; that is how Parse's
		/// loop stops at the closing ')'. Otherwise it scans to the matching parenthesis, counting
		/// depth and stepping over the byte after a backslash. For (&amp;(a=1)(b=2)) the first call
		/// returns a parser at offset 2 and leaves position at 7, the second covers 7 to 12, and
		/// the third sees ')' and returns null. Running off the end throws.
		/// </summary>
		private FilterParser ReadSubFilter(){
			while (this.filterBytes[this.position] == 0x20 || this.filterBytes[this.position] >= 0x9 && this.filterBytes[this.position] <= 13) {
				this.position++;
			}
			int depth = 0;
			int start = this.position;
			if (this.filterBytes[this.position] != 0x28) {
				return null;
			}
			while (true) {
				byte current = this.filterBytes[this.position++];
				switch (current) {
					case 0x28:
						depth++;
						break;
					case 0x29:
						depth--;
						break;

					default:
						if (current == 0x5c) {
							this.position++;
							break;
						}
						break;
				}
				if (depth == 0) {
					return new FilterParser(this.filterBytes, start);
				}
				if (this.position >= this.filterBytes.Length) {
					throw new MailException(0x14f, "Error in filter.");
				}
			}
		}

		/// <summary>
		/// When the name contains ":dn", the type is the part before it, dnAttributes is true and
		/// the rule is what follows ":dn:", so x:dn:y gives type x and rule y. Otherwise the first
		/// ':' splits the type from the rule, and with no ':' the whole text is the type. Empty
		/// parts are not written, but the value always is, under context tags 1, 2, 3 and 4 of a
		/// matching rule assertion.
		/// </summary>
		private void WriteExtensibleMatch(Asn1Detector node, string attribute, string value){
			int index = attribute.IndexOf(":dn", StringComparison.OrdinalIgnoreCase);
			string text = "";
			string name = "";
			bool flag = index >= 0;
			if (flag) {
				name = TextUtil._2QC(attribute, 0, index);
				text = attribute.Length > index + 4 ? TextUtil._0aD(attribute, index + 4) : "";
			} else {
				index = attribute.IndexOf(":", StringComparison.OrdinalIgnoreCase);
				if (index > -1) {
					name = TextUtil._2QC(attribute, 0, index);
					text = TextUtil._0aD(attribute, index + 1);
				} else {
					name = attribute;
				}
			}
			if (text.Length > 0) {
				node._KVD(TextUtil._1bH(text), 129);
			}
			if (name.Length > 0) {
				node._KVD(TextUtil._1bH(name), 130);
			}
			node._KVD(TextUtil._1bH(value), 0x83);
			node._rid(flag, 0x84);
			node._Hnb(0xa9);
		}

		private void SkipToEquals(){
			while (this.filterBytes[this.position] != 0x3d) {
				this.position++;
			}
		}

		/// <summary>
		/// The byte before '=' picks the operator: '~' approx, '&gt;' greater-or-equal, '&lt;'
		/// less-or-equal and ':' extensible. Any other byte leaves the type at 0 and stays part of
		/// the attribute name.
		/// </summary>
		private Asn1Detector ParseItem(){
			int start = this.position;
			int filterType = 0;
			Asn1Detector item = new Asn1Detector();
			Asn1Detector substrings = null;
			try {
				this.SkipToEquals();
				byte operatorByte = this.filterBytes[this.position - 1];
				switch (operatorByte){
					case 126:
						filterType = 0xa8;
						break;

					case 62:
						filterType = 0xa5;
						break;

					case 60:
						filterType = 0xa6;
						break;

					// The value runs from after '=' to the first ')' in the rest of the buffer; a
					// ')' at offset 0 is not cut off.
					case 58: {
							string text = TextUtil._j8f(this.filterBytes, start, (this.position - 1) - start);
							string text2 = TextUtil._j8f(this.filterBytes, this.position + 1, this.filterBytes.Length - (this.position + 1));
							if (text2.IndexOf(")", StringComparison.OrdinalIgnoreCase) > 0) {
								text2 = TextUtil._2QC(text2, 0, text2.IndexOf(")", StringComparison.OrdinalIgnoreCase));
							}
							this.WriteExtensibleMatch(item, text, text2);
							substrings = new Asn1Detector();
							substrings._i2(item);
							return substrings;
						}
				}
				int length = (filterType == 0) ? this.position : (this.position - 1);
				byte[] attributeBytes = new byte[length - start];
				for (int i = 0; i < attributeBytes.Length; i++)
					attributeBytes[i] = filterBytes[i+start];
				item._kpB(attributeBytes);
				this.position++;
				ByteBuffer valueBuffer = new ByteBuffer();
				// The value bytes drive filterType. A first ordinary byte makes it equality, a '*'
				// before any byte makes it presence, and a '*' after bytes, or a byte after a '*',
				// makes it substrings. For cn=ab*cd*ef the pieces become initial ab, any cd and
				// final ef, while cn=* stays presence.
				while (true) {
					byte current = this.filterBytes[this.position++];
					if (current == 0x2a) {
						switch (filterType){
							case 0:
								filterType = 0x87;
								break;

							case 0x87:
								filterType = 0xa4;
								break;

							case 0xa3:
								filterType = 0xa4;
								substrings = new Asn1Detector();
								substrings._KVD(valueBuffer._Qaf(), 0x80);
								break;

							case 0xa4: {
									byte[] anyBytes = valueBuffer._Qaf();
									if (anyBytes.Length != 0) {
										substrings._KVD(anyBytes, 0x81);
									}
									break;
								}

							// A '*' under >=, <= or ~= has no place in those forms and is
							// rejected.
							default:
								throw new MailException(0x14f, "Error in filter.");
						}
						valueBuffer = new ByteBuffer();
						continue;
					}
					if (current == 0x29) {
						switch (filterType){
							case 0x87:
								item = new Asn1Detector();
								item._KVD(attributeBytes, filterType);
								return item;

							case 0xa4:
								{
									byte[] finalBytes = valueBuffer._Qaf();
									if (finalBytes.Length != 0) {
										substrings._KVD(finalBytes, 130);
									}
									substrings._Fzh();
									item._i2(substrings);
									break;
								}
							case 0xa3:
							case 0xa5:
							case 0xa6:
							case 0xa8:
								item._kpB(valueBuffer._Qaf());
								break;

							case 0xa7:
								break;
						}
						item._Hnb(filterType);
						return item;
					}
					switch (filterType){
						case 0:
							filterType = 0xa3;
							break;

						case 0x87:
							filterType = 0xa4;
							substrings = new Asn1Detector();
							break;
					}
					// A backslash followed by a hex digit is a two-character escape, whose byte
					// comes from CryptoEngine._UzB. Any other byte after a backslash is taken
					// literally.
					if ((current == 0x5c) && ((((this.filterBytes[this.position] >= 0x30) && (this.filterBytes[this.position] <= 0x39)) || ((this.filterBytes[this.position] >= 0x41) && (this.filterBytes[this.position] <= 70))) || ((this.filterBytes[this.position] >= 0x61) && (this.filterBytes[this.position] <= 102)))){
						current = CryptoEngine._UzB(this.filterBytes, this.position);
						this.position += 2;
					} else if (current == 0x5c) {
						current = this.filterBytes[this.position++];
					}
					valueBuffer._Z4(current);
				}
			} catch (Exception exception) {
				string str = "Error in filter: " + MailException.GetMessage(exception);
				throw new MailException(0x14f, str);
			}
		}

		/// <summary>
		/// The composite tag is applied only after all children have been added, and the closing
		/// ')' is left unread.
		/// </summary>
		private void Parse(){
			try {
				if (this.filterBytes[this.position++] != 0x28) {
					throw new MailException(0x14f, "Error in filter.");
				}
				this.filterNode = new Asn1Detector();
				int type = 0;
				switch (this.filterBytes[this.position]) {
					case 0x26:
						type = 0xa0;
						break;

					case 0x7c:
						type = 0xa1;
						break;

					case 0x21:
						type = 0xa2;
						break;

					default:
						this.filterNode._i2(this.ParseItem());
						return;
				}
				this.position++;
				FilterParser subParser;
				while ((subParser = this.ReadSubFilter()) != null) {
					this.filterNode._i2(subParser.GetFilter());
				}
				this.filterNode._Hnb(type);
			} catch (Exception exception) {
				string str = "Error in filter: " + MailException.GetMessage(exception);
				throw new MailException(0x14f, str);
			}
		}

		/// <summary>
		/// Parses once and caches filterNode, so later calls return the same tree.
		/// </summary>
		internal Asn1Detector GetFilter(){
			if (this.filterNode == null) {
				this.Parse();
			}
			return this.filterNode;
		}
	}
}
