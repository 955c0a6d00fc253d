/*
 * Orders resource records by their Data byte arrays, compared byte by byte. The first differing
 * byte decides the order. When one array is a prefix of the other, the shorter sorts first, and
 * equal data gives 0.
 */
using System.Collections;
using SBUtils;
using SBDNSSECTypes;
using SBDNS;
using SBDNSSECUtils;
using SBDateUtils;
using SBDNSCommon;
using SBDNSMessages;
using SBDNSQueries;
using SBDNSTypes;
using SBDNSUtils;

namespace SBDNSSECTypes
{
internal class TElDNSResourceRecordComparer : System.Collections.IComparer
{
	public int Compare(object Item1, object Item2)
	{
		TElDNSResourceRecord
			Rec1, 
			Rec2;
		int
			i, 
			N1, 
			N2, 
			Result = 0;

		Rec1 = (Item1 as TElDNSResourceRecord);
		Rec2 = (Item2 as TElDNSResourceRecord);

		N1 = SBUtils.Unit.GetArrayLength(Rec1.Data);
		N2 = SBUtils.Unit.GetArrayLength(Rec2.Data);
		i = 0;
		while((i < N1) && (i < N2))
		{
			if (Rec1.Data[i] < Rec2.Data[i])
			{
				Result = -1;
				return Result;
			}
			else if(Rec1.Data[i] > Rec2.Data[i])
			{
				Result = 1;
				return Result;
			}
			i++;
		}
		// Reached only when all shared bytes match. Example: {1,2} against {1,2,3} leaves
		// i=2=N1<N2, giving -1.
		if ((i == N1) && (i < N2)) 
		{
			Result = -1;
		} 
		else if ((i == N2) && (i < N1)) 
		{
			Result = 1;
		}

		Rec1 = null;
		Rec2 = null;
		return Result;
	}
}
}
