/*
 * Wraps the group, group-membership and file/folder REST calls of the Box 2.0 API. Each method
 * logs its inputs at debug level when the global dumper is active, builds a request URL with one
 * of the Compose*Url helpers, and sends it with PerformGet, PerformPost, PerformPut or
 * PerformDelete. A status other than the one expected for that verb is passed to RaiseServerError
 * together with the parsed response. PUT bodies are first serialized from a TElJsonObject into a
 * rewound MemoryStream, while POST bodies are passed as JSON objects. Methods that take an Obj
 * load the response into it; GroupGet, GroupUpdate and ObjectGet then free that response, and
 * ObjectRestore frees it only when loading throws.
 */
using System;
using System.Text;
using System.IO;
using SBConstants;
using SBTypes;
using SBUtils;
using SBDataStorage;
using SBService;
using SBBoxDataStorageTypes;
using SBBoxDataStorageUtils;
using SBMessages;
using SBAppConstants;
using SBBase64;
using SBStrUtils;
using SBAsn1;
using SBHashFunction;
using SBX509;
using SBExtendedCertificateUtils;
using SBCustomCertStorage;
using SBRandomStorage;
using SBHMAC;
using SBPKCS15;
using SBSymmetricCrypto;
using SBECEGOST3410;
using SBSHA2;
using SBRSAKeyGenerationThread;
using SBWinCertStorage;
using SBRandom;
using SBCertManaging;
using SBCustomCertManager;
using SBASN1Tree;
using SBGOST34102012;
using SBCryptoProv;
using SBX509Extensions;
using SBTSPClient;
using SBSMIMEUtils;
using SBEncoding;
using SBPGPTypes;
using SBMIME;
using SBPGPUtils;
using SBCRLCommon;
using SBCMSUtils;
using SBSMIMETypes;
using SBMIMETypes;
using SBX509Utils;
using SBEncryptedPackageCore;
using SBJSON;
using SBPBKDF2;
using SBStreams;
using SBPGPKeys;
using SBADTControlsDotNet;
namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage
	{
/// <summary>
/// Fetches a single group. With Obj null the parsed JSON is returned to the caller. With Obj given,
/// the JSON is loaded into Obj and then freed, so that caller should read the data from Obj, not
/// from the returned reference.
/// </summary>
protected internal SBJSON.TElJsonObject GroupGet(string GroupId, string Fields, TElBoxGroup Obj)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            int Status;
          string URL = default(string);
            
            // All dumper output in this file uses the same guard: a dumper must exist and its
            // level must not be ddlNone. When logging is off, none of the string concatenations
            // below run.
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "GroupId: " + GroupId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Fields: " + Fields);
            if (Obj == null)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Obj: NULL");
            }
            
            // An empty second argument means no extra path segment, so the URL addresses the group
            // itself, with Fields added as the query selection.
            URL = this.GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, Fields);
            try
            {
              // The empty string is the ETag argument, so no conditional header is sent. The false
              // flag is passed the same way by every read in this file except the deletes.
              Status = PerformGet(URL, SBStrUtils.__Global.EmptyString, false, out Result);
                // Any status other than 200 counts as a failure for a group read. The response
                // object is passed by ref, so RaiseServerError can inspect it or replace it.
                if ( Status != 200 )
                    RaiseServerError(Status, ref Result);

            }
            finally
            {
                // Runs even when the request or the error handler throws, so the composed URL is
                // released on every path.
                SBUtils.__Global.ReleaseString(ref URL);

            }
            // Result can be null here, for example when nothing was parsed, so its Text is only
            // logged when an object exists.
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupGet", "Result: " + Result.Text);

            if (Obj != null )
            {
                try
                {
                    // The true argument is passed unconditionally here. ObjectGet, by contrast,
                    // passes whether Fields was non-empty.
                    Obj.Load(Result, true);
                }
                finally
                {
                    {
                        // The round trip through an object variable is needed because FreeAndNil
                        // takes a ref object. Casting back lets FreeAndNil's change to the
                        // variable reach Result. It sits in finally, so the response is freed even
                        // when Load throws.
                        object __TempObj = Result;
                        SBUtils.__Global.FreeAndNil(ref __TempObj);
                        Result = (SBJSON.TElJsonObject)__TempObj;
                    }

                }
            }

            // Either the live response (Obj null) or whatever FreeAndNil left in Result (Obj
            // given).
            return Result;
        }

