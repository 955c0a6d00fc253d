/*
 * Reads key and certificate material from three encodings: DER-encoded explicit elliptic-curve
 * parameters with a public point, XML key-value documents, and PEM text. PEM parsing is a
 * line-driven state machine in ParsePemBlocks built on ReadLine, SkipWhitespace, IsBase64Line and
 * ParseHeaders. When a block is written on a single line, ParsePemBlocks uses ExtractPemBody to
 * re-split it, and GetPemData picks one block type from the results. FindCertificateIndex selects
 * a certificate from a list by subject. The EC and XML readers report failure with MailException,
 * while the PEM helpers report it with null, empty or false results.
 */
using System;
using Common;
using System.Collections;
using System.Globalization;
using TlsHandshake;


namespace TlsHandshake
{
	internal partial class CertificateHelper
	{
		public static EcCurve ReadEcPublicKey(byte[] data)
		{
			// Fields are read in sequence from one reader, so the order of the _bKG, _ly and _MOd
			// calls below must match the encoded structure; the first _bKG result is not used.
			Asn1Node reader = new Asn1Node(data);
			reader._bKG();
			// The field and curve are nested elements, each read as bytes by _ly and parsed with
			// its own Asn1Node; _DUd is called once on the field reader before the prime is read.
			Asn1Node fieldReader = new Asn1Node(reader._ly());
			fieldReader._DUd();
			PrimeField field = new PrimeField(new BigNumber(1, fieldReader._ly()));
			Asn1Node curveReader = new Asn1Node(reader._ly());
			BigNumber a = new BigNumber(1, curveReader._ly());
			BigNumber b = new BigNumber(1, curveReader._ly());
			// The seed is optional: it is read only when _MOd on the curve reader returns false,
			// and otherwise it stays null.
			byte[] seed = null;
			if (!curveReader._MOd())
			{
				seed = curveReader._5ci();
			}
			EcCurveParams curveParams = new EcCurveParams(field, a, b, seed);
			byte[] encodedPoint = reader._ly();
			// Only the uncompressed form is accepted (first byte 4, then X, then Y), and the
			// coordinates take equal halves of the rest, so a 65-byte point gives two 32-byte
			// coordinates. Any other first byte throws.
			int coordLength = (encodedPoint.Length - 1) / 2;
			byte[] x = new byte[coordLength];
			byte[] y = new byte[coordLength];
			if (encodedPoint[0] == 4)
			{
				System.Array.Copy(encodedPoint, 1, x, 0, coordLength);
				System.Array.Copy(encodedPoint, 1 + coordLength, y, 0, coordLength);
			}
			else
			{
				throw new MailException("Unsupported ECPoint format.");
			}
			EcPointCoords point = new EcPointCoords(new BigNumber(1, x), new BigNumber(1, y));
			BigNumber order = new BigNumber(1, reader._ly());
			// The cofactor is optional and defaults to 1 when _MOd on the outer reader returns
			// true.
			int cofactor = 1;
			if (!reader._MOd()) {
				cofactor = reader._bKG();
			}
			return new EcCurve(curveParams, point, order, cofactor);
		}

