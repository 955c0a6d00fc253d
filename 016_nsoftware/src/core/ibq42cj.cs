// Absent runtime classes, written from their callers: the handler the XML reader (ibq42c4) calls as it
// walks a document (ibq42cj), the byte buffer a search result record is gathered in (ibq42ap) and
// the list the results are kept in (j2cs.ibq42v; StringList keeps its entries in one too).
using System.Collections.Generic;
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal interface ibq42cj {
		/// <summary>Start of an element: namespace, local name, qualified name, empty element.</summary>
		void ba(ibq42d ns, ibq42d name, ibq42d qname, bool empty);

		/// <summary>Text of an element, as it stands (escaped) in the document.</summary>
		void bb(byte[] text);

		/// <summary>End of an element.</summary>
		void bd(ibq42d ns, ibq42d name, ibq42d qname, bool empty);
	}

	internal class ibq42ap {
		private readonly List<byte> bytes = new List<byte>();

		public void a(byte[] data) {
			bytes.AddRange(data);
		}

		public void a(byte value) {
			bytes.Add(value);
		}

		public void e(byte[] data) {
			bytes.AddRange(data);
		}

		public ibq42d d() {
			return ibq42bt.c(bytes.ToArray());
		}
	}
}

namespace nsoftware.core.j2cs {
	internal class ibq42v {
		private readonly List<object> items = new List<object>();

		public int d() {
			return items.Count;
		}

		public object b(int index) {
			return items[index];
		}

		/// <summary>Position of an item (texts compare by value), or -1.</summary>
		public int b(object item) {
			return c(item, 0);
		}

		/// <summary>Position of an item at or after a start, or -1.</summary>
		public int c(object item, int start) {
			return items.FindIndex(start, x => Equals(x, item) || x is ibq42d && item is ibq42d && ibq42d.a((ibq42d) x) == ibq42d.a((ibq42d) item));
		}

		public void f(object item) {
			items.Add(item);
		}

		/// <summary>Replaces the item at an index.</summary>
		public void a(object item, int index) {
			items[index] = item;
		}

		/// <summary>Sets the count: drops the items past it, or adds empty (null) ones.</summary>
		public void c(int count) {
			if (count < items.Count) {
				items.RemoveRange(count, items.Count - count);
			}
			while (items.Count < count) {
				items.Add(null);
			}
		}
	}
}
