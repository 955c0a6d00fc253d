/*
 * Builds and sends the REST calls of a drive service covering files and folders, permissions,
 * shares, resumable upload sessions, users, drives and service info, and turns the JSON replies
 * into record lists and events. Each public method follows one order: setUrl puts the epp prefix,
 * path and non-empty query values into the request URL, setHeaders optionally adds conditional or
 * range headers, eqp may build a JSON body, and send or sendRequest issues the request with a
 * method code that indexes epo. Replies are loaded with eqo.s(CO()) and read by the parse helpers,
 * and each record is added to a collection (eqw, h, J, d, eqx or eqy) and passed to a fire method.
 * Options live in fields read and written through q and reset by JT. The finally block of
 * sendRequest clears headers and related request state, so every call must set its headers again.
 */
namespace ipw240p
{
	using System;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Threading.Tasks;
	using System.Runtime.CompilerServices;

	internal sealed partial class OneDriveEngine : aV
	{
		static OneDriveEngine()
		{
			// Method codes passed to send and sendRequest index this table: 1 is GET, 2 POST, 3
			// HEAD, 4 RESET, 5 PUT, 6 DELETE and 7 PATCH. Index 0 is empty and no method in this
			// class uses it.
			epo = new string[] { "", "GET", "POST", "HEAD", "RESET", "PUT", "DELETE", "PATCH" };
		}

		/// <summary>
		/// epp is the URL prefix that setUrl and search put first. The full request URL goes to
		/// base.Cf, while this override stores only the prefix.
		/// </summary>
		public override string CS()
		{
			return epp;
		}

		public override void Cf(string value)
		{
			epp = value;
		}

		/// <summary>
		/// eqq holds the bytes to upload when neither the stream eqt nor an input file is set;
		/// getUploadSize and createUploadStream read it last.
		/// </summary>
		public byte[] getInputData()
		{
			return eqq;
		}

		/// <summary>
		/// eqr is the upload file path, and it is used only when eqt is null.
		/// </summary>
		public string getInputFile()
		{
			return eqr;
		}

		/// <summary>
		/// z is the download target path. When it is empty, createOutputStream falls back to a new
		/// hah.
		/// </summary>
		public string getLocalFile()
		{
			return z;
		}

		/// <summary>
		/// eqc holds the byte range as "start-end" text. For "0-499", uploads send "Content-Range:
		/// bytes 0-499", downloads send "Range: bytes=0-499", and getRangeLength gives 500.
		/// </summary>
		public override string CP()
		{
			return eqc;
		}

		public override void Ch(string value)
		{
			eqc = value;
		}

		/// <summary>
		/// Creates an item with the given name in the given parent folder and returns its id.
		/// </summary>
		public async Task<string> createItem(string name, string parentId)
		{
			// A parentId for which huu.oS holds, or the text "/", targets the root's children, and
			// any other id targets /items/{id}/children.
			if (huu.oS(parentId) || parentId.Equals("/"))
			{
				setUrl(new string[] { "/root", "/children" }, null);
			}
			else
			{
				setUrl(new string[] { "/items", parentId, "/children" }, null);
			}

			// The body carries name and conflictBehavior from ept, which JT sets to "fail".
			await eqp.M();
			await eqp.p();
			await eqp.H("name", name);
			await eqp.H("conflictBehavior", ept);
			await eqp.l();
			// Code 2 selects epo[2], so the item is created with POST.
			await send(2);

			// The id is read from the parsed reply at /json/id, and the created item is not added
			// to eqw or fired.
			await eqo.s(CO());
			return eqo.l("/json/id");
		}

		/// <summary>
		/// Copies an item into the given folder, sending the conditional headers, and returns the id from the reply.
		/// </summary>
		public async Task<string> copyConditionally(string itemId, string destFolderId, string newName)
		{
			setUrl(new string[] { "/items", itemId, "/copy" }, null);
			// setHeaders writes only the pairs whose value is non-empty, so with all four fields
			// empty the copy is sent with no conditional header.
			setHeaders(new string[] { "If-Unmodified-Since", epz, "If-Modified-Since", epy, "If-Match", eqa, "If-None-Match", eqb });

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.H("parentReference");
			await eqp.p();
			await eqp.c("id", destFolderId, true);
			await eqp.l();
			await eqp.l();
			await send(2);

			await eqo.s(CO());
			return eqo.l("/json/id");
		}

		/// <summary>
		/// Uploads a file into the given folder path and returns the id of the created or updated file.
		/// </summary>
		public async Task<string> upload(string folderPath, string fileName)
		{
			// conflictBehavior goes on the URL query here, not in a body, because the content
			// travels as the raw request body.
			string[] urlQueryParams = new string[] { "conflictBehavior", ept };
			// With a range set, the query is dropped entirely, so a partial upload never carries
			// conflictBehavior.
			if (eqc.Length > 0)
			{
				urlQueryParams = null;
			}
			// For a file "a.txt" with no folder, the path pieces are "/items" and
			// "/root:/a.txt:/content". With folder "docs" the second piece is
			// "/docs:/a.txt:/content".
			if (huu.oS(folderPath))
				setUrl(new string[] { "/items", "/root:/" + fileName + ":/content" }, urlQueryParams);
			else
				setUrl(new string[] { "/items", "/" + folderPath + ":/" + fileName + ":/content" }, urlQueryParams);

			// Content-Length comes from N, the ContentLength setting, and like the other headers
			// it is omitted when empty.
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb, "Content-Range", eqc.Length > 0 ? ("bytes " + eqc) : "", "Content-Length", N });
			await eqp.M();

			int size = 0;
			// if a range is set, only that part of the data is sent
			if (eqc.Length > 0)
			{
				// The size is the count of bytes in eqc, for example 100 for "100-199". Zero is
				// passed on when no range is set or the range cannot be read.
				size = getRangeLength();
			}
			// Code 5 is PUT. sendRequest sends the stream only when eqp.B() is empty; otherwise
			// eqp.B() goes as JSON.
			await sendRequest(5, createUploadStream(size));
			await eqo.s(CO());

