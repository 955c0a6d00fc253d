namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Interim results sharing names and values with the chain results enum.
	/// </summary>
	public enum CertificateValidatorInterimValidationResults {
		cvtValid,
		cvtValidButUntrusted,
		cvtInvalid,
		cvtCantBeEstablished
	}
}
