using Asn1Support;

namespace CertificateTools {
	// Absent loader, written from its callers: parses a whole document (text or byte stream) into an
	// XmlParser from a fresh state and finishes it.
	internal class XmlLoader {
		public void LoadString(XmlParser parser, string text) {
			parser.ResetParser();
			parser.WriteText(text);
			parser.Finish();
		}

		public void LoadStream(XmlParser parser, ByteStream stream, bool keepOpen) {
			parser.ResetParser();
			parser.ParseStream(stream);
			parser.Finish();
			if (!keepOpen) stream.Close();
		}
	}

	// Absent XPath step, written from its callers: selects the node of an XPath in a built tree or fails.
	internal class XPathExecutor {
		public void Execute(XmlParser parser, string xpath) {
			parser.ValidateXPath(xpath);
		}
	}

	// Absent query helper of the calendar code, written from its callers: the text of the node at an
	// XPath ("" when the path selects nothing), and integers from such text.
	internal class XmlQueryEvaluator {
		public string GetNodeText(XmlParser parser, string xpath) {
			if (!parser.SelectionExists(xpath)) return "";
			return parser.GetCurrentNode().GetText();
		}
		public string _QOJ(XmlParser parser, string xpath) { return GetNodeText(parser, xpath); }
		public string QueryValue(XmlParser parser, string path, string child) { return GetNodeText(parser, path + child); }
		public string _cO(XmlParser parser, string path, string child) { return QueryValue(parser, path, child); }
		// The path holds "%i" for the index; callers count from 0, XPath positions from 1.
		public string _YQf(XmlParser parser, string pathFormat, int index) { return GetNodeText(parser, pathFormat.Replace("%i", (index + 1).ToString())); }
		// 0 for empty or non-numeric text.
		public int ParseInt(string text) {
			int v;
			return int.TryParse((text ?? "").Trim(), out v) ? v : 0;
		}
		public int _Izc(string text) { return ParseInt(text); }
		public string SelectValue(XmlParser parser, string xpath) { return GetNodeText(parser, xpath); }
		public string SelectChildValue(XmlParser parser, string path, string child) { return QueryValue(parser, path, child); }
		public string SelectIndexedValue(XmlParser parser, string pathFormat, int index) { return _YQf(parser, pathFormat, index); }
	}
}
