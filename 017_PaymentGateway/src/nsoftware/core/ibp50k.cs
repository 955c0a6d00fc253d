/*
 * Parses payment gateway responses into a ten-slot result record (akr) and handles the related
 * configuration options. A response takes one of three paths: b() splits name=value pairs into the
 * parallel lists akt and f, the four-argument a() splits delimited fields into g, and the
 * three-argument a() loads XML into i. Each path maps its data into the ten slots through a(int,
 * string), which strips CR, LF and surrounding quotes. v() answers later lookups from whichever of
 * akt, g or i holds data, checked in that order, so a leftover list from an earlier parse takes
 * priority.
 */
using System;

using nsoftware.core.j2cs;

namespace nsoftware.core
{
	using System.Runtime.Versioning;


	internal class ibp50k : ibp50dt
	{
		/// <summary>
		/// Names from b(), kept index-aligned with the values in f so that v() can look a name up
		/// in akt and read the value at the same position in f.
		/// </summary>
		protected internal ibp50n2 akt;
		protected internal ibp50n2 f;
		/// <summary>
		/// Fields from the delimited parse, read by zero-based number in v() and in the positions
		/// loop.
		/// </summary>
		protected internal ibp50n2 g;
		protected internal ibp50ad akp = new ibp50ad();
		protected internal ibp50s akq = new ibp50s();
		protected internal ibp50m7 akr = new ibp50m7();
		protected internal byte[] aks = ibp50h5.b;
		protected internal string h = ibp50h5.d;
		/// <summary>
		/// XML parser kept after the three-argument a() so that v() can query the same document
		/// later; v() throws 593 while it is null.
		/// </summary>
		protected internal ibp50j6 i = null;

		public ibp50k(object owner, object context) : base(owner, context)
		{
			e(false);
			d(true);
		}

		public ibp50m7 bg()
		{
			return akr;
		}

		public ibp50s bf()
		{
			return akq;
		}

