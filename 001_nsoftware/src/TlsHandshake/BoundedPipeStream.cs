/*
 * Hands bytes from writers to a reader through a lock-guarded queue of copied chunks, and caps the
 * backlog at MaxBuffered. After appending, Write keeps calling DictionaryHelper._PcG on the lock
 * until Close runs or a Read brings the count back down to the cap. The first Read starts
 * FlushLoop on its own thread, and that loop calls _accessor.FlushAsync whenever the backlog is
 * under the cap.
 */
namespace TlsHandshake
{
	using System.Threading;
	using Buffers;
	
	internal class BoundedPipeStream : ContentStream
	{
		/// <summary>
		/// This is 8 MiB, but a single Write can push the total past it before the Write starts
		/// waiting.
		/// </summary>
		private const int MaxBuffered = 8388608;  // 8M
		
		private long _buffered;
		
		private object _sync;
		private bool _closed;
		private IPropertyAccessor _accessor;
		private bool _started;
		
		private ObjectList _chunks = new ObjectList();
		
		public BoundedPipeStream(object sync, IPropertyAccessor accessor)
		{
			_sync = sync;
			_accessor = accessor;
		}
		
		public override void WriteByte(int value)
		{
			Write(new byte[] { (byte)(value & 0xFF) }, 0, 1);
		}
		
		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (_sync)
			{
				_chunks.Add(ByteArrayUtil._1gA(buffer, offset, count));
				_buffered += count;
				
				while (!_closed && _buffered > MaxBuffered)
					DictionaryHelper._PcG(_sync, 20);
			}
		}
		
		public long GetBuffered()
		{
			return _buffered;
		}
		
		public override int Read(byte[] buffer, int offset, int count)
		{
			var total = 0;
			
			if (!_started)
			{
				_started = true;
				new Thread(FlushLoop).Start();
			}
			
			lock (_sync)
			{
				// Read returns only once count bytes are filled, or once the stream is closed and
				// the queue is empty.
				while (total < count && (!_closed || _chunks._1ld() > 0))
				{
					if (_chunks._1ld() > 0)
					{
						var chunk = (byte[])_chunks._dXf(0);
						var space = count - total;
						
						if (chunk.Length <= space)
						{
							_chunks._Nif(0);
							ArrayHelper._XpG(chunk, 0, buffer, offset, chunk.Length);
							total += chunk.Length;
							offset += chunk.Length;
						}
						else
						{
							ArrayHelper._XpG(chunk, 0, buffer, offset, space);
							total += space;
							offset += space;
							// With 4 bytes of space left and a 10-byte chunk, 4 bytes are copied
							// and the 6-byte remainder goes back to the head of the queue.
							_chunks._Ob(ByteArrayUtil._1gA(chunk, space, chunk.Length - space), 0);
						}
					}
					else
					{
						DictionaryHelper._PcG(_sync, 20);
						_accessor.FlushAsync();
					}
				}
				
				_buffered -= total;
			}
			
			return total;
		}
		
		public override void Close()
		{
			lock (_sync)
			{
				_closed = true;
			}
		}
		
		private void FlushLoop()
		{
			while (!_closed)
			{
				lock (_sync)
				{
					if (_buffered < MaxBuffered)
						_accessor.FlushAsync();
					
					DictionaryHelper._PcG(_sync, 20);
				}
			}
		}
	}
}
