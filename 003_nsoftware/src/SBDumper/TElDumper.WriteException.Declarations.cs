// Minimal declaration: the dumper's WriteException, which SBSSLCommon's session-ticket manager calls when the
// dumper level is not ddlNone. The first-commit SBDumper unit stays out of the build: writing a dump raises "unsupported".
namespace SBDumper
{
	public partial class TElDumper
	{
		public void WriteException(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, System.Exception E)
		{
			throw new System.NotSupportedException("The dumper is not supported");
		}

		// (br) The certificate validator's static form (no object ID).
		public void WriteException(TSBDumperDetailLevel Level, string Package, string Module, string ClassName, string Method, System.Exception E)
		{
			WriteException(Level, "", Package, Module, ClassName, Method, E);
		}
	}
}
