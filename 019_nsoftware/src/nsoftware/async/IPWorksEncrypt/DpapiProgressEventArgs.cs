/*
 * Reports Dpapi progress as a byte count and a percentage; the assembly sets the fields and
 * callers read them.
 */
using System;

namespace nsoftware.@async.IPWorksEncrypt
{
	public class DpapiProgressEventArgs : EventArgs
	{
		internal string Charset = null;
		internal long _BytesProcessed = 0L;
		internal int _PercentProcessed = 0;
		
		public long BytesProcessed  {
			get { return _BytesProcessed; }
		}
		public int PercentProcessed  {
			get { return _PercentProcessed; }
		}
	}
}
