/*
 * Wraps a DeflateStream over a growing MemoryStream so that raw deflate data can be fed in pieces
 * and read out.
 */
namespace TlsHandshake
{
	using System.IO;
	using System.IO.Compression;
	
	internal class DeflateDecoder
	{
		private DeflateStream _deflate;
		private MemoryStream _input = new MemoryStream();
		private int _lastRead;
		
		public DeflateDecoder()
		{
			_deflate = new DeflateStream(_input, CompressionMode.Decompress);
		}

		public void Load(byte[] data, int offset, int count)
		{
			_input.Write(data, offset, count);
			// Seeks back over the bytes just written so the decompressor reads them next.
			_input.Seek(-count, SeekOrigin.Current);
			_lastRead = count;
		}
		
		public int Read2(byte[] buffer, int offset, int count)
		{
			_lastRead = _deflate.Read(buffer, offset, count);
			return _lastRead;
		}
		
		public int GetRemaining()
		{
			if (_lastRead == 0)
				return 0;
			else
				return (int)_input.Length;
		}
	}
}
