// Written from its callers (TElPublicKeyMaterial, TElPublicKeyCrypto, the key materials): the unit's async-completion event
// type, key store format, async error class and unit globals, absent from the first commit.
namespace SBPublicKeyCrypto
{
	/// <summary>Raised when an asynchronous operation ends; Success tells whether it succeeded.</summary>
	public delegate void TSBAsyncOperationFinishedEvent(object Sender, bool Success);

	public enum TSBKeyStoreFormat
	{
		ksfRaw,
		ksfPKCS8
	}

	/// <summary>Raised by the End* calls when the operation run on the working thread failed.</summary>
	public class EElPublicKeyCryptoAsyncError : EElPublicKeyCryptoError
	{
		public EElPublicKeyCryptoAsyncError(string AMessage) : base(AMessage)
		{
		}
	}

	public static class __Global
	{
		/// <summary>When set, every operation first asks the key material whether it is valid (my default: off).</summary>
		public static bool G_CheckKeyIntegrityBeforeUse = false;

		/// <summary>The chunk size the stream operations read with (my choice).</summary>
		public const int SB_PKC_BUFFER_SIZE = 65536;
	}
}
