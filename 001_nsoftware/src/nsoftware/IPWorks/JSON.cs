namespace nsoftware.IPWorks {
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using nsoftware.IPWorks;

/// <summary>   
///   The JSON component allows you to parse and create JSON data.
/// </summary>
/// <remarks>
///   The JSON component provides tools to parse and create JSON data.
///   <para>The JSON component presents the parsed data as a <i>document</i>    that containes a hierarchy of <i>elements</i>.  The data in this    document component displays as three columns of fields.</para><para> An element may hold sub-items, and thus may be    expandable.  Expandable elements have a <b>ChildCount</b>    greater than 0.  Elements that are not expandable have a <b>ChildCount</b> of 0.</para><para> The <b>XPath</b> property points to a specific location in the document.  When set    to a location (or element), the <b>XElement</b>, <b>XText</b>, <b>XChildCount</b>, <b>XAttributes</b>, and <b>XSubTree</b>    properties allow an application to inspect the document at that specific    location.  Iteration is possible through the document's children, and    by looking at the children of children.</para><para> To iterate through the contents of an element, an application changes the <b>XPath</b>    property to point to the object's child (<b>XPath</b> + format(@"ChildEle[@num='{0}']",    iterator).  The legal values for the iterator are from 1 through <b>ChildCount</b>.  To move    through the contents of the child object, an application again modifies the <b>XPath</b>    property.</para><para> The <b>InputFile</b> property is required when parsing a local file.</para><para> Because most JSON data is a dynamic stream and is unsuitable    for local storage, the input is typically presented as a stream of    data as the <b>InputData</b> property is set.</para><para> After the JSON data is parsed, it may be viewed as a source tree, and    text representation of the document is available in the <b>XSubTree</b> property.</para><para> Most data items will be text data.  You may instruct the component to present binary data using a    variety of encodings using the <b>Config</b> method.</para><para><b>Temporary Files</b></para><para>Small data streams are typically kept in memory for performace.  However, if the <b>MaxData</b> size (set by the <b>Config</b> method), the component will use        temporary files, or swap pages on the host operating system, to buffer streams as they are received.  In this way, extremely large streams may        be processed as a limited amount of memory is used regardless of the source stream size.</para><para> To set the location for temporary files, use the <b>Config</b> method.</para><para><b>Building for Mono</b></para><para> The Mono platform includes a metadata tool for marking code as Linkable.  Because the IPWorks component library is statically linkable and uses reflection,        the Mono platform users are advised to modify their build scripts to execute the Mono metadata tool with the '-all' flag set on any        application deployed on the Mono platform using IPWorks.</para>
/// </remarks>
[LicenseProvider(typeof(JSONExtraValues))]
[DefaultEvent("OnStartElement")]
public class JSON : System.ComponentModel.Component, CertificateTools.IXmlContentHandler {
	private CertificateTools.JsonEngine obj; // provider
   private Object syncObj;
   private String rtk;
   private Boolean rtk_pass;
   private SynchronizationContext invoker;

	private static readonly Object licenseManagerLock = new Object();

	#pragma warning disable 0169
	static Object httpCtx = null;

   private static Object GetHttpContext() {
      try {
         return httpCtx ?? GetHttpContextBase();
      }
      catch {
         return null;
      }
   }

   private static Object GetHttpContextBase() {
      return null;
   }
	#pragma warning restore 0169

   System.ComponentModel.License lob = null;

	public JSON() : this(null, null) {
	}

	public JSON(String rtk) : this(null, rtk) {
	}

	public JSON(System.ComponentModel.IContainer container) : this(container, null) {
	}

	public JSON(System.ComponentModel.IContainer container, String rtk) {
		if (container != null) {
			container.Add(this);
		}
      try {
		   // The same syncObj is handed to the engine and is the lock InvokeEvent waits on, so
		   // both sides synchronise on one object.
		   this.syncObj = new Object();
			obj = new CertificateTools.JsonEngine(this, this.syncObj);
         // These starting values match the DefaultValue attributes on the properties: true for
         // BuildDOM and Validate, false for Overwrite, and "" for the strings. If one changes, the
         // attribute must change with it, or the designer will serialise a value it thinks is
         // non-default.
         obj.SetProductName("IPWorks"); 
         obj.SetBuildNumber("9785"); 
   		obj.SetBuildDOM(true); 
  	      obj.SetInputData(""); 
  	      obj.SetInputFile(""); 
  	      obj.SetOutputData(""); 
  	      obj.SetOutputFile(""); 
  	      obj.SetOverwrite(false); 
  	      obj.SetValidate(true); 
  	      obj.SetXElement(""); 
  	      obj.SetXErrorPath(""); 
  	      obj.SetXPath(""); 
  	      obj.SetXText(""); 
	   }
	   catch (CertificateTools.NativeException) {
	   }

	   // An explicit runtime key replaces design-time validation. The early return skips
	   // LicenseManager entirely, so lob stays null and MyDispose has no licence to release.
	   if (rtk != null) {
	      this.rtk = rtk;
	      RTKCheck();
			return;
      }
      // This path swaps in a RuntimeLicenseContext only when a context object exists and the usage
      // mode is Runtime. Every other case falls to the plain Validate call below.
      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
         // The LicenseManager type is locked so that two instances built at the same time do not
         // swap CurrentContext over each other.
         lock(typeof(System.ComponentModel.LicenseManager)) {
            System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
            try {
               System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
               // LockContext stops other code from replacing CurrentContext while Validate runs.
               // It must be undone by UnlockContext with the same lock object, which the finally
               // block does.
               System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
               System.ComponentModel.LicenseManager.Validate(typeof(JSON), this);
            }
            catch (Exception) {
               // ignored
            }
            finally {
               // Unlock comes first and the old context is restored after it, even when Validate
               // throws. Otherwise later licence checks in the process would keep running under
               // the temporary context.
               System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
               System.ComponentModel.LicenseManager.CurrentContext = oldContext;
            }
         }
      }
      else {
   		// Validate throws LicenseException when no valid licence is found, so construction fails
   		// here. The returned License is kept in lob and released in MyDispose.
   		lob = System.ComponentModel.LicenseManager.Validate(typeof(JSON), this);
	   }
	}

   [Description("Information about the component. Click to visit the product web page.")]
	[EditorAttribute("nsoftware.IPWorks.AboutJSONTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[ParenthesizePropertyName(true)]
	[DefaultValue("IPWorks 2026 - www.nsoftware.com")]
	public string About
	{
		// The getter is fixed and the setter ignores every value. This lets a designer write the
		// property back without error.
		get { return "IPWorks 2026 [Build 9785]"; }
		set { }
	}

   [Category("JSON")]
   [Description("Runtime license key (derived automatically from the development license).")]
   [DefaultValue("")]
   [Browsable(false)]
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
   public String RuntimeLicense {
     // A stored non-empty key is returned as is. Otherwise a key is derived once and kept in rtk,
     // and later reads return it without deriving again. Any failure to derive is swallowed and
     // the getter returns "" instead of throwing.
     get {
        if (rtk != null && rtk.Length > 0)
           return rtk;
        try {
          int tm = 0;
          // The 68 here must match the value passed to CheckRuntimeKey and GetLicenseInfo; a key
          // derived with one value is checked against the same one.
          rtk = CertificateTools.LicenseHelper.GetRuntimeKey(68, typeof(JSON), ref tm);
        }
        catch (Exception) {
        }
        return (rtk == null) ? "" : rtk;
     }
     set {
        if (value != null && value.Length > 0) 
           rtk = value;
        // "-" is checked after the length test, so it first lands in rtk and is then cleared to
        // null. Example: "-" gives null, "" or null leave rtk as it was, and "ABC" stores "ABC".
        if (value == "-")
           rtk = null;
     }
   }
   private void RTKCheck() {
      // The key is checked at most once per instance on success. If CheckRuntimeKey throws,
      // rtk_pass stays false, so the next method call checks again and throws again.
      if (!rtk_pass) {
         CertificateTools.LicenseHelper.CheckRuntimeKey(68, typeof(JSON), rtk);
         rtk_pass = true;
      }
   }

   private void MyDispose() {
      // lob is set to null after release so a second Dispose does not release the same licence
      // twice.
      if (lob != null) {
         lob.Dispose();
		 lob = null;
      }
      if (obj != null) {
      	obj.Dispose();
	  }
	}

	/// <summary>
	/// MyDispose runs inside try so that base.Dispose still runs when releasing the licence or the
	/// engine throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		} finally {
			base.Dispose(disposing);
		}
	}

   /// <summary>
   ///   This event is fired for plaintext segments of the input stream.
   /// </summary>
   /// <remarks>
   ///   The Characters event is fired for the plaintext segments of the input stream.  The text    is returned in the text parameter. The look-ahead character is returned in the optional charset parameter.
   /// </remarks>
   [Description("This event is fired for plaintext segments of the input stream.")]
   public event OnCharactersHandler OnCharacters;
   public delegate void OnCharactersHandler(object sender, JSONCharactersEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireCharacters(String text) {
      if (OnCharacters != null) {
         JSONCharactersEventArgs e = new JSONCharactersEventArgs();
         // Charset is read from the engine each time the event fires, not cached, so a change
         // between events shows up in the next one.
         e.Charset = obj.GetCharset();
         e._Text = text;
         try {
            // The event is marshalled only when a context was captured and the caller is on a
            // different one. Otherwise the handler runs inline on the parsing thread.
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnCharacters, e);
            } else {
               OnCharacters(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the Characters event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event fires when the end of a JSON document is encountered.
   /// </summary>
   /// <remarks>
   ///   This event fires when the end of a JSON document is encountered.
   /// </remarks>
   [Description("This event fires when the end of a JSON document is encountered.")]
   public event OnEndDocumentHandler OnEndDocument;
   public delegate void OnEndDocumentHandler(object sender, JSONEndDocumentEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireEndDocument() {
      if (OnEndDocument != null) {
         JSONEndDocumentEventArgs e = new JSONEndDocumentEventArgs();
         e.Charset = obj.GetCharset();
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnEndDocument, e);
            } else {
               OnEndDocument(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the EndDocument event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event is fired when an end-element tag is encountered.
   /// </summary>
   /// <remarks>
   ///   The EndElement event occurs when the parser encounters an end-element tag.  The parameter element is the name of the element that was encountered.    This element must match the element that had its start-element encountered.
   /// </remarks>
   [Description("This event is fired when an end-element tag is encountered.")]
   public event OnEndElementHandler OnEndElement;
   public delegate void OnEndElementHandler(object sender, JSONEndElementEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireEndElement(String element) {
      if (OnEndElement != null) {
         JSONEndElementEventArgs e = new JSONEndElementEventArgs();
         e.Charset = obj.GetCharset();
         e._Element = element;
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnEndElement, e);
            } else {
               OnEndElement(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the EndElement event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   Fired when information is available about errors during data delivery.
   /// </summary>
   /// <remarks>
   ///   The component fires the Error event when it has trouble sending or receiving the data, or    is unable to complete a task (such as a <b>Parse</b> operation).  The primary cause of the event    are noted in the description parameter; however, <b>ErrorCode</b> may sometimes      contain a component-specific code.
   /// </remarks>
   [Description("Fired when information is available about errors during data delivery.")]
   public event OnErrorHandler OnError;
   public delegate void OnErrorHandler(object sender, JSONErrorEventArgs e);

    /// <summary>
    /// A failing OnError handler is recorded on the engine only. Routing it through
    /// ReportEventError would raise OnError again from inside the handler that just failed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireError(int errorCode, String description) {
      if (OnError != null) {
         JSONErrorEventArgs e = new JSONErrorEventArgs();
         e.Charset = obj.GetCharset();
         e._ErrorCode = errorCode;
         e._Description = description;
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnError, e);
            } else {
               OnError(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the Error event handler: " + ex_.Message);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event is fired when a section of ignorable whitespace is encountered.
   /// </summary>
   /// <remarks>
   ///   The IgnorableWhitespace event fires whenever a section of ignorable whitespace in the stream    is encountered. The path to the element is returned in the <i>path</i> parameter, the    whitespace data is returned in the text parameter. The look-ahead character is returned in the optional charset parameter.
   /// </remarks>
   [Description("This event is fired when a section of ignorable whitespace is encountered.")]
   public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;
   public delegate void OnIgnorableWhitespaceHandler(object sender, JSONIgnorableWhitespaceEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireIgnorableWhitespace(String text) {
      if (OnIgnorableWhitespace != null) {
         JSONIgnorableWhitespaceEventArgs e = new JSONIgnorableWhitespaceEventArgs();
         e.Charset = obj.GetCharset();
         e._Text = text;
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnIgnorableWhitespace, e);
            } else {
               OnIgnorableWhitespace(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event fires with the JSON data being written.
   /// </summary>
   /// <remarks>
   ///   The text parameter contains parts of the JSON data being written.  Aggregate text in order    to present a complete JSON document.
   /// </remarks>
   [Description("This event fires with the JSON data being written.")]
   public event OnJSONHandler OnJSON;
   public delegate void OnJSONHandler(object sender, JSONJSONEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireJSON(String text) {
      if (OnJSON != null) {
         JSONJSONEventArgs e = new JSONJSONEventArgs();
         e.Charset = obj.GetCharset();
         e._Text = text;
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnJSON, e);
            } else {
               OnJSON(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the JSON event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event fires when the start of a new JSON document is encountered.
   /// </summary>
   /// <remarks>
   ///   This event fires when the start of a new JSON document is encountered.
   /// </remarks>
   [Description("This event fires when the start of a new JSON document is encountered.")]
   public event OnStartDocumentHandler OnStartDocument;
   public delegate void OnStartDocumentHandler(object sender, JSONStartDocumentEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireStartDocument() {
      if (OnStartDocument != null) {
         JSONStartDocumentEventArgs e = new JSONStartDocumentEventArgs();
         e.Charset = obj.GetCharset();
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnStartDocument, e);
            } else {
               OnStartDocument(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the StartDocument event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }
   /// <summary>
   ///   This event is fired when a new element is encountered in the document.
   /// </summary>
   /// <remarks>
   ///   The StartElement event occurs when the parser encounters a new element in the document.    The name of the element as it appears in the document is passed to the element parameter.
   /// </remarks>
   [Description("This event is fired when a new element is encountered in the document.")]
   public event OnStartElementHandler OnStartElement;
   public delegate void OnStartElementHandler(object sender, JSONStartElementEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public void FireStartElement(String element) {
      if (OnStartElement != null) {
         JSONStartElementEventArgs e = new JSONStartElementEventArgs();
         e.Charset = obj.GetCharset();
         e._Element = element;
         try {
            if (invoker != null && invoker != SynchronizationContext.Current) {
               InvokeEvent(OnStartElement, e);
            } else {
               OnStartElement(this, e);
            }
         }
        catch (Exception ex_) {
        CertificateTools.NativeException exc_ = new CertificateTools.NativeException(ex_, -1, "An unhandled error occurred in the StartElement event handler: " + ex_.Message);
         ReportEventError(exc_);
         obj.SetEventError(exc_);
      }

      }
   }


	/// <summary>
	/// OnError is raised directly on the current thread here, not through the invoker. Charset is
	/// left at its default of 0.
	/// </summary>
	private void ReportEventError(CertificateTools.NativeException ce) {
 		if (OnError != null) {
				JSONErrorEventArgs e = new JSONErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				this.OnError(this, e);
		}
	}

   [Description("If set to a valid Control, all event calls are synchronized through it.")]
   [DefaultValue(null)]
   [Browsable(true)]
   public SynchronizationContext InvokeThrough
   {
      // Both accessors always throw on this target. Reading the property, even from a designer,
      // raises the component's own exception type.
      get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "JSON"); }
      set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "JSON"); }
   }
   
	/// <summary>
	/// The handler is posted to the captured context, and the calling thread waits under syncObj
	/// until it has run. Any changes the handler makes to the event args are in place when the Fire
	/// method returns.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		bool finished;
		System.Exception handlerError = null;
		lock (this.syncObj) {
			finished = false;
			this.invoker.Post(delegate(object state) {
				try {
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
				} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
					finished = true;
				}
			}, null);
			// The loop polls in 10 ms steps instead of waiting for one signal. A slow handler
			// therefore costs at most one extra step of delay after it finishes.
			while (!finished) {
				CertificateTools.ThreadWaiter.Wait(this.syncObj, 10);
			}
			if (handlerError != null) throw handlerError;
		}
	}



  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public Object SyncRoot {
      get {
         // SyncRoot is stored by the engine, not here, so both get and set go straight through.
         return obj.GetSyncRoot();
      }
      set {
       obj.SetSyncRoot(value);
      }
  }


  /// <summary>
  ///    When True, an internal object model of the JSON document is created.
  /// </summary>
  /// <remarks>
  ///    When set to True (the default), the component will build a local document model that is available using    the XPath methods.  Setting to False will skip building the document in memory.
  /// </remarks>
  [Category("JSON")]
  [Description("When True, an internal object model of the JSON document is created.")]
  [DefaultValue(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public Boolean BuildDOM
   {
     get {
        // A NativeException from the engine is rethrown as the component's exception type tagged
        // "JSON". Any other exception type passes through unchanged. Every wrapper below follows
        // this rule.
        try {
          return obj.GetBuildDOM();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetBuildDOM(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes the JSON data to parse.
  /// </summary>
  /// <remarks>
  ///    This property specifies the JSON data to <b>Parse</b>.      Reset the value of this property to an empty string before parsing.     You can set the <b>XPath</b> property to move the document forward, as desired.
  /// </remarks>
  [Category("JSON")]
  [Description("This property includes the JSON data to parse.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String InputData
   {
     get {
        try {
          return obj.GetInputData();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetInputData(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property specifies the file to process.
  /// </summary>
  /// <remarks>
  ///    This property specifies the file to process.      To use this property, set <b>InputData</b> to an empty string and pass the path to the file in <b>InputFile</b>.
  /// </remarks>
  [Category("JSON")]
  [Description("This property specifies the file to process.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String InputFile
   {
     get {
        try {
          return obj.GetInputFile();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetInputFile(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes the output JSON after processing.
  /// </summary>
  /// <remarks>
  ///    This property includes the output JSON after processing; this property should be used instead    of the <b>JSON</b> event if the component is being used interactively.    If left empty, the JSON output will be sent to the    <b>OutputFile</b> ifspecified.
  /// </remarks>
  [Category("JSON")]
  [Description("This property includes the output JSON after processing.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String OutputData
   {
     get {
        try {
          return obj.GetOutputData();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetOutputData(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This is the path to a local file where the output will be written.
  /// </summary>
  /// <remarks>
  ///    This is the file that the component will save the output data to if <b>OutputData</b>      is not specified. The component will automatically detect output formatting from the extension of the file.
  /// </remarks>
  [Category("JSON")]
  [Description("This is the path to a local file where the output will be written.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String OutputFile
   {
     get {
        try {
          return obj.GetOutputFile();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetOutputFile(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property indicates whether or not the component should overwrite files.
  /// </summary>
  /// <remarks>
  ///    When set to <b> true</b>, the component overwrites the destination    file.    If this property is set to <b>false</b> (default ), the component will fail with an appropriate error    if the destination file exists prior to delivery.
  /// </remarks>
  [Category("JSON")]
  [Description("This property indicates whether or not the component should overwrite files.")]
  [DefaultValue(false)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public Boolean Overwrite
   {
     get {
        try {
          return obj.GetOverwrite();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetOverwrite(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property controls whether documents are validated during parsing.
  /// </summary>
  /// <remarks>
  ///    Setting this property to True (the default) indicates that the component should verify JSON    validity while parsing.
  /// </remarks>
  [Category("JSON")]
  [Description("This property controls whether documents are validated during parsing.")]
  [DefaultValue(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public Boolean Validate
   {
     get {
        try {
          return obj.GetValidate();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetValidate(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes a collection of child elements of the current element.
  /// </summary>
  /// <remarks>
  ///    This property represents all of the child elements of the current element.  This is typically set whenever the query property is changed.  The set of elements included in this collection may be iterated to discover the properties of each child element.
  /// </remarks>
  [Category("JSON")]
  [Description("This property includes a collection of child elements of the current element.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(false)]
  public JSONElementList XChildren
  {
     get {
        try {
          // Each read builds a new JSONElementList, so code that iterates children should read
          // this property once and keep the result.
          return new JSONElementList(obj.GetXChildren(), false);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
  }


  /// <summary>
  ///    This property includes the name of the current element.
  /// </summary>
  /// <remarks>
  ///    This property returns the name of the current element.
  /// </remarks>
  [Category("XPath")]
  [Description("This property includes the name of the current element.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String XElement
   {
     get {
        try {
          return obj.GetXElement();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetXElement(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property indicates the data type of the current element.
  /// </summary>
  /// <remarks>
  ///    This property indicates whether the type is an object, array, integer, float, string, boolean, or null.
  /// </remarks>
  [Category("JSON")]
  [Description("This property indicates the data type of the current element.")]
  [DefaultValue(JSONXElementTypes.etObject)]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
   public JSONXElementTypes XElementType
   {
     get {
        try {
          // The engine's integer is cast straight to the enum, and C# raises no error for a value
          // with no named member. Callers that switch on it need a default branch.
          return (JSONXElementTypes) obj.GetXElementType();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes an XPath to check the server response for errors.
  /// </summary>
  /// <remarks>
  ///    This property specifies an XPath (e.g. "fault") to look for in the response, to check whether an error occurred with the server while processing the request. If the element is detected, an error is fired with the details.
  /// </remarks>
  [Category("JSON")]
  [Description("This property includes an XPath to check the server response for errors.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String XErrorPath
   {
     get {
        try {
          return obj.GetXErrorPath();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetXErrorPath(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    The parent of the current element.
  /// </summary>
  /// <remarks>
  ///    This property returns a pointer to the parent of the current element.
  /// </remarks>
  [Category("XPath")]
  [Description("The parent of the current element.")]
  [DefaultValue("")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
   public String XParent
   {
     get {
        try {
          return obj.GetXParent();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property provides a way to point to a specific element in the response.
  /// </summary>
  /// <remarks>
  ///    Point to specific elements in the response by setting this property to an    XPath expression.  The caret '^' may be used to specify relative paths.    See the BUILDDOM option for more information.
  /// </remarks>
  [Category("XPath")]
  [Description("This property provides a way to point to a specific element in the response.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String XPath
   {
     get {
        try {
          return obj.GetXPath();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetXPath(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes a snapshot of the current element in the document.
  /// </summary>
  /// <remarks>
  ///    This property includes a a snapshot of the XML document with the root located    at the current element.  The document includes the complete current element and all    descendents.
  /// </remarks>
  [Category("XPath")]
  [Description("This property includes a snapshot of the current element in the document.")]
  [DefaultValue("")]
  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
   public String XSubTree
   {
     get {
        try {
          return obj.GetXSubTree();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


  /// <summary>
  ///    This property includes the text of the current element.
  /// </summary>
  /// <remarks>
  ///    This property returns the text of the current element.  The content will be text or binary data    depending upon the underlying data and the formatting options.
  /// </remarks>
  [Category("XPath")]
  [Description("This property includes the text of the current element.")]
  [DefaultValue("")]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
   public String XText
   {
     get {
        try {
          return obj.GetXText();
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
     set {
        try {
          obj.SetXText(value);
        }
        catch(CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
        }
     }
}


   public String Config(String configurationString) {
      // The fixed keys below are answered before RTKCheck, so NodeID, BuildInfo, MajorVersion,
      // LicenseInfo and SetEditionAndPlat= all work before the runtime key has passed. The ==
      // compare is ordinal and case-sensitive, so "nodeid" goes to the engine instead.
      if (configurationString == "NodeID")
         return CertificateTools.NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo")
         return "26.0.9785";
      if (configurationString == "MajorVersion")
         return "26";
      if (configurationString == "LicenseInfo") 
         return CertificateTools.LicenseHelper.GetLicenseInfo(68, typeof(JSON), rtk, "");
      // The text after "SetEditionAndPlat=" is passed on as is. Example: "SetEditionAndPlat=X"
      // passes "X", and a bare "SetEditionAndPlat=" passes "".
      if (configurationString != null && configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
         CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
         return "";
      }
		// This match ignores case and leading or trailing blanks, and needs an '=' somewhere past
		// the first character. Example: " usefipscompliantapi=true" matches, while
		// "UseFIPSCompliantAPI" alone does not enable FIPS. In both cases the string still goes on
		// to the engine below.
		if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			CertificateTools.LicenseHelper.EnableFips(rtk);
		}
		
      // Every other key, including null, requires the runtime key check before the engine sees it.
      RTKCheck();
      try {
         return obj.Config(configurationString);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Ends a JSON array element.
    /// </summary>
    /// <remarks>
    ///   EndArray must be called to end an array element.         No check is performed to match arrays with StartArray.
    /// </remarks>
   public void EndArray() {
      RTKCheck();
      try {
         // EndArray and EndObject pass straight through, so the nesting of Start and End calls is
         // the caller's to keep balanced.
         obj.EndArray();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Ends a JSON object element.
    /// </summary>
    /// <remarks>
    ///   EndObject must be called to end an object element.         No check is performed to match objects with StartObject.
    /// </remarks>
   public void EndObject() {
      RTKCheck();
      try {
         obj.EndObject();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Flushes saved data to output.
    /// </summary>
    /// <remarks>
    ///   Flush may be used in cases where there is a lot of output being generated and any data      not being held by the object model needs to be sent to the <b>OnJSON</b> event.      Such cases happen when <b>BuildDOM</b> is false or when the component runs low on memory.
    /// </remarks>
   public void Flush() {
      RTKCheck();
      try {
         obj.Flush();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Verifies the presence of an element specified by the XPath.
    /// </summary>
    /// <remarks>
    ///    This method allows for verifying that an element specified by the <B>XPath</B>    exists. This method can return before the document is fully loaded if the <B>XPath</B>    specified refers to an element located in the existing/loaded part of the document (DOM).
    /// </remarks>
    /// <param name="XPath">The XPath referring to the element to check for presence.</param>
   public Boolean HasXPath(String XPath) {
      RTKCheck();
      try {
         // HasXPath and TryXPath both take a path; TryXPath returns false for a missing element
         // instead of raising an exception.
         return obj.HasXPath(XPath);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Inserts a name/value pair at the specified position within an object.
    /// </summary>
    /// <remarks>
    ///    This method inserts a name value pair at the specified position within an object.    The value can be another JSON object or array.
    /// </remarks>
    /// <param name="name">The name part of the name/value pair.</param>
    /// <param name="value">The value part of the name/value pair.</param>
    /// <param name="valueType">The type of the value.</param>
    /// <param name="position">The position to insert the name/value pair.</param>
   public void InsertProperty(String name, String value, int valueType, int position) {
      RTKCheck();
      try {
         obj.InsertProperty(name, value, valueType, position);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Inserts a value at the specified position within an array.
    /// </summary>
    /// <remarks>
    ///    This method inserts a value at the specified position within an array.    The value can be another JSON object or array.
    /// </remarks>
    /// <param name="value">The value part of the name/value pair.</param>
    /// <param name="valueType">The type of the value.</param>
    /// <param name="position">The position to insert the value.</param>
   public void InsertValue(String value, int valueType, int position) {
      RTKCheck();
      try {
         obj.InsertValue(value, valueType, position);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Parse the JSON data.
    /// </summary>
    /// <remarks>
    ///   Parse parses the JSON data.  This method should be called only after <b>InputFile</b> or <b>InputData</b> have been set.
    /// </remarks>
   public void Parse() {
      // Parse, like every method in this block, runs RTKCheck before touching the engine. An
      // instance whose key fails therefore throws before any input is read.
      RTKCheck();
      try {
         obj.Parse();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Writes the name of a name/value pair within an object.
    /// </summary>
    /// <param name="name">The name element to write.</param>
   public void PutName(String name) {
      RTKCheck();
      try {
         obj.PutName(name);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Writes a name/value JSON pair with a specified value type.
    /// </summary>
    /// <remarks>
    ///   This method writes a name/value element with a specified value type while ensuring the elements are properly escaped.
    /// </remarks>
    /// <param name="name">The name element to write.</param>
    /// <param name="value">The value element to write.</param>
    /// <param name="valueType">The type of the value element to write.</param>
   public void PutProperty(String name, String value, int valueType) {
      RTKCheck();
      try {
         obj.PutProperty(name, value, valueType);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Writes raw JSON text.
    /// </summary>
    /// <remarks>
    ///    The PutRaw method outputs raw JSON text with no escaping applied.
    /// </remarks>
    /// <param name="text">The value to output.</param>
   public void PutRaw(String text) {
      RTKCheck();
      try {
         // The text is written with no escaping, so a caller passing untrusted text decides the
         // shape of the output.
         obj.PutRaw(text);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

   /// <summary>
   ///   Writes a JSON value with a specified value type.
   /// </summary>
   /// <remarks>
   ///    This method writes a  value with a specified value type.       It outputs the JSON value properly escaping the value.
   /// </remarks>
   /// <param name="value">The value to write.</param>
   /// <param name="valueType">The type of the value to write.</param>
   public void PutValue(String value, int valueType) {
      RTKCheck();
      try {
         obj.PutValue(value, valueType);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Removes the current element.
    /// </summary>
    /// <remarks>
    ///    Remove removes the current element (specified by the XPath property) from the document.
    /// </remarks>
   public void Remove() {
      RTKCheck();
      try {
         obj.Remove();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Reset the component.
    /// </summary>
    /// <remarks>
    ///    The Reset method resets the component to default settings, removes and frees up any document structures that have been built by the component and frees any resources being held by the component.
    /// </remarks>
   public void Reset() {
      RTKCheck();
      try {
         obj.Reset();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Writes the DOM to a local file.
    /// </summary>
    /// <remarks>
    ///    Save writes the input to the local file specified by the     <b>InputFile</b> property. 
    /// </remarks>
   public void Save() {
      RTKCheck();
      try {
         obj.Save();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   SetInputStream sets the input stream that the component reads from.
    /// </summary>
    /// <remarks>
    ///    SetInputStream sets the input stream that the component reads from.
    /// </remarks>
    /// <param name="inputStream">input stream.</param>
   public void SetInputStream(System.IO.Stream inputStream) {
      RTKCheck();
      try {
         // The caller's Stream is wrapped before it is handed to the engine. The wrapper reads
         // from or writes to the same stream, so its position moves as the engine works.
         obj.SetInputStream(Asn1Support.ByteStream.FromStream(inputStream));
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Sets the name of a JSON name/value pair.
    /// </summary>
    /// <remarks>
    ///   This method sets the name of a JSON name/value pair.
    /// </remarks>
    /// <param name="name">The name element to set.</param>
   public void SetName(String name) {
      RTKCheck();
      try {
         obj.SetName(name);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   SetOutputStream sets the output stream that the component writes to.
    /// </summary>
    /// <remarks>
    ///    SetOutputStream sets the output stream that the component writes to.
    /// </remarks>
    /// <param name="outputStream">output stream.</param>
   public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try {
         // As with the input stream, the caller keeps the stream and is responsible for it. This
         // wrapper does not close it.
         obj.SetOutputStream(Asn1Support.ByteStream.FromStream(outputStream));
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Sets the value of a JSON value with a specified value type.
    /// </summary>
    /// <remarks>
    ///   This method sets the value of a JSON value with a specified value type.
    /// </remarks>
    /// <param name="value">The value element to set.</param>
    /// <param name="valueType">The type of the value element to set.</param>
   public void SetValue(String value, int valueType) {
      RTKCheck();
      try {
         obj.SetValue(value, valueType);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Starts a JSON array element.
    /// </summary>
    /// <remarks>
    ///   StartArray must be called to start an array element.        EndArray must be called to end the array element.
    /// </remarks>
   public void StartArray() {
      RTKCheck();
      try {
         obj.StartArray();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Starts a JSON object element.
    /// </summary>
    /// <remarks>
    ///   StartObject must be called to start an object element.        EndObject must be called to end the object element.
    /// </remarks>
   public void StartObject() {
      RTKCheck();
      try {
         obj.StartObject();
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }

    /// <summary>
    ///   Examines, but does not throw an exception for a missing element specified by the XPath.
    /// </summary>
    /// <remarks>
    ///    This method allows for verifying that an element specified by the <B>XPath</B>    exists, but does not throw an exception when it's missing.    It can be used to distinguish an empty string value from a missing element.
    /// </remarks>
    /// <param name="xpath">The xpath referring to the element to check for presence.</param>
   public Boolean TryXPath(String xpath) {
      RTKCheck();
      try {
         return obj.TryXPath(xpath);
      }
      catch (CertificateTools.NativeException e) {
          throw new IPWorksException(e, "JSON"); 
      }
   }


}

// *************************************************************************
// *************** The following code is not browsable *********************
// *************************************************************************
#pragma warning disable 1591

public class JSONCharactersEventArgs : EventArgs { 
	/// <summary>
	/// The Fire methods write the public _Text field directly; handlers read it through the
	/// read-only Text getter. Every args class below follows the same pattern.
	/// </summary>
	public String _Text;
	public String Text
	{
		get { return _Text; }
	}

   /// <summary>
   /// Charset is a public field filled from the engine in each Fire method. Args built in
   /// ReportEventError leave it null.
   /// </summary>
   public string Charset;
}

public class JSONEndDocumentEventArgs : EventArgs { 

   public string Charset;
}

public class JSONEndElementEventArgs : EventArgs { 
	public String _Element;
	public String Element
	{
		get { return _Element; }
	}

   public string Charset;
}

public class JSONErrorEventArgs : EventArgs { 
	public int _ErrorCode;
	public int ErrorCode
	{
		get { return _ErrorCode; }
	}

	public String _Description;
	public String Description
	{
		get { return _Description; }
	}

   public string Charset;
}

public class JSONIgnorableWhitespaceEventArgs : EventArgs { 
	public String _Text;
	public String Text
	{
		get { return _Text; }
	}

   public string Charset;
}

public class JSONJSONEventArgs : EventArgs { 
	public String _Text;
	public String Text
	{
		get { return _Text; }
	}

   public string Charset;
}

public class JSONStartDocumentEventArgs : EventArgs { 

   public string Charset;
}

public class JSONStartElementEventArgs : EventArgs { 
	public String _Element;
	public String Element
	{
		get { return _Element; }
	}

   public string Charset;
}

#pragma warning restore 1591
}
