/*
 * Turns stream fragments that arrive at arbitrary offsets into in-order data. Receive trims bytes
 * already delivered, and a fragment starting at nextOffset is delivered together with any queued
 * fragments it now reaches. Other fragments wait in an OrderedList keyed by offset. Delivered
 * bytes come from GetReadyData, which each Receive clears first.
 */
using Common;

namespace TlsHandshake
{
	internal class StreamReassembler
	{
		private class PendingSegment
		{
			public long Offset;

			public byte[] Data;

			public PendingSegment(long offset, byte[] data)
			{
				Offset = offset;
				Data = data;
			}

			public long GetEnd()
			{
				return Offset + ((Data == null) ? 0 : Data.Length);
			}
		}

		public const int Duplicate = -1;

		public const int Delivered = 0;

		public const int Queued = 1;

		private long nextOffset;

		private byte[] readyData;

		private OrderedList pending = new OrderedList();

		public long GetNextOffset()
		{
			return nextOffset;
		}

		public byte[] GetReadyData()
		{
			return readyData;
		}

		public int Receive(long offset, byte[] data)
		{
			readyData = null;
			long start = offset;
			long num = data.Length;
			// Returns Duplicate when every byte lies below nextOffset; a fragment straddling it is
			// trimmed to start exactly there.
			if (start + num <= nextOffset) {
				return -1;
			}
			if (start < nextOffset) {
				int num2 = (int)(nextOffset - start);
				num -= (long)num2;
				data = StringUtil.Slice(data, num2, (int)num);
				start = nextOffset;
			}
			if (start == nextOffset) {
				// A queued segment starting exactly at the new end is merged. For example, with
				// nextOffset 100 and 110..120 queued, Receive(95, 15 bytes) trims to 100..110 and
				// merges the queued segment, making nextOffset 120 with 20 bytes ready.
				if (pending.IsEmpty() || ((PendingSegment)pending.First().Value).Offset > start + num) {
					nextOffset += num;
					readyData = data;
					return 0;
				}
				ByteBuffer merged = new ByteBuffer();
				merged.AppendBytes(data);
				long end = start + num;
				DoubleLinkedList.Node node = pending.First();
				for (; node != null; node = node.Next) {
					PendingSegment segment = (PendingSegment)node.Value;
					if (end < segment.Offset) {
						break;
					}
					// Segments wholly inside end add no bytes but are still removed along with the
					// others before node.
					if (end >= segment.Offset && end < segment.GetEnd()) {
						int num4 = (int)(end - segment.Offset);
						merged.AppendRange(segment.Data, num4, segment.Data.Length);
						end = segment.GetEnd();
					}
				}
				if (node != null) {
					pending.RemoveHeadUntil(node);
				} else {
					pending.Clear();
				}
				nextOffset = end;
				readyData = merged.ToArray();
				return 0;
			}
			PendingSegment queued = new PendingSegment(start, data);
			pending.Insert(start, queued);
			return 1;
		}

		public void Reset()
		{
			nextOffset = 0L;
			pending.Clear();
			readyData = null;
		}
	}
}
