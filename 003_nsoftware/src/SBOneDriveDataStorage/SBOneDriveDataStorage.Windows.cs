/*
 * Holds the parameters of OneDrive operations in two namespaces, and declares the event callback
 * interfaces for signing and OCSP components. Each parameter class copies its constructor
 * arguments into fields, exposes them through read-only properties, and in Destroy releases its
 * own string fields before calling the base Destroy. The first list-parameter class also has a
 * singleton MetaClass, so code holding only a base-class reference can create instances through a
 * virtual factory. In the interfaces, array-typed parameters are reference objects, so a handler
 * can write into their elements and the caller sees the change.
 */
using System;
using System.Runtime.CompilerServices;

namespace SBOneDriveDataStorage
{
    /// <summary>
    /// List parameters built from a drive id and an object id, with an optional filter string.
    /// </summary>
    class TElOneDriveListParams : TElOneDriveOperationParams {

        internal string FFilter;

        public TElOneDriveListParams(string ADriveId, string AObjectId) : base(ADriveId, AObjectId)
        { 
            // With no filter given, the shared EmptyString constant is stored rather than leaving
            // the field unset.
            FFilter = SBStrUtils.__Global.EmptyString; 
        }

        public TElOneDriveListParams(string ADriveId, string AObjectId, string AFilter) : base(ADriveId, AObjectId)
        { 
            FFilter = AFilter; 
        }

        public override void Destroy()
        {
            // Own string fields are released first, and base.Destroy runs last.
            SBUtils.__Global.ReleaseString(ref FFilter);
            base.Destroy();
        }

        public string Filter
        {
            get
            {
                return FFilter;
            }
        }
        public new class MetaClass : TElOneDriveOperationParams.MetaClass 
        {

            /// <summary>
            /// Assigned once in the static constructor and shared by every caller.
            /// </summary>
            public static new readonly MetaClass Instance;

            protected internal MetaClass() {}

            public override System.Type ActualType()
            {
                return typeof(TElOneDriveListParams);
            }

            /// <summary>
            /// Overrides the base two-argument factory, so the filter falls back to EmptyString.
            /// </summary>
            public override System.Object @new(string ADriveId, string AObjectId)
            { 
                return new TElOneDriveListParams(ADriveId, AObjectId); 
            }

            /// <summary>
            /// Not an override, so this three-argument form can only be called through a reference
            /// typed as this MetaClass.
            /// </summary>
            public System.Object @new(string ADriveId, string AObjectId, string AFilter)
            { 
                return new TElOneDriveListParams(ADriveId, AObjectId, AFilter); 
            }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
        }

        /// <summary>
        /// Returns the shared instance, so a caller holding a base reference gets this subclass's
        /// factory.
        /// </summary>
        public override TElOneDriveOperationParams.MetaClass GetMetaClass()
        {
            return TElOneDriveListParams.MetaClass.Instance;
        }

    }

}
namespace SBOneDriveDataStorageV1
{
    /// <summary>
    /// Values 0 to 4, stored as the Where value of the V1 list parameters.
    /// </summary>
    public enum TSBOneDriveListWhere
    {
        ID = 0, 
        Own = 1, 
        sdlwShared = 2, 
        sdlwRecent = 3, 
        sdlwFriendly = 4
    }

    /// <summary>
    /// V1 list parameters: the object id and locale go to the base class, and the paging and
    /// sorting values are kept here.
    /// </summary>
    class TElOneDriveListParams : TElOneDriveOperationParams
    {
        protected internal string FFilter;
        protected internal int FLimit;
        protected internal int FOffset;
        protected internal string FSortBy;
        protected internal string FSortOrder;
        protected internal TSBOneDriveListWhere FWhere;

        /// <summary>
        /// Values are stored exactly as given with no range checks, so a limit of 0 or a negative
        /// offset is kept unchanged.
        /// </summary>
        public TElOneDriveListParams(string AObjectID, TSBOneDriveListWhere AWhere, string AFilter, int ALimit, int AOffset, string ASortBy, string ASortOrder, string ALocale) : base(AObjectID, ALocale)
        { 
            FFilter = AFilter;
            FLimit = ALimit;
            FOffset = AOffset;
            FSortBy = ASortBy;
            FSortOrder = ASortOrder;
            FWhere = AWhere;
        }

        /// <summary>
        /// Only the three string fields are released, because the int and enum fields need no
        /// cleanup.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseString(ref FFilter);
            SBUtils.__Global.ReleaseString(ref FSortBy);
            SBUtils.__Global.ReleaseString(ref FSortOrder);
            base.Destroy();
        }

        public string Filter
        {
            get
            {
                return FFilter;
            }
        }

        public int Limit
        {
            get
            {
                return FLimit;
            }
        }

        public int Offset
        {
            get
            {
                return FOffset;
            }
        }

        public string SortBy
        {
            get
            {
                return FSortBy;
            }
        }

        public string SortOrder
        {
            get
            {
                return FSortOrder;
            }
        }

