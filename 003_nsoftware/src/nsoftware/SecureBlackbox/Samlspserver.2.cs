/*
 * Exposes a SAML service-provider server as a .NET component by wrapping an
 * SBBase.SamlspserverInternal engine. The constructor creates that engine along with the shared
 * syncObj lock and hands it this instance as its event sink. Property accessors and public methods
 * forward to the engine and turn SBBase.CoreException into the component's own exception types,
 * and public methods first settle the runtime license once per instance. Engine callbacks arrive
 * through the Fire methods, which copy arguments into event-args objects and run subscribers on
 * the InvokeThrough control's thread when one is set. Values a subscriber changes go back through
 * one-element arrays, and handler exceptions go to OnError and the engine instead of propagating.
 * Dispose releases the license object and then the engine.
 */
namespace nsoftware.SecureBlackbox  {
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Drawing.Imaging;
	using System.Windows.Forms;

	/// <summary>
	/// LicenseManager.Validate reads the LicenseProvider attribute to pick the provider that
	/// validates this type in the constructor. DefaultEvent only tells the designer which event to
	/// open when the component is double-clicked.
	/// </summary>
	[DefaultEvent("OnSessionStageChanged")]
	[LicenseProvider(typeof(nsoftware.SecureBlackbox.SamlspserverExtraValues))]
	public class Samlspserver : System.ComponentModel.Component, IDisposable, SBBase.ISamlspserverEvents, SBBase.ISupercoreEvents {
		#region Event Handler Types

		/// <summary>
		/// Every handler receives this component as sender and a type-specific args object. For
		/// events whose Fire method copies fields back afterwards, any assignment a handler makes
		/// to those args is what the engine receives.
		/// </summary>
		public delegate void OnAcceptHandler(object sender, SamlspserverAcceptEventArgs e);
		public delegate void OnAssertionCreatedHandler(object sender, SamlspserverAssertionCreatedEventArgs e);
		public delegate void OnAssertionReceivedHandler(object sender, SamlspserverAssertionReceivedEventArgs e);
		public delegate void OnConnectHandler(object sender, SamlspserverConnectEventArgs e);
		public delegate void OnDisconnectHandler(object sender, SamlspserverDisconnectEventArgs e);
		public delegate void OnErrorHandler(object sender, SamlspserverErrorEventArgs e);
		public delegate void OnExternalSignHandler(object sender, SamlspserverExternalSignEventArgs e);
		public delegate void OnMetadataRequestHandler(object sender, SamlspserverMetadataRequestEventArgs e);
		public delegate void OnNotificationHandler(object sender, SamlspserverNotificationEventArgs e);
		public delegate void OnResourceCloseHandler(object sender, SamlspserverResourceCloseEventArgs e);
		public delegate void OnResourceOpenHandler(object sender, SamlspserverResourceOpenEventArgs e);
		public delegate void OnResourceReadHandler(object sender, SamlspserverResourceReadEventArgs e);
		public delegate void OnResourceRequestHandler(object sender, SamlspserverResourceRequestEventArgs e);
		public delegate void OnSessionClosedHandler(object sender, SamlspserverSessionClosedEventArgs e);
		public delegate void OnSessionEstablishedHandler(object sender, SamlspserverSessionEstablishedEventArgs e);
		public delegate void OnSessionStageChangedHandler(object sender, SamlspserverSessionStageChangedEventArgs e); 
		public delegate void OnSupercoreInterceptHandler(object sender, SamlspserverSupercoreInterceptEventArgs e);
		
		#endregion
		
		#region Constructors and Destructors
		
        /// <summary>
        /// Returns null; GetHttpContext falls back to it only when httpCtx is null.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// Yields httpCtx when it is set, otherwise the base lookup. Any exception during the
        /// lookup is swallowed and becomes null, so the constructor treats a failed lookup the same
        /// as having no hosting context.
        /// </summary>
        private static object GetHttpContext()
        {
            try {return httpCtx ?? GetHttpContextBase();    }
            catch {return null;}
        }

        
		/// <summary>
		/// Passes no container and no runtime key, so licensing is resolved by the
		/// script-deployment check, the hosting-context path or plain LicenseManager.Validate, in
		/// that order.
		/// </summary>
		public Samlspserver() : this(null, null)
		{
		}

		/// <summary>
		/// With rtk supplied, the constructor registers the key with the licensing layer
		/// immediately and sets rtk_pass, so later method calls skip the lazy license step.
		/// </summary>
		public Samlspserver(string rtk) : this(null, rtk) 
		{
		}

		/// <summary>
		/// Used by the designer. The container passed here receives this component, so disposing
		/// the container also disposes the engine wrapped below.
		/// </summary>
		public Samlspserver(IContainer container) : this(container, null) 
		{
		}

