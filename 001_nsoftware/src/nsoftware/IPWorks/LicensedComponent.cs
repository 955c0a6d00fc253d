/*
 * Wraps a ServiceListHandler in a designer-aware Component that exposes S3 bucket, object,
 * multipart-upload and versioning operations as properties, methods and events. The constructor
 * creates the handler, seeds its default settings, and then checks licensing in one of two ways:
 * through a supplied runtime key, or through LicenseManager.Validate. Properties and methods
 * forward to the handler and rethrow its NativeException as IPWorksException tagged "S3". Each
 * method in the Methods region runs RTKCheck first, and Config does so only after handling its
 * special keys. The Fire methods turn notifications into events: they build an args object, call
 * handlers directly or through InvokeEvent, and store any handler failure back in the handler
 * through SetEventError. The syncObj object is shared between the handler and InvokeEvent.
 */
using nsoftware.BribeNex;
using System;
using CertificateTools;
using Asn1Support;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.IO;

namespace nsoftware.IPWorks {
	/// <summary>
	/// DefaultEvent makes OnTransfer the event a designer opens by default, and LicenseProvider
	/// names the provider that LicenseManager.Validate consults in the constructor.
	/// </summary>
	[DefaultEvent("OnTransfer")] 
	[LicenseProvider(typeof(S3ExtraValues))]
	public class LicensedComponent : System.ComponentModel.Component, IS3Events, IFragmentListener, ITransferProgressListener, ISslEventListener
	{
		#region FormSupport
		/// <summary>
		/// Key object for LicenseManager.LockContext and UnlockContext; LicenseManager only unlocks
		/// with the same key that locked, so both calls must pass this one object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Cached context object checked first by GetHttpContext; while it is null, the lookup
		/// falls through to GetHttpContextBase.
		/// </summary>
		private static Object httpCtx = null;
		/// <summary>
		/// Returns the cached context or the base lookup and turns any exception from that lookup
		/// into null, so the constructor's context test cannot throw from here.
		/// </summary>
		static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		/// <summary>
		/// Returns null as written, so with an empty cache GetHttpContext yields null and the
		/// constructor takes the plain LicenseManager.Validate path.
		/// </summary>
		static Object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		public LicensedComponent()
			: this(null, null) {
		}
		/// <summary>
		/// Creates a new instance of the class with the given runtime key.
		/// </summary>
		/// <param name="rtk">Runtime key provided by nsoftware to redistribute the component.</param>
		public LicensedComponent(string rtk)
			: this(null, rtk) {
		}
		
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="container">Container with support for design environments.</param>
		public LicensedComponent(System.ComponentModel.IContainer container) : this(container, null) { }
		
