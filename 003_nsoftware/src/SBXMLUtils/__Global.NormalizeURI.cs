// Written from its caller (absent from the first commit): the IRI normalization NormalizeURI(string) calls
// with (true, false, false). With AConvertIRI the non-ASCII characters are percent-encoded as UTF-8 (ConvertIRIToURI);
// the other two options are set by no caller and raise "unsupported".
namespace SBXMLUtils
{
	public partial class __Global
	{
		public static string NormalizeURI(string URI, bool AConvertIRI, bool AOption2, bool AOption3)
		{
			if (AOption2 || AOption3)
				throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
			return AConvertIRI ? ConvertIRIToURI(URI) : URI;
		}
	}
}
