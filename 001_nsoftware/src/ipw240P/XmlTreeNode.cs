/*
 * Represents a node in an editable XML tree and finds nodes in it with a small slash-separated
 * path language. Each node keeps its parent, a doubly linked list of siblings, its first and last
 * child, and a child count. The insert and remove methods update these links together and clear
 * the cached child list. Navigate resolves one path step at a time and continues from the node it
 * finds. The name object may be shared with other nodes, so it is copied before any change is made
 * to it.
 */
using System;
using System.Text;

namespace ipw240P {
	internal class XmlTreeNode : dxN {
		private XmlTreeNode parent;
		private XmlTreeNode previousSibling;
		private XmlTreeNode nextSibling;
		private XmlTreeNode firstChild;
		private XmlTreeNode lastChild;
		internal dSJ Namespaces;
		internal dSJ Attributes;
		/// <summary>
		/// Built on first use by GetChildren. It is set to null by every change to the child list
		/// so that it is rebuilt on the next read.
		/// </summary>
		internal dSJ ChildCache;
		private StringBuilder text;
		internal int TagStart;
		internal int ContentStart;
		internal int TagEnd;
		internal int ContentEnd;
		/// <summary>
		/// Kept in step with the linked list by the insert and remove methods. It is never
		/// recounted by walking the list.
		/// </summary>
		private int childCount;
		/// <summary>
		/// False while the name object is shared with other nodes. GetWritableName then copies the
		/// name before the first change.
		/// </summary>
		private bool ownsName;
		private dFu name;

		public XmlTreeNode() {
			Namespaces = new dSJ();
			Attributes = new dSJ();
			name = new dFu();
			this.ownsName = true;
		}

		/// <summary>
		/// The name parts reach the dFu constructor in the order 1, 2, 3, 4, which differs from
		/// their order in this parameter list.
		/// </summary>
		public XmlTreeNode(XmlTreeNode parentNode, string namePart3, string namePart4, string namePart1, string namePart2, dSJ attributes, dSJ namespaces, int tagStart, int tagEnd) {
			parent = parentNode;
			name = new dFu(namePart1, namePart2, namePart3, namePart4);
			this.ownsName = true;
			Attributes = attributes;
			Namespaces = namespaces;
			this.TagStart = tagStart;
			this.TagEnd = tagEnd;
		}

		/// <summary>
		/// Uses the caller's name object without copying it. Because ownsName is false, a later
		/// SetName or SetNamespace works on a private copy.
		/// </summary>
		internal XmlTreeNode(XmlTreeNode parentNode, dFu sharedName, dSJ attributes, dSJ namespaces, int tagStart, int tagEnd) {
			parent = parentNode;
			name = sharedName;
			this.ownsName = false;
			Attributes = attributes;
			Namespaces = namespaces;
			this.TagStart = tagStart;
			this.TagEnd = tagEnd;
		}

		public string GetName() {
			return name.N;
		}

		public string GetNamespace() {
			return name.M;
		}

		public void SetNamespace(string namespaceUri) {
			this.GetWritableName().M = namespaceUri;
		}

		public string GetPrefix() {
			return name.j;
		}

		public string GetLocalName() {
			return name.U;
		}

		public void SetName(string value) {
			this.GetWritableName().J(value);
		}

		/// <summary>
		/// Builds the path from the root down by recursing through the parents. A root named a with
		/// a child b gives "/a/b" for the child.
		/// </summary>
		public string GetPath() {
			string path = "";
			if (parent != null) {
				path = parent.GetPath();
			}
			return path + "/" + this.GetName();
		}

		public int GetChildCount() {
			return childCount;
		}

		public XmlTreeNode GetFirstChild() {
			return firstChild;
		}

		public XmlTreeNode GetNextSibling() {
			return nextSibling;
		}

		public XmlTreeNode GetParent() {
			return parent;
		}

