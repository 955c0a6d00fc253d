/*
 * Carries an encoded element's bytes plus the ExtraLength count BuildBlock sets.
 */
namespace FtpClient
{
	// internal
	internal sealed class EncodedBlock
	{
		internal byte[] Bytes;		// entire encoding
		internal int ExtraLength = 0;
	public EncodedBlock()
		{
		}
	}

}
