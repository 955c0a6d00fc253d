/*
 * Serves as the base for SAML providers. It holds endpoint URLs, service bindings, session and
 * cookie settings, timing limits, a signing key and three certificates, and event slots that
 * subclasses raise through the Do, Handle and Report helpers. The constructor and Clear write the
 * same default values. Destroy frees the key and certificates before the base teardown, and Clear
 * frees them as part of a reset. The session manager and artifact storage are only held by
 * reference: they are nulled by Clear and never freed here.
 */
using System;
using SBBaseClasses;
using SBPublicKeyCrypto;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBXMLSAMLBind;
using SBXMLSAMLCore;

namespace SBXMLSAMLCommon
{
	public abstract class TElSAMLBaseProvider : TElTransportControlBase
	{
		protected internal string FServerName;

		protected internal TElCustomSessionManager FSessionMgr;

		protected internal string FURL;

		protected internal string FSLS;

		protected internal string FARS;

		protected internal string FMetadataURL;

		/// <summary>
		/// These binding sets are stored as short values. Their defaults come from the constructor
		/// and Clear, so a change to a default has to be made in both places.
		/// </summary>
		protected internal short FSLSBindings;

		protected internal short FARSBindings;

		protected internal string FSessionCookieName;

		protected internal string FSAMLSessionCookieName;

		protected internal TSBSAMLAccessLevel FAccessLevel;

		protected internal int FSessionTTL;

		protected internal int FSAMLSessionTTL;

		protected internal int FMaxIssueInstantTimeDiff;

		/// <summary>
		/// The provider owns this key and the three certificates below. They enter through the
		/// setters and are freed in Destroy and Clear.
		/// </summary>
		protected internal TElPublicKeyMaterial FSigningKey;

		protected internal TElX509Certificate FSigningCertificate;

		protected internal TElX509Certificate FEncryptionCertificate;

		protected internal TElX509Certificate FMetaSigningCertificate;

		protected internal TElCustomArtifactStorage FArtifactStorage;

		protected internal bool FSignMetadata;

		/// <summary>
		/// Each event field holds a multicast delegate that the add/remove accessors build. A null
		/// field means there are no subscribers, and every raiser checks for that first.
		/// </summary>
		protected internal TSBSAMLSignatureHandlerPreparedEvent FOnSignatureHandlerPrepared;

		protected internal TSBSAMLRedirectSignatureFoundEvent FOnRedirectSignatureFound;

		protected internal TSBSAMLRedirectSignatureValidatedEvent FOnRedirectSignatureValidated;

		protected internal TSBSAMLResourceRequestedEvent FOnResourceRequested;

		protected internal TSBSAMLResourceOpenEvent FOnResourceOpen;

		protected internal TSBSAMLResourceReadEvent FOnResourceRead;

		protected internal TSBSAMLResourceWriteEvent FOnResourceWrite;

		protected internal TSBSAMLResourceCloseEvent FOnResourceClose;

		protected internal TSBSAMLErrorEvent FOnError;

		protected internal TSBSAMLSignatureValidationPolicy FSignatureValidationPolicy;

		/// <summary>
		/// The provider stores a private clone of the key. The caller keeps ownership of the object
		/// it passes in, and the provider frees only its own copy when the key is replaced, cleared
		/// or destroyed.
		/// </summary>
		protected internal void SetSigningKey(TElPublicKeyMaterial Key)
		{
			// Passing the key that is already stored must return here. Otherwise the old key would
			// be freed first, and the following Clone would run on a freed object.
			if (Key == FSigningKey)
			{
				return;
			}
			if (FSigningKey != null)
			{
				object OldKey = FSigningKey;
				SBUtils.__Global.FreeAndNil(ref OldKey);
				FSigningKey = OldKey as TElPublicKeyMaterial;
			}
			// A null argument leaves the field null after the current key is freed. That is how
			// the signing key is removed.
			FSigningKey = (Key != null) ? (Key.Clone() as TElPublicKeyMaterial) : null;
		}