		/// <summary>
		/// Copy on write: the shared name is replaced by a new dFu built from it before the caller
		/// gets a reference it can change.
		/// </summary>
		internal dFu GetWritableName() {
			if (name == null || !ownsName) {
				name = new dFu(name);
				this.ownsName = true;
			}
			return name;
		}

		public void SetName(string namePart1, string namePart2, string namePart3) {
			name = new dFu(namePart1, namePart2, namePart3);
			this.ownsName = true;
		}

		public int CountChildren() {
			return childCount;
		}

		public dSJ GetElements() {
			return GetChildren(true);
		}

		/// <summary>
		/// The list is filled in sibling order with capacity childCount. The list returned is the
		/// cached list itself.
		/// </summary>
		public dSJ GetChildren(bool elementsOnly) {
			if (ChildCache == null) {
				ChildCache = new dSJ(childCount);
				for (XmlTreeNode child = firstChild; child != null; child = child.nextSibling) {
					if (elementsOnly) {
						if (child.IsElement())
							ChildCache.Add(child);
					}
					else
						ChildCache.Add(child);
				}
			}
			return ChildCache;
		}

		/// <summary>
		/// A declaration matches when either its prefix or its URI equals the argument, and the
		/// first match on this node wins. The search then moves up through the ancestors and
		/// returns "" when no node declares a match.
		/// </summary>
		public string LookupNamespace(string prefixOrUri) {
			for (int i = 0; i < Namespaces.Count; i++) {
				XmlNamespaceDecl declaration = (XmlNamespaceDecl)Namespaces[i];
				if (declaration.GetPrefix().Equals(prefixOrUri) || declaration.GetUri().Equals(prefixOrUri))
					return declaration.GetUri();
			}
			return parent != null ? parent.LookupNamespace(prefixOrUri) : "";
		}

		/// <summary>
		/// Splits the path on "/" into steps, then resolves them from this node with prefix
		/// resolution on. The first step is matched against this node's children, not against this
		/// node.
		/// </summary>
		public XmlTreeNode Select(string path) {
			dxx tokens = new dxx(path, "/");
			tokens.X(true);
			return Select(tokens);
		}

		public XmlTreeNode Select(dxx path) {
			return Select(path, false);
		}

		public XmlTreeNode Select(dxx path, bool matchSelf) {
			return this.Navigate(path, matchSelf, true, false);
		}

