/*
 * Per-connection worker for a SAML server, built on the SSL server thread. Each DoSrv* method
 * forwards one SAML-level event to the matching handler on the owning server, passing this thread
 * as the sender, and does nothing when that handler is unset. The thread's only state of its own
 * is a verification key. It is set through BindingKey and cleared in Cleanup, and
 * DoSrvBeforeBindingUse pushes it onto redirect bindings, together with the owner's signing key
 * and algorithm, before the owner's handler sees the binding. Subclasses can override the three
 * virtual getters to change which key or algorithm redirect bindings use.
 */
using System;
using SBThreading;
using SBSSLServer;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBPublicKeyCrypto;
using SBX509;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLMetadata;
using SBXMLSAMLBind;
using SBStrUtils;

namespace SBXMLSAMLCommon
{
	public abstract class TElSimpleSAMLServerSessionThread : TElSimpleSSLServerThread
	{
		/// <summary>
		/// Key used to check signatures on incoming redirect messages. While it is null, incoming
		/// redirect bindings get VerifySignatures set to false.
		/// </summary>
		internal TElPublicKeyMaterial FBindingVerificationKey;

		/// <summary>
		/// The `as` cast yields null when the owner is not a TElSimpleSAMLServer, and every DoSrv*
		/// method dereferences the result at once. The owner must therefore be of that type.
		/// </summary>
		internal TElSimpleSAMLServer GetOwner()
		{
			return FOwner as TElSimpleSAMLServer;
		}

		/// <summary>
		/// An explicit SigningKey wins over the key in SigningCertificate. When neither is set the
		/// result is null, and outgoing redirect bindings are then left without a key.
		/// </summary>
		protected internal virtual TElPublicKeyMaterial GetBindingSigningKey()
		{
			if (GetOwner().SigningKey != null)
			{
				return GetOwner().SigningKey;
			}

			if (GetOwner().SigningCertificate != null)
			{
				return GetOwner().SigningCertificate.KeyMaterial;
			}

			return null;
		}

		protected internal virtual TElPublicKeyMaterial GetBindingVerificationKey()
		{
			return FBindingVerificationKey;
		}

		protected internal virtual string GetBindingSignatureAlgorithm()
		{
			return GetOwner().SignatureAlgorithm;
		}

		protected internal void DoSrvSessionCreate(object Sender, TElSAMLSession Session)
		{
			if (GetOwner().FOnSessionCreate != null)
			{
				GetOwner().FOnSessionCreate(this, Session);
			}
		}

		protected internal void DoSrvSessionDestroy(object Sender, TElSAMLSession Session)
		{
			if (GetOwner().FOnSessionDestroy != null)
			{
				GetOwner().FOnSessionDestroy(this, Session);
			}
		}

		protected internal void DoSrvLogout(object Sender, TElSAMLSession Session,
			TElHTTPServerResponseParams ResponseParams, string RelayState)
		{
			if (GetOwner().FOnLogout != null)
			{
				GetOwner().FOnLogout(this, Session, ResponseParams, RelayState);
			}
		}

		protected internal void DoSrvMetadataPrepared(object Sender, TElSAMLMetadata Metadata, ref Boolean Abort)
		{
			if (GetOwner().FOnMetadataPrepared != null)
			{
				GetOwner().FOnMetadataPrepared(this, Metadata, ref Abort);
			}
		}

		protected internal void DoSrvBeforeBindingUse(object Sender, TElSAMLBinding Binding,
			TSBSAMLBindingMode BindingMode)
		{
			// Only redirect bindings get key setup here; every other binding goes straight to the
			// owner's handler.
			if (Binding is TElSAMLRedirectBinding)
			{
				TElPublicKeyMaterial PubKey = null;
				// For incoming traffic, verification is switched on exactly when a verification
				// key exists. For example, with BindingKey null, VerifySignatures becomes false
				// and KeyMaterial is not touched.
				if (BindingMode == TSBSAMLBindingMode.sbmIncomingRequest ||
				    BindingMode == TSBSAMLBindingMode.sbmIncomingResponse)
				{
					PubKey = GetBindingVerificationKey();
					(Binding as TElSAMLRedirectBinding).VerifySignatures = PubKey != null;
				}
				else if (BindingMode == TSBSAMLBindingMode.sbmOutgoingRequest ||
				         BindingMode == TSBSAMLBindingMode.sbmOutgoingResponse)
				{
					// For outgoing traffic the signing key is used and VerifySignatures is left as
					// it was. A mode that is neither incoming nor outgoing leaves PubKey null, so
					// nothing is set.
					PubKey = GetBindingSigningKey();
				}

				if (PubKey != null)
				{
					(Binding as TElSAMLRedirectBinding).KeyMaterial = PubKey;
					// SignatureAlg is assigned only when the algorithm string is non-empty;
					// otherwise the binding keeps whatever algorithm it already had.
					string SigAlg = GetBindingSignatureAlgorithm();
					if (!SBStrUtils.__Global.StringIsEmpty(SigAlg))
					{
						(Binding as TElSAMLRedirectBinding).SignatureAlg = SigAlg;
					}
				}
			}

			// The handler runs after the key setup, so it sees the prepared binding and can
			// override the key, the verify flag or the algorithm.
			if (GetOwner().FOnBeforeBindingUse != null)
			{
				GetOwner().FOnBeforeBindingUse(this, Binding, BindingMode);
			}
		}
		
