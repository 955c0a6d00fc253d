using System;
using SBUtils;
using SBSimpleProperties;
using SBJSONUtil;
using System.Security.Cryptography.X509Certificates;
using SBCustomDataStorage;
using SBDataStorage;
using SBTimeUtils;
using SBX509;
using SBHTTPConnection;
using SBHTTPConnectionTransport;
using SBMemoryDataStorage;
using SBAsync;
using SBHTTPConnectionCommon;
using SBAESUtils;
using SBAccessTokens;
using SBMessageQueue;
using SBJSONParser;
using SBProgressInfo;
using SBHTTPClient;
using SBHTTPTransport;
using SBStrUtils;
using SBPublicKeyCrypto;
using SBRSACrypto;
using SBProtocolUtils;
using SBBase64;
using SBHTTPUtils;
using SBConverter;
using SBBufferUtils;
using SBPublicKeyAlgorithm;
using SBWebUtils;
using SBHTTPS;
using SBConstants;
using SBCustomCertStorage;

namespace SBGoogleDriveDataStorage
{
    /// <summary>
    /// [Title("Google drive acquire parameters class")]
    /// [Description("This class contains all possible parameters for Google drive acquire operation.")]
    /// </summary>
    class TElGoogleDriveAcquireParams : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Holds the ID of the Drive item to fetch and the fields to return; both strings are
        /// released in Destroy.
        /// </summary>
        protected internal String FFields;
        protected internal String FID;
        /// <summary>
        /// Public constructor containing all parameters for Google drive acquire operation.
        /// </summary>
        /// <param name="AID">ID parameter.</param>.
        /// <param name="AFields">Fields parameter.</param>.
        public TElGoogleDriveAcquireParams(String AID, String AFields)
        {
            FFields = AFields;
            FID = AID;
        }
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FID);
            base.Destroy();
        }
        /// <summary>
        /// Fields parameter.
        /// </summary>
        public String Fields
        {
            get
            {
                return FFields;
            }
        }
        /// <summary>
        /// ID parameter.
        /// </summary>
        public String ID
        {
            get
            {
                return FID;
            }
        }
    }

    /// <summary>
    /// [Title("Google drive list parameters class")]
    /// [Description("This class contains all possible parameters for Google drive list operation.")]
    /// </summary>
    class TElGoogleDriveListParams : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// NextPageToken is not taken from the caller: both constructors start it empty, separate
        /// from the incoming PageToken.
        /// </summary>
        protected internal string FFields;
        protected internal int FMaxResults;
        protected internal string FNextPageToken;
        protected internal string FPageToken;
        protected internal string FQuery;
        /// <summary>
        /// These two options are only supplied by the six-argument constructor; the shorter one
        /// turns team drive items off and leaves the team drive ID empty.
        /// </summary>
        protected internal bool FIncludeTeamDriveItems;
        protected internal string FTeamDriveId;
        /// <summary>
        /// Public constructor containing all parameters for Google drive list operation.
        /// </summary>
        /// <param name="AQuery">Query parameter.</param>.
        /// <param name="AFields">Fields parameter.</param>.
        /// <param name="APageToken">PageToken parameter.</param>.
        /// <param name="AMaxResults">MaxResults parameter.</param>.
        public TElGoogleDriveListParams(string AQuery, string AFields, string APageToken, int AMaxResults, bool AIncludeTeamDriveItems, string ATeamDriveId)
        {
            FFields = AFields;
            FMaxResults = AMaxResults;
            // Always starts empty, whatever PageToken is passed in.
            FNextPageToken = SBStrUtils.__Global.EmptyString;
            FPageToken = APageToken;
            FQuery = AQuery;
            FIncludeTeamDriveItems = AIncludeTeamDriveItems;
            FTeamDriveId = ATeamDriveId;
        }


        /// <summary>
        /// Shorter form for requests that do not involve team drives.
        /// </summary>
        public TElGoogleDriveListParams(string AQuery, string AFields, string APageToken, int AMaxResults)
        {
            FFields = AFields;
            FMaxResults = AMaxResults;
            FNextPageToken = SBStrUtils.__Global.EmptyString;
            FPageToken = APageToken;
            FQuery = AQuery;
            FIncludeTeamDriveItems = false;
            FTeamDriveId = SBStrUtils.__Global.EmptyString;
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FNextPageToken);
            SBUtils.__Global.ReleaseString(ref FPageToken);
            SBUtils.__Global.ReleaseString(ref FQuery);
            SBUtils.__Global.ReleaseString(ref FTeamDriveId);
            base.Destroy();
        }
        /// <summary>
        /// Fields parameter. Specify any combination of the following resource's properties to return these.
        /// </summary>
        public String Fields
        {
            get
            {
                return FFields;
            }
        }
        /// <summary>
        /// Maxresults parameter. The maximum number of files to return per page.
        /// </summary>
        public int MaxResults
        {
            get {
                return FMaxResults;
            } 
        }
        /// <summary>
        /// NextPageToken parameter.
        /// </summary>
        public string NextPageToken
        {
            get {
                return FNextPageToken;
            } 
        }
        /// <summary>
        /// Pagetoken parameter. The token for continuing a previous list request on the next page.
        /// </summary>
        public string PageToken
        {
            get {
                return FPageToken;
            }
        }
        /// <summary>
        /// Query parameter. Specification of search parameters.
        /// </summary>
        public string Query
        {
            get {
                return FQuery;
            }
        }
        /// <summary>
        /// Whether data from team drives should be included in the result or not.
        /// </summary>
        public bool IncludeTeamDriveItems
        {
            get
            {
                return FIncludeTeamDriveItems;
            }
        }

        public string TeamDriveId
        {
            get
            {
                return FTeamDriveId;
            }
        }
    }

    /// <summary>
    /// [Title("Google drive copy parameters class")]
    /// [Description("This class contains all possible parameters for Google drive copy operation.")]
    /// </summary>
    class TElGoogleDriveCopyParams : SBBaseClasses.TSBDisposableBase
    {
        
		protected internal string FDescription;
        /// <summary>
        /// Held as a clone of the caller's array, so later changes to the original do not affect
        /// it.
        /// </summary>
        protected internal string[] FDestinations;
        protected internal string FFields;
        protected internal string FName;
        protected internal bool FKeepRevisionForever;
        protected internal bool FStarred;
        /// <summary>
        /// Public constructor containing all parameters for Google drive copy operation.
        /// </summary>
        /// <param name="AName">Name parameter.</param>.
        /// <param name="ADescription">Description parameter.</param>.
        /// <param name="AStarred">Starred parameter.</param>.
        /// <param name="ADestinations">Destinations parameter.</param>.
        /// <param name="AKeepRevisionForever">KeepRevisionForever parameter.</param>.
        /// <param name="AFields">Fields parameter.</param>.
        public TElGoogleDriveCopyParams(String AName, String ADescription, bool AStarred, string[] ADestinations, bool AKeepRevisionForever, string AFields)
        {
            FDescription = ADescription;
            // CloneArray decouples this copy from the caller's array, which matters because
            // Destroy releases the array.
            FDestinations = SBBufferUtils.__Global.CloneArray(ADestinations);
            FFields = AFields;
            FName = AName;
            FKeepRevisionForever = AKeepRevisionForever;
            FStarred = AStarred;
        }
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FName);
            // Releases the cloned array, not the caller's original.
            SBUtils.__Global.ReleaseArray(ref FDestinations);
            base.Destroy();
        }
        /// <summary>
        /// Description parameter. 
        /// </summary>
        public string Description
        {
            get {
                return FDescription;
            } 
        }
        /// <summary>
        /// Destinations parameter. 
        /// </summary>
        public String[] Destinations
        {
            get {
                return FDestinations;
            } 
        }
        /// <summary>
        /// Fields parameter. 
        /// </summary>
        public String Fields
        {
            get
            {
                return FFields;
            }
        }
        /// <summary>
        /// Name parameter. 
        /// </summary>
        public String Name
        {
            get
            {
                return FName;
            }
        }
        /// <summary>
        /// KeepRevisionForever parameter. 
        /// </summary>
        public bool KeepRevisionForever
        {
            get
            {
                return FKeepRevisionForever;
            }
        }
        /// <summary>
        /// Starred parameter.
        /// </summary>
        public bool Starred
        {
            get {
                return FStarred;
            } 
        }
    }
    /// <summary>
    /// [Title("Google drive create parameters class")]
    /// [Description("This class contains all possible parameters for Google drive create operation.")]
    /// </summary>
    class TElGoogleDriveCreateParams : SBBaseClasses.TSBDisposableBase
    {
        
		protected internal string FDescription;
        protected internal string FFields;
        protected internal string FMimeType;
        protected internal string FName;
        /// <summary>
        /// Starts as null, and unlike the Box and OneDrive result fields it is freed in Destroy, so
        /// an object stored here is owned by these parameters.
        /// </summary>
        protected internal TElGoogleDriveDataStorageObject FObj;
        protected internal string[] FParents;
        protected internal bool FKeepRevisionForever;
        protected internal bool FStarred;
        /// <summary>
        /// Public constructor containing all parameters for Google drive create operation.
        /// </summary>
        /// <param name="AName">Name parameter.</param>.
        /// <param name="ADescription">Description parameter.</param>.
        /// <param name="AMimeType">MimeType parameter.</param>.
        /// <param name="AStarred">Starred parameter.</param>.
        /// <param name="AParents">Parents parameter.</param>.
        /// <param name="AKeepRevisionForever">KeepRevisionForever parameter.</param>.
        /// <param name="AFields">Fields parameter.</param>.
        public TElGoogleDriveCreateParams(String AName, String ADescription, string AMimeType, bool AStarred, string[] AParents, bool AKeepRevisionForever, string AFields)
        {
            FDescription = ADescription;
            FFields = AFields;
            FMimeType = AMimeType;
            FName = AName;
            FObj = null;
            // Parents is cloned, as Destinations is in the copy parameters.
            FParents = SBBufferUtils.__Global.CloneArray(AParents);
            FKeepRevisionForever = AKeepRevisionForever;
            FStarred = AStarred;
        }
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FFields);
            SBUtils.__Global.ReleaseString(ref FMimeType);
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseArray(ref FParents);
            // FreeAndNil takes an object by ref, so the field goes through a local and is written
            // back, leaving FObj null afterwards.
            object a = FObj;
            SBUtils.__Global.FreeAndNil(ref a);
            FObj = (TElGoogleDriveDataStorageObject)a;
            base.Destroy();
        }
        /// <summary>
        /// Description parameter. 
        /// </summary>
        public string Description
        {
            get {
                return FDescription;
            } 
        }
        /// <summary>
        /// Fields parameter. 
        /// </summary>
        public String Fields
        {
            get
            {
                return FFields;
            }
        }
        /// <summary>
        /// MimeType parameter. 
        /// </summary>
        public string MimeType
        {
            get
            {
                return FMimeType;
            }
        }
        /// <summary>
        /// Name parameter. 
        /// </summary>
        public string Name
        {
            get
            {
                return FName;
            }
        }
        /// <summary>
        /// Parents parameter. 
        /// </summary>
        public String[] Parents
        {
            get {
                return FParents;
            } 
        }
        /// <summary>
        /// KeepRevisionForever parameter. 
        /// </summary>
        public bool KeepRevisionForever
        {
            get {
                return FKeepRevisionForever;
            } 
        }
        /// <summary>
        /// Starred parameter.
        /// </summary>
        public bool Starred
        {
            get {
                return FStarred;
            }  
        }
    }
}
