namespace talvilin
{
    using System;
    using System.IO;
    using SBJSON;
    using SBPDF;
    using SBX509;
    using SBOpenTypeFont;
    using SBPAdES;
    using SBCertValidator;
    using SBCMS;
    using SBDC;
    using SBStringList;

    // The component adds PAdES signatures to PDF files
    [Oh("PDFSigner", 2050, "")]
    public class PDFSignerComponent : IvE
    {
        /// <summary>
        /// Base64 text that AddOutputIntent decodes into a new compressed stream with N set to 3.
        /// It is used as DestOutputProfile whenever the catalog offers no OutputIntent entry whose
        /// profile reference can be reused.
        /// </summary>
        private const string SRGBProfile = "AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//";

        /// <summary>
        /// Timestamp client shared by every handler this component configures. InitializeFields
        /// recreates it and wires HandleBeforeTimestamp plus the K and b events. Each timestamping
        /// path calls its i method with the chosen server before assigning it to handler.TSPClient.
        /// </summary>
        protected lR tspClient;
        /// <summary>
        /// Handler of the signature that SignInEditMode adds during an Open session. A non-null
        /// value makes a second SignInEditMode call in the same session fail with code 26214407.
        /// Close and av release it.
        /// </summary>
        protected TElPDFAdvancedPublicKeySecurityHandler signingHandler;
        /// <summary>
        /// Appearance settings for the signature widget. Its N is bound to the signature info's P
        /// in InitializeFields. SetupSignatureWidget copies its anchor, background and font choices
        /// onto each new signature.
        /// </summary>
        protected Ivv widget;
        /// <summary>
        /// When true, FillRevocationInfo copies the revocation data held in emi, emk and emm into
        /// the handler's CustomRevocationInfo. When false, UpdateLastSignature forces automatic
        /// collection on, because no custom data is supplied.
        /// </summary>
        protected bool includeRevocationInfo;
        /// <summary>
        /// Copied to handler.DeepValidation. SetupSignatureLevel refuses PAdES levels 4, 5 and 8
        /// unless it is true.
        /// </summary>
        protected bool deepValidation;
        /// <summary>
        /// Default for handler.AutoCollectRevocationInfo. PrepareSignature overrides it for several
        /// PAdES levels, and ApplyBrazilianPolicyOptions turns it off for RB and RT policies.
        /// </summary>
        protected bool autoCollectRevocationInfo;
        /// <summary>
        /// Maps to IncludeRevocationInfoToAdbeAttribute. For PAdES levels 4 and 5 it also decides
        /// whether automatic revocation collection stays on at all.
        /// </summary>
        protected bool includeRevInfoToAdbe;
        /// <summary>
        /// Kept as the library enum. Get/SetSignatureSizeEstimationStrategy translate it to and
        /// from the integers 0 to 3 used by the text settings.
        /// </summary>
        protected TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
        /// <summary>
        /// Passed to handler.PredefinedSignatureSize. It defaults to 0 and is stored as given.
        /// </summary>
        protected int predefinedSignatureSize;
        protected int extraSpace;
        protected bool ignoreTimestampFailure;
        /// <summary>
        /// Index of an existing empty signature field to sign into, or -1 to add a new field.
        /// FindEmptySignatureField overwrites it when emptyFullFieldName matches a field. Only
        /// InitializeFields and SetEmptyFieldIndex reset it, so a found index persists into later
        /// calls.
        /// </summary>
        protected int emptyFieldIndex;
        protected string emptyFullFieldName;
        /// <summary>
        /// Comma-separated list read by HandleBeforeSign. Known Proof* names set the matching
        /// commitment flags, and any other item is converted to an OID and added as a custom
        /// identifier.
        /// </summary>
        protected string commitments;
        protected int assemblyOptions;
        protected int signatureOptions;
        protected int padesOptions;
        protected TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
        protected bool useLegacyVisualStyle;
        protected bool autoRotate;
        protected int transparentColor;
        protected int transparentColorX;
        protected int transparentColorY;
        protected int transparentColorDelta;
        /// <summary>
        /// Only the value 2 switches signatures to hex-encoded text objects through UseHexEncoding.
        /// Every other value leaves hex encoding off.
        /// </summary>
        protected int textObjEncoding;
        /// <summary>
        /// Cache of fonts opened by LoadFont, keyed by resolved file name, with each TElOTFFileInfo
        /// stored as the list object. FreeFonts releases both the fonts and the list.
        /// </summary>
        protected TElStringList loadedFonts;
        /// <summary>
        /// Folders searched for font files. They are filled lazily through Ivs.ee, or replaced as a
        /// whole by the FontPaths setting.
        /// </summary>
        protected TElStringList fontPaths;
        /// <summary>
        /// Name/value list of system fonts, filled lazily by Ivs.ep. LoadFont resolves names
        /// through it, and GetSystemFontNames lists its names.
        /// </summary>
        protected TElStringList systemFonts;
        protected bool collectRevInfoForTimestamps;
        /// <summary>
        /// Carries the render decision while the SignatureWidgetPrepare event fires. A handler that
        /// reads or writes LastSignatureWidget can therefore decide whether the widget is drawn.
        /// </summary>
        protected bool lastSignatureWidget;
        /// <summary>
        /// Update compares it case-insensitively with TimestampOnly. Any other value, including the
        /// default, updates the signature and may add a document timestamp.
        /// </summary>
        protected string updateKind;
        /// <summary>
        /// Bit 1 adds a GTS_PDFA1 output intent and bit 2 a GTS_PDFX output intent in
        /// SetupDocumentOptions. A value of 3 adds both, and 0 adds none.
        /// </summary>
        protected int outputIntents;

        /// <summary>
        /// Passes the value through Ol.f by reference as an object and casts the result back. This
        /// lets every caller write x = FreeAndNil(x) for any reference type and store the returned
        /// value in the same field or local.
        /// </summary>
        private static T FreeAndNil<T>(T value) where T : class
        {
            object obj = value;
            Ol.f(ref obj);
            return (T)obj;
        }

        private static bool IsSupportedTimestampUrl(string url)
        {
            return SBStrUtils.__Global.StringStartsWith(url, "http://", true)
                || SBStrUtils.__Global.StringStartsWith(url, "https://", true)
                || SBStrUtils.__Global.StringStartsWith(url, "virtual://", true);
        }

        /// <summary>
        /// True only when info.LW() is 2 and info.LE() is 4 or 5. In those cases signing reopens
        /// the document and calls UpdateLastSignature, and the async path is refused.
        /// </summary>
        private static bool IsLongTermLevel(Ivj info)
        {
            return info.LW() == 2 && (info.LE() == 4 || info.LE() == 5);
        }

        /// <summary>
        /// Falls back to the built-in Adobe.PPKLite name when info.LC() is null or empty. The
        /// result becomes handler.CustomName for new signatures, document timestamps and
        /// timestamp-only updates.
        /// </summary>
        private static string GetCustomName(Ivj info)
        {
            string customName = info.LC();
            return string.IsNullOrEmpty(customName) ? "Adobe.PPKLite" : customName;
        }

        /// <summary>
        /// Restores every setting to its default and rebuilds widget and tspClient. It is called
        /// from the constructor and from aO, so each existing object is first passed through
        /// FreeAndNil before its replacement is created. Fonts, font paths, system fonts and the
        /// edit-session handler are dropped and get recreated lazily on next use.
        /// </summary>
        private void InitializeFields()
        {
            widget = FreeAndNil(widget);
            widget = new Ivv();
            widget.N = GetSignatureInfo().P;
            widget.pQ(new yT(HandleWidgetChange));
            tspClient = FreeAndNil(tspClient);
            tspClient = new lR();
            // HandleBeforeTimestamp is attached here so that each request made by this client
            // picks up the current server, policy and HTTP settings at the moment it is sent.
            tspClient.U(new lD(HandleBeforeTimestamp));
            tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(K);
            tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(b);
            systemFonts = FreeAndNil(systemFonts);
            fontPaths = FreeAndNil(fontPaths);
            signingHandler = FreeAndNil(signingHandler);
            FreeFonts();
            includeRevocationInfo = false;
            deepValidation = true;
            autoCollectRevocationInfo = true;
            includeRevInfoToAdbe = false;
            // psesSmart corresponds to the integer 1 in Get/SetSignatureSizeEstimationStrategy.
            sizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
            predefinedSignatureSize = 0;
            extraSpace = 0;
            ignoreTimestampFailure = false;
            // A value of -1 makes PrepareSignature add a new signature field instead of filling an
            // existing empty one.
            emptyFieldIndex = -1;
            emptyFullFieldName = "";
            commitments = "";
            transparentColor = -1;
            transparentColorX = -1;
            transparentColorY = -1;
            transparentColorDelta = 0;
            textObjEncoding = 0;
            collectRevInfoForTimestamps = false;
            assemblyOptions = 1;
            signatureOptions = 0;
            padesOptions = 35;
            extensionIdentifierMode = TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
            useLegacyVisualStyle = false;
            autoRotate = true;
            lastSignatureWidget = true;
            updateKind = "default";
            outputIntents = 0;
        }

