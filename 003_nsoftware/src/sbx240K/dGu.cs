/*
 * Loads an XML document from a file, stream or byte array, builds one verifier and one signature
 * record for each signature element found, and validates signatures, references, XAdES data and
 * certificate chains, optionally against detached data from a second source. BeginUpdate and
 * EndUpdate wrap every public operation with the nesting counter elx: the outermost call opens the
 * document, loads signatures and raises DocumentLoaded, and the matching EndUpdate saves only when
 * asked to. LoadSignature fills the verifiers list and the signature collection epm together, so
 * position i in one matches position i in the other; HandleResolveReference, ValidateSignature and
 * FindParentSignatureName rely on this. Reference URIs are resolved from the detached data first,
 * then from the main document elw, and the resolve-reference event can supply an element or raw
 * data instead. Yi and q read and write settings by name.
 */
using System;
using System.IO;
using System.Collections;

namespace sbx240K
{
	public class dGu : vi
	{
		/// <summary>
		/// Name and namespace of the ID attribute tried first in each ID lookup, and written onto
		/// an element by HandleResolveReference. Both start as "" in ResetState and can be set
		/// through q.
		/// </summary>
		protected string idAttributeName;
		
		protected string idAttributeNamespaceUri;
		
		/// <summary>
		/// Holds one TElXMLVerifier per loaded signature element, in the same order as the records
		/// in epm. LoadSignature appends to both, and LoadSignatures clears both, so a position
		/// here is the signature index used throughout the class.
		/// </summary>
		protected System.Collections.ArrayList verifiers;
		
		/// <summary>
		/// Filled from detached XML data by LoadDataDocument. When the data type is not XML,
		/// ResolveReferences replaces it with a new document that has nothing loaded.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument dataDocument;
		
		/// <summary>
		/// dataFile, dataStream and dataBytes are the detached data sources. ResolveReferences
		/// reports an error when both the file and the stream are given, or when neither is given
		/// and the bytes are empty.
		/// </summary>
		protected string dataFile;
		
		protected System.IO.Stream dataStream;
		
		protected byte[] dataBytes;
		
		/// <summary>
		/// Kept as text, "XML" by default, or "Data" or "Base64". It is compared without regard to
		/// case, since the default "XML" must match the "xml" test in IsXmlData.
		/// </summary>
		protected string dataType;
		
		/// <summary>
		/// Prefix that marks reference URIs belonging to the detached data. ResolveReferences
		/// strips it before looking up the ID, and its second pass skips URIs that start with it.
		/// </summary>
		protected string detachedResourceUri;
		
		protected string insertBeforeXmlElement;
		
		/// <summary>
		/// Returns the detached-data settings to their defaults. The old dataDocument goes through
		/// Qe.G before a new one is assigned. ClearVerifiers reads verifiers.Count, so the list
		/// must exist first; the constructor creates it before calling this.
		/// </summary>
		private void ResetState()
		{
			object oldDocument = dataDocument;
			Qe.G(ref oldDocument);
			dataDocument = (SBXMLCore.TElXMLDOMDocument)oldDocument;
			dataDocument = new SBXMLCore.TElXMLDOMDocument();
			dataStream = null;
			ClearVerifiers();
			this.idAttributeName = "";
			idAttributeNamespaceUri = "";
			this.detachedResourceUri = "";
			insertBeforeXmlElement = "";
			dataFile = "";
			dataBytes = Qe.u();
			dataType = "XML";
		}
		
		/// <summary>
		/// Answers a reference that the sender could not resolve. It finds the sender's signature
		/// name and the reference's index, raises the resolve event, then applies the answer stored
		/// in emc at that index to the reference as an element or as data.
		/// </summary>
		protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
		{
			SBXMLSec.TElXMLReferenceList references;
			string signatureName;
			int last,
				i;
			// A signer has no entry in verifiers, so its signature name stays "".
			if (sender is SBXMLSig.TElXMLSigner)
			{
				references = (sender as SBXMLSig.TElXMLSigner).References;
				signatureName = "";
			}
			else
			{
				references = ((SBXMLSig.TElXMLVerifier)sender).References;
				signatureName = "";
				// Finds the sender's position in verifiers by reference identity. The do-while
				// covers 0..Count-1 and is skipped when the list is empty. The record at the same
				// position in epm supplies the name, which stays "" when no verifier matches.
				last = verifiers.Count - 1; i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if (verifiers[i] == sender)
						{
							signatureName = epm.vo(i).pK();
							break;
						}
						i++;
					}
					while (i != last);
				}
			}
			
