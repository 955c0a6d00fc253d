using System.Collections;

namespace FtpClient {
	/// <summary>The XML node lists (children, attributes, namespaces) and the parser's open-element stack.</summary>
	internal class ObjectList2 : ArrayList {
		public ObjectList2() { }
		public ObjectList2(int capacity) : base(capacity) { }
		public bool IsEmpty() { return Count == 0; }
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
