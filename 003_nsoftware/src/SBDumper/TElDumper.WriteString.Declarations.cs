// Minimal declaration: the dumper's WriteString, which SBOTPCommon's generator calls when the dumper level is not
// ddlNone. The first-commit SBDumper unit stays out of the build: writing a dump raises "unsupported".
namespace SBDumper
{
	public partial class TElDumper
	{
		public void WriteString(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, string Content)
		{
			throw new System.NotSupportedException("The dumper is not supported");
		}
	}
}
