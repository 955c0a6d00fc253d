/*
 * Passes a loop's name to handlers read-only; it stays null until code in the assembly sets it.
 */
using System;

namespace nsoftware.InEDI {
	public class EdireaderStartLoopEventArgs : EventArgs {
		internal string Charset = null;
		internal string _Name = null;
		public string Name {
			get { return _Name; }
		}

		public EdireaderStartLoopEventArgs() {

		}

	}
}
