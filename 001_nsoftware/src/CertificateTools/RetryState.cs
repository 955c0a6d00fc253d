namespace CertificateTools {
	/// <summary>
	/// A class that holds runtime state.
	/// </summary>
	internal class RetryState {
		/// <summary>
		/// Attempts starts at zero and Details stays null until set.
		/// </summary>
		public int Attempts;

		public PreauthData Details;

		/// <summary>The number of retries, 5 by default.</summary>
		public int Retries = 5;

		/// <summary>The ErrorCollection container.</summary>
		public ErrorCollection Errors = new ErrorCollection();
	}
}
