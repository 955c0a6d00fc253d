/*
 * Wraps a compression engine as a designer-ready component. Properties and methods forward to the
 * engine and turn its ArchiveException2 into RalnoLorException. Data and error events raised
 * through the Fire methods reach subscribers either directly or marshalled through a
 * SynchronizationContext. Construction sets the engine defaults, then establishes a license
 * through a runtime key, a swapped license context or LicenseManager.Validate, which consults the
 * nested license provider. The compress, decompress, stream and reset methods and most Config
 * calls run a once-per-instance runtime key check before touching the engine. JARFile and
 * JARFileList wrap archive entries and an untyped list of them, converting between wrapper and
 * entry on every read and write.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Archiving;

namespace nsoftware.RalnoLor {
	/// <summary>
	/// The LicenseProvider attribute makes LicenseManager.Validate call
	/// ZipStreamExtraValues.GetLicense for this type.
	/// </summary>
	[LicenseProviderAttribute(typeof(ZipStreamExtraValues))]
	[DefaultEvent("OnError")]
  public class ZipStream : System.ComponentModel.Component, ICompressionListener {
    /// <summary>
    /// Used as the key for LockContext and UnlockContext, so while the constructor's temporary
    /// license context is in place only code holding this same object can change
    /// LicenseManager.CurrentContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// The engine that does all the work; every property and method below forwards to it. It is
    /// created with this component as its listener and with syncObj as its lock.
    /// </summary>
    private Archiving.ZipStreamEngine obj;
		/// <summary>
		/// Lock shared with the engine and held by InvokeEvent while it waits for a marshalled
		/// handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key, set from the constructor argument, the RuntimeLicense setter or the
		/// license provider, and checked by RTKCheck.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate, kept so MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob;

    public delegate void OnCompressedDataHandler(object sender, ZipStreamCompressedDataEventArgs e);

    public delegate void OnDecompressedDataHandler(object sender, ZipStreamDecompressedDataEventArgs e);

    public delegate void OnErrorHandler(object sender, ZipStreamErrorEventArgs e);

    private static object httpCtx = null;
    /// <summary>
    /// Returns the cached context object when one is set, otherwise the base lookup; any exception
    /// yields null, so the constructor falls through to ordinary validation.
    /// </summary>
    private static object GetHttpContext()
    {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static object GetHttpContextBase()
    {
      return null;
    }

    public ZipStream() :
      this(null, null)
    {}

    public ZipStream(string rtk) :
      this(null, rtk)
    {}

    public ZipStream(IContainer container) :
      this(container, null)
    {}

    private bool rtk_pass = false;
    /// <summary>
    /// The component joins the container first so the container will dispose it. Engine setup
    /// failures of type ArchiveException2 are swallowed, so construction still succeeds.
    /// </summary>
    public ZipStream(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        this.syncObj = new object();
        obj = new Archiving.ZipStreamEngine(this, this.syncObj);

        // These defaults agree with the DefaultValue attributes on CloseBaseStream,
        // CompressionLevel and InputData, so the designer does not serialize values the user left
        // unchanged.
        obj.SetProductCode("RalnoLor");
        obj.SetBuildNumber("9152");
        obj.SetCloseBaseStream(true);
        obj.SetCompressionLevel(4);
        obj.SetInputData(new Byte[0]);
        obj.SetStreamFormat(0);
      } catch (ArchiveException2) {
      }
      // A key passed in is checked immediately and LicenseManager is skipped entirely; otherwise a
      // license comes from the license context.
      if (rtk != null) {
        this.rtk = rtk;
        this.RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Design time control being used from an ASP 
        // page. Needed because for some reason the
        // license isn't simply fetched for us in this circumstance.
        lock (typeof(System.ComponentModel.LicenseManager))
        {
          // Save the current context (Remote) and set the 
          // CurrentContext to be the local context
          System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
          try 
          {
            System.ComponentModel.LicenseManager.CurrentContext = new RalnoLorLicenseContext();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(ZipStream), this);
          } 
          catch (System.Exception)
          {
              // eat the exception for design time inheritence
          }
          finally 
          {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // Runs the ZipStreamExtraValues provider; the returned license is stored so Dispose can
        // release it.
        this.lob = System.ComponentModel.LicenseManager.Validate(typeof(ZipStream), this);
      }
    }

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which removes the component from its
		/// container and raises Disposed, still runs if releasing the engine or license throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
    
    #region Properties

    [
    ParenthesizePropertyName(true),
    DefaultValue("RalnoLor 2024 - www.componentvendor.example"),
    Description("Information about the component. Click to visit the product web page."),
    Editor(typeof(AboutZipStreamTypeEditor), typeof(System.Drawing.Design.UITypeEditor))
    ]
    public string About {
		  // Returns a fixed string; the empty setter lets designers assign the property without
		  // effect.
		  get {
				return "RalnoLor 2024 [Build 9152]";
			}
			set {}
    }

    [
    Category("ZipStream"),
    DefaultValue(""),
    Description("Runtime license key (derived automatically from the development license)."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)
    ]
    public string RuntimeLicense {
      // A non-empty cached key is returned as is. Otherwise a lookup runs and its result is
      // cached; a failed lookup is ignored and "" is returned instead of null.
      get {
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try { int c=0; this.rtk = LicenseKeyLookup.GetLicenseKey(38, typeof(ZipStream), ref c); } catch (Exception) {}
        return this.rtk ?? "";
      }
      // A null or empty value leaves the current key unchanged, while "-" clears it, so the next
      // get performs a fresh lookup.
      set {
				if (value != null && value.Length > 0) {
	  			this.rtk = value;
				}
				if (value == "-") this.rtk = null;
      }
    }

		/// <summary>
		/// Checks at most once per instance. The flag is set only after CheckLicense returns, so a
		/// check that throws is repeated on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!this.rtk_pass) {
				LicenseKeyLookup.CheckLicense(38, typeof(ZipStream), this.rtk);
				this.rtk_pass = true;
			}
		}

    #endregion

		/// <summary>
		/// The license is nulled after disposal so a second Dispose does not release it again.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null) { this.lob.Dispose(); this.lob = null; }

      if (obj != null) obj.Dispose();
		}

		[Description("This event fires with compressed data.")]
		public event OnCompressedDataHandler OnCompressedData;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCompressedData(byte[] data) {
			if (OnCompressedData != null) {
				ZipStreamCompressedDataEventArgs veArgs = new ZipStreamCompressedDataEventArgs();
				veArgs.Charset = ((ByteConstants)obj).GetCharset();
				veArgs._DataB = data;
				try {
					// Handlers run through InvokeEvent only when InvokeThrough is set and differs
					// from the calling thread's context; otherwise they run directly on the
					// current thread.
					if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnCompressedData, veArgs);
					} else OnCompressedData(this, veArgs);
				} catch (Exception e) {
					// Handler exceptions never reach the Fire caller. They are wrapped with code
					// -1, reported through OnError, then handed to the engine.
					ArchiveException2 ipe = new ArchiveException2(e, -1, "An unhandled error occurred in the CompressedData event handler: " + e.Message);
					ReportEventError(ipe);
					obj.HandleEventError(ipe);
				}
			}
		}

		[Description("This event fires with decompressed data.")]
		public event OnDecompressedDataHandler OnDecompressedData;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDecompressedData(byte[] data) {
			if (OnDecompressedData != null) {
				ZipStreamDecompressedDataEventArgs veArgs = new ZipStreamDecompressedDataEventArgs();
				veArgs.Charset = ((ByteConstants)obj).GetCharset();
				veArgs._DataB = data;
				try {
					if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnDecompressedData, veArgs);
					} else OnDecompressedData(this, veArgs);
				} catch (Exception e) {
					ArchiveException2 ipe = new ArchiveException2(e, -1, "An unhandled error occurred in the DecompressedData event handler: " + e.Message);
					ReportEventError(ipe);
					obj.HandleEventError(ipe);
				}
			}
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				ZipStreamErrorEventArgs veArgs = new ZipStreamErrorEventArgs();
				veArgs.Charset = ((ByteConstants)obj).GetCharset();
				veArgs._ErrorCode = errorCode;
				veArgs._Description = description;
				try {
					if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
						InvokeEvent(OnError, veArgs);
					} else OnError(this, veArgs);
				} catch (Exception e) {
					ArchiveException2 ipe = new ArchiveException2(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.HandleEventError(ipe);
				}
			}
		}

		/// <summary>
		/// Raises OnError synchronously on the calling thread, using the wrapped exception's code
		/// and description.
		/// </summary>
		private void ReportEventError(ArchiveException2 ce) {
			if (OnError != null) {
        ZipStreamErrorEventArgs veArgs = new ZipStreamErrorEventArgs();
        veArgs._ErrorCode = ce.GetCode();
        veArgs._Description = ce.GetDescription();
        OnError(this, veArgs);
      }
		}

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
		public SynchronizationContext InvokeThrough {
			// When this is null, or equals the raising thread's SynchronizationContext.Current,
			// events run synchronously on the raising thread.
			get { return this.invoker; }
			set { this.invoker = value; }
		}
    private SynchronizationContext invoker;

		/// <summary>
		/// Post is asynchronous, so the caller polls the finished flag every 10 ms while holding
		/// syncObj until the handler completes, which makes the call blocking. DynamicInvoke wraps
		/// handler exceptions in TargetInvocationException; InnerException unwraps that, and the
		/// rethrow lands in the calling Fire method's catch.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// The finished and handlerError locals are captured by the lambda and shared
				// between the posted callback and the waiting thread.
				this.invoker.Post((obj) => {
					try {
						onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
					} catch (Exception ex) {
						handlerError = ex.InnerException ?? ex;
					} finally {
						finished = true;
					}
				},
				null);
				while (!finished) MonitorHelper.Wait(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Forwards directly to the engine, with no exception conversion.
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		[
		Browsable(true),
		Description("Whether or not to close the underlying stream."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(true),
		Category("ZipStream")
		]
		public bool CloseBaseStream {
			// Like the other engine-backed members, this forwards the call and rethrows only
			// ArchiveException2 as RalnoLorException tagged "ZipStream"; any other exception
			// passes through unchanged.
			get {
				try {
					return obj.GetCloseBaseStream();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
			set {
				try {
					obj.SetCloseBaseStream(value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}
		[
		Browsable(true),
		Description("The compression level to use."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(((int)(4))),
		Category("ZipStream")
		]
		public int CompressionLevel {
			get {
				try {
					return obj.GetCompressionLevel();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
			set {
				try {
					obj.SetCompressionLevel(value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}

		[
		Browsable(false),
		Description("Specifies the data to compress or decompress."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("ZipStream")
		]
		public byte[] InputDataB {
			get {
				try {
					return obj.GetInputData();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
			set {
				try {
					// The array is cloned, so later edits by the caller to their array do not
					// reach the engine; null is passed on as null.
					obj.SetInputData((value != null ? (byte[])value.Clone() : null));
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}
		[
		Browsable(true),
		Description("Specifies the data to compress or decompress."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(""),
		Category("ZipStream")
		]
		public string InputData {
			get {
				try {
					// The text is converted to and from bytes with the engine's charset, so after
					// setting a string, InputDataB returns that string's bytes in that charset.
					return TextCodec2.Decode(obj.GetInputData(), ((ByteConstants)obj).GetCharset());
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
			set {
				try {
					obj.SetInputData(TextCodec2.Encode(value, ((ByteConstants)obj).GetCharset()));
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}

		/// <summary>
		/// Only the given range becomes input. For example, offset 2 and length 3 use value[2],
		/// value[3] and value[4].
		/// </summary>
		public void SetInputData(byte[] value, int offset, int length) {
		  try {
					obj.SetInputData(PathHelper.CopyRange(value, offset, length));
      } catch (ArchiveException2 ralnolorException) {
        throw (new RalnoLorException(ralnolorException, "ZipStream"));
      }
    }
		[
		Browsable(false),
		Description("The output data after compression or decompression."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("ZipStream"),
		ReadOnly(true)
		]
		public byte[] OutputDataB {
			get {
				try {
					return obj.GetOutputData();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}
		[
		Browsable(false),
		Description("The output data after compression or decompression."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DefaultValue(""),
		Category("ZipStream")
		]
		public string OutputData {
			get {
				try {
					return TextCodec2.Decode(obj.GetOutputData(), ((ByteConstants)obj).GetCharset());
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}
		[
		Browsable(true),
		Description("The stream format to use."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(((ZipStreamStreamFormats)(ZipStreamStreamFormats.sfDeflate))),
		Category("ZipStream")
		]
		public ZipStreamStreamFormats StreamFormat {
			get {
				try {
					// Casts between int and the enum are not range-checked by C#, so any integer
					// reaches the engine, and an unknown engine value comes back as an unnamed
					// enum value.
					return (ZipStreamStreamFormats)obj.GetStreamFormat();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
			set {
				try {
					obj.SetStreamFormat((int)value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException, "ZipStream"));
				}
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="CompressBlock"]/*' />
    public void CompressBlock(Boolean lastBlock) {
			// RTKCheck sits outside the try, so a license failure propagates as whatever
			// CheckLicense throws rather than as a RalnoLorException, and it happens before the
			// engine is touched.
			RTKCheck();
			try {
				obj.CompressBlock(lastBlock);
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="CompressData"]/*' />
    public void CompressData() {
			RTKCheck();
			try {
				obj.CompressData();
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="Config"]/*' />
    public string Config(string configurationString) {
      // These exact, case-sensitive keys are answered locally without RTKCheck or the engine.
      if (configurationString == "NodeID") return NodeInfo.GetNodeId();
      else if (configurationString == "BuildInfo") return "24.0.9152";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseKeyLookup.GetLicenseInfo(38, typeof(ZipStream), this.rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        // The text after "SetEditionAndPlat=" is passed on, and "" is returned.
        LicenseKeyLookup.SetEditionAndPlat(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }

      // The prefix match ignores case and leading or trailing spaces. "UseFIPSCompliantAPI=true"
      // has an '=' after the start, so the FIPS license is checked before the engine sees it; a
      // bare "UseFIPSCompliantAPI" read skips that check.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase)) {
        if (configurationString.IndexOf("=") > 0) {
          LicenseKeyLookup.CheckFipsLicense(this.rtk);
        }
      }
      // Every key not handled above requires the runtime check and is then answered by the engine.
      RTKCheck();
      try {
        return obj.Config(configurationString);
      } catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
      }
		}

    /// <include file='docs.xml' path='docs/method[@name="DecompressBlock"]/*' />
    public void DecompressBlock() {
			RTKCheck();
			try {
				obj.DecompressBlock();
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="DecompressData"]/*' />
    public void DecompressData() {
			RTKCheck();
			try {
				obj.DecompressData();
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="GetCompressionStream"]/*' />
    public System.IO.Stream GetCompressionStream(System.IO.Stream baseStream) {
			RTKCheck();
			try {
				// The base stream is cast to ArchiveStream2, so a stream of any other type throws
				// InvalidCastException rather than an RalnoLorException.
				return (System.IO.Stream)obj.GetCompressionStream((ArchiveStream2)baseStream);
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="GetDecompressionStream"]/*' />
    public System.IO.Stream GetDecompressionStream(System.IO.Stream baseStream) {
			RTKCheck();
			try {
				return (System.IO.Stream)obj.GetDecompressionStream((ArchiveStream2)baseStream);
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

    /// <include file='docs.xml' path='docs/method[@name="Reset"]/*' />
    public void Reset() {
			RTKCheck();
			try {
				obj.Reset();
			} catch (ArchiveException2 ralnolorException) {
				throw (new RalnoLorException(ralnolorException, "ZipStream"));
			}
		}

	}

  #region Nested Classes


  #region IList JARFiles

  /// <summary>
  /// The ExpandableObjectConverter lets a property grid expand the entry's properties. Each member
  /// forwards to one wrapped ArchiveEntry2 and converts its ArchiveException2 into
  /// RalnoLorException without a component name.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class JARFile : ICloneable, IDisposable, IDescriptiveProps {

    private Archiving.ArchiveEntry2 obj = null;

    #region Constructors

    public JARFile() {
      obj = new Archiving.ArchiveEntry2();
    }

    public JARFile(string decompressedName) {
      obj = new Archiving.ArchiveEntry2(decompressedName);
    }

    public JARFile(string compressedName, string decompressedName) {
      obj = new Archiving.ArchiveEntry2(compressedName, decompressedName);
    }

    public JARFile(string compressedName, System.IO.Stream inputStream) {
      // A stream that is not an ArchiveStream2 fails the cast with InvalidCastException before any
      // entry is built.
      obj = new Archiving.ArchiveEntry2(compressedName, (ArchiveStream2)inputStream);
    }

    #endregion

    /// <summary>
    /// Shares the given entry rather than copying it, so edits through this wrapper change the
    /// stored entry; JARFileList relies on this.
    /// </summary>
    internal JARFile(Archiving.ArchiveEntry2 obj) {
        this.obj = obj;
    }

    /// <summary>
    /// Returns the same entry instance the wrapper edits.
    /// </summary>
    internal Archiving.ArchiveEntry2 Unwrap() {
        return this.obj;
    }

    #region Properties

    [DefaultValue(0)]
    public long CompressedDate {
      get {
					try {
						return obj.GetCompressedDate();
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
				set {
					try {
						obj.SetCompressedDate(value);
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
    }

    [DefaultValue("")]
    public string CompressedName {
      get {
				try {
          return obj.GetCompressedName();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
			set {
				try {
					obj.SetCompressedName(value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
    }

    [DefaultValue(-1)]
    public long CompressedSize {
      get {
				try {
					return obj.GetCompressedSize();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
    }

    [DefaultValue("")]
    public string DecompressedName {
      get {
				try {
          return obj.GetDecompressedName();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
			set {
				try {
					obj.SetDecompressedName(value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
    }

    [DefaultValue(-1)]
    public long DecompressedSize {
      get {
				try {
					return obj.GetDecompressedSize();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
    }
    public byte[] InputDataB {
      get {
					try {
						return obj.GetInputData();
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
				set {
					try {
						// Cloned for the same reason as ZipStream.InputDataB: later changes to the
						// caller's array stay out of the entry.
						obj.SetInputData((value != null ? (byte[])value.Clone() : null));
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
    }
    public string InputData {
      get {
					try {
						return TextCodec2.Decode(obj.GetInputData(), ((ICodecSource)obj).GetCharset());
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
				set {
					try {
						obj.SetInputData(TextCodec2.Encode(value, ((ICodecSource)obj).GetCharset()));
					} catch (ArchiveException2 ralnolorException) {
						throw (new RalnoLorException(ralnolorException));
					}
				}
    }
    /// <summary>
    /// The array, offset and length are passed to the entry exactly as given.
    /// </summary>
    public void SetInputData(byte[] inputData, int offset, int length) {
      try {
        obj.SetInputData(inputData, offset, length);
      } catch (ArchiveException2 ralnolorException) {
        throw (new RalnoLorException(ralnolorException));
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public System.IO.Stream InputStream {
      get {
				try {
					return (System.IO.Stream)obj.GetInputStream();
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
      }
			set {
				try {
					// A null value passes the cast; any other non-ArchiveStream2 stream throws
					// InvalidCastException instead of RalnoLorException.
					obj.SetInputStream((ArchiveStream2)value);
				} catch (ArchiveException2 ralnolorException) {
					throw (new RalnoLorException(ralnolorException));
				}
			}
    }

    #endregion

    /// <summary>
    /// Nulling obj makes repeated Dispose calls harmless, but any property or Clone used afterwards
    /// throws NullReferenceException.
    /// </summary>
    public void Dispose() {
      if (this.obj != null && this.obj is IDisposable) {
        ((IDisposable)this.obj).Dispose();
      }
      this.obj = null;
    }

    /// <summary>
    /// Builds a new wrapper around the entry's Clone result instead of sharing the entry.
    /// </summary>
    public object Clone() {
      return new JARFile((Archiving.ArchiveEntry2)this.obj.Clone());;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // An entry that does not implement IDescriptiveProps reports an empty array here and false
      // from GetShouldSerialize.
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(this.obj)).GetDescriptiveProps();
      }
      else return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(this.obj)).GetShouldSerialize();
      }
      else return false;
    }
  }

  /// <summary>
  /// Presents an untyped list of entries as a typed list. Every read wraps the stored item in a new
  /// JARFile, so two reads of the same index give different wrappers over the same entry. Contains,
  /// IndexOf and Remove compare unwrapped entries, not wrappers.
  /// </summary>
  public sealed class JARFileList : ICloneable, IList<JARFile>, ICollection<JARFile>, IEnumerable<JARFile>, IList, ICollection, IEnumerable {

    private IList m_List = null;
    /// <summary>
    /// Fixed at construction. Every mutating member checks it and throws NotSupportedException;
    /// reads are unaffected.
    /// </summary>
    private bool readOnly = false;

    internal JARFileList(IList list, bool readOnly) {
      m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<JARFile> Members

    public void Add(JARFile value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(JARFile value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(JARFile value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, JARFile value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    /// <summary>
    /// IList.Remove returns nothing, so presence is checked first to produce the bool required by
    /// ICollection&lt;T&gt;.
    /// </summary>
    public bool Remove(JARFile value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool result = m_List.Contains(UnwrapHelper(value));
      m_List.Remove(UnwrapHelper(value));
      return result;
    }

    #endregion

    #region ICollection<JARFile> Members

    /// <summary>
    /// Copying stops silently when the array is full; for example, five items copied into a
    /// length-4 array at index 2 fill only slots 2 and 3. WrapHelper returns the already-wrapped
    /// items unchanged.
    /// </summary>
    public void CopyTo(JARFile[] array, int index) {
      IEnumerator e = GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    #endregion

    #region IEnumerable<JARFile> Members

    public IEnumerator<JARFile> GetEnumerator() {
      return new JARFileEnumerator(m_List.GetEnumerator(), new WrapFunc(Wrap));
    }

    #endregion
    #region IList Members

    public int Add(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return m_List.Add(UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return m_List.Contains(UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return m_List.IndexOf(UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Insert(index, UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(m_List[index]);
      }
      set {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Remove(UnwrapHelper(value));
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Enumerates the raw list and wraps each item, with the same silent stop at the array's end.
    /// </summary>
    public void CopyTo(Array array, int index) {
      IEnumerator e = m_List.GetEnumerator();
      while (e.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(e.Current), index++);
    }

    #endregion

    #region Wrap/Unwrap

    /// <summary>
    /// Passing JARFile through lets the backing list hold either type. Any other object must be an
    /// ArchiveEntry2, or the cast throws.
    /// </summary>
    private static object Wrap(object o) {
        if (o is JARFile) return o;
        else return new JARFile((Archiving.ArchiveEntry2)o);
    }

    /// <summary>
    /// An object that is neither an entry nor a JARFile throws InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
        if (o is Archiving.ArchiveEntry2) return o;
        else return ((JARFile)o).Unwrap();
    }

    /// <summary>
    /// Null items map to null in both directions, so null slots survive reads and writes.
    /// </summary>
    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o) {
      return o == null ? null : Unwrap(o);
    }

    #endregion

    #region Other IList Members

    public int Count {
      get { return m_List.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    /// <summary>
    /// Adds clones, so the two lists do not share entries. Going through Add means a read-only
    /// target throws on the first item.
    /// </summary>
    public void AddRange(JARFileList coll) {
      foreach (JARFile obj in coll) {
        this.Add((JARFile)obj.Clone());
      }
    }

    public void Clear() {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get { return this.readOnly; }
    }

    public void RemoveAt(int index) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.RemoveAt(index);
    }

    public JARFile this[int index] {
      get {
        return (JARFile)WrapHelper(m_List[index]);
      }
      set {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        m_List[index] = UnwrapHelper(value);
      }
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return new NativeEnumerator(m_List.GetEnumerator(), new WrapFunc(Wrap));
    }
    #endregion

    #region ICloneable Members

    /// <summary>
    /// Each element is cloned and unwrapped into a new ItemList, nulls are kept, and the copy
    /// inherits the read-only flag.
    /// </summary>
    public object Clone() {
      Archiving.ItemList new_ret_val = new Archiving.ItemList();
      for (int i = 0; i < this.Count; i++) {
        new_ret_val.Add(this[i] == null ? null : UnwrapHelper(this[i].Clone()));
      }
      return new JARFileList(new_ret_val, this.readOnly);
    }

    #endregion

  }

  #endregion



	#region ExtraValues
  /// <summary>
  /// Supplies licenses to LicenseManager.Validate for ZipStream.
  /// </summary>
  internal sealed class ZipStreamExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense
             (LicenseContext context, Type type, Object instance, bool allowExceptions) {
      LicenseKeyLicense license = null;
      // A null context returns null, which LicenseManager.Validate reports as a LicenseException.
      if (context == null) return null;
      // At runtime, a key saved in the context is preferred; an exception while reading it counts
      // as no key.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        try { key = context.GetSavedLicenseKey(type, null); } catch (Exception) {}
        if (key != null) {
          // The license holds the key's bytes in the system default encoding, followed by one zero
          // byte.
          license = new LicenseKeyLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					ZipStream c = ((ZipStream)instance);
					// The instance is cast to ZipStream, so another instance type throws here. The
					// saved key is pushed into RuntimeLicense, so later RTKCheck calls check it.
					c.RuntimeLicense = key;
				}
        if (license != null) return license;
      }

			// At design time, or at runtime without a saved key, a looked-up key is stored in the
			// context, where GetSavedLicenseKey can find it later; a failed lookup stores nothing.
			if (license == null) {
				{ string key = null; int ret = 0; try { key = LicenseKeyLookup.GetLicenseKey(38, type, ref ret); } catch (Exception) {} if (key != null) context.SetSavedLicenseKey(type, key); }
			}
			
      // Returning a license with no key instead of null keeps LicenseManager.Validate from
      // throwing at this point.
      return new LicenseKeyLicense(null);
    }
	}
	#endregion
  #endregion
}
