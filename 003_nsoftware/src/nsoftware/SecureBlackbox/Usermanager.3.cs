/*
 * Wraps an Sbb core object as a designer-friendly component that holds a list of user accounts and
 * loads or saves them through files or streams. The constructor creates the core and settles
 * licensing in one of four ways, recording success in rtk_pass. Each public method repeats the
 * license check once while that flag is false, then forwards to the core and rethrows core
 * failures as the component's own exception type. Events raised by the core come back through the
 * Fire methods, which can marshal handlers onto the InvokeThrough control's thread and report
 * handler exceptions through OnError and the core.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Threading;
using sbx220w;

namespace nsoftware.SecureBlackbox {
	[DefaultEvent("OnNotification")]
	[LicenseProvider(typeof(UsermanagerExtraValues))]
	public class Usermanager :  Component, IDisposable, ISbbComponent, IInteropManager {
		/// <summary>
		/// Core object that every property, method and Fire call forwards to; created in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private Sbb obj;
		/// <summary>
		/// Lock object given to the core at construction and held while waiting for a marshalled
		/// event handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key given to the constructor or assigned through RuntimeLicense; passed to the deferred
		/// license checks.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the default constructor path, kept only
		/// so MyDispose can release it.
		/// </summary>
		private License lob;

		#region Event Declarations

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[Description("Reports error information during its work.")]
		public event OnErrorHandler OnError;
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		#endregion
		#region Pseudo-Constructor Support


		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough { get { return invoker; } set { invoker = value; } }
		  /// <summary>
		  /// When set and InvokeRequired is true, the Fire methods run handlers on this control's
		  /// thread and block until they finish; otherwise handlers run on the calling thread.
		  /// </summary>
		  private Control invoker;
		/// <summary>
		/// Returns null, so GetHttpContext yields null unless httpCtx holds a value.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		private static Object httpCtx = null;
		/// <summary>
		/// Any exception is swallowed and treated as no context.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// All constructors funnel into the two-argument one; a null key means licensing is decided
		/// without one.
		/// </summary>
		public Usermanager() : this(null, null) { }
		public Usermanager(string rtk) : this(null, rtk) {	}
		public Usermanager(IContainer container) : this(container,  null) {	}

		/// <summary>
		/// While false, each public method calls LicenseCheck.Verify before working and sets this
		/// once Verify returns.
		/// </summary>
		private bool rtk_pass = false;

		public Usermanager(IContainer container, string rtk) {
			if (container != null) 
			{
				// Adding to the container lets it dispose this component together with itself.
				container.Add(this);
			}
			
			LicenseRuntime.Initialize();
			
			// An SbbException while creating the core is swallowed, so construction still goes on
			// to the license handling.
			try {
				this.syncObj = new object();
				obj = new Sbb(this, syncObj);
				obj.SetFIPSMode(false);
			} catch (SbbException) {}
			
			// Branch order matters: global licensed state first, then an explicit key, then
			// runtime use with an HTTP context, then standard LicenseManager validation.
			if (LicenseState.IsLicensed()) {
			rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				// Only if Verify returns without throwing are rtk_pass set and the key published.
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
				LicenseRuntime.SetRuntimeKey(rtk);
			} else if ((GetHttpContext() != null) && 
				(((LicenseContext)LicenseManager.CurrentContext).UsageMode == LicenseUsageMode.Runtime)) {
				// Swaps in SbbLicenseContext under a lock on the LicenseManager type, so
				// concurrent constructions cannot interleave context changes; validation failures
				// are ignored, leaving rtk_pass false so the first method call runs the key check.
				bool dx = false;
				try {
					// The ref flag becomes true only if the lock was taken, so the outer finally
					// exits only in that case.
					System.Threading.Monitor.Enter(typeof(LicenseManager), ref dx);
					LicenseContext cdbCtx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new SbbLicenseContext();
						// LockContext stops other code from replacing the context during Validate;
						// the finally unlocks with the same key and restores the saved context
						// even when Validate throws.
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Usermanager), this);
					} catch(Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = cdbCtx;
					}
				} finally {
					if (dx) System.Threading.Monitor.Exit(typeof(LicenseManager));
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// which fails construction.
				lob = LicenseManager.Validate(typeof(Usermanager), this);
			}
		}


		/// <summary>
		/// Key object for LockContext and UnlockContext; both calls must use the same instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		
		/// <summary>
		/// Releases the license before the core; lob is set to null so a second call skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null)
				obj.Dispose();
		}
		#endregion
		

		#region Properties
		#region AAA Design-Time Info

		[Editor(typeof(AboutUsermanagerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About { get { return "SecureBlackbox 2022" + " [Build 8874]"; } set {} }
		#endregion

        [Description("Runtime license key (derived automatically from the development license).")]
		[Category("UserManager")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns the cached key if it is non-empty; otherwise asks LicenseCheck for a key for
			// this type, ignores failures, publishes a non-empty result, and returns "" instead of
			// null.
			get{
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
				// Receives a length by ref that is not read afterwards.
				int iDummyLen = 0;
				rtk = LicenseCheck.GetRuntimeKey(606, typeof(Usermanager), ref iDummyLen);
} catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk)) {
					LicenseRuntime.SetRuntimeKey(rtk);
				}
				return rtk ?? "";
			} set {
// "-" clears both the stored and the published key; null or "" is ignored, so assigning "" does
// not clear anything.
if (value == "-") {
				rtk = null;LicenseRuntime.SetRuntimeKey("");
				} else if ((value != null) && (value.Length > 0)) {
					rtk = value;
					LicenseRuntime.SetRuntimeKey(rtk);
				}
			}
		}




		#region Event Processing
		/// <summary>
		/// Dispose of the object.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The finally ensures base Component disposal still runs if MyDispose throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}
		  
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get { return obj.Getsyncroot(); }
			set { obj.Setsyncroot(value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			object syncRoot;
			if (OnSupercoreIntercept != null) {
				UsermanagerSupercoreInterceptEventArgs e = new UsermanagerSupercoreInterceptEventArgs();
				e.Charset = obj.GetCharset();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				try {
					// BeginInvoke queues the handler on the control's thread while this thread
					// polls every 10 ms under syncObj; EndInvoke rethrows a handler exception into
					// the catch below.
					if(invoker != null && invoker.InvokeRequired) {
						lock (syncRoot = this.syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] { this, e });
							while (!ar.IsCompleted) SyncUtils.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnSupercoreIntercept(this, e);
					}
				} catch (System.Exception ex) {
					SbbException errEx = new SbbException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (OnError != null) {
						UsermanagerErrorEventArgs errArgs = new UsermanagerErrorEventArgs();
						errArgs._ErrorCode = errEx.ErrorCode;
						errArgs._Description = errEx.Message;
						OnError(this, errArgs);
					}
					obj.FireError(errEx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			object syncRoot;
			if (OnError != null) {
				UsermanagerErrorEventArgs e = new UsermanagerErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock (syncRoot = this.syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] { this, e });
							while (!ar.IsCompleted) SyncUtils.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnError(this, e);
					}
				} catch (System.Exception ex) {
					SbbException errEx = new SbbException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.FireError(errEx);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			object syncRoot;
			if (OnNotification != null) {
				UsermanagerNotificationEventArgs e = new UsermanagerNotificationEventArgs();
				e.Charset = obj.GetCharset();
				e._EventID = eventID;
				e._EventParam = eventParam;

				try {
					if(invoker != null && invoker.InvokeRequired) {
						lock (syncRoot = this.syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] { this, e });
							while (!ar.IsCompleted) SyncUtils.Wait(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else {
						OnNotification(this, e);
					}
				} catch (System.Exception ex) {
					SbbException errEx = new SbbException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						UsermanagerErrorEventArgs errArgs = new UsermanagerErrorEventArgs();
						errArgs._ErrorCode = errEx.ErrorCode;
						errArgs._Description = errEx.Message;
						OnError(this, errArgs);
					}
					obj.FireError(errEx);
				}
			}
		}
		#endregion
		#region Runtime Properties

		[Description("A collection of known users along with their connection settings.")]
		[Category("UserManager")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public nsoftware.SecureBlackbox.UserAccountList Users {
			// Each read wraps the core list in a new UserAccountList, passing false and 0 as they
			// stand; a null core list gives null.
			get
			{
				try { SbbUsermanagerUserAccount_List_ coreObj = (SbbUsermanagerUserAccount_List_)obj.GetUsers();
					return ( coreObj != null ) ? new nsoftware.SecureBlackbox.UserAccountList(coreObj, false, 0) : null;
				} catch (SbbException ex) {
					throw new SecureBlackboxException(ex); }}
			// Passes the wrapper's underlying core list to the core, or null when value is null.
			set {try { obj.SetUsers(((UserAccountList)(value))!=null?(SbbUsermanagerUserAccount_List_)value.GetUnderlyingObject():null); } catch (SbbException ex) { throw new SecureBlackboxException(ex); }; }
		}




		[Description("Reserved.")]
		[Category("UserManager")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool FIPSMode { 
			// Reads and writes the core flag; the constructor sets it to false.
			get { try { return obj.GetFIPSMode(); }  catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); } }
			set { try { obj.SetFIPSMode(value); }  catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); } }
		}

		#endregion
		#endregion 
		#region Methods

		#region Config


		/// <summary>
		/// The license check runs even for "NodeID", which NodeInfo answers without the core; every
		/// other string goes to the core's Config through the SbbDefs cast.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID")
			{
				return NodeInfo.GetNodeId();
			}else{
				try {
					return (((SbbDefs)(obj))).Config(configurationString);
				} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
			}
		}
		#endregion

		#region DoAction
		/// <summary>
		/// Action ID and parameters reach the core unchanged; the result string is the core's.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				return obj.DoAction(actionID, actionParams );
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region Load
		/// <summary>
		/// Filename and password reach the core unchanged, and the Load and Save methods follow the
		/// same check-then-forward pattern.
		/// </summary>
		public void Load(string filename, string password) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.Load(filename, password);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region LoadFromStream
		public void LoadFromStream(Stream inputStream, string password) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.LoadFromStream(inputStream, password);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region LoadUser
		/// <summary>
		/// What index selects and which values are valid are decided by the core; errors surface as
		/// the component's exception.
		/// </summary>
		public void LoadUser(int index, string path) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.LoadUser(index, path);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region LoadUserFromStream
		public void LoadUserFromStream(int index, Stream inputStream) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.LoadUserFromStream(index, inputStream);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region Save
		public void Save(string filename, string password) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.Save(filename, password);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region SaveToStream
		public void SaveToStream(Stream outputStream, string password) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.SaveToStream(outputStream, password);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region SaveUser
		public void SaveUser(int index, string path) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.SaveUser(index, path);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion
		#region SaveUserToStream
		public void SaveUserToStream(int index, Stream outputStream) {
			if (!rtk_pass) {
				LicenseCheck.Verify(606, typeof(Usermanager), rtk);
				rtk_pass = true;
			}
			try {
				obj.SaveUserToStream(index, outputStream);
			} catch (SbbException ex) { throw new SecureBlackboxUsermanagerException(ex); }
		}
		#endregion

		#endregion 
		#region Events 
		
		/// <summary>
		/// Handler signatures; each Fire method passes the component itself as sender.
		/// </summary>
		public delegate void OnErrorHandler(object sender, UsermanagerErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, UsermanagerNotificationEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, UsermanagerSupercoreInterceptEventArgs e);
	
		#endregion

} }
