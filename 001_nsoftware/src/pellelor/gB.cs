/*
 * Maps file and directory operations onto a JSON web service by way of the base class lU. Each
 * public operation first builds a request URL with MakeUrl, which stores it through base.wy. It
 * then awaits tQ with a numeric code. Where a reply is expected, it runs ParseJson to load the
 * body into dsc and reads values from that tree. Info and listing results pass through ParseItem
 * and are reported through c. The settings dry, drz, A, o, r, H, dsb and dsa are shared by every
 * call, are read and written through B, and are cleared by Hr.
 */
using System.Threading.Tasks;
using System;
using pellelor;
namespace pellelor {
	sealed class gB : lU {
		public override string ww() {
			return dry;
		}

		public override void wy(string aa) {
			dry = aa;
		}

		public override string wp() { // GetLocalFile
			return drz;
		}

		public override void ww(string aa) { // SetLocalFile
			drz = aa;
		}

		/// <summary>
		/// The id of the new copy is read from "/json/itemId" after the reply is parsed; CreateFile
		/// and MakeDirectory return their ids the same way.
		/// </summary>
		public async Task<string> R(string aa, string ac, string ag) { // CopyFile
			MakeUrl(new string[] { "/file/copy/items", aa }, new string[] { "newParentDirectoryId", ac, "newFileName", ag });
			await tQ(2);
			await ParseJson(bix.G(Vh()));
			dsc.M("/json/itemId");
			return dsc.vG();
		}

		public async Task<string> ry(string aa, string ac) { // CreateFile
			MakeUrl(new string[] { "/file/create/items", ac }, new string[] { "fileName", aa });
			await tQ(2);
			await ParseJson(bix.G(Vh()));
			dsc.M("/json/itemId");
			return dsc.vG();
		}

		public async Task v(string aa) { // DeleteFile
			MakeUrl(new string[] { "/file/delete/items", aa }, null);
			await tQ(6);
		}

		public async Task I(string aa) { // DownloadFile
			MakeUrl(new string[] { "/file/download/items", A, aa }, null);
			// A local target is checked only when drz is non-empty, so an existing file stops the
			// download before tQ runs unless dsa is set.
			if (drz.Length > 0) {
				CheckLocalFile();
				BaseSetLocalFile(drz);
			}
			await tQ(1);
		}

		public async Task E(string aa, long ac, long ag) { // DownloadRange
			MakeUrl(new string[] { "/file/download/items", A, aa }, new string[] { "rangeStart", ac.ToString(), "rangeEnd", ag.ToString() });
			// The header treats ag as a byte count: with ac = 100 and ag = 50 it becomes "Range:
			// bytes=100-149".
			SetHeaders(new string[] { "Range", "bytes=" + ac.ToString() + "-" + (ac + ag-1).ToString() });
			if (drz.Length > 0) {
				CheckLocalFile();
				BaseSetLocalFile(drz);
			}
			await tQ(1);
		}

		public async Task Y(string aa) { // GetFileInfo
			MakeUrl(new string[] { "/file/info/items", aa }, null);
			await tQ(1);
			await ParseJson(bix.G(Vh()));
			// The item is reported through c only if "/json/itemId" is found in the reply.
			if (await dsc.FE("/json/itemId")) {
				jS ad = dsc.z();

				FV pg = ParseItem(ad);
				c(pg.e, pg.o, pg.t, pg.dxa, pg.w);
			}
		}

		public async Task G(string aa) { // ListDirectory
			MakeUrl(new string[] { "/directory/list/items", aa }, dsb.Length > 0 ? new string[] { "mask", dsb } : null);
			await tQ(1);
			await ParseJson(bix.G(Vh()));
			if (await dsc.FE("/json/listing")) {
				jS epi = dsc.z().G();
				while (epi != null) {
					FV epj = ParseItem(epi.G());
					// The name comes from the listing entry's own key, replacing the value
					// ParseItem set.
					epj.e = epi.q();
					c(epj.e, epj.o, epj.t, epj.dxa, epj.w);
					epi = epi.L();
				}
			}
		}

		public async Task<string> rw(string aa, string ac) { // MakeDirectory
			MakeUrl(new string[] { "/directory/create/items", ac }, new string[] { "directoryName", aa });
			await tQ(2);
			await ParseJson(bix.G(Vh()));
			dsc.M("/json/itemId");
			return dsc.vG();
		}

		public async Task L(string aa) { // RemoveDirectory
			// Uses the same endpoint as DeleteFile, adding the deleteIfNotEmpty flag from r.
			MakeUrl(new string[] { "/file/delete/items", aa }, new string[] { "deleteIfNotEmpty", r.ToString() });
			await tQ(6);
		}

		public async Task rt(string aa, string ac) { // RenameFile
			MakeUrl(new string[] { "/file/move/items", aa }, new string[] { "newFileName", ac });
			await tQ(2);
			await ParseJson(bix.G(Vh()));
		}

		public async Task rK(string aa, string ac) { // RenameDirectory
			MakeUrl(new string[] { "/file/move/items", A, aa }, new string[] { "newFileName", ac });
			await tQ(2);
			await ParseJson(bix.G(Vh()));
		}

		public async Task M(string aa) { // UploadFile
			MakeUrl(new string[] { "/file/upload/items", A, aa }, new string[] { "overwriteExisting", H.ToString() });
			if (!rQF.Hb(wp()))
				((jl)(this)).M(wp());
			await tQ(5);
		}

		public async Task h(string aa, long ac, long ag) { // UploadRange
			MakeUrl(new string[] { "/file/upload/items", A, aa }, new string[] { "rangeStart", ac.ToString(), "rangeEnd", ag.ToString() });
			if (!rQF.Hb(wp()))
				((jl)(this)).M(wp());
			await tQ(5);
		}

