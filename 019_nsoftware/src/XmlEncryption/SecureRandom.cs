namespace XmlEncryption
{
	/// <summary>
	/// This is a helper to facilitate random byte generation.
	/// </summary>
	internal sealed class SecureRandom
	{
		private System.Security.Cryptography.RandomNumberGenerator generator;

		public SecureRandom()
		{
			generator = System.Security.Cryptography.RandomNumberGenerator.Create();
		}

		public void FillRandomBytes(byte[] buffer)
		{
			// Fills the whole buffer with cryptographically strong bytes. An empty buffer is left
			// as it is.
			generator.GetBytes(buffer);
		}
	}
}
