/*
 * Drives a REST-style file and sharing service. Each public async method builds a URL from the
 * base address in eat with BuildUrl, may add conditional headers with SetHeaders or a JSON body
 * through ebp, and sends the request with SendRequest, whose numeric code indexes the eas verb
 * table. Responses are loaded from EL() into Q. List-style calls then walk the returned nodes,
 * convert each one with a Parse helper, add it to a freshly cleared list (ebw, ebx, eby, I, ebz or
 * eca) and report it through a callback. Upload and download helpers choose their data source in a
 * fixed order: stream, file name, then in-memory buffer. H reads and writes the named settings,
 * and Nj restores the defaults.
 */
using System;
using nsoftware.BribeNex;
using System.Globalization;
using System.Threading.Tasks;

namespace ixdeZo {
  internal sealed partial class kz : SP {
    static kz() {
      // The index is the method code passed to SendRequest: 1 is GET, 2 POST, 3 HEAD, 4 RESET, 5
      // PUT, 6 DELETE, 7 PATCH. Slot 0 holds an empty string.
      eas = new string[] {"", "GET", "POST", "HEAD", "RESET", "PUT", "DELETE", "PATCH"};
    }

    /// <summary>
    /// Base address that BuildUrl and the search method s(string) put in front of each request
    /// path.
    /// </summary>
    public override string yC() { return eat; }

    public override void yE(string af) { eat = af; }

    /// <summary>
    /// In-memory upload data. GetInputLength and CreateUploadStream use it only when neither the
    /// stream ebu nor an input file name is set.
    /// </summary>
    public byte[] g() { return ebq; }

    /// <summary>
    /// Input file name. The upload helpers check it after the stream ebu and before the byte
    /// buffer.
    /// </summary>
    public string X() { return ebr; }

    /// <summary>
    /// Local download target. When it is non-empty, V checks the overwrite rule first and
    /// CreateDownloadStream writes to this file unless C is set.
    /// </summary>
    public string Y() { return ebt; }

    /// <summary>
    /// Byte range text such as "0-99". Uploads send it as "Content-Range: bytes 0-99", downloads as
    /// "Range: bytes=0-99", and an empty value sends neither header.
    /// </summary>
    public override string yS() { return ebd; }

    public override void yQ(string af) { ebd = af; }

    /// <summary>
    /// POSTs a body with name and conflictBehavior (y, "fail" after Nj) to the children of
    /// parentId. It targets /root/children when dxa.RR(parentId) is true or parentId is "/", and
    /// returns the value Q.yQ finds at /json/id.
    /// </summary>
    public async Task<string> s(string name, string parentId) {
      if (dxa.RR(parentId) || parentId.Equals("/")) BuildUrl(new string[] {"/root", "/children"}, null); else BuildUrl(new string[] {"/items", parentId, "/children"}, null);
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", name);
      await ebp.jM("conflictBehavior", y);
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      return Q.yQ("/json/id");
    }

    public async Task<string> g(string itemId, string parentId, string newName) {
      BuildUrl(new string[] {"/items", itemId, "/copy"}, null);
      // SetHeaders drops every pair whose value is empty, so only the conditions set through H
      // (IfUnmodifiedSince, IfModifiedSince, IfMatch, IfNoneMatch) reach the request.
      SetHeaders(new string[] {"If-Unmodified-Since", ebc, "If-Modified-Since", ebb, "If-Match", r, "If-None-Match", T});
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      // The new parent's id is written inside a parentReference entry, between its m and V calls,
      // after the top-level name.
      await ebp.yD("parentReference");
      await ebp.m();
      await ebp.b("id", parentId, true);
      await ebp.V();
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      return Q.yQ("/json/id");
    }

