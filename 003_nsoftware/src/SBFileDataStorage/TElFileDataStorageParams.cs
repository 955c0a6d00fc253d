/*
 * Parameter holder for file data storage operations, naming one object, an optional second object
 * and an ETag. Three constructors fill progressively more fields, and any field a constructor does
 * not set keeps its default of null. Unlike the cloud parameter classes, it has no base class and
 * no Destroy, so it releases nothing.
 */
using System.IO;

using SBUtils;
using SBMessageQueue;
using SBCustomDataStorage;
using SBAccessTokens;
using SBDataStorage;
using SBJSONUtil;
using SBCustomCertStorage;
using SBJSONParser;
using SBSimpleProperties;
using SBHTTPClient;
using SBHTTPConnectionCommon;
using SBHTTPTransport;
using SBHTTPAuth;
using SBMIMEParser;
using SBMIMEUtils;
using SBHTTPUtils;
using SBAsync;
using SBStrUtils;
using SBConverter;
using SBSelectStreams;
using SBHTTPConnectionTransport;
using SBMemoryDataStorage;
using SBProgressInfo;
using SBTimeUtils;
using SBBufferUtils;
using SBHTTP;
using SBHTTPS;
using SBConstants;
using SBAddrUtil;
using SBMIMEStream;
using SBKeyStorage;
using System.IO.Compression;
using System.Runtime;



namespace SBFileDataStorage
{
    /// <summary>
    /// [Title("File data storage parameters class")]
    /// [Description("This class contains all possible parameters for a file data storage operation.")]
    /// </summary>
    class TElFileDataStorageParams
    {
        protected internal string FObjName;

        protected internal string FOtherObjName;

        /// <summary>
        /// Byte arrays are kept by reference, so later changes to the caller's array show through
        /// the ETag property.
        /// </summary>
        protected internal byte[] FETag;

        /// <summary>
        /// No constructor assigns this, so it reads null unless code with access to the protected
        /// internal field sets it.
        /// </summary>
        protected internal byte[] FNewETag;

        public TElFileDataStorageParams(string ObjName)
        {
            FObjName = ObjName;
        }

        /// <summary>
        /// With this overload FETag stays null; with the single-name overload both FOtherObjName
        /// and FETag stay null.
        /// </summary>
        public TElFileDataStorageParams(string ObjName, string OtherObjName)
        {
            FObjName = ObjName;
            FOtherObjName = OtherObjName;
        }

        public TElFileDataStorageParams(string ObjName, string OtherObjName, byte[] ETag)
        {
            FObjName = ObjName;
            FOtherObjName = OtherObjName;
            FETag = ETag;
        }

        /// <summary>
        /// ObjName.
        /// </summary>
        public string ObjName
        {
            get
            {
                return FObjName;
            }
        }

        /// <summary>
        /// OtherObjName.
        /// </summary>
        public string OtherObjName
        {
            get
            {
                return FOtherObjName;
            }
        }

        /// <summary>
        /// ETag.
        /// </summary>
        public byte[] ETag
        {
            get
            {
                return FETag;
            }
        }

        /// <summary>
        /// NewETag.
        /// </summary>
        public byte[] NewETag
        {
            get
            {
                return FNewETag;
            }
        }
    }
}
