// Minimal declaration (issue 21): only the members Core.ProviderSettings (the global settings every CamelCase
// component engine reads and writes) names. The first-commit unit stays out of the build; this holds the setting.
namespace SBOCSPClient
{
	// CertificateLoader's OCSP path; the response parser (SBOCSPClient's TElOCSPResponse) stays out, so loading raises "unsupported".
	public class TElOCSPResponse
	{
		public void Load(byte[] Buffer, int StartIndex, int Count) { throw new System.NotSupportedException("OCSP responses are not supported"); }
		// The OCSP response lists (Core.OcspResponseList) compare responses through it; no response is ever loaded here.
		public bool EqualsTo(TElOCSPResponse Other) { throw new System.NotSupportedException("OCSP responses are not supported"); }
		// The PKCS#7 messages' revocation info (issue 21): the OID a response was stored under; saving raises "unsupported" too.
		public byte[] OriginalOID;
		public bool IsBasic { get { return false; } }
		public bool Save(ref byte[] Buffer, int StartIndex, ref int Size) { throw new System.NotSupportedException("OCSP responses are not supported"); }
		public bool SaveFull(ref byte[] Buffer, int StartIndex, ref int Size) { throw new System.NotSupportedException("OCSP responses are not supported"); }
	}

	public class TElOCSPResponseObjectFactory
	{
		public bool UseObjectCaching;
	}

	public class __Global
	{
		static int G_OCSPHashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		static readonly TElOCSPResponseObjectFactory G_Factory = new TElOCSPResponseObjectFactory();

		public static int GetOCSPHashAlgorithm() { return G_OCSPHashAlgorithm; }
		public static void SetOCSPHashAlgorithm(int value) { G_OCSPHashAlgorithm = value; }
		public static TElOCSPResponseObjectFactory OCSPResponseObjectFactory() { return G_Factory; }
	}
}
