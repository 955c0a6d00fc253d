// Written from its callers (replaces SBDC/__Global.Declarations.cs): the SBDC unit's globals. TickCounter is
// the unit's per-call tick (nothing reads a result, as in SBCMS); DCByteArrayToBool/DCBoolToByteArray read and write a flag
// SBDCDef's parameter classes save as one byte (an empty value keeps the default).
namespace SBDC
{
	public class __Global
	{
		public static void RegisterErrors()
		{
		}

		public static void TickCounter()
		{
		}

		public static bool DCByteArrayToBool(byte[] Value, bool Default)
		{
			if (Value == null || Value.Length == 0)
				return Default;
			return Value[Value.Length - 1] != 0;
		}

		public static byte[] DCBoolToByteArray(bool Value)
		{
			return new byte[] { (byte)(Value ? 1 : 0) };
		}
	}

	// A state that cannot be read (TElDCAsyncState.LoadFromNode).
	public class EElDCAsyncStateError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCAsyncStateError(string AMessage) : base(AMessage) { }
		public EElDCAsyncStateError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
