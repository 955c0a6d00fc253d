/*
 * Holds OpenStack Swift name/value metadata and the service and account records used by the Swift
 * data storage component. TElOpenStackSwiftInfo keeps its pairs in two parallel string lists, and
 * Add, Remove, Clear and Assign update both lists together so that one index refers to the same
 * pair in each. TElOpenStackSwiftDataStorageService and TElOpenStackSwiftDataStorageAccount expose
 * their fields through read-only properties and keep a reference to the owning
 * TElOpenStackSwiftDataStorage, reached through GetStorage, which throws when it is null. The
 * account also caches an authorization token and its expiry, which RefreshToken renews through the
 * storage's InternalAutorize using the storage's credentials.
 */
using System;
using System.Collections.Generic;
using SBBaseClasses;

using SBUtils;
using SBDataStorage;
using SBStringList;
using SBCustomCertStorage;
using SBStrUtils;
using SBBase64;
using SBX509;
using SBSharedResource;
using SBMessages;

namespace SBOpenStackSwiftDataStorage
{
    /// <summary>
    /// Stores collection of <c>OpenStackSwift</c> resources.
    /// </summary>
    public class TElOpenStackSwiftInfo : TSBDisposableBase
    {
        /// <summary>
        /// Names and values sit at matching indexes in FNames and FValues; Count is taken from
        /// FNames alone.
        /// </summary>
        protected internal TElStringList FNames;
        protected internal TElStringList FValues;

        /// <summary>
        /// Neither getter checks Index; an out-of-range value is handled by TElStringList itself.
        /// </summary>
        protected internal string GetNames(int Index)
        {
            return FNames[Index];
        }

        protected internal string GetValues(int Index)
        {
            return FValues[Index];
        }

        protected internal int GetCount()
        {
            return FNames.Count;
        }

        public TElOpenStackSwiftInfo()
        {
            FNames = new TElStringList();
            FValues = new TElStringList();
        }

        /// <summary>
        /// FreeAndNil takes a ref object, so each list passes through the local List and is cast
        /// back, which leaves both fields null before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object List = FNames;
            SBUtils.__Global.FreeAndNil(ref List);
            FNames = (TElStringList)List;
            List = FValues;
            SBUtils.__Global.FreeAndNil(ref List);
            FValues = (TElStringList)List;
            base.Destroy();
        }

        public void Clear()
        {
            FNames.Clear();
            FValues.Clear();
        }

        /// <summary>
        /// Clears first, so a null Source leaves the collection empty; otherwise pairs are appended
        /// in Source order, e.g. a source holding (a,1),(b,2) yields the same two pairs at indexes
        /// 0 and 1.
        /// </summary>
        public void Assign(TElOpenStackSwiftInfo Source)
        {
            Clear();
            if (Source != null)
                for (int i = 0, stop_1 = Source.Count - 1; i <= stop_1; i++)
                {
                    // Source[i] is the Names indexer, and get_Values(i) returns the value at the
                    // same index.
                    FNames.Add(Source[i]);
                    FValues.Add(Source.get_Values(i));
                }
        }

        /// <summary>
        /// Removing at the same index in both lists shifts all later pairs down together, so they
        /// stay aligned.
        /// </summary>
        public void Remove(int Index)
        {
            FNames.RemoveAt(Index);
            FValues.RemoveAt(Index);
        }

        /// <summary>
        /// Returns the index that FNames.Add reports; the value lands at the same position in
        /// FValues as long as the lists were aligned beforehand.
        /// </summary>
        public int Add(string Name, string Value)
        {
            int result = FNames.Add(Name);
            FValues.Add(Value);
            return result;
        }

        /// <summary>
        /// Scans the names in order and returns the value of the first one StringEquals matches
        /// with its third argument set to true. If several entries share a name, only the first
        /// counts. When nothing matches it returns an empty string, the same result as a stored
        /// empty value.
        /// </summary>
        public string ValueByName(string Name)
        {
            string result = "";
            for (int i = 0, stop_1 = FNames.Count - 1; i <= stop_1; i++)
                if (SBStrUtils.__Global.StringEquals(FNames[i], Name, true))
                {
                    result = FValues[i];
                    break;
                }
            return result;
        }

        /// <value>
        /// Returns the name of the specific <c>OpenStackSwift</c> resource.
        /// </value>
        [System.Runtime.CompilerServices.IndexerName("Names")]
        public string this[int Index]
        {
            get { return GetNames(Index); }
        }

