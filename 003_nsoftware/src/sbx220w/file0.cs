/*
 * Loads a SOAP message from a file, a stream or an in-memory input, builds one QJw record per
 * signature handler in the message, and can validate those signatures, resolve their references
 * and read or edit XML content at a given path. QJw holds per-signature data, QJr is the list that
 * holds the records, and QJU drives loading, validation and saving. Every public operation on QJU
 * runs between BeginOperation and EndOperation, which share the nesting counter dwh. The message
 * is loaded and the signatures built only when the outermost operation starts. It is saved only
 * when that outermost operation ends with changes.
 */
using System;

namespace sbx220w
{
    // Empty class whose only content is the zT attribute; the same "SOAPSignatureType" name
    // appears on the zJ attributes of QJw's signature type setter and property.
    [zT("SOAPSignatureType")]
    #pragma warning disable 1591
    public class QJO
    #pragma warning restore 1591
    {
        public QJO()
        {}
    }

    // Empty class carrying only a zT attribute, with no members besides its constructor.
    [zT("WSSEmbedCertificateMethod")]
    #pragma warning disable 1591
    public class QJG
    #pragma warning restore 1591
    {
        public QJG()
        {}
    }

    // Per-signature record built by QJU.LoadSignature, extending iD with a signature type, the
    // signing element's path and two token identifiers.
    [zG("SOAPSignature", 926, "")]
    #pragma warning disable 1591
    public class QJw : iD
    {
        /// <summary>
        /// 0 until set through C(int); QJU.SetSignatureType stores 1 for WS-Security handlers and 2
        /// for every other handler type.
        /// </summary>
        protected internal int signatureType;
        protected internal string xmlElement;
        protected internal string binarySecurityTokenId;
        protected internal string securityTokenReferenceId;
        
        /// <summary>
        /// Adds the two token-ID names to the names the base accepts, so the kc/kX lookups below
        /// are reachable for them.
        /// </summary>
        protected internal override bool kj(string name)
        {
            return base.kj(name) || zE.K(name, "BinarySecurityTokenID") || zE.K(name, "SecurityTokenReferenceID");
        }
        
        /// <summary>
        /// Names are matched with zE.K; the two token IDs are passed through zp.GL.f().LB on the
        /// way out, and every other name falls back to the base.
        /// </summary>
        protected internal override string kc(string name)
        {
            if (zE.K(name, "BinarySecurityTokenID"))
                return zp.GL.f().LB(binarySecurityTokenId);
            else if (zE.K(name, "SecurityTokenReferenceID"))
                return zp.GL.f().LB(securityTokenReferenceId);
            else
                return base.kc(name);
        }
        
        /// <summary>
        /// Mirror of kc: token IDs go through zp.GL.f().R before they are stored, and any other
        /// name is handed to the base.
        /// </summary>
        protected internal override void kX(string name, string value)
        {
            if (zE.K(name, "BinarySecurityTokenID"))
                binarySecurityTokenId = zp.GL.f().R(value);
            else if (zE.K(name, "SecurityTokenReferenceID"))
                securityTokenReferenceId = zp.GL.f().R(value);
            else
                base.kX(name, value);
        }
        
        /// <summary>
        /// Restores the defaults also set by the constructor, after the base resets its own state;
        /// dvd returns to 3, which matches signature type 1 in C(int).
        /// </summary>
        public override void Ik()
        {
            base.Ik();
            dvd = 3;
            signatureType = 0;
            xmlElement = "";
            binarySecurityTokenId = "";
            securityTokenReferenceId = "";
        }
        
        public override zs Lj()
        {
            return new QJw();
        }
        
        /// <summary>
        /// The type check comes before the casts, so a source of another type reaches zE.Y first;
        /// the local fields are copied before base.ko.
        /// </summary>
        public override void ko(zs source)
        {
            if (!(source is QJw))
                zE.Y();
            signatureType = (source as QJw).signatureType;
            xmlElement = (source as QJw).xmlElement;
            binarySecurityTokenId = (source as QJw).binarySecurityTokenId;
            securityTokenReferenceId = (source as QJw).securityTokenReferenceId;
            base.ko(source);
        }

        public int H()
        {
            return signatureType;
        }

        /// <summary>
        /// Setting the current value returns early. Value 1 sets dvd to 3 and value 2 sets dvd to
        /// 1. Any other value stores 0 and leaves dvd untouched. For example, setting 5 while the
        /// type is 2 leaves the type at 0 and dvd at 1.
        /// </summary>
        public void C([zJ("SOAPSignatureType")]int value)
        {
            if (signatureType == value)
                return;
            if (value == 1)
            {
                dvd = 3;
                signatureType = value;
            }
            else if (value == 2)
            {
                dvd = 1;
                signatureType = value;
            }
            else
                signatureType = 0;
        }
        
        public string C()
        {
            return xmlElement;
        }
        