		/// <summary>
		/// Takes one step from path.b() and resolves it relative to this node. While path.c() holds
		/// and a node was found, the search goes on from that node with matchSelf cleared. Any step
		/// that fails returns null.
		/// </summary>
		public XmlTreeNode Navigate(dxx path, bool matchSelf, bool resolvePrefixes, bool elementsOnly) {
			XmlTreeNode result = null;
			string step = path.b();
			if (step.Equals(".")) {
				result = this;
			}
			else if (!(!step.Equals("..") && !step.Equals("Parent::")) || step.Equals("++")) {
				result = parent;
			}
			else if (step.Equals("next()") || step.Equals("following-sibling::*[1]")) {
				result = nextSibling;
			}
			else if (step.Equals("prev()") || step.Equals("preceding-sibling::*[1]")) {
				result = previousSibling;
			}
			else if (step.Equals("last()")) {
				result = this;
				while (result.nextSibling != null) {
					result = result.nextSibling;
				}
			}
			else if (step.Equals("child::*[1]") || step.Equals("--")) {
				result = firstChild;
			}
			else {
				int index = 0;
				int end = 0;
				string predicate = "";
				// The predicate is the text between "[" and the following "]", and the step keeps
				// the text before "[". For example, item[2] gives step "item" and predicate "2".
				if ((index = step.IndexOf("[", StringComparison.Ordinal)) > -1) {
					end = step.IndexOf("]", index, StringComparison.Ordinal);
					predicate = dxa.t(step, index + 1, end).Trim();
					step = dxa.t(step, 0, index).Trim();
				}
				// A prefixed step is rewritten as the namespace URI, a "/" and the local part. If
				// p is bound to urn:x, then p:item becomes urn:x/item. A prefix with no binding
				// ends the search with null.
				if (resolvePrefixes) {
					if (!((index = step.IndexOf(":", StringComparison.Ordinal)) == -1)) {
						string uri = this.LookupNamespace(dxa.t(step, 0, index).Trim());
						if (uri.Length == 0) {
							return null;
						}
						if (!uri.EndsWith("/", StringComparison.Ordinal)) {
							uri += "/";
						}
						step = uri + dxa.sa(step, index + 1).Trim();
					}
				}
				// With matchSelf set, the step must name this node itself. An empty step or "*"
				// always passes.
				if (matchSelf && step.Length > 0 && !this.NameMatches(step)) {
					return null;
				}
				// The | operator binds tighter than &&. A predicate is therefore evaluated only
				// when this node has children or matchSelf is set.
				if (predicate.Length > 0 && firstChild != null | matchSelf) {
					// Numeric predicates count from 1 and are checked against the total child
					// count. With no name, the predicate indexes GetChildren directly. With a
					// name, only children whose name matches are counted, so item[2] is the second
					// child named item, or null if there is only one. With matchSelf set, only [1]
					// is accepted.
					if (IsNumber(predicate)) {
						index = ParseNumber(predicate);
						if (firstChild == null & matchSelf) {
							if (!(index == 1))
								return null;
						}
						else {
							if (index < 1 || index > childCount) {
								return null;
							}
							if (!matchSelf) {
								if (step.Length == 0) {
									result = (XmlTreeNode)this.GetChildren(elementsOnly)[index - 1];
								}
								else {
									result = firstChild;
									while (result != null) {
										if (elementsOnly && !result.IsElement()) {
											result = result.nextSibling;
										}
										else {
											if (result.NameMatches(step)) {
												index--;
											}
											if (index == 0) {
												break;
											}
											result = result.nextSibling;
										}
									}
								}
							}
							else if (!(index == 1))
								return null;
						}
					}
					else if (predicate.StartsWith("@", StringComparison.Ordinal)) {
						string attributeName = "";
						string attributeValue = "";
						if ((index = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1) {
							attributeName = dxa.t(predicate, 1, index).Trim();
							index++;
							end = predicate.Length - 1;
							char quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (index <= end && predicate[index] == quote) {
									index++;
								}
							}
							quote = predicate[end];
							if (quote == '"' || quote == '\'') {
								while (end >= index && predicate[end] == quote) {
									end--;
								}
							}
							attributeValue = dxa.t(predicate, index, end + 1).Trim();
						}
						else {
							attributeName = dxa.sa(predicate, 1).Trim();
						}
						// Returns the first child whose name matches the step and that has the
						// attribute. With matchSelf set, this node's own attributes are tested
						// instead.
						if (!matchSelf) {
							result = firstChild;
							while (result != null) {
								if (result.NameMatches(step) && result.HasAttribute(attributeName, attributeValue))
									break;
								result = result.nextSibling;
							}
						}
						else if (!HasAttribute(attributeName, attributeValue)) {
							return null;
						}
					}
					else if (predicate.StartsWith("last()", StringComparison.Ordinal)) {
						end = 0;
						if ((index = predicate.IndexOf("-", StringComparison.Ordinal)) > -1) {
							string offsetText = dxa.sa(predicate, index + 1).Trim();
							if (IsNumber(offsetText)) {
								end = ParseNumber(offsetText);
							}
							else {
								return null;
							}
						}
						result = lastChild;
						while (result != null) {
							if (result.NameMatches(step)) {
								if (end == 0)
									break;
								end--;
							}
							result = result.previousSibling;
						}
					}
					else {
						return null;
					}
				}
				else if (!matchSelf) {
					result = firstChild;
					while (result != null) {
						if (result.NameMatches(step))
							break;
						result = result.nextSibling;
					}
				}
			}
			// When matchSelf is set, the result is always this node, whichever branch ran. Only
			// the early returns above can reject it.
			if (matchSelf) {
				result = this;
			}
			if (path.c() && result != null) {
				return result.Navigate(path, false, resolvePrefixes, elementsOnly);
			}
			else
				return result;
		}

