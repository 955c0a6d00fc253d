// Written from its callers (SBOCSPServer's signature algorithm identifier; SBCMS names the same writer): the RSA-PSS
// parameters of a key (RFC 4055 defaults: salt 20, MGF1 with SHA-1, trailer 1), the SRP key material type the signing
// helpers test against, and the RSASSA-PSS-params / RSAES-OAEP-params DER writers of TElRSAKeyMaterial's meta class
// (written as extensions: the first-commit meta class is not partial).
using SBConstants;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		public int SaltSize { get; set; } = 20;
		public int MGFAlgorithm { get; set; } = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		public int TrailerField { get; set; } = 1;
	}

	public class TElSRPKeyMaterial : TElPublicKeyMaterial
	{
		public TElSRPKeyMaterial(SBCryptoProv.TElCustomCryptoProvider Prov = null) : base(Prov) { }
	}

	public static class TElRSAKeyMaterialParams
	{
		static readonly byte[] OID_MGF1 = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x08 };
		static readonly byte[] OID_PSPECIFIED = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x09 };

		static byte[] Seq(byte[][] Elements)
		{
			return SBASN1.__Global.WriteArraySequence(System.Array.FindAll(Elements, e => e != null));
		}

		static byte[] HashId(int HashAlgorithm)
		{
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm)), SBASN1.__Global.WriteNULL() });
		}

		static byte[] Mgf(int HashAlgorithm)
		{
			return SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID_MGF1), HashId(HashAlgorithm) });
		}

		/// <summary>RSASSA-PSS-params; fields equal to their defaults are left out (DER).</summary>
		public static byte[] WritePSSParams(this TElRSAKeyMaterial.MetaClass Meta, int HashAlgorithm, int SaltSize, int MGFAlgorithm, int TrailerField)
		{
			int sha1 = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			return Seq(new byte[][] {
				HashAlgorithm != sha1 ? SBASN1.__Global.WritePrimitive(0xA0, HashId(HashAlgorithm)) : null,
				MGFAlgorithm != sha1 ? SBASN1.__Global.WritePrimitive(0xA1, Mgf(MGFAlgorithm)) : null,
				SaltSize != 20 ? SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteInteger(SaltSize, 2)) : null,
				TrailerField != 1 ? SBASN1.__Global.WritePrimitive(0xA3, SBASN1.__Global.WriteInteger(TrailerField, 2)) : null });
		}

		/// <summary>RSAES-OAEP-params; fields equal to their defaults are left out (DER).</summary>
		public static byte[] WriteOAEPParams(this TElRSAKeyMaterial.MetaClass Meta, int HashAlgorithm, int MGFAlgorithm, string StrLabel)
		{
			int sha1 = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
			byte[] label = System.Text.Encoding.UTF8.GetBytes(StrLabel ?? "");
			return Seq(new byte[][] {
				HashAlgorithm != sha1 ? SBASN1.__Global.WritePrimitive(0xA0, HashId(HashAlgorithm)) : null,
				MGFAlgorithm != sha1 ? SBASN1.__Global.WritePrimitive(0xA1, Mgf(MGFAlgorithm)) : null,
				label.Length > 0 ? SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteArraySequence(new byte[][] { SBASN1.__Global.WriteOID(OID_PSPECIFIED), SBASN1.__Global.WriteOctetString(label) })) : null });
		}
	}
}
