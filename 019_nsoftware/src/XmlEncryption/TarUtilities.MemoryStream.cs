/*
 * Provides an in-memory ByteStream over a byte array that is read one byte at a time and can be
 * grown by writes. TarWriter uses it as the input it appends to and reads from. Reads advance the
 * position field, while Write copies data at that position without moving it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace XmlEncryption
{
   internal sealed class MemoryBufferStream : ByteStream
   {
      /// <summary>
      /// position and buffer are internal, so a caller can move the read point to the end, append
      /// data, and then put the read point back.
      /// </summary>
      internal int position = 0;

      internal byte[] buffer = null;

      public MemoryBufferStream(byte[] buffer)
      {
         this.buffer = buffer;
      }

      public override void WriteAll(byte[] data)
      {
         Write(data, 0, data.Length);
      }

      public override void Write(byte[] data, int offset, int count)
      {
         // When a write would end past the array, the buffer is reallocated to exactly position +
         // count bytes, with the old content copied to the front. For example, a 10-byte buffer at
         // position 10 with count 5 becomes a 15-byte buffer.
         if (count + position > buffer.Length)
         {
            byte[] newBuffer = new byte[buffer.Length];
            Array.Copy(buffer, 0, newBuffer, 0, buffer.Length);
            buffer = new byte[count + position];
            Array.Copy(newBuffer, 0, buffer, 0, newBuffer.Length);
         }
         Array.Copy(data, offset, buffer, position, count);
      }

      public override int ReadByte()
      {
         // Once more than 65536 bytes have been consumed, the read part is dropped. For example, a
         // 70000-byte buffer at position 65537 becomes a 4463-byte buffer at position 0, so
         // position always counts from the trimmed buffer.
         if (position > 65536)
         {
            byte[] newBuffer = new byte[buffer.Length - (position)];
            Array.Copy(buffer, position, newBuffer, 0, (buffer.Length - (position)));
            buffer = newBuffer;
            position = 0;
         }

         // Returns -1 once the position reaches the end of the buffer.
         return position < buffer.Length ? buffer[position++] & 0xff : -1;
      }

      public override int Read(byte[] data)
      {
         return ReadInto(data, 0, data.Length);
      }

      public override async Task<int> ReadAsync(byte[] data)
      {
         return await S(data, 0, data.Length);
      }

      /// <summary>
      /// Copies byte by byte through ReadByte and returns how many bytes were read, which is 0 at
      /// the end. A null data array still consumes the bytes and discards them.
      /// </summary>
      public override int ReadInto(byte[] data, int offset, int count)
      {
         int i = 0;
         int b = -1;
         for (; i < count; i++)
         {
            b = ReadByte();
            if (b == -1) { break; }
            if (data != null) {
               data[offset + i] = (byte)b;
            }
         }
         return i;
      }

      /// <summary>
      /// Performs the same byte loop as ReadInto without awaiting anything, so it completes
      /// synchronously.
      /// </summary>
      public override async System.Threading.Tasks.Task<int> ReadRangeAsync(byte[] data, int offset, int count, CancellationToken cancellationToken)
      {
         int i = 0;
         int b = -1;
         for (; i < count; i++)
         {
            b = ReadByte();
            if (b == -1) { break; }
            if (data != null)
            {
               data[offset + i] = (byte)b;
            }
         }
         return i;
      }
   }
}
