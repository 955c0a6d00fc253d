/*
 * Adds XAdES handling to the XML signer component: signing, verification, countersignatures,
 * timestamping and level upgrades of existing signatures. PrepareSigner and PrepareVerifier attach
 * a XAdES processor to the XML signer or verifier, and ReleaseSigner detaches and disposes it.
 * When signing is enveloped, the signature location may be a countersignature container built on
 * an already loaded or freshly loaded signature. Timestamp and Upgrade4 share the same flow: find
 * the named signature, check that it is XAdES, configure its verifier, change it, then end the
 * operation. Format, external-sign and timestamp-request callbacks are forwarded to a listener
 * when one is set.
 */
namespace Core
{
	using System;
	using SBASN1;
	using SBCMS;
	using SBConstants;
	using SBCustomCertStorage;
	using SBTSPClient;
	using SBTSPCommon;
	using SBUtils;
	using SBX509;
	using SBXMLAdESIntf;
	using SBXMLCore;
	using SBXMLEnc;
	using SBXMLSec;
	using SBXMLSig;
	using System.Resources;
	using SBBaseClasses;

	[TypeInfo("XAdESSigner", 1795, "")]
	public class XAdESSigner2 : XmlSignerComponent
	{
		/// <summary>
		/// Level that the constructor and ClearState write into NewSignature through
		/// ApplyBaselineLevel.
		/// </summary>
		private const int DefaultAdESLevel = 2;
		private const int ErrorInvalidParameter = 1048578;
		private const int ErrorInvalidSignature = 1048579;
		/// <summary>
		/// Stage code passed to RaiseIntercept right after a XAdES signer or verifier has been
		/// configured.
		/// </summary>
		private const int InterceptAfterPrepare = 0;
		/// <summary>
		/// Timestamp types for which Timestamp resolves the signature's references before adding
		/// the timestamp.
		/// </summary>
		private const int TimestampTypeWithReferences1 = 7;
		private const int TimestampTypeWithReferences2 = 16;

		internal void ApplyBaselineLevel()
		{
			((XmlSignatureItem)(object)NewSignature).AdesSignatureLevels = DefaultAdESLevel;
		}

		/// <summary>
		/// Each Raise/Notify/Request override below forwards to the listener only when one is set,
		/// and otherwise does nothing.
		/// </summary>
		protected internal override void RaiseFormatText(string[] FormattingLang, int FormattingLevel, int FormattingIndent, string FormattingLineBreak)
		{
			if (Listener != null)
				(Listener as IDocumentSignEvents).FireFormatText(FormattingLang, FormattingLevel, FormattingIndent, FormattingLineBreak);
		}

		protected internal override void RaiseFormatElement(string[] FormattingLang, string[] NameNode, int FormattingLevel, string FormattingLineBreak, bool AddLineBreak)
		{
			if (Listener != null)
				(Listener as IDocumentSignEvents).FireFormatElement(FormattingLang, NameNode, FormattingLevel, FormattingLineBreak, AddLineBreak);
		}

		protected internal override void NotifyContainerInfo(string SignedData, string Hash, string HashAlgorithm, string MessageDigestAlgorithm, string[] SignedAttributes)
		{
			if (Listener != null)
				(Listener as IDocumentSignEvents).FireExternalSign(SignedData, Hash, HashAlgorithm, MessageDigestAlgorithm, SignedAttributes);
		}

		protected internal override void RequestTimestampFromServer(string ANamespaceManager, string ACanonicalizationMethod, string[] AReferenceURIs, bool[] StoreInUnsignedProperties)
		{
			if (Listener != null)
				(Listener as IDocumentSignEvents).FireTimestampRequest(ANamespaceManager, ACanonicalizationMethod, AReferenceURIs, StoreInUnsignedProperties);
		}

		/// <summary>
		/// EventSink is always cleared, and Listener is assigned only when the configuration object
		/// implements IDocumentSignEvents; otherwise Listener keeps its previous value.
		/// </summary>
		protected internal override void SetEventSink(object AConfiguration)
		{
			EventSink = null;

			if (AConfiguration is IDocumentSignEvents)
				Listener = AConfiguration as ISignatureValidationEvents2;
		}

