namespace CertificateTools {
	/// <summary>
	/// A True or False wrapper, shared by reference.
	/// </summary>
	internal class ToggleState {
		/// <summary>The true/false value.</summary>
		public bool Enabled;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ToggleState(bool enabled) {
			// A class rather than a bool, so every holder of the same instance sees changes to
			// Enabled.
			Enabled = enabled;
		}
	}
}
