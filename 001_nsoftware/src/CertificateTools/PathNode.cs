/*
 * Holds one node of an ordered tree whose children form a doubly linked list tracked by
 * firstChild, lastChild and childCount, and resolves path expressions against that tree. Resolve
 * walks slash-separated steps such as ., .., next() and name[predicate], passing numeric or last()
 * predicates to ApplyPredicate. SelectStep walks a PathTokenizer with @ or $ roots and zero-based
 * per-name indexes. Both recurse one step per call from the node they matched. Numeric and last()
 * predicates can write the chosen index into position, which BuildSimplePath and BuildBracketPath
 * print for unnamed nodes.
 */
using System;
using Asn1Support;

namespace CertificateTools
{
  internal class PathNode : CloneableBase
  {
    /// <summary>
    /// Holds the path name text that GetPathName reads and SetPathName replaces, kept apart from
    /// name.
    /// </summary>
    internal TextBuffer pathBuffer = new TextBuffer();
    private string name = "";
    private PathNode parent = null;
    private PathNode previous = null;
    private PathNode next = null;
    private PathNode firstChild = null;
    private PathNode lastChild = null;
    internal int creationIndex = 0;
    internal int tag = 0;
    internal int index = 0;
    internal bool isFlagged = false;
    private int childCount = 0;
    /// <summary>
    /// Set only when a numeric or last() predicate selects this node; unnamed nodes print it as
    /// their path segment, so it reads 0 until such a selection.
    /// </summary>
    private int position = 0;
    private int value = 0;

    public PathNode() { }
    public PathNode(PathNode parent, int index) : this(parent, "", index) { }

    /// <summary>
    /// Stores the parent reference without adding this node to the parent's child list; AddChild or
    /// InsertRelative still has to link it.
    /// </summary>
    public PathNode(PathNode parent, string name, int index)
    {
      this.name = name;
      this.parent = parent;
      this.creationIndex = index;
      this.index = index;
    }

    public int GetValue()
    {
      return ReadValue();
    }

    public int ReadValue()
    {
      return value;
    }

    public void SetValueField(int newValue)
    {
      value = newValue;
    }

    public string GetName()
    {
      return name;
    }

    public void SetNameField(string newName)
    {
      name = newName;
    }

    private string GetSimpleSegment()
    {
      return this.name.Length > 0 ? (this.name) : ("[" + this.position.ToString() + "]");
    }

    public string BuildPath(bool bracketed)
    {
      return !bracketed ? BuildSimplePath() : BuildBracketPath();
    }

    /// <summary>
    /// Recurses up to the root and adds one segment per level, so a root named a with an unnamed
    /// child last selected at position 2 yields "/a/[2]".
    /// </summary>
    public string BuildSimplePath()
    {
      string prefix = "";
      if (parent != null)
      {
        prefix = parent.BuildSimplePath();
      }
      return prefix + "/" + GetSimpleSegment();
    }

    private string GetBracketSegment()
    {
      if (name.Length > 0)
      {
        // A node named json prints as the $ root and others as ['name'], so root json with child
        // items gives "$['items']" and an unnamed grandchild at position 3 adds "[3]".
        return name.Equals("json") ? "$" : ("['" + name + "']");
      }
      return "[" + position.ToString() + "]";
    }

    public string BuildBracketPath()
    {
      string prefix = "";
      if (parent != null)
      {
        prefix = parent.BuildBracketPath();
      }
      return prefix + GetBracketSegment();
    }

    public int CountChildren()
    {
      return childCount;
    }

    public PathNode GetFirstChild()
    {
      return firstChild;
    }

    public PathNode GetLastChild()
    {
      return lastChild;
    }

    public PathNode GetNextSibling()
    {
      return next;
    }

    public PathNode GetPreviousSibling()
    {
      return previous;
    }

    public PathNode GetParent()
    {
      return parent;
    }