		/// <summary>
		/// Appends to the caller's lists rather than replacing them, so the final emptiness check
		/// also counts entries that were present before the call.
		/// </summary>
		public static void ReadXmlKeyValue(string xml, ObjectList certificates, ObjectList keys)
		{
			// A plain substring test on the raw text decides whether to parse at all; when none of
			// the three names occurs, the same 271 error is thrown as when parsing finds nothing.
			if ((xml.IndexOf("DSAKeyValue", StringComparison.Ordinal) >= 0) || (xml.IndexOf("RSAKeyValue", StringComparison.Ordinal) >= 0) || (xml.IndexOf("X509Data", StringComparison.Ordinal) >= 0))
			{
				DocumentLoader loader = new DocumentLoader(null, new object());
				loader.SetBuildDom(true);
				loader.WriteRaw(xml);
				// Depth-first walk with pending used as a stack: the last item is popped and a
				// non-matching node's children are pushed in order, so siblings are visited in
				// reverse document order and results are appended in that order. Children of a
				// matched element are not descended into.
				ObjectList pending = new ObjectList();
				if (loader.RootNode != null) {
					pending.Add(loader.RootNode);
				}
				while (pending.Count > 0)
				{
					XmlNode current = (XmlNode)pending[pending.Count - 1];
					pending.RemoveAt(pending.Count - 1);
					if (current.MatchesName("X509Data"))
			        {
						// Each X509Data element yields at most one certificate: the
						// X509Certificate child returned by FindChildByName, converted with
						// StringUtil._djj.
						XmlNode node = current.FindChildByName("X509Certificate");
						if (null != node)
				        {
							certificates.Add(new CertificateData(StringUtil._djj(node.GetContent())));
						}
					}
					else if (current.MatchesName("RSAKeyValue"))
				    {
						KeyMaterial2 rsaKey = new KeyMaterial2();
						// _Reh is 1 here and 2 for DSAKeyValue. Each recognised child fills the
						// matching field, unknown children are ignored, and absent ones leave
						// their field unset.
						rsaKey._Reh = 1;
						for (int i = 0; i < current.CountChildren(); i++)
				        {
							XmlNode node = current.GetChildAt(i);
							if (node.MatchesName("Modulus"))
					        {
								rsaKey._BQe.Modulus = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("Exponent"))
					        {
								rsaKey._BQe.Exponent = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("D"))
					        {
								rsaKey._BQe.D = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("P"))
					        {
								rsaKey._BQe.P = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("Q"))
					        {
								rsaKey._BQe.Q = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("InverseQ"))
					        {
								rsaKey._BQe.InverseQ = StringUtil._djj(node.GetContent());
							}
						}
						keys.Add(rsaKey);
					}
			        else if (current.MatchesName("DSAKeyValue"))
			        {
						KeyMaterial2 dsaKey = new KeyMaterial2();
						dsaKey._Reh = 2;
						for (int i = 0; i < current.CountChildren(); i++)
				        {
							XmlNode node = current.GetChildAt(i);
							if (node.MatchesName("P"))
					        {
								dsaKey._HyH.P = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("Q"))
					        {
								dsaKey._HyH.Q = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("G"))
					        {
								dsaKey._HyH.G = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("Y"))
					        {
								dsaKey._HyH.Y = StringUtil._djj(node.GetContent());
							}
					        else if (node.MatchesName("X"))
					        {
								dsaKey._HyH.X = StringUtil._djj(node.GetContent());
							}
						}
						keys.Add(dsaKey);
					}
			        else
			        {
						for(int i = 0; i < current.CountChildren(); i++)
							pending.Add(current.GetChildAt(i));
					}
				}
		        // Reached when the markers occurred in the text but neither list holds anything
		        // after the walk.
		        if (certificates.Count <= 0 && keys.Count <= 0)
		        {
					throw new MailException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
	        else
	        {
				throw new MailException(271, "Cannot open certificate store: XML encoding method is unknown.");
			}
		}
		
		/// <summary>
		/// Three-tier match. An empty, null or "*" subject selects the first non-null entry. A
		/// DnContains hit on the raw or normalized names returns at once. Otherwise the first
		/// case-insensitive substring hit is kept in width and returned only if no later entry
		/// gives a DnContains hit. Null entries are skipped, and -1 means no match.
		/// </summary>
		public static int FindCertificateIndex(ObjectList certificates, string subject)
		{
			if (certificates.Count == 0)
			{
				return -1;
			}
			int width = -1;
			for (int i = 0; i < certificates.Count; i++)
			{
				if (certificates[i] != null)
				{
					string name = EncodeSshKey(((ExtendedCertificateOrCertificate)certificates[i]).CertificateOption._g2d._Jxj._4NB);
					if ((subject == null) || (subject.Length == 0) || (subject.Equals("*")))
					{
						return i;
					}
					if ((DnContains(name, subject) || DnContains(NormalizeDistinguishedName(name), NormalizeDistinguishedName(subject))))
					{
						return i;
					}
					else
					{
						if (width < 0)
						{
							if ((name.ToLower(CultureInfo.InvariantCulture).IndexOf(subject.ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) >= 0) || (NormalizeDistinguishedName(name).ToLower(CultureInfo.InvariantCulture).IndexOf(NormalizeDistinguishedName(subject.ToLower(CultureInfo.InvariantCulture)), StringComparison.Ordinal) >= 0))
							{
								width = i;
							}
						}
					}
				}
			}
			return width;
		}

		private static int ReadLine(string e, int o, string[] @as)
		{
			@as[0] = "";
			int by;
			for (by = o; by < e.Length; by++)
			{
				if (e[by] == '\r' || e[by] == '\n')
				{
					break;
				}
			}
			@as[0] = StringUtil._Cad(e, o, by);
			if (by + 1 < e.Length && e[by] == '\r' && e[by + 1] == '\n')
			{
				return by + 2;
			}
			if (by < e.Length)
			{
				return by + 1;
			}
			return by;
		}

		/// <summary>
		/// Accepts only base64 alphabet characters, with '=' allowed only as the last character or
		/// as a final "=="; an empty string returns true, which lets ParsePemBlocks treat blank
		/// lines as part of a body.
		/// </summary>
		private static bool IsBase64Line(string s)
		{
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '/' || c == '+')
                {
                    continue;
                }
                if (c < '0' || c > '9')
                {
                    if (c < 'a' || c > 'z')
                    {
                        if (c < 'A' || c > 'Z')
                        {
                            if (c == '=' && i + 1 == s.Length)
                            {
                                return true;
                            }
                            if (c == '=' && i + 2 == s.Length && s[i + 1] == '=')
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }
            return true;
		}
		
		private static int SkipWhitespace(string s, int i)
		{
			for (; i < s.Length && (s[i] == ' ' || s[i] == '\t' || s[i] == '\r' || s[i] == '\n'); i++)
			{
			}
			return i;
		}
		
		/// <summary>
		/// Parses "Name: value" entries separated by CRLF, the form in which ParsePemBlocks joins
		/// header lines. Parsing continues while a colon remains at or after i, so trailing text
		/// without a colon is ignored. Names and values are trimmed, and null is returned instead
		/// of an empty table.
		/// </summary>
		private static Hashtable ParseHeaders(string e)
		{
			Hashtable o = new Hashtable();
			if (e != null && e.Length > 0)
			{
				int i = 0;
				while (i < e.Length && e.IndexOf(':', i) > 0)
				{
					string name = "";
					string value = "";
					for (; e[i] != ':'; i++)
					{
						name += e[i].ToString();
					}
					i++;
					for (; i < e.Length && e[i] == ' '; i++)
					{
					}
					while (i < e.Length && e[i] != '\r')
					{
						// A backslash followed by CRLF is a continuation: all three characters are
						// dropped and the value carries on from the next line.
						if (e[i] == '\\' && i + 2 < e.Length && e[i + 1] == '\r' && e[i + 2] == '\n')
						{
							i += 3;
							continue;
						}
						value += e[i].ToString();
						i++;
					}
					// Skips the CRLF that ends the entry; the value loop stopped on its CR.
					i += 2;
                    name = name.Trim();
                    value = value.Trim();
					NetworkHelpers.SyncSet(o, name, value);
				}
			}
			if (o.Count <= 0)
			{
				return null;
			}
			return o;
		}

		/// <summary>
		/// Rebuilds a one-line PEM block as header, body and footer joined by CRLF. It returns ""
		/// when a delimiter is missing or the labels differ. Example: "-----BEGIN X----- AAAA
		/// -----END X-----" finds the header's closing dashes at 12, the fifth dash moves index to
		/// 17, the body " AAAA " runs to the footer at 23, and both header and footer strip to the
		/// label "X".
		/// </summary>
		public static string ExtractPemBody(string str)
		{
			TextBuilder builder = new TextBuilder();
			str = str.Trim();
			if (!str.StartsWith("----", StringComparison.Ordinal))
			{
				return "";
			}
			int index = str.IndexOf("----", 4, StringComparison.Ordinal);
			if (index < 0)
			{
				return "";
			}
			index += 4;
			// The label is the header with dashes, tabs and the word BEGIN removed; the footer is
			// reduced the same way with END, and the two must compare equal.
			string @string = StringUtil._Cad(str, 0, index).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", "").Trim();
			if (index < str.Length && str[index] == '-')
			{
				index++;
			}
			builder.AppendString(StringUtil._Cad(str, 0, index)).AppendString("\r\n");
			int pemstart2 = str.IndexOf("----", index, StringComparison.Ordinal);
			if (pemstart2 < 0)
			{
				return "";
			}
			builder.AppendString(StringUtil._Cad(str, index, pemstart2)).AppendString("\r\n");
			string s = str.Substring(pemstart2);
			if (!s.EndsWith("----", StringComparison.Ordinal))
			{
				return "";
			}
			if (!@string.Equals(s.Replace('-', ' ').Replace('\t', ' ').Replace("END", "").Trim()))
			{
				return "";
			}
			builder.AppendString(s);
			return builder.ToText();
		}

		private enum EncodingState
		{
			Init,
			PostType,
			ChainedPEM,
			String,
			Base64,
			End,
			Done = FinalState
		}

		/// <summary>
		/// Appends each complete block's type, header table (null when there are no headers) and
		/// decoded bytes to the three lists at the same index. Parsing stops at the first malformed
		/// line but keeps blocks already appended. The result is true whenever types is non-empty,
		/// including entries the caller passed in.
		/// </summary>
		public static bool ParsePemBlocks(string s, ObjectList types, ObjectList options, ObjectList values)
		{
            int pos = 0;
            int length = s.Length;
			EncodingState state = EncodingState.Init;
			string type = "";
			Hashtable optdesc = null;
			byte[] rawbytes = null;
			string[] line = new string[] { "" };
			string captype = "";
			string description = null;
			TextBuffer inpem = null;
			// End must run even after the last line has been consumed, because the END line read
			// by the Base64 state is checked there; a body that reaches end of input with no END
			// line adds nothing.
			while (pos < length || state == EncodingState.End)
			{
				switch (state)
				{
				case EncodingState.Init:
				{
					type = "";
					captype = "";
					pos = SkipWhitespace(s, pos);
					pos = ReadLine(s, pos, line);
					line[0] = (line[0] ?? "").Trim();
					// Lines not framed by dashes are skipped, so text before or between blocks is
					// ignored.
					if (!line[0].StartsWith("----", StringComparison.Ordinal) || !line[0].EndsWith("----", StringComparison.Ordinal))
					{
						break;
					}
					// If reading the BEGIN line used up the whole input, the block was written on
					// one line. Done reformats it with ExtractPemBody and restarts from 0, and if
					// that returns "" the length becomes 0 and the loop ends.
					if (pos == length)
					{
						// only one pem
						pos = 0;
						state = EncodingState.Done;
						continue;
					}
					state = EncodingState.PostType;
					break;
				}
				case EncodingState.PostType:
				{
					string temp = line[0];
					// Counts the leading dashes; only runs of 4 or 5 are accepted, and the line
					// must end with the same run. The rest must start with "BEGIN ", and what
					// follows becomes the type that the END line must repeat.
					for (int i = 0; i < temp.Length && temp[i] == '-'; i++)
					{
						captype += temp[i].ToString();
					}
					if (captype.Length == 4 || captype.Length == 5)
					{
						if (temp.EndsWith(captype, StringComparison.Ordinal))
						{
							temp = StringUtil._Cad(temp, captype.Length, (temp.Length - captype.Length)).Trim();
							if (temp.StartsWith("BEGIN ", StringComparison.Ordinal))
							{
								type = temp.Substring("BEGIN ".Length).Trim();
								state = EncodingState.ChainedPEM;
								break;
							}
						}
					}
					// Setting description ends the loop after this pass; the message itself is
					// never returned.
					description = "Invalid begin: " + temp;
					break;
				}
				case EncodingState.ChainedPEM:
				{
					// Looks at the next line without moving pos, so the chosen state reads that
					// line again. A base64 or blank line starts the body, and a line with a colon
					// starts the headers.
					ReadLine(s, pos, line);
					line[0] = (line[0] ?? "").Trim();
					inpem = new TextBuffer();
					optdesc = null;
					if (IsBase64Line(line[0]))
					{
						state = EncodingState.Base64;
						break;
					}
					if (line[0].Contains(":"))
					{
						state = EncodingState.String;
						break;
					}
					description = "Invalid PEM line: " + line[0];
					break;
				}
				case EncodingState.String:
				{
					pos = ReadLine(s, pos, line);
					line[0] = (line[0] ?? "").Trim();
					if (line[0].Length > 0)
					{
						// A non-empty base64 line ends the headers unless the _2Yb check on a
						// backslash succeeds, which keeps continuation lines in the header text.
						// The headers gathered so far are parsed, and the body line is passed to
						// _kFd.
						if (!inpem._2Yb("\\") && IsBase64Line(line[0]))
						{
							optdesc = ParseHeaders(inpem._3aF());
							inpem._kFd(line[0]);
							state = EncodingState.Base64;
							break;
						}
						// Header lines are joined with CRLF so that ParseHeaders can split them
						// and recognise backslash continuations.
						if (inpem._0gC() > 0)
						{
							inpem._YzG("\r\n");
						}
						inpem._YzG(line[0]);
						break;
					}
					// A blank line also ends the headers; after they are parsed, _KXf is called on
					// the buffer before any body lines are appended.
					optdesc = ParseHeaders(inpem._3aF());
					inpem._KXf();
					state = EncodingState.Base64;
					break;
				}
				case EncodingState.Base64:
				{
					pos = ReadLine(s, pos, line);
					line[0] = (line[0] ?? "").Trim();
					// Body lines are concatenated without separators. The first line that is not
					// base64, normally the END line, ends the body and stays in line[0] for the
					// End state.
					if (IsBase64Line(line[0]))
					{
						inpem._YzG(line[0]);
						break;
					}
					rawbytes = StringUtil._djj(inpem.ToString());
					state = EncodingState.End;
					break;
				}
				case EncodingState.End:
				{
					string temp = line[0];
					// The END line must use the same dash run as the BEGIN line and name the same
					// type.
					if (temp.StartsWith(captype, StringComparison.Ordinal) && temp.EndsWith(captype, StringComparison.Ordinal))
					{
						temp = StringUtil._Cad(temp, captype.Length, (temp.Length - captype.Length));
						temp = temp.Trim();
						if (temp.Equals("END " + type))
						{
							types.Add(type);
							options.Add(optdesc);
							values.Add(rawbytes);
							state = EncodingState.Init;
							break;
						}
					}
					description = "Invalid end: " + temp;
					break;
				}
				case EncodingState.Done:
				{
					// After reformatting, the header line is followed by body and footer lines, so
					// pos is not at length after Init and Done is not reached again.
					s = ExtractPemBody(s);
					pos = 0;
					length = s.Length;
					state = EncodingState.Init;
					break;
				}
				}
				if (description != null)
				{
					break;
				}
			}
			return types.Count > 0;
		}
		
		public static byte[] GetPemData(string e, string o)
		{
			// The substring checks skip parsing when either marker is absent. Otherwise all blocks
			// are parsed and the bytes of the first block whose type equals o exactly are
			// returned, or null. A block parsed before a later failure can still be found.
			if (e.Contains("BEGIN " + o) && e.Contains("END " + o))
			{
				ObjectList types = new ObjectList();
				ObjectList options = new ObjectList();
				ObjectList values = new ObjectList();
				if (!ParsePemBlocks(e, types, options, values))
				{
					return null;
				}
				for (int i = 0; i < types.Count; i++)
				{
					if (((string)o).Equals(types[i]))
					{
						return (byte[])values[i];
					}
				}
			}
			return null;
		}

		public static void ImportEntry(CertificateCollection e, byte[] o, string password)
		{
			// Forwards to ParseInputData with pub set to false and the remaining arguments null.
			ParseInputData(e, o, /* pub = */ false, password, null, null, null);
			return;
		}
	}
}
