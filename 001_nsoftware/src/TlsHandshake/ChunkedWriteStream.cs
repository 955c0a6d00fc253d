/*
 * Frames written bytes in HTTP chunked transfer coding and sends them from a background thread.
 * Write queues a copy and starts SendLoop on first use. SendLoop sends each queued chunk as a size
 * line, the data and two closing bytes. Only after Close, and only once the queue is empty, does
 * it send the zero-size terminator and exit.
 */
namespace TlsHandshake
{
	using System.Threading;
	using Buffers;
	
	internal class ChunkedWriteStream : ContentStream
	{
		private long _length;
		
		private object _sync;
		private bool _closed;
		private IPropertyAccessor _writer;
		private bool _started;
		
		private ObjectList _chunks = new ObjectList();
		
		public ChunkedWriteStream(object sync, IPropertyAccessor writer)
		{
			_sync = sync;
			_writer = writer;
		}
		
		/// <summary>
		/// Peeks at the first byte of the oldest unsent chunk without removing it.
		/// </summary>
		public override int ReadByte()
		{
			if (_chunks._1ld() <= 0)
				return -1;
			
			return ((byte[])_chunks._dXf(0))[0];
		}
		
		/// <summary>
		/// Counts bytes that are queued but not yet sent.
		/// </summary>
		public long GetLength()
		{
			return _length;
		}
		
		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (_sync)
			{
				_chunks.Add(ByteArrayUtil._1gA(buffer, offset, count));
				_length += count;
			}
			
			if (!_started)
			{
				_started = true;
				new Thread(SendLoop).Start();
			}
		}
		
		public override void Close()
		{
			lock (_sync)
			{
				_closed = true;
			}
		}
		
		private void SendLoop()
		{
			while (true)
			{
				lock (_sync)
				{
					if (_chunks._1ld() > 0)
					{
						var chunk = (byte[])_chunks._dXf(0);
						_chunks._Nif(0);
						_length -= chunk.Length;
						
						var header = ByteArrayUtil._1Of(ByteArrayUtil._kHe(chunk.Length) + "\r\n");
						_writer._v4B(header, 0, header.Length, 1);
						
						_writer._v4B(chunk, 0, chunk.Length, 2);
						
						_writer._v4B(ByteArrays._yGE, 0, 2, 1);
						continue;
					}
					
					if (_closed)
					{
						var end = ByteArrayUtil._1Of("0\r\n\r\n");
						_writer._v4B(end, 0, end.Length, 1);
						break;
					}
					
					DictionaryHelper._PcG(_sync, 20);
				}
			}
		}
	}
}
