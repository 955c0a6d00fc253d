/*
 * Keeps a list of JPb entries, each pairing a long id with its own JJP copy, guarded by a write
 * lock taken from the shared resource pool. L(id, value) stores a copy in the first entry whose
 * e() is true or appends a new entry, and L(id) returns the data of the first entry with that id.
 * q(id) flags an entry with s(true) and drops it only once the list holds more than U entries,
 * while q() passes every entry to aT.j and empties the list. xC runs q() before releasing the lock
 * object, since q() still needs it.
 */
using System.Collections;

namespace velsaNo {
	using X = SBSharedResource.TElSharedResource;
	public class JPN : aP {
		protected System.Collections.ArrayList gfa;
		protected X gfb;
		protected int U;
		protected void v() { gfb.WaitToWrite(); }
		protected void f() { gfb.Done(); }
		public JPN() {
			gfa = new System.Collections.ArrayList();
			gfb = SBSharedResource.__Global.SharedResourcePool().Acquire();
			// Size threshold for q(id): with the default 100, flagged entries are removed only
			// while the list holds 101 or more.
			U = 100;
		}
		public override void xC() {
			JPN self = this;
			self.q();
			object list = gfa;
			aT.j(ref list);
			gfa = (System.Collections.ArrayList)list;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref gfb);
		}
		public void L(long id, JJP value) {
			JPN self = this;
			self.v();
			try {
				JPb entry = null;
				int last = gfa.Count - 1;
				int index = 0;
				// An empty list gives last = -1, so the loop is skipped; otherwise last is raised
				// by one so the do-while stops after the final index, e.g. Count 3 visits 0, 1, 2.
				if (index <= last) {
					last++;
					do {
						if ((gfa[index] as JPb).e()) {
							entry = gfa[index] as JPb;
							break;
						}
						index++;
					}
					while (index!=last);
				}
				if (entry != null) {
					entry.s(false);
					entry.f(id);
					if (object.ReferenceEquals(entry.f(), value) == false) {
						if (entry.f() != null) {
							JJP old = entry.f();
							object obj = old;
							aT.j(ref obj);
							old = (JJP)obj;
							entry.n(null);
						}
						// The reused slot gets a copy only when zq.ka accepts value. Otherwise it
						// holds no data.
						if (zq.ka(value)) {
							entry.n(new JJP());
							entry.f().FV(value);
						}
					}
				}
				else {
					// A new entry always gets its own JJP copy, without the zq.ka check applied to
					// reused slots.
					entry = new JPb();
					entry.b(this);
					entry.s(false);
					entry.f(id);
					entry.n(new JJP());
					entry.f().FV(value);
					gfa.Add(entry);
				}
			}
			finally {
				self.f();
			}
		}
		public JJP L(long id) {
			JPN self = this;
			self.v();
			try {
				JPb entry = null;
				int last = gfa.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						// L(id, value) never checks for an existing id, so duplicates can exist
						// and the first match wins; no match returns null.
						if ((gfa[index] as JPb).U() == id) {
							entry = gfa[index] as JPb;
							break;
						}
						index++;
					}
					while (index!=last);
				}
				if (entry != null) return entry.f();
				return null;
			}
			finally {
				self.f();
			}
		}
		public void q(long id) {
			JPN self = this;
			self.v();
			try {
				int last = gfa.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						if ((gfa[index] as JPb).U() == id) {
							(gfa[index] as JPb).s(true);
							if (gfa.Count > U) {
								JJP data;
								object obj;
								if ((gfa[index] as JPb).f() != null) {
									data = (gfa[index] as JPb).f();
									obj = data;
									aT.j(ref obj);
									data = (JJP)obj;
								}
								JPb entry = gfa[index] as JPb;
								obj = entry;
								aT.j(ref obj);
								entry = (JPb)obj;
								gfa.RemoveAt(index);
							}
							break;
						}
						index++;
					}
					while (index!=last);
				}
			}
			finally {
				self.f();
			}
		}
		public void q() {
			JPN self = this;
			self.v();
			try {
				int last = gfa.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						JJP data;
						object obj;
						if ((gfa[index] as JPb).f() != null) {
							data = (gfa[index] as JPb).f();
							obj = data;
							aT.j(ref obj);
							data = (JJP)obj;
						}
						JPb entry = gfa[index] as JPb;
						obj = entry;
						aT.j(ref obj);
						entry = (JPb)obj;
						index++;
					}
					while (index!=last);
				}
				gfa.Clear();
			}
			finally {
				self.f();
			}
		}
	}
}
