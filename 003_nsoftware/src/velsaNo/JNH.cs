/*
 * Declares JNH, an empty class with only a parameterless constructor, marked with the ai attribute
 * and the text ASiCExtractionMode.
 */
using SBBaseClasses;
using SBConstants;
using SBSAMLIdentityProvider;
using SBSAMLServiceProvider;
using SBSAMLSettings;
using SBStringList;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	[ai("ASiCExtractionMode")]
	public class JNH
	{
		public JNH()
		{
		}
	}
}
