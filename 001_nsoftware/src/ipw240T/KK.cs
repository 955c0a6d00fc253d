/*
 * Talks to a JSON REST file-storage service over HTTP. Each public method builds a URL under the
 * base address N with SetUrl, sets optional conditional headers with SetHeaders, writes any JSON
 * body through the writer dqn, and calls SendRequest with an index into the verb table dpr. For
 * POST, PUT and PATCH, SendRequest sends the JSON text if dqn holds any, and otherwise the upload
 * stream from CreateUploadStream. It records the raw request and response in c and dqz, and turns
 * failures into IKZ errors using the service's JSON error body. Responses are loaded into the
 * reader dqm, and the Parse helpers walk its nodes to fill the item, permission, share, user,
 * drive and info lists, raising one callback per entry. Settings such as the range, conditional
 * dates, paging and conflict behaviour sit in fields that It resets and that L reads or writes by
 * name.
 */
#define IP_INTERNAL
using ipw240T;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.IO;
using System.Runtime.InteropServices;

namespace ipw240T {
	internal sealed partial class KK : DR  {
		/// <summary>
		/// Verb table indexed by the method number given to SendRequest: 1 GET, 2 POST, 3 HEAD, 4
		/// RESET, 5 PUT, 6 DELETE, 7 PATCH. Index 0 is empty, and the calls in this class pass only
		/// 1, 2, 5, 6 and 7.
		/// </summary>
		static KK() {
			dpr = new string[] { "", "GET", "POST", "HEAD", "RESET", "PUT", "DELETE", "PATCH" };
		}

		/// <summary>
		/// N is the base address; SetUrl and the search method start every URL from it.
		/// </summary>
		public override string sP() { return N; }
		public override void ss(string value) { N = value; }
		/// <summary>
		/// These return the upload byte buffer dqo, the input file path dqp and the download target
		/// path dqq, which CreateUploadStream, GetInputLength and the download method read.
		/// </summary>
		public byte[] w() { return dqo; }
		public string p() { return dqp; }
		public string S() { return dqq; }
		/// <summary>
		/// dpz holds range text such as "0-99". Uploads send it as "Content-Range: bytes 0-99" and
		/// downloads as "Range: bytes=0-99".
		/// </summary>
		public override string sY() { return dpz; }
		public override void sk(string value) { dpz = value; }

		/// <summary>
		/// Reads (e.F() true) or writes a named setting, converting bools and numbers with
		/// Convert.ToString on read. Names not listed here go to base.L.
		/// </summary>
		protected internal async override Task<string> L(IKL e) {
			string v = "";

			if (e.y("ContinuationToken")) {
				if (e.F())
					v = this.h;
				else
					this.h = e.h();
			}
			else if (e.y("NewDirectoryId")) {
				if (e.F())
					v = this.dps;
				else
					this.dps = e.h();
			}
			else if (e.y("ConflictBehavior")) {
				if (e.F())
					v = this.O;
				else
					this.O = e.h();
			}
			else if (e.y("Attributes")) {
				if (e.F())
					v = Convert.ToString(this.dpt);
				else
					this.dpt = e.C();
			}
			else if (e.y("CreationTime")) {
				if (e.F())
					v = this.dpu;
				else
					this.dpu = e.h();
			}
			else if (e.y("ModificationTime")) {
				if (e.F())
					v = this.R;
				else
					this.R = e.h();
			}
			else if (e.y("LastAccessTime")) {
				if (e.F())
					v = this.dpv;
				else
					this.dpv = e.h();
			}
			else if (e.y("IfModifiedSince")) {
				if (e.F())
					v = this.dpw;
				else
					this.dpw = e.h();
			}
			else if (e.y("IfUnmodifiedSince")) {
				if (e.F())
					v = this.dpx;
				else
					this.dpx = e.h();
			}
			else if (e.y("IfMatch")) {
				if (e.F())
					v = this.dpy;
				else
					this.dpy = e.h();
			}
			else if (e.y("IfNoneMatch")) {
				if (e.F())
					v = this.i;
				else
					this.i = e.h();
			}
			else if (e.y("ContentLength")) {
				if (e.F())
					v = this.D;
				else
					this.D = e.h();
			}
			else if (e.y("Recursive")) {
				if (e.F())
					v = Convert.ToString(this.dqc);
				else
					this.dqc = e.x();
			}
			else if (e.y("Compress")) {
				if (e.F())
					v = Convert.ToString(this.W);
				else
					this.W = e.x();
			}
			else if (e.y("Mask")) {
				if (e.F())
					v = this.dqd;
				else
					this.dqd = e.h();
			}
			else if (e.y("OrderBy")) {
				if (e.F())
					v = this.dqe;
				else
					this.dqe = e.h();
			}
			else if (e.y("MaxItems")) {
				if (e.F())
					v = this.dqf;
				else
					this.dqf = e.h();
			}
			else if (e.y("StartAtIndex")) {
				if (e.F())
					v = this.dqg;
				else
					this.dqg = e.h();
			}
			else if (e.y("StartAfterItemId")) {
				if (e.F())
					v = this.dqh;
				else
					this.dqh = e.h();
			}
			else if (e.y("UserName")) {
				if (e.F())
					v = this.Y;
				else
					this.Y = e.h();
			}
			else if (e.y("IncludeInherited")) {
				if (e.F())
					v = Convert.ToString(this.B);
				else
					this.B = e.x();
			}
			else if (e.y("ContentType")) {
				if (e.F())
					v = this.dqa;
				else
					this.dqa = e.h();
			}
			else if (e.y("CloseStreamAfterProcessing")) {
				if (e.F())
					v = Convert.ToString(this.dqt);
				else
					this.dqt = e.x();
			}
			else if (e.y("RawRequest") || e.y("FullRequest")) {
				if (e.F())
					v = this.c.x();
			}
			else if (e.y("RawResponse") || e.y("FullResponse")) {
				if (e.F())
					v = this.dqz.x();
			}
			else if (e.y("TransferredRequestLimit")) {
				if (e.F())
					v = Convert.ToString(this.dra);
				else
					this.dra = e.C();
			}
			else if (e.y("CopyFromItemId")) {
				if (e.F())
					v = this.dqi;
				else
					this.dqi = e.h();
			}
			else if (e.y("SelectItemProperties")) {
				if (e.F())
					v = this.dqj;
				else
					this.dqj = e.h();
			}
			else if (e.y("TotalLength")) {
				if (e.F())
					v = Convert.ToString(this.dqb);
				else
					this.dqb = e.i();
			}
			else if (e.y("TotalBytesSent") && e.F()) {
				v = Convert.ToString(((wD)this).y(true));
			}
			else if (e.y("TotalBytesReceived") && e.F()) {
				v = Convert.ToString(((wD)this).q(true));
			}
			else
				return await base.L(e);

			return v;
		}