    /// <summary>
    /// Uploads content with PUT to a path-style address. With no parent it goes to
    /// /items/root:/fileName:/content, otherwise /items/parentId:/fileName:/content, so the file is
    /// addressed by name rather than by item id.
    /// </summary>
    public async Task<string> R(string parentId, string fileName) {
      string[] query;
      query = new string[] {"conflictBehavior", y};
      // A ranged upload drops the query, so conflictBehavior is sent only when the whole content
      // is uploaded.
      if (ebd.Length > 0) query = null;
      if (dxa.RR(parentId)) BuildUrl(new string[] {"/items", string.Concat("/root:/", fileName, ":/content")}, query); else BuildUrl(new string[] {"/items", string.Concat("/", parentId, ":/", fileName, ":/content")}, query);
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T, "Content-Range", ebd.Length > 0 ? string.Concat("bytes ", ebd) : "", "Content-Length", ebe});
      await ebp.R();
      int length = 0;
      // With ebd "100-199", GetRangeLength gives 100 and the upload stream is built with that
      // length. Without a range the stream gets 0.
      if (ebd.Length > 0) length = GetRangeLength();
      await this.SendRequest(5, this.CreateUploadStream(length));
      await Q.yC(EL());
      return Q.yQ("/json/id");
    }

    /// <summary>
    /// PUTs new content to an existing item id with the same conditional and range headers as R. No
    /// response body is read.
    /// </summary>
    public async Task w(string itemId) {
      BuildUrl(new string[] {"/items", itemId, "/content"}, null);
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T, "Content-Range", ebd.Length > 0 ? string.Concat("bytes ", ebd) : "", "Content-Length", ebe});
      await ebp.R();
      int length = 0;
      if (ebd.Length > 0) length = GetRangeLength();
      await this.SendRequest(5, this.CreateUploadStream(length));
    }

    /// <summary>
    /// DELETE of one item. Only the non-empty conditional headers are added.
    /// </summary>
    public async Task q(string itemId) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T});
      await SendRequest(6);
    }

    /// <summary>
    /// PATCHes the name and parent id. createdDateTime and lastModifiedDateTime are added from the
    /// CreationTime (L) and ModificationTime (eba) settings only when dxa.RR reports them as unset.
    /// </summary>
    public async Task h(string itemId, string parentId, string newName) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Match", r});
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      await ebp.yD("parentReference");
      await ebp.m();
      await ebp.b("id", parentId, true);
      await ebp.V();
      // Written after the parentReference entry's closing V call, so these times sit beside name
      // in the outer body.
      if (!dxa.RR(L)) {
        await ebp.jM("createdDateTime", L);
      }
      if (!dxa.RR(eba)) {
        await ebp.jM("lastModifiedDateTime", eba);
      }
      await ebp.V();
      await SendRequest(7);
    }

    /// <summary>
    /// PATCH carrying only the new name, guarded by If-Match when r is set.
    /// </summary>
    public async Task l(string itemId, string newName) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Match", r});
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      await ebp.V();
      await SendRequest(7);
    }

    public async Task i(string itemId, System.DateTime created, System.DateTime modified) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Match", r});
      await ebp.R();
      await ebp.m();
      // FormatTime writes "" for a time not later than Md.bfz, so a default DateTime is sent as an
      // empty string rather than being left out.
      await ebp.jM("createdDateTime", FormatTime(created));
      await ebp.jM("lastModifiedDateTime", FormatTime(modified));
      await ebp.V();
      await SendRequest(7);
    }

    public async Task e(string itemId) {
      // Cleared first, so after a response without /json/id the list is empty and no callback
      // fires.
      ebw.Clear();
      string[] path;
      path = new string[] {"/items", itemId};
      // $select limits the returned fields to E, which Nj sets to a list covering what ParseItem
      // reads.
      BuildUrl(path, new string[] {"$select", E});
      await SendRequest(1);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/id");
      if (found) {
        ck node;
        WM item;
        node = ((cr)Q).s();
        item = ParseItem(node);
        ebw.Add(item);
        // Reports the single parsed item through O, the same callback the search method uses.
        O(item.P(), item.i(), item.g(), item.R(), item.h(), item.n(), item.J());
      }
    }

    public async Task V(string itemId) {
      // Checked before the stream is created, so an existing local file fails with code 304 before
      // CreateDownloadStream opens it.
      if (ebt.Length > 0) {
        CheckOverwrite();
      }
      Wd stream = CreateDownloadStream();
      h((dSy)stream);
      BuildUrl(new string[] {"/items", itemId, "/content"}, null);
      // Range uses the "bytes=" form of ebd, for example "bytes=0-99", and it is omitted when ebd
      // is empty.
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T, "Range", ebd.Length > 0 ? string.Concat("bytes=", ebd) : ""});
      YV(1);
      await SendRequest(1);
      var content = stream.c();
      // Whatever stream.c() yields after the transfer is kept in ebs through its J() value.
      if (content != null) ebs = content.J();
    }

    /// <summary>
    /// Full-text search under the root. The URL is assembled here instead of through BuildUrl, so
    /// the quoted search(query='...') segment is added whole with SE.
    /// </summary>
    public async Task s(string query) {
      ebw.Clear();
      dxr url = new dxr();
      url.V(eat);
      url.V("/");
      url.SE("root");
      url.V("/");
      // Single quotes are doubled so the text cannot end the quoted literal: it's becomes
      // search(query='it''s'). A null query is treated as "".
      url.SE(string.Concat("search(query='", (query ?? "").Replace("'", "''"), "')"));
      // Calls base.yE, not this class's yE override (which assigns eat), so the base address in
      // eat keeps its value.
      base.yE(url.ToString());
      await SendRequest(1);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/value");
      if (found) {
        ck node;
        WM item;
        // Steps into the value array and visits each element through h(), moving to the next
        // sibling with n() until null.
        node = ((cr)Q).s().h();
        for (; node != null; ) {
          item = ParseItem(node.h());
          ebw.Add(item);
          O(item.P(), item.i(), item.g(), item.R(), item.h(), item.n(), item.J());
          node = node.n();
        }
      }
    }

    /// <summary>
    /// Same request as s(name, parentId), but the body also carries a folder entry with no fields
    /// between its m and V calls.
    /// </summary>
    public async Task<string> c(string name, string parentId) {
      if (dxa.RR(parentId) || parentId.Equals("/")) BuildUrl(new string[] {"/root", "/children"}, null); else BuildUrl(new string[] {"/items", parentId, "/children"}, null);
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", name);
      await ebp.jM("conflictBehavior", y);
      await ebp.yD("folder");
      await ebp.m();
      await ebp.V();
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      return Q.yQ("/json/id");
    }

    /// <summary>
    /// Same copy request as g(itemId, parentId, newName), but without the conditional headers.
    /// </summary>
    public async Task<string> P(string itemId, string parentId, string newName) {
      BuildUrl(new string[] {"/items", itemId, "/copy"}, null);
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      await ebp.yD("parentReference");
      await ebp.m();
      await ebp.b("id", parentId, true);
      await ebp.V();
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      return Q.yQ("/json/id");
    }

    /// <summary>
    /// recursive.ToString() yields "True" or "False", never empty, so BuildUrl always adds the
    /// recursive query parameter.
    /// </summary>
    public async Task b(string itemId, bool recursive) {
      BuildUrl(new string[] {"/items", itemId}, new string[] {"recursive", recursive.ToString()});
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T});
      await SendRequest(6);
    }

    /// <summary>
    /// Builds the same PATCH body as h(itemId, parentId, newName).
    /// </summary>
    public async Task n(string itemId, string parentId, string newName) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Match", r});
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      await ebp.yD("parentReference");
      await ebp.m();
      await ebp.b("id", parentId, true);
      await ebp.V();
      if (!dxa.RR(L)) {
        await ebp.jM("createdDateTime", L);
      }
      if (!dxa.RR(eba)) {
        await ebp.jM("lastModifiedDateTime", eba);
      }
      await ebp.V();
      await SendRequest(7);
    }

    public async Task F(string itemId, string newName) {
      BuildUrl(new string[] {"/items", itemId}, null);
      SetHeaders(new string[] {"If-Match", r});
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", newName);
      await ebp.V();
      await SendRequest(7);
    }

    /// <summary>
    /// Lists the children of folderId, or of the root for an unset id or "/". Mask,
    /// SelectItemProperties, OrderBy, MaxItems and StartAtIndex become $search, $select, $orderby,
    /// $top and $skip, and BuildUrl drops any of them that is empty.
    /// </summary>
    public async Task P(string folderId) {
      ebw.Clear();
      string[] path;
      if (dxa.RR(folderId) || folderId.Equals("/")) path = new string[] {"/root", "/children"}; else path = new string[] {"/items", folderId, "/children"};
      // G is passed as G ?? "" because BuildUrl reads .Length of every value and needs it
      // non-null.
      BuildUrl(path, new string[] {"$search", W, "$select", E, "$orderby", ebi, "$top", G ?? "", "$skip", d});
      await SendRequest(1);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/value");
      if (found) {
        ck node;
        WM item;
        node = ((cr)Q).s().h();
        for (; node != null; ) {
          item = ParseItem(node.h());
          ebw.Add(item);
          // Listing reports through f with six values, unlike O which e and the search method use
          // with seven.
          f(item.P(), item.i(), item.R(), item.h(), item.n(), item.g());
          node = node.n();
        }
      }
    }

    /// <summary>
    /// POSTs one permission entry with userId, grantRights and denyRights. The response is not
    /// parsed.
    /// </summary>
    public async Task v(string itemId, string userId, string grantRights, string denyRights) {
      BuildUrl(new string[] {"/items", itemId, "/permissions"}, null);
      await ebp.R();
      await ebp.m();
      await ebp.jM("userId", userId);
      await ebp.b("grantRights", grantRights, true);
      await ebp.b("denyRights", denyRights, true);
      await ebp.V();
      await SendRequest(2);
    }

    public async Task t(string itemId) {
      ebx.Clear();
      // Filters by the UserName setting (ebk). includeInherited is always sent, as "True" or
      // "False".
      BuildUrl(new string[] {"/items", itemId, "/permissions"}, new string[] {"userId", ebk, "includeInherited", N.ToString()});
      await SendRequest(1);
      await Q.yC(EL());
      // The owner is read once and stamped onto every parsed permission together with itemId,
      // since the permission entries themselves are parsed without it.
      string owner = Q.yQ("/json/owner");
      bool found;
      found = await Q.Lx("/json/permissions");
      if (found) {
        ck node;
        We permission;
        node = ((cr)Q).s().h();
        for (; node != null; ) {
          permission = ParsePermission(node.h());
          permission.X(itemId);
          permission.V(owner);
          ebx.Add(permission);
          i(itemId, owner, permission.Y(), permission.t(), permission.h());
          node = node.n();
        }
      }
    }

    /// <summary>
    /// Invites recipients to an item and grants each one a single "write" or "read" role. The
    /// method always returns null, and the created shares are found in eby and through k.
    /// </summary>
    public async Task<string> J(string itemId, string recipients, bool canWrite) {
      eby.Clear();
      BuildUrl(new string[] {"/items", itemId, "/invite"}, null);
      // Each entry that dxa.P produces from the comma-separated text becomes one object with an
      // objectId inside the recipients array.
      string[] recipientIds = dxa.P(recipients, ",", true, false);
      await ebp.R();
      await ebp.m();
      await ebp.yD("recipients");
      await ebp.s();
      for (int index = 0; index < recipientIds.Length; index++) {
        await ebp.m();
        await ebp.jM("objectId", recipientIds[index]);
        await ebp.V();
      }
      await ebp.i();
      await ebp.yD("roles");
      await ebp.s();
      await ebp.jj(canWrite ? "write" : "read", true);
      await ebp.i();
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/value");
      if (found) {
        ck node;
        Wu share;
        node = ((cr)Q).s().h();
        for (; node != null; ) {
          share = ParseShare(node.h());
          eby.Add(share);
          k(share.b(), share.s(), share.F(), share.l(), share.c(), share.R(), share.m());
          node = node.n();
        }
      }
      return null;
    }

    /// <summary>
    /// DELETE of one share under the given item.
    /// </summary>
    public async Task m(string itemId, string shareId) {
      BuildUrl(new string[] {"/items", itemId, "/shares", shareId}, null);
      await SendRequest(6);
    }

    /// <summary>
    /// PATCH that replaces the share's roles with a single "write" or "read" entry.
    /// </summary>
    public async Task R(string itemId, string shareId, bool canWrite) {
      BuildUrl(new string[] {"/items", itemId, "/shares", shareId}, null);
      await ebp.R();
      await ebp.m();
      await ebp.yD("roles");
      await ebp.s();
      await ebp.jj(canWrite ? "write" : "read", true);
      await ebp.i();
      await ebp.V();
      await SendRequest(7);
    }

    /// <summary>
    /// Reads one share. It is parsed from the root node itself, not its first child, and only when
    /// /json/id exists.
    /// </summary>
    public async Task n(string shareId) {
      eby.Clear();
      BuildUrl(new string[] {"/shares", shareId}, null);
      await SendRequest(1);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/id");
      if (found) {
        ck node;
        Wu share;
        node = ((cr)Q).s();
        share = ParseShare(node);
        eby.Add(share);
        k(share.b(), share.s(), share.F(), share.l(), share.c(), share.R(), share.m());
      }
    }

    public async Task m() {
      eby.Clear();
      BuildUrl(new string[] {"/sharedWithMe"}, null);
      await SendRequest(1);
      await Q.yC(EL());
      bool found;
      found = await Q.Lx("/json/value");
      if (found) {
        int count;
        // Counts the elements with o() and fetches each one by index with pf(index) instead of
        // walking siblings.
        count = ((cr)Q).s().o();
        for (int index = 0; index < count; index++) {
          ck node;
          Wu share;
          node = ((cr)Q).s().pf(index).h();
          share = ParseShare(node);
          eby.Add(share);
          k(share.b(), share.s(), share.F(), share.l(), share.c(), share.R(), share.m());
        }
      }
    }

    /// <summary>
    /// Creates an upload session and returns the id that Mw, Mq and n later place in
    /// /upload/{sessionId}.
    /// </summary>
    public async Task<string> h(string parentId, string fileName) {
      if (dxa.RR(parentId)) BuildUrl(new string[] {"/root", "/createUploadSession"}, null); else BuildUrl(new string[] {"/items", string.Concat("/", parentId), "/createUploadSession"}, null);
      await ebp.R();
      await ebp.m();
      await ebp.jM("name", fileName);
      await ebp.jM("conflictBehavior", y);
      // fileSystemInfo is written when at least one of L and eba is set. Both keys are then
      // written, and an unset one goes out as its current value.
      if (!(dxa.RR(L) && dxa.RR(eba))) {
        await ebp.yD("fileSystemInfo");
        await ebp.m();
        await ebp.jM("createdDateTime", L);
        await ebp.jM("lastModifiedDateTime", eba);
        await ebp.V();
      }
      await ebp.V();
      await SendRequest(2);
      await Q.yC(EL());
      string uploadUrl = Q.yQ("/json/uploadUrl");
      // Takes the text after the last '/' of uploadUrl. For ".../upload/abc" the index is
      // LastIndexOf + 1, which gives "abc".
      return dxa.sa(uploadUrl, uploadUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
    }

    /// <summary>
    /// DELETE of the upload session, ending it on the service side.
    /// </summary>
    public async Task Mw(string sessionId) {
      BuildUrl(new string[] {"/upload", sessionId}, null);
      await SendRequest(6);
    }

    public async Task Mq(string sessionId) {
      BuildUrl(new string[] {"/upload", sessionId}, null);
      await SendRequest(1);
      await Q.yC(EL());
      string expiration = Q.yQ("/json/expirationDateTime");
      // The expiration text must match the pattern yyyy-MM-ddTHH:mm:ss.fffZ given to TP.
      System.DateTime expirationTime = new TP(expiration, "yyyy-MM-ddTHH:mm:ss.fffZ").J();
      long nextOffset = 0;
      // Only the first expected range matters. For "500-999" the part before '-' gives nextOffset
      // 500, and when no range is reported nextOffset stays 0.
      string ranges = Q.yQ("/json/nextExpectedRanges/*");
      if (!dxa.RR(ranges)) {
        string[] parts = dxa.sQ(ranges, "-");
        if (parts.Length != 0) {
          nextOffset = dxa.sF(parts[0]);
        }
      }
      this.A(sessionId, expirationTime, nextOffset);
    }

    /// <summary>
    /// Sends one fragment of a session upload starting at offset. It returns the new item id after
    /// the final fragment and "" for every earlier fragment.
    /// </summary>
    public async Task<string> n(string sessionId, long offset) {
      string result;
      int fragmentLength = GetInputLength();
      long totalLength = fragmentLength;
      BuildUrl(new string[] {"/upload", sessionId}, null);
      string total = fragmentLength.ToString();
      // A negative TotalLength (ebf) means no overall size was given, so the fragment's own length
      // is used as the total.
      if (!(ebf < 0)) {
        total = ebf.ToString();
        totalLength = ebf;
      }
      // With ebf 1000, offset 900 and a 100-byte fragment, lastByte is 999 and the header is
      // "bytes 900-999/1000". Since 1000 − 999 = 1 this is the last piece, and the id is read from
      // the response.
      long lastByte = offset + fragmentLength - 1;
      SetHeaders(new string[] {"Content-Range", string.Concat(new string[] {"bytes ", offset.ToString(), "-", lastByte.ToString(), "/", total})});
      await ebp.R();
      // Length 0 is passed here, so the stream is not limited to a range.
      await this.SendRequest(5, this.CreateUploadStream(0));
      if (totalLength - lastByte == 1) {
        await Q.yC(EL());
        string itemId = Q.yQ("/json/id");
        result = itemId;
      }
      else {
        result = "";
      }
      return result;
    }

    /// <summary>
    /// Reads one user and passes the parsed values to the a callback.
    /// </summary>
    public async Task Me(string userId) {
      I.Clear();
      BuildUrl(new string[] {"/users", userId}, null);
      await SendRequest(1);
      await Q.yC(EL());
      WF user = ParseUser(((cr)Q).s().h());
      I.Add(user);
      a(user.q(), user.V(), user.k(), user.X(), user.P());
    }

    public async Task e(string groupId, string userId, string displayName) {
      I.Clear();
      // Each filter that is empty is left out of the query by BuildUrl.
      BuildUrl(new string[] {"/users"}, new string[] {"groupId", groupId, "userId", userId, "displayName", displayName});
      await SendRequest(1);
      await Q.yC(EL());
      int count = ((cr)Q).s().o();
      for (int index = 0; index < count; index++) {
        ck node = ((cr)Q).s().pf(index).h();
        WF user = ParseUser(node);
        I.Add(user);
        a(user.q(), user.V(), user.k(), user.X(), user.P());
      }
    }

    /// <summary>
    /// Reads one drive and reports it through H with its parsed values.
    /// </summary>
    public async Task MV(string driveId) {
      ebz.Clear();
      BuildUrl(new string[] {"/drives", driveId}, null);
      await SendRequest(1);
      await Q.yC(EL());
      Wa drive = ParseDrive(((cr)Q).s().h());
      ebz.Add(drive);
      H(drive.e(), drive.w(), drive.V(), drive.q(), drive.s());
    }

    /// <summary>
    /// Lists the drives. Like m(), it reads the elements by index from the root's o() count.
    /// </summary>
    public async Task V() {
      ebz.Clear();
      BuildUrl(new string[] {"/drives"}, null);
      await SendRequest(1);
      await Q.yC(EL());
      int count = ((cr)Q).s().o();
      for (int index = 0; index < count; index++) {
        ck node = ((cr)Q).s().pf(index).h();
        Wa drive = ParseDrive(node);
        ebz.Add(drive);
        H(drive.e(), drive.w(), drive.V(), drive.q(), drive.s());
      }
    }

    /// <summary>
    /// POST with no JSON body, so SendRequest labels it with ContentType or
    /// application/octet-stream. The same conditional headers as the delete are attached.
    /// </summary>
    public async Task Ms(string itemId) {
      BuildUrl(new string[] {"/items", itemId, "/lock"}, null);
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T});
      await ebp.R();
      await SendRequest(2);
    }

    public async Task MP(string itemId) {
      BuildUrl(new string[] {"/items", itemId, "/unlock"}, null);
      SetHeaders(new string[] {"If-Modified-Since", ebb, "If-Unmodified-Since", ebc, "If-Match", r, "If-None-Match", T});
      await ebp.R();
      await SendRequest(2);
    }

    /// <summary>
    /// Reads service info and passes its name and version fields to e.
    /// </summary>
    public async Task s() {
      eca.Clear();
      BuildUrl(new string[] {"/info"}, null);
      await SendRequest(1);
      await Q.yC(EL());
      WV info;
      info = ParseInfo(((cr)Q).s().h());
      eca.Add(info);
      e(info.R(), info.m());
    }

    /// <summary>
    /// Each known name is handled the same way. When setting.Dj() is true, the current field is
    /// returned as text; otherwise the value from DN, Dp, DB or DE is stored and "" is returned.
    /// Names not listed here go to base.H.
    /// </summary>
    protected internal override async Task<string> H(dxV setting) {
      if (setting.u("ContinuationToken")) {
        if (setting.Dj()) return S;
        S = setting.DN();
        return "";
      }
      if (setting.u("NewDirectoryId")) {
        if (setting.Dj()) return eav;
        eav = setting.DN();
        return "";
      }
      if (setting.u("ConflictBehavior")) {
        if (setting.Dj()) return y;
        y = setting.DN();
        return "";
      }
      if (setting.u("Attributes")) {
        if (setting.Dj()) return eaw.ToString();
        eaw = setting.Dp();
        return "";
      }
      if (setting.u("CreationTime")) {
        if (setting.Dj()) return L;
        L = setting.DN();
        return "";
      }
      if (setting.u("ModificationTime")) {
        if (setting.Dj()) return eba;
        eba = setting.DN();
        return "";
      }
      if (setting.u("LastAccessTime")) {
        if (setting.Dj()) return j;
        j = setting.DN();
        return "";
      }
      if (setting.u("IfModifiedSince")) {
        if (setting.Dj()) return ebb;
        ebb = setting.DN();
        return "";
      }
      if (setting.u("IfUnmodifiedSince")) {
        if (setting.Dj()) return ebc;
        ebc = setting.DN();
        return "";
      }
      if (setting.u("IfMatch")) {
        if (setting.Dj()) return r;
        r = setting.DN();
        return "";
      }
      if (setting.u("IfNoneMatch")) {
        if (setting.Dj()) return T;
        T = setting.DN();
        return "";
      }
      if (setting.u("ContentLength")) {
        if (setting.Dj()) return ebe;
        ebe = setting.DN();
        return "";
      }
      if (setting.u("Recursive")) {
        if (setting.Dj()) return ebg.ToString();
        ebg = setting.DB();
        return "";
      }
      if (setting.u("Compress")) {
        if (setting.Dj()) return ebh.ToString();
        ebh = setting.DB();
        return "";
      }
      if (setting.u("Mask")) {
        if (setting.Dj()) return W;
        W = setting.DN();
        return "";
      }
      if (setting.u("OrderBy")) {
        if (setting.Dj()) return ebi;
        ebi = setting.DN();
        return "";
      }
      if (setting.u("MaxItems")) {
        if (setting.Dj()) return G;
        G = setting.DN();
        return "";
      }
      if (setting.u("StartAtIndex")) {
        if (setting.Dj()) return d;
        d = setting.DN();
        return "";
      }
      if (setting.u("StartAfterItemId")) {
        if (setting.Dj()) return ebj;
        ebj = setting.DN();
        return "";
      }
      if (setting.u("UserName")) {
        if (setting.Dj()) return ebk;
        ebk = setting.DN();
        return "";
      }
      if (setting.u("IncludeInherited")) {
        if (setting.Dj()) return N.ToString();
        N = setting.DB();
        return "";
      }
      if (setting.u("ContentType")) {
        if (setting.Dj()) return M;
        M = setting.DN();
        return "";
      }
      if (setting.u("CloseStreamAfterProcessing")) {
        if (setting.Dj()) return ebv.ToString();
        ebv = setting.DB();
        return "";
      }
      // Read-only: a write returns "" and changes nothing. The value comes from ecb, which
      // SendRequest fills for each request.
      if (setting.u("RawRequest") || setting.u("FullRequest")) {
        if (setting.Dj()) return ecb.g();
        return "";
      }
      if (setting.u("RawResponse") || setting.u("FullResponse")) {
        if (setting.Dj()) return ecd.g();
        return "";
      }
      if (setting.u("TransferredRequestLimit")) {
        if (setting.Dj()) return ech.ToString();
        ech = setting.Dp();
        return "";
      }
      if (setting.u("CopyFromItemId")) {
        if (setting.Dj()) return ebl;
        ebl = setting.DN();
        return "";
      }
      if (setting.u("SelectItemProperties")) {
        if (setting.Dj()) return E;
        E = setting.DN();
        return "";
      }
      if (setting.u("TotalLength")) {
        if (setting.Dj()) return ebf.ToString();
        ebf = setting.DE();
        return "";
      }
      // Answered only on reads. A write to either name falls through to base.H.
      if (setting.u("TotalBytesSent") && setting.Dj()) {
        return NW(true).ToString();
      }
      if (setting.u("TotalBytesReceived") && setting.Dj()) {
        return NS(true).ToString();
      }
      return await base.H(setting);
    }

    /// <summary>
    /// Restores the defaults: conflict behaviour "fail", all filters and conditional headers empty,
    /// and the standard $select list. It clears the captured request and response in ecb and ecd
    /// before the base reset.
    /// </summary>
    public override async Task Nj() {
      eat = "";
      S = "";
      U = false;
      eav = "";
      y = "fail";
      eaw = 0;
      L = "";
      eba = "";
      j = "";
      ebb = "";
      ebc = "";
      r = "";
      T = "";
      ebd = "";
      ebe = "";
      ebg = false;
      ebh = false;
      W = "";
      ebi = "";
      G = "";
      d = "";
      ebj = "";
      ebk = "";
      M = "";
      N = false;
      E = "name,size,parentReference,createdDateTime,lastModifiedDateTime,folder,file";
      ecb.Y();
      ecd.Y();
      await base.Nj();
    }

    public override void FireError(int af, string ai) {
      return;
    }

    public override void NZ(int af) {
      return;
    }

    public override void x(int af, long ai, int aj, byte[] ap) {
      return;
    }

    public override void yU(int af) {
      return;
    }

    public override void O(int af, string ai, string aj) {
      return;
    }

    public override void K(string af, string ai) {
      return;
    }

    /// <summary>
    /// Receives the values P reports for each listed child. The body returns at once.
    /// </summary>
    public void f(string af, bool ai, long aj, System.DateTime ap, System.DateTime @as, int at) {
      return;
    }

    /// <summary>
    /// Receives the values that e and the search method report for each item. The body returns at
    /// once.
    /// </summary>
    public void O(string af, bool ai, int aj, long ap, System.DateTime @as, System.DateTime at, string av) {
      return;
    }

    public void i(string af, string ai, string aj, string ap, string @as) {
      return;
    }

    public void k(string af, string ai, string aj, string ap, string @as, string at, string av) {
      return;
    }

    public void a(string af, string ai, string aj, bool ap, string @as) {
      return;
    }

    public void H(string af, string ai, long aj, long ap, string @as) {
      return;
    }

    public void e(string af, string ai) {
      return;
    }

    public void A(string af, System.DateTime ai, long aj) {
      return;
    }

    private string FormatTime(System.DateTime time) {
      // Values not later than Md.bfz become "". Others are formatted by dxa.sK.
      if (!(dxa.sl(time, Md.bfz) > 0)) return ""; else return dxa.sK(time).ToString() ?? "";
    }

    /// <summary>
    /// Builds the request URL as eat, then the path parts, then any non-empty query pairs, and
    /// hands the result to base.yE. The query array alternates name and value and must have even
    /// length.
    /// </summary>
    private void BuildUrl(string[] segments, string[] query) {
      dxr url;
      url = new dxr();
      url.V(eat);
      if (segments != null) {
        string path;
        path = dxa.se(segments, "/");
        // Collapses runs of two or three slashes, so segments such as "/items" and "/children" can
        // start with '/' without doubling separators.
        path = path.Replace("///", "/").Replace("//", "/");
        if (!url.SX("/") && !path.StartsWith("/", StringComparison.Ordinal)) url.V("/");
        string[] parts;
        int index;
        parts = dxa.sQ(path, "/");
        for (index = 0; index < parts.Length; index++) {
          // Empty parts are skipped, so a leading or repeated '/' adds no empty path segment. Each
          // part is added through SE, separate from the separators written with V.
          if (parts[index].Length > 0) {
            url.V("/");
            url.SE(parts[index]);
          }
        }
        // A trailing '/' in the joined path is kept in the URL.
        if (path.EndsWith("/", StringComparison.Ordinal)) url.V("/");
      }
      int added;
      added = 0;
      int position;
      position = 0;
      for (; query != null && position < query.Length; ) {
        // A pair with an empty value is skipped. For {"$select", "", "$top", "10"} the result is
        // "?$top=10", since the first kept pair gets "?" and later ones "&".
        if (query[position + 1].Length == 0) {
          position += 2;
          continue;
        }
        if (added == 0) url.V("?"); else if (added > 0) url.V("&");
        url.V(query[position]);
        url.V("=");
        url.SE(query[position + 1]);
        added++;
        position += 2;
      }
      base.yE(url.ToString());
    }

    /// <summary>
    /// Turns name/value pairs into "Name: value\r\n" lines and drops empty values. SendRequest's
    /// finally block clears the lines with NL(""), so headers apply to one request only.
    /// </summary>
    private void SetHeaders(string[] headers) {
      dxr text;
      text = new dxr();
      for (int position = 0; headers != null && position < headers.Length; ) {
        if (headers[position + 1].Length == 0) {
          position += 2;
          continue;
        }
        text.V(headers[position]);
        text.V(": ");
        text.V(headers[position + 1]);
        text.V("\r\n");
        position += 2;
      }
      this.NL(text.g());
    }

    /// <summary>
    /// Text of length 0 leaves Q reset with nothing loaded after the setup calls.
    /// </summary>
    private async Task ParseJson(string text) {
      await Q.fD();
      Q.R(true);
      Q.LR(3);
      if (text.Length == 0) return;
      Q.m(text);
      await Q.fO();
      Q.t("/json");
    }

    /// <summary>
    /// Walks the node and its siblings and keeps userId, grantedRights and deniedRights. Other keys
    /// are ignored.
    /// </summary>
    private We ParsePermission(ck node) {
      We permission;
      permission = new We();
      for (; node != null; ) {
        if (node.l().Equals("userId")) {
          permission.w(node.u());
        }
        else if (node.l().Equals("grantedRights")) {
          permission.J(node.u());
        }
        else if (node.l().Equals("deniedRights")) {
          permission.b(node.u());
        }
        node = node.n();
      }
      return permission;
    }

    /// <summary>
    /// Returns null for a null node. Otherwise the item starts as a folder (V(true)) and becomes a
    /// file only when a "file" key appears.
    /// </summary>
    private WM ParseItem(ck node) {
      if (node == null) return null;
      WM item;
      item = new WM();
      item.P(Q.fX());
      item.V(true);
      for (; node != null; ) {
        string key;
        key = node.l();
        if (key.Equals("id")) {
          string id;
          id = node.u();
          // For an id containing '/', the text before the last '/' is taken by dxa.t as the parent
          // id. A later parentReference.id overwrites it, because both paths call item.k.
          if (id.Contains("/")) {
            string fullId;
            string parentId;
            fullId = id;
            parentId = dxa.t(id, 0, id.LastIndexOf("/", StringComparison.Ordinal));
            item.X(fullId);
            item.k(parentId);
          }
          else {
            item.X(node.u());
          }
        }
        else if (key.Equals("createdDateTime")) {
          item.d(node.u());
        }
        else if (key.Equals("lastModifiedDateTime")) {
          item.c(node.u());
        }
        else if (key.Equals("size")) {
          item.q(dxa.sF(node.u()));
        }
        else if (key.Equals("createdBy")) {
          // Only createdBy.user.displayName is kept. Other creator entries are passed over.
          ck creator;
          creator = node.h();
          for (; creator != null; ) {
            if (creator.l().Equals("user")) {
              ck field;
              field = creator.h();
              for (; field != null; ) {
                if (field.l().Equals("displayName")) {
                  item.n(field.u());
                }
                field = field.n();
              }
            }
            creator = creator.n();
          }
        }
        else if (key.Equals("parentReference")) {
          ck reference;
          reference = node.h();
          for (; reference != null; ) {
            if (reference.l().Equals("id")) {
              item.k(reference.u());
            }
            reference = reference.n();
          }
        }
        else if (key.Equals("folder")) {
          item.V(true);
        }
        else if (key.Equals("file")) {
          item.V(false);
        }
        node = node.n();
      }
      return item;
    }

    private WF ParseUser(ck node) {
      WF user;
      user = new WF();
      for (; node != null; ) {
        if (node.l().Equals("details")) {
          ck detail;
          detail = node.h();
          for (; detail != null; ) {
            if (detail.l().Equals("userId")) {
              user.m(detail.u());
            }
            else if (detail.l().Equals("displayName")) {
              user.b(detail.u());
            }
            else if (detail.l().Equals("origin")) {
              user.h(detail.u());
            }
            else if (detail.l().Equals("isGroup")) {
              // Compared case-insensitively, so "True" gives true while any other text, such as
              // "1", gives false.
              user.X((detail.u().ToLower(CultureInfo.InvariantCulture).Equals("true") ? 1 : 0) != 0);
            }
            detail = detail.n();
          }
        }
        else if (node.l().Equals("primaryGroupId")) {
          user.R(node.u());
        }
        node = node.n();
      }
      return user;
    }

    /// <summary>
    /// C takes priority. Next comes the local file named by ebt, with any FileNotFoundException
    /// wrapped in dxQ. Otherwise a new dSP is used.
    /// </summary>
    private Wd CreateDownloadStream() {
      Wd stream;
      stream = null;
      if (C != null) {
        stream = new Wd(C, ebv);
      }
      else if (ebt.Length > 0) {
        try {
          stream = new Wd(new dSx(Y()), true);
        }
        catch (global::System.IO.FileNotFoundException ex) {
          throw new dxQ(ex);
        }
      }
      else {
        stream = new Wd(new dSP(), false);
      }
      return stream;
    }

    /// <summary>
    /// Several keys write the same field, and whichever comes later in the node order wins. The
    /// pairs are shareId/id, itemInfo.id/remoteItem.id/name, sharedBy/owner.user.id,
    /// sharedTo/grantedTo.user.id and permissions/roles.
    /// </summary>
    private Wu ParseShare(ck node) {
      Wu share;
      share = new Wu();
      for (; node != null; ) {
        if (node.l().Equals("shareId")) {
          share.yv(node.u());
        }
        else if (node.l().Equals("id")) {
          share.yv(node.u());
        }
        else if (node.l().Equals("storeId")) {
          share.yH(node.u());
        }
        else if (node.l().Equals("itemInfo")) {
          for (int index = 0; index < node.o(); index++) {
            if (node.pf(index).l().Equals("id")) {
              share.yW(node.pf(index).u());
              break;
            }
          }
        }
        else if (node.l().Equals("remoteItem")) {
          for (int index = 0; index < node.o(); index++) {
            if (node.pf(index).l().Equals("id")) {
              share.yW(node.pf(index).u());
              break;
            }
          }
        }
        else if (node.l().Equals("sharedBy")) {
          share.yO(node.u());
        }
        else if (node.l().Equals("sharedTo")) {
          share.yx(node.u());
        }
        else if (node.l().Equals("permissions")) {
          share.yS(node.u());
        }
        else if (node.l().Equals("grantedTo")) {
          for (int index = 0; index < node.o(); index++) {
            if (node.pf(index).l().Equals("user")) {
              ck user;
              user = node.pf(index);
              for (int field = 0; field < user.o(); field++) {
                if (user.pf(field).l().Equals("id")) {
                  share.yx(user.pf(field).u());
                  break;
                }
              }
              break;
            }
          }
        }
        else if (node.l().Equals("roles")) {
          // Only the first child of roles is stored.
          share.yS(node.h().u());
        }
        else if (node.l().Equals("link")) {
          for (int index = 0; index < node.o(); index++) {
            if (node.pf(index).l().Equals("webUrl")) {
              share.yG(node.pf(index).u());
              break;
            }
          }
        }
        else if (node.l().Equals("owner")) {
          for (int index = 0; index < node.o(); index++) {
            if (node.pf(index).l().Equals("user")) {
              ck user;
              user = node.pf(index);
              for (int field = 0; field < user.o(); field++) {
                if (user.pf(field).l().Equals("id")) {
                  share.yO(user.pf(field).u());
                  break;
                }
              }
              break;
            }
          }
        }
        else if (node.l().Equals("name")) {
          share.yW(node.u());
        }
        node = node.n();
      }
      return share;
    }

    private WV ParseInfo(ck node) {
      WV info;
      info = new WV();
      for (; node != null; ) {
        if (node.l().Equals("name")) {
          info.k(node.u());
        }
        else if (node.l().Equals("version")) {
          info.e(node.u());
        }
        node = node.n();
      }
      return info;
    }

    /// <summary>
    /// Reads storeId, owner, displayName and the quota totals. Other keys are ignored.
    /// </summary>
    private Wa ParseDrive(ck node) {
      Wa drive;
      drive = new Wa();
      for (; node != null; ) {
        if (node.l().Equals("storeId")) {
          drive.V(node.u());
        }
        else if (node.l().Equals("owner")) {
          drive.k(node.u());
        }
        else if (node.l().Equals("quota")) {
          ck quota;
          quota = node.h();
          for (; quota != null; ) {
            if (quota.l().Equals("total")) {
              // A total or remaining value that long.Parse rejects is passed over, and that quota
              // field stays unset.
              try {
                drive.q(long.Parse(quota.u()));
              }
              catch (Exception) {
              }
            }
            else if (quota.l().Equals("remaining")) {
              try {
                drive.e(long.Parse(quota.u()));
              }
              catch (Exception) {
              }
            }
            quota = quota.n();
          }
        }
        else if (node.l().Equals("displayName")) {
          drive.w(node.u());
        }
        node = node.n();
      }
      return drive;
    }

    /// <summary>
    /// Returns true once the error body has a root node, even if none of code, message or detail
    /// was found. Any exception while parsing returns false.
    /// </summary>
    private async Task<bool> ParseError() {
      ebm = 0;
      ebn = "";
      ebo = "";
      try {
        await ParseJson(bgh.c(EL()));
        if (((cr)Q).s() == null) return false;
        for (ck node = ((cr)Q).s().h(); node != null; node = node.n()) {
          switch (node.l()) {
          case "code":
            try {
              // A non-numeric code leaves ebm at 0 from the reset above.
              ebm = int.Parse(node.u());
            }
            catch (Exception) {
            }
            break;
          case "message":
            ebn = node.u();
            break;
          case "detail":
            ebo = node.u();
            break;
          }
        }
      }
      catch (Exception) {
        return false;
      }
      return true;
    }

    private async Task SendRequest(int method) {
      await SendRequest(method, null);
    }

    /// <summary>
    /// Prepares the body, sends the verb eas[method] and records the request in ecb and the
    /// response in ecd, which the RawRequest and RawResponse settings read.
    /// </summary>
    private async Task SendRequest(int method, WJ upload) {
      ecb.Y();
      ecd.Y();
      try {
        // Only POST, PUT and PATCH carry a body. A non-empty ebp body is sent as application/json;
        // otherwise the upload stream, if any, is attached and labelled with ContentType or
        // application/octet-stream.
        if ((method == 2 || method == 5) || method == 7) {
          if (ebp.h().Length != 0) {
            tp(dxa.sx(ebp.h()));
            NK("application/json");
          }
          else {
            if (upload != null) {
              await g((dSy)upload);
            }
            NK(M.Length > 0 ? M : "application/octet-stream");
          }
        }
        ecb.d(await tY(eas[method]));
        await BH(method);
        byte[] requestData;
        if (upload != null) {
          requestData = upload.R();
        }
        else {
          requestData = Ej();
        }
        ecb.EL(requestData, requestData.Length);
        ecd.d(EZ());
        ecd.u(EL(), 0, EL().Length);
      }
      catch (Exception ex) {
        // When the error body parses, the exception carries its code and message, with any detail
        // in parentheses: code 404, message "Not found", detail "x" gives "Not found(x)".
        // Otherwise the original exception is wrapped.
        if (await ParseError()) {
          throw new dxQ(ebm, ebn + (ebo.Length == 0 ? "" : "(" + ebo + ")"));
        }
        throw new dxQ(ex);
      }
      finally {
        // Runs after success or failure: resets tp with Md.bfx, clears the headers from SetHeaders
        // and calls t("").
        tp(Md.bfx);
        NL("");
        ((cQ)this).t("");
      }
    }

    private void CheckOverwrite() {
      // Fails with code 304 only when U is false and the file at ebt already exists.
      if (!U) {
        dxL file = new dxL(ebt);
        if (file.n()) {
          throw new dxQ(304, "LocalFile already exists, but Overwrite is false.");
        }
      }
    }

    /// <summary>
    /// Converts ebd into a byte count. "100-199" gives 100, while "200-100", text that is not
    /// numeric, or a value without exactly two parts gives 0.
    /// </summary>
    private int GetRangeLength() {
      string[] bounds;
      bounds = dxa.P(ebd, "-", true, false);
      if (!(bounds.Length == 2)) return 0; else {
        try {
          long first;
          long last;
          first = long.Parse(bounds[0]);
          last = long.Parse(bounds[1]);
          if (!(last < first)) return (int)(last - first + 1);
        }
        catch (global::System.FormatException) {
        }
        return 0;
      }
    }

    /// <summary>
    /// Checks sources in the same order as CreateUploadStream (stream, input file, buffer), so n
    /// sizes its Content-Range from the data actually sent. A missing input file fails with code
    /// 305.
    /// </summary>
    private int GetInputLength() {
      if (ebu != null) {
        try {
          return ebu.yE();
        }
        catch (global::System.IO.IOException ex) {
          throw new dxQ(ex);
        }
      }
      else if (ebr.Length > 0) {
        dxL file;
        file = new dxL(ebr);
        if (!file.n()) {
          throw new dxQ(305, "InputFile does not exist.");
        }
        return (int)file.o();
      }
      else {
        return ebq.Length;
      }
    }

    /// <summary>
    /// The caller's stream keeps the CloseStreamAfterProcessing choice (ebv). Streams opened here
    /// for the file or buffer get true. Each is limited by TransferredRequestLimit (ech). Code 306
    /// means the input file is missing and 303 means no source is set.
    /// </summary>
    private WJ CreateUploadStream(int length) {
      WJ stream;
      stream = null;
      if (ebu != null) {
        stream = new WJ(ebu, length, ebv, ech);
      }
      else if (X().Length > 0) {
        dxL file;
        file = new dxL(X());
        if (!file.n()) {
          throw new dxQ(306, "InputFile does not exist.");
        }
        try {
          stream = new WJ(new dST(X()), length, true, ech);
        }
        catch (global::System.IO.FileNotFoundException ex) {
          throw new dxQ(ex);
        }
      }
      else if (this.g().Length != 0) {
        stream = new WJ(new dSk(this.g()), length, true, ech);
      }
      else {
        throw new dxQ(303, "No input data set to upload.");
      }
      return stream;
    }
  }
}
