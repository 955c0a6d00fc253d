/*
 * Typed collection of JPz items: xg creates a fresh JPz whenever the base class needs a new
 * element, xy creates an empty JNU, and f casts the element at an index back to JPz.
 */
using SBSAMLIdentityProvider;
using SBSAMLSettings;
using SBSAMLStrings;
using SBStringUtils;
using SBUtils;

namespace velsaNo
{
	public class JNU : ac, System.Collections.IList
	{
		public override ac xy()
		{
			ac result = new JNU();
			return result;
		}

		public override aw xg()
		{
			aw result = new JPz();
			return result;
		}

		public JPz f(int index)
		{
			JNU self = this;
			return (JPz)self.c(index);
		}

		public JNU()
		{
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// The base copy runs after aT.c is called for a source that is not a JNU.
		/// </summary>
		public override void Ep(ac source)
		{
			if (!(source is JNU))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}
}
