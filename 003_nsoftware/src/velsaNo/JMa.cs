/*
 * Wraps a SOAP message for loading, signature verification and XPath-based reading and editing.
 * LoadMessage reads an XML document from a file name, a stream or a byte buffer into eme, and
 * parses it into soapMessage. LoadSignatures builds one JMG entry in eqa for each signature
 * handler, in the same order, so an index means the same signature in both lists. Each public
 * operation brackets its work with OpenMessage and CloseMessage, which share the nesting counter
 * emf. Only the outermost open loads the message, and only the outermost close can save it.
 * ValidateSignature attaches HandleResolveReference to each verifier so references are resolved
 * through eml entries and owner callbacks.
 */
using System;
using System.IO;
using aN;
using SBXMLSOAP;
using SBXMLSig;
using SBXMLAdESIntf;
using SBXMLCore;

namespace velsaNo
{
    public class JMa : Gb
    {
        /// <summary>
        /// Parsed form of eme. It is created in the constructor, emptied by ResetMessage and filled
        /// by LoadMessage. Its handler indexes line up with the eqa entries added by LoadSignature.
        /// xC passes it to aT.j and stores the result back.
        /// </summary>
        protected TElXMLSOAPMessage soapMessage;
        /// <summary>
        /// Handler being validated. ValidateSignature sets it just before reading its XAdES
        /// processor and passes it to the BeforeVerifyXAdES hook. ResetMessage and xC set it back
        /// to null.
        /// </summary>
        protected TElXMLSOAPBaseSignatureHandler currentHandler;

        /// <summary>
        /// Shared by the constructor and xN, so a new or reset instance starts with an empty
        /// message and no current handler.
        /// </summary>
        private void ResetMessage()
        {
            this.soapMessage.Clear();
            this.currentHandler = null;
        }

        /// <summary>
        /// Resolves one reference for a signer or a verifier using the eml entry at the same
        /// position as the reference. For a verifier, the signature id comes from the eqa entry
        /// whose handler owns that exact verifier instance. That match depends on eqa and
        /// soapMessage having the same order. For a signer, the id stays empty. The emptiness of
        /// the id later decides whether a missing element is an error and whether an ID attribute
        /// may be assigned.
        /// </summary>
        protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            SBXMLSec.TElXMLReferenceList references; string signatureId; int referenceIndex; JiU referenceInfo; TElXMLDOMElement element; byte[] data; int dataLength;
            if (sender is TElXMLSigner)
            {
                references = ((TElXMLSigner)sender).References;
                signatureId = "";
            }
            else
            {
                references = ((TElXMLVerifier)sender).References;
                signatureId = "";
                int handlerCount = this.soapMessage.SignatureHandlerCount;
                for (int i = 0; i < handlerCount; i++)
                {
                    TElXMLSOAPCustomSignatureHandler handler = this.soapMessage[i];
                    // Every handler visited before the match must be a base signature handler, or
                    // aT.Ed is called with "Unsupported signature type".
                    if (!(handler is TElXMLSOAPBaseSignatureHandler)) aT.Ed(33554436, "Unsupported signature type");
                    TElXMLSOAPBaseSignatureHandler baseHandler = handler as TElXMLSOAPBaseSignatureHandler;
                    // Compared by reference, because only the verifier object that raised the
                    // event identifies the signature.
                    if ((object)baseHandler.Verifier == sender)
                    {
                        signatureId = this.eqa.a(i).lN();
                        break;
                    }
                }
            }
            // Same kO/EV pair that ValidateSignature runs before each reference, here with the id
            // found above.
            this.kO();
            this.EV(signatureId, 131072);
            // Position found by identity within the sender's own list. It stays -1 when the
            // reference is not in that list.
            referenceIndex = -1;
            int referenceCount = references.Count;
            for (int i = 0; i < referenceCount; i++)
            {
                if ((object)references[i] == (object)reference)
                {
                    referenceIndex = i;
                    break;
                }
            }
            // Nothing is resolved unless eml has an entry at this position. For example, with 3
            // references and 2 eml entries, the third reference returns here.
            if (referenceIndex < 0 || referenceIndex >= this.eml.get_Count()) return;
            this.DoResolveReference(referenceIndex, uri);
            // The bound is checked again after the callback, so eml is never indexed past a count
            // that has changed in the meantime.
            if (referenceIndex >= this.eml.get_Count()) return;
            referenceInfo = this.eml.L(referenceIndex);
            // When sy() is set, it is looked up in eme with JiH.w and emk, the same lookup the
            // XPath accessors use. Otherwise the entry's binary data from sr() is used.
            if (!aT.a(referenceInfo.sy()))
            {
                element = JiH.w(this.eme, referenceInfo.sy(), this.emk);
                // With a verifier id set, an unmatched lookup is passed to aT.Ed as "XML element
                // not found". With a signer, an unmatched lookup just leaves URINode as it was.
                if (!aT.a(signatureId) && !zq.ka(element)) aT.Ed(39845896, "XML element not found: " + referenceInfo.sy());
                if (zq.ka(element))
                {
                    reference.URINode = element;
                    // Only for a signer, and only when the element has no ID yet, the id from sW()
                    // is written onto it.
                    if (aT.a(signatureId) && !aT.a(referenceInfo.sW()) && aT.a(SBXMLUtils.__Global.GetElementId(element))) SBXMLUtils.__Global.SetElementId(element, referenceInfo.sW());
                }
            }
            else
            {
                data = referenceInfo.sr();
                // Null data counts as length 0, so URIData is set only from a non-empty buffer,
                // and always from a copy.
                if (data != null) dataLength = data.Length; else dataLength = 0;
                if (dataLength > 0) reference.URIData = (byte[])SBBufferUtils.__Global.CloneArray(referenceInfo.sr());
            }
        }

