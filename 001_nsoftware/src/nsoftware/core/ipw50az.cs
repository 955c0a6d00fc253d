/*
 * Limits a stream to a byte count, optionally after skipping a prefix; a remaining count of -1
 * means no limit.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipw50az:ipw50n
	{
		private ipw50n source;
		private long remaining;
		private System.IO.IOException pendingError = null;
		internal ipw50az(ipw50n stream, long skip, long length)
		{
			source = stream;
			try
			{
				if (stream.a(skip) != skip)
				{
					// A short skip is not thrown here. It is saved and thrown by the first read.
					pendingError = new System.IO.IOException();
				}
			}
			catch (System.IO.IOException ioe)
			{
				pendingError = ioe;
			}
			remaining = length;
		}
		internal ipw50az(ipw50n stream, long length)
		{
			source = stream;
			remaining = length;
		}
		public override int a(byte[] buffer, int offset, int count)
		{
			if (offset + count > buffer.Length)
			{
				// Clamps the count to the space left in buffer, then copies byte by byte through
				// b(), so the limit applies per byte. End of data gives a count below the request,
				// down to 0 rather than -1.
				count = buffer.Length - offset;
			}
			int i = 0;
			for ( ; i < count; i++)
			{
				int value = b();
				if (value == - 1)
				{
					break;
				}
				buffer[offset++] = (byte) value;
			}
			return i;
		}
		public override int b()
		{
			if (pendingError != null)
			{
				throw pendingError;
			}
			int result;
			if (remaining == - 1L)
			{
				result = source.b();
			}
			else if (remaining > 0L)
			{
				remaining--;
				result = source.b();
			}
			else
			{
				result = - 1;
			}
			return result;
		}
		public override void  a()
		{
			source.a();
		}
	}
}
