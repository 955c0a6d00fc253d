/*
 * Typed collection of JNJ service entries, of which JPX keeps two. xg creates a JNJ whenever a new
 * element is needed, and xy creates an empty JNf. kg and its SpecialName forwarder km cast the
 * element at an index to JNJ, and Ep calls aT.c before copying from a source of another type.
 */
using SBConstants;
using SBSAMLCommon;
using SBSAMLCore;
using SBSAMLIdentityProvider;
using SBSAMLMain;
using SBSAMLSettings;
using SBSAMLStrings;
using SBSAMLUtils;
using SBXMLConsts;
using SBXMLSAMLCore;
using velsaNo;
using SBStringUtils;
using SBUtils;

namespace velsaNo
{
	public class JNf : ac, System.Collections.IList
	{
		public override ac xy()
		{
			ac result = new JNf();
			return result;
		}

		public override aw xg()
		{
			aw result = new JNJ();
			return result;
		}

		public JNJ kg(int index)
		{
			JNf self = this;
			return (JNJ)self.c(index);
		}

		public JNf()
		{
		}

		public override void xC()
		{
			base.xC();
		}

		public override void Ep(ac source)
		{
			if (!(source is JNf))
			{
				aT.c();
			}
			base.Ep(source);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public JNJ km(int index)
		{
			JNf self = this;
			return self.kg(index);
		}
	}
}
