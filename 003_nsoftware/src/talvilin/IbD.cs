/*
 * Loads an XML document, builds one TElXMLVerifier for each signature element found in it, and
 * validates those signatures and their references, optionally against detached data given as a
 * file, a stream or bytes. Public operations wrap their work in BeginOperation and EndOperation.
 * The feq counter lets only the outermost call open fep, load signatures, fire DocumentLoaded and,
 * when eou is set, validate at once. Only the last EndOperation can save. LoadSignature appends to
 * verifiers and to epb together, and index lookups across both assume the two line up.
 * HandleResolveReference lets event handlers supply reference targets, and ResolveReferences binds
 * what remains to the data document or to fep.
 */
using System;
using System.Collections;
using System.ComponentModel;
using SBXMLSig;
using SBXMLSec;
using SBXMLCore;
using SBXMLAdES;
using SBXMLAdESIntf;
using SBCustomCertStorage;
using SBX509;
using SBCertValidator;
namespace talvilin
{
	/// <summary>
	/// Holds one component's state: named settings read and written through Dk and I, the verifier
	/// list, and the detached data source with its parsed form.
	/// </summary>
	public class IbD : IIZ
	{

		/// <summary>
		/// Attribute name tried first when a '#id' URI is looked up; ResolveReferences then falls
		/// back to FindElementById without it and finally with '*'.
		/// </summary>
		protected string idAttributeName;

		/// <summary>
		/// Namespace paired with idAttributeName in the id lookups and in the attribute read and
		/// write of HandleResolveReference.
		/// </summary>
		protected string idAttributeNamespaceUri;

		/// <summary>
		/// One TElXMLVerifier per loaded signature element, in the order LoadSignatures met them;
		/// ClearVerifiers passes each one and its XAdES processor to Ol.f.
		/// </summary>
		protected System.Collections.ArrayList verifiers;

		/// <summary>
		/// Parsed detached data when the data type is XML; for other types ResolveReferences
		/// replaces it with an empty document so DocumentElement fails the yW.Oi test and dataBytes
		/// is used instead.
		/// </summary>
		protected TElXMLDOMDocument dataDocument;

		/// <summary>
		/// Data file name; ResolveReferences rejects it being set together with dataStream.
		/// </summary>
		protected string dataFileName;

		/// <summary>
		/// Caller's data stream; nothing here ever passes it to Ol.f.
		/// </summary>
		protected System.IO.Stream dataStream;

		/// <summary>
		/// Data bytes, used when neither a data file name nor a data stream is set; bytes read from
		/// a file or stream are dropped again at the end of ResolveReferences.
		/// </summary>
		protected byte[] dataBytes;

		/// <summary>
		/// Stored as text such as 'XML', 'Data' or 'Base64' and always compared ignoring case.
		/// </summary>
		protected string dataType;

		/// <summary>
		/// Prefix marking references that belong to the detached data; ResolveReferences strips it
		/// before resolving the rest of the URI.
		/// </summary>
		protected string detachedResourceUri;

		/// <summary>
		/// Stored and reported through the InsertBeforeXMLElement setting; no method shown here
		/// reads it otherwise.
		/// </summary>
		protected string insertBeforeXmlElement;

		/// <summary>
		/// Returns the instance to its defaults. The old data document goes to Ol.f and is replaced
		/// by an empty one, the verifiers are released, and the data type becomes XML. Requires
		/// verifiers to exist, which is why the constructor creates the list first.
		/// </summary>
		private void ResetState()
		{
			object document = this.dataDocument;
			Ol.f(ref document);
			this.dataDocument = (TElXMLDOMDocument)document;
			this.dataDocument = new TElXMLDOMDocument();
			this.dataStream = null;
			this.ClearVerifiers();
			this.idAttributeName = "";
			this.idAttributeNamespaceUri = "";
			this.detachedResourceUri = "";
			this.insertBeforeXmlElement = "";
			this.dataFileName = "";
			this.dataBytes = Ol.V();
			this.dataType = "XML";
		}

		/// <summary>
		/// Runs when a signer or verifier asks for a reference target. It finds the signature label
		/// (verifiers only, by position), finds the reference's index in the sender's list and
		/// fires ResolveReference. It then applies the entry that few holds at that index: either
		/// the element found from the Bu() path or bytes from BX(), as af_ selects.
		/// </summary>
		protected void HandleResolveReference(object sender, string uri, TElXMLReference reference)
		{
			TElXMLReferenceList references;
			string signatureId;
			// For a signer the label stays empty, and that empty label turns on the
			// missing-element check and the attribute write below.
			if (sender is TElXMLSigner)
			{
				references = (sender as TElXMLSigner).References;
				signatureId = "";
			}
			else
			{
				references = ((TElXMLVerifier)sender).References;
				signatureId = "";
				// A verifier's position in verifiers is also the position of its record in epb, so
				// the same index yields the label.
				for (int index = 0; index < this.verifiers.Count; index++)
				{
					if (this.verifiers[index] == sender)
					{
						signatureId = epb.M(index).eI();
						break;
					}
				}
			}
			this.LF();
			this.Dw(signatureId, 131072);
			// Matched by identity rather than by URI, so two references with the same URI keep
			// separate slots.
			int referenceIndex = -1;
			for (int index = 0; index < references.Count; index++)
			{
				if ((object)references[index] == (object)reference)
				{
					referenceIndex = index;
					break;
				}
			}
			// Nothing is done when the reference was not found or few has no entry for it; for
			// example, index 3 with a few count of 3 returns here.
			if (referenceIndex < 0 || referenceIndex >= this.few.get_Count()) return;
			this.DoResolveReference(referenceIndex, uri);
			// The count is read again after the event, because the handlers run in between.
			if (referenceIndex >= this.few.get_Count()) return;
			ICy referenceInfo = this.few.W(referenceIndex);
			TElXMLDOMElement element;
			// af_ 0 takes an element path first and bytes otherwise, 1 takes only an element path,
			// and 2 takes only bytes; any other value leaves the reference untouched.
			if (referenceInfo.af_ == 0)
			{
				if (!Ol.h(referenceInfo.Bu()))
				{
					element = Ibh.s(this.fep, referenceInfo.Bu(), this.feu);
					// The not-found message is reached only when the label is empty and the
					// element fails the yW.Oi test; for a labelled verifier the element is
					// assigned as found.
					if (!Ol.h(signatureId) ? false : !yW.Oi(element)) Ol.C(39845896, "XML element not found: " + referenceInfo.Bu());
					reference.URINode = element;
					// With an empty label and a Bt() for which Ol.h is false, Bt() is written onto
					// the element through Ibh.T, but only when Ol.h holds for what Ibh.q reads
					// back for the configured attribute name and namespace.
					if (!(Ol.h(signatureId) && !Ol.h(referenceInfo.Bt())) ? false : Ol.h(Ibh.q(element, this.idAttributeName, this.idAttributeNamespaceUri))) Ibh.T(element, referenceInfo.Bt(), this.idAttributeName, this.idAttributeNamespaceUri);
				}
				else
				{
					byte[] uriData = referenceInfo.BX();
					// Non-empty bytes are copied, so the reference does not share the array with
					// few; with no bytes, only a set EmptyURIData flag is carried over.
					if ((uriData != null ? uriData.Length : 0) > 0) reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo.BX());
					else if (referenceInfo.u.EmptyURIData) reference.EmptyURIData = referenceInfo.u.EmptyURIData;
				}
			}
			else if (referenceInfo.af_ == 1)
			{
				if (!Ol.h(referenceInfo.Bu()))
				{
					element = Ibh.s(this.fep, referenceInfo.Bu(), this.feu);
					if (!Ol.h(signatureId) ? false : !yW.Oi(element)) Ol.C(39845896, "XML element not found: " + referenceInfo.Bu());
					reference.URINode = element;
					if (!(Ol.h(signatureId) && !Ol.h(referenceInfo.Bt())) ? false : Ol.h(Ibh.q(element, this.idAttributeName, this.idAttributeNamespaceUri))) Ibh.T(element, referenceInfo.Bt(), this.idAttributeName, this.idAttributeNamespaceUri);
				}
			}
			else if (referenceInfo.af_ == 2)
			{
				byte[] uriData = referenceInfo.BX();
				if ((uriData != null ? uriData.Length : 0) > 0) reference.URIData = SBBufferUtils.__Global.CloneArray(referenceInfo.BX());
				else if (referenceInfo.u.EmptyURIData) reference.EmptyURIData = referenceInfo.u.EmptyURIData;
			}
		}

