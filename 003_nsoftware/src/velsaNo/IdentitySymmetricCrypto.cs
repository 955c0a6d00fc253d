/*
 * Implements a pass-through cipher: encryption and decryption both copy the input slice into
 * output unchanged. This lets it stand wherever a stream cipher is expected without altering the
 * data. Key material is stored without any length check, and no key expansion takes place.
 * IdentityMetaClass matches algorithm code 28682 or the identity OID, and builds instances for the
 * provider.
 */
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;

namespace velsaNo
{

internal sealed class IdentitySymmetricCrypto : TElBuiltInSymmetricCrypto
{
	protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
	{
		// Assigns the key directly instead of calling base.SetKeyMaterial, so any key is accepted,
		// including one with a null or empty value.
		FKeyMaterial = key;
	}

	protected internal override void EncryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int length)
	{
		// Copies into the caller's existing output array, which must already hold outOffset +
		// length bytes. Unlike the ChaCha20 path, output is never replaced.
		SBBufferUtils.__Global.SBMove(input, inOffset, output, outOffset, length);
	}

	protected internal override void DecryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int length)
	{
		SBBufferUtils.__Global.SBMove(input, inOffset, output, outOffset, length);
	}

	protected internal override void ExpandKeyForEncryption()
	{
	}

	protected internal override void ExpandKeyForDecryption()
	{
	}

	protected internal override bool GetIsStreamCipher()
	{
		return true;
	}

	public IdentitySymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		// All three constructors set a zero key size and a one-byte block size, and none of them
		// examines its algorithm argument.
		FKeySize = 0;
		FBlockSize = 1;
	}

	public IdentitySymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		FKeySize = 0;
		FBlockSize = 1;
	}

	public IdentitySymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		FKeySize = 0;
		FBlockSize = 1;
	}

	public override MetaClass GetMetaClass()
	{
		return IdentitySymmetricCrypto.IdentityMetaClass.FInstance;
	}

	public sealed class IdentityMetaClass : MetaClass
	{
		internal static readonly IdentityMetaClass FInstance;

		public IdentityMetaClass()
		{
		}

		public static IdentityMetaClass GetInstance()
		{
			return FInstance;
		}

		public override System.Type get_ActualType()
		{
			return typeof(IdentitySymmetricCrypto);
		}

		static IdentityMetaClass()
		{
			FInstance = new IdentityMetaClass();
		}

		protected internal override bool StreamCipher()
		{
			return true;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm)
		{
			// Only algorithm code 28682 matches. The mode overload below ignores the mode.
			return algorithm == 28682;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
		{
			return algorithm == 28682;
		}

		protected internal override bool IsAlgorithmSupported(byte[] algOID)
		{
			return SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_IDENTITY);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen)
		{
			// Reports zero for both key and block length, whatever the algorithm argument.
			keyLen = 0;
			blockLen = 0;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen)
		{
			keyLen = 0;
			blockLen = 0;
		}

		public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new IdentitySymmetricCrypto(algorithm, mode);
		}

		public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new IdentitySymmetricCrypto(algOID, mode);
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode mode)
		{
			return new IdentitySymmetricCrypto(mode);
		}
	}
}
}