		/// <summary>
		/// Creates a new instance of the class.
		/// </summary>
		/// <param name="container">Container with support for design environments.</param>
		/// <param name="rtk">Runtime key provided by nsoftware to redistribute the component.</param>
		public LicensedComponent(System.ComponentModel.IContainer container, string rtk) {

			// Adding the component to a container lets that container dispose it together with its
			// other components.
			if (container != null ) container.Add(this);
			{
				// A NativeException raised anywhere in this setup is swallowed, so construction
				// still reaches the license check even if a default could not be applied.
				try {
					// syncObj is created before the handler because the same object is handed to
					// ServiceListHandler and is later the lock in InvokeEvent, so both refer to
					// one shared monitor.
					syncObj = new System.Object();
					obj = new ServiceListHandler(this, syncObj);
					// The product name and build number match the About text and the BuildInfo
					// string that Config returns.
					obj.SetProductName("IPWorks");
					obj.SetBuildNumber("9785");
					// These string and bool defaults equal the DefaultValue attributes on
					// AccessKey, Bucket, LocalFile, Overwrite, Region, SecretKey and Timeout, so
					// those properties start at their declared defaults.
					obj.SetAccessKeyId("");
					// The integer settings are the raw values behind enum properties such as
					// AccessPolicy, CompressionMethod and SSLProvider, which cast to and from int.
					obj.SetAclMode(0);
					obj.SetBucketName("");
					obj.SetCompressionMethod(0);
					obj.SetEncryptionAlgorithm(0);
					obj.SetFollowRedirects(0);
					obj.SetLocalFile("");
					obj.SetOverwrite(false);
					obj.SetRegion("us-east-1");
					obj.SetSecretAccessKey("");
					obj.SetSSLProvider(0);
					obj.SetTimeout(60);
				}
				catch(NativeException) {}
			}


			// An explicit runtime key is checked at once; RTKCheck records success in rtk_pass, so
			// later operation methods skip the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else {
				// Runs only when a context object is found and LicenseManager is in runtime mode;
				// validation then happens under a temporary RuntimeLicenseContext instead of the
				// current one.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode.Equals(LicenseUsageMode.Runtime)) {
					// Locking on typeof(LicenseManager) serializes this context swap with any
					// other code in the process that locks the same Type object.
					lock(typeof(LicenseManager)) {
						// The current context is saved so the finally block can restore it whether
						// validation succeeds or throws.
						LicenseContext currentContext = LicenseManager.CurrentContext;
						try {
							LicenseManager.CurrentContext = new RuntimeLicenseContext();
							// LockContext prevents other code from replacing CurrentContext until
							// UnlockContext is called with the same key.
							LicenseManager.LockContext(licenseManagerLock);
							// The License returned here is not kept in lob, so MyDispose has
							// nothing to release for a component built through this branch.
							LicenseManager.Validate(typeof(LicensedComponent), this);
							// Returning inside try still runs the finally block, which unlocks and
							// restores the previous context before the constructor exits.
							return;
						}
						catch(System.Exception) {
							// A failed validation in this branch is caught, and the constructor
							// returns normally with the component already set up.
							return;
						}
						finally {
							// Unlocking must come before restoring CurrentContext, because
							// LicenseManager refuses to change CurrentContext while the context is
							// locked.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = currentContext;
						}
					}
				}
				// Default path: Validate consults the class's LicenseProvider and throws a
				// LicenseException when no valid license is granted; the License returned is kept
				// in lob for MyDispose.
				lob = LicenseManager.Validate(typeof(LicensedComponent), this);
			}
		}

		/// <summary>
		/// The setter discards its value so a property grid can show the entry without editing it,
		/// and the getter returns fixed text.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorks.AboutS3TypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
		public string About { get { return "IPWorks 2026 [Build 9785]"; } set {} }
		/// <summary>
		/// Runtime key. It is filled by the constructor, the RuntimeLicense setter, or lazily by
		/// the RuntimeLicense getter, and it is also passed to Config's LicenseInfo and FIPS
		/// branches.
		/// </summary>
		string rtk = null;
		/// <summary>
		/// Set once RTKCheck succeeds and never cleared, so assigning a different RuntimeLicense
		/// later does not cause another check.
		/// </summary>
		bool rtk_pass = false;

		[DefaultValue("")]
		[Category("S3")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// A stored non-empty key is returned as is. Otherwise LicenseHelper is asked for one,
			// the result is cached in rtk, and an empty string is returned when none comes back or
			// the call throws.
			get { 
				if (rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					// le is passed by reference to GetRuntimeKey, and its value afterwards is not
					// read here.
					int le = 0;
					rtk = LicenseHelper.GetRuntimeKey(96, typeof(LicensedComponent), ref le	);
				}
				catch (System.Exception) { }
				return (rtk == null) ? "" : rtk; }
			// Null and empty values leave rtk unchanged, and any other value is stored. The value
			// "-" is stored and then set to null, which resets the key so the next get asks
			// LicenseHelper again.
			set {
				if (value != null && value.Length > 0) {
					rtk = value;				}
					if (value == "-") {
						rtk = null;
					}
			}
		}

		/// <summary>
		/// rtk_pass is set only after CheckRuntimeKey returns, so if the check throws, the next
		/// call checks again instead of being skipped.
		/// </summary>
		private void RTKCheck() {
			if (rtk_pass)
				return;
			LicenseHelper.CheckRuntimeKey(96, typeof(LicensedComponent), rtk);
			rtk_pass = true;
		}

		/// <summary>
		/// lob is set to null after disposal so that a repeated Dispose call does not dispose the
		/// same License twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if( obj != null )
				obj.Dispose();
		}

		#region IDisposable Implementation
		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which removes the component from its
		/// container and raises Disposed, still runs if releasing the handler throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// Handler that holds all settings and performs the requests; every property, method and
		/// Fire method below reads from or forwards to it.
		/// </summary>
		private ServiceListHandler obj;
		private System.Object syncObj;
		/// <summary>
		/// License granted by LicenseManager.Validate on the constructor's default path; it is null
		/// on the other paths and after disposal.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// When this is non-null and differs from the calling thread's SynchronizationContext, the
		/// Fire methods route handlers through InvokeEvent; when it is null, handlers are called
		/// directly.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		#region Events
		#pragma warning disable 649

		public delegate void OnBucketListHandler(object sender, S3BucketListEventArgs e);
		[Description("This event fires once for each bucket returned when listing buckets.")]
		public event OnBucketListHandler OnBucketList;
		/// <summary>
		/// Every Fire method has the same shape: it does nothing without subscribers, copies the
		/// charset and arguments into a new args object, runs the handlers, and turns a handler
		/// exception into a NativeException with code -1.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName) {
			if (OnBucketList != null) {
				S3BucketListEventArgs e = new S3BucketListEventArgs();
				// Charset is copied from the handler first; ObjectData passes this same value to
				// EncodingHelper when converting between text and bytes.
				e.Charset = obj.GetCharset();
				e._BucketName = bucketName;
				e._CreationDate = creationDate;
				e._OwnerId = ownerId;
				e._OwnerName = ownerName;
				// Handlers are called directly when no invoker is set or when already running in
				// the invoker's context, which avoids posting work to the current context and then
				// waiting on it.
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnBucketList, e); } else { OnBucketList(this, e); }				}						
				catch(Exception err) {
					// The message prefix names the handler that failed. ReportEventError forwards
					// the error to OnError subscribers before SetEventError stores it in the
					// handler.
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the BucketList event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnEndTransferHandler(object sender, S3EndTransferEventArgs e);
		[Description("This event fires when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void FireEndTransfer(int direction) {
			if (OnEndTransfer != null) {
				S3EndTransferEventArgs e = new S3EndTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnEndTransfer, e); } else { OnEndTransfer(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the EndTransfer event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnErrorHandler(object sender, S3ErrorEventArgs e);
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				S3ErrorEventArgs e = new S3ErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnError, e); } else { OnError(this, e); }				}						
				catch(Exception err) {
					// Unlike the other Fire methods, this catch does not call ReportEventError,
					// which would call the same OnError handlers that just threw; the error is
					// only stored through SetEventError.
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the Error event handler: " + err.Message);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnFragmentCompleteHandler(object sender, S3FragmentCompleteEventArgs e);
		[Description("This event fires after each part in an automatic multipart upload is complete.")]
		public event OnFragmentCompleteHandler OnFragmentComplete;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt) {
			if (OnFragmentComplete != null) {
				S3FragmentCompleteEventArgs e = new S3FragmentCompleteEventArgs();
				e.Charset = obj.GetCharset();
				e._FragmentNumber = fragmentNumber;
				e._FragmentCount = fragmentCount;
				// interrupt is a one-element array used as an in/out flag: element 0 seeds the
				// args, and it receives the handler's final choice afterwards.
				e._Interrupt = interrupt[0];
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnFragmentComplete, e); } else { OnFragmentComplete(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the FragmentComplete event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
				// The copy-back runs after the try/catch, so a value set before a handler threw is
				// still returned. For example, interrupt[0] false and a handler that sets
				// Interrupt to true leaves interrupt[0] true.
				interrupt[0] = e._Interrupt;
			}
		}

		public delegate void OnHeaderHandler(object sender, S3HeaderEventArgs e);
		[Description("Fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireHeader(string field, string value) {
			if (OnHeader != null) {
				S3HeaderEventArgs e = new S3HeaderEventArgs();
				e.Charset = obj.GetCharset();
				e._Field = field;
				e._Value = value;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnHeader, e); } else { OnHeader(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the Header event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnLogHandler(object sender, S3LogEventArgs e);
		[Description("Fired once for each log message.")]
		public event OnLogHandler OnLog;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireLog(int logLevel, string message, string logType) {
			if (OnLog != null) {
				S3LogEventArgs e = new S3LogEventArgs();
				e.Charset = obj.GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnLog, e); } else { OnLog(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the Log event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnMetadataListHandler(object sender, S3MetadataListEventArgs e);
		[Description("This event fires once for each metadata item returned when object information and metadata are retrieved.")]
		public event OnMetadataListHandler OnMetadataList;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireMetadataList(string name, string value) {
			if (OnMetadataList != null) {
				S3MetadataListEventArgs e = new S3MetadataListEventArgs();
				e.Charset = obj.GetCharset();
				e._Name = name;
				e._Value = value;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnMetadataList, e); } else { OnMetadataList(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the MetadataList event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnObjectListHandler(object sender, S3ObjectListEventArgs e);
		[Description("This event fires once for each object, object version, or multipart upload returned when listing such items.")]
		public event OnObjectListHandler OnObjectList;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireObjectList(string bucketName, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted) {
			if (OnObjectList != null) {
				S3ObjectListEventArgs e = new S3ObjectListEventArgs();
				e.Charset = obj.GetCharset();
				e._BucketName = bucketName;
				e._ObjectName = objectName;
				e._LastModified = lastModified;
				e._Size = size;
				e._ETag = ETag;
				e._OwnerId = ownerId;
				e._OwnerName = ownerName;
				e._UploadId = uploadId;
				e._VersionId = versionId;
				e._LatestVersion = latestVersion;
				e._Deleted = deleted;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnObjectList, e); } else { OnObjectList(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the ObjectList event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnPartListHandler(object sender, S3PartListEventArgs e);
		[Description("This event fires once for every part returned when listing a multipart upload's parts.")]
		public event OnPartListHandler OnPartList;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName) {
			if (OnPartList != null) {
				S3PartListEventArgs e = new S3PartListEventArgs();
				e.Charset = obj.GetCharset();
				e._PartNumber = partNumber;
				e._ObjectName = objectName;
				e._LastModified = lastModified;
				e._Size = size;
				e._ETag = ETag;
				e._OwnerId = ownerId;
				e._OwnerName = ownerName;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnPartList, e); } else { OnPartList(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the PartList event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnPrefixListHandler(object sender, S3PrefixListEventArgs e);
		[Description("This event fires once for each common prefix returned when listing objects.")]
		public event OnPrefixListHandler OnPrefixList;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FirePrefixList(string bucketName, string prefix) {
			if (OnPrefixList != null) {
				S3PrefixListEventArgs e = new S3PrefixListEventArgs();
				e.Charset = obj.GetCharset();
				e._BucketName = bucketName;
				e._Prefix = prefix;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnPrefixList, e); } else { OnPrefixList(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the PrefixList event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnProgressHandler(object sender, S3ProgressEventArgs e);
		[Description("This event fires during an upload or download to indicate transfer progress.")]
		public event OnProgressHandler OnProgress;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) {
			if (OnProgress != null) {
				S3ProgressEventArgs e = new S3ProgressEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._TotalBytes = totalBytes;
				e._PercentDone = percentDone;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnProgress, e); } else { OnProgress(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the Progress event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, S3SSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) {
				S3SSLServerAuthenticationEventArgs e = new S3SSLServerAuthenticationEventArgs();
				e.Charset = obj.GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept works like interrupt in FireFragmentComplete: element 0 seeds Accept in
				// the args, and the handler can change it.
				e._Accept = accept[0];
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnSSLServerAuthentication, e); } else { OnSSLServerAuthentication(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
				// This is written back even when a handler threw, so the caller sees the last
				// Accept value any handler set.
				accept[0] = e._Accept;
			}
		}

		public delegate void OnSSLStatusHandler(object sender, S3SSLStatusEventArgs e);
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) {
				S3SSLStatusEventArgs e = new S3SSLStatusEventArgs();
				e.Charset = obj.GetCharset();
				e._Message = message;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnSSLStatus, e); } else { OnSSLStatus(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the SSLStatus event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnStartTransferHandler(object sender, S3StartTransferEventArgs e);
		[Description("This event fires when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireStartTransfer(int direction) {
			if (OnStartTransfer != null) {
				S3StartTransferEventArgs e = new S3StartTransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnStartTransfer, e); } else { OnStartTransfer(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the StartTransfer event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}

		public delegate void OnTransferHandler(object sender, S3TransferEventArgs e);
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer;
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (OnTransfer != null) {
				S3TransferEventArgs e = new S3TransferEventArgs();
				e.Charset = obj.GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try{					if( (invoker != null) && (invoker != SynchronizationContext.Current) ) { InvokeEvent(OnTransfer, e); } else { OnTransfer(this, e); }				}						
				catch(Exception err) {
					NativeException eventError = new NativeException(err, -1, "An unhandled error occurred in the Transfer event handler: " + err.Message);
					ReportEventError(eventError);
					obj.SetEventError(eventError);
				}
			}
		}
		#pragma warning restore 649
		#endregion

		#region "Event Dispatch Helpers"
		/// <summary>
		/// Called from the Fire methods' catch blocks. It calls OnError directly on the current
		/// thread, so an exception from an OnError handler leaves the catch block before
		/// SetEventError runs.
		/// </summary>
		private void ReportEventError(NativeException ce){
			if(OnError != null) {
				S3ErrorEventArgs e = new S3ErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// Both accessors throw IPWorksException, so the invoker used by the Fire methods
			// cannot be set through this property.
			set {
				throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "S3");
			}
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "S3"); }
		}

		/// <summary>
		/// Posts the handler call to invoker and blocks the raising thread until it has run, so the
		/// Fire method's copy-back of interrupt or accept sees the handler's changes.
		/// </summary>
		void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished = false;
			System.Exception handlerError = null;
			// syncObj stays locked for the whole post-and-wait, so concurrent InvokeEvent calls on
			// this component run one after another.
			lock (this.syncObj) {
				invoker.Post((obj) => {
					// The finally sets finished even when the handler throws, so the waiting
					// thread is always released. An exception from DynamicInvoke is kept and
					// rethrown to the caller of InvokeEvent.
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException;
						// taking InnerException makes the rethrow carry the handler's own
						// exception.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						finished = true;
					}
				}, null);

				// Polls the finished flag, calling ThreadWaiter.Wait on syncObj with 10 between
				// checks, until the posted callback's finally block sets it.
				while (!finished) {
					ThreadWaiter.Wait(this.syncObj, 10);
				}
				// Rethrowing lets the Fire method's catch block wrap the handler's exception just
				// as it would for a direct call.
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region Properties
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 
		public object SyncRoot {
			// The value is kept by the handler; this class itself locks syncObj, not SyncRoot.
			get {
				return obj.GetSyncRoot();
			}
			set {
				obj.SetSyncRoot(value);
			}
		}
		
		[Category("S3")]
		[Description("This property includes the access key to use for authentication.")]
		[DefaultValue("")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string AccessKey {
			// Every property accessor from here on forwards to the handler and rethrows a
			// NativeException as IPWorksException tagged S3; none of them runs RTKCheck.
			get {
				try{ return obj.GetAccessKeyId();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetAccessKeyId(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the canned access policy to apply to a bucket or object.")]
		[DefaultValue(S3AccessPolicies.ptPrivate)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public S3AccessPolicies AccessPolicy {
			get {
				// The enum is cast straight from the handler's int, so an int with no matching
				// S3AccessPolicies member comes back as an unnamed enum value rather than an
				// error.
				try{ return (S3AccessPolicies)obj.GetAclMode();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetAclMode((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property selects a bucket.")]
		[DefaultValue("")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string Bucket {
			get {
				try{ return obj.GetBucketName();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetBucketName(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the collection of buckets.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		 public S3BucketList Buckets {
			get {
				// Each read builds a new S3BucketList around GetBucketEntries; with no setter, the
				// list cannot be replaced through this class.
				try{ return new S3BucketList(obj.GetBucketEntries(), true);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("Specifies an optional compression method.")]
		[DefaultValue(S3CompressionMethods.cmNone)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public S3CompressionMethods CompressionMethod {
			get {
				try{ return (S3CompressionMethods)obj.GetCompressionMethod();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetCompressionMethod((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes content disposition to send for an object.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string ContentDisposition {
			get {
				try{ return obj.GetContentDisposition();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetContentDisposition(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the content type to send for an object.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string ContentType {
			get {
				// The getter and setter use the handler's ContentType2 accessors.
				try{ return obj.GetContentType2();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetContentType2(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the encryption algorithm.")]
		[DefaultValue(S3EncryptionAlgorithms.eaAES)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public S3EncryptionAlgorithms EncryptionAlgorithm {
			get {
				try{ return (S3EncryptionAlgorithms)obj.GetEncryptionAlgorithm();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetEncryptionAlgorithm((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the encryption password.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string EncryptionPassword {
			// Browsable(false) and Hidden keep the password out of the property grid and out of
			// generated designer code.
			get {
				try{ return obj.GetEncryptionPassword();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetEncryptionPassword(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("A set of properties related to firewall access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		 public Firewall Firewall {
			get {
				try{
				// A null from the handler stays null; otherwise every read creates a new Firewall
				// wrapper.
				FirewallSettings inner = obj.GetFirewall();
				return (inner == null) ? null : new Firewall(inner); }
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				// Null is passed on as null; otherwise the handler receives the wrapper's Unwrap
				// result.
				try { if (value != null) obj.SetFirewall(value.Unwrap());
				else obj.SetFirewall(null)
;}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Designer serialization finds ShouldSerializeFirewall by naming convention. It writes the
		/// Firewall content only when the handler holds one, and each check builds a wrapper
		/// through the getter.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		private bool ShouldSerializeFirewall() { return (this.Firewall != null); }
		
		[Category("S3")]
		[Description("This property determines what happens when the server issues a redirect.")]
		[DefaultValue(S3FollowRedirects.frNever)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public S3FollowRedirects FollowRedirects {
			get {
				try{ return (S3FollowRedirects)obj.GetFollowRedirects();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetFollowRedirects((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("The current status of the component.")]
		[DefaultValue(true)]
		[ReadOnly(true)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public bool Idle {
			// Read-only in the grid and never serialized; each read reports the handler's IsIdle
			// state at that moment.
			get {
				try{ return obj.IsIdle();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the location of the local file.")]
		[DefaultValue("")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string LocalFile {
			get {
				try{ return obj.GetLocalFile();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetLocalFile(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DefaultValue("")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string LocalHost {
			get {
				try{ return obj.GetLocalHost();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetLocalHost(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a collection of metadata items.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		 public S3MetadataList Metadata {
			get {
				// Each read creates a new S3MetadataList; entries are added with AddMetadata
				// rather than through a setter.
				try{ return new S3MetadataList(obj.GetMetadataHeaders(), false);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the data that were downloaded or that should be uploaded.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public byte[] ObjectDataB {
			get {
				try{ return (byte[])(obj.GetFileBytes());}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				// The setter clones the array, so later changes to the caller's array do not alter
				// the stored data; null is passed through as null.
				try{ obj.SetFileBytes(value != null ? (byte[])value.Clone() : null);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		[Category("S3")]
		[Description("This property includes the data that were downloaded or that should be uploaded.")]
		public string ObjectData {
			get {
				// Text view of the same bytes as ObjectDataB: reading decodes and writing encodes
				// with the handler's charset on every call.
				try{ return EncodingHelper.ToText(obj.GetFileBytes(), obj.GetCharset());}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetFileBytes(EncodingHelper.ToBytes(value, obj.GetCharset()));}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Stores only the slice given by offset and length through StringUtil.CopyRange, e.g.
		/// offset 4 and length 3 of a ten-byte array gives bytes 4, 5 and 6. Unlike the Methods
		/// region, it does not call RTKCheck.
		/// </summary>
		public void SetObjectData(byte[] value, int offset, int length) {
			try{ obj.SetFileBytes(StringUtil.CopyRange(value, offset, length));}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}

		[Category("S3")]
		[Description("This property includes the delimiter string to use when listing objects.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string ObjectDelimiter {
			get {
				try{ return obj.GetPrefixFilter();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetPrefixFilter(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a marker indicating what page of objects to return next.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string ObjectMarker {
			get {
				// Stored in the handler as its continuation token.
				try{ return obj.GetContinuationToken();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetContinuationToken(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a prefix used to restrict the results returned when listing objects.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string ObjectPrefix {
			get {
				try{ return obj.GetDelimiter();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetDelimiter(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a collection of objects.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		 public S3ObjectList Objects {
			get {
				try{ return new S3ObjectList(obj.GetObjectEntries(), false);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("Other headers as determined by the user (optional).")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string OtherHeaders {
			get {
				try{ return obj.GetExtraHeaders();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetExtraHeaders(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property determines if local files are overwritten.")]
		[DefaultValue(false)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public bool Overwrite {
			get {
				try{ return obj.GetOverwrite();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetOverwrite(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a collection of headers returned from the last request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		 public HeaderList ParsedHeaders {
			get {
				// Each read wraps the handler's header entries in a new HeaderList, and there is
				// no setter.
				try{ return new HeaderList(obj.GetRequestHeaders(), true);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a marker indicating what page of parts to return next.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string PartMarker {
			get {
				try{ return obj.GetPartNumberMarker();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetPartNumberMarker(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a collection of multipart upload parts.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		 public S3PartList Parts {
			get {
				try{ return new S3PartList(obj.GetPartEntries(), true);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("A set of properties related to proxy access.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		 public Proxy Proxy {
			get {
				try{
				ProxyConfiguration inner = obj.GetProxySettings();
				// Same null-preserving wrap as Firewall, here with Proxy around
				// ProxyConfiguration.
				return (inner == null) ? null : new Proxy(inner); }
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				// Null clears the setting in the handler; otherwise the handler receives the
				// unwrapped configuration.
				try { if (value != null) obj.SetProxySettings(value.Unwrap());
				else obj.SetProxySettings(null)
;}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Serialized only when the handler holds proxy settings; the check reads the property and
		/// so builds a wrapper.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		private bool ShouldSerializeProxy() { return (this.Proxy != null); }
		
		[Category("S3")]
		[Description("This property includes the additional query parameters to be included in the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		 public S3QueryParamList QueryParams {
			get {
				// No setter; entries are added with AddQueryParam, which forwards to
				// AddQueryParameter on the same handler.
				try{ return new S3QueryParamList(obj.GetQueryParameters(), false);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the range of bytes to request.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string Range {
			get {
				try{ return obj.GetRangeHeader();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetRangeHeader(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the region the component will make requests against.")]
		[DefaultValue("us-east-1")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string Region {
			get {
				// The default region "us-east-1" is applied in the constructor as well as declared
				// in DefaultValue.
				try{ return obj.GetRegion();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetRegion(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the secret key to use for authentication.")]
		[DefaultValue("")][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public string SecretKey {
			get {
				try{ return obj.GetSecretAccessKey();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetSecretAccessKey(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the S3 service provider to use.")]
		[DefaultValue(S3ServiceProviders.spAmazonS3)][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public S3ServiceProviders ServiceProvider {
			get {
				try{ return (S3ServiceProviders)obj.GetServiceProvider();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetServiceProvider((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		 public Certificate SSLAcceptServerCert {
			get {
				try{
				// Same null-preserving wrap as Firewall, with Certificate around the handler's
				// Certificate2.
				Certificate2 inner = obj.GetAcceptServerCert();
				return (inner == null) ? null : new Certificate(inner); }
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				// Null is passed through to clear the accepted certificate; otherwise the handler
				// receives the unwrapped certificate.
				try { if (value != null) obj.SetAcceptServerCert(value.Unwrap());
				else obj.SetAcceptServerCert(null)
;}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Serialized only when a certificate is set; the check reads the property, which calls
		/// GetAcceptServerCert each time.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert!=null; }
		
		[Category("S3")]
		[Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		 public Certificate SSLCert {
			get {
				try{
				Certificate2 inner = obj.GetSSLCert();
				return (inner == null) ? null : new Certificate(inner); }
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try { if (value != null) obj.SetSSLCert(value.Unwrap());
				else obj.SetSSLCert(null)
;}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Like the accepted-certificate check, this reads SSLCert and so calls GetSSLCert each
		/// time.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		private bool ShouldSerializeSSLCert() { return SSLCert!=null; }
		
		[Category("S3")]
		[Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.")]
		[DefaultValue(S3SSLProviders.sslpAutomatic)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public S3SSLProviders SSLProvider {
			get {
				try{ return (S3SSLProviders)obj.GetSSLProvider();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetSSLProvider((int)value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		 public Certificate SSLServerCert {
			get {
				try{
				Certificate2 inner = obj.GetServerCert();
				return (inner == null) ? null : new Certificate(inner); }
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}

		/// <summary>
		/// Returns false in every case: SSLServerCert has no setter and describes the last
		/// connection, so it is never written into designer code.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
		private bool ShouldSerializeSSLServerCert() { return false; }
		
		[Category("S3")]
		[Description("This property includes the byte offset from which to resume the upload or download.")]
		[DefaultValue(0L)][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public long StartByte {
			get {
				try{ return obj.GetStartByte();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetStartByte(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("The timeout for the component.")]
		[DefaultValue(60)][Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]public int Timeout {
			get {
				// The default of 60 is set in the constructor and declared in DefaultValue.
				try{ return obj.GetTimeout();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetTimeout(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This method includes whether to use SSL/TLS when connecting.")]
		[DefaultValue(true)][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public bool UseSSL {
			get {
				try{ return obj.GetUseHttps();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetUseHttps(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property determines which URL style to use when making requests.")]
		[DefaultValue(true)][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public bool UseVirtualHosting {
			get {
				try{ return obj.GetUseVirtualHosting();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetUseVirtualHosting(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes the object version to make requests against.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string VersionId {
			get {
				try{ return obj.GetVersionId();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetVersionId(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		
		[Category("S3")]
		[Description("This property includes a marker indicating what page of object versions to return next.")]
		[DefaultValue("")][Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]public string VersionMarker {
			get {
				try{ return obj.GetVersionListMarker();}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
			set {
				try{ obj.SetVersionListMarker(value);}
				catch( NativeException err) { throw new IPWorksException(err, "S3"); }
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each method in this region calls RTKCheck before touching the handler, so the key is
		/// checked on first use; once rtk_pass is set, the check returns at once.
		/// </summary>
		public void AbortMultipartUpload(string objectName, string uploadId) {
			RTKCheck();
			try {
				obj.AbortMultipartUpload(objectName, uploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void AddMetadata(string name, string value) {
			RTKCheck();
			try {
				obj.AddMetadataHeader(name, value);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void AddQueryParam(string name, string value) {
			RTKCheck();
			try {
				obj.AddQueryParameter(name, value);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void AppendObject(string objectName) {
			RTKCheck();
			try {
				obj.UploadObject(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public bool BucketExists() {
			RTKCheck();
			try {
				return obj.CheckObjectExists();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public bool CheckVersioningEnabled() {
			RTKCheck();
			try {
				return obj.GetVersioningEnabled();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void CompleteMultipartUpload(string objectName, string uploadId) {
			RTKCheck();
			try {
				obj.CompleteMultipartUpload(objectName, uploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// Five keys are answered before RTKCheck: NodeID, BuildInfo, MajorVersion and LicenseInfo
		/// by exact case-sensitive match, and SetEditionAndPlat= as a case-insensitive prefix.
		/// Everything else goes to ApplyConfig.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") {
				return NodeIdProvider.GetNodeId();
			}
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				// Passes the current rtk, which stays null until a key is set or RuntimeLicense is
				// read.
				return LicenseHelper.GetLicenseInfo(96, typeof(LicensedComponent), rtk, "");
			}
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.OrdinalIgnoreCase)) {
				// Passes the text after the prefix, so for SetEditionAndPlat=abc the helper
				// receives abc and Config returns an empty string.
				LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			// A FIPS setting is matched after trimming and ignoring case, and must contain '='.
			// For example " usefipscompliantapi=true" calls EnableFips and then still reaches
			// ApplyConfig unchanged.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.EnableFips(rtk);
			}
			RTKCheck();
			try {
				return obj.ApplyConfig(configurationString);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void CopyObject(string srcObjectName, string destBucket, string destObjectName) {
			RTKCheck();
			try {
				obj.CopyObject(srcObjectName, destBucket, destObjectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void CopyPart(string srcObjectName, string destBucket, string destObjectName, int destPartNumber, string destUploadId) {
			RTKCheck();
			try {
				obj.CopyObjectPart(srcObjectName, destBucket, destObjectName, destPartNumber, destUploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void CreateBucket() {
			RTKCheck();
			try {
				obj.CreateBucket();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void CreateObject(string objectName) {
			RTKCheck();
			try {
				obj.PutObject(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void DeleteBucket() {
			RTKCheck();
			try {
				obj.DeleteBucket();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void DeleteObject(string objectName) {
			RTKCheck();
			try {
				obj.DeleteObjectVersion(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void DeleteObjects() {
			RTKCheck();
			try {
				obj.DeleteObjects();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void DisableVersioning() {
			RTKCheck();
			try {
				obj.DisableVersioning();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void DoEvents() {
			RTKCheck();
			try {
				obj.ProcessEvents();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void EnableVersioning() {
			RTKCheck();
			try {
				obj.EnableVersioning();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public string GetBucketLocation() {
			RTKCheck();
			try {
				return obj.GetBucketLocation();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// expires is passed unchanged to GetPresignedUrl with no range check here, and the
		/// handler's string is returned as is.
		/// </summary>
		public string GetLink(string objectName, int expires) {
			RTKCheck();
			try {
				return obj.GetPresignedUrl(objectName, expires);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void GetObject(string objectName) {
			RTKCheck();
			try {
				obj.DownloadObject(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void GetObjectInfo(string objectName) {
			RTKCheck();
			try {
				obj.FetchObjectMetadata(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void GetUploadStatus(string objectName, string uploadId) {
			RTKCheck();
			try {
				obj.UploadRemainingParts(objectName, uploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// Forwards to CancelRequest after RTKCheck, which returns at once once rtk_pass is set.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.CancelRequest();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ListBuckets() {
			RTKCheck();
			try {
				obj.ListBuckets();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ListMultipartUploads() {
			RTKCheck();
			try {
				obj.ListUploadsPage();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ListObjects() {
			RTKCheck();
			try {
				obj.ListObjectsPage();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ListParts(string objectName, string uploadId) {
			RTKCheck();
			try {
				obj.ListParts(objectName, uploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ListVersions() {
			RTKCheck();
			try {
				obj.ListVersionsPage();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// Forwards to the handler's Reset; this class does not reapply the defaults set in the
		/// constructor.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void ResetHeaders() {
			RTKCheck();
			try {
				obj.Abort2();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// httpMethod, objectName and requestBody reach SendRawRequest as given, and no validation
		/// of the method name happens here.
		/// </summary>
		public void SendCustomRequest(string httpMethod, string objectName, string requestBody) {
			RTKCheck();
			try {
				obj.SendRawRequest(httpMethod, objectName, requestBody);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// The Stream is adapted with ByteStream.FromStream before being handed over, and MyDispose
		/// does not close or dispose it.
		/// </summary>
		public void SetDownloadStream(Stream downloadStream) {
			RTKCheck();
			try {
				obj.SetDownloadStream2(ByteStream.FromStream(downloadStream));
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// Uses the same adaptation as SetDownloadStream; the caller keeps ownership of the Stream,
		/// and MyDispose does not close it.
		/// </summary>
		public void SetUploadStream(Stream uploadStream) {
			RTKCheck();
			try {
				obj.SetUploadStream2(ByteStream.FromStream(uploadStream));
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// Returns the string from InitiateMultipartUpload. UploadPart, CopyPart, ListParts,
		/// CompleteMultipartUpload and AbortMultipartUpload each take an uploadId string together
		/// with an object name.
		/// </summary>
		public string StartMultipartUpload(string objectName) {
			RTKCheck();
			try {
				return obj.InitiateMultipartUpload(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void UpdateBucketACL() {
			RTKCheck();
			try {
				obj.GetBucketAcl();
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		public void UpdateObjectACL(string objectName) {
			RTKCheck();
			try {
				obj.SetObjectAcl(objectName);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		
		/// <summary>
		/// partNumber and uploadId are forwarded unchanged, and no check of partNumber is made
		/// here.
		/// </summary>
		public void UploadPart(string objectName, int partNumber, string uploadId) {
			RTKCheck();
			try {
				obj.UploadPart(objectName, partNumber, uploadId);
			}
			catch( NativeException err) { throw new IPWorksException(err, "S3"); }
		}
		#endregion
	}
}
