/*
 * Builds SAML messages by wrapping a SamlMessageWriter held in obj, exposing its state as
 * properties and its operations as methods. Every accessor and method forwards to that writer and
 * turns SecureBlackboxErrorBase into the exception types callers see. The constructor runs in a
 * fixed order: it registers with an optional container, connects NeoOuterLayerEndpoint, creates
 * the writer with a shared sync object and seeds two defaults, then handles the runtime key. The
 * key is pushed to NeoOuterLayerEndpoint whenever it is set or fetched. The public Fire methods
 * raise OnError, OnNotification and OnSupercoreIntercept, storing any handler exception on the
 * writer instead of rethrowing it.
 */
using nsoftware;
using System;
using System.ComponentModel;
using Core;
using Neo;
using System.IO;

namespace nsoftware.SecureBlackbox {
    public class SAMLWriter : IDisposable, IErrorMessageEvents, ISupercoreEvents
    {
        /// <summary>
        /// Created in the constructor and passed to the SamlMessageWriter constructor; this class
        /// reads it nowhere else, since SyncRoot goes through the writer's context accessors.
        /// </summary>
        private object syncObj;

		/// <summary>
		/// Holds the runtime key last supplied or fetched. A null or empty value counts as none
		/// cached, which makes the RuntimeLicense getter query RuntimeKeyStore again.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Gate for the one-time key check. While false, the next public method runs
		/// RuntimeKeyStore.CheckKey with the current rtk and then sets it. If CheckKey throws, the
		/// flag stays false and the following call checks again.
		/// </summary>
		private bool rtk_pass;

		/// <summary>
		/// Disposed and set to null in MyDispose; the null-conditional call there tolerates it
		/// never having been assigned.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// The inner writer that every property and method delegates to; it receives this instance
		/// and syncObj when constructed.
		/// </summary>
		private SamlMessageWriter obj;
		private static readonly object licenseManagerLock = new object();

        private static object httpCtx = null;
        private static object GetHttpContextBase() { return null; }
        /// <summary>
        /// Returns httpCtx when it is non-null, otherwise the result of GetHttpContextBase; any
        /// exception raised on the way yields null instead.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {}
            return null;
        }

        /// <summary>
        /// Handler signatures for the three events. Each handler receives this SAMLWriter as sender
        /// and an argument object filled in by the matching Fire method.
        /// </summary>
        public delegate void OnErrorHandler(object sender, SAMLWriterErrorEventArgs e);
        public delegate void OnNotificationHandler(object sender, SAMLWriterNotificationEventArgs e);
        public delegate void OnSupercoreInterceptHandler(object sender, SAMLWriterSupercoreInterceptEventArgs e);
		
	    /// <summary>
	    /// The parameterless and key-only overloads pass a null container, and every overload ends
	    /// in the two-argument constructor.
	    /// </summary>
	    public  SAMLWriter() : this((System.ComponentModel.IContainer)null, null) {}
		
