/*
 * Loads an XML document, builds one XML verifier per signature element found in it, and checks
 * each signature and its references, storing one result object per signature. Public operations
 * wrap their work between x, which loads and enumerates signatures only for the outermost call and
 * raises the nesting counter dwh, and IB, which lowers it and saves through d when the outermost
 * caller asks. Verifiers in fby, result objects in eaa and the reference entries in dwo are linked
 * by signature index; for dwo that index is each entry's VX(). Detached data comes from fbz, N or
 * fca and is loaded into j before references are matched against it.
 */
using System;
using System.Collections;
using System.IO;

namespace sbx220w
{
	public class Qcw : sbx220w.xn
	{
		/// <summary>
		/// Holds the IDAttributeName setting (see km and z); M, the resolution loops in U and
		/// QGH.o/QGH.R take it as the ID attribute name when locating or tagging elements.
		/// </summary>
		protected string B;
		/// <summary>
		/// Holds the IDAttributeNamespaceURI setting; always passed together with B.
		/// </summary>
		protected string fbx;
		/// <summary>
		/// One TElXMLVerifier per signature element, in the order QGH.Gl returned them; a
		/// verifier's position here is the signature index used by eaa, dwo, ead and the events.
		/// </summary>
		protected System.Collections.ArrayList fby;
		/// <summary>
		/// Document that detached data is loaded into when the data type is XML; references
		/// matching the detached prefix are resolved against it.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument j;
		/// <summary>
		/// Data file name; per the checks in U, at most one of it and N may be set.
		/// </summary>
		protected string fbz;
		protected System.IO.Stream N;
		/// <summary>
		/// Raw detached data bytes; base64 input is decoded here by J.
		/// </summary>
		protected byte[] fca;
		/// <summary>
		/// Data type string as set by IT or Ie ("XML", "Data", "Base64"), compared
		/// case-insensitively.
		/// </summary>
		protected string fcb;
		/// <summary>
		/// DetachedResourceURI prefix; when set, only reference URIs starting with it are resolved
		/// against the detached data, with the prefix stripped first.
		/// </summary>
		protected string fcc;
		/// <summary>
		/// InsertBeforeXMLElement setting; in this class it is only stored and read back through km
		/// and z.
		/// </summary>
		protected string fcd;

		#region Internal members

