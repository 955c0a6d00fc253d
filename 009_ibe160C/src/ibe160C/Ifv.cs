/*
 * Parses record definition files into an Iff. Entry m opens a tokenizer on the file and derives
 * standard, document type and version from the file name. It then finds a "from records..."
 * import, parses that .py file in the same directory into record blocks, and parses the structure
 * list into an Ifu tree. Parsing is recursive descent over tokens. Records are a name, ':', one
 * ignored token and a bracketed field list. Fields are bracketed name, usage, length and type
 * entries, or nested field lists. Structure nodes are braced key: value lists in which LEVEL holds
 * child nodes.
 */
using ibe160C;
using System;
using System.Collections;
using System.IO;

namespace ibe160C
{
	/**
	 * Record Definition utility methods.
	 */
	sealed class Ifv : uK
	{

		/// <summary>
		/// Wraps IO errors in EdiEngineException and always closes the tokenizer, even when parsing fails.
		/// </summary>
		public static Iff m(string fileName)
		{
			FilePath file = new FilePath(fileName);
			IfJ parser = null;
			try {
				parser = new IfJ((EngineStream) new FileInputStream(file));
				return Ifv.l(parser, file);
			}
			catch (System.IO.IOException ex) {
				throw new EdiEngineException(ex);
			}
			finally {
				if (parser != null) parser.b();
			}
		}

		protected internal static IfA F(IfJ parser)
		{
			// A leading '[' is consumed. A ']' instead ends the enclosing list and gives null.
			if(parser.K()) {
				return null;
			}
			string token = parser.U();
			if(parser.A(token, "[")) {
				token = parser.U();
			} else if(parser.A(token, "]")) {
				return null;
			}
			parser.w(token, "element name");
			IfA element = new IfA();
			element.v(token);
			parser.m(parser.U(), ",");
			token = parser.A("element usage");
			// Only the first character of the usage token is kept, for example 'M'.
			element.e(token[0]);
			parser.m(parser.U(), ",");
			token = parser.A("element max length, '(' or '['");
			// A '[' where the length should be marks a composite: its components are read
			// recursively, and no length or type is read for it.
			if(parser.A(token, "[")) {
				Ifv.G(element, parser);
				parser.m(parser.U(), "]");
				return element;
			}
			// The length is either a single maximum such as "3", leaving the minimum at 1, or a
			// pair "(" min "," max ")".
			if(parser.A(token, "(")) {
				token = parser.A("element min length");
				element.r(Iul.v(token));
				parser.m(parser.U(), ",");
				token = parser.A("element max length");
				element.G(Iul.v(token));
				parser.m(parser.U(), ")");
			} else {
				element.G(Iul.v(token));
			}
			parser.m(parser.U(), ",");
			token = parser.U();
			parser.w(token, "element data type");
			element.U(token);
			parser.m(parser.U(), "]");
			return element;
		}

		private static void G(IfA parent, IfJ parser)
		{
			// Stops on a ']' after a component, or when F meets a ']' and returns null. Any other
			// separator must be ','.
			while(true) {
				IfA child = Ifv.F(parser);
				if(child == null) return;
				parent.j(child);
				string token = parser.U();
				if(parser.A(token, "]")) {
					return;
				}
				parser.m(token, ",");
			}
		}

		public static System.Collections.Hashtable w(FilePath file)
		{
			// The tokenizer is closed in finally even when parsing throws; IOException is not
			// wrapped here.
			IfJ parser = new IfJ((EngineStream) new FileInputStream(file));
			try {
				return Ifv.P(parser);
			}
			finally {
				parser.b();
			}
		}

		public static System.Collections.Hashtable P(IfJ parser)
		{
			System.Collections.Hashtable records = new System.Collections.Hashtable();
			string token = null;
			// Skips tokens up to the word recorddefs. Reaching end of file first raises a
			// premature-end error.
			while(true) {
				token = parser.U();
				parser.w(token, "recorddefs");
				if(parser.A(token, "recorddefs")) {
					break;
				}
			}
			parser.m(parser.U(), "=");
			parser.m(parser.U(), "{");
			while(true) {
				IfE record = Ifv.q(parser);
				if(record == null) break;
				wx.M(records, record.i(), record);
				token = parser.A(", or }");
				if(parser.A(token, "}")) {
					break;
				}
				parser.m(token, ",");
			}
			return records;
		}

		public static IfE q(IfJ parser)
		{
			if(parser.K()) {
				return null;
			}
			string token = parser.U();
			if(Iul.w(token) || parser.A(token, "}")) {
				return null;
			}
			string name = token;
			parser.m(parser.U(), ":");
			IfE record = new IfE(name);
			// The token after ':' is read and discarded, and the next token must be '['.
			token = parser.U();
			token = parser.U();
			parser.m(token, "[");
			while(true) {
				IfA element = Ifv.F(parser);
				if(element == null) break;
				record.o(element);
				token = parser.A(", or ]");
				if(parser.A(token, "]")) {
					break;
				}
				parser.m(token, ",");
			}
			return record;
		}

