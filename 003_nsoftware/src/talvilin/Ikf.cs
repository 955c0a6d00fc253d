/*
 * Opens an ASiC container from a file, a stream or a byte array, lists its archive entries, builds
 * one IkD record per signature entry, validates those records, and can extract entries, remove
 * signatures or save the container to a file, a stream or the emc byte array. The public method up
 * starts an edit session: it opens the container, loads entries and records, validates them when
 * eou is set, and fires the container-loaded event. The public method i ends the session and can
 * save first. Records in epb are indexed by a flattened position that counts one per CAdES or
 * XAdES signature entry and one per timestamp, in container order. LoadSignatures,
 * ValidateSignatures, ValidateSignature and RemoveSignature all walk the container the same way so
 * those positions stay in step. During validation epf points at the record being checked so
 * certificate-validator callbacks land on it, and s and o clear skipExtraction for their duration
 * so the extraction events fire there.
 */
namespace talvilin {
    using System;
    using System.IO;

    public class Ikf : IIO {
        /// <summary>
        /// Open ASiC container for the current session; null when no document is open, and
        /// OpenDocument and OpenOrCreateDocument call Ol.C with "already opened" when it is set.
        /// </summary>
        protected SBASiCContainer.TElASiCContainer container;
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystemAdapter;
        /// <summary>
        /// Target folder passed to container.Extract by s and o; ResetState sets it to an empty
        /// string.
        /// </summary>
        protected string extractionPath;
        /// <summary>
        /// Scratch stream that ResetState recreates on every reset.
        /// </summary>
        protected MemoryStream tempStream;
        /// <summary>
        /// True from a successful up until i ends the session; up checks it before starting and i
        /// checks it before closing.
        /// </summary>
        protected bool editMode;
        /// <summary>
        /// Passed by i to SaveContainer, which copies it into the container's UpdateMode before
        /// compressing.
        /// </summary>
        protected bool updateMode;
        protected bool useExtendedForm;
        /// <summary>
        /// While true, HandleBeforeExtractFile lets entries extract with their own settings and
        /// fires no extraction-start event; s and o clear it only around their own extraction
        /// calls.
        /// </summary>
        protected bool skipExtraction;
        /// <summary>
        /// Set per entry by HandleBeforeExtractFile when the entry goes to a fresh MemoryStream,
        /// telling HandleAfterExtractFile to copy that stream into emc.
        /// </summary>
        protected bool extractToMemory;
        /// <summary>
        /// Copied onto each new container in NewContainer, so a change affects only containers
        /// opened afterwards; reachable through the "UseUTF8Filenames" property name.
        /// </summary>
        protected bool useUTF8Filenames;
        /// <summary>
        /// When set, OpenContainer accepts an existing output file instead of reporting an error;
        /// reachable through the "Overwrite" property name.
        /// </summary>
        protected bool overwrite;
        /// <summary>
        /// Flat list of archive entries that LoadEntries fills in depth-first order.
        /// </summary>
        protected IaO entries;
        /// <summary>
        /// Holds the MemoryStream that OpenContainer builds for byte-array input, so the container
        /// can keep reading from it; CloseDocument drops it.
        /// </summary>
        protected Stream inputStream;

        /// <summary>
        /// Hands each held object to Ol.f by reference, keeps whatever Ol.f leaves in the field,
        /// and then restores the option defaults. entries must already exist because it is cleared
        /// here, which is why the constructor creates it first.
        /// </summary>
        private void ResetState() {
            object obj;
            if (container != null) {
                obj = container;
                Ol.f(ref obj);
                container = (SBASiCContainer.TElASiCContainer)obj;
            }
            entries.Clear();
            if (tempStream != null) {
                obj = tempStream;
                Ol.f(ref obj);
                tempStream = (MemoryStream)obj;
            }
            // A fresh scratch stream is created even when none existed before, so tempStream is
            // non-null after any reset.
            tempStream = new MemoryStream();
            if (inputStream != null) {
                obj = inputStream;
                Ol.f(ref obj);
                inputStream = (Stream)obj;
                // inputStream is set to null regardless of what Ol.f left in it.
                inputStream = null;
            }
            extractionPath = "";
            useExtendedForm = false;
            editMode = false;
            // Extraction events stay off until s or o clear this flag.
            skipExtraction = true;
            extractToMemory = false;
            useUTF8Filenames = true;
            overwrite = false;
        }

        /// <summary>
        /// Overridable factory used by OpenDocument and OpenOrCreateDocument. The UTF-8 filename
        /// flag is applied here, before OpenContainer opens anything into the new container.
        /// </summary>
        protected virtual SBASiCContainer.TElASiCContainer NewContainer() {
            SBASiCContainer.TElASiCContainer result = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
            result.UseUTF8Filenames = useUTF8Filenames;
            f();
            return result;
        }

        protected virtual void OnContainerClosed() {
        }

        /// <summary>
        /// Checks the input and output settings, then opens target from one input source. It
        /// returns the MemoryStream it built, or null when the input was the file elx or the stream
        /// ely. Input may be the file elx, the stream ely or the byte array elz, and output may be
        /// the file ema or the stream emb; supplying both members of either pair is rejected.
        /// </summary>
        protected Stream OpenContainer(SBASiCContainer.TElASiCContainer target) {
            if (Ol.h(elx) && ely == null && (elz == null || elz.Length == 0))
                Ol.C(0x100002, "Neither input filename nor an input stream have been provided");
            if (!SBStrUtils.__Global.StringIsEmpty(elx) && ely != null)
                Ol.C(0x100002, "Either input filename or input stream should be specified, but not both");
            if (!SBStrUtils.__Global.StringIsEmpty(elx) && !File.Exists(elx))
                Ol.C(0x1000005, "The input file does not exist");
            if (!SBStrUtils.__Global.StringIsEmpty(ema) && emb != null)
                Ol.C(0x100002, "Either output filename or output stream should be specified, but not both");
            // An existing output file is an error unless overwrite is set. With overwrite,
            // Ol.Ik(ema) runs only when the output name differs from the input name; when they are
            // equal, SaveContainer later uses the parameterless Compress().
            if (!SBStrUtils.__Global.StringIsEmpty(ema) && File.Exists(ema)) {
                if (!overwrite)
                    Ol.C(0x1000006, "The output file with this name already exists");
                else if (!SBStrUtils.__Global.StringEquals(elx, ema)) Ol.Ik(ema);
            }
            emc = Ol.T(emc, 0);
            Stream buffer = null;
            try {
                // A non-empty elz is preferred over ely when no filename is given. With a
                // filename, the second Open argument is false exactly when the input and output
                // names are equal.
                if (SBStrUtils.__Global.StringIsEmpty(elx)) {
                    if (elz != null && elz.Length > 0) {
                        // The bytes are copied into a new stream and rewound to position 0 so the
                        // container reads from the start; this stream is what the method returns
                        // for the caller to hold.
                        buffer = new MemoryStream();
                        buffer.Write(elz, 0, elz.Length);
                        buffer.Position = 0L;
                        target.Open(buffer);
                    } else target.Open(ely);
                } else target.Open(elx, !SBStrUtils.__Global.StringEquals(elx, ema));
            } catch (Exception ex) {
                // Any exception from opening goes to yW.i together with the load-failure message.
                yW.i(ex, "Failed to load the ASiC container");
            }
            return buffer;
        }

