// The DC server units read the global dumper through the class (TElDumper.Dumper()); it is SBDumper's
// declared global one (its Level stays ddlNone, so nothing is dumped), and write captioned binary dumps, which the declared
// dumper does not support, as its other writers.
namespace SBDumper
{
	public partial class TElDumper
	{
		public static TElDumper Dumper() { return __Global.Dumper(); }

		public void WriteBinary(TSBDumperDetailLevel Level, string ObjectID, string Package, string Module, string ClassName, string Method, string Caption, byte[] Data, int Index, int Count)
		{
			throw new System.NotSupportedException("The dumper is not supported");
		}
	}
}
