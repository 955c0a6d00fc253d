using System;
using System.Runtime.InteropServices;

using System.ComponentModel;
using System.Drawing.Design;
using Archiving;

namespace nsoftware.RalnoLor {
  /// <summary>
  /// The class raises its parse and file events through the Fire* methods. Each one builds the
  /// event args, runs the handlers and turns an exception thrown by a handler into an error report
  /// instead of letting it escape.
  /// </summary>
  [DefaultEvent("OnStartPrefixMapping")]
  [LicenseProvider(typeof(OfficeDocExtraValues))]
  public class OfficeDoc : System.ComponentModel.Component, IFullArchiveListener {

    private OfficeDocEngine obj;
    private object syncObj;
    private string rtk; // the run-time license key
    private License lob;



    private static readonly object licenseManagerLock = new object();

    private static object httpCtx = null;

#pragma warning disable 1591
    public delegate void OnBeginFileHandler(object sender, OfficeDocBeginFileEventArgs e);
    public delegate void OnCharactersHandler(object sender, OfficeDocCharactersEventArgs e);
    public delegate void OnCommentHandler(object sender, OfficeDocCommentEventArgs e);
    public delegate void OnEndElementHandler(object sender, OfficeDocEndElementEventArgs e);
    public delegate void OnEndFileHandler(object sender, OfficeDocEndFileEventArgs e);
    public delegate void OnEndPrefixMappingHandler(object sender, OfficeDocEndPrefixMappingEventArgs e);
    public delegate void OnErrorHandler(object sender, OfficeDocErrorEventArgs e);
    public delegate void OnEvalEntityHandler(object sender, OfficeDocEvalEntityEventArgs e);
    public delegate void OnIgnorableWhitespaceHandler(object sender, OfficeDocIgnorableWhitespaceEventArgs e);
    public delegate void OnMetaHandler(object sender, OfficeDocMetaEventArgs e);
    public delegate void OnOverwriteHandler(object sender, OfficeDocOverwriteEventArgs e);
    public delegate void OnPIHandler(object sender, OfficeDocPIEventArgs e);
    public delegate void OnProgressHandler(object sender, OfficeDocProgressEventArgs e);
    public delegate void OnSpecialSectionHandler(object sender, OfficeDocSpecialSectionEventArgs e);
    public delegate void OnStartElementHandler(object sender, OfficeDocStartElementEventArgs e);
    public delegate void OnStartPrefixMappingHandler(object sender, OfficeDocStartPrefixMappingEventArgs e);
#pragma warning restore 1591

    /// <summary>
    /// Any exception while probing for the context counts as "no context", so the constructor falls
    /// back to the plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;
    }

    #region ctors


