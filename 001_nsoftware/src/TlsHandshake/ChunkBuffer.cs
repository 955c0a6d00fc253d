/*
 * Queues incoming byte ranges as separate chunks and hands them back in arrival order. Append
 * copies each range into its own chunk. Take drains bytes from the front, advancing a partly read
 * chunk's Offset and dropping chunks read to the end, while length tracks the unread total.
 */
using Common;
using System;

namespace TlsHandshake
{
	internal class ChunkBuffer
	{
		internal class Chunk
		{
			public byte[] Data;

			public int Offset;

			public Chunk()
			{
			}
		}

		private DoubleLinkedList chunks = new DoubleLinkedList();

		private int length;

		private ByteBuffer buffer = new ByteBuffer();

		public int GetLength()
		{
			return length;
		}

		/// <summary>
		/// Returns at most count bytes, and fewer when less is buffered. For example, with chunks
		/// of 5 and 4 bytes, Take(7) removes the first chunk, leaves the second at Offset 2, and
		/// drops length from 9 to 2.
		/// </summary>
		public byte[] Take(int count)
		{
			int remaining = count;
			buffer.ResetLength();
			DoubleLinkedList.Node node = chunks.GetHead();
			while (remaining > 0 && node != null) {
				Chunk chunk = (Chunk)node.Value;
				int num = Math.Min(chunk.Data.Length - chunk.Offset, remaining);
				buffer.AppendRange(chunk.Data, chunk.Offset, chunk.Offset + num);
				chunk.Offset += num;
				remaining -= num;
				if (chunk.Offset != chunk.Data.Length) {
					break;
				}
				DoubleLinkedList.Node consumed = node;
				node = node.Next;
				chunks.Remove(consumed);
			}
			length -= buffer.GetLength();
			return buffer.ToArray();
		}

		public void Append(byte[] data, int offset, int count)
		{
			Chunk chunk = new Chunk();
			chunk.Data = new byte[count];
			Array.Copy(data, offset, chunk.Data, 0, count);
			chunks.AddLast(chunk);
			length += count;
		}
	}
}