    public int GetChildCount()
    {
      return childCount;
    }

    public ObjectList CopyChildren()
    {
      // Each copy is a new unlinked node with a null parent that carries only the name,
      // creationIndex, path name and value; tag, isFlagged, position and children are not copied,
      // and index restarts at creationIndex.
      ObjectList copies = new ObjectList(childCount);
      for (PathNode child = this.firstChild; child != null; child = child.next)
      {
        PathNode copy = new PathNode(null, child.name, child.creationIndex);
        copy.SetPathName(child.GetPathName());
        copy.SetValueField(child.GetValue());
        copies.Add(copy);
      }
      return copies;
    }

    public int CountSiblings(string siblingName)
    {
      // Returns the parent's total child count, which includes this node, whatever siblingName
      // holds; a root gives 0.
      return parent != null ? parent.childCount : 0;
    }

    public PathNode Select(string path)
    {
      // Splits the path on "/" and resolves it from this node with matchSelf and zeroBasedIndex
      // off.
      return this.SelectPath(new StringTokenizer(path, "/"));
    }

    public PathNode SelectPath(StringTokenizer tokens)
    {
      return this.Resolve(tokens, false, false);
    }

    public PathNode SelectFrom(StringTokenizer tokens, bool matchSelf)
    {
      return this.Resolve(tokens, matchSelf, false);
    }

    public PathNode Resolve(StringTokenizer tokens, bool matchSelf, bool zeroBasedIndex)
    {
      PathNode result = null;
      string step = tokens._M3c();
      if (step.Equals("."))
      {
        result = this;
      }
      else if (step.Equals("..") || step.Equals("Parent::") || step.Equals("++"))
      {
        result = parent;
      }
      else if (step.Equals("next()") || step.Equals("following-sibling::*[1]"))
      {
        result = next;
      }
      else if (step.Equals("prev()") || step.Equals("preceding-sibling::*[1]"))
      {
        result = previous;
      }
      else if (step.Equals("last()"))
      {
        // Starts from this node rather than its first child, so last() moves to the last sibling
        // of this node.
        result = this;
        while (result.next != null)
        {
          result = result.next;
        }
      }
      else if (step.Equals("child::*[1]") || step.Equals("--"))
      {
        result = firstChild;
      }
      else
      {
        // A one-element array lets SplitPredicate hand back the predicate alongside the stripped
        // name.
        string[] predicateHolder = new string[1] { "" };
        step = SplitPredicate(step, predicateHolder);
        string predicate = predicateHolder[0];
        // Unless StringUtil._jEb accepts the name or matchSelf is set, the first child whose name
        // matches is taken, and no match ends the whole resolution with null.
        if (!StringUtil._jEb(step) && !matchSelf)
        {
          for (result = firstChild; result != null; result = result.next)
          {
            if (result.MatchesName(step))
            {
              break;
            }
          }
          if (result == null)
          {
            return null;
          }
        }
        // The predicate applies to the node just found by name, or to this node when no name
        // lookup ran, so after a lookup of a child named a, "a[2]" selects that child's second
        // child.
        if (predicate.Length > 0)
        {
          if (result == null)
          {
            result = this;
          }
          result = result.ApplyPredicate(predicate, matchSelf, zeroBasedIndex);
          if (result == null)
          {
            return null;
          }
        }
      }
      // With matchSelf, a step matching this node's own name replaces any result with this node;
      // the recursive call clears matchSelf, so it affects only the first step.
      if (matchSelf && MatchesName(step))
      {
        result = this;
      }
      // Recurses from the node just reached when tokens._s2c() is true; a null result stops the
      // walk and is returned.
      return tokens._s2c() && result != null ? result.Resolve(tokens, false, zeroBasedIndex) : result;
    }

