/*
 * Read-only event data for one node, its values held in internal fields that code in the assembly
 * fills and exposed through getters with no setters, so handlers can read but not change them.
 */
using System;
namespace nsoftware.IPWorksSSNMP {
    public class MibbrowserMibNodeEventArgs : EventArgs {
        internal string Charset = null;
		internal string _NodeLabel = null;
		public string NodeLabel { get { return _NodeLabel; } }

		internal string _NodeOid = null;
		public string NodeOid { get { return _NodeOid; } }

		/// <summary>
		/// Type and syntax each come as a number and as a string in paired properties; the numbers
		/// stay 0 and the strings null until set.
		/// </summary>
		internal int _NodeType = 0;
		public int NodeType { get { return _NodeType; } }

		internal string _NodeTypeString = null;
		public string NodeTypeString { get { return _NodeTypeString; } }

		internal int _NodeSyntax = 0;
		public int NodeSyntax { get { return _NodeSyntax; } }

		internal string _NodeSyntaxString = null;
		public string NodeSyntaxString { get { return _NodeSyntaxString; } }

		/// <summary>
		/// Access is given only as a number and stays 0 until set.
		/// </summary>
		internal int _NodeAccess = 0;
		public int NodeAccess { get { return _NodeAccess; } }

		internal string _NodeIndex = null;
		public string NodeIndex { get { return _NodeIndex; } }

		internal string _NodeParentName = null;
		public string NodeParentName { get { return _NodeParentName; } }

		internal string _NodeDescription = null;
		public string NodeDescription { get { return _NodeDescription; } }

		internal string _NodeModuleName = null;
		public string NodeModuleName { get { return _NodeModuleName; } }

		internal string _NodeFileName = null;
		public string NodeFileName { get { return _NodeFileName; } }

        public MibbrowserMibNodeEventArgs() : base() { }
    }
}
