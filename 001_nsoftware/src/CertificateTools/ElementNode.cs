/*
 * Models a mutable tree of named nodes with attributes and namespace declarations. Each node links
 * to its parent, to both siblings and to its first and last child, and keeps a child count that
 * the insert and remove methods update. Name data may be shared with other nodes until a setter
 * calls EnsureNameData, which copies it first. SelectNode splits a slash path into steps, and
 * SelectCore resolves one step per call, recursing from the matched node while tokens remain.
 * Every change to the child chain clears the cached list that GetChildList builds. Text and
 * comment subclasses report IsElement false, so element-only lookups skip them.
 */
using System;
using System.Text;
using Asn1Support;
namespace CertificateTools
{
	internal class ElementNode : CloneableBase
	{
		private ElementNode _parent;

		private ElementNode _previous;

		private ElementNode _next;

		private ElementNode _firstChild;

		private ElementNode _lastChild;

		internal ObjectList Namespaces;

		internal ObjectList Attributes;

		internal ObjectList ChildCache;

		/// <summary>
		/// Records which filter built ChildCache, so a call with the other filter rebuilds the list
		/// instead of returning the wrong one.
		/// </summary>
		private bool ChildCacheElementsOnly;

		private StringBuilder _text;

		internal int StartIndex;

		internal int LineNumber;

		internal int EndIndex;

		internal int LinePosition;

		/// <summary>
		/// Counts every child, text and comment nodes included, and is kept only by the insert and
		/// remove methods.
		/// </summary>
		private int _childCount;

		private NameData _nameData;

		/// <summary>
		/// False when _nameData came from the internal constructor and may be shared, so any write
		/// must copy it first.
		/// </summary>
		private bool _ownsNameData;

		public ElementNode()
		{
			Namespaces = new ObjectList();
			Attributes = new ObjectList();
			_nameData = new NameData();
			_ownsNameData = true;
		}

