/*
 * Opens, edits, saves and verifies an ASiC container on top of the XAdES signature handler base.
 * BeginEdit opens the container from a file path, a byte array or a stream, lists its entries,
 * builds one AsicSignature record per CAdES or XAdES signature entry and per container timestamp,
 * can verify them, and raises a loaded event; EndEdit can compress the result to a path,
 * InputStream2 or SigningData, and then closes. Records are addressed by one flattened index that
 * counts entries across the container's signatures in container order, so LoadSignatures, the
 * verify methods and RemoveSignatureAt must all walk the signatures the same way.
 * ActiveNewSignature points at the record under verification, because certificate-validator
 * callbacks write chain results into it. Zip extraction callbacks, gated by SkipExtraction, send
 * extracted data to a listener-chosen path, to InputStream2 or to memory.
 */
namespace Core
{
	public class SignedDocument : XAdESSignatureHandler
	{
		/// <summary>
		/// The open container. OpenContainer, CreateOrOpenContainer, EndEdit and the extract and
		/// verify methods test it against null to decide whether a document is open.
		/// </summary>
		protected internal SBASiCContainer.TElASiCContainer FContainer;

		protected internal SBDiskFSAdapter.TElDiskFileSystemAdapter FDiskAdapter;

		/// <summary>
		/// Target folder passed to every FContainer.Extract call; ResetState sets it to an empty
		/// string.
		/// </summary>
		protected internal string OutputFolder;

		/// <summary>
		/// Buffer owned by this object: ResetState disposes and recreates it, and DisposeManaged
		/// disposes it.
		/// </summary>
		protected internal System.IO.MemoryStream MemoryBuffer;

		/// <summary>
		/// Set only as the last step of a successful BeginEdit and cleared by EndEdit, so a second
		/// BeginEdit without EndEdit throws.
		/// </summary>
		protected internal bool IsEditing;

		/// <summary>
		/// Passed to InternalCompressContainer by EndEdit; the constructor sets it false and
		/// nothing else here changes it.
		/// </summary>
		protected internal bool UpdateMode;

		/// <summary>
		/// Chooses the extended or simple signature form when CreateOrOpenContainer builds a new
		/// container.
		/// </summary>
		protected internal bool UseExtendedSignature;

		/// <summary>
		/// While true, the zip extraction callbacks leave the library's handling unchanged. The
		/// extract methods set it false only for the length of their loop and restore it in
		/// finally.
		/// </summary>
		protected internal bool SkipExtraction;

		/// <summary>
		/// Set by the extraction-start callback when an entry is sent to a fresh MemoryStream; the
		/// extraction-finished callback reads it to copy that stream into SigningData and dispose
		/// it.
		/// </summary>
		protected internal bool ExtractToMemory;

		/// <summary>
		/// Copied into each new container's UseUTF8Filenames by PrepareContainer; exposed through
		/// the "UseUTF8Filenames" config key.
		/// </summary>
		protected internal bool UseUtf8Names;

		/// <summary>
		/// Lets InternalOpenContainer replace an existing output file instead of throwing; exposed
		/// through the "Overwrite" config key.
		/// </summary>
		protected internal bool OverwriteExisting;

		/// <summary>
		/// Flat list of the archive's entries built by LoadFilesFromArchive; it is created
		/// read-only in the constructor and cleared on reset and close.
		/// </summary>
		protected internal ArchivedFileList2 ContainerFiles;

		/// <summary>
		/// Stream returned by InternalOpenContainer. It is non-null only when the container was
		/// opened from RawCertificate bytes, and it is kept here so it stays alive while the
		/// container is open.
		/// </summary>
		protected internal System.IO.Stream ContainerStream;

		/// <summary>
		/// Returns the object to its defaults: it drops the container and the file list, replaces
		/// MemoryBuffer with a new empty stream, disposes ContainerStream, and resets the flags.
		/// The caller needs ContainerFiles to exist already, since Clear is called on it without a
		/// null check.
		/// </summary>
		internal void ResetState()
		{
			object tempobj;
			if (FContainer != null)
			{
				tempobj = FContainer;
				ValueUtilities.DisposeAndNull(ref tempobj);
				FContainer = (SBASiCContainer.TElASiCContainer)tempobj;
			}
			ContainerFiles.Clear();
			if (MemoryBuffer != null)
			{
				tempobj = MemoryBuffer;
				ValueUtilities.DisposeAndNull(ref tempobj);
				MemoryBuffer = (System.IO.MemoryStream)tempobj;
			}
			MemoryBuffer = new System.IO.MemoryStream();
			if (ContainerStream != null)
			{
				tempobj = ContainerStream;
				ValueUtilities.DisposeAndNull(ref tempobj);
				ContainerStream = (System.IO.Stream)tempobj;
				ContainerStream = null;
			}
			OutputFolder = "";
			UseExtendedSignature = false;
			IsEditing = false;
			// Extraction callbacks stay inactive until ExtractFile or ExtractSignedFiles turns
			// them on.
			SkipExtraction = true;
			ExtractToMemory = false;
			UseUtf8Names = true;
			OverwriteExisting = false;
			return;
		}

		/// <summary>
		/// Factory hook for the container object. It is virtual so a subclass can configure the
		/// container differently. It also syncs the storages to their native copies before each
		/// open.
		/// </summary>
		protected internal virtual SBASiCContainer.TElASiCContainer PrepareContainer()
		{
			SignedDocument adapter = this;
			SBASiCContainer.TElASiCContainer result = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null);
			result.UseUTF8Filenames = UseUtf8Names;
			adapter.CopyStoragesToNative();
			return result;
		}

		/// <summary>
		/// Empty hook called by CloseContainer after FContainer.Close and before the container is
		/// disposed.
		/// </summary>
		protected internal virtual void OnContainerClosed()
		{
			return;
		}

