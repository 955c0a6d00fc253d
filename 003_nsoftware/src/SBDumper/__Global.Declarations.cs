// Minimal declaration: only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBDumper
{
	public enum TSBDumperDetailLevel { ddlNone, ddlFatal, ddlError, ddlWarning, ddlInfo, ddlDebug, ddlTrace,
		// The XML units' data dumps: the levels TElXMLVerifier writes the same dumps at ((TSBDumperDetailLevel)5 and 6).
		ddlDataDump = ddlDebug, ddlSensitive = ddlTrace,
		// The FTPS client dumps received control bytes at this level.
		ddlSecretKey = ddlTrace,
		// The KMIP server dumps key and data bytes at this level, above ddlTrace.
		ddlExtraTrace = ddlTrace + 1,
		// The KMIP simple server dumps raw request and response bytes at this level.
		ddlDump = ddlExtraTrace,
		// The DC server units dump request details at these levels (cf).
		ddlDebug5 = ddlTrace + 1, ddlDebug6 = ddlTrace + 1 }
	public enum TSBDumperFlushMode { dfmManual, dfmImmediateFlush, dfmUponReachingMaxCount }
	public enum TSBDumperRotationMode { drmNoRotation, drmKeepOlder, drmDeleteOlder }

	public partial class TElDumper
	{
		public string DumpFile = "";
		public int MaxEventCount;
		public bool DumpToFile, DumpToConsole, DumpToSystemLog, DumpToDebugger;
		public bool IncludeClass, IncludeContent, IncludeContentType, IncludeLevel, IncludeMethod, IncludeModule, IncludeObjectID, IncludePackage, IncludeThreadID, IncludeTime;
		public System.Collections.Generic.List<string> Filters = new System.Collections.Generic.List<string>();
		public TSBDumperDetailLevel Level;
		public TSBDumperFlushMode FlushMode;
		public TSBDumperRotationMode RotationMode;
	}

	public class __Global
	{
		static readonly TElDumper G_Dumper = new TElDumper();

		public static TElDumper Dumper() { return G_Dumper; }
	}
}
