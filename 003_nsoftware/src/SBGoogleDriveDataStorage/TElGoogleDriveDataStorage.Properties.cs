namespace SBGoogleDriveDataStorage
{
					#pragma warning disable  3012
					#pragma warning disable  3013
					#pragma warning disable  3021
					using System.ComponentModel;
					using SBSharedResource;
					
					
					using SBDataStorage;

  using SBExpression;

  using SBSystem;

  using SBMessages;

  using SBCustomCertStorage;

  
	/// <summary>
	///   The GoogleDriveDataStorage component implements native Google Drive client.
	/// </summary>
	/// <remarks>
	///   <para>GoogleDriveDataStorage serves as a connector to a Google Drive service, providing easy access the resoruces stored there. Operating as a Data Storage Provider component, SBGoogleDriveDataStorage can be linked with other SecureBlackbox components via the <b>Storage</b> property, thus allowing those components to manage cryptographic objects inside containers in a Google Drive repository.</para>
	///   <para><b>More Information </b>GoogleDriveDataStorage uses the Google Drive API to access the Google Drive service. Please make sure to follow <A href="https://developers.google.com/identity/protocols/OAuth2">the instructions in Google's documentation</A> to get started with the component in your application.</para>
	/// </remarks>
	public partial class TElGoogleDriveDataStorage : TElCustomDataStorage
	{
		


		/// <summary>
		///   Enables or disables passthrough mode.
		/// </summary>
		/// <remarks>
		///   <para>Setting PassthroughMode to <i>True</i> enables special "passthrough" mode, in which DataStorage objects do not cache the content of the associated containers in memory. Instead, all the I/O to the containers is done as needed and directly with the target storage.</para>
		///   <para>By default, DataStorage components cache container contents, propagating all the modification to container at once and, from time to time, as needed. This does somewhat consume RAM but provides the best performance. If the access pattern to the backing storage changes significantly (sever limitations on the amount of stored objects are in place, the amount of objects is too large to fit into memory at once, ...), switching to passthrough mode improves the situation but causes various operations to become less efficient.</para>
		///   <para>Disabled by default, the PassthroughMode property can be safely enabled if necessary.</para>
		///   <para><b>Support for PassthroughMode varies depending on storage provider type and might require implementor's cooperation.</b></para>
		/// </remarks>
		public override bool PassthroughMode
		{
			get {
				// This override returns the private field directly, so a read always reflects the
				// last assignment made through this class.
				return FPassthroughMode;
			}
			set {
				// The setter only stores the flag, with no other step; switching modes does not
				// flush or reload anything cached so far.
				FPassthroughMode = value;
			}
		}
		
		/// <summary>
		///   Specifies whether access to Google Drive is performed in read-only mode.
		/// </summary>
		/// <remarks>
		///   <para>SBGoogleDriveDataStorage operates in both read-only and read/write modes, subject to the SDL being initialized accordingly. If you need the component to access Google Drive data in read/write mode, you must initialize the SDL with "-SBGDSReadonly 0" directive and/or "Authorization=full" connection string; and if the access to Google Drive data is to be provided in the read-only mode, you must initialize the SDL with "-SBGDSReadonly 1" directive and/or "Authorization=readonly" connection string.</para>
		///   <para>If the SDL is loaded without specifying "-SBGDSReadonly" directive and/or a value for Authorization connection string item, then ReadOnly property controls the read/write properties of the component.    </para>
		/// </remarks>
		[DefaultValue(typeof(bool), "False")]
		public bool ReadOnly
		{
			get {
				return FReadOnly;
			}
			set {
				// The field alone is set here; the attribute default of False only affects
				// designer serialization and does not initialize the field.
				FReadOnly = value;
			}
		}
		
		/// <summary>
		///   Redirect URL (callback) as set by the application.
		/// </summary>
		public string RedirectURL
		{
			get {
				return FRedirectURL;
			}
			set {
				// Kept verbatim, with no trimming, validation or null check, so any value the
				// application assigns is what the getter returns.
				FRedirectURL = value;
			}
		}
		
		/// <summary>
		///   The refresh token.
		/// </summary>
		/// <remarks>
		///   This member is populated with the refresh token, if one is returned by Google Drive API.  A token is returned if the application sets "offline" in AccessType member prior to window is opened.  Refreshtoken can be used to create access token for consequent use.
		/// </remarks>
		public string RefreshToken
		{
			get {
				return FRefreshToken;
			}
			set {
				// Stored as given, with no check; null or an empty string is kept as is, and the
				// getter hands back exactly what was last assigned.
				FRefreshToken = value;
			}
		}
		
		/// <summary>
		///   The root item to use as the parent for the objects accessed via the provider.
		/// </summary>
		/// <remarks>
		///   <para>The Root setting controls the behavior of the component when specifying <i>ItemIDs</i> in some other properties and methods. If the <b>Root</b> member is set to <b>Drive</b> (default), then <i>ItemIDs</i> that do not start with '/' are considered IDs and those prefixed with '/' are absolute paths in "My Drive" account. The paths may be specified using either "\" or "/" symbols as a path delimeter. Note that the directory structure of GoogleDrive is a bit different from a regular file system — it is that any FILE may contain other FILES and FOLDERS, not only folder can contain those.  Similarly, updating of the directory structure is different as well — in case "My Drive" folder tree is being edited, all I/O is performed by the component alone.  This is not the case when "Team Drive" is being accessed — in this case an internal exclusion mutex is required so that the virtual file system is in a consistent state for the duration of an I/O operation.</para>
		///   <para> If the <b>Root</b> member is set to <b>TeamDrive</b>, then the provider assumes that <i>ItemIDs</i> are relative to TeamDrive specified in <b>TeamDriveID</b>. Note that when browsing a Team drive, the first item returned in the recordset is the root item, which may be a convenient first <b>ItemID</b> to start a browse.</para>
		/// </remarks>
		[DefaultValue(typeof(TSBGoogleDriveRoot), "gdrDrive")]
		public TSBGoogleDriveRoot Root
		{
			get {
				return FRoot;
			}
			set {
				// Any enumeration value is stored without a range check, including a numeric cast
				// outside the declared members; the declared default is gdrDrive.
				FRoot = value;
			}
		}
		
		/// <summary>
		///   Specifies whether property updates change the Time-Last-Viewed property of an MS Drive item.
		/// </summary>
		/// <remarks>
		///   <para>This property controls the behavior of the GDS Provider when changing item properties: when SetFileProps, SetFileProp or WriteFile methods are called and a corrresponding argument is set to 'true', this or another timestamps are included in the update request to the server. This contributes to the traffic exchanged with the server, while the property itself has little value (Google Drive server maintains its own data model and provides item timestamps only in a limited way).</para>
		///   <para>By default, SBGDS will include timestamps into the update requests, mimicking the behavior of other data storage components under the same conditions. This can however contribute a noticeable overhead when executing large amounts of updates with traffic limits being tight. This default can be overridden with this property. Specifically, setting UpdateViewedDateOnWrite to False will cause the provider to omit the timestamps from all the update requests to the server.</para>
		/// </remarks>
		[DefaultValue(typeof(bool), "True")]
		public bool UpdateViewedDateOnWrite
		{
			get {
				return FUpdateViewedDateOnWrite;
			}
			set {
				// The declared default is True, but that attribute does not assign the field; the
				// initial value comes from wherever the field is set up.
				FUpdateViewedDateOnWrite = value;
			}
		}
		
		/// <summary>
		///   Specifies whether to use partial updates in GDS.
		/// </summary>
		[DefaultValue(typeof(bool), "True")]
		public bool UsePatchMethod
		{
			get {
				return FUsePatchMethod;
			}
			set {
				// Like the other flags, this is a plain store, so changing it needs no ordering
				// relative to the other properties.
				FUsePatchMethod = value;
			}
		}
		
		/// <summary>
		///   Controls whether or not to use the TeamDrive files/folders.
		/// </summary>
		/// <remarks>
		///   Enabling this member allows accessing Google's TeamDrive, shared files and folders in addition to regular "My Drive" partition.
		/// </remarks>
		[DefaultValue(typeof(bool), "False")]
		public bool UseTeamDrives
		{
			get {
				return FUseTeamDrives;
			}
			set {
				// Stored independently of Root; nothing here makes the two settings agree, so each
				// can be set in any order.
				FUseTeamDrives = value;
			}
		}
	}
					#pragma warning restore  3012
					#pragma warning restore  3013
					#pragma warning restore  3021
}
