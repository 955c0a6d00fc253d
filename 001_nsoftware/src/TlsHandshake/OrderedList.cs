/*
 * Keeps values sorted ascending by a long key on top of DoubleLinkedList and stores each key on
 * its node. Removal and traversal pass straight through to the underlying list.
 */
namespace TlsHandshake
{
	internal class OrderedList
	{
		private DoubleLinkedList list = new DoubleLinkedList();

		public DoubleLinkedList.Node First()
		{
			return list.GetHead();
		}

		public DoubleLinkedList.Node Last()
		{
			return list.GetTail();
		}

		public bool IsEmpty()
		{
			return list.IsEmpty();
		}

		/// <summary>
		/// Scans back from the tail to the last node with a smaller key and inserts after it, so a
		/// new key goes before existing equal keys. With keys 10, 20 and 30, inserting 20 lands
		/// between 10 and the old 20; a key below all others goes to the head.
		/// </summary>
		public DoubleLinkedList.Node Insert(long key, object value)
		{
			DoubleLinkedList.Node node = list.GetTail();
			for (; node != null; node = node.Previous) {
				if ((long)node.Key < key) {
					break;
				}
			}
			DoubleLinkedList.Node added = null;
			added = ((node != null) ? list.InsertAfter(node, value) : ((!list.IsEmpty()) ? list.InsertBefore(list.GetHead(), value) : list.AddLast(value)));
			added.Key = key;
			return added;
		}

		public object Remove(DoubleLinkedList.Node node)
		{
			return list.Remove(node);
		}

		public void RemoveHeadUntil(DoubleLinkedList.Node node)
		{
			list.RemoveHeadUntil(node);
		}

		public void RemoveTailUntil(DoubleLinkedList.Node node)
		{
			list.RemoveTailUntil(node);
		}

		public void RemoveRange(DoubleLinkedList.Node first, DoubleLinkedList.Node last)
		{
			list.RemoveRange(first, last);
		}

		public void Clear()
		{
			list.Clear();
		}

		public Common.ObjectList ToList()
		{
			return list.ToList();
		}
	}
}
