/*
 * Reads key and certificate material from three forms: explicit elliptic-curve domain parameters,
 * XML key-value documents and PEM-armored text. ParsePemBlocks is a line-driven state machine
 * built on ReadLine, SkipWhitespace, IsBase64Line and ParseHeaders. When a dash-framed line runs
 * to the end of the text, it rebuilds the text with NormalizePemText and starts over. GetPemBlock
 * runs that parser and picks one labelled block. ParseXmlKeyValue walks an XML tree and fills the
 * caller's certificate and key lists, FindCertificateIndex searches a certificate list by subject,
 * and WriteKey forwards its arguments to ParseInput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace CertificateTools
{
	internal partial class KeyCodec
	{

		/// <summary>
		/// Builds elliptic-curve domain parameters from nested structures in a fixed order: field,
		/// curve coefficients with an optional seed, generator point, order, and an optional
		/// cofactor. The result is EcDomainParameters, not a private scalar.
		/// </summary>
		public static EcDomainParameters ReadEcPrivateKey(byte[] data)
		{
			DerWriter sequence = new DerWriter(data);
			sequence._qqc();
			// The field prime comes from its own nested reader, so the first value read from that
			// reader is consumed and dropped before the prime is read.
			DerWriter fieldId = new DerWriter(sequence._WKg());
			fieldId._uSF();
			PrimeField field = new PrimeField(new BigIntValue(1, fieldId._WKg()));
			DerWriter curveReader = new DerWriter(sequence._WKg());
			BigIntValue a = new BigIntValue(1, curveReader._WKg());
			BigIntValue b = new BigIntValue(1, curveReader._WKg());
			byte[] seed = null;
			// The seed stays null unless curveReader._WHe() returns false after a and b have been
			// read.
			if (!curveReader._WHe())
			{
				seed = curveReader._ufC();
			}
			EllipticCurve curve = new EllipticCurve(field, a, b, seed);
			byte[] encodedPoint = sequence._WKg();
			// Example: a 65-byte point gives (65 - 1) / 2 = 32 bytes for each of x and y.
			int coordinateLength = (encodedPoint.Length - 1) / 2;
			byte[] x = new byte[coordinateLength];
			byte[] y = new byte[coordinateLength];
			// A leading byte of 4 marks the uncompressed point form, which is X followed by Y. Any
			// other prefix, compressed points included, is rejected.
			if (encodedPoint[0] == 4)
			{
				Asn1Support.ArrayUtil._V1e(encodedPoint, 1, x, 0, coordinateLength);
				Asn1Support.ArrayUtil._V1e(encodedPoint, 1 + coordinateLength, y, 0, coordinateLength);
			}
			else
			{
				throw new NativeException("Unsupported ECPoint format.");
			}
			EcPoint generator = new EcPoint(new BigIntValue(1, x), new BigIntValue(1, y));
			BigIntValue order = new BigIntValue(1, sequence._WKg());
			// Defaults to 1 unless sequence._WHe() returns false, in which case the cofactor value
			// is read instead.
			int cofactor = 1;
			if (!sequence._WHe())
			{
				cofactor = sequence._qqc();
			}
			return new EcDomainParameters(curve, generator, order, cofactor);
		}

		/// <summary>Reads the certificates and keys described by an XML string.</summary>
		/// <param name="xml">XML string.</param>
		/// <param name="certificates">List of the certificates.</param>
		/// <param name="keys">List of the RSA or DSA keys.</param>
		/// <exception cref="NativeException"/>
		public static void ParseXmlKeyValue(string xml, Asn1Support.ObjectList certificates, Asn1Support.ObjectList keys)
		{
			// This substring check is only a quick filter before parsing. Text with none of the
			// three markers fails with the same error raised when parsing finds nothing.
			if (xml.IndexOf("DSAKeyValue", StringComparison.OrdinalIgnoreCase) >= 0 ||
				xml.IndexOf("RSAKeyValue", StringComparison.OrdinalIgnoreCase) >= 0 ||
				xml.IndexOf("X509Data", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				XmlParser parser = new XmlParser(null, new object());
				parser.SetBuildDom(true);
				parser.WriteText(xml);
				// A stack of nodes still to visit. The last node added is visited first, so the
				// tree is walked depth-first and sibling nodes are taken in reverse order.
				Asn1Support.ObjectList pending = new Asn1Support.ObjectList();
				if (parser.rootNode != null)
				{
					pending.Add(parser.rootNode);
				}
				while (pending.Count > 0)
				{
					ElementNode node = (ElementNode)pending[pending.Count - 1];
					pending.RemoveAt(pending.Count - 1);
					// An X509Data node adds at most one certificate, from the child returned by
					// FindChild, and its other children are never visited.
					if (node.Matches("X509Data"))
					{
						ElementNode certificateNode = node.FindChild("X509Certificate");
						if (certificateNode != null)
						{
							certificates.Add(new CertificateEntry(StringUtil._96E(certificateNode.GetText())));
						}
					}
					else
					{
						if (node.Matches("RSAKeyValue"))
						{
							KeyStore rsaKey = new KeyStore();
							// KeyType 1 marks an RSA entry, and 2 marks a DSA entry below.
							// Unrecognized child elements are ignored, and a key whose values are
							// all missing is still added.
							rsaKey.KeyType = 1;
							for (int i = 0; i < node.GetCount(); i++)
							{
								ElementNode child = node.GetChildAt(i);
								if (child.Matches("Modulus"))
								{
									rsaKey.RsaKey.Modulus = StringUtil._96E(child.GetText());
								}
								else
								{
									if (child.Matches("Exponent"))
									{
										rsaKey.RsaKey.Exponent = StringUtil._96E(child.GetText());
									}
									else
									{
										if (child.Matches("D"))
										{
											rsaKey.RsaKey.D = StringUtil._96E(child.GetText());
										}
										else
										{
											if (child.Matches("P"))
											{
												rsaKey.RsaKey.P = StringUtil._96E(child.GetText());
											}
											else
											{
												if (child.Matches("Q"))
												{
													rsaKey.RsaKey.Q = StringUtil._96E(child.GetText());
												}
												else
												{
													if (child.Matches("InverseQ"))
													{
														rsaKey.RsaKey.InverseQ = StringUtil._96E(child.GetText());
													}
												}
											}
										}
									}
								}
							}
							keys.Add(rsaKey);
						}
						else
						{
							if (node.Matches("DSAKeyValue"))
							{
								KeyStore dsaKey = new KeyStore();
								dsaKey.KeyType = 2;
								for (int i = 0; i < node.GetCount(); i++)
								{
									ElementNode child = node.GetChildAt(i);
									if (child.Matches("P"))
									{
										dsaKey.DsaKey.P = StringUtil._96E(child.GetText());
									}
									else
									{
										if (child.Matches("Q"))
										{
											dsaKey.DsaKey.Q = StringUtil._96E(child.GetText());
										}
										else
										{
											if (child.Matches("G"))
											{
												dsaKey.DsaKey.G = StringUtil._96E(child.GetText());
											}
											else
											{
												if (child.Matches("Y"))
												{
													dsaKey.DsaKey.Y = StringUtil._96E(child.GetText());
												}
												else
												{
													if (child.Matches("X"))
													{
														dsaKey.DsaKey.X = StringUtil._96E(child.GetText());
													}
												}
											}
										}
									}
								}
								keys.Add(dsaKey);
							}
							else
							{
								// Only nodes that are neither key nor certificate containers have
								// their children pushed. Key-value nodes nested under a matched
								// container are therefore never reached.
								for (int i = 0; i < node.GetCount(); i++)
								{
									pending.Add(node.GetChildAt(i));
								}
							}
						}
					}
				}
				// Parsing that succeeds but yields nothing is treated as an unknown encoding.
				// Entries already in the caller's lists from earlier calls count toward this test.
				if (certificates.Count <= 0 && keys.Count <= 0)
				{
					throw new NativeException(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			}
			else
			{
				throw new NativeException(271, "Cannot open certificate store: XML encoding method is unknown.");
			}
		}

		/// <summary>
		/// Returns the index of the first X509 certificate in the list matching
		/// the given subject, or of the first partial match, or -1.
		/// </summary>
		public static int FindCertificateIndex(Asn1Support.ObjectList certificates, string subject)
		{
			// The returned index is the first exact match when one exists. Otherwise it is the
			// first partial match, and -1 when there is neither. Null entries are skipped.
			if (certificates.Count == 0)
			{
				return -1;
			}
			int partialMatch = -1;
			for (int i = 0; i < certificates.Count; i++)
			{
				if (certificates[i] != null)
				{
					string certificateSubject = EncodeBase64Compact(((RawCertificate)certificates[i])._JoI._JWC._cuH._ZBb);
					// A null, empty or "*" subject matches the first non-null certificate.
					if (subject == null || subject.Length == 0 || subject.Equals("*"))
					{
						return i;
					}
					if (DistinguishedNameContains(certificateSubject, subject) || DistinguishedNameContains(NormalizeDistinguishedName(certificateSubject), NormalizeDistinguishedName(subject)))
					{
						return i;
					}
					// Only the first partial match is recorded. Later entries can still return at
					// once on an exact match.
					if (partialMatch < 0)
					{
						// The partial test is a case-insensitive substring check, tried on the raw
						// subject strings and then on the normalized ones.
						if (certificateSubject.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture))
							|| NormalizeDistinguishedName(certificateSubject).ToLower(System.Globalization.CultureInfo.InvariantCulture)
							.Contains(NormalizeDistinguishedName(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture))))
						{
							partialMatch = i;
						}
					}
				}
			}
			return partialMatch;
		}

		/// <summary>
		/// Parses the next line of input text ending in \r, \n or \r\n, returning
		/// the line without the end characters.
		/// </summary>
		private static int ReadLine(string text, int start, string[] line)
		{
			line[0] = string.Empty;
			int end = start;
			for (; end < text.Length && text[end] != '\r' && text[end] != '\n'; end++)
			{
			}
			line[0] = StringUtil._kUA(text, start, end);
			if (end + 1 < text.Length && text[end] == '\r' && text[end + 1] == '\n')
			{
				return end + 2;
			}
			if (end < text.Length)
			{
				return end + 1;
			}
			return end;
		}

		/// <summary>
		/// An empty line counts as base64, so blank lines inside a body are accepted. Padding '='
		/// may appear only as the last one or two characters: "QUJD=" passes, "AB=C" fails.
		/// </summary>
		private static bool IsBase64Line(string line)
		{
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i];
				if (c != '/' && c != '+')
				{
					if (c < '0' || c > '9')
					{
						if (c < 'a' || c > 'z')
						{
							if (c < 'A' || c > 'Z')
							{
								if (c == '=' && i + 1 == line.Length)
								{
									return true;
								}
								if (c == '=' && i + 2 == line.Length && line[i + 1] == '=')
								{
									return true;
								}
								return false;
							}
						}
					}
				}
			}
			return true;
		}
		
		private static int SkipWhitespace(string text, int index)
		{
			for (; index < text.Length && (text[index] == ' ' || text[index] == '\t' || text[index] == '\r' || text[index] == '\n'); index++)
			{
			}
			return index;
		}

		/// <summary>
		/// Converts an text input of the form Name:Value\r\nName:Value...
		/// into a hashtable, handling the special case of \ at the end of the line.
		/// <b>It is important to note that this routine expects the end of line to
		/// be \r\n.</b>
		/// </summary>
		private static System.Collections.Hashtable ParseHeaders(string text)
		{
			// Keys end at the first ':', and leading spaces of the value are skipped. A backslash
			// directly before \r\n joins the next line into the same value. After each value two
			// characters are skipped, which assumes \r\n.
			System.Collections.Hashtable headers = new System.Collections.Hashtable();
			if (text != null && text.Length > 0)
			{
				int position = 0;
				// The loop stops once no ':' remains after the current position. A colon found at
				// index 0 also stops it, because the test is greater than zero.
				while (position < text.Length && text.IndexOf(':', position) > 0)
				{
					string key = string.Empty;
					string value = string.Empty;
					for (; text[position] != ':'; position++)
					{
						key += text[position].ToString();
					}
					position++;
					for (; position < text.Length && text[position] == ' '; position++)
					{
					}
					while (position < text.Length && text[position] != '\r')
					{
						if (text[position] == '\\' && position + 2 < text.Length 
							&& text[position + 1] == '\r' && text[position + 2] == '\n')
						{
							position += 3;
						}
						else
						{
							value += text[position].ToString();
							position++;
						}
					}
					position += 2;
					key = key.Trim();
					value = value.Trim();
					ThreadWaiter._oFI(headers, key, value);
				}
			}
			// Returns null rather than an empty table when no header was found, and callers store
			// that null as the block's header entry.
			if (headers.Count <= 0)
			{
				return null;
			}
			return headers;
		}

		/// <summary>
		/// Puts a single-line PEM block back into three lines: header, body and footer, joined by
		/// \r\n. Returns empty when the framing is missing or when the footer label differs from
		/// the header label.
		/// </summary>
		public static string NormalizePemText(string text)
		{
			Asn1Support.TextBuffer result = new Asn1Support.TextBuffer();
			text = text.Trim();
			if (!text.StartsWith("----", StringComparison.OrdinalIgnoreCase))
			{
				return string.Empty;
			}
			// The search starts at 4 to skip the opening dashes. For "-----BEGIN X-----" it finds
			// index 12, headerEnd becomes 16, and a fifth dash at 16 moves it to 17.
			int headerEnd = text.IndexOf("----", 4, StringComparison.OrdinalIgnoreCase);
			if (headerEnd < 0)
			{
				return string.Empty;
			}
			headerEnd += 4;
			// The label is the header with dashes and tabs turned into spaces and "BEGIN" removed.
			// It must equal the footer treated the same way with "END" removed.
			string label = StringUtil._kUA(text, 0, headerEnd).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", string.Empty).Trim();
			if (headerEnd < text.Length && text[headerEnd] == '-')
			{
				headerEnd++;
			}
			result.AppendString(StringUtil._kUA(text, 0, headerEnd)).AppendString("\r\n");
			int footerStart = text.IndexOf("----", headerEnd, StringComparison.OrdinalIgnoreCase);
			if (footerStart < 0)
			{
				return string.Empty;
			}
			result.AppendString(StringUtil._kUA(text, headerEnd, footerStart)).AppendString("\r\n");
			string footer = StringUtil._Oob(text, footerStart);
			if (!footer.EndsWith("----", StringComparison.OrdinalIgnoreCase))
			{
				return string.Empty;
			}
			if (!label.Equals(footer.Replace('-', ' ').Replace('\t', ' ').Replace("END", string.Empty).Trim()))
			{
				return string.Empty;
			}
			result.AppendString(footer);
			return result.ToText();
		}

		/// <summary>
		/// Given a string containing an unknown number of PEM encoded data objects,
		/// attempt to locate them and return them, along with all of the headers
		/// in the proper list.
		/// </summary>
		public static bool ParsePemBlocks(string text, Asn1Support.ObjectList names, Asn1Support.ObjectList headers, Asn1Support.ObjectList blocks)
		{
			int position = 0;
			int length = text.Length;
			// States: 0 finds a dash-framed line, 1 checks it as BEGIN, 2 peeks at the first
			// content line, 3 collects headers, 4 collects base64 and 5 checks END. LegacyKeyLimit
			// reparses normalized text.
			int state = 0;
			string name = string.Empty;
			System.Collections.Hashtable header = null;
			byte[] data = null;
			string[] line = new string[1] {
				string.Empty
			};
			string dashes = string.Empty;
			string error = null;
			TextBuffer buffer = null;
			while (position < length)
			{
				if (state == 0)
				{
					name = string.Empty;
					dashes = string.Empty;
					position = SkipWhitespace(text, position);
					position = ReadLine(text, position, line);
					line[0] = line[0].Trim();
					if (!line[0].StartsWith("----", StringComparison.OrdinalIgnoreCase) 
						|| !line[0].EndsWith("----", StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					// A framed line that consumed the rest of the text means the whole block sits
					// on one line, so the text is normalized and scanned again from 0.
					if (position == text.Length)
					{
						position = 0;
						state = LegacyKeyLimit;
						continue;
					}
					state = 1;
				}
				if (state == 1)
				{
					string begin = line[0];
					for (int i = 0; i < begin.Length && begin[i] == '-'; i++)
					{
						dashes += begin[i].ToString();
					}
					// Four or five dashes are accepted. The same dash string must close the BEGIN
					// line and frame the END line, so "-----BEGIN CERTIFICATE-----" yields the
					// name CERTIFICATE.
					if (dashes.Length == 4 || dashes.Length == 5)
					{
						if (begin.EndsWith(dashes, StringComparison.OrdinalIgnoreCase))
						{
							begin = StringUtil._kUA(begin, dashes.Length, begin.Length - dashes.Length).Trim();
							if (begin.StartsWith("BEGIN ", StringComparison.OrdinalIgnoreCase))
							{
								name = StringUtil._Oob(begin, "BEGIN ".Length).Trim();
								state = 2;
								continue;
							}
						}
					}
					error = "Invalid begin: " + begin;
					break;
				}
				if (state == 2)
				{
					// This read does not move position. The line is only peeked to choose between
					// the header and body states, and both states read it again.
					ReadLine(text, position, line);
					line[0] = line[0].Trim();
					buffer = new TextBuffer();
					header = null;
					if (IsBase64Line(line[0]))
					{
						state = 4;
						continue;
					}
					if (line[0].Contains(":"))
					{
						state = 3;
						continue;
					}
					error = "Invalid PEM line: " + line[0];
					break;
				}
				if (state == 3)
				{
					position = ReadLine(text, position, line);
					line[0] = line[0].Trim();
					if (line[0].Length > 0)
					{
						// A base64-looking line ends the headers only if the buffered text does
						// not end in a backslash continuation.
						if (!buffer._soF("\\") && IsBase64Line(line[0]))
						{
							header = ParseHeaders(buffer._qsj());
							buffer._aQj(line[0]);
							state = 4;
							continue;
						}
						if (buffer._jEh() > 0)
						{
							buffer._zaI("\r\n");
						}
						buffer._zaI(line[0]);
						continue;
					}
					// An empty line also ends the header section.
					header = ParseHeaders(buffer._qsj());
					buffer._lk();
					state = 4;
					continue;
				}
				if (state == 4)
				{
					position = ReadLine(text, position, line);
					line[0] = line[0].Trim();
					if (IsBase64Line(line[0]))
					{
						buffer._zaI(line[0]);
						continue;
					}
					// The first line that fails the base64 test, normally the END line, ends the
					// body. That line is left in line[0] for state 5.
					data = StringUtil._96E(buffer.ToString());
					state = 5;
				}
				if (state == 5)
				{
					string end = line[0];
					if (end.StartsWith(dashes, StringComparison.OrdinalIgnoreCase) && end.EndsWith(dashes, StringComparison.OrdinalIgnoreCase))
					{
						end = StringUtil._kUA(end, dashes.Length, end.Length - dashes.Length).Trim();
						// The END name must match the BEGIN name exactly, including case.
						if (end.Equals("END " + name))
						{
							names.Add(name);
							headers.Add(header);
							blocks.Add(data);
							state = 0;
							continue;
						}
					}
					error = "Invalid end: " + end;
					break;
				}
				if (state == LegacyKeyLimit)
				{
					// An empty normalized text has length 0, so the loop ends with no further
					// blocks.
					text = NormalizePemText(text);
					position = 0;
					length = text.Length;
					state = 0;
					continue;
				}
			}
			return names.Count > 0;
		}

		/// <summary>
		/// Given the text of a PEM file, attempt to locate and return the
		/// PEM encoded data of the block with the given label.
		/// </summary>
		public static byte[] GetPemBlock(string text, string label)
		{
			// Skips full parsing unless both markers for the label are present. The first parsed
			// block whose name equals the label, case-sensitively, is returned.
			if (text.Contains("BEGIN " + label) 
				&& text.Contains("END " + label))
			{
				Asn1Support.ObjectList names = new Asn1Support.ObjectList();
				Asn1Support.ObjectList headers = new Asn1Support.ObjectList();
				Asn1Support.ObjectList blocks = new Asn1Support.ObjectList();
				if (!ParsePemBlocks(text, names, headers, blocks))
				{
					return null;
				}
				for (int i = 0; i < names.Count; i++)
				{
					if (label.Equals(names[i]))
					{
						return (byte[])blocks[i];
					}
				}
			}
			return null;
		}

		public static void WriteKey(CertificateBundle bundle, byte[] data, string password)
		{
			// Forwards the bytes and password to ParseInput with false and three null arguments.
			ParseInput(bundle, data, false, password, null, null, null);
		}
	}
}