		/// <summary>
		/// A level that passes IsOne gets the plain XML signer from the base class with no XAdES
		/// processor; any other allowed level gets a XAdES processor configured with the
		/// signature's digest algorithm.
		/// </summary>
		protected internal override TElXMLSigner PrepareSigner()
		{
			NativeXAdESSignature AdESSignature;
			TElXMLSigner Result = base.PrepareSigner();
			AdESSignature = (NativeXAdESSignature)(object)NewSignature; 

			// Levels that fail both checks stop preparation before any signing chain or storage
			// work is done.
			if (!TspHelpers.IsOne(AdESSignature.AdesSignatureLevels) && !TspHelpers.IsAllowedChar(AdESSignature.AdesSignatureLevels))
				ValueUtilities.ThrowWithCode(ErrorInvalidParameter, "Invalid XAdES level");

			if (TspHelpers.IsOne(AdESSignature.AdesSignatureLevels))
				return Result;

			// The chain and the native storages are prepared before the XAdES processor is
			// created, so SetupXAdESSigner can use them; ReleaseSigner clears the storages again.
			RebuildSigningChain(true);
			CopyStoragesToNative();

			Result.XAdESProcessor = new TElXAdESSigner(null);

			SetupXAdESSigner(Result.XAdESProcessor, AdESSignature.DigestAlgorithm);
			RaiseIntercept(InterceptAfterPrepare, Label + ".AfterPrepareSigner.XAdESSigner", Result.XAdESProcessor);
			return Result;
		}

		/// <summary>
		/// Every verifier gets a XAdES processor, whatever the signature level, so later Timestamp
		/// and Upgrade4 calls can find one on the verifier.
		/// </summary>
		protected internal override void PrepareVerifier(TElXMLVerifier AVerifier)
		{
			base.PrepareVerifier(AVerifier);

			AVerifier.XAdESProcessor = new TElXAdESVerifier(null);

			SetupXAdESVerifier(AVerifier.XAdESProcessor);
			RaiseIntercept(InterceptAfterPrepare, Label + ".AfterPrepareVerifier.XAdESVerifier", AVerifier.XAdESProcessor);
		}

