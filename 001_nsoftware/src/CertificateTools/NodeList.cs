/*
 * Doubly linked list with head and tail pointers, where each Node carries prev/next links and a
 * value. The insert, remove and range methods keep head and tail null together on an empty list,
 * and node arguments are expected to belong to this list.
 */
namespace CertificateTools {
	internal class NodeList {
		Node head;

		Node tail;

		public Node GetHead() {
			return head;
		}

		public Node GetTail() {
			return tail;
		}

		public bool IsEmpty() {
			return head == null;
		}

		public Node AddLast(object e) {
			if (tail == null) {
				head = new Node(e);
				tail = head;
				return head;
			}
			return InsertAfter(tail, e);
		}

		/// <summary>
		/// For a non-head node e.prev is dereferenced, so e must already be linked into this list;
		/// in the head case head moves to the new node.
		/// </summary>
		public Node InsertBefore(Node e,object o) {
			Node @as = new Node(o);
			if (e == head) {
				if (head == tail) {
					head = @as;
					head.next = tail;
					tail.prev = head;
				} else {
					head.prev = @as;
					@as.next = head;
					head = @as;
				}
			} else {
				Node by = e.prev;
				@as.next = e;
				e.prev = @as;
				by.next = @as;
				@as.prev = by;
			}
			return @as;
		}

		public Node InsertAfter(Node e,object o) {
			Node @as = new Node(o);
			if (e == tail) {
				if (head == tail) {
					tail = @as;
					head.next = tail;
					tail.prev = head;
				} else {
					tail.next = @as;
					@as.prev = tail;
					tail = @as;
				}
			} else {
				Node by = e.next;
				e.next = @as;
				@as.prev = e;
				@as.next = by;
				by.prev = @as;
			}
			return @as;
		}

		/// <summary>
		/// The removed node's links are cleared so it no longer points into the list. Removing the
		/// only node sets both head and tail to null.
		/// </summary>
		public object RemoveNode(Node e) {
			if (e == head) {
				head = head.next;
				if (head == null) {
					tail = null;
				} else {
					head.prev = null;
				}
			} else if (e == tail) {
				tail = e.prev;
				if (tail == null) {
					head = null;
				} else {
					tail.next = null;
				}
			} else {
				Node o = e.prev;
				Node @as = e.next;
				o.next = @as;
				@as.prev = o;
			}
			e.prev = null;
			e.next = null;
			return e.value;
		}

		/// <summary>
		/// Drops nodes from the front until e becomes head; if e is not in the list, every node is
		/// removed.
		/// </summary>
		public void RemoveBefore(Node e) {
			while (head != null && head != e) {
				RemoveNode(head);
			}
		}

		public void RemoveAfter(Node e) {
			while (tail != null && tail != e) {
				RemoveNode(tail);
			}
		}

		/// <summary>
		/// Cuts the run from e through o out of the list by joining e.prev to o.next. The run keeps
		/// its own internal links, and its end pointers are left as they were.
		/// </summary>
		public void UnlinkNode(Node e,Node o) {
			if (head == e) {
				head = o.next;
			}
			if (tail == o) {
				tail = e.prev;
			}
			if (e.prev != null) {
				e.prev.next = o.next;
			}
			if (o.next != null) {
				o.next.prev = e.prev;
			}
		}

		public void Clear() {
			this.head = null;
			this.tail = null;
		}

		public Asn1Support.ObjectList ToList() {
			Asn1Support.ObjectList e = new Asn1Support.ObjectList();
			for (Node o = head; o != null; o = o.next) {
				e.Add(o.value);
			}
			return e;
		}

		internal class Node {
			public Node prev;

			public Node next;

			public object value;

			public object tag;

			public Node(object e) {
				value = e;
			}
		}
	}
}
