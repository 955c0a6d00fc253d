/*
 * Nodes of a MIB object tree, each placed under its parent by a numeric sub-identifier. A node may
 * first know its parent only by ParentName; AddChild later links it through Parent and Children.
 * AddChild pushes the hidden flag and the dotted FullName down the new subtree. GetOid climbs to
 * the root to build the numeric path. GetDescription returns stored text or rereads it from the
 * node's first source file at a saved offset, using a fresh MibTokenizer.
 */
using System;
using System.IO;
using TextBuffer = nsoftware.core.j2cs.ipn80d;
using CharReader = nsoftware.core.j2cs.ipn80l;
using ObjectList = nsoftware.core.j2cs.ipn80b;
using FileCharReader = nsoftware.core.j2cs.ipn80c;
namespace nsoftware.core
{
    internal class MibNode {
        /// <summary>
        /// Records the tokenizer's module and path. With a null tokenizer, Files stays empty, so
        /// GetDescription has no Files[0] to reopen.
        /// </summary>
        private MibNode(MibTokenizer tokenizer, string name) {
            this.Name = name;
            if (tokenizer != null) {
                this.Modules.a(tokenizer.ModuleName);
                this.Files.a(tokenizer.GetPath());
            }
        }

        /// <summary>
        /// Parent stays null until AddChild links the node. A node with no parent name is a root,
        /// so its FullName is its own name. Otherwise FullName waits for SetParentPath.
        /// </summary>
        internal MibNode(MibTokenizer tokenizer, string name, string parentName, int subId) : this(tokenizer, name) {
            this.ParentName = parentName;
            this.SubId = subId;
            if (parentName == null || parentName.Length == 0) {
                this.FullName = name;
            }
        }

        internal MibNode(MibTokenizer tokenizer, string name, int nodeType) : this(tokenizer, name) {
            this.NodeType = nodeType;
        }

        /// <summary>
        /// Siblings are keyed by SubId. If a child with the same SubId already exists, the new
        /// child is not added and gets no Parent. An added child inherits this node's hidden flag,
        /// and its FullName and its descendants' names are rebuilt from this node's FullName.
        /// </summary>
        internal void AddChild(MibNode child) {
            // A fresh list has nothing to compare, so the duplicate scan runs only when the list
            // already exists.
            if (this.Children == null) {
                this.Children = new ObjectList();
            }
            else {
                for (int i = 0; i < this.Children.a(); i++) {
                    MibNode node = (MibNode)this.Children.a(i);
                    if (node.SubId == child.SubId) {
                        return;
                    }
                }
            }

            this.Children.a(child);
            child.Parent = this;
            child.SetHidden(this.Hidden);
            child.SetParentPath(this.FullName);
        }

