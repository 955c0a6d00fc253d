using SBCRL;
using SBOCSPClient;
using SBX509;
using System;

// Absent from the first commit, written from its callers: the validator's log (GetDefaultLogger, the InternalLogger
// the engines read as Log.Text). Each step writes one line; begin/end pairs indent the lines between them.
namespace SBCertValidator
{
	public class TElX509CertificateValidatorLogger : SBBaseClasses.TSBDisposableBase
	{
		static readonly string[] ReasonNames = { "bad data", "revoked", "not yet valid", "expired", "invalid signature", "unknown CA",
			"CA unauthorized", "CRL not verified", "OCSP not verified", "identity mismatch", "no key usage", "blocked", "failure",
			"chain loop", "weak algorithm" };

		public readonly SBStringList.TElStringList Log = new SBStringList.TElStringList();
		public TSBX509CertificateValidatorConfigurationType ValidatorConfigurationType;
		int FLevel;

		public void Reset()
		{
			Log.Clear();
			FLevel = 0;
		}

		public void AddLogEntry(string Entry)
		{
			Log.Add(new string(' ', FLevel * 2) + Entry);
		}

		public string GetValidityString(TSBCertificateValidity Validity)
		{
			return Validity.ToString();
		}

		public string GetValidityReasonString(int Reason)
		{
			string s = "";
			for (int i = 0; i < ReasonNames.Length; i++)
				if ((Reason & (1 << i)) != 0)
					s = s + (s.Length > 0 ? ", " : "") + ReasonNames[i];
			return s.Length > 0 ? s : "none";
		}

		void Begin(string Entry) { AddLogEntry(Entry); FLevel++; }

		void End(string Entry) { if (FLevel > 0) FLevel--; AddLogEntry(Entry); }

		string Result(TSBCertificateValidity Validity, int Reason)
		{
			return "validity " + GetValidityString(Validity) + ", reason " + GetValidityReasonString(Reason);
		}

		public void CertificateProcessingBegin(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason)
		{
			Begin("Processing certificate " + __Global.GetCertIdentifierForLogger(Certificate, true) + " (" + Result(Validity, Reason) + ")");
		}

		public void CertificateProcessingEnd(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason)
		{
			End("Certificate processed: " + Result(Validity, Reason));
		}

		public void CertificateValidationBegin(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBCertificateValidity Validity, int Reason)
		{
			Begin("Validating certificate " + __Global.GetCertIdentifierForLogger(Certificate, false) + " against CA " + __Global.GetCertIdentifierForLogger(CACertificate, false));
		}

		public void CertificateValidationEnd(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBCertificateValidity Validity, int Reason)
		{
			End("Certificate validated: " + Result(Validity, Reason));
		}

		public void CertificateCRLRevocationCheckBegin(TElX509Certificate Certificate, DateTime ValidityMoment)
		{
			Begin("CRL revocation check of " + __Global.GetCertIdentifierForLogger(Certificate, false) + " at " + SBDateUtils.__Global.DateTimeToString(ValidityMoment));
		}

		public void CertificateCRLRevocationCheckEnd(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason, bool CRLFound)
		{
			End("CRL revocation check done" + (CRLFound ? "" : " (no CRL found)") + ": " + Result(Validity, Reason));
		}

		public void CertificateOCSPRevocationCheckBegin(TElX509Certificate Certificate, DateTime ValidityMoment)
		{
			Begin("OCSP revocation check of " + __Global.GetCertIdentifierForLogger(Certificate, false) + " at " + SBDateUtils.__Global.DateTimeToString(ValidityMoment));
		}

		public void CertificateOCSPRevocationCheckEnd(TElX509Certificate Certificate, TSBCertificateValidity Validity, int Reason, bool OCSPFound)
		{
			End("OCSP revocation check done" + (OCSPFound ? "" : " (no OCSP response found)") + ": " + Result(Validity, Reason));
		}

		public void CRLValidationBegin(TElAbstractCRL CRL, DateTime ValidityMoment)
		{
			Begin("Validating CRL at " + SBDateUtils.__Global.DateTimeToString(ValidityMoment));
		}

		public void CRLValidationEnd(TElAbstractCRL CRL, bool Valid, int Reason)
		{
			End("CRL " + (Valid ? "valid" : "not valid") + ", reason " + GetValidityReasonString(Reason));
		}

		public void OCSPValidationBegin(TElOCSPResponse Response, DateTime ValidityMoment)
		{
			Begin("Validating OCSP response at " + SBDateUtils.__Global.DateTimeToString(ValidityMoment));
		}

		public void OCSPValidationEnd(TElOCSPResponse Response, bool Found, TSBCertificateValidity Validity, int Reason)
		{
			End("OCSP response validated" + (Found ? "" : " (certificate not found in it)") + ": " + Result(Validity, Reason));
		}
	}
}
