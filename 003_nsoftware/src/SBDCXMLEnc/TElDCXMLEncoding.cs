// Written from its callers: the XML encoding of DC states (SBDCXMLEnc, absent from the first commit). A node
// is an element named after it; a node with children holds them as child elements, a node without holds its value as
// text ("<SecureBlackboxAsyncState><Type>standard</Type>...", the form Core.AsyncStateReplyHelper edits).
using System.IO;
using System.Text;
using System.Xml;
using SBDCEnc;

namespace SBDCXMLEnc
{
	public class TElDCXMLEncoding : TElDCEncoding
	{
		public override void Save(TElDCNode Node, Stream Stream)
		{
			XmlWriterSettings Settings = new XmlWriterSettings();
			Settings.Encoding = new UTF8Encoding(false);
			Settings.CloseOutput = false;
			using (XmlWriter W = XmlWriter.Create(Stream, Settings))
			{
				W.WriteStartDocument();
				Write(W, Node);
				W.WriteEndDocument();
			}
		}

		static void Write(XmlWriter W, TElDCNode Node)
		{
			W.WriteStartElement(Node.Name);
			if (Node.NodeCount == 0)
				W.WriteString(Node.Value);
			for (int i = 0; i < Node.NodeCount; i++)
				Write(W, Node[i]);
			W.WriteFullEndElement();
		}

		public override void Load(TElDCNode Node, byte[] Buffer, int Count)
		{
			XmlDocument Doc = new XmlDocument();
			try
			{
				Doc.Load(new MemoryStream(Buffer, 0, Count));
			}
			catch (XmlException E)
			{
				throw new SBBaseClasses.ESecureBlackboxError("Invalid DC state: " + E.Message);
			}
			Read(Doc.DocumentElement, Node);
		}

		static void Read(XmlElement E, TElDCNode Node)
		{
			Node.Name = E.LocalName;
			StringBuilder Text = new StringBuilder();
			foreach (XmlNode Child in E.ChildNodes)
			{
				if (Child is XmlElement)
					Read((XmlElement)Child, Node[Node.AddNode()]);
				else if (Child is XmlText || Child is XmlCDataSection || Child is XmlWhitespace || Child is XmlSignificantWhitespace)
					Text.Append(Child.Value);
			}
			Node.Value = Node.NodeCount == 0 ? Text.ToString() : "";
		}
	}

	public class __Global
	{
		static TElDCEncoding G_DCXMLEncoding;

		public static TElDCEncoding DCXMLEncoding()
		{
			if (G_DCXMLEncoding == null)
				G_DCXMLEncoding = new TElDCXMLEncoding();
			return G_DCXMLEncoding;
		}
	}
}

namespace SBDCJSONEnc
{
	// Written from its callers (cf): the JSON form of DC states, as Core.AsyncStateReplyHelper edits it
	// ({"SecureBlackboxAsyncState":{"Type":"standard",...,"States":{"SecureBlackboxAsyncState":[{...},{...}]}}}): a node is
	// a member named after it, a node with children an object of them (children sharing a name an array), a node without
	// children its value as a string.
	public class TElDCJSONEncoding : TElDCEncoding
	{
		public override void Save(TElDCNode Node, Stream Stream)
		{
			StringBuilder B = new StringBuilder("{");
			WriteMember(B, Node.Name);
			WriteValue(B, Node);
			B.Append('}');
			byte[] Bytes = Encoding.UTF8.GetBytes(B.ToString());
			Stream.Write(Bytes, 0, Bytes.Length);
		}