/// <summary>
/// Lists groups. Passing empty strings for both id and custom path makes GroupComposeUrl address
/// the group collection instead of one group. The caller owns the returned JSON.
/// </summary>
protected internal SBJSON.TElJsonObject GroupList(string Fields)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            int Status;
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupList", "Fields: " + Fields);
            
            {
              string V = default(string);
                try
                {
                    // The URL is composed inside the try, so the finally below releases it even
                    // when PerformGet throws.
                    V = this.GroupComposeUrl(SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString, Fields);
                  Status = PerformGet(V, SBStrUtils.__Global.EmptyString, false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);
                        
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref V);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupList", "Result: " + Result.Text);

            // Nothing here frees Result, so the caller must free the returned object.
            return Result;
        }

/// <summary>
/// Sends Changes as a JSON PUT to one group. Changes must be non-null, because it is written to the
/// stream without a check. Obj handling matches GroupGet: when Obj is given, the response is loaded
/// into it and freed.
/// </summary>
protected internal SBJSON.TElJsonObject GroupUpdate(string GroupId, SBJSON.TElJsonObject Changes, TElBoxGroup Obj)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            int Status;
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone ) 
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "GroupId: " + GroupId);
            if (Changes != null)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Changes: " + Changes.Text);
              if (Obj == null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Obj: NULL");
            }
            
            {
              	string V = default(string);
              	// The request body is buffered in memory so it can be handed to PerformPut as a
              	// stream. It is created before the try so the finally can always free it.
              	MemoryStream ChangesStream = new MemoryStream();
                try
                {
                    // Fields is empty here, so the URL selects no fields; the server's default
                    // representation comes back in the response.
                    V = this.GroupComposeUrl(GroupId, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
                    
                    {
                      SBJSON.TElJsonObject A = Changes;
                        // Serialization leaves the stream position at the end of the written JSON.
                        A.Write(ChangesStream);
                    }
                    
                    // Rewinding is required. Without it, PerformPut would read from the end of the
                    // stream and send an empty body.
                    ChangesStream.Position = 0;
                    // The content type marks the body as JSON. As with the group reads, 200 is the
                    // only accepted status.
                    Status = PerformPut(V, SBStrUtils.__Global.EmptyString, ChangesStream, "application/json", false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);
                        
                }
                finally
                {
	                {
	                	// Frees the body stream on both the success and the exception path, then
	                	// releases the URL string.
	                	object __TempObj = ChangesStream;
	                	SBUtils.__Global.FreeAndNil(ref __TempObj);
	                	ChangesStream = (MemoryStream)__TempObj;
	                }
                    SBUtils.__Global.ReleaseString(ref V);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "GroupUpdate", "Result: " + Result.Text);

            // Same pattern as GroupGet: Load runs first, and the response is freed in finally
            // whether or not Load throws.
            if (Obj != null )
            {
                try
                {
                    Obj.Load(Result, true);
                }
                finally
                {
                    {
                        object __TempObj = Result;
                        SBUtils.__Global.FreeAndNil(ref __TempObj);
                        Result = (SBJSON.TElJsonObject)__TempObj;
                    }

                }
            }

            // With Obj given, this is whatever FreeAndNil left in Result, not the server's
            // response.
            return Result;
        }

/// <summary>
/// Builds a membership URL from the Box 2.0 base, the /group_memberships collection, an optional
/// "/" plus id, and a query part. The query always starts with '?'. A non-empty Fields adds
/// "fields=" plus the URL-encoded value and a trailing '&amp;'. Example: id "7" with no fields
/// gives base + "/group_memberships/7?". Id "7" with fields "role" gives base +
/// "/group_memberships/7?fields=role&amp;".
/// </summary>
protected internal string MembershipComposeUrl(string MembershipId, string Fields)
        {
          string Result = default(string);
          StringBuilder TempSB = new StringBuilder();
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone ) 
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "MembershipId: " + MembershipId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "Fields: " + Fields);
            }
            