		/// <summary>
		/// Restores every field to its default, then lets the base class reset its own state.
		/// </summary>
		public override async Task It() {
			this.N = "";
			this.h = "";
			this.a = false;
			this.dps = "";
			// Sent as conflictBehavior by the create and upload-session calls, and as a query
			// value by the simple upload.
			this.O = "fail";
			this.dpt = 0;
			this.dpu = "";
			this.R = "";
			this.dpv = "";
			this.dpw = "";
			this.dpx = "";
			this.dpy = "";
			this.i = "";
			this.dpz = "";
			this.D = "";
			this.dqc = false;
			this.W = false;
			this.dqd = "";
			this.dqe = "";
			this.dqf = "";
			this.dqg = "";
			this.dqh = "";
			this.Y = "";
			this.dqa = "";
			this.B = false;
			// These are the default properties requested when listing or fetching items. ParseItem
			// reads these.
			this.dqj = "name,size,parentReference,createdDateTime,lastModifiedDateTime,folder,file";
			// Empties the raw request and response buffers left by the last call.
			this.c.q();
			this.dqz.q();

			await base.It();
		}

		/// <summary>
		/// Creates an item in the root, or under parentId, with body {"name", "conflictBehavior"}
		/// and returns the "id" from the JSON reply. A parentId of "/" also means the root.
		/// </summary>
		public async Task<string> F(string name, string parentId) {
			if ((IKq.CV(parentId) || parentId.Equals("/")))
				SetUrl(new string[] { "/root", "/children" }, null);
			else
				SetUrl(new string[] { "/items", parentId, "/children" }, null);

			// Resetting the writer first matters: SendRequest sends any non-empty writer text as
			// the body, so leftover JSON from an earlier call would otherwise be resent.
			await this.dqn.w();

			await this.dqn.p();
			await this.dqn.g("name", name);
			await this.dqn.g("conflictBehavior", O);
			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			return this.dqm.w("/json/id");
		}

		/// <summary>
		/// Copies an item, sending the four conditional headers. The body is {"name": newName,
		/// "parentReference": {"id": parentId}}, and the method returns the "id" from the reply.
		/// </summary>
		public async Task<string> F(string itemId, string parentId, string newName) {
			SetUrl(new string[] { "/items", itemId, "/copy" }, null);
			SetHeaders(new string[] { "If-Unmodified-Since", this.dpx, "If-Modified-Since", this.dpw, "If-Match", this.dpy, "If-None-Match", this.i });

			await this.dqn.w();
			await this.dqn.p();

			await this.dqn.g("name", newName);

			await this.dqn.i("parentReference");
			await this.dqn.p();

			await this.dqn.d("id", parentId, true);
			await this.dqn.S();
			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			return this.dqm.w("/json/id");
		}

		/// <summary>
		/// Uploads the whole input, or the byte range in dpz, to a file named fileName under the
		/// root or parentId, and returns the new item's id.
		/// </summary>
		public async Task<string> E(string parentId, string fileName) {
			string[] query = new string[] { "conflictBehavior", O };
			// When a range is set, the conflictBehavior query is left off.
			if ( dpz.Length > 0 )
				query = null;

			// Example: fileName "a.txt" joins to "/items//root:/a.txt:/content", which SetUrl
			// collapses to the segments items, root:, a.txt: and content.
			if ( IKq.CV(parentId) )
				SetUrl(new string[] { "/items", ("/root:/" + fileName + ":/content") }, query);
			else
				SetUrl(new string[] { "/items", ("/" + parentId + ":/" + fileName + ":/content") }, query);

			// Headers whose value is empty are dropped by SetHeaders, so only the set conditions,
			// range and length are sent.
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i, "Content-Range", (dpz.Length > 0 ? "bytes " + dpz : ""), "Content-Length", this.D });

			// An empty writer makes SendRequest send the upload stream instead of JSON.
			await this.dqn.w();

			int length = 0;

			// With a range, the stream is limited to the range's byte count; with no range the
			// length is 0.
			if ( dpz.Length > 0 )
				length = GetRangeLength();

			await SendRequest(5, CreateUploadStream(length));

			await this.dqm.N(vf());

