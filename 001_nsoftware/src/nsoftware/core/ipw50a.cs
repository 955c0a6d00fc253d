/*
 * Reads a source stream through a 20000-byte buffer and splits it at a delimiter. Reads return
 * bytes up to the next delimiter, consume the delimiter and report -2 for it, and report -1 once
 * the source is exhausted. LocateBoundary is rerun after every change of position or buffer
 * contents to keep boundaryIndex and refillIndex current. Refill moves unread bytes to the front
 * and tops the buffer up, while Grow does the same into a larger buffer when a bulk read asks for
 * more than the buffer holds. Source read errors are stored and rethrown on the next read.
 */
using nsoftware.core.j2cs;
using JString = nsoftware.core.j2cs.ipw50v;
namespace nsoftware.core
{
	internal class ipw50a:ipw50n
	{
		private const int BufferSize = 20000;
		private ipw50n source;
		private byte[] boundary;
		private bool hasMoreInput = true;
		private int capacity = ipw50a.BufferSize;
		private int totalRead = 0;
		private int position = 0;
		/// <summary>
		/// With refillIndex and dataEnd both starting at zero, the first read triggers a refill
		/// before any byte is returned.
		/// </summary>
		private int boundaryIndex = ipw50a.BufferSize + 1;
		private int refillIndex = 0;
		private int dataEnd = 0;
		private byte[] buffer = new byte[ipw50a.BufferSize];
		/// <summary>
		/// IOException from the source, saved by Refill or Grow and thrown by the next read call.
		/// </summary>
		internal System.IO.IOException l = null;
		internal ipw50a(ipw50n stream, byte[] delimiter)
		{
			source = stream;
			boundary = delimiter;
		}
		private void  LocateBoundary()
		{
			// A delimiter starting at or after refillIndex could run past dataEnd, so reads refill
			// once they reach that index; dataEnd 100 with a 4-byte delimiter gives 97. With no
			// match, boundaryIndex becomes dataEnd + 1, a position reads never land on.
			refillIndex = dataEnd - boundary.Length + 1;
			int found = ipw50bs.b(buffer, boundary, position, dataEnd);
			boundaryIndex = (found != - 1?found:dataEnd + 1);
		}
		internal void  b(byte[] delimiter)
		{
			boundary = delimiter;
			// Refills first when fewer bytes than the new delimiter's length remain buffered.
			if (position + delimiter.Length > dataEnd)
			{
				Refill();
			}
			LocateBoundary();
		}
		private void  Refill()
		{
			int remaining = dataEnd - position;
			ipw50s.a(buffer,position,buffer,0,remaining);
			position = 0;
			try
			{
				int count = source.a(buffer, remaining, capacity - remaining);
				// -1 from the source marks its end; it counts as zero bytes read and clears
				// hasMoreInput.
				if (!(hasMoreInput = !(count == - 1)))
				{
					count = 0;
				}
				dataEnd = remaining + count;
				totalRead += count;
			}
			catch (System.IO.IOException ex)
			{
				l = ex;
			}
		}
		private void  Grow(int size)
		{
			int remaining = dataEnd - position;
			byte[] oldBuffer = buffer;
			buffer = new byte[capacity = size];
			ipw50s.a(oldBuffer,position,buffer,0,remaining);
			position = 0;
			try
			{
				int count;
				count = source.a(buffer, remaining, size - remaining);
				if (!(hasMoreInput = !(count == - 1)))
				{
					count = 0;
				}
				dataEnd = remaining + count;
				totalRead += count;
			}
			catch (System.IO.IOException ex)
			{
				l = ex;
			}
		}
		public override int b()
		{
			if (l != null)
			{
				throw l;
			}
			int result;
			if (!hasMoreInput)
			{
				if (position >= dataEnd)
				{
					result = - 1;
				}
				else
				{
					result = buffer[position++];
				}
			}
			else if (position == boundaryIndex)
			{
				// Skips the delimiter and reports it as -2 instead of a byte.
				position += boundary.Length;
				LocateBoundary();
				result = - 2;
			}
			else if (position >= refillIndex)
			{
				Refill();
				LocateBoundary();
				// Retries on the refilled buffer, which now holds any delimiter that straddled the
				// old end.
				result = b();
			}
			else
			{
				result = buffer[position++];
			}
			return result;
		}
		public override int a(byte[] target, int offset, int count)
		{
			if (l != null)
			{
				throw l;
			}
			int available, partial, result;
			if (!hasMoreInput)
			{
				available = (count < dataEnd - position?count:dataEnd - position);
				if (available == 0)
				{
					result = - 1;
				}
				else
				{
					ipw50s.a(buffer,position,target,offset,available);
					position += available;
					result = available;
				}
			}
			else if (position == boundaryIndex)
			{
				position += boundary.Length;
				LocateBoundary();
				result = - 2;
			}
			else if (position + count >= boundaryIndex && boundaryIndex < dataEnd)
			{
				partial = boundaryIndex - position;
				ipw50s.a(buffer,position,target,offset,partial);
				position = boundaryIndex;
				result = partial;
			}
			else if (position + count > dataEnd)
			{
				// The extra delimiter-length room lets the buffer hold the whole request plus a
				// delimiter that may follow it.
				Grow(count + boundary.Length);
				LocateBoundary();
				result = a(target, offset, count);
			}
			else if (position + count > refillIndex)
			{
				Refill();
				LocateBoundary();
				result = a(target, offset, count);
			}
			else
			{
				ipw50s.a(buffer,position,target,offset,count);
				position += count;
				result = count;
			}
			return result;
		}
		internal JString g()
		{
			byte[] data = new byte[ipw50a.BufferSize];
			ipw50bs output = new ipw50bs();
			try
			{
				int len;
				while ((len = base.a(data)) >= 0)
				{
					output.a(data, 0, len);
				}
				return ipw50bm.b(output.f());
			}
			catch (System.IO.IOException ex)
			{
				throw new ipw50ax(ex);
			}
		}
		internal long f()
		{
			// Bytes handed out so far: everything read from the source minus what is still
			// buffered and unread.
			long result = totalRead - (dataEnd - position);
			return result;
		}
		internal bool e()
		{
			byte[] data = new byte[ipw50a.BufferSize];
			int result;
			try
			{
				do 
				{
					result = base.a(data);
				}
				while (result >= 0);
			}
			catch (System.IO.IOException)
			{
				throw new ipw50ax(5);
			}
			// Draining stops on the first negative result, so true means a delimiter was reached
			// and false means the stream ended.
			bool atBoundary = result == - 2;
			return atBoundary;
		}
		public override void  a()
		{
			source.a();
		}
	}
}
