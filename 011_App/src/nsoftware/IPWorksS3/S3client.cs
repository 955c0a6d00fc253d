namespace nsoftware.IPWorksS3 {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Net.Sockets;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography.X509Certificates;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>The S3client component wraps Amazon's S3 REST API in a clean and easy-to-use component.</summary>
	///
	/// <remarks>
	/// <para><b>Overview</b></para>
	///
	/// <para> Public Cloud Storage (such as Amazon S3) offers extremely scalable and low cost online file storage. The S3 Client component allows users to use Simple Storage Service (S3) to store and retrieve information as well as upload and deliver small web content.</para>
	///
	/// <para> An Amazon S3 data object is analogous to a file. Data objects are composed of a payload of data (could be anything you want) and a descriptive header. An object may be up to 5 Gigabytes in size with each object having a unique key with a maximum length of 1,024 characters/bytes. Data objects are stored inside of buckets. Bucket names, similar to domain names, must be unique. Objects are accessed using the bucket name and the assigned key. For example, to access an object D:\MyApp\Files\Latest\Spec.zip as bob/spec/20130314_spec.bin the bucket name is bob, and the object key is spec/20130314_spec.bin. In Amazon Web Services URL speak, it becomes http://bob.s3.amazonaws.com/spec/20130314_spec.bin.</para>
	///
	/// <para> Many of the Amazon S3 operations involve the use of XML. The component handles XML in the background so you will not have to write any XML. Information returned is parsed for easier consumption.</para>
	///
	/// <para> Amazon S3 requires that all requests be authenticated except for in special circumstances, such as anonymous accessing the bucket contents, listing buckets, and GETing keys. The S3 Client component supports plain authentication as supported by Amazon.</para>
	/// </remarks>
	[DefaultEvent("OnTransfer")]
	[LicenseProvider(typeof(S3clientExtraValues))]
	public partial class S3client : System.ComponentModel.Component
		, App.Transfers.IS3ClientCore
		, App.Transfers.IFileTransferOptions
		, App.Transfers.ISecurityOptions
	{
		/// <summary>
		/// Shared by LockContext and UnlockContext below. The license context can only be unlocked
		/// with the same object that locked it, so both calls must keep passing this one instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Stays null unless something assigns it, so GetHttpContext falls through to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null; // for ASP.NET compatibility check http://support.microsoft.com/kb/312906
		/// <summary>
		/// Any exception while probing for a context is swallowed and treated as "no context"
		/// (null). This keeps the constructor on the plain LicenseManager.Validate path.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch {}
			return null;
		}
		private static object GetHttpContextBase()
		{
			// Always returns null here. The runtime-context branch in the constructor is therefore
			// taken only when httpCtx holds a value.
			return null;
		}
		#region Public Delegates

		
		public delegate void OnBucketListHandler(object sender, S3clientBucketListEventArgs e);
		public delegate void OnEndTransferHandler(object sender, S3clientEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, S3clientErrorEventArgs e);
		public delegate void OnFragmentCompleteHandler(object sender, S3clientFragmentCompleteEventArgs e);
		public delegate void OnHeaderHandler(object sender, S3clientHeaderEventArgs e);
		public delegate void OnLogHandler(object sender, S3clientLogEventArgs e);
		public delegate void OnMetadataListHandler(object sender, S3clientMetadataListEventArgs e);
		public delegate void OnObjectListHandler(object sender, S3clientObjectListEventArgs e);
		public delegate void OnPartListHandler(object sender, S3clientPartListEventArgs e);
		public delegate void OnPrefixListHandler(object sender, S3clientPrefixListEventArgs e);
		public delegate void OnProgressHandler(object sender, S3clientProgressEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, S3clientSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, S3clientSSLStatusEventArgs e);
		public delegate void OnStartTransferHandler(object sender, S3clientStartTransferEventArgs e);
		public delegate void OnTransferHandler(object sender, S3clientTransferEventArgs e);
		#endregion

		#region Fields
		private object syncObj;
		private string rtk;
		private bool rtk_pass;
		private System.ComponentModel.License lob;
		private OnBucketListHandler onBucketList;
		private OnEndTransferHandler onEndTransfer;
		private OnErrorHandler onError;
		private OnFragmentCompleteHandler onFragmentComplete;
		private OnHeaderHandler onHeader;
		private OnLogHandler onLog;
		private OnMetadataListHandler onMetadataList;
		private OnObjectListHandler onObjectList;
		private OnPartListHandler onPartList;
		private OnPrefixListHandler onPrefixList;
		private OnProgressHandler onProgress;
		private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
		private OnSSLStatusHandler onSSLStatus;
		private OnStartTransferHandler onStartTransfer;
		private OnTransferHandler onTransfer;
		private Control invoker;
		#endregion

		#region Constructors and Destructors

		/// <summary>S3client component constructor.</summary>
		public S3client() : this(null, null) { }
		/// <summary>
		/// A non-null key sends the constructor through RTKCheck instead of
		/// LicenseManager.Validate.
		/// </summary>
		public S3client(string rtk) : this(null, rtk) { }
		public S3client(IContainer container) : this(container, null) { }
		/// <summary>S3client component constructor, with license checking.</summary>
		public S3client(IContainer container, string rtk)
		{
			// Starts false so the first RTKCheck call performs the check. Later calls skip it once
			// this is true.
			rtk_pass = false;
			// The component is added to the container before anything else, so the container
			// disposes it even if initialization fails further down.
			if (null != container) container.Add(this);
			#region Init obj
			try
			{
				// Created before the core object because the core receives it. InvokeEvent also
				// locks on this same instance, so it must never be replaced after construction.
				syncObj = new object();
				this.obj = new App.Transfers.S3ClientCore(this, syncObj);
				// These initial values must agree with the DefaultValue attributes on the matching
				// properties (AccessKey "", Bucket "", Region "us-east-1", Timeout 60, Overwrite
				// false). Otherwise the designer serializes values that only look like defaults.
				obj.SetAccessKey("");
				obj.SetAccessPolicy(0);
				obj.SetBucket("");
				obj.SetEncryptionAlgorithm(0);
				obj.SetFollowRedirects(0);
				((App.Transfers.TransferBase)obj).SetLocalFilePath("");
				obj.SetOverwrite(false);
				obj.SetRegion("us-east-1");
				obj.SetSecretKey("");
				obj.SetTimeout(60);
			}
			catch(App.Transfers.LibraryException ee)
			{
			}
			#endregion
			
			
			// When this returns true, all license validation is skipped and rtk_pass is set.
			// RTKCheck then never calls LicenseHelper for this instance.
			if (App.Transfers.ICharsetSource.u())
			{
				rtk_pass = true;
				return;
			}
			// An explicit runtime key takes priority over LicenseManager and is checked right away
			// through RTKCheck.
			if (rtk != null)
			{
				this.rtk = rtk;
				RTKCheck();
			}
			else 
			{
				// Only at runtime with a context present does the constructor temporarily swap
				// LicenseManager.CurrentContext. In every other case it uses the standard Validate
				// call below.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
				{
					// LicenseManager.CurrentContext is process-wide state. Holding the monitor on
					// the LicenseManager type keeps two constructors from interleaving their swap
					// and restore.
					Monitor.Enter(typeof(LicenseManager));
					try 
					{
						// The caller's context is saved so the finally block can put it back. If
						// it were left swapped, license checks elsewhere in the process would use
						// the wrong context.
						System.ComponentModel.LicenseContext lctx = LicenseManager.CurrentContext;
						try
						{	
							LicenseManager.CurrentContext = new App.Transfers.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// In this branch any validation failure is swallowed and lob stays
							// null, so MyDispose has nothing to release.
							LicenseManager.Validate(typeof(S3client), this);
						}
						catch (Exception)
						{
						}
						finally
						{
							// Unlocking comes before restoring CurrentContext. The context cannot
							// be assigned while it is still locked.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = lctx;
						}
					}
					finally
					{
						Monitor.Exit(typeof(LicenseManager));
					}
				}
				else
				{
					// Throws LicenseException when no valid license is found, which fails
					// construction. The returned license is kept so MyDispose can dispose it.
					this.lob = LicenseManager.Validate(typeof(S3client), this);
				}
			}
		}

		#endregion

		#region Events
		/// <summary>
		/// <para>Fires once for each bucket returned when listing buckets.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event is fired once for each bucket returned when listing buckets (see ListBuckets).</para>
		/// </remarks>
		[Description("Fires once for each bucket returned when listing buckets.")]
		public event OnBucketListHandler OnBucketList
		{
			// MethodImplOptions.Synchronized on an instance accessor locks the component instance,
			// so concurrent add/remove calls cannot lose a handler. The same pattern applies to
			// every event below.
			[MethodImpl(MethodImplOptions.Synchronized)] add { onBucketList += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onBucketList -= value; }
		}

		/// <summary>
		/// Public so the transfer core can raise the event, but hidden from the editor because
		/// applications are not meant to call it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName) 
		{
			// Nothing is built when no handler is attached. The same null check guards every Fire
			// method.
			if (null != onBucketList)
			{
				S3clientBucketListEventArgs e = new S3clientBucketListEventArgs();
				// Each event argument carries the component's current charset, so string
				// conversions inside the handler match ObjectData's encoding.
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._BucketName = bucketName;
				e._CreationDate = creationDate;
				e._OwnerId = ownerId;
				e._OwnerName = ownerName;
				try
				{
					// With InvokeThrough set and the caller on another thread, the handler is
					// marshalled to the control's thread and this call waits for it to finish.
					// Otherwise the handler runs synchronously on the calling thread.
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onBucketList, e);
					else
						onBucketList(this, e);
				}
				catch (Exception exc)
				{
					// A handler exception is not allowed to unwind into the transfer. It is
					// wrapped with code -1, reported through the Error event, and then handed to
					// the core.
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the BucketList event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fired when a document finishes transferring.</para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// This event fires when the component is done sending or receiving a given document.  <i>direction</i> 
		/// indicates if it is a send (0) or a receive (1). 
		/// </para>
		/// </remarks>
		[Description("Fired when a document finishes transferring.")]
		public event OnEndTransferHandler OnEndTransfer
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onEndTransfer += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onEndTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireEndTransfer(int direction) 
		{
			if (null != onEndTransfer)
			{
				S3clientEndTransferEventArgs e = new S3clientEndTransferEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Direction = direction;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onEndTransfer, e);
					else
						onEndTransfer(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Information about errors during data delivery.</para>
		/// </summary>
		/// <remarks>
		/// <para>The event is fired in case of exceptions while the component is delivering a document. Normally the component would raise an exception, in this case the component fires the event and 
		/// considers the document to end and completes silently.  This type of error does not indicate a coding error, but rather something exceptional that may happen normally during delivery.</para>
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onError += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onError -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireError(int errorCode, string description) 
		{
			if (null != onError)
			{
				S3clientErrorEventArgs e = new S3clientErrorEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onError, e);
					else
						onError(this, e);
				}
				catch (Exception exc)
				{
					// Unlike the other Fire methods, this one does not call ReportEventError. A
					// failing Error handler would otherwise be invoked again for its own
					// exception.
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires after each part in an automatic multipart upload is complete.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event fires after each part in a multipart upload is complete. fragmentNumber represents which fragment (part) of the upload has been delivered.</para>
		/// 
		/// <para>
		/// When set to true this parameter indicates that the upload will be aborted after the
		/// event handler is complete. The default is false.
		/// </para>
		/// </remarks>
		[Description("Fires after each part in an automatic multipart upload is complete.")]
		public event OnFragmentCompleteHandler OnFragmentComplete
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onFragmentComplete += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onFragmentComplete -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt) 
		{
			if (null != onFragmentComplete)
			{
				S3clientFragmentCompleteEventArgs e = new S3clientFragmentCompleteEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._FragmentNumber = fragmentNumber;
				e._FragmentCount = fragmentCount;
				// The single-element array works as a by-reference flag. The handler sees the
				// incoming value, and its choice is written back below.
				e._Interrupt = interrupt[0];
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onFragmentComplete, e);
					else
						onFragmentComplete(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the FragmentComplete event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				// Written back even when the handler threw. Whatever the handler set on _Interrupt
				// before failing is still honoured.
				interrupt[0] = e._Interrupt;
			}
		}
		
		/// <summary>
		/// <para>Fired every time a header line comes in.</para>
		/// </summary>
		/// <remarks>
		/// <para> The header and value parameters contain one HTTP header line as received from the remote host.  An empty field and value indicates the end of the headers.</para>
		/// </remarks>
		[Description("Fired every time a header line comes in.")]
		public event OnHeaderHandler OnHeader
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onHeader += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onHeader -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireHeader(string field, string value) 
		{
			if (null != onHeader)
			{
				S3clientHeaderEventArgs e = new S3clientHeaderEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Field = field;
				e._Value = value;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onHeader, e);
					else
						onHeader(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires once for each log message.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event fires once for each log entry produced by the component, which may contain summary information, error notifications, as well as detailed protocol logs.
		/// </para>
		/// </remarks>
		[Description("Fires once for each log message.")]
		public event OnLogHandler OnLog
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onLog += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onLog -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireLog(int logLevel, string message, string logType) 
		{
			if (null != onLog)
			{
				S3clientLogEventArgs e = new S3clientLogEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._LogLevel = logLevel;
				e._Message = message;
				e._LogType = logType;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onLog, e);
					else
						onLog(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires once for each metadata item returned when object information and metadata is retrieved.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event fires once for each metadata item returned when an object is requested via a GET or HEAD request.</para>
		/// </remarks>
		[Description("Fires once for each metadata item returned when object information and metadata is retrieved.")]
		public event OnMetadataListHandler OnMetadataList
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onMetadataList += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onMetadataList -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireMetadataList(string name, string value) 
		{
			if (null != onMetadataList)
			{
				S3clientMetadataListEventArgs e = new S3clientMetadataListEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Name = name;
				e._Value = value;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onMetadataList, e);
					else
						onMetadataList(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the MetadataList event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires once for each object, object version, or multipart upload returned when listing such items.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event is fired once for each object returned when listing the keys in a bucket (see ListObjects), each object version returned when listing object versions (see ListVersions), as well as each multipart upload returned when listing multipart uploads (see ListMultipartUploads).</para>
		/// <para>Each item's metadata can be retrieved through the collection property Metadata for objects and object versions once it is selected, through the GetObjectInfo method, or through a GET or HEAD request via the GetObject method.</para>
		/// </remarks>
		[Description("Fires once for each object, object version, or multipart upload returned when listing such items.")]
		public event OnObjectListHandler OnObjectList
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onObjectList += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onObjectList -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireObjectList(string bucketName, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted) 
		{
			if (null != onObjectList)
			{
				S3clientObjectListEventArgs e = new S3clientObjectListEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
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
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onObjectList, e);
					else
						onObjectList(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the ObjectList event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires once for every part returned when listing a multipart upload's parts.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event is fired once for each part returned when listing the parts of a multipart upload.</para>
		/// </remarks>
		[Description("Fires once for every part returned when listing a multipart upload's parts.")]
		public event OnPartListHandler OnPartList
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onPartList += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onPartList -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName) 
		{
			if (null != onPartList)
			{
				S3clientPartListEventArgs e = new S3clientPartListEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._PartNumber = partNumber;
				e._ObjectName = objectName;
				e._LastModified = lastModified;
				e._Size = size;
				e._ETag = ETag;
				e._OwnerId = ownerId;
				e._OwnerName = ownerName;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onPartList, e);
					else
						onPartList(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the PartList event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires once for each common prefix returned when listing objects.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event is fired once for each common prefix returned when listing objects. An Amazon interpretation of a common prefix looks like a folder.</para>
		/// </remarks>
		[Description("Fires once for each common prefix returned when listing objects.")]
		public event OnPrefixListHandler OnPrefixList
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onPrefixList += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onPrefixList -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FirePrefixList(string bucketName, string prefix) 
		{
			if (null != onPrefixList)
			{
				S3clientPrefixListEventArgs e = new S3clientPrefixListEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._BucketName = bucketName;
				e._Prefix = prefix;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onPrefixList, e);
					else
						onPrefixList(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the PrefixList event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fires during an upload or download to indicate transfer progress.</para>
		/// </summary>
		/// <remarks>
		/// <para>This event fires regularly indicating the progress of the transfer during an upload or download operation. direction indicates if the operation is an upload or download operation. bytesTransferred indicates the total number of bytes transferred thus far. totalBytes indicates the total number of bytes that will be transferred. percentDone indicates the estimated percent done of the transfer.</para>
		/// </remarks>
		[Description("Fires during an upload or download to indicate transfer progress.")]
		public event OnProgressHandler OnProgress
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onProgress += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onProgress -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) 
		{
			if (null != onProgress)
			{
				S3clientProgressEventArgs e = new S3clientProgressEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._TotalBytes = totalBytes;
				e._PercentDone = percentDone;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onProgress, e);
					else
						onProgress(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the Progress event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fired after the server presents its certificate to the client.</para>
		/// </summary>
		/// <remarks>
		/// <para>The event is fired shortly after the secure connection gets initiated and the server submits its certificate for validation. The certificate is passed in the <i>certEncoded</i> parameter.</para>
		/// 
		/// <para>If no errors are found in the certificate, <i>status</i> will be empty and <i>accept</i> will have a value of true. If the user
		/// accepts the certificate, the event handler should not alter <i>accept</i>, and the component will accept the certificate and proceed with the connection.
		/// Alternatively, if the user does not accept the certificate, the event handler can set <i>accept</i> to false and this will cause the component to disconnect.
		/// </para>
		/// 
		/// <para>In cases where there is some error with the certificate or the certificate chain (such as when the component is unable to validate the certificate's chain),
		/// the <i>status</i> parameter may contain text describing the error. The event handler may
		/// set <i>accept</i> to false to indicate that the certificate is unacceptable and to cause the component to disconnect.</para>
		/// 
		/// <para>In addition, in this event, the application may examine the server certificate
		/// by using the SSLServerCert property, which contains the details of the certificate (such as issuer, 
		/// serial number, and expiration date).</para>
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onSSLServerAuthentication += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onSSLServerAuthentication -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) 
		{
			if (null != onSSLServerAuthentication)
			{
				S3clientSSLServerAuthenticationEventArgs e = new S3clientSSLServerAuthenticationEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept[0] is the pre-computed verdict. The handler may overwrite it, and the
				// result is copied back after the call.
				e._Accept = accept[0];
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onSSLServerAuthentication, e);
					else
						onSSLServerAuthentication(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				// Copied back even if the handler threw, so a false set before the exception still
				// rejects the certificate.
				accept[0] = e._Accept;
				} 
		}
		
		/// <summary>
		/// <para>Shows the progress of the secure connection.</para>
		/// </summary>
		/// <remarks>
		/// <para>The event is fired for informational purposes to show the progress of the secure connection.</para>
		/// </remarks>
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onSSLStatus += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onSSLStatus -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireSSLStatus(string message) 
		{
			if (null != onSSLStatus)
			{
				S3clientSSLStatusEventArgs e = new S3clientSSLStatusEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Message = message;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onSSLStatus, e);
					else
						onSSLStatus(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fired when a document starts transferring (after the headers).</para>
		/// </summary>
		/// <remarks>
		/// <para>
		/// This event fires when the component starts sending or receiving a document.
		/// </para>
		/// </remarks>
		[Description("Fired when a document starts transferring (after the headers).")]
		public event OnStartTransferHandler OnStartTransfer
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onStartTransfer += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onStartTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireStartTransfer(int direction) 
		{
			if (null != onStartTransfer)
			{
				S3clientStartTransferEventArgs e = new S3clientStartTransferEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Direction = direction;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onStartTransfer, e);
					else
						onStartTransfer(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		
		/// <summary>
		/// <para>Fired while a document transfers (delivers document).</para>
		/// </summary>
		/// <remarks>
		/// <para>This event fires during the delivery of a document (for either a document upload or download). The text parameter contains a chunk of the entity body.</para>
		/// </remarks>
		[Description("Fired while a document transfers (delivers document).")]
		public event OnTransferHandler OnTransfer
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { onTransfer += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { onTransfer -= value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) 
		{
			if (null != onTransfer)
			{
				S3clientTransferEventArgs e = new S3clientTransferEventArgs();
				e.Charset = ((App.Transfers.ICharsetSource)obj).GetCharset();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try
				{
					if ((null != invoker) && (invoker.InvokeRequired))
						InvokeEvent(onTransfer, e);
					else
						onTransfer(this, e);
				}
				catch (Exception exc)
				{
					App.Transfers.LibraryException ert = new App.Transfers.LibraryException(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
					ReportEventError(ert);
					obj.SetEventError(ert);
				}
				} 
		}
		#endregion

		#region Event Support
		/// <summary>
		/// Calls the Error handler directly, not through InvokeThrough, and without setting
		/// Charset. It runs on whatever thread caught the handler exception.
		/// </summary>
		private void ReportEventError(App.Transfers.LibraryException ce)
		{
			if (null != onError) 
			{
				S3clientErrorEventArgs e = new S3clientErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessage();
				onError(this, e);
			}
		}

		/// <summary>
		/// Null (the default) means every handler runs on the thread that raised the event.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// The wait for the marshalled call happens while syncObj is held, polling in 10 ms steps
		/// until the control thread completes it.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			lock (syncObj)
			{
				IAsyncResult ar = invoker.BeginInvoke(onEventDelegate, new object[] {this, onEventArgs});
				while (!ar.IsCompleted)
					App.Transfers.AsyncWaitHelper.Wait(syncObj, 10);
				// EndInvoke rethrows any exception from the handler. The calling Fire method
				// catches it and reports it like a direct-call failure.
				invoker.EndInvoke(ar);
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// The license is released first, then the core. lob is nulled so a second Dispose does not
		/// dispose it twice.
		/// </summary>
		private void MyDispose()
		{
			if (null != lob)
			{
				lob.Dispose();
				lob = null;
			}
			if (null != obj)
				obj.Dispose();
		}

		/// <summary>Disposes of the component.</summary>
		/// <param name="disposing">Indicates whether to free other disposable objects referenced by this component.</param>
		protected override void Dispose(bool disposing)
		{
			// base.Dispose always runs, even if releasing the license or the core throws, so the
			// container still removes the component.
			try 
			{
				MyDispose();
			}finally
			{
				base.Dispose(disposing);
			}

		}
		#endregion

        #region Runtime License
		/// <summary>
		/// rtk_pass is set only after LicenseHelper.R returns. If R throws, the flag stays false
		/// and the next public call checks again.
		/// </summary>
		private void RTKCheck()
		{
		    if (!rtk_pass)
		    {
				// Uses this.rtk as stored by the constructor or the RuntimeLicense setter.
				// Changing RuntimeLicense after a successful check has no effect on this instance.
				App.Transfers.LicenseHelper.R(1, typeof(S3client), this.rtk);
		        rtk_pass = true;
		    }
		}
		#endregion

		#region Config settings support
		[DefaultValue("IPWorks S3 2020 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutS3clientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[ParenthesizePropertyName(true)]
		public string About 
		{
			// Fixed text. The setter exists only so the designer can assign the property, and it
			// ignores the value.
			get { return "IPWorks S3 2020 [Build 7527]"; }
			set {  }
		}
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		public string RuntimeLicense
		{
			get 
			{
				// A non-empty stored key is returned as is. Only an empty or null key triggers
				// derivation from the development license, and the result is cached in rtk.
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					int rc = 0;
					rtk = App.Transfers.LicenseHelper.s(1, typeof(S3client), ref rc);
				}
				catch (Exception) {}
				return (rtk == null ? "" : rtk);
			}
			set 
			{
				// Null or empty input leaves the current key unchanged. The single value "-"
				// clears it, so the next get derives a key again.
				if (value != null  && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		#endregion Config settings support

		#region Generated Public API

		#region Delegates
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		/// <remarks>
		/// <para>This property allows to provide synchronization for components that are accessed concurrently from multiple threads.</para>
		///<para><b>Remarks:</b></para>
		///
		/// <para>By default, any component instance can be accessed concurrently by multiple threads.
		/// To provide synchronization for a component instance assign a synchronization object of type <b>System.Object</b> to this property.
		/// The component instance will use this object and provide synchronization for its public methods.
		///
		///<code>
		/// private object syncRoot = new object();
		///
		/// //create a component instance
		/// S3client component = new S3client();
		/// component.SyncRoot = syncRoot;
		///</code></para>
		///</remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// Passed straight to the core. The component's own syncObj, used for event
			// marshalling, is unaffected.
			set
			{
				obj.SetSyncRoot(value);
			}
			get
			{
				return ((App.Transfers.ICharsetSource)obj).GetSyncRoot();
			}
		}
		#endregion //Delegates

		#region Properties

		/// <summary>The access key to use for authentication.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the Access Key to use for authentication.</para>
		/// </remarks>
		[Description("The access key to use for authentication.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string AccessKey
		{
			get
			{
				try
				{
					return obj.GetAccessKey();
				}
				catch(App.Transfers.LibraryException ee)
				{
					// Every accessor and method converts LibraryException into the public
					// IPWorksS3S3clientException. Other exception types pass through unwrapped.
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetAccessKey(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The canned access policy to apply to a bucket or object.</summary>
		[Description("The canned access policy to apply to a bucket or object.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(S3clientAccessPolicies.ptPrivate)]
		[Category("S3Client")]
		public S3clientAccessPolicies AccessPolicy
		{
			get
			{
				try
				{
					return (S3clientAccessPolicies)obj.GetAccessPolicy();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetAccessPolicy((int)value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>Selects a bucket.</summary>
		///
		/// <remarks>
		/// <para>This property is used to select a bucket for many of the S3 operations. This property must be set prior to making requests that require a bucket name.</para>
		/// </remarks>
		[Description("Selects a bucket.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string Bucket
		{
			get
			{
				try
				{
					return obj.GetBucket();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetBucket(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>A collection of buckets.</summary>
		///
		/// <remarks>
		/// <para>This collection is populated when listing buckets.</para>
		/// </remarks>
		[Description("A collection of buckets.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("S3Client")]
		public S3BucketList Buckets
		{
			get
			{
				try
				{
					// A new wrapper is built on every get. Callers keep no stale snapshot, but two
					// reads return different wrapper instances.
					return new S3BucketList(obj.GetBuckets(), true);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>Content disposition to send for an object.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the Content Disposition to send for an object.</para>
		/// </remarks>
		[Description("Content disposition to send for an object.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ContentDisposition
		{
			get
			{
				try
				{
					return obj.GetContentDisposition();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetContentDisposition(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>Content type to send for an object.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the Content Type for an object.</para>
		/// </remarks>
		[Description("Content type to send for an object.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ContentType
		{
			get
			{
				try
				{
					return obj.GetContentType();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetContentType(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The encryption algorithm.</summary>
		///
		/// <remarks>
		/// <para>This property is used to set the encryption algorithm used when uploading or downloading objects.</para>
		/// </remarks>
		[Description("The encryption algorithm.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(S3clientEncryptionAlgorithms.eaAES)]
		[Category("S3Client")]
		public S3clientEncryptionAlgorithms EncryptionAlgorithm
		{
			get
			{
				try
				{
					return (S3clientEncryptionAlgorithms)obj.GetEncryptionAlgorithm();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetEncryptionAlgorithm((int)value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The encryption password.</summary>
		///
		/// <remarks>
		/// <para>This property is used to set the password used in the file encryption and decryption process.</para>
		/// </remarks>
		[Description("The encryption password.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string EncryptionPassword
		{
			get
			{
				try
				{
					return ((App.Transfers.TransferBase)obj).GetEncryptionPassword();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetEncryptionPassword(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}

		/// <summary>A set of properties related to firewall access.</summary>
		///
		/// <remarks>
		/// <para>A set of properties related to firewall access.</para>
		/// </remarks>
		[Description("A set of properties related to firewall access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		public Firewall Firewall
		{
			get
			{
				try
				{
					App.Transfers.FirewallSettings ret = obj.GetFirewall();
					// A null value from the core stays null instead of becoming an empty wrapper.
					// Firewall, Proxy and the certificate properties all follow this rule.
					return ret == null ? null : new Firewall(ret);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
						// Setting null is forwarded as null, not as an empty settings object.
						obj.SetFirewall((value == null)? null : value.Unwrap());
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall()
		{
			// Designer convention. The property is serialized only while a value exists.
			return this.Firewall != null;
		}
		/// <summary>Determines what happens when the server issues a redirect.</summary>
		///
		/// <remarks>
		/// <para>This property instructs the client what to do when the server issues a redirect.</para>
		/// </remarks>
		[Description("Determines what happens when the server issues a redirect.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(S3clientFollowRedirects.frNever)]
		[Category("S3Client")]
		public S3clientFollowRedirects FollowRedirects
		{
			get
			{
				try
				{
					return (S3clientFollowRedirects)obj.GetFollowRedirects();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetFollowRedirects((int)value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The current status of the component.</summary>
		///
		/// <remarks>
		/// <para>This property shows the current status of the component.</para>
		/// </remarks>
		[Description("The current status of the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[Category("S3Client")]
		public bool Idle
		{
			get
			{
				try
				{
					return obj.IsIdle();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>The location of the local file.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the file to be uploaded or the file that downloads are written to.</para>
		/// </remarks>
		[Description("The location of the local file.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string LocalFile
		{
			get
			{
				try
				{
					return ((App.Transfers.TransferBase)obj).GetLocalPath();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					((App.Transfers.TransferBase)obj).SetLocalFilePath(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		///
		/// <remarks>
		/// <para>This property includes the name of the local host or user-assigned/preferred IP interface through which connections are initiated or accepted. If not specified, an appropriate IP interface is used, usually determining this value automatically.</para>
		/// </remarks>
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string LocalHost
		{
			get
			{
				try
				{
					return obj.GetLocalHost();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetLocalHost(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>A collection of metadata items.</summary>
		///
		/// <remarks>
		/// <para>This collection contains a set of metadata items (name-value pairs) to be transmitted as headers in a PUT request.</para>
		/// </remarks>
		[Description("A collection of metadata items.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		public S3MetadataList Metadata
		{
			get
			{
				try
				{
					return new S3MetadataList(obj.GetMetadata(), false);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>The data that was downloaded, or that should be uploaded.</summary>
		///
		/// <remarks>
		/// <para>This property is used to hold the data to upload or that was downloaded.</para>
		/// </remarks>
		[Description("The data that was downloaded, or that should be uploaded.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("S3Client")]
		public byte[] ObjectDataB
		{
			get
			{
				try
				{
					return obj.GetObjectData();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					// The array is cloned, so changing the caller's buffer after assignment does
					// not alter the data to upload. A null value is forwarded as null.
					obj.SetObjectData(value == null ? (byte[])null : (byte[])value.Clone());
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>The data that was downloaded, or that should be uploaded.</summary>
		///
		/// <remarks>
		/// <para>This property is used to hold the data to upload or that was downloaded.</para>
		/// </remarks>
		[Description("The data that was downloaded, or that should be uploaded.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ObjectData
		{
			get
			{
				try
				{
					// Decoded with the component's charset. For non-text payloads, use ObjectDataB
					// to get the exact bytes.
					return App.Transfers.ByteStringConverter.GetString(obj.GetObjectData(), ((App.Transfers.ICharsetSource)obj).GetCharset());
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					// Encoded with the same charset used by the getter, so a set followed by a get
					// returns the same string for that charset.
					obj.SetObjectData(App.Transfers.ByteStringConverter.GetBytes(value, ((App.Transfers.ICharsetSource)obj).GetCharset()));
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>
		/// Stores only the bytes from offset to offset + length. For example, offset 4 and length
		/// 10 keeps bytes 4 through 13.
		/// </summary>
		public void SetObjectData(byte[] value, int offset, int length)
		{
			try
			{
					obj.SetObjectData(App.Transfers.ByteSegmentHelper.CopyRange(value, offset, length));
			}
			catch(App.Transfers.LibraryException ep)
			{
				throw new IPWorksS3S3clientException(ep);
			}
		}
		/// <summary>The delimiter string to use when listing objects.</summary>
		///
		/// <remarks>
		/// <para>This property is used when listing objects. If specified, keys that contain the same string between the prefix and the first occurrence of the delimiter are returned as a common prefix. These can be retrieved via the PrefixList event handler.</para>
		/// </remarks>
		[Description("The delimiter string to use when listing objects.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ObjectDelimiter
		{
			get
			{
				try
				{
					return obj.GetObjectDelimiter();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetObjectDelimiter(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>A marker indicating what page of objects to return next.</summary>
		///
		/// <remarks>
		/// <para>This property instructs the service to return objects starting at the index specified. The S3 Client sets this property as pages are returned when listing objects.</para>
		/// </remarks>
		[Description("A marker indicating what page of objects to return next.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ObjectMarker
		{
			get
			{
				try
				{
					return obj.GetObjectMarker();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetObjectMarker(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>A prefix used to restrict the results returned when listing objects.</summary>
		///
		/// <remarks>
		/// <para>This property is used as a key prefix to filter objects. All objects returned begin with this value.</para>
		/// </remarks>
		[Description("A prefix used to restrict the results returned when listing objects.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string ObjectPrefix
		{
			get
			{
				try
				{
					return obj.GetObjectPrefix();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetObjectPrefix(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>A collection of objects.</summary>
		///
		/// <remarks>
		/// <para>This collection is populated when listing objects.</para>
		/// </remarks>
		[Description("A collection of objects.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("S3Client")]
		public S3ObjectList Objects
		{
			get
			{
				try
				{
					return new S3ObjectList(obj.GetObjects(), true);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>Other headers as determined by the user (optional).</summary>
		///
		/// <remarks>
		/// <para>When making a web request, the headers to be sent to the server can be fully composed by the user. The component will automatically add a minimal amount of administrative headers (such as Content-Length). This property can contain any number of custom headers as well as specify values for some of the more common headers.</para>
		/// <para>If the value for this property is nonempty when the component is transmitting data, the headers in the property will be transmitted in addition to any headers composed by the component.</para>
		/// </remarks>
		[Description("Other headers as determined by the user (optional).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string OtherHeaders
		{
			get
			{
				try
				{
					return obj.GetOtherHeaders();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetOtherHeaders(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>Determines if local files are overwritten.</summary>
		///
		/// <remarks>
		/// <para>This property is used when downloading files locally. If set to False, the transfer will not occur if the download file already exists. If set to True, the transfer will overwrite the download file with a copy of the remote file.</para>
		/// </remarks>
		[Description("Determines if local files are overwritten.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Category("S3Client")]
		public bool Overwrite
		{
			get
			{
				try
				{
					return ((App.Transfers.TransferBase)obj).GetOverwrite();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetOverwrite(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>Collection of headers returned from the last request.</summary>
		///
		/// <remarks>
		/// <para>This property is populated with the headers returned in the response.</para>
		/// </remarks>
		[Description("Collection of headers returned from the last request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("S3Client")]
		public HeaderList ParsedHeaders
		{
			get
			{
				try
				{
					return new HeaderList(obj.GetParsedHeaders(), true);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>A marker indicating what page of parts to return next.</summary>
		///
		/// <remarks>
		/// <para>This property instructs the service to return parts starting at the index specified. The S3 Client sets this property as pages are returned when listing parts.</para>
		/// </remarks>
		[Description("A marker indicating what page of parts to return next.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string PartMarker
		{
			get
			{
				try
				{
					return obj.GetPartMarker();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetPartMarker(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		/// <summary>A collection of multipart upload parts.</summary>
		///
		/// <remarks>
		/// <para>This collection is populated when listing parts of a multipart upload.</para>
		/// </remarks>
		[Description("A collection of multipart upload parts.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("S3Client")]
		public S3PartList Parts
		{
			get
			{
				try
				{
					return new S3PartList(obj.GetParts(), true);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}

		/// <summary>A set of properties related to proxy access.</summary>
		///
		/// <remarks>
		/// <para>A set of properties related to proxy access.</para>
		/// </remarks>
		[Description("A set of properties related to proxy access.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		public Proxy Proxy
		{
			get
			{
				try
				{
					App.Transfers.ProxySettings ret = obj.GetProxy();
					return ret == null ? null : new Proxy(ret);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
						obj.SetProxy((value == null)? null : value.Unwrap());
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeProxy()
		{
			return this.Proxy != null;
		}

		/// <summary>Additional query parameters to be included in the request.</summary>
		///
		/// <remarks>
		/// <para>This collection contains a set of query parameters used when making requests.</para>
		/// </remarks>
		[Description("Additional query parameters to be included in the request.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		public QueryParamList QueryParams
		{
			get
			{
				try
				{
					return new QueryParamList(obj.GetQueryParams(), false);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		
		/// <summary>The range of bytes to request.</summary>
		///
		/// <remarks>
		/// <para>This property is used when making requests to specify the range of bytes to be requested. For example, in a GET request to have only the first 20 bytes returned this property could be set as "0-19".</para>
		/// </remarks>
		[Description("The range of bytes to request.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string Range
		{
			get
			{
				try
				{
					return obj.GetRange();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetRange(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The region the component will make requests against.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the region the component makes requests against. It may be set to any string for new or ambiguous regions.</para>
		/// </remarks>
		[Description("The region the component will make requests against.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("us-east-1")]
		[Category("S3Client")]
		public string Region
		{
			get
			{
				try
				{
					return obj.GetRegion();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetRegion(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The secret key to use for authentication.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the secret key to use for authenticated requests.</para>
		/// </remarks>
		[Description("The secret key to use for authentication.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string SecretKey
		{
			get
			{
				try
				{
					return obj.GetSecretKey();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetSecretKey(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The S3 service provider to use.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify the service provider to use.</para>
		/// </remarks>
		[Description("The S3 service provider to use.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(S3clientServiceProviders.spAmazonS3)]
		[Category("S3Client")]
		public S3clientServiceProviders ServiceProvider
		{
			get
			{
				try
				{
					return (S3clientServiceProviders)obj.GetServiceProvider();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetServiceProvider((int)value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		///
		/// <remarks>
		/// <para>This property instructs the component to unconditionally accept the server certificate that matches the supplied certificate. This is useful when you wish to accept a specific certificate independent of  any issues with that certificate.</para>
		/// </remarks>
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLAcceptServerCert
		{
			get
			{
				try
				{
					App.Transfers.CertificateEntry ret = obj.GetSSLAcceptServerCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
						obj.SetSSLAcceptServerCert((value == null)? null : value.Unwrap());
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert()
		{
			return SSLAcceptServerCert != null;
		}
		/// <summary>The certificate to be used during SSL negotiation.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify an X.509 certificate used by the component during TLS/SSL negotiation if a certificate is required during negotiation. Currently, client authentication is the only case during TLS/SSL negotiation where a certificate is sent.</para>
		/// </remarks>
		[Description("The certificate to be used during SSL negotiation.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public Certificate SSLCert
		{
			get
			{
				try
				{
					App.Transfers.CertificateEntry ret = obj.GetSSLCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
						obj.SetSSLCert((value == null)? null : value.Unwrap());
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert()
		{
			return SSLCert != null;
		}
		/// <summary>The server certificate for the last established connection.</summary>
		///
		/// <remarks>
		/// <para>This property is read-only and contains the server certificate for the last established connection.</para>
		/// </remarks>
		[Description("The server certificate for the last established connection.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("S3Client")]
		[ReadOnly(true)]
		public Certificate SSLServerCert
		{
			get
			{
				try
				{
					App.Transfers.CertificateEntry ret = obj.GetSSLServerCert();
					return ret == null ? null : new Certificate(ret);
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert()
		{
			// The server certificate is read-only and comes from the last connection, so it is
			// never written to designer code.
			return false;
		}
		/// <summary>The byte offset from which to resume the upload or download.</summary>
		[Description("The byte offset from which to resume the upload or download.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0L)]
		[Category("S3Client")]
		public long StartByte
		{
			get
			{
				try
				{
					return obj.GetStartByte();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetStartByte(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>A timeout for the component.</summary>
		///
		/// <remarks>
		/// <para>This property includes a timeout for the component. The S3 Client will timeout if it does not receive a response from the S3 server within the time period specified in this property.</para>
		/// </remarks>
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(60)]
		[Category("S3Client")]
		public int Timeout
		{
			get
			{
				try
				{
					return ((App.Transfers.IEventPumpOptions)obj).GetTimeout();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetTimeout(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}

		/// <summary>Whether to use SSL/TLS when connecting.</summary>
		///
		/// <remarks>
		/// <para>This property indicates whether the component will use SSL/TLS when connecting.</para>
		/// <para>The default value for this property is true meaning that all communications with S3 will take place via HTTPS.</para>
		/// </remarks>
		[Description("Whether to use SSL/TLS when connecting.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Category("S3Client")]
		public bool UseSSL
		{
			get
			{
				try
				{
					return obj.GetUseSSL();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetUseSSL(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>Determines which URL style to use when making requests.</summary>
		///
		/// <remarks>
		/// <para>This property determines whether to use virtual-hosted style URLs, which look like host-style, or path-style request URLs when making requests.</para>
		/// <para>For example, to access an object by key path/to/mybucket/myobject.txt  using HTTPS then the following URL would result:</para>
		/// <para>By setting VirtualHosting to true the URL built by the service handler will appear like: https://mybucket.s3.amazonaws.com/path/to/myobject.txt.</para>
		/// <para>By setting VirtualHosting to false the URL built by the service handler will appear like: https://s3.amazonaws.com/mybucket/path/to/myobject.txt</para>
		/// </remarks>
		[Description("Determines which URL style to use when making requests.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(true)]
		[Category("S3Client")]
		public bool UseVirtualHosting
		{
			get
			{
				try
				{
					return obj.GetUseVirtualHosting();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetUseVirtualHosting(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>The object version to make requests against.</summary>
		///
		/// <remarks>
		/// <para>This property is used to specify which version of the object to request.</para>
		/// </remarks>
		[Description("The object version to make requests against.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string VersionId
		{
			get
			{
				try
				{
					return obj.GetVersionId();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetVersionId(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>Controls whether versioning is enabled for the currently selected bucket.</summary>
		[Description("Controls whether versioning is enabled for the currently selected bucket.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Category("S3Client")]
		public bool VersioningEnabled
		{
			get
			{
				try
				{
					return obj.GetVersioningEnabled();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetVersioningEnabled(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		
		/// <summary>A marker indicating what page of object versions to return next.</summary>
		///
		/// <remarks>
		/// <para>This property instructs the service to return object versions starting at the index specified. The S3 Client sets this property as pages are returned when listing object versions.</para>
		/// </remarks>
		[Description("A marker indicating what page of object versions to return next.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("S3Client")]
		public string VersionMarker
		{
			get
			{
				try
				{
					return obj.GetVersionMarker();
				}
				catch(App.Transfers.LibraryException ee)
				{
					throw new IPWorksS3S3clientException(ee);
				}
			}
			set
			{
				try
				{
					obj.SetVersionMarker(value);
				}
				catch(App.Transfers.LibraryException ep)
				{
					throw new IPWorksS3S3clientException(ep);
				}
			}
		}
		#endregion //Properties

		#region Methods
		/// <summary>Aborts a multipart upload.</summary>
		///
		/// <remarks>
		/// <para>This method is used to abort a multipart upload for a given object and uploadId.</para>
		/// </remarks>
		public void AbortMultipartUpload(string objectName, string uploadId)
		{
		    // Each public method checks the runtime license before doing any work. Once the check
		    // has passed, it costs nothing.
		    RTKCheck();
			try
			{
				obj.AbortMultipartUpload(objectName, uploadId);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Adds a metadata item to be associated with an object upon requests such as uploading.</summary>
		///
		/// <remarks>
		/// <para>This method is used to add a metadata item to the Metadata collection.</para>
		/// </remarks>
		public void AddMetadata(string name, string value)
		{
		    RTKCheck();
			try
			{
				obj.AddMetadata(name, value);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Add a query parameter and associated value to be included in the request.</summary>
		///
		/// <remarks>
		/// <para>This method is used to add a query parameter for specifying custom information.</para>
		/// </remarks>
		public void AddQueryParam(string name, string value)
		{
		    RTKCheck();
			try
			{
				obj.AddQueryParam(name, value);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Use to determine if the already selected bucket exists.</summary>
		///
		/// <remarks>
		/// <para>This method is used to determine if the selected bucket exists in S3.</para>
		/// </remarks>
		public bool BucketExists()
		{
		    RTKCheck();
			try
			{
				return obj.BucketExists();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Ends a multipart upload previously started via StartMultipartUpload.</summary>
		///
		/// <remarks>
		/// <para>This method is used to complete a multipart upload for a given object and uploadId.</para>
		/// </remarks>
		public void CompleteMultipartUpload(string objectName, string uploadId)
		{
		    RTKCheck();
			try
			{
				obj.CompleteMultipartUpload(objectName, uploadId);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Set or retrieve a configuration setting.</summary>
		///
		/// <remarks>
		/// <para>This method is used to set or retrieve configuration settings for the component.</para>
		/// </remarks>
		public string Config(string configurationString)
		{
// These three keys are answered before RTKCheck and before the core is consulted. They work even
// when the runtime license check would fail.
if (configurationString == "NodeID")
				return App.Transfers.ConfigHelper.k();
			
			// Fixed build string that matches the build number in About.
			if (configurationString == "BuildInfo")
				return "20.0.7527";
			
			if (configurationString == "LicenseInfo")
				return App.Transfers.LicenseHelper.D(1, typeof(S3client), rtk, "");
			
		    // Any other key is handed to the core, which both reads and writes settings through
		    // this single string.
		    RTKCheck();
			try
			{
				return obj.Config(configurationString);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Copies an object from the source to a destination.</summary>
		///
		/// <remarks>
		/// <para>This method copies an existing object from the source bucket / object name to the destination bucket / key in S3.</para>
		/// </remarks>
		public void CopyObject(string srcObjectName, string destBucket, string destObjectName)
		{
		    RTKCheck();
			try
			{
				obj.CopyObject(srcObjectName, destBucket, destObjectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Copies a part from an existing object to a destination part via uploadid.</summary>
		///
		/// <remarks>
		/// <para>This method copies an existing object to the destination bucket / object name, part number, and uploadid specified.</para>
		/// </remarks>
		public void CopyPart(string srcObjectName, string destBucket, string destObjectName, int destPartNumber, string destUploadId)
		{
		    RTKCheck();
			try
			{
				obj.CopyPart(srcObjectName, destBucket, destObjectName, destPartNumber, destUploadId);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Creates a new S3 bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to create a new bucket where objects can be stored.</para>
		/// </remarks>
		public void CreateBucket()
		{
		    RTKCheck();
			try
			{
				obj.CreateBucket();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Creates an empty object within a bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to create an empty object stored in the selected bucket.</para>
		/// </remarks>
		public void CreateObject(string objectName)
		{
		    RTKCheck();
			try
			{
				obj.CreateObject(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Deletes a bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to delete a bucket the user has view or modify control over.</para>
		/// </remarks>
		public void DeleteBucket()
		{
		    RTKCheck();
			try
			{
				obj.DeleteBucket();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Deletes an object from a bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to delete an object from a bucket in S3.</para>
		/// </remarks>
		public void DeleteObject(string objectName)
		{
		    RTKCheck();
			try
			{
				obj.DeleteObject(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Processes events from the internal message queue.</summary>
		///
		/// <remarks>
		/// <para>This method processes any messages in the internal message queue. These messages are usually sent from the operating system to the component. In addition to processing messages, the DoEvents method also processes events that are pending.</para>
		///
		/// <para>This is especially useful for programming environments that do not possess a native event mechanism.</para>
		/// </remarks>
		public void DoEvents()
		{
		    RTKCheck();
			try
			{
				((App.Transfers.IEventPumpOptions)obj).DoEvents();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Gets the location of the selected bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to get the location of the selected bucket.</para>
		/// </remarks>
		public string GetBucketLocation()
		{
		    RTKCheck();
			try
			{
				return obj.GetBucketLocation();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Gets a URL with temporary authentication.</summary>
		///
		/// <remarks>
		/// <para>This method retrieves a URL with temporary authentication for a given object.</para>
		/// </remarks>
		public string GetLink(string objectName, int expires)
		{
		    RTKCheck();
			try
			{
				return obj.GetLink(objectName, expires);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Downloads an object from S3.</summary>
		///
		/// <remarks>
		/// <para>This method is used to download an object from S3.</para>
		/// </remarks>
		public void GetObject(string objectName)
		{
		    RTKCheck();
			try
			{
				obj.GetObject(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Gets an object's metadata.</summary>
		///
		/// <remarks>
		/// <para>This method is used to retrieve the metadata for an object.</para>
		/// </remarks>
		public void GetObjectInfo(string objectName)
		{
		    RTKCheck();
			try
			{
				obj.GetObjectInfo(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Interrupt the current method.</summary>
		///
		/// <remarks>
		/// <para>This method interrupts the current method.</para>
		/// </remarks>
		public void Interrupt()
		{
		    RTKCheck();
			try
			{
				obj.Interrupt();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Lists buckets in S3.</summary>
		///
		/// <remarks>
		/// <para>This method is used to list all buckets in S3 that the user has permission to view.</para>
		/// </remarks>
		public void ListBuckets()
		{
		    RTKCheck();
			try
			{
				obj.ListBuckets();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Lists partial uploads taking place in a bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to list unfinished multipart uploads taking place in a bucket.</para>
		/// </remarks>
		public void ListMultipartUploads()
		{
		    RTKCheck();
			try
			{
				obj.ListMultipartUploads();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Lists the objects in a bucket.</summary>
		///
		/// <remarks>
		/// <para>This method is used to list objects in a bucket that the user has permission to view.</para>
		/// </remarks>
		public void ListObjects()
		{
		    RTKCheck();
			try
			{
				obj.ListObjects();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Lists the parts associated with a multipart upload.</summary>
		///
		/// <remarks>
		/// <para>This method is used to list the parts of a multipart upload.</para>
		/// </remarks>
		public void ListParts(string objectName, string uploadId)
		{
		    RTKCheck();
			try
			{
				obj.ListParts(objectName, uploadId);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Gets versions of an object stored in S3.</summary>
		///
		/// <remarks>
		/// <para>This method is used to list versions of an object in descending order of when the version was created (newest to oldest).</para>
		/// </remarks>
		public void ListVersions()
		{
		    RTKCheck();
			try
			{
				obj.ListVersions();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Reset the component.</summary>
		///
		/// <remarks>
		/// <para>This method resets all property values to their defaults.</para>
		/// </remarks>
		public void Reset()
		{
		    RTKCheck();
			try
			{
				obj.ResetTransfer();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Reset all response headers.</summary>
		///
		/// <remarks>
		/// <para>This method resets the ParsedHeaders collection. It can be used (at any time) to clear the response headers before performing another operation.</para>
		/// </remarks>
		public void ResetHeaders()
		{
		    RTKCheck();
			try
			{
				obj.ResetHeaders();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Sends a custom HTTP request.</summary>
		///
		/// <remarks>
		/// <para>This method can be used to perform a custom query on the S3 service using an arbitrary request method.</para>
		/// </remarks>
		public void SendCustomRequest(string httpMethod, string objectName, string requestBody)
		{
		    RTKCheck();
			try
			{
				obj.SendCustomRequest(httpMethod, objectName, requestBody);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Set the binary stream to use when data is received from the server.</summary>
		///
		/// <remarks>
		/// <para>This method is used to specify the stream into which any response data received from the server will be written.</para>
		/// <para>The download stream will need to be set for each individual request in order to get the resulting data in it.</para>
		/// </remarks>
		public void SetDownloadStream(System.IO.Stream downloadStream)
		{
		    RTKCheck();
			try
			{
				// The cast sits outside the LibraryException handler, so any exception it raises
				// reaches the caller unwrapped.
				obj.SetDownloadStream((App.Transfers.StreamAdapter)downloadStream);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Set the binary stream to be uploaded.</summary>
		///
		/// <remarks>
		/// <para>This method is used to specify the stream of data to upload.</para>
		/// <para>The upload stream needs to be set for each individual request. Setting it for one request will not set it for all requests.</para>
		/// </remarks>
		public void SetUploadStream(System.IO.Stream uploadStream)
		{
		    RTKCheck();
			try
			{
				// Same cast and exception behaviour as SetDownloadStream.
				obj.SetUploadStream((App.Transfers.StreamAdapter)uploadStream);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Starts a new multipart upload on S3.</summary>
		///
		/// <remarks>
		/// <para>This method is used to initiate a multipart upload for a given object.</para>
		/// </remarks>
		public string StartMultipartUpload(string objectName)
		{
		    RTKCheck();
			try
			{
				// The returned id is what UploadPart, ListParts, CompleteMultipartUpload and
				// AbortMultipartUpload expect as their uploadId.
				return obj.StartMultipartUpload(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Updates a bucket's ACL</summary>
		///
		/// <remarks>
		/// <para>This method is used to update a bucket's ACL. AccessPolicy is set to the desired canned policy prior to calling UpdateBucketACL.</para>
		/// </remarks>
		public void UpdateBucketACL()
		{
		    RTKCheck();
			try
			{
				// Applies the current AccessPolicy value, so set AccessPolicy before calling.
				obj.UpdateBucketACL();
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Updates an object's ACL</summary>
		///
		/// <remarks>
		/// <para>This method is used to update an object's ACL. AccessPolicy is set to the desired canned policy prior to calling UpdateObjectACL.</para>
		/// </remarks>
		public void UpdateObjectACL(string objectName)
		{
		    RTKCheck();
			try
			{
				// Also sends the current AccessPolicy value, so set it first.
				obj.UpdateObjectACL(objectName);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}

		/// <summary>Uploads a part to S3.</summary>
		///
		/// <remarks>
		/// <para>This method is used to add a part to a multipart upload.</para>
		/// </remarks>
		public void UploadPart(string objectName, int partNumber, string uploadId)
		{
		    RTKCheck();
			try
			{
				obj.UploadPart(objectName, partNumber, uploadId);
			}
			catch(App.Transfers.LibraryException ee)
			{
				throw new IPWorksS3S3clientException(ee);
			}
		}
		#endregion //Methods

		#endregion //Public API
	}
}