		/// <summary>
		/// Checks the input and output settings and then opens the container from one source.
		/// ServerUrl is the input path (checked with File.Exists), RawCertificate holds input
		/// bytes, and CertificateStream is an input stream; ProxyHost is the output path and
		/// InputStream2 the output stream. It returns the temporary MemoryStream when bytes were
		/// used and null otherwise, and any open failure is rethrown with a "Failed to load"
		/// message.
		/// </summary>
		protected internal System.IO.Stream InternalOpenContainer(SBASiCContainer.TElASiCContainer ASiCContainer)
		{
			bool tempcond__;
			// Builds the "no input" condition: ServerUrl is empty, CertificateStream is null, and
			// RawCertificate is null or has length 0.
			if (!ValueUtilities.IsNullOrEmptyString(ServerUrl) ? false : CertificateStream == null)
			{
				byte[] tempval_ = RawCertificate;
				int temp_result;
				if (tempval_ != null)
				{
					temp_result = tempval_.Length;
				}
				else
				{
					temp_result = 0;
				}
				tempcond__ = temp_result == 0;
			}
			else
			{
				tempcond__ = false;
			}
			if (tempcond__)
			{
				ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
			}

			// Given a non-empty ServerUrl, an input stream as well is rejected. RawCertificate is
			// not checked here; it is simply ignored when ServerUrl is set.
			if (SBStrUtils.__Global.StringIsEmpty(ServerUrl) ? false : !(CertificateStream == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
			}

			if (SBStrUtils.__Global.StringIsEmpty(ServerUrl) ? false : !System.IO.File.Exists(ServerUrl))
			{
				ValueUtilities.ThrowWithCode(16777221, "The input file does not exist");
			}

			if (SBStrUtils.__Global.StringIsEmpty(ProxyHost) ? false : !(InputStream2 == null))
			{
				ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
			}

			// An existing output file throws unless OverwriteExisting is set. When overwriting,
			// the file is deleted first only if it is not the input file itself, since same-path
			// output is later written in place.
			if (SBStrUtils.__Global.StringIsEmpty(ProxyHost) ? false : System.IO.File.Exists(ProxyHost))
			{
				if (!OverwriteExisting)
				{
					ValueUtilities.ThrowWithCode(16777222, "The output file with this name already exists");
				}
				else if (!SBStrUtils.__Global.StringEquals(ServerUrl, ProxyHost))
				{
					ValueUtilities.TryDeleteFile(ProxyHost);
				}
			}
			// Clears any output bytes from a previous operation before the new open.
			SigningData = ValueUtilities.ResizeBytes(SigningData, 0);
			System.IO.Stream result = null;
			try
			{
				// Order of sources: ServerUrl first, then non-empty RawCertificate, then
				// CertificateStream. If both bytes and a stream are set without a path, the bytes
				// win.
				if (SBStrUtils.__Global.StringIsEmpty(ServerUrl))
				{
					byte[] tempval_2 = RawCertificate;
					int temp_result_2;
					if (tempval_2 != null)
					{
						temp_result_2 = tempval_2.Length;
					}
					else
					{
						temp_result_2 = 0;
					}
					if (temp_result_2 > 0)
					{
						// The bytes are copied into a new stream and rewound to position 0 so the
						// container reads from the start. This stream becomes the result the
						// caller stores in ContainerStream.
						result = new System.IO.MemoryStream();
						System.IO.Stream tempobj = result;
						byte[] tempval_3 = RawCertificate;
						int tempint_ = 0;
						byte[] tempval__2 = RawCertificate;
						int temp_result_3;
						if (tempval__2 != null)
						{
							temp_result_3 = tempval__2.Length;
						}
						else
						{
							temp_result_3 = 0;
						}
						tempobj.Write(tempval_3, tempint_, temp_result_3);
						result.Position = 0L;
						ASiCContainer.Open(result);
					}
					else
					{
						ASiCContainer.Open(CertificateStream);
					}
				}
				else
				{
					// The second argument is false exactly when the input path equals the output
					// path, which is the case InternalCompressContainer handles with a
					// parameterless Compress.
					ASiCContainer.Open(ServerUrl, !SBStrUtils.__Global.StringEquals(ServerUrl, ProxyHost));
				}
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Failed to load the ASiC container");
			}

			return result;
		}

		/// <summary>
		/// Writes the container to one of three places. With no output path it writes to
		/// InputStream2, or, when that is null, to a temporary MemoryStream whose bytes go into
		/// SigningData. With an output path equal to ServerUrl it calls the parameterless Compress;
		/// otherwise it compresses to ProxyHost. Failures are rethrown with a "Failed to compress"
		/// message.
		/// </summary>
		protected internal void InternalCompressContainer(SBASiCContainer.TElASiCContainer ASiCContainer, bool UpdateMode)
		{
			try
			{
				// UpdateMode is set on the container before any Compress call so every branch uses
				// it.
				ASiCContainer.UpdateMode = UpdateMode;
				if (SBStrUtils.__Global.StringIsEmpty(ProxyHost))
				{
					if (InputStream2 == null)
					{
						System.IO.MemoryStream Output = new System.IO.MemoryStream();
						try
						{
							ASiCContainer.Compress(Output);
							// This branch is the only place here that fills SigningData with the
							// saved container; the temporary stream is disposed in the finally
							// block whether or not the read succeeds.
							SigningData = StreamUtils.ReadAllBytes(Output);
						}
						finally
						{
							object tempobj = Output;
							ValueUtilities.DisposeAndNull(ref tempobj);
							Output = (System.IO.MemoryStream)tempobj;
						}

					}
					else
					{
						try
						{
							ASiCContainer.Compress(InputStream2);
						}
						finally
						{
						}
					}

				}
				else if (SBStrUtils.__Global.StringEquals(ServerUrl, ProxyHost))
				{
					ASiCContainer.Compress();
				}

				else
				{
					ASiCContainer.Compress(ProxyHost);
				}

			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Failed to compress the ASiC container");
			}
		}

		/// <summary>
		/// Opens an existing container only, with no create branch; it throws if one is already
		/// open. FContainer is assigned before InternalOpenContainer runs, so a failed open leaves
		/// it set for the caller's cleanup path.
		/// </summary>
		protected internal void OpenContainer()
		{
			SignedDocument adapter = this;
			if (FContainer != null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is already opened");
			}
			FContainer = PrepareContainer();
			ContainerStream = adapter.InternalOpenContainer(FContainer);
		}

		/// <summary>
		/// Opens an existing container when any input is configured, and otherwise creates an empty
		/// one. When a is true, the simple (ASiC-S) form is rejected with an error, both for a new
		/// container built without UseExtendedSignature and for an opened container whose form is
		/// simple.
		/// </summary>
		protected internal void CreateOrOpenContainer(bool a)
		{
			SignedDocument adapter = this;
			if (FContainer != null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is already opened");
			}
			FContainer = PrepareContainer();
			bool tempcond__;
			// The same "no input" test as in InternalOpenContainer: an empty ServerUrl, a null
			// CertificateStream and empty RawCertificate together mean a new container is created.
			if (!SBStrUtils.__Global.StringIsEmpty(ServerUrl) ? false : !(CertificateStream != null))
			{
				byte[] tempval_ = RawCertificate;
				int temp_result;
				if (tempval_ != null)
				{
					temp_result = tempval_.Length;
				}
				else
				{
					temp_result = 0;
				}
				tempcond__ = temp_result == 0;
			}
			else
			{
				tempcond__ = false;
			}
			if (tempcond__)
			{
				FContainer.CreateContainer();
				if (UseExtendedSignature)
				{
					FContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
				}
				else
				{
					FContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
					if (a)
					{
						ValueUtilities.ThrowWithCode(1048578, "ASiC-S can only be used with a single input document");
					}
				}
			}
			else
			{
				ContainerStream = adapter.InternalOpenContainer(FContainer);
				if (FContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple ? a : false)
				{
					ValueUtilities.ThrowWithCode(1048578, "ASiC-S can only be used with a single input document");
				}

			}

		}

		/// <summary>
		/// Appends every entry under RootEntry to ContainerFiles, depth first, marking each with
		/// ActionType 1. A directory is added before its children, so a root holding [dir A
		/// containing x, file y] yields A, A/x, y. An empty directory adds nothing beneath itself
		/// because the loop runs zero times.
		/// </summary>
		protected internal void LoadFilesFromArchive(SBArcZip.TElZipArchiveDirectoryEntry RootEntry)
		{
			SignedDocument Adapter = this;
			ArchivedFile2 Item;
			int lcv1 = RootEntry.EntriesCount - 1;
			for (int i = 0;i <= lcv1; ++i)
			{
				Item = new ArchivedFile2();
				try
				{
					Item.AssignFile(RootEntry[i]);
					Item.ActionType = 1;
					ContainerFiles.Add(Item);
				}
				finally
				{
					object tempobj = Item;
					ValueUtilities.DisposeAndNull(ref tempobj);
					Item = (ArchivedFile2)tempobj;
				}

				if (RootEntry[i].IsDirectory)
				{
					Adapter.LoadFilesFromArchive(RootEntry[i]);
				}

			}

		}

		/// <summary>
		/// Rebuilds ContainerFiles from the container's root directory; the list is cleared first
		/// so entries are not doubled on a repeat call.
		/// </summary>
		protected internal void ReloadFiles()
		{
			SignedDocument x = this;

			ContainerFiles.Clear();
			x.LoadFilesFromArchive(FContainer.Directory);
		}

		/// <summary>
		/// Rebuilds the record list and the embedded certificate, CRL, OCSP and timestamp
		/// collections from the open container. Records are appended in the flattened order the
		/// verify and remove methods rely on: for a container holding [CAdES with 2 entries,
		/// timestamp, XAdES with 1 entry], records 0 and 1 are the CAdES entries, 2 is the
		/// timestamp and 3 is the XAdES entry. rc tracks that index and tags each registered
		/// timestamp with its owning record.
		/// </summary>
		protected internal void LoadSignatures()
		{
			SignedDocument Adapter = this;
			int i;
			SBASiCContainer.TElASiCSignature Signature;
			SBASiCContainer.TElASiCCAdESSignature CadesSig;
			SBASiCContainer.TElASiCCAdESSignatureEntry CadestSigEntry;
			SBASiCContainer.TElASiCXAdESSignature XadesSig;
			SBASiCContainer.TElASiCTimestamp TsoSig;
			AsicSignature NeoSig;
			int b;
			int c;

			BindActiveStores();
			EmbeddedCertificates.Clear();
			EmbeddedCrls.Clear();
			EmbeddedOcsps.Clear();
			NewSignatures.Clear();
			ActiveNewSignature = NewSignature;
			Timestamps.Clear();
			string DetachedContent;
			// Only an ASiC-S container that has a signed entry gives a detached-content file name;
			// every other case passes an empty string to AssignSignature.
			if (FContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple ? FContainer.ASiCSSignedEntry() != null : false)
			{
				DetachedContent = FContainer.ASiCSSignedEntry().FileName;
			}
			else
			{
				DetachedContent = "";
			}

			// Three scratch storages are reused for every signature, cleared before each
			// extraction, and disposed in the finally block even if a signature fails to load.
			SBCustomCertStorage.TElMemoryCertStorage CertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			SBCRLStorage.TElMemoryCRLStorage CRLStorage = new SBCRLStorage.TElMemoryCRLStorage(null);
			SBOCSPStorage.TElOCSPResponseStorage OCSPStorage = new SBOCSPStorage.TElOCSPResponseStorage();
			try
			{
				int rc = 0;
				int lcv2 = FContainer.ASiCSignatureCount - 1;
				i = 0;
				if (i <= lcv2)
				{
					lcv2++;
					do
					{
						Signature = FContainer.get_ASiCSignatures(i);
						NeoSig = null;
						if (Signature is SBASiCContainer.TElASiCCAdESSignature)
						{
							CadesSig = Signature as SBASiCContainer.TElASiCCAdESSignature;
							int lcv3 = CadesSig.SignatureEntryCount - 1;
							b = 0;
							if (b <= lcv3)
							{
								lcv3++;
								do
								{
									CadestSigEntry = CadesSig[b];
									NeoSig = new AsicSignature();
									NewSignatures.AppendReference(NeoSig);
									NeoSig.Validator = this;
									NeoSig.AssignSignature(CadesSig, CadestSigEntry, DetachedContent);
									// When the CMS signature does not carry the signing
									// certificate, the owner's lookup by signer identifier is
									// tried as a fallback; the record may still end up with a null
									// certificate.
									SBX509.TElX509Certificate SigningCert = CadestSigEntry.Signature.FindSigningCertificate();
									if (SigningCert == null)
									{
										SigningCert = Adapter.LookupSigningCertificate(CadestSigEntry.Signature.Signer);
									}

									Adapter.SetSignatureSignerCertificate(NeoSig, SigningCert);
									int lcv4 = CadestSigEntry.Signature.TimestampCount - 1;
									c = 0;
									if (c <= lcv4)
									{
										lcv4++;
										do
										{
											// Signature timestamps are registered with type code
											// 12 and content timestamps with 5, while validation
											// timestamps convert their own type.
											// VerifyCAdESSignature passes the same codes to
											// ValidateTimestamp, so the two must change together.
											Adapter.RegisterEmbeddedTimestamp(rc, CadestSigEntry.Signature.get_Timestamps(c).Info, 12);
											c++;
										}
										while (c != lcv4);
									}

									lcv4 = CadestSigEntry.Signature.ContentTimestampCount - 1;
									c = 0;
									if (c <= lcv4)
									{
										lcv4++;
										do
										{
											Adapter.RegisterEmbeddedTimestamp(rc, CadestSigEntry.Signature.get_ContentTimestamps(c).Info, 5);
											c++;
										}
										while (c != lcv4);
									}

									lcv4 = CadestSigEntry.Signature.ValidationTimestampCount - 1;
									c = 0;
									if (c <= lcv4)
									{
										lcv4++;
										do
										{
											Adapter.RegisterEmbeddedTimestamp(rc, CadestSigEntry.Signature.get_ValidationTimestamps(c).Info, CryptoHelpers.ConvertTimestampType(CadestSigEntry.Signature.get_ValidationTimestamps(c).TimestampType));
											c++;
										}
										while (c != lcv4);
									}

									// Works out to true when any of the three timestamp counts is
									// positive. For example, counts 0, 0 and 1 give false for the
									// first two terms, so the validation count decides and gives
									// true.
									NeoSig.ChainValidFlag = !(CadestSigEntry.Signature.TimestampCount <= 0 ? CadestSigEntry.Signature.ContentTimestampCount > 0 : true) ? CadestSigEntry.Signature.ValidationTimestampCount > 0 : true;
									++rc;
									b++;
								}
								while (b != lcv3);
							}

						}
						else if (Signature is SBASiCContainer.TElASiCXAdESSignature)
						{
							XadesSig = Signature as SBASiCContainer.TElASiCXAdESSignature;
							int lcv5 = XadesSig.SignatureEntryCount - 1;
							b = 0;
							if (b <= lcv5)
							{
								lcv5++;
								do
								{
									NeoSig = new AsicSignature();
									NewSignatures.AppendReference(NeoSig);
									NeoSig.Validator = this;
									if (XadesSig[b].Verifier != null)
									{
										// XML-level details are taken before the XAdES-specific
										// ones, and AssignSignature runs after both extractions.
										Adapter.ExtractXMLInfo(XadesSig[b].Verifier, NeoSig);
									}

									// The XAdES processor may be absent; events, XAdES details and
									// timestamp registration happen only when it exists.
									SBXMLAdESIntf.TElXAdESVerifier Verifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)XadesSig[b].XAdESProcessor;
									if (Verifier != null)
									{
										Adapter.SetupXAdESVerifierEvents(Verifier);
										Adapter.ExtractXAdESInfo(Verifier, NeoSig);
										Adapter.ExtractTimestamps(rc, Verifier);
									}

									NeoSig.AssignSignature(XadesSig, XadesSig[b], DetachedContent);
									SBX509.TElX509Certificate SigningCert = XadesSig[b].SigningCertificate;
									Adapter.SetSignatureSignerCertificate(NeoSig, SigningCert);
									++rc;
									b++;
								}
								while (b != lcv5);
							}

						}
						else if (Signature is SBASiCContainer.TElASiCTimestamp)
						{
							TsoSig = Signature as SBASiCContainer.TElASiCTimestamp;
							NeoSig = new AsicSignature();
							NewSignatures.AppendReference(NeoSig);
							NeoSig.Validator = this;
							// A container timestamp always produces exactly one record, whose
							// signer certificate comes from the timestamp's own TSP info.
							NeoSig.AssignSignature(TsoSig, DetachedContent);
							SBX509.TElX509Certificate SigningCert = TsoSig.TSPInfo.GetSignerCertificate();
							Adapter.SetSignatureSignerCertificate(NeoSig, SigningCert);
							++rc;
						}

						CertStorage.Clear();
						CRLStorage.Clear();
						OCSPStorage.Clear();
						// Validation elements are extracted for every signature, whatever its
						// type. NeoSig is the record created last for this signature and receives
						// the registered id lists; when no record was created, for example with
						// zero entries, the elements are still registered but attached to nothing.
						Signature.ExtractAllValidationElements(CertStorage, CRLStorage, OCSPStorage);
						if (NeoSig != null)
						{
							NeoSig.ChainCertificateIds = Adapter.RegisterEmbeddedCertificates(CertStorage);
							NeoSig.CrlIds = Adapter.RegisterEmbeddedCRLs(CRLStorage);
							NeoSig.OcspIds = Adapter.RegisterEmbeddedOCSPs(OCSPStorage);
						}
						else
						{
							Adapter.RegisterEmbeddedCertificates(CertStorage);
							Adapter.RegisterEmbeddedCRLs(CRLStorage);
							Adapter.RegisterEmbeddedOCSPs(OCSPStorage);
						}

						i++;
					}
					while (i != lcv2);
				}

			}
			finally
			{
				object tempobj = CertStorage;
				ValueUtilities.DisposeAndNull(ref tempobj);
				CertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tempobj;
				tempobj = CRLStorage;
				ValueUtilities.DisposeAndNull(ref tempobj);
				CRLStorage = (SBCRLStorage.TElMemoryCRLStorage)tempobj;
				tempobj = OCSPStorage;
				ValueUtilities.DisposeAndNull(ref tempobj);
				OCSPStorage = (SBOCSPStorage.TElOCSPResponseStorage)tempobj;
			}

			// Cleared after every load; VerifySignatures sets it again from the results.
			ClientAuthRequestedFlag = false;
		}