    public OfficeDoc() : this((System.ComponentModel.IContainer) null, (string) null) {}
    public OfficeDoc(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {}
    public OfficeDoc(System.ComponentModel.IContainer container) : this(container, (string) null) {}

    private bool rtk_pass = false;


    /// <summary>
    /// The three shorter constructors all end here. A null rtk means the license is checked through
    /// LicenseManager instead of the run-time key.
    /// </summary>
    public OfficeDoc(System.ComponentModel.IContainer container, string rtk) {
      // Adding to the container first ties this component's disposal to the container's.
      if (container != null) container.Add(this);
      try {
        // syncObj is created before obj because it is shared with obj and later locked by
        // InvokeEvent while an event is marshalled.
        syncObj = new object();
        obj = new OfficeDocEngine(this, syncObj);
        obj.SetProductCode("RalnoLor");
    obj.SetBuildNumber("9152");
        // These calls give the settings their starting values through the same setters the public
        // properties use: PackagePath "", PartData empty, PartName "", Validate true and XPath "".
        // Validate starting true matches its DefaultValue(true).
        obj.SetPackagePath("");
        obj.SetPartData(new byte[0]);
        obj.SetPartName("");
        obj.SetValidate(true);
        obj.SetXPath("");
      } catch (ArchiveException2) {
      }

      // An explicit key takes priority, and LicenseManager is not consulted at all in that case.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // The current LicenseContext is swapped for a KT instance only while Validate runs. The
        // finally block always unlocks and restores the previous context, even when Validate
        // throws, so other components never see the substituted context.
        lock( typeof(LicenseManager) ) {
          LicenseContext f = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new KT();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(OfficeDoc), this);
          }
          catch( System.Exception ) { // ignore errors //
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = f;
          }
        }
      }
      else 
        lob = LicenseManager.Validate(typeof(OfficeDoc), this);
    }
    #endregion

    #region Object Model

    [DefaultValue("RalnoLor 2024 - www.componentvendor.example")]
    [Editor(typeof(nsoftware.RalnoLor.AboutOfficeDocTypeEditor), typeof(UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      // The value is fixed and the setter discards assignments. The property exists only to show
      // text in the designer.
      get { return "RalnoLor 2024 [Build 9152]"; }
      set { }
    }


    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("OfficeDoc")]
    public string RuntimeLicense {
      // A non-empty key is returned as is. Otherwise it is looked up once and cached in rtk; a
      // failed lookup leaves rtk unset and yields "".
      get {
        if (!(rtk == null || rtk.Length == 0))
          return rtk;
        try {
          int ixh_ = 0; // dummy value
          rtk = LicenseKeyLookup.s(41, typeof(OfficeDoc), ref ixh_);
        } catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
      // Null or empty assignments are ignored, so they never clear an existing key. The special
      // value "-" is the only way to reset the key to null.
      set {
        if (!(value == null || value.Length == 0)) {
          rtk = value;
        }
        if (value == "-")
          rtk = null;
      }
    }

    #pragma warning disable 1591

    /// <summary>
    /// The key check runs at most once per instance. rtk_pass is set only after the check returns,
    /// so if the check throws it is retried on the next public call.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        LicenseKeyLookup.c(41, typeof(OfficeDoc), rtk);
        rtk_pass = true;
      }
    }

    #pragma warning restore 1591

    /// <summary>
    /// lob is cleared after disposal so a second Dispose call does not dispose the License again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    #region IDisposable Implementation

    /// <summary>Dispose the object, freeing resources it holds.</summary>
    protected override void Dispose(bool disposing) {
      // The finally block makes base.Dispose run even when releasing the internal objects throws.
      try {
        MyDispose();
      } finally {
        base.Dispose (disposing);
      }
    }
    #endregion

    /// <summary>Fired before each file is processed.</summary>
    /// <remarks>
    /// The OnBeginFile event is fired by the component when a file is about to be processed.
    /// 
    /// </remarks>
    [Description("Fired before each file is processed.")]
    public event OnBeginFileHandler OnBeginFile;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBeginFile(int index, bool[] skip) {
      if (OnBeginFile != null) {
        OfficeDocBeginFileEventArgs e = new OfficeDocBeginFileEventArgs();
        e.Charset = obj.G();
        e._Index = index;
        e._Skip = skip[0];

        try
        {
          // When InvokeThrough is set and the caller is not already on that context, the handler
          // is marshalled there and this thread waits for it. Otherwise the handler runs directly
          // on the parsing thread.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnBeginFile, e);
          }
          else OnBeginFile(this, e);
        }
        catch (Exception ex)
        {
          // A handler exception does not stop processing here. It is reported through OnError,
          // passed to obj with the code -1, and then the method continues normally.
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the BeginFile event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }

        skip[0] = e._Skip;
      }
    }

    /// <summary>This event is fired for plaintext segments of the input stream.</summary>
    /// <remarks>
    /// The Characters event is fired when the OfficeDoc class encounters a section of plain textual data.
    /// Leading and trailing whitespace characters are included, because whitespace can be
    /// significant if the document instance is a mixed-content element.
    /// </remarks>
    [Description("This event is fired for plaintext segments of the input stream.")]
    public event OnCharactersHandler OnCharacters;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCharacters(string text) {
      if (OnCharacters != null) {
        OfficeDocCharactersEventArgs e = new OfficeDocCharactersEventArgs();
        e.Charset = obj.G();
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnCharacters, e);
          }
          else OnCharacters(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }

      }
    }

    /// <summary>This event is fired when a comment section is encountered.</summary>
    /// <remarks>
    /// The Comment event fires to notify the application of a comment section in the input stream.
    /// A comment section may contain content this is useless to the application, but helpful to human readers.
    /// 
    /// </remarks>
    [Description("This event is fired when a comment section is encountered.")]
    public event OnCommentHandler OnComment;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireComment(string text) {
      if (OnComment != null) {
        OfficeDocCommentEventArgs e = new OfficeDocCommentEventArgs();
        e.Charset = obj.G();
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnComment, e);
          }
          else OnComment(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }

      }
    }

    /// <summary>This event is fired when an end-element tag is encountered.</summary>
    /// <remarks>
    /// The EndElement event fires when the OfficeDoc class encounters a an end-element tag in the processed document.
    /// The namespace, name and qualified name properties may be empty, depending on the Namespace settings.
    /// </remarks>
    [Description("This event is fired when an end-element tag is encountered.")]
    public event OnEndElementHandler OnEndElement;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnEndElement != null) {
        OfficeDocEndElementEventArgs e = new OfficeDocEndElementEventArgs();
        e.Charset = obj.G();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnEndElement, e);
          }
          else OnEndElement(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>Fired after each file is processed.</summary>
    /// <remarks>The OnEndFile event is fired by the component when a file has been processed.
    /// 
    /// </remarks>
    [Description("Fired after each file is processed.")]
    public event OnEndFileHandler OnEndFile;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFile(int index) {
      if (OnEndFile != null) {
        OfficeDocEndFileEventArgs e = new OfficeDocEndFileEventArgs();
        e.Charset = obj.G();
        e._Index = index;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnEndFile, e);
          }
          else OnEndFile(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the EndFile event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event is fired when leaving the scope of a namespace declaration.</summary>
    /// <remarks>
    /// The EndPrefixMapping event fires when the OfficeDoc class completes processing for a section
    /// of the input stream that defined a namespace prefix. A signal is sent to the application that
    /// the namespaces defined by the section are about to go out of scope.
    /// 
    /// </remarks>
    [Description("This event is fired when leaving the scope of a namespace declaration.")]
    public event OnEndPrefixMappingHandler OnEndPrefixMapping;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndPrefixMapping(string prefix) {
      if (OnEndPrefixMapping != null) {
        OfficeDocEndPrefixMappingEventArgs e = new OfficeDocEndPrefixMappingEventArgs();
        e.Charset = obj.G();
        e._Prefix = prefix;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnEndPrefixMapping, e);
          }
          else OnEndPrefixMapping(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>Fired when information is available about errors during data delivery.</summary>
    /// <remarks>The OnError event is fired in case of exceptions in events or other situations
    /// where the client cannot report the error. In such cases, the component will continue
    /// normally, and the error information is reported through this event.
    /// </remarks>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        OfficeDocErrorEventArgs e = new OfficeDocErrorEventArgs();
        e.Charset = obj.G();
        e._ErrorCode = errorCode;
        e._Description = description;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnError, e);
          }
          else OnError(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event is fired every time an entity needs to be evaluated.</summary>
    /// <remarks>
    /// The EvalEntity event is fired by the component when the component encounters an entity that 
    /// needs to be evaluated and replaced.
    /// 
    /// </remarks>
    [Description("This event is fired every time an entity needs to be evaluated.")]
    public event OnEvalEntityHandler OnEvalEntity;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEvalEntity(string entity, string[] value) {
      if (OnEvalEntity != null) {
        OfficeDocEvalEntityEventArgs e = new OfficeDocEvalEntityEventArgs();
        e.Charset = obj.G();
        e._Entity = entity;
        e._Value = value[0];

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnEvalEntity, e);
          }
          else OnEvalEntity(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
        value[0] = e._Value;
      }
    }

    /// <summary>This event is fired when a section of ignorable whitespace is encountered.</summary>
    /// <remarks>
    /// The IgnorableWhitespace event fires when the OfficeDoc class encounters ignorable
    /// whitespace characters.
    /// </remarks>
    [Description("This event is fired when a section of ignorable whitespace is encountered.")]
    public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIgnorableWhitespace(string text) {
      if (OnIgnorableWhitespace != null) {
        OfficeDocIgnorableWhitespaceEventArgs e = new OfficeDocIgnorableWhitespaceEventArgs();
        e.Charset = obj.G();
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnIgnorableWhitespace, e);
          }
          else OnIgnorableWhitespace(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event fires when a meta section is encountered.</summary>
    /// <remarks>
    /// The Meta event fires to notify the application of a meta section in the input stream.
    /// A meta section provides additional information about a section of the input stream.
    /// </remarks>
    [Description("This event fires when a meta section is encountered.")]
    public event OnMetaHandler OnMeta;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMeta(string text) {
      if (OnMeta != null) {
        OfficeDocMetaEventArgs e = new OfficeDocMetaEventArgs();
        e.Charset = obj.G();
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnMeta, e);
          }
          else OnMeta(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>Fired whenever a file exists and may be overwritten.</summary>
    /// <remarks>
    /// The OnOverwrite event is fired when a file exists and may be over-written.
    /// If Filename has been altered, the new filename is used instead.
    /// 
    /// </remarks>
    [Description("Fired whenever a file exists and may be overwritten.")]
    public event OnOverwriteHandler OnOverwrite;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOverwrite(string[] filename, bool[] overwrite) {
      if (OnOverwrite != null) {
        OfficeDocOverwriteEventArgs e = new OfficeDocOverwriteEventArgs();
        e.Charset = obj.G();
        e._Filename = filename[0];
        e._Overwrite = overwrite[0];

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnOverwrite, e);
          }
          else OnOverwrite(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Overwrite event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
        filename[0] = e._Filename;
        overwrite[0] = e._Overwrite;
      }
    }

    /// <summary>This event is fired when a processing instruction section is encountered.</summary>
    /// <remarks>
    /// The PI event fires to notify the application of a processing instruction section in the input stream.
    /// </remarks>
    [Description("This event is fired when a processing instruction section is encountered.")]
    public event OnPIHandler OnPI;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePI(string text) {
      if (OnPI != null) {
        OfficeDocPIEventArgs e = new OfficeDocPIEventArgs();
        e.Charset = obj.G();
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnPI, e);
          }
          else OnPI(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>Fired as progress is made.</summary>
    /// <remarks>The OnProgress event is fired by the component periodically as progress is made.
    /// 
    /// 
    /// </remarks>
    [Description("Fired as progress is made.")]
    public event OnProgressHandler OnProgress;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireProgress(byte[] data, string filename, long bytesProcessed, int percentProcessed) {
      if (OnProgress != null) {
        OfficeDocProgressEventArgs e = new OfficeDocProgressEventArgs();
        e.Charset = obj.G();
        e._DataB = data;
        e._Filename = filename;
        e._BytesProcessed = bytesProcessed;
        e._PercentProcessed = percentProcessed;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnProgress, e);
          }
          else OnProgress(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event is fired when a special section is encountered.</summary>
    /// <remarks>
    /// The SpecialSection event fires to notify the application of an unknown section in the input stream.
    /// </remarks>
    [Description("This event is fired when a special section is encountered.")]
    public event OnSpecialSectionHandler OnSpecialSection;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSpecialSection(string sectionId, string text) {
      if (OnSpecialSection != null) {
        OfficeDocSpecialSectionEventArgs e = new OfficeDocSpecialSectionEventArgs();
        e.Charset = obj.G();
        e._SectionId = sectionId;
        e._Text = text;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnSpecialSection, e);
          }
          else OnSpecialSection(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event is fired when a begin-element tag is encountered in the document.</summary>
    /// <remarks>
    /// The StartElement event fires when the OfficeDoc class encounters a begin-element tag in the document.
    /// The namespace, name and qualified name properties may all be empty.
    /// </remarks>
    [Description("This event is fired when a begin-element tag is encountered in the document.")]
    public event OnStartElementHandler OnStartElement;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty) {
      if (OnStartElement != null) {
        OfficeDocStartElementEventArgs e = new OfficeDocStartElementEventArgs();
        e.Charset = obj.G();
        e._Namespace = nameSpace;
        e._Element = element;
        e._QName = QName;
        e._IsEmpty = isEmpty;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnStartElement, e);
          }
          else OnStartElement(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>This event is fired when entering the scope of a namespace declaration.</summary>
    /// <remarks>
    /// The StartPrefixMapping event fires when the OfficeDoc class encounters a section of the input stream
    /// that defines a namespace prefix.  Application developers can use the prefix mapping
    /// information in this event to match a particular prefix to a section of the input stream, so the
    /// application can choose to use a specialized or customized processing method for that section
    /// of the input stream.
    /// </remarks>
    [Description("This event is fired when entering the scope of a namespace declaration.")]
    public event OnStartPrefixMappingHandler OnStartPrefixMapping;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartPrefixMapping(string prefix, string URI) {
      if (OnStartPrefixMapping != null) {
        OfficeDocStartPrefixMappingEventArgs e = new OfficeDocStartPrefixMappingEventArgs();
        e.Charset = obj.G();
        e._Prefix = prefix;
        e._URI = URI;

        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(OnStartPrefixMapping, e);
          }
          else OnStartPrefixMapping(this, e);
        }
        catch (Exception ex)
        {
          ArchiveException2 ce = new ArchiveException2(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
          ReportEventError(ce);
          obj.HandleEventError(ce);
        }
      }
    }

    /// <summary>
    /// This calls OnError directly, not through InvokeThrough, and with no exception guard. The
    /// error code and text come from the wrapped exception.
    /// </summary>
    private void ReportEventError(ArchiveException2 ce) {
      if (OnError != null) {
        OfficeDocErrorEventArgs e = new OfficeDocErrorEventArgs();
        e._ErrorCode = ce.d();
        e._Description = ce.t();
        OnError(this, e);
      }
    }

    private System.Threading.SynchronizationContext invoker;
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// The lock on syncObj serializes marshalled events, so at most one posted handler is pending
    /// at a time. The caller blocks until the posted delegate has run. finished is set in a finally
    /// block so the wait loop also ends when the handler throws. The loop rechecks about every 10
    /// units through MVK.d rather than waiting indefinitely.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) { 
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post(delegate(object obj){
         try {
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
         }
         catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
         finally {
           finished = true;
         }
        },null);
        while (!finished) {
          MVK.d(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

#endregion
    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // The getter and setter both go to obj, so the value is held there and not in this wrapper.
      get { return obj.q(); }
      set { ((ByteConstants) obj).aE(value); }
    }

    /// <summary>Collection of content type entries.</summary>
    /// <remarks>
    /// This collection is used to add new content types to the [Content_Types].xml file.  If this file
    /// contains default content entries, they are automatically added to this collection upon opening.
    /// A content type entry is required for each part contained in the package.
    /// </remarks>
    [Browsable(true)]
    [Description("Collection of content type entries.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public ContentTypeList ContentTypes {
      get {
        try {
          // Each read wraps the current internal list in a new ContentTypeList object. The same
          // pattern is used by the other collection properties.
          return new ContentTypeList(this.obj.GetContentTypes(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>Collection of namespaces in the current namespace stack.</summary>
    /// <remarks>
    /// This collection contains zero or more namespaces at any given point in the document.
    /// Each XMLNamespace object contains a QName (prefix) and URI (value) pair.
    /// </remarks>
    [Browsable(false)]
    [Description("Collection of namespaces in the current namespace stack.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public XMLNamespaceList Namespaces {
      get {
        try {
          return new XMLNamespaceList(this.obj.GetNamespaces(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }

    /// <summary>The path to the Open XML package file.</summary>
    /// <remarks>
    /// This property should contain the path to the input package.  This will be an Open XML zip
    /// package with internal data stored as XML.
    /// </remarks>
    [Browsable(true)]
    [Description("The path to the Open XML package file.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public string PackagePath {
      get {
        try {
          return this.obj.GetPackagePath();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          this.obj.SetPackagePath(value);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>Collection of core/app/custom metadata properties associated with the archive.</summary>
    /// <remarks>
    /// This collection contains one or more properties associated with the archive, and can be accessed
    /// either as a group, or explicitly through the GetPropertyValue method.  These properties are read-only.
    /// </remarks>
    [Browsable(true)]
    [Description("Collection of core/app/custom metadata properties associated with the archive.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public PackagePropertyList PackageProperties {
      get {
        try {
          return new PackagePropertyList(this.obj.GetPackageProperties(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }

    /// <summary>The contents of the currently selected part.</summary>
    /// <remarks>
    /// This property contains the data of the currently selected part.  When parsing an XML part
    /// PartData contains the plaintext document ready for consumption.  When extracting a file
    /// PartData contains unmodified data from the binary part.
    /// </remarks>
    [Browsable(false)]
    [Description("The contents of the currently selected part.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("OfficeDoc")]
    public byte[] PartDataB {
      get {
        try {
          return this.obj.GetPartData();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          // The array is cloned before it is stored, so later changes to the caller's array do not
          // affect the part data. A null value is passed through as null.
          this.obj.SetPartData(value != null ? (byte[])value.Clone():null);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }

    /// <summary>The contents of the currently selected part.</summary>
    /// <remarks>
    /// This property contains the data of the currently selected part.  When parsing an XML part
    /// PartData contains the plaintext document ready for consumption.  When extracting a file
    /// PartData contains unmodified data from the binary part.
    /// </remarks>
    [Browsable(true)]
    [Description("The contents of the currently selected part.")]
    [DefaultValue("")]
    [Category("OfficeDoc")]
    public string PartData {
      get {
        try {
          // Text is decoded, and on set encoded, with the same charset obj.G() that the event args
          // receive. Reads and writes therefore round-trip consistently for that charset.
          return TextCodec2.s(this.obj.GetPartData(), this.obj.G());
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          this.obj.SetPartData(TextCodec2.M(value, this.obj.G()));
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>The contents of the currently selected part.</summary>
    /// <remarks>
    /// This property contains the data of the currently selected part.  When parsing an XML part
    /// PartData contains the plaintext document ready for consumption.  When extracting a file
    /// PartData contains unmodified data from the binary part.
    /// </remarks>
    public void SetPartData(byte[] value, int offset, int length) {
      try {
        // Only the value range from offset to offset + length is stored. For example, offset 2 and
        // length 3 on a 10-byte array stores bytes 2, 3 and 4.
        this.obj.SetPartData(PathHelper.M(value, offset, length));
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }


    /// <summary>The name of the currently selected part.</summary>
    /// <remarks>
    /// This property indirectly determines which data to index for use with PartData.
    /// </remarks>
    [Browsable(true)]
    [Description("The name of the currently selected part.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public string PartName {
      get {
        try {
          return this.obj.GetPartName();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          this.obj.SetPartName(value);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>Collection of Relationships in the current relationships (*.rels) file.</summary>
    [Browsable(true)]
    [Description("Collection of Relationships in the current relationships (*.rels) file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public RelationshipList Relationships {
      get {
        try {
          return new RelationshipList(this.obj.GetRelationships(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }

    /// <summary>This property controls whether documents are validated during parsing.</summary>
    /// <remarks>
    /// This property is true by default, and controls whether input documents are parsed with a validating
    /// or a non-validating parser.
    /// </remarks>
    [Browsable(true)]
    [Description("This property controls whether documents are validated during parsing.")]
    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public bool Validate {
      get {
        try {
          return this.obj.GetValidate();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          this.obj.SetValidate(value);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>A collection of attributes of the current element.</summary>
    [Browsable(false)]
    [Description("A collection of attributes of the current element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public XMLAttributeList XAttributes {
      get {
        try {
          return new XMLAttributeList(this.obj.GetXAttributes(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>Collection of child elements of the current element.</summary>
    [Browsable(false)]
    [Description("Collection of child elements of the current element.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("OfficeDoc")]
    public XMLElementList XChildren {
      get {
        try {
          return new XMLElementList(this.obj.GetXChildren(),true);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>The name of the current element.</summary>
    /// <remarks>
    /// This property includes the full name of the current element.
    /// </remarks>
    [Browsable(true)]
    [Description("The name of the current element.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XElement {
      get {
        try {
          return this.obj.GetXElement();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>The namespace of the current element.</summary>
    /// <remarks>
    /// This property includes the namespace URI of the current element, if any. It is maintained 
    /// dynamically and the user should not change this value.
    /// 
    /// </remarks>
    [Browsable(true)]
    [Description("The namespace of the current element.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XNamespace {
      get {
        try {
          return this.obj.GetXNamespace();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>This property includes the parent of the current element.</summary>
    /// <remarks>
    /// This property stores the parent of the current element. 
    /// </remarks>
    [Browsable(true)]
    [Description("This property includes the parent of the current element.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XParent {
      get {
        try {
          return this.obj.GetXParent();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>This property provides a way to point to a specific element in the document.</summary>
    [Browsable(true)]
    [Description("This property provides a way to point to a specific element in the document.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("XPath")]
    public string XPath {
      get {
        try {
          return this.obj.GetXPath();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
      set {
        try {
          this.obj.SetXPath(value);
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>The prefix of the current element.</summary>
    /// <remarks>
    /// This property includes the prefix of the current element, if any. It is maintained dynamically
    /// and the user should not change this value.
    /// 
    /// </remarks>
    [Browsable(true)]
    [Description("The prefix of the current element.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XPrefix {
      get {
        try {
          return this.obj.GetXPrefix();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }


    /// <summary>This property includes a snapshot of the current element in the document.</summary>
    [Browsable(true)]
    [Description("This property includes a snapshot of the current element in the document.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XSubTree {
      get {
        try {
          return this.obj.GetXSubTree();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }

    /// <summary>The text of the current element.</summary>
    /// <remarks>
    /// This property includes the text of the current element of the document as specified by XPath. 
    /// 
    /// 
    /// </remarks>
    [Browsable(true)]
    [Description("The text of the current element.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("XPath")]
    [ReadOnly(true)]
    public string XText {
      get {
        try {
          return this.obj.GetXText();
        }
        catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
      }
    }



    /// <summary>Closes the package and frees any resources allocated.</summary>
    /// <remarks>
    /// This method closes the package and frees any resources allocated.
    /// 
    /// </remarks>
    public void Close() {
      // Every public operation below runs the one-time key check before calling into obj, and
      // wraps ArchiveException2 in RalnoLorException tagged "OfficeDoc".
      RTKCheck();
      try {
        this.obj.Close();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>Use this method to set or retrieve configuration settings.</summary>
    /// <remarks>
    /// To set the value for a configuration setting, pass in a string of the form "SettingName=Value".
    /// To retrieve the value of a configuration setting, pass in the name of the configuration setting.
    /// </remarks>
    /// <param name="configurationString">A string containing the configuration command.</param>
    /// <returns>The value of the configuration setting if querying the current setting.</returns>
    public string Config(string configurationString) {
      // These names are answered here, before the key check and without reaching obj.
      // SetEditionAndPlat consumes the rest of the string and returns "".
      if (configurationString == "NodeID") return MVc.y();
      else if (configurationString == "BuildInfo") return "24.0.9152";
      else if (configurationString == "MajorVersion") return "24";
      else if (configurationString == "LicenseInfo") return LicenseKeyLookup.q(41, typeof(OfficeDoc), rtk, "");
      else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
        LicenseKeyLookup.d(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
      // This applies only to the set form, where an '=' follows the name. A plain query for
      // UseFIPSCompliantAPI goes straight to obj.
      if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        LicenseKeyLookup.v(rtk);
      }
      RTKCheck();
      try {
        return this.obj.Config(configurationString);
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>Extracts the currently selected part.</summary>
    /// <remarks>
    /// This method extracts the currently selected part (as set by PartName).
    /// It does not parse the document contained in the part and should therefore be used when extracting a non-XML
    /// part or when the documents should not be parsed.
    /// 
    /// The Overwrite event fires if a file is being fetched and a file already exists with the same name.
    /// 
    /// </remarks>
    public void ExtractPart() {
      RTKCheck();
      try {
        this.obj.ExtractPart();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method returns the first part that satisfies the specified type.</summary>
    /// <remarks>
    /// This method returns the first part that satisfies the specified type. If no part has been encountered that
    /// satisfies the requested type, an empty string is returned.
    /// </remarks>
    /// <param name="typeURI">String containing the URI to filter on.</param>
    /// <returns>a string that contains the filename requested.</returns>
    public string FindPartByType(string typeURI) {
      RTKCheck();
      try {
        // Per the summary, an empty string means no part of that type was found, not an error.
        return this.obj.FindPartByType(typeURI);
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>Retrieves the value of a property.</summary>
    /// <remarks>
    /// This method returns the value of a property.
    /// </remarks>
    /// <param name="propName">String containing the property name.</param>
    /// <param name="propNamespace">String containing the namespace of the property.</param>
    /// <returns>See remarks.</returns>
    public string GetPropertyValue(string propName, string propNamespace) {
      RTKCheck();
      try {
        return this.obj.GetPropertyValue(propName, propNamespace);
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method recursively lists all parts in the archive.</summary>
    /// <remarks>
    /// This method lists all parts contained in the archive and updates the Relationships, ContentTypes,
    /// and PackageProperties collections. Once this method has been called, PartName can be set to any
    /// file in the archive.
    /// 
    /// </remarks>
    public void ListParts() {
      RTKCheck();
      try {
        // This has to run before PartName can select an arbitrary part. It is also the step that
        // fills Relationships, ContentTypes and PackageProperties.
        this.obj.ListParts();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>Opens the package and initializes the class.</summary>
    /// <remarks>
    /// This method opens the package and initializes the class.
    /// 
    /// </remarks>
    public void Open() {
      RTKCheck();
      try {
        this.obj.Open();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method parses the part as defined by PartName.</summary>
    /// <remarks>
    /// This method performs a transformation of the document contained in the part as defined by PartName.
    /// Parsing events will not be fired unless the contained document is determined to be an XML part.
    /// Upon completion of the parse, PartData will contain a plaintext XML document.
    /// </remarks>
    public void ParsePart() {
      RTKCheck();
      try {
        this.obj.ParsePart();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method recursively reads all relationships in the archive.</summary>
    /// <remarks>
    /// This method reads all relationships embedded in the archive. Call this method after calling
    /// ListParts to locate the root part of the archive.  To discover the root part in the package
    /// call FindPartByType("http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties")
    /// </remarks>
    public void ReadRelationships() {
      RTKCheck();
      try {
        // Per the summary, call this after ListParts so the root part can be located.
        this.obj.ReadRelationships();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method replaces the contents of an existing part.</summary>
    /// <remarks>
    /// The selected part identified via PartName is replaced with data contained in PartData.
    /// 
    /// </remarks>
    public void ReplacePart() {
      RTKCheck();
      try {
        // The part named by PartName is replaced with the current PartData, so set both before
        // calling this.
        this.obj.ReplacePart();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>Resets the component.</summary>
    /// <remarks>
    /// Reset is a global method that will reset all the associated values for this class.
    /// 
    /// 
    /// </remarks>
    public void Reset() {
      RTKCheck();
      try {
        this.obj.Reset();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }

    /// <summary>This method determines the content type of the current part if not previously declared.</summary>
    /// <remarks>
    /// This method inspects the header of the specified file to determine its content type. This method is helpful
    /// when extracting document parts outside of the normal ParsePart methods, such as when deserializing external/embed
    /// elements.
    /// </remarks>
    /// <returns>a value indicating the content type.</returns>
    public string ResolveContentType() {
      RTKCheck();
      try {
        return this.obj.ResolveContentType();
      }
      catch(ArchiveException2 ex) { throw new RalnoLorException(ex, "OfficeDoc"); }
    }


  }
}
