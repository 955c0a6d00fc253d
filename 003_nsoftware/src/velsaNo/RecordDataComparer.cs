using System.Collections;
using SBDNSSECTypes;

namespace velsaNo
{
	internal sealed class RecordDataComparer : IComparer
	{
		/// <summary>
		/// Compares the Data bytes of two DNS resource records in order, treating null Data as
		/// empty. At the first differing byte the smaller one sorts first.
		/// </summary>
		public int Compare(object a, object b)
		{
			int Result = 0;
			TElDNSResourceRecord l =  a as TElDNSResourceRecord;
			TElDNSResourceRecord r =  b as TElDNSResourceRecord;
			
			int llen; int rlen;
			
			llen = l.Data == null ? 0 : l.Data.Length;
			rlen = r.Data == null ? 0: r.Data.Length;
			int j = 0;
			while (j < llen && j < rlen) 
			{
				if (l.Data[j] < r.Data[j]) 
				{
					Result = -1;
					return Result;
				}
				if (l.Data[j] > r.Data[j]) 
				{
					Result = 1;
					return Result;
				}
				j++;
			}
			// If all shared bytes match, the shorter data sorts first. For example {1,2} against
			// {1,2,3} gives -1, and equal data gives 0.
			if (j == llen && j < rlen) Result = -1; else
			if (j == rlen && j < llen) Result = 1;
			l = null;
			r = null;
			return Result;
		}
	}
}