		/// <summary>
		/// Verifies every record in the same flattened order LoadSignatures used, fetching record
		/// rc and passing it with the matching entry to the per-type verifier. It must run after
		/// LoadSignatures on the same container, or GetItemAt(rc) would pair entries with the wrong
		/// records. ClientAuthRequestedFlag ends true only if every record's SignatureValidity is
		/// 0.
		/// </summary>
		protected internal void VerifySignatures()
		{
			SignedDocument Adapter = this;
			int i;
			SBASiCContainer.TElASiCSignature Signature;
			AsicSignature NeoSig;
			SBASiCContainer.TElASiCCAdESSignature CadesSig;
			SBASiCContainer.TElASiCXAdESSignature XadesSig;
			SBASiCContainer.TElASiCTimestamp TsoSig;
			int b;

			ClientAuthRequestedFlag = true;
			int rc;
			try
			{
				rc = 0;
				int lcv6 = FContainer.ASiCSignatureCount - 1;
				i = 0;
				if (i <= lcv6)
				{
					lcv6++;
					do
					{
						Signature = FContainer.get_ASiCSignatures(i);
						if (Signature is SBASiCContainer.TElASiCCAdESSignature)
						{
							CadesSig = Signature as SBASiCContainer.TElASiCCAdESSignature;
							// The container-level Validate fills the entries' validity. An
							// exception from it is caught and ignored, so the per-entry
							// verification below still runs and reads whatever validity is
							// present.
							try
							{
								FContainer.Validate(CadesSig);
							}
							catch (System.Exception)
							{

							}

							int lcv7 = CadesSig.SignatureEntryCount - 1;
							b = 0;
							if (b <= lcv7)
							{
								lcv7++;
								do
								{
									NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
									Adapter.VerifyCAdESSignature(rc, NeoSig, CadesSig[b]);
									++rc;
									b++;
								}
								while (b != lcv7);
							}

						}
						else if (Signature is SBASiCContainer.TElASiCXAdESSignature)
						{
							XadesSig = Signature as SBASiCContainer.TElASiCXAdESSignature;
							try
							{
								FContainer.Validate(XadesSig);
							}
							catch (System.Exception)
							{

							}

							int lcv8 = XadesSig.SignatureEntryCount - 1;
							b = 0;
							if (b <= lcv8)
							{
								lcv8++;
								do
								{
									NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
									Adapter.VerifyXAdESSignature(rc, NeoSig, XadesSig[b]);
									++rc;
									b++;
								}
								while (b != lcv8);
							}

						}
						else if (Signature is SBASiCContainer.TElASiCTimestamp)
						{
							NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
							TsoSig = Signature as SBASiCContainer.TElASiCTimestamp;
							Adapter.VerifyTimestampSignature(rc, NeoSig, TsoSig);
							++rc;
						}

						++i;
					}
					while (i != lcv6);
				}

			}
			finally
			{
				// Restored in finally, so a cancellation thrown by a notification does not leave
				// ActiveNewSignature pointing at the last record verified.
				ActiveNewSignature = NewSignature;
			}

			int lcv9 = NewSignatures.Count - 1;
			i = 0;
			if (i <= lcv9)
			{
				lcv9++;
				do
				{
					// Any record with a non-zero SignatureValidity clears the flag; with no
					// records at all the flag stays true.
					if (NewSignatures.GetEntry(i).SignatureValidity != 0)
					{
						ClientAuthRequestedFlag = false;
					}
					i++;
				}
				while (i != lcv9);
			}

		}

		/// <summary>
		/// Verifies only the record at flattened index a, walking the signatures exactly as
		/// LoadSignatures did to find its owner. Index a must satisfy 0 &lt;= a &lt;
		/// NewSignatures.Count. A CAdES or XAdES match sets Found to leave the outer loop after the
		/// inner break, while a timestamp match breaks the outer loop directly.
		/// </summary>
		protected internal void VerifySignatureAt(int a)
		{
			SignedDocument Adapter = this;
			if (a >= 0 ? a >= NewSignatures.Count : true)
			{
				ValueUtilities.ThrowIndexOutOfBounds(a, "Index out of bounds");
			}
			int i;
			int j;
			SBASiCContainer.TElASiCSignature Signature;
			SBASiCContainer.TElASiCCAdESSignature CadesSig;
			SBASiCContainer.TElASiCXAdESSignature XadesSig;
			SBASiCContainer.TElASiCTimestamp TsoSig;
			AsicSignature NeoSig;
			bool Found = false;
			int rc = 0;
			int le6 = FContainer.ASiCSignatureCount - 1;
			i = 0;
			if (i <= le6)
			{
				le6++;
				do
				{
					Signature = FContainer.get_ASiCSignatures(i);
					int lea;
					if (Signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						CadesSig = Signature as SBASiCContainer.TElASiCCAdESSignature;
						lea = CadesSig.SignatureEntryCount - 1;
						j = 0;
						if (j <= lea)
						{
							lea++;
							do
							{
								if (rc == a)
								{
									Found = true;
									try
									{
										// Container-level validation runs only for the signature
										// that owns the requested entry, and its exceptions are
										// ignored as in VerifySignatures.
										FContainer.Validate(CadesSig);
									}
									catch (System.Exception)
									{

									}

									NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
									Adapter.VerifyCAdESSignature(rc, NeoSig, CadesSig[j]);
									break;
								}
								++rc;
								j++;
							}
							while (j != lea);
						}

					}
					else if (Signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						XadesSig = Signature as SBASiCContainer.TElASiCXAdESSignature;
						lea = XadesSig.SignatureEntryCount - 1;
						j = 0;
						if (j <= lea)
						{
							lea++;
							do
							{
								if (rc == a)
								{
									Found = true;
									try
									{
										FContainer.Validate(XadesSig);
									}
									catch (System.Exception)
									{

									}

									NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
									Adapter.VerifyXAdESSignature(rc, NeoSig, XadesSig[j]);
									break;
								}
								++rc;
								j++;
							}
							while (j != lea);
						}

					}
					else if (Signature is SBASiCContainer.TElASiCTimestamp)
					{
						if (rc == a)
						{
							NeoSig = ((SignatureCollection3)NewSignatures).GetItemAt(rc);
							TsoSig = Signature as SBASiCContainer.TElASiCTimestamp;
							Adapter.VerifyTimestampSignature(rc, NeoSig, TsoSig);
							break;
						}
						++rc;
					}

					if (Found)
					{
						break;
					}
					i++;
				}
				while (i != le6);
			}

		}

		/// <summary>
		/// Disposes ContainerStream only when no input path was used (the byte-array or stream
		/// case), then clears the file list, closes the container, runs the OnContainerClosed hook
		/// and disposes the container. Parameter a is not read here.
		/// </summary>
		protected internal void CloseContainer(bool a)
		{
			object tempobj;
			if (SBStrUtils.__Global.StringIsEmpty(ServerUrl) ? ContainerStream != null : false)
			{
				tempobj = ContainerStream;
				ValueUtilities.DisposeAndNull(ref tempobj);
				ContainerStream = (System.IO.Stream)tempobj;
				ContainerStream = null;
			}
			ContainerFiles.Clear();
			FContainer.Close();
			OnContainerClosed();
			tempobj = FContainer;
			ValueUtilities.DisposeAndNull(ref tempobj);
			FContainer = (SBASiCContainer.TElASiCContainer)tempobj;
		}

		/// <summary>
		/// Clears the native storage copies made by CopyStoragesToNative; EndEdit calls it after
		/// every close.
		/// </summary>
		protected internal void ReleaseState()
		{
			SignedDocument x = this; x.ClearNativeStorages();

		}

