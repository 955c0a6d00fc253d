/*
 * Records received packet numbers as a doubly linked list of disjoint, ascending ranges between
 * first and last. AddPacketNumber extends, merges or inserts ranges while scanning from the high
 * end. RemoveRanges cuts acknowledged spans back out. Unlink, InsertBefore and the two merge
 * helpers keep the Previous/Next links and the first/last ends consistent.
 */
using Asn1Support;
namespace CertificateTools {
	/// <summary>
	/// QUIC协议中Ack帧的序列号记录(在Ack中记录哪些Packet Num已经收到)
	/// </summary>
	internal class PacketRangeSet {
		private PacketRange first;
		private PacketRange last;
		public bool IsEmpty() {
			return this.first == null;
		}
		public int Count() {
			int count = 0;
			for (PacketRange range = first; range != null; range = range.Next) {
				count++;
			}
			return count;
		}
		/// <summary>
		/// null when index is past the end.
		/// </summary>
		public PacketRange GetRangeAt(int index) {
			int i = 0;
			PacketRange range = first;
			for (; i < index && range != null; i++, range = range.Next) {
			}
			if (i != index) {
				return null;
			}
			return range;
		}
		public PacketRange Last() {
			if( this.IsEmpty() ) {
				return null;
			}
			return this.last;
		}
		public ObjectList ToList() {
			ObjectList list = new ObjectList();
			for (PacketRange range = first; range != null; range = range.Next) {
				list.Add(range);
			}
			return list;
		}
		/// <summary>
		/// Scans from the highest range down, so numbers arriving in increasing order are placed at
		/// the first step.
		/// </summary>
		public bool AddPacketNumber(long packetNumber) {
			if (this.last == null) {
				this.last = new PacketRange(packetNumber);
				this.first = this.last;
				return true;
			}
			PacketRange node = null;
			PacketRange next = null;
			PacketRange current = this.last;
			while (current != null) {
				if (packetNumber < current.Start - 1) {
					current = current.Previous;
					continue;
				}
				else if (packetNumber == current.Start - 1) {
					// Extends the range downward, then joins the lower neighbour if it is now
					// adjacent. With 1-3 and 5-8, adding 4 makes 4-8 and then a single range 1-8.
					current.Start--;
					this.MergeWithPrevious(current);
					return true;
				}
				else if (packetNumber >= current.Start && packetNumber <= current.End) {
					// Already recorded, so false.
					return false;
				}
				else if (packetNumber == current.End + 1) {
					current.End++;
					this.MergeWithNext(current);
					return true;
				}
				else {
					// The number lies above current with a gap, so a new single range goes right
					// after it.
					node = new PacketRange(packetNumber);
					next = current.Next;
					node.Previous = current;
					node.Next = next;
					current.Next = node;
					if (next != null) {
						next.Previous = node;
					}
					else {
						this.last = node;
					}
					return true;
				}
			}
			// Lower than every range by more than one, so it becomes the new first range.
			node = new PacketRange(packetNumber);
			next = this.first;
			node.Next = next;
			next.Previous = node;
			this.first = node;
			return true;
		}

		/// <summary>
		/// ranges holds ascending low/high pairs, and the removed spans are returned as a flat
		/// low/high list. A pair can span several stored ranges, so after a whole range is deleted
		/// the same pair is tried on the next one.
		/// </summary>
		public ObjectList RemoveRanges(long[] ranges) {
			ObjectList removed = new ObjectList();
			PacketRange current = first;
			int i = 0;
			while (current != null && i < ranges.Length) {
				long low = ranges[ i ];
				long high = ranges[ i + 1 ];

				if (low < current.Start) { // n - xx
					if (high < current.Start) {
						// ignore xx - n
						i += 2;
					}
					else if (high < current.End) {
						// xx - n.xx
						removed.Add(current.Start);
						removed.Add(high);
						current.Start = high + 1;
						i += 2;
					}
					else {
						// xx - n.n
						removed.Add(current.Start);
						removed.Add(current.End);
						PacketRange node = current;
						current = current.Next;
						this.Unlink(node);
					}
				}
				else if (low <= current.End) { // n.x
					if (high < current.End) {
						if (low == current.Start) {
							// n.x - n.x
							removed.Add(current.Start);
							removed.Add(high);
							current.Start = high + 1;
							i += 2;
						}
						else {
							// n.x - n.n
							removed.Add(low);
							removed.Add(high);
							// Splits the range: removing 4-6 from 1-10 leaves 1-3 and 7-10.
							this.InsertBefore(current, new PacketRange(current.Start, low - 1));
							current.Start = high + 1;
							i += 2;
						}
					}
					else if (low == current.Start) {
						// n.n
						removed.Add(current.Start);
						removed.Add(current.End);
						PacketRange node = current;
						current = current.Next;
						this.Unlink(node);
					}
					else {
						// n.n - n.xx
						removed.Add(low);
						removed.Add(current.End);
						// The tail is trimmed, and the pair stays for the next range.
						current.End = low - 1;
						current = current.Next;
					}
				}
				else {
					// The range lies wholly below this pair, so move to the next range.
					current = current.Next;
				}
			}
			return removed;
		}
		private void Unlink(PacketRange node) {
			if (first == node) {
				first = node.Next;
			}
			if (last == node) {
				last = node.Previous;
			}
			if (node.Previous != null) {
				node.Previous.Next = node.Next;
			}
			if (node.Next != null) {
				node.Next.Previous = node.Previous;
			}
			node.Previous = null;
			node.Next = null;
		}

		/// <summary>
		/// new node insert into orig's left
		/// </summary>
		private void InsertBefore(PacketRange original, PacketRange node) {
			// last never changes here, since original stays after the new node.
			if (this.first == original) {
				this.first = node;
			}
			node.Previous = original.Previous;
			node.Next = original;
			if (original.Previous != null) {
				original.Previous.Next = node;
			}
			original.Previous = node;
		}
		private void MergeWithPrevious(PacketRange range) {
			if (range.Previous != null && range.Previous.End + 1 == range.Start) {
				range.Previous.End = range.End;
				this.Unlink(range);
			}
		}
		private void MergeWithNext(PacketRange range) {
			if (range.Next != null && range.End + 1 == range.Next.Start) {
				range.Next.Start = range.Start;
				this.Unlink(range);
			}
		}
	}
}
