// Minimal declaration (issue 21): the XAdES processor a TElXMLVerifier may be given (XAdESProcessor). The first-commit
// SBXMLAdESIntf/SBXMLAdES units (qualifying properties, timestamps, validation data) are not built: loading the XAdES
// part of a signature raises "unsupported"; without a processor the verifier does plain XML-DSig.
namespace SBXMLAdESIntf
{
	public class TElXAdESVerifier : SBBaseClasses.TSBDisposableBase
	{
		public void Load(SBXMLSig.TElXMLVerifier Verifier)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}
}