		/// <summary>
		/// Three cases: a Uri names an existing signature to countersign; a certificate filter
		/// value of "XAdES.CounterSignature" searches the document for a signature to countersign;
		/// otherwise the base class picks the location.
		/// </summary>
		protected internal override TElXMLDOMElement DoPrepareEnvelopedSignatureLocation(TElXMLDOMDocument XMLDocument, string XMLElement, NamespaceCollection XPathNamespaces)
		{
			TElXMLDOMElement Result = null;
			NativeXAdESSignature AdESSignature = (NativeXAdESSignature)(object)NewSignature;
			int AIndex;
			int I;

			if (!ValueUtilities.IsNullOrEmptyString(AdESSignature.Uri))
			{
				TElXMLVerifier Verifier;
				TElXAdESVerifier XAdESVerifier;

				// Uri and Identifier are mutually exclusive, since each chooses the parent in its
				// own way.
				if (!ValueUtilities.IsNullOrEmptyString(AdESSignature.Identifier))
					ValueUtilities.ThrowWithCode(ErrorInvalidParameter, "Either parent entity or XML element should be specified, but not both");

				AIndex = NewSignatures.IndexOfName(AdESSignature.Uri);

				if (AIndex < 0)
					TspHelpers.RaiseInvalidParentEntity();

				// The index into NewSignatures is also used on FVerifiers, so both lists must hold
				// the same signatures in the same order.
				if (AIndex < 0 || AIndex >= FVerifiers.Count)
					ValueUtilities.ThrowError("Failed to load signature data");

				Verifier = FVerifiers[AIndex] as TElXMLVerifier;
				XAdESVerifier = Verifier.XAdESProcessor;

				Result = CreateCounterSignatureElement(AdESSignature, Verifier, XAdESVerifier);
			}
			else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "XAdES.CounterSignature", true))
			{
				TElXMLNodeSet XMLNodeSet = null;
				try
				{
					// With no Identifier every signature in the document is a candidate; otherwise
					// Identifier is evaluated as a node-set query with the current namespaces.
					if (ValueUtilities.IsNullOrEmptyString(AdESSignature.Identifier))
						XMLNodeSet = XmlSignatureHelper.FindAllSignatures(FXMLDocument);
					else
						XMLNodeSet = XmlSignatureHelper.FindXMLNodeSet(FXMLDocument, AdESSignature.Identifier, Namespaces);

					if (StreamUtils.IsNotNull(XMLNodeSet))
					{
						int NodeCount = XMLNodeSet.Count;
						// The first element node ends the loop in every path that does not throw:
						// it is matched to a loaded verifier, or loaded into a temporary one and
						// countersigned.
						for (I = 0; I < NodeCount; I++)
						{
							TElXMLDOMNode Node = XMLNodeSet[I];

							if (!(Node is TElXMLDOMElement))
								continue;

							TElXMLVerifier Verifier;
							TElXAdESVerifier XAdESVerifier;

							int VerifierCount = FVerifiers.Count;
							for (int J = 0; J < VerifierCount; J++)
							{
								Verifier = FVerifiers[J] as TElXMLVerifier;
								XAdESVerifier = Verifier.XAdESProcessor;

								// Reusing the verifier that already holds this node avoids loading
								// the same signature a second time.
								if (Verifier.Signature.XMLElement == Node)
								{
									Result = CreateCounterSignatureElement(AdESSignature, Verifier, XAdESVerifier);
									break;
								}
							}

							if (StreamUtils.IsNotNull(Result))
								break;

							// The temporary verifier and its XAdES processor are disposed in the
							// finally block whether or not loading succeeds.
							Verifier = new TElXMLVerifier(null);
							XAdESVerifier = new TElXAdESVerifier(null);
							try
							{
								try
								{
									Verifier.XAdESProcessor = XAdESVerifier;
									Verifier.Load(Node as TElXMLDOMElement);
								}
								catch (Exception E)
								{
									StreamUtils.ThrowWithMessage(E, "Failed to load signature data");
								}
								Result = CreateCounterSignatureElement(AdESSignature, Verifier, XAdESVerifier);
								break;
							}
							finally
							{
								Object tmpObject;
								tmpObject = Verifier;
								ValueUtilities.DisposeAndNull(ref tmpObject);
								Verifier = (TElXMLVerifier)tmpObject;

								tmpObject = XAdESVerifier;
								ValueUtilities.DisposeAndNull(ref tmpObject);
								XAdESVerifier = (TElXAdESVerifier)tmpObject;
							}
						}
					}
				}
				finally
				{
					Object tmpObject;
					tmpObject = XMLNodeSet;
					ValueUtilities.DisposeAndNull(ref tmpObject);
					XMLNodeSet = (TElXMLNodeSet)tmpObject;
				}
			}
			else
			{
				Result = base.DoPrepareEnvelopedSignatureLocation(XMLDocument, XMLElement, XPathNamespaces);
			}

