/*
 * Works like JPN but holds Tr values in JPY entries, looked up by uO() and reused when uV() is
 * true. U, f, s and X each take the write lock through n() and release it through q() in a finally
 * block. s(id) flags an entry with U(true) and removes it only when the list holds more than gfd
 * entries, and X() passes all entries and their data to aT.j before clearing. xC calls X() first
 * because X() still takes the lock that xC then releases.
 */
using System.Collections;

namespace velsaNo {
	using T = SBSharedResource.TElSharedResource;
	public class JPw : aP {
		protected System.Collections.ArrayList L;
		protected T gfc;
		protected int gfd;
		protected void n() { gfc.WaitToWrite(); }
		protected void q() { gfc.Done(); }
		public JPw() {
			L = new System.Collections.ArrayList();
			gfc = SBSharedResource.__Global.SharedResourcePool().Acquire();
			gfd = 100;
		}
		public override void xC() {
			JPw self = this;
			self.X();
			object list = L;
			aT.j(ref list);
			L = (System.Collections.ArrayList)list;
			SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref gfc);
		}
		public void U(long id, Tr value) {
			JPw self = this;
			self.n();
			try {
				JPY entry = null;
				int last = L.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						if ((L[index] as JPY).uV()) {
							entry = L[index] as JPY;
							break;
						}
						index++;
					}
					while (index!=last);
				}
				if (entry != null) {
					entry.U(false);
					entry.q(id);
					if (object.ReferenceEquals(entry.uA(), value) == false) {
						if (entry.uA() != null) {
							// The finally clears the slot with R(null) even when aT.j throws, so
							// the exception leaves no old Tr in the entry.
							try {
								Tr old = entry.uA();
								object obj = old;
								aT.j(ref obj);
								old = (Tr)obj;
							}
							finally
							 {
								entry.R(null);
							}
						}
						if (zq.ka(value)) {
							entry.R(new Tr());
							// Only the L member of value is copied into the fresh Tr through f.
							entry.uA().f(value.L);
						}
					}
				}
				else {
					entry = new JPY();
					entry.a(this);
					entry.U(false);
					entry.q(id);
					entry.R(new Tr());
					// Unlike a reused slot, a new entry reads value.L with no zq.ka check, so a
					// null value throws NullReferenceException here.
					entry.uA().f(value.L);
					L.Add(entry);
				}
			}
			finally {
				self.q();
			}
		}
		public Tr f(long id) {
			JPw self = this;
			self.n();
			try {
				JPY entry = null;
				int last = L.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						if ((L[index] as JPY).uO() == id) {
							entry = L[index] as JPY;
							break;
						}
						index++;
					}
					while (index!=last);
				}
				if (entry != null) return entry.uA();
				return null;
			}
			finally {
				self.q();
			}
		}
		public void s(long id) {
			JPw self = this;
			self.n();
			try {
				int last = L.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						if ((L[index] as JPY).uO() == id) {
							(L[index] as JPY).U(true);
							// With gfd at 100, a flagged entry is removed only when the list holds
							// 101 or more; otherwise it stays in place with its data.
							if (L.Count > gfd) {
								Tr data;
								object obj;
								if ((L[index] as JPY).uA() != null) {
									data = (L[index] as JPY).uA();
									obj = data;
									aT.j(ref obj);
									data = (Tr)obj;
								}
								JPY entry = L[index] as JPY;
								obj = entry;
								aT.j(ref obj);
								entry = (JPY)obj;
								L.RemoveAt(index);
							}
							break;
						}
						index++;
					}
					while (index!=last);
				}
			}
			finally {
				self.q();
			}
		}
		public void X() {
			JPw self = this;
			self.n();
			try {
				int last = L.Count - 1;
				int index = 0;
				if (index <= last) {
					last++;
					do {
						Tr data;
						object obj;
						if ((L[index] as JPY).uA() != null) {
							data = (L[index] as JPY).uA();
							obj = data;
							aT.j(ref obj);
							data = (Tr)obj;
						}
						JPY entry = L[index] as JPY;
						obj = entry;
						aT.j(ref obj);
						entry = (JPY)obj;
						index++;
					}
					while (index!=last);
				}
				L.Clear();
			}
			finally {
				self.q();
			}
		}
	}
}
