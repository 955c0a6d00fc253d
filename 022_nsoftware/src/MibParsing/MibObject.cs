/*
 * Models one node of an OID tree: Number is its last arc, and Parent and Children link the tree.
 * AddChild keeps the enabled flag and the dotted FullName consistent down each new subtree.
 * GetDottedName walks up the parents to build the numeric OID. LoadContent fetches text either
 * from Source or by rescanning one token at FileOffset in the first recorded file. IsLeaf,
 * IsTableEntry and IsScalar classify nodes from Access and the parent's Index.
 */
using System;

namespace MibParsing
{
    internal class MibObject
	{
        internal string Label;	// ASN.1 Label
        internal ObjectDeclaration Declaration = null; // information about the node
        internal int Number;	// last part of the OID
        internal MibObject Parent; // parent in tree
        internal NodeList Children; // sub elements in tree
        internal string Source;

        internal string Comment = "";
        internal string Name = "";
        internal string FullName = "";
        internal NodeList SearchPaths = new NodeList();
        internal NodeList ModuleNames = new NodeList();

        internal long FileOffset = -1;
        internal int Kind = 6;
        internal string Access = "";
        internal string Hint = "";
        internal int Order = 0;
        internal int Increment = 1;
        internal string Index = "";
        internal bool IsResolved = false;

        internal bool IsEnabled = false;

        /// <summary>
        /// Records the lexer's module name and file path when a lexer is given; with null, both
        /// lists stay empty.
        /// </summary>
        private MibObject(MibLexer lexer, string name)
        {
            Name = name;
            if (lexer != null)
            {
                ModuleNames.v(lexer.ModuleName);
                SearchPaths.v(lexer.GetFullName());
            }
        }

        internal MibObject(MibLexer lexer, string name, string label, int number)
            : this(lexer, name)
        {
            Label = label;
            Number = number;
            // Only an unlabelled node starts with FullName equal to its name; a labelled one keeps
            // "" until a parent's SetFullName fills it in.
            if (label == null || label.Length == 0)
            {
                FullName = name;
            }
        }

        internal MibObject(MibLexer lexer, string name, int increment)
            : this(lexer, name)
        {
            Increment = increment;
        }

        internal void AddChild(MibObject child)
        {
            if (Children == null)
            {
                Children = new NodeList();
            }
            else
            {
                for (int index = 0; index < Children.P(); index++)
                {
                    MibObject node = (MibObject)Children.I(index);
                    // A second child with the same Number is dropped and left unattached, so the
                    // first one is kept.
                    if (node.Number == child.Number) // if child already exists return.
                    {
                        return;
                    }
                }
            }
            Children.v(child);
            child.Parent = this;
            // The new child and its subtree take this node's enabled flag and FullName prefix; for
            // example, parent "iso.org" plus child "dod" gives "iso.org.dod".
            child.SetEnabled(IsEnabled);
            child.SetFullName(FullName);
        }

        internal MibObject FindChildByName(string name)
        {
            if (Children == null) return null;
            for (int index = 0; index < Children.P(); index++)
            {
                MibObject node = (MibObject)Children.I(index);
                if (node.Name.Equals(name))
                {
                    return node;
                }
            }
            return null;
        }

        internal MibObject FindChildByNumber(int number)
        {
            if (Children == null) return null;
            for (int index = 0; index < Children.P(); index++)
            {
                MibObject node = (MibObject)Children.I(index);
                if (node.Number == number)
                {
                    return node;
                }
            }
            return null;
        }

        internal void SetName(string name)
        {
            Name = name;
            if (Children == null) return;
            for (int index = 0; index < Children.P(); index++)
            {
                MibObject node = (MibObject)Children.I(index);
                // Renaming sets each direct child's Label but recomputes no FullName.
                node.Label = name;
            }
        }

        internal void SetFullName(string parentName)
        {
            // An empty parent name leaves the whole subtree unchanged; otherwise every
            // descendant's FullName is rebuilt.
            if (parentName != null && parentName.Length > 0)
            {
                FullName = parentName + "." + Name; 
                if (Children == null) return;
                for (int index = 0; index < Children.P(); index++)
                {
                    MibObject node = (MibObject)Children.I(index);
                    node.SetFullName(FullName);
                }
            }
        }

        public void SetEnabled(bool enabled)
        {
            // Returning when the flag already matches also stops the recursion, so descendants of
            // such a node are not visited.
            if (IsEnabled == enabled) return;
            
            IsEnabled = enabled;
            if (Children != null)
            {
                for (int index = 0; index < Children.P(); index++)
                {
                    ((MibObject)Children.I(index)).SetEnabled(enabled);
                }
            }
        }

        public string GetRootName()
        {
            if (Parent != null)
            {
                return Parent.Name;
            }
            return Label;
        }

        public string GetDottedName()
        {
            // A root with a label is named by that label; every other node gets its numeric path.
            if (Parent == null && Label != null && Label.Length > 0)
            {
                return Label;
            }

            TextBuffer buffer = new TextBuffer();
            AppendPath(buffer, this);	// get the string in string buffer
            return buffer.ToText(); // convert to string 
        }

        private void AppendPath(TextBuffer buffer, MibObject node)
        {
            if (node.Parent != null)
            {
                // Ancestors are written first, so for iso(1) > org(3) > dod(6) the buffer grows
                // "1", "1.3", "1.3.6"; the root's Number is included here.
                this.AppendPath(buffer, node.Parent); // recursively go there
                if (buffer.Length() > 0) // don't add '.' to beginning of StringBuffer
                {
                    buffer.Append('.');
                }
            }
            // A node whose Name is empty adds no number.
            if (node.Name.Length > 0)
            {
                buffer.Append((object)node.Number);
            }
        }

        internal string LoadContent()
        {

            // Source takes precedence over the file, and a node with neither Source nor a
            // FileOffset yields "".
            if (Source != null)
            {
                return SnmpCodec.x(Source);
            }

            if (FileOffset == -1) return "";

            IMibSource input = null;
            TextBuffer buffer = new TextBuffer();

            try
            {
                // Reopens the first recorded path and scans a single token from the stored offset
                // with a fresh lexer; an IOException leaves buffer partly filled or empty.
                input = new ReadOnlyFileStream((String)SearchPaths.I(0));
                input.e(FileOffset); // set offset to where the content starts
                MibLexer lexer = new MibLexer(input);
                lexer.ScanToken(buffer); // get the string in string buffer
            }
            catch (System.IO.IOException)
            {
            }
            // j() runs on any input that was opened, whether or not scanning succeeded, and its
            // own IOException is ignored as well.
            if (input != null)
            {
                try
                {
                    input.j();
                }
                catch (System.IO.IOException)
                {
                }
            }
            return SnmpCodec.x(buffer.ToText()); // convert to string 
        }

        public bool IsLeaf()
        {
            // A leaf has no children and a non-empty Access.
            return ((Children == null || Children.P() == 0) && Access != null && Access.Length > 0);
        }

        public bool IsTableEntry()
        {
            // Leaves under a parent with a non-empty Index are table entries; all other leaves are
            // scalars.
            return (IsLeaf() && (Parent != null && Parent.Index != null && Parent.Index.Length > 0));
        }

        public bool IsScalar()
        {
            return (IsLeaf() && !IsTableEntry());
        }
	} // class
} // MibParsing
