/*
 * Provides three entry points that build key blobs from five big numbers, all funnelling into _kQ.
 * ExportKeyBlob passes null as the second number, the default variant uses blob type _baG with no
 * extra data, and the named variant uses _zUE and forwards a name and two byte arrays.
 */
using TlsHandshake;
using System.Runtime;

namespace TlsHandshake
{
	internal partial class CngKeyBlobHelper
	{
		public static byte[] ExportKeyBlob(BigNumber first, BigNumber third, BigNumber fourth, BigNumber fifth)
		{
			return CngKeyBlobHelper.ExportDefaultKeyBlob(first, null, third, fourth, fifth);
		}

		public static byte[] ExportDefaultKeyBlob(BigNumber first, BigNumber second, BigNumber third, BigNumber fourth, BigNumber fifth)
		{
			return CngKeyBlobHelper._kQ(first, second, third, fourth, fifth, NCryptConstants._baG, null, null, null);
		}

		public static byte[] ExportNamedKeyBlob(BigNumber first, BigNumber second, BigNumber third, BigNumber fourth, BigNumber fifth, string name, byte[] firstData, byte[] secondData)
		{
			return CngKeyBlobHelper._kQ(first, second, third, fourth, fifth, NCryptConstants._zUE, name, firstData, secondData);
		}
	}
}