		static void WriteValue(StringBuilder B, TElDCNode Node)
		{
			if (Node.NodeCount == 0)
			{
				WriteString(B, Node.Value);
				return;
			}
			B.Append('{');
			System.Collections.Generic.List<string> Done = new System.Collections.Generic.List<string>();
			for (int i = 0; i < Node.NodeCount; i++)
			{
				string Name = Node[i].Name;
				if (Done.Contains(Name)) continue;
				Done.Add(Name);
				if (Done.Count > 1) B.Append(',');
				WriteMember(B, Name);
				int Same = 0;
				for (int j = i; j < Node.NodeCount; j++)
					if (Node[j].Name == Name) Same++;
				if (Same > 1) B.Append('[');
				bool First = true;
				for (int j = i; j < Node.NodeCount; j++)
					if (Node[j].Name == Name)
					{
						if (!First) B.Append(',');
						First = false;
						WriteValue(B, Node[j]);
					}
				if (Same > 1) B.Append(']');
			}
			B.Append('}');
		}

		static void WriteMember(StringBuilder B, string Name)
		{
			WriteString(B, Name);
			B.Append(':');
		}

		static void WriteString(StringBuilder B, string S)
		{
			B.Append('"');
			foreach (char C in S ?? "")
			{
				if (C == '"' || C == '\\') B.Append('\\').Append(C);
				else if (C < ' ') B.Append("\\u").Append(((int)C).ToString("x4"));
				else B.Append(C);
			}
			B.Append('"');
		}

		public override void Load(TElDCNode Node, byte[] Buffer, int Count)
		{
			string S = Encoding.UTF8.GetString(Buffer, 0, Count);
			int P = 0;
			Expect(S, ref P, '{');
			Node.Name = ReadString(S, ref P);
			Expect(S, ref P, ':');
			ReadValue(S, ref P, Node);
		}

		static void ReadValue(string S, ref int P, TElDCNode Node)
		{
			SkipSpace(S, ref P);
			if (P < S.Length && S[P] == '"')
			{
				Node.Value = ReadString(S, ref P);
				return;
			}
			Expect(S, ref P, '{');
			SkipSpace(S, ref P);
			if (P < S.Length && S[P] == '}') { P++; return; }
			while (true)
			{
				string Name = ReadString(S, ref P);
				Expect(S, ref P, ':');
				SkipSpace(S, ref P);
				if (P < S.Length && S[P] == '[')
				{
					P++;
					SkipSpace(S, ref P);
					while (P < S.Length && S[P] != ']')
					{
						TElDCNode Item = Node[Node.AddNode()];
						Item.Name = Name;
						ReadValue(S, ref P, Item);
						SkipSpace(S, ref P);
						if (P < S.Length && S[P] == ',') P++;
						SkipSpace(S, ref P);
					}
					Expect(S, ref P, ']');
				}
				else
				{
					TElDCNode Child = Node[Node.AddNode()];
					Child.Name = Name;
					ReadValue(S, ref P, Child);
				}
				SkipSpace(S, ref P);
				if (P < S.Length && S[P] == ',') { P++; continue; }
				Expect(S, ref P, '}');
				return;
			}
		}

		static string ReadString(string S, ref int P)
		{
			Expect(S, ref P, '"');
			StringBuilder B = new StringBuilder();
			while (P < S.Length && S[P] != '"')
			{
				char C = S[P++];
				if (C == '\\' && P < S.Length)
				{
					char E = S[P++];
					if (E == 'u' && P + 4 <= S.Length) { B.Append((char)System.Convert.ToInt32(S.Substring(P, 4), 16)); P += 4; }
					else B.Append(E == 'n' ? '\n' : E == 'r' ? '\r' : E == 't' ? '\t' : E);
				}
				else
					B.Append(C);
			}
			Expect(S, ref P, '"');
			return B.ToString();
		}

		static void SkipSpace(string S, ref int P)
		{
			while (P < S.Length && char.IsWhiteSpace(S[P])) P++;
		}

		static void Expect(string S, ref int P, char C)
		{
			SkipSpace(S, ref P);
			if (P >= S.Length || S[P] != C)
				throw new SBBaseClasses.ESecureBlackboxError("Invalid DC state: '" + C + "' expected at " + P);
			P++;
		}
	}
}
