using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace FtpClient
{
	/// <summary>
	/// Output stream that collects written bytes in memory
	/// </summary>
	internal sealed class ByteSink : StreamAdapter
	{
		private ByteBuffer buffer = new ByteBuffer();
		private bool closed = false;

		/// <summary>
		///Write bytes to the stream </summary>
		/// <param name="data">  bytes to write </param>
		/// <param name="offset">  offset in the buffer </param>
		/// <param name="count">  number of bytes to write </param>
		public override void Write(byte[] data,int offset,int count)
		{
			// Once Close has run, every later write throws, but bytes already collected can still
			// be taken.
			if (closed)
			{
				throw new IOException("Output stream was already closed.");
			}

			buffer.Append(data, offset, count);
		}

        public async override Task WriteAsync(byte[] data, int offset, int count, CancellationToken token)
        {
            if (closed)
            {
                throw new IOException("Output stream was already closed.");
            }

            buffer.Append(data, offset, count);
        }

		/// <summary>
		/// Only marks the sink closed; the buffered bytes are kept for TakeOutput.
		/// </summary>
		public override void Close()
		{
			closed = true;
		}

		/// <summary>
		/// Returns the collected bytes and empties the buffer, so a second call with no writes in
		/// between yields an empty array.
		/// </summary>
		public byte[] TakeOutput()
		{
			byte[] buff = buffer.ToArray();
			buffer.Clear();
			return buff;
		}
	}
}