		/// <summary>
		/// Forwards the loaded event to the listener; the one-element array lets the handler set a
		/// value that the caller reads back.
		/// </summary>
		protected internal virtual void NotifyContainerLoaded(bool[] a)
		{
			if (Listener != null)
			{
				((IContainerEvents)Listener).FireContainerLoaded(a);
			}
		}

		/// <summary>
		/// Raises a named notification and then the typed event. A handler that sets the packed
		/// flag to true turns the event into a "Cancelled by the user" error, which makes BeginEdit
		/// close the container.
		/// </summary>
		protected internal void RaiseContainerLoadedEvent()
		{
			NotifyNotification("ContainerLoaded", "");
			bool tempbool_ = false;
			bool[] c = ValueUtilities.PackBool(tempbool_);
			NotifyContainerLoaded(c);
			tempbool_ = ValueUtilities.UnpackBool(c);
			if (tempbool_)
			{
				ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
			}

		}

		/// <summary>
		/// Forwards extraction-start details to the listener, which can set the go-on flag in d and
		/// replace the extraction path in e.
		/// </summary>
		protected internal virtual void NotifyFileExtractionStart(string a, long b, string c, bool[] d, string[] e)
		{
			if (Listener != null)
			{
				((IContainerEvents)Listener).FireFileExtractionStart(a, b, c, d, e);
			}

		}

		/// <summary>
		/// Runs when a CAdES processor prepares a chain validator: it applies the configured
		/// validator settings and attaches the validator to ChainValidator.
		/// </summary>
		protected internal virtual void HandleCertValidatorPrepared(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			SignedDocument Adapter = this;
			Adapter.ApplyCertValidatorSettings(CertValidator);
			ChainValidator.Attach(CertValidator);
		}

		/// <summary>
		/// Writes the chain result into ActiveNewSignature, which is why each verify method sets
		/// that field before validation starts, and then detaches the validator.
		/// </summary>
		protected internal virtual void HandleCertValidatorFinished(SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			ActiveNewSignature.UpdateChainValidationResult(CertValidator, Validity, Reason);
			ChainValidator.Detach(CertValidator);
		}

