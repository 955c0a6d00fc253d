namespace sbx200m
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.Versioning;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    using sbx200m;
    using SBArcZip;
    using SBASiCContainer;
    using SBCAdES;
    using SBCertValidator;
    using SBCMS;
    using SBCustomCertStorage;
    using SBCustomFSAdapter;
    using SBDC;
    using SBDCSec;
    using SBDiskFSAdapter;
    using SBPublicKeyCrypto;
    using SBStringList;
    using SBTSPClient;
    using SBX509;
    using SBXMLAdESIntf;
    using SBXMLCore;
    using SBXMLSec;
    using SBXMLSig;

    [lO("ASiCSigner", 8193, "")]
    public class WOh : lA
    {
        // Fields
        protected WOQ O;
        /// <summary>
        /// Used by s to expand wildcard entries of ekd; its PathSeparator decides where the
        /// directory part of a mask ends.
        /// </summary>
        protected TElDiskFileSystemAdapter ekc;
        /// <summary>
        /// Input document paths, possibly with * or ? masks. v fills it from a comma- or
        /// semicolon-separated string, and r joins it back with semicolons.
        /// </summary>
        protected TElStringList ekd;
        protected string eke;
        /// <summary>
        /// Output container file name; an existing file with this name is refused unless it is also
        /// the input name.
        /// </summary>
        protected string ekf;
        /// <summary>
        /// Input stream, used by o only when eke is empty and X holds no bytes.
        /// </summary>
        protected Stream ekg;
        protected Stream ekh;
        /// <summary>
        /// Bytes of an input container; when eke is empty, o copies them into ekk and opens that in
        /// preference to ekg.
        /// </summary>
        protected byte[] X;
        /// <summary>
        /// Receives the compressed container when neither ekf nor ekh names an output; L returns
        /// it.
        /// </summary>
        protected byte[] eki;
        /// <summary>
        /// Document bytes added to the container as one entry named by A. s marks this entry with
        /// an empty string in the document list.
        /// </summary>
        protected byte[] Q;
        /// <summary>
        /// Name under which Q is stored; Q is left out unless both Q and A are non-empty.
        /// </summary>
        protected string A;
        protected string ekj;
        /// <summary>
        /// Backs gv_, exposed as the TempPath named setting.
        /// </summary>
        protected string W;
        /// <summary>
        /// Reused for every load from X: o empties it, copies X in and rewinds it before the
        /// container opens it.
        /// </summary>
        protected MemoryStream ekk;
        /// <summary>
        /// When a new container is created, this selects the extended ASiC form. It also makes c
        /// add a manifest that references the data entries and links it to the new signature or
        /// timestamp.
        /// </summary>
        protected bool ekl;
        /// <summary>
        /// Signature type: 1 adds a CAdES signature, 2 a XAdES signature and 3 a timestamp. oI
        /// checks for these values, and the constructor starts at 1.
        /// </summary>
        protected int ekm;
        /// <summary>
        /// Level code, checked by oo to lie in 0..22. l maps it to a CAdES creation call, and s
        /// passes it to eku through WOk.E.
        /// </summary>
        protected int ekn;
        /// <summary>
        /// Its L member is what c passes as the signing certificate to AddSignatureEntry and
        /// AddXAdESSignature. Plain signing requires it, and oC stores a copy rather than the
        /// caller's object.
        /// </summary>
        protected kQ eko;
        /// <summary>
        /// Owned collection that oA loads and that c copies into the temporary memory certificate
        /// storage through RD.a.
        /// </summary>
        protected kk ekp;
        /// <summary>
        /// Either null or the same object as ekp; Gq returns it, so callers see null after
        /// oA(null).
        /// </summary>
        protected kk ekq;
        protected string ekr;
        /// <summary>
        /// Content type as a dotted OID string; l converts it with StrToOID, or uses an empty array
        /// when it is empty.
        /// </summary>
        protected string k;
        /// <summary>
        /// Reference hash algorithm name for manifests and XAdES references. When lj.MA(n) holds, c
        /// reuses the signing hash value instead.
        /// </summary>
        protected string n;
        /// <summary>
        /// MIME type passed with each manifest reference that c adds.
        /// </summary>
        protected string h;
        /// <summary>
        /// UseUTF8Filenames value given to each container created by q; true by default.
        /// </summary>
        protected bool j;
        /// <summary>
        /// GenerateMetaInfEntry value given to each container created by q; true by default.
        /// </summary>
        protected bool eks;
        /// <summary>
        /// ASiCOptions bits given to each container created by q. Named access converts them with
        /// WOk.J and WOk.y.
        /// </summary>
        protected int ekt;
        /// <summary>
        /// Shared helper holding timestamp, validation and policy settings. Most G* and o*
        /// accessors forward to it, and c, hb, hv and hd call eku.MZ() in their finally blocks.
        /// </summary>
        protected WFn eku;
        /// <summary>
        /// Flat index of the signature entry that hb and hd work on; negative values are refused
        /// before the search starts.
        /// </summary>
        protected int u;
        /// <summary>
        /// Remote and asynchronous signing settings. Values read from it choose the request
        /// encoding (RR 3 or 4 wraps requests through Zk.J, and RR 4 also selects JSON for async
        /// state) and the signing method (U).
        /// </summary>
        protected Zp ekv;
        /// <summary>
        /// Async state produced by InitiateAsyncSign in V or by the Create*Async calls in l; qk
        /// serializes it and then hands it to lj.MY.
        /// </summary>
        protected TElDCAsyncState ekw;
        /// <summary>
        /// Asynchronous flag of the current c call; l reads it to choose between the Create*Async
        /// calls and local creation.
        /// </summary>
        protected bool ekx;
        /// <summary>
        /// External flag of the current c call; s and l read it to switch the signers into remote
        /// signing.
        /// </summary>
        protected bool eky;
        /// <summary>
        /// Document ID placed in asynchronous parameters and used again to parse replies in hv and
        /// hK.
        /// </summary>
        protected string ekz;
        /// <summary>
        /// Signing option bits forced on: ApplySigningOption adds each bit set here to a
        /// signature's SigningOptions.
        /// </summary>
        protected int ela;
        /// <summary>
        /// Signing option bits forced off. r keeps ela and elb disjoint, so a bit in neither leaves
        /// the signature's own value unchanged.
        /// </summary>
        protected int elb;

        // Methods
        protected TElASiCContainer q()
        {
            // Each operation gets a fresh container configured from j, eks and ekt. The two event
            // handlers attached here route the container into l for CAdES signing and into s for
            // XAdES preparation.
            TElASiCContainer container = new TElASiCContainer((SBBaseClasses.TSBComponentBase) null) {
                UseUTF8Filenames = this.j,
                GenerateMetaInfEntry = this.eks,
                ASiCOptions = this.ekt
            };
            container.OnPrepareXAdESSignature += new TSBASiCXAdESPrepareSignatureEvent(this.s);
            container.OnExternalCAdESSign += new TSBASiCCAdESExternalSignEvent(this.l);
            this.eku.f();
            this.eku.y();
            return container;
        }

        /// <summary>
        /// Copies validation and remote-signing settings onto a CAdES processor. l uses it for
        /// signing with eky as remoteSigning, and hd uses it for upgrades with remoteSigning false.
        /// </summary>
        protected void J(TElCAdESSignatureProcessor processor, bool remoteSigning)
        {
            // Any non-zero revocation check option turns PerformRevocationCheck on.
            processor.PerformRevocationCheck = this.gz_ != 0;
            processor.ForceCompleteChainValidation = this.eku.Sp();
            processor.IgnoreChainValidationErrors = this.eku.SI();
            processor.OfflineMode = this.eku.Sj();
            processor.GracePeriod = this.eku.Sx();
            // Bit 0x80 is tri-state: in ela it forces SigningCertificateV2 on, in elb it forces it
            // off, and in neither the processor keeps its own value.
            if ((this.ela & 0x80) == 0x80)
            {
                processor.ForceSigningCertificateV2 = true;
            }
            else if ((this.elb & 0x80) == 0x80)
            {
                processor.ForceSigningCertificateV2 = false;
            }
            this.eku.f();
            this.eku.y();
            processor.TrustedCertificates = this.eku.x();
            // The prepared and finished hooks pass chain validation through eku (b and H), and
            // OnBeforeSign applies the ela/elb option bits through U and g.
            processor.OnCertValidatorPrepared += new TSBCAdESCertValidatorPreparedEvent(this.b);
            processor.OnCertValidatorFinished += new TSBCAdESCertValidatorFinishedEvent(this.H);
            processor.OnBeforeSign += new TSBCAdESBeforeSignEvent(this.U);
            if (remoteSigning)
            {
                // rb() returns ekv. A method value of 1 requests a CMS result from the remote
                // signer and 0 a PKCS#1 value; anything else reaches the 'Unsupported async sign
                // method' call.
                if (this.rb().U() == 1)
                {
                    processor.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstCMS;
                }
                else if (this.rb().U() == 0)
                {
                    processor.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    lj.H(0x100002, "Unsupported async sign method");
                }
                // The same ExternalHashCalculation value later decides which InputIsHash flag T
                // writes into the request.
                processor.RemoteSigningParams.ExternalHashCalculation = this.ekv.Rx();
                // OnRemoteSign is answered by I(object, byte[], ref byte[]), which passes the
                // processor to T and so to the owner's ExternalSign event.
                processor.OnRemoteSign += new TSBCAdESRemoteSignEvent(this.I);
                processor.RemoteSigningMode = true;
            }
        }

        /// <summary>
        /// Builds the list of documents to add: masks are expanded through ekc, plain paths must
        /// exist on disk, and an empty string stands for the in-memory Q document. allowEmpty is
        /// true when an existing container is being extended, and then no new documents are
        /// required.
        /// </summary>
        protected TElStringList s(bool allowEmpty)
        {
            byte[] data = this.Q;
            int dataLength = ((data != null) ? data.Length : 0);
            // Early check before any enumeration: no paths and no Q bytes means nothing could be
            // added.
            if (!allowEmpty && (this.ekd.Count == 0) && (dataLength == 0))
            {
                lj.H(0x100002, "No source data files");
            }
            TElStringList list = new TElStringList();
            object disposable;
            int count = this.ekd.Count;
            for (int index = 0; index < count; index++)
            {
                string path = this.ekd[index];
                // A * or ? anywhere in the entry marks it as a mask to expand rather than a file
                // name.
                if ((SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0))
                {
                    string directory;
                    string mask;
                    int separator = SBStrUtils.__Global.StringLastIndexOf(path, this.ekc.PathSeparator);
                    if (separator >= 0)
                    {
                        directory = SBStrUtils.__Global.StringSubstring(path, 0, (separator + 1));
                        mask = SBStrUtils.__Global.StringSubstring(path, (separator + 1));
                    }
                    else
                    {
                        directory = "";
                        mask = path;
                    }
                    TElVFSEntryInformationList entries = null;
                    try
                    {
                        // The false argument asks for a non-recursive listing. A non-zero result
                        // goes, with the enumeration message, to lj.H after the partial list has
                        // been handed to lj.MY.
                        int result = this.ekc.EnumDirectoryEntries(directory, mask, false, out entries);
                        if (result != 0)
                        {
                            disposable = list;
                            lj.MY(ref disposable);
                            list = (TElStringList) disposable;
                            lj.H(result, "Failed to enumerate directory");
                        }
                        int entryCount = entries.Count;
                        for (int entry = 0; entry < entryCount; entry++)
                        {
                            // Only plain files are collected, so directories matching the mask are
                            // skipped. A mask that matches nothing adds nothing and is caught only
                            // by the final count check.
                            if (entries[entry].FileType == TSBFileType.ftFile)
                            {
                                list.Add(entries[entry].FullName);
                            }
                        }
                    }
                    finally
                    {
                        disposable = entries;
                        lj.MY(ref disposable);
                        entries = (TElVFSEntryInformationList) disposable;
                    }
                }
                else if (File.Exists(path))
                {
                    list.Add(path);
                }
                else
                {
                    disposable = list;
                    lj.MY(ref disposable);
                    list = (TElStringList) disposable;
                    lj.H(0x1000005, "The input file does not exist");
                }
            }
            byte[] buffer = this.Q;
            int bufferLength = ((buffer != null) ? buffer.Length : 0);
            // Q is represented by an empty string so that c can tell it apart from real paths.
            // Bytes in Q without a name in A are not added.
            if ((bufferLength > 0) && (this.A != null) && (this.A.Length > 0))
            {
                list.Add("");
            }
            // A second check after expansion, because every mask may have matched no files.
            if (!allowEmpty && (list.Count == 0))
            {
                disposable = list;
                lj.MY(ref disposable);
                list = (TElStringList) disposable;
                lj.H(0x100002, "No source data files");
            }
            return list;
        }

        /// <summary>
        /// Loads an existing container into the given one after checking that an input is named,
        /// that a file name and a stream are not both set, and that the output does not clash with
        /// an existing file.
        /// </summary>
        protected void o(TElASiCContainer container)
        {
            // X counts as input only when it has at least one byte.
            if (lj.MA(this.eke) && (this.ekg == null) && ((this.X == null) || (this.X.Length == 0)))
            {
                lj.H(0x100002, "Neither input filename nor an input stream have been provided");
            }
            // X together with a file name or a stream is not rejected here. When opening, eke is
            // used first, then X, then ekg.
            if (!SBStrUtils.__Global.StringIsEmpty(this.eke) && (this.ekg != null))
            {
                lj.H(0x100002, "Either input filename or input stream should be specified, but not both");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.eke) && !File.Exists(this.eke))
            {
                lj.H(0x1000005, "The input file does not exist");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.ekf) && (this.ekh != null))
            {
                lj.H(0x100002, "Either output filename or output stream should be specified, but not both");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.ekf) && File.Exists(this.ekf) && !SBStrUtils.__Global.StringEquals(this.eke, this.ekf))
            {
                lj.H(0x1000006, "The output file with this name already exists");
            }
            this.eki = lj.E(this.eki, 0);
            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(this.eke))
                {
                    if ((this.X != null) && (this.X.Length > 0))
                    {
                        // ekk is reused across calls. Truncating before writing drops bytes left
                        // from an earlier, longer X, and rewinding to 0 lets Open read from the
                        // start.
                        this.ekk.SetLength(0L);
                        this.ekk.Write(this.X, 0, ((this.X != null) ? this.X.Length : 0));
                        this.ekk.Position = 0L;
                        container.Open(this.ekk);
                    }
                    else
                    {
                        container.Open(this.ekg);
                    }
                }
                else
                {
                    // The second argument is true exactly when the input and output names differ.
                    container.Open(this.eke, !SBStrUtils.__Global.StringEquals(this.eke, this.ekf));
                }
            }
            catch (Exception exception)
            {
                // Any load failure goes to el.c together with this message.
                el.c(exception, "Failed to load the ASiC container");
            }
        }

        /// <summary>
        /// Writes the container to the first output that is set: ekf (in place when it equals eke),
        /// else ekh, else a temporary memory stream whose bytes el.b stores into eki.
        /// </summary>
        protected void I(TElASiCContainer container)
        {
            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(this.ekf))
                {
                    if (this.ekh == null)
                    {
                        // A new stream per call means eki holds only this run's output; the stream
                        // goes to lj.MY afterwards.
                        MemoryStream stream = new MemoryStream();
                        try
                        {
                            container.Compress(stream);
                            this.eki = el.b(stream);
                        }
                        finally
                        {
                            object disposable = stream;
                            lj.MY(ref disposable);
                            stream = (MemoryStream) disposable;
                        }
                    }
                    else
                    {
                        container.Compress(this.ekh);
                    }
                }
                else if (SBStrUtils.__Global.StringEquals(this.eke, this.ekf))
                {
                    // Input and output name the same file, so the container is written back to the
                    // file it was opened from.
                    container.Compress();
                }
                else
                {
                    container.Compress(this.ekf);
                }
            }
            catch (Exception exception)
            {
                el.c(exception, "Failed to compress the ASiC container");
            }
        }

        /// <summary>
        /// Shared body of Sign, SignExternal and SignAsyncBegin. It validates the settings,
        /// collects the documents, creates or loads the container, adds one signature or timestamp
        /// and writes the result. The flags go into eky and ekx first because the callbacks l and s
        /// read these fields rather than parameters.
        /// </summary>
        protected void c(bool external, bool asynchronous)
        {
            this.eky = external;
            this.ekx = asynchronous;
            if (this.ekm == 0)
            {
                lj.H(0x100002, "The signature type is not set");
            }
            // Timestamps (type 3) need no level; CAdES and XAdES need a non-zero one.
            if ((this.ekn == 0) && (this.ekm != 3))
            {
                lj.H(0x100002, "The level is not set");
            }
            bool flag;
            // Forbidden pairs are CAdES with level 22 (0x16) and XAdES with levels 9 to 12. For
            // example, type 2 with level 10 sets flag and is refused, while type 2 with level 13
            // passes.
            if ((this.ekm == 1) && (this.ekn == 0x16))
            {
                flag = true;
            }
            else if (this.ekm == 2)
            {
                flag = (this.ekn == 9) || (this.ekn == 10) || (this.ekn == 11) || (this.ekn == 12);
            }
            else
            {
                flag = false;
            }
            if (flag)
            {
                lj.H(0x100002, "The selected level cannot be used with the signature type");
            }
            // Timestamp-only operations cannot be combined with external or asynchronous signing.
            if ((external || asynchronous) && (this.ekm == 3))
            {
                lj.H(0x100002, "The operation is not supported for this signature type");
            }
            // The same input and output checks as in o are repeated here, because a newly created
            // container never goes through o.
            if (!SBStrUtils.__Global.StringIsEmpty(this.eke) && (this.ekg != null))
            {
                lj.H(0x100002, "Either input filename or input stream should be specified, but not both");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.eke) && !File.Exists(this.eke))
            {
                lj.H(0x1000005, "The input file does not exist");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.ekf) && (this.ekh != null))
            {
                lj.H(0x100002, "Either output filename or output stream should be specified, but not both");
            }
            if (!SBStrUtils.__Global.StringIsEmpty(this.ekf) && File.Exists(this.ekf) && !SBStrUtils.__Global.StringEquals(this.eke, this.ekf))
            {
                lj.H(0x1000006, "The output file with this name already exists");
            }
            // A certificate with a private key is required only for ordinary local CAdES or XAdES
            // signing. External and asynchronous modes obtain the signature value through
            // callbacks, and timestamps use none.
            if (!this.eky && !asynchronous && (this.ekm != 3))
            {
                if ((this.eko == null) || (this.eko.L == null))
                {
                    lj.H(0x100002, "Certificate is required");
                }
                if (!this.eko.L.PrivateKeyExists)
                {
                    lj.H(0x100005, "The certificate does not have an associated private key");
                }
            }
            // hasInput is true when an existing container will be loaded. s then accepts an empty
            // document list, so a signature can be added over the container's existing content.
            bool hasInput = !SBStrUtils.__Global.StringIsEmpty(this.eke) || (this.ekg != null) || ((this.X != null) && (this.X.Length > 0));
            TElStringList list = this.s(hasInput);
            object disposable;
            try
            {
                TElASiCContainer container = this.q();
                // Only asynchronous XAdES needs this extra hook; V starts the asynchronous request
                // with InitiateAsyncSign.
                if (asynchronous)
                {
                    container.OnExternalXAdESSign += new TSBASiCXAdESExternalSignEvent(this.V);
                }
                TElMemoryCertStorage storage = new TElMemoryCertStorage((System.ComponentModel.Component) null);
                try
                {
                    try
                    {
                        int index;
                        int count;
                        TElASiCManifest manifest;
                        TElZipArchiveDirectoryEntry entry;
                        // With no input of any kind, a new container is built and its form follows
                        // ekl.
                        if (SBStrUtils.__Global.StringIsEmpty(this.eke) && (this.ekg == null) && ((this.X == null) || (this.X.Length == 0)))
                        {
                            container.CreateContainer();
                            if (this.ekl)
                            {
                                container.SignatureForm = TSBASiCSignatureForm.asfExtended;
                            }
                            else
                            {
                                container.SignatureForm = TSBASiCSignatureForm.asfSimple;
                                // The simple form holds a single document, so a list of two or
                                // more is refused.
                                if (list.Count > 1)
                                {
                                    lj.H(0x100002, "ASiC-S can only be used with a single input document");
                                }
                            }
                        }
                        else
                        {
                            this.o(container);
                            // A loaded simple-form container is refused as soon as the document
                            // list contains any entry.
                            if ((container.SignatureForm == TSBASiCSignatureForm.asfSimple) && (list.Count > 0))
                            {
                                lj.H(0x100002, "ASiC-S can only be used with a single input document");
                            }
                        }
                        count = list.Count;
                        for (index = 0; index < count; index++)
                        {
                            // Non-empty entries are file paths; the empty entry added by s stands
                            // for Q, stored under the name A.
                            if (!SBStrUtils.__Global.StringIsEmpty(list[index]))
                            {
                                container.Add(list[index]);
                            }
                            else if ((this.Q != null) && (this.Q.Length > 0) && (this.A != null) && (this.A.Length > 0))
                            {
                                container.Add(this.Q, 0, ((this.Q != null) ? this.Q.Length : 0), this.A);
                            }
                        }
                        // Certificates from ekp go into the temporary storage that is passed along
                        // with the signing certificate.
                        RD.a(this.ekp, storage, true);
                        // The reference hash falls back to the signing hash value when n is unset
                        // per lj.MA. For example, ekr SHA256 with empty n gives both variables the
                        // same value.
                        int hashAlgorithm = Zk.Dh(this.ekr);
                        int refHashAlgorithm;
                        if (!lj.MA(this.n))
                        {
                            refHashAlgorithm = Zk.Dh(this.n);
                        }
                        else
                        {
                            refHashAlgorithm = hashAlgorithm;
                        }
                        // Type 1 adds one CAdES signature entry and sets its digest algorithm. In
                        // extended form, a CAdES manifest referencing the data entries is added
                        // and linked to that signature.
                        if (this.ekm == 1)
                        {
                            TElASiCCAdESSignature cadesSignature = container.AddCAdESSignature();
                            int entryIndex = cadesSignature.AddSignatureEntry(this.eko.L, storage);
                            cadesSignature.CMSMessage[entryIndex].DigestAlgorithm = hashAlgorithm;
                            if (this.ekl)
                            {
                                manifest = container.AddManifest(TSBASiCSignatureType.astCAdES);
                                manifest.HashAlgorithm = refHashAlgorithm;
                                count = container.Directory.EntriesCount;
                                for (index = 0; index < count; index++)
                                {
                                    entry = container.Directory[index];
                                    // The mimetype and META-INF entries are skipped. The owner
                                    // gets an AddReference notification with the path of each
                                    // referenced entry before it is added.
                                    if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
                                    {
                                        if (this.O != null)
                                        {
                                            this.O.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, this.h);
                                    }
                                }
                                manifest.Signature = cadesSignature;
                            }
                        }
                        else if (this.ekm == 2)
                        {
                            // Type 2 creates the XAdES signature from the certificate, the
                            // storage, the signature method that uF.a gives for the hash value,
                            // and the reference hash. The last signature entry is the one just
                            // added.
                            TElASiCXAdESSignature xadesSignature = container.AddXAdESSignature(this.eko.L, storage, uF.a(this.eko.L, hashAlgorithm, false), refHashAlgorithm);
                            TElASiCXAdESSignatureEntry signatureEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
                            if (this.ekl)
                            {
                                manifest = container.AddManifest(TSBASiCSignatureType.astXAdES);
                                manifest.HashAlgorithm = refHashAlgorithm;
                                count = container.Directory.EntriesCount;
                                for (index = 0; index < count; index++)
                                {
                                    entry = container.Directory[index];
                                    if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
                                    {
                                        if (this.O != null)
                                        {
                                            this.O.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, this.h);
                                        // XAdES entries reference each data entry directly as well
                                        // as through the manifest.
                                        signatureEntry.AddReference(entry);
                                    }
                                }
                                manifest.Signature = xadesSignature;
                            }
                        }
                        else if ((this.ekm == 3) && !SBStrUtils.__Global.StringIsEmpty(this.eku.aj()))
                        {
                            // Type 3 adds a timestamp only when eku has a timestamp server (the
                            // value rS returns). When none is set, no signature or timestamp is
                            // added, but new documents are still written.
                            this.eku.aQ();
                            TElASiCTimestamp timestamp = container.AddTimestamp(this.eku.aI());
                            if (this.ekl)
                            {
                                manifest = container.AddManifest();
                                manifest.HashAlgorithm = refHashAlgorithm;
                                count = container.Directory.EntriesCount;
                                for (index = 0; index < count; index++)
                                {
                                    entry = container.Directory[index];
                                    if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
                                    {
                                        if (this.O != null)
                                        {
                                            this.O.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, this.h);
                                    }
                                }
                                manifest.Signature = timestamp;
                            }
                        }
                        this.E(0, "ASiCSigner.BeforeSign.ASiCContainer", container);
                        this.I(container);
                        container.Close();
                    }
                    catch (jW)
                    {
                        throw;
                    }
                    catch (Exception exception)
                    {
                        el.Al(exception);
                    }
                }
                finally
                {
                    // Cleanup runs in order: storage, then eku.MZ(), then the container. The
                    // document list sits in the outer finally, so it is handled even when creating
                    // the container fails.
                    disposable = storage;
                    lj.MY(ref disposable);
                    storage = (TElMemoryCertStorage) disposable;
                    this.eku.MZ();
                    disposable = container;
                    lj.MY(ref disposable);
                    container = (TElASiCContainer) disposable;
                }
            }
            finally
            {
                disposable = list;
                lj.MY(ref disposable);
                list = (TElStringList) disposable;
            }
        }

        /// <summary>
        /// Applies the 18 option bits 0x1 through 0x20000 one at a time, and a null signature is
        /// ignored. Example: with ela 0x5, elb 0x2 and SigningOptions 0x2, bit 1 is set, bit 2 is
        /// cleared and bit 4 is set, leaving 0x5.
        /// </summary>
        protected void g(TElCMSSignature signature)
        {
            if (signature != null)
            {
                this.ApplySigningOption(1, signature);
                this.ApplySigningOption(2, signature);
                this.ApplySigningOption(4, signature);
                this.ApplySigningOption(8, signature);
                this.ApplySigningOption(0x10, signature);
                this.ApplySigningOption(0x20, signature);
                this.ApplySigningOption(0x40, signature);
                this.ApplySigningOption(0x80, signature);
                this.ApplySigningOption(0x100, signature);
                this.ApplySigningOption(0x200, signature);
                this.ApplySigningOption(0x400, signature);
                this.ApplySigningOption(0x800, signature);
                this.ApplySigningOption(0x1000, signature);
                this.ApplySigningOption(0x2000, signature);
                this.ApplySigningOption(0x4000, signature);
                this.ApplySigningOption(0x8000, signature);
                this.ApplySigningOption(0x10000, signature);
                this.ApplySigningOption(0x20000, signature);
            }
        }

        /// <summary>
        /// Returns true only when the option is forced on. Forced off and unset both give false, so
        /// the CmsOpt getters in Wh report those two cases alike.
        /// </summary>
        protected bool b(int option)
        {
            if ((this.ela & option) == option)
            {
                return true;
            }
            if ((this.elb & option) == option)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Keeps ela and elb disjoint: enabling sets the bit in ela and removes it from elb, and
        /// disabling does the reverse. Example: r(0x80, false) with ela 0x81 leaves ela 0x01 and
        /// adds 0x80 to elb.
        /// </summary>
        protected void r(int option, bool enabled)
        {
            if (enabled)
            {
                this.ela |= option;
                this.elb &= ~option;
            }
            else
            {
                this.elb |= option;
                this.ela &= ~option;
            }
        }

        /// <summary>
        /// Registered on eku in the constructor. It passes certificate store requests to the owner,
        /// and the result array is handed through so the owner's handler can fill it.
        /// </summary>
        protected void U(byte[] data, string[] result)
        {
            if (this.O != null)
            {
                this.O.FireStoreCertificate(data, result);
            }
        }

        /// <summary>
        /// Same forwarding as U, for CRL data.
        /// </summary>
        protected void N(byte[] data, string[] result)
        {
            if (this.O != null)
            {
                this.O.FireStoreCRL(data, result);
            }
        }

        /// <summary>
        /// Same forwarding as U, for OCSP responses.
        /// </summary>
        protected void w(byte[] data, string[] result)
        {
            if (this.O != null)
            {
                this.O.FireStoreOCSPResponse(data, result);
            }
        }

        /// <summary>
        /// TLS server certificate decisions go to the owner, which can write its answer into the
        /// accept array.
        /// </summary>
        protected void T(string serverName, string certificate, bool[] accept)
        {
            if (this.O != null)
            {
                this.O.FireTLSCertValidate(serverName, certificate, accept);
            }
        }

        /// <summary>
        /// Reports the timestamp request text to the owner. When the source is a WFD, eku's current
        /// TimestampResponse value is also copied into it with WM.
        /// </summary>
        protected void f(lu source, string request)
        {
            if (this.O != null)
            {
                this.O.FireNotification("TimestampRequest", request);
                if (source is WFD)
                {
                    (source as WFD).WM("TimestampResponse", this.eku.We("TimestampResponse"));
                }
            }
        }

        /// <summary>
        /// Answers an XML remote-sign request through the owner's ExternalSign event and returns
        /// the decoded signature. For example, a signer with ExternalHashCalculation false and an
        /// RSA-PSS method produces pars 'InputIsHash=1;Scheme=PSS' followed by Zk.DV of the key
        /// certificate.
        /// </summary>
        protected byte[] I(TElXMLSigner signer, byte[] data)
        {
            byte[] result;
            // Without an owner nobody can produce a signature, so lj.g() is returned at once.
            if (this.O == null)
            {
                result = lj.g();
                return result;
            }
            try
            {
                string pars = "";
                string hashAlgorithm = "";
                if (signer != null)
                {
                    hashAlgorithm = this.ekr;
                    // ExternalHashCalculation true maps to InputIsHash=0 and false to
                    // InputIsHash=1.
                    if (signer.RemoteSigningParams.ExternalHashCalculation)
                    {
                        pars = "InputIsHash=0";
                    }
                    else
                    {
                        pars = "InputIsHash=1";
                    }
                    if (signer.RemoteSigningParams.SignatureType == TSBRemoteSignatureType.rstPKCS1)
                    {
                        if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
                        {
                            int certificateIndex;
                            pars = pars + ";Scheme=PSS";
                            TElX509Certificate certificate = null;
                            if (signer.KeyData is TElXMLKeyInfoX509Data)
                            {
                                TElXMLKeyInfoX509Data keyData = signer.KeyData as TElXMLKeyInfoX509Data;
                                // CertificateIndex values of 0 or below select the first
                                // certificate. An index at or beyond CertStorage.Count, or key
                                // data that is not X.509, leaves certificate null for Zk.DV.
                                if (signer.RemoteSigningParams.CertificateIndex > 0)
                                {
                                    certificateIndex = signer.RemoteSigningParams.CertificateIndex;
                                }
                                else
                                {
                                    certificateIndex = 0;
                                }
                                if ((certificateIndex >= 0) && (keyData.CertStorage != null) && (keyData.CertStorage.Count > certificateIndex))
                                {
                                    certificate = keyData.CertStorage[certificateIndex];
                                }
                            }
                            pars = pars + Zk.DV(certificate);
                        }
                        else
                        {
                            pars = pars + ";Scheme=PKCS1";
                        }
                    }
                }
                // When RR() is 3 or 4, the request is wrapped by Zk.J with the hash name and pars;
                // otherwise the data is sent as lj.n encodes it. The reply below is decoded by the
                // matching branch.
                string request = ((this.ekv.RR() != 3) && (this.ekv.RR() != 4)) ? lj.n(data, 0, ((data != null) ? data.Length : 0)) : Zk.J(this.ekv, "", hashAlgorithm, pars, lj.n(data, 0, ((data != null) ? data.Length : 0)));
                // signedData is the array into which the owner's handler writes its answer.
                string[] signedData = lj.Me("");
                this.O.FireExternalSign("", hashAlgorithm, pars, request, signedData);
                if ((this.ekv.RR() != 3) && (this.ekv.RR() != 4))
                {
                    return lj.DQ(lj.Ml(signedData));
                }
                result = lj.DQ(Zk.c(this.ekv, lj.Ml(signedData)));
            }
            catch (Exception)
            {
                result = lj.g();
            }
            return result;
        }

        /// <summary>
        /// CAdES counterpart of I(TElXMLSigner, byte[]). PSS is detected from the processor's
        /// signature rather than from a signature method, and Zk.DV is given eko.L instead of a
        /// certificate looked up in key info.
        /// </summary>
        protected byte[] T(TElCAdESSignatureProcessor processor, byte[] data)
        {
            byte[] result;
            if (this.O == null)
            {
                result = lj.g();
                return result;
            }
            try
            {
                string pars = "";
                string hashAlgorithm = "";
                if (processor != null)
                {
                    hashAlgorithm = this.ekr;
                    if (processor.RemoteSigningParams.ExternalHashCalculation)
                    {
                        pars = "InputIsHash=0";
                    }
                    else
                    {
                        pars = "InputIsHash=1";
                    }
                    if (processor.Signature.UsePSS)
                    {
                        pars = pars + ";Scheme=PSS";
                        pars = pars + Zk.DV(this.eko.L);
                    }
                    else
                    {
                        pars = pars + ";Scheme=PKCS1";
                    }
                }
                string request = ((this.ekv.RR() != 3) && (this.ekv.RR() != 4)) ? lj.n(data, 0, ((data != null) ? data.Length : 0)) : Zk.J(this.ekv, "", hashAlgorithm, pars, lj.n(data, 0, ((data != null) ? data.Length : 0)));
                string[] signedData = lj.Me("");
                this.O.FireExternalSign("", hashAlgorithm, pars, request, signedData);
                if ((this.ekv.RR() != 3) && (this.ekv.RR() != 4))
                {
                    return lj.DQ(lj.Ml(signedData));
                }
                result = lj.DQ(Zk.c(this.ekv, lj.Ml(signedData)));
            }
            catch (Exception)
            {
                result = lj.g();
            }
            return result;
        }

        /// <summary>
        /// Runs when the container prepares a XAdES signature. In external mode only method value 0
        /// (PKCS#1) is accepted, and the signer's OnRemoteSign is routed to x. The first hook
        /// receives the XML signer, and the second receives the XAdES signer after eku has
        /// configured it.
        /// </summary>
        protected void s(object sender, TElXMLSigner xmlSigner, TElXAdESSigner xadesSigner)
        {
            if (this.eky)
            {
                if (this.rb().U() == 0)
                {
                    xmlSigner.RemoteSigningParams.SignatureType = TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    lj.H(0x100002, "Unsupported async sign method");
                }
                xmlSigner.RemoteSigningParams.ExternalHashCalculation = this.ekv.Rx();
                xmlSigner.OnRemoteSign += new TSBXMLRemoteSignEvent(this.x);
            }
            this.E(0, "CASiCSigner.BeforeSign.XMLSigner", xmlSigner);
            this.eku.f();
            // The level goes through WOk.E before reaching eku. eko and ekp are handed to eku.T,
            // and ekr goes with the XAdES signer to eku.H.
            this.eku.vD(WOk.E(this.ekn));
            this.eku.vp(3);
            this.eku.T(this.eko, this.ekp);
            this.eku.y();
            this.eku.H(xadesSigner, this.ekr);
            this.E(0, "CASiCSigner.BeforeSign.XAdESSigner", xadesSigner);
        }

        /// <summary>
        /// Starts an asynchronous XAdES signature: it builds PSK-authenticated DC parameters from
        /// ekv and stores the state from InitiateAsyncSign in ekw for qk to serialize. Only method
        /// value 0 (PKCS#1) is accepted here.
        /// </summary>
        protected void V(object sender, TElXMLSigner xmlSigner, TElXAdESSigner xadesSigner, TElXMLDOMElement parentElement)
        {
            TElDCClientPSKRequestSignatureHandler handler = new TElDCClientPSKRequestSignatureHandler();
            TElDCParameters parameters = new TElDCParameters();
            try
            {
                TSBDCAsyncSignMethod method;
                if (this.ekv.U() == 0)
                {
                    method = TSBDCAsyncSignMethod.asmPKCS1;
                }
                else
                {
                    lj.H(0x100002, "Unsupported async sign method");
                    method = TSBDCAsyncSignMethod.asmPKCS1;
                }
                // The neocps parameter is added only when ekv.dcr is non-empty, with name and
                // value both encoded as UTF-8.
                if ((this.ekv.dcr != null) && (this.ekv.dcr.Length > 0))
                {
                    parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.ekv.dcr), 0);
                }
                // The key ID and secret for the PSK handler come from ekv, and the handler signs
                // the requests because UseAuthenticatedRequests is set below.
                handler.KeyID = this.ekv.c();
                handler.KeySecret = this.ekv.b();
                parameters.AsyncSignMethod = method;
                parameters.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
                parameters.SecurityParameters.SignatureHandler = handler;
                parameters.SecurityParameters.UseAuthenticatedRequests = true;
                parameters.SecurityParameters.HashAlgorithm = this.ekv.T;
                parameters.PublicKeyAlgorithm = this.ekv.H;
                parameters.DocumentID = this.ekz;
                // The enveloped type is set before InitiateAsyncSign, which receives parentElement
                // by reference.
                xmlSigner.SignatureType = TSBXMLSignatureType.xstEnveloped;
                TElXMLDOMNode node = parentElement;
                this.ekw = xmlSigner.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
            }
            finally
            {
                // parameters and handler go to lj.MY once the request exists; only the state kept
                // in ekw outlives this call.
                object disposable = parameters;
                lj.MY(ref disposable);
                parameters = (TElDCParameters) disposable;
                disposable = handler;
                lj.MY(ref disposable);
                handler = (TElDCClientPSKRequestSignatureHandler) disposable;
            }
        }

        /// <summary>
        /// Produces the CAdES signature when the container asks for one. In asynchronous mode it
        /// starts a remote signature and stores the state in ekw. Otherwise it calls the Create
        /// method for level ekn, passing the same TSP client to every timestamp argument.
        /// </summary>
        protected void l(object sender, TElCMSSignature signature, TElX509Certificate certificate, TElCustomCertStorage chain)
        {
            TElDCClientPSKRequestSignatureHandler handler = null;
            TElDCParameters parameters = null;
            TElCAdESSignatureProcessor processor = new TElCAdESSignatureProcessor(signature);
            try
            {
                TElCustomTSPClient tspClient;
                byte[] contentType;
                byte[] policyId;
                // J applies validation settings and, when eky is set, remote signing through T.
                this.J(processor, this.eky);
                signature.SigningTime = lj.MO(this.eku.an());
                // A TSP client exists only when a timestamp server is set; without one, the
                // timestamp levels receive null.
                if (!lj.MA(this.eku.aj()))
                {
                    this.eku.aQ();
                    tspClient = this.eku.aI();
                }
                else
                {
                    tspClient = null;
                }
                this.E(0, "CASiCSigner.BeforeSign.SignatureProcessor", processor);
                this.E(0, "CASiCSigner.BeforeSign.CMSSignature", signature);
                if (SBStrUtils.__Global.StringIsEmpty(this.k))
                {
                    contentType = SBUtils.__Global.EmptyArray<byte>();
                }
                else
                {
                    contentType = SBStrUtils.__Global.StrToOID(this.k);
                }
                if (SBStrUtils.__Global.StringIsEmpty(this.eku.aD()))
                {
                    policyId = SBUtils.__Global.EmptyArray<byte>();
                }
                else
                {
                    policyId = SBStrUtils.__Global.StrToOID(this.eku.aD());
                }
                // Asynchronous CAdES accepts two methods, 1 for PKCS#7 and 0 for PKCS#1, whereas V
                // accepts only 0.
                if (this.ekx)
                {
                    TSBDCAsyncSignMethod method;
                    if (this.ekv.U() == 1)
                    {
                        method = TSBDCAsyncSignMethod.asmPKCS7;
                    }
                    else if (this.ekv.U() == 0)
                    {
                        method = TSBDCAsyncSignMethod.asmPKCS1;
                    }
                    else
                    {
                        lj.H(0x100002, "Unsupported async sign method");
                        method = TSBDCAsyncSignMethod.asmPKCS1;
                    }
                    handler = new TElDCClientPSKRequestSignatureHandler();
                    parameters = new TElDCParameters();
                    if ((this.ekv.dcr != null) && (this.ekv.dcr.Length > 0))
                    {
                        parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.ekv.dcr), 0);
                    }
                    handler.KeyID = this.ekv.c();
                    handler.KeySecret = this.ekv.b();
                    parameters.AsyncSignMethod = method;
                    parameters.RequestedCertificates = TSBDCRequestedCertificatesOption.rcoChain;
                    parameters.SecurityParameters.SignatureHandler = handler;
                    parameters.SecurityParameters.UseAuthenticatedRequests = true;
                    parameters.SecurityParameters.HashAlgorithm = this.ekv.T;
                    parameters.PublicKeyAlgorithm = this.ekv.H;
                    parameters.DocumentID = this.ekz;
                    // Asynchronous levels are limited to codes 1, 2, 9, 13 and 14, and none of
                    // these calls takes a TSP client. gx_ reads the same ekn value used by the
                    // synchronous switch.
                    switch (this.gx_)
                    {
                        case 1:
                            this.ekw = processor.CreateBESAsync(certificate, chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
                            break;

                        case 2:
                            // EPES variants take the policy identifier, the policy hash algorithm
                            // from eku.at() converted by Zk.Dh, and further policy values read
                            // from eku.
                            this.ekw = processor.CreateEPESAsync(certificate, chain, policyId, Zk.Dh(this.eku.at()), this.eku.aY(), this.eku.aF(), this.eku.QX(), this.eku.az(), this.eku.ak(), contentType, parameters, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
                            break;

                        case 9:
                            this.ekw = processor.CreateBaselineBAsync(certificate, chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
                            break;

                        case 13:
                            this.ekw = processor.CreateExtendedBESAsync(certificate, chain, contentType, parameters, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
                            break;

                        case 14:
                            this.ekw = processor.CreateExtendedEPESAsync(certificate, chain, policyId, Zk.Dh(this.eku.at()), this.eku.aY(), this.eku.aF(), this.eku.QX(), this.eku.az(), this.eku.ak(), contentType, parameters, SBStrUtils.__Global.StrToUTF8(this.ekv.z()));
                            break;

                        default:
                            lj.H(0x1B0000F, "Unsupported signature level");
                            break;
                    }
                }
                else
                {
                    // Synchronous levels 1 to 21 each map to one processor call; 0 and 22 fall to
                    // the default.
                    switch (this.ekn)
                    {
                        case 1:
                            processor.CreateBES(certificate, chain, contentType);
                            break;

                        case 2:
                            processor.CreateEPES(certificate, chain, contentType, policyId, Zk.Dh(this.eku.at()), this.eku.aY(), this.eku.aF(), this.eku.QX(), this.eku.az(), this.eku.ak());
                            break;

                        case 3:
                            processor.CreateT(certificate, chain, contentType, tspClient);
                            break;

                        case 4:
                            processor.CreateC(certificate, chain, contentType, tspClient, true);
                            break;

                        case 5:
                            processor.CreateXType1(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 6:
                            processor.CreateXType2(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 7:
                            processor.CreateXLType1(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 8:
                            processor.CreateXLType2(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 9:
                            processor.CreateBaselineB(certificate, chain, contentType);
                            break;

                        case 10:
                            processor.CreateBaselineT(certificate, chain, contentType, tspClient);
                            break;

                        case 11:
                            processor.CreateBaselineLT(certificate, chain, contentType, tspClient);
                            break;

                        case 12:
                            // Baseline-LTA is created without the chain and content type
                            // arguments.
                            processor.CreateBaselineLTA(certificate, tspClient, tspClient);
                            break;

                        case 13:
                            processor.CreateExtendedBES(certificate, chain, contentType);
                            break;

                        case 14:
                            processor.CreateExtendedEPES(certificate, chain, contentType, policyId, Zk.Dh(this.eku.at()), this.eku.aY(), this.eku.aF(), this.eku.QX(), this.eku.az(), this.eku.ak());
                            break;

                        case 15:
                            processor.CreateExtendedT(certificate, chain, contentType, tspClient);
                            break;

                        case 0x10:
                            processor.CreateExtendedC(certificate, chain, contentType, tspClient, true);
                            break;

                        case 0x11:
                            processor.CreateExtendedXType1(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 0x12:
                            processor.CreateExtendedXType2(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 0x13:
                            processor.CreateExtendedXLType1(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 20:
                            processor.CreateExtendedXLType2(certificate, chain, contentType, tspClient, tspClient);
                            break;

                        case 0x15:
                            processor.CreateExtendedA(certificate, chain, tspClient, tspClient);
                            break;

                        default:
                            lj.H(0x1000001, "Unsupported level");
                            break;
                    }
                }
            }
            finally
            {
                // processor is created before the try block, while parameters and handler stay
                // null unless asynchronous mode ran; all three go to lj.MY.
                object disposable = processor;
                lj.MY(ref disposable);
                processor = (TElCAdESSignatureProcessor) disposable;
                disposable = parameters;
                lj.MY(ref disposable);
                parameters = (TElDCParameters) disposable;
                disposable = handler;
                lj.MY(ref disposable);
                handler = (TElDCClientPSKRequestSignatureHandler) disposable;
            }
        }

        /// <summary>
        /// Validator preparation is passed on in two steps, first to eku.w and then to eku.Sh().c,
        /// with the same validator.
        /// </summary>
        protected void b(object sender, ref TElX509CertificateValidator validator, TElX509Certificate certificate)
        {
            this.eku.w(validator);
            this.eku.Sh().c(validator);
        }

        /// <summary>
        /// The validator's log text is appended to the text eku.SG() already returns, so logs from
        /// several validations in one run accumulate. Validity and reason are stored after
        /// conversion by Zk.
        /// </summary>
        protected void H(object sender, TElX509CertificateValidator validator, TElX509Certificate certificate, TSBCertificateValidity validity, int reason)
        {
            this.eku.Vc(this.eku.SG() + validator.InternalLogger.Log.Text);
            this.eku.VV(Zk.Mt(validity));
            this.eku.VG(Zk.Mk(reason));
            this.eku.Sh().U(validator);
        }

        /// <summary>
        /// OnBeforeSign hook: applies the ela/elb option bits to the signature about to be
        /// produced.
        /// </summary>
        protected void U(object sender, TElCMSSignature signature, TElX509Certificate certificate, TElCustomCertStorage chain)
        {
            this.g(signature);
        }

        protected void x(object sender, byte[] data, ref byte[] signedData)
        {
            TElXMLSigner signer;
            if (sender is TElXMLSigner)
            {
                signer = sender as TElXMLSigner;
            }
            else
            {
                signer = null;
            }
            signedData = this.I(signer, data);
        }

        /// <summary>
        /// OnRemoteSign adapter for CAdES signing. A sender of another type gives a null processor,
        /// so T sends an empty hash name and empty pars.
        /// </summary>
        protected void I(object sender, byte[] data, ref byte[] signedData)
        {
            TElCAdESSignatureProcessor processor;
            if (sender is TElCAdESSignatureProcessor)
            {
                processor = sender as TElCAdESSignatureProcessor;
            }
            else
            {
                processor = null;
            }
            signedData = this.T(processor, data);
        }

        /// <summary>
        /// Joins ekd with semicolons. Entries a, b and c give 'a;b;c', and an empty list gives ''.
        /// </summary>
        public string r()
        {
            string files;
            if (this.ekd.Count > 0)
            {
                files = this.ekd[0];
                int count = this.ekd.Count;
                for (int index = 1; index < count; index++)
                {
                    files = files + ";" + this.ekd[index];
                }
            }
            else
            {
                files = "";
            }
            return files;
        }

        /// <summary>
        /// Replaces the whole list, treating commas like semicolons, so 'a.pdf,b.pdf;c.pdf' becomes
        /// three entries.
        /// </summary>
        public void v(string value)
        {
            this.ekd.Clear();
            string files = SBStrUtils.__Global.StringReplace(value, ",", ";");
            string[] parts = SBStrUtils.__Global.StringSplit(files, ';', true);
            int count = ((parts != null) ? parts.Length : 0);
            for (int index = 0; index < count; index++)
            {
                this.ekd.Add(parts[index]);
            }
        }

        public string b()
        {
            return this.eke;
        }

        public void K(string value)
        {
            this.eke = value;
        }

        public Stream a()
        {
            return this.ekg;
        }

        public void d(Stream value)
        {
            this.ekg = value;
        }

        public byte[] U()
        {
            return this.X;
        }

        public void y(byte[] value)
        {
            // X holds the result of lj.Dh(value) rather than the argument itself.
            this.X = lj.Dh(value);
        }

        public string w()
        {
            return this.ekf;
        }

        public void P(string value)
        {
            this.ekf = value;
        }

        public Stream x()
        {
            return this.ekh;
        }

        public void x(Stream value)
        {
            this.ekh = value;
        }

        public byte[] L()
        {
            return this.eki;
        }

        public byte[] o()
        {
            return this.Q;
        }

        public void q(byte[] value)
        {
            // Q is stored through lj.Dh in the same way as X.
            this.Q = lj.Dh(value);
        }

        public string H()
        {
            return this.A;
        }

        public void w(string value)
        {
            this.A = value;
        }

        public string d()
        {
            return this.ekj;
        }

        public void os(string value)
        {
            this.ekj = value;
        }

        public int v()
        {
            return this.ekn;
        }

        public void oo([lk("ASiCLevel")] int value)
        {
            // Accepts level codes 0 to 22 inclusive: 22 is stored, and 23 or -1 reach the
            // 'Unsupported level' call.
            if ((value >= 0) && (value <= 22))
            {
                this.ekn = value;
            }
            else
            {
                lj.H(0x1000001, "Unsupported level");
            }
        }

        public bool m()
        {
            return this.ekl;
        }

        public void oh(bool value)
        {
            this.ekl = value;
        }

        public int c()
        {
            return this.ekm;
        }

        public void oI([lk("ASiCSignatureType")] int value)
        {
            // The signature type must be 1, 2 or 3; other values reach the 'Unsupported signature
            // type' call.
            if ((value != 1) && (value != 2) && (value != 3))
            {
                lj.H(0x1000003, "Unsupported signature type");
            }
            this.ekm = value;
        }

        public string GS()
        {
            return this.ekr;
        }

        public void og(string value)
        {
            this.ekr = value;
        }

        public kQ GG()
        {
            return this.eko;
        }

        public void oC(kQ value)
        {
            // The previous value goes to lj.MY first. A non-null argument is not kept; its L is
            // cloned into a new kQ. A null argument leaves no certificate set.
            object disposable = this.eko;
            lj.MY(ref disposable);
            this.eko = (kQ) disposable;
            if (value != null)
            {
                this.eko = new kQ();
                value.L.Clone(this.eko.L, true);
            }
        }

        public kk Gq()
        {
            return this.ekq;
        }

        public void oA(kk value)
        {
            // Passing the object ekq already holds changes nothing. Otherwise ekp is loaded from
            // value by Wn and ekq is pointed at ekp, or ekp is cleared and ekq becomes null.
            if (!object.ReferenceEquals(value, this.ekq))
            {
                if (value != null)
                {
                    this.ekp.Wn(value);
                    this.ekq = this.ekp;
                }
                else
                {
                    this.ekp.Clear();
                    this.ekq = null;
                }
            }
        }

        public Zp Gr()
        {
            return this.ekv;
        }

        public int Gb()
        {
            return this.u;
        }

        public void ob(int value)
        {
            this.u = value;
        }

        /// <summary>
        /// Signing time text kept in eku; l converts eku.an() with lj.MO for SigningTime.
        /// </summary>
        public string Ga()
        {
            return this.eku.an();
        }

        public void ov(string value)
        {
            this.eku.vO(value);
        }

        /// <summary>
        /// Timestamp server, read back by rS; hb requires it, while c and l create a TSP client
        /// only when it is set.
        /// </summary>
        public string Gj()
        {
            return this.eku.aj();
        }

        public void oK(string value)
        {
            this.eku.vy(value);
        }

        public bool Gp()
        {
            return this.eku.Sj();
        }

        public void od(bool value)
        {
            this.eku.L(value);
        }

        public bool GU()
        {
            return this.eku.SI();
        }

        public void ot(bool value)
        {
            this.eku.VJ(value);
        }

        public int Gt()
        {
            return this.eku.SV();
        }

        public void ol([lk("RevocationCheckOption")] int value)
        {
            this.eku.y(value);
        }

        public kk Gw()
        {
            return this.eku.SD();
        }

        public void oy(kk value)
        {
            this.eku.I(value);
        }

        public kk Gi()
        {
            return this.eku.Sk();
        }

        public void oM(kk value)
        {
            this.eku.s(value);
        }

        public kk Gx()
        {
            return this.eku.Sy();
        }

        public void oj(kk value)
        {
            this.eku.T(value);
        }

        public kR Gk()
        {
            return this.eku.SR();
        }

        public void oF(kR value)
        {
            this.eku.b(value);
        }

        public ku GL()
        {
            return this.eku.Sn();
        }

        public void oR(ku value)
        {
            this.eku.H(value);
        }

        public kk GY()
        {
            return ((RS) this.eku).P();
        }

        public void on(kk value)
        {
            this.eku.E(value);
        }

        public kk Go()
        {
            return ((RS) this.eku).r();
        }

        public int GH()
        {
            return this.eku.SM();
        }

        public int Gd()
        {
            return this.eku.So();
        }

        public string Gv()
        {
            return this.eku.SG();
        }

        public string Ge()
        {
            return this.eku.aU();
        }

        public void oP(string value)
        {
            this.eku.vs(value);
        }

        public string Gm()
        {
            return this.eku.aD();
        }

        public void ou(string value)
        {
            this.eku.vc(value);
        }

        public string Gn()
        {
            // The bytes from eku.aY() are exposed as text through lj.n, and ox converts text back
            // with lj.DQ, the same pair used for external sign requests.
            byte[] hash = this.eku.aY();
            return lj.n(hash, 0, ((hash != null) ? hash.Length : 0));
        }

        public void ox(string value)
        {
            this.eku.vw(lj.DQ(value));
        }

        public string Gc()
        {
            return this.eku.at();
        }

        public void oq(string value)
        {
            this.eku.vh(value);
        }

        public string GF()
        {
            return this.eku.aF();
        }

        public void ow(string value)
        {
            this.eku.vN(value);
        }

        public string GZ()
        {
            return this.eku.ak();
        }

        public void oe(string value)
        {
            this.eku.vZ(value);
        }

        public string qS()
        {
            return this.eku.al();
        }

        public void oZ(string value)
        {
            this.eku.mR(value);
        }

        public string qG()
        {
            return this.eku.QX();
        }

        public void hs(string value)
        {
            this.eku.mm(value);
        }

        public int qq()
        {
            return this.eku.Sx();
        }

        public void ho(int value)
        {
            this.eku.VM(value);
        }

        public bool qr()
        {
            return this.eku.am();
        }

        public void hh(bool value)
        {
            this.eku.vk(value);
        }

        public bool qb()
        {
            return this.eku.Sp();
        }

        public void hI(bool value)
        {
            this.eku.VQ(value);
        }

        public eD qa()
        {
            return this.eku.SB();
        }

        public VZ qj()
        {
            return this.eku.Sl();
        }

        public eY qp()
        {
            return this.eku.SU();
        }

        public string qU()
        {
            return this.k;
        }

        public void hg(string value)
        {
            this.k = value;
        }

        public string qt()
        {
            return this.W;
        }

        public void hC(string value)
        {
            this.W = value;
        }

        public string qw()
        {
            return this.ekz;
        }

        public void hA(string value)
        {
            this.ekz = value;
        }

        /// <summary>
        /// Reads a named setting. Names eku recognises through WV are answered by eku, then the
        /// names below are checked, and anything else goes to the base class. Values are formatted
        /// by MG(), the shared ez instance.
        /// </summary>
        protected override string Wh(string name)
        {
            if (this.eku.WV(name))
            {
                return this.eku.We(name);
            }
            if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
            {
                // PolicyUNOrganization reads gs_, which forwards through qG to eku.QX(), the same
                // value l passes to the EPES calls.
                return this.MG().WZ(this.gs_);
            }
            if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
            {
                return this.MG().WZ(this.eku.az());
            }
            if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
            {
                return this.MG().WZ(this.F);
            }
            if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                return this.MG().WZ(this.rG());
            }
            if (SBStrUtils.__Global.StringEquals(name, "ContentType", true))
            {
                return this.MG().WZ(this.gq_);
            }
            if (SBStrUtils.__Global.StringEquals(name, "UseUTF8Filenames", true))
            {
                return this.MG().WZ(this.j);
            }
            if (SBStrUtils.__Global.StringEquals(name, "GenerateMetaInfEntry", true))
            {
                return this.MG().WZ(this.eks);
            }
            if (SBStrUtils.__Global.StringEquals(name, "ASiCOptions", true))
            {
                return this.MG().WZ(WOk.J(this.ekt));
            }
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                return this.MG().WZ(this.gv_);
            }
            if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                return this.MG().WZ(this.ekz);
            }
            if (SBStrUtils.__Global.StringEquals(name, "RefMimeType", true))
            {
                return this.MG().WZ(this.h);
            }
            if (SBStrUtils.__Global.StringEquals(name, "RefHashAlgorithm", true))
            {
                return this.MG().WZ(this.n);
            }
            // Each CmsOpt name maps to one bit, and the getter reports only whether that bit is
            // forced on in ela.
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertMessageDigests", true))
            {
                return this.MG().WZ(this.b(1));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertSigningTime", true))
            {
                return this.MG().WZ(this.b(2));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertContentType", true))
            {
                return this.MG().WZ(this.b(4));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGeneralizedTimeFormat", true))
            {
                return this.MG().WZ(this.b(8));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToMessage", true))
            {
                return this.MG().WZ(this.b(0x10));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToAttributes", true))
            {
                return this.MG().WZ(this.b(0x20));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptImzagerMIMCompatibility", true))
            {
                return this.MG().WZ(this.b(0x40));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptForceSigningCertificateV2Usage", true))
            {
                return this.MG().WZ(this.b(0x80));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptAnnexKArchiveTimestampV2Mode", true))
            {
                return this.MG().WZ(this.b(0x100));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptDigitPADSSCompatibility", true))
            {
                return this.MG().WZ(this.b(0x200));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptCompareRDNAsStrings", true))
            {
                return this.MG().WZ(this.b(0x400));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptIgnoreDERReqInArchiveTimestamps", true))
            {
                return this.MG().WZ(this.b(0x800));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptSkipEnvContentInfoOnSigArchival", true))
            {
                return this.MG().WZ(this.b(0x1000));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGenericSigAlgorithmOIDs", true))
            {
                return this.MG().WZ(this.b(0x2000));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptUsePlainContentForTimestampHashes", true))
            {
                return this.MG().WZ(this.b(0x4000));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseATSHashIndexV1", true))
            {
                return this.MG().WZ(this.b(0x8000));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptCheckATSHashIndexElements", true))
            {
                return this.MG().WZ(this.b(0x10000));
            }
            if (SBStrUtils.__Global.StringEquals(name, "CmsOptDEREncodeContentForATSv2", true))
            {
                return this.MG().WZ(this.b(0x20000));
            }
            return base.Wh(name);
        }

        /// <summary>
        /// Writes a named setting in the same lookup order as Wh: eku first, then the names below,
        /// then the base class.
        /// </summary>
        protected override void R(string name, string value)
        {
            if (this.eku.WV(name))
            {
                this.eku.WM(name, value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNOrganization", true))
            {
                this.gs_ = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyUNNumbers", true))
            {
                // PolicyUNNumbers text is parsed by MG().I with an empty array as the fallback
                // before eku stores it.
                this.eku.mv(this.MG().I(value, new int[0]));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "PolicyExplicitText", true))
            {
                this.F = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "IgnoreChainValidationErrors", true))
            {
                // Boolean settings are parsed with the current value passed to J as the fallback,
                // so text J cannot read presumably keeps the setting as it was.
                this.hw(this.MG().J(value, this.rG()));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ContentType", true))
            {
                this.gq_ = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "UseUTF8Filenames", true))
            {
                this.j = this.MG().J(value, this.j);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "GenerateMetaInfEntry", true))
            {
                this.eks = this.MG().J(value, this.eks);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "ASiCOptions", true))
            {
                // ASiCOptions text is converted to bits by WOk.y, while Wh formats the bits with
                // WOk.J.
                this.ekt = WOk.y(this.MG().d(value));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
            {
                this.gv_ = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "AsyncDocumentID", true))
            {
                this.ekz = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "RefMimeType", true))
            {
                this.h = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "RefHashAlgorithm", true))
            {
                this.n = this.MG().d(value);
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertMessageDigests", true))
            {
                // CmsOpt values go through r, so false records the bit in elb instead of merely
                // clearing ela. Example: CmsOptInsertSigningTime set to false gives elb |= 2 and
                // ela &= ~2.
                this.r(1, this.MG().J(value, this.b(1)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertSigningTime", true))
            {
                this.r(2, this.MG().J(value, this.b(2)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptInsertContentType", true))
            {
                this.r(4, this.MG().J(value, this.b(4)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGeneralizedTimeFormat", true))
            {
                this.r(8, this.MG().J(value, this.b(8)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToMessage", true))
            {
                this.r(0x10, this.MG().J(value, this.b(0x10)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIncludeCertToAttributes", true))
            {
                this.r(0x20, this.MG().J(value, this.b(0x20)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptImzagerMIMCompatibility", true))
            {
                this.r(0x40, this.MG().J(value, this.b(0x40)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptForceSigningCertificateV2Usage", true))
            {
                this.r(0x80, this.MG().J(value, this.b(0x80)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptAnnexKArchiveTimestampV2Mode", true))
            {
                this.r(0x100, this.MG().J(value, this.b(0x100)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDigitPADSSCompatibility", true))
            {
                this.r(0x200, this.MG().J(value, this.b(0x200)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCompareRDNAsStrings", true))
            {
                this.r(0x400, this.MG().J(value, this.b(0x400)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptIgnoreDERReqInArchiveTimestamps", true))
            {
                this.r(0x800, this.MG().J(value, this.b(0x800)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptSkipEnvContentInfoOnSigArchival", true))
            {
                this.r(0x1000, this.MG().J(value, this.b(0x1000)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseGenericSigAlgorithmOIDs", true))
            {
                this.r(0x2000, this.MG().J(value, this.b(0x2000)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUsePlainContentForTimestampHashes", true))
            {
                this.r(0x4000, this.MG().J(value, this.b(0x4000)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptUseATSHashIndexV1", true))
            {
                this.r(0x8000, this.MG().J(value, this.b(0x8000)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptCheckATSHashIndexElements", true))
            {
                this.r(0x10000, this.MG().J(value, this.b(0x10000)));
            }
            else if (SBStrUtils.__Global.StringEquals(name, "CmsOptDEREncodeContentForATSv2", true))
            {
                this.r(0x20000, this.MG().J(value, this.b(0x20000)));
            }
            else
            {
                base.R(name, value);
            }
        }

        /// <summary>
        /// Sets the defaults: CAdES type 1, level 1, SHA256, UTF-8 file names and the META-INF
        /// entry on, and no forced signing options. It then registers U, N, w, T and f on eku, the
        /// methods that forward to the owner.
        /// </summary>
        public WOh(object owner, object context) : base(owner, context)
        {
            // Any other owner leaves O null, which turns the owner events off.
            if (owner is WOQ)
            {
                this.O = (WOQ) owner;
            }
            this.ekc = new TElDiskFileSystemAdapter();
            this.ekd = new TElStringList();
            this.eke = "";
            this.ekg = null;
            this.X = lj.g();
            this.ekf = "";
            this.ekh = null;
            this.eki = lj.g();
            this.W = "";
            this.ekj = "";
            this.ekl = false;
            this.ekm = 1;
            this.ekn = 1;
            this.eko = null;
            this.ekp = new kk();
            // ekq starts as an alias of ekp, so Gq returns a non-null collection until oA(null).
            this.ekq = this.ekp;
            this.ekr = "SHA256";
            this.k = "";
            this.eku = new WFn();
            this.eku.mg(new WFB(this.U));
            this.eku.ms(new WFQ(this.N));
            this.eku.mc(new WFh(this.w));
            this.eku.K(new RF(this.T));
            this.eku.mQ(new WFp(this.f));
            this.ekv = new Zp();
            this.ekk = new MemoryStream();
            this.u = 0;
            this.ekw = null;
            this.ekx = false;
            this.eky = false;
            this.ekz = "";
            this.n = "";
            this.h = "";
            this.j = true;
            this.eks = true;
            this.ekt = 0;
            this.ela = 0;
            this.elb = 0;
            Zh.d().K();
        }

        /// <summary>
        /// Hands each owned object to lj.MY before the base class runs. The streams ekg and ekh set
        /// by callers are not among them.
        /// </summary>
        public override void MS()
        {
            object disposable = this.ekc;
            lj.MY(ref disposable);
            this.ekc = (TElDiskFileSystemAdapter) disposable;
            disposable = this.ekd;
            lj.MY(ref disposable);
            this.ekd = (TElStringList) disposable;
            disposable = this.eko;
            lj.MY(ref disposable);
            this.eko = (kQ) disposable;
            disposable = this.ekp;
            lj.MY(ref disposable);
            this.ekp = (kk) disposable;
            disposable = this.ekv;
            lj.MY(ref disposable);
            this.ekv = (Zp) disposable;
            disposable = this.eku;
            lj.MY(ref disposable);
            this.eku = (WFn) disposable;
            disposable = this.ekk;
            lj.MY(ref disposable);
            this.ekk = (MemoryStream) disposable;
            base.MS();
        }

        /// <summary>
        /// Adds a timestamp of the given type to one existing signature entry, chosen by u, and
        /// rewrites the container. Types 3 and 5 add signature and content timestamps, and 4 and 6
        /// to 9 add validation timestamps of different kinds.
        /// </summary>
        [lh("Timestamp")]
        public void hb(int timestampType)
        {
            if (lj.MA(this.rS()))
            {
                lj.H(0x100002, "No timestamp server specified");
            }
            TElASiCContainer container = this.q();
            object disposable;
            try
            {
                this.o(container);
                // u is the zero-based position of the target among all signature entries, taken in
                // container order.
                if (this.u < 0)
                {
                    lj.MS("Failed to load signature data");
                }
                bool done = false;
                try
                {
                    // remaining drops by one per entry, and the entry that makes it negative is
                    // the target. Example: u = 2 with a CAdES signature of one entry followed by a
                    // XAdES signature of two gives 1, 0, -1, so the second XAdES entry is used.
                    int remaining = this.u;
                    int count = container.ASiCSignatureCount;
                    for (int index = 0; index < count; index++)
                    {
                        TElASiCSignature signature = container.get_ASiCSignatures(index);
                        if (signature is TElASiCCAdESSignature)
                        {
                            TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
                            int entryCount = cadesSignature.SignatureEntryCount;
                            for (int entry = 0; entry < entryCount; entry++)
                            {
                                remaining--;
                                if (remaining >= 0)
                                {
                                    continue;
                                }
                                TElCMSSignature cmsSignature = cadesSignature[entry].Signature;
                                // A TSP client is taken from eku for each timestamp added.
                                this.eku.aQ();
                                TElCustomTSPClient tspClient = this.eku.aI();
                                int result = 0;
                                switch (timestampType)
                                {
                                    case 3:
                                        result = cmsSignature.AddTimestamp(tspClient);
                                        break;

                                    case 5:
                                        result = cmsSignature.AddContentTimestamp(tspClient);
                                        break;

                                    case 4:
                                        result = cmsSignature.AddValidationTimestamp(tspClient, TSBCMSTimestampType.cvtESC);
                                        break;

                                    case 6:
                                        result = cmsSignature.AddValidationTimestamp(tspClient, TSBCMSTimestampType.cvtCertsAndCRLs);
                                        break;

                                    case 7:
                                        result = cmsSignature.AddValidationTimestamp(tspClient, TSBCMSTimestampType.cvtArchive);
                                        break;

                                    case 8:
                                        result = cmsSignature.AddValidationTimestamp(tspClient, TSBCMSTimestampType.cvtArchive2);
                                        break;

                                    case 9:
                                        result = cmsSignature.AddValidationTimestamp(tspClient, TSBCMSTimestampType.cvtArchive3);
                                        break;

                                    default:
                                        lj.H(0x100002, "Invalid timestamp type");
                                        break;
                                }
                                if (result != 0)
                                {
                                    lj.a(0x1B00003, "Timestamping failed: 0x{0}", new object[] { lj.y(result, 5) });
                                }
                                cadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }
                        }
                        else if (signature is TElASiCXAdESSignature)
                        {
                            TElASiCXAdESSignature xadesSignature = signature as TElASiCXAdESSignature;
                            int entryCount = xadesSignature.SignatureEntryCount;
                            for (int entry = 0; entry < entryCount; entry++)
                            {
                                remaining--;
                                if (remaining >= 0)
                                {
                                    continue;
                                }
                                // XAdES entries go through a WFD helper. eku.N shares eku's
                                // settings with it, it is bound to the entry's XAdES processor,
                                // and bo() must confirm a XAdES signature.
                                WFD helper = new WFD();
                                try
                                {
                                    helper.K(new RF(this.T));
                                    helper.AZ(new WFp(this.f));
                                    this.eku.N(helper);
                                    helper.q((TElXAdESVerifier) (object) xadesSignature[entry].XAdESProcessor);
                                    if (!helper.bo())
                                    {
                                        lj.H(0x100003, "The signature is not a XAdES signature");
                                    }
                                    helper.I(timestampType, this.rS());
                                    this.eku.vR(helper);
                                }
                                finally
                                {
                                    disposable = helper;
                                    lj.MY(ref disposable);
                                    helper = (WFD) disposable;
                                }
                                xadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }
                        }
                        else if (signature is TElASiCTimestamp)
                        {
                            // An ASiC timestamp takes one position; selecting it leads to the
                            // 'Timestamping failed' call.
                            remaining--;
                            if (remaining < 0)
                            {
                                lj.MS("Timestamping failed");
                            }
                        }
                        if (done)
                        {
                            break;
                        }
                    }
                }
                catch (jW)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    el.c(exception, "Timestamping failed");
                }
                // An index past the last entry leaves done false.
                if (!done)
                {
                    lj.MS("Failed to load signature data");
                }
                // The container is written only after the target entry has been updated.
                this.I(container);
                container.Close();
            }
            finally
            {
                this.eku.MZ();
                disposable = container;
                lj.MY(ref disposable);
                container = (TElASiCContainer) disposable;
            }
        }

        [lh("Sign")]
        public void qi()
        {
            // Synchronous signing with eko's certificate, whose private key c requires.
            this.c(false, false);
        }

        [lh("SignExternal")]
        public void qx()
        {
            // External signing: the signature value comes from the owner's ExternalSign event
            // through T or I.
            this.c(true, false);
        }

        /// <summary>
        /// First half of asynchronous signing. c builds and writes the container while the
        /// callbacks leave the async state in ekw. That state is then serialized as JSON when RR()
        /// is 4, otherwise as XML, and returned as UTF-8 text.
        /// </summary>
        [lh("SignAsyncBegin")]
        public string qk()
        {
            object disposable;
            try
            {
                this.c(false, true);
                MemoryStream stream = new MemoryStream();
                try
                {
                    if (this.ekv.RR() == 4)
                    {
                        this.ekw.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
                    }
                    else
                    {
                        this.ekw.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
                    }
                    return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
                }
                finally
                {
                    disposable = stream;
                    lj.MY(ref disposable);
                    stream = (MemoryStream) disposable;
                }
            }
            finally
            {
                // ekw goes to lj.MY whether or not serializing succeeded, so a later call starts
                // without old state.
                disposable = this.ekw;
                lj.MY(ref disposable);
                this.ekw = (TElDCAsyncState) disposable;
            }
        }

        /// <summary>
        /// Second half of asynchronous signing. The reply is parsed with ekz, the container is
        /// loaded from the configured input, and the last entry of its last signature is completed.
        /// The input must therefore be the container written by qk.
        /// </summary>
        [lh("SignAsyncEnd")]
        public void hv(string asyncReply)
        {
            // The bool selects JSON when RR() is 4, matching the format qk used.
            TElDCAsyncState state = Zi.x(asyncReply, this.ekz, this.ekv.RR() == 4);
            TElASiCContainer container = this.q();
            object disposable;
            try
            {
                this.o(container);
                if (container.ASiCSignatureCount <= 0)
                {
                    lj.MS("No signature found to complete the asynchronous signing");
                }
                try
                {
                    // Only the newest signature is considered, since qk's signing call adds its
                    // signature after any existing ones.
                    TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
                    if (signature is TElASiCCAdESSignature)
                    {
                        TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
                        TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
                        this.E(0, "ASiCSigner.BeforeCompleteSign.CMSSignature", cmsSignature);
                        cmsSignature.CompleteAsyncSign(state);
                        this.E(0, "ASiCSigner.AfterCompleteSign.CMSSignature", cmsSignature);
                        cadesSignature.UpdateSignature();
                    }
                    else if (signature is TElASiCXAdESSignature)
                    {
                        TElASiCXAdESSignature xadesSignature = signature as TElASiCXAdESSignature;
                        TElX509Certificate certificate = null;
                        TElXMLKeyInfoX509Data keyData = null;
                        // A standalone XML signer completes the XAdES signature. When the async
                        // state carries a signing certificate, it is attached as key data without
                        // a key value.
                        TElXMLSigner signer = new TElXMLSigner((System.ComponentModel.Component) null);
                        try
                        {
                            certificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
                            if (certificate != null)
                            {
                                keyData = new TElXMLKeyInfoX509Data(false);
                                keyData.IncludeKeyValue = false;
                                keyData.Certificate = certificate;
                                signer.KeyData = keyData;
                            }
                            this.E(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", signer);
                            signer.CompleteAsyncSign(xadesSignature.XMLDocument, state);
                        }
                        finally
                        {
                            disposable = signer;
                            lj.MY(ref disposable);
                            signer = (TElXMLSigner) disposable;
                            disposable = keyData;
                            lj.MY(ref disposable);
                            keyData = (TElXMLKeyInfoX509Data) disposable;
                            disposable = certificate;
                            lj.MY(ref disposable);
                            certificate = (TElX509Certificate) disposable;
                        }
                        xadesSignature.UpdateSignature();
                    }
                    else
                    {
                        lj.MS("No signature found to complete the asynchronous signing");
                    }
                }
                catch (jW)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    el.c(exception, "Failed to sign data");
                }
                this.I(container);
                container.Close();
            }
            finally
            {
                this.eku.MZ();
                disposable = state;
                lj.MY(ref disposable);
                state = (TElDCAsyncState) disposable;
                disposable = container;
                lj.MY(ref disposable);
                container = (TElASiCContainer) disposable;
            }
        }

        /// <summary>
        /// Returns the additional data from an async reply as UTF-8 text, without opening any
        /// container.
        /// </summary>
        [lh("ExtractAsyncData")]
        public string hK(string asyncReply)
        {
            TElDCAsyncState state = Zi.x(asyncReply, this.ekz, this.ekv.RR() == 4);
            try
            {
                this.E(0, "ASiCSigner.BeforeExtractAsyncData.AsyncState", state);
                byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                return SBStrUtils.__Global.UTF8ToStr(data);
            }
            finally
            {
                object disposable = state;
                lj.MY(ref disposable);
                state = (TElDCAsyncState) disposable;
            }
        }

        /// <summary>
        /// Raises one signature entry, chosen by u as in hb, to level toLevel and rewrites the
        /// container.
        /// </summary>
        [lh("Upgrade")]
        public void hd(int toLevel)
        {
            TElASiCContainer container = this.q();
            object disposable;
            try
            {
                this.o(container);
                if (this.u < 0)
                {
                    lj.MS("Failed to load signature data");
                }
                bool done = false;
                try
                {
                    int remaining = this.u;
                    int count = container.ASiCSignatureCount;
                    for (int index = 0; index < count; index++)
                    {
                        TElASiCSignature signature = container.get_ASiCSignatures(index);
                        if (signature is TElASiCCAdESSignature)
                        {
                            TElASiCCAdESSignature cadesSignature = signature as TElASiCCAdESSignature;
                            int entryCount = cadesSignature.SignatureEntryCount;
                            for (int entry = 0; entry < entryCount; entry++)
                            {
                                remaining--;
                                if (remaining >= 0)
                                {
                                    continue;
                                }
                                TElCMSSignature cmsSignature = cadesSignature[entry].Signature;
                                TElCustomTSPClient tspClient;
                                // A TSP client is created only when a timestamp server is set;
                                // otherwise null is passed to the Upgrade call.
                                if (!lj.MA(this.rS()))
                                {
                                    this.eku.aQ();
                                    tspClient = this.eku.aI();
                                }
                                else
                                {
                                    tspClient = null;
                                }
                                TElCAdESSignatureProcessor processor = new TElCAdESSignatureProcessor(cmsSignature);
                                try
                                {
                                    // Remote signing stays off for upgrades, because no new
                                    // signature value is produced.
                                    this.J(processor, false);
                                    // For CAdES entries, the switch uses the requested toLevel,
                                    // as the XAdES branch does.
                                    switch (toLevel)
                                    {
                                        // For CAdES, only targets 3 to 8, 12 and 21 are accepted;
                                        // every other code reaches the default.
                                        case 3:
                                            processor.UpgradeToT(tspClient);
                                            break;

                                        case 4:
                                            processor.UpgradeToC(tspClient, true);
                                            break;

                                        case 5:
                                            processor.UpgradeToXType1(tspClient, tspClient);
                                            break;

                                        case 6:
                                            processor.UpgradeToXType2(tspClient, tspClient);
                                            break;

                                        case 7:
                                            processor.UpgradeToXLType1(tspClient, tspClient);
                                            break;

                                        case 8:
                                            processor.UpgradeToXLType2(tspClient, tspClient);
                                            break;

                                        case 12:
                                            processor.UpgradeToBaselineLTA(tspClient, tspClient);
                                            break;

                                        case 0x15:
                                            processor.UpgradeToExtendedA(tspClient, tspClient);
                                            break;

                                        default:
                                            lj.H(0x100001, "Unsupported signature level");
                                            break;
                                    }
                                }
                                finally
                                {
                                    disposable = processor;
                                    lj.MY(ref disposable);
                                    processor = (TElCAdESSignatureProcessor) disposable;
                                }
                                cadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }
                        }
                        else if (signature is TElASiCXAdESSignature)
                        {
                            TElASiCXAdESSignature xadesSignature = signature as TElASiCXAdESSignature;
                            int entryCount = xadesSignature.SignatureEntryCount;
                            for (int entry = 0; entry < entryCount; entry++)
                            {
                                remaining--;
                                if (remaining >= 0)
                                {
                                    continue;
                                }
                                WFD helper = new WFD();
                                try
                                {
                                    helper.K(new RF(this.T));
                                    helper.AZ(new WFp(this.f));
                                    this.eku.N(helper);
                                    helper.q((TElXAdESVerifier) (object) xadesSignature[entry].XAdESProcessor);
                                    if (!helper.bo())
                                    {
                                        lj.H(0x100003, "The signature is not a XAdES signature");
                                    }
                                    // For XAdES, the target level goes through WOk.E and the
                                    // helper also receives the timestamp server and eku.Qe().
                                    helper.I(WOk.E(toLevel), this.rS(), this.eku.Qe());
                                    this.eku.vR(helper);
                                }
                                finally
                                {
                                    disposable = helper;
                                    lj.MY(ref disposable);
                                    helper = (WFD) disposable;
                                }
                                xadesSignature.UpdateSignature();
                                done = true;
                                break;
                            }
                        }
                        else if (signature is TElASiCTimestamp)
                        {
                            // ASiC timestamps count as a position here too; selecting one leads to
                            // the 'Operation failed' call.
                            remaining--;
                            if (remaining < 0)
                            {
                                lj.MS("Operation failed");
                            }
                        }
                        if (done)
                        {
                            break;
                        }
                    }
                }
                catch (jW)
                {
                    throw;
                }
                catch (Exception exception)
                {
                    // Upgrade failures reuse the 'Timestamping failed' message.
                    el.c(exception, "Timestamping failed");
                }
                if (!done)
                {
                    lj.MS("Failed to load signature data");
                }
                this.I(container);
                container.Close();
            }
            finally
            {
                this.eku.MZ();
                disposable = container;
                lj.MY(ref disposable);
                container = (TElASiCContainer) disposable;
            }
        }

        // Properties
        [ln]
        protected string gq_
        {
            // ContentType named setting; forwards to the k accessors qU and hg.
            get
            {
                return this.qU();
            }
            set
            {
                this.hg(value);
            }
        }

        [ln]
        protected string gr_
        {
            // Forwards to eku through Ge and oP.
            get
            {
                return this.Ge();
            }
            set
            {
                this.oP(value);
            }
        }

        [ln]
        protected string gs_
        {
            // PolicyUNOrganization named setting, kept in eku through qG and hs.
            get
            {
                return this.qG();
            }
            set
            {
                this.hs(value);
            }
        }

        [ln]
        protected string M
        {
            get
            {
                return this.qS();
            }
            set
            {
                this.oZ(value);
            }
        }

        [ln]
        protected string F
        {
            // PolicyExplicitText named setting, kept in eku through GZ and oe.
            get
            {
                return this.GZ();
            }
            set
            {
                this.oe(value);
            }
        }

        [ln]
        protected bool gt_
        {
            get
            {
                return this.qr();
            }
            set
            {
                this.hh(value);
            }
        }

        [ln]
        protected int gu_
        {
            // Forwards to eku's value that J copies into the processor's GracePeriod.
            get
            {
                return this.qq();
            }
            set
            {
                this.ho(value);
            }
        }

        [ln]
        protected bool t
        {
            // Forwards to the eku value that J copies into ForceCompleteChainValidation.
            get
            {
                return this.qb();
            }
            set
            {
                this.hI(value);
            }
        }

        [ln]
        protected string gv_
        {
            // TempPath named setting, stored in W.
            get
            {
                return this.qt();
            }
            set
            {
                this.hC(value);
            }
        }

        [ln]
        protected string gw_
        {
            // AsyncDocumentID value, stored in ekz.
            get
            {
                return this.qw();
            }
            set
            {
                this.hA(value);
            }
        }

        [lk("ASiCLevel")]
        public int gx_
        {
            // ASiCLevel: reads and writes ekn through v and oo, so the 0..22 check applies to this
            // property too.
            get
            {
                return this.v();
            }
            set
            {
                this.oo(value);
            }
        }

        [lk("ASiCSignatureType")]
        public int gy_
        {
            // ASiCSignatureType: reads and writes ekm through c and oI.
            get
            {
                return this.c();
            }
            set
            {
                this.oI(value);
            }
        }

        public string rS()
        {
            return this.Gj();
        }

        public bool rG()
        {
            return this.GU();
        }

        public void hw(bool value)
        {
            this.ot(value);
        }

        [lk("RevocationCheckOption")]
        public int gz_
        {
            // Revocation check option kept in eku; J turns any non-zero value into
            // PerformRevocationCheck.
            get
            {
                return this.Gt();
            }
            set
            {
                this.ol(value);
            }
        }

        [lk("ChainValidity")]
        public int S
        {
            get
            {
                return this.GH();
            }
        }

        public Zp rb()
        {
            return this.Gr();
        }

        /// <summary>
        /// Returns the single shared ez instance that Wh and R use to format and parse values.
        /// </summary>
        public override lV.IW MG()
        {
            return WOh.ez.S;
        }

        /// <summary>
        /// ela is tested first for a bit. Because r keeps the two masks disjoint, the else branch
        /// runs only for bits forced off, and bits in neither mask leave SigningOptions as it is.
        /// </summary>
        private void ApplySigningOption(int option, TElCMSSignature signature)
        {
            if ((this.ela & option) == option)
            {
                signature.SigningOptions = signature.SigningOptions | option;
            }
            else if ((this.elb & option) == option)
            {
                signature.SigningOptions = signature.SigningOptions & ~option;
            }
        }

        // Nested Types
        public class ez : lA.Ib
        {
            // Fields
            internal static readonly WOh.ez S;

            // Methods
            public ez()
            {
            }

            /// <summary>
            /// The static constructor creates the single instance S that MG returns.
            /// </summary>
            static ez()
            {
                S = new WOh.ez();
            }

            /// <summary>
            /// Reports WOh as the type this factory creates.
            /// </summary>
            public override System.Type MO()
            {
                return typeof(WOh);
            }

            /// <summary>
            /// Creates a WOh for the given owner and context; an owner that is a WOQ receives the
            /// events.
            /// </summary>
            public override object i(object owner, object context)
            {
                return new WOh(owner, context);
            }

            public override void MY()
            {
                base.MY();
            }

            public override void MB()
            {
                base.MB();
            }
        }
    }
}
