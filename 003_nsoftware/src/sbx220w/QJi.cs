/*
 * Declares an empty public class that has only a parameterless constructor and is marked by an
 * attribute naming SOAPResponseTypeEnum.
 */
using zK = nsoftware.SecureBlackbox.K;
using zr = nsoftware.SecureBlackbox.L;
using zj = nsoftware.SecureBlackbox.L0;
using zG = nsoftware.SecureBlackbox.G;
using zT = nsoftware.SecureBlackbox.L3;
using zO = nsoftware.SecureBlackbox.RW;

namespace sbx220w
{
	[zT("SOAPResponseTypeEnum")]
	public class QJi
	{
		public QJi()
		{
		}
	}
}
