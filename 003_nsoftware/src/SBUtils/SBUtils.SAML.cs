// Written from its callers (the SAML units SBXMLSAMLCore/SBXMLSAMLProtocol, which free typed fields in place):
// FreeAndNil for a reference of any class type, additive to the other written parts.
namespace SBUtils
{
	public partial class __Global
	{
		public static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object o = Obj;
			Obj = null;
			if (o is System.IDisposable d)
				d.Dispose();
		}
	}
}
