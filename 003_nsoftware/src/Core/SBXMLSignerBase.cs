/*
 * Loads an XML document from a file name, a stream or a byte array, builds one TElXMLVerifier per
 * signature element in it, and validates those signatures, their references, XAdES data and
 * certificate chains, optionally against detached data. Public methods wrap their work in
 * BeginOperation and EndOperation. The outermost call loads the document and extracts the
 * signatures, nested calls reuse them, and only the outermost EndOperation with save set writes
 * the document back. FVerifiers and NewSignatures are filled together, so an index into one
 * addresses the same signature in the other. References are bound to nodes or bytes either by
 * tsbXMLResolveReferenceEventCallback during verification or by InternalResolveReferences before
 * it.
 */
namespace Core
{
	/// <summary>
	/// Reads and checks signatures on top of XmlSignatureWriter, using its document (FXMLDocument),
	/// input and output settings, stores and signature lists. The fields below add the
	/// detached-data and id-attribute settings that verification needs.
	/// </summary>
	public class XmlSignatureProcessor : XmlSignatureWriter
	{
	/// <summary>
	/// Attribute name, with its namespace on the next field, tried first when a reference id is
	/// looked up and used when SetElementId writes an id onto a referenced element; empty after
	/// ResetState5.
	/// </summary>
	protected internal string idAttributeName;
	protected internal string idAttributeNamespaceUri;
	/// <summary>
	/// One TElXMLVerifier per extracted signature, in extraction order; ClearVerifiers disposes
	/// each entry together with its XAdES processor.
	/// </summary>
	protected internal SBLists.ArrayList FVerifiers;
	/// <summary>
	/// Holds detached data parsed as XML; for other data types InternalResolveReferences swaps in a
	/// fresh document that nothing is parsed into.
	/// </summary>
	protected internal SBXMLCore.TElXMLDOMDocument FDataDocument;
	/// <summary>
	/// Detached data sources are this file name, dataStream and dataBytes; a file name and a stream
	/// may not both be set when detached data is resolved.
	/// </summary>
	protected internal string dataFileName;
	protected internal System.IO.Stream dataStream;
	/// <summary>
	/// Either set by the caller or filled by LoadDataBytes; bytes filled from a file or stream are
	/// dropped again at the end of InternalResolveReferences when it runs detached.
	/// </summary>
	protected internal byte[] dataBytes;
	/// <summary>
	/// Type name kept with the casing it was given and matched case-insensitively against "xml",
	/// "data" and "base64"; both setters fall back to "XML".
	/// </summary>
	protected internal string dataType;
	/// <summary>
	/// Prefix that marks a reference URI as pointing into the detached data; it is cut off before
	/// the rest of the URI is resolved.
	/// </summary>
	protected internal string detachedResourceUri;
	/// <summary>
	/// Read and written only through the InsertBeforeXMLElement config key in this class.
	/// </summary>
	protected internal string insertBeforeElement;

	/// <summary>
	/// Returns the verification settings to their defaults: disposes the old data document and
	/// creates an empty one, forgets the data stream without disposing it, disposes all verifiers,
	/// and clears the strings and bytes. ClearVerifiers needs FVerifiers to exist, which the
	/// constructor arranges before calling this.
	/// </summary>
	internal void ResetState5()
	{
		XmlSignatureProcessor self = this;
		object obj = FDataDocument;
		ValueUtilities.DisposeAndNull(ref obj);
		FDataDocument = (SBXMLCore.TElXMLDOMDocument)obj;
		FDataDocument = new SBXMLCore.TElXMLDOMDocument();
		dataStream = null;
		self.ClearVerifiers();
		idAttributeName = "";
		idAttributeNamespaceUri = "";
		detachedResourceUri = "";
		insertBeforeElement = "";
		dataFileName = "";
		dataBytes = ValueUtilities.EmptyBytes();
		dataType = "XML";
	}

