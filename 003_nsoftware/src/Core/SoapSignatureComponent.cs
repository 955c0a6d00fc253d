/*
 * Loads a SOAP message from a file, stream or byte array, lists the signatures it carries,
 * validates them, and lets callers read or edit elements chosen by XPath, saving the result to a
 * file, a stream or the SigningData bytes. Every public operation runs between BeginOperation and
 * EndOperation, which share the Flags counter: loading happens only when the outermost operation
 * starts, and saving only when it ends with changes. LoadSignatures builds one settings entry per
 * signature handler in message order, and ValidateSignature, RefreshSignatureInfo and the
 * reference callback all rely on that index match. While a signature is validated, the callback
 * supplies each reference's target from DataObjects, and results flow back through listener events
 * and the settings entries.
 */
namespace Core
{
	using System;

	public class SoapSignatureComponent : XmlSignatureWriter
	{
		/// <summary>
		/// Owned by this component: created in the constructor, emptied by ResetState3 and disposed
		/// in DisposeManaged. LoadInputDocument fills it from FXMLDocument.
		/// </summary>
		protected internal SBXMLSOAP.TElXMLSOAPMessage FSOAPMessage;
		/// <summary>
		/// Set by ValidateSignature just before the XAdES verifier is prepared, and used again for
		/// the BeforeVerifyXAdES intercept. ResetState3 and DisposeManaged drop it.
		/// </summary>
		protected internal SBXMLSOAP.TElXMLSOAPBaseSignatureHandler FSignatureHandler;

		/// <summary>
		/// Empties the message and forgets the last validated handler. The constructor calls it
		/// only after creating FSOAPMessage, because Clear needs the message to exist.
		/// </summary>
		internal void ResetState3()
		{
			this.FSOAPMessage.Clear();
			this.FSignatureHandler = null;
		}

