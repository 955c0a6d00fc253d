/*
 * Appends simple <Tag>Contents</Tag> elements to a TextBuffer. XmlElementWriter writes the
 * contents verbatim and has int and long overloads that convert to decimal text. XmlValueWriter
 * writes the contents through AppendEscaped.
 */
using System;
using nsoftware.InPay;

namespace PaymentGateway {
	class XmlElementWriter {
		public static int WriteElement(TextBuffer Buffer, string Tag, string Contents, bool isChild) {
			// Unless isChild is true, null or empty contents write nothing. For example, ('Name',
			// '') appends nothing, but with isChild true it appends <Name></Name>.
			if ((!isChild) && ((Contents == null) || (SafeLength(Contents) == 0))) return 0;
			Buffer.Append('<');
			Buffer.Append(Tag);
			Buffer.Append('>');
			Buffer.Append(Contents);
			Buffer.Append("</");
			Buffer.Append(Tag);
			Buffer.Append(">");
			return 0;
		}

		public static int WriteElement(TextBuffer Buffer, string Tag, int Contents, bool isChild) {
			return WriteElement(Buffer, Tag, System.Convert.ToString(Contents), isChild);
		}
		
		public static int WriteElement(TextBuffer Buffer, string Tag, string Contents) {
			return WriteElement(Buffer, Tag, Contents, false);
		}

		public static int WriteElement(TextBuffer Buffer, string Tag, int Contents) {
			return WriteElement(Buffer, Tag, Contents, false);
		}

		protected internal static int SafeLength(string s) {
			if (s == null) return 0; else return s.Length;
		}

		public static int WriteElement(TextBuffer Buffer, string Tag, long Contents, bool isChild) {
			return WriteElement(Buffer, Tag, System.Convert.ToString(Contents), isChild);
		}

		public static int WriteElement(TextBuffer Buffer, string Tag, long Contents) {
			return WriteElement(Buffer, Tag, Contents, false);
		}
	}

	
	sealed class XmlValueWriter : XmlElementWriter {
		public static int WriteElementText(TextBuffer Buffer, string Tag, string Contents) {
			return WriteElementValue(Buffer, Tag, Contents, false);
		}

		public static int WriteElementValue(TextBuffer Buffer, string Tag, string Contents, bool isChild) {
			// Follows the same empty-content rule as WriteElement; only the escaping of the
			// contents differs.
			if ((!isChild) && ((Contents == null) || (XmlElementWriter.SafeLength(Contents) == 0))) return 0;
			Buffer.Append('<');
			Buffer.Append(Tag);
			Buffer.Append('>');
			Buffer.AppendEscaped(Contents);
			Buffer.Append("</");
			Buffer.Append(Tag);
			Buffer.Append(">");
			return 0;
		}
	}
}
