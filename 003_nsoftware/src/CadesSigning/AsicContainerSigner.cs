/*
 * Builds, signs and extends ASiC containers by driving the SB container, CAdES, XAdES and TSP
 * classes, and keeps the component's settings and input sources in fields. Most public operations
 * branch on IsEditing. When it is false, they open or create the container, load its signatures,
 * make one change, compress and close it in a single call. When it is true, they act on a
 * container left open by OpenDocument, and AlreadySigned blocks a second change in that session.
 * PrepareContainer hooks container events back into this class, so the actual CAdES creation and
 * the XAdES setup run inside those callbacks. Processors created there send certificate-validation
 * and remote-sign requests back here, with ProcessorActive choosing the handler. Signature indices
 * passed to the upgrade, timestamp and validation-data calls count every signature entry of every
 * container signature in order, plus one step per standalone timestamp.
 */
using System;
using System.IO;
using SBStringList;
using SBDC;
using SBASiCContainer;
using SBXMLSig;
using SBXMLSec;

namespace CadesSigning
{
    /// <summary>provides functionality to generate ASiC signatures</summary>
    [ComponentAttribute("ASiCSigner", 8193, "")]
    public class AsicContainerSigner : SignedDocument
    {
        /// <summary>
        /// Paths or wildcard patterns set through SetSourceFilesText. CheckAndSetupFileList expands
        /// them into concrete file names, CommitPendingFiles clears them after adding, and
        /// FreeComponentResources releases the list.
        /// </summary>
        protected internal SBStringList.TElStringList FSourceFiles;
        /// <summary>
        /// In-memory source, together with DataBytes and DataFileName. It is used only when
        /// DataFileName is non-empty. CheckAndSetupFileList then appends an empty-string marker,
        /// and AddFilesToContainer turns that marker into an entry, preferring the stream over the
        /// bytes.
        /// </summary>
        protected internal Stream DataStream;
        protected internal byte[] DataBytes;
        protected internal string DataFileName;
        /// <summary>
        /// Set after a successful change to an opened container. Each *OpenedContainer path and
        /// SignOpenedContainer refuse to run while it is true. PrepareContainer and the constructor
        /// reset it to false.
        /// </summary>
        protected internal bool AlreadySigned;
        /// <summary>
        /// True between PrepareProcessorForSigning and FinalizeProcessorSigning.
        /// HandleCertValidatorPrepared and HandleCertValidatorFinished read it to take the
        /// processor-specific branch instead of the base handling.
        /// </summary>
        protected internal bool ProcessorActive;
        /// <summary>
        /// Converted with StrToOID in tsbASiCCAdESExternalSignEventCallback and passed in the
        /// PolicyOIDBytes slot of the CAdES create calls; an empty value yields an empty array.
        /// </summary>
        protected internal string ContentType;
        /// <summary>
        /// When ErrorUtils._bM holds for this value, AddSignatureAndManifests uses the signing
        /// digest algorithm for manifest and XAdES references instead.
        /// </summary>
        protected internal string RefHashAlgorithm;
        protected internal string RefMimeType;
        /// <summary>
        /// When non-empty, tsbASiCXAdESPrepareSignatureEventCallback assigns this same ID to every
        /// reference of the XML signer.
        /// </summary>
        protected internal string XmlRefId;
        /// <summary>
        /// Copied onto each container in PrepareContainer, as AsicOptions is; the constructor
        /// defaults this one to true.
        /// </summary>
        protected internal bool GenerateMetaInfEntry;
        protected internal int AsicOptions;
        /// <summary>
        /// Copied to Processor.UseArchivalTimestampV3 each time PrepareProcessorForSigning
        /// configures a CAdES processor.
        /// </summary>
        protected internal bool ArchivalTimestampV3Enabled;
        /// <summary>
        /// Filled by InitiateAsyncSign or a Create*Async call during SignNewContainer in async
        /// mode. ExportAsyncState then serializes it and releases it in its finally block.
        /// </summary>
        protected internal TElDCAsyncState FAsyncState;
        /// <summary>
        /// AsyncSigning and RemoteSigning are written at the start of each sign call. They are read
        /// by the container callbacks that fire later inside AddSignatureAndManifests.
        /// </summary>
        protected internal bool AsyncSigning;
        protected internal bool RemoteSigning;
        /// <summary>
        /// Accepted values are "always", "auto", "never" or anything else; AddSignatureAndManifests
        /// decides from it whether a manifest is added and which entries it references. The
        /// constructor sets "auto".
        /// </summary>
        protected internal string ManifestHandlingMode;
        
        internal struct ValidationRefsArgs
        {
            public int SignatureIndex;
            public AsicContainerSigner Owner;
        }
        
        internal struct ValidationValuesArgs
        {
            public int SignatureIndex;
            public AsicContainerSigner Owner;
        }
        
        internal struct TimestampValidationArgs
        {
            public int SignatureIndex;
            public AsicContainerSigner Owner;
        }
        
        /// <summary>
        /// TimestampType takes the values ApplyTimestamp switches on (3 to 9); any other value is
        /// rejected there.
        /// </summary>
        internal struct TimestampArgs
        {
            public int SignatureIndex;
            public AsicContainerSigner Owner;
            public int TimestampType;
        }
        
        /// <summary>
        /// TargetLevel uses the same numbering as the signing level in SigningSettings._l7b, mapped
        /// to upgrade calls in ApplyUpgrade.
        /// </summary>
        internal struct UpgradeArgs
        {
            public int SignatureIndex;
            public AsicContainerSigner Owner;
            public int TargetLevel;
        }
        
        /// <summary>
        /// Passed to ApplySigningOption for each option bit, so the static helper can read the
        /// owner's settings and write the signature's SigningOptions.
        /// </summary>
        internal struct SigningOptionsContext
        {
            public AsicContainerSigner Owner;
            public SBCMS.TElCMSSignature Signature;
        }
        
        /// <summary>
        /// Single factory instance, Instance7, created by the static constructor. GetHostFactory
        /// returns it, and GetSetting/SetSetting use it as the value converter. CreateDocument
        /// forwards both arguments unchanged to the constructor.
        /// </summary>
        public class AsicSignerFactory : SignedDocument.DocumentClassFactory
        {
            public static readonly AsicContainerSigner.AsicSignerFactory Instance7;

            protected internal AsicSignerFactory()
            {}
            
            static AsicSignerFactory()
            {
                Instance7 = new AsicContainerSigner.AsicSignerFactory();
            }
            
            /// <summary>Returns the class of the object.</summary>
            public override Type GetDocumentType()
            {
                return typeof(AsicContainerSigner);
            }
            
            public override object CreateDocument(object a, object b)
            {
                return new AsicContainerSigner(a, b);
            }
            
        }
        
        /// <summary>
        /// Extends the base container before any open or create. It copies the META-INF and options
        /// settings, then hooks three events so XAdES preparation, XAdES pre-sign and CAdES signing
        /// call back into this class. It also clears FNativeSigningCertificates so certificates
        /// copied by AddSignatureAndManifests do not mix with those of an earlier run, and resets
        /// AlreadySigned so a fresh container can be changed once.
        /// </summary>
        protected internal override SBASiCContainer.TElASiCContainer PrepareContainer()
        {
			SBASiCContainer.TElASiCContainer Result = null;
			AsicContainerSigner Self = this;

			Result = base.PrepareContainer();
			Result.GenerateMetaInfEntry = GenerateMetaInfEntry;
			Result.ASiCOptions = AsicOptions;
			Result.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(tsbASiCXAdESPrepareSignatureEventCallback);
			Result.OnBeforeXAdESSign += new SBASiCContainer.TSBASiCXAdESBeforeSignEvent(TSBASiCXAdESBeforeSignEventCallback);
			Result.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(tsbASiCCAdESExternalSignEventCallback);

			_s3c._S8A();
			Self._g8B();
			FNativeSigningCertificates.Clear();
			AlreadySigned = false;
			return Result;

        }


        protected internal override void OnContainerClosed()
        {
			AsicContainerSigner Self = this;
			Self._Eg();
        }
        
        /// <summary>
        /// Configures a CAdES processor from the component and signature settings before any
        /// create, upgrade or async call. PrepareProcessorForSigning must run before the processor
        /// does its work, because the hooked validator events check ProcessorActive, which is set
        /// here last.
        /// </summary>
        protected internal void PrepareProcessorForSigning(SBCAdES.TElCAdESSignatureProcessor Processor, bool ARemoteSign)
        {
			AsicContainerSigner Self = this;

			// Revocation checking is on whenever _w8c is non-zero; the other validation switches
			// are copied directly.
			Processor.PerformRevocationCheck = !(Self._w8c == 0);
			Processor.ForceCompleteChainValidation = _SvB;
			Processor.IgnoreChainValidationErrors = _XqB;
			Processor.OfflineMode = _it;
			Processor.GracePeriod = _JZ;
			// Bit 128 in _Cx forces SigningCertificateV2 on, while bit 128 in _XbB forces it off.
			// _Cx wins when both are set, and with neither set the processor keeps its own value.
			if ((Self.SigningSettings._Cx & 128) == 128)
				Processor.ForceSigningCertificateV2 = true;
			else
				if ((Self.SigningSettings._XbB & 128) == 128)
				Processor.ForceSigningCertificateV2 = false;

			Processor.UseArchivalTimestampV3 = ArchivalTimestampV3Enabled;
			// Bit 262144 from _Cx is added here; tsbCAdESBeforeSignEventCallback applies the same
			// bit again through ApplySigningOption just before signing.
			if ((Self.SigningSettings._Cx & 262144) == 262144)
				Processor.Signature.SigningOptions = Processor.Signature.SigningOptions + 262144;

			_s3c._S8A();
			Self._g8B();
			Processor.TrustedCertificates = FNativeTrustedCertificates;
			Processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
			Processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
			Processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(tsbCAdESBeforeSignEventCallback);

			// Remote mode maps _guc._nMA to a signature format: 1 gives CMS and 0 gives PKCS#1,
			// and any other value is rejected. The OnRemoteSign hook leads to
			// OnRemoteSignRequested, then DoExternalSign, and finally the ExternalSign event.
			if (ARemoteSign)
			{
				if (Self._guc._nMA == 1)
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				else
					if (Self._guc._nMA == 0)
					Processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					ErrorUtils._iGc(1048578, "Unsupported async sign method");

				Processor.RemoteSigningParams.ExternalHashCalculation = _Iwb._6kA;
				Processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(OnRemoteSignRequested);
				Processor.RemoteSigningMode = true;
			}

			ProcessorActive = true;
        }
        
        /// <summary>
        /// Called from finally blocks after every processor use, so a failed create or upgrade does
        /// not leave later validator events on the processor branch.
        /// </summary>
        protected internal void FinalizeProcessorSigning(SBCAdES.TElCAdESSignatureProcessor Processor)
        {
			ProcessorActive = false;
        }
        
