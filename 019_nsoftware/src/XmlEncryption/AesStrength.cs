namespace XmlEncryption
{
	/// <summary>
	/// Contains key and salt lengths for an AES strength.
	/// </summary>
	internal sealed class AesStrength
	{
		public int GetKeyLength()
		{
			return this.keyLength;
		}

		public int GetSaltLength()
		{
			return this.saltLength;
		}
		
		private int keyLength = 0;
		private int saltLength = 0;
		
		/// <summary>
		/// Initializes with input strength.
		/// </summary>
		/// <param name="strength">Strength of AES encryption: 3 - 256-bit, 2 - 192-bit, 1 - 128-bit.</param>
		public AesStrength(int strength)
		{
			// The lengths are in bytes: 32, 24 or 16 for 256-, 192- or 128-bit keys. Any other
			// strength throws.
			if (strength == 3) {
				this.keyLength = 32;
			} else if (strength == 2) {
				this.keyLength = 24;
			} else if (strength == 1) {
				this.keyLength = 16;
			} else {
				throw new System.IO.IOException("Unknown level of AES encryption strength.");
			}
			// The salt is half the key length: 16, 12 or 8 bytes.
			this.saltLength = this.keyLength/2;
		}
	}
}
