/*
 * Wraps two streaming transforms behind byte-array calls. WriteRangeAsync pushes bytes through an
 * ArchiveStreamWriter into a MemoryStream and returns what was produced. WriteRecordAsync and
 * TransferAsync feed a growing MemoryBufferStream into an ArchiveWriter and pull its output. Both
 * sides are created on first use and kept for later calls, so one instance carries state across
 * chunks, and IOExceptions are rethrown as ArchiveException.
 */
namespace XmlEncryption
{
	internal sealed class TarWriter
	{
		private System.IO.MemoryStream zipStream = null;
		private MemoryBufferStream _tarInput = null;
		private ArchiveStreamWriter _tarOutput = null;
		private ArchiveWriter _tarReader = null;
		private int _bufferSize = 4;

		public TarWriter()
		{

		}

		public async System.Threading.Tasks.Task<byte[]> WriteAllAsync(byte[] inputBytes)
		{
			return await WriteRangeAsync(inputBytes, 0, inputBytes.Length);
		}

		public async System.Threading.Tasks.Task<byte[]> WriteRangeAsync(byte[] inputBytes, int startPos, int bytesLength)
		{
			try
			{
				if (zipStream == null)
				{
					// Avoid initializing the zip output until first write.
					zipStream = new System.IO.MemoryStream();
					_tarOutput = new ArchiveStreamWriter((ByteStream)(System.IO.Stream)zipStream);
					_tarOutput.k(true);
					_tarOutput.m(_bufferSize);
				}

				await _tarOutput.BR(inputBytes, startPos, bytesLength);
				await _tarOutput.d();
				// The bytes are taken and the length is then reset to 0, so each call returns only
				// the output produced during that call and not earlier bytes.
				var result = zipStream.ToArray();
				zipStream.SetLength(0);
				return result;
			}
			catch (System.IO.IOException ex)
			{
				throw new ArchiveException(ex);
			}
		}

		public async System.Threading.Tasks.Task WriteRecordAsync(byte[] tarFile, int offset, int bytesNum)
		{
			try
			{
				if (_tarInput == null)
				{
					// The first chunk creates the input stream and the reader, and later chunks
					// are appended to that same stream.
					_tarInput = new MemoryBufferStream(StringUtils.m(tarFile, offset, bytesNum));

					_tarReader = new ArchiveWriter((ByteStream)_tarInput);
					_tarReader.p(true);
					_tarReader.X(true);
				}
				else
				{
					// Write copies at the current position without moving it, so the read position
					// is saved, set to the end for the append, and then restored, letting reading
					// resume after the last consumed byte.
					int readPosition = _tarInput.position;
					_tarInput.position = _tarInput.buffer.Length;
					_tarInput.Write(tarFile, offset, bytesNum);
					_tarInput.position = readPosition;
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new ArchiveException(ex);
			}
		}

		/// <summary>
		/// Appends the chunk, then drains the reader in 2000-byte reads until a read returns 0 or
		/// less, and returns everything collected.
		/// </summary>
		public async System.Threading.Tasks.Task<byte[]> CopyBlocksAsync(byte[] tarFile, int offset, int bytesNum)
		{
			await WriteRecordAsync(tarFile, offset, bytesNum);
			byte[] buffer = new byte[2000];
			ByteBuffer4 output = new ByteBuffer4();
			int readLength;
			while ((readLength = await TransferAsync(buffer, 0, buffer.Length)) > 0)
			{
				output.f(buffer, 0, readLength);
			}
			return output.n();
		}

		/// <summary>
		/// Either side may not have been created yet, so each one is flushed only if it exists.
		/// </summary>
		public void Flush()
		{
			try
			{
				if (_tarOutput != null)
					_tarOutput.VF();
				if (_tarReader != null)
					_tarReader.VF();
			}
			catch (System.IO.IOException e)
			{
				throw new ArchiveException(e);
			}
		}

		/// <summary>
		/// WriteRecordAsync must run first; before that _tarReader is null, and the read call
		/// throws NullReferenceException.
		/// </summary>
		public async System.Threading.Tasks.Task<int> TransferAsync(byte[] buffer, int offset, int count)
		{

			int readLength;

			try
			{
				readLength = await ((ByteStream)_tarReader).S(buffer, offset, count);
				return readLength;
			}
			catch (System.IO.IOException ex)
			{
				throw new ArchiveException(ex);
			}
		}
	}
}
