/*
 * Read-only event data holding a module name and its symbols string; the internal fields are
 * written inside the assembly, and handlers can only read them.
 */
using System;
namespace nsoftware.IPWorksSSNMP {
    public class MibbrowserImportSymbolsEventArgs : EventArgs {
        internal string Charset = null;
		internal string _Symbols = null;
		public string Symbols { get { return _Symbols; } }

		internal string _ModuleName = null;
		public string ModuleName { get { return _ModuleName; } }

        public MibbrowserImportSymbolsEventArgs() : base() { }
    }
}
