namespace nsoftware.IPWorksSSNMP {
	using System;
	using System.ComponentModel;

	/// <summary>
	///  The details of an error that occurred while loading or parsing MIB modules.
	///</summary>
	public class MibbrowserErrorEventArgs : System.EventArgs {

		/// <summary>
		/// Set from the loader on every event. The Description getter returns strings as given and
		/// does not use it.
		/// </summary>
		internal string Charset = null;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		/// <summary>
		/// -1 marks an exception thrown by an application event handler, not a parse error.
		/// </summary>
		internal int _ErrorCode = 0;

		public string Description {
			get {
				return _Description;
			}
		}
		internal string _Description = null;

	}

	/// <summary>
	///  When loading a module that relies on other modules an exception will be thrown
	///  if such modules are not loaded into the component. This event carries the list of
	///  symbols imported from other modules and the names of the modules that are
	///  expected to be loaded before loading this module.
	///</summary>
	public class MibbrowserImportSymbolsEventArgs : System.EventArgs {

		internal string Charset = null;

		public string Symbols {
			get {
				return _Symbols;
			}
		}
		/// <summary>
		/// A list of symbols packed into one string. Its separator is set by the loader.
		/// </summary>
		internal string _Symbols = null;

		public string ModuleName {
			get {
				return _ModuleName;
			}
		}
		internal string _ModuleName = null;

	}

	/// <summary>
	///  This event fires once for every child or successor of the currently selected node
	///  when ListChildren or ListSuccessors are invoked.
	///</summary>
	public class MibbrowserMibNodeEventArgs : System.EventArgs {

		internal string Charset = null;

		public string NodeLabel {
			get {
				return _NodeLabel;
			}
		}
		internal string _NodeLabel = null;

		public string NodeOid {
			get {
				return _NodeOid;
			}
		}
		internal string _NodeOid = null;

		public int NodeType {
			get {
				return _NodeType;
			}
		}
		/// <summary>
		/// Raw integer code. Cast it to MibbrowserNodeTypes to match the NodeType property.
		/// </summary>
		internal int _NodeType = 0;

		public string NodeTypeString {
			get {
				return _NodeTypeString;
			}
		}
		internal string _NodeTypeString = null;

		public int NodeSyntax {
			get {
				return _NodeSyntax;
			}
		}
		internal int _NodeSyntax = 0;

		public string NodeSyntaxString {
			get {
				return _NodeSyntaxString;
			}
		}
		internal string _NodeSyntaxString = null;

		public int NodeAccess {
			get {
				return _NodeAccess;
			}
		}
		/// <summary>
		/// Raw integer code, using the same numbering as MibbrowserNodeAccess.
		/// </summary>
		internal int _NodeAccess = 0;

		public string NodeIndex {
			get {
				return _NodeIndex;
			}
		}
		internal string _NodeIndex = null;

		public string NodeParentName {
			get {
				return _NodeParentName;
			}
		}
		internal string _NodeParentName = null;

		public string NodeDescription {
			get {
				return _NodeDescription;
			}
		}
		internal string _NodeDescription = null;

		public string NodeModuleName {
			get {
				return _NodeModuleName;
			}
		}
		internal string _NodeModuleName = null;

		public string NodeFileName {
			get {
				return _NodeFileName;
			}
		}
		internal string _NodeFileName = null;

	}

	/// <summary>
	///  This event fires once for every trap declared in a MIB module when ListTraps is invoked.
	///</summary>
	public class MibbrowserTrapNodeEventArgs : System.EventArgs {

		internal string Charset = null;

		public string TrapName {
			get {
				return _TrapName;
			}
		}
		internal string _TrapName = null;

		public int SpecificTrap {
			get {
				return _SpecificTrap;
			}
		}
		/// <summary>
		/// Zero unless the loader supplies a value.
		/// </summary>
		internal int _SpecificTrap = 0;

		public string TrapEnterprise {
			get {
				return _TrapEnterprise;
			}
		}
		internal string _TrapEnterprise = null;

		public string TrapVariables {
			get {
				return _TrapVariables;
			}
		}
		internal string _TrapVariables = null;

		public string TrapDescription {
			get {
				return _TrapDescription;
			}
		}
		internal string _TrapDescription = null;

		public string TrapReferences {
			get {
				return _TrapReferences;
			}
		}
		internal string _TrapReferences = null;

		public string TrapModuleName {
			get {
				return _TrapModuleName;
			}
		}
		internal string _TrapModuleName = null;

		public string TrapFileName {
			get {
				return _TrapFileName;
			}
		}
		internal string _TrapFileName = null;

	}
}