{
            // The base and the collection name are fixed, so membership calls never go through a
            // configurable host.
            TempSB.Append("https://api.box.com/2.0");
            TempSB.Append("/group_memberships");
            // An empty id leaves the collection URL, which MembershipCreate relies on for its
            // POST.
            if ( !SBStrUtils.__Global.StringIsEmpty(MembershipId) )
            {
                TempSB.Append('/');
                TempSB.Append(MembershipId);
            }
            // The '?' is appended even when no parameter follows, so every result ends in '?' or
            // '&'.
            TempSB.Append('?');
            if ( !SBStrUtils.__Global.StringIsEmpty(Fields) )
            {
                TempSB.Append("fields");
                TempSB.Append('=');
                // Fields is encoded because it can contain separators such as commas that would
                // otherwise end up raw in the query.
                TempSB.Append(SBEncoding.__Global.URLEncode(Fields));
                TempSB.Append('&');
            }
            // The string is captured before the builder is freed below, so freeing TempSB does not
            // affect Result.
            Result = TempSB.ToString();
            
            {
              object __TempObj = TempSB;
              SBUtils.__Global.FreeAndNil(ref __TempObj);
             TempSB = (System.Text.StringBuilder)__TempObj;
            }
}
            
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipComposeUrl", "Result: " + Result);

            return Result;
        }

