// Written from its callers (SBPKCS12's RC2 PBE through the absent TElRC2SymmetricCrypto, whose algorithm the built-in factory must
// supply): no built-in RC2 cipher exists in the first commit. RC2-CBC/ECB with the effective key bits equal to the key length (the
// PKCS#12 RC2-40/RC2-128 form); the block transform is BouncyCastle's RC2Engine, the modes and padding are the base's.
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using SBCryptoProv;

namespace SBCryptoProvBuiltInSym
{
	internal class TElBuiltInRC2SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		RC2Engine FEngine;

		public TElBuiltInRC2SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FBlockSize = 8;
			FKeySize = 16;
		}

		void Expand(bool Encrypt)
		{
			FEngine = new RC2Engine();
			FEngine.Init(Encrypt, new RC2Parameters(FKeyMaterial.Value, FKeyMaterial.Value.Length * 8));
		}

		protected internal override void ExpandKeyForEncryption() { Expand(true); }
		protected internal override void ExpandKeyForDecryption() { Expand(false); }

		void Transform(ref uint B0, ref uint B1)
		{
			byte[] B = new byte[8];
			for (int i = 0; i < 4; i++)
			{
				B[i] = (byte)(B0 >> (24 - 8 * i));
				B[4 + i] = (byte)(B1 >> (24 - 8 * i));
			}
			FEngine.ProcessBlock(B, 0, B, 0);
			B0 = (uint)(B[0] << 24 | B[1] << 16 | B[2] << 8 | B[3]);
			B1 = (uint)(B[4] << 24 | B[5] << 16 | B[6] << 8 | B[7]);
		}

		protected internal override void EncryptBlock8(ref uint B0, ref uint B1) { Transform(ref B0, ref B1); }
		protected internal override void DecryptBlock8(ref uint B0, ref uint B1) { Transform(ref B0, ref B1); }

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInRC2SymmetricCrypto.MetaClass.Instance;
		}

		public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			public static readonly TElBuiltInRC2SymmetricCrypto.MetaClass Instance = new TElBuiltInRC2SymmetricCrypto.MetaClass();

			public override System.Type ActualType() { return typeof(TElBuiltInRC2SymmetricCrypto); }
			protected internal override bool IsAlgorithmSupported(int AlgID) { return AlgID == SBConstants.__Global.SB_ALGORITHM_CNT_RC2; }
			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID) { return IsAlgorithmSupported(AlgID); }
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID) { return SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC2_CBC); }
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen) { KeyLen = 16; BlockLen = 8; }
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen) { KeyLen = 16; BlockLen = 8; }
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode) { return new TElBuiltInRC2SymmetricCrypto(Mode); }
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode) { return new TElBuiltInRC2SymmetricCrypto(Mode); }
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode) { return new TElBuiltInRC2SymmetricCrypto(Mode); }
		}
	}
}
