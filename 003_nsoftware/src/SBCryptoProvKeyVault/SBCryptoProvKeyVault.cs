/*
 * Holds shared settings for a cloud key-vault crypto provider: elliptic-curve names, PEM and
 * PKCS#12 content types, regional vault domains and a format string for unimplemented methods.
 * Callers get one lazily created provider instance through KeyVaultCryptoProvider. Two internal
 * helpers left-pad elliptic-curve field bytes to a fixed size and read a hash algorithm out of
 * crypto parameters.
 */
namespace SBCryptoProvKeyVault
{
	public class __Global
	{
		public const string CP256 = "P-256";

		public const string CP256K = "P-256K";

		public const string CP384 = "P-384";

		public const string CP521 = "P-521";

		public const string CApplicationXPemFile = "application/x-pem-file";

		public const string CApplicationXPkcs12 = "application/x-pkcs12";

		public const string SMethodNotImplemented = "Method not implemented: {0}";

		public const string CKeyVaultCloudDomain = "vault.azure.net";

		public const string CKeyVaultChinaCloudDomain = "vault.azure.cn";

		public const string CKeyVaultUSGovermentDomain = "vault.usgovcloudapi.net";

		public const string CKeyVaultGermanCloudDomain = "vault.microsoftazure.de";

		internal static TElKeyVaultCryptoProvider G_KeyVaultCryptoProv;

		public static TElKeyVaultCryptoProvider KeyVaultCryptoProvider()
		{
			// Double-checked locking: the outer test skips the global lock once the instance
			// exists, and the inner test stops a second thread that waited on the lock from
			// creating and registering another provider.
			if (SBCryptoProvKeyVault.__Global.G_KeyVaultCryptoProv == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (SBCryptoProvKeyVault.__Global.G_KeyVaultCryptoProv == null)
					{
						SBCryptoProvKeyVault.__Global.G_KeyVaultCryptoProv = new TElKeyVaultCryptoProvider();
						SBUtils.__Global.RegisterGlobalObject(SBCryptoProvKeyVault.__Global.G_KeyVaultCryptoProv, 204, (SBUtils.TSBRegisterObjectNotifyFunc)null);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElKeyVaultCryptoProvider result = SBCryptoProvKeyVault.__Global.G_KeyVaultCryptoProv;
			return result;
		}

		/// <summary>
		/// Right-aligns Value in a Size-byte buffer, so a 30-byte Value with Size 32 lands at
		/// offset 2 behind two leading bytes; input already Size bytes or longer is cloned whole,
		/// never truncated.
		/// </summary>
		internal static byte[] ExtendECField(byte[] Value, int Size)
		{
			byte[] result = default;
			if (((Value != null) ? Value.Length : 0) >= Size)
			{
				result = SBBufferUtils.__Global.CloneArray(Value);
			}
			else
			{
				SBUtils.__Global.SetLength(ref result, Size);
				SBBufferUtils.__Global.SBMove(Value, 0, result, Size - ((Value != null) ? Value.Length : 0), ((Value != null) ? Value.Length : 0));
			}
			return result;
		}

		/// <summary>
		/// Returns 0 when AParams is null or has no non-empty hash-algorithm property; otherwise
		/// the stored OID is mapped to a hash algorithm constant.
		/// </summary>
		internal static int GetHashAlgorithmFromECParams(SBCryptoProv.TElCPParameters AParams)
		{
			int result = 0;
			if (AParams == null)
			{
				return result;
			}
			byte[] hashAlg = AParams.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
			if (((hashAlg != null) ? hashAlg.Length : 0) == 0)
			{
				return result;
			}
			result = SBConstants.__Global.GetHashAlgorithmByOID(hashAlg);
			return result;
		}
	}

	public class Unit : SBCryptoProvKeyVault.__Global
	{
	}
}