        /// <summary>
        /// Writes target to the configured output, with UpdateMode taken from update. With no
        /// output file and no output stream, the container is compressed into memory and the bytes
        /// become emc. With only a stream, Compress(emb) is used. An output name equal to the input
        /// name gives the parameterless Compress(), and any other name gives Compress(ema).
        /// </summary>
        protected void SaveContainer(SBASiCContainer.TElASiCContainer target, bool update) {
            try {
                target.UpdateMode = update;
                if (SBStrUtils.__Global.StringIsEmpty(ema)) {
                    if (emb == null) {
                        MemoryStream output = new MemoryStream();
                        try {
                            target.Compress(output);
                            emc = yW.l(output);
                        } finally {
                            // The temporary output stream goes to Ol.f even when Compress throws.
                            object obj = output;
                            Ol.f(ref obj);
                            output = (MemoryStream)obj;
                        }
                    } else {
                        target.Compress(emb);
                    }
                } else if (SBStrUtils.__Global.StringEquals(elx, ema)) target.Compress();
                else target.Compress(ema);
            } catch (Exception ex) {
                yW.i(ex, "Failed to compress the ASiC container");
            }
        }

        /// <summary>
        /// Opens an existing container from the configured input. Unlike OpenOrCreateDocument, it
        /// never creates an empty container, so a missing input is left to OpenContainer's checks.
        /// </summary>
        protected void OpenDocument() {
            if (container != null) Ol.C(0x100003, "The document is already opened");
            container = NewContainer();
            // The returned stream is kept so that byte-array input stays readable while the
            // container is open.
            inputStream = OpenContainer(container);
        }

        /// <summary>
        /// Creates a new container when no input of any kind is configured, and otherwise opens the
        /// given one. In both cases multipleDocuments combined with the simple (ASiC-S) form is
        /// rejected. A new container takes its form from useExtendedForm; an opened one keeps the
        /// form the container reports.
        /// </summary>
        protected void OpenOrCreateDocument(bool multipleDocuments) {
            if (container != null) Ol.C(0x100003, "The document is already opened");
            container = NewContainer();
            if (SBStrUtils.__Global.StringIsEmpty(elx) && ely == null && (elz == null || elz.Length == 0)) {
                container.CreateContainer();
                if (useExtendedForm) container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
                else {
                    container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
                    if (multipleDocuments) Ol.C(0x100002, "ASiC-S can only be used with a single input document");
                }
            } else {
                inputStream = OpenContainer(container);
                if (container.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && multipleDocuments)
                    Ol.C(0x100002, "ASiC-S can only be used with a single input document");
            }
        }

        /// <summary>
        /// Walks directory depth-first, adding one IaZ per child and descending into the child
        /// right after it when it is a directory. Example: a root holding folder D (with files x
        /// and y) and then file z yields D, x, y, z. Each IaZ gets m = 1 and is handed to Ol.f in
        /// finally after being added.
        /// </summary>
        protected void AddEntries(SBArcZip.TElZipArchiveDirectoryEntry directory) {
            for (int i = 0, last = directory.EntriesCount - 1; i <= last; i++) {
                IaZ entry = new IaZ();
                try {
                    entry.h(directory[i]);
                    entry.m = 1;
                    entries.Add(entry);
                } finally {
                    object obj = entry;
                    Ol.f(ref obj);
                    entry = (IaZ)obj;
                }
                if (directory[i].IsDirectory) AddEntries(directory[i]);
            }
        }

        /// <summary>
        /// Rebuilds entries from scratch, starting at the container's root directory; it needs an
        /// open container.
        /// </summary>
        protected void LoadEntries() {
            entries.Clear();
            AddEntries(container.Directory);
        }

