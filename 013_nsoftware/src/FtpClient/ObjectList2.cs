using System.Collections;

namespace FtpClient {
	// ObjectList2 (the XML node lists and the parser's open-element stack) is DirEntryList2 under the name
	// WebSocketFrame.cs and XmlTextParser.cs give it (a using alias there): SessionHandler hands the same lists on as DirEntryList2.
	internal partial class DirEntryList2 {
		public DirEntryList2() { }
		public DirEntryList2(int capacity) : base(capacity) { }
		public bool IsEmpty() { return Count == 0; }
		/// <summary>Cuts the list to the size, or pads it with empty slots.</summary>
		public void SetSize(int size) {
			if (size < Count) RemoveRange(size, Count - size);
			while (Count < size) Add(null);
		}
		/// <summary>A copy of the same type (ArrayList's own Clone gives a plain ArrayList).</summary>
		public override object Clone() { DirEntryList2 copy = new DirEntryList2(Count); copy.AddRange(this); return copy; }
	}

	/// <summary>A node's qualified name: prefix, local name, namespace uri and the name as written.</summary>
	internal sealed class NodeInfo {
		public string Prefix = "", LocalName = "", Uri = "", QualifiedName = "";

		public NodeInfo() { }
		public NodeInfo(string name) { LocalName = QualifiedName = name ?? ""; }
		public NodeInfo(string prefix, string localName, string uri, string qualifiedName) {
			Prefix = prefix ?? ""; LocalName = localName ?? ""; Uri = uri ?? ""; QualifiedName = qualifiedName ?? "";
		}

		public string U { get { return QualifiedName; } }
		public string i { get { return LocalName; } }
		public string b { get { return Uri; } }
		public string H { get { return Prefix; } }

		/// <summary>True when the name asked for is this node's qualified or local name.</summary>
		public bool e(string name) { return name == QualifiedName || name == LocalName; }
	}
}