        /// <summary>
        /// cancel is a one-element array, so the FireMessageLoaded listener on emr can write a
        /// result back. Nothing happens when emr is null.
        /// </summary>
        protected virtual void DoMessageLoaded(bool[] cancel)
        {
            if (this.emr != null) ((JMX)this.emr).FireMessageLoaded(cancel);
        }

        /// <summary>
        /// Gives the emr listener a chance to prepare the eml entry for the reference at index
        /// before HandleResolveReference reads it.
        /// </summary>
        protected virtual void DoResolveReference(int index, string uri)
        {
            if (this.emr != null) ((JMX)this.emr).FireResolveReference(index, uri);
        }

        /// <summary>
        /// index can be -1 when the signature's ekz list is shorter than the handler's reference
        /// list, as computed in ValidateSignature.
        /// </summary>
        protected virtual void DoReferenceValidated(int index, string id, string uri, string refType, bool valid)
        {
            if (this.emr != null) ((JMX)this.emr).FireReferenceValidated(index, id, uri, refType, valid);
        }

        /// <summary>
        /// Runs after LoadSignatures in OpenMessage, so listeners see the loaded signatures. A true
        /// value written back leads to aT.Ed with "Cancelled by the user".
        /// </summary>
        protected void NotifyMessageLoaded()
        {
            this.Ey("MessageLoaded", "");
            bool cancel = false;
            bool[] cancelRef = aT.qg(cancel);
            this.DoMessageLoaded(cancelRef);
            cancel = aT.qm(cancelRef);
            if (cancel) aT.Ed(1048582, "Cancelled by the user");
        }

