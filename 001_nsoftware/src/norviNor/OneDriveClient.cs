/*
 * Builds request URLs from path segments and query pairs and sends them through BX with a numeric
 * mode. Write calls assemble a body through dqf (Cv, CB, one c per field, CU) and pass its text to
 * XO, and XO is restored in a finally block. Responses read through bd and bly.k go to
 * ParseResponse, which resets r and selects "/json"; callers then read fields such as
 * "/json/itemId". Shared state includes dqc as the URL prefix, O as the local path, E as an extra
 * segment, and p, T, A, dqe and dqd, which the settings dispatcher u reads and writes.
 */
using System;
using System.Threading.Tasks;

namespace norviNor{
	
	internal sealed partial class OneDriveClient : jj{
		/// <summary>
		/// Returns dqc, the prefix that BuildUrl writes first into every URL.
		/// </summary>
		public override string MI(){
			return dqc;
		}
		public override void MH(string value){
			dqc = value;
		}
		public override string Mu(){
			return O;
		}
		/// <summary>
		/// Unlike the parameterless MI, this overload sets O, so the MI("") calls in the finally
		/// blocks clear O rather than dqc.
		/// </summary>
		public override void MI(string value){
			O = value;
		}

		/// <summary>
		/// Copies an item by posting newParentId and newFileName and returns the response's
		/// "/json/itemId" value.
		/// </summary>
		public async Task<string> g(string itemId, string newParentId, string newFileName){
			BuildUrl(new string[]{"/items", itemId, "/copy"}, null);
			await dqf.Cv().ConfigureAwait(true);
			await dqf.CB().ConfigureAwait(true);
			await dqf.c("newParentId", newParentId, 2).ConfigureAwait(true);
			await dqf.c("newFileName", newFileName, 2).ConfigureAwait(true);
			await dqf.CU().ConfigureAwait(true);
			try{
				XO(Xas.DC(dqf.h()));
				await BX(2).ConfigureAwait(true);
			} finally {
				// Runs even when BX throws, so the body given to XO does not stay set for the next
				// request.
				XO(Xa.bln);
			}
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
			r.Gp("/json/itemId");
			return r.Cn();
		}

		/// <summary>
		/// Same sequence as the copy call, but it posts to the parent's children with isDirectory
		/// "false" and field type 4; i below differs only by sending "true".
		/// </summary>
		public async Task<string> g(string fileName, string parentId){
			BuildUrl(new string[]{"/items", parentId, "/children"}, null);
			await dqf.Cv().ConfigureAwait(true);
			await dqf.CB().ConfigureAwait(true);
			await dqf.c("fileName", fileName, 2).ConfigureAwait(true);
			await dqf.c("isDirectory", "false", 4).ConfigureAwait(true);
			await dqf.CU().ConfigureAwait(true);
			try{
				XO(Xas.DC(dqf.h()));
				await BX(2).ConfigureAwait(true);
			} finally {
				XO(Xa.bln);
			}
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
			r.Gp("/json/itemId");
			return r.Cn();
		}

		public async Task MJ(string itemId){
			BuildUrl(new string[]{"/items", itemId}, null);
			await BX(6).ConfigureAwait(true);
		}

		public async Task MT(string itemId){
			// E sits between "/items" and the id; with VM's default "/", BuildUrl drops the empty
			// parts, giving "/items/<id>/content".
			BuildUrl(new string[]{"/items", E, itemId, "/content"}, null);
			// CheckLocalFile runs only when O is non-empty, so it can throw before anything is
			// sent.
			if (O.Length > 0){
				CheckLocalFile();
				base.MI(O);
			}
			await BX(1).ConfigureAwait(true);
		}

		public async Task U(string itemId, long startValue, long chunkSize){
			// For start 100 and chunk 50, the query becomes rangeStart=100&rangeEnd=149 and the
			// header becomes "Content-Range: bytes 100-149".
			BuildUrl(new string[]{"/items", E, itemId, "/content"}, new string[]{"rangeStart", startValue.ToString() ?? "", "rangeEnd", (startValue + chunkSize - 1).ToString() ?? ""});
			try {
				SetHeaders(new string[]{"Content-Range", "bytes " + startValue.ToString() + "-" + (startValue + chunkSize - 1).ToString()});
				if (O.Length > 0){
					CheckLocalFile();
					base.MI(O);
				}
				await BX(1).ConfigureAwait(true);
			} finally {
				// Clears the header text and O whether or not the request succeeds, so they do not
				// leak into the next call.
				Me("");
				MI("");
			}
		}

		public async Task Mu(string itemId){
			BuildUrl(new string[]{"/items", itemId, "/info"}, null);
			await BX(1).ConfigureAwait(true);
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
			// P is called only when "/json/itemId" is present, so a response without it reports
			// nothing.
			if (await r.GC("/json/itemId").ConfigureAwait(true)){
				bT node = r.t();
				ku item = ParseItem(node);
				P(item.A, item.L, item.s(), item.r, item.v(), item.g(), item.u);
			}
		}

