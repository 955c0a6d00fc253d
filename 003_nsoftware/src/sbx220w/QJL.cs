/*
 * Declares an empty public class that has only a parameterless constructor and is marked by an
 * attribute naming SOAPProtocolVersion.
 */
using System;
using zK = nsoftware.SecureBlackbox.K;
using zr = nsoftware.SecureBlackbox.L;
using zj = nsoftware.SecureBlackbox.L0;
using zF = nsoftware.SecureBlackbox.L2;
using zG = nsoftware.SecureBlackbox.G;
using zT = nsoftware.SecureBlackbox.L3;
using zO = nsoftware.SecureBlackbox.RW;
using zN = nsoftware.SecureBlackbox.RU;
using zv = System.String;

namespace sbx220w
{
	[zT("SOAPProtocolVersion")]
	public class QJL
	{
		public QJL()
		{
		}
	}
}
