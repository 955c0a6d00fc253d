/*
 * Gives handlers the transaction code and standard version for a schema lookup; both are read-only
 * and stay null until code in the assembly sets them.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderResolveSchemaEventArgs : EventArgs {
		internal string Charset = null;
		internal string _TransactionCode = null;
		public string TransactionCode {
			get { return _TransactionCode; }
		}
		internal string _StandardVersion = null;
		public string StandardVersion {
			get { return _StandardVersion; }
		}

		public EdireaderResolveSchemaEventArgs() {

		}

	}
}
