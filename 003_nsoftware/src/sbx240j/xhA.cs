/*
 * Opens an ASiC container from a file path, a caller stream or a byte array, lists its ZIP
 * entries, and builds one info record in ejg per CAdES signature entry, XAdES signature entry or
 * container timestamp. Px opens in order: xE (xA creates the container, then e loads the input),
 * xH (flattens the directory into archiveEntries), xJ (builds the info records), xu (validates
 * them, only when eiz is set and records exist) and xz (fires the loaded event). After that the
 * caller can revalidate (b and X), delete (R) or extract (S and t), and then i compresses the
 * result through j and closes it through M. A non-null asicContainer means a document is open, and
 * editMode is true from a successful Px until i finishes. A flat index counts signature entries
 * and timestamps in container order, and xJ, xu, X and R all walk the container in that same
 * order, so it matches positions in ejg.
 */
using System;
using System.IO;
using sbg143j;

namespace sbx240j {
    public class xhA : xxW {
        /// <summary>
        /// Null while no document is open. xE and d both throw "already opened" when it is set.
        /// </summary>
        protected SBASiCContainer.TElASiCContainer asicContainer;
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter diskAdapter;
        protected string outputPath;
        protected MemoryStream memoryBuffer;
        /// <summary>
        /// Set only after every step of Px succeeds, and cleared in i's finally. Px refuses to
        /// start while it is set.
        /// </summary>
        protected bool editMode;
        /// <summary>
        /// The constructor sets it to false, and i passes it to j as the container's UpdateMode.
        /// </summary>
        protected bool updateMode;
        protected bool extendedForm;
        /// <summary>
        /// True except while S or t is extracting. While it is true, p lets every entry through
        /// unchanged and h does nothing.
        /// </summary>
        protected bool ignoreExtraction;
        /// <summary>
        /// Set by p for the current entry when it was given a fresh MemoryStream. h reads it to
        /// decide whether to copy that entry's bytes into egj.
        /// </summary>
        protected bool extractToMemory;
        /// <summary>
        /// Exposed as the "UseUTF8Filenames" setting through mJ and E. xA copies it into each new
        /// container.
        /// </summary>
        protected bool useUTF8Filenames;
        protected bool overwrite;
        /// <summary>
        /// Flat, depth-first list of every archive entry, rebuilt by xH through the recursive h and
        /// cleared again by M and ResetState.
        /// </summary>
        protected xkW archiveEntries;
        /// <summary>
        /// Holds the MemoryStream that e builds when the input came from the egg byte array. M and
        /// ResetState release it.
        /// </summary>
        protected Stream inputStream;

        /// <summary>
        /// Puts the component back to its defaults. The constructor calls it and Fu calls it after
        /// the base reset, so every field it touches must already exist; archiveEntries in
        /// particular must be non-null, because Clear is called on it unconditionally.
        /// </summary>
        private void ResetState() {
            if (this.asicContainer != null) {
                object obj = this.asicContainer;
                Lf.W(ref obj);
                this.asicContainer = (SBASiCContainer.TElASiCContainer)obj;
            }
            archiveEntries.Clear();
            if (memoryBuffer != null) {
                object obj = memoryBuffer;
                Lf.W(ref obj);
                memoryBuffer = (MemoryStream)obj;
            }
            // A new empty buffer replaces the old one every time, whether or not one existed
            // before.
            memoryBuffer = new MemoryStream();
            if (inputStream != null) {
                object obj = inputStream;
                Lf.W(ref obj);
                inputStream = (Stream)obj;
                inputStream = null;
            }
            outputPath = "";
            extendedForm = false;
            editMode = false;
            // Extraction callbacks stay passive by default. Only S and t switch them on,
            // temporarily.
            ignoreExtraction = true;
            extractToMemory = false;
            useUTF8Filenames = true;
            overwrite = false;
        }

        /// <summary>
        /// Builds a container with no owner and carries over the UTF-8 filename setting. The method
        /// is virtual, so a derived class can supply a differently configured container.
        /// </summary>
        protected virtual SBASiCContainer.TElASiCContainer xA() {
            xhA self = this;
            SBASiCContainer.TElASiCContainer container = new SBASiCContainer.TElASiCContainer(null);
            container.UseUTF8Filenames = useUTF8Filenames;
            self.n();
            return container;
        }

        /// <summary>
        /// Empty hook. M calls it after the container has been closed and before the container is
        /// released.
        /// </summary>
        protected virtual void xB() {
        }

        /// <summary>
        /// Checks the input and output settings, then opens the container. The return value is the
        /// MemoryStream built from egg when the input came from that array, and null otherwise; xE
        /// and d keep it in inputStream. The checks fail when no input is given, when both an input
        /// path and an input stream are set, when the input file is missing, when both an output
        /// path and an output stream are set, or when the output file exists and overwrite is off.
        /// </summary>
        protected Stream e(SBASiCContainer.TElASiCContainer container) {
            if (Lf.j(ege) && ((egf == null) && ((egg == null) || (egg.Length == 0)))) Lf.G(0x100002, "Neither input filename nor an input stream have been provided");
            if (!SBStrUtils.__Global.StringIsEmpty(ege) && (egf != null)) Lf.G(0x100002, "Either input filename or input stream should be specified, but not both");
            if (!SBStrUtils.__Global.StringIsEmpty(ege) && !File.Exists(ege)) Lf.G(0x1000005, "The input file does not exist");
            if (!SBStrUtils.__Global.StringIsEmpty(egh) && (egi != null)) Lf.G(0x100002, "Either output filename or output stream should be specified, but not both");
            // With overwrite on, an existing output file is passed to Lf.jO, unless the output
            // path equals the input path; in that case j later saves the container in place with
            // Compress().
            if (!SBStrUtils.__Global.StringIsEmpty(egh) && File.Exists(egh)) {
                if (!overwrite) Lf.G(0x1000006, "The output file with this name already exists"); else if (!SBStrUtils.__Global.StringEquals(ege, egh)) Lf.jO(egh);
            }
            egj = Lf.i(egj, 0);
            Stream buffer = null;
            try {
                // Input sources are tried in order: the path ege, then a non-empty egg array, then
                // the stream egf. When the path is used, Open's second argument is true only if
                // the output path differs from the input path.
                if (SBStrUtils.__Global.StringIsEmpty(ege)) {
                    if ((egg != null) && (egg.Length > 0)) {
                        // The bytes are copied into a new stream and rewound, so Open reads from
                        // the start. For example, a 500-byte egg gives a stream of length 500 at
                        // position 0.
                        buffer = new MemoryStream();
                        buffer.Write(egg, 0, egg.Length);
                        buffer.Position = 0L;
                        container.Open(buffer);
                    } else container.Open(egf);
                } else container.Open(ege, !SBStrUtils.__Global.StringEquals(ege, egh));
            } catch (Exception ex) {
                rI.W(ex, "Failed to load the ASiC container");
            }
            return buffer;
        }

