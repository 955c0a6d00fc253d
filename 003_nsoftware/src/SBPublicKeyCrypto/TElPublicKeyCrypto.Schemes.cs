// Written from their caller (Core.PublicKeyCryptoFunction, the PublicKeyCrypto engine): the RSA scheme settings of TElRSAPublicKeyCrypto
// (only PKCS#1 v1.5 is in the build: AdjustContextProps refuses another scheme), the DH crypto's scheme (held: the DH crypto claims no
// algorithm), and minimal ECDH and SRP cryptos (absent; the first-commit TElSRPPublicKeyCrypto.cs rests on the absent SBSRP), which,
// like the other-family declarations, claim no algorithm.
using System;
using SBCryptoProv;

namespace SBPublicKeyCrypto
{
	public enum TSBDHPublicKeyCryptoType
	{
		dhpktPKCS1,
		dhpktRaw
	}

	public partial class TElRSAPublicKeyCrypto
	{
		public TSBRSAPublicKeyCryptoType CryptoType { get { return FCryptoType; } set { FCryptoType = value; } }
		public int SaltSize { get; set; }
		public string StrLabel { get; set; } = "";
		public int TrailerField { get; set; }
		public int MGFAlgorithm { get; set; }
	}

	public partial class TElDHPublicKeyCrypto
	{
		public TSBDHPublicKeyCryptoType CryptoType { get; set; }
	}

	public class TElECDHPublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElECDHPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElECDHPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}

	public class TElSRPPublicKeyCrypto : TElPublicKeyCrypto
	{
		public TElSRPPublicKeyCrypto(TElCustomCryptoProvider CryptoProvider = null) : base(CryptoProvider) { }
		public override TElPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

		new public class MetaClass : TElPublicKeyCrypto.MetaClass
		{
			public static new readonly MetaClass Instance = new MetaClass();
			public override Type ActualType() { return typeof(TElSRPPublicKeyCrypto); }
			protected internal override bool IsAlgorithmSupported(int Alg) { return false; }
			protected internal override bool IsAlgorithmSupported(byte[] OID) { return false; }
		}
	}
}
