/*
 * Wraps an inner worker object in a designer-visible component that exposes SFTP connection,
 * transfer and remote directory operations as properties, methods and events. The constructor
 * creates the worker with a per-instance lock object, seeds its settings with the values the
 * properties declare as defaults, and then settles licensing by one of several paths. Each
 * property and method forwards to one worker member and rethrows the worker's exception type as
 * SecureBlackboxSftpclientException. The worker calls back into the Fire methods, which build
 * event arguments, raise the matching event directly or marshalled through InvokeThrough, and copy
 * handler-editable fields back into one-element arrays. Every operation method first makes sure a
 * license check has run, using the rtk_pass flag the constructor may already have set.
 */
using System;
using System.ComponentModel;
using System.IO;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The component passes itself to its worker at construction, so the worker can call the public
	/// Fire methods below. OnUnknownKeyReceived is the event a designer opens by default.
	/// </summary>
	[DefaultEvent("OnUnknownKeyReceived")]
	[LicenseProvider(typeof(SftpclientExtraValues))]

	public class Sftpclient : Component, sbx220w.ir, sbx220w.za {

		#region Type Library

		/// <summary>
		/// Single worker behind every property, method and Fire method. It is created once in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private sbx220w.@if obj;
		/// <summary>
		/// Lock object created per instance and handed to the worker. Each Fire method holds it
		/// while it waits for a handler marshalled to another thread, and passes it to the wait
		/// call.
		/// </summary>
		private object syncObj;
		
		#endregion

		#region Methods
		/// <summary>
		/// Runtime key. It stays null until a constructor argument, the RuntimeLicense setter or
		/// the RuntimeLicense getter's lookup supplies it. The operation methods also pass it to
		/// their one-time license check.
		/// </summary>
		private String rtk;
		/// <summary>
		/// True once some licensing path has passed. Each operation method reads it and runs the
		/// keyed check only while it is still false, then sets it. Repeated calls therefore do the
		/// check at most once per instance unless two run at the same moment.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Result of LicenseManager.Validate in the final constructor branch only. MyDispose
		/// disposes it and clears it. It stays null on the other licensing paths.
		/// </summary>
		private License lob;

		/// <summary>
		/// Creates the component with no container and no runtime key, so licensing falls through
		/// to the host and LicenseManager paths.
		/// </summary>
		public Sftpclient(): this(null, null)
		{
		}

		/// <summary>
		/// Creates the component with a runtime key, which takes the explicit-key licensing path
		/// unless the first check already passes.
		/// </summary>
		public Sftpclient(String rtk): this(null, rtk)
		{
		}

		/// <summary>
		/// Creates the component with a container for designer hosting and no runtime key.
		/// </summary>
		public Sftpclient(IContainer container): this(container, null)
		{
		}

		/// <summary>
		/// All other constructors end here. Container registration, worker creation and default
		/// seeding come first, and licensing is settled last.
		/// </summary>
		public Sftpclient(IContainer container, String rtk)
		{
			// Adding to the container makes the container's disposal dispose this component as
			// well. A null container skips this.
			if (container != null)
				container.Add(this);
#pragma warning disable 618
			sbx220w.c.L();
#pragma warning restore 618
			// An exception of the worker's own type raised while the worker is created or seeded
			// does not abort construction. Licensing below still runs.
			try {
				// A fresh lock per instance, so separate components do not block each other's
				// event dispatch.
				syncObj = new Object();
				// The worker receives this component for callbacks and the same lock the Fire
				// methods use.
				obj = new sbx220w.@if(this, syncObj);
				// oL is also the AuthAttempts setter, so this seeds AuthAttempts to 1, matching
				// its DefaultValue attribute.
				obj.oL(1);
				// V(bool) is the AutoAdjustTransferBlock setter, seeded to true as its
				// DefaultValue says.
				obj.V(true);
				// oS is the DownloadBlockSize setter; 65536 matches that property's DefaultValue.
				obj.oS(65536);
				((sbx220w.zp)obj).d(false);
				// The cast call just before this seeds FIPSMode to false in the same way the
				// FIPSMode setter does. This one seeds ForceCompression to false through oo.
				obj.oo(false);
				// Q(int) is the MaxSFTPVersion setter, seeded to 6.
				obj.Q(6);
				// The single-int overload of C is the MinSFTPVersion setter, seeded to 0. The two-
				// and three-argument C overloads serve UploadFiles and CreateLink.
				obj.C(0);
				// x is the Password setter, seeded with an empty string.
				obj.x("");
				// i(int) is the PipelineLength setter, seeded to 32. The Stream overload of i
				// serves UploadStream.
				obj.i(32);
				// of is the TrustedKeysFile setter, seeded empty.
				obj.of("");
				// Z(int) is the UploadBlockSize setter, seeded to 32256. The parameterless Z is
				// the PipelineLength getter, so the two overloads belong to different properties.
				obj.Z(32256);
				// W(string) is the Username setter, seeded empty. The parameterless W returns the
				// SSHSettings object instead.
				obj.W("");
				// oa is the UseUTF8 setter, seeded to false. With this line every writable scalar
				// property matches its DefaultValue attribute right after construction.
				obj.oa(false);
			} catch(sbx220w.zi e) { }
			// Licensing branches are tried in order, and only the first match runs: a static check
			// that needs no key, then an explicit key, then a web host at runtime, and otherwise
			// LicenseManager validation. Only the first two branches set rtk_pass, so after the
			// last two the first operation method still performs the keyed check.
			if (sbx220w.Qyy.H())
				rtk_pass = true;
			else if (rtk != null) {
				// Storing the key lets the RuntimeLicense getter return it without a lookup and
				// gives later keyed checks the same value.
				this.rtk = rtk;
#pragma warning disable 618
				// Keyed check done eagerly. rtk_pass is set right after it, so no operation method
				// repeats the check.
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
#pragma warning restore 618
				rtk_pass = true;
#pragma warning disable 618
				// Registers the key through the same call the RuntimeLicense getter and setter
				// use.
				sbx220w.c.A(rtk);
#pragma warning restore 618
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide. The swap below is serialized with
				// any other code that locks on the same type object.
				lock(typeof(LicenseManager)) {
								// Saved so the finally block can put the previous context back
								// whether or not validation succeeds.
								LicenseContext oldContext = LicenseManager.CurrentContext;
				try {
					// A context of the library's own type is installed only for the duration of
					// this validation.
					LicenseManager.CurrentContext = new sbx220w.O();
					// Locking with the static key keeps other callers from replacing the context
					// until the matching unlock.
					LicenseManager.LockContext(licenseManagerLock);
					// The returned license is not kept, so lob stays null on this path and
					// MyDispose has nothing to release.
					LicenseManager.Validate(typeof(Sftpclient), this);
				} catch (System.Exception ex) {} finally {
					// Unlocking must come first, because LicenseManager refuses to set
					// CurrentContext while the context is locked. Restoring before unlocking would
					// throw inside finally.
					LicenseManager.UnlockContext(licenseManagerLock);
				// Puts back the context captured before the swap.
				LicenseManager.CurrentContext = oldContext;
			}
			} } else
				lob = LicenseManager.Validate(typeof(Sftpclient), this);
		}

		/// Runtime license key (derived automatically from the development license).
		///<summary>Provides access to the RunTime License setting for SecureBlackbox components hosted in ASP.NET applications. For more information, see Licensing in ASP.NET Applications.</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("SFTPClient")]
		[DefaultValue("")]
		[Browsable(false)]
		public String RuntimeLicense
		{
			// Resolves the key lazily. A non-empty cached key is returned as is. Otherwise the
			// getter asks f.S for one, registers a non-empty result, and returns an empty string
			// rather than null.
			get {
		// An empty cached key counts as absent, so an instance holding "" still tries the lookup.
		if (rtk != null && rtk.Length > 0)
			return rtk;
		// A failing lookup leaves rtk as it was, and the getter still returns a string.
		try {
			// len is passed by reference to the lookup but is not read afterwards.
			int len = 0;
			// The result replaces rtk even when it is null or empty. Later gets will then try the
			// lookup again.
			rtk = sbx220w.f.S(801, typeof(Sftpclient), ref len);
		} catch (System.Exception ex) {
		}
		// Only a non-empty key is registered, so a failed lookup never registers an empty value.
		if (!string.IsNullOrEmpty(rtk)) {
#pragma warning disable 618			   
			sbx220w.c.A(rtk);
#pragma warning restore 618
		}
		// Callers never see null. An unknown key reads as "".
		return rtk != null ? rtk : "";
			}
			// Three cases. "-" clears the key and registers an empty one. Null or "" is ignored
			// and the previous key stays, so setting "" after "abc" still reads back "abc". Any
			// other value is stored and registered. rtk_pass is left alone, so if it is still
			// false the next operation checks with the new key.
			set {
				// "-" is the only way through this setter to drop a stored key.
				if (value == "-") {
					// Cleared to null, so the next get runs the lookup again instead of returning
					// a cached key.
					this.rtk = null;
#pragma warning disable 618
			 		// The empty string passed here replaces whatever key was registered before.
			 		sbx220w.c.A("");
#pragma warning restore 618
				} else if (value != null && value.Length > 0) {
					// The stored value also becomes the key that operation methods pass to their
					// one-time check.
					this.rtk = value;
#pragma warning disable 618
			 		// Registered immediately, unlike the constructor key path, which runs the
			 		// keyed check first.
			 		sbx220w.c.A(rtk);
#pragma warning restore 618
				}
			}
		}

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which removes the component from its
		/// container site, still runs if releasing the license or worker throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				// The disposing flag is passed on unchanged; MyDispose releases its resources in
				// both cases.
				base.Dispose(disposing); 
			}
		}

		/// <summary>
		/// Releases what this class owns: the design-time license, if one was obtained, and the
		/// worker.
		/// </summary>
		private void MyDispose() {
			// Clearing lob after disposal makes a second Dispose skip it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			// The worker reference is kept after disposal, so this call runs again on each
			// Dispose.
			if (obj != null)
				obj.Dispose();
		}

		// Information about the component.
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.example")]
		[Editor(typeof(AboutSftpclientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public String About
		{
			// Returns a fixed string whatever was assigned.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			// The setter discards its value so designer-serialized assignments load without error
			// and without effect.
			set { }
		}
		#endregion

		#region Events


		// Intercepts low-level SecureBlackbox events
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		/// <summary>
		/// Each event has its own delegate type taking the sender and a dedicated argument class.
		/// Only the matching Fire method builds and raises it.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(Object sender, SftpclientSupercoreInterceptEventArgs e);
		// Fires when an authentication attempt is performed.
		[Description("Fires when an authentication attempt is performed.")]
		public event OnAuthAttemptHandler OnAuthAttempt;
		/// <summary>
		/// AuthAttempt, AuthFailed and AuthSucceeded are raised by FireAuthAttempt, FireAuthFailed
		/// and FireAuthSucceeded; the first two carry the auth type as an int.
		/// </summary>
		public delegate void OnAuthAttemptHandler(Object sender, SftpclientAuthAttemptEventArgs e);
		// Fires if an authentication attempt fails.
		[Description("Fires if an authentication attempt fails.")]
		public event OnAuthFailedHandler OnAuthFailed;
		/// <summary>
		/// Raised only from FireAuthFailed, which passes the same auth-type int as the attempt
		/// event.
		/// </summary>
		public delegate void OnAuthFailedHandler(Object sender, SftpclientAuthFailedEventArgs e);
		// Reports a successful authentication.
		[Description("Reports a successful authentication.")]
		public event OnAuthSucceededHandler OnAuthSucceeded;
		/// <summary>
		/// Raised from FireAuthSucceeded with arguments that hold only the charset.
		/// </summary>
		public delegate void OnAuthSucceededHandler(Object sender, SftpclientAuthSucceededEventArgs e);
		// Reports the receipt of the Welcome message from the server.
		[Description("Reports the receipt of the Welcome message from the server.")]
		public event OnBannerHandler OnBanner;
		/// <summary>
		/// Banner text and language arrive as raw byte arrays; the charset copied into the
		/// arguments goes with them.
		/// </summary>
		public delegate void OnBannerHandler(Object sender, SftpclientBannerEventArgs e);
		// Reports SFTP connection closure.
		[Description("Reports SFTP connection closure.")]
		public event OnDisconnectHandler OnDisconnect;
		/// <summary>
		/// Carries the close reason as the int the worker passed to FireDisconnect.
		/// </summary>
		public delegate void OnDisconnectHandler(Object sender, SftpclientDisconnectEventArgs e);
		// Information about errors during SFTP connection.
		[Description("Information about errors during SFTP connection.")]
		public event OnErrorHandler OnError;
		/// <summary>
		/// OnError is also raised by every other Fire method when its own handler throws, so it can
		/// fire for failures that did not come from the worker.
		/// </summary>
		public delegate void OnErrorHandler(Object sender, SftpclientErrorEventArgs e);
		// Handles remote or external signing initiated by the SignExternal method or other source.
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;
		/// <summary>
		/// The handler returns its result through SignedData, which FireExternalSign copies back to
		/// the worker's array.
		/// </summary>
		public delegate void OnExternalSignHandler(Object sender, SftpclientExternalSignEventArgs e);
		// Signifies the start of a file transfer operation.
		[Description("Signifies the start of a file transfer operation.")]
		public event OnFileOperationHandler OnFileOperation;
		/// <summary>
		/// Handlers can set Skip or Cancel; FireFileOperation writes both back.
		/// </summary>
		public delegate void OnFileOperationHandler(Object sender, SftpclientFileOperationEventArgs e);
		// Signifies the completion of a file transfer operation.
		[Description("Signifies the completion of a file transfer operation.")]
		public event OnFileOperationResultHandler OnFileOperationResult;
		/// <summary>
		/// Handlers can set Cancel; FireFileOperationResult writes it back.
		/// </summary>
		public delegate void OnFileOperationResultHandler(Object sender, SftpclientFileOperationResultEventArgs e);
		// Signals that the server has introduced itself with a known key.
		[Description("Signals that the server has introduced itself with a known key.")]
		public event OnKnownKeyReceivedHandler OnKnownKeyReceived;
		/// <summary>
		/// Arguments carry algorithm, bit count and SHA-256 fingerprint, with nothing returned to
		/// the worker.
		/// </summary>
		public delegate void OnKnownKeyReceivedHandler(Object sender, SftpclientKnownKeyReceivedEventArgs e);
		// Reports a directory listing entry to the application.
		[Description("Reports a directory listing entry to the application.")]
		public event OnListEntryHandler OnListEntry;
		/// <summary>
		/// Only the filename is passed; CurrentListEntry reads the fuller entry from the worker.
		/// </summary>
		public delegate void OnListEntryHandler(Object sender, SftpclientListEntryEventArgs e);
		// This event notifies the application about an underlying control flow event.
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		/// <summary>
		/// Event ID and parameter are passed through as strings from FireNotification.
		/// </summary>
		public delegate void OnNotificationHandler(Object sender, SftpclientNotificationEventArgs e);
		// Signals that the server requests a password change.
		[Description("Signals that the server requests a password change.")]
		public event OnPasswordChangeRequestHandler OnPasswordChangeRequest;
		/// <summary>
		/// NewPassword and Cancel come back to the worker through one-element arrays.
		/// </summary>
		public delegate void OnPasswordChangeRequestHandler(Object sender, SftpclientPasswordChangeRequestEventArgs e);
		// Asks the application for the client's private key.
		[Description("Asks the application for the client's private key.")]
		public event OnPrivateKeyNeededHandler OnPrivateKeyNeeded;
		/// <summary>
		/// Skip comes back to the worker through a one-element array.
		/// </summary>
		public delegate void OnPrivateKeyNeededHandler(Object sender, SftpclientPrivateKeyNeededEventArgs e);
		// Fires periodically during the data transfer.
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;
		/// <summary>
		/// Total and Current are longs, and Cancel comes back to the worker.
		/// </summary>
		public delegate void OnProgressHandler(Object sender, SftpclientProgressEventArgs e);
		// Signals that the server has introduced itself with an unknown key.
		[Description("Signals that the server has introduced itself with an unknown key.")]
		public event OnUnknownKeyReceivedHandler OnUnknownKeyReceived;
		/// <summary>
		/// Action is an int that the handler can change and FirePrivateKeyNeeded-style copy-back
		/// returns to the worker.
		/// </summary>
		public delegate void OnUnknownKeyReceivedHandler(Object sender, SftpclientUnknownKeyReceivedEventArgs e);
		// If set to a valid Control, all event calls are synchronized through it.
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			// Null means every handler runs on the thread that called the Fire method.
			get { return invoker; }
			// Takes effect at the next Fire call. Each Fire method reads the field fresh.
			set { invoker = value; }
		}

		/// <summary>
		/// Read by every Fire method to decide between direct calls and BeginInvoke marshalling.
		/// </summary>
		private System.Windows.Forms.Control invoker;

		// Gets or sets an object that can be used to synchronize access to this component.
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// The value is held by the worker, not by this class; the getter reads it through O.
			get	{ 
				return obj.O();
			}
			// Written through the zp-typed view of the same worker, the view FIPSMode and Config
			// also use.
			set	{
				((sbx220w.zp)obj).a(value);
			}
		}

		/// <summary>
		/// Shared dispatch pattern of every Fire method. Nothing happens without a handler.
		/// Otherwise the arguments get the worker's charset and the call data. The handler runs
		/// directly or through InvokeThrough. A handler exception is wrapped, reported through
		/// OnError, and handed back to the worker.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			// Without a subscriber no arguments object is built and the worker sees no change.
			if (OnSupercoreIntercept != null) {
				SftpclientSupercoreInterceptEventArgs e = new SftpclientSupercoreInterceptEventArgs();
						 
				// Every argument object gets the worker's current charset before any other field.
				e.@Charset = obj.IP();
				// opId, id and the inner object go to the handler unchanged.
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				// Covers both the direct and the marshalled call, so exceptions from either path
				// take the same route.
				try {
				// Marshalling happens only when a control is set and the current thread is not the
				// control's thread. On the UI thread itself the handler is called directly,
				// avoiding a self-wait.
				if (invoker != null && invoker.InvokeRequired) {
					// The instance lock is held for the whole wait, so a second Fire on another
					// thread waits until this handler is done.
					lock(syncObj) {
					// The event delegate and its arguments are queued to the control's thread.
					IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e});
					// Polls until the handler completes, calling zz.H with the lock and 10 on each
					// round instead of blocking on the wait handle.
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					// Completes the asynchronous call after IsCompleted turns true.
					invoker.EndInvoke(ar);
					}
				}
				else { OnSupercoreIntercept(this, e); }				} catch (System.Exception ex) {
					// Any handler exception becomes the worker's exception type with code -1 and
					// the event name in its message.
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError is called here on the current thread, without InvokeThrough
					// marshalling, and only if subscribed.
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						// Code and description are read back from the wrapper, so OnError sees -1
						// and the prefixed message.
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					// The wrapper goes to the worker after OnError, whether or not an OnError
					// handler exists.
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch as FireSupercoreIntercept. The auth type is the only data passed, and
		/// nothing is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(int authType) {
			if (OnAuthAttempt != null) {
				SftpclientAuthAttemptEventArgs e = new SftpclientAuthAttemptEventArgs();
						 
				e.@Charset = obj.IP();
				e._AuthType = authType;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnAuthAttempt, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnAuthAttempt(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch as FireAuthAttempt, for the failed-attempt event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthFailed(int authType) {
			if (OnAuthFailed != null) {
				SftpclientAuthFailedEventArgs e = new SftpclientAuthFailedEventArgs();
						 
				e.@Charset = obj.IP();
				e._AuthType = authType;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnAuthFailed, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnAuthFailed(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthFailed event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch with no payload beyond the charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthSucceeded() {
			if (OnAuthSucceeded != null) {
				SftpclientAuthSucceededEventArgs e = new SftpclientAuthSucceededEventArgs();
						 
				e.@Charset = obj.IP();
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnAuthSucceeded, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnAuthSucceeded(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the AuthSucceeded event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch. The byte arrays are passed by reference, so a handler that writes into
		/// them writes into the worker's arrays.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBanner(byte[] text, byte[] language) {
			if (OnBanner != null) {
				SftpclientBannerEventArgs e = new SftpclientBannerEventArgs();
						 
				e.@Charset = obj.IP();
				e._Text = text;
				e._Language = language;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnBanner, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnBanner(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Banner event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch, passing only the close reason.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(int closeReason) {
			if (OnDisconnect != null) {
				SftpclientDisconnectEventArgs e = new SftpclientDisconnectEventArgs();
						 
				e.@Charset = obj.IP();
				e._CloseReason = closeReason;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnDisconnect, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnDisconnect(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Unlike the other Fire methods, a failing OnError handler is not reported through OnError
		/// again. That prevents recursion, and the wrapper goes straight to the worker.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SftpclientErrorEventArgs e = new SftpclientErrorEventArgs();
						 
				e.@Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnError(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(exception);
				}		}	}

		/// <summary>
		/// In/out method. signedData must be a non-null array with at least one element, or
		/// indexing fails before the handler runs. After the handler, even one that threw, element
		/// zero is overwritten with the handler's SignedData. Without a subscriber the array is
		/// left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, String[] signedData) {
			if (OnExternalSign != null) {
				SftpclientExternalSignEventArgs e = new SftpclientExternalSignEventArgs();
						 
				e.@Charset = obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// The worker's current value seeds the argument, so an untouched SignedData
				// returns the same string.
				e._SignedData = signedData[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnExternalSign(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		signedData[0] = e._SignedData;
			}	}

		/// <summary>
		/// skip and cancel are one-element in/out arrays read before the handler and written after
		/// it. Both must have at least one element whenever a handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileOperation(int operation, string remotePath, string localPath, bool[] skip, bool[] cancel) {
			if (OnFileOperation != null) {
				SftpclientFileOperationEventArgs e = new SftpclientFileOperationEventArgs();
						 
				e.@Charset = obj.IP();
				e._Operation = operation;
				e._RemotePath = remotePath;
				e._LocalPath = localPath;
				// Seeding from the arrays makes a handler that changes nothing return the worker's
				// original flags.
				e._Skip = skip[0];
				e._Cancel = cancel[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnFileOperation, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnFileOperation(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FileOperation event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		skip[0] = e._Skip;
				cancel[0] = e._Cancel;
			}	}

		/// <summary>
		/// Same in/out scheme as FireFileOperation, with only cancel returned; errorCode and
		/// comment are input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireFileOperationResult(int operation, string remotePath, string localPath, int errorCode, string comment, bool[] cancel) {
			if (OnFileOperationResult != null) {
				SftpclientFileOperationResultEventArgs e = new SftpclientFileOperationResultEventArgs();
						 
				e.@Charset = obj.IP();
				e._Operation = operation;
				e._RemotePath = remotePath;
				e._LocalPath = localPath;
				e._ErrorCode = errorCode;
				e._Comment = comment;
				e._Cancel = cancel[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnFileOperationResult, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnFileOperationResult(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the FileOperationResult event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		cancel[0] = e._Cancel;
			}	}

		/// <summary>
		/// Same dispatch, input only: algorithm, key size in bits and SHA-256 fingerprint.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireKnownKeyReceived(string algorithm, int bits, string fingerprintSHA256) {
			if (OnKnownKeyReceived != null) {
				SftpclientKnownKeyReceivedEventArgs e = new SftpclientKnownKeyReceivedEventArgs();
						 
				e.@Charset = obj.IP();
				e._Algorithm = algorithm;
				e._Bits = bits;
				e._FingerprintSHA256 = fingerprintSHA256;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnKnownKeyReceived, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnKnownKeyReceived(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the KnownKeyReceived event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch, passing just the entry's filename.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireListEntry(string filename) {
			if (OnListEntry != null) {
				SftpclientListEntryEventArgs e = new SftpclientListEntryEventArgs();
						 
				e.@Charset = obj.IP();
				e._Filename = filename;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnListEntry, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnListEntry(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ListEntry event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// Same dispatch with two input strings and no copy-back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SftpclientNotificationEventArgs e = new SftpclientNotificationEventArgs();
						 
				e.@Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnNotification(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		}	}

		/// <summary>
		/// newPassword and cancel are both in/out. Element zero of each seeds the arguments and
		/// receives the handler's value afterwards, so each array needs at least one element when a
		/// handler exists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordChangeRequest(string prompt, String[] newPassword, bool[] cancel) {
			if (OnPasswordChangeRequest != null) {
				SftpclientPasswordChangeRequestEventArgs e = new SftpclientPasswordChangeRequestEventArgs();
						 
				e.@Charset = obj.IP();
				e._Prompt = prompt;
				e._NewPassword = newPassword[0];
				e._Cancel = cancel[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnPasswordChangeRequest, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnPasswordChangeRequest(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the PasswordChangeRequest event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		newPassword[0] = e._NewPassword;
				cancel[0] = e._Cancel;
			}	}

		/// <summary>
		/// skip is in/out. For example, a worker passing {false} gets back {true} only if the
		/// handler set Skip.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePrivateKeyNeeded(bool[] skip) {
			if (OnPrivateKeyNeeded != null) {
				SftpclientPrivateKeyNeededEventArgs e = new SftpclientPrivateKeyNeededEventArgs();
						 
				e.@Charset = obj.IP();
				e._Skip = skip[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnPrivateKeyNeeded, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnPrivateKeyNeeded(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the PrivateKeyNeeded event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		skip[0] = e._Skip;
			}	}

		/// <summary>
		/// cancel is in/out. For example, with total 1000 and current 250, a handler setting Cancel
		/// leaves cancel[0] true for the worker to read. Total and Current are input only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				SftpclientProgressEventArgs e = new SftpclientProgressEventArgs();
						 
				e.@Charset = obj.IP();
				e._Total = total;
				e._Current = current;
				e._Cancel = cancel[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnProgress, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnProgress(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		cancel[0] = e._Cancel;
			}	}

		/// <summary>
		/// action is an in/out int. The worker's value seeds Action, and whatever the handler
		/// leaves there is written back, even after a handler exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireUnknownKeyReceived(string algorithm, int bits, string fingerprintSHA256, int[] action) {
			if (OnUnknownKeyReceived != null) {
				SftpclientUnknownKeyReceivedEventArgs e = new SftpclientUnknownKeyReceivedEventArgs();
						 
				e.@Charset = obj.IP();
				e._Algorithm = algorithm;
				e._Bits = bits;
				e._FingerprintSHA256 = fingerprintSHA256;
				e._Action = action[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
					IAsyncResult ar = invoker.BeginInvoke(OnUnknownKeyReceived, new object[] {this, e});
					while (!ar.IsCompleted) { sbx220w.zz.H(syncObj,10); }
					invoker.EndInvoke(ar);
					}
				}
				else { OnUnknownKeyReceived(this, e); }				} catch (System.Exception ex) {
					sbx220w.zi exception = new sbx220w.zi(ex, -1, "An unhandled error occurred in the UnknownKeyReceived event handler: " + ex.Message);
					if (OnError != null) {
						SftpclientErrorEventArgs ev = new SftpclientErrorEventArgs();
						ev._ErrorCode = exception.p();
						ev._Description = exception.W();
						OnError(this, ev);
					}
					obj.f(exception);
				}		action[0] = e._Action;
			}	}

		#endregion

		#region Properties

		/// Contains the secure connection info.
		///<summary>More information about the current connection.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("SFTPClient")]
		[Description("Contains the secure connection info.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SSHInfo ConnectionInfo
		{
			// Each read builds a new SSHInfo around the worker's object, so two reads give
			// distinct wrappers. A null from the worker is returned as null.
			get	{ 
				try {
					sbx220w.QQO ret = obj.a();
					return (ret == null) ? null : new SSHInfo(ret);
				} catch (sbx220w.zi e) {
					// Only the worker's exception type is translated; other exceptions pass
					// through unchanged.
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>More information about the current connection.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			// Returning false keeps the designer from writing this read-only object into generated
			// code.
			return false;
		}
		/// Contains the current entry returned by <code>ListDir</code> .
		///<summary>Contains the current entry returned by <code>ListDir</code> .
		/// For more information, see the description of the <code>ListDir</code> method.</summary>
		[Category("SFTPClient")]
		[Description("Contains the current entry returned by ListDir .")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SFTPListEntry CurrentListEntry
		{
			get	{ 
				try {
					// Returns a fresh wrapper around whatever entry the worker currently holds, or
					// null when it has none.
					sbx220w.ic ret = obj.cU();
					return (ret == null) ? null : new SFTPListEntry(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>Contains the current entry returned by <code>ListDir</code> .</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCurrentListEntry() {
			// Never serialized, since the entry only has meaning during a listing.
			return false;
		}
		/// Provides access to external signing and DC parameters.
		///<summary>Provides access to external signing and DC parameters.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("SFTPClient")]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExternalCrypto ExternalCrypto
		{
			get	{ 
				try {
					// Wrapped anew on each read, so settings changes go through the wrapper to the
					// worker's object, not to a copy held here.
					sbx220w.QOQ ret = obj.cB();
					return (ret == null) ? null : new ExternalCrypto(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>Provides access to external signing and DC parameters.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			// Excluded from designer serialization like the other object-valued settings.
			return false;
		}
		/// Contains the client's SSH key.
		///<summary>Contains the client's SSH key.</summary>
		[Browsable(false)]
		[Category("SFTPClient")]
		[Description("Contains the client's SSH key.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SSHKey Key
		{
			get	{ 
				try {
					// The client key is read through H and wrapped per read, or null when none is
					// set.
					sbx220w.xz ret = obj.H();
					return (ret == null) ? null : new SSHKey(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			// Null is passed to the worker as null. Otherwise the wrapper's underlying object is
			// unwrapped and handed over.
			set	{
				try {
					obj.p((value == null) ? null : value.Unwrap());
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		///<summary>Contains the client's SSH key.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKey() {
			// Serialized only when a key is set. Reading Key calls the worker, so a worker failure
			// surfaces here as SecureBlackboxSftpclientException.
			return (Key != null);
		}
		/// The proxy server settings.
		///<summary>Manages proxy server options.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("SFTPClient")]
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ProxySettings Proxy
		{
			get	{ 
				try {
					// Returns a new ProxySettings around the worker's proxy object on each read,
					// or null.
					sbx220w.Dv ret = obj.g();
					return (ret == null) ? null : new ProxySettings(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>Manages proxy server options.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return false;
		}
		/// Returns the server's public key.
		[Category("SFTPClient")]
		[Description("Returns the server's public key.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SSHKey ServerKey
		{
			get	{ 
				try {
					// Read through U and wrapped per read. Without a connection the worker may
					// return null, which passes through.
					sbx220w.xz ret = obj.U();
					return (ret == null) ? null : new SSHKey(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		/// <summary>
		/// The server key is never serialized.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeServerKey() {
			return false;
		}
		/// Manages network connection settings.
		///<summary>Contains network connection settings.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("SFTPClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings
		{
			get	{ 
				try {
					// A new SocketSettings wrapper over the worker's object on each read.
					sbx220w.Db ret = obj.Q();
					return (ret == null) ? null : new SocketSettings(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>Contains network connection settings.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
			return false;
		}
		/// The SSH connection settings.
		///<summary>Contains SSH connection settings.</summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("SFTPClient")]
		[Description("The SSH connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SSHSettings SSHSettings
		{
			get	{ 
				try {
					// The parameterless W returns the SSH settings object, unlike W(string), which
					// sets Username.
					sbx220w.QOs ret = obj.W();
					return (ret == null) ? null : new SSHSettings(ret);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}
		
		///<summary>Contains SSH connection settings.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSHSettings() {
			return false;
		}
		/// Specifies the number of SSH authentication attempts.
		///<summary>Specifies the number of allowed authentication attempts.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(1)]
		[Description("Specifies the number of SSH authentication attempts.")]
		public int AuthAttempts
		{
			// AuthAttempts reads through cj and writes through oL, the same setter the constructor
			// seeds with 1.
			get	{ 
				try {
					return obj.cj();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.oL(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Specifies whether to adjust the send and receive buffer sizes automatically.
		///<summary>Specifies whether to adjust the send and receive buffer sizes automatically.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(true)]
		[Description("Specifies whether to adjust the send and receive buffer sizes automatically.")]
		public bool AutoAdjustTransferBlock
		{
			// Reads through t() and writes through V(bool); the two-argument t overload is what
			// Connect uses.
			get	{ 
				try {
					return obj.t();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.V(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Indicates if the client is connected to the SFTP server.
		///<summary>Indicates if the client is connected to the SFTP server.</summary>
		[Browsable(false)]
		[Category("SFTPClient")]
		[DefaultValue(false)]
		[ReadOnly(true)]
		[Description("Indicates if the client is connected to the SFTP server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected
		{
			// Read-only. The worker reports connection state through cg.
			get	{ 
				try {
					return obj.cg();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// The download block size in bytes.
		///<summary>Normally, you do not need to change this value.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(65536)]
		[Description("The download block size in bytes.")]
		public int DownloadBlockSize
		{
			// Reads through cc and writes through oS, both wrapping worker failures in
			// SecureBlackboxSftpclientException.
			get	{ 
				try {
					return obj.cc();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.oS(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Reserved.
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode
		{
			// The getter calls d on the worker directly, while the setter goes through the zp
			// cast.
			get	{ 
				try {
					return obj.d();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					((sbx220w.zp)obj).d(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Enforces compression for the SSH layer.
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(false)]
		[Description("Enforces compression for the SSH layer.")]
		public bool ForceCompression
		{
			// Reads through cK and writes through oo.
			get	{ 
				try {
					return obj.cK();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.oo(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Higher SFTP version to support.
		///<summary>Normally, you do not need to change this value.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(6)]
		[Description("Higher SFTP version to support.")]
		public int MaxSFTPVersion
		{
			// Reads through Y and writes through Q(int). MaxSFTPVersion and MinSFTPVersion are
			// passed on without a range or order check here.
			get	{ 
				try {
					return obj.Y();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.Q(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Lower SFTP version to support.
		///<summary>Normally, you do not need to change this value.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(0)]
		[Description("Lower SFTP version to support.")]
		public int MinSFTPVersion
		{
			// Reads through M and writes through C(int).
			get	{ 
				try {
					return obj.M();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.C(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Specifies user's authentication password.
		///<summary>Specifies user's password for authentication purposes.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue("")]
		[Description("Specifies user's authentication password.")]
		public string Password
		{
			// Reads through the parameterless V, not V(bool), and writes through x.
			get	{ 
				try {
					return obj.V();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.x(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// The number of parallelized transfer requests.
		///<summary>The number of transfer request the client may send to the server without acknowledgement.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(32)]
		[Description("The number of parallelized transfer requests.")]
		public int PipelineLength
		{
			// The parameterless Z reads this value, while the setter is i(int).
			get	{ 
				try {
					return obj.Z();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.i(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// A file containing the keys of authorized servers.
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue("")]
		[Description("A file containing the keys of authorized servers.")]
		public string TrustedKeysFile
		{
			// Reads through cs and writes through of, passing the path string unchanged.
			get	{ 
				try {
					return obj.cs();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.of(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// The upload block size in bytes.
		///<summary>The block size normally does not need to be changed.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(32256)]
		[Description("The upload block size in bytes.")]
		public int UploadBlockSize
		{
			// The getter is cp and the setter is Z(int).
			get	{ 
				try {
					return obj.cp();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.Z(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// The client's username to authenticate to the server.
		///<summary>The username to authenticate to the server with.</summary>
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue("")]
		[Description("The client's username to authenticate to the server.")]
		public string Username
		{
			// Reads through K and writes through W(string).
			get	{ 
				try {
					return obj.K();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.W(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// Enables UTF8 for all string content.
		[Browsable(true)]
		[Category("SFTPClient")]
		[DefaultValue(false)]
		[Description("Enables UTF8 for all string content.")]
		public bool UseUTF8
		{
			// Reads through cV and writes through oa.
			get	{ 
				try {
					return obj.cV();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
			set	{
				try {
					obj.oa(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		/// The SFTP version negotiated.
		///<summary>The SFTP version negotiated.</summary>
		[Browsable(true)]
		[Description("The SFTP version negotiated.")]
		[ReadOnly(true)]
		[DefaultValue(0)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SFTPClient")]
		public int Version
		{
			// Read-only; the value comes from the worker through cH.
			get	{ 
				try {
					return obj.cH();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxSftpclientException(e);
				}
			}
		}

		#endregion

		#region Methods

		/// Converts a relative path to an absolute path.
		///<summary>Returns the result of converting a relative path to an absolute path.</summary>
		public string AbsolutePath(string remotePath)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Resolves the remote path through og and returns the worker's string.
				return obj.og(remotePath);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Changes the current directory on the server.
		///<summary>Use <code>ChangeDir</code> to "walk" through the server's directory structure.</summary>
		public void ChangeDir(string remoteDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Passes the directory to oH; the worker keeps the current-directory state that
				// GetCurrentDir reads.
				obj.oH(remoteDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Use this method to get or set configuration settings.
		///<summary>This method sets or retrieves settings global to the internals of the component.</summary>
		public string Config(string configurationString)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			// An exact, case-sensitive match on "NodeID" is answered by r.A without the worker. It
			// sits outside the try, so its exceptions are not translated.
			if (configurationString == "NodeID")
				return sbx220w.r.A();
			try {
				// Every other string goes to the worker's zp view, and that view's result is
				// returned as is.
				return ((sbx220w.zp)obj).S(configurationString);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Connects to the SFTP server.
		///<summary>If authentication succeeds, the client is ready to perform directory listings and file transfers until either side disconnects.</summary>
		public void Connect(string address, int port)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Address and port go straight to the two-argument t. Authentication events fire
				// through the Fire methods during this call.
				obj.t(address, port);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Creates a link on the server.
		///<summary>Creates link on the server.</summary>
		public void CreateLink(string linkPath, string targetPath, bool hardLink)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The three-argument C overload. hardLink is passed through to choose the link
				// type.
				obj.C(linkPath, targetPath, hardLink);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Deletes a directory.
		public void DeleteDir(string remoteDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Passes the remote directory to oU.
				obj.oU(remoteDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Deletes a file.
		public void DeleteFile(string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Passes the remote file path to oN.
				obj.oN(remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Deletes multiple files.
		public void DeleteFiles(string remotePath, string mask, bool caseSensitive, bool recursive)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Mask, case sensitivity and recursion flags are passed to r unchanged.
				obj.r(remotePath, mask, caseSensitive, recursive);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Checks if a directory exists.
		public bool DirExists(string remoteDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Returns the worker's answer from oY; failures become
				// SecureBlackboxSftpclientException rather than false.
				return obj.oY(remoteDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Disconnects the client from the SFTP server.
		public void Disconnect()
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Disconnects through cN. The OnDisconnect event, if any, comes through
				// FireDisconnect.
				obj.cN();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// This method is not used in this component. Reserved.
		public string DoAction(string actionID, string actionParams)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Forwards both strings to kA and returns its string result.
				return obj.kA(actionID, actionParams);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Downloads a remote file to an array of bytes.
		public byte[] DownloadBytes(string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Returns the byte array produced by oM.
				return obj.oM(remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Downloads a remote file.
		public void DownloadFile(string remoteFile, string localFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Remote and local paths are passed to Yq in that order.
				obj.Yq(remoteFile, localFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Downloads multiple remote files.
		public void DownloadFiles(string remotePath, string localDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Passes the remote path and local directory to Ys.
				obj.Ys(remotePath, localDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Downloads a remote file to a .NET stream.
		public void DownloadStream(string remoteFile, System.IO.Stream localStream)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The caller's stream goes to YY; this method neither opens nor closes it.
				obj.YY(remoteFile, localStream);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Executes an SSH command on behalf of the authenticated user.
		public byte[] ExecuteSSHCommand(string command)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Returns the command's output bytes as produced by op.
				return obj.op(command);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Invokes a custom named extension on the server.
		public byte[] ExtensionCmd(string extn, byte[] dataBuffer)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Sends the extension name and buffer through YA and returns its reply bytes.
				return obj.YA(extn, dataBuffer);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Checks if a file exists.
		public bool FileExists(string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Returns oj's result; failures are translated, not turned into false.
				return obj.oj(remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Gets the current remote directory.
		public string GetCurrentDir()
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Reads the remote current directory through ca.
				return obj.ca();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Gets the size of a remote file.
		public long GetFileSize(string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Returns the size from oW as a long.
				return obj.oW(remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Produces a listing of the remote directory.
		public string ListDir(bool includeFiles, bool includeDirectories)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The include flags go to Yo. Entries are also reported one by one through
				// FireListEntry and CurrentListEntry.
				return obj.Yo(includeFiles, includeDirectories);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Creates a directory.
		public void MakeDir(string remoteDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Passes the new directory path to ox.
				obj.ox(remoteDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Renames a remote file.
		public void RenameFile(string sourceFile, string destFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Source and destination are passed to YL in that order.
				obj.YL(sourceFile, destFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Request file or directory attributes from the the server.
		public string RequestAttributes(string remotePath, bool followSymLinks)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// followSymLinks is passed through to Yp, which returns the attributes as a
				// string.
				return obj.Yp(remotePath, followSymLinks);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Sets file/directory attributes to the remote file on the server.
		public void SetAttributes(string remotePath, string attributes)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The attributes string is handed to Yx unchanged.
				obj.Yx(remotePath, attributes);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Uploads an array of bytes to a remote file.
		public void UploadBytes(byte[] bytes, string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// Note the argument order: the bytes first, then the remote path, into U.
				obj.U(bytes, remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Uploads a file.
		public void UploadFile(string localFile, string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The two-string R takes the local file first and the remote file second.
				obj.R(localFile, remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Uploads multiple files.
		public void UploadFiles(string localPath, string remoteDir)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The two-string C overload; the single-int C sets MinSFTPVersion instead.
				obj.C(localPath, remoteDir);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		/// Uploads a .NET stream to a remote file.
		public void UploadStream(System.IO.Stream localStream, string remoteFile)
		{
#pragma warning disable 618
			if (!rtk_pass)
			{
				sbx220w.f.L(801, typeof(Sftpclient), rtk);
				rtk_pass = true;
			}
#pragma warning restore 618
			try {
				// The Stream overload of i. The caller keeps ownership of the stream.
				obj.i(localStream, remoteFile);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxSftpclientException(e);
			}
		}
		#endregion

		/// <summary>
		/// Always returns null, so GetHttpContext yields null whenever httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Prefers the static httpCtx, then falls back to GetHttpContextBase. Any exception yields
		/// null, which sends the constructor to its other licensing branches.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Static key shared by all instances for LockContext and UnlockContext; both calls must
		/// use the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static, so a value would apply to every instance; when it is null the lookup falls back
		/// to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
	}
}
