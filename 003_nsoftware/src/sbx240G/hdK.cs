/*
 * Typed list of CRL entries (hdo items) for the YE base. Fx and Fs create the list and its items,
 * n and P return an item by index, and A finds a CRL by calling Equals against each item's z_,
 * returning the first index or -1.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using sbms = sbx240G.hhS;
using SBX509;
using SBUtils;
namespace sbx240G
{
	[YG("CRLList", "CRL")]
	public class hdK : YE
	{
		override public YE Fx()
		{
			return new hdK();
		}
		override public Yb Fs()
		{
			return new hdo();
		}
		/// <summary>
		/// Uses as, so an item of another type yields null rather than a cast error.
		/// </summary>
		public hdo n(int index)
		{
			return Q(index) as hdo;
		}
		public int A(SBCRL.TElAbstractCRL crl)
		{
			int result = -1;
			if (crl == null)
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
					if (crl.Equals(n(index).z_))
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
		public hdK()
		{
		}
		override public void Ft()
		{
			base.Ft();
		}
		override public void Rx(YE source)
		{
			if (!(source is hdK))
			{
				YF.i();
			}
			base.Rx(source);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdo P(int index)
		{
			return n(index);
		}
	}
}
