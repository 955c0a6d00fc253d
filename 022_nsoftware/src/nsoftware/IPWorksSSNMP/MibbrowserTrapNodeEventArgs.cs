/*
 * Read-only event data for one trap definition, filled through internal fields inside the assembly
 * and exposed only through getters, so handlers cannot alter it.
 */
using System;
namespace nsoftware.IPWorksSSNMP {
    public class MibbrowserTrapNodeEventArgs : EventArgs {
        internal string Charset = null;
		internal string _TrapName = null;
		public string TrapName { get { return _TrapName; } }

		/// <summary>
		/// The only numeric value, which stays 0 unless the assembly sets it, while the string
		/// fields stay null.
		/// </summary>
		internal int _SpecificTrap = 0;
		public int SpecificTrap { get { return _SpecificTrap; } }

		internal string _TrapEnterprise = null;
		public string TrapEnterprise { get { return _TrapEnterprise; } }

		internal string _TrapVariables = null;
		public string TrapVariables { get { return _TrapVariables; } }

		internal string _TrapDescription = null;
		public string TrapDescription { get { return _TrapDescription; } }

		internal string _TrapReferences = null;
		public string TrapReferences { get { return _TrapReferences; } }

		internal string _TrapModuleName = null;
		public string TrapModuleName { get { return _TrapModuleName; } }

		internal string _TrapFileName = null;
		public string TrapFileName { get { return _TrapFileName; } }

        public MibbrowserTrapNodeEventArgs() : base() { }
    }
}
