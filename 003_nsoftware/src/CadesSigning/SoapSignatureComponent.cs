/*
 * Loads a SOAP message from a file, stream or byte array, exposes its signatures as a list of
 * SoapSignature items, validates them, and lets callers read or edit elements found by XPath
 * before the document is saved again. Every public action wraps its work in BeginOperation and
 * EndOperation. The outermost call loads the document, rebuilds the signature list and can
 * validate it, while nested calls reuse what is already loaded. The outermost EndOperation saves
 * only when asked. FXMLDocument and FSOAPMessage are shared by all these steps, and signature
 * items are kept in handler order, so one index addresses a handler, its item and its events.
 * During validation, each reference the verifier resolves is passed through a callback that
 * matches it to a ReferenceStore entry.
 */
namespace CadesSigning
{ 
    /// <summary>
    /// Adds SOAP message loading, signature extraction, validation and XPath-based element actions
    /// on top of the XML signature settings. It keeps the parsed message and the handler currently
    /// being verified.
    /// </summary>
    public class SoapSignatureComponent : XmlSignatureSettings
    {
        /// <summary>
        /// Current SOAP message. 
        /// </summary>
        protected internal SBXMLSOAP.TElXMLSOAPMessage FSOAPMessage;
        /// <summary>
        /// Current SOAP signature handler. 
        /// </summary>
        protected internal SBXMLSOAP.TElXMLSOAPBaseSignatureHandler FSignatureHandler;
        /// <summary>
        /// Handles OnResolveReference from a signer or verifier by finding the ReferenceStore entry
        /// that matches the pair (handler index, position of Reference in the sender's list), then
        /// attaching that entry's element or data to Reference. HandlerIndex stays -1 for a signer,
        /// and also for a verifier that no handler of FSOAPMessage owns. If no entry matches,
        /// Reference is left unchanged.
        /// </summary>
        protected internal void tsbXMLResolveReferenceEventCallback(object Sender, string URI, SBXMLSec.TElXMLReference Reference)
        {
            ReferenceItem Item;
            SBXMLSec.TElXMLReferenceList References;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler XMLHandler;
            SBXMLCore.TElXMLDOMElement Element;
            int HandlerIndex;
            int RefIndex;
            int j;
            int i;
            int tmp;
            // A signer always works on entries with HandlerIndex -1, so no handler search is
            // needed on this branch.
            if (Sender is SBXMLSig.TElXMLSigner)
            {
                References = (Sender as SBXMLSig.TElXMLSigner).References;
                HandlerIndex = -1;
            }
            else
            {
                References = ((SBXMLSig.TElXMLVerifier)Sender).References;
                HandlerIndex = -1;
                // Scans the message's handlers in order for the one whose Verifier is the sender;
                // the first match gives HandlerIndex. With zero handlers the loop body never runs.
                tmp = FSOAPMessage.SignatureHandlerCount - 1;
                i = 0;
                if (i <= tmp)
                {
                    do
                    {
                        Handler = FSOAPMessage[i];
                        // Any handler that is not a base signature handler reached before the
                        // match stops the resolution with an error. It cannot be skipped, because
                        // its Verifier property is needed for the comparison.
                        if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                            ErrorUtils.RaiseError(33554436, "Unsupported signature type");
                        XMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
                        
                        if (XMLHandler.Verifier == Sender)
                        {
                            HandlerIndex = i;
                            break;
                        }
                        i++;
                    }
                    while (!(i == tmp + 1));
                }
            }
            // Finds where Reference sits in the sender's own reference list. If it is absent,
            // RefIndex stays -1 and the search below finds nothing.
            RefIndex = -1;
            tmp = References.Count - 1;
            i = 0;
            if (i <= tmp)
            {
                do
                {
                    if (References[i] == Reference)
                    {
                        RefIndex = i;
                        break;
                    }
                    i++;
                }
                while (!(i == tmp + 1));
            }
            // Picks the RefIndex-th ReferenceStore entry whose HandlerIndex matches, counting only
            // matching entries. Example: HandlerIndex 1, RefIndex 2, and entries with handler
            // indexes [0,1,1,0,1] match at 1, 2 and 4. RefIndex drops 2, 1, 0, so j becomes 4. A
            // RefIndex of -1 never reaches 0 by decrementing, so j stays -1.
            j = -1;
            tmp = ReferenceStore.Count - 1;
            i = 0;
            if (i <= tmp)
            {
                do
                {
                    if (ReferenceStore.GetReference(i).HandlerIndex == HandlerIndex)
                    {
                        if (RefIndex == 0)
                        {
                            j = i;
                            break;
                        }
					    else
						    RefIndex--;
                    }
                    i++;
                }
                while (!(i == tmp + 1));
            }
            // Returns quietly when no entry was found, leaving the verifier's default resolution
            // of the URI in place.
            if (j < 0 || j >= ReferenceStore.Count)
                return;
            // Event handlers see the store index and the URI before the entry is read, so they can
            // still adjust the entry.
            NotifyResolveReference(j, URI);
            // The store size is checked again after the event, so GetReference is never called
            // with an index past the end of the store.
            if (j >= ReferenceStore.Count)
                return;
            Item = ReferenceStore.GetReference(j);
            // An entry with an XPath points at an element of the loaded document; otherwise it
            // carries raw bytes.
            if (!ErrorUtils.IsEmpty(Item.ElementXPath))
            {
                Element = XmlElementLocator.FindXMLElement(FXMLDocument, Item.ElementXPath, NamespaceStore);
                // A missing element is an error only when HandlerIndex is negative. For a verifier
                // owned by a handler, an XPath that matches nothing leaves Reference unchanged.
                if (HandlerIndex < 0 && Element == null)
                    ErrorUtils.RaiseError(39845896, "XML element not found: " + Item.ElementXPath);
				if (Element != null)
				{
					Reference.URINode = Element;
					// The entry's ElementId is written onto the element only when HandlerIndex is
					// negative and the element has no id yet; an existing id is never overwritten.
					if (HandlerIndex < 0 && !ErrorUtils.IsEmpty(Item.ElementId) && ErrorUtils.IsEmpty(SBXMLUtils.__Global.GetElementId(Element)))
                    	SBXMLUtils.__Global.SetElementId(Element, Item.ElementId);
				}                    
            }
            else
            {
                // A null or empty DataBytes array leaves Reference untouched; otherwise a copy
                // goes into URIData, so later changes to the entry do not affect the reference.
                if ((Item.DataBytes != null ? Item.DataBytes.Length : 0) > 0)
                    Reference.URIData = SBBufferUtils.__Global.CloneArray(Item.DataBytes);
            }
        }
        /// <summary>
        /// Forwards to the event sink only when one is set. Handlers report back by writing into
        /// the single-element ignore array.
        /// </summary>
        protected internal virtual void NotifyMessageLoaded(bool[] ignore)
        {
            if (EventSink != null)
                (EventSink as IMessageEvents).FireMessageLoaded(ignore);
        }
        /// <summary>
        /// Called from the reference callback with the ReferenceStore index, not the position of
        /// the reference in the verifier.
        /// </summary>
        protected internal virtual void NotifyResolveReference(int index, string uri)
        {
            if (EventSink != null)
                (EventSink as IMessageEvents).FireResolveReference(index, uri);
        }
        /// <summary>
        /// The index is the position within the handler's References list, and valid is the
        /// per-reference outcome.
        /// </summary>
        protected internal virtual void NotifyReferenceValidated(int index, string id, string uri, string refType, bool valid)
        {
            if (EventSink != null)
                (EventSink as IMessageEvents).FireReferenceValidated(index, id, uri, refType, valid);
        }
        /// <summary>
        /// Raises the notification first, then the event. A handler that sets the flag aborts the
        /// current load with a "Cancelled by the user" error, which propagates out of
        /// BeginOperation.
        /// </summary>
        protected internal void RaiseMessageLoaded()
        {
            RaiseNotification("MessageLoaded", "");
            bool IgnoreFlag = false;
            // The flag is wrapped in an array so the event can return a value; ReadFlag then reads
            // back whatever the handler stored.
            bool[] Ignore = ErrorUtils.CreateFlag(IgnoreFlag);
            NotifyMessageLoaded(Ignore);
            IgnoreFlag = ErrorUtils.ReadFlag(Ignore);
            if (IgnoreFlag)
                ErrorUtils.RaiseError(1048582, "Cancelled by the user");
        }
        /// <summary>
        /// Parses the input into FXMLDocument and then into FSOAPMessage. Accepted sources are
        /// InputFile, InputStream or InputBytes; InputBytes is read only when both of the others
        /// are empty.
        /// </summary>
        protected internal void LoadMessage()
        {
            SoapSignatureComponent self = this;
            // Loading is allowed only outside an operation, because nested operations must keep
            // working on the document already in memory.
            if (ProcessingDepth > 0)
                ErrorUtils.RaiseError(1048579, "Invalid component state");
            // At least one source must be non-empty. An empty byte array counts as no input.
            if (ErrorUtils.IsEmpty(InputFile) && InputStream == null && (InputBytes != null ? InputBytes.Length : 0) == 0)
                ErrorUtils.RaiseError(1048578, "Neither input filename nor an input stream have been provided");
            if (!ErrorUtils.IsEmpty(InputFile) && InputStream != null)
                ErrorUtils.RaiseError(1048578, "Either input filename or input stream should be specified, but not both");
            if (!ErrorUtils.IsEmpty(InputFile) && !System.IO.File.Exists(InputFile))
                ErrorUtils.RaiseError(33554433, "The input file does not exist");
            // Conflicting output settings are rejected here, before any processing, so an
            // operation cannot run all the way and then fail when saving.
            if (!ErrorUtils.IsEmpty(OutputFile) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                if (!ErrorUtils.IsEmpty(InputFile))
                {
                    FXMLDocument.LoadFromFile(InputFile, Identifier, NormalizeNewLines);
                    self.InvokeHook(0, HookPrefix + ".AfterLoadDocument.XMLDocument", FXMLDocument);
                    // Whitespace is stripped from the DOM before the SOAP message is built, so the
                    // handlers see the stripped tree.
                    if (StripWhitespace)
                        XmlElementLocator.StripWhitespace(FXMLDocument);
                    FSOAPMessage.LoadFromXML(FXMLDocument);
                }
                else
                {
                    System.IO.Stream TmpStream;
                    // InputBytes are wrapped in a temporary stream; a caller-supplied InputStream
                    // is used directly.
                    if (InputStream == null)
                        TmpStream = ErrorLogger.CreateStream(InputBytes);
                    else
                        TmpStream = InputStream;
                    try
                    {
                        FXMLDocument.LoadFromStream(TmpStream, Identifier, NormalizeNewLines);
                        self.InvokeHook(0, HookPrefix + ".AfterLoadDocument.XMLDocument", FXMLDocument);
                        if (StripWhitespace)
                            XmlElementLocator.StripWhitespace(FXMLDocument);
                        FSOAPMessage.LoadFromXML(FXMLDocument);
                    }
                    finally
                    {
                        // Only the temporary stream is released; the caller's InputStream stays
                        // open and owned by the caller.
                        if (TmpStream != null && TmpStream != InputStream)
                        {
                            object streamObject = TmpStream;
                            ErrorUtils.ReleaseObject(ref streamObject);
                            TmpStream = (System.IO.Stream)streamObject;
                        }
                    }
                }
                self.InvokeHook(0, HookPrefix + ".AfterLoadMessage.SOAPMessage", FSOAPMessage);
            }
            catch (BlackboxException)
            {
                // Errors already of the component's own exception type are passed on unchanged.
                // Any other exception goes to HandleError with a load-failure message.
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Failed to load the message");
            }
        }
        /// <summary>
        /// Writes FXMLDocument, which includes all edits made through the message, as UTF-8 to
        /// OutputFile, OutputStream or, when neither is set, to OutputBytes. It has the same depth
        /// guard as LoadMessage, so it only runs after the outermost EndOperation has dropped the
        /// depth to 0.
        /// </summary>
        protected internal void SaveMessage()
        {
            SoapSignatureComponent self = this;
            if (ProcessingDepth > 0)
                ErrorUtils.RaiseError(1048579, "Invalid component state");
            if (!ErrorUtils.IsEmpty(OutputFile) && OutputStream != null)
                ErrorUtils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                // The BOM setting must be applied before either save path is taken.
                FXMLDocument.WriteBOM = WriteBom;
                // The message hook runs before the document hook, so changes a hook makes to the
                // message are in place before the document-level hook and the write.
                self.InvokeHook(0, HookPrefix + ".BeforeSaveMessage.SOAPMessage", FSOAPMessage);
                self.InvokeHook(0, HookPrefix + ".BeforeSaveDocument.XMLDocument", FXMLDocument);
                if (!ErrorUtils.IsEmpty(OutputFile))
                    FXMLDocument.SaveToFile(OutputFile, (short)SBXMLCore.TSBXMLEncoding.xeUTF8, Identifier);
                else
                {
                    System.IO.Stream TmpStream;
                    // Without an output stream, the document goes into a memory stream, and its
                    // contents become OutputBytes.
                    if (OutputStream == null)
                        TmpStream = new System.IO.MemoryStream();
                    else
                        TmpStream = OutputStream;
                    try
                    {
                        FXMLDocument.SaveToStream(TmpStream, (short)SBXMLCore.TSBXMLEncoding.xeUTF8, Identifier);
                        if (OutputStream == null)
                            OutputBytes = ErrorLogger.ReadAll(TmpStream);
                    }
                    finally
                    {
                        // Only the memory stream created here is released; a caller's OutputStream
                        // is left open.
                        if (TmpStream != OutputStream)
                        {
                            object streamObject = TmpStream;
                            ErrorUtils.ReleaseObject(ref streamObject);
                            TmpStream = (System.IO.Stream)streamObject;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Failed to save the message");
            }
        }
        /// <summary>
        /// Only the outermost call loads the message, rebuilds the signature list, raises
        /// MessageLoaded and, if ValidateOnLoad is set, validates. Inner calls just increase the
        /// depth.
        /// </summary>
        protected internal void BeginOperation()
        {
            SoapSignatureComponent self = this;
            if (ProcessingDepth == 0)
            {
                self.LoadMessage();
                try
                {
                    self.LoadSignatures();
                    self.RaiseMessageLoaded();
                    // Validation is skipped when the message has no signatures, so
                    // AllSignaturesValid keeps the false value that LoadSignatures set.
                    if (ValidateOnLoad && SignatureItems.Count > 0)
                        self.ValidateAllSignatures();
                }
                catch (BlackboxException)
                {
                    throw;
                }
                catch (System.Exception e)
                {
                    ErrorLogger.HandleError(e, "Failed to load the file");
                }
            }
            // The depth is increased only after a successful load. If the load throws, the depth
            // is unchanged, and callers do not reach their EndOperation because BeginOperation
            // sits outside their inner try.
            ProcessingDepth++;
        }
        /// <summary>
        /// Decreases the depth and saves only when this was the outermost operation and the caller
        /// asked to save. Inner calls never save.
        /// </summary>
        protected internal void EndOperation(bool save)
        {
            SoapSignatureComponent self = this;
            ProcessingDepth--;
            if (ProcessingDepth == 0 && save)
                self.SaveMessage();
            // Clamps the depth after an unbalanced extra call, so the next BeginOperation loads
            // again.
            if (ProcessingDepth < 0)
                ProcessingDepth = 0;
        }
        /// <summary>
        /// Builds one SoapSignature from the handler at index and appends it, so calling this for
        /// indexes 0, 1, 2… in order keeps SignatureItems aligned with the handlers. An
        /// out-of-range index raises a range error.
        /// </summary>
        protected internal void ExtractSignatureInfo(int index)
        {
            SoapSignatureComponent self = this;
            if (index < 0 || index >= FSOAPMessage.SignatureHandlerCount)
                ErrorUtils.RaiseRangeError("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FSOAPMessage[index];
            if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                ErrorUtils.RaiseError(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler XMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
            SBXMLAdESIntf.TElXAdESVerifier XAdESProcessor;
            SoapSignature Item = new SoapSignature();
            try
            {
                // The signature's location is stored as an XPointer to the handler's element,
                // resolved against NamespaceStore.
                Item.SignatureName2 = XmlElementLocator.GetElementXPointer(XMLHandler.XMLElement, NamespaceStore);
                // Signature details and references are extracted only when the handler has a
                // verifier.
                if (XMLHandler.Verifier != null)
                {
                    self.ExtractXMLInfo(XMLHandler.Verifier, Item);
                    self.ExtractReferences(index, XMLHandler.References);
                }
                XAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)XMLHandler.XAdESProcessor;
                // XAdES details, revocation data, timestamps and runtime XAdES values are
                // extracted only for handlers with a XAdES processor, after its verifier events
                // are set up.
                if (XAdESProcessor != null)
                {
                    self.SetupXAdESVerifierEvents(XAdESProcessor);
                    self.ExtractXAdESInfo(XAdESProcessor, Item);
                    self.ExtractRevInfo(XAdESProcessor);
                    self.ExtractTimestamps(index, XAdESProcessor);
                    self.ExtractRuntimeXAdESInfo(XAdESProcessor, Item);
                }
                // Records whether this is a WS-Security signature or a standard one.
                self.ExtractHandlerInfo(XMLHandler, Item);
            }
            catch (System.Exception)
            {
                // If any extraction step throws, the half-built item is released and the exception
                // passes on, so no partial item is added to the list.
                object itemObject = Item;
                ErrorUtils.ReleaseObject(ref itemObject);
                Item = (SoapSignature)itemObject;
                throw;
            }
            SignatureItems.Add(Item);
        }
        /// <summary>
        /// Rebuilds every derived list from the current FSOAPMessage. It clears certificates, CRLs,
        /// OCSP responses, signatures and timestamps, resets CurrentSignature, removes marked
        /// references, then extracts each handler in index order.
        /// </summary>
        protected internal void LoadSignatures()
        {
            SoapSignatureComponent self = this;
            CertificateEntries.Clear();
            CrlEntries.Clear();
            OcspEntries.Clear();
            SignatureItems.Clear();
            CurrentSignature = EmptySignature;
            TimestampEntries.Clear();
            self.RemoveMarkedReferences();
            int tmp;
            int i = 0;
            tmp = FSOAPMessage.SignatureHandlerCount - 1;
            if (i <= tmp)
            {
                do
                {
                    self.ExtractSignatureInfo(i);
                    i++;
                }
                while (!(i == tmp + 1));
            }
            // Newly loaded signatures count as not validated until ValidateAllSignatures runs.
            AllSignaturesValid = false;
            RaiseNotification("SignaturesLoaded", "");
        }
        /// <summary>
        /// Refreshes XAdES data for one existing signature item without rebuilding the whole list.
        /// Handlers with no XAdES processor are left as they are.
        /// </summary>
        protected internal void RefreshXAdESInfo(int index)
        {
            SoapSignatureComponent self = this;
            if (index < 0 || index >= FSOAPMessage.SignatureHandlerCount)
                ErrorUtils.RaiseRangeError("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler = FSOAPMessage[index];
            if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                ErrorUtils.RaiseError(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler XMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
            SBXMLAdESIntf.TElXAdESVerifier XAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)XMLHandler.XAdESProcessor;
            if (XAdESProcessor != null)
            {
                // The item is looked up by the same index as the handler, which relies on the
                // alignment set up by LoadSignatures.
                SoapSignature Item = self.SignatureList.GetSignature(index);
                self.ExtractXAdESInfo(XAdESProcessor, Item);
                self.ExtractRevInfo(XAdESProcessor);
                int j;
				int tmp = 0;
                // Removes this signature's timestamps by walking from the end, so a removal never
                // shifts an entry not yet visited. tmp becomes -1, so the loop stops after index
                // 0. Example: 3 entries are visited as j = 2, 1, 0.
                j = TimestampEntries.Count - 1;
                if (j >= tmp)
                {
                    tmp--;
                    do
                    {
                        if (TimestampEntries.GetTimestamp(j).SignatureIndex == index)
                            TimestampEntries.RemoveAt(j);
                        j--;
                    }
                    while (!(j == tmp));
                }
                // Timestamps are extracted again only after the old ones are removed, so none
                // appear twice.
                self.ExtractTimestamps(index, XAdESProcessor);
                self.ExtractRuntimeXAdESInfo(XAdESProcessor, Item);
            }
        }
        /// <summary>
        /// The signature type is chosen from the runtime handler class: a WSS handler gives stWSS,
        /// and every other handler gives stStandard.
        /// </summary>
        protected internal void ExtractHandlerInfo(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler Handler, SoapSignature ASignature)
        {
            if (Handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
                ASignature.SignatureType2 = (short)TSOAPSignatureType.stWSS;
            else
                ASignature.SignatureType2 = (short)TSOAPSignatureType.stStandard;
        }
        /// <summary>
        /// Validates the signature at index and updates its item. It resolves the signer
        /// certificate, lets the SignatureFound event skip verification, verifies with a retry
        /// against known certificates, then checks XAdES or the chain and sets AllSignaturesValid
        /// to false on any failure.
        /// </summary>
        protected internal void ValidateSignature(int index)
        {
            SoapSignatureComponent self = this;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler Handler;
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler XMLHandler;
            SoapSignature Item;
            SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus status;
            SBXMLSec.TElXMLKeyInfoX509Data x509data;
            SBXMLSec.TElXMLKeyInfoHMACData HMAC = null;
            Handler = FSOAPMessage[index];
            if (!(Handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                ErrorUtils.RaiseError(33554436, "Unsupported signature type");
            XMLHandler = (Handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler);
            // CurrentSignature is set so event handlers can see which item is being processed;
            // callers reset it afterwards.
            CurrentSignature = SignatureItems.GetItem(index);
            Item = ((SoapSignatureList)SignatureItems).GetSignature(index);
            // Old results are cleared first, so a skipped or missing-key outcome does not keep an
            // earlier status.
            Item.ResetValidation();
            // Routes the verifier's reference resolution through the callback above for this
            // validation.
            XMLHandler.Verifier.OnResolveReference += this.tsbXMLResolveReferenceEventCallback;
            SBXMLSec.TElXMLReference reference;
            SBCustomCertStorage.TElCertificateLookup Lookup;
            CertificateInfo Entry = null;
            x509data = null;
            SBXMLAdESIntf.TElXAdESVerifier XAdESProcessor;
            bool VerifyFlag;
            bool[] SkipVerify;
            bool[] Ignore;
            int i;
            bool TempFlag;
            bool TempFlag2;
            int tmp;
            object releasedObject;
            // An embedded certificate takes priority: it is registered and its entry is used for
            // the signer details.
            if (XMLHandler.Certificates.Count > 0)
            {
                Item.DepthValue = self.RegisterEmbeddedCertificate(XMLHandler.Certificates[0]);
                Entry = CertificateEntries[Item.DepthValue];
            }
            else
            {
                // Without an embedded certificate, the first X509Data element in KeyInfo is used.
                tmp = XMLHandler.Verifier.Signature.KeyInfo.Count - 1;
                i = 0;
                if (i <= tmp)
                {
                    do
                    {
                        if (XMLHandler.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                        {
                            x509data = (XMLHandler.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data);
                            break;
                        }
					    i++;
                    }
                    while (!(i == tmp + 1));
                }
                if (x509data != null)
                {
                    Lookup = new SBCustomCertStorage.TElCertificateLookup(null);
                    try
                    {
                        // Issuer and serial number are preferred over the subject key identifier
                        // when both are present; only the first value of each is searched.
                        if (x509data.IssuerSerialCount > 0)
                        {
                            Lookup.Criteria = 1025;
                            Lookup.IssuerRDN.Assign(x509data[0]);
                            Lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509data.get_SerialNumbers(0));
                            Lookup.Options = 3;
                            // The known certificates are loaded before FindFirst, because the
                            // returned index is read from NativeCertificateEntries.
                            self.LoadKnownCertificates();
                            i = FNativeKnownCertificates.FindFirst(Lookup);
                            if (i >= 0)
                                Entry = NativeCertificateEntries[i];
                        }
                        else if (x509data.SKICount > 0)
                        {
                            Lookup.Criteria = 128;
                            Lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509data.get_SKIs(0));
                            Lookup.Options = 3;
                            self.LoadKnownCertificates();
                            i = FNativeKnownCertificates.FindFirst(Lookup);
                            if (i >= 0)
                                Entry = NativeCertificateEntries[i];
                        }
                    }
                    finally
                    {
                        // The lookup object is released whether or not a certificate was found.
                        releasedObject = Lookup;
                        ErrorUtils.ReleaseObject(ref releasedObject);
                        Lookup = (SBCustomCertStorage.TElCertificateLookup)releasedObject;
                    }
                }
            }
            // When a certificate entry was found, its subject DN, issuer DN, serial number and key
            // identifier are copied onto the item for the events and results.
            if (Entry != null)
            {
                Item.TextValue = Entry.SubjectDn;
                Item.NameValue = Entry.IssuerDn;
                Item.SerialValue = Entry.SerialNumber;
                Item.ExtraDataBytes = Entry.SubjectKeyId;
            }
            // Both flags start true, so if no handler changes them, verification goes ahead and
            // the later chain or XAdES step gets true.
            TempFlag = true;
            TempFlag2 = true;
            SkipVerify = ErrorUtils.CreateFlag(TempFlag);
            Ignore = ErrorUtils.CreateFlag(TempFlag2);
            // The event gets whichever identifiers exist: the found entry's details, nothing when
            // there is no X509Data, or the raw issuer and serial or SKI. X509Data with neither of
            // these raises "Invalid key type".
            if (Entry != null)
                NotifySignatureFound(index, Item.Name, Item.Data, Item.ExtraData, Entry != null, SkipVerify, Ignore);
            else if (x509data == null)
                NotifySignatureFound(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, SkipVerify, Ignore);
            else if (x509data.IssuerSerialCount > 0)
                NotifySignatureFound(index, x509data[0].SaveToDNString(), x509data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, SkipVerify, Ignore);
            else if (x509data.SKICount > 0)
                NotifySignatureFound(index, "", SBUtils.__Global.EmptyArray(), x509data.get_SKIs(0), false, SkipVerify, Ignore);
            else
                ErrorUtils.RaiseError(33554434, "Invalid key type");
            // The first flag decides whether verification runs. The second flag is held in
            // TempFlag and later passed to VerifyXAdES and used as the condition for VerifyChain.
            VerifyFlag = ErrorUtils.ReadFlag(SkipVerify);
            TempFlag = ErrorUtils.ReadFlag(Ignore);
            // When verification is declined, the status is ssMissingKey if no certificate entry
            // was found and ssSkipped otherwise. Either outcome clears AllSignaturesValid.
            if (!VerifyFlag)
            {
                if (Entry == null)
                    Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssMissingKey;
                else
                    Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssSkipped;
                AllSignaturesValid = false;
                return;
            }
            FSignatureHandler = XMLHandler;
            XAdESProcessor = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
            self.SetupXAdESVerifier(XAdESProcessor);
            self.InvokeHook(0, HookPrefix + ".AfterPrepareVerifier.XAdESVerifier", XAdESProcessor);
            // When SignatureMethodType is 1, HMAC key data built from a copy of HmacKey is
            // attached to the verifier for the Validate call only.
            if (XMLHandler.Verifier.SignatureMethodType == 1)
            {
                HMAC = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                HMAC.Key.Key = SBBufferUtils.__Global.CloneArray(HmacKey);
                XMLHandler.Verifier.KeyData = HMAC;
            }
            try
            {
                self.InvokeHook(0, HookPrefix + ".BeforeValidateSignature.SOAPSignatureHandler", XMLHandler);
                status = XMLHandler.Validate();
            }
            finally
            {
                // The HMAC key data is detached before it is released, so the verifier never keeps
                // a reference to a freed object.
                if (XMLHandler.Verifier.SignatureMethodType == 1)
                {
                    XMLHandler.Verifier.KeyData = null;
                    releasedObject = HMAC;
                    ErrorUtils.ReleaseObject(ref releasedObject);
                    HMAC = (SBXMLSec.TElXMLKeyInfoHMACData)releasedObject;
                }
            }
            // A NoKey result is retried once against the known certificates. A second NoKey ends
            // the validation as ssMissingKey before any signer certificate is recorded.
            if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
            {
                self.LoadKnownCertificates();
                status = XMLHandler.Validate(FNativeKnownCertificates);
                if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
                {
                    Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssMissingKey;
                    AllSignaturesValid = false;
                    return;
                }
            }
            self.SetSignatureSignerCertificate(Item, XMLHandler.SignerCertificate);
            // Maps the handler status onto the item's code; any unlisted status becomes ssError.
            if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
                Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssValid;
            else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidSignature)
                Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssInvalid;
            else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
                Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssRefInvalid;
            else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.NoKey)
                Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssMissingKey;
            else
                Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssError;
            if (XAdESProcessor != null)
            {
                self.InvokeHook(0, HookPrefix + ".AfterPrepareVerifier.XAdESVerifier", XAdESProcessor);
                if (Item.SignatureValidityCode == (short)TSOAPSignatureStatus.ssValid)
                {
                    self.ExtractXAdESInfo(XAdESProcessor, Item);
                    // For a valid signature that has a signing time, a failed preliminary XAdES
                    // check turns the result into ssInvalid.
                    if (Item.SigningTimeIncluded && !self.VerifyXAdES(XAdESProcessor, index, Item, false, false))
                        Item.SignatureValidityCode = (short)TSOAPSignatureStatus.ssInvalid;
                }
            }
            else
                self.ExtractXAdESInfo(XAdESProcessor, Item);
            // A valid signature reports every reference as valid without checking each one again.
            if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.Valid)
            {
                tmp = XMLHandler.References.Count - 1;
                i = 0;
                if (i <= tmp)
                {
                    do
                    {
                        reference = XMLHandler.References[i];
                        NotifyReferenceValidated(i, reference.ID, reference.URI, reference.RefType, true);
                        i++;
                    }
                    while (!(i == tmp + 1));
                }
            }
            else if (status == SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus.InvalidReferenceDigest)
            {
                // After a digest mismatch, each reference is validated on its own, so events show
                // which references failed. Other statuses report no references.
                tmp = XMLHandler.References.Count - 1;
                i = 0;
                if (i <= tmp)
                {
                    do
                    {
                        reference = XMLHandler.References[i];
                        NotifyReferenceValidated(i, reference.ID, reference.URI, reference.RefType, XMLHandler.Verifier.ValidateReference(reference));
                        i++;
                    }
                    while (!(i == tmp + 1));
                }
            }
            // Reports the final code, including any XAdES downgrade made above.
            NotifySignatureValidated(index, Item.Name, Item.Data, Item.ExtraData, Item.SignatureValidityCode);
            // Chain checks run only for valid signatures: through VerifyXAdES when a signing time
            // is included, otherwise through VerifyChain when the second event flag is still set.
            if (Item.SignatureValidityCode == (short)TSOAPSignatureStatus.ssValid)
            {
                if (Item.SigningTimeIncluded)
                {
                    self.InvokeHook(0, HookPrefix + ".BeforeVerifyXAdES.SOAPSignatureHandler", FSignatureHandler);
                    self.InvokeHook(0, HookPrefix + ".BeforeVerifyXAdES.XAdESVerifier", XAdESProcessor);
                    self.BeginChainValidation();
                    try
                    {
                        self.VerifyXAdES(XAdESProcessor, index, Item, TempFlag, true);
                    }
                    finally
                    {
                        self.EndChainValidation();
                    }
                }
                else if (TempFlag)
                {
                    self.BeginChainValidation();
                    try
                    {
                        self.VerifyChain(index, Item, XMLHandler.SignerCertificate, XMLHandler.Certificates);
                    }
                    finally
                    {
                        self.EndChainValidation();
                    }
                }
            }
            // A non-zero ChainValidityCode counts as a failure even when the signature itself is
            // valid.
            if (Item.SignatureValidityCode != (short)TSOAPSignatureStatus.ssValid || Item.ChainValidityCode != 0)
                AllSignaturesValid = false;
        }
        /// <summary>
        /// Starts from AllSignaturesValid = true and lets each ValidateSignature clear it, so with
        /// zero handlers it stays true. A fresh certificate validator is attached for the whole
        /// run.
        /// </summary>
        protected internal void ValidateAllSignatures()
        {
            SoapSignatureComponent self = this;
            AllSignaturesValid = true;
            FCertificateValidator = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                ValidatorRegistry.Attach(FCertificateValidator);
                int tmp;
                int i = 0;
                tmp = FSOAPMessage.SignatureHandlerCount - 1;
                if (i <= tmp)
                {
                    do
                    {
                        self.ValidateSignature(i);
                        i++;
                    }
                    while (!(i == tmp + 1));
                }
            }
            finally
            {
                // CurrentSignature is reset and the validator is detached and released even when a
                // validation throws.
                CurrentSignature = EmptySignature;
                ValidatorRegistry.Detach(FCertificateValidator);
                object validatorObject = FCertificateValidator;
                ErrorUtils.ReleaseObject(ref validatorObject);
                FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)validatorObject;
            }
        }
        /// <summary>
        /// Supplies a SoapSignatureList, which the casts in GetSignatureList and ValidateSignature
        /// expect SignatureItems to be.
        /// </summary>
        protected internal override ItemList CreateCollection()
        {
            ItemList result = new SoapSignatureList();
            return result;
        }
        public SoapSignatureList GetSignatureList() {
            SoapSignatureList result = (SoapSignatureList)SignatureItems;
            return result; }
        /// <summary>
        /// Adds no settings of its own; every name is passed to the base class.
        /// </summary>
        protected internal override string ReadSetting(string name)
        {
            string result = base.ReadSetting(name);
            return result;
        }
        protected internal override void WriteSetting(string name, string value)
        {
            base.WriteSetting(name, value);
        }
        /// <summary>
        /// Creates the empty message that LoadMessage fills, and calls Initialize on the
        /// SBXMLSOAPSecurity globals before any message is loaded.
        /// </summary>
        public SoapSignatureComponent(object owner, object context) : base(owner, context)
        {
            FSOAPMessage = new SBXMLSOAP.TElXMLSOAPMessage(null);
            FSignatureHandler = null;
            SBXMLSOAPSecurity.__Global.Initialize();
        }
        /// <summary>
        /// Releases the message and clears the handler reference taken from it before the base
        /// class releases its own handles.
        /// </summary>
        public override void ReleaseHandles()
        {
            object messageObject = FSOAPMessage;
            ErrorUtils.ReleaseObject(ref messageObject);
            FSOAPMessage = (SBXMLSOAP.TElXMLSOAPMessage)messageObject;
            FSignatureHandler = null;
            base.ReleaseHandles();
        }
        /// <summary>
        /// Registers this component's kind through the shared Instance14 descriptor.
        /// </summary>
        public static void RegisterComponent()
        {
            RegisterKind(SoapSignatureComponent.ComponentKind.Instance14);
        }
        public static void UnregisterComponent()
        {
            UnregisterKind(SoapSignatureComponent.ComponentKind.Instance14);
        }
        /// <summary>
        /// Reloads the input, or reuses it when nested, validates one signature and never saves.
        /// OutputBytes is cleared first, so no earlier output remains.
        /// </summary>
        [ActionAttribute("Revalidate")]
        public void Revalidate(int index)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            try
            {
                self.BeginOperation();
                try
                {
                    self.ValidateSignature(index);
                }
                finally
                {
                    // Runs even when validation throws, so the current signature and depth are
                    // always restored.
                    CurrentSignature = EmptySignature;
                    self.EndOperation(false);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
        }
        /// <summary>
        /// Returns the serialized element, tags included, for the first match of xPath. Nothing is
        /// saved; an XPath that matches nothing raises "Invalid value".
        /// </summary>
        [ActionAttribute("GetOuterXML")]
        public string GetOuterXml(string xPath)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            SBXMLCore.TElXMLDOMElement Element;
            string result = default(string);
            try
            {
                self.BeginOperation();
                try
                {
                    Element = XmlElementLocator.FindXMLElement(FXMLDocument, xPath, NamespaceStore);
                    if (Element == null)
                        ErrorUtils.RaiseError(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(Element.OuterXML);
                }
                finally
                {
                    self.EndOperation(false);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
            return result;
        }
        /// <summary>
        /// Same as GetOuterXml, but returns only the markup inside the element.
        /// </summary>
        [ActionAttribute("GetInnerXML")]
        public string GetInnerXml(string xPath)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            SBXMLCore.TElXMLDOMElement Element;
            string result = default(string);
            try
            {
                self.BeginOperation();
                try
                {
                    Element = XmlElementLocator.FindXMLElement(FXMLDocument, xPath, NamespaceStore);
                    if (Element == null)
                        ErrorUtils.RaiseError(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(Element.InnerXML);
                }
                finally
                {
                    self.EndOperation(false);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
            return result;
        }
        /// <summary>
        /// Replaces the element's children with parsed markup and saves through EndOperation when
        /// this is the outermost operation.
        /// </summary>
        [ActionAttribute("SetInnerXML")]
        public void SetInnerXml(string xPath, string value)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            try
            {
                SBXMLCore.TElXMLDOMElement Element;
                bool AllowUpdate = default(bool);
                self.BeginOperation();
                try
                {
                    Element = XmlElementLocator.FindXMLElement(FXMLDocument, xPath, NamespaceStore);
                    if (Element == null)
                        ErrorUtils.RaiseError(1048580, "Invalid value");
                    Element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
                    // In a nested operation the document is not reloaded before the next action,
                    // so the signature list is rebuilt here. At depth 1, EndOperation saves and
                    // the next outer operation loads again.
                    if (ProcessingDepth > 1)
                        self.LoadSignatures();
                    // Set only after the edit succeeds, so a failed lookup or edit does not cause
                    // a save.
                    AllowUpdate = true;
                }
                finally
                {
                    self.EndOperation(AllowUpdate);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
        }
        /// <summary>
        /// Returns the concatenated text of the element, without markup.
        /// </summary>
        [ActionAttribute("GetTextContent")]
        public string GetTextContent(string xPath)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            SBXMLCore.TElXMLDOMElement Element;
            string result = default(string);
            try
            {
                self.BeginOperation();
                try
                {
                    Element = XmlElementLocator.FindXMLElement(FXMLDocument, xPath, NamespaceStore);
                    if (Element == null)
                        ErrorUtils.RaiseError(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(Element.TextContent);
                }
                finally
                {
                    self.EndOperation(false);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
            return result;
        }
        /// <summary>
        /// Replaces the element's content with plain text, with the same reload and save rules as
        /// SetInnerXml.
        /// </summary>
        [ActionAttribute("SetTextContent")]
        public void SetTextContent(string xPath, string value)
        {
            SoapSignatureComponent self = this;
            OutputBytes = ErrorUtils.EmptyBytes();
            try
            {
                SBXMLCore.TElXMLDOMElement Element;
                bool AllowUpdate = default(bool);
                self.BeginOperation();
                try
                {
                    Element = XmlElementLocator.FindXMLElement(FXMLDocument, xPath, NamespaceStore);
                    if (Element == null)
                        ErrorUtils.RaiseError(1048580, "Invalid value");
                    Element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
                    if (ProcessingDepth > 1)
                        self.LoadSignatures();
                    AllowUpdate = true;
                }
                finally
                {
                    self.EndOperation(AllowUpdate);
                }
            }
            catch (BlackboxException)
            {
                throw;
            }
            catch (System.Exception e)
            {
                ErrorLogger.HandleError(e, "Operation failed");
            }
        }
        /// <summary>
        /// The same collection as SignatureItems, typed as SoapSignatureList.
        /// </summary>
        public SoapSignatureList SignatureList
        {
            get {
            SoapSignatureComponent self = this;
            return self.GetSignatureList();
            }
        }
        /// <summary>
        /// Identifies this component by the single shared ComponentKind instance.
        /// </summary>
        public override ComponentHost.ValueConverter GetDescriptor()
        {
            return SoapSignatureComponent.ComponentKind.Instance14;
        }
        public static void RegisterKind(ComponentHost.ValueConverter kind)
        {
            ((ComponentBase.ComponentRegistry)XmlSignatureSettings.XmlSignatureSettingsFactory.Instance).Register();
        }
        public static void UnregisterKind(ComponentHost.ValueConverter kind)
        {
            ((ComponentBase.ComponentRegistry)XmlSignatureSettings.XmlSignatureSettingsFactory.Instance).Unregister();
        }
        /// <summary>
        /// Factory descriptor that creates SoapSignatureComponent instances and reports their type.
        /// </summary>
        public class ComponentKind : XmlSignatureSettings.XmlSignatureSettingsFactory
        {
            /// <summary>
            /// Created once in the static constructor and used for registration and as the
            /// component descriptor.
            /// </summary>
            public static readonly SoapSignatureComponent.ComponentKind Instance14;
            protected internal ComponentKind()
            {
            }
            static ComponentKind()
            {
                Instance14 = new SoapSignatureComponent.ComponentKind();
            }
            public override System.Type GetComponentType()
            {
                return typeof(SoapSignatureComponent);
            }
            /// <summary>
            /// Each call returns a new component that owns its own message.
            /// </summary>
            public override object CreateComponent(object owner, object context)
            {
                return new SoapSignatureComponent(owner, context);
            }
            public override void Register()
            {
                SoapSignatureComponent.RegisterKind(this);
            }

            public override void Unregister()
            {
                SoapSignatureComponent.UnregisterKind(this);
            }
        }
    }

}