	/// <summary>
	/// Binds one reference to its target while a signer or verifier works. It finds the signature's
	/// URI from the sender's position in FVerifiers and locates the reference's index. It then
	/// raises the ResolveReference event and applies the matching CurrentReferences entry:
	/// TargetType 0 takes an element or bytes, 1 only an element, 2 only bytes.
	/// </summary>
	protected internal void tsbXMLResolveReferenceEventCallback(object Sender, string URI, SBXMLSec.TElXMLReference Reference)
	{
		SignedXmlReference refInfo;
		SBXMLSec.TElXMLReferenceList references;
		SBXMLCore.TElXMLDOMElement element;
		string signatureUri;
		int refIndex, idx, last;
		// A signer sender leaves signatureUri empty, which later turns a missing target element
		// into an error.
		if (Sender is SBXMLSig.TElXMLSigner)
		{
			// Resolving outgoing references, usually in <Object>
			references = (Sender as SBXMLSig.TElXMLSigner).References;
			signatureUri = "";
		}
		else
		{
			// Resolving incoming references
			references = ((SBXMLSig.TElXMLVerifier)Sender).References;
			signatureUri = "";
			// The do-while with last raised by one walks indexes 0 to Count-1 and is skipped for
			// an empty list; the same pattern recurs throughout the class. GetEntry(idx) works
			// because verifier and signature entries share indexes.
			last = FVerifiers.Count - 1;
			idx = 0;
			if (idx <= last)
			{
				last++;
				do
				{
					if (FVerifiers[idx] == Sender)
					{
						signatureUri = NewSignatures.GetEntry(idx).FullUri;
						break;
					}
					idx++;
				} while (idx != last);
			}
		}
		((XmlSignatureWriter)this).BindActiveStores();
		((XmlSignatureWriter)this).ApplyInfoTypes(signatureUri, 131072);
		// refIndex stays -1 when the reference is not in the sender's list.
		refIndex = -1;
		last = references.Count - 1;
		idx = 0;
		if (idx <= last)
		{
			last++;
			do
			{
				if (references[idx] == Reference)
				{
					refIndex = idx;
					break;
				}
				idx++;
			} while (idx != last);
		}
		// True when refIndex is -1 or past the end of CurrentReferences; for example, with 3
		// entries, refIndex 3 returns without raising the event.
		if (refIndex >= 0 ? refIndex >= CurrentReferences.Count : true)
		{
			// This is an indirect or built-in reference, cannot handle it generically
			return;
		}
		// The event handler may change CurrentReferences, so the bound is checked again before
		// GetReference.
		RaiseResolveReference(refIndex, URI);
		if (refIndex >= CurrentReferences.Count)
		{
			return;
		}
		refInfo = CurrentReferences.GetReference(refIndex);
		// A non-empty CustomPrefix is passed as the expression to FindXMLElement; otherwise the
		// entry's byte data, or its EmptyURIData flag, is used.
		if (refInfo.TargetType == 0)
		{
			if (!ValueUtilities.IsNullOrEmptyString(refInfo.CustomPrefix))
			{
				// Local node
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, refInfo.CustomPrefix, Namespaces);
				// Throws only when signatureUri is empty and nothing matched; when verifying under
				// a known signature URI, a null element is passed on as the node.
				if (!ValueUtilities.IsNullOrEmptyString(signatureUri) ? false : !StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + refInfo.CustomPrefix);
				}
				Reference.URINode = element;
				// An id from ValueMode is written onto the element only when signing (empty
				// signatureUri), ValueMode is set, and the element has no id under the configured
				// attribute yet.
				if (ValueUtilities.IsNullOrEmptyString(signatureUri) && !ValueUtilities.IsNullOrEmptyString(refInfo.ValueMode) && ValueUtilities.IsNullOrEmptyString(XmlSignatureHelper.GetElementId(element, idAttributeName, idAttributeNamespaceUri)))
				{
					XmlSignatureHelper.SetElementId(element, refInfo.ValueMode, idAttributeName, idAttributeNamespaceUri);
				}
			}
			else
			{
				// A null UriData counts as length 0; non-empty data is copied into the reference,
				// otherwise the native reference's EmptyURIData flag is carried over only when it
				// is set.
				int dataLength;
				if (refInfo.UriData != null)
				{
					dataLength = refInfo.UriData.Length;
				}
				else
				{
					dataLength = 0;
				}
				if (dataLength > 0)
				{
					Reference.URIData = SBBufferUtils.__Global.CloneArray(refInfo.UriData);
				}
				else if (refInfo.NativeReference.EmptyURIData)
				{
					Reference.EmptyURIData = refInfo.NativeReference.EmptyURIData;
				}
			}
		}
		else if (refInfo.TargetType == 1)
		{
			if (!ValueUtilities.IsNullOrEmptyString(refInfo.CustomPrefix))
			{
				// Local node
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, refInfo.CustomPrefix, Namespaces);
				if (!ValueUtilities.IsNullOrEmptyString(signatureUri) ? false : !StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(39845896, "XML element not found: " + refInfo.CustomPrefix);
				}
				Reference.URINode = element;
				if (ValueUtilities.IsNullOrEmptyString(signatureUri) && !ValueUtilities.IsNullOrEmptyString(refInfo.ValueMode) && ValueUtilities.IsNullOrEmptyString(XmlSignatureHelper.GetElementId(element, idAttributeName, idAttributeNamespaceUri)))
				{
					XmlSignatureHelper.SetElementId(element, refInfo.ValueMode, idAttributeName, idAttributeNamespaceUri);
				}
			}
		}
		else if (refInfo.TargetType == 2)
		{
			int dataLength;
			if (refInfo.UriData != null)
			{
				dataLength = refInfo.UriData.Length;
			}
			else
			{
				dataLength = 0;
			}
			if (dataLength > 0)
			{
				Reference.URIData = SBBufferUtils.__Global.CloneArray(refInfo.UriData);
			}
			else if (refInfo.NativeReference.EmptyURIData)
			{
				Reference.EmptyURIData = refInfo.NativeReference.EmptyURIData;
			}
		}
	}

	/// <summary>
	/// The three Raise methods forward to Listener through IReferenceValidationEvents and do
	/// nothing when no listener is set; they are virtual so subclasses can reroute them.
	/// </summary>
	protected internal virtual void RaiseDocumentLoaded(bool[] cancel)
	{
		if (Listener != null)
		{
			((object)Listener as IReferenceValidationEvents).FireDocumentLoaded(cancel);
		}
	}

	protected internal virtual void RaiseResolveReference(int referenceIndex, string uri)
	{
		if (Listener != null)
		{
			((object)Listener as IReferenceValidationEvents).FireResolveReference(referenceIndex, uri);
		}
	}

	protected internal virtual void RaiseReferenceValidated(int referenceIndex, string id, string uri, string refType, bool valid)
	{
		if (Listener != null)
		{
			((object)Listener as IReferenceValidationEvents).FireReferenceValidated(referenceIndex, id, uri, refType, valid);
		}
	}

	/// <summary>
	/// Sends the DocumentLoaded notification and raises the event with a one-element bool array the
	/// handler can set. A true value throws the cancel error, which stops BeginOperation before any
	/// validation.
	/// </summary>
	protected internal void NotifyDocumentLoaded()
	{
		NotifyNotification("DocumentLoaded", "");
		bool cancel = false;
		bool[] cancelFlag = ValueUtilities.PackBool(cancel);
		RaiseDocumentLoaded(cancelFlag);
		cancel = ValueUtilities.UnpackBool(cancelFlag);
		if (cancel)
		{
			ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
		}
	}

	/// <summary>
	/// Parses the input into FXMLDocument. ServerUrl is used as the input file path,
	/// CertificateStream as the input stream and RawCertificate as the input bytes. ProxyHost and
	/// InputStream2 act as the output file and stream and are checked here too, so a bad output
	/// setting fails before any work. This is refused while Flags is above 0.
	/// </summary>
	protected internal void LoadInputDocument()
	{
		XmlSignatureProcessor self = this;
		if (Flags > 0)
		{
			ValueUtilities.ThrowWithCode(1048579, "Invalid component state");
		}
		// Throws when ServerUrl is empty, CertificateStream is null, and RawCertificate is null or
		// empty; a null RawCertificate counts as length 0.
		if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) ? false : CertificateStream == null ? (RawCertificate == null ? 0 : RawCertificate.Length) == 0 : false)
		{
			ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
		}
		// A file path together with a stream is rejected; the byte array is consulted only when
		// both are absent.
		if (ValueUtilities.IsNullOrEmptyString(ServerUrl) ? false : !(CertificateStream == null))
		{
			ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
		}
		if (ValueUtilities.IsNullOrEmptyString(ServerUrl) ? false : !System.IO.File.Exists(ServerUrl))
		{
			ValueUtilities.ThrowWithCode(39845889, "The input file does not exist");
		}
		if (ValueUtilities.IsNullOrEmptyString(ProxyHost) ? false : !(InputStream2 == null))
		{
			ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
		}
		try
		{
			// Intercepts are raised before and after loading, so hooks see the document object in
			// both states.
			self.RaiseIntercept(0, Label + ".BeforeOpenDocument.XMLDocument", FXMLDocument);
			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl))
			{
				FXMLDocument.LoadFromFile(ServerUrl, ElementPrefixText, NormalizeNewLines);
			}
			else
			{
				System.IO.Stream stream;
				if (CertificateStream == null)
				{
					// Bytes are wrapped in a temporary memory stream. The finally disposes the
					// stream only when it is not the caller's CertificateStream, which stays open.
					stream = StreamUtils.CreateMemoryStream(RawCertificate);
				}
				else
				{
					stream = CertificateStream;
				}
				try
				{
					FXMLDocument.LoadFromStream(stream, ElementPrefixText, NormalizeNewLines);
				}
				finally
				{
					if ((object)stream != (object)CertificateStream)
					{
						object obj = stream;
						ValueUtilities.DisposeAndNull(ref obj);
						stream = (System.IO.Stream)obj;
					}
				}
			}
			self.RaiseIntercept(0, Label + ".AfterLoadDocument.XMLDocument", FXMLDocument);
			// Whitespace is stripped after the after-load intercept has run.
			if (StripWhitespace)
			{
				XmlSignatureHelper.StripWhitespace(FXMLDocument);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			// Errors of the library's own type are rethrown unchanged by the catch above; any
			// other exception is wrapped with this message.
			StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
		}
	}

	/// <summary>
	/// Writes FXMLDocument to the ProxyHost file when one is set. Otherwise it writes to
	/// InputStream2, or to a temporary memory stream whose contents become SigningData when no
	/// output stream is given. WriteBom is applied to the document first, and only the temporary
	/// stream is disposed.
	/// </summary>
	protected internal void SaveOutputDocument()
	{
		XmlSignatureProcessor self = this;
		if (Flags > 0)
		{
			ValueUtilities.ThrowWithCode(1048579, "Invalid component state");
		}
		if (ValueUtilities.IsNullOrEmptyString(ProxyHost) ? false : !(InputStream2 == null))
		{
			ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
		}
		try
		{
			FXMLDocument.WriteBOM = WriteBom;
			self.RaiseIntercept(0, Label + ".BeforeSaveDocument.XMLDocument", FXMLDocument);
			if (!ValueUtilities.IsNullOrEmptyString(ProxyHost))
			{
				FXMLDocument.SaveToFile(ProxyHost, (short)0, ElementPrefixText);
			}
			else
			{
				System.IO.Stream stream;
				if (InputStream2 == null)
				{
					stream = new System.IO.MemoryStream();
				}
				else
				{
					stream = InputStream2;
				}
				try
				{
					FXMLDocument.SaveToStream(stream, (short)0, ElementPrefixText);
					if (InputStream2 == null)
					{
						SigningData = StreamUtils.ReadAllBytes(stream);
					}
				}
				finally
				{
					if ((object)stream != (object)InputStream2)
					{
						object obj = stream;
						ValueUtilities.DisposeAndNull(ref obj);
						stream = (System.IO.Stream)obj;
					}
				}
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Failed to save the file");
		}
	}

	/// <summary>
	/// Opens a possibly nested operation. At depth 0 it loads the input, extracts all signatures
	/// and fires DocumentLoaded; when Closing is true and any verifier exists, it also validates
	/// them all as not detached. Deeper calls reuse that state. Flags rises only after this
	/// succeeds, so a failure leaves the depth unchanged, which is why callers place this call
	/// before the try whose finally runs EndOperation.
	/// </summary>
	protected internal void BeginOperation()
	{
		XmlSignatureProcessor self = this;
		if (Flags == 0)
		{
			self.LoadInputDocument();
			try
			{
				self.LoadSignatures();
				self.NotifyDocumentLoaded();
				if (!Closing ? false : FVerifiers.Count > 0)
				{
					self.ValidateAllSignatures(false);
				}
			}
			catch (SecureBlackboxErrorBase) { throw; }
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
			}
		}
		Flags++;
	}

	/// <summary>
	/// Closes one level. The document is saved only when this brings the depth back to 0 and save
	/// is true; going from depth 2 to 1 saves nothing. A negative depth from an unmatched call is
	/// clamped to 0.
	/// </summary>
	protected internal void EndOperation(bool save)
	{
		XmlSignatureProcessor self = this;
		Flags--;
		if (Flags != 0 ? false : save)
		{
			self.SaveOutputDocument();
		}
		if (Flags < 0)
		{
			Flags = 0;
		}
	}

	/// <summary>
	/// Hooks the reference-resolution callback onto each verifier before it loads; virtual so a
	/// subclass can attach more handlers.
	/// </summary>
	protected internal virtual void PrepareVerifier(SBXMLSig.TElXMLVerifier AVerifier)
	{
		AVerifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(tsbXMLResolveReferenceEventCallback);
	}

	/// <summary>
	/// For each verifier, the XAdES processor is detached from it and the list slot is nulled. The
	/// processor and then the verifier are disposed separately, and finally the list is emptied.
	/// </summary>
	protected internal void ClearVerifiers()
	{
		SBXMLSig.TElXMLVerifier verifier;
		SBXMLAdESIntf.TElXAdESProcessor processor;
		int idx;
		int last = FVerifiers.Count - 1;
		idx = 0;
		if (idx <= last)
		{
			last++;
			do
			{
				verifier = FVerifiers[idx] as SBXMLSig.TElXMLVerifier;
				processor = verifier.XAdESProcessor;
				verifier.XAdESProcessor = null;
				FVerifiers[idx] = null;
				object obj = processor;
				ValueUtilities.DisposeAndNull(ref obj);
				processor = (SBXMLAdESIntf.TElXAdESProcessor)obj;
				obj = verifier;
				ValueUtilities.DisposeAndNull(ref obj);
				verifier = (SBXMLSig.TElXMLVerifier)obj;
				idx++;
			} while (idx != last);
		}
		FVerifiers.Clear();
	}

	/// <summary>
	/// Builds the verifier and the signature item for one signature element. The verifier is added
	/// to FVerifiers before Load, so ClearVerifiers still disposes it if loading throws. The item
	/// is appended to NewSignatures next to its verifier and filled with XML-DSig details. When the
	/// verifier created a XAdES processor, the item also gets XAdES, revocation and timestamp data.
	/// </summary>
	protected internal void ExtractSignature(SBXMLCore.TElXMLDOMElement Element)
	{
		XmlSignatureProcessor self = this;
		XmlSignatureProcessor.ExtractionContext context;
		SBXMLSig.TElXMLVerifier verifier;
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
		XmlSignatureItem item;
		int verifierIndex;
		XmlSignatureProcessor.ExtractionContext empty;
		empty = default(XmlSignatureProcessor.ExtractionContext);
		context = empty;
		context.Owner = this;
		context.Element = Element;
		verifier = new SBXMLSig.TElXMLVerifier((SBBaseClasses.Component)null);
		verifierIndex = FVerifiers.Add(verifier);
		try
		{
			PrepareVerifier(verifier);
			verifier.Load(context.Element);
		}
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Failed to load signature data");
		}
		item = new NativeXAdESSignature();
		// Uri is the FullUri of the signature whose XAdES counter-signatures contain this element,
		// or "" when none does.
		item.Uri = XmlSignatureProcessor.FindParentSignatureId(ref context);
		item.Validator = this;
		NewSignatures.AppendReference(item);
		item.Identifier = XmlSignatureHelper.GetElementXPointer(context.Element, Namespaces);
		if (StreamUtils.IsNotNull(verifier))
		{
			self.ExtractXMLInfo(verifier, item);
			self.ExtractReferences(item, verifier.References);
			item.FObjects = verifier.Signature.Objects;
			item.Revision = verifier.SignatureCompliance;
			item.SignatureType = 0;
			// Bit 2 is tested before bit 1: SignatureType 3 gives 2, 1 gives 1, and 0 or 4 gives
			// 4.
			if ((2 & verifier.SignatureType) > 0)
			{
				item.SignatureType = 2;
			}
			else if ((1 & verifier.SignatureType) > 0)
			{
				item.SignatureType = 1;
			}
			else
			{
				item.SignatureType = 4;
			}
		}
		xadesVerifier = verifier.XAdESProcessor;
		if (StreamUtils.IsNotNull(xadesVerifier))
		{
			self.SetupXAdESVerifierEvents(xadesVerifier);
			self.ExtractXAdESInfo(xadesVerifier, item);
			self.ExtractRevInfo(xadesVerifier, item);
			// verifierIndex ties the extracted timestamps to this signature's position in
			// FVerifiers.
			self.ExtractTimestamps(verifierIndex, xadesVerifier);
			self.ExtractRuntimeXAdESInfo(xadesVerifier, item);
		}
	}

	/// <summary>
	/// Rebuilds all per-document state. Embedded certificates, CRLs, OCSPs, signature items,
	/// timestamps and verifiers are cleared, then each element in the node set from
	/// FindAllSignatures is extracted in order. The node set is disposed even if an extraction
	/// throws. ClientAuthRequestedFlag is reset to false until ValidateAllSignatures sets it.
	/// </summary>
	protected internal void LoadSignatures()
	{
		XmlSignatureProcessor self = this;
		((XmlSignatureWriter)this).BindActiveStores();
		EmbeddedCertificates.Clear();
		EmbeddedCrls.Clear();
		EmbeddedOcsps.Clear();
		NewSignatures.Clear();
		// The active signature reverts to the writer's NewSignature while the list is rebuilt.
		ActiveNewSignature = NewSignature;
		Timestamps.Clear();
		self.ClearVerifiers();
		SBXMLCore.TElXMLNodeSet signatures = XmlSignatureHelper.FindAllSignatures(FXMLDocument);
		try
		{
			if (StreamUtils.IsNotNull(signatures))
			{
				SBXMLCore.TElXMLDOMNode node;
				int idx;
				int last = signatures.Count - 1;
				idx = 0;
				if (idx <= last)
				{
					last++;
					do
					{
						node = signatures[idx];
						// Non-element nodes in the set are skipped.
						if (node is SBXMLCore.TElXMLDOMElement)
						{
							self.ExtractSignature(node as SBXMLCore.TElXMLDOMElement);
						}
						idx++;
					} while (idx != last);
				}
			}
		}
		finally
		{
			object obj = signatures;
			ValueUtilities.DisposeAndNull(ref obj);
			signatures = (SBXMLCore.TElXMLNodeSet)obj;
		}
		ClientAuthRequestedFlag = false;
		NotifyNotification("SignaturesLoaded", "");
	}

	/// <summary>
	/// Re-reads XAdES and revocation data for one signature and replaces its timestamps; the index
	/// must satisfy 0 &lt;= index &lt; FVerifiers.Count.
	/// </summary>
	protected internal void RefreshSignatureInfo(int index)
	{
		XmlSignatureProcessor self = this;
		if (index >= 0 ? index >= FVerifiers.Count : true)
		{
			ValueUtilities.ThrowError("Index out of bounds");
		}
		SBXMLSig.TElXMLVerifier verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
		if (StreamUtils.IsNotNull(xadesVerifier))
		{
			XmlSignatureItem item = self.Settings.GetItemAt(index);
			self.ExtractXAdESInfo(xadesVerifier, item);
			self.ExtractRevInfo(xadesVerifier, item);
			string signatureUri = item.FullUri;
			int idx;
			int first = 0;
			// Timestamps are scanned from the end so that RemoveAt does not shift entries not yet
			// visited. With 3 entries, idx runs 2, 1, 0, and the loop stops when idx reaches
			// first, which is now -1.
			idx = Timestamps.Count - 1;
			if (idx >= first)
			{
				first--;
				do
				{
					if (SBStrUtils.__Global.StringEquals(Timestamps.GetItemAt(idx).ParentEntity, signatureUri))
					{
						Timestamps.RemoveAt(idx);
					}
					idx--;
				} while (idx != first);
			}
			self.ExtractTimestamps(index, xadesVerifier);
			self.ExtractRuntimeXAdESInfo(xadesVerifier, item);
		}
	}

	/// <summary>
	/// Binds the verifier's references before validation. Detached data is used when Detached is
	/// passed, or when a data file name, a stream or non-empty bytes are set. References under
	/// detachedResourceUri, or all of them when it is empty, are then resolved into FDataDocument
	/// or dataBytes. References still unresolved are matched in FXMLDocument by empty URI or local
	/// id.
	/// </summary>
	protected internal void InternalResolveReferences(SBXMLSig.TElXMLVerifier Verifier, bool Detached)
	{
		XmlSignatureProcessor self = this;

		bool hasDetachedData;
		// Reduces to Detached or a non-empty dataFileName or a non-null dataStream; only when all
		// three are false does the byte array's length decide.
		if (!(!Detached ? !ValueUtilities.IsNullOrEmptyString(dataFileName) : true) ? !(dataStream == null) : true)
		{
			hasDetachedData = true;
		}
		else
		{
			int dataLength;
			if (dataBytes != null)
			{
				dataLength = dataBytes.Length;
			}
			else
			{
				dataLength = 0;
			}
			hasDetachedData = dataLength > 0;
		}
		SBXMLSec.TElXMLReference reference;
		string uri, id;
		int idx;
		if (hasDetachedData)
		{
			Detached = true; // If there is at least one detached reference, we have to compensate it in all of them
			// Throws when no file name, no stream and no non-empty bytes are set, which can happen
			// only when Detached was passed in.
			if (!ValueUtilities.IsNullOrEmptyString(dataFileName) ? false : dataStream == null ? (dataBytes == null ? 0 : dataBytes.Length) == 0 : false)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
			}
			if (ValueUtilities.IsNullOrEmptyString(dataFileName) ? false : !(dataStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
			}
			if (ValueUtilities.IsNullOrEmptyString(dataFileName) ? false : !System.IO.File.Exists(dataFileName))
			{
				ValueUtilities.ThrowWithCode(39845890, "Data file does not exist");
			}
			// XML data is parsed into FDataDocument. Other types get a fresh document and, only
			// when a file name or stream is set, bytes read by LoadDataBytes, so bytes the caller
			// supplied are used as they are.
			if (self.IsXmlDataType())
			{
				self.LoadDataDocument();
			}
			else
			{
				object obj = FDataDocument;
				ValueUtilities.DisposeAndNull(ref obj);
				FDataDocument = (SBXMLCore.TElXMLDOMDocument)obj;
				FDataDocument = new SBXMLCore.TElXMLDOMDocument();
				if (ValueUtilities.IsNullOrEmptyString(dataFileName) ? StreamUtils.IsNotNull(dataStream) : true)
				{
					self.LoadDataBytes();
				}
			}
			int last = Verifier.References.Count - 1;
			idx = 0;
			if (idx <= last)
			{
				last++;
				do
				{
					reference = Verifier.References[idx];
					// Skips already-resolved references, except when the signature element is the
					// document's root, detachedResourceUri is empty and the reference URI is
					// empty; such a reference is resolved again against the detached data.
					if (!reference.IsURIResolved() ? false : !((object)Verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && ValueUtilities.IsNullOrEmptyString(detachedResourceUri) && ValueUtilities.IsNullOrEmptyString(reference.URI)))
					{
						// The reference has been resolved during Processor.Verify()
					}
					else if (ValueUtilities.IsNullOrEmptyString(detachedResourceUri) || SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri))
					{
						if (!ValueUtilities.IsNullOrEmptyString(detachedResourceUri))
						{
							// Cuts the prefix off. For example, prefix "data/" (5 chars) and URI
							// "data/#p1" (8 chars) give the substring from 5 of length 3, "#p1";
							// null strings count as length 0.
							uri = SBStrUtils.__Global.StringSubstring(reference.URI, 0 + (detachedResourceUri == null ? 0 : detachedResourceUri.Length), (reference.URI == null ? 0 : reference.URI.Length) - (detachedResourceUri == null ? 0 : detachedResourceUri.Length));
						}
						else
						{
							uri = reference.URI;
						}
						// An empty remaining URI means the whole data: the data document's root
						// when there is one, otherwise a copy of dataBytes.
						if (SBStrUtils.__Global.StringIsEmpty(uri))
						{
							if (StreamUtils.IsNotNull(FDataDocument.DocumentElement))
							{
								reference.URINode = FDataDocument.DocumentElement;
							}
							else
							{
								reference.URIData = SBBufferUtils.__Global.CloneArray(dataBytes);
							}
						}
						else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
						{
							// The id lookup tries the configured attribute and namespace, then
							// FindElementById's default form, then "*" as the attribute name; each
							// step runs only if the previous one found nothing.
							reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, id, idAttributeName, idAttributeNamespaceUri);
							if (!StreamUtils.IsNotNull(reference.URINode))
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, id);
								if (!StreamUtils.IsNotNull(reference.URINode))
								{
									reference.URINode = SBXMLUtils.__Global.FindElementById(FDataDocument.DocumentElement, id, "*");
								}
							}
						}
					}
					idx++;
				} while (idx != last);
			}
		}
		// Second pass, over the main document. Resolved references are skipped, and when running
		// detached with a non-empty prefix, URIs under that prefix are left to the detached pass.
		int lastRef = Verifier.References.Count - 1;
		idx = 0;
		if (idx <= lastRef)
		{
			lastRef++;
			do
			{
				reference = Verifier.References[idx];
				if (reference.IsURIResolved())
				{
					// The reference has been resolved during Processor.Verify()
				}
				else if (!(Detached && !ValueUtilities.IsNullOrEmptyString(detachedResourceUri) && SBStrUtils.__Global.StringStartsWith(reference.URI, detachedResourceUri)))
				{
					uri = reference.URI;
					if (SBStrUtils.__Global.StringIsEmpty(uri))
					{
						// An empty URI in the main document refers to its root element.
						reference.URINode = FXMLDocument.DocumentElement;
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
					{
						reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, id, idAttributeName, idAttributeNamespaceUri);
						if (!StreamUtils.IsNotNull(reference.URINode))
						{
							reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, id);
							if (!StreamUtils.IsNotNull(reference.URINode))
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(FXMLDocument.DocumentElement, id, "*");
							}
						}
					}
				}
				idx++;
			} while (idx != lastRef);
		}
		// When running detached and the data came from a file or stream, the bytes read by
		// LoadDataBytes are dropped after use; bytes set directly by the caller are kept.
		if (!Detached ? false : ValueUtilities.IsNullOrEmptyString(dataFileName) ? StreamUtils.IsNotNull(dataStream) : true)
		{
			dataBytes = ValueUtilities.EmptyBytes();
		}
	}

	/// <summary>
	/// Validates the signature at index, which addresses both FVerifiers and NewSignatures. It
	/// finds a candidate signer certificate and reports it through NotifySignatureFound, whose
	/// handler may stop processing or change chain validation. It then resolves references and
	/// checks the signature value, each reference, the XAdES data and finally the chain. Results go
	/// into the item's SignatureValidityState, ResultCode and status fields.
	/// </summary>
	protected internal void ValidateSignatureAt(int index, bool detached)
	{
		XmlSignatureProcessor self = this;
		XmlSignatureItem sig;
		SBXMLSig.TElXMLVerifier verifier;
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
		int idx, certIndex, refIndex;
		SBCustomCertStorage.TElCertificateLookup lookup;
		SBXMLSec.TElXMLKeyInfoX509Data x509Data;
		SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
		verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
		xadesVerifier = verifier.XAdESProcessor;
		sig = ((SignatureList)(object)NewSignatures).GetSignature(index);
		// The item becomes the active signature; ValidateAllSignatures and Revalidate restore
		// NewSignature in their finally blocks.
		ActiveNewSignature = sig;
		sig.ResetChainState();
		((XmlSignatureWriter)this).BindActiveStores();
		((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
		SBX509.TElX509Certificate cert;
		CertificateEntry certEntry = null;
		x509Data = null;
		cert = null;
		// The XAdES signer certificate is tried first, only when the processor is a
		// TElXAdESVerifier and is enabled; registering it gives the EmbeddedCertificates index
		// kept in ResultCode.
		if (StreamUtils.IsNotNull(verifier.XAdESProcessor) && (object)verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier ? verifier.XAdESProcessor.IsEnabled : false)
		{
			cert = verifier.XAdESProcessor.GetSignerCertificate();
			if (StreamUtils.IsNotNull(cert))
			{
				sig.ResultCode = self.RegisterEmbeddedCertificate(cert);
				certEntry = EmbeddedCertificates[sig.ResultCode];
			}
		}
		SBCustomCertStorage.TElMemoryCertStorage storage;
		bool[] cancel;
		bool valid, proceed, validateChain;
		bool[] proceedFlag, chainFlag;
		int last = verifier.Signature.KeyInfo.Count - 1;
		idx = 0;
		if (idx <= last)
		{
			last++;
			do
			{
				// Only the first X509 KeyInfo entry is used.
				if (verifier.Signature.KeyInfo[idx] is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					x509Data = verifier.Signature.KeyInfo[idx] as SBXMLSec.TElXMLKeyInfoX509Data;
					break;
				}
				idx++;
			} while (idx != last);
		}
		object obj;
		// KeyInfo is consulted only when the XAdES step found no entry. An embedded certificate is
		// taken directly, else the first certificate of the first chain in the KeyInfo storage,
		// else storage entry 0.
		if (!StreamUtils.IsNotNull(x509Data) ? false : !StreamUtils.IsNotNull(certEntry))
		{
			if (StreamUtils.IsNotNull(x509Data.Certificate))
			{
				cert = x509Data.Certificate;
			}
			else if (!StreamUtils.IsNotNull(x509Data.CertStorage) ? false : x509Data.CertStorage.Count > 0)
			{
				if (x509Data.CertStorage.ChainCount > 0)
				{
					cert = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
				}
				else
				{
					cert = x509Data.CertStorage[0];
				}
			}
			// The nested ternaries reduce to this: cert is set and its PublicKeyAlgorithm is one
			// of 0, 4, 11, 12, 21, 23, 24, 25 or 26. Such a certificate is registered. Otherwise,
			// including when no certificate was embedded, the known certificates are searched and
			// cert keeps whatever value it had.
			if (!StreamUtils.IsNotNull(cert) ? false : !(!(!(!(!(!(!(cert.PublicKeyAlgorithm != 0 ? cert.PublicKeyAlgorithm == 12 : true) ? cert.PublicKeyAlgorithm == 11 : true) ? cert.PublicKeyAlgorithm == 4 : true) ? cert.PublicKeyAlgorithm == 23 : true) ? cert.PublicKeyAlgorithm == 25 : true) ? cert.PublicKeyAlgorithm == 24 : true) ? cert.PublicKeyAlgorithm == 26 : true) ? cert.PublicKeyAlgorithm == 21 : true)
			{
				sig.ResultCode = self.RegisterEmbeddedCertificate(cert);
				certEntry = EmbeddedCertificates[sig.ResultCode];
			}
			else
			{
				lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
				try
				{
					// Issuer and serial number take precedence over a subject key id, and only the
					// first of each is used.
					if (x509Data.IssuerSerialCount > 0)
					{
						lookup.Criteria = 1025;
						lookup.IssuerRDN.Assign(x509Data[0]);
						lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
						lookup.Options = 3;
						self.CopyKnownCertificates();
						// FindFirst may return a negative index when no match is found; the entry
						// is then left unset.
						certIndex = FNativeKnownCertificates.FindFirst(lookup);
						if (certIndex >= 0)
						{
							certEntry = KnownCertificateList[certIndex];
						}
					}
					else if (x509Data.SKICount > 0)
					{
						lookup.Criteria = 128;
						lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
						lookup.Options = 3;
						self.CopyKnownCertificates();
						certIndex = FNativeKnownCertificates.FindFirst(lookup);
						if (certIndex >= 0)
						{
							certEntry = KnownCertificateList[certIndex];
						}
					}
				}
				finally
				{
					obj = lookup;
					ValueUtilities.DisposeAndNull(ref obj);
					lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
				}
			}
		}
		if (StreamUtils.IsNotNull(certEntry))
		{
			sig.Label2 = certEntry.SubjectDn;
			sig.Reference = certEntry.IssuerDn;
			sig.Data2 = certEntry.SerialNumber;
			sig.Payload = certEntry.SubjectKeyId;
		}
		// validateChain starts true only for signatures with a XAdES processor. Both flags travel
		// as one-element arrays so the NotifySignatureFound handler can change them.
		proceed = true;
		validateChain = StreamUtils.IsNotNull(verifier.XAdESProcessor);
		proceedFlag = ValueUtilities.PackBool(proceed);
		chainFlag = ValueUtilities.PackBool(validateChain);
		// The notification carries whatever identification is available: a found certificate
		// entry, else the first issuer and serial, else the first subject key id, else empty
		// values.
		if (StreamUtils.IsNotNull(certEntry))
		{
			self.NotifySignatureFound(index, sig.FullUri, sig.Reference2, sig.Data, sig.Payload2, StreamUtils.IsNotNull(certEntry), proceedFlag, chainFlag);
		}
		else if (!StreamUtils.IsNotNull(x509Data))
		{
			self.NotifySignatureFound(index, sig.FullUri, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, chainFlag);
		}
		else if (x509Data.IssuerSerialCount > 0)
		{
			self.NotifySignatureFound(index, sig.FullUri, x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedFlag, chainFlag);
		}
		else if (x509Data.SKICount > 0)
		{
			self.NotifySignatureFound(index, sig.FullUri, "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedFlag, chainFlag);
		}
		else
		{
			self.NotifySignatureFound(index, sig.FullUri, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, chainFlag);
		}
		proceed = ValueUtilities.UnpackBool(proceedFlag);
		validateChain = ValueUtilities.UnpackBool(chainFlag);
		// A handler that declines processing ends validation here: the state becomes 3 when no
		// certificate entry was found and 1 when one was, and ClientAuthRequestedFlag is cleared.
		if (!proceed)
		{
			if (!StreamUtils.IsNotNull(certEntry))
			{
				sig.SignatureValidityState = 3;
			}
			else
			{
				sig.SignatureValidityState = 1;
			}
			ClientAuthRequestedFlag = false;
			return;
		}
		if (!proceed)
		{
			sig.SignatureValidityState = 1;
			return;
		}
		self.InternalResolveReferences(verifier, detached);
		// For SignatureMethodType 1, HmacKey is copied into temporary key data set on the
		// verifier; after validation that key data is removed and disposed.
		if (verifier.SignatureMethodType == 1)
		{
			hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
			hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(HmacKey);
			verifier.KeyData = hmacData;
		}
		try
		{
			self.RaiseIntercept(0, Label + ".BeforeValidateSignature.XMLVerifier", verifier);
			valid = false;
			// The candidate certificate is tried alone in a temporary memory store first; only if
			// that fails, or there is no candidate, are all known certificates tried.
			if (StreamUtils.IsNotNull(cert))
			{
				storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					storage.Add(cert, false);
					valid = verifier.ValidateSignature((SBCustomCertStorage.TElCustomCertStorage)storage);
				}
				finally
				{
					obj = storage;
					ValueUtilities.DisposeAndNull(ref obj);
					storage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
				}
			}
			if (!valid)
			{
				self.CopyKnownCertificates();
				valid = verifier.ValidateSignature((SBCustomCertStorage.TElCustomCertStorage)FNativeKnownCertificates);
			}
			if (valid)
			{
				sig.SignatureValidityState = 0;
			}
			else
			{
				sig.SignatureValidityState = 2;
			}
		}
		catch (System.Exception)
		{
			// Any exception from validation is recorded as state 4 instead of propagating.
			sig.SignatureValidityState = 4;
		}
		if (verifier.SignatureMethodType == 1)
		{
			verifier.KeyData = null;
			obj = hmacData;
			ValueUtilities.DisposeAndNull(ref obj);
			hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
		}
		// After validation, the verifier's own SignerCertificate, when set, replaces the earlier
		// candidate in the item; otherwise ResultCode becomes -1 and the identity fields are
		// emptied.
		if (StreamUtils.IsNotNull(verifier.SignerCertificate))
		{
			sig.ResultCode = self.RegisterEmbeddedCertificate(verifier.SignerCertificate);
			certEntry = EmbeddedCertificates[sig.ResultCode];
			sig.Label2 = certEntry.SubjectDn;
			sig.Reference = certEntry.IssuerDn;
			sig.Data2 = certEntry.SerialNumber;
			sig.Payload = certEntry.SubjectKeyId;
		}
		else
		{
			sig.ResultCode = -1;
			sig.Label2 = "";
			sig.Reference = "";
			sig.Data2 = ValueUtilities.EmptyBytes();
			sig.Payload = ValueUtilities.EmptyBytes();
		}
		// References are checked only for a signature in state 0. Each failing reference sets
		// state 5, but the loop continues, so every non-null reference is reported through
		// RaiseReferenceValidated.
		if (sig.SignatureValidityState == 0)
		{
			self.RaiseIntercept(0, Label + ".BeforeValidateReference.XMLVerifier", verifier);
			last = verifier.References.Count - 1;
			idx = 0;
			if (idx <= last)
			{
				last++;
				do
				{
					if (StreamUtils.IsNotNull(verifier.References[idx]))
					{
						refIndex = idx;
						// Reference i maps to ExtraSettings entry i. Past the end of that list it
						// becomes -1, so no IsCached flag is set and the event receives -1; for
						// example, with 3 references and 2 settings, the third reports -1.
						if (refIndex >= sig.ExtraSettings.Count)
						{
							refIndex = -1;
						}
						((XmlSignatureWriter)this).BindActiveStores();
						((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
						valid = verifier.ValidateReference(verifier.References[idx]);
						if (!valid)
						{
							sig.SignatureValidityState = 5;
						}
						if (refIndex >= 0)
						{
							sig.ExtraSettings.GetReference(refIndex).IsCached = valid;
						}
						self.RaiseReferenceValidated(refIndex, verifier.References[idx].ID, verifier.References[idx].URI, verifier.References[idx].RefType, valid);
					}
					idx++;
				} while (idx != last);
			}
		}
		if (StreamUtils.IsNotNull(xadesVerifier))
		{
			self.RaiseIntercept(0, Label + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
			// A first XAdES check without chain validation runs when IsAllowedChar accepts the
			// item's AdesSignatureLevels; a failure ORs 16 into StatusCode and leaves
			// SignatureValidityState as it is.
			if (sig.SignatureValidityState == 0)
			{
				self.ExtractXAdESInfo(xadesVerifier, sig);
				if (TspHelpers.IsAllowedChar(sig.AdesSignatureLevels) ? !self.VerifyXAdES(xadesVerifier, index, sig, false, false) : false)
				{
					sig.StatusCode = sig.StatusCode | 16;
				}
			}
		}
		else
		{
			self.ExtractXAdESInfo(xadesVerifier, sig);
		}
		((XmlSignatureWriter)this).BindActiveStores();
		((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
		// A handler of the validated notification can cancel, and the cancel aborts the whole
		// operation, including any signatures ValidateAllSignatures has not reached yet.
		cancel = ValueUtilities.PackBool(false);
		self.NotifySignatureValidated(index, sig.FullUri, sig.Reference2, sig.Data, sig.Payload2, sig.SignatureValidityState, cancel);
		if (ValueUtilities.UnpackBool(cancel))
		{
			TspHelpers.ThrowCancelled();
		}
		((XmlSignatureWriter)this).BindActiveStores();
		((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
		if (sig.SignatureValidityState == 0)
		{
			// Chain validation is refused when Label is "XMLVerifier". Under other labels it runs
			// inside VerifyXAdES, or, when IsAllowedChar rejects the levels, through VerifyChain
			// with the certificates taken from KeyInfo.
			if (!validateChain ? false : Label == "XMLVerifier")
			{
				ValueUtilities.ThrowWithCode(1048578, "Certificate chain validation is not supported");
			}
			if (TspHelpers.IsAllowedChar(sig.AdesSignatureLevels))
			{
				self.RaiseIntercept(0, Label + ".BeforeVerifyXAdES.XMLVerifier", verifier);
				self.RaiseIntercept(0, Label + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
				// Storages are copied to their native forms only for this check and cleared again
				// in the finally.
				self.CopyStoragesToNative();
				try
				{
					self.VerifyXAdES(xadesVerifier, index, sig, validateChain, true);
				}
				finally
				{
					self.ClearNativeStorages();
				}
			}
			else if (validateChain)
			{
				self.CopyStoragesToNative();
				storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
				try
				{
					verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
					self.VerifyChain(index, sig, verifier.SignerCertificate, storage);
				}
				finally
				{
					obj = storage;
					ValueUtilities.DisposeAndNull(ref obj);
					storage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
					self.ClearNativeStorages();
				}
			}
		}
		// Any signature or chain failure clears ClientAuthRequestedFlag, which
		// ValidateAllSignatures sets to true first.
		if ((sig.SignatureValidityState != 0) || !(sig.ChainValidityResult == 0))
		{
			ClientAuthRequestedFlag = false;
		}
	}

	/// <summary>
	/// Validates every extracted signature with one shared certificate validator, which is attached
	/// to ChainValidator for the run and disposed afterwards. ClientAuthRequestedFlag starts true
	/// and stays true only if no signature clears it. The finally restores NewSignature as the
	/// active signature and rebinds the stores even when a validation throws.
	/// </summary>
	protected internal void ValidateAllSignatures(bool detached)
	{
		XmlSignatureProcessor self = this;
		ClientAuthRequestedFlag = true;
		FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
		try
		{
			ChainValidator.Attach(FCertificateValidator);
			self.ApplyCertValidatorSettings(FCertificateValidator);
			FCertificateValidator.LookupCRLByNameIfDPNotPresent = true;
			int idx;
			int last = FVerifiers.Count - 1;
			idx = 0;
			if (idx <= last)
			{
				last++;
				do
				{
					self.ValidateSignatureAt(idx, detached);
					idx++;
				} while (idx != last);
			}
		}
		finally
		{
			ActiveNewSignature = NewSignature;
			ChainValidator.Detach(FCertificateValidator);
			object obj = FCertificateValidator;
			ValueUtilities.DisposeAndNull(ref obj);
			FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
			((XmlSignatureWriter)this).BindActiveStores();
		}
	}

	/// <summary>
	/// Parses detached data into FDataDocument from dataFileName, else from dataStream, else from a
	/// temporary stream over dataBytes; only that temporary stream is disposed. The intercepts and
	/// whitespace stripping mirror LoadInputDocument.
	/// </summary>
	protected internal void LoadDataDocument()
	{
		XmlSignatureProcessor self = this;
		try
		{
			self.RaiseIntercept(0, Label + ".BeforeLoadDocument.DataDocument", FDataDocument);
			if (!ValueUtilities.IsNullOrEmptyString(dataFileName))
			{
				FDataDocument.LoadFromFile(dataFileName, ElementPrefixText, NormalizeNewLines);
			}
			else
			{
				System.IO.Stream stream;
				if (dataStream == null)
				{
					stream = StreamUtils.CreateMemoryStream(dataBytes);
				}
				else
				{
					stream = dataStream;
				}
				try
				{
					FDataDocument.LoadFromStream(stream, ElementPrefixText, NormalizeNewLines);
				}
				finally
				{
					if ((object)stream != (object)dataStream)
					{
						object obj = stream;
						ValueUtilities.DisposeAndNull(ref obj);
						stream = (System.IO.Stream)obj;
					}
				}
			}
			self.RaiseIntercept(0, Label + ".AfterLoadDocument.DataDocument", FDataDocument);
			if (StripWhitespace)
			{
				XmlSignatureHelper.StripWhitespace(FDataDocument);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Failed to load data");
		}
	}

	/// <summary>
	/// Fills dataBytes from dataFileName, disposing the opened file stream, or by reading
	/// dataStream, which is left open; with neither, the existing dataBytes are kept. For type
	/// base64, matched case-insensitively, the bytes are then decoded whichever source they came
	/// from.
	/// </summary>
	protected internal void LoadDataBytes()
	{
		try
		{
			System.IO.Stream stream;
			if (!ValueUtilities.IsNullOrEmptyString(dataFileName))
			{
				stream = StreamUtils.OpenReadStream(dataFileName);
				try
				{
					dataBytes = StreamUtils.ReadAllBytes(stream);
				}
				finally
				{
					object obj = stream;
					ValueUtilities.DisposeAndNull(ref obj);
					stream = (System.IO.Stream)obj;
				}
			}
			else if (StreamUtils.IsNotNull(dataStream))
			{
				stream = dataStream;
				dataBytes = StreamUtils.ReadAllBytes(stream);
			}
			if (SBStrUtils.__Global.StringEquals(dataType, "base64", true))
			{
				dataBytes = SBEncoding.__Global.Base64DecodeBinary(dataBytes);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Failed to load the file");
		}
	}

	protected internal bool IsXmlDataType()
	{
		// Case-insensitive, so "XML", "xml" and "Xml" all count as XML.
		bool result = SBStrUtils.__Global.StringEquals(dataType, "xml", true);
		return result;
	}

	/// <summary>
	/// Known names keep the caller's casing, so "BASE64" is stored as given; any other value
	/// becomes "XML".
	/// </summary>
	protected internal void SetDataType(string value)
	{
		if (SBStrUtils.__Global.StringEquals(value, "xml", true))
		{
			dataType = value;
		}
		else if (SBStrUtils.__Global.StringEquals(value, "data", true))
		{
			dataType = value;
		}
		else if (SBStrUtils.__Global.StringEquals(value, "base64", true))
		{
			dataType = value;
		}
		else
		{
			dataType = "XML";
		}
	}

	/// <summary>
	/// The name comes from the active signature's Revision: 1 to 4 map to the EBICS variants, and 0
	/// or any other value maps to "XML-DSig".
	/// </summary>
	protected internal string GetSignatureFormatName()
	{
		string name;
		switch (((XmlSignatureItem)(object)ActiveNewSignature).Revision)
		{
			case 1:
				name = "EBICS";
				break;
			case 2:
				name = "EBICS_H3";
				break;
			case 3:
				name = "EBICS_H4";
				break;
			case 4:
				name = "EBICS_H5";
				break;
			case 0:
				name = "XML-DSig";
				break;
			default:
				name = "XML-DSig";
				break;
		}
		return name;
	}

	protected internal override ConfigEntryList CreateSignatureList()
	{
		// The list holds NativeXAdESSignature items, which ExtractSignature appends.
		ConfigEntryList list = new NativeXAdESSignatureList();
		return list;
	}

	public string GetDataFileName()
	{
		string result = dataFileName;
		return result;
	}

	public void SetDataFileName(string value)
	{
		dataFileName = value;
	}

	public System.IO.Stream GetDataStream()
	{
		System.IO.Stream result = dataStream;
		return result;
	}

	public void SetDataStream(System.IO.Stream value)
	{
		dataStream = value;
	}

	/// <summary>
	/// Returns the stored array itself, not a copy, so it reflects bytes read by LoadDataBytes and
	/// their later clearing.
	/// </summary>
	public byte[] GetDataBytes()
	{
		byte[] result = dataBytes;
		return result;
	}

	public void SetDataBytes(byte[] value)
	{
		dataBytes = ValueUtilities.CloneBytes(value);
	}

	/// <summary>
	/// Maps the type name to 1 for data, 2 for base64 and 0 for anything else, case-insensitively;
	/// SetDataTypeCode maps back and turns any code other than 1 or 2 into "XML".
	/// </summary>
	public int GetDataTypeCode()
	{
		int result;
		if (SBStrUtils.__Global.StringEquals(dataType, "data", true))
		{
			result = 1;
		}
		else if (SBStrUtils.__Global.StringEquals(dataType, "base64", true))
		{
			result = 2;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void SetDataTypeCode(int value)
	{
		if (value == 1)
		{
			dataType = "Data";
		}
		else if (value == 2)
		{
			dataType = "Base64";
		}
		else
		{
			dataType = "XML";
		}
	}

	public string GetDetachedResourceUri()
	{
		string result = detachedResourceUri;
		return result;
	}

	public void SetDetachedResourceUri(string value)
	{
		detachedResourceUri = value;
	}

	public NativeXAdESSignatureList GetSettings()
	{
		NativeXAdESSignatureList result = (NativeXAdESSignatureList)(object)ActiveSignatures;
		return result;
	}

	/// <summary>
	/// Handles the five verification keys by case-insensitive name and formats the field through
	/// the component's converter; every other name goes to the writer's GetConfig.
	/// </summary>
	protected internal override string GetConfig(string name)
	{
		string result;
		if (ValueUtilities.EqualsIgnoreCase(name, "IDAttributeName"))
		{
			result = GetConverter().FormatString(idAttributeName);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "IDAttributeNamespaceURI"))
		{
			result = GetConverter().FormatString(idAttributeNamespaceUri);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "DetachedResourceURI"))
		{
			result = GetConverter().FormatString(detachedResourceUri);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "DataType"))
		{
			result = GetConverter().FormatString(dataType);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "InsertBeforeXMLElement"))
		{
			result = GetConverter().FormatString(insertBeforeElement);
		}
		else
		{
			result = base.GetConfig(name);
		}
		return result;
	}

	/// <summary>
	/// Counterpart of GetConfig: values pass through the converter's FormatRaw, and DataType goes
	/// through SetDataType, so an unknown name becomes "XML".
	/// </summary>
	protected internal override void SetConfig(string name, string value)
	{
		XmlSignatureProcessor self = this;
		if (ValueUtilities.EqualsIgnoreCase(name, "IDAttributeName"))
		{
			idAttributeName = GetConverter().FormatRaw(value);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "IDAttributeNamespaceURI"))
		{
			idAttributeNamespaceUri = GetConverter().FormatRaw(value);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "DetachedResourceURI"))
		{
			detachedResourceUri = GetConverter().FormatRaw(value);
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "DataType"))
		{
			self.SetDataType(GetConverter().FormatRaw(value));
		}
		else if (ValueUtilities.EqualsIgnoreCase(name, "InsertBeforeXMLElement"))
		{
			insertBeforeElement = GetConverter().FormatRaw(value);
		}
		else
		{
			base.SetConfig(name, value);
		}
	}

	protected internal override void ClearState()
	{
		XmlSignatureProcessor self = this;
		// The base state is cleared first, then this class's fields.
		base.ClearState();
		self.ResetState5();
	}

	public XmlSignatureProcessor(object owner, object context) : base(owner, context)
	{
		XmlSignatureProcessor self = this;
		// FVerifiers must exist before ResetState5, whose ClearVerifiers walks it; FDataDocument
		// starts as null before ResetState5 creates the empty document.
		FVerifiers = new SBLists.ArrayList();
		FDataDocument = null;
		self.ResetState5();
	}

	public override void DisposeManaged()
	{
		XmlSignatureProcessor self = this;
		// Verifiers are disposed through ClearVerifiers, then the list and the data document are
		// disposed, before the base class cleans up.
		self.ClearVerifiers();
		object obj = FVerifiers;
		ValueUtilities.DisposeAndNull(ref obj);
		FVerifiers = (SBLists.ArrayList)obj;
		FVerifiers = null;
		obj = FDataDocument;
		ValueUtilities.DisposeAndNull(ref obj);
		FDataDocument = (SBXMLCore.TElXMLDOMDocument)obj;
		FDataDocument = null;
		base.DisposeManaged();
	}

	public static void RegisterClass()
	{
		// EnableCapability and DisableCapability ignore their argument and call Open2 or Close2 on
		// XmlSignatureWriter.Factory2.Instance5.
		EnableCapability(XmlSignatureProcessor.ComponentFactory.Instance34);
	}

	public static void UnregisterClass()
	{
		DisableCapability(XmlSignatureProcessor.ComponentFactory.Instance34);
	}

	/// <summary>
	/// Validates one named signature again without saving. The name goes through ToSequenceName
	/// before the lookup, and an unknown name raises the invalid-label error. When BeginOperation
	/// opens the outermost operation, it reloads the document and extracts all signatures again
	/// before this one is checked. SigningData is emptied first.
	/// </summary>
	[MethodInfoAttribute("Revalidate")]
	public void Revalidate(string signatureName, bool detached)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		try
		{
			self.BeginOperation();
			try
			{
				int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureName));
				if (index < 0)
				{
					TspHelpers.RaiseInvalidEntityLabel();
				}
				self.ValidateSignatureAt(index, detached);
			}
			finally
			{
				ActiveNewSignature = NewSignature;
				self.EndOperation(false);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Returns the canonical outer XML of the element the xpath argument selects, using
	/// CanonicalizationMethod and RawTreeMode; an unmatched expression throws the invalid-value
	/// error, and nothing is saved.
	/// </summary>
	[MethodInfoAttribute("GetOuterXML")]
	public string GetOuterXML(string xpath)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		SBXMLCore.TElXMLDOMElement element;
		string result = default;
		try
		{
			self.BeginOperation();
			try
			{
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, xpath, Namespaces);
				if (!StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(1048580, "Invalid value");
				}
				result = SBXMLUtils.__Global.XMLStringToString(element.GetOuterXMLCanonical(RawTreeMode, XmlSignatureHelper.ParseCanonicalizationMethod(CanonicalizationMethod)));
			}
			finally
			{
				self.EndOperation(false);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return result;
	}

	/// <summary>
	/// Same lookup as GetOuterXML, but returns the element's canonical inner XML.
	/// </summary>
	[MethodInfoAttribute("GetInnerXML")]
	public string GetInnerXML(string xpath)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		SBXMLCore.TElXMLDOMElement element;
		string result = default;
		try
		{
			self.BeginOperation();
			try
			{
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, xpath, Namespaces);
				if (!StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(1048580, "Invalid value");
				}
				result = SBXMLUtils.__Global.XMLStringToString(element.GetInnerXMLCanonical(RawTreeMode, XmlSignatureHelper.ParseCanonicalizationMethod(CanonicalizationMethod)));
			}
			finally
			{
				self.EndOperation(false);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return result;
	}

	/// <summary>
	/// Replaces the element's inner XML, and EndOperation saves it when this is the outermost
	/// operation. Inside an enclosing operation (Flags above 1) the signatures are extracted again,
	/// because the document changed under them. modified stays false if anything throws, so a
	/// failed edit is not saved.
	/// </summary>
	[MethodInfoAttribute("SetInnerXML")]
	public void SetInnerXML(string xpath, string value)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		try
		{
			SBXMLCore.TElXMLDOMElement element;
			bool modified = false;
			self.BeginOperation();
			try
			{
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, xpath, Namespaces);
				if (!StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(1048580, "Invalid value");
				}
				element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
				if (Flags > 1)
				{
					self.LoadSignatures();
				}
				modified = true;
			}
			finally
			{
				self.EndOperation(modified);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Returns the selected element's text content; an unmatched expression throws the
	/// invalid-value error.
	/// </summary>
	[MethodInfoAttribute("GetTextContent")]
	public string GetTextContent(string xpath)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		SBXMLCore.TElXMLDOMElement element;
		string result = default;
		try
		{
			self.BeginOperation();
			try
			{
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, xpath, Namespaces);
				if (!StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(1048580, "Invalid value");
				}
				result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
			}
			finally
			{
				self.EndOperation(false);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
		return result;
	}

	/// <summary>
	/// Works like SetInnerXML but replaces the text content: signatures are re-extracted inside an
	/// enclosing operation, and a save happens only after success.
	/// </summary>
	[MethodInfoAttribute("SetTextContent")]
	public void SetTextContent(string xpath, string value)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		try
		{
			SBXMLCore.TElXMLDOMElement element;
			bool modified = false;
			self.BeginOperation();
			try
			{
				element = XmlSignatureHelper.FindXMLElement(FXMLDocument, xpath, Namespaces);
				if (!StreamUtils.IsNotNull(element))
				{
					ValueUtilities.ThrowWithCode(1048580, "Invalid value");
				}
				element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
				if (Flags > 1)
				{
					self.LoadSignatures();
				}
				modified = true;
			}
			finally
			{
				self.EndOperation(modified);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// Exports the data a reference of one named signature points to. The bytes are passed to
	/// SaveBytesData together with ProxyHost, InputStream2 and TempDirectory, and its return value
	/// becomes SigningData. The document itself is never saved.
	/// </summary>
	[MethodInfoAttribute("GetSignedData")]
	public void GetSignedData(string signatureName, int referenceIndex)
	{
		XmlSignatureProcessor self = this;
		SigningData = ValueUtilities.EmptyBytes();
		try
		{
			self.BeginOperation();
			try
			{
				SBXMLSig.TElXMLVerifier verifier;
				SBXMLSec.TElXMLReference reference;
				int index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureName));
				if (index < 0)
				{
					TspHelpers.RaiseInvalidEntityLabel();
				}
				verifier = FVerifiers[index] as SBXMLSig.TElXMLVerifier;
				// Out of bounds when negative or not below Count; with 2 references, index 2
				// throws.
				if (referenceIndex >= 0 ? referenceIndex >= verifier.References.Count : true)
				{
					ValueUtilities.ThrowError("Index out of bounds");
				}
				reference = verifier.References[referenceIndex];
				SigningData = StreamUtils.SaveBytesData(reference.GetReferencedData(1), ProxyHost, InputStream2, TempDirectory); // 1 = rdtApplicationData
			}
			finally
			{
				ActiveNewSignature = NewSignature;
				self.EndOperation(false);
			}
		}
		catch (SecureBlackboxErrorBase) { throw; }
		catch (System.Exception ex)
		{
			StreamUtils.ThrowWithMessage(ex, "Operation failed");
		}
	}

	/// <summary>
	/// The writer's ActiveSignatures viewed as a NativeXAdESSignatureList; RefreshSignatureInfo
	/// indexes it with verifier indexes.
	/// </summary>
	public NativeXAdESSignatureList Settings
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetSettings();
		}
	}

	public string DataFileName
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetDataFileName();
		}
		set
		{
			XmlSignatureProcessor self = this;
			self.SetDataFileName(value);
		}
	}

	public System.IO.Stream DataStream
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetDataStream();
		}
		set
		{
			XmlSignatureProcessor self = this;
			self.SetDataStream(value);
		}
	}

	public byte[] DataBytes
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetDataBytes();
		}
		set
		{
			XmlSignatureProcessor self = this;
			self.SetDataBytes(value);
		}
	}

	/// <summary>
	/// Numeric form of the data type: 0 is XML, 1 is Data, 2 is Base64.
	/// </summary>
	public int DataType
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetDataTypeCode();
		}
		set
		{
			XmlSignatureProcessor self = this;
			self.SetDataTypeCode(value);
		}
	}

	public string DetachedResourceUri
	{
		get
		{
			XmlSignatureProcessor self = this;
			return self.GetDetachedResourceUri();
		}
		set
		{
			XmlSignatureProcessor self = this;
			self.SetDetachedResourceUri(value);
		}
	}

	/// <summary>
	/// The shared factory instance also serves as the value converter for GetConfig and SetConfig.
	/// </summary>
	public override ComponentBase.ValueConverter GetConverter()
	{
		return XmlSignatureProcessor.ComponentFactory.Instance34;
	}

	public static void EnableCapability(ComponentBase.ValueConverter factory)
	{
		((XAdESSignatureHandler.HandlerFactory)XmlSignatureWriter.Factory2.Instance5).Open2();
	}

	public static void DisableCapability(ComponentBase.ValueConverter factory)
	{
		((XAdESSignatureHandler.HandlerFactory)XmlSignatureWriter.Factory2.Instance5).Close2();
	}

	/// <summary>
	/// Finds the signature that counter-signs context.Element. It scans every verifier with a XAdES
	/// processor and checks its counter-signatures for one whose Signature is the element itself,
	/// or one without a Signature whose XML element is the element's parent. It returns the FullUri
	/// of that verifier's Settings item, or "" when nothing matches; the first match wins.
	/// </summary>
	internal static string FindParentSignatureId(ref XmlSignatureProcessor.ExtractionContext context)
	{
		SBXMLSig.TElXMLVerifier verifier;
		SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
		SBXMLAdES.TElXMLCounterSignatureList counterSignatures;
		SBXMLAdES.TElXMLCounterSignature counterSignature;
		int idx, csIdx;
		bool found;
		string result = "";
		int last = context.Owner.FVerifiers.Count - 1;
		idx = 0;
		if (idx <= last)
		{
			last++;
			do
			{
				verifier = context.Owner.FVerifiers[idx] as SBXMLSig.TElXMLVerifier;
				if (StreamUtils.IsNotNull(verifier.XAdESProcessor))
				{
					found = false;
					xadesVerifier = verifier.XAdESProcessor;
					counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
					int lastCs = counterSignatures.Count - 1;
					csIdx = 0;
					if (csIdx <= lastCs)
					{
						lastCs++;
						do
						{
							counterSignature = counterSignatures[csIdx];
							if ((object)counterSignature.Signature != (object)context.Element ? !StreamUtils.IsNotNull(counterSignature.Signature) && (object)counterSignature.XMLElement == (object)context.Element.ParentNode : true)
							{
								found = true;
								break;
							}
							csIdx++;
						} while (csIdx != lastCs);
					}
					if (found)
					{
						result = context.Owner.GetSettings().GetItemAt(idx).FullUri;
						break;
					}
				}
				idx++;
			} while (idx != last);
		}
		return result;
	}

	/// <summary>
	/// Factory that creates XmlSignatureProcessor components; Instance34 is built once by the
	/// static constructor.
	/// </summary>
	public class ComponentFactory : XmlSignatureWriter.Factory2
	{
		public static readonly XmlSignatureProcessor.ComponentFactory Instance34;

		protected internal ComponentFactory()
		{
		}

		static ComponentFactory()
		{
			Instance34 = new XmlSignatureProcessor.ComponentFactory();
		}

		public override System.Type GetComponentType()
		{
			return typeof(XmlSignatureProcessor);
		}

		public override object CreateComponent(object owner, object context)
		{
			return new XmlSignatureProcessor(owner, context);
		}

		public override void Open2()
		{
			XmlSignatureProcessor.EnableCapability(this);
		}

		public override void Close2()
		{
			XmlSignatureProcessor.DisableCapability(this);
		}
	}

	/// <summary>
	/// Passed by ref to FindParentSignatureId: the processor whose verifiers are searched and the
	/// signature element being extracted.
	/// </summary>
	internal struct ExtractionContext
	{
		public XmlSignatureProcessor Owner;
		public SBXMLCore.TElXMLDOMElement Element;
	}
}
}
