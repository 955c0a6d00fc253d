using System.Collections.Generic;

namespace CertificateTools {
	// Absent namespace scope stack of the XML parser, written from its callers: each open element pushes a
	// scope, its xmlns declarations are added to it, prefixes resolve from the innermost scope outwards.
	internal class NamespaceScope {
		private readonly List<List<NamespaceDeclaration>> scopes = new List<List<NamespaceDeclaration>>();

		public NamespaceScope() { PushScope(); }

		public void PushScope() { scopes.Add(new List<NamespaceDeclaration>()); }
		public void PopScope() { if (scopes.Count > 1) scopes.RemoveAt(scopes.Count - 1); }
		public void Clear() { scopes.Clear(); PushScope(); }
		public void AddDeclaration(NamespaceDeclaration declaration) { scopes[scopes.Count - 1].Add(declaration); }
		public IList<NamespaceDeclaration> GetScopeDeclarations() { return scopes[scopes.Count - 1]; }
		// The innermost declaration of the prefix ("" is the default namespace); null when none.
		public NamespaceDeclaration FindPrefix(string prefix) {
			prefix = prefix ?? "";
			for (int s = scopes.Count - 1; s >= 0; s--)
				for (int i = scopes[s].Count - 1; i >= 0; i--)
					if (scopes[s][i].GetPrefix() == prefix) return scopes[s][i];
			if (prefix == "xml") return new NamespaceDeclaration("http://www.w3.org/XML/1998/namespace", "xml");
			if (prefix.Length == 0) return new NamespaceDeclaration("", "");
			return null;
		}
	}
}
