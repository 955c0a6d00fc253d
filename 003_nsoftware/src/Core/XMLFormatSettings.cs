/*
 * Builds the whitespace used to pretty-print XML. An indent formatter turns an option string into
 * settings for indent size, indent character, starting level, base64 line length and a before-main
 * policy, and can write those settings back as a string. SetParent records the insertion point and
 * measures the parent's element depth and the indentation of its line. GetIndentation combines
 * that state with a level, and FormatElement and WrapBase64Lines use the result for tag whitespace
 * and wrapped base64 text, so SetParent should run before them. WS-Security helpers read and write
 * Id attributes and map token types to URIs, beside tables of error messages and integer
 * constants.
 */
using System;
using SBStrUtils;
using SBXMLCore;

namespace Core
{
	public class XmlIndentFormatter
	{
		/// <summary>
		/// Stored by SetParent. In node mode GetIndentation starts at depth 1 when this is an
		/// element and at 0 otherwise.
		/// </summary>
		internal TElXMLDOMNode FParentNode;
		internal TElXMLDOMNode FRefNode;
		/// <summary>
		/// The whitespace that follows the last line break before the parent. In node mode it is
		/// put in front of every indentation string.
		/// </summary>
		internal string indentText;
		/// <summary>
		/// The parent plus its chain of element ancestors, counted by SetParent. Root mode uses it
		/// as the base depth.
		/// </summary>
		internal int parentDepth;
		internal int base64MaxLength;
		internal int indentSize;
		/// <summary>
		/// -1 means node mode, -2 means root mode, and 0 to 1000 is a fixed base depth.
		/// </summary>
		internal int startingLevel;
		internal char indentChar;
		/// <summary>
		/// Holds "auto", "yes" or "no". ShouldIndentBeforeMain reads it.
		/// </summary>
		internal string indentBeforeMain;
		/// <summary>
		/// While this is false, FormatElement and WrapBase64Lines leave their arguments unchanged.
		/// </summary>
		internal bool formattingEnabled;

		public XmlIndentFormatter()
		{
			this.ResetDefaults();
		}

		/// <summary>
		/// These are the same values as the "auto" option, but formatting stays off until
		/// ParseOptions gets text that is neither empty nor "none".
		/// </summary>
		public void ResetDefaults()
		{
			this.FParentNode = null;
			this.FRefNode = null;
			this.indentText = "";
			this.parentDepth = 0;
			this.base64MaxLength = 64;
			this.indentSize = 1;
			this.indentChar = '\t';
			this.startingLevel = -1;
			this.indentBeforeMain = "auto";
			this.formattingEnabled = false;
		}

