/*
 * Static helpers for the XML security code. They parse XML fragments into DOM nodes, convert
 * between bytes and Base64 or big-integer text, write and read element text through entity
 * references, and find elements by name or Id. They also extract Ids from local URIs, map
 * canonicalization codes to and from URIs, and format and parse ISO 8601 date-times. The public
 * FindElementById and FindElementByName overloads test the root element first, then pass a small
 * lookup struct by ref to a recursive depth-first walker that tests each descendant element.
 * Temporary buffers and SBMath big integers are created and destroyed within each call, mostly in
 * finally blocks. Failures are raised as EElXMLError or EElXMLSecurityError with numeric codes and
 * the message constants below.
 */
using System;

using SBXMLCore;
using SBXMLDefs;
using SBX509;

namespace SBXMLUtils
{
	public partial class __Global
	{
		/// <summary>
		/// Aliases of the TSBXMLDateTimeFormat members, so code in this class can name the formats
		/// accepted by DateTimeToXMLString and DateTimeFormatToString without qualifying the enum.
		/// </summary>
		public const TSBXMLDateTimeFormat xdfYear = TSBXMLDateTimeFormat.xdfYear;
		public const TSBXMLDateTimeFormat xdfYearMonth = TSBXMLDateTimeFormat.xdfYearMonth;
		public const TSBXMLDateTimeFormat xdfFullDate = TSBXMLDateTimeFormat.xdfFullDate;
		public const TSBXMLDateTimeFormat xdfDateHoursMinutes = TSBXMLDateTimeFormat.xdfDateHoursMinutes;
		public const TSBXMLDateTimeFormat xdfDateTimeWithSeconds = TSBXMLDateTimeFormat.xdfDateTimeWithSeconds;
		public const TSBXMLDateTimeFormat xdfDateTimeWithSecondFraction = TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction;
		public const TSBXMLDateTimeFormat xdfFullDateTime = TSBXMLDateTimeFormat.xdfFullDateTime;
		//! Timezone offset value that omits the timezone designator.
		public const int SB_XML_DATETIME_SKIP_TIMEZONE = -1000;
		/// <summary>
		/// Messages paired with fixed codes in the throws below: 725249 for Base64 encoding, 725250
		/// for decoding, 725251 for Id extraction, 725057 for canonicalization and 725253 for
		/// date-time formats.
		/// </summary>
		public const string SXMLFailedBase64Encode = "Encode to Base64 failed.";
		public const string SXMLFailedBase64Decode = "Decode from Base64 failed.";
		public const string SXMLFailedIdExtract = "Failed to extract Id (bad local URI).";
		public const string SXMLBadCanonicalizationMethod = "Bad canonicalization method.";
		public const string SXMLUnsupportedDateTimeFormat = "Unsupported date time format";

		/* General routines */

		// Parses a single element from the specified XML string. Returns null if the string does not hold exactly one element.
		public static TElXMLDOMElement ParseElementFromXMLString(string Data, TElXMLDOMDocument Document)
		{
			TElXMLDOMElement Result = null;
			TElXMLDOMElement el = null;
			object elObject = null;
			// A scratch element named " " only serves as a parent for the parsed markup. It is
			// freed in the finally block, which is why a match is returned as a deep clone and not
			// as the parsed child itself.
			el = Document.CreateElement(" ");
			try
			{
				el.InnerXML = Data;

				// The parse is accepted only when the scratch element got one child, with no
				// following sibling, and that child is an element. A lone text node or two sibling
				// elements give null.
				if (el.FirstChild != null && el.FirstChild.NextSibling == null && el.FirstChild is TElXMLDOMElement)
				{
					Result = el.FirstChild.CloneNode(true) as TElXMLDOMElement;
				}
				else
				{
					Result = null;
				}

			}
			finally
			{
				// FreeAndNil takes an object by ref, so the element goes through an object
				// variable and is read back afterwards.
				elObject = el;
				SBUtils.__Global.FreeAndNil(ref elObject);
				el = elObject as TElXMLDOMElement;
			} 
			return Result;
		}

		// Parses the specified XML string and creates a list of the resulting nodes.
		public static TElXMLDOMNodeList ParseNodeListFromXMLString(string Data, TElXMLDOMDocument Document)
		{
			TElXMLDOMNodeList Result = null;
			TElXMLDOMElement el = null;
			object elObject = null;
			el = Document.CreateElement(" ");

			el.InnerXML = Data;
			// Here the scratch parent is not freed when it has children: it is given to the node
			// list with the true flag. It is freed only when the markup produced no child nodes,
			// and then null is returned.
			if (el.HasChildNodes())
			{
				Result = new TElXMLDOMNodeList(el, true);
			}
			else
			{
				elObject = el;
				SBUtils.__Global.FreeAndNil(ref elObject);
				el = elObject as TElXMLDOMElement;
				Result = null;
			}
			return Result;
		}


		/* Base64 and HEX encoding/decoding routines */

		// Encodes the specified byte array into a Base64 string.
		public static string ConvertToBase64String(byte[] Buf)
		{
			string Result = "";
			byte[] outp = null;
			int len;
			// Null or empty input returns an empty string without calling the encoder.
			if (Buf == null || Buf.Length == 0)
			{
				Result = "";
				return Result;
			}
			len = 0;
			try
			{
				// Base64Encode is called twice. The first call, with outp still null and len 0,
				// yields the needed length in len. SetLength then sizes the buffer, and only the
				// second call's result is checked for failure.
				SBEncoding.__Global.Base64Encode(Buf, ref outp, ref len, false);
				SBUtils.__Global.SetLength(ref outp, len);
				if (!SBEncoding.__Global.Base64Encode(Buf, ref outp, ref len, false))
				{
					throw new EElXMLError(725249, SXMLFailedBase64Encode);
				}
				// After the second call, len holds the count actually written, so the buffer is
				// trimmed to it before its bytes are turned into the string.
				SBUtils.__Global.SetLength(ref outp, len);
				Result = SBUtils.__Global.StringOfBytes(outp);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref outp);
			} 
			return Result;
		} 

