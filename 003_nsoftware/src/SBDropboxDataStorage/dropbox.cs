using System;
using System.Collections.Generic;
using System.IO;
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBCustomDataStorage;
using SBCustomStorageRequestor;
using SBDataStorage;
using SBDateUtils;
using SBHTTPConnection;
using SBHTTPConnectionTransport;
using SBHTTPTransport;
using SBHTTPUtils;
using SBJSONParser;
using SBJSONUtil;
using SBMemoryDataStorage;
using SBProgressInfo;
using SBSelectStreams;
using SBStrUtils;
using SBStringList;
using SBUtils;
using SBTypes;
using SBBlobReader;
using SBWebUtils;



namespace SBDropboxDataStorage
{
    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox list parameters class")]
    /// [Description("This class contains all possible parameters for Dropbox list operation.")]
    /// </summary>
    class TElDropboxListParams : TElDropboxBaseParams
    {
        
		/// <summary>
		/// List-specific options; the identifier, its type and the extra request parameters are
		/// held by the base class.
		/// </summary>
		protected internal bool FRecursive;
        /// <summary>
        /// Stored as given; zero or negative values are not rejected here.
        /// </summary>
        protected internal int FFileLimit;
        protected internal bool FIncludeMediaInfo;
        protected internal bool FIncludeDeleted;
        protected internal bool FIncludeHasExplicitSharedMembers;
        /// <summary>
        /// Public constructor containing all parameters for Dropbox list operation.
        /// </summary>
        /// <param name="Identifier">Identification string of the object.</param>.
        /// <param name="IdentifierType">Identification type of the object.</param>.
        /// <param name="Recursive">Does listing include all subfolders or just the contents of the folder.</param>.
        /// <param name="IncludeMediaInfo">Does listing include media metadata.</param>.
        /// <param name="IncludeDeleted">Does listing include deleted files.</param>.
        /// <param name="IncludeHasExplicitSharedMembers">Does listing contain explicit shared members of files.</param>.
        /// <param name="FileLimit">Number of results to return in each page.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request uri string.</param>.
        public TElDropboxListParams(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool Recursive, int FileLimit, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElStringList Pars) : base(Identifier, IdentifierType, Pars)
        {
            // The Pars list is passed to the base constructor, which keeps a reference to it.
            FRecursive = Recursive;
            FFileLimit = FileLimit;
            FIncludeMediaInfo = IncludeMediaInfo;
            FIncludeDeleted = IncludeDeleted;
            FIncludeHasExplicitSharedMembers = IncludeHasExplicitSharedMembers;
        }
        /// <summary>
        /// This class adds no fields that need releasing, so Destroy only calls the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// Does listing recursively include all subfolders or just the contents of the object identified in FIdentifier.
        /// </summary>
        public bool Recursive
        {
            get {
                return FRecursive;
            }  
        }
        /// <summary>
        /// Number of results to return in each page.
        /// </summary>
        public int FileLimit
        {
            get {
                return FFileLimit;
            }  
        }
        /// <summary>
        /// If true, FileMetadataEx.MediaInfo.Metadata will be set for photo and video.
        /// </summary>
        public bool IncludeMediaInfo
        {
            get {
                return FIncludeMediaInfo;
            }  
        }
        /// <summary>
        /// If true, array FileMetadataEx.Deleted will be populated in results of Dropbox.List, FileMetadataEx will be populated for deleted files.
        /// </summary>
        public bool IncludeDeleted
        {
            get {
                return FIncludeDeleted;
            }  
        }
        /// <summary>
        /// If true, FileMetadataEx.HasExplicitSharedMembers flag for files that are contained in a shared folder will be populated.
        /// </summary>
        public bool IncludeHasExplicitSharedMembers
        {
            get {
                return FIncludeHasExplicitSharedMembers;
            }  
        }
    }

    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox base parameters class")]
    /// [Description("This class contains all possible parameters for Dropbox operation.")]
    /// </summary>
    class TElDropboxBaseParams : TSBDisposableBase
    {
        
		/// <summary>
		/// Shared base for all Dropbox parameter classes: the target object's identifier, how to
		/// read it, and extra name=value request parameters.
		/// </summary>
		protected internal String FIdentifier;
        protected internal TSBDropboxDataStorageIdentifierType FIdentifierType;
        protected internal TElStringList FPars;
        /// <summary>
        /// Public constructor containing all possible parameters for Dropbox operation.
        /// </summary>
        /// <param name="Identifier">Identification string of the object.</param>.
        /// <param name="IdentifierType">Identification type of the object.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request header.</param>.
        public TElDropboxBaseParams(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, TElStringList Pars)
        {
            // Pars is kept by reference and not copied, so the caller's list must outlive this
            // object.
            FPars = Pars;
            FIdentifier = Identifier;
            FIdentifierType = IdentifierType;
        }
        public override void Destroy()
        {
            // Destroy only drops the reference to Pars; the list is not freed here, so it stays
            // owned by whoever created it.
            FPars = null;
            base.Destroy();
        }
        /// <summary>
        /// Identification string of the object whose Metadata you would like to receive.
        /// </summary>
        public String Identifier
        {
            get {
                return FIdentifier;
            }  
        }
        /// <summary>
        /// Identification type of the object whose Metadata you would like to receive.
        /// </summary>
        public TSBDropboxDataStorageIdentifierType IdentifierType
        {
            get {
                return FIdentifierType;
            }  
        }
        /// <summary>
        /// Additional parameters which need to be added to request url as params of type "name=value".
        /// </summary>
        public TElStringList Pars
        {
            get {
                return FPars;
            }  
        }
    }

    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox object read parameters class")]
    /// [Description("This class contains all possible parameters for Dropbox object read operation.")]
    /// </summary>
    class TElDropboxObjectReadParams : TElDropboxBaseParams
    {
        
