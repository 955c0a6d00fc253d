/*
 * Loads a SOAP message from a file, a caller stream or a byte buffer into an XML document, builds
 * one SignatureInfo entry per signature handler found in it, validates those signatures on request
 * and can write the document back out. The public operations wrap their work in
 * BeginOperation/EndOperation, which share the counter _vtB: only the call that finds it at zero
 * loads the message, and only the end that brings it back to zero with Save set writes it. Loading
 * runs LoadMessage, LoadSignatures, the MessageLoaded event and, when _SIc is set,
 * ValidateAllSignatures. During ValidateSignature the verifier calls
 * tsbXMLResolveReferenceEventCallback so listeners can supply each reference's element or data.
 * The flag _AqB is set true by ValidateAllSignatures and cleared by failing signatures.
 */
using System;
using System.IO;

namespace App.Items
{
	/// <summary>
	/// Most state used here (FXMLDocument, _vtB, _R2B, _ijB and others) comes from ComponentBase5;
	/// this class adds the parsed SOAP message and the handler under validation.
	/// </summary>
	public class SoapMessageValidator : ComponentBase5
	{
		/// <summary>
		/// Created in the constructor, cleared by ResetState and released in ReleaseResources; the
		/// handler position in FSOAPMessage[I] is the signature index used by every method here.
		/// </summary>
		protected internal SBXMLSOAP.TElXMLSOAPMessage FSOAPMessage;
		/// <summary>
		/// Set by ValidateSignature only after the listener accepted the signature.
		/// </summary>
		protected internal SBXMLSOAP.TElXMLSOAPBaseSignatureHandler FSignatureHandler = null;

		#region Fields Initialization
		/// <summary>
		/// Relies on FSOAPMessage already existing, which is why the constructor creates it before
		/// calling this.
		/// </summary>
		internal void ResetState()
		{
			FSOAPMessage.Clear();
			FSignatureHandler = null;
		}
		#endregion

		#region Events Necessaries Methods
		/// <summary>
		/// Fires for each reference the verifier resolves. The signature id is found from the
		/// verifier that raised it, the reference's position is found in that verifier's list,
		/// listeners are asked through ResolveReference, and whatever they stored in the _gnB entry
		/// is applied to the reference.
		/// </summary>
		protected internal void tsbXMLResolveReferenceEventCallback(object Sender, string URI, SBXMLSec.TElXMLReference Reference)
		{
			SoapMessageValidator p = this;
			int I;
			int I3;
			int RefIndex;
			SBXMLSec.TElXMLReferenceList References;
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler BaseHandler;
			SBXMLCore.TElXMLDOMElement El;
			string SigId;
			ReferenceInfo Ctx;

			if (Sender is SBXMLSig.TElXMLSigner)
			{
				References = (Sender as SBXMLSig.TElXMLSigner).References;
				// A signer leaves SigId empty, so no handler lookup is done for it.
				SigId = "";
			}
			else
			{
				References = ((SBXMLSig.TElXMLVerifier)Sender).References;
				SigId = "";
				// The handler whose Verifier is the sender gives the index whose _R2B entry
				// supplies SigId; if none matches, SigId stays empty.
				I3 = p.FSOAPMessage.SignatureHandlerCount - 1;
				for (I = 0; I <= I3; I++)
				{
					Handler = p.FSOAPMessage[I];
					if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						// Each handler before the match is type-checked, so a non-base handler
						// earlier in the list triggers this error even when it is not the sender.
						ApiHelper._fMA(33554436, "Unsupported signature type");
					}
					BaseHandler = Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					if ((object)BaseHandler.Verifier == Sender)
					{
						SigId = p._R2B._u4B(I)._68c;
						break;
					}
				}
			}
			p._CjA();
			p._r1(SigId, 0x20000);
			// The position is found by object identity, not by URI; for example, the third
			// reference in the list gives RefIndex 2, and a reference not in the list leaves -1.
			RefIndex = -1;
			I3 = References.Count - 1;
			for (I = 0; I <= I3; I++)
			{
				if ((object)References[I] == (object)Reference)
				{
					RefIndex = I;
					break;
				}
			}
			// No event fires when the reference is unknown or _ijB is too short; for example,
			// RefIndex 2 with _ijB.Count 2 returns here.
			if (RefIndex < 0 || RefIndex >= p._ijB.Count)
				return;
			p.RaiseResolveReference(RefIndex, URI);
			// The count is checked again after the event, so a list changed by a listener is never
			// indexed past its end.
			if (RefIndex >= p._ijB.Count)
				return;
			Ctx = p._gnB._wm(RefIndex);

