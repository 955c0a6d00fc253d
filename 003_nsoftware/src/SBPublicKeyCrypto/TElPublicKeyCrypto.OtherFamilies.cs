// Written for the build (issue 21): the DSA, DH, ElGamal and GOST key materials and the DSA, DH and GOST public-key cryptos are
// absent from the first commit, and no built path reaches them: TElPublicKeyCryptoFactory registers and creates them, the
// working thread and the ElGamal crypto test for them. Minimal declarations, the members those callers name only: the key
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
		public string Passphrase { get; set; } = "";
		protected internal void InternalGenerate(int Bits, int QBits) { throw new EElPublicKeyCryptoError("Unsupported operation"); }
	}

	public class TElDHKeyMaterial : TElPublicKeyMaterial
	{
		public TElDHKeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElDHKeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElDHKeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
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
	}

	public class TElGOST2001KeyMaterial : TElPublicKeyMaterial
	{
		public TElGOST2001KeyMaterial(TElCustomCryptoProvider Prov = null) : base(Prov) { }
		public TElGOST2001KeyMaterial(TElCustomCryptoProviderManager Manager, TElCustomCryptoProvider Prov) : base(Manager, Prov) { }
		public TElGOST2001KeyMaterial(TElCustomCryptoKey Key, TElCustomCryptoProvider Prov) : base(Prov == null ? Key.CryptoProvider : Prov) { FCryptoKey = Key; }
	}

	public class TElDSAPublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElDSAPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElDSAPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}

	public class TElDHPublicKeyCrypto : TElPublicKeyCrypto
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