    private PathNode ApplyPredicate(string predicate, bool matchSelf, bool zeroBasedIndex)
    {
      PathNode result = null;
      int number = 0;
      int offset = 0;
      // Numbers are one-based unless zeroBasedIndex adds 1, and they are checked against all
      // children, not only those with a given name; with three children "[2]" walks to the second
      // one.
      if (IsNumeric(predicate))
      {
        number = ParseNumber(predicate);
        if (zeroBasedIndex)
        {
          number++;
        }
        if (number < 1 || number > childCount)
        {
          return null;
        }
        if (!matchSelf)
        {
          result = firstChild;
          for (; result != null; result = result.next)
          {
            number--;
            if (number == 0)
            {
              break;
            }
          }
          // Records the predicate as written, so with zeroBasedIndex "[0]" stores position 0 even
          // though the first child was chosen.
          result.position = ParseNumber(predicate);
        }
        else
        {
          // When matching this node itself, only index 1 (or 0 when zero-based) is accepted, and
          // it returns this node.
          if (number != 1)
          {
            return null;
          }
          return this;
        }
      }
      else if (predicate.StartsWith("last()", StringComparison.Ordinal))
      {
        offset = 0;
        int lastPosition;
        // An offset after the first '-' counts back from the last child: with four children,
        // "last()-1" gives lastPosition 3 and steps back once to the third child. An empty or
        // blank offset counts as 0, because IsNumeric accepts an empty string.
        if ((number = predicate.IndexOf('-')) > -1)
        {
          string offsetText = StringUtil._Oob(predicate, number + 1).Trim();
          if (IsNumeric(offsetText))
          {
            offset = ParseNumber(offsetText);
          }
          else
          {
            return null;
          }
        }
        result = lastChild;
        if (result == null)
        {
          return null;
        }
        lastPosition = result.parent.childCount - offset;
        for (; result != null; result = result.previous)
        {
          if (offset == 0)
          {
            break;
          }
          offset--;
        }
        // An offset equal to or larger than the child count walks past the first child and yields
        // null.
        if (result == null)
        {
          return null;
        }
        result.position = lastPosition;
      }
      else
      {
        // A predicate that is neither all digits nor starting with last() selects nothing.
        return null;
      }
      return result;
    }

    public PathNode SelectStep(PathTokenizer tokens)
    {
      PathNode result = null;
      string step = tokens.Next();
      // @ and $ both resolve to this node, and .. is rejected, so this walker cannot move upward.
      if (step.Equals("@") || step.Equals("$"))
      {
        result = this;
      }
      else
      {
        if (step.Equals(".."))
        {
          return null;
        }
        int number = 0;
        int offset = 0;
        string[] predicateHolder = new string[1] { "" };
        step = SplitPredicate(step, predicateHolder);
        string predicate = predicateHolder[0];
        // Predicates are honoured only when there are children; otherwise the plain name search
        // below runs.
        if (predicate.Length > 0 && firstChild != null)
        {
          // Here the index is zero-based and counts only children matching the step name, while
          // the range check uses the total child count; with children a, b, a, the step "a[1]"
          // picks the second a.
          if (IsNumeric(predicate))
          {
            number = ParseNumber(predicate);
            if (number < 0 || number >= childCount)
            {
              return null;
            }
            for (result = firstChild; result != null; result = result.next)
            {
              if (result.MatchesName(step))
              {
                number--;
              }
              if (number < 0)
              {
                break;
              }
            }
            if (result == null)
            {
              return null;
            }
            result.position = ParseNumber(predicate);
          }
          else if (predicate.StartsWith("last()", StringComparison.Ordinal))
          {
            offset = 0;
            int lastPosition;
            if ((number = predicate.IndexOf("-", StringComparison.Ordinal)) > -1)
            {
              string offsetText = StringUtil._Oob(predicate, number + 1).Trim();
              if (IsNumeric(offsetText))
              {
                offset = ParseNumber(offsetText);
              }
              else
              {
                return null;
              }
            }
            result = lastChild;
            // Counting back from the last child, only children whose name matches use up the
            // offset; lastPosition is still the total child count minus the offset.
            lastPosition = result.parent.childCount - offset;
            for (; result != null; result = result.previous)
            {
              if (result.MatchesName(step))
              {
                if (offset == 0)
                {
                  break;
                }
                offset--;
              }
            }
            if (result == null)
            {
              return null;
            }
            result.position = lastPosition;
          }
          else
          {
            return null;
          }
        }
        else
        {
          for (result = firstChild; result != null; result = result.next)
          {
            if (result.MatchesName(step))
            {
              break;
            }
          }
        }
      }
      // Recurses from the matched node while the PathTokenizer has more steps; a null result stops
      // the walk.
      return tokens.HasNext() && result != null ? result.SelectStep(tokens) : result;
    }

