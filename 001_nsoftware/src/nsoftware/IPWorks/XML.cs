/*
 * Wraps a CertificateTools.XmlEngine as a .NET component: properties and methods forward to one
 * engine instance and turn its NativeException into IPWorksException. Apart from a few Config
 * keys, each method call first passes RTKCheck. The engine calls back into the Fire methods, which
 * build argument objects and raise the matching public events. If a handler throws, its exception
 * is reported to OnError and then handed back to the engine through SetEventError. The constructor
 * creates the engine with default settings and validates the license, either from a supplied
 * runtime key or through LicenseManager. Dispose releases the license object and the engine.
 */
using nsoftware.BribeNex;
using System;
using System.ComponentModel;

using CertificateTools;
using Asn1Support;
namespace nsoftware.IPWorks {
  /// <summary>
  /// DefaultEvent makes OnXML the event a designer opens by default. LicenseManager.Validate,
  /// called from the constructor, uses the provider type named in the LicenseProvider attribute.
  /// The class also implements the engine's listener interface, so the engine can call the public
  /// Fire methods below.
  /// </summary>
  [DefaultEvent("OnXML")]
  [LicenseProviderAttribute(typeof(XMLExtraValues))]
  public class XML : System.ComponentModel.Component, CertificateTools.IXmlParserListener {
    /* Event Definitions*/
    #region Event Handler Delegates
    public delegate void OnCharactersHandler(object sender, XMLCharactersEventArgs e);
    /// <summary>
    /// Each delegate takes the sender, which is always this component, and an argument object
    /// filled in by the matching Fire method.
    /// </summary>
    public delegate void OnCommentHandler(object sender, XMLCommentEventArgs e);
    public delegate void OnEndElementHandler(object sender, XMLEndElementEventArgs e);
    public delegate void OnEndPrefixMappingHandler(object sender, XMLEndPrefixMappingEventArgs e);
    public delegate void OnErrorHandler(object sender, XMLErrorEventArgs e);
    public delegate void OnEvalEntityHandler(object sender, XMLEvalEntityEventArgs e);
    public delegate void OnIgnorableWhitespaceHandler(object sender, XMLIgnorableWhitespaceEventArgs e);
    public delegate void OnMetaHandler(object sender, XMLMetaEventArgs e);
    public delegate void OnPIHandler(object sender, XMLPIEventArgs e);
    public delegate void OnSpecialSectionHandler(object sender, XMLSpecialSectionEventArgs e);
    public delegate void OnStartElementHandler(object sender, XMLStartElementEventArgs e);
    public delegate void OnStartPrefixMappingHandler(object sender, XMLStartPrefixMappingEventArgs e);
    public delegate void OnXMLHandler(object sender, XMLXMLEventArgs e);
    #endregion
    /// <summary>
    /// Static, so every instance uses the same token. UnlockContext must receive the same object
    /// that was passed to LockContext, or the unlock does not match the lock.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// Static cache consulted first by GetHttpContext. While it is null, the fallback
    /// GetHttpContextBase is used.
    /// </summary>
    private static object httpCtx = null;
    /// <summary>
    /// Returns the cached context if one is set, otherwise the result of GetHttpContextBase. Any
    /// exception is swallowed and turned into null, so the constructor's test of this value cannot
    /// throw from here.
    /// </summary>
    private static object GetHttpContext() {
      try { if (httpCtx != null) return httpCtx; else return GetHttpContextBase(); } catch { return null; }
    }
    /// <summary>
    /// Returns null, so GetHttpContext yields null unless httpCtx has been assigned.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// The engine that does all the parsing and writing. Every property and public method forwards
    /// to it, and it calls back into the Fire methods. It is created in the constructor and
    /// disposed in MyDispose.
    /// </summary>
    private CertificateTools.XmlEngine obj = null;
    /// <summary>
    /// Monitor object shared with the engine. InvokeEvent locks and waits on it, so event
    /// marshalling uses the same lock the engine was given.
    /// </summary>
    private object syncObj = null;
    /// <summary>
    /// Runtime license key. Null means no key has been supplied. It is set by the constructor or
    /// the RuntimeLicense setter, and the getter may cache a value fetched from LicenseHelper.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// Becomes true only after CheckRuntimeLicense returns normally. A failed check therefore runs
    /// again on the next call. Changing RuntimeLicense after a successful check does not reset this
    /// flag.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// When set and different from the calling thread's SynchronizationContext, the Fire methods
    /// marshal handlers through InvokeEvent instead of calling them directly.
    /// </summary>
    private System.Threading.SynchronizationContext invoker = null;

    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's last branch. MyDispose
    /// disposes it and sets it to null.
    /// </summary>
    private System.ComponentModel.License lob = null;
    /* Constructors*/
    public XML() : this (null, null) {}

