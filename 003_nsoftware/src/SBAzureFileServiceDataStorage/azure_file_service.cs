/*
 * Holds the arguments for two Azure file service calls, writing an object and copying one. Each
 * constructor passes the share name, path and shared access signature to the base constructor and
 * stores every other argument exactly as given. Each property only returns its field. Nothing here
 * validates, copies or defaults a value, so strings or metadata passed in are the same references
 * the properties hand back. The fields are protected internal, so code in the same assembly or a
 * subclass can still change them after construction even though the properties have no setters.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBBufferUtils;
using SBDateUtils;
using SBHTTPUtils;
using SBHTTPConnection;
using SBSimpleProperties;
using SBAzureConnector;
using SBAzureCommon;
using SBCustomDataStorage;
using SBXMLUtils;
using SBHTTPTransport;
using SBAsync;
using SBHTTPConnectionCommon;
using SBXMLDefs;
using SBXMLParser;
using SBConstants;
using SBMD5;
using SBArrayBuffer;
using SBBase64;
using SBTypes;
using SBCustomCertStorage;
using SBAzureCommonStream;
using SBBlobReader;


namespace SBAzureFileServiceDataStorage
{
    /// <summary>
    /// [Title("Azure file service parameters class")]
    /// [Description("This class contains all possible parameters for Azure object write operation.")]
    /// </summary>
    class TElAzureFileServiceObjectWriteParams : TElAzureFileServiceBaseParams
    {
		/// <summary>
		/// Header-style values for the written object, kept as the caller passed them, including
		/// null or empty strings; no default content type or encoding is filled in here.
		/// </summary>
		protected internal String FContentType;
        protected internal String FContentEncoding;
        protected internal String FContentLanguage;
        /// <summary>
        /// Stored as a ready-made string; this class computes no digest, so it matches the content
        /// only if the caller computed it over the same bytes.
        /// </summary>
        protected internal String FContentMD5;
        protected internal String FContentDisposition;
        /// <summary>
        /// Shared reference to the caller's metadata object, so changes made to that object after
        /// construction are visible through Metadata.
        /// </summary>
        protected internal TElAzureFileServiceMetadata FMetadata;
        /// <summary>
        /// Public constructor containing all parameters for Azure object write operation.
        /// </summary>
        public TElAzureFileServiceObjectWriteParams(String AShareName, String APath, String ASharedAccessSignature, String AContentType, String AContentEncoding, String AContentLanguage, String AContentMD5, String AContentDisposition, TElAzureFileServiceMetadata AMetadata) : base(AShareName, APath, ASharedAccessSignature)
        {
			// Plain assignments with no checks, so the order of these lines does not matter.
			FContentType = AContentType;
            FContentEncoding = AContentEncoding;
            FContentLanguage = AContentLanguage;
            FContentMD5 = AContentMD5;
            FContentDisposition = AContentDisposition;
            FMetadata = AMetadata;
        }
        /// <summary>
        /// ContentType.
        /// </summary>
        public String ContentType
        {
            get {
                return FContentType;
            }  
        }
        /// <summary>
        /// ContentEncoding.
        /// </summary>
        public String ContentEncoding
        {
            get {
                return FContentEncoding;
            }  
        }
        /// <summary>
        /// ContentLanguage.
        /// </summary>
        public String ContentLanguage
        {
            get {
                return FContentLanguage;
            }  
        }
        /// <summary>
        /// ContentMD5.
        /// </summary>
        public String ContentMD5
        {
            get {
                return FContentMD5;
            }  
        }
        /// <summary>
        /// ContentDisposition.
        /// </summary>
        public String ContentDisposition
        {
            get {
                return FContentDisposition;
            }  
        }
        /// <summary>
        /// Metadata.
        /// </summary>
        public TElAzureFileServiceMetadata Metadata
        {
            get {
                return FMetadata;
            }  
        }
    }
    /// <summary>
    /// [Title("Azure file service object copy parameters class")]
    /// [Description("This class contains all possible parameters for Azure object copy operation.")]
    /// </summary>
    class TElAzureFileServiceObjectCopyParams : TElAzureFileServiceBaseParams
    {
        
		/// <summary>
		/// Destination side of the copy; the source share, path and signature go to the base
		/// constructor, so each end of the copy carries its own shared access signature.
		/// </summary>
		protected internal String FDestShareName;
        protected internal String FDestPath;
        protected internal String FDestSharedAccessSignature;
        /// <summary>
        /// Metadata for the copied object, held by reference as passed; it may be null, since
        /// nothing here checks it.
        /// </summary>
        protected internal TElAzureFileServiceMetadata FNewMetadata;
        /// <summary>
        /// Public constructor containing all parameters for Azure object copy operation.
        /// </summary>
        public TElAzureFileServiceObjectCopyParams(String AShareName, String APath, String ASharedAccessSignature, String ADestShareName, String ADestPath, String ADestSharedAccessSignature, TElAzureFileServiceMetadata ANewMetadata)
            : base(AShareName, APath, ASharedAccessSignature)
        {
			FDestShareName = ADestShareName;
            FDestPath = ADestPath;
            FDestSharedAccessSignature = ADestSharedAccessSignature;
            FNewMetadata = ANewMetadata;
        }
        /// <summary>
        /// DestShareName.
        /// </summary>
        public String DestShareName
        {
            get {
                return FDestShareName;
            }  
        }
        /// <summary>
        /// DestPath.
        /// </summary>
        public String DestPath
        {
            get {
                return FDestPath;
            }  
        }
        /// <summary>
        /// DestSharedAccessSignature.
        /// </summary>
        public String DestSharedAccessSignature
        {
            get {
                return FDestSharedAccessSignature;
            }  
        }
        /// <summary>
        /// NewMetadata.
        /// </summary>
        public TElAzureFileServiceMetadata NewMetadata
        {
            get {
                return FNewMetadata;
            }  
        }
    }
}