        /// <summary>
        /// Rebuilds revocationInfo from the component's collected data. emi is copied into
        /// Certificates through IIb.O, each entry of emk contributes one CRL and each entry of emm
        /// one OCSP response. Clearing first means repeated calls on the same handler replace the
        /// data rather than accumulating duplicates.
        /// </summary>
        protected void FillRevocationInfo(TElPDFPublicKeyRevocationInfo revocationInfo)
        {
            byte[] buffer = null;
            revocationInfo.Clear();
            IIb.O(emi, revocationInfo.Certificates, false, true);
            int crlCount = emk.get_Count();
            for (int i = 0; i < crlCount; i++)
            {
                // AddCRL returns the index of the new slot, which is then filled by assigning the
                // stored entry's P object.
                int index = revocationInfo.AddCRL();
                revocationInfo[index].Assign(emk.E(i).P);
            }
            int ocspCount = emm.get_Count();
            for (int i = 0; i < ocspCount; i++)
            {
                int index = revocationInfo.AddOCSPResponse();
                // Each response is saved in two passes. The buffer is emptied, SaveBasic reports a
                // length through the ref size, the buffer is resized to that length, and the
                // response is saved again. A final resize trims the buffer before storing it.
                // Because one buffer is reused across iterations, each stored response gets a
                // buffer sized for itself.
                int size = 0;
                SBUtils.__Global.SetLength(ref buffer, size);
                emm.h(i).w_.SaveBasic(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                emm.h(i).w_.SaveBasic(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                revocationInfo.set_OCSPResponses(index, buffer);
            }
        }

        /// <summary>
        /// Prepares a freshly created fub before it is opened: decryption mode, ownership of
        /// activated security handlers, and hooks for decryption info, temporary streams and widget
        /// preparation. LoadDocument, ReopenDocument and OpenDocumentForEditing each call it on a
        /// new TElPDFDocument, so no instance receives these hooks twice.
        /// </summary>
        private void AttachDocumentHandlers()
        {
            fub.DecryptionMode = 2;
            fub.OwnActivatedSecurityHandlers = true;
            fub.Adobe8Compatibility = false;
            fub.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(Lc);
            fub.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(f);
            // Temporary streams are hooked on both the document and its PDFFile, so requests from
            // either level go to f.
            fub.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(f);
            // Attaching HandlePrepareSignatureWidget here lets every signature widget prepared by
            // the document pass through the SignatureWidgetPrepare event and the pre-render
            // callback.
            fub.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
        }

        /// <summary>
        /// Opens the input for a one-shot operation. The input stream comes from Ivs.m into fuc,
        /// and a new document is created in fub and opened, with BeforeOpenDocument and
        /// AfterOpenDocument notifications around Open. fuh starts false because nothing has been
        /// changed yet.
        /// </summary>
        protected void LoadDocument()
        {
            fuh = false;
            epe.eR();
            fuc = Ivs.m(elx, ely, elz, emd, fun);
            fud = true;
            fub = new TElPDFDocument();
            try
            {
                AttachDocumentHandlers();
                M(0, elw + ".BeforeOpenDocument.PDFDocument", fub);
                fub.Open(fuc);
                M(0, elw + ".AfterOpenDocument.PDFDocument", fub);
            }
            catch (Exception ex)
            {
                fub = FreeAndNil(fub);
                LH(false);
                fuw = FreeAndNil(fuw);
                Ivs.eU(fun);
                yW.i(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Starts the asynchronous DC flow instead of closing the document. It builds
        /// PSK-authenticated request parameters from the eoz settings and returns the state
        /// produced by fub.InitiateAsyncOperation, which SaveAsyncState later turns into text for
        /// the SignAsyncBegin caller.
        /// </summary>
        private TElDCAsyncState InitiateAsyncSigning()
        {
            // eoz.BB() selects the method: 1 gives PKCS#7, 0 gives PKCS#1, and any other value
            // reaches Ol.C with Unsupported async sign method.
            TSBDCAsyncSignMethod signMethod = TSBDCAsyncSignMethod.asmPKCS1;
            if (eoz.BB() == 1)
                signMethod = TSBDCAsyncSignMethod.asmPKCS7;
            else if (eoz.BB() == 0)
                signMethod = TSBDCAsyncSignMethod.asmPKCS1;
            else
                Ol.C(1048578, "Unsupported async sign method");
            SBDCSec.TElDCClientPSKRequestSignatureHandler requestHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
            SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
            try
            {
                requestHandler.KeyID = eoz.f();
                requestHandler.KeySecret = eoz.BP();
                // The neocps parameter is added only when eoz.fam is non-empty. Its name and value
                // are both passed as UTF-8 bytes.
                if (!string.IsNullOrEmpty(eoz.fam))
                    parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(eoz.fam), 0);
                parameters.AsyncSignMethod = signMethod;
                // rcoChain asks for the certificate chain in the async reply rather than only the
                // signing certificate.
                parameters.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
                parameters.SecurityParameters.SignatureHandler = requestHandler;
                parameters.SecurityParameters.UseAuthenticatedRequests = true;
                parameters.SecurityParameters.HashAlgorithm = eoz.H;
                parameters.PublicKeyAlgorithm = eoz.L;
                parameters.DocumentID = eoz.BD();
                // The document ID from eoz.BD() set above must match the one that SignAsyncEnd and
                // ExtractAsyncData later pass when they parse the reply.
                return fub.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(eoz.Bm()));
            }
            finally
            {
                // Both helper objects are released whether InitiateAsyncOperation returns a state
                // or throws.
                parameters = FreeAndNil(parameters);
                requestHandler = FreeAndNil(requestHandler);
            }
        }

        /// <summary>
        /// Finishes a one-shot operation. When save is true, E() runs first. Then either the async
        /// flow starts (async and save together) or fub is closed, saving only when save is true.
        /// The finally block always releases the document, fuw and the stream slot, and it passes
        /// the final save flag to LH. Returns the async state, or null when no async flow ran.
        /// </summary>
        protected TElDCAsyncState CloseSignedDocument(bool save, bool async)
        {
            TElDCAsyncState state = null;
            try
            {
                try
                {
                    if (save)
                        E();
                    if (async && save)
                        state = InitiateAsyncSigning();
                    else
                        fub.Close(save);
                }
                catch (Exception ex)
                {
                    // Clearing save here makes the finally block call LH(false), so a failed save
                    // is reported as not saved.
                    save = false;
                    yW.i(ex, "Failed to sign the file");
                }
            }
            finally
            {
                fub = FreeAndNil(fub);
                LH(save);
                fuw = FreeAndNil(fuw);
                Ivs.eU(fun);
            }
            return state;
        }

        /// <summary>
        /// Enters an update session counted by fuj. The outermost call (fuj 0) records the mode in
        /// fui and, in edit mode, opens the input for editing. A nested call checks that edit mode
        /// matches, then reopens fub only when yW.Oi rejects it, as after a nested EndUpdate
        /// finished the document. Each successful call increments fuj, so every BeginUpdate must be
        /// paired with one EndUpdate.
        /// </summary>
        protected void BeginUpdate(bool editMode)
        {
            if (fuj == 0)
            {
                epe.eR();
                fui = editMode;
                fuh = false;
                if (editMode)
                {
                    fuc = Ivs.m(elx, ely, elz, emd, fun);
                    fud = true;
                    try
                    {
                        OpenDocumentForEditing();
                    }
                    catch (Exception)
                    {
                        LH(false);
                        Ivs.eU(fun);
                        throw;
                    }
                }
                else
                    Ol.l();
                try
                {
                    s();
                    Y();
                    V();
                    l();
                    if (eou && epb.get_Count() > 0)
                        f();
                }
                catch (Os)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    yW.i(ex, "Failed to load the file");
                }
            }
            else
            {
                // Asking for edit mode inside a session that began in non-edit mode is refused
                // with code 1048579.
                if (!fui && editMode)
                    Ol.C(1048579, "The component is not in edit mode");
                // fub was passed to FreeAndNil by FinishEditing when an inner EndUpdate saved
                // changes. In that case it is reopened from fuc and the same loading steps as the
                // outermost call run again.
                if (!yW.Oi(fub))
                {
                    OpenDocumentForEditing();
                    try
                    {
                        s();
                        Y();
                        V();
                        l();
                    }
                    catch (Os)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        yW.i(ex, "Failed to load the file");
                    }
                }
            }
            // Reached only after the document is open, so a failed open leaves the nesting depth
            // as it was.
            fuj++;
        }

        /// <summary>
        /// Leaves one nesting level. At depth 0 in edit mode, FinishEditing saves or discards the
        /// document. LH and Ivs.eU then run even if finishing failed, and LH receives true only
        /// when save was requested and finishing completed. At a positive depth, the document is
        /// finished early only when fuh is set or async is requested. Example: Open takes fuj to 1,
        /// Update takes it to 2, and Update's EndUpdate returns to 1 with fuh true, saving the
        /// update while the session stays open.
        /// </summary>
        protected TElDCAsyncState EndUpdate(bool save, bool async)
        {
            fuj--;
            TElDCAsyncState state = null;
            if (fuj == 0)
            {
                if (fui)
                {
                    bool closed = false;
                    try
                    {
                        state = FinishEditing(save, async);
                        closed = true;
                    }
                    finally
                    {
                        LH(save && closed);
                        Ivs.eU(fun);
                    }
                    // Reached only when FinishEditing did not throw, so a failure leaves fui set.
                    fui = false;
                }
                else
                    Ol.l();
            }
            else if (fuj > 0)
            {
                if (fuh || async)
                    state = FinishEditing(save, async);
            }
            // Catches an EndUpdate without a matching BeginUpdate. The decrement takes fuj to -1,
            // neither branch above runs, and fuj is clamped back to 0.
            if (fuj < 0)
                fuj = 0;
            return state;
        }

        /// <summary>
        /// Saves the current document through E() and Close(true), then opens fuc again from its
        /// first byte with a fresh TElPDFDocument and the usual hooks. Long-term signing relies on
        /// this so UpdateLastSignature and AddArchivalTimestamp work on the saved signature. Save
        /// or reopen errors go to yW.i with Failed to sign the file. The loading steps at the end
        /// run outside the try block.
        /// </summary>
        protected void ReopenDocument()
        {
            try
            {
                E();
                fub.Close(true);
                fub = FreeAndNil(fub);
                fub = new TElPDFDocument();
                AttachDocumentHandlers();
                M(0, elw + ".BeforeOpenDocument.PDFDocument", fub);
                // fuc is rewound so Open starts from its first byte rather than from where the
                // Close left it.
                fuc.Position = 0L;
                fub.Open(fuc);
                M(0, elw + ".AfterOpenDocument.PDFDocument", fub);
            }
            catch (Exception ex)
            {
                yW.i(ex, "Failed to sign the file");
            }
            s();
            Y();
            V();
            l();
        }

        /// <summary>
        /// Adds validation data to the newest signature in fub, which after ReopenDocument is the
        /// one just written. Only advanced public-key handlers can be updated. The handler gets the
        /// same validation settings as Update, except that ForceCompleteChainValidation is always
        /// on here.
        /// </summary>
        protected void UpdateLastSignature()
        {
            // With zero signatures, SignatureCount - 1 would be -1, so the call is refused with
            // Index out of bounds first.
            if (fub.SignatureCount == 0)
                Ol.C(1048577, "Index out of bounds");
            TElPDFSignature signature = fub.get_Signatures(fub.SignatureCount - 1);
            if (!(signature.Handler is TElPDFAdvancedPublicKeySecurityHandler))
                Ol.C(26214409, "Cannot update this type of signature");
            TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as TElPDFAdvancedPublicKeySecurityHandler;
            SetupSecurityHandler(handler, false);
            // When includeRevocationInfo is false, no custom revocation data is supplied, so
            // automatic collection is forced on. Otherwise the user's autoCollectRevocationInfo
            // applies.
            if (!includeRevocationInfo)
                handler.AutoCollectRevocationInfo = true;
            else
                handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
            handler.ForceCompleteChainValidation = true;
            handler.IgnoreChainValidationErrors = enh;
            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
            handler.DeepValidation = deepValidation;
            if (includeRevocationInfo)
                FillRevocationInfo(handler.CustomRevocationInfo);
            try
            {
                M(0, elw + ".BeforeUpdate.PdfSignature", signature);
                M(0, elw + ".BeforeUpdate.SecurityHandler", handler);
                signature.Update();
            }
            catch (Exception ex)
            {
                // Update failures go to yW.Ot with the original exception rather than to yW.i with
                // a message.
                yW.Ot(ex);
            }
        }

        /// <summary>
        /// Adds a new signature slot of document-timestamp type that uses the given handler and
        /// server. Visible timestamps get a widget and the hash named by epe.ev(). Invisible
        /// timestamps use eoo as the hash name and have no widget. The caller releases the handler
        /// only after the document is saved: AddArchivalTimestamp after ReopenDocument, and Update
        /// after EndUpdate.
        /// </summary>
        protected void AddDocumentTimestamp(string tsaUrl, TElPDFAdvancedPublicKeySecurityHandler handler, bool invisible)
        {
            // An empty tsaUrl is refused with code 26214411 before any signature slot is added.
            if (Ol.h(tsaUrl))
                Ol.C(26214411, "No timestamp server specified");
            DS("BeforeDocumentTimestamp", "");
            Ivj info = GetSignatureInfo();
            int index = fub.AddSignature();
            TElPDFSignature signature = fub.get_Signatures(index);
            handler.PAdESSignatureType = TSBPAdESSignatureType.pastDocumentTimestamp;
            SetupSecurityHandler(handler, false);
            signature.Handler = handler;
            if (IsSupportedTimestampUrl(tsaUrl))
            {
                // Passes 28932 together with eoo, whereas SetupTimestampClient passes 0 with the
                // signature's ev().
                tspClient.i(tsaUrl, eoo, "", 28932);
                handler.TSPClient = tspClient;
            }
            else
                Ol.C(1048584, "Unsupported timestamp type");
            if (!invisible)
            {
                handler.HashAlgorithm = IIh.Bj(epe.ev());
                SetupSignatureWidget(signature);
            }
            else
            {
                handler.HashAlgorithm = IIh.Bj(eoo);
                signature.Invisible = true;
            }
            // SetupDocumentOptions runs here too, so document timestamps also receive assembly
            // options and any missing output intents.
            SetupDocumentOptions(fub);
            handler.PAdESOptions = padesOptions;
            handler.ExtensionIdentifierMode = extensionIdentifierMode;
            signature.Options = signatureOptions;
            signature.UseHexEncoding = textObjEncoding == 2;
            handler.CustomName = GetCustomName(info);
            handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
            handler.IgnoreChainValidationErrors = enh;
            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
            if (includeRevocationInfo)
                FillRevocationInfo(handler.CustomRevocationInfo);
            handler.OfflineMode = enf;
            handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
            handler.DeepValidation = deepValidation;
            handler.ForceCompleteChainValidation = eng;
            handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
            handler.PredefinedSignatureSize = predefinedSignatureSize;
            signature.ExtraSpace = extraSpace;
            handler.IgnoreTimestampFailure = ignoreTimestampFailure;
            // The signing time is the current UTC time when the slot is prepared, not when the
            // document is later saved.
            signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
        }

        /// <summary>
        /// Resolves emptyFullFieldName to an index among the document's empty signature fields by
        /// exact, case-sensitive comparison with FullFieldName, and the first match wins. When no
        /// name is set or nothing matches, emptyFieldIndex keeps its previous value, so an index
        /// set through SetEmptyFieldIndex still applies.
        /// </summary>
        private void FindEmptySignatureField()
        {
            if (Ol.h(emptyFullFieldName))
                return;
            int count = fub.EmptySignatureFieldCount;
            for (int i = 0; i < count; i++)
            {
                if (fub.get_EmptySignatureFields(i).FullFieldName == emptyFullFieldName)
                {
                    emptyFieldIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// With no server in eon, the handler gets no TSP client. Otherwise the shared tspClient is
        /// pointed at eon and attached, and an unsupported scheme is refused with code 1048584.
        /// </summary>
        private void SetupTimestampClient(TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            if (Ol.h(eon))
            {
                handler.TSPClient = null;
                return;
            }
            if (IsSupportedTimestampUrl(eon))
            {
                tspClient.i(eon, eoo, SignatureInfo.ev(), 0);
                handler.TSPClient = tspClient;
            }
            else
                Ol.C(1048584, "Unsupported timestamp type");
        }

        /// <summary>
        /// Creates the signature that a Sign call produces and configures its handler from the
        /// component fields and the signature info. SetupSignatureLevel runs before the revocation
        /// and chain-validation choices because they branch on the same LW/LE values.
        /// ApplyBrazilianPolicyOptions runs last, so its changes to AutoCollectRevocationInfo,
        /// TSPClient and ForceCompleteChainValidation win over the values set earlier here.
        /// </summary>
        private TElPDFSignature PrepareSignature(Ivj info, TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
        {
            SetupSecurityHandler(handler, external);
            FindEmptySignatureField();
            int index;
            // A negative emptyFieldIndex adds a new field. Otherwise the existing empty field at
            // that index receives the signature.
            if (emptyFieldIndex < 0)
                index = fub.AddSignature();
            else
                index = fub.AddSignature(emptyFieldIndex);
            TElPDFSignature signature = fub.get_Signatures(index);
            signature.Handler = handler;
            SetupSignatureWidget(signature);
            SetupDocumentOptions(fub);
            handler.PAdESOptions = padesOptions;
            handler.ExtensionIdentifierMode = extensionIdentifierMode;
            signature.Options = signatureOptions;
            signature.UseHexEncoding = textObjEncoding == 2;
            handler.CustomName = GetCustomName(info);
            handler.OfflineMode = enf;
            handler.HashAlgorithm = IIh.Bj(epe.ev());
            handler.UsePSS = info.epv;
            s(true);
            handler.CertStorage = eoy;
            // Runs only when PSS is requested and eoy holds at least one certificate, in which
            // case the first certificate of eoy is passed to IIh.P.
            if (info.epv && eoy.Count > 0)
                IIh.P(eoy[0], epa, info.ev());
            SetupSignatureLevel(info, ref handler);
            SetupTimestampClient(handler);
            if (includeRevocationInfo)
                FillRevocationInfo(handler.CustomRevocationInfo);
            handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
            // For PAdES (LW 2), automatic revocation collection depends on LE. Levels 2, 3, 6 and
            // 7 switch it off. Level 8 switches it on when no custom revocation data is included.
            // Levels 4 and 5 keep it only when revocation data also goes into the Adbe attribute,
            // forced on when no custom data exists. Every other case uses
            // autoCollectRevocationInfo. Example: LE 4 with includeRevInfoToAdbe true and
            // includeRevocationInfo false yields true.
            bool isPAdES = info.LW() == 2;
            int level = info.LE();
            if (isPAdES && (level == 6 || level == 7 || level == 2 || level == 3))
                handler.AutoCollectRevocationInfo = false;
            else if (isPAdES && !includeRevocationInfo && level == 8)
                handler.AutoCollectRevocationInfo = true;
            else if (isPAdES && (level == 4 || level == 5))
            {
                if (includeRevInfoToAdbe)
                {
                    if (!includeRevocationInfo)
                        handler.AutoCollectRevocationInfo = true;
                    else
                        handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                }
                else
                    handler.AutoCollectRevocationInfo = false;
            }
            else
                handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
            handler.IgnoreChainValidationErrors = enh;
            handler.DeepValidation = deepValidation;
            // Levels 8, 4 and 5 always force complete chain validation, and every other case takes
            // eng.
            if (isPAdES && (level == 8 || level == 4 || level == 5))
                handler.ForceCompleteChainValidation = true;
            else
                handler.ForceCompleteChainValidation = eng;
            handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
            handler.PredefinedSignatureSize = predefinedSignatureSize;
            signature.ExtraSpace = extraSpace;
            handler.IgnoreTimestampFailure = ignoreTimestampFailure;
            handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
            ApplyBrazilianPolicyOptions(handler, signature);
            return signature;
        }

        /// <summary>
        /// Adds an invisible document timestamp from eon and writes it by reopening the document.
        /// It then updates the last signature, which is now that timestamp, so its validation data
        /// is added too. The temporary handler is released once ReopenDocument has closed and
        /// reopened the document.
        /// </summary>
        private void AddArchivalTimestamp()
        {
            TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new TElPDFAdvancedPublicKeySecurityHandler();
            try
            {
                M(0, elw + ".BeforeTimestamp.SecurityHandler", timestampHandler);
                AddDocumentTimestamp(eon, timestampHandler, true);
                ReopenDocument();
            }
            finally
            {
                timestampHandler = FreeAndNil(timestampHandler);
            }
            UpdateLastSignature();
        }

        /// <summary>
        /// One-shot signing: load the document, check certificate and mode, prepare the signature,
        /// run the long-term steps if needed, then close. For a local synchronous signature with LW
        /// other than 3 and Lj() false, eov must hold a certificate with a private key. A missing
        /// certificate is tolerated only when fuh is already set. Returns the serialized async
        /// state, or an empty string when no state was produced.
        /// </summary>
        protected string SignInternal(bool external, bool async)
        {
            string result = null;
            try
            {
                emc = Ol.V();
                Ivj info = GetSignatureInfo();
                epe.eR();
                TElPDFSignature signature = null;
                bool signed = false;
                LoadDocument();
                try
                {
                    TElPDFAdvancedPublicKeySecurityHandler handler = new TElPDFAdvancedPublicKeySecurityHandler();
                    try
                    {
                        try
                        {
                            s();
                            Y();
                            V();
                            l();
                            if (eou && epb.get_Count() > 0)
                                f();
                            bool noCertificate = false;
                            // The certificate check is skipped for external and async signing,
                            // where the key is used elsewhere, and for LW 3 or when Lj() is true.
                            if (!external && !async && info.LW() != 3 && !info.Lj())
                            {
                                if (eov == null)
                                    noCertificate = true;
                                if (eov != null && !eov.mI().PrivateKeyExists)
                                    Ol.C(1048581, "The certificate does not have an associated private key");
                            }
                            // DC signing, external or async, cannot produce LW 3 signatures. Async
                            // is also refused for the long-term levels chosen by IsLongTermLevel.
                            if ((external || async) && info.LW() == 3)
                                Ol.C(26214410, "The signature type is not supported with DC");
                            if (async && IsLongTermLevel(info))
                                Ol.C(26214410, "The signature type is not supported with DC");
                            if (!noCertificate)
                            {
                                signature = PrepareSignature(info, handler, external);
                                // For long-term levels the new signature is written by
                                // ReopenDocument, then UpdateLastSignature adds its validation
                                // data. LE 5 adds an archival timestamp on top.
                                if (IsLongTermLevel(info))
                                {
                                    M(0, elw + ".BeforeSign.PdfSignature", signature);
                                    M(0, elw + ".BeforeSign.SecurityHandler", handler);
                                    M(0, elw + ".BeforeSign.PDFDocument", fub);
                                    ReopenDocument();
                                    UpdateLastSignature();
                                    if (info.LE() == 5)
                                        AddArchivalTimestamp();
                                }
                                signed = true;
                            }
                            else
                            {
                                // Without a certificate the call counts as signed only when fuh
                                // was already set. Otherwise it is refused with code 1048578.
                                signed = fuh;
                                if (!fuh)
                                    Ol.C(1048578, "No signing certificate is provided");
                            }
                        }
                        catch (Exception ex)
                        {
                            yW.Ot(ex);
                        }
                    }
                    finally
                    {
                        // Runs on success and on failure. signed decides whether
                        // CloseSignedDocument saves, so any failure before signed became true
                        // discards the document.
                        if (signed)
                        {
                            M(0, elw + ".BeforeSign.PdfSignature", signature);
                            M(0, elw + ".BeforeSign.SecurityHandler", handler);
                            M(0, elw + ".BeforeSign.PDFDocument", fub);
                        }
                        TElDCAsyncState state = CloseSignedDocument(signed, async);
                        handler = FreeAndNil(handler);
                        // A state exists only when async and signed were both true. It is turned
                        // into text and released, and every other outcome returns an empty string.
                        if (state != null)
                        {
                            result = SaveAsyncState(state);
                            state = FreeAndNil(state);
                        }
                        else
                            result = "";
                    }
                }
                finally
                {
                    U();
                }
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// Signs inside an open edit session without closing the document; saving happens when the
        /// session ends. signingHandler keeps the handler so that only one signature is allowed per
        /// session. For long-term levels it is released right after ReopenDocument, and
        /// UpdateLastSignature works on the reopened document. fuh is set at the end so that
        /// EndUpdate saves.
        /// </summary>
        protected void SignInEditMode(bool external)
        {
            if (signingHandler != null)
                Ol.C(26214407, "The document has already been signed once during this session");
            try
            {
                Ivj info = GetSignatureInfo();
                epe.eR();
                // Same certificate rule as SignInternal, except that a missing certificate is
                // always refused here, because no earlier change can stand in for the signature.
                if (!external && info.LW() != 3 && !info.Lj())
                {
                    if (eov == null)
                        Ol.C(1048578, "No signing certificate is provided");
                    if (!eov.mI().PrivateKeyExists)
                        Ol.C(1048581, "The certificate does not have an associated private key");
                }
                // Only the LW 3 restriction applies to external signing here; async signing has no
                // edit-mode path.
                if (external && info.LW() == 3)
                    Ol.C(26214410, "The signature type is not supported with DC");
                signingHandler = new TElPDFAdvancedPublicKeySecurityHandler();
                TElPDFSignature signature = PrepareSignature(info, signingHandler, external);
                if (IsLongTermLevel(info))
                {
                    try
                    {
                        M(0, elw + ".BeforeSign.PdfSignature", signature);
                        M(0, elw + ".BeforeSign.SecurityHandler", signingHandler);
                        M(0, elw + ".BeforeSign.PDFDocument", fub);
                        ReopenDocument();
                    }
                    finally
                    {
                        signingHandler = FreeAndNil(signingHandler);
                    }
                    UpdateLastSignature();
                    if (info.LE() == 5)
                        AddArchivalTimestamp();
                }
                fuh = true;
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Writes the state to a memory stream as JSON when eoz.BN() is 4 and as XML otherwise,
        /// then returns the bytes as UTF-8 text. SignAsyncEnd and ExtractAsyncData parse replies
        /// using the same eoz.BN() == 4 switch.
        /// </summary>
        protected string SaveAsyncState(TElDCAsyncState state)
        {
            MemoryStream stream = new MemoryStream();
            try
            {
                if (eoz.BN() == 4)
                    state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                else
                    state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
            }
            finally
            {
                stream = FreeAndNil(stream);
            }
        }

        /// <summary>
        /// Hooks the validator events onto handler and enables reuse of collected revocation data.
        /// For external signing it also switches to remote signing, routes hash signing to
        /// HandleRemoteSign and picks CMS or PKCS#1 from pp().BB() (1 or 0). It is used both for
        /// new handlers and for handlers taken from existing signatures in UpdateLastSignature and
        /// Update.
        /// </summary>
        protected void SetupSecurityHandler(TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
        {
            ((gW)this).f();
            handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(HandleCertValidatorPrepared);
            handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(HandleCertValidatorFinished);
            handler.ReuseCollectedRevocationInfo = true;
            if (external)
            {
                handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
                handler.RemoteSigningMode = true;
                if (pp().BB() == 1)
                    handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                else if (pp().BB() == 0)
                    handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                else
                    Ol.C(1048578, "Unsupported async sign method");
                // ExternalHashCalculation comes from eoz.Bh(). SignRemotely turns true into
                // InputIsHash=0 and false into InputIsHash=1.
                handler.RemoteSigningParams.ExternalHashCalculation = eoz.Bh();
            }
        }

        /// <summary>
        /// Marks the handler as enhanced and hooks HandleBeforeSign, which writes policy,
        /// commitments and custom attributes into the CMS message. This is the only place that hook
        /// is attached, so basic signatures never receive those attributes.
        /// </summary>
        private void UseEnhancedSignature(TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            handler.PAdESSignatureType = TSBPAdESSignatureType.pastEnhanced;
            handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
        }

        /// <summary>
        /// Chooses the PAdES signature type from info.LW() and info.LE(), and checks each level's
        /// prerequisites before anything is signed.
        /// </summary>
        protected void SetupSignatureLevel(Ivj info, ref TElPDFAdvancedPublicKeySecurityHandler handler)
        {
            if (info.LW() == 2)
            {
                switch (info.LE())
                {
                    // LE 2 and 6 need nothing beyond the enhanced type.
                    case 2:
                    case 6:
                        UseEnhancedSignature(handler);
                        break;
                    // LE 7 needs a policy ID, a policy hash algorithm and a policy hash from epe.
                    // HandleBeforeSign writes all three into the message.
                    case 7:
                        if (string.IsNullOrEmpty(epe.pp()))
                            Ol.C(1048578, "PolicyID is required to create an EPES signature");
                        if (string.IsNullOrEmpty(epe.pe()))
                            Ol.C(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
                        if (string.IsNullOrEmpty(epe.pO()))
                            Ol.C(1048578, "PolicyHash is required to create an EPES signature");
                        UseEnhancedSignature(handler);
                        break;
                    // LE 3 needs a timestamp server in eon.
                    case 3:
                        if (Ol.h(eon))
                            Ol.C(1048578, "No timestamp server specified");
                        UseEnhancedSignature(handler);
                        break;
                    // LE 4, 5 and 8 need both DeepValidation and a timestamp server.
                    case 4:
                    case 5:
                    case 8:
                        if (!deepValidation)
                            Ol.C(1048578, "DeepValidation must be switched on when creating LTV signatures");
                        if (Ol.h(eon))
                            Ol.C(1048578, "No timestamp server specified");
                        UseEnhancedSignature(handler);
                        break;
                    // Any other LE under LW 2 produces a basic signature without the
                    // HandleBeforeSign hook.
                    default:
                        handler.PAdESSignatureType = TSBPAdESSignatureType.pastBasic;
                        break;
                }
            }
            else if (info.LW() == 3)
            {
                // LW 3 creates a document timestamp and also needs a server in eon.
                if (Ol.h(eon))
                    Ol.C(1048578, "No timestamp server specified");
                handler.PAdESSignatureType = TSBPAdESSignatureType.pastDocumentTimestamp;
            }
            else
                handler.PAdESSignatureType = TSBPAdESSignatureType.pastBasic;
        }

        /// <summary>
        /// Rebuilds the signature's appearance. Fonts, font objects and images from earlier use are
        /// cleared, the signature info applies its settings through O, and the widget's anchor and
        /// background values are copied. An empty font name, or widget.Bz() true, gives Helvetica,
        /// and a standard Type 1 name maps directly. Any other name is loaded through LoadFont,
        /// with DocumentVersion values of 120 or lower raised to 160.
        /// </summary>
        protected void SetupSignatureWidget(TElPDFSignature signature)
        {
            signature.WidgetProps.ClearFonts();
            signature.WidgetProps.ClearFontObjects();
            signature.WidgetProps.ClearImages();
            // The third argument is true only when widget.u is 0.
            GetSignatureInfo().O(signature, fub, (int)widget.u == 0, widget);
            signature.WidgetProps.UseExistingSize = true;
            signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
            signature.WidgetProps.AutoRotate = autoRotate;
            signature.WidgetProps.PositionAnchor = widget.u;
            signature.WidgetProps.BackgroundPosition = widget.ftr;
            signature.WidgetProps.BackgroundOffsetX = widget.fts;
            signature.WidgetProps.BackgroundOffsetY = widget.ftt;
            if (Ol.h(widget.hh()) || widget.Bz())
                signature.WidgetProps.StandardFont = TSBPDFStandardType1Font.psfHelvetica;
            else
            {
                signature.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(widget.hh());
                // A result of 0 means the name matched no standard font, so it goes to LoadFont as
                // a file or system font.
                if ((int)signature.WidgetProps.StandardFont == 0)
                {
                    if (fub.DocumentVersion <= 120)
                        fub.DocumentVersion = 160;
                    signature.WidgetProps.TrueTypeFont = LoadFont(Ol.T(widget.hh()));
                }
            }
        }

        /// <summary>
        /// Applies assemblyOptions and adds the output intents selected by the bits of
        /// outputIntents. AddOutputIntent returns early for a subtype already present, so repeated
        /// calls do not duplicate entries.
        /// </summary>
        protected void SetupDocumentOptions(TElPDFDocument document)
        {
            document.AssemblyOptions = assemblyOptions;
            if ((outputIntents & 1) > 0)
                AddOutputIntent("GTS_PDFA1", document);
            if ((outputIntents & 2) > 0)
                AddOutputIntent("GTS_PDFX", document);
        }

        /// <summary>
        /// Called by HandlePrepareSignatureWidget after setup when a pre-render handler asked for
        /// release.
        /// </summary>
        protected void ResetWidget() => widget.Bf();

        /// <summary>
        /// Compares eos case-insensitively with each given name and stops at the first match. An
        /// empty argument list returns false.
        /// </summary>
        private bool IsPolicy(params string[] policies)
        {
            foreach (string policy in policies)
            {
                if (SBStrUtils.__Global.StringEquals(eos, policy, true))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adjusts the handler for policy names in eos. RB and RT policies switch automatic
        /// revocation collection off. When the handler type's integer value is 0, RB, RT, RC and RA
        /// make it enhanced, and RT, RC and RA get a fixed timestamp server if eon is empty. RA
        /// also forces complete chain validation. Example: BR.AD_RT_v1_1 on such a handler with no
        /// eon gives enhanced type, the fixed server and collection off.
        /// </summary>
        protected void ApplyBrazilianPolicyOptions(TElPDFAdvancedPublicKeySecurityHandler handler, TElPDFSignature signature)
        {
            if (Ol.h(eos))
                return;
            if (IsPolicy("BR.AD_RB_v1_0", "BR.AD_RB_v1_1", "BR.AD_RT_v1_0", "BR.AD_RT_v1_1"))
                handler.AutoCollectRevocationInfo = false;
            if ((int)handler.PAdESSignatureType == 0)
            {
                if (IsPolicy("BR.AD_RB_v1_0", "BR.AD_RB_v1_1", "BR.AD_RT_v1_0", "BR.AD_RT_v1_1", "BR.AD_RC_v1_1", "BR.AD_RC_v1_2", "BR.AD_RA_v1_1", "BR.AD_RA_v1_2"))
                    UseEnhancedSignature(handler);
                if (Ol.h(eon) && IsPolicy("BR.AD_RT_v1_0", "BR.AD_RT_v1_1", "BR.AD_RC_v1_1", "BR.AD_RC_v1_2", "BR.AD_RA_v1_1", "BR.AD_RA_v1_2"))
                {
                    // The fixed server is set up with eoo and 28932, like document timestamps, and
                    // replaces any client assigned earlier.
                    tspClient.i("https://freetsa.org/tsr", eoo, "", 28932);
                    handler.TSPClient = tspClient;
                }
                if (IsPolicy("BR.AD_RA_v1_1", "BR.AD_RA_v1_2"))
                    handler.ForceCompleteChainValidation = true;
            }
        }

        /// <summary>
        /// Writes the explicit signature-policy attribute for the BR.AD_R* names. Each listed name
        /// has its own policy OID, policy URI and SHA-256 policy hash, all passed to
        /// SetSignaturePolicy. Names that start with BR.AD_R but are not listed, and every other
        /// eos value, leave the message unchanged. HandleBeforeSign calls this only when epe holds
        /// no policy ID.
        /// </summary>
        protected void ApplyBrazilianPolicy(TElSignedCMSMessage message)
        {
            if (Ol.h(eos))
                return;
            Ivj info = GetSignatureInfo();
            if (!SBStrUtils.__Global.StringStartsWith(eos, "BR.AD_R", true))
                return;
            if (IsPolicy("BR.AD_RB_v1_0"))
                SetSignaturePolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message, info);
            else if (IsPolicy("BR.AD_RB_v1_1"))
                SetSignaturePolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message, info);
            else if (IsPolicy("BR.AD_RT_v1_0"))
                SetSignaturePolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message, info);
            else if (IsPolicy("BR.AD_RT_v1_1"))
                SetSignaturePolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message, info);
            else if (IsPolicy("BR.AD_RC_v1_1"))
                SetSignaturePolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message, info);
            else if (IsPolicy("BR.AD_RC_v1_2"))
                SetSignaturePolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message, info);
            else if (IsPolicy("BR.AD_RA_v1_1"))
                SetSignaturePolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message, info);
            else if (IsPolicy("BR.AD_RA_v1_2"))
                SetSignaturePolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message, info);
        }

        /// <summary>
        /// Registered on the widget in InitializeFields and does nothing with the notification.
        /// </summary>
        protected void HandleWidgetChange(object sender)
        {
        }

        /// <summary>
        /// Runs after a handler prepares a certificate validator. T and eoe.j receive the validator
        /// first, then the AfterCertValidatorPrepared notifications expose the validator and the
        /// certificate.
        /// </summary>
        protected void HandleCertValidatorPrepared(object sender, ref TElX509CertificateValidator validator, TElX509Certificate certificate)
        {
            T(validator);
            eoe.j(validator);
            M(0, elw + ".AfterCertValidatorPrepared.CertValidator", validator);
            M(0, elw + ".AfterCertValidatorPrepared.Certificate", certificate);
        }

        /// <summary>
        /// The notifications fire before epe.P records validity and reason and eoe.P receives the
        /// validator.
        /// </summary>
        protected void HandleCertValidatorFinished(object sender, TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason)
        {
            M(0, elw + ".BeforCertValidatorFinished.CertValidator", validator);
            M(0, elw + ".BeforCertValidatorFinished.Certificate", certificate);
            epe.P(validator, validity, reason);
            eoe.P(validator);
        }

        /// <summary>
        /// Adds a user-notice qualifier to the first signer's policy when ((gl)info).s or info.c is
        /// non-empty. c goes to ExplicitText and s to Organization, then each entry of info.epz is
        /// added as a notice number. A null epz adds none.
        /// </summary>
        private void AddUserNotice(TElSignedCMSMessage message, Ivj info)
        {
            if (string.IsNullOrEmpty(((gl)info).s) && string.IsNullOrEmpty(info.c))
                return;
            int qualifier = message[0].SignaturePolicy.AddQualifier();
            message[0].SignaturePolicy[qualifier].QualifierType = TSBSigPolicyQualifierType.spqtUserNotice;
            message[0].SignaturePolicy[qualifier].ExplicitText = info.c;
            message[0].SignaturePolicy[qualifier].Organization = ((gl)info).s;
            int count = info.epz != null ? info.epz.Length : 0;
            for (int i = 0; i < count; i++)
            {
                int number = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
                message[0].SignaturePolicy[qualifier][number] = info.epz[i];
            }
        }

        /// <summary>
        /// Fills the first signer of the CMS message just before it is signed. A policy ID in epe
        /// takes priority over the Brazilian presets. Commitments and custom attributes are added
        /// regardless of which policy path ran.
        /// </summary>
        protected void HandleBeforeSign(object sender, TElSignedCMSMessage message)
        {
            Ivj info = GetSignatureInfo();
            if (!string.IsNullOrEmpty(epe.pp()))
            {
                message[0].SignaturePolicy.Included = true;
                message[0].SignaturePolicy.Signed = true;
                message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(epe.pp());
                message[0].SignaturePolicy.PolicyHash.HashAlgorithm = IIh.Bj(epe.pe());
                message[0].SignaturePolicy.PolicyHash.HashValue = gs.C(epe.pO());
                // An optional URI qualifier from info.R is added ahead of the user notice.
                if (!string.IsNullOrEmpty(info.R))
                {
                    int qualifier = message[0].SignaturePolicy.AddQualifier();
                    message[0].SignaturePolicy[qualifier].QualifierType = TSBSigPolicyQualifierType.spqtURI;
                    message[0].SignaturePolicy[qualifier].URI = info.R;
                }
                AddUserNotice(message, info);
            }
            else
                ApplyBrazilianPolicy(message);
            if (!string.IsNullOrEmpty(commitments))
            {
                message[0].CommitmentTypeIndication.Included = true;
                message[0].CommitmentTypeIndication.Signed = true;
                // Example: ProofOfOrigin,1.2.3 sets ProofOfOrigin and adds 1.2.3 converted by
                // StrToOID as a custom identifier. Names are compared with the default
                // StringEquals overload.
                string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
                int count = items != null ? items.Length : 0;
                for (int i = 0; i < count; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfOrigin"))
                        message[0].CommitmentTypeIndication.ProofOfOrigin = true;
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfReceipt"))
                        message[0].CommitmentTypeIndication.ProofOfReceipt = true;
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfDelivery"))
                        message[0].CommitmentTypeIndication.ProofOfDelivery = true;
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfSender"))
                        message[0].CommitmentTypeIndication.ProofOfSender = true;
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfApproval"))
                        message[0].CommitmentTypeIndication.ProofOfApproval = true;
                    else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfCreation"))
                        message[0].CommitmentTypeIndication.ProofOfCreation = true;
                    else
                        message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[i]));
                }
            }
            // Custom attribute text is parsed only when either field is set. Exceptions are
            // swallowed here, and per entry in AddCustomAttributes, so a malformed entry is
            // skipped and signing still goes ahead.
            if (!string.IsNullOrEmpty(info.ftz) || !string.IsNullOrEmpty(info.fua))
            {
                try
                {
                    sg parser = new sg(null, null);
                    try
                    {
                        AddCustomAttributes(parser, info.ftz, message[0].CustomSignedAttributes);
                        AddCustomAttributes(parser, info.fua, message[0].CustomUnsignedAttributes);
                    }
                    finally
                    {
                        parser = FreeAndNil(parser);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The handler's hash goes to SignRemotely, and the returned bytes become the signed value
        /// handed back to the handler.
        /// </summary>
        protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
        {
            signedHash = SignRemotely(sender as TElPDFAdvancedPublicKeySecurityHandler, hash);
        }

        /// <summary>
        /// Lets callers decide per signature whether the widget is drawn. The signature name goes
        /// to Lk, and lastSignatureWidget carries the render flag through the
        /// SignatureWidgetPrepare event. An IvD owner can then suppress rendering or request
        /// release through FirePreRenderWidget. The widget is set up in every case, and ResetWidget
        /// runs afterwards only when release was requested.
        /// </summary>
        protected void HandlePrepareSignatureWidget(object sender, TElPDFSignature signature, ref bool render)
        {
            GetSignatureInfo().Lk(signature.SignatureName);
            lastSignatureWidget = render;
            DS("SignatureWidgetPrepare", "");
            render = lastSignatureWidget;
            bool release = false;
            if (elv != null)
            {
                // The flags travel as bool[] boxes so FirePreRenderWidget can change them. The
                // skip box starts as the inverse of render and is inverted back after the call.
                bool[] releaseBox = Ol.Ia(release);
                bool[] skipBox = Ol.Ia(!render);
                (elv as IvD).FirePreRenderWidget(skipBox, releaseBox);
                render = !Ol.IC(skipBox);
                release = Ol.IC(releaseBox);
            }
            SetupSignatureWidget(signature);
            M(0, elw + ".SignatureWidgetPrepare.PdfSignature", signature);
            if (release)
                ResetWidget();
        }

        /// <summary>
        /// Builds the external-sign request for a handler: the hash algorithm name plus a parameter
        /// string saying whether the input is already a hash and which scheme to use. For eoz.BN()
        /// values 3 and 4, the data is wrapped by IIh.P and the reply unwrapped by IIh.l. H hands
        /// the request to the owner, and the reply text goes through gs.C. Example: no external
        /// hash, PKCS#1 type, no PSS gives InputIsHash=1;Scheme=PKCS1.
        /// </summary>
        protected byte[] SignRemotely(TElPDFAdvancedPublicKeySecurityHandler handler, byte[] data)
        {
            try
            {
                string parameters = "";
                string hashAlgorithm = "";
                if (yW.Oi(handler))
                {
                    hashAlgorithm = IIh.BX(handler.HashAlgorithm);
                    if (handler.RemoteSigningParams.ExternalHashCalculation)
                        parameters = "InputIsHash=0";
                    else
                        parameters = "InputIsHash=1";
                    // The scheme is added only when the remote signature type's integer value is
                    // 0, and PSS only when the handler has UsePSS set.
                    if ((int)handler.RemoteSigningParams.SignatureType == 0)
                    {
                        if (handler.UsePSS)
                        {
                            parameters += ";Scheme=PSS";
                            // A zero or negative CertificateIndex is treated as 0, so PSS
                            // parameters come from the first stored certificate when one exists.
                            // With no certificate, IIh.mB receives null.
                            int certIndex = handler.RemoteSigningParams.CertificateIndex > 0 ? handler.RemoteSigningParams.CertificateIndex : 0;
                            TElX509Certificate certificate = null;
                            if (certIndex >= 0 && yW.Oi(handler.CertStorage) && handler.CertStorage.Count > certIndex)
                                certificate = handler.CertStorage[certIndex];
                            parameters += IIh.mB(certificate);
                        }
                        else
                            parameters += ";Scheme=PKCS1";
                    }
                }
                // A null data array is treated as length 0.
                int length = data != null ? data.Length : 0;
                string input;
                if (eoz.BN() == 3 || eoz.BN() == 4)
                    input = IIh.P(eoz, "", hashAlgorithm, parameters, Ol.V(data, 0, length));
                else
                    input = Ol.V(data, 0, length);
                string[] signedData = Ol.Ib("");
                H("", hashAlgorithm, parameters, input, signedData);
                if (eoz.BN() == 3 || eoz.BN() == 4)
                    return gs.C(IIh.l(eoz, Ol.Iv(signedData)));
                return gs.C(Ol.Iv(signedData));
            }
            catch (Exception ex)
            {
                // The exception propagates when DefaultExceptionHandler returns true. Otherwise
                // the value of Ol.V() is returned as the signature.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                return Ol.V();
            }
        }

        /// <summary>
        /// Configures the timestamp client right before each request. The BeforeTimestamp event
        /// fires, then the client receives eor, the server from eon when set, and the request
        /// policy from eop. When client.T() is true, eoj.Oa() runs and the client's HTTPS client is
        /// passed through g, W and at.
        /// </summary>
        protected void HandleBeforeTimestamp(object sender)
        {
            // Other senders are ignored, because the settings below apply only to lR clients.
            if (!(sender is lR))
                return;
            lR client = sender as lR;
            DS("BeforeTimestamp", "");
            client.i(eor);
            if (!Ol.h(eon))
                client.B(eon);
            if (!Ol.h(eop))
                client.ReqPolicy = SBStrUtils.__Global.StrToOID(eop);
            else
                client.ReqPolicy = SBUtils.__Global.EmptyArray();
            if (client.T())
            {
                eoj.Oa();
                SBHTTPSClient.TElHTTPSClient httpClient = client.Y();
                g(httpClient);
                W(httpClient);
                at(httpClient);
            }
        }

        /// <summary>
        /// Resolves a font name to a loaded TElOTFFileInfo, caching by resolved file name. Steps:
        /// strip a ttf: prefix, return a cached font, then, while Ol.Ix rejects the name, map an
        /// extensionless name through systemFonts or give it .ttf, and try each fontPaths folder.
        /// Only then is the file loaded. Example: MyFont with no system entry becomes MyFont.ttf,
        /// is searched in each folder, and is cached under the full path.
        /// </summary>
        protected TElOTFFileInfo LoadFont(string fontName)
        {
            // An empty name is refused, and the message then ends with that empty name.
            if (Ol.h(fontName))
                Ol.C(1048578, "Font not found: " + fontName);
            if (!yW.Oi(loadedFonts))
                loadedFonts = new TElStringList();
            string fileName = fontName;
            if (SBStrUtils.__Global.StringStartsWith(fileName, "ttf:", true))
                fileName = Ol.T(Ol.Z(fileName, Ol.K() + 4));
            // The cache is checked again after each resolution step, so different names that lead
            // to the same file share one loaded font.
            int index = loadedFonts.IndexOf(fileName);
            if (index >= 0)
                return loadedFonts.get_Objects(index) as TElOTFFileInfo;
            if (!Ol.Ix(fileName))
            {
                string path = SBStrUtils.__Global.SBExtractFileExt(fileName);
                if (Ol.h(path))
                {
                    if (!yW.Oi(systemFonts))
                    {
                        systemFonts = new TElStringList();
                        Ivs.ep(systemFonts);
                    }
                    // The lookup uses the original fontName, not the prefix-stripped fileName.
                    path = systemFonts.Value(fontName);
                    if (!Ol.h(path))
                        fileName = path;
                    else
                        fileName = SBStrUtils.__Global.ReplaceExt(fileName, ".ttf");
                    index = loadedFonts.IndexOf(fileName);
                    if (index >= 0)
                        return loadedFonts.get_Objects(index) as TElOTFFileInfo;
                }
                if (!Ol.Ix(fileName))
                {
                    bool found = false;
                    if (!yW.Oi(fontPaths))
                    {
                        fontPaths = new TElStringList();
                        Ivs.ee(fontPaths);
                    }
                    int count = fontPaths.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (Ol.h(fontPaths[i]))
                            continue;
                        // Each non-empty folder is joined to the file name with one yW.Ly()
                        // character and normalized by Path.GetFullPath. The first candidate that
                        // Ol.Ix accepts wins.
                        path = Path.GetFullPath(fontPaths[i] + new string(yW.Ly(), 1) + fileName);
                        if (Ol.Ix(path))
                        {
                            fileName = path;
                            found = true;
                            break;
                        }
                    }
                    // After every folder has been tried without success, the original name is
                    // reported as not found.
                    if (!found)
                        Ol.C(1048578, "Font not found: " + fontName);
                    index = loadedFonts.IndexOf(fileName);
                    if (index >= 0)
                        return loadedFonts.get_Objects(index) as TElOTFFileInfo;
                }
            }
            TElOTFFileInfo font = new TElOTFFileInfo();
            try
            {
                // If loading throws, the new object is released and the exception rethrown, so
                // nothing is cached under that name.
                font.LoadFromFile(fileName, false);
            }
            catch (Exception)
            {
                font = FreeAndNil(font);
                throw;
            }
            loadedFonts.AddObject(fileName, font);
            return font;
        }

        /// <summary>
        /// Fills the attachment's metadata. fileName is written as both the plain and the Unicode
        /// name, and both date strings pass through Ol.E.
        /// </summary>
        protected void SetupAttachment(TElPDFFileAttachment attachment, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            attachment.ObjectName = objectName;
            attachment.Filename = fileName;
            attachment.UnicodeFilename = fileName;
            attachment.Description = description;
            attachment.SubType = subType;
            attachment.CreationDate = Ol.E(creationDate);
            attachment.ModificationDate = Ol.E(modificationDate);
        }

        public Ivv GetWidget() => widget;

        public int GetEmptyFieldIndex() => emptyFieldIndex;

        public void SetEmptyFieldIndex(int value) => emptyFieldIndex = value;

        /// <summary>
        /// Maps the enum's integer value back to 0–3, and any out-of-range value reads as 0.
        /// </summary>
        public int GetSignatureSizeEstimationStrategy()
        {
            switch ((int)sizeEstimationStrategy)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Values 0 to 3 select Basic, Smart, SmartAndTrialTimestamp and PredefinedSize. Any other
        /// value reaches Ol.C with code 1048580.
        /// </summary>
        public void SetSignatureSizeEstimationStrategy([OE("PDFSignatureSizeEstimationStrategy")] int value)
        {
            switch (value)
            {
                case 0:
                    sizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
                    break;
                case 1:
                    sizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
                    break;
                case 2:
                    sizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
                    break;
                case 3:
                    sizeEstimationStrategy = TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
                    break;
                default:
                    Ol.C(1048580, "Unsupported signature size estimation strategy");
                    break;
            }
        }

        /// <summary>
        /// Returns a setting by name as text formatted through am(), and names not handled here go
        /// to base.Dk. Three aliases read includeRevocationInfo. CustomText entries are addressed
        /// by a suffix that Ipg.P parses into an index and sub-name. Several values are read from
        /// the widget or the signature info rather than from fields.
        /// </summary>
        protected override string Dk(string name)
        {
            int index = 0;
            string subName = null;
            Ivj info = GetSignatureInfo();
            Of.BM format = am();
            string result = null;
            if (Ol.E(name, "IncludeKnownRevocationInfoToSignature") || Ol.E(name, "IncludeKnownRevInfoToSignature") || Ol.E(name, "IncludeRevocationInfo"))
                result = format.aX(includeRevocationInfo);
            else if (Ol.E(name, "DeepValidation"))
                result = format.aX(deepValidation);
            else if (Ol.E(name, "AutoCollectRevocationInfo"))
                result = format.aX(autoCollectRevocationInfo);
            else if (Ol.E(name, "IncludeRevocationInfoToAdbeAttribute"))
                result = format.aX(includeRevInfoToAdbe);
            else if (Ol.E(name, "SignatureSizeEstimationStrategy"))
                result = format.aX((long)GetSignatureSizeEstimationStrategy());
            else if (Ol.E(name, "PredefinedSignatureSize"))
                result = format.aX((long)predefinedSignatureSize);
            else if (Ol.E(name, "ExtraSpace"))
                result = format.aX((long)extraSpace);
            else if (Ol.E(name, "IgnoreTimestampFailure"))
                result = format.aX(ignoreTimestampFailure);
            else if (Ol.E(name, "EmptyFullFieldName"))
                result = format.aX(emptyFullFieldName);
            else if (Ol.E(name, "Commitments"))
                result = format.aX(commitments);
            else if (Ol.E(name, "CustomTextCount"))
                result = format.aX((long)info.P.WidgetProps.CustomText.Count);
            else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                // The first ten characters are the CustomText prefix. Ipg.P parses the rest
                // against the current count, and an empty sub-name or Text reads the text itself.
                string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
                Ipg.P(rest, info.P.WidgetProps.CustomText.Count, ref index, ref subName);
                if (Ol.h(subName) || Ol.E(subName, "Text"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].Text);
                else if (Ol.E(subName, "FontSizeX") || Ol.E(subName, "FontX"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].FontSizeX);
                else if (Ol.E(subName, "FontSizeY") || Ol.E(subName, "FontY"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].FontSizeY);
                else if (Ol.E(subName, "X"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].X);
                else if (Ol.E(subName, "Y"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].Y);
                else if (Ol.E(subName, "FontResourceName") || Ol.E(subName, "ResourceName"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].FontResourceName);
                else if (Ol.E(subName, "CustomData") || Ol.E(subName, "Data"))
                    result = format.aX(info.P.WidgetProps.CustomText[index].CustomData);
                else
                    Ol.C(1048580, "Invalid property name");
            }
            else if (Ol.E(name, "TransparentColor"))
                result = format.aX((long)transparentColor);
            else if (Ol.E(name, "TransparentColorX"))
                result = format.aX((long)transparentColorX);
            else if (Ol.E(name, "TransparentColorY"))
                result = format.aX((long)transparentColorY);
            else if (Ol.E(name, "TransparentColorDelta"))
                result = format.aX((long)transparentColorDelta);
            else if (Ol.E(name, "TitleFontSize"))
                result = format.aX(widget.s());
            else if (Ol.E(name, "SectionTextFontSize"))
                result = format.aX(widget.E());
            else if (Ol.E(name, "SectionTitleFontSize"))
                result = format.aX(widget.j());
            else if (Ol.E(name, "DateFontSize"))
                result = format.aX(widget.A());
            else if (Ol.E(name, "BackgroundImageColorSpace"))
                result = format.aX(Ivs.j(widget.N.WidgetProps.Background.ColorSpaceType));
            else if (Ol.E(name, "BackgroundImageBitsPerComponent"))
                result = format.aX((long)widget.N.WidgetProps.Background.BitsPerComponent);
            else if (Ol.E(name, "BackgroundImageInterpolate"))
                result = format.aX(widget.N.WidgetProps.Background.Interpolate);
            else if (Ol.E(name, "BackgroundMaskImageColorSpace"))
                result = format.aX(Ivs.j(widget.N.WidgetProps.Background.MaskImage.ColorSpaceType));
            else if (Ol.E(name, "BackgroundMaskImageBitsPerComponent"))
                result = format.aX((long)widget.N.WidgetProps.Background.MaskImage.BitsPerComponent);
            else if (Ol.E(name, "BackgroundMaskImageInterpolate"))
                result = format.aX(widget.N.WidgetProps.Background.MaskImage.Interpolate);
            else if (Ol.E(name, "TextObjEncoding"))
                result = format.aX((long)textObjEncoding);
            else if (Ol.E(name, "FontPaths"))
            {
                // Reading FontPaths creates the folder list on first use, so the result shows the
                // defaults from Ivs.ee.
                if (!yW.Oi(fontPaths))
                {
                    fontPaths = new TElStringList();
                    Ivs.ee(fontPaths);
                }
                result = format.aX(fontPaths.Text);
            }
            else if (Ol.E(name, "CollectRevInfoForTimestamps"))
                result = format.aX(collectRevInfoForTimestamps);
            else if (Ol.E(name, "AssemblyOptions"))
                result = format.aX(Ivs.U(assemblyOptions));
            else if (Ol.E(name, "SignatureOptions"))
                result = format.aX(Ivs.A(signatureOptions));
            else if (Ol.E(name, "PAdESOptions"))
                result = format.aX(Ivs.h(padesOptions));
            else if (Ol.E(name, "ExtensionIdentifierMode"))
                result = format.aX(Ivs.g(extensionIdentifierMode));
            else if (Ol.E(name, "UseLegacyVisualStyle"))
                result = format.aX(useLegacyVisualStyle);
            else if (Ol.E(name, "AutoRotateSignature"))
                result = format.aX(autoRotate);
            else if (Ol.E(name, "BackgroundPosition"))
                result = format.aX(widget.BD());
            else if (Ol.E(name, "LastSignatureWidget"))
                result = format.aX(lastSignatureWidget);
            else if (Ol.E(name, "UpdateKind"))
                result = format.aX(updateKind);
            else if (Ol.E(name, "Locked"))
                result = format.aX(widget.hD());
            else if (Ol.E(name, "LockedContents"))
                result = format.aX(widget.hY());
            else if (Ol.E(name, "AddOutputIntents"))
                result = format.aX(Ivs.eO(outputIntents));
            else if (Ol.E(name, "NewCustomSignedAttributes"))
                result = format.aX(info.ftz);
            else if (Ol.E(name, "NewCustomUnsignedAttributes"))
                result = format.aX(info.fua);
            else if (Ol.E(name, "AutoReverseRTLText"))
                result = format.aX(info.P.WidgetProps.AutoReverseRTLText);
            else if (Ol.E(name, "AutoReshapeArabicSymbols"))
                result = format.aX(info.P.WidgetProps.AutoReshapeArabicSymbols);
            else
                result = base.Dk(name);
            return result;
        }

        /// <summary>
        /// Sets a setting by name from text, and unknown names go to base.I. Many settings write
        /// into the widget or the signature info instead of fields, so they take effect the next
        /// time SetupSignatureWidget or HandleBeforeSign runs.
        /// </summary>
        protected override void I(string name, string value)
        {
            int index = 0;
            string subName = null;
            Ivj info = GetSignatureInfo();
            Of.BM format = am();
            if (Ol.E(name, "IncludeKnownRevocationInfoToSignature") || Ol.E(name, "IncludeKnownRevInfoToSignature") || Ol.E(name, "IncludeRevocationInfo"))
                includeRevocationInfo = format.aw(value);
            else if (Ol.E(name, "DeepValidation"))
                deepValidation = format.aw(value);
            else if (Ol.E(name, "AutoCollectRevocationInfo"))
                autoCollectRevocationInfo = format.aw(value);
            else if (Ol.E(name, "IncludeRevocationInfoToAdbeAttribute"))
                includeRevInfoToAdbe = format.aw(value);
            else if (Ol.E(name, "SignatureSizeEstimationStrategy"))
                SetSignatureSizeEstimationStrategy(format.aF(value));
            else if (Ol.E(name, "PredefinedSignatureSize"))
                predefinedSignatureSize = format.aF(value);
            else if (Ol.E(name, "ExtraSpace"))
                extraSpace = format.aF(value);
            else if (Ol.E(name, "IgnoreTimestampFailure"))
                ignoreTimestampFailure = format.aw(value);
            else if (Ol.E(name, "EmptyFullFieldName"))
                emptyFullFieldName = format.aJ(value);
            else if (Ol.E(name, "Commitments"))
                commitments = format.aJ(value);
            else if (Ol.E(name, "CustomTextCount"))
            {
                // Grows the list with Add("", 1, 1, 7) entries, or deletes from the end, until it
                // holds exactly count entries. Example: 3 on an empty list adds three entries, and
                // 0 then removes them all.
                int count = format.l(value, 0);
                while (count > info.P.WidgetProps.CustomText.Count)
                    info.P.WidgetProps.CustomText.Add("", 1d, 1d, 7d);
                while (count < info.P.WidgetProps.CustomText.Count)
                    info.P.WidgetProps.CustomText.Delete(info.P.WidgetProps.CustomText.Count - 1);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
            {
                string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
                Ipg.P(rest, info.P.WidgetProps.CustomText.Count, ref index, ref subName);
                if (Ol.h(subName) || Ol.E(subName, "Text"))
                    info.P.WidgetProps.CustomText[index].Text = format.aJ(value);
                else if (Ol.E(subName, "FontSizeX") || Ol.E(subName, "FontX"))
                    info.P.WidgetProps.CustomText[index].FontSizeX = format.h(value, 0d);
                else if (Ol.E(subName, "FontSizeY") || Ol.E(subName, "FontY"))
                    info.P.WidgetProps.CustomText[index].FontSizeY = format.h(value, 0d);
                else if (Ol.E(subName, "X"))
                    info.P.WidgetProps.CustomText[index].X = format.h(value, 0d);
                else if (Ol.E(subName, "Y"))
                    info.P.WidgetProps.CustomText[index].Y = format.h(value, 0d);
                else if (Ol.E(subName, "FontResourceName") || Ol.E(subName, "ResourceName"))
                    info.P.WidgetProps.CustomText[index].FontResourceName = format.aJ(value);
                else if (Ol.E(subName, "CustomData") || Ol.E(subName, "Data"))
                    info.P.WidgetProps.CustomText[index].CustomData = format.aJ(value);
                else
                    Ol.C(1048580, "Invalid property name");
            }
            else if (Ol.E(name, "TransparentColor"))
            {
                // Example: a colour of 255 clears both coordinates to -1. The colour and the X/Y
                // pair exclude each other.
                transparentColor = format.l(value, -1);
                if (transparentColor != -1)
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (Ol.E(name, "TransparentColorX"))
            {
                // Example: X set to 5 while Y is -1 gives (5, 0). X set to -3 afterwards resets
                // both to -1.
                transparentColorX = format.l(value, -1);
                if (transparentColorX > -1)
                {
                    if (transparentColorY == -1)
                        transparentColorY = 0;
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (Ol.E(name, "TransparentColorY"))
            {
                transparentColorY = format.l(value, -1);
                if (transparentColorY > -1)
                {
                    if (transparentColorX == -1)
                        transparentColorX = 0;
                }
                else
                {
                    transparentColorX = -1;
                    transparentColorY = -1;
                }
            }
            else if (Ol.E(name, "TransparentColorDelta"))
            {
                // Negative deltas are clamped to 0.
                transparentColorDelta = format.l(value, 0);
                if (transparentColorDelta < 0)
                    transparentColorDelta = 0;
            }
            else if (Ol.E(name, "TitleFontSize"))
                widget.LG(format.aJ(value));
            else if (Ol.E(name, "SectionTextFontSize"))
                widget.LF(format.aJ(value));
            else if (Ol.E(name, "SectionTitleFontSize"))
                widget.Lb(format.aJ(value));
            else if (Ol.E(name, "DateFontSize"))
                widget.LS(format.aJ(value));
            else if (Ol.E(name, "BackgroundImageColorSpace"))
                widget.N.WidgetProps.Background.ColorSpaceType = Ivs.x(format.aJ(value));
            else if (Ol.E(name, "BackgroundImageBitsPerComponent"))
                widget.N.WidgetProps.Background.BitsPerComponent = format.aF(value);
            else if (Ol.E(name, "BackgroundImageInterpolate"))
                widget.N.WidgetProps.Background.Interpolate = format.aw(value);
            else if (Ol.E(name, "BackgroundMaskImageColorSpace"))
                widget.N.WidgetProps.Background.MaskImage.ColorSpaceType = Ivs.x(format.aJ(value));
            else if (Ol.E(name, "BackgroundMaskImageBitsPerComponent"))
                widget.N.WidgetProps.Background.MaskImage.BitsPerComponent = format.aF(value);
            else if (Ol.E(name, "BackgroundMaskImageInterpolate"))
                widget.N.WidgetProps.Background.MaskImage.Interpolate = format.aw(value);
            else if (Ol.E(name, "TextObjEncoding"))
                textObjEncoding = format.aF(value);
            else if (Ol.E(name, "FontPaths"))
            {
                // Setting FontPaths replaces the whole list. When the list did not exist yet, the
                // Ivs.ee defaults are never loaded.
                if (!yW.Oi(fontPaths))
                    fontPaths = new TElStringList();
                fontPaths.Text = format.aJ(value);
            }
            else if (Ol.E(name, "CollectRevInfoForTimestamps"))
                collectRevInfoForTimestamps = format.aw(value);
            else if (Ol.E(name, "AssemblyOptions"))
                assemblyOptions = Ivs.Y(format.aJ(value));
            else if (Ol.E(name, "SignatureOptions"))
                signatureOptions = Ivs.f(format.aJ(value));
            else if (Ol.E(name, "PAdESOptions"))
                padesOptions = Ivs.M(format.aJ(value));
            else if (Ol.E(name, "ExtensionIdentifierMode"))
                extensionIdentifierMode = Ivs.W(format.aJ(value));
            else if (Ol.E(name, "UseLegacyVisualStyle"))
                useLegacyVisualStyle = format.aw(value);
            else if (Ol.E(name, "AutoRotateSignature"))
                autoRotate = format.aw(value);
            else if (Ol.E(name, "BackgroundPosition"))
                widget.LO(format.aJ(value));
            else if (Ol.E(name, "LastSignatureWidget"))
                lastSignatureWidget = format.aw(value);
            else if (Ol.E(name, "UpdateKind"))
                updateKind = format.aJ(value);
            else if (Ol.E(name, "Locked"))
                widget.pR(format.aw(value));
            else if (Ol.E(name, "LockedContents"))
                widget.pe(format.aw(value));
            else if (Ol.E(name, "AddOutputIntents"))
                outputIntents = Ivs.Z(format.aJ(value));
            else if (Ol.E(name, "NewCustomSignedAttributes"))
                info.ftz = format.aJ(value);
            else if (Ol.E(name, "NewCustomUnsignedAttributes"))
                info.fua = format.aJ(value);
            else if (Ol.E(name, "AutoReverseRTLText"))
                info.P.WidgetProps.AutoReverseRTLText = format.aw(value);
            else if (Ol.E(name, "AutoReshapeArabicSymbols"))
                info.P.WidgetProps.AutoReshapeArabicSymbols = format.aw(value);
            else
                base.I(name, value);
        }

        /// <summary>
        /// Handles the named actions GetTextWidth, IsAllGlyphsAvailable, GetSystemFontNames and
        /// AddImage, formatting their results through am(). Other names go to base.k.
        /// </summary>
        protected override string k(string name, yy parameters)
        {
            if (Ol.E(name, "GetTextWidth"))
                return GetTextWidth(parameters);
            if (Ol.E(name, "IsAllGlyphsAvailable"))
                return am().aX(AreAllGlyphsAvailable(parameters));
            if (Ol.E(name, "GetSystemFontNames"))
                return am().aX(GetSystemFontNames());
            if (Ol.E(name, "AddImage"))
                return am().aX((long)AddImage(parameters));
            return base.k(name, parameters);
        }

        /// <summary>
        /// Forwards an external-sign request to the IvD owner. Without an owner, signedData keeps
        /// its initial content, which SignRemotely then decodes.
        /// </summary>
        protected override void H(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
        {
            if (elv != null)
                (elv as IvD).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
        }

        /// <summary>
        /// Forwards a timestamp request to the IvD owner. response and handled are one-element
        /// boxes the owner can fill.
        /// </summary>
        protected override void w(string tsaUrl, string request, string[] response, bool[] handled)
        {
            if (elv != null)
                (elv as IvD).FireTimestampRequest(tsaUrl, request, response, handled);
        }

        /// <summary>
        /// Detaches each cached font from its list slot before releasing it, then releases the
        /// list. Nothing happens when the list was never created.
        /// </summary>
        protected void FreeFonts()
        {
            if (!yW.Oi(loadedFonts))
                return;
            int count = loadedFonts.Count;
            for (int i = 0; i < count; i++)
            {
                TElOTFFileInfo font = loadedFonts.get_Objects(i) as TElOTFFileInfo;
                loadedFonts.set_Objects(i, null);
                FreeAndNil(font);
            }
            loadedFonts = FreeAndNil(loadedFonts);
        }

        /// <summary>
        /// base.aO runs first, then all component defaults are restored.
        /// </summary>
        protected override void aO()
        {
            base.aO();
            InitializeFields();
        }

        public Ivj GetSignatureInfo() => (Ivj)(object)epe;

        /// <summary>
        /// An IvD owner is kept in elv so the Fire* callbacks can reach it; with any other owner,
        /// those callbacks are skipped. The references are set to null before InitializeFields so
        /// its FreeAndNil calls start from empty slots.
        /// </summary>
        public PDFSignerComponent(object owner, object settings) : base(owner, settings)
        {
            if (owner is IvD)
                elv = (IvD)owner;
            elw = "PDFSigner";
            widget = null;
            tspClient = null;
            loadedFonts = null;
            fontPaths = null;
            systemFonts = null;
            signingHandler = null;
            InitializeFields();
        }

        /// <summary>
        /// Releases the component's own objects before base.av runs.
        /// </summary>
        public override void av()
        {
            tspClient = FreeAndNil(tspClient);
            widget = FreeAndNil(widget);
            FreeFonts();
            systemFonts = FreeAndNil(systemFonts);
            fontPaths = FreeAndNil(fontPaths);
            signingHandler = FreeAndNil(signingHandler);
            base.av();
        }

        /// <summary>
        /// Inside an Open session the document is signed in place and saved at Close. Otherwise it
        /// is loaded, signed and saved in one call.
        /// </summary>
        [Ov("Sign")]
        public void Sign()
        {
            if (fui)
                SignInEditMode(false);
            else
                SignInternal(false, false);
        }

        /// <summary>
        /// Same routing as Sign, but the handler is set up for remote signing through
        /// HandleRemoteSign.
        /// </summary>
        [Ov("SignExternal")]
        public void SignExternal()
        {
            if (fui)
                SignInEditMode(true);
            else
                SignInternal(true, false);
        }

        /// <summary>
        /// Always one-shot, never in edit mode. It returns the async state text the caller later
        /// passes back through SignAsyncEnd.
        /// </summary>
        [Ov("SignAsyncBegin")]
        public string SignAsyncBegin()
        {
            return SignInternal(false, true);
        }

        /// <summary>
        /// Completes an async signature. The reply is parsed with eoz.BD() and the JSON switch, the
        /// input is opened into fuc, and CompleteAsyncOperation writes the final document using a
        /// fresh handler with only the timestamp client configured. The finally block releases
        /// everything, and LH reports whether completion succeeded.
        /// </summary>
        [Ov("SignAsyncEnd")]
        public void SignAsyncEnd(string asyncReply)
        {
            emc = Ol.V();
            fuc = Ivs.m(elx, ely, elz, emd, fun);
            fud = true;
            TElDCAsyncState state = IIa.O(asyncReply, eoz.BD(), eoz.BN() == 4);
            fub = new TElPDFDocument();
            TElPDFAdvancedPublicKeySecurityHandler handler = new TElPDFAdvancedPublicKeySecurityHandler();
            bool success = false;
            try
            {
                try
                {
                    SetupTimestampClient(handler);
                    M(0, elw + ".BeforeCompleteAsync.SecurityHandler", handler);
                    M(0, elw + ".BeforeCompleteAsync.PDFDocument", fub);
                    fub.CompleteAsyncOperation(fuc, state, handler);
                    success = true;
                }
                catch (Exception ex)
                {
                    yW.i(ex, "Failed to sign the file");
                }
            }
            finally
            {
                handler = FreeAndNil(handler);
                state = FreeAndNil(state);
                fub = FreeAndNil(fub);
                LH(success);
                Ivs.eU(fun);
            }
        }

        /// <summary>
        /// Updates an existing signature inside an update session. An empty name selects the last
        /// signature, otherwise the name is looked up in epb. TimestampOnly adds a signature
        /// timestamp to a signature that has none. Any other updateKind updates the signature and,
        /// when eon is set, appends a visible document timestamp. EndUpdate saves only if every
        /// step reached success.
        /// </summary>
        [Ov("Update")]
        public void Update(string signatureName)
        {
            emc = Ol.V();
            Ivj info = GetSignatureInfo();
            epe.eR();
            TElPDFAdvancedPublicKeySecurityHandler timestampHandler = null;
            try
            {
                bool success = false;
                BeginUpdate(true);
                try
                {
                    int index;
                    if (Ol.h(signatureName))
                        index = fub.SignatureCount - 1;
                    else
                    {
                        index = epb.q(gs.j(signatureName));
                        if (index < 0)
                            gs.A();
                    }
                    // Covers both an empty document, where SignatureCount - 1 is -1, and a
                    // looked-up index beyond the current count.
                    if (index >= fub.SignatureCount || index < 0)
                        Ol.C(1048577, "Index out of bounds");
                    TElPDFSignature signature = fub.get_Signatures(index);
                    // Marking the document changed makes EndUpdate finish it even when Update runs
                    // nested inside an Open session.
                    fuh = true;
                    if (!(signature.Handler is TElPDFAdvancedPublicKeySecurityHandler))
                        Ol.C(26214409, "Cannot update this type of signature");
                    TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as TElPDFAdvancedPublicKeySecurityHandler;
                    SetupSecurityHandler(handler, false);
                    handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
                    handler.IgnoreChainValidationErrors = enh;
                    handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
                    if (includeRevocationInfo)
                        FillRevocationInfo(handler.CustomRevocationInfo);
                    if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
                    {
                        string tsaUrl = eon;
                        if (Ol.h(tsaUrl))
                            Ol.C(26214411, "No timestamp server specified");
                        // A signature that already carries a timestamp is refused with code
                        // 26214409.
                        if (handler.TimestampCount > 0)
                            Ol.C(26214409, "Cannot update this type of signature");
                        if (IsSupportedTimestampUrl(tsaUrl))
                        {
                            tspClient.i(tsaUrl, eoo, "", 28932);
                            handler.TSPClient = tspClient;
                        }
                        else
                            Ol.C(1048584, "Unsupported timestamp type");
                        fub.AssemblyOptions = assemblyOptions;
                        handler.PAdESOptions = padesOptions;
                        handler.ExtensionIdentifierMode = extensionIdentifierMode;
                        signature.Options = signatureOptions;
                        signature.UseHexEncoding = textObjEncoding == 2;
                        handler.CustomName = GetCustomName(info);
                        handler.OfflineMode = enf;
                        handler.HashAlgorithm = IIh.Bj(epe.ev());
                        handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
                        handler.DeepValidation = deepValidation;
                        handler.ForceCompleteChainValidation = eng;
                        handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
                        handler.PredefinedSignatureSize = predefinedSignatureSize;
                        handler.IgnoreTimestampFailure = ignoreTimestampFailure;
                        try
                        {
                            M(0, elw + ".BeforeUpdate.PdfSignature", signature);
                            M(0, elw + ".BeforeUpdate.SecurityHandler", handler);
                            signature.Timestamp();
                        }
                        catch (Exception ex)
                        {
                            yW.Ot(ex);
                        }
                    }
                    else
                    {
                        if (!SBCertValidator.__Global.G_UseLegacyAdESValidation)
                        {
                            DateTime validationMoment = eoa;
                            for (int i = index + 1; i < fub.SignatureCount; i++)
                            {
                                Ivj next = ((Ivx)(object)epb).Y(i);
                                if (next.q_ == 0 && next.I == 0 && !SBDateUtils.__Global.IsEmptyDateTime(next.epq))
                                {
                                    if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment) || SBDateUtils.__Global.DateTimeAfter(validationMoment, next.epq))
                                        validationMoment = next.epq;
                                    break;
                                }
                            }
                            handler.ValidationMoment = validationMoment;
                        }
                        try
                        {
                            M(0, elw + ".BeforeUpdate.PdfSignature", signature);
                            M(0, elw + ".BeforeUpdate.SecurityHandler", handler);
                            signature.Update();
                        }
                        catch (Exception ex)
                        {
                            yW.Ot(ex);
                        }
                        // The timestamp handler lives in the outer variable so it is released only
                        // after EndUpdate has saved the document.
                        string tsaUrl = eon;
                        if (!Ol.h(tsaUrl))
                        {
                            timestampHandler = new TElPDFAdvancedPublicKeySecurityHandler();
                            AddDocumentTimestamp(tsaUrl, timestampHandler, false);
                        }
                    }
                    M(0, elw + ".BeforeSaveDocument.PdfSignature", signature);
                    M(0, elw + ".BeforeSaveDocument.SecurityHandler", handler);
                    M(0, elw + ".BeforeSaveDocument.PDFDocument", fub);
                    success = true;
                }
                finally
                {
                    EndUpdate(success, false);
                }
            }
            finally
            {
                timestampHandler = FreeAndNil(timestampHandler);
            }
        }

        /// <summary>
        /// Parses the async reply and returns the extra data it carries for a PDF handler as UTF-8
        /// text, without opening any document.
        /// </summary>
        [Ov("ExtractAsyncData")]
        public string ExtractAsyncData(string asyncReply)
        {
            TElDCAsyncState state = IIa.O(asyncReply, eoz.BD(), eoz.BN() == 4);
            try
            {
                M(0, elw + ".BeforeExtractAsyncData.AsyncState", state);
                byte[] data;
                TElPDFAdvancedPublicKeySecurityHandler handler = new TElPDFAdvancedPublicKeySecurityHandler();
                try
                {
                    M(0, elw + ".BeforeExtractAsyncData.Handler", handler);
                    data = TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
                }
                finally
                {
                    handler = FreeAndNil(handler);
                }
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                state = FreeAndNil(state);
            }
        }

        /// <summary>
        /// Adds an empty custom-text entry whose CustomData is the given text followed by CRLF, and
        /// returns its index.
        /// </summary>
        [Ov("AddWidgetCustomData")]
        public int AddWidgetCustomData(string data)
        {
            int index = widget.N.WidgetProps.CustomText.Add();
            widget.N.WidgetProps.CustomText[index].CustomData = data + "\r\n";
            return index;
        }

        /// <summary>
        /// fontSize may hold one number or two separated by a space. Example: "12 8" gives
        /// horizontal 12 and vertical 8, while "12" uses the single-size overload.
        /// </summary>
        [Ov("AddWidgetText")]
        public int AddWidgetText(string text, int x, int y, string fontSize)
        {
            int pos = Ol.s(fontSize, " ");
            if (pos >= Ol.K())
            {
                double fontSizeX = Ol.IT(Ol.T(Ol.h(fontSize, Ol.K(), pos - Ol.K())));
                double fontSizeY = Ol.IT(Ol.T(Ol.Z(fontSize, pos + 1)));
                return widget.N.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
            }
            return widget.N.WidgetProps.CustomText.Add(text, x, y, Ol.IT(fontSize));
        }

        /// <summary>
        /// Applies one name/value pair to the text settings. A single fontsize number sets both
        /// sizes, and unknown names reach Ol.C with Invalid value.
        /// </summary>
        private static void ApplyWidgetTextParameter(string name, string value, ref double x, ref double y, ref double fontSizeX, ref double fontSizeY, ref string fontName)
        {
            if (Ol.E(name, "fontsize"))
            {
                int pos = Ol.s(value, " ");
                if (pos >= Ol.K())
                {
                    fontSizeX = Ol.IT(Ol.T(Ol.h(value, Ol.K(), pos - Ol.K())));
                    fontSizeY = Ol.IT(Ol.T(Ol.Z(value, pos + 1)));
                }
                else
                {
                    fontSizeX = Ol.IT(value);
                    fontSizeY = fontSizeX;
                }
            }
            else if (Ol.E(name, "fontsizex"))
                fontSizeX = Ol.IT(value);
            else if (Ol.E(name, "fontsizey"))
                fontSizeY = Ol.IT(value);
            else if (Ol.E(name, "x"))
                x = Ol.IT(value);
            else if (Ol.E(name, "y"))
                y = Ol.IT(value);
            else if (Ol.E(name, "fontname") || Ol.E(name, "font"))
                fontName = value;
            else
                Ol.C(1048577, "Invalid value");
        }

        /// <summary>
        /// Accepts a JSON object or semicolon-separated name=value pairs, defaulting x and y to 0
        /// and both sizes to 10, and adds a custom text entry. A fontname becomes a standard font
        /// or a loaded TrueType font. Example: x=10;y=20;fontsize=8 12 adds text at (10, 20) with
        /// sizes 8 and 12. Errors other than Os become Invalid value with code 1048577.
        /// </summary>
        [Ov("AddWidgetTextEx")]
        public int AddWidgetTextEx(string text, string parameters)
        {
            string value = Ol.T(parameters);
            if (Ol.h(value))
                Ol.C(1048577, "Invalid value");
            int result = 0;
            try
            {
                double x = 0d;
                double y = 0d;
                double fontSizeX = 10d;
                double fontSizeY = 10d;
                string fontName = "";
                // The first character decides the format. In JSON, every member must be a plain
                // value, not an object or array.
                if (value[Ol.K()] == '{')
                {
                    TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(TElJsonEntity.Read(value), true);
                    try
                    {
                        int count = json.Count;
                        for (int i = 0; i < count; i++)
                        {
                            string name = json.NameAtIndex(i);
                            TElJsonEntity entity = json.ValueAtIndex(i);
                            if (!(entity is TElJsonValue))
                                Ol.C(1048577, "Invalid value");
                            value = Ol.T((entity as TElJsonValue).AsString);
                            ApplyWidgetTextParameter(name, value, ref x, ref y, ref fontSizeX, ref fontSizeY, ref fontName);
                        }
                    }
                    finally
                    {
                        json = FreeAndNil(json);
                    }
                }
                else
                {
                    string[] items = Ol.K(value, ';', true);
                    int count = items != null ? items.Length : 0;
                    for (int i = 0; i < count; i++)
                    {
                        // An item without = is refused.
                        int pos = Ol.s(items[i], "=");
                        if (pos < Ol.K())
                            Ol.C(1048577, "Invalid value");
                        string name = Ol.T(Ol.h(items[i], Ol.K(), pos - Ol.K()));
                        value = Ol.T(Ol.Z(items[i], pos + 1));
                        ApplyWidgetTextParameter(name, value, ref x, ref y, ref fontSizeX, ref fontSizeY, ref fontName);
                    }
                }
                result = widget.N.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
                if (!Ol.h(fontName))
                {
                    TElPDFSignatureWidgetText widgetText = widget.N.WidgetProps.CustomText[result];
                    widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
                    if ((int)widgetText.StandardFont == 0)
                        widgetText.TrueTypeFont = LoadFont(fontName);
                }
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.O(ex, 1048577, "Invalid value");
            }
            return result;
        }

        /// <summary>
        /// Requires a document opened by Open or an update session. It adds the bytes as an
        /// attached file, fills its metadata and sets fuh so EndUpdate saves. Null data attaches
        /// zero bytes.
        /// </summary>
        [Ov("AttachBytes")]
        public void AttachBytes(byte[] data, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (!yW.Oi(fub))
                Ol.C(1048579, "The document is not opened");
            int index = fub.AddAttachedFile();
            TElPDFFileAttachment attachment = fub.get_AttachedFiles(index);
            attachment.InitBytes(data, 0, data != null ? data.Length : 0);
            SetupAttachment(fub.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
            Lw(fub.get_AttachedFiles(index));
            fuh = true;
        }

        /// <summary>
        /// Like AttachBytes, but the content comes from the stream returned by yW.K(path), which is
        /// released after Init.
        /// </summary>
        [Ov("AttachFile")]
        public void AttachFile(string path, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (!yW.Oi(fub))
                Ol.C(1048579, "The document is not opened");
            Stream stream = yW.K(path);
            try
            {
                int index = fub.AddAttachedFile();
                fub.get_AttachedFiles(index).Init(stream);
                SetupAttachment(fub.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
                Lw(fub.get_AttachedFiles(index));
            }
            finally
            {
                stream = FreeAndNil(stream);
            }
            fuh = true;
        }

        /// <summary>
        /// The stream belongs to the caller and is not released here.
        /// </summary>
        [Ov("AttachStream")]
        public void AttachStream(Stream stream, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
        {
            if (!yW.Oi(fub))
                Ol.C(1048579, "The document is not opened");
            int index = fub.AddAttachedFile();
            fub.get_AttachedFiles(index).Init(stream);
            SetupAttachment(fub.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
            Lw(fub.get_AttachedFiles(index));
            fuh = true;
        }

        /// <summary>
        /// Starts an edit session at depth 1. Sign, SignExternal, Update and the Attach methods
        /// then work on the open document until Close.
        /// </summary>
        [Ov("Open")]
        public void Open()
        {
            if (fui)
                Ol.C(1048579, "The component is already in edit mode");
            try
            {
                emc = Ol.V();
                BeginUpdate(true);
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Ends one session level, saving when save is true. It always releases the edit-session
        /// signing handler, so the next session may sign again.
        /// </summary>
        [Ov("Close")]
        public void Close(bool save)
        {
            try
            {
                emc = Ol.V();
                try
                {
                    try
                    {
                        EndUpdate(save, false);
                    }
                    finally
                    {
                        signingHandler = FreeAndNil(signingHandler);
                    }
                }
                finally
                {
                    U();
                }
            }
            catch (Os)
            {
                throw;
            }
            catch (Exception ex)
            {
                yW.i(ex, "Operation failed");
            }
        }

        public Ivj SignatureInfo
        {
            get { return GetSignatureInfo(); }
        }

        public override Of.BM am() => ComponentInfo.Instance;

        /// <summary>
        /// Like LoadDocument, but reuses the input already in fuc and rewinds it first. On failure
        /// only the document and fuw are released, and BeginUpdate's catch handles LH and the
        /// stream.
        /// </summary>
        private void OpenDocumentForEditing()
        {
            fub = new TElPDFDocument();
            try
            {
                AttachDocumentHandlers();
                M(0, elw + ".BeforeOpenDocument.PDFDocument", fub);
                SBStreams.__Global.SetStreamPosition(fuc, 0L);
                fub.Open(fuc);
                M(0, elw + ".AfterOpenDocument.PDFDocument", fub);
            }
            catch (Exception ex)
            {
                fub = FreeAndNil(fub);
                fuw = FreeAndNil(fuw);
                yW.i(ex, "Failed to load the file");
            }
        }

        /// <summary>
        /// Edit-session counterpart of CloseSignedDocument. It returns null at once when yW.Oi
        /// rejects fub, and releases only the document and fuw, leaving LH and the stream to
        /// EndUpdate.
        /// </summary>
        private TElDCAsyncState FinishEditing(bool save, bool async)
        {
            TElDCAsyncState state = null;
            if (!yW.Oi(fub))
                return state;
            try
            {
                try
                {
                    if (save)
                        E();
                    if (async && save)
                        state = InitiateAsyncSigning();
                    else
                        fub.Close(save);
                }
                catch (Exception ex)
                {
                    yW.i(ex, "Failed to sign the file");
                }
            }
            finally
            {
                fub = FreeAndNil(fub);
                fuw = FreeAndNil(fuw);
            }
            return state;
        }

        /// <summary>
        /// Ensures the catalog's OutputIntents array holds an entry of the given subtype, creating
        /// the array when it is missing. An existing OutputIntent entry with that subtype ends the
        /// method. Otherwise a new entry gets the last seen entry's profile reference when it
        /// resolves, or a new compressed stream from SRGBProfile. Example: with one GTS_PDFA1 entry
        /// present, adding GTS_PDFX shares that entry's profile object.
        /// </summary>
        private void AddOutputIntent(string subtype, TElPDFDocument document)
        {
            SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(document.DocumentCatalog, "OutputIntents", false);
            if (!yW.Oi(intents))
            {
                intents = new SBPDFCore.TElPDFArray(document.PDFFile);
                document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject)intents);
            }
            SBPDFCore.TElPDFObject profile = null;
            bool found = false;
            int count = (int)intents.Count;
            for (int i = 0; i < count; i++)
            {
                SBPDFCore.TElPDFDictionary entry = intents[i] as SBPDFCore.TElPDFDictionary;
                if (entry == null)
                    continue;
                if (SBPDFCore.__Global.GetNameObjectFromDictionary(entry, "Type", "", false) == "OutputIntent")
                {
                    profile = entry.GetItemByName("DestOutputProfile");
                    if (SBPDFCore.__Global.GetNameObjectFromDictionary(entry, "S", "", false) == subtype)
                    {
                        found = true;
                        break;
                    }
                }
            }
            if (found)
                return;
            SBPDFCore.TElPDFDictionary intent = new SBPDFCore.TElPDFDictionary(document.PDFFile);
            intents.Add(intent);
            int objNumber;
            int genNumber;
            // Only a reference whose Obj passes yW.Oi is reused. A direct profile value, or none
            // at all, leads to a new indirect stream.
            SBPDFCore.TElPDFRef profileRef = profile as SBPDFCore.TElPDFRef;
            if (profileRef != null && yW.Oi(profileRef.Obj))
            {
                objNumber = profileRef.ObjNumber;
                genNumber = profileRef.GenNumber;
            }
            else
            {
                SBPDFCore.TElPDFStream profileStream = SBPDFCore.__Global.CreateStream(document.PDFFile);
                SBPDFCore.__Global.AddIntObjectToDictionary(profileStream.Dict, "N", 3);
                profileStream.Stream = SBEncoding.__Global.Base64DecodeArray(SRGBProfile);
                SBPDFCore.__Global.CompressStream(profileStream, false);
                objNumber = 0;
                genNumber = 0;
                document.CreateIndirectObject(profileStream, ref objNumber, ref genNumber);
            }
            SBPDFCore.__Global.AddReferenceToDictionary(intent, "DestOutputProfile", document.CreateReference(objNumber, genNumber));
            SBPDFCore.__Global.AddNameObjectToDictionary(intent, "Type", "OutputIntent");
            SBPDFCore.__Global.AddNameObjectToDictionary(intent, "S", subtype);
            SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
            SBPDFCore.__Global.AddStringObjectToDictionary(intent, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
            SBPDFCore.__Global.AddStringObjectToDictionary(intent, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
            SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
        }

        /// <summary>
        /// Writes an included, signed policy: the OID, a SHA-256 hash algorithm with the hash text
        /// passed through Ol.Is, a URI qualifier, and the user notice when the signature info
        /// provides one.
        /// </summary>
        private void SetSignaturePolicy(string policyId, string policyUri, string policyHash, TElSignedCMSMessage message, Ivj info)
        {
            message[0].SignaturePolicy.Included = true;
            message[0].SignaturePolicy.Signed = true;
            message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
            message[0].SignaturePolicy.PolicyHash.HashAlgorithm = IIh.Bj("SHA256");
            message[0].SignaturePolicy.PolicyHash.HashValue = Ol.Is(policyHash);
            int qualifier = message[0].SignaturePolicy.AddQualifier();
            message[0].SignaturePolicy[qualifier].QualifierType = TSBSigPolicyQualifierType.spqtURI;
            message[0].SignaturePolicy[qualifier].URI = policyUri;
            AddUserNotice(message, info);
        }

        /// <summary>
        /// Clears parser.V(), then hands the text to parser.M with = and CRLF as separator
        /// arguments. For each parsed entry, an OID string and a value string are read, attributes
        /// grows by one, and the new slot receives the OID and one value. An entry that throws is
        /// skipped.
        /// </summary>
        private void AddCustomAttributes(sg parser, string text, SBPKCS7Utils.TElPKCS7Attributes attributes)
        {
            parser.V().Clear();
            parser.M(text, "", "=", "\r\n", true);
            int count = parser.V().get_Count();
            for (int i = 0; i < count; i++)
            {
                try
                {
                    byte[] oid = SBStrUtils.__Global.StrToOID(parser.V().P(i).l());
                    byte[] value = Ol.Is(parser.V().P(i).q());
                    int index = attributes.Count;
                    attributes.Count = index + 1;
                    attributes.SetAttribute(index, oid);
                    attributes.get_Values(index).Add(value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Measures text width for a font. Empty text gives 0, and RTL reversal and Arabic
        /// reshaping apply when the widget settings ask for them. Standard fonts are measured
        /// directly, and other fonts through a subset built from the loaded font. Without FontSize
        /// the size-less overload's width is returned as an integer; with it, the width at that
        /// size.
        /// </summary>
        private string GetTextWidth(yy parameters)
        {
            string fontName = Ol.T(parameters.B("FontName"));
            string text = parameters.B("Text");
            double fontSize = 0d;
            string fontSizeText = Ol.T(parameters.B("FontSize"));
            if (!Ol.h(fontSizeText))
            {
                try
                {
                    fontSize = Ol.IT(fontSizeText);
                }
                catch (Exception ex)
                {
                    yW.O(ex, 1048577, "Invalid value");
                }
            }
            if (Ol.h(fontName))
                Ol.C(1048577, "Invalid value");
            if (Ol.h(text))
                return "0";
            Ivj info = GetSignatureInfo();
            if (info.P.WidgetProps.AutoReverseRTLText && SBStrUtils.__Global.IsRTLText(text))
                text = SBStrUtils.__Global.ReverseRTLText(text);
            if (info.P.WidgetProps.AutoReshapeArabicSymbols)
                text = SBStrUtils.__Global.ReshapeArabicSymbols(text);
            TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
            if ((int)standardFont != 0)
            {
                if (!Ol.h(fontSizeText))
                    return am().aX(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont));
                return am().aX((long)SBPDF.__Global.GetPDFTextWidth(text, standardFont));
            }
            TElOTFFileInfo font = LoadFont(fontName);
            TElOTFSubset subset = new TElOTFSubset(font);
            try
            {
                subset.AppendText(text);
                subset.PrepareGlyphs();
                if (!Ol.h(fontSizeText))
                    return am().aX(subset.GetTextWidth(text, fontSize));
                return am().aX((long)subset.GetTextWidth(text));
            }
            finally
            {
                subset = FreeAndNil(subset);
            }
        }

        /// <summary>
        /// Standard Type 1 fonts and empty text always report true. Other fonts are checked by
        /// building a subset for the text from the loaded font.
        /// </summary>
        private bool AreAllGlyphsAvailable(yy parameters)
        {
            string fontName = Ol.T(parameters.B("FontName"));
            string text = parameters.B("Text");
            if (Ol.h(fontName))
                Ol.C(1048577, "Invalid value");
            if (Ol.h(text))
                return true;
            TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
            if ((int)standardFont != 0)
                return true;
            TElOTFFileInfo font = LoadFont(fontName);
            TElOTFSubset subset = new TElOTFSubset(font);
            try
            {
                subset.AppendText(text);
                subset.PrepareGlyphs();
                return subset.IsAllGlyphsAvailable();
            }
            finally
            {
                subset = FreeAndNil(subset);
            }
        }

        /// <summary>
        /// Lists system font names one per line, each ending in CRLF, and creates the list on first
        /// use.
        /// </summary>
        private string GetSystemFontNames()
        {
            if (!yW.Oi(systemFonts))
            {
                systemFonts = new TElStringList();
                Ivs.ep(systemFonts);
            }
            string result = "";
            int count = systemFonts.Count;
            for (int i = 0; i < count; i++)
                result = result + systemFonts.Name(i) + "\r\n";
            return result;
        }

        /// <summary>
        /// Builds an image from the parameters and adds it to the widget. ImageType must be
        /// jpeg2000, jpeg or custom, and optional fields apply only when non-empty.
        /// ImageInterpolate is true for true or 1. Parse errors become Invalid value with code
        /// 1048577, and if anything throws, the image is released and 0 returned.
        /// </summary>
        private int AddImage(yy parameters)
        {
            TElPDFImage image = new TElPDFImage();
            int result;
            try
            {
                double x = 0d;
                double y = 0d;
                double width = 0d;
                double height = 0d;
                try
                {
                    image.Data = gs.C(parameters.B("ImageData"));
                    image.Width = Ol.Ip(Ol.T(parameters.B("ImageWidth")));
                    image.Height = Ol.Ip(Ol.T(parameters.B("ImageHeight")));
                    string value = Ol.T(parameters.B("ImageType"));
                    if (Ol.E(value, "jpeg2000"))
                        image.ImageType = TSBPDFImageType.pitJPEG2000;
                    else if (Ol.E(value, "jpeg"))
                        image.ImageType = TSBPDFImageType.pitJPEG;
                    else if (Ol.E(value, "custom"))
                        image.ImageType = TSBPDFImageType.pitCustom;
                    else
                        Ol.C(1048577, "Invalid value");
                    value = Ol.T(parameters.B("ImageBitsPerComponent"));
                    if (!Ol.h(value))
                        image.BitsPerComponent = Ol.Ip(value);
                    value = Ol.T(parameters.B("ImageColorSpace"));
                    if (!Ol.h(value))
                        image.ColorSpaceType = Ivs.x(value);
                    value = Ol.T(parameters.B("ImageInterpolate"));
                    if (!Ol.h(value))
                        image.Interpolate = Ol.E(value, "true") || value == "1";
                    x = Ol.IT(Ol.T(parameters.B("X")));
                    y = Ol.IT(Ol.T(parameters.B("Y")));
                    width = Ol.IT(Ol.T(parameters.B("Width")));
                    height = Ol.IT(Ol.T(parameters.B("Height")));
                }
                catch (Exception ex)
                {
                    yW.O(ex, 1048577, "Invalid value");
                }
                result = widget.N.WidgetProps.CustomText.Count;
                widget.N.WidgetProps.AddImage(image, x, y, width, height);
            }
            catch (Exception ex)
            {
                image = FreeAndNil(image);
                yW.O(ex, 1048577, "Invalid value");
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Type descriptor for the component: az() reports PDFSignerComponent, y() constructs one
        /// with the given owner and settings, and am() returns the shared Instance.
        /// </summary>
        public class ComponentInfo : IvE.hK
        {
            internal static readonly ComponentInfo Instance;

            static ComponentInfo()
            {
                Instance = new ComponentInfo();
            }

            public ComponentInfo()
            {
            }

            public override Type az() => typeof(PDFSignerComponent);

            public override object y(object owner, object settings) => new PDFSignerComponent(owner, settings);
        }
    }
}