		/// <summary>
		/// Records whether license registration has happened for this instance. While it is false,
		/// every public method calls SetRuntimeLicense with the stored rtk, which may be null, and
		/// then sets the flag, so that call happens at most once per instance.
		/// </summary>
		private bool rtk_pass = false;
		public Samlspserver(IContainer container, string rtk)
		{
			// Adding to the container before anything else means the container owns this component
			// even if engine setup below fails quietly.
			if (container != null)
				container.Add(this);
            SBBase.PInvoke.SBB();
			// A CoreException from any setter in this block is caught and ignored, which also
			// skips every setter after the failing one. Those settings keep whatever the engine
			// starts with, and construction carries on into licensing either way.
			try
			{
				// syncObj is created before the engine and passed into it, and the Fire methods
				// lock and wait on the same object. The engine and the marshalling code therefore
				// share one monitor, and it must exist before the engine is constructed.
				syncObj = new object();
				this._object = new SBBase.SamlspserverInternal(this, syncObj);
				// For the string and boolean settings, these seeded values match the DefaultValue
				// attributes on the matching properties, for example "/sp/metadata" for
				// MetadataURL and false for SignMetadata. The designer compares against those
				// attributes to decide what to serialize, so change both places together.
				this._object.SetArtifactResolutionService("/sp/ArtifactResolutionService");
				this._object.SetAssertionConsumerService("/sp/AssertionConsumerService");
				this._object.SetAssertionConsumerServiceBindings("+Artifact,+POST,+Redirect");
				this._object.SetBaseDir("");
				this._object.SetClientAuth(0);
				this._object.SetFIPSMode(false);
				this._object.SetHost("");
				this._object.SetIssuer("");
				this._object.SetLogoutPage("/sp/logout");
				this._object.SetMetadataURL("/sp/metadata");
				this._object.SetOfflineMode(false);
				this._object.SetPort(80);
				this._object.SetPreferredIDPToSPBinding(4);
				this._object.SetProtectedResources("");
				this._object.SetRedirectOnLogoutPage("https://www.vendor.example");
				this._object.SetSigCanonicalizationMethod("");
				this._object.SetSigDigestMethod("");
				this._object.SetSigMethod("");
				this._object.SetSignArtifactResolveRequests(false);
				this._object.SetSignAuthnRequests(false);
				this._object.SetSignLogoutRequests(false);
				this._object.SetSignMetadata(false);
				this._object.SetSingleLogoutService("/sp/SingleLogoutService");
				this._object.SetSingleLogoutServiceBindings("+Artifact,+POST,+Redirect");
				this._object.SetSPToIDPBinding(3);
				this._object.SetURL("");
			}
			catch(SBBase.CoreException)
			{
			}

			// Licensing is resolved as a chain. The script-deployment check wins outright, then an
			// explicit key, then hosted runtime validation under a swapped LicenseManager context,
			// and finally plain LicenseManager.Validate. Only the first two branches set rtk_pass
			// here; the others leave it to the first method call.
			if (SBBase.Deployment.ScriptDeploymentCheck())
			{
				rtk_pass = true;
			}
			else 
		    if (rtk != null)
			{
				// The key is cached in rtk so that the RuntimeLicense getter returns it without
				// another lookup and later SetRuntimeLicense calls reuse it.
				this.rtk = rtk;
				// Registers the key with the managed licensing layer under this type, while
				// SetRuntimeKey below passes the same key to the native layer; both are needed for
				// an explicit key.
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), rtk);
				rtk_pass = true;