	    public  SAMLWriter(String rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

		public SAMLWriter(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// A non-null rtk is stored, checked and pushed to NeoOuterLayerEndpoint at once, so later
		/// method calls skip the check. With a null rtk and FeatureFlags unsupported, rtk_pass
		/// stays false, and the first public method call runs the check with whatever rtk holds by
		/// then.
		/// </summary>
		public SAMLWriter(System.ComponentModel.IContainer container, String rtk) {
			  
			if (container != null) {
        // A handle for the component is added to the container before the inner writer exists. If
        // construction fails later, the container already holds it.
        container.Add(new ContainerHandle(this));
			}

      // Connect to Supercore.
      NeoOuterLayerEndpoint.ConnectToSupercore();
			// A SecureBlackboxErrorBase thrown while the writer is set up is caught and dropped,
			// so the key handling below still runs; exceptions of other types leave the
			// constructor.
			try {
				syncObj = new Object();
				obj = new SamlMessageWriter(this, syncObj);
				
          // These initial values match the DefaultValue attributes of FIPSMode (false) and Profile
          // (""), whose accessors read GetDirty and GetValue on the writer.
          obj.SetDirty(false);
        
          obj.SetValue("");
			} catch (SecureBlackboxErrorBase e) {
			}

      // When FeatureFlags.IsSupported() returns true, the key check is skipped and any rtk
      // argument is neither stored nor forwarded to NeoOuterLayerEndpoint.
      if (FeatureFlags.IsSupported()) {
        this.rtk_pass = true;
      }
      else if (rtk != null) {
        this.rtk = rtk;
        // If CheckKey throws, the exception leaves the constructor before rtk_pass is set or the
        // key reaches NeoOuterLayerEndpoint.
        RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
        this.rtk_pass = true;

        // Neo integration.
        NeoOuterLayerEndpoint.SetRtk(rtk);
      }
		}

		/// <summary>
		/// Runs only on the disposing path. Because lob is set to null, a second call skips it
		/// through the null-conditional operator.
		/// </summary>
		private void MyDispose() {
			lob?.Dispose();
			lob = null;
			obj?.Dispose();
		}

        [Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("SAMLWriter")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// Returns a cached non-empty key directly. Otherwise it asks RuntimeKeyStore.GetKey
			// and caches the answer, ignoring any exception and the code written to e. The key
			// goes to NeoOuterLayerEndpoint only when non-empty. Example: rtk is "" and GetKey
			// returns null, so the getter returns "", leaves the endpoint untouched, and asks
			// GetKey again on the next read.
			get { 
				if (rtk != null && rtk.Length > 0) { 
					return rtk; 
				}
				try {
					int e = 0;
			        rtk = RuntimeKeyStore.GetKey(788, typeof(SAMLWriter), ref e);
				} catch (Exception) {}

                // Neo integration.
                if (!string.IsNullOrEmpty(rtk)) {
                    NeoOuterLayerEndpoint.SetRtk(rtk);
                }

                if (rtk != null) {
                    return rtk;
                }
				return "";
			}
			// The value "-" clears the cached key and sends an empty key to the endpoint. Null or
			// "" is ignored, leaving the previous key in place, and any other string replaces it.
			// Setting the key does not reset rtk_pass, so a check that has already run is not
			// repeated with the new key.
			set {
				if (value == "-") {
					rtk = null;
                    // Neo integration.
                    NeoOuterLayerEndpoint.SetRtk("");
					return;
				}
				if (value != null && value.Length > 0) {
					rtk = value;
                    // Neo integration.
                    NeoOuterLayerEndpoint.SetRtk(rtk);
				}
			}
		}

		/// <summary>
		/// Resources are released only when disposing is true; a call with false does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
				MyDispose();
			}
        }

        /// <summary>
        /// Releases through Dispose(true), then tells the runtime that no finalizer needs to run
        /// for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        

