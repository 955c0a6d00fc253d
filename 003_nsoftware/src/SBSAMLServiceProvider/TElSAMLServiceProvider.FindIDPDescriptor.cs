/*
 * Exposes the service provider's identity-provider settings and signing switches as properties
 * over backing fields. It publishes its events through explicit accessors that store delegates in
 * private fields. It also walks a parsed SAML metadata tree to pick one identity-provider entity.
 * FindIDPDescriptor searches an entities-descriptor tree depth first. It asks the
 * OnChooseMetadataIDPDescriptor handler about each entity descriptor in document order and hands
 * back the first one the handler accepts through its ref parameter.
 */
using System;
using SBUtils;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;
using SBStringList;
using SBCustomCertStorage;
using SBXMLSAMLBind;


namespace SBSAMLServiceProvider
{
	public partial class TElSAMLServiceProvider : TElSAMLBaseProvider
	{
		/// <summary>
		/// Read-only: there is no setter, so callers change the held list in place instead of
		/// replacing it.
		/// </summary>
		public SBStringList.TElStringList IDPNameIDFormats { get { return FIDPNameIDFormats; } }
		/// <summary>
		/// The setter stores any integer as given; nothing here checks it against the number of
		/// entries in IDPNameIDFormats.
		/// </summary>
		public int IDPNameIDFormatIndex { get { return FIDPNameIDFormatIndex; } set { FIDPNameIDFormatIndex = value; } }
		public string IDPPreferredNameIDFormat { get { return FIDPPreferredNameIDFormat; } set { FIDPPreferredNameIDFormat = value; } }
		/// <summary>
		/// These three switches only store a flag; the code that signs outgoing requests reads the
		/// backing fields.
		/// </summary>
		public bool SignAuthnRequests { get { return FSignAuthnRequests; } set { FSignAuthnRequests = value; } }
		public bool SignLogoutRequests { get { return FSignLogoutRequests; } set { FSignLogoutRequests = value; } }
		public bool SignArtifactResolveRequests { get { return FSignArtifactResolveRequests; } set { FSignArtifactResolveRequests = value; } }
		public bool WantAssertionsSigned { get { return FWantAssertionsSigned; } set { FWantAssertionsSigned = value; } }
		/// <summary>
		/// The setter keeps the reference it is given and does not clear or replace the previous
		/// storage.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage CertStorage { get { return FCertStorage; } set { FCertStorage = value; } }
		public string RedirectOnLogoutPage { get { return FRedirectOnLogoutPage; } set { FRedirectOnLogoutPage = value; } }
		public string RequireAuthnContextClass { get { return FRequireAuthnContextClass; } set { FRequireAuthnContextClass = value; } }
		public bool RedirectToSuppliedResource { get { return FRedirectToSuppliedResource; } set { FRedirectToSuppliedResource = value; } }
		/// <summary>
		/// Plain pass-through to FIDPEntityID; setting it here does not start any metadata lookup.
		/// </summary>
		public string IDPEntityID { get { return FIDPEntityID; } set { FIDPEntityID = value; } }
		/// <summary>
		/// Each event below follows the same pattern: add merges the handler into a private
		/// multicast delegate field with Delegate.Combine, and remove takes it out with
		/// Delegate.Remove. Combining with a null field yields just the new handler, and removing
		/// the last handler leaves the field null.
		/// </summary>
		public event TSBSAMLSessionEvent OnSessionCreate
		{
			// Delegate.Combine returns a new delegate and leaves the old one unchanged, so the
			// result has to be written back to the field. Handlers run in the order they were
			// added.
			add { FOnSessionCreate = (TSBSAMLSessionEvent)Delegate.Combine(FOnSessionCreate, value); }
			// Removing a handler that was never added leaves the field as it was.
			remove { FOnSessionCreate = (TSBSAMLSessionEvent)Delegate.Remove(FOnSessionCreate, value); }
		}
		public event TSBSAMLSessionEvent OnSessionDestroy
		{
			add { FOnSessionDestroy = (TSBSAMLSessionEvent)Delegate.Combine(FOnSessionDestroy, value); }
			remove { FOnSessionDestroy = (TSBSAMLSessionEvent)Delegate.Remove(FOnSessionDestroy, value); }
		}
		public event TSBSAMLLogoutEvent OnLogout
		{
			add { FOnLogout = (TSBSAMLLogoutEvent)Delegate.Combine(FOnLogout, value); }
			remove { FOnLogout = (TSBSAMLLogoutEvent)Delegate.Remove(FOnLogout, value); }
		}
		public event TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse
		{
			add { FOnBeforeHTTPSServerUse = (TSBSAMLBeforeHTTPSServerUseEvent)Delegate.Combine(FOnBeforeHTTPSServerUse, value); }
			remove { FOnBeforeHTTPSServerUse = (TSBSAMLBeforeHTTPSServerUseEvent)Delegate.Remove(FOnBeforeHTTPSServerUse, value); }
		}
		public event TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add { FOnBeforeHTTPSClientUse = (TSBSAMLBeforeHTTPSClientUseEvent)Delegate.Combine(FOnBeforeHTTPSClientUse, value); }
			remove { FOnBeforeHTTPSClientUse = (TSBSAMLBeforeHTTPSClientUseEvent)Delegate.Remove(FOnBeforeHTTPSClientUse, value); }
		}
		public event TSBSAMLRequestPreparedEvent OnRequestPrepared
		{
			add { FOnRequestPrepared = (TSBSAMLRequestPreparedEvent)Delegate.Combine(FOnRequestPrepared, value); }
			remove { FOnRequestPrepared = (TSBSAMLRequestPreparedEvent)Delegate.Remove(FOnRequestPrepared, value); }
		}
		public event TSBSAMLResponsePreparedEvent OnResponsePrepared
		{
			add { FOnResponsePrepared = (TSBSAMLResponsePreparedEvent)Delegate.Combine(FOnResponsePrepared, value); }
			remove { FOnResponsePrepared = (TSBSAMLResponsePreparedEvent)Delegate.Remove(FOnResponsePrepared, value); }
		}
		public event TSBSAMLResponseReceivedEvent OnResponseReceived
		{
			add { FOnResponseReceived = (TSBSAMLResponseReceivedEvent)Delegate.Combine(FOnResponseReceived, value); }
			remove { FOnResponseReceived = (TSBSAMLResponseReceivedEvent)Delegate.Remove(FOnResponseReceived, value); }
		}
		public event TSBSAMLRequestReceivedEvent OnRequestReceived
		{
			add { FOnRequestReceived = (TSBSAMLRequestReceivedEvent)Delegate.Combine(FOnRequestReceived, value); }
			remove { FOnRequestReceived = (TSBSAMLRequestReceivedEvent)Delegate.Remove(FOnRequestReceived, value); }
		}
		public event TSBSAMLChangeSPSessionStageEvent OnChangeSessionStage
		{
			add { FOnChangeSessionStage = (TSBSAMLChangeSPSessionStageEvent)Delegate.Combine(FOnChangeSessionStage, value); }
			remove { FOnChangeSessionStage = (TSBSAMLChangeSPSessionStageEvent)Delegate.Remove(FOnChangeSessionStage, value); }
		}
		public event TSBSAMLMetadataPreparedEvent OnMetadataPrepared
		{
			add { FOnMetadataPrepared = (TSBSAMLMetadataPreparedEvent)Delegate.Combine(FOnMetadataPrepared, value); }
			remove { FOnMetadataPrepared = (TSBSAMLMetadataPreparedEvent)Delegate.Remove(FOnMetadataPrepared, value); }
		}
		public event SBUtils.TSBSendEvent OnSend
		{
			add { FOnSend = (TSBSendEvent)Delegate.Combine(FOnSend, value); }
			remove { FOnSend = (TSBSendEvent)Delegate.Remove(FOnSend, value); }
		}
		public event SBUtils.TSBReceiveEvent OnReceive
		{
			add { FOnReceive = (TSBReceiveEvent)Delegate.Combine(FOnReceive, value); }
			remove { FOnReceive = (TSBReceiveEvent)Delegate.Remove(FOnReceive, value); }
		}
		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection
		{
			add { FOnOpenConnection = (TSBOpenConnectionEvent)Delegate.Combine(FOnOpenConnection, value); }
			remove { FOnOpenConnection = (TSBOpenConnectionEvent)Delegate.Remove(FOnOpenConnection, value); }
		}
		public event SBUtils.TSBErrorEvent OnSSLError
		{
			add { FOnSSLError = (TSBErrorEvent)Delegate.Combine(FOnSSLError, value); }
			remove { FOnSSLError = (TSBErrorEvent)Delegate.Remove(FOnSSLError, value); }
		}
		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection
		{
			add { FOnCloseConnection = (TSBCloseConnectionEvent)Delegate.Combine(FOnCloseConnection, value); }
			remove { FOnCloseConnection = (TSBCloseConnectionEvent)Delegate.Remove(FOnCloseConnection, value); }
		}
		public event SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared
		{
			add { FOnBindingXMLPrepared = (TSBSAMLBindingXMLPreparedEvent)Delegate.Combine(FOnBindingXMLPrepared, value); }
			remove { FOnBindingXMLPrepared = (TSBSAMLBindingXMLPreparedEvent)Delegate.Remove(FOnBindingXMLPrepared, value); }
		}
		public event SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent OnBindingXMLReceived
		{
			add { FOnBindingXMLReceived = (TSBSAMLBindingXMLReceivedEvent)Delegate.Combine(FOnBindingXMLReceived, value); }
			remove { FOnBindingXMLReceived = (TSBSAMLBindingXMLReceivedEvent)Delegate.Remove(FOnBindingXMLReceived, value); }
		}
		public event SBXMLSAMLCommon.TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse
		{
			add { FOnBeforeBindingUse = (TSBSAMLBeforeBindingUseEvent)Delegate.Combine(FOnBeforeBindingUse, value); }
			remove { FOnBeforeBindingUse = (TSBSAMLBeforeBindingUseEvent)Delegate.Remove(FOnBeforeBindingUse, value); }
		}
		/// <summary>
		/// FindIDPDescriptor invokes this delegate field for each entity descriptor it visits. The
		/// handler decides by setting its ref flag to true.
		/// </summary>
		public event SBXMLSAMLMetadata.TSBSAMLChooseMetadataDescriptorEvent OnChooseMetadataIDPDescriptor
		{
			add { FOnChooseMetadataIDPDescriptor = (TSBSAMLChooseMetadataDescriptorEvent)Delegate.Combine(FOnChooseMetadataIDPDescriptor, value); }
			remove { FOnChooseMetadataIDPDescriptor = (TSBSAMLChooseMetadataDescriptorEvent)Delegate.Remove(FOnChooseMetadataIDPDescriptor, value); }
		}
		public event TSBSAMLChooseNameIDPolicyEvent OnChooseNameIDPolicy
		{
			add { FOnChooseNameIDPolicy = (TSBSAMLChooseNameIDPolicyEvent)Delegate.Combine(FOnChooseNameIDPolicy, value); }
			remove { FOnChooseNameIDPolicy = (TSBSAMLChooseNameIDPolicyEvent)Delegate.Remove(FOnChooseNameIDPolicy, value); }
		}
		public event TSBSAMLResponderErrorEvent OnResponderError
		{
			add { FOnResponderError = (TSBSAMLResponderErrorEvent)Delegate.Combine(FOnResponderError, value); }
			remove { FOnResponderError = (TSBSAMLResponderErrorEvent)Delegate.Remove(FOnResponderError, value); }
		}
		public event TSBSAMLResponseStatusCodeEvent OnResponseStatusCode
		{
			add { FOnResponseStatusCode = (TSBSAMLResponseStatusCodeEvent)Delegate.Combine(FOnResponseStatusCode, value); }
			remove { FOnResponseStatusCode = (TSBSAMLResponseStatusCodeEvent)Delegate.Remove(FOnResponseStatusCode, value); }
		}
		public event TSBSAMLRetrieveSessionStateEvent OnRetrieveSessionState
		{
			add { FOnRetrieveSessionState = (TSBSAMLRetrieveSessionStateEvent)Delegate.Combine(FOnRetrieveSessionState, value); }
			remove { FOnRetrieveSessionState = (TSBSAMLRetrieveSessionStateEvent)Delegate.Remove(FOnRetrieveSessionState, value); }
		}
		public event TSBSAMLSaveSessionStateEvent OnSaveSessionState
		{
			add { FOnSaveSessionState = (TSBSAMLSaveSessionStateEvent)Delegate.Combine(FOnSaveSessionState, value); }
			remove { FOnSaveSessionState = (TSBSAMLSaveSessionStateEvent)Delegate.Remove(FOnSaveSessionState, value); }
		}
		public event TSBSAMLSessionInfoNeededEvent OnSessionInfoNeeded
		{
			add { FOnSessionInfoNeeded = (TSBSAMLSessionInfoNeededEvent)Delegate.Combine(FOnSessionInfoNeeded, value); }
			remove { FOnSessionInfoNeeded = (TSBSAMLSessionInfoNeededEvent)Delegate.Remove(FOnSessionInfoNeeded, value); }
		}
		public event TSBSAMLSPAssertionReceivedEvent OnAssertionReceived
		{
			add { FOnAssertionReceived = (TSBSAMLSPAssertionReceivedEvent)Delegate.Combine(FOnAssertionReceived, value); }
			remove { FOnAssertionReceived = (TSBSAMLSPAssertionReceivedEvent)Delegate.Remove(FOnAssertionReceived, value); }
		}
		public event TSBSAMLSPAuthnRequestPreparedEvent OnAuthnRequestPrepared
		{
			add { FOnAuthnRequestPrepared = (TSBSAMLSPAuthnRequestPreparedEvent)Delegate.Combine(FOnAuthnRequestPrepared, value); }
			remove { FOnAuthnRequestPrepared = (TSBSAMLSPAuthnRequestPreparedEvent)Delegate.Remove(FOnAuthnRequestPrepared, value); }
		}
		public event TSBSAMLSPLogoutRequestPreparedEvent OnLogoutRequestPrepared
		{
			add { FOnLogoutRequestPrepared = (TSBSAMLSPLogoutRequestPreparedEvent)Delegate.Combine(FOnLogoutRequestPrepared, value); }
			remove { FOnLogoutRequestPrepared = (TSBSAMLSPLogoutRequestPreparedEvent)Delegate.Remove(FOnLogoutRequestPrepared, value); }
		}
		public event TSBSAMLSPLogoutResponseReceivedEvent OnLogoutResponseReceived
		{
			add { FOnLogoutResponseReceived = (TSBSAMLSPLogoutResponseReceivedEvent)Delegate.Combine(FOnLogoutResponseReceived, value); }
			remove { FOnLogoutResponseReceived = (TSBSAMLSPLogoutResponseReceivedEvent)Delegate.Remove(FOnLogoutResponseReceived, value); }
		}
		public event TSBSAMLMessageReceivedEvent OnSAMLMessageReceived
		{
			add { FOnSAMLMessageReceived = (TSBSAMLMessageReceivedEvent)Delegate.Combine(FOnSAMLMessageReceived, value); }
			remove { FOnSAMLMessageReceived = (TSBSAMLMessageReceivedEvent)Delegate.Remove(FOnSAMLMessageReceived, value); }
		}
		public event TSBSAMLMessagePreparedEvent OnSAMLMessagePrepared
		{
			add { FOnSAMLMessagePrepared = (TSBSAMLMessagePreparedEvent)Delegate.Combine(FOnSAMLMessagePrepared, value); }
			remove { FOnSAMLMessagePrepared = (TSBSAMLMessagePreparedEvent)Delegate.Remove(FOnSAMLMessagePrepared, value); }
		}
		public event TSBSAMLSPLogoutCompletedEvent OnLogoutCompleted
		{
			add { FOnLogoutCompleted = (TSBSAMLSPLogoutCompletedEvent)Delegate.Combine(FOnLogoutCompleted, value); }
			remove { FOnLogoutCompleted = (TSBSAMLSPLogoutCompletedEvent)Delegate.Remove(FOnLogoutCompleted, value); }
		}
		/// <summary>
		/// Writes the chosen entity into Res only when a handler accepts one. If none is accepted,
		/// Res keeps whatever the caller passed in. Nested entities-descriptor groups are searched
		/// by recursion, passing the same Sender and the same Res. Any child that is neither an
		/// entity descriptor nor an entities descriptor stops the whole search with EElSAMLSPError.
		/// </summary>
		internal void FindIDPDescriptor(object Sender, SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement Root, ref SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement Res)
		{
			bool Flag;
			int i;
			// Flag is local to this call, so each recursion level starts unaccepted. Once the
			// handler sets it to true the method returns at once, so a true value is never carried
			// to a later entity.
			Flag = false;
			// stmp1 is the last valid index. With zero entities it is -1, the guard below fails,
			// and the loop body never runs.
			var stmp1 = Root.Entities.Count - 1;
			i = 0;
			// The do/while tests the old value of i before incrementing it, so indices 0 through
			// stmp1 are each visited once. With 3 entities, stmp1 is 2: the body runs for i = 0, 1
			// and 2, and the test 2 != 2 ends the loop.
			if (i <= stmp1)
			do
			{				
				// Entity descriptors are offered to the handler. An entities-descriptor child is
				// searched recursively into the same Res. After that recursive call this level
				// keeps looping, so a later entity accepted at this level can replace the Res the
				// nested call set.
				if (Root.Entities[i] is SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement)
				{
					// The current entity and the local Flag are passed to the handler, which sets
					// Flag to true to choose this entity.
					FOnChooseMetadataIDPDescriptor(Sender, (Root.Entities[i] as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement), ref Flag);
					if (Flag)
					{
						// The accepted entity becomes the result, and returning here skips every
						// later sibling and nested group.
						Res = Root.Entities[i] as SBXMLSAMLMetadata.TElSAMLEntityDescriptorElement;
						return;
					};
				}
				else
				if (Root.Entities[i] is SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement)
				FindIDPDescriptor(Sender, (Root.Entities[i] as SBXMLSAMLMetadata.TElSAMLEntitiesDescriptorElement), ref Res);
				else
				throw new EElSAMLSPError("Metadata is incomplete");
			}
			while (i++ != stmp1);
		}
	}
}