				SBBase.PInvoke.SetRuntimeKey(rtk);
			}
			else if (Samlspserver.GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
                // Locking on the LicenseManager type serializes this temporary swap of the
                // process-wide CurrentContext among threads that construct components this way at
                // the same time.
                lock(typeof(LicenseManager))
                {
                    LicenseContext oldContext = LicenseManager.CurrentContext;
                    try
                    {
                        // Swapping the context makes Validate run against
                        // SBBase.RuntimeLicenseContext instead of the host's context. LockContext
                        // then stops any other code from replacing CurrentContext until the
                        // matching UnlockContext call.
                        LicenseManager.CurrentContext = new SBBase.RuntimeLicenseContext();
                        LicenseManager.LockContext(licenseManagerLock);
                        // The returned License is not kept and the catch below swallows every
                        // exception, so in this hosted branch construction succeeds whether
                        // validation passes or fails.
                        LicenseManager.Validate(typeof(Samlspserver), this);

                    }
                    catch (Exception)    
                    {}   
                    finally
                    {
                        // Unlocking must come before restoring, because CurrentContext cannot be
                        // assigned while it is locked. The unlock must also pass the same
                        // licenseManagerLock instance that was given to LockContext.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = oldContext;
                    }
                }

			}
			else
			{
				// Outside the other cases, Validate throws LicenseException when no valid license
				// is found, which fails construction. A successful result is kept in lob so
				// MyDispose can release it.
				lob = LicenseManager.Validate(typeof(Samlspserver), this);

			}
		}

		/// <summary>
		/// Releases the license first, then the engine. lob is nulled so a repeated call skips it,
		/// while _object keeps its reference, so a second call reaches the engine's Dispose again.
		/// </summary>
		void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (this._object != null) this._object.Dispose();
		}

        /// <summary>
        /// The key object for LockContext and UnlockContext. It is static and readonly so that
        /// every instance locks and unlocks with the identical object.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        /// <summary>
        /// Static hosting context consulted first by GetHttpContext; while it is null the lookup
        /// falls back to GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;

		/// <summary>
		/// Runtime key for this instance. It is null until the constructor or the RuntimeLicense
		/// setter supplies one, or until the getter finds one in the licensing layer.
		/// </summary>
		private string rtk;
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense 
		{
			// Returns a cached non-empty key without any lookup. Otherwise it asks the licensing
			// layer, starting with current at 0 and passing it by reference, and ignores any
			// failure. A key it finds is cached and pushed to the native layer. The result is
			// never null: with no key it is "".
			get 
			{
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
						
				try 
				{
					int current = 0;
					rtk = SBBase.Licensing.GetRuntimeLicense(802, typeof(Samlspserver), ref current);
				} catch (Exception) {}

				if (!String.IsNullOrEmpty(rtk))
				{
					SBBase.PInvoke.SetRuntimeKey(rtk);
				}

				return this.rtk == null ? "" : this.rtk;
			}
			set 
			{
				// "-" clears both the cached key and the native key by setting "". Null or empty
				// input is ignored and keeps the previous key, and any other value becomes the key
				// and is pushed to the native layer at once.
				if (value == "-") 
				{
					rtk = null;
					SBBase.PInvoke.SetRuntimeKey("");
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					SBBase.PInvoke.SetRuntimeKey(rtk);
				}
			}
		}

		/// <summary>
		/// MyDispose runs in the try and base.Dispose in the finally, so the base component
		/// teardown, including removal from its container when disposing, still happens if
		/// releasing the license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
		
		#region Properties		
		
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(nsoftware.SecureBlackbox.AboutSamlspserverTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Always returns fixed text. The empty setter accepts and discards any value so that
			// the property stays editable in the designer grid for its about editor.
			get {
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set {}
		}
		
		#endregion

		#region Events

		/// <summary>
		/// Raised by FireSupercoreIntercept with the engine's operation id, an id string and the
		/// underlying object, all passed through unchanged.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// The handler can refuse the connection through the Accept flag, which FireAccept copies
		/// back to the engine.
		/// </summary>
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept;

		[Description("Notifies the application about the creation of a new assertion.")]
		public event OnAssertionCreatedHandler OnAssertionCreated;

		[Description("Notifies the user code about the receipt of an assertion.")]
		public event OnAssertionReceivedHandler OnAssertionReceived;

		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect;

		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect;

		/// <summary>
		/// Besides engine-reported errors, this event also receives exceptions thrown by other
		/// handlers of this component, wrapped in a CoreException created with -1 and a message
		/// naming the failing event.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// The handler's result is read back from SignedData after it returns and passed to the
		/// engine through the signedData array.
		/// </summary>
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign;

		[Description("Notifies the application about the metadata request.")]
		public event OnMetadataRequestHandler OnMetadataRequest;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[Description("Tells the application that it can close the opened resource.")]
		public event OnResourceCloseHandler OnResourceClose;

		/// <summary>
		/// The handler's OperationStatus is copied back to the engine after the call.
		/// </summary>
		[Description("Requests the application to open the requested resource.")]
		public event OnResourceOpenHandler OnResourceOpen;
		
		[Description("Requests the application to read from an opened resource.")]
		public event OnResourceReadHandler OnResourceRead;

		/// <summary>
		/// URL arrives read-only, while the protected flag, the special flag and the action value
		/// can all be changed by the handler and flow back to the engine.
		/// </summary>
		[Description("Notifies the application that a server resource is requested.")]
		public event OnResourceRequestHandler OnResourceRequest;

		[Description("This event is fired when the SP server has closed a session.")]
		public event OnSessionClosedHandler OnSessionClosed;

		[Description("This event is fired when a new session has been established.")]
		public event OnSessionEstablishedHandler OnSessionEstablished;
		
		[Description("Notifies the application about the change of SAML session stage.")]
		public event OnSessionStageChangedHandler OnSessionStageChanged;

		#endregion
		
		#region Runtime Properties		
				
		[Browsable(true)]
		[DefaultValue(null)]		
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			// When set, every Fire call from a thread other than the control's own is marshalled
			// to that thread. When null, handlers run on whatever thread the engine fires from.
			get { return invoker; }
			set { invoker = value; }
		}
				
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads and writes go straight to the engine; this wrapper keeps no copy.
			get { return _object.SyncRoot; }
			set { _object.SyncRoot = value;	}
		}
		
		#endregion
		
		#region Event wrapper methods.

		/// <summary>
		/// Communicates supercore operations to SBB controls.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// Nothing is copied back after this event; the args only expose what the engine passed
			// in.
			if (OnSupercoreIntercept != null) 
			{
					SamlspserverSupercoreInterceptEventArgs e = new SamlspserverSupercoreInterceptEventArgs();
					e.Charset = this._object.GetCharset();
					e._opId = opId;
					e._id = id;
					e._obj = sbbObj;

				try 
				{
					// Marshals when the control reports InvokeRequired. BeginInvoke queues the
					// handler, the loop waits on syncObj until the async result completes, and
					// EndInvoke then rethrows any handler exception on this thread, so the catch
					// below sees it. syncObj stays locked by this block for the whole wait.
					if (invoker != null && invoker.InvokeRequired)
					{
                        lock (this.syncObj)
                        {
                            IAsyncResult invokeResult = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{ this, e});
                            while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
                            invoker.EndInvoke(invokeResult);
                        }
                    }
					else OnSupercoreIntercept(this, e);
				}
				catch (Exception e1)
				{
					// The handler's exception is wrapped with code -1 and a message prefixed with
					// the event name. OnError is then called directly on the current thread, not
					// through invoker. SetEventError hands the same exception to the engine.
					// OnError runs outside any try here, so an exception from it leaves this
					// method.
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Reports an incoming connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept) { 
			// accept[0] carries the engine's initial decision into the args. If no handler is
			// subscribed, the array is left untouched and the engine keeps its own value.
			if (OnAccept != null) 
			{
					SamlspserverAcceptEventArgs e = new SamlspserverAcceptEventArgs();
					e.Charset = this._object.GetCharset();
					e._RemoteAddress = remoteAddress;
					e._RemotePort = remotePort;
					e._Accept = accept[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnAccept, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnAccept(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the Accept event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// The copy-back sits after the try/catch, so a value the handler set before
				// throwing is still returned to the engine along with the reported error.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Notifies the application about the creation of a new assertion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAssertionCreated(long connectionID, int assertionOrigin, string assertionType, string[] content) { 
			// connectionID, assertionOrigin and assertionType go in as given. content[0] seeds
			// Content, so the handler can inspect the assertion text and replace it.
			if (OnAssertionCreated != null) 
			{
					SamlspserverAssertionCreatedEventArgs e = new SamlspserverAssertionCreatedEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._AssertionOrigin = assertionOrigin;
					e._AssertionType = assertionType;
					e._Content = content[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnAssertionCreated, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnAssertionCreated(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the AssertionCreated event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// Whatever Content holds after the handler, changed or not, is written back into
				// the caller's array for the engine to use.
				content[0] = e._Content;
			}
		}

		/// <summary>
		/// Notifies the user code about the receipt of an assertion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAssertionReceived(long connectionID, int assertionOrigin, string[] content) { 
			// Same in-out handling of content[0] as FireAssertionCreated, but without an assertion
			// type.
			if (OnAssertionReceived != null) 
			{
					SamlspserverAssertionReceivedEventArgs e = new SamlspserverAssertionReceivedEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._AssertionOrigin = assertionOrigin;
					e._Content = content[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnAssertionReceived, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnAssertionReceived(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the AssertionReceived event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// The handler's final Content is copied back even when it threw, because this line
				// runs after the catch.
				content[0] = e._Content;
			}
		}

		/// <summary>
		/// Reports an accepted connection.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionId, string remoteAddress, int remotePort) { 
			// Notification-only event: connection id, remote address and port go out and nothing
			// returns to the engine.
			if (OnConnect != null) 
			{
					SamlspserverConnectEventArgs e = new SamlspserverConnectEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionId = connectionId;
					e._RemoteAddress = remoteAddress;
					e._RemotePort = remotePort;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnConnect, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnConnect(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the Connect event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Fires to report a disconnected client.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID) { 
			// Only the connection id is passed, and nothing is copied back.
			if (OnDisconnect != null) 
			{
					SamlspserverDisconnectEventArgs e = new SamlspserverDisconnectEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnDisconnect, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnDisconnect(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the Disconnect event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) { 
			// The catch here only passes the exception to the engine. It does not raise OnError
			// again, so a throwing error handler cannot recurse into itself.
			if (OnError != null) 
			{
					SamlspserverErrorEventArgs e = new SamlspserverErrorEventArgs();
					e.Charset = this._object.GetCharset();
					e._ErrorCode = errorCode;
					e._Description = description;

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnError, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnError(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the Error event handler: " + e1.Message);
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Handles remote or external signing initiated by the server protocol.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData) { 
			// hashAlgorithm, pars and data describe the signing request. signedData[0] seeds
			// SignedData, so the handler sees any value the engine prefilled and overwrites it
			// with the signature it produces.
			if (OnExternalSign != null) 
			{
					SamlspserverExternalSignEventArgs e = new SamlspserverExternalSignEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._OperationId = operationId;
					e._HashAlgorithm = hashAlgorithm;
					e._Pars = pars;
					e._Data = data;
					e._SignedData = signedData[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnExternalSign, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnExternalSign(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the ExternalSign event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// Written back after the catch, so if the handler throws before assigning
				// SignedData, the engine gets back the prefilled value alongside the reported
				// error.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// Notifies the application about the metadata request.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMetadataRequest(long connectionID, string[] metadata) { 
			// metadata[0] seeds the args with the metadata the engine prepared, so the handler can
			// serve it unchanged or replace it.
			if (OnMetadataRequest != null) 
			{
					SamlspserverMetadataRequestEventArgs e = new SamlspserverMetadataRequestEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._Metadata = metadata[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnMetadataRequest, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnMetadataRequest(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the MetadataRequest event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// The handler's final Metadata replaces the array slot the engine reads after this
				// method returns.
				metadata[0] = e._Metadata;
			}
		}

		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) { 
			// eventID and eventParam are plain strings from the engine, and nothing is copied
			// back.
			if (OnNotification != null) 
			{
					SamlspserverNotificationEventArgs e = new SamlspserverNotificationEventArgs();
					e.Charset = this._object.GetCharset();
					e._EventID = eventID;
					e._EventParam = eventParam;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnNotification, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnNotification(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the Notification event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Tells the application that it can close the opened resource.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceClose(long connectionID) { 
			// Signals that the resource opened for this connection can be released; there are no
			// outputs.
			if (OnResourceClose != null) 
			{
					SamlspserverResourceCloseEventArgs e = new SamlspserverResourceCloseEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnResourceClose, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnResourceClose(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the ResourceClose event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Requests the application to open the requested resource.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceOpen(long connectionID, string URL, int[] operationStatus) { 
			// URL names the resource the engine wants opened. operationStatus[0] seeds
			// OperationStatus, and the handler reports its outcome by changing it.
			if (OnResourceOpen != null) 
			{
					SamlspserverResourceOpenEventArgs e = new SamlspserverResourceOpenEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._URL = URL;
					e._OperationStatus = operationStatus[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnResourceOpen, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnResourceOpen(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the ResourceOpen event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// The status set by the handler, or the seeded one if it made no change, goes back
				// to the engine through the array.
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Requests the application to read from an opened resource.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceRead(long connectionID, int size, int[] operationStatus) { 
			// size is how much the engine asks to read from the resource opened earlier through
			// OnResourceOpen. The handler's status returns through operationStatus[0].
			if (OnResourceRead != null) 
			{
					SamlspserverResourceReadEventArgs e = new SamlspserverResourceReadEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._Size = size;
					e._OperationStatus = operationStatus[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnResourceRead, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnResourceRead(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the ResourceRead event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// The same copy-back after the catch as in FireResourceOpen.
				operationStatus[0] = e._OperationStatus;
			}
		}

		/// <summary>
		/// Notifies the application that a server resource is requested.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResourceRequest(long connectionID, string URL, bool[] resProtected, bool[] resSpecial, int[] action) { 
			// Three values travel both ways: resProtected[0], resSpecial[0] and action[0] seed the
			// args, and the handler can change any of them to steer how the engine treats the URL.
			if (OnResourceRequest != null) 
			{
					SamlspserverResourceRequestEventArgs e = new SamlspserverResourceRequestEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._URL = URL;
					e._ResProtected = resProtected[0];
					e._ResSpecial = resSpecial[0];
					e._Action = action[0];

				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnResourceRequest, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnResourceRequest(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the ResourceRequest event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}

				// All three slots are written back together after the catch, even if the handler
				// threw part-way through changing them.
				resProtected[0] = e._ResProtected;
				resSpecial[0] = e._ResSpecial;
				action[0] = e._Action;
			}
		}

		/// <summary>
		/// This event is fired when the SP server has closed a session.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionClosed(long connectionID) { 
			// Only the connection id of the closed session is passed, and nothing returns.
			if (OnSessionClosed != null) 
			{
					SamlspserverSessionClosedEventArgs e = new SamlspserverSessionClosedEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnSessionClosed, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnSessionClosed(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the SessionClosed event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// This event is fired when a new session has been established.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionEstablished(long connectionID, string username) { 
			// username is the identity the session was established for. It is informational, and
			// nothing is copied back.
			if (OnSessionEstablished != null) 
			{
					SamlspserverSessionEstablishedEventArgs e = new SamlspserverSessionEstablishedEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._Username = username;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnSessionEstablished, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnSessionEstablished(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the SessionEstablished event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		/// <summary>
		/// Notifies the application about the change of SAML session stage.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSessionStageChanged(long connectionID, string session, string stage) { 
			// session and stage are passed as strings exactly as the engine reports them, and
			// nothing is copied back.
			if (OnSessionStageChanged != null) 
			{
					SamlspserverSessionStageChangedEventArgs e = new SamlspserverSessionStageChangedEventArgs();
					e.Charset = this._object.GetCharset();
					e._ConnectionID = connectionID;
					e._Session = session;
					e._Stage = stage;
				try 
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (this.syncObj)
							{
								IAsyncResult invokeResult = invoker.BeginInvoke(OnSessionStageChanged, new object[]{ this, e});
								while(!invokeResult.IsCompleted) SBBase.SyncUtils.Wait(this.syncObj, 10);
								invoker.EndInvoke(invokeResult);
							}
					}
					else OnSessionStageChanged(this, e);
				}
				catch (Exception e1)
				{
					SBBase.CoreException be = new SBBase.CoreException(e1, -1, "An unhandled error occurred in the SessionStageChanged event handler: " + e1.Message);
					if (this.OnError != null)
						{
							SamlspserverErrorEventArgs err = new SamlspserverErrorEventArgs();
						
							err._ErrorCode = be.GetErrorCode();
							err._Description = be.GetDescription();
							OnError(this, err);
						}
					this._object.SetEventError(be);
				}
			}
		}

		#endregion

		#region Member variables

		/// <summary>
		/// The engine that holds all server state and settings. It is created once in the
		/// constructor, never replaced, and disposed in MyDispose.
		/// </summary>
		private SBBase.SamlspserverInternal _object;
		/// <summary>
		/// Monitor shared with the engine and used by the Fire methods while waiting on marshalled
		/// handlers.
		/// </summary>
		private object syncObj;
		
		#endregion
		
		/// <summary>
		/// The certificate to be used to decrypt assertions.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SAMLSPServer")]
		[Description("The certificate to be used to decrypt assertions.")]
		[Browsable(false)]
		public Certificate EncryptionCertificate
		{
		// Each read wraps the engine's handle in a fresh Certificate object, so two reads give two
		// distinct wrappers. A null handle yields null. Engine errors become
		// SecureBlackboxSamlspserverException.
		get 
		{
		try 
		{
		SBBase.CertificateHandle res;
		res = this._object.GetEncryptionCertificate();
		return res == null ? null : new Certificate(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		// Null clears the certificate by passing a null handle. Otherwise Unwrap hands the engine
		// the certificate's underlying handle.
		this._object.SetEncryptionCertificate( value == null ? null : value.Unwrap());
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEncryptionCertificate() 
		{
		// The designer writes this property only when a certificate is assigned. This reads
		// through the getter, so an engine error surfaces here as an exception.
		return !(this.EncryptionCertificate == null);
		}

		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SAMLSPServer")]
		[Description("Provides access to external signing and DC parameters.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
		// There is no setter. The object returned wraps the engine's handle and is created fresh
		// on each read.
		get 
		{
		try 
		{
		SBBase.ExternalCryptoHandle res;
		res = this._object.GetExternalCrypto();
		return res == null ? null : new ExternalCrypto(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() 
		{
		// Returning false keeps this property out of designer output even though its visibility is
		// Content.
		return false;
		}

		/// <summary>
		/// Specifies the metadata signing certificate.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SAMLSPServer")]
		[Description("Specifies the metadata signing certificate.")]
		[Browsable(false)]
		public Certificate MetaSigningCertificate
		{
		get 
		{
		try 
		{
		SBBase.CertificateHandle res;
		// Same wrapping as EncryptionCertificate: a fresh wrapper for each read, or null when the
		// engine has no certificate.
		res = this._object.GetMetaSigningCertificate();
		return res == null ? null : new Certificate(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		// Null clears it. Otherwise the underlying handle is passed to the engine.
		this._object.SetMetaSigningCertificate( value == null ? null : value.Unwrap());
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMetaSigningCertificate() 
		{
		// Serialized only when a metadata signing certificate is assigned, which is read through
		// the getter.
		return !(this.MetaSigningCertificate == null);
		}

		/// <summary>
		/// The server's TLS certificates.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SAMLSPServer")]
		[Description("The server's TLS certificates.")]
		[Browsable(false)]
		public CertificateList ServerCertificates
		{
		get 
		{
		try 
		{
		SBBase.CertificateListHandle res;
		res = this._object.GetServerCertificates();
		// The list is built from the engine's handle with the arguments false and 0. Unlike the
		// certificate properties, failures here become SecureBlackboxException rather than the
		// component-specific type.
		return res == null ? null : new CertificateList(res, false, 0);
		}
		catch (SBBase.CoreException ex) 
		{
		throw new SecureBlackboxException(ex);
		}
		}
		set 
		{
		try 
		{
		// The list's underlying object is cast to CertificateListHandle. A cast failure throws
		// InvalidCastException unwrapped, because only CoreException is caught.
		this._object.SetServerCertificates(value == null ? null : (SBBase.CertificateListHandle)value.GetUnderlyingObject());
		} 
		catch (SBBase.CoreException ex) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
		}
		}

		/// <summary>
		/// The certificate for signing the SP requests.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SAMLSPServer")]
		[Description("The certificate for signing the SP requests.")]
		[Browsable(false)]
		public Certificate SigningCertificate
		{
		get 
		{
		try 
		{
		SBBase.CertificateHandle res;
		res = this._object.GetSigningCertificate();
		// Follows the same null-to-null and fresh-wrapper rules as the other certificate getters.
		return res == null ? null : new Certificate(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSigningCertificate( value == null ? null : value.Unwrap());
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() 
		{
		// Serialized only when a signing certificate is assigned.
		return !(this.SigningCertificate == null);
		}

		/// <summary>
		/// The signing certificate chain.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SAMLSPServer")]
		[Description("The signing certificate chain.")]
		[Browsable(false)]
		public CertificateList SigningChain
		{
		get 
		{
		try 
		{
		SBBase.CertificateListHandle res;
		res = this._object.GetSigningChain();
		// Same list wrapping and SecureBlackboxException translation as ServerCertificates.
		return res == null ? null : new CertificateList(res, false, 0);
		}
		catch (SBBase.CoreException ex) 
		{
		throw new SecureBlackboxException(ex);
		}
		}
		set 
		{
		try 
		{
		// Same cast of the underlying object as the ServerCertificates setter.
		this._object.SetSigningChain(value == null ? null : (SBBase.CertificateListHandle)value.GetUnderlyingObject());
		} 
		catch (SBBase.CoreException ex) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxException(ex);
		}
		}
		}

		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SAMLSPServer")]
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
		get 
		{
		try 
		{
		SBBase.SocketSettingsHandle res;
		res = this._object.GetSocketSettings();
		// Read-only wrapper over the engine's socket settings handle, created fresh on each read.
		return res == null ? null : new SocketSettings(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() 
		{
		// Returning false keeps the socket settings out of designer output.
		return false;
		}

		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SAMLSPServer")]
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
		get 
		{
		try 
		{
		SBBase.TLSSettingsHandle res;
		res = this._object.GetTLSSettings();
		// Read-only wrapper over the engine's TLS settings handle, created fresh on each read.
		return res == null ? null : new TLSSettings(res);
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() 
		{
		// Returning false keeps the TLS settings out of designer output.
		return false;
		}

		/// <summary>
		/// Tells whether the server is active and ready to process requests.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SAMLSPServer")]
		[DefaultValue(false)]
		[Description("Tells whether the server is active and ready to process requests.")]
		[Browsable(false)]
		[ReadOnly(true)]
		public bool Active
		{
		get 
		{
		try 
		{
		// There is no setter; the value is whatever the engine reports at the moment of the read.
		return this._object.GetActive();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		}

		/// <summary>
		/// The location of the artifact resolution service.
		/// </summary>
		[DefaultValue("/sp/ArtifactResolutionService")]
		[Category("SAMLSPServer")]
		[Description("The location of the artifact resolution service.")]
		[Browsable(true)]
		public string ArtifactResolutionService
		{
		get 
		{
		try 
		{
		// Like every scalar property below, both accessors pass straight through to the engine
		// with no local caching. A CoreException is rethrown as
		// SecureBlackboxSamlspserverException wrapping the original.
		return this._object.GetArtifactResolutionService();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetArtifactResolutionService(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The location of the Assertion Consumer Service.
		/// </summary>
		[DefaultValue("/sp/AssertionConsumerService")]
		[Category("SAMLSPServer")]
		[Description("The location of the Assertion Consumer Service.")]
		[Browsable(true)]
		public string AssertionConsumerService
		{
		get 
		{
		try 
		{
		// Initial value "/sp/AssertionConsumerService" comes from the constructor.
		return this._object.GetAssertionConsumerService();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetAssertionConsumerService(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Bindings supported by the Assertion Consumer Service.
		/// </summary>
		[DefaultValue("+Artifact,+POST,+Redirect")]
		[Category("SAMLSPServer")]
		[Description("Bindings supported by the Assertion Consumer Service.")]
		[Browsable(true)]
		public string AssertionConsumerServiceBindings
		{
		get 
		{
		try 
		{
		// Initial value "+Artifact,+POST,+Redirect" comes from the constructor. The string is
		// passed through as is, without parsing here.
		return this._object.GetAssertionConsumerServiceBindings();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetAssertionConsumerServiceBindings(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Base directory on the server.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Base directory on the server.")]
		[Browsable(true)]
		public string BaseDir
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetBaseDir();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetBaseDir(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Enables or disables certificate-based client authentication.
		/// </summary>
		[DefaultValue(SamlspserverClientAuths.ccatNoAuth)]
		[Category("SAMLSPServer")]
		[Description("Enables or disables certificate-based client authentication.")]
		[Browsable(true)]
		public SamlspserverClientAuths ClientAuth
		{
		get 
		{
		try 
		{
		// The engine's integer is cast to the enum without a range check, so an unexpected value
		// gives an undefined enum member rather than an exception.
		return (SamlspserverClientAuths) this._object.GetClientAuth();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		// The enum is passed as its integer value; validating it is left to the engine.
		this._object.SetClientAuth((int) value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Indicates the endpoint where the error originates from.
		/// </summary>
		[DefaultValue(SamlspserverErrorOrigins.eoLocal)]
		[Category("SAMLSPServer")]
		[Description("Indicates the endpoint where the error originates from.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SamlspserverErrorOrigins ErrorOrigin
		{
		get 
		{
		try 
		{
		// Cast from the engine's integer with no range check, like ClientAuth.
		return (SamlspserverErrorOrigins) this._object.GetErrorOrigin();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetErrorOrigin((int) value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The severity of the error that happened.
		/// </summary>
		[DefaultValue(SamlspserverErrorSeverities.esWarning)]
		[Category("SAMLSPServer")]
		[Description("The severity of the error that happened.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SamlspserverErrorSeverities ErrorSeverity
		{
		get 
		{
		try 
		{
		// Also cast from the engine's integer without validation.
		return (SamlspserverErrorSeverities) this._object.GetErrorSeverity();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetErrorSeverity((int) value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Reserved.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Reserved.")]
		[Browsable(true)]
		public bool FIPSMode
		{
		get 
		{
		try 
		{
		// Starts false, set in the constructor, and the engine receives the value unchanged.
		return this._object.GetFIPSMode();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetFIPSMode(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the host address of the SP server.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Specifies the host address of the SP server.")]
		[Browsable(true)]
		public string Host
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetHost();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetHost(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Name identifier of the issuer of the SP's requests.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Name identifier of the issuer of the SP's requests.")]
		[Browsable(true)]
		public string Issuer
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetIssuer();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetIssuer(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the location of the logout page.
		/// </summary>
		[DefaultValue("/sp/logout")]
		[Category("SAMLSPServer")]
		[Description("Specifies the location of the logout page.")]
		[Browsable(true)]
		public string LogoutPage
		{
		get 
		{
		try 
		{
		// Initial value "/sp/logout" comes from the constructor.
		return this._object.GetLogoutPage();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetLogoutPage(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The SP's metadata location.
		/// </summary>
		[DefaultValue("/sp/metadata")]
		[Category("SAMLSPServer")]
		[Description("The SP's metadata location.")]
		[Browsable(true)]
		public string MetadataURL
		{
		get 
		{
		try 
		{
		// Initial value "/sp/metadata" comes from the constructor.
		return this._object.GetMetadataURL();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetMetadataURL(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Enables the Offline mode.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Enables the Offline mode.")]
		[Browsable(true)]
		public bool OfflineMode
		{
		get 
		{
		try 
		{
		// Starts false.
		return this._object.GetOfflineMode();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetOfflineMode(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the listening port number.
		/// </summary>
		[DefaultValue(80)]
		[Category("SAMLSPServer")]
		[Description("Specifies the listening port number.")]
		[Browsable(true)]
		public int Port
		{
		get 
		{
		try 
		{
		// Starts at 80. No range check is made here; the engine decides what values are
		// acceptable.
		return this._object.GetPort();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetPort(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the preferred IdP to SP binding.
		/// </summary>
		[DefaultValue(SamlspserverPreferredIDPToSPBindings.csbtPOST)]
		[Category("SAMLSPServer")]
		[Description("Specifies the preferred IdP to SP binding.")]
		[Browsable(true)]
		public SamlspserverPreferredIDPToSPBindings PreferredIDPToSPBinding
		{
		get 
		{
		try 
		{
		// Cast from the engine's integer with no range check.
		return (SamlspserverPreferredIDPToSPBindings) this._object.GetPreferredIDPToSPBinding();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetPreferredIDPToSPBinding((int) value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the list of protected resources.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Specifies the list of protected resources.")]
		[Browsable(true)]
		public string ProtectedResources
		{
		get 
		{
		try 
		{
		// The list is kept as a single string and interpreted by the engine, not here.
		return this._object.GetProtectedResources();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetProtectedResources(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the location to redirect the user on logout.
		/// </summary>
		[DefaultValue("https://www.vendor.example")]
		[Category("SAMLSPServer")]
		[Description("Specifies the location to redirect the user on logout.")]
		[Browsable(true)]
		public string RedirectOnLogoutPage
		{
		get 
		{
		try 
		{
		// The constructor seeds this with a fixed URL that matches the DefaultValue attribute
		// above.
		return this._object.GetRedirectOnLogoutPage();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetRedirectOnLogoutPage(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The canonicalization method to use in the signature.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("The canonicalization method to use in the signature.")]
		[Browsable(true)]
		public string SigCanonicalizationMethod
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetSigCanonicalizationMethod();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSigCanonicalizationMethod(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The digest method to use.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("The digest method to use.")]
		[Browsable(true)]
		public string SigDigestMethod
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetSigDigestMethod();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSigDigestMethod(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The signature method to use.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("The signature method to use.")]
		[Browsable(true)]
		public string SigMethod
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetSigMethod();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSigMethod(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies whether to sign artifact resolution requests.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Specifies whether to sign artifact resolution requests.")]
		[Browsable(true)]
		public bool SignArtifactResolveRequests
		{
		get 
		{
		try 
		{
		// Starts false.
		return this._object.GetSignArtifactResolveRequests();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSignArtifactResolveRequests(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies whether to sign Authn requests.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Specifies whether to sign Authn requests.")]
		[Browsable(true)]
		public bool SignAuthnRequests
		{
		get 
		{
		try 
		{
		// Starts false.
		return this._object.GetSignAuthnRequests();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSignAuthnRequests(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies whether to sign Logout requests.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Specifies whether to sign Logout requests.")]
		[Browsable(true)]
		public bool SignLogoutRequests
		{
		get 
		{
		try 
		{
		// Starts false.
		return this._object.GetSignLogoutRequests();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSignLogoutRequests(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies whether to sign the metadata.
		/// </summary>
		[DefaultValue(false)]
		[Category("SAMLSPServer")]
		[Description("Specifies whether to sign the metadata.")]
		[Browsable(true)]
		public bool SignMetadata
		{
		get 
		{
		try 
		{
		// Starts false.
		return this._object.GetSignMetadata();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSignMetadata(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// The URL of the single logout service.
		/// </summary>
		[DefaultValue("/sp/SingleLogoutService")]
		[Category("SAMLSPServer")]
		[Description("The URL of the single logout service.")]
		[Browsable(true)]
		public string SingleLogoutService
		{
		get 
		{
		try 
		{
		// Initial value "/sp/SingleLogoutService" comes from the constructor.
		return this._object.GetSingleLogoutService();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSingleLogoutService(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Defines single logout service bindings.
		/// </summary>
		[DefaultValue("+Artifact,+POST,+Redirect")]
		[Category("SAMLSPServer")]
		[Description("Defines single logout service bindings.")]
		[Browsable(true)]
		public string SingleLogoutServiceBindings
		{
		get 
		{
		try 
		{
		// Starts as "+Artifact,+POST,+Redirect", the same value as the assertion consumer
		// bindings.
		return this._object.GetSingleLogoutServiceBindings();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSingleLogoutServiceBindings(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the IdP to SP binding to use.
		/// </summary>
		[DefaultValue(SamlspserverSPToIDPBindings.csbtRedirect)]
		[Category("SAMLSPServer")]
		[Description("Specifies the IdP to SP binding to use.")]
		[Browsable(true)]
		public SamlspserverSPToIDPBindings SPToIDPBinding
		{
		get 
		{
		try 
		{
		// Cast from the engine's integer with no range check.
		return (SamlspserverSPToIDPBindings) this._object.GetSPToIDPBinding();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetSPToIDPBinding((int) value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		/// <summary>
		/// Specifies the base URL of this SP server.
		/// </summary>
		[DefaultValue("")]
		[Category("SAMLSPServer")]
		[Description("Specifies the base URL of this SP server.")]
		[Browsable(true)]
		public string URL
		{
		get 
		{
		try 
		{
		// Starts as "", set in the constructor.
		return this._object.GetURL();
		}
		catch (SBBase.CoreException e) 
		{
		throw new SecureBlackboxSamlspserverException(e);
		}
		}
		set 
		{
		try 
		{
		this._object.SetURL(value);
		} 
		catch (SBBase.CoreException e) 
		{
		throw new nsoftware.SecureBlackbox.SecureBlackboxSamlspserverException(e);
		} 
		}
		}

		#region Methods

		/// <summary>
		/// Like every public method here, it first registers the stored key once if the constructor
		/// did not. The exact, case-sensitive string "NodeID" is then answered from SBBase.NodeInfo
		/// without touching the engine. Every other string goes to the engine's Config.
		/// </summary>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}

			if (configurationString == "NodeID")
			{
			return SBBase.NodeInfo.GetNodeID();
			}
			try 
			{
				return this._object.Config(configurationString);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}


		/// <summary>
		/// Settles the license if needed, then forwards both strings and returns the engine's
		/// result string.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				return this._object.DoAction(actionID, actionParams);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		
		
		/// <summary>
		/// Returns the engine's per-connection buffer for connectionID, after the same one-time
		/// license step.
		/// </summary>
		public byte[] GetClientBuffer(long connectionID) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				return this._object.GetClientBuffer(connectionID);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Forwards the property name to the engine after the license step.
		/// </summary>
		public string GetProviderProperty(string name) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				return this._object.GetProviderProperty(name);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Loads identity-provider metadata from a file path, with engine errors converted to the
		/// component exception.
		/// </summary>
		public void LoadIDPMetadata(string fileName) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.LoadIDPMetadata(fileName);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Stream variant of LoadIDPMetadata. The stream is passed through, and this wrapper
		/// neither opens nor closes it.
		/// </summary>
		public void LoadIDPMetadataFromStream(System.IO.Stream stream) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.LoadIDPMetadataFromStream(stream);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Passes the request bytes to the engine and returns its response bytes, after the license
		/// step.
		/// </summary>
		public byte[] ProcessGenericRequest(byte[] request) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				return this._object.ProcessGenericRequest(request);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Writes the metadata to the named file through the engine.
		/// </summary>
		public void SaveMetadata(string fileName) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.SaveMetadata(fileName);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Stream variant of SaveMetadata. The caller keeps ownership of the stream.
		/// </summary>
		public void SaveMetadataToStream(System.IO.Stream stream) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.SaveMetadataToStream(stream);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Replaces the engine's buffer for connectionID, the counterpart of GetClientBuffer.
		/// </summary>
		public void SetClientBuffer(long connectionID, byte[] value) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.SetClientBuffer(connectionID, value);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Forwards name and value to the engine after the license step.
		/// </summary>
		public void SetProviderProperty(string name, string value) {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.SetProviderProperty(name, value);
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Settles the license once if needed and then asks the engine to begin serving. A
		/// CoreException here means the server did not start and surfaces as
		/// SecureBlackboxSamlspserverException.
		/// </summary>
		public void Start() {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.Start();
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}
		

		/// <summary>
		/// Also runs the one-time license step before forwarding, so calling Stop first on a fresh
		/// instance still registers the key.
		/// </summary>
		public void Stop() {
			if (!rtk_pass) {
				SBBase.Licensing.SetRuntimeLicense(802, typeof(Samlspserver), this.rtk);
				this.rtk_pass = true;
			}
			try 
			{
				this._object.Stop();
			} 
			catch (SBBase.CoreException e) 
			{
				throw new SecureBlackboxSamlspserverException(e);
			}
		}

		#endregion

		#region Client Runtime Protection
		/// <summary>
		/// License returned by plain LicenseManager.Validate in the constructor. It is null in
		/// every other licensing branch and after MyDispose.
		/// </summary>
		private License lob;
        /// <summary>
        /// Control behind InvokeThrough. When it is null, or the caller is already on its thread,
        /// handlers run directly.
        /// </summary>
        private Control invoker;

        #endregion
    }
	
	
}
