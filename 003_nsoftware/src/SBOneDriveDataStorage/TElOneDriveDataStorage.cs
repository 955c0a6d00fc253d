/*
 * Maps the storage's acquire, list, read, write, copy and delete operations onto Microsoft Graph
 * drive requests sent through an assigned HTTPS client. StartAuthorization either renews tokens
 * silently from a refresh token or returns a URL for the user, and CompleteAuthorization exchanges
 * the code the user brings back; both end by calling RefreshDrives to rebuild the drive list and
 * choose a default drive. Each request helper runs CheckTransport and CheckAccessToken first, so
 * an expired token is renewed mid-operation. JSON replies are parsed from a shared buffer and
 * owned by the caller. Uploads use one PUT or a resumable chunked session, chosen by size.
 */
using SBArrayUtils;
using SBBaseClasses;
using SBConstants;
using SBCustomCertStorage;
using SBDataStorage;
using SBDataStorageConstants;
using SBDataStorageUtils;
using SBDateUtils;
using SBEncoding;
using SBHTTPSClient;
using SBHTTPSConstants;
using SBJSON;
using SBLDAPUtils;
using SBOAuth2;
using SBPEM;
using SBPKCS12;
using SBPrivateKeyMem;
using SBProviders;
using SBRDN;
using SBStreams;
using SBStringList;
using SBStrUtils;
using SBUtils;
using SBX509;
using System;
using System.ComponentModel;
using System.IO;

namespace SBOneDriveDataStorage
{
  /// <summary>
	/// A storage provider for Microsoft OneDrive and SharePoint drives.
	/// </summary>
  [ToolboxItem(false)]
  [SBTypes.PopulateAsyncMethods(true)]
  public class TElOneDriveDataStorage : SBDataStorage.TElCustomDataStorage
  {
    // Implementation notes:
    // - Maintain a list of drive structures (drive and root folder for each of the drives) for which user has been granted the permissions to
    // - All the drive items are identified by ids or paths RELATIVE to corresponding virtual drive roots
    // - Drives are identified by ids

    protected internal string FAccessToken;           // Current access token

    /// <summary>
    /// An empty date here means no expiry is known, and CheckAccessToken then never tries to renew
    /// the token; CompleteAuthorization and a successful silent refresh in StartAuthorization copy
    /// the OAuth client's expiry into it, and CloseSession resets it to empty.
    /// </summary>
    protected internal DateTime FAccessTokenExpiresAt;       // Date and time at which the current access token expires

    /// <summary>
    /// SetChunkedUploadThreshold keeps this between 0 and 4,194,304 (4 MiB). DSRawWriteObject
    /// compares the stream size against it: a 3,000,000-byte file with no open upload session goes
    /// up in one PUT, while a 5,000,000-byte file goes through ChunkedUpload.
    /// </summary>
    protected internal long FChunkedUploadThreshold; // Data size above which an upload is considered to be "large" and must be chunked

    /// <summary>
    /// Once SetChunkedUploadChunkSize has run, this is a multiple of 327,680 bytes, from 327,680 up
    /// to 62,914,560; the constructor's 3,276,800 is ten such units. ChunkedUpload uses it as the
    /// length of every Content-Range except the last one.
    /// </summary>
    protected internal long FChunkedUploadChunkSize; // Chunked upload chunk size in bytes

    protected internal string FClientId;   // OAuth 2-related configuration option

    protected internal string FClientSecret; // OAuth 2-related configuration option

    /// <summary>
    /// Set only at the end of RefreshDrives and cleared by ClearDrives. DSAcquireObject, DSList and
    /// the one-argument AcquireObject use its ID whenever no drive ID is given; when it is null
    /// those calls fall back to an empty drive ID, which DriveComposeUrl turns into the signed-in
    /// user's own drive.
    /// </summary>
    protected internal TElOneDriveDrive FDefaultDrive; // Default drive, or the first known drive if the default one is not available.
    // Values updated when calling RefreshDrives().

    protected internal SBStringList.TElStringList FDrives; // List of known drives, containig TElOneDriveDrive objects

    /// <summary>
    /// Must be assigned through the HTTPClient property before any request; CheckTransport raises
    /// an error while it is null. The storage changes the client's UseOAuth2 flag, password, custom
    /// headers, content type and output stream per request, so other code should not use the same
    /// client while an operation runs.
    /// </summary>
    protected internal SBHTTPSClient.TElHTTPSClient FHttpClient; // Underlying http transport

    /// <summary>
    /// Owned by the storage: created lazily by CheckTransport when the client has no output stream,
    /// and freed by SetHttpClient, CloseSession and Destroy. ParseServerResponse and both
    /// authorization methods read response bodies directly from this buffer.
    /// </summary>
    protected internal MemoryStream FHttpOutput; // Temporary output stream used to receive responses.

    /// <summary>
    /// Exists only during an authorization exchange. StartAuthorization frees any earlier instance
    /// on entry and keeps the new one only when it returns a URL; CompleteAuthorization refuses to
    /// run while this is null and frees it once tokens are stored.
    /// </summary>
    protected internal SBOAuth2.TElOAuth2Client FOAuth; // OAuth 2.0 transport

    /// <summary>
    /// The three proxy fields are shared by every transfer, so one storage instance tracks progress
    /// for one upload or download at a time; ChunkedUpload, FullUpload and DSRawReadBlock reset
    /// them before each transfer and the HandleProxyAfter handlers advance them.
    /// </summary>
    protected internal long FProxyProcessed; // Used while uploading/downlaoding data to create a proxy stream which would report progress.

    protected internal long FProxyTotal; // Used while uploading/downlaoding data to create a proxy stream which would report progress.

    protected internal SBDataStorage.TSBDataStorageProgressFunc FProxyProgressFunc; // Used while uploading/downlaoding data to create a proxy stream which would report progress.

    /// <summary>
    /// Read only by CreateOAuthClient, so a change takes effect at the next StartAuthorization and
    /// does not affect a token that already exists.
    /// </summary>
    protected internal bool FReadOnly; // If set, read-only scopes are requested in OAuth 2.

    protected internal string FRedirectUrl; // OAuth 2-related configuration option

    /// <summary>
    /// When set before StartAuthorization, a silent refresh is tried instead of returning an
    /// authorization URL. A refresh reply carrying a new refresh token replaces this value, an
    /// invalid_grant reply clears it, and CloseSession leaves it in place so a later session can
    /// reuse it.
    /// </summary>
    protected internal string FRefreshToken; // OAuth 2-related configuration option

    /// <summary>
    /// Read by RefreshDrives only, and consulted for company drives only when the user-drive pass
    /// found no business drive; oduNone skips this pass entirely.
    /// </summary>
    protected internal TSBOneDriveDrivesUsage FUseCompanyDrives; // Specifies whether dta storage should attempt to detect company drives

    /// <summary>
    /// Besides controlling the group pass in RefreshDrives, any value other than oduNone makes
    /// CreateOAuthClient request the extra directory read scope used to list the user's group
    /// memberships, so it has to be chosen before authorization.
    /// </summary>
    protected internal TSBOneDriveDrivesUsage FUseGroupsDrives; // Specifies whether dta storage should attempt to detect groups drives

    /// <summary>
    /// Defaults to oduDefault in the constructor, so RefreshDrives loads only the user's default
    /// drive unless another mode is chosen; the user pass runs first and its default drive ID
    /// becomes the preferred default drive.
    /// </summary>
    protected internal TSBOneDriveDrivesUsage FUseUserDrives; // Specifies whether dta storage should attempt to detect personal user drives

    // Implementation