/// <summary>
/// Creates a membership by POSTing Props to the collection URL. Success is 201 Created, not 200.
/// Fields is put into the query so the server can limit what the returned membership contains.
/// </summary>
protected internal SBJSON.TElJsonObject MembershipCreate(SBJSON.TElJsonObject Props, string Fields)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            if (Props != null)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Props: " + Props.Text);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Fields: " + Fields);
            }
            
            {
            	string BaseUrl = default(string);
            	int Status;

                try
                {
                    BaseUrl = this.MembershipComposeUrl(SBStrUtils.__Global.EmptyString, Fields);
                    // Props is passed as the POST body object directly, with no stream step. The
                    // empty string is again the ETag argument.
                    Status = PerformPost(BaseUrl, SBStrUtils.__Global.EmptyString, Props, false, out Result);
                    // Only 201 is accepted. A 200 from this endpoint would also be passed to
                    // RaiseServerError.
                    if ( Status != 201 )
                        RaiseServerError(Status, ref Result);

                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipCreate", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Deletes one membership. The expected status is 204, and no Fields are sent because the response
/// has no content to select.
/// </summary>
protected internal void MembershipDelete(string MembershipId)
        {
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipDelete", "MembershipId: " + MembershipId);
            
            {
            	// The URL is composed outside any try, so if composing throws there is nothing to
            	// release yet.
            	string BaseUrl = MembershipComposeUrl(MembershipId, SBStrUtils.__Global.EmptyString);
              SBJSON.TElJsonObject ResultObj;
                // The delete calls pass true as the fourth argument, where the reads and writes
                // pass false.
                int Status = PerformDelete(BaseUrl, SBStrUtils.__Global.EmptyString, true, out ResultObj);
                // The URL is released right after the request and before the status check, so it
                // is freed even when RaiseServerError raises. It is not freed if PerformDelete
                // itself throws.
                SBUtils.__Global.ReleaseString(ref BaseUrl);
                if ( Status != 204 )
                    RaiseServerError(Status, ref ResultObj);

            }
        }

/// <summary>
/// Reads one membership by id. Fields becomes the URL-encoded fields query parameter. The caller
/// owns the returned JSON.
/// </summary>
protected internal SBJSON.TElJsonObject MembershipGet(string MembershipId, string Fields)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "MembershipId: " + MembershipId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "Fields: " + Fields);
            }
            
            {
            	string BaseUrl = default(string);
            	int Status;

                try
                {
                    // With an empty MembershipId this composes the bare collection URL, not a
                    // single-membership URL.
                    BaseUrl = this.MembershipComposeUrl(MembershipId, Fields);
                    Status = PerformGet(BaseUrl, SBStrUtils.__Global.EmptyString, false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);

                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipGet", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Lists the memberships of one group. The call goes through the group URL helper with the
/// "/memberships" segment, not through the membership helper.
/// </summary>
protected internal SBJSON.TElJsonObject MembershipListByGroup(string GroupId, string Fields)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "GroupId: " + GroupId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "Fields: " + Fields);
            }
            
            {
            	string BaseUrl = default(string);
            	int Status;

                try
                {
                    // The "/memberships" segment is placed after the group id by GroupComposeUrl,
                    // and Fields becomes its query.
                    BaseUrl = this.GroupComposeUrl(GroupId, "/memberships", Fields);
                    Status = PerformGet(BaseUrl, SBStrUtils.__Global.EmptyString, false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);

                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByGroup", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Lists the memberships of one user. This mirrors MembershipListByGroup but builds the URL from
/// the user side.
/// </summary>
protected internal SBJSON.TElJsonObject MembershipListByUser(string UserId, string Fields)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "UserId: " + UserId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "Fields: " + Fields);
            }
            
            {
            	string BaseUrl = default(string);
            	int Status;

                try
                {
                    // UserComposeUrl is given the same segment and field arguments that the group
                    // listing passes to GroupComposeUrl.
                    BaseUrl = this.UserComposeUrl(UserId, "/memberships", Fields);
                    Status = PerformGet(BaseUrl, SBStrUtils.__Global.EmptyString, false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);

                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipListByUser", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Updates a membership with a JSON PUT and returns the server's JSON, which the caller owns.
/// Unlike GroupUpdate there is no Obj to load, so the response is never freed here.
/// </summary>
protected internal SBJSON.TElJsonObject MembershipUpdate(string MembershipId, SBJSON.TElJsonObject Changes)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone ) 
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "MembershipId: " + MembershipId);
            if (Changes != null)
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "Changes: " + Changes.Text);
            }
            
            {
            	string BaseUrl = default(string);
            	// Created before the try, so the finally below can free it on every path,
            	// including a failed Changes.Write.
            	MemoryStream ChangesStream = new MemoryStream();
            	int Status;

                try
                {
                    BaseUrl = this.MembershipComposeUrl(MembershipId, SBStrUtils.__Global.EmptyString);
                    
                    {
                      // Changes must be non-null; it is only null-checked for logging above.
                      SBJSON.TElJsonObject A = Changes;
                        A.Write(ChangesStream);
                    }
                    
                    // Rewound for the same reason as in GroupUpdate: the body is read from the
                    // current position.
                    ChangesStream.Position = 0;
                    // 200 is the only accepted status for this update.
                    Status = PerformPut(BaseUrl, SBStrUtils.__Global.EmptyString, ChangesStream, "application/json", false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);

                }
                finally
                {
	                {
	                	// Frees the body stream, then releases the URL string, whether the PUT
	                	// succeeded or not.
	                	object __TempObj = ChangesStream;
	                	SBUtils.__Global.FreeAndNil(ref __TempObj);
	                	ChangesStream = (MemoryStream)__TempObj;
	                }
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "MembershipUpdate", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Copies a file or folder by POSTing to its "/copy" endpoint with a body that names the new parent
/// and, optionally, a new name. ETag is forwarded to PerformPost. Success is 201. The caller owns
/// the returned JSON.
/// </summary>
protected internal SBJSON.TElJsonObject ObjectCopy(string ObjectId, string ETag, string NewParentId, string NewName, string Fields, bool ObjectIsFolder)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ObjectId: " + ObjectId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ETag: " + ETag);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "NewParentId: " + NewParentId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "NewName: " + NewName);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "Fields: " + Fields);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            }
            
            {
            	string BaseUrl = default(string);

                try
                {
                    // ObjectIsFolder picks the URL builder. The file builder takes one more
                    // argument, passed as false here and in every other file call in this file.
                    if ( ObjectIsFolder )
                        BaseUrl = FolderComposeUrl(ObjectId, "/copy", Fields);
                    else
                        BaseUrl = FileComposeUrl(ObjectId, "/copy", Fields, false);

                    {
                      // The request body is built per call and freed in its own inner finally,
                      // separately from the URL's outer finally.
                      SBJSON.TElJsonObject Req = new SBJSON.TElJsonObject();
                        try
                        {
                            // The parent is written as a nested object holding an id, so a parent
                            // id "5" gives a body of the form {"parent":{"id":"5"}}.
                            Req["parent"] = new SBJSON.TElJsonObject();
                            (Req["parent"] as SBJSON.TElJsonObject ).SetStringValue("id", NewParentId);
                            // An empty NewName leaves "name" out of the body.
                            if ( !SBStrUtils.__Global.StringIsEmpty(NewName) )
                                Req.SetStringValue("name", NewName);
                          // Unlike the other POSTs in this file, the caller's ETag is passed
                          // instead of an empty string.
                          int Status = PerformPost(BaseUrl, ETag, Req, false, out Result);
                            if ( Status != 201 )
                                RaiseServerError(Status, ref Result);

                        }
                        finally
                        {
	                        {
	                        	// Req is freed before the outer finally releases BaseUrl, so both
	                        	// are cleaned up when the POST or the error handler throws.
	                        	object __TempObj = Req;
	                        	SBUtils.__Global.FreeAndNil(ref __TempObj);
	                        	Req = (SBJSON.TElJsonObject)__TempObj;
	                        }

                        }
                    }

                }
                finally
                {
                    // Releases the URL whichever branch composed it.
                    SBUtils.__Global.ReleaseString(ref BaseUrl);

                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectCopy", "Result: " + Result.Text);

            return Result;
        }

/// <summary>
/// Fetches file or folder metadata, from the trash when Trashed is set. With Obj given, the
/// response is loaded into Obj and freed, so the caller should read from Obj.
/// </summary>
protected internal SBJSON.TElJsonObject ObjectGet(string ObjectId, string ETag, string Fields, bool ObjectIsFolder, bool Trashed, TElBoxDataStorageObject Obj)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone ) 
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ObjectId: " + ObjectId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ETag: " + ETag);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Fields: " + Fields);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Trashed: " + SBUtils.__Global.SBBoolToStr(Trashed));
            if ( Obj == null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Obj: NULL");
            }
            
            
            {
            	string CustomUrl;
            	string URL;
            	
            	
            	// The trashed view of an item uses the "/trash" segment after its id. An empty
            	// segment addresses the live item.
            	if ( Trashed )
                    CustomUrl = "/trash";
                else
                    CustomUrl = SBStrUtils.__Global.EmptyString;
                // Folder and file URLs come from separate helpers, with CustomUrl and Fields
                // passed through unchanged.
                if ( ObjectIsFolder )
                    URL = FolderComposeUrl(ObjectId, CustomUrl, Fields);
                else
                    URL = FileComposeUrl(ObjectId, CustomUrl, Fields, false);
                  // ETag is forwarded, so the caller's tag goes with the read. Any status other
                  // than 200 is passed to RaiseServerError.
                  int Status = PerformGet(URL, ETag, false, out Result);
                    if ( Status != 200 )
                        RaiseServerError(Status, ref Result);

            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectGet", "Result: " + Result.Text);

            // The try/finally is the single statement under this if, so the response is freed only
            // when an Obj was supplied.
            if ( Obj != null )
                try
                {
                    // The second Load argument is true only when Fields was non-empty. For
                    // example, Fields "name,size" passes true, and an empty Fields passes false.
                    Obj.Load(Result, !SBStrUtils.__Global.StringIsEmpty(Fields));
                }
                finally
                {
	                {
	                	// Runs after Load even if Load throws, so the caller never receives a
	                	// response that was already loaded into Obj.
	                	object __TempObj = Result;
	                	SBUtils.__Global.FreeAndNil(ref __TempObj);
	                	Result = (SBJSON.TElJsonObject)__TempObj;
	                }
                }

            return Result;
        }