        /// <value>
        /// Returns the value of the specific <c>OpenStackSwift</c> resource.
        /// </value>
        [System.Runtime.CompilerServices.SpecialName]
        public string get_Values(int Index)
        {
            return GetValues(Index);
        }

        /// <value>
        /// Returns the number of <c>OpenStackSwift</c> resources in the info structure.
        /// </value>
        public int Count
        {
            get { return GetCount(); }
        }
    }

    /// <summary>
    /// Outside code cannot change the fields: they are set by the constructor, Assign or Clear, and
    /// only read back through properties.
    /// </summary>
    public class TElOpenStackSwiftDataStorageService : TSBDisposableBase
    {
        protected internal string FId;
        protected internal string FName;
        protected internal string FDescription;
        protected internal bool FEnabled;
        protected internal string FEndpointId;
        protected internal string FRegionId;
        protected internal string FRegionName;
        protected internal string FURL;
        /// <summary>
        /// The owning storage is reset by neither Clear nor Assign, so both keep the current owner.
        /// </summary>
        protected internal TElOpenStackSwiftDataStorage FStorage;

        protected internal TElOpenStackSwiftDataStorage GetStorage()
        {
            // Error 129043 is raised whenever the service was built without a storage component.
            if (FStorage == null)
                throw new EElOpenStackSwiftDataStorageError(129043, "OpenStackSwift data storage component not found");
            return FStorage;
        }

        protected internal void Clear()
        {
            FId = "";
            FName = "";
            FDescription = "";
            FEnabled = false;
            FEndpointId = "";
            FRegionId = "";
            FRegionName = "";
            FURL = "";
        }

        /// <summary>
        /// FDisposed is set only on explicit disposal (Disposing true); base.Dispose sits in
        /// finally so the base cleanup runs either way.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                        FDisposed = true;
                }
                finally
                {
                    base.Dispose(Disposing);
                }
            }
        }

        public TElOpenStackSwiftDataStorageService(TElOpenStackSwiftDataStorage Storage, string AId, string AName,
            string ADescription, bool AEnabled, string AEndpointId, string ARegionId,
            string ARegionName, string AURL)
        {
            FStorage = Storage;
            FId = AId;
            FName = AName;
            FDescription = ADescription;
            FEnabled = AEnabled;
            FEndpointId = AEndpointId;
            FRegionId = ARegionId;
            FRegionName = ARegionName;
            FURL = AURL;
        }

        /// <summary>
        /// Copies every data field through Source's properties but keeps this object's FStorage; a
        /// null Source throws a NullReferenceException at the first property read.
        /// </summary>
        public void Assign(TElOpenStackSwiftDataStorageService Source)
        {
            FId = Source.Id;
            FName = Source.Name;
            FDescription = Source.Description;
            FEnabled = Source.Enabled;
            FEndpointId = Source.EndpointId;
            FRegionId = Source.RegionId;
            FRegionName = Source.RegionName;
            FURL = Source.URL;
        }

        /// <summary>
        /// The clone shares the same storage reference; only the field values are copied.
        /// </summary>
        public TElOpenStackSwiftDataStorageService Clone()
        {
            return new TElOpenStackSwiftDataStorageService(FStorage, Id, Name, Description, Enabled, EndpointId, RegionId, RegionName, URL);
        }

        /// <value>
        /// This property contains the service ID.
        /// </value>
        public string Id => FId;

        /// <value>
        /// This property contains the service name.
        /// </value>
        public string Name => FName;

        /// <value>
        /// This property contains the service description.
        /// </value>
        public string Description => FDescription;

        /// <value>
        /// This property contains the service status.
        /// </value>
        public bool Enabled => FEnabled;

        /// <value>
        /// This property contains the endpoints ID.
        /// </value>
        public string EndpointId => FEndpointId;

        /// <value>
        /// This property contains the regions ID.
        /// </value>
        public string RegionId => FRegionId;

        /// <value>
        /// This property contains the regions name.
        /// </value>
        public string RegionName => FRegionName;

        /// <value>
        /// This property contains the service URL.
        /// </value>
        public string URL => FURL;
    }

    public class TElOpenStackSwiftDataStorageAccount : TSBDisposableBase
    {
        protected internal string FId;
        protected internal string FName;
        protected internal string FDescription;
        protected internal bool FEnabled;
        protected internal string FDomainId;
        protected internal string FParentId;
        /// <summary>
        /// The cached token and its expiry are compared against the current UTC time by
        /// RefreshToken, which is also the method that fills them.
        /// </summary>
        protected internal string FAuthorizationToken;
        protected internal DateTime FTokenExpiresAt;
        protected internal TElOpenStackSwiftDataStorage FStorage;

        protected internal TElOpenStackSwiftDataStorage GetStorage()
        {
            if (FStorage == null)
                throw new EElOpenStackSwiftDataStorageError(129043, "OpenStackSwift data storage component not found");
            return FStorage;
        }

        protected internal void Clear()
        {
            FId = "";
            FName = "";
            FDescription = "";
            FEnabled = false;
            FDomainId = "";
            FParentId = "";
            FAuthorizationToken = "";
            // Clear empties the token as well, so the next RefreshToken(true) call re-authorizes
            // even if the old expiry had not passed.
            FTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
        }

        protected override void Dispose(bool Disposing)
        {
            if (!FDisposed)
            {
                try
                {
                    if (Disposing)
                        FDisposed = true;
                }
                finally
                {
                    base.Dispose(Disposing);
                }
            }
        }

        /// <summary>
        /// The constructor takes no token: it starts empty and the expiry starts at EmptyDateTime
        /// until RefreshToken runs.
        /// </summary>
        public TElOpenStackSwiftDataStorageAccount(TElOpenStackSwiftDataStorage Storage, string AId, string AName,
            string ADescription, bool AEnabled, string ADomainId, string AParentId)
        {
            FStorage = Storage;
            FId = AId;
            FName = AName;
            FDescription = ADescription;
            FEnabled = AEnabled;
            FDomainId = ADomainId;
            FParentId = AParentId;
            FAuthorizationToken = "";
            FTokenExpiresAt = SBDateUtils.__Global.EmptyDateTime();
        }

        public void Assign(TElOpenStackSwiftDataStorageAccount Source)
        {
            FId = Source.Id;
            FName = Source.Name;
            FDescription = Source.Description;
            FEnabled = Source.Enabled;
            FDomainId = Source.DomainId;
            FParentId = Source.ParentId;
            FAuthorizationToken = Source.AuthorizationToken;
            FTokenExpiresAt = Source.TokenExpiresAt;
        }

        /// <summary>
        /// The constructor resets the token and expiry, so the following Assign(this) is what
        /// copies them into the clone.
        /// </summary>
        public TElOpenStackSwiftDataStorageAccount Clone()
        {
            TElOpenStackSwiftDataStorageAccount result = new TElOpenStackSwiftDataStorageAccount(FStorage, Id, Name, Description, Enabled, DomainId, ParentId);
            result.Assign(this);
            return result;
        }

        public void RefreshToken(bool OnlyIfNeeded)
        {
            // Re-authorizes when OnlyIfNeeded is false, the token is empty, or its expiry lies
            // before the current UTC time; e.g. OnlyIfNeeded true with a non-empty token expiring
            // an hour from now changes nothing. InternalAutorize receives the storage's
            // credentials plus this account's FId and updates FTokenExpiresAt through ref.
            // GetStorage throws before any field changes if no storage is set.
            if ((!OnlyIfNeeded) || (SBStrUtils.__Global.StringIsEmpty(FAuthorizationToken)) || (SBDateUtils.__Global.DateTimeBefore(FTokenExpiresAt, SBDateUtils.__Global.DateTimeUtcNow())))
                FAuthorizationToken = GetStorage().InternalAutorize(GetStorage().TokenId, GetStorage().UserId, GetStorage().UserName, GetStorage().DomainId, GetStorage().DomainName, GetStorage().Password, FId, ref FTokenExpiresAt);
        }

        /// <value>
        /// This property contains the account ID.
        /// </value>
        public string Id => FId;

        /// <value>
        /// This property contains the account name.
        /// </value>
        public string Name => FName;

        /// <value>
        /// This property contains the account description.
        /// </value>
        public string Description => FDescription;

        /// <value>
        /// This property contains the account status.
        /// </value>
        public bool Enabled => FEnabled;

        /// <value>
        /// This property contains the DomainId.
        /// </value>
        public string DomainId => FDomainId;

        /// <value>
        /// This property contains the ParentId.
        /// </value>
        public string ParentId => FParentId;

        /// <value>
        /// This property contains the AuthorizationToken.
        /// </value>
        public string AuthorizationToken => FAuthorizationToken;

        /// <value>
        /// This property contains the TokenExpiresAt.
        /// </value>
        public DateTime TokenExpiresAt => FTokenExpiresAt;
    }
}
