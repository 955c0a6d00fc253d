/*
 * Wraps an internal archive object, created per instance as obj, in a designer-visible component
 * whose properties and methods forward to that object and turn its zi exceptions into public
 * exception types. The constructor builds obj around this instance and a shared lock object, seeds
 * its settings with the same values the property DefaultValue attributes show, and then runs a
 * license check; every public method repeats a one-time key check through rtk_pass before
 * forwarding. The public Fire methods raise each event. They build an args object, run the handler
 * on the InvokeThrough control's thread when one is required, and report handler exceptions to
 * OnError and to obj. Fire methods with out-style parameters read from and write back to
 * single-element arrays.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using sbx220w;
namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// DefaultEvent makes the designer create an OnRecipientFound handler when the component is
	/// double-clicked. Apart from the license fields and the invoker control, all archive state
	/// lives in obj.
	/// </summary>
	[DefaultEvent("OnRecipientFound")]
	[LicenseProvider(typeof(ArchivewriterExtraValues))]
	public class Archivewriter : System.ComponentModel.Component, IDisposable, sbx220w.Qfm, sbx220w.za
	{
		/// <summary>
		/// Every property and method forwards to this object. It is built in the constructor with
		/// this instance and syncObj. If that construction throws zi, the exception is swallowed
		/// and obj stays null, a case MyDispose checks for.
		/// </summary>
		private QfE obj;
		/// <summary>
		/// This lock object is given to obj and is locked by each Fire method for the whole time a
		/// handler is marshaled to the invoker thread. The SyncRoot getter reads obj's value rather
		/// than this field.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Cached runtime key, written by the constructor and by both RuntimeLicense accessors. The
		/// deferred check in each public method passes this value to f.L.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate on the plain validation path only.
		/// MyDispose disposes it and clears it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// The key passed to LockContext and UnlockContext. It is static, so all instances share
		/// one key. While the context is locked with it, other code cannot replace
		/// LicenseManager.CurrentContext.
		/// </summary>
		private readonly static object licenseManagerLock = new object();
		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{
			return null;
		}
		
		/// <summary>
		/// Returns httpCtx when it is set and otherwise the value of GetHttpContextBase. Any
		/// exception during the lookup yields null, which makes the constructor take the plain
		/// Validate path.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// The three shorter constructors all chain to the two-argument one, passing null for
		/// whichever of container and key they lack.
		/// </summary>
		public Archivewriter() : this(null, null)
		{
		}
		
		public Archivewriter(string rtk) : this(null, rtk)
		{
		}
		
		public Archivewriter(IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// True once the key check counts as done for this instance. It is set by the constructor
		/// or by the first public method call, and each method tests it before forwarding.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The order matters: register with the container, call c.L, build obj, seed its settings,
		/// and only then run the license logic. The key handling therefore runs even if obj could
		/// not be built.
		/// </summary>
		public Archivewriter(IContainer container, string rtk)
		{
			// Once added, the component is disposed along with the container, and Dispose(bool)
			// runs through that route too.
			if (container != null)
				container.Add(this);
			sbx220w.c.L();

			try
			{
				// The lock must exist before obj is built, because the same instance is passed
				// into the QfE constructor.
				syncObj = new object();
				this.obj = new QfE(this, this.syncObj);
				// These calls use the same setters as the properties below: Ye sets
				// CompressionAlgorithm to 8, U sets CompressionLevel to 6, Yx and Yq clear
				// DecryptionPassword and EncryptionAlgorithm, YH sets EncryptionKeyLength to 0, YY
				// clears EncryptionPassword, C sets EncryptionType to 0, and d turns FIPSMode off.
				this.obj.Ye(8);
				this.obj.U(6);
				this.obj.Yx("");
				this.obj.Yq("");
				this.obj.YH(0);
				this.obj.YY("");
				this.obj.C(0);
				this.obj.d(false);
			}
			catch (zi)
			{
			}
			// When Qyy.H() returns true, no key or LicenseManager check runs, and later method
			// calls skip f.L as well.
			if (Qyy.H())
			{
				this.rtk_pass = true;
			}
			else {
				// An explicit key is cached, passed to f.L under id 821 and then to c.A. rtk_pass
				// is set between those two calls, so methods later skip their deferred check.
				if(rtk != null)
				{
					this.rtk = rtk;
					f.L(821, typeof(Archivewriter), rtk);
					this.rtk_pass = true;
					c.A(rtk);
				}
				else {
					// With no key, the context-swapping path runs only when an HTTP context was
					// found and the code is running in runtime mode rather than in a designer. In
					// every other case Validate runs directly and its result is kept in lob, so a
					// validation failure surfaces as an exception from the constructor.
					if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
					{
						// Locking on the LicenseManager type makes concurrent constructions take
						// turns swapping the global context instead of overwriting each other's
						// saved context.
						lock (typeof(System.ComponentModel.LicenseManager))
						{
							// The current context is saved so that it can be restored in finally
							// whether or not validation succeeds.
							var cachedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
							try
							{
								// Validation runs under an sbx220w.O context, locked with the
								// shared key. Its returned license is discarded and any exception
								// is swallowed, so on this path lob stays null.
								System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
								System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
								System.ComponentModel.LicenseManager.Validate(typeof(Archivewriter), this);
							}
							catch (Exception)
							{
							}
							finally
							{
								// The unlock must come before the restore, because LicenseManager
								// refuses to change CurrentContext while it is locked. Reversing
								// these two lines would throw inside finally.
								System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
								System.ComponentModel.LicenseManager.CurrentContext = cachedLicenseContext;
							}
						}
					}
					else
						lob = System.ComponentModel.LicenseManager.Validate(typeof(Archivewriter), this);
				}
			}
		}

		/// <summary>
		/// Releases the LicenseManager license first and then obj. Clearing lob keeps a second call
		/// from disposing the license again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }

            if (this.obj != null) this.obj.Dispose();
		}

		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false), DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("ArchiveWriter")]
		public string RuntimeLicense
		{
			// Returns the cached key when it is non-empty. Otherwise it asks f.S for one, swallows
			// any failure, hands a non-empty result to c.A, and returns "" rather than null.
			get
            {
                if (this.rtk != null && this.rtk.Length > 0)
                    return this.rtk;
                else
                {
                    try
                    {
                        int dl = 0;
                        // dl is passed by reference to f.S, and its value is not read afterwards.
                        this.rtk = f.S(821, typeof(Archivewriter), ref dl);
                    }
                    catch (Exception)
                    {
                    }
                    if (!string.IsNullOrEmpty(this.rtk))
                    {
                        c.A(this.rtk);
                    }
                    return this.rtk == null ? "" : this.rtk;
                }
			}
			set
            {
                // The setter takes three cases. "-" clears the cached key and passes "" to c.A.
                // Null or "" is ignored, so the old key stays. Any other string replaces the key
                // and is passed to c.A. For example, assigning "" after "abc" leaves "abc" cached.
                if (value == "-")
                {
                    this.rtk = null;
                    c.A("");
                }
                else
                {
                    if (value != null && value.Length > 0)
                    {
                        this.rtk = value;
                        c.A(rtk);
                    }
                }
            }
		}


		/// <summary>
		/// MyDispose runs whether disposing is true or false, and the finally block makes sure the
		/// base Component still disposes when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}


		[Editor(typeof(AboutArchivewriterTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
        public string About
        {
            // The getter returns a fixed string, and the empty setter discards anything the
            // designer assigns.
            get { return "SecureBlackbox 2022 [Build 8874]"; }
            set { }
        }

		#region  Events
		/// <summary>
		/// Each event has a matching public Fire method further down. A null event makes its Fire
		/// method return at once without touching obj.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")] public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Marks the completion of compression of a file.")] public event OnAfterCompressFileHandler OnAfterCompressFile;
		[Description("Marks the start of compression of a file.")] public event OnBeforeCompressFileHandler OnBeforeCompressFile;
		[Description("Fires when the component needs a password to decrypt the archive.")] public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;
		[Description("Reports information about errors during archive assembling.")] public event OnErrorHandler OnError;
		[Description("This event notifies the application about an underlying control flow event.")] public event OnNotificationHandler OnNotification;
		[Description("Fires for every file to be compressed before the compression starts.")] public event OnPrepareFileHandler OnPrepareFile;
		[Description("Reports the progress of data compression.")] public event OnProgressHandler OnProgress;
		[Description("Signifies that the archive was found to be encrypted with a digital certificate.")] public event OnRecipientFoundHandler OnRecipientFound;

		public delegate void OnSupercoreInterceptHandler(object sender, ArchivewriterSupercoreInterceptEventArgs e);
		public delegate void OnAfterCompressFileHandler(object sender, ArchivewriterAfterCompressFileEventArgs e);
		public delegate void OnBeforeCompressFileHandler(object sender, ArchivewriterBeforeCompressFileEventArgs e);
		public delegate void OnDecryptionPasswordNeededHandler(object sender, ArchivewriterDecryptionPasswordNeededEventArgs e);
		public delegate void OnErrorHandler(object sender, ArchivewriterErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, ArchivewriterNotificationEventArgs e);
		public delegate void OnPrepareFileHandler(object sender, ArchivewriterPrepareFileEventArgs e);
		public delegate void OnProgressHandler(object sender, ArchivewriterProgressEventArgs e);
		public delegate void OnRecipientFoundHandler(object sender, ArchivewriterRecipientFoundEventArgs e);

		#endregion

		#region Methods

		#region FireEvents

		/// <summary>
		/// When this control is set and is owned by another thread, Fire methods marshal handler
		/// calls onto that thread. When it is null, handlers run on the calling thread.
		/// </summary>
		private Control invoker;

		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// The getter casts obj to zp and returns its O() value, while the setter passes the
			// new object to obj.a. The private syncObj used by the Fire methods is not changed by
			// this setter.
			get { return ((zp)obj).O(); }
			set { obj.a(value); }
		}

		/// <summary>
		/// This method sets the pattern the other Fire methods repeat. It fills an args object,
		/// with Charset taken from obj.IP(), then runs the handler directly or through invoker. Any
		/// exception is wrapped in zi and passed to OnError and to obj.f. sbbObj reaches the
		/// handler unchanged as e._obj.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			object lockedObj;
			if(OnSupercoreIntercept != null)
			{
				ArchivewriterSupercoreInterceptEventArgs e = new ArchivewriterSupercoreInterceptEventArgs();
				e.Charset = this.obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try
				{
					// InvokeRequired is true only when this thread is not the one that created the
					// control. With no invoker, the handler runs synchronously on this thread.
					if(invoker != null && invoker.InvokeRequired)
					{
						// The lock is held for the whole marshaled call, so concurrent Fire calls
						// from other threads wait for this handler to finish.
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							// The delegate is read once, so subscribers added or removed while the
							// call is in flight do not change which handlers run.
							OnSupercoreInterceptHandler d = OnSupercoreIntercept;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							// This loop polls until the control thread has run the handler,
							// calling zz.H with the lock object and 10 on each pass. The handler's
							// changes to e are visible after it ends.
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							// EndInvoke rethrows on this thread any exception the handler raised
							// on the control thread, so marshaled failures reach the catch below
							// as well.
							invoker.EndInvoke(r);
						}
					}
					else
						OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
					// The wrapper uses error code -1 and puts the event name before the handler's
					// message, for example "...SupercoreIntercept event handler: boom".
					zi ee = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is raised directly here, not through FireError, so this report is
					// not marshaled through invoker. Its code and description come from ee.p() and
					// ee.W().
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					// The wrapped error goes to obj.f whether or not an OnError handler exists.
					this.obj.f(ee);
				}
			}
		}

		/// <summary>
		/// Path, size and data source go to the handler as plain values, and nothing is copied
		/// back, so changes the handler makes to e are discarded.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterCompressFile(string path, long fileSize, int dataSource)
		{
			object lockedObj;
			if(OnAfterCompressFile != null)
			{
				ArchivewriterAfterCompressFileEventArgs e = new ArchivewriterAfterCompressFileEventArgs();
				e.Charset = this.obj.IP();
				e._Path = path;
				e._FileSize = fileSize;
				e._DataSource = dataSource;
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnAfterCompressFileHandler d = OnAfterCompressFile;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnAfterCompressFile(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the AfterCompressFile event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
			}
		}

		/// <summary>
		/// Same shape as FireAfterCompressFile: three plain inputs, no write-back, and handler
		/// failures reported to OnError and obj.f.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeCompressFile(string path, long fileSize, int dataSource)
		{
			object lockedObj;
			if(OnBeforeCompressFile != null)
			{
				ArchivewriterBeforeCompressFileEventArgs e = new ArchivewriterBeforeCompressFileEventArgs();
				e.Charset = this.obj.IP();
				e._Path = path;
				e._FileSize = fileSize;
				e._DataSource = dataSource;
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnBeforeCompressFileHandler d = OnBeforeCompressFile;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnBeforeCompressFile(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the BeforeCompressFile event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
			}
		}

		/// <summary>
		/// cancel is a one-element array used as an in/out flag. For example, cancel[0] comes in
		/// false, the handler sets e.Cancel to true, and afterwards cancel[0] is true. An empty
		/// array would throw IndexOutOfRangeException before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel)
		{
			object lockedObj;
			if(OnDecryptionPasswordNeeded != null)
			{
				ArchivewriterDecryptionPasswordNeededEventArgs e = new ArchivewriterDecryptionPasswordNeededEventArgs();
				e.Charset = this.obj.IP();
				e._PasswordTarget = passwordTarget;
				e._Cancel = cancel[0];
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnDecryptionPasswordNeededHandler d = OnDecryptionPasswordNeeded;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnDecryptionPasswordNeeded(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
				// The write-back happens after the catch, so a Cancel value set before a handler
				// threw is still returned.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// A failure inside an OnError handler is sent only to obj.f and is not raised through
		/// OnError again, so a throwing error handler cannot cause endless recursion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			object lockedObj;
			if(OnError != null)
			{
				ArchivewriterErrorEventArgs e = new ArchivewriterErrorEventArgs();
				e.Charset = this.obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnErrorHandler d = OnError;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnError(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.f(ee);
				}
			}
		}

		/// <summary>
		/// The event ID and parameter strings pass to the handler unchanged. Nothing flows back
		/// from the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			object lockedObj;
			if(OnNotification != null)
			{
				ArchivewriterNotificationEventArgs e = new ArchivewriterNotificationEventArgs();
				e.Charset = this.obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnNotificationHandler d = OnNotification;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnNotification(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
			}
		}

		/// <summary>
		/// dataSource, localPath and action are one-element in/out arrays. For example, if
		/// action[0] is 0 and the handler sets e.Action to 2 and e.LocalPath to "c:\\x.txt", the
		/// caller sees action[0] == 2 and localPath[0] == "c:\\x.txt" afterwards. Unchanged fields
		/// return their input values.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePrepareFile(string path, long fileSize, int[] dataSource, string[] localPath, int[] action)
		{
			object lockedObj;
			if(OnPrepareFile != null)
			{
				ArchivewriterPrepareFileEventArgs e = new ArchivewriterPrepareFileEventArgs();
				e.Charset = this.obj.IP();
				e._Path = path;
				e._FileSize = fileSize;
				e._DataSource = dataSource[0];
				e._LocalPath = localPath[0];
				e._Action = action[0];
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnPrepareFileHandler d = OnPrepareFile;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnPrepareFile(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the PrepareFile event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
				// These write-backs run even when the handler threw, so values set before the
				// exception are kept.
				dataSource[0] = e._DataSource;
				localPath[0] = e._LocalPath;
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// The four counters are copied in as they are. Only cancel is returned, for example
		/// cancel[0] = true when the handler sets e.Cancel to stop the work.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel)
		{
			object lockedObj;
			if(OnProgress != null)
			{
				ArchivewriterProgressEventArgs e = new ArchivewriterProgressEventArgs();
				e.Charset = this.obj.IP();
				e._Processed = processed;
				e._Total = total;
				e._OverallProcessed = overallProcessed;
				e._OverallTotal = overallTotal;
				e._Cancel = cancel[0];
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnProgressHandler d = OnProgress;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnProgress(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
				// This write-back runs after any exception is reported, the same way as in
				// FireDecryptionPasswordNeeded.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>
		/// The hash array reference is stored in the args as is, so the handler sees the caller's
		/// array and not a copy made here. certFound is a plain input, and nothing is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientFound(byte[] publicKeyHash, bool certFound)
		{
			object lockedObj;
			if(OnRecipientFound != null)
			{
				ArchivewriterRecipientFoundEventArgs e = new ArchivewriterRecipientFoundEventArgs();
				e.Charset = this.obj.IP();
				e._PublicKeyHash = publicKeyHash;
				e._CertFound = certFound;
				try
				{
					if(invoker != null && invoker.InvokeRequired)
					{
						lock(lockedObj = this.syncObj)
						{
							Control i = invoker;
							OnRecipientFoundHandler d = OnRecipientFound;
							IAsyncResult r = i.BeginInvoke(d, new object[]{this, e});
							while (!r.IsCompleted)
							{
								zz.H((object)this.syncObj, 10);
							}
							invoker.EndInvoke(r);
						}
					}
					else
						OnRecipientFound(this, e);
				}
				catch (Exception ex)
				{
					zi ee = new zi(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
					if(OnError != null)
					{
						ArchivewriterErrorEventArgs args = new ArchivewriterErrorEventArgs();
						args._ErrorCode = ee.p();
						args._Description = ee.W();
						OnError(this, args);
					}
					this.obj.f(ee);
				}
			}
		}
		#endregion

		/// <summary>
		/// Each read wraps obj.su() in a new CertificateList, so two reads give different wrapper
		/// objects over whatever obj returns. A null from obj gives null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ArchiveWriter")]
		[Description("A collection of decryption certificates.")]
		public CertificateList DecryptionCertificates
		{
			get
			{
				try
				{
					QnT res = this.obj.su();
					return res != null ? new CertificateList(res, false, 0) : null;
				}
				catch (zi ex)
				{
					// Errors here become SecureBlackboxException, whereas most other members use
					// SecureBlackboxArchivewriterException.
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					// The list's underlying object, cast to QnT, is handed to obj.YB. Assigning
					// null passes null through.
					this.obj.YB( value != null ? (QnT)value.GetUnderlyingObject() : null );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Browsable(false)]
		[Category("ArchiveWriter")]
		[Description("The encryption certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate EncryptionCertificate
		{
			// Wraps obj.C() in a new Certificate on each read. The setter hands obj.Ys the
			// Unwrap() result, or null.
			get
			{
				try
				{
					Qnc res = this.obj.C();
					return res != null ? new Certificate(res) : null;
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Ys( value != null ? value.Unwrap() : null );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		/// <summary>
		/// The designer serializes EncryptionCertificate only when it is non-null. The check reads
		/// the property, so an engine error here surfaces as an exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEncryptionCertificate()
		{
			return (this.EncryptionCertificate != null); 
		}

		[Browsable(false)]
		[Category("ArchiveWriter")]
		[Description("Lists the contents of the archive.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ArchivedFileList Files
		{
			// The property is read-only. Each read wraps obj.sI() in a new ArchivedFileList, or
			// returns null when obj gives null.
			get
			{
				try
				{
					Qfp res = this.obj.sI();
					return res != null ? new ArchivedFileList(res, false, 0) : null;
				}
				catch (zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Browsable(false)]
		[Category("ArchiveWriter")]
		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate SigningCertificate
		{
			// The same wrapping as EncryptionCertificate, using obj.d() to read and obj.YA to
			// write.
			get
			{
				try
				{
					Qnc res = this.obj.d();
					return res != null ? new Certificate(res) : null;
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.YA( value != null ? value.Unwrap() : null );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{
			// Lets the designer skip SigningCertificate when no certificate is set.
			return (this.SigningCertificate != null); 
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("ArchiveWriter")]
		[Description("The signing certificate chain.")]
		public CertificateList SigningChain
		{
			// The same wrapping as DecryptionCertificates, using obj.a() to read and obj.Yp to
			// write.
			get
			{
				try
				{
					QnT res = this.obj.a();
					return res != null ? new CertificateList(res, false, 0) : null;
				}
				catch (zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Yp( value != null ? (QnT)value.GetUnderlyingObject() : null );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		[Category("ArchiveWriter")]
		[Description("The type of the archive.")]
		[DefaultValue(ArchivewriterArchiveTypes.aftUnknown)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[ReadOnly(true)]
		public ArchivewriterArchiveTypes ArchiveType
		{
			get
			{
				try
				{
					// The integer from obj.t() is cast to the enum without a range check, so a
					// value with no named member still comes back as an enum value.
					return (ArchivewriterArchiveTypes)this.obj.t();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Browsable(true)]
		[Category("ArchiveWriter")]
		[Description("Specifies the compression algorithm to use when forming the ZIP archive.")]
		[DefaultValue(8)]
		public int CompressionAlgorithm
		{
			get
			{
				try
				{
					// The default of 8 matches the constructor's Ye(8). The setter passes any int
					// to obj.Ye without checking it.
					return this.obj.sJ();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Ye( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("The compression level to apply to the archived data.")]
		[Category("ArchiveWriter")]
		[Browsable(true)]
		[DefaultValue(6)]
		public int CompressionLevel
		{
			get
			{
				try
				{
					// The default of 6 matches the constructor's U(6). This U takes one argument,
					// unlike the two-argument U that Open calls.
					return this.obj.Q();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.U( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Browsable(true)]
		[Category("ArchiveWriter")]
		[Description("The decryption password.")]
		[DefaultValue("")]
		public string DecryptionPassword
		{
			get
			{
				try
				{
					// The getter reads obj.Z(), and the setter passes the string to obj.Yx, which
					// the constructor seeded with "".
					return this.obj.Z();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Yx( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("Specifies the encryption algorithm to apply to the archive.")]
		[Category("ArchiveWriter")]
		[DefaultValue("")]
		[Browsable(true)]
		public string EncryptionAlgorithm
		{
			get
			{
				try
				{
					// The getter reads obj.O(), and the setter writes through obj.Yq. The default
					// is "".
					return this.obj.O();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Yq( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("The length of the encryption key.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[Category("ArchiveWriter")]
		public int EncryptionKeyLength
		{
			get
			{
				try
				{
					// A value of 0, the default seeded through YH(0), is passed on like any other
					// value. Its meaning is up to obj.
					return this.obj.sy();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.YH( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("Specifies the archive encryption password.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("ArchiveWriter")]
		public string EncryptionPassword
		{
			get
			{
				try
				{
					return this.obj.n();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.YY( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("The type of encryption to apply to the archive.")]
		[DefaultValue(ArchivewriterEncryptionTypes.aetDefault)]
		[Category("ArchiveWriter")]
		[Browsable(true)]
		public ArchivewriterEncryptionTypes EncryptionType
		{
			get
			{
				try
				{
					// The getter casts obj.f() to the enum, and the setter sends the enum's int
					// value to obj.C. The default aetDefault corresponds to the constructor's
					// C(0).
					return (ArchivewriterEncryptionTypes)this.obj.f();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.C( (int)value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Description("The contents of the file being added to the archive.")]
		[Browsable(false)]
		[Category("ArchiveWriter")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] FileData
		{
			get
			{
				try
				{
					return this.obj.E();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					// The setter clones the array, so later changes to the caller's array do not
					// reach obj. The getter returns what obj.E() gives.
					this.obj.YL( value != null ? (byte[])value.Clone() : null );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The contents of the file being added to the archive, in a stream.")]
		[Browsable(false)]
		[Category("ArchiveWriter")]
		[DefaultValue(null)]
		public Stream FileStream
		{
			get
			{
				try
				{
					// The stream object passes through the getter and setter unchanged, and null
					// is passed through as well.
					return this.obj.R();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.Yo( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Category("ArchiveWriter")]
		public bool FIPSMode
		{
			get
			{
				try
				{
					// The getter reads through the zp cast, while the setter calls the bool
					// overload of d on obj directly.
					return ((zp)this.obj).d();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
			set
			{
				try
				{
					this.obj.d( value );
				}
				catch(zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Category("ArchiveWriter")]
		[DefaultValue(false)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Indicates whether the archive object represents a new (rather than opened) archive.")]
		public bool NewArchive
		{
			get
			{
				try
				{
					// A read-only flag taken from obj.ss().
					return this.obj.ss();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		[Category("ArchiveWriter")]
		[ReadOnly(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Description("Indicates whether component is currently in edit mode.")]
		public bool Opened
		{
			get
			{
				try
				{
					// A read-only flag taken from obj.sl().
					return this.obj.sl();
				}
				catch (zi ex)
				{
					throw new SecureBlackboxArchivewriterException(ex);
				}
			}
		}

		/// <summary>
		/// Every method from here on first runs the deferred key check. rtk_pass is set only after
		/// f.L returns, so if f.L throws, the flag stays false and the next call retries. The int
		/// result of obj.YN is returned unchanged.
		/// </summary>
		public int AddEmptyDir(string path)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				return this.obj.YN(path);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards both paths to obj.E and returns its int result. A zi error becomes
		/// SecureBlackboxArchivewriterException.
		/// </summary>
		public int AddFile(string path, string localPath)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				return this.obj.E(path, localPath);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards the folder, local path and recursive flag to obj.J. There is no return value.
		/// </summary>
		public void AddFiles(string folder, string localPath, bool recursive)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.J(folder, localPath, recursive);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Returns the int that obj.Yv gives for the path.
		/// </summary>
		public int AddVirtual(string path)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				return this.obj.Yv(path);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards to obj.st after the key check.
		/// </summary>
		public void Close()
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.st();
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// The key check runs even for the "NodeID" shortcut. Any other string goes to obj through
		/// the zp cast.
		/// </summary>
		public string Config(string configurationString)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			// The comparison is exact and case-sensitive. Only "NodeID" returns sbx220w.r.A() and
			// bypasses obj, so "nodeid" is sent to obj like any other setting.
			if(configurationString == "NodeID")
			{
				return sbx220w.r.A();
			}
			try
			{
				return ((zp)this.obj).S(configurationString);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Takes a plain int and not the ArchivewriterArchiveTypes enum, so callers cast the enum
		/// themselves. The value goes to obj.YD.
		/// </summary>
		public void CreateNew(int archiveType)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.YD(archiveType);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Both strings pass to obj.kA, and its string result is returned unchanged.
		/// </summary>
		public string DoAction( string actionID,  string actionParams)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				return this.obj.kA(actionID, actionParams);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Calls the two-argument U on obj, which is a different overload from the CompressionLevel
		/// setter.
		/// </summary>
		public void Open(int archiveType, string archiveName)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.U(archiveType, archiveName);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// The byte array is handed to obj.W without being cloned, unlike the FileData setter.
		/// </summary>
		public void OpenBytes(int archiveType, byte[] archiveBytes)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.W(archiveType, archiveBytes);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Passes the caller's stream to obj.l along with the archive type.
		/// </summary>
		public void OpenStream(int archiveType, Stream archiveStream)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.l(archiveType, archiveStream);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards the path to obj.Yt. A zi error becomes SecureBlackboxArchivewriterException.
		/// </summary>
		public void Remove(string path)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.Yt(path);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards the target name to obj.Ym.
		/// </summary>
		public void Save(string archiveName)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.Ym(archiveName);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Returns the array from obj.sP() as it is.
		/// </summary>
		public byte[] SaveBytes()
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				return this.obj.sP();
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Passes the caller's stream to obj.YR.
		/// </summary>
		public void SaveStream(Stream archiveStream)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.YR(archiveStream);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards both paths to obj.i.
		/// </summary>
		public void UpdateFile(string path, string localPath)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.i(path, localPath);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// All five arguments go to obj.G in the same order.
		/// </summary>
		public void UpdateFiles(string folder, string localPath, bool addMissingFiles, bool removeMissingFiles, bool recursive)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.G(folder, localPath, addMissingFiles, removeMissingFiles, recursive);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}

		/// <summary>
		/// Forwards the path to obj.YG after the key check.
		/// </summary>
		public void UpdateVirtual(string path)
		{
			if(!this.rtk_pass)
			{
				f.L(821, typeof(Archivewriter), this.rtk);
				this.rtk_pass = true;
			}
			try
			{
				this.obj.YG(path);
			}
			catch(zi ex)
			{
				throw new SecureBlackboxArchivewriterException(ex);
			}
		}
		#endregion

	}
}