        /// <summary>
        /// Linear scan that returns the first child whose name matches exactly, or null.
        /// </summary>
        internal MibNode FindChild(string name) {
            if (this.Children == null) {
                return null;
            }

            for (int i = 0; i < this.Children.a(); i++) {
                MibNode node = (MibNode)this.Children.a(i);
                if (node.Name.Equals(name)) {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear scan on sub-identifier; AddChild keeps these unique among siblings.
        /// </summary>
        internal MibNode FindChild(int subId) {
            if (this.Children == null) {
                return null;
            }

            for (int i = 0; i < this.Children.a(); i++) {
                MibNode node = (MibNode)this.Children.a(i);
                if (node.SubId == subId) {
                    return node;
                }
            }

            return null;
        }

        /// <summary>
        /// Updates ParentName on direct children only. FullName here and below is not recomputed.
        /// </summary>
        internal void SetName(string name) {
            this.Name = name;
            if (this.Children == null) {
                return;
            }

            for (int i = 0; i < this.Children.a(); i++) {
                MibNode node = (MibNode)this.Children.a(i);
                node.ParentName = name;
            }
        }

        /// <summary>
        /// For parentPath "iso.org" and Name "dod", FullName becomes "iso.org.dod" and is passed to
        /// each descendant. A null or empty parentPath changes nothing.
        /// </summary>
        internal void SetParentPath(string parentPath) {
            if (parentPath != null && parentPath.Length > 0) {
                this.FullName = parentPath + "." + this.Name;
                if (this.Children == null) {
                    return;
                }

                for (int i = 0; i < this.Children.a(); i++) {
                    MibNode node = (MibNode)this.Children.a(i);
                    node.SetParentPath(this.FullName);
                }
            }
        }

        public void SetHidden(bool hidden) {
            // Returning when the flag already matches stops the recursion at subtrees that already
            // agree.
            if (this.Hidden == hidden) {
                return;
            }

            this.Hidden = hidden;
            if (this.Children != null) {
                for (int i = 0; i < this.Children.a(); i++) {
                    ((MibNode)this.Children.a(i)).SetHidden(hidden);
                }
            }
        }

        /// <summary>
        /// Prefers the linked parent's current name and falls back to the name given at
        /// construction.
        /// </summary>
        public string GetParentName() {
            if (this.Parent != null) {
                return this.Parent.Name;
            }

            return this.ParentName;
        }

        public string GetOid() {
            // An unlinked node that has a parent name returns that name instead of a numeric path.
            if (this.Parent == null && this.ParentName != null && this.ParentName.Length > 0) {
                return this.ParentName;
            }

            TextBuffer buffer = new TextBuffer();
            this.AppendOid(buffer, this);
            return buffer.a();
        }

        /// <summary>
        /// Recurses to the root first, so sub-ids come out root-first. A node with an empty name
        /// adds no number. For iso(1), org(3), dod(6), AppendOid on dod yields "1.3.6". The dot is
        /// added only after text exists, so a nameless root leaves no leading dot.
        /// </summary>
        private void AppendOid(TextBuffer buffer, MibNode node) {
            if (node.Parent != null) {
                this.AppendOid(buffer, node.Parent);
                if (buffer.b() > 0) {
                    buffer.a('.');
                }
            }

            if (node.Name.Length > 0) {
                buffer.a((object)node.SubId);
            }
        }

        internal string GetDescription() {
            // Stored text wins. Both return paths pass through ipn80m.e.
            if (this.Description != null) {
                return ipn80m.e(this.Description);
            }

            // An offset of -1 means nothing can be reread, so ipn80bf.d is returned.
            if (this.DescriptionOffset == -1L) {
                return ipn80bf.d;
            }

            CharReader reader = null;
            TextBuffer buffer = new TextBuffer();
            try {
                reader = new FileCharReader((string)this.Files.a(0));
                reader.t(this.DescriptionOffset);
                // A new tokenizer starts with LastChar ' ', so reading begins at the offset. A
                // quoted description comes back without its quotes.
                new MibTokenizer(reader).NextToken(buffer);
            }
            catch (IOException) {
            }

            if (reader != null) {
                try {
                    reader.av();
                }
                catch (IOException) {
                }
            }

            return ipn80m.e(buffer.a());
        }

        internal string TypeName = ipn80bf.d;

        internal string Name = ipn80bf.d;

        internal string FullName = ipn80bf.d;

        internal ObjectList Files = new ObjectList();

        internal ObjectList Modules = new ObjectList();

        /// <summary>
        /// -1 unless an offset for the description text was recorded.
        /// </summary>
        internal long DescriptionOffset = -1L;

        internal int Access = 6;

        internal string Units = ipn80bf.d;

        internal string Reference = ipn80bf.d;

        /// <summary>
        /// Parent name as given at construction, used until a Parent link exists.
        /// </summary>
        internal string ParentName;

        internal int Status = 0;

        internal int NodeType = 1;

        internal string DefaultValue = ipn80bf.d;

        internal MibSyntax Syntax;

        internal int SubId;

        internal MibNode Parent;

        /// <summary>
        /// Null until the first AddChild.
        /// </summary>
        internal ObjectList Children;

        internal bool Marked = false;

        internal bool Hidden = false;

        /// <summary>
        /// When set, GetDescription returns it instead of rereading the file.
        /// </summary>
        internal string Description;
    }
}
