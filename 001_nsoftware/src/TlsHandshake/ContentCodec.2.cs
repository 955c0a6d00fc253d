/*
 * Decodes gzip or zlib/deflate response bodies and gzip-compresses request bodies. SetEncoding
 * prepares a header buffer and one decoder, chosen by the UseDeflater flag, so that flag must be
 * set before SetEncoding. Decode then strips the gzip or zlib header, which may arrive across
 * several calls, and inflates the rest into _output, which the GetOutput methods read.
 * CompressAsync builds a gzip stream either at once or lazily through GzipReadStream. Reset drops
 * the per-body state.
 */
namespace TlsHandshake
{
	using System;
	using System.IO.Compression;
	using System.Threading.Tasks;
	using Buffers;
	
	internal class ContentCodec
	{
		private Inflater _inflater;
		private DeflateDecoder _deflateDecoder;
		private ByteBuffer _gzipHeader;
		private ByteBuffer _output;
		private bool _useDeflater = true;
		
		private byte[] _chunk;
		private string _encoding;
		private ContentStream _result;
		private bool _finished;
		private ByteBuffer _zlibHeader;
		
		public void Reset()
		{
			_inflater = null;
			_deflateDecoder = null;
			_gzipHeader = null;
			if (_output != null)
				_output._tTe();
			
			_encoding = null;
			_result = null;
			_zlibHeader = null;
		}
		
		public bool GetUseDeflater()
		{
			return _useDeflater;
		}
		
		public void SetUseDeflater(bool value)
		{
			_useDeflater = value;
		}
		
		public string GetEncoding()
		{
			return _encoding;
		}
		
		/// <summary>
		/// Any value other than gzip or deflate leaves every field unchanged, including the
		/// encoding.
		/// </summary>
		public void SetEncoding(string value)
		{
			if (value.Equals("gzip") || value.Equals("deflate"))
			{
				_gzipHeader = (value.Equals("gzip") ? new ByteBuffer() : null);
				_zlibHeader = (value.Equals("deflate") ? new ByteBuffer() : null);
				
				if (_chunk == null)
					_chunk = new byte[65536];
				
				if (_output == null)
					_output = new ByteBuffer(65536);
				else
					_output._tTe();
				
				if (_useDeflater)
					_deflateDecoder = new DeflateDecoder();
				else
					_inflater = new Inflater();
				
				_encoding = value;
			}
		}
		
