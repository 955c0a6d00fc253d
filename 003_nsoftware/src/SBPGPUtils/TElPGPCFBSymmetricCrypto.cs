using System;
using SBCryptoProv;
using SBSymmetricCrypto;
using SBTypes;

// OpenPGP's CFB mode (RFC 4880 13.9 without the resynchronisation step: full-block feedback, as the session-key packets
// and the integrity-protected data use it), for SBPGPUtils.SymmetricInitialize (absent from the first commit). The
// provider framework has no full-block CFB mode, so this cipher runs CFB itself over the provider's block function
// (the algorithm in ECB mode without padding) and hands its Encrypt/Decrypt updates to a private provider object.
namespace SBPGPUtils
{
	internal class TElPGPCFBSymmetricCrypto : TElSymmetricCrypto
	{
		private TElSymmetricCrypto FBlock;
		private byte[] FIVBytes;
		private byte[] FRegister;
		private byte[] FKeyStream;
		private int FPos;
		private bool FEncrypting;
		private readonly TPGPCFBProvider FProvider;

		public TElPGPCFBSymmetricCrypto(int AlgID, byte[] Key, byte[] IV) : base(TSBSymmetricCryptoMode.cmDefault, null)
		{
			FBlock = new TElSymmetricCrypto(AlgID, TSBSymmetricCryptoMode.cmECB);
			FBlock.KeyMaterial = new TElSymmetricKeyMaterial((TElCustomCryptoProvider)null) { Key = Key };
			FBlock.Padding = TSBSymmetricCipherPadding.cpNone;
			FIVBytes = (byte[])IV.Clone();
			FProvider = new TPGPCFBProvider(this);
		}

		/// <summary>One output byte per input byte, so the size estimates add no padding.</summary>
		protected internal override bool GetNetIsStreamCipher()
		{
			return true;
		}

		protected internal override TElCustomCryptoProvider GetSuitableCryptoProvider()
		{
			return FProvider;
		}

		public override void InitializeEncryption()
		{
			Start(true);
		}

		public override void InitializeDecryption()
		{
			Start(false);
		}

		public override void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			OutSize = 0;
		}

		public override void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			OutSize = 0;
		}

		public override void Destroy()
		{
			object o = FBlock;
			SBUtils.__Global.FreeAndNil(ref o);
			FBlock = null;
			base.Destroy();
		}

		private void Start(bool Encrypting)
		{
			FEncrypting = Encrypting;
			FRegister = (byte[])FIVBytes.Clone();
			FKeyStream = new byte[FRegister.Length];
			FPos = FRegister.Length;
			FBlock.InitializeEncryption();
		}

		/// <summary>Each keystream block is the block cipher applied to the previous ciphertext block (the IV first).</summary>
		private void Transform(byte[] Input, int Index, int Count, byte[] Output, int OutIndex)
		{
			for (int i = 0; i < Count; i++)
			{
				if (FPos == FRegister.Length)
				{
					int size = FKeyStream.Length;
					FBlock.EncryptUpdate(FRegister, 0, FRegister.Length, ref FKeyStream, 0, ref size);
					FPos = 0;
				}
				byte b = Input[Index + i];
				byte r = (byte)(b ^ FKeyStream[FPos]);
				FRegister[FPos] = FEncrypting ? r : b;
				Output[OutIndex + i] = r;
				FPos++;
			}
		}

		private class TPGPCFBProvider : TElCustomCryptoProvider
		{
			private readonly TElPGPCFBSymmetricCrypto FOwner;

			public TPGPCFBProvider(TElPGPCFBSymmetricCrypto Owner) : base()
			{
				FOwner = Owner;
			}

			public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
			{
				Update(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount);
			}

			public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount, TElCPParameters Params, TSBProgressFunc ProgressFunc, object ProgressData)
			{
				Update(Buffer, StartIndex, Count, ref OutBuffer, OutStartIndex, ref OutCount);
			}

			private void Update(byte[] Buffer, int StartIndex, int Count, ref byte[] OutBuffer, int OutStartIndex, ref int OutCount)
			{
				if (OutBuffer == null || OutCount < Count)
				{
					OutCount = Count;
					return;
				}
				FOwner.Transform(Buffer, StartIndex, Count, OutBuffer, OutStartIndex);
				OutCount = Count;
			}
		}
	}
}