		public ibp50ad bi()
		{
			return akp;
		}
		public void a(ibp50ad value)
		{
			akp = value;
		}
		/// <summary>
		/// Drops every byte of source that occurs anywhere in removeChars and compacts the rest in
		/// place; the inner loop restarts its scan after each dropped byte. Example: "a-b" with "-"
		/// gives "ab"; an empty removeChars leaves source unchanged.
		/// </summary>
		protected internal string d(string source, string removeChars)
		{
			byte[] sourceBytes = ibp50eb.e(source);
			byte[] removeBytes = ibp50eb.e(removeChars);
			int readPos = 0, writePos = 0;
			while (true)
			{
				int removeIndex = 0;
				while (removeIndex < removeBytes.Length && readPos < sourceBytes.Length)
				{
					if (sourceBytes[readPos] == removeBytes[removeIndex++])
					{
						readPos++;
						removeIndex = 0;
					}
				}
				if (readPos >= sourceBytes.Length)
				{
					break;
				}
				sourceBytes[writePos++] = sourceBytes[readPos++];
			}
			return ibp50eb.e(sourceBytes, 0, writePos);
		}
		protected internal void bd()
		{
			akr.a();
		}
		protected internal string w(string value)
		{
			return ibp50eb.c(3, value);
		}
		/// <summary>
		/// Slots 0 to 9 map to fixed fields of akr, in the same order as the read method below; any
		/// other index throws code 508. Surrounding quotes are removed only after CR and LF, so a
		/// value like "\"x\"\r\n" ends up as x.
		/// </summary>
		protected internal void a(int index, string value)
		{
			string text = value;
			text = text.Replace("\r", "");
			text = text.Replace("\n", "");
			text = y(text);
			switch (index)
			{
				case 0:
					akr.amo = text;
					break;
				case 1:
					akr.amu = text;
					break;
				case 2:
					akr.amm = text;
					break;
				case 3:
					akr.amn = text;
					break;
				case 4:
					akr.amv = text;
					break;
				case 5:
					akr.ams = text;
					break;
				case 6:
					akr.amp = text;
					break;
				case 7:
					akr.amt = text;
					break;
				case 8:
					akr.f = text;
					break;
				case 9:
					akr.amr = text;
					break;
				default:
					string message = "Error Indexing FieldVals.";
					throw (new ibp50gv(508, message));
			}
		}
		protected internal void a(ibp50bt target, int index)
		{
			switch (index)
			{
				case 0:
					target.d(akr.amo);
					break;
				case 1:
					target.d(akr.amu);
					break;
				case 2:
					target.d(akr.amm);
					break;
				case 3:
					target.d(akr.amn);
					break;
				case 4:
					target.d(akr.amv);
					break;
				case 5:
					target.d(akr.ams);
					break;
				case 6:
					target.d(akr.amp);
					break;
				case 7:
					target.d(akr.amt);
					break;
				case 8:
					target.d(akr.f);
					break;
				case 9:
					target.d(akr.amr);
					break;
				default:
					string message = "Error Indexing FieldVals.";
					throw (new ibp50gv(508, message));
			}
		}
		/// <summary>
		/// Answers from the pair lists first, then from the positional list, where name must parse
		/// as an int, and finally from the XML parser. A name such as "Tag@attr" reads an
		/// attribute; an "@" at position 0 is not split. Any failure in the XML lookup becomes code
		/// 599.
		/// </summary>
		public string v(string name)
		{
			string attribute;
			int atIndex;
			if (akt != null && akt.a() > 0)
				return f.b(akt.b(name));
			if (g != null && g.a() > 0)
				return g.b(int.Parse(name));
			if (i == null)
				throw new ibp50gv(593, "Empty response or this feature is has not availible for this gateway.");
			attribute = "";
			atIndex = name.IndexOf("@");
			if (atIndex > 0)
			{
				attribute = ibp50eb.a(name, atIndex + 1);
				name = ibp50eb.a(name, 0, atIndex);
			}
			try
			{
				i.t(name);
				if (attribute.Length > 0)
					return i.p(attribute);
				return i.aa();
			}
			catch (Exception)
			{
				throw new ibp50gv(599, "Invalid property name");
			}
		}
		/// <summary>
		/// Compares bytes one by one against the chars of text and returns false instead of reading
		/// past the end of the array.
		/// </summary>
		private bool MatchesAt(byte[] bytes, int offset, string text)
		{
			int index = 0;
			while (index < text.Length)
			{
				if (bytes.Length <= offset + index)
					return false;
				if (bytes[offset + index] != text[index])
					return false;
				index++;
			}
			return true;
		}
		/// <summary>
		/// Only the first '=' of a pair starts the value, so later '=' signs stay inside it.
		/// '&amp;', '\n' and 0x1C end a value. For example "A=1&amp;B=x&amp;amp;y" yields names A
		/// and B with values "1" and "x&amp;amp;y". names must hold at least ten entries.
		/// </summary>
		protected internal void b(string[] names, string response)
		{
			byte[] bytes = ibp50eb.e(response);
			int start, pos;
			bool inValue = false;
			int nameIndex;
			pos = start = 0;
			while (pos < bytes.Length)
			{
				char current = (char)bytes[pos];
				switch (current)
				{
					case '=':
						if (!inValue)
						{
							inValue = true;
							akt.a(ibp50eb.e(bytes, start, pos - start));
							start = pos + 1;
						}
						break;
					case '&':
					case '\n':
					case '\x001c':
						// These entities start with '&' but belong inside the value, so they must
						// not end it.
						if (current == '&' && (MatchesAt(bytes, pos, "&amp;") || MatchesAt(bytes, pos, "&apos;") || MatchesAt(bytes, pos, "&quot;")))
						{
							break;
						}
						inValue = false;
						f.a(ibp50eb.e(bytes, start, pos - start));
						start = pos + 1;
						break;
					default:
						break;
				}
				pos++;
			}
			// Trailing text with no terminator goes to values if a name is still waiting for one,
			// otherwise to names.
			if (start != pos)
			{
				if (akt.a() > f.a())
				{
					f.a(ibp50eb.e(bytes, start, pos - start));
				}
				else
				{
					akt.a(ibp50eb.e(bytes, start, pos - start));
				}
			}
			// The shorter list is passed the other list's count so that the matching loop below
			// reads both at the same positions.
			if (f.a() < akt.a())
			{
				f.a(akt.a());
			}
			else if (f.a() > akt.a())
			{
				akt.a(f.a());
			}
			// A name that matches several entries of names fills each of those slots; a later pair
			// with the same name overwrites an earlier one.
			for (pos = 0; pos < akt.a(); pos++)
			{
				for (nameIndex = 0; nameIndex < 10; nameIndex++)
				{
					if (ibp50eb.c(names[nameIndex], akt.b(pos)))
					{
						a(nameIndex, w(f.b(pos)));
					}
				}
			}
		}
		/// <summary>
		/// With quoted set, a quote right after a separator is skipped and one right before it is
		/// trimmed. For example "\"a\",\"b\"" split on ',' gives a and b\", and the trailing quote
		/// is removed later by y().
		/// </summary>
		protected internal void a(string[] positions, string response, char separator, bool quoted)
		{
			byte[] bytes = ibp50eb.e(response);
			int start = 0, pos = start;
			int length = 0;
			// With quoted set, the response must be non-empty, since byte 0 is read before any
			// length check.
			if ((quoted && bytes[start] == '\"'))
			{
				pos++;
				start++;
			}
			while (pos < bytes.Length)
			{
				if (bytes[pos] == separator)
				{
					length = pos - start;
					if (((quoted && pos > 0 && bytes[pos - 1] == '\"')) && length > 0)
						length--;
					g.a(ibp50eb.e(bytes, start, length));
					start = pos + 1;
					if (quoted && (start < bytes.Length && bytes[start] == '\"'))
					{
						pos++;
						start++;
					}
				}
				pos++;
			}
			if (start != pos)
			{
				g.a(ibp50eb.e(bytes, start, pos - start));
			}
			// A position of -1 leaves that slot untouched, and the first position at or past the
			// field count stops the loop, so later slots keep their old values.
			for (length = 0; length < 10; length++)
			{
				pos = int.Parse(positions[length]);
				if (pos == -1)
				{
					continue;
				}
				// Field numbers are zero-based, so pos must be below g.a().
				if (pos < g.a())
				{
					a(length, g.b(pos));
				}
				else
				{
					return;
				}
			}
		}
		/// <summary>
		/// Replaces non-overlapping matches from left to right. The index skips the match minus
		/// one, and the pos++ below adds the rest. Example: "aXXb", "XX", "-" gives "a-b". Text
		/// shorter than search at the end is appended unchanged.
		/// </summary>
		protected internal string d(string text, string search, string replacement)
		{
			ibp50n builder = new ibp50n();
			int pos = 0;
			while (pos <= text.Length - search.Length)
			{
				if (ibp50eb.c(ibp50eb.a(text, pos, pos + search.Length), search))
				{
					builder.a(replacement);
					pos += search.Length - 1;
				}
				else
				{
					builder.a(text[pos]);
				}
				pos++;
			}
			if (pos < text.Length)
				builder.a(ibp50eb.a(text, pos));
			return builder.a();
		}
		protected internal void bh()
		{
			akr.m();
		}
		/// <summary>
		/// The text inside ECHOTYPE1 goes straight into one slot. The ECHOTYPE3 block is parsed as
		/// XML with its element as the path prefix.
		/// </summary>
		protected internal void a(string[] paths, string response)
		{
			int start = response.IndexOf("<ECHOTYPE1>");
			int end = response.IndexOf("</ECHOTYPE1>");
			if (start != -1 && end != -1)
			{
				// 11 is the length of "<ECHOTYPE1>", so only the inner text is taken.
				akr.amu = ibp50eb.a(response, start + 11, end);
			}
			start = response.IndexOf("<ECHOTYPE3>");
			if (start == -1)
				return;
			end = response.IndexOf("</ECHOTYPE3>", start);
			if (end == -1)
				return;
			// 12 is the length of "</ECHOTYPE3>", so the closing tag is kept and the block stays
			// well formed.
			a(paths, ibp50eb.a(response, start, end + 12), "/ECHOTYPE3/");
		}
		/// <summary>
		/// Strips at most one leading and one trailing double quote; a lone "\"" becomes empty.
		/// </summary>
		protected internal string y(string text)
		{
			if (text.Length > 0 && text[0] == '\"')
				text = ibp50eb.a(text, 1);
			if (text.Length > 0 && text[text.Length - 1] == '\"')
				text = ibp50eb.a(text, 0, text.Length - 1);
			return text;
		}
		public void e(string name, string value)
		{
			if (akq == null)
				akq = new ibp50s();
			akq.b(new ibp50ab(name, value));
		}
		/// <summary>
		/// A parse error is rethrown with its original code, but with a fixed message.
		/// </summary>
		public void a(string[] paths, string response, string prefix)
		{
			i = new ibp50j6(null, ((ibp50h5)this).w);
			try
			{
				i.f();
				i.c(true);
				i.v(response);
			}
			catch (ibp50gv error)
			{
				throw new ibp50gv(error.a(), "Unable to parse response XML.");
			}
			// Unlike v(), an "@" at any index splits the path. A path that fails with ibp50gv is
			// skipped and its slot keeps its value, so one missing element does not stop the
			// others.
			for (int index = 0; index < 10; index++)
			{
				try
				{
					string path = prefix + paths[index];
					string attribute = "";
					int atIndex = path.IndexOf("@");
					if (atIndex != -1)
					{
						attribute = ibp50eb.a(path, atIndex + 1);
						path = ibp50eb.a(path, 0, atIndex);
					}
					i.t(path);
					if (attribute.Length > 0)
						a(index, i.i(attribute));
					else
						a(index, i.aa());
				}
				catch (ibp50gv)
				{
				}
			}
		}
		public virtual string z()
		{
			return "";
		}
		internal virtual void aa(byte[] data)
		{
		}
		public string be()
		{
			return ibp50eb.c(aks);
		}
		public void x(string secret)
		{
			aks = ibp50eb.f(secret);
		}
		/// <summary>
		/// Get and set options are handled here. FullRequest, RawResponse and TransferredHeaders
		/// are read-only here, so a set request for them falls through to the base handler.
		/// </summary>
		protected internal override string ej(ibp50ay option)
		{
			if (option.a("AIMHashSecret"))
			{
				if (option.c())
					return be();
				x(option.a());
				return ibp50h5.d;
			}
			if (option.a("RawRequest"))
			{
				if (option.c())
					return ibp50eb.b(bo());
				h = option.a();
				return ibp50h5.d;
			}
			if (option.a("FullRequest"))
			{
				if (option.c())
					return ibp50eb.b(base.bd) + bs();
			}
			if (option.a("RawResponse"))
			{
				if (option.c())
					return ibp50eb.b(cb());
			}
			if (option.a("TransferredHeaders"))
			{
				if (option.c())
					return by();
			}
			return base.ej(option);
		}
		protected internal void c(ibp50n builder, string tag, string value)
		{
			a(builder, tag, value, false);
		}
		/// <summary>
		/// Writes &lt;tag&gt;value&lt;/tag&gt;. An empty value is omitted unless always is true.
		/// </summary>
		protected internal void a(ibp50n builder, string tag, string value, bool always)
		{
			if ((always || value.Length != 0))
			{
				builder.a("<");
				builder.a(tag);
				builder.a(">");
				builder.a(value);
				builder.a("</");
				builder.a(tag);
				builder.a(">");
			}
		}
		/// <summary>
		/// Forwards the limit as a "MaxTransferredData=n" setting string.
		/// </summary>
		public void a(long maxData)
		{
			bl("MaxTransferredData=" + maxData);
		}
	}

}
