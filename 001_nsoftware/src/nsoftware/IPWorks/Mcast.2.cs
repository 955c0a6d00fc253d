/*
 * Exposes a multicast UDP endpoint as a component-model Component whose properties and methods
 * each forward to one call on the inner VGd object, rethrowing its VOw errors as
 * IPWorksMcastException. The constructor builds that object around a shared lock object, sets
 * defaults (LocalPort 0, empty MulticastGroup and RemoteHost, RemotePort 0, TimeToLive 7), then
 * validates a license. The inner object calls back through FireDataIn, FireError and
 * FireReadyToSend. These build fresh event args and run the handlers either directly or, when
 * InvokeThrough is set, via InvokeEvent on that context. The Active setter and the methods under
 * Methods, except SetDataToSend, call RTKCheck first.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;
using nsoftware.IPWorks.norviNor;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Serializable, with the protected constructor and GetObjectData delegating to the base so the
	/// exception survives serialization.
	/// </summary>
	[Serializable]
	public class IPWorksMcastException : IPWorksException {
		public IPWorksMcastException() { }

		public IPWorksMcastException(string msg) : base(msg) { }

		public IPWorksMcastException(string msg, Exception e) : base(msg, e) { }

		protected IPWorksMcastException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Used by every property and method wrapper below to rethrow a VOw from the inner object.
		/// </summary>
		internal IPWorksMcastException(VOw e) : base(e) { }
	}

	/// <summary>
	/// Filled by FireDataIn through the internal fields. Handlers can only read it.
	/// </summary>
	public class McastDataInEventArgs : EventArgs {
		public byte[] DatagramB {
			// Returns the stored array itself, so a handler that changes it changes what later
			// handlers see.
			get { return _DatagramB; }
		}
		public string Datagram {
			// Decodes the bytes again on each read, using the Charset taken from obj.ue() when the
			// event fired.
			get { return Vhs.P(DatagramB, Charset); }
		}
		public string SourceAddress {
			get { return _SourceAddress; }
		}
		public int SourcePort {
			get { return _SourcePort; }
		}

		internal string Charset = null;
		internal byte[] _DatagramB = null;
		internal string _SourceAddress = null;
		internal int _SourcePort = 0;
	}

	/// <summary>
	/// Filled either by FireError or by ReportEventError, which leaves Charset null.
	/// </summary>
	public class McastErrorEventArgs : EventArgs {
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		public string Description {
			get { return _Description; }
		}

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>
	/// Carries no public data; handlers learn only that sending may proceed.
	/// </summary>
	public class McastReadyToSendEventArgs : EventArgs {
		internal string Charset = null;
	}

		[LicenseProvider(typeof(McastExtraValues)), 
		DefaultEvent("OnReadyToSend")]
	public class Mcast : System.ComponentModel.Component , VlQ {



			#region Event Handling

		#region OnDataInHandler

					/// <summary>
					/// Static, so every instance locks and unlocks LicenseManager's context with
					/// the same key object, as LockContext/UnlockContext require.
					/// </summary>
					static private readonly object licenseManagerLock = new object();

		public delegate void OnDataInHandler(object sender, McastDataInEventArgs e);
		[Description("Fired when data is received.")]
		public event OnDataInHandler OnDataIn {
			// Lock-free subscribe: read the current delegate, combine, and store only if the field
			// still holds what was read; otherwise retry, so concurrent subscribers are not lost.
			// Remove works the same way, as do the other two events.
			add { OnDataInHandler tmp; do { tmp = onDataIn; } while (!(tmp == (OnDataInHandler) Interlocked.CompareExchange<OnDataInHandler>(ref onDataIn, (OnDataInHandler)System.Delegate.Combine(tmp, value), tmp))); }
			remove { OnDataInHandler tmp; do { tmp = onDataIn; } while (!(tmp == (OnDataInHandler) Interlocked.CompareExchange<OnDataInHandler>(ref onDataIn, (OnDataInHandler)System.Delegate.Remove(tmp, value), tmp))); }
		}

		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase, which returns null; any
		/// exception also yields null. The constructor's special license branch runs only on a
		/// non-null result.
		/// </summary>
		private static object GetHttpContext()
		{
			try { return httpCtx ?? GetHttpContextBase(); }
			catch { return null; }
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) {
			if (onDataIn != null) {
				McastDataInEventArgs e = new McastDataInEventArgs();

				e.Charset = obj.ue();
				e._DatagramB = datagram;
				e._SourceAddress = sourceAddress;
				e._SourcePort = sourcePort;
				try {
					// Posting only when the caller is not already on the target context matters
					// because InvokeEvent blocks until the posted callback runs; posting to one's
					// own single-threaded context could wait forever.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(onDataIn, (object) e);
					} else onDataIn(this, e);
				}
				catch (Exception _ex) {
					VOw _ex3 = new VOw(_ex, -1, "An unhandled error occurred in the DataIn event handler: " + _ex.Message);
					ReportEventError(_ex3);
					obj.uM(_ex3);
				}
			}
		}

		#endregion
	
		#region OnErrorHandler

		public delegate void OnErrorHandler(object sender, McastErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add { OnErrorHandler tmp; do { tmp = onError; } while (!(tmp == (OnErrorHandler) Interlocked.CompareExchange<OnErrorHandler>(ref onError, (OnErrorHandler)System.Delegate.Combine(tmp, value), tmp))); }
			remove { OnErrorHandler tmp; do { tmp = onError; } while (!(tmp == (OnErrorHandler) Interlocked.CompareExchange<OnErrorHandler>(ref onError, (OnErrorHandler)System.Delegate.Remove(tmp, value), tmp))); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (onError != null) {
				McastErrorEventArgs e = new McastErrorEventArgs();

				e.Charset = obj.ue();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(onError, (object) e);
					} else onError(this, e);
				}
				catch (Exception _ex) {
					VOw _ex3 = new VOw(_ex, -1, "An unhandled error occurred in the Error event handler: " + _ex.Message);

					obj.uM(_ex3);
				}
			}
		}

		#endregion
	
		#region OnReadyToSendHandler

		public delegate void OnReadyToSendHandler(object sender, McastReadyToSendEventArgs e);
		[Description("Fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend {
			add { OnReadyToSendHandler tmp; do { tmp = onReadyToSend; } while (!(tmp == (OnReadyToSendHandler) Interlocked.CompareExchange<OnReadyToSendHandler>(ref onReadyToSend, (OnReadyToSendHandler)System.Delegate.Combine(tmp, value), tmp))); }
			remove { OnReadyToSendHandler tmp; do { tmp = onReadyToSend; } while (!(tmp == (OnReadyToSendHandler) Interlocked.CompareExchange<OnReadyToSendHandler>(ref onReadyToSend, (OnReadyToSendHandler)System.Delegate.Remove(tmp, value), tmp))); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (onReadyToSend != null) {
				McastReadyToSendEventArgs e = new McastReadyToSendEventArgs();

				e.Charset = obj.ue();
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(onReadyToSend, (object) e);
					} else onReadyToSend(this, e);
				}
				catch (Exception _ex) {
					VOw _ex3 = new VOw(_ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + _ex.Message);
					ReportEventError(_ex3);
					obj.uM(_ex3);
				}
			}
		}

		#endregion
	
		#region Base Events

		#endregion
	
		#region Event Helpers

		/// <summary>
		/// Calls onError directly on the current thread, bypassing InvokeThrough, with code and
		/// text taken from ce.P() and ce.h().
		/// </summary>
		void ReportEventError(norviNor.VOw ce) {
			if (onError != null) {
				McastErrorEventArgs e = new McastErrorEventArgs();
				e._ErrorCode = (int) ce.P();
				e._Description = ce.h();
				onError(this, e);
			}
		}

		/// <summary>
		/// Null means handlers run on whichever thread raises the event.
		/// </summary>
		private SynchronizationContext invoker = null;
		[DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it."), Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler to the synchronization context and blocks the raising thread until it
		/// has run. This keeps event order and lets handlers mutate the args before the caller
		/// continues. The finally sets the flag even if the handler throws, so the wait always
		/// ends. That exception is rethrown here.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			// syncObj is the same object given to VGd in the constructor, so events are raised one
			// at a time per component.
			lock (syncObj) {
				bool finished = false;
				System.Exception handlerError = null;

				invoker.Post(delegate(object obj) {

					try {
						// DynamicInvoke wraps handler exceptions in TargetInvocationException; the
						// catch unwraps InnerException so the caller sees the handler's own
						// exception.
						onEventDelegate.DynamicInvoke(new object[2] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						finished = true;
					}
				}, null);

				// finished is a captured local set on the context's thread; the loop keeps
				// rechecking it until the callback's finally runs.
				while (!finished) {
					VOl.g(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion
	
		#endregion


		#region Constructors and Destructors

		/// <summary>
		/// Each shorter constructor passes null for the container or the key, or both.
		/// </summary>
		public Mcast():this(null, null) { }

		public Mcast(string rtk):this(null, rtk) { }
		public Mcast(System.ComponentModel.IContainer container):this(container, null) { }
		/// <summary>
		/// Set after the first RTKCheck returns, so the key check runs once per instance.
		/// </summary>
		bool rtk_pass = false;
		public Mcast(System.ComponentModel.IContainer container, string rtk) {
			// Adding to the container lets its disposal dispose this component.
			if (container != null) container.Add(this);
			// A VOw during setup is swallowed, and construction goes on to licensing.
			try {
				syncObj = new object();
				obj = new VGd(this, syncObj);
				obj.SD("IPWorks");
				((VOn)obj).l("8668");
				obj.Dq(0);
				obj.P("");
				obj.DG("");
				obj.Ds(0);
				obj.SK(7);
			} catch (VOw) { }

			// Three paths: an explicit key is stored and checked at once; with an HTTP context at
			// run time, validation runs under a temporary XTm context and its result and errors
			// are discarded; otherwise LicenseManager.Validate runs normally. It throws
			// LicenseException when no license is granted, and its license is kept in lob.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so swapping it is serialized on the
				// LicenseManager type object.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new XTm();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Mcast), this);
					} catch (Exception) {
			
					} finally {
						// Unlocking must come before restoring, since LicenseManager refuses to
						// change CurrentContext while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			} else {
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Mcast), this);
			}
		}

    [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Content), DefaultValue(""), Description("Runtime license key (derived automatically from the development license)."), Category("MCast")]
    public string RuntimeLicense {
		  get {
          if (rtk != null && rtk.Length > 0) return rtk;			  
			    try {
          int pass = 0;
          rtk = XTi.P(26, typeof(Mcast), ref pass);
          } catch (Exception) {
          }
          return (rtk != null)? rtk : "";
		  }
		  set {
        if(value != null && value.Length > 0) {
          rtk = value;
        }
        if (value == "-") rtk = null;
		  }
	}

	/// <summary>
	/// Passes 26, the same number RuntimeLicense and McastExtraValues use. The flag is set only
	/// after XTi.v returns, so if it throws, the next call checks again.
	/// </summary>
	private void RTKCheck() {
		if (!rtk_pass) {
			XTi.v(26, typeof(Mcast), rtk);
			rtk_pass = true;
		}
	}

	/// <summary>
	/// Releases the LicenseManager license first, then the inner object. obj is left referenced
	/// after disposal.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		
		if (obj != null) obj.Dispose();
	}

	protected override void Dispose(bool disposing) {

		// The finally ensures the base Component disposal runs even if MyDispose throws.
		try {
			MyDispose();
		} finally {
					base.Dispose(disposing);
			}
	}

	
		#endregion


		#region Private/Internal variables
		
		private static object httpCtx = null;

		/// <summary>
		/// Every property and method forwards to this object, which the constructor creates.
		/// </summary>
		private VGd obj;
		private object syncObj;
		private String rtk;
		/// <summary>
		/// Only set on the constructor's last licensing path, and disposed in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		
    // Event handlers
		OnDataInHandler onDataIn;
		OnErrorHandler onError;
		OnReadyToSendHandler onReadyToSend;

	#endregion


		#region Properties

		#region About

		[DefaultValue("IPWorks 2022 - www.nsoftware.com"), Description("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true), Editor("nsoftware.IPWorks.AboutMcastTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Returns a fixed string; the setter discards any value.
			get {
				return "IPWorks 2022 [Build 8668]";
			} set {
			}
		}

		#endregion






		#region AcceptData

		/// <summary>
		/// This property enables or disables data reception (the <see cref="Mcast.OnDataIn">OnDataIn</see> event).
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true), Category("MCast"), Description("This property enables or disables data reception (the DataIn event).")]
		public bool AcceptData {

			get {
			    // Each property in this region follows the same pattern: forward to obj and
			    // rethrow a VOw as IPWorksMcastException.
			    try { return obj.be(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.DC(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region Active

		/// <summary>
		/// This property indicates whether the component is active.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false), Category("MCast"), Description("This property indicates whether the component is active.")]
		public bool Active {

			get {
			    try { return obj.pI(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
// Only the setter checks the key, so Active can be read before any check.
RTKCheck();
			    try { obj.Sp(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region DataToSend

		/// <summary>
		/// This write-only property includes a string of data to be sent to the remote host.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("MCast"), Obsolete("Please use the SendBytes method or the SendText method instead."), Description("This write-only property includes a string of data to be sent to the remote host.")]
		public byte[] DataToSendB {

			get {
			    // Write-only in effect: the getter always returns a new empty array.
			    try { return new byte[0]; }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    // The array is cloned, so later changes by the caller do not reach obj; null is
			    // passed through as null.
			    try { obj.E(value != null ? (byte[]) value.Clone() : null); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		/// <summary>
		/// This write-only property includes a string of data to be sent to the remote host.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MCast"), Description("This write-only property includes a string of data to be sent to the remote host.")]
		public string DataToSend {

			get {
			    try { return ""; }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    // The string is encoded with Vhs.A using the same obj.ue() value that event args
			    // use for decoding.
			    try { obj.E(Vhs.A(value, obj.ue())); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}
		/// <summary>
		/// Passes value, offset and length through VOf.F before handing the result to obj.E. Unlike
		/// the methods below, it does not call RTKCheck.
		/// </summary>
		public void SetDataToSend(byte[] value, int offset, int length) {
		    try { obj.E(VOf.F(value, offset, length)); }
		    catch (VOw _ex) {
			throw new IPWorksMcastException(_ex);
		    }
		}

		#endregion
	
		#region LocalHost

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MCast"), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {

			get {
			    try { return obj.bx(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.Dn(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region LocalPort

		/// <summary>
		/// This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(0), Category("MCast"), Description("This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds.")]
		public int LocalPort {

			get {
			    try { return obj.bb(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    // The constructor sets 0 through this same call.
			    try { obj.Dq(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region Loopback

		/// <summary>
		/// This property enables or disables loopback of data sent to the multicast group.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true), Category("MCast"), Description("This property enables or disables loopback of data sent to the multicast group.")]
		public bool Loopback {

			get {
			    try { return obj.R(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.w(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region MulticastGroup

		/// <summary>
		/// This property includes the multicast group to join or leave.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("MCast"), Description("This property includes the multicast group to join or leave.")]
		public string MulticastGroup {

			get {
			    try { return obj.N(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    // The constructor sets "" through this call; RemoteHost is set the same way with
			    // DG.
			    try { obj.P(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region ReceiveInterface

		/// <summary>
		/// This property includes the interface with which to receive multicast packets. If empty, the default is used.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MCast"), Description("This property includes the interface with which to receive multicast packets. If empty, the default is used.")]
		public string ReceiveInterface {

			get {
			    try { return obj.g(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.s(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region RemoteHost

		/// <summary>
		/// This property includes the address of the remote host (multicast group).
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(""), Category("MCast"), Description("This property includes the address of the remote host (multicast group).")]
		public string RemoteHost {

			get {
			    try { return obj.bi(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.DG(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region RemotePort

		/// <summary>
		/// This property includes the User Datagram Protocol (UDP) port on the remote host.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(0), Category("MCast"), Description("This property includes the User Datagram Protocol (UDP) port on the remote host.")]
		public int RemotePort {

			get {
			    try { return obj.bL(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.Ds(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region SendInterface

		/// <summary>
		/// This property includes the interface from which multicast packets are sent. If empty, the default is used.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Category("MCast"), Description("This property includes the interface from which multicast packets are sent. If empty, the default is used.")]
		public string SendInterface {

			get {
			    try { return obj.k(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    try { obj.F(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	
		#region TimeToLive

		/// <summary>
		/// This property includes the maximum number of subnets that a multicast datagram can traverse.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(7), Category("MCast"), Description("This property includes the maximum number of subnets that a multicast datagram can traverse.")]
		public int TimeToLive {

			get {
			    try { return obj.pD(); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
			set {
			    // The constructor sets 7 through this call.
			    try { obj.SK(value); }
			    catch (VOw _ex) {
				throw new IPWorksMcastException(_ex);
			    }
			}
		}

		#endregion
	


  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public Object SyncRoot {
    get {
      // Read through the VOn view of obj and written with pT, so both go to the inner object.
      return ((VOn)obj).E();
    }
    set {
      obj.pT(value);
    }
  }




		#endregion


		#region Methods

		/// <summary>
		/// Binds to a specified LocalPort, initializes all needed internal resources, and joins the specified multicast <see cref="Mcast.MulticastGroup">MulticastGroup</see>.
		/// </summary>
		public void Activate() {
RTKCheck();
    // Goes through the VGf view of obj.
    try { ((VGf)obj).N(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

  /// <summary>
  /// Sets or retrieves a value from the control's configuration.</summary>
  public String Config(String configurationString) {
        // The checks are exact and case-sensitive. NodeID, BuildInfo, MajorVersion and LicenseInfo
        // are answered here without RTKCheck or obj.
        if (configurationString == "NodeID") return Xec.g();
	    else if (configurationString == "BuildInfo") return "22.0.8668";
      else if (configurationString == "MajorVersion") return "22"; else if (configurationString == "LicenseInfo") return XTi.i(26, typeof(Mcast), rtk, "");
    else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
XTi.Y(rtk);
}
RTKCheck();
    try { return obj.TV(configurationString); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
  }

		/// <summary>
		/// Closes an open network connection, stops the component from receiving data, and frees resources.
		/// </summary>
		public void Deactivate() {
RTKCheck();
    try { obj.s(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		/// <summary>
		/// Processes events from the internal message queue.
		/// </summary>
		public void DoEvents() {
RTKCheck();
    try { obj.Ug(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		/// <summary>
		/// Pauses data reception.
		/// </summary>
		public void PauseData() {
RTKCheck();
    try { obj.bs(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		public void ProcessData() {
RTKCheck();
    try { obj.bT(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		/// <summary>
		/// Resets the component to its unconnected/unbound state.
		/// </summary>
		public void Reset() {
RTKCheck();
    try { obj.JJ(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}


		/// <summary>
		/// Resolves the specified remote address or host name.
		/// </summary>
		public void ResolveRemoteHost() {
RTKCheck();
    try { obj.bf(); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}
		/// <summary>
		/// Sends the specified data to the remote host.
		/// </summary>
		/// <param name="text">The data to be sent.</param>
		public void Send(byte[] text) {
RTKCheck();
    // Forwards to obj.U, not the obj.Y used by SendBytes.
    try { obj.U(text); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

    /// <summary>
    /// Sends the specified data to the remote host.
    /// </summary>
		public void SendBytes(byte[] data) {
RTKCheck();
    try { obj.Y(data); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		public void SendBytes(byte[] data, int offset, int lenData) {
RTKCheck();
    // The range goes through VOf.F, as in SetDataToSend.
    try { obj.Y(VOf.F(data, offset, lenData)); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

    /// <summary>
    /// Sends the specified text to the remote host.
    /// </summary>
    /// <param name="text">A String including the text to be sent.</param>
		public void SendText(string text) {
RTKCheck();
    // Goes through the VGf view of obj, passing the string unencoded.
    try { ((VGf)obj).F(text); }
    catch (VOw _ex) {
	throw new IPWorksMcastException(_ex);
    }
		}

		#endregion


	}
}
