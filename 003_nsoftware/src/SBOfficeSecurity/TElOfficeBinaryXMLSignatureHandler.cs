/*
 * Signs and validates XML digital signatures stored inside binary compound-file documents. Signing
 * walks the storage tree and turns each stream not on the exclusion lists into a signed entry. It
 * hashes each entry and builds an XML signature whose package object holds a manifest of those
 * digests and a signature-time property, then writes it as UTF-8 into a new stream under the
 * _xmlsignatures storage. Loading parses that stream into a verifier, rebuilds the entry list from
 * the manifest and collects embedded certificates; validation tries candidate keys until the
 * signature value checks, then rehashes every stream. Deferred signing runs the same path with an
 * async flag and is finished by CompleteAsyncSign, which rewrites and reloads the stream.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBBufferUtils;
using SBCompoundFile;
using SBCustomCertStorage;
using SBDC;
using SBDCSec;
using SBLists;
using SBOffice;
using SBOfficeCommon;
using SBOfficeXMLCore;
using SBTSPClient;
using SBUtils;
using SBX509;
using SBXMLAdESIntf;
using SBXMLCharsets;
using SBXMLCore;
using SBXMLSec;
using SBXMLSig;

namespace SBOfficeSecurity
{
    /// <summary>
    /// Handler for the binary-format XML signature. FStorage, FSignatureStreamEntry,
    /// FCryptoProviderManager, FCalculated and IsCalculated are not declared here and come from the
    /// base class. Every signing and validation path depends on FStorage being attached, and nearly
    /// all of them check IsCalculated.
    /// </summary>
    public class TElOfficeBinaryXMLSignatureHandler : TElOfficeBinaryCustomSignatureHandler
    {
        /// <summary>
        /// Class-reference object that lets generic code learn the concrete handler type and create
        /// instances of it without naming the class. The static constructor builds the one shared
        /// Instance, which GetMetaClass returns.
        /// </summary>
        public new class MetaClass : TElOfficeBinaryCustomSignatureHandler.MetaClass
        {
            
            public static readonly MetaClass Instance;
            protected internal MetaClass(): base()
            {
            }
            public override Type ActualType()
            {
                return typeof(TElOfficeBinaryXMLSignatureHandler);
            }
            
            /// <summary>
            /// Creates a handler owned by the given component; the parameterless overload below
            /// creates one with no owner.
            /// </summary>
            public override object @new(TSBComponentBase Owner)
            {
                return new TElOfficeBinaryXMLSignatureHandler(Owner);
            }
            
            public override object @new()
            {
                return new TElOfficeBinaryXMLSignatureHandler();
            }
            
            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
        }
        
        /// <summary>
        /// Parsed XML of the signature stream. It is null until LoadFromStream runs and again after
        /// Reset. Validate and CompleteAsyncSign reload it on demand when it is missing.
        /// </summary>
        protected internal TElXMLDOMDocument FSignatureDocument;
        /// <summary>
        /// Verifier built by LoadFromStream from FSignatureDocument. Its references, objects and
        /// KeyInfo supply the digest method, the signed entries, the signature time and the
        /// certificates.
        /// </summary>
        protected internal TElXMLVerifier FVerifier;
        /// <summary>
        /// Owned list of TElOfficeBinarySignedEntry objects, one per signed stream path. Reset and
        /// PrepareForSigning free each entry before clearing the list, so entries must not be
        /// shared with other lists.
        /// </summary>
        protected internal ArrayList FSignedEntries;
        /// <summary>
        /// Certificates extracted from the loaded signature's KeyInfo. The parameterless Validate
        /// tries these first; Reset clears the storage but keeps it allocated.
        /// </summary>
        protected internal TElCustomCertStorage FCertificates;
        /// <summary>
        /// Caller-supplied extra certificates that Validate tries after FCertificates. The handler
        /// neither owns nor frees this storage, and Reset leaves it in place.
        /// </summary>
        protected internal TElCustomCertStorage FCertStorage;
        /// <summary>
        /// Set by a successful Validate to the certificate that verified the signature value; every
        /// Validate overload clears it first.
        /// </summary>
        protected internal TElX509Certificate FSignerCertificate;
        /// <summary>
        /// Set by Validate when the verifying key came from key data rather than a certificate;
        /// cleared together with FSignerCertificate.
        /// </summary>
        protected internal TElXMLKeyInfoData FSignerKeyData;
        protected internal TElOfficeXMLSignatureInfoV1 FSignatureInfoV1;
        protected internal TElOfficeXMLSignatureTime FSignatureTime;
        /// <summary>
        /// Digest method for the package reference, for new signed entries and for a generated
        /// XAdES signer. It starts at 1 and, on load, is taken from the #idPackageObject reference.
        /// </summary>
        protected internal short FDigestMethod;
        protected internal TElXAdESProcessor FXAdESProcessor;
        /// <summary>
        /// When true, the handler frees FXAdESProcessor when it is replaced or on Reset; when
        /// false, Reset only drops the reference.
        /// </summary>
        protected internal bool FOwnXAdESProcessor;
        /// <summary>
        /// Deferred-signing state. FAsyncMode routes InternalSign to the signer's async calls,
        /// FAsyncPars and FAsyncData are handed to InitiateAsyncSign, and FAsyncState holds what
        /// that call returned until EndAsyncOperation passes it back.
        /// </summary>
        protected internal TElDCAsyncState FAsyncState;
        protected internal bool FAsyncMode;
        protected internal TElDCParameters FAsyncPars;
        protected internal byte[] FAsyncData;
        /// <summary>
        /// Delegates behind the three signing events; they stay null until a handler is added and
        /// are invoked through the Do* hooks.
        /// </summary>
        protected internal TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;
        protected internal TSBOfficeXMLBeforeSignEvent FOnBeforeSign;
        protected internal TSBOfficeXMLAfterSignEvent FOnAfterSign;
        protected internal int GetSignedEntryCount()
        {
            int result = 0;
            result = FSignedEntries.Count;
            return result;
        }
        /// <summary>
        /// Version-2 info is reached through the version-1 object, not held by this handler.
        /// </summary>
        protected internal TElOfficeXMLSignatureInfoV2 GetSignatureInfoV2()
        {
            TElOfficeXMLSignatureInfoV2 result = null;
            result = FSignatureInfoV1.SignatureInfoV2;
            return result;
        }
        /// <summary>
        /// Once a signature exists the digest method is fixed, because the entry digests and
        /// references already written were produced with the old one.
        /// </summary>
        protected internal void SetDigestMethod(short  Value)
        {
            var _ = this;
            if (_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733464,"Cannot modify signature properties (signature already calculated)");
            }
            
            FDigestMethod = Value;
        }
        /// <summary>
        /// Assigning the same instance does nothing, so an owned processor is never freed and then
        /// stored again. An owned previous processor is freed first. The ownership flag itself is
        /// left unchanged, so callers set OwnXAdESProcessor separately.
        /// </summary>
        protected internal void SetXAdESProcessor(TElXAdESProcessor  Value)
        {
            if (Value == FXAdESProcessor)
            {
                return;
            }
            
            if (FOwnXAdESProcessor)
            {
                Object TempObj = (Object) FXAdESProcessor;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FXAdESProcessor = (TElXAdESProcessor) TempObj;
            }
            
            FXAdESProcessor = Value;
        }
        /// <summary>
        /// Switches Sign into deferred mode. The additional data is cloned, so the caller may reuse
        /// its buffer. FAsyncMode stays set until Reset, unless the initiation fails.
        /// </summary>
        protected internal void BeginAsyncOperation(TElDCParameters  Pars, byte[] AdditionalData)
        {
            FAsyncMode = true;
            FAsyncPars = Pars;
            FAsyncState = null;
            FAsyncData = SBBufferUtils.__Global.CloneArray( AdditionalData);
        }
        /// <summary>
        /// Clears the parameters, which are only needed during the initiating Sign call, and hands
        /// back whatever state InternalSign stored.
        /// </summary>
        protected internal TElDCAsyncState EndAsyncOperation()
        {
            TElDCAsyncState result = null;
            FAsyncPars = null;
            // A failed initiation leaves no state. Async mode is then dropped, so a later Sign
            // runs normally; after a successful one it stays for CompleteAsyncSign.
            if (FAsyncState == null)
                FAsyncMode = false;
            result = FAsyncState;
            return result;
        }
        /// <summary>
        /// Bounds-checked access. An index outside 0 to Count-1 raises the handler's own error with
        /// the index in its message, rather than a list exception.
        /// </summary>
        protected internal TElOfficeBinarySignedEntry GetSignedEntry(int  Index)
        {
            TElOfficeBinarySignedEntry result = null;
            if (((Index >= 0) && (Index < FSignedEntries.Count)))
            {
                result = FSignedEntries[Index] as TElOfficeBinarySignedEntry;
            }
            else
            {
                throw new EElOfficeSecurityError(733187,"Index out of bounds ({0})",Index);
            }
            
            return result;
        }
        /// <summary>
        /// Fired after the references and key data are set on the signer but before the signature
        /// is generated, so subscribers can still change signer settings. Virtual so subclasses can
        /// replace the event dispatch.
        /// </summary>
        protected internal virtual void DoPrepareSignature(TElXMLSigner  Signer)
        {
            if (FOnPrepareSignature != null)
            {
                FOnPrepareSignature(this, Signer);
            }
            
        }
        /// <summary>
        /// Fired once the signature, its package object with manifest and time property, and the
        /// signature-info objects are in place, but before the XML is saved or async signing is
        /// initiated.
        /// </summary>
        protected internal virtual void DoBeforeSign(TElXMLSigner  Signer)
        {
            if (FOnBeforeSign != null)
            {
                FOnBeforeSign(this, Signer);
            }
            
        }
        /// <summary>
        /// Fired after the signature is saved into the in-memory DOM or the async state is created,
        /// but before anything is written to the compound file.
        /// </summary>
        protected internal virtual void DoAfterSign(TElXMLSigner  Signer)
        {
            if (FOnAfterSign != null)
            {
                FOnAfterSign(this, Signer);
            }
            
        }
        /// <summary>
        /// Hashes one stream from position 0 with the given digest method. Two paths have dedicated
        /// digest routines: /Workbook, and /Current User when the root storage also holds a
        /// "PowerPoint Document" stream. Every other stream is hashed whole. Example: /Current User
        /// in a file without "PowerPoint Document" takes the general stream digest. The stream is
        /// closed however the call ends.
        /// </summary>
        protected internal byte[] CalculateEntryDigest(TElCompoundFileStreamEntry  StreamEntry, string Path, short  DigestMethod)
        {
            TElCompoundFileVirtualStream Stream = null;
            Stream = StreamEntry.Stream;
            try
            {
                // The virtual stream may have been read before, so hashing always restarts at the
                // beginning.
                Stream.Position = 0;
                if (Path == "/Workbook")
                {
                    return __Global.CalculateDigestForWorkbookStream( Stream, DigestMethod, FCryptoProviderManager, null);
                }
                else
                {
                    if ((Path == "/Current User") && FStorage.RootEntry.StreamExists("PowerPoint Document"))
                    {
                        return __Global.CalculateDigestForPowerPointCurrentUserStream( Stream, DigestMethod, FCryptoProviderManager, null);
                    }
                    else
                    {
                        return SBXMLSec.__Global.CalculateDigestStream( Stream, 0, DigestMethod, FCryptoProviderManager, null);
                    }
                    
                }
                
            }
            finally
            {
                Stream.Close();
            }
        }
        /// <summary>
        /// Resolves a path such as /Dir/Sub/Name against the root storage. Either slash works as a
        /// separator, and one leading slash is optional. An empty or null path returns null. If any
        /// GetSubStorage call yields null, the loop ends and null is returned.
        /// </summary>
        protected internal TElCompoundFileStreamEntry GetStreamEntry(string Path)
        {
            TElCompoundFileStreamEntry result = null;
            TElCompoundFileStorageEntry StorageEntry = null;
            int I = 0;
            int J = 0;
            result = null;
            if (Path == null || Path.Length == 0)
            {
                return result;
            }
            
            StorageEntry = FStorage.RootEntry;
            I = 0;
            if ((Path[I] == '/') || (Path[I] == '\\'))
            {
                I++;
            }
            
            while ((I < Path.Length) && (StorageEntry != null))
            {
                J = I;
                // Scans to the next separator but stops one short of the end, so the last
                // character always belongs to the final name. Example: for /A/B the first pass
                // stops at index 2 and opens storage A; the second pass starts at index 3, which
                // is the last character, so B is opened as a stream.
                while ((I < Path.Length - 1) && (Path[I] != '/') && (Path[I] != '\\'))
                {
                    I++;
                }
                
                // A separator was found before the last character: descend into that storage and
                // step past the separator.
                if (I < Path.Length - 1)
                {
                    StorageEntry = StorageEntry.GetSubStorage(Path.Substring(J, I - J));
                    I++;
                }
                else
                {
                    // Final segment reached: the rest of the path names the stream, which may be
                    // null if it does not exist.
                    result = StorageEntry.GetStream(Path.Substring(J));
                    break;
                }
                
            }
            
            return result;
        }
        /// <summary>
        /// Common signing path for every Sign overload. It collects entries if none were prepared
        /// and stamps the signature time if unset. It builds the signature in a fresh DOM document,
        /// writes that document to a new stream under _xmlsignatures, and only then marks the
        /// handler calculated. In async mode the signer's async calls are used and their state goes
        /// to FAsyncState.
        /// </summary>
        protected internal void InternalSign(TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  IncludeKey)
        {
            var _ = this;
            // An empty list means PrepareForSigning was not called, so it is called here and
            // callers may skip that step. If the document still yields no entries, signing fails.
            if (FSignedEntries.Count == 0)
            {
                _.PrepareForSigning();
                if (FSignedEntries.Count == 0)
                {
                    throw new EElOfficeSecurityError(733476,"Nothing to sign");
                }
                
            }
            
            // Shared workbooks are refused before any signature structure is built.
            if (SBOffice.__Global.IsSharedWorkbook( FStorage))
            {
                throw new EElOfficeSecurityError(733208,"Cannot sign shared workbook");
            }
            
            // A time the caller set beforehand is kept; only an empty value gets the current UTC
            // time.
            if (FSignatureTime.Value == null || FSignatureTime.Value.Length == 0)
            {
                FSignatureTime.ValueUTC = SBDateUtils.__Global.UTCNow();
            }
            
            TElXMLDOMDocument XMLDOMDocument = new TElXMLDOMDocument();
            TElXMLSigner Signer = null;
            TElXMLReference Reference = null;
            TElXMLObject XMLObject = null;
            TElXMLManifest Manifest = null;
            TElXMLSignatureProperties SignatureProperties = null;
            TElXMLProperty SignatureTimeProperty = null;
            TElXMLDOMNode DocumentNode = null;
            TElCompoundFileStorageEntry SignaturesStorage = null;
            var StreamName = default(string);
            TElCompoundFileVirtualStream SignTimeStream = null;
            TElXMLUTF8Codec Codec = null;
            try
            {
                Signer = new TElXMLSigner(null);
                Signer.CryptoProviderManager = _.CryptoProviderManager;
                // Only a signer-side XAdES processor is attached; a verifier left over from
                // loading is ignored. If the signer's qualifying properties were not generated
                // yet, they are generated here.
                if (FXAdESProcessor is TElXAdESSigner)
                {
                    Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
                    if (Signer.XAdESProcessor.QualifyingProperties == null)
                    {
                        Signer.XAdESProcessor.Generate();
                    }
                    
                }
                
                // Signature type and canonicalization are fixed for this format. The first
                // reference points at #idPackageObject with the xmldsig Object type, so the
                // package object added below, with its manifest and time, is covered by the
                // signature value.
                Signer.SignatureType = 4;
                Signer.CanonicalizationMethod = 1;
                Signer.SignatureMethod = SignatureMethod;
                Reference = new TElXMLReference();
                Reference.URI = "#idPackageObject";
                Reference.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
                Reference.DigestMethod = FDigestMethod;
                Signer.References.Add( Reference);
                // The signature-info object appends its own references to the same list, using the
                // same digest method.
                FSignatureInfoV1.CreateReferences( Signer.References, FDigestMethod);
                Signer.IncludeKey = IncludeKey;
                Signer.KeyData = KeyData;
                _.DoPrepareSignature( Signer);
                // Async mode uses the signer's async generation path; everything built afterwards
                // is the same in both modes.
                if (FAsyncMode)
                {
                    Signer.GenerateSignatureAsync();
                }
                else
                {
                    Signer.GenerateSignature();
                }
                
                // These IDs must agree with the reference URI above and the time property's
                // target, and LoadFromStream searches for idPackageObject by the same ID.
                Signer.Signature.ID = "idPackageSignature";
                XMLObject = new TElXMLObject();
                Signer.Signature.Objects.Add( XMLObject);
                XMLObject.ID = "idPackageObject";
                Manifest = new TElXMLManifest();
                XMLObject.DataList.Add( Manifest);
                // Entries without a digest are hashed now from their streams; entries that already
                // carry one keep it. Each entry then adds exactly one reference to the manifest,
                // in list order.
                for (int i = 0, stop_ = FSignedEntries.Count - 1; i <= stop_; i++)
                {
                    if ((FSignedEntries[i] as TElOfficeBinarySignedEntry).DigestValue == null || (FSignedEntries[i] as TElOfficeBinarySignedEntry).DigestValue.Length == 0)
                    {
                        (FSignedEntries[i] as TElOfficeBinarySignedEntry).DigestValue = _.CalculateEntryDigest( _.GetStreamEntry( (FSignedEntries[i] as TElOfficeBinarySignedEntry).Path), (FSignedEntries[i] as TElOfficeBinarySignedEntry).Path, (FSignedEntries[i] as TElOfficeBinarySignedEntry).DigestMethod);
                    }
                    
                    Reference = (FSignedEntries[i] as TElOfficeBinarySignedEntry).CreateReference();
                    Manifest.Add( Reference);
                }
                
                // The signature time is wrapped in a placeholder element that the property owns.
                // Its target is the signature ID, here #idPackageSignature, which LoadFromStream
                // checks when reading the time back.
                SignatureTimeProperty = new TElXMLProperty();
                SignatureTimeProperty.ID = "idSignatureTime";
                SignatureTimeProperty.Target = "#" + Signer.Signature.ID;
                SignatureTimeProperty.PropertyNode = XMLDOMDocument.CreateElement("dummy");
                SignatureTimeProperty.OwnPropertyNode = true;
                SignatureTimeProperty.PropertyNode.AppendChild( FSignatureTime.SaveToXML( XMLDOMDocument));
                SignatureProperties = new TElXMLSignatureProperties();
                SignatureProperties.Add( SignatureTimeProperty);
                XMLObject.DataList.Add( SignatureProperties);
                // Signature-info objects are added after the package object and point at the same
                // target as the time property.
                FSignatureInfoV1.CreateObjects( Signer.Signature.Objects, SignatureTimeProperty.Target, XMLDOMDocument, null);
                _.DoBeforeSign( Signer);
                DocumentNode = XMLDOMDocument;
                if (FAsyncMode)
                {
                    // In async mode the caller's parameters and cloned additional data go to the
                    // signer, and the pending state is stored for EndAsyncOperation to return.
                    FAsyncState = Signer.InitiateAsyncSign( FAsyncPars, ref DocumentNode, FAsyncData);
                }
                else
                {
                    Signer.Save( ref DocumentNode);
                }
                
                _.DoAfterSign( Signer);
                // The _xmlsignatures storage is created on first use; later signatures are written
                // there as further streams.
                if (!FStorage.RootEntry.SubStorageExists("_xmlsignatures"))
                {
                    FStorage.RootEntry.CreateSubStorage("_xmlsignatures");
                }
                
                SignaturesStorage = FStorage.RootEntry.GetSubStorage("_xmlsignatures");
                // The new stream's name is derived from the greatest existing stream name in that
                // storage.
                StreamName = GenerateUniqueStreamName( SignaturesStorage);
                FSignatureStreamEntry = SignaturesStorage.CreateStream( StreamName);
                SBUtils.__Global.ReleaseString(ref StreamName);
                SignTimeStream = FSignatureStreamEntry.Stream;
                try
                {
                    // The signature is written from position 0 as UTF-8 without a byte-order mark.
                    SignTimeStream.Position = 0;
                    Codec = new TElXMLUTF8Codec();
                    try
                    {
                        Codec.WriteBOM = false;
                        XMLDOMDocument.SaveToStream( SignTimeStream, 0, Codec);
                    }
                    finally
                    {
                        Object TempObj = (Object) Codec;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        Codec = (TElXMLUTF8Codec) TempObj;
                    }
                    
                }
                finally
                {
                    SignTimeStream.Close();
                }
                
            }
            finally
            {
                // The signer and DOM are freed even on failure. FCalculated is set only after
                // every step above succeeded, so a failed attempt leaves the handler uncalculated.
                Object TempObj = (Object) Signer;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Signer = (TElXMLSigner) TempObj;
                TempObj = (Object) XMLDOMDocument;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                XMLDOMDocument = (TElXMLDOMDocument) TempObj;
            }
            FCalculated = true;
        }
        /// <summary>
        /// Checks the signature value with whatever key data FVerifier currently holds, then every
        /// reference, the application references, and whether the package reference exists.
        /// Failures of the signature or package kind mark every signed entry InvalidSignature and
        /// return at once. Otherwise the entry streams are rehashed, and if any entry fails a Valid
        /// result becomes ValidButNotEntries.
        /// </summary>
        protected internal TSBOfficeBinarySignatureValidationStatus InternalValidate()
        {
            TSBOfficeBinarySignatureValidationStatus result = TSBOfficeBinarySignatureValidationStatus.Valid;
            int i = 0;
            bool PackageObjectReferenceFound = false;
            var _ = this;
            if (FVerifier.ValidateSignature())
            {
                result = TSBOfficeBinarySignatureValidationStatus.Valid;
                PackageObjectReferenceFound = false;
                for (int i_ = 0, stop_ = FVerifier.References.Count - 1; i_ <= stop_; i_++)
                {
                    i = i_;
                    // Presence is recorded separately, so a signature that lacks the package
                    // reference entirely is still rejected below.
                    if (FVerifier.References.get_ReferenceDefault( i).URI == "#idPackageObject")
                    {
                        PackageObjectReferenceFound = true;
                    }
                    
                    if (!FVerifier.ValidateReference( FVerifier.References.get_ReferenceDefault( i)))
                    {
                        // A bad package reference ends the scan at once. Other bad references are
                        // recorded and the scan goes on, so a later package failure still
                        // overrides them.
                        if (FVerifier.References.get_ReferenceDefault( i).URI == "#idPackageObject")
                        {
                            result = TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest;
                            break;
                        }
                        else
                        {
                            result = TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest;
                        }
                        
                    }
                    
                }
                
                // Application references are checked only when every reference passed.
                if ((result == TSBOfficeBinarySignatureValidationStatus.Valid) && !FSignatureInfoV1.CheckReferences( FVerifier.References))
                {
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidApplicationObjectReferenceDigest;
                }
                
                // A missing package reference overrides any earlier result, including Valid.
                if (!PackageObjectReferenceFound)
                {
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidPackageObjectReferenceDigest;
                }
                
            }
            else
            {
                // A failed value check counts as NoCertificate while the verifier still needs key
                // data, so callers can tell a missing key from a wrong one. Validate depends on
                // this: only InvalidSignature makes it move on to the next candidate.
                if (FVerifier.KeyDataNeeded)
                {
                    result = TSBOfficeBinarySignatureValidationStatus.NoCertificate;
                }
                else
                {
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
                }
                
            }
            
            // InvalidReferenceDigest and NoCertificate fall through to the entry check, so
            // per-entry statuses are still computed for them. Every other failure marks all
            // entries InvalidSignature and returns. Example: a failed package reference digest
            // returns immediately, with all entries InvalidSignature.
            if ((result != TSBOfficeBinarySignatureValidationStatus.Valid) && (result != TSBOfficeBinarySignatureValidationStatus.InvalidReferenceDigest) && (result != TSBOfficeBinarySignatureValidationStatus.NoCertificate))
            {
                for (int i_ = 0, stop_ = FSignedEntries.Count - 1; i_ <= stop_; i_++)
                {
                    i = i_;
                    (FSignedEntries[i] as TElOfficeBinarySignedEntry).FValidationStatus = TSBOfficeBinaryEntryValidationStatus.InvalidSignature;
                }
                
                return result;
            }
            
            // Entry results can only downgrade a Valid outcome; an earlier InvalidReferenceDigest
            // is returned unchanged.
            if (!_.InternalValidateEntries() && (result == TSBOfficeBinarySignatureValidationStatus.Valid))
            {
                result = TSBOfficeBinarySignatureValidationStatus.ValidButNotEntries;
            }
            
            return result;
        }
        /// <summary>
        /// First marks every signed entry EntryIsMissing, then walks the root's children with the
        /// same exclusion lists PrepareForSigning uses. Each stream found updates its own entry's
        /// status, and entries whose stream is never reached keep EntryIsMissing. The verify call
        /// is placed before &amp;&amp; result, so every stream is checked even after one has
        /// failed.
        /// </summary>
        protected internal bool InternalValidateEntries()
        {
            TElCompoundFileCustomEntry Entry = null;
            bool IsExceptionalEntry = false;
            int I = 0;
            bool result = false;
            result = true;
            for (int i_ = 0, stop_ = FSignedEntries.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                (FSignedEntries[I] as TElOfficeBinarySignedEntry).FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryIsMissing;
            }
            
            Entry = FStorage.RootEntry.GetFirstChild();
            while (Entry != null)
            {
                IsExceptionalEntry = false;
                // Storages and streams have separate exclusion lists, and names are compared with
                // the compound-file name ordering. A null list excludes nothing.
                if (Entry is TElCompoundFileStorageEntry)
                {
                    if (__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES != null)
                    {
                        for (I = 0; I < __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES.Length; I++)
                        {
                            if (SBCompoundFile.__Global.CompareDirectoryEntryNames( __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES[I], Entry.Name) == 0)
                            {
                                IsExceptionalEntry = true;
                                break;
                            }
                            
                        }
                        
                    }
                    
                }
                else
                if (__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES != null)
                {
                    for (I = 0; I < __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES.Length; I++)
                    {
                        if (SBCompoundFile.__Global.CompareDirectoryEntryNames( __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES[I], Entry.Name) == 0)
                        {
                            IsExceptionalEntry = true;
                            break;
                        }
                        
                    }
                    
                }
                
                if (!IsExceptionalEntry)
                {
                    if (Entry is TElCompoundFileStreamEntry)
                    {
                        // Top-level streams are matched under prefix / and storages recurse with
                        // /Name/, giving paths such as /Workbook or /Dir/Stream, the same shape
                        // PrepareForSigning stores.
                        result = (VerifyStreamEntryDigest( Entry as TElCompoundFileStreamEntry, "/") && result);
                    }
                    else
                    {
                        result = (VerifyStorageEntryDigests( Entry as TElCompoundFileStorageEntry, "/" + Entry.Name + "/") && result);
                    }
                    
                }
                
                Entry = FStorage.RootEntry.GetNextEntry( Entry);
            }
            
            return result;
        }
        /// <summary>
        /// Parses a signature stream and rebuilds handler state from it: the verifier, the package
        /// reference's digest method, the signed entries from the manifest, the signature time, the
        /// signature-info objects and, last, the certificates in KeyInfo. It throws if the package
        /// object is missing or malformed, or if a manifest reference has transforms.
        /// </summary>
        protected internal override void LoadFromStream(Stream  Stream, TElCompoundFileStreamEntry  StreamEntry)
        {
            int I = 0;
            TElXMLObject XMLObject = null;
            TElXMLManifest Manifest = null;
            TElXMLReference Reference = null;
            TElXMLSignatureProperties SignatureProperties = null;
            TElOfficeBinarySignedEntry SignedEntry = null;
            TElXMLDOMElement XMLDOMElement = null;
            var _ = this;
            base.LoadFromStream( Stream, StreamEntry);
            FSignatureDocument = new TElXMLDOMDocument();
            FSignatureDocument.LoadFromStream( Stream);
            FVerifier = new TElXMLVerifier(null);
            // Unless a pending async signature still needs its XAdES signer, the verifier-side
            // XAdES processor is created and owned here. Reset and GenerateXAdES release it.
            if (!(FAsyncMode && (FXAdESProcessor is TElXAdESSigner)))
            {
                _.SetXAdESProcessor(new TElXAdESVerifier(null));
                FOwnXAdESProcessor = true;
            }
            FVerifier.XAdESProcessor = FXAdESProcessor as TElXAdESVerifier;
            FVerifier.Load( FSignatureDocument.DocumentElement);
            FVerifier.CryptoProviderManager = _.CryptoProviderManager;
            // The first #idPackageObject reference sets FDigestMethod. If no such reference
            // exists, the previous value stays.
            for (int i_ = 0, stop_ = FVerifier.References.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                if (FVerifier.References.get_ReferenceDefault( I).URI == "#idPackageObject")
                {
                    FDigestMethod = FVerifier.References.get_ReferenceDefault( I).DigestMethod;
                    break;
                }
                
            }
            
            XMLObject = null;
            for (int i_ = 0, stop_ = FVerifier.Signature.Objects.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                if (FVerifier.Signature.Objects.get_ObjectsDefault( I).ID == "idPackageObject")
                {
                    XMLObject = FVerifier.Signature.Objects.get_ObjectsDefault( I);
                    break;
                }
                
            }
            
            if (XMLObject == null)
            {
                throw new EElOfficeSecurityError(733477,"The package-specific Object element not found");
            }
            
            // The package object must hold exactly two items, a manifest and a
            // signature-properties element, in either order.
            if (XMLObject.DataList.Count != 2)
            {
                throw new EElOfficeSecurityError(733478,"Invalid package-specific Object element");
            }
            
            if (((XMLObject.DataList[0] is TElXMLManifest) && (XMLObject.DataList[1] is TElXMLSignatureProperties)))
            {
                Manifest = XMLObject.DataList[0] as TElXMLManifest;
                SignatureProperties = XMLObject.DataList[1] as TElXMLSignatureProperties;
            }
            else
            if (((XMLObject.DataList[1] is TElXMLManifest) && (XMLObject.DataList[0] is TElXMLSignatureProperties)))
            {
                Manifest = XMLObject.DataList[1] as TElXMLManifest;
                SignatureProperties = XMLObject.DataList[0] as TElXMLSignatureProperties;
            }
            else
            {
                throw new EElOfficeSecurityError(733478,"Invalid package-specific Object element");
            }
            
            for (int i_ = 0, stop_ = Manifest.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                Reference = Manifest[I];
                // Entry digests are recomputed straight from the stream bytes, so a reference
                // carrying transforms could not be checked and is refused.
                if (Reference.TransformChain.Count > 0)
                {
                    throw new EElOfficeSecurityError(733480,"Invalid transform in package-specific Manifest element");
                }
                
                // If an entry fails to load it is freed and the exception goes on; entries already
                // added stay in the list.
                SignedEntry = new TElOfficeBinarySignedEntry(this);
                try
                {
                    SignedEntry.LoadFromReference( Reference);
                    FSignedEntries.Add( SignedEntry);
                }
                catch (Exception)
                {
                    Object TempObj = (Object) SignedEntry;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    SignedEntry = (TElOfficeBinarySignedEntry) TempObj;
                    throw;
                }
                
            }
            
            for (int i_ = 0, stop_ = SignatureProperties.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                // Only a property with ID idSignatureTime whose target is empty or names this
                // signature is read. For example, target #idPackageSignature matches a signature
                // with that ID. If several match, the last one read wins.
                if (((SignatureProperties.get_PropertiesDefault(I).ID == "idSignatureTime") && (SignatureProperties.get_PropertiesDefault(I).Target == null || SignatureProperties.get_PropertiesDefault(I).Target.Length == 0 || SignatureProperties.get_PropertiesDefault(I).Target == "#" + FVerifier.Signature.ID)))
                {
                    XMLDOMElement = SBXMLUtils.__Global.FindChildElement( SignatureProperties[I].PropertyNode, "SignatureTime", "http://schemas.openxmlformats.org/package/2006/digital-signature", "");
                    if (XMLDOMElement != null)
                    {
                        FSignatureTime.LoadFromXML( XMLDOMElement);
                    }
                    
                }
                
            }
            
            FSignatureInfoV1.LoadFromObjectList( FVerifier.Signature.Objects);
            // Certificates embedded in KeyInfo are added to FCertificates, where the parameterless
            // Validate looks first.
            ExtractSignerCertificates();
        }
        /// <summary>
        /// Re-reads the attached signature stream from the start through LoadFromStream. It needs a
        /// signature stream entry, which only exists once the handler is attached to a document.
        /// </summary>
        protected internal void ReloadSignature()
        {
            if (FSignatureStreamEntry == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            TElCompoundFileVirtualStream Stream = null;
            Stream = FSignatureStreamEntry.Stream;
            try
            {
                Stream.Position = 0;
                LoadFromStream( Stream, FSignatureStreamEntry);
            }
            finally
            {
                Stream.Close();
            }
            
        }
        /// <summary>
        /// Claims only the binary document format, with exactly this signature-type string.
        /// </summary>
        protected internal override bool IsSignatureTypeSupported(string  SigType, SBOfficeCommon.TSBOfficeDocumentFormat  DocumentFormat)
        {
            return ((DocumentFormat == SBOfficeCommon.TSBOfficeDocumentFormat.Binary) && (SigType == "urn:schemas-mivazo-com:xmlsignatures"));
        }
        /// <summary>
        /// Returns a new handler of this class with no owner, overriding the base factory.
        /// </summary>
        protected internal override TElOfficeCustomSecurityHandler NewInstance()
        {
            TElOfficeCustomSecurityHandler result = null;
            result = new TElOfficeBinaryXMLSignatureHandler();
            return result;
        }
        /// <summary>
        /// Creates the helper objects that live until Destroy; Reset clears them but keeps them
        /// allocated. The digest method starts at 1 and async mode is off.
        /// </summary>
        public TElOfficeBinaryXMLSignatureHandler(TSBComponentBase  Owner): base(Owner)
        {
            FSignatureTime = new TElOfficeXMLSignatureTime();
            FSignatureInfoV1 = new TElOfficeXMLSignatureInfoV1();
            FCertificates = new TElMemoryCertStorage(null);
            FSignedEntries = new ArrayList();
            FDigestMethod = 1;
            FSignatureDocument = null;
            FVerifier = null;
            FSignerCertificate = null;
            FSignerKeyData = null;
            FXAdESProcessor = null;
            FOwnXAdESProcessor = false;
            FAsyncMode = false;
            FAsyncState = null;
            FAsyncPars = null;
            FAsyncData = SBUtils.__Global.EmptyArray();
        }
        
        public TElOfficeBinaryXMLSignatureHandler(): this(null)
        {
        }
        
        /// <summary>
        /// Reset first frees the per-signature objects, then the containers created in the
        /// constructor are freed, and the base class is destroyed last.
        /// </summary>
        public override void Destroy()
        {
            Object TempObj;
            Reset();
            TempObj = (Object) FSignedEntries;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSignedEntries = (ArrayList) TempObj;
            TempObj = (Object) FCertificates;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FCertificates = (TElCustomCertStorage) TempObj;
            TempObj = (Object) FSignatureInfoV1;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSignatureInfoV1 = (TElOfficeXMLSignatureInfoV1) TempObj;
            TempObj = (Object) FSignatureTime;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSignatureTime = (TElOfficeXMLSignatureTime) TempObj;
            base.Destroy();
        }
        public override string GetName()
        {
            string result = null;
            result = "Binary XML Digital Signature";
            return result;
        }
        /// <summary>
        /// Brings the handler back to its freshly constructed state, after the base reset. It frees
        /// every signed entry, the parsed document and the verifier, and clears the time, info and
        /// certificates. It also forgets the signer results, resets the digest method and async
        /// fields, and frees the XAdES processor only if owned, otherwise just dropping the
        /// reference.
        /// </summary>
        public override void Reset()
        {
            object TempObj;
            base.Reset();
            for (int i = 0, stop_ = FSignedEntries.Count - 1; i <= stop_; i++)
            {
                (FSignedEntries[i] as TElOfficeBinarySignedEntry).Free();
                FSignedEntries[i] = null;
            }
            
            FSignedEntries.Clear();
            TempObj = (Object) FSignatureDocument;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FSignatureDocument = (TElXMLDOMDocument) TempObj;
            TempObj = (Object) FVerifier;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FVerifier = (TElXMLVerifier) TempObj;
            FSignatureTime.Clear();
            FSignatureInfoV1.Clear();
            FCertificates.Clear();
            FSignerCertificate = null;
            FSignerKeyData = null;
            FDigestMethod = 1;
            FAsyncMode = false;
            FAsyncState = null;
            FAsyncPars = null;
            FAsyncData = SBUtils.__Global.EmptyArray();
            if (FOwnXAdESProcessor)
            {
                TempObj = (Object) FXAdESProcessor;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FXAdESProcessor = (TElXAdESProcessor) TempObj;
            }
            else
            {
                FXAdESProcessor = null;
            }
            
        }
        /// <summary>
        /// Rebuilds the signed-entry list from the document. Previous entries are freed, then each
        /// non-excluded top-level stream, and every stream below a non-excluded storage, becomes an
        /// entry with the current digest method and no digest. Exclusion lists apply only to direct
        /// children of the root. Callers can inspect the entries before Sign, which rebuilds the
        /// list only when it is empty.
        /// </summary>
        public void PrepareForSigning()
        {
            TElCompoundFileCustomEntry Entry = null;
            bool IsExceptionalEntry = false;
            int I = 0;
            var _ = this;
            if (_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733473,"Cannot sign (signature already calculated)");
            }
            
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            for (int i_ = 0, stop_ = FSignedEntries.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                (FSignedEntries[I] as TElOfficeBinarySignedEntry).Free();
                FSignedEntries[I] = null;
            }
            
            FSignedEntries.Clear();
            Entry = FStorage.RootEntry.GetFirstChild();
            while (Entry != null)
            {
                IsExceptionalEntry = false;
                if (Entry is TElCompoundFileStorageEntry)
                {
                    if (__Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES != null)
                    {
                        for (I = 0; I < __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES.Length; I++)
                        {
                            if (SBCompoundFile.__Global.CompareDirectoryEntryNames( __Global.EXCLUDE_XML_DSIG_STORAGE_ENTRIES[I], Entry.Name) == 0)
                            {
                                IsExceptionalEntry = true;
                                break;
                            }
                            
                        }
                        
                    }
                    
                }
                else
                if (__Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES != null)
                {
                    for (I = 0; I < __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES.Length; I++)
                    {
                        if (SBCompoundFile.__Global.CompareDirectoryEntryNames( __Global.EXCLUDE_XML_DSIG_STREAM_ENTRIES[I], Entry.Name) == 0)
                        {
                            IsExceptionalEntry = true;
                            break;
                        }
                        
                    }
                    
                }
                
                if (!IsExceptionalEntry)
                {
                    if (Entry is TElCompoundFileStreamEntry)
                    {
                        AddSignedStreamEntry( Entry as TElCompoundFileStreamEntry, "/");
                    }
                    else
                    {
                        AddSignedStorageEntries( Entry as TElCompoundFileStorageEntry, "/" + Entry.Name + "/");
                    }
                    
                }
                
                Entry = FStorage.RootEntry.GetNextEntry( Entry);
            }
            
        }
        /// <summary>
        /// Embeds the certificate by default.
        /// </summary>
        public void Sign(TElX509Certificate  Certificate)
        {
            var _ = this;
            _.Sign( Certificate, true);
        }
        /// <summary>
        /// In async mode a null certificate is allowed: no key data is built, and the fixed
        /// signature method value 2 is passed, so the key can be supplied when the signature is
        /// completed. Otherwise the signature method is chosen from the certificate's public key
        /// algorithm and the current digest method.
        /// </summary>
        public void Sign(TElX509Certificate  Certificate, bool  EmbedCertificate)
        {
            TElXMLKeyInfoX509Data KeyData = null;
            short SignatureMethod = 0;
            var _ = this;
            if (_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733473,"Cannot sign (signature already calculated)");
            }
            
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (!SBUtils.__Global.IsAlive( Certificate) && !FAsyncMode)
            {
                throw new EElOfficeSecurityError(733471,"No certificate");
            }
            
            if (SBUtils.__Global.IsAlive( Certificate))
            {
                // The key data exists only for this call and is freed afterwards.
                // IncludeDataParams and IncludeKeyValue control what the signer writes into
                // KeyInfo.
                KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
                try
                {
                    KeyData.Certificate = Certificate;
                    KeyData.IncludeDataParams = 8;
                    KeyData.IncludeKeyValue = true;
                    SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm( Certificate.PublicKeyAlgorithm, FDigestMethod, false);
                    _.InternalSign(KeyData, SignatureMethod, EmbedCertificate);
                }
                finally
                {
                    Object TempObj = (Object) KeyData;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    KeyData = (TElXMLKeyInfoX509Data) TempObj;
                }
                
            }
            else
            {
                _.InternalSign(null, 2, EmbedCertificate);
            }
            
        }
        /// <summary>
        /// Uses the whole storage as key info, but the signature method comes from the first
        /// certificate's algorithm. An empty storage is refused, and the certificates are always
        /// embedded.
        /// </summary>
        public void Sign(TElCustomCertStorage  CertStorage)
        {
            TElXMLKeyInfoX509Data KeyData = null;
            short SignatureMethod = 0;
            var _ = this;
            if (_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733473,"Cannot sign (signature already calculated)");
            }
            
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (!SBUtils.__Global.IsAlive( CertStorage))
            {
                throw new EElOfficeSecurityError(733471,"No certificate");
            }
            
            KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
            try
            {
                KeyData.CertStorage = CertStorage;
                KeyData.IncludeDataParams = 8;
                KeyData.IncludeKeyValue = true;
                if (CertStorage.Count > 0)
                {
                    SignatureMethod = SBXMLSec.__Global.ChooseSignatureMethodByCertificateAlgorithm( CertStorage[0].PublicKeyAlgorithm, FDigestMethod, false);
                }
                else
                {
                    throw new EElOfficeSecurityError(733471,"No certificate");
                }
                
                _.InternalSign(KeyData, SignatureMethod, true);
            }
            finally
            {
                Object TempObj = (Object) KeyData;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                KeyData = (TElXMLKeyInfoX509Data) TempObj;
            }
            
        }
        /// <summary>
        /// Lower-level overload in which the caller supplies the key data and signature method
        /// directly. Null key data is refused even in async mode.
        /// </summary>
        public void Sign(TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  EmbedKeyInSignature)
        {
            var _ = this;
            if (_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733473,"Cannot sign (signature already calculated)");
            }
            
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (KeyData == null)
            {
                throw new EElOfficeSecurityError(733472,"No key data");
            }
            
            _.InternalSign( KeyData, SignatureMethod, EmbedKeyInSignature);
        }
        /// <summary>
        /// Tries candidate keys until one yields anything but InvalidSignature. The order is: the
        /// certificate of the first chain in FCertificates, the other certificates there, those in
        /// CertStorage, then each non-X.509 key-info item in the signature. The winner is recorded
        /// as SignerCertificate or SignerKeyData. With no candidates the result stays
        /// NoCertificate; otherwise the last attempt's result is returned.
        /// </summary>
        public TSBOfficeBinarySignatureValidationStatus Validate()
        {
            TSBOfficeBinarySignatureValidationStatus result = TSBOfficeBinarySignatureValidationStatus.Valid;
            TElXMLKeyInfoX509Data KeyData = null;
            int I = 0;
            TElX509Certificate Certificate = null;
            var _ = this;
            // The license must include the package checked here, or a license error is raised
            // before any other check.
            SBUtils.__Global.CheckLicenseKey();
            if ( SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            FSignerCertificate = null;
            FSignerKeyData = null;
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (!_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733475,"Cannot validate (signature is not calculated)");
            }
            
            // Signature state is reloaded from the stream when missing, for example right after
            // Sign. A load failure becomes InvalidSignature unless the default exception handler
            // asks for it to be rethrown.
            if ((FVerifier == null || FSignatureDocument == null))
            {
                try
                {
                    _.ReloadSignature();
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler( E, _.InternalObjectID))
                        throw;
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
                    return result;
                }
                
            }
            
            result = TSBOfficeBinarySignatureValidationStatus.NoCertificate;
            KeyData = new TElXMLKeyInfoX509Data(false, _.CryptoProviderManager, null);
            FVerifier.KeyData = KeyData;
            try
            {
                // The first chain's index selects the leading certificate. The loops below skip
                // that same instance by reference comparison, so it is not tried twice.
                if (FCertificates.ChainCount > 0)
                {
                    Certificate = FCertificates[FCertificates.get_Chains( 0)];
                    KeyData.Certificate = Certificate;
                    result = _.InternalValidate();
                    // Any result other than InvalidSignature means the key matched, even if
                    // references or entries failed, so the search stops there.
                    if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
                    {
                        FSignerCertificate = Certificate;
                        return result;
                    }
                    
                }
                else
                {
                    Certificate = null;
                }
                
                for (int i_ = 0, stop_ = FCertificates.Count - 1; i_ <= stop_; i_++)
                {
                    I = i_;
                    if (FCertificates[I] != Certificate)
                    {
                        KeyData.Certificate = FCertificates[I];
                        result = _.InternalValidate();
                        if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
                        {
                            FSignerCertificate = FCertificates[I];
                            return result;
                        }
                        
                    }
                    
                }
                
                if (SBUtils.__Global.IsAlive( FCertStorage))
                    {
                    for (int i_ = 0, stop_ = FCertStorage.Count - 1; i_ <= stop_; i_++)
                    {
                        I = i_;
                        if (FCertStorage[I] != Certificate)
                        {
                            KeyData.Certificate = FCertStorage[I];
                            result = _.InternalValidate();
                            if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
                            {
                                FSignerCertificate = FCertStorage[I];
                                return result;
                            }
                            
                        }
                        
                    }
                    
                }
                
            }
            finally
            {
                // The temporary X.509 key data is freed and detached from the verifier before the
                // KeyInfo loop, which assigns key data of its own.
                Object TempObj = (Object) KeyData;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                KeyData = (TElXMLKeyInfoX509Data) TempObj;
                FVerifier.KeyData = null;
            }
            // X.509 items are skipped here; only other kinds of key info are tried directly as key
            // data, and each is detached again after its attempt.
            for (int i_ = 0, stop_ = FVerifier.Signature.KeyInfo.Count - 1; i_ <= stop_; i_++)
            {
                I = i_;
                if (((FVerifier.Signature.KeyInfo.get_ItemsDefault(I) is TElXMLKeyInfoData) && !(FVerifier.Signature.KeyInfo.get_ItemsDefault(I) is TElXMLKeyInfoX509Data)))
                {
                    FVerifier.KeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault( I) as TElXMLKeyInfoData;
                    result = _.InternalValidate();
                    FVerifier.KeyData = null;
                    if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
                    {
                        FSignerKeyData = FVerifier.Signature.KeyInfo.get_ItemsDefault( I) as TElXMLKeyInfoData;
                        return result;
                    }
                    
                }
                
            }
            
            return result;
        }
        /// <summary>
        /// Validates against one certificate only, and records it as the signer unless the value
        /// check returns InvalidSignature.
        /// </summary>
        public TSBOfficeBinarySignatureValidationStatus Validate(TElX509Certificate  Certificate)
        {
            TSBOfficeBinarySignatureValidationStatus result = TSBOfficeBinarySignatureValidationStatus.Valid;
            TElXMLKeyInfoX509Data KeyData = null;
            var _ = this;
            SBUtils.__Global.CheckLicenseKey();
            if ( SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            FSignerCertificate = null;
            FSignerKeyData = null;
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (!SBUtils.__Global.IsAlive( Certificate))
            {
                throw new EElOfficeSecurityError(733471,"No certificate");
            }
            
            if (!_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733475,"Cannot validate (signature is not calculated)");
            }
            
            if ((FVerifier == null || FSignatureDocument == null))
            {
                try
                {
                    _.ReloadSignature();
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler( E, _.InternalObjectID))
                        throw;
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
                    return result;
                }
                
            }
            
            KeyData = new TElXMLKeyInfoX509Data(false, _.CryptoProviderManager, null);
            KeyData.Certificate = Certificate;
            FVerifier.KeyData = KeyData;
            try
            {
                result = _.InternalValidate();
            }
            finally
            {
                Object TempObj = (Object) KeyData;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                KeyData = (TElXMLKeyInfoX509Data) TempObj;
            }
            if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
            {
                FSignerCertificate = Certificate;
            }
            
            return result;
        }
        /// <summary>
        /// Works like the certificate overload, but the caller's key data is used as given. It is
        /// not freed here and stays attached to the verifier.
        /// </summary>
        public TSBOfficeBinarySignatureValidationStatus Validate(TElXMLKeyInfoData  KeyData)
        {
            TSBOfficeBinarySignatureValidationStatus result = TSBOfficeBinarySignatureValidationStatus.Valid;
            var _ = this;
            SBUtils.__Global.CheckLicenseKey();
            if ( SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            FSignerCertificate = null;
            FSignerKeyData = null;
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (KeyData == null)
            {
                throw new EElOfficeSecurityError(733472,"No key data");
            }
            
            if (!_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733475,"Cannot validate (signature is not calculated)");
            }
            
            if ((FVerifier == null || FSignatureDocument == null))
            {
                try
                {
                    _.ReloadSignature();
                }
                catch (Exception E)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler( E, _.InternalObjectID))
                        throw;
                    result = TSBOfficeBinarySignatureValidationStatus.InvalidSignature;
                    return result;
                }
                
            }
            
            FVerifier.KeyData = KeyData;
            result = _.InternalValidate();
            if (result != TSBOfficeBinarySignatureValidationStatus.InvalidSignature)
            {
                FSignerKeyData = KeyData;
            }
            
            return result;
        }
        /// <summary>
        /// Replaces any XAdES processor with a new owned signer and generates its properties in the
        /// requested form at once. The signer is set up with the handler's digest method and the
        /// current UTC signing time. Call this before Sign: InternalSign picks up this signer, and
        /// it uses the digest method in effect at this moment.
        /// </summary>
        public void GenerateXAdES(short  XAdESForm, TElX509Certificate  SigningCertificate)
        {
            TElXAdESSigner XAdESSigner = null;
            if (FOwnXAdESProcessor)
            {
                Object TempObj = (Object) FXAdESProcessor;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FXAdESProcessor = (TElXAdESProcessor) TempObj;
            }
            
            FOwnXAdESProcessor = true;
            XAdESSigner = new TElXAdESSigner(null);
            FXAdESProcessor = XAdESSigner;
            XAdESSigner.XAdESVersion = 3;
            XAdESSigner.IgnoreTimestampFailure = false;
            XAdESSigner.SignedPropertiesReferenceDigestMethod = FDigestMethod;
            XAdESSigner.SigningCertificatesDigestMethod = FDigestMethod;
            // Without a signing certificate, SigningCertificates is left unset; with one, an owned
            // memory storage holding it is created.
            if (SigningCertificate != null)
            {
                XAdESSigner.SigningCertificates = new TElMemoryCertStorage(null);
                XAdESSigner.OwnSigningCertificates = true;
                XAdESSigner.SigningCertificates.Add( SigningCertificate, false);
            }
            
            XAdESSigner.SigningTime = SBDateUtils.__Global.UTCNow();
            XAdESSigner.Generate( XAdESForm);
        }
        /// <summary>
        /// The timestamp client is attached only after Generate has already run on the new signer.
        /// </summary>
        public void GenerateXAdES(short  XAdESForm, TElX509Certificate  SigningCertificate, TElCustomTSPClient  TSPClient)
        {
            var _ = this;
            _.GenerateXAdES(XAdESForm, SigningCertificate);
            (FXAdESProcessor as TElXAdESSigner).TSPClient = TSPClient;
        }
        /// <summary>
        /// Each InitiateAsyncSign overload wraps the matching Sign call between BeginAsyncOperation
        /// and EndAsyncOperation. The finally block clears the parameters and returns the state
        /// even when Sign throws, and then async mode is dropped. This overload signs with no
        /// certificate, so no key data is used.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign()
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign((TElX509Certificate) null);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// Same as the synchronous Sign(Certificate): the certificate is embedded, and a null
        /// certificate is allowed only because async mode is already on.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate  Certificate)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(Certificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate  Certificate, bool  EmbedCertificate)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(Certificate, EmbedCertificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// An empty storage still throws inside Sign; EndAsyncOperation then finds no state and
        /// turns async mode off.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage  CertStorage)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(CertStorage);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// Null key data throws before InternalSign runs, so no state is produced and async mode
        /// ends.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  EmbedKeyInSignature)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// The parameters reach the signer's InitiateAsyncSign and are dropped again by
        /// EndAsyncOperation.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign((TElX509Certificate) null);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElX509Certificate  Certificate, bool  EmbedCertificate)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(Certificate, EmbedCertificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElCustomCertStorage  CertStorage)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(CertStorage);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  EmbedKeyInSignature)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, SBUtils.__Global.EmptyArray());
            try
            {
                _.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// The additional data is cloned by BeginAsyncOperation and handed to the signer together
        /// with the pending state.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, AdditionalData);
            try
            {
                _.Sign((TElX509Certificate) null);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate  Certificate, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, AdditionalData);
            try
            {
                _.Sign(Certificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElX509Certificate  Certificate, bool  EmbedCertificate, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, AdditionalData);
            try
            {
                _.Sign(Certificate, EmbedCertificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElCustomCertStorage  CertStorage, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, AdditionalData);
            try
            {
                _.Sign(CertStorage);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  EmbedKeyInSignature, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(null, AdditionalData);
            try
            {
                _.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, AdditionalData);
            try
            {
                _.Sign((TElX509Certificate) null);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElX509Certificate  Certificate, bool  EmbedCertificate, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, AdditionalData);
            try
            {
                _.Sign(Certificate, EmbedCertificate);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElCustomCertStorage  CertStorage, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, AdditionalData);
            try
            {
                _.Sign(CertStorage);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// Most general form: parameters, explicit key data, signature method, embedding choice and
        /// additional data together.
        /// </summary>
        public TElDCAsyncState InitiateAsyncSign(TElDCParameters  Pars, TElXMLKeyInfoData  KeyData, short  SignatureMethod, bool  EmbedKeyInSignature, byte[] AdditionalData)
        {
            TElDCAsyncState result = null;
            var _ = this;
            _.BeginAsyncOperation(Pars, AdditionalData);
            try
            {
                _.Sign(KeyData, SignatureMethod, EmbedKeyInSignature);
            }
            finally
            {
                result = _.EndAsyncOperation();
            }
            return result;
        }
        /// <summary>
        /// Takes the certificate carried in the async state, completes the signature with it
        /// embedded, and frees that extracted certificate afterwards.
        /// </summary>
        public override void CompleteAsyncSign(TElDCAsyncState  State)
        {
            var _ = this;
            var C = __Global.ExtractCertificateFromAsyncState( State);
            try
            {
                _.CompleteAsyncSign(State, C, true);
            }
            finally
            {
                Object TempObj = (Object) C;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                C = (TElX509Certificate) TempObj;
            }
            
        }
        /// <summary>
        /// Finishes a pending signature. It reloads the signature document from the stream if
        /// needed and lets the signer complete it in place with the state. It then writes the
        /// document back over the stream, detaches the XAdES processor, freeing it if owned, and
        /// reloads so the verifier reflects the final bytes.
        /// </summary>
        public void CompleteAsyncSign(TElDCAsyncState  State, TElX509Certificate  Certificate, bool  EmbedCertificate)
        {
            TElXMLSigner Signer = null;
            TElXMLKeyInfoX509Data KeyData = null;
            var _ = this;
            // A handler that only has the stream gets the pending document by reloading it; the
            // LoadFromStream branch keeps a pending XAdES signer in that case.
            if (FSignatureDocument == null)
            {
                _.ReloadSignature();
            }
            
            Signer = new TElXMLSigner(null);
            try
            {
                Signer.CryptoProviderManager = _.CryptoProviderManager;
                if (FXAdESProcessor is TElXAdESSigner)
                {
                    Signer.XAdESProcessor = FXAdESProcessor as TElXAdESSigner;
                }
                
                // The certificate goes into KeyInfo only when one is present and embedding is
                // requested; otherwise the signer completes with the state alone.
                if ((SBUtils.__Global.IsAlive( Certificate) && EmbedCertificate))
                    {
                    KeyData = new TElXMLKeyInfoX509Data(false, FCryptoProviderManager, null);
                    try
                    {
                        KeyData.Certificate = Certificate;
                        KeyData.IncludeDataParams = 8;
                        KeyData.IncludeKeyValue = true;
                        Signer.KeyData = KeyData;
                        Signer.IncludeKey = true;
                        Signer.CompleteAsyncSign(FSignatureDocument, State);
                    }
                    finally
                    {
                        Object TempObj = (Object) KeyData;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        KeyData = (TElXMLKeyInfoX509Data) TempObj;
                    }
                    
                }
                else
                {
                    Signer.CompleteAsyncSign(FSignatureDocument, State);
                }
                
                _.UpdateSignature();
                _.SetXAdESProcessor(null);
                // Reloading after the rewrite rebuilds the verifier, entries, signature time and
                // certificates from the final signature.
                _.ReloadSignature();
            }
            finally
            {
                Object TempObj = (Object) Signer;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                Signer = (TElXMLSigner) TempObj;
            }
            
        }
        /// <summary>
        /// Rewrites FSignatureDocument over the attached signature stream, for use after the
        /// document was changed in memory. It expects the document to be loaded and the handler
        /// already calculated. The stream is truncated to the written length, so no bytes of a
        /// longer earlier signature remain.
        /// </summary>
        public void UpdateSignature()
        {
            TElXMLCodec Codec = null;
            var _ = this;
            if (FStorage == null)
            {
                throw new EElOfficeSecurityError(733205,"The signature handler is not attached to a document");
            }
            
            if (!_.IsCalculated)
            {
                throw new EElOfficeSecurityError(733475,"Cannot validate (signature is not calculated)");
            }
            
            var SignTimeStream = FSignatureStreamEntry.Stream;
            try
            {
                SignTimeStream.Position = 0;
                Codec = new TElXMLUTF8Codec();
                try
                {
                    Codec.WriteBOM = false;
                    FSignatureDocument.SaveToStream( SignTimeStream, 0, Codec);
                }
                finally
                {
                    Object TempObj = (Object) Codec;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Codec = (TElXMLCodec) TempObj;
                }
                
                SignTimeStream.SetLength(SignTimeStream.Position);
            }
            finally
            {
                SignTimeStream.Close();
            }
            
        }
        /// <summary>
        /// The setter goes through SetDigestMethod, so it throws once the signature is calculated.
        /// </summary>
        public short DigestMethod
        {
            get
            {
                return FDigestMethod;
            }
            
            set
            {
                var _ = this;
                _.SetDigestMethod(value);
            }
            
        }
        public int SignedEntryCount
        {
            get
            {
                var _ = this;
                return _.GetSignedEntryCount();
            }
            
        }
        /// <summary>
        /// Other .NET languages see this indexer under the name SignedEntries; out-of-range indexes
        /// raise the handler's error.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SignedEntries")]
        public TElOfficeBinarySignedEntry this[int Index]
        {
            get
            {
                var _ = this;
                return _.GetSignedEntry(Index);
            }
            
        }
        /// <summary>
        /// Filled from the signature's KeyInfo on load and cleared by Reset.
        /// </summary>
        public TElCustomCertStorage Certificates
        {
            get
            {
                return FCertificates;
            }
            
        }
        public TElX509Certificate SignerCertificate
        {
            get
            {
                return FSignerCertificate;
            }
            
        }
        /// <summary>
        /// Not owned and not cleared by Reset; Validate reads it only when it is alive.
        /// </summary>
        public TElCustomCertStorage CertStorage
        {
            get
            {
                return FCertStorage;
            }
            
            set
            {
                FCertStorage = value;
            }
            
        }
        public TElXMLKeyInfoData SignerKeyData
        {
            get
            {
                return FSignerKeyData;
            }
            
        }
        public TElOfficeXMLSignatureTime SignatureTime
        {
            get
            {
                return FSignatureTime;
            }
            
        }
        public TElOfficeXMLSignatureInfoV1 SignatureInfoV1
        {
            get
            {
                return FSignatureInfoV1;
            }
            
        }
        public TElOfficeXMLSignatureInfoV2 SignatureInfoV2
        {
            get
            {
                var _ = this;
                return _.GetSignatureInfoV2();
            }
            
        }
        public TElXMLVerifier Verifier
        {
            get
            {
                return FVerifier;
            }
            
        }
        /// <summary>
        /// Setting frees an owned previous processor but leaves the ownership flag as it is, so
        /// with OwnXAdESProcessor true the new processor will also be freed later.
        /// </summary>
        public TElXAdESProcessor XAdESProcessor
        {
            get
            {
                return FXAdESProcessor;
            }
            
            set
            {
                var _ = this;
                _.SetXAdESProcessor(value);
            }
            
        }
        public bool OwnXAdESProcessor
        {
            get
            {
                return FOwnXAdESProcessor;
            }
            
            set
            {
                FOwnXAdESProcessor = value;
            }
            
        }
        /// <summary>
        /// The event accessors combine handlers onto the delegate fields that the Do* hooks invoke.
        /// </summary>
        public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature
        {
            add
            {
                FOnPrepareSignature += value;
            }
            
            remove
            {
                FOnPrepareSignature -= value;
            }
            
        }
        public event TSBOfficeXMLBeforeSignEvent OnBeforeSign
        {
            add
            {
                FOnBeforeSign += value;
            }
            
            remove
            {
                FOnBeforeSign -= value;
            }
            
        }
        public event TSBOfficeXMLAfterSignEvent OnAfterSign
        {
            add
            {
                FOnAfterSign += value;
            }
            
            remove
            {
                FOnAfterSign -= value;
            }
            
        }
        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return TElOfficeBinaryXMLSignatureHandler.MetaClass.Instance;
        }
        /// <summary>
        /// Finds the greatest stream name in the storage under directory-entry ordering and derives
        /// a new name from it. A last character from 0 to 8 is incremented; anything else gets a 0
        /// appended. Example: 12340 gives 12341, and 12349 gives 123490. With no streams, the
        /// result is the number from SBRndGenerate(10000) followed by 0, so 42 would give 420.
        /// </summary>
        internal static string GenerateUniqueStreamName(TElCompoundFileStorageEntry  StorageEntry)
        {
            TElCompoundFileCustomEntry Entry = null;
            int NextChar = 0;
            string result = "";
            for (Entry = StorageEntry.GetFirstChild(); Entry != null; Entry = StorageEntry.GetNextEntry( Entry))
            {
                if (Entry is TElCompoundFileStreamEntry)
                {
                    if (SBCompoundFile.__Global.CompareDirectoryEntryNames( result, Entry.Name) < 0)
                    {
                        result = Entry.Name;
                    }
                    
                }
                
            }
            
            if (result == null || result.Length == 0)
            {
                result = SBStrUtils.__Global.IntToStr((long) SBRandom.__Global.SBRndGenerate(10000)) + "0";
                return result;
            }
            
            NextChar = result[result.Length - 1] + 1;
            if ((NextChar >= '1') && (NextChar <= '9'))
            {
                result = result.Substring(0, result.Length - 1) + ((char) NextChar).ToString();
            }
            else
            {
                result = result + "0";
            }
            
            return result;
        }
        /// <summary>
        /// Looks up the signed entry whose path equals Path plus the stream name. A stream with no
        /// entry gets a new entry marked EntryNotSigned that is not added to the list, and it
        /// counts as a failure; an entry without a stored digest is also EntryNotSigned. Otherwise
        /// the stream is rehashed with the entry's own digest method and compared byte for byte,
        /// giving Valid or InvalidDigest.
        /// </summary>
        internal bool VerifyStreamEntryDigest(TElCompoundFileStreamEntry  StreamEntry, string Path)
        {
            int I = 0;
            int Index = 0;
            TElOfficeBinarySignedEntry SignedEntry = null;
            byte[] Digest = null;
            bool result = false;
            var _ = this;
            try
            {
                result = false;
                Index = -1;
                for (int i_ = 0, stop_ = FSignedEntries.Count - 1; i_ <= stop_; i_++)
                {
                    I = i_;
                    if (SBCompoundFile.__Global.CompareDirectoryEntryNames( (FSignedEntries[I] as TElOfficeBinarySignedEntry).Path, Path + StreamEntry.Name) == 0)
                    {
                        Index = I;
                        break;
                    }
                    
                }
                
                if (Index < 0)
                {
                    SignedEntry = new TElOfficeBinarySignedEntry(this);
                    SignedEntry.FPath = Path + StreamEntry.Name;
                    SignedEntry.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryNotSigned;
                }
                else
                {
                    SignedEntry = FSignedEntries[Index] as TElOfficeBinarySignedEntry;
                    if (SignedEntry.DigestValue == null || SignedEntry.DigestValue.Length == 0)
                    {
                        SignedEntry.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.EntryNotSigned;
                    }
                    else
                    {
                        Digest = _.CalculateEntryDigest( StreamEntry, SignedEntry.Path, SignedEntry.DigestMethod);
                        if (SBBufferUtils.__Global.CompareMem( Digest, SignedEntry.DigestValue))
                        {
                            SignedEntry.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.Valid;
                            result = true;
                        }
                        else
                        {
                            SignedEntry.FValidationStatus = TSBOfficeBinaryEntryValidationStatus.InvalidDigest;
                        }
                        
                    }
                    
                }
                
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Digest);
            }
            return result;
        }
        /// <summary>
        /// Recursive counterpart for storages: each nested stream is checked under a path built
        /// from storage names, such as /Dir/Sub/Stream. The result is true only when every stream
        /// verified, and an empty storage yields true.
        /// </summary>
        internal bool VerifyStorageEntryDigests(TElCompoundFileStorageEntry  StorageEntry, string Path)
        {
            TElCompoundFileCustomEntry Entry = null;
            bool result = true;
            Entry = StorageEntry.GetFirstChild();
            while (Entry != null)
            {
                if (Entry is TElCompoundFileStreamEntry)
                {
                    result = (VerifyStreamEntryDigest( Entry as TElCompoundFileStreamEntry, Path) && result);
                }
                else
                {
                    result = (VerifyStorageEntryDigests( Entry as TElCompoundFileStorageEntry, Path + Entry.Name + "/") && result);
                }
                
                Entry = FStorage.RootEntry.GetNextEntry( Entry);
            }
            
            return result;
        }
        /// <summary>
        /// Adds each certificate found in the verifier's KeyInfo to FCertificates.
        /// </summary>
        internal void ExtractSignerCertificates()
        {
            FVerifier.Signature.KeyInfo.ExtractAllCertificates( FCertificates);
        }
        /// <summary>
        /// The entry starts with no digest, which InternalSign computes later, and its content type
        /// is always application/octet-stream.
        /// </summary>
        internal void AddSignedStreamEntry(TElCompoundFileStreamEntry  StreamEntry, string Path)
        {
            TElOfficeBinarySignedEntry SignedEntry = new TElOfficeBinarySignedEntry(this);
            SignedEntry.FPath = Path + StreamEntry.Name;
            SignedEntry.FContentType = "application/octet-stream";
            SignedEntry.FDigestMethod = FDigestMethod;
            FSignedEntries.Add( SignedEntry);
        }
        /// <summary>
        /// Recursive walk that mirrors VerifyStorageEntryDigests, adding each nested stream without
        /// any exclusion check. It always returns true.
        /// </summary>
        internal bool AddSignedStorageEntries(TElCompoundFileStorageEntry  StorageEntry, string Path)
        {
            TElCompoundFileCustomEntry Entry = null;
            bool result = true;
            Entry = StorageEntry.GetFirstChild();
            while (Entry != null)
            {
                if (Entry is TElCompoundFileStreamEntry)
                {
                    AddSignedStreamEntry( Entry as TElCompoundFileStreamEntry, Path);
                }
                else
                {
                    AddSignedStorageEntries( Entry as TElCompoundFileStorageEntry, Path + Entry.Name + "/");
                }
                
                Entry = FStorage.RootEntry.GetNextEntry( Entry);
            }
            
            return result;
        }
    }
}
