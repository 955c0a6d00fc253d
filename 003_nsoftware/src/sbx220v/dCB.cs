/*
 * Builds and signs ASiC containers. Each signing run collects source data (file paths, wildcard
 * masks, or a named stream or byte array) and adds it as container entries. It then adds a CAdES
 * signature, a XAdES signature or a timestamp, with a manifest when one is needed. There are two
 * modes. In new mode, each operation runs the base-class open/process/save sequence and ends with
 * Wd.j and F. In opened mode, j() has set fpl, and the *Opened variants work on the already loaded
 * container; the signedInSession flag allows one such operation per session. The container events
 * wired in JE route to the handlers below, which build the CMS content, set up remote or
 * asynchronous signing, and apply signing options. Later operations (timestamping, upgrade,
 * validation data) find their target through one flat index counted across all signature entries.
 */
using System;

namespace sbx220v {
    /// <summary>
    /// Holds the configuration read and written by Cw and z, and the source data used by
    /// CollectSourceFiles and AddSourceFiles. Instances are created through the nested factory pJ,
    /// whose singleton si() returns.
    /// </summary>
    [RR("ASiCSigner", 8193, "")] public class dCB:dCM {
        /// <summary>
        /// Paths or wildcard masks to add as entries. They are read and written as one text through
        /// y() and F(). Masks containing '*' or '?' are expanded by CollectSourceFiles. B() clears
        /// the list after its files are added, and sG hands it to ZS.sh.
        /// </summary>
        protected SBStringList.TElStringList sourceFiles;
        /// <summary>
        /// Named stream source. It is added only when dataName is non-empty. When both this and
        /// dataBytes qualify, AddSourceFiles uses the stream and ignores the bytes.
        /// </summary>
        protected System.IO.Stream dataStream;
        /// <summary>
        /// In-memory source bytes, stored through ZS.rG by S(). The constructor sets it to ZS.A(),
        /// and B() resets it to ZS.A() after adding. It is used only when its length is above zero
        /// and dataName is non-empty.
        /// </summary>
        protected byte[] dataBytes;
        /// <summary>
        /// Entry name for dataStream or dataBytes. While it is empty, neither of those is added,
        /// even when data is present.
        /// </summary>
        protected string dataName;
        /// <summary>
        /// Set after a successful opened-mode operation; every opened-mode entry point refuses to
        /// run while it is true. JE resets it when a new container is created.
        /// </summary>
        protected bool signedInSession;
        /// <summary>
        /// True from the end of SetupProcessor until FinishProcessor. While it is set, so and p
        /// handle validator callbacks here instead of passing them to the base class.
        /// </summary>
        protected bool processorActive;
        /// <summary>
        /// Content-type OID text for CAdES creation. When empty, an empty array is passed;
        /// otherwise StrToOID converts it.
        /// </summary>
        protected string contentType;
        /// <summary>
        /// Hash algorithm name for manifest references and XAdES references. When ZS.sf holds for
        /// it, AddSignature uses the signature's own hash algorithm instead.
        /// </summary>
        protected string refHashAlgorithm;
        protected string refMimeType;
        /// <summary>
        /// When non-empty, HandlePrepareXAdESSignature assigns it as the ID of every reference in
        /// the XML signer.
        /// </summary>
        protected string xmlRefId;
        protected bool generateMetaInfEntry;
        protected int asicOptions;
        protected bool useArchivalTimestampV3;
        /// <summary>
        /// Filled by InitiateAsyncSign or a Create*Async call during the first asynchronous phase.
        /// g() serializes it and then hands it to ZS.sh in a finally block, so it is meaningful
        /// only inside g().
        /// </summary>
        protected SBDC.TElDCAsyncState asyncState;
        /// <summary>
        /// Set by SignNew from its asyncSign argument and cleared by SignOpened.
        /// HandleBeforeXAdESSign and HandleExternalCAdESSign read it to choose the asynchronous
        /// path.
        /// </summary>
        protected bool asyncMode;
        /// <summary>
        /// Set by SignNew and SignOpened from their external argument. It selects remote signing in
        /// HandlePrepareXAdESSignature, and the same value is passed to SetupProcessor by
        /// HandleExternalCAdESSign.
        /// </summary>
        protected bool externalSign;
        /// <summary>
        /// Controls manifest creation in AddSignature. With "always" or "auto" (the constructor
        /// default), a manifest is needed and every eligible entry is referenced. With "never", no
        /// manifest is made. With any other value, a manifest is made only when some entry is not
        /// yet referenced by an existing manifest, and only such entries are referenced.
        /// </summary>
        protected string manifestHandlingMode;
        /// <summary>
        /// Builds the container through the base class, then applies the META-INF and ASiC options
        /// and subscribes the three signing handlers before the container is used. It also resets
        /// per-session state (edk.Mv, Q, clearing edg, signedInSession), so every newly created
        /// container starts a session in which an opened-mode operation is allowed again.
        /// </summary>
        protected override SBASiCContainer.TElASiCContainer JE() {
            SBASiCContainer.TElASiCContainer container=base.JE();
            container.GenerateMetaInfEntry=generateMetaInfEntry;
            container.ASiCOptions=asicOptions;
            container.OnPrepareXAdESSignature+=new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(HandlePrepareXAdESSignature);
            container.OnBeforeXAdESSign+=new SBASiCContainer.TSBASiCXAdESBeforeSignEvent(HandleBeforeXAdESSign);
            container.OnExternalCAdESSign+=new SBASiCContainer.TSBASiCCAdESExternalSignEvent(HandleExternalCAdESSign);
            edk.Mv();
            Q();
            edg.Clear();
            signedInSession=false;
            return container;
        }
        /// <summary>
        /// Delegates to Wd.j, the same routine that the finally blocks of every new-mode operation
        /// call before F.
        /// </summary>
        protected override void Jt() {
            ((Wd)this).j();
        }
        /// <summary>
        /// Copies validation and signing settings onto a CAdES processor before any Create or
        /// Upgrade call. It subscribes the validator and before-sign callbacks, and it sets
        /// processorActive last so that validator events raised afterwards go to so and p.
        /// </summary>
        protected void SetupProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remoteSigning) {
            // Revocation checking is switched on whenever Wd.s is non-zero.
            processor.PerformRevocationCheck=!(((Wd)this).s==0);
            processor.ForceCompleteChainValidation=ebu;
            processor.IgnoreChainValidationErrors=ebv;
            processor.OfflineMode=ebt;
            processor.GracePeriod=ebr;
            // V().s acts as a mask of bits to force on and V().r as a mask of bits to force off. s
            // is tested first, so a bit present in both is forced on. When bit 128 is in neither
            // mask, the processor keeps its own value.
            if((V().s&128)==128)processor.ForceSigningCertificateV2=true; else if((V().r&128)==128)processor.ForceSigningCertificateV2=false;
            processor.UseArchivalTimestampV3=useArchivalTimestampV3;
            // When bit 262144 is set in V().s, that value is added to the signature's
            // SigningOptions before signing.
            if((V().s&262144)==262144)processor.Signature.SigningOptions=processor.Signature.SigningOptions+262144;
            edk.Mv();
            Q();
            processor.TrustedCertificates=ebj;
            processor.OnCertValidatorPrepared+=new SBCAdES.TSBCAdESCertValidatorPreparedEvent(K);
            processor.OnCertValidatorFinished+=new SBCAdES.TSBCAdESCertValidatorFinishedEvent(I);
            processor.OnBeforeSign+=new SBCAdES.TSBCAdESBeforeSignEvent(HandleBeforeSign);
            // Remote signing applies only when the caller asks for it. The choice of method comes
            // from mr().e(): 1 selects a CMS remote signature, 0 selects PKCS#1, and any other
            // value is reported as unsupported. HandleRemoteSign then receives the hash to sign.
            if(remoteSigning) {
                if(mr().e()==1)processor.RemoteSigningParams.SignatureType=SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS; else if(mr().e()==0)processor.RemoteSigningParams.SignatureType=SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else ZS.j(1048578,"Unsupported async sign method");
                processor.RemoteSigningParams.ExternalHashCalculation=edh.Z();
                processor.OnRemoteSign+=new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);
                processor.RemoteSigningMode=true;
            }
            processorActive=true;
        }
        /// <summary>
        /// Called from finally blocks, so processorActive is cleared even when creation or upgrade
        /// fails.
        /// </summary>
        protected void FinishProcessor(SBCAdES.TElCAdESSignatureProcessor processor) => processorActive=false;
        /// <summary>
        /// Turns the configured sources into the list that AddSourceFiles consumes. Each item is a
        /// concrete file path, plus a single "" placeholder that stands for the named stream or
        /// byte array. hasInput is true when an input file, input stream or input bytes are set; it
        /// relaxes both checks for missing source data, because a container is then being loaded.
        /// </summary>
        protected SBStringList.TElStringList CollectSourceFiles(bool hasInput) {
            bool noData;
            // The early check runs only when there is no input and no sourceFiles entry. It fails
            // if dataBytes is empty and dataStream is null. Example: with no input, an empty list,
            // zero-length bytes and a stream set, the check passes.
            if(hasInput?false:sourceFiles.Count==0) {
                byte[] bytes=dataBytes;
                int length;
                if(bytes!=null)length=bytes.Length; else length=0;
                noData=length==0;
            } else noData=false;
            if(!noData?false:dataStream==null)ZS.j(1048578,"No source data files");
            SBStringList.TElStringList result=new SBStringList.TElStringList();
            int last=sourceFiles.Count-1;
            int index=0;
            string path;
            int separatorPos;
            string directory,mask;
            SBCustomFSAdapter.TElVFSEntryInformationList entries=default;
            int error;
            object temp;
            if(index<=last) {
                last++;
                do {
                    path=sourceFiles[index];
                    // Entries for which ZS.sf holds are skipped. An entry containing '*' or '?' is
                    // treated as a mask; any other entry must name an existing file.
                    if(ZS.sf(path)) {} else if(SBStrUtils.__Global.StringIndexOf(path,'*')<0?SBStrUtils.__Global.StringIndexOf(path,'?')>=0:true) {
                        separatorPos=SBStrUtils.__Global.StringLastIndexOf(path,fpi.PathSeparator);
                        if(!(separatorPos<0)) {
                            directory=SBStrUtils.__Global.StringSubstring(path,0,separatorPos+1);
                            mask=SBStrUtils.__Global.StringSubstring(path,separatorPos+1);
                        } else {
                            directory="";
                            mask=path;
                        }
                        try {
                            // A non-zero result from the enumeration is reported after the partial
                            // result list is handed to ZS.sh. Matching entries are added only when
                            // their FileType equals 1.
                            error=fpi.EnumDirectoryEntries(directory,mask,false,out entries);
                            if(error!=0) {
                                temp=result;
                                ZS.sh(ref temp);
                                result=(SBStringList.TElStringList)temp;
                                ZS.j(error,"Failed to enumerate directory");
                            }
                            int lastEntry=entries.Count-1;
                            int entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    if((int)entries[entryIndex].FileType==1)result.Add(entries[entryIndex].FullName);
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } finally {
                            // Runs whether or not enumeration succeeded, so the entry list from
                            // each mask is handed to ZS.sh before the next source entry is
                            // processed.
                            temp=entries;
                            ZS.sh(ref temp);
                            entries=(SBCustomFSAdapter.TElVFSEntryInformationList)temp;
                        }
                    } else if(System.IO.File.Exists(path))result.Add(path); else {
                        temp=result;
                        ZS.sh(ref temp);
                        result=(SBStringList.TElStringList)temp;
                        ZS.j(16777221,"The input file does not exist");
                    }
                    index++;
                } while(index!=last);
            }
            byte[] data=dataBytes;
            int dataLength;
            if(data!=null)dataLength=data.Length; else dataLength=0;
            bool hasNamedData;
            // A placeholder is added only when data exists (non-empty bytes or a non-null stream)
            // and dataName is non-empty. Example: 10 bytes with an empty dataName add nothing.
            if(dataLength<=0?!(dataStream==null):true) {
                string name=dataName;
                int nameLength;
                if(name!=null)nameLength=name.Length; else nameLength=0;
                hasNamedData=nameLength>0;
            } else hasNamedData=false;
            if(hasNamedData)result.Add("");
            // This final check catches the case where sources were configured but produced
            // nothing. Examples: a mask that matched no files, or unnamed data. The check is
            // skipped when there is input.
            if(hasInput?false:result.Count==0) {
                temp=result;
                ZS.sh(ref temp);
                result=(SBStringList.TElStringList)temp;
                ZS.j(1048578,"No source data files");
            }
            return result;
        }
        /// <summary>
        /// Creates or loads a container, adds the sources and one signature, and saves through the
        /// base-class sequence. external marks signing by an outside party. asyncSign prepares the
        /// first asynchronous phase, whose state g() serializes.
        /// </summary>
        protected void SignNew(bool external, bool asyncSign) {
            externalSign=external;
            asyncMode=asyncSign;
            bool succeeded=false;
            // V().q chooses the signature kind. 1, 2 and 3 select the CAdES, XAdES and timestamp
            // branches of AddSignature. Zero is rejected here.
            if(V().q==0)ZS.j(1048578,"The signature type is not set");
            // A level is required for every kind except 3, the timestamp-only branch, which
            // ignores V().C.
            if(V().C==0&&V().q!=3)ZS.j(1048578,"The level is not set");
            bool levelInvalid;
            // Two combinations are rejected. q=1 with level 22 is one. q=2 with any level from 9
            // to 12 is the other, matching the range that HandleExternalCAdESSign creates through
            // its CreateBaseline* calls. Example: q=2 and C=10 is reported as an invalid
            // combination.
            if(V().q==1&&V().C==22)levelInvalid=true; else if(V().q==2) {
                switch(V().C) {
                    case 9:
                    case 10:
                    case 11:
                    case 12: levelInvalid=true; break;
                    default: levelInvalid=false; break; }
            } else levelInvalid=false;
            if(levelInvalid)ZS.j(1048578,"The selected level cannot be used with the signature type");
            if((external||asyncSign)&&V().q==3)ZS.j(1048578,"The operation is not supported for this signature type");
            // Input and output may each be given as a file name or a stream, but not both. An
            // input file name must exist, and an output file name must not exist yet.
            if(!SBStrUtils.__Global.StringIsEmpty(eas)?!(eat==null):false)ZS.j(1048578,"Either input filename or input stream should be specified, but not both");
            if(!SBStrUtils.__Global.StringIsEmpty(eas)?!System.IO.File.Exists(eas):false)ZS.j(16777221,"The input file does not exist");
            if(!SBStrUtils.__Global.StringIsEmpty(eav)?!(eaw==null):false)ZS.j(1048578,"Either output filename or output stream should be specified, but not both");
            if(!SBStrUtils.__Global.StringIsEmpty(eav)?System.IO.File.Exists(eav):false)ZS.j(16777222,"The output file with this name already exists");
            // A certificate with a private key is needed only for local signing. External and
            // asynchronous signing, and the timestamp kind, skip this check.
            if(!externalSign&&!asyncSign&&V().q!=3) {
                if(!(edd!=null&&edd.J!=null))ZS.j(1048578,"Certificate is required");
                if(!edd.J.PrivateKeyExists)ZS.j(1048581,"The certificate does not have an associated private key");
            }
            bool hasInput;
            if(SBStrUtils.__Global.StringIsEmpty(eas)?eat!=null:true)hasInput=true; else {
                byte[] inputBytes=eau;
                int length;
                if(inputBytes!=null)length=inputBytes.Length; else length=0;
                hasInput=length>0;
            }
            // Sources are collected before any container work starts, so that missing files or
            // empty data are reported before the output is touched.
            SBStringList.TElStringList files=CollectSourceFiles(hasInput);
            try {
                // Only after every step below completes is succeeded set to true. The finally
                // block passes that flag to F, so a failure at any step reaches F as false.
                try {
                    ((dCM)this).d((files.Count>1));
                    try {
                        ((dCM)this).j();
                        ((dCM)this).y();
                        // The base-class preparation steps run in this fixed order. T runs only
                        // when edc is set and edj already holds entries.
                        if(edc&&edj.get_Count()>0)T();
                        ((dCM)this).B();
                        // Sources must be added before AddSignature, because AddSignature walks
                        // q.Directory to pick the entries to reference. Anything added later would
                        // be left out of the signature and the manifest.
                        AddSourceFiles(files);
                        // The asynchronous XAdES handler is attached only for this run and only
                        // when asyncSign is set. Otherwise the container's external XAdES event
                        // has no handler from this code.
                        if(asyncSign)q.OnExternalXAdESSign+=new SBASiCContainer.TSBASiCXAdESExternalSignEvent(HandleExternalXAdESSign);
                        AddSignature();
                        // W is given the container under the "<ear>.BeforeSign.ASiCContainer" name
                        // before m writes it out.
                        W(0,string.Concat(ear,".BeforeSign.ASiCContainer"),(object)q);
                        m(q,false);
                        succeeded=true;
                    } catch(Zt) {
                        throw;
                    } catch(System.Exception ex) {
                        dyH.Mt(ex);
                    }
                } finally {
                    ((Wd)this).j();
                    F(succeeded);
                }
            } finally {
                // Runs after the inner finally has already called Wd.j and F, so the collected
                // list is handed to ZS.sh last.
                object temp=files;
                ZS.sh(ref temp);
                files=(SBStringList.TElStringList)temp;
            }
        }
        /// <summary>
        /// Opened-mode signing. It adds the sources and a signature to the container that j()
        /// loaded, without running the base-class open/save sequence. Asynchronous signing is not
        /// offered here, so asyncMode is forced off.
        /// </summary>
        protected void SignOpened(bool external) {
            externalSign=external;
            asyncMode=false;
            if(!fpl)ZS.j(1048579,"The document is not opened");
            // Allows one opened-mode operation per session. The flag is set below only on success,
            // and JE clears it.
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            if(V().q==0)ZS.j(1048578,"The signature type is not set");
            if(V().C==0&&V().q!=3)ZS.j(1048578,"The level is not set");
            bool levelInvalid;
            if(V().q==1&&V().C==22)levelInvalid=true; else if(V().q==2) {
                switch(V().C) {
                    case 9:
                    case 10:
                    case 11:
                    case 12: levelInvalid=true; break;
                    default: levelInvalid=false; break; }
            } else levelInvalid=false;
            if(levelInvalid)ZS.j(1048578,"The selected level cannot be used with the signature type");
            // Unlike SignNew, there is no input or output file check here. The container is
            // already open, and writing it out is left to other code.
            if(external&&V().q==3)ZS.j(1048578,"The operation is not supported for this signature type");
            if(!externalSign&&V().q!=3) {
                if(!(edd!=null&&edd.J!=null))ZS.j(1048578,"Certificate is required");
                if(!edd.J.PrivateKeyExists)ZS.j(1048581,"The certificate does not have an associated private key");
            }
            bool hasInput;
            if(SBStrUtils.__Global.StringIsEmpty(eas)?eat!=null:true)hasInput=true; else {
                byte[] inputBytes=eau;
                int length;
                if(inputBytes!=null)length=inputBytes.Length; else length=0;
                hasInput=length>0;
            }
            SBStringList.TElStringList files=CollectSourceFiles(hasInput);
            try {
                try {
                    AddSourceFiles(files);
                    AddSignature();
                    // Reached only if both calls return, so a failed signing attempt leaves the
                    // session free to try again.
                    signedInSession=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                object temp=files;
                ZS.sh(ref temp);
                files=(SBStringList.TElStringList)temp;
            }
        }
        /// <summary>
        /// Adds each collected item to the container q. A non-empty string is added as a file path.
        /// The "" placeholder becomes the named stream when one is set; otherwise it becomes the
        /// named byte array. If neither qualifies, the placeholder adds nothing.
        /// </summary>
        protected void AddSourceFiles(SBStringList.TElStringList files) {
            int last=files.Count-1;
            int index=0;
            if(index<=last) {
                last++;
                do {
                    if(!SBStrUtils.__Global.StringIsEmpty(files[index]))q.Add(files[index]); else {
                        bool useStream;
                        if(dataStream!=null) {
                            string name=dataName;
                            int nameLength;
                            if(name!=null)nameLength=name.Length; else nameLength=0;
                            useStream=nameLength>0;
                        } else useStream=false;
                        // The stream wins whenever it is non-null and named, even if dataBytes
                        // also holds data.
                        if(useStream)q.Add(dataStream,dataName); else {
                            byte[] bytes=dataBytes;
                            int length;
                            if(bytes!=null)length=bytes.Length; else length=0;
                            bool useBytes;
                            if(length>0) {
                                string name=dataName;
                                int nameLength;
                                if(name!=null)nameLength=name.Length; else nameLength=0;
                                useBytes=nameLength>0;
                            } else useBytes=false;
                            if(useBytes) {
                                byte[] buffer=dataBytes;
                                int count;
                                if(buffer!=null)count=buffer.Length; else count=0;
                                // The whole array is added, from offset 0 to its full length,
                                // under dataName.
                                q.Add(dataBytes,0,count,dataName);
                            }
                        }
                    }
                    index++;
                } while(index!=last);
            }
        }
        /// <summary>
        /// Adds one signature of the kind chosen by V().q to q and, when fpn and the manifest rules
        /// allow it, a manifest linked to that signature. In the CAdES branch, the CMS content
        /// itself is built later in HandleExternalCAdESSign, when the container raises
        /// OnExternalCAdESSign.
        /// </summary>
        protected void AddSignature() {
            SBASiCContainer.TElASiCManifest manifest=null;
            dnV.e(ede,edg,true);
            // Both algorithms are converted by dVZ.Wc. The reference algorithm falls back to the
            // signature algorithm when refHashAlgorithm is empty by ZS.sf.
            int hashAlgorithm=dVZ.Wc(((uR)V()).v);
            int referenceHashAlgorithm;
            if(!ZS.sf(refHashAlgorithm))referenceHashAlgorithm=dVZ.Wc(refHashAlgorithm); else referenceHashAlgorithm=hashAlgorithm;
            // Records the entry path of every reference in every existing manifest. This list lets
            // the non-"always"/"auto" modes cover only entries that are not yet covered.
            SBStringList.TElStringList referencedPaths=new SBStringList.TElStringList();
            try {
                int last=q.ManifestCount-1;
                int manifestIndex=0;
                int lastReference,index;
                if(manifestIndex<=last) {
                    last++;
                    do {
                        lastReference=q.get_Manifests(manifestIndex).ReferenceCount-1;
                        index=0;
                        if(index<=lastReference) {
                            lastReference++;
                            do {
                                referencedPaths.Add(q.get_Manifests(manifestIndex)[index].Entry.Path);
                                index++;
                            } while(index!=lastReference);
                        }
                        manifestIndex++;
                    } while(manifestIndex!=last);
                }
                bool needsManifest;
                SBArcZip.TElZipArchiveDirectoryEntry entry;
                // This is the decision for modes other than "always", "auto" and "never". A
                // manifest is needed as soon as one ordinary entry is found that no existing
                // manifest references. "mimetype", "META-INF" and anything whose unparsed path
                // starts with "META-INF" are never counted. Example: mimetype, a.txt (already
                // referenced) and b.txt (new): b.txt sets needsManifest.
                if(ZS.H(manifestHandlingMode,"always")||ZS.H(manifestHandlingMode,"auto"))needsManifest=true; else if(ZS.H(manifestHandlingMode,"never"))needsManifest=false; else {
                    needsManifest=false;
                    last=q.Directory.EntriesCount-1;
                    index=0;
                    if(index<=last) {
                        last++;
                        do {
                            entry=q.Directory[index];
                            if(!SBStrUtils.__Global.StringEquals(entry.FileName,"mimetype")&&!SBStrUtils.__Global.StringEquals(entry.FileName,"META-INF")&&!SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath,"META-INF")&&referencedPaths.IndexOf(entry.Path)<0) {
                                needsManifest=true;
                                break;
                            }
                            index++;
                        } while(index!=last);
                    }
                }
                if(V().q==1) {
                    SBASiCContainer.TElASiCCAdESSignature cadesSignature=q.AddCAdESSignature();
                    // The signature entry is bound to the certificate in edd.J and the certificate
                    // storage edg, and its digest algorithm is set to the signature hash.
                    int entryIndex=cadesSignature.AddSignatureEntry((SBX509.TElX509Certificate)edd.J,(SBCustomCertStorage.TElCustomCertStorage)edg);
                    cadesSignature.CMSMessage[entryIndex].DigestAlgorithm=hashAlgorithm;
                    if(fpn&&needsManifest) {
                        manifest=q.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
                        manifest.HashAlgorithm=referenceHashAlgorithm;
                        last=q.Directory.EntriesCount-1;
                        index=0;
                        if(index<=last) {
                            last++;
                            do {
                                entry=q.Directory[index];
                                // Each candidate entry passes the same META-INF/mimetype filter.
                                // In "always" or "auto" mode every remaining entry is referenced;
                                // in other modes only entries missing from referencedPaths are. CD
                                // logs each reference added.
                                if(!SBStrUtils.__Global.StringEquals(entry.FileName,"mimetype")&&!SBStrUtils.__Global.StringEquals(entry.FileName,"META-INF")&&!SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath,"META-INF"))if(ZS.H(manifestHandlingMode,"always")||ZS.H(manifestHandlingMode,"auto")||referencedPaths.IndexOf(entry.Path)<0) {
                                    CD("AddReference",entry.Path);
                                    manifest.AddReference(entry,refMimeType);
                                }
                                index++;
                            } while(index!=last);
                        }
                        manifest.Signature=cadesSignature;
                    }
                } else if(V().q==2) {
                    // The XAdES signature is created with both the signature hash (through dLG.l)
                    // and the reference hash. The last signature entry is then taken as the one
                    // the new signature added.
                    SBASiCContainer.TElASiCXAdESSignature xadesSignature=q.AddXAdESSignature((SBX509.TElX509Certificate)edd.J,(SBCustomCertStorage.TElCustomCertStorage)edg,dLG.l(edd.J,hashAlgorithm,false),referenceHashAlgorithm);
                    SBASiCContainer.TElASiCXAdESSignatureEntry signatureEntry=xadesSignature[xadesSignature.SignatureEntryCount-1];
                    // For XAdES, the signature entry references every ordinary entry directly
                    // whenever fpn is set. The manifest is optional on top of that. This differs
                    // from the CAdES and timestamp branches, which reference entries only through
                    // the manifest.
                    if(fpn) {
                        if(needsManifest) {
                            manifest=q.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
                            manifest.HashAlgorithm=referenceHashAlgorithm;
                        }
                        last=q.Directory.EntriesCount-1;
                        index=0;
                        if(index<=last) {
                            last++;
                            do {
                                entry=q.Directory[index];
                                if(!SBStrUtils.__Global.StringEquals(entry.FileName,"mimetype")&&!SBStrUtils.__Global.StringEquals(entry.FileName,"META-INF")&&!SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath,"META-INF")) {
                                    if(manifest!=null&&(ZS.H(manifestHandlingMode,"always")||ZS.H(manifestHandlingMode,"auto")||referencedPaths.IndexOf(entry.Path)<0)) {
                                        CD("AddReference",entry.Path);
                                        manifest.AddReference(entry,refMimeType);
                                    }
                                    signatureEntry.AddReference(entry);
                                }
                                index++;
                            } while(index!=last);
                        }
                        if(manifest!=null)manifest.Signature=xadesSignature;
                    }
                } else if(V().q==3&&!SBStrUtils.__Global.StringIsEmpty(ecv)) {
                    SBASiCContainer.TElASiCTimestamp timestamp=q.AddTimestamp(((uu)this).j());
                    if(fpn&&needsManifest) {
                        // The timestamp manifest is created without a signature type, unlike the
                        // CAdES and XAdES branches.
                        manifest=q.AddManifest();
                        manifest.HashAlgorithm=referenceHashAlgorithm;
                        last=q.Directory.EntriesCount-1;
                        index=0;
                        if(index<=last) {
                            last++;
                            do {
                                entry=q.Directory[index];
                                if(!SBStrUtils.__Global.StringEquals(entry.FileName,"mimetype")&&!SBStrUtils.__Global.StringEquals(entry.FileName,"META-INF")&&!SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath,"META-INF"))if(ZS.H(manifestHandlingMode,"always")||ZS.H(manifestHandlingMode,"auto")||referencedPaths.IndexOf(entry.Path)<0) {
                                    CD("AddReference",entry.Path);
                                    manifest.AddReference(entry,refMimeType);
                                }
                                index++;
                            } while(index!=last);
                        }
                        manifest.Signature=timestamp;
                    }
                }
            } finally {
                // referencedPaths is handed to ZS.sh even if a branch above reports an error.
                object temp=referencedPaths;
                ZS.sh(ref temp);
                referencedPaths=(SBStringList.TElStringList)temp;
            }
        }
        /// <summary>
        /// Forwards timestamp requests to the owning dCo, which is set in the constructor only when
        /// the owner is one. Replies come back through the timestampResponse and suppressDefault
        /// arrays.
        /// </summary>
        protected override void a(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
            if(eaq!=null)(eaq as dCo).FireTimestampRequest(tsa,timestampRequest,timestampResponse,suppressDefault);
        }
        /// <summary>
        /// Passes an external signing request to the owning dCo. The owner's handler is expected to
        /// place its result in signedData, which SignExternally reads back with ZS.rr.
        /// </summary>
        protected override void f(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if(eaq!=null)(eaq as dCo).FireExternalSign(operationId,hashAlgorithm,pars,data,signedData);
        }
        /// <summary>
        /// While a CAdES processor is active, validator preparation goes to K and ecm.sv, the same
        /// K used as the processor's OnCertValidatorPrepared handler. Otherwise the base class
        /// handles it.
        /// </summary>
        protected override void so(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
            if(processorActive) {
                K(validator);
                ecm.sv(validator);
            } else base.so(validator,certificate);
        }
        /// <summary>
        /// While a processor is active, the validator's log text, validity and reason are recorded
        /// on edl through y before ecm.sz runs.
        /// </summary>
        protected override void p(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
            if(processorActive) {
                edl.y(validator.InternalLogger.Log.Text,validity,reason);
                ecm.sz(validator);
            } else base.p(validator,certificate,validity,reason);
        }
        /// <summary>
        /// Builds the request for the outside signer, passes it through f, and converts the reply
        /// to bytes. The pars text describes the input and the padding scheme. Example: with
        /// ExternalHashCalculation false and no PSS, pars is "InputIsHash=1;Scheme=PKCS1". With a
        /// null processor, pars and the hash name stay empty.
        /// </summary>
        protected byte[] SignExternally(SBCAdES.TElCAdESSignatureProcessor processor, byte[] data) {
            try {
                string pars="";
                string hashAlgorithm="";
                if(processor!=null) {
                    hashAlgorithm=edk.Mq();
                    // InputIsHash=0 is sent when the hash is computed externally, meaning the raw
                    // data is handed over; InputIsHash=1 is sent otherwise.
                    if(processor.RemoteSigningParams.ExternalHashCalculation)pars="InputIsHash=0"; else pars="InputIsHash=1";
                    if(processor.Signature.UsePSS) {
                        pars+=";Scheme=PSS";
                        // For PSS, dVZ.lE appends further parameters taken from the signing
                        // certificate in edd.J.
                        pars+=dVZ.lE(edd.J);
                    } else pars+=";Scheme=PKCS1";
                }
                string encodedData;
                // When edh.WJ() returns 3 or 4, the data is wrapped by dVZ.X together with the
                // hash name and pars, and the reply is unwrapped by dVZ.U. For other values, the
                // encoded data goes out as is.
                if(edh.WJ()==3||edh.WJ()==4) {
                    int length;
                    if(data!=null)length=data.Length; else length=0;
                    encodedData=dVZ.X(edh,"",hashAlgorithm,pars,ZS.c(data,0,length));
                } else {
                    int length;
                    if(data!=null)length=data.Length; else length=0;
                    encodedData=ZS.c(data,0,length);
                }
                string[] signedData=ZS.rs("");
                f("",hashAlgorithm,pars,encodedData,signedData);
                if(edh.WJ()==3||edh.WJ()==4)return WV.y(dVZ.U(edh,ZS.rr(signedData))); else return WV.y(ZS.rr(signedData));
            } catch(System.Exception) {
                return ZS.A();
            }
        }
        /// <summary>
        /// Runs when the container prepares a XAdES signature. It sets up remote signing for
        /// external mode, then applies reference IDs. It aligns the XAdES settings with the chosen
        /// level before the hook names let outside code adjust the signer objects.
        /// </summary>
        protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner) {
            if(externalSign) {
                // External XAdES signing supports only mr().e() equal to 0, which is PKCS#1. Any
                // other value is reported as unsupported, and the remote sign callback is handled
                // by e.
                if(mr().e()==0)signer.RemoteSigningParams.SignatureType=SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else ZS.j(1048578,"Unsupported async sign method");
                signer.RemoteSigningParams.ExternalHashCalculation=edh.Z();
                signer.OnRemoteSign+=new SBXMLSig.TSBXMLRemoteSignEvent(e);
            }
            int last=signer.References.Count-1;
            int index=0;
            if(index<=last) {
                last++;
                do {
                    // Every reference is logged through CD with its URI, whether or not an ID is
                    // assigned.
                    CD("AddXMLReference",signer.References.get_ReferenceDefault(index).URI);
                    string refId=xmlRefId;
                    int length;
                    if(refId!=null)length=refId.Length; else length=0;
                    if(length>0)signer.References.get_ReferenceDefault(index).ID=xmlRefId;
                    index++;
                } while(index!=last);
            }
            // The ".BeforeSign.XMLSigner" hook fires before the settings below are changed. The
            // ".BeforeSign.XAdESSigner" hook fires after T has configured the XAdES signer, so
            // outside changes there are not overwritten by this method.
            W(0,string.Concat(ear,".BeforeSign.XMLSigner"),(object)signer);
            edk.Mv();
            V().K(true);
            // The form is derived from the level by dCR.m, the same conversion that
            // UpgradeSignature uses for XAdES upgrades. r_ is then fixed at 3.
            V().s_=dCR.m(V().C);
            ((uM)V()).r_=3;
            ((Wd)this).m();
            Q();
            T(xadesSigner,((uR)V()).v);
            W(0,string.Concat(ear,".BeforeSign.XAdESSigner"),(object)xadesSigner);
        }
        protected void HandleBeforeXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner) {
            // In asynchronous mode, the signer is switched to asynchronous generation before y and
            // d run, so the signing step produces a request instead of a signature.
            if(asyncMode)signer.GenerateSignatureAsync();
            y(signer);
            d(signer);
        }
        /// <summary>
        /// Starts the first phase of asynchronous XAdES signing. It builds authenticated request
        /// parameters from edh and stores the resulting state in asyncState for g() to serialize.
        /// </summary>
        protected void HandleExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement element) {
            SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler=new SBDCSec.TElDCClientPSKRequestSignatureHandler();
            SBDCSec.TElDCParameters parameters=new SBDCSec.TElDCParameters();
            try {
                SBDC.TSBDCAsyncSignMethod signMethod;
                // Only edh.e() equal to 0 (PKCS#1) is accepted. Any other value is reported, and
                // the fallback assignment below keeps the variable defined.
                if(edh.e()==0)signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1; else {
                    ZS.j(1048578,"Unsupported async sign method");
                    signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                }
                string extraParameter=edh.n;
                int length;
                if(extraParameter!=null)length=extraParameter.Length; else length=0;
                // The extra value edh.n is added under the "neocps" key only when it is non-empty.
                if(length>0)parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"),SBStrUtils.__Global.StrToUTF8(edh.n),0);
                signatureHandler.KeyID=edh.R();
                signatureHandler.KeySecret=edh.U();
                parameters.AsyncSignMethod=signMethod;
                parameters.RequestedCertificates=SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                parameters.SecurityParameters.SignatureHandler=signatureHandler;
                parameters.SecurityParameters.UseAuthenticatedRequests=true;
                parameters.SecurityParameters.HashAlgorithm=edh.l;
                parameters.PublicKeyAlgorithm=edh.q;
                parameters.DocumentID=edh.WW();
                // The signature type is set to 4 before InitiateAsyncSign, which receives the
                // element by ref together with the UTF-8 form of edh.S().
                signer.SignatureType=4;
                SBXMLCore.TElXMLDOMNode node=element;
                asyncState=signer.InitiateAsyncSign(parameters,ref node,SBStrUtils.__Global.StrToUTF8(edh.S()));
            } finally {
                // The parameters and the signature handler are both handed to ZS.sh whether or not
                // initiation succeeded. The state that was already assigned to asyncState is kept.
                object temp=parameters;
                ZS.sh(ref temp);
                parameters=(SBDCSec.TElDCParameters)temp;
                temp=signatureHandler;
                ZS.sh(ref temp);
                signatureHandler=(SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
            }
        }
        /// <summary>
        /// Builds the CMS content of a CAdES signature when the container asks for it. A processor
        /// is wrapped around the signature and set up through SetupProcessor. The processor then
        /// calls the Create method that matches V().C, synchronously or asynchronously. edk is cast
        /// to dCa, the same view that V() returns.
        /// </summary>
        protected void HandleExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage) {
            dCa settings=(dCa)(object) edk;
            SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler=null;
            SBDCSec.TElDCParameters parameters=null;
            SBCAdES.TElCAdESSignatureProcessor processor=new SBCAdES.TElCAdESSignatureProcessor(signature);
            try {
                // externalSign is passed as the remote-signing flag, so external signing routes
                // the hash through HandleRemoteSign and SignExternally.
                SetupProcessor(processor,externalSign);
                signature.SigningTime=V().eag;
                SBTSPClient.TElCustomTSPClient tspClient;
                // A TSP client is created only when ecv is set. Otherwise null is passed to the
                // Create methods that accept one.
                if(!ZS.sf(ecv))tspClient=((uu)this).j(); else tspClient=null;
                W(0,string.Concat(ear,".BeforeSign.SignatureProcessor"),(object)processor);
                W(0,string.Concat(ear,".BeforeSign.CMSSignature"),(object)signature);
                byte[] contentTypeOid;
                if(SBStrUtils.__Global.StringIsEmpty(contentType))contentTypeOid=SBUtils.__Global.EmptyArray(); else contentTypeOid=SBStrUtils.__Global.StrToOID(contentType);
                byte[] policyOid;
                // The policy OID comes from settings.nu(). An empty value yields an empty array,
                // as with contentTypeOid.
                if(SBStrUtils.__Global.StringIsEmpty(settings.nu()))policyOid=SBUtils.__Global.EmptyArray(); else policyOid=SBStrUtils.__Global.StrToOID(settings.nu());
                // The asynchronous path accepts levels 1, 2, 9, 13 and 14. edh.e() selects the
                // method: 1 for PKCS#7 and 0 for PKCS#1; any other value is reported as
                // unsupported. Other levels are reported as unsupported. Example: C=10 in async
                // mode reaches the default case.
                if(asyncMode) {
                    SBDC.TSBDCAsyncSignMethod signMethod;
                    if(edh.e()==1)signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS7; else if(edh.e()==0)signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1; else {
                        ZS.j(1048578,"Unsupported async sign method");
                        signMethod=SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    }
                    signatureHandler=new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    parameters=new SBDCSec.TElDCParameters();
                    string extraParameter=edh.n;
                    int length;
                    if(extraParameter!=null)length=extraParameter.Length; else length=0;
                    if(length>0)parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"),SBStrUtils.__Global.StrToUTF8(edh.n),0);
                    signatureHandler.KeyID=edh.R();
                    signatureHandler.KeySecret=edh.U();
                    parameters.AsyncSignMethod=signMethod;
                    parameters.RequestedCertificates=SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    parameters.SecurityParameters.SignatureHandler=signatureHandler;
                    parameters.SecurityParameters.UseAuthenticatedRequests=true;
                    parameters.SecurityParameters.HashAlgorithm=edh.l;
                    parameters.PublicKeyAlgorithm=edh.q;
                    parameters.DocumentID=edh.WW();
                    switch(V().C) {
                        case 1: asyncState=processor.CreateBESAsync(certificate,certStorage,contentTypeOid,parameters,SBStrUtils.__Global.StrToUTF8(edh.S())); break;
                        case 2: asyncState=processor.CreateEPESAsync(certificate,certStorage,policyOid,dVZ.Wc(settings.A),settings.ean,((uR)settings).w,((uR)settings).U,((uR)settings).E,((uR)settings).C,contentTypeOid,parameters,SBStrUtils.__Global.StrToUTF8(edh.S())); break;
                        case 9: asyncState=processor.CreateBaselineBAsync(certificate,certStorage,contentTypeOid,parameters,SBStrUtils.__Global.StrToUTF8(edh.S())); break;
                        case 13: asyncState=processor.CreateExtendedBESAsync(certificate,certStorage,contentTypeOid,parameters,SBStrUtils.__Global.StrToUTF8(edh.S())); break;
                        case 14: asyncState=processor.CreateExtendedEPESAsync(certificate,certStorage,policyOid,dVZ.Wc(settings.A),settings.ean,((uR)settings).w,((uR)settings).U,((uR)settings).E,((uR)settings).C,contentTypeOid,parameters,SBStrUtils.__Global.StrToUTF8(edh.S())); break;
                        default: ZS.j(28311567,"Unsupported signature level"); break; }
                } else {
                    // The synchronous path accepts every level from 1 to 21. The levels 12 and 21
                    // take no content type, and 12 also takes no certificate storage. Example:
                    // C=10 with an empty ecv calls CreateBaselineT with a null TSP client.
                    switch(V().C) {
                        case 1: processor.CreateBES(certificate,certStorage,contentTypeOid); break;
                        case 2: processor.CreateEPES(certificate,certStorage,contentTypeOid,policyOid,dVZ.Wc(settings.A),settings.ean,((uR)settings).w,((uR)settings).U,((uR)settings).E,((uR)settings).C); break;
                        case 3: processor.CreateT(certificate,certStorage,contentTypeOid,tspClient); break;
                        case 4: processor.CreateC(certificate,certStorage,contentTypeOid,tspClient,true); break;
                        case 5: processor.CreateXType1(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 6: processor.CreateXType2(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 7: processor.CreateXLType1(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 8: processor.CreateXLType2(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 9: processor.CreateBaselineB(certificate,certStorage,contentTypeOid); break;
                        case 10: processor.CreateBaselineT(certificate,certStorage,contentTypeOid,tspClient); break;
                        case 11: processor.CreateBaselineLT(certificate,certStorage,contentTypeOid,tspClient); break;
                        case 12: processor.CreateBaselineLTA(certificate,tspClient,tspClient); break;
                        case 13: processor.CreateExtendedBES(certificate,certStorage,contentTypeOid); break;
                        case 14: processor.CreateExtendedEPES(certificate,certStorage,contentTypeOid,policyOid,dVZ.Wc(settings.A),settings.ean,((uR)settings).w,((uR)settings).U,((uR)settings).E,((uR)settings).C); break;
                        case 15: processor.CreateExtendedT(certificate,certStorage,contentTypeOid,tspClient); break;
                        case 16: processor.CreateExtendedC(certificate,certStorage,contentTypeOid,tspClient,true); break;
                        case 17: processor.CreateExtendedXType1(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 18: processor.CreateExtendedXType2(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 19: processor.CreateExtendedXLType1(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 20: processor.CreateExtendedXLType2(certificate,certStorage,contentTypeOid,tspClient,tspClient); break;
                        case 21: processor.CreateExtendedA(certificate,certStorage,tspClient,tspClient); break;
                        default: ZS.j(16777217,"Unsupported level"); break; }
                }
            } finally {
                // FinishProcessor runs first, so processorActive is cleared before the processor,
                // parameters and handler are handed to ZS.sh. The parameters and handler stay null
                // outside the async path.
                FinishProcessor(processor);
                object temp=processor;
                ZS.sh(ref temp);
                processor=(SBCAdES.TElCAdESSignatureProcessor)temp;
                temp=parameters;
                ZS.sh(ref temp);
                parameters=(SBDCSec.TElDCParameters)temp;
                temp=signatureHandler;
                ZS.sh(ref temp);
                signatureHandler=(SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
            }
        }
        /// <summary>
        /// Applies the 19 single-bit options from 1 to 262144 (2^0 to 2^18) to the CMS signature
        /// just before it is signed. A null signature is ignored.
        /// </summary>
        protected void HandleBeforeSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage) {
            if(signature==null)return;
            ApplySigningOption(1,signature);
            ApplySigningOption(2,signature);
            ApplySigningOption(4,signature);
            ApplySigningOption(8,signature);
            ApplySigningOption(16,signature);
            ApplySigningOption(32,signature);
            ApplySigningOption(64,signature);
            ApplySigningOption(128,signature);
            ApplySigningOption(256,signature);
            ApplySigningOption(512,signature);
            ApplySigningOption(1024,signature);
            ApplySigningOption(2048,signature);
            ApplySigningOption(4096,signature);
            ApplySigningOption(8192,signature);
            ApplySigningOption(16384,signature);
            ApplySigningOption(32768,signature);
            ApplySigningOption(65536,signature);
            ApplySigningOption(131072,signature);
            ApplySigningOption(262144,signature);
        }
        /// <summary>
        /// A sender that is not a CAdES processor yields a null processor. SignExternally then
        /// sends empty pars and an empty hash name.
        /// </summary>
        protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash) {
            SBCAdES.TElCAdESSignatureProcessor processor;
            if(sender is SBCAdES.TElCAdESSignatureProcessor)processor=sender as SBCAdES.TElCAdESSignatureProcessor; else processor=null;
            signedHash=SignExternally(processor,hash);
        }
        public string y() => sourceFiles.Text;
        public void F(string value) => sourceFiles.Text=value;
        public System.IO.Stream P() => dataStream;
        public void H(System.IO.Stream value) => dataStream=value;
        public byte[] O() => dataBytes;
        /// <summary>
        /// The value is stored through ZS.rG instead of directly.
        /// </summary>
        public void S(byte[] value) => dataBytes=ZS.rG(value);
        public string c() => dataName;
        public void X(string value) => dataName=value;
        /// <summary>
        /// Returns configuration values by name. ASiCOptions is converted through dCR.O; the other
        /// names return the stored field. Unknown names fall through to the base class.
        /// </summary>
        protected override string Cw(string name) {
            if(ZS.H(name,"ContentType"))return si().so(contentType); else if(ZS.H(name,"GenerateMetaInfEntry"))return si().so(generateMetaInfEntry); else if(ZS.H(name,"ASiCOptions"))return si().so(dCR.O(asicOptions)); else if(ZS.H(name,"RefMimeType"))return si().so(refMimeType); else if(ZS.H(name,"RefHashAlgorithm"))return si().so(refHashAlgorithm); else if(ZS.H(name,"XmlRefID"))return si().so(xmlRefId); else if(ZS.H(name,"ManifestHandlingMode"))return si().so(manifestHandlingMode); else if(ZS.H(name,"UseArchivalTimestampV3"))return si().so(useArchivalTimestampV3); else return base.Cw(name);
        }
        /// <summary>
        /// Counterpart of Cw. Text values are read through si().X and booleans through si().g, and
        /// ASiCOptions is converted through dCR.P. Unknown names go to the base class.
        /// </summary>
        protected override void z(string name, string value) {
            if(ZS.H(name,"ContentType"))contentType=si().X(value); else if(ZS.H(name,"GenerateMetaInfEntry"))generateMetaInfEntry=si().g(value); else if(ZS.H(name,"ASiCOptions"))asicOptions=dCR.P(si().X(value)); else if(ZS.H(name,"RefMimeType"))refMimeType=si().X(value); else if(ZS.H(name,"RefHashAlgorithm"))refHashAlgorithm=si().X(value); else if(ZS.H(name,"XmlRefID"))xmlRefId=si().X(value); else if(ZS.H(name,"ManifestHandlingMode"))manifestHandlingMode=si().X(value); else if(ZS.H(name,"UseArchivalTimestampV3"))useArchivalTimestampV3=si().g(value); else base.z(name,value);
        }
        public dCa H() => (dCa) (object)edk;
        /// <summary>
        /// The owner is kept in eaq only when it is a dCo, which is the condition that lets a and f
        /// forward their events. The defaults are: manifest mode "auto", a META-INF entry
        /// generated, and no source data.
        /// </summary>
        public dCB(Object owner, Object context):base(owner,context) {
            if(owner is dCo)eaq=(dCo)owner;
            ear="ASiCSigner";
            edc=false;
            sourceFiles=new SBStringList.TElStringList();
            dataStream=null;
            dataBytes=ZS.A();
            dataName="";
            asyncState=null;
            asyncMode=false;
            externalSign=false;
            contentType="";
            refHashAlgorithm="";
            refMimeType="";
            xmlRefId="";
            generateMetaInfEntry=true;
            asicOptions=0;
            processorActive=false;
            signedInSession=false;
            manifestHandlingMode="auto";
            useArchivalTimestampV3=false;
        }
        /// <summary>
        /// sourceFiles is handed to ZS.sh before the base class does its own work.
        /// </summary>
        public override void sG() {
            object temp=sourceFiles;
            ZS.sh(ref temp);
            sourceFiles=(SBStringList.TElStringList)temp;
            base.sG();
        }
        /// <summary>
        /// Switches to opened mode. It reports an error when any input file name, stream or bytes
        /// is set. Otherwise it calls dCM.d with fpn and sets fpl, after which I, A, d, X, W, R and
        /// Z take their *Opened paths.
        /// </summary>
        public void j() {
            bool hasInput;
            if(SBStrUtils.__Global.StringIsEmpty(eas)?!(eat==null):true)hasInput=true; else {
                byte[] inputBytes=eau;
                int length;
                if(inputBytes!=null)length=inputBytes.Length; else length=0;
                hasInput=length>0;
            }
            if(hasInput)ZS.j(1048578,"Either input filename or input stream should be specified, but not both");
            ((dCM)this).d(fpn);
            fpl=true;
        }
        public void I(int index, int timestampType) {
            // A timestamp server is required for both modes. The check uses jm() before the mode
            // is chosen.
            if(ZS.sf(jm()))ZS.j(1048578,"No timestamp server specified");
            if(fpl)TimestampOpened(index,timestampType); else TimestampNew(index,timestampType);
        }
        public void A() {
            if(fpl)SignOpened(false); else SignNew(false,false);
        }
        public void d() {
            if(fpl)SignOpened(true); else SignNew(true,false);
        }
        /// <summary>
        /// First phase of asynchronous signing, in new mode only. After SignNew with asyncSign set,
        /// asyncState is written as JSON when edh.WJ() is 4 and as XML otherwise. It is returned as
        /// a UTF-8 string, and the state is then handed to ZS.sh.
        /// </summary>
        public string g() {
            System.IO.MemoryStream stream;
            object temp;
            try {
                SignNew(false,true);
                stream=new System.IO.MemoryStream();
                try {
                    if(edh.WJ()==4)asyncState.SaveToStream(stream,SBDCJSONEnc.__Global.DCJSONEncoding()); else asyncState.SaveToStream(stream,SBDCXMLEnc.__Global.DCXMLEncoding());
                    return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                } finally {
                    temp=stream;
                    ZS.sh(ref temp);
                    stream=(System.IO.MemoryStream)temp;
                }
            } finally {
                temp=asyncState;
                ZS.sh(ref temp);
                asyncState=(SBDC.TElDCAsyncState)temp;
            }
        }
        /// <summary>
        /// Second phase of asynchronous signing. It parses the reply with the document ID from edh
        /// and loads a fresh container from JE. It completes the last signature in that container
        /// and writes the container out through m. Completion always targets the last signature, so
        /// the container must not have gained another signature since the first phase.
        /// </summary>
        public void Q(string asyncReply) {
            if(fpl)ZS.sa("Method not supported in edit mode");
            SBDC.TElDCAsyncState state=dny.W(asyncReply,edh.WW(),edh.WJ()==4);
            SBASiCContainer.TElASiCContainer container=JE();
            SBASiCContainer.TElASiCSignature signature;
            SBASiCContainer.TElASiCCAdESSignature cadesSignature;
            SBCMS.TElCMSSignature cmsSignature;
            SBASiCContainer.TElASiCXAdESSignature xadesSignature;
            SBX509.TElX509Certificate certificate;
            SBXMLSec.TElXMLKeyInfoX509Data keyData;
            SBXMLSig.TElXMLSigner signer;
            object temp;
            try {
                y(container);
                if(container.ASiCSignatureCount<=0)ZS.sa("No signature found to complete the asynchronous signing");
                try {
                    signature=container.get_ASiCSignatures(container.ASiCSignatureCount-1);
                    if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                        cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                        // For CAdES, the last signature entry's CMS signature takes the state, and
                        // the hook names fire before and after completion.
                        cmsSignature=cadesSignature[cadesSignature.SignatureEntryCount-1].Signature;
                        W(0,string.Concat(ear,".BeforeCompleteSign.CMSSignature"),(object)cmsSignature);
                        cmsSignature.CompleteAsyncSign(state);
                        W(0,string.Concat(ear,".AfterCompleteSign.CMSSignature"),(object)cmsSignature);
                        cadesSignature.UpdateSignature();
                    } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                        xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                        certificate=null;
                        keyData=null;
                        signer=new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
                        try {
                            // For XAdES, a temporary signer is used. When the state carries the
                            // signing certificate, that certificate is attached as KeyData without
                            // a key value before CompleteAsyncSign runs on the signature's XML
                            // document.
                            certificate=SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
                            if(certificate!=null) {
                                keyData=new SBXMLSec.TElXMLKeyInfoX509Data(false);
                                keyData.IncludeKeyValue=false;
                                keyData.Certificate=certificate;
                                signer.KeyData=keyData;
                            }
                            W(0,string.Concat(ear,".BeforeCompleteAsyncSign.XMLSigner"),(object)signer);
                            signer.CompleteAsyncSign(xadesSignature.XMLDocument,state);
                        } finally {
                            temp=signer;
                            ZS.sh(ref temp);
                            signer=(SBXMLSig.TElXMLSigner)temp;
                            temp=keyData;
                            ZS.sh(ref temp);
                            keyData=(SBXMLSec.TElXMLKeyInfoX509Data)temp;
                            temp=certificate;
                            ZS.sh(ref temp);
                            certificate=(SBX509.TElX509Certificate)temp;
                        }
                        xadesSignature.UpdateSignature();
                    } else ZS.sa("No signature found to complete the asynchronous signing");
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.T(ex,"Failed to sign data");
                }
                // The container is written out and closed only when completion did not end in an
                // exception. The finally block still runs Wd.j and hands the state and the
                // container to ZS.sh.
                m(container,false);
                container.Close();
            } finally {
                ((Wd)this).j();
                temp=state;
                ZS.sh(ref temp);
                state=(SBDC.TElDCAsyncState)temp;
                temp=container;
                ZS.sh(ref temp);
                container=(SBASiCContainer.TElASiCContainer)temp;
            }
        }
        /// <summary>
        /// Reads the additional data carried in an asynchronous reply, decoded as UTF-8. The reply
        /// is parsed the same way as in Q, and the state is handed to ZS.sh afterwards.
        /// </summary>
        public string B(string asyncReply) {
            if(fpl)ZS.sa("Method not supported in edit mode");
            SBDC.TElDCAsyncState state=dny.W(asyncReply,edh.WW(),edh.WJ()==4);
            try {
                W(0,ear+".BeforeExtractAsyncData.AsyncState",(object)state);
                byte[] data=SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                return SBStrUtils.__Global.UTF8ToStr(data);
            } finally {
                object temp=state;
                ZS.sh(ref temp);
                state=(SBDC.TElDCAsyncState)temp;
            }
        }
        public void X(int index, int level) {
            if(fpl)UpgradeOpened(index,level); else UpgradeNew(index,level);
        }
        /// <summary>
        /// Opened mode only. It adds the configured sources to the loaded container without
        /// signing. The source fields are then cleared, so a later SignOpened does not add the same
        /// entries again.
        /// </summary>
        public void B() {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            bool hasInput;
            if(SBStrUtils.__Global.StringIsEmpty(eas)?eat!=null:true)hasInput=true; else {
                byte[] inputBytes=eau;
                int length;
                if(inputBytes!=null)length=inputBytes.Length; else length=0;
                hasInput=length>0;
            }
            SBStringList.TElStringList files=CollectSourceFiles(hasInput);
            try {
                try {
                    AddSourceFiles(files);
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
                // Cleared only after AddSourceFiles returns. A failure leaves the sources in
                // place.
                sourceFiles.Clear();
                dataStream=null;
                dataBytes=ZS.A();
                dataName="";
            } finally {
                object temp=files;
                ZS.sh(ref temp);
                files=(SBStringList.TElStringList)temp;
            }
        }
        [ZV("AddValidationDataRefs")] public void W(int index) {
            if(fpl)AddValidationDataRefsOpened(index); else AddValidationDataRefsNew(index);
        }
        [ZV("AddValidationDataValues")] public void R(int index) {
            if(fpl)AddValidationDataValuesOpened(index); else AddValidationDataValuesNew(index);
        }
        [ZV("AddTimestampValidationData")] public void Z(int index) {
            if(fpl)AddTimestampValidationDataOpened(index); else AddTimestampValidationDataNew(index);
        }
        /// <summary>
        /// Every use of V() reads the settings object edk through H() as a dCa.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName] public dCa V() {
            return H();
        }
        public override ZE.LR si() => dCB.pJ.J;
        /// <summary>
        /// Sets or clears one bit of the CMS signing options. A bit in V().s is set with OR;
        /// otherwise, a bit in V().r is cleared with AND NOT; a bit in neither mask is left
        /// unchanged. Example: option 4, with V().s lacking bit 4 and V().r having it, clears bit
        /// 4.
        /// </summary>
        private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature) {
            if((V().s&option)==option)signature.SigningOptions=signature.SigningOptions|option; else if((V().r&option)==option)signature.SigningOptions=signature.SigningOptions&~option;
        }
        /// <summary>
        /// Adds a timestamp of the given type to the signature at a flat index. remaining drops by
        /// one for each CAdES or XAdES signature entry and for each timestamp object, and the slot
        /// where it goes negative is the target. Example: a CAdES signature with 2 entries and then
        /// a XAdES signature with 1 entry, index 2: the counts go 1, 0, and then -1 at the XAdES
        /// entry.
        /// </summary>
        private void AddTimestampToSignature(int index, int timestampType) {
            // The index must be at least 0 and less than edj.get_Count(). The walk below then has
            // to reach a matching slot; otherwise the final check reports the index as out of
            // bounds.
            if(index>=0?index>=edj.get_Count():true)ZS.sa("Index out of bounds");
            bool done=false;
            try {
                int remaining=index;
                int last=q.ASiCSignatureCount-1;
                int signatureIndex=0;
                if(signatureIndex<=last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature=q.get_ASiCSignatures(signatureIndex);
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature;
                        int lastEntry,entryIndex;
                        dCa signatureInfo;
                        if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                            cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                            lastEntry=cadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        signatureInfo=((dCM)this).c().m(index);
                                        // edl points at this signature's info while the work runs
                                        // and is restored to edk in finally, so later callbacks do
                                        // not write into the wrong record.
                                        edl=signatureInfo;
                                        try {
                                            SBCMS.TElCMSSignature cmsSignature=cadesSignature[entryIndex].Signature;
                                            SBTSPClient.TElCustomTSPClient tspClient=((uu)this).j();
                                            int result=0;
                                            // Types 3 and 5 add a signature or content timestamp.
                                            // Types 4 and 6 to 9 add validation timestamps of the
                                            // kinds shown. Any other type is reported as invalid.
                                            switch(timestampType) {
                                                case 3: { result=cmsSignature.AddTimestamp(tspClient); break; }
                                                case 5: { result=cmsSignature.AddContentTimestamp(tspClient); break; }
                                                case 4: { result=cmsSignature.AddValidationTimestamp(tspClient,SBCMS.TSBCMSTimestampType.cvtESC); break; }
                                                case 6: { result=cmsSignature.AddValidationTimestamp(tspClient,SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs); break; }
                                                case 7: { result=cmsSignature.AddValidationTimestamp(tspClient,SBCMS.TSBCMSTimestampType.cvtArchive); break; }
                                                case 8: { result=cmsSignature.AddValidationTimestamp(tspClient,SBCMS.TSBCMSTimestampType.cvtArchive2); break; }
                                                case 9: { result=cmsSignature.AddValidationTimestamp(tspClient,SBCMS.TSBCMSTimestampType.cvtArchive3); break; }
                                                default: ZS.j(1048578,"Invalid timestamp type"); break; }
                                            // A non-zero result is reported as a failure, with the
                                            // code formatted by ZS.I into the message.
                                            if(result!=0)ZS.l(28311555,"Timestamping failed: 0x{0}",new object[]{ZS.I(result,5)});
                                            cadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                            lastEntry=xadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        signatureInfo=((dCM)this).c().m(index);
                                        if(!signatureInfo.P())ZS.j(1048579,"The signature is not a XAdES signature");
                                        edl=signatureInfo;
                                        try {
                                            V((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            I((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor,(uM)signatureInfo,timestampType);
                                            xadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCTimestamp) {
                            // A standalone timestamp takes up one index slot, but it cannot be
                            // timestamped; landing on it is reported as a failure.
                            remaining--;
                            if(remaining<0)ZS.sa("Timestamping failed");
                        }
                        if(done) {
                            break;
                        }
                        signatureIndex++;
                    } while(signatureIndex!=last);
                }
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.T(ex,"Timestamping failed");
            }
            if(!done)ZS.sa("Index out of bounds");
        }
        /// <summary>
        /// New-mode timestamping. It uses the same base sequence as SignNew, but it starts with
        /// dCM.g instead of dCM.d and does not add sources or a signature.
        /// </summary>
        private void TimestampNew(int index, int timestampType) {
            if(index<0)ZS.sa("Index out of bounds");
            bool succeeded=false;
            try {
                ((dCM)this).g();
                try {
                    ((dCM)this).j();
                    ((dCM)this).y();
                    if(edc&&edj.get_Count()>0)T();
                    ((dCM)this).B();
                    AddTimestampToSignature(index,timestampType);
                    m(q,false);
                    succeeded=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                ((Wd)this).j();
                F(succeeded);
            }
        }
        /// <summary>
        /// Opened-mode timestamping. It works on the loaded container and marks the session as used
        /// only on success.
        /// </summary>
        private void TimestampOpened(int index, int timestampType) {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            try {
                AddTimestampToSignature(index,timestampType);
                signedInSession=true;
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.Mt(ex);
            }
        }
        /// <summary>
        /// Upgrades the signature at a flat index to the given level. The index is counted as in
        /// AddTimestampToSignature. CAdES entries are upgraded through a processor set up by
        /// SetupProcessor. XAdES entries are upgraded through B with the level converted by dCR.m.
        /// </summary>
        private void UpgradeSignature(int index, int level) {
            if(index>=0?index>=edj.get_Count():true)ZS.sa("Index out of bounds");
            bool done=false;
            try {
                int remaining=index;
                int last=q.ASiCSignatureCount-1;
                int signatureIndex=0;
                if(signatureIndex<=last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature=q.get_ASiCSignatures(signatureIndex);
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature;
                        int lastEntry,entryIndex;
                        dCa signatureInfo;
                        if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                            cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                            lastEntry=cadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        signatureInfo=((dCM)this).c().m(index);
                                        edl=signatureInfo;
                                        try {
                                            SBCMS.TElCMSSignature cmsSignature=cadesSignature[entryIndex].Signature;
                                            // For the listed levels (4 to 8, 11, 12 and 16 to 21),
                                            // the container is validated first when
                                            // signatureInfo.m is non-zero. Exceptions from that
                                            // validation are ignored, so the upgrade goes ahead
                                            // regardless.
                                            if(((uR)signatureInfo).m!=0&&(level==4||level==16||level==5||level==6||level==7||level==8||level==17||level==18||level==19||level==20||level==11||level==12||level==21))try {
                                                q.Validate((SBASiCContainer.TElASiCSignature)cadesSignature);
                                            } catch(System.Exception) {}
                                            SBTSPClient.TElCustomTSPClient tspClient;
                                            // The TSP client is created only when jm() names a
                                            // server. Levels that need a timestamp then receive
                                            // null.
                                            if(!ZS.sf(jm()))tspClient=((uu)this).j(); else tspClient=null;
                                            SBCAdES.TElCAdESSignatureProcessor processor=new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
                                            try {
                                                SetupProcessor(processor,false);
                                                SBTSPClient.TElCustomTSPClient upgradeTspClient;
                                                // When the signature already passes processor.IsT(),
                                                // the first TSP argument of the upgrade calls is
                                                // null. The second argument still receives
                                                // tspClient.
                                                if(processor.IsT())upgradeTspClient=null; else upgradeTspClient=tspClient;
                                                // Levels 3, 10 and 15 all call UpgradeToT. Pairs
                                                // such as 4/16 and 5/17 share an upgrade method.
                                                // Levels 1, 2, 9, 13 and 14 have no upgrade here and
                                                // are reported as unsupported.
                                                switch(level) {
                                                    case 3:
                                                    case 10:
                                                    case 15: processor.UpgradeToT(tspClient); break;
                                                    case 4:
                                                    case 16: processor.UpgradeToC(upgradeTspClient,true); break;
                                                    case 5:
                                                    case 17: processor.UpgradeToXType1(upgradeTspClient,tspClient); break;
                                                    case 6:
                                                    case 18: processor.UpgradeToXType2(upgradeTspClient,tspClient); break;
                                                    case 7:
                                                    case 19: processor.UpgradeToXLType1(upgradeTspClient,tspClient); break;
                                                    case 8:
                                                    case 20: processor.UpgradeToXLType2(upgradeTspClient,tspClient); break;
                                                    case 11: processor.UpgradeToBaselineLT(upgradeTspClient); break;
                                                    case 12: processor.UpgradeToBaselineLTA(upgradeTspClient,tspClient); break;
                                                    case 21: processor.UpgradeToExtendedA(upgradeTspClient,tspClient); break;
                                                    default: ZS.j(1048577,"Unsupported signature level"); break; }
                                                // The validator log, validity and reason from the
                                                // upgrade are copied into signatureInfo. dVZ.j and
                                                // dVZ.g convert the validity and the reason.
                                                signatureInfo.eaf=cmsSignature.LastValidatorLog;
                                                signatureInfo.ead=dVZ.j(cmsSignature.LastValidatorValidity);
                                                signatureInfo.n=dVZ.g(cmsSignature.LastValidatorReason);
                                            } finally {
                                                FinishProcessor(processor);
                                                object temp=processor;
                                                ZS.sh(ref temp);
                                                processor=(SBCAdES.TElCAdESSignatureProcessor)temp;
                                            }
                                            cadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                            lastEntry=xadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        signatureInfo=((dCM)this).c().m(index);
                                        if(!signatureInfo.P())ZS.j(1048579,"The signature is not a XAdES signature");
                                        edl=signatureInfo;
                                        try {
                                            V((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            // For XAdES, Q runs before B and Wd.j runs after it
                                            // even when B fails, in the same pattern as the two
                                            // validation-data methods.
                                            Q();
                                            try {
                                                B((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor,(uM)signatureInfo,dCR.m(level));
                                            } finally {
                                                ((Wd)this).j();
                                            }
                                            xadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCTimestamp) {
                            remaining--;
                            if(remaining<0)ZS.sa("Operation failed");
                        }
                        if(done) {
                            break;
                        }
                        signatureIndex++;
                    } while(signatureIndex!=last);
                }
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.T(ex,"Operation failed");
            }
            if(!done)ZS.sa("Index out of bounds");
        }
        /// <summary>
        /// New-mode upgrade, following the same open, process and save sequence as TimestampNew.
        /// </summary>
        private void UpgradeNew(int index, int level) {
            if(index<0)ZS.sa("Index out of bounds");
            bool succeeded=false;
            try {
                ((dCM)this).g();
                try {
                    ((dCM)this).j();
                    ((dCM)this).y();
                    if(edc&&edj.get_Count()>0)T();
                    ((dCM)this).B();
                    UpgradeSignature(index,level);
                    m(q,false);
                    succeeded=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                ((Wd)this).j();
                F(succeeded);
            }
        }
        /// <summary>
        /// Opened-mode upgrade. It counts against the one-operation-per-session limit only when it
        /// succeeds.
        /// </summary>
        private void UpgradeOpened(int index, int level) {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            try {
                UpgradeSignature(index,level);
                signedInSession=true;
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.Mt(ex);
            }
        }
        /// <summary>
        /// Adds timestamp validation data to a XAdES signature entry at a flat index. If the index
        /// lands on a CAdES entry or a standalone timestamp, "Operation failed" is reported,
        /// because only the XAdES path does any work.
        /// </summary>
        private void AddTimestampValidationDataToSignature(int index) {
            if(index>=0?index>=edj.get_Count():true)ZS.sa("Index out of bounds");
            bool done=false;
            try {
                int remaining=index;
                int last=q.ASiCSignatureCount-1;
                int signatureIndex=0;
                if(signatureIndex<=last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature=q.get_ASiCSignatures(signatureIndex);
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature;
                        int lastEntry,entryIndex;
                        if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                            cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                            lastEntry=cadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    // Every CAdES entry still takes up one slot, so the flat index
                                    // matches the one used by upgrade and timestamping.
                                    if(remaining<0)ZS.sa("Operation failed");
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                            lastEntry=xadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        dCa signatureInfo=((dCM)this).c().m(index);
                                        if(!signatureInfo.P())ZS.j(1048579,"The signature is not a XAdES signature");
                                        edl=signatureInfo;
                                        try {
                                            V((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            Q();
                                            try {
                                                // y receives the XAdES verifier and the
                                                // per-signature info while edl points at that info.
                                                y((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor,(uM)signatureInfo);
                                            } finally {
                                                ((Wd)this).j();
                                            }
                                            xadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCTimestamp) {
                            remaining--;
                            if(remaining<0)ZS.sa("Operation failed");
                        }
                        if(done) {
                            break;
                        }
                        signatureIndex++;
                    } while(signatureIndex!=last);
                }
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.T(ex,"Operation failed");
            }
            if(!done)ZS.sa("Index out of bounds");
        }
        /// <summary>
        /// New-mode wrapper around AddTimestampValidationDataToSignature, using the same base
        /// sequence as the other *New methods.
        /// </summary>
        private void AddTimestampValidationDataNew(int index) {
            if(index<0)ZS.sa("Index out of bounds");
            bool succeeded=false;
            try {
                ((dCM)this).g();
                try {
                    ((dCM)this).j();
                    ((dCM)this).y();
                    if(edc&&edj.get_Count()>0)T();
                    ((dCM)this).B();
                    AddTimestampValidationDataToSignature(index);
                    m(q,false);
                    succeeded=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                ((Wd)this).j();
                F(succeeded);
            }
        }
        /// <summary>
        /// Opened-mode wrapper. The session flag is set only after the data is added.
        /// </summary>
        private void AddTimestampValidationDataOpened(int index) {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            try {
                AddTimestampValidationDataToSignature(index);
                signedInSession=true;
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.Mt(ex);
            }
        }
        /// <summary>
        /// Adds validation-data references to a XAdES signature entry at a flat index through c.
        /// CAdES entries and standalone timestamps at the index are reported as failures.
        /// </summary>
        private void AddValidationDataRefsToSignature(int index) {
            if(index>=0?index>=edj.get_Count():true)ZS.sa("Index out of bounds");
            bool done=false;
            try {
                int remaining=index;
                int last=q.ASiCSignatureCount-1;
                int signatureIndex=0;
                if(signatureIndex<=last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature=q.get_ASiCSignatures(signatureIndex);
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature;
                        int lastEntry,entryIndex;
                        if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                            cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                            lastEntry=cadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0)ZS.sa("Operation failed");
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                            lastEntry=xadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        dCa signatureInfo=((dCM)this).c().m(index);
                                        if(!signatureInfo.P())ZS.j(1048579,"The signature is not a XAdES signature");
                                        edl=signatureInfo;
                                        try {
                                            V((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            Q();
                                            try {
                                                // c receives the signature info directly, unlike y
                                                // and P, which receive it cast to uM.
                                                c((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor,signatureInfo);
                                            } finally {
                                                ((Wd)this).j();
                                            }
                                            xadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCTimestamp) {
                            remaining--;
                            if(remaining<0)ZS.sa("Operation failed");
                        }
                        if(done) {
                            break;
                        }
                        signatureIndex++;
                    } while(signatureIndex!=last);
                }
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.T(ex,"Operation failed");
            }
            if(!done)ZS.sa("Index out of bounds");
        }
        /// <summary>
        /// New-mode wrapper around AddValidationDataRefsToSignature.
        /// </summary>
        private void AddValidationDataRefsNew(int index) {
            if(index<0)ZS.sa("Index out of bounds");
            bool succeeded=false;
            try {
                ((dCM)this).g();
                try {
                    ((dCM)this).j();
                    ((dCM)this).y();
                    if(edc&&edj.get_Count()>0)T();
                    ((dCM)this).B();
                    AddValidationDataRefsToSignature(index);
                    m(q,false);
                    succeeded=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                ((Wd)this).j();
                F(succeeded);
            }
        }
        /// <summary>
        /// Opened-mode wrapper for validation-data references, with the one-operation-per-session
        /// check.
        /// </summary>
        private void AddValidationDataRefsOpened(int index) {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            try {
                AddValidationDataRefsToSignature(index);
                signedInSession=true;
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.Mt(ex);
            }
        }
        /// <summary>
        /// Adds validation-data values to a XAdES signature entry at a flat index through P. The
        /// index is counted and rejected in the same way as for references.
        /// </summary>
        private void AddValidationDataValuesToSignature(int index) {
            if(index>=0?index>=edj.get_Count():true)ZS.sa("Index out of bounds");
            bool done=false;
            try {
                int remaining=index;
                int last=q.ASiCSignatureCount-1;
                int signatureIndex=0;
                if(signatureIndex<=last) {
                    last++;
                    do {
                        SBASiCContainer.TElASiCSignature signature=q.get_ASiCSignatures(signatureIndex);
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature;
                        int lastEntry,entryIndex;
                        if(signature is SBASiCContainer.TElASiCCAdESSignature) {
                            cadesSignature=signature as SBASiCContainer.TElASiCCAdESSignature;
                            lastEntry=cadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0)ZS.sa("Operation failed");
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature=signature as SBASiCContainer.TElASiCXAdESSignature;
                            lastEntry=xadesSignature.SignatureEntryCount-1;
                            entryIndex=0;
                            if(entryIndex<=lastEntry) {
                                lastEntry++;
                                do {
                                    remaining--;
                                    if(remaining<0) {
                                        dCa signatureInfo=((dCM)this).c().m(index);
                                        if(!signatureInfo.P())ZS.j(1048579,"The signature is not a XAdES signature");
                                        edl=signatureInfo;
                                        try {
                                            V((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
                                            Q();
                                            try {
                                                // P runs between Q and Wd.j, and UpdateSignature
                                                // then writes the changes back into the XAdES
                                                // signature.
                                                P((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor,(uM)signatureInfo);
                                            } finally {
                                                ((Wd)this).j();
                                            }
                                            xadesSignature.UpdateSignature();
                                        } finally {
                                            edl=edk;
                                        }
                                        done=true;
                                        break;
                                    }
                                    entryIndex++;
                                } while(entryIndex!=lastEntry);
                            }
                        } else if(signature is SBASiCContainer.TElASiCTimestamp) {
                            remaining--;
                            if(remaining<0)ZS.sa("Operation failed");
                        }
                        if(done) {
                            break;
                        }
                        signatureIndex++;
                    } while(signatureIndex!=last);
                }
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.T(ex,"Operation failed");
            }
            if(!done)ZS.sa("Index out of bounds");
        }
        /// <summary>
        /// New-mode wrapper around AddValidationDataValuesToSignature.
        /// </summary>
        private void AddValidationDataValuesNew(int index) {
            if(index<0)ZS.sa("Index out of bounds");
            bool succeeded=false;
            try {
                ((dCM)this).g();
                try {
                    ((dCM)this).j();
                    ((dCM)this).y();
                    if(edc&&edj.get_Count()>0)T();
                    ((dCM)this).B();
                    AddValidationDataValuesToSignature(index);
                    m(q,false);
                    succeeded=true;
                } catch(Zt) {
                    throw;
                } catch(System.Exception ex) {
                    dyH.Mt(ex);
                }
            } finally {
                ((Wd)this).j();
                F(succeeded);
            }
        }
        /// <summary>
        /// Opened-mode wrapper for validation-data values, with the one-operation-per-session
        /// check.
        /// </summary>
        private void AddValidationDataValuesOpened(int index) {
            if(!fpl)ZS.j(1048579,"The document is not opened");
            if(signedInSession)ZS.j(16777223,"The document has already been signed once during this session");
            try {
                AddValidationDataValuesToSignature(index);
                signedInSession=true;
            } catch(Zt) {
                throw;
            } catch(System.Exception ex) {
                dyH.Mt(ex);
            }
        }
        /// <summary>
        /// Factory for dCB. The static constructor creates the single instance J, which si()
        /// returns. sn reports the created type, and Cq builds a new dCB from the owner and
        /// context.
        /// </summary>
        public class pJ:dCM.pp {
            internal static readonly pJ J;
            public pJ() {}
            public override Type sn() => typeof(dCB);
            static pJ() => J=new pJ();
            public override Object Cq(Object owner, Object context) => new dCB(owner,context);
        }
    }
}