        /// <summary>
        /// Inputs are the file name emt, the stream emu, or the byte buffer emv as a fallback. The
        /// output pair emw/emx is checked here as well, so a conflict surfaces before any parsing.
        /// The emf &gt; 0 guard stops a reload while the message is already open.
        /// </summary>
        protected void LoadMessage()
        {
            bool noInput;
            if (this.emf > 0) aT.Ed(1048579, "Invalid component state");
            // No input only when emt is empty, emu is null and emv is null or zero-length. For
            // example, emv = new byte[0] with no file or stream gives noInput.
            if (aT.a(this.emt) && this.emu == null)
            {
                byte[] inputBytes = this.emv;
                int inputLength;
                if (inputBytes != null) inputLength = inputBytes.Length; else inputLength = 0;
                noInput = inputLength == 0;
            }
            else noInput = false;
            if (noInput) aT.Ed(1048578, "Neither input filename nor an input stream have been provided");
            if (!aT.a(this.emt) && this.emu != null) aT.Ed(1048578, "Either input filename or input stream should be specified, but not both");
            if (!aT.a(this.emt) && !File.Exists(this.emt)) aT.Ed(33554433, "The input file does not exist");
            if (!aT.a(this.emw) && this.emx != null) aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                if (!aT.a(this.emt))
                {
                    this.eme.LoadFromFile(this.emt, this.emg, this.emi);
                    this.U(0, this.ems + ".AfterLoadDocument.XMLDocument", this.eme);
                    // The optional JiH.Ft pass on eme, enabled by emj, runs after the
                    // AfterLoadDocument hook and before soapMessage parses the document.
                    if (this.emj) JiH.Ft(this.eme);
                    this.soapMessage.LoadFromXML(this.eme);
                }
                else
                {
                    Stream input;
                    // A stream supplied in emu wins over emv. Otherwise emv is opened through
                    // zq.a.
                    if (this.emu == null) input = zq.a(this.emv); else input = this.emu;
                    try
                    {
                        this.eme.LoadFromStream(input, this.emg, this.emi);
                        this.U(0, this.ems + ".AfterLoadDocument.XMLDocument", this.eme);
                        if (this.emj) JiH.Ft(this.eme);
                        this.soapMessage.LoadFromXML(this.eme);
                    }
                    finally
                    {
                        // Only a stream created here is passed to aT.j. The caller's emu is left
                        // untouched.
                        if (input != null && (object)input != (object)this.emu)
                        {
                            object disposable = input;
                            aT.j(ref disposable);
                            input = (Stream)disposable;
                        }
                    }
                }
                this.U(0, this.ems + ".AfterLoadMessage.SOAPMessage", this.soapMessage);
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to load the message");
            }
        }

        /// <summary>
        /// Writes eme to emw when set, otherwise to emx. With neither set, it writes to a temporary
        /// MemoryStream whose bytes end up in emy through zq.j. WriteBOM is taken from emh, and
        /// both Before hooks run before anything is written. This method has no aY clause, so every
        /// exception reaches zq.Ep.
        /// </summary>
        protected void SaveMessage()
        {
            Stream output;
            if (this.emf > 0) aT.Ed(1048579, "Invalid component state");
            if (!aT.a(this.emw) && this.emx != null) aT.Ed(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                this.eme.WriteBOM = this.emh;
                this.U(0, this.ems + ".BeforeSaveMessage.SOAPMessage", this.soapMessage);
                this.U(0, this.ems + ".BeforeSaveDocument.XMLDocument", this.eme);
                if (!aT.a(this.emw)) this.eme.SaveToFile(this.emw, 0, this.emg);
                else
                {
                    if (this.emx == null) output = new MemoryStream(); else output = this.emx;
                    try
                    {
                        this.eme.SaveToStream(output, 0, this.emg);
                        if (this.emx == null) this.emy = zq.j(output);
                    }
                    finally
                    {
                        // The temporary MemoryStream is passed to aT.j only after zq.j has copied
                        // it into emy. A stream supplied in emx is never passed.
                        if ((object)output != (object)this.emx)
                        {
                            object disposable = output;
                            aT.j(ref disposable);
                            output = (Stream)disposable;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to save the message");
            }
        }

        /// <summary>
        /// emf counts nested opens. Only the open that moves it from 0 loads the message and
        /// signatures, and validates them when ept is set and eqa is not empty. The count rises
        /// only after all this finishes, so a load that throws leaves emf at 0.
        /// </summary>
        protected void OpenMessage()
        {
            if (this.emf == 0)
            {
                this.LoadMessage();
                try
                {
                    this.LoadSignatures();
                    this.NotifyMessageLoaded();
                    if (this.ept && this.eqa.get_Count() > 0) this.ValidateSignatures();
                }
                catch (aY)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    zq.Ep(ex, "Failed to load the file");
                }
            }
            this.emf++;
        }

        /// <summary>
        /// Saves only when the outermost close asks for it. For example, with emf at 2, a nested
        /// close brings it to 1 and skips the save. A close with emf already 0 goes to -1 and is
        /// clamped back to 0.
        /// </summary>
        protected void CloseMessage(bool save)
        {
            this.emf--;
            if (this.emf == 0 && save) this.SaveMessage();
            if (this.emf < 0) this.emf = 0;
        }

        /// <summary>
        /// Each handler must be a base signature handler. The new JMG is added to eqa before it is
        /// filled, which keeps eqa in handler order. After that come the element lookup, the
        /// verifier step and the XAdES chain h, U, M, c, j.
        /// </summary>
        protected void LoadSignature(int index)
        {
            TElXMLSOAPCustomSignatureHandler handler; TElXMLSOAPBaseSignatureHandler baseHandler; JMG signature; TElXAdESVerifier xadesVerifier;
            if (index < 0 || index >= this.soapMessage.SignatureHandlerCount) aT.R("Index out of bounds");
            handler = this.soapMessage[index];
            if (!(handler is TElXMLSOAPBaseSignatureHandler)) aT.Ed(33554436, "Unsupported signature type");
            baseHandler = handler as TElXMLSOAPBaseSignatureHandler;
            signature = new JMG();
            this.eqa.h(signature);
            ((oJ)signature).K = this;
            signature.h(JiH.e(baseHandler.XMLElement, this.emk));
            // Verifier data and its references are copied into the entry only when the handler has
            // a verifier.
            if (zq.ka(baseHandler.Verifier))
            {
                this.a(baseHandler.Verifier, (Gi)signature);
                this.U(signature, baseHandler.References);
            }
            xadesVerifier = (TElXAdESVerifier)baseHandler.XAdESProcessor;
            if (zq.ka(xadesVerifier))
            {
                this.h(xadesVerifier);
                this.U(xadesVerifier, (Gi)signature);
                this.M(xadesVerifier, signature);
                this.c(index, xadesVerifier);
                this.j(xadesVerifier, signature);
            }
            this.SetSignatureType(baseHandler, signature);
        }

        /// <summary>
        /// Clears every per-message list and restores eqe to eqd before rebuilding eqa from the
        /// current soapMessage. eps is set to false, so validity has to be established again by
        /// ValidateSignatures.
        /// </summary>
        protected void LoadSignatures()
        {
            this.kO();
            this.enq.Clear();
            this.ent.Clear();
            this.enw.Clear();
            this.eqa.Clear();
            this.eqe = this.eqd;
            this.eqf.Clear();
            int count = this.soapMessage.SignatureHandlerCount;
            for (int i = 0; i < count; i++)
            {
                this.LoadSignature(i);
            }
            this.eps = false;
            this.Ey("SignaturesLoaded", "");
        }

        /// <summary>
        /// Refreshes the XAdES data of an existing entry. It runs the U, M, c, j steps of
        /// LoadSignature again, without h. Before c and j, any eqf items whose Jk() equals this
        /// signature's id are dropped.
        /// </summary>
        protected void RefreshXAdESInfo(int index)
        {
            TElXMLSOAPCustomSignatureHandler handler; TElXMLSOAPBaseSignatureHandler baseHandler; TElXAdESVerifier xadesVerifier; JMG signature; string signatureId;
            if (index < 0 || index >= this.soapMessage.SignatureHandlerCount) aT.R("Index out of bounds");
            handler = this.soapMessage[index];
            if (!(handler is TElXMLSOAPBaseSignatureHandler)) aT.Ed(33554436, "Unsupported signature type");
            baseHandler = handler as TElXMLSOAPBaseSignatureHandler;
            xadesVerifier = (TElXAdESVerifier)baseHandler.XAdESProcessor;
            if (zq.ka(xadesVerifier))
            {
                signature = this.s().b(index);
                this.U(xadesVerifier, (Gi)signature);
                this.M(xadesVerifier, signature);
                signatureId = signature.lN();
                // The loop runs backwards, so RemoveAt does not shift items that have not been
                // checked yet.
                for (int i = this.eqf.get_Count() - 1; i >= 0; i--)
                {
                    if (SBStrUtils.__Global.StringEquals(this.eqf.U(i).Jk(), signatureId)) this.eqf.RemoveAt(i);
                }
                this.c(index, xadesVerifier);
                this.j(xadesVerifier, signature);
            }
        }

        /// <summary>
        /// f is 1 for a WS-Security handler and 2 for any other base signature handler.
        /// </summary>
        protected void SetSignatureType(TElXMLSOAPBaseSignatureHandler handler, JMG signature)
        {
            if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler) signature.f = 1;
            else signature.f = 2;
        }

        /// <summary>
        /// Works in stages. It finds the signer's certificate details, asks the J listener whether
        /// to validate, validates (retrying with the enn store if the signer is missing) and maps
        /// the result to eqo. It then checks the references, reports through x, and finally runs
        /// the XAdES or chain validation.
        /// </summary>
        protected void ValidateSignature(int index)
        {
            SBXMLSec.TElXMLKeyInfoHMACData hmacKey = null;
            TElXMLSOAPCustomSignatureHandler handler = this.soapMessage[index];
            if (!(handler is TElXMLSOAPBaseSignatureHandler)) aT.Ed(33554436, "Unsupported signature type");
            TElXMLSOAPBaseSignatureHandler baseHandler = handler as TElXMLSOAPBaseSignatureHandler;
            // eqe points at this signature for the duration of validation. Callers restore it to
            // eqd afterwards.
            this.eqe = this.eqa.a(index);
            JMG signature = ((JMo)this.eqa).b(index);
            signature.lC();
            baseHandler.Verifier.OnResolveReference += new TSBXMLResolveReferenceEvent(this.HandleResolveReference);
            JJP certInfo = null;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            object freeRef;
            // Certificates shipped with the handler are preferred. Otherwise the first X509Data in
            // KeyInfo is used, and issuer plus serial number is tried before the subject key
            // identifier.
            if (baseHandler.Certificates.Count > 0)
            {
                signature.eqk = this.qg(baseHandler.Certificates[0]);
                certInfo = this.enq.Y(signature.eqk);
            }
            else
            {
                int keyInfoCount = baseHandler.Verifier.Signature.KeyInfo.Count;
                for (int i = 0; i < keyInfoCount; i++)
                {
                    if (baseHandler.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        x509Data = baseHandler.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                        break;
                    }
                }
                if (zq.ka(x509Data))
                {
                    // The lookup is passed to aT.j in the finally block, even when the search
                    // throws.
                    SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        if (x509Data.IssuerSerialCount > 0)
                        {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = (byte[])SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            ((oU)this).s();
                            int found = this.enn.FindFirst(lookup);
                            certInfo = this.enf.Y(found);
                        }
                        else if (x509Data.SKICount > 0)
                        {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = (byte[])SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            ((oU)this).s();
                            int found = this.enn.FindFirst(lookup);
                            certInfo = this.enf.Y(found);
                        }
                    }
                    finally
                    {
                        freeRef = lookup;
                        aT.j(ref freeRef);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)freeRef;
                    }
                }
            }
            if (zq.ka(certInfo))
            {
                signature.g = certInfo.sX();
                signature.y = certInfo.sL();
                signature.eql = certInfo.sj();
                signature.eqm = certInfo.sB();
            }
            // validate and validateChain both start as true and travel as arrays, so the J
            // listener can turn either off. The J arguments depend on what was found: the
            // signature's own certificate values, empty values, issuer DN and serial, or SKI. An
            // X509Data carrying neither goes to aT.Ed with "Invalid key type".
            bool validate = true;
            bool validateChain = true;
            bool[] validateRef = aT.qg(validate);
            bool[] validateChainRef = aT.qg(validateChain);
            if (zq.ka(certInfo)) this.J(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), zq.ka(certInfo), validateRef, validateChainRef);
            else if (!zq.ka(x509Data)) this.J(index, signature.lN(), "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
            else if (x509Data.IssuerSerialCount > 0) this.J(index, signature.lN(), x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, validateRef, validateChainRef);
            else if (x509Data.SKICount > 0) this.J(index, signature.lN(), "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, validateRef, validateChainRef);
            else aT.Ed(33554434, "Invalid key type");
            validate = aT.qm(validateRef);
            validateChain = aT.qm(validateChainRef);
            // A declined validation still records a status: 1 when certificate details were found,
            // 3 when they were not.
            if (!validate)
            {
                if (!zq.ka(certInfo)) signature.eqo = 3;
                else signature.eqo = 1;
                this.eps = false;
                return;
            }
            this.currentHandler = baseHandler;
            TElXAdESVerifier xadesVerifier = (TElXAdESVerifier)this.currentHandler.XAdESProcessor;
            this.e(xadesVerifier);
            this.U(0, this.ems + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
            // For method type 1, a copy of eld is attached as the HMAC key only while Validate
            // runs. The finally block detaches it and passes it to aT.j, even when Validate
            // throws.
            if (baseHandler.Verifier.SignatureMethodType == 1)
            {
                hmacKey = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacKey.Key.Key = (byte[])SBBufferUtils.__Global.CloneArray(this.eld);
                baseHandler.Verifier.KeyData = hmacKey;
            }
            TSBXMLSOAPSignatureValidationStatus status;
            try
            {
                this.U(0, this.ems + ".BeforeValidateSignature.SOAPSignatureHandler", baseHandler);
                status = baseHandler.Validate();
            }
            finally
            {
                if (baseHandler.Verifier.SignatureMethodType == 1)
                {
                    baseHandler.Verifier.KeyData = null;
                    freeRef = hmacKey;
                    aT.j(ref freeRef);
                    hmacKey = (SBXMLSec.TElXMLKeyInfoHMACData)freeRef;
                }
            }
            // A missing signer gets one more attempt against the enn store. If it is still
            // missing, eqo is 3 and the method returns before X, the callbacks and the eps update.
            if (status == TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound)
            {
                ((oU)this).s();
                status = baseHandler.Validate((SBCustomCertStorage.TElCustomCertStorage)this.enn);
                if (status == TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound)
                {
                    signature.eqo = 3;
                    return;
                }
            }
            this.X((oJ)signature, baseHandler.SignerCertificate);
            // Maps svsValid to 0, svsCorrupted to 2, svsReferenceCorrupted to 5, svsSignerNotFound
            // to 3, and any other status to 4.
            if (status == TSBXMLSOAPSignatureValidationStatus.svsValid) signature.eqo = 0;
            else if (status == TSBXMLSOAPSignatureValidationStatus.svsCorrupted) signature.eqo = 2;
            else if (status == TSBXMLSOAPSignatureValidationStatus.svsReferenceCorrupted) signature.eqo = 5;
            else if (status == TSBXMLSOAPSignatureValidationStatus.svsSignerNotFound) signature.eqo = 3;
            else signature.eqo = 4;
            if (zq.ka(xadesVerifier))
            {
                this.U(0, this.ems + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
                if (signature.eqo == 0)
                {
                    this.U(xadesVerifier, (Gi)signature);
                    // When oe.h(signature.S) holds, a signature that passed is downgraded to 2 if
                    // this first K pass, with both flags false, returns false.
                    if (oe.h(signature.S) && !this.K(xadesVerifier, index, signature, false, false)) signature.eqo = 2;
                }
            }
            else this.U(xadesVerifier, (Gi)signature);
            // On svsValid, every reference with an eml entry is marked valid without being
            // checked. Indexes beyond ekz's count are reported as -1.
            if (status == TSBXMLSOAPSignatureValidationStatus.svsValid)
            {
                int referenceCount = baseHandler.References.Count;
                for (int i = 0; i < referenceCount; i++)
                {
                    int referenceIndex = i;
                    if (referenceIndex >= signature.ekz.get_Count()) referenceIndex = -1;
                    this.kO();
                    this.EV(signature.lN(), 131072);
                    SBXMLSec.TElXMLReference reference = baseHandler.References[i];
                    if (referenceIndex >= 0) this.eml.L(referenceIndex).qz(true);
                    this.DoReferenceValidated(referenceIndex, reference.ID, reference.URI, reference.RefType, true);
                }
            }
            else if (status == TSBXMLSOAPSignatureValidationStatus.svsReferenceCorrupted)
            {
                int referenceCount = baseHandler.References.Count;
                for (int i = 0; i < referenceCount; i++)
                {
                    int referenceIndex = i;
                    if (referenceIndex >= signature.ekz.get_Count()) referenceIndex = -1;
                    this.kO();
                    this.EV(signature.lN(), 131072);
                    SBXMLSec.TElXMLReference reference = baseHandler.References[i];
                    // On svsReferenceCorrupted, each reference is checked on its own, so listeners
                    // learn which ones failed.
                    bool referenceValid = baseHandler.Verifier.ValidateReference(reference);
                    if (referenceIndex >= 0) this.eml.L(referenceIndex).qz(referenceValid);
                    this.DoReferenceValidated(i, reference.ID, reference.URI, reference.RefType, referenceValid);
                }
            }
            // The x listener sees the final eqo and can cancel. A cancel leads to oe.b().
            bool[] cancelRef = aT.qg(false);
            this.x(index, signature.lN(), signature.lV(), signature.lM(), signature.lu(), signature.eqo, cancelRef);
            if (aT.qm(cancelRef)) oe.b();
            // Deeper checks run only for a valid signature. These are the full XAdES check with
            // validateChain, or plain chain validation when validateChain is set. The oU e()/f()
            // pair brackets each check in try/finally, so f runs even when the check throws.
            if (signature.eqo == 0)
            {
                if (oe.h(signature.S))
                {
                    this.U(0, this.ems + ".BeforeVerifyXAdES.SOAPSignatureHandler", this.currentHandler);
                    this.U(0, this.ems + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
                    ((oU)this).e();
                    try
                    {
                        this.K(xadesVerifier, index, signature, validateChain, true);
                    }
                    finally
                    {
                        ((oU)this).f();
                    }
                }
                else if (validateChain)
                {
                    ((oU)this).e();
                    try
                    {
                        this.L(index, (Gi)signature, baseHandler.SignerCertificate, baseHandler.Certificates);
                    }
                    finally
                    {
                        ((oU)this).f();
                    }
                }
            }
            // Any failed signature or a nonzero eqn clears the overall validity flag set at the
            // start of ValidateSignatures.
            if (signature.eqo != 0 || signature.eqn != 0) this.eps = false;
        }

        /// <summary>
        /// Starts with eps true and lets each ValidateSignature clear it. A fresh certificate
        /// validator is registered with epd for the loop. The finally block unregisters it and
        /// passes it to aT.j, restores eqe and calls kO, even when validation throws.
        /// </summary>
        protected void ValidateSignatures()
        {
            this.eps = true;
            this.elh = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                this.epd.kJ(this.elh);
                int count = this.soapMessage.SignatureHandlerCount;
                for (int i = 0; i < count; i++)
                {
                    this.ValidateSignature(i);
                }
            }
            finally
            {
                this.eqe = this.eqd;
                this.epd.kE(this.elh);
                object validator = this.elh;
                aT.j(ref validator);
                this.elh = (SBCertValidator.TElX509CertificateValidator)validator;
                this.kO();
            }
        }

        /// <summary>
        /// The list type created here is JMo, which is what P and ValidateSignature cast eqc and
        /// eqa to.
        /// </summary>
        protected override of xm() => new JMo();

        public new JMo P() => (JMo)((JMo)((of)this.eqc));

        protected override string EQ(string name) => base.EQ(name);

        protected override void S(string name, string value) { base.S(name, value); }

        /// <summary>
        /// Runs the base reset first, then empties the SOAP message.
        /// </summary>
        protected override void xN()
        {
            base.xN();
            this.ResetMessage();
        }

        /// <summary>
        /// The message is created without an owner component. SBXMLSOAPSecurity.__Global.Initialize
        /// is called on every construction.
        /// </summary>
        public JMa(object owner, object context) : base(owner, context)
        {
            this.soapMessage = new TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
            this.ResetMessage();
            SBXMLSOAPSecurity.__Global.Initialize();
        }

        /// <summary>
        /// Runs before the base cleanup, so the message and handler are released while the base
        /// state still exists.
        /// </summary>
        public override void xC()
        {
            object message = this.soapMessage;
            aT.j(ref message);
            this.soapMessage = (TElXMLSOAPMessage)message;
            this.currentHandler = null;
            base.xC();
        }

        [ae("Revalidate")]
        public void K(string signatureId)
        {
            int index;
            this.emy = aT.P();
            try
            {
                this.OpenMessage();
                try
                {
                    index = this.eqa.q(oe.I(signatureId));
                    if (index < 0) oe.n();
                    this.ValidateSignature(index);
                }
                finally
                {
                    this.eqe = this.eqd;
                    this.CloseMessage(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        [ae("GetOuterXML")]
        public string a(string xpath)
        {
            TElXMLDOMElement element; string result = null;
            this.emy = aT.P();
            try
            {
                this.OpenMessage();
                try
                {
                    element = JiH.w(this.eme, xpath, this.emk);
                    if (!zq.ka(element)) aT.Ed(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.GetOuterXMLCanonical(this.emo, JiH.M(this.emp)));
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        [ae("GetInnerXML")]
        public string w(string xpath)
        {
            TElXMLDOMElement element; string result = null;
            this.emy = aT.P();
            try
            {
                this.OpenMessage();
                try
                {
                    element = JiH.w(this.eme, xpath, this.emk);
                    if (!zq.ka(element)) aT.Ed(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.GetInnerXMLCanonical(this.emo, JiH.M(this.emp)));
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        [ae("SetInnerXML")]
        public void Y(string xpath, string value)
        {
            bool modified; TElXMLDOMElement element;
            this.emy = aT.P();
            try
            {
                modified = false;
                this.OpenMessage();
                try
                {
                    element = JiH.w(this.eme, xpath, this.emk);
                    if (!zq.ka(element)) aT.Ed(1048580, "Invalid value");
                    element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
                    if (this.emf > 1) this.LoadSignatures();
                    modified = true;
                }
                finally
                {
                    this.CloseMessage(modified);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        [ae("GetTextContent")]
        public string G(string xpath)
        {
            TElXMLDOMElement element; string result = null;
            this.emy = aT.P();
            try
            {
                this.OpenMessage();
                try
                {
                    element = JiH.w(this.eme, xpath, this.emk);
                    if (!zq.ka(element)) aT.Ed(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
                }
                finally
                {
                    this.CloseMessage(false);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        [ae("SetTextContent")]
        public void L(string xpath, string value)
        {
            bool modified; TElXMLDOMElement element;
            this.emy = aT.P();
            try
            {
                modified = false;
                this.OpenMessage();
                try
                {
                    element = JiH.w(this.eme, xpath, this.emk);
                    if (!zq.ka(element)) aT.Ed(1048580, "Invalid value");
                    element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
                    if (this.emf > 1) this.LoadSignatures();
                    modified = true;
                }
                finally
                {
                    this.CloseMessage(modified);
                }
            }
            catch (aY)
            {
                throw;
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Same result as P, typed as JMo.
        /// </summary>
        public JMo s()
        {
            return this.P();
        }

        /// <summary>
        /// Every JMa returns the one shared HX instance.
        /// </summary>
        public override aN.sd xT() => JMa.HX.Instance;

        /// <summary>
        /// Factory for JMa. xH reports the type, and p builds a new instance with the given owner
        /// and context.
        /// </summary>
        public class HX : Gb.eo
        {
            internal static readonly JMa.HX Instance;

            static HX()
            {
                Instance = new JMa.HX();
            }

            public override Type xH() => typeof(JMa);

            public override object p(object owner, object context) => new JMa(owner, context);

            public override void xd() => base.xd();

            public override void xS() => base.xS();
        }
    }
}