		/// <summary>
		/// Returns false while the header is still incomplete. The bytes are kept, so the next call
		/// should pass only new data.
		/// </summary>
		public bool Decode(byte[] data, int offset, int count)
		{
			var read = 0;
			
			if (_gzipHeader != null)
			{
				_gzipHeader._9hg(data, offset, count);
				
				var pos = 0;
				var header = _gzipHeader._kZe();
				
				// The header must start with the magic bytes 1F 8B followed by method 08
				// (deflate).
				if (pos + 3 > header.Length)
					return false;
				else if (header[pos++] != 0x1F || header[pos++] != 0x8B || header[pos++] != 0x08)
					throw new HandshakeException(102, "The GZIP header is invalid.");
				
				if (pos + 7 > header.Length)
					return false;
				
				var flags = header[pos++];
				
				// Bits 0xE0 of the flag byte are reserved and must be zero.
				if ((flags & 0xE0) != 0)
					throw new HandshakeException(102, "The GZIP header is invalid.");
								
				// Skips the four-byte modification time, then the extra-flags byte and the OS
				// byte.
				pos += 4;
				pos++;
				pos++;
				
				if ((flags & 0x04) != 0)
				{
					if (pos + 2 > header.Length)
						return false;
					
					var first = header[pos++];
					if (first == -1)
						throw new HandshakeException(102, "The GZIP header is invalid.");
					var low = (byte)(first & 0xFF);
					
					var second = header[pos++];
					if (second == -1)
						throw new HandshakeException(102, "The GZIP header is invalid.");
					var high = (byte)(second & 0xFF);
					
					// The extra-field length is little-endian: low 0x10 and high 0x01 give 272
					// extra bytes to skip.
					var extraLength = (int)low + (int)(high << 8);
					
					if (pos + extraLength > header.Length)
						return false;
					
					for (var i = 0; i < extraLength; i++)
						pos++;
				}
				
				// The file name, and the comment under flag 0x10, are zero-terminated. If the
				// header ends before the terminator, the method waits for more bytes.
				if ((flags & 0x08) != 0)
				{
					while (pos < header.Length && header[pos++] != 0)  ;
					if (pos >= header.Length)
						return false;
				}
				
				if ((flags & 0x10) != 0)
				{
					while (pos < header.Length && header[pos++] != 0)  ;
					if (pos >= header.Length)
						return false;
				}
				
				// The header CRC is two bytes, skipped without checking.
				if ((flags & 0x02) != 0)
				{
					if (pos + 2 > header.Length)
						return false;
					pos++;
					pos++;
				}
				
				// Whatever follows the header is the start of the compressed data.
				data = ByteArrayUtil._1gA(header, pos, header.Length - pos);
				count = data.Length;
				offset = 0;
				_gzipHeader = null;
				_zlibHeader = null;
			}
			
			if (_zlibHeader != null)
			{
				_zlibHeader._9hg(data, offset, count);
				
				if (_zlibHeader._rlg() < 2)
					return false;
				
				var cmf = _zlibHeader._ZYe(0) & 0xFF;
				var flg = _zlibHeader._ZYe(1) & 0xFF;
				
				// A recognised zlib header is removed so the decoder sees raw deflate data.
				// Otherwise the buffered bytes are passed on whole.
				if (cmf == 0x78 && (flg == 0x01 || flg == 0x5E || flg == 0x9C || flg == 0xDA))
					data = _zlibHeader._yvF(2);
				else
					data = _zlibHeader._kZe();
				count = data.Length;
				offset = 0;
				_zlibHeader = null;
			}
			
			read = 0;
			_output._tEF();
			
			if (_useDeflater)
			{
				_deflateDecoder.Load(data, offset, count);
				
				// Reads 64 KiB at a time until a read returns 0. For example, 100 KiB of output
				// takes reads of 65536, 36864 and 0 bytes.
				do
				{
					read = _deflateDecoder.Read2(_chunk, 0, _chunk.Length);
					_output._9hg(_chunk, 0, read);
				} while (_deflateDecoder.GetRemaining() > 0);
			}
			else
			{
				_inflater._2GE(data, offset, count);
				
				do
				{
					read = _inflater._Ajf(_chunk, 0, _chunk.Length);
					_output._9hg(_chunk, 0, read);
				} while (_inflater._xsf() > 0);
			}
			
			return true;
		}
		
		public byte[] GetOutput()
		{
			return _output._5VA();
		}
		
		public int GetOutputLength()
		{
			return _output._rlg();
		}
		
		public byte[] GetOutputBytes()
		{
			return _output._kZe();
		}
		
		#region Async read
		
		public bool GetFinished()
		{
			return _finished;
		}
		
		public void SetFinished(bool value)
		{
			_finished = value;
		}
		
		public ContentStream GetResult()
		{
			return _result;
		}
		
		/// <summary>
		/// With lazy set, compression happens as the returned stream is read. Otherwise the whole
		/// input and source are compressed into memory now.
		/// </summary>
		public async Task<ContentStream> CompressAsync(byte[] input, ContentStream source, bool lazy)
		{
			_result = null;
			
			if (lazy)
			{
				_result = new GzipReadStream(input, source);
				return _result;
			}
			
			var buffer = new _3AB();
			var gzip = new GZipStream(ContentStream._q3B(buffer), CompressionMode.Compress);
			
			if (input != null && input.Length > 0)
				await gzip.WriteAsync(input, 0, input.Length);
			
			if (source != null)
			{
				var read = 0;
				
				var chunk = new byte[4096];
				while ((read = await source._MIE(chunk, 0, chunk.Length)) > 0)
					await gzip.WriteAsync(chunk, 0, read);
				
				chunk = null;
			}
			
			// Closing writes the gzip trailer, so the buffer's bytes are taken only after it.
			gzip.Close();
			
			_result = new _bve(buffer._VYC());
			return _result;
		}
		
		#endregion
	}
}
