/*
 * Base node of a tree: each node holds its parent and both sibling links. The virtual members give
 * leaf defaults (no children, empty name and tag, type 0, no segment) that container and segment
 * nodes override. SelectNode walks a path one step at a time, testing names, positions, last()
 * offsets and element values against children or the node itself, and recurses until the path is
 * used up. GetPath goes the other way, building "/name[index]" steps from the root down through
 * GetChildPath.
 */
using System;

namespace calvoTro
{
	internal class EdiNode: fC
	{
		private EdiNode parent;

		private EdiNode nextSibling;

		private EdiNode previousSibling;

		public EdiNode()
		{
			this.parent = (null);
			nextSibling = (null);
			previousSibling = (null);
		}

		public virtual void Reset()
		{
			this.parent = (null);
			nextSibling = (null);
			previousSibling = (null);
		}

		public EdiNode GetParent()
		{
			return this.parent;
		}

		public void SetParent(EdiNode node)
		{
			this.parent = (node);
		}

		public virtual int GetChildCount()
		{
			return (0);
		}

		public virtual EdiNode GetFirstChild()
		{
			return (null);
		}

		public virtual EdiNode GetLastChild()
		{
			return (null);
		}

		public virtual string GetName()
		{
			return ("");
		}

		public virtual string GetTag()
		{
			return ("");
		}

		public virtual int GetNodeType()
		{
			return (0);
		}

		public EdiNode GetNextSibling()
		{
			return (nextSibling);
		}

		/// <summary>
		/// Also sets the other node's back link so both directions agree; the former neighbour's
		/// link is left as it was.
		/// </summary>
		public void SetNextSibling(EdiNode node)
		{
			nextSibling = (node);
			if (node != (null))
			{
				node.previousSibling = (this);
			}
		}

		/// <summary>
		/// Mirror of SetNextSibling: it also points the given node's forward link at this node.
		/// </summary>
		public void SetPreviousSibling(EdiNode node)
		{
			previousSibling = (node);
			if (node != (null))
			{
				node.nextSibling = (this);
			}
		}

		public virtual void AppendChild(EdiNode node)
		{
		}

		public virtual void InsertChild(EdiNode node, int position)
		{
		}

		public virtual EdiSegment GetSegment()
		{
			return (null);
		}

		public virtual EdiSegment GetContextSegment()
		{
			return (null);
		}

		/// <summary>
		/// False when there is no context segment or FindElement finds no element by that name;
		/// otherwise it returns the result of Vm.XR.
		/// </summary>
		public bool AttributeEquals(string name, string value)
		{
			EdiSegment segment = GetContextSegment();
			if (segment == (null))
			{
				return (false);
			}
			Xug element = segment.FindElement(name);
			if (element == (null))
			{
				return (false);
			}
			return (Vm.XR(value, element.a()));
		}

		/// <summary>
		/// Same as AttributeEquals, except that a null value matches whenever the element exists; a
		/// missing segment or element still gives false.
		/// </summary>
		public bool AttributeMatches(string name, string value)
		{
			EdiSegment segment = GetContextSegment();
			if (segment == (null))
			{
				return (false);
			}
			Xug element = segment.FindElement(name);
			if (element == (null))
			{
				return (false);
			}
			return ((object)value == (null) || Vm.XR(value, element.a()));
		}

		/// <summary>
		/// Accepts any node when the pattern fails its a() check or passes the F test against "*".
		/// Otherwise the node's name is tried first, and its tag only when the name test fails.
		/// </summary>
		public virtual bool MatchesName(string name)
		{
			fg pattern = new fg();
			pattern.N(name);
			bool m = pattern.a() != 0 && !pattern.F("*");
			if (!m)
			{
				return(true);
			} else
			{
				m = !pattern.c(this.GetName());
				if(!m)
				{
					return(true);
				} else return(pattern.c(GetTag()));
			}
		}

