// Written for the build: the built-in provider's signing dispatch is absent from the first commit (its
// TElBuiltInCryptoContext stays out). As the verification dispatch in TElBuiltInCryptoProvider.cs: a TElBuiltInPKICryptoContext
// holding the first-commit TElBuiltInRSAPublicKeyCrypto (PKCS#1 v1.5 over SBRSA), TElBuiltInECDSAPublicKeyCrypto or
// TElBuiltInEdDSAPublicKeyCrypto, which do the signing.
using SBCryptoProv;
using SBTypes;

namespace SBCryptoProvBuiltIn
{
	public partial class TElBuiltInCryptoProvider
	{
		public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			var Context = new TElBuiltInPKICryptoContext(this, Algorithm, Key, Params);
			try
			{
				Context.FPKICrypto.SignInit(Detached);
			}
			catch
			{
				Context.Free();
				throw;
			}
			return Context;
		}

		/// <summary>
		/// The data is hashed (or spooled, with InputIsHash); a detached signature writes nothing until SignFinal. The data goes in
		/// with the call that has no output buffer; the first-commit ECDSA/EdDSA cryptos call twice (no buffer for the size, then
		/// their spool for the output), and the second call has nothing to add.
		/// </summary>
		public override void SignUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			if (OutBuffer == null)
				((TElBuiltInPKICryptoContext)Context).FPKICrypto.SignUpdate(Buffer, StartIndex, Count);
			OutCount = 0;
		}

		/// <summary>Two-pass: a null Buffer asks for the signature size (the signature is made once and kept).</summary>
		public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Count, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
		{
			((TElBuiltInPKICryptoContext)Context).FPKICrypto.SignFinal(ref Buffer, StartIndex, ref Count);
		}
	}
}
