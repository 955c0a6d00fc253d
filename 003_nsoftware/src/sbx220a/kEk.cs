/*
 * A list of kEE pairs: oY gives the base list a new kEE as its element, and on gives it a new
 * empty list. C looks up a value by name and i(name, value) appends a new pair, so vD in kEp can
 * build and pass around parsed parameters.
 */
using System.Collections.Generic;
using SBUtils;
using SBConstants;
using sbx220a;
using SBArrayList;
using SBStrUtils;
using SBX509;
using SBSocket;
using SBPEM;
using SBSSLCommon;
using SBSSLServer;
using SBSSLClient;
using SBPKCS7;
namespace sbx220a
{
	[xb("CStringNameValuePairList", "CStringNameValuePair")]
	public class kEk : xq, System.Collections.IList
	{
		public override xq on()
		{
			return new kEk();
		}

		public override xH oY()
		{
			return new kEE();
		}

		public kEE R(int index)
		{
			return (kEE)this.M(index);
		}

		public kEk()
			: base()
		{
		}

		public override void oI()
		{
			base.oI();
		}

		/// <summary>
		/// Scans from the start and stops at the first name match, so with duplicate names the
		/// earliest pair wins; if nothing matches the result is an empty string, not null.
		/// </summary>
		public string C(string name)
		{
			string result = "";
			int count = this.Count;
			for (int index = 0; index < count; index++)
			{
				if (SBStrUtils.__Global.StringEquals(this.R(index).M(), name, true))
				{
					result = this.R(index).L();
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Wraps the arguments in a new kEE and appends it through the base i, returning whatever
		/// that call returns.
		/// </summary>
		public int i(string name, string value)
		{
			return this.i(new kEE(name, value));
		}

		[System.Runtime.CompilerServices.SpecialName]
		public kEE T(int index)
		{
			return this.R(index);
		}
	}
}