			return Result;
		}

		protected internal override void OnPrepareSignature()
		{
			base.OnPrepareSignature();

			this.ApplyProfilePrepareSignature(FSigner);
		}

		protected internal override void OnBeforeSign()
		{
			base.OnBeforeSign();

			this.SetupSignedPropsRef(FSigner);

			this.ApplyProfileBeforeSign(FSigner, FSigner.XAdESProcessor);
		}

		protected internal override void OnAfterSign()
		{
			base.OnAfterSign();

			this.ApplyProfileAfterSign(FSigner);
		}

		/// <summary>
		/// The processor is detached from FSigner before disposal, so the signer never refers to a
		/// disposed object when base.ReleaseSigner runs.
		/// </summary>
		protected internal override void ReleaseSigner()
		{

			ClearNativeStorages();

			if (StreamUtils.IsNotNull(FSigner) && StreamUtils.IsNotNull(FSigner.XAdESProcessor))
			{
				TElXAdESProcessor Obj = FSigner.XAdESProcessor;
				FSigner.XAdESProcessor = null;

				Object tmpObject;
				tmpObject = Obj;
				ValueUtilities.DisposeAndNull(ref tmpObject);
				Obj = (TElXAdESProcessor)tmpObject;
			}
			base.ReleaseSigner();
		}

		/// <summary>
		/// After the base reset, the default level is applied again so a cleared component starts
		/// at the same level as a new one.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			ApplyBaselineLevel();
		}

		/// <summary>
		/// Returns the live NewSignature object cast to its XAdES type, so changes to it affect the
		/// next signing.
		/// </summary>
		public NativeXAdESSignature GetSignature()
		{
			NativeXAdESSignature Result = (NativeXAdESSignature)(object)NewSignature;

			return Result;
		}

		/// <summary>
		/// Copies the values into the existing NewSignature instead of replacing it, so other
		/// references to that object stay valid.
		/// </summary>
		public void SetSignature(NativeXAdESSignature newValue)
		{
			NewSignature.CopyFrom(newValue);
		}

		public XAdESSigner2(
			object AOwner
			,
			object AParent) : base(AOwner
			, AParent)
		{
			Label = "XAdESSigner";
			ApplyBaselineLevel();

		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();

		}

		[MethodInfo("Open")]
		public void Open()
		{
			BeginOperation();
		}

		[MethodInfo("Close")]
		public void Close(bool PackOutput)
		{
			EndOperation(PackOutput);
		}

		[MethodInfo("Timestamp")]
		public void Timestamp(string SignatureName, int TimestampType)
		{
			// The check runs before any state is touched, so a missing setting leaves SigningData
			// and the operation state unchanged.
			if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
				ValueUtilities.ThrowWithCode(ErrorInvalidParameter, "No timestamp server specified");

			SigningData = ValueUtilities.EmptyBytes();

			try
			{
				// Reset before the operation so EndOperation sees only what this call added.
				ValidationDataAdded = false;
				BeginOperation();
				try
				{

					// The caller's name is mapped by ToSequenceName before lookup, so it must
					// match the mapped form held in NewSignatures.
					string TempStr = TspHelpers.ToSequenceName(SignatureName);

					int i = NewSignatures.IndexOfName(TempStr);
					if (i < 0)
						TspHelpers.RaiseInvalidEntityLabel();

					if (i < 0 || i >= FVerifiers.Count)
						ValueUtilities.ThrowError("Failed to load signature data");

					// ActiveNewSignature points at the target entry while the call runs and is
					// reset to NewSignature in the finally block, even on failure.
					ActiveNewSignature = NewSignatures.GetEntry(i);

					NativeXAdESSignature AdESSignature = ((NativeXAdESSignatureList)NewSignatures).GetItemAt(i);
					TElXMLVerifier Verifier = FVerifiers[i] as TElXMLVerifier;
					TElXAdESVerifier XAdESVerifier = Verifier.XAdESProcessor;

					if (!StreamUtils.IsNotNull(XAdESVerifier))
						ValueUtilities.ThrowError("Unsupported signature type");

					if (!TspHelpers.IsAllowedChar(AdESSignature.AdesSignatureLevels))
						ValueUtilities.ThrowWithCode(ErrorInvalidSignature, "The signature is not a XAdES signature");

					if (TimestampType == TimestampTypeWithReferences1 || TimestampType == TimestampTypeWithReferences2)
						InternalResolveReferences(Verifier, false);


					SetupXAdESVerifier(XAdESVerifier);

					AddTimestamp(XAdESVerifier, AdESSignature, TimestampType);

					// Signature info for entry i is refreshed only when Flags is above 1.
					if (Flags > 1)
						RefreshSignatureInfo(i);

				}
				finally
				{
					EndOperation(ValidationDataAdded);
					ActiveNewSignature = NewSignature;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception E)
			{
				StreamUtils.ThrowWithMessage(E, "Operation failed");
			}
		}

		[MethodInfo("Upgrade")]
		public void Upgrade4(string SignatureName, int Level)
		{
			SigningData = ValueUtilities.EmptyBytes();

			try
			{
				ValidationDataAdded = false;
				BeginOperation();
				try
				{

					string TempStr = TspHelpers.ToSequenceName(SignatureName);

					int i = NewSignatures.IndexOfName(TempStr);
					if (i < 0)
						TspHelpers.RaiseInvalidEntityLabel();

					if (i < 0 || i >= FVerifiers.Count)
						ValueUtilities.ThrowError("Failed to load signature data");

					ActiveNewSignature = NewSignatures.GetEntry(i);

					NativeXAdESSignature AdESSignature = ((NativeXAdESSignatureList)NewSignatures).GetItemAt(i);
					TElXMLVerifier Verifier = FVerifiers[i] as TElXMLVerifier;
					TElXAdESVerifier XAdESVerifier = Verifier.XAdESProcessor;

					if (!StreamUtils.IsNotNull(XAdESVerifier))
						ValueUtilities.ThrowError("Unsupported signature type");

					if (!TspHelpers.IsAllowedChar(AdESSignature.AdesSignatureLevels))
						ValueUtilities.ThrowWithCode(ErrorInvalidSignature, "The signature is not a XAdES signature");

					// Only the low byte chooses whether references are resolved, e.g. Level 0x0105
					// gives ALevel 5, but the full Level value is passed to Upgrade.
					int ALevel = Level & 0xFF;
					if (TspHelpers.IsCodeSetC(ALevel))
						InternalResolveReferences(Verifier, false);


					SetupXAdESVerifier(XAdESVerifier);

					// Native storages exist only while Upgrade runs and are cleared in the finally
					// block, as ReleaseSigner does after signing.
					CopyStoragesToNative();
					try
					{
						Upgrade(XAdESVerifier, AdESSignature, Level);
					} 
					finally 
					{
						ClearNativeStorages();
					}

					if (Flags > 1)
						RefreshSignatureInfo(i);
				}
				finally
				{
					EndOperation(ValidationDataAdded);
					ActiveNewSignature = NewSignature;
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception E)
			{
				StreamUtils.ThrowWithMessage(E, "Operation failed");
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return XAdESSignerFactory.Instance101;
		}

		/// <summary>
		/// Requires an enabled XAdES processor on the target signature; it adds a countersignature
		/// container there and returns it as the element to sign into.
		/// </summary>
		internal TElXMLDOMElement CreateCounterSignatureElement(NativeXAdESSignature NewSig, TElXMLVerifier Verifier, TElXAdESVerifier XAdESVerifier)
		{
			if (!StreamUtils.IsNotNull(XAdESVerifier) || !XAdESVerifier.IsEnabled)
				ValueUtilities.ThrowWithCode(ErrorInvalidSignature, "The signature is not a XAdES signature");

			TElXMLDOMElement Result = XAdESVerifier.AddCounterSignatureContainer(null);

			// When the caller has supplied neither data objects nor references, the
			// countersignature gets one reference to the target's SignatureValue element.
			if (DataObjects.Count == 0 && FSigner.References.Count == 0)
			{
				string ElementId;

				ElementId = XmlSignatureHelper.GetElementId(Verifier.Signature.SignatureValue.XMLElement, idAttributeName, idAttributeNamespaceUri);
				// An existing Id on SignatureValue is kept; otherwise a preset SignatureValueId is
				// used once and then cleared, or a random one is made, e.g.
				// "SignatureValue-12345", which gives the reference URI "#SignatureValue-12345".
				if (!(ElementId != null&& ElementId.Length > 0))
				{
					if (!ValueUtilities.IsNullOrEmptyString(NewSig.SignatureValueId))
					{
						ElementId = NewSig.SignatureValueId;
						NewSig.SignatureValueId = "";
					}
					else
					ElementId = "SignatureValue-" + ValueUtilities.LongToString(SBRandom.__Global.SBRndGenerate(2147483647));

					XmlSignatureHelper.SetElementId(Verifier.Signature.SignatureValue.XMLElement, ElementId, idAttributeName, idAttributeNamespaceUri);
				}

				TElXMLReference Ref = new TElXMLReference();
				FSigner.References.Add(Ref);
				// URINode points the reference at the element itself, in addition to its fragment
				// URI.
				Ref.URI = "#" + ElementId;
				Ref.URINode = Verifier.Signature.SignatureValue.XMLElement;
			}

			return Result;
		}

		/// <summary>
		/// Factory that creates XAdESSigner2 components.
		/// </summary>
		public class XAdESSignerFactory : XmlSignerComponent.ComponentFactory
		{
			// Singleton instance of the factory.
			public static readonly XAdESSigner2.XAdESSignerFactory Instance101 = new XAdESSigner2.XAdESSignerFactory();

			protected internal XAdESSignerFactory()
			{
			}

			// Method that returns the type of component that this factory creates.
			public override Type GetComponentType()
			{
				return typeof(XAdESSigner2);
			}

			// Method that creates an instance of the XAdESSigner2 class.
			public override object CreateComponent(object AOwner, object AParent)
			{
				// Both constructor arguments are passed straight to the XAdESSigner2 constructor,
				// which sets the label and default level.
				return new XAdESSigner2(AOwner, AParent);
			}
		}

	}
}