        public void E(string value)
        {
            xmlElement = value;
        }

        /// <summary>
        /// Gives the same initial values as Ik, so a new record and a reset record match.
        /// </summary>
        public QJw() : base()
        {
            dvd = 3;
            signatureType = 0;
            xmlElement = "";
            binarySecurityTokenId = "";
            securityTokenReferenceId = "";
        }

        public override void Lu()
        {
            base.Lu();
        }

        /// <summary>
        /// Property form of H()/C(int), so setting it goes through the same dvd switching.
        /// </summary>
        [zJ("SOAPSignatureType")]
        public int f
        {
            get
            {
                return H();
            }
            set
            {
                C(value);
            }
        }

        /// <summary>
        /// Setter for the element path used by QJU.LoadSignature; it only forwards to E.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void d(string value)
        {
            E(value);
        }

    }

    // List of QJw records; QJU keeps one entry per signature handler, in handler order.
    [zr("SOAPSignatureList", "SOAPSignature")]
    #pragma warning disable 1591
    public class QJr : iz, System.Collections.IList
    #pragma warning restore 1591
    {
        public override zm Lc()
        {
            return new QJr();
        }
        
        /// <summary>
        /// Element factory for the base list, so new entries are QJw records.
        /// </summary>
        public override zs Lq()
        {
            return new QJw();
        }
        
        /// <summary>
        /// The cast assumes every stored item is a QJw, which Lq and QJU.LoadSignature both
        /// provide.
        /// </summary>
        public QJw f(int index)
        {
            return (QJw)E(index);
        }

        public QJr() : base()
        {
        }

        public override void Lu()
        {
            base.Lu();
        }
        
        /// <summary>
        /// Accepts only another QJr; any other source reaches zE.Y before the base copy.
        /// </summary>
        public override void ku(zm source)
        {
            if (!(source is QJr))
                zE.Y();
            base.ku(source);
        }

    }

    #pragma warning disable 1591
    /// <summary>
    /// Signature-verifying component over SOAP messages, built on xn. It keeps one
    /// TElXMLSOAPMessage for its lifetime, and fills and reloads it from the configured input.
    /// </summary>
    public class QJU : xn
    #pragma warning restore 1591
    {
        /// <summary>
        /// Values of TSBXMLSOAPSignatureValidationStatus compared in ValidateSignature, where they
        /// are mapped to the record's o field.
        /// </summary>
        private const int ValidationStatusValid = 1;
        private const int ValidationStatusInvalid = 2;
        private const int ValidationStatusInvalidReference = 3;
        private const int ValidationStatusKeyNotFound = 4;

        /// <summary>
        /// Created in the constructor and passed to zE.J in Lu; LoadMessage refills it from dwg on
        /// each outermost operation.
        /// </summary>
        protected SBXMLSOAP.TElXMLSOAPMessage soapMessage;
        /// <summary>
        /// Set during ValidateSignature to the handler being checked, so its XAdES processor can be
        /// reached later in the same call.
        /// </summary>
        protected SBXMLSOAP.TElXMLSOAPBaseSignatureHandler activeHandler;

        /// <summary>
        /// Reference-resolution callback attached to a handler's verifier. It maps the verifier's
        /// reference to an entry in dwo and then sets the reference's URINode or URIData from that
        /// entry.
        /// </summary>
        protected void HandleResolveReference(object sender, string uri, SBXMLSec.TElXMLReference reference)
        {
            SBXMLSec.TElXMLReferenceList references;
            int handlerIndex;
            // A signer is treated as handler index -1, so only dwo entries whose VX() is -1 match
            // it.
            if (sender is SBXMLSig.TElXMLSigner)
            {
                references = (sender as SBXMLSig.TElXMLSigner).References;
                handlerIndex = -1;
            }
            else
            {
                // For a verifier, the owning handler is found by identity; if none owns it,
                // handlerIndex stays -1.
                references = ((SBXMLSig.TElXMLVerifier)sender).References;
                handlerIndex = -1;
                int handlerCount = soapMessage.SignatureHandlerCount;
                for (int i = 0; i < handlerCount; i++)
                {
                    SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = soapMessage[i];
                    if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                        zE.R(33554436, "Unsupported signature type");
                    SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
                    if ((object)handler.Verifier == sender)
                    {
                        handlerIndex = i;
                        break;
                    }
                }
            }
            // Position of this reference within its own list, or -1 if it is absent.
            int referencePosition = -1;
            int referenceCount = references.Count;
            for (int i = 0; i < referenceCount; i++)
            {
                if (references[i] == reference)
                {
                    referencePosition = i;
                    break;
                }
            }
            // Picks the n-th dwo entry whose VX() equals handlerIndex, where n is
            // referencePosition. With VX() values [-1, 0, 0, 1], handlerIndex 0 and position 1,
            // entry 1 counts the position down to 0 and entry 2 is chosen.
            int referenceIndex = -1;
            int knownCount = dwo.get_Count();
            for (int i = 0; i < knownCount; i++)
            {
                if (dwo.Lc(i).VX() == handlerIndex)
                {
                    if (referencePosition == 0)
                    {
                        referenceIndex = i;
                        break;
                    }
                    referencePosition--;
                }
            }
            // No match, including an absent reference, ends the callback without changing the
            // reference.
            if (referenceIndex < 0 || referenceIndex >= dwo.get_Count())
                return;
            DoResolveReference(referenceIndex, uri);
            // The count is checked again after DoResolveReference fires the event, so an index
            // that no longer fits is not read.
            if (referenceIndex >= dwo.get_Count())
                return;
            QGK info = dwo.Lc(referenceIndex);
            // A non-empty Vl() is used as a path into dwg. An empty one means the entry supplies
            // raw bytes from VS() instead.
            if (!zE.l(info.Vl()))
            {
                SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, info.Vl(), dwm);
                // A missing element is reported only for a signer; a verifier just leaves the
                // reference unchanged.
                if (handlerIndex < 0 && element == null)
                    zE.R(39845896, "XML element not found: " + info.Vl());
                if (element != null)
                {
                    reference.URINode = element;
                    // When signing, the element gets the ID from Vp() only if Vp() is set and the
                    // element has no ID yet, so an existing ID is never overwritten.
                    if (handlerIndex < 0 && !zE.l(info.Vp()) && zE.l(SBXMLUtils.__Global.GetElementId(element)))
                        SBXMLUtils.__Global.SetElementId(element, info.Vp());
                }
            }
            else
            {
                // Null or empty data leaves URIData unset; non-empty data is assigned as a copy.
                byte[] data = info.VS();
                int dataLength;
                if (data != null)
                    dataLength = data.Length;
                else
                {
                    dataLength = 0;
                }
                if (dataLength > 0)
                    reference.URIData = SBBufferUtils.__Global.CloneArray(info.VS());
            }
        }

