/*
 * Wraps an inner archive-reading object, `obj`, in a designer-friendly component that opens an
 * archive from a path, byte array or stream, lists its files, and extracts one file or all of
 * them. It also exposes decryption settings, certificate lists and signature results. The
 * constructor builds `obj`, handing it this component and a shared lock, and then settles
 * licensing on one of three paths. Every public operation first runs a one-time `rtk_pass` gate
 * and then delegates to `obj`, turning a `zi` into a public exception type. The public but
 * editor-hidden `Fire*` methods build event arguments and call subscribers, either directly or
 * marshalled through `InvokeThrough`, and route handler exceptions to `OnError` and `obj.f`.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Principal;
using System;
using System.IO;
using sbx220w;
using System.Drawing.Design;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox {
	/// <summary>The ArchiveReader component can extract files out of ZIP and TAR archives.</summary>
	[LicenseProvider(typeof(ArchivereaderExtraValues))]
	[DefaultEvent("OnSignatureFound")]
	public class Archivereader : System.ComponentModel.Component, Qfb, za {
		
		/// <summary>
		/// Inner object that every property and operation delegates to; built in the constructor
		/// with this component and `syncObj`, and disposed in `MyDispose`.
		/// </summary>
		private QfL obj;
		/// <summary>
		/// Lock created once per instance and shared with `obj`; the `Fire*` methods hold it while
		/// waiting for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Becomes true in the constructor on the `Qyy.H()` path or when a key is supplied;
		/// otherwise the first public operation calls `f.L` and sets it, so that call happens at
		/// most once per instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Same key object must be passed to both `LockContext` and `UnlockContext`, because
		/// `LicenseManager` only unlocks with the object that locked it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Runtime key; stays null unless passed to the constructor, assigned through
		/// `RuntimeLicense`, or filled lazily by the `RuntimeLicense` getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by `LicenseManager.Validate` on the ordinary path; kept only so
		/// `MyDispose` can release it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Static context consulted first by `GetHttpContext`; when it is null, the fallback method
		/// is used instead.
		/// </summary>
		private static object httpCtx = null;

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns `httpCtx` when set, else the fallback; any exception is swallowed and turned
		/// into null, so the constructor's branch test cannot throw from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch { return null; }
		}

		/// <summary>
		/// The three short constructors all funnel into the two-argument one; a null container
		/// leaves the component unsited, and a null key sends licensing to the `LicenseManager`
		/// paths.
		/// </summary>
		public Archivereader() : this(null, null) {}
		public Archivereader(string rtk) : this(null, rtk) {}
		public Archivereader(IContainer container) : this(container, null) {}

		public Archivereader(IContainer container, string rtk) {
			if (container != null) {
				// Adding to the container means disposing the container later calls `Dispose`, and
				// so `MyDispose`, on this component.
				container.Add(this);
			}

			c.L();
			try {
				syncObj = new object();
				// `obj` receives this instance and the shared lock, so it needs the component
				// itself at construction.
				obj = new QfL(this, syncObj);
				// `DecryptionPassword`'s setter also calls `obj.a`, so this starts the password at
				// the empty string its `DefaultValue` declares.
				obj.a("");
				// `FIPSMode`'s setter also calls `obj.d` with a bool, so this starts it at false,
				// matching its `DefaultValue`; a `zi` thrown anywhere in this block is swallowed,
				// and `MyDispose` checks `obj` for null.
				obj.d(false);
			} catch (zi) {
			}

			// Licensing takes exactly one of three paths: `Qyy.H()` true ends the gate at once; a
			// supplied key is stored, passed to `f.L` with 822 and this type, and handed to `c.A`;
			// otherwise `LicenseManager` is used.
			if (Qyy.H()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
				c.A(rtk);
			} else {
				// Runtime use with a non-null context swaps in an `O` license context temporarily;
				// any validation exception here is ignored and the result is not kept in `lob`.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					bool lockTaken = false;
	    		    try {
	    		    	// `Enter` with `ref lockTaken` lets the outer finally release the monitor
	    		    	// only if it was really acquired.
	    		    	System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
		        		// The original context is saved before swapping, so the inner finally
		        		// restores it even when `Validate` throws.
		        		LicenseContext originalContext = LicenseManager.CurrentContext;
	    		        try {
			            	LicenseManager.CurrentContext = new O();
	    		            // Locking the context keeps other code from replacing `CurrentContext`
	    		            // while the temporary `O` context is in place; unlocking happens
	    		            // before the restore so the restore is allowed.
	    		            LicenseManager.LockContext(licenseManagerLock);
	    		            LicenseManager.Validate(typeof(Archivereader), this);
	    		        } catch (System.Exception) { } finally {
	    		            LicenseManager.UnlockContext(licenseManagerLock);
			            	LicenseManager.CurrentContext = originalContext;
	    		        }
	    		    } finally {
	    		        if (lockTaken) {
	    		            System.Threading.Monitor.Exit(typeof(LicenseManager));
	    		        }
	    		    }
				} else {
					// `LicenseManager.Validate` throws a `LicenseException` when no valid license
					// is found, so construction fails on this path rather than continuing
					// unlicensed.
					lob = LicenseManager.Validate(typeof(Archivereader), this);
				}
			}
		}

		/// <summary>
		/// Releases `lob` first and nulls it, so a repeated call does not dispose it twice, then
		/// disposes `obj` if construction created it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		[Browsable(false)]
		[DefaultValue("")]
		[Category("ArchiveReader")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns a cached non-empty key; otherwise asks `f.S` (822, this type), ignores any
			// failure, passes a non-empty result to `c.A`, and maps null to "". Example: rtk null
			// and `f.S` throws → "".
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				
				try {
					// `i` is passed by reference to `f.S`; its value afterwards is not used.
					int i = 0;
					rtk = f.S(822, typeof(Archivereader), ref i);
				} catch (System.Exception) {
				}
				
				if (!string.IsNullOrEmpty(rtk)) {
					c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
			// "-" clears the key and passes "" to `c.A`; null or "" is ignored and leaves the
			// previous key in place; any other value is stored and passed to `c.A`.
			set {
				if (value == "-") {
					rtk = null;
					c.A("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					c.A(rtk);
				}
			}
		}

		/// <summary>
		/// `MyDispose` runs inside try so `base.Dispose` still runs when disposing `obj` throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>Information about the component. Click to visit the product web page.</summary>
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutArchivereaderTypeEditor), typeof(UITypeEditor))]
		public string About {
			// Fixed text; the setter below discards assignments, so reads never change.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

		/// <summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Each event has its own delegate type taking (sender, args); every `Fire*` method passes
		/// this component as sender.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, ArchivereaderSupercoreInterceptEventArgs e);

		/// <summary>Marks the completion of extraction of an archived file.</summary>
		[Description("Marks the completion of extraction of an archived file.")]
		public event OnAfterExtractFileHandler OnAfterExtractFile;
		public delegate void OnAfterExtractFileHandler(object sender, ArchivereaderAfterExtractFileEventArgs e);

		/// <summary>Marks the start of extraction of an archived file.</summary>
		[Description("Marks the start of extraction of an archived file.")]
		public event OnBeforeExtractFileHandler OnBeforeExtractFile;
		public delegate void OnBeforeExtractFileHandler(object sender, ArchivereaderBeforeExtractFileEventArgs e);

		/// <summary>Requests a decryption password, when needed.</summary>
		[Description("Requests a decryption password, when needed.")]
		public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;
		public delegate void OnDecryptionPasswordNeededHandler(object sender, ArchivereaderDecryptionPasswordNeededEventArgs e);

		/// <summary>Reports information about errors during archive processing.</summary>
		[Description("Reports information about errors during archive processing.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, ArchivereaderErrorEventArgs e);

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		public delegate void OnNotificationHandler(object sender, ArchivereaderNotificationEventArgs e);

		/// <summary>Reports the progress of data extraction.</summary>
		[Description("Reports the progress of data extraction.")]
		public event OnProgressHandler OnProgress;
		public delegate void OnProgressHandler(object sender, ArchivereaderProgressEventArgs e);

		/// <summary>Informs the application that an archive is encrypted with a digital certificate.</summary>
		[Description("Informs the application that an archive is encrypted with a digital certificate.")]
		public event OnRecipientFoundHandler OnRecipientFound;
		public delegate void OnRecipientFoundHandler(object sender, ArchivereaderRecipientFoundEventArgs e);

		/// <summary>Signifies the start of signature validation.</summary>
		[Description("Signifies the start of signature validation.")]
		public event OnSignatureFoundHandler OnSignatureFound;
		public delegate void OnSignatureFoundHandler(object sender, ArchivereaderSignatureFoundEventArgs e);

		/// <summary>
		/// When set and `InvokeRequired` is true on the calling thread, `Fire*` methods marshal
		/// handlers onto the control's thread; when null, handlers run on the caller's thread.
		/// </summary>
		Control invoker = null;
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue((string)null)]
		[Browsable(true)]
		public Control InvokeThrough { get { return invoker;} set { invoker = value; } }

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Get and set both go straight to `obj` through the `zp` interface; this component
			// stores nothing for it.
			get { return ((zp) obj).O(); }
			set { ((zp) obj).a(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept != null) {
				ArchivereaderSupercoreInterceptEventArgs e = new ArchivereaderSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnSupercoreIntercept(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAfterExtractFile(string path, long fileSize, int dataSource) {
			if (OnAfterExtractFile != null) {
				ArchivereaderAfterExtractFileEventArgs e = new ArchivereaderAfterExtractFileEventArgs();
				e.Charset = obj.IP();
				e._Path = path;
				e._FileSize = fileSize;
				e._DataSource = dataSource;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnAfterExtractFile, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnAfterExtractFile(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the AfterExtractFile event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeExtractFile(string path, long fileSize, int[] dataSource, string[] extractionPath, bool[] skip) {
			if (OnBeforeExtractFile != null) {
				ArchivereaderBeforeExtractFileEventArgs e = new ArchivereaderBeforeExtractFileEventArgs();
				e.Charset = obj.IP();
				e._Path = path;
				e._FileSize = fileSize;
				e._DataSource = dataSource[0];
				e._ExtractionPath = extractionPath[0];
				e._Skip = skip[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnBeforeExtractFile, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10); {
								invoker.EndInvoke(ar);
							}
						}
					} else { OnBeforeExtractFile(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the BeforeExtractFile event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
				// Copy-back sits after the try/catch, so values set before a handler threw are
				// still returned to the caller.
				dataSource[0] = e._DataSource;
				extractionPath[0] = e._ExtractionPath;
				skip[0] = e._Skip;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDecryptionPasswordNeeded(string passwordTarget, bool[] cancel) {
			if (OnDecryptionPasswordNeeded != null) {
				ArchivereaderDecryptionPasswordNeededEventArgs e = new ArchivereaderDecryptionPasswordNeededEventArgs();
				e.Charset = obj.IP();
				e._PasswordTarget = passwordTarget;
				e._Cancel = cancel[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnDecryptionPasswordNeeded, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10); {
								invoker.EndInvoke(ar);
							}
						}
					} else { OnDecryptionPasswordNeeded(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
				cancel[0] = e._Cancel;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				ArchivereaderErrorEventArgs e = new ArchivereaderErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnError(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
					obj.f(e2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				ArchivereaderNotificationEventArgs e = new ArchivereaderNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnNotification(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the Notification event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel) {
			if (OnProgress != null) {
				ArchivereaderProgressEventArgs e = new ArchivereaderProgressEventArgs();
				e.Charset = obj.IP();
				e._Processed = processed;
				e._Total = total;
				e._OverallProcessed = overallProcessed;
				e._OverallTotal = overallTotal;
				e._Cancel = cancel[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnProgress, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10); {
								invoker.EndInvoke(ar);
							}
						}
					} else { OnProgress(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the Progress event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
				cancel[0] = e._Cancel;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRecipientFound(byte[] recipientHash, bool certFound) {
			if (OnRecipientFound != null) {
				ArchivereaderRecipientFoundEventArgs e = new ArchivereaderRecipientFoundEventArgs();
				e.Charset = obj.IP();
				e._RecipientHash = recipientHash;
				e._CertFound = certFound;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnRecipientFound, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnRecipientFound(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the RecipientFound event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (OnSignatureFound != null) {
				ArchivereaderSignatureFoundEventArgs e = new ArchivereaderSignatureFoundEventArgs();
				e.Charset = obj.IP();
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSignatureFound, new object[] { this, e });
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else { OnSignatureFound(this, e); }
				} catch (System.Exception e1) {
					zi e2 = new zi(e1, -1, "An unhandled error occurred in the SignatureFound event handler: " + e1.Message);
					if (OnError != null) {
						ArchivereaderErrorEventArgs ev = new ArchivereaderErrorEventArgs();
						ev._ErrorCode = e2.p();
						ev._Description = e2.W();
						OnError(this, ev);
					}
					obj.f(e2);
				}
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}

		/// <summary>A collection of decryption certificates.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("A collection of decryption certificates.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList DecryptionCertificates {
			// Each read wraps `obj.g()` in a new `CertificateList`, so two reads give distinct
			// wrappers; a null underlying list yields null. Failures surface as
			// `SecureBlackboxException`, not the archive-specific type.
			get {
				try {
					QnT c = obj.g();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// Passes the wrapper's underlying list, or null, to `obj.H`.
					obj.H((value != null) ? (QnT)value.GetUnderlyingObject() : null);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Lists all files contained in the archive.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("Lists all files contained in the archive.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ArchivedFileList Files {
			// Read-only; each read builds a new `ArchivedFileList` around `obj.J()`, or returns
			// null when there is none.
			get {
				try {
					Qfp c = obj.J();
					return (c != null) ? new ArchivedFileList(c, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>A collection of certificates to be used for signature validation.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("A collection of certificates to be used for signature validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				try {
					// Note that `obj.H()` without arguments is the getter here, while
					// `obj.H(value)` is the `DecryptionCertificates` setter.
					QnT c = obj.H();
					return (c != null) ? new CertificateList(c, false, 0) : null;
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
			set {
				try {
					// Setting uses `obj.p`, a different member from the `HashAlgorithm` getter's
					// `obj.p()`, which takes no argument.
					obj.p((value != null) ? (QnT)value.GetUnderlyingObject() : null);
				} catch (zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>The certificate of the signature creator.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("The certificate of the signature creator.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public Certificate SigningCertificate {
			// Each read builds a new `Certificate` around `obj.l()`, or returns null when there is
			// no signer.
			get {
				try {
					Qnc c = obj.l();
					return (c == null) ? null : new Certificate(c);
				} catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>
		/// The designer calls `ShouldSerialize&lt;Name&gt;` methods; returning false keeps this
		/// read-only value out of generated code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return false; }

		/// <summary>The type of the archive file.</summary>
		[Browsable(true)]
		[Category("ArchiveReader")]
		[Description("The type of the archive file.")]
		[DefaultValue(ArchivereaderArchiveTypes.aftUnknown)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public ArchivereaderArchiveTypes ArchiveType {
			get {
				try {
					// A C# enum cast does not validate, so an integer outside the declared members
					// passes through unchanged.
					return (ArchivereaderArchiveTypes) (obj.V());
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>The decryption password.</summary>
		[Browsable(true)]
		[Category("ArchiveReader")]
		[Description("The decryption password.")]
		[DefaultValue("")]
		public string DecryptionPassword {
			get {
				try {
					return obj.S();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>The contents of the last extracted file.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("The contents of the last extracted file.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] FileData {
			get {
				try {
					// Returns what `obj.K()` returns, with no copy made here.
					return obj.K();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
			set {
				try {
					// The array is cloned before storing, so later edits to the caller's array do
					// not reach `obj`; null passes through as null.
					obj.J((value != null) ? (byte[]) value.Clone() : null);
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>The stream to extract the compressed file contents to.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("The stream to extract the compressed file contents to.")]
		[DefaultValue((object)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream FileStream {
			get {
				try {
					// The stream is passed to and from `obj` as is; this component neither copies
					// nor closes it.
					return obj.Y();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
			set {
				try {
					obj.K(value);
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>Reserved.</summary>
		[Browsable(true)]
		[Category("ArchiveReader")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		public bool FIPSMode {
			get {
				try {
					return obj.d();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
			set {
				try {
					obj.d(value);
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>Returns the hash algorithm that was used to generate the signature.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("Returns the hash algorithm that was used to generate the signature.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public string HashAlgorithm {
			get {
				try {
					return obj.p();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>Indicates if the component is in the open state.</summary>
		[Browsable(true)]
		[Category("ArchiveReader")]
		[Description("Indicates if the component is in the open state.")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Opened {
			get {
				try {
					return obj.R();
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>The signature validation result.</summary>
		[Browsable(false)]
		[Category("ArchiveReader")]
		[Description("The signature validation result.")]
		[DefaultValue(ArchivereaderSignatureValidationResults.svtValid)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public ArchivereaderSignatureValidationResults SignatureValidationResult {
			get {
				try {
					// Same unchecked integer-to-enum cast as `ArchiveType`.
					return (ArchivereaderSignatureValidationResults) (obj.E());
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		/// <summary>
		/// The one-time gate used by every operation below: if `rtk_pass` is still false, `f.L`
		/// runs once with 822, this type and `rtk`, which may be null, and later calls skip it.
		/// </summary>
		public void Close() {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				obj.O();
			} catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		public string Config(string configurationString) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			// "NodeID" is matched exactly and case-sensitively and answered by `r.A()` without
			// touching `obj`; every other string goes to `obj` through `zp`.
			if (configurationString == "NodeID") {
				return r.A();
			} else {
				try {
					return ((zp) obj).S(configurationString);
				}
				catch (zi e) {
					throw new SecureBlackboxArchivereaderException(e);
				}
			}
		}

		public string DoAction(string actionID, string actionParams) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				// Both strings go to `obj.kA` unchanged and its result is returned as is.
				return obj.kA(actionID, actionParams);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		public void Extract(string path, string localPath, bool preserveFullPath) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				// Three-argument `obj.O` overload, distinct from `Close`'s parameterless
				// `obj.O()`.
				obj.O(path, localPath, preserveFullPath);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		public void ExtractAll(string outputPath, bool overwriteExisting) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				// Extracts every entry under `outputPath`, passing `overwriteExisting` through to
				// `obj.Q`.
				obj.Q(outputPath, overwriteExisting);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		/// <summary>
		/// `archiveType` is a plain int, so no range check happens here before it reaches `obj`.
		/// </summary>
		public void Open(int archiveType, string archivePath) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				obj.d(archiveType, archivePath);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		public void OpenBytes(int archiveType, byte[] archiveBytes) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				// The byte array is passed without cloning, unlike the `FileData` setter.
				obj.g(archiveType, archiveBytes);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}

		public void OpenStream(int archiveType, System.IO.Stream archiveStream) {
			// open runtime lic
			if (!rtk_pass) {
				f.L(822, typeof(Archivereader), rtk);
				rtk_pass = true;
			}
			try {
				// The stream reference goes straight to `obj.S`; ownership stays with the caller.
				obj.S(archiveType, archiveStream);
			}
			catch (zi e) {
				throw new SecureBlackboxArchivereaderException(e);
			}
		}
	}
}
