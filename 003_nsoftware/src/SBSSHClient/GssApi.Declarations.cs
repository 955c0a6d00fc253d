// Minimal declarations: the GSS-API types the first-commit SSH client names (the unit is absent from the first
// commit). No mechanism exists, so the client never offers GSS-API key exchange or authentication; the operations raise.
namespace GssApi
{
	public class TElGSSCustomContext
	{
	}

	public class TElGSSCustomName
	{
	}

	public class TElGSSBaseMechanism : SBBaseClasses.TSBDisposableBase
	{
		static SBSSHCommon.EElSSHError Unsupported() { return new SBSSHCommon.EElSSHError("GSS-API is not supported"); }

		public int Count { get { return 0; } }
		public byte[] this[int Index] { get { throw Unsupported(); } }
		public uint AcquireCred(byte[] MechOID, ref TElGSSCustomContext Context) { throw Unsupported(); }
		public uint ImportName(byte[] MechOID, string HostName, ref TElGSSCustomName Name) { throw Unsupported(); }
		public uint InitSecContext(TElGSSCustomContext Context, TElGSSCustomName Name, bool Delegate, byte[] InputToken, ref byte[] OutputToken) { throw Unsupported(); }
		public uint GetMIC(TElGSSCustomContext Context, byte[] Message, ref byte[] Token) { throw Unsupported(); }
		public bool IsMechSupported(byte[] MechOID) { throw Unsupported(); }
		public bool IsIntegrityAvailable(TElGSSCustomContext Context) { throw Unsupported(); }
		public uint GetLastMajorStatus() { throw Unsupported(); }
		public void ReleaseContext(ref TElGSSCustomContext Context) { Context = null; }
		public void ReleaseName(ref TElGSSCustomName Name) { Name = null; }
	}
}

namespace SBGSSAPIBase
{
	public class __Global
	{
		public static byte[] EncodeMechOID(byte[] OID) { throw new SBSSHCommon.EElSSHError("GSS-API is not supported"); }
		public static byte[] DecodeMechOID(byte[] Buffer) { throw new SBSSHCommon.EElSSHError("GSS-API is not supported"); }
	}
}
