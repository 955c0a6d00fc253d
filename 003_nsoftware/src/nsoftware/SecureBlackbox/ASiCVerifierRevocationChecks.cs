namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Nine revocation check names matching ASiCSignerRevocationChecks value for value.
	/// </summary>
	public enum ASiCVerifierRevocationChecks {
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