    public bool MatchesName(string pattern)
    {
      // An empty pattern or "*" matches any node; otherwise StringUtil._8pC decides from this
      // node's name and the pattern.
      return pattern.Length == 0 || pattern.Equals("*") || StringUtil._8pC(name, pattern);
    }

    private static string SplitPredicate(string step, string[] predicate)
    {
      // When a backslash is present, the step is scanned character by character. \[, \] and \\ add
      // the escaped character literally. The first unescaped '[' with a later ']' supplies the
      // predicate and ends the scan, dropping anything after it, so a\[b\][2] gives the name a[b].
      if (step.Contains("\\"))
      {
        TextBuffer buffer = new TextBuffer();
        for (int i = 0; i < step.Length; i++)
        {
          char c = step[i];
          if (c == '\\' && i + 1 < step.Length)
          {
            char following = step[i + 1];
            switch (following)
            {
              case '[':
              case ']':
              case '\\':
                i++;
                buffer.AppendChar(step[i]);
                continue;
            }
          }
          if (c == '[')
          {
            int close = step.IndexOf("]", i, StringComparison.Ordinal);
            if (close > i)
            {
              predicate[0] = StringUtil._kUA(step, i + 1, close);
              break;
            }
          }
          buffer.AppendChar(c);
        }
        return buffer.ToText();
      }
      // Without escapes, StringUtil._kUA is called with the span before the first '[' and the span
      // up to the first ']' after it; a '[' with no later ']' leaves the step unchanged and the
      // predicate empty.
      if (step.Contains("["))
      {
        int open = step.IndexOf("[", StringComparison.Ordinal);
        int close = step.IndexOf("]", open, StringComparison.Ordinal);
        if (close > open)
        {
          predicate[0] = StringUtil._kUA(step, open + 1, close);
          return StringUtil._kUA(step, 0, open);
        }
        return step;
      }
      return step;
    }

    private static bool IsNumeric(string text)
    {
      // An empty string counts as numeric, and ParseNumber turns it into 0.
      for (int i = 0; i < text.Length; i++)
      {
        if (!char.IsDigit(text[i]))
        {
          return false;
        }
      }
      return true;
    }

    private static int ParseNumber(string text)
    {
      int result = 0;
      for (int i = 0; i < text.Length; i++)
      {
        // Builds the value digit by digit by subtracting 48, the code of '0': "42" gives 4, then
        // 4*10+2 = 42; callers check IsNumeric first.
        result = result * 10 + (text[i] - 48);
      }
      return result;
    }

    public void AddChild(PathNode child)
    {
      // Appends at the end; an empty list falls through InsertAfter to InsertFirst.
      child.parent = this;
      InsertAfter(lastChild, child);
    }

