/*
 * Typed collection whose new elements are JPG records and whose xy creates an empty JPo; Ep calls
 * aT.c for a source of another type before the base copy.
 */
using SBSAMLCommon;
using SBSAMLIdentityProvider;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	public class JPo : ac, System.Collections.IList
	{
		public override ac xy()
		{
			ac result = new JPo();
			return result;
		}

		public override aw xg()
		{
			aw result = new JPG();
			return result;
		}

		public JPo()
		{
		}

		public override void xC()
		{
			base.xC();
		}

		public override void Ep(ac source)
		{
			if (!(source is JPo))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}
}