		/// <summary>
		/// Each Do method forwards to elv only when elv is set; DoDocumentLoaded's bool[] lets
		/// handlers report a cancel back.
		/// </summary>
		protected virtual void DoDocumentLoaded(bool[] cancel)
		{
			if (elv != null) ((object)elv as IbE).FireDocumentLoaded(cancel);
		}

		protected virtual void DoResolveReference(int referenceIndex, string uri)
		{
			if (elv != null) ((object)elv as IbE).FireResolveReference(referenceIndex, uri);
		}

		protected virtual void DoReferenceValidated(int referenceIndex, string id, string uri, string refType, bool valid)
		{
			if (elv != null) ((object)elv as IbE).FireReferenceValidated(referenceIndex, id, uri, refType, valid);
		}

		/// <summary>
		/// Gives handlers a bool[] cancel flag after the DS call; a true value read back leads to
		/// Ol.C with code 1048582.
		/// </summary>
		protected void NotifyDocumentLoaded()
		{
			this.DS("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelRef = Ol.Ia(cancel);
			this.DoDocumentLoaded(cancelRef);
			cancel = Ol.IC(cancelRef);
			if (cancel) Ol.C(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Loads fep from exactly one source: the file elx, the stream ely, or the bytes elz when
		/// both are absent. Before fep is touched, it rejects a call made while an operation is
		/// open, a missing or doubled input, a missing file and a doubled output.
		/// </summary>
		protected void OpenDocument()
		{
			if (this.feq > 0) Ol.C(1048579, "Invalid component state");
			bool noInput;
			// There is no input when Ol.h holds for elx, ely is null and elz is null or empty.
			if (!Ol.h(this.elx) ? false : this.ely == null)
			{
				byte[] inputBytes = this.elz;
				noInput = (inputBytes != null ? inputBytes.Length : 0) == 0;
			}
			else noInput = false;
			if (noInput) Ol.C(1048578, "Neither input filename nor an input stream have been provided");
			if (Ol.h(this.elx) ? false : !(this.ely == null)) Ol.C(1048578, "Either input filename or input stream should be specified, but not both");
			if (Ol.h(this.elx) ? false : !System.IO.File.Exists(this.elx)) Ol.C(39845889, "The input file does not exist");
			// Output is also checked here, so a conflicting output fails before any loading, not
			// only at save time.
			if (Ol.h(this.ema) ? false : !(this.emb == null)) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
			try
			{
				this.M(0, this.elw + ".BeforeOpenDocument.XMLDocument", this.fep);
				if (!Ol.h(this.elx)) this.fep.LoadFromFile(this.elx, this.fer, this.fes);
				else
				{
					System.IO.Stream stream;
					// Bytes are turned into a stream by yW.i; that stream, unlike the caller's
					// ely, goes to Ol.f after loading.
					if (this.ely == null) stream = yW.i(this.elz);
					else stream = this.ely;
					try
					{
						this.fep.LoadFromStream(stream, this.fer, this.fes);
					}
					finally
					{
						if ((object)stream != (object)this.ely)
						{
							object disposable = stream;
							Ol.f(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				this.M(0, this.elw + ".AfterLoadDocument.XMLDocument", this.fep);
				if (this.fet) Ibh.vA(this.fep);
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Writes fep to the file ema or the stream emb. With neither set, it saves into a new
		/// MemoryStream and stores what yW.l returns for it in emc. WriteBOM is set from u before
		/// the hook call sees the document.
		/// </summary>
		protected void SaveDocument()
		{
			if (this.feq > 0) Ol.C(1048579, "Invalid component state");
			if (Ol.h(this.ema) ? false : !(this.emb == null)) Ol.C(1048578, "Either output filename or output stream should be specified, but not both");
			try
			{
				this.fep.WriteBOM = this.u;
				this.M(0, this.elw + ".BeforeSaveDocument.XMLDocument", this.fep);
				if (!Ol.h(this.ema)) this.fep.SaveToFile(this.ema, 0, this.fer);
				else
				{
					System.IO.Stream stream;
					if (this.emb == null) stream = new System.IO.MemoryStream();
					else stream = this.emb;
					try
					{
						this.fep.SaveToStream(stream, 0, this.fer);
						if (this.emb == null) this.emc = yW.l(stream);
					}
					finally
					{
						// Only the MemoryStream made here goes to Ol.f; emb is never passed to it.
						if ((object)stream != (object)this.emb)
						{
							object disposable = stream;
							Ol.f(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to save the file");
			}
		}

		/// <summary>
		/// Counts nested operations in feq. Only the outermost call opens fep, rebuilds the
		/// verifiers, fires DocumentLoaded and, when eou is set and at least one signature was
		/// found, validates all of them in non-detached mode. Callers invoke this outside their
		/// try/finally and feq rises only at the end, so a failed open neither raises the count nor
		/// reaches EndOperation.
		/// </summary>
		protected void BeginOperation()
		{
			if (this.feq == 0)
			{
				this.OpenDocument();
				try
				{
					this.LoadSignatures();
					this.NotifyDocumentLoaded();
					if (!this.eou ? false : this.verifiers.Count > 0) this.ValidateSignatures(false);
				}
				catch (Os)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					yW.i(ex, "Failed to load the file");
				}
			}
			this.feq++;
		}

		/// <summary>
		/// Saves only when the count returns to 0 and save is true. For example, an edit inside an
		/// outer operation (feq 2 to 1) does not save, and the outer EndOperation decides. The
		/// clamp keeps an extra call from leaving feq negative.
		/// </summary>
		protected void EndOperation(bool save)
		{
			this.feq--;
			if (this.feq != 0 ? false : save) this.SaveDocument();
			if (this.feq < 0) this.feq = 0;
		}

		/// <summary>
		/// Virtual, so a derived class can attach more handlers; LoadSignature calls it for each
		/// verifier it creates.
		/// </summary>
		protected virtual void AttachVerifierHandlers(TElXMLVerifier verifier)
		{
			verifier.OnResolveReference += new TSBXMLResolveReferenceEvent(this.HandleResolveReference);
		}

		/// <summary>
		/// For each verifier, the processor is detached and the list slot set to null before either
		/// object goes to Ol.f, so the list never holds a released object.
		/// </summary>
		protected void ClearVerifiers()
		{
			int count = this.verifiers.Count;
			for (int index = 0; index < count; index++)
			{
				TElXMLVerifier verifier = this.verifiers[index] as TElXMLVerifier;
				TElXAdESProcessor processor = verifier.XAdESProcessor;
				verifier.XAdESProcessor = null;
				this.verifiers[index] = null;
				object disposable = processor;
				Ol.f(ref disposable);
				processor = (TElXAdESProcessor)disposable;
				disposable = verifier;
				Ol.f(ref disposable);
				verifier = (TElXMLVerifier)disposable;
			}
			this.verifiers.Clear();
		}

		/// <summary>
		/// Builds the verifier and the Ibx record for one signature element. The verifier joins
		/// verifiers before Load, so the list already holds it while Load runs. The parent label is
		/// computed from the verifiers present before this record is added to epb.
		/// </summary>
		protected void LoadSignature(TElXMLDOMElement signatureElement)
		{
			TElXMLVerifier verifier = new TElXMLVerifier((System.ComponentModel.Component)null);
			int verifierIndex = this.verifiers.Add(verifier);
			try
			{
				this.AttachVerifierHandlers(verifier);
				verifier.Load(signatureElement);
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to load signature data");
			}
			Ibu info = new Ibx();
			info.E(this.FindParentSignatureId(signatureElement));
			info.epj = this;
			this.epb.f(info);
			info.x(Ibh.g(signatureElement, this.feu));
			if (yW.Oi(verifier))
			{
				this.i(verifier, (IIm)info);
				this.B((IIm)info, verifier.References);
				info.frq = verifier.Signature.Objects;
				info.B = verifier.SignatureCompliance;
				info.P = 0;
				// Bits are tested from 2 down, so a SignatureType of 3 gives P = 2, 1 gives 1, and
				// 0 or any value with neither bit gives 4.
				if ((2 & verifier.SignatureType) > 0) info.P = 2;
				else if ((1 & verifier.SignatureType) > 0) info.P = 1;
				else info.P = 4;
			}
			// XAdES data is read whenever a processor is attached, even if the verifier itself
			// failed the yW.Oi test.
			TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			if (yW.Oi(xadesVerifier))
			{
				this.A(xadesVerifier);
				this.d(xadesVerifier, (IIm)info);
				this.B(xadesVerifier, (IIm)info);
				this.l(verifierIndex, xadesVerifier);
				this.j(xadesVerifier, (IIm)info);
			}
		}

		/// <summary>
		/// Discards everything derived from an earlier load (the lists cleared here, epb, epg and
		/// the verifiers) and resets epf to epe. It then loads one verifier per element node that
		/// Ibh.g returns for fep, skipping other nodes. The node set goes to Ol.f in every case,
		/// and eot stays false until ValidateSignatures runs again.
		/// </summary>
		protected void LoadSignatures()
		{
			this.LF();
			this.emt.Clear();
			this.emw.Clear();
			this.emz.Clear();
			this.epb.Clear();
			this.epf = this.epe;
			this.epg.Clear();
			this.ClearVerifiers();
			TElXMLNodeSet nodes = Ibh.g(this.fep);
			try
			{
				if (yW.Oi(nodes))
				{
					int count = nodes.Count;
					for (int index = 0; index < count; index++)
					{
						TElXMLDOMNode node = nodes[index];
						if (node is TElXMLDOMElement) this.LoadSignature(node as TElXMLDOMElement);
					}
				}
			}
			finally
			{
				object disposable = nodes;
				Ol.f(ref disposable);
				nodes = (TElXMLNodeSet)disposable;
			}
			this.eot = false;
			this.DS("SignaturesLoaded", "");
		}

		/// <summary>
		/// Recomputes the XAdES-derived parts of one record. Entries in epg whose Iv() equals this
		/// signature's label are removed before l and j run again. The walk goes backwards so that
		/// RemoveAt never skips the entry that slides into a freed slot.
		/// </summary>
		protected void RefreshXAdESInfo(int index)
		{
			if (index < 0 || index >= this.verifiers.Count) Ol.j("Index out of bounds");
			TElXMLVerifier verifier = this.verifiers[index] as TElXMLVerifier;
			TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			if (yW.Oi(xadesVerifier))
			{
				Ibu info = this.OQ().B(index);
				this.d(xadesVerifier, (IIm)info);
				this.B(xadesVerifier, (IIm)info);
				string signatureId = info.eI();
				for (int current = this.epg.get_Count() - 1; current >= 0; current--)
				{
					if (SBStrUtils.__Global.StringEquals(this.epg.P(current).Iv(), signatureId)) this.epg.RemoveAt(current);
				}
				this.l(index, xadesVerifier);
				this.j(xadesVerifier, (IIm)info);
			}
		}

		/// <summary>
		/// Binds each reference of the verifier in two passes. When detached data is in play,
		/// references meant for it are bound to dataDocument or dataBytes. Then any reference still
		/// unresolved is bound within fep. An empty URI means the whole document, and '#id' URIs
		/// are searched by the configured attribute, then by FindElementById's default, then with
		/// '*'.
		/// </summary>
		protected void ResolveReferences(TElXMLVerifier verifier, bool detached)
		{
			bool hasData;
			// Detached data is in play when detached is true, a data file name or stream is set,
			// or dataBytes is non-empty. For example, detached false with only 10 data bytes still
			// enters this branch, and detached is then forced to true.
			if (!(!detached ? !Ol.h(this.dataFileName) : true) ? !(this.dataStream == null) : true) hasData = true;
			else hasData = (this.dataBytes != null ? this.dataBytes.Length : 0) > 0;
			TElXMLReference reference;
			string uri, id;
			if (hasData)
			{
				detached = true;
				bool noData;
				if (!Ol.h(this.dataFileName) ? false : this.dataStream == null) noData = (this.dataBytes != null ? this.dataBytes.Length : 0) == 0;
				else noData = false;
				// With detached true but no file, stream or bytes, Ol.C is reached with the
				// 'Neither data filename' message.
				if (noData) Ol.C(1048578, "Neither data filename nor a data stream have been provided");
				if (Ol.h(this.dataFileName) ? false : !(this.dataStream == null)) Ol.C(1048578, "Either data filename or data stream should be specified, but not both");
				if (Ol.h(this.dataFileName) ? false : !System.IO.File.Exists(this.dataFileName)) Ol.C(39845890, "Data file does not exist");
				if (this.IsXmlDataType()) this.LoadDataDocument();
				else
				{
					object document = this.dataDocument;
					Ol.f(ref document);
					this.dataDocument = (TElXMLDOMDocument)document;
					this.dataDocument = new TElXMLDOMDocument();
					// Bytes are read only from a file or stream; bytes set by the caller are used
					// as they are.
					if (Ol.h(this.dataFileName) ? yW.Oi(this.dataStream) : true) this.LoadDataBytes();
				}
				int referenceCount = verifier.References.Count;
				for (int index = 0; index < referenceCount; index++)
				{
					reference = verifier.References[index];
					// Already-resolved references are skipped, except an empty-URI reference of a
					// signature whose element sits directly under the document node while no
					// prefix is set; that one is rebound to the data below.
					if (reference.IsURIResolved() && !(verifier.Signature.XMLElement.ParentNode is TElXMLDOMDocument && Ol.h(this.detachedResourceUri) && Ol.h(reference.URI))) continue;
					// With a prefix set, only URIs that start with it belong to the data.
					if (!Ol.h(this.detachedResourceUri) && !SBStrUtils.__Global.StringStartsWith(reference.URI, this.detachedResourceUri)) continue;
					if (!Ol.h(this.detachedResourceUri))
					{
						int prefixLength = this.detachedResourceUri != null ? this.detachedResourceUri.Length : 0;
						int uriLength = reference.URI != null ? reference.URI.Length : 0;
						// For example, prefix 'data/' and URI 'data/#a' (7 characters) leave the
						// 2-character remainder '#a', which then goes to ExtractIdFromLocalURI.
						uri = SBStrUtils.__Global.StringSubstring(reference.URI, prefixLength, uriLength - prefixLength);
					}
					else uri = reference.URI;
					if (SBStrUtils.__Global.StringIsEmpty(uri))
					{
						if (yW.Oi(this.dataDocument.DocumentElement)) reference.URINode = this.dataDocument.DocumentElement;
						else reference.URIData = SBBufferUtils.__Global.CloneArray(this.dataBytes);
					}
					else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
					{
						reference.URINode = SBXMLUtils.__Global.FindElementById(this.dataDocument.DocumentElement, id, this.idAttributeName, this.idAttributeNamespaceUri);
						if (!yW.Oi(reference.URINode))
						{
							reference.URINode = SBXMLUtils.__Global.FindElementById(this.dataDocument.DocumentElement, id);
							if (!yW.Oi(reference.URINode)) reference.URINode = SBXMLUtils.__Global.FindElementById(this.dataDocument.DocumentElement, id, "*");
						}
					}
				}
			}
			int count = verifier.References.Count;
			for (int index = 0; index < count; index++)
			{
				reference = verifier.References[index];
				if (reference.IsURIResolved()) continue;
				// In detached mode a prefixed URI belongs to the data, so it is never bound into
				// fep, even if the first pass left it unresolved.
				if (detached && !Ol.h(this.detachedResourceUri) && SBStrUtils.__Global.StringStartsWith(reference.URI, this.detachedResourceUri)) continue;
				uri = reference.URI;
				if (SBStrUtils.__Global.StringIsEmpty(uri)) reference.URINode = this.fep.DocumentElement;
				else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id))
				{
					reference.URINode = SBXMLUtils.__Global.FindElementById(this.fep.DocumentElement, id, this.idAttributeName, this.idAttributeNamespaceUri);
					if (!yW.Oi(reference.URINode))
					{
						reference.URINode = SBXMLUtils.__Global.FindElementById(this.fep.DocumentElement, id);
						if (!yW.Oi(reference.URINode)) reference.URINode = SBXMLUtils.__Global.FindElementById(this.fep.DocumentElement, id, "*");
					}
				}
			}
			// When the data came from a file or stream, the bytes read for this call are dropped,
			// so the next call reads the source again; bytes set by the caller are kept.
			if (!detached ? false : Ol.h(this.dataFileName) ? yW.Oi(this.dataStream) : true) this.dataBytes = Ol.V();
		}

		/// <summary>
		/// Validates one signature and stores its status in epn. The status is 0 when valid, 1 or 3
		/// when handlers stopped it (with or without a certificate entry), 2 when invalid, 4 on an
		/// exception during the check, and 5 when a reference failed. The order is: find the signer
		/// certificate, let handlers decide whether to proceed and to check the chain, resolve
		/// references, check the signature, check each reference, then handle XAdES or chain data.
		/// </summary>
		protected void ValidateSignature(int signatureIndex, bool detached)
		{
			TElXMLKeyInfoHMACData hmacKeyData = null;
			TElXMLVerifier verifier = this.verifiers[signatureIndex] as TElXMLVerifier;
			TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			Ibu info = ((Ibj)(object)this.epb).f(signatureIndex);
			this.epf = info;
			info.eR();
			this.LF();
			this.Dw(info.eI(), 131072);
			INu certInfo = null;
			TElXMLKeyInfoX509Data x509Data = null;
			TElX509Certificate certificate = null;
			// A certificate from an enabled XAdES processor comes first; what IN returns for it is
			// kept in N and used to fetch the entry from emt.
			if (!(yW.Oi(verifier.XAdESProcessor) && (object)verifier.XAdESProcessor is TElXAdESVerifier) ? false : verifier.XAdESProcessor.IsEnabled)
			{
				certificate = verifier.XAdESProcessor.GetSignerCertificate();
				if (yW.Oi(certificate))
				{
					((gl)info).N = this.IN(certificate);
					certInfo = this.emt.Y(((gl)info).N);
				}
			}
			int keyInfoCount = verifier.Signature.KeyInfo.Count;
			// Only the first X509Data item in KeyInfo is used.
			for (int keyIndex = 0; keyIndex < keyInfoCount; keyIndex++)
			{
				if (verifier.Signature.KeyInfo[keyIndex] is TElXMLKeyInfoX509Data)
				{
					x509Data = verifier.Signature.KeyInfo[keyIndex] as TElXMLKeyInfoX509Data;
					break;
				}
			}
			object disposable;
			// KeyInfo is consulted only when the XAdES step produced no entry.
			if (!yW.Oi(x509Data) ? false : !yW.Oi(certInfo))
			{
				if (yW.Oi(x509Data.Certificate)) certificate = x509Data.Certificate;
				else if (!yW.Oi(x509Data.CertStorage) ? false : x509Data.CertStorage.Count > 0)
				{
					// From a storage, the first certificate of chain 0 is preferred over index 0.
					if (x509Data.CertStorage.ChainCount > 0) certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
					else certificate = x509Data.CertStorage[0];
				}
				// Certificates whose PublicKeyAlgorithm is one of these values are used directly.
				// Otherwise emq is searched by the first issuer and serial pair when present, or
				// else by the first subject key identifier.
				if (yW.Oi(certificate) && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
				{
					((gl)info).N = this.IN(certificate);
					certInfo = this.emt.Y(((gl)info).N);
				}
				else
				{
					TElCertificateLookup lookup = new TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
					try
					{
						if (x509Data.IssuerSerialCount > 0)
						{
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							this.A();
							int certIndex = this.emq.FindFirst(lookup);
							certInfo = this.emi.Y(certIndex);
						}
						else if (x509Data.SKICount > 0)
						{
							lookup.Criteria = 128;
							lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							lookup.Options = 3;
							this.A();
							int certIndex = this.emq.FindFirst(lookup);
							certInfo = this.emi.Y(certIndex);
						}
					}
					finally
					{
						disposable = lookup;
						Ol.f(ref disposable);
						lookup = (TElCertificateLookup)disposable;
					}
				}
			}
			if (yW.Oi(certInfo))
			{
				info.epm = certInfo.mk();
				((gl)info).m = certInfo.mR();
				((gl)info).O = certInfo.mY();
				info.e = certInfo.mc();
			}
			bool proceed = true;
			// Chain checking starts on exactly when a XAdES processor exists. The handlers reached
			// through N may change either flag in the bool[] boxes, which are read back below.
			bool validateChain = yW.Oi(verifier.XAdESProcessor);
			bool[] proceedRef = Ol.Ia(proceed);
			bool[] validateChainRef = Ol.Ia(validateChain);
			// The arguments depend on what is known: the record's values when an entry was found,
			// otherwise issuer and serial, then SKI, then empty values.
			if (yW.Oi(certInfo)) this.N(signatureIndex, info.eI(), info.eW(), info.eD(), info.et(), yW.Oi(certInfo), proceedRef, validateChainRef);
			else if (!yW.Oi(x509Data)) this.N(signatureIndex, info.eI(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			else if (x509Data.IssuerSerialCount > 0) this.N(signatureIndex, info.eI(), x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			else if (x509Data.SKICount > 0) this.N(signatureIndex, info.eI(), "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedRef, validateChainRef);
			else this.N(signatureIndex, info.eI(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			proceed = Ol.IC(proceedRef);
			validateChain = Ol.IC(validateChainRef);
			if (!proceed)
			{
				// Stopping here marks the record 1 with a certificate entry and 3 without one, and
				// clears the overall flag.
				if (!yW.Oi(certInfo)) info.epn = 3;
				else info.epn = 1;
				this.eot = false;
				return;
			}
			this.ResolveReferences(verifier, detached);
			// For SignatureMethodType 1, a key copied from fdr is attached for the check;
			// afterwards it is detached and passed to Ol.f.
			if (verifier.SignatureMethodType == 1)
			{
				hmacKeyData = new TElXMLKeyInfoHMACData(true);
				hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(this.fdr);
				verifier.KeyData = hmacKeyData;
			}
			bool valid;
			TElMemoryCertStorage storage;
			try
			{
				this.M(0, this.elw + ".BeforeValidateSignature.XMLVerifier", verifier);
				valid = false;
				// A storage holding only the certificate found above is tried first; if that does
				// not validate, the same check runs against emq.
				if (yW.Oi(certificate))
				{
					storage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						storage.Add(certificate, false);
						valid = verifier.ValidateSignature(storage);
					}
					finally
					{
						disposable = storage;
						Ol.f(ref disposable);
						storage = (TElMemoryCertStorage)disposable;
					}
				}
				if (!valid)
				{
					this.A();
					valid = verifier.ValidateSignature((TElCustomCertStorage)this.emq);
				}
				if (valid) info.epn = 0;
				else info.epn = 2;
			}
			catch (Exception)
			{
				info.epn = 4;
			}
			if (verifier.SignatureMethodType == 1)
			{
				verifier.KeyData = null;
				disposable = hmacKeyData;
				Ol.f(ref disposable);
				hmacKeyData = (TElXMLKeyInfoHMACData)disposable;
			}
			// The certificate the verifier reports after the check replaces what was found
			// earlier; without one, N becomes -1 and the text and byte fields are emptied.
			if (yW.Oi(verifier.SignerCertificate))
			{
				((gl)info).N = this.IN(verifier.SignerCertificate);
				certInfo = this.emt.Y(((gl)info).N);
				info.epm = certInfo.mk();
				((gl)info).m = certInfo.mR();
				((gl)info).O = certInfo.mY();
				info.e = certInfo.mc();
			}
			else
			{
				((gl)info).N = -1;
				info.epm = "";
				((gl)info).m = "";
				((gl)info).O = Ol.V();
				info.e = Ol.V();
			}
			// References are checked only after the signature itself passed.
			if (info.epn == 0)
			{
				this.M(0, this.elw + ".BeforeValidateReference.XMLVerifier", verifier);
				int referenceCount = verifier.References.Count;
				for (int referenceIndex = 0; referenceIndex < referenceCount; referenceIndex++)
				{
					if (yW.Oi(verifier.References[referenceIndex]))
					{
						int resultIndex = referenceIndex;
						// Results are stored in info.O only for indices it holds. For example,
						// with 3 references and 2 entries, reference 2 is reported with index -1
						// and not stored.
						if (resultIndex >= info.O.get_Count()) resultIndex = -1;
						this.LF();
						this.Dw(info.eI(), 131072);
						valid = verifier.ValidateReference(verifier.References[referenceIndex]);
						// A failed reference sets status 5, but later references are still checked
						// and reported.
						if (!valid) info.epn = 5;
						if (resultIndex >= 0) info.O.W(resultIndex).Oy(valid);
						this.DoReferenceValidated(resultIndex, verifier.References[referenceIndex].ID, verifier.References[referenceIndex].URI, verifier.References[referenceIndex].RefType, valid);
					}
				}
			}
			if (yW.Oi(xadesVerifier))
			{
				this.M(0, this.elw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				if (info.epn == 0)
				{
					this.d(xadesVerifier, (IIm)info);
					if (!gs.f(info.m) ? false : !this.T(xadesVerifier, signatureIndex, info, false, false)) ((gl)info).a = ((gl)info).a | 16;
				}
			}
			else this.d(xadesVerifier, (IIm)info);
			this.LF();
			this.Dw(info.eI(), 131072);
			bool[] stopRef = Ol.Ia(false);
			this.L(signatureIndex, info.eI(), info.eW(), info.eD(), info.et(), info.epn, stopRef);
			// The bool[] passed to L lets handlers ask to stop; a true value leads to gs.d.
			if (Ol.IC(stopRef)) gs.d();
			this.LF();
			this.Dw(info.eI(), 131072);
			if (info.epn == 0)
			{
				// A chain check requested while elw is 'XMLVerifier' reaches Ol.C with the 'not
				// supported' message.
				if (!validateChain ? false : this.elw == "XMLVerifier") Ol.C(1048578, "Certificate chain validation is not supported");
				if (gs.f(info.m))
				{
					this.M(0, this.elw + ".BeforeVerifyXAdES.XMLVerifier", verifier);
					this.M(0, this.elw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
					this.f();
					try
					{
						this.T(xadesVerifier, signatureIndex, info, validateChain, true);
					}
					finally
					{
						this.U();
					}
				}
				else if (validateChain)
				{
					// Without XAdES data, the chain is checked against the certificates embedded
					// in KeyInfo, held in a temporary storage. f and U bracket both kinds of
					// check, with U always run in finally.
					this.f();
					storage = new TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
						this.y(signatureIndex, info, verifier.SignerCertificate, storage);
					}
					finally
					{
						disposable = storage;
						Ol.f(ref disposable);
						storage = (TElMemoryCertStorage)disposable;
						this.U();
					}
				}
			}
			// The overall valid flag turns false when the status is not valid or the chain
			// field is non-zero.
			if (info.epn == 0 ? !(info.I == 0) : true) this.eot = false;
		}

		/// <summary>
		/// Sets the overall flag eot to true and lets each ValidateSignature clear it. One
		/// TElX509CertificateValidator serves the whole pass: it is given to eoe.j and T, and in
		/// finally it is handed to eoe.P and Ol.f while epf returns to epe.
		/// </summary>
		protected void ValidateSignatures(bool detached)
		{
			this.eot = true;
			this.fdu = new TElX509CertificateValidator();
			try
			{
				this.eoe.j(this.fdu);
				this.T(this.fdu);
				this.fdu.LookupCRLByNameIfDPNotPresent = true;
				int count = this.verifiers.Count;
				for (int index = 0; index < count; index++)
				{
					this.ValidateSignature(index, detached);
				}
			}
			finally
			{
				this.epf = this.epe;
				this.eoe.P(this.fdu);
				object disposable = this.fdu;
				Ol.f(ref disposable);
				this.fdu = (TElX509CertificateValidator)disposable;
				this.LF();
			}
		}

		/// <summary>
		/// Applies OpenDocument's loading pattern to dataDocument: the file first, else the
		/// caller's stream, else dataBytes turned into a stream by yW.i, and only that last stream
		/// goes to Ol.f. ResolveReferences checks the sources before calling this.
		/// </summary>
		protected void LoadDataDocument()
		{
			try
			{
				this.M(0, this.elw + ".BeforeLoadDocument.DataDocument", this.dataDocument);
				if (!Ol.h(this.dataFileName)) this.dataDocument.LoadFromFile(this.dataFileName, this.fer, this.fes);
				else
				{
					System.IO.Stream stream;
					if (this.dataStream == null) stream = yW.i(this.dataBytes);
					else stream = this.dataStream;
					try
					{
						this.dataDocument.LoadFromStream(stream, this.fer, this.fes);
					}
					finally
					{
						if ((object)stream != (object)this.dataStream)
						{
							object disposable = stream;
							Ol.f(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				this.M(0, this.elw + ".AfterLoadDocument.DataDocument", this.dataDocument);
				if (this.fet) Ibh.vA(this.dataDocument);
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to load data");
			}
		}

		/// <summary>
		/// Reads the bytes either from the data file, through a stream from yW.K that then goes to
		/// Ol.f, or from the caller's stream, which is read but never passed to Ol.f. When the data
		/// type equals 'base64' ignoring case, the bytes are then decoded.
		/// </summary>
		protected void LoadDataBytes()
		{
			try
			{
				if (!Ol.h(this.dataFileName))
				{
					System.IO.Stream stream = yW.K(this.dataFileName);
					try
					{
						this.dataBytes = yW.l(stream);
					}
					finally
					{
						object disposable = stream;
						Ol.f(ref disposable);
						stream = (System.IO.Stream)disposable;
					}
				}
				else if (yW.Oi(this.dataStream))
				{
					System.IO.Stream stream = this.dataStream;
					this.dataBytes = yW.l(stream);
				}
				if (SBStrUtils.__Global.StringEquals(this.dataType, "base64", true)) this.dataBytes = SBEncoding.__Global.Base64DecodeBinary(this.dataBytes);
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Failed to load the file");
			}
		}

		protected bool IsXmlDataType() => SBStrUtils.__Global.StringEquals(this.dataType, "xml", true);

		/// <summary>
		/// Keeps the value only when it equals xml or data ignoring case; any other text, including
		/// an empty one, becomes 'XML'.
		/// </summary>
		protected void SetDataTypeName(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true)) this.dataType = value;
			else if (SBStrUtils.__Global.StringEquals(value, "data", true)) this.dataType = value;
			else this.dataType = "XML";
		}

		/// <summary>
		/// Maps B of the current record epf, which LoadSignature sets from SignatureCompliance, to
		/// a name; 0 and any unlisted value give XML-DSig.
		/// </summary>
		protected string GetSignatureStandardName()
		{
			switch (((Ibu)(object)this.epf).B)
			{
				case 1:
					return "EBICS";
				case 2:
					return "EBICS_H3";
				case 3:
					return "EBICS_H4";
				case 4:
					return "EBICS_H5";
				case 0:
					return "XML-DSig";
				default:
					return "XML-DSig";
			}
		}

		protected override gg ak() => new Ibk();

		public string C() => this.dataFileName;

		public void K(string value) => this.dataFileName = value;

		public System.IO.Stream W() => this.dataStream;

		public void d(System.IO.Stream stream) => this.dataStream = stream;

		public byte[] n() => this.dataBytes;

		public void h(byte[] value) => this.dataBytes = Ol.Iy(value);

		/// <summary>
		/// Maps the data type text to 1 for data and 2 for base64, ignoring case, and to 0
		/// otherwise; i does the reverse, with any other number giving 'XML'.
		/// </summary>
		public int Ou()
		{
			if (SBStrUtils.__Global.StringEquals(this.dataType, "data", true)) return 1;
			else if (SBStrUtils.__Global.StringEquals(this.dataType, "base64", true)) return 2;
			else return 0;
		}

		public void i(int value)
		{
			if (value == 1) this.dataType = "Data";
			else if (value == 2) this.dataType = "Base64";
			else this.dataType = "XML";
		}

		public string OO() => this.detachedResourceUri;

		public void E(string value) => this.detachedResourceUri = value;

		public Ibk OK() => (Ibk)(object)epd;

		/// <summary>
		/// Reads a named setting: the five names handled here are converted through am().aX, and
		/// any other name goes to the base class.
		/// </summary>
		protected override string Dk(string name)
		{
			if (Ol.E(name, "IDAttributeName")) return this.am().aX(this.idAttributeName);
			else if (Ol.E(name, "IDAttributeNamespaceURI")) return this.am().aX(this.idAttributeNamespaceUri);
			else if (Ol.E(name, "DetachedResourceURI")) return this.am().aX(this.detachedResourceUri);
			else if (Ol.E(name, "DataType")) return this.am().aX(this.dataType);
			else if (Ol.E(name, "InsertBeforeXMLElement")) return this.am().aX(this.insertBeforeXmlElement);
			else return base.Dk(name);
		}

		/// <summary>
		/// Writes a named setting; DataType goes through SetDataTypeName, so only xml and data
		/// survive as given.
		/// </summary>
		protected override void I(string name, string value)
		{
			if (Ol.E(name, "IDAttributeName")) this.idAttributeName = this.am().aJ(value);
			else if (Ol.E(name, "IDAttributeNamespaceURI")) this.idAttributeNamespaceUri = this.am().aJ(value);
			else if (Ol.E(name, "DetachedResourceURI")) this.detachedResourceUri = this.am().aJ(value);
			else if (Ol.E(name, "DataType")) this.SetDataTypeName(this.am().aJ(value));
			else if (Ol.E(name, "InsertBeforeXMLElement")) this.insertBeforeXmlElement = this.am().aJ(value);
			else base.I(name, value);
		}

		/// <summary>
		/// The base state is reset first, then this class's own defaults.
		/// </summary>
		protected override void aO()
		{
			base.aO();
			this.ResetState();
		}

		/// <summary>
		/// verifiers must exist and dataDocument must be null before ResetState, which clears the
		/// list and passes the old document to Ol.f.
		/// </summary>
		public IbD(object owner, object parameters) : base(owner, parameters)
		{
			this.verifiers = new System.Collections.ArrayList();
			this.dataDocument = null;
			this.ResetState();
		}

		/// <summary>
		/// Releases the verifiers with their processors, then the data document, before the base
		/// class does its part.
		/// </summary>
		public override void av()
		{
			this.ClearVerifiers();
			object disposable = this.verifiers;
			Ol.f(ref disposable);
			this.verifiers = (System.Collections.ArrayList)disposable;
			this.verifiers = null;
			disposable = this.dataDocument;
			Ol.f(ref disposable);
			this.dataDocument = (TElXMLDOMDocument)disposable;
			this.dataDocument = null;
			base.av();
		}

		/// <summary>
		/// Validates one signature, chosen by label through gs.j and epb.q, inside its own
		/// operation that never saves. If the opening BeginOperation already validated everything
		/// because eou is set, this signature is checked a second time.
		/// </summary>
		[Ov("Revalidate")]
		public void aN(string signatureLabel, bool detached)
		{
			this.emc = Ol.V();
			try
			{
				this.BeginOperation();
				try
				{
					int signatureIndex = this.epb.q(gs.j(signatureLabel));
					if (signatureIndex < 0) gs.A();
					this.ValidateSignature(signatureIndex, detached);
				}
				finally
				{
					// epf goes back to epe even when validation throws.
					this.epf = this.epe;
					this.EndOperation(false);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Returns the outer XML of the element at elementPath in fep, converted from the DOM
		/// string type; a path that yields no element reaches Ol.C with code 1048580.
		/// </summary>
		[Ov("GetOuterXML")]
		public string P(string elementPath)
		{
			this.emc = Ol.V();
			TElXMLDOMElement element;
			string result = default;
			try
			{
				this.BeginOperation();
				try
				{
					element = Ibh.s(this.fep, elementPath, this.feu);
					if (!yW.Oi(element)) Ol.C(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Same flow as P, but with the element's inner XML.
		/// </summary>
		[Ov("GetInnerXML")]
		public string Z(string elementPath)
		{
			this.emc = Ol.V();
			TElXMLDOMElement element;
			string result = default;
			try
			{
				this.BeginOperation();
				try
				{
					element = Ibh.s(this.fep, elementPath, this.feu);
					if (!yW.Oi(element)) Ol.C(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Replaces the inner XML of the element at elementPath. Inside an outer operation (feq
		/// above 1), signatures are reloaded at once, since they may lie in the changed part. At
		/// the outermost level, EndOperation saves and the next BeginOperation reloads.
		/// </summary>
		[Ov("SetInnerXML")]
		public void aD(string elementPath, string value)
		{
			this.emc = Ol.V();
			try
			{
				// modified turns true only after every step succeeded, so a failed edit is never
				// saved.
				bool modified = false;
				this.BeginOperation();
				try
				{
					TElXMLDOMElement element = Ibh.s(this.fep, elementPath, this.feu);
					if (!yW.Oi(element)) Ol.C(1048580, "Invalid value");
					element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
					if (this.feq > 1) this.LoadSignatures();
					modified = true;
				}
				finally
				{
					this.EndOperation(modified);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same flow as P, but with the element's text content.
		/// </summary>
		[Ov("GetTextContent")]
		public string Wm(string elementPath)
		{
			this.emc = Ol.V();
			TElXMLDOMElement element;
			string result = default;
			try
			{
				this.BeginOperation();
				try
				{
					element = Ibh.s(this.fep, elementPath, this.feu);
					if (!yW.Oi(element)) Ol.C(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Same flow as aD, but for text content.
		/// </summary>
		[Ov("SetTextContent")]
		public void aa(string elementPath, string value)
		{
			this.emc = Ol.V();
			try
			{
				bool modified = false;
				this.BeginOperation();
				try
				{
					TElXMLDOMElement element = Ibh.s(this.fep, elementPath, this.feu);
					if (!yW.Oi(element)) Ol.C(1048580, "Invalid value");
					element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
					if (this.feq > 1) this.LoadSignatures();
					modified = true;
				}
				finally
				{
					this.EndOperation(modified);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Finds the signature by label and the reference by index, then gives GetReferencedData(1)
		/// with the output targets ema, emb and emd to yW.q and keeps the result in emc. An index
		/// outside 0 to Count-1 reaches Ol.j.
		/// </summary>
		[Ov("GetSignedData")]
		public void aL(string signatureLabel, int referenceIndex)
		{
			this.emc = Ol.V();
			try
			{
				this.BeginOperation();
				try
				{
					int signatureIndex = this.epb.q(gs.j(signatureLabel));
					if (signatureIndex < 0) gs.A();
					TElXMLVerifier verifier = this.verifiers[signatureIndex] as TElXMLVerifier;
					if (referenceIndex < 0 || referenceIndex >= verifier.References.Count) Ol.j("Index out of bounds");
					TElXMLReference reference = verifier.References[referenceIndex];
					this.emc = yW.q(reference.GetReferencedData(1), this.ema, this.emb, this.emd);
				}
				finally
				{
					this.epf = this.epe;
					this.EndOperation(false);
				}
			}
			catch (Os)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				yW.i(ex, "Operation failed");
			}
		}

		public override Of.BM am() => IbD.pz.P;

		[System.Runtime.CompilerServices.SpecialName]
		public Ibk OQ()
		{
			return this.OK();
		}

		/// <summary>
		/// Returns the label of the first loaded XAdES signature that lists signatureElement as a
		/// counter-signature, or an empty string when none does. A counter-signature matches when
		/// its Signature is the element itself, or when its Signature fails the yW.Oi test and its
		/// XMLElement is the element's parent.
		/// </summary>
		private string FindParentSignatureId(TElXMLDOMElement signatureElement)
		{
			string result = "";
			int count = this.verifiers.Count;
			for (int index = 0; index < count; index++)
			{
				TElXMLVerifier verifier = this.verifiers[index] as TElXMLVerifier;
				if (yW.Oi(verifier.XAdESProcessor))
				{
					bool found = false;
					TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
					TElXMLCounterSignatureList counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
					int counterCount = counterSignatures.Count;
					for (int counterIndex = 0; counterIndex < counterCount; counterIndex++)
					{
						TElXMLCounterSignature counterSignature = counterSignatures[counterIndex];
						if ((object)counterSignature.Signature != (object)signatureElement ? !yW.Oi(counterSignature.Signature) && (object)counterSignature.XMLElement == (object)signatureElement.ParentNode : true)
						{
							found = true;
							break;
						}
					}
					if (found)
					{
						result = this.OK().B(index).eI();
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Factory for IbD: the static instance P, made once in the static constructor, is what
		/// am() returns, and y builds a new IbD from owner and parameters.
		/// </summary>
		public class pz : IIZ.pu
		{
			internal static readonly IbD.pz P;

			public pz()
			{
			}

			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type az() => typeof(IbD);

			static pz() => P = new IbD.pz();

			public override object y(object owner, object parameters) => new IbD(owner, parameters);

			public override void LN() => base.LN();

			public override void LD() => base.LD();

		}
	}
}