    public bool InsertRelative(PathNode node, int where)
    {
      // where 0 and 1 insert before or after this node among its siblings, and 2 and 3 insert it
      // as the first or last child. node.parent is assigned before the parent check. Any other
      // value sets node.parent to this node, inserts nothing and returns true.
      node.parent = where < 2 ? parent : this;
      switch (where)
      {
        case 0:
          if (parent == null)
          {
            return false;
          }
          // Inserting after the previous sibling places node just before this one; when this node
          // is first, previous is null and InsertAfter puts node at the head instead.
          parent.InsertAfter(previous, node);
          break;
        case 1:
          if (parent == null)
          {
            return false;
          }
          parent.InsertAfter(this, node);
          break;
        case 2:
          InsertAfter(null, node);
          break;
        case 3:
          InsertAfter(lastChild, node);
          break;
      }
      return true;
    }

    private void InsertAfter(PathNode anchor, PathNode node)
    {
      // The count rises before linking, whichever branch runs, and node.parent is left to the
      // caller.
      childCount++;
      // A null anchor or an empty list inserts at the head rather than the tail.
      if (firstChild == null || lastChild == null || anchor == null)
      {
        InsertFirst(node);
        return;
      }
      PathNode following = anchor.next;
      anchor.next = node;
      node.previous = anchor;
      node.next = following;
      if (following == null)
      {
        lastChild = node;
      }
      else
      {
        following.previous = node;
      }
    }

    private void InsertFirst(PathNode node)
    {
      if (firstChild == null)
      {
        firstChild = lastChild = node;
        node.previous = null;
        node.next = null;
      }
      else
      {
        node.next = firstChild;
        firstChild.previous = node;
        firstChild = node;
      }
    }

    public void ClearChildren()
    {
      // Only the list ends and the count are reset; the detached children keep their own parent
      // and sibling references.
      childCount = 0;
      firstChild = null;
      lastChild = null;
    }

    public void RemoveSelected(string path)
    {
      // The path is resolved from this node, but RemoveChild acts only when the result is a direct
      // child of this node.
      PathNode node = Select(path);
      if (node != null)
      {
        RemoveChild(node);
      }
    }

    public void RemoveChild(PathNode child)
    {
      // Nodes whose parent field is not this node are left alone, and the count is not changed for
      // them.
      if (child.parent != this)
      {
        return;
      }
      // The removed child keeps its own previous, next and parent values; only its neighbours and
      // this node's ends are relinked.
      childCount--;
      PathNode before = child.previous;
      PathNode after = child.next;
      if (before == null)
      {
        firstChild = after;
      }
      else
      {
        before.next = after;
      }
      if (after == null)
      {
        lastChild = before;
      }
      else
      {
        after.previous = before;
      }
    }

    public void RemoveAt(int childIndex)
    {
      PathNode node = GetChildAt(childIndex);
      if (node != null)
      {
        RemoveChild(node);
      }
    }

    public PathNode FindChild(string pattern)
    {
      PathNode node;
      for (node = firstChild; node != null; node = node.next)
      {
        if (node.MatchesName(pattern))
        {
          break;
        }
      }
      return node;
    }

    public PathNode GetChildAt(int childIndex)
    {
      PathNode node;
      // Walks childIndex links from the first child: index 2 gives the third child, an index past
      // the end gives null, and zero or a negative index gives the first child.
      for (node = firstChild; childIndex-- > 0 && node != null; node = node.next) { }
      return node;
    }

    public void InsertChildAt(PathNode node, int childIndex)
    {
      // The node goes after the child at childIndex, so index 0 makes it the second child; an
      // index past the end or an empty list puts it at the head, and node.parent is not set here.
      PathNode anchor = GetChildAt(childIndex);
      InsertAfter(anchor, node);
    }

    public void AddChildAt(PathNode node, int childIndex)
    {
      InsertChildAt(node, childIndex);
    }

    public string GetPathName()
    {
      return pathBuffer.ToText();
    }

    public void SetPathName(string pathName)
    {
      pathBuffer.SetLength(0);
      pathBuffer.AppendString(pathName);
    }

    public override object Clone()
    {
      // MemberwiseClone makes a shallow copy, so the clone shares pathBuffer and the same parent,
      // sibling and child references.
      return base.MemberwiseClone();
    }
  }
}