			// Ctx._q7c takes precedence and is looked up in FXMLDocument; the _LSc buffer is used
			// only when _IbB(Ctx._q7c) holds and the buffer is non-empty.
			if (!ApiHelper._IbB(Ctx._q7c))
			{
				El = XmlHelper.FindXMLElement(p.FXMLDocument, Ctx._q7c, p._l9);
				if (ApiHelper._IbB(SigId) && El == null)
				{
					// The not-found error is raised only when _IbB(SigId) holds; otherwise a
					// missing element leaves the reference untouched.
					ApiHelper._fMA(0x2600008, "XML element not found: " + Ctx._q7c);
				}
				if (El != null)
				{
					Reference.URINode = El;
					// An Id from Ctx._buA is written only when the element has none, so an
					// existing Id is kept.
					if (ApiHelper._IbB(SigId) && !ApiHelper._IbB(Ctx._buA) && ApiHelper._IbB(SBXMLUtils.__Global.GetElementId(El)))
					{
						SBXMLUtils.__Global.SetElementId(El, Ctx._buA);
					}
				}
			}
			else if (Ctx._LSc?.Length > 0)
			{
				Reference.URIData = SBBufferUtils.__Global.CloneArray(Ctx._LSc);
			}
		}

		#endregion

		#region Event Methods
		/// <summary>
		/// Each Raise method casts _ZCb to IMessageEvents; a null _ZCb means no event, while a
		/// non-null object without that interface makes the cast throw.
		/// </summary>
		protected internal virtual void RaiseMessageLoaded(bool[] Accept)
		{
			((IMessageEvents)this._ZCb)?.FireMessageLoaded(Accept);
		}
		protected internal virtual void RaiseResolveReference(int Index, string URI)
		{
			((IMessageEvents)this._ZCb)?.FireResolveReference(Index, URI);
		}
		protected internal virtual void RaiseReferenceValidated(int Index, string ID, string URI, string RefType, bool Valid)
		{
			((IMessageEvents)this._ZCb)?.FireReferenceValidated(Index, ID, URI, RefType, Valid);
		}

		#endregion

		/// <summary>
		/// The cancel flag starts false and travels in the bool[] built by _OaC so listeners can
		/// change it; _QpB reads it back, and true stops loading with "Cancelled by the user".
		/// </summary>
		protected internal void NotifyMessageLoaded()
		{
			this._iUB("MessageLoaded", "");
			bool a = false;
			bool[] Accept = ApiHelper._OaC(a);
			RaiseMessageLoaded(Accept);
			a = ApiHelper._QpB(Accept);
			if (a)
			{
				ApiHelper._fMA(0x100006, "Cancelled by the user");
			}
		}

		/// <summary>
		/// Refuses to run inside an operation (_vtB above zero) and checks the input and output
		/// choices before touching the document.
		/// </summary>
		protected internal void LoadMessage()
		{
			var p = this;
			if (p._vtB > 0)
			{
				ApiHelper._fMA(0x100003, "Invalid component state");
			}
			// At least one input is required; a file name together with a stream is rejected,
			// while a file name with a buffer is allowed and the file wins.
			if (ApiHelper._IbB(p._n8B) && p._FM == null && (p._63c?.Length ?? 0) == 0)
			{
				ApiHelper._fMA(0x100002, "Neither input filename nor an input stream have been provided");
			}
			if (!ApiHelper._IbB(p._n8B) && p._FM != null)
			{
				ApiHelper._fMA(0x100002, "Either input filename or input stream should be specified, but not both");
			}
			if (!ApiHelper._IbB(p._n8B) && !File.Exists(p._n8B))
			{
				ApiHelper._fMA(0x2000001, "The input file does not exist");
			}
			if (!ApiHelper._IbB(p._pLB) && p._wVB != null)
			{
				ApiHelper._fMA(0x100002, "Either output filename or output stream should be specified, but not both");
			}
			try
			{
				if (!ApiHelper._IbB(p._n8B))
				{
					// The hook sees the document before optional whitespace stripping, and
					// FSOAPMessage is parsed last so it reflects the stripped document.
					p.FXMLDocument.LoadFromFile(p._n8B, p._jZB, p._6Pb);
					p._ZIA(0, p._gBC + ".AfterLoadDocument.XMLDocument", p.FXMLDocument);
					if (p._u9A)
						XmlHelper.StripWhitespace(p.FXMLDocument);
					p.FSOAPMessage.LoadFromXML(p.FXMLDocument);
				}
				else
				{
					// The caller's stream _FM is preferred; otherwise a stream is built from the
					// buffer _63c.
					Stream S = p._FM ?? ErrorHandler2._NzA(p._63c);
					try
					{
						p.FXMLDocument.LoadFromStream(S, p._jZB, p._6Pb);
						p._ZIA(0, p._gBC + ".AfterLoadDocument.XMLDocument", p.FXMLDocument);
						if (p._u9A)
							XmlHelper.StripWhitespace(p.FXMLDocument);
						p.FSOAPMessage.LoadFromXML(p.FXMLDocument);
					}
					finally
					{
						// Only a stream built here is released; the caller's _FM stays open.
						if (S != null && S != p._FM)
						{
							object residual_0 = S;
							ApiHelper._UAC(ref residual_0);
							S = (Stream)residual_0;
						}
					}
				}
				p._ZIA(0, p._gBC + ".AfterLoadMessage.SOAPMessage", p.FSOAPMessage);
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Failed to load the message");
			}
		}

