/*
 * Compresses a source stream on demand. When a read finds the buffer empty, it pulls 4096-byte
 * blocks from the source through GZipStream into _compressed until some output appears, then
 * serves reads from that snapshot. When the source returns 0, the gzip stream is closed and its
 * trailer plus any remaining output become the last buffer. _finished then stops further fills, so
 * reads return 0, or -1 for ReadByte. Any input given to the constructor is compressed ahead of
 * the source.
 */
namespace TlsHandshake
{
	using System;
	using System.IO.Compression;
	using System.Threading;
	using System.Threading.Tasks;
	using Buffers;
	
	// Incrementally gzip-compresses a body read from the specified
	// underlying reader into the internal buffer so it can
	// be serviced by subsequent reads on this object. Note: this
	// class exposes a continuous stream to its users and it makes an
	// effort to isolate the underlying reader's discontinuities.
	internal class GzipReadStream : ContentStream
	{
		private ContentStream _source;
		private bool _finished;
		private _3AB _compressed;
		private byte[] _buffer;
		private int _length;
		private int _position;
		
		private GZipStream _gzip;
		
		public GzipReadStream(byte[] input, ContentStream source)
		{
			_compressed = new _3AB();
			// _length starts at 0, so the first read always triggers a fill.
			_buffer = ByteArrays._Gyf;
			
			_source = source;
			
			try
			{
				_gzip = new GZipStream(ContentStream._q3B(_compressed), CompressionMode.Compress);
				
				if (input != null && input.Length > 0)
					_gzip.Write(input, 0, input.Length);
			}
			catch (Exception)
			{
				// don't handle exceptions; we'll return/throw empty stream next
				// time we try to read, so the body reader consumer can handle it
			}
		}
		
		public override int ReadByte()
		{
			if (Remaining() == 0)
			{
				Fill();
				
				if (Remaining() == 0)
					return -1;
			}
			
			return _buffer[_position++];
		}
		
		public override int ReadAll(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}

		public override async Task<int> ReadAllAsync(byte[] buffer)
		{
			return await _MIE(buffer, 0, buffer.Length);
		}
		
		/// <summary>
		/// Loops over several fills, so one call can return more than one buffer's worth. It stops
		/// short only when the source is exhausted.
		/// </summary>
		public override int Read(byte[] buffer, int offset, int count)
		{
			var total = 0;
			
			while (total < count)
			{
				if (Remaining() == 0)
					Fill();
				
				if (Remaining() == 0)
					break;
				
				var size = Math.Min(count - total, Remaining());
				Array.Copy(_buffer, _position, buffer, offset + total, size);
				total += size;
				_position += size;
			}
			
			return total;
		}
		
		public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			var total = 0;
			
			while (total < count)
			{
				if (Remaining() == 0)
					await FillAsync();
				
				if (Remaining() == 0)
					break;
				
				var size = Math.Min(count - total, Remaining());
				Array.Copy(_buffer, _position, buffer, offset + total, size);
				total += size;
				_position += size;
			}
			
			return total;
		}
		
		/// <summary>
		/// Adds the bytes still in the buffer to what the source reports, and never returns less
		/// than 0.
		/// </summary>
		public override int GetAvailable()
		{
			var available = Remaining() + _source.GetAvailable();
			
			if (available <= 0)
				return 0;
			else
				return available;
		}
		
		public override void Close2()
		{
			_source.Close2();
			_source = null;
		}
		
		private void Fill()
		{
			if (!_finished)
			{
				do
				{
					// GZipStream holds data internally, so a write may produce no output yet. The
					// loop keeps reading until some output appears.
					var chunk = new byte[4096];
					var read = _source.Read(chunk, 0, chunk.Length);
					
					if (read > 0)
					{
						_gzip.Write(chunk, 0, read);

						if (_compressed._e5B() > 0)
						{
							_buffer = _compressed._VYC();
							_position = 0;
							_length = _buffer.Length;
							
							_compressed._05d();
							
							break;
						}
					}
					else
					{
						// Closing flushes the final block and the trailer, which is why the last
						// buffer is taken after the close.
						_gzip.Close();
						_buffer = _compressed._VYC();
						_position = 0;
						_length = _buffer.Length;
						_finished = true;
						break;
					}
				} while (Remaining() == 0);
			}
		}
		
		#region Async read
		
		/// <summary>
		/// Follows the same steps as Fill, but awaits the source read and the gzip write.
		/// </summary>
		private async Task FillAsync()
		{
			if (!_finished)
			{
				do
				{
					var chunk = new byte[4096];
					var read = await _source._MIE(chunk, 0, chunk.Length);
					
					if (read > 0)
					{
						await _gzip.WriteAsync(chunk, 0, read);

						if (_compressed._e5B() > 0)
						{
							_buffer = _compressed._VYC();
							_position = 0;
							_length = _buffer.Length;
							
							_compressed._05d();
							
							break;
						}
					}
					else
					{
						_gzip.Close();
						_buffer = _compressed._VYC();
						_position = 0;
						_length = _buffer.Length;
						_finished = true;
						break;
					}
				} while (Remaining() == 0);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Returns the unread bytes left in the current buffer.
		/// </summary>
		private int Remaining()
		{
			return _length - _position;
		}
	}
}