        /// <summary>
        /// The only extra setting for reads; the identifier and Pars come from the base class.
        /// </summary>
        protected internal bool FReportOperationProgress;
        /// <summary>
        /// Public constructor containing all possible parameters for Dropbox object read operation.
        /// </summary>
        /// <param name="Identifier">Identification string of the object.</param>.
        /// <param name="IdentifierType">Identification type of the object.</param>.
        /// <param name="ReportOperationProgress">Should Operation Progress be reported.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request header.</param>.
        public TElDropboxObjectReadParams(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, TElStringList Pars, bool ReportOperationProgress) : base(Identifier, IdentifierType, Pars)
        {
            FReportOperationProgress = ReportOperationProgress;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// Should Operation Progress be reported.
        /// </summary>
        public bool ReportOperationProgress
        {
            get {
                return FReportOperationProgress;
            }  
        }
    }

    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox object copy parameters class")]
    /// [Description("This class contains all possible parameters for Dropbox object copy operation.")]
    /// </summary>
    class TElDropboxObjectCopyParams : TElDropboxBaseParams
    {
        /// <summary>
        /// The source path is passed to the base as the identifier, so Identifier holds the source
        /// and this field holds the destination.
        /// </summary>
        protected internal String FDestPath;
        protected internal bool FAllowSharedFolder;
        protected internal bool FAutoRename;
        protected internal String FCopyRef;
        /// <summary>
        /// Public constructor containing all possible parameters for Dropbox object copy operation.
        /// </summary>
        /// <param name="SourcePath">Path of source object.</param>.
        /// <param name="DestPath">Path of destination object.</param>.
        /// <param name="CopyReference">Copy reference.</param>.
        /// <param name="AllowSharedFolder">Allow to copy shared folder.</param>.
        /// <param name="AutoRename">Auto rename on duplication.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request header.</param>.
        public TElDropboxObjectCopyParams(String SourcePath, String DestPath, String CopyReference, bool AllowSharedFolder, bool AutoRename, TElStringList Pars) : base(SourcePath, TSBDropboxDataStorageIdentifierType.ditPath, Pars)
        {
            // The base identifier type is always ditPath for copies, so a source given in any
            // other form will not be read as intended.
            FDestPath = DestPath;
            FCopyRef = CopyReference;
            FAllowSharedFolder = AllowSharedFolder;
            FAutoRename = AutoRename;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// Path of destination object.
        /// </summary>
        public String DestPath
        {
            get {
                return FDestPath;
            }  
        }
        /// <summary>
        /// Allow to copy shared folder.
        /// </summary>
        public bool AllowSharedFolder
        {
            get {
                return FAllowSharedFolder;
            }  
        }
        /// <summary>
        /// Auto rename on duplication.
        /// </summary>
        public bool AutoRename
        {
            get {
                return FAutoRename;
            }  
        }
        /// <summary>
        /// Copy reference.
        /// </summary>
        public String CopyRef
        {
            get {
                return FCopyRef;
            }  
        }
    }

    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox object write parameters class")]
    /// [Description("This class contains all possible parameters for Dropbox object write operation.")]
    /// </summary>
    class TElDropboxObjectWriteParams : TElDropboxBaseParams
    {
        /// <summary>
        /// Rev sits alongside WriteMode because only some write modes use it.
        /// </summary>
        protected internal string FContentType;
        protected internal TSBDropboxDataStorageWriteMode FWriteMode;
        protected internal string FRev;
        protected internal bool FAutoRename;
        protected internal DateTime FClientModified;
        protected internal bool FMute;
        /// <summary>
        /// Public constructor containing all possible parameters for Dropbox object write operation.
        /// </summary>
        /// <param name="Identifier">Identification string of the object.</param>.
        /// <param name="IdentifierType">Identification type of the object.</param>.
        /// <param name="ContentType">Type of uploaded content.</param>.
        /// <param name="WriteMode">Write mode for uploaded object.</param>.
        /// <param name="Rev">Rev for some write modes.</param>.
        /// <param name="AutoRename">Auto rename on conflict.</param>.
        /// <param name="ClientModified">Content modification date.</param>.
        /// <param name="Mute">Don't send notification to user.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request header.</param>.
        public TElDropboxObjectWriteParams(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, String ContentType, TSBDropboxDataStorageWriteMode WriteMode, string Rev, bool AutoRename, DateTime ClientModified, bool Mute, TElStringList Pars) : base(Identifier, IdentifierType, Pars)
        {
            // ClientModified is assigned directly, unlike the Box parameters, which clone their
            // dates.
            FContentType = ContentType;
            FWriteMode = WriteMode;
            FRev = Rev;
            FAutoRename = AutoRename;
            FClientModified = ClientModified;
            FMute = Mute;
        }
        public override void Destroy()
        {
            // Only ContentType is released; Rev is left for the garbage collector.
            SBUtils.__Global.ReleaseString(ref FContentType);
            base.Destroy();
        }
        /// <summary>
        /// Type of uploaded content.
        /// </summary>
        public string ContentType
        {
            get {
                return FContentType;
            }  
        }
        /// <summary>
        /// Write mode for uploaded object.
        /// </summary>
        public TSBDropboxDataStorageWriteMode WriteMode
        {
            get {
                return FWriteMode;
            }  
        }
        /// <summary>
        /// Rev for some write modes.
        /// </summary>
        public string Rev
        {
            get {
                return FRev;
            }  
        }
        /// <summary>
        /// Auto rename on conflict.
        /// </summary>
        public bool AutoRename
        {
            get {
                return FAutoRename;
            }  
        }
        /// <summary>
        /// Content modification date.
        /// </summary>
        public DateTime ClientModified
        {
            get {
                return FClientModified;
            }  
        }
        /// <summary>
        /// Don't send notification to user.
        /// </summary>
        public bool Mute
        {
            get {
                return FMute;
            }  
        }
    }