		/// <summary>
		/// With matchSelf, the step is tested against this node, and unless it fails, the result is
		/// this node; without it, the step picks one child. While path.G() holds and a node was
		/// found, the next step runs on that result with matchSelf false, so only the first step
		/// can match the starting node itself.
		/// </summary>
		public EdiNode SelectNode(fE path, bool matchSelf)
		{
			EdiNode result = (null);
			fg step = new fg();
			step.N(path.Y());
			int start, end;
			char quote;

			if (step.F("."))
			{
				result = this;
			}
			else if (step.F(".."))
			{
				result = this.parent;
			}
			else
			{
				fg predicate = new fg();
				// The bracketed predicate is cut out, and the step keeps only the part before "[".
				// For "N1[2]", start is 2 and end is 4, so the length end - start - 1 is 1.
				start = step.u("[");
				if (start > -1)
				{
					end = step.l("]", start);
					predicate.R(step.bR(start + 1), end - start - 1);
					predicate.b();
					step.n(0, start);
					step.b();
				}
				// A failed name test on the node itself ends the search only when the step has a
				// name.
				if (step.a() > 0 && matchSelf && !this.MatchesName(step.e()))
				{
					return (null);
				}
				// With no children the predicate is skipped: a child search then finds nothing,
				// while a self match returns this node untested.
				if (predicate.a() > 0 && GetFirstChild() != (null))
				{
					if (IsNumber(predicate.e()))
					{
						// The upper bound is the total child count, not the number of children
						// with the step's name.
						int position = ParseNumber(predicate.e());
						if (position < 1 || position > GetChildCount())
						{
							return (null);
						}
						// The count drops only on children whose names match. With children A, B,
						// A and step A[2], the first A leaves 1 and the second A leaves 0, so the
						// third child is returned; too few matches leave null. A self match
						// accepts only position 1.
						if (!matchSelf)
						{
							result = GetFirstChild();
							while (result != (null))
							{
								if (result.MatchesName(step.e()))
								{
									position--;
								}
								if (position == 0)
								{
									break;
								}
								result = result.nextSibling;
							}
						}
						else if (position != 1)
						{
							return (null);
						}
					}
					else if (predicate.O("@"))
					{
						fg attributeName = new fg();
						fg attributeValue = new fg();
						// For @REF01='ZZ', the "=" is at 6, so the name is the five characters
						// from 1, REF01. Start moves to 7 and end is 10; skipping quotes brings
						// them to 8 and 9, so the value length 9 + 1 - 8 is 2, giving ZZ. Leading
						// quotes are skipped only when the last character is a quote.
						start = predicate.l("=", 1);
						if (start > 1)
						{
							attributeName.R(predicate.bR(1), start - 1);
							attributeName.b();
							start++;
							end = predicate.a() - 1;
							quote = predicate.bj(end);
							if (quote == '"' || quote == '\'')
							{
								while (predicate.bj(start) == quote)
								{
									start++;
								}
							}
							quote = predicate.bj(end);
							if (quote == '"' || quote == '\'')
							{
								while (predicate.bj(end) == quote)
								{
									end--;
								}
							}
							attributeValue.R(predicate.bR(start), end + 1 - start);
							attributeValue.b();
						}
						else
						{
							attributeName.N(predicate.bR(1));
							attributeName.b();
						}
						if (!matchSelf)
						{
							result = GetFirstChild();
							while (result != (null))
							{
								if (result.MatchesName(step.e()) && result.AttributeEquals(attributeName.e(), attributeValue.e()))
								{
									break;
								}
								result = result.nextSibling;
							}
						}
						else if (!AttributeEquals(attributeName.e(), attributeValue.e()))
						{
							return (null);
						}
					}
					else if (predicate.O("last()"))
					{
						// The number after "-" counts back over matching children from the last
						// one, so last()-1 gives the next-to-last match; a non-numeric offset
						// gives null.
						int offset = 0;
						start = predicate.u("-");
						if (start > -1)
						{
							fg offsetText = new fg();
							offsetText.N(predicate.bR(start + 1));
							offsetText.b();
							if (IsNumber(offsetText.e()))
							{
								offset = ParseNumber(offsetText.e());
							}
							else
							{
								return (null);
							}
						}
						result = this.GetLastChild();
						while (result != (null))
						{
							if (result.MatchesName(step.e()))
							{
								if (offset == 0)
								{
									break;
								}
								offset--;
							}
							result = result.previousSibling;
						}
					}
					else
					{
						// Same parsing as the @ form but without the leading @. With no "=" past
						// position 0, the whole predicate becomes the element name.
						fg elementName = new fg();
						fg elementValue = new fg();
						start = predicate.u("=");
						if (start > 0)
						{
							elementName.R(predicate.e(), start);
							elementName.b();
							start++;
							end = predicate.a() - 1;
							quote = predicate.bj(end);
							if (quote == '"' || quote == '\'')
							{
								while (predicate.bj(start) == quote)
								{
									start++;
								}
							}
							quote = predicate.bj(end);
							if (quote == '"' || quote == '\'')
							{
								while (predicate.bj(end) == quote)
								{
									end--;
								}
							}
							elementValue.R(predicate.bR(start), end + 1 - start);
							elementValue.b();
						}
						else
						{
							elementName.bb(predicate);
							elementName.b();
							elementValue.I();
						}
						if (!matchSelf)
						{
							result = GetFirstChild();
							while (result != (null))
							{
								if (result.MatchesName(step.e()) && result.AttributeMatches(elementName.e(), elementValue.e()))
								{
									break;
								}
								result = result.nextSibling;
							}
						}
						else if (!this.AttributeMatches(elementName.e(), elementValue.e()))
						{
							return (null);
						}
					}
				}
				else if (!matchSelf)
				{
					result = GetFirstChild();
					while (result != (null))
					{
						if (result.MatchesName(step.e()))
						{
							break;
						}
						result = result.nextSibling;
					}
				}
			}
			// Any result chosen above, including the parent for "..", is replaced by this node
			// when matchSelf is set.
			if (matchSelf)
			{
				result = this;
			}
			if (path.G() && result != (null))
			{
				return(result.SelectNode(path, false));
			} else return(result);
		}