        [Description("Fires to report an error condition.")]
        public event OnErrorHandler OnError;
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        [Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Object SyncRoot {
            // Both accessors go straight to the writer's context and, unlike the other properties,
            // translate no exceptions.
            get { return obj.GetContext(); }
            set { obj.SetContext(value); }
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, Object sbbObj) {
			if (OnSupercoreIntercept != null) {
				var eventArg = new SAMLWriterSupercoreInterceptEventArgs();
				// Charset on every event argument object comes from the writer's GetName.
				eventArg.Charset = obj.GetName();
				eventArg._opId = opId; eventArg._id = id; eventArg._obj = sbbObj; 
				try {
					OnSupercoreIntercept(this, eventArg);
				}
				catch (Exception e) {
					var se = new SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + e.Message);
					if (OnError != null) {
						var errEventArg = new SAMLWriterErrorEventArgs();
						errEventArg._ErrorCode = se.GetErrorCode();
						errEventArg._Description = se.GetDescription();
						OnError(this, errEventArg);
					}
					obj.SetError(se);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				var eventArg = new SAMLWriterErrorEventArgs();
				eventArg.Charset = obj.GetName();
				eventArg._ErrorCode = errorCode; eventArg._Description = description; 
				try {
					OnError(this, eventArg);
				}
				catch (Exception e) {
					var se = new SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.SetError(se);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				var eventArg = new SAMLWriterNotificationEventArgs();
				eventArg.Charset = obj.GetName();
				eventArg._EventID = eventID; eventArg._EventParam = eventParam; 
				try {
					OnNotification(this, eventArg);
				}
				catch (Exception e) {
					var se = new SecureBlackboxErrorBase(e, -1, "An unhandled error occurred in the Notification event handler: " + e.Message);
					if (OnError != null) {
						var errEventArg = new SAMLWriterErrorEventArgs();
						errEventArg._ErrorCode = se.GetErrorCode();
						errEventArg._Description = se.GetDescription();
						OnError(this, errEventArg);
					}
					obj.SetError(se);
				}
			}
		}






		[Description("Provides access to the Artifact element of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLArtifact Artifact {
          // Pattern shared by the object-valued properties: each get wraps the writer's current
          // state in a new wrapper, so two reads return different wrapper instances. Null state
          // gives null, and SecureBlackboxErrorBase is rethrown as
          // SecureBlackboxSAMLWriterException.
          get { try { ArtifactState ret = obj.GetArtifact(); return (ret != null ? new SAMLArtifact(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          // The setter hands the wrapper's unwrapped state to the writer, and null is passed
          // through as null.
          set { try { obj.SetArtifact(value != null ? value.Unwrap() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeArtifact() { return Artifact != null; }

		[Browsable(false)]
		[Description("Contains assertion information.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLAssertion Assertion {
          // Read-only view backed by GetAssertionSource; it has no setter, so changes go through
          // the wrapper returned here.
          get { try { AssertionCore ret = obj.GetAssertionSource(); return (ret != null ? new SAMLAssertion(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAssertion() { return false; }

		[Description("Contains a list of attributes to be added to the created object.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLAttributeList Attributes {
          // List properties differ from the object properties in one way: their errors are
          // rethrown as SecureBlackboxException, not SecureBlackboxSAMLWriterException. The setter
          // casts GetUnderlyingObject to SamlAttributeCollection, and an InvalidCastException from
          // that cast is not translated.
          get { try { SamlAttributeCollection ret = obj.GetAttributeStatements(); return (ret != null ? new SAMLAttributeList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetAttributeStatements(value != null ? (SamlAttributeCollection)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Provides access to the AuthnQuery SAML element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLAuthnQuery AuthnQuery {
          // Backed by GetAuthnQuery, and like the other read-only views it allocates a new wrapper
          // on each read.
          get { try { AuthnQueryState ret = obj.GetAuthnQuery(); return (ret != null ? new SAMLAuthnQuery(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthnQuery() { return false; }

		[Description("Publishes the properties of AuthnRequest element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLAuthnRequest AuthnRequest {
          // Backed by GetAuthnRequest; it returns null when the writer holds no request state.
          get { try { AuthnRequestState ret = obj.GetAuthnRequest(); return (ret != null ? new SAMLAuthnRequest(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthnRequest() { return false; }

		[Description("Provides access to AuthzDecisionQuery element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLAuthzDecisionQuery AuthzDecisionQuery {
          // Backed by the writer's GetAuthzDecision.
          get { try { AuthzDecisionQueryState ret = obj.GetAuthzDecision(); return (ret != null ? new SAMLAuthzDecisionQuery(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeAuthzDecisionQuery() { return false; }

		[Description("Provides access to the binding settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLBinding Binding {
          // Backed by GetBinding; no setter exists, so binding settings change only through the
          // returned wrapper.
          get { try { BindingState ret = obj.GetBinding(); return (ret != null ? new SAMLBinding(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeBinding() { return false; }

		[Description("Contains a private key to sign the redirect binding requests.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public CryptoKey BindingKey {
          // Backed by the writer's GetEncryptionKey and SetEncryptionKey; EncryptionCertificate
          // uses its own pair of accessors.
          get { try { CryptoKey2 ret = obj.GetEncryptionKey(); return (ret != null ? new CryptoKey(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetEncryptionKey(value != null ? value.Unwrap() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeBindingKey() { return BindingKey != null; }

		[Description("Contains a list of conditions for the created SAML object.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLConditionList Conditions {
          // Same list pattern as Attributes, with ConditionCollection as the cast target in the
          // setter.
          get { try { ConditionCollection ret = obj.GetConditionList(); return (ret != null ? new SAMLConditionList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetConditionList(value != null ? (ConditionCollection)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Sets the encryption certificate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public Certificate EncryptionCertificate {
          // Backed by GetEncryptionCertificate and SetEncryptionCertificate, kept apart from
          // SigningCertificate's GetSignatureCertificate.
          get { try { CertificateEntry ret = obj.GetEncryptionCertificate(); return (ret != null ? new Certificate(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetEncryptionCertificate(value != null ? value.Unwrap() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeEncryptionCertificate() { return EncryptionCertificate != null; }

		[Description("Contains the properties of SAML LogoutRequest element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLLogoutRequest LogoutRequest {
          // Backed by the writer's GetLogout.
          get { try { LogoutRequestCore ret = obj.GetLogout(); return (ret != null ? new SAMLLogoutRequest(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeLogoutRequest() { return false; }

		[Description("Provides access to ManageNameIDRequest element.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLManageNameIDRequest ManageNameIDRequest {
          // Backed by the writer's GetManageNameId.
          get { try { NameIdRequestCore ret = obj.GetManageNameId(); return (ret != null ? new SAMLManageNameIDRequest(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeManageNameIDRequest() { return false; }

		[Description("Provides access to the Message element of the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLMessage Message {
          // Backed by the writer's GetSettings.
          get { try { MessageCore ret = obj.GetSettings(); return (ret != null ? new SAMLMessage(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMessage() { return false; }

		[Description("Publishes the properties of NameIDMappingRequest entity.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLNameIDMappingRequest NameIDMappingRequest {
          // Backed by the writer's GetNameIdMapping.
          get { try { NameIdMappingRequestCore ret = obj.GetNameIdMapping(); return (ret != null ? new SAMLNameIDMappingRequest(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeNameIDMappingRequest() { return false; }

		[Description("Provides access to the SAML response object properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLResponse Response {
          // Backed by the writer's GetResponseBuilder.
          get { try { ResponseCore ret = obj.GetResponseBuilder(); return (ret != null ? new SAMLResponse(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponse() { return false; }

		[Description("Provides access to the list of scoping IDP elements.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLIDPEntryList ScopingIDPs {
          // List pattern with IdpEntryCollection as the cast target. AddScopingIDP appends to the
          // same writer through AddIdpEntry.
          get { try { IdpEntryCollection ret = obj.GetIdpEntries(); return (ret != null ? new SAMLIDPEntryList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetIdpEntries(value != null ? (IdpEntryCollection)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Provides access to the SAML security properties.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public SAMLSecuritySettings Security {
          // Backed by the writer's GetHolder, wrapped in a new SAMLSecuritySettings on each read.
          get { try { SettingsData ret = obj.GetHolder(); return (ret != null ? new SAMLSecuritySettings(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSecurity() { return false; }

		[Description("The certificate to be used for signing.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public Certificate SigningCertificate {
          // Backed by GetSignatureCertificate and SetSignatureCertificate, translating errors like
          // the other object properties.
          get { try { CertificateEntry ret = obj.GetSignatureCertificate(); return (ret != null ? new Certificate(ret) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetSignatureCertificate(value != null ? value.Unwrap() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate() { return SigningCertificate != null; }

		[Description("The signing certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public CertificateList SigningChain {
          // Backed by GetCertStorage and SetCertStorage; the setter casts to CertificateList2.
          get { try { CertificateList2 ret = obj.GetCertStorage(); return (ret != null ? new CertificateList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetCertStorage(value != null ? (CertificateList2)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Contains a list of assertion statements.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLAssertionStatementList Statements {
          // List pattern with AssertionStatementCollection as the cast target.
          get { try { AssertionStatementCollection ret = obj.GetStatements(); return (ret != null ? new SAMLAssertionStatementList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetStatements(value != null ? (AssertionStatementCollection)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Provides access to the list of subject confirmation elements.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public SAMLSubjectConfirmationList SubjectConfirmations {
          // List pattern with SubjectConfirmationCollection as the cast target.
          // AddSubjectConfirmation appends through the writer instead.
          get { try { SubjectConfirmationCollection ret = obj.GetSubjectConfirmations(); return (ret != null ? new SAMLSubjectConfirmationList(ret, false, 0) : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
          set { try { obj.SetSubjectConfirmations(value != null ? (SubjectConfirmationCollection)value.GetUnderlyingObject() : null); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex); } }
      }

		[Description("Contains the artifact resolve query.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public string ArtifactResolveQuery {
          // Plain string passed to and from the writer unchanged, including null.
          get { try { return obj.GetArtifactValue(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetArtifactValue(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[DefaultValue(0)]
		[Description("Returns the number of assertions in the message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
		[ReadOnly(true)]
      public int AssertionCount {
          // Read from the writer on every access; nothing is cached in this class.
          get { try { return obj.GetAssertionCount(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		[Category("SAMLWriter")]
      public bool FIPSMode {
          // Backed by GetDirty and SetDirty, which the constructor sets to false.
          get { try { return obj.GetDirty(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetDirty(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[DefaultValue("")]
		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
		[Browsable(true)]
		[Category("SAMLWriter")]
      public string Profile {
          // Backed by GetValue and SetValue, which the constructor sets to "".
          get { try { return obj.GetValue(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetValue(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

		[DefaultValue("")]
		[Description("Contains the References entry of the SAML AssertionIDRequest message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("SAMLWriter")]
      public string References {
          // Backed by GetAssertionIdReferences and SetAssertionIdReferences, passing the string
          // through unchanged.
          get { try { return obj.GetAssertionIdReferences(); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
          set { try { obj.SetAssertionIdReferences(value); } catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } }
      }

      /// <summary>
      /// Key gate repeated in every public method: CheckKey runs once with the current rtk, which
      /// is null if neither a constructor key nor RuntimeLicense supplied one. The writer's int
      /// result is returned unchanged, and statementIndex is forwarded as given.
      /// </summary>
      public int AddAttribute(string attributeName, string attributeValue, string nameFormat, string contentType, int statementIndex) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddAttributeValue(attributeName, attributeValue, nameFormat, contentType, statementIndex); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Forwards to the writer's AddAttributeStatement and returns its int result.
      /// </summary>
      public int AddAttributeStatement() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddAttributeStatement(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// The four strings go to AddAuthenticationStatement in the same order, with no parsing here.
      /// </summary>
      public int AddAuthnStatement(string authnInstant, string sessionIndex, string notOnOrAfter, string classRef) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddAuthenticationStatement(authnInstant, sessionIndex, notOnOrAfter, classRef); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// decision is an int passed through unchecked; the writer decides which values it accepts.
      /// </summary>
      public int AddAuthzDecisionStatement(int decision, string evidence, string resource, string actions) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddAuthzDecisionStatement(decision, evidence, resource, actions); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// conditionType is passed through unchecked, together with conditionValue.
      /// </summary>
      public int AddCondition(int conditionType, string conditionValue) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddCondition(conditionType, conditionValue); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Appends through AddIdpEntry, which feeds the collection ScopingIDPs reads.
      /// </summary>
      public int AddScopingIDP(string name, string providerID, string loc) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddIdpEntry(name, providerID, loc); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Forwards nine strings to the writer's AddSubjectConfirmation in the order received.
      /// </summary>
      public int AddSubjectConfirmation(string method, string address, string recipient, string inResponseTo, string notBefore, string notOnOrAfter, string ID, string dataType, string data) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddSubjectConfirmation(method, address, recipient, inResponseTo, notBefore, notOnOrAfter, ID, dataType, data); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Calls the writer's ClearAssertionData; CompleteAssertion later calls AddAssertion and
      /// returns its int result.
      /// </summary>
      public void BeginAssertion() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { obj.ClearAssertionData(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Returns AddAssertion's int unchanged and leaves any numbering to the writer.
      /// </summary>
      public int CompleteAssertion() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.AddAssertion(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// The exact, case-sensitive string "NodeID" is answered from NodeInfo.NodeIdentity without
      /// reaching the writer; "nodeid" or any longer string goes to HandleConfig. Both paths pass
      /// the key gate first.
      /// </summary>
      public string Config(string configurationString) { 
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

          if (configurationString == "NodeID") {
            return NodeInfo.NodeIdentity.GetNodeId();
          }
          
          try { return obj.HandleConfig(configurationString); }
          catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// contentType goes to PrepareOutput without validation here.
      /// </summary>
      public void CreateNew(int contentType) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { obj.PrepareOutput(contentType); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Both arguments reach the writer's DoAction untouched, and its string result is returned as
      /// is.
      /// </summary>
      public string DoAction(string actionID, string actionParams) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.DoAction(actionID, actionParams); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Forwarded to BuildNameIdentifier with the arguments in the same order, returning the
      /// writer's string.
      /// </summary>
      public string FormatID(string value, string IDType, string format, string nameQualifier, string SPNameQualifier, string SPProvidedID) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.BuildNameIdentifier(value, IDType, format, nameQualifier, SPNameQualifier, SPProvidedID); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// Resets the writer only; rtk, rtk_pass and event subscriptions on this object stay as they
      /// are.
      /// </summary>
      public void Reset() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { obj.Reset(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// The four output methods share the gate. Save returns ToText, SaveBytes returns ToBytes,
      /// and SaveFile and SaveStream write through WriteToFile and WriteToStream.
      /// </summary>
      public string Save() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.ToText(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      public byte[] SaveBytes() {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { return obj.ToBytes(); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// fileName reaches WriteToFile without any check here.
      /// </summary>
      public void SaveFile(string fileName) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

        try { obj.WriteToFile(fileName); }
        catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); }
      }

      /// <summary>
      /// The stream is passed as is; this method neither flushes nor closes it, so the caller keeps
      /// ownership.
      /// </summary>
      public void SaveStream(Stream outStream) {
          if (!rtk_pass) {
              RuntimeKeyStore.CheckKey(788, typeof(SAMLWriter), rtk);
              rtk_pass = true;
          }

				try { obj.WriteToStream(outStream); }
				catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxSAMLWriterException(ex); } 
			}

    }
}