        /// <summary>
        /// The three Do* hooks forward to QJf events only when dxj is set; otherwise they do
        /// nothing.
        /// </summary>
        protected virtual void DoMessageLoaded(bool[] cancel)
        {
            if (dxj != null)
                (dxj as QJf).FireMessageLoaded(cancel);
        }
        
        protected virtual void DoResolveReference(int referenceIndex, string uri)
        {
            if (dxj != null)
                (dxj as QJf).FireResolveReference(referenceIndex, uri);
        }
        
        protected virtual void DoReferenceValidated(int referenceIndex, string id, string uri, string refType, bool digestValid)
        {
            if (dxj != null)
                (dxj as QJf).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
        }
        
        /// <summary>
        /// The cancel flag is wrapped with zE.GP for the event and read back with zE.GQ. A listener
        /// that leaves it true leads to zE.R with code 1048582.
        /// </summary>
        protected void NotifyMessageLoaded()
        {
            ke("MessageLoaded", "");
            bool cancel = false;
            bool[] cancelRef = zE.GP(cancel);
            DoMessageLoaded(cancelRef);
            cancel = zE.GQ(cancelRef);
            if (cancel)
                zE.R(1048582, "Cancelled by the user");
        }
        
        /// <summary>
        /// Loads dwg and then soapMessage from exactly one input: the file dxl, the stream dxm, or
        /// dxn when dxn has a non-zero Length. Output settings are checked here too, so a conflict
        /// is caught before any work is done.
        /// </summary>
        protected void LoadMessage()
        {
            // Loading is only valid at depth 0 of the operation counter.
            if (dwh > 0)
                zE.R(1048579, "Invalid component state");
            // The missing-input check treats a null dxn the same as a zero-length one.
            if (zE.l(dxl) && dxm == null && (dxn != null ? dxn.Length : 0) == 0)
                zE.R(1048578, "Neither input filename nor an input stream have been provided");
            if (!zE.l(dxl) && dxm != null)
                zE.R(1048578, "Either input filename or input stream should be specified, but not both");
            if (!zE.l(dxl) && !System.IO.File.Exists(dxl))
                zE.R(33554433, "The input file does not exist");
            if (!zE.l(dxo) && dxp != null)
                zE.R(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                // Both branches run the same sequence: load the document, call l for the load
                // point, apply QGH.Gu when dwl is set, then parse the SOAP message from dwg.
                if (!zE.l(dxl))
                {
                    dwg.LoadFromFile(dxl, dwi, dwk);
                    l(0, dxk + ".AfterLoadDocument.XMLDocument", dwg);
                    if (dwl)
                        QGH.Gu(dwg);
                    soapMessage.LoadFromXML(dwg);
                }
                else
                {
                    // The stream built from dxn is local to this call; dxm belongs to the caller.
                    System.IO.Stream input;
                    if (dxm == null)
                        input = Qys.U(dxn);
                    else
                        input = dxm;
                    try
                    {
                        dwg.LoadFromStream(input, dwi, dwk);
                        l(0, dxk + ".AfterLoadDocument.XMLDocument", dwg);
                        if (dwl)
                            QGH.Gu(dwg);
                        soapMessage.LoadFromXML(dwg);
                    }
                    finally
                    {
                        // Only the locally made stream is passed to zE.J, so a caller-supplied dxm
                        // is left as it was.
                        if (input != null && input != dxm)
                        {
                            object obj = input;
                            zE.J(ref obj);
                            input = (System.IO.Stream)obj;
                        }
                    }
                }
                // Exceptions of type zi pass through unchanged; any other exception goes to Qys.H
                // with a load-failure message.
                l(0, dxk + ".AfterLoadMessage.SOAPMessage", soapMessage);
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Failed to load the message");
            }
        }
        
