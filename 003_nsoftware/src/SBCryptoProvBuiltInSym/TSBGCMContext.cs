#if !SBFIPS

using SBConstants;
using SBUtils;
using SBSymmetricCrypto;

using System.Runtime.CompilerServices;
using System.Security.Cryptography;

#pragma warning disable 1591

namespace SBCryptoProvBuiltInSym
{
	public struct TSBGCMContext
	{
		public uint IV0;
		public uint IV1;
		public uint IV2;
		public uint IV3;
		public ulong H0;
		public ulong H1;
		public ulong Y0;
		public ulong Y1;
		public ulong Ctr0;
		public ulong Ctr1;
		public ulong ASize;
		public ulong PSize;
		public ulong[] HTable;
		public byte[] TmpY;
	}


}
#endif
