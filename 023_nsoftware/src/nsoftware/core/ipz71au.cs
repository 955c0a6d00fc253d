/*
 * Holds the cipher mode, padding mode and IV that a transform state carries.
 */
using System.Security.Cryptography;

namespace nsoftware.core
{
	internal class ipz71au
	{
		internal CipherMode mode;
		internal PaddingMode padding;
		internal byte[] iv;
	}
}
