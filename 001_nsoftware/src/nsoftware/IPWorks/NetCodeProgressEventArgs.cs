/*
 * Carries a completion percentage to progress handlers, set only within this assembly.
 */
namespace nsoftware.IPWorks {
	using System;

	public class NetCodeProgressEventArgs : EventArgs {
		internal string Charset;
		internal int _PercentDone;

		public int PercentDone {
			get {
				return _PercentDone;
			}
		}
	}
}