		protected internal void tsbCAdESCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			HandleCertValidatorPrepared(CertValidator, Cert);
		}

		protected internal void tsbCAdESCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason)
		{
			HandleCertValidatorFinished(CertValidator, Cert, Validity, Reason);
		}

		/// <summary>
		/// Decides where a zip entry is extracted. Extraction is allowed by default; when
		/// SkipExtraction is true the entry is left as the library set it. Otherwise the listener
		/// may cancel the entry or give a path. With no path, the data goes to InputStream2 when it
		/// is a stream, and to a new MemoryStream otherwise.
		/// </summary>
		protected internal void tsbZipExtractionStartEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry, ref bool Extract)
		{
			Extract = true;
			if (SkipExtraction)
			{
				return;
			}

			// Reset per entry so that an entry sent to a path or to InputStream2 is not later
			// treated as an in-memory one by the finished callback.
			ExtractToMemory = false;
			string Path;
			string[] tempvalarr_ = ValueUtilities.PackString(Entry.ExtractionPath);
			bool Continue;
			// The go-on flag starts true, so a listener that does nothing still extracts; the path
			// array is seeded with the entry's current extraction path.
			bool[] tempbool_arr_ = ValueUtilities.PackBool(true);
			NotifyFileExtractionStart(Entry.FileName, (long)Entry.FileSize, ValueUtilities.FormatDateTime(Entry.FileDateModified), tempbool_arr_, tempvalarr_);
			Path = ValueUtilities.UnpackString(tempvalarr_);
			Continue = ValueUtilities.UnpackBool(tempbool_arr_);
			if (Continue)
			{
				if (!SBStrUtils.__Global.StringIsEmpty(Path))
				{
					Entry.ExtractionPath = Path;
				}
				else if (InputStream2 is System.IO.Stream)
				{
					Entry.ExtractionStream = InputStream2;
				}
				else
				{
					System.IO.Stream Output = new System.IO.MemoryStream();
					Entry.ExtractionStream = Output;
					ExtractToMemory = true;
				}

			}
			else
			{
				Extract = false;
			}

		}

		/// <summary>
		/// SigningData is cleared on every entry. Only in-memory extraction fills it, and only the
		/// in-memory extraction stream is disposed afterwards.
		/// </summary>
		protected internal void tsbZipExtractionFinishedEventCallback(object Sender, SBArcZip.TElZipArchiveDirectoryEntry Entry)
		{
			System.IO.Stream tempobj = null;
			SigningData = ValueUtilities.ResizeBytes(SigningData, 0);
			// Returns early when SkipExtraction is true or the entry has no extraction stream, so
			// only entries this object set up are processed further.
			if (!(SkipExtraction ? false : (object)Entry.ExtractionStream is System.IO.Stream))
			{
				return;
			}
			try
			{
				tempobj = Entry.ExtractionStream;
				if (ExtractToMemory)
				{
					// The array is sized to the stream length, the stream is rewound, and one Read
					// fills it; a MemoryStream returns every available byte it is asked for. For
					// example, a 300-byte entry gives SigningData of length 300.
					SigningData = ValueUtilities.ResizeBytes(SigningData, (int)tempobj.Length);
					tempobj.Position = 0L;
					System.IO.Stream tempobj2 = tempobj;
					byte[] tempint___1 = SigningData;
					int tempint___2 = 0;
					byte[] tempval_ = SigningData;
					int tempint___4;
					if (tempval_ != null)
					{
						tempint___4 = tempval_.Length;
					}
					else
					{
						tempint___4 = 0;
					}

					tempobj2.Read(tempint___1, tempint___2, tempint___4);
				}

			}
			finally
			{
				// Only the MemoryStream this object created is disposed; a caller's InputStream2
				// or a path-based extraction is left alone.
				if (ExtractToMemory)
				{
					object tempobj2 = tempobj;
					ValueUtilities.DisposeAndNull(ref tempobj2);
					tempobj = (System.IO.Stream)tempobj2;
				}
			}
		}

		/// <summary>
		/// Removes the whole container signature that owns flattened record a, together with all of
		/// its records and dependent timestamps. For [CAdES with 2 entries, timestamp], a = 1 finds
		/// the CAdES signature with FirstIndex 0 and EntryCount 2, so the record at index 0 is
		/// removed twice and the timestamp record moves to index 0. An index outside 0..Count-1
		/// throws before the walk.
		/// </summary>
		protected internal void RemoveSignatureAt(int a)
		{
			SignedDocument Adapter = this;
			if (a >= 0 ? a >= NewSignatures.Count : true)
			{
				ValueUtilities.ThrowIndexOutOfBounds(a, "Index out of bounds");
			}
			int i;
			int j;
			SBASiCContainer.TElASiCCAdESSignature CAdESSig;
			SBASiCContainer.TElASiCXAdESSignature XAdESSig;
			string SignatureID;
			string BaseSignatureID;
			int rc = 0;
			int FirstIndex = 0;
			int EntryCount = 0;
			SBASiCContainer.TElASiCSignature BaseSignature = null;
			bool Done = false;
			int le10 = FContainer.ASiCSignatureCount - 1;
			i = 0;
			if (i <= le10)
			{
				le10++;
				do
				{
					BaseSignature = FContainer.get_ASiCSignatures(i);
					int le11;
					if (BaseSignature is SBASiCContainer.TElASiCCAdESSignature)
					{
						CAdESSig = BaseSignature as SBASiCContainer.TElASiCCAdESSignature;
						le11 = CAdESSig.SignatureEntryCount - 1;
						j = 0;
						if (j <= le11)
						{
							le11++;
							do
							{
								// FirstIndex records the flattened index of the current
								// signature's first entry, so after a match it points at the start
								// of the owner's block of records.
								if (j == 0)
								{
									FirstIndex = rc;
								}

								if (rc == a)
								{
									Done = true;
									EntryCount = CAdESSig.SignatureEntryCount;
									break;
								}
								++rc;
								j++;
							}
							while (j != le11);
						}

					}
					else if (BaseSignature is SBASiCContainer.TElASiCXAdESSignature)
					{
						XAdESSig = BaseSignature as SBASiCContainer.TElASiCXAdESSignature;
						le11 = XAdESSig.SignatureEntryCount - 1;
						j = 0;
						if (j <= le11)
						{
							le11++;
							do
							{
								if (j == 0)
								{
									FirstIndex = rc;
								}

								if (rc == a)
								{
									Done = true;
									EntryCount = XAdESSig.SignatureEntryCount;
									break;
								}
								++rc;
								j++;
							}
							while (j != le11);
						}

					}
					else if (BaseSignature is SBASiCContainer.TElASiCTimestamp)
					{
						FirstIndex = rc;
						if (rc == a)
						{
							Done = true;
							EntryCount = 1;
							break;
						}
						++rc;
					}

					if (Done)
					{
						break;
					}

					i++;
				}
				while (i != le10);
			}

			if (Done)
			{
				// The signature's manifest is deleted before the signature, while BaseSignature
				// still references it.
				if (BaseSignature.Manifest != null)
				{
					FContainer.DeleteManifest(BaseSignature.Manifest, false);
				}

				// The record's URI is read before any removal, because the records are removed by
				// index below and record a would no longer be found.
				BaseSignatureID = Adapter.NewSignatures.GetEntry(a).FullUri;
				FContainer.DeleteSignature(BaseSignature);
				le10 = EntryCount - 1;
				i = 0;
				if (i <= le10)
				{
					le10++;
					do
					{
						// Removing at the same FirstIndex EntryCount times works because each
						// removal shifts the following records down by one.
						NewSignatures.RemoveAt(FirstIndex);
						++i;
					}
					while (i != le10);
				}

				int lcv12 = 0;
				while (lcv12 < Timestamps.Count)
				{
					SignatureID = Timestamps.GetItemAt(lcv12).ParentEntity;
					// Removes timestamps whose ParentEntity equals the removed signature's URI or
					// starts with that URI plus the separator character. The index advances only
					// when nothing is removed, so no entry is skipped after a shift.
					if (!SBStrUtils.__Global.StringEquals(SignatureID, BaseSignatureID) ? SBStrUtils.__Global.StringStartsWith(SignatureID, BaseSignatureID + new string(TspHelpers.GetSeparator(), 1)) : true)
					{
						Timestamps.RemoveAt(lcv12);
					}
					else
					{
						lcv12++;
					}

				}
			}
			else
			{
				// Reached when the container's signatures yield fewer flattened entries than the
				// record list holds, meaning the two are out of step.
				ValueUtilities.ThrowWithCode(1048579, "Inconsistent state");
			}

		}

		/// <summary>
		/// Makes the base class hold its records in a SignatureCollection3, which the casts in the
		/// verify and record getters rely on.
		/// </summary>
		protected internal override ConfigEntryList CreateSignatureList()
		{
			ConfigEntryList list = new SignatureCollection3();
			return list;
		}

		public string GetOutputFolder()
		{
			string result = OutputFolder;
			return result;
		}
		public void SetOutputFolder(string a)
		{
			OutputFolder = a;
		}
		public bool GetUseExtendedSignature()
		{
			bool result = UseExtendedSignature;
			return result;
		}
		public void SetUseExtendedSignature(bool a)
		{
			UseExtendedSignature = a;
		}
		public ArchivedFileList2 GetContainerFiles()
		{
			ArchivedFileList2 result = ContainerFiles;
			return result;
		}
		/// <summary>
		/// Casts the base class's active list to SignatureCollection3, which depends on
		/// CreateSignatureList having built it.
		/// </summary>
		public SignatureCollection3 GetSignatureRecords()
		{
			SignatureCollection3 result = (SignatureCollection3)ActiveSignatures;
			return result;
		}

		/// <summary>
		/// Verifies one CAdES entry into its record. It fills descriptive fields, ranks the
		/// signature level, asks the listener whether to validate the signature and chain,
		/// validates, and then checks every embedded timestamp through ValidateTimestamp. The
		/// processor is disposed in finally. A listener cancel inside a notification throws and
		/// skips the timestamp checks.
		/// </summary>
		protected internal void VerifyCAdESSignature(int SigIndex, AsicSignature NeoSig, SBASiCContainer.TElASiCCAdESSignatureEntry CadesSig)
		{
			SignedDocument Adapter = this;
			SignedDocument.SignatureContext Initial;
			Initial = default(SignedDocument.SignatureContext);
			SignedDocument.SignatureContext Local = Initial;
			Local.Owner = this;
			Local.Record = NeoSig;
			// Must be set before validation, because the validator-finished callback writes chain
			// results into ActiveNewSignature.
			ActiveNewSignature = Local.Record;
			Local.Record.ResetChainState();
			Adapter.CopyStoragesToNative();
			SBCMS.TElCMSSignature Signature = CadesSig.Signature;
			SBCAdES.TElCAdESSignatureProcessor SigProcessor = new SBCAdES.TElCAdESSignatureProcessor(Signature);
			int b;
			int c;
			try
			{
				SigProcessor.TrustedCertificates = FNativeTrustedCertificates;
				SBX509.TElX509Certificate SigningCert = Adapter.LookupSigningCertificate(Signature.Signer);
				if (SigningCert != null)
				{
					Adapter.SetSignatureSignerCertificate(Local.Record, SigningCert);
				}

				Local.Record.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Signature.DigestAlgorithm);
				Local.Record.ContentType = SBStrUtils.__Global.OIDToStr(Signature.ContentType);
				Local.Record.ChainValidFlag = Signature.TimestampCount > 0;
				Local.Record.CreationDate = Signature.SigningTime;
				// Reset to the zero date so ValidateTimestamp can tell "unset" apart and then keep
				// the earliest trusted timestamp time.
				Local.Record.ValidFrom = ValueUtilities.ZeroDate();
				if (Signature.SignaturePolicy.Included)
				{
					Local.Record.SigPolicyIdentifier = SBStrUtils.__Global.OIDToStr(Signature.SignaturePolicy.PolicyIdentifier);
					Local.Record.PolicyHashBytes = Signature.SignaturePolicy.PolicyHash.HashValue;
					Local.Record.PolicyHashAlgorithmName = CryptoHelpers.GetHashAlgorithmName(Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
					int lcv13 = Signature.SignaturePolicy.QualifierCount - 1;
					b = 0;
					if (b <= lcv13)
					{
						lcv13++;
						do
						{
							// When several qualifiers of the same kind are present, the last one
							// overwrites the earlier values.
							if (Signature.SignaturePolicy[b].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtURI)
							{
								Local.Record.SigPolicyUriText = Signature.SignaturePolicy[b].URI;
							}
							else if (Signature.SignaturePolicy[b].QualifierType == SBCMS.TSBSigPolicyQualifierType.spqtUserNotice)
							{
								// The notice-number array is resized to this qualifier's count
								// before copying, so a qualifier with zero numbers leaves an empty
								// array.
								Local.Record.PolicyNoticeNumbers = ValueUtilities.ResizeInts(Local.Record.PolicyNoticeNumbers, Signature.SignaturePolicy[b].NoticeNumberCount);
								int lcv14 = Signature.SignaturePolicy[b].NoticeNumberCount - 1;
								c = 0;
								if (c <= lcv14)
								{
									lcv14++;
									do
									{
										Local.Record.PolicyNoticeNumbers[c] = Signature.SignaturePolicy[b][c];
										c++;
									}
									while (c != lcv14);
								}

								Local.Record.PolicyUnOrganization = Signature.SignaturePolicy[b].Organization;
								Local.Record.PolicyExplicitText = Signature.SignaturePolicy[b].ExplicitText;
							}

							b++;
						}
						while (b != lcv13);
					}

				}

				// The checks run from the most extended form down, and the first test that passes
				// sets the value. Moving a check changes the result for a signature that meets
				// several tests; a signature that meets none gets 0.
				if (SigProcessor.IsBaselineLTA(false))
				{
					Local.Record.SignatureLevelValue = 5;
				}
				else if (SigProcessor.IsExtendedA(false))
				{
					Local.Record.SignatureLevelValue = 28;
				}
				else if (SigProcessor.IsBaselineLT(false))
				{
					Local.Record.SignatureLevelValue = 4;
				}
				else if (SigProcessor.IsExtendedXLType2(false))
				{
					Local.Record.SignatureLevelValue = 27;
				}
				else if (SigProcessor.IsExtendedXLType1(false))
				{
					Local.Record.SignatureLevelValue = 26;
				}
				else if (SigProcessor.IsXLType2(false))
				{
					Local.Record.SignatureLevelValue = 15;
				}
				else if (SigProcessor.IsXLType1(false))
				{
					Local.Record.SignatureLevelValue = 14;
				}
				else if (SigProcessor.IsExtendedXType2(false))
				{
					Local.Record.SignatureLevelValue = 23;
				}
				else if (SigProcessor.IsExtendedXType1(false))
				{
					Local.Record.SignatureLevelValue = 22;
				}
				else if (SigProcessor.IsXType2(false))
				{
					Local.Record.SignatureLevelValue = 12;
				}
				else if (SigProcessor.IsXType1(false))
				{
					Local.Record.SignatureLevelValue = 11;
				}
				else if (SigProcessor.IsExtendedC(false))
				{
					Local.Record.SignatureLevelValue = 20;
				}
				else if (SigProcessor.IsC(false))
				{
					Local.Record.SignatureLevelValue = 9;
				}
				else if (SigProcessor.IsBaselineT())
				{
					Local.Record.SignatureLevelValue = 3;
				}
				else if (SigProcessor.IsExtendedT())
				{
					Local.Record.SignatureLevelValue = 19;
				}
				else if (SigProcessor.IsT())
				{
					Local.Record.SignatureLevelValue = 8;
				}
				else if (SigProcessor.IsExtendedEPES())
				{
					Local.Record.SignatureLevelValue = 18;
				}
				else if (SigProcessor.IsEPES())
				{
					Local.Record.SignatureLevelValue = 7;
				}
				else if (SigProcessor.IsBaselineB())
				{
					Local.Record.SignatureLevelValue = 2;
				}
				else if (SigProcessor.IsExtendedBES())
				{
					Local.Record.SignatureLevelValue = 17;
				}
				else if (SigProcessor.IsBES())
				{
					Local.Record.SignatureLevelValue = 6;
				}
				else
				{
					Local.Record.SignatureLevelValue = 0;
				}

				// Both flags start true. The listener can clear the first to skip signature
				// validation and the second to skip chain validation; the code names them Cancel
				// and tempbool_arr_2 but unpacks them as Continue and VChain.
				bool[] Cancel = ValueUtilities.PackBool(true);
				bool[] tempbool_arr_2 = ValueUtilities.PackBool(true);
				Adapter.NotifySignatureFound(SigIndex, Local.Record.FullUri, Local.Record.Reference2, Local.Record.Data, Local.Record.Payload2, SigningCert != null, Cancel, tempbool_arr_2);
				bool Continue = ValueUtilities.UnpackBool(Cancel);
				bool VChain = ValueUtilities.UnpackBool(tempbool_arr_2);
				if ((SigningCert != null ? Continue : false))
				{
					Adapter.RaiseIntercept(0, Label + ".BeforeSignatureValidate.CMSSignature", Signature);
					Adapter.RaiseIntercept(0, Label + ".BeforeSignatureValidate.SignatureProcessor", SigProcessor);
					// The validity comes from the entry as the earlier container-level Validate
					// left it; the processor itself only runs Validate later, for the chain.
					Local.Record.SignatureValidityState = SignatureOptionsConverter.ConvertSignatureValidity(CadesSig.Validity);
					bool[] tempbool_arr_3 = ValueUtilities.PackBool(false);
					Adapter.NotifySignatureValidated(SigIndex, Local.Record.FullUri, Local.Record.Reference2, Local.Record.Data, Local.Record.Payload2, Local.Record.SignatureValidityState, tempbool_arr_3);
					if (ValueUtilities.UnpackBool(tempbool_arr_3))
					{
						TspHelpers.ThrowCancelled();
					}
					if (VChain)
					{
						SigProcessor.ForceCompleteChainValidation = Adapter.ForceCompleteChainValidation;
						SigProcessor.IgnoreChainValidationErrors = Adapter.IgnoreChainValidationErrors;
						SigProcessor.PerformRevocationCheck = !(Adapter.RevocationCheckOption == 0);
						SigProcessor.OfflineMode = Adapter.GetAllowIncompleteChain();
						SigProcessor.GracePeriod = Adapter.GracePeriod;
						if (!SBDateUtils.__Global.IsEmptyDateTime(Adapter.ValidationTimeValue))
						{
							SigProcessor.ValidationMoment = Adapter.ValidationTimeValue;
						}

						// Certificates, CRLs and OCSP responses gathered from the container by
						// LoadSignatures are copied into the native known stores, so chain
						// building can use them.
						Adapter.CopyStoragesToNative();
						StorageCopier.CopyCertificates(EmbeddedCertificates, FNativeKnownCertificates, false);
						StorageCopier.CopyCRLs(EmbeddedCrls, FNativeKnownCRLs, false);
						StorageCopier.CopyOCSPs(EmbeddedOcsps, FNativeKnownOCSPs, false);
						SigProcessor.TrustedCertificates = FNativeTrustedCertificates;
						// These handlers route chain results into ActiveNewSignature through
						// HandleCertValidatorPrepared and HandleCertValidatorFinished.
						SigProcessor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(tsbCAdESCertValidatorPreparedEventCallback);
						SigProcessor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(tsbCAdESCertValidatorFinishedEventCallback);
						Adapter.RaiseIntercept(0, Label + ".BeforeChainValidate.CMSSignature", Signature);
						Adapter.RaiseIntercept(0, Label + ".BeforeChainValidate.SignatureProcessor", SigProcessor);
						SigProcessor.Validate();
						string SignerDN;
						if (SigningCert != null)
						{
							SignerDN = SigningCert.SubjectRDN.SaveToDNString();
						}
						else
						{
							SignerDN = "";
						}

						bool[] tempbool_arr_4 = ValueUtilities.PackBool(false);
						Adapter.NotifyChainValidated(SigIndex, Local.Record.FullUri, SignerDN, Local.Record.ChainValidity, Local.Record.ValidityReason, tempbool_arr_4);
						if (ValueUtilities.UnpackBool(tempbool_arr_4))
						{
							TspHelpers.ThrowCancelled();
						}
					}

				}
				else if (SigningCert == null ? Continue : false)
				{
					Local.Record.SignatureValidityState = 3;
					bool[] tempbool_arr_5 = ValueUtilities.PackBool(false);
					Adapter.NotifySignatureValidated(SigIndex, Local.Record.FullUri, Local.Record.Reference2, Local.Record.Data, Local.Record.Payload2, Local.Record.SignatureValidityState, tempbool_arr_5);
					if (ValueUtilities.UnpackBool(tempbool_arr_5))
					{
						TspHelpers.ThrowCancelled();
					}
				}

				// Timestamps are validated whatever the listener chose above, using the same type
				// codes LoadSignatures registered.
				int lcv15 = Signature.TimestampCount - 1;
				b = 0;
				if (b <= lcv15)
				{
					lcv15++;
					do
					{
						SignedDocument.ValidateTimestamp(ref Local, Signature.get_Timestamps(b), 12);
						b++;
					}
					while (b != lcv15);
				}

				lcv15 = Signature.ContentTimestampCount - 1;
				b = 0;
				if (b <= lcv15)
				{
					lcv15++;
					do
					{
						SignedDocument.ValidateTimestamp(ref Local, Signature.get_ContentTimestamps(b), 5);
						b++;
					}
					while (b != lcv15);
				}

				lcv15 = Signature.ValidationTimestampCount - 1;
				b = 0;
				if (b <= lcv15)
				{
					lcv15++;
					do
					{
						SignedDocument.ValidateTimestamp(ref Local, Signature.get_ValidationTimestamps(b), CryptoHelpers.ConvertTimestampType(Signature.get_ValidationTimestamps(b).TimestampType));
						b++;
					}
					while (b != lcv15);
				}

			}
			finally
			{
				object tempobj = SigProcessor;
				ValueUtilities.DisposeAndNull(ref tempobj);
				SigProcessor = (SBCAdES.TElCAdESSignatureProcessor)tempobj;
			}

		}

		/// <summary>
		/// Verifies one XAdES entry into its record. It sets up the verifier, finds the signing
		/// certificate in KeyInfo, asks the listener whether to go on, derives the validity state,
		/// and then runs XAdES verification or chain verification. The native storages are copied
		/// before, and cleared after, each of those verifications.
		/// </summary>
		protected internal void VerifyXAdESSignature(int SigIndex, AsicSignature NeoSig, SBASiCContainer.TElASiCXAdESSignatureEntry XadesSig)
		{
			SignedDocument Adapter = this;
			ActiveNewSignature = NeoSig;
			NeoSig.ResetChainState();
			SBXMLAdESIntf.TElXAdESVerifier SelfVerifier = (SBXMLAdESIntf.TElXAdESVerifier)(object)XadesSig.XAdESProcessor;
			if (SelfVerifier != null)
			{
				Adapter.SetupXAdESVerifier(SelfVerifier);
			}
			Adapter.CopyStoragesToNative();
			if (SelfVerifier != null)
			{
				NeoSig.SignatureLevelValue = XmlSignatureHelper.GetXAdESFormId(SelfVerifier.XAdESForm);
			}
			NeoSig.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(XadesSig.HashAlgorithm);
			Adapter.RaiseIntercept(0, Label + ".BeforeValidateSignature.XMLVerifier", XadesSig.Verifier);
			Adapter.RaiseIntercept(0, Label + ".BeforeValidateSignature.XAdESVerifier", SelfVerifier);
			SBXMLSec.TElXMLKeyInfoX509Data EmbeddedX509Data = null;
			SBX509.TElX509Certificate SigningCert = null;
			int i;
			int j;
			// Scans KeyInfo for X509 data and stops at the first item that yields a certificate. A
			// direct certificate is preferred; otherwise the head of the first chain in the
			// storage is used, or its first certificate when no chain was built. EmbeddedX509Data
			// keeps the last X509 item examined, and its storage is reused for chain verification
			// below.
			int lcv16 = XadesSig.Verifier.Signature.KeyInfo.Count - 1;
			i = 0;
			if (i <= lcv16)
			{
				lcv16++;
				do
				{
					if (XadesSig.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						EmbeddedX509Data = XadesSig.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
						if (EmbeddedX509Data.Certificate != null)
						{
							SigningCert = EmbeddedX509Data.Certificate;
						}
						else if (EmbeddedX509Data.CertStorage != null ? EmbeddedX509Data.CertStorage.Count > 0 : false)
						{
							if (EmbeddedX509Data.CertStorage.ChainCount > 0)
							{
								SigningCert = EmbeddedX509Data.CertStorage[EmbeddedX509Data.CertStorage.get_Chains(0)];
							}
							else
							{
								SigningCert = EmbeddedX509Data.CertStorage[0];
							}

						}

						if (SigningCert != null)
						{
							// Looks for the same certificate among the embedded certificates and
							// stores its index and subject DN on the record; without a match those
							// fields keep their earlier values.
							int lcv17 = Adapter.EmbeddedCertificates.Count - 1;
							j = 0;
							if (j <= lcv17)
							{
								lcv17++;
								do
								{
									if ((Adapter.EmbeddedCertificates[j].NativeCertificate).SameCertificate(SigningCert))
									{
										NeoSig.ResultCode = j;
										NeoSig.Label2 = SigningCert.SubjectRDN.SaveToDNString();
										break;
									}
									j++;
								}
								while (j != lcv17);
							}

							break;
						}

					}

					i++;
				}
				while (i != lcv16);
			}

			Adapter.SetSignatureSignerCertificate(NeoSig, SigningCert);
			bool[] Cancel = ValueUtilities.PackBool(true);
			bool[] tempbool_arr_6 = ValueUtilities.PackBool(true);
			Adapter.NotifySignatureFound(SigIndex, NeoSig.FullUri, NeoSig.Reference2, NeoSig.Data, NeoSig.Payload2, SigningCert != null, Cancel, tempbool_arr_6);
			bool Continue = ValueUtilities.UnpackBool(Cancel);
			bool VChain = ValueUtilities.UnpackBool(tempbool_arr_6);
			// A declining listener ends verification: the state becomes 3 without a certificate
			// and 1 with one, and no chain work happens.
			if (!Continue)
			{
				if (SigningCert == null)
				{
					NeoSig.SignatureValidityState = 3;
				}
				else
				{
					NeoSig.SignatureValidityState = 1;
				}

				return;
			}

			NeoSig.SignatureValidityState = SignatureOptionsConverter.ConvertSignatureValidity(XadesSig.Validity);
			if (SelfVerifier != null)
			{
				Adapter.RaiseIntercept(0, Label + ".AfterPrepareVerifier.XAdESVerifier", SelfVerifier);
				// The extra XAdES check runs only while the entry's state is 0, and only when
				// TspHelpers.IsAllowedChar accepts the record's AdesSignatureLevels. Its failure
				// sets the state to 2 before the listener is told.
				if (NeoSig.SignatureValidityState == 0)
				{
					Adapter.ExtractXAdESInfo(SelfVerifier, NeoSig);
					if ((TspHelpers.IsAllowedChar(NeoSig.AdesSignatureLevels) ? !Adapter.VerifyXAdES(SelfVerifier, SigIndex, NeoSig, false, false) : false))
					{
						NeoSig.SignatureValidityState = 2;
					}

				}

			}
			else
			{
				Adapter.ExtractXAdESInfo(SelfVerifier, NeoSig);
			}

			bool[] tempbool_arr_7 = ValueUtilities.PackBool(false);
			Adapter.NotifySignatureValidated(SigIndex, NeoSig.FullUri, NeoSig.Reference2, NeoSig.Data, NeoSig.Payload2, NeoSig.SignatureValidityState, tempbool_arr_7);
			if (ValueUtilities.UnpackBool(tempbool_arr_7))
			{
				TspHelpers.ThrowCancelled();
			}
			// Only a state still equal to 0 after the notification goes on to XAdES or chain
			// verification.
			if (NeoSig.SignatureValidityState == 0)
			{
				if (TspHelpers.IsAllowedChar(NeoSig.AdesSignatureLevels))
				{
					Adapter.RaiseIntercept(0, Label + ".BeforeVerifyXAdES.XAdESVerifier", SelfVerifier);
					Adapter.CopyStoragesToNative();
					try
					{
						Adapter.VerifyXAdES(SelfVerifier, SigIndex, NeoSig, VChain, true);
					}
					finally
					{
						// ClearNativeStorages runs in finally, so the native copies are dropped
						// even if verification throws.
						Adapter.ClearNativeStorages();
					}

				}

				else if (VChain)
				{
					Adapter.CopyStoragesToNative();
					try
					{
						if (EmbeddedX509Data != null)
						{
							Adapter.VerifyChain(SigIndex, NeoSig, SigningCert, EmbeddedX509Data.CertStorage);
						}
						else
						{
							Adapter.VerifyChain(SigIndex, NeoSig, SigningCert, null);
						}

					}
					finally
					{
						Adapter.ClearNativeStorages();
					}

				}

			}

		}

		/// <summary>
		/// Verifies a container-level timestamp into its record. The listener is given the TSP
		/// signer's issuer, serial number and key identifier in place of the signature fields.
		/// Container validation runs only when the listener agrees. Chain validation depends only
		/// on the second flag, so it can run even when signature validation was skipped.
		/// </summary>
		protected internal void VerifyTimestampSignature(int SigIndex, AsicSignature NeoSig, SBASiCContainer.TElASiCTimestamp TsoSig)
		{
			SignedDocument Adapter = this;
			SBX509.TElX509Certificate SigningCert;
			bool Continue;
			bool VChain;
			bool[] Cancel;
			bool[] Cancel2;
			bool[] tempbool_arr_8;
			SBCertValidator.TElX509CertificateValidator CertValidator;
			SBASiCContainer.TSBASiCSignatureValidity SigValidity;
			int ReasonFlags;
			SBX509.TSBCertificateValidity Validity;
			Validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			ReasonFlags = 0;
			ActiveNewSignature = NeoSig;
			NeoSig.ResetChainState();
			Adapter.CopyStoragesToNative();
			NeoSig.SignatureLevelValue = 1;
			NeoSig.DigestAlgorithmName = CryptoHelpers.GetHashAlgorithmName(TsoSig.TSPInfo.HashAlgorithm);
			SigningCert = Adapter.LookupSigningCertificate(TsoSig.TSPInfo.GetSignerID());
			Cancel = ValueUtilities.PackBool(true);
			Cancel2 = ValueUtilities.PackBool(true);
			Adapter.NotifySignatureFound(SigIndex, NeoSig.FullUri, TsoSig.TSPInfo.GetSignerIssuerRDN(), TsoSig.TSPInfo.GetSignerSerialNumber(), TsoSig.TSPInfo.GetSignerSubjectKeyIdentifier(), SigningCert != null, Cancel, Cancel2);
			Continue = ValueUtilities.UnpackBool(Cancel);
			VChain = ValueUtilities.UnpackBool(Cancel2);
			if (Continue)
			{
				try
				{
					// A container validation failure that throws is recorded as state 4 instead of
					// ending the verification.
					SigValidity = FContainer.Validate(TsoSig);
					NeoSig.SignatureValidityState = SignatureOptionsConverter.ConvertSignatureValidity(SigValidity);
				}
				catch (System.Exception)
				{
					NeoSig.SignatureValidityState = 4;
				}

				tempbool_arr_8 = ValueUtilities.PackBool(false);
				Adapter.NotifySignatureValidated(SigIndex, NeoSig.FullUri, TsoSig.TSPInfo.GetSignerIssuerRDN(), TsoSig.TSPInfo.GetSignerSerialNumber(), TsoSig.TSPInfo.GetSignerSubjectKeyIdentifier(), NeoSig.SignatureValidityState, tempbool_arr_8);
				if (ValueUtilities.UnpackBool(tempbool_arr_8))
				{
					TspHelpers.ThrowCancelled();
				}

			}

			if (VChain)
			{
				CertValidator = new SBCertValidator.TElX509CertificateValidator();
				try
				{
					Adapter.CopyStoragesToNative();
					Adapter.ApplyCertValidatorSettings(CertValidator);
					Adapter.ChainValidator.Attach(CertValidator);
					CertValidator.LookupCRLByNameIfDPNotPresent = true;
					// The certificates inside the timestamp are added as known certificates, and
					// the chain is validated at the timestamp's own time, not the configured
					// validation time.
					CertValidator.AddKnownCertificates(TsoSig.TSPInfo.Certificates);
					Adapter.RaiseIntercept(0, Label + ".BeforeValidateTimestamp.Validator", CertValidator);
					if (SigningCert != null)
					{
						CertValidator.Validate(SigningCert, null, Adapter.ForceCompleteChainValidation, TsoSig.TSPInfo.Time, ref Validity, ref ReasonFlags);
					}
					else if (Adapter.KnownCertificateList != null)
					{
						SigningCert = TsoSig.TSPInfo.GetSignerCertificate(FNativeKnownCertificates);
						if (SigningCert != null)
						{
							CertValidator.Validate(SigningCert, null, Adapter.ForceCompleteChainValidation, TsoSig.TSPInfo.Time, ref Validity, ref ReasonFlags);
						}

					}

					NeoSig.ChainValidityResult = CryptoHelpers.ConvertCertificateValidity(Validity);
					NeoSig.ReasonCode = CryptoHelpers.PassThroughInt(ReasonFlags);
					NeoSig.LogText = CertValidator.InternalLogger.Log.Text;

				}
				finally
				{
					// The validator is detached and disposed in finally, so a failed validation
					// does not leave it attached to ChainValidator.
					Adapter.ChainValidator.Detach(CertValidator);
					object tempobj = CertValidator;
					ValueUtilities.DisposeAndNull(ref tempobj);
					CertValidator = (SBCertValidator.TElX509CertificateValidator)tempobj;
				}

				string SignerDN;
				if (SigningCert != null)
				{
					SignerDN = SigningCert.SubjectRDN.SaveToDNString();
				}
				else
				{
					SignerDN = "";
				}

				tempbool_arr_8 = ValueUtilities.PackBool(false);
				Adapter.NotifyChainValidated(SigIndex, NeoSig.FullUri, SignerDN, NeoSig.ChainValidity, NeoSig.ValidityReason, tempbool_arr_8);
				if (ValueUtilities.UnpackBool(tempbool_arr_8))
				{
					TspHelpers.ThrowCancelled();
				}

			}
			else
			{
				// Without chain validation the record gets the fixed chain result 3.
				NeoSig.ChainValidityResult = 3;
			}

		}

		/// <summary>
		/// Appends each string from Source to Destination in order; an empty Source leaves
		/// Destination unchanged.
		/// </summary>
		protected internal void AddStrings(SBStringList.TElStringList Source, SBStringList.TElStringList Destination)
		{
			int lcv18 = Source.Count - 1;
			int i = 0;
			if (i <= lcv18)
			{
				lcv18++;
				do
				{
					Destination.Add(Source[i]);
					i++;
				}
				while (i != lcv18);
			}

		}

		/// <summary>
		/// Handles the two keys this class adds, matched without regard to case, and passes every
		/// other key to the base class.
		/// </summary>
		protected internal override string GetConfig(string a)
		{
			string result;
			if (ValueUtilities.EqualsIgnoreCase(a, "UseUTF8Filenames"))
			{
				result = GetConverter().FormatBool(UseUtf8Names);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "Overwrite"))
			{
				result = GetConverter().FormatBool(OverwriteExisting);
			}
			else
			{
				result = base.GetConfig(a);
			}

			return result;
		}

		protected internal override void SetConfig(string a, string b)
		{
			if (ValueUtilities.EqualsIgnoreCase(a, "UseUTF8Filenames"))
			{
				UseUtf8Names = GetConverter().ParseBoolValue(b);
			}
			else if (ValueUtilities.EqualsIgnoreCase(a, "Overwrite"))
			{
				OverwriteExisting = GetConverter().ParseBoolValue(b);
			}
			else
			{
				base.SetConfig(a, b);
			}

		}

		/// <summary>
		/// Clears the base state first and then this class's container, buffers and flags.
		/// </summary>
		protected internal override void ClearState()
		{
			SignedDocument x = this;

			base.ClearState();
			x.ResetState();
		}
		/// <summary>
		/// Creates the objects ResetState needs before calling it; ContainerFiles must exist
		/// because ResetState clears it. The file list is read-only to callers, and the container
		/// starts as null.
		/// </summary>
		public SignedDocument(object a, object b) : base(a, b)
		{
			SignedDocument x = this;

			FContainer = null;
			UpdateMode = false;
			FDiskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			MemoryBuffer = null;
			ContainerStream = null;
			ContainerFiles = new ArchivedFileList2();
			ContainerFiles.ReadOnly = true;
			x.ResetState();
		}

		/// <summary>
		/// Disposes the disk adapter, buffer, file list and container before the base class
		/// disposes its own members.
		/// </summary>
		public override void DisposeManaged()
		{
			object tempobj = FDiskAdapter;
			ValueUtilities.DisposeAndNull(ref tempobj);
			FDiskAdapter = (SBDiskFSAdapter.TElDiskFileSystemAdapter)tempobj;
			tempobj = MemoryBuffer;
			ValueUtilities.DisposeAndNull(ref tempobj);
			MemoryBuffer = (System.IO.MemoryStream)tempobj;
			tempobj = ContainerFiles;
			ValueUtilities.DisposeAndNull(ref tempobj);
			ContainerFiles = (ArchivedFileList2)tempobj;
			tempobj = FContainer;
			ValueUtilities.DisposeAndNull(ref tempobj);
			FContainer = (SBASiCContainer.TElASiCContainer)tempobj;
			base.DisposeManaged();
			return;
		}

		/// <summary>
		/// Calls RegisterComponent with the factory singleton; that method ignores its argument and
		/// calls Open2 on XAdESSignatureHandler.HandlerFactory.Instance4.
		/// </summary>
		public static void RegisterType()
		{
			RegisterComponent(SignedDocument.SignedDocumentFactory.Instance45);
		}
		public static void UnregisterType()
		{
			UnregisterComponent(SignedDocument.SignedDocumentFactory.Instance45);
		}
		/// <summary>
		/// Opens the container and loads it for editing in a fixed order: open, list files, load
		/// signature records, verify when Closing is true and records exist, then raise the loaded
		/// event. Any failure, including a cancel from the loaded event, closes the container and
		/// rethrows. Library errors of type SecureBlackboxErrorBase pass through unchanged, while
		/// others are wrapped as "Operation failed".
		/// </summary>
		public void BeginEdit()
		{
			SignedDocument x = this;
			if (IsEditing)
			{
				ValueUtilities.ThrowWithCode(1048579, "The component is already in edit mode");
			}
			try
			{
				try
				{
					SigningData = ValueUtilities.EmptyBytes();
					x.OpenContainer();
					x.ReloadFiles();
					x.LoadSignatures();
					if (Closing ? NewSignatures.Count > 0 : false)
					{
						x.VerifySignatures();
					}
					x.RaiseContainerLoadedEvent();
					// Set last so a failed or cancelled load never leaves the object in edit mode.
					IsEditing = true;
				}
				catch (System.Exception)
				{

					x.CloseContainer(false);
					throw;
				}

			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Operation failed");
			}

		}
		/// <summary>
		/// Ends editing; when a is true it saves the container first through
		/// InternalCompressContainer. Closing and the edit-mode reset are in a try/finally, so a
		/// failed close still leaves edit mode and releases the storages. A failed compress,
		/// however, throws before that block, so the container stays open and edit mode stays on.
		/// </summary>
		public void EndEdit(bool a)
		{
			SignedDocument x = this;
			if (FContainer == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
			}
			if (!IsEditing)
			{
				ValueUtilities.ThrowWithCode(1048579, "The component is not in edit mode");
			}
			try
			{
				// SigningData is emptied so that only a compress into memory during this call can
				// fill it.
				SigningData = ValueUtilities.EmptyBytes();
				if (a)
				{
					x.RaiseIntercept(0, Label + ".BeforeSign.ASiCContainer", FContainer);
					x.InternalCompressContainer(FContainer, UpdateMode);
				}
				try
				{
					x.CloseContainer(a);
				}
				finally
				{
					IsEditing = false;
					x.ReleaseState();
				}

			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Operation failed");
			}

		}
		/// <summary>
		/// Maps a signature name to its flattened record index and verifies only that record. An
		/// unknown name raises the invalid-label error before any verification.
		/// </summary>
		public void VerifySignatureByName(string a)
		{
			SignedDocument x = this;
			int i;
			if (FContainer == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
			}
			try
			{
				i = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(a));
				if (i < 0)
				{
					TspHelpers.RaiseInvalidEntityLabel();
				}
				x.VerifySignatureAt(i);
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Operation failed");
			}

		}
		/// <summary>
		/// Extracts one entry by archive path into OutputFolder. Extraction callbacks are active
		/// only during this call, and a missing entry or a directory path raises an error.
		/// </summary>
		public void ExtractFile(string a)
		{
			if (FContainer == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
			}
			try
			{
				// SkipExtraction is turned off so the extraction callbacks route the data, and the
				// finally block restores it even when extraction throws.
				SkipExtraction = false;
				try
				{
					SBArcZip.TElZipArchiveDirectoryEntry Entry = FContainer.Directory.EntryWithPath(a);
					if (Entry != null)
					{
						if (Entry.IsDirectory)
						{
							ValueUtilities.ThrowWithCode(1048583, "The archive entry is a directory");
						}
						else
						{
							FContainer.Extract(Entry, OutputFolder);
						}

					}
					else
					{
						ValueUtilities.ThrowWithCode(1048583, "The specified file was not found in archive");
					}

				}
				finally
				{
					SkipExtraction = true;
				}

			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Operation failed");
			}

		}
		/// <summary>
		/// With an empty or null name, extracts every file entry in the container's root directory
		/// except "mimetype". With a name, it extracts only the root entries whose file name is in
		/// that signature's FSignedFiles list. Subdirectories are not descended into in either
		/// case.
		/// </summary>
		public void ExtractSignedFiles(string a)
		{
			SignedDocument x = this;
			if (FContainer == null)
			{
				ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
			}
			try
			{
				AsicSignature Sig;
				int i;
				SBArcZip.TElZipArchiveDirectoryEntry Item;
				if (ValueUtilities.IsNullOrEmptyString(a))
				{
					SkipExtraction = false;
					try
					{
						int lcv19 = FContainer.Directory.EntriesCount - 1;
						int idx = 0;
						if (idx <= lcv19)
						{
							lcv19++;
							do
							{
								Item = FContainer.Directory[idx];
								if (!Item.IsDirectory ? !SBStrUtils.__Global.StringEquals(Item.FileName, "mimetype") : false)
								{
									FContainer.Extract(Item, OutputFolder);
								}

								idx++;
							}
							while (idx != lcv19);
						}

					}
					finally
					{
						SkipExtraction = true;
					}

				}
				else
				{
					i = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(a));
					if (i < 0)
					{
						TspHelpers.RaiseInvalidEntityLabel();
					}
					// The index was already checked for being negative; this adds the upper bound
					// against the record count before the record is read.
					if (i >= 0 ? i >= NewSignatures.Count : true)
					{
						ValueUtilities.ThrowIndexOutOfBounds(i, "Index out of bounds");
					}
					Sig = x.GetSignatureRecords()[i];
					SkipExtraction = false;
					try
					{
						int lcv20 = FContainer.Directory.EntriesCount - 1;
						int idx = 0;
						if (idx <= lcv20)
						{
							lcv20++;
							do
							{
								Item = FContainer.Directory[idx];
								// An entry is extracted only if it is not a directory, is not
								// named "mimetype", and its file name appears in the signature's
								// FSignedFiles list.
								if ((!Item.IsDirectory ? !SBStrUtils.__Global.StringEquals(Item.FileName, "mimetype") : false) ? Sig.FSignedFiles.IndexOf(Item.FileName) >= 0 : false)
								{
									FContainer.Extract(Item, OutputFolder);
								}

								idx++;
							}
							while (idx != lcv20);
						}

					}
					finally
					{
						SkipExtraction = true;
					}

				}

			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (System.Exception E)
			{
				System.Exception Ex = E;
				StreamUtils.ThrowWithMessage(Ex, "Operation failed");
			}

		}

		public SignatureCollection3 SignatureRecords
		{
			get
			{
				SignedDocument x = this;
				return x.GetSignatureRecords();
			}
		}

		public ArchivedFileList2 FileList
		{
			get
			{
				SignedDocument x = this;
				return x.GetContainerFiles();
			}
		}

		/// <summary>
		/// The factory singleton also serves as this component's value converter, which GetConfig
		/// and SetConfig use to format and parse booleans.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return SignedDocumentFactory.Instance45;
		}

		/// <summary>
		/// Ignores its argument and calls Open2 on XAdESSignatureHandler.HandlerFactory.Instance4;
		/// UnregisterComponent mirrors it with Close2.
		/// </summary>
		public static void RegisterComponent(ComponentBase.ValueConverter a)
		{
			XAdESSignatureHandler.HandlerFactory.Instance4.Open2();
		}
		public static void UnregisterComponent(ComponentBase.ValueConverter a)
		{
			XAdESSignatureHandler.HandlerFactory.Instance4.Close2();
		}

		/// <summary>
		/// Validates one CMS timestamp for the record in context a, reports the results to the
		/// owner, and moves the record's ValidFrom back to the earliest timestamp that passes. The
		/// owner's start hook can set OK to false, which skips everything here, or set Cancel to
		/// false, which skips chain validation; despite its name, a true Cancel allows the chain
		/// check.
		/// </summary>
		internal static void ValidateTimestamp(ref SignedDocument.SignatureContext a, SBCMS.TElCMSTimestamp Tsp, int TimestampType)
		{
			bool OK = true;
			bool Cancel = true;
			SBCertValidator.TElX509CertificateValidator CertValidator;
			SBX509.TElX509Certificate SigningCert;
			int tempint__;
			a.Owner.DoTimestampValidationStart(Tsp.Info, TimestampType, ref OK, ref Cancel);
			if (OK)
			{
				// VStatus comes from the first signer's own validation when the timestamp
				// validates; otherwise it is 2 when timestamp info exists and 4 when it does not.
				if (Tsp.Validate())
				{
					tempint__ = SignatureOptionsConverter.ConvertCAdESSignatureValidity(Tsp[0].Validate());
				}
				else if (Tsp.Info != null)
				{
					tempint__ = 2;
				}
				else
				{
					tempint__ = 4;
				}
				int VStatus = tempint__;
				// Tsp.Info is dereferenced here only when it is present.
				SigningCert = Tsp.Info != null ? a.Owner.LookupSigningCertificate(Tsp.Info.GetSignerID()) : null;
				SBX509.TSBCertificateValidity Validity = SBX509.TSBCertificateValidity.cvChainUnvalidated;
				int ReasonFlags = 0;
				// A chain is built only when the hook allowed it and a signing certificate was
				// found. The timestamp's certificates are supplied, and the owner's validation
				// time is used.
				if (Cancel ? SigningCert != null : false)
				{
					CertValidator = new SBCertValidator.TElX509CertificateValidator();
					try
					{
						a.Owner.ChainValidator.Attach(CertValidator);
						a.Owner.ApplyCertValidatorSettings(CertValidator);
						CertValidator.LookupCRLByNameIfDPNotPresent = true;
						CertValidator.Validate(SigningCert, Tsp.Info.Certificates, a.Owner.ForceCompleteChainValidation, a.Owner.ValidationTimeValue, ref Validity, ref ReasonFlags);
						a.Owner.DoTimestampValidationResult(Tsp.Info, CertValidator, VStatus, Validity, ReasonFlags);
						a.Owner.ChainValidator.Detach(CertValidator);

					}
					finally
					{
						object tempobj2 = CertValidator;
						ValueUtilities.DisposeAndNull(ref tempobj2);
						CertValidator = (SBCertValidator.TElX509CertificateValidator)tempobj2;
					}

				}
				else
				{
					if (SigningCert == null)
					{
						// A missing signing certificate is reported with reason 32 and a null
						// validator, while the chain validity stays cvChainUnvalidated.
						ReasonFlags = 32;
					}

					a.Owner.DoTimestampValidationResult(Tsp.Info, null, VStatus, Validity, ReasonFlags);
				}

				// The timestamp counts toward ValidFrom when its info exists, VStatus is 0, and
				// either the chain check was skipped or it returned cvOk. For example, passing
				// timestamps at times T2 and then T1, with T1 earlier, leave ValidFrom at T1, and
				// a later T3 changes nothing.
				if ((Tsp.Info != null ? VStatus == 0 : false) ? (Cancel ? Validity == SBX509.TSBCertificateValidity.cvOk : true) : false)
				{
					if (!ValueUtilities.IsZeroDate(a.Record.ValidFrom))
					{
						if (SBDateUtils.__Global.DateTimeBefore(Tsp.Info.Time, a.Record.ValidFrom))
						{
							a.Record.ValidFrom = Tsp.Info.Time;
						}

					}
					else
					{
						a.Record.ValidFrom = Tsp.Info.Time;
					}

				}

			}

		}

		/// <summary>
		/// Singleton factory that creates SignedDocument instances and, through GetConverter,
		/// serves as the component's value converter.
		/// </summary>
		public class SignedDocumentFactory : XAdESSignatureHandler.HandlerFactory
		{
			public static readonly SignedDocument.SignedDocumentFactory Instance45;
			protected internal SignedDocumentFactory()
			{
			}
			/// <summary>
			/// The static constructor builds the single shared instance before any member of the
			/// factory is first used.
			/// </summary>
			static SignedDocumentFactory()
			{
				Instance45 = new SignedDocument.SignedDocumentFactory();
			}
			public override System.Type GetComponentType()
			{
				return typeof(SignedDocument);
			}
			public override object CreateComponent(object a, object b)
			{
				return new SignedDocument(a, b);
			}
			public override void Open2()
			{
				SignedDocument.RegisterComponent(this);
			}
			public override void Close2()
			{
				SignedDocument.UnregisterComponent(this);
			}
		}

		/// <summary>
		/// Carries the owning document and the record to the static ValidateTimestamp. Record is a
		/// reference to the shared AsicSignature, so ValidFrom changes made there land on the
		/// record in NewSignatures.
		/// </summary>
		internal struct SignatureContext
		{
			public SignedDocument Owner;

			public AsicSignature Record;
		}
	}



} //end of root namespace