        public TSBOneDriveListWhere Where
        {
            get
            {
                return FWhere;
            }
        }

    }

    /// <summary>
    /// Create parameters: the new item is described by a parent id and a name instead of the base
    /// object id.
    /// </summary>
    class TElOneDriveCreateParams : TElOneDriveOperationParams {
        protected internal string FName;
        protected internal bool FOverwrite;
        protected internal string FParentObjID;
        protected internal bool FReportProgress;

        /// <summary>
        /// The base object id is the EmptyString constant, because the target is given by
        /// AParentObjID and AName.
        /// </summary>
        public TElOneDriveCreateParams(string AParentObjID, string AName, string ALocale, bool AOverwrite, bool AReportProgress) : base(SBStrUtils.__Global.EmptyString, ALocale)
        {
            FName = AName;
            FOverwrite = AOverwrite;
            FParentObjID = AParentObjID;
            FReportProgress = AReportProgress;

        }

        public override void Destroy()
        {
            // Name and parent id are released here, and base.Destroy then handles the locale and
            // object id it holds.
            SBUtils.__Global.ReleaseString(ref FName);
            SBUtils.__Global.ReleaseString(ref FParentObjID);
            base.Destroy();
        }


        public string Name
        {
            get
            {
                return FName;
            }
        }

        public bool Overwrite
        {
            get
            {
                return FOverwrite;
            }
        }

        public string ParentObjID
        {
            get
            {
                return FParentObjID;
            }
        }

        public bool ReportProgress
        {
            get
            {
                return FReportProgress;
            }
        }

    }

    /// <summary>
    /// Adds only two bools, so it has no Destroy override and the inherited cleanup runs unchanged.
    /// </summary>
    class TElOneDriveWriteParams : TElOneDriveOperationParams
    {
        protected internal bool FOverwrite;
        protected internal bool FReportProgress;

        public TElOneDriveWriteParams(string AObjectID, string ALocale, bool AOverwrite, bool AReportProgress) : base(AObjectID, ALocale)
        { 
            FOverwrite = AOverwrite;
            FReportProgress = AReportProgress;
        }

        public bool Overwrite
        {
            get
            {
                return FOverwrite;
            }
        }

        public bool ReportProgress
        {
            get
            {
                return FReportProgress;
            }
        }

    }

}
namespace CryptoEvents {
        /// <summary>
        /// Extends the container events with an external signing callback and a timestamp request
        /// callback.
        /// </summary>
        public interface IAsicsignerEvents : CadesSigning.IContainerEvents
        {

            

            
            /// <summary>
            /// SignedData is an array, so the handler can put its signature result in an element
            /// for the caller to read.
            /// </summary>
            void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);



            /// <summary>
            /// The handler can fill TimestampResponse and set SuppressDefault through their array
            /// elements.
            /// </summary>
            void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);



        }
            
        /// <summary>
        /// Callbacks for the OCSP client's TLS connection life cycle, errors and notifications, all
        /// keyed by host name.
        /// </summary>
        public interface IOcspmanagerEvents
        {

            
            void FireError(int ErrorCode, string Description);



            /// <summary>
            /// Setting an element of Accept is the handler's way to return its decision on the
            /// server certificate.
            /// </summary>
            void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);



            void FireTLSCertNeeded(string Host, string CANames);



            
            void FireTLSPSK(string Host, string Hint);



            
            /// <summary>
            /// Setting an element of Abort returns a request to stop the handshake.
            /// </summary>
            void FireTLSHandshake(string Host, bool[] Abort);
           
           
            void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);



            
            void FireTLSShutdown(string Host);



            
            void FireNotification(string EventID, string EventParam);



        }
            
        /// <summary>
        /// Server-side callbacks, most of them keyed by a long ConnectionId so one handler can tell
        /// concurrent connections apart.
        /// </summary>
        public interface IOcspserverEvents
        {

            
            /// <summary>
            /// Allow is written by the handler to accept or refuse the authentication attempt.
            /// </summary>
            void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);



            void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);



            void FireError(long ConnectionId, int ErrorCode, string Description);



            void FireConnect(long ConnectionId, string RemoteAddress, int Port);



            void FireDisconnect(long ConnectionId);



            void FireTLSEstablished(long ConnectionId);
           
           
            void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);



            
            void FireTLSShutdown(long ConnectionId);
           
           
            void FireTLSCertValidate(long ConnectionId, bool[] Accept);



            /// <summary>
            /// The byte-array hashes and serial are inputs, and the handler answers through the
            /// CertStatus, Reason and time array elements.
            /// </summary>
            void FireStatusRequest(long ConnectionId, string HashAlgorithm, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, int[] CertStatus, int[] Reason, string[] RevocationTime, string[] ThisUpdate, string[] NextUpdate);



            void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);



            /// <summary>
            /// The only server callback here with no connection id.
            /// </summary>
            void FireNotification(string EventID, string EventParam);



        }
            
}