		/// <summary>
		/// An empty name or "*" matches any node, comments and CDATA included.
		/// </summary>
		public bool NameMatches(string value) {
			if (value.Length == 0 || value.Equals("*")) {
				return true;
			}
			else
				return name.w(value);
		}

		/// <summary>
		/// An empty string passes this check and parses as 0.
		/// </summary>
		private static bool IsNumber(string value) {
			for (int i = 0; i < value.Length; i++) {
				if (!char.IsDigit(value[i])) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Reads ASCII digits from left to right, so "12" becomes 1 × 10 + 2 = 12.
		/// </summary>
		private static int ParseNumber(string value) {
			int number = 0;
			for (int i = 0; i < value.Length; i++) {
				number = number * 10 + (value[i] - 48);
			}
			return number;
		}

		/// <summary>
		/// A prefixed name such as x:id limits the search to attributes whose prefix is x. An
		/// unprefixed name matches an attribute with any prefix. The name and the value must both
		/// be equal exactly.
		/// </summary>
		public bool HasAttribute(string attributeName, string attributeValue) {
			string prefix = "";
			int colon = attributeName.IndexOf(":", StringComparison.Ordinal);
			if (!(colon < 0)) {
				prefix = dxa.t(attributeName, 0, colon);
				attributeName = dxa.sa(attributeName, colon + 1);
			}
			int i = 0;
			while (i < Attributes.Count) {
				XmlNodeAttribute attribute = (XmlNodeAttribute)Attributes[i];
				if (prefix.Length > 0 && !attribute.GetPrefix().Equals(prefix)) {
				}
				else if (attribute.GetName().Equals(attributeName) && attribute.GetValue().Equals(attributeValue)) {
					return true;
				}
				i++;
			}
			return false;
		}

		/// <summary>
		/// Links the node in directly after this one under the same parent, and updates the
		/// parent's count, cache and last child. The node's old links are overwritten, not
		/// unlinked, so it must not still be in another list.
		/// </summary>
		public void InsertAfter(XmlTreeNode node) {
			node.parent = parent;
			node.nextSibling = nextSibling;
			node.previousSibling = this;
			nextSibling = node;
			if (node.nextSibling != null)
				node.nextSibling.previousSibling = node;
			if (parent != null) {
				parent.childCount++;
				parent.ChildCache = null;
				if ((object)parent.lastChild == (object)this)
					parent.lastChild = node;
			}
			this.ChildCache = null;
		}

		public void AppendChild(XmlTreeNode node) {
			node.parent = this;
			this.InsertChildAfter(this.lastChild, node);
		}

		/// <summary>
		/// The count rises before the branch runs. A null previous node, or an empty list, makes
		/// the new node the first child instead.
		/// </summary>
		private void InsertChildAfter(XmlTreeNode previous, XmlTreeNode node) {
			this.childCount++;
			if (!(firstChild != null && lastChild != null) || previous == null) {
				this.PrependChild(node);
			}
			else {
				XmlTreeNode following = previous.nextSibling;
				previous.nextSibling = node;
				node.previousSibling = previous;
				node.nextSibling = following;
				if (following == null) {
					lastChild = node;
				}
				else {
					following.previousSibling = node;
				}
				this.ChildCache = null;
			}
		}

		private void PrependChild(XmlTreeNode node) {
			if (firstChild == null) {
				lastChild = node;
				firstChild = node;
				node.nextSibling = null;
				node.previousSibling = null;
			}
			else {
				node.nextSibling = firstChild;
				firstChild.previousSibling = node;
				firstChild = node;
			}
			this.ChildCache = null;
		}

		/// <summary>
		/// Only a direct child is removed, because RemoveChild ignores any node whose parent is not
		/// this node. A path that reaches deeper therefore removes nothing.
		/// </summary>
		public void RemovePath(string path) {
			XmlTreeNode node = this.Select(path);
			if (node != null)
				this.RemoveChild(node);
		}

		/// <summary>
		/// Only the parent's side of the links is updated. The removed node keeps its parent and
		/// sibling references.
		/// </summary>
		public void RemoveChild(XmlTreeNode node) {
			if (!((object)node.parent == (object)this))
				return;
			this.childCount--;
			XmlTreeNode previous = node.previousSibling;
			XmlTreeNode following = node.nextSibling;
			if (previous == null) {
				firstChild = following;
			}
			else {
				previous.nextSibling = following;
			}
			if (following == null) {
				lastChild = previous;
			}
			else {
				following.previousSibling = previous;
			}
			this.ChildCache = null;
		}

		public void RemoveChildAt(int index) {
			XmlTreeNode node = this.GetChildAt(index);
			if (node != null)
				this.RemoveChild(node);
			this.ChildCache = null;
		}

		public XmlTreeNode FindChild(string childName) {
			for (XmlTreeNode child = firstChild; child != null; child = child.nextSibling) {
				if (child.NameMatches(childName))
					return child;
			}
			return null;
		}

		/// <summary>
		/// Counts from 0. An index past the end gives null, while a negative index gives the first
		/// child because the loop never runs.
		/// </summary>
		public XmlTreeNode GetChildAt(int index) {
			XmlTreeNode child = firstChild;
			while (index-- > 0 && child != null) {
				child = child.nextSibling;
			}
			return child;
		}

		/// <summary>
		/// The node goes after the child at the index, so index 0 places it second. An index past
		/// the end gives a null previous node, which prepends the node.
		/// </summary>
		public void InsertChildAfterIndex(XmlTreeNode node, int index) {
			XmlTreeNode previous = this.GetChildAt(index);
			node.parent = this;
			this.InsertChildAfter(previous, node);
		}

		public void InsertChild(XmlTreeNode node, int index) {
			this.InsertChildAfterIndex(node, index);
		}

		/// <summary>
		/// The removed children have their parent cleared, but their sibling links are left as they
		/// were.
		/// </summary>
		public void ClearChildren() {
			for (XmlTreeNode child = firstChild; child != null; child = child.nextSibling) {
				child.parent = null;
			}
			firstChild = null;
			lastChild = null;
			ChildCache = null;
			this.childCount = 0;
		}

		public string GetText() {
			return text == null ? "" : text.ToString();
		}

		/// <summary>
		/// Null or empty text drops the builder, so GetText returns "". Any other value replaces
		/// the text and reuses the builder if there is one.
		/// </summary>
		public void SetText(string value) {
			if ((object)value == null || value.Length == 0) {
				text = null;
			}
			else {
				if (text == null) {
					text = new StringBuilder();
				}
				else {
					text.Length = 0;
				}
				this.text.Append(value);
			}
		}

		public void AppendText(string value) {
			if (text == null) {
				text = new StringBuilder();
			}
			this.text.Append(value);
		}

		/// <summary>
		/// A shallow copy: the clone shares its parent, sibling and child links, its lists, its
		/// text builder and its name object with the original.
		/// </summary>
		public override object Clone() {
			return this.MemberwiseClone();
		}

		public virtual bool IsComment() {
			return false;
		}

		public virtual bool IsCData() {
			return false;
		}

		/// <summary>
		/// Element is the default kind. The comment and CDATA node types return false here, which
		/// keeps them out of the results whenever elementsOnly is set.
		/// </summary>
		public virtual bool IsElement() {
			return true;
		}
	}
}
