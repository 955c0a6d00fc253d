// Written for the build: the DSA, DH, ElGamal and GOST key materials and the DSA, DH and GOST public-key cryptos are
// absent from the first commit, and no built path reaches them: TElPublicKeyCryptoFactory registers and creates them, the
// working thread and the ElGamal crypto test for them, SBX509 reads the key values. Minimal declarations, the members those callers name only: the key
// materials hold no provider key (their Load/Save stay the base class's "Unsupported operation"), the cryptos claim no
// algorithm, so the factory never picks them.
using System;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	public class TElDSAKeyMaterial : TElPublicKeyMaterial
	{
		public TElDSAKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElDSAKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElDSAKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
		// The key's values as SBX509 reads them (GetDSSParams, SaveKeyValueToBuffer): the provider key's properties.
		public byte[] P { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_P); } set { throw new EElPublicKeyCryptoError("Unsupported operation"); } }
		public byte[] Q { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Q); } set { throw new EElPublicKeyCryptoError("Unsupported operation"); } }
		public byte[] G { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_G); } set { throw new EElPublicKeyCryptoError("Unsupported operation"); } }
		public byte[] Y { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_Y); } set { throw new EElPublicKeyCryptoError("Unsupported operation"); } }
		public byte[] X { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DSA_X); } }
		// DSA keys are not loaded (as the P/Q/G/Y setters above).
		public void ImportPublicKey(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize) { throw new EElPublicKeyCryptoError("Unsupported operation"); }
		// The hash the key's Q size calls for (SBCMS checks the signer's digest against it): 160 bits SHA-1, 224 SHA-224, else SHA-256.
		public int HashAlgorithm
		{
			get { int q = QBits; return q <= 160 ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA1 : q <= 224 ? SBConstants.__Global.SB_ALGORITHM_DGST_SHA224 : SBConstants.__Global.SB_ALGORITHM_DGST_SHA256; }
		}
		// The size of Q in bits (the XML signer picks the DSA hash by it).
		public int QBits
		{
			get
			{
				byte[] q = Q;
				int i = 0;
				while (i < q.Length && q[i] == 0) i++;
				if (i == q.Length) return 0;
				int bits = (q.Length - i - 1) * 8;
				for (int b = q[i]; b != 0; b >>= 1) bits++;
				return bits;
			}
		}

		/// <summary>P, Q, G and Y into the buffers (SBPKCS10's GetDSAParams); two-pass: a size too small is set to the length needed
		/// and nothing is written.</summary>
		public void ExportPublicKey(ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize, ref byte[] G, int GIndex, ref int GSize,
			ref byte[] Y, int YIndex, ref int YSize)
		{
			byte[] p = this.P, q = this.Q, g = this.G, y = this.Y;
			if (PSize < p.Length || QSize < q.Length || GSize < g.Length || YSize < y.Length)
			{
				PSize = p.Length; QSize = q.Length; GSize = g.Length; YSize = y.Length;
				return;
			}
			SBBufferUtils.__Global.SBMove(p, 0, P, PIndex, p.Length); PSize = p.Length;
			SBBufferUtils.__Global.SBMove(q, 0, Q, QIndex, q.Length); QSize = q.Length;
			SBBufferUtils.__Global.SBMove(g, 0, G, GIndex, g.Length); GSize = g.Length;
			SBBufferUtils.__Global.SBMove(y, 0, Y, YIndex, y.Length); YSize = y.Length;
		}
		public string Passphrase { get; set; } = "";
		protected internal void InternalGenerate(int Bits, int QBits) { throw new EElPublicKeyCryptoError("Unsupported operation"); }

		// The DSA private-key blob codec the SSH key storage calls (SBDSA's SEQUENCE { 0, p, q, g, y, x }; two-pass).
		public bool DecodePrivateKey(byte[] Blob, int BlobIndex, int BlobSize, ref byte[] P, int PIndex, ref int PSize, ref byte[] Q, int QIndex, ref int QSize,
			ref byte[] G, int GIndex, ref int GSize, ref byte[] X, int XIndex, ref int XSize, ref byte[] Y, int YIndex, ref int YSize)
		{
			return SBDSA.__Global.DecodePrivateKey(SBBufferUtils.__Global.CloneArray(Blob, BlobIndex, BlobSize), P, ref PSize, ref Q, ref QSize, ref G, ref GSize, ref Y, ref YSize, ref X, ref XSize);
		}

		public bool EncodePrivateKey(byte[] P, int PIndex, int PSize, byte[] Q, int QIndex, int QSize, byte[] G, int GIndex, int GSize, byte[] Y, int YIndex, int YSize,
			byte[] X, int XIndex, int XSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			return SBDSA.__Global.EncodePrivateKey(SBBufferUtils.__Global.CloneArray(P, PIndex, PSize), SBBufferUtils.__Global.CloneArray(Q, QIndex, QSize),
				SBBufferUtils.__Global.CloneArray(G, GIndex, GSize), SBBufferUtils.__Global.CloneArray(Y, YIndex, YSize), SBBufferUtils.__Global.CloneArray(X, XIndex, XSize), ref OutBuffer, ref OutSize);
		}
	}

	public class TElDHKeyMaterial : TElPublicKeyMaterial
	{
		public TElDHKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElDHKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElDHKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
		public byte[] X { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_DH_X); } }
	}

	public class TElElGamalKeyMaterial : TElPublicKeyMaterial
	{
		public TElElGamalKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElElGamalKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElElGamalKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
	}

	public class TElGOST94KeyMaterial : TElPublicKeyMaterial
	{
		public TElGOST94KeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElGOST94KeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElGOST94KeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
		public byte[] X { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_1994_X); } }
	}

	public class TElGOST2001KeyMaterial : TElPublicKeyMaterial
	{
		public TElGOST2001KeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElGOST2001KeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElGOST2001KeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
		public byte[] D { get { return FCryptoKey.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D); } }
	}

	public class TElDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public TElDSAPublicKeyCrypto(int Alg, TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider) { }
		public TElDSAPublicKeyCrypto(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider) { }
		// The DER form of a DSA signature (r, s), as TElECDSAPublicKeyCrypto's: SigSize goes out as the encoded size; bytes are copied when they fit.
		public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
		{
			byte[] Buf = new byte[SigSize];
			int Size = SigSize;
			SBDSA.__Global.EncodeSignature(SBBufferUtils.__Global.CloneArray(R, RIndex, RSize), SBBufferUtils.__Global.CloneArray(S, SIndex, SSize), ref Buf, ref Size);
			if (Size <= SigSize)
				SBBufferUtils.__Global.SBMove(Buf, 0, Sig, SigIndex, Size);
			SigSize = Size;
		}
		public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
		{
			byte[] RVal = new byte[RSize], SVal = new byte[SSize];
			int RLen = RSize, SLen = SSize;
			SBDSA.__Global.DecodeSignature(SBBufferUtils.__Global.CloneArray(Sig, SigIndex, SigSize), ref RVal, ref RLen, ref SVal, ref SLen);
			if (RLen <= RSize && SLen <= SSize)
			{
				SBBufferUtils.__Global.SBMove(RVal, 0, R, RIndex, RLen);
				SBBufferUtils.__Global.SBMove(SVal, 0, S, SIndex, SLen);
			}
			RSize = RLen;
			SSize = SLen;
		}
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDSAPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}

	public partial class TElDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDHPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}

	public class TElGOST94PublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElGOST94PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public TElGOST94PublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElGOST94PublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}

	public class TElGOST2001PublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElGOST2001PublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public TElGOST2001PublicKeyCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider CryptoProvider) : base(Manager, CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElGOST2001PublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}
}
