/*
 * Exposes a window of an inner ContentStream, passing reads through byte by byte until a byte
 * budget is spent and then reporting end of data. The offset constructors seek the inner stream
 * first and keep any seek failure until the first read, and Close closes the inner stream unless
 * told not to.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake
{
	internal class LengthLimitedStream : ContentStream
	{
		private ContentStream _inner;

		/// <summary>
		/// Bytes still allowed; -1 means no limit, so every read passes straight through.
		/// </summary>
		private long _remaining;

		private IOException _pendingError;

		private bool _closeInner = true;

		internal LengthLimitedStream(ContentStream stream, long offset, long length)
			: this(stream, offset, length, closeInner: true)
		{
		}

		internal LengthLimitedStream(ContentStream stream, long offset, long length, bool closeInner)
		{
			_inner = stream;
			try
			{
				// A seek that lands elsewhere or throws is not raised here; the error is stored
				// and thrown by every later read.
				if (stream.Seek(offset) != offset)
				{
					_pendingError = new IOException();
				}
			}
			catch (IOException error)
			{
				_pendingError = error;
			}
			_remaining = length;
			_closeInner = closeInner;
		}

		internal LengthLimitedStream(ContentStream stream, long length)
		{
			_inner = stream;
			_remaining = length;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			// Count is clipped to the buffer end, and each byte goes through ReadByte so the
			// budget and any pending error apply.
			if (offset + count > buffer.Length)
			{
				count = buffer.Length - offset;
			}
			int read = 0;
			for (; read < count; read++)
			{
				int value = ReadByte();
				if (value == -1)
				{
					break;
				}
				buffer[offset++] = (byte)value;
			}
			return read;
		}

		public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			if (offset + count > buffer.Length)
			{
				count = buffer.Length - offset;
			}
			int i;
			for (i = 0; i < count; i++)
			{
				int num = ReadByte();
				if (num == -1)
				{
					break;
				}
				buffer[offset++] = (byte)num;
			}
			return i;
		}

		public override int ReadByte()
		{
			if (_pendingError != null)
			{
				throw _pendingError;
			}
			if (_remaining == -1)
			{
				return _inner.ReadByte();
			}
			if (_remaining > 0)
			{
				_remaining--;
				return _inner.ReadByte();
			}
			return -1;
		}

		public override void Close()
		{
			if (_closeInner)
			{
				_inner.Close();
			}
		}
	}
}
