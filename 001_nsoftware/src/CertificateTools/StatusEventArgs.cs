using System;

namespace CertificateTools {
/// <summary>
/// Event data with a numeric Code and a Handled flag that a handler can set.
/// </summary>
internal class StatusEventArgs : EventArgs {
	public int Code;
	public bool Handled;

	public StatusEventArgs() {}
} // StatusEventArgs
} // end of namespace CertificateTools