    protected internal TElOneDriveDataStorageObject AcquireObject(TElOneDriveFolder Parent, string Name)
    {
      // Looks up a child of Parent by name with one GET and turns the returned item JSON into a
      // folder or file object owned by the caller. Parent must not be null, because its drive and
      // item IDs build the request URL. Returns null when the JSON has neither a folder, root nor
      // file facet; a failed Load frees the new object before the error is rethrown.
      TElOneDriveDataStorageObject result = null;
      SBJSON.TElJsonObject idata = null;
      object robj = null;
      string path = null;
      string s = null;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Parent != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "AcquireObject", "Parent DriveID: " + Parent.DriveID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "AcquireObject", "Parent ID: " + Parent.ID);
            }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "AcquireObject", "Name: " + Name);
        }

      result = null;

      // Turns the name into a path suffix relative to the parent: a.txt becomes :/a.txt, and
      // /a.txt also becomes :/a.txt, so a leading slash is never doubled. DriveItemComposeUrl then
      // appends this suffix to the parent's item address.
      if (SBStrUtils.__Global.StringStartsWith(Name, "/"))
        path = ":" + Name;
      else
        path = ":/" + Name;

      s = DriveItemComposeUrl(Parent.DriveID, Parent.ID, path);
      SBUtils.__Global.ReleaseString(ref path);
      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);
      // The server must answer 200 with a non-empty JSON body; any other status raises
      // EElOneDriveServerError before the try block, so the freeing in the finally block below
      // covers only a successfully parsed response.
      idata = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      try
        {
          DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);

          SBUtils.__Global.ReleaseString(ref s);
          // The object gets the parent's drive ID, not one read from the JSON, so a child always
          // carries the drive its parent was acquired from.
          result = CreateDataObject(Parent.DriveID, idata);

          if (result != null)
            try
              {
                result.Load(idata, false);
              }
            catch (Exception)
              {
                robj = result;

                SBUtils.__Global.FreeAndNil(ref robj);
                result = (TElOneDriveDataStorageObject)robj;

                throw;
              }
        }
      finally
        {
          // The response JSON is freed whether loading succeeded or not, so Load has to copy
          // whatever it needs out of idata.
          robj = idata;
          SBUtils.__Global.FreeAndNil(ref robj);
          idata = (SBJSON.TElJsonObject)robj;
        }
      return result;
    }

    /// <summary>
    /// Resolves an item by ID, or by a path starting with a slash, on the default drive. The
    /// default drive's ID is captured here, before DSAcquireObject runs, so the created object
    /// carries that drive ID; with no default drive an empty ID is passed and the request goes to
    /// the user's own drive. The parameter object is freed in every case.
    /// </summary>
    public TElOneDriveDataStorageObject AcquireObject(string ObjectIDorPath)
    {
      TElOneDriveDataStorageObject result = null;
      SBOneDriveParams.TElOneDriveAcquireParams even = null;
      string defdrvid = null;

      if (this.FDefaultDrive == null) defdrvid = SBStrUtils.__Global.EmptyString; else defdrvid = this.FDefaultDrive.ID;
      even = new SBOneDriveParams.TElOneDriveAcquireParams(defdrvid, ObjectIDorPath);
			try
			{
        result = this.DSAcquireObject(even) as TElOneDriveDataStorageObject;
      }
			finally
			{
        object t = even;
        SBUtils.__Global.FreeAndNil(ref t);
        even = (SBOneDriveParams.TElOneDriveAcquireParams)t;
      }

      return result;
    }

    /// <summary>
    /// Same as the single-argument overload, but against an explicit drive. An empty DriveID makes
    /// DSAcquireObject use the default drive's ID for the URL, while the resulting object keeps the
    /// empty drive ID.
    /// </summary>
    public TElOneDriveDataStorageObject AcquireObject(string DriveID, string ObjectIDorPath)
    {
      TElOneDriveDataStorageObject result = null;
      SBOneDriveParams.TElOneDriveAcquireParams even = null;

      even = new SBOneDriveParams.TElOneDriveAcquireParams(DriveID, ObjectIDorPath);
			try
			{
        result = this.DSAcquireObject(even) as TElOneDriveDataStorageObject;
      }
			finally
			{
        object t = even;
        SBUtils.__Global.FreeAndNil(ref t);
        even = (SBOneDriveParams.TElOneDriveAcquireParams)t;
      }

      return result;
    }

    /// <summary>
    /// Abandons a resumable upload by sending a DELETE to the session URL, which must return 204.
    /// EElOneDriveServerError is swallowed, and the stored session URL is then cleared so the next
    /// write starts a new session. Exceptions of any other type propagate before the clearing line
    /// and leave the URL in place.
    /// </summary>
    protected internal void CancelUpload(TElOneDriveFile Obj)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Obj != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CancelUpload", "Obj DriveID: " + Obj.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CancelUpload", "Obj ID: " + Obj.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CancelUpload", "Obj FUploadSessionUrl: " + Obj.FUploadSessionUrl);
        }

      try
      {
        PerformDelete(Obj.FUploadSessionUrl, (int)SBHTTPSConstants.TSBHttpStatusCode.scNoContent);
      }
      catch (EElOneDriveServerError)
      {
      }
      SBUtils.__Global.ReleaseString(ref Obj.FUploadSessionUrl);
    }

    /// <summary>
    /// Renews an expired access token before a request goes out. Nothing happens when no expiry is
    /// known or the expiry is still ahead. Otherwise the token is cleared so StartAuthorization
    /// cannot take its early return; StartAuthorization closes the session, renews with the refresh
    /// token, reloads the drives, and must come back with an empty string. A returned URL means
    /// user interaction is needed and is reported as an error.
    /// </summary>
    protected internal void CheckAccessToken()
    {
      if (
        !SBDateUtils.__Global.IsEmptyDateTime(FAccessTokenExpiresAt)
        &&
        SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeUtcNow(), FAccessTokenExpiresAt)
        )
      {
        // Without a refresh token there is no silent way to renew, so the caller gets an error
        // that names the expiry time rather than a request failing later with an authorization
        // status.
        if (SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
          throw new EElOneDriveDataStorageError(129085,
            "No refresh token available to renew the access token as it has expired at {0}",
              SBDateUtils.__Global.DateTimeToString(FAccessTokenExpiresAt));

        SBUtils.__Global.ReleaseString(ref FAccessToken);
        // This does not recurse: CloseSession inside StartAuthorization resets the expiry to
        // empty, the token POST bypasses the Perform helpers, and RefreshDrives' GETs run only
        // after the new expiry has been stored.
        string s = StartAuthorization();

        if (!SBStrUtils.__Global.StringIsEmpty(s))
          throw new EElOneDriveDataStorageError(129085,
            "Failed to refresh the access token as it has expired at {0}",
              SBDateUtils.__Global.DateTimeToString( FAccessTokenExpiresAt));

        SBUtils.__Global.ReleaseString(ref s);
      }
    }

    protected internal void CheckODataContext(SBJSON.TElJsonObject Data, string ExpectedContext)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CheckODataContext", "Data: " + Data.Text);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CheckODataContext", "ExpectedContext: " + ExpectedContext);
        }

      string s = Data.GetStringValue("@odata.context");

      if (
        !SBStrUtils.__Global.StringIsEmpty(s)
        &&
        !SBStrUtils.__Global.StringEquals(s, ExpectedContext, true)
        )
        throw new EElOneDriveDataStorageError(129069, "Invalid context specified for the object: {0} (expected: {1})", 
          s, ExpectedContext);
    }

    protected internal bool CheckODataType(SBJSON.TElJsonObject Data, string ExpectedType)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CheckODataType", "Data: " + Data.Text);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CheckODataType", "ExpectedType: " + ExpectedType);
        }

      string s = Data.GetStringValue("@odata.type");
      bool result = SBStrUtils.__Global.StringEquals(s, ExpectedType, true);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CheckODataType", "Result: " + SBUtils.__Global.SBBoolToStr(result));
      return result;
    }

    /// <summary>
    /// Prepares the HTTPS client for the next request. A client without an output stream gets the
    /// storage's own buffer, created on first use; when that buffer is already attached it is
    /// emptied, so ParseServerResponse sees only the coming reply. An output stream assigned by
    /// other code, such as the caller's stream that DSRawReadBlock attaches after this call, is
    /// left untouched.
    /// </summary>
    protected internal void CheckTransport()
    {
      if (FHttpClient == null)
        throw new EElOneDriveDataStorageError(129039, "The property TElOneDriveDataStorage.HTTPClient does not point to a transport component");

      if (FHttpClient.OutputStream == null)
        {
          if (FHttpOutput == null) FHttpOutput = new MemoryStream();
          FHttpClient.OutputStream = FHttpOutput;
        }
      else if (FHttpClient.OutputStream == FHttpOutput) SBStreams.__Global.StreamClear(FHttpOutput);
    }

    /// <summary>
    /// Uploads Total bytes of Data through a resumable session, starting at offset Uploaded. When
    /// Obj has no session URL, a session is created by a POST to createUploadSession under the
    /// file's parent; otherwise Data is repositioned to the resume offset. The chunk PUTs are sent
    /// with OAuth2 switched off. Then the final reply is loaded into Obj and the session URL
    /// cleared. Any failure other than a user stop keeps the session URL so a later write can
    /// resume.
    /// </summary>
    protected internal void ChunkedUpload(TElOneDriveFile Obj, Stream Data, long Uploaded, long Total,
      SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      SBJSON.TElJsonObject ri = null;
      object rc = null;
      string s = null;
      string url = null;
      int status = 0;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Obj != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Obj DriveID: " + Obj.DriveID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Obj ID: " + Obj.ID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Obj FUploadSessionUrl: " + Obj.FUploadSessionUrl);
            }
          if (Data != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Data:");
              SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", Data);
            }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Uploaded: " + SBStrUtils.__Global.IntToStr(Uploaded));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ChunkedUpload", "Total: " + SBStrUtils.__Global.IntToStr(Total));
        }

      if (SBStrUtils.__Global.StringIsEmpty(Obj.FUploadSessionUrl))
        {
          // Builds the suffix from the file name, so report.bin gives
          // :/report.bin:/createUploadSession, which DriveItemComposeUrl appends to the parent
          // item's address.
          s = string.Format(":/{0}:/createUploadSession", Obj.Name);
          url = DriveItemComposeUrl(Obj.DriveID, Obj.ParentID, s);
          SBUtils.__Global.ReleaseString(ref s);
          // The POST has no body, so PerformPost sends Content-Length: 0; it requires a 200 reply
          // with JSON, whose uploadUrl becomes the target of every chunk PUT below.
          ri = PerformPost(url, null, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);

          try
          {
            SBUtils.__Global.ReleaseString(ref url);
            Obj.FUploadSessionUrl = ri.GetStringValue("uploadUrl");
          }
          finally
          {
            rc = ri;
            SBUtils.__Global.FreeAndNil(ref rc);
            ri = (SBJSON.TElJsonObject)rc;
          }
        }
      else SBStreams.__Global.SetStreamPosition(Data, Uploaded);

      // The progress counters start at the resume point, so a resumed 10,000,000-byte upload
      // restarting at 6,553,600 reports progress from 6,553,600 rather than from zero.
      FProxyProcessed = Uploaded;
      FProxyTotal = Total;
      bool last = false;

      try
      {
        // Chunk PUTs go to the session URL without the bearer token: OAuth2 is turned off and the
        // password cleared here, and the inner finally block restores both, so later requests
        // authenticate again even when a chunk fails.
        FHttpClient.UseOAuth2 = false;
        FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;

        try
        {
          do
            {
              long totalreq;
              // Each pass sends a full chunk until the remainder fits. With Total 10,000,000 and
              // the default chunk of 3,276,800 the ranges are 0-3,276,799, 3,276,800-6,553,599 and
              // 6,553,600-9,830,399, then the last pass sends the remaining 169,600 bytes as
              // 9,830,400-9,999,999. A remainder exactly equal to the chunk size is also treated
              // as the last chunk.
              if (Total - Uploaded > FChunkedUploadChunkSize)
                totalreq = FChunkedUploadChunkSize;
              else
              {
                totalreq = Total - Uploaded;
                last = true;
              }

              // Called for every chunk so the shared reply buffer is emptied before each PUT;
              // after the loop it holds only the final chunk's reply, which ParseServerResponse
              // reads.
              CheckTransport();
              // The Content-Range end is inclusive, hence the minus one; the full size tells the
              // server the length of the complete file.
              FHttpClient.RequestParameters.ContentRangeStart = Uploaded;
              FHttpClient.RequestParameters.ContentRangeEnd = Uploaded + totalreq - 1;
              FHttpClient.RequestParameters.ContentRangeFullSize = Total;
              
              // The proxy exposes only totalreq bytes of Data starting at Uploaded, and its
              // after-read hook reports progress through ProgressFunc; it is freed after every
              // chunk.
              TElProxyStream streamproxy = CreateProxyStream(Data, Uploaded, totalreq, true, ProgressFunc);

              try
                {
                  status = FHttpClient.Put(Obj.FUploadSessionUrl, streamproxy, false);
                  // Intermediate chunks are answered with 202 and the last with 200 or 201; any
                  // other status stops the upload with an error naming the failing offset, and the
                  // session URL is kept for a later resume.
                  if ((status != (int)TSBHttpStatusCode.scAccepted) && (status != (int)TSBHttpStatusCode.scOK) && (status != (int)TSBHttpStatusCode.scCreated))
                    throw new EElOneDriveDataStorageError(129075, status, "Failed to upload a chunk at offset {0}", (int)Uploaded);

                  Uploaded = Uploaded + totalreq;
                }
              finally
              {
                  rc = streamproxy;
                  SBUtils.__Global.FreeAndNil(ref rc);
                  streamproxy = (TElProxyStream)rc;
              }
            }
          while (!last);

          // At this point we expect "status" = 201 or 200 but a flawed server may still return "202 Accepted" response.

          ri = ParseServerResponse(true);
          // The session has finished, so its URL is dropped before Load; a later write of this
          // object then skips ResumeUpload.
          SBUtils.__Global.ReleaseString(ref Obj.FUploadSessionUrl);
          Obj.Load(ri, true);
        }
        finally
        {
          FHttpClient.RequestParameters.Password = FAccessToken;
          FHttpClient.UseOAuth2 = true;
        }
      }
      catch (EElOneDriveDataStorageError err)
      {
        // 129042 is the code ReportProgress raises when the progress callback asks to stop. Only
        // then is the session abandoned: the URL is cleared before the DELETE, so even if the
        // DELETE fails the object no longer points at the cancelled session. Every other error
        // keeps the URL for ResumeUpload.
        if (err.ErrorCode == 129042)
        {
          url = Obj.FUploadSessionUrl;
          Obj.FUploadSessionUrl = SBStrUtils.__Global.EmptyString;
          PerformDelete(url, (int)SBHTTPSConstants.TSBHttpStatusCode.scNoContent);
        }

        throw;
      }
    }

    /// <summary>
    /// Empties the drive list and frees every drive object in it. FDefaultDrive is cleared first
    /// because it points into this list. Each slot is set to nil before its drive is freed so the
    /// list never holds a freed object, and the list is cleared at the end.
    /// </summary>
    protected internal void ClearDrives()
    {
      FDefaultDrive = null;

      int upper = FDrives.Count - 1;
      int idx = 0;
      if (idx <= upper)
      {
        upper++;
        do
        {
          TElOneDriveDrive drv = FDrives.get_Objects(idx) as TElOneDriveDrive;
          FDrives.set_Objects(idx, null);

          object t = drv;
          SBUtils.__Global.FreeAndNil(ref t);
          drv = (TElOneDriveDrive)t;
          idx++;
        }
        while (idx != upper);
      }

      FDrives.Clear();
    }

    /// <summary>
    /// Starts a server-side copy of Obj into Destination, optionally under NewName, through the
    /// base class's DSCopyObject with copy parameters. A null Destination passes empty drive and
    /// folder IDs. No security handler or progress callback is used, and the copy parameters are
    /// freed whatever happens.
    /// </summary>
    protected internal void CopyObject(TElOneDriveDataStorageObject Obj, TElOneDriveFolder Destination, string NewName)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Obj != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Obj DriveID: " + Obj.DriveID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Obj ID: " + Obj.ID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Obj Description: " + Obj.Description);
            }
          if (Destination != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Destination DriveID: " + Destination.DriveID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Destination ID: " + Destination.ID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "Destination Description: " + Destination.Description);
            }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CopyObject", "NewName: " + NewName);
        }

      SBOneDriveParams.TElOneDriveCopyParams destparams;

      if (Destination == null) destparams = new SBOneDriveParams.TElOneDriveCopyParams(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, NewName); else destparams = new SBOneDriveParams.TElOneDriveCopyParams(Destination.DriveID, Destination.ID, NewName);

      try
        {
          TElCustomDataStorageSecurityHandler tempHandler = null;
          this.DSCopyObject(Obj, destparams, ref tempHandler, null);
        }
      finally
        {
          object t = destparams;
          SBUtils.__Global.FreeAndNil(ref t);
          destparams = (SBOneDriveParams.TElOneDriveCopyParams)t;
        }
    }

    /// <summary>
    /// Picks the object class from the facets in a drive item JSON: an item with a folder or root
    /// facet becomes a TElOneDriveFolder, one with a file facet a TElOneDriveFile, and anything
    /// else, or a null Data, gives null. Only the object is created here; callers load the JSON
    /// into it and own it.
    /// </summary>
    protected internal TElOneDriveDataStorageObject CreateDataObject(string DriveId, SBJSON.TElJsonObject Data)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateDataObject", "DriveId: " + DriveId);
        if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateDataObject", "Data: " + Data.Text);
      }

      TElOneDriveDataStorageObject result = null;

      if (Data == null) return result;

      if (
        (Data.GetObjectIfExists("folder") != null)
        ||
        (Data.GetObjectIfExists("root") != null)
        )
         result = new TElOneDriveFolder(this, DriveId);
      else if (Data.GetObjectIfExists("file") != null) result = new TElOneDriveFile(this, DriveId);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateDataObject", "Result DriveID: " + result.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateDataObject", "Result ID: " + result.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateDataObject", "Result Description: " + result.Description);
        }
      return result;
    }

    /// <summary>
    /// Builds a new OAuth 2 client for the authorization code grant against the common sign-in
    /// endpoints. An empty RedirectURL selects the out-of-band redirect value, and with that
    /// redirect no client secret is sent. Scopes are files.read.all or files.readwrite.all
    /// depending on ReadOnly, plus offline_access so a refresh token is issued, plus
    /// directory.read.all whenever group drives are in use. Parameters go in the request body, not
    /// the URL.
    /// </summary>
    protected internal TElOAuth2Client CreateOAuthClient()
    {
	    TElOAuth2Client result = new TElOAuth2Client();
      result.AuthURL = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
      result.ClientID = FClientId;
      result.ClientSecret = FClientSecret;
      result.GrantType = SBOAuth2.TSBOAuth2GrantType.oauthAuthorizationCode;
      if (SBStrUtils.__Global.StringIsEmpty(FRedirectUrl)) result.RedirectURL = "urn:ietf:wg:oauth:2.0:oob"; else result.RedirectURL = FRedirectUrl;
      if (SBStrUtils.__Global.StringEquals(result.RedirectURL, "urn:ietf:wg:oauth:2.0:oob", true))
        result.ClientSecret = SBStrUtils.__Global.EmptyString;
      if (FUseGroupsDrives == TSBOneDriveDrivesUsage.oduNone)
        {
          if (FReadOnly) result.Scope = "files.read.all offline_access"; else result.Scope = "files.readwrite.all offline_access";
        }
      else if (FReadOnly) result.Scope = "files.read.all offline_access directory.read.all"; else result.Scope = "files.readwrite.all offline_access directory.read.all";
      result.TokenURL = "https://login.microsoftonline.com/common/oauth2/v2.0/token";
      result.UseURLParams = false;
      return result;
    }

    /// <summary>
    /// Creates an empty file named Name under Parent, or under the root of the user's drive when
    /// Parent is null, and returns it. It passes an empty memory stream and a null object to
    /// DSWriteObject; the null-object branch of DSRawWriteObject is what issues the PUT and stores
    /// a created file in the write parameters, which is read back here with GetCreatedObject.
    /// </summary>
    protected internal TElOneDriveFile CreateObject(TElOneDriveFolder Parent, string Name, SBDataStorage.TElCustomDataStorageSecurityHandler Handler)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Parent != null)
          {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent DriveID: " + Parent.DriveID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent ID: " + Parent.ID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent Description: " + Parent.Description);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent ChildCount: " + SBStrUtils.__Global.IntToStr(Parent.ChildCount));
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent Root: " + SBUtils.__Global.SBBoolToStr(Parent.Root));
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Parent Special: " + SBUtils.__Global.SBBoolToStr(Parent.Special));
          }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Name: " + Name);
          if (Handler != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Handler OID:");
              SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", Handler.GetOID(), 0, (Handler.GetOID() != null)?Handler.GetOID().Length:0);
            }
        }

      TElOneDriveFile result = null;
      // An empty name is rejected before any request, because the upload address is built from it.
      if (SBStrUtils.__Global.StringIsEmpty(Name)) throw new EElOneDriveDataStorageError(129030, "Bad parameters");
      SBOneDriveParams.TElOneDriveWriteParams even = null;

      if (Parent == null) even = new SBOneDriveParams.TElOneDriveWriteParams(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Name, true);
      else even = new SBOneDriveParams.TElOneDriveWriteParams(Parent.DriveID, Parent.ID, Name, true);

      Stream tempStream = new MemoryStream();
      try
        {
          // result is still null here, and a null object is what selects the creation branch of
          // DSRawWriteObject rather than an overwrite of an existing file.
          DSWriteObject(tempStream, 0, result, even, Handler);
          result = even.GetCreatedObject();
        }
      finally
        {
          object t = tempStream;
          SBUtils.__Global.FreeAndNil(ref t);
          tempStream = (Stream)t;

          t = even;
          SBUtils.__Global.FreeAndNil(ref t);
          even = (SBOneDriveParams.TElOneDriveWriteParams)t;
        }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Result DriveID: " + result.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Result ID: " + result.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "CreateObject", "Result Description: " + result.Description);
        }

      return result;
    }

    /// <summary>
    /// Wraps BaseStream so that only TotalBytes starting at StartOffset are seen, hooking
    /// HandleProxyAfterRead for uploads or HandleProxyAfterWrite for downloads. ProgressFunc goes
    /// into the shared field those handlers read, so creating a second proxy while one is in use
    /// redirects the first one's progress. The caller owns and frees the proxy.
    /// </summary>
    protected internal SBDataStorageUtils.TElProxyStream CreateProxyStream(Stream BaseStream, long StartOffset, long TotalBytes,
      bool UploadMode, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      TElProxyStream result = new SBDataStorageUtils.TElProxyStream(BaseStream, StartOffset, TotalBytes, true);
      if (UploadMode) result.OnAfterRead += HandleProxyAfterRead;
      else result.OnAfterWrite += HandleProxyAfterWrite;
      FProxyProgressFunc = ProgressFunc;
      return result;
    }

    /// <summary>
    /// Looks a drive up by ID in the current drive list, whose strings are drive IDs. An empty or
    /// unknown ID returns null. No request is made, so only drives loaded by the last RefreshDrives
    /// are found.
    /// </summary>
    protected internal TElOneDriveDrive FindDrive(string DriveId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FindDrive", "DriveId: " + DriveId);

      TElOneDriveDrive result = null;

      if (SBStrUtils.__Global.StringIsEmpty(DriveId)) return result;
      int drvidx = FDrives.IndexOf(DriveId);
      if (drvidx < 0) return result;
      result = FDrives.get_Objects(drvidx) as TElOneDriveDrive;
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FindDrive", "Result ID: " + result.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FindDrive", "Result Name: " + result.Name);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FindDrive", "Result Description: " + result.Description);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FindDrive", "Result DriveType: " + SBStrUtils.__Global.IntToStr((int)result.DriveType));
        }
      return result;
    }

    /// <summary>
    /// Uploads Data in one PUT to the existing file's content address and reloads Obj from the
    /// metadata the server returns. Progress is counted against the full stream size through the
    /// read hook of a proxy stream. The proxy and URL are released in the outer finally block even
    /// when the PUT fails.
    /// </summary>
    protected internal void FullUpload(TElOneDriveFile Obj, Stream Data, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Obj != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FullUpload", "Result DriveID: " + Obj.DriveID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FullUpload", "Result ID: " + Obj.ID);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FullUpload", "Result Description: " + Obj.Description);
            }
          if (Data != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FullUpload", "Data:");
              SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "FullUpload", Data);
            }
        }

      // The totals are set before the PUT: with a 3,000,000-byte stream the callback sees Total
      // 3,000,000 and a processed count that grows as the HTTP client reads the proxy.
      FProxyTotal = SBStreams.__Global.StreamSize(Data);
      FProxyProcessed = 0;
      FProxyProgressFunc = ProgressFunc;

      string s = DriveItemComposeUrl(Obj.DriveID, Obj.ID, "/content");
      TElProxyStream proxy = new SBDataStorageUtils.TElProxyStream(Data);
      SBJSON.TElJsonObject ri;

      try
      {
        proxy.OnAfterRead += HandleProxyAfterRead;
        ri = PerformPut(s, proxy, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);

        try
        {
          Obj.Load(ri, true);
        }
        finally
        {
          object t = ri;
          SBUtils.__Global.FreeAndNil(ref t);
          ri = (SBJSON.TElJsonObject)t;
        }
      }
      finally
      {
        object t2 = proxy;
        SBUtils.__Global.FreeAndNil(ref t2);
        proxy = (TElProxyStream)t2;
        SBUtils.__Global.ReleaseString(ref s);
      }
    }

    // Frees those drives in NewList that are not present in TElOneDriveDataStorage.FDrives.
    protected internal void FreeNewDrives(TElStringList NewList)
    {
      // A null or empty list is a no-op. A drive is freed only when its ID is absent from FDrives;
      // entries whose IDs FDrives still lists are left alone. Each freed entry is set to nil in
      // NewList, so NewList keeps no reference to a freed drive.
      if (NewList == null || NewList.Count == 0) return;

      int upper = NewList.Count - 1;
      int idx = 0;
      if (idx <= upper)
      {
        upper++;
        do
        {
          TElOneDriveDrive obj = NewList.get_Objects(idx) as TElOneDriveDrive;
          if (FDrives.IndexOf(obj.ID) < 0)
            {
              NewList.set_Objects(idx, null);
              object t = obj;
              SBUtils.__Global.FreeAndNil(ref t);
              obj = (TElOneDriveDrive)t;
            }

          idx++;
        }
        while (idx != upper);
      }
    }

    protected internal int GetDriveCount()
    {
      return FDrives.Count;
    }

    /// <summary>
    /// Index follows the order in which RefreshDrives added drives: user drives first, then company
    /// drives, then group drives.
    /// </summary>
    public TElOneDriveDrive GetDrive(int Index)
    {
      return FDrives.get_Objects(Index) as TElOneDriveDrive;
    }

    /// <summary>
    /// Upload progress hook: the callback receives the count processed before this read, and the
    /// read's Count is added afterwards. Three reads of 1,000 bytes report 0, 1,000 and 2,000 as
    /// dsoWrite progress. ReportProgress raises the stop error if the callback asks to cancel.
    /// </summary>
    protected internal void HandleProxyAfterRead(object Sender, long Count)
    {
      ReportProgress(FProxyProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoWrite, FProxyTotal, FProxyProcessed);
      FProxyProcessed += Count;
    }

    /// <summary>
    /// Download progress hook. A total of -1 means the size was unknown when the transfer started,
    /// as in DSRawReadObject; on the first write the total is taken from the reply's
    /// Content-Length, and if nothing has been counted yet a 0-of-total report goes out first. Each
    /// write then adds Count and reports the running figure as dsoRead progress.
    /// </summary>
    protected internal void HandleProxyAfterWrite(object Sender, long Count)
    {
      if (FProxyTotal == -1)
        {
          FProxyTotal = FHttpClient.ContentLength;
          if (FProxyProcessed == 0)
            ReportProgress(FProxyProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, FProxyTotal, 0);
        }

      FProxyProcessed += Count;
      ReportProgress(FProxyProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, FProxyTotal, FProxyProcessed);
    }

    /// <summary>
    /// Only a root folder can be retained, and only while drives are loaded; for such a folder the
    /// answer comes from the drive it belongs to. DSReleaseObject relies on this to keep those
    /// folders alive when callers release them.
    /// </summary>
    protected internal bool IsRetainedFolder(TElOneDriveFolder Folder)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Folder != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder DriveID: " + Folder.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder ID: " + Folder.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder Description: " + Folder.Description);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder ChildCount: " + SBStrUtils.__Global.IntToStr(Folder.ChildCount));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder Root: " + SBUtils.__Global.SBBoolToStr(Folder.Root));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Folder Special: " +  SBUtils.__Global.SBBoolToStr(Folder.Special));
        }

      bool result = false;
      if (
        (Folder == null) || !Folder.FRoot || (FDrives.Count == 0) 
        )
        return result;

      TElOneDriveDrive drv = Folder.Drive;
      if (drv != null) result = drv.IsRetainedlFolder(Folder);
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "IsRetainedFolder", "Result: " + SBUtils.__Global.SBBoolToStr(result));
      return result;
    }

    // Lists all the objects in a folder identified by a Folder object.
    // If the Folder object is nil, the contents of the storage itself is listed.
    protected internal void ListAll(TElOneDriveFolder Folder, SBDataStorage.TElDataStorageObjectList Objects)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Folder != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder DriveID: " + Folder.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder ID: " + Folder.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder Description: " + Folder.Description);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder ChildCount: " + SBStrUtils.__Global.IntToStr(Folder.ChildCount));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder Root: " + SBUtils.__Global.SBBoolToStr(Folder.Root));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Folder Special: " + SBUtils.__Global.SBBoolToStr(Folder.Special));
        }

      // A null folder is delegated to the base class's List; otherwise the folder's drive and item
      // IDs go to DSList with no filter, which collects every child across all result pages.
      if (Folder == null) List(Objects);
      else
        {
          SBOneDriveParams.TElOneDriveListParams even = new SBOneDriveParams.TElOneDriveListParams(Folder.DriveID, Folder.ID, SBStrUtils.__Global.EmptyString);

			    try
			    {
            DSList(even, Objects);
          }
			    finally
			    {
            object t = even;
            SBUtils.__Global.FreeAndNil(ref t);
            even = (SBOneDriveParams.TElOneDriveListParams)t;
          }
        }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Objects != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Objects:");

          int upper = Objects.Count - 1;
          int i = 0;
          if (i <= upper)
          {
            upper++;
            do
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Name: " + Objects[i].Name);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "Secured: " + SBUtils.__Global.SBBoolToStr(Objects[i].Secured));
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListAll", "RawSize: " + SBStrUtils.__Global.IntToStr(Objects[i].RawSize));
              i++;
            }
            while (i != upper);
          }
        }
    }

    // Lists all the folders in a folder identified by a Folder object.
    // If the Folder object is nil, the contents of the storage itself is listed.
    protected internal void ListFolders(TElOneDriveFolder Folder, SBDataStorage.TElDataStorageObjectList Objects)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Folder != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder DriveID: " + Folder.DriveID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder ID: " + Folder.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder Description: " + Folder.Description);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder ChildCount: " + SBStrUtils.__Global.IntToStr(Folder.ChildCount));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder Root: " + SBUtils.__Global.SBBoolToStr(Folder.Root));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Folder Special: " + SBUtils.__Global.SBBoolToStr(Folder.Special));
        }

      if (Folder == null) List(Objects);
      else
        {
          // The OData filter folder ne null limits the listing to children that carry a folder
          // facet; DSList URL-encodes it and appends it as the query.
          SBOneDriveParams.TElOneDriveListParams even = new SBOneDriveParams.TElOneDriveListParams(Folder.DriveID, Folder.ID, "folder ne null");

			    try
			    {
            DSList(even, Objects);
          }
			    finally
			    {
            object t = even;
            SBUtils.__Global.FreeAndNil(ref t);
            even = (SBOneDriveParams.TElOneDriveListParams)t;
          }
        }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (Objects != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Objects:");

          int upper = Objects.Count - 1;
          int i = 0;
          if (i <= upper)
          {
            upper++;

            do
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Name: " + Objects[i].Name);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "Secured: " + SBUtils.__Global.SBBoolToStr(Objects[i].Secured));
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ListFolders", "RawSize: " + SBStrUtils.__Global.IntToStr(Objects[i].RawSize));
              i++;
            }
            while (i != upper);
          }
        }
    }

    // Creates or updates TElOneDriveDrive object using data retrieved from server. 
    // Data is expected to contain a JSON object known as "drive resource". A newly created object is added to the Drives list with ownership.
    protected internal TElOneDriveDrive LoadDrive(SBJSON.TElJsonObject Data, bool RemoveFromList)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "Data: " + Data.Text);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "RemoveFromList: " + SBUtils.__Global.SBBoolToStr(RemoveFromList));
        }

      // The drive's id from the JSON is the key. A new ID creates a drive object, loads it and
      // adds it to FDrives under that ID; if Load fails the object is freed and the error
      // rethrown, so nothing half-loaded is listed. A known ID reloads the existing object in
      // place, keeping outside references valid, and with RemoveFromList its slot in FDrives is
      // set to nil while the key stays, handing the object to the list the caller is building.
      int pos = FDrives.IndexOf(Data.GetStringValue("id"));
      TElOneDriveDrive result;

      if (pos < 0)
        {
          result = new TElOneDriveDrive(this);

          try
          {
            result.Load(Data, false);
            FDrives.AddObject(result.ID, result);
          }
          catch (Exception)
          {
            object t = result;
            SBUtils.__Global.FreeAndNil(ref t);
            result = (TElOneDriveDrive)t;
            throw;
          }
        }
      else
        {
          result = FDrives.get_Objects(pos) as TElOneDriveDrive;
          result.Load(Data, false);
          if (RemoveFromList) FDrives.set_Objects(pos, null);
        }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "Result ID: " + result.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "Result Name: " + result.Name);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "Result Description: " + result.Description);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrive", "Result DriveType: " + SBStrUtils.__Global.IntToStr((int)result.DriveType));
        }
      return result;
    }

    // Retrieves one or all drives for specified OwnerId and loads them adding to the drive list. List parameter is provided to track drives that were removed from the server and liberate memory.
    // NewDefaultDriveId is updated to ensure the default drive is updated.
    // Returns true if OneDrive Business drive has been detected
    protected internal bool LoadDrives(string OwnerId, TSBOneDriveDrivesUsage UseDrives, bool SkipPersonal, TElStringList List, ref string NewDefaultDriveId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", "OwnerId: " + OwnerId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", "UseDrives: " + SBStrUtils.__Global.IntToStr((int) UseDrives));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", "SkipPersonal: " + SBUtils.__Global.SBBoolToStr(SkipPersonal));
        }

      bool result = false;
      // oduNone loads nothing and reports that no business drive was found.
      if (UseDrives == TSBOneDriveDrivesUsage.oduNone) return result;

      // The owner's default drive is always fetched first; DriveComposeUrlForDefaultDrive handles
      // the owner forms: me, empty for the organisation's drive, or a group ID.
      string s = DriveComposeUrlForDefaultDrive(OwnerId);
      SBJSON.TElJsonObject idata = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);

      try
      {
        SBUtils.__Global.ReleaseString(ref s);
        CheckODataContext(idata, "https://graph.microsoft.com/v1.0/$metadata#drives/$entity");

        // In company and group passes, a personal default drive ends the call at once with true,
        // which makes RefreshDrives skip the later passes; NewDefaultDriveId is not taken from it
        // in that case.
        if (SkipPersonal)
          {
            string st = idata.GetStringValue("driveType");
            result = SBStrUtils.__Global.StringEquals(st, "personal");

            if (result) return result;
          }

        // Only the first pass that reaches this line chooses the default drive ID, so with user
        // drives enabled the user's default drive wins over company and group drives loaded
        // afterwards.
        if (SBStrUtils.__Global.StringIsEmpty(NewDefaultDriveId)) NewDefaultDriveId = idata.GetStringValue("id");

        // oduDefault keeps only the default drive just read. Any other mode frees that JSON and
        // lists every drive of the owner instead, loading the drives from that list response.
        if (UseDrives == TSBOneDriveDrivesUsage.oduDefault)
          {
            TElOneDriveDrive drv = LoadDrive(idata, true);
            List.AddObject(drv.ID, drv);
            // The result turns true as soon as one loaded drive has the business type, which tells
            // RefreshDrives it may skip the company and group passes.
            result = result || (drv.DriveType == TSBOneDriveDriveType.odtBusiness);
          }
        else
          {
            object f = idata;
            SBUtils.__Global.FreeAndNil(ref f);
            idata = (SBJSON.TElJsonObject)f;
            s = DriveComposeUrlForAllDrives(OwnerId);
            idata = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);

            SBUtils.__Global.ReleaseString(ref s);
            CheckODataContext(idata, "https://graph.microsoft.com/v1.0/$metadata#drives");

            SBJSON.TElJsonArray arr = idata.GetArrayIfExists("value");
            // Array entries that are not JSON objects are skipped; each object goes through
            // LoadDrive with RemoveFromList set, so a drive already in FDrives is handed over to
            // List.
            if (!((arr == null) || (arr.Length == 0)))
              {
                int upper = arr.Length - 1;
                int j = 0;
                if (j <= upper)
                {
                  upper++;

                  do
                  {
                    SBJSON.TElJsonObject e2 = arr.GetObjectIfExists(j);
                    if (e2 != null)
                      {
                        TElOneDriveDrive drv = LoadDrive(e2, true);
                        List.AddObject(drv.ID, drv);
                        result = result || (drv.DriveType == TSBOneDriveDriveType.odtBusiness);
                      }
                    j++;
                  }
                  while (j != upper);
                }
              }
          }
        }
      finally
      {
        object f2 = idata;
        SBUtils.__Global.FreeAndNil(ref f2);
        idata = (SBJSON.TElJsonObject)f2;
      }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (List != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", "List:");

              int upper = List.Count - 1;
              int j = 0;
              if (j <= upper)
              {
                upper++;

                do
                {
                  SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", List[j]);
                  j++;
                }
                while (j != upper);
              }
            }

          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadDrives", "NewDefaultDriveId: " + NewDefaultDriveId);
        }

      return result;
    }

    protected internal void LoadItems(string DriveId, SBJSON.TElJsonObject Data, SBDataStorage.TElDataStorageObjectList List)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", "DriveId: " + DriveId);
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", "Data: " + Data.Text);
        }

      // Reads the value array of one children page; a page without it adds nothing. Non-object
      // entries and items that CreateDataObject cannot classify are skipped, and every created
      // object is tagged with DriveId as given, even when it is empty.
      SBJSON.TElJsonArray arr = Data.GetArrayIfExists("value");

      if (arr == null) return;

      int upper = arr.Length - 1;
      int i = 0;
      if (i <= upper)
      {
        upper++;

        do
        {
          SBJSON.TElJsonObject e2 = arr.GetObjectIfExists(i);
          if (e2 == null)
          {
            i++;
            continue;
          }

          TElOneDriveDataStorageObject drv = CreateDataObject(DriveId, e2);

          if (drv != null)
            {
              try
              {
                drv.Load(e2, false);
              }
              catch (Exception ex)
              {
                // A failing Load is passed to the global DefaultExceptionHandler: if it asks for a
                // rethrow, listing stops; otherwise the half-built object is freed and listing
                // continues with the next item.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, this.InternalObjectID))
                  throw;

                object t = drv;
                SBUtils.__Global.FreeAndNil(ref t);
                drv = (TElOneDriveDataStorageObject)t;
                i++;
                continue;
              }

              // Only objects that loaded without error reach the list, and this method does not
              // free them afterwards.
              drv.AddToList(List);
            }

          i++;
        }
        while (i != upper);
      }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (List != null))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", "List:");

          upper = List.Count - 1;
          i = 0;
          if (i <= upper)
          {
            upper++;

            do
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", List[i].Name);
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", SBUtils.__Global.SBBoolToStr(List[i].Secured));
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "LoadItems", SBStrUtils.__Global.IntToStr(List[i].RawSize));
              i++;
            }
            while (i != upper);
          }
        }
    }

    protected internal SBJSON.TElJsonObject ParseServerResponse(bool RaiseOnError)
    {
      // Parses the body held in the storage's buffer into a JSON object that the caller then owns.
      // RaiseOnError chooses between an exception and a null result for three failures: an empty
      // buffer, text that is not valid JSON, and JSON whose top level is not an object. The body
      // is read from FHttpOutput, so this depends on CheckTransport having attached that buffer.
      SBJSON.TElJsonObject result = null;

      byte[] buffer = null;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ParseServerResponse", "RaiseOnError: " + SBUtils.__Global.SBBoolToStr(RaiseOnError));

      result = null;

      if (SBStreams.__Global.StreamSize(FHttpOutput) == 0)
      {
        if (RaiseOnError) throw new EElOneDriveDataStorageError(129069, "Empty server response");
        return result;
      }

      SBJSON.TElJsonEntity idata;

      try
      {
        buffer = SBStreams.__Global.StreamReadAll(FHttpOutput);
        idata = SBJSON.TElJsonEntity.Read(buffer);
        SBUtils.__Global.ReleaseArray(ref buffer);
      }
      catch (Exception e)
      {
        SBUtils.__Global.ReleaseArray(ref buffer);
        if (!RaiseOnError)
          return result;
        // Even in raising mode, exceptions that DefaultExceptionHandler marks for rethrow
        // propagate unchanged; the rest are wrapped in a storage error that includes the parser's
        // message.
        if (SBBaseClasses.__Global.DefaultExceptionHandler(e, this.InternalObjectID))
          throw;

        throw new EElOneDriveDataStorageError(129069, "Invalid server response\r\n" + e.Message);
      }

      // A top-level array or scalar is freed at once; without RaiseOnError the method then returns
      // null.
      if ((idata == null) || !(idata is SBJSON.TElJsonObject))
      {
        object t = idata;
        SBUtils.__Global.FreeAndNil(ref t);
        idata = (SBJSON.TElJsonEntity)t;

        if (RaiseOnError) throw new EElOneDriveDataStorageError(129069, "Invalid server response");
      }

      result = idata as SBJSON.TElJsonObject;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) 
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ParseServerResponse", "Result: " + result.Text);

      return result;
    }

    /// <summary>
    /// Always ends in an exception and always frees Response, which is why it takes the object by
    /// reference and leaves the caller's variable null. A missing response, or one without an error
    /// object, gives a generic invalid-response error; otherwise EElOneDriveServerError carries the
    /// status code and the server's error object.
    /// </summary>
    protected internal void RaiseServerError(int ResponseCode, ref SBJSON.TElJsonObject Response)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "RaiseServerError", "ResponseCode: " + SBStrUtils.__Global.IntToStr(ResponseCode));

      if (Response == null)
        throw new EElOneDriveDataStorageError(129069, "Invalid server response");

      try
      {
        SBJSON.TElJsonEntity err = Response.GetValueIfExists("error");
        if ((err == null) || !(err is SBJSON.TElJsonObject))
          throw new EElOneDriveDataStorageError(129069, "Invalid server response");

        throw new EElOneDriveServerError(129072, ResponseCode, err as SBJSON.TElJsonObject);
      }
      finally
      {
        object t = Response;
        SBUtils.__Global.FreeAndNil(ref t);
        Response = (SBJSON.TElJsonObject)t;
      }
    }

    /// <summary>
    /// Reloads Obj's metadata from the server by its item ID, replacing its cached properties; a
    /// null Obj is ignored. The fetched JSON is freed after Load, whether Load succeeds or fails.
    /// </summary>
    protected internal void RefreshObject(TElOneDriveDataStorageObject Obj)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) 
        if (Obj != null)
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "RefreshObject", "Obj ID: " + Obj.ID);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "RefreshObject", "Obj DriveID: " + Obj.DriveID);
        }
        else SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "RefreshObject", "Obj: NULL");

      if (Obj == null) return;
      SBJSON.TElJsonObject idata = DriveItemGet(Obj.DriveID, Obj.ID);

      try
      {
        Obj.Load(idata, true);
      }
      finally
      {
        object t = idata;
        SBUtils.__Global.FreeAndNil(ref t);
        idata = (SBJSON.TElJsonObject)t;
      }
    }

    /// <summary>
    /// Calls the progress callback, if one is given, and turns its stop flag into error 129042.
    /// ChunkedUpload checks for that exact code to cancel the server-side session, so the two have
    /// to stay in step.
    /// </summary>
    protected internal void ReportProgress(SBDataStorage.TSBDataStorageProgressFunc ProgressFunc,
      SBDataStorage.TSBDataStorageOperation Operation, long Total, long Current)
    {
      if (ProgressFunc != null)
      {
        bool stop = false;
        ProgressFunc(Operation, Total, Current, null, ref stop);
        if (stop) throw new EElOneDriveDataStorageError(129042, "Operation interrupted by user");
      }
    }

    /// <summary>
    /// Works out where an interrupted chunked upload should continue by asking the session URL for
    /// its status. A server error clears the URL and returns 0, so DSRawWriteObject starts over.
    /// Otherwise the lowest start among the nextExpectedRanges entries is returned: 26214400- and
    /// 30000000-30999999 give 26,214,400.
    /// </summary>
    protected internal long ResumeUpload(TElOneDriveFile Obj)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        if (Obj != null)
          {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ResumeUpload", "Obj ID: " +  Obj.ID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ResumeUpload", "Obj DriveID: " +  Obj.DriveID);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ResumeUpload", "Obj FUploadSessionUrl: " +  Obj.FUploadSessionUrl);
          }
        else SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ResumeUpload", "Obj: NULL");

      long result = 0;
      SBJSON.TElJsonObject s;
      try
      {
        s = PerformGet(Obj.FUploadSessionUrl, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      }
      catch (EElOneDriveServerError)
      {
        SBUtils.__Global.ReleaseString(ref Obj.FUploadSessionUrl);
        return result;
      }

      try
      {
        SBJSON.TElJsonArray arr = s.GetArrayIfExists("nextExpectedRanges");
        // A missing or empty range list returns 0 but keeps the session URL, so the chunked upload
        // re-sends from offset 0 into the same session.
        if ((arr == null) || arr.Length == 0)
          {
            return result;
          }

        result = long.MaxValue;

        int upper = arr.Length - 1;
        int i = 0;
        if (i <= upper)
        {
          upper++;

          do
          {
            // Each entry is read as start-end or start-; entries that are empty, have no dash or
            // have a non-numeric start are skipped rather than failing the resume.
            string r = arr.GetStringValue(i, SBStrUtils.__Global.EmptyString);

            if (SBStrUtils.__Global.StringIsEmpty(r))
            {
              i++;
              continue;
            }

            int p = SBStrUtils.__Global.StringIndexOf(r, '-');
            if (p < 0)
            {
              i++;
              continue;
            }
            r = SBStrUtils.__Global.StringSubstring(r, 0, p);
            long q;
            if (!SBStrUtils.__Global.TryStrToInt64(r, out q))
            {
              i++;
              continue;
            }
            SBUtils.__Global.ReleaseString(ref r);

            if (q < result) result = q;
            i++;
          }
          while (i != upper);
        }
      }
      finally
      {
        object t = s;
        SBUtils.__Global.FreeAndNil(ref t);
        s = (SBJSON.TElJsonObject)t;
      }

      // MaxValue means no entry could be parsed; the session is then deleted through CancelUpload,
      // which clears the URL, and the upload restarts from 0.
      if (result == long.MaxValue)
        {
          CancelUpload(Obj);
          result = 0;
          
          if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "ResumeUpload", "Result: " + SBStrUtils.__Global.IntToStr(result));
        }

      return result;
    }

    /// <summary>
    /// Negative values are ignored. Larger values are capped at 62,914,560 and then rounded down to
    /// a multiple of 327,680: 1,000,000 leaves a remainder of 16,960 and becomes 983,040, while
    /// 100,000 rounds to 0 and is raised to 327,680. The cap is exactly 192 units, so it is kept
    /// unchanged.
    /// </summary>
    protected internal void SetChunkedUploadChunkSize(long Value)
    {
      if (Value < 0) return;
      if (Value > 62914560) Value = 62914560;    // 60 MB must be enough for anyone

      long m = Value % 327680;    // OneDrive requires that fragment size is a multiple of 320 KiB
      if (m == 0) FChunkedUploadChunkSize = Value;
      else FChunkedUploadChunkSize = Value - m;

      if (FChunkedUploadChunkSize == 0) FChunkedUploadChunkSize = 327680;     // Special case - cannot be set to 0
    }

    /// <summary>
    /// Negative values are ignored and anything above 4,194,304 is clamped, so 10,000,000 becomes
    /// 4,194,304; 0 is kept and sends every upload of a known non-zero size through ChunkedUpload.
    /// </summary>
    protected internal void SetChunkedUploadThreshold(long Value)
    {
      if (Value < 0) return;
      if (Value > 4194304) FChunkedUploadThreshold = 4194304; else FChunkedUploadThreshold = Value;
    }

    protected internal void SetHttpClient(SBHTTPSClient.TElHTTPSClient Value)
    {
      // Before the client is switched, the internal buffer is detached from the old client if
      // still attached and then freed; the new client gets a fresh buffer from CheckTransport on
      // its first request. Assigning the same client again also drops the buffer.
      if (FHttpClient != null)
        {
          if (FHttpClient.OutputStream == FHttpOutput) FHttpClient.OutputStream = null;
          object t = FHttpOutput;
          SBUtils.__Global.FreeAndNil(ref t);
          FHttpOutput = (MemoryStream)t;
        }
      FHttpClient = Value;
    }

    // performs a GET request and returns the response preprocessed as a JSON object
    // ownership of the returned object is transferred to the caller code
    protected internal SBJSON.TElJsonObject PerformGet(string Url, int ExpectedStatus, bool AllowEmptyResponse)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformGet", "Url: " + Url);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformGet", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformGet", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
        }

      // A status other than ExpectedStatus (0 disables the check) raises EElOneDriveServerError
      // with the status and whatever JSON could be parsed, without requiring an error object. An
      // empty body returns null when AllowEmptyResponse is set and raises otherwise; any other
      // body must parse as a JSON object.
      SBJSON.TElJsonObject result = null;
      // Both checks run before every request, so a token that expired since the last call is
      // renewed before this GET is sent.
      CheckTransport();
      CheckAccessToken();

      FHttpClient.Get(Url);
      if (
        (ExpectedStatus != 0) && (ExpectedStatus != FHttpClient.ServerStatusCode)
        )
      {
        try
        {
          result = ParseServerResponse(false);
          throw new EElOneDriveServerError(129069, FHttpClient.ServerStatusCode, result);
        }
        finally
        {
          object t = result;
          SBUtils.__Global.FreeAndNil(ref t);
          result = (SBJSON.TElJsonObject)t;
        }
      }

      // The size check reads the client's current output stream, which after CheckTransport is
      // normally the internal buffer that ParseServerResponse reads.
      if (SBStreams.__Global.StreamSize(FHttpClient.OutputStream) == 0)
        {
          if (AllowEmptyResponse) return result;
          throw new EElOneDriveDataStorageError(129069, "Empty server response");
        }

      result = ParseServerResponse(true);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) 
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformGet", "Result: " + result.Text);
      return result;
    }

    // throws if the server status differs from ExpectedStatus
    protected internal void PerformDelete(string Url, int ExpectedStatus)
    {
      // Unlike the other helpers, DELETE does not parse the body; a status other than
      // ExpectedStatus raises EElOneDriveServerError with the HTTP status and reason phrase.
      CheckTransport();
      CheckAccessToken();

      FHttpClient.Delete(Url);
      if (FHttpClient.ServerStatusCode != ExpectedStatus)
      {
        throw new EElOneDriveServerError(129038, FHttpClient.ServerStatusCode,
          "HTTP request to OneDriver server failed. Status: {0}. Message: {1}.",
            FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);
      }
    }

    // performs a PATCH request and returns the response preprocessed as a JSON object
    // ownership of the returned object is transferred to the caller code
    protected internal SBJSON.TElJsonObject PerformPatch(string Url, SBJSON.TElJsonObject Data, int ExpectedStatus, bool AllowEmptyResponse)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPatch", "Url: " + Url);
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPatch", "Data: " + Data.Text);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPatch", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPatch", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
        }

      // Serialises Data as JSON into a temporary stream and sends it as a PATCH; Data must not be
      // null. The content type is reset and the stream freed even when the request fails. The
      // reply is parsed leniently first, so a wrong status is reported through RaiseServerError
      // with the server's error object, and an empty body is accepted only with
      // AllowEmptyResponse.
      CheckTransport();
      CheckAccessToken();

      MemoryStream inputstream = new MemoryStream();

      try
      {
        Data.Write(inputstream);
        SBStreams.__Global.SetStreamPosition(inputstream, 0);
        FHttpClient.RequestParameters.ContentType = "application/json";
        FHttpClient.CustomRequest(Url, "PATCH", inputstream, false);
      }
      finally
      {
        FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
        object t = inputstream;
        SBUtils.__Global.FreeAndNil(ref t);
        inputstream = (MemoryStream)t;
      }

      SBJSON.TElJsonObject result = ParseServerResponse(false);
      if (
        (ExpectedStatus != 0) && (FHttpClient.ServerStatusCode != ExpectedStatus)
        ) RaiseServerError(FHttpClient.ServerStatusCode, ref result);

      if (result == null && !AllowEmptyResponse) 
        throw new EElOneDriveDataStorageError(129069, "Empty server response");

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPatch", "Result: " + result.Text);
      return result;
    }

    // performs a POST request and returns the response preprocessed as a JSON object
    // ownership of the returned object is transferred to the caller code
    protected internal SBJSON.TElJsonObject PerformPost(string Url, SBJSON.TElJsonObject Data, int ExpectedStatus, bool AllowEmptyResponse)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPost", "Url: " + Url);
          if (Data != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPost", "Data: " + Data.Text);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPost", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
        }

      // Same status and body rules as PerformPatch. A null Data sends a bodiless JSON request with
      // an explicit Content-Length of 0, as used for createUploadSession; afterwards all custom
      // headers are cleared, not only the one added, so no custom header survives a bodiless POST.
      CheckTransport();
      CheckAccessToken();

      if (Data == null)
      {
        FHttpClient.RequestParameters.CustomHeaders.Add("Content-Length: 0");
        FHttpClient.RequestParameters.ContentType = "application/json";

        try
        {
          FHttpClient.Post(Url, "");
        }
        finally
        {
          FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
          FHttpClient.RequestParameters.CustomHeaders.Clear();
        }
      }
      else
        {
          MemoryStream inputstream = new MemoryStream();

          try
          {
            Data.Write(inputstream);
            SBStreams.__Global.SetStreamPosition( inputstream, 0);
            FHttpClient.RequestParameters.ContentType = "application/json";
            FHttpClient.Post(Url, inputstream, false);
          }
          finally
          {
            FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
            object t = inputstream;
            SBUtils.__Global.FreeAndNil(ref t);
            inputstream = (MemoryStream)t;
          }
        }

      SBJSON.TElJsonObject result = ParseServerResponse(false);
      if (
        (ExpectedStatus != 0) && (FHttpClient.ServerStatusCode != ExpectedStatus)
        ) RaiseServerError(FHttpClient.ServerStatusCode, ref result);

      if ((result == null) && !AllowEmptyResponse)
        throw new EElOneDriveDataStorageError(129069, "Empty server response");
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPost", "Result: " + result.Text);
      return result;
    }

    // PUT with input
    protected internal SBJSON.TElJsonObject PerformPut(string Url, Stream Stream, int ExpectedStatus, bool AllowEmptyResponse)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", "Url: " + Url);
          if (Stream != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", "Stream:");
              SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", Stream);
            }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", "ExpectedStatus: " + SBStrUtils.__Global.IntToStr(ExpectedStatus));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
        }

      // Sends Stream as an octet-stream PUT. ExpectedStatus 0 skips the status check so the caller
      // can accept several codes itself, as DSRawWriteObject does with 200 and 201.
      CheckTransport();
      CheckAccessToken();

      FHttpClient.RequestParameters.ContentType = "application/octet-stream";
      try
      {
        FHttpClient.Put(Url, Stream, false);
      }
      finally
      {
        FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
      }

      SBJSON.TElJsonObject result = ParseServerResponse(false);
      if (
        (ExpectedStatus != 0) && (FHttpClient.ServerStatusCode != ExpectedStatus)
        ) RaiseServerError(FHttpClient.ServerStatusCode, ref result);
      if (result == null && 
        !AllowEmptyResponse) throw new EElOneDriveDataStorageError(129069, "Empty server response");

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "PerformPut", "Result: " + result.Text);
      return result;
    }

    protected internal string DriveComposeUrl(string DriveId, string AdditionalPath)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrl", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrl", "AdditionalPath: " + AdditionalPath);
        }

      string result;
      // An empty DriveId means the signed-in user's own drive, otherwise the drives collection
      // entry for that ID. AdditionalPath is joined with exactly one slash, so root and /root give
      // the same address.
      if (SBStrUtils.__Global.StringIsEmpty(DriveId)) result = "https://graph.microsoft.com/v1.0/me/drive"; else result = string.Format("https://graph.microsoft.com/v1.0/drives/{0}", DriveId);
      if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
        if (SBStrUtils.__Global.StringStartsWith(AdditionalPath, "/")) result += AdditionalPath; else result = result + "/" + AdditionalPath;

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrl", "Result: " + result);
      return result;
    }

    protected internal string DriveComposeUrlForAllDrives(string OwnerId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrlForAllDrives", "OwnerId: " + OwnerId);

      string result;
      // An empty owner gives the top-level drives collection, me in any case the user's drives,
      // and any other value is treated as a group ID.
      if (SBStrUtils.__Global.StringIsEmpty(OwnerId)) result = "https://graph.microsoft.com/v1.0/drives"; else if (SBStrUtils.__Global.StringEquals(OwnerId, "me", true)) result = "https://graph.microsoft.com/v1.0/me/drives"; else result = string.Format("https://graph.microsoft.com/v1.0/groups/{0}/drives", OwnerId);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrlForAllDrives", "Result: " + result);
      return result;
    }

    protected internal string DriveComposeUrlForDefaultDrive(string OwnerId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrlForDefaultDrive", "OwnerId: " + OwnerId);

      string result;
      // Same owner rules as DriveComposeUrlForAllDrives, but for the single default drive of that
      // owner; LoadDrives calls this first in every pass.
      if (SBStrUtils.__Global.StringIsEmpty(OwnerId)) result = "https://graph.microsoft.com/v1.0/drive"; else if (SBStrUtils.__Global.StringEquals(OwnerId, "me", true)) result = "https://graph.microsoft.com/v1.0/me/drive"; else result = string.Format("https://graph.microsoft.com/v1.0/groups/{0}/drive", OwnerId);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveComposeUrlForDefaultDrive", "Result: " + result);
      return result;
    }

    protected internal SBJSON.TElJsonObject DriveGet(string DriveId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGet", "DriveId: " + DriveId);
      // Returns the drive resource JSON for DriveId, or for the user's drive when it is empty; the
      // caller owns and frees it.
      string s = DriveComposeUrl(DriveId, SBStrUtils.__Global.EmptyString);
      SBJSON.TElJsonObject result = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBUtils.__Global.ReleaseString(ref s);
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGet", "Result: " + result.Text);
      return result;
    }

    protected internal SBJSON.TElJsonObject DriveGetRoot(string DriveId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGetRoot", "DriveId: " + DriveId);
      // Returns the root item JSON of the drive; the caller owns and frees it.
      string s = DriveComposeUrl(DriveId, "/root");
      SBJSON.TElJsonObject result = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBUtils.__Global.ReleaseString(ref s);
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGetRoot", "Result: " + result.Text);
      return result;
    }

    protected internal SBJSON.TElJsonObject DriveGetSpecial(string DriveId, string SpecialName)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGetSpecial", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGetSpecial", "SpecialName: " + SpecialName);
        }

      // SpecialName is inserted as a path segment without URL encoding.
      string s = string.Format("/special/{0}", SpecialName);
      string url = DriveComposeUrl(DriveId, s);
      SBJSON.TElJsonObject result = PerformGet(url, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBUtils.__Global.ReleaseString(ref url);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveGetSpecial", "Result: " + result.Text);
      return result;
    }

    protected internal string DriveItemComposeUrl(string DriveId, string ObjectId, string AdditionalPath)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemComposeUrl", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemComposeUrl", "ObjectId: " + ObjectId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemComposeUrl", "AdditionalPath: " + AdditionalPath);
        }

      string s;
      // Three forms are built. An empty ID or / means the root, with AdditionalPath appended
      // unchanged. An ID starting with / is a path under the root, as in root:/Docs/a.txt, and a
      // colon plus the URL-encoded AdditionalPath closes the path. Any other ID is an item ID, as
      // in items/ID, followed by the URL-encoded AdditionalPath. DriveComposeUrl then prefixes the
      // drive address for DriveId.
      if (SBStrUtils.__Global.StringIsEmpty(ObjectId) || SBStrUtils.__Global.StringEquals(ObjectId, "/"))
        s = "/root" + AdditionalPath;
      else if (SBStrUtils.__Global.StringStartsWith(ObjectId, "/"))
        {
          s = string.Format("/root:{0}", ObjectId);
          if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
            {
              string s2 = SBEncoding.__Global.URLEncode(AdditionalPath);
              s = s + ":" + s2;
              SBUtils.__Global.ReleaseString(ref s2);
            }
        }
      else
        {
          s = string.Format("/items/{0}", ObjectId);
          if (!SBStrUtils.__Global.StringIsEmpty(AdditionalPath))
            {
              string s2 = SBEncoding.__Global.URLEncode(AdditionalPath);
              s += s2;
              SBUtils.__Global.ReleaseString(ref s2);
            }
        }

      string result = DriveComposeUrl(DriveId, s);
      SBUtils.__Global.ReleaseString(ref s);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemComposeUrl", "Result: " + result);
      return result;
    }

    // Asynchronous: the server accepts the request and returns immediately.
    protected internal void DriveItemCopy(string DriveId, string ObjectId, string TargetDriveId, string TargetFolderId, string NewName)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCopy", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCopy", "ObjectId: " + ObjectId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCopy", "TargetDriveId: " + TargetDriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCopy", "TargetFolderId: " + TargetFolderId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCopy", "NewName: " + NewName);
        }

      string url = DriveItemComposeUrl(DriveId, ObjectId, "/copy");
      SBJSON.TElJsonObject data = new SBJSON.TElJsonObject();
      SBJSON.TElJsonObject o;
      string s;

      try
      {
        if (!SBStrUtils.__Global.StringIsEmpty(NewName)) data.SetStringValue("name", NewName);

        o = new SBJSON.TElJsonObject();
        data["parentReference"] = o;

        // The target folder is named either by path, when TargetFolderId starts with /, prefixed
        // by the target drive or the user's drive, or by folder ID plus an optional driveId. A 202
        // with an empty body is expected, and any body that does come back is freed unread.
        if (SBStrUtils.__Global.StringStartsWith(TargetFolderId, "/"))
          {
            if (SBStrUtils.__Global.StringIsEmpty(TargetDriveId))
              s = string.Format("/drive/root:{0}", TargetFolderId);
            else
              s = string.Format("/drives/{0}/root:{1}", TargetDriveId, TargetFolderId);
            o.SetStringValue("path", s);
          }
        else
          {
            if (!SBStrUtils.__Global.StringIsEmpty(TargetDriveId)) o.SetStringValue("driveId", TargetDriveId);
            o.SetStringValue("id", TargetFolderId);
          }

        o = PerformPost(url, data, (int)SBHTTPSConstants.TSBHttpStatusCode.scAccepted, true);
        object r = o;
        SBUtils.__Global.FreeAndNil(ref r);
        o = (SBJSON.TElJsonObject)r;
      }
      finally
      {
        object t = data;
        SBUtils.__Global.FreeAndNil(ref t);
        data = (SBJSON.TElJsonObject)t;
        SBUtils.__Global.ReleaseString(ref url);
      }
    }

    protected internal SBJSON.TElJsonObject DriveItemCreate(string DriveId, string FolderId, string Name, string Description)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCreate", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCreate", "FolderId: " + FolderId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCreate", "Name: " + Name);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCreate", "Description: " + Description);
        }

      // The JSON body carries the name, an optional description and an empty folder facet, and is
      // POSTed to the parent's children address. The server must answer 201 with the new item's
      // JSON, which the caller owns.
      string url = DriveItemComposeUrl(DriveId, FolderId, "/children");
      SBJSON.TElJsonObject data = new SBJSON.TElJsonObject();
      SBJSON.TElJsonObject result;

      try
      {
        data.SetStringValue("name", Name);
        if (!SBStrUtils.__Global.StringIsEmpty(Description)) data.SetStringValue("description", Description);
        data["folder"] = new SBJSON.TElJsonObject();
        result = PerformPost(url, data, (int)SBHTTPSConstants.TSBHttpStatusCode.scCreated, false);
      }
      finally
      {
        object t = data;
        SBUtils.__Global.FreeAndNil(ref t);
        data = (SBJSON.TElJsonObject)t;
      }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemCreate", "Result: " + result.Text);
      return result;
    }

    protected internal void DriveItemDelete(string DriveId, string ObjectId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemDelete", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemDelete", "ObjectId: " + ObjectId);
        }

      // The item may be given by ID or by path; anything other than 204 raises
      // EElOneDriveServerError.
      string s = DriveItemComposeUrl(DriveId, ObjectId, SBStrUtils.__Global.EmptyString);
      PerformDelete(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scNoContent);
      SBUtils.__Global.ReleaseString(ref s);
    }

    protected internal SBJSON.TElJsonObject DriveItemGet(string DriveId, string ObjectId)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemGet", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemGet", "ObjectId: " + ObjectId);
        }

      // Returns the item's metadata JSON, owned by the caller; RefreshObject uses it to reload an
      // object.
      string s = DriveItemComposeUrl(DriveId, ObjectId, SBStrUtils.__Global.EmptyString);
      SBJSON.TElJsonObject result = PerformGet(s, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBUtils.__Global.ReleaseString(ref s);

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemGet", "Result: " + result.Text);
      return result;
    }

    // Returns metadata for the moved item
    protected internal SBJSON.TElJsonObject DriveItemMove(string DriveId, string ObjectId, string TargetDriveId, string TargetFolderId, string NewName)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "ObjectId: " + ObjectId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "TargetDriveId: " + TargetDriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "TargetFolderId: " + TargetFolderId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "NewName: " + NewName);
        }

      // A move is a PATCH on the item itself whose parentReference points at the new folder, built
      // with the same path-or-ID rules as DriveItemCopy, with name set only when NewName is given.
      // Unlike the copy it requires a 200 reply carrying the item's updated metadata.
      string url = DriveItemComposeUrl(DriveId, ObjectId, SBStrUtils.__Global.EmptyString);
      SBJSON.TElJsonObject data = new SBJSON.TElJsonObject();
      SBJSON.TElJsonObject o;
      string s;
      SBJSON.TElJsonObject result;

      try
      {
        if (!SBStrUtils.__Global.StringIsEmpty(NewName)) data.SetStringValue("name", NewName);

        o = new SBJSON.TElJsonObject();
        data["parentReference"] = o;

        if (SBStrUtils.__Global.StringStartsWith(TargetFolderId, "/")) 
        {
          if (SBStrUtils.__Global.StringIsEmpty(TargetDriveId)) 
            s = string.Format("/drive/root:{0}", TargetFolderId); 
          else
            s = string.Format("/drives/{0}/root:{1}", TargetDriveId, TargetFolderId);
          o.SetStringValue("path", s);
        }
        else
        {
          if (!SBStrUtils.__Global.StringIsEmpty(TargetDriveId)) o.SetStringValue("driveId", TargetDriveId);
          o.SetStringValue("id", TargetFolderId);
        }

        result = PerformPatch(url, data, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      }
      finally
      {
        object t = data;
        SBUtils.__Global.FreeAndNil(ref t);
        data = (SBJSON.TElJsonObject)t;
        SBUtils.__Global.ReleaseString(ref url);
      }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemMove", "Result: " + result.Text);
      return result;
    }

    // Updates properties of a drive item (e.g. name) with the ones specified in the Changes object
    // Returns metadata for the updated item
    protected internal SBJSON.TElJsonObject DriveItemUpdate(string DriveId, string ObjectId, SBJSON.TElJsonObject Changes)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemUpdate", "DriveId: " + DriveId);
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemUpdate", "ObjectId: " + ObjectId);
          if (Changes != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemUpdate", "Changes: " + Changes.Text);
        }

      // Changes is sent as it is and stays owned by the caller; it must not be null, since
      // PerformPatch serialises it.
      string url = DriveItemComposeUrl(DriveId, ObjectId, SBStrUtils.__Global.EmptyString);

      SBJSON.TElJsonObject result = PerformPatch(url, Changes, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBUtils.__Global.ReleaseString(ref url);
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) && (result != null)) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DriveItemUpdate", "Result: " + result.Text);
      return result;
    }

    protected internal override SBDataStorage.TElCustomDataStorageObject DSAcquireObject(object Params)
    {
      // Params must be null or TElOneDriveAcquireParams; with null both IDs stay empty, which
      // resolves to the root of the default drive. When no drive ID is given the URL uses the
      // default drive, but the created object keeps the empty drive ID. The JSON is freed in every
      // case and the object is freed if Load fails.
      string d = null;
      string p = null;
      if (Params != null)
      {
        if (Params is SBOneDriveParams.TElOneDriveAcquireParams)
          {
            p = (Params as SBOneDriveParams.TElOneDriveAcquireParams).GetDriveId();
            d = (Params as SBOneDriveParams.TElOneDriveAcquireParams).GetObjectId();
          }
        else throw new EElOneDriveDataStorageError(129030, "Bad parameters");
      }

      string url;
      if (SBStrUtils.__Global.StringIsEmpty(p) && (FDefaultDrive != null)) url = DriveItemComposeUrl(FDefaultDrive.ID, d, SBStrUtils.__Global.EmptyString); else url = DriveItemComposeUrl(p, d, SBStrUtils.__Global.EmptyString);
      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);

      SBJSON.TElJsonObject i = PerformGet(url, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
      SBDataStorage.TElCustomDataStorageObject result;
      try
        {
          DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoReadInfo);

          SBUtils.__Global.ReleaseString(ref url);
          result = CreateDataObject(p, i);

          if (result == null) return result;
          try
            {
              (result as TElOneDriveDataStorageObject).Load(i, false);
            }
          catch (Exception)
            {
              object t = result;
              SBUtils.__Global.FreeAndNil(ref t);
              result = (SBDataStorage.TElCustomDataStorageObject)t;

              throw;
            }
        }
      finally
        {
          object t = i;
          SBUtils.__Global.FreeAndNil(ref t);
          i = (SBJSON.TElJsonObject)t;
        }
      return result;
    }

    protected internal override void DSDeleteObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Params)
    {
      // A null object is ignored, and objects of another storage type are rejected before any
      // request. A deleted folder is also removed from its drive's special folders before the base
      // class finishes with Obj.
      if (Obj == null) return;
      if (!(Obj is TElOneDriveDataStorageObject)) throw new EElOneDriveDataStorageError(129030, "Bad parameters");

      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);

      DriveItemDelete((Obj as TElOneDriveDataStorageObject).DriveID, (Obj as TElOneDriveDataStorageObject).ID);
      DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoDelete);

      if (Obj is TElOneDriveFolder)
        {
          TElOneDriveDrive drv = ((Obj as TElOneDriveFolder)).Drive;
          if (drv != null) drv.RemoveSpecialFolder(Obj as TElOneDriveFolder);
        }

      base.DSDeleteObject(ref Obj, Params);
    }

    /// <summary>
    /// Security metadata is not supported; every call raises.
    /// </summary>
    protected internal override bool DSGetSecMetadata(SBDataStorage.TElCustomDataStorageObject Obj, object Params, ref byte[] Metadata) => throw new EElOneDriveDataStorageError(129067, "Unsupported operation");

    protected internal override bool DSIsFeatureSupported(SBDataStorage.TSBDSDataStorageFeature Feature)
    {
      // Only object read and write, metadata get and set, copy and delete are reported as
      // supported; every other feature returns false.
      switch (Feature)
      {
        case SBDataStorage.TSBDSDataStorageFeature.dsfObjectRead:
        case SBDataStorage.TSBDSDataStorageFeature.dsfObjectWrite:
        case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataGet:
        case SBDataStorage.TSBDSDataStorageFeature.dsfMetadataSet:
        case SBDataStorage.TSBDSDataStorageFeature.dsfCopy:
        case SBDataStorage.TSBDSDataStorageFeature.dsfDelete:
          return true;
        default:
          return false;
      }
    }

    protected internal override void DSList(object Params, SBDataStorage.TElDataStorageObjectList Objects)
    {
      // Lists the children of a folder named by TElOneDriveListParams; other parameter types are
      // rejected, and null lists the root of the default drive. An optional OData filter is
      // URL-encoded into the query, and each page goes to LoadItems with the drive ID as given.
      string n = null;
      string drvid = null;
      string filter = null;
      if (Params != null)
      {
        if (Params is SBOneDriveParams.TElOneDriveListParams)
          {
            drvid = (Params as SBOneDriveParams.TElOneDriveListParams).GetDriveId();
            n = (Params as SBOneDriveParams.TElOneDriveListParams).GetObjectId();
            filter = (Params as SBOneDriveParams.TElOneDriveListParams).GetFilter();
          }
        else throw new EElOneDriveDataStorageError(129030, "Bad parameters");
      }

      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoList);

      string url;
      if (SBStrUtils.__Global.StringIsEmpty(drvid) && (FDefaultDrive != null)) url = DriveItemComposeUrl(FDefaultDrive.ID, n, "/children"); else url = DriveItemComposeUrl(drvid, n, "/children");
      if (!SBStrUtils.__Global.StringIsEmpty(filter)) url = url + "?$filter=" + SBEncoding.__Global.URLEncode(filter);

      // After each GET the URL is released and replaced by the page's @odata.nextLink, so the loop
      // stops at the first page that carries no further link.
      do
        {
          SBJSON.TElJsonObject i = PerformGet(url, (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);

          try
          {
            SBUtils.__Global.ReleaseString(ref url);
            LoadItems(drvid, i, Objects);
            url = i.GetStringValue("@odata.nextLink", SBStrUtils.__Global.EmptyString);
          }
          finally
          {
            object t = i;
            SBUtils.__Global.FreeAndNil(ref t);
            i = (SBJSON.TElJsonObject)t;
          }
        }
      while (!SBStrUtils.__Global.StringIsEmpty(url));

      DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoList);
    }

    protected internal override SBDataStorage.TElCustomDataStorageObject DSRawCopyObject(SBDataStorage.TElCustomDataStorageObject Obj,
      object Params, byte[] SecMetadata, bool PreserveMetadata, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      // Starts an asynchronous server-side copy and returns null, since no new item object is
      // built here; SecMetadata, PreserveMetadata and ProgressFunc are not used. Params gives the
      // target drive, the target folder ID or path, and an optional new name.
      if (!(Obj is TElOneDriveDataStorageObject)) throw new EElOneDriveDataStorageError(129030, "Bad parameters");
      if (
        (Params != null) && !(Params is SBOneDriveParams.TElOneDriveCopyParams)
        )
        throw new EElOneDriveDataStorageError(129030, "Bad parameters");

      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
      DriveItemCopy((Obj as TElOneDriveDataStorageObject).DriveID, (Obj as TElOneDriveDataStorageObject).ID, (Params as SBOneDriveParams.TElOneDriveCopyParams).GetDriveId(), (Params as SBOneDriveParams.TElOneDriveCopyParams).GetObjectId(), (Params as SBOneDriveParams.TElOneDriveCopyParams).GetNewName());
      DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoCopy);
      return null;
    }

    protected internal override void DSRawReadBlock(long Offset, long Size, Stream Stream, ref long Read,
      SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
      {
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawReadBlock", "Offset: " + SBStrUtils.__Global.IntToStr(Offset));
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawReadBlock", "Size: " + SBStrUtils.__Global.IntToStr(Size));
        if (Stream != null)
        {
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawReadBlock", "Stream:");
          SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawReadBlock", Stream);
        }
      }

      // Downloads a file's content, or a byte range of it, into Stream. Offset -1 with Size -1
      // fetches everything with no Range header; Offset 100 and Size 50 sends bytes=100-149;
      // Offset 100 with Size -1 sends bytes=100-; Offset -1 with Size 50 starts at 0 and sends
      // bytes=0-49. Size 0 returns at once with Read 0.
      Read = 0;
      if (!(Obj is TElOneDriveFile))
        throw new EElOneDriveDataStorageError(129030, "Bad parameters");
      if (Size == 0) return;

      CheckTransport();
      CheckAccessToken();

      // The download URL comes from the file object as last loaded, so the file must have been
      // loaded from server JSON before it can be read.
      string url = (Obj as TElOneDriveFile).FDownloadUrl;

      bool progress = ProgressFunc != null;

      int idx = -1;

      if (Offset >= 0 || Size > 0)
        {
          if (Offset < 0) Offset = 0;
          string d = "Range: bytes=" + SBStrUtils.__Global.IntToStr(Offset) + "-";

          if (Size > 0) d += SBStrUtils.__Global.IntToStr(Offset + Size - 1);

          // The header's index is kept so the finally block removes exactly this header and leaves
          // other custom headers alone.
          idx = FHttpClient.RequestParameters.CustomHeaders.Add(d);
        }

      if (progress)
        {
          FProxyTotal = Size;
          FProxyProcessed = 0;
          // With a callback the client writes through a counting proxy; Size -1 is stored as the
          // total, so HandleProxyAfterWrite takes the total from Content-Length on the first
          // write.
          FHttpClient.OutputStream = CreateProxyStream(Stream, 0, Size, false, ProgressFunc);
        }
      else FHttpClient.OutputStream = Stream;

      if (progress) DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);

      try
      {
        FHttpClient.Get(url);
        // Only 200 and 206 count as success; any other status raises a storage error with the
        // status and reason phrase, and the finally block still removes the Range header and
        // detaches the stream.
        if ((FHttpClient.ServerStatusCode != (int)TSBHttpStatusCode.scOK) && (FHttpClient.ServerStatusCode != (int)TSBHttpStatusCode.scPartialContent))
          throw new EElOneDriveDataStorageError(129029, FHttpClient.ServerStatusCode, 
            "HTTP request to OneDriver server failed. Status: {0}. Message: {1}.", FHttpClient.ServerStatusCode, FHttpClient.ServerReasonPhrase);

        // An empty body produces no write callbacks, so a single 0-of-0 report is sent to mark the
        // end of the transfer.
        if (progress && (FHttpClient.ContentLength == 0)) ReportProgress(ProgressFunc, SBDataStorage.TSBDataStorageOperation.dsoRead, 0, 0);

        Read = SBStreams.__Global.StreamSize(Stream);
        if (progress) DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoRead);
      }
      finally
      {
        // Leaves the client with no output stream: the caller's stream is only detached, while the
        // proxy is freed. The next CheckTransport then reattaches the internal buffer for JSON
        // replies.
        if (idx >= 0) FHttpClient.RequestParameters.CustomHeaders.RemoveAt(idx);
        if (FHttpClient.OutputStream == Stream) FHttpClient.OutputStream = null;
        else
        {
          object s = FHttpClient.OutputStream;
          FHttpClient.OutputStream = null;
          SBUtils.__Global.FreeAndNil(ref s);
          Stream = (System.IO.Stream)s;
        }
      }

      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawReadBlock", "Read: " + SBStrUtils.__Global.IntToStr(Read));
    }

    protected internal override void DSRawReadObject(Stream Stream, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      // Offset and size of -1 mean no Range header and an unknown total, so progress takes its
      // total from the reply.
      long cnt = 0;
      DSRawReadBlock(-1, -1, Stream, ref cnt, Obj, Params, ProgressFunc);
    }

    /// <summary>
    /// Partial writes are not supported; every call raises an unsupported-operation error.
    /// </summary>
    protected internal override void DSRawWriteBlock(Stream Stream, long Count, long Offset, byte[] Metadata, bool OverwriteMetadata,
      ref long Written, SBDataStorage.TElCustomDataStorageObject Obj, object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc) => throw new EElOneDriveDataStorageError(129067, "Unsupported operation");

    protected internal override void DSRawWriteObject(Stream Stream, long Count, byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj,
      object Params, SBDataStorage.TSBDataStorageProgressFunc ProgressFunc)
    {
      // With no Obj, a new file named in TElOneDriveWriteParams is created under the given parent
      // by one PUT of the whole stream, and, when the parameters ask for it, a file object built
      // from the reply is handed back through SetCreatedObject. With an existing file, an open
      // upload session is resumed first, then the size chooses between FullUpload and
      // ChunkedUpload.
      if ((SBDumper.__Global.Dumper != null) && (SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff))
        {
          if (Stream != null)
            {
              SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawWriteObject", "Stream:");
              SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawWriteObject", Stream);
            }
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawWriteObject", "Count: " + SBStrUtils.__Global.IntToStr(Count));
          SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawWriteObject", "Metadata:");
          SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Cloud", "SBOneDriveDataStorage", "TElOneDriveDataStorage", "DSRawWriteObject", Metadata, 0, (Metadata != null)?Metadata.Length:0);
        }

      // Any non-empty Metadata is rejected before a request is made; null and an empty array are
      // treated alike.
      if ((Metadata != null?Metadata.Length:0) != 0) throw new EElOneDriveDataStorageError(129030, "Bad parameters");

      if (Obj == null)
      {
        if (
          (Params == null) || !(Params is SBOneDriveParams.TElOneDriveWriteParams)
          )
          throw new EElOneDriveDataStorageError(129030, "Bad parameters");

        string s = string.Format(":/{0}:/content", (Params as SBOneDriveParams.TElOneDriveWriteParams).GetName());
        string url = DriveItemComposeUrl((Params as SBOneDriveParams.TElOneDriveWriteParams).GetDriveId(), (Params as SBOneDriveParams.TElOneDriveWriteParams).GetObjectId(), s);
        SBUtils.__Global.ReleaseString(ref s);
        // ExpectedStatus 0 turns off PerformPut's own check so that both 200 and 201 can be
        // accepted here.
        SBJSON.TElJsonObject idata = PerformPut(url, Stream, 0, false);

        try
        {
          if (
            (FHttpClient.ServerStatusCode != (int)TSBHttpStatusCode.scOK) && (FHttpClient.ServerStatusCode != (int)TSBHttpStatusCode.scCreated)
            ) RaiseServerError(FHttpClient.ServerStatusCode, ref idata);

          if ((Params as SBOneDriveParams.TElOneDriveWriteParams).GetCreateObject())
            {
              // The created file starts with an empty drive ID, like objects acquired through the
              // default-drive fallback in DSAcquireObject.
              Obj = new TElOneDriveFile(this, SBStrUtils.__Global.EmptyString);
              try
              {
                (Obj as TElOneDriveFile).Load(idata, false);
                (Params as SBOneDriveParams.TElOneDriveWriteParams).SetCreatedObject(Obj as TElOneDriveFile);
                Obj = null;
              }
              catch (Exception)
              {
                object t = Obj;
                SBUtils.__Global.FreeAndNil(ref t);
                Obj = (SBDataStorage.TElCustomDataStorageObject)t;
              }
            }
        }
        finally
        {
          object t = idata;
          SBUtils.__Global.FreeAndNil(ref t);
          idata = (SBJSON.TElJsonObject)t;
        }
        return;
      }

      if (Stream == null) return;
      if (!(Obj is TElOneDriveFile)) throw new EElOneDriveDataStorageError(129074, "Wrong object type");

      long u = 0;
      // A pending session URL means an earlier chunked upload was interrupted; ResumeUpload
      // returns the offset to continue from, or 0 after the session was cleared or deleted.
      if (!SBStrUtils.__Global.StringIsEmpty((Obj as TElOneDriveFile).FUploadSessionUrl)) u = ResumeUpload(Obj as TElOneDriveFile);

      // tt is the stream size, capped by Count when Count is positive: a 5,000,000-byte stream
      // with Count 1,000,000 gives tt 1,000,000, which is below the default threshold.
      long tt = SBDataStorageUtils.__Global.TryGetStreamSize(Stream);
      if ((Count > 0) && (tt > Count)) tt = Count;

      DSStartOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
      // A single PUT is used only when no session is pending and tt is within the threshold; a
      // pending session always continues in chunks, whatever the size.
      if (SBStrUtils.__Global.StringIsEmpty((Obj as TElOneDriveFile).FUploadSessionUrl) && (tt <= FChunkedUploadThreshold))
        FullUpload(Obj as TElOneDriveFile, Stream, ProgressFunc);
      else
        {
          // Protected upload streams are refused in chunked mode, so they can be written only in a
          // single PUT, within ChunkedUploadThreshold.
          if (Stream is SBDataStorageUtils.TElProtectedObjectUploadStream) throw new EElOneDriveDataStorageError(129026, "Cannot write protected objects in chunked mode.");
          ChunkedUpload(Obj as TElOneDriveFile, Stream, u, tt, ProgressFunc);
        }

      DSFinishOperation(SBDataStorage.TSBDataStorageOperation.dsoWrite);
    }

    protected internal override void DSReleaseObject(ref SBDataStorage.TElCustomDataStorageObject Obj, object Params)
    {
      // Folders that IsRetainedFolder reports as retained skip the base release and stay alive;
      // every other object is released normally.
      if ((Obj is TElOneDriveFolder) && IsRetainedFolder(Obj as TElOneDriveFolder)) return;
      base.DSReleaseObject(ref Obj, Params);
    }

    protected internal override void DSSetSecMetadata(byte[] Metadata, SBDataStorage.TElCustomDataStorageObject Obj, object Params) => throw new EElOneDriveDataStorageError(129067, "Unsupported operation");

    public TElOneDriveDataStorage()
			:
      base()
    {
      // Defaults are a 3,276,800-byte chunk (ten 320 KiB units), a 4 MiB threshold equal to the
      // setter's cap, only the user's default drive enabled, read-write scopes, and no HTTPS
      // client, so HTTPClient must be assigned before StartAuthorization. The base class's
      // embedded-metadata and overwrite flags are turned on.
      FAccessToken = SBStrUtils.__Global.EmptyString;
      FAccessTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
      FChunkedUploadChunkSize = 3276800;
      FChunkedUploadThreshold = 4194304;
      FClientId = SBStrUtils.__Global.EmptyString;
      FClientSecret = SBStrUtils.__Global.EmptyString;
      FDrives = new SBStringList.TElStringList();
      FEmbeddedMetadataMode = true;
      FHttpClient = null;
      FHttpOutput = null;
      FOAuth = null;
      FOverwrite = true;
      FReadOnly = false;
      FRedirectUrl = SBStrUtils.__Global.EmptyString;
      FRefreshToken = SBStrUtils.__Global.EmptyString;
      FUseCompanyDrives = TSBOneDriveDrivesUsage.oduNone;
      FUseGroupsDrives = TSBOneDriveDrivesUsage.oduNone;
      FUseUserDrives = TSBOneDriveDrivesUsage.oduDefault;
    }

    public override void Destroy()
    {
      // Closing the session first frees the drives, the OAuth client and the buffer; the HTTPS
      // client is only detached here and not freed, since it is assigned from outside.
      CloseSession();
      if (FHttpClient != null) FHttpClient.OutputStream = null;

      object t = FHttpOutput;
      SBUtils.__Global.FreeAndNil(ref t);
      FHttpOutput = (MemoryStream)t;
      t = FOAuth;
      SBUtils.__Global.FreeAndNil(ref t);
      FOAuth = (SBOAuth2.TElOAuth2Client)t;
      t = FDrives;
      SBUtils.__Global.FreeAndNil(ref t);
      FDrives = (SBStringList.TElStringList)t;

      SBUtils.__Global.ReleaseString(ref FAccessToken);
      SBUtils.__Global.ReleaseString(ref FClientId);
      SBUtils.__Global.ReleaseString(ref FClientSecret);
      base.Destroy();
    }

    // Returns an empty string if the access token is available (or has been refreshed), otherwise the authorization URL
    public string StartAuthorization()
    {
      string result = SBStrUtils.__Global.EmptyString;
      // Any OAuth client left from an earlier attempt is freed first, and an existing access token
      // ends the call with an empty result, so the method does nothing for a live session.
      object t = FOAuth;
      SBUtils.__Global.FreeAndNil(ref t);
      FOAuth = (SBOAuth2.TElOAuth2Client)t;
      if (!SBStrUtils.__Global.StringIsEmpty(FAccessToken)) return result;

      // From here the session is rebuilt: CloseSession drops the drives and token state but not
      // the refresh token, and CheckTransport attaches a new internal buffer for the token
      // replies.
      CloseSession();
      CheckTransport();

      // The token endpoint is called without the bearer token and without compression, over
      // HTTP/1.1 with keep-alive and at most three redirects; these settings stay on the client
      // for the requests that follow.
      FHttpClient.UseCompression = false;
      FHttpClient.UseOAuth2 = false;
      FHttpClient.RequestParameters.Password = SBStrUtils.__Global.EmptyString;
      FHttpClient.MaxRedirections = 3;
      FHttpClient.KeepAlivePolicy = TSBHTTPKeepAlivePolicy.kapPreferKeepAlive;
      FHttpClient.HTTPVersion = TSBHTTPVersion.hvHTTP11;

      FOAuth = CreateOAuthClient();

      SBOAuth2.TElOAuth2Request req;
      // With a refresh token a silent renewal is tried first: the refresh request's headers and
      // body are POSTed, the reply is read from the buffer, and Process either completes by
      // returning null or asks for another step.
      if (!SBStrUtils.__Global.StringIsEmpty(FRefreshToken))
      {
        // Try refreshing access token using refresh token
        FOAuth.RefreshToken = FRefreshToken;
        req = FOAuth.Refresh();

        try
          {
            FHttpClient.RequestParameters.CustomHeaders.Assign(req.Header);
            SBStreams.__Global.StreamClear(FHttpOutput);

            try
            {
              FHttpClient.Post(req.URL, req.Body);
            }
            finally
            {
              FHttpClient.RequestParameters.CustomHeaders.Clear();
            }

            byte[] idata = SBStreams.__Global.StreamReadAll(FHttpOutput);
            SBStreams.__Global.StreamClear(FHttpOutput);

            try
              {
                t = req;
                SBUtils.__Global.FreeAndNil(ref t);
                req = (SBOAuth2.TElOAuth2Request)t;
                req = FOAuth.Process(FHttpClient.ResponseHeaders, idata);
                
                // Null from Process means tokens were obtained: they are copied into the storage,
                // a new refresh token replaces the old one only if one was issued, bearer
                // authentication is switched on, and the drive list is rebuilt before the empty
                // result is returned.
                if (req == null)
                  { 
                    FAccessToken = FOAuth.AccessToken;
                    FAccessTokenExpiresAt = FOAuth.ExpiresAt;
										if (!SBStrUtils.__Global.StringIsEmpty(FOAuth.RefreshToken)) FRefreshToken = FOAuth.RefreshToken;

                    FHttpClient.RequestParameters.Password = FAccessToken;
                    FHttpClient.UseOAuth2 = true;
                    FHttpClient.RequestParameters.CustomHeaders.Clear();

                    // Loading drives

                    t = FOAuth;
                    SBUtils.__Global.FreeAndNil(ref t);
                    FOAuth = (SBOAuth2.TElOAuth2Client)t;
                    RefreshDrives();
                    return result;
                  }
              }
            catch (SBOAuth2.EElOAuth2ServerError e)
              {
                // invalid_grant drops the stored refresh token and falls through to the
                // interactive flow below; any other OAuth server error propagates.
                if (e.Error == "invalid_grant")
									{
                    // The refresh token is no longer valid (e.g. expired or revoked); a new authorization is required.
                    SBUtils.__Global.ReleaseString(ref FRefreshToken);
									}
                else throw;
              }
          }
        finally
          {
            t = req;
            SBUtils.__Global.FreeAndNil(ref t);
            req = (SBOAuth2.TElOAuth2Request)t;
          }
      }

      // Interactive path: the user opens the returned URL and passes the code they receive to
      // CompleteAuthorization, which needs the FOAuth instance kept alive here.
      req = FOAuth.Start();
      try
      {
        result = req.URL;
      }
      finally
      {
        t = req;
        SBUtils.__Global.FreeAndNil(ref t);
        req = (SBOAuth2.TElOAuth2Request)t;
      }

      return result;
    }

    public void CompleteAuthorization(string AuthorizationCode)
    {
      byte[] idata = null;
      object t;

      // The code is wrapped in a synthetic GET request line, as if the redirect had reached a
      // local listener, so the OAuth client can produce the token request; that request is POSTed
      // and its reply must complete the exchange. Tokens are then stored, bearer authentication
      // enabled, the OAuth client freed and the drive list rebuilt.
      if (FOAuth == null) throw new EElOneDriveDataStorageError(129056, "Authorization not started; call StartAuthorization() method first");
      if (SBStrUtils.__Global.StringIsEmpty(AuthorizationCode)) throw new EElOneDriveDataStorageError(129058, "Authorization code could not be empty");

      SBOAuth2.TElOAuth2Request req = new SBOAuth2.TElOAuth2Request();

      try
      {
        SBStringList.TElStringList reqs = new SBStringList.TElStringList();

        try
        {
          // The code is URL-encoded so that characters such as & or spaces in it cannot break the
          // synthetic request line.
          reqs.Add("GET /?code=" + SBEncoding.__Global.URLEncode(AuthorizationCode) + " HTTP/1.1");
          t = req;
          SBUtils.__Global.FreeAndNil(ref t);
          req = (SBOAuth2.TElOAuth2Request)t;
          req = FOAuth.Process(reqs, SBUtils.__Global.EmptyArray());
        }
        finally
        {
          t = reqs;
          SBUtils.__Global.FreeAndNil(ref t);
          reqs = (SBStringList.TElStringList)t;
        }

        FHttpClient.RequestParameters.CustomHeaders.Assign(req.Header);
        SBStreams.__Global.StreamClear(FHttpOutput);

        try
          {
            FHttpClient.Post(req.URL, req.Body);
          }
        finally
          {
            FHttpClient.RequestParameters.CustomHeaders.Clear();
          }

        // The POST filled the buffer, so its whole content is copied out from position 0 before
        // the buffer is cleared; an empty reply leaves idata empty and Process decides the
        // outcome.
        SBUtils.__Global.SetLength(ref idata, (int)SBStreams.__Global.StreamSize(FHttpOutput));
        if ((idata != null?idata.Length:0) > 0)
          {
            FHttpOutput.Position = 0;
            SBStreams.__Global.StreamRead(FHttpOutput, idata, 0, (idata != null?idata.Length:0));
            SBStreams.__Global.StreamClear(FHttpOutput);
          }

        t = req;
        SBUtils.__Global.FreeAndNil(ref t);
        req = (SBOAuth2.TElOAuth2Request)t;
        req = FOAuth.Process(FHttpClient.ResponseHeaders, idata);
        // A further request from Process means the exchange did not finish, reported as a failed
        // authorization; FOAuth is still allocated then, since it is freed only after success.
        if (req != null) throw new EElOneDriveDataStorageError(129052, "Authorization failed");

        SBUtils.__Global.ReleaseArray(ref idata);
      }
      finally
      {
        t = req;
        SBUtils.__Global.FreeAndNil(ref t);
        req = (SBOAuth2.TElOAuth2Request)t;
      }

      FAccessToken = FOAuth.AccessToken;
      FAccessTokenExpiresAt = FOAuth.ExpiresAt;
      // Unlike the refresh path, the refresh token is overwritten here even when the reply carried
      // none.
      FRefreshToken = FOAuth.RefreshToken;
      FHttpClient.RequestParameters.Password = FAccessToken;
      FHttpClient.UseOAuth2 = true;
      t = FOAuth;
      SBUtils.__Global.FreeAndNil(ref t);
      FOAuth = (SBOAuth2.TElOAuth2Client)t;

      // Loading drives

      RefreshDrives();
    }

    // Call this method to close the session.
    public void CloseSession()
    {
      // Ends the session locally without a request: drives are freed, the connection closed, the
      // OAuth client and buffer freed, and the access token and expiry reset. The refresh token
      // and client settings remain, so a later StartAuthorization can reconnect silently.
      ClearDrives();
      if (FHttpClient != null)
      { 
        FHttpClient.OutputStream = null;
        FHttpClient.Close(false);
      }
      object t = FOAuth;
			SBUtils.__Global.FreeAndNil(ref t);
      FOAuth = (SBOAuth2.TElOAuth2Client)t;

      t = FHttpOutput;
      SBUtils.__Global.FreeAndNil(ref t);
      FHttpOutput = (MemoryStream)t;
      FAccessToken = SBStrUtils.__Global.EmptyString;
      FAccessTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
    }

    // Call this method to refresh the list of available drives.
    public void RefreshDrives()
    {
      // b records whether a business drive was found, or in a company pass a personal default
      // drive; each later pass runs only while it is false. didd collects the ID of the first
      // default drive seen, which becomes the default drive unless the current one survives.
      bool b = false;
      string didd = SBStrUtils.__Global.EmptyString;
      SBStringList.TElStringList newdrv = new SBStringList.TElStringList();

      try
      {
        if (FUseUserDrives != TSBOneDriveDrivesUsage.oduNone) b = LoadDrives("me", FUseUserDrives, false, newdrv, ref didd);
        // The company pass uses the owner-less drive address and skips personal accounts, so a
        // personal sign-in stops drive discovery here.
        if (!b && (FUseCompanyDrives != TSBOneDriveDrivesUsage.oduNone)) b = LoadDrives(SBStrUtils.__Global.EmptyString, FUseCompanyDrives, true, newdrv, ref didd);

        if (!b && (FUseGroupsDrives != TSBOneDriveDrivesUsage.oduNone))
          {
            SBJSON.TElJsonObject groups;
            try
            {
              // Group membership is read from the user's memberOf list; a 404 is treated as no
              // groups, while any other error aborts the refresh.
              groups = PerformGet("https://graph.microsoft.com/v1.0/me/memberOf", (int)SBHTTPSConstants.TSBHttpStatusCode.scOK, false);
            }
            catch (EElOneDriveServerError err)
            {
              if (err.SupplErrorCode != (int)TSBHttpStatusCode.scNotFound) throw;
              groups = null;
            }

            if (groups != null)
              {
                try
                {
                  CheckODataContext(groups, "https://graph.microsoft.com/v1.0/$metadata#directoryObjects");
                  SBJSON.TElJsonArray arr = groups.GetArrayIfExists("value");

                  if ((arr != null) && (arr.Length != 0))
                    {
                      int upper = arr.Length - 1;
                      int j = 0;
                      if (j <= upper)
                      {
                        upper++;
                        do
                        {
                          SBJSON.TElJsonObject e2 = arr.GetObjectIfExists(j);

                          if (e2 == null)
                          {
                            j++;
                            continue;
                          }

                          // Directory objects whose @odata.type is not a group are skipped.
                          if (!CheckODataType(e2, "#microsoft.graph.group"))
                          {
                            j++;
                            continue;
                          }

                          string gid = e2.GetStringValue("id", SBStrUtils.__Global.EmptyString);
                            
                          if (SBStrUtils.__Global.StringIsEmpty(gid))
                          {
                            j++;
                            continue;
                          }
                          // Group passes ignore the business flag LoadDrives returns, so every
                          // group's drives are loaded.
                          LoadDrives(gid, FUseGroupsDrives, true, newdrv, ref didd);
                          j++;
                        }
                        while (j != upper);
                      }
                  }
                }
                finally
                {
                  object t = groups;
                  SBUtils.__Global.FreeAndNil(ref t);
                  groups = (SBJSON.TElJsonObject)t;
                }
              }
            }
        }
        catch (Exception)
        {
          // On any failure the new list is discarded: drives whose IDs FDrives does not list are
          // freed, the list itself is freed, and FDrives is kept rather than replaced.
          FreeNewDrives(newdrv);

          object old = newdrv;
          SBUtils.__Global.FreeAndNil(ref old);
          newdrv = (SBStringList.TElStringList)old;

          throw;
        }

        // On success the old list is freed and replaced by the new one; drives reloaded from the
        // old list had their old slots cleared by LoadDrive beforehand.
        object oldDrives = FDrives;
        SBUtils.__Global.FreeAndNil(ref oldDrives);
        FDrives = (SBStringList.TElStringList)oldDrives;
        FDrives = newdrv;
        newdrv = null;

        // The default drive is kept while its ID is still listed; otherwise the first default
        // drive seen in this refresh is used, and failing that the first drive in the list. With
        // no drives at all it stays null.
        if (    // Either there is no default drive yet or it has been deleted during refresh
          (FDefaultDrive == null) || (FindDrive(FDefaultDrive.ID) == null)
          )
        {
          FDefaultDrive = FindDrive(didd);
          if ((FDefaultDrive == null) && (FDrives.Count != 0)) FDefaultDrive = FDrives.get_Objects(0) as TElOneDriveDrive;
        }
    }

    /// <summary>
    /// Retrieves the current access token.
    /// </summary>
    /// <remarks>Read this property to retrieve access token suitable for use in other OAuth 2 SecureBlackbox components.</remarks>
    [Browsable(false)]
    public string AccessToken
    {
      get => FAccessToken;
    }

    /// <summary>
    /// Retrieves the date&amp;time at which the current access token expires.
    /// </summary>
    [Browsable(false)]
    public DateTime AccessTokenExpiration
    {
      get => FAccessTokenExpiresAt;
    }

    /// <summary>
    /// Retrieves the default OneDrive drive.
    /// </summary>
    [Browsable(false)]
    public TElOneDriveDrive DefaultDrive { get => FDefaultDrive; }

    /// <summary>
    /// Retrieves a number drives currently available to the connection.
    /// </summary>
    public int DriveCount
    {
      get
      {
        TElOneDriveDataStorage h = this;
        return h.GetDriveCount();
      }
    }

    /// <summary>
    /// Specifies the chunk size for uploading (in bytes).
    /// </summary>
    /// <remarks>
    /// <para>Value passed to this property should be a multiple of 320 KiB, if this is not the case, the nearest multiple of 320 KiB below the given value is applied.</para>
    /// </remarks>
    [DefaultValue(3276800)]
    public long ChunkedUploadChunkSize
    {
      get => FChunkedUploadChunkSize;
      set
      {
        TElOneDriveDataStorage h = this;
        // Values are normalised rather than rejected: negatives are ignored and others are rounded
        // down to 320 KiB units within the 62,914,560-byte cap, so the getter may return a
        // different number than was set.
        h.SetChunkedUploadChunkSize(value);
      }
    }

    /// <summary>
    /// Large object threshold (in bytes).
    /// </summary>
    /// <remarks>The size of an object to be uploaded is compared against this threshold to determine if it should be streamed in a single HTTP request or 
    /// split to chunks, each uploaded in a separate request.</remarks>
    [DefaultValue(4194304)]
    public long ChunkedUploadThreshold
    {
      get => FChunkedUploadThreshold;
      set
      {
        TElOneDriveDataStorage h = this;
        // Negative values leave the threshold unchanged and values above 4,194,304 are clamped, so
        // the getter can return less than was set.
        h.SetChunkedUploadThreshold(value);
      }
    }

    /// <summary>
    /// OAuth2 configuration parameter - Client ID of the application used to connect to the cloud provider.
    /// </summary>
    public string ClientID
    {
      get => FClientId;
      set => FClientId = value;
    }

    /// <summary>
    /// OAuth2 configuration parameter - Client secret of the application used to connect to the cloud account.
    /// </summary>
    public string ClientSecret
    {
      get => FClientSecret;
      // Ignored when the redirect is the out-of-band value, in which case CreateOAuthClient sends
      // no secret.
      set => FClientSecret = value;
    }

    /// <summary>
    /// An underlying HTTP transport used for all the requests to the server.
    /// </summary>
    /// <remarks>
    /// <para>If the property value does not have the OutputStream property set, the storage component assigns an internal buffer to it.</para>
    /// <para>Default value: null</para>
    /// </remarks>
    public SBHTTPSClient.TElHTTPSClient HTTPClient
    {
      get => FHttpClient;
      set
      {
        TElOneDriveDataStorage h = this;
        // Changing the client frees the internal reply buffer, which a request in progress would
        // otherwise read.
        h.SetHttpClient(value);
      }
    }

    /// <inheritdoc/>
    public override bool Overwrite { get => FOverwrite; set => FOverwrite = value; }

    /// <inheritdoc/>
    public override bool PassthroughMode { get => FPassthroughMode; set => FPassthroughMode = value; }

    /// <summary>
    /// OAuth2 configuration parameter - Determines whether OAUTH2 token being generated should allow write operations.
    /// </summary>
    /// <remarks>If set, read-only scopes are requested during authorization.</remarks>
    public bool ReadOnly
    {
      get => FReadOnly;
      set => FReadOnly = value;
    }

    /// <summary>
    /// OAuth2 configuration parameter - Redirection URL.
    /// </summary>
    public string RedirectURL
    {
      get => FRedirectUrl;
      // An empty value selects the out-of-band redirect; the value is read only when
      // StartAuthorization builds the OAuth client.
      set => FRedirectUrl = value;
    }

    /// <summary>
    /// OAuth2 refresh token for this account.
    /// </summary>
    public string RefreshToken
    {
      get => FRefreshToken;
      // Can be saved after authorization and set again before StartAuthorization to skip the
      // interactive step; the storage updates it when the server issues a new one.
      set => FRefreshToken = value;
    }

    /// <summary>
    /// Specifies whether dta storage should attempt to detect company drives.
    /// </summary>
    [DefaultValue(TSBOneDriveDrivesUsage.oduNone)]
    public TSBOneDriveDrivesUsage UseCompanyDrives
    {
      get => FUseCompanyDrives;
      // Read at the next RefreshDrives, so a change does not affect drives already loaded.
      set => FUseCompanyDrives = value;
    }

    /// <summary>
    /// Specifies whether dta storage should attempt to detect groups drives.
    /// </summary>
    [DefaultValue(TSBOneDriveDrivesUsage.oduNone)]
    public TSBOneDriveDrivesUsage UseGroupsDrives
    {
      get => FUseGroupsDrives;
      // Also read by CreateOAuthClient to add the directory scope, so enabling it after
      // authorization leaves the current token without that scope.
      set => FUseGroupsDrives = value;
    }

    /// <summary>
    /// Specifies whether dta storage should attempt to detect personal user drives.
    /// </summary>
    [DefaultValue(TSBOneDriveDrivesUsage.oduDefault)]
    public TSBOneDriveDrivesUsage UseUserDrives
    {
      get => FUseUserDrives;
      // Read at the next RefreshDrives; oduNone disables the user pass, leaving the company and
      // group passes to find drives.
      set => FUseUserDrives = value;
    }
  }
}
