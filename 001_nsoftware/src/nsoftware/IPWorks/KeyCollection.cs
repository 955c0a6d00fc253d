using System;
using System.Collections;
using System.Collections.Generic;

namespace nsoftware.IPWorks {
	// Absent from the shipped files; written from the connection and user maps (DTLSConnectionMap,
	// WSConnectionMap, XMPPUserInfoMap), whose Keys hand out the map's keys through it. It is a view
	// over the keys, optionally read-only.
	internal sealed class KeyCollection : ICollection<object> {
		private readonly ICollection keys;
		private readonly bool readOnly;

		internal KeyCollection(ICollection keys, bool readOnly) {
			this.keys = keys;
			this.readOnly = readOnly;
		}

		public int Count { get { return keys.Count; } }

		public bool IsReadOnly { get { return readOnly; } }

		public void Add(object item) { throw new NotSupportedException("Operation prohibited: collection is read-only."); }

		public void Clear() { throw new NotSupportedException("Operation prohibited: collection is read-only."); }

		public bool Remove(object item) { throw new NotSupportedException("Operation prohibited: collection is read-only."); }

		public bool Contains(object item) {
			foreach (object k in keys) {
				if (Equals(k, item)) return true;
			}
			return false;
		}

		public void CopyTo(object[] array, int index) { keys.CopyTo(array, index); }

		public IEnumerator<object> GetEnumerator() {
			foreach (object k in keys) yield return k;
		}

		IEnumerator IEnumerable.GetEnumerator() { return keys.GetEnumerator(); }
	}
}
