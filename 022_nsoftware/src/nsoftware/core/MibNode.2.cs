/*
 * Forms nodes of a MIB tree: each node has a sub-identifier, a parent and children, and records
 * the modules and source files it came from. GetOid builds a dotted identifier by walking up
 * through the parents. GetDescription returns stored text, or re-reads one token from the first
 * source file at a saved offset using a fresh MibTokenizer.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibNode {
    internal ipn61i label=ipn61i.a("");
    internal ipn61i name;
    /// <summary>
    /// Only used by GetOid, and only while the node has no parent.
    /// </summary>
    internal ipn61i rootOid;
    internal MibTypeInfo typeInfo;
    internal int subId;
    internal MibNode parent;
    internal ipn61f children;
    internal ipn61f sourceFiles = new ipn61f();
    internal ipn61f modules = new ipn61f();
    /// <summary>
    /// -1 means no offset was recorded, and GetDescription then returns ipn61ae.d unless
    /// descriptionText is set.
    /// </summary>
    internal long descriptionOffset=-1;
    internal int access=6;
    internal ipn61i units=ipn61ae.d, defaultValue=ipn61ae.d;
    internal int index=0;
    internal int kind=1;
    internal ipn61i syntax=ipn61ae.d;
    internal ipn61i descriptionText;

    /// <summary>
    /// GetDescription later opens the first entry of sourceFiles, so a node made with a null
    /// tokenizer has no file to read a description from.
    /// </summary>
    private MibNode(MibTokenizer tokenizer, ipn61i nodeName) {
      name = nodeName;
      if (tokenizer != null) {
        modules.c(tokenizer.moduleName);
        sourceFiles.c(tokenizer.GetFilePath());
      }
    }

    internal MibNode(MibTokenizer tokenizer, ipn61i nodeName, ipn61i oid, int id) : this(tokenizer, nodeName) {
      rootOid = oid;
      subId = id;
    }

    internal MibNode(MibTokenizer tokenizer, ipn61i nodeName, int nodeKind) : this(tokenizer, nodeName) {
      kind = nodeKind;
    }

    /// <summary>
    /// A child whose subId matches one already held is dropped and its parent stays unset, so the
    /// first node added for a sub-identifier keeps the slot; the duplicate scan is skipped only
    /// when the list is first created.
    /// </summary>
    internal void AddChild(MibNode child) {
      if (children == null) {
        children = new ipn61f();
      }
      else {
        for (int index = 0; index < children.a(); index++) {
          MibNode existing = (MibNode)children.b(index);
          if (existing.subId == child.subId) {
            return;
          }
        }
      }
      children.c(child);
      child.parent = this;
    }

    /// <summary>
    /// Returns the first child whose name matches, or null when nothing matches or no child was
    /// ever added.
    /// </summary>
    internal MibNode FindChild(ipn61i childName) {
      if (children != null) {
        for (int index=0; index < children.a(); index++) {
          MibNode child = (MibNode)children.b(index);
          if (child.name.c(ipn61i.a(childName))) {
            return child;
          }
        }
      }
      return null;
    }

    internal MibNode FindChild(int childSubId) {
      if (children != null) {
        for (int index=0; index < children.a(); index++) {
          MibNode child = (MibNode)children.b(index);
          if (child.subId == childSubId) {
            return child;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Example: a parentless node with subId 1, its child with 3 and a grandchild with 6 gives
    /// "1.3.6" for the grandchild; the top ancestor contributes only its subId, never its rootOid.
    /// </summary>
    public ipn61i GetOid() {
      if (parent == null && rootOid != null) {
        return rootOid;
      }
      ipn61d buffer = new ipn61d();
      AppendOid(buffer, this);
      return buffer.b();
    }

    /// <summary>
    /// Recurses up to the top ancestor first so sub-identifiers come out from the root downward,
    /// with a dot before each one except the first.
    /// </summary>
    private void AppendOid(ipn61d buffer, MibNode node) {
      if (node.parent != null) {
        AppendOid(buffer, node.parent);
        buffer.a('.');
      }
      buffer.a((object)node.subId);
    }

    /// <summary>
    /// Stored descriptionText takes precedence over the file offset.
    /// </summary>
    internal ipn61i GetDescription() {
      if (descriptionText != null) {
        return ipn61h.c(descriptionText);
      }
      if (descriptionOffset == -1) {
        return ipn61ae.d;
      }
      j2cs.ipn61b reader = null;
      ipn61d buffer = new ipn61d();
      try {
        // The offset must point at the description's quoted string, because the single NextToken
        // call returns that string's text without the quotes.
        reader = new j2cs.ipn61l(ipn61i.a((ipn61i) sourceFiles.b(0)));
        reader.a(descriptionOffset);
        MibTokenizer tokenizer = new MibTokenizer(reader);
        tokenizer.NextToken(buffer);
      }
      catch (System.IO.IOException) {
      }
      // An IOException while opening or reading is ignored, so the caller gets whatever was read,
      // possibly empty text; reader.e() is still called on any reader that was created.
      if (reader != null) {
        try {
          reader.e();
        }
        catch (System.IO.IOException) {
        }
      }
      return ipn61h.c(buffer.b());
    }
  }
}