		/// <summary>
		/// Empty for a node without a parent, so paths begin at the root's children.
		/// </summary>
		public virtual string GetPath()
		{
			if (this.parent != (null))
			{
				return (this.parent.GetChildPath(this));
			} else return "";
		}

		/// <summary>
		/// index counts, from the first child, every sibling whose name passes childName.c,
		/// including the child itself. The second of two N1 children appends "/N1[2]" to this
		/// node's path. If child is not found, only this node's path comes back.
		/// </summary>
		protected internal string GetChildPath(EdiNode child)
		{
			fg path = new fg();
			path.N(this.GetPath());
			int index = 0;
			fg childName = new fg();
			childName.N(child.GetName());
			EdiNode node = GetFirstChild();
			while (node != (null))
			{
				if (childName.c(node.GetName()))
				{
					index++;
				}
				if ((object)node == (object)child)
				{
					path.b("/");
					path.b(childName.e());
					path.b("[");
					path.M(index);
					path.b("]");
					return(path.e());
				}
				node = node.GetNextSibling();
			}
			return(path.e());
		}

		/// <summary>
		/// Empty text passes this test, and ParseNumber then turns it into 0.
		/// </summary>
		private static bool IsNumber(string text)
		{
			for (int index = 0; index < text.Length; index++)
			{
				if (!Char.IsDigit(text[index]))
				{
					return(false);
				}
			}
			return(true);
		}

		/// <summary>
		/// Each digit is folded in as result * 10 + digit with no overflow check, so "12" gives 1 *
		/// 10 + 2 = 12.
		/// </summary>
		private static int ParseNumber(string text)
		{
			int result = 0;
			for
			(
				int index = 0;
			index < text.Length; index++)
			{
				result = result * 10 + (text[index] - '0');
			}
			return(result);
		}
	}
}