		/// <summary>
		/// Output goes to the file _pLB if set, else to the caller stream _wVB, else to a
		/// MemoryStream whose contents end up in _zYc.
		/// </summary>
		protected internal void SaveMessage()
		{
			var p = this;
			if (p._vtB > 0)
			{
				ApiHelper._fMA(0x100003, "Invalid component state");
			}
			if (!ApiHelper._IbB(p._pLB) && p._wVB != null)
			{
				ApiHelper._fMA(0x100002, "Either output filename or output stream should be specified, but not both");
			}
			try
			{
				// WriteBOM is set and both hooks run before any output is written.
				p.FXMLDocument.WriteBOM = p._S2c;
				p._ZIA(0, p._gBC + ".BeforeSaveMessage.SOAPMessage", p.FSOAPMessage);
				p._ZIA(0, p._gBC + ".BeforeSaveDocument.XMLDocument", p.FXMLDocument);
				if (!ApiHelper._IbB(p._pLB))
				{
					p.FXMLDocument.SaveToFile(p._pLB, 0, p._jZB);
				}
				else
				{
					Stream S = p._wVB ?? new MemoryStream();
					try
					{
						p.FXMLDocument.SaveToStream(S, 0, p._jZB);
						if (p._wVB == null)
						{
							p._zYc = ErrorHandler2._4CA(S);
						}
					}
					finally
					{
						// Only the MemoryStream created here is released; a caller's _wVB is left
						// open.
						if (S != p._wVB)
						{
							object residual_0 = S;
							ApiHelper._UAC(ref residual_0);
							S = (Stream)residual_0;
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Failed to save the message");
			}
		}

		/// <summary>
		/// Counts nested operations. With _vtB at 0 the message is loaded and _vtB becomes 1; a
		/// nested call at 1 skips loading and moves it to 2.
		/// </summary>
		protected internal void BeginOperation()
		{
			SoapMessageValidator p = this;

			if (p._vtB == 0)
			{
				// LoadMessage sits outside the try, so its errors keep their own message and are
				// not rewrapped as "Failed to load the file".
				p.LoadMessage();
				try
				{
					p.LoadSignatures();
					p.NotifyMessageLoaded();
					// Validation on load happens only when _SIc is set and at least one signature
					// entry exists.
					if (p._SIc && p._R2B.Count > 0)
					{
						p.ValidateAllSignatures();
					}
				}
				catch (AbortException)
				{
					throw;
				}
				catch (Exception ex)
				{
					ErrorHandler2._ylb(ex, "Failed to load the file");
				}
			}
			// The increment comes after loading, so when loading throws the counter stays
			// unchanged; callers call this before the try whose finally calls EndOperation, so no
			// unmatched EndOperation runs.
			p._vtB = p._vtB + 1;
		}

		/// <summary>
		/// Saves only when the outermost operation ends with Save true. An unmatched call at 0
		/// drops _vtB to -1, does not save because -1 is not 0, and is clamped back to 0.
		/// </summary>
		protected internal void EndOperation(bool Save)
		{
			SoapMessageValidator p = this;
			p._vtB = p._vtB - 1;
			if (p._vtB == 0 && Save)
			{
				p.SaveMessage();
			}
			if (p._vtB < 0)
			{
				p._vtB = 0;
			}
		}

		/// <summary>
		/// Builds the SignatureInfo for one handler: it records the handler element's XPointer,
		/// verifier data and references when a Verifier exists, XAdES, revocation and timestamp
		/// data when an XAdES processor exists, and the handler type last.
		/// </summary>
		protected internal void ExtractSignatureInfo(int Index)
		{
			SoapMessageValidator p = this;
			if (Index < 0 || Index >= p.FSOAPMessage.SignatureHandlerCount)
			{
				ApiHelper._Iqc("Index out of bounds");
			}
			var AHandler = p.FSOAPMessage[Index];
			if (!(AHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ApiHelper._fMA(0x2000004, "Unsupported signature type");
			}
			var pHandler = AHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			var AInfo = new SignatureInfo();
			_R2B._eX(AInfo);
			AInfo._3X = this;
			AInfo._Usc = XmlHelper.GetElementXPointer(pHandler.XMLElement, p._l9);
			if (pHandler.Verifier != null)
			{
				p.ExtractXMLInfo(pHandler.Verifier, AInfo);
				p.ExtractReferences(AInfo, pHandler.References);
			}
			var AXAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)pHandler.XAdESProcessor;
			if (AXAdESProcessor != null)
			{
				p.SetupXAdESVerifierEvents(AXAdESProcessor);
				p.ExtractXAdESInfo(AXAdESProcessor, AInfo);
				p.ExtractRevInfo(AXAdESProcessor, AInfo);
				p.ExtractTimestamps(Index, AXAdESProcessor);
				p.ExtractRuntimeXAdESInfo(AXAdESProcessor, AInfo);
			}
			p.ExtractHandlerInfo(pHandler, AInfo);
		}

		/// <summary>
		/// Clears all per-signature lists and rebuilds one entry per handler in handler order, so
		/// entry indexes match FSOAPMessage indexes.
		/// </summary>
		protected internal void LoadSignatures()
		{
			SoapMessageValidator p = this;

			p._CjA();
			p._j2.Clear();
			p._H4b.Clear();
			p._PJc.Clear();
			p._R2B.Clear();
			p._hec = _lF;
			p._LCc.Clear();
			int I3 = p.FSOAPMessage.SignatureHandlerCount - 1;
			for (int I = 0; I <= I3; I++)
			{
				p.ExtractSignatureInfo(I);
			}
			// The overall result stays false until ValidateAllSignatures runs again, since the new
			// entries are not validated.
			p._AqB = false;
			p._iUB("SignaturesLoaded", "");
		}

		/// <summary>
		/// Refreshes the XAdES data for one signature rather than touching FSOAPMessage; nothing
		/// happens when the handler has no XAdES processor.
		/// </summary>
		protected internal void RemoveSignature(int Index)
		{
			SoapMessageValidator p = this;

			SignatureInfo Info;
			if (Index < 0 || Index >= p.FSOAPMessage.SignatureHandlerCount)
			{
				ApiHelper._Iqc("Index out of bounds");
			}
			var AHandler = p.FSOAPMessage[Index];
			if (!(AHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ApiHelper._fMA(0x2000004, "Unsupported signature type");
			}

			var pHandler = AHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			var AXAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)pHandler.XAdESProcessor;
			if (AXAdESProcessor != null)
			{
				Info = p.Signatures._UXB(Index);
				p.ExtractXAdESInfo(AXAdESProcessor, Info);
				p.ExtractRevInfo(AXAdESProcessor, Info);
				string S = Info._68c;
				// Walking backwards keeps RemoveAt from shifting entries not yet visited; with
				// matches at 1 and 2, index 2 is removed first, then 1.
				for (int I = p._LCc.Count - 1; I >= 0; I--)
				{
					if (SBStrUtils.__Global.StringEquals(p._LCc._9jc(I)._WKB, S))
					{
						p._LCc.RemoveAt(I);
					}
				}
				p.ExtractTimestamps(Index, AXAdESProcessor);
				p.ExtractRuntimeXAdESInfo(AXAdESProcessor, Info);
			}
		}

		/// <summary>
		/// _ozA is 1 for a WSS handler and 2 for any other base handler.
		/// </summary>
		protected internal void ExtractHandlerInfo(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler Handler, SignatureInfo ASignature)
		{
			if (Handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
				ASignature._ozA = 1;
			else
				ASignature._ozA = 2;
		}

		/// <summary>
		/// Index is used directly; callers supply it from the handler loop in ValidateAllSignatures
		/// or from the _R2B lookup in Revalidate. The steps are: find the certificate, ask the
		/// listener through _f1b, validate, map the status, handle XAdES, report references, report
		/// the result through _hVA, then run further verification.
		/// </summary>
		protected internal void ValidateSignature(int Index)
		{
			SoapMessageValidator p = this;

			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler AHandler;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler pHandler;
			SignatureInfo Info;

			SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus Status;
			SBXMLSec.TElXMLKeyInfoX509Data xData = null;
			SBXMLSec.TElXMLReference Reference;
			SBCustomCertStorage.TElCertificateLookup Lkp;
			CachedItem Cert;
			SBXMLSec.TElXMLKeyInfoHMACData NKey = null;
			SBXMLAdESIntf.TElXAdESVerifier AXAdESProcessor;

			AHandler = p.FSOAPMessage[Index];
			if (!(AHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ApiHelper._fMA(0x2000004, "Unsupported signature type");
			}

			pHandler = AHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;

			// _hec points at this entry while it is validated; callers reset it to _lF afterwards.
			p._hec = p._R2B._u4B(Index);
			Info = ((SignatureList)p._R2B)._UXB(Index);
			Info._3OB();

			// Attaching the callback before Validate lets listeners resolve references during
			// validation.
			pHandler.Verifier.OnResolveReference += tsbXMLResolveReferenceEventCallback;

			Cert = null;
			// An embedded certificate wins; otherwise the first X509Data KeyInfo entry is searched
			// in FNativeKnownCertificates, by issuer and serial when present, else by subject key
			// identifier.
			if (pHandler.Certificates.Count > 0)
			{
				Info._HsA = p.RegisterEmbeddedCertificate(pHandler.Certificates[0]);
				Cert = p._j2[Info._HsA];
			}
			else
			{
				for (int I = 0, I1 = pHandler.Verifier.Signature.KeyInfo.Count - 1; I <= I1; I++)
				{
					if (pHandler.Verifier.Signature.KeyInfo[I] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						xData = pHandler.Verifier.Signature.KeyInfo[I] as SBXMLSec.TElXMLKeyInfoX509Data;
						break;
					}
				}

				if (xData != null)
				{
					Lkp = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
					try
					{
						if (xData.IssuerSerialCount > 0)
						{
							Lkp.Criteria = 1025;
							Lkp.IssuerRDN.Assign(xData[0]);
							Lkp.SerialNumber = SBBufferUtils.__Global.CloneArray(xData.get_SerialNumbers(0));
							Lkp.Options = 3;
							p._aFA();
							int CertIndex = p.FNativeKnownCertificates.FindFirst(Lkp);
							Cert = p._Smb[CertIndex];
						}
						else if (xData.SKICount > 0)
						{
							Lkp.Criteria = 128;
							Lkp.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(xData.get_SKIs(0));
							Lkp.Options = 3;
							p._aFA();
							int CertIndex = p.FNativeKnownCertificates.FindFirst(Lkp);
							Cert = p._Smb[CertIndex];
						}
					}
					finally
					{
						object residual = Lkp;
						ApiHelper._UAC(ref residual);
						Lkp = (SBCustomCertStorage.TElCertificateLookup)residual;
					}
				}
			}

			if (Cert != null)
			{
				Info._pUB = Cert._HPb;
				Info._reA = Cert._j4b;
				Info._i5B = Cert._2bA;
				Info._rAc = Cert._VMB;
			}

			// Both flags start true and are boxed so the _f1b listener can clear them: a cleared
			// Accept stops validation, and a cleared AdditionalVerify skips chain verification
			// later.
			bool[] Accept, AdditionalVerify;
			bool DoAccept, DoVerify;
			DoAccept = true;
			DoVerify = true;
			Accept = ApiHelper._OaC(DoAccept);
			AdditionalVerify = ApiHelper._OaC(DoVerify);
			// With a certificate, its details from Info are sent; without X509Data, empty values
			// are sent; otherwise issuer DN and serial, or SKI, from KeyInfo are sent, and an
			// X509Data with neither raises "Invalid key type".
			if (Cert != null)
			{
				p._f1b(Index, Info._68c, Info._t5B, Info._Yic, Info._SdC, Cert != null, Accept, AdditionalVerify);
			}
			else if (xData == null)
			{
				p._f1b(Index, Info._68c, "", new byte[0], new byte[0], false, Accept, AdditionalVerify);
			}
			else
			{
				if (xData.IssuerSerialCount > 0)
				{
					p._f1b(Index, Info._68c, xData[0].SaveToDNString(), xData.get_SerialNumbers(0), new byte[0], false, Accept, AdditionalVerify);
				}
				else if (xData.SKICount > 0)
				{
					p._f1b(Index, Info._68c, "", new byte[0], xData.get_SKIs(0), false, Accept, AdditionalVerify);
				}
				else
				{
					ApiHelper._fMA(0x2000002, "Invalid key type");
				}
			}
			DoAccept = ApiHelper._QpB(Accept);
			DoVerify = ApiHelper._QpB(AdditionalVerify);
			// A declined signature gets status 3 when no certificate was found and 1 when one was,
			// clears _AqB and is not validated.
			if (!DoAccept)
			{
				if (Cert == null)
					Info._pXA = 3;
				else
					Info._pXA = 1;
				p._AqB = false;
				return;
			}
			p.FSignatureHandler = pHandler;
			AXAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)p.FSignatureHandler.XAdESProcessor;

			p.SetupXAdESVerifier(AXAdESProcessor);
			p._ZIA(0, p._gBC + ".AfterPrepareVerifier.XAdESVerifier", AXAdESProcessor);

			// For HMAC (method type 1) the key from _k9 is set on the verifier only for the
			// Validate call; the finally removes and releases it even if Validate throws.
			if (pHandler.Verifier.SignatureMethodType == 1) // HMAC
			{
				NKey = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				NKey.Key.Key = SBBufferUtils.__Global.CloneArray(p._k9);
				pHandler.Verifier.KeyData = NKey;
			}
			try
			{
				p._ZIA(0, p._gBC + ".BeforeValidateSignature.SOAPSignatureHandler", pHandler);
				Status = pHandler.Validate();
			}
			finally
			{
				if (pHandler.Verifier.SignatureMethodType == 1) //HMAC
				{
					pHandler.Verifier.KeyData = null;
					object residual_0 = NKey;
					ApiHelper._UAC(ref residual_0);
					NKey = (SBXMLSec.TElXMLKeyInfoHMACData)residual_0;
				}
			}

			// On NoKey the validation is retried against the known certificate store; a second
			// NoKey yields status 3 and returns at once, skipping the reference events and later
			// steps.
			if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
			{
				p._aFA();
				Status = pHandler.Validate((SBCustomCertStorage.TElCustomCertStorage)p.FNativeKnownCertificates);
				if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
				{
					Info._pXA = 3;
					return;
				}
			}
			p.SetSignatureSignerCertificate(Info, pHandler.SignerCertificate);
			// Status codes stored in _pXA: Valid 0, InvalidSignature 2, InvalidReferenceDigest 5,
			// NoKey 3, anything else 4.
			if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
			{
				Info._pXA = 0;
			}
			else if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
			{
				Info._pXA = 2;
			}
			else if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
			{
				Info._pXA = 5;
			}
			else if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
			{
				Info._pXA = 3;
			}
			else
			{
				Info._pXA = 4;
			}

			if (AXAdESProcessor != null)
			{
				p._ZIA(0, p._gBC + ".AfterPrepareVerifier.XAdESVerifier", AXAdESProcessor);
				// Only a valid signature gets its XAdES data read, and a failing preliminary
				// VerifyXAdES (both flags false) turns it into status 2.
				if (Info._pXA == 0)
				{
					p.ExtractXAdESInfo(AXAdESProcessor, Info);
					if (CertificateHelper._VnB(Info._X5) && p.VerifyXAdES(AXAdESProcessor, Index, Info, false, false) == false)
					{
						Info._pXA = 2;
					}
				}
			}
			else
			{
				// This branch runs with a null processor.
				p.ExtractXAdESInfo(AXAdESProcessor, Info);
			}

			// Every reference is reported valid without rechecking. References beyond Info._2nc
			// get index -1 and mark no _ijB entry; for example, 3 references with _2nc.Count 2
			// give the third n = -1.
			if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
			{
				int I1 = pHandler.References.Count - 1;

				for (int I = 0; I <= I1; I++)
				{
					int n;
					n = I;
					if (n >= Info._2nc.Count)
					{
						n = -1;
					}
					p._CjA();
					p._r1(Info._68c, 0x20000);
					Reference = pHandler.References[I];
					if (n >= 0)
					{
						p._ijB._wm(n)._utc = true;
					}
					p.RaiseReferenceValidated(n, Reference.ID, Reference.URI, Reference.RefType, true);
				}
			}
			else if (Status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
			{
				int I2 = pHandler.References.Count - 1;

				for (int I = 0; I <= I2; I++)
				{
					int n;
					bool bb;
					n = I;
					if (n >= Info._2nc.Count)
					{
						n = -1;
					}
					p._CjA();
					p._r1(Info._68c, 0x20000);
					Reference = pHandler.References[I];
					bb = pHandler.Verifier.ValidateReference(Reference);
					if (n >= 0)
					{
						p._ijB._wm(n)._utc = bb;
					}
					p.RaiseReferenceValidated(I, Reference.ID, Reference.URI, Reference.RefType, bb);
				}
			}

			bool[] Cancel;
			bool CancelFlag;
			CancelFlag = false;
			// The listener sees the final status through _hVA; if it sets Cancel, _5Xb is called.
			Cancel = ApiHelper._OaC(CancelFlag);
			p._hVA(Index, Info._68c, Info._t5B, Info._Yic, Info._SdC, Info._pXA, Cancel);
			if (ApiHelper._QpB(Cancel))
			{
				CertificateHelper._5Xb();
			}

			// Further verification runs only for status 0: XAdES verification when _VnB(Info._X5)
			// holds, with DoVerify passed in, else chain verification only if DoVerify stayed
			// true; _KIc and _frb bracket either call.
			if (Info._pXA == 0)
			{
				if (CertificateHelper._VnB(Info._X5))
				{
					p._ZIA(0, p._gBC + ".BeforeVerifyXAdES.SOAPSignatureHandler", p.FSignatureHandler);
					p._ZIA(0, p._gBC + ".BeforeVerifyXAdES.XAdESVerifier", AXAdESProcessor);
					p._KIc();
					try
					{
						p.VerifyXAdES(AXAdESProcessor, Index, Info, DoVerify, true);
					}
					finally
					{
						p._frb();
					}
				}
				else if (DoVerify)
				{
					p._KIc();
					try
					{
						p.VerifyChain(Index, Info, pHandler.SignerCertificate, pHandler.Certificates);
					}
					finally
					{
						p._frb();
					}
				}
			}

			// Any failed signature or a nonzero value in _Eec clears the overall flag that
			// ValidateAllSignatures sets to true at the start.
			if (Info._pXA != 0 || Info._Eec != 0)
			{
				p._AqB = false;
			}
		}

		/// <summary>
		/// A fresh certificate validator is attached to ValidatorRegistry for the whole loop; the
		/// finally detaches and releases it and resets _hec even when a signature throws, in which
		/// case later signatures are not validated.
		/// </summary>
		protected internal void ValidateAllSignatures()
		{
			SoapMessageValidator p = this;

			p._AqB = true;

			p.FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				ValidatorRegistry.Attach(p.FCertificateValidator);
				int I3 = p.FSOAPMessage.SignatureHandlerCount - 1;

				for (int I = 0; I <= I3; I++)
				{
					p.ValidateSignature(I);
				}
			}
			finally
			{
				p._hec = _lF;
				ValidatorRegistry.Detach(p.FCertificateValidator);
				object residual = p.FCertificateValidator;
				ApiHelper._UAC(ref residual);
				p.FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)residual;
				p._CjA();
			}
		}
		#region TSBPersistent Implementation
		protected internal override SignatureListBase CreateSignatureCollection()
		{
			SignatureListBase result = new SignatureList();
			return result;
		}
		/// <summary>
		/// The cast throws if _jH holds a collection of another type than the SignatureList made by
		/// CreateSignatureCollection.
		/// </summary>
		public SignatureList GetSignatureCollection()
		{
			SignatureList result = (SignatureList)this._jH;
			return result;
		}
		protected internal override string TransformName(string Name)
		{
			string result;
			result = base.TransformName(Name);
			return result;
		}
		protected internal override void ApplyValue(string Name, string Value)
		{
			base.ApplyValue(Name, Value);
		}
		#endregion

		/// <summary>
		/// The base reset runs first, then the message and current handler are cleared.
		/// </summary>
		protected internal override void OnReset()
		{
			SoapMessageValidator p = this;

			base.OnReset();
			p.ResetState();
		}

		public SoapMessageValidator(object AOwner, object AParam) : base(AOwner, AParam)
		{
			SoapMessageValidator p = this;

			// FSOAPMessage must exist before ResetState, which calls Clear on it.
			p.FSOAPMessage = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
			p.ResetState();
			SBXMLSOAPSecurity.__Global.Initialize();
		}

		/// <summary>
		/// _UAC takes the field by reference and its result is written back into FSOAPMessage; the
		/// handler reference is dropped before the base release.
		/// </summary>
		public override void ReleaseResources()
		{
			object residual;
			residual = this.FSOAPMessage;
			ApiHelper._UAC(ref residual);
			this.FSOAPMessage = (SBXMLSOAP.TElXMLSOAPMessage)residual;
			this.FSignatureHandler = null;
			base.ReleaseResources();
		}

		public static void RegisterComponent()
		{
			Components.ComponentDescriptor ClassInfo = SoapMessageValidator.ComponentFactory.Instance;
			RegisterType(ClassInfo);
		}
		public static void UnregisterComponent()
		{
			Components.ComponentDescriptor ClassInfo = SoapMessageValidator.ComponentFactory.Instance;
			UnregisterType(ClassInfo);
		}
		/// <summary>
		/// Uses the same Begin/End pattern as the other operations but ends with Save false, so the
		/// document is never written. A SigId that _boc cannot find (negative index) leads to _Dhb
		/// before any validation.
		/// </summary>
		[Operation("Revalidate")]
		public void Revalidate(string SigId)
		{
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			try
			{
				p.BeginOperation();
				try
				{
					int I1 = p._R2B._boc(CertificateHelper._yxB(SigId));
					if (I1 < 0)
					{
						CertificateHelper._Dhb();
					}
					p.ValidateSignature(I1);
				}
				finally
				{
					p._hec = _lF;
					p.EndOperation(false);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// The XPath is resolved with FindXMLElement and _l9; no match raises "Invalid value", and
		/// any non-abort failure returns null after _ylb.
		/// </summary>
		[Operation("GetOuterXML")]
		public string GetOuterXml(string XPath)
		{
			string result;
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement El;
			try
			{
				p.BeginOperation();
				try
				{
					El = XmlHelper.FindXMLElement(p.FXMLDocument, XPath, p._l9);
					if (El == null)
					{
						ApiHelper._fMA(0x100004, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(El.OuterXML);
				}
				finally
				{
					p.EndOperation(false);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
				result = default;
			}
			return result;
		}

		[Operation("GetInnerXML")]
		public string GetInnerXml(string XPath)
		{
			string result;
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement El;
			try
			{
				p.BeginOperation();
				try
				{
					El = XmlHelper.FindXMLElement(p.FXMLDocument, XPath, p._l9);
					if (El == null)
					{
						ApiHelper._fMA(0x100004, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(El.InnerXML);
				}
				finally
				{
					p.EndOperation(false);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
				result = default;
			}
			return result;
		}

		/// <summary>
		/// Modified becomes true only after the change succeeds, so EndOperation saves only then
		/// and only for the outermost operation. Signature entries are rebuilt only when this call
		/// is nested (_vtB above 1).
		/// </summary>
		[Operation("SetInnerXML")]
		public void SetInnerXml(string XPath, string Value)
		{
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			try
			{
				SBXMLCore.TElXMLDOMElement El;
				bool Modified = false;
				p.BeginOperation();
				try
				{
					El = XmlHelper.FindXMLElement(p.FXMLDocument, XPath, p._l9);
					if (El == null)
					{
						ApiHelper._fMA(0x100004, "Invalid value");
					}
					El.InnerXML = SBXMLUtils.__Global.StringToXMLString(Value);
					if (p._vtB > 1)
					{
						p.LoadSignatures();
					}
					Modified = true;
				}
				finally
				{
					p.EndOperation(Modified);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same pattern as GetInnerXml but returns the element's text content.
		/// </summary>
		[Operation("GetTextContent")]
		public string GetTextContent(string XPath)
		{
			string result;
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			SBXMLCore.TElXMLDOMElement El;
			try
			{
				p.BeginOperation();
				try
				{
					El = XmlHelper.FindXMLElement(p.FXMLDocument, XPath, p._l9);
					if (El == null)
					{
						ApiHelper._fMA(0x100004, "Invalid value");
					}
					result = SBXMLUtils.__Global.XMLStringToString(El.TextContent);
				}
				finally
				{
					p.EndOperation(false);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
				result = default;
			}
			return result;
		}

		/// <summary>
		/// Same pattern as SetInnerXml, replacing the element's text content instead of its markup.
		/// </summary>
		[Operation("SetTextContent")]
		public void SetTextContent(string XPath, string Value)
		{
			SoapMessageValidator p = this;
			p._zYc = ApiHelper._4Ic();
			try
			{
				SBXMLCore.TElXMLDOMElement El;
				bool Modified = false;
				p.BeginOperation();
				try
				{
					El = XmlHelper.FindXMLElement(p.FXMLDocument, XPath, p._l9);
					if (El == null)
					{
						ApiHelper._fMA(0x100004, "Invalid value");
					}
					El.TextContent = SBXMLUtils.__Global.StringToXMLString(Value);
					if (p._vtB > 1)
					{
						p.LoadSignatures();
					}
					Modified = true;
				}
				finally
				{
					p.EndOperation(Modified);
				}
			}
			catch (AbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorHandler2._ylb(ex, "Operation failed");
			}
		}

		public SignatureList Signatures
		{
			get
			{
				return this.GetSignatureCollection();
			}
		}
		/// <summary>
		/// Instance is the descriptor returned by GetComponentDescriptor and used by
		/// RegisterComponent and UnregisterComponent.
		/// </summary>
		public new class ComponentFactory : ComponentBase5.ComponentFactory
		{
			public static readonly SoapMessageValidator.ComponentFactory Instance = new SoapMessageValidator.ComponentFactory();
			protected internal ComponentFactory()
			{
			}
			public override Type GetComponentType()
			{
				Type result = typeof(SoapMessageValidator);
				return result;
			}
			public override object CreateInstance(object AOwner, object AParam)
			{
				object result = new SoapMessageValidator(AOwner, AParam);
				return result;
			}
			public override void Register()
			{
				SoapMessageValidator.RegisterType(this);
			}
			public override void Unregister()
			{
				SoapMessageValidator.UnregisterType(this);
			}
		}
		public override Components.ComponentDescriptor GetComponentDescriptor()
		{
			return ComponentFactory.Instance;
		}
		/// <summary>
		/// The descriptor argument is not used; registration always goes through
		/// ComponentBase5.ComponentFactory._gf, and UnregisterType does the same.
		/// </summary>
		public static void RegisterType(Components.ComponentDescriptor Descriptor)
		{
			ComponentBase5.ComponentFactory._gf.Register();
		}
		public static void UnregisterType(Components.ComponentDescriptor Descriptor)
		{
			ComponentBase5.ComponentFactory._gf.Unregister();
		}
	}
}
