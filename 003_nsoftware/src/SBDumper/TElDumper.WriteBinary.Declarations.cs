// Minimal declaration: the dumper's WriteBinary, which the XML units call when the dumper level is not ddlNone.
// The first-commit SBDumper unit stays out of the build: writing a dump raises "unsupported".
namespace SBDumper
{
	public partial class TElDumper
	{
		public void WriteBinary(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, byte[] Data, int Index, int Count)
		{
			throw new System.NotSupportedException("The dumper is not supported");
		}
	}
}
