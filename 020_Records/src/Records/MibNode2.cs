/*
 * Builds a tree of nodes keyed under each parent by a numeric SubId, each node carrying names, its
 * module and the source file it came from. AddChild links a child, skips duplicate SubIds, and
 * pushes the hidden flag and the dotted qualified name down the subtree. GetFullPath walks up
 * through Parent to build the dotted number path. GetValue returns Text, or else rereads one token
 * from the recorded file at Offset using a new MibLexer. The HasValue checks classify leaves by
 * LeafValue and by the parent's Prefix.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO;
namespace Records {
    internal class MibNode2 {
        internal string ModuleName, Text, Alias  = "", Name  = "";
        internal string QualifiedName  = "", LeafValue  = "", Comment  = "";
        internal MibDefinition2 Definition;
        internal int SubId;
        internal MibNode2 Parent;
        internal ObjectList2 Children;
        internal ObjectList2 Sources  = new ObjectList2(), Modules  = new ObjectList2();
        /// <summary>
        /// An Offset of -1 means no position was recorded, so GetValue returns "" unless Text is
        /// set.
        /// </summary>
        internal long Offset  = -1;
        internal int Width  = 6, Flags  = 0, Depth  = 1;
        internal string Prefix  = "";
        internal bool IsExported  = false, IsHidden  = false;
        /// <summary>
        /// Records the lexer's module and full file path; Sources[0] is the file that GetValue
        /// reopens.
        /// </summary>
        private MibNode2(MibLexer lexer, string name) {
            Name = name;
            if (lexer != null) {
                Modules.Add(lexer.ModuleName);
                Sources.Add(lexer.GetAllComments());
            }
        }
        internal MibNode2(MibLexer lexer, string name, string moduleName, int subId) : this(lexer, name) {
            ModuleName = moduleName;
            SubId = subId;
            // With no module name, the qualified name is the node's own name. Otherwise it stays
            // "" until AssignQualifiedName runs.
            if (moduleName == null || moduleName.Length == 0) {
                QualifiedName = name;
            }
        }
        internal MibNode2(MibLexer lexer, string name, int depth) : this(lexer, name) {
            Depth = depth;
        }
        /// <summary>
        /// A child whose SubId is already present is ignored and gets no Parent. Otherwise the
        /// child takes this node's hidden flag and a qualified name built from this node's.
        /// </summary>
        internal void AddChild(MibNode2 child) {
            if (Children == null) {
                Children = new ObjectList2();
            } else {
                int index;
                for (index = 0; index < Children.Count; index++) {
                    MibNode2 existing;
                    existing = (MibNode2)Children[index];
                    if (existing.SubId == child.SubId) {
                        return ;
                    }
                }
            }
            Children.Add(child);
            child.Parent = this;
            child.SetHidden(IsHidden);
            child.AssignQualifiedName(QualifiedName);
        }
        internal MibNode2 FindChildByName(string name) {
            if (Children == null) return null;
            {
                int index;
                for (index = 0; index < Children.Count; index++) {
                    MibNode2 child;
                    child = (MibNode2)Children[index];
                    if (child.Name.Equals(name)) {
                        return child;
                    }
                }
                return null;
            }
        }
        internal MibNode2 FindChildById(int id) {
            if (Children == null) return null;
            {
                int index;
                for (index = 0; index < Children.Count; index++) {
                    MibNode2 child;
                    child = (MibNode2)Children[index];
                    if (child.SubId == id) {
                        return child;
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Each direct child's ModuleName becomes the new name, which matches GetModuleName
        /// reporting Parent.Name for a child.
        /// </summary>
        internal void SetName(string name) {
            int index;
            Name = name;
            if (Children == null) return;
            for (index = 0; index < Children.Count; index++) {
                MibNode2 child;
                child = (MibNode2)Children[index];
                child.ModuleName = name;
            }
        }
        /// <summary>
        /// Renames the whole subtree with dotted names; for example, "iso.org" plus Name "dod"
        /// gives "iso.org.dod". A null or empty parentName leaves the subtree unchanged.
        /// </summary>
        internal void AssignQualifiedName(string parentName) {
            int index;
            if (parentName != null && parentName.Length > 0) {
                QualifiedName = parentName + "." + Name;
                if (Children == null) return;
                for (index = 0; index < Children.Count; index++) {
                    MibNode2 child;
                    child = (MibNode2)Children[index];
                    child.AssignQualifiedName(QualifiedName);
                }
            }
        }
        public void SetHidden(bool hidden) {
            int index;
            // Returning when the flag already matches also skips this node's subtree.
            if (IsHidden == hidden) return;
            IsHidden = hidden;
            if (Children != null) {
                for (index = 0; index < Children.Count; index++) {
                    ((MibNode2)Children[index]).SetHidden(hidden);
                }
            }
        }
        public string GetModuleName() {
            if (Parent != null) return Parent.Name;
            return ModuleName;
        }
        /// <summary>
        /// A root with a module name returns that name. Otherwise the result is the dotted SubIds
        /// from the root down; for example, SubIds 1, 3 and 6 give "1.3.6".
        /// </summary>
        public string GetFullPath() {
            MibNode2 node;
            node = this;
            if (Parent == null && ModuleName != null && ModuleName.Length > 0) {
                return ModuleName;
            } else {
                OidBuilder builder;
                builder = new OidBuilder();
                this.AppendPath(builder, node);
                return builder.GetText();
            }
        }
        private void AppendPath(OidBuilder builder, MibNode2 node) {
            if (node.Parent != null) {
                this.AppendPath(builder, node.Parent);
                if (builder.GetLength() > 0) {
                    builder.Append('.');
                }
            }
            // A node with an empty Name adds no number, so an unnamed root leaves no leading dot.
            if (node.Name.Length > 0) {
                builder.Append((object)node.SubId);
            }
        }
        /// <summary>
        /// Text takes priority over the file. Otherwise one token is scanned at Offset, so a quoted
        /// value comes back without its quotes. On a read failure, whatever was built is returned,
        /// possibly "".
        /// </summary>
        internal string GetValue() {
            if (Text != null) {
                return SnmpConvert.Intern(Text);
            } else if (Offset == -1) return "";
            {
                CharSource source;
                source = null;
                OidBuilder builder;
                builder = new OidBuilder();
                try {
                    source = new FileSource((string)this.Sources[0]);
                    source.SeekTo(this.Offset);
                    MibLexer lexer;
                    lexer = new MibLexer(source);
                    lexer.ScanToken(builder);
                }
                catch (IOException) {
                }
                if (source != null) {
                    try {
                        source.Close();
                    }
                    catch (IOException) {
                    }
                }
                return SnmpConvert.Intern(builder.GetText());
            }
        }
        /// <summary>
        /// True for a leaf with a non-empty LeafValue. HasPrefixedParent also requires the parent's
        /// Prefix to be set, and IsPlainValue requires it to be unset.
        /// </summary>
        public bool HasValue() {
            return (Children == null || Children.Count == 0) && LeafValue != null && LeafValue.Length > 0;
        }
        public bool HasPrefixedParent() {
            return HasValue() && (Parent != null && Parent.Prefix != null && Parent.Prefix.Length > 0);
        }
        public bool IsPlainValue() {
            return HasValue() && !HasPrefixedParent();
        }
    }
}