		public async Task Mp(string parentId){
			// The mask query is added only when T is non-empty.
			BuildUrl(new string[]{"/items", parentId, "/children"}, T.Length > 0 ? new string[]{"mask", T} : null);
			await BX(1).ConfigureAwait(true);
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
			if (await r.GC("/json/listing").ConfigureAwait(true)){
				// Walks the children of "/json/listing"; each entry's x() becomes the entry name,
				// and its first child holds the item fields.
				bT entry = r.t().c();
				while (entry != null){
					ku item = ParseItem(entry.c());
					// Replaces the dup that ParseItem took from r.Cn().
					item.dup = entry.x();
					k(item.dup, item.A, item.L, item.r, item.u);
					entry = entry.O();
				}
			}
		}

		public async Task<string> i(string directoryName, string parentId){
			BuildUrl(new string[]{"/items", parentId, "/children"}, null);
			await dqf.Cv().ConfigureAwait(true);
			await dqf.CB().ConfigureAwait(true);
			await dqf.c("fileName", directoryName, 2).ConfigureAwait(true);
			await dqf.c("isDirectory", "true", 4).ConfigureAwait(true);
			await dqf.CU().ConfigureAwait(true);
			try{
				XO(Xas.DC(dqf.h()));
				await BX(2).ConfigureAwait(true);
			} finally {
				XO(Xa.bln);
			}
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
			r.Gp("/json/itemId");
			return r.Cn();
		}

		public async Task MX(string itemId){
			BuildUrl(new string[]{"/items", itemId}, new string[]{"deleteIfNotEmpty", A.ToString() ?? ""});
			await BX(6).ConfigureAwait(true);
		}

		/// <summary>
		/// Posts p, not a parameter, as newParentId, so the NewDirectoryId setting must be set
		/// first; d below is the same apart from the extra E segment.
		/// </summary>
		public async Task x(string itemId, string newFileName){
			BuildUrl(new string[]{"/items", itemId, "/info"}, null);
			await dqf.Cv().ConfigureAwait(true);
			await dqf.CB().ConfigureAwait(true);
			await dqf.c("newParentId", p, 2).ConfigureAwait(true);
			await dqf.c("newFileName", newFileName, 2).ConfigureAwait(true);
			await dqf.CU().ConfigureAwait(true);
			try{
				XO(Xas.DC(dqf.h()));
				await BX(2).ConfigureAwait(true);
			} finally {
				XO(Xa.bln);
			}
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
		}

		public async Task d(string itemId, string newFileName){
			BuildUrl(new string[]{"/items", E, itemId, "/info"}, null);
			await dqf.Cv().ConfigureAwait(true);
			await dqf.CB().ConfigureAwait(true);
			await dqf.c("newParentId", p, 2).ConfigureAwait(true);
			await dqf.c("newFileName", newFileName, 2).ConfigureAwait(true);
			await dqf.CU().ConfigureAwait(true);
			try{
				XO(Xas.DC(dqf.h()));
				await BX(2).ConfigureAwait(true);
			} finally {
				XO(Xa.bln);
			}
			await ParseResponse(bly.k(bd())).ConfigureAwait(true);
		}

		public async Task MS(string itemId){
			// dqe chooses "replace" when true and "fail" when false.
			BuildUrl(new string[]{"/items", E, itemId, "/content"}, new string[]{"ConflictBehavior", dqe ? "replace" : "fail"});
			try {
				// The value of Mu() is passed to U only when Xas.DJ returns false for it, and the
				// finally block hands U an empty string afterwards.
				if (!Xas.DJ(Mu())) U(Mu());
				await BX(5).ConfigureAwait(true);
			} finally {
				U("");
			}
		}

		/// <summary>
		/// Unlike MS, this sends no ConflictBehavior query, only the Content-Range header built
		/// from the same start and chunk arithmetic.
		/// </summary>
		public async Task x(string itemId, long startValue, long chunkSize){
			BuildUrl(new string[]{"/items", E, itemId, "/content"}, null);
			try {
				SetHeaders(new string[]{"Content-Range", "bytes " + startValue.ToString() + "-" + (startValue + chunkSize - 1).ToString()});
				if (!Xas.DJ(Mu())) U(Mu());
				await BX(5).ConfigureAwait(true);
			} finally {
				Me("");
				U("");
			}
		}

		protected internal override async Task<string> u(Xai e){
			// For each named setting, nq() chooses between returning the current value and storing
			// the new one, which returns "". PostData can only be written and the byte totals can
			// only be read; any other name goes to the base class.
			if (e.i("ContinuationToken")){
				if (e.nq()) return dqd;
				dqd = e.nL();
				return "";
			}
			if (e.i("DeleteIfNotEmpty")){
				if (e.nq()) return A.ToString() ?? "";
				A = e.nz();
				return "";
			}
			if (e.i("OverwriteExisting")){
				if (e.nq()) return dqe.ToString() ?? "";
				dqe = e.nz();
				return "";
			}
			if (e.i("Mask")){
				if (e.nq()) return T;
				T = e.nL();
				return "";
			}
			if (e.i("PostData") && !e.nq()){
				XO(Xas.DG(e.nL()));
				return "";
			}
			if (e.i("NewDirectoryId")){
				if (e.nq()) return p;
				p = e.nL();
				return "";
			}
			if (e.i("TotalBytesSent") && e.nq()){
				return ((nh)this).s(true).ToString() ?? "";
			}
			if (e.i("TotalBytesReceived") && e.nq()){
				return ((nh)this).c(true).ToString() ?? "";
			}
			return await base.u(e).ConfigureAwait(true);
		}

