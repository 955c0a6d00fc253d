/*
 * Wraps a PGP writer as a designer-friendly Component by forwarding every property get/set and
 * every operation to one inner sbx220w.EG instance held in obj, and turning its sbx220w.zi
 * exceptions into the public SecureBlackbox exception types. The constructor seeds that inner
 * instance with the values the property attributes list as defaults, then settles licensing: it
 * either marks rtk_pass at once or validates through the .NET LicenseManager. Each operation
 * repeats the license call once if rtk_pass is still false. obj receives this component and the
 * shared syncObj when it is created, and the editor-hidden Fire methods raise the events,
 * marshalling them onto the InvokeThrough control's thread when one is set and passing
 * handler-edited values back through one-element arrays.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  [System.ComponentModel.DefaultEvent("OnProgress")]
  [LicenseProviderAttribute(typeof(PgpwriterExtraValues))]
  public class Pgpwriter : System.ComponentModel.Component, sbx220w.EO, sbx220w.za
  {
    /// <summary>
    /// Passed to LicenseManager.LockContext and UnlockContext so that, while the license context is
    /// swapped, only code holding this same object can unlock it and change CurrentContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    private static object GetHttpContextBase()  
    {
      return null;
}

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase; any exception
    /// becomes null so the constructor's branch test cannot throw from here.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

		/// <summary>
		/// Inner instance behind every property and operation; created once in the constructor and
		/// disposed in MyDispose.
		/// </summary>
		private sbx220w.EG obj;
		/// <summary>
		/// Shared with obj at construction and used both as the lock and as the wait object while
		/// an event is marshalled to the UI thread.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime key; null until the key constructor or the RuntimeLicense setter stores one, or
		/// the RuntimeLicense getter reads one back.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate in the constructor's last branch;
		/// MyDispose disposes it and clears it.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// The shorter constructors all chain to the two-argument one, passing null for whatever
		/// the caller left out.
		/// </summary>
		public Pgpwriter() : this(null, null) {}
		public Pgpwriter(string rtk) : this(null, rtk) {}
		public Pgpwriter(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// True once the license call has been made; the two LicenseManager branches leave it false, so
    /// the first operation then makes the f.L call itself.
    /// </summary>
    private bool rtk_pass = false;

    public Pgpwriter(System.ComponentModel.IContainer container, string rtk) {
      // Adding the component to a container lets that container dispose it together with the
      // container's other components.
      if (container != null)
      {
          container.Add(this);
      }
      sbx220w.c.L();
      try {
        syncObj = new object();
        // obj gets a back-reference to this component and the shared syncObj, which the event
        // marshalling code locks on.
        obj = new sbx220w.EG(this, syncObj);
        // Each value written in this block equals the DefaultValue attribute of the property whose
        // setter makes the same inner call (Armor false, CompressionAlgorithm "Uncompressed",
        // CompressionLevel 0, EncryptionAlgorithm "CAST5", and so on), so a new instance reports
        // those defaults.
        obj.LL(false);
        obj.LN("");
        obj.LX("");
        obj.LI(false);
        obj.LD("Uncompressed");
        obj.LB(0);
        obj.LP("CAST5");
        obj.Lv("");
        obj.d(false);
        obj.Ls("");
        obj.Lu("");
        obj.LG(false);
        obj.Lr("");
        obj.Lw("");
        obj.Lm("");
        obj.Le(0);
        obj.LA("");
      } catch (sbx220w.zi e) {
        
      } 
      
      // When Qyy.H() returns true, no key or LicenseManager check follows, and later operations
      // skip the license call because rtk_pass is already set.
      if (sbx220w.Qyy.H())
      {
        rtk_pass = true;
      }
      else
      {
        // A key given to the constructor is stored, handed to f.L with this class's type, and then
        // passed to c.A; rtk_pass marks the check as done.
        if (rtk != null) {
        this.rtk = rtk;
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;

				sbx220w.c.A(rtk);
      }  else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode                             == System.ComponentModel.LicenseUsageMode.Runtime)
						{
							// Under an HTTP context at runtime, the global license context is
							// swapped for an sbx220w.O instance and locked while validating. The
							// lock on the LicenseManager type keeps concurrent constructors from
							// interleaving the swap. Exceptions from Validate here are caught and
							// not rethrown, and no License is kept.
							lock (typeof(System.ComponentModel.LicenseManager))
              {
              // Saved so the finally block can put the process-wide context back exactly as it
              // was.
              System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
              try
								{
									System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
									System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
									System.ComponentModel.LicenseManager.Validate(typeof(Pgpwriter), this);
								}
								catch (Exception ex)
								{
								}
								finally
								{
									// Unlock comes before the restore because a locked context
									// cannot be reassigned; both run even when Validate throws.
									System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
									System.ComponentModel.LicenseManager.CurrentContext = currentContext;
								}
							}
						}
						else
						{
							// The standard LicenseManager.Validate throws LicenseException when no
							// valid license is found, so construction fails here; otherwise the
							// returned License is kept in lob for disposal.
							lob = System.ComponentModel.LicenseManager.Validate(typeof(Pgpwriter), this);
						}
    }
		}

    /// <summary>
    /// Releases the held License first and clears lob so it is not disposed twice, then disposes
    /// obj; obj itself is not cleared.
    /// </summary>
    private void MyDispose() {
      bool a = lob == null;
      if (!a) {
        lob.Dispose();
        lob = null;
      }
      a = obj == null;
      if (!a) obj.Dispose();
    }

    [System.ComponentModel.Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [System.ComponentModel.Category("PGPWriter")]
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			// Returns a stored non-empty key as is; otherwise it asks f.S for one, swallowing any
			// exception, and passes a non-empty result to c.A before returning it.
			get {
        bool a = rtk == null || !(rtk.Length > 0);
        if (!a) return rtk;
        try {
          int u = 0;
          rtk = sbx220w.f.S(516, typeof(Pgpwriter), ref u);
        } catch (Exception) {
        }
				a = string.IsNullOrEmpty(rtk);
				if (!a) {
					sbx220w.c.A(rtk);
				}
        // Never returns null: a missing key reads back as an empty string.
        return rtk == null ? "" : rtk;
      } set {
        // "-" clears the stored key and passes an empty string to c.A; null or "" leaves
        // everything unchanged; any other value, e.g. "ABC", is stored and passed to c.A.
        bool a = !(value == "-");
        if (!a) { rtk = null; sbx220w.c.A(""); } else {
        a = value == null || !(value.Length > 0);
        if (!a) { rtk = value; sbx220w.c.A(rtk); } }
      }
    }

    /// <summary>
    /// Calls MyDispose whatever the disposing flag, and the finally block ensures base.Dispose
    /// still runs if MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try 
      {
        MyDispose();
      }
      finally 
      {
        base.Dispose(disposing);
      }
    }

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutPgpwriterTypeEditor), typeof(UITypeEditor))]
    [DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
    public string About {
      // The getter returns a fixed build string and the setter discards its value, so assigning
      // About has no effect.
      get { return "SecureBlackbox 2022 [Build 8874]"; } set {}
    }

		/// <summary>
		/// Each event has its own delegate type taking the sender and a dedicated event-args class;
		/// every args object also gets Charset from obj.IP() before the event is raised.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, PgpwriterSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnErrorHandler(object sender, PgpwriterErrorEventArgs e);
		[Description("Information about errors during PGP encryption.")]
		public event OnErrorHandler OnError;

		public delegate void OnExternalSignHandler(object sender, PgpwriterExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		public delegate void OnKeyPassphraseNeededHandler(object sender, PgpwriterKeyPassphraseNeededEventArgs e);
		[Description("Requests a key protection password from the application.")]
		public event OnKeyPassphraseNeededHandler OnKeyPassphraseNeeded;

		public delegate void OnNotificationHandler(object sender, PgpwriterNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnProgressHandler(object sender, PgpwriterProgressEventArgs e);
		[Description("Reports the progress of the decryption operation.")]
		public event OnProgressHandler OnProgress;

		/* Event invocation methods. */
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			// Nothing is built or called when no handler is attached. The same shape repeats in
			// every Fire method: fill the args, raise on the right thread, and convert handler
			// exceptions.
			if (OnSupercoreIntercept != null) {
				PgpwriterSupercoreInterceptEventArgs e_ = new PgpwriterSupercoreInterceptEventArgs();
				e_.Charset = obj.IP();
				e_._opId = opId;
				e_._id = id;
				e_._obj = sbbObj;
				
				try {
					// With a control set and called off its UI thread, the handler runs through
					// BeginInvoke. The calling thread holds syncObj and polls zz.H(syncObj, 10)
					// until the call completes, so the raise stays synchronous.
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              // EndInvoke rethrows any exception the handler threw on the UI thread, so the catch
              // below handles marshalled and direct calls alike.
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnSupercoreIntercept(this, e_);
	        }
				} catch (Exception e) {
					// Handler exceptions are wrapped with code -1 and the handler's message.
					// OnError is raised directly on the current thread, not through the invoker,
					// and the wrapped error is then passed to obj.f.
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
					if (OnError != null) {
						PgpwriterErrorEventArgs en_ = new PgpwriterErrorEventArgs();
						en_._ErrorCode = ex.p();
						en_._Description = ex.W();
						OnError(this, en_);
					}
					obj.f(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Same raise pattern, but its catch does not raise OnError again, which keeps an
			// exception in the error handler from recursing.
			if (OnError != null) {
				PgpwriterErrorEventArgs e_ = new PgpwriterErrorEventArgs();
				e_.Charset = obj.IP();
				e_._ErrorCode = errorCode;
				e_._Description = description;
				
				try {
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnError, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnError(this, e_);
	        }
				} catch (Exception e) {
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.f(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				PgpwriterExternalSignEventArgs e_ = new PgpwriterExternalSignEventArgs();
				e_.Charset = obj.IP();
				e_._OperationId = operationId;
				e_._HashAlgorithm = hashAlgorithm;
				e_._Pars = pars;
				e_._Data = data;
				// signedData is an in/out slot: the caller must pass at least one element, and
				// index 0 supplies the starting value.
				e_._SignedData = signedData[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnExternalSign(this, e_);
	        }
				} catch (Exception e) {
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the ExternalSign event handler: " + e.Message);
					if (OnError != null) {
						PgpwriterErrorEventArgs en_ = new PgpwriterErrorEventArgs();
						en_._ErrorCode = ex.p();
						en_._Description = ex.W();
						OnError(this, en_);
					}
					obj.f(ex);
				}
				// The handler's result is copied back even when the handler threw, because this
				// line runs after the catch block.
				signedData[0] = e_._SignedData;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKeyPassphraseNeeded(string keyID, string userID, bool mainKey, string[] passphrase, bool[] skip) {
			if (OnKeyPassphraseNeeded != null) {
				PgpwriterKeyPassphraseNeededEventArgs e_ = new PgpwriterKeyPassphraseNeededEventArgs();
				e_.Charset = obj.IP();
				e_._KeyID = keyID;
				e_._UserID = userID;
				e_._MainKey = mainKey;
				// passphrase and skip are one-element in/out arrays: they are read here and
				// written back after the handler runs.
				e_._Passphrase = passphrase[0];
				e_._Skip = skip[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnKeyPassphraseNeeded, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnKeyPassphraseNeeded(this, e_);
	        }
				} catch (Exception e) {
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the KeyPassphraseNeeded event handler: " + e.Message);
					if (OnError != null) {
						PgpwriterErrorEventArgs en_ = new PgpwriterErrorEventArgs();
						en_._ErrorCode = ex.p();
						en_._Description = ex.W();
						OnError(this, en_);
					}
					obj.f(ex);
				}
				// Written back whether or not the handler threw, so a handler that sets Passphrase
				// and then fails still passes that value back.
				passphrase[0] = e_._Passphrase;
				skip[0] = e_._Skip;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				PgpwriterNotificationEventArgs e_ = new PgpwriterNotificationEventArgs();
				e_.Charset = obj.IP();
				e_._EventID = eventID;
				e_._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnNotification(this, e_);
	        }
				} catch (Exception e) {
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
					if (OnError != null) {
						PgpwriterErrorEventArgs en_ = new PgpwriterErrorEventArgs();
						en_._ErrorCode = ex.p();
						en_._Description = ex.W();
						OnError(this, en_);
					}
					obj.f(ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long current, long total, bool[] cancel) {
			if (OnProgress != null) {
				PgpwriterProgressEventArgs e_ = new PgpwriterProgressEventArgs();
				e_.Charset = obj.IP();
				e_._Current = current;
				e_._Total = total;
				// cancel[0] seeds the args; a handler setting Cancel to true is passed back
				// through the same slot below.
				e_._Cancel = cancel[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
	          lock(syncObj) {
	            System.IAsyncResult ar = invoker.BeginInvoke(OnProgress, new object[]{this, e_});
	            while(!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
              invoker.EndInvoke(ar);
            }
	        }   else {
						OnProgress(this, e_);
	        }
				} catch (Exception e) {
					sbx220w.zi ex = new sbx220w.zi(e, -1, "An unhandled error occurred in the Progress event handler: " + e.Message);
					if (OnError != null) {
						PgpwriterErrorEventArgs en_ = new PgpwriterErrorEventArgs();
						en_._ErrorCode = ex.p();
						en_._Description = ex.W();
						OnError(this, en_);
					}
					obj.f(ex);
				}
				cancel[0] = e_._Cancel;
			}
		}


		/// <summary>
		/// The control used to marshal events; when it is null, every event runs on the thread that
		/// raised it.
		/// </summary>
		private Control invoker;

		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// Read at each event raise, so changing it takes effect from the next event on.
			get { return invoker; } set { invoker = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter reads through obj viewed as sbx220w.zp, and the setter hands the new
			// object to obj.a.
			get { return ((sbx220w.zp) obj).O(); } set { obj.a(value); }
		}

		// Property methods

		[Browsable(false)]
		[Category("PGPWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The keys to be used for data encryption.")]
    public PGPKeyList EncryptingKeys {
			get { 
        try {
          // A new PGPKeyList wrapper is built on each read; a null inner list reads as null. This
          // property and SigningKeys wrap errors in SecureBlackboxException, while the other
          // properties use SecureBlackboxPgpwriterException.
          sbx220w.mD ret = obj.Z();
          return ret == null ? null : new PGPKeyList(ret, false, 0); } 
        catch(sbx220w.zi e_) {
           throw new SecureBlackboxException(e_);
         }
		  }
			set { 
        try {
          // The inner object behind the given list is passed in, and null is passed through as
          // null.
          obj.LT(value == null ? null : (sbx220w.mD)value.GetUnderlyingObject()); }
        catch(sbx220w.zi e_) {
           throw new SecureBlackboxException(e_);
         }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
    public ExternalCrypto ExternalCrypto {
			get { 
        try {
          // Read-only; each read wraps the current inner object in a new ExternalCrypto instance.
          sbx220w.QOQ ret = obj.Vp();
          return ret == null ? null : new ExternalCrypto(ret); } 
        catch(sbx220w.zi e_) {
           throw new SecureBlackboxPgpwriterException(e_);
         }
		  }
		}
    /// <summary>
    /// By the designer's ShouldSerialize naming convention, returning false keeps ExternalCrypto
    /// out of generated designer code even though its content is marked serializable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeExternalCrypto() {
      return false;
    }

		[Browsable(false)]
		[Category("PGPWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The keys to be used for signing.")]
    public PGPKeyList SigningKeys {
			get { 
        try {
          sbx220w.mD ret = obj.VB();
          return ret == null ? null : new PGPKeyList(ret, false, 0); } 
        catch(sbx220w.zi e_) {
           throw new SecureBlackboxException(e_);
         }
		  }
			set { 
        try {
          obj.Lh(value == null ? null : (sbx220w.mD)value.GetUnderlyingObject()); }
        catch(sbx220w.zi e_) {
           throw new SecureBlackboxException(e_);
         }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(false)]
		[Description("Specifies whether the data should be armored.")]
		public bool Armor {
			get { 
        try {
				  // Each scalar property from here on is a thin pair of distinct inner getter and
				  // setter calls. Their starting values come from the constructor's seeding block.
				  return obj.g();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LL(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("A boundary to put around the base64 armor.")]
		public string ArmorBoundary {
			get { 
        try {
				  return obj.E();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LN(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("Additional headers to include with the armored message.")]
		public string ArmorHeaders {
			get { 
        try {
				  return obj.O();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LX(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(false)]
		[Description("Whether to compress the data before encrypting it.")]
		public bool Compress {
			get { 
        try {
				  return obj.H();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LI(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("Uncompressed")]
		[Description("The compression algorithm to use.")]
		public string CompressionAlgorithm {
			get { 
        try {
				  return obj.l();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LD(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(0)]
		[Description("The compression level to use.")]
		public int CompressionLevel {
			get { 
        try {
				  return obj.p();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LB(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("CAST5")]
		[Description("A symmetric algorithm to use for data encryption.")]
		public string EncryptionAlgorithm {
			get { 
        try {
				  return obj.VJ();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LP(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("Specifies the name of the file being protected.")]
		public string Filename {
			get { 
        try {
				  return obj.f();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lv(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode {
			get { 
        try {
				  return obj.d();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.d(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("The hash algorithm to use for signing.")]
		public string HashAlgorithm {
			get { 
        try {
				  return obj.VV();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Ls(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(false)]
		[Category("PGPWriter")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		public byte[] InputBytes {
			get { 
        try {
				  return obj.Vq();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  // Stores a copy of the caller's array, so later changes to that array do not
				  // alter the pending input; null is passed through.
				  obj.Lo(value == null ? null : (byte[])value.Clone());
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("Provides a filename of a file to process.")]
		public string InputFile {
			get { 
        try {
				  return obj.VS();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lu(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(false)]
		[Description("Whether the input data is text.")]
		public bool InputIsText {
			get { 
        try {
				  return obj.VY();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LG(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(false)]
		[Category("PGPWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A stream containing the input to process.")]
		[DefaultValue(null)]
		public System.IO.Stream InputStream {
			get { 
        try {
				  // Neither this setter nor OutputStream's copies the stream; the same object is
				  // handed to obj.
				  return obj.Vm();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Ly(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(false)]
		[Category("PGPWriter")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes {
			get { 
        try {
				  // Read-only; holds whatever obj produced for the last operation that wrote to
				  // memory.
				  return obj.Vg();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("The file where the encrypted and/or signed data will be saved.")]
		public string OutputFile {
			get { 
        try {
				  return obj.VH();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lr(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(false)]
		[Category("PGPWriter")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The stream where the encrypted and/or signed data will be saved.")]
		[DefaultValue(null)]
		public System.IO.Stream OutputStream {
			get { 
        try {
				  return obj.Vl();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lj(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("The encryption password.")]
		public string Passphrase {
			get { 
        try {
				  return obj.VR();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lw(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		public string Profile {
			get { 
        try {
				  return obj.Vu();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Lm(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue(PgpwriterProtections.pptNone)]
		[Description("Specifies a password protection level.")]
		public PgpwriterProtections Protection {
			get { 
        try {
				  // The inner value is an int cast straight to the enum, and the setter casts
				  // back, so both sides share the enum's numeric values.
				  return (PgpwriterProtections) obj.VI();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.Le((int) value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		[Browsable(true)]
		[Category("PGPWriter")]
		[DefaultValue("")]
		[Description("The date and time of the last modification of the protected data file (in UTC).")]
		public string Timestamp {
			get { 
        try {
				  return obj.VK();
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
			set { 
        try {
				  obj.LA(value);
        } catch(sbx220w.zi e_) {
          throw new SecureBlackboxPgpwriterException(e_);
        }
			}
		}

		// Methods

    public void ClearTextSign() {
      // Makes the same f.L call as the key constructor, only when no earlier check succeeded, and
      // at most once per instance.
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      try {
				obj.Vw();
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}

    public string Config(string configurationString) {
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      // "NodeID" is answered by sbx220w.r.A() without touching obj; every other string goes to the
      // inner configuration call.
      if (configurationString == "NodeID") { return sbx220w.r.A(); }
      try {
				// The configuration entry point is reached through obj viewed as sbx220w.zp.
				return ((sbx220w.zp) obj).S(configurationString);
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}

    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      try {
				// Action ID and parameters are passed through unchanged, and the inner call's
				// string result is returned as is.
				return obj.kA(actionID, actionParams);
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}

    public void Encrypt() {
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      try {
				// Encrypt, EncryptAndSign and ClearTextSign take no arguments; they act on the
				// inputs, keys and options already set through the properties.
				obj.VX();
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}

    public void EncryptAndSign() {
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      try {
				obj.VN();
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}

    public void Sign(bool detached) {
      if (!rtk_pass) {
        sbx220w.f.L(516, typeof(Pgpwriter), rtk);
        rtk_pass = true;
      }
      try {
				// The detached flag is passed straight to the inner signing call.
				obj.Lc(detached);
      } catch(sbx220w.zi e_) {
        throw new SecureBlackboxPgpwriterException(e_);
      }
		}
	} // public class Pgpwriter

}  // namespace nsoftware.SecureBlackbox