		public void ParseOptions(string options)
		{
			try
			{
				string[] parts;
				string key;
				string value;
				// The whole string is lowercased here, so every stored value (for example
				// indentBeforeMain) is lowercase.
				string text = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(options));
				if (ValueUtilities.IsNullOrEmptyString(text) || SBStrUtils.__Global.StringEquals(text, "none", true))
				{
					this.formattingEnabled = false;
					return;
				}

				this.formattingEnabled = true;

				// Each call starts again from the auto defaults, so a setting not named in this
				// call does not carry over from an earlier call.
				this.base64MaxLength = 64;
				this.indentSize = 1;
				this.indentChar = '\t';
				this.startingLevel = -1;
				this.indentBeforeMain = "auto";
				if (text == "auto")
				{
					return;
				}

				// Commas act like semicolons, so "indent:2,indent-char:space" and
				// "indent:2;indent-char:space" parse the same way.
				text = SBStrUtils.__Global.StringReplace(text, new String(',', 1), new String(';', 1));
				parts = SBStrUtils.__Global.StringSplit(text, ';', true);
				if (parts != null)
				{
					for (int i = 0; (i < parts.Length); ++i)
					{
						// A part with no colon becomes a key with an empty value, which is how a
						// bare "auto" in a list is handled.
						if (!SBStrUtils.__Global.StringSplitPV(parts[i], out key, out value, ':'))
						{
							key = parts[i];
							value = "";
						}

						key = ValueUtilities.TrimOrEmpty(key);
						value = ValueUtilities.TrimOrEmpty(value);
						if (SBStrUtils.__Global.StringEquals(key, "auto", true))
						{
							this.base64MaxLength = 64;
							this.indentSize = 1;
							this.indentChar = '\t';
							this.startingLevel = -1;
							this.indentBeforeMain = "auto";
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent", true))
						{
							// Text that is not a number falls back to 1. The result is then
							// clamped to 0..1000, so "indent:-3" gives 0, which means no indent
							// characters.
							this.indentSize = SBStrUtils.__Global.StrToIntDef(value, 1);
							if (this.indentSize < 0)
							{
								this.indentSize = 0;
							}

							if (this.indentSize > 1000)
							{
								this.indentSize = 1000;
							}
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent-char", true))
						{
							// Any value other than "space", including an empty one, selects a tab.
							if (SBStrUtils.__Global.StringEquals(value, "space", true))
							{
								this.indentChar = ' ';
							}
							else
							{
								this.indentChar = '\t';
							}
						}
						else if (SBStrUtils.__Global.StringEquals(key, "indent-before-main", true))
						{
							// Only "auto" and "yes" are kept as given. Every other value is stored
							// as "no".
							if (SBStrUtils.__Global.StringEquals(value, "auto", true) || SBStrUtils.__Global.StringEquals(value, "yes", true))
							{
								this.indentBeforeMain = value;
							}
							else
							{
								this.indentBeforeMain = "no";
							}
						}
						else if (SBStrUtils.__Global.StringEquals(key, "base64-max-length", true))
						{
							// A value below 10 is raised to 10, so "base64-max-length:5" wraps at
							// 10 characters.
							this.base64MaxLength = SBStrUtils.__Global.StrToIntDef(value, 64);
							if (this.base64MaxLength < 10)
							{
								this.base64MaxLength = 10;
							}
						}
						else if (SBStrUtils.__Global.StringEquals(key, "starting-level", true))
						{
							if (SBStrUtils.__Global.StringEquals(value, "root", true))
							{
								this.startingLevel = -2;
							}
							else if (SBStrUtils.__Global.StringEquals(value, "node", true))
							{
								this.startingLevel = -1;
							}
							else
							{
								this.startingLevel = SBStrUtils.__Global.StrToIntDef(value, -1);
							}

							// Numbers below -2 fall back to node mode, so "-5" means node. A
							// numeric "-2" selects root mode just as "root" does.
							if (this.startingLevel < -2)
							{
								this.startingLevel = -1;
							}

							if (this.startingLevel > 1000)
							{
								this.startingLevel = 1000;
							}
						}
						else
						{
							// An unknown key rejects the whole string. Settings already applied
							// from earlier parts stay applied.
							throw new SecureBlackboxErrorBase(1048580, "Invalid value");
						}
					}
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				// Library errors pass through unchanged. Any other failure is rethrown with the
				// same code as an unknown key.
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
			}
		}


		/// <summary>
		/// Writes only the settings that differ from the auto defaults, in a fixed order and joined
		/// by semicolons. For example, indent 2 with spaces gives "indent:2;indent-char:space".
		/// When nothing differs the result is "auto", and when formatting is off it is "none".
		/// ParseOptions reads all three forms back.
		/// </summary>
		public string ToOptionString()
		{
			string result = default;
			try
			{
				if (!this.formattingEnabled)
				{
					result = "none";
					return result;
				}

				result = "";
				if (this.indentSize != 1)
				{
					result = "indent:" + ValueUtilities.IntToString(this.indentSize);
				}

				if (this.indentChar != '\t')
				{
					if (!ValueUtilities.IsNullOrEmptyString(result))
					{
						result = result + ";";
					}

					result = result + "indent-char:" + "space";
				}

				if (this.indentBeforeMain != "auto")
				{
					if (!ValueUtilities.IsNullOrEmptyString(result))
					{
						result = result + ";";
					}

					result = result + "indent-before-main" + ":" + this.indentBeforeMain;
				}

				if (this.base64MaxLength != 64)
				{
					if (!ValueUtilities.IsNullOrEmptyString(result))
					{
						result = result + ";";
					}

					result = result + "base64-max-length" + ":" + ValueUtilities.IntToString(this.base64MaxLength);
				}

				if (this.startingLevel != -1)
				{
					if (!ValueUtilities.IsNullOrEmptyString(result))
					{
						result = result + ";";
					}

					result = result + "starting-level" + ":";
					if (this.startingLevel == -2)
					{
						result = result + "root";
					}
					else
					{
						result = result + ValueUtilities.IntToString(this.startingLevel);
					}
				}

				if (ValueUtilities.IsNullOrEmptyString(result))
				{
					result = "auto";
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithCode(ex, 1048580, "Invalid value");
			}

			return result;
		}

		public string GetIndentation(int level)
		{
			int index;
			int depth;
			string result = "";
			// Node mode follows the document's own indentation: indentText is the prefix, plus one
			// level when the parent is an element.
			if (this.startingLevel == -1)
			{
				result = this.indentText;
				if (this.FParentNode is TElXMLDOMElement)
				{
					depth = 1;
				}
				else
				{
					depth = 0;
				}
			}
			else if (this.startingLevel == -2)
			{
				depth = this.parentDepth;
			}
			else
			{
				depth = this.startingLevel;
			}

			// Example: node mode under an element, at level 2 with indentSize 2, gives (1+2-1)*2 =
			// 4 characters after indentText. If the count is zero or negative, no characters are
			// added.
			depth = (depth + level - 1) * this.indentSize;

			int lastIndex = depth - 1;
			index = 0;
			// When the count is zero or negative the loop is skipped, so the result is just the
			// prefix or an empty string.
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					result = result + new String(this.indentChar, 1);
					++index;
				} while (index != lastIndex);
			}

			return result;
		}

		public bool ShouldIndentBeforeMain(bool hasMainElement)
		{
			// "yes" always returns true, "auto" returns true only when hasMainElement is true, and
			// "no" never does.
			bool result = SBStrUtils.__Global.StringEquals(this.indentBeforeMain, "yes", true) || (hasMainElement && SBStrUtils.__Global.StringEquals(this.indentBeforeMain, "auto", true));
			return result;
		}

		public void SetParent(TElXMLDOMNode AParentNode, TElXMLDOMNode ARefNode)
		{
			this.FParentNode = AParentNode;
			this.FRefNode = ARefNode;
			// Clears the state from any earlier parent first, so a parent that is not an element
			// leaves depth 0 and an empty prefix.
			this.indentText = "";
			this.parentDepth = 0;
			if (!(this.FParentNode is TElXMLDOMElement))
			{
				return;
			}

			this.parentDepth++;
			TElXMLDOMNode node;
			node = AParentNode.ParentNode;
			// Counts the parent and then each element ancestor, stopping at the first ancestor
			// that is not an element, such as the document node. For example, a parent <b> inside
			// <a> at the top gives 2.
			while (StreamUtils.IsNotNull(node) && node.NodeType == SBXMLDefs.__Global.XML_ELEMENT_NODE)
			{
				this.parentDepth++;
				node = node.ParentNode;
			}

			node = AParentNode.ParentNode;
			if (!StreamUtils.IsNotNull(node))
			{
				return;
			}

			// Joins only the run of text nodes directly before the parent. Any other kind of
			// sibling clears what was collected.
			node = node.FirstChild;
			string precedingText = "";
			while (StreamUtils.IsNotNull(node) && !ReferenceEquals(node, AParentNode))
			{
				if (node.NodeType == SBXMLDefs.__Global.XML_TEXT_NODE)
				{
					precedingText = precedingText + node.NodeValue;
				}
				else
				{
					precedingText = "";
				}

				node = node.NextSibling;
			}

			int position = precedingText != null ? precedingText.Length : 0;
			// Steps back over trailing spaces and tabs, leaving position just after the last other
			// character.
			while (position > 0 && (precedingText[position - ValueUtilities.One()] == ' ' || precedingText[position - ValueUtilities.One()] == '\t'))
			{
				position--;
			}

			// The trailing whitespace becomes the prefix only when it is not empty and directly
			// follows a CR or LF. For example, "\n    " gives four spaces, while "abc  " or "\n"
			// gives an empty prefix.
			if (position > 0 && position < (precedingText != null ? precedingText.Length : 0) && (precedingText[position - ValueUtilities.One()] == '\r' || precedingText[position - ValueUtilities.One()] == '\n'))
			{
				this.indentText = ValueUtilities.SubstringSafe(precedingText, position - ValueUtilities.One() + 1, (precedingText != null ? precedingText.Length : 0) - position);
			}
			else
			{
				this.indentText = "";
			}
		}

		public void FormatElement(TElXMLDOMElement Element, int Level, string Path, ref string StartTagWhitespace, ref string EndTagWhitespace)
		{
			if (!this.formattingEnabled)
			{
				return;
			}

			// The start tag always moves to a new line at this level's indentation.
			StartTagWhitespace = "\n" + this.GetIndentation(Level);
			// The end tag gets the same whitespace only for elements with child elements, or for
			// UnsignedSignatureProperties at level 5. In every other case EndTagWhitespace keeps
			// the value the caller passed in.
			if (XmlSignatureHelper.XMLElementHasChildElements(Element) || (Level == 5 && Element.LocalName == "UnsignedSignatureProperties"))
			{
				EndTagWhitespace = StartTagWhitespace;
			}
		}

		public void WrapBase64Lines(ref string value, short valueType, int level, string name)
		{
			// Only values with type 1 that are longer than the limit are rewritten. Shorter values
			// keep their original text.
			if (this.formattingEnabled && valueType == 1 && (value != null ? value.Length : 0) > this.base64MaxLength)
			{
				string indent;
				indent = this.GetIndentation(level);
				string remaining = value;
				string wrapped = "\n";
				// Example with limit 64 and 150 characters: the result is two 64-character lines
				// and one 22-character line, each indented and followed by a newline. At exactly
				// 128 characters the loop stops with 64 left, and the check below writes that last
				// line.
				while ((remaining != null ? remaining.Length : 0) > this.base64MaxLength)
				{
					wrapped = wrapped + indent + ValueUtilities.SubstringSafe(remaining, ValueUtilities.Zero(), this.base64MaxLength) + "\n";
					remaining = ValueUtilities.SubstringFrom(remaining, ValueUtilities.Zero() + this.base64MaxLength);
				}

				if ((remaining != null ? remaining.Length : 0) > 0)
				{
					wrapped = wrapped + indent + remaining + "\n";
				}

				// Ends with the indentation of the level above, so the closing tag lines up with
				// its opening tag.
				wrapped = wrapped + this.GetIndentation(level - 1);
				value = wrapped;
			}
		}

		/// <summary>
		/// Returns the parent node last passed to SetParent, or null after ResetDefaults.
		/// </summary>
		public TElXMLDOMNode ParentNode
		{
			get
			{
				return this.FParentNode;
			}
		}

		public TElXMLDOMNode RefNode
		{
			get
			{
				return this.FRefNode;
			}
		}
	}

}

namespace SBXMLWSSCore
{
	/// <summary>Provides constants and utility methods for XML WS-Security (WSS) applications.</summary>
	public class __Global
	{
		/// <summary>X509v3 type of token.</summary>
		public const TSBXMLWSSETokenType X509v3 = TSBXMLWSSETokenType.X509v3;
		/// <summary>PKCS#7 type of token.</summary>
		public const TSBXMLWSSETokenType PKCS7 = TSBXMLWSSETokenType.PKCS7;
		/// <summary>X509 PKI Path v1 type of token.</summary>
		public const TSBXMLWSSETokenType X509PKIPathv1 = TSBXMLWSSETokenType.X509PKIPathv1;
		/// <summary>Unknown type of token.</summary>
		public const TSBXMLWSSETokenType Unknown = TSBXMLWSSETokenType.Unknown;
		/// <summary>
		/// Reference-kind codes 0 to 3, stored as short values.
		/// </summary>
		public const short wsrtNone = 0;
		public const short wsrtReference = 1;
		public const short wsrtKeyIdentifier = 2;
		public const short wsrtEmbeddedReference = 3;
		/// <summary>
		/// Message texts for WS-Security errors.
		/// </summary>
		public const string SWSSNoHeaderBlockAvailable = "No header block available.";
		public const string SWSSElementNotLoaded = "Element is not loaded";
		public const string SWSSBinarySecurityTokenNotLoaded = "BinarySecurityToken is not loaded";
		public const string SWSSPasswordNotLoaded = "Password is not loaded";
		public const string SWSSNonceNotLoaded = "Nonce is not loaded";
		public const string SWSSDateTimeNotLoaded = "DateTime is not loaded";
		public const string SWSSTokenNotLoaded = "Token is not loaded";
		public const string SWSSInvalidValueType = "Invalid value type";
		public const string SWSSFailedToAddToken = "Cannot add/move token element";
		public const string SWSSUsernameTokenUsernameElementExists = "UsernameToken element already contains a Username element";
		public const string SWSSUsernameTokenPasswordElementExists = "UsernameToken element already contains a Password element";
		public const string SWSSUsernameTokenNonceElementExists = "UsernameToken element already contains a Nonce element";
		public const string SWSSUsernameTokenCreatedElementExists = "UsernameToken element already contains a Created element";
		public const string SWSSTimestampCreatedElementExists = "Timestamp element already contains a Created element";
		public const string SWSSTimestampExpiresElementExists = "Timestamp element already contains a Expires element";

