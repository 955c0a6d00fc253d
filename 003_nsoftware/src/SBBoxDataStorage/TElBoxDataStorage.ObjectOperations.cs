using System;
using System.ComponentModel;
using SBJSON;
using System.Security;
using SBUtils;
using SBConstants;
using SBDataStorage;
using SBX509;
using SBSMIME;
using SBHTTPUtil;
using SBHTTPSCommon;
using SBHTTPSClient;
using SBHTTPS;
using SBHTTPSServer;
using SBMIMEUtil;
using SBBoxCommon;

namespace SBBoxDataStorage
{
	public partial class TElBoxDataStorage : TElCustomDataStorage
	{
		///<summary>
		/// <para>Retrieves a single file by its ID.</para>
		///</summary>
		///<param name="ID"> <para> File ID.</para> </param>
		///<remarks>
		/// <para>Retrieves a single file by its ID. As opposed to GetObjectByPath, this function does not find or create the file. If a file with such ID is not found in Box, the method fails with exception (such as SBBoxCommon::BOX_ERROR_ITEM_NOT_FOUND) is thrown.</para>
		/// </remarks>
		public TElBoxFile AcquireTrashedFile(string ID)
		{
			// transaction is only an alias for this, so calls made through it reach this same
			// instance.
			TElBoxDataStorage transaction = this;			
			// The dumper is checked first, so the log strings are built only when a dumper is set
			// and its level is not ddlNone.
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "ID: " + ID);
			// The two trailing flags are false, true here, true, false in AcquireFolder and true,
			// true in AcquireTrashedFolder. Keep them in step with the type the result is cast to.
			// The field list is the same one CopyObject requests for files.
			TDSAcquireParameters parameters = new TDSAcquireParameters(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count", false, true);
			TElBoxFile result;
			// The finally block frees the parameters whether DSAcquireObject returns or throws.
			// Only the parameters are freed here; the returned object goes to the caller.
			try 
			{
				// The cast uses as, so an object of any other type comes back as null instead of
				// throwing. The null branch of the log below covers that case.
				result = DSAcquireObject(parameters) as TElBoxFile;
			}
			finally
			{
			    // FreeAndNil takes a ref object, and a ref argument must match the parameter type
			    // exactly, so the parameters are first copied into an object local. Nulling temp
			    // leaves the parameters variable itself unchanged.
			    object temp = parameters;
			    SBUtils.__Global.FreeAndNil(ref temp);
            }
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result ID: " + result.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result ETag: " + result.ETag);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result Description: " + result.Description);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFile", "Result: NULL");
			}
			// Null is returned when DSAcquireObject yields null or an object that is not a
			// TElBoxFile.
			return result;
		}

		///<summary>
		/// <para>Retrieves a single folder by its ID.</para>
		///</summary>
		///<param name="ID"> <para> Folder ID.</para> </param>
		///<remarks>
		/// <para>Retrieves a single folder by its ID. As opposed to GetObjectByPath, this function does not find or create the folder. If a folder with such ID is not found in Box, the method fails with exception (such as SBBoxCommon::BOX_ERROR_ITEM_NOT_FOUND) is thrown.</para>
		/// </remarks>
		public TElBoxFolder AcquireFolder(string ID)
		{
			TElBoxDataStorage transaction = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "ID: " + ID);
			// Same folder field list as AcquireTrashedFolder and the folder branch of CopyObject.
			// Only the last flag differs from AcquireTrashedFolder.
			TDSAcquireParameters parameters = new TDSAcquireParameters(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", true, false);
			TElBoxFolder result;
			try 
			{
				result = DSAcquireObject(parameters) as TElBoxFolder;
			}
			finally
			{
			    // Same ref-object copy as in AcquireTrashedFile, so the parameters are freed even
			    // when the acquire throws.
			    object temp = parameters;
			    SBUtils.__Global.FreeAndNil(ref temp);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result ID: " + result.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result ETag: " + result.ETag);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result Description: " + result.Description);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireFolder", "Result: NULL");
			}

			return result;
		}

		///<summary>
		/// <para>Retrieves a single trashed folder by its ID.</para>
		///</summary>
		///<param name="ID"> <para> Folder ID.</para> </param>
		///<remarks>
		/// <para>Retrieves a single trashed folder by its ID. As opposed to GetObjectByPath, this function does not find or create the folder. If a folder with such ID is not found in Box, the method fails with exception (such as SBBoxCommon::BOX_ERROR_ITEM_NOT_FOUND) is thrown.</para>
		/// </remarks>
        public TElBoxFolder AcquireTrashedFolder(string ID)
		{
			TElBoxDataStorage transaction = this;
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "ID: " + ID);
			// Identical to AcquireFolder except that the last flag is true.
			TDSAcquireParameters parameters = new TDSAcquireParameters(ID, SBStrUtils.__Global.EmptyString, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations", true, true);
			TElBoxFolder result;
			try 
			{
				result = DSAcquireObject(parameters) as TElBoxFolder;
			}
			finally
			{
			    object temp = parameters;
			    SBUtils.__Global.FreeAndNil(ref temp);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result ID: " + result.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result ETag: " + result.ETag);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result Description: " + result.Description);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "AcquireTrashedFolder", "Result: NULL");
			}
			return result;
		}

		///<summary>
		/// <para>Copies a file or folder to the provided folder.</para>
		///</summary>
		///<param name="Obj"> <para> Object to copy.</para> </param>
		///<param name="Destination"> <para> Destination folder.</para> </param>
		///<remarks>
		/// <para>Creates a copy of the source object. Both objects are located on the same data storage. The new copy can be stored under same or different parent folder. The function will fail is the destination folder already contains an object with identical name.</para>
		/// </remarks>
		public TElBoxDataStorageObject CopyObject(TElBoxDataStorageObject Obj, TElBoxFolder Destination)
		{
			TElBoxDataStorage transaction = this;
			// Delegates to the three-argument overload with an empty NewName.
			return CopyObject(Obj, Destination, SBStrUtils.__Global.EmptyString);
		}

		///<summary>
		/// <para>Copies a file or folder to the provided folder.</para>
		///</summary>
		///<param name="Obj"> <para> Object to copy.</para> </param>
		///<param name="Destination"> <para> Destination folder.</para> </param>
		///<param name="NewName"> <para> New name of the file or folder.</para> </param>
		///<remarks>
		/// <para>Creates a copy of the source object. Both objects are located on the same data storage. The new copy can be stored under same or different parent folder. The function will fail is the destination folder already contains an object with identical name.</para>
		/// </remarks>
		public TElBoxDataStorageObject CopyObject(TElBoxDataStorageObject Obj, TElBoxFolder Destination, string NewName)
		{
			TElBoxDataStorage transaction = this;
			// Handler starts as null and is passed by ref to DSCopyObject. Its value afterwards is
			// not used here.
			TElCustomDataStorageSecurityHandler Handler = null;
			// This check must stay ahead of the logging block. That block reads Obj.ID and
			// Destination.ID, which would throw NullReferenceException instead of error 129030.
			if ((Obj == null) || (Destination == null))
				throw new EElBoxDataStorageError(129030, "Invalid operation parameter(s)");

			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj ID: " + Obj.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj Description: " + Obj.Description);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Obj ParentID: " + Obj.ParentID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Destination ID: " + Destination.ID);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Destination Description: " + Destination.Description);
				SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "NewName: " + NewName);
			}
			
			TDSCopyParameters parameters;
			// The field list follows the source type and matches the lists that AcquireFolder and
			// AcquireTrashedFile request. A copy is therefore asked for the same fields as an
			// acquired item of the same kind.
			if (Obj is TElBoxFolder)
				parameters = new TDSCopyParameters(Destination.ID, NewName, "sequence_id,etag,name,created_at,modified_at,description,size,created_by,modified_by,trashed_at,purged_at,content_created_at,content_modified_at,owned_by,shared_link,folder_upload_email,parent,path_collection,item_status,sync_state,has_collaborations");
			else
				parameters = new TDSCopyParameters(Destination.ID, NewName, "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,path_collection,item_status,version_number,comment_count");
			TElBoxDataStorageObject result;
			try 
			{
				// NewName is passed on as given. The two-argument overload sends the empty string.
				result = transaction.DSCopyObject(Obj, parameters, ref Handler, null) as TElBoxDataStorageObject;
			}
			finally
			{
			    // Same ref-object copy as in AcquireTrashedFile, so the parameters are freed even
			    // when the copy throws.
			    object temp = parameters;
			    SBUtils.__Global.FreeAndNil(ref temp);
			}
			if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				if (result != null)
				{
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result ID: " + result.ID);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result Description: " + result.Description);
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result ParentID: " + result.ParentID);
				}
				else
					SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, transaction.InternalObjectID, "Cloud", "SBBoxDataStorage", "TElBoxDataStorage", "CopyObject", "Result: NULL");
			}
			
			return result;
		}

		///<summary>
		/// <para>Retrieves information about the account assosiated with the data storage.</para>
		///</summary>
		///<remarks>
		/// <para>Retrieves information about the account assosiated with the data storage. The information includes the account address, quota, and type (free/paid).</para>
		/// </remarks>
		public TElBoxUser GetAccountInfo()
		{
			TElBoxDataStorage transaction = this;
			// The "me" argument asks for the signed-in account. A null reply returns null before
			// any TElBoxUser is created, so on that path the caller gets null rather than an
			// exception.
			TElJsonObject jsonUserInfo = transaction.UserGet("me", SBStrUtils.__Global.EmptyString, null);
			if (jsonUserInfo == null)
				return null;
			TElBoxUser userInfo = new TElBoxUser(this);
			object temp;
			try
			{
				// The JSON is freed right after Load, so everything userInfo needs must be taken
				// during Load.
				userInfo.Load(jsonUserInfo, false);
				temp = jsonUserInfo;
				SBUtils.__Global.FreeAndNil(ref temp);
			}
			catch (Exception)
			{
				// If Load fails, both the partly loaded user and the JSON are freed before the
				// rethrow, so the caller never receives a half-built object. On success the caller
				// owns the returned user.
				temp = userInfo;
				SBUtils.__Global.FreeAndNil(ref temp);
				temp = jsonUserInfo;
				SBUtils.__Global.FreeAndNil(ref temp);
				throw;
			}
			return userInfo;
		}

		///<summary>
		/// <para>Retrieves the list of trashed objects.</para>
		///</summary>
		///<param name="Objects"> <para> The list object to be populated with information about objects.</para> </param>
		///<remarks>
		/// <para>This method retrieves the list of all trashed objects and populates the Objects list with values obtained from the server. The method fails with exception if the operationg is not successful.</para>
		/// </remarks>
		public void ListTrashed(TElDataStorageObjectList Objects)
		{
			// This list merges the file and folder fields so that one request serves both kinds of
			// trashed item. Unlike the single-item lists, it does not include path_collection.
			TDSListParameters parameters = new TDSListParameters("trash", "sequence_id,etag,sha1,name,description,size,created_at,modified_at,trashed_at,purged_at,content_created_at,content_modified_at,created_by,modified_by,owned_by,shared_link,parent,item_status,folder_upload_email,version_number,comment_count,sync_state,has_collaborations", 0, 0);
			try 
			{
				DSList(parameters, Objects);
			}
			finally
			{
			    // Freed in finally, so a failing DSList does not leave the parameters behind.
			    // Objects keeps whatever DSList put into it.
			    object temp = parameters;
			    SBUtils.__Global.FreeAndNil(ref temp);
			}
		}

		///<summary>
		/// <para>Purges an object from the trash.</para>
		///</summary>
		///<param name="Obj"> <para> Object to purge.</para> </param>
		///<remarks>
		/// <para>This method purges the object from the trash. The object cannot be restored from the trash once it is purged.</para>
		/// </remarks>
		public void PurgeObject(ref TElBoxDataStorageObject Obj)
		{
			TElBoxDataStorage transaction = this;
			// A null Obj fails the type test, falls through to FilePurge and throws
			// NullReferenceException when Obj.ID is read. The ETag sent is the one held on Obj.
			if (Obj is TElBoxFolder)
				transaction.FolderPurge(Obj.ID, Obj.ETag);
			else
				transaction.FilePurge(Obj.ID, Obj.ETag);
		}

		/// <summary>
		/// <para>Restores the object to its original location in Box.</para>
		/// </summary>
		/// <param name="Obj"> <para> File or folder to restore.</para> </param>
		/// <remarks>
		/// <para>Restores the file or folder from the Trash to its original location. If the original location is no longer accessible, the user will receive a 409 Conflict response.</para>
		/// </remarks>
		public void RestoreObject(TElBoxDataStorageObject Obj)
		{
			TElBoxDataStorage transaction = this;
			// The null is cast to TElBoxFolder so that the call binds to the three-argument
			// overload. The object is restored to its original folder with an empty new name.
			transaction.RestoreObject(Obj, (TElBoxFolder) null, SBStrUtils.__Global.EmptyString);
		}

		/// <summary>
		/// <para>Retsores the object to its original location in Box or to the new location.</para>
		/// </summary>
		/// <param name="Obj"> <para> File or folder to restore.</para> </param>
		/// <param name="NewParent"> <para> New parent folder for the file or folder. Set to null if the  file or folder should be restored to its original folder.</para> </param>
		/// <param name="NewName"> <para> New name of the file or folder.</para> </param>
		/// <remarks>
		/// <para>Restores the file or folder from the Trash to its original location, or to the new location, and optionally renames the object when restoring it from the trash.</para>
		/// <para>In case of conflicts, the user will receive a 409 Conflict response:</para>
		/// <para>&bull; If the item's original location is in the trash, and the original location has another child with the same name, the API response will include a context_info object. This object contains a conflicts array, which contains information on the item that is in the way.</para>
		/// <para>&bull; If the item's original location has been deleted, and the trash is inaccessible, the item itself can't be restored, and the API response will include a context_info object. This object contains a conflicts array with the trashed location itself.</para>
		/// <para>&bull; If an item is being restored to a different location than its original location, then the new location's ID will need to be specified with the parent parameter, else user will get an parent_not_found response.</para>
		/// </remarks>
		public void RestoreObject(TElBoxDataStorageObject Obj, TElBoxFolder NewParent, string NewName)
		{
			TElBoxDataStorage transaction = this;
			string parent;
			// A null NewParent becomes an empty parent ID. The remarks above tie this to restoring
			// into the original folder.
			if (NewParent == null)
				parent = SBStrUtils.__Global.EmptyString;
			else
				parent = NewParent.ID;
			// As in PurgeObject, a null Obj reaches FileRestore and throws NullReferenceException
			// on Obj.ID. Obj itself is also handed over along with its ID.
			if (Obj is TElBoxFolder)
				transaction.FolderRestore(Obj.ID, parent, NewName, Obj);
			else
				transaction.FileRestore(Obj.ID, parent, NewName, Obj);

		}

		#region [Public]
	  
		/// <summary>
		/// <para>The application identifier.</para>
		/// </summary>
		/// <value>
		/// <para>Contains the "OAuth 2.0" application identifier.</para>
		/// </value>
		public string ClientID 
		{
			get
			{
				return FClientID;
			}
			set
			{
				FClientID = value;
			}
		}
	  
		/// <summary>
		/// <para>The application secret.</para>
		/// </summary>
		/// <value>
		/// <para>Contains the "OAuth 2.0" application secret.</para>
		/// </value>
		public string ClientSecret 
		{
			get
			{
				return FClientSecret;
			}
			set
			{
				FClientSecret = value;
			}
		}
	  
		/// <summary>
		/// <para>An underlying HTTP/S client.</para>
		/// </summary>
		/// <value>
		/// <para>Refer this property to wire the HTTP/S client object to the currenly used Box data storage.</para>
		/// </value>
		public TElHTTPSClient HTTPClient 
		{
			get
			{
				return FHttpClient;
			}
			set
			{
				TElBoxDataStorage transaction = this;
				// The setter goes through SetHttpClient instead of writing FHttpClient, while the
				// getter reads the field directly. New code that assigns the client should also go
				// through SetHttpClient.
				transaction.SetHttpClient(value);
			}
		}
		 
		/// <summary>
		/// <para>Controls whether the component will store active HTTP connections during a file upload or download.</para>
		/// </summary>
		/// <value>
		/// <para>Switching this property on instructs the TElBoxDataStorage component to avoid actual reconnecting to the server when uploading or downloading a file. This property is not in the DataStorage design-time editor as you need to set it only when you are writing server applications.</para>
		/// </value>
		public override bool PassthroughMode 
		{
		    get { return FPassthroughMode; }
		    set { FPassthroughMode = value; }
		}

		/// <summary>
		/// <para>This URL will be used as a redirection URL from Box OAuth site.</para>
		/// </summary>
		/// <value>
		/// <para>Owners of applications that are using Box for Developers APIs must register the HTTP/S address to which Box should redirect  the authenitcated user after authorization of the application has been granted. Set the property to that URL.</para>
		/// </value>
		/// <remarks>
		/// <para>This property allows to set the redirect url of the Box datastorage.</para>
		/// </remarks>
		public string RedirectURL 
		{
			get
			{
				return FRedirectURL;
			}
			set
			{
				FRedirectURL = value;
			}
		}
	  
		/// <summary>
		/// <para>This token is used for refreshing an access token in situations when access token expiration time is known to be past.</para>
		/// </summary>
		/// <value>
		/// <para>When access token expires or becomes invalid (this is usually possible after user de-authorizes the application). Refreshing an access token using a refresh token extends user session by 60 days. Each refresh token may only be used once, and is only valid for 60 days, and only once it has been exchanged for an access token.</para>
		/// </value>
		public string RefreshToken 
		{
			get
			{
				return FRefreshToken;
			}
			set
			{
				FRefreshToken = value;
			}
		}

		#endregion

		#region [Protected]

		/// <summary>
		/// <para>Whether ETags must be sent by the client and checked if file or folder is requested for update or delete.</para>
		/// </summary>
		/// <value>
		/// <para>This property is on by default and instructs the Component to set the If-Match HTTP header using the value from the ETag field of the UpdateParameters collections and DeleteParameters fields of the DataStorage. Although by default it is in the default value and its value is an empty string, you should assign ETags if you want to use this facility. See the BOX API documentation for details.</para>
		/// </value>
		[DefaultValue(true)]
		public bool UseETags 
		{
		    // DefaultValue(true) only tells designers and serializers which value counts as the
		    // default. It does not assign FUseETags.
		    get { return FUseETags; }
		    set { FUseETags = value; }
		}
		
		#endregion
		
		#region [Runtime]
		 
		/// <summary>
		/// <para>The authentication access token.</para>
		/// </summary>
		/// <value>
		/// <para>The BOX server responds with this token when authentication is successful. </para>
		/// </value>
		[Browsable(false)]
		public string AccessToken 
		{
			// The token can only be read here. Browsable(false) keeps it out of the designer
			// property grid.
			get
			{
			    return FAccessToken;
			}
		}
	  
		/// <summary>
		/// <para>The expiration time of the access token.</para>
		/// </summary>
		/// <value>
		/// <para>The BOX server may include the expiration time of the access token it has sent to the client. This property designates the expiration time.</para>
		/// </value>
		[Browsable(false)]
		public DateTime AccessTokenExpiration 
		{
			get
			{
			    // Returns the stored FAccessTokenExpiresAt as it is, with no check against the
			    // current time.
			    return FAccessTokenExpiresAt;
			}
		}
	  
		/// <summary>
		/// <para>Provides access to the groups management interface.</para>
		/// </summary>
		/// <value>
		/// <para>Provides access to the groups management interface.</para>
		/// </value>
		[Browsable(false)]
		public TElBoxGroups Groups 
		{
			get
			{
				return FGroups;
			}
		}

		/// <summary>
		/// <para>Provides access to the users management interface.</para>
		/// </summary>
		/// <value>
		/// <para>Provides access to the users management interface.</para>
		/// </value>
		[Browsable(false)]
		public TElBoxUsers Users 
		{
			get
			{
				return FUsers;
			}
		}

		#endregion
		
	}
}