		protected internal void DoSrvBeforeHTTPSServerUse(object Sender, object HTTPSServer)
		{
			if (GetOwner().FOnBeforeHTTPSServerUse != null)
			{
				GetOwner().FOnBeforeHTTPSServerUse(this, HTTPSServer);
			}
		}

		protected internal void DoSrvBeforeHTTPSClientUse(object Sender, object HTTPSClient)
		{
			if (GetOwner().FOnBeforeHTTPSClientUse != null)
			{
				GetOwner().FOnBeforeHTTPSClientUse(this, HTTPSClient);
			}
		}

		protected internal void DoSrvRequestPrepared(object Sender, TElSAMLRequestAbstractType Request)
		{
			if (GetOwner().FOnRequestPrepared != null)
			{
				GetOwner().FOnRequestPrepared(this, Request);
			}
		}

		protected internal void DoSrvResponsePrepared(object Sender, TElSAMLStatusResponseType Request)
		{
			if (GetOwner().FOnResponsePrepared != null)
			{
				GetOwner().FOnResponsePrepared(this, Request);
			}
		}

		protected internal void DoSrvResponseReceived(object Sender, TElSAMLStatusResponseType Response,
			ref Boolean Accept)
		{
			if (GetOwner().FOnResponseReceived != null)
			{
				GetOwner().FOnResponseReceived(this, Response, ref Accept);
			}
		}

		protected internal void DoSrvRequestReceived(object Sender, TElSAMLRequestAbstractType Request, ref Boolean Accept)
		{
			if (GetOwner().FOnRequestReceived != null)
			{
				GetOwner().FOnRequestReceived(this, Request, ref Accept);
			}
		}

		protected internal void DoSrvBindingXMLPrepared(object Sender, Boolean Request, string OperationType,
			ref string XML)
		{
			if (GetOwner().FOnBindingXMLPrepared != null)
			{
				GetOwner().FOnBindingXMLPrepared(this, Request, OperationType, ref XML);
			}
		}

		protected internal void DoSrvBindingXMLReceived(object Sender, Boolean Request, ref string XML)
		{
			if (GetOwner().FOnBindingXMLReceived != null)
			{
				GetOwner().FOnBindingXMLReceived(this, Request, ref XML);
			}
		}

		/// <summary>
		/// The handler may change the status code, the error message and whether the session is
		/// destroyed. Without a handler, all three keep the caller's values.
		/// </summary>
		protected internal void DoSrvResponseStatusCode(object Sender, ref int StatusCode, ref string ErrorMessage,
			ref bool DestroySession)
		{
			if (GetOwner().FOnResponseStatusCode != null)
			{
				GetOwner().FOnResponseStatusCode(this, ref StatusCode, ref ErrorMessage, ref DestroySession);
			}
		}

		/// <summary>
		/// Accept and CustomUsername stay as the caller initialised them when no handler is
		/// assigned. In that case the caller's default decides whether the credentials pass.
		/// </summary>
		protected internal void DoSrvVerifyCredentials(object Sender, string Username, string Password, string Body,
			ref bool Accept, ref string CustomUsername)
		{
			if (GetOwner().FOnVerifyCredentials != null)
			{
				GetOwner().FOnVerifyCredentials(this, Username, Password, Body, ref Accept, ref CustomUsername);
			}
		}

		/// <summary>
		/// The handler can rewrite the HTTP status code and the redirect target sent for a failed
		/// SAML status.
		/// </summary>
		protected internal void DoSrvResponderError(object Sender, TElSAMLStatusElement Status, ref int StatusCode,
			ref string RedirectLocation)
		{
			if (GetOwner().FOnResponderError != null)
			{
				GetOwner().FOnResponderError(this, Status, ref StatusCode, ref RedirectLocation);
			}
		}

		/// <summary>
		/// Action is passed by reference so the handler can choose how the received message is
		/// processed. It keeps the caller's value when no handler is set.
		/// </summary>
		protected internal void DoSrvSAMLMessageReceived(object Sender, TElSAMLRequestAbstractType SAMLRequest,
			TElSAMLStatusResponseType SAMLResponse, string Body, ref int Action)
		{
			if (GetOwner().FOnSAMLMessageReceived != null)
			{
				GetOwner().FOnSAMLMessageReceived(this, SAMLRequest, SAMLResponse, Body, ref Action);
			}
		}