        protected internal SBStringList.TElStringList CheckAndSetupFileList(bool AllowEmptyList)
        {
			SBStringList.TElStringList Result = null;
			int i = 0, n = 0, p = 0, q = 0;
			string s = null, t = null, u = null;
			SBCustomFSAdapter.TElVFSEntryInformationList tmpFiles = default(SBCustomFSAdapter.TElVFSEntryInformationList);
			object FakeData = null;

			// Early check: with empty lists disallowed, no source files and no bytes, the call is
			// rejected only when DataStream is also null, since a stream alone can still supply
			// data.
			if (((AllowEmptyList == false) && (FSourceFiles.Count == 0)) && ((DataBytes == null) ? 0 : DataBytes.Length) == 0)
			{
				if (DataStream == null)
					ErrorUtils._iGc(1048578, "No source data files");

			}

			Result = new SBStringList.TElStringList();
			{
				var LastFile = FSourceFiles.Count - 1;
				i = 0;
				while (i <= LastFile)
				{
					s = FSourceFiles[i];
					// Entries for which ErrorUtils._bM holds are skipped without error.
					if (!ErrorUtils._bM(s))
					{
						if ((SBStrUtils.__Global.StringIndexOf(s, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(s, '?') >= 0))
						{
							q = SBStrUtils.__Global.StringLastIndexOf(s, FDiskAdapter.PathSeparator);
							if (q >= 0)
							{
								t = SBStrUtils.__Global.StringSubstring(s, 0, q + 1);
								u = SBStrUtils.__Global.StringSubstring(s, q + 1);
							}
							else
							{
								t = "";
								u = s;
							}

							try
							{
								p = FDiskAdapter.EnumDirectoryEntries(t, u, false, out tmpFiles);
								// A non-zero enumeration result releases the partial list before
								// reporting code p, so no half-built list reaches the caller.
								if (p != 0)
								{
									FakeData = Result;
									ErrorUtils._0RA(ref FakeData);
									Result = (SBStringList.TElStringList)FakeData;
									ErrorUtils._iGc(p, "Failed to enumerate directory");

								}

								
								{
									var LastEntry = tmpFiles.Count - 1;
									n = 0;
									while (n <= LastEntry)
									{
										// Only entries of file type are taken; subdirectories
										// matched by the mask are dropped.
										if (tmpFiles[n].FileType == SBCustomFSAdapter.TSBFileType.sftFile)
							                Result.Add(tmpFiles[n].FullName);

										++n;
									}
								}
								
							}
							finally
							{
								// The enumeration list is released whether the enumeration
								// succeeded or not.
								FakeData = tmpFiles;
								ErrorUtils._0RA(ref FakeData);
								tmpFiles = (SBCustomFSAdapter.TElVFSEntryInformationList)FakeData;
							}

						}
						else
							if (File.Exists(s))
							Result.Add(s);
						else
						{
							// A non-wildcard path that does not exist releases the list and
							// reports 16777221.
							FakeData = Result;
							ErrorUtils._0RA(ref FakeData);
							Result = (SBStringList.TElStringList)FakeData;
							ErrorUtils._iGc(16777221, "The input file does not exist");

						}
					}

					++i;
				}
			}
			
			// The "" marker is added only when memory data exists and DataFileName is non-empty.
			// Memory data without a name is ignored here.
			if (((((DataBytes == null) ? 0 : DataBytes.Length) > 0) || DataStream != null) && ((DataFileName == null) ? 0 : DataFileName.Length) > 0)
				Result.Add("");

			// Checked again after expansion. A pattern matching no files, or data without a name,
			// leaves the list empty, and that is rejected unless AllowEmptyList is set.
			if ((AllowEmptyList == false) && (Result.Count == 0))
			{
				FakeData = Result;
				ErrorUtils._0RA(ref FakeData);
				Result = (SBStringList.TElStringList)FakeData;
				ErrorUtils._iGc(1048578, "No source data files");

			}

			return Result;
        }
        
        /// <summary>
        /// a selects remote signing and b selects async signing. The method checks settings, opens
        /// or creates the container, adds sources, adds the signature, and compresses it. The
        /// signature type is _hAB: 1 adds a CAdES signature, 2 a XAdES signature, and 3 a timestamp
        /// in AddSignatureAndManifests. The level is _l7b, which type 3 does not need.
        /// </summary>
        protected internal void SignNewContainer(bool a, bool b)
        {
			AsicContainerSigner Self = this;
			
			RemoteSigning = a;
			AsyncSigning = b;

			bool CommitChanges = false;
			if (Self.SigningSettings._hAB == 0)
				ErrorUtils._iGc(1048578, "The signature type is not set");
			
			if ((Self.SigningSettings._l7b == 0) && (Self.SigningSettings._hAB != 3))
				ErrorUtils._iGc(1048578, "The level is not set");

			// Type 1 rejects level 22, which has no case in the CAdES create switch. Type 2
			// rejects levels 9 to 12, the values that switch sends to the Baseline B, T, LT and
			// LTA calls.
			if (((Self.SigningSettings._hAB == 1) && (Self.SigningSettings._l7b == 22)) || ((Self.SigningSettings._hAB == 2) && (Self.SigningSettings._l7b >= 9) && (Self.SigningSettings._l7b <= 12)))
				ErrorUtils._iGc(1048578, "The selected level cannot be used with the signature type");
			
			// Remote and async modes are refused for type 3, since no signing key is involved in
			// adding a timestamp.
			if ((a || b) && (Self.SigningSettings._hAB == 3))
				ErrorUtils._iGc(1048578, "The operation is not supported for this signature type");

			// Per the messages, _p6/_Qhc are the input file name and stream, and _G0A/_6bB the
			// output name and stream. Each pair may have at most one member set.
			if ((!SBStrUtils.__Global.StringIsEmpty(_p6)) && (_Qhc != null))
				ErrorUtils._iGc(1048578, "Either input filename or input stream should be specified, but not both");

			if ((!SBStrUtils.__Global.StringIsEmpty(_p6)) && !File.Exists(_p6))
				ErrorUtils._iGc(16777221, "The input file does not exist");

			if ((!SBStrUtils.__Global.StringIsEmpty(_G0A)) && (_6bB != null))
				ErrorUtils._iGc(1048578, "Either output filename or output stream should be specified, but not both");

			if ((!SBStrUtils.__Global.StringIsEmpty(_G0A)) && File.Exists(_G0A))
				ErrorUtils._iGc(16777222, "The output file with this name already exists");

			// A local synchronous signature needs _qWb with a certificate that has a private key.
			// Remote, async and type 3 skip this check because the key is not used here.
			if ((!RemoteSigning) && (!b) && (Self.SigningSettings._hAB != 3))
			{
				if (_qWb == null || _qWb.NativeCertificate == null)
					ErrorUtils._iGc(1048578, "Certificate is required");

				if (!_qWb.NativeCertificate.PrivateKeyExists)
					ErrorUtils._iGc(1048581, "The certificate does not have an associated private key");

			}

			AsicContainerSigner S = this;
			// Empty sources are allowed when an existing container is given through _p6, _Qhc or a
			// non-empty _QGB. Otherwise at least one file or memory source must be present.
			TElStringList FileList = S.CheckAndSetupFileList((SBStrUtils.__Global.StringIsEmpty(_p6) == false) || (_Qhc != null) || (_QGB != null && _QGB.Length > 0));
			try
			{
				// true is passed when there is more than one source entry.
				Self.CreateOrOpenContainer(FileList.Count > 1);
				try
				{
					// The order matters. Existing files and signatures are loaded, and optionally
					// verified when _BLA is set and _AYB is non-empty, before the loaded event and
					// before new files are added. Manifests built later therefore see both old and
					// new entries.
					Self.RefreshFiles();
					Self.LoadSignatures();
					if (_BLA && (_AYB.Count > 0))
						Self.VerifyAllSignatures();

					Self.RaiseContainerLoaded();
					Self.AddFilesToContainer(FileList);
					// The async XAdES hook is attached before AddSignatureAndManifests, because
					// the container raises OnExternalXAdESSign during that call.
					if (b)
						FContainer.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(tsbASiCXAdESExternalSignEventCallback);

					Self.AddSignatureAndManifests();
					// The "ASiCSigner.BeforeSign.ASiCContainer" hook runs after the signature is
					// added and before compression.
					Self._6H(0, _4uc + ".BeforeSign." + "ASiCContainer", FContainer);
					Self.InternalCompressContainer(FContainer, false);
					// CommitChanges becomes true only after compression succeeds, so any earlier
					// failure reaches CloseContainer(false).
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				// This cleanup runs on success and failure alike: _Eg, then closing with the
				// commit flag, then releasing the file list built above.
				Self._Eg();
				Self.CloseContainer(CommitChanges);
				object FakeData = FileList;
				ErrorUtils._0RA(ref FakeData);
				FileList = (SBStringList.TElStringList)FakeData;
			}
        }
        
        /// <summary>
        /// Signs a container opened by OpenDocument. It runs the same settings checks as
        /// SignNewContainer but no input/output file checks, and it neither compresses nor closes
        /// the container. a selects remote mode; async mode is not offered on this path.
        /// </summary>
        protected internal void SignOpenedContainer(bool a)
        {
			AsicContainerSigner Self = this;
			
			RemoteSigning = a;
			AsyncSigning = false;
			if (!IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");
			
			// One change per editing session: any earlier successful sign, upgrade, timestamp or
			// validation-data call on this opened container blocks further calls.
			if (AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			if (Self.SigningSettings._hAB == 0)
				ErrorUtils._iGc(1048578, "The signature type is not set");
			
			if ((Self.SigningSettings._l7b == 0) && (Self.SigningSettings._hAB != 3))
				ErrorUtils._iGc(1048578, "The level is not set");

			if (((Self.SigningSettings._hAB == 1) && (Self.SigningSettings._l7b == 22)) || ((Self.SigningSettings._hAB == 2) && (Self.SigningSettings._l7b >= 9) && (Self.SigningSettings._l7b <= 12)))
				ErrorUtils._iGc(1048578, "The selected level cannot be used with the signature type");

			if ((a) && (Self.SigningSettings._hAB == 3))
				ErrorUtils._iGc(1048578, "The operation is not supported for this signature type");

			if ((!(RemoteSigning)) && (Self.SigningSettings._hAB != 3))
			{
				if (_qWb == null || _qWb.NativeCertificate == null)
					ErrorUtils._iGc(1048578, "Certificate is required");

				if (!_qWb.NativeCertificate.PrivateKeyExists)
					ErrorUtils._iGc(1048581, "The certificate does not have an associated private key");

			}

			AsicContainerSigner S = this;
			TElStringList FileList = S.CheckAndSetupFileList((SBStrUtils.__Global.StringIsEmpty(_p6) == false) || (_Qhc != null) || (_QGB != null && _QGB.Length > 0));
			try
			{
				try
				{
					Self.AddFilesToContainer(FileList);
					Self.AddSignatureAndManifests();
					// Marked signed only after both files and signature were added, so a failure
					// leaves the session open for another attempt.
					AlreadySigned = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				object FakeData = FileList;
				ErrorUtils._0RA(ref FakeData);
				FileList = (SBStringList.TElStringList)FakeData;
			}
        }
        
        /// <summary>
        /// Walks the list in order. A non-empty entry is added as a disk file. The "" marker adds
        /// DataStream under DataFileName, or, when there is no stream, DataBytes under that name.
        /// Without a name, the marker adds nothing.
        /// </summary>
        protected internal void AddFilesToContainer(SBStringList.TElStringList FileList)
        {
			int i = 0;

			{
				var LastFile = FileList.Count - 1;
				i = 0;
				while (i <= LastFile)
				{
					if (!SBStrUtils.__Global.StringIsEmpty(FileList[i]))
						FContainer.Add(FileList[i]);
					else
					{
						if ((DataStream != null) && ((DataFileName == null) ? 0 : DataFileName.Length) > 0)
							FContainer.Add(DataStream, DataFileName);
						else
							if (((DataBytes == null) ? 0 : DataBytes.Length) > 0 && ((DataFileName == null) ? 0 : DataFileName.Length) > 0)
							FContainer.Add(DataBytes, 0, (DataBytes == null) ? 0 : DataBytes.Length, DataFileName);

					}

					++i;
				}
			}
        }
        
        /// <summary>
        /// Adds one signature or timestamp to FContainer according to _hAB, and adds a manifest
        /// when wanted. A manifest is considered only with ExtendedSignatureForm. Entries named
        /// "mimetype" or "META-INF", or whose unparsed path starts with "META-INF", are never
        /// referenced.
        /// </summary>
        protected internal void AddSignatureAndManifests()
        {
			AsicContainerSigner Self = this;
			int DigestAlg = 0, RefHashAlg = 0;
			SBASiCContainer.TElASiCManifest Manifest = null;

			// The signing chain from _kHB goes into FNativeSigningCertificates, which
			// PrepareContainer emptied. AddCAdESSignature and AddXAdESSignature receive it below.
			CertificateCopier.CopyCertificates(Self._kHB, (SBCustomCertStorage.TElCustomCertStorage)Self.FNativeSigningCertificates, true);
			DigestAlg = AlgorithmMapper._F9(Self.SigningSettings._doc);
			// Example: with RefHashAlgorithm unset and the signing digest mapping to algorithm X,
			// both DigestAlg and RefHashAlg are X. When RefHashAlgorithm is set, only the manifest
			// and XML references use it.
			if (!ErrorUtils._bM(Self.RefHashAlgorithm))
				RefHashAlg = AlgorithmMapper._F9(Self.RefHashAlgorithm);
			else
				RefHashAlg = DigestAlg;

			TElASiCCAdESSignature CAdESSig = null;
			TElASiCXAdESSignature XAdESSig = null;
			TElASiCXAdESSignatureEntry XAdESEntry = null;
			TElASiCTimestamp Timestamp = null;
			SBArcZip.TElZipArchiveDirectoryEntry Entry = default(SBArcZip.TElZipArchiveDirectoryEntry);
			int m = 0, r = 0, EntryIndex = 0;
			TElStringList ReferencedPaths = new TElStringList();
			try
			{
				// Collects every entry path already referenced by any existing manifest, so the
				// default mode can tell new data from data already covered.
				bool shouldAdd = false;
				int LastManifest = Self.FContainer.ManifestCount - 1;
				m = 0;
				while (m <= LastManifest)
				{
					int LastReference = Self.FContainer.get_Manifests(m).ReferenceCount - 1;
					r = 0;
					while (r <= LastReference)
					{
						ReferencedPaths.Add(Self.FContainer.get_Manifests(m)[r].Entry.Path);
						++r;
					}

					++m;
				}

				// "always" and "auto" always want a manifest, and "never" never does. Any other
				// value wants one only if some data entry is not yet in ReferencedPaths. For
				// example, a.txt referenced by an old manifest plus a newly added b.txt gives
				// true, while a.txt alone gives false.
				if (ErrorUtils._akc(Self.ManifestHandlingMode, "always") || ErrorUtils._akc(Self.ManifestHandlingMode, "auto"))
					shouldAdd = true;
				else
					if (ErrorUtils._akc(Self.ManifestHandlingMode, "never"))
					shouldAdd = false;
				else
				{
					shouldAdd = false;
					int LastEntry = Self.FContainer.Directory.EntriesCount - 1;
					r = 0;
					while (r <= LastEntry)
					{
						Entry = Self.FContainer.Directory[r];
						if (!SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(Entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(Entry.UnparsedPath, "META-INF") && (ReferencedPaths.IndexOf(Entry.Path) < 0))
						{
							shouldAdd = true;
							break;
						}

						++r;
					}
				}
								
				// CAdES: one signature entry with the certificate and chain, and the signing
				// digest set on its CMS message. The actual CMS creation happens later in
				// tsbASiCCAdESExternalSignEventCallback.
				if (Self.SigningSettings._hAB == 1)
				{
					CAdESSig = Self.FContainer.AddCAdESSignature();
					EntryIndex = CAdESSig.AddSignatureEntry(Self._qWb.NativeCertificate, Self.FNativeSigningCertificates);
					CAdESSig.CMSMessage[EntryIndex].DigestAlgorithm = DigestAlg;
					if (Self.ExtendedSignatureForm && shouldAdd)
					{
						Manifest = Self.FContainer.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
						Manifest.HashAlgorithm = RefHashAlg;
						int LastEntry = Self.FContainer.Directory.EntriesCount - 1;
						r = 0;
						while (r <= LastEntry)
						{
							Entry = Self.FContainer.Directory[r];
							if (!SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(Entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(Entry.UnparsedPath, "META-INF"))
							{
								// Under "always" or "auto", every data entry goes into the new
								// manifest. In other modes only entries not already referenced do,
								// and "never" does not get here since shouldAdd is false. _or logs
								// each path before it is added.
								if (ErrorUtils._akc(Self.ManifestHandlingMode, "always") || ErrorUtils._akc(Self.ManifestHandlingMode, "auto") || (ReferencedPaths.IndexOf(Entry.Path) < 0))
								{
									Self._or("AddReference", Entry.Path);
									Manifest.AddReference(Entry, Self.RefMimeType);
								}

							}

							++r;
						}

						// Linking the manifest to the signature is what makes this signature cover
						// the manifest's references.
						Manifest.Signature = CAdESSig;
					}

				}
				else
					if (Self.SigningSettings._hAB == 2)
				{
					// XAdES: the signature method comes from the certificate's key and the digest,
					// references use RefHashAlg, and the last entry is taken as the one just
					// added.
					XAdESSig = Self.FContainer.AddXAdESSignature(Self._qWb.NativeCertificate, Self.FNativeSigningCertificates, XmlElementLocator.GetSignatureMethodBasedOnCertificate(Self._qWb.NativeCertificate, DigestAlg, false), RefHashAlg);
					XAdESEntry = XAdESSig[XAdESSig.SignatureEntryCount - 1];
					// Unlike the CAdES and timestamp branches, the XAdES entry references every
					// data entry whenever ExtendedSignatureForm is set. The manifest is created
					// only when shouldAdd is true, hence the null checks.
					if (Self.ExtendedSignatureForm)
					{
						if (shouldAdd)
						{
							Manifest = Self.FContainer.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							Manifest.HashAlgorithm = RefHashAlg;
						}

						int LastEntry = Self.FContainer.Directory.EntriesCount - 1;
						r = 0;
						while (r <= LastEntry)
						{
							Entry = Self.FContainer.Directory[r];
							if (!SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(Entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(Entry.UnparsedPath, "META-INF"))
							{
								if ((Manifest != null) && (ErrorUtils._akc(Self.ManifestHandlingMode, "always") || ErrorUtils._akc(Self.ManifestHandlingMode, "auto") || (ReferencedPaths.IndexOf(Entry.Path) < 0)))
								{
									Self._or("AddReference", Entry.Path);
									Manifest.AddReference(Entry, Self.RefMimeType);
								}

								XAdESEntry.AddReference(Entry);
							}

							++r;
						}

						if (Manifest != null)
                        {
							Manifest.Signature = XAdESSig;

						}
					}

				}
				else
					if ((Self.SigningSettings._hAB == 3) && !SBStrUtils.__Global.StringIsEmpty(Self._j6A))
				{
					Timestamp = Self.FContainer.AddTimestamp(Self.GetTSPClient());
					if (Self.ExtendedSignatureForm && shouldAdd)
					{
						Manifest = Self.FContainer.AddManifest();
						Manifest.HashAlgorithm = RefHashAlg;
						int LastEntry = Self.FContainer.Directory.EntriesCount - 1;
						r = 0;
						while (r <= LastEntry)
						{
							Entry = Self.FContainer.Directory[r];
							if (!SBStrUtils.__Global.StringEquals(Entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(Entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(Entry.UnparsedPath, "META-INF"))
							{
								if (ErrorUtils._akc(Self.ManifestHandlingMode, "always") || ErrorUtils._akc(Self.ManifestHandlingMode, "auto") || (ReferencedPaths.IndexOf(Entry.Path) < 0))
								{
									Self._or("AddReference", Entry.Path);
									Manifest.AddReference(Entry, Self.RefMimeType);
								}

							}

							++r;
						}

						Manifest.Signature = Timestamp;
					}

				}

			}
			finally
			{
				// ReferencedPaths is released on every exit from the method.
				object FakeData = ReferencedPaths;
				ErrorUtils._0RA(ref FakeData);
				ReferencedPaths = (SBStringList.TElStringList)FakeData;
			}

        }
        
        /// <summary>
        /// Both Raise* overrides forward to _Vbb cast with 'as'. The constructor assigns _Vbb only
        /// when its first argument implements IAsicsignerEvents.
        /// </summary>
        protected internal override void RaiseTimestampRequest(string a, string b, string[] c, bool[] d)
        {
            if (_Vbb != null)
                (_Vbb as CryptoEvents.IAsicsignerEvents).FireTimestampRequest( a, b, c, d);

        }
        
        protected internal override void RaiseExternalSign(string a, string b, string c, string d, string[] e)
        {
            if (_Vbb != null)
                (_Vbb as CryptoEvents.IAsicsignerEvents).FireExternalSign( a, b, c, d, e);

        }

        /// <summary>
        /// While a processor is active, the validator receives this component's settings and is
        /// registered in ValidatorRegistry. Otherwise the base behavior applies.
        /// </summary>
        protected internal override void HandleCertValidatorPrepared(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
        {
			AsicContainerSigner Self = this;

			if (ProcessorActive)
			{
				Self.ApplyCertValidatorSettings(CertValidator);
				ValidatorRegistry.Attach(CertValidator);
			}
			else
				base.HandleCertValidatorPrepared(CertValidator, Cert);

        }
        
        /// <summary>
        /// While a processor is active, the validator's log text, validity and reason go into _stA,
        /// and the validator is unregistered. During ApplyUpgrade and ApplyTimestamp, _stA is the
        /// per-signature SignatureInfo; otherwise the base behavior applies.
        /// </summary>
        protected internal override void HandleCertValidatorFinished(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
        {
			if (ProcessorActive)
			{
				_stA.UpdateValidationResult(CertValidator.InternalLogger.Log.Text, Validity, Reason);
				ValidatorRegistry.Detach(CertValidator);
			}
			else
				base.HandleCertValidatorFinished(CertValidator, Cert, Validity, Reason);

        }

        
        /// <summary>
        /// Builds the request for the ExternalSign event and decodes the answer. Example: with
        /// hashing not external and no PSS, ParamStr is "InputIsHash=1;Scheme=PKCS1". With PSS,
        /// "Scheme=PSS" is followed by parameters read from the signing certificate. A null
        /// processor leaves KeyID and ParamStr empty. When _Iwb._FGc is 3 or 4, the encoded hash is
        /// wrapped by AlgorithmMapper._Djb and the reply unwrapped by _6oA; otherwise both are
        /// passed directly.
        /// </summary>
        protected internal byte[] DoExternalSign(SBCAdES.TElCAdESSignatureProcessor Processor, byte[] Hash)
        {
			try
			{
				string[] Signature = null;

				string ParamStr = "";
				string KeyID = "";

				if (Processor != null)
				{
					KeyID = _s3c._xZB;
					if (Processor.RemoteSigningParams.ExternalHashCalculation)
						ParamStr = "InputIsHash=0";
					else
						ParamStr = "InputIsHash=1";

					if (Processor.Signature.UsePSS)
					{
						ParamStr = ParamStr + ";" + "Scheme=PSS";
						ParamStr = ParamStr + AlgorithmMapper.GetPSSSchemeParamsFromCert(_qWb.NativeCertificate);
					}
					else
						ParamStr = ParamStr + ";" + "Scheme=PKCS1";
				}

				string EncodedToSign;
				if (_Iwb._FGc == 3 || _Iwb._FGc == 4)
					EncodedToSign = AlgorithmMapper._Djb(_Iwb, "", KeyID, ParamStr, ErrorUtils._dXb(Hash, 0, (Hash == null) ? 0 : Hash.Length));
				else
					EncodedToSign = ErrorUtils._dXb(Hash, 0, (Hash == null) ? 0 : Hash.Length);

				Signature = ErrorUtils._UZb("");

				// The event handler fills the Signature array passed here, and the code after this
				// call decodes that returned signature.
				RaiseExternalSign("", KeyID, ParamStr, EncodedToSign, Signature);
				if (_Iwb._FGc == 3 || _Iwb._FGc == 4)
					return AlgorithmCodec._MZc(AlgorithmMapper._6oA(_Iwb, ErrorUtils._bec(Signature)));
				else
					return AlgorithmCodec._MZc(ErrorUtils._bec(Signature));
			}
			catch (Exception)
			{
				// Any exception yields the value from ErrorUtils._G3b, the same call the
				// constructor uses to initialize DataBytes.
				return ErrorUtils._G3b();
			}
        }

        /// <summary>
        /// Runs when the container prepares a XAdES signature. In remote mode, only _guc._nMA 0
        /// (PKCS#1) is allowed here, while the CAdES path also accepts 1. Each reference is logged
        /// and, with XmlRefId set, given that ID. The "XMLSigner" hook fires before the settings
        /// change and the "XAdESSigner" hook after SetupXAdESSigner, so each handler sees the state
        /// at its point.
        /// </summary>
        protected internal void tsbASiCXAdESPrepareSignatureEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner)
        {
			AsicContainerSigner Self = this;

			if (RemoteSigning)
			{
				if (Self._guc._nMA == 0)
					Signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					ErrorUtils._iGc(1048578, "Unsupported async sign method");

				Signer.RemoteSigningParams.ExternalHashCalculation = _Iwb._6kA;
				Signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(_3BA);
			}

			int i = 0;
			{
				var LastReference = Signer.References.Count - 1;
				i = 0;
				while (i <= LastReference)
				{
					Self._or("AddXMLReference", Signer.References.get_ReferenceDefault(i).URI);
					if ((XmlRefId == null ? 0 : XmlRefId.Length) > 0)
						Signer.References.get_ReferenceDefault(i).ID = XmlRefId;

					++i;
				}
			}
			Self._6H(0, _4uc + ".BeforeSign." + "XMLSigner", Signer);
			_s3c._S8A();
			// The form stored in _1dA is derived from the level _l7b by XAdESFormConverter._gQc
			// before SetupXAdESSigner reads the settings.
			Self.SigningSettings._TOB = true;
			Self.SigningSettings._1dA = XAdESFormConverter._gQc(Self.SigningSettings._l7b);
			Self.SigningSettings._xgA = 3;
			Self._cIB();
			Self._g8B();
			Self.SetupXAdESSigner(XAdESSigner, Self.SigningSettings._doc);
			Self._6H(0, _4uc + ".BeforeSign." + "XAdESSigner", XAdESSigner);
        }
        
        /// <summary>
        /// In async mode, GenerateSignatureAsync is requested before BeforeXMLSign and
        /// SetupSignedPropsRef run on the signer.
        /// </summary>
        protected internal void TSBASiCXAdESBeforeSignEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner)
        {
			AsicContainerSigner Self = this;

			if (AsyncSigning)
				Signer.GenerateSignatureAsync();

			Self.BeforeXMLSign(Signer);
			Self.SetupSignedPropsRef(Signer);

        }
        
        /// <summary>
        /// Async XAdES path, hooked only by SignNewContainer with async set. It accepts only
        /// _Iwb._nMA 0 as PKCS#1. It fills authenticated request parameters from _Iwb, adding the
        /// "neocps" parameter only when _Iwb._xZc is non-empty, and asks for the full chain. The
        /// resulting state goes to FAsyncState for ExportAsyncState.
        /// </summary>
        protected internal void tsbASiCXAdESExternalSignEventCallback(object Sender, SBXMLSig.TElXMLSigner Signer, SBXMLAdESIntf.TElXAdESSigner XAdESSigner, SBXMLCore.TElXMLDOMElement ParentElement)
        {
			SBDCSec.TElDCClientPSKRequestSignatureHandler DCHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters Parameters = new SBDCSec.TElDCParameters();

			try
			{
				SBDC.TSBDCAsyncSignMethod AsyncSignMethod;
				if (_Iwb._nMA == 0)
					AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				else
				{
					ErrorUtils._iGc(1048578, "Unsupported async sign method");
					AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}

				if ((_Iwb._xZc == null ? 0 : _Iwb._xZc.Length) > 0)
					Parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(_Iwb._xZc), 0);

				DCHandler.KeyID = _Iwb._SCc;
				DCHandler.KeySecret = _Iwb._GBC;
				Parameters.AsyncSignMethod = AsyncSignMethod;
				Parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				Parameters.SecurityParameters.SignatureHandler = DCHandler;
				Parameters.SecurityParameters.UseAuthenticatedRequests = true;
				Parameters.SecurityParameters.HashAlgorithm = _Iwb._3fb;
				Parameters.PublicKeyAlgorithm = _Iwb._Web;
				Parameters.DocumentID = _Iwb._P2B;
				Signer.SignatureType = 4;

				// InitiateAsyncSign takes a TElXMLDOMNode by ref, and a ref argument must match
				// that type exactly, so the element is copied into a local of that type.
				SBXMLCore.TElXMLDOMNode FakeParentElement = ParentElement;
				FAsyncState = Signer.InitiateAsyncSign(Parameters, ref FakeParentElement, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
			}
			finally
			{
				// The parameters and handler are handed to ErrorUtils._0RA through object-typed
				// locals, since a ref argument must be exactly object. Each cast back stores
				// whatever _0RA leaves.
				object FakeData = Parameters;
				ErrorUtils._0RA(ref FakeData);
				Parameters = (SBDCSec.TElDCParameters)FakeData;
				FakeData = DCHandler;
				ErrorUtils._0RA(ref FakeData);
				DCHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)FakeData;
			}

        }
        
        /// <summary>
        /// Performs the real CAdES creation for a signature the container is adding. The processor
        /// is configured, the signing time taken from _96B, and a TSP client built only when _j6A
        /// is set. Then one Create call is made by level. FakeConfig is _s3c viewed as
        /// SignatureInfo and supplies the policy-related arguments of the EPES variants.
        /// </summary>
        protected internal void tsbASiCCAdESExternalSignEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate SigningCertificate, SBCustomCertStorage.TElCustomCertStorage Chain)
        {
			AsicContainerSigner Self = this;
			byte[] PolicyOIDBytes, QualifierOIDBytes;
			SBCAdES.TElCAdESSignatureProcessor Processor = null;
			SBTSPClient.TElCustomTSPClient TSPClient;
			SignatureInfo FakeConfig = (SignatureInfo)(object)_s3c;
			SBDCSec.TElDCParameters Parameters = null;
			SBDCSec.TElDCClientPSKRequestSignatureHandler DCHandler = null;

			Processor = new SBCAdES.TElCAdESSignatureProcessor(Signature);
			try
			{
				Self.PrepareProcessorForSigning(Processor, RemoteSigning);
				Signature.SigningTime = Self.SigningSettings._96B;
				if (!ErrorUtils._bM(_j6A))
					TSPClient = Self.GetTSPClient();
				else
					TSPClient = null;

				Self._6H(0, _4uc + ".BeforeSign." + "SignatureProcessor", Processor);
				Self._6H(0, _4uc + ".BeforeSign." + "CMSSignature", Signature);
				// QualifierOIDBytes comes from FakeConfig._Hib and PolicyOIDBytes from
				// ContentType; each becomes an empty array when its string is empty.
				if (SBStrUtils.__Global.StringIsEmpty(FakeConfig._Hib))
					QualifierOIDBytes = SBUtils.__Global.EmptyArray();
				else
					QualifierOIDBytes = SBStrUtils.__Global.StrToOID(FakeConfig._Hib);

				if (SBStrUtils.__Global.StringIsEmpty(ContentType))
					PolicyOIDBytes = SBUtils.__Global.EmptyArray();
				else
					PolicyOIDBytes = SBStrUtils.__Global.StrToOID(ContentType);

				// Async levels accepted are 1, 2, 9, 13 and 14; other levels are reported as
				// 28311567. _Iwb._nMA 1 selects PKCS#7 and 0 selects PKCS#1. The parameter setup
				// matches the XAdES async callback.
				if (AsyncSigning)
				{
					SBDC.TSBDCAsyncSignMethod AsyncSignMethod;
					if (_Iwb._nMA == 1)
						AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					else
						if (_Iwb._nMA == 0)
						AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					else
					{
						ErrorUtils._iGc(1048578, "Unsupported async sign method");
						AsyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}

					DCHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					Parameters = new SBDCSec.TElDCParameters();
					if ((_Iwb._xZc == null ? 0 : _Iwb._xZc.Length) > 0)
						Parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(_Iwb._xZc), 0);

					DCHandler.KeyID = _Iwb._SCc;
					DCHandler.KeySecret = _Iwb._GBC;
					Parameters.AsyncSignMethod = AsyncSignMethod;
					Parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					Parameters.SecurityParameters.SignatureHandler = DCHandler;
					Parameters.SecurityParameters.UseAuthenticatedRequests = true;
					Parameters.SecurityParameters.HashAlgorithm = _Iwb._3fb;
					Parameters.PublicKeyAlgorithm = _Iwb._Web;
					Parameters.DocumentID = _Iwb._P2B;
					switch (Self.SigningSettings._l7b)
					{
						case 1:
							FAsyncState = Processor.CreateBESAsync(SigningCertificate, Chain, PolicyOIDBytes, Parameters, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
							break;
						case 2:
							FAsyncState = Processor.CreateEPESAsync(SigningCertificate, Chain, QualifierOIDBytes, AlgorithmMapper._F9(FakeConfig._AvB), FakeConfig._b4b, FakeConfig._kt, FakeConfig._ABc, FakeConfig._zoc, FakeConfig._NC, PolicyOIDBytes, Parameters, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
							break;
						case 9:
							FAsyncState = Processor.CreateBaselineBAsync(SigningCertificate, Chain, PolicyOIDBytes, Parameters, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
							break;
						case 13:
							FAsyncState = Processor.CreateExtendedBESAsync(SigningCertificate, Chain, PolicyOIDBytes, Parameters, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
							break;
						case 14:
							FAsyncState = Processor.CreateExtendedEPESAsync(SigningCertificate, Chain, QualifierOIDBytes, AlgorithmMapper._F9(FakeConfig._AvB), FakeConfig._b4b, FakeConfig._kt, FakeConfig._ABc, FakeConfig._zoc, FakeConfig._NC, PolicyOIDBytes, Parameters, SBStrUtils.__Global.StrToUTF8(_Iwb._l3));
							break;
						default:
							ErrorUtils._iGc(28311567, "Unsupported signature level");
							break;
					}
				}
				else
				{
					// The synchronous switch covers levels 1 to 21. Level 12 (CreateBaselineLTA)
					// takes no chain or policy and passes the TSP client twice. Level 21 takes the
					// chain but no policy.
					switch (Self.SigningSettings._l7b)
					{
						case 1:
							Processor.CreateBES(SigningCertificate, Chain, PolicyOIDBytes);
							break;
						case 2:
							Processor.CreateEPES(SigningCertificate, Chain, PolicyOIDBytes, QualifierOIDBytes, AlgorithmMapper._F9(FakeConfig._AvB), FakeConfig._b4b, FakeConfig._kt, FakeConfig._ABc, FakeConfig._zoc, FakeConfig._NC);
							break;
						case 3:
							Processor.CreateT(SigningCertificate, Chain, PolicyOIDBytes, TSPClient);
							break;
						case 4:
							Processor.CreateC(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, true);
							break;
						case 5:
							Processor.CreateXType1(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 6:
							Processor.CreateXType2(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 7:
							Processor.CreateXLType1(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 8:
							Processor.CreateXLType2(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 9:
							Processor.CreateBaselineB(SigningCertificate, Chain, PolicyOIDBytes);
							break;
						case 10:
							Processor.CreateBaselineT(SigningCertificate, Chain, PolicyOIDBytes, TSPClient);
							break;
						case 11:
							Processor.CreateBaselineLT(SigningCertificate, Chain, PolicyOIDBytes, TSPClient);
							break;
						case 12:
							Processor.CreateBaselineLTA(SigningCertificate, TSPClient, TSPClient);
							break;
						case 13:
							Processor.CreateExtendedBES(SigningCertificate, Chain, PolicyOIDBytes);
							break;
						case 14:
							Processor.CreateExtendedEPES(SigningCertificate, Chain, PolicyOIDBytes, QualifierOIDBytes, AlgorithmMapper._F9(FakeConfig._AvB), FakeConfig._b4b, FakeConfig._kt, FakeConfig._ABc, FakeConfig._zoc, FakeConfig._NC);
							break;
						case 15:
							Processor.CreateExtendedT(SigningCertificate, Chain, PolicyOIDBytes, TSPClient);
							break;
						case 16:
							Processor.CreateExtendedC(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, true);
							break;
						case 17:
							Processor.CreateExtendedXType1(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 18:
							Processor.CreateExtendedXType2(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 19:
							Processor.CreateExtendedXLType1(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 20:
							Processor.CreateExtendedXLType2(SigningCertificate, Chain, PolicyOIDBytes, TSPClient, TSPClient);
							break;
						case 21:
							Processor.CreateExtendedA(SigningCertificate, Chain, TSPClient, TSPClient);
							break;
						default:
							ErrorUtils._iGc(16777217, "Unsupported level");
							break;
					}
				}

			}
			finally
			{
				// FinalizeProcessorSigning runs first so ProcessorActive drops even when a Create
				// call fails. Parameters and DCHandler stay null in the synchronous path.
				Self.FinalizeProcessorSigning(Processor);
				object FakeData = Processor;
				ErrorUtils._0RA(ref FakeData);
				Processor = (SBCAdES.TElCAdESSignatureProcessor)FakeData;
				FakeData = Parameters;
				ErrorUtils._0RA(ref FakeData);
				Parameters = (SBDCSec.TElDCParameters)FakeData;
				FakeData = DCHandler;
				ErrorUtils._0RA(ref FakeData);
				DCHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)FakeData;
			}

        }

        /// <summary>
        /// Applies each of the 19 single-bit options 1, 2, 4, … up to 262144 (2^0 to 2^18) to the
        /// signature just before signing. A null signature returns without changes.
        /// </summary>
        protected internal void tsbCAdESBeforeSignEventCallback(object Sender, SBCMS.TElCMSSignature Signature, SBX509.TElX509Certificate Cert, SBCustomCertStorage.TElCustomCertStorage Chain)
        {
			AsicContainerSigner.SigningOptionsContext Args = default(AsicContainerSigner.SigningOptionsContext);
			Args.Owner = this;
			Args.Signature = Signature;
			if (Args.Signature == null)
				return;

			ApplySigningOption(ref Args, 1);
			ApplySigningOption(ref Args, 2);
			ApplySigningOption(ref Args, 4);
			ApplySigningOption(ref Args, 8);
			ApplySigningOption(ref Args, 16);
			ApplySigningOption(ref Args, 32);
			ApplySigningOption(ref Args, 64);
			ApplySigningOption(ref Args, 128);
			ApplySigningOption(ref Args, 256);
			ApplySigningOption(ref Args, 512);
			ApplySigningOption(ref Args, 1024);
			ApplySigningOption(ref Args, 2048);
			ApplySigningOption(ref Args, 4096);
			ApplySigningOption(ref Args, 8192);
			ApplySigningOption(ref Args, 16384);
			ApplySigningOption(ref Args, 32768);
			ApplySigningOption(ref Args, 65536);
			ApplySigningOption(ref Args, 131072);
			ApplySigningOption(ref Args, 262144);
        }

        /// <summary>
        /// The sender becomes the processor only if it is a TElCAdESSignatureProcessor, else null.
        /// The signature from DoExternalSign for input b is returned through c.
        /// </summary>
        protected internal void OnRemoteSignRequested(object a, byte[] b, ref byte[] c)
        {
			byte[] Hash = c;
			AsicContainerSigner Self = this;

			SBCAdES.TElCAdESSignatureProcessor Processor;
			if (a is SBCAdES.TElCAdESSignatureProcessor)
				Processor = a as SBCAdES.TElCAdESSignatureProcessor;
			else
				Processor = null;

			Hash = Self.DoExternalSign(Processor, b);
			c = Hash;
        }
        
		/// <summary>
		/// Gets or sets the list of files which shall be signed
		/// </summary>
        public string GetSourceFilesText()
        {
			string Result = FSourceFiles.Text;
			return Result;
        }
        
        /// <summary>
        /// The text is split into entries by the string list; each entry is a path or a wildcard
        /// pattern that CheckAndSetupFileList will check or expand.
        /// </summary>
        public void SetSourceFilesText(string a)
        {
			FSourceFiles.Text = a;
        }

        /// <summary>
        /// Gets or sets a stream containing input data, from a stream
        /// </summary>
        public Stream GetDataStream()
        {
			Stream Result = DataStream;
			return Result;
        }
        
        public void SetDataStream(Stream a)
        {
            DataStream = a;
        }

        /// <summary>
        /// Allows to get or set the contents of the file to be signed
        /// </summary>
        public byte[] GetDataBytes()
        {
			byte[] Result = DataBytes;
			return Result;
        }
        
        /// <summary>
        /// Stores the value ErrorUtils._3oB returns for a, not the argument itself.
        /// </summary>
        public void SetDataBytes(byte[] a)
        {
            DataBytes = ErrorUtils._3oB(a);
        }

        public string GetDataFileName()
        {
			string Result = DataFileName;
			return Result;
        }
        
        public void SetDataFileName(string a)
        {
            DataFileName = a;
        }
        
        /// <summary>
        /// Eight setting names are handled here and everything else goes to the base. String values
        /// pass through the factory's _wQA, booleans through _rsB, and ASiCOptions is first turned
        /// to text by XAdESFormConverter._6B. SetSetting is the mirror, using _2wb, _Nd and _whb.
        /// </summary>
        protected internal override string GetSetting(string a)
        {
			string Result = "";
			if (ErrorUtils._akc(a, "ContentType"))
				Result = GetHostFactory()._wQA(ContentType);
			else
				if (ErrorUtils._akc(a, "GenerateMetaInfEntry"))
				Result = GetHostFactory()._rsB(GenerateMetaInfEntry);
			else
				if (ErrorUtils._akc(a, "ASiCOptions"))
				Result = GetHostFactory()._wQA(XAdESFormConverter._6B(AsicOptions));
			else
				if (ErrorUtils._akc(a, "RefMimeType"))
				Result = GetHostFactory()._wQA(RefMimeType);
			else
				if (ErrorUtils._akc(a, "RefHashAlgorithm"))
				Result = GetHostFactory()._wQA(RefHashAlgorithm);
			else
				if (ErrorUtils._akc(a, "XmlRefID"))
				Result = GetHostFactory()._wQA(XmlRefId);
			else
				if (ErrorUtils._akc(a, "ManifestHandlingMode"))
				Result = GetHostFactory()._wQA(ManifestHandlingMode);
			else
				if (ErrorUtils._akc(a, "UseArchivalTimestampV3"))
				Result = GetHostFactory()._rsB(ArchivalTimestampV3Enabled);
			else
				Result = base.GetSetting(a);

			return Result;
        }
        
        protected internal override void SetSetting(string a, string b)
        {
			if (ErrorUtils._akc(a, "ContentType"))
				ContentType = GetHostFactory()._2wb(b);
			else
				if (ErrorUtils._akc(a, "GenerateMetaInfEntry"))
				GenerateMetaInfEntry = GetHostFactory()._Nd(b);
			else
				if (ErrorUtils._akc(a, "ASiCOptions"))
				AsicOptions = XAdESFormConverter._whb(GetHostFactory()._2wb(b));
			else
				if (ErrorUtils._akc(a, "RefMimeType"))
				RefMimeType = GetHostFactory()._2wb(b);
			else
				if (ErrorUtils._akc(a, "RefHashAlgorithm"))
				RefHashAlgorithm = GetHostFactory()._2wb(b);
			else
				if (ErrorUtils._akc(a, "XmlRefID"))
				XmlRefId = GetHostFactory()._2wb(b);
			else
				if (ErrorUtils._akc(a, "ManifestHandlingMode"))
				ManifestHandlingMode = GetHostFactory()._2wb(b);
			else
				if (ErrorUtils._akc(a, "UseArchivalTimestampV3"))
				ArchivalTimestampV3Enabled = GetHostFactory()._Nd(b);
			else
				base.SetSetting(a, b);
        }
        
        public SignatureInfo GetSigningSettings()
        {
			SignatureInfo Result = (SignatureInfo)(object)_s3c;
			return Result;
        }
        
        /// <summary>
        /// Calls _s3c.CopyFrom with a, so _s3c stays the same object that SigningSettings and the
        /// callbacks read.
        /// </summary>
        public void SetSigningSettings(SignatureInfo a)
        {
			_s3c.CopyFrom((SettingsItem)a);
        }
        
        /// <summary>initializes descendant class instance</summary>
        public AsicContainerSigner(object a, object b) : 
                base(a, b)
        {
			if (a is CryptoEvents.IAsicsignerEvents)
				_Vbb = a as ISignatureChainEvents;

			_4uc = "ASiCSigner";
			_BLA = false;
			FSourceFiles = new SBStringList.TElStringList();
			DataStream = null;
			DataBytes = ErrorUtils._G3b();
			DataFileName = "";
			FAsyncState = null;
			AsyncSigning = false;
			RemoteSigning = false;
			ContentType = "";
			RefHashAlgorithm = "";
			RefMimeType = "";
			XmlRefId = "";
			GenerateMetaInfEntry = true;
			AsicOptions = 0;
			ProcessorActive = false;
			AlreadySigned = false;
			ManifestHandlingMode = "auto";
			ArchivalTimestampV3Enabled = false;
        }
        
        /// <summary>performs the destruction of the class instance being destroyed</summary>
        public override void FreeComponentResources()
        {
			// The source list is released through an object-typed local before the base frees its
			// own resources.
			object SourceFiles = FSourceFiles;
			ErrorUtils._0RA(ref SourceFiles);
			FSourceFiles = (SBStringList.TElStringList)SourceFiles;
			base.FreeComponentResources();
        }
        
        /// <summary>
        /// Enters edit mode. It is rejected when any input file, stream or _QGB data is set. It
        /// creates or opens the container with ExtendedSignatureForm and sets IsEditing, so later
        /// sign and upgrade calls take the opened-container branches.
        /// </summary>
        public void OpenDocument()
        {
			AsicContainerSigner Self = this;
			if (!SBStrUtils.__Global.StringIsEmpty(_p6) || _Qhc != null || (_QGB == null ? 0 : _QGB.Length) > 0)
				ErrorUtils._iGc(1048578, "Either input filename or input stream should be specified, but not both");

			Self.CreateOrOpenContainer(ExtendedSignatureForm);
			IsEditing = true;
        }
        
        /// <summary>
        /// a is the flat signature index and b the timestamp type. The call is rejected when
        /// ErrorUtils._bM holds for _MXA, before any container work.
        /// </summary>
        public void AddTimestampToSignature(int a, int b)
        {
			AsicContainerSigner Self = this;
			AsicContainerSigner.TimestampArgs Args = default(AsicContainerSigner.TimestampArgs);
			Args.SignatureIndex = a;
			Args.Owner = this;
			Args.TimestampType = b;
			if (ErrorUtils._bM(Self._MXA))
				ErrorUtils._iGc(1048578, "No timestamp server specified");

			if (Self.IsEditing)
                TimestampOpenedContainer(ref Args );
			else
                TimestampNewContainer(ref Args );
        }
        
        /// <summary>creates a digital signature and saves the result</summary>
        public void SignLocally()
        {
			AsicContainerSigner Self = this;

			if (Self.IsEditing)
				Self.SignOpenedContainer(false);
			else
				Self.SignNewContainer(false, false);
        }
        
        /// <summary>
        /// Same dispatch as SignLocally, with remote mode, so the key stays outside and
        /// DoExternalSign obtains signatures through the ExternalSign event.
        /// </summary>
        public void SignRemotely()
        {
			AsicContainerSigner Self = this;

			if (Self.IsEditing)
				Self.SignOpenedContainer(true);
			else
				Self.SignNewContainer(true, false);
        }

        /// <summary>
        /// Runs a full async SignNewContainer, during which a callback stores FAsyncState, then
        /// serializes that state as UTF-8 text. JSON is used when _Iwb._FGc is 4 and XML otherwise.
        /// The state is released in the outer finally even if serialization fails.
        /// </summary>
        public string ExportAsyncState()
        {
			AsicContainerSigner Self = this;
			string Result = "";
			MemoryStream AsyncSignState = null;
			try
			{
				Self.SignNewContainer(false, true);
				AsyncSignState = new MemoryStream();
				try
				{
					if (_Iwb._FGc == 4)
						FAsyncState.SaveToStream(AsyncSignState, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						FAsyncState.SaveToStream(AsyncSignState, SBDCXMLEnc.__Global.DCXMLEncoding());

					Result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(AsyncSignState));
				}
				finally
				{
					object FakeData = AsyncSignState;
					ErrorUtils._0RA(ref FakeData);
					AsyncSignState = (MemoryStream)FakeData;
				}
			}
			finally
			{
				object FakeData = FAsyncState;
				ErrorUtils._0RA(ref FakeData);
				FAsyncState = (SBDC.TElDCAsyncState)FakeData;
			}

			return Result;
        }

		
        /// <summary>
        /// Finishes an async signature in the existing container. The state is looked up by
        /// document ID, JSON when _Iwb._FGc is 4. The container's last signature is taken. For
        /// CAdES, its last entry completes with the state. For XAdES, a fresh XML signer receives
        /// the signing certificate from the state without its key value, then completes the
        /// document. The container is then compressed and closed. Edit mode is refused.
        /// </summary>
        public void CompleteAsyncSign(string a)
        {
			AsicContainerSigner Self = this;
			if (Self.IsEditing)
				ErrorUtils._CkB("Method not supported in edit mode");

			TElDCAsyncState _AsyncState = AsyncStateRegistry.FindStateByDocumentID(a, _Iwb._P2B, _Iwb._FGc == 4);
			SBASiCContainer.TElASiCContainer TmpContainer = PrepareContainer();
			try
			{
				Self.InternalOpenContainer(TmpContainer);
				// With no signature in the container, there is nothing to complete; the async
				// placeholder is expected to be the last signature.
				if (TmpContainer.ASiCSignatureCount <= 0)
					ErrorUtils._CkB("No signature found to complete the asynchronous signing");

				try
				{
					SBASiCContainer.TElASiCSignature KnownSignature = TmpContainer.get_ASiCSignatures(TmpContainer.ASiCSignatureCount - 1);
					if (KnownSignature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature CAdESSignatures = KnownSignature as SBASiCContainer.TElASiCCAdESSignature;
						SBCMS.TElCMSSignature CAdESSignature = CAdESSignatures[CAdESSignatures.SignatureEntryCount - 1].Signature;
						Self._6H(0, _4uc + ".BeforeCompleteSign." + "CMSSignature", CAdESSignature);
						CAdESSignature.CompleteAsyncSign(_AsyncState);
						Self._6H(0, _4uc + ".AfterCompleteSign." + "CMSSignature", CAdESSignature);
						CAdESSignatures.UpdateSignature();
					}
					else
						if (KnownSignature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature XAdESSignatures = KnownSignature as SBASiCContainer.TElASiCXAdESSignature;
						SBX509.TElX509Certificate SigningCert = null;
						SBXMLSec.TElXMLKeyInfoX509Data KeyInfo = null;
						TElXMLSigner XMLSigner = new TElXMLSigner((SBBaseClasses.Component)null);
						try
						{
							SigningCert = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(_AsyncState);
							if (SigningCert != null)
							{
								KeyInfo = new TElXMLKeyInfoX509Data(false);
								KeyInfo.IncludeKeyValue = false;
								KeyInfo.Certificate = SigningCert;
								XMLSigner.KeyData = KeyInfo;
							}

							Self._6H(0, _4uc + ".BeforeCompleteAsyncSign." + "XMLSigner", XMLSigner);
							XMLSigner.CompleteAsyncSign(XAdESSignatures.XMLDocument, _AsyncState);
						}
						finally
						{
							object FakeData = XMLSigner;
							ErrorUtils._0RA(ref FakeData);
							XMLSigner = (TElXMLSigner)FakeData;
							FakeData = KeyInfo;
							ErrorUtils._0RA(ref FakeData);
							KeyInfo = (SBXMLSec.TElXMLKeyInfoX509Data)FakeData;
							FakeData = SigningCert;
							ErrorUtils._0RA(ref FakeData);
							SigningCert = (SBX509.TElX509Certificate)FakeData;
						}

						XAdESSignatures.UpdateSignature();
					}
					else
						ErrorUtils._CkB("No signature found to complete the asynchronous signing");

				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._5cb(E, "Failed to sign data");
				}
				Self.InternalCompressContainer(TmpContainer, false);
				TmpContainer.Close();
			}
			finally
			{
				// Cleanup runs even on failure: _Eg, then release of the async state and the
				// temporary container.
				Self._Eg();
				object FakeData = _AsyncState;
				ErrorUtils._0RA(ref FakeData);
				_AsyncState = (TElDCAsyncState)FakeData;
				FakeData = TmpContainer;
				ErrorUtils._0RA(ref FakeData);
				TmpContainer = (SBASiCContainer.TElASiCContainer)FakeData;
			}

        }

		
		/// <summary>Extracts data to be signed by the external signature provider from the signature state object.</summary>
        public string ExtractAdditionalData(string a)
        {
			AsicContainerSigner Self = this;
			string Result = "";
			if (Self.IsEditing)
				ErrorUtils._CkB("Method not supported in edit mode");

			TElDCAsyncState _AsyncState = AsyncStateRegistry.FindStateByDocumentID(a, _Iwb._P2B, _Iwb._FGc == 4);
			try
			{
				Self._6H(0, _4uc + ".BeforeExtractAsyncData." + "AsyncState", _AsyncState);
				byte[] Data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(_AsyncState);
				Result = SBStrUtils.__Global.UTF8ToStr(Data);
			}
			finally
			{
				object FakeData = _AsyncState;
				ErrorUtils._0RA(ref FakeData);
				_AsyncState = (TElDCAsyncState)FakeData;
			}

			return Result;
        }

		/// <summary>Updates a previously created signature</summary>
        public void UpgradeSignature(int a, int b)
        {
			AsicContainerSigner Self = this;

			AsicContainerSigner.UpgradeArgs Args = default(AsicContainerSigner.UpgradeArgs);
			Args.SignatureIndex = a;
			Args.Owner = this;
			Args.TargetLevel = b;
			if (Self.IsEditing)
                UpgradeOpenedContainer(ref Args );
			else
                UpgradeNewContainer(ref Args);

        }
		
        /// <summary>
        /// Adds the pending sources to the opened container without signing, then clears
        /// FSourceFiles and the memory source so a later sign does not add them a second time.
        /// </summary>
        public void CommitPendingFiles()
        {
			AsicContainerSigner Self = this;
			if (!Self.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			AsicContainerSigner Fake = this;
			SBStringList.TElStringList FileList = Fake.CheckAndSetupFileList((SBStrUtils.__Global.StringIsEmpty(_p6) == false) || (_Qhc != null) || (_QGB != null && _QGB.Length > 0));
			try
			{
				try
				{
					Self.AddFilesToContainer(FileList);
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

				FSourceFiles.Clear();
				DataStream = null;
				DataBytes = ErrorUtils._G3b();
				DataFileName = "";
			}
			finally
			{
				object FakeData = FileList;
				ErrorUtils._0RA(ref FakeData);
				FileList = (SBStringList.TElStringList)FakeData;
			}

        }

		/// <summary>Adds RefsOnly XAdES extended validation data to signature objects</summary>
        [ActionAttribute("AddValidationDataRefs")]
        public void AddValidationDataRefs(int a)
        {
			AsicContainerSigner Self = this;
			
			AsicContainerSigner.ValidationRefsArgs Data = default(AsicContainerSigner.ValidationRefsArgs);
			Data.SignatureIndex = a;
			Data.Owner = this;
			if (Self.IsEditing)
				ApplyValidationRefsToOpenedContainer(ref Data);
			else
				ApplyValidationRefsToNewContainer(ref Data);

        }

		/// <summary>Adds XAdES extended validation data to signature objects by value.</summary>
        [ActionAttribute("AddValidationDataValues")]
        public void AddValidationDataValues(int a)
        {
			AsicContainerSigner Self = this;
			
			AsicContainerSigner.ValidationValuesArgs Data = default(AsicContainerSigner.ValidationValuesArgs);
			Data.SignatureIndex = a;
			Data.Owner = this;
			if (Self.IsEditing)
				ApplyValidationValuesToOpenedContainer(ref Data);
			else
				ApplyValidationValuesToNewContainer(ref Data);

        }

		/// <summary>Adds extended validation data to XAdES timestamps by value.</summary>
        [ActionAttribute("AddTimestampValidationData")]
        public void AddTimestampValidationData(int a)
        {
			AsicContainerSigner Self = this;
			
			AsicContainerSigner.TimestampValidationArgs Data = default(AsicContainerSigner.TimestampValidationArgs);
			Data.SignatureIndex = a;
			Data.Owner = this;
			if (Self.IsEditing)
				ApplyTimestampValidationDataToOpenedContainer(ref Data);
			else
				ApplyTimestampValidationDataToNewContainer(ref Data);
        }

        /// <summary>
        /// Read-only access to the signing settings. The instance is replaced only through
        /// SetSigningSettings' CopyFrom, and most code here reads it as Self.SigningSettings.
        /// </summary>
        public SignatureInfo SigningSettings
        {
			get
            {
                return GetSigningSettings();
            }
        }

        public override ComponentHost.ValueConverter GetHostFactory()
        {
			return AsicContainerSigner.AsicSignerFactory.Instance7;
        }

		/// <summary>
		/// _Cx takes priority over _XbB. Example with Opt 4: if _Cx has bit 4, the bit is set on
		/// the signature; otherwise, if _XbB has it, the bit is cleared; otherwise SigningOptions
		/// keeps bit 4 as it was.
		/// </summary>
		internal static void ApplySigningOption(ref AsicContainerSigner.SigningOptionsContext a, int Opt)
        {
			if ((a.Owner.SigningSettings._Cx & Opt) == Opt)
				a.Signature.SigningOptions = a.Signature.SigningOptions | Opt;
			else
				if ((a.Owner.SigningSettings._XbB & Opt) == Opt)
				a.Signature.SigningOptions = a.Signature.SigningOptions & ( ~ Opt);

		}

		/// <summary>
		/// Finds the signature entry at the flat index and adds a timestamp of type TimestampType
		/// to it. Example: the container holds a CAdES signature with 2 entries, then a XAdES
		/// signature. For index 2, j goes 1 and 0 on the CAdES entries and -1 on the XAdES entry,
		/// which is chosen. A standalone timestamp consumes one index and is rejected if selected.
		/// </summary>
		internal static void ApplyTimestamp(ref AsicContainerSigner.TimestampArgs a)
        {
			if (a.SignatureIndex < 0 || a.SignatureIndex >= a.Owner._AYB.Count)
				ErrorUtils._CkB("Index out of bounds");

			SBASiCContainer.TElASiCSignature KSig = null;
			SignatureInfo SigCfg = null;
			SBASiCContainer.TElASiCCAdESSignature KCSig = null;
			SBASiCContainer.TElASiCXAdESSignature KXSig = null;
			SBCMS.TElCMSSignature Signature = null;
			SBTSPClient.TElCustomTSPClient TSPClient;
			int Idx = 0, i = 0, Cnt = 0, j = 0;
			bool UpgradeDone = false;

			try
			{
				j = a.SignatureIndex;
				int LastSignature = a.Owner.FContainer.ASiCSignatureCount - 1;
				Idx = 0;
				while (Idx <= LastSignature)
				{
					KSig = a.Owner.FContainer.get_ASiCSignatures(Idx);
					if (KSig is SBASiCContainer.TElASiCCAdESSignature)
					{
						KCSig = KSig as SBASiCContainer.TElASiCCAdESSignature;
						int LastEntry = KCSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								// While the timestamp is added, _stA points to the per-signature
								// settings, so validator results land there. The finally block
								// restores _s3c.
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								a.Owner._stA = SigCfg;
								try
								{
									Signature = KCSig[i].Signature;
									TSPClient = a.Owner.GetTSPClient();
									Cnt = 0;
									// Types 3 and 5 add the signature and content timestamps;
									// types 4 and 6 to 9 add validation timestamps (ESC, certs and
									// CRLs, archive, archive2, archive3). A non-zero result code
									// is reported with the code formatted by _I3B.
									switch (a.TimestampType)
									{
										case 3:
											Cnt = Signature.AddTimestamp(TSPClient);
											break;
										case 5:
											Cnt = Signature.AddContentTimestamp(TSPClient);
											break;
										case 4:
											Cnt = Signature.AddValidationTimestamp(TSPClient, SBCMS.TSBCMSTimestampType.cvtESC);
											break;
										case 6:
											Cnt = Signature.AddValidationTimestamp(TSPClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
											break;
										case 7:
											Cnt = Signature.AddValidationTimestamp(TSPClient, SBCMS.TSBCMSTimestampType.cvtArchive);
											break;
										case 8:
											Cnt = Signature.AddValidationTimestamp(TSPClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
											break;
										case 9:
											Cnt = Signature.AddValidationTimestamp(TSPClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
											break;
										default:
											ErrorUtils._iGc(1048578, "Invalid timestamp type");
											break;
									}

									if (Cnt != 0)
										ErrorUtils._4SB(28311555, "Timestamping failed: 0x{0}", new object[] { ErrorUtils._I3B(Cnt, 5) });

									KCSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCXAdESSignature)
					{
						KXSig = KSig as SBASiCContainer.TElASiCXAdESSignature;
						int LastEntry = KXSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								// A XAdES entry needs settings marked as XAdES (_TOB), otherwise
								// it is rejected before any change.
								if (!SigCfg._TOB)
									ErrorUtils._iGc(1048579, "The signature is not a XAdES signature");

								a.Owner._stA = SigCfg;
								try
								{
									a.Owner.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor);
									a.Owner.AddTimestamp((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor, SigCfg, a.TimestampType);
									KXSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCTimestamp)
					{
						--j;
						if (j < 0)
							ErrorUtils._CkB("Timestamping failed");

					}

					if (UpgradeDone)
						break;

					++Idx;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._5cb(E, "Timestamping failed");
			}

			// Also reached when the index passed the early range check but no entry matched, for
			// example when _AYB counts more than the container's signatures hold.
			if (!UpgradeDone)
				ErrorUtils._CkB("Index out of bounds");

        }
        
        /// <summary>
        /// One-shot variant: opens the container, loads files and signatures, optionally verifies
        /// them, raises the loaded event, timestamps, compresses, then closes it. Only negative
        /// indices are checked here; the upper bound is left to ApplyTimestamp, which runs after
        /// LoadSignatures. The same pattern repeats in the other *NewContainer helpers.
        /// </summary>
        internal static void TimestampNewContainer(ref AsicContainerSigner.TimestampArgs a)
        {
			if (a.SignatureIndex < 0)
				ErrorUtils._CkB("Index out of bounds");

			bool CommitChanges = false;
			try
			{
				a.Owner.OpenContainer();
				try
				{
					a.Owner.RefreshFiles();
					a.Owner.LoadSignatures();
					if (a.Owner._BLA && (a.Owner._AYB.Count > 0))
						a.Owner.VerifyAllSignatures();

					a.Owner.RaiseContainerLoaded();
					ApplyTimestamp(ref a );
					a.Owner.InternalCompressContainer(a.Owner.FContainer, false);
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				a.Owner._Eg();
				a.Owner.CloseContainer(CommitChanges);
			}
        }
        
        /// <summary>
        /// Edit-mode variant. It requires an opened container with no earlier change this session,
        /// and marks the session changed only after ApplyTimestamp returns.
        /// </summary>
        internal static void TimestampOpenedContainer(ref AsicContainerSigner.TimestampArgs a)
        {
			if (!a.Owner.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			if (a.Owner.AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			try
			{
				ApplyTimestamp(ref a );
				a.Owner.AlreadySigned = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._aRA(E);
			}
        }
        
        /// <summary>
        /// Finds the entry at the flat index, with the same walk as ApplyTimestamp, and upgrades it
        /// to TargetLevel. CAdES entries are handled directly by a processor. XAdES entries go
        /// through Upgrade with the level converted by _gQc, wrapped between _g8B and _Eg.
        /// Per-signature settings sit in _stA for the duration.
        /// </summary>
        internal static void ApplyUpgrade(ref AsicContainerSigner.UpgradeArgs a)
        {
			if (a.SignatureIndex < 0 || a.SignatureIndex >= a.Owner._AYB.Count)
				ErrorUtils._CkB("Index out of bounds");

			SBASiCContainer.TElASiCSignature KSig = null;
			SignatureInfo SigCfg = null;
			SBASiCContainer.TElASiCCAdESSignature KCSig = null;
			SBASiCContainer.TElASiCXAdESSignature KXSig = null;
			SBCMS.TElCMSSignature Signature = null;
			SBCAdES.TElCAdESSignatureProcessor Processor = null;
			SBTSPClient.TElCustomTSPClient TSPClient, m;
			int Idx = 0, i = 0;
			int j = 0;
			bool UpgradeDone = false;

			try
			{
				j = a.SignatureIndex;
				int LastSignature = a.Owner.FContainer.ASiCSignatureCount - 1;
				Idx = 0;
				while (Idx <= LastSignature)
				{
					KSig = a.Owner.FContainer.get_ASiCSignatures(Idx);
					if (KSig is SBASiCContainer.TElASiCCAdESSignature)
					{
						KCSig = KSig as SBASiCContainer.TElASiCCAdESSignature;
						int LastEntry = KCSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								a.Owner._stA = SigCfg;
								try
								{
									Signature = KCSig[i].Signature;
									// For levels 12 and 21, the signature is validated first so
									// the processor can use the result; a validation exception is
									// swallowed and the upgrade still proceeds.
									if (a.TargetLevel == 12 || a.TargetLevel == 21)
									{
										try
										{
											a.Owner.FContainer.Validate(KCSig);
										}
										catch (Exception)
										{
										}
									}

									if (!ErrorUtils._bM(a.Owner._MXA))
										TSPClient = a.Owner.GetTSPClient();
									else
										TSPClient = null;

									Processor = new SBCAdES.TElCAdESSignatureProcessor(Signature);
									try
									{
										a.Owner.PrepareProcessorForSigning(Processor, false);
										// m is null when the signature already passes
										// Processor.IsT(), otherwise the TSP client. It is passed
										// as the first TSP argument of the C, X, XL, Baseline LTA
										// and Extended A upgrades.
										if (Processor.IsT())
											m = null;
										else
											m = TSPClient;

										// Level pairs share one call: 3, 10 and 15 upgrade to T;
										// 4/16 to C; 5/17 and 6/18 to X types 1 and 2; 7/19 and
										// 8/20 to XL types 1 and 2. Level 11 goes to Baseline LT,
										// 12 to Baseline LTA, and 21 to Extended A.
										switch (a.TargetLevel)
										{
											case 3:
											case 10:
											case 15:
												Processor.UpgradeToT(TSPClient);
												break;
											case 4:
											case 16:
												Processor.UpgradeToC(m, true);
												break;
											case 5:
											case 17:
												Processor.UpgradeToXType1(m, TSPClient);
												break;
											case 6:
											case 18:
												Processor.UpgradeToXType2(m, TSPClient);
												break;
											case 7:
											case 19:
												Processor.UpgradeToXLType1(m, TSPClient);
												break;
											case 8:
											case 20:
												Processor.UpgradeToXLType2(m, TSPClient);
												break;
											case 11:
												Processor.UpgradeToBaselineLT(TSPClient);
												break;
											case 12:
												Processor.UpgradeToBaselineLTA(m, TSPClient);
												break;
											case 21:
												Processor.UpgradeToExtendedA(m, TSPClient);
												break;
											default:
												ErrorUtils._iGc(1048577, "Unsupported signature level");
												break;
										}

										// The validator log, validity and reason from the upgrade
										// are copied into the per-signature settings after the
										// upgrade call returns.
										SigCfg._3h = Signature.LastValidatorLog;
										SigCfg._2uA = AlgorithmMapper.ConvertCertificateValidity(Signature.LastValidatorValidity);
										SigCfg._3HB = AlgorithmMapper._Tib(Signature.LastValidatorReason);
									}
									finally
									{
										a.Owner.FinalizeProcessorSigning(Processor);
										object FakeData = Processor;
										ErrorUtils._0RA(ref FakeData);
										Processor = (SBCAdES.TElCAdESSignatureProcessor)FakeData;
									}

									KCSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCXAdESSignature)
					{
						KXSig = KSig as SBASiCContainer.TElASiCXAdESSignature;
						int LastEntry = KXSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								if (!SigCfg._TOB)
									ErrorUtils._iGc(1048579, "The signature is not a XAdES signature");

								a.Owner._stA = SigCfg;
								try
								{
									a.Owner.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor);
									a.Owner._g8B();
									try
									{
										a.Owner.Upgrade((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor, SigCfg, XAdESFormConverter._gQc(a.TargetLevel));
									}
									finally
									{
										a.Owner._Eg();
									}

									KXSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCTimestamp)
					{
						--j;
						if (j < 0)
							ErrorUtils._CkB("Operation failed");

					}

					if (UpgradeDone)
						break;

					++Idx;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._5cb(E, "Timestamping failed");
			}

			if (!UpgradeDone)
				ErrorUtils._CkB("Index out of bounds");

        }
        
        /// <summary>
        /// One-shot upgrade: the same open, load, apply, compress and close sequence as
        /// TimestampNewContainer. CommitChanges stays false unless compression finishes.
        /// </summary>
        internal static void UpgradeNewContainer(ref AsicContainerSigner.UpgradeArgs a)
        {
			if (a.SignatureIndex < 0)
				ErrorUtils._CkB("Index out of bounds");

			bool CommitChanges = false;
			try
			{
				a.Owner.OpenContainer();
				try
				{
					a.Owner.RefreshFiles();
					a.Owner.LoadSignatures();
					if (a.Owner._BLA && (a.Owner._AYB.Count > 0))
						a.Owner.VerifyAllSignatures();

					a.Owner.RaiseContainerLoaded();
					ApplyUpgrade(ref a );
					a.Owner.InternalCompressContainer(a.Owner.FContainer, false);
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				a.Owner._Eg();
				a.Owner.CloseContainer(CommitChanges);
			}
        }
        
        /// <summary>
        /// Edit-mode upgrade, subject to the one-change-per-session rule through AlreadySigned.
        /// </summary>
        internal static void UpgradeOpenedContainer(ref AsicContainerSigner.UpgradeArgs a)
        {
			if (!a.Owner.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			if (a.Owner.AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			try
			{
				ApplyUpgrade(ref a );
				a.Owner.AlreadySigned = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._aRA(E);
			}
        }
        
        /// <summary>
        /// Walks the flat index like ApplyUpgrade, but only XAdES entries are accepted. For
        /// example, index 0 landing on a first CAdES signature is rejected as "Operation failed".
        /// The chosen verifier is set up, and references are added between _g8B and _Eg before the
        /// signature is updated.
        /// </summary>
        internal static void ApplyValidationRefs(ref AsicContainerSigner.ValidationRefsArgs a)
        {
			if (a.SignatureIndex < 0 || a.SignatureIndex >= a.Owner._AYB.Count)
				ErrorUtils._CkB("Index out of bounds");

			SBASiCContainer.TElASiCSignature KSig = null;
			SignatureInfo SigCfg = null;
			SBASiCContainer.TElASiCCAdESSignature KCSig = null;
			SBASiCContainer.TElASiCXAdESSignature KXSig = null;
			int Idx = 0, i = 0, j = 0;
			bool UpgradeDone = false;

			try
			{
				j = a.SignatureIndex;
				int LastSignature = a.Owner.FContainer.ASiCSignatureCount - 1;
				Idx = 0;
				while (Idx <= LastSignature)
				{
					KSig = a.Owner.FContainer.get_ASiCSignatures(Idx);
					if (KSig is SBASiCContainer.TElASiCCAdESSignature)
					{
						KCSig = KSig as SBASiCContainer.TElASiCCAdESSignature;
						int LastEntry = KCSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
								ErrorUtils._CkB("Operation failed");

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCXAdESSignature)
					{
						KXSig = KSig as SBASiCContainer.TElASiCXAdESSignature;
						int LastEntry = KXSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								if (!SigCfg._TOB)
									ErrorUtils._iGc(1048579, "The signature is not a XAdES signature");

								a.Owner._stA = SigCfg;
								try
								{
									a.Owner.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor);
									a.Owner._g8B();
									try
									{
										a.Owner.AddValidationDataRefs((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor, SigCfg);
									}
									finally
									{
										a.Owner._Eg();
									}

									KXSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCTimestamp)
					{
						--j;
						if (j < 0)
							ErrorUtils._CkB("Operation failed");

					}

					if (UpgradeDone)
						break;

					++Idx;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._5cb(E, "Operation failed");
			}

			if (!UpgradeDone)
				ErrorUtils._CkB("Index out of bounds");

        }
        
        /// <summary>
        /// One-shot wrapper around ApplyValidationRefs, with the same open, load, apply, compress
        /// and close sequence and commit flag.
        /// </summary>
        internal static void ApplyValidationRefsToNewContainer(ref AsicContainerSigner.ValidationRefsArgs a)
        {
			if (a.SignatureIndex < 0)
				ErrorUtils._CkB("Index out of bounds");

			bool CommitChanges = false;
			try
			{
				a.Owner.OpenContainer();
				try
				{
					a.Owner.RefreshFiles();
					a.Owner.LoadSignatures();
					if (a.Owner._BLA && (a.Owner._AYB.Count > 0))
						a.Owner.VerifyAllSignatures();

					a.Owner.RaiseContainerLoaded();
					ApplyValidationRefs(ref a );
					a.Owner.InternalCompressContainer(a.Owner.FContainer, false);
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				a.Owner._Eg();
				a.Owner.CloseContainer(CommitChanges);
			}
        }
        
        /// <summary>
        /// Edit-mode wrapper; it sets AlreadySigned once ApplyValidationRefs returns.
        /// </summary>
        internal static void ApplyValidationRefsToOpenedContainer(ref AsicContainerSigner.ValidationRefsArgs a)
        {
			if (!a.Owner.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			if (a.Owner.AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			try
			{
				ApplyValidationRefs(ref a );
				a.Owner.AlreadySigned = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._aRA(E);
			}
        }
        
        /// <summary>
        /// Identical walk and XAdES-only rule as ApplyValidationRefs, but AddValidationDataValues
        /// is called on the chosen verifier, which adds the values.
        /// </summary>
        internal static void ApplyValidationValues(ref AsicContainerSigner.ValidationValuesArgs a)
        {
			if (a.SignatureIndex < 0 || a.SignatureIndex >= a.Owner._AYB.Count)
				ErrorUtils._CkB("Index out of bounds");

			SBASiCContainer.TElASiCSignature KSig = null;
			SignatureInfo SigCfg = null;
			SBASiCContainer.TElASiCCAdESSignature KCSig = null;
			SBASiCContainer.TElASiCXAdESSignature KXSig = null;
			int Idx = 0, i = 0, j = 0;
			bool UpgradeDone = false;

			try
			{
				j = a.SignatureIndex;
				int LastSignature = a.Owner.FContainer.ASiCSignatureCount - 1;
				Idx = 0;
				while (Idx <= LastSignature)
				{
					KSig = a.Owner.FContainer.get_ASiCSignatures(Idx);
					if (KSig is SBASiCContainer.TElASiCCAdESSignature)
					{
						KCSig = KSig as SBASiCContainer.TElASiCCAdESSignature;
						int LastEntry = KCSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
								ErrorUtils._CkB("Operation failed");

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCXAdESSignature)
					{
						KXSig = KSig as SBASiCContainer.TElASiCXAdESSignature;
						int LastEntry = KXSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								if (!SigCfg._TOB)
									ErrorUtils._iGc(1048579, "The signature is not a XAdES signature");

								a.Owner._stA = SigCfg;
								try
								{
									a.Owner.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor);
									a.Owner._g8B();
									try
									{
										a.Owner.AddValidationDataValues((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor, SigCfg);
									}
									finally
									{
										a.Owner._Eg();
									}

									KXSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCTimestamp)
					{
						--j;
						if (j < 0)
							ErrorUtils._CkB("Operation failed");

					}

					if (UpgradeDone)
						break;

					++Idx;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._5cb(E, "Operation failed");
			}

			if (!UpgradeDone)
				ErrorUtils._CkB("Index out of bounds");

        }
        
        /// <summary>
        /// One-shot wrapper around ApplyValidationValues; an index below zero is rejected before
        /// the container is opened.
        /// </summary>
        internal static void ApplyValidationValuesToNewContainer(ref AsicContainerSigner.ValidationValuesArgs a)
        {
			if (a.SignatureIndex < 0)
				ErrorUtils._CkB("Index out of bounds");

			bool CommitChanges = false;
			try
			{
				a.Owner.OpenContainer();
				try
				{
					a.Owner.RefreshFiles();
					a.Owner.LoadSignatures();
					if (a.Owner._BLA && (a.Owner._AYB.Count > 0))
						a.Owner.VerifyAllSignatures();

					a.Owner.RaiseContainerLoaded();
					ApplyValidationValues(ref a );
					a.Owner.InternalCompressContainer(a.Owner.FContainer, false);
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				a.Owner._Eg();
				a.Owner.CloseContainer(CommitChanges);
			}
        }
        
        /// <summary>
        /// Edit-mode wrapper around ApplyValidationValues, guarded by IsEditing and AlreadySigned.
        /// </summary>
        internal static void ApplyValidationValuesToOpenedContainer(ref AsicContainerSigner.ValidationValuesArgs a)
        {
			if (!a.Owner.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			if (a.Owner.AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			try
			{
				ApplyValidationValues(ref a );
				a.Owner.AlreadySigned = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._aRA(E);
			}
        }
        
        /// <summary>
        /// Same XAdES-only walk, calling AddTimestampValidationData on the chosen verifier with its
        /// per-signature settings in _stA. Not finding the index ends in "Index out of bounds".
        /// </summary>
        internal static void ApplyTimestampValidationData(ref AsicContainerSigner.TimestampValidationArgs a)
        {
			if (a.SignatureIndex < 0 || a.SignatureIndex >= a.Owner._AYB.Count)
				ErrorUtils._CkB("Index out of bounds");

			SBASiCContainer.TElASiCSignature KSig = null;
			SignatureInfo SigCfg = null;
			SBASiCContainer.TElASiCCAdESSignature KCSig = null;
			SBASiCContainer.TElASiCXAdESSignature KXSig = null;
			int Idx = 0, i = 0, j = 0;
			bool UpgradeDone = false;

			try
			{
				j = a.SignatureIndex;
				int LastSignature = a.Owner.FContainer.ASiCSignatureCount - 1;
				Idx = 0;
				while (Idx <= LastSignature)
				{
					KSig = a.Owner.FContainer.get_ASiCSignatures(Idx);
					if (KSig is SBASiCContainer.TElASiCCAdESSignature)
					{
						KCSig = KSig as SBASiCContainer.TElASiCCAdESSignature;
						int LastEntry = KCSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
								ErrorUtils._CkB("Operation failed");

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCXAdESSignature)
					{
						KXSig = KSig as SBASiCContainer.TElASiCXAdESSignature;
						int LastEntry = KXSig.SignatureEntryCount - 1;
						i = 0;
						while (i <= LastEntry)
						{
							--j;
							if (j < 0)
							{
								SigCfg = a.Owner.Signatures._oFA(a.SignatureIndex);
								if (!SigCfg._TOB)
									ErrorUtils._iGc(1048579, "The signature is not a XAdES signature");

								a.Owner._stA = SigCfg;
								try
								{
									a.Owner.SetupXAdESVerifier((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor);
									a.Owner._g8B();
									try
									{
										a.Owner.AddTimestampValidationData((SBXMLAdESIntf.TElXAdESVerifier)KXSig[i].XAdESProcessor, SigCfg);
									}
									finally
									{
										a.Owner._Eg();
									}

									KXSig.UpdateSignature();
								}
								finally
								{
									a.Owner._stA = a.Owner._s3c;
								}

								UpgradeDone = true;
								break;
							}

							++i;
						}

					}
					else
						if (KSig is SBASiCContainer.TElASiCTimestamp)
					{
						--j;
						if (j < 0)
							ErrorUtils._CkB("Operation failed");

					}

					if (UpgradeDone)
						break;

					++Idx;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._5cb(E, "Operation failed");
			}

			if (!UpgradeDone)
				ErrorUtils._CkB("Index out of bounds");

        }
        
        /// <summary>
        /// One-shot wrapper around ApplyTimestampValidationData. It closes with CommitChanges false
        /// unless compression finished.
        /// </summary>
        internal static void ApplyTimestampValidationDataToNewContainer(ref AsicContainerSigner.TimestampValidationArgs a)
        {
			if (a.SignatureIndex < 0)
				ErrorUtils._CkB("Index out of bounds");

			bool CommitChanges = false;
			try
			{
				a.Owner.OpenContainer();
				try
				{
					a.Owner.RefreshFiles();
					a.Owner.LoadSignatures();
					if (a.Owner._BLA && (a.Owner._AYB.Count > 0))
						a.Owner.VerifyAllSignatures();

					a.Owner.RaiseContainerLoaded();
					ApplyTimestampValidationData(ref a );
					a.Owner.InternalCompressContainer(a.Owner.FContainer, false);
					CommitChanges = true;
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					ErrorLogger._aRA(E);
				}

			}
			finally
			{
				a.Owner._Eg();
				a.Owner.CloseContainer(CommitChanges);
			}
        }
        
        /// <summary>
        /// Edit-mode wrapper around ApplyTimestampValidationData; it marks the session changed only
        /// after the call returns.
        /// </summary>
        internal static void ApplyTimestampValidationDataToOpenedContainer(ref AsicContainerSigner.TimestampValidationArgs a)
        {
			if (!a.Owner.IsEditing)
				ErrorUtils._iGc(1048579, "The document is not opened");

			if (a.Owner.AlreadySigned)
				ErrorUtils._iGc(16777223, "The document has already been signed once during this session");

			try
			{
				ApplyTimestampValidationData(ref a );
				a.Owner.AlreadySigned = true;
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger._aRA(E);
			}
        }

    }
}
