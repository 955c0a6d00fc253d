/*
 * Holds a revision number set at construction and a dirty flag, which starts false and is read and
 * changed through its accessors.
 */
#pragma warning disable 1591

using nsoftware.@async;
using nsoftware.IPWorks;
using TlsHandshake;

namespace TlsHandshake {
	internal class ChangeTag {
		internal int Revision;
		internal bool Dirty;

		internal ChangeTag(int revision) {
			Revision = revision;
		}

		public int GetRevision() {
			return Revision;
		}

		public bool IsDirty() {
			return Dirty;
		}

		public void SetDirty(bool dirty) {
			Dirty = dirty;
		}
	}
}
#pragma warning restore 1591