		protected internal void DoSrvSAMLMessagePrepared(object Sender, TElSAMLRequestAbstractType PriorRequest,
			TElSAMLElement SAMLMessage, ref string Response, ref bool Success)
		{
			if (GetOwner().FOnSAMLMessagePrepared != null)
			{
				GetOwner().FOnSAMLMessagePrepared(this, PriorRequest, SAMLMessage, ref Response, ref Success);
			}

		}

		/// <summary>
		/// Base cleanup runs first, and then the verification key is dropped so it does not carry
		/// over past cleanup.
		/// </summary>
		protected internal override void Cleanup()
		{
			base.Cleanup();
			FBindingVerificationKey = null;
		}

		protected internal void DoSrvSessionInfoNeeded(object Sender, ref string SessionID)
		{
			if (GetOwner().FOnSessionInfoNeeded != null)
			{
				GetOwner().FOnSessionInfoNeeded(this, ref SessionID);
			}
		}

		protected internal void DoSrvSaveSessionState(object Sender, TElSAMLSession Session)
		{
			if (GetOwner().FOnSaveSessionState != null)
			{
				GetOwner().FOnSaveSessionState(this, Session);
			}
		}

		protected internal void DoSrvRetrieveSessionState(object Sender, string SessionID, ref TElSAMLSession Session)
		{
			if (GetOwner().FOnRetrieveSessionState != null)
			{
				GetOwner().FOnRetrieveSessionState(this, SessionID, ref Session);
			}
		}

		protected internal void DoSrvSignatureHandlerPrepared(object Sender, TElSAMLSignatureHandler Handler,
			Boolean VerifyingHandler)
		{
			if (GetOwner().FOnSignatureHandlerPrepared != null)
			{
				GetOwner().FOnSignatureHandlerPrepared(this, Handler, VerifyingHandler);
			}

		}

		/// <summary>
		/// The handler runs first, and the thread's verification key fills KeyMaterial only if it
		/// is still null afterwards. A key assigned by the handler therefore takes precedence over
		/// BindingKey.
		/// </summary>
		protected internal void DoSrvRedirectSignatureFound(object Sender, string Issuer, TElSAMLRedirectBinding Binding,
			ref Boolean GoAhead)
		{
			if (GetOwner().FOnRedirectSignatureFound != null)
			{
				GetOwner().FOnRedirectSignatureFound(this, Issuer, Binding, ref GoAhead);
			}

			// When both the binding's key and BindingKey are null, KeyMaterial stays null after
			// this step.
			if (Binding.KeyMaterial == null)
			{
				Binding.KeyMaterial = GetBindingVerificationKey();
			}
		}

		protected internal void DoSrvRedirectSignatureValidated(object Sender, string Issuer,
			TElSAMLRedirectBinding Binding, TElPublicKeyCrypto Crypto, ref TSBPublicKeyVerificationResult Res)
		{
			if (GetOwner().FOnRedirectSignatureValidated != null)
			{
				GetOwner().FOnRedirectSignatureValidated(this, Issuer, Binding, Crypto, ref Res);
			}
		}

		protected internal void DoSrvError(object Sender, int ErrorCode, string Description, Boolean Fatal,
			Boolean Remote)
		{
			if (GetOwner().FOnError != null)
			{
				GetOwner().FOnError(this, ErrorCode, Description, Fatal, Remote);
			}
		}

		public TElSimpleSAMLServerSessionThread()
		{
			FBindingVerificationKey = null;
		}

		/// <summary>
		/// Reads and writes the same field that GetBindingVerificationKey returns by default, so
		/// setting it affects both incoming verification and the fallback in
		/// DoSrvRedirectSignatureFound.
		/// </summary>
		public TElPublicKeyMaterial BindingKey
		{
			get => FBindingVerificationKey;
			set => FBindingVerificationKey = value;
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}

		/// <summary>
		/// Singleton type descriptor for this class, created once in the static constructor.
		/// CreateInstance always throws because the class is abstract and only subclasses can be
		/// instantiated.
		/// </summary>
		public new class MetaClass : SBSSLServer.TElSimpleSSLServerThread.MetaClass
		{
			public static readonly MetaClass Instance = null;

			static MetaClass()
			{
				Instance = new MetaClass();
			}

			protected internal MetaClass()
				: base()
			{
			}

			public override Type ActualType()
			{
				return typeof(TElSimpleSAMLServerSessionThread);
			}

			public new object CreateInstance()
			{
				throw new Exception("abstract method");
			}
		}
	}
}