        /// <summary>
        /// Writes dwg to dxo, to the stream dxp, or, when neither is set, to a new MemoryStream
        /// whose result is stored in dxq through Qys.K.
        /// </summary>
        protected void SaveMessage()
        {
            if (dwh > 0)
                zE.R(1048579, "Invalid component state");
            if (!zE.l(dxo) && dxp != null)
                zE.R(1048578, "Either output filename or output stream should be specified, but not both");
            try
            {
                dwg.WriteBOM = dwj;
                l(0, dxk + ".BeforeSaveMessage.SOAPMessage", soapMessage);
                l(0, dxk + ".BeforeSaveDocument.XMLDocument", dwg);
                // The l calls run before the output branch, so every output path sees them first.
                if (!zE.l(dxo))
                    dwg.SaveToFile(dxo, (short)0, dwi);
                else
                {
                    System.IO.Stream output;
                    // Only the locally made MemoryStream is passed to zE.J, never the caller's
                    // dxp.
                    if (dxp == null)
                        output = new System.IO.MemoryStream();
                    else
                        output = dxp;
                    try
                    {
                        dwg.SaveToStream(output, (short)0, dwi);
                        if (dxp == null)
                            dxq = Qys.K(output);
                    }
                    finally
                    {
                        if (output != dxp)
                        {
                            object obj = output;
                            zE.J(ref obj);
                            output = (System.IO.Stream)obj;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Failed to save the message");
            }
        }
        
        /// <summary>
        /// Opens a possibly nested operation. Only the outermost call loads the message, builds the
        /// signatures and fires MessageLoaded. It also validates when dzt is set and at least one
        /// signature was loaded.
        /// </summary>
        protected void BeginOperation()
        {
            if (dwh == 0)
            {
                LoadMessage();
                try
                {
                    LoadSignatures();
                    NotifyMessageLoaded();
                    if (dzt && eaa.get_Count() > 0)
                        ValidateSignatures();
                }
                catch (zi)
                {
                    throw;
                }
                catch (System.Exception ex)
                {
                    Qys.H(ex, "Failed to load the file");
                }
            }
            // The counter is raised only after a successful load, so a failed outermost load
            // leaves dwh at 0 and the next call loads again.
            dwh++;
        }
        
        /// <summary>
        /// Closes an operation. The message is saved only when the outermost level ends and save is
        /// true. For example, dwh 2 becomes 1 with no save, and dwh 1 with save true becomes 0 and
        /// saves.
        /// </summary>
        protected void EndOperation(bool save)
        {
            dwh--;
            if (dwh == 0 && save)
                SaveMessage();
            // Clamps an unmatched EndOperation back to 0, so the next BeginOperation loads again.
            if (dwh < 0)
                dwh = 0;
        }
        
        /// <summary>
        /// Builds the QJw record for handler index and appends it to eaa. Only
        /// TElXMLSOAPBaseSignatureHandler handlers are handled; any other type reaches zE.R with
        /// code 33554436.
        /// </summary>
        protected void LoadSignature(int index)
        {
            if (index < 0 || index >= soapMessage.SignatureHandlerCount)
                zE.f("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = soapMessage[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                zE.R(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
            QJw signature = new QJw();
            try
            {
                // The record's path comes from QGH.R on the handler's XML element with dwm.
                signature.d(QGH.R(handler.XMLElement, dwm));
                if (handler.Verifier != null)
                {
                    ku(handler.Verifier, signature);
                    O(index, handler.References);
                }
                // XAdES data is gathered only when the handler has a XAdES processor; the cast
                // runs through object, so a null processor stays null.
                SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)handler.XAdESProcessor;
                if (xadesVerifier != null)
                {
                    Y(xadesVerifier);
                    ky(xadesVerifier, signature);
                    K(xadesVerifier);
                    kj(index, xadesVerifier);
                    kr(xadesVerifier, signature);
                }
                // The type is set last, after all other fields are filled from the verifier.
                SetSignatureType(handler, signature);
            }
            catch (System.Exception)
            {
                object obj = signature;
                zE.J(ref obj);
                signature = (QJw)obj;
                throw;
            }
            // The record is appended only on success; on failure it goes to zE.J and the exception
            // is rethrown, so eaa never holds a partly built entry.
            eaa.i(signature);
        }
        
        /// <summary>
        /// Rebuilds every signature record from soapMessage. The lists are cleared first so indexes
        /// in eaa line up with handler indexes, and dzs ends as false until ValidateSignatures
        /// runs.
        /// </summary>
        protected void LoadSignatures()
        {
            dyh.Clear();
            dyi.Clear();
            dyj.Clear();
            eaa.Clear();
            // eac is set back to eab here, the same value ValidateSignatures and K restore after
            // validating.
            eac = eab;
            ead.Clear();
            C();
            int handlerCount = soapMessage.SignatureHandlerCount;
            for (int i = 0; i < handlerCount; i++)
                LoadSignature(i);
            dzs = false;
            ke("SignaturesLoaded", "");
        }
        
        /// <summary>
        /// Reloads only the XAdES-derived data for one existing record, without rebuilding the
        /// list.
        /// </summary>
        protected void RefreshXAdESInfo(int index)
        {
            if (index < 0 || index >= soapMessage.SignatureHandlerCount)
                zE.f("Index out of bounds");
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = soapMessage[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                zE.R(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)handler.XAdESProcessor;
            if (xadesVerifier != null)
            {
                QJw signature = H().f(index);
                ky(xadesVerifier, signature);
                K(xadesVerifier);
                // Removes ead entries for this signature, walking backwards so each RemoveAt does
                // not shift entries still to be visited, before kj adds them again.
                for (int i = ead.get_Count() - 1; i >= 0; i--)
                {
                    if (ead.S(i).Bv() == index)
                        ead.RemoveAt(i);
                }
                kj(index, xadesVerifier);
                kr(xadesVerifier, signature);
            }
        }
        
        /// <summary>
        /// Any handler that is not a TElXMLWSSSignatureHandler counts as type 2.
        /// </summary>
        protected void SetSignatureType(SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler, QJw signature)
        {
            if (handler is SBXMLSOAPSecurity.TElXMLWSSSignatureHandler)
                signature.f = 1;
            else
                signature.f = 2;
        }
        
        /// <summary>
        /// Validates one signature in place and stores the outcome in the record's o field. It sets
        /// eac to this signature's value, so callers set eac back to eab afterwards.
        /// </summary>
        protected void ValidateSignature(int index)
        {
            SBXMLSec.TElXMLKeyInfoHMACData hmacKey = null;
            SBXMLSOAP.TElXMLSOAPCustomSignatureHandler customHandler = soapMessage[index];
            if (!(customHandler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
                zE.R(33554436, "Unsupported signature type");
            SBXMLSOAP.TElXMLSOAPBaseSignatureHandler handler = customHandler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
            // Assumes index is valid for both soapMessage and eaa, which holds after
            // LoadSignatures.
            eac = eaa.O(index);
            QJw signature = ((QJr)(object)eaa).f(index);
            signature.BT();
            // HandleResolveReference must be attached before Validate runs so that references can
            // be resolved during validation.
            handler.Verifier.OnResolveReference += new SBXMLSig.TSBXMLResolveReferenceEvent(HandleResolveReference);
            Qnc certificate = null;
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            object obj;
            // Certificates bundled with the handler take priority; otherwise the first X509Data in
            // KeyInfo is used to look up a certificate in dye.
            if (handler.Certificates.Count > 0)
            {
                signature.P = E(handler.Certificates[0]);
                certificate = dyh.d(signature.P);
            }
            else
            {
                // Only the first X509Data entry in KeyInfo is used.
                int keyInfoCount = handler.Verifier.Signature.KeyInfo.Count;
                for (int keyIndex = 0; keyIndex < keyInfoCount; keyIndex++)
                {
                    if (handler.Verifier.Signature.KeyInfo[keyIndex] is SBXMLSec.TElXMLKeyInfoX509Data)
                    {
                        x509Data = handler.Verifier.Signature.KeyInfo[keyIndex] as SBXMLSec.TElXMLKeyInfoX509Data;
                        break;
                    }
                }
                if (x509Data != null)
                {
                    SBCustomCertStorage.TElCertificateLookup lookup = new SBCustomCertStorage.TElCertificateLookup((SBBaseClasses.TSBComponentBase)null);
                    try
                    {
                        int foundIndex;
                        // Issuer and serial take precedence over the subject key identifier; if
                        // X509Data has neither, certificate stays null.
                        if (x509Data.IssuerSerialCount > 0)
                        {
                            lookup.Criteria = 1025;
                            lookup.IssuerRDN.Assign(x509Data[0]);
                            lookup.SerialNumber = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            lookup.Options = 3;
                            R();
                            foundIndex = dye.FindFirst(lookup);
                            certificate = dxw.d(foundIndex);
                        }
                        else if (x509Data.SKICount > 0)
                        {
                            lookup.Criteria = 128;
                            lookup.SubjectKeyIdentifier = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
                            lookup.Options = 3;
                            R();
                            foundIndex = dye.FindFirst(lookup);
                            certificate = dxw.d(foundIndex);
                        }
                    }
                    finally
                    {
                        obj = lookup;
                        zE.J(ref obj);
                        lookup = (SBCustomCertStorage.TElCertificateLookup)obj;
                    }
                }
            }
            if (certificate != null)
            {
                signature.dwx = certificate.lc();
                signature.dwv = certificate.lQ();
                signature.j = certificate.lG();
                signature.dww = certificate.lA();
            }
            bool proceed = true;
            bool validateChain = true;
            bool[] proceedRef = zE.GP(proceed);
            bool[] validateChainRef = zE.GP(validateChain);
            if (certificate != null)
                I(index, signature.BG(), signature.BU(), signature.BP(), certificate != null, proceedRef, validateChainRef);
            else if (x509Data == null)
                I(index, "", SBUtils.__Global.EmptyArray(), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
            else if (x509Data.IssuerSerialCount > 0)
                I(index, x509Data[0].SaveToDNString(), x509Data.get_SerialNumbers(0), SBUtils.__Global.EmptyArray(), false, proceedRef, validateChainRef);
            else if (x509Data.SKICount > 0)
                I(index, "", SBUtils.__Global.EmptyArray(), x509Data.get_SKIs(0), false, proceedRef, validateChainRef);
            else
                zE.R(33554434, "Invalid key type");
            proceed = zE.GQ(proceedRef);
            validateChain = zE.GQ(validateChainRef);
            // Skipping sets o to 3 when no certificate was found and to 1 otherwise, and clears
            // dzs; no validation runs.
            if (!proceed)
            {
                if (certificate == null)
                    signature.o = 3;
                else
                    signature.o = 1;
                dzs = false;
                return;
            }
            // activeHandler stays set after this call; xadesVerifier may be null when the handler
            // has no XAdES processor.
            activeHandler = handler;
            SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)activeHandler.XAdESProcessor;
            J(xadesVerifier);
            l(0, dxk + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
            // Method type 1 gets a TElXMLKeyInfoHMACData key holding a copy of dvm for this
            // Validate call only.
            if (handler.Verifier.SignatureMethodType == 1)
            {
                hmacKey = new SBXMLSec.TElXMLKeyInfoHMACData(true);
                hmacKey.Key.Key = SBBufferUtils.__Global.CloneArray(dvm);
                handler.Verifier.KeyData = hmacKey;
            }
            SBXMLSOAP.TSBXMLSOAPSignatureValidationStatus status;
            try
            {
                l(0, dxk + ".BeforeValidateSignature.SOAPSignatureHandler", handler);
                status = handler.Validate();
            }
            finally
            {
                // The finally clears KeyData and passes the key to zE.J even when Validate throws.
                if (handler.Verifier.SignatureMethodType == 1)
                {
                    handler.Verifier.KeyData = null;
                    obj = hmacKey;
                    zE.J(ref obj);
                    hmacKey = (SBXMLSec.TElXMLKeyInfoHMACData)obj;
                }
            }
            // On key-not-found, validation is retried once against dye. A second miss sets o to 3
            // and returns before M, the XAdES steps and the w event.
            if ((int)status == ValidationStatusKeyNotFound)
            {
                R();
                status = handler.Validate((SBCustomCertStorage.TElCustomCertStorage)dye);
                if ((int)status == ValidationStatusKeyNotFound)
                {
                    signature.o = 3;
                    return;
                }
            }
            // The status is mapped to o as follows: 1 gives 0, 2 gives 2, 3 gives 5, 4 gives 3,
            // and any other value gives 4.
            M(signature, handler.SignerCertificate);
            if ((int)status == ValidationStatusValid)
                signature.o = 0;
            else if ((int)status == ValidationStatusInvalid)
                signature.o = 2;
            else if ((int)status == ValidationStatusInvalidReference)
                signature.o = 5;
            else if ((int)status == ValidationStatusKeyNotFound)
                signature.o = 3;
            else
                signature.o = 4;
            // With XAdES present, ky and a non-chain U check run only for a valid signature; a
            // failing U check turns o into 2.
            if (xadesVerifier != null)
            {
                l(0, dxk + ".AfterPrepareVerifier.XAdESVerifier", xadesVerifier);
                if (signature.o == 0)
                {
                    ky(xadesVerifier, signature);
                    if (signature.M() && !U(xadesVerifier, index, (iD)signature, false, false))
                        signature.o = 2;
                }
            }
            else
                ky(xadesVerifier, signature);
            SBXMLSec.TElXMLReference reference;
            int referenceCount;
            // The ReferenceValidated events fire only for a valid signature (every reference
            // reported as valid) or for status 3 (each reference checked with ValidateReference).
            if ((int)status == ValidationStatusValid)
            {
                referenceCount = handler.References.Count;
                for (int refIndex = 0; refIndex < referenceCount; refIndex++)
                {
                    reference = handler.References[refIndex];
                    DoReferenceValidated(refIndex, reference.ID, reference.URI, reference.RefType, true);
                }
            }
            else if ((int)status == ValidationStatusInvalidReference)
            {
                referenceCount = handler.References.Count;
                for (int refIndex = 0; refIndex < referenceCount; refIndex++)
                {
                    reference = handler.References[refIndex];
                    DoReferenceValidated(refIndex, reference.ID, reference.URI, reference.RefType, handler.Verifier.ValidateReference(reference));
                }
            }
            // w gets the final o after the XAdES downgrade, so listeners see the same value as the
            // record.
            w(index, signature.BG(), signature.BU(), signature.BP(), signature.o);
            // Chain work runs only for a valid signature: full XAdES verification through U when
            // M() holds, otherwise y when validateChain is still true. Each runs between V() and
            // i(), and i() runs even if the check throws.
            if (signature.o == 0)
            {
                if (signature.M())
                {
                    l(0, dxk + ".BeforeVerifyXAdES.SOAPSignatureHandler", activeHandler);
                    l(0, dxk + ".BeforeVerifyXAdES.XAdESVerifier", xadesVerifier);
                    V();
                    try
                    {
                        U(xadesVerifier, index, (iD)signature, validateChain, true);
                    }
                    finally
                    {
                        i();
                    }
                }
                else if (validateChain)
                {
                    V();
                    try
                    {
                        y(index, signature, handler.SignerCertificate, handler.Certificates);
                    }
                    finally
                    {
                        i();
                    }
                }
            }
            // A failed signature or a nonzero dwy clears the overall flag dzs.
            if (signature.o != 0 || signature.dwy != 0)
                dzs = false;
        }
        
        /// <summary>
        /// Validates every handler in order with one new TElX509CertificateValidator. dzs starts as
        /// true and ValidateSignature clears it on any failure.
        /// </summary>
        protected void ValidateSignatures()
        {
            dzs = true;
            // The validator is registered with dzd.H before use and removed with dzd.U in the
            // finally, before it is passed to zE.J.
            dvp = new SBCertValidator.TElX509CertificateValidator();
            try
            {
                dzd.H(dvp);
                int handlerCount = soapMessage.SignatureHandlerCount;
                for (int i = 0; i < handlerCount; i++)
                    ValidateSignature(i);
            }
            finally
            {
                eac = eab;
                dzd.U(dvp);
                object obj = dvp;
                zE.J(ref obj);
                dvp = (SBCertValidator.TElX509CertificateValidator)obj;
            }
        }
        
        /// <summary>
        /// List factory for the base, so eaa is a QJr and the casts in g() and ValidateSignature
        /// hold.
        /// </summary>
        protected override xG IL()
        {
            return new QJr();
        }
        
        #pragma warning disable 109
        public new QJr g()
        #pragma warning restore 109
        {
            return (QJr)(object)eaa;
        }

        protected override string km(string name)
        {
            return base.km(name);
        }
        
        protected override void z(string name, string value)
        {
            base.z(name, value);
        }

        /// <summary>
        /// Creates the SOAP message holder and runs SBXMLSOAPSecurity's Initialize before any
        /// message is loaded.
        /// </summary>
        public QJU(object t, object u) : base(t, u)
        {
            soapMessage = new SBXMLSOAP.TElXMLSOAPMessage((SBBaseClasses.TSBComponentBase)null);
            activeHandler = null;
            SBXMLSOAPSecurity.__Global.Initialize();
        }

        /// <summary>
        /// Releases the SOAP message and clears activeHandler before the base teardown.
        /// </summary>
        public override void Lu()
        {
            object obj = soapMessage;
            zE.J(ref obj);
            soapMessage = (SBXMLSOAP.TElXMLSOAPMessage)obj;
            activeHandler = null;
            base.Lu();
        }

        /// <summary>
        /// Revalidate: opens an operation, which loads the message if no operation is open, and
        /// rechecks one signature. It closes without saving.
        /// </summary>
        [zf("Revalidate")]
        #pragma warning disable 109
        public new void K(int index)
        #pragma warning restore 109
        {
            // dxq is assigned from zE.d() at the start of every public call; SaveMessage may later
            // replace it.
            dxq = zE.d();
            try
            {
                BeginOperation();
                try
                {
                    ValidateSignature(index);
                }
                finally
                {
                    // eac is set back to eab even when ValidateSignature throws.
                    eac = eab;
                    EndOperation(false);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
        }

        /// <summary>
        /// The read-only accessors here and below share one pattern: find the element with QGH.a on
        /// dwg and dwm, reach zE.R with code 1048580 if it is absent, convert the XML string, and
        /// close with EndOperation(false).
        /// </summary>
        [zf("GetOuterXML")]
        #pragma warning disable 109
        public new string J(string xpath)
        #pragma warning restore 109
        {
            dxq = zE.d();
            SBXMLCore.TElXMLDOMElement element;
            string result = default(string);
            try
            {
                BeginOperation();
                try
                {
                    element = QGH.a(dwg, xpath, dwm);
                    if (element == null)
                        zE.R(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.OuterXML);
                }
                finally
                {
                    EndOperation(false);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
            return result;
        }

        [zf("GetInnerXML")]
        #pragma warning disable 109
        public new string a(string xpath)
        #pragma warning restore 109
        {
            dxq = zE.d();
            SBXMLCore.TElXMLDOMElement element;
            string result = default(string);
            try
            {
                BeginOperation();
                try
                {
                    element = QGH.a(dwg, xpath, dwm);
                    if (element == null)
                        zE.R(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.InnerXML);
                }
                finally
                {
                    EndOperation(false);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Replaces an element's inner XML. When called inside an outer operation, it rebuilds the
        /// signatures at once.
        /// </summary>
        [zf("SetInnerXML")]
        #pragma warning disable 109
        public new void Q(string xpath, string value)
        #pragma warning restore 109
        {
            dxq = zE.d();
            try
            {
                bool modified = false;
                BeginOperation();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, xpath, dwm);
                    if (element == null)
                        zE.R(1048580, "Invalid value");
                    element.InnerXML = SBXMLUtils.__Global.StringToXMLString(value);
                    // When dwh is above 1, an outer operation already loaded the document, so the
                    // records are rebuilt to reflect the edit. At depth 1 the edit is saved by
                    // EndOperation instead.
                    if (dwh > 1)
                        LoadSignatures();
                    modified = true;
                }
                finally
                {
                    // modified becomes true only after a successful edit, so a failed edit never
                    // triggers a save.
                    EndOperation(modified);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Same pattern as GetOuterXML, returning the element's TextContent.
        /// </summary>
        [zf("GetTextContent")]
        #pragma warning disable 109
        public new string H(string xpath)
        #pragma warning restore 109
        {
            dxq = zE.d();
            SBXMLCore.TElXMLDOMElement element;
            string result = default(string);
            try
            {
                BeginOperation();
                try
                {
                    element = QGH.a(dwg, xpath, dwm);
                    if (element == null)
                        zE.R(1048580, "Invalid value");
                    result = SBXMLUtils.__Global.XMLStringToString(element.TextContent);
                }
                finally
                {
                    EndOperation(false);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Same flow as SetInnerXML, writing the TextContent after StringToXMLString conversion.
        /// </summary>
        [zf("SetTextContent")]
        #pragma warning disable 109
        public new void f(string xpath, string value)
        #pragma warning restore 109
        {
            dxq = zE.d();
            try
            {
                bool modified = false;
                BeginOperation();
                try
                {
                    SBXMLCore.TElXMLDOMElement element = QGH.a(dwg, xpath, dwm);
                    if (element == null)
                        zE.R(1048580, "Invalid value");
                    element.TextContent = SBXMLUtils.__Global.StringToXMLString(value);
                    if (dwh > 1)
                        LoadSignatures();
                    modified = true;
                }
                finally
                {
                    EndOperation(modified);
                }
            }
            catch (zi)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                Qys.H(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Typed access to the signature list; it returns eaa cast to QJr.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public QJr H()
        {
            return g();
        }
        
        /// <summary>
        /// Hands out the shared rb descriptor rather than a new one per call.
        /// </summary>
        public override zp.GL Ly()
        {
            return QJU.rb.A;
        }
        
        #pragma warning disable 1591
        /// <summary>
        /// Descriptor type for QJU: it reports typeof(QJU) and creates instances through kF.
        /// </summary>
        public new class rb : xn.Ga
        #pragma warning restore 1591
        {
            /// <summary>
            /// Single shared instance, created by the static constructor and returned by QJU.Ly.
            /// </summary>
            internal static readonly QJU.rb A;
            public rb()
            {}

            public override Type Lr()
            {
                return typeof(QJU);
            }

            static rb()
            {
                A = new QJU.rb();
            }

            /// <summary>
            /// Passes both arguments straight to the QJU constructor.
            /// </summary>
            public override object kF(object t, object u)
            {
                return new QJU(t, u);
            }
            
            public override void Lz()
            {
                base.Lz();
            }
            
            public override void IF()
            {
                base.IF();
            }

        }
    }

}