		/// <summary>
		/// Reference-resolution callback (attached by Lq). It finds the signature's position in fby
		/// (a signer gets -1) and the reference's position in that signature's list, then picks the
		/// Nth dwo entry whose VX() equals that signature index. Example: signature 1, reference 2,
		/// dwo VX values [0,1,1,0,1]; matches at 1 and 2 count the reference index down to 0, so
		/// entry 4 is chosen. An unknown reference leaves the counter at -1, it never reaches 0,
		/// and the method returns without resolving.
		/// </summary>
		protected void M(object sender, string uri, SBXMLSec.TElXMLReference reference)
		{
			SBXMLSec.TElXMLReferenceList references;
			int signatureIndex;
			int last;
			int index;
			if (sender is SBXMLSig.TElXMLSigner)
			{
				references = (sender as SBXMLSig.TElXMLSigner).References;
				signatureIndex = -1;
			}
			else
			{
				references = ((SBXMLSig.TElXMLVerifier)sender).References;
				signatureIndex = -1;
				last = fby.Count - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (fby[index] == sender)
						{
							signatureIndex = index;
							break;
						}
						index++;
					}
					while (index != last);
				}
			}
			// Position of this reference within the signature's own reference list; it becomes the
			// countdown used in the dwo search below.
			int referenceIndex = -1;
			last = references.Count - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (references[index] == reference)
					{
						referenceIndex = index;
						break;
					}
					index++;
				}
				while (index != last);
			}
			int targetIndex = -1;
			last = dwo.get_Count() - 1;
			index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (dwo.Lc(index).VX() == signatureIndex)
					{
						if (referenceIndex == 0)
						{
							targetIndex = index;
							break;
						}
						referenceIndex--;
					}
					index++;
				}
				while (index != last);
			}
			// No matching dwo entry means the reference is left to the verifier.
			if (targetIndex < 0 || targetIndex >= dwo.get_Count()) return;
			LI(targetIndex, uri);
			// Bounds are checked again after the ResolveReference event, since the handler runs
			// between the two checks.
			if (targetIndex >= dwo.get_Count()) return;
			QGK target = dwo.Lc(targetIndex);
			// One branch resolves to an element of the main document through QGH.a; the other
			// supplies raw bytes held by the entry.
			if (!zE.l(target.Vl()))
			{
				SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, target.Vl(), dwm);
				if (signatureIndex < 0 && element == null) zE.R(39845896, "XML element not found: " + target.Vl());
				reference.URINode = element;
				// Only for signatures not coming from fby (index -1): the element is given the
				// entry's Vp() value as its ID attribute, using the configured name and namespace.
				if (signatureIndex < 0 && !zE.l(target.Vp()) && zE.l(QGH.o(element, B, fbx))) QGH.R(element, target.Vp(), B, fbx);
			}
			else
			{
				byte[] data = target.VS();
				int length;
				if (data != null) length = data.Length; else
				{
					length = 0;
				}
				// Bytes are copied, so later changes to the entry do not affect the reference;
				// with no bytes, only a set EmptyURIData flag is carried over.
				if (length > 0) reference.URIData = SBBufferUtils.__Global.CloneArray(target.VS()); else if (target.T.EmptyURIData) reference.EmptyURIData = target.T.EmptyURIData;
			}
		}

		/// <summary>
		/// Event forwarders: each does nothing while dxj is null and otherwise raises the matching
		/// event on dxj as QcG.
		/// </summary>
		protected virtual void II(bool[] cancel)
		{
			if (dxj != null) ((object)dxj as QcG).FireDocumentLoaded(cancel);
		}

		protected virtual void LI(int index, string uri)
		{
			if (dxj != null) ((object)dxj as QcG).FireResolveReference(index, uri);
		}

		protected virtual void m(int index, string id, string uri, string refType, bool valid)
		{
			if (dxj != null) ((object)dxj as QcG).FireReferenceValidated(index, id, uri, refType, valid);
		}

		/// <summary>
		/// Raises DocumentLoaded; the cancel flag travels in a one-element bool array so the
		/// handler can set it, and it is read back afterwards.
		/// </summary>
		protected void O()
		{
			ke("DocumentLoaded", "");
			bool cancel = false;
			bool[] cancelRef = zE.GP(cancel);
			II(cancelRef);
			cancel = zE.GQ(cancelRef);
			if (cancel) zE.R(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Loads the main document into dwg. It is refused while a load is already in effect (dwh
		/// &gt; 0). Input must be exactly one of file name dxl or stream dxm, with the byte buffer
		/// dxn used only when both are absent; a named file must exist, and output file and output
		/// stream may not both be set.
		/// </summary>
		protected void Y()
		{
			Qcw self = this;
			if (dwh > 0) zE.R(1048579, "Invalid component state");
			bool noInput;
			if (zE.l(dxl) && dxm == null)
			{
				byte[] inputData = dxn;
				int length;
				if (inputData != null) length = inputData.Length; else
				{
					length = 0;
				}
				noInput = length == 0;
			}
			else noInput = false;
			if (noInput) zE.R(1048578, "Neither input filename nor an input stream have been provided");
			if (!zE.l(dxl) && dxm != null) zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!zE.l(dxl) && !System.IO.File.Exists(dxl)) zE.R(39845889, "The input file does not exist");
			if (!zE.l(dxo) && dxp != null) zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			try
			{
				self.l(0, dxk + ".BeforeOpenDocument.XMLDocument", dwg);
				if (!zE.l(dxl)) dwg.LoadFromFile(dxl, dwi, dwk); else
				{
					System.IO.Stream stream;
					// A stream built over dxn belongs to this method and is released in finally;
					// the caller's dxm is left open.
					if (dxm == null) stream = sbx220w.Qys.U(dxn); else stream = dxm;
					try
					{
						dwg.LoadFromStream(stream, dwi, dwk);
					}
					finally
					{
						if (stream != dxm)
						{
							object obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream)obj;
						}
					}
				}
				self.l(0, dxk + ".AfterLoadDocument.XMLDocument", dwg);
				if (dwl) QGH.Gu(dwg);
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Saves dwg to the output file dxo, else to the caller's stream dxp, else to a temporary
		/// MemoryStream whose contents end up in dxq. Only that temporary stream is released here.
		/// </summary>
		protected void d()
		{
			Qcw self = this;
			if (dwh > 0) zE.R(1048579, "Invalid component state");
			if (!zE.l(dxo) && dxp != null) zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			try
			{
				dwg.WriteBOM = dwj;
				self.l(0, dxk + ".BeforeSaveDocument.XMLDocument", dwg);
				if (!zE.l(dxo)) dwg.SaveToFile(dxo, ((short)(0)), dwi); else
				{
					System.IO.Stream stream;
					if (dxp == null) stream = new System.IO.MemoryStream(); else stream = dxp;
					try
					{
						dwg.SaveToStream(stream, ((short)(0)), dwi);
						if (dxp == null) dxq = sbx220w.Qys.K(stream);
					}
					finally
					{
						if (stream != dxp)
						{
							object obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream)obj;
						}
					}
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Failed to save the file");
			}
		}

		/// <summary>
		/// Open step for every public operation. Only the outermost call (dwh == 0) loads the
		/// document, enumerates signatures, raises DocumentLoaded and, when dzt is set and at least
		/// one signature exists, verifies all of them without detached data. Nested calls only
		/// raise the counter, e.g. 0→1 loads, 1→2 reuses the loaded state.
		/// </summary>
		protected void x()
		{
			Qcw self = this;
			if (dwh == 0)
			{
				self.Y();
				try
				{
					self.b();
					self.O();
					if (dzt && fby.Count > 0) self.Iv(false);
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					sbx220w.Qys.H(ex, "Failed to load the file");
				}
			}
			dwh++;
		}

		/// <summary>
		/// Close step paired with x. Only the call that brings dwh back to zero may save, and only
		/// when asked; the counter is clamped so it never stays negative.
		/// </summary>
		protected void IB(bool save)
		{
			Qcw self = this;
			dwh--;
			if (dwh == 0 && save) self.d();
			if (dwh < 0) dwh = 0;
		}

		/// <summary>
		/// Virtual so derived classes can attach more handlers to each new verifier before it
		/// loads.
		/// </summary>
		protected virtual void Lq(SBXMLSig.TElXMLVerifier verifier) => verifier.OnResolveReference += M;

		/// <summary>
		/// Releases every verifier together with its XAdES processor. The processor is detached
		/// from its verifier before either is released, and each slot is nulled before the list is
		/// cleared.
		/// </summary>
		protected void C()
		{
			int last = fby.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBXMLSig.TElXMLVerifier verifier = fby[index] as SBXMLSig.TElXMLVerifier;
					SBXMLAdESIntf.TElXAdESProcessor processor = verifier.XAdESProcessor;
					verifier.XAdESProcessor = null;
					fby[index] = null;
					{ object obj = processor; zE.J(ref obj); processor = (SBXMLAdESIntf.TElXAdESProcessor)obj; }
					{ object obj = verifier; zE.J(ref obj); verifier = (SBXMLSig.TElXMLVerifier)obj; }
					index++;
				}
				while (index != last);
			}
			fby.Clear();
		}

		/// <summary>
		/// Adds one signature element. The verifier goes into fby before Load, so its index is
		/// fixed and M can locate it by position. A failed Load is reported through Qys.H.
		/// </summary>
		protected void IN(SBXMLCore.TElXMLDOMElement element)
		{
			Qcw self = this;
			SBXMLSig.TElXMLVerifier verifier = new SBXMLSig.TElXMLVerifier(null);
			int signatureIndex = fby.Add(verifier);
			try
			{
				Lq(verifier);
				verifier.Load(element);
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Failed to load signature data");
			}
			// If building the result object fails, it is released and the exception rethrown, so
			// eaa only receives completed entries.
			Qcy info = new sbx220w.Qcn();
			try
			{
				info.Y(QGH.R(element, dwm));
				if (verifier != null)
				{
					self.ku(verifier, info);
					self.O(signatureIndex, verifier.References);
					info.fbw = verifier.Signature.Objects;
					info.Q = verifier.SignatureCompliance;
					info.S = 0;
					// SignatureType bits are tested in order. Example: type 3 has bit 2 set, so S
					// becomes 2; type 1 gives 1; a type with neither bit gives 4.
					if ((2 & verifier.SignatureType) > 0) info.S = 2; else if ((1 & verifier.SignatureType) > 0) info.S = 1; else info.S = 4;
				}
				SBXMLAdESIntf.TElXAdESVerifier xades = verifier.XAdESProcessor;
				if (xades != null)
				{
					self.Y(xades);
					self.ky(xades, info);
					self.K(xades);
					self.kj(signatureIndex, xades);
					self.kr(xades, info);
				}
			}
			catch (System.Exception)
			{
				object obj = info;
				zE.J(ref obj);
				info = (sbx220w.Qcy)obj;
				throw;
			}
			eaa.i(info);
		}

		/// <summary>
		/// Rebuilds all per-signature state from the current dwg. Every collection is emptied and
		/// eac reset to eab, the base class state and then the verifiers are released, and IN is
		/// called for each element node of the signature node set. Non-element nodes are skipped.
		/// </summary>
		protected void b()
		{
			Qcw self = this;
			dyh.Clear();
			dyi.Clear();
			dyj.Clear();
			eaa.Clear();
			eac = eab;
			ead.Clear();
			((sbx220w.xn)self).C();
			self.C();
			SBXMLCore.TElXMLNodeSet nodes = QGH.Gl(dwg);
			try
			{
				if (nodes != null)
				{
					int last = nodes.Count - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							SBXMLCore.TElXMLDOMNode node = nodes[index];
							if (node is SBXMLCore.TElXMLDOMElement) self.IN(node as SBXMLCore.TElXMLDOMElement);
							index++;
						}
						while (index != last);
					}
				}
			}
			finally
			{
				object obj = nodes;
				zE.J(ref obj);
				nodes = (SBXMLCore.TElXMLNodeSet)obj;
			}
			// The overall flag starts cleared after enumeration; Iv sets it again when verifying.
			dzs = false;
			ke("SignaturesLoaded", "");
		}

		/// <summary>
		/// Refreshes the XAdES data of one signature without verifying it again. Index is
		/// range-checked against fby.
		/// </summary>
		protected void IX(int index)
		{
			Qcw self = this;
			if (index < 0 || index >= fby.Count) zE.f("Index out of bounds");
			SBXMLSig.TElXMLVerifier verifier = fby[index] as SBXMLSig.TElXMLVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xades = verifier.XAdESProcessor;
			if (xades != null)
			{
				Qcy info = self.Yd().n(index);
				self.ky(xades, info);
				self.K(xades);
				int stop = 0;
				// Walks ead from the end so RemoveAt does not shift entries not yet visited.
				// Example: count 3 visits 2, 1, 0, with stop moved to -1 as the loop end.
				int i = ead.get_Count() - 1;
				if (i >= stop)
				{
					stop--;
					do
					{
						if (ead.S(i).Bv() == index) ead.RemoveAt(i);
						i--;
					}
					while (i != stop);
				}
				self.kj(index, xades);
				self.kr(xades, info);
			}
		}

		/// <summary>
		/// Verifies the signature at index. eac is pointed at its result entry, which BT resets. A
		/// certificate is looked for first from an enabled XAdES processor, then from the first
		/// X509Data in KeyInfo. The ResolveReference, signature, reference and XAdES/chain checks
		/// follow, and results go into info's fields; o ends as 0 on success or a nonzero code set
		/// by whichever step failed.
		/// </summary>
		protected void U(int index, bool resolveData)
		{
			Qcw self = this;
			SBXMLSec.TElXMLKeyInfoHMACData hmacData = null;
			SBXMLSig.TElXMLVerifier verifier = fby[index] as SBXMLSig.TElXMLVerifier;
			SBXMLAdESIntf.TElXAdESVerifier xades = verifier.XAdESProcessor;
			eac = eaa.O(index);
			Qcy info = ((sbx220w.QcQ)eaa).n(index);
			info.BT();
			sbx220w.Qnc certInfo = null;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			SBX509.TElX509Certificate certificate = null;
			if (verifier.XAdESProcessor != null && verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier && verifier.XAdESProcessor.IsEnabled)
			{
				certificate = verifier.XAdESProcessor.GetSignerCertificate();
				if (certificate != null)
				{
					((sbx220w.xO)info).P = self.E(certificate);
					certInfo = dyh.d(((sbx220w.xO)info).P);
				}
			}
			int last = verifier.Signature.KeyInfo.Count - 1;
			int i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					if (verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						x509Data = verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
						break;
					}
					i++;
				}
				while (i != last);
			}
			// X509Data is consulted only when the XAdES processor yielded no known certificate. An
			// embedded certificate wins; otherwise the storage's first chain, or its first
			// certificate.
			if (x509Data != null && certInfo == null)
			{
				if (x509Data.Certificate != null) certificate = x509Data.Certificate;
				else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0)
				{
					if (x509Data.CertStorage.ChainCount > 0) certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)]; else certificate = x509Data.CertStorage[0];
				}
				// Certificates whose PublicKeyAlgorithm is in this listed set are used directly.
				// Any other case goes to a lookup in dye by issuer and serial number, or failing
				// that by subject key identifier, taken from the first X509Data entry.
				if (certificate != null && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))
				{
					((sbx220w.xO)info).P = self.E(certificate);
					certInfo = dyh.d(((sbx220w.xO)info).P);
				}
				else
				{
					SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup(null);
					try
					{
						if (x509Data.IssuerSerialCount > 0)
						{
							lookup.Criteria = 1025;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							((sbx220w.xr)self).R();
							int found = dye.FindFirst(lookup);
							certInfo = dxw.d(found);
						}
						else if (x509Data.SKICount > 0)
						{
							lookup.Criteria = 128;
							lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							lookup.Options = 3;
							((sbx220w.xr)self).R();
							int found = dye.FindFirst(lookup);
							certInfo = dxw.d(found);
						}
					}
					finally
					{
						object obj = lookup;
						zE.J(ref obj);
						lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
					}
				}
			}
			if (certInfo != null)
			{
				info.dwx = certInfo.lc();
				info.dwv = certInfo.lQ();
				info.j = certInfo.lG();
				info.dww = certInfo.lA();
			}
			bool proceed = true;
			bool validateChain = verifier.XAdESProcessor != null;
			bool[] proceedRef = zE.GP(proceed);
			bool[] validateChainRef = zE.GP(validateChain);
			if (certInfo != null) I(index, info.BG(), info.BU(), info.BP(), certInfo != null, proceedRef, validateChainRef); else
			{
				if (x509Data == null) I(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef); else if (x509Data.IssuerSerialCount > 0) I(index, x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef); else if (x509Data.SKICount > 0) I(index, "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedRef, validateChainRef); else I(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
			}
			proceed = zE.GQ(proceedRef);
			validateChain = zE.GQ(validateChainRef);
			if (!proceed)
			{
				// A handler refusal ends verification here: o is 3 when no certificate was found
				// and 1 when one was.
				if (certInfo == null) ((sbx220w.xO)info).o = 3; else ((sbx220w.xO)info).o = 1;
				dzs = false;
				return;
			}
			SBXMLSec.TElXMLReference reference;
			string refUri;
			string id;
			// With resolveData, a data source is required. j is loaded as XML when the data type
			// is XML; otherwise the raw bytes are read by J, and j is left empty.
			if (resolveData)
			{
				bool noData;
				if (zE.l(fbz) && N == null)
				{
					byte[] data = fca;
					int length;
					if (data != null) length = data.Length; else
					{
						length = 0;
					}
					noData = length == 0;
				}
				else noData = false;
				if (noData) zE.R(1048578, "Neither data filename nor a data stream have been provided");
				if (!zE.l(fbz) && N != null) zE.R(1048578, "Either data filename or data stream should be specified, but not both");
				if (!zE.l(fbz) && !System.IO.File.Exists(fbz)) zE.R(39845890, "Data file does not exist");
				if (self.l()) self.U(); else
				{
					{ object obj = j; zE.J(ref obj); j = (SBXMLCore.TElXMLDOMDocument)obj; }
					j = new SBXMLCore.TElXMLDOMDocument();
					if (!zE.l(fbz) || N != null) self.J();
				}
				last = verifier.References.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						reference = verifier.References[i];
						// A reference also counts as unresolved when the signature element sits
						// directly under the document, no prefix is configured and its URI is
						// empty.
						bool unresolved = !reference.IsURIResolved() || (verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && zE.l(fcc) && zE.l(reference.URI));
						if (unresolved && (zE.l(fcc) || SBStrUtils.__Global.StringStartsWith(reference.URI, fcc)))
						{
							// Prefix stripping, e.g. fcc "det/" and URI "det/a.xml" leave "a.xml".
							// Substring length is URI length minus prefix length.
							if (!zE.l(fcc)) refUri = SBStrUtils.__Global.StringSubstring(reference.URI, (fcc == null ? 0 : fcc.Length), (reference.URI == null ? 0 : reference.URI.Length) - (fcc == null ? 0 : fcc.Length)); else refUri = reference.URI;
							if (SBStrUtils.__Global.StringIsEmpty(refUri))
							{
								// An empty remainder refers to the whole detached data: the root
								// of j when it has one, otherwise a copy of the raw bytes.
								if (j.DocumentElement != null) reference.URINode = j.DocumentElement; else reference.URIData = SBBufferUtils.__Global.CloneArray(fca);
							}
							else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(refUri, out id))
							{
								// An ID is looked up with the configured attribute name and
								// namespace first, then with the default lookup, then with "*".
								reference.URINode = SBXMLUtils.__Global.FindElementById(j.DocumentElement, id, B, fbx);
								if (reference.URINode == null)
								{
									reference.URINode = SBXMLUtils.__Global.FindElementById(j.DocumentElement, id);
									if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(j.DocumentElement, id, "*");
								}
							}
						}
						i++;
					}
					while (i != last);
				}
			}
			last = verifier.References.Count - 1;
			i = 0;
			if (i <= last)
			{
				last++;
				do
				{
					reference = verifier.References[i];
					// References still unresolved, except those reserved for detached data when
					// resolveData is on, are matched against the main document in the same way; an
					// empty URI means its document element.
					if (!reference.IsURIResolved() && !(resolveData && !zE.l(fcc) && SBStrUtils.__Global.StringStartsWith(reference.URI, fcc)))
					{
						refUri = reference.URI;
						if (SBStrUtils.__Global.StringIsEmpty(refUri)) reference.URINode = dwg.DocumentElement; else if (SBXMLUtils.__Global.ExtractIdFromLocalURI(refUri, out id))
						{
							reference.URINode = SBXMLUtils.__Global.FindElementById(dwg.DocumentElement, id, B, fbx);
							if (reference.URINode == null)
							{
								reference.URINode = SBXMLUtils.__Global.FindElementById(dwg.DocumentElement, id);
								if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(dwg.DocumentElement, id, "*");
							}
						}
					}
					i++;
				}
				while (i != last);
			}
			// Bytes read from a file or stream are not kept; fca returns to the value the
			// constructor gives it, so the next call reads the source again.
			if (resolveData && (!zE.l(fbz) || N != null)) fca = zE.d();
			if (!proceed)
			{
				((sbx220w.xO)info).o = 1;
				return;
			}
			// For an HMAC signature method, key data built from a copy of dvm is attached only for
			// this validation and detached and released right after it.
			if (verifier.SignatureMethodType == 1)
			{
				hmacData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				hmacData.Key.Key = SBBufferUtils.__Global.CloneArray(dvm);
				verifier.KeyData = hmacData;
			}
			try
			{
				self.l(0, dxk + ".BeforeValidateSignature.XMLVerifier", verifier);
				bool valid = false;
				// The located certificate is tried alone in a temporary storage first; if that
				// fails or there is none, validation is retried against dye after xr.R. Any
				// exception gives o = 4, a plain failure 2.
				if (certificate != null)
				{
					SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					try
					{
						storage.Add(certificate, false);
						valid = verifier.ValidateSignature(storage);
					}
					finally
					{
						object obj = storage;
						zE.J(ref obj);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
					}
				}
				if (!valid)
				{
					((sbx220w.xr)self).R();
					valid = verifier.ValidateSignature(dye);
				}
				if (valid) ((sbx220w.xO)info).o = 0; else ((sbx220w.xO)info).o = 2;
			}
			catch (System.Exception)
			{
				((sbx220w.xO)info).o = 4;
			}
			if (verifier.SignatureMethodType == 1)
			{
				verifier.KeyData = null;
				{ object obj = hmacData; zE.J(ref obj); hmacData = (SBXMLSec.TElXMLKeyInfoHMACData)obj; }
			}
			// After validation the verifier's own signer certificate, when present, replaces what
			// was found earlier; without it P is -1 and the certificate text fields are cleared.
			if (verifier.SignerCertificate != null)
			{
				((sbx220w.xO)info).P = self.E(verifier.SignerCertificate);
				certInfo = dyh.d(((sbx220w.xO)info).P);
				info.dwx = certInfo.lc();
				info.dwv = certInfo.lQ();
				info.j = certInfo.lG();
				info.dww = certInfo.lA();
			}
			else
			{
				((sbx220w.xO)info).P = -1;
				info.dwx = "";
				info.dwv = "";
				info.j = sbx220w.zE.d();
				info.dww = sbx220w.zE.d();
			}
			if (((sbx220w.xO)info).o == 0)
			{
				self.l(0, dxk + ".BeforeValidateReference.XMLVerifier", verifier);
				// Each non-null reference takes the next dwo entry whose VX() equals this
				// signature's index, or -1 when none remains. Example: index 0, VX values [1,0,0]:
				// the first reference gets 1, the second gets 2. Every reference is validated and
				// reported even after one fails with o = 5.
				int referenceIndex = -1;
				last = verifier.References.Count - 1;
				i = 0;
				if (i <= last)
				{
					last++;
					do
					{
						if (verifier.References[i] != null)
						{
							referenceIndex++;
							while (true)
							{
								if (referenceIndex >= dwo.get_Count())
								{
									break;
								}
								if (dwo.Lc(referenceIndex).VX() == index)
								{
									break;
								}
								referenceIndex++;
							}
							if (referenceIndex >= dwo.get_Count()) referenceIndex = -1;
							bool valid;
							valid = verifier.ValidateReference(verifier.References[i]);
							this.m(referenceIndex, verifier.References[i].ID, verifier.References[i].URI, verifier.References[i].RefType, valid);
							if (!valid) ((sbx220w.xO)info).o = 5;
						}
						i++;
					}
					while (i != last);
				}
			}
			if (xades != null)
			{
				self.l(0, dxk + ".AfterPrepareVerifier.XAdESVerifier", xades);
				if (((sbx220w.xO)info).o == 0)
				{
					self.ky(xades, info);
					// For XAdES, info.M() triggers a preliminary U check without chain validation;
					// failing it counts as an invalid signature (2).
					if (info.M() && !self.U(xades, index, info, false, false)) ((sbx220w.xO)info).o = 2;
				}
			}
			else self.ky(xades, info);
			// The signature result event fires before XAdES and chain checks, with the outcome
			// reached so far.
			w(index, info.BG(), info.BU(), info.BP(), ((sbx220w.xO)info).o);
			if (((sbx220w.xO)info).o == 0)
			{
				// Chain validation is refused when the component name is exactly "XMLVerifier".
				if (validateChain && dxk == "XMLVerifier") zE.R(1048578, "Certificate chain validation is not supported");
				if (info.M())
				{
					self.l(0, dxk + ".BeforeVerifyXAdES.XMLVerifier", verifier);
					self.l(0, dxk + ".BeforeVerifyXAdES.XAdESVerifier", xades);
					((sbx220w.xr)self).V();
					// xr.V is paired with self.i in finally, so i runs even when the check throws.
					try
					{
						self.U(xades, index, info, validateChain, true);
					}
					finally
					{
						self.i();
					}
				}
				else if (validateChain)
				{
					((sbx220w.xr)self).V();
					SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					try
					{
						verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
						// Without XAdES, the chain is built from every certificate the signature's
						// KeyInfo carries.
						self.y(index, info, verifier.SignerCertificate, storage);
					}
					finally
					{
						object obj = storage;
						zE.J(ref obj);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
						self.i();
					}
				}
			}
			// A failed signature or a nonzero dwy clears the overall flag dzs set by Iv.
			if (((sbx220w.xO)info).o != 0 || info.dwy != 0) dzs = false;
		}

		/// <summary>
		/// Verifies every signature in fby order. dzs is set true first; U clears it for any
		/// signature that fails. A fresh certificate validator is registered with dzd, configured,
		/// and unregistered and released in finally, where eac is also reset to eab.
		/// </summary>
		protected void Iv(bool resolveData)
		{
			Qcw self = this;
			dzs = true;
			dvp = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				dzd.H(dvp);
				self.J(dvp);
				dvp.LookupCRLByNameIfDPNotPresent = true;
				int last = fby.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						self.U(index, resolveData);
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				eac = eab;
				dzd.U(dvp);
				{ object obj = dvp; zE.J(ref obj); dvp = (SBCertValidator.TElX509CertificateValidator)obj; }
			}
		}

		/// <summary>
		/// Loads detached data into j from fbz, else from the caller's stream N, else from a
		/// temporary stream over fca, which is the only stream released here.
		/// </summary>
		protected void U()
		{
			Qcw self = this;
			try
			{
				self.l(0, dxk + ".BeforeLoadDocument.DataDocument", j);
				if (!zE.l(fbz)) j.LoadFromFile(fbz, dwi, dwk); else
				{
					System.IO.Stream stream;
					if (N == null) stream = sbx220w.Qys.U(fca); else stream = N;
					try
					{
						j.LoadFromStream(stream, dwi, dwk);
					}
					finally
					{
						if (stream != N)
						{
							object obj = stream;
							zE.J(ref obj);
							stream = (System.IO.Stream)obj;
						}
					}
				}
				self.l(0, dxk + ".AfterLoadDocument.DataDocument", j);
				if (dwl) QGH.Gu(j);
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Failed to load data");
			}
		}

		/// <summary>
		/// Reads detached data as bytes. A file stream is opened and released here, while N is read
		/// but not released. When neither is set, fca keeps its bytes, and base64 decoding still
		/// applies to them when the data type is Base64.
		/// </summary>
		protected void J()
		{
			try
			{
				System.IO.Stream stream;
				if (!zE.l(fbz))
				{
					stream = sbx220w.Qys.V(fbz);
					try
					{
						fca = sbx220w.Qys.K(stream);
					}
					finally
					{
						object obj = stream;
						zE.J(ref obj);
						stream = (System.IO.Stream)obj;
					}
				}
				else if (N != null)
				{
					stream = N;
					fca = sbx220w.Qys.K(stream);
				}
				if (SBStrUtils.__Global.StringEquals(fcb, "base64", true)) fca = SBEncoding.__Global.Base64DecodeBinary(fca);
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// True for the XML data type in any letter case.
		/// </summary>
		protected bool l() => SBStrUtils.__Global.StringEquals(fcb, "xml", true);

		/// <summary>
		/// String setter used by the DataType setting. "xml" and "data" are kept as given in any
		/// case; every other value, including "base64", becomes "XML".
		/// </summary>
		protected void IT(string value)
		{
			if (SBStrUtils.__Global.StringEquals(value, "xml", true)) fcb = value; else if (SBStrUtils.__Global.StringEquals(value, "data", true)) fcb = value; else fcb = "XML";
		}

		/// <summary>
		/// Reads the compliance code of the current result entry eac and maps 1–4 to the EBICS
		/// names; 0 and any unlisted value give "XML-DSig".
		/// </summary>
		protected string p()
		{
			switch (((Qcy)eac).Q)
			{
				case 1: return "EBICS";
				case 2: return "EBICS_H3";
				case 3: return "EBICS_H4";
				case 4: return "EBICS_H5";
				case 0: return "XML-DSig";
				default: return "XML-DSig";
			}
		}

		/// <summary>
		/// Supplies the collection type for eaa, which YY later casts back to QcO.
		/// </summary>
		protected override sbx220w.xG IL() => new sbx220w.QcO();

		#endregion

		#region Public members
		
		/// <summary>
		/// Defaults: empty ID and prefix settings, no data source, XML data type and an empty data
		/// document.
		/// </summary>
		public Qcw(object owner, object context) : base(owner, context)
		{
			B = "";
			fbx = "";
			fby = new System.Collections.ArrayList();
			fbz = "";
			N = null;
			fca = zE.d();
			fcb = "XML";
			j = new SBXMLCore.TElXMLDOMDocument();
			fcc = "";
			fcd = "";
		}

		/// <summary>
		/// Releases verifiers before their list, then the data document, then base-class resources;
		/// both fields end as null.
		/// </summary>
		public override void Lu()
		{
			Qcw self = this;
			self.C();
			{ object obj = fby; zE.J(ref obj); fby = (System.Collections.ArrayList)obj; }
			fby = null;
			{ object obj = j; zE.J(ref obj); j = (SBXMLCore.TElXMLDOMDocument)obj; }
			j = null;
			base.Lu();
		}

		public string n()
		{
			return fbz;
		}

		public void Ih(string value)
		{
			fbz = value;
		}

		public System.IO.Stream E()
		{
			return N;
		}

		public void Is(System.IO.Stream value)
		{
			N = value;
		}

		public byte[] R()
		{
			return fca;
		}

		/// <summary>
		/// The value goes through zE.GT before being stored.
		/// </summary>
		public void Iw(byte[] value)
		{
			fca = zE.GT(value);
		}

		/// <summary>
		/// Maps the data type string to 1 for Data, 2 for Base64 and 0 for anything else; Ie maps
		/// back, with unknown numbers becoming XML.
		/// </summary>
		public int H()
		{
			if (SBStrUtils.__Global.StringEquals(fcb, "data", true)) return 1;
			else if (SBStrUtils.__Global.StringEquals(fcb, "base64", true)) return 2;
			else return 0;
		}

		public void Ie(int value)
		{
			if (value == 1) fcb = "Data";
			else if (value == 2) fcb = "Base64";
			else fcb = "XML";
		}

		public string YO()
		{
			return fcc;
		}

		public void IP(string value)
		{
			fcc = value;
		}

		/// <summary>
		/// Revalidates one signature. The x/IB pair wraps it, so an outermost call first loads and
		/// enumerates the document, and may verify all signatures when dzt is set. IB is passed
		/// false, so nothing is saved.
		/// </summary>
		[sbx220w.zf("Revalidate")]
		public void O(int index, bool resolveData)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			try
			{
				self.x();
				try
				{
					self.U(index, resolveData);
				}
				finally
				{
					eac = eab;
					self.IB(false);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
		}

		[sbx220w.zf("GetOuterXML")]
		public string IG(string location)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			string result = default(string);
			try
			{
				self.x();
				try
				{
					SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, location, dwm);
					if (element == null) sbx220w.zE.R(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
				}
				finally
				{
					self.IB(false);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
			return result;
		}

		[sbx220w.zf("GetInnerXML")]
		public string IA(string location)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			string result = default(string);
			try
			{
				self.x();
				try
				{
					SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, location, dwm);
					if (element == null) sbx220w.zE.R(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
				}
				finally
				{
					self.IB(false);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
			return result;
		}

		[sbx220w.zf("SetInnerXML")]
		public void Q(string location, string value)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			try
			{
				bool changed = false;
				self.x();
				try
				{
					SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, location, dwm);
					if (element == null) sbx220w.zE.R(1048580, "Invalid value");
					element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
					if (dwh > 1) self.b();
					changed = true;
				}
				finally
				{
					self.IB(changed);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
		}

		[sbx220w.zf("GetTextContent")]
		public string Im(string location)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			string result = default(string);
			try
			{
				self.x();
				try
				{
					SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, location, dwm);
					if (element == null) sbx220w.zE.R(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
				}
				finally
				{
					self.IB(false);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
			return result;
		}

		[sbx220w.zf("SetTextContent")]
		public void p(string location, string value)
		{
			Qcw self = this;
			dxq = sbx220w.zE.d();
			try
			{
				bool changed = false;
				self.x();
				try
				{
					SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, location, dwm);
					if (element == null) sbx220w.zE.R(1048580, "Invalid value");
					element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
					if (dwh > 1) self.b();
					changed = true;
				}
				finally
				{
					self.IB(changed);
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				sbx220w.Qys.H(ex, "Operation failed");
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public sbx220w.QcO Yd()
		{
			Qcw self = this;
			return self.YY();
		}

		public sbx220w.QcO YY()
		{
			return (sbx220w.QcO)eaa;
		}

		/// <summary>
		/// Settings getter: the five names map to this class's fields through Ly().LB; any other
		/// name goes to the base class.
		/// </summary>
		protected override string km(string name)
		{
			if (sbx220w.zE.K(name, "IDAttributeName")) return Ly().LB(B);
			else if (sbx220w.zE.K(name, "IDAttributeNamespaceURI")) return Ly().LB(fbx);
			else if (sbx220w.zE.K(name, "DetachedResourceURI")) return Ly().LB(fcc);
			else if (sbx220w.zE.K(name, "DataType")) return Ly().LB(fcb);
			else if (sbx220w.zE.K(name, "InsertBeforeXMLElement")) return Ly().LB(fcd);
			else return base.km(name);
		}

		/// <summary>
		/// Settings setter: values pass through Ly().R. DataType goes through IT so unknown values
		/// become XML; other names go to the base class.
		/// </summary>
		protected override void z(string name, string value)
		{
			Qcw self = this;
			if (sbx220w.zE.K(name, "IDAttributeName")) B = Ly().R(value);
			else if (sbx220w.zE.K(name, "IDAttributeNamespaceURI")) fbx = Ly().R(value);
			else if (sbx220w.zE.K(name, "DetachedResourceURI")) fcc = Ly().R(value);
			else if (sbx220w.zE.K(name, "DataType")) self.IT(Ly().R(value));
			else if (sbx220w.zE.K(name, "InsertBeforeXMLElement")) fcd = Ly().R(value);
			else base.z(name, value);
		}

		public override zp.GL Ly() => sbx220w.Qcw.rJ.S;
		
		/// <summary>
		/// Type descriptor for Qcw: a single static instance S, reported by Ly, whose kF creates
		/// new components.
		/// </summary>
		public class rJ : sbx220w.xn.Ga
		{
			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type Lr() => typeof(sbx220w.Qcw);
			
			static rJ() => S = new sbx220w.Qcw.rJ();

			public override object kF(object owner, object context) => new sbx220w.Qcw(owner, context);

			public override void Lz()
			{
				base.Lz();
			}

			public override void IF()
			{
				base.IF();
			}

			internal static readonly sbx220w.Qcw.rJ S;
		}

	#endregion
	}
}
