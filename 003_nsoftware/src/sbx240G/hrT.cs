/*
 * Loads an XML document, finds each signature element in it and verifies it, optionally resolving
 * detached references against a separate data source; it also reads or edits elements addressed by
 * a path. Public operations wrap their work in It and Y. The first open (evb at zero) checks
 * inputs, loads eva, rebuilds one TElXMLVerifier in fhh and one info record in ega per signature
 * (Is, T), fires DocumentLoaded and may verify all signatures; nested opens only raise evb, and
 * the last close saves through Ia when asked. Verification (i, then e for each index) finds the
 * signer certificate, fires events that can stop or cancel it, resolves references first in the
 * data document or data bytes and then in eva, validates the signature and its references, and
 * records status codes on the info record. T fills fhh and ega in the same order, so one index
 * selects a matching verifier and info pair.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace sbx240G {
	/// <summary>
	/// Loading, saving, event firing and most state (eva, evb, ega, edq and others) come from hhz;
	/// this class adds signature discovery, reference resolution, detached data handling and
	/// per-signature verification.
	/// </summary>
	public class hrT : hhz {
		/// <summary>
		/// Name of the ID attribute used when looking elements up by ID and when writing an ID onto
		/// a referenced element; read and written as the IDAttributeName setting.
		/// </summary>
		protected System.String fhg;
		/// <summary>
		/// Namespace URI that goes with the ID attribute name in fhg; read and written as the
		/// IDAttributeNamespaceURI setting.
		/// </summary>
		protected System.String C;
		/// <summary>
		/// One TElXMLVerifier per signature element, in the order T added them; an index here
		/// matches the info record at the same index in ega.
		/// </summary>
		protected System.Collections.ArrayList fhh;
		/// <summary>
		/// Data document that detached references resolve into; it is replaced before each data
		/// load, so it only holds the data from the last verification that loaded data.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument fhi;
		/// <summary>
		/// Data filename; a data filename and a data stream may not both be given.
		/// </summary>
		protected System.String fhj;
		/// <summary>
		/// Caller-supplied data stream; it is read here but never handed to YF.Y, unlike streams
		/// this class opens itself.
		/// </summary>
		protected System.IO.Stream fhk;
		/// <summary>
		/// Raw data bytes, either set through h or filled by Im; they are reset after a
		/// verification that read them from a file or stream.
		/// </summary>
		protected System.Byte[] fhl;
		/// <summary>
		/// Data type, compared without regard to case: "xml" loads the data as a document, anything
		/// else keeps it as bytes, and "base64" also decodes them.
		/// </summary>
		protected System.String fhm;
		/// <summary>
		/// Prefix that marks a reference URI as pointing into the detached data; when empty,
		/// references resolve against the data without prefix matching.
		/// </summary>
		protected System.String fhn;
		protected System.String fho;
		/// <summary>
		/// Returns all detached-data settings and loaded signatures to their start values and puts
		/// an empty data document in place.
		/// </summary>
		private void ResetState() {
			// The constructor sets fhi to null before calling this, so the first call skips
			// handing over an old document.
			if (fhi != null) {
				System.Object document = fhi;
				YF.Y(ref document);
				fhi = (SBXMLCore.TElXMLDOMDocument)document;
			}
			fhi = new SBXMLCore.TElXMLDOMDocument();
			fhk = null;
			// Releases every verifier in fhh, so fhh must already exist when this runs.
			Ix();
			fhg = "";
			C = "";
			fhn = "";
			fho = "";
			fhj = "";
			fhl = YF.X();
			fhm = "XML";
		}

		/// <summary>
		/// Handler for OnResolveReference (wired up in bb). It finds which reference is being
		/// resolved, lets the ResolveReference event adjust the matching item in evi, then points
		/// the reference at the element found by the item's path, or at its raw bytes.
		/// </summary>
		protected void e(System.Object sender, System.String uri, SBXMLSec.TElXMLReference reference) {
			SBXMLSec.TElXMLReferenceList references;
			System.String signatureId;
			System.Int32 last;
			System.Int32 index;
			if (sender is SBXMLSig.TElXMLSigner) {
				references = ((SBXMLSig.TElXMLSigner)sender).References;
				signatureId = "";
			} else {
				references = ((SBXMLSig.TElXMLVerifier)sender).References;
				signatureId = "";
				last = fhh.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						if (fhh[index] == sender) {
							signatureId = ega.B(index).sv();
							break;
						}
						index++;
					} while (index != last);
				}
			}
			bN();
			// Sets up context for the signature being processed before the event fires; the same
			// pair of calls appears before every per-signature event in this class.
			RD(signatureId, 0X020000);
			System.Int32 referenceIndex = -1;
			last = references.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					// References are matched by identity, not by content, so two equal references
					// in the list still map to their own index.
					if ((System.Object)references[index] == (System.Object)reference) {
						referenceIndex = index;
						break;
					}
					index++;
				} while (index != last);
			}
			// A reference that is not in the list, or has no matching item in evi, is left
			// untouched.
			if ((referenceIndex < 0 || referenceIndex >= evi.get_Count())) return;
			Rm(referenceIndex, uri);
			// The count is checked again because the ResolveReference handler may change evi.
			if (referenceIndex >= evi.get_Count()) return;
			hqL item;
			SBXMLCore.TElXMLDOMElement element;
			item = evi.bO(referenceIndex);
			if (!YF.f(item.EV())) {
				element = hrS.P(eva, item.EV(), evg);
				// A missing element is an error only when there is no signature ID (signing, or a
				// verifier not found in fhh); during verification an unknown path just leaves
				// URINode null.
				if (YF.f(signatureId) && element == null) YF.A(39845896, "XML element not found: " + item.EV());
				reference.URINode = element;
				// When signing, the item's ID value is written onto the element only if the
				// element has no value yet under the configured attribute name and namespace, so
				// an existing ID is never overwritten.
				if (YF.f(signatureId) && !YF.f(item.Em()) && YF.f(hrS.g(element, fhg, C))) {
					hrS.s(element, item.Em(), fhg, C);
				}
			} else {
				// An item without a path supplies data instead: a copy of its bytes when there are
				// any, otherwise the EmptyURIData flag when that flag is set.
				if ((item.Ea() != null ? ((System.Array)item.Ea()).Length : 0) > 0) reference.URIData = SBBufferUtils.__Global.CloneArray(item.Ea());
				else if (item.am_.EmptyURIData) reference.EmptyURIData = item.am_.EmptyURIData;
			}
		}

		/// <summary>
		/// Each of the three event raisers below does nothing when no event sink is attached in
		/// ecv.
		/// </summary>
		protected virtual void bE(System.Boolean[] cancel) {
			if (ecv != null) ((hrK)((System.Object)ecv)).FireDocumentLoaded(cancel);
		}

		protected virtual void Rm(System.Int32 index, System.String uri) {
			if (ecv != null) ((hrK)((System.Object)ecv)).FireResolveReference(index, uri);
		}

		protected virtual void w(System.Int32 index, System.String id, System.String uri, System.String refType, System.Boolean valid) {
			if (ecv != null) ((hrK)((System.Object)ecv)).FireReferenceValidated(index, id, uri, refType, valid);
		}

		/// <summary>
		/// Raises DocumentLoaded; the cancel flag travels through a one-element array so the
		/// handler can set it, and a set flag turns into error 1048582.
		/// </summary>
		protected void IC() {
			Rw("DocumentLoaded", "");
			System.Boolean cancel = false;
			System.Boolean[] cancelFlag = YF.Cf(cancel);
			bE(cancelFlag);
			cancel = YF.CC(cancelFlag);
			if (cancel) YF.A(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Loads the signed document into eva. Exactly one of filename, stream or byte buffer must
		/// be usable, and the output must not name both a file and a stream.
		/// </summary>
		protected void Iy() {
			// Loading is only allowed while no operation holds the document open.
			if (evb > 0) YF.A(1048579 ,"Invalid component state");
			if ((YF.f(ecx) && ecy == null && ((ecz != null ? ((System.Array)ecz).Length : 0) == 0))) YF.A(1048578, "Neither input filename nor an input stream have been provided");
			if ((!YF.f(ecx) && ecy != null)) YF.A(1048578, "Either input filename or input stream should be specified, but not both");
			if ((!YF.f(ecx) && !System.IO.File.Exists(ecx))) YF.A(39845889, "The input file does not exist");
			if ((!YF.f(eda) && edb != null)) YF.A(1048578, "Either output filename or output stream should be specified, but not both");
			try {
				// Calls d with a stage name built from ecw, before and after loading; the same
				// naming pattern is used for every stage in this class.
				d(0, ecw + ".BeforeOpenDocument.XMLDocument", eva);
				if (!YF.f(ecx)) eva.LoadFromFile(ecx, evc, eve); else {
					System.IO.Stream stream;
					// A byte buffer is wrapped in a new stream that is released afterwards; a
					// caller's stream in ecy is left as it is.
					if (ecy == null) stream = LE.B(ecz); else stream = ecy
					;
					try {
						eva.LoadFromStream(stream, evc, eve);
					} finally {
						if (stream != ecy) {
							System.Object disposable = stream;
							YF.Y(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				d(0, ecw + ".AfterLoadDocument.XMLDocument", eva);
				// Optional processing of the loaded document, switched on by evf.
				if (evf) hrS.xO(eva);
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Failed to load the file");
			}
		}

		/// <summary>
		/// Saves eva to the output file, the caller's stream, or a new memory stream whose bytes
		/// end up in edc.
		/// </summary>
		protected void Ia() {
			if (evb > 0) YF.A(1048579, "Invalid component state");
			if ((!YF.f(eda) && edb != null)) YF.A(1048578, "Either output filename or output stream should be specified, but not both");
			try {
				System.IO.Stream stream;
				// The BOM setting from evd must be applied before saving, since it controls how
				// the document is written.
				eva.WriteBOM = evd;
				d(0, ecw + ".BeforeSaveDocument.XMLDocument", eva);
				if (!YF.f(eda)) eva.SaveToFile(eda, (System.Int16)0, evc); else {
					if (edb == null) stream = new System.IO.MemoryStream(); else stream = edb
					;
					try {
						eva.SaveToStream(stream, (System.Int16)0, evc);
						// Only output written to the internal memory stream is copied into edc;
						// output to a caller's stream stays in that stream.
						if (edb == null) edc = LE.U(stream);
					} finally {
						if (stream != edb) {
							System.Object disposable = stream;
							YF.Y(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Failed to save the file");
			}
		}

		/// <summary>
		/// Opens the document for an operation. Only the outermost call loads the document and
		/// signatures, fires DocumentLoaded and, when eft is set and signatures exist, verifies all
		/// of them without data (i(false)); nested calls only count up evb.
		/// </summary>
		protected void It() {
			if (evb == 0) {
				Iy();
				try {
					Is();
					IC();
					if (eft && fhh.Count > 0) i(false);
				} catch (YL) {
					throw;
				} catch (System.Exception error) {
					LE.M(error, "Failed to load the file");
				}
			}
			// evb rises even when this call loaded nothing, so each It must be paired with exactly
			// one Y.
			evb++;
		}

		/// <summary>
		/// Closes one level opened by It; saving happens only when the last level closes and the
		/// caller reports a change. For example, with evb at 2, Y(true) only lowers it to 1 and
		/// nothing is saved.
		/// </summary>
		protected void Y(System.Boolean save) {
			evb--;
			if (evb == 0 && save) Ia();
			// Keeps the counter from going below zero when Y is called more often than It.
			if (evb < 0) evb = 0;
		}

		/// <summary>
		/// Virtual so derived classes can attach more handlers to each new verifier before it loads
		/// its signature.
		/// </summary>
		protected virtual void bb(SBXMLSig.TElXMLVerifier verifier) {
			verifier.OnResolveReference += e;
		}

		/// <summary>
		/// Releases every verifier. The XAdES processor is detached from its verifier first and
		/// then released on its own, and each slot is set to null before the list is cleared.
		/// </summary>
		protected void Ix() {
			System.Int32 last = fhh.Count - 1;
			System.Int32 index = 0;
			if (index <= last) {
				last++;
				do {
					SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fhh[index]);
					SBXMLAdESIntf.TElXAdESProcessor processor = verifier.XAdESProcessor;
					verifier.XAdESProcessor = null;
					fhh[index] = null;
					{
						System.Object disposable = processor;
						YF.Y(ref disposable);
						processor = (SBXMLAdESIntf.TElXAdESProcessor)disposable;
					}
					{
						System.Object disposable = verifier;
						YF.Y(ref disposable);
						verifier = (SBXMLSig.TElXMLVerifier)disposable;
					}
					index++;
				} while (index != last);
			}
			fhh.Clear();
		}

		/// <summary>
		/// Creates the verifier and the info record for one signature element. The verifier is
		/// added to fhh before loading, and the info record is added to ega afterwards, which keeps
		/// the two lists at matching indexes.
		/// </summary>
		protected void T(SBXMLCore.TElXMLDOMElement signatureElement) {
			SBXMLSig.TElXMLVerifier verifier;
			System.Int32 index;
			verifier = new SBXMLSig.TElXMLVerifier((System.ComponentModel.Component)null);
			index = fhh.Add(verifier);
			try {
				bb(verifier);
				verifier.Load(signatureElement);
			} catch (System.Exception error) {
				LE.M(error, "Failed to load signature data");
			}
			hrw info = new hrJ();
			// Looks through the verifiers in fhh for a counter-signature that refers to this
			// element, to record the ID of the signature it countersigns.
			info.d(FindCounterSignatureParentId(signatureElement));
			((FF)info).Y = this;
			ega.e(info);
			info.c(hrS.P(signatureElement, evg));
			if (verifier != null) {
				B(verifier, (hhV)info);
				f(info, verifier.References);
				info.fhf = verifier.Signature.Objects;
				info.C = verifier.SignatureCompliance;
				info.Y = 0;
				// The type bits are checked in order, so the bit with value 2 wins. For example,
				// SignatureType 3 gives Y = 2, type 1 gives 1, and a value with neither bit set
				// gives 4.
				if ((2 & verifier.SignatureType) > 0) info.Y = 2; else {
					if ((1 & verifier.SignatureType) > 0) info.Y = 1; else info.Y = 4;
				}
			}
			// Only signatures that have a XAdES processor get the XAdES-specific details copied
			// onto their info record.
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(verifier.XAdESProcessor);
			if (xadesVerifier != null) {
				r(xadesVerifier);
				f(xadesVerifier, (hhV)info);
				d(xadesVerifier, info);
				L(index, xadesVerifier);
				v(xadesVerifier, info);
			}
		}

		/// <summary>
		/// Rebuilds everything derived from signatures. It clears the certificate and signature
		/// collections and the verifiers, then runs T for each signature element found in eva, in
		/// the order the node set returns them.
		/// </summary>
		protected void Is() {
			bN();
			edt.Clear();
			edw.Clear();
			edz.Clear();
			ega.Clear();
			ege = egd;
			egf.Clear();
			Ix();
			SBXMLCore.TElXMLNodeSet signatureNodes = hrS.xY(eva);
			try {
				if (signatureNodes != null) {
					System.Int32 last = signatureNodes.Count - 1;
					System.Int32 index = 0;
					if (index <= last) {
						last++;
						do {
							SBXMLCore.TElXMLDOMNode node = signatureNodes[index];
							// Nodes that are not elements are skipped, so the number of verifiers
							// can be lower than the number of nodes.
							if (node is SBXMLCore.TElXMLDOMElement) T((SBXMLCore.TElXMLDOMElement)(node));
							index++;
						} while (index != last);
					}
				}
			} finally {
				System.Object disposable = signatureNodes;
				YF.Y(ref disposable);
				signatureNodes = (SBXMLCore.TElXMLNodeSet)disposable;
			}
			// Clears the overall verification result, because the signatures just loaded have not
			// been verified yet; only i sets it to true again.
			efs = false;
			Rw("SignaturesLoaded", "");
		}

		/// <summary>
		/// Refreshes the XAdES details of one signature by replacing its entries in egf with newly
		/// collected ones.
		/// </summary>
		protected void Q(System.Int32 index) {
			if (index < 0 || index >= fhh.Count) YF.Q("Index out of bounds");
			SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fhh[index]);
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(verifier.XAdESProcessor);
			if (xadesVerifier != null) {
				hrw info = EO().i(index);
				f(xadesVerifier, (hhV)info);
				d(xadesVerifier, info);
				System.String signatureId = info.sv();
				System.Int32 first = 0;
				System.Int32 current = egf.get_Count() - 1;
				if (current >= first) {
					// Walks egf from the end toward index 0, so that RemoveAt does not shift
					// entries that have not been checked yet.
					first--;
					do {
						if (SBStrUtils.__Global.StringEquals(egf.f(current).ke(), signatureId)) egf.RemoveAt(current);
						current--;
					} while (current != first);
				}
				L(index, xadesVerifier);
				v(xadesVerifier, info);
			}
		}

		/// <summary>
		/// Verifies the signature at index and records the result codes in its info record (egn: 0
		/// valid, 1 or 3 stopped by the handler, 2 invalid, 4 error, 5 a bad reference). When
		/// loadData is true, the detached data is loaded first and references resolve into it.
		/// </summary>
		protected void e(System.Int32 index, System.Boolean loadData) {
			SBXMLSec.TElXMLKeyInfoHMACData hmacKeyData = null;
			SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fhh[index]);
			SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(verifier.XAdESProcessor);
			hrw info = ((hrI)((System.Object)ega)).d(index);
			// Marks this signature as the current one until i or a public operation sets ege back
			// to egd.
			ege = info;
			info.sx();
			bN();
			RD(info.sv(), 0X020000);
			hdI certInfo = null;
			SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
			SBX509.TElX509Certificate certificate = null;
			// The signer certificate named by an enabled XAdES verifier takes priority; the
			// KeyInfo X509 data is only used when no certificate info was found this way.
			if (verifier.XAdESProcessor != null && (verifier.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier) && verifier.XAdESProcessor.IsEnabled) {
				certificate = verifier.XAdESProcessor.GetSignerCertificate();
				if (certificate != null) {
					info.egk = h(certificate);
					certInfo = edt.B(info.egk);
				}
			}
			System.Int32 last = verifier.Signature.KeyInfo.Count - 1;
			System.Int32 position = 0;
			if (position <= last) {
				last++;
				do {
					if (verifier.Signature.KeyInfo[position] is SBXMLSec.TElXMLKeyInfoX509Data) {
						x509Data = (SBXMLSec.TElXMLKeyInfoX509Data)(verifier.Signature.KeyInfo[position]);
						break;
					}
					position++;
				} while (position != last);
			}
			SBCustomCertStorage.TElCertificateLookup lookup;
			System.Int32 certIndex;
			System.Object disposable;
			if (x509Data != null && certInfo == null) {
				if (x509Data.Certificate != null) certificate = x509Data.Certificate; else {
					if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0) {
						// When the storage holds chains, the certificate at the index returned for
						// chain 0 is used; otherwise the first stored certificate is used.
						if (x509Data.CertStorage.ChainCount > 0) certificate = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)]; else certificate = x509Data.CertStorage[0];
					}
				}
				// A certificate taken from KeyInfo is registered directly only for the listed
				// public key algorithm codes; for any other code, the certificate is searched for
				// in edq using the X509 data.
				if ((certificate != null && (certificate.PublicKeyAlgorithm == 0 || certificate.PublicKeyAlgorithm == 12 || certificate.PublicKeyAlgorithm == 11 || certificate.PublicKeyAlgorithm == 4 || certificate.PublicKeyAlgorithm == 23 || certificate.PublicKeyAlgorithm == 25 || certificate.PublicKeyAlgorithm == 24 || certificate.PublicKeyAlgorithm == 26 || certificate.PublicKeyAlgorithm == 21))) {
					info.egk = h(certificate);
					certInfo = edt.B(info.egk);
				} else {
					lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
					try {
						// Issuer and serial number take priority over the subject key identifier;
						// only the first entry of either is used. If neither exists, certInfo
						// stays null.
						if (x509Data.IssuerSerialCount > 0) {
							lookup.Criteria = 0X0401;
							lookup.IssuerRDN.Assign(x509Data[0]);
							lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
							lookup.Options = 3;
							// j is called before every search or validation that uses edq.
							j();
							certIndex = edq.FindFirst(lookup);
							certInfo = edi.B(certIndex);
						} else {
							if (x509Data.SKICount > 0) {
								lookup.Criteria = 0X0080;
								lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
								lookup.Options = 3;
								j();
								certIndex = edq.FindFirst(lookup);
								certInfo = edi.B(certIndex);
							}
						}
					} finally {
						disposable = lookup;
						YF.Y(ref disposable);
						lookup = (SBCustomCertStorage.TElCertificateLookup)disposable;
					}
				}
			}
			if (certInfo != null) {
				info.J = certInfo.XV();
				((FF)info).N = certInfo.XQ();
				((FF)info).e = certInfo.XC();
				info.egl = certInfo.XA();
			}
			System.Boolean proceed;
			System.Boolean validateChain;
			proceed = true;
			// Chain validation is proposed only for signatures that have a XAdES processor; the
			// handler can change this through the flag array.
			validateChain = verifier.XAdESProcessor != null;
			System.Boolean[] proceedFlag = YF.Cf(proceed);
			System.Boolean[] validateChainFlag = YF.Cf(validateChain);
			// The event receives the most specific signer details available: certificate info when
			// found, else issuer and serial, else the SKI, else empty values.
			if (certInfo != null) K(index, info.sv(), info.sL(), info.sq(), info.su(), (certInfo != null), proceedFlag, validateChainFlag); else {
				if (x509Data == null) K(index, info.sv(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag); else {
					if (x509Data.IssuerSerialCount > 0) K(index, info.sv(), x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag); else {
						if (x509Data.SKICount > 0) K(index, info.sv(), "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedFlag, validateChainFlag); else K(index, info.sv(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedFlag, validateChainFlag);
					}
				}
			}
			proceed = YF.CC(proceedFlag);
			validateChain = YF.CC(validateChainFlag);
			if (!proceed) {
				// A signature the handler refuses is marked 1 when its certificate was known, or 3
				// when it was not, and it also makes the overall result false.
				if (certInfo == null) info.egn = 3; else info.egn = 1;
				efs = false;
				return;
			}
			SBXMLSec.TElXMLReference reference;
			System.String uri;
			System.String id;
			if (loadData) {
				if ((YF.f(fhj) && fhk == null && ((fhl != null ? ((System.Array)fhl).Length : 0) == 0))) YF.A(1048578, "Neither data filename nor a data stream have been provided");
				if ((!YF.f(fhj) && fhk != null)) YF.A(1048578, "Either data filename or data stream should be specified, but not both");
				if ((!YF.f(fhj) && !System.IO.File.Exists(fhj))) YF.A(39845890, "Data file does not exist");
				// XML data is parsed into the data document. Other data types get a fresh empty
				// data document and, when a file or stream was given, raw bytes read by Im.
				if (IJ()) IV();
				else {
					disposable = fhi;
					YF.Y(ref disposable);
					fhi = (SBXMLCore.TElXMLDOMDocument)disposable;
					fhi = new SBXMLCore.TElXMLDOMDocument();
					if (!YF.f(fhj) || fhk != null) {
						Im();
					}
				}
				last = verifier.References.Count - 1;
				position = 0;
				if (position <= last) {
					last++;
					do {
						reference = verifier.References[position];
						// A reference is (re)pointed at the data when it is still unresolved, or
						// when it has an empty URI, no prefix is configured, and the signature
						// element sits directly under its document node.
						if (!reference.IsURIResolved() || (verifier.Signature.XMLElement.ParentNode is SBXMLCore.TElXMLDOMDocument && YF.f(fhn) && YF.f(reference.URI))) {
							if (YF.f(fhn) || SBStrUtils.__Global.StringStartsWith(reference.URI, fhn)) {
								// The configured prefix is removed before resolving. For example,
								// with prefix "ext:" the URI "ext:#d1" becomes "#d1", and a bare
								// "ext:" becomes empty.
								if (YF.f(fhn)) uri = reference.URI; else uri = SBStrUtils.__Global.StringSubstring(reference.URI, 0 + (fhn != null ? fhn.Length : 0), (reference.URI != null ? reference.URI.Length : 0) - (fhn != null ? fhn.Length : 0));
								if (SBStrUtils.__Global.StringIsEmpty(uri)) {
									// An empty URI selects the whole data document, or a copy of
									// the raw bytes when the data document has no root element
									// (non-XML data).
									if (fhi.DocumentElement != null) reference.URINode = fhi.DocumentElement; else reference.URIData = SBBufferUtils.__Global.CloneArray(fhl);
								} else {
									if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id)) {
										// ID lookup tries three times: with the configured
										// attribute name and namespace, then without them, then
										// with "*" as the name.
										reference.URINode = SBXMLUtils.__Global.FindElementById(fhi.DocumentElement, id, fhg, C);
										if (reference.URINode == null) {
											reference.URINode = SBXMLUtils.__Global.FindElementById(fhi.DocumentElement, id);
											if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(fhi.DocumentElement, id, "*");
										}
									}
								}
							}
						}
						position++;
					} while (position != last);
				}
			}
			// References that are still unresolved are resolved against the signed document
			// itself. The same lookup order is used, but URIs carrying the detached prefix are
			// skipped when data was loaded.
			last = verifier.References.Count - 1;
			position = 0;
			if (position <= last) {
				last++;
				do {
					reference = verifier.References[position];
					if (!reference.IsURIResolved()) {
						if (!((loadData && !YF.f(fhn)) && SBStrUtils.__Global.StringStartsWith(reference.URI, fhn))) {
							uri = reference.URI;
							if (SBStrUtils.__Global.StringIsEmpty(uri)) reference.URINode = eva.DocumentElement; else {
								if (SBXMLUtils.__Global.ExtractIdFromLocalURI(uri, out id)) {
									reference.URINode = SBXMLUtils.__Global.FindElementById(eva.DocumentElement, id, fhg, C);
									if (reference.URINode == null) {
										reference.URINode = SBXMLUtils.__Global.FindElementById(eva.DocumentElement, id);
										if (reference.URINode == null) reference.URINode = SBXMLUtils.__Global.FindElementById(eva.DocumentElement, id, "*");
									}
								}
							}
						}
					}
					position++;
				} while (position != last);
			}
			// Bytes that were read from a data file or stream are not kept after resolution; bytes
			// the caller set directly in fhl remain.
			if ((loadData && (!YF.f(fhj) || fhk != null))) fhl = YF.X();
			if (!proceed) {
				info.egn = 1;
				return;
			}
			// For method type 1, an HMAC key data object built from a copy of euc is assigned for
			// this validation and removed again after it.
			if (verifier.SignatureMethodType == 1) {
				hmacKeyData = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				hmacKeyData.Key.Key = SBBufferUtils.__Global.CloneArray(euc);
				verifier.KeyData = hmacKeyData;
			}
			System.Boolean valid;
			SBCustomCertStorage.TElMemoryCertStorage storage;
			try {
				d(0, ecw + ".BeforeValidateSignature.XMLVerifier", verifier);
				valid = false;
				// A known certificate is tried first in a temporary store that holds only that
				// certificate; if this fails, or no certificate is known, validation is repeated
				// against edq.
				if (certificate != null) {
					storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
					try {
						storage.Add(certificate, false);
						valid = verifier.ValidateSignature((SBCustomCertStorage.TElCustomCertStorage)storage);
					} finally {
						disposable = storage;
						YF.Y(ref disposable);
						storage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
					}
				}
				if (!valid) {
					j();
					valid = verifier.ValidateSignature((SBCustomCertStorage.TElCustomCertStorage)edq);
				}
				if (valid) info.egn = 0; else info.egn = 2;
			} catch (System.Exception) {
				info.egn = 4;
			}
			if (verifier.SignatureMethodType == 1) {
				verifier.KeyData = null;
				disposable = hmacKeyData;
				YF.Y(ref disposable);
				hmacKeyData = (SBXMLSec.TElXMLKeyInfoHMACData)disposable;
			}
			// The certificate the verifier actually used replaces the earlier signer guess;
			// without one, the certificate fields are reset (egk becomes -1).
			if (verifier.SignerCertificate != null) {
				info.egk = h(verifier.SignerCertificate);
				certInfo = edt.B(info.egk);
				info.J = certInfo.XV();
				((FF)info).N = certInfo.XQ();
				((FF)info).e = certInfo.XC();
				info.egl = certInfo.XA();
			} else {
				info.egk = -1;
				info.J = "";
				((FF)info).N = "";
				((FF)info).e = YF.X();
				info.egl = YF.X();
			}
			if (info.egn == 0) {
				d(0, ecw + ".BeforeValidateReference.XMLVerifier", verifier);
				last = verifier.References.Count - 1;
				position = 0;
				if (position <= last) {
					last++;
					do {
						if (verifier.References[position] != null) {
							System.Int32 referenceIndex;
							referenceIndex = position;
							// References without a matching entry in info.etz are reported to the
							// event with index -1, and no result is stored for them.
							if (referenceIndex >= info.etz.get_Count()) referenceIndex = -1;
							bN();
							RD(info.sv(), 0X020000);
							valid = verifier.ValidateReference(verifier.References[position]);
							// A single failing reference turns an otherwise valid signature into
							// status 5, but the remaining references are still checked and
							// reported.
							if (!valid) info.egn = 5;
							if (referenceIndex >= 0) info.etz.bO(referenceIndex).CR(valid);
							w(referenceIndex, verifier.References[position].ID, verifier.References[position].URI, verifier.References[position].RefType, valid);
						}
						position++;
					} while (position != last);
				}
			}
			if (xadesVerifier != null) {
				d(0, ecw + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
				if (info.egn == 0) {
					f(xadesVerifier, (hhV)info);
					// For a XAdES signature, when FL.Y accepts info.N and a check without chain
					// validation fails, bit 0x10 is set in info.ego.
					if (FL.Y(info.N) && !c(xadesVerifier, index, info, false, false)) info.ego = info.ego | 0X10;
				}
			} else f(xadesVerifier, (hhV)info);
			bN();
			RD(info.sv(), 0X020000);
			System.Boolean[] cancelFlag = YF.Cf(false);
			b(index, info.sv(), info.sL(), info.sq(), info.su(), info.egn, cancelFlag);
			// If the handler sets the cancel flag, FL.f is called.
			if (YF.CC(cancelFlag)) FL.f();
			bN();
			RD(info.sv(), 0X020000);
			if (info.egn == 0) {
				// Chain validation is rejected when ecw is exactly "XMLVerifier".
				if (validateChain && ecw == "XMLVerifier") YF.A(1048578, "Certificate chain validation is not supported");
				if (FL.Y(info.N)) {
					d(0, ecw + ".BeforeVerifyXAdES.XMLVerifier", verifier);
					d(0, ecw + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
					// L and d bracket the chain work and are paired in try/finally, so d runs even
					// when the checks throw.
					L();
					try {
						c(xadesVerifier, index, info, validateChain, true);
					} finally {
						d();
					}
				} else {
					if (validateChain) {
						L();
						storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
						try {
							// Without XAdES, the chain is built only from the certificates
							// embedded in KeyInfo, which are collected into a temporary store.
							verifier.Signature.KeyInfo.ExtractAllCertificates(storage);
							i(index, (hhV)info, verifier.SignerCertificate, (SBCustomCertStorage.TElCustomCertStorage)storage);
						} finally {
							disposable = storage;
							YF.Y(ref disposable);
							storage = (SBCustomCertStorage.TElMemoryCertStorage)disposable;
							d();
						}
					}
				}
			}
			// The overall result stays true only while every signature is valid and its secondary
			// status is 0.
			if (info.egn != 0 || info.s != 0) efs = false;
		}

		/// <summary>
		/// Verifies every signature in order. efs starts as true and each failing or refused
		/// signature clears it, so efs stays true only when all of them pass; with no signatures it
		/// stays true.
		/// </summary>
		protected void i(System.Boolean loadData) {
			System.Int32 last;
			System.Int32 index;
			efs = true;
			// A new certificate validator is created for each run. It is registered with efd and
			// configured by S, then unregistered and released in the finally block even when a
			// verification throws.
			euf = new SBCertValidator.TElX509CertificateValidator();
			try {
				efd.M(euf);
				S(euf);
				euf.LookupCRLByNameIfDPNotPresent = true;
				last = fhh.Count - 1;
				index = 0;
				if (index <= last) {
					last++;
					do {
						e(index, loadData);
						index++;
					} while (index != last);
				}
			} finally {
				ege = egd;
				efd.k(euf);
				{
					System.Object disposable = euf;
					YF.Y(ref disposable);
					euf = (SBCertValidator.TElX509CertificateValidator)disposable;
				}
				bN();
			}
		}

		/// <summary>
		/// Loads the data document from the data file, the caller's data stream, or a stream
		/// wrapped around fhl; only a stream created here is released afterwards.
		/// </summary>
		protected void IV() {
			System.IO.Stream stream;
			try {
				d(0, ecw + ".BeforeLoadDocument.DataDocument", fhi);
				if (!YF.f(fhj)) fhi.LoadFromFile(fhj, evc, eve); else {
					if (fhk == null) stream = LE.B(fhl); else stream = fhk
					;
					try {
						fhi.LoadFromStream(stream, evc, eve);
					} finally {
						if (stream != fhk) {
							System.Object disposable = stream;
							YF.Y(ref disposable);
							stream = (System.IO.Stream)disposable;
						}
					}
				}
				d(0, ecw + ".AfterLoadDocument.DataDocument", fhi);
				// After loading data the data document gets the optional processing.
				if (evf) hrS.xO(fhi);
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Failed to load data");
			}

		}

		/// <summary>
		/// Reads detached non-XML data into fhl from the data file (opened and released here) or
		/// from the caller's stream, which is left open.
		/// </summary>
		protected void Im() {
			System.IO.Stream stream;
			try {
				if (!YF.f(fhj)) {
					stream = LE.A(fhj);
					try {
						fhl = LE.U(stream);
					} finally {
						System.Object disposable = stream;
						YF.Y(ref disposable);
						stream = (System.IO.Stream)disposable;
					}
				} else {
					if (fhk != null) {
						stream = fhk;
						fhl = LE.U(stream);
					}
				}
				// Base64 decoding applies only to bytes that were just read here, because this
				// method runs only when a data file or stream exists; bytes set directly in fhl
				// are not decoded.
				if (SBStrUtils.__Global.StringEquals(fhm, "base64", true)) fhl = SBEncoding.__Global.Base64DecodeBinary(fhl);
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Failed to load the file");
			}
		}

		/// <summary>
		/// True when the data type is "xml" in any case, meaning the data should be parsed as a
		/// document.
		/// </summary>
		protected System.Boolean IJ() {
			return SBStrUtils.__Global.StringEquals(fhm, "xml", true);
		}

		/// <summary>
		/// Only "xml" and "data" (any case) are kept, with their given spelling; anything else,
		/// including "Base64", becomes "XML". Only B(2) sets "Base64".
		/// </summary>
		protected void f(System.String dataType) {
			if (SBStrUtils.__Global.StringEquals(dataType, "xml", true)) fhm = dataType; else {
				if (SBStrUtils.__Global.StringEquals(dataType, "data", true)) fhm = dataType; else fhm = "XML";
			}
		}

		/// <summary>
		/// Maps the current signature's compliance code (stored in C by T) to a name; unknown codes
		/// give "XML-DSig", the same as 0.
		/// </summary>
		protected System.String Iz() {
			switch (((hrw)((System.Object)ege)).C) {
				case 1:
				{
					return "EBICS";
				}
				case 2:
				{
					return "EBICS_H3";
				}
				case 3:
				{
					return "EBICS_H4";
				}
				case 4:
				{
					return "EBICS_H5";
				}
				case 0:
				{
					return "XML-DSig";
				}
				default:
				{
					return "XML-DSig";
				}
				}

		}


		protected override FV FV() {
			return new hro();
		}
		public System.String EK() {
			return fhj;
		}


		public void M(System.String value) {
			fhj = value;
		}


		public System.IO.Stream ER() {
			return fhk;
		}

		public void v(System.IO.Stream value) {
			fhk = value;
		}

		public System.Byte[] EF() {
			return fhl;
		}

		/// <summary>
		/// Stores the value returned by YF.Ch instead of the array passed in.
		/// </summary>
		public void h(System.Byte[] value) {
			fhl = YF.Ch(value);
		}

		/// <summary>
		/// Converts the data type string to a number: 1 for Data, 2 for Base64, and 0 for XML or
		/// any other text.
		/// </summary>
		public System.Int32 Eb() {
			if (SBStrUtils.__Global.StringEquals(fhm, "data", true)) return 1; else {
				if (SBStrUtils.__Global.StringEquals(fhm, "base64", true)) return 2; else return 0;
			}
		}

		/// <summary>
		/// Inverse of Eb: 1 gives "Data", 2 gives "Base64", and any other value gives "XML".
		/// </summary>
		public void B(System.Int32 value) {
			if (value == 1) fhm = "Data"; else {
				if (value == 2) fhm = "Base64"; else fhm = "XML";
			}
		}

		public System.String EI() {
			return fhn;
		}


		public void Z(System.String value) {
			fhn = value;
		}


		public hro EE() {
			return (hro)((System.Object)egc);
		}


		/// <summary>
		/// Returns this class's settings by name, converted through FJ().Fp; any other name goes to
		/// the base class.
		/// </summary>
		protected override System.String RV(System.String name) {
			if (YF.g(name, "IDAttributeName")) return FJ().Fp(fhg); else if (YF.g(name, "IDAttributeNamespaceURI")) return FJ().Fp(C); else if (YF.g(name, "DetachedResourceURI")) return FJ().Fp(fhn); else if (YF.g(name, "DataType")) return FJ().Fp(fhm); else if (YF.g(name, "InsertBeforeXMLElement")) return FJ().Fp(fho); else return base.RV(name);
		}

		protected override void x(System.String name, System.String value) {
			// DataType goes through f, so an unknown type, or "Base64", is stored as "XML" when
			// set this way.
			if (YF.g(name, "IDAttributeName")) fhg = FJ().k(value); else if (YF.g(name, "IDAttributeNamespaceURI")) C = FJ().k(value); else if (YF.g(name, "DetachedResourceURI")) fhn = FJ().k(value); else if (YF.g(name, "DataType")) f(FJ().k(value)); else if (YF.g(name, "InsertBeforeXMLElement")) fho = FJ().k(value); else base.x(name, value);
		}

		/// <summary>
		/// After the base class resets, the detached-data state and loaded signatures are reset as
		/// well.
		/// </summary>
		protected override void Fm() {
			base.Fm();
			ResetState();
		}

		/// <summary>
		/// fhh must be created before ResetState, because ResetState walks the verifier list
		/// through Ix.
		/// </summary>
		public hrT(System.Object owner, System.Object context) : base(owner, context) {
			fhh = new System.Collections.ArrayList();
			fhi = null;
			ResetState();
		}

		/// <summary>
		/// Releases the verifiers, their list and the data document, in that order, before the base
		/// teardown; both fields are set to null afterwards.
		/// </summary>
		public override void Ft() {
			Ix();
			{
				System.Object disposable = fhh;
				YF.Y(ref disposable);
				fhh = (System.Collections.ArrayList)disposable;
			}
			fhh = null;
			{
				System.Object disposable = fhi;
				YF.Y(ref disposable);
				fhi = (SBXMLCore.TElXMLDOMDocument)disposable;
			}
			fhi = null;
			base.Ft();
		}
		[Yw("Revalidate")]
		public void k(System.String signatureId, System.Boolean loadData) {
			// Clears previous output before the operation; every public operation below does the
			// same.
			edc = YF.X();
			try {
				It();
				try {
					System.Int32 index;
					index = ega.k(FL.Q(signatureId));
					if (index < 0) FL.Q();
					e(index, loadData);
				} finally {
					ege = egd;
					Y(false);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
		}
		[Yw("GetOuterXML")]
		public System.String xs(System.String path) {
			edc = YF.X();
			System.String result = default(System.String);
			SBXMLCore.TElXMLDOMElement element;
			try {
				It();
				try {
					element = hrS.P(eva, path, evg);
					if (element == null) YF.A(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
				} finally {
					Y(false);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
			return result;
		}
		[Yw("GetInnerXML")]
		public System.String xx(System.String path) {
			edc = YF.X();
			System.String result = default(System.String);
			SBXMLCore.TElXMLDOMElement element;
			try {
				It();
				try {
					element = hrS.P(eva, path, evg);
					if (element == null) YF.A(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
				} finally {
					Y(false);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
			return result;
		}
		[Yw("SetInnerXML")]
		public void h(System.String path, System.String value) {
			edc = YF.X();
			try {
				System.Boolean modified;
				modified = false;
				It();
				try {
					SBXMLCore.TElXMLDOMElement element;
					element = hrS.P(eva, path, evg);
					if (element == null) YF.A(1048580, "Invalid value");
					element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
					// When an outer operation still holds the document open (evb above 1), the
					// signatures are rebuilt so the verifiers match the edited tree.
					if (evb > 1) Is();
					modified = true;
				} finally {
					Y(modified);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
		}
		[Yw("GetTextContent")]
		public System.String xY(System.String path) {
			edc = YF.X();
			System.String result = default(System.String);
			SBXMLCore.TElXMLDOMElement element;
			try {
				It();
				try {
					element = hrS.P(eva, path, evg);
					if (element == null) YF.A(1048580, "Invalid value");
					result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
				} finally {
					Y(false);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
			return result;
		}
		[Yw("SetTextContent")]
		public void r(System.String path, System.String value) {
			edc = YF.X();
			try {
				System.Boolean modified;
				modified = false;
				It();
				try {
					SBXMLCore.TElXMLDOMElement element;
					element = hrS.P(eva, path, evg);
					if (element == null) YF.A(1048580, "Invalid value");
					element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
					if (evb > 1) Is();
					modified = true;
				} finally {
					Y(modified);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
		}

		[Yw("GetSignedData")]
		public void j(System.String signatureId, System.Int32 referenceIndex) {
			edc = YF.X();
			try {
				It();
				try {
					System.Int32 index;
					index = ega.k(FL.Q(signatureId));
					if (index < 0) FL.Q();
					SBXMLSig.TElXMLVerifier verifier;
					verifier = (SBXMLSig.TElXMLVerifier)(fhh[index]);
					if (referenceIndex < 0 || referenceIndex >= verifier.References.Count) YF.Q("Index out of bounds");
					SBXMLSec.TElXMLReference reference;
					reference = verifier.References[referenceIndex];
					edc = LE.s(reference.GetReferencedData(1), eda, edb, edd);
				} finally {
					ege = egd;
					Y(false);
				}
			} catch (YL) {
				throw;
			} catch (System.Exception error) {
				LE.M(error, "Operation failed");
			}
		}

		/// <summary>
		/// All instances share the static descriptor Qv.f.
		/// </summary>
		public override Yx.Ah FJ() {
			return Qv.f;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hro EO() {
			return EE();
		}
		/// <summary>
		/// Returns the ID of the signature whose XAdES counter-signatures contain this element,
		/// matched either by the element itself or, when a counter-signature has no Signature
		/// object, by its XML element being this element's parent; returns an empty string when
		/// none matches.
		/// </summary>
		private System.String FindCounterSignatureParentId(SBXMLCore.TElXMLDOMElement signatureElement) {
			System.String result;
			System.Int32 last;
			System.Int32 index;
			result = "";
			last = fhh.Count - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					SBXMLSig.TElXMLVerifier verifier;
					verifier = (SBXMLSig.TElXMLVerifier)(fhh[index]);
					if (verifier.XAdESProcessor != null) {
						System.Boolean found;
						SBXMLAdESIntf.TElXAdESVerifier xadesVerifier;
						SBXMLAdES.TElXMLCounterSignatureList counterSignatures;
						System.Int32 lastCounter;
						System.Int32 counterIndex;
						found = false;
						xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(verifier.XAdESProcessor);
						// Only verifiers that have a XAdES processor are searched; the first match
						// ends both loops.
						counterSignatures = xadesVerifier.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties.CounterSignatures;
						lastCounter = counterSignatures.Count - 1;
						counterIndex = 0;
						if (counterIndex <= lastCounter) {
							lastCounter++;
							do {
								SBXMLAdES.TElXMLCounterSignature counterSignature;
								counterSignature = counterSignatures[counterIndex];
								if ((System.Object)counterSignature.Signature == (System.Object)signatureElement || (counterSignature.Signature == null && (System.Object)counterSignature.XMLElement == (System.Object)signatureElement.ParentNode)) {
									found = true;
									break;
								}
								counterIndex++;
							} while (counterIndex != lastCounter);
						}
						if (found) {
							result = EE().i(index).sv();
							break;
						}
					}
					index++;
				} while (index != last);
			}
			return result;
		}
		/// <summary>
		/// Type descriptor for hrT: a single shared instance in f, the type returned by Fz, and s
		/// as the factory that builds new hrT objects.
		/// </summary>
		public class Qv : hhz.An {

			internal static readonly Qv f;

			public Qv() {
			}
			[System.Runtime.CompilerServices.SpecialName]
			public override System.Type Fz() {
				return typeof(hrT);
			}
			static Qv() {
				f = new Qv();
			}

			public override System.Object s(System.Object owner, System.Object context) {
				return (System.Object)(new hrT(owner, context));
			}

			public override void bK() {
				base.bK();
			}

			public override void bR() {
				base.bR();
			}
		}
	}
}
