/*
 * Wraps a CoreASiCVerifier object as a .NET component that a designer can host. The constructor
 * creates the core object, gives it its starting settings and then settles licensing. After that,
 * every property and method passes through to the core, and CoreException is turned into the
 * public exception types. The Fire methods serve the event interfaces the class implements: each
 * builds an args object, runs the matching event (on the InvokeThrough control's thread when
 * required), sends handler exceptions to OnError and ReportError, and copies changed values back
 * into single-element arrays. Public methods run the license check once, guarded by rtk_pass,
 * before passing the call on.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.IO;
using sbx220w;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// DefaultEvent names OnTLSShutdown as the event a designer opens by default. The
    /// LicenseProvider attribute is how LicenseManager.Validate, called in the constructor, finds
    /// AsicverifierExtraValues for this type.
    /// </summary>
    [DefaultEvent("OnTLSShutdown")]
    [LicenseProvider(typeof(AsicverifierExtraValues))]
    public class Asicverifier : System.ComponentModel.Component, IDisposable, IASiCVerifierEvents, IArchiveEvents, IChainValidationEvents, ITLSEvents, IComponentEvents {
        /// <summary>
        /// Token passed to both LicenseManager.LockContext and UnlockContext, which must receive
        /// the same object. Being static, it is shared by every instance.
        /// </summary>
        static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Core object that all properties, methods and event data pass through. It is created once
		/// in the constructor and stays null if the CoreASiCVerifier constructor throws a
		/// CoreException, which is why MyDispose tests it.
		/// </summary>
		private CoreASiCVerifier obj;
		/// <summary>
		/// Lock object handed to the core at construction. The Fire methods hold it while they wait
		/// for a handler marshaled to another thread.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain design-time path. It stays null
		/// on the runtime-licensed, runtime-key and HTTP-context paths, and MyDispose releases it.
		/// </summary>
		private License lob;
  		/// <summary>
  		/// Static, so shared by all instances; while null, GetHttpContext falls back to
  		/// GetHttpContextBase.
  		/// </summary>
  		static object httpCtx = null;
#pragma warning disable CS0169
		/// <summary>
		/// Returns null as shown. With httpCtx also null, GetHttpContext yields null and the
		/// constructor takes the plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception raised while reading the context becomes null, so the constructor treats
		/// it the same as having no context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx == null ? GetHttpContextBase() : httpCtx;
			} catch {
				return null;
			}
		}
#pragma warning restore
        
        #region Constructors
        
        /// <summary>
        /// No container and no runtime key, so licensing is settled by the runtime-licensed check
        /// or by LicenseManager.
        /// </summary>
        public Asicverifier() : this((IContainer)null, null) { }
        
        /// <summary>
        /// A non-null key makes the constructor check it with LicenseCheck.Check and return before
        /// LicenseManager is consulted.
        /// </summary>
        public Asicverifier(string rtk) : this((IContainer)null, rtk) { }
        
        /// <summary>
        /// Used by the designer. The container takes ownership and disposes the component along
        /// with its other members.
        /// </summary>
        public Asicverifier(IContainer container) : this(container, null) { }
        
        /// <summary>
        /// The core object is built and given its defaults before any license work. Because of this
        /// order, the early return on the runtime-key path still leaves a configured object.
        /// </summary>
        public Asicverifier(IContainer container, string rtk) {
            // A non-null container marks hosting by a designer or another container. Adding the
            // component there lets that container dispose it.
            Boolean isInDesignMode = container != null;
            
            if (isInDesignMode) {
                container.Add(this);
            }
            // Sets up shared license state before SetRuntimeKey below stores a key into it.
            LicenseState.Init();
            
            // A CoreException from the core constructor or from any setter is not rethrown. The
            // defaults after the failing setter are skipped, and construction carries on to
            // licensing.
            try {
				syncObj = new Object();
                obj = new CoreASiCVerifier(this, syncObj);
                // Where the public properties carry readable DefaultValue attributes, these values
                // match them, for example AutoValidateSignatures true, FIPSMode false and an empty
                // InputFile.
                obj.SetAutoValidateSignatures(true); // AutoValidateSignatures
                obj.SetExtractionMode(0); // ExtractionMode
                obj.SetFIPSMode(false); // FIPSMode
                obj.SetIgnoreChainValidationErrors(false); // IgnoreChainValidationErrors
                obj.SetInputFile(""); // InputFile
                obj.SetOfflineMode(false); // OfflineMode
                obj.SetOutputFile(""); // OutputFile
                obj.SetOutputPath(""); // OutputPath
                obj.SetProfile(""); // Profile
                obj.SetRevocationCheck(1); // RevocationCheck
                obj.SetValidationMoment(""); // ValidationMoment
            } catch (CoreException) {
            }
            
            // When runtime licensing is already in force, setting rtk_pass here means the public
            // methods never run their own check.
            bool runtimeLicensed = LicenseInfo.IsRuntimeLicensed();
            if (runtimeLicensed) {
                rtk_pass = true; 
            } else {
                // An explicit key is checked first. If LicenseCheck.Check throws, the exception
                // leaves the constructor and rtk_pass stays false.
                if (rtk != null) {
                    this.rtk = rtk;
                    LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                    rtk_pass = true;
                    // The key is published to LicenseState only after the check has returned
                    // normally.
                    LicenseState.SetRuntimeKey(rtk);
                    // Returning here skips LicenseManager completely, so lob stays null on this
                    // path.
                    return;
                }
                
                // Taken only when an HTTP context is found and LicenseManager reports runtime
                // usage. Validation then runs under a temporary AspDesignModeContext, and any
                // exception it raises is ignored.
                if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// ASP.NET design mode detection
					lock (typeof(LicenseManager)) {
						// Saves the current context so the finally block can put it back. The
						// outer lock on typeof(LicenseManager) stops other code that locks the
						// same object from swapping contexts during this sequence.
						LicenseContext current = LicenseManager.CurrentContext;
						try {
							// The substitute context must be set before LockContext, because
							// LicenseManager refuses to change CurrentContext while the context is
							// locked.
							LicenseManager.CurrentContext = new AspDesignModeContext();
							LicenseManager.LockContext(licenseManagerLock);
							// The License this call returns is not kept, so lob stays null on this
							// path.
							LicenseManager.Validate(typeof(Asicverifier), this);
						} catch(Exception) {
						} finally {
							// Unlocking has to come before the original context is restored, again
							// because CurrentContext cannot be set while locked. Both steps sit in
							// finally so they run even when Validate throws.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = current;
						}
					}
				} else {
					// Validate throws LicenseException when no license can be granted, and that
					// exception leaves the constructor. Otherwise the returned License is kept so
					// MyDispose can release it.
					lob = LicenseManager.Validate(typeof(Asicverifier), this);
				}
            }
        }

        #endregion
        /// <summary>
        /// Releases the license first, then the core object. lob is nulled so a repeated call skips
        /// it, while obj is disposed on every call in which it is non-null.
        /// </summary>
        private void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null)
                obj.Dispose();
        }

        /// <summary>
        /// Holds the runtime key passed to the constructor, set through RuntimeLicense or read by
        /// its getter. The same field is handed to every LicenseCheck.Check in the public methods.
        /// </summary>
        string rtk;
        /// <summary>
        /// Becomes true after the first license check that returns normally, whether in the
        /// constructor or a public method; later calls then skip the check. It stays false when a
        /// check throws, so the next call checks again.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// Hidden from the property grid by Browsable(false), yet the Content visibility still lets
        /// the designer serialize it.
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.ComponentModel.Category("ASiCVerifier")]
        [System.ComponentModel.Browsable(false)]
        public string RuntimeLicense {
            get {
                // A key already held is returned at once, without reading anything or touching
                // LicenseState.
                if (rtk != null && rtk.Length > 0) return rtk;
                
                try {
                    // ReadRuntimeKey takes a ref int; the value it leaves there is not used.
                    int dummy = 0;
                    // Any exception from reading the key is swallowed, leaving rtk as it was: null
                    // or empty.
                    rtk = LicenseCheck.ReadRuntimeKey(912, typeof(Asicverifier), ref dummy);
                } catch (Exception) {
                }

                // Only a non-empty key that was just read is published; an empty result leaves
                // LicenseState as it was.
                if (!String.IsNullOrEmpty(rtk)) {
                    LicenseState.SetRuntimeKey(rtk);
                }
                // Never returns null. With no key available, the getter gives "".
                return rtk == null ? "" : rtk;
            }
            set {
                // "-" is the only value that clears the key. Setting "-" makes rtk null and gives
                // LicenseState "", so the next get tries ReadRuntimeKey again. Null and "" are
                // ignored and keep the current key.
                if (value == "-") {
                    rtk = null;
                    LicenseState.SetRuntimeKey("");
                } else if (value != null && value.Length > 0) {
                    rtk = value;
                    LicenseState.SetRuntimeKey(rtk);
                }
            }
        }
        
        /// <summary>
        /// MyDispose sits in try so that base.Dispose still runs, and removes the component from
        /// its container, even if releasing the license or the core object throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }
        #region Internal/private methods
		/// <summary>
		/// Each Fire method follows one shape. Nothing happens, and no args object is built, unless
		/// a handler is attached to the matching event; sender is always this component.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
            if (OnSupercoreIntercept != null) {
                AsicverifierSupercoreInterceptEventArgs e = new AsicverifierSupercoreInterceptEventArgs();
                // Every args object carries the core's charset at the moment the event is raised.
                e.Charset = obj.GetCharset();
                e._opId = opId;
                e._id = id;
                // The object is placed on e by reference, so the handler works on the same
                // instance the caller passed.
                e._obj = sbbObj;

				try {
					// InvokeRequired is true when this thread does not own the control. The
					// handler is then queued with BeginInvoke, and this thread holds syncObj and
					// polls IsCompleted, calling SyncHelper.Wait between checks, until the handler
					// has run.
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnSupercoreIntercept, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							// EndInvoke rethrows any exception the handler threw on the control's
							// thread, so the catch below covers both the marshaled and the direct
							// call.
							invoker.EndInvoke(res);
						}
                    else
                        OnSupercoreIntercept(this, e);
                } catch (System.Exception exc) {
                    // A handler exception never escapes this method. It is wrapped with code -1
                    // and a message naming the event, raised on OnError directly on the current
                    // thread (not marshaled), then passed to obj.ReportError.
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    // ReportError runs even when no OnError handler is attached, so the core still
                    // learns of the failure.
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementDownload(int kind, string certRDN, string CACertRDN, string location, int[] action) {
            if (OnChainElementDownload != null) {
                AsicverifierChainElementDownloadEventArgs e = new AsicverifierChainElementDownloadEventArgs();
                e.Charset = obj.GetCharset();
                e._Kind = kind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;
                e._Location = location;
                // Reading action[0] requires the core to pass an array with at least one element.
                e._Action = action[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnChainElementDownload, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnChainElementDownload(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Runs after the try/catch, so a value the handler set before throwing still
                // reaches the core. For example, with action = {0} and a handler that sets the
                // action to 2, action[0] is 2 afterwards. With no handler attached, the array is
                // left unchanged.
                action[0] = e._Action;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementNeeded(int kind, string certRDN, string CACertRDN) {
            if (OnChainElementNeeded != null) {
                AsicverifierChainElementNeededEventArgs e = new AsicverifierChainElementNeededEventArgs();
                e.Charset = obj.GetCharset();
                e._Kind = kind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnChainElementNeeded, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnChainElementNeeded(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainElementStore(int kind, byte[] body, string[] URI) {
            if (OnChainElementStore != null) {
                AsicverifierChainElementStoreEventArgs e = new AsicverifierChainElementStoreEventArgs();
                e.Charset = obj.GetCharset();
                e._Kind = kind;
                e._Body = body;
                // The handler can replace e._URI; the value it leaves is written back to URI[0]
                // after the call.
                e._URI = URI[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnChainElementStore, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnChainElementStore(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ChainElementStore event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Copied back even after a handler exception. For example, URI = {""} and a
                // handler that assigns a location leaves that location in URI[0].
                URI[0] = e._URI;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidated(int index, string subjectRDN, int validationResult, int validationDetails) {
            if (OnChainValidated != null) {
                AsicverifierChainValidatedEventArgs e = new AsicverifierChainValidatedEventArgs();
                e.Charset = obj.GetCharset();
                e._Index = index;
                e._SubjectRDN = subjectRDN;
                e._ValidationResult = validationResult;
                e._ValidationDetails = validationDetails;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnChainValidated, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnChainValidated(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ChainValidated event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireChainValidationProgress(string eventKind, string certRDN, string CACertRDN, int[] action) {
            if (OnChainValidationProgress != null) {
                AsicverifierChainValidationProgressEventArgs e = new AsicverifierChainValidationProgressEventArgs();
                e.Charset = obj.GetCharset();
                e._EventKind = eventKind;
                e._CertRDN = certRDN;
                e._CACertRDN = CACertRDN;
                e._Action = action[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnChainValidationProgress, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnChainValidationProgress(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Lets the handler steer the core at each progress step. The value is copied back
                // whether or not the handler threw.
                action[0] = e._Action;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireContainerLoaded(bool[] cancel) {
            if (OnContainerLoaded != null) {
                AsicverifierContainerLoadedEventArgs e = new AsicverifierContainerLoadedEventArgs();
                e.Charset = obj.GetCharset();
                e._Cancel = cancel[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnContainerLoaded, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnContainerLoaded(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the ContainerLoaded event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // For example, cancel = {false} and a handler that sets the cancel flag leaves
                // cancel[0] true for the core to act on.
                cancel[0] = e._Cancel;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
            if (OnError != null) {
                AsicverifierErrorEventArgs e = new AsicverifierErrorEventArgs();
                e.Charset = obj.GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnError, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnError(this, e);
                } catch (System.Exception exc) {
                    // A failing OnError handler is not reported back to OnError, which would call
                    // the same failing handler again. It goes only to ReportError.
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileExtractionStart(string fileName, long fileSize, string modDate, bool[] extract, string[] destFile) {
            if (OnFileExtractionStart != null) {
                AsicverifierFileExtractionStartEventArgs e = new AsicverifierFileExtractionStartEventArgs();
                e.Charset = obj.GetCharset();
                e._FileName = fileName;
                e._FileSize = fileSize;
                e._ModDate = modDate;
                e._Extract = extract[0];
                e._DestFile = destFile[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnFileExtractionStart, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnFileExtractionStart(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the FileExtractionStart event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // For example, extract = {true} and destFile = {"a.txt"}: a handler that clears
                // the extract flag and leaves the name unchanged gives extract[0] false and
                // destFile[0] "a.txt".
                extract[0] = e._Extract;
                destFile[0] = e._DestFile;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                AsicverifierNotificationEventArgs e = new AsicverifierNotificationEventArgs();
                e.Charset = obj.GetCharset();
                e._EventID = eventID;
                e._EventParam = eventParam;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnNotification, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnNotification(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the Notification event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain) {
            if (OnSignatureFound != null) {
                AsicverifierSignatureFoundEventArgs e = new AsicverifierSignatureFoundEventArgs();
                e.Charset = obj.GetCharset();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                // serialNumber and subjectKeyID go onto e as the core's own array references.
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                e._ValidateSignature = validateSignature[0];
                e._ValidateChain = validateChain[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnSignatureFound, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnSignatureFound(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the SignatureFound event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Both choices are written back even after a handler exception. For example,
                // {true} and {true} in, with the handler clearing the chain flag, gives
                // validateSignature[0] true and validateChain[0] false.
                validateSignature[0] = e._ValidateSignature;
                validateChain[0] = e._ValidateChain;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSignatureValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult) {
            if (OnSignatureValidated != null) {
                AsicverifierSignatureValidatedEventArgs e = new AsicverifierSignatureValidatedEventArgs();
                e.Charset = obj.GetCharset();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._ValidationResult = validationResult;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnSignatureValidated, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnSignatureValidated(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the SignatureValidated event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampFound(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
            if (OnTimestampFound != null) {
                AsicverifierTimestampFoundEventArgs e = new AsicverifierTimestampFoundEventArgs();
                e.Charset = obj.GetCharset();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                e._ValidateTimestamp = validateTimestamp[0];
                e._ValidateChain = validateChain[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTimestampFound, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTimestampFound(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TimestampFound event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Written back unconditionally, so the core always reads the handler's last
                // values, or the originals if no handler changed them.
                validateTimestamp[0] = e._ValidateTimestamp;
                validateChain[0] = e._ValidateChain;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTimestampValidated(int index, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
            if (OnTimestampValidated != null) {
                AsicverifierTimestampValidatedEventArgs e = new AsicverifierTimestampValidatedEventArgs();
                e.Charset = obj.GetCharset();
                e._Index = index;
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._Time = time;
                e._ValidationResult = validationResult;
                e._ChainValidationResult = chainValidationResult;
                e._ChainValidationDetails = chainValidationDetails;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTimestampValidated, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTimestampValidated(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TimestampValidated event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
            if (OnTLSCertNeeded != null) {
                AsicverifierTLSCertNeededEventArgs e = new AsicverifierTLSCertNeededEventArgs();
                e.Charset = obj.GetCharset();
                e._Host = host;
                e._CANames = CANames;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTLSCertNeeded, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTLSCertNeeded(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
            if (OnTLSCertValidate != null) {
                AsicverifierTLSCertValidateEventArgs e = new AsicverifierTLSCertValidateEventArgs();
                e.Charset = obj.GetCharset();
                e._ServerHost = serverHost;
                e._ServerIP = serverIP;
                e._Accept = accept[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTLSCertValidate, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTLSCertValidate(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // Copied back even after a handler exception. With no handler attached, accept[0]
                // keeps whatever value the core put in.
                accept[0] = e._Accept;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
            if (OnTLSEstablished != null) {
                AsicverifierTLSEstablishedEventArgs e = new AsicverifierTLSEstablishedEventArgs();
                e.Charset = obj.GetCharset();
                e._Host = host;
                e._Version = version;
                e._Ciphersuite = ciphersuite;
                e._ConnectionId = connectionId;
                e._Abort = abort[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTLSEstablished, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTLSEstablished(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TLSEstablished event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                // For example, abort = {false} and a handler that sets the abort flag leaves
                // abort[0] true.
                abort[0] = e._Abort;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
            if (OnTLSHandshake != null) {
                AsicverifierTLSHandshakeEventArgs e = new AsicverifierTLSHandshakeEventArgs();
                e.Charset = obj.GetCharset();
                e._Host = host;
                e._Abort = abort[0];

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTLSHandshake, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTLSHandshake(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TLSHandshake event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
                abort[0] = e._Abort;
            }
        }
                
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
            if (OnTLSShutdown != null) {
                AsicverifierTLSShutdownEventArgs e = new AsicverifierTLSShutdownEventArgs();
                e.Charset = obj.GetCharset();
                e._Host = host;

				try {
					if ((invoker != null) && (invoker.InvokeRequired))
						lock (syncObj) {
							IAsyncResult res = invoker.BeginInvoke(OnTLSShutdown, new Object[] { this, e });
							while (!res.IsCompleted) SyncHelper.Wait(syncObj, 10);
							invoker.EndInvoke(res);
						}
                    else
                        OnTLSShutdown(this, e);
                } catch (System.Exception exc) {
                    CoreException ex = new CoreException(exc, -1, "An unhandled error occurred in the TLSShutdown event handler: " + exc.Message);
                    if (OnError != null) {
                        AsicverifierErrorEventArgs er = new AsicverifierErrorEventArgs();
                        er._ErrorCode = ex.GetCode();
                        er._Description = ex.GetDescription();
                        OnError(this, er);
                    }
                    obj.ReportError(ex);
                }
            }
        }
        #endregion
		#region Events
		
        /// <summary>
        /// Each event has its own delegate type taking the sender and a type-specific args object.
        /// The Fire methods above always pass this component as sender.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, AsicverifierSupercoreInterceptEventArgs e);
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        public delegate void OnChainElementDownloadHandler(object sender, AsicverifierChainElementDownloadEventArgs e);
        [Description("Fires when there is a need to download a chain element from an online source.")]
        public event OnChainElementDownloadHandler OnChainElementDownload;

        public delegate void OnChainElementNeededHandler(object sender, AsicverifierChainElementNeededEventArgs e);
        [Description("Fires when an element required to validate the chain was not located.")]
        public event OnChainElementNeededHandler OnChainElementNeeded;

        public delegate void OnChainElementStoreHandler(object sender, AsicverifierChainElementStoreEventArgs e);
        [Description("This event is fired when a chain element (certificate, CRL, or OCSP response) should be stored along with a signature.")]
        public event OnChainElementStoreHandler OnChainElementStore;

        public delegate void OnChainValidatedHandler(object sender, AsicverifierChainValidatedEventArgs e);
        [Description("Reports the completion of a certificate chain validation.")]
        public event OnChainValidatedHandler OnChainValidated;

        public delegate void OnChainValidationProgressHandler(object sender, AsicverifierChainValidationProgressEventArgs e);
        [Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
        public event OnChainValidationProgressHandler OnChainValidationProgress;

        public delegate void OnContainerLoadedHandler(object sender, AsicverifierContainerLoadedEventArgs e);
        [Description("This event is fired when the container has been loaded into memory.")]
        public event OnContainerLoadedHandler OnContainerLoaded;

        /// <summary>
        /// Raised in two ways: by FireError for errors reported by the core, and directly by the
        /// other Fire methods when their own handler throws.
        /// </summary>
        public delegate void OnErrorHandler(object sender, AsicverifierErrorEventArgs e);
        [Description("Information about errors during ASiC signature verification.")]
        public event OnErrorHandler OnError;

        public delegate void OnFileExtractionStartHandler(object sender, AsicverifierFileExtractionStartEventArgs e);
        [Description("Signifies the start of a file extraction process.")]
        public event OnFileExtractionStartHandler OnFileExtractionStart;

        public delegate void OnNotificationHandler(object sender, AsicverifierNotificationEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        public delegate void OnSignatureFoundHandler(object sender, AsicverifierSignatureFoundEventArgs e);
        [Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;

        public delegate void OnSignatureValidatedHandler(object sender, AsicverifierSignatureValidatedEventArgs e);
        [Description("Marks the completion of the signature validation routine.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;

        public delegate void OnTimestampFoundHandler(object sender, AsicverifierTimestampFoundEventArgs e);
        [Description("Signifies the start of a timestamp validation routine.")]
        public event OnTimestampFoundHandler OnTimestampFound;

        public delegate void OnTimestampValidatedHandler(object sender, AsicverifierTimestampValidatedEventArgs e);
        [Description("Reports the completion of the timestamp validation routine.")]
        public event OnTimestampValidatedHandler OnTimestampValidated;

        public delegate void OnTLSCertNeededHandler(object sender, AsicverifierTLSCertNeededEventArgs e);
        [Description("Fires when a remote TLS party requests a client certificate.")]
        public event OnTLSCertNeededHandler OnTLSCertNeeded;

        public delegate void OnTLSCertValidateHandler(object sender, AsicverifierTLSCertValidateEventArgs e);
        [Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;

        public delegate void OnTLSEstablishedHandler(object sender, AsicverifierTLSEstablishedEventArgs e);
        [Description("Fires when a TLS handshake with Host successfully completes.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

        public delegate void OnTLSHandshakeHandler(object sender, AsicverifierTLSHandshakeEventArgs e);
        [Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;

        public delegate void OnTLSShutdownHandler(object sender, AsicverifierTLSShutdownEventArgs e);
        [Description("Reports the graceful closure of a TLS connection.")]
        public event OnTLSShutdownHandler OnTLSShutdown;
		#endregion
		/// <summary>
		/// When null, or when InvokeRequired is false, handlers run on the thread that called the
		/// Fire method.
		/// </summary>
		private System.Windows.Forms.Control invoker;
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			// Read and write are plain field access. A change affects events raised after it,
			// including those on other threads.
			get { return invoker; }
			set { invoker = value; }
		}
		
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object SyncRoot {
			// Both read and write go straight to the core. The component keeps no copy, so the
			// value seen is always the core's.
			get { return ((CoreComponent)(obj)).GetSyncRoot(); }
			set { ((CoreComponent)(obj)).SetSyncRoot(value); }
		}


#region Properties

        [Description("The certificates that must be rejected as trust anchors.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public CertificateList BlockedCertificates {
            get {
                try {
                    // Every list getter builds a new wrapper on each read, and a null core list
                    // gives null. Lists with a setter pass false as the second wrapper argument;
                    // get-only lists pass true.
                    CoreCertificateList val = obj.GetBlockedCertificates();
                    return val == null ? null : new CertificateList(val, false, 0);
                } catch (CoreException ex) {
                    // The list properties report core failures as SecureBlackboxException, while
                    // scalar properties and the settings objects use
                    // SecureBlackboxAsicverifierException.
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    // The setter hands the core the list underneath the wrapper, and null is
                    // passed on as null. Any CertificateList whose underlying object is not a
                    // CoreCertificateList fails the cast with an InvalidCastException, which this
                    // catch does not convert.
                    obj.SetBlockedCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("A collection of certificates included in the electronic signature.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public CertificateList Certificates {
            get {
                try {
                    CoreCertificateList val = obj.GetCertificates();
                    // Get-only: the list comes from the core, and this class offers no way to
                    // replace it.
                    return val == null ? null : new CertificateList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public CRLList CRLs {
            get {
                try {
                    CoreCRLList val = obj.GetCRLs();
                    return val == null ? null : new CRLList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Lists all files contained in the container.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public ArchivedFileList Files {
            get {
                try {
                    CoreArchivedFileList val = obj.GetFiles();
                    // Files comes from the container the core has loaded; the same null-to-null
                    // rule applies.
                    return val == null ? null : new ArchivedFileList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Additional certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public CertificateList KnownCertificates {
            get {
                try {
                    CoreCertificateList val = obj.GetKnownCertificates();
                    return val == null ? null : new CertificateList(val, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    // Same pattern as BlockedCertificates: the underlying core list is passed
                    // across, and null passes as null.
                    obj.SetKnownCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Additional CRLs for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public CRLList KnownCRLs {
            get {
                try {
                    CoreCRLList val = obj.GetKnownCRLs();
                    return val == null ? null : new CRLList(val, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetKnownCRLs(value == null ? null : (CoreCRLList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Additional OCSP responses for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public OCSPResponseList KnownOCSPs {
            get {
                try {
                    CoreOCSPResponseList val = obj.GetKnownOCSPs();
                    return val == null ? null : new OCSPResponseList(val, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetKnownOCSPs(value == null ? null : (CoreOCSPResponseList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("A collection of OCSP responses embedded into the signature.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public OCSPResponseList OCSPs {
            get {
                try {
                    CoreOCSPResponseList val = obj.GetOCSPs();
                    return val == null ? null : new OCSPResponseList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Contains the list of signatures included in the ASiC container.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public ASiCSignatureList Signatures {
            get {
                try {
                    CoreASiCSignatureList val = obj.GetSignatures();
                    // Get-only, wrapped with true as the second argument like the other lists
                    // without a setter.
                    return val == null ? null : new ASiCSignatureList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Manages network connection settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        [ReadOnly(true)]
        public SocketSettings SocketSettings {
            get {
                try {
                    CoreSocketSettings val = obj.GetSocketSettings();
                    // A new SocketSettings wrapper is built on every read. ReadOnly only stops the
                    // property grid from replacing the object; its members can still be edited.
                    return val == null ? null : new SocketSettings(val);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

		
		/// <summary>
		/// Returning false makes the designer leave this property out of generated code, even
		/// though it is marked for Content serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

        [Description("Contains a collection of timestamps for the processed document.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public TimestampInfoList Timestamps {
            get {
                try {
                    CoreTimestampInfoList val = obj.GetTimestamps();
                    return val == null ? null : new TimestampInfoList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("The TLS client certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public CertificateList TLSClientChain {
            get {
                try {
                    CoreCertificateList val = obj.GetTLSClientChain();
                    return val == null ? null : new CertificateList(val, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    obj.SetTLSClientChain(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("The TLS server's certificate chain.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("ASiCVerifier")]
        public CertificateList TLSServerChain {
            get {
                try {
                    CoreCertificateList val = obj.GetTLSServerChain();
                    return val == null ? null : new CertificateList(val, true, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("Manages TLS layer settings.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        [ReadOnly(true)]
        public TLSSettings TLSSettings {
            get {
                try {
                    CoreTLSSettings val = obj.GetTLSSettings();
                    return val == null ? null : new TLSSettings(val);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

		
		/// <summary>
		/// Same effect as ShouldSerializeSocketSettings, for TLSSettings.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

        [Description("A list of trusted certificates for chain validation.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("ASiCVerifier")]
        public CertificateList TrustedCertificates {
            get {
                try {
                    CoreCertificateList val = obj.GetTrustedCertificates();
                    return val == null ? null : new CertificateList(val, false, 0);
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
            set {
                try {
                    // Replaces the core's trusted list with the one underneath the wrapper; null
                    // is passed through unchanged.
                    obj.SetTrustedCertificates(value == null ? null : (CoreCertificateList)value.GetUnderlyingObject());
                } catch (CoreException ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }

        [Description("The cumulative validity of all signatures.")]
        [DefaultValue(false)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Category("ASiCVerifier")]
        public bool AllSignaturesValid {
            get {
                try {
                    // No setter. The value is read from the core on every access.
                    return obj.GetAllSignaturesValid();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Specifies whether ASiCVerifier should validate any present signatures when the document is opened.")]
        [DefaultValue(true)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public bool AutoValidateSignatures {
            get {
                try {
                    return obj.GetAutoValidateSignatures();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetAutoValidateSignatures(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Specifies which entries should be extracted from the container upon verification.")]
        [DefaultValue(AsicverifierExtractionModes.aemNone)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public AsicverifierExtractionModes ExtractionMode {
            get {
                try {
                    // The int from the core is cast to the enum without a range check, so a core
                    // value with no named member comes through as that bare number.
                    return (AsicverifierExtractionModes)(obj.GetExtractionMode());
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    // The enum is passed to the core as its int value, unchecked here.
                    obj.SetExtractionMode((int)(value));
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Reserved.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public bool FIPSMode {
            get {
                try {
                    // The getter reads through the CoreComponent view of the core, while the
                    // setter calls the core object directly.
                    return ((CoreComponent)(obj)).GetFIPSMode();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetFIPSMode(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Makes the component tolerant to chain validation errors.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public bool IgnoreChainValidationErrors {
            get {
                try {
                    return obj.GetIgnoreChainValidationErrors();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetIgnoreChainValidationErrors(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Use this property to pass the input to component in the byte array form.")]
        [Browsable(false)]
        [Category("ASiCVerifier")]
        public byte[] InputBytes {
            get {
                try {
                    // Returns whatever the core returns; unlike the setter, nothing is cloned
                    // here.
                    return ((CoreDataComponent)(obj)).GetInputBytes();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    // The array is cloned, so changes the caller later makes to its own array do
                    // not reach the core. Null is passed through as null.
                    obj.SetInputBytes(value == null ? null : (byte[])(value.Clone()));
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("A path to the ASiC container to process.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public string InputFile {
            get {
                try {
                    // Read through the CoreDataComponent view of the core; the setter calls the
                    // core directly.
                    return ((CoreDataComponent)(obj)).GetInputFile();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetInputFile(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("A stream containing ASiC data.")]
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("ASiCVerifier")]
        public Stream InputStream {
            get {
                try {
                    return ((CoreDataComponent)(obj)).GetInputStream();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    // The stream reference is handed to the core as given; this wrapper neither
                    // copies nor wraps it.
                    obj.SetInputStream(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Switches the component to the offline mode.")]
        [DefaultValue(false)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public bool OfflineMode {
            get {
                try {
                    return obj.GetOfflineMode();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetOfflineMode(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Description("Use this property to read the output the component object has produced.")]
        [Browsable(false)]
        [Category("ASiCVerifier")]
        public byte[] OutputBytes {
            get {
                try {
                    // Read-only here: the result comes from the core, and this class has no setter
                    // for it.
                    return ((CoreDataComponent)(obj)).GetOutputBytes();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("The file where the processed data will be saved.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public string OutputFile {
            get {
                try {
                    return obj.GetOutputFile();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetOutputFile(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("A local path to extract the files to.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public string OutputPath {
            get {
                try {
                    // Read through the CoreArchiveComponent view; the matching setter goes
                    // straight to the core.
                    return ((CoreArchiveComponent)(obj)).GetOutputPath();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetOutputPath(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("The stream where the file is to be extracted.")]
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("ASiCVerifier")]
        public Stream OutputStream {
            get {
                try {
                    return ((CoreDataComponent)(obj)).GetOutputStream();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetOutputStream(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public string Profile {
            get {
                try {
                    return obj.GetProfile();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetProfile(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("Specifies the kind(s) of revocation check to perform.")]
        [DefaultValue(AsicverifierRevocationChecks.crcAuto)]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public AsicverifierRevocationChecks RevocationCheck {
            get {
                try {
                    // Same unchecked int-to-enum cast as ExtractionMode.
                    return (AsicverifierRevocationChecks)(obj.GetRevocationCheck());
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    obj.SetRevocationCheck((int)(value));
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }

        [Description("The time point at which signature validity is to be established.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("ASiCVerifier")]
        public string ValidationMoment {
            get {
                try {
                    return obj.GetValidationMoment();
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
            set {
                try {
                    // The string is passed to the core unparsed; any format rules are enforced
                    // there.
                    obj.SetValidationMoment(value);
                } catch (CoreException ex) {
                    throw new SecureBlackboxAsicverifierException(ex);
                }
            }
        }
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
        [Editor(typeof(AboutAsicverifierTypeEditor), typeof(UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About {
            // Always returns the same fixed text. The empty setter discards whatever a designer
            // assigns.
            get { return "SecureBlackbox 2022 [Build 8874]"; }
            set {}
        }
        #endregion
#region Methods
        
        /// <summary>
        /// Each public method starts with the same lazy license check. It runs only while rtk_pass
        /// is false, and if LicenseCheck.Check throws, the flag stays false so the next call
        /// retries.
        /// </summary>
        public void Close(bool saveChanges) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                // saveChanges is passed to the core unchanged; core failures come back as
                // SecureBlackboxAsicverifierException.
                obj.Close(saveChanges);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        public string Config(string configurationString) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }
            // "NodeID" is answered locally from NodeInfo without reaching the core, though the
            // license check above has already run. Every other string goes to the core's Config.
            if (configurationString == "NodeID")
                return NodeInfo.GetNodeID();
            
            try {
                return ((CoreComponent)(obj)).Config(configurationString);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        #pragma warning disable 1591
        /// <summary>
        /// Both strings are passed to the core unchanged, and its result string is returned as is.
        /// </summary>
        public string DoAction(string actionID, string actionParams) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }
            
            try {
                return obj.DoAction(actionID, actionParams);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// The file name goes straight to the core; lookup and failure handling happen there and
        /// surface as SecureBlackboxAsicverifierException.
        /// </summary>
        public void ExtractFile(string filename) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                obj.ExtractFile(filename);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// sigIndex is forwarded unchecked, so range checks are left to the core.
        /// </summary>
        public void ExtractFiles(int sigIndex) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                obj.ExtractFiles(sigIndex);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// Calls Open through the CoreArchiveComponent view of the core, after the license check.
        /// </summary>
        public void Open() {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                ((CoreArchiveComponent)(obj)).Open();
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// index is forwarded unchecked; the core decides what an out-of-range value does.
        /// </summary>
        public void Revalidate(int index) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                obj.Revalidate(index);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// Forwards sigIndex to the core's Unsign without checking it here.
        /// </summary>
        public void Unsign(int sigIndex) {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                obj.Unsign(sigIndex);
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
        
        /// <summary>
        /// Runs the core's Verify after the license check and converts a CoreException into
        /// SecureBlackboxAsicverifierException.
        /// </summary>
        public void Verify() {
            if (!rtk_pass) {
                LicenseCheck.Check(912, typeof(Asicverifier), rtk);
                rtk_pass = true;
            }

            try {
                obj.Verify();
            } catch (CoreException ex) {
                throw new SecureBlackboxAsicverifierException(ex);
            }
        }
#endregion
    }
}