		// Decodes the specified Base64 string.
		public static byte[] ConvertFromBase64String(string S)
		{
			byte[] Result = null;
			byte[] Temp1 = null;
			int i;
			int j, len;
			// Empty input returns the array from EmptyArray rather than null.
			Result = SBUtils.__Global.EmptyArray();
			if (SBStrUtils.__Global.StringIsEmpty(S))
			{
				return Result;
			}
			SBUtils.__Global.SetLength(ref Temp1, S.Length);
			try
			{
				j = 0;
				// Keeps only characters whose value, cast to byte, is above 32, so spaces, line
				// breaks and other control characters are dropped and wrapped Base64 such as
				// "QUJD\r\nREVG" is decoded as "QUJDREVG". j counts the bytes kept.
				for (i = 0; i < S.Length; i++)
				{
					if ((byte)S[i] > 32)
					{
						Temp1[j] = (byte)S[i];
						j++;
					}
				}
				SBUtils.__Global.SetLength(ref Temp1, j);
				len = 0;
				// Same two-pass pattern as encoding: the first decode sets len, and the second
				// must return 0 or the call fails with 725250.
				SBEncoding.__Global.Base64Decode(Temp1, ref Result, ref len);
				SBUtils.__Global.SetLength(ref Result, len);
				if (SBEncoding.__Global.Base64Decode(Temp1, ref Result, ref len) != 0)
				{
					throw new EElXMLError(725250, SXMLFailedBase64Decode);
				}
				SBUtils.__Global.SetLength(ref Result, len);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Temp1);
			} 
			return Result;
		} 

		/// <summary>
		/// Renders a byte buffer as a decimal string by loading it into an SBMath big integer and
		/// removing nine decimal digits per division.
		/// </summary>
		public static string ConvertBinaryToBigInt(byte[] Buf, bool AllowNegativeNumbers)
		{
			SBMath.TLInt Source, Divider, Rest;
			SBMath.__Global.LCreate(out Source);
			SBMath.__Global.LCreate(out Divider);
			SBMath.__Global.LCreate(out Rest);
			byte[] Temp = null;
			int s;
			string Result = "";
			try
			{
				if (Buf != null && Buf.Length > 0)
				{
					// Unless negatives are allowed, a first byte with its top bit set gets a zero
					// byte put in front, so the value is loaded as positive. For example, 80 00 is
					// loaded as 00 80 00.
					if (!AllowNegativeNumbers && Buf[0] >= 128)
					{
						SBUtils.__Global.SetLength(ref Temp, Buf.Length + 1);
						Temp[0] = 0;
						SBBufferUtils.__Global.SBMove(Buf, 0, Temp, 1, Buf.Length);
						SBMath.__Global.PointerToLInt(ref Source, Temp);
						SBUtils.__Global.ReleaseArray(ref Temp);
					}
					else
					{
						SBMath.__Global.PointerToLInt(ref Source, Buf);
					}
				}
				// Divider's starting value of 10 is overwritten by the first division. LDivSh
				// writes the quotient into Divider and the remainder into Rest, and LCopy moves
				// the quotient back into Source for the next pass.
				Divider.Length = 1;
				Divider.Digits[0] = 10;
				while (!SBMath.__Global.LNull(Source))
				{
					// Each pass divides by 10^9. While a quotient remains, the remainder is
					// written as a zero-padded nine-digit group; the last, most significant group
					// is written without padding. For 1234567890123, the first pass gives quotient
					// 1234 and group "567890123", and the second puts "1234" in front.
					SBMath.__Global.LDivSh(Source, 1000000000, ref Divider, ref Rest);
					SBMath.__Global.LCopy(ref Source, Divider);
					if (!SBMath.__Global.LNull(Source))
					{
						// A remainder whose Length is not 1 counts as zero for an inner group and
						// adds nothing as the last group.
						s = (Rest.Length == 1) ? (int)Rest.Digits[0] : 0;
						Result = s.ToString("D9") + Result;
					}
					else if (Rest.Length == 1)
					{
						Result = SBStrUtils.__Global.IntToStr((long)Rest.Digits[0]) + Result;
					}
				}
				// Sign false marks a negative value, the same convention ConvertBigIntToBinary
				// uses when it sees a leading '-'.
				if (!Source.Sign)
				{
					Result = "-" + Result;
				}
				// Only when no digits and no sign were produced does the result fall back to "0".
				if (SBStrUtils.__Global.StringIsEmpty(Result))
				{
					Result = new string('0', 1);
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Rest);
				SBMath.__Global.LDestroy(ref Divider);
				SBMath.__Global.LDestroy(ref Source);
			} 
			return Result;
		} 

		/// <summary>
		/// Turns decimal text, optionally starting with '-', into the byte form that LIntToPointer
		/// produces, then removes redundant leading zero bytes.
		/// </summary>
		public static byte[] ConvertBigIntToBinary(string Value, bool AllowHexNumbers)
		{
			SBMath.TLInt Source, Multiplier, Digit, Rest;
			SBMath.__Global.LCreate(out Source);
			SBMath.__Global.LCreate(out Multiplier);
			SBMath.__Global.LCreate(out Digit);
			SBMath.__Global.LCreate(out Rest);
			bool Sign = false;
			string Temp = null;
			byte[] Bytes = null;
			byte[] Result = null;
			int i;
			int bytesLength;
			try
			{
				// An empty value, or any value starting with '0' when hex is allowed, goes
				// straight to LInit and skips the decimal loop. So with AllowHexNumbers, "0123"
				// never takes the decimal path.
				if (SBStrUtils.__Global.StringIsEmpty(Value) || (AllowHexNumbers && Value[0] == '0'))
				{
					SBMath.__Global.LInit(ref Source, Value);
				}
				else
				{
					try
					{
						if (Value[0] == '-')
						{
							Temp = SBStrUtils.__Global.StringSubstring(Value, 1);
							Sign = false;
						}
						else
						{
							Temp = Value;
							Sign = true;
						}
						SBMath.__Global.LZero(ref Source);
						Multiplier.Length = 1;
						Multiplier.Digits[0] = 10;
						Digit.Length = 1;
						if (Temp != null)
						{
							// Decimal parse: Source = Source * 10 + digit for each character, so
							// "305" goes 0, 3, 30, 305. A non-digit makes StrToInt throw.
							for (i = 0; i < Temp.Length; i++)
							{
								SBMath.__Global.LMult(Source, Multiplier, ref Rest);
								Digit.Digits[0] = (uint)SBStrUtils.__Global.StrToInt(new string(Temp[i], 1));
								SBMath.__Global.LAdd(Rest, Digit, ref Source);
							}
						}
						// Sign true for a positive value and false after a leading '-'.
						Source.Sign = Sign;
						SBUtils.__Global.ReleaseString(ref Temp);
					}
					catch (System.Exception e)
					{
						// A parse error is rethrown when hex is not allowed or
						// DefaultExceptionHandler returns true. Otherwise the whole original
						// string, sign included, is retried with LInit.
						if (!AllowHexNumbers || SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
						{
							throw;
						}
						SBMath.__Global.LInit(ref Source, Value);
					}
				}
				SBMath.__Global.LIntToPointer(Source, ref Bytes);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Rest);
				SBMath.__Global.LDestroy(ref Digit);
				SBMath.__Global.LDestroy(ref Multiplier);
				SBMath.__Global.LDestroy(ref Source);
			} 
			bytesLength = (Bytes == null) ? 0 : Bytes.Length;
			i = 0;
			// Leading zero bytes are dropped only while the next byte is below 128, so a zero that
			// keeps the next byte's top bit clear survives. 00 00 7F becomes 7F, while 00 80 stays
			// 00 80. A non-empty array always keeps at least its last byte.
			while (i + 1 < bytesLength && Bytes[i] == 0 && Bytes[i + 1] < 128)
			{
				i++;
			}
			if (i > 0)
			{
				SBUtils.__Global.SetLength(ref Result, bytesLength - i);
				SBBufferUtils.__Global.SBMove(Bytes, i, Result, 0, Result.Length);
			}
			else
			{
				Result = Bytes;
			}
			SBUtils.__Global.ReleaseArray(ref Bytes);
			return Result;
		} 

		/// <summary>
		/// Converts with LInit and LIntToPointer alone, without the leading-zero trimming that
		/// ConvertBigIntToBinary applies.
		/// </summary>
		public static byte[] ConvertHexToBinary(string Value)
		{
			SBMath.TLInt Source;
			SBMath.__Global.LCreate(out Source);
			byte[] Result = null;
			try
			{
				SBMath.__Global.LInit(ref Source, Value);
				SBMath.__Global.LIntToPointer(Source, ref Result);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Source);
			} 
			return Result;
		} 


		// Utility functions

		public static void AddTextToXMLElement(string Text, TElXMLDOMElement Element)
		{
			// Appends Text as a run of nodes. Plain stretches become text nodes, and each NUL, '<'
			// or '&' becomes an entity-reference node named "0", "lt" or "amp". For example, "a<b"
			// gives text "a", reference lt, text "b".
			TElXMLDOMDocument Document = null;
			TElXMLDOMNode Node = null;
			int i;
			char ch;
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			Document = Element.OwnerDocument;
			while (!SBStrUtils.__Global.StringIsEmpty(Text))
			{
				i = 0;
				// Scans to the first NUL, '<' or '&'. If i reaches Text.Length, the rest needs no
				// reference and is appended whole, which empties Text and ends the outer loop.
				while (true)
				{
					if (!(i < Text.Length))
					{
						break;
					}
					ch = Text[i];
					if (ch == 0 || ch == '<' || ch == '&')
					{
						break;
					}
					i++;
				}
				if (i >= Text.Length)
				{
					Node = Document.CreateTextNode(Text);
					Text = "";
					Element.AppendChild(Node);
				}
				else
				{
					if (i > 0)
					{
						Node = Document.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, i));
						Element.AppendChild(Node);
					}
					ch = Text[i];
					// Text is cut just after the special character before the reference is built,
					// so each outer pass uses up at least one character and the loop ends.
					Text = SBStrUtils.__Global.StringSubstring(Text, i + 1);
					// The reference is created with the name " " and given its real name by
					// setting NodeValue just below.
					Node = Document.CreateEntityReference(" ");
					if (ch == '<')
					{
						Node.NodeValue = "lt";
					}
					else if (ch == '&')
					{
						Node.NodeValue = "amp";
					}
					else
					{
						// Only NUL reaches this branch, so the name is IntToStr(0), which is "0".
						Node.NodeValue = SBStrUtils.__Global.IntToStr((int)ch);
					}
					Element.AppendChild(Node);
				}
			}
		} 

		/// <summary>
		/// Splits Text the same way as AddTextToXMLElement, but inserts every node before Ref under
		/// Element, so the pieces keep their order ahead of Ref.
		/// </summary>
		public static void InsertTextBeforeXMLElement(string Text, TElXMLDOMElement Element, TElXMLDOMNode Ref)
		{
			TElXMLDOMDocument Document = null;
			TElXMLDOMNode Node = null;
			int i;
			char ch;
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			Document = Element.OwnerDocument;
			while (!SBStrUtils.__Global.StringIsEmpty(Text))
			{
				i = 0;
				while (true)
				{
					if (!(i < Text.Length))
					{
						break;
					}
					ch = Text[i];
					if (ch == 0 || ch == '<' || ch == '&')
					{
						break;
					}
					i++;
				}
				if (i >= Text.Length)
				{
					Node = Document.CreateTextNode(Text);
					Text = "";
					Element.InsertBefore(Node, Ref);
				}
				else
				{
					if (i > 0)
					{
						Node = Document.CreateTextNode(SBStrUtils.__Global.StringSubstring(Text, 0, i));
						Element.InsertBefore(Node, Ref);
					}
					ch = Text[i];
					Text = SBStrUtils.__Global.StringSubstring(Text, i + 1);
					Node = Document.CreateEntityReference(" ");
					if (ch == '<')
					{
						Node.NodeValue = "lt";
					}
					else if (ch == '&')
					{
						Node.NodeValue = "amp";
					}
					else
					{
						Node.NodeValue = SBStrUtils.__Global.IntToStr((int)ch);
					}
					Element.InsertBefore(Node, Ref);
				}
			}
		} 

		/// <summary>
		/// Builds a string from Element's direct children. Text (type 3) and CDATA (type 4) data is
		/// appended as is, entity references (type 5) become characters again, and all other
		/// children, child elements included, are skipped. A null element gives an empty string.
		/// </summary>
		public static string GetTextFromXMLElement(TElXMLDOMElement Element)
		{
			TElXMLDOMNode Node = null;
			string Result = "";
			string str1 = null;
			string str2 = null;
			bool chunk_unloaded;
			if (Element == null)
			{
				return Result;
			}
			try
			{
				Node = Element.FirstChild;
				while (Node != null)
				{
					if (Node.NodeType == 3 || Node.NodeType == 4)
					{
						chunk_unloaded = false;
						// Character data that is not held in memory is reloaded with ReloadData(7)
						// for this read and unloaded afterwards, so the node is left as it was
						// found.
						if (!(Node as TElXMLDOMCharacterData).Loaded)
						{
							(Node as TElXMLDOMCharacterData).ReloadData(7);
							chunk_unloaded = true;
						}
						Result += (Node as TElXMLDOMCharacterData).Data;
						if (chunk_unloaded)
						{
							(Node as TElXMLDOMCharacterData).UnloadData(7);
						}
					}
					else if (Node.NodeType == 5)
					{
						// Predefined names map to their characters, and a numeric name is read as
						// a decimal character code, so the "0" written for NUL by
						// AddTextToXMLElement becomes char 0 again. Any other name is kept as the
						// literal text "&name;".
						str1 = Node.NodeValue;
						if (str1 == "apos")
						{
							str2 = new string('\'', 1);
						}
						else if (str1 == "amp")
						{
							str2 = new string('&', 1);
						}
						else if (str1 == "lt")
						{
							str2 = new string('<', 1);
						}
						else if (str1 == "gt")
						{
							str2 = new string('>', 1);
						}
						else if (str1 == "quot")
						{
							str2 = new string('"', 1);
						}
						else if (SBStrUtils.__Global.StrToIntDef(str1, -1) >= 0)
						{
							str2 = new string((char)SBStrUtils.__Global.StrToInt(str1), 1);
						}
						else
						{
							str2 = "&" + str1 + ";";
						}
						Result += str2;
					}
					Node = Node.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref str1);
				SBUtils.__Global.ReleaseString(ref str2);
			} 
			return Result;
		} 

		// This function is similar to GetTextFromXMLElement, but it is more strict with invalid element. EElXMLError is thrown for invalid or null element.		
		public static string GetStrictTextFromXMLElement(TElXMLDOMElement Element)
		{
			TElXMLDOMNode Node = null;
			string Result = "";
			string str1 = null;
			string str2 = null;
			bool chunk_unloaded;
			// Unlike GetTextFromXMLElement, a null element throws 725003 here instead of returning
			// an empty string.
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			try
			{
				Node = Element.FirstChild;
				while (Node != null)
				{
					if (Node.NodeType == 3 || Node.NodeType == 4)
					{
						chunk_unloaded = false;
						if (!(Node as TElXMLDOMCharacterData).Loaded)
						{
							(Node as TElXMLDOMCharacterData).ReloadData(7);
							chunk_unloaded = true;
						}
						Result += (Node as TElXMLDOMCharacterData).Data;
						if (chunk_unloaded)
						{
							(Node as TElXMLDOMCharacterData).UnloadData(7);
						}
					}
					else if (Node.NodeType == 5)
					{
						str1 = Node.NodeValue;
						if (str1 == "apos")
						{
							str2 = new string('\'', 1);
						}
						else if (str1 == "amp")
						{
							str2 = new string('&', 1);
						}
						else if (str1 == "lt")
						{
							str2 = new string('<', 1);
						}
						else if (str1 == "gt")
						{
							str2 = new string('>', 1);
						}
						else if (str1 == "quot")
						{
							str2 = new string('"', 1);
						}
						else if (SBStrUtils.__Global.StrToIntDef(str1, -1) >= 0)
						{
							str2 = new string((char)SBStrUtils.__Global.StrToInt(str1), 1);
						}
						else
						{
							str2 = "&" + str1 + ";";
						}
						Result += str2;
					}
					else if (Node.NodeType != 8)
					{
						throw new EElXMLError(725009, "Invalid XML element.");
					}
					Node = Node.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref str1);
				SBUtils.__Global.ReleaseString(ref str2);
			} 
			return Result;
		} 

		/// <summary>
		/// Returns the first direct child element whose LocalName equals LocalName exactly,
		/// ignoring namespaces. Deeper descendants are not searched, and a null Element gives null.
		/// </summary>
		public static TElXMLDOMElement FindChildElementByLocalName(TElXMLDOMElement Element, string LocalName)
		{
			TElXMLDOMNode Node = null;
			TElXMLDOMElement Result = null;
			if (Element == null)
			{
				return Result;
			}
			Node = Element.FirstChild;
			while (Node != null)
			{
				if (Node.NodeType == 1 && Node.LocalName == LocalName)
				{
					Result = Node as TElXMLDOMElement;
					break;
				}
				Node = Node.NextSibling;
			}
			return Result;
		} 

		// Function search for the first child element in Element specified by Name, which is mandatory, and
		// NamespaceURI, which defaults to empty string (no namespace), and by default prefix DefaultPrefix ('')		
		public static TElXMLDOMElement FindChildElement(TElXMLDOMElement Element, string Name, string NamespaceURI, string DefaultPrefix)
		{
			TElXMLDOMNode Node = null;
			string FoundNSU = "";
			string LowercaseName = "";
			TElXMLDOMElement Result = null;
			if (Element == null)
			{
				return Result;
			}
			// FoundNSU is the URI that GetCurrentNSURI reports on Element for DefaultPrefix. When
			// it is empty, a child with that prefix matches even if its NamespaceURI differs from
			// the one requested.
			FoundNSU = Element.GetCurrentNSURI(DefaultPrefix);
			LowercaseName = SBStrUtils.__Global.StringToLowerInvariant(Name);
			try
			{
				Node = Element.FirstChild;
				while (Node != null)
				{
					// Local names are compared after lower-casing both sides, so "Signature" also
					// matches "signature". The namespace must match exactly unless the prefix
					// fallback applies.
					if (Node.NodeType == 1 && SBStrUtils.__Global.StringToLowerInvariant(Node.LocalName) == LowercaseName && (Node.NamespaceURI == NamespaceURI || (SBStrUtils.__Global.StringIsEmpty(FoundNSU) && Node.Prefix == DefaultPrefix)))
					{
						Result = Node as TElXMLDOMElement;
						break;
					}
					Node = Node.NextSibling;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref FoundNSU);
				SBUtils.__Global.ReleaseString(ref LowercaseName);
			} 
			return Result;
		} 

		/// <summary>
		/// Passes the empty XML string as DefaultPrefix, so the fallback takes children with that
		/// prefix when GetCurrentNSURI reports an empty URI for it.
		/// </summary>
		public static TElXMLDOMElement FindChildElement(TElXMLDOMElement Element, string Name, string NamespaceURI)
		{
			TElXMLDOMElement Result = null;
			Result = FindChildElement(Element, Name, NamespaceURI, SBXMLDefs.__Global.EmptyXMLString);
			return Result;
		} 


		/* 
		     Functions which search for a node
		 */

		// Function searches for the element containing Id (or ID or id) attribute equal to ID		
		public static TElXMLDOMElement FindElementById(TElXMLDOMElement RootElement, string ID)
		{
			TElXMLDOMElement Result = null;
			ElementIdLookup FSR = default(ElementIdLookup); 
			FSR.ID = ID;

			// An empty ID or null root returns null without searching.
			if (RootElement == null || SBStrUtils.__Global.StringIsEmpty(FSR.ID))
			{
				Result = null;
				return Result;
			}

			// The root is tested with Id, id and ID in that order. Otherwise FindNodeById walks
			// the descendants depth-first and returns the first match in document order.
			if (RootElement["Id"] == FSR.ID || RootElement["id"] == FSR.ID || RootElement["ID"] == FSR.ID)
			{
				Result = RootElement;
			}
			else
			{
				Result = FindNodeById(ref FSR, RootElement) as TElXMLDOMElement;
			}
			return Result;
		}

		// Function searches for the element containing an Id (or ID or id) attribute equal to ID in the specified namespace.
		// If IdAttrNamespaceURI is an empty string, then only local attributes are searched for; '*' matches any namespace.
		public static TElXMLDOMElement FindElementById(TElXMLDOMElement RootElement, string ID, string IdAttrNamespaceURI)
		{
			TElXMLDOMElement Result = null;
			IdLookupWithNamespace FSR = default(IdLookupWithNamespace); 
			FSR.IdAttrNamespaceURI = IdAttrNamespaceURI;
			FSR.ID = ID;

			if (RootElement == null || SBStrUtils.__Global.StringIsEmpty(FSR.ID))
			{
				Result = null;
				return Result;
			}

			// The root gets the same namespace-aware test as every descendant, so a root carrying
			// the Id wins over any child.
			if (ElementHasIdAttribute(ref FSR, RootElement))
			{
				Result = RootElement;
			}
			else
			{
				Result = FindNodeByIdWithNamespace(ref FSR, RootElement) as TElXMLDOMElement;
			}
			return Result;
		}

		/// <summary>
		/// Works like the three-argument overload, but the attribute name can be chosen. IdAttrName
		/// is reduced with XMLGetLocalName and matched exactly, while an empty name, or one that
		/// StringEquals with its true flag finds equal to "Id", falls back to accepting Id, ID or
		/// id.
		/// </summary>
		public static TElXMLDOMElement FindElementById(TElXMLDOMElement RootElement, string ID, string IdAttrName, string IdAttrNamespaceURI)
		{
			TElXMLDOMElement Result = null;
			IdLookupWithAttrName FSR = default(IdLookupWithAttrName); 
			FSR.IdAttrNamespaceURI = IdAttrNamespaceURI;
			FSR.ID = ID;

			if (RootElement == null || SBStrUtils.__Global.StringIsEmpty(FSR.ID))
			{
				Result = null;
				return Result;
			}

			FSR.IdLocalAttrName = SBXMLCore.__Global.XMLGetLocalName(IdAttrName);
			if (ElementHasIdAttributeByName(ref FSR, RootElement))
			{
				Result = RootElement;
			}
			else
			{
				Result = FindNodeByIdWithAttrName(ref FSR, RootElement) as TElXMLDOMElement;
			}
			return Result;
		}

		/// <summary>
		/// Returns the root, or the first descendant in depth-first document order, whose local
		/// name and namespace URI both equal the given ones exactly. An empty Name gives null.
		/// </summary>
		public static TElXMLDOMElement FindElementByName(TElXMLDOMElement RootElement, string Name, string NamespaceURI)
		{
			TElXMLDOMElement Result = null;
			ElementNameLookup FSR = default(ElementNameLookup);
			FSR.Name = Name;
			FSR.NamespaceURI = NamespaceURI;

			if (RootElement == null || SBStrUtils.__Global.StringIsEmpty(FSR.Name))
			{
				Result = null;
				return Result;
			}

			if (RootElement.LocalName == FSR.Name && RootElement.NamespaceURI == FSR.NamespaceURI)
			{
				Result = RootElement;
			}
			else
			{
				Result = FindNodeByName(ref FSR, RootElement) as TElXMLDOMElement;
			}
			return Result;
		}

		// Extracts the substring containing the id from the given local URI
		public static string ExtractIdFromLocalURI(string URI)
		{
			int p;
			string Result = "";
			if (SBStrUtils.__Global.StringIsEmpty(URI))
			{
				return Result;
			}
			// An empty URI gives an empty string. Any other URI must start with '#', or 725251 is
			// thrown.
			if (URI[0] != '#')
			{
				throw new EElXMLError(725251, SXMLFailedIdExtract);
			}
			Result = SBStrUtils.__Global.StringSubstring(URI, 1);
			// Only the xpointer form is unwrapped; any other fragment after '#' is returned as is,
			// so "#foo" gives "foo".
			if (SBStrUtils.__Global.StringStartsWith(Result, "xpointer(id("))
			{
				p = SBStrUtils.__Global.StringIndexOf(Result, ')');
				if (p < 0)
				{
					throw new EElXMLError(725251, SXMLFailedIdExtract);
				}
				// For "#xpointer(id('foo'))", the prefix is 12 characters and the first ')' is at
				// index 17. The 5 characters "'foo'" are taken, then single and double quotes are
				// removed, giving "foo". An empty id between the parentheses throws.
				Result = SBStrUtils.__Global.StringSubstring(Result, 12, p - 13 + 1);
				if (SBStrUtils.__Global.StringIsEmpty(Result))
				{
					throw new EElXMLError(725251, SXMLFailedIdExtract);
				}
				Result = Result.Replace(new string('\'', 1), "");
				Result = Result.Replace("\"", "");
			}
			return Result;
		} 

		// Extracts the id from the given local URI; returns false if the URI is not a valid local URI
		public static bool ExtractIdFromLocalURI(string URI, out string Id)
		{
			// Extracts like the throwing overload, but reports an empty URI, a missing leading '#'
			// or an empty xpointer id by returning false with Id left empty. A bare "#" returns
			// true with an empty Id.
			int p;
			bool Result = false;
			Id = "";
			string idRef = "";
			if (SBStrUtils.__Global.StringIsEmpty(URI))
			{
				return Result;
			}
			if (URI[0] != '#')
			{
				return Result;
			}
			idRef = SBStrUtils.__Global.StringSubstring(URI, 1);
			if (SBStrUtils.__Global.StringStartsWith(idRef, "xpointer(id("))
			{
				p = SBStrUtils.__Global.StringIndexOf(idRef, ')');
				idRef = SBStrUtils.__Global.StringSubstring(idRef, 12, p - 13 + 1);
				if (SBStrUtils.__Global.StringIsEmpty(idRef))
				{
					return Result;
				}
				idRef = idRef.Replace(new string('\'', 1), "");
				idRef = idRef.Replace("\"", "");
			}
			Id = idRef;
			Result = true;
			return Result;
		} 

		// Gets an element id
		public static string GetElementId(TElXMLDOMElement Element)
		{
			string Result = "";
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			// Takes the first non-empty value among Id, ID and id, read in that order. If all are
			// empty, the result of reading "id" is returned.
			Result = Element["Id"];
			if (SBStrUtils.__Global.StringIsEmpty(Result))
			{
				Result = Element["ID"];
				if (SBStrUtils.__Global.StringIsEmpty(Result))
				{
					Result = Element["id"];
				}
			}
			return Result;
		} 

		// Sets an element id
		public static void SetElementId(TElXMLDOMElement Element, string Value)
		{
			int i;
			int count;
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			TElXMLDOMNode attr = null;
			// Rewrites the first attribute named Id, ID or id that has an empty namespace, keeping
			// its spelling. Only when none exists is a new "Id" attribute set.
			count = Element.Attributes.Count;
			for (i = 0; i < count; i++)
			{
				attr = Element.Attributes.get_ItemDefault(i);
				if (attr.NodeType == 2 && (attr.LocalName == "Id" || attr.LocalName == "ID" || attr.LocalName == "id") && SBStrUtils.__Global.StringIsEmpty(attr.NamespaceURI))
				{
					attr.NodeValue = Value;
					return;
				}
			}
			Element["Id"] = Value;
		}

		// Converts an IRI into a URI by percent-encoding the non-ASCII bytes of its UTF-8 form
		public static string ConvertIRIToURI(string IRI)
		{
			System.Text.StringBuilder Result = null;
			byte[] ArrUTF8 = SBStrUtils.__Global.StrToUTF8(IRI);
			try
			{
				// Works on the UTF-8 bytes. Bytes below 128 are copied as characters, so ASCII
				// spaces and reserved characters are not escaped. Every other byte becomes '%'
				// plus two hex digits from IntToHex, so a character stored as two UTF-8 bytes
				// gives two escapes.
				Result = new System.Text.StringBuilder((ArrUTF8 == null) ? 0 : ArrUTF8.Length);
				if (ArrUTF8 != null) for (int i = 0; i < ArrUTF8.Length; i++)
				{
					byte c = ArrUTF8[i];
					if (c < 128)
					{
						Result.Append((char)c);
					}
					else
					{
						Result.Append('%');
						Result.Append(SBUtils.__Global.IntToHex(c, 2));
					}
				}
				return Result.ToString();
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref ArrUTF8);
				Result = null;
			}
		} 

		// Normalize an IRI character stream		
		public static string NormalizeURI(string URI)
		{
			string Result = "";
			// Delegates to the four-argument NormalizeURI with the flags true, false, false.
			Result = NormalizeURI(URI, true, false, false);
			return Result;
		} 

		/// <summary>
		/// Maps canonicalization codes 1 to 7 to URIs. Code 5 is the literal
		/// minimal-canonicalization URI, and the others take the DefaultVersion of the matching
		/// SBXMLDefs entry. Any other code throws EElXMLSecurityError 725057.
		/// </summary>
		public static string CanonicalizationMethodToURI(short ACanonicalizationMethod)
		{
			string Result = "";
			switch (ACanonicalizationMethod)
			{
				case 1:
					Result = SBXMLDefs.__Global.xmlCanonicalization.DefaultVersion;
					break;
				case 2:
					Result = SBXMLDefs.__Global.xmlCanonicalizationWithComments.DefaultVersion;
					break;
				case 6:
					Result = SBXMLDefs.__Global.xmlCanonicalization_v1_1.DefaultVersion;
					break;
				case 7:
					Result = SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.DefaultVersion;
					break;
				case 5:
					Result = "http://www.w3.org/2000/09/xmldsig#minimal";
					break;
				case 3:
					Result = SBXMLDefs.__Global.xmlCanonicalizationExcl.DefaultVersion;
					break;
				case 4:
					Result = SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.DefaultVersion;
					break;
				default:
					throw new EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
			} 
			return Result;
		} 

		/// <summary>
		/// Inverse of CanonicalizationMethodToURI. An empty URI counts as code 1, entries are
		/// matched through IsEqual, and the minimal URI is matched by exact string comparison. An
		/// unknown URI throws 725057.
		/// </summary>
		public static short URIToCanonicalizationMethod(string AURI)
		{
			short Result = 0;
			if (SBStrUtils.__Global.StringIsEmpty(AURI) || SBXMLDefs.__Global.xmlCanonicalization.IsEqual(AURI))
			{
				Result = 1;
			}
			else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments.IsEqual(AURI))
			{
				Result = 2;
			}
			else if (SBXMLDefs.__Global.xmlCanonicalization_v1_1.IsEqual(AURI))
			{
				Result = 6;
			}
			else if (SBXMLDefs.__Global.xmlCanonicalizationWithComments_v1_1.IsEqual(AURI))
			{
				Result = 7;
			}
			else if (AURI == "http://www.w3.org/2000/09/xmldsig#minimal")
			{
				Result = 5;
			}
			else if (SBXMLDefs.__Global.xmlCanonicalizationExcl.IsEqual(AURI))
			{
				Result = 3;
			}
			else if (SBXMLDefs.__Global.xmlCanonicalizationExclWithComments.IsEqual(AURI))
			{
				Result = 4;
			}
			else
			{
				throw new EElXMLSecurityError(725057, SXMLBadCanonicalizationMethod);
			} 
			return Result;
		} 

		/// <summary>
		/// Binds each space-separated prefix in Prefixes to NamespaceURI on Element. For example,
		/// "ds #default" sets xmlns:ds and xmlns. Repeated spaces give empty tokens, which are
		/// skipped. A null Element throws 725003.
		/// </summary>
		public static void AddPrefixes(TElXMLDOMElement Element, string Prefixes, string NamespaceURI)
		{
			string s = null;
			string Prefix = null;
			int i;
			if (Element == null)
			{
				throw new EElXMLError(725003, "No XML element available.");
			}
			s = Prefixes;
			try
			{
				while (!SBStrUtils.__Global.StringIsEmpty(s))
				{
					i = 0;
					while (i <= s.Length - 1 && s[i] != ' ')
					{
						i++;
					}
					Prefix = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(s, 0, i));
					s = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(s, i + 1));
					if (SBStrUtils.__Global.StringIsEmpty(Prefix))
					{
						continue;
					}
					if (Prefix == "#default")
					{
						Element.SetAttributeNS("", "xmlns", NamespaceURI);
					}
					else
					{
						Element.SetAttributeNS("", "xmlns:" + Prefix, NamespaceURI);
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref s);
				SBUtils.__Global.ReleaseString(ref Prefix);
			} 
		} 

		public static string XMLStringToString(string Str)
		{
			string Result = null;
			Result = Str;
			return Result;
		} 

		/// <summary>
		/// With NormalizeString, each tab, line feed and carriage return becomes one space and the
		/// length is kept, so "a\r\nb" becomes "a  b". Otherwise Str is returned unchanged.
		/// </summary>
		public static string XMLStringToString(string Str, bool NormalizeString)
		{
			System.Text.StringBuilder Temp;
			char ch;
			int i;
			string Result = null;
			if (NormalizeString)
			{
				Temp = new System.Text.StringBuilder(Str);
				for (i = 0; i < Temp.Length; i++)
				{
					ch = Temp[i];
					if (ch == '\t' || ch == '\n' || ch == '\r')
					{
						Temp[i] = ' ';
					}
				}
				Result = Temp.ToString();
			}
			else
			{
				Result = Str;
			}
			return Result;
		} 

		public static string StringToXMLString(string Str)
		{
			string Result = null;
			Result = Str;
			return Result;
		} 

		/// <summary>
		/// Writes Value as YYYY-MM-DDThh:mm:ss.sssZ from its fields as they are, without a time
		/// zone conversion, so the 'Z' is appended whatever the DateTime's kind. An empty date-time
		/// gives the empty XML string.
		/// </summary>
		public static string DateTimeToXMLString(System.DateTime Value)
		{
			string Result = "";
			string d1 = null;
			string d2 = null;
			string d3 = null;
			string msec = null;
			ushort Year, Month, Day;
			if (SBDateUtils.__Global.IsEmptyDateTime(Value))
			{
				Result = SBXMLDefs.__Global.EmptyXMLString;
				return Result;
			}

			Year = (ushort)Value.Year;
			Month = (ushort)Value.Month;
			Day = (ushort)Value.Day;

			Month = (ushort)(Month % 100);
			Day = (ushort)(Day % 100);

			try
			{
				d1 = Year.ToString();
				d2 = Month.ToString();
				d3 = Day.ToString();

				// The year is left-padded to four digits; month, day, hour, minute and second to
				// two; milliseconds to three. For example, 7 ms becomes "007".
				while (d1.Length < 4)
				{
					d1 = "0" + d1;
				}
				if (d2.Length == 1)
				{
					d2 = "0" + d2;
				}
				if (d3.Length == 1)
				{
					d3 = "0" + d3;
				}

				Result = d1 + "-" + d2 + "-" + d3;

				d1 = Value.Hour.ToString();
				d2 = Value.Minute.ToString();
				d3 = Value.Second.ToString();
				msec = Value.Millisecond.ToString();
				if (d1.Length == 1)
				{
					d1 = "0" + d1;
				}
				if (d2.Length == 1)
				{
					d2 = "0" + d2;
				}
				if (d3.Length == 1)
				{
					d3 = "0" + d3;
				}

				while (msec.Length < 3)
				{
					msec = "0" + msec;
				}

				Result = Result + "T" + d1 + ":" + d2 + ":" + d3 + "." + msec + "Z";
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref d1);
				SBUtils.__Global.ReleaseString(ref d2);
				SBUtils.__Global.ReleaseString(ref d3);
				SBUtils.__Global.ReleaseString(ref msec);
			} 
			return Result;
		} 

		public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format)
		{
			string Result = "";
			// Passes a zero offset, so every format that carries a time ends in 'Z'.
			Result = DateTimeToXMLString(Value, Format, 0);
			return Result;
		}

		// Converts value to string according to the ISO 8601 in the specified format.
		// Time zone is included for Format values from xdfDateHoursMinutes on:
		// a zero TimeZoneOffset appends the 'Z' designator, SB_XML_DATETIME_SKIP_TIMEZONE omits the time zone,
		// and any other offset (in minutes) is appended as +hh:mm or -hh:mm.
		public static string DateTimeToXMLString(System.DateTime Value, TSBXMLDateTimeFormat Format, int TimeZoneOffset)
		{
			string Result = "";
			string tz = null;
			string d1 = null;
			string d2 = null;
			string d3 = null;
			string msec = null;
			ushort Year, Month, Day;
			if (SBDateUtils.__Global.IsEmptyDateTime(Value))
			{
				Result = SBXMLDefs.__Global.EmptyXMLString;
				return Result;
			}

			Year = (ushort)Value.Year;
			Month = (ushort)Value.Month;
			Day = (ushort)Value.Day;

			Month = (ushort)(Month % 100);
			Day = (ushort)(Day % 100);

			try
			{
				d1 = Year.ToString();
				d2 = Month.ToString();
				d3 = Day.ToString();

				while (d1.Length < 4)
				{
					d1 = "0" + d1;
				}
				if (d2.Length == 1)
				{
					d2 = "0" + d2;
				}
				if (d3.Length == 1)
				{
					d3 = "0" + d3;
				}

				// The date-only formats return here, before any time zone is built, so
				// TimeZoneOffset has no effect on xdfYear, xdfYearMonth or xdfFullDate.
				if (Format == TSBXMLDateTimeFormat.xdfYear)
				{
					return d1;
				}
				if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
				{
					return d1 + "-" + d2;
				}
				Result = d1 + "-" + d2 + "-" + d3;

				if (Format == TSBXMLDateTimeFormat.xdfFullDate)
				{
					return Result;
				}

				if (TimeZoneOffset == 0)
				{
					tz = new string('Z', 1);
				}
				else if (TimeZoneOffset == SB_XML_DATETIME_SKIP_TIMEZONE)
				{
					tz = "";
				}
				else
				{
					// The offset is in minutes: -330 gives "-05:30". Hours wrap modulo 24, so 1500
					// minutes gives "+01:00".
					if (TimeZoneOffset < 0)
					{
						tz = new string('-', 1);
						TimeZoneOffset = -TimeZoneOffset;
					}
					else
					{
						tz = new string('+', 1);
					}
					d1 = SBStrUtils.__Global.IntToStr((TimeZoneOffset / 60) % 24);
					d2 = SBStrUtils.__Global.IntToStr(TimeZoneOffset % 60);
					if (d1.Length == 1) { d1 = "0" + d1; }
					if (d2.Length == 1) { d2 = "0" + d2; }
					tz += d1 + ":" + d2;
				}

				// d1 and d2 are reused for the time fields only after tz has been built from them.
				d1 = Value.Hour.ToString();
				d2 = Value.Minute.ToString();
				d3 = Value.Second.ToString();
				msec = Value.Millisecond.ToString();
				if (d1.Length == 1)
				{
					d1 = "0" + d1;
				}
				if (d2.Length == 1)
				{
					d2 = "0" + d2;
				}
				if (d3.Length == 1)
				{
					d3 = "0" + d3;
				}

				while (msec.Length < 3)
				{
					msec = "0" + msec;
				}

				if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
				{
					// xdfDateHoursMinutes and xdfDateTimeWithSeconds stop before the seconds or
					// the fraction and add tz directly.
					return Result + "T" + d1 + ":" + d2 + tz;
				}

				if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
				{
					return Result + "T" + d1 + ":" + d2 + ":" + d3 + tz;
				}

				if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction)
				{
					// This format keeps only the first millisecond digit, so 987 ms is written as
					// ".9". Every format not handled above, xdfFullDateTime included, gets all
					// three digits.
					msec = SBStrUtils.__Global.StringSubstring(msec, 0, 1);
				}

				return Result + "T" + d1 + ":" + d2 + ":" + d3 + "." + msec + tz;
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref d1);
				SBUtils.__Global.ReleaseString(ref d2);
				SBUtils.__Global.ReleaseString(ref d3);
				SBUtils.__Global.ReleaseString(ref msec);
			} 
		}

		/// <summary>
		/// Parses an ISO 8601 style string one field at a time, cutting each consumed part off x.
		/// Absent fields keep the defaults of month 1, day 1, 00:00:00.000. An empty string gives
		/// DateTime.MinValue, and any parse or range failure is rethrown as EElXMLError 725252
		/// naming the input.
		/// </summary>
		public static System.DateTime XMLStringToDateTime(string Value)
		{
			System.DateTime Result;
			string x = null;
			string fraction = null;
			ushort Year, Month, Day, Hour, Minute, Second, Millisecond;
			int p;
			bool Negative;
			if (SBStrUtils.__Global.StringIsEmpty(Value))
			{
				Result = System.DateTime.MinValue;
				return Result;
			}

			try
			{
				// The year scan starts at index 1, so a '-' as the first character is read as part
				// of the year and not as the separator.
				p = 1;
				while (p <= Value.Length - 1 && Value[p] != '-')
				{
					p++;
				}

				Year = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(Value, 0, p));
				x = SBStrUtils.__Global.StringSubstring(Value, p + 1);

				Month = 1;
				Day = 1;
				Hour = 0;
				Minute = 0;
				Second = 0;
				Millisecond = 0;

				if (!SBStrUtils.__Global.StringIsEmpty(x))
				{
					p = 1;
					while (p <= x.Length - 1 && x[p] != '-')
					{
						p++;
					}
					Month = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 0, p));
					x = SBStrUtils.__Global.StringSubstring(x, p + 1);
				}

				if (!SBStrUtils.__Global.StringIsEmpty(x))
				{
					p = 0;
					while (p <= x.Length - 1 && x[p] != 'T')
					{
						p++;
					}
					if (p > 0)
					{
						// p stays 0 only when x starts with 'T', and then Day keeps its default.
						Day = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 0, p));
						x = SBStrUtils.__Global.StringSubstring(x, p + 1);
					}
				}

				if (!SBStrUtils.__Global.StringIsEmpty(x))
				{
					p = 1;
					while (p <= x.Length - 1 && x[p] != ':')
					{
						p++;
					}
					Hour = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 0, p));
					x = SBStrUtils.__Global.StringSubstring(x, p + 1);
				}

				if (!SBStrUtils.__Global.StringIsEmpty(x))
				{
					p = 1;
					// Minutes end at ':' or at any of Z, +, -, '.', ','. Only a ':' is consumed;
					// any other end mark stays in x for the seconds, fraction or zone steps.
					while (p <= x.Length - 1 && x[p] != ':' && x[p] != 'Z' && x[p] != '+' && x[p] != '-' && x[p] != '.' && x[p] != ',')
					{
						p++;
					}
					Minute = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 0, p));
					if (p <= x.Length - 1)
					{
						if (x[p] == ':')
						{
							x = SBStrUtils.__Global.StringSubstring(x, p + 1);
						}
						else
						{
							x = SBStrUtils.__Global.StringSubstring(x, p);
						}
					}
					else
					{
						x = "";
					}
				}

				if (!SBStrUtils.__Global.StringIsEmpty(x))
				{
					p = 0;
					// Seconds end at a zone or fraction mark. If x already starts with one (p =
					// 0), Second stays 0.
					while (p <= x.Length - 1 && x[p] != 'Z' && x[p] != '+' && x[p] != '-' && x[p] != '.' && x[p] != ',')
					{
						p++;
					}
					if (p > 0)
					{
						Second = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 0, p));
						x = SBStrUtils.__Global.StringSubstring(x, p);
					}
				}

				if (!SBStrUtils.__Global.StringIsEmpty(x) && (x[0] == '.' || x[0] == ','))
				{
					p = 1;
					while (p <= x.Length - 1 && x[p] != 'Z' && x[p] != '+' && x[p] != '-' && x[p] != '.' && x[p] != ',')
					{
						p++;
					}
					if (p > 1)
					{
						fraction = SBStrUtils.__Global.StringSubstring(x, 1, p - 1);
						x = SBStrUtils.__Global.StringSubstring(x, p);
					}
					else
					{
						fraction = "";
					}
					// The fraction is padded or cut to three digits and read as milliseconds: ".5"
					// gives 500 and ".123456" gives 123.
					while (fraction.Length < 3)
					{
						fraction = fraction + "0";
					}
					if (fraction.Length > 3)
					{
						fraction = SBStrUtils.__Global.StringSubstring(fraction, 0, 3);
					}
					Millisecond = (ushort)SBStrUtils.__Global.StrToInt(fraction); 
				}

				// The value is built before the zone is applied, so an out-of-range field such as
				// hour 24 makes the DateTime constructor throw, and the catch wraps that error.
				Result = new System.DateTime(Year, Month, Day, Hour, Minute, Second, Millisecond);

				// A 'Z', or nothing after the time, returns the value as is. Anything else is
				// taken as a signed hh:mm offset.
				if (SBStrUtils.__Global.StringIsEmpty(x) || x[0] == 'Z')
				{
					return Result;
				}

				// The offset is taken off to give UTC: for "+02:00" two hours are subtracted, and
				// for "-05:30" five and a half hours are added.
				Negative = x[0] == '+';
				// The scan starts after the sign and the first hour digit. For "+05:30" it stops
				// at index 3, giving hours "05" from index 1 and minutes "30" after the colon.
				p = 2;
				while (p <= x.Length - 1 && x[p] != ':')
				{
					p++;
				}
				Hour = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, 1, p + 1 - 2));
				Minute = (ushort)SBStrUtils.__Global.StrToInt(SBStrUtils.__Global.StringSubstring(x, p + 1));

				if (Negative)
				{
					Result -= new System.TimeSpan(Hour, Minute, 0);
				}
				else
				{
					Result += new System.TimeSpan(Hour, Minute, 0);
				}
			}
			catch (System.Exception e)
			{
				// Temporary strings are released before the failure is rethrown with the input and
				// the inner message.
				SBUtils.__Global.ReleaseString(ref x);
				SBUtils.__Global.ReleaseString(ref fraction);
				throw new EElXMLError(725252, "Failed to parse XML date time: " + Value + ", Error: " + e.Message);
			}
			SBUtils.__Global.ReleaseString(ref x);
			SBUtils.__Global.ReleaseString(ref fraction);

			return Result;
		} 

		/// <summary>
		/// Returns the pattern text for a format, such as "YYYY-MM-DDThh:mmTZD" for
		/// xdfDateHoursMinutes. Any value outside the seven listed formats throws 725253.
		/// </summary>
		public static string DateTimeFormatToString(TSBXMLDateTimeFormat Format)
		{
			string Result = "";
			if (Format == TSBXMLDateTimeFormat.xdfFullDateTime)
			{
				Result = "YYYY-MM-DDThh:mm:ss.sssTZD";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSecondFraction)
			{
				Result = "YYYY-MM-DDThh:mm:ss.sTZD";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfFullDate)
			{
				Result = "YYYY-MM-DD";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfYear)
			{
				Result = "YYYY";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfYearMonth)
			{
				Result = "YYYY-MM";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfDateHoursMinutes)
			{
				Result = "YYYY-MM-DDThh:mmTZD";
			}
			else if (Format == TSBXMLDateTimeFormat.xdfDateTimeWithSeconds)
			{
				Result = "YYYY-MM-DDThh:mm:ssTZD";
			}
			else
			{
				throw new EElXMLError(725253, SXMLUnsupportedDateTimeFormat);
			}
			return Result;
		}


		// Decodes XML entities (named and numeric character references) in the specified string.
		public static string DecodeXMLEntities(string Str)
		{
			System.Text.StringBuilder SR = null;
			string S = null;
			int i;
			int p, length;

			// p holds the index of a pending '&', or -1 outside a reference. Characters after '&'
			// are held back until a ';' decides what the reference was. A null Str gives an empty
			// string.
			length = (Str == null) ? 0 : Str.Length;
			SR = new System.Text.StringBuilder(length);
			try
			{
				p = -1;
				for (i = 0; i < length; i++)
				{
					if (p < 0)
					{
						// Everything from '&' up to the next ';' is held back, including another
						// '&'. So "&a&amp;" yields the name "a&amp" and is copied back unchanged.
						if (Str[i] == '&')
						{
							p = i;
						}
						else
						{
							SR.Append(Str[i]);
						}
					}
					else
					{
						if (Str[i] == ';')
						{
							S = SBStrUtils.__Global.StringSubstring(Str, p + 1, i - p - 1);
							if (S == "apos")
							{
								SR.Append('\'');
							}
							else if (S == "amp")
							{
								SR.Append('&');
							}
							else if (S == "lt")
							{
								SR.Append('<');
							}
							else if (S == "gt")
							{
								SR.Append('>');
							}
							else if (S == "quot")
							{
								SR.Append('"');
							}
							else if (!SBStrUtils.__Global.StringIsEmpty(S) && S[0] == '#')
							{
								// For numeric references, each 'x' in the text after '#' is
								// replaced by '$' before StrToIntDef reads it, so &#65; is read
								// from "65" and &#x41; from "$41". A value that fails to parse
								// gives -1, and the reference is copied back as written. p is
								// reused for the value and reset to -1 below.
								p = SBStrUtils.__Global.StrToIntDef(S.Substring(1).Replace('x', '$'), -1);
								if (p >= 0)
								{
									SR.Append((char)p);
								}
								else
								{
									SR.Append('&');
									SR.Append(S);
									SR.Append(';');
								}
							}
							else
							{
								SR.Append('&');
								SR.Append(S);
								SR.Append(';');
							}
							p = -1;
						}
					}
				}
				// A '&' with no closing ';' is copied to the output as is, from the '&' to the
				// end.
				if (p >= 0)
				{
					SR.Append(SBStrUtils.__Global.StringSubstring(Str, p));
				}
				return SR.ToString();
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref S);
				SR = null;
			} 
		}

		// Encodes '>', '<', '&', '"' and control characters in the specified string by means of XML entities (like '&quot;').		
		public static string EncodeXMLEntities(string Str)
		{
			string Result = null;
			int length = (Str == null) ? 0 : Str.Length;
			System.Text.StringBuilder SR = new System.Text.StringBuilder(length);
			int i;

			for (i = 0; i < length; i++)
			{
				// Characters below 32 become "&#x" references whose hex digits from IntToHex are
				// upper-cased. The apostrophe and every character from 32 up other than the four
				// listed are copied unchanged, and a null Str gives an empty string.
				if (Str[i] < 32)
				{
					SR.Append("&#x");
					SR.Append(SBStrUtils.__Global.StringToUpperInvariant(SBUtils.__Global.IntToHex(Str[i], 0)));
					SR.Append(';');
				}
				else if (Str[i] == '"')
				{
					SR.Append("&quot;");
				}
				else if (Str[i] == '&')
				{
					SR.Append("&amp;");
				}
				else if (Str[i] == '<')
				{
					SR.Append("&lt;");
				}
				else if (Str[i] == '>')
				{
					SR.Append("&gt;");
				}
				else
				{
					SR.Append(Str[i]);
				}
			}
			Result = SR.ToString();
			SR = null;
			return Result;
		}


		// Signing certificate data retrieval
		public static TElX509Certificate ExtractSigningCertificateFromAsyncState(SBDC.TElDCAsyncState State)
		{
			// Finds the operation response message in State, takes the first KeysRDN value under
			// the signing-certificate OID and loads it as an X.509 certificate. Returns null when
			// State, the message or the value is missing. On success the caller owns the returned
			// certificate.
			TElX509Certificate Result = null;
			byte[] CertificateData = null;
			SBDC.TElDCBaseMessage Msg = null;
			object certificateObject = null;
			int ret;
			if (State == null)
			{
				return Result;
			}
			Msg = State.FindMessageByType(SBDC.TElDCOperationResponseMessage.MetaClass.Instance);
			if (Msg == null)
			{
				return Result;
			}
			try
			{
				CertificateData = (Msg as SBDC.TElDCOperationResponseMessage).KeysRDN.GetFirstValueByOID(SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE);
				if (CertificateData == null || CertificateData.Length == 0)
				{
					return Result;
				}
				Result = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
				try
				{
					// LoadFromBufferAuto returns 0 on success; any other code is raised as
					// EElXMLSecurityError 725790 carrying that code.
					ret = Result.LoadFromBufferAuto(CertificateData, 0, CertificateData.Length, new string(' ', 1));

					if (ret != 0)
					{
						throw new EElXMLSecurityError(725790, ret, "Failed to load certificate from async state: {0}", ret);
					}
				}
				catch (System.Exception)
				{
					// On any load failure the half-built certificate is freed here before the
					// exception goes on, so the caller never receives it.
					certificateObject = Result;
					SBUtils.__Global.FreeAndNil(ref certificateObject);
					Result = certificateObject as TElX509Certificate;
					throw;
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref CertificateData);
			} 
			return Result;
		} 

		/// <summary>
		/// True for ASCII letters and digits and for '-', '.', '_' and '~'.
		/// </summary>
		internal static bool is_unreserved(char c)
		{
			bool Result = false;
			Result = c == '-' || c == '.' || (c >= 48 && c <= 57) || (c >= 65 && c <= 90) || (c >= 97 && c <= 122) || c == '_' || c == '~';
			return Result;
		} // is_unreserved

		/// <summary>
		/// True for the characters 0-9, A-F and a-f.
		/// </summary>
		internal static bool is_hexchar(char c)
		{
			bool Result = false;
			Result = (c >= 48 && c <= 57) || (c >= 65 && c <= 70) || (c >= 97 && c <= 102);
			return Result;
		} // is_hexchar

		internal static bool is_sub_delims(char c)
		{
			bool Result = false;
			// Codes 38 to 44 are '&', '\'', '(', ')', '*', '+' and ','. With '!', '$', ';' and '='
			// these make up the whole set.
			Result = c == '!' || c == '$' || (c >= 38 && c <= 44) || c == ';' || c == '=';
			return Result;
		} // is_sub_delims

		internal static bool is_gen_delims(char c)
		{
			bool Result = false;
			// True for the seven delimiters : / ? # [ ] @.
			Result = c == ':' || c == '/' || c == '?' || c == '#' || c == '[' || c == ']' || c == '@';
			return Result;
		} // is_gen_delims

		/* Searching for the node holding an id */
		internal static TElXMLDOMNode FindNodeById(ref ElementIdLookup FSR, TElXMLDOMNode Element)
		{
			TElXMLDOMNode Node = null;
			TElXMLDOMNode Result = null;
			// Depth-first walk over element children. Each element's attributes are tested before
			// its subtree, and its subtree before its following siblings, so the first match in
			// document order wins. Recursion depth equals the tree depth.
			for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType == 1)
				{
					if ((Node as TElXMLDOMElement)["Id"] == FSR.ID || (Node as TElXMLDOMElement)["id"] == FSR.ID || (Node as TElXMLDOMElement)["ID"] == FSR.ID)
					{
						Result = Node;
						return Result;
					}
					Result = FindNodeById(ref FSR, Node);
					if (Result != null)
					{
						return Result;
					}
				}
			}
			return Result;
		}

		internal static TElXMLDOMNode FindNodeByIdWithNamespace(ref IdLookupWithNamespace FSR, TElXMLDOMNode Element)
		{
			TElXMLDOMNode Node = null;
			TElXMLDOMNode Result = null;
			// Same walk as FindNodeById, with the namespace-aware ElementHasIdAttribute as the
			// test for each element.
			for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType == 1)
				{
					if (ElementHasIdAttribute(ref FSR, Node as TElXMLDOMElement))
					{
						Result = Node;
						return Result;
					}
					Result = FindNodeByIdWithNamespace(ref FSR, Node);
					if (Result != null)
					{
						return Result;
					}
				}
			}
			return Result;
		}

		internal static TElXMLDOMNode FindNodeByIdWithAttrName(ref IdLookupWithAttrName FSR, TElXMLDOMNode Element)
		{
			TElXMLDOMNode Node = null;
			TElXMLDOMNode Result = null;
			// Same walk again, testing each element with ElementHasIdAttributeByName.
			for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType == 1)
				{
					if (ElementHasIdAttributeByName(ref FSR, Node as TElXMLDOMElement))
					{
						Result = Node;
						return Result;
					}
					Result = FindNodeByIdWithAttrName(ref FSR, Node);
					if (Result != null)
					{
						return Result;
					}
				}
			}
			return Result;
		}

		internal static bool ElementHasIdAttribute(ref IdLookupWithNamespace MatchResult, TElXMLDOMElement Element)
		{
			bool Result = false;
			int i;
			int count;
			TElXMLDOMNode Attr;

			// iterate through element attributes and try finding match
			count = Element.Attributes.Count;
			for (i = 0; i < count; i++)
			{
				Attr = Element.Attributes.get_ItemDefault(i);
				// An attribute matches when its local name is Id, ID or id, its namespace equals
				// IdAttrNamespaceURI or the filter is "*", and its value equals ID exactly. The
				// first match ends the scan.
				if (Attr.NodeType == 2 && (Attr.LocalName == "Id" || Attr.LocalName == "ID" || Attr.LocalName == "id") && (Attr.NamespaceURI == MatchResult.IdAttrNamespaceURI || MatchResult.IdAttrNamespaceURI == "*") && Attr.NodeValue == MatchResult.ID)
				{
					Result = true;
					return Result;
				}
			}
			return Result;
		}

		internal static bool ElementHasIdAttributeByName(ref IdLookupWithAttrName MatchResult, TElXMLDOMElement Element)
		{
			bool Result = false;
			int i;
			int count;
			TElXMLDOMNode Attr;

			// iterate through element attributes and try finding match
			count = Element.Attributes.Count;
			for (i = 0; i < count; i++)
			{
				Attr = Element.Attributes.get_ItemDefault(i);
				// The name matches in one of two ways. Either a non-empty IdLocalAttrName equals
				// the local name exactly, or the Id/ID/id fallback applies when the requested name
				// is empty or StringEquals with its true flag finds it equal to "Id". The
				// namespace and value checks are the same as in ElementHasIdAttribute.
				if (Attr.NodeType == 2
					&& ((!SBStrUtils.__Global.StringIsEmpty(MatchResult.IdLocalAttrName) && Attr.LocalName == MatchResult.IdLocalAttrName)
						|| ((SBStrUtils.__Global.StringIsEmpty(MatchResult.IdLocalAttrName) || SBStrUtils.__Global.StringEquals(MatchResult.IdLocalAttrName, "Id", true))
							&& (Attr.LocalName == "Id" || Attr.LocalName == "ID" || Attr.LocalName == "id")))
					&& (Attr.NamespaceURI == MatchResult.IdAttrNamespaceURI || MatchResult.IdAttrNamespaceURI == "*")
					&& Attr.NodeValue == MatchResult.ID)
				{
					Result = true;
					return Result;
				}
			}
			return Result;
		}

		/* Searching for a node by name */
		internal static TElXMLDOMNode FindNodeByName(ref ElementNameLookup FSR, TElXMLDOMNode Element)
		{
			TElXMLDOMNode Node = null;
			TElXMLDOMNode Result = null;
			// Same depth-first order as FindNodeById, comparing local name and namespace URI
			// exactly.
			for (Node = Element.FirstChild; Node != null; Node = Node.NextSibling)
			{
				if (Node.NodeType == 1)
				{
					if (Node.LocalName == FSR.Name && Node.NamespaceURI == FSR.NamespaceURI)
					{
						Result = Node;
						return Result;
					}
					Result = FindNodeByName(ref FSR, Node);
					if (Result != null)
					{
						return Result;
					}
				}
			}
			return Result;
		}

		/// <summary>
		/// Holds the Id value that FindNodeById compares; it is passed by ref at each level of the
		/// recursion.
		/// </summary>
		internal struct ElementIdLookup
		{
			/* Search for element by Id NCName */
			//! Id name.
			public string ID;
		}

		/// <summary>
		/// Holds the Id value and namespace filter for FindNodeByIdWithNamespace and
		/// ElementHasIdAttribute.
		/// </summary>
		internal struct IdLookupWithNamespace
		{
			/* search by Id NCName with namespace */
			//! Id namespace.
			public string IdAttrNamespaceURI;
			//! Id name.
			public string ID;
		}

		/// <summary>
		/// Holds the local attribute name, namespace filter and Id value for
		/// FindNodeByIdWithAttrName and ElementHasIdAttributeByName.
		/// </summary>
		internal struct IdLookupWithAttrName
		{
			/* Search by Id NCName with namespace and attribute name. */
			//! Id attribute name.
			public string IdLocalAttrName;
			//! Id namespace.
			public string IdAttrNamespaceURI;
			//! Id name.
			public string ID;
		}

		/// <summary>
		/// Holds the local name and namespace URI that FindNodeByName compares exactly.
		/// </summary>
		internal struct ElementNameLookup
		{
			/* Search by name (local name and namespace only) */
			//! Name of the element.
			public string Name;
			//! Namespace of the element.
			public string NamespaceURI;
		}
	}
}
