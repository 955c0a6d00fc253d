/*
 * Runs a WebDAV server on top of the simple SSL server by sharing one set of configuration among
 * all session threads: file system adapters for documents and metadata, a resource storage that
 * keeps file tags keyed by path and tag name, a lock list, a user set, authentication switches and
 * many event delegates. The adapters and the lock list each have a built-in default, and the
 * Current* helpers return the custom object when one is assigned and the default otherwise.
 * Activation requires non-empty document and metadata roots that differ from each other, and a
 * timer that is switched along with the server flushes the resource storage while it is active.
 * The per-connection request and response accessors find the session thread by its connection ID
 * while holding the connections lock. ProcessGenericRequest runs a single request through a
 * temporary session thread that is added to the connection list and removed again afterwards.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
 
using SBWebDAVCommon;
using SBMIME;
using SBHTTPSCommon;
using SBCustomCertStorage;
using SBSSLServer;
using SBDiskFSAdapter;
using SBTypes;
using SBUtils;
using SBTimer;
using SBHTTPSServer;
using SBX509;
using SBX509Ext;
using SBStrUtils;
using SBMath;
using SBCustomFSAdapter;
using SBWebDAVServerCore = SBWebDAVServer;
using SBWebDAVServer;

namespace SBWebDAVServer
{
	/// <summary>
	/// CreateSessionThread below makes every session a TElSimpleWebDAVServerThread, which is why
	/// the per-connection accessors can cast each thread they look up to that type and treat a
	/// failed cast as an unknown ID.
	/// </summary>
	public class TElSimpleWebDAVServer : SBSSLServer.TElSimpleSSLServer
	{
		
		/// <summary>
		/// Realm text set in the constructor and copied into FUsers right after the users object is
		/// created; the AuthRealm property reads and writes only this field.
		/// </summary>
		protected internal string FAuthRealm;
		/// <summary>
		/// Both authentication switches start false in the constructor and are changed only through
		/// the AuthBasic and AuthDigest properties in this class.
		/// </summary>
		protected internal bool FAuthBasic;
		protected internal bool FAuthDigest;
		/// <summary>
		/// Starts at 20 and is stored as given through AuthDigestExpire; this class applies no
		/// range check, so zero or negative values pass through unchanged.
		/// </summary>
		protected internal int FAuthDigestExpire;
		/// <summary>
		/// Built-in disk adapter used whenever FFSAdapter is null; it is the only adapter whose
		/// file tag events the constructor wires to the resource storage, and Destroy frees it.
		/// </summary>
		protected internal SBDiskFSAdapter.TElDiskFileSystemAdapter FDefaultFSAdapter;
		/// <summary>
		/// Caller-assigned document adapter, null by default; CurrentFSAdapter falls back to
		/// FDefaultFSAdapter while it is null, and Destroy does not free it.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FFSAdapter;
		/// <summary>
		/// Caller-assigned metadata adapter, null by default; CurrentMetaFSAdapter substitutes
		/// FDefaultMetaFSAdapter while it is null, and Destroy does not free it.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FMetaFSAdapter;
		/// <summary>
		/// Built-in metadata disk adapter created and freed by this class; unlike the default
		/// document adapter it gets no tag event handlers.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter FDefaultMetaFSAdapter;
		/// <summary>
		/// User set created with this server as its owner; the Users property exposes it read-only
		/// and Destroy frees it.
		/// </summary>
		protected internal SBHTTPSServer.TElHTTPSUsers FUsers;

		/// <summary>
		/// Raw default lock timeout; this class only stores it and neither converts nor checks it.
		/// </summary>
		protected internal long FDefaultLockTimeout;
		protected internal bool FAllowInfinity;
		protected internal bool FPublishExclusiveLocks;
		protected internal bool FPublishSharedLocks;
		/// <summary>
		/// Caller-assigned lock list, null until LockList is set; CurrentLockList returns
		/// FDefaultLockList in that case, and Destroy does not free it.
		/// </summary>
		protected internal SBWebDAVServerCore.TElWebDAVCustomLockList FLockList;
		/// <summary>
		/// In-memory lock list created in the constructor and freed in Destroy; it serves as the
		/// lock list whenever FLockList is null.
		/// </summary>
		protected internal SBWebDAVServerCore.TElWebDAVCustomLockList FDefaultLockList;
		/// <summary>
		/// Created as a disk resource storage bound to the current adapters; SetFileSystemAdapter
		/// and SetMetaFileSystemAdapter re-bind it only while it is of that disk type.
		/// </summary>
		protected internal SBWebDAVServerCore.TElWebDAVCustomResourceStorage FResourceStorage;

		protected internal bool FDeleteWithProperties;
		/// <summary>
		/// Timer whose ticks call DoFlushMetadata; SetActive enables or disables it together with
		/// the server, and Destroy disables it before anything else is freed.
		/// </summary>
		protected internal SBTimer.TElTimer FMetaFlushTimer;

		/// <summary>
		/// Each event field below is null until a handler is added through its event accessor, so
		/// invoking one without a null check would throw NullReferenceException.
		/// </summary>
		protected internal SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent FOnAuthAttempt;
		protected internal SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent FOnQueryQuota;
		protected internal SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent FOnBeforeRequest;
		protected internal SBWebDAVServer.TSBSimpleWebDAVPreparedHeadersEvent FOnPreparedHeaders;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeCustomRequestEvent FOnBeforeCustomRequest;
		protected internal SBWebDAVServerCore.TSBWebDAVCustomRequestEvent FOnCustomRequest;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterCustomRequestEvent FOnAfterCustomRequest;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeLockResourceEvent FOnBeforeLockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVLockResourceEvent FOnLockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterLockResourceEvent FOnAfterLockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeRefreshLockEvent FOnBeforeRefreshLock;
		protected internal SBWebDAVServerCore.TSBWebDAVRefreshLockEvent FOnRefreshLock;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterRefreshLockEvent FOnAfterRefreshLock;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeUnlockResourceEvent FOnBeforeUnlockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVUnlockResourceEvent FOnUnlockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterUnlockResourceEvent FOnAfterUnlockResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeCreateCollectionEvent FOnBeforeCreateCollection;
		protected internal SBWebDAVServerCore.TSBWebDAVCreateCollectionEvent FOnCreateCollection;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterCreateCollectionEvent FOnAfterCreateCollection;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeCreateCalendarEvent FOnBeforeCreateCalendar;
		protected internal SBWebDAVServerCore.TSBWebDAVCreateCalendarEvent FOnCreateCalendar;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterCreateCalendarEvent FOnAfterCreateCalendar;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeRenameResourceEvent FOnBeforeRenameResource;
		protected internal SBWebDAVServerCore.TSBWebDAVRenameResourceEvent FOnRenameResource;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterRenameResourceEvent FOnAfterRenameResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeCopyResourceEvent FOnBeforeCopyResource;
		protected internal SBWebDAVServerCore.TSBWebDAVCopyResourceEvent FOnCopyResource;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterCopyResourceEvent FOnAfterCopyResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeRemoveResourceEvent FOnBeforeRemoveResource;
		protected internal SBWebDAVServerCore.TSBWebDAVRemoveResourceEvent FOnRemoveResource;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterRemoveResourceEvent FOnAfterRemoveResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeDownloadResourceEvent FOnBeforeDownloadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVDownloadResourceEvent FOnDownloadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVReadResourceEvent FOnReadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVDownloadResourceCompletedEvent FOnDownloadResourceCompleted;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterDownloadResourceEvent FOnAfterDownloadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeUploadResourceEvent FOnBeforeUploadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVUploadResourceEvent FOnUploadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVWriteResourceEvent FOnWriteResource;
		protected internal SBWebDAVServerCore.TSBWebDAVUploadResourceCompletedEvent FOnUploadResourceCompleted;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterUploadResourceEvent FOnAfterUploadResource;
		protected internal SBWebDAVServerCore.TSBWebDAVListSubresourcesEvent FOnListSubresources;
		protected internal SBWebDAVServerCore.TSBWebDAVListPropertiesEvent FOnListProperties;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeWritePropertiesEvent FOnBeforeWriteProperties;
		protected internal SBWebDAVServerCore.TSBWebDAVWritePropertyEvent FOnWriteProperty;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterWritePropertiesEvent FOnAfterWriteProperties;
		protected internal SBWebDAVServerCore.TSBWebDAVBeforeReadPropertiesEvent FOnBeforeReadProperties;
		protected internal SBWebDAVServerCore.TSBWebDAVReadPropertyEvent FOnReadProperty;
		protected internal SBWebDAVServerCore.TSBWebDAVAfterReadPropertiesEvent FOnAfterReadProperties;
		protected internal SBWebDAVServerCore.TSBWebDAVRemovePropertyEvent FOnRemoveProperty;
		protected internal SBWebDAVServerCore.TSBWebDAVStatusCodeEvent FOnStatusCode;
		
		/// <summary>
		/// Reads the base path of whichever adapter is current, so once a custom FileSystemAdapter
		/// is assigned this returns that adapter's path rather than the one set earlier on the
		/// default adapter.
		/// </summary>
		protected internal string GetDocumentRoot()
		{
			return this.CurrentFSAdapter().BasePath;
		}
		
		/// <summary>
		/// Writes into the current adapter only, so the order of calls matters: setting
		/// DocumentRoot and then assigning FileSystemAdapter leaves the path on the default adapter
		/// while the custom adapter keeps its own BasePath.
		/// </summary>
		protected internal void SetDocumentRoot(string Value)
		{
			this.CurrentFSAdapter().BasePath = Value;
		}
		
		/// <summary>
		/// Resolves through CurrentMetaFSAdapter, so the result follows a custom metadata adapter
		/// once one is assigned.
		/// </summary>
		protected internal string GetMetadataRoot()
		{
			return this.CurrentMetaFSAdapter().BasePath;
		}
		
		/// <summary>
		/// Like SetDocumentRoot, this writes only into the adapter current at the time of the call;
		/// assign MetaFileSystemAdapter first if the path is meant for it.
		/// </summary>
		protected internal void SetMetadataRoot(string Value)
		{
			this.CurrentMetaFSAdapter().BasePath = Value;
		}
		
		/// <summary>
		/// Only FFSAdapter is stored here. A disk resource storage also receives CurrentFSAdapter(),
		/// so the storage and CurrentFSAdapter() agree even when Value is null. Any
		/// other storage type is left untouched.
		/// </summary>
		protected internal void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			this.FFSAdapter = Value;
			if (this.FResourceStorage is TElWebDAVDiskResourceStorage)
			{
				((TElWebDAVDiskResourceStorage) FResourceStorage).FSAdapter = CurrentFSAdapter();
			}
		}
		
		/// <summary>
		/// Mirror of SetFileSystemAdapter for metadata: it stores Value and, only for a disk
		/// resource storage, re-binds the storage to CurrentMetaFSAdapter(), so assigning null
		/// moves the storage back to FDefaultMetaFSAdapter.
		/// </summary>
		protected internal void SetMetaFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter Value)
		{
			this.FMetaFSAdapter = Value;
			if (this.FResourceStorage is TElWebDAVDiskResourceStorage)
			{
				((TElWebDAVDiskResourceStorage) FResourceStorage).MetaFSAdapter = CurrentMetaFSAdapter();
			}
		}

		/// <summary>
		/// Only stores the reference; unlike the adapter setters nothing else is re-bound here, and
		/// code that needs the list in effect calls CurrentLockList().
		/// </summary>
		protected internal void SetLockList(SBWebDAVServerCore.TElWebDAVCustomLockList Value)
		{
			this.FLockList = Value;
		}
		
		/// <summary>
		/// Backed by the timer itself rather than by a field, so the value read is whatever
		/// Interval the timer currently holds.
		/// </summary>
		protected internal int GetMetadataFlushTimeout()
		{
			return FMetaFlushTimer.Interval;
		}
		
		/// <summary>
		/// Forwards straight to the timer's Interval with no range check in this class.
		/// </summary>
		protected internal void SetMetadataFlushTimeout(int Value)
		{
			FMetaFlushTimer.Interval = Value;
		}

		/// <summary>
		/// Picks the custom adapter when one is assigned, otherwise the built-in disk adapter; the
		/// DocumentRoot accessors and the resource storage binding both go through this choice.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentFSAdapter()
		{
			if (this.FFSAdapter == null)
			{
				return FDefaultFSAdapter;
			}
			else
			{
				return this.FFSAdapter;
			}
		}
		
		/// <summary>
		/// Same fallback rule as CurrentFSAdapter, applied to the metadata adapter fields.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CurrentMetaFSAdapter()
		{
			if (this.FMetaFSAdapter == null)
			{
				return FDefaultMetaFSAdapter;
			}
			else
			{
				return FMetaFSAdapter;
			}
		}
		
		/// <summary>
		/// Picks the effective lock list; while LockList is unset this returns the in-memory
		/// default even though the LockList property reads null.
		/// </summary>
		protected internal SBWebDAVServerCore.TElWebDAVCustomLockList CurrentLockList()
		{
			if (this.FLockList == null)
			{
				return this.FDefaultLockList;
			}
			else
			{
				return this.FLockList;
			}
		}
		
		/// <summary>
		/// Factory the base server calls for each session; returning the WebDAV thread type is what
		/// lets the lookups in the accessors below cast to TElSimpleWebDAVServerThread.
		/// </summary>
		protected internal override SBTCPServer.TElTCPServerClientThread CreateSessionThread()
		{
			return new TElSimpleWebDAVServerThread();
		}
		
		/// <summary>
		/// The root check runs only when activating. Example: with DocumentRoot and MetadataRoot
		/// both set to the same folder, StringEquals is true and the error is thrown before the
		/// timer or the base state change; deactivating skips the check entirely.
		/// </summary>
		protected internal override void SetActive(bool Value)
		{
			if (Value && 
				((DocumentRoot == null || DocumentRoot.Length == 0) || 
				(MetadataRoot == null || MetadataRoot.Length == 0) || 
				(SBStrUtils.__Global.StringEquals(DocumentRoot, MetadataRoot))))
			{
				throw new EElWebDAVServerError("Both documents and metadata folders should be set and should not be equal");
			}
			// The timer follows Value before the base call, so on shutdown periodic flushing is
			// disabled before base.SetActive(false) runs.
			FMetaFlushTimer.Enabled = Value;
			base.SetActive(Value);
		}
		
		/// <summary>
		/// Timer callback; the Active check means that a tick arriving while the server is inactive
		/// does not flush.
		/// </summary>
		protected internal void DoFlushMetadata(object Sender)
		{
			if (Active)
			{
				FlushMetadata();
			}
		}
		
		/// <summary>
		/// Handler for the default document adapter's tag-write event: the path goes through
		/// URLRemoveSlash before it becomes the storage key, and ResultCode is set to 0 whenever
		/// Write returns without throwing.
		/// </summary>
		protected internal void DoWriteFileTag(object Sender, string Path, string TagName, string TagValue, ref int ResultCode)
		{
			FResourceStorage.Write(
				SBWebDAVCommon.__Global.URLRemoveSlash(Path), 
				TagName, 
				TagValue);
			ResultCode = 0;
		}
		
		/// <summary>
		/// Tag-read handler: the storage fills TagValue through ref, and the boolean from Read
		/// picks the code, 0 when the tag was found and a fixed nonzero code when it was not.
		/// </summary>
		protected internal void DoReadFileTag(object Sender, string Path, string TagName, ref string TagValue, ref int ResultCode)
		{
			if (FResourceStorage.Read(
				SBWebDAVCommon.__Global.URLRemoveSlash(Path), 
				TagName, 
				ref TagValue))
			{
				ResultCode = 0;
			}
			else
			{
				ResultCode = 103454;
			}
		}
		
		/// <summary>
		/// Tag-delete handler; like the write handler it reports 0 whenever Delete returns without
		/// throwing.
		/// </summary>
		protected internal void DoDeleteFileTag(object Sender, string Path, string TagName, ref int ResultCode)
		{
			FResourceStorage.Delete(
				SBWebDAVCommon.__Global.URLRemoveSlash(Path), 
				TagName);
			ResultCode = 0;
		}
		
		/// <summary>
		/// Builds the owned defaults in dependency order: users with the realm copied in, both
		/// default disk adapters, the tag handlers on the document adapter, then the resource
		/// storage and finally the flush timer.
		/// </summary>
		public TElSimpleWebDAVServer() : base()
		{
			FAuthRealm = "SecureBlackbox WebDAV Server";
			FAuthBasic = false;
			FAuthDigest = false;
			FAuthDigestExpire = 20;
			
			// Lock settings start with this raw default timeout and with infinite locks not
			// allowed; neither value is validated.
			FDefaultLockTimeout = 4100000000L;
			FAllowInfinity = false;

			// Both exclusive and shared locks start published.
			FPublishExclusiveLocks = true;
			FPublishSharedLocks = true;

			FDeleteWithProperties = false;

			FFSAdapter = null;
			FMetaFSAdapter = null;
			FLockList = null;
			// Only the default lock list is created; FLockList stays null, so the LockList
			// property reads null until a caller assigns one.
			FDefaultLockList = new TElWebDAVMemoryLockList();

			FUsers = new SBHTTPSServer.TElHTTPSUsers(this);
			// The realm is copied once here; later changes through the AuthRealm property update
			// only FAuthRealm.
			FUsers.AuthRealm = this.FAuthRealm;
			FDefaultFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			FDefaultMetaFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			// Only the default document adapter forwards its file tag events to the resource
			// storage; the default metadata adapter and any custom adapter get no such handlers in
			// this class.
			FDefaultFSAdapter.OnWriteFileTag += this.DoWriteFileTag;
			FDefaultFSAdapter.OnReadFileTag += this.DoReadFileTag;
			FDefaultFSAdapter.OnDeleteFileTag += this.DoDeleteFileTag;
			// Has to come after both adapters are created: with the custom fields still null,
			// CurrentFSAdapter() and CurrentMetaFSAdapter() return the defaults, and run any
			// earlier they would return null.
			FResourceStorage = new TElWebDAVDiskResourceStorage(CurrentFSAdapter(), CurrentMetaFSAdapter());

			// The interval and the tick handler are set here, while SetActive is what switches the
			// timer on and off.
			FMetaFlushTimer = new SBTimer.TElTimer();
			FMetaFlushTimer.RecreateThreads = true;
			FMetaFlushTimer.Interval = 600000; // 10 minutes
			FMetaFlushTimer.OnTimer += this.DoFlushMetadata;
		}
		
		/// <summary>
		/// Teardown disables the timer first so that a tick cannot reach FlushMetadata while the
		/// storage is being freed, then releases each owned object; the custom adapters and
		/// FLockList are left to whoever assigned them.
		/// </summary>
		public override void Destroy()
		{
			if (SBUtils.__Global.IsAlive(FMetaFlushTimer))
			{
				FMetaFlushTimer.Enabled = false;
			}
			
			// FreeAndNil takes an object by ref, so each field is passed through Obj and then
			// assigned back from it, which leaves the field holding what FreeAndNil put into Obj.
			object Obj = FMetaFlushTimer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FMetaFlushTimer = (SBTimer.TElTimer) Obj;
			Obj = FUsers;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUsers = (SBHTTPSServer.TElHTTPSUsers) Obj;
			Obj = FDefaultFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultFSAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter) Obj;
			Obj = FDefaultMetaFSAdapter;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultMetaFSAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter) Obj;
			Obj = FDefaultLockList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FDefaultLockList = (SBWebDAVServerCore.TElWebDAVCustomLockList) Obj;
			// The resource storage is released after the default adapters and the default lock
			// list, making it the last owned object freed here.
			Obj = FResourceStorage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FResourceStorage = (SBWebDAVServerCore.TElWebDAVCustomResourceStorage) Obj;
			
			// The realm string is released before the base teardown runs.
			SBUtils.__Global.ReleaseString(ref FAuthRealm);
			base.Destroy();
		}
		
		/// <summary>
		/// Called by the timer through DoFlushMetadata and open to callers; it does nothing when
		/// FResourceStorage is null.
		/// </summary>
		public void FlushMetadata()
		{
			if (FResourceStorage != null)
			{
				FResourceStorage.Flush();
			}
		}
		
		/// <summary>
		/// The per-connection accessors share one pattern: lock, look up the session by ID with the
		/// NoLock variant because the lock is already held, throw when the ID is unknown or maps to
		/// another thread type, and release in finally even when the lookup or the call throws. The
		/// long ID is cast to int without a check, so in an unchecked context 4294967297 becomes 1.
		/// </summary>
		public string GetRequestHeader(long ConnectionId, string Header)
		{
			// The request getters and SetResponseHeader take the read side of FConnectionsAccess,
			// while the SetResponse* body setters take the write side.
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.GetRequestHeader(Header);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}

		/// <summary>
		/// Same lookup; returns the Username held by the session thread.
		/// </summary>
		public string GetRequestUsername(long ConnectionId)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.Username;
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same lookup; the byte array comes from the session thread's GetRequestBytes.
		/// </summary>
		public byte[] GetRequestBytes(long ConnectionId)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.GetRequestBytes();
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same lookup; the string comes from the session thread's GetRequestString.
		/// </summary>
		public string GetRequestString(long ConnectionId)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.GetRequestString();
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// The stream is fetched while the lock is held, but after Done the caller keeps using it
		/// outside the lock.
		/// </summary>
		public System.IO.Stream GetRequestStream(long ConnectionId)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.GetRequestStream();
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same lookup; the header value comes from the session thread's GetResponseHeader.
		/// </summary>
		public string GetResponseHeader(long ConnectionId, string Header)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.GetResponseHeader(Header);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Takes the read side of the lock like the getters and passes through the boolean result
		/// of the session thread's SetResponseHeader unchanged.
		/// </summary>
		public bool SetResponseHeader(long ConnectionId, string Header, string Value)
		{
			FConnectionsAccess.WaitToRead();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				return Thread.SetResponseHeader(Header, Value);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Body setters take the write side of FConnectionsAccess, so each one excludes every other
		/// accessor on all connections while it hands its data to the session thread.
		/// </summary>
		public void SetResponseBytes(long ConnectionId, byte[] Data, string ContentType, string ResponseFilter)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				Thread.SetResponseBytes(Data, ContentType, ResponseFilter);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same exclusive lookup; the file path, content type and filter are forwarded to the
		/// session thread as given.
		/// </summary>
		public void SetResponseFile(long ConnectionId, string FilePath, string ContentType, string ResponseFilter)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				Thread.SetResponseFile(FilePath, ContentType, ResponseFilter);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same exclusive lookup; the string body is forwarded with its content type and filter.
		/// </summary>
		public void SetResponseString(long ConnectionId, string Data, string ContentType, string ResponseFilter)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				Thread.SetResponseString(Data, ContentType, ResponseFilter);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Same exclusive lookup; CloseStream is forwarded with the stream.
		/// </summary>
		public void SetResponseStream(long ConnectionId, System.IO.Stream Data, bool CloseStream, string ContentType, string ResponseFilter)
		{
			FConnectionsAccess.WaitToWrite();
			try
			{
				TElSimpleWebDAVServerThread Thread = GetClientThreadByIDNoLock((int) ConnectionId) as TElSimpleWebDAVServerThread;
				if (Thread == null)
				{
					throw new SBHTTPSServer.EElSimpleHTTPSServerError("Wrong connection ID");
				}
				Thread.SetResponseStream(Data, CloseStream, ContentType, ResponseFilter);
			}
			finally
			{
				FConnectionsAccess.Done();
			}
		}
		
		/// <summary>
		/// Runs one request through a freshly built session thread: Owner is set before Setup,
		/// keep-alive and SSL mode are turned off on the thread's HTTPS server, and the thread is
		/// added to the connection list only while the request is processed.
		/// </summary>
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] RequestData)
		{
			TElSimpleWebDAVServerThread Thread = new TElSimpleWebDAVServerThread();
			try
			{
				Thread.Owner = this;
				Thread.Setup();
				Thread.DAVServer.FHTTPSServer.AllowKeepAlive = false;
				Thread.DAVServer.FHTTPSServer.SSLMode = false;
				this.AddConnection(Thread);
				return Thread.ProcessGenericRequest(ConnectionId, RequestData);
			}
			finally
			{
				// The finally block removes and frees the temporary thread even when processing
				// throws, so it does not remain in the connection list.
				this.RemoveConnection(Thread);
				object Obj = Thread;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}
		
		/// <summary>
		/// Stream overload: headers arrive as a string and the body as a stream, and the response
		/// goes into ResponseData instead of being returned; setup and cleanup follow the
		/// byte-array overload.
		/// </summary>
		public void ProcessGenericRequest(long ConnectionId, string Headers, System.IO.Stream RequestData, System.IO.Stream ResponseData)
		{
			TElSimpleWebDAVServerThread Thread = new TElSimpleWebDAVServerThread();
			try
			{
				Thread.Owner = this;
				Thread.Setup();
				Thread.DAVServer.FHTTPSServer.AllowKeepAlive = false;
				Thread.DAVServer.FHTTPSServer.SSLMode = false;
				this.AddConnection(Thread);
				Thread.ProcessGenericRequest(ConnectionId, Headers, RequestData, ResponseData);
			}
			finally
			{
				this.RemoveConnection(Thread);
				object Obj = Thread;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

        /// <summary>
        /// Specifies the file system folder (disk partition) that serves as the root for all the documents to be published via WebDAV.
        /// </summary>
        /// <remarks>
        /// <para>This folder will be used as a root of the built-in file system adapter. It will also serve as a base for other optional file system adapters.</para>
        /// </remarks>
        public string DocumentRoot
		{
			// Resolves through CurrentFSAdapter, so the value follows whichever adapter is in
			// effect when it is read or written.
			get { return GetDocumentRoot(); }
			set { SetDocumentRoot(value); }
		}

        /// <summary>
        /// Specifies the file system folder (disk partition) that serves as the node for storing metadata for document and folders.
        /// </summary>
        public string MetadataRoot
		{
			// Resolves through CurrentMetaFSAdapter, with the same dependence on the order of
			// calls as DocumentRoot.
			get { return GetMetadataRoot(); }
			set { SetMetadataRoot(value); }
		}

        /// <summary>
        /// Allows customizing the file system.
        /// </summary>
        public SBCustomFSAdapter.TElCustomFileSystemAdapter FileSystemAdapter
		{
			// Returns only the custom adapter and so reads null while the default is in use;
			// CurrentFSAdapter gives the adapter actually serving documents.
			get { return FFSAdapter; }
			set { SetFileSystemAdapter(value); }
		}

        /// <summary>
        /// Places the file system of the metadata in the custom file system storage.
        /// </summary>
        /// <remarks>
        /// <para>Works similarly to the <see cref="TElSimpleWebDAVServer.FileSystemAdapter"/> property, with a single exception: it is used for the file system containing the metadata rather than the documents themselves.</para>
        /// </remarks>
        public SBCustomFSAdapter.TElCustomFileSystemAdapter MetaFileSystemAdapter
		{
			// Returns only the custom metadata adapter, null while the default is in use.
			get { return FMetaFSAdapter; }
			set { SetMetaFileSystemAdapter(value); }
		}

        /// <summary>
        /// Points to the set of users defines at the server.
        /// </summary>
        public SBHTTPSServer.TElHTTPSUsers Users
		{
			// Read-only; the user set is created in the constructor and freed in Destroy.
			get { return FUsers; }
		}

        /// <summary>
        /// Points to a custom object that implements lock storage.
        /// </summary>
        /// <remarks>
        /// <para>By reimplementing the <see cref="SBWebDAVServerCore.TElWebDAVCustomLockList"/> class you can create a lock storage of your own, be it a special file, a database or other type of facility.</para>
        /// <para>The custom lock list can be specified in this property.</para>
        /// <para>By default, the built-in lock list <see cref="SBWebDAVServerCore.TElWebDAVMemoryLockList"/> is used.</para>
        /// </remarks>
        public SBWebDAVServerCore.TElWebDAVCustomLockList LockList
		{
			// Reads null until a custom list is assigned, even though the in-memory default is
			// active then; see CurrentLockList.
			get { return FLockList; }
			set { SetLockList(value); }
		}

		/// <summary>
		/// Customizes the WWW-Authenticate authentication challenge header issued to the client upon 401 response. 
		/// </summary>
        public string AuthRealm
		{
			// Changes FAuthRealm only; FUsers keeps the value copied in the constructor.
			get { return FAuthRealm; }
			set { FAuthRealm = value; }
		}

        
        /// <summary>
        /// Controls whether to accept basic authentication or not.
        /// </summary>
        /// <remarks>
        /// Set the property to <B>true</B> to accept basic authentication requests.
        /// </remarks>
        public bool AuthBasic
		{
			get { return FAuthBasic; }
			set { FAuthBasic = value; }
		}

        
        /// <summary>
        /// Controls whether to accept digest authentication or not.
        /// </summary>
        public bool AuthDigest
		{
			get { return FAuthDigest; }
			set { FAuthDigest = value; }
		}

        
        /// <summary>
        /// Defines what is the longest period of time between two consecutive requests in a session for the digest authentication to succeed.
        /// </summary>
        public int AuthDigestExpire
		{
			// Stored as given with no range check.
			get { return FAuthDigestExpire; }
			set { FAuthDigestExpire = value; }
		}

        /// <summary>
        /// Specifies lock time to be applied when the client fails to provide its lock timeout value.
        /// </summary>
        public long DefaultLockTimeout
		{
			// Stored without validation and without any conversion of its unit.
			get { return FDefaultLockTimeout; }
			set { FDefaultLockTimeout = value; }
		}

        /// <summary>
        /// Controls whether infinite timeout lock tokens are allowed or not.
        /// </summary>
        public bool AllowInfinity
		{
			// Plain flag; the constructor starts it false.
			get { return FAllowInfinity; }
			set { FAllowInfinity = value; }
		}
		
        /// <summary>
        /// Controls whether exclusive locks are published in the lock list or not.        
        /// </summary>
        public bool PublishExclusiveLocks
		{
			get { return FPublishExclusiveLocks; }
			set { FPublishExclusiveLocks = value; }
		}

        /// <summary>
        /// Controls whether shared locks are published in the lock list or not.
        /// </summary>
        public bool PublishSharedLocks
		{
			get { return FPublishSharedLocks; }
			set { FPublishSharedLocks = value; }
		}

        /// <summary>
        /// Instructs the server to blank out the dead properties associated with the resource being deleted.
        /// </summary>
        public bool DeleteWithProperties
		{
			// Plain flag; the constructor starts it false.
			get { return FDeleteWithProperties; }
			set { FDeleteWithProperties = value; }
		}

        /// <summary>
        /// Specifies the timeout in milliseconds between two subsequent attempts to flush the metadata changes to the permanent storage.
        /// </summary>
        public int MetadataFlushTimeout
		{
			// Reads and writes the timer's Interval through the getter and setter methods above.
			get { return GetMetadataFlushTimeout(); }
			set { SetMetadataFlushTimeout(value); }
		}

		/// <summary>
		/// Fires upon an authentication attempt made by the client.
		/// </summary>
		public event SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent OnAuthAttempt
		{
			// Every event accessor here uses Delegate.Combine and Delegate.Remove on its field;
			// removing a handler that is not in the list leaves the field unchanged, and removing
			// the last one sets the field back to null.
			add { FOnAuthAttempt = (SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent) System.Delegate.Combine(FOnAuthAttempt, value); }
			remove { FOnAuthAttempt = (SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent) System.Delegate.Remove(FOnAuthAttempt, value); }
		}

        
        /// <summary>
        /// The event is fired by the WebDAV server to its parent to query the disk quota for a certain site part.
        /// </summary>
        public event TSBSimpleWebDAVQueryQuotaEvent OnQueryQuota
		{
			add { FOnQueryQuota = (TSBSimpleWebDAVQueryQuotaEvent) System.Delegate.Combine(FOnQueryQuota, value); }
			remove { FOnQueryQuota = (TSBSimpleWebDAVQueryQuotaEvent) System.Delegate.Remove(FOnQueryQuota, value); }
		}

		/// <summary>
		/// Hook around each incoming request, stored like the other events in its own delegate
		/// field.
		/// </summary>
		public event TSBSimpleWebDAVBeforeRequestEvent OnBeforeRequest
		{
			add { FOnBeforeRequest = (TSBSimpleWebDAVBeforeRequestEvent) System.Delegate.Combine(FOnBeforeRequest, value); }
			remove { FOnBeforeRequest = (TSBSimpleWebDAVBeforeRequestEvent) System.Delegate.Remove(FOnBeforeRequest, value); }
		}

		public event TSBSimpleWebDAVPreparedHeadersEvent OnPreparedHeaders
		{
			add { FOnPreparedHeaders = (TSBSimpleWebDAVPreparedHeadersEvent) System.Delegate.Combine(FOnPreparedHeaders, value); }
			remove { FOnPreparedHeaders = (TSBSimpleWebDAVPreparedHeadersEvent) System.Delegate.Remove(FOnPreparedHeaders, value); }
		}

		/// <summary>
		/// The custom-request events form a before, main and after triple, each kept in its own
		/// field.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeCustomRequestEvent OnBeforeCustomRequest
		{
			add { FOnBeforeCustomRequest = (SBWebDAVServerCore.TSBWebDAVBeforeCustomRequestEvent) System.Delegate.Combine(FOnBeforeCustomRequest, value); }
			remove { FOnBeforeCustomRequest = (SBWebDAVServerCore.TSBWebDAVBeforeCustomRequestEvent) System.Delegate.Remove(FOnBeforeCustomRequest, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVCustomRequestEvent OnCustomRequest
		{
			add { FOnCustomRequest = (SBWebDAVServerCore.TSBWebDAVCustomRequestEvent) System.Delegate.Combine(FOnCustomRequest, value); }
			remove { FOnCustomRequest = (SBWebDAVServerCore.TSBWebDAVCustomRequestEvent) System.Delegate.Remove(FOnCustomRequest, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterCustomRequestEvent OnAfterCustomRequest
		{
			add { FOnAfterCustomRequest = (SBWebDAVServerCore.TSBWebDAVAfterCustomRequestEvent) System.Delegate.Combine(FOnAfterCustomRequest, value); }
			remove { FOnAfterCustomRequest = (SBWebDAVServerCore.TSBWebDAVAfterCustomRequestEvent) System.Delegate.Remove(FOnAfterCustomRequest, value); }
		}

		/// <summary>
		/// The lock, refresh and unlock events likewise come as before, main and after triples.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeLockResourceEvent OnBeforeLockResource
		{
			add { FOnBeforeLockResource = (SBWebDAVServerCore.TSBWebDAVBeforeLockResourceEvent) System.Delegate.Combine(FOnBeforeLockResource, value); }
			remove { FOnBeforeLockResource = (SBWebDAVServerCore.TSBWebDAVBeforeLockResourceEvent) System.Delegate.Remove(FOnBeforeLockResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVLockResourceEvent OnLockResource
		{
			add { FOnLockResource = (SBWebDAVServerCore.TSBWebDAVLockResourceEvent) System.Delegate.Combine(FOnLockResource, value); }
			remove { FOnLockResource = (SBWebDAVServerCore.TSBWebDAVLockResourceEvent) System.Delegate.Remove(FOnLockResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterLockResourceEvent OnAfterLockResource
		{
			add { FOnAfterLockResource = (SBWebDAVServerCore.TSBWebDAVAfterLockResourceEvent) System.Delegate.Combine(FOnAfterLockResource, value); }
			remove { FOnAfterLockResource = (SBWebDAVServerCore.TSBWebDAVAfterLockResourceEvent) System.Delegate.Remove(FOnAfterLockResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeRefreshLockEvent OnBeforeRefreshLock
		{
			add { FOnBeforeRefreshLock = (SBWebDAVServerCore.TSBWebDAVBeforeRefreshLockEvent) System.Delegate.Combine(FOnBeforeRefreshLock, value); }
			remove { FOnBeforeRefreshLock = (SBWebDAVServerCore.TSBWebDAVBeforeRefreshLockEvent) System.Delegate.Remove(FOnBeforeRefreshLock, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVRefreshLockEvent OnRefreshLock
		{
			add { FOnRefreshLock = (SBWebDAVServerCore.TSBWebDAVRefreshLockEvent) System.Delegate.Combine(FOnRefreshLock, value); }
			remove { FOnRefreshLock = (SBWebDAVServerCore.TSBWebDAVRefreshLockEvent) System.Delegate.Remove(FOnRefreshLock, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterRefreshLockEvent OnAfterRefreshLock
		{
			add { FOnAfterRefreshLock = (SBWebDAVServerCore.TSBWebDAVAfterRefreshLockEvent) System.Delegate.Combine(FOnAfterRefreshLock, value); }
			remove { FOnAfterRefreshLock = (SBWebDAVServerCore.TSBWebDAVAfterRefreshLockEvent) System.Delegate.Remove(FOnAfterRefreshLock, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeUnlockResourceEvent OnBeforeUnlockResource
		{
			add { FOnBeforeUnlockResource = (SBWebDAVServerCore.TSBWebDAVBeforeUnlockResourceEvent) System.Delegate.Combine(FOnBeforeUnlockResource, value); }
			remove { FOnBeforeUnlockResource = (SBWebDAVServerCore.TSBWebDAVBeforeUnlockResourceEvent) System.Delegate.Remove(FOnBeforeUnlockResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVUnlockResourceEvent OnUnlockResource
		{
			add { FOnUnlockResource = (SBWebDAVServerCore.TSBWebDAVUnlockResourceEvent) System.Delegate.Combine(FOnUnlockResource, value); }
			remove { FOnUnlockResource = (SBWebDAVServerCore.TSBWebDAVUnlockResourceEvent) System.Delegate.Remove(FOnUnlockResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterUnlockResourceEvent OnAfterUnlockResource
		{
			add { FOnAfterUnlockResource = (SBWebDAVServerCore.TSBWebDAVAfterUnlockResourceEvent) System.Delegate.Combine(FOnAfterUnlockResource, value); }
			remove { FOnAfterUnlockResource = (SBWebDAVServerCore.TSBWebDAVAfterUnlockResourceEvent) System.Delegate.Remove(FOnAfterUnlockResource, value); }
		}

		/// <summary>
		/// Collection creation and calendar creation each have their own before, main and after
		/// events.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeCreateCollectionEvent OnBeforeCreateCollection
		{
			add { FOnBeforeCreateCollection = (SBWebDAVServerCore.TSBWebDAVBeforeCreateCollectionEvent) System.Delegate.Combine(FOnBeforeCreateCollection, value); }
			remove { FOnBeforeCreateCollection = (SBWebDAVServerCore.TSBWebDAVBeforeCreateCollectionEvent) System.Delegate.Remove(FOnBeforeCreateCollection, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVCreateCollectionEvent OnCreateCollection
		{
			add { FOnCreateCollection = (SBWebDAVServerCore.TSBWebDAVCreateCollectionEvent) System.Delegate.Combine(FOnCreateCollection, value); }
			remove { FOnCreateCollection = (SBWebDAVServerCore.TSBWebDAVCreateCollectionEvent) System.Delegate.Remove(FOnCreateCollection, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterCreateCollectionEvent OnAfterCreateCollection
		{
			add { FOnAfterCreateCollection = (SBWebDAVServerCore.TSBWebDAVAfterCreateCollectionEvent) System.Delegate.Combine(FOnAfterCreateCollection, value); }
			remove { FOnAfterCreateCollection = (SBWebDAVServerCore.TSBWebDAVAfterCreateCollectionEvent) System.Delegate.Remove(FOnAfterCreateCollection, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeCreateCalendarEvent OnBeforeCreateCalendar
		{
			add { FOnBeforeCreateCalendar = (SBWebDAVServerCore.TSBWebDAVBeforeCreateCalendarEvent) System.Delegate.Combine(FOnBeforeCreateCalendar, value); }
			remove { FOnBeforeCreateCalendar = (SBWebDAVServerCore.TSBWebDAVBeforeCreateCalendarEvent) System.Delegate.Remove(FOnBeforeCreateCalendar, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVCreateCalendarEvent OnCreateCalendar
		{
			add { FOnCreateCalendar = (SBWebDAVServerCore.TSBWebDAVCreateCalendarEvent) System.Delegate.Combine(FOnCreateCalendar, value); }
			remove { FOnCreateCalendar = (SBWebDAVServerCore.TSBWebDAVCreateCalendarEvent) System.Delegate.Remove(FOnCreateCalendar, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterCreateCalendarEvent OnAfterCreateCalendar
		{
			add { FOnAfterCreateCalendar = (SBWebDAVServerCore.TSBWebDAVAfterCreateCalendarEvent) System.Delegate.Combine(FOnAfterCreateCalendar, value); }
			remove { FOnAfterCreateCalendar = (SBWebDAVServerCore.TSBWebDAVAfterCreateCalendarEvent) System.Delegate.Remove(FOnAfterCreateCalendar, value); }
		}

		/// <summary>
		/// Rename, copy and remove follow the same three-event pattern.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeRenameResourceEvent OnBeforeRenameResource
		{
			add { FOnBeforeRenameResource = (SBWebDAVServerCore.TSBWebDAVBeforeRenameResourceEvent) System.Delegate.Combine(FOnBeforeRenameResource, value); }
			remove { FOnBeforeRenameResource = (SBWebDAVServerCore.TSBWebDAVBeforeRenameResourceEvent) System.Delegate.Remove(FOnBeforeRenameResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVRenameResourceEvent OnRenameResource
		{
			add { FOnRenameResource = (SBWebDAVServerCore.TSBWebDAVRenameResourceEvent) System.Delegate.Combine(FOnRenameResource, value); }
			remove { FOnRenameResource = (SBWebDAVServerCore.TSBWebDAVRenameResourceEvent) System.Delegate.Remove(FOnRenameResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterRenameResourceEvent OnAfterRenameResource
		{
			add { FOnAfterRenameResource = (SBWebDAVServerCore.TSBWebDAVAfterRenameResourceEvent) System.Delegate.Combine(FOnAfterRenameResource, value); }
			remove { FOnAfterRenameResource = (SBWebDAVServerCore.TSBWebDAVAfterRenameResourceEvent) System.Delegate.Remove(FOnAfterRenameResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeCopyResourceEvent OnBeforeCopyResource
		{
			add { FOnBeforeCopyResource = (SBWebDAVServerCore.TSBWebDAVBeforeCopyResourceEvent) System.Delegate.Combine(FOnBeforeCopyResource, value); }
			remove { FOnBeforeCopyResource = (SBWebDAVServerCore.TSBWebDAVBeforeCopyResourceEvent) System.Delegate.Remove(FOnBeforeCopyResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVCopyResourceEvent OnCopyResource
		{
			add { FOnCopyResource = (SBWebDAVServerCore.TSBWebDAVCopyResourceEvent) System.Delegate.Combine(FOnCopyResource, value); }
			remove { FOnCopyResource = (SBWebDAVServerCore.TSBWebDAVCopyResourceEvent) System.Delegate.Remove(FOnCopyResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterCopyResourceEvent OnAfterCopyResource
		{
			add { FOnAfterCopyResource = (SBWebDAVServerCore.TSBWebDAVAfterCopyResourceEvent) System.Delegate.Combine(FOnAfterCopyResource, value); }
			remove { FOnAfterCopyResource = (SBWebDAVServerCore.TSBWebDAVAfterCopyResourceEvent) System.Delegate.Remove(FOnAfterCopyResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeRemoveResourceEvent OnBeforeRemoveResource
		{
			add { FOnBeforeRemoveResource = (SBWebDAVServerCore.TSBWebDAVBeforeRemoveResourceEvent) System.Delegate.Combine(FOnBeforeRemoveResource, value); }
			remove { FOnBeforeRemoveResource = (SBWebDAVServerCore.TSBWebDAVBeforeRemoveResourceEvent) System.Delegate.Remove(FOnBeforeRemoveResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVRemoveResourceEvent OnRemoveResource
		{
			add { FOnRemoveResource = (SBWebDAVServerCore.TSBWebDAVRemoveResourceEvent) System.Delegate.Combine(FOnRemoveResource, value); }
			remove { FOnRemoveResource = (SBWebDAVServerCore.TSBWebDAVRemoveResourceEvent) System.Delegate.Remove(FOnRemoveResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterRemoveResourceEvent OnAfterRemoveResource
		{
			add { FOnAfterRemoveResource = (SBWebDAVServerCore.TSBWebDAVAfterRemoveResourceEvent) System.Delegate.Combine(FOnAfterRemoveResource, value); }
			remove { FOnAfterRemoveResource = (SBWebDAVServerCore.TSBWebDAVAfterRemoveResourceEvent) System.Delegate.Remove(FOnAfterRemoveResource, value); }
		}

		/// <summary>
		/// The download group places read and completed events between the main and the after
		/// event.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeDownloadResourceEvent OnBeforeDownloadResource
		{
			add { FOnBeforeDownloadResource = (SBWebDAVServerCore.TSBWebDAVBeforeDownloadResourceEvent) System.Delegate.Combine(FOnBeforeDownloadResource, value); }
			remove { FOnBeforeDownloadResource = (SBWebDAVServerCore.TSBWebDAVBeforeDownloadResourceEvent) System.Delegate.Remove(FOnBeforeDownloadResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVDownloadResourceEvent OnDownloadResource
		{
			add { FOnDownloadResource = (SBWebDAVServerCore.TSBWebDAVDownloadResourceEvent) System.Delegate.Combine(FOnDownloadResource, value); }
			remove { FOnDownloadResource = (SBWebDAVServerCore.TSBWebDAVDownloadResourceEvent) System.Delegate.Remove(FOnDownloadResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVReadResourceEvent OnReadResource
		{
			add { FOnReadResource = (SBWebDAVServerCore.TSBWebDAVReadResourceEvent) System.Delegate.Combine(FOnReadResource, value); }
			remove { FOnReadResource = (SBWebDAVServerCore.TSBWebDAVReadResourceEvent) System.Delegate.Remove(FOnReadResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVDownloadResourceCompletedEvent OnDownloadResourceCompleted
		{
			add { FOnDownloadResourceCompleted = (SBWebDAVServerCore.TSBWebDAVDownloadResourceCompletedEvent) System.Delegate.Combine(FOnDownloadResourceCompleted, value); }
			remove { FOnDownloadResourceCompleted = (SBWebDAVServerCore.TSBWebDAVDownloadResourceCompletedEvent) System.Delegate.Remove(FOnDownloadResourceCompleted, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterDownloadResourceEvent OnAfterDownloadResource
		{
			add { FOnAfterDownloadResource = (SBWebDAVServerCore.TSBWebDAVAfterDownloadResourceEvent) System.Delegate.Combine(FOnAfterDownloadResource, value); }
			remove { FOnAfterDownloadResource = (SBWebDAVServerCore.TSBWebDAVAfterDownloadResourceEvent) System.Delegate.Remove(FOnAfterDownloadResource, value); }
		}

		/// <summary>
		/// The upload group mirrors downloads with write and completed events between the main and
		/// the after event.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeUploadResourceEvent OnBeforeUploadResource
		{
			add { FOnBeforeUploadResource = (SBWebDAVServerCore.TSBWebDAVBeforeUploadResourceEvent) System.Delegate.Combine(FOnBeforeUploadResource, value); }
			remove { FOnBeforeUploadResource = (SBWebDAVServerCore.TSBWebDAVBeforeUploadResourceEvent) System.Delegate.Remove(FOnBeforeUploadResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVUploadResourceEvent OnUploadResource
		{
			add { FOnUploadResource = (SBWebDAVServerCore.TSBWebDAVUploadResourceEvent) System.Delegate.Combine(FOnUploadResource, value); }
			remove { FOnUploadResource = (SBWebDAVServerCore.TSBWebDAVUploadResourceEvent) System.Delegate.Remove(FOnUploadResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVWriteResourceEvent OnWriteResource
		{
			add { FOnWriteResource = (SBWebDAVServerCore.TSBWebDAVWriteResourceEvent) System.Delegate.Combine(FOnWriteResource, value); }
			remove { FOnWriteResource = (SBWebDAVServerCore.TSBWebDAVWriteResourceEvent) System.Delegate.Remove(FOnWriteResource, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVUploadResourceCompletedEvent OnUploadResourceCompleted
		{
			add { FOnUploadResourceCompleted = (SBWebDAVServerCore.TSBWebDAVUploadResourceCompletedEvent) System.Delegate.Combine(FOnUploadResourceCompleted, value); }
			remove { FOnUploadResourceCompleted = (SBWebDAVServerCore.TSBWebDAVUploadResourceCompletedEvent) System.Delegate.Remove(FOnUploadResourceCompleted, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterUploadResourceEvent OnAfterUploadResource
		{
			add { FOnAfterUploadResource = (SBWebDAVServerCore.TSBWebDAVAfterUploadResourceEvent) System.Delegate.Combine(FOnAfterUploadResource, value); }
			remove { FOnAfterUploadResource = (SBWebDAVServerCore.TSBWebDAVAfterUploadResourceEvent) System.Delegate.Remove(FOnAfterUploadResource, value); }
		}

		/// <summary>
		/// Listing events have no before or after counterparts in this class.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVListSubresourcesEvent OnListSubresources
		{
			add { FOnListSubresources = (SBWebDAVServerCore.TSBWebDAVListSubresourcesEvent) System.Delegate.Combine(FOnListSubresources, value); }
			remove { FOnListSubresources = (SBWebDAVServerCore.TSBWebDAVListSubresourcesEvent) System.Delegate.Remove(FOnListSubresources, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVListPropertiesEvent OnListProperties
		{
			add { FOnListProperties = (SBWebDAVServerCore.TSBWebDAVListPropertiesEvent) System.Delegate.Combine(FOnListProperties, value); }
			remove { FOnListProperties = (SBWebDAVServerCore.TSBWebDAVListPropertiesEvent) System.Delegate.Remove(FOnListProperties, value); }
		}

		/// <summary>
		/// Property writes and reads each come as before, per-property and after events, with a
		/// separate event for removing a property.
		/// </summary>
		public event SBWebDAVServerCore.TSBWebDAVBeforeWritePropertiesEvent OnBeforeWriteProperties
		{
			add { FOnBeforeWriteProperties = (SBWebDAVServerCore.TSBWebDAVBeforeWritePropertiesEvent) System.Delegate.Combine(FOnBeforeWriteProperties, value); }
			remove { FOnBeforeWriteProperties = (SBWebDAVServerCore.TSBWebDAVBeforeWritePropertiesEvent) System.Delegate.Remove(FOnBeforeWriteProperties, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVWritePropertyEvent OnWriteProperty
		{
			add { FOnWriteProperty = (SBWebDAVServerCore.TSBWebDAVWritePropertyEvent) System.Delegate.Combine(FOnWriteProperty, value); }
			remove { FOnWriteProperty = (SBWebDAVServerCore.TSBWebDAVWritePropertyEvent) System.Delegate.Remove(FOnWriteProperty, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterWritePropertiesEvent OnAfterWriteProperties
		{
			add { FOnAfterWriteProperties = (SBWebDAVServerCore.TSBWebDAVAfterWritePropertiesEvent) System.Delegate.Combine(FOnAfterWriteProperties, value); }
			remove { FOnAfterWriteProperties = (SBWebDAVServerCore.TSBWebDAVAfterWritePropertiesEvent) System.Delegate.Remove(FOnAfterWriteProperties, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVBeforeReadPropertiesEvent OnBeforeReadProperties
		{
			add { FOnBeforeReadProperties = (SBWebDAVServerCore.TSBWebDAVBeforeReadPropertiesEvent) System.Delegate.Combine(FOnBeforeReadProperties, value); }
			remove { FOnBeforeReadProperties = (SBWebDAVServerCore.TSBWebDAVBeforeReadPropertiesEvent) System.Delegate.Remove(FOnBeforeReadProperties, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVReadPropertyEvent OnReadProperty
		{
			add { FOnReadProperty = (SBWebDAVServerCore.TSBWebDAVReadPropertyEvent) System.Delegate.Combine(FOnReadProperty, value); }
			remove { FOnReadProperty = (SBWebDAVServerCore.TSBWebDAVReadPropertyEvent) System.Delegate.Remove(FOnReadProperty, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVAfterReadPropertiesEvent OnAfterReadProperties
		{
			add { FOnAfterReadProperties = (SBWebDAVServerCore.TSBWebDAVAfterReadPropertiesEvent) System.Delegate.Combine(FOnAfterReadProperties, value); }
			remove { FOnAfterReadProperties = (SBWebDAVServerCore.TSBWebDAVAfterReadPropertiesEvent) System.Delegate.Remove(FOnAfterReadProperties, value); }
		}

		public event SBWebDAVServerCore.TSBWebDAVRemovePropertyEvent OnRemoveProperty
		{
			add { FOnRemoveProperty = (SBWebDAVServerCore.TSBWebDAVRemovePropertyEvent) System.Delegate.Combine(FOnRemoveProperty, value); }
			remove { FOnRemoveProperty = (SBWebDAVServerCore.TSBWebDAVRemovePropertyEvent) System.Delegate.Remove(FOnRemoveProperty, value); }
		}

        
        /// <summary>
        /// Fires when an HTTPS response containing a status code is going to be issued.
        /// </summary>
        public event TSBWebDAVStatusCodeEvent OnStatusCode
		{
			// Status code event field, added to and removed from like the others.
			add { FOnStatusCode = (TSBWebDAVStatusCodeEvent) System.Delegate.Combine(FOnStatusCode, value); }
			remove { FOnStatusCode = (TSBWebDAVStatusCodeEvent) System.Delegate.Remove(FOnStatusCode, value); }
		}
	}
}