		public override async Task VM(){
			// Resets dqc, O, E, dqd and m, but leaves A, dqe, T and p unchanged.
			dqc = "";
			O = "";
			E = "/";
			dqd = "";
			m = false;
			await base.VM().ConfigureAwait(true);
		}

		private void BuildUrl(string[] segments, string[] query){
			Xaj url = new Xaj();
			url.l(dqc);
			if (segments != null){
				string path = Xas.bj(segments, "/");
				// Collapses doubled and tripled slashes before splitting.
				path = path.Replace("///", "/").Replace("//", "/");
				if (!url.Dn("/") && !path.StartsWith("/", StringComparison.Ordinal)) url.l("/");
				string[] parts = Xas.bb(path, "/");
				// Appends each non-empty part after its own "/" through Do, so empty parts between
				// slashes add nothing.
				for (int index = 0; index < parts.Length; index++){
					if (parts[index].Length > 0){
						url.l("/");
						url.Do(parts[index]);
					}
				}
				// A trailing slash in the path is kept on the URL.
				if (path.EndsWith("/", StringComparison.Ordinal)) url.l("/");
			}
			int count = 0;
			// The array is read as name/value pairs: the first pair gets "?" and later pairs get
			// "&". Names are appended as they are, while values go through Do.
			for (int index = 0; query != null && index < query.Length; index += 2){
				if (count == 0) url.l("?"); else url.l("&");
				url.l(query[index]);
				url.l("=");
				url.Do(query[index + 1]);
				count++;
			}
			base.MH(url.ToString());
		}

		private void SetHeaders(string[] headers){
			Xaj text = new Xaj();
			int index = 0;
			while (headers != null && index < headers.Length){
				// Skips pairs with an empty value; each kept pair becomes one "Name: value" line
				// ending in CRLF.
				if (headers[index + 1].Length > 0){
					text.l(headers[index]);
					text.l(": ");
					text.l(headers[index + 1]);
					text.l("\r\n");
				}
				index += 2;
			}
			Me(text.c());
		}

		private async Task ParseResponse(string response){
			await r.Cv().ConfigureAwait(true);
			r.GB(true);
			r.GS(3);
			// An empty response returns here, after r has been reset and before anything is loaded
			// or "/json" is selected.
			if (response.Length == 0) return;
			r.GG(response);
			await r.Cq().ConfigureAwait(true);
			r.Gp("/json");
		}

		private ku ParseItem(bT node){
			if (node == null) return null;
			ku item = new ku();
			item.dup = r.Cn();
			// L starts true and becomes false only when a "file" node contains a "size" child.
			item.L = true;
			// Walks node and its following siblings, not only the node it was given.
			for (; node != null; node = node.O()){
				string name = node.x();
				if (name.Equals("itemId")){
					item.A = node.gg();
				} else if (name.Equals("metadata")){
					for (bT child = node.c(); child != null; child = child.O()){
						if (child.x().Equals("attributes")){
							// int.Parse throws if the attributes text is not an integer.
							item.m(int.Parse(child.gg()));
						} else if (child.x().Equals("creationTime")){
							item.d(child.gg());
						} else if (child.x().Equals("modificationTime")){
							item.u = child.gg();
						} else if (child.x().Equals("lastAccessTime")){
							item.i(child.gg());
						}
					}
				} else if (name.Equals("file")){
					for (bT child = node.c(); child != null; child = child.O()){
						if (child.x().Equals("size")){
							item.L = false;
							item.r = Xas.DB(child.gg());
						}
					}
				}
			}
			return item;
		}

		private void CheckLocalFile(){
			// Throws error 304 only when m is false and HV() on O's XQu returns true.
			if (!m){
				XQu localFile = new XQu(O);
				if (localFile.HV()){
					throw new Xal(304, "LocalFile already exist, but Overwrite is false");
				}
			}
		}

		/// <summary>
		/// The event overrides here, along with k and P, have empty bodies, so the values passed to
		/// them go nowhere in this class.
		/// </summary>
		public override void e(int code, string description){
		}
		public override void MV(int code){
		}
		public override void u(int direction, long bytesTransferred, int percentDone, byte[] text){
		}
		public override void Ma(int direction){
		}
		public override void H(int statusCode, string description, string version){
		}
		public override void ea(string field, string value){
		}
		public void k(string entryName, string itemId, bool isDirectory, long size, string modificationTime){
		}
		public void P(string itemId, bool isDirectory, int attributes, long size, string creationTime, string lastAccessTime, string modificationTime){
		}
	}
}
