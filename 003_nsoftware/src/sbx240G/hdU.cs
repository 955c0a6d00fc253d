/*
 * Typed list of OCSP responses (hdT items) for the YE base, shaped like the CRL list. Fx and Fs
 * create the list and its items, S and c fetch an item by index, and Y returns the first index
 * whose wrapped response EqualsTo the given one, or -1 for null or no match.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBOCSPClient;
using sbms = sbx240G.hhS;
using SBUtils;
namespace sbx240G
{
	[YG("OCSPResponseList", "OCSPResponse")]
	public class hdU : YE
	{
		override public YE Fx()
		{
			return new hdU();
		}
		override public Yb Fs()
		{
			return new hdT();
		}
		public hdT S(int index)
		{
			return Q(index) as hdT;
		}
		public int Y(TElOCSPResponse response)
		{
			int result = -1;
			if (response == null)
			{
				return result;
			}
			int last = this.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					// Compares against aa_, the TElOCSPResponse held by each hdT item.
					if (response.EqualsTo(S(index).aa_))
					{
						result = index;
						break;
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}
		public hdU()
		{
		}
		override public void Ft()
		{
			base.Ft();
		}
		override public void Rx(YE source)
		{
			if (!(source is hdU))
			{
				YF.i();
			}
			base.Rx(source);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdT c(int index)
		{
			return S(index);
		}
	}
}
