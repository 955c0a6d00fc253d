using System;
using System.ComponentModel;

using norviNor;

namespace nsoftware.IPWorks {
	/// <summary>Used to parse and write JSON.</summary>
	/// <remarks>
	/// <para>Used to parse JSON documents. Using the parser requires four steps:</para>
	///   <para>&nbsp;</para>
	///   <list type="table">
	///   <item><term><b>1</b></term><description>Set the InputFile or InputData properties to a JSON document</description></item>
	///   <item><term><b>2</b></term><description>Set the XPath and XElement in order to point the parser to a specific element.</description></item>
	///   <item><term><b>3</b></term><description>Call the Parse method, or every property that you would like to access.</description></item>
	///   <item><term><b>4</b></term><description>Read the respective properties or JSON object to obtain the element data, or attributes.</description></item>
	///   </list>
	///  
	/// <para>The component can also create JSON documents, which can then be output to a file, stream, or string. The steps for this are as follows:</para>
	///   <para>&nbsp;</para>
	///   <list type="table">
	///   <item><term><b>1</b></term><description>Set OutputFile, OutputStream, or OutputData to a valid sink for JSON output.</description></item>
	///   <item><term><b>2</b></term><description>Call the component's Start* and Put* methods as necessary to create the document.</description></item>
	///   <item><term><b>3</b></term><description>Call the Save method to save the changes.</description></item>
	///   </list>
	/// </remarks>
	[DefaultEvent("OnStartElement")]
	[LicenseProvider(typeof(JsonExtraValues))]
	public class Json : Component, norviNor.Vls {

		private VXu obj;
		private object syncObj;
		private string rtk;
		private License lob;
		private System.Threading.SynchronizationContext invoker;

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		public delegate void OnCharactersHandler(object sender, JsonCharactersEventArgs e);
		public delegate void OnEndDocumentHandler(object sender, JsonEndDocumentEventArgs e);
		public delegate void OnEndElementHandler(object sender, JsonEndElementEventArgs e);
		public delegate void OnErrorHandler(object sender, JsonErrorEventArgs e);
		public delegate void OnIgnorableWhitespaceHandler(object sender, JsonIgnorableWhitespaceEventArgs e);
		public delegate void OnJSONHandler(object sender, JsonJSONEventArgs e);
		public delegate void OnStartDocumentHandler(object sender, JsonStartDocumentEventArgs e);
		public delegate void OnStartElementHandler(object sender, JsonStartElementEventArgs e);

	  private static object GetHttpContext() { try { return httpCtx ?? GetHttpContextBase(); } catch { return null; } }
	  private static object GetHttpContextBase() { return null; }

		public Json() : this(null, null) { }
    public Json(string rtk) : this(null, rtk) { }
		/// <summary>Creates a new Json instance using the specified container.</summary>
		/// <param name="container">An optional parameter specifying the container into which the new Json instance will be placed.</param>
		public Json(System.ComponentModel.IContainer container) : this(container, null) { }

