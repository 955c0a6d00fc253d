/*
 * Declares JNs, an empty class with a parameterless constructor, marked with the ai attribute and
 * the text ASiCSignatureType.
 */
using SBConstants;
using SBSAMLCommon;
using SBSAMLCore;
using SBSAMLIdentityProvider;
using SBSAMLMain;
using SBSAMLSettings;
using SBXMLCertificateValidation;
using SBXMLConsts;
using SBXMLDefs;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	[ai("ASiCSignatureType")]
	public class JNs
	{
		public JNs()
		{
		}
	}
}