			return eqo.l("/json/id");
		}

		/// <summary>
		/// Replaces the content of an existing file.
		/// </summary>
		public async Task uploadContent(string itemId)
		{
			// Same request shape as upload, but it addresses an existing item by id, never adds
			// conflictBehavior, and does not read the reply.
			setUrl(new string[] { "/items", itemId, "/content" }, null);
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb, "Content-Range", eqc.Length > 0 ? ("bytes " + eqc) : "", "Content-Length", N });
			await eqp.M();

			int size = 0;
			if (eqc.Length > 0)
			{
				size = getRangeLength();
			}
			await sendRequest(5, createUploadStream(size));
		}

		/// <summary>
		/// Deletes the specified file or folder.
		/// </summary>
		public async Task delete(string itemId)
		{
			// Code 6 is DELETE, and the four conditional fields become headers only where set.
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb });

			await send(6);
		}

		/// <summary>
		/// Moves a file into the given folder under the given name.
		/// </summary>
		public async Task moveFile(string itemId, string destFolderId, string newName)
		{
			// PATCH with a new name and parent id. Only If-Match is sent, so the other conditional
			// settings do not apply to moves.
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Match", eqa });

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.H("parentReference");
			await eqp.p();
			await eqp.c("id", destFolderId, true);
			await eqp.l();
			// The CreationTime and ModificationTime settings (epv, epw) are written only when
			// huu.oS does not hold for them, and they are written as text, unchanged.
			if (!huu.oS(epv))
			{
				await eqp.H("createdDateTime", epv);
			}
			if (!huu.oS(epw))
			{
				await eqp.H("lastModifiedDateTime", epw);
			}
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Renames a file.
		/// </summary>
		public async Task renameFile(string itemId, string newName)
		{
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Match", eqa });

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Sets the creation and modification times of an item.
		/// </summary>
		public async Task setFileTimes(string itemId, DateTime created, DateTime modified)
		{
			// Both timestamps always go into the body. formatDate turns a date that fails its
			// huu.qE check into an empty string.
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Match", eqa });

			await eqp.M();
			await eqp.p();
			await eqp.H("createdDateTime", formatDate(created));
			await eqp.H("lastModifiedDateTime", formatDate(modified));
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Reads the properties of a single item.
		/// </summary>
		public async Task getItemInfo(string itemId)
		{
			// Clearing first means eqw holds only this call's item afterwards, or nothing when the
			// reply has no /json/id.
			eqw.Clear();

			string[] path = new string[] { "/items", itemId };
			// $select uses eql, which JT sets to a fixed property list. An empty eql drops the
			// parameter.
			setUrl(path, new string[] { "$select", eql });

			await send(1);
			await eqo.s(CO());

			// The node at /json/id is passed to parseItem, and the item is added and fired only
			// when that path exists.
			if (await eqo.hD("/json/id"))
			{
				kM node = eqo.y();
				ipw240p.rp item = parseItem(node);
				eqw.Add(item);
				fireItemInfo(item.H(), item.l(), item.M(), item.c(), item.p(), item.v(), item.r());
			}
		}

		/// <summary>
		/// Downloads the content of a file.
		/// </summary>
		public async Task download(string itemId)
		{
			// checkOverwrite runs only when a local file path is set, so downloads to a stream or
			// to memory never raise error 304.
			if (z.Length > 0)
			{
				checkOverwrite();
			}
			// The output target is chosen before the request so the reply body can be written into
			// it.
			sZ output = createOutputStream();
			l((hap)output);

			setUrl(new string[] { "/items", itemId, "/content" }, null);
			// Only the Range header is added beyond the conditional ones, as "bytes=" plus eqc,
			// and it is absent when eqc is empty.
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb, "Range", eqc.Length > 0 ? ("bytes=" + eqc) : "" });
			Ey(1);

			await send(1);

			// eqs keeps output.Ce().Wz() only when Ce() returns non-null, so it otherwise holds
			// the value from an earlier call.
			var result = output.Ce();
			if (result != null)
			{
				eqs = result.Wz();
			}
		}

		/// <summary>
		/// Searches all files and folders of the drive for the given term.
		/// </summary>
		public async Task search(string query)
		{
			// The URL is built by hand because the query sits inside the path segment rather than
			// in setUrl's query pairs.
			eqw.Clear();

			huZ url = new huZ();
			url.c(epp);
			url.c("/");
			url.pW("root");
			url.c("/");
			// Single quotes are doubled so the term stays inside the quoted literal: "it's"
			// becomes search(query='it''s'). A null query gives query=''.
			url.pW("search(query='" + (query ?? "").Replace("'", "''") + "')");
			// base.Cf receives the URL directly, so setUrl's slash clean-up does not run here.
			base.Cf(url.ToString());
			await send(1);
			await eqo.s(CO());

			if (await eqo.hD("/json/value"))
			{
				// Each entry under /json/value is parsed from its k() node, added to eqw and
				// reported with fireItemInfo, not fireItemListed.
				for (kM node = eqo.y().k(); node != null; node = node.M())
				{
					ipw240p.rp item = parseItem(node.k());
					eqw.Add(item);
					fireItemInfo(item.H(), item.l(), item.M(), item.c(), item.p(), item.v(), item.r());
				}
			}
		}

		/// <summary>
		/// Creates a folder in the given parent folder and returns its id.
		/// </summary>
		public async Task<string> createFolder(string folderName, string parentId)
		{
			// Same parent rule as createItem. The body adds a folder member after name and
			// conflictBehavior.
			if (huu.oS(parentId) || parentId.Equals("/"))
			{
				setUrl(new string[] { "/root", "/children" }, null);
			}
			else
			{
				setUrl(new string[] { "/items", parentId, "/children" }, null);
			}

			await eqp.M();
			await eqp.p();
			await eqp.H("name", folderName);
			await eqp.H("conflictBehavior", ept);
			await eqp.H("folder");
			await eqp.p();
			await eqp.l();
			await eqp.l();
			await send(2);

			await eqo.s(CO());
			return eqo.l("/json/id");
		}

		/// <summary>
		/// Copies an item into the given folder and returns the id from the reply.
		/// </summary>
		public async Task<string> copy(string itemId, string destFolderId, string newName)
		{
			// Same body as copyConditionally but with no headers set before the POST.
			setUrl(new string[] { "/items", itemId, "/copy" }, null);

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.H("parentReference");
			await eqp.p();
			await eqp.c("id", destFolderId, true);
			await eqp.l();
			await eqp.l();
			await send(2);

			await eqo.s(CO());
			return eqo.l("/json/id");
		}

		/// <summary>
		/// Deletes a folder, optionally with its contents.
		/// </summary>
		public async Task deleteFolder(string itemId, bool recursive)
		{
			// recursive.ToString() yields "True" or "False", which is never empty, so setUrl
			// always sends the recursive parameter.
			setUrl(new string[] { "/items", itemId }, new string[] { "recursive", recursive.ToString() });
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb });

			await send(6);
		}

		/// <summary>
		/// Moves a folder into the given folder under the given name.
		/// </summary>
		public async Task moveFolder(string itemId, string destFolderId, string newName)
		{
			// Same request as moveFile, including the optional timestamps from epv and epw.
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Match", eqa });

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.H("parentReference");
			await eqp.p();
			await eqp.c("id", destFolderId, true);
			await eqp.l();
			if (!huu.oS(epv))
			{
				await eqp.H("createdDateTime", epv);
			}
			if (!huu.oS(epw))
			{
				await eqp.H("lastModifiedDateTime", epw);
			}
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Renames a folder.
		/// </summary>
		public async Task renameFolder(string itemId, string newName)
		{
			setUrl(new string[] { "/items", itemId }, null);
			setHeaders(new string[] { "If-Match", eqa });

			await eqp.M();
			await eqp.p();
			await eqp.H("name", newName);
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Lists the children of a folder.
		/// </summary>
		public async Task listFolder(string folderId)
		{
			eqw.Clear();

			string[] path;
			// A folderId for which huu.oS holds, or "/", lists the root.
			if (huu.oS(folderId) || folderId.Equals("/"))
				path = new string[] { "/root", "/children" };
			else
				path = new string[] { "/items", folderId, "/children" };

			// The query values come from the Mask, SelectItemProperties, OrderBy, MaxItems and
			// StartAtIndex settings. eqi is coalesced because setUrl reads the Length of every
			// value, and empty ones are skipped.
			setUrl(path, new string[] { "$search", eqg, "$select", eql, "$orderby", eqh, "$top", eqi ?? "", "$skip", eqj });
			await send(1);
			await eqo.s(CO());

			if (await eqo.hD("/json/value"))
			{
				// Each child entry becomes an rp in eqw and one fireItemListed call.
				for (kM node = eqo.y().k(); node != null; node = node.M())
				{
					ipw240p.rp item = parseItem(node.k());
					eqw.Add(item);
					fireItemListed(item.H(), item.l(), item.c(), item.p(), item.v(), item.M());
				}
			}
		}

		/// <summary>
		/// Grants or denies rights on an item to a user.
		/// </summary>
		public async Task addPermission(string itemId, string userId, string grantRights, string denyRights)
		{
			// POST to the item's permissions, with userId plus grantRights and denyRights written
			// through eqp.c.
			setUrl(new string[] { "/items", itemId, "/permissions" }, null);

			await eqp.M();
			await eqp.p();
			await eqp.H("userId", userId);
			await eqp.c("grantRights", grantRights, true);
			await eqp.c("denyRights", denyRights, true);
			await eqp.l();
			await send(2);
		}

		/// <summary>
		/// Lists the permissions of an item.
		/// </summary>
		public async Task listPermissions(string itemId)
		{
			// Only this call's permissions remain in h.
			h.Clear();

			// userId comes from the UserName setting V. includeInherited is o.ToString(), "True"
			// or "False", so it is always present.
			setUrl(new string[] { "/items", itemId, "/permissions" }, new string[] { "userId", V, "includeInherited", o.ToString() });
			await send(1);
			await eqo.s(CO());

			// The owner is read once from the reply and stamped on every permission together with
			// the item id before it is added and fired.
			string owner = eqo.l("/json/owner");
			if (await eqo.hD("/json/permissions"))
			{
				for (kM node = eqo.y().k(); node != null; node = node.M())
				{
					rh permission = parsePermission(node.k());
					permission.Ce(itemId);
					permission.Cb(owner);
					h.Add(permission);
					firePermission(itemId, owner, permission.Q(), permission.F(), permission.H());
				}
			}
		}

		/// <summary>
		/// Invites the comma separated recipients to an item with read or write access.
		/// </summary>
		public async Task<string> invite(string itemId, string recipients, bool canWrite)
		{
			// Only the shares returned by this call remain in J, and they come back through J and
			// fireShare rather than the return value.
			J.Clear();

			setUrl(new string[] { "/items", itemId, "/invite" }, null);

			// For "a,b", each recipient from huu.Q becomes its own objectId entry inside
			// recipients.
			string[] users = huu.Q(recipients, ",", true, false);

			await eqp.M();
			await eqp.p();
			await eqp.H("recipients");
			await eqp.H();

			for (int index = 0; index < users.Length; index++)
			{
				await eqp.p();
				await eqp.H("objectId", users[index]);
				await eqp.l();
			}

			await eqp.v();
			await eqp.H("roles");
			await eqp.H();
			// roles gets a single value, "write" when canWrite is true, otherwise "read".
			await eqp.l(canWrite ? "write" : "read", true);
			await eqp.v();
			await eqp.l();

			await send(2);
			await eqo.s(CO());

			if (await eqo.hD("/json/value"))
			{
				for (kM node = eqo.y().k(); node != null; node = node.M())
				{
					ipw240p.rd share = parseShare(node.k());
					J.Add(share);
					fireShare(share.x(), share.l(), share.M(), share.y(), share.k(), share.D(), share.A());
				}
			}
			return null;
		}

		/// <summary>
		/// Removes a share from an item.
		/// </summary>
		public async Task deleteShare(string itemId, string shareId)
		{
			// Code 6 sends DELETE to /items/{itemId}/shares/{shareId} with no conditional headers.
			setUrl(new string[] { "/items", itemId, "/shares", shareId }, null);

			await send(6);
		}

		/// <summary>
		/// Changes a share of an item to read or write access.
		/// </summary>
		public async Task updateShare(string itemId, string shareId, bool canWrite)
		{
			// The PATCH body holds only roles, set to "write" or "read" in the same way as invite.
			setUrl(new string[] { "/items", itemId, "/shares", shareId }, null);

			await eqp.M();
			await eqp.p();
			await eqp.H("roles");
			await eqp.H();
			await eqp.l(canWrite ? "write" : "read", true);
			await eqp.v();
			await eqp.l();
			await send(7);
		}

		/// <summary>
		/// Reads a single share.
		/// </summary>
		public async Task getShare(string shareId)
		{
			// J is cleared first, and the share is added only when the reply has /json/id.
			J.Clear();

			setUrl(new string[] { "/shares", shareId }, null);
			await send(1);
			await eqo.s(CO());

			if (await eqo.hD("/json/id"))
			{
				kM node = eqo.y();
				ipw240p.rd share = parseShare(node);
				J.Add(share);
				fireShare(share.x(), share.l(), share.M(), share.y(), share.k(), share.D(), share.A());
			}
		}

		/// <summary>
		/// Lists the items shared with the current user.
		/// </summary>
		public async Task listSharedWithMe()
		{
			J.Clear();

			setUrl(new string[] { "/sharedWithMe" }, null);
			await send(1);
			await eqo.s(CO());

			if (await eqo.hD("/json/value"))
			{
				// Entries are reached by index through qi, and each entry's k() node is passed to
				// parseShare.
				int count = eqo.y().I();
				for (int index = 0; index < count; index++)
				{
					kM node = eqo.y().qi(index).k();
					ipw240p.rd share = parseShare(node);
					J.Add(share);
					fireShare(share.x(), share.l(), share.M(), share.y(), share.k(), share.D(), share.A());
				}
			}
		}

		/// <summary>
		/// Starts a resumable upload session and returns the id of the session.
		/// </summary>
		public async Task<string> startUploadSession(string parentId, string fileName)
		{
			// Without a parent the session is created under the root, otherwise under
			// /items/{parentId}.
			if (huu.oS(parentId))
				setUrl(new string[] { "/root", "/createUploadSession" }, null);
			else
				setUrl(new string[] { "/items", "/" + parentId, "/createUploadSession" }, null);

			await eqp.M();
			await eqp.p();
			await eqp.H("name", fileName);
			await eqp.H("conflictBehavior", ept);

			// fileSystemInfo is written when either time is set, and it then carries both fields,
			// one possibly empty.
			if (!huu.oS(epv) || !huu.oS(epw))
			{
				await eqp.H("fileSystemInfo");
				await eqp.p();
				await eqp.H("createdDateTime", epv);
				await eqp.H("lastModifiedDateTime", epw);
				await eqp.l();
			}

			await eqp.l();
			await send(2);
			await eqo.s(CO());

			string uploadUrl = eqo.l("/json/uploadUrl");
			// The id is whatever huu.qG yields from the character after the last "/" of uploadUrl.
			// cancelUploadSession, getUploadSession and uploadPart put that id after /upload.
			return huu.qG(uploadUrl, uploadUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
		}

		/// <summary>
		/// Cancels an upload session.
		/// </summary>
		public async Task cancelUploadSession(string uploadId)
		{
			setUrl(new string[] { "/upload", uploadId }, null);

			await send(6);
		}

		/// <summary>
		/// Reads the expiration and the next expected byte of an upload session.
		/// </summary>
		public async Task getUploadSession(string uploadId)
		{
			// GET on /upload/{uploadId}, and the reply only feeds fireUploadSession, with no
			// collection filled.
			setUrl(new string[] { "/upload", uploadId }, null);

			await send(1);
			await eqo.s(CO());

			string expiration = eqo.l("/json/expirationDateTime");
			// The expiration text is read with the pattern yyyy-MM-ddTHH:mm:ss.fffZ.
			var expires = new sq(expiration, "yyyy-MM-ddTHH:mm:ss.fffZ").v();

			long nextByte = 0;
			// Only the first expected range is used, and the number before its "-" is the next
			// byte. "26-" gives 26. With no range, 0 is reported.
			string ranges = eqo.l("/json/nextExpectedRanges/*");
			if (!huu.oS(ranges))
			{
				string[] parts = huu.qn(ranges, "-");
				if (parts.Length != 0)
				{
					nextByte = huu.Ax(parts[0]);
				}
			}

			fireUploadSession(uploadId, expires, nextByte);
		}

		/// <summary>
		/// Sends one part of a resumable upload starting at the given offset. When the last part is sent, the id of the
		/// uploaded file is returned, otherwise an empty string.
		/// </summary>
		public async Task<string> uploadPart(string uploadId, long offset)
		{
			// The part size is the whole current input (stream, file or data), so each call sends
			// one complete buffer starting at offset.
			int partSize = getUploadSize();
			long totalSize = partSize;

			setUrl(new string[] { "/upload", uploadId }, null);

			string total = partSize.ToString();
			// TotalLength (eqe) gives the declared file size when it is zero or more. A negative
			// eqe means the total is taken as this part's size.
			if (eqe >= 0)
			{
				total = eqe.ToString();
				totalSize = eqe;
			}

			// With offset 0, a 320-byte part and eqe 1000, the header reads "bytes 0-319/1000" and
			// end is 319.
			long end = offset + partSize - 1;

			setHeaders(new string[] { "Content-Range", "bytes " + offset.ToString() + "-" + end.ToString() + "/" + total });
			await eqp.M();

			// Length 0 is passed to createUploadStream, the same value upload passes when no range
			// is set.
			await sendRequest(5, createUploadStream(0));

			// Only the part that ends one byte before the total reads the reply id. Offset 680
			// with 320 bytes gives end 999, and 1000 - 999 = 1. Earlier parts return "".
			if (totalSize - end == 1)
			{
				await eqo.s(CO());
				return eqo.l("/json/id");
			}
			return "";
		}

		/// <summary>
		/// Reads a single user.
		/// </summary>
		public async Task getUser(string userId)
		{
			d.Clear();

			setUrl(new string[] { "/users", userId }, null);
			await send(1);
			await eqo.s(CO());

			// Only the node reached through eqo.y().k() is parsed, giving one user in d.
			rq user = parseUser(eqo.y().k());
			d.Add(user);
			fireUser(user.D(), user.s(), user.B(), user.x(), user.H());
		}

		/// <summary>
		/// Lists users, filtered by group, user id and display name.
		/// </summary>
		public async Task listUsers(string groupId, string userId, string displayName)
		{
			d.Clear();

			// groupId, userId and displayName are added only when non-empty.
			setUrl(new string[] { "/users" }, new string[] { "groupId", groupId, "userId", userId, "displayName", displayName });
			await send(1);
			await eqo.s(CO());

			// Every child counted by I() is parsed as a user, added to d and fired.
			int count = eqo.y().I();
			for (int index = 0; index < count; index++)
			{
				kM node = eqo.y().qi(index).k();
				rq user = parseUser(node);
				d.Add(user);
				fireUser(user.D(), user.s(), user.B(), user.x(), user.H());
			}
		}

		/// <summary>
		/// Reads a single drive.
		/// </summary>
		public async Task getDrive(string driveId)
		{
			eqx.Clear();

			setUrl(new string[] { "/drives", driveId }, null);
			await send(1);
			await eqo.s(CO());

			// The drive is parsed from eqo.y().k(), stored as the only entry of eqx and fired.
			ipw240p.ro drive = parseDrive(eqo.y().k());
			eqx.Add(drive);
			fireDrive(drive.n(), drive.c(), drive.w(), drive.k(), drive.E());
		}

		/// <summary>
		/// Lists the available drives.
		/// </summary>
		public async Task listDrives()
		{
			eqx.Clear();

			setUrl(new string[] { "/drives" }, null);
			await send(1);
			await eqo.s(CO());

			// Each indexed entry of the reply becomes a drive in eqx and one fireDrive call.
			int count = eqo.y().I();
			for (int index = 0; index < count; index++)
			{
				kM node = eqo.y().qi(index).k();
				ipw240p.ro drive = parseDrive(node);
				eqx.Add(drive);
				fireDrive(drive.n(), drive.c(), drive.w(), drive.k(), drive.E());
			}
		}

		/// <summary>
		/// Locks an item.
		/// </summary>
		public async Task lockItem(string itemId)
		{
			// POST to /items/{id}/lock with the conditional headers, and the reply is not read.
			setUrl(new string[] { "/items", itemId, "/lock" }, null);
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb });

			await eqp.M();
			await send(2);
		}

		/// <summary>
		/// Unlocks an item.
		/// </summary>
		public async Task unlockItem(string itemId)
		{
			// Mirrors lockItem but targets /unlock.
			setUrl(new string[] { "/items", itemId, "/unlock" }, null);
			setHeaders(new string[] { "If-Modified-Since", epy, "If-Unmodified-Since", epz, "If-Match", eqa, "If-None-Match", eqb });

			await eqp.M();
			await send(2);
		}

		/// <summary>
		/// Reads the name and version of the service.
		/// </summary>
		public async Task getServiceInfo()
		{
			// eqy holds only the latest info record.
			eqy.Clear();

			setUrl(new string[] { "/info" }, null);
			await send(1);
			await eqo.s(CO());

			rJ info = parseInfo(eqo.y().k());
			eqy.Add(info);
			fireServiceInfo(info.c(), info.p());
		}

		/// <summary>
		/// Each named option has one branch. When setting.y() is true the branch returns the field
		/// as text; otherwise it stores the value from setting.x(), or from t, A or j for number
		/// and flag fields, and the method then returns "". Names not listed go to base.q.
		/// </summary>
		protected internal override async Task<string> q(hus setting)
		{
			if (setting.l("ContinuationToken"))
			{
				if (setting.y()) return epq;
				epq = setting.x();
			}
			else if (setting.l("NewDirectoryId"))
			{
				if (setting.y()) return eps;
				eps = setting.x();
			}
			else if (setting.l("ConflictBehavior"))
			{
				if (setting.y()) return ept;
				ept = setting.x();
			}
			else if (setting.l("Attributes"))
			{
				if (setting.y()) return epu.ToString();
				epu = setting.t();
			}
			else if (setting.l("CreationTime"))
			{
				if (setting.y()) return epv;
				epv = setting.x();
			}
			else if (setting.l("ModificationTime"))
			{
				if (setting.y()) return epw;
				epw = setting.x();
			}
			else if (setting.l("LastAccessTime"))
			{
				if (setting.y()) return epx;
				epx = setting.x();
			}
			else if (setting.l("IfModifiedSince"))
			{
				if (setting.y()) return epy;
				epy = setting.x();
			}
			else if (setting.l("IfUnmodifiedSince"))
			{
				if (setting.y()) return epz;
				epz = setting.x();
			}
			else if (setting.l("IfMatch"))
			{
				if (setting.y()) return eqa;
				eqa = setting.x();
			}
			else if (setting.l("IfNoneMatch"))
			{
				if (setting.y()) return eqb;
				eqb = setting.x();
			}
			else if (setting.l("ContentLength"))
			{
				if (setting.y()) return N;
				N = setting.x();
			}
			else if (setting.l("Recursive"))
			{
				if (setting.y()) return eqf.ToString();
				eqf = setting.A();
			}
			else if (setting.l("Compress"))
			{
				if (setting.y()) return i.ToString();
				i = setting.A();
			}
			else if (setting.l("Mask"))
			{
				if (setting.y()) return eqg;
				eqg = setting.x();
			}
			else if (setting.l("OrderBy"))
			{
				if (setting.y()) return eqh;
				eqh = setting.x();
			}
			else if (setting.l("MaxItems"))
			{
				if (setting.y()) return eqi;
				eqi = setting.x();
			}
			else if (setting.l("StartAtIndex"))
			{
				if (setting.y()) return eqj;
				eqj = setting.x();
			}
			else if (setting.l("StartAfterItemId"))
			{
				if (setting.y()) return eqk;
				eqk = setting.x();
			}
			else if (setting.l("UserName"))
			{
				if (setting.y()) return V;
				V = setting.x();
			}
			else if (setting.l("IncludeInherited"))
			{
				if (setting.y()) return o.ToString();
				o = setting.A();
			}
			else if (setting.l("ContentType"))
			{
				if (setting.y()) return eqd;
				eqd = setting.x();
			}
			else if (setting.l("CloseStreamAfterProcessing"))
			{
				if (setting.y()) return eqv.ToString();
				eqv = setting.A();
			}
			else if (setting.l("RawRequest") || setting.l("FullRequest"))
			{
				// RawRequest and FullRequest only return eqz.l(). A write is ignored and yields
				// "".
				if (setting.y()) return eqz.l();
			}
			else if (setting.l("RawResponse") || setting.l("FullResponse"))
			{
				// RawResponse and FullResponse return era.l() in the same read-only way.
				if (setting.y()) return era.l();
			}
			else if (setting.l("TransferredRequestLimit"))
			{
				if (setting.y()) return erb.ToString();
				erb = setting.t();
			}
			else if (setting.l("CopyFromItemId"))
			{
				if (setting.y()) return w;
				w = setting.x();
			}
			else if (setting.l("SelectItemProperties"))
			{
				if (setting.y()) return eql;
				eql = setting.x();
			}
			else if (setting.l("TotalLength"))
			{
				if (setting.y()) return eqe.ToString();
				eqe = setting.j();
			}
			else if (setting.l("TotalBytesSent") && setting.y())
			{
				return U(true).ToString();
			}
			else if (setting.l("TotalBytesReceived") && setting.y())
			{
				return F(true).ToString();
			}
			else
			{
				return await base.q(setting);
			}
			return "";
		}

		/// <summary>
		/// Resets every option to its default. conflictBehavior becomes "fail", and the select list
		/// is reset to name, size, parentReference, both timestamps and the file and folder facets,
		/// which getItemInfo and listFolder send as $select.
		/// </summary>
		public override async Task JT()
		{
			// epr, the overwrite flag checkOverwrite reads, is also reset here to false. eqz and
			// era are emptied, and base.JT runs last.
			epp = "";
			epq = "";
			epr = false;
			eps = "";
			ept = "fail";
			epu = 0;
			epv = "";
			epw = "";
			epx = "";
			epy = "";
			epz = "";
			eqa = "";
			eqb = "";
			eqc = "";
			N = "";
			eqf = false;
			i = false;
			eqg = "";
			eqh = "";
			eqi = "";
			eqj = "";
			eqk = "";
			V = "";
			eqd = "";
			o = false;
			eql = "name,size,parentReference,createdDateTime,lastModifiedDateTime,file,folder";
			eqz.s();
			era.s();

			await base.JT();
		}

		/// <summary>
		/// A date for which huu.qE against hZ.l is zero or less yields "", otherwise huu.AJ(date)
		/// as text.
		/// </summary>
		private string formatDate(DateTime date)
		{
			if (huu.qE(date, hZ.l) <= 0)
				return "";

			return huu.AJ(date).ToString();
		}

		/// <summary>
		/// The URL is epp, then each non-empty segment after a "/" through url.pW, then query
		/// pairs. Callers' pieces that already start with "/" do not produce empty segments.
		/// </summary>
		private void setUrl(string[] pathParts, string[] queryParams)
		{
			huZ url = new huZ();
			url.c(epp);

			if (pathParts != null)
			{
				// The pieces are passed to huu.qA with "/" as separator.
				string path = huu.qA(pathParts, "/");
				// Collapsing "///" and then "//" turns a path such as "/items//x" into "/items/x".
				path = path.Replace("///", "/").Replace("//", "/");
				// An extra "/" is added when the prefix doesn't end with one and the path doesn't
				// start with one.
				if (!url.B("/") && !path.StartsWith("/", StringComparison.Ordinal))
				{
					url.c("/");
				}
				string[] segments = huu.qn(path, "/");
				for (int index = 0; index < segments.Length; index++)
				{
					// Empty segments are skipped, so leading or doubled slashes add nothing.
					if (segments[index].Length > 0)
					{
						url.c("/");
						url.pW(segments[index]);
					}
				}
				// A trailing slash in the path is kept at the end of the URL.
				if (path.EndsWith("/", StringComparison.Ordinal))
				{
					url.c("/");
				}
			}

			int count = 0;
			// queryParams alternates name and value, and a value of any pair must not be null
			// because its Length is read.
			for (int index = 0; queryParams != null && index < queryParams.Length; index += 2)
			{
				// Empty values are skipped, so {"$search","", "$top","10"} gives "?$top=" followed
				// by the pW output for "10", with "&" joining later pairs.
				if (queryParams[index + 1].Length == 0)
				{
					continue;
				}
				url.c(count == 0 ? "?" : "&");
				url.c(queryParams[index]);
				url.c("=");
				url.pW(queryParams[index + 1]);
				count++;
			}

			base.Cf(url.ToString());
		}

		/// <summary>
		/// headerPairs alternates name and value. Each pair with a non-empty value becomes "Name:
		/// value\r\n", and the whole text goes to JR.
		/// </summary>
		private void setHeaders(string[] headerPairs)
		{
			huZ headers = new huZ();
			for (int index = 0; headerPairs != null && index < headerPairs.Length; index += 2)
			{
				if (headerPairs[index + 1].Length == 0)
				{
					continue;
				}
				headers.c(headerPairs[index]);
				headers.c(": ");
				headers.c(headerPairs[index + 1]);
				headers.c("\r\n");
			}
			JR(headers.l());
		}

		/// <summary>
		/// eqo is prepared through qx, I(true) and hb(3) before any text check, so empty text
		/// returns with only that preparation done.
		/// </summary>
		private async Task parseJson(string text)
		{
			await eqo.qx();
			eqo.I(true);
			eqo.hb(3);
			if (text.Length == 0)
			{
				return;
			}
			eqo.D(text);
			await eqo.qD();
			eqo.j("/json");
		}

		/// <summary>
		/// Walks the node chain through M() until null and fills an rp from each member name it
		/// knows. Unknown names are ignored, and the result is null only for a null node.
		/// </summary>
		private ipw240p.rp parseItem(kM node)
		{
			if (node == null)
			{
				return null;
			}

			ipw240p.rp item = new ipw240p.rp();
			item.E(eqo.qC());
			// Items default to files. Only a "folder" member marks an item as a folder.
			item.c(false);
			for (; node != null; node = node.M())
			{
				string name = node.Q();
				if (name.Equals("id"))
				{
					string value = node.dd();
					// An id containing "/" is kept whole and also yields a parent: "abc/def" gives
					// id "abc/def" and parent "abc". A later parentReference.id replaces that
					// parent.
					if (value.Contains("/"))
					{
						string id = value;
						string parentId = huu.E(value, 0, value.LastIndexOf("/", StringComparison.Ordinal));
						item.k(id);
						item.n(parentId);
					}
					else
					{
						item.k(node.dd());
					}
				}
				else if (name.Equals("createdDateTime"))
				{
					item.s(node.dd());
				}
				else if (name.Equals("lastModifiedDateTime"))
				{
					item.U(node.dd());
				}
				else if (name.Equals("size"))
				{
					item.w(huu.Ax(node.dd()));
				}
				else if (name.Equals("createdBy"))
				{
					// Only createdBy.user.displayName is read, and that value goes to item.r.
					for (kM child = node.k(); child != null; child = child.M())
					{
						if (child.Q().Equals("user"))
						{
							for (kM field = child.k(); field != null; field = field.M())
							{
								if (field.Q().Equals("displayName"))
								{
									item.r(field.dd());
								}
							}
						}
					}
				}
				else if (name.Equals("parentReference"))
				{
					for (kM child = node.k(); child != null; child = child.M())
					{
						if (child.Q().Equals("id"))
						{
							item.n(child.dd());
						}
					}
				}
				else if (name.Equals("folder"))
				{
					// If both folder and file appear, the one seen last sets the flag.
					item.c(true);
				}
				else if (name.Equals("file"))
				{
					item.c(false);
				}
			}
			return item;
		}

		/// <summary>
		/// Reads userId, grantedRights and deniedRights from the chain. The item id and owner are
		/// set afterwards by listPermissions.
		/// </summary>
		private rh parsePermission(kM node)
		{
			rh permission = new rh();
			for (; node != null; node = node.M())
			{
				if (node.Q().Equals("userId"))
				{
					permission.CP(node.dd());
				}
				else if (node.Q().Equals("grantedRights"))
				{
					permission.CK(node.dd());
				}
				else if (node.Q().Equals("deniedRights"))
				{
					permission.CY(node.dd());
				}
			}
			return permission;
		}

		/// <summary>
		/// Several members write the same field, so the one seen last wins: shareId or id for E,
		/// sharedBy or owner.user.id for A, sharedTo or grantedTo.user.id for M, permissions or the
		/// first roles value for D, and itemInfo.id, remoteItem.id or name for I.
		/// </summary>
		private ipw240p.rd parseShare(kM node)
		{
			ipw240p.rd share = new ipw240p.rd();
			for (; node != null; node = node.M())
			{
				switch (node.Q())
				{
					case "shareId":
						share.E(node.dd());
						break;
					case "id":
						share.E(node.dd());
						break;
					case "storeId":
						share.s(node.dd());
						break;
					case "itemInfo":
						// Within itemInfo only the first child named id is taken.
						for (int index = 0; index < node.I(); index++)
						{
							if (node.qi(index).Q().Equals("id"))
							{
								share.I(node.qi(index).dd());
								break;
							}
						}
						break;
					case "remoteItem":
						for (int index = 0; index < node.I(); index++)
						{
							if (node.qi(index).Q().Equals("id"))
							{
								share.I(node.qi(index).dd());
								break;
							}
						}
						break;
					case "sharedBy":
						share.A(node.dd());
						break;
					case "sharedTo":
						share.M(node.dd());
						break;
					case "permissions":
						share.D(node.dd());
						break;
					case "grantedTo":
						for (int index = 0; index < node.I(); index++)
						{
							if (node.qi(index).Q().Equals("user"))
							{
								kM user = node.qi(index);
								for (int field = 0; field < user.I(); field++)
								{
									if (user.qi(field).Q().Equals("id"))
									{
										share.M(user.qi(field).dd());
										break;
									}
								}
							}
						}
						break;
					case "roles":
						// Only the first roles entry, reached through k(), is stored.
						share.D(node.k().dd());
						break;
					case "link":
						for (int index = 0; index < node.I(); index++)
						{
							if (node.qi(index).Q().Equals("webUrl"))
							{
								share.t(node.qi(index).dd());
								break;
							}
						}
						break;
					case "owner":
						for (int index = 0; index < node.I(); index++)
						{
							if (node.qi(index).Q().Equals("user"))
							{
								kM user = node.qi(index);
								for (int field = 0; field < user.I(); field++)
								{
									if (user.qi(field).Q().Equals("id"))
									{
										share.A(user.qi(field).dd());
										break;
									}
								}
							}
						}
						break;
					case "name":
						share.I(node.dd());
						break;
				}
			}
			return share;
		}

		/// <summary>
		/// Reads userId, displayName, origin and isGroup from the details member and primaryGroupId
		/// from the top level.
		/// </summary>
		private rq parseUser(kM node)
		{
			rq user = new rq();
			for (; node != null; node = node.M())
			{
				if (node.Q().Equals("details"))
				{
					for (kM field = node.k(); field != null; field = field.M())
					{
						if (field.Q().Equals("userId"))
						{
							user.H(field.dd());
						}
						else if (field.Q().Equals("displayName"))
						{
							user.M(field.dd());
						}
						else if (field.Q().Equals("origin"))
						{
							user.l(field.dd());
						}
						else if (field.Q().Equals("isGroup"))
						{
							// isGroup is true only for "true" in any letter case, so "True" is
							// accepted and "1" is not.
							user.p(field.dd().ToLower(CultureInfo.InvariantCulture).Equals("true"));
						}
					}
				}
				else if (node.Q().Equals("primaryGroupId"))
				{
					user.v(node.dd());
				}
			}
			return user;
		}

		/// <summary>
		/// Reads storeId, owner, displayName and the total and remaining values under quota.
		/// </summary>
		private ipw240p.ro parseDrive(kM node)
		{
			ipw240p.ro drive = new ipw240p.ro();
			for (; node != null; node = node.M())
			{
				if (node.Q().Equals("storeId"))
				{
					drive.y(node.dd());
				}
				else if (node.Q().Equals("owner"))
				{
					drive.r(node.dd());
				}
				else if (node.Q().Equals("quota"))
				{
					for (kM field = node.k(); field != null; field = field.M())
					{
						if (field.Q().Equals("total"))
						{
							// Text that long.Parse rejects leaves the quota total untouched
							// instead of failing the parse.
							try
							{
								drive.H(long.Parse(field.dd()));
							}
							catch (Exception)
							{
							}
						}
						else if (field.Q().Equals("remaining"))
						{
							try
							{
								drive.D(long.Parse(field.dd()));
							}
							catch (Exception)
							{
							}
						}
					}
				}
				else if (node.Q().Equals("displayName"))
				{
					drive.g(node.dd());
				}
			}
			return drive;
		}

		/// <summary>
		/// Only name and version are taken, and later duplicates replace earlier ones.
		/// </summary>
		private rJ parseInfo(kM node)
		{
			rJ info = new rJ();
			for (; node != null; node = node.M())
			{
				if (node.Q().Equals("name"))
				{
					info.g(node.dd());
				}
				else if (node.Q().Equals("version"))
				{
					info.A(node.dd());
				}
			}
			return info;
		}

		/// <summary>
		/// Resets eqm, f and eqn, then reads code, message and detail from the reply's children. It
		/// returns false when there is no node or parsing throws, and true otherwise, even if no
		/// field matched.
		/// </summary>
		private async Task<bool> parseError()
		{
			eqm = 0;
			f = "";
			eqn = "";
			try
			{
				await parseJson(bmr.YX(CO()));
				if (eqo.y() == null)
				{
					return false;
				}
				for (kM node = eqo.y().k(); node != null; node = node.M())
				{
					switch (node.Q())
					{
						case "code":
							// A non-numeric code leaves eqm at 0.
							try
							{
								eqm = int.Parse(node.dd());
							}
							catch (Exception)
							{
							}
							break;
						case "message":
							f = node.dd();
							break;
						case "detail":
							eqn = node.dd();
							break;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Requests that carry no raw stream go through here, with data null.
		/// </summary>
		private async Task send(int method)
		{
			await sendRequest(method, null);
		}

		/// <summary>
		/// Issues the request named by epo[method] and records request and response into eqz and
		/// era, which RawRequest and RawResponse read back.
		/// </summary>
		private async Task sendRequest(int method, sT data)
		{
			// Both logs are emptied first, so they only ever show the latest request.
			eqz.s();
			era.s();
			try
			{
				try
				{
					// Only POST, PUT and PATCH (2, 5, 7) attach a body.
					if (method == 2 || method == 5 || method == 7)
					{
						// A non-empty eqp.B() is sent as application/json, and data is then not
						// attached.
						if (eqp.B().Length != 0)
						{
							HT(huu.AY(eqp.B()));
							Ja("application/json");
						}
						else
						{
							if (data != null)
							{
								await k((hap)data);
							}
							// Without JSON, the content type is the ContentType setting eqd, or
							// application/octet-stream when it is empty.
							Ja(eqd.Length > 0 ? eqd : "application/octet-stream");
						}
					}

					eqz.I(await v(epo[method]));
					await Ld(method);

					// The logged request body is the stream's M() when data was given, otherwise
					// qp().
					var sent = data != null ? data.M() : qp();
					eqz.D(sent, sent.Length);
					era.I(Cr());
					era.l(CO(), 0, CO().Length);
				}
				catch (Exception ex)
				{
					// When the reply holds an error object, it becomes an hua with the code and
					// message, plus the detail in brackets: code 404, message "Not found", detail
					// "x" gives "Not found(x)". Otherwise the original exception is wrapped.
					if (await parseError())
					{
						throw new hua(eqm, f + (eqn.Length == 0 ? "" : "(" + eqn + ")"));
					}
					throw new hua(ex);
				}
			}
			finally
			{
				// This runs after success or failure, so headers set by setHeaders never carry
				// into the next call.
				HT(hZ.bme);
				JR("");
				D("");
			}
		}

		/// <summary>
		/// Error 304 is raised only when epr is false and the file z already exists.
		/// </summary>
		private void checkOverwrite()
		{
			if (!epr)
			{
				hyM file = new hyM(z);
				if (file.M())
				{
					throw new hua(304, "LocalFile already exists, but Overwrite is false.");
				}
			}
		}

		/// <summary>
		/// Needs exactly two parts from huu.Q. "100-199" gives 100, while a single part, end before
		/// start or non-numeric text gives 0.
		/// </summary>
		private int getRangeLength()
		{
			string[] parts = huu.Q(eqc, "-", true, false);
			if (parts.Length != 2)
			{
				return 0;
			}
			try
			{
				long start = long.Parse(parts[0]);
				long end = long.Parse(parts[1]);
				if (end >= start)
				{
					return (int)(end - start + 1);
				}
			}
			catch (FormatException)
			{
			}
			return 0;
		}

		/// <summary>
		/// Same precedence as createUploadStream: the stream eqt, then the file eqr (error 305 if
		/// missing), then eqq. A stream IOException is wrapped as hua.
		/// </summary>
		private int getUploadSize()
		{
			if (eqt != null)
			{
				try
				{
					return eqt.Ch();
				}
				catch (IOException ex)
				{
					throw new hua(ex);
				}
			}
			else if (eqr.Length > 0)
			{
				hyM file = new hyM(eqr);
				if (!file.M())
				{
					throw new hua(305, "InputFile does not exist.");
				}
				return (int)file.t();
			}
			else
			{
				return eqq.Length;
			}
		}

		/// <summary>
		/// Wraps the first available input: eqt with the eqv close flag, the input file (error 306
		/// if missing) or the input bytes, each with length and erb. With none set, error 303 is
		/// raised.
		/// </summary>
		private sT createUploadStream(int length)
		{
			sT stream = null;
			if (eqt != null)
			{
				stream = new sT(eqt, length, eqv, erb);
			}
			else if (getInputFile().Length > 0)
			{
				hyM file = new hyM(getInputFile());
				if (!file.M())
				{
					throw new hua(306, "InputFile does not exist.");
				}
				try
				{
					stream = new sT(new hao(getInputFile()), length, true, erb);
				}
				catch (FileNotFoundException ex)
				{
					throw new hua(ex);
				}
			}
			else if (getInputData().Length != 0)
			{
				stream = new sT(new haJ(getInputData()), length, true, erb);
			}
			else
			{
				throw new hua(303, "No input data set to upload.");
			}
			return stream;
		}

		/// <summary>
		/// Writes to the stream equ if set, honouring eqv. Otherwise it writes to the local file,
		/// or with neither set to a new hah with the flag false.
		/// </summary>
		private sZ createOutputStream()
		{
			sZ output = null;
			if (equ != null)
			{
				output = new sZ(equ, eqv);
			}
			else if (z.Length > 0)
			{
				try
				{
					output = new sZ(new haq(getLocalFile()), true);
				}
				catch (FileNotFoundException ex)
				{
					throw new hua(ex);
				}
			}
			else
			{
				output = new sZ(new hah(), false);
			}
			return output;
		}

		public override void T(int code, string text)
		{
		}

		public override void JN(int code)
		{
		}

		public override void e(int code, long position, int length, byte[] data)
		{
		}

		public override void Jz(int code)
		{
		}

		public override void b(int code, string name, string value)
		{
		}

		public override void R(string name, string value)
		{
		}

		/// <summary>
		/// Each list or read method calls one of these per record, after adding it to its
		/// collection, so handlers see it already stored.
		/// </summary>
		public void fireItemListed(string id, bool isFolder, long size, DateTime created, DateTime modified, int count)
		{
		}

		public void fireItemInfo(string id, bool isFolder, int count, long size, DateTime created, DateTime modified, string owner)
		{
		}

		public void firePermission(string itemId, string owner, string userId, string grantedRights, string deniedRights)
		{
		}

		public void fireShare(string shareId, string itemId, string sharedTo, string sharedBy, string storeId, string roles, string webUrl)
		{
		}

		public void fireUser(string userId, string displayName, string origin, bool isGroup, string primaryGroupId)
		{
		}

		public void fireDrive(string driveId, string owner, long total, long remaining, string name)
		{
		}

		public void fireServiceInfo(string name, string version)
		{
		}

		public void fireUploadSession(string uploadId, DateTime expiration, long nextExpectedByte)
		{
		}
	}
}