/// <summary>
/// Permanently removes a trashed file or folder by sending DELETE to its "/trash" URL. No fields
/// are requested, and 204 is the only accepted status.
/// </summary>
protected internal void ObjectPurge(string ObjectId, string ETag, bool ObjectIsFolder)
        {
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ObjectId: " + ObjectId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ETag: " + ETag);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectPurge", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            }
            
            
            {
            	string URL;
            	
            	
            	// Both branches target the trash entry, so purging an item that is not in the
            	// trash depends on what the server returns for that URL.
            	if ( ObjectIsFolder )
                    URL = FolderComposeUrl(ObjectId, "/trash", SBStrUtils.__Global.EmptyString);
                else
                    URL = FileComposeUrl(ObjectId, "/trash", SBStrUtils.__Global.EmptyString, false);
                SBJSON.TElJsonObject ResultObj;
                // ETag is forwarded with the delete, and the same true flag is used as in
                // MembershipDelete.
                int Status = PerformDelete(URL, ETag, true, out ResultObj);
                if ( Status != 204 )
                    RaiseServerError(Status, ref ResultObj);
                {
                    // The response object is freed after a 204 and after RaiseServerError returns.
                    // It is not freed if either call throws.
                    object __TempObj = ResultObj;
                    SBUtils.__Global.FreeAndNil(ref __TempObj);
                    ResultObj = (SBJSON.TElJsonObject)__TempObj;
                }

            }
        }

