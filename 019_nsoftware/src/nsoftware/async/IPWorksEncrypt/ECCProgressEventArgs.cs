/*
 * Reports progress as bytes processed and a percentage, both set within the assembly and read-only
 * outside.
 */
using System;

namespace nsoftware.async.IPWorksEncrypt {
public class ECCProgressEventArgs : EventArgs {
	internal string Charset = null;

	internal long _BytesProcessed = 0;
	public long BytesProcessed {
		get { return _BytesProcessed; }
	}

	internal int _PercentProcessed = 0;
	public int PercentProcessed {
		get { return _PercentProcessed; }
	}

}
}