			gK();
			YS(signatureName, 131072);
			int referenceIndex = - 1;
			// Example: with three references and the target at position 1, referenceIndex becomes
			// 1. If the target is absent, it stays -1 and the check below ends the call.
			last = references.Count - 1; i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (references[i] == reference)
					{
						referenceIndex = i;
						break;
					}
					i++;
				}
				while (i != last);
			}
			
			// The index must also fall inside emc. Both -1 and an index past its end leave the
			// reference unchanged.
			if (referenceIndex < 0 || referenceIndex >= emc.Count)
				return ;
			DoResolveReference(referenceIndex, uri);
			// emc.Count is read again after the event, and the call ends if the index is no longer
			// inside it.
			if (referenceIndex >= emc.Count)
				return ;
			dsn resolved = emc.gK(referenceIndex);
			SBXMLCore.TElXMLDOMElement element;
			// l selects the kind of answer: 0 allows either an element chosen by Jz() or raw data,
			// 1 allows only the element, and 2 allows only data. Any other value leaves the
			// reference untouched.
			if (resolved.l == 0)
			{
				if (!Qe.W(resolved.Jz()))
				{
					// Jz() is given to dsK.X with elw and emb, the same call GetOuterXML uses for
					// its XPath argument. When the signature name passes Qe.W and zs.dB rejects
					// the result, Qe.y reports the missing element.
					element = dsK.X(elw, resolved.Jz(), emb);
					if (Qe.W(signatureName) && !zs.dB(element))
						Qe.y(39845896, "XML element not found: " + resolved.Jz());
					reference.URINode = element;
					// When xq() does not pass Qe.W, it can be written onto the element as its ID
					// attribute value, under the configured attribute name and namespace, but only
					// if the element's current value passes Qe.W.
					if (Qe.W(signatureName) && !Qe.W(resolved.xq()) && Qe.W(dsK.y(element, this.idAttributeName, idAttributeNamespaceUri)))
						dsK.B(element, resolved.xq(), this.idAttributeName, idAttributeNamespaceUri);
				}
				else
				{
					byte[] resolvedData = resolved.JH();
					int resolvedLength;
					// A null array counts as length 0, so null and empty data are treated alike. A
					// copy goes to URIData only when there are bytes; otherwise EmptyURIData is
					// set, and only when the answer's C.EmptyURIData is true.
					if (resolvedData != null)
						resolvedLength = System.Convert.ToInt32(resolvedData.Length);
					else
					{
						resolvedLength = 0;
					}
					if (resolvedLength > 0)
						reference.URIData = SBBufferUtils.__Global.CloneArray(resolved.JH());
					else if (resolved.C.EmptyURIData)
						reference.EmptyURIData = resolved.C.EmptyURIData;
				}
			}
			else if (resolved.l == 1)
			{
				if (!Qe.W(resolved.Jz()))
				{
					element = dsK.X(elw, resolved.Jz(), emb);
					if (Qe.W(signatureName) && !zs.dB(element))
						Qe.y(39845896, "XML element not found: " + resolved.Jz());
					reference.URINode = element;
					if (Qe.W(signatureName) && !Qe.W(resolved.xq()) && Qe.W(dsK.y(element, this.idAttributeName, idAttributeNamespaceUri)))
						dsK.B(element, resolved.xq(), this.idAttributeName, idAttributeNamespaceUri);
				}
			}
			else if (resolved.l == 2)
			{
				byte[] resolvedData = resolved.JH();
				int resolvedLength;
				if (resolvedData != null)
					resolvedLength = System.Convert.ToInt32(resolvedData.Length);
				else
				{
					resolvedLength = 0;
				}
				if (resolvedLength > 0)
					reference.URIData = SBBufferUtils.__Global.CloneArray(resolved.JH());
				else if (resolved.C.EmptyURIData)
					reference.EmptyURIData = resolved.C.EmptyURIData;
			}
		}
		
		/// <summary>
		/// These methods raise the component's events through emh cast to dGr, and raise nothing
		/// when emh is null. They are virtual, so a subclass can replace them.
		/// </summary>
		protected virtual void DoDocumentLoaded(bool[] cancel)
		{
			if (emh != null)
				((object)emh as dGr).FireDocumentLoaded(cancel);
		}
		
		protected virtual void DoResolveReference(int referenceIndex, string uri)
		{
			if (emh != null)
				((object)emh as dGr).FireResolveReference(referenceIndex, uri);
		}
		
		protected virtual void DoReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid)
		{
			if (emh != null)
				((object)emh as dGr).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
		}
		
		/// <summary>
		/// cancel travels in a holder from Qe.vq so the handler can change it. The value read back
		/// through Qe.vj decides whether Qe.y reports the cancellation.
		/// </summary>
		protected void CheckDocumentLoaded()
		{
			Yn("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelRef = Qe.vq(cancel);
			DoDocumentLoaded(cancelRef);
			cancel = Qe.vj(cancelRef);
			if (cancel)
				Qe.y(1048582, "Cancelled by the user");
		}
		
		/// <summary>
		/// Loads elw from one input: file emj, stream emk or bytes eml. It refuses to run while elx
		/// is above zero, so only the outermost BeginUpdate, which calls it before incrementing,
		/// can load. The output pair emm and emn is also checked here, before anything is loaded.
		/// </summary>
		protected void OpenDocument()
		{
			if (elx > 0)
				Qe.y(1048579, "Invalid component state");
			bool noInput;
			// The input counts as missing only when emj passes Qe.W, emk is null and eml has
			// length 0. A null eml counts as length 0.
			if (Qe.W(emj) && emk == null)
			{
				byte[] inputBytes = eml;
				int inputLength;
				if (inputBytes != null)
					inputLength = System.Convert.ToInt32(inputBytes.Length);
				else
				{
					inputLength = 0;
				}
				noInput = inputLength == 0;
			}
			else
				noInput = false;
			if (noInput)
				Qe.y(1048578, "Neither input filename nor an input stream have been provided");
			if (!Qe.W(emj) && !(emk == null))
				Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
			if (!Qe.W(emj) && !System.IO.File.Exists(emj))
				Qe.y(39845889, "The input file does not exist");
			if (!Qe.W(emm) && emn != null)
				Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
			
			try
			{
				// Hooks named with the emi prefix are passed the document before and after
				// loading.
				J(0, emi + ".BeforeOpenDocument.XMLDocument", elw);
				if (!Qe.W(emj))
					elw.LoadFromFile(emj, ely, ema);
				else
				{
					System.IO.Stream stream;
					// Only a stream built here by zs.X from eml is passed to Qe.G afterwards. The
					// caller's emk stream is never handed to Qe.G here.
					if (emk != null)
						stream = emk;
					else
						stream = zs.X(eml);
					try
					{
						elw.LoadFromStream(stream, ely, ema);
					}
					finally
					{
						if (stream != emk)
						{
							object disposable = stream;
							Qe.G(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				J(0, emi + ".AfterLoadDocument.XMLDocument", elw);
				if (x)
					dsK.pK(elw);
			}
			catch (Qr)
			{
				// Qr exceptions pass through unchanged. Any other exception goes to zs.u with a
				// message; every try block in this class follows this pattern.
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Failed to load the file");
			}
		}
		
		/// <summary>
		/// Writes elw to emm or to emn. When neither is set, the document goes into a MemoryStream
		/// and emo receives zs.O of that stream. WriteBOM is copied from elz before the hook runs.
		/// </summary>
		protected void SaveDocument()
		{
			if (elx > 0)
				Qe.y(1048579, "Invalid component state");
			if (!Qe.W(emm) && emn != null)
				Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
			
			try
			{
				elw.WriteBOM = elz;
				J(0, emi + ".BeforeSaveDocument.XMLDocument", elw);
				if (!Qe.W(emm))
					elw.SaveToFile(emm, 0, ely);
				else
				{
					System.IO.Stream stream;
					if (emn != null)
						stream = emn;
					else
						stream = new System.IO.MemoryStream();
					try
					{
						elw.SaveToStream(stream, 0, ely);
						if (emn == null) emo = zs.O(stream);
					}
					finally
					{
						if (stream != emn)
						{
							object disposable = stream;
							Qe.G(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Failed to save the file");
			}
		}
		
		/// <summary>
		/// Opens, loads and checks the document only when elx is 0, then increments elx. Example:
		/// in Begin, Begin, End, End, the document is opened once, and the inner pair only moves
		/// elx from 1 to 2 and back.
		/// </summary>
		protected void BeginUpdate()
		{
			if (elx == 0)
			{
				OpenDocument();
				try
				{
					LoadSignatures();
					CheckDocumentLoaded();
					// Automatic validation runs only when epf is set and at least one signature
					// was loaded, and it never uses detached data.
					if (epf && verifiers.Count > 0)
						ValidateSignatures(false);
				}
				catch (Qr)
				{
					throw ;
				}
				catch (System.Exception ex)
				{
					zs.u(ex,
						"Failed to load the file");
				}
			}
			elx++;
		}
		
		/// <summary>
		/// elx is decremented first, so a save happens only on the call that closes the outermost
		/// level and passes true. In Begin, Begin, End(true), End(false) nothing is saved. A
		/// surplus call that drives elx below zero is clamped back to 0.
		/// </summary>
		protected void EndUpdate(bool save)
		{
			elx--;
			if (elx == 0 && save)
				SaveDocument();
			if (elx < 0)
				elx = 0;
		}
		
		/// <summary>
		/// Routes the verifier's OnResolveReference to HandleResolveReference. LoadSignature calls
		/// this before verifier.Load, so an override should keep this hookup to keep the
		/// resolve-reference event working.
		/// </summary>
		protected virtual void SetupVerifier(SBXMLSig.TElXMLVerifier verifier)
		{
			verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.HandleResolveReference);
		}
		
		/// <summary>
		/// Each verifier's XAdES processor is detached and its list slot is nulled before both
		/// objects go through Qe.G, processor first. The list is emptied only after the loop.
		/// </summary>
		protected void ClearVerifiers()
		{
			int last = verifiers.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					SBXMLSig.TElXMLVerifier verifier = verifiers[i] as SBXMLSig.TElXMLVerifier;
					SBXMLAdESIntf.TElXAdESProcessor processor = verifier.XAdESProcessor;
					verifier.XAdESProcessor = null;
					verifiers[i] = null;
					object disposable = processor;
					Qe.G(ref disposable);
					processor = (SBXMLAdESIntf.TElXAdESProcessor)disposable;
					disposable = verifier;
					Qe.G(ref disposable);
					verifier = (SBXMLSig.TElXMLVerifier)disposable;
					i++;
				}
				while (i != last);
			}
			
			verifiers.Clear();
		}
		
		/// <summary>
		/// The verifier is added before Load, so its index is known even if loading fails; a
		/// failure goes to zs.u.
		/// </summary>
		protected void LoadSignature(SBXMLCore.TElXMLDOMElement element)
		{
			SBXMLSig.TElXMLVerifier verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component)null);
			int index = verifiers.Add(verifier);
			try
			{
				SetupVerifier(verifier);
				verifier.Load(element);
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Failed to load signature data");
			}
			// The parent name is found before epm.df adds the record, by scanning every verifier
			// now in the list, including the new one, for a counter signature that matches this
			// element.
			dGC signature = new dGs();
			signature.J(FindParentSignatureName(element));
			((vp)signature).n = this;
			epm.df(signature);
			signature.M(dsK.G(element, emb));
			if (zs.dB(verifier))
			{
				M(verifier, (vr)signature);
				d(signature, verifier.References);
				signature.fpf = verifier.Signature.Objects;
				signature.J = verifier.SignatureCompliance;
				signature.Y = 0;
				// Bit 2 is tested before bit 1. Example: a SignatureType of 3 gives Y = 2, a value
				// of 1 gives 1, and a value with neither bit gives 4.
				if ((2 & verifier.SignatureType) > 0)
					signature.Y = 2;
				else
					if ((1 & verifier.SignatureType) > 0)
					signature.Y = 1;
				else
					signature.Y = 4;
			}
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			// XAdES details are read only when zs.dB accepts the processor. A call to A uses the
			// verifier's index, which keeps it in step with the verifier list.
			if (zs.dB(xadesVerifier))
			{
				T(xadesVerifier);
				h(xadesVerifier, (vr)signature);
				k(xadesVerifier, signature);
				A(index, xadesVerifier);
				y(xadesVerifier, signature);
			}
		}
		
		/// <summary>
		/// Rebuilds all signature state from elw. The collections and verifiers are cleared first,
		/// so signature indexes restart at 0, and epq returns to epp.
		/// </summary>
		protected void LoadSignatures()
		{
			gK();
			enf.Clear();
			eni.Clear();
			enl.Clear();
			epm.Clear();
			epq = epp;
			epr.Clear();
			ClearVerifiers();
			SBXMLCore.TElXMLNodeSet nodes = dsK.gw(elw);
			try
			{
				if (zs.dB(nodes))
				{
					int last = nodes.Count - 1;
					int i = 0;
					if (i <= last)
					{
						last++;
						do
						{
							// Only element nodes are loaded, so signature indexes follow the order
							// of element nodes and skip any other node kinds in the set.
							SBXMLCore.TElXMLDOMNode node = nodes[i];
							if (node is SBXMLCore.TElXMLDOMElement)
								LoadSignature(node as SBXMLCore.TElXMLDOMElement);
							i++;
						}
						while (i != last);
					}
				}
			}
			finally
			{
				object disposable = nodes;
				Qe.G(ref disposable);
				nodes = (SBXMLCore.TElXMLNodeSet)disposable;
			}
			// epe is false after every reload. Only ValidateSignatures sets it to true again.
			epe = false;
			Yn("SignaturesLoaded", "");
		}
		
		/// <summary>
		/// Refreshes the XAdES information of one signature after a change. Entries in epr that
		/// belong to this signature name are dropped before A and y add current ones.
		/// </summary>
		protected void UpdateSignatureInfo(int index)
		{
			if (index < 0 || index >= verifiers.Count)
				Qe.X("Index out of bounds");
			SBXMLSig.TElXMLVerifier verifier = verifiers[index] as SBXMLSig.TElXMLVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			if (zs.dB(xadesVerifier))
			{
				dGC signature = ru().A(index);
				h(xadesVerifier, (vr)signature);
				k(xadesVerifier, signature);
				string signatureName = signature.pK();
				int first = 0;
				// Walks backwards so RemoveAt never shifts an entry not yet visited. Example: with
				// a count of 3, i goes 2, 1, 0 and stops when it reaches first, which was lowered
				// to -1.
				int i = epr.Count - 1;
				if (i >= first)
				{
					first--;
					do
					{
						if (SBStrUtils.__Global.StringEquals(epr.J(i).Jk(), signatureName))
							epr.RemoveAt(i);
						i--;
					}
					while (i != first);
				}
				A(index, xadesVerifier);
				y(xadesVerifier, signature);
			}
		}
		
		/// <summary>
		/// Points each reference of the verifier at a node or at data. The first pass uses detached
		/// data when any is requested or present; the second pass resolves what is left against
		/// elw. In both passes, ID lookups try the configured attribute, then the default lookup,
		/// then "*".
		/// </summary>
		protected void ResolveReferences(SBXMLSig.TElXMLVerifier verifier, bool useDetachedData)
		{
			bool hasData;
			if (useDetachedData || !Qe.W(dataFile) || dataStream != null)
				hasData = true;
			else
			{
				byte[] bytes = dataBytes;
				int length;
				if (bytes != null)
					length = System.Convert.ToInt32(bytes.Length);
				else
				{
					length = 0;
				}
				hasData = length > 0;
			}
			// Detached data is used when requested, or when a file or stream does not pass
			// Qe.W/null, or when dataBytes has length above 0.
			if (hasData)
			{
				// From here on useDetachedData is true, which lets the second pass skip URIs that
				// carry the detached prefix.
				useDetachedData = true;
				bool noData;
				if (Qe.W(dataFile) && dataStream == null)
				{
					byte[] bytes = dataBytes;
					int length;
					if (bytes != null)
						length = System.Convert.ToInt32(bytes.Length);
					else
					{
						length = 0;
					}
					noData = length == 0;
				}
				else
					noData = false;
				if (noData)
					Qe.y(1048578, "Neither data filename nor a data stream have been provided");
				if (!Qe.W(dataFile) && !(dataStream == null))
					Qe.y(1048578, "Either data filename or data stream should be specified, but not both");
				if (!Qe.W(dataFile) && !System.IO.File.Exists(dataFile))
					Qe.y(39845890, "Data file does not exist");
				// XML data is parsed into dataDocument. Other data leaves a new, unloaded
				// dataDocument, so an empty local URI falls through to the raw bytes.
				if (IsXmlData())
					LoadDataDocument();
				else
				{
					object oldDocument = dataDocument;
					Qe.G(ref oldDocument);
					dataDocument = (SBXMLCore.TElXMLDOMDocument)oldDocument;
					dataDocument = new SBXMLCore.TElXMLDOMDocument();
					// LoadDataBytes runs unless dataFile passes Qe.W and zs.dB rejects dataStream.
					if (Qe.W(dataFile) ? zs.dB(dataStream) : true)
						LoadDataBytes();
				}
				int last = verifier.References.Count - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						SBXMLSec.TElXMLReference reference = verifier.References[i];
						// A reference is handled here when it is unresolved, or when its signature
						// is a direct child of the document and both the prefix and the URI pass
						// Qe.W.
						if (!reference.IsURIResolved() || (verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && Qe.W(this.detachedResourceUri) && Qe.W(reference.URI)))
						{
							if (Qe.W(this.detachedResourceUri) || SBStrUtils.__Global.StringStartsWith(reference.URI, this.detachedResourceUri))
							{
								string localUri;
								// Example: prefix "res:" (4 characters) and URI "res:#a1" (7
								// characters) give a substring from 4 of length 3, which is "#a1".
								if (!Qe.W(this.detachedResourceUri))
									localUri = SBStrUtils.__Global.StringSubstring(reference.URI, 0 + (this.detachedResourceUri == null ? 0 : this.detachedResourceUri.Length), (reference.URI == null ? 0 : reference.URI.Length) - (this.detachedResourceUri == null ? 0 : this.detachedResourceUri.Length));
								else
									localUri = reference.URI;
								string id;
								// An empty local URI means the whole detached data: the data
								// document's root element, or else a copy of dataBytes.
								if (SBStrUtils.__Global.StringIsEmpty(localUri))
								{
									if (zs.dB(dataDocument.DocumentElement))
										reference.URINode = dataDocument.DocumentElement;
									else
										reference.URIData = SBBufferUtils.__Global.CloneArray(dataBytes);
								}
								else
									if (SBXMLUtils.__Global.ExtractIdFromLocalURI(localUri, out id))
								{
									reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id, this.idAttributeName, idAttributeNamespaceUri);
									if (!zs.dB(reference.URINode))
									{
										reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id);
										if (!zs.dB(reference.URINode))
											reference.URINode = SBXMLUtils.__Global.FindElementById(dataDocument.DocumentElement, id, "*");
									}
								}
							}
						}
						i++;
					}
					while (i != last);
				}
			}
			// The second pass handles only references that the first pass left unresolved.
			int lastReference = verifier.References.Count - 1;
			int j = 0;
			if (j <= lastReference)
			{
				lastReference++;
				do
				{
					SBXMLSec.TElXMLReference reference = verifier.References[j];
					if (!reference.IsURIResolved())
					{
						// A URI that carries the detached prefix is kept away from elw even when
						// the first pass could not resolve it.
						if (!(useDetachedData && !Qe.W(this.detachedResourceUri) && SBStrUtils.__Global.StringStartsWith(reference.URI, this.detachedResourceUri)))
						{
							string localUri;
							localUri = reference.URI;
							string id;
							if (SBStrUtils.__Global.StringIsEmpty(localUri))
								reference.URINode = elw.DocumentElement;
							else
								if (SBXMLUtils.__Global.ExtractIdFromLocalURI(localUri, out id))
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(elw.DocumentElement, id, this.idAttributeName, idAttributeNamespaceUri);
								if (!zs.dB(reference.URINode))
								{
									reference.URINode = SBXMLUtils.__Global.FindElementById(elw.DocumentElement, id);
									if (!zs.dB(reference.URINode))
										reference.URINode = SBXMLUtils.__Global.FindElementById(elw.DocumentElement, id, "*");
								}
							}
						}
					}
					j++;
				}
				while (j != lastReference);
			}
			// Under the same file and stream condition as the LoadDataBytes call above, dataBytes
			// is reset after use.
			if (useDetachedData && (Qe.W(dataFile) ? zs.dB(dataStream) : true))
				dataBytes = Qe.u();
		}
		
		/// <summary>
		/// Validates one signature end to end. The steps are: find the signer certificate, ask C
		/// whether to proceed, resolve references, check the signature, check each reference, then
		/// handle XAdES or chain checks. U holds the outcome, and any failure clears epe.
		/// </summary>
		protected void ValidateSignature(int index, bool useDetachedData)
		{
			SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = null;
			SBXMLSig.TElXMLVerifier verifier = verifiers[index] as SBXMLSig.TElXMLVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
			dGC signature = ((dGe)(object)epm).E(index);
			// GetSignatureStandard reads epq, so it reflects this signature until the caller sets
			// epq back to epp.
			epq = signature;
			signature.pD();
			gK();
			YS(signature.pK(), 131072);
			ddf certInfo = null;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			SBX509.TElX509Certificate certificate = null;
			// The XAdES signer certificate is used first, and only when the processor is a
			// TElXAdESVerifier and enabled.
			if (zs.dB(verifier.XAdESProcessor) && verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier && verifier.XAdESProcessor.IsEnabled)
			{
				certificate = verifier.XAdESProcessor.GetSignerCertificate();
				if (zs.dB(certificate))
				{
					((vp)signature).e = O(certificate);
					certInfo = enf.E(((vp)signature).e);
				}
			}
			// Only the first X509Data entry in KeyInfo is used; later ones are ignored.
			int keyInfoCount = verifier.Signature.KeyInfo.Count;
			for (int i = 0; i < keyInfoCount; i++)
			{
				if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
				{
					x509Data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
					break;
				}
			}
			if (zs.dB(x509Data) && !zs.dB(certInfo))
			{
				// Candidates in order: the embedded certificate, then the first chain of
				// CertStorage, then its first certificate.
				if (zs.dB(x509Data.Certificate))
					certificate = x509Data.Certificate;
				else if (zs.dB(x509Data.CertStorage) && x509Data.CertStorage.Count > 0)
				{
					if (x509Data.CertStorage.ChainCount > 0)
						certificate = x509Data.CertStorage[x509Data.CertStorage.Chains[0]];
					else
						certificate = x509Data.CertStorage[0];
				}
				// A certificate whose PublicKeyAlgorithm is in this list is indexed directly
				// through O and enf.E. Otherwise the search goes to enb, by the first
				// issuer-serial pair or, failing that, the first subject key identifier.
				if (zs.dB(certificate) && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
				{
					((vp)signature).e = O(certificate);
					certInfo = enf.E(((vp)signature).e);
				}
				else
				{
					SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
					try
					{
						int found;
						if (x509Data.IssuerSerialCount > 0)
						{
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.SerialNumbers[0]);
							lookup.Options = 3;
							((vn)this).k();
							// ((vn)this).k() runs before each search of enb, and the position
							// found is mapped through emu.E.
							found = enb.FindFirst(lookup);
							certInfo = emu.E(found);
						}
						else if (x509Data.SKICount > 0)
						{
							lookup.Criteria = 128;
							lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.SKIs[0]);
							lookup.Options = 3;
							((vn)this).k();
							found = enb.FindFirst(lookup);
							certInfo = emu.E(found);
						}
					}
					finally
					{
						object disposable = lookup;
						Qe.G(ref disposable);
						lookup = (SBCustomCertStorage.TElCertificateLookup)disposable;
					}
				}
			}
			if (zs.dB(certInfo))
			{
				signature.S = certInfo.fi();
				((vp)signature).C = certInfo.ft();
				signature.epu = certInfo.fr();
				signature.epv = certInfo.fw();
			}
			bool proceed = true;
			bool validateChain = zs.dB(verifier.XAdESProcessor);
			bool[] proceedRef = Qe.vq(proceed);
			bool[] validateChainRef = Qe.vq(validateChain);
			// The arguments given to C depend on what is known: full certificate details, nothing,
			// the issuer and serial, or the key identifier. Both flags are read back after the
			// call.
			if (zs.dB(certInfo))
				this.C(index, signature.pK(), signature.pS(), signature.po(), signature.pn(), zs.dB(certInfo), proceedRef, validateChainRef);
			else if (!zs.dB(x509Data))
				this.C(index, signature.pK(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			else if (x509Data.IssuerSerialCount > 0)
				this.C(index, signature.pK(), x509Data[0].SaveToDNString(), x509Data.SerialNumbers[0], SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			else if (x509Data.SKICount > 0)
				this.C(index, signature.pK(), "", SBUtils.__Global.EmptyArray(), x509Data.SKIs[0], false, proceedRef, validateChainRef);
			else
				this.C(index, signature.pK(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			proceed = Qe.vj(proceedRef);
			validateChain = Qe.vj(validateChainRef);
			// A declined signature gets U = 3 without certificate info and 1 with it, and no
			// reference is resolved or checked.
			if (!proceed)
			{
				if (!zs.dB(certInfo))
					signature.U = 3;
				else
					signature.U = 1;
				epe = false;
				return;
			}
			ResolveReferences(verifier, useDetachedData);
			// For method type 1, the key from ekt is installed as HMAC key data, and it is removed
			// again after validation.
			if (verifier.SignatureMethodType == 1)
			{
				hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(ekt);
				verifier.KeyData = hmacKeyData;
			}
			bool valid;
			SBCustomCertStorage.TElMemoryCertStorage storage;
			try
			{
				J(0, emi + ".BeforeValidateSignature.XMLVerifier", verifier);
				valid = false;
				// The signature is first checked against a storage that holds only the found
				// certificate. If that fails or no certificate was found, it is checked against
				// enb.
				if (zs.dB(certificate))
				{
					storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						storage.Add(certificate, false);
						valid = verifier.ValidateSignature(storage);
					}
					finally
					{
						object disposable = storage;
						Qe.G(ref disposable);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
					}
				}
				if (!valid)
				{
					((vn)this).k();
					valid = verifier.ValidateSignature(enb);
				}
				if (valid)
					signature.U = 0;
				else
					signature.U = 2;
			}
			catch (System.Exception)
			{
				// An exception during the check sets U to 4 and does not propagate.
				signature.U = 4;
			}
			if (verifier.SignatureMethodType == 1)
			{
				verifier.KeyData = null;
				object disposable = hmacKeyData;
				Qe.G(ref disposable);
				hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)disposable;
			}
			// The certificate fields are refreshed from the verifier's signer certificate. Without
			// one, e is -1 and the text and byte fields are reset.
			if (zs.dB(verifier.SignerCertificate))
			{
				((vp)signature).e = O(verifier.SignerCertificate);
				certInfo = enf.E(((vp)signature).e);
				signature.S = certInfo.fi();
				((vp)signature).C = certInfo.ft();
				signature.epu = certInfo.fr();
				signature.epv = certInfo.fw();
			}
			else
			{
				((vp)signature).e = -1;
				signature.S = "";
				((vp)signature).C = "";
				signature.epu = Qe.u();
				signature.epv = Qe.u();
			}
			// References are checked only after the signature itself passed. Any failing digest
			// changes U to 5, but the remaining references are still checked and reported.
			if (signature.U == 0)
			{
				J(0, emi + ".BeforeValidateReference.XMLVerifier", verifier);
				int referenceCount = verifier.References.Count;
				for (int i = 0; i < referenceCount; i++)
				{
					if (zs.dB(verifier.References[i]))
					{
						int referenceIndex = i;
						// Example: with 4 references but only 3 entries in ekp, the fourth
						// reference is reported with index -1 and its result is not stored.
						if (referenceIndex >= signature.ekp.Count)
							referenceIndex = -1;
						gK();
						YS(signature.pK(), 131072);
						valid = verifier.ValidateReference(verifier.References[i]);
						if (!valid)
							signature.U = 5;
						if (referenceIndex >= 0)
							signature.ekp.gK(referenceIndex).BF(valid);
						DoReferenceValidated(referenceIndex, verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType, valid);
					}
				}
			}
			if (zs.dB(xadesVerifier))
			{
				J(0, emi + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				if (signature.U == 0)
				{
					h(xadesVerifier, (vr)signature);
					// When the form tested by vJ.h needs it and the preliminary O check fails, bit
					// 16 is added to epw.
					if (vJ.h(signature.x) && !O(xadesVerifier, index, (vr)signature, false, false))
						signature.epw = signature.epw | 16;
				}
			}
			else
				h(xadesVerifier, (vr)signature);
			gK();
			YS(signature.pK(), 131072);
			bool[] cancelRef = Qe.vq(false);
			// If the v handler sets cancel, vJ.L is called.
			v(index, signature.pK(), signature.pS(), signature.po(), signature.pn(), signature.U, cancelRef);
			if (Qe.vj(cancelRef))
				vJ.L();
			gK();
			YS(signature.pK(), 131072);
			if (signature.U == 0)
			{
				// Chain validation requested from a component named "XMLVerifier" is reported as
				// unsupported through Qe.y.
				if (validateChain && emi == "XMLVerifier")
					Qe.y(1048578, "Certificate chain validation is not supported");
				// XAdES forms are checked through O, with validateChain passed along. A plain
				// signature gets a chain check through t, using certificates taken from KeyInfo.
				// Both paths are bracketed by the vn calls h and W.
				if (vJ.h(signature.x))
				{
					J(0, emi + ".BeforeVerifyXAdES.XMLVerifier", verifier);
					J(0, emi + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
					((vn)this).h();
					try
					{
						O(xadesVerifier, index, (vr)signature, validateChain, true);
					}
					finally
					{
						((vn)this).W();
					}
				}
				else if (validateChain)
				{
					((vn)this).h();
					storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					try
					{
						verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
						t(index, (vr)signature, verifier.SignerCertificate, storage);
					}
					finally
					{
						object disposable = storage;
						Qe.G(ref disposable);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
						((vn)this).W();
					}
				}
			}
			// A signature with a nonzero U or a nonzero g clears the overall validity flag set in
			// ValidateSignatures.
			if (signature.U != 0 || ((vp)signature).g != 0)
				epe = false;
		}
		
		/// <summary>
		/// epe starts true and each ValidateSignature can clear it. One certificate validator, ekx,
		/// serves all signatures; it is registered with eop and X before the loop.
		/// </summary>
		protected void ValidateSignatures(bool useDetachedData)
		{
			epe = true;
			ekx = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				eop.L(ekx);
				X(ekx);
				ekx.LookupCRLByNameIfDPNotPresent = true;
				int last = verifiers.Count - 1;
				int i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						ValidateSignature(i, useDetachedData);
						i++;
					}
					while (i != last);
				}
			}
			finally
			{
				// Runs even on failure: epq returns to epp, ekx is unregistered from eop and
				// passed to Qe.G.
				epq = epp;
				eop.O(ekx);
				object disposable = ekx;
				Qe.G(ref disposable);
				ekx = (SBCertValidator.TElX509CertificateValidator)disposable;
				gK();
			}
		}
		
		/// <summary>
		/// Parses the detached XML from dataFile, or from dataStream, or from a stream built from
		/// dataBytes. Only the built stream goes through Qe.G afterwards.
		/// </summary>
		protected void LoadDataDocument()
		{
			try
			{
				J(0, emi + ".BeforeLoadDocument.DataDocument", dataDocument);
				if (!Qe.W(dataFile))
					dataDocument.LoadFromFile(dataFile, ely, ema);
				else
				{
					System.IO.Stream stream;
					if (dataStream != null)
						stream = dataStream;
					else
						stream = zs.X(dataBytes);
					try
					{
						dataDocument.LoadFromStream(stream, ely, ema);
					}
					finally
					{
						if (stream != dataStream)
						{
							object disposable = stream;
							Qe.G(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				J(0, emi + ".AfterLoadDocument.DataDocument", dataDocument);
				if (x)
					dsK.pK(dataDocument);
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Failed to load data");
			}
		}
		
		/// <summary>
		/// Reads the raw detached bytes from the file or the stream. When the type is base64 (any
		/// case), the bytes read are decoded before being stored.
		/// </summary>
		protected void LoadDataBytes()
		{
			try
			{
				System.IO.Stream stream;
				if (!Qe.W(dataFile))
				{
					stream = zs.d(dataFile);
					try
					{
						dataBytes = zs.O(stream);
					}
					finally
					{
						object disposable = stream;
						Qe.G(ref disposable);
						stream = (System.IO.Stream)disposable;
					}
				}
				else
					if (zs.dB(dataStream))
				{
					stream = dataStream;
					dataBytes = zs.O(stream);
				}
				if (SBStrUtils.__Global.StringEquals(dataType, "base64", true))
					dataBytes = SBEncoding.__Global.Base64DecodeBinary(dataBytes);
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Failed to load the file");
			}
		}
		
		/// <summary>
		/// Case-insensitive, so "XML", "xml" and "Xml" all count as XML data.
		/// </summary>
		protected bool IsXmlData()
		{
			return SBStrUtils.__Global.StringEquals(dataType, "xml", true);
		}
		
		/// <summary>
		/// Only xml or data, in any case, is kept as given. Anything else, "Base64" included,
		/// becomes "XML", so Base64 can be set only through Z(2).
		/// </summary>
		protected void SetDataType(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true))
				dataType = value;
			else if (SBStrUtils.__Global.StringEquals(value, "data", true))
				dataType = value;
			else
				dataType = "XML";
		}
		
		/// <summary>
		/// Maps the compliance value of the current signature epq: 1 to 4 give the EBICS names
		/// shown, while 0 and any other value, such as 7, give "XML-DSig".
		/// </summary>
		protected string GetSignatureStandard()
		{
			switch (((dGC)epq).J)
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
		
		protected override vL vm()
		{
			return new dGG();
		}
		
		public string T()
		{
			return dataFile;
		}
		
		public void G(string value)
		{
			dataFile = value;
		}
		
		public System.IO.Stream Z()
		{
			return dataStream;
		}
		
		public void b(System.IO.Stream value)
		{
			dataStream = value;
		}
		
		public byte[] ro()
		{
			return dataBytes;
		}
		
		public void R(byte[] value)
		{
			// Stores Qe.WM of the value, not the argument itself.
			dataBytes = Qe.WM(value);
		}
		
		/// <summary>
		/// Numeric view of dataType: "Data" gives 1, "Base64" gives 2, and anything else gives 0.
		/// </summary>
		public int rr()
		{
			if (SBStrUtils.__Global.StringEquals(dataType, "data", true))
				return 1;
			else if (SBStrUtils.__Global.StringEquals(dataType, "base64", true))
				return 2;
			else
				return 0;
		}
		
		/// <summary>
		/// Inverse of rr: 1 gives "Data", 2 gives "Base64", and any other number gives "XML".
		/// </summary>
		public void Z(int value)
		{
			if (value == 1)
				dataType = "Data";
			else if (value == 2)
				dataType = "Base64";
			else
				dataType = "XML";
		}
		
		public string rb()
		{
			return this.detachedResourceUri;
		}
		
		public void vW(string value)
		{
			this.detachedResourceUri = value;
		}
		
		public dGG rE()
		{
			return (dGG)epo;
		}
		
		/// <summary>
		/// These five names are read through vl().vo; any other name goes to the base class.
		/// </summary>
		protected override string Yi(string name)
		{
			if (Qe.d(name, "IDAttributeName"))
				return vl().vo(this.idAttributeName);
			else
				if (Qe.d(name, "IDAttributeNamespaceURI"))
				return vl().vo(idAttributeNamespaceUri);
			else
				if (Qe.d(name, "DetachedResourceURI"))
				return vl().vo(this.detachedResourceUri);
			else
				if (Qe.d(name, "DataType"))
				return vl().vo(dataType);
			else
				if (Qe.d(name, "InsertBeforeXMLElement"))
				return vl().vo(insertBeforeXmlElement);
			else
				return base.Yi(name);
		}
		
		/// <summary>
		/// Mirrors Yi. DataType goes through SetDataType, so an unknown value falls back to "XML".
		/// </summary>
		protected override void q(string name, string value)
		{
			if (Qe.d(name, "IDAttributeName"))
				this.idAttributeName = vl().E(value);
			else
				if (Qe.d(name, "IDAttributeNamespaceURI"))
				idAttributeNamespaceUri = vl().E(value);
			else
				if (Qe.d(name, "DetachedResourceURI"))
				this.detachedResourceUri = vl().E(value);
			else
				if (Qe.d(name, "DataType"))
				SetDataType(vl().E(value));
			else
				if (Qe.d(name, "InsertBeforeXMLElement"))
				insertBeforeXmlElement = vl().E(value);
			else
				base.q(name, value);
		}
		
		/// <summary>
		/// The base reset runs before this class's own state is reset.
		/// </summary>
		protected override void ve()
		{
			base.ve();
			ResetState();
		}
		
		/// <summary>
		/// The verifiers list must exist before ResetState, because ResetState calls
		/// ClearVerifiers. dataDocument is set to null so Qe.G receives null on the first reset.
		/// </summary>
		public dGu(object owner, object events) : base(owner, events)
		{
			verifiers = new System.Collections.ArrayList();
			dataDocument = null;
			ResetState();
		}
		
		/// <summary>
		/// Clears the verifiers before the list itself goes through Qe.G, then releases
		/// dataDocument. Both fields are left null before base.vo runs.
		/// </summary>
		public override void vo()
		{
			ClearVerifiers();
			object disposable = verifiers;
			Qe.G(ref disposable);
			verifiers = (System.Collections.ArrayList)disposable;
			verifiers = null;
			disposable = dataDocument;
			Qe.G(ref disposable);
			dataDocument = (SBXMLCore.TElXMLDOMDocument)disposable;
			dataDocument = null;
			base.vo();
		}
		
		/// <summary>
		/// Revalidates one named signature, with or without detached data, inside an update that
		/// never saves.
		/// </summary>
		[aJ("Revalidate")]
		public void G(string signatureName, bool detached)
		{
			emo = Qe.u();
			try
			{
				BeginUpdate();
				try
				{
					// When the name is not found, vJ.h is called.
					int index = epm.vn(vJ.J(signatureName));
					if (index < 0)
						vJ.h();
					ValidateSignature(index, detached);
				}
				finally
				{
					// epq returns to epp whether or not validation succeeds.
					epq = epp;
					EndUpdate(false);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
		}
		
		/// <summary>
		/// Returns the canonical outer XML of the element that xPath selects. An element rejected
		/// by zs.dB is reported as an invalid value through Qe.y.
		/// </summary>
		[aJ("GetOuterXML")]
		public string vF(string xPath)
		{
			emo = Qe.u();
			SBXMLCore.TElXMLDOMElement element;
			string result = null;
			try
			{
				BeginUpdate();
				try
				{
					element = dsK.X(elw, xPath, emb);
					if (!zs.dB(element))
						Qe.y(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.GetOuterXMLCanonical(this.a, dsK.go(j)));
				}
				finally
				{
					EndUpdate(false);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
			return result;
		}
		
		[aJ("GetInnerXML")]
		public string vX(string xPath)
		{
			emo = Qe.u();
			SBXMLCore.TElXMLDOMElement element;
			string result = null;
			try
			{
				BeginUpdate();
				try
				{
					element = dsK.X(elw, xPath, emb);
					if (!zs.dB(element))
						Qe.y(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.GetInnerXMLCanonical(this.a, dsK.go(j)));
				}
				finally
				{
					EndUpdate(false);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Replaces the inner XML of the selected element. modified becomes true only after the
		/// edit succeeds, so EndUpdate saves only a completed change.
		/// </summary>
		[aJ("SetInnerXML")]
		public void u(string xPath, string value)
		{
			emo = Qe.u();
			try
			{
				bool modified = false;
				BeginUpdate();
				try
				{
					SBXMLCore.TElXMLDOMElement element = dsK.X(elw, xPath, emb);
					if (!zs.dB(element))
						Qe.y(1048580, "Invalid value");
					element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
					// Only inside an outer update, when elx is above 1, is the signature list
					// rebuilt at once, so later steps of that update see the edited tree.
					if (elx > 1)
						LoadSignatures();
					modified = true;
				}
				finally
				{
					EndUpdate(modified);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
		}
		
		[aJ("GetTextContent")]
		public string vM(string xPath)
		{
			emo = Qe.u();
			SBXMLCore.TElXMLDOMElement element;
			string result = null;
			try
			{
				BeginUpdate();
				try
				{
					element = dsK.X(elw, xPath, emb);
					if (!zs.dB(element))
						Qe.y(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
				}
				finally
				{
					EndUpdate(false);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Same flow as SetInnerXML, but it sets the text content instead of the markup.
		/// </summary>
		[aJ("SetTextContent")]
		public void X(string xPath, string value)
		{
			emo = Qe.u();
			try
			{
				bool modified = false;
				BeginUpdate();
				try
				{
					SBXMLCore.TElXMLDOMElement element = dsK.X(elw, xPath, emb);
					if (!zs.dB(element))
						Qe.y(1048580, "Invalid value");
					element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
					if (elx > 1)
						LoadSignatures();
					modified = true;
				}
				finally
				{
					EndUpdate(modified);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
		}
		
		/// <summary>
		/// Writes the data referenced by one reference of a named signature, using the output
		/// settings emm, emn and emp. emo receives the result of zs.f.
		/// </summary>
		[aJ("GetSignedData")]
		public void L(string signatureName, int referenceIndex)
		{
			emo = Qe.u();
			try
			{
				BeginUpdate();
				try
				{
					int index = epm.vn(vJ.J(signatureName));
					if (index < 0)
						vJ.h();
					SBXMLSig.TElXMLVerifier verifier = verifiers[index] as SBXMLSig.TElXMLVerifier;
					// Valid reference indexes run from 0 to Count-1; for 2 references, only 0 and
					// 1 pass.
					if (referenceIndex < 0 || referenceIndex >= verifier.References.Count)
						Qe.X("Index out of bounds");
					SBXMLSec.TElXMLReference reference = verifier.References[referenceIndex];
					emo = zs.f(reference.GetReferencedData(1), emm, emn, emp);
				}
				finally
				{
					epq = epp;
					EndUpdate(false);
				}
			}
			catch (Qr)
			{
				throw ;
			}
			catch (System.Exception ex)
			{
				zs.u(ex,
					"Operation failed");
			}
		}
		
		/// <summary>
		/// All instances share the single descriptor iz.Y.
		/// </summary>
		public override QH.Xe vl()
		{
			return dGu.iz.Y;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public dGG ru()
		{
			return rE();
		}
		
		/// <summary>
		/// Returns the name of the first loaded signature whose XAdES counter signatures contain
		/// this element, or "" when there is none.
		/// </summary>
		private string FindParentSignatureName(SBXMLCore.TElXMLDOMElement element)
		{
			string result = "";
			int last = verifiers.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					SBXMLSig.TElXMLVerifier verifier = verifiers[i] as SBXMLSig.TElXMLVerifier;
					if (zs.dB(verifier.XAdESProcessor))
					{
						bool found = false;
						SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
						SBXMLAdES.TElXMLCounterSignatureList counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
						int lastCounter = counterSignatures.Count - 1;
						int k = 0;
						if (k <= lastCounter)
						{
							lastCounter++;
							do
							{
								SBXMLAdES.TElXMLCounterSignature counterSignature = counterSignatures[k];
								// A counter signature matches when its Signature is this element,
								// or when zs.dB rejects its Signature and its XMLElement is this
								// element's parent.
								if (counterSignature.Signature != element ? !zs.dB(counterSignature.Signature) && counterSignature.XMLElement == element.ParentNode : true)
								{
									found = true;
									break;
								}
								k++;
							}
							while (k != lastCounter);
						}
						if (found)
						{
							result = rE().A(i).pK();
							break;
						}
					}
					i++;
				}
				while (i != last);
			}
			return result;
		}
		
		/// <summary>
		/// Descriptor type that reports dGu as its type and creates new dGu instances through w.
		/// </summary>
		public class iz : vi.Xi
		{
			
			internal static readonly dGu.iz Y;
			
			public iz() : base()
			{
			}
			
			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type vf()
			{
				return typeof(dGu);
			}
			
			/// <summary>
			/// The static constructor creates the shared instance Y before the first use of iz.
			/// </summary>
			static iz()
			{
				Y = new dGu.iz();
			}
			
			public override object w(object owner, object events)
			{
				return new dGu(owner, events);
			}
			
			public override void vr()
			{
				base.vr();
			}
			
			public override void vq()
			{
				base.vq();
			}
		}
	}
}
