/*
 * Pairs a byte array with a mutable integer position that starts at zero.
 */
using System.Web;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Security;

namespace App.Transactions
{
	internal sealed class ByteBuffer
	{
		internal byte[] Data;

		internal int Position = 0;
	}
}