		/// <summary>
		/// Named settings are handled here: a read returns the current value, a write stores it and
		/// returns "". Any other name goes to the base query.
		/// </summary>
		protected internal override async Task<string> B(rQm aa) {
			if (aa.J("ContinuationToken")) {
				if (aa.E())
					return o;
				o = aa.I();
				return "";
			} else if (aa.J("DeleteIfNotEmpty")) {
				if (aa.E())
					return r.ToString();
				r = aa.x();
				return "";
			} else if (aa.J("OverwriteExisting")) {
				if (aa.E())
					return H.ToString();
				H = aa.x();
				return "";
			} else if (aa.J("Mask")) {
				if (aa.E())
					return dsb;
				dsb = aa.I();
				return "";
			} else {
				return await BaseQuery(aa);
			}
		}

		/// <summary>
		/// The local fields are cleared before the base reset runs.
		/// </summary>
		public override async Task Hr() {
			drz = "";
			dry = "";
			A = "/";
			o = "";
			dsa = false;
			await BaseReset();
		}

		void MakeUrl(string[] aa, string[] ac) {
			rQe ag = new rQe();
			ag.E(dry);
			if (aa != null) {
				string ah = rQF.Fe(aa, "/");
				// Collapses doubled or tripled slashes, so "items///x" becomes "items/x".
				ah = ah.Replace("///", "/").Replace("//", "/");
				if (!ag.q("/") && !ah.StartsWith("/", StringComparison.Ordinal))
					ag.E("/");
				ag.E(ah);
			}
			int ai = 0;
			// The array holds name/value pairs and must have even length. A null value would throw
			// on .Length.
			for (int aj = 0; ac != null && aj < ac.Length; aj += 2) {
				if (ac[aj + 1].Length == 0) // Blank values are skipped.
					continue;

				// ai counts only pairs actually written, so a skipped first pair does not produce
				// a leading "&": {"a","","b","2"} gives "?b=2".
				if (ai == 0)
					ag.E("?");
				else if (ai > 0)
					ag.E("&");
				ag.E(ac[aj]);
				ag.E("=");
				ag.XY(ac[aj + 1]);
				++ai;
			}

			base.wy(ag.ToString());
		}

		void SetHeaders(string[] aa) {
			rQe ac = new rQe();
			// Each non-blank pair becomes a "Name: value" line ending in CRLF, and the whole block
			// is passed to yA.
			for (int ag = 0; aa != null && ag < aa.Length; ag+=2) {
				if (aa[ag + 1].Length == 0) // Blank values are skipped.
					continue;
				ac.E(aa[ag]);
				ac.E(": ");
				ac.E(aa[ag + 1]);
				ac.E("\r\n");
			}
			this.yA(ac.R());
		}

		async Task ParseJson(string aa) {
			// dsc is reset and configured on every call. An empty body is never parsed, so dsc is
			// not moved to "/json".
			await dsc.vL();
			dsc.R(true);
			dsc.s(3);
			if (aa.Length != 0) {
				dsc.E(aa);
				await dsc.vc();
				dsc.M("/json");
			}
		}

		FV ParseItem(jS eb) {
			if (eb == null)
				return null;

			// The name is taken from dsc's current value. Items count as directories until a
			// "file" element with a "size" child is seen.
			FV mm = new FV();

			mm.e = dsc.vG();
			mm.t = true;

			for (; eb != null; eb = eb.L()) {
				string ec = eb.q();

				if (ec.Equals("itemId")) {
					mm.o = eb.wP();
				} else if (ec.Equals("metadata")) {
					for (jS md = eb.G(); md != null; md = md.L()) {
						if (md.q().Equals("attributes")) {
							// int.Parse throws FormatException if the attributes value is not an
							// integer.
							mm.G(int.Parse(md.wP()));
						} else if (md.q().Equals("creationTime")) {
							mm.T(md.wP());
						} else if (md.q().Equals("modificationTime")) {
							mm.w = md.wP();
						} else if (md.q().Equals("lastAccessTime")) {
							mm.u(md.wP());
						}
					}
				} else if (ec.Equals("file")) {
					for (jS md = eb.G(); md != null; md = md.L()) {
						if (md.q().Equals("size")) {
							mm.t = false;
							mm.dxa = rQF.ln(md.wP());
						}
					}
				}
			}
			return mm;
		}

		void CheckLocalFile() {
			// The check applies only when dsa is false; an existing local file then raises error
			// 304.
			if (!dsa) {
				rmt yB = new rmt(drz);
				if (yB.G()) {
					throw new rQX(304, "LocalFile already exist, but Overwrite is false");
				}
			}
		}

		#region NotSupported
		public override void i(int aa, string ac) {
		}
		public override void yS(int aa) {
		}
		public override void V(int aa, long ac, int ag, byte[] ah) {
		}

		public override void yd(int aa) {
		}
		public override void V(int aa, string ac, string ag) {
		}
		public override void ri(string aa, string ac) {
		}
		/// <summary>
		/// Receives the name, item id, directory flag, size and modification time for each item
		/// that GetFileInfo or ListDirectory reports.
		/// </summary>
		public void c( // Called when a file or directory is listed.
		string aa, // Name
		string ac, // ItemId
		bool ag, // Directory?
		long ah, // Size
		string ai // Date
		) {}
		void BaseSetLocalFile(string aa) => base.ww(aa);
		Task<string> BaseQuery(rQm aa) => base.B(aa);
		Task BaseReset() => base.Hr();
		#endregion
	}
}