/// <summary>
/// Restores a trashed file or folder by POSTing to the item URL. An optional new parent and new
/// name go in the body, and success is 201. If Obj is given, the response is loaded into it and
/// still returned on success; it is freed only if loading fails.
/// </summary>
protected internal SBJSON.TElJsonObject ObjectRestore(string ObjectId, string NewParentId, string NewName, bool ObjectIsFolder, TElBoxDataStorageObject Obj)
        {
          SBJSON.TElJsonObject Result = default(SBJSON.TElJsonObject);
          
            
            if (SBDumper.__Global.Dumper != null  && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone )
                
            {
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "ObjectId: " + ObjectId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "NewParentId: " + NewParentId);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "NewName: " + NewName);
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "ObjectIsFolder: " + SBUtils.__Global.SBBoolToStr(ObjectIsFolder));
            if ( Obj == null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "Obj: NULL");
            }
            
            
            {
            	string URL;
            	
            	SBJSON.TElJsonObject Req = null;
            	
            	
            	// The item URL carries a fixed, explicit field list, so the restored item's
            	// response includes these properties without the caller naming them.
            	if ( ObjectIsFolder )
                    URL = this.FolderComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations");
                else
                    URL = this.FileComposeUrl(ObjectId, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", false);

                try
                {
	                 // With neither a new parent nor a new name, no body object is built and Req
	                 // stays null for the POST.
	                 if (  (SBStrUtils.__Global.StringIsEmpty(NewParentId)) && (SBStrUtils.__Global.StringIsEmpty(NewName)) ) 
	                     Req = null;
	 	               else
	                {
	                    // Name and parent are added independently. For example, only NewParentId
	                    // "9" gives a body of the form {"parent":{"id":"9"}}, with no name key.
	                    Req = new SBJSON.TElJsonObject();
	                    if ( !SBStrUtils.__Global.StringIsEmpty(NewName) )
	                        Req.SetStringValue("name", NewName);
	                    if ( !SBStrUtils.__Global.StringIsEmpty(NewParentId) )
	                    {
	                        // The parent is a nested object with an id, the same form ObjectCopy
	                        // uses.
	                        Req["parent"] = new SBJSON.TElJsonObject();
	                        (Req["parent"] as SBJSON.TElJsonObject ).SetStringValue("id", NewParentId);
	                    }
	                }
                  // No ETag is sent for a restore. 201 is the only accepted status.
                  int Status = PerformPost(URL, SBStrUtils.__Global.EmptyString, Req, false, out Result);
                    if ( Status != 201 )
                        RaiseServerError(Status, ref Result);
                }
                finally
                {
                    // Releases the URL and frees Req in both the success and the error case. Req
                    // may still be null here when no body was needed.
                    SBUtils.__Global.ReleaseString(ref URL);
                  	{
                  		object __TempObj = Req;
                    	
                    	SBUtils.__Global.FreeAndNil(ref __TempObj);
                    	Req = (SBJSON.TElJsonObject)__TempObj;
                    }
                }
            }

            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null )
            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "ObjectRestore", "Result: " + Result.Text);

            // The handling differs from GroupGet and ObjectGet: the response is not freed after a
            // successful Load.
            if ( Obj != null )
            {
                // Only a failure inside Load frees Result, so after success both Obj and the
                // caller hold the loaded data.
                try
                {
                    Obj.Load(Result, true);
                }
                catch (System.Exception )
                {
	                {
	                	// Frees the response before rethrowing, so a failed load does not also
	                	// leave an object for the caller to free.
	                	object __TempObj = Result;
	                	SBUtils.__Global.FreeAndNil(ref __TempObj);
	                	Result = (SBJSON.TElJsonObject)__TempObj;
	                }
                    // A bare rethrow keeps the original exception and its stack trace.
                    throw;
                }
            }

            // After a successful restore this is the live response, and the caller must free it
            // whether or not Obj was given.
            return Result;
        }
	}
}
