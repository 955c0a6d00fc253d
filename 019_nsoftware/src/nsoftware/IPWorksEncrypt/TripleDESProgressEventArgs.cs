/*
 * Read-only TripleDES progress data: bytes and percent processed, filled through internal fields
 * inside the assembly.
 */
using System;
namespace nsoftware.IPWorksEncrypt {
public class TripleDESProgressEventArgs : EventArgs
{
	public long BytesProcessed {
		get{ 
		return _BytesProcessed;
		}
	}
	public int PercentProcessed {
		get{ 
		return _PercentProcessed;
		}
	}

  internal string Charset = null;

	internal long _BytesProcessed = 0;
	internal int _PercentProcessed = 0;
}
}
