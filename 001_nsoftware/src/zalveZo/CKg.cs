using System;

namespace zalveZo {
internal sealed class CKg : Cph {

	public bool If(Cpp item, string fileName)
	{
		// Ordinal, case-sensitive suffix check: "a.queued" matches but "a.QUEUED" does not.
		return fileName.EndsWith(".queued", System.StringComparison.Ordinal);
	}
}
}