		/// <summary>
		/// The field is passed by reference to the shared SetCertificate helper, so the helper
		/// decides how the old certificate is replaced. Destroy and Clear free whatever ends up in
		/// the field.
		/// </summary>
		protected internal void SetSigningCertificate(TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FSigningCertificate, Cert);
		}

		protected internal void SetEncryptionCertificate(TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FEncryptionCertificate, Cert);
		}

		protected internal void SetMetaSigningCertificate(TElX509Certificate Cert)
		{
			__Global.SetCertificate(ref FMetaSigningCertificate, Cert);
		}

		/// <summary>
		/// This lets subscribers adjust a signature handler before it is used. The flag is passed
		/// through unchanged, and with no subscriber nothing happens.
		/// </summary>
		protected internal void DoSignatureHandlerPrepared(TElSAMLSignatureHandler Handler, bool VerifyingHandler)
		{
			if (FOnSignatureHandlerPrepared != null)
			{
				FOnSignatureHandlerPrepared(this, Handler, VerifyingHandler);
			}
		}

		/// <summary>
		/// Subscribers get the issuer and the sender cast with "as", so a sender that is not a
		/// redirect binding reaches them as null. URL, algorithm, signature bytes and KeyFound are
		/// not forwarded.
		/// </summary>
		protected internal bool HandleRedirectBinderSignatureFound(object Sender, string Issuer, string URL, string SignatureAlg, byte[] Signature, bool KeyFound)
		{
			// The result defaults to true. Only a subscriber that writes false through the ref
			// parameter changes the outcome.
			bool Result = true;
			if (FOnRedirectSignatureFound != null)
			{
				FOnRedirectSignatureFound(this, Issuer, (Sender as TElSAMLRedirectBinding), ref Result);
			}
			return Result;
		}

		protected internal bool HandleRedirectBinderBeforeSigValidate(object Sender, string Issuer, string URL, string SigAlgorithm, TElPublicKeyCrypto Crypto)
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// The verification result from the binding goes to subscribers by reference, and whatever
		/// they leave in it is returned. Without a subscriber the incoming result passes through
		/// unchanged.
		/// </summary>
		protected internal TSBPublicKeyVerificationResult HandleRedirectBinderAfterSigValidate(object Sender, string Issuer, string URL, string SigAlgorithm, TElPublicKeyCrypto Crypto, TSBPublicKeyVerificationResult LastValidationResult)
		{
			if (FOnRedirectSignatureValidated != null)
			{
				FOnRedirectSignatureValidated(this, Issuer, (Sender as TElSAMLRedirectBinding), Crypto, ref LastValidationResult);
			}
			TSBPublicKeyVerificationResult Result = LastValidationResult;
			return Result;
		}

		/// <summary>
		/// With no error subscriber the report is dropped. Nothing is thrown, so callers that must
		/// stop on a fatal error have to do so themselves.
		/// </summary>
		protected internal void ReportError(int Code, string Description, bool Fatal, bool Remote)
		{
			if (FOnError != null)
			{
				FOnError(this, Code, Description, Fatal, Remote);
			}
		}

		public TElSAMLBaseProvider() : base()
		{
			FServerName = "";
			FURL = SBStrUtils.__Global.EmptyString;
			// These defaults are repeated in Clear. Cookie names are not set here, so they start
			// as null until they are assigned.
			FSessionTTL = 600000;
			FSAMLSessionTTL = 7200000;
			FMaxIssueInstantTimeDiff = 30000;
			FSignMetadata = false;
			FSessionMgr = null;
			FSLSBindings = 56;
			FARSBindings = 2;
			FSLS = "";
			FARS = "";
			FMetadataURL = "";
			FAccessLevel = TSBSAMLAccessLevel.salDomain;
			FSigningCertificate = null;
			FEncryptionCertificate = null;
			FMetaSigningCertificate = null;
			FArtifactStorage = null;
			FSigningKey = null;
			FSignatureValidationPolicy = TSBSAMLSignatureValidationPolicy.svpAuto;
		}

		/// <summary>
		/// The key and certificates are freed before base.Destroy, so the owned objects are gone
		/// before the base class finishes its own teardown.
		/// </summary>
		public override void Destroy()
		{
			// FreeAndNil needs an object reference. Each typed field is therefore copied to a
			// temporary and the result is cast back, which leaves the field as FreeAndNil left it.
			object Temp = FSigningKey;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningKey = Temp as TElPublicKeyMaterial;
			Temp = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningCertificate = Temp as TElX509Certificate;
			Temp = FEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FEncryptionCertificate = Temp as TElX509Certificate;
			Temp = FMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMetaSigningCertificate = Temp as TElX509Certificate;
			base.Destroy();
		}

		/// <summary>
		/// This restores the constructor's defaults and frees the owned key and certificates. It
		/// leaves the signature validation policy, the cookie names and all event subscriptions as
		/// they were.
		/// </summary>
		public virtual void Clear()
		{
			FServerName = "";
			FURL = SBStrUtils.__Global.EmptyString;
			FSessionTTL = 600000;
			FSAMLSessionTTL = 7200000;
			FMaxIssueInstantTimeDiff = 30000;
			FSignMetadata = false;
			FSessionMgr = null;
			FSLSBindings = 56;
			FARSBindings = 2;
			FSLS = "";
			FARS = "";
			FMetadataURL = "";
			FAccessLevel = TSBSAMLAccessLevel.salDomain;
			object Temp = FSigningKey;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningKey = Temp as TElPublicKeyMaterial;
			Temp = FSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FSigningCertificate = Temp as TElX509Certificate;
			Temp = FEncryptionCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FEncryptionCertificate = Temp as TElX509Certificate;
			Temp = FMetaSigningCertificate;
			SBUtils.__Global.FreeAndNil(ref Temp);
			FMetaSigningCertificate = Temp as TElX509Certificate;
			// The artifact storage is only dereferenced, not freed, because the provider never
			// owned it.
			FArtifactStorage = null;
		}

		public string ServerName { get { return FServerName; } set { FServerName = value; } }

		public TElCustomSessionManager SessionManager { get { return FSessionMgr; } set { FSessionMgr = value; } }

		public string URL { get { return FURL; } set { FURL = value; } }

		public short SingleLogoutServiceBindings { get { return FSLSBindings; } set { FSLSBindings = value; } }

		/// <summary>
		/// This property has a getter only. The artifact resolution bindings keep the default from
		/// the constructor or Clear unless a subclass writes the field.
		/// </summary>
		public short ArtifactResolutionServiceBindings { get { return FARSBindings; } }

		public string MetadataURL { get { return FMetadataURL; } set { FMetadataURL = value; } }

		public string SingleLogoutService { get { return FSLS; } set { FSLS = value; } }

		public string ArtifactResolutionService { get { return FARS; } set { FARS = value; } }

		public string SessionCookieName { get { return FSessionCookieName; } set { FSessionCookieName = value; } }

		public string SAMLSessionCookieName { get { return FSAMLSessionCookieName; } set { FSAMLSessionCookieName = value; } }

		public TSBSAMLAccessLevel AccessLevel { get { return FAccessLevel; } set { FAccessLevel = value; } }

		public int SessionTTL { get { return FSessionTTL; } set { FSessionTTL = value; } }

		public int SAMLSessionTTL { get { return FSAMLSessionTTL; } set { FSAMLSessionTTL = value; } }

		public int MaxIssueInstantTimeDiff { get { return FMaxIssueInstantTimeDiff; } set { FMaxIssueInstantTimeDiff = value; } }

		/// <summary>
		/// The getter returns the provider's own clone, which Destroy and Clear free. A caller that
		/// needs the key beyond the provider's lifetime should clone it.
		/// </summary>
		public TElPublicKeyMaterial SigningKey { get { return FSigningKey; } set { SetSigningKey(value); } }

		/// <summary>
		/// Setting a certificate goes through the SetCertificate helper, and the stored certificate
		/// is freed by Destroy and Clear.
		/// </summary>
		public TElX509Certificate SigningCertificate { get { return FSigningCertificate; } set { SetSigningCertificate(value); } }

		public TElX509Certificate EncryptionCertificate { get { return FEncryptionCertificate; } set { SetEncryptionCertificate(value); } }

		public TElX509Certificate MetaSigningCertificate { get { return FMetaSigningCertificate; } set { SetMetaSigningCertificate(value); } }

		public TElCustomArtifactStorage ArtifactStorage { get { return FArtifactStorage; } set { FArtifactStorage = value; } }

		public bool SignMetadata { get { return FSignMetadata; } set { FSignMetadata = value; } }

		public TSBSAMLSignatureValidationPolicy SignatureValidationPolicy { get { return FSignatureValidationPolicy; } set { FSignatureValidationPolicy = value; } }

		/// <summary>
		/// Handlers accumulate through Delegate.Combine. Delegate.Remove drops the last matching
		/// occurrence, so a handler that was added twice has to be removed twice.
		/// </summary>
		public event TSBSAMLSignatureHandlerPreparedEvent OnSignatureHandlerPrepared { add { FOnSignatureHandlerPrepared = (TSBSAMLSignatureHandlerPreparedEvent)Delegate.Combine(FOnSignatureHandlerPrepared, value); } remove { FOnSignatureHandlerPrepared = (TSBSAMLSignatureHandlerPreparedEvent)Delegate.Remove(FOnSignatureHandlerPrepared, value); } }

		public event TSBSAMLRedirectSignatureFoundEvent OnRedirectSignatureFound { add { FOnRedirectSignatureFound = (TSBSAMLRedirectSignatureFoundEvent)Delegate.Combine(FOnRedirectSignatureFound, value); } remove { FOnRedirectSignatureFound = (TSBSAMLRedirectSignatureFoundEvent)Delegate.Remove(FOnRedirectSignatureFound, value); } }

		public event TSBSAMLRedirectSignatureValidatedEvent OnRedirectSignatureValidated { add { FOnRedirectSignatureValidated = (TSBSAMLRedirectSignatureValidatedEvent)Delegate.Combine(FOnRedirectSignatureValidated, value); } remove { FOnRedirectSignatureValidated = (TSBSAMLRedirectSignatureValidatedEvent)Delegate.Remove(FOnRedirectSignatureValidated, value); } }

		public event TSBSAMLResourceRequestedEvent OnResourceRequested { add { FOnResourceRequested = (TSBSAMLResourceRequestedEvent)Delegate.Combine(FOnResourceRequested, value); } remove { FOnResourceRequested = (TSBSAMLResourceRequestedEvent)Delegate.Remove(FOnResourceRequested, value); } }

		public event TSBSAMLResourceOpenEvent OnResourceOpen { add { FOnResourceOpen = (TSBSAMLResourceOpenEvent)Delegate.Combine(FOnResourceOpen, value); } remove { FOnResourceOpen = (TSBSAMLResourceOpenEvent)Delegate.Remove(FOnResourceOpen, value); } }

		public event TSBSAMLResourceReadEvent OnResourceRead { add { FOnResourceRead = (TSBSAMLResourceReadEvent)Delegate.Combine(FOnResourceRead, value); } remove { FOnResourceRead = (TSBSAMLResourceReadEvent)Delegate.Remove(FOnResourceRead, value); } }

		public event TSBSAMLResourceWriteEvent OnResourceWrite { add { FOnResourceWrite = (TSBSAMLResourceWriteEvent)Delegate.Combine(FOnResourceWrite, value); } remove { FOnResourceWrite = (TSBSAMLResourceWriteEvent)Delegate.Remove(FOnResourceWrite, value); } }

		public event TSBSAMLResourceCloseEvent OnResourceClose { add { FOnResourceClose = (TSBSAMLResourceCloseEvent)Delegate.Combine(FOnResourceClose, value); } remove { FOnResourceClose = (TSBSAMLResourceCloseEvent)Delegate.Remove(FOnResourceClose, value); } }

		public event TSBSAMLErrorEvent OnError { add { FOnError = (TSBSAMLErrorEvent)Delegate.Combine(FOnError, value); } remove { FOnError = (TSBSAMLErrorEvent)Delegate.Remove(FOnError, value); } }
	}
}
