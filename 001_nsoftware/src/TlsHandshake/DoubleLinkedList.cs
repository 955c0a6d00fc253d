/*
 * Doubly linked list of object values that hands out its Node objects, so callers can walk the
 * list and insert or remove beside a given entry in constant time. head and tail are both null
 * when the list is empty and otherwise point to the first and last nodes. Each Node also carries a
 * Key that this class never reads.
 */
using Common;

namespace TlsHandshake
{
	using ObjectList = Common.ObjectList;
	internal class DoubleLinkedList
	{
		internal class Node
		{
			public Node Previous;
			public Node Next;
			public object Value;
			public object Key;

			public Node(object value)
			{
				Value = value;
			}
		}

		private Node head;
		private Node tail;

		public Node GetHead()
		{
			return head;
		}

		public Node GetTail()
		{
			return tail;
		}

		public bool IsEmpty()
		{
			return head == null;
		}

		public Node AddLast(object value)
		{
			if (tail == null) {
				head = new Node(value);
				tail = head;
				return head;
			}
			return InsertAfter(tail, value);
		}

		/// <summary>
		/// When node is the only element, the new node becomes head and is linked to the old one as
		/// tail. node must belong to this list, since the general case dereferences node.Previous.
		/// </summary>
		public Node InsertBefore(Node node, object value)
		{
			Node added = new Node(value);
			if (node == head) {
				if (head == tail) {
					head = added;
					head.Next = tail;
					tail.Previous = head;
				} else {
					head.Previous = added;
					added.Next = head;
					head = added;
				}
			} else {
				Node previous = node.Previous;
				added.Next = node;
				node.Previous = added;
				previous.Next = added;
				added.Previous = previous;
			}
			return added;
		}

		public Node InsertAfter(Node node, object value)
		{
			Node added = new Node(value);
			if (node == tail) {
				if (head == tail) {
					tail = added;
					head.Next = tail;
					tail.Previous = head;
				} else {
					tail.Next = added;
					added.Previous = tail;
					tail = added;
				}
			} else {
				Node next = node.Next;
				node.Next = added;
				added.Previous = node;
				added.Next = next;
				next.Previous = added;
			}
			return added;
		}

		/// <summary>
		/// Removing the last remaining node leaves head and tail null. The removed node's links are
		/// cleared so it no longer points into the list.
		/// </summary>
		public object Remove(Node node)
		{
			if (node == head) {
				head = head.Next;
				if (head == null) {
					tail = null;
				} else {
					head.Previous = null;
				}
			} else if (node == tail) {
				tail = node.Previous;
				if (tail == null) {
					head = null;
				} else {
					tail.Next = null;
				}
			} else {
				Node previous = node.Previous;
				Node next = node.Next;
				previous.Next = next;
				next.Previous = previous;
			}
			node.Previous = null;
			node.Next = null;
			return node.Value;
		}

		public void RemoveHeadUntil(Node node)
		{
			while (head != null && head != node) {
				Remove(head);
			}
		}

		public void RemoveTailUntil(Node node)
		{
			while (tail != null && tail != node) {
				Remove(tail);
			}
		}

		/// <summary>
		/// Unlinks the span from first through last by joining first.Previous to last.Next, and
		/// moves head or tail when the span touches an end.
		/// </summary>
		public void RemoveRange(Node first, Node last)
		{
			if (head == first) {
				head = last.Next;
			}
			if (tail == last) {
				tail = first.Previous;
			}
			if (first.Previous != null) {
				first.Previous.Next = last.Next;
			}
			if (last.Next != null) {
				last.Next.Previous = first.Previous;
			}
		}

		/// <summary>
		/// Drops only the head and tail references; the nodes are not visited.
		/// </summary>
		public void Clear()
		{
			head = null;
			tail = null;
		}

		public ObjectList ToList()
		{
			ObjectList list = new ObjectList();
			for (Node node = head; node != null; node = node.Next) {
				list.Add(node.Value);
			}
			return list;
		}
	}
}