		/// <summary>Retrieves the value of the "Id" attribute of the element (unqualified, or in the WSS utility or secext namespace).</summary>
		/// <param name="Element">XML element to retrieve the attribute value from.</param>
		/// <returns>Returns the "Id" attribute value, or an empty string.</returns>
		/// <exception cref="EElXMLWSSError">Generated if the element is null.</exception>
		public static string WSUGetElementId(TElXMLDOMElement Element)
		{
			if (Element == null)
			{
				throw new EElXMLWSSError(725003, "No XML element available.");
			}

			TElXMLDOMNode attribute;
			int index;

			string result = "";
			int lastIndex = Element.Attributes.Count - 1;
			index = 0;
			// An element with no attributes skips the loop and returns an empty string.
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					attribute = Element.Attributes.get_ItemDefault(index);
					// The first attribute in attribute order whose name is Id, ID or id wins. It
					// must be unqualified or in the utility or secext namespace.
					if (attribute.NodeType == SBXMLDefs.__Global.XML_ATTRIBUTE_NODE && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id") && (attribute.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" || SBStrUtils.__Global.StringIsEmpty(attribute.NamespaceURI) || attribute.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
					{
						result = attribute.NodeValue;
						return result;
					}

					++index;
				} while (index != lastIndex);
			}

