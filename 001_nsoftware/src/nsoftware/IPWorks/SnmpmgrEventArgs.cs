using System;

namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>The base class for SnmpmgrEventArgs classes.</summary>
	public abstract class SnmpmgrEventArgs : System.EventArgs {
    }
}
