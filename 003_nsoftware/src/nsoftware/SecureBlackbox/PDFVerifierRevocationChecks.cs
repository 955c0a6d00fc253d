namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Verifier revocation checks numbered like PDFSignerRevocationChecks.
	/// </summary>
	public enum PDFVerifierRevocationChecks {
		crcNone,
		crcAuto,
		crcAllCRL,
		crcAllOCSP,
		crcAllCRLAndOCSP,
		crcAnyCRL,
		crcAnyOCSP,
		crcAnyCRLOrOCSP,
		crcAnyOCSPOrCRL
	}
}