		public ElementNode(ElementNode parent, string namespaceUri, string baseUri, string prefix, string localName, ObjectList attributes, ObjectList namespaces, int startIndex, int endIndex)
		{
			_parent = parent;
			_nameData = new NameData(prefix, localName, namespaceUri, baseUri);
			_ownsNameData = true;
			Attributes = attributes;
			Namespaces = namespaces;
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		internal ElementNode(ElementNode parent, NameData nameData, ObjectList attributes, ObjectList namespaces, int startIndex, int endIndex)
		{
			_parent = parent;
			_nameData = nameData;
			_ownsNameData = false;
			Attributes = attributes;
			Namespaces = namespaces;
			StartIndex = startIndex;
			EndIndex = endIndex;
		}

		public int GetStartIndex()
		{
			return StartIndex;
		}

		public void SetStartIndex(int value)
		{
			StartIndex = value;
		}

		public int GetLineNumber()
		{
			return LineNumber;
		}

		public void SetLineNumber(int value)
		{
			LineNumber = value;
		}

		public void SetLinePosition(int value)
		{
			LinePosition = value;
		}

		public int GetLinePosition()
		{
			return LinePosition;
		}

		public void SetEndIndex(int value)
		{
			EndIndex = value;
		}

		public int GetEndIndex()
		{
			return EndIndex;
		}

		public ObjectList GetNamespaces()
		{
			return Namespaces;
		}

		public ObjectList GetAttributes()
		{
			return Attributes;
		}

		/// <summary>
		/// Returns the value of the first attribute whose name matches exactly, or an empty string
		/// when none does, so a missing attribute and an empty one look the same.
		/// </summary>
		public string GetAttributeValue(string name)
		{
			for (int i = 0; i < Attributes.Count; i++)
			{
				NativeXmlAttribute attribute = (NativeXmlAttribute)Attributes[i];
				if (attribute.GetName().Equals(name))
				{
					return attribute.GetValue();
				}
			}
			return "";
		}

		public string GetName()
		{
			return _nameData.Name;
		}

		public string GetValue()
		{
			return _nameData.Value;
		}

		public void SetValue(string value)
		{
			EnsureNameData().Value = value;
		}

		public string GetPrefix()
		{
			return _nameData.Prefix;
		}

		public void SetPrefix(string value)
		{
			EnsureNameData().SetPrefix(value);
		}

		public string GetNamespaceUri()
		{
			return _nameData.GetNamespaceUri();
		}

		public string GetBaseUri()
		{
			return _nameData.BaseUri;
		}

		public void SetNamespaceUri(string value)
		{
			EnsureNameData().SetNamespaceUri(value);
		}

		/// <summary>
		/// Builds the path by recursing up to the root and appending each name, so a root named r
		/// with a child c yields "/r/c".
		/// </summary>
		public string GetPath()
		{
			string path = "";
			if (_parent != null)
			{
				path = _parent.GetPath();
			}
			return path + "/" + GetName();
		}

		public int GetChildCount()
		{
			return _childCount;
		}

		public ElementNode GetFirstChild()
		{
			return _firstChild;
		}

		public ElementNode GetLastChild()
		{
			return _lastChild;
		}

		public ElementNode GetNextSibling()
		{
			return _next;
		}

		public ElementNode GetPreviousSibling()
		{
			return _previous;
		}

		public ElementNode GetParent()
		{
			return _parent;
		}

		/// <summary>
		/// Copy-on-write: when the name data is missing or shared, a new NameData built from the
		/// current one replaces it, so changes never reach other nodes holding the old object.
		/// </summary>
		internal NameData EnsureNameData()
		{
			if (_nameData == null || !_ownsNameData)
			{
				_nameData = new NameData(_nameData);
				_ownsNameData = true;
			}
			return _nameData;
		}

		public void SetNameData(string prefix, string localName, string namespaceUri)
		{
			_nameData = new NameData(prefix, localName, namespaceUri);
			_ownsNameData = true;
		}

		public int GetCount()
		{
			return _childCount;
		}

		public ObjectList GetElements()
		{
			return GetChildList(true);
		}

		/// <summary>
		/// The cache is filled on the first call and then returned as it is until InvalidateCache
		/// clears it or a call asks for the other elementsOnly value.
		/// </summary>
		public ObjectList GetChildList(bool elementsOnly)
		{
			if (ChildCache == null || ChildCacheElementsOnly != elementsOnly)
			{
				// The list is presized to the total child count, which is an upper bound when only
				// elements are kept.
				ChildCache = new ObjectList(_childCount);
				ChildCacheElementsOnly = elementsOnly;
				for (ElementNode item = _firstChild; item != null; item = item._next)
				{
					if (elementsOnly)
					{
						if (item.IsElement())
						{
							ChildCache.Add(item);
						}
					}
					else
					{
						ChildCache.Add(item);
					}
				}
			}
			return ChildCache;
		}

		/// <summary>
		/// Returns the parent's total child count, which includes this node and any text or comment
		/// siblings; a root node gives 0.
		/// </summary>
		public int GetSiblingCount(string name)
		{
			if (_parent != null)
			{
				return _parent._childCount;
			}
			return 0;
		}

		/// <summary>
		/// Checks this node's declarations for one whose prefix, or whose URI, equals the argument,
		/// then walks up through the ancestors; an empty string means no node up to the root
		/// declared it.
		/// </summary>
		public string LookupNamespaceUri(string prefix)
		{
			for (int i = 0; i < Namespaces.Count; i++)
			{
				NamespaceDeclaration declaration = (NamespaceDeclaration)Namespaces[i];
				if (declaration.GetPrefix().Equals(prefix) || declaration.GetNamespaceUri().Equals(prefix))
				{
					return declaration.GetNamespaceUri();
				}
			}
			if (_parent == null)
			{
				return "";
			}
			return _parent.LookupNamespaceUri(prefix);
		}

		public ElementNode SelectNode(string path)
		{
			// The path is split on "/" with empty tokens skipped, so leading, trailing or doubled
			// slashes add no steps.
			FileEnumerator tokens = new FileEnumerator(path,"/");
			tokens.SetSkipEmpty(true);
			return SelectCompiled(tokens);
		}

		public ElementNode SelectCompiled(FileEnumerator path)
		{
			return SelectCompiledMode(path, false);
		}

		/// <summary>
		/// With matchSelf true, the first step is tested against this node itself rather than
		/// against its children.
		/// </summary>
		public ElementNode SelectCompiledMode(FileEnumerator path, bool matchSelf)
		{
			return SelectCore(path, matchSelf, true, false, false);
		}

		/// <summary>
		/// Consumes one step and resolves it relative to this node: fixed tokens move to the
		/// parent, a neighbouring sibling, the last sibling or the first child, and any other step
		/// is a name test with an optional bracket predicate. When tokens remain and a node was
		/// found, the rest is resolved from that node with matchSelf false; null means no match.
		/// </summary>
		public ElementNode SelectCore(FileEnumerator path, bool matchSelf, bool resolvePrefixes, bool elementsOnly, bool ignoreCase)
		{
			ElementNode result = null;
			string step = path.NextToken();
			if (step.Equals("."))
			{
				result = this;
			}
			else if (step.Equals("..") || step.Equals("Parent::") || step.Equals("++"))
			{
				result = _parent;
			}
			else if (step.Equals("next()") || step.Equals("following-sibling::*[1]"))
			{
				result = _next;
			}
			else if (step.Equals("prev()") || step.Equals("preceding-sibling::*[1]"))
			{
				result = _previous;
			}
			else if (step.Equals("last()"))
			{
				// Walks to the last node in this node's own sibling chain, not to its last child.
				result = this;
				while (result._next != null)
				{
					result = result._next;
				}
			}
			else if (step.Equals("child::*[1]") || step.Equals("--"))
			{
				result = _firstChild;
			}
			else
			{
				int index;
				int end;
				string predicate;
				// Splits "name[pred]" into the predicate text inside the brackets and the name in
				// front of them.
				if ((index = step.IndexOf("[", StringComparison.Ordinal)) > -1)
				{
					end = step.IndexOf("]", index, StringComparison.Ordinal);
					predicate = StringUtil.Substring(step, index + 1, end).Trim();
					step = StringUtil.Substring(step, 0, index).Trim();
				}
				else
				{
					predicate = "";
				}
				// A prefixed step such as "p:item" becomes the bound URI plus "/" plus the local
				// name, e.g. "urn:x/item" when p maps to "urn:x". An unbound prefix ends the
				// search with null.
				if (resolvePrefixes && (index = step.IndexOf(":", StringComparison.Ordinal)) != -1)
				{
					string uri = LookupNamespaceUri(StringUtil.Substring(step, 0, index).Trim());
					if (uri.Length == 0)
					{
						return null;
					}
					if (!uri.EndsWith("/", StringComparison.Ordinal))
					{
						uri += "/";
					}
					step = uri + StringUtil.SubstringFrom(step, index + 1).Trim();
				}
				// In self mode this node must pass the name test itself; an empty name passes any
				// node.
				if (matchSelf && step.Length > 0 && !MatchesName(step, ignoreCase))
				{
					return null;
				}
				// Predicates are evaluated only when there are children to pick from or this node
				// is tested itself; otherwise result stays null.
				if (predicate.Length > 0 && (_firstChild != null | matchSelf))
				{
					if (IsNumeric(predicate))
					{
						index = ParseNumber(predicate);
						// A childless node tested against itself can only be position 1, since
						// positions are 1-based.
						if (_firstChild == null & matchSelf)
						{
							if (index != 1)
							{
								return null;
							}
						}
						else
						{
							// The bound is the total child count, text and comment children
							// included, even when elementsOnly is set.
							if (index < 1 || index > _childCount)
							{
								return null;
							}
							if (!matchSelf)
							{
								if (step.Length == 0)
								{
									// With no name, the position indexes the (possibly filtered)
									// child list directly.
									result = (ElementNode)GetChildList(elementsOnly)[index - 1];
								}
								else
								{
									// Counts down on each matching child: for "item[2]" index goes
									// from 2 to 1 at the first item and from 1 to 0 at the second,
									// which is returned. If fewer children match, the loop runs
									// out and result is null.
									for (result = _firstChild; result != null; result = result._next)
									{
										if (elementsOnly && !result.IsElement())
										{
											continue;
										}
										if (result.MatchesName(step, ignoreCase))
										{
											index--;
										}
										if (index == 0)
										{
											break;
										}
									}
								}
							}
							else if (index != 1)
							{
								return null;
							}
						}
					}
					else
					{
						if (!predicate.StartsWith("@", StringComparison.Ordinal))
						{
							// last() walks the children from the end. An offset such as "last()-1"
							// skips that many matches, so end 1 returns the second-to-last
							// matching child, while a non-numeric offset returns null.
							if (predicate.StartsWith("last()", StringComparison.Ordinal))
							{
								end = 0;
								if ((index = predicate.IndexOf("-", StringComparison.Ordinal)) > -1)
								{
									string offset = StringUtil.SubstringFrom(predicate, index + 1).Trim();
									if (IsNumeric(offset))
									{
										end = ParseNumber(offset);
									}
									else
									{
										return null;
									}
								}
								for (result = _lastChild; result != null; result = result._previous)
								{
									if (result.MatchesName(step, ignoreCase))
									{
										if (end == 0)
										{
											break;
										}
										end--;
									}
								}
							}
							else
							{
								// Any other predicate that does not start with "@" yields null.
								return null;
							}
						}
						else
						{
							string attributeName = "";
							string attributeValue = "";
							// For "@name=value" the name lies between "@" and "="; an "=" at
							// position 1 leaves no name, so that predicate falls to the
							// bare-attribute branch.
							if ((index = predicate.IndexOf("=", 1, StringComparison.Ordinal)) > 1)
							{
								attributeName = StringUtil.Substring(predicate, 1, index).Trim();
								index++;
								end = predicate.Length - 1;
								// If the last character is a quote, runs of that quote are
								// stripped from both ends of the value, so @id='5' gives name id
								// and value 5.
								char quote = predicate[end];
								if (quote == '"' || quote == '\'')
								{
									while (index <= end && predicate[index] == quote)
									{
										index++;
									}
									while (end >= index && predicate[end] == quote)
									{
										end--;
									}
								}
								attributeValue = StringUtil.Substring(predicate, index, end + 1).Trim();
							}
							else
							{
								// A bare "@name" keeps the value empty, so it matches only an
								// attribute whose value is the empty string.
								attributeName = StringUtil.SubstringFrom(predicate, 1).Trim();
							}
							// Picks the first child with both the right name and the attribute
							// value; in self mode this node must carry the attribute instead.
							if (!matchSelf)
							{
								for (result = _firstChild; result != null; result = result._next)
								{
									if (result.MatchesName(step, ignoreCase) && result.HasAttributeValue(attributeName, attributeValue))
									{
										break;
									}
								}
							}
							else if (!HasAttributeValue(attributeName, attributeValue))
							{
								return null;
							}
						}
					}
				}
				else if (!matchSelf)
				{
					// Without a predicate, the first child that passes the name test is chosen,
					// and "*" or an empty name takes the first child of any kind.
					for (result = _firstChild; result != null; result = result._next)
					{
						if (result.MatchesName(step, ignoreCase))
						{
							break;
						}
					}
				}
			}
			// In self mode the step's result is this node once the checks above have passed, and
			// every later step then searches children.
			if (matchSelf)
			{
				result = this;
			}
			if (path.HasMoreTokens() && result != null)
			{
				return result.SelectCore(path, false, resolvePrefixes, elementsOnly, ignoreCase);
			}
			return result;
		}

		public bool Matches(string name)
		{
			return MatchesName(name, false);
		}

		/// <summary>
		/// Empty names and "*" act as wildcards; any other name is left to the name data's own
		/// comparison.
		/// </summary>
		public bool MatchesName(string name, bool ignoreCase)
		{
			if (name.Length == 0 || name.Equals("*"))
			{
				return true;
			}
			return _nameData.Matches(name, ignoreCase);
		}

		/// <summary>
		/// Accepts only strings made of digits; an empty string also passes, which for "last()-"
		/// gives an offset of 0.
		/// </summary>
		private static bool IsNumeric(string value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				if (!char.IsDigit(value[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Accumulates decimal digits from the left, e.g. "12" gives 1, then 1*10+2 = 12; callers
		/// check IsNumeric first.
		/// </summary>
		private static int ParseNumber(string value)
		{
			int number = 0;
			for (int i = 0; i < value.Length; i++)
			{
				number = number * 10 + (value[i] - 48);
			}
			return number;
		}

		/// <summary>
		/// A "prefix:name" argument also requires the attribute's prefix to match, while a plain
		/// name accepts any prefix. Name and value are compared exactly.
		/// </summary>
		public bool HasAttributeValue(string name, string value)
		{
			string prefix = "";
			int separator;
			if ((separator = name.IndexOf(":", StringComparison.Ordinal)) >= 0)
			{
				prefix = StringUtil.Substring(name, 0, separator);
				name = StringUtil.SubstringFrom(name, separator + 1);
			}
			for (int j = 0; j < Attributes.Count; j++)
			{
				NativeXmlAttribute item = (NativeXmlAttribute)Attributes[j];
				if ((prefix.Length <= 0 || item.GetPrefix().Equals(prefix)) && item.GetName().Equals(name) && item.GetValue().Equals(value))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Links node into this node's sibling chain right after it and gives it the same parent,
		/// fixing the following node's back link, the parent's count and its last-child pointer. A
		/// node without a parent just gains a sibling, and no count changes.
		/// </summary>
		public void InsertAfter(ElementNode node)
		{
			node._parent = _parent;
			node._next = _next;
			node._previous = this;
			_next = node;
			if (node._next != null)
			{
				node._next._previous = node;
			}
			ElementNode parent = _parent;
			if (parent != null)
			{
				parent._childCount++;
				parent.InvalidateCache();
				if (_parent._lastChild == this)
				{
					_parent._lastChild = node;
				}
			}
			InvalidateCache();
		}

		/// <summary>
		/// The node is attached at the end; when there are no children yet, InsertAfterNode routes
		/// it through InsertFirst.
		/// </summary>
		public void AppendChild(ElementNode node)
		{
			node._parent = this;
			InsertAfterNode(_lastChild, node);
		}

		/// <summary>
		/// Counts the node before linking it. A null anchor or an empty list puts the node at the
		/// front; otherwise it goes right after the anchor and becomes the last child when the
		/// anchor was last.
		/// </summary>
		private void InsertAfterNode(ElementNode after, ElementNode node)
		{
			_childCount++;
			if (_firstChild == null || _lastChild == null || after == null)
			{
				InsertFirst(node);
				return;
			}
			ElementNode next = after._next;
			after._next = node;
			node._previous = after;
			node._next = next;
			if (next == null)
			{
				_lastChild = node;
			}
			else
			{
				next._previous = node;
			}
			InvalidateCache();
		}

		/// <summary>
		/// Makes node the only child of an empty list, or pushes it in front of the current first
		/// child.
		/// </summary>
		private void InsertFirst(ElementNode node)
		{
			if (_firstChild == null)
			{
				_firstChild = node;
				_lastChild = node;
				node._previous = null;
				node._next = null;
			}
			else
			{
				node._next = _firstChild;
				_firstChild._previous = node;
				_firstChild = node;
			}
			InvalidateCache();
		}

		public void RemoveByPath(string path)
		{
			ElementNode node = SelectNode(path);
			if (node != null && node._parent != null)
			{
				node._parent.RemoveChild(node);
			}
		}

		/// <summary>
		/// Only unlinks a node whose parent is this one, and ignores any other. The removed node
		/// keeps its own parent and sibling fields.
		/// </summary>
		public void RemoveChild(ElementNode node)
		{
			if (node._parent != this)
			{
				return;
			}
			_childCount--;
			ElementNode previous = node._previous;
			ElementNode next = node._next;
			if (previous == null)
			{
				_firstChild = next;
			}
			else
			{
				previous._next = next;
			}
			if (next == null)
			{
				_lastChild = previous;
			}
			else
			{
				next._previous = previous;
			}
			InvalidateCache();
		}

		/// <summary>
		/// An index past the end finds no child, so nothing is removed.
		/// </summary>
		public void RemoveAt(int index)
		{
			ElementNode node = GetChildAt(index);
			if (node != null)
			{
				RemoveChild(node);
			}
			InvalidateCache();
		}

		private void InvalidateCache()
		{
			ChildCache = null;
		}

		public void Flush()
		{
		}

		public ElementNode FindChild(string name)
		{
			for (ElementNode child = _firstChild; child != null; child = child._next)
			{
				if (child.Matches(name))
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Follows links from the first child, e.g. index 2 returns the third child; a negative
		/// index returns the first child, and an index past the end returns null.
		/// </summary>
		public ElementNode GetChildAt(int index)
		{
			ElementNode child = _firstChild;
			while (index-- > 0 && child != null)
			{
				child = child._next;
			}
			return child;
		}

		public System.Collections.Generic.List<ElementNode> FindChildren(string name)
		{
			System.Collections.Generic.List<ElementNode> found = new System.Collections.Generic.List<ElementNode>();
			for (ElementNode child = _firstChild; child != null; child = child._next)
			{
				if (child.Matches(name))
				{
					found.Add(child);
				}
			}
			return found;
		}

		/// <summary>
		/// The node goes after the child at index, so index 0 with children A and B gives A, node,
		/// B; an index past the end finds no anchor, so the node goes first.
		/// </summary>
		public void InsertChildAt(ElementNode node, int index)
		{
			ElementNode after = GetChildAt(index);
			node._parent = this;
			InsertAfterNode(after, node);
		}

		public void InsertNodeAt(ElementNode node, int index)
		{
			InsertChildAt(node, index);
		}

		/// <summary>
		/// Clears each child's parent link but leaves their sibling links as they were.
		/// </summary>
		public void RemoveAllChildren()
		{
			for (ElementNode child = _firstChild; child != null; child = child._next)
			{
				child._parent = null;
			}
			_firstChild = null;
			_lastChild = null;
			InvalidateCache();
			_childCount = 0;
		}

		public string GetText()
		{
			if (_text != null)
			{
				return _text.ToString();
			}
			return "";
		}

		/// <summary>
		/// A null or empty value drops the buffer, so GetText returns "" afterwards; otherwise the
		/// existing buffer is reused.
		/// </summary>
		public void SetText(string value)
		{
			if (value != null && value.Length != 0)
			{
				if (_text == null)
				{
					_text = new StringBuilder();
				}
				else
				{
					_text.Length = 0;
				}
				_text.Append(value);
			}
			else
			{
				_text = null;
			}
		}

		/// <summary>
		/// Unlike SetText, this adds to any earlier text.
		/// </summary>
		public void AppendText(string value)
		{
			if (_text == null)
			{
				_text = new StringBuilder();
			}
			_text.Append(value);
		}

		public override object Clone()
		{
			// MemberwiseClone makes a shallow copy, so the clone shares the attribute and
			// namespace lists, the child cache, the name data and the parent, sibling and child
			// links with this node.
			return MemberwiseClone();
		}

		public virtual bool IsText()
		{
			return false;
		}

		public virtual bool IsComment()
		{
			return false;
		}

		/// <summary>
		/// Element-only child lists and element-only selection filter on this, which text and
		/// comment nodes override to return false.
		/// </summary>
		public virtual bool IsElement()
		{
			return true;
		}
	}
}