		/// <summary>
		/// Reference-resolution handler that ValidateSignature attaches to each verifier. It first
		/// works out the signature ID and the namespace used for element IDs. It then finds the
		/// position of Reference in the sender's list and uses that position to pick the matching
		/// entry from DataObjects. That entry's TargetType decides whether the reference points to
		/// an element, to raw bytes, or to either one.
		/// </summary>
		protected internal void tsbXMLResolveReferenceEventCallback(object Sender, string URI, SBXMLSec.TElXMLReference Reference)
		{
			SoapSignatureSettings Sig;
			SignedXmlReference SigFile;
			SBXMLSec.TElXMLReferenceList References;
			SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler1;
			SBXMLSOAP.TElXMLSOAPBaseSignatureHandler Handler2;
			SBXMLCore.TElXMLDOMElement el;
			string ActualId, ActualNS;
			int I, Idx, Cnt;
			// For a signer, the ID stays empty and the namespace comes from the signature being
			// created. SignatureTypeCode 1 selects the first namespace; any other value selects
			// the second.
			if (Sender is SBXMLSig.TElXMLSigner)
			{
				References = (Sender as SBXMLSig.TElXMLSigner).References;
				ActualId = "";
				Sig = (SoapSignatureSettings)(object)this.NewSignature;
				if (Sig.SignatureTypeCode == 1)
				{
					ActualNS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
				}
				else
				{
					ActualNS = "http://schemas.xmlsoap.org/soap/security/2000-12";
				}
			}
			else
			{
				References = (Sender as SBXMLSig.TElXMLVerifier).References;
				ActualId = "";
				ActualNS = "";
				Cnt = (FSOAPMessage.SignatureHandlerCount - 1);
				I = 0;
				if (I <= Cnt)
				{
					// Cnt becomes the handler count, so the do-while visits 0 through count-1. It
					// is skipped entirely when the message has no handlers.
					Cnt += 1;
					do
					{
						Handler1 = FSOAPMessage[I];
						if (!((Handler1 as object) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
							ValueUtilities.ThrowWithCode(unchecked((int)0x02000004), "Unsupported signature type");
						Handler2 = (Handler1 as object) as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
						if ((Handler2.Verifier as object) == Sender)
						{
							// The matching entry's FullUri serves as the signature ID; when it is
							// set, the element checks below are relaxed.
							ActualId = this.NewSignatures.GetEntry(I).FullUri;
							if (((SoapSignatureSettings)(object)this.NewSignatures.GetEntry(I)).SignatureTypeCode == 1)
							{
								ActualNS = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
							}
							else
							{
								ActualNS = "http://schemas.xmlsoap.org/soap/security/2000-12";
							}
							break;
						}
						{
							I++;
						}
					} while (I != Cnt);
				}
			}
			((XmlSignatureWriter)this).BindActiveStores();
			((XmlSignatureWriter)this).ApplyInfoTypes(ActualId, 131072);
			// Reference is located by identity in the sender's list; Idx stays -1 when it is
			// absent.
			Idx = -1;
			Cnt = (References.Count - 1);
			I = 0;
			if (I <= Cnt)
			{
				Cnt += 1;
				do
				{
					if ((References[I] as object) == (Reference as object))
					{
						Idx = I;
						break;
					}
					{
						I++;
					}
				} while (I != Cnt);
			}
			// Positions with no entry in CurrentReferences are left as they are. For example, with
			// three references and two entries, the third one returns here.
			if (Idx < 0 || Idx >= this.CurrentReferences.Count)
			{
				return;
			}
			// The listener sees the position and URI first. The bound is checked again afterwards,
			// and the method returns if the count no longer covers Idx.
			this.RaiseResolveReference(Idx, URI);
			if (Idx >= this.CurrentReferences.Count)
			{
				return;
			}
			SigFile = this.DataObjects.GetReference(Idx);
			// TargetType 0 uses an element when CustomPrefix is non-empty, looking it up as an
			// element path, and falls back to raw data otherwise. TargetType 1 uses only the
			// element, and TargetType 2 only the data.
			if (SigFile.TargetType == 0)
			{
				if (!ValueUtilities.IsNullOrEmptyString(SigFile.CustomPrefix))
				{
					el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, SigFile.CustomPrefix, this.Namespaces);
					// A missing element is an error only when no signature ID was found. With an
					// ID present, URINode is set to whatever the lookup returned.
					if (ValueUtilities.IsNullOrEmptyString(ActualId) && !StreamUtils.IsNotNull(el))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x02600008), "XML element not found: " + SigFile.CustomPrefix);
					}

					Reference.URINode = el;
					// An ID from ValueMode is written only when three things hold: no signature ID
					// was found, ValueMode is non-empty, and the element has no ID yet in
					// ActualNS. An existing ID is therefore never overwritten.
					if (ValueUtilities.IsNullOrEmptyString(ActualId) && !ValueUtilities.IsNullOrEmptyString(SigFile.ValueMode) && ValueUtilities.IsNullOrEmptyString(XmlSignatureHelper.GetElementId(el, "", ActualNS)))
					{
						XmlSignatureHelper.SetElementId(el, SigFile.ValueMode, "", ActualNS);
					}
				}
				else
				{
					// Non-empty bytes are cloned so the reference gets its own array. With no
					// bytes, only a set EmptyURIData flag is carried over.
					byte[] uriData = SigFile.UriData;
					int uriDataLength = uriData != null ? uriData.Length : 0;
					if (uriDataLength > 0)
					{
						Reference.URIData = (byte[])(SigFile.UriData.Clone());
					}
					else if (SigFile.NativeReference.EmptyURIData)
					{
						Reference.EmptyURIData = SigFile.NativeReference.EmptyURIData;
					}
				}
			}
			else if (SigFile.TargetType == 1)
			{
				// Same element lookup and ID rules as the element case of TargetType 0, but with
				// no data fallback.
				if (!ValueUtilities.IsNullOrEmptyString(SigFile.CustomPrefix))
				{
					el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, SigFile.CustomPrefix, this.Namespaces);
					if (ValueUtilities.IsNullOrEmptyString(ActualId) && !StreamUtils.IsNotNull(el))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x02600008), "XML element not found: " + SigFile.CustomPrefix);
					}

					Reference.URINode = el;
					if (ValueUtilities.IsNullOrEmptyString(ActualId) && !ValueUtilities.IsNullOrEmptyString(SigFile.ValueMode) && ValueUtilities.IsNullOrEmptyString(XmlSignatureHelper.GetElementId(el, "", ActualNS)))
					{
						XmlSignatureHelper.SetElementId(el, SigFile.ValueMode, "", ActualNS);
					}
				}
			}
			else if (SigFile.TargetType == 2)
			{
				// Data-only target: UriData is cloned when non-empty; otherwise a set EmptyURIData
				// flag is carried over.
				byte[] uriData = SigFile.UriData;
				int uriDataLength = uriData != null ? uriData.Length : 0;
				if (uriDataLength > 0)
				{
					Reference.URIData = (byte[])(SigFile.UriData.Clone());
				}
				else if (SigFile.NativeReference.EmptyURIData)
				{
					Reference.EmptyURIData = SigFile.NativeReference.EmptyURIData;
				}
			}
		}

		/// <summary>
		/// The three Raise methods forward to the listener, cast to IMessageEvents2, only when a
		/// listener is set; with no listener they do nothing.
		/// </summary>
		protected internal virtual void RaiseMessageLoaded(bool[] cancel)
		{
			if (this.Listener != null)
				((object)this.Listener as IMessageEvents2).FireMessageLoaded(cancel);
		}

		protected internal virtual void RaiseResolveReference(int index, string uri)
		{
			if (this.Listener != null)
				((object)this.Listener as IMessageEvents2).FireResolveReference(index, uri);
		}

		protected internal virtual void RaiseReferenceValidated(int index, string id, string uri, string refType, bool valid)
		{
			if (this.Listener != null)
				((object)this.Listener as IMessageEvents2).FireReferenceValidated(index, id, uri, refType, valid);
		}

		/// <summary>
		/// Posts a MessageLoaded notification, then gives the listener a one-element flag array it
		/// can set to cancel. A true value aborts with a cancellation error.
		/// </summary>
		protected internal void NotifyMessageLoaded()
		{
			this.NotifyNotification("MessageLoaded", "");
			bool retVal = false;
			bool[] cancelFlag = ValueUtilities.PackBool(retVal);
			this.RaiseMessageLoaded(cancelFlag);
			retVal = ValueUtilities.UnpackBool(cancelFlag);

			if (retVal)
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100006), "Cancelled by the user");

			}
		}

		/// <summary>
		/// Reads the input into FXMLDocument and parses it into FSOAPMessage. ServerUrl serves as
		/// the input file path and CertificateStream as the input stream. At most one of them may
		/// be given, and the RawCertificate bytes are used when neither is. ProxyHost and
		/// InputStream2 are the output file and stream; their conflict is checked here as well, so
		/// it fails before any loading.
		/// </summary>
		protected internal void LoadInputDocument()
		{
			// Loading is allowed only when no operation is in progress.
			if (this.Flags > 0)
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100003), "Invalid component state");

			}

			if ((ValueUtilities.IsNullOrEmptyString(this.ServerUrl) && this.CertificateStream == null) && (this.RawCertificate == null || this.RawCertificate.Length == 0))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100002), "Neither input filename nor an input stream have been provided");

			}

			if (!ValueUtilities.IsNullOrEmptyString(this.ServerUrl) && (this.CertificateStream != null))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100002), "Either input filename or input stream should be specified, but not both");

			}

			if (!ValueUtilities.IsNullOrEmptyString(this.ServerUrl) && !System.IO.File.Exists(this.ServerUrl))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x02000001), "The input file does not exist");

			}

			if (!ValueUtilities.IsNullOrEmptyString(this.ProxyHost) && (this.InputStream2 != null))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100002), "Either output filename or output stream should be specified, but not both");

			}

			// Errors of the library's own base type pass through unchanged; any other exception is
			// wrapped with a load-failure message.
			try
			{
				if (!ValueUtilities.IsNullOrEmptyString(this.ServerUrl))
				{
					this.FXMLDocument.LoadFromFile(this.ServerUrl, this.ElementPrefixText, this.NormalizeNewLines);
					this.RaiseIntercept(0, this.Label + "." + "AfterLoadDocument" + "." + "XMLDocument", this.FXMLDocument);
					// Whitespace is stripped before the SOAP parse, so the message is built from
					// the cleaned tree.
					if (this.StripWhitespace)
					{
						XmlSignatureHelper.StripWhitespace(this.FXMLDocument);
					}

					this.FSOAPMessage.LoadFromXML(this.FXMLDocument);
				}
				else
				{
					// Example: with no path, no stream and a 10-byte RawCertificate, a memory
					// stream is built over those bytes. Only a stream built here is disposed in
					// the finally block; a caller's stream is left open.
					System.IO.Stream stream = (this.CertificateStream == null) ? StreamUtils.CreateMemoryStream(this.RawCertificate) : this.CertificateStream;
					try
					{
						this.FXMLDocument.LoadFromStream(stream, this.ElementPrefixText, this.NormalizeNewLines);
						this.RaiseIntercept(0, this.Label + "." + "AfterLoadDocument" + "." + "XMLDocument", this.FXMLDocument);
						if (this.StripWhitespace)
						{
							XmlSignatureHelper.StripWhitespace(this.FXMLDocument);
						}

						this.FSOAPMessage.LoadFromXML(this.FXMLDocument);
					}
					finally
					{
						if (stream != null && ((object)stream != (object)this.CertificateStream))
						{
							object obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
							stream = (System.IO.Stream)obj;
						}
					}
				}

				this.RaiseIntercept(0, this.Label + "." + "AfterLoadMessage" + "." + "SOAPMessage", this.FSOAPMessage);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to load the message");

			}
		}

		/// <summary>
		/// Writes FXMLDocument to the ProxyHost file or to InputStream2. When neither is set, it
		/// writes to a memory stream whose bytes become SigningData. The BeforeSave intercepts run
		/// after WriteBOM is applied and before anything is written.
		/// </summary>
		protected internal void SaveOutputDocument()
		{
			if (this.Flags > 0)
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100003), "Invalid component state");

			}

			if (!ValueUtilities.IsNullOrEmptyString(this.ProxyHost) && (this.InputStream2 != null))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x00100002), "Either output filename or output stream should be specified, but not both");

			}

			try
			{
				this.FXMLDocument.WriteBOM = this.WriteBom;
				this.RaiseIntercept(0, this.Label + "." + "BeforeSaveMessage" + "." + "SOAPMessage", this.FSOAPMessage);
				this.RaiseIntercept(0, this.Label + "." + "BeforeSaveDocument" + "." + "XMLDocument", this.FXMLDocument);
				if (!ValueUtilities.IsNullOrEmptyString(this.ProxyHost))
				{
					this.FXMLDocument.SaveToFile(this.ProxyHost, unchecked((short)(0)), this.ElementPrefixText);
				}
				else
				{
					// The temporary memory stream is disposed after its bytes are read; a caller's
					// InputStream2 is left open.
					System.IO.Stream stream = (this.InputStream2 == null) ? (new System.IO.MemoryStream() as System.IO.Stream) : this.InputStream2;
					try
					{
						this.FXMLDocument.SaveToStream(stream, unchecked((short)(0)), this.ElementPrefixText);
						if (this.InputStream2 == null)
						{
							this.SigningData = StreamUtils.ReadAllBytes(stream);
						}
					}
					finally
					{
						if ((object)stream != (object)this.InputStream2)
						{
							object obj = stream;
							ValueUtilities.DisposeAndNull(ref obj);
							stream = (System.IO.Stream)obj;
						}
					}
				}
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to save the message");

			}
		}

		/// <summary>
		/// Flags counts nested operations. Only the outermost call, at Flags 0, loads the document
		/// and its signatures and raises MessageLoaded. When Closing is set and signatures exist,
		/// it also validates them all. The counter is raised only after this succeeds, so a failed
		/// load leaves it unchanged, and callers that run BeginOperation before their try skip
		/// EndOperation.
		/// </summary>
		protected internal void BeginOperation()
		{
			if (this.Flags == 0)
			{
				this.LoadInputDocument();
				try
				{
					this.LoadSignatures();
					this.NotifyMessageLoaded();
					if ((this.Closing && (this.NewSignatures.Count > 0)))
					{
						this.ValidateAllSignatures();
					}
				}
				catch (SecureBlackboxErrorBase)
				{
					throw;
				}
				catch (Exception ex)
				{
					StreamUtils.ThrowWithMessage(ex, "Failed to load the file");

				}
			}

			this.Flags++;
		}

		/// <summary>
		/// Example: two nested operations take Flags from 0 to 1 to 2. The inner end goes back to 1
		/// and never saves; the outer end goes to 0 and saves only if its save flag is true. An
		/// extra call is pulled back to 0 instead of going negative.
		/// </summary>
		protected internal void EndOperation(bool save)
		{
			this.Flags--;
			if (this.Flags == 0 && save)
			{
				this.SaveOutputDocument();

			}

			if (this.Flags < 0)
			{
				this.Flags = 0;
			}
		}

		/// <summary>
		/// Builds the settings entry for the handler at index and appends it, so entries stay in
		/// handler order. Certificate and reference details are read only when the handler has a
		/// verifier. XAdES details, revocation data and timestamps are read only when it has a
		/// XAdES processor.
		/// </summary>
		protected internal void ExtractSignatureInfo(int index)
		{
			if (index < 0 || index >= this.FSOAPMessage.SignatureHandlerCount)
			{
				ValueUtilities.ThrowError("Index out of bounds");

			}

			var h = this.FSOAPMessage[index];
			if (!((h as object) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x02000004), "Unsupported signature type");

			}

			var cl = (h as object) as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			var x = new SoapSignatureSettings();
			this.NewSignatures.AppendReference(x);
			x.Validator = this;
			x.XmlElement = XmlSignatureHelper.GetElementXPointer(cl.XMLElement, this.Namespaces);
			if ((StreamUtils.IsNotNull(cl.Verifier)))
			{
				this.ExtractXMLInfo(cl.Verifier, x);
				this.ExtractReferences(x, cl.References);
			}

			var base_ = (SBXMLAdESIntf.TElXAdESVerifier)(object)cl.XAdESProcessor;
			if ((StreamUtils.IsNotNull(base_)))
			{
				this.SetupXAdESVerifierEvents(base_);
				this.ExtractXAdESInfo(base_, x);
				this.ExtractRevInfo(base_, x);
				this.ExtractTimestamps(index, base_);
				this.ExtractRuntimeXAdESInfo(base_, x);
			}

			this.ExtractHandlerInfo(cl, x);
		}

		/// <summary>
		/// Rebuilds every collection derived from the message. Embedded certificates, CRLs, OCSP
		/// responses, signature entries and timestamps are cleared first, so a reload after an edit
		/// leaves no stale or duplicate entries.
		/// </summary>
		protected internal void LoadSignatures()
		{
			((XmlSignatureWriter)this).BindActiveStores();
			this.EmbeddedCertificates.Clear();
			this.EmbeddedCrls.Clear();
			this.EmbeddedOcsps.Clear();
			this.NewSignatures.Clear();
			this.ActiveNewSignature = this.NewSignature;
			this.Timestamps.Clear();
			int Cnt, I;
			Cnt = (FSOAPMessage.SignatureHandlerCount - 1);
			I = 0;
			if (I <= Cnt)
			{
				Cnt += 1;
				do
				{
					this.ExtractSignatureInfo(I);
					I++;
				} while (I != Cnt);
			}

			// Cleared here. ValidateAllSignatures sets it before checking, and ValidateSignature
			// clears it on any failure.
			this.ClientAuthRequestedFlag = false;
			this.NotifyNotification("SignaturesLoaded", "");
		}

		/// <summary>
		/// Re-reads XAdES, revocation and timestamp data into the existing entry at index instead
		/// of appending a new one. Handlers without a XAdES processor are left as they are.
		/// </summary>
		protected internal void RefreshSignatureInfo(int index)
		{
			if (index < 0 || index >= this.FSOAPMessage.SignatureHandlerCount)
			{
				ValueUtilities.ThrowError("Index out of bounds");

			}

			var h = this.FSOAPMessage[index];
			if (!((h as object) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x02000004), "Unsupported signature type");

			}

			var cl = (h as object) as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			var base_ = (SBXMLAdESIntf.TElXAdESVerifier)(object)cl.XAdESProcessor;
			if ((StreamUtils.IsNotNull(base_)))
			{
				var x = this.SignatureList.GetSettingsAt(index);
				this.ExtractXAdESInfo(base_, x);
				this.ExtractRevInfo(base_, x);
				var sig = x.FullUri;
				int Idx;
				// Old timestamps of this signature, meaning those whose ParentEntity equals its
				// FullUri, are removed walking from the end, so RemoveAt never shifts an item not
				// yet visited. For example, with matches at 1 and 3, item 3 is removed first and
				// item 1 stays at position 1. ExtractTimestamps then adds the current ones.
				int Stop = 0;
				Idx = this.Timestamps.Count - 1;
				if (Idx >= Stop)
				{
					Stop -= 1;
					do
					{
						if (SBStrUtils.__Global.StringEquals(this.Timestamps.GetItemAt(Idx).ParentEntity, sig))
						{
							this.Timestamps.RemoveAt(Idx);
						}
						Idx--;
					} while (Idx != Stop);
				}

				this.ExtractTimestamps(index, base_);
				this.ExtractRuntimeXAdESInfo(base_, x);
			}
		}

		/// <summary>
		/// Handlers of the WSS handler type get SignatureType 1; every other base handler gets 2.
		/// </summary>
		protected internal void ExtractHandlerInfo(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler Handler, SoapSignatureSettings ASignature)
		{
			if ((Handler as object) is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
			{
				ASignature.SignatureType = (byte)(1);
			}
			else
			{
				ASignature.SignatureType = (byte)(2);
			}
		}

		/// <summary>
		/// Validates the signature at index, which must match a NewSignatures entry. It finds a
		/// signer certificate and lets the listener decide, through SignatureFound, whether to
		/// check the signature and the chain. It then runs the handler's validation with the
		/// reference callback attached, maps the outcome to SignatureValidityState and reports each
		/// reference. XAdES or chain checks follow only for a valid signature.
		/// </summary>
		protected internal void ValidateSignature(int index)
		{
			var handler = FSOAPMessage[index];
			if (!((handler as object) is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x02000004), "Unsupported signature type");

			}

			var h = (handler as object) as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
			ActiveNewSignature = NewSignatures.GetEntry(index);
			var sig = ((SoapSignatureSettingsList)(object)this.NewSignatures).GetSettingsAt(index);
			sig.ResetChainState();
			// Hooking the callback makes the reference targets come from this component's
			// DataObjects while the verifier runs.
			h.Verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(this.tsbXMLResolveReferenceEventCallback);
			SBXMLSec.TElXMLKeyInfoX509Data DataX509;
			SBXMLSec.TElXMLReference r;
			SBCustomCertStorage.TElCertificateLookup lu;
			CertificateEntry nc = null;
			DataX509 = null;
			SBXMLAdESIntf.TElXAdESVerifier XAdESI;
			// A certificate carried in the handler is used first. Otherwise, the first X509Data
			// item in KeyInfo is used to look the certificate up among the known certificates.
			if (h.Certificates.Count > 0)
			{
				sig.ResultCode = this.RegisterEmbeddedCertificate(h.Certificates[0]);
				nc = this.EmbeddedCertificates[sig.ResultCode];
			}
			else
			{
				int Last = (h.Verifier.Signature.KeyInfo.Count - 1);

				for (int i = 0; i <= Last; i++)
				{
					if ((h.Verifier.Signature.KeyInfo[i] as object) is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						DataX509 = (h.Verifier.Signature.KeyInfo[i] as object) as SBXMLSec.TElXMLKeyInfoX509Data;
						break;
					}
				}
				if ((StreamUtils.IsNotNull(DataX509)))
				{
					lu = new SBCustomCertStorage.TElCertificateLookup(null);
					try
					{
						// Issuer and serial take precedence over the subject key identifier, and
						// only the first value of either is used. The known certificates are
						// copied to the native store before each search. A miss leaves nc null.
						if (DataX509.IssuerSerialCount > 0)
						{
							lu.Criteria = unchecked((int)0x0000401);
							lu.IssuerRDN.Assign(DataX509[0]);
							lu.SerialNumber = (byte[])(DataX509.get_SerialNumbers(0).Clone());
							lu.Options = 3;
							this.CopyKnownCertificates();
							int Idx;
							Idx = this.FNativeKnownCertificates.FindFirst(lu);
							if (Idx >= 0) nc = this.KnownCertificateList[Idx];
						}
						else if (DataX509.SKICount > 0)
						{
							lu.Criteria = unchecked((int)0x0000080);
							lu.SubjectKeyIdentifier = (byte[])(DataX509.get_SKIs(0).Clone());
							lu.Options = 3;
							this.CopyKnownCertificates();
							int Idx;
							Idx = this.FNativeKnownCertificates.FindFirst(lu);
							if (Idx >= 0) nc = this.KnownCertificateList[Idx];
						}
					}
					finally
					{
						object obj = lu;
						ValueUtilities.DisposeAndNull(ref obj);
						lu = (SBCustomCertStorage.TElCertificateLookup)obj;
					}
				}
			}

			// Details of a found certificate are copied into the entry before the SignatureFound
			// event.
			if ((StreamUtils.IsNotNull(nc)))
			{
				sig.Label2 = nc.SubjectDn;
				sig.Reference = nc.IssuerDn;
				sig.Data2 = nc.SerialNumber;
				sig.Payload = nc.SubjectKeyId;
			}

			bool ValidateSig = true;
			bool ValidateChain = true;
			bool[] Int1 = ValueUtilities.PackBool(ValidateSig);
			bool[] Int2 = ValueUtilities.PackBool(ValidateChain);
			// The event gets the certificate data when a certificate was found, and otherwise
			// whatever the X509Data names. With no X509Data at all, it gets empty values. If
			// X509Data exists but holds neither an issuer-serial pair nor a key identifier, and no
			// certificate was found, validation stops with an error.
			if ((StreamUtils.IsNotNull(nc)))
			{
				this.NotifySignatureFound(index, sig.FullUri, sig.Reference2, sig.Data, sig.Payload2, (StreamUtils.IsNotNull(nc)), Int1, Int2);
			}
			else if (!(StreamUtils.IsNotNull(DataX509)))
			{
				this.NotifySignatureFound(index, sig.FullUri, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, Int1, Int2);
			}
			else if (DataX509.IssuerSerialCount > 0)
			{
				this.NotifySignatureFound(index, sig.FullUri, DataX509[0].SaveToDNString(), DataX509.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, Int1, Int2);
			}
			else if (DataX509.SKICount > 0)
			{
				this.NotifySignatureFound(index, sig.FullUri, "", SBUtils.__Global.EmptyArray(), DataX509.get_SKIs(0), false, Int1, Int2);
			}
			else
			{
				ValueUtilities.ThrowWithCode(unchecked((int)0x02000002), "Invalid key type");

			}

			ValidateSig = ValueUtilities.UnpackBool(Int1);
			ValidateChain = ValueUtilities.UnpackBool(Int2);
			// When the listener turns signature checking off, the state is 3 if no certificate was
			// found and 1 if one was, and ClientAuthRequestedFlag is cleared.
			if (!ValidateSig)
			{
				if (!(StreamUtils.IsNotNull(nc)))
				{
					sig.SignatureValidityState = (byte)(3);
				}
				else
				{
					sig.SignatureValidityState = (byte)(1);
				}

				this.ClientAuthRequestedFlag = false;
				return;
			}

			this.FSignatureHandler = h;
			XAdESI = (SBXMLAdESIntf.TElXAdESVerifier)(object)FSignatureHandler.XAdESProcessor;
			this.SetupXAdESVerifier(XAdESI);
			this.RaiseIntercept(0, this.Label + "." + "AfterPrepareVerifier" + "." + "XAdESVerifier", XAdESI);
			SBXMLSec.TElXMLKeyInfoHMACData HmacDataLocal = null;
			// SignatureMethodType 1 is checked with a key object built from a copy of HmacKey. The
			// finally block detaches and disposes it whether Validate succeeds or throws.
			if (h.Verifier.SignatureMethodType == 1)
			{
				HmacDataLocal = new SBXMLSec.TElXMLKeyInfoHMACData(true);
				HmacDataLocal.Key.Key = (byte[])(HmacKey.Clone());
				h.Verifier.KeyData = HmacDataLocal;
			}
			SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus ValRes;
			try
			{
				this.RaiseIntercept(0, this.Label + "." + "BeforeValidateSignature" + "." + "SOAPSignatureHandler", h);
				ValRes = h.Validate();
			}
			finally
			{
				if ((h.Verifier.SignatureMethodType == 1))
				{
					h.Verifier.KeyData = null;
					object obj = HmacDataLocal;
					ValueUtilities.DisposeAndNull(ref obj);
					HmacDataLocal = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
				}
			}

			// A NoKey result gets one retry against the known certificates. A second NoKey ends
			// the method with state 3, skipping the reference events and SignatureValidated.
			if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
			{
				this.CopyKnownCertificates();
				ValRes = h.Validate(this.FNativeKnownCertificates);
				if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
				{
					sig.SignatureValidityState = (byte)(3);
					return;
				}
			}

			SetSignatureSignerCertificate(sig, h.SignerCertificate);
			// Status mapping: Valid gives 0, InvalidSignature 2, InvalidReferenceDigest 5, NoKey
			// 3, and anything else 4.
			if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
			{
				sig.SignatureValidityState = (byte)(0);
			}
			else if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
			{
				sig.SignatureValidityState = (byte)(2);
			}
			else if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
			{
				sig.SignatureValidityState = (byte)(5);
			}
			else if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
			{
				sig.SignatureValidityState = (byte)(3);
			}
			else
			{
				sig.SignatureValidityState = (byte)(4);
			}

			// With a XAdES processor and a valid core signature, the XAdES info is extracted. When
			// the signature level allows it, a XAdES check with both flags false can still demote
			// the state to 2.
			if ((StreamUtils.IsNotNull(XAdESI)))
			{
				this.RaiseIntercept(0, this.Label + "." + "AfterPrepareVerifier" + "." + "XAdESVerifier", XAdESI);
				if (sig.SignatureValidityState == 0)
				{
					this.ExtractXAdESInfo(XAdESI, sig);
					if ((TspHelpers.IsAllowedChar(sig.AdesSignatureLevels) && !this.VerifyXAdES(XAdESI, index, sig, false, false)))
					{
						sig.SignatureValidityState = (byte)(2);
					}
				}
			}
			else
			{
				this.ExtractXAdESInfo(XAdESI, sig);
			}

			// After a Valid result, every reference is reported as valid. Position fi links a
			// reference to a CurrentReferences entry only while it is below the count of
			// ExtraSettings; past that, -1 is used. Example: with 3 references and 2 settings, the
			// third reference is reported with -1 and nothing is marked.
			if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
			{
				int Cnt = (h.References.Count - 1);
				int I = 0;
				if (I <= Cnt)
				{
					Cnt += 1;
					do
					{
						int fi = I;
						if (fi >= sig.ExtraSettings.Count)
						{
							fi = -1;
						}

						((XmlSignatureWriter)this).BindActiveStores();
						((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
						r = h.References[I];
						if (fi >= 0)
						{
							this.CurrentReferences.GetReference(fi).IsCached = true;
						}

						this.RaiseReferenceValidated(fi, r.ID, r.URI, r.RefType, true);
						I++;
					} while (I != Cnt);
				}
			}
			else if (ValRes == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
			{
				// After a digest failure, each reference is checked on its own, so the events show
				// which ones failed; IsCached takes that per-reference result.
				int Cnt = (h.References.Count - 1);
				int I = 0;
				if (I <= Cnt)
				{
					Cnt += 1;
					do
					{
						int fi = I;
						if (fi >= sig.ExtraSettings.Count)
						{
							fi = -1;
						}

						((XmlSignatureWriter)this).BindActiveStores();
						((XmlSignatureWriter)this).ApplyInfoTypes(sig.FullUri, 131072);
						r = h.References[I];
						bool ValRes2 = h.Verifier.ValidateReference(r);
						if (fi >= 0)
						{
							this.CurrentReferences.GetReference(fi).IsCached = ValRes2;
						}

						this.RaiseReferenceValidated(I, r.ID, r.URI, r.RefType, ValRes2);
						I++;
					} while (I != Cnt);
				}
			}

			// SignatureValidated gets a cancel flag; setting it aborts with a cancellation error.
			bool[] cancelFlag = ValueUtilities.PackBool(false);
			this.NotifySignatureValidated(index, sig.FullUri, sig.Reference2, sig.Data, sig.Payload2, sig.SignatureValidityState, cancelFlag);
			if ((ValueUtilities.UnpackBool(cancelFlag)))
			{
				TspHelpers.ThrowCancelled();
			}

			// Only a valid signature goes further. XAdES-capable levels get a full XAdES check
			// that is passed ValidateChain; others get a plain chain check if one was requested.
			// The native storages are filled before either check and cleared after it, even on
			// failure.
			if ((sig.SignatureValidityState == 0))
			{
				if ((TspHelpers.IsAllowedChar(sig.AdesSignatureLevels)))
				{
					this.RaiseIntercept(0, this.Label + "." + "BeforeVerifyXAdES" + "." + "SOAPSignatureHandler", FSignatureHandler);
					this.RaiseIntercept(0, this.Label + "." + "BeforeVerifyXAdES" + "." + "XAdESVerifier", XAdESI);
					this.CopyStoragesToNative();
					try
					{
						this.VerifyXAdES(XAdESI, index, sig, ValidateChain, true);
					}
					finally
					{
						this.ClearNativeStorages();
					}
				}
				else if (ValidateChain)
				{
					this.CopyStoragesToNative();
					try
					{
						this.VerifyChain(index, sig, h.SignerCertificate, h.Certificates);
					}
					finally
					{
						this.ClearNativeStorages();
					}
				}
			}

			// Any non-zero signature or chain result clears the flag, so it stays true only if
			// every checked signature passes.
			if ((sig.SignatureValidityState != 0) || (sig.ChainValidityResult != 0))
			{
				this.ClientAuthRequestedFlag = false;
			}
		}

		/// <summary>
		/// Validates every handler in order, with one certificate validator attached to
		/// ChainValidator for the whole run. The finally block detaches and disposes the validator,
		/// restores ActiveNewSignature and rebinds the stores, even if a validation throws.
		/// </summary>
		protected internal void ValidateAllSignatures()
		{
			// Starts as true; a signature whose signature state or chain result is non-zero
			// clears it.
			this.ClientAuthRequestedFlag = true;
			this.FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
			try
			{
				this.ChainValidator.Attach(FCertificateValidator);
				int Cnt, I;
				Cnt = (FSOAPMessage.SignatureHandlerCount - 1);
				I = 0;
				if (I <= Cnt)
				{
					Cnt += 1;
					do
					{
						this.ValidateSignature(I);
						I++;
					} while (I != Cnt);
				}
			}
			finally
			{
				this.ActiveNewSignature = this.NewSignature;
				this.ChainValidator.Detach(FCertificateValidator);
				object obj = FCertificateValidator;
				ValueUtilities.DisposeAndNull(ref obj);
				FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)obj;
				((XmlSignatureWriter)this).BindActiveStores();
			}
		}

		/// <summary>
		/// Makes the inherited signature list hold SOAP settings, which the casts in
		/// GetSignatureList and ValidateSignature depend on.
		/// </summary>
		protected internal override ConfigEntryList CreateSignatureList()
		{
			return new SoapSignatureSettingsList();
		}

		public SoapSignatureSettingsList GetSignatureList()
		{
			return (SoapSignatureSettingsList)(object)this.ActiveSignatures;
		}

		protected internal override string GetConfig(string name)
		{
			return base.GetConfig(name);
		}

		protected internal override void SetConfig(string name, string value)
		{
			base.SetConfig(name, value);
		}

		/// <summary>
		/// Resets the base state first, then this class's message and handler.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			this.ResetState3();
		}

		public SoapSignatureComponent(object owner, object context) : base(owner, context)
		{
			this.FSOAPMessage = new SBXMLSOAP.TElXMLSOAPMessage(null);
			this.ResetState3();
			// Also runs the SOAP security initializer of the signing library.
			SBXMLSOAPSecurity.__Global.Initialize();
		}

		/// <summary>
		/// Disposes the owned message and drops the handler reference before the base class
		/// releases its own resources.
		/// </summary>
		public override void DisposeManaged()
		{
			object obj = this.FSOAPMessage;
			ValueUtilities.DisposeAndNull(ref obj);
			FSOAPMessage = (SBXMLSOAP.TElXMLSOAPMessage)obj;
			this.FSignatureHandler = null;
			base.DisposeManaged();
		}

		/// <summary>
		/// Register and Unregister hand the singleton factory to RegisterFactory2 and
		/// UnregisterFactory2. These open or close the handler factory kept in Factory2.Instance5.
		/// </summary>
		public static void RegisterClass()
		{
			SoapSignatureComponent.RegisterFactory2(SoapSignatureComponent.ComponentFactory.Instance9);

		}

		public static void UnregisterClass()
		{
			SoapSignatureComponent.UnregisterFactory2(SoapSignatureComponent.ComponentFactory.Instance9);

		}

		/// <summary>
		/// Revalidates one signature chosen by label. The label is converted to a sequence name and
		/// looked up in NewSignatures, and an unknown label raises an error. The operation ends
		/// without saving, and ActiveNewSignature is restored even when validation fails.
		/// </summary>
		[MethodInfoAttribute("Revalidate")]
		public void RevalidateSignature(string label)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				this.BeginOperation();
				try
				{
					int i = this.NewSignatures.IndexOfName(TspHelpers.ToSequenceName(label));
					if (i < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}

					this.ValidateSignature(i);
				}
				finally
				{
					this.ActiveNewSignature = this.NewSignature;
					this.EndOperation(false);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}
		}

		/// <summary>
		/// The XML read methods share one pattern: clear SigningData, open an operation, and find
		/// the element by XPath with the configured namespaces. They fail with an invalid-value
		/// error when nothing matches, and close without saving. Here the element is serialized
		/// canonically using RawTreeMode and the configured canonicalization method.
		/// </summary>
		[MethodInfoAttribute("GetOuterXML")]
		public string GetOuterXML(string xPath)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				this.BeginOperation();
				try
				{
					var el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, xPath, this.Namespaces);
					if (!(StreamUtils.IsNotNull(el)))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x00100004), "Invalid value");

					}

					return SBXMLUtils.__Global.XMLStringToString(el.GetOuterXMLCanonical(this.RawTreeMode, XmlSignatureHelper.ParseCanonicalizationMethod(this.CanonicalizationMethod)));
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}

			return default(string);
		}

		/// <summary>
		/// Same as GetOuterXML, but returns only the element's canonical content, without its own
		/// tags.
		/// </summary>
		[MethodInfoAttribute("GetInnerXML")]
		public string GetInnerXML(string xPath)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				this.BeginOperation();
				try
				{
					var el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, xPath, this.Namespaces);
					if (!(StreamUtils.IsNotNull(el)))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x00100004), "Invalid value");

					}

					return SBXMLUtils.__Global.XMLStringToString(el.GetInnerXMLCanonical(this.RawTreeMode, XmlSignatureHelper.ParseCanonicalizationMethod(this.CanonicalizationMethod)));
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}

			return default(string);
		}

		/// <summary>
		/// Replaces the element's content and ends the operation with modified set, so the
		/// outermost EndOperation saves the document. When the call is nested in another operation
		/// (Flags above 1), signatures are reloaded at once so the entries reflect the edited tree.
		/// </summary>
		[MethodInfoAttribute("SetInnerXML")]
		public void SetInnerXML(string xPath, string value)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				// Stays false if the lookup or the edit throws, so a failed edit is not saved.
				bool modified = false;
				this.BeginOperation();
				try
				{
					var el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, xPath, this.Namespaces);
					if (!(StreamUtils.IsNotNull(el)))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x00100004), "Invalid value");

					}

					el.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
					if (this.Flags > 1)
					{
						this.LoadSignatures();
					}

					modified = true;
				}
				finally
				{
					this.EndOperation(modified);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}
		}

		/// <summary>
		/// Returns the element's text content, converted from the library's XML string type.
		/// </summary>
		[MethodInfoAttribute("GetTextContent")]
		public string GetTextContent(string xPath)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				this.BeginOperation();
				try
				{
					var el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, xPath, this.Namespaces);
					if (!(StreamUtils.IsNotNull(el)))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x00100004), "Invalid value");

					}

					return SBXMLUtils.__Global.XMLStringToString(el.TextContent);
				}
				finally
				{
					this.EndOperation(false);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}

			return default(string);
		}

		/// <summary>
		/// Text counterpart of SetInnerXML, with the same save and reload rules.
		/// </summary>
		[MethodInfoAttribute("SetTextContent")]
		public void SetTextContent(string xPath, string value)
		{
			this.SigningData = ValueUtilities.EmptyBytes();
			try
			{
				bool modified = false;
				this.BeginOperation();
				try
				{
					var el = XmlSignatureHelper.FindXMLElement(this.FXMLDocument, xPath, this.Namespaces);
					if (!(StreamUtils.IsNotNull(el)))
					{
						ValueUtilities.ThrowWithCode(unchecked((int)0x00100004), "Invalid value");

					}

					el.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
					if (this.Flags > 1)
					{
						this.LoadSignatures();
					}

					modified = true;
				}
				finally
				{
					this.EndOperation(modified);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");

			}
		}

		/// <summary>
		/// Same list as GetSignatureList, exposed as a property.
		/// </summary>
		public SoapSignatureSettingsList SignatureList
		{
			get
			{
				return this.GetSignatureList();
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return ComponentFactory.Instance9;
		}

		public static void RegisterFactory2(ComponentBase.ValueConverter factory)
		{
			((XAdESSignatureHandler.HandlerFactory)XmlSignatureWriter.Factory2.Instance5).Open2();
		}

		public static void UnregisterFactory2(ComponentBase.ValueConverter factory)
		{
			((XAdESSignatureHandler.HandlerFactory)XmlSignatureWriter.Factory2.Instance5).Close2();
		}

		/// <summary>
		/// Singleton factory that creates this component for an owner and a context. Instance9 is
		/// built once by the static constructor and is what GetConverter returns and what
		/// registration uses.
		/// </summary>
		public class ComponentFactory : XmlSignatureWriter.Factory2
		{
			public static readonly SoapSignatureComponent.ComponentFactory Instance9;

			protected internal ComponentFactory()
			{
			}

			static ComponentFactory()
			{
				Instance9 = new Core.SoapSignatureComponent.ComponentFactory();
			}

			public override Type GetComponentType()
			{
				return typeof(Core.SoapSignatureComponent);
			}

			public override object CreateComponent(object owner, object context)
			{
				return (object)new Core.SoapSignatureComponent(owner, context);
			}

			/// <summary>
			/// Open2 and Close2 route back to the static register and unregister methods.
			/// </summary>
			public override void Open2()
			{
				Core.SoapSignatureComponent.RegisterFactory2(this);
			}

			public override void Close2()
			{
				Core.SoapSignatureComponent.UnregisterFactory2(this);
			}
		}
	}
}
