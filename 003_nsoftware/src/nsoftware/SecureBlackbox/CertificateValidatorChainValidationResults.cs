namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Chain validation results; zero, the default value, is cvtValid.
	/// </summary>
	public enum CertificateValidatorChainValidationResults {
		cvtValid,
		cvtValidButUntrusted,
		cvtInvalid,
		cvtCantBeEstablished
	}
}
