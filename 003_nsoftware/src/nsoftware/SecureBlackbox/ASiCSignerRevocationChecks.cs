namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Revocation check modes numbered zero to eight in listed order.
	/// </summary>
	public enum ASiCSignerRevocationChecks {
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