        /// <summary>
        /// Writes the container to one of three targets. With an output path, it compresses in
        /// place when that path equals the input path and to the new path otherwise. With no path
        /// it writes to the caller's stream egi, or, when that is also null, to a temporary
        /// MemoryStream whose bytes end up in egj through rI.Y.
        /// </summary>
        protected void j(SBASiCContainer.TElASiCContainer container, bool useUpdateMode) {
            try {
                // UpdateMode must be assigned before any Compress call, because every branch below
                // compresses with whatever mode is set here.
                container.UpdateMode = useUpdateMode;
                if (SBStrUtils.__Global.StringIsEmpty(egh)) {
                    if (egi == null) {
                        MemoryStream output = new MemoryStream();
                        try {
                            container.Compress((Stream)output);
                            egj = rI.Y(output);
                        } finally {
                            object obj = output;
                            Lf.W(ref obj);
                            output = (MemoryStream)obj;
                        }
                    } else {
                        container.Compress(egi);
                    }
                } else if (SBStrUtils.__Global.StringEquals(ege, egh)) container.Compress(); else container.Compress(egh);
            } catch (Exception ex) {
                rI.W(ex, "Failed to compress the ASiC container");
            }
        }

        /// <summary>
        /// Opens an existing document for reading. It throws if one is already open, and otherwise
        /// creates the container and loads the configured input into it.
        /// </summary>
        protected void xE() {
            xhA self = this;
            if (this.asicContainer != null) Lf.G(0x100003, "The document is already opened");
            this.asicContainer = this.xA();
            inputStream = self.e(this.asicContainer);
        }

