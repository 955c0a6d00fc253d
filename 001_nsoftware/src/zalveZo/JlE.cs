namespace zalveZo
{
	internal sealed class JlE
	{
		// Position up to which the line was read and the length of its EOL.
		private int infoUpTo = 0;
		private int eolLength = 0;

		/// <summary>
		/// infoUpTo is the position up to which the line was read, and eolLength is the length of
		/// its line ending.
		/// </summary>
		internal JlE(int infoUpTo, int eolLength) {
			this.infoUpTo = infoUpTo;
			this.eolLength = eolLength;
		}
	}
}