			return this.dqm.w("/json/id");
		}

		/// <summary>
		/// Replaces the content of an existing item with the input, using the same headers and
		/// range handling as the upload above.
		/// </summary>
		public async Task d(string itemId) {
			SetUrl(new string[] { "/items", itemId, "/content" }, null);
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i, "Content-Range", (dpz.Length > 0 ? "bytes " + dpz : ""), "Content-Length", this.D });

			await this.dqn.w();

			int length = 0;

			if ( dpz.Length > 0 )
				length = GetRangeLength();

			await SendRequest(5, CreateUploadStream(length));
		}

		/// <summary>
		/// Deletes an item, subject to the conditional headers.
		/// </summary>
		public async Task V(string itemId) {
			SetUrl(new string[] { "/items", itemId }, null);
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i });

			await SendRequest(6);
		}

		/// <summary>
		/// PATCHes an item's name and parent. It adds createdDateTime and lastModifiedDateTime only
		/// when those settings are non-empty, then closes the outer object.
		/// </summary>
		public async Task p(string itemId, string parentId, string newName) {
			SetUrl(new string[] {"/items", itemId}, null);
			SetHeaders(new string[] { "If-Match", this.dpy });

			await this.dqn.w();
			await this.dqn.p();

			await this.dqn.g("name", newName);

			await this.dqn.i("parentReference");
			await this.dqn.p();

			await this.dqn.d("id", parentId, true);
			await this.dqn.S();

			if ( !IKq.CV(this.dpu) ) {
				await this.dqn.g("createdDateTime", this.dpu);
			}

			if ( !IKq.CV(this.R) ) {
				await this.dqn.g("lastModifiedDateTime", this.R);
			}

			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// Renames an item by PATCHing only "name", guarded by If-Match.
		/// </summary>
		public async Task V(string itemId, string newName) {
			SetUrl(new string[] { "/items", itemId }, null);
			SetHeaders(new string[] { "If-Match", this.dpy });

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.g("name", newName);
			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// PATCHes both timestamps. FormatDate yields "" for dates that fail its comparison with
		/// IL.beb, and an empty string is then sent as the value.
		/// </summary>
		public async Task K(string itemId, DateTime created, DateTime modified) {
			SetUrl(new string[] { "/items", itemId }, null);
			SetHeaders(new string[] { "If-Match", this.dpy });

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.g("createdDateTime", FormatDate(created));
			await this.dqn.g("lastModifiedDateTime", FormatDate(modified));
			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// Fetches one item's metadata, limited to the fields listed in dqj, replaces the item list
		/// with it and raises the item callback.
		/// </summary>
		public async Task J(string itemId) {
			this.n.Clear();
			string[] path = new string[] { "/items", itemId };

			SetUrl(path, new string[] { "$select", this.dqj });

			await SendRequest(1);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/id")) {
				// ParseItem walks from this node across its siblings, reading each property by
				// name.
				gU node = ((LZ)this.dqm).w();

				Kj item = ParseItem(node);
				this.n.Add(item);

				this.I(item.U(), item.J(), item.d(), item.b(), item.V(), item.g(), item.y());
			}
		}

		/// <summary>
		/// Downloads an item's content into an output stream, a local file or memory, chosen by
		/// CreateDownloadStream.
		/// </summary>
		public async Task U(string itemId) {
			// The overwrite check must run before the file stream is opened.
			if (this.dqq.Length > 0)
				CheckLocalFile();

			Ko stream = CreateDownloadStream();
			// The stream is handed to the base class before the request so the response body goes
			// into it.
			this.F((IoY)stream);

			SetUrl(new string[] { "/items", itemId, "/content" }, null);
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i, "Range", (dpz.Length > 0 ? "bytes=" + dpz : "") });

			this.WN(1);

			await SendRequest(1);

			// When the download stream yields a result, its data is kept in k.
			var result = stream.F();
			if (result != null)
				this.k = result.g();
		}

		/// <summary>
		/// Searches from the root. Single quotes in the query are doubled, so O'Brien becomes
		/// search(query='O''Brien'); a null query searches for ''.
		/// </summary>
		public async Task g(string query) {
			this.n.Clear();

			IER url = new IER();
			url.F(N);
			url.F("/");
			url.ph("root");
			url.F("/");
			url.ph("search(query='" + (query ?? "").Replace("'", "''") + "')");
			// The URL is set directly rather than through SetUrl, so the search expression stays
			// one segment even if the query contains "/", which SetUrl would split on.
			base.ss(url.ToString());

			await SendRequest(1);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/value")) {
				// Each array element's first child is its first property, which ParseItem walks
				// from.
				for (gU node = ((LZ)this.dqm).w().l(); node != null; node = node.o()) {
					Kj item = ParseItem(node.l());
					this.n.Add(item);
					this.I(item.U(), item.J(), item.d(), item.b(), item.V(), item.g(), item.y());
				}
			}
		}

		/// <summary>
		/// Creates a folder: same URL choice and body as the item create, plus an empty "folder"
		/// object. Returns the new id.
		/// </summary>
		public async Task<string> b(string name, string parentId) {
			if (IKq.CV(parentId) || parentId.Equals("/"))
				SetUrl(new string[] { "/root", "/children" }, null);
			else
				SetUrl(new string[] { "/items", parentId, "/children" }, null);

			await this.dqn.w();

			await this.dqn.p();

			await this.dqn.g("name", name);
			await this.dqn.g("conflictBehavior", O);
			// p() followed by S() writes an empty object, so the body is {"name",
			// "conflictBehavior", "folder": {}}.
			await this.dqn.i("folder");

			await this.dqn.p();
			await this.dqn.S();
			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			return this.dqm.w("/json/id");
		}

		/// <summary>
		/// Copies like the method above but sends no conditional headers.
		/// </summary>
		public async Task<string> X(string itemId, string parentId, string newName) {
			SetUrl(new string[] { "/items", itemId, "/copy" }, null);

			await this.dqn.w();
			await this.dqn.p();

			await this.dqn.g("name", newName);

			await this.dqn.i("parentReference");
			await this.dqn.p();

			await this.dqn.d("id", parentId, true);
			await this.dqn.S();
			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			return this.dqm.w("/json/id");
		}

		/// <summary>
		/// Deletes an item with a "recursive" query. bool.ToString gives "True" or "False".
		/// </summary>
		public async Task m(string itemId, bool recursive) {
			SetUrl(new string[] { "/items", itemId }, new string[] { "recursive", recursive.ToString() });
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i });

			await SendRequest(6);
		}

		/// <summary>
		/// Same request as the move/update method above: name, parentReference and any set
		/// timestamps, guarded by If-Match.
		/// </summary>
		public async Task l(string itemId, string parentId, string newName) {
			SetUrl(new string[] {"/items", itemId}, null);
			SetHeaders(new string[] { "If-Match", this.dpy });

			await this.dqn.w();
			await this.dqn.p();

			await this.dqn.g("name", newName);

			await this.dqn.i("parentReference");
			await this.dqn.p();

			await this.dqn.d("id", parentId, true);
			await this.dqn.S();

			if ( !IKq.CV(this.dpu) ) {
				await this.dqn.g("createdDateTime", this.dpu);
			}

			if ( !IKq.CV(this.R) ) {
				await this.dqn.g("lastModifiedDateTime", this.R);
			}

			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// Rename with only "name" in the PATCH body.
		/// </summary>
		public async Task T(string itemId, string newName) {
			SetUrl(new string[] { "/items", itemId }, null);
			SetHeaders(new string[] { "If-Match", this.dpy });

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.g("name", newName);
			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// Lists children of the root, or of parentId, refilling the item list and raising the list
		/// callback per item.
		/// </summary>
		public async Task y(string parentId) {
			this.n.Clear();

			string[] path;
			if (IKq.CV(parentId) || parentId.Equals("/"))
				path = new string[] { "/root", "/children" };
			else
				path = new string[] { "/items", parentId, "/children" };

			// Empty settings drop their query pair. dqf is coalesced because SetUrl reads Length
			// on every value and would throw on null.
			SetUrl(path, new string[] { "$search", this.dqd, "$select", this.dqj, "$orderby", this.dqe, "$top", this.dqf ?? "", "$skip", this.dqg });

			await SendRequest(1);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/value")) {
				for (gU node = ((LZ)this.dqm).w().l(); node != null; node = node.o()) {
					Kj item = ParseItem(node.l());
					this.n.Add(item);
					this.o(item.U(), item.J(), item.b(), item.V(), item.g(), item.d());
				}
			}
		}

		/// <summary>
		/// Grants or denies rights to a user by POSTing {"userId", "grantRights", "denyRights"} to
		/// the item's permissions.
		/// </summary>
		public async Task o(string itemId, string userId, string grantRights, string denyRights) {
			SetUrl(new string[] { "/items", itemId, "/permissions" }, null);

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.g("userId", userId);
			await this.dqn.d("grantRights", grantRights, true);
			await this.dqn.d("denyRights", denyRights, true);
			await this.dqn.S();

			await SendRequest(2);
		}

		/// <summary>
		/// Lists an item's permissions, optionally filtered by user name and including inherited
		/// entries.
		/// </summary>
		public async Task b(string itemId) {
			this.dqu.Clear();

			// An empty user name drops the userId pair, while includeInherited is always sent as
			// "True" or "False".
			SetUrl(new string[] { "/items", itemId, "/permissions" }, new string[] { "userId", this.Y, "includeInherited", this.B.ToString() });

			await SendRequest(1);

			await this.dqm.N(vf());

			string owner = this.dqm.w("/json/owner");

			if (await this.dqm.yL("/json/permissions")) {
				for (gU node = ((LZ)this.dqm).w().l(); node != null; node = node.o()) {
					KD permission = ParsePermission(node.l());
					permission.m(itemId);
					permission.b(owner);
					this.dqu.Add(permission);
					// Each permission is stamped with the item id and the reply's top-level owner,
					// then reported through the callback.
					this.o(itemId, owner, permission.r(), permission.S(), permission.h());
				}
			}
		}

		/// <summary>
		/// Invites recipients with one role, parses the returned shares into dqv and raises the
		/// share callback for each.
		/// </summary>
		public async Task<string> S(string itemId, string recipients, bool write) {
			this.dqv.Clear();

			SetUrl(new string[] { "/items", itemId, "/invite" }, null);

			// recipients is comma-separated; each part becomes {"objectId": ...} in the
			// "recipients" array.
			string[] ids = IKq.l(recipients, ",", true, false);

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.i("recipients");
			await this.dqn.U();

			for (int index = 0; index < ids.Length; index++) {
				await this.dqn.p();
				await this.dqn.g("objectId", ids[index]);
				await this.dqn.S();
			}

			await this.dqn.F();
			await this.dqn.i("roles");
			await this.dqn.U();
			await this.dqn.y(write ? "write" : "read", true);
			await this.dqn.F();
			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/value")) {
				for (gU node = ((LZ)this.dqm).w().l(); node != null; node = node.o()) {
					Kg share = ParseShare(node.l());
					this.dqv.Add(share);
					this.e(share.l(), share.w(), share.m(), share.N(), share.A(), share.i(), share.V());
				}
			}

			// The result is always null; the shares are reported only through dqv and the
			// callback.
			return null;
		}

		/// <summary>
		/// Deletes a share.
		/// </summary>
		public async Task r(string itemId, string shareId) {
			SetUrl(new string[] { "/items", itemId, "/shares", shareId }, null);

			await SendRequest(6);
		}

		/// <summary>
		/// Changes a share's role by PATCHing "roles" to ["write"] or ["read"].
		/// </summary>
		public async Task r(string itemId, string shareId, bool write) {
			SetUrl(new string[] { "/items", itemId, "/shares", shareId }, null);

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.i("roles");
			await this.dqn.U();
			await this.dqn.y(write ? "write" : "read", true);
			await this.dqn.F();
			await this.dqn.S();

			await SendRequest(7);
		}

		/// <summary>
		/// Fetches one share and makes it the only entry in dqv.
		/// </summary>
		public async Task l(string shareId) {
			this.dqv.Clear();

			SetUrl(new string[] { "/shares", shareId }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/id")) {
				gU node = ((LZ)this.dqm).w();
				Kg share = ParseShare(node);
				this.dqv.Add(share);
				this.e(share.l(), share.w(), share.m(), share.N(), share.A(), share.i(), share.V());
			}
		}

		/// <summary>
		/// Lists items shared with the user. Elements are reached by index, and each element's
		/// first child is handed to ParseShare.
		/// </summary>
		public async Task U() {
			this.dqv.Clear();

			SetUrl(new string[] { "/sharedWithMe" }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			if (await this.dqm.yL("/json/value")) {
				int count = ((LZ)this.dqm).w().kd();
				for (int index = 0; index < count; index++) {
					gU node = ((LZ)this.dqm).w().kF(index).l();
					Kg share = ParseShare(node);
					this.dqv.Add(share);
					this.e(share.l(), share.w(), share.m(), share.N(), share.A(), share.i(), share.V());
				}
			}
		}

		/// <summary>
		/// Starts a resumable upload and returns its session id. The body carries name,
		/// conflictBehavior and, when a date is set, fileSystemInfo.
		/// </summary>
		public async Task<string> y(string parentId, string name) {
			if (IKq.CV(parentId))
				SetUrl(new string[] { "/root", "/createUploadSession" }, null);
			else
				SetUrl(new string[] { "/items", "/" + parentId, "/createUploadSession" }, null);

			await this.dqn.w();
			await this.dqn.p();
			await this.dqn.g("name", name);
			await this.dqn.g("conflictBehavior", O);

			// If either date is set, both are written, so the unset one goes out as an empty
			// string.
			if (!IKq.CV(this.dpu) || !IKq.CV(this.R)) {
				await this.dqn.i("fileSystemInfo");
				await this.dqn.p();
				await this.dqn.g("createdDateTime", this.dpu);
				await this.dqn.g("lastModifiedDateTime", this.R);
				await this.dqn.S();
			}

			await this.dqn.S();

			await SendRequest(2);

			await this.dqm.N(vf());

			string uploadUrl = this.dqm.w("/json/uploadUrl");

			// The session id is the text after the last "/". For ".../upload/abc123" it returns
			// "abc123"; with no "/" the index is 0 and the whole URL is returned.
			return IKq.sJ(uploadUrl, uploadUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
		}

		/// <summary>
		/// Cancels an upload session with DELETE.
		/// </summary>
		public async Task o(string sessionId) {
			SetUrl(new string[] { "/upload", sessionId }, null);

			await SendRequest(6);
		}

		/// <summary>
		/// Reads an upload session's expiry and next expected offset, then reports them through the
		/// session callback.
		/// </summary>
		public async Task z(string sessionId) {
			SetUrl(new string[] { "/upload", sessionId }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			string expiration = this.dqm.w("/json/expirationDateTime");
			DateTime expires = new st(expiration, "yyyy-MM-ddTHH:mm:ss.fffZ").l();

			long offset = 0;

			// Only the first range is read. "1024-" splits to "1024", giving offset 1024; with no
			// ranges the offset stays 0.
			string ranges = this.dqm.w("/json/nextExpectedRanges/*");

			if (!IKq.CV(ranges)) {
				string[] parts = IKq.sV(ranges, "-");
				if (parts.Length != 0)
					offset = IKq.Ve(parts[0]);
			}

			this.g(sessionId, expires, offset);
		}

		/// <summary>
		/// Sends the whole current input as one chunk starting at offset. It returns the item id
		/// once the chunk ends at the last byte, and "" otherwise.
		/// </summary>
		public async Task<string> q(string sessionId, long offset) {
			int length = GetInputLength();
			long total = length;

			SetUrl(new string[] { "/upload", sessionId }, null);

			string totalText = length.ToString();

			// A non-negative TotalLength overrides the chunk length as the declared total.
			if (!(this.dqb < 0)) {
				totalText = this.dqb.ToString();
				total = this.dqb;
			}

			// Example: offset 200, length 100 and total 300 give "bytes 200-299/300", with last =
			// 299.
			long last = offset + length - 1;

			SetHeaders(new string[] { "Content-Range", ("bytes " + offset.ToString() + "-" + last.ToString() + "/" + totalText) });

			await this.dqn.w();

			await SendRequest(5, CreateUploadStream(0));

			// 300 - 299 = 1 marks the final chunk, the only case whose reply is parsed for an id.
			// An earlier chunk such as 0-99 gives 201 and returns "".
			if (total - last == 1) {
				await this.dqm.N(vf());

				return this.dqm.w("/json/id");
			}

			return "";
		}

		/// <summary>
		/// Fetches one user into dqw and raises the user callback.
		/// </summary>
		public async Task kd(string userId) {
			this.dqw.Clear();

			SetUrl(new string[] { "/users", userId }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			Kt user = ParseUser(((LZ)this.dqm).w().l());

			this.dqw.Add(user);
			this.V(user.A(), user.w(), user.N(), user.i(), user.l());
		}

		/// <summary>
		/// Lists users. Empty filters drop their query pairs, so all three may be left blank.
		/// </summary>
		public async Task q(string groupId, string userId, string displayName) {
			this.dqw.Clear();

			SetUrl(new string[] { "/users" }, new string[] { "groupId", groupId, "userId", userId, "displayName", displayName });

			await SendRequest(1);

			await this.dqm.N(vf());

			int count = ((LZ)this.dqm).w().kd();
			for (int index = 0; index < count; index++ ) {
				gU node = ((LZ)this.dqm).w().kF(index).l();
				Kt user = ParseUser(node);
				this.dqw.Add(user);
				this.V(user.A(), user.w(), user.N(), user.i(), user.l());
			}
		}

		/// <summary>
		/// Fetches one drive into dqx and raises the drive callback.
		/// </summary>
		public async Task kk(string driveId) {
			this.dqx.Clear();

			SetUrl(new string[] { "/drives", driveId }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			Kq drive = ParseDrive(((LZ)this.dqm).w().l());

			this.dqx.Add(drive);
			this.C(drive.E(), drive.y(), drive.J(), drive.g(), drive.V());
		}

		/// <summary>
		/// Lists all drives, reached by index, into dqx.
		/// </summary>
		public async Task F() {
			this.dqx.Clear();

			SetUrl(new string[] { "/drives" }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			int count = ((LZ)this.dqm).w().kd();

			for (int index = 0; index < count; index++) {
				gU node = ((LZ)this.dqm).w().kF(index).l();
				Kq drive = ParseDrive(node);
				this.dqx.Add(drive);
				this.C(drive.E(), drive.y(), drive.J(), drive.g(), drive.V());
			}
		}

		/// <summary>
		/// Locks an item with an empty POST. With no JSON and no upload, SendRequest only sets the
		/// content type to dqa or application/octet-stream.
		/// </summary>
		public async Task kV(string itemId) {
			SetUrl(new string[] { "/items", itemId, "/lock" }, null);
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i });

			await this.dqn.w();

			await SendRequest(2);
		}

		public async Task kJ(string itemId) {
			SetUrl(new string[] { "/items", itemId, "/unlock" }, null);
			SetHeaders(new string[] { "If-Modified-Since", this.dpw, "If-Unmodified-Since", this.dpx, "If-Match", this.dpy, "If-None-Match", this.i });

			await this.dqn.w();

			await SendRequest(2);
		}

		/// <summary>
		/// Reads the service name and version into dqy.
		/// </summary>
		public async Task b() {
			this.dqy.Clear();

			SetUrl(new string[] { "/info" }, null);

			await SendRequest(1);

			await this.dqm.N(vf());

			KL info = ParseServiceInfo(((LZ)this.dqm).w().l());

			this.dqy.Add(info);
			this.J(info.w(), info.i());
		}

		/// <summary>
		/// Returns "" unless IKq.sd ranks the date above IL.beb; otherwise returns the text of
		/// IKq.VJ's result.
		/// </summary>
		private string FormatDate(DateTime value) {
			if (!(IKq.sd(value, IL.beb) > 0))
				return "";
			return IKq.VJ(value).ToString();
		}

		/// <summary>
		/// Builds the URL from N plus path pieces and query pairs. Example:
		/// {"/items","x","/children"} with {"$top","5","$skip",""} gives N +
		/// "/items/x/children?$top=5".
		/// </summary>
		private void SetUrl(string[] path, string[] query) {
			IER url = new IER();
			url.F(N);

			if (path != null) {
				string joined = IKq.PF(path, "/");
				// Joining pieces that already start with "/" yields "//" or "///", which are
				// collapsed before splitting.
				joined = joined.Replace("///", "/").Replace("//", "/");

				if (!url.z("/") && !joined.StartsWith("/", StringComparison.Ordinal))
					url.F("/");

				string[] segments = IKq.sV(joined, "/");
				for (int index = 0; index < segments.Length; index++) {
					if (segments[index].Length > 0) {
						url.F("/");
						url.ph(segments[index]);
					}
				}

				if (joined.EndsWith("/", StringComparison.Ordinal))
					url.F("/");
			}

			int count = 0;
			// The query array holds name/value pairs; a pair with an empty value is skipped, and a
			// null value would throw.
			for (int index = 0; query != null && index < query.Length; index += 2) {
				if (query[index + 1].Length == 0)
					continue;

				if (count == 0)
					url.F("?");
				else
					url.F("&");

				url.F(query[index]);
				url.F("=");
				url.ph(query[index + 1]);
				count++;
			}

			base.ss(url.ToString());
		}

		/// <summary>
		/// Turns name/value pairs into "Name: value\r\n" lines, skipping empty values, and hands
		/// the text to In, which SendRequest clears afterwards.
		/// </summary>
		private void SetHeaders(string[] headers) {
			IER text = new IER();

			for (int index = 0; headers != null && index < headers.Length; index += 2) {
				if (headers[index + 1].Length == 0)
					continue;

				text.F(headers[index]);
				text.F(": ");
				text.F(headers[index + 1]);
				text.F("\r\n");
			}

			In(text.x());
		}

		/// <summary>
		/// Resets the reader and, for non-empty text, parses it and moves to "/json". Empty text
		/// leaves the reader reset with nothing loaded.
		/// </summary>
		private async Task ParseJson(string json) {
			await this.dqm.km();

			this.dqm.y(true);
			this.dqm.m(3);

			if (json.Length == 0)
				return;

			this.dqm.g(json);

			await this.dqm.kr();

			((LZ)this.dqm).i("/json");
		}

		/// <summary>
		/// Builds an item from a run of sibling property nodes. Returns null for a null node.
		/// </summary>
		private Kj ParseItem(gU node) {
			if (node == null)
				return null;

			Kj item = new Kj();
			item.m(this.dqm.kV());
			// The folder flag starts true, and only a "file" property clears it, so an item with
			// neither facet counts as a folder.
			item.b(true);

			for (; node != null; node = node.o()) {
				string name = node.J();

				if (name.Equals("id")) {
					string id = node.kU();
					// An id such as "abc/def" also sets the parent to "abc". A later
					// parentReference id overwrites it, so whichever comes last wins.
					if (id.Contains("/")) {
						string parentId = IKq.si(id, 0, id.LastIndexOf("/", StringComparison.Ordinal));
						item.d(id);
						item.E(parentId);
					}
					else {
						item.d(node.kU());
					}
				}
				else if (name.Equals("createdDateTime")) {
					item.V(node.kU());
				}
				else if (name.Equals("lastModifiedDateTime")) {
					item.r(node.kU());
				}
				else if (name.Equals("size")) {
					item.h(IKq.Ve(node.kU()));
				}
				else if (name.Equals("createdBy")) {
					for (gU child = node.l(); child != null; child = child.o()) {
						if (child.J().Equals("user")) {
							for (gU field = child.l(); field != null; field = field.o()) {
								if (field.J().Equals("displayName"))
									item.S(field.kU());
							}
						}
					}
				}
				else if (name.Equals("parentReference")) {
					for (gU child = node.l(); child != null; child = child.o()) {
						if (child.J().Equals("id"))
							item.E(child.kU());
					}
				}
				else if (name.Equals("folder")) {
					item.b(true);
				}
				else if (name.Equals("file")) {
					item.b(false);
				}
			}

			return item;
		}

		/// <summary>
		/// Builds a permission from userId, grantedRights and deniedRights; other properties are
		/// ignored.
		/// </summary>
		private KD ParsePermission(gU node) {
			KD permission = new KD();

			for (; node != null; node = node.o()) {
				if (node.J().Equals("userId"))
					permission.V(node.kU());
				else if (node.J().Equals("grantedRights"))
					permission.E(node.kU());
				else if (node.J().Equals("deniedRights"))
					permission.F(node.kU());
			}

			return permission;
		}

		/// <summary>
		/// Builds a share from sibling properties. Several names feed the same setter (id/shareId,
		/// name/itemInfo/remoteItem, owner/sharedBy, grantedTo/sharedTo, roles/permissions), so the
		/// last one in the reply wins.
		/// </summary>
		private Kg ParseShare(gU node) {
			Kg share = new Kg();

			for (; node != null; node = node.o()) {
				switch (node.J()) {
					case "shareId":
						share.F(node.kU());
						break;
					case "id":
						share.F(node.kU());
						break;
					case "storeId":
						share.b(node.kU());
						break;
					case "itemInfo":
						for (int index = 0; index < node.kd(); index++) {
							if (node.kF(index).J().Equals("id")) {
								share.w(node.kF(index).kU());
								break;
							}
						}
						break;
					case "remoteItem":
						for (int index = 0; index < node.kd(); index++) {
							if (node.kF(index).J().Equals("id")) {
								share.w(node.kF(index).kU());
								break;
							}
						}
						break;
					case "sharedBy":
						share.S(node.kU());
						break;
					case "sharedTo":
						share.U(node.kU());
						break;
					case "permissions":
						share.p(node.kU());
						break;
					case "grantedTo":
						for (int index = 0; index < node.kd(); index++) {
							if (node.kF(index).J().Equals("user")) {
								gU user = node.kF(index);
								for (int field = 0; field < user.kd(); field++) {
									if (user.kF(field).J().Equals("id")) {
										share.U(user.kF(field).kU());
										break;
									}
								}
							}
						}
						break;
					case "roles":
						// Only the first element of the roles array is kept.
						share.p(node.l().kU());
						break;
					case "link":
						for (int index = 0; index < node.kd(); index++) {
							if (node.kF(index).J().Equals("webUrl")) {
								share.m(node.kF(index).kU());
								break;
							}
						}
						break;
					case "owner":
						for (int index = 0; index < node.kd(); index++) {
							if (node.kF(index).J().Equals("user")) {
								gU user = node.kF(index);
								for (int field = 0; field < user.kd(); field++) {
									if (user.kF(field).J().Equals("id")) {
										share.S(user.kF(field).kU());
										break;
									}
								}
							}
						}
						break;
					case "name":
						share.w(node.kU());
						break;
				}
			}

			return share;
		}

		/// <summary>
		/// Reads user fields from the nested "details" object, and primaryGroupId from the top
		/// level.
		/// </summary>
		private Kt ParseUser(gU node) {
			Kt user = new Kt();

			for (; node != null; node = node.o()) {
				if (node.J().Equals("details")) {
					for (gU field = node.l(); field != null; field = field.o()) {
						if (field.J().Equals("userId"))
							user.S(field.kU());
						else if (field.J().Equals("displayName"))
							user.b(field.kU());
						else if (field.J().Equals("origin"))
							user.F(field.kU());
						else if (field.J().Equals("isGroup"))
							user.g(field.kU().ToLower(CultureInfo.InvariantCulture).Equals("true"));
					}
				}
				else if (node.J().Equals("primaryGroupId")) {
					user.h(node.kU());
				}
			}

			return user;
		}

		/// <summary>
		/// Builds a drive. Quota totals are parsed as long, and a value that fails to parse is
		/// skipped, leaving that field at its default.
		/// </summary>
		private Kq ParseDrive(gU node) {
			Kq drive = new Kq();

			for (; node != null; node = node.o()) {
				if (node.J().Equals("storeId")) {
					drive.C(node.kU());
				}
				else if (node.J().Equals("owner")) {
					drive.o(node.kU());
				}
				else if (node.J().Equals("quota")) {
					for (gU field = node.l(); field != null; field = field.o()) {
						if (field.J().Equals("total")) {
							try {
								drive.N(long.Parse(field.kU()));
							}
							catch (Exception) {
							}
						}
						else if (field.J().Equals("remaining")) {
							try {
								drive.V(long.Parse(field.kU()));
							}
							catch (Exception) {
							}
						}
					}
				}
				else if (node.J().Equals("displayName")) {
					drive.x(node.kU());
				}
			}

			return drive;
		}

		/// <summary>
		/// Reads the service name and version.
		/// </summary>
		private KL ParseServiceInfo(gU node) {
			KL info = new KL();

			for (; node != null; node = node.o()) {
				if (node.J().Equals("name"))
					info.d(node.kU());
				else if (node.J().Equals("version"))
					info.V(node.kU());
			}

			return info;
		}

		/// <summary>
		/// Parses the response body as a JSON error into code j, message dqk and detail dql. It
		/// returns true whenever parsing succeeds, so an error body with none of these fields still
		/// yields code 0 and empty text.
		/// </summary>
		private async Task<bool> ParseError() {
			this.j = 0;
			this.dqk = "";
			this.dql = "";

			try {
				// bem.h turns the response bytes from vf() into the text given to ParseJson.
				await ParseJson(this.bem.h(this.vf()));
				if (((LZ)this.dqm).w() == null)
					return false;

				for (gU node = ((LZ)this.dqm).w().l(); node != null; node = node.o()) {
					switch ( node.J() ) {
						case "code":
							try {
								this.j = int.Parse(node.kU());
							}
							catch (Exception) { }
							break;
						case "message":
							this.dqk = node.kU();
							break;
						case "detail":
							this.dql = node.kU();
							break;
					}
				}
			}
			catch (Exception) {
				// A body that is not parseable returns false, and the caller then wraps the
				// original exception instead.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Request with no upload stream.
		/// </summary>
		private async Task SendRequest(int method) {
			await SendRequest(method, null);
		}

		/// <summary>
		/// Sends one request, where method indexes dpr. Any failure becomes an IKZ, and the post
		/// data, headers and the value set by E are always cleared afterwards so the next call
		/// starts clean.
		/// </summary>
		private async Task SendRequest(int method, KE upload) {
			this.c.q();
			this.dqz.q();

			try {
				try {
					// Only POST, PUT and PATCH get a body. JSON takes priority; otherwise the
					// upload stream is handed over and the content type is dqa or
					// application/octet-stream.
					if (method == 2 || method == 5 || method == 7) {
						if (this.dqn.V().Length != 0) {
							this.yi(IKq.Vq(this.dqn.V()));
							this.IO("application/json");
						}
						else {
							if (upload != null)
								await this.V(upload);

							this.IO(this.dqa.Length > 0 ? this.dqa : "application/octet-stream");
						}
					}

					// The raw request buffer starts with what yy returns for the verb, and kG then
					// performs the request.
					this.c.q(await this.yy(dpr[method]));

					await this.kG(method);

					// The sent body, from the upload stream or BZ(), is appended to the raw
					// request.
					var data = upload != null ? upload.F() : this.BZ();
					this.c.g(data, data.Length);

					// The raw response holds vQ() followed by the response body bytes.
					this.dqz.q(this.vQ());
					this.dqz.y(this.vf(), 0, this.vf().Length);
				}
				catch (Exception ex) {
					// A service error becomes IKZ(code, "message(detail)"), with the parentheses
					// left off when there is no detail.
					if (await ParseError())
						throw new IKZ(this.j, this.dqk + (this.dql.Length == 0 ? "" : "(" + this.dql + ")"));

					throw new IKZ(ex);
				}
			}
			finally {
				// Runs after success or failure, so stale post data and headers never carry over
				// to the next call.
				this.yi(IL.bea);
				this.In("");
				this.E("");
			}
		}

		/// <summary>
		/// Throws 304 when the download target already exists and the overwrite flag a is false.
		/// </summary>
		private void CheckLocalFile() {
			if (!this.a) {
				IEs file = new IEs(this.dqq);
				if (file.b())
					throw new IKZ(304, "LocalFile already exists, but Overwrite is false.");
			}
		}

		/// <summary>
		/// Turns dpz into a byte count. "100-199" gives 100. Anything other than two parts,
		/// non-numeric text or end &lt; start gives 0.
		/// </summary>
		private int GetRangeLength() {
			string[] range = IKq.l(this.dpz, "-", true, false);
			if (range.Length != 2)
				return 0;

			try {
				long start = long.Parse(range[0]);
				long end = long.Parse(range[1]);
				if (!(end < start))
					return (int)(end - start + 1);
			}
			catch (FormatException) {
			}
			return 0;
		}

		/// <summary>
		/// Size of the upload input, checked in order: the stream dqr, then the file dqp (305 if
		/// missing), then the byte buffer dqo.
		/// </summary>
		private int GetInputLength() {
			if (this.dqr != null) {
				try {
					return this.dqr.sB();
				}
				catch (IOException ex) {
					throw new IKZ((Exception)ex);
				}
			}
			else if (this.dqp.Length > 0) {
				IEs file = new IEs(this.dqp);
				if (!file.b())
					throw new IKZ(305, "InputFile does not exist.");
				return (int)file.x();
			}
			else {
				return this.dqo.Length;
			}
		}

		/// <summary>
		/// Chooses the upload source in the same order as GetInputLength: stream (closed per dqt),
		/// file (306 if missing), then bytes. With none set it throws 303. dra is passed on as the
		/// transfer limit.
		/// </summary>
		private KE CreateUploadStream(int length) {
			KE stream = null;

			if (this.dqr != null) {
				stream = new KE(this.dqr, length, this.dqt, this.dra);
			}
			else if (p().Length > 0) {
				IEs file = new IEs(p());
				if (!file.b())
					throw new IKZ(306, "InputFile does not exist.");
				try {
					stream = new KE(new IoN(p()), length, true, this.dra);
				}
				catch (FileNotFoundException ex) {
					throw new IKZ((Exception)ex);
				}
			}
			else if (w().Length != 0) {
				stream = new KE(new Iov(w()), length, true, this.dra);
			}
			else {
				throw new IKZ(303, "No input data set to upload.");
			}

			return stream;
		}

		/// <summary>
		/// Chooses the download target: the output stream dqs (closed per dqt), a file at the dqq
		/// path, or an in-memory buffer that is not closed.
		/// </summary>
		private Ko CreateDownloadStream() {
			Ko stream = null;

			if (this.dqs != null) {
				stream = new Ko(this.dqs, this.dqt);
			}
			else if (this.dqq.Length > 0) {
				try {
					stream = new Ko(new IoH(S()), true);
				}
				catch (FileNotFoundException ex) {
					throw new IKZ((Exception)ex);
				}
			}
			else {
				stream = new Ko(new Iob(), false);
			}

			return stream;
		}

		/// <summary>
		/// These base-class event hooks are overridden with empty bodies.
		/// </summary>
		public override void t(int code, string description) {
		}

		public override void If(int direction) {
		}

		public override void H(int direction, long bytesTransferred, int percentDone, byte[] text) {
		}

		public override void IQ(int direction) {
		}

		public override void G(int code, string name, string value) {
		}

		public override void Q(string name, string value) {
		}

		/// <summary>
		/// The callbacks raised by the list and fetch methods above; their bodies are empty, so
		/// each call has no effect here.
		/// </summary>
		public void o(string name, bool isFolder, long size, DateTime created, DateTime modified, int index) {
		}

		public void I(string name, bool isFolder, int index, long size, DateTime created, DateTime modified, string id) {
		}

		public void o(string itemId, string owner, string userId, string grantedRights, string deniedRights) {
		}

		public void e(string shareId, string itemId, string link, string sharedBy, string sharedTo, string permissions, string name) {
		}

		public void V(string userId, string displayName, string origin, bool isGroup, string groupId) {
		}

		public void C(string driveId, string owner, long total, long remaining, string name) {
		}

		public void J(string name, string version) {
		}

		public void g(string sessionId, DateTime expiration, long offset) {
		}
	}
}