    /// <summary>
    /// All public constructors chain to the two-argument form, passing null for whichever of
    /// container and key they lack.
    /// </summary>
    public XML(string rtk) : this(null, rtk) {}

    public XML(System.ComponentModel.IContainer container) : this(container, null) {}

    /// <summary>
    /// Runs three steps in order: register with the container, create and configure the engine,
    /// then validate the license. The license step depends on the engine already existing, because
    /// RTKCheck is an instance method used right after it.
    /// </summary>
    public XML(System.ComponentModel.IContainer container, string rtk) {
      // With a container, such as a form's components collection, the container disposes this
      // component along with itself.
      if (container != null) {/* Required for WinForms and other environments supporting the IContainer model*/
        container.Add(this);
      }
      // A NativeException from any setter is swallowed, and the setters after it are skipped. The
      // component is still built, but those defaults stay unset.
      try {
        // Must exist before the engine, because the engine receives it and InvokeEvent later locks
        // on it.
        syncObj = new object();
        // Passing this registers the component as the engine's listener, which is how the Fire
        // methods get called.
        obj = new CertificateTools.XmlEngine(this, syncObj);
        // The product name and build number given to the engine match the strings returned by
        // About and by Config("BuildInfo").
        obj.SetProductName("IPWorks");
        obj.SetBuildNumber("9785");
        // These defaults match the DefaultValue attributes on the properties: BuildDOM and
        // Validate are true, Overwrite is false, and every string is empty. A designer that omits
        // default values from serialization therefore leaves the engine in the state it expects.
        obj.SetBuildDOM(true);
        obj.SetInputData("");
        obj.SetInputFile("");
        obj.SetOutputData("");
        obj.SetOutputFile("");
        obj.SetOverwrite(false);
        obj.SetValidate(true);
        obj.SetXElement("");
        obj.SetXNamespace("");
        obj.SetXPath("");
        obj.SetXPrefix("");
        obj.SetXText("");
      } catch (CertificateTools.NativeException) {}
      // An explicit key is checked at once. Because rtk_pass is then true, later method calls skip
      // the check.
      if (rtk != null) {this.rtk = rtk; RTKCheck();}
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Taken only when an HTTP context is found and the LicenseManager is in runtime mode.
        // Locking on the LicenseManager type keeps instances that do this at the same time from
        // swapping the global context over each other.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          // The process-wide context is saved so the finally block can put it back.
          System.ComponentModel.LicenseContext contextBackup = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // Validation runs against a CertificateTools runtime context instead of the current
            // one.
            System.ComponentModel.LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
            // Locks the context so it cannot be replaced while Validate runs.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The returned License is discarded, so lob stays null on this branch. Any exception
            // from Validate is swallowed by the empty catch below.
            System.ComponentModel.LicenseManager.Validate(typeof(XML), this);
          } catch (System.Exception) {
          } finally {
            // Unlock must come before restoring the context: LicenseManager refuses to change
            // CurrentContext while the context is locked.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = contextBackup;
          }
        }
      }
      else {
        // Without a key or an HTTP context, validation goes through the provider named in the
        // class attribute. Any exception propagates out of the constructor. The License is kept so
        // it can be disposed.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(XML), this);
      }
    }

    /* About*/

    [Editor("nsoftware.IPWorks.AboutXMLTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyNameAttribute(true), 
    Description("Information about the component. Click to visit the product web page."),
    DefaultValue("IPWorks 2026 - www.nsoftware.example")] 

    public string About {
      // The getter returns a fixed string.
      get { return "IPWorks 2026 [Build 9785]"; }
      // Assignments are ignored, so setting About changes nothing.
      set { }
    }

    /* RuntimeLicense*/
    [Category("XML"),
    Description("Runtime license key (derived automatically from the development license)."),
    DefaultValue(""),
    Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] 
    public string RuntimeLicense {
      // A cached non-empty key is returned first. Otherwise LicenseHelper is asked once for a key,
      // and the result is stored in rtk for later calls.
      get {
        if ((rtk != null) && (rtk.Length > 0))
          return rtk;
        try { 
          // Passed by reference as the helper's signature requires. Its value is not read
          // afterward.
          int oe_val = 0;
          // Any exception from the helper is swallowed, and rtk keeps whatever value it had.
          rtk = CertificateTools.LicenseHelper.GetRuntimeLicense(82, typeof(XML), ref oe_val);
        } catch (System.Exception) {
        }
        // Never returns null: an absent key comes back as "".
        return rtk == null ? "" : rtk;
      }
      // Null and "" are ignored. "-" clears the key: its length is 1, so rtk first becomes "-",
      // and the next test resets it to null.
      set {
        if ((value != null) && (value.Length > 0))
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Validates rtk at most once per instance, with the same numeric product code used in the
    /// RuntimeLicense getter. If it is called with rtk null, the null is passed on to the helper.
    /// </summary>
    void RTKCheck() {
      if (!rtk_pass) {
        // If this throws, rtk_pass stays false, and the exception reaches the public method's
        // caller unwrapped. RTKCheck sits outside each method's try block.
        CertificateTools.LicenseHelper.CheckRuntimeLicense(82, typeof(XML), rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// The license is set to null after disposal, so a second call skips it. The engine reference
    /// is not cleared, so obj.Dispose runs on every call.
    /// </summary>
    void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();}

    /// <summary>
    /// MyDispose runs whatever the value of disposing is. The finally block ensures base.Dispose
    /// still runs if releasing the license or the engine throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }
 
    /* OnCharacters Event*/
    [Description("This event is fired for plaintext segments of the input stream.")] 

    public event OnCharactersHandler OnCharacters;    


    /// <summary>
    /// Called by the engine for character data. Like every Fire method, it does nothing when no
    /// handler is attached, so no argument object is built.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCharacters(string text) {
      if (OnCharacters != null) {
        XMLCharactersEventArgs e = new XMLCharactersEventArgs();
        // Each argument object gets the engine's current charset, presumably so that handlers can
        // work with the text in that encoding.
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          // Marshals through InvokeEvent only when an invoker is set and this thread is not
          // already running in it. Otherwise the handler runs on the engine's calling thread.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnCharacters, e);
          else
            OnCharacters(this, e);
        } catch (Exception exc) {
          // Code -1 marks a failure raised by a handler rather than by the engine. Keeping exc as
          // the inner exception preserves the original.
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the Characters event handler: " + exc.Message);
          // OnError is told first, then the engine receives the error through SetEventError. If
          // OnError itself throws here, that exception leaves this method, and SetEventError is
          // skipped.
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnComment Event*/
    [Description("This event is fired when a comment section is encountered.")] 

    public event OnCommentHandler OnComment;    


    /// <summary>
    /// Called for comment sections. The error path is the same as in FireCharacters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireComment(string text) {
      if (OnComment != null) {
        XMLCommentEventArgs e = new XMLCommentEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnComment, e);
          else
            OnComment(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the Comment event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnEndElement Event*/
    [Description("This event is fired when an end-element tag is encountered.")] 

    public event OnEndElementHandler OnEndElement;    


    /// <summary>
    /// Raised for end tags. isEmpty is passed through unchanged, so handlers can tell a
    /// self-closing element from one with a separate end tag.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnEndElement != null) {
        XMLEndElementEventArgs e = new XMLEndElementEventArgs();
        e.Charset = obj.GetCharset();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndElement, e);
          else
            OnEndElement(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the EndElement event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnEndPrefixMapping Event*/
    [Description("This event is fired when leaving the scope of a namespace declaration.")] 

    public event OnEndPrefixMappingHandler OnEndPrefixMapping;    


    /// <summary>
    /// Raised when a namespace prefix goes out of scope. It pairs with FireStartPrefixMapping for
    /// the same prefix.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndPrefixMapping(string prefix) {
      if (OnEndPrefixMapping != null) {
        XMLEndPrefixMappingEventArgs e = new XMLEndPrefixMappingEventArgs();
        e.Charset = obj.GetCharset();
        e._Prefix = prefix;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEndPrefixMapping, e);
          else
            OnEndPrefixMapping(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnError Event*/
    [Description("Fired when information is available about errors during data delivery.")] 

    public event OnErrorHandler OnError;    


    /// <summary>
    /// Raises OnError for errors reported by the engine.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        XMLErrorEventArgs e = new XMLErrorEventArgs();
        e.Charset = obj.GetCharset();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnError, e);
          else
            OnError(this, e);
        } catch (Exception exc) {
          // Unlike the other Fire methods, this one does not call ReportEventError. That would
          // invoke the same OnError handler that has just thrown.
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
          obj.SetEventError(ce);
        }
      }
    }
    /* OnEvalEntity Event*/
    [Description("This event is fired every time an entity needs to be evaluated.")] 

    public event OnEvalEntityHandler OnEvalEntity;    


    /// <summary>
    /// value is a one-element array used as an in-out slot. The handler sees value[0] and may
    /// replace it, and the result goes back to the engine through the same array. The array must
    /// hold at least one element: value[0] is read before any try block.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEvalEntity(string entity, string[] value) {
      if (OnEvalEntity != null) {
        XMLEvalEntityEventArgs e = new XMLEvalEntityEventArgs();
        e.Charset = obj.GetCharset();
        e._Entity = entity;
        e._Value = value[0];
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnEvalEntity, e);
          else
            OnEvalEntity(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the EvalEntity event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
        // The write-back runs even after a handler exception was caught, so a value set before the
        // failure still reaches the engine.
        value[0] = e._Value;
      }
    }

    /* OnIgnorableWhitespace Event*/
    [Description("This event is fired when a section of ignorable whitespace is encountered.")] 

    public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;    


    /// <summary>
    /// Raised for whitespace that the parser treats as ignorable. Same dispatch and error path as
    /// FireCharacters.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIgnorableWhitespace(string text) {
      if (OnIgnorableWhitespace != null) {
        XMLIgnorableWhitespaceEventArgs e = new XMLIgnorableWhitespaceEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnIgnorableWhitespace, e);
          else
            OnIgnorableWhitespace(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnMeta Event*/
    [Description("This event fires when a meta section is encountered.")] 

    public event OnMetaHandler OnMeta;    


    /// <summary>
    /// Raised for meta sections. The text is passed on as given.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMeta(string text) {
      if (OnMeta != null) {
        XMLMetaEventArgs e = new XMLMetaEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnMeta, e);
          else
            OnMeta(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the Meta event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnPI Event*/
    [Description("This event is fired when a processing instruction section is encountered.")] 

    public event OnPIHandler OnPI;    


    /// <summary>
    /// Raised for processing instructions. The text is passed on as given.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePI(string text) {
      if (OnPI != null) {
        XMLPIEventArgs e = new XMLPIEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnPI, e);
          else
            OnPI(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the PI event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnSpecialSection Event*/
    [Description("This event is fired when a special section is encountered.")] 

    public event OnSpecialSectionHandler OnSpecialSection;    


    /// <summary>
    /// Carries both an identifier and a body, so one event serves every kind of special section the
    /// engine reports.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSpecialSection(string sectionId, string text) {
      if (OnSpecialSection != null) {
        XMLSpecialSectionEventArgs e = new XMLSpecialSectionEventArgs();
        e.Charset = obj.GetCharset();
        e._SectionId = sectionId;
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnSpecialSection, e);
          else
            OnSpecialSection(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the SpecialSection event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnStartElement Event*/
    [Description("This event is fired when a begin-element tag is encountered in the document.")] 

    public event OnStartElementHandler OnStartElement;    


    /// <summary>
    /// Mirrors FireEndElement with the same four values, raised for start tags.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnStartElement != null) {
        XMLStartElementEventArgs e = new XMLStartElementEventArgs();
        e.Charset = obj.GetCharset();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartElement, e);
          else
            OnStartElement(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the StartElement event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnStartPrefixMapping Event*/
    [Description("This event is fired when entering the scope of a namespace declaration.")] 

    public event OnStartPrefixMappingHandler OnStartPrefixMapping;    


    /// <summary>
    /// Raised when a prefix comes into scope, together with the namespace URI it is bound to.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartPrefixMapping(string prefix, string URI) {
      if (OnStartPrefixMapping != null) {
        XMLStartPrefixMappingEventArgs e = new XMLStartPrefixMappingEventArgs();
        e.Charset = obj.GetCharset();
        e._Prefix = prefix;
        e._URI = URI;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnStartPrefixMapping, e);
          else
            OnStartPrefixMapping(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }

    /* OnXML Event*/
    [Description("This event is fired as XML is written.")] 

    public event OnXMLHandler OnXML;    


    /// <summary>
    /// Raised with text the engine produces while writing XML. OnXML is also the class's default
    /// event.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireXML(string text) {
      if (OnXML != null) {
        XMLXMLEventArgs e = new XMLXMLEventArgs();
        e.Charset = obj.GetCharset();
        e._Text = text;
        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(OnXML, e);
          else
            OnXML(this, e);
        } catch (Exception exc) {
          CertificateTools.NativeException ce = new CertificateTools.NativeException(exc, -1, "An unhandled error occurred in the XML event handler: " + exc.Message);
          ReportEventError(ce);
          obj.SetEventError(ce);
        }
      }
    }
    /*  Errors sent to OnError event instead of exceptions being thrown*/
    private void ReportEventError(CertificateTools.NativeException ce) {
      // Calls OnError directly on the current thread, without checking invoker.
      if (OnError != null) {
        // Only the code and message are copied. Charset is not set here, unlike in FireError.
        XMLErrorEventArgs e = new XMLErrorEventArgs();
        e._ErrorCode = ce.GetCode();
        e._Description = ce.GetMessage();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Both accessors throw IPWorksException on this target, so reading or assigning this property
    /// always fails.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it."),
     Browsable(true),
     DefaultValue(null)]

    public System.Threading.SynchronizationContext InvokeThrough {
      get{ throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "XML"); }
      set{ throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "XML"); }
    }

    /// <summary>
    /// Turns the asynchronous Post into a blocking call: the caller polls in 10 ms slices until the
    /// posted callback has run. finished is set in finally, so the wait also ends if the handler
    /// throws. That exception is kept and rethrown here, so it reaches the Fire
    /// method's catch.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      // The lock means two marshalled events from this component cannot be waiting at the same
      // time.
      lock (syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        // Post is asynchronous, so the local flag and error slot are captured by the callback and
        // read back after the loop.
        invoker.Post(delegate(object obj) {
          try {
            // DynamicInvoke wraps a handler exception in TargetInvocationException. The catch
            // unwraps InnerException so the Fire method sees the original exception.
            onEventDelegate.DynamicInvoke(this, onEventArgs);
          } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
            finished = true;
          }
        }, null);
        // Example: a handler that takes 35 ms to run on the target context costs about four 10 ms
        // waits before finished is seen as true.
        while (!finished) {
          CertificateTools.ThreadWaiter.Wait(syncObj, 10);
        }
        // Rethrowing here makes a marshalled handler failure reach the same catch block as a
        // direct call.
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Stored and returned by the engine, not by this wrapper, so callers share whatever object the
    /// engine holds.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component."),
     Browsable(false),
     DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Forwards to the engine without catching its exceptions, unlike the other properties.
      get {
        return obj.GetSyncRoot();
      }
      set {
        obj.SetSyncRoot(value);
      }
    }

    /* BuildDOM Property*/
    [Category("XML"),
    Description("When set to true, this property creates an internal object model of the XML document."),
    DefaultValue(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  bool BuildDOM {
      // Property accessors call no RTKCheck. Every one of them catches only NativeException and
      // rethrows it as IPWorksException tagged "XML".
      get {
        try { 
          return obj.GetBuildDOM();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetBuildDOM(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* InputData Property*/
    [Category("XML"),
    Description("This property specifies the XML data to parse."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string InputData {
      // Reads and writes go straight to the engine. Nothing is cached in the wrapper.
      get {
        try { 
          return obj.GetInputData();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetInputData(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* InputFile Property*/
    [Category("XML"),
    Description("This property specifies the file to process."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string InputFile {
      // Same forwarding pattern as InputData, against the engine's input file setting.
      get {
        try { 
          return obj.GetInputFile();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetInputFile(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* Namespaces Property*/
    [Category("XML"),
    Description("This property includes a collection of namespaces in the current namespace stack."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)] 

    public  XMLNamespaceList Namespaces {
      // A new XMLNamespaceList wrapper is built on every read. Cache the result locally instead of
      // reading the property repeatedly in a loop.
      get {
        try { 
          return new XMLNamespaceList(obj.GetNamespaces(), false);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* OutputData Property*/
    [Category("XML"),
    Description("The output XML after processing."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string OutputData {
      // Same forwarding pattern as InputData, against the engine's output data.
      get {
        try { 
          return obj.GetOutputData();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetOutputData(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* OutputFile Property*/
    [Category("XML"),
    Description("This property includes the path to a local file where the output will be written."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string OutputFile {
      // Same forwarding pattern as InputData, against the engine's output file setting.
      get {
        try { 
          return obj.GetOutputFile();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetOutputFile(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* Overwrite Property*/
    [Category("XML"),
    Description("This property indicates whether or not the component should overwrite files."),
    DefaultValue(false),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  bool Overwrite {
      // Forwards to the engine's overwrite flag, which is false after construction.
      get {
        try { 
          return obj.GetOverwrite();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetOverwrite(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* Validate Property*/
    [Category("XML"),
    Description("This property controls whether documents are validated during parsing."),
    DefaultValue(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  bool Validate {
      // Forwards to the engine's validate flag, which is true after construction.
      get {
        try { 
          return obj.GetValidate();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetValidate(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XAttributes Property*/
    [Category("XML"),
    Description("This property includes a collection of attributes of the current element."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)] 

    public  XMLAttributeList XAttributes {
      // As with Namespaces, each read builds a fresh wrapper over the engine's current attribute
      // data.
      get {
        try { 
          return new XMLAttributeList(obj.GetXAttributes(), false);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XChildren Property*/
    [Category("XML"),
    Description("This property includes a collection of child elements of the currently selected XML element."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)] 

    public  XMLElementList XChildren {
      // Each read wraps the engine's child-element data in a new XMLElementList.
      get {
        try { 
          return new XMLElementList(obj.GetXChildren(), false);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XComments Property*/
    [Category("XML"),
    Description("This property includes a collection of comments of the current element."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(false)] 

    public  XMLCommentList XComments {
      // Each read wraps the engine's comment data in a new XMLCommentList.
      get {
        try { 
          return new XMLCommentList(obj.GetXComments(), false);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XElement Property*/
    [Category("XPath"),
    Description("This property includes the name of the current element."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string XElement {
      // One of the XPath category properties. Each accessor forwards to the engine.
      get {
        try { 
          return obj.GetXElement();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetXElement(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XMLDeclaration Property*/
    [Category("XML"),
    Description("This property specifies details of the XML declaration."),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
    Browsable(true)] 

    public  XMLDeclaration XMLDeclaration {
      // A null engine declaration is returned as null, not wrapped.
      get {
        try { 
          CertificateTools.NativeDeclaration rtnVal = obj.GetXMLDeclaration();
          return (rtnVal != null) ? new XMLDeclaration(rtnVal) : null;
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          // The wrapper's Unwrap result is what the engine stores. Assigning null passes null
          // straight through.
          obj.SetXMLDeclaration((value != null) ? value.Unwrap() : null);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }
    /// <summary>
    /// Designer hook: the declaration is serialized only when the getter returns a non-null value.
    /// It calls the getter, so it can throw IPWorksException.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeXMLDeclaration() { return (this.XMLDeclaration != null); }

    /* XNamespace Property*/
    [Category("XPath"),
    Description("This property includes the namespace of the current element."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string XNamespace {
      // Forwards to the engine's namespace for the current element.
      get {
        try { 
          return obj.GetXNamespace();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetXNamespace(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XParent Property*/
    [Category("XPath"),
    Description("This property includes the parent of the current element."),
    DefaultValue(""),
    ReadOnly(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 

    public  string XParent {
      // Read-only: there is no setter, and the value comes from the engine.
      get {
        try { 
          return obj.GetXParent();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XPath Property*/
    [Category("XPath"),
    Description("This property provides a way to point to a specific element in the document."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string XPath {
      // Reads and writes go directly to the engine's XPath value.
      get {
        try { 
          return obj.GetXPath();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetXPath(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XPrefix Property*/
    [Category("XPath"),
    Description("This property includes the prefix of the current element."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string XPrefix {
      // Forwards to the engine's prefix for the current element.
      get {
        try { 
          return obj.GetXPrefix();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetXPrefix(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XSubTree Property*/
    [Category("XPath"),
    Description("This property includes a snapshot of the current element in the document."),
    DefaultValue(""),
    ReadOnly(true),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] 

    public  string XSubTree {
      // Read-only and hidden from serialization. Each read asks the engine again.
      get {
        try { 
          return obj.GetXSubTree();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* XText Property*/
    [Category("XPath"),
    Description("This property includes the text of the current element."),
    DefaultValue(""),
    Browsable(true),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] 

    public  string XText {
      // Reads and writes go directly to the engine's text for the current element.
      get {
        try { 
          return obj.GetXText();
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
      set{
        try {
          obj.SetXText(value);
        } catch (CertificateTools.NativeException ex) {
          throw new IPWorksException(ex, "XML");
        }
      }
    }

    /* Method Config */
    public string Config(string configurationString) {
      // The first five keys are answered locally and return before RTKCheck, so they work without
      // passing the license check. All of these comparisons are exact and case-sensitive.
      if (configurationString == "NodeID")
        return CertificateTools.NodeIdProvider.GetNodeId();
      if (configurationString == "BuildInfo")
        return "26.0.9785";
      if (configurationString == "MajorVersion")
        return "26";
      if (configurationString == "LicenseInfo")
        return CertificateTools.LicenseHelper.GetLicenseInfo(82, typeof(XML), rtk, "");
      // Only the text after the prefix is passed on. For "SetEditionAndPlat=X" the helper receives
      // "X", and the caller gets "".
      if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      // Matches after trimming and ignoring case, and only when an '=' appears after position 0.
      // For "UseFIPSCompliantAPI=true" the '=' is at index 19. Execution then continues, so the
      // engine's Config also receives the string.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) CertificateTools.LicenseHelper.UseFipsCompliantApi(rtk);
      // Every remaining key goes through the license check before reaching the engine.
      RTKCheck();
      try {
        return obj.Config(configurationString);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method EndElement */
    public void EndElement() {
      // Like every public method from here on, it checks the license, then forwards. Only
      // NativeException is converted.
      RTKCheck();
      try {
        obj.EndElement();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method Flush */
    public void Flush() {
      // Forwards directly to the engine's Flush. Same license check and exception conversion as
      // EndElement.
      RTKCheck();
      try {
        obj.Flush();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method GetAttr */
    public string GetAttr(string attrName) {
      // The string the engine returns is passed back unchanged.
      RTKCheck();
      try {
        return obj.GetAttr(attrName);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method HasXPath */
    public bool HasXPath(string XPath) {
      // The engine's boolean answer is returned as is.
      RTKCheck();
      try {
        return obj.HasXPath(XPath);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method InsertAttr */
    public void InsertAttr(string name, string namespaceURI, string value) {
      // The three arguments go to the engine unchanged and in the same order.
      RTKCheck();
      try {
        obj.InsertAttr(name, namespaceURI, value);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method InsertElement */
    public void InsertElement(string name, string namespaceURI, string value) {
      // The name, namespace URI and value are handed to the engine in the order received.
      RTKCheck();
      try {
        obj.InsertElement(name, namespaceURI, value);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method Interrupt */
    public void Interrupt() {
      // Goes through the same license check as any other method before the engine is asked to
      // interrupt.
      RTKCheck();
      try {
        obj.Interrupt();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method LoadDOM */
    public void LoadDOM(string fileName) {
      // The file name reaches the engine unchanged. Any I/O failure surfaces only as an engine
      // NativeException converted to IPWorksException.
      RTKCheck();
      try {
        obj.LoadDOM(fileName);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method LoadSchema */
    public void LoadSchema(string schema) {
      // The schema string is handed to the engine without inspection.
      RTKCheck();
      try {
        obj.LoadSchema(schema);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method Parse */
    public void Parse() {
      // Events raised while the engine parses arrive on this call's thread through the Fire
      // methods, unless an invoker is set.
      RTKCheck();
      try {
        obj.Parse();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutAttr */
    public void PutAttr(string name, string namespaceURI, string value) {
      // Same signature and forwarding as InsertAttr and SetAttr. Only the engine method that is
      // called differs.
      RTKCheck();
      try {
        obj.PutAttr(name, namespaceURI, value);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutCData */
    public void PutCData(string text) {
      // The text is passed to the engine as given.
      RTKCheck();
      try {
        obj.PutCData(text);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutComment */
    public void PutComment(string text) {
      // The text is passed to the engine as given.
      RTKCheck();
      try {
        obj.PutComment(text);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutElement */
    public void PutElement(string name, string namespaceURI, string value) {
      // Arguments are forwarded in the same order as PutAttr.
      RTKCheck();
      try {
        obj.PutElement(name, namespaceURI, value);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutRaw */
    public void PutRaw(string text) {
      // The text is forwarded without any escaping in this wrapper.
      RTKCheck();
      try {
        obj.PutRaw(text);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method PutString */
    public void PutString(string text) {
      // The text is forwarded without change.
      RTKCheck();
      try {
        obj.PutString(text);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method RemoveAttr */
    public void RemoveAttr(string attrName) {
      // The name is forwarded as given.
      RTKCheck();
      try {
        obj.RemoveAttr(attrName);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method RemoveChildren */
    public void RemoveChildren() {
      // Takes no arguments. It acts on whatever the engine currently has selected.
      RTKCheck();
      try {
        obj.RemoveChildren();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method RemoveElement */
    public void RemoveElement() {
      // Takes no arguments and forwards to the engine's RemoveElement.
      RTKCheck();
      try {
        obj.RemoveElement();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method Reset */
    public void Reset() {
      // Only the engine is reset. The wrapper's rtk, rtk_pass and license fields are left as they
      // are.
      RTKCheck();
      try {
        obj.Reset();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method Save */
    public void Save() {
      // Forwards directly to the engine's Save.
      RTKCheck();
      try {
        obj.Save();
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method SaveDOM */
    public void SaveDOM(string fileName) {
      // The file name is forwarded to the engine unchanged.
      RTKCheck();
      try {
        obj.SaveDOM(fileName);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method SetAttr */
    public void SetAttr(string name, string namespaceURI, string value) {
      // Arguments are forwarded in the same order as PutAttr.
      RTKCheck();
      try {
        obj.SetAttr(name, namespaceURI, value);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method SetInputStream */
    public void SetInputStream(System.IO.Stream inputStream) {
      RTKCheck();
      try {
        // The stream is wrapped with ByteStream.FromStream first. Because RTKCheck runs before
        // this line, a failed check leaves the engine's current input stream unchanged.
        obj.SetInputStream(Asn1Support.ByteStream.FromStream(inputStream));
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method SetOutputStream */
    public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try {
        // Output works the same way as input: wrap the .NET stream, then hand it to the engine.
        obj.SetOutputStream(Asn1Support.ByteStream.FromStream(outputStream));
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method StartElement */
    public void StartElement(string name, string namespaceURI) {
      // Takes a name and namespace URI and passes both to the engine. Pairs with EndElement.
      RTKCheck();
      try {
        obj.StartElement(name, namespaceURI);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

    /* Method TryXPath */
    public bool TryXPath(string xpath) {
      // Returns the engine's answer. The only exception expected here is a NativeException,
      // converted like every other.
      RTKCheck();
      try {
        return obj.TryXPath(xpath);
      } catch (CertificateTools.NativeException ex) {
        throw new IPWorksException(ex, "XML");
      }
    }

  }
}