    /// <summary>
    /// [Visible(false)]
    /// [Title("Dropbox acquire parameters class")]
    /// [Description("This class contains all possible parameters to receive metadata of Dropbox file or folder (if supported).")]
    /// </summary>
    class TElDropboxAcquireParams : TElDropboxBaseParams
    {
        
		/// <summary>
		/// The same three include flags as the list parameters, applied to fetching a single item's
		/// metadata.
		/// </summary>
		protected internal bool FIncludeMediaInfo;
        protected internal bool FIncludeDeleted;
        protected internal bool FIncludeHasExplicitSharedMembers;
        /// <summary>
        /// Public constructor containing all parameters to receive metadata of Dropbox file or folder (if supported).
        /// </summary>
        /// <param name="Identifier">Identification string of the object.</param>.
        /// <param name="IdentifierType">Identification type of the object.</param>.
        /// <param name="IncludeMediaInfo">Does listing include media metadata.</param>.
        /// <param name="IncludeDeleted">Does listing include deleted files.</param>.
        /// <param name="IncludeHasExplicitSharedMembers">Does listing contain explicit shared members of files.</param>.
        /// <param name="Pars">Additional parameters which need to be added to request uri string.</param>.
        public TElDropboxAcquireParams(String Identifier, TSBDropboxDataStorageIdentifierType IdentifierType, bool IncludeMediaInfo, bool IncludeDeleted, bool IncludeHasExplicitSharedMembers, TElStringList Pars) : base(Identifier, IdentifierType, Pars)
        {
            FIncludeMediaInfo = IncludeMediaInfo;
            FIncludeDeleted = IncludeDeleted;
            FIncludeHasExplicitSharedMembers = IncludeHasExplicitSharedMembers;
        }
        public override void Destroy()
        {
            base.Destroy();
        }
        /// <summary>
        /// If true, FileMetadataEx.MediaInfo.Metadata will be set for photo and video.
        /// </summary>
        public bool IncludeMediaInfo
        {
            get {
                return FIncludeMediaInfo;
            }  
        }
        /// <summary>
        /// If true, array FileMetadataEx.Deleted will be populated in results of Dropbox.List, FileMetadataEx will be populated for deleted files.
        /// </summary>
        public bool IncludeDeleted
        {
            get {
                return FIncludeDeleted;
            }  
        }
        /// <summary>
        /// If true, FileMetadataEx.HasExplicitSharedMembers flag for files that are contained in a shared folder will be populated.
        /// </summary>
        public bool IncludeHasExplicitSharedMembers
        {
            get {
                return FIncludeHasExplicitSharedMembers;
            }  
        }
    }

	/// <summary>
	/// Class for Dropbox root folder.
	/// </summary>
	class TElDropboxDataStorageRootFolder : TElDropboxDataStorageFolder
    {
		/// <summary>
        /// Public constructor.
        /// </summary>
        public TElDropboxDataStorageRootFolder(TElDropboxDataStorage AStorage) : base(AStorage)
        {
			// The root path is a single slash in both the lower-case and display forms, so both
			// forms are equal for the root folder.
			FPathLower = new string('/', 1);
			FPathDisplay = new string('/', 1);
			// The root folder gets a fixed display name rather than one derived from its path.
			FName = "Dropbox";
        }
    }
}
