/*
 * Exposes MIME encoding and decoding as a designer-friendly Component. Every property and method
 * forwards to one inner VXy object built in the constructor. Licensing runs once in the
 * constructor through LicenseManager and MimeExtraValues, and again through RTKCheck before most
 * method calls. The Fire methods, hidden from the editor, raise the public events: they can
 * marshal a handler onto the InvokeThrough context and route handler exceptions back to the inner
 * object. syncObj is shared by the inner object and InvokeEvent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Threading;
using System.Security.Permissions;

using norviNor;

namespace nsoftware.IPWorks {
[LicenseProvider(typeof(MimeExtraValues))]
[DefaultEvent("OnProgress")]
public class Mime :  Component , norviNor.VlT   {
	/// <summary>
	/// Inner object that does all the work; it is created once, with this component and syncObj,
	/// and is disposed in MyDispose.
	/// </summary>
	private norviNor.VXy obj;
	/// <summary>
	/// Lock shared with the inner object; InvokeEvent holds it for the whole time it waits on a
	/// marshalled handler.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Runtime license key. Null or empty means none was supplied, in which case the RuntimeLicense
	/// getter tries to compute one.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Token for LockContext and UnlockContext; both calls must get the same object, so it is a
	/// single static read-only instance.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;
	/// <summary>
	/// License returned by LicenseManager.Validate in the constructor, kept so that MyDispose can
	/// release it.
	/// </summary>
	private System.ComponentModel.License lob;

	private static object GetHttpContext() {
		// Any exception while reading the context becomes a null result, so callers need only a
		// null test.
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}

	private static object GetHttpContextBase() {
		return null;
	}
	#region Constructors / Destructors

	public Mime() : this((IContainer)null) {
	}

	public Mime(string rtk) : this((IContainer)null, rtk) {
	}

	public Mime(IContainer container) : this(container, (string)null) {
	}

	private bool rtk_pass = false;
	/// <summary>
	/// Inner-object setup runs before licensing, and a VOw during setup is swallowed, so license
	/// validation still runs. The branch is then chosen by rtk: a non-null key is checked at once
	/// through RTKCheck, and otherwise LicenseManager validates the type.
	/// </summary>
	public Mime(IContainer container, string rtk) {

		// Once registered, the container disposes this component together with its other
		// components.
		if (container != null)
			container.Add(this);
		
		try {
			syncObj = new object();
			obj = new norviNor.VXy(this, syncObj);
			obj.SD("IPWorks");
			obj.l("8668");
			// j, U, Q and Z are the same calls the Boundary, ContentType, ContentTypeAttr and
			// MessageHeadersString setters make, so those four properties receive empty strings
			// here.
			obj.j("");
			obj.U("");
			obj.Q("");
			obj.Z("");
        } catch (VOw ) {
		}

		if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
		} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // LicenseManager.CurrentContext is process-wide, so the swap is serialized by
                // locking on the LicenseManager type.
                lock (typeof(LicenseManager)) {
                    // The caller's context is saved so that the finally block can restore it,
                    // whatever Validate does.
                    LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
                        // Locking the context keeps other code from replacing it while Validate
                        // runs.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Mime), this);
                    } catch (Exception) {
                    } finally {
                        // UnlockContext must come first: while the context is locked, assigning
                        // CurrentContext throws, and the restore on the next line would fail.
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = currentContext;
                    }
                }
		} else {
			// Validate throws LicenseException when no valid license is granted, which makes
			// construction fail. The returned license is kept so it can be disposed.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Mime), this);
		}
	}
	#endregion

	#region PropertyGridHack- Do not call these methods directly. They are intended for internal use.

	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.IPWorks.AboutMimeTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks 2022 - www.nsoftware.com")]
	public string About {
		get { return "IPWorks 2022 [Build 8668]"; }
		// Assignments are discarded; the getter always returns the fixed build string.
		set {  }
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("MIME")]
	[Browsable(false)]
	[DefaultValue("")]
	public string RuntimeLicense {
		// A non-empty cached key is returned as is. Otherwise a key is requested with the same
		// number RTKCheck passes and cached in rtk. Failures are swallowed, and the caller then
		// gets an empty string.
		get {
			if (rtk != null && rtk.Length > 0)
				return rtk;
			else {
				try {
					int flag = 0;
					rtk = XTi.P(28, typeof(Mime), ref flag);
				} catch (Exception) {}
				return (rtk ?? "");
			}
		}
		// Null and empty values leave the key unchanged. "-" acts as a reset: the first test
		// stores it and the second replaces it with null. For example, setting "-" after "ABC"
		// leaves rtk null, so the next get computes a key again.
		set {
			if (value != null && value.Length > 0) {
				rtk = value;
			}
			if (value == "-")
				rtk = null;
		}
	}

	private void RTKCheck() {
		// rtk_pass is set only after XTi.v returns, so an exception leaves the flag false and the
		// check is retried on the next call. After one success the check is skipped. The key
		// passed may be null when none was supplied.
		if (!this.rtk_pass)
		{	
			norviNor.XTi.v(28, typeof(Mime), rtk);
			this.rtk_pass = true;
		}
	}
	#endregion

	#region IDisposable
	private void MyDispose() {
		// lob is set to null after disposal so that a second Dispose does not release it again.
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null)
			obj.Dispose();
	}

	protected override void Dispose(bool disposing) {
		// MyDispose runs for both values of disposing. The finally block ensures Component.Dispose
		// still runs, removing the component from its container, even if releasing the license or
		// the inner object throws.
		try
		{
			MyDispose();
		}
		finally
		{
			base.Dispose(disposing);
		}
	}
	
	#endregion

	#region Events

	public delegate void OnErrorHandler(object sender, MimeErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {

		// Arguments are built only when a handler is attached. When InvokeThrough is set and
		// differs from the calling thread's context, the handler runs there through InvokeEvent;
		// otherwise it runs inline. A handler exception is wrapped with code -1 and passed to
		// obj.uM. Unlike the other Fire methods, this one skips ReportEventError, so a failing
		// Error handler is not raised again.
		if (OnError != null) {
			MimeErrorEventArgs e = new MimeErrorEventArgs();
			e.Charset = obj.ue();
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				if (invoker != null && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
				} else OnError(this, e);

			} catch (Exception __e) {
				VOw ce = new VOw(__e, -1, "An unhandled error occurred in the Error event handler: " + __e.Message);
				obj.uM(ce);
			}
		}
	}

	public delegate void OnHeaderHandler(object sender, MimeHeaderEventArgs e);
	[Description("This event is fired every time a header is parsed.")]
	public event OnHeaderHandler OnHeader;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHeader(int partIndex, string field, byte[] value) {

		// value is stored in the args without copying, so the handler sees the caller's array. A
		// handler failure goes first to OnError through ReportEventError and then to obj.uM.
		if (OnHeader != null) {
			MimeHeaderEventArgs e = new MimeHeaderEventArgs();
			e.Charset = obj.ue();
			e._PartIndex = partIndex;
			e._Field = field;
			e._ValueB = value;

			try {
				if (invoker != null && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnHeader, e);
				} else OnHeader(this, e);

			} catch (Exception __e) {
				VOw ce = new VOw(__e, -1, "An unhandled error occurred in the Header event handler: " + __e.Message);
				// ReportEventError calls OnError directly on this thread rather than through
				// InvokeThrough.
				ReportEventError(ce);
				obj.uM(ce);
			}
		}
	}

	public delegate void OnProgressHandler(object sender, MimeProgressEventArgs e);
	[Description("This event shows the progress of decoding or encoding the input data.")]
	public event OnProgressHandler OnProgress;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireProgress(int percentDone) {

		// percentDone is forwarded as received. Dispatch and error handling are the same as in
		// FireHeader.
		if (OnProgress != null) {
			MimeProgressEventArgs e = new MimeProgressEventArgs();
			e.Charset = obj.ue();
			e._PercentDone = percentDone;

			try {
				if (invoker != null && !(invoker == SynchronizationContext.Current)) {
					InvokeEvent(OnProgress, e);
				} else OnProgress(this, e);

			} catch (Exception __e) {
				VOw ce = new VOw(__e, -1, "An unhandled error occurred in the Progress event handler: " + __e.Message);
				ReportEventError(ce);
				obj.uM(ce);
			}
		}
	}
	
	void ReportEventError(VOw ce) {
		// The args take their code and description from the wrapper's P() and h(). Charset stays
		// null here, unlike in the args the Fire methods build.
		if (OnError != null) {
			MimeErrorEventArgs e = new MimeErrorEventArgs();
			e._ErrorCode = ce.P();
			e._Description = ce.h();
			OnError(this, e);
		}
	}
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	public SynchronizationContext InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	/// <summary>
	/// Null means handlers run on whichever thread raises the event.
	/// </summary>
	private SynchronizationContext invoker = null;

	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		// Turns the asynchronous Post into a blocking call. The callback sets finished when it
		// completes, and the loop repeats until it sees that, with syncObj held throughout.
		lock (syncObj) {
			bool finished = false;
			System.Exception handlerError = null;

			invoker.Post(delegate(object obj) {
				try {
					onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
				} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
					finished = true;
				}
			}, null);

			while (!finished) {
				norviNor.VOl.g(syncObj, 10);
			}
			if (handlerError != null) throw handlerError;
		}
	}
	#endregion


	#region Public Properties
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		get {
			// The getter reads through obj cast to VOn while the setter calls obj directly, so VXy
			// must be convertible to VOn.
			return ((VOn)obj).E();
		}
		set {
			obj.pT(value);
		}
	}

	/*
	* Property that represents the boundary separating the MIME parts.
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property includes the boundary separating the MIME parts. It has a maximum length of 80 bytes.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string Boundary {
		get {
			// Here and in every property and method below, a VOw from the inner object is rethrown
			// wrapped in IPWorksMimeException, so callers need catch only that type.
			try {
				return obj.AA();
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				obj.j(value);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}

	/*
	* Property that represents the content-type of the message being encoded or decoded.
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property includes the value of the content-type header of the message that was encoded/decoded.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string ContentType {
		get {
			try {
				return obj.Au();
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				obj.U(value);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}

	/*
	* Property that represents the attributes of the content-type header (e.g. the charset component).
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property includes the attributes of the content-type header of the message that was encoded or decoded.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string ContentTypeAttr {
		get {
			try {
				return obj.Aw();
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				obj.Q(value);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}

	/*
	* Property that represents the text of the message body.
	*/
	[Category("MIME")]
	[Browsable(false)]
	[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] MessageB {
		get {
			try {
				return obj.AP();
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				// The caller's array is cloned so that later changes to it do not reach the stored
				// message; null passes through as null.
				obj.v((value != null) ? (byte[]) value.Clone() : null);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}
	[Category("MIME")]
	[Browsable(false)]
	[Description("This property contains the encoded message text or a path to a file that contains the encoded message text.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
    public string Message {
		// Converts between text and the same byte store that MessageB uses, passing obj.ue(), the
		// value the Fire methods also put in Charset.
		get {
			try {
				return Vhs.P(obj.AP(), obj.ue());
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				obj.v(Vhs.A(value, obj.ue()));
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}
	/// <summary>
	/// Stores only length bytes of value, starting at offset, through VOf.F, instead of the whole
	/// array.
	/// </summary>
	public void SetMessage(byte[] value, int offset, int length) {
		try {
			obj.v(VOf.F(value, offset, length));
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	* Property that represents the headers of the MIME message.
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property includes the headers of the MIME message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public HeaderList MessageHeaders {
		get {
			try {
				// A new HeaderList wrapper is built on each get; Parts does the same with
				// MIMEPartList.
				return new HeaderList(obj.Aq(), false);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}

	}

	/*
	* Property that represents the headers of the MIME message as a string.
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property includes the string version of the MIME message headers.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string MessageHeadersString {
		get {
			try {
				return obj.AY();
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
		set {
			try {
				obj.Z(value);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}
	}

	/*
	* Property that represents all parts of the MIME message.
	*/
	[Category("MIME")]
	[Browsable(true)]
	[Description("This property contains information about all parts of a MIME message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public MIMEPartList Parts {
		get {
			try {
				return new MIMEPartList(obj.Af(), false);
			} catch (VOw e) {
				throw new IPWorksMimeException(e);
			}
		}

	}

	#endregion

	#region Public Methods

	public string Config(string configurationString){
		// NodeID, BuildInfo, MajorVersion and LicenseInfo are answered here with exact,
		// case-sensitive matches, before RTKCheck. All other strings, including null, go to the
		// inner object after RTKCheck.
		if (configurationString == "NodeID")
			return norviNor.Xec.g();
		else if (configurationString == "BuildInfo")
			return "22.0.8668";
		else if (configurationString == "MajorVersion")
			return "22";
		else if (configurationString == "LicenseInfo")
			return XTi.i(28, typeof(Mime), rtk, "");

		// A setting such as " usefipscompliantapi=true" matches: leading spaces are trimmed and
		// the name test ignores case. The '=' must sit after position 0 of the untrimmed string.
		// XTi.Y then runs before the setting is forwarded.
		if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			XTi.Y(rtk);

		RTKCheck();
		try {
			return obj.TV(configurationString);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}


	/*
	 * This method decodes the input file.
	 */
	public void DecodeFromFile() {
		RTKCheck();
		try {
			obj.j();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method decodes the input stream.
	 */
	public void DecodeFromStream(Stream inputStream) {
		RTKCheck();
		try {
			// The Stream is converted with an explicit cast to Vhl before the inner object
			// receives it; the stream methods below do the same.
			obj.Y((Vhl)inputStream);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method decodes the message string.
	 */
	public void DecodeFromString() {
		RTKCheck();
		try {
			obj.t();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method decodes a single part of the message.
	 */
	public byte[] DecodePart(int index) {
		RTKCheck();
		try {
			// No range check happens here; index goes straight to the inner object.
			return obj.A(index);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method decodes a single part of the message and writes it to a file.
	 */
	public string DecodePartToFile(int index) {
		RTKCheck();
		try {
			return obj.P(index);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method decodes a single part of the message to a stream.
	 */
	public void DecodePartToStream(int index, Stream outputStream) {
		RTKCheck();
		try {
			obj.x(index, (Vhl)outputStream);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method encodes the message.
	 */
	public void EncodeToFile() {
		RTKCheck();
		try {
			obj.s();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method encodes the message to a stream.
	 */
	public void EncodeToStream(Stream outputStream) {
		RTKCheck();
		try {
			obj.O((Vhl)outputStream);
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method encodes the message.
	 */
	public void EncodeToString() {
		RTKCheck();
		try {
			obj.b();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method resets the MIME control's properties to their defaults.
	 */
	public void Reset() {
		RTKCheck();
		try {
			obj.A();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}

	/*
	 * This method resets any data stored in the Message (MessageB) object.
	 */
	public void ResetData() {
		RTKCheck();
		try {
			obj.Z();
		} catch (VOw e) {
			throw new IPWorksMimeException(e);
		}
	}
	#endregion

}
}