        /// <summary>
        /// Clears epb, emt, emw, emz and epg, resets epf to epe, and then adds one IkD per CAdES
        /// entry, per XAdES entry and per timestamp, in container order. signatureIndex is each
        /// record's flattened position. Example: a CAdES signature with two entries followed by a
        /// timestamp gives positions 0, 1 and 2. The timestamp calls s and the XAdES call l receive
        /// that position.
        /// </summary>
        protected void LoadSignatures() {
            LF();
            emt.Clear();
            emw.Clear();
            emz.Clear();
            epb.Clear();
            epf = epe;
            epg.Clear();
            string signedEntryName;
            // Only an ASiC-S container with a signed entry supplies a file name; otherwise every
            // record gets an empty name.
            if (container.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && container.ASiCSSignedEntry() != null)
                signedEntryName = container.ASiCSSignedEntry().FileName;
            else signedEntryName = "";
            // The three storages are reused for every signature and cleared before each
            // extraction, so each signature's validation elements are gathered separately.
            SBCustomCertStorage.TElMemoryCertStorage certStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            SBCRLStorage.TElMemoryCRLStorage crlStorage = new SBCRLStorage.TElMemoryCRLStorage((SBBaseClasses.TSBComponentBase)null);
            SBOCSPStorage.TElOCSPResponseStorage ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
            try {
                int signatureIndex = 0;
                for (int i = 0, last = container.ASiCSignatureCount - 1; i <= last; i++) {
                    SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(i);
                    IkD info = null;
                    if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                        for (int j = 0, lastEntry = cadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                            SBASiCContainer.TElASiCCAdESSignatureEntry entry = cadesSignature[j];
                            info = new IkD();
                            epb.f(info);
                            info.epj = this;
                            info.K(cadesSignature, entry, signedEntryName);
                            SBX509.TElX509Certificate signingCert = entry.Signature.FindSigningCertificate();
                            // When the CMS signature cannot find its own signing certificate, Z is
                            // tried with the signer data. W then receives whatever was found,
                            // which may be null.
                            if (signingCert == null) signingCert = Z(entry.Signature.Signer);
                            W(info, signingCert);
                            // Signature timestamps are reported with type 12 and content
                            // timestamps with type 5. Validation timestamps take the type that
                            // IIh.Bq derives from each one's TimestampType.
                            for (int k = 0, lastTimestamp = entry.Signature.TimestampCount - 1; k <= lastTimestamp; k++)
                                s(signatureIndex, entry.Signature.get_Timestamps(k).Info, 12);
                            for (int k = 0, lastTimestamp = entry.Signature.ContentTimestampCount - 1; k <= lastTimestamp; k++)
                                s(signatureIndex, entry.Signature.get_ContentTimestamps(k).Info, 5);
                            for (int k = 0, lastTimestamp = entry.Signature.ValidationTimestampCount - 1; k <= lastTimestamp; k++)
                                s(signatureIndex, entry.Signature.get_ValidationTimestamps(k).Info, IIh.Bq(entry.Signature.get_ValidationTimestamps(k).TimestampType));
                            // eps is true when any of the three timestamp lists is non-empty.
                            info.eps = entry.Signature.TimestampCount > 0 || entry.Signature.ContentTimestampCount > 0 || entry.Signature.ValidationTimestampCount > 0;
                            signatureIndex++;
                        }
                    } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                        for (int j = 0, lastEntry = xadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                            info = new IkD();
                            epb.f(info);
                            info.epj = this;
                            // The XML verifier part and the XAdES processor part are each skipped
                            // when absent; the record is still completed by q and W.
                            if (xadesSignature[j].Verifier != null) i(xadesSignature[j].Verifier, info);
                            SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[j].XAdESProcessor;
                            if (verifier != null) {
                                A(verifier);
                                d(verifier, info);
                                l(signatureIndex, verifier);
                            }
                            info.q(xadesSignature, xadesSignature[j], signedEntryName);
                            SBX509.TElX509Certificate signingCert = xadesSignature[j].SigningCertificate;
                            W(info, signingCert);
                            signatureIndex++;
                        }
                    } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                        SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                        info = new IkD();
                        epb.f(info);
                        info.epj = this;
                        info.g(timestamp, signedEntryName);
                        SBX509.TElX509Certificate signingCert = timestamp.TSPInfo.GetSignerCertificate();
                        W(info, signingCert);
                        signatureIndex++;
                    }
                    certStorage.Clear();
                    crlStorage.Clear();
                    ocspStorage.Clear();
                    signature.ExtractAllValidationElements(certStorage, crlStorage, ocspStorage);
                    // For a signature with several entries, info is the last record created for
                    // it, so that record alone receives the certificates, CRLs and OCSP responses.
                    // For a signature of another kind no record exists; II, Ih and IC are still
                    // called and their results are not kept.
                    if (info != null) {
                        info.eqa = II(certStorage);
                        info.eqb = Ih(crlStorage);
                        ((gl)info).L = IC(ocspStorage);
                    } else {
                        II(certStorage);
                        Ih(crlStorage);
                        IC(ocspStorage);
                    }
                }
            } finally {
                // The storages go to Ol.f even when reading a signature throws.
                object obj = certStorage;
                Ol.f(ref obj);
                certStorage = (SBCustomCertStorage.TElMemoryCertStorage)obj;
                obj = crlStorage;
                Ol.f(ref obj);
                crlStorage = (SBCRLStorage.TElMemoryCRLStorage)obj;
                obj = ocspStorage;
                Ol.f(ref obj);
                ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)obj;
            }
            // eot ends false after loading; ValidateSignatures is what can set it true.
            eot = false;
        }

        /// <summary>
        /// Validates every record by walking the container in the same order LoadSignatures used,
        /// so the running index picks the matching IkD from epb through IkR.P. eot starts true and
        /// is cleared afterwards if any record's q_ is non-zero. epf is reset to epe in finally
        /// whether or not a validation throws.
        /// </summary>
        protected void ValidateSignatures() {
            eot = true;
            int index;
            try {
                index = 0;
                for (int i = 0, last = container.ASiCSignatureCount - 1; i <= last; i++) {
                    SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(i);
                    if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                        SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                        // A failure in the container-level Validate is swallowed so the per-entry
                        // checks still run and record their own results.
                        try {
                            container.Validate(cadesSignature);
                        } catch (Exception) {
                        }
                        for (int j = 0, lastEntry = cadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                            IkD info = ((IkR)epb).P(index);
                            ValidateCAdESEntry(index, info, cadesSignature[j]);
                            index++;
                        }
                    } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                        SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                        try {
                            container.Validate(xadesSignature);
                        } catch (Exception) {
                        }
                        for (int j = 0, lastEntry = xadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                            IkD info = ((IkR)epb).P(index);
                            ValidateXAdESEntry(index, info, xadesSignature[j]);
                            index++;
                        }
                    } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                        IkD info = ((IkR)epb).P(index);
                        SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                        ValidateTimestampEntry(index, info, timestamp);
                        index++;
                    }
                }
            } finally {
                epf = epe;
            }
            // Example: three records with q_ values 0, 0 and 2 leave eot false; three zeros leave
            // it true.
            for (int i = 0, last = epb.get_Count() - 1; i <= last; i++)
                if (epb.M(i).q_ != 0) eot = false;
        }

        /// <summary>
        /// Validates only the record at flattened position index, and runs the container-level
        /// Validate only for the signature holding it. Example: with a CAdES signature of two
        /// entries followed by an XAdES signature, index 2 passes both CAdES entries (current
        /// becomes 2) and validates the first XAdES entry.
        /// </summary>
        protected void ValidateSignature(int index) {
            if (index < 0 || index >= epb.get_Count()) Ol.j(index, "Index out of bounds");
            bool found = false;
            int current = 0;
            for (int i = 0, last = container.ASiCSignatureCount - 1; i <= last; i++) {
                SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(i);
                if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                    SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                    for (int j = 0, lastEntry = cadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++)
                        if (current == index) {
                            found = true;
                            try {
                                container.Validate(cadesSignature);
                            } catch (Exception) {
                            }
                            IkD info = ((IkR)epb).P(current);
                            ValidateCAdESEntry(current, info, cadesSignature[j]);
                            // This break leaves only the entry loop; the found check at the end of
                            // the outer loop then returns.
                            break;
                        } else current++;
                } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                    SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                    for (int j = 0, lastEntry = xadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++)
                        if (current == index) {
                            found = true;
                            try {
                                container.Validate(xadesSignature);
                            } catch (Exception) {
                            }
                            IkD info = ((IkR)epb).P(current);
                            ValidateXAdESEntry(current, info, xadesSignature[j]);
                            break;
                        } else current++;
                } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                    if (current == index) {
                        IkD info = ((IkR)epb).P(current);
                        SBASiCContainer.TElASiCTimestamp timestamp = signature as SBASiCContainer.TElASiCTimestamp;
                        ValidateTimestampEntry(current, info, timestamp);
                        // Here break exits the signature loop directly.
                        break;
                    } else current++;
                }
                if (found) return;
            }
        }

        /// <summary>
        /// Closes the container and runs the OnContainerClosed hook while the reference is still
        /// set, then hands the container to Ol.f. inputStream is released only when no input
        /// filename is set, matching OpenContainer, which builds that stream only for byte-array
        /// input.
        /// </summary>
        protected void CloseDocument(bool saved) {
            object obj;
            if (SBStrUtils.__Global.StringIsEmpty(elx) && inputStream != null) {
                obj = inputStream;
                Ol.f(ref obj);
                inputStream = (Stream)obj;
                inputStream = null;
            }
            entries.Clear();
            container.Close();
            OnContainerClosed();
            obj = container;
            Ol.f(ref obj);
            container = (SBASiCContainer.TElASiCContainer)obj;
        }

        protected void ReleaseResources() {
            U();
        }

        /// <summary>
        /// Overridable hook that forwards to the Ikp event source in elv when one is set. cancel is
        /// a one-element array the handler can write to.
        /// </summary>
        protected virtual void DoContainerLoaded(bool[] cancel) {
            if (elv != null) (elv as Ikp).FireContainerLoaded(cancel);
        }

        /// <summary>
        /// The cancel flag travels through a one-element array built by Ol.Ia and read back with
        /// Ol.IC, so a handler can set it. A true result is reported through Ol.C with code
        /// 0x100006.
        /// </summary>
        protected void NotifyContainerLoaded() {
            DS("ContainerLoaded", "");
            bool cancel = false;
            bool[] cancelRef = Ol.Ia(cancel);
            DoContainerLoaded(cancelRef);
            cancel = Ol.IC(cancelRef);
            if (cancel) Ol.C(0x100006, "Cancelled by the user");
        }

        /// <summary>
        /// Overridable hook fired from HandleBeforeExtractFile. extract and destinationPath are
        /// one-element arrays the handler may change to skip the entry or redirect it.
        /// </summary>
        protected virtual void DoFileExtractionStart(string fileName, long fileSize, string modificationDate, bool[] extract, string[] destinationPath) {
            if (elv != null) (elv as Ikp).FireFileExtractionStart(fileName, fileSize, modificationDate, extract, destinationPath);
        }

        /// <summary>
        /// Runs T and eoe.j on each validator the CAdES processor prepares; DoCertValidatorFinished
        /// makes the matching eoe.P call.
        /// </summary>
        protected virtual void DoCertValidatorPrepared(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
            T(validator);
            eoe.j(validator);
        }

        /// <summary>
        /// Records the outcome on epf, the record currently being validated, which
        /// ValidateCAdESEntry sets before the processor runs.
        /// </summary>
        protected virtual void DoCertValidatorFinished(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
            epf.P(validator, validity, reason);
            eoe.P(validator);
        }

        /// <summary>
        /// These handlers match the processor's event delegates and delegate to the virtual Do
        /// methods, so subclasses override those methods instead.
        /// </summary>
        protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate) {
            DoCertValidatorPrepared(validator, certificate);
        }

        protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason) {
            DoCertValidatorFinished(validator, certificate, validity, reason);
        }

        /// <summary>
        /// Decides where an entry being extracted goes. While skipExtraction is set, the entry
        /// extracts with its own settings and no event fires. Otherwise the event receives the
        /// entry's current ExtractionPath and may change it or clear extract. The destination is
        /// then a non-empty path, else the output stream emb, else a new MemoryStream flagged by
        /// extractToMemory.
        /// </summary>
        protected void HandleBeforeExtractFile(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry, ref bool extract) {
            extract = true;
            if (skipExtraction) return;
            // Cleared for each entry so an earlier entry's in-memory choice does not carry over.
            extractToMemory = false;
            string[] pathRef = Ol.Ib(entry.ExtractionPath);
            bool[] extractRef = Ol.Ia(true);
            DoFileExtractionStart(entry.FileName, (long)entry.FileSize, Ol.x(entry.FileDateModified), extractRef, pathRef);
            string path = Ol.Iv(pathRef);
            if (Ol.IC(extractRef)) {
                if (!SBStrUtils.__Global.StringIsEmpty(path)) entry.ExtractionPath = path;
                else if (emb != null) entry.ExtractionStream = emb;
                else {
                    Stream memory = new MemoryStream();
                    entry.ExtractionStream = memory;
                    extractToMemory = true;
                }
            } else extract = false;
        }

        /// <summary>
        /// Passes emc through Ol.T with 0 for every extracted entry. For an in-memory extraction it
        /// then passes the stream length to Ol.T, rewinds the stream and reads emc.Length bytes
        /// from it into emc.
        /// </summary>
        protected void HandleAfterExtractFile(object sender, SBArcZip.TElZipArchiveDirectoryEntry entry) {
            emc = Ol.T(emc, 0);
            if (!skipExtraction && entry.ExtractionStream is Stream) {
                Stream stream = default(Stream);
                try {
                    stream = entry.ExtractionStream;
                    if (extractToMemory) {
                        // The stream length is cast to int, so a stream longer than int.MaxValue
                        // would not fit this unchecked conversion.
                        emc = Ol.T(emc, (int)stream.Length);
                        stream.Position = 0L;
                        stream.Read(emc, 0, emc.Length);
                    }
                } finally {
                    // The extraction stream is released unless it is the caller's output stream
                    // `emb`.
                    if (!object.ReferenceEquals(stream, emb)) {
                        object obj = stream;
                        Ol.f(ref obj);
                        stream = (Stream)obj;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the whole container signature holding the record at flattened position index,
        /// including its manifest if any. It then removes all of that signature's records from epb
        /// and the matching log entries from epg. firstIndex is the position of the signature's
        /// first record and entryCount its number of records. Example: for a CAdES signature
        /// covering positions 2 to 4, index 3 gives firstIndex 2 and entryCount 3, and RemoveAt(2)
        /// runs three times.
        /// </summary>
        protected void RemoveSignature(int index) {
            if (index < 0 || index >= epb.get_Count()) Ol.j(index, "Index out of bounds");
            int firstIndex = 0;
            int entryCount = 0;
            SBASiCContainer.TElASiCSignature signature = null;
            bool found = false;
            int current = 0;
            for (int i = 0, last = container.ASiCSignatureCount - 1; i <= last; i++) {
                signature = container.get_ASiCSignatures(i);
                if (signature is SBASiCContainer.TElASiCCAdESSignature) {
                    SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
                    for (int j = 0, lastEntry = cadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                        if (j == 0) firstIndex = current;
                        if (current == index) {
                            found = true;
                            entryCount = cadesSignature.SignatureEntryCount;
                            break;
                        } else current++;
                    }
                } else if (signature is SBASiCContainer.TElASiCXAdESSignature) {
                    SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
                    for (int j = 0, lastEntry = xadesSignature.SignatureEntryCount - 1; j <= lastEntry; j++) {
                        if (j == 0) firstIndex = current;
                        if (current == index) {
                            found = true;
                            entryCount = xadesSignature.SignatureEntryCount;
                            break;
                        } else current++;
                    }
                } else if (signature is SBASiCContainer.TElASiCTimestamp) {
                    firstIndex = current;
                    if (current == index) {
                        found = true;
                        entryCount = 1;
                        break;
                    } else current++;
                }
                if (found) {
                    break;
                }
            }
            if (found) {
                if (signature.Manifest != null) container.DeleteManifest(signature.Manifest, false);
                // The record's name is read before the records are removed, because it is needed
                // afterwards to match entries in epg.
                string name = epb.M(index).eI();
                container.DeleteSignature(signature);
                for (int i = 0, last = entryCount - 1; i <= last; i++)
                    epb.RemoveAt(firstIndex);
                // i advances only when nothing was removed, because RemoveAt shifts the next item
                // into position i. An entry is dropped when its Iv() equals the name or starts
                // with the name followed by gs.U().
                for (int i = 0; i < epg.get_Count(); ) {
                    string logName = epg.P(i).Iv();
                    if (SBStrUtils.__Global.StringEquals(logName, name) ||
                        SBStrUtils.__Global.StringStartsWith(logName, name + gs.U())) epg.RemoveAt(i);
                    else i++;
                }
            } else Ol.C(0x100003, "Inconsistent state");
        }

        /// <summary>
        /// Factory override returning a new IkR; the casts to IkR elsewhere in this class rely on
        /// the collections being of that type.
        /// </summary>
        protected override gg ak() {
            return new IkR();
        }

        public string uN() {
            return extractionPath;
        }

        public void P(string value) {
            extractionPath = value;
        }

        public bool uD() {
            return useExtendedForm;
        }

        public void Y(bool value) {
            useExtendedForm = value;
        }

        public IaO ua() {
            return entries;
        }

        /// <summary>
        /// Casts epd to IkR, so epd must hold that kind of collection.
        /// </summary>
        public IkR uL() {
            return (IkR)epd;
        }

        /// <summary>
        /// Fills info with the CAdES entry's details and validates it: first the signature, then
        /// its certificate chain if allowed, then every embedded timestamp. epf is pointed at info
        /// first so processor callbacks record onto it. N lets a handler clear the signature or
        /// chain flag before anything runs, and a cancel from the L or u callbacks leads to gs.d().
        /// </summary>
        protected void ValidateCAdESEntry(int index, IkD info, SBASiCContainer.TElASiCCAdESSignatureEntry entry) {
            epf = info;
            info.eR();
            f();
            SBCMS.TElCMSSignature signature = entry.Signature;
            SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
            try {
                processor.TrustedCertificates = emo;
                SBX509.TElX509Certificate signingCert = Z(signature.Signer);
                if (signingCert != null) W(info, signingCert);
                ((gl)info).D = IIh.BX(signature.DigestAlgorithm);
                info.O = SBStrUtils.__Global.OIDToStr(signature.ContentType);
                info.eps = signature.TimestampCount > 0;
                // epp takes the signing time from the signature, and epq starts from Ol.i();
                // ValidateCMSTimestamp may later move epq to an earlier trusted timestamp time.
                info.epp = signature.SigningTime;
                info.epq = Ol.i();
                if (signature.SignaturePolicy.Included) {
                    ((gl)info).q = SBStrUtils.__Global.OIDToStr(signature.SignaturePolicy.PolicyIdentifier);
                    info.epx = signature.SignaturePolicy.PolicyHash.HashValue;
                    info.epy = IIh.BX(signature.SignaturePolicy.PolicyHash.HashAlgorithm);
                    for (int i = 0, last = signature.SignaturePolicy.QualifierCount - 1; i <= last; i++) {
                        // Qualifier type 0 provides the policy URI. Type 1 provides the notice
                        // numbers, organization and explicit text, and a later type-1 qualifier
                        // overwrites an earlier one.
                        if ((int)signature.SignaturePolicy[i].QualifierType == 0) info.R = signature.SignaturePolicy[i].URI;
                        else if ((int)signature.SignaturePolicy[i].QualifierType == 1) {
                            info.epz = Ol.W(info.epz, signature.SignaturePolicy[i].NoticeNumberCount);
                            for (int j = 0, lastNumber = signature.SignaturePolicy[i].NoticeNumberCount - 1; j <= lastNumber; j++)
                                info.epz[j] = signature.SignaturePolicy[i][j];
                            ((gl)info).s = signature.SignaturePolicy[i].Organization;
                            ((gl)info).c = signature.SignaturePolicy[i].ExplicitText;
                        }
                    }
                }
                // Forms are tested from the most complete to the least, and the first match wins.
                // A signature that passes both the baseline LT and baseline T checks therefore
                // gets 4, not 3, and 0 remains when nothing matches.
                if (processor.IsBaselineLTA(false)) info.fdj = 5;
                else if (processor.IsExtendedA(false)) info.fdj = 28;
                else if (processor.IsBaselineLT(false)) info.fdj = 4;
                else if (processor.IsExtendedXLType2(false)) info.fdj = 27;
                else if (processor.IsExtendedXLType1(false)) info.fdj = 26;
                else if (processor.IsXLType2(false)) info.fdj = 15;
                else if (processor.IsXLType1(false)) info.fdj = 14;
                else if (processor.IsExtendedXType2(false)) info.fdj = 23;
                else if (processor.IsExtendedXType1(false)) info.fdj = 22;
                else if (processor.IsXType2(false)) info.fdj = 12;
                else if (processor.IsXType1(false)) info.fdj = 11;
                else if (processor.IsExtendedC(false)) info.fdj = 20;
                else if (processor.IsC(false)) info.fdj = 9;
                else if (processor.IsBaselineT()) info.fdj = 3;
                else if (processor.IsExtendedT()) info.fdj = 19;
                else if (processor.IsT()) info.fdj = 8;
                else if (processor.IsExtendedEPES()) info.fdj = 18;
                else if (processor.IsEPES()) info.fdj = 7;
                else if (processor.IsBaselineB()) info.fdj = 2;
                else if (processor.IsExtendedBES()) info.fdj = 17;
                else if (processor.IsBES()) info.fdj = 6;
                else info.fdj = 0;
                bool[] validateSignatureRef = Ol.Ia(true);
                bool[] validateChainRef = Ol.Ia(true);
                N(index, info.eI(), info.eW(), info.eD(), info.et(), signingCert != null, validateSignatureRef, validateChainRef);
                bool validateSignature = Ol.IC(validateSignatureRef);
                bool validateChain = Ol.IC(validateChainRef);
                bool[] cancelRef;
                // The signature is validated only when a signing certificate was found and the
                // handler left validateSignature set; the chain check runs only inside this
                // branch.
                if (signingCert != null && validateSignature) {
                    M(0, elw + ".BeforeSignatureValidate.CMSSignature", signature);
                    M(0, elw + ".BeforeSignatureValidate.SignatureProcessor", processor);
                    SBPKICommon.TSBCMSSignatureValidity validity = signature.Validate();
                    info.epn = Ikm.LF(validity);
                    cancelRef = Ol.Ia(false);
                    L(index, info.eI(), info.eW(), info.eD(), info.et(), info.epn, cancelRef);
                    if (Ol.IC(cancelRef)) gs.d();
                    if (validateChain) {
                        // Chain settings come from the component: revocation checking when o_ is
                        // non-zero, offline mode from et(), and a validation moment only when eoa
                        // is not empty.
                        processor.ForceCompleteChainValidation = eng;
                        processor.IgnoreChainValidationErrors = enh;
                        processor.PerformRevocationCheck = o_ != 0;
                        processor.OfflineMode = et();
                        processor.GracePeriod = end;
                        if (!SBDateUtils.__Global.IsEmptyDateTime(eoa)) processor.ValidationMoment = eoa;
                        f();
                        // IIb.R, V and E are called with emt/emq, emw/emr and emz/ems, the same
                        // lists that LoadSignatures cleared.
                        IIb.R(emt, emq, false);
                        IIb.V(emw, emr, false);
                        IIb.E(emz, ems, false);
                        processor.TrustedCertificates = emo;
                        // These handlers route each chain validator through
                        // DoCertValidatorPrepared and DoCertValidatorFinished, which record the
                        // results on epf.
                        processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(HandleCertValidatorPrepared);
                        processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(HandleCertValidatorFinished);
                        M(0, elw + ".BeforeChainValidate.CMSSignature", signature);
                        M(0, elw + ".BeforeChainValidate.SignatureProcessor", processor);
                        processor.Validate();
                        string subject;
                        if (signingCert != null) subject = signingCert.SubjectRDN.SaveToDNString();
                        else subject = "";
                        cancelRef = Ol.Ia(false);
                        u(index, info.eI(), subject, info.p_, info.ex(), cancelRef);
                        if (Ol.IC(cancelRef)) gs.d();
                    }
                } else if (signingCert == null && validateSignature) {
                    info.epn = 3;
                    cancelRef = Ol.Ia(false);
                    L(index, info.eI(), info.eW(), info.eD(), info.et(), info.epn, cancelRef);
                    if (Ol.IC(cancelRef)) gs.d();
                }
                // Timestamps are checked even when signature validation was switched off.
                // Signature, content and validation timestamps use types 12, 5 and 0 here.
                for (int i = 0, last = signature.TimestampCount - 1; i <= last; i++)
                    ValidateCMSTimestamp(signature.get_Timestamps(i), 12, info);
                for (int i = 0, last = signature.ContentTimestampCount - 1; i <= last; i++)
                    ValidateCMSTimestamp(signature.get_ContentTimestamps(i), 5, info);
                for (int i = 0, last = signature.ValidationTimestampCount - 1; i <= last; i++)
                    ValidateCMSTimestamp(signature.get_ValidationTimestamps(i), 0, info);
            } finally {
                // processor goes to Ol.f even if validation throws.
                object obj = processor;
                Ol.f(ref obj);
                processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
            }
        }

        /// <summary>
        /// Validates one XAdES entry and records its form, hash algorithm, signing certificate and
        /// results on info, with epf pointed at info for validator callbacks. The signing
        /// certificate comes from the first KeyInfo X509Data item that yields one. That item's
        /// Certificate is preferred, then the certificate the first chain points to, then the first
        /// stored certificate.
        /// </summary>
        protected void ValidateXAdESEntry(int index, IkD info, SBASiCContainer.TElASiCXAdESSignatureEntry entry) {
            epf = info;
            info.eR();
            SBXMLAdESIntf.TElXAdESVerifier verifier = (SBXMLAdESIntf.TElXAdESVerifier)entry.XAdESProcessor;
            if (verifier != null) f(verifier);
            f();
            // fdj is set here only when a XAdES processor exists.
            if (verifier != null) info.fdj = Ibh.K(verifier.XAdESForm);
            ((gl)info).D = IIh.BX(entry.HashAlgorithm);
            M(0, elw + ".BeforeValidateSignature.XMLVerifier", entry.Verifier);
            M(0, elw + ".BeforeValidateSignature.XAdESVerifier", verifier);
            SBXMLSec.TElXMLKeyInfoX509Data x509Data = null;
            SBX509.TElX509Certificate signingCert = null;
            for (int i = 0, last = entry.Verifier.Signature.KeyInfo.Count - 1; i <= last; i++) {
                if (entry.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data) {
                    x509Data = entry.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
                    if (x509Data.Certificate != null) signingCert = x509Data.Certificate;
                    else if (x509Data.CertStorage != null && x509Data.CertStorage.Count > 0) {
                        if (x509Data.CertStorage.ChainCount > 0) signingCert = x509Data.CertStorage[x509Data.CertStorage.get_Chains(0)];
                        else signingCert = x509Data.CertStorage[0];
                    }
                    if (signingCert != null) {
                        // If the certificate is the same as one already in emt, its position there
                        // goes to N and its subject to epm.
                        for (int j = 0, lastCert = emt.get_Count() - 1; j <= lastCert; j++) {
                            if (emt.Y(j).mI().SameCertificate(signingCert)) {
                                ((gl)info).N = j;
                                info.epm = signingCert.SubjectRDN.SaveToDNString();
                                break;
                            }
                        }
                        // The search stops at the first X509Data item that produced a certificate;
                        // items that produce none are passed over.
                        break;
                    }
                }
            }
            W(info, signingCert);
            bool[] validateSignatureRef = Ol.Ia(true);
            bool[] validateChainRef = Ol.Ia(true);
            N(index, info.eI(), info.eW(), info.eD(), info.et(), signingCert != null, validateSignatureRef, validateChainRef);
            bool validateSignature = Ol.IC(validateSignatureRef);
            bool validateChain = Ol.IC(validateChainRef);
            // With signature validation switched off, the result is 3 without a certificate and 1
            // with one, and the method returns before any event or chain check.
            if (!validateSignature) {
                if (signingCert == null) info.epn = 3;
                else info.epn = 1;
                return;
            }
            // epn starts from the entry's own Validity. When a XAdES processor exists, that value
            // is 0 and gs.f(info.m) holds, T runs without chain checking, and a false result
            // lowers epn to 2.
            info.epn = Ikm.Lb(entry.Validity);
            if (verifier != null) {
                M(0, elw + ".AfterPrepareVerifier.XAdESVerifier", verifier);
                if (info.epn == 0) {
                    d(verifier, info);
                    if (gs.f(info.m) && !T(verifier, index, info, false, false)) info.epn = 2;
                }
            } else d(verifier, info);
            bool[] cancelRef = Ol.Ia(false);
            L(index, info.eI(), info.eW(), info.eD(), info.et(), info.epn, cancelRef);
            if (Ol.IC(cancelRef)) gs.d();
            // Further checks run only on a signature that is still valid. The XAdES path goes
            // through T with chain validation when gs.f(info.m) holds; otherwise a plain chain
            // check goes through y, using the KeyInfo certificate storage when one was found. Each
            // path pairs f() with U() in finally.
            if (info.epn == 0) {
                if (gs.f(info.m)) {
                    M(0, elw + ".BeforeVerifyXAdES.XAdESVerifier", verifier);
                    f();
                    try {
                        T(verifier, index, info, validateChain, true);
                    } finally {
                        U();
                    }
                } else if (validateChain) {
                    f();
                    try {
                        if (x509Data != null) y(index, info, signingCert, x509Data.CertStorage);
                        else y(index, info, signingCert, null);
                    } finally {
                        U();
                    }
                }
            }
        }

        /// <summary>
        /// Validates a standalone ASiC timestamp, giving info form code 1 and the hash algorithm
        /// from the timestamp's TSP info. The signature check uses container.Validate and turns any
        /// exception into validity 4. The chain check builds its own validator, seeded with the
        /// timestamp's certificates, and validates at the timestamp's time.
        /// </summary>
        protected void ValidateTimestampEntry(int index, IkD info, SBASiCContainer.TElASiCTimestamp timestamp) {
            // These stay at cvChainUnvalidated and 0 when no signer certificate can be found, and
            // are stored in info.I and info.Q either way.
            SBX509.TSBCertificateValidity chainValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
            int chainReason = 0;
            epf = info;
            info.eR();
            f();
            info.fdj = 1;
            ((gl)info).D = IIh.BX(timestamp.TSPInfo.HashAlgorithm);
            SBX509.TElX509Certificate signerCert = Z(timestamp.TSPInfo.GetSignerID());
            bool[] validateSignatureRef = Ol.Ia(true);
            bool[] validateChainRef = Ol.Ia(true);
            N(index, info.eI(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(),
                timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), signerCert != null, validateSignatureRef, validateChainRef);
            bool validateSignature = Ol.IC(validateSignatureRef);
            bool validateChain = Ol.IC(validateChainRef);
            bool[] cancelRef;
            if (validateSignature) {
                try {
                    SBASiCContainer.TSBASiCSignatureValidity validity = container.Validate(timestamp);
                    info.epn = Ikm.Lb(validity);
                } catch (Exception) {
                    info.epn = 4;
                }
                cancelRef = Ol.Ia(false);
                L(index, info.eI(), timestamp.TSPInfo.GetSignerIssuerRDN(), timestamp.TSPInfo.GetSignerSerialNumber(),
                    timestamp.TSPInfo.GetSignerSubjectKeyIdentifier(), info.epn, cancelRef);
                if (Ol.IC(cancelRef)) gs.d();
            }
            if (validateChain) {
                SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
                try {
                    f();
                    T(validator);
                    eoe.j(validator);
                    validator.LookupCRLByNameIfDPNotPresent = true;
                    validator.AddKnownCertificates(timestamp.TSPInfo.Certificates);
                    M(0, elw + ".BeforeValidateTimestamp.Validator", validator);
                    if (signerCert != null)
                        validator.Validate(signerCert, (SBCustomCertStorage.TElCustomCertStorage)null, eng, timestamp.TSPInfo.Time, ref chainValidity, ref chainReason);
                    else if (emi != null) {
                        signerCert = timestamp.TSPInfo.GetSignerCertificate((SBCustomCertStorage.TElCustomCertStorage)emq);
                        if (signerCert != null)
                            validator.Validate(signerCert, (SBCustomCertStorage.TElCustomCertStorage)null, eng, timestamp.TSPInfo.Time, ref chainValidity, ref chainReason);
                    }
                    info.I = IIh.h(chainValidity);
                    info.Q = IIh.l(chainReason);
                    info.epo = validator.InternalLogger.Log.Text;
                } finally {
                    // eoe.P and Ol.f run even when validation throws, balancing the earlier eoe.j
                    // call.
                    eoe.P(validator);
                    object obj = validator;
                    Ol.f(ref obj);
                    validator = (SBCertValidator.TElX509CertificateValidator)obj;
                }
                string subject;
                if (signerCert != null) subject = signerCert.SubjectRDN.SaveToDNString();
                else subject = "";
                cancelRef = Ol.Ia(false);
                u(index, info.eI(), subject, info.p_, info.ex(), cancelRef);
                if (Ol.IC(cancelRef)) gs.d();
            } else info.I = 3;
        }

        /// <summary>
        /// Reads the two property names this class owns, UseUTF8Filenames and Overwrite, formatted
        /// through am(); every other name goes to the base class.
        /// </summary>
        protected override string Dk(string name) {
            if (Ol.E(name, "UseUTF8Filenames")) return am().aX(useUTF8Filenames);
            else if (Ol.E(name, "Overwrite")) return am().aX(overwrite);
            else return base.Dk(name);
        }

        /// <summary>
        /// Writes those two properties, parsing value through am(); any other name goes to the base
        /// class.
        /// </summary>
        protected override void I(string name, string value) {
            if (Ol.E(name, "UseUTF8Filenames")) useUTF8Filenames = am().aw(value);
            else if (Ol.E(name, "Overwrite")) overwrite = am().aw(value);
            else base.I(name, value);
        }

        /// <summary>
        /// Runs the base reset first, then this class's own defaults.
        /// </summary>
        protected override void aO() {
            base.aO();
            ResetState();
        }

        /// <summary>
        /// entries is created before ResetState because ResetState clears it. updateMode and
        /// fileSystemAdapter are set only here, and ResetState leaves them alone.
        /// </summary>
        public Ikf(object owner, object context) : base(owner, context) {
            container = null;
            updateMode = false;
            fileSystemAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            tempStream = null;
            inputStream = null;
            entries = new IaO();
            entries.g(true);
            ResetState();
        }

        /// <summary>
        /// Hands the adapter, scratch stream, entry list and container to Ol.f, then lets the base
        /// class finish.
        /// </summary>
        public override void av() {
            object obj = fileSystemAdapter;
            Ol.f(ref obj);
            fileSystemAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)obj;
            obj = tempStream;
            Ol.f(ref obj);
            tempStream = (MemoryStream)obj;
            obj = entries;
            Ol.f(ref obj);
            entries = (IaO)obj;
            obj = container;
            Ol.f(ref obj);
            container = (SBASiCContainer.TElASiCContainer)obj;
            base.av();
        }

        /// <summary>
        /// Starts an edit session. It opens the container, loads its entries and signature records,
        /// validates them when eou is set and at least one record exists, and fires
        /// ContainerLoaded. editMode becomes true only after all of these succeed; any failure
        /// closes the document and rethrows.
        /// </summary>
        public void up() {
            if (editMode) Ol.C(0x100003, "The component is already in edit mode");
            // Os exceptions pass through unchanged, and any other exception, including one
            // rethrown after closing, goes to yW.i with "Operation failed"; i, h, s and o follow
            // the same pattern.
            try {
                try {
                    emc = Ol.V();
                    OpenDocument();
                    LoadEntries();
                    LoadSignatures();
                    if (eou && epb.get_Count() > 0) ValidateSignatures();
                    NotifyContainerLoaded();
                    editMode = true;
                } catch (Exception) {
                    CloseDocument(false);
                    throw;
                }
            }
            catch (Os) {
                throw;
            }
            catch (Exception ex) {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Ends an edit session, first saving to the configured output when save is true. editMode
        /// is cleared and ReleaseResources runs even if closing throws.
        /// </summary>
        public void i(bool save) {
            if (container == null) Ol.C(0x100003, "The document is not opened");
            if (!editMode) Ol.C(0x100003, "The component is not in edit mode");
            try {
                emc = Ol.V();
                if (save) {
                    M(0, elw + ".BeforeSign.ASiCContainer", container);
                    SaveContainer(container, updateMode);
                }
                try {
                    CloseDocument(save);
                } finally {
                    editMode = false;
                    ReleaseResources();
                }
            }
            catch (Os) {
                throw;
            }
            catch (Exception ex) {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Validates one signature chosen by name. gs.j and epb.q map the name to a flattened
        /// position, a negative result goes to gs.A(), and ValidateSignature then checks the
        /// bounds.
        /// </summary>
        public void h(string signatureName) {
            if (container == null) Ol.C(0x100003, "The document is not opened");
            try {
                int index = epb.q(gs.j(signatureName));
                if (index < 0) gs.A();
                ValidateSignature(index);
            }
            catch (Os) {
                throw;
            }
            catch (Exception ex) {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Extracts the single archive entry at path into extractionPath, with skipExtraction
        /// cleared so the extraction events fire. A directory or a missing path is reported with
        /// code 0x100007.
        /// </summary>
        public void s(string path) {
            if (container == null) Ol.C(0x100003, "The document is not opened");
            try {
                skipExtraction = false;
                try {
                    SBArcZip.TElZipArchiveDirectoryEntry entry = container.Directory.EntryWithPath(path);
                    if (entry != null) {
                        if (entry.IsDirectory) Ol.C(0x100007, "The archive entry is a directory");
                        else container.Extract(entry, extractionPath);
                    } else Ol.C(0x100007, "The specified file was not found in archive");
                } finally {
                    skipExtraction = true;
                }
            }
            catch (Os) {
                throw;
            }
            catch (Exception ex) {
                yW.i(ex, "Operation failed");
            }
        }

        /// <summary>
        /// Extracts the files listed directly in the container's root directory into
        /// extractionPath, skipping folders and the entry named mimetype. When Ol.h(signatureName)
        /// is true every such file is taken; otherwise only files whose names appear in the named
        /// record's ghb list are taken.
        /// </summary>
        public void o(string signatureName) {
            if (container == null) Ol.C(0x100003, "The document is not opened");
            try {
                if (Ol.h(signatureName)) {
                    skipExtraction = false;
                    try {
                        for (int i = 0, last = container.Directory.EntriesCount - 1; i <= last; i++) {
                            SBArcZip.TElZipArchiveDirectoryEntry entry = container.Directory[i];
                            if (!entry.IsDirectory && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))
                                container.Extract(entry, extractionPath);
                        }
                    } finally {
                        skipExtraction = true;
                    }
                } else {
                    int index = epb.q(gs.j(signatureName));
                    if (index < 0) gs.A();
                    if (index < 0 || index >= epb.get_Count()) Ol.j(index, "Index out of bounds");
                    IkD info = uL().B(index);
                    skipExtraction = false;
                    try {
                        for (int i = 0, last = container.Directory.EntriesCount - 1; i <= last; i++) {
                            SBArcZip.TElZipArchiveDirectoryEntry entry = container.Directory[i];
                            if (!entry.IsDirectory && !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") &&
                                info.ghb.IndexOf(entry.FileName) >= 0) container.Extract(entry, extractionPath);
                        }
                    } finally {
                        skipExtraction = true;
                    }
                }
            }
            catch (Os) {
                throw;
            }
            catch (Exception ex) {
                yW.i(ex, "Operation failed");
            }
        }

        public IkR uu() {
            return uL();
        }

        public override Of.BM am() {
            return tK.Instance;
        }

        /// <summary>
        /// Validates one CMS timestamp of a CAdES signature and reports through s, after B lets a
        /// handler clear the signature or chain flag. When the timestamp itself validates,
        /// signature validity comes from its first signer; otherwise it is 2 when TSP info exists
        /// and 4 when it does not. The chain check uses the timestamp's own certificates at moment
        /// eoa.
        /// </summary>
        private void ValidateCMSTimestamp(SBCMS.TElCMSTimestamp timestamp, int timestampType, IkD info) {
            bool validateSignature = true;
            bool validateChain = true;
            B(timestamp.Info, timestampType, ref validateSignature, ref validateChain);
            if (validateSignature) {
                int signatureValidity;
                if (timestamp.Validate()) signatureValidity = Ikm.LF(timestamp[0].Validate());
                else if (timestamp.Info != null) signatureValidity = 2;
                else signatureValidity = 4;
                SBX509.TElX509Certificate signerCert = timestamp.Info != null ? Z(timestamp.Info.GetSignerID()) : null;
                SBX509.TSBCertificateValidity chainValidity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
                int chainReason = 0;
                if (validateChain && signerCert != null) {
                    SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
                    try {
                        eoe.j(validator);
                        T(validator);
                        validator.LookupCRLByNameIfDPNotPresent = true;
                        validator.Validate(signerCert, timestamp.Info.Certificates, eng, eoa, ref chainValidity, ref chainReason);
                        s(timestamp.Info, validator, signatureValidity, chainValidity, chainReason);
                        eoe.P(validator);
                    } finally {
                        object obj = validator;
                        Ol.f(ref obj);
                        validator = (SBCertValidator.TElX509CertificateValidator)obj;
                    }
                } else {
                    // A missing signer certificate is reported with chain reason 32 and an
                    // unvalidated chain.
                    if (signerCert == null) chainReason = 32;
                    s(timestamp.Info, null, signatureValidity, chainValidity, chainReason);
                }
                // Only a timestamp with TSP info, a valid signature, and either no chain check or
                // a cvOk chain can move epq, and epq keeps the earlier time. Example: with epq at
                // T2 and a timestamp at T1 before T2, epq becomes T1. When Ol.C(info.epq) is true,
                // the timestamp time is taken outright.
                if (timestamp.Info != null && signatureValidity == 0 &&
                    (!validateChain || chainValidity == SBX509.TSBCertificateValidity.cvOk)) {
                    if (!Ol.C(info.epq)) {
                        if (SBDateUtils.__Global.DateTimeBefore(timestamp.Info.Time, info.epq)) info.epq = timestamp.Info.Time;
                    } else info.epq = timestamp.Info.Time;
                }
            }
        }

        /// <summary>
        /// Singleton descriptor for Ikf: az reports the type, y constructs a new Ikf for an owner
        /// and context, and LN and LD only call the base class. Instance is created once by the
        /// static constructor and returned by am().
        /// </summary>
        public class tK : IIO.Bz {
            internal static readonly Ikf.tK Instance;

            public tK() {
            }

            public override Type az() {
                return typeof(Ikf);
            }

            static tK() {
                Instance = new Ikf.tK();
            }

            public override object y(object owner, object context) {
                return new Ikf(owner, context);
            }

            public override void LN() {
                base.LN();
            }

            public override void LD() {
                base.LD();
            }
        }
    }
}