		/// <summary>
		/// Reads one segment as {key: value, ...}; unknown keys other than ID, MIN, MAX and LEVEL
		/// have their key, colon and value consumed and nothing stored.
		/// </summary>
		public static Ifu v(IfJ parser)
		{
			if(parser.K()) {
				return null;
			}
			string token = parser.U();
			// A leading '{' opens the node. Without it, the token is taken as the first key, and a
			// ']' ends the enclosing list.
			if(parser.A(token, "{")) {
				token = parser.U();
			} else {
				if(parser.A(token, "]")) {
					return null;
				}
			}
			Ifu segment = new Ifu();
			while(true)
			{
				string key = token;
				parser.m(parser.U(), ":");
				if(Pb.fq(key, "ID")) {
					segment.P(parser.A("segment tag"));
				} else {
					if(Pb.fq(key, "MIN")) {
						segment.y(Iul.v(parser.A("min occurs")));
					} else {
						if(Pb.fq(key, "MAX")) {
							segment.e(Iul.v(parser.A("max occurs")));
						} else {
							if(Pb.fq(key, "LEVEL")) {
								Ifv.y(parser, segment);
							} else {
								parser.A("field value");
							}
						}
					}
				}
				token = parser.U();
				if(parser.A(token, "}")) {
					break;
				}
				parser.m(token, ",");
				token = parser.A("field name");
			}
			return segment;
		}

		private static void y(IfJ parser, Ifu parent)
		{
			string token = null;
			// Children follow '['. Only ']' is checked after each child, so any other separator
			// token just continues the loop.
			parser.m(parser.U(), "[");
			while(true) {
				Ifu child = Ifv.v(parser);
				if(child == null) return;
				parent.U(child);
				token = parser.A(", or ]");
				if(parser.A(token, "]")) {
					break;
				}
			}
		}

		private static Iff l(IfJ parser, FilePath file)
		{
			string token = null;
			Iff definition = new Iff();
			// Standard, document type and version come from the file name before any token is
			// read.
			Ifv.A(definition, file.j());

			bool isFound = false;
			while(true) {
				token = parser.A("records file name");
				if(parser.A("from", token)) {
					token = parser.A("import file name");
					// The records file is that import name plus ".py" in the directory given by
					// file.w(). End of file before such an import raises a premature-end error
					// from parser.A.
					if(token.StartsWith("records")) {
						FilePath recordsFile = new FilePath(file.w(), token + ".py");
						definition.H(Ifv.w(recordsFile));
						isFound = true;
						break;
					}
				}
			}
			if(!isFound) {
				throw Iul.wj("Could not locate import statement for records file.");
			}
			/*
			 * After the import statement, the structure of the file is scanned for,
			 * and the structure's elements processed.
			 */
			while(true) {
				token = parser.U();
				parser.w(token, "structure");
				if(parser.A(token, "structure")) {
					break;
				}
			}
			parser.m(parser.U(), "=");
			parser.m(parser.U(), "[");
			definition.C(Ifv.v(parser));
			token = parser.U();
			// A trailing ',' after the single top-level node is accepted before the closing ']'.
			if(token.Equals(",")) {
				token = parser.U();
			}
			parser.m(token, "]");
			return definition;
		}

		private static void A(Iff definition, string fileName)
		{

			// Each shared static pattern is locked while it is used. The pattern X, read as three
			// digits, five digits and one more digit before ".py", is tried first and sets
			// standard 0. clt, read as six word characters, four alphanumerics and two word
			// characters before ".py", sets standard 1. Groups 1 and 2 give the document type and
			// version in upper case. If neither matches, the standard stays 0 and the type and
			// version stay null.
			lock(X) {
				wm match = X.T(fileName);
				if(match.e()) {
					definition.x(0);
					definition.v(match.T(1).ToUpper());
					definition.o(match.T(2).ToUpper());
					return;
				}
			}

			lock(clt) {
				wm match = clt.T(fileName);
				if(match.e()) {
					definition.x(1);
					definition.v(match.T(1).ToUpper());
					definition.o(match.T(2).ToUpper());
				}
			}
		}

		// ***************************************************************************
		// Class vars
		static internal wh X = new wh("(\\d{3,3})(\\d{5,5})\\d\\.py");
		static internal wh clt = new wh("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");

		// ***************************************************************************

		// ***************************************************************************
		// Constructors
		public Ifv() {}
	}
}