			return result;
		}

		/// <summary>Sets the value of the "Id" attribute of the element, adding a "wsu:Id" attribute in the WSS utility namespace if none exists.</summary>
		/// <param name="Element">XML element to save the attribute value to.</param>
		/// <param name="Value">Attribute value to set.</param>
		/// <exception cref="EElXMLWSSError">Generated if the element is null.</exception>
		public static void WSUSetElementId(TElXMLDOMElement Element, string Value)
		{
			if (Element == null)
			{
				throw new EElXMLWSSError(725003, "No XML element available.");
			}

			TElXMLDOMNode attribute;
			int index;

			int lastIndex = Element.Attributes.Count - 1;
			index = 0;
			if (index <= lastIndex)
			{
				lastIndex++;
				do
				{
					attribute = Element.Attributes.get_ItemDefault(index);
					// Uses the same match as WSUGetElementId and updates the matching attribute in
					// place, keeping its existing name and namespace.
					if (attribute.NodeType == SBXMLDefs.__Global.XML_ATTRIBUTE_NODE && (attribute.LocalName == "Id" || attribute.LocalName == "ID" || attribute.LocalName == "id") && (attribute.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd" || SBStrUtils.__Global.StringIsEmpty(attribute.NamespaceURI) || attribute.NamespaceURI == "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd"))
					{
						attribute.NodeValue = Value;
						return;
					}

					++index;
				} while (index != lastIndex);
			}

			// Reached only when no attribute matched, in which case a new wsu:Id is added in the
			// utility namespace.
			Element.SetAttributeNS("http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd", "wsu:Id", Value);
		}

		/// <summary>Converts an XML token type into its URI presentation.</summary>
		/// <param name="TokenType">XML token type to convert.</param>
		/// <returns>Returns the X.509 token profile URI for X509v3, PKCS7 and X509PKIPathv1, otherwise an empty XML string.</returns>
		public static string WSSETokenTypeToURI(TSBXMLWSSETokenType TokenType)
		{
			string result;
			if (TokenType == TSBXMLWSSETokenType.X509v3)
			{
				result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509v3";
			}
			else if (TokenType == TSBXMLWSSETokenType.PKCS7)
			{
				result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#PKCS7";
			}
			else if (TokenType == TSBXMLWSSETokenType.X509PKIPathv1)
			{
				result = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509PKIPathv1";
			}
			else
			{
				// Unknown, and any other value, maps to the empty XML string.
				result = SBXMLDefs.__Global.EmptyXMLString;
			}

			return result;
		}
	}
}
namespace Core
{
	internal class ErrorMessageTable
	{
		public static void RegisterErrors()
		{
			// The code range 33554433..33554438 spans six codes, and the array holds six messages.
			// Adding a message means extending both.
			SBErrors.__Global.RegisterErrors(ErrorMessages, 33554433, 33554438);
		}
		public static readonly string[] ErrorMessages = new string[] {
			"The input file does not exist",
			"Invalid key type",
			"No signature found to complete the asynchronous signing",
			"Unsupported signature type",
			"Unexpected HTTP status code",
			"SOAP service failed" };
	}
	public class SocketSettingIds
	{
		public const int SB_SA_ID_SOCKET_SETTINGS = 2400;
	}
	public class SocketErrorCodes
	{
		public const int SB_ERROR_SOCKET_BASE = 425721856;
		/// <summary>
		/// The listener error code is the socket base plus one.
		/// </summary>
		public const int SB_ERROR_SOCKET_LISTENER_ERROR = SB_ERROR_SOCKET_BASE + 1;
	}
	[ClassName("DNSModeEnum")]
	public class DNSModeEnum
	{
		/// <summary>
		/// Four DNS mode values, 0 to 3.
		/// </summary>
		public const int ModeNone = 0;
		public const int ModeSystem = 1;
		public const int ModeCustom = 2;
		public const int ModeAll = 3;
	}
	public class ProcessingMode
	{
		/// <summary>
		/// Off, on and auto as the integer values 0, 1 and 2.
		/// </summary>
		public const int ModeOff = 0;
		public const int ModeOn = 1;
		public const int ModeAuto = 2;
	}
}