        /// <summary>
        /// Prepares a container for signing. With no input at all it creates a new container, in
        /// extended form when extendedForm is set and in simple form otherwise. With an input it
        /// loads that container. In both cases a simple-form container combined with multipleInputs
        /// raises "ASiC-S can only be used with a single input document".
        /// </summary>
        protected void d(bool multipleInputs) {
            xhA self = this;
            if (this.asicContainer != null) Lf.G(0x100003, "The document is already opened");
            this.asicContainer = this.xA();
            if (SBStrUtils.__Global.StringIsEmpty(ege) && ((egf == null) && ((egg == null) || (egg.Length == 0)))) {
                this.asicContainer.CreateContainer();
                if (extendedForm) this.asicContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended; else {
                    this.asicContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
                    if (multipleInputs) Lf.G(0x100002, "ASiC-S can only be used with a single input document");
                }
            } else {
                inputStream = self.e(this.asicContainer);
                if ((this.asicContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple) && multipleInputs) Lf.G(0x100002, "ASiC-S can only be used with a single input document");
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk: each entry is added before its children. For example, a
        /// root holding folder A (with file x) followed by file b yields A, x, b. The do-while runs
        /// indices 0 to EntriesCount-1 and is skipped entirely for an empty directory.
        /// </summary>
        protected void h(SBArcZip.TElZipArchiveDirectoryEntry directory) {
            xhA self = this;
            int last = directory.EntriesCount - 1;
            int index = 0;
            if (index <= last) {
                last++;
                do {
                    xkr item = new xkr();
                    try {
                        item.C(directory[index]);
                        item.m = 1;
                        archiveEntries.Add(item);
                    } finally {
                        object obj = item;
                        Lf.W(ref obj);
                        item = (xkr)obj;
                    }
                    // A directory entry recurses into itself, so nested files join the same flat
                    // list right after their folder.
                    if (directory[index].IsDirectory) self.h(directory[index]);
                    index++;
                } while (index != last);
            }
        }

        /// <summary>
        /// Rebuilds the flat entry list from the root. The Clear is needed because h only appends.
        /// </summary>
        protected void xH() {
            xhA self = this;
            archiveEntries.Clear();
            self.h(this.asicContainer.Directory);
        }

        /// <summary>
        /// Rebuilds every info record and the shared lists from the open container. It walks the
        /// signatures in container order, creates one record per signature entry or timestamp, and
        /// keeps the flat signatureIndex in step with each record's position in ejg.
        /// </summary>
        protected void xJ() {
            xhA self = this;
            yw();
            eha.Clear();
            ehd.Clear();
            ehg.Clear();
            ejg.Clear();
            // Pointing ejk back at ejj means results from later validator callbacks are not
            // written into a record left over from an earlier open.
            ejk = ejj;
            ejl.Clear();
            string signedEntryName;
            // The name of the signed entry is passed to each record only for a simple-form
            // container that actually has a signed entry, and is empty otherwise.
            if ((this.asicContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple) && (this.asicContainer.ASiCSSignedEntry() != null)) signedEntryName = this.asicContainer.ASiCSSignedEntry().FileName; else signedEntryName = "";
            SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
            SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage(null);
            SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
            try {
                // The flat counter is shared across all signatures. For example, a CAdES signature
                // with two entries followed by a timestamp gives indexes 0, 1 and 2.
                int signatureIndex = 0;
                int lastSignature = this.asicContainer.ASiCSignatureCount - 1;
                int sigIdx = 0;
                if (sigIdx <= lastSignature) {
                    lastSignature++;
                    do {
                        SBASiCContainer.TElASiCSignature signature = this.asicContainer.get_ASiCSignatures(sigIdx);
                        xhh info = null;
                        if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                            SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                            int lastEntry = cadesSignature.SignatureEntryCount - 1;
                            int entryIdx = 0;
                            if (entryIdx <= lastEntry) {
                                lastEntry++;
                                do {
                                    SBASiCContainer.TElASiCCAdESSignatureEntry entry = cadesSignature[entryIdx];
                                    info = new xhh();
                                    ejg.W(info);
                                    ((uf)info).P = this;
                                    info.j(cadesSignature, entry, signedEntryName);
                                    SBX509.TElX509Certificate signingCert = entry.Signature.FindSigningCertificate();
                                    // When the CMS signature cannot locate its own signing
                                    // certificate, the lookup falls back to f using the signer
                                    // identifier.
                                    if (signingCert == null) signingCert = self.f(entry.Signature.Signer);
                                    self.W((uf)info, signingCert);
                                    int lastTs = entry.Signature.TimestampCount - 1;
                                    int tsIdx = 0;
                                    if (tsIdx <= lastTs) {
                                        lastTs++;
                                        do {
                                            self.K(signatureIndex, entry.Signature.get_Timestamps(tsIdx).Info, 12);
                                            tsIdx++;
                                        } while (tsIdx != lastTs);
                                    }
                                    lastTs = entry.Signature.ContentTimestampCount - 1;
                                    tsIdx = 0;
                                    if (tsIdx <= lastTs) {
                                        lastTs++;
                                        do {
                                            self.K(signatureIndex, entry.Signature.get_ContentTimestamps(tsIdx).Info, 5);
                                            tsIdx++;
                                        } while (tsIdx != lastTs);
                                    }
                                    lastTs = entry.Signature.ValidationTimestampCount - 1;
                                    tsIdx = 0;
                                    if (tsIdx <= lastTs) {
                                        lastTs++;
                                        do {
                                            // Validation timestamps have no fixed type code; their
                                            // code is derived from each timestamp's own
                                            // TimestampType through xxx.yL.
                                            self.K(signatureIndex, entry.Signature.get_ValidationTimestamps(tsIdx).Info, xxx.yL(entry.Signature.get_ValidationTimestamps(tsIdx).TimestampType));
                                            tsIdx++;
                                        } while (tsIdx != lastTs);
                                    }
                                    // ejx records whether the entry has any signature, content or
                                    // validation timestamp.
                                    info.ejx = (entry.Signature.TimestampCount > 0) || (entry.Signature.ContentTimestampCount > 0) || (entry.Signature.ValidationTimestampCount > 0);
                                    signatureIndex++;
                                    entryIdx++;
                                } while (entryIdx != lastEntry);
                            }
                        } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                            int lastEntry = xadesSignature.SignatureEntryCount - 1;
                            int entryIdx = 0;
                            if (entryIdx <= lastEntry) {
                                lastEntry++;
                                do {
                                    info = new xhh();
                                    ejg.W(info);
                                    ((uf)info).P = this;
                                    if (xadesSignature[entryIdx].Verifier != null) self.S(xadesSignature[entryIdx].Verifier, info);
                                    SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIdx].XAdESProcessor;
                                    if (xadesVerifier != null) {
                                        self.M(xadesVerifier);
                                        self.i(xadesVerifier, info);
                                        self.U(signatureIndex, xadesVerifier);
                                    }
                                    info.h(xadesSignature, xadesSignature[entryIdx], signedEntryName);
                                    SBX509.TElX509Certificate signingCert = xadesSignature[entryIdx].SigningCertificate;
                                    self.W((uf)info, signingCert);
                                    signatureIndex++;
                                    entryIdx++;
                                } while (entryIdx != lastEntry);
                            }
                        } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                            SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                            info = new xhh();
                            ejg.W(info);
                            ((uf)info).P = this;
                            info.Fm(timestamp, signedEntryName);
                            SBX509.TElX509Certificate signingCert = timestamp.TSPInfo.GetSignerCertificate();
                            self.W((uf)info, signingCert);
                            signatureIndex++;
                        }
                        // The three storages are reused for every signature and cleared first, so
                        // certificates, CRLs and OCSP responses from one signature do not carry
                        // into the next.
                        certStorage.Clear();
                        crlStorage.Clear();
                        ocspStorage.Clear();
                        signature.ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);
                        // info holds only the last record created for this signature. For a CAdES
                        // signature with three entries, only the third record receives ekg, ekh
                        // and eki. A signature with no entries, or of another type, still has its
                        // elements processed, but the results are discarded.
                        if (info != null) {
                            info.ekg = self.C((SBCustomCertStorage.TElCustomCertStorage)certStorage);
                            info.ekh = self.xD(crlStorage);
                            info.eki = self.xo(ocspStorage);
                        } else {
                            self.C((SBCustomCertStorage.TElCustomCertStorage)certStorage);
                            self.xD(crlStorage);
                            self.xo(ocspStorage);
                        }
                        sigIdx++;
                    } while (sigIdx != lastSignature);
                }
            } finally {
                object obj = certStorage;
                Lf.W(ref obj);
                certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
                obj = crlStorage;
                Lf.W(ref obj);
                crlStorage = (SBCRLStorage.TElMemoryCRLStorage)obj;
                obj = ocspStorage;
                Lf.W(ref obj);
                ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)obj;
            }
            // eiy is cleared because the freshly built records have not been validated yet. xu
            // sets it again.
            eiy = false;
        }

        /// <summary>
        /// Validates every record in the same order xJ created them. eiy starts as true and is
        /// cleared if any record ends with a nonzero w_.
        /// </summary>
        protected void xu() {
            xhA self = this;
            eiy = true;
            try {
                int entryIndex = 0;
                int lastSignature = this.asicContainer.ASiCSignatureCount - 1;
                int sigIdx = 0;
                if (sigIdx <= lastSignature) {
                    lastSignature++;
                    do {
                        SBASiCContainer.TElASiCSignature signature = this.asicContainer.get_ASiCSignatures(sigIdx);
                        if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                            SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                            try {
                                // An exception from container-level validation is swallowed, so
                                // the per-entry step still runs and records whatever result is
                                // available.
                                this.asicContainer.Validate(cadesSignature);
                            } catch (Exception) {
                            }
                            int lastEntry = cadesSignature.SignatureEntryCount - 1;
                            int entryIdx = 0;
                            if (entryIdx <= lastEntry) {
                                lastEntry++;
                                do {
                                    // The record is looked up by the flat counter, which works
                                    // only because xJ added records in exactly this order.
                                    xhh info = ((xhn)ejg).S(entryIndex);
                                    self.S(entryIndex, info, cadesSignature[entryIdx]);
                                    entryIndex++;
                                    entryIdx++;
                                } while (entryIdx != lastEntry);
                            }
                        } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                            SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                            try {
                                this.asicContainer.Validate(xadesSignature);
                            } catch (Exception) {
                            }
                            int lastEntry = xadesSignature.SignatureEntryCount - 1;
                            int entryIdx = 0;
                            if (entryIdx <= lastEntry) {
                                lastEntry++;
                                do {
                                    xhh info = ((xhn)ejg).S(entryIndex);
                                    self.G(entryIndex, info, xadesSignature[entryIdx]);
                                    entryIndex++;
                                    entryIdx++;
                                } while (entryIdx != lastEntry);
                            }
                        } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                            xhh info = ((xhn)ejg).S(entryIndex);
                            SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                            self.e(entryIndex, info, timestamp);
                            entryIndex++;
                        }
                        sigIdx++;
                    } while (sigIdx != lastSignature);
                }
            } finally {
                // ejk is restored even when validation throws, so later validator callbacks do not
                // write into the last record processed.
                ejk = ejj;
            }
            if (0 <= ejg.get_Count() - 1) {
                int lastInfo = ejg.get_Count() - 1;
                int infoIdx = 0;
                if (infoIdx <= lastInfo) {
                    lastInfo++;
                    do {
                        if (ejg.e(infoIdx).w_ != 0) eiy = false;
                        infoIdx++;
                    } while (infoIdx != lastInfo);
                }
            }
        }

        /// <summary>
        /// Revalidates the single record at the given flat index. It repeats the walk used by xu
        /// but validates only the signature that owns that index. For example, with a two-entry
        /// CAdES signature followed by a one-entry XAdES signature, index 2 matches the XAdES
        /// signature's entry 0.
        /// </summary>
        protected void X(int index) {
            xhA self = this;
            if ((index < 0) || (index >= ejg.get_Count())) Lf.K(index, "Index out of bounds");
            bool found = false;
            int entryIndex = 0;
            int lastSignature = this.asicContainer.ASiCSignatureCount - 1;
            int sigIdx = 0;
            if (sigIdx <= lastSignature) {
                lastSignature++;
                do {
                    SBASiCContainer.TElASiCSignature signature = this.asicContainer.get_ASiCSignatures(sigIdx);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                        int lastEntry = cadesSignature.SignatureEntryCount - 1;
                        int entryIdx = 0;
                        if (entryIdx <= lastEntry) {
                            lastEntry++;
                            do {
                                if (entryIndex == index) {
                                    found = true;
                                    try {
                                        this.asicContainer.Validate(cadesSignature);
                                    } catch (Exception) {
                                    }
                                    xhh info = ((xhn)ejg).S(entryIndex);
                                    self.S(entryIndex, info, cadesSignature[entryIdx]);
                                    // This break leaves only the entry loop. The found check at
                                    // the end of the outer loop then returns.
                                    break;
                                }
                                entryIndex++;
                                entryIdx++;
                            } while (entryIdx != lastEntry);
                        }
                    } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                        int lastEntry = xadesSignature.SignatureEntryCount - 1;
                        int entryIdx = 0;
                        if (entryIdx <= lastEntry) {
                            lastEntry++;
                            do {
                                if (entryIndex == index) {
                                    found = true;
                                    try {
                                        this.asicContainer.Validate(xadesSignature);
                                    } catch (Exception) {
                                    }
                                    xhh info = ((xhn)ejg).S(entryIndex);
                                    self.G(entryIndex, info, xadesSignature[entryIdx]);
                                    break;
                                }
                                entryIndex++;
                                entryIdx++;
                            } while (entryIdx != lastEntry);
                        }
                    } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                        if (entryIndex == index) {
                            xhh info = ((xhn)ejg).S(entryIndex);
                            SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                            self.e(entryIndex, info, timestamp);
                            // A timestamp is not nested in an entry loop, so this break leaves the
                            // signature loop directly.
                            break;
                        }
                        entryIndex++;
                    }
                    if (found) return;
                    sigIdx++;
                } while (sigIdx != lastSignature);
            }
        }

        /// <summary>
        /// Closes the open document. It releases the byte-array input stream (this happens only
        /// when no input path was used), clears the entry list, closes the container, runs the xB
        /// hook and then releases the container.
        /// </summary>
        protected void M(bool saveChanges) {
            object obj;
            if (SBStrUtils.__Global.StringIsEmpty(ege) && (inputStream != null)) {
                obj = inputStream;
                Lf.W(ref obj);
                inputStream = (Stream)obj;
                inputStream = null;
            }
            archiveEntries.Clear();
            this.asicContainer.Close();
            xB();
            obj = this.asicContainer;
            Lf.W(ref obj);
            this.asicContainer = (SBASiCContainer.TElASiCContainer)obj;
        }

        protected void xs() {
            xhA self = this;
            self.h();
        }

        /// <summary>
        /// Forwards the loaded notification to egc as an xhq when egc is set. A handler can set the
        /// single flag in cancel.
        /// </summary>
        protected virtual void j(bool[] cancel) {
            if (egc != null) (egc as xhq).FireContainerLoaded(cancel);
        }

        /// <summary>
        /// Fires ContainerLoaded with cancel initially false and reads the flag back afterwards. If
        /// the handler set it, Px fails with "Cancelled by the user" and the container is closed
        /// through M.
        /// </summary>
        protected void xz() {
            mk("ContainerLoaded", "");
            bool cancel = false;
            bool[] cancelRef = Lf.jx(cancel);
            j(cancelRef);
            cancel = Lf.jK(cancelRef);
            if (cancel) Lf.G(0x100006, "Cancelled by the user");
        }

        /// <summary>
        /// Passes the flag and path as arrays so the FileExtractionStart handler can change whether
        /// the entry is extracted and where it goes.
        /// </summary>
        protected virtual void c(string fileName, long fileSize, string modified, bool[] extract, string[] extractionPath) {
            if (egc != null) (egc as xhq).FireFileExtractionStart(fileName, fileSize, modified, extract, extractionPath);
        }

        /// <summary>
        /// Called when a certificate validator has been prepared. It hands the validator to h and
        /// eij.p before validation starts.
        /// </summary>
        protected virtual void Fg(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
            xhA self = this;
            self.h(validator);
            eij.p(validator);
        }

        /// <summary>
        /// Records the chain result into the record currently held in ejk, which S, G and e point
        /// at their record before validating. It then passes the validator to eij.Y.
        /// </summary>
        protected virtual void E(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
            ejk.q(validator, validity, reason);
            eij.Y(validator);
        }

        /// <summary>
        /// o and d adapt the CAdES processor's validator events to the virtual Fg and E. S
        /// subscribes them before calling processor.Validate.
        /// </summary>
        protected void o(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) => Fg(validator, certificate);

        protected void d(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) => E(validator, certificate, validity, reason);

        /// <summary>
        /// Per-entry extraction decision. While ignoreExtraction is true the entry is always
        /// extracted with its existing settings. Otherwise the handler is asked first. If it keeps
        /// the entry, the entry goes to the returned path when one is non-empty, else to the caller
        /// stream egi, else to a new MemoryStream. If it declines, extract becomes false and the
        /// entry is skipped.
        /// </summary>
        protected void p(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract) {
            extract = true;
            if (ignoreExtraction) return;
            // Reset for each entry, so a previous in-memory entry does not make h copy bytes for
            // this one.
            extractToMemory = false;
            string[] pathRef = Lf.jE(entry.ExtractionPath);
            bool[] extractRef = Lf.jx(true);
            c(entry.FileName, (long)entry.FileSize, Lf.q(entry.FileDateModified), extractRef, pathRef);
            string path = Lf.jq(pathRef);
            if (Lf.jK(extractRef)) {
                if (!SBStrUtils.__Global.StringIsEmpty(path)) entry.ExtractionPath = path; else if (egi != null) entry.ExtractionStream = egi; else {
                    Stream target = new MemoryStream();
                    entry.ExtractionStream = target;
                    extractToMemory = true;
                }
            } else extract = false;
        }

        /// <summary>
        /// Runs after an entry has been extracted. For an in-memory entry it copies the whole
        /// stream into egj: a 1,024-byte entry gives a 1,024-element egj, read from position 0.
        /// Every in-memory entry replaces egj, so after t extracts several files, egj holds only
        /// the last one.
        /// </summary>
        protected void h(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
            egj = Lf.i(egj, 0);
            if (!ignoreExtraction && (entry.ExtractionStream != null)) {
                Stream stream = null;
                try {
                    stream = entry.ExtractionStream;
                    if (extractToMemory) {
                        egj = Lf.i(egj, (int)(stream.Length));
                        stream.Position = 0L;
                        stream.Read(egj, 0, (egj != null) ? egj.Length : 0);
                    }
                } finally {
                    // The caller's output stream egi is kept open for the next entry.
                    if (stream != egi) {
                        object obj = stream;
                        Lf.W(ref obj);
                        stream = (Stream)obj;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the whole signature that contains the given flat index. For example, with a
        /// CAdES signature whose three entries sit at 0 to 2, index 1 gives firstIndex 0 and
        /// entryCount 3, so records 0, 1 and 2 are all removed.
        /// </summary>
        protected void R(int index) {
            if ((index < 0) || (index >= ejg.get_Count())) Lf.K(index, "Index out of bounds");
            int firstIndex = 0;
            int entryCount = 0;
            SBASiCContainer.TElASiCSignature signature = null;
            bool found = false;
            int counter = 0;
            int last = this.asicContainer.ASiCSignatureCount - 1;
            int position = 0;
            if (position <= last) {
                last++;
                do {
                    signature = this.asicContainer.get_ASiCSignatures(position);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                        int lastEntry = cadesSignature.SignatureEntryCount - 1;
                        int entryIdx = 0;
                        if (entryIdx <= lastEntry) {
                            lastEntry++;
                            do {
                                // firstIndex records the flat index of the owning signature's
                                // first entry, because the records are removed starting there.
                                if (entryIdx == 0) firstIndex = counter;
                                if (counter == index) {
                                    found = true;
                                    entryCount = cadesSignature.SignatureEntryCount;
                                    break;
                                }
                                counter++;
                                entryIdx++;
                            } while (entryIdx != lastEntry);
                        }
                    } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                        int lastEntry = xadesSignature.SignatureEntryCount - 1;
                        int entryIdx = 0;
                        if (entryIdx <= lastEntry) {
                            lastEntry++;
                            do {
                                if (entryIdx == 0) firstIndex = counter;
                                if (counter == index) {
                                    found = true;
                                    entryCount = xadesSignature.SignatureEntryCount;
                                    break;
                                }
                                counter++;
                                entryIdx++;
                            } while (entryIdx != lastEntry);
                        }
                    }
                    else if (signature is SBASiCContainer.TElASiCTimestamp) {
                        firstIndex = counter;
                        if (counter == index) {
                            found = true;
                            entryCount = 1;
                            break;
                        }
                        counter++;
                    }
                    // The inner breaks leave only the entry loop; this check stops the outer loop
                    // once the match is found.
                    if (found) {
                        break;
                    }
                    position++;
                } while (position != last);
            }
            // If the walk does not reach the index, the container and ejg disagree, and the method
            // reports "Inconsistent state" instead of deleting anything.
            if (found) {
                if (signature.Manifest != null) this.asicContainer.DeleteManifest(signature.Manifest, false);
                // The identifier is read before any removal, because RemoveAt shifts every later
                // record down.
                string signatureId = ejg.e(index).gT();
                this.asicContainer.DeleteSignature(signature);
                last = entryCount - 1;
                position = 0;
                if (position <= last) {
                    last++;
                    do {
                        // Removing at the same position entryCount times deletes a contiguous
                        // block, because each removal shifts the next record into that slot.
                        ejg.RemoveAt(firstIndex);
                        position++;
                    } while (position != last);
                }
                position = 0;
                // The position advances only when nothing is removed. An item is removed when its
                // identifier equals the signature's identifier or starts with that identifier
                // followed by the separator from uC.b().
                while (position < ejl.get_Count()) {
                    string itemId = ejl.Fv(position).UC();
                    if (SBStrUtils.__Global.StringEquals(itemId, signatureId) || SBStrUtils.__Global.StringStartsWith(itemId, signatureId + new string(uC.b(), 1))) ejl.RemoveAt(position); else position++;
                }
            } else Lf.G(0x100003, "Inconsistent state");
        }

        protected override uM FJ() => new xhn();

        /// <summary>
        /// Folder that S and t pass to Extract as the destination.
        /// </summary>
        public string Pg() => outputPath;

        public void a(string path) => outputPath = path;

        public bool Pm() => extendedForm;

        /// <summary>
        /// Read by d only when it creates a new container, where it chooses between the extended
        /// and the simple form.
        /// </summary>
        public void G(bool extended) => extendedForm = extended;

        public xkW PF() => archiveEntries;

        public xhn Py() => (xhn)eji;

        /// <summary>
        /// Validates one CAdES entry into its record. It first sets ejk so that the chain callbacks
        /// E writes into this record. It then fills in signature details, applies the handler's
        /// choices from g, checks the signature and optionally the chain, and finally checks every
        /// timestamp.
        /// </summary>
        protected void S(int index, xhh info, SBASiCContainer.TElASiCCAdESSignatureEntry entry) {
            xhA self = this;
            ejk = info;
            info.gn();
            self.n();
            SBCMS.TElCMSSignature cms = entry.Signature;
            SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cms);
            try {
                processor.TrustedCertificates = egv;
                SBX509.TElX509Certificate signer = self.f(cms.Signer);
                if (signer != null) self.W((uf)info, signer);
                info.E = xxx.yA(cms.DigestAlgorithm);
                info.R = SBStrUtils.__Global.OIDToStr(cms.ContentType);
                info.ejx = cms.TimestampCount > 0;
                info.ejw = cms.SigningTime;
                ((uf)info).m = Lf.C();
                int last, idx;
                if (cms.SignaturePolicy.Included) {
                    info.ekb = SBStrUtils.__Global.OIDToStr(cms.SignaturePolicy.PolicyIdentifier);
                    ((uf)info).y = cms.SignaturePolicy.PolicyHash.HashValue;
                    info.s = xxx.yA(cms.SignaturePolicy.PolicyHash.HashAlgorithm);
                    last = cms.SignaturePolicy.QualifierCount - 1;
                    idx = 0;
                    if (idx <= last) {
                        last++;
                        do {
                            // Only qualifier type 0 (the URI) and type 1 (the notice numbers,
                            // organization and explicit text) are recorded; other qualifier types
                            // are ignored. eke is sized with Lf.U to the notice count before the
                            // numbers are copied.
                            if ((int)cms.SignaturePolicy[idx].QualifierType == 0) info.ekc = cms.SignaturePolicy[idx].URI; else if ((int)cms.SignaturePolicy[idx].QualifierType == 1) {
                                info.eke = Lf.U(info.eke, cms.SignaturePolicy[idx].NoticeNumberCount);
                                int lastNotice = cms.SignaturePolicy[idx].NoticeNumberCount - 1;
                                int noticeIdx = 0;
                                if (noticeIdx <= lastNotice) {
                                    lastNotice++;
                                    do {
                                        info.eke[noticeIdx] = cms.SignaturePolicy[idx][noticeIdx];
                                        noticeIdx++;
                                    } while (noticeIdx != lastNotice);
                                }
                                info.ekf = cms.SignaturePolicy[idx].Organization;
                                info.ekd = cms.SignaturePolicy[idx].ExplicitText;
                            }
                            idx++;
                        } while (idx != last);
                    }
                }
                // The first true test wins, so the order decides the reported form. For example, a
                // signature that passes both IsBaselineT and IsBES gets 3, not 6. If no test
                // passes, ewg is 0.
                if (processor.IsBaselineLTA(false)) info.ewg = 5; else if (processor.IsExtendedA(false)) info.ewg = 28; else if (processor.IsBaselineLT(false)) info.ewg = 4; else if (processor.IsExtendedXLType2(false)) info.ewg = 27; else if (processor.IsExtendedXLType1(false)) info.ewg = 26; else if (processor.IsXLType2(false)) info.ewg = 15; else if (processor.IsXLType1(false)) info.ewg = 14; else if (processor.IsExtendedXType2(false)) info.ewg = 23; else if (processor.IsExtendedXType1(false)) info.ewg = 22; else if (processor.IsXType2(false)) info.ewg = 12; else if (processor.IsXType1(false)) info.ewg = 11; else if (processor.IsExtendedC(false)) info.ewg = 20; else if (processor.IsC(false)) info.ewg = 9; else if (processor.IsBaselineT()) info.ewg = 3; else if (processor.IsExtendedT()) info.ewg = 19; else if (processor.IsT()) info.ewg = 8; else if (processor.IsExtendedEPES()) info.ewg = 18; else if (processor.IsEPES()) info.ewg = 7; else if (processor.IsBaselineB()) info.ewg = 2; else if (processor.IsExtendedBES()) info.ewg = 17; else if (processor.IsBES()) info.ewg = 6; else info.ewg = 0;
                bool[] validateSignatureRef = Lf.jx(true);
                bool[] validateChainRef = Lf.jx(true);
                // The g handler can switch off signature or chain validation for this entry. Both
                // start as true, and it is told whether a signer certificate was found.
                g(index, info.gT(), info.gs(), info.gR(), info.gy(), signer != null, validateSignatureRef, validateChainRef);
                bool validateSignature = Lf.jK(validateSignatureRef);
                bool validateChain = Lf.jK(validateChainRef);
                bool[] cancelRef;
                if ((signer != null) && validateSignature) {
                    self.U(0, egd + ".BeforeSignatureValidate.CMSSignature", cms);
                    self.U(0, egd + ".BeforeSignatureValidate.SignatureProcessor", processor);
                    SBPKICommon.TSBCMSSignatureValidity validity = cms.Validate();
                    info.ejt = xhM.o(validity);
                    cancelRef = Lf.jx(false);
                    y(index, info.gT(), info.gs(), info.gR(), info.gy(), info.ejt, cancelRef);
                    if (Lf.jK(cancelRef)) uC.o();
                    // Revocation checking is on unless v_ is 0. The validation moment is applied
                    // only when eif is not an empty date, so otherwise the processor keeps its own
                    // default.
                    if (validateChain) {
                        processor.ForceCompleteChainValidation = ehm;
                        processor.IgnoreChainValidationErrors = ehn;
                        processor.PerformRevocationCheck = !(self.v_ == 0);
                        processor.OfflineMode = self.gB();
                        processor.GracePeriod = ehj;
                        if (!SBDateUtils.__Global.IsEmptyDateTime(eif)) processor.ValidationMoment = eif;
                        self.n();
                        xxk.e(eha, egx, false);
                        xxk.h(ehd, egy, false);
                        xxk.X(ehg, egz, false);
                        processor.TrustedCertificates = egv;
                        processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(o);
                        processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(d);
                        self.U(0, egd + ".BeforeChainValidate.CMSSignature", cms);
                        self.U(0, egd + ".BeforeChainValidate.SignatureProcessor", processor);
                        processor.Validate();
                        string signerName;
                        if (signer != null) signerName = signer.SubjectRDN.SaveToDNString(); else signerName = "";
                        cancelRef = Lf.jx(false);
                        x(index, info.gT(), signerName, ((uf)info).G, info.gp(), cancelRef);
                        if (Lf.jK(cancelRef)) uC.o();
                    }
                } else if (signer == null && validateSignature) {
                    info.ejt = 3;
                    cancelRef = Lf.jx(false);
                    y(index, info.gT(), info.gs(), info.gR(), info.gy(), info.ejt, cancelRef);
                    if (Lf.jK(cancelRef)) uC.o();
                }
                // The three timestamp lists are checked whatever the handler chose above. Their
                // type codes are 12, 5 and 0.
                last = cms.TimestampCount - 1;
                idx = 0;
                if (idx <= last) {
                    last++;
                    do {
                        self.ValidateTimestamp(cms.get_Timestamps(idx), 12, info);
                        idx++;
                    } while (idx != last);
                }
                last = cms.ContentTimestampCount - 1;
                idx = 0;
                if (idx <= last) {
                    last++;
                    do {
                        self.ValidateTimestamp(cms.get_ContentTimestamps(idx), 5, info);
                        idx++;
                    } while (idx != last);
                }
                last = cms.ValidationTimestampCount - 1;
                idx = 0;
                if (idx <= last) {
                    last++;
                    do {
                        self.ValidateTimestamp(cms.get_ValidationTimestamps(idx), 0, info);
                        idx++;
                    } while (idx != last);
                }
            } finally {
                object obj = processor;
                Lf.W(ref obj);
                processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
            }
        }

        /// <summary>
        /// Validates one XAdES entry into its record, using the XAdES processor when the entry has
        /// one. The signer certificate is taken from the signature's KeyInfo, and its position in
        /// eha is recorded when it is found there.
        /// </summary>
        protected void G(int index, xhh info, SBASiCContainer.TElASiCXAdESSignatureEntry entry) {
            xhA self = this;
            ejk = info;
            info.gn();
            SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)entry.XAdESProcessor;
            if (verifier != null) self.d(verifier);
            self.n();
            if (verifier != null) info.ewg = xyx.UK(verifier.XAdESForm);
            info.E = xxx.yA(entry.HashAlgorithm);
            self.U(0, egd + ".BeforeValidateSignature.XMLVerifier", entry.Verifier);
            self.U(0, egd + ".BeforeValidateSignature.XAdESVerifier", verifier);
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            SBX509.TElX509Certificate signer = null;
            // The search stops at the first X509Data that yields a certificate. The certificate
            // comes from Certificate if set, otherwise from the storage's first chain, otherwise
            // from the storage's first item. X509Data that yields nothing is passed over.
            int lastKey = entry.Verifier.Signature.KeyInfo.Count - 1;
            int keyIdx = 0;
            if (keyIdx <= lastKey) {
                lastKey++;
                do {
                    if (entry.Verifier.Signature.KeyInfo[keyIdx] is SBXMLSec.TElXMLKeyInfoX509Data) {
                        x509Data = entry.Verifier.Signature.KeyInfo[keyIdx] as SBXMLSec.TElXMLKeyInfoX509Data;
                        if (x509Data.Certificate != null) signer = x509Data.Certificate; else if ((x509Data.CertStorage != null) && (x509Data.CertStorage.Count > 0)) if (x509Data.CertStorage.ChainCount > 0) signer = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)]; else signer = x509Data.CertStorage[0];
                        if (signer != null) {
                            int lastCert = eha.get_Count() - 1;
                            int certIdx = 0;
                            if (certIdx <= lastCert) {
                                lastCert++;
                                do {
                                    if (eha.X(certIdx).pD().SameCertificate(signer)) {
                                        info.ejq = certIdx;
                                        info.ejs = signer.SubjectRDN.SaveToDNString();
                                        break;
                                    }
                                    certIdx++;
                                } while (certIdx != lastCert);
                            }
                            break;
                        }
                    }
                    keyIdx++;
                } while (keyIdx != lastKey);
            }
            self.W((uf)info, signer);
            bool[] validateSignatureRef = Lf.jx(true);
            bool[] validateChainRef = Lf.jx(true);
            g(index, info.gT(), info.gs(), info.gR(), info.gy(), signer != null, validateSignatureRef, validateChainRef);
            bool validateSignature = Lf.jK(validateSignatureRef);
            bool validateChain = Lf.jK(validateChainRef);
            // When the handler skips signature validation, the result is 3 without a signer and 1
            // with one, and the method returns before the result event and any chain check.
            if (!validateSignature) {
                if (signer == null) info.ejt = 3; else info.ejt = 1;
                return;
            }
            info.ejt = xhM.j(entry.Validity);
            if (verifier != null) {
                self.U(0, egd + ".AfterPrepareVerifier.XAdESVerifier", verifier);
                // The XAdES-specific check through A runs only when the core signature is valid. A
                // failing check downgrades the result to 2.
                if (info.ejt == 0) {
                    self.i(verifier, info);
                    if (uC.l(info.N) && !self.A(verifier, index, info, false, false)) info.ejt = 2;
                }
            } else self.i(verifier, info);
            bool[] cancelRef = Lf.jx(false);
            y(index, info.gT(), info.gs(), info.gR(), info.gy(), info.ejt, cancelRef);
            if (Lf.jK(cancelRef)) uC.o();
            // Chain validation runs only for a valid signature, through A or through H. Each path
            // is bracketed by n() and by h() in a finally, so h runs even when validation throws.
            if (info.ejt == 0) {
                if (uC.l(info.N)) {
                    self.U(0, egd + ".BeforeVerifyXAdES.XAdESVerifier", verifier);
                    self.n();
                    try {
                        self.A(verifier, index, info, validateChain, true);
                    } finally {
                        self.h();
                    }
                } else if (validateChain) {
                    self.n();
                    try {
                        if (x509Data != null) self.H(index, info, signer, x509Data.CertStorage); else self.H(index, info, signer, null);
                    } finally {
                        self.h();
                    }
                }
            }
        }

        /// <summary>
        /// Validates a standalone container timestamp into its record, with ewg fixed at 1. An
        /// exception from container validation becomes result 4.
        /// </summary>
        protected void e(int index, xhh info, SBASiCContainer.TElASiCTimestamp timestamp) {
            xhA self = this;
            SBX509.TSBCertificateValidity defaultValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            SBX509.TSBCertificateValidity validity = defaultValidity;
            int reason = 0;
            ejk = info;
            info.gn();
            self.n();
            info.ewg = 1;
            info.E = xxx.yA(timestamp.TSPInfo.HashAlgorithm);
            SBX509.TElX509Certificate signer = self.f(timestamp.TSPInfo.GetSignerID());
            bool[] validateSignatureRef = Lf.jx(true);
            bool[] validateChainRef = Lf.jx(true);
            g(index, info.gT(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), signer != null, validateSignatureRef, validateChainRef);
            bool validateSignature = Lf.jK(validateSignatureRef);
            bool validateChain = Lf.jK(validateChainRef);
            if (validateSignature) {
                try {
                    SBASiCContainer.TSBASiCSignatureValidity timestampValidity = this.asicContainer.Validate(timestamp);
                    info.ejt = xhM.j(timestampValidity);
                } catch (Exception) {
                    info.ejt = 4;
                }
                bool[] cancelRef = Lf.jx(false);
                y(index, info.gT(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(), timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), info.ejt, cancelRef);
                if (Lf.jK(cancelRef)) uC.o();
            }
            if (validateChain) {
                SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
                try {
                    self.n();
                    self.h(validator);
                    eij.p(validator);
                    validator.LookupCRLByNameIfDPNotPresent = true;
                    validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
                    self.U(0, egd + ".BeforeValidateTimestamp.Validator", validator);
                    // The chain is validated at the timestamp's own time. When no signer was found
                    // and egp is set, a second lookup uses the egx storage. If that also fails,
                    // the result stays cvChainUnvalidated with reason 0.
                    if (signer != null) validator.Validate(signer, (SBCustomCertStorage.TElCustomCertStorage)null, ehm, timestamp.TSPInfo.Time, ref validity, ref reason); else if (egp != null) {
                        signer = timestamp.TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)egx);
                        if (signer != null) validator.Validate(signer, (SBCustomCertStorage.TElCustomCertStorage)null, ehm, timestamp.TSPInfo.Time, ref validity, ref reason);
                    }
                    ((uf)info).g = xxx.FO(validity);
                    info.w = xxx.FB(reason);
                    info.ejv = validator.InternalLogger.Log.Text;
                } finally {
                    // eij.Y sits in the finally, so it runs even when validation throws after
                    // eij.p was called.
                    eij.Y(validator);
                    object obj = validator;
                    Lf.W(ref obj);
                    validator = (SBCertValidator.TElX509CertificateValidator)obj;
                }
                bool[] cancelRef = Lf.jx(false);
                x(index, info.gT(), (signer != null) ? signer.SubjectRDN.SaveToDNString() : "", ((uf)info).G, info.gp(), cancelRef);
                if (Lf.jK(cancelRef)) uC.o();
            } else ((uf)info).g = 3;
        }

        /// <summary>
        /// Reads the two settings this class owns by name and leaves all other names to the base
        /// class; values are formatted through Fs().
        /// </summary>
        protected override string mJ(string name) {
            if (Lf.b(name, "UseUTF8Filenames")) return Fs().FQ(useUTF8Filenames); else if (Lf.b(name, "Overwrite")) return Fs().FQ(overwrite); else return base.mJ(name);
        }

        protected override void E(string name, string value) {
            if (Lf.b(name, "UseUTF8Filenames")) useUTF8Filenames = Fs().U(value); else if (Lf.b(name, "Overwrite")) overwrite = Fs().U(value); else base.E(name, value);
        }

        /// <summary>
        /// The base reset runs first, then this class's own state is reset.
        /// </summary>
        protected override void Fu() {
            xhA self = this;
            base.Fu();
            self.ResetState();
        }

        /// <summary>
        /// archiveEntries is created before ResetState because ResetState clears it. The explicit
        /// nulls make ResetState skip releasing the container and the input stream on this first
        /// call.
        /// </summary>
        public xhA(object owner, object context) : base(owner, context) {
            xhA self = this;
            this.asicContainer = null;
            updateMode = false;
            diskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            memoryBuffer = null;
            inputStream = null;
            archiveEntries = new xkW();
            archiveEntries.V(true);
            self.ResetState();
        }

        /// <summary>
        /// Releases the objects this class owns before the base teardown runs.
        /// </summary>
        public override void FT() {
            object obj = diskAdapter;
            Lf.W(ref obj);
            diskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
            obj = memoryBuffer;
            Lf.W(ref obj);
            memoryBuffer = (MemoryStream)obj;
            obj = archiveEntries;
            Lf.W(ref obj);
            archiveEntries = (xkW)obj;
            obj = this.asicContainer;
            Lf.W(ref obj);
            this.asicContainer = (SBASiCContainer.TElASiCContainer)obj;
            base.FT();
        }

        /// <summary>
        /// Opens the configured input for viewing, or for later saving through i. If any step
        /// fails, M closes whatever was opened before the exception is rethrown. LC exceptions pass
        /// through unchanged, and all others are handed to rI.W.
        /// </summary>
        public void Px() {
            xhA self = this;
            if (editMode) Lf.G(0x100003, "The component is already in edit mode");
            try {
                try {
                    egj = Lf.d();
                    self.xE();
                    self.xH();
                    self.xJ();
                    if (eiz && (ejg.get_Count() > 0)) self.xu();
                    self.xz();
                    editMode = true;
                } catch (Exception) {
                    self.M(false);
                    throw;
                }
            } catch (LC) {
                throw;
            } catch (Exception ex) {
                rI.W(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Requires an open document in edit mode. With save set, the container is compressed
        /// first, so when no output path or stream is configured the new bytes are left in egj.
        /// editMode is cleared and xs runs even if closing fails.
        /// </summary>
        public void i(bool save) {
            xhA self = this;
            if (this.asicContainer == null) Lf.G(0x100003, "The document is not opened");
            if (!editMode) Lf.G(0x100003, "The component is not in edit mode");
            try {
                egj = Lf.d();
                if (save) {
                    self.U(0, egd + ".BeforeSign.ASiCContainer", this.asicContainer);
                    self.j(this.asicContainer, updateMode);
                }
                try {
                    self.M(save);
                } finally {
                    editMode = false;
                    self.xs();
                }
            } catch (LC) {
                throw;
            } catch (Exception ex) {
                rI.W(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Looks up the record for the given identifier and revalidates only that record through X.
        /// An unknown identifier yields a negative index, which is handed to uC.X().
        /// </summary>
        public void b(string signatureId) {
            xhA self = this;
            if (this.asicContainer == null) Lf.G(0x100003, "The document is not opened");
            try {
                int signatureIndex = ejg.i(uC.d(signatureId));
                if (signatureIndex < 0) uC.X();
                self.X(signatureIndex);
            } catch (LC) {
                throw;
            } catch (Exception ex) {
                rI.W(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Extracts one file, found by its archive path, into outputPath. Directory entries and
        /// missing paths raise errors. ignoreExtraction is off only for the duration of the call,
        /// so p and h fire their events only here.
        /// </summary>
        public void S(string path) {
            if (this.asicContainer == null) Lf.G(0x100003, "The document is not opened");
            try {
                ignoreExtraction = false;
                try {
                    SBArcZip.TElZipArchiveDirectoryEntry entry = this.asicContainer.Directory.EntryWithPath(path);
                    if (entry != null) {
                        if (entry.IsDirectory) Lf.G(0x100007, "The archive entry is a directory"); else this.asicContainer.Extract(entry, outputPath);
                    } else Lf.G(0x100007, "The specified file was not found in archive");
                } finally {
                    ignoreExtraction = true;
                }
            } catch (LC) {
                throw;
            } catch (Exception ex) {
                rI.W(ex, "Operation failed");
            }
        }

        /// <summary>
        /// When Lf.j(signatureId) holds, every non-directory entry except the one named mimetype is
        /// extracted. Otherwise only entries whose names are in that signature record's fyl list
        /// are extracted. Both branches visit only the root directory's immediate entries, unlike
        /// the recursive h.
        /// </summary>
        public void t(string signatureId) {
            xhA self = this;
            if (this.asicContainer == null) Lf.G(0x100003, "The document is not opened");
            try {
                if (Lf.j(signatureId)) {
                    ignoreExtraction = false;
                    try {
                        int last = this.asicContainer.Directory.EntriesCount - 1;
                        int idx = 0;
                        if (idx <= last) {
                            last++;
                            do {
                                SBArcZip.TElZipArchiveDirectoryEntry entry = this.asicContainer.Directory[idx];
                                if (!(entry.IsDirectory) && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) this.asicContainer.Extract(entry, outputPath);
                                idx++;
                            } while (idx != last);
                        }
                    } finally {
                        ignoreExtraction = true;
                    }
                } else {
                    int signatureIndex = ejg.i(uC.d(signatureId));
                    if (signatureIndex < 0) uC.X();
                    if ((signatureIndex < 0) || (signatureIndex >= ejg.get_Count())) Lf.K(signatureIndex, "Index out of bounds");
                    xhh info = self.Py().G(signatureIndex);
                    ignoreExtraction = false;
                    try {
                        int last = this.asicContainer.Directory.EntriesCount - 1;
                        int idx = 0;
                        if (idx <= last) {
                            last++;
                            do {
                                SBArcZip.TElZipArchiveDirectoryEntry entry = this.asicContainer.Directory[idx];
                                if (!(entry.IsDirectory) && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && (info.fyl.IndexOf(entry.FileName) >= 0)) this.asicContainer.Extract(entry, outputPath);
                                idx++;
                            } while (idx != last);
                        }
                    } finally {
                        ignoreExtraction = true;
                    }
                }
            } catch (LC) {
                throw;
            } catch (Exception ex) {
                rI.W(ex, "Operation failed");
            }
        }

        public xhn PP() {
            xhA self = this;
            return self.Py();
        }

        /// <summary>
        /// Every instance returns the single static vx created in vx's static constructor.
        /// </summary>
        public override LJ.kC Fs() => xhA.vx.k;

        /// <summary>
        /// Validates one CMS timestamp attached to a CAdES signature and reports the result through
        /// K. The h call lets a handler skip validation or the chain check.
        /// </summary>
        private void ValidateTimestamp(SBCMS.TElCMSTimestamp timestamp, int timestampType, xhh info) {
            xhA self = this;
            bool validate = true;
            bool validateChain = true;
            self.h(timestamp.Info, timestampType, ref validate, ref validateChain);
            if (validate) {
                int validity;
                // The result comes from the first signer's check when the timestamp itself
                // validates. Otherwise it is 2 when Info exists and 4 when it does not.
                if (timestamp.Validate()) validity = xhM.o(timestamp[0].Validate()); else if (timestamp.Info != null) validity = 2; else validity = 4;
                SBX509.TElX509Certificate signer = (timestamp.Info != null) ? self.f(timestamp.Info.GetSignerID()) : null;
                SBX509.TSBCertificateValidity certValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                int reason = 0;
                if (validateChain && (signer != null)) {
                    SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
                    try {
                        eij.p(validator);
                        self.h(validator);
                        validator.LookupCRLByNameIfDPNotPresent = true;
                        validator.Validate(signer, timestamp.Info.Certificates, ehm, eif, ref certValidity, ref reason);
                        self.K(timestamp.Info, validator, validity, certValidity, reason);
                        eij.Y(validator);
                    } finally {
                        object obj = validator;
                        Lf.W(ref obj);
                        validator = (SBCertValidator.TElX509CertificateValidator)obj;
                    }
                } else {
                    // Reason 32 is reported when no signer certificate was found; the chain is
                    // then left as cvChainUnvalidated.
                    if (signer == null) reason = 32;
                    self.K(timestamp.Info, (SBCertValidator.TElX509CertificateValidator)null, validity, certValidity, reason);
                }
                // Only a timestamp with Info, result 0, and either no chain check or a cvOk chain
                // may move m, and only to an earlier time. For example, with m at 10:00 a 09:00
                // timestamp moves it to 09:00, and a later 11:00 timestamp leaves it there.
                if (((timestamp.Info != null) && (validity == 0)) && (!validateChain || (certValidity == SBX509.TSBCertificateValidity.cvOk))) {
                    if (!Lf.R(((uf)info).m)) {
                        if (SBDateUtils.__Global.DateTimeBefore(timestamp.Info.Time, ((uf)info).m)) ((uf)info).m = timestamp.Info.Time;
                    }
                    else ((uf)info).m = timestamp.Info.Time;
                }
            }
        }

        /// <summary>
        /// Factory registered for xhA. It reports the type through Fz, and H builds a new instance
        /// from an owner and a context.
        /// </summary>
        public class vx : xxW.kz {
            internal static readonly vx k;

            public vx() {
            }

            public override Type Fz() => typeof(xhA);

            static vx() => k = new vx();

            public override object H(object owner, object context) => new xhA(owner, context);

            public override void yg() => base.yg();

            public override void ym() => base.ym();
        }
    }
}
