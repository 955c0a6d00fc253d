// This is a generated file!
// Please, do not edit manually!

using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using sbx220w = nsoftware.SecureBlackbox.SecureBlackbox22;

namespace nsoftware.SecureBlackbox {
	// The editor for the About property.
	[ComVisible(false)]
	public class AboutMessagedecompressorTypeEditor : sbx220w.n {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value){
			return X(276, context, provider, value);
		}
	}

	/// <summary>
	///   The Messagedecompressor class is used to decompress CMS (PKCS#7) compressed messages.
	/// </summary>
	/// <remarks>
	///   <para>Provide the compressed data through InputBytes, InputFile or InputStream, call Decompress, and read the result from OutputBytes, OutputFile or OutputStream.</para>
	/// </remarks>
	[LicenseProvider(typeof(MessagedecompressorExtraValues))]
	[System.ComponentModel.DefaultEvent("OnNotification")]	
	public class Messagedecompressor : Component, IDisposable, sbx220w.bT, sbx220w.za {

		static readonly object licenseManagerLock = new object();
		
		sbx220w.bJ obj;
		readonly object syncObj;
		
		string rtk;
		static object httpCtx = null;
		
		private static object GetHttpContextBase() {
			return null;
		}
		
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		System.ComponentModel.License lob = null;

		/// <summary>Handles the SupercoreIntercept event.</summary>
		public delegate void OnSupercoreInterceptHandler(object sender, MessagedecompressorSupercoreInterceptEventArgs e);
		/// <summary>Fires when information about errors becomes available.</summary>
		public delegate void OnErrorHandler(object sender, MessagedecompressorErrorEventArgs e);
		OnErrorHandler errorHandlers;
		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		public delegate void OnNotificationHandler(object sender, MessagedecompressorNotificationEventArgs e);
		OnNotificationHandler notificationHandlers;

		Control invoker;

		/// <summary>Creates a new instance of Messagedecompressor.</summary>
		public Messagedecompressor(): this(null, null) {
		}

		/// <summary>Creates a new instance of Messagedecompressor.</summary>
		public Messagedecompressor(string rtk): this(null, rtk) {
		}

		/// <summary>Creates a new instance of Messagedecompressor.</summary>
		public Messagedecompressor(IContainer container): this(container, null) {
		}

		bool rtk_pass = false;
		/// <summary>Creates a new instance of Messagedecompressor.</summary>
		public Messagedecompressor(IContainer container, string rtk) {
			if (container != null) {
				container.Add(this);
			}
			sbx220w.c.L();
			try {
				syncObj = new object();
				obj = new sbx220w.bJ(this, syncObj);
				obj.d(false);
				obj.l("");
				obj.Q("");
			} catch (sbx220w.zi) {
			}
			if (sbx220w.Qyy.H()) {
				rtk_pass = true;
			} else {
				if (rtk != null) {
					this.rtk = rtk;
					sbx220w.f.L(276, typeof(Messagedecompressor), rtk);
					rtk_pass = true;
					sbx220w.c.A(rtk);
				} else {
					if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
						bool lockTaken = false;
						Type key = typeof(System.ComponentModel.LicenseManager);
						try {
							System.Threading.Monitor.Enter(key, ref lockTaken);
							System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
							try {
								System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O();
								System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
								System.ComponentModel.LicenseManager.Validate(typeof(Messagedecompressor), this);
							} catch (Exception) {}
							finally {
								System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
								System.ComponentModel.LicenseManager.CurrentContext = oldContext;
							}
						}
						finally {
							if (lockTaken) System.Threading.Monitor.Exit(key);
						}
					}
					else
						lob = System.ComponentModel.LicenseManager.Validate(typeof(Messagedecompressor), this);
				}
			}
		}

		
		void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		/// <summary>A field for applications to use.</summary>
		[System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.Category("MessageDecompressor")]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int flags = 0;
					rtk = sbx220w.f.S(276, typeof(Messagedecompressor), ref flags);
				} catch (Exception) { }
				if (!string.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
			set {
				if (value == "-") {
					rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		/// <summary>
		///   Information about the component. Click to visit the product web page.
		/// </summary>
		[System.ComponentModel.Editor(typeof(AboutMessagedecompressorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		[System.ComponentModel.DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		public String About {
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set {}
		}

		/// <summary>
		///   Allows to work with underlying SBB component.
		/// </summary>
		/// <remarks>
		///   Hand over the event to the underlying SBB component.
		/// </remarks>
		[System.ComponentModel.Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>Fires when information about errors during PKCS#7 message encryption becomes available.</summary>
		[System.ComponentModel.Description("Information about errors during PKCS#7 message encryption.")]
		public event OnErrorHandler OnError
		{
			add { errorHandlers += value; }
			remove { errorHandlers -= value; }
		}
		/// <summary>Fires when the object encounters an underlying control flow event.</summary>
		/// <remarks>
		///  Object usually fires this event to let the containing application know about potentially important control flow
		///  events. 
		/// </remarks>
		[System.ComponentModel.Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
		{
			add { notificationHandlers += value; }
			remove { notificationHandlers -= value; }
		}
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(true)]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>Allows to synchronize calls.</summary>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get { return obj.O(); }
			set { obj.a(value); }
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				MessagedecompressorSupercoreInterceptEventArgs e = new MessagedecompressorSupercoreInterceptEventArgs();
				e.Charset = ((sbx220w.zp)obj).IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e});
							while (!iar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(iar);
						}
					} else OnSupercoreIntercept(this, e);
				} catch (Exception _ex) {
					sbx220w.zi ex = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + _ex.Message);
					if(errorHandlers!=null) {
						MessagedecompressorErrorEventArgs e1 = new MessagedecompressorErrorEventArgs();
						e1._ErrorCode = ex.p();
						e1._Description = ex.W();
						errorHandlers(this, e1);
					}
					obj.f(ex);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (errorHandlers != null) {
				MessagedecompressorErrorEventArgs e = new MessagedecompressorErrorEventArgs();
				e.Charset = ((sbx220w.zp)obj).IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(errorHandlers, new object[] {this, e});
							while (!iar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(iar);
						}
					} else errorHandlers(this, e);
				} catch (Exception _ex) {
					sbx220w.zi ex = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);
					obj.f(ex);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (notificationHandlers != null) {
				MessagedecompressorNotificationEventArgs e = new MessagedecompressorNotificationEventArgs();
				e.Charset = ((sbx220w.zp)obj).IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock(syncObj) {
							IAsyncResult iar = invoker.BeginInvoke(notificationHandlers, new object[] {this, e});
							while (!iar.IsCompleted) {
								sbx220w.zz.H(syncObj, 10);
							}
							invoker.EndInvoke(iar);
						}
					} else notificationHandlers(this, e);
				} catch (Exception _ex) {
					sbx220w.zi ex = new sbx220w.zi(_ex, -1, "An unhandled error occurred in the Notification event handler: " + _ex.Message);
					if(errorHandlers!=null) {
						MessagedecompressorErrorEventArgs e1 = new MessagedecompressorErrorEventArgs();
						e1._ErrorCode = ex.p();
						e1._Description = ex.W();
						errorHandlers(this, e1);
					}
					obj.f(ex);
				}
			}
		}
		/// <summary>
		///   Reserved.
		/// </summary>
		/// <remarks>
		///   Reserved.
		/// </remarks>
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Description("Reserved.")]
		[System.ComponentModel.Browsable(true)]
		public bool FIPSMode {
			get {
				try { return obj.d(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.d(value); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   Use this property to pass the input to component in the byte array form.
		/// </summary>
		/// <remarks>
		///   Use InputBytes when working with in-memory buffers. Simply set it to the array that contains the data to process. 
		/// </remarks>
		[System.ComponentModel.Description("Use this property to pass the input to component in the byte array form.")]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes {
			get {
				try { return obj.Ie(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.i(value != null ? (byte[])value.Clone() : null); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   Path to the file containing the compressed data.
		/// </summary>
		/// <remarks>
		///   Use InputFile when working with files stored in the filesystem. Simply set it to the path of the file that contains the data to process. Alternatively, use InputStream to set up a stream based input.
		/// </remarks>
		[System.ComponentModel.Description("Path to the file containing the compressed data.")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.Browsable(true)]
		public string InputFile {
			get {
				try { return obj.IT(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.l(value); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   A stream to read compressed data from.
		/// </summary>
		/// <remarks>
		///   If you prefer to work with streams, set this property to a readable stream class instance. It will be read from until the end of data or until it signals that no more data is available. Alternatively, use InputFile to read the data from a file.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("A stream to read compressed data from.")]
		[System.ComponentModel.Browsable(false)]
		public Stream InputStream {
			get {
				try { return obj.Is(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.f(value); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   Use this property to read the output the component object has produced.
		/// </summary>
		/// <remarks>
		///   OutputBytes returns an array with the resulting data. This data is kept in memory, so if the method is to produce a large amount of output, use OutputFile to store it to file instead. 
		/// </remarks>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.Description("Use this property to read the output the component object has produced.")]
		public byte[] OutputBytes {
			get {
				try { return obj.IP(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   Path to a file to write the decompressed data to.
		/// </summary>
		/// <remarks>
		///   Set OutputFile to a file path to have the component store the decompressed data into that file. The file path may be absolute or relative. If the file name contains the <i>@@</i> symbol, the symbol will be replaced with the incoming file name (stripped of any existing extension).
		///   
		///   If a file with the same name already exists, the component will overwrite it.
		///   
		///   Alternatively, use OutputStream to set up a stream based output.
		/// </remarks>
		[System.ComponentModel.Description("Path to a file to write the decompressed data to.")]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DefaultValue("")]
		public string OutputFile {
			get {
				try { return obj.Ih(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.Q(value); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   The stream to write the decompressed data to.
		/// </summary>
		/// <remarks>
		///   If you prefer to work with streams, set this property to a writable stream class instance. It will be written to. Alternatively, use OutputFile to store the output to a file.
		/// </remarks>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Category("MessageDecompressor")]
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Description("The stream to write the decompressed data to.")]
		[System.ComponentModel.Browsable(false)]
		public Stream OutputStream {
			get {
				try { return obj.Iw(); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
			set {
				try { obj.M(value); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		public string Config(string configurationString) {
			if (!rtk_pass) {
				sbx220w.f.L(276, typeof(Messagedecompressor), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
			{
				return sbx220w.r.A();
			} else {
				try { return ((sbx220w.zp)obj).S(configurationString); }
				catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
			}
		}

		/// <summary>
		///   Decompresses CMS messages.
		/// </summary>
		/// <remarks>
		///   <para>Call this method after setting up the input to decompress the CMS object. Then, you can read the decompressed data from OutputBytes, OutputFile or OutputStream.</para>
		///   <para>If an error occurs during the process, an exception is thrown.</para>
		/// </remarks>
		public void Decompress() {
			if (!rtk_pass) {
				sbx220w.f.L(276, typeof(Messagedecompressor), rtk);
				rtk_pass = true;
			}
			try { obj.IG(); }
			catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
		}

		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				sbx220w.f.L(276, typeof(Messagedecompressor), rtk);
				rtk_pass = true;
			}
			try { return obj.kA(actionID, actionParams); }
			catch (sbx220w.zi ex) { throw new SecureBlackboxMessagedecompressorException(ex); }
		}

	}

}
