// Written from its caller: TElSimpleSAMLServer.EnsureKeysReady names its self-signed certificate through
// SetIssuer/SetSubject with the plain-string name parts (SBX509.TName); they fill the issuer/subject RDNs.
namespace SBXMLSAMLCommon
{
	internal static class TElX509CertificateExNames
	{
		static void Fill(SBRDN.TElRelativeDistinguishedName RDN, SBX509.TName Name)
		{
			RDN.Clear();
			Put(RDN, SBConstants.__Global.SB_CERT_OID_COUNTRY, Name.Country, 19);
			Put(RDN, SBConstants.__Global.SB_CERT_OID_ORGANIZATION, Name.Organization, 12);
			Put(RDN, SBConstants.__Global.SB_CERT_OID_COMMON_NAME, Name.CommonName, 12);
			Put(RDN, SBConstants.__Global.SB_CERT_OID_EMAIL, Name.EMailAddress, 22);
		}

		static void Put(SBRDN.TElRelativeDistinguishedName RDN, byte[] OID, string Value, byte Tag)
		{
			if (!string.IsNullOrEmpty(Value))
				RDN.Add(OID, SBStrUtils.__Global.StrToUTF8(Value), Tag);
		}

		public static void SetIssuer(this SBX509Ex.TElX509CertificateEx Cert, SBX509.TName Name)
		{
			Fill(Cert.IssuerRDN, Name);
		}

		public static void SetSubject(this SBX509Ex.TElX509CertificateEx Cert, SBX509.TName Name)
		{
			Fill(Cert.SubjectRDN, Name);
		}
	}
}