		private bool rtk_pass = false;
		/// <summary>
		/// All public constructors funnel here. An explicit runtime key is checked at once.
		/// Otherwise licence validation goes through LicenseManager.
		/// </summary>
		public Json(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			try {
				syncObj = new object();
		// The internal object shares syncObj with this wrapper, so InvokeEvent's lock and its
		// waits coordinate on the same monitor.
		this.obj = new VXu(this, syncObj);
		// Property defaults are pushed in the same order as the DefaultValue attributes below.
		// BuildDOM and Validate start true, Overwrite starts false, and the strings start empty.
		this.obj.SD("IPWorks");
		this.obj.l("8668");
				this.obj.c(true);
				this.obj.v("");
				this.obj.P("");
				this.obj.N("");
				this.obj.w("");
				this.obj.i(false);
				this.obj.E(true);
				this.obj.F("");
				this.obj.t("");
				this.obj.x("");
				this.obj.Bc("");
			} catch (VOw) {
			}
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The global LicenseManager context is swapped for the duration of validation.
				// Locking on its type and using LockContext keep other threads from seeing or
				// changing the temporary context.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new XTm();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Json), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						// Restoring the previous context in finally keeps the process-wide licence
						// context unchanged even when validation throws.
						LicenseManager.CurrentContext = oldContext;
					}
				}
			} else {
				// Throws LicenseException when validation fails, so the constructor fails. The
				// returned licence is disposed in MyDispose.
				lob = LicenseManager.Validate(typeof(Json), this);
			}
		}

		/// <summary>Information about the component.</summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks 2022 - www.componentvendor.example")]
		[Editor("nsoftware.IPWorks.AboutJsonTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		public string About {
			get { return "IPWorks 2022 [Build 8668]"; }
			set { }
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Category("JSON")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A key that is already set is returned without being recomputed. Otherwise
				// derivation is attempted once per call, and failures give an empty string.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int c = 0;
					rtk = XTi.P(68, typeof(Json), ref c);
				} catch (Exception) {
				}
				return rtk ?? "";
			}
			set {
				// Null or empty assignments are ignored, so an existing key cannot be cleared that
				// way. Only "-" resets it to null.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// The key check runs at most once per instance. The flag is set only after XTi.v returns,
		/// so a throwing check is retried on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				XTi.v(68, typeof(Json), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Safe to call more than once for the licence object, because lob is cleared after
		/// disposal.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>Fires once for each sequential block of characters within an element.</summary>
		/// <remarks>This event is fired for plaintext segments of the input stream.</remarks>
		[Description("This event is fired for plaintext segments of the input stream.")]
		public event OnCharactersHandler OnCharacters;

		/// <summary>Fires when the end of a JSON document is encountered.</summary>
		/// <remarks>This event fires when the end of a JSON document is encountered.</remarks>
		[Description("This event fires when the end of a JSON document is encountered.")]
		public event OnEndDocumentHandler OnEndDocument;

		/// <summary>Fires when an end-element tag is encountered.</summary>
		/// <remarks>This event is fired when an end-element tag is encountered.</remarks>
		[Description("This event is fired when an end-element tag is encountered.")]
		public event OnEndElementHandler OnEndElement;

		/// <summary>Fires when errors are encountered by the component.</summary>
		/// <remarks>Information about errors during data delivery.</remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>Fires each time a section of ignorable whitespace is encountered.</summary>
		/// <remarks>This event is fired when a section of ignorable whitespace is encountered.</remarks>
		[Description("This event is fired when a section of ignorable whitespace is encountered.")]
		public event OnIgnorableWhitespaceHandler OnIgnorableWhitespace;

		/// <summary>Shows the JSON.</summary>
		/// <remarks>This event fires with the JSON data being written.</remarks>
		[Description("This event fires with the JSON data being written.")]
		public event OnJSONHandler OnJSON;

		/// <summary>Fires when the start of a new JSON document is encountered.</summary>
		/// <remarks>This event fires when the start of a new JSON document is encountered.</remarks>
		[Description("This event fires when the start of a new JSON document is encountered.")]
		public event OnStartDocumentHandler OnStartDocument;

		/// <summary>Fires when a new key is encountered in the parsed document.</summary>
		/// <remarks>This event is fired when a new element is encountered in the document.</remarks>
		[Description("This event is fired when a new element is encountered in the document.")]
		public event OnStartElementHandler OnStartElement;
		
		/// <summary>Fires once for each sequential block of characters within an element.</summary>
		/// <param name="text">The plaintext being delivered by the event.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCharacters(string text) {
      if (OnCharacters != null) {
		JsonCharactersEventArgs e = new JsonCharactersEventArgs(this.obj.ue(), text);
        try {
		// Handlers are marshalled only when a context is set and the current thread is not already
		// running on it. Otherwise they are called directly, which avoids a self-wait in
		// InvokeEvent.
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnCharacters, e);
		} else OnCharacters(this, e);
        } catch (Exception ex) {
		  // A handler exception never reaches the parser caller directly. It is wrapped with code
		  // -1, reported through OnError, and then handed to the internal object.
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires when the end of a JSON document is encountered.</summary>
		/// <remarks>
		/// <para>This event is fired when the end of a JSON document is encountered.</para>
		/// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndDocument() {
      if (OnEndDocument != null) {
		JsonEndDocumentEventArgs e = new JsonEndDocumentEventArgs(this.obj.ue());
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnEndDocument, e);
		} else OnEndDocument(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the EndDocument event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires when an end-element tag is encountered.</summary>
		/// <param name="element">The name of the JSON element that has ended.</param>
		/// <remarks>This event is fired when an end-element tag is encountered.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndElement(string element) {
      if (OnEndElement != null) {
		JsonEndElementEventArgs e = new JsonEndElementEventArgs(this.obj.ue(), element);
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnEndElement, e);
		} else OnEndElement(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires when any error occurs while receiving data.</summary>
		/// <param name="errorCode">An error code. See the <b>Error Codes</b> section in the help file for a list of codes.</param>
		/// <param name="description">A text description of the error.</param>
		/// <remarks>Information about errors during data delivery.</remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
	  // The handler is copied to a local so that a concurrent unsubscribe between the null check
	  // and the call cannot cause a NullReferenceException.
	  OnErrorHandler onerror = OnError;
      if (onerror != null) {
		JsonErrorEventArgs e = new JsonErrorEventArgs(this.obj.ue(), errorCode, description);
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(onerror, e);
		} else onerror(this, e);
        } catch (Exception ex) {
		  // Unlike the other events, this one does not call ReportEventError. Otherwise a throwing
		  // Error handler would be invoked again for its own failure.
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires each time a section of ignorable whitespace is encountered.</summary>
		/// <param name="text">The whitespace being delivered by the event.</param>
		/// <remarks>This event is fired when a section of ignorable whitespace is encountered.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIgnorableWhitespace(string text) {
      if (OnIgnorableWhitespace != null) {
		JsonIgnorableWhitespaceEventArgs e = new JsonIgnorableWhitespaceEventArgs(this.obj.ue(), text);
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnIgnorableWhitespace, e);
		} else OnIgnorableWhitespace(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Shows the JSON.</summary>
		/// <param name="text">The JSON being written.</param>
		/// <remarks>This event fires with the JSON data being written.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireJSON(string text) {
      if (OnJSON != null) {
		JsonJSONEventArgs e = new JsonJSONEventArgs(this.obj.ue(), text);
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnJSON, e);
		} else OnJSON(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the JSON event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires when the start of a JSON document is encountered.</summary>
		/// <remarks>
		/// <para>This event is fired when the start of a JSON document is encountered.</para>
		/// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartDocument() {
      if (OnStartDocument != null) {
		JsonStartDocumentEventArgs e = new JsonStartDocumentEventArgs(this.obj.ue());
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnStartDocument, e);
		} else OnStartDocument(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the StartDocument event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }

		/// <summary>Fires when a new key is encountered in the parsed document.</summary>
		/// <param name="element">The name of the JSON element that has begun.</param>
		/// <remarks>This event is fired when a new element is encountered in the document.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartElement(string element) {
      if (OnStartElement != null) {
		JsonStartElementEventArgs e = new JsonStartElementEventArgs(this.obj.ue(), element);
        try {
		if (this.invoker != null && !object.ReferenceEquals(this.invoker, System.Threading.SynchronizationContext.Current)) {
			InvokeEvent(OnStartElement, e);
		} else OnStartElement(this, e);
        } catch (Exception ex) {
		  VOw iex = new VOw(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
		  ReportEventError(iex);
		  this.obj.uM(iex);
        }
      }
    }
		
		/// <summary>
		/// Runs the Error handlers synchronously on the current thread, even when InvokeThrough is
		/// set, and with a null charset. An exception thrown here propagates out of the catch block
		/// of the caller.
		/// </summary>
		private void ReportEventError(VOw ce) {
			if (OnError != null) {
				JsonErrorEventArgs e = new JsonErrorEventArgs(null, ce.P(), ce.h());
				OnError(this, e);
			}
		}

		/// <summary>
		///   When set, all event calls are synchronized through this context.
		/// </summary>
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue((string)null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			// The lock serialises marshalled events, so only one posted handler is pending at a
			// time per component.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;
				// Post is asynchronous, so the loop below turns it into a synchronous call.
				// Handlers can then change the event args before the firing method returns.
				invoker.Post(new System.Threading.SendOrPostCallback((object state) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						finished = true;
					}
				}), null);
				// Blocks the calling thread, with syncObj held, until the posted handler has
				// finished. The finally block sets the flag even when the handler throws, so the
				// wait always ends. If the handler itself needs syncObj, or the context's thread
				// is the one waiting here, this loop never exits.
				while (!finished) {
					VOl.g(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		///   Gets and sets a special object to synchronize this component.
		/// </summary>
		/// <remarks>
		///   Gets and sets a special object to synchronize this component.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// The getter reads through the VOn view of the internal object, while the setter goes
			// through VXu directly.
			get { return ((VOn)this.obj).E(); }
			set { this.obj.pT(value); }
		}
		
		/// <summary>
		///   When True, an internal object model of the JSON document is created.
		/// </summary>
		/// <remarks>
		///   When True, an internal object model of the JSON document is created.
		/// </remarks>
		[DefaultValue(true)]
		[Description("When True, an internal object model of the JSON document is created.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public bool BuildDOM {
			get {
				try {
					return this.obj.x();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.c(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This property includes the JSON data to parse.
		/// </summary>
		/// <remarks>
		///   This property includes the JSON data to parse.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes the JSON data to parse.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public string InputData {
			get {
				try {
					return this.obj.b();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.v(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   The file to process.
		/// </summary>
		/// <remarks>
		///   The file to process.
		/// </remarks>
		[DefaultValue("")]
		[Description("The file to process.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public string InputFile {
			get {
				try {
					return this.obj.N();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.P(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This property includes the output JSON after processing.
		/// </summary>
		/// <remarks>
		///   This property includes the output JSON after processing.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes the output JSON after processing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public string OutputData {
			get {
				try {
					return this.obj.i();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.N(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This is the path to a local file where the output will be written. 
		/// </summary>
		/// <remarks>
		///   This is the path to a local file where the output will be written. 
		/// </remarks>
		[DefaultValue("")]
		[Description("This is the path to a local file where the output will be written.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public string OutputFile {
			get {
				try {
					return this.obj.s();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.w(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This property indicates whether or not the component should overwrite files.
		/// </summary>
		/// <remarks>
		///   This property indicates whether or not the component should overwrite files.
		/// </remarks>
		[DefaultValue(false)]
		[Description("This property indicates whether or not the component should overwrite files.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public bool Overwrite {
			get {
				try {
					return this.obj.A();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.i(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   When True, the parser checks that the document consists of well-formed XML.
		/// </summary>
		/// <remarks>
		///   When True, the parser checks that the document consists of well-formed XML.
		/// </remarks>
		[DefaultValue(true)]
		[Description("When True, the parser checks that the document consists of well-formed XML.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public bool Validate {
			get {
				try {
					return this.obj.P();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.E(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}

		/// <summary>
		///   This property includes a collection of child elements of the current element.
		/// </summary>
		/// <remarks>
		///   This property includes a collection of child elements of the current element.
		/// </remarks>
		[Browsable(false)]
		[Description("This property includes a collection of child elements of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("JSON")]
		public JSONElementList XChildren {
			get {
				try {
					// A new list wrapper is created on every read, so repeated reads should be
					// cached by callers that iterate.
					return new JSONElementList(this.obj.Y(), false);
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the name of the current element.
		/// </summary>
		/// <remarks>
		///   This property includes the name of the current element.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes the name of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XPath")]
		[Browsable(true)]
		public string XElement {
			get {
				try {
					return this.obj.O();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.F(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This property indicates the data type of the current element.
		/// </summary>
		/// <remarks>
		///   This property indicates the data type of the current element.
		/// </remarks>
		[DefaultValue(JsonXElementTypes.etObject)]
		[Description("This property indicates the data type of the current element.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("JSON")]
		[Browsable(true)]
		public JsonXElementTypes XElementType {
			get {
				try {
					// The raw value is cast without range checks, so an unknown number becomes an
					// undefined enum member rather than an error.
					return (JsonXElementTypes) this.obj.j();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes an XPath to check the server response for errors.
		/// </summary>
		/// <remarks>
		///   This property includes an XPath to check the server response for errors.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes an XPath to check the server response for errors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("JSON")]
		[Browsable(true)]
		public string XErrorPath {
			get {
				try {
					return this.obj.U();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.t(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   The parent of the current element.
		/// </summary>
		/// <remarks>
		///   The parent of the current element.
		/// </remarks>
		[DefaultValue("")]
		[Description("The parent of the current element.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XPath")]
		[Browsable(true)]
		public string XParent {
			get {
				try {
					return this.obj.Q();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
		}
		
		/// <summary>
		///   This property provides a way to point to a specific element in the response.
		/// </summary>
		/// <remarks>
		///   This property provides a way to point to a specific element in the response.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property provides a way to point to a specific element in the response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XPath")]
		[Browsable(true)]
		public string XPath {
			get {
				try {
					return this.obj.v();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.x(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>
		///   This property includes a snapshot of the current element in the document.
		/// </summary>
		/// <remarks>
		///   This property includes a snapshot of the current element in the document.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes a snapshot of the current element in the document.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("XPath")]
		[Browsable(true)]
		public string XSubTree {
			get {
				try {
					return this.obj.Z();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
		}
		
		/// <summary>
		///   This property includes the text of the current element.
		/// </summary>
		/// <remarks>
		///   This property includes the text of the current element.
		/// </remarks>
		[DefaultValue("")]
		[Description("This property includes the text of the current element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XPath")]
		[Browsable(true)]
		public string XText {
			get {
				try {
					return this.obj.bx();
				} catch (VOw e) {
					throw new IPWorksJsonException(e);
				}
			}
			set {
				try { this.obj.Bc(value); }
				catch(VOw e) { throw new IPWorksJsonException(e); }
			}
		}
		
		/// <summary>Exposes configuration and run-time information.</summary>
		/// <remarks>Exposes configuration and run-time information.</remarks>
		public string Config(string configurationString) {
			// These four keys are answered locally without the runtime key check. Any other key
			// goes through RTKCheck first.
			if (configurationString == "NodeID") return Xec.g();
			else if (configurationString == "BuildInfo") return "22.0.8668";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return XTi.i(68, typeof(Json), this.rtk,"");
			// Only an assignment form such as "UseFIPSCompliantAPI=..." with the '=' after the
			// first character triggers this extra step. Leading whitespace and case are ignored.
			if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				XTi.Y(this.rtk);
			}
			RTKCheck();
			try {
				return this.obj.TV(configurationString);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}

		/// <summary>
		/// Closes the currently open JSON array. 
		/// </summary>
		/// <remarks>
		/// Closes the currently open JSON array. 
		/// </remarks>
		public void EndArray() {
			this.RTKCheck();
			try {
				this.obj.bD();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Closes the currently open JSON object. 
		/// </summary>
		/// <remarks>
		/// Closes the currently open JSON object. 
		/// </remarks>
		public void EndObject() {
			this.RTKCheck();
			try {
				this.obj.bs();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method flushes the JSON document to the sink specified by OutputData, OutputFile, or OutputStream.
		/// </summary>
		/// <remarks>
		/// <para>This method flushes the JSON document to the sink specified by OutputData, OutputFile, or OutputStream.</para>
		/// </remarks>
		public void Flush() {
			this.RTKCheck();
			try {
				this.obj.bH();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method checks if the XPath exists in relation to the current element. 
		/// </summary>
		/// <param name="XPath">An XPath string to evaluate against the current element. </param>
		/// <remarks>
		/// <para>This method checks if the XPath exists in relation to the current element. </para>
		/// </remarks>
		public bool HasXPath(string XPath) {
			this.RTKCheck();
			try {
				// Tests the path without moving the current element, unlike setting XPath.
				return this.obj.BF(XPath);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// A convenience method to simplify the process of inserting a property at a given position. 
		/// </summary>
		/// <param name="name">The name of the property to set. </param>
		/// <param name="value">The value of the property.</param>
		/// <param name="valueType">The type of the property.</param>
		/// <param name="position">Determines where to insert the element. </param>
		/// <remarks>
		/// <para>A convenience method to simplify the process of inserting a property at a given position. </para>
		/// </remarks>
		public void InsertProperty(string name, string value, int valueType, int position) {
			this.RTKCheck();
			try {
				this.obj.k(name, value, valueType, position);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// A convenience method to simplify the process of inserting a value at a given position. 
		/// </summary>
		/// <param name="value">The value to write in the JSON document. </param>
		/// <param name="valueType">The data type of the value. </param>
		/// <param name="position">Determines where to insert the element. </param>
		/// <remarks>
		/// <para>A convenience method to simplify the process of inserting a value at a given position. </para>
		/// </remarks>
		public void InsertValue(string value, int valueType, int position) {
			this.RTKCheck();
			try {
				this.obj.R(value, valueType, position);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Parses the current input document.
		/// </summary>
		/// <remarks>
		/// <para>Parses the current input document.</para>
		/// </remarks>
		public void Parse() {
			this.RTKCheck();
			try {
				this.obj.bi();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Sets the name of the current element in the JSON document.
		/// </summary>
		/// <param name="name">The name being set.</param>
		/// <remarks>
		/// <para>This method can be used to set the name of the current element in the JSON document.</para>
		/// </remarks>
		public void PutName(string name) {
			this.RTKCheck();
			try {
				this.obj.BN(name);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method serializes data to an element. 
		/// </summary>
		/// <param name="name">The name of the property. </param>
		/// <param name="value">The value to write in the JSON document.  </param>
		/// <param name="valueType">The data type of the value.</param>
		/// <remarks>
		/// <para>This method serializes data to an element. </para>
		/// </remarks>
		public void PutProperty(string name, string value, int valueType) {
			this.RTKCheck();
			try {
				this.obj.j(name, value, valueType);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Writes the specified text value into the output. 
		/// </summary>
		/// <param name="text">The plaintext string to write to the file.</param>
		/// <remarks>
		/// <para>Writes the specified text value into the output. </para>
		/// </remarks>
		public void PutRaw(string text) {
			this.RTKCheck();
			try {
				this.obj.BP(text);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Writes the specified value into the OutputData or OutputFile. 
		/// </summary>
		/// <param name="value">The value to write to the OutputData or OutputFile.</param>
		/// <param name="valueType">The data type of the UTF string value being added to the document.</param>
		/// <remarks>
		/// <para>Writes the specified value into the OutputData or OutputFile. </para>
		/// </remarks>
		public void PutValue(string value, int valueType) {
			this.RTKCheck();
			try {
				this.obj.m(value, valueType);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method removes the current element and all its sub-elements from the document. 
		/// </summary>
		/// <remarks>
		/// <para>This method removes the current element and all its sub-elements from the document. </para>
		/// </remarks>
		public void Remove() {
			this.RTKCheck();
			try {
				this.obj.be();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method resets the JSON document. 
		/// </summary>
		/// <remarks>
		/// <para>This method resets the JSON document. </para>
		/// </remarks>
		public void Reset() {
			this.RTKCheck();
			try {
				this.obj.bf();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// Saves the current JSON document.
		/// </summary>
		/// <remarks>
		/// <para>Saves the current JSON document.</para>
		/// </remarks>
		public void Save() {
			this.RTKCheck();
			try {
				this.obj.bN();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method sets InputStream to any valid .NET stream. 
		/// </summary>
		/// <param name="inputStream">A .NET Stream for input.</param>
		/// <remarks>
		/// <para>This method sets InputStream to any valid .NET stream. </para>
		/// </remarks>
		public void SetInputStream(System.IO.Stream inputStream) {
			this.RTKCheck();
			try {
				// The stream is converted to Vhl by an explicit cast. A stream that cannot convert
				// fails with an exception other than VOw, which is not wrapped.
				this.obj.Bi((Vhl)inputStream);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method sets the name of the current element. 
		/// </summary>
		/// <param name="name">The name of the element. </param>
		/// <remarks>
		/// <para>This method sets the name of the current element. </para>
		/// </remarks>
		public void SetName(string name) {
			this.RTKCheck();
			try {
				this.obj.Bw(name);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method sets OutputStream to any valid .NET stream. 
		/// </summary>
		/// <param name="outputStream">.NET Stream for output.</param>
		/// <remarks>
		/// <para>This method sets OutputStream to any valid .NET stream. </para>
		/// </remarks>
		public void SetOutputStream(System.IO.Stream outputStream) {
			this.RTKCheck();
			try {
				// Same conversion as SetInputStream, which applies to the output sink.
				this.obj.BE((Vhl)outputStream);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method sets the value of the current element. 
		/// </summary>
		/// <param name="value">The value of the element. </param>
		/// <param name="valueType">The type of the element. </param>
		/// <remarks>
		/// <para>This method sets the value of the current element. </para>
		/// </remarks>
		public void SetValue(string value, int valueType) {
			this.RTKCheck();
			try {
				this.obj.d(value, valueType);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method opens a new JSON element of type Array and makes it current. 
		/// </summary>
		/// <remarks>
		/// <para>This method opens a new JSON element of type Array and makes it current. </para>
		/// </remarks>
		public void StartArray() {
			this.RTKCheck();
			try {
				this.obj.bT();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method opens a new JSON element of type Object and makes it current. 
		/// </summary>
		/// <remarks>
		/// <para>This method opens a new JSON element of type Object and makes it current. </para>
		/// </remarks>
		public void StartObject() {
			this.RTKCheck();
			try {
				this.obj.bL();
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
		/// <summary>
		/// This method attempts to set the XPath string. 
		/// </summary>
		/// <param name="xpath">The xpath to set.</param>
		/// <remarks>
		/// <para>This method attempts to set the XPath string. </para>
		/// </remarks>
		public bool TryXPath(string xpath) {
			this.RTKCheck();
			try {
				// Returns false rather than throwing when the path does not resolve. VOw errors
				// are still wrapped.
				return this.obj.Bt(xpath);
			} catch (VOw e) {
				throw new IPWorksJsonException(e);
			}
		}
		
  }
}
