namespace CertificateTools {
	// Key holders KeyCodec converts a KeyStore to and from: type 1 RSA, 2 DSA, 3 EC, 4 EdDSA; the
	// components as unsigned big integers, with the password the key is protected with.
	internal partial class AsymmetricKeyBase {
		private readonly int keyType;
		private string password = "";

		protected AsymmetricKeyBase(int keyType) { this.keyType = keyType; }

		public int _tug() { return keyType; }
		public int GetKeyType() { return keyType; }
		public void SetPassword(string value) { password = value ?? ""; }
		public string GetPassword() { return password; }
	}

	internal class RsaKeyBlob : AsymmetricKeyBase {
		public BigIntValue Modulus, Exponent, D, P, Q, DP, DQ, InverseQ;

		public RsaKeyBlob() : base(1) { }

		public BigIntValue _3yA { get { return Modulus; } }
		public BigIntValue _Uh { get { return Exponent; } }
		public BigIntValue _dR { get { return D; } }
		public BigIntValue _2sA { get { return P; } }
		public BigIntValue _ZHi { get { return Q; } }
		public BigIntValue _Mdi { get { return DP; } }
		public BigIntValue _GAF { get { return DQ; } }
		public BigIntValue _MyB { get { return InverseQ; } }
	}

	internal class DsaKeyBlob : AsymmetricKeyBase {
		public BigIntValue P, Q, G, Y, X;

		public DsaKeyBlob() : base(2) { }

		public BigIntValue _Qne { get { return P; } }
		public BigIntValue _BrD { get { return Q; } }
		public BigIntValue _uhJ { get { return G; } }
		public BigIntValue _Xfb { get { return Y; } }
		public BigIntValue _9EC { get { return X; } }
	}

	internal class EdKeyBlob : AsymmetricKeyBase {
		public readonly string CurveName;
		public readonly string Comment;
		public byte[] _oeg; // public key
		public byte[] _uoG; // private key
		public readonly int _qmI; // curve id: 3 Ed25519, 4 Ed448

		public EdKeyBlob(string curveName, byte[] publicKey, byte[] privateKey, string comment, string password) : base(4) {
			CurveName = curveName ?? "";
			_oeg = publicKey;
			_uoG = privateKey;
			Comment = comment ?? "";
			_qmI = CurveName.IndexOf("448", System.StringComparison.Ordinal) >= 0 ? 4 : 3;
			SetPassword(password);
		}

		public byte[] _UWf() { return _oeg; }
		public byte[] _E2E() { return _uoG; }
	}
}
