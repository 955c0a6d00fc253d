using System;

namespace CertificateTools {
	// EC key holder KeyCodec converts a KeyStore to and from (key type 3): curve name (CurveParameters'
	// names), public point X/Y and private value as unsigned big integers; with the SSH curve names.
	internal partial class CurveRegistry : AsymmetricKeyBase {
		public string CurveName;
		public BigIntValue PublicX, PublicY, PrivateValue;

		public CurveRegistry() : base(3) { }

		public int _sQi { get { return CurveParameters.IdOfName(CurveName); } }
		public BigIntValue _uGd { get { return PublicX; } }
		public BigIntValue _d0j { get { return PublicY; } }
		public BigIntValue _JyF { get { return PrivateValue; } }

		private static readonly string[] SshNames = { "nistp256", "nistp384", "nistp521" };

		// SSH curve name ("ecdsa-sha2-" + name) of a curve id.
		public static string GetName(int curveId) {
			if (curveId < 0 || curveId >= SshNames.Length) throw new NativeException(271, "Unsupported SSH ECDSA curve.");
			return SshNames[curveId];
		}

		// Curve id of an SSH curve name.
		public static int _dnb(string name) {
			int id = Array.IndexOf(SshNames, name);
			if (id < 0) throw new NativeException(271, "Unsupported SSH ECDSA curve: " + name);
			return id;
		}
	}
}
