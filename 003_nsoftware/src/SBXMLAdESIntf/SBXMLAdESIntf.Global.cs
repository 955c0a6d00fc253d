// Written from its callers (the unit's __Global is absent from the first commit): the certificates, CRLs and OCSP
// responses held by XAdES certificate/revocation values copied into storages (an OCSP copy is tagged with its source), the
// worse of two chain validities (SBJAdES' ranking), and the empty date test of XML date values.
using System;

namespace SBXMLAdESIntf
{
	public partial class __Global
	{
		public static void ExtractCertsFromCertificateValues(SBXMLAdES.TElXMLCertificateValues Values, SBCustomCertStorage.TElCustomCertStorage Certs, short Source)
		{
			if (Values == null || Values.IsEmpty())
				return;
			for (int i = 0; i < Values.EncapsulatedX509Certificates.Count; i++)
			{
				SBX509.TElX509Certificate Cert = Values.EncapsulatedX509Certificates[i];
				if (Cert != null && Certs.IndexOf(Cert) < 0)
					Certs.Add(Cert, true);
			}
		}

		public static void ExtractCRLsFromRevocationValues(SBXMLAdES.TElXMLRevocationValues Values, SBCRLStorage.TElCustomCRLStorage CRLs, short Source)
		{
			if (Values == null || Values.IsEmpty())
				return;
			for (int i = 0; i < Values.CRLValues.Count; i++)
				if (CRLs.IndexOf(Values.CRLValues[i]) < 0)
					CRLs.Add(Values.CRLValues[i]);
		}

		public static void ExtractOCSPsFromRevocationValues(SBXMLAdES.TElXMLRevocationValues Values, SBOCSPStorage.TElOCSPResponseStorage OCSPResponses, short Source)
		{
			if (Values == null || Values.IsEmpty())
				return;
			for (int i = 0; i < Values.OCSPValues.Count; i++)
			{
				if (OCSPResponses.IndexOfSameResponse(Values.OCSPValues[i]) >= 0)
					continue;
				SBOCSPClient.TElOCSPResponse Copy = new SBOCSPClient.TElOCSPResponse();
				Copy.Assign(Values.OCSPValues[i]);
				Copy.Source = Source;
				OCSPResponses.Add(Copy);
			}
		}

		public static SBX509.TSBCertificateValidity ChooseWorstCertificateValidity(SBX509.TSBCertificateValidity A, SBX509.TSBCertificateValidity B)
		{
			return SBJAdES.__Global.ChooseWorstCertificateValidity(A, B);
		}

		public static bool IsEmptyDateTimeXML(DateTime Value)
		{
			return SBDateUtils.__Global.IsEmptyDateTime(Value);
		}
	}
}
