/*
 * Builds, signs, timestamps and upgrades ASiC containers through a TElASiCContainer. Input comes
 * from a file, a stream or a byte array, and output goes to a file, a stream or outputBytes. Each
 * public operation follows the same path: CreateContainer binds the container's events back to
 * this instance, OpenContainer loads an existing container (or SignContainer creates a new one),
 * one signature is added or changed, and SaveContainer compresses the result before cleanup in a
 * finally block. Signing runs partly inside container callbacks, so SignContainer records
 * externalMode and asyncMode first, and PrepareXAdESSignature, ExternalCAdESSign and
 * ExternalXAdESSign read them later. External signing hands the hash to the owner's
 * FireExternalSign event. Asynchronous signing is split between SignAsyncBegin, which returns a
 * serialized state, and SignAsyncEnd, which completes the last signature of the reopened
 * container.
 */
using System;

namespace sbx200d
{
	[CK("ASiCSigner", 8193, "")]
	public class TqB : Cd
	{
		/// <summary>
		/// Set only when the constructor's first argument is a TqK. While it is null, the Store*
		/// and ValidateTLSCertificate callbacks do nothing, and both external-sign methods return
		/// ga.I() without signing.
		/// </summary>
		protected TqK owner;
		/// <summary>
		/// Used only to enumerate directories for wildcard masks in CollectSourceFiles; literal
		/// names are checked with System.IO.File.Exists instead.
		/// </summary>
		protected SBDiskFSAdapter.TElDiskFileSystemAdapter fileSystem;
		/// <summary>
		/// Names or wildcard masks filled by u() from a comma- or semicolon-separated string and
		/// read back, joined, by m().
		/// </summary>
		protected SBStringList.TElStringList sourceFiles;
		protected string inputFile;
		protected string outputFile;
		/// <summary>
		/// Alternative to inputFile; SignContainer and OpenContainer reject a configuration that
		/// sets both.
		/// </summary>
		protected System.IO.Stream inputStream;
		protected System.IO.Stream outputStream;
		/// <summary>
		/// When non-empty and inputFile is empty, these bytes take precedence over inputStream in
		/// OpenContainer.
		/// </summary>
		protected byte[] inputBytes;
		/// <summary>
		/// Receives the compressed container only when neither outputFile nor outputStream is set.
		/// </summary>
		protected byte[] outputBytes;
		/// <summary>
		/// dataBytes and dataName describe one in-memory document; it is added only when both are
		/// non-empty.
		/// </summary>
		protected byte[] dataBytes;
		protected string dataName;
		protected string extraInfo;
		protected string extraOptions;
		/// <summary>
		/// Reused by OpenContainer to present inputBytes as a stream; it is truncated before each
		/// load.
		/// </summary>
		protected System.IO.MemoryStream inputBuffer;
		protected bool extended;
		/// <summary>
		/// 1 is CAdES, 2 is XAdES and 3 adds only a timestamp, as SignContainer branches on it; the
		/// setter accepts no other value.
		/// </summary>
		protected int signatureType;
		/// <summary>
		/// Range 0 to 22. The value 0 means unset, which only signature type 3 tolerates.
		/// </summary>
		protected int level;
		protected dM signingCertificate;
		protected iF chain;
		/// <summary>
		/// Starts as the same object as chain. It becomes null when SV is given null, so qd then
		/// reports null while chain stays allocated but empty.
		/// </summary>
		protected iF chainRef;
		protected string hashAlgorithm;
		protected string contentType;
		protected bool useUtf8Filenames;
		protected int asicOptions;
		protected TFg helper;
		/// <summary>
		/// Flattened position of the signature entry that Timestamp and Upgrade act on; see the
		/// counting in OJ.
		/// </summary>
		protected int signatureIndex;
		protected MZ externalCrypto;
		/// <summary>
		/// Filled by the async Create* or InitiateAsyncSign calls during SignContainer, then
		/// serialized and released by SignAsyncBegin.
		/// </summary>
		protected SBDC.TElDCAsyncState asyncState;
		/// <summary>
		/// asyncMode and externalMode are set at the start of SignContainer and read later by the
		/// container callbacks, so they always describe the operation in progress.
		/// </summary>
		protected bool asyncMode;
		protected bool externalMode;

		/// <summary>
		/// Each operation gets a fresh container with the filename flag and options copied in.
		/// OnPrepareXAdESSignature is bound to PrepareXAdESSignature, and OnExternalCAdESSign to
		/// ExternalCAdESSign, which is where CAdES signatures are actually created. The caller owns
		/// the result and passes it to ga.L when finished.
		/// </summary>
		protected SBASiCContainer.TElASiCContainer CreateContainer()
		{
			SBASiCContainer.TElASiCContainer Result = new SBASiCContainer.TElASiCContainer(null);
			Result.UseUTF8Filenames = useUtf8Filenames;
			Result.ASiCOptions = asicOptions;
			Result.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(this.PrepareXAdESSignature);
			Result.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(this.ExternalCAdESSign);
			// The same m-then-P pair on helper also precedes processor setup in ConfigureProcessor
			// and signer setup in PrepareXAdESSignature.
			helper.m();
			helper.P();
			return Result;
		}

		/// <summary>
		/// Copies validation settings from helper onto a CAdES processor. For remote signing it
		/// also routes the raw signature through CmsRemoteSign. During signing remoteSigning equals
		/// externalMode; Upgrade always passes false.
		/// </summary>
		protected void ConfigureProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remoteSigning)
		{
			TqB self = this;
			// Revocation checking is on for any nonzero revocation option read through he_.
			processor.PerformRevocationCheck = !(self.he_ == 0);
			processor.ForceCompleteChainValidation = this.helper.Aq();
			processor.IgnoreChainValidationErrors = this.helper.AK();
			processor.OfflineMode = this.helper.AP();
			processor.GracePeriod = this.helper.Ac();
			this.helper.m();
			this.helper.P();
			processor.TrustedCertificates = this.helper.w();
			processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(this.CertValidatorPrepared);
			processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.CertValidatorFinished);
			// With remoteSigning, only externalCrypto uW values 1 (CMS) and 0 (PKCS#1) are mapped;
			// any other value goes to ga.I.
			if (remoteSigning)
			{
				if (self.Vd().uW() == 1)
				{
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				}
				else
				{
					if (self.Vd().uW() == 0)
					{
						processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
					}
					else
					{
						ga.I(1048578, "Unsupported async sign method");
					}
				}
				processor.RemoteSigningParams.ExternalHashCalculation = this.externalCrypto.uq();
				processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(this.CmsRemoteSign);
				processor.RemoteSigningMode = true;
			}
		}

		protected SBStringList.TElStringList CollectSourceFiles(bool allowEmpty)
		{
			if (!allowEmpty && sourceFiles.Count == 0 && (((dataBytes == null) ? 0 : dataBytes.Length) == 0))
			{
				ga.I(1048578, "No source data files");
			}
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			int lastFile = sourceFiles.Count - 1;
			int fileIndex = 0;
			if (fileIndex <= lastFile)
			{
				lastFile++;
				do
				{
					string mask = sourceFiles[fileIndex];
					// Only '*' or '?' marks a mask; anything else is treated as a literal path.
					if (SBStrUtils.__Global.StringIndexOf(mask, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(mask, '?') >= 0)
					{
						int separatorPos = SBStrUtils.__Global.StringLastIndexOf(mask, fileSystem.PathSeparator);
						string directory;
						string pattern;
						if (!(separatorPos < 0))
						{
							directory = SBStrUtils.__Global.StringSubstring(mask, 0, separatorPos + 1);
							pattern = SBStrUtils.__Global.StringSubstring(mask, separatorPos + 1);
						}
						else
						{
							directory = "";
							pattern = mask;
						}
						SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
						try
						{
							int errorCode = fileSystem.EnumDirectoryEntries(directory, pattern, false, out entries);
							if (errorCode != 0)
							{
								// The partial list is passed through ga.L before the failure is
								// reported, the same cleanup the other error paths here apply.
								object temp = files;
								ga.L(ref temp);
								files = (SBStringList.TElStringList)temp;
								ga.I(errorCode, "Failed to enumerate directory");
							}
							int lastEntry = entries.Count - 1;
							int entryIndex = 0;
							if (entryIndex <= lastEntry)
							{
								lastEntry++;
								do
								{
									// Only entries whose FileType is 1 are kept; other entries
									// matching the pattern are skipped.
									if ((int)(entries[entryIndex].FileType) == 1)
									{
										files.Add(entries[entryIndex].FullName);
									}
									entryIndex++;
								}
								while (entryIndex != lastEntry);
							}
						}
						finally
						{
							object temp = entries;
							ga.L(ref temp);
							entries = (SBCustomFSAdapter.TElVFSEntryInformationList)temp;
						}
					}
					else
					{
						// Literal names are checked against the local disk, not through
						// fileSystem.
						if (System.IO.File.Exists(mask))
						{
							files.Add(mask);
						}
						else
						{
							object temp = files;
							ga.L(ref temp);
							files = (SBStringList.TElStringList)temp;
							ga.I(16777221, "The input file does not exist");
						}
					}
					fileIndex++;
				}
				while (fileIndex != lastFile);
			}
			// The empty string is a marker: SignContainer adds dataBytes under dataName when it
			// meets an empty entry.
			if (!(((dataBytes == null) ? 0 : dataBytes.Length) <= 0) && !(((dataName == null) ? 0 : dataName.Length) <= 0))
			{
				files.Add("");
			}
			if (!allowEmpty && files.Count == 0)
			{
				object temp = files;
				ga.L(ref temp);
				files = (SBStringList.TElStringList)temp;
				ga.I(1048578, "No source data files");
			}
			return files;
		}

		/// <summary>
		/// Validates the input and output settings, then loads the container from one source.
		/// Precedence is inputFile when set, then inputBytes when non-empty, then inputStream. Any
		/// exception raised while loading is passed to Cj.s with a load-failure message.
		/// </summary>
		protected void OpenContainer(SBASiCContainer.TElASiCContainer container)
		{
			if (ga.f(inputFile) && (inputStream == null) && ((((inputBytes == null) ? 0 : inputBytes.Length) == 0)))
			{
				ga.I(1048578, "Neither input filename nor an input stream have been provided");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(inputFile)) && (!(inputStream == null))))
			{
				ga.I(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(inputFile)) && (!System.IO.File.Exists(inputFile))))
			{
				ga.I(16777221, "The input file does not exist");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(outputFile)) && (!(outputStream == null))))
			{
				ga.I(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(outputFile)) && System.IO.File.Exists(outputFile) && !SBStrUtils.__Global.StringEquals(inputFile, outputFile)))
			{
				ga.I(16777222, "The output file with this name already exists");
			}
			outputBytes = ga.f(outputBytes, 0);
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(inputFile))
				{
					int inputLength = (inputBytes == null) ? 0 : inputBytes.Length;
					if (inputLength > 0)
					{
						// Truncating first matters because inputBuffer is reused; otherwise a
						// shorter second input would keep stale bytes from the first. Position is
						// reset so Open reads from the start.
						inputBuffer.SetLength(0);
						inputBuffer.Write(inputBytes, 0, inputLength);
						inputBuffer.Position = 0;
						container.Open(inputBuffer);
					}
					else
					{
						container.Open(inputStream);
					}
				}
				else
				{
					// The second argument is false exactly when input and output name the same
					// file.
					container.Open(inputFile, !SBStrUtils.__Global.StringEquals(inputFile, outputFile));
				}
			}
			catch (System.Exception e)
			{
				Cj.s(e, "Failed to load the ASiC container");
			}
		}

		/// <summary>
		/// Chooses the destination to mirror OpenContainer. With no outputFile and no outputStream,
		/// the bytes go to outputBytes (read through c()). An outputStream receives them directly.
		/// An outputFile equal to inputFile is rewritten with the parameterless Compress, and any
		/// other outputFile gets a new file. Exceptions go to Cj.s with a compression-failure
		/// message.
		/// </summary>
		protected void SaveContainer(SBASiCContainer.TElASiCContainer container)
		{
			try
			{
				if (SBStrUtils.__Global.StringIsEmpty(outputFile))
				{
					if (outputStream == null)
					{
						// The temporary MemoryStream is released in finally once Cj.X has taken
						// its contents.
						System.IO.MemoryStream buffer = new System.IO.MemoryStream();
						try
						{
							container.Compress(buffer);
							outputBytes = Cj.X(buffer);
						}
						finally
						{
							object temp = buffer;
							ga.L(ref temp);
							buffer = (System.IO.MemoryStream)temp;
						}
					}
					else
					{
						container.Compress(outputStream);
					}
				}
				else
				{
					if (SBStrUtils.__Global.StringEquals(inputFile, outputFile))
					{
						container.Compress();
					}
					else
					{
						container.Compress(outputFile);
					}
				}
			}
			catch (System.Exception e)
			{
				Cj.s(e, "Failed to compress the ASiC container");
			}
		}

		/// <summary>
		/// Shared body of Sign (false, false), SignExternal (true, false) and SignAsyncBegin
		/// (false, true). It validates settings, builds or opens the container, adds documents,
		/// adds one CAdES, XAdES or timestamp signature, and saves. CAdES signing happens inside
		/// the ExternalCAdESSign callback and XAdES preparation inside PrepareXAdESSignature; the
		/// container triggers both during this call.
		/// </summary>
		protected void SignContainer(bool external, bool asyncSign)
		{
			TqB self = this;
			// These are stored before any container call because the callbacks read them instead
			// of taking parameters.
			self.externalMode = external;
			self.asyncMode = asyncSign;
			if (self.signatureType == 0)
			{
				ga.I(1048578, "The signature type is not set");
			}
			// Level 0 is tolerated only for type 3, a plain timestamp, which has no level.
			if (self.level == 0 && !(self.signatureType == 3))
			{
				ga.I(1048578, "The level is not set");
			}
			int last;
			// CAdES cannot use level 22, which has no case in ExternalCAdESSign's synchronous
			// switch. XAdES cannot use 9 to 12, the values that switch maps to the Baseline
			// methods.
			if ((self.signatureType == 1 && self.level == 22) || (self.signatureType == 2 && (self.level == 9 || self.level == 10 || self.level == 11 || self.level == 12)))
			{
				ga.I(1048578, "The selected level cannot be used with the signature type");
			}
			// Type 3 is allowed only for a plain synchronous Sign.
			if (!(!external && !asyncSign) && self.signatureType == 3)
			{
				ga.I(1048578, "The operation is not supported for this signature type");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(inputFile)) && (!(inputStream == null))))
			{
				ga.I(1048578, "Either input filename or input stream should be specified, but not both");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(inputFile)) && (!System.IO.File.Exists(inputFile))))
			{
				ga.I(16777221, "The input file does not exist");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(outputFile)) && (!(outputStream == null))))
			{
				ga.I(1048578, "Either output filename or output stream should be specified, but not both");
			}
			if (((!SBStrUtils.__Global.StringIsEmpty(outputFile)) && System.IO.File.Exists(outputFile) && !SBStrUtils.__Global.StringEquals(inputFile, outputFile)))
			{
				ga.I(16777222, "The output file with this name already exists");
			}
			// A local certificate with a private key is needed only when signing happens here.
			// External and async signing obtain the signature elsewhere, and type 3 signs nothing.
			if ((!self.externalMode && !asyncSign) && self.signatureType != 3)
			{
				if (self.signingCertificate == null || self.signingCertificate.ai_ == null)
				{
					ga.I(1048578, "Certificate is required");
				}
				if (!self.signingCertificate.ai_.PrivateKeyExists)
				{
					ga.I(1048581, "The certificate does not have an associated private key");
				}
			}
			bool allowEmpty;
			// An empty file list is acceptable when an existing container is supplied, because
			// that container already holds documents. With inputBytes, the flag follows their
			// length: for example, 0 bytes with no file or stream gives false, so at least one
			// source file is then required.
			if (!SBStrUtils.__Global.StringIsEmpty(inputFile) || inputStream != null)
			{
				allowEmpty = true;
			}
			else
			{
				allowEmpty = ((inputBytes == null) ? 0 : inputBytes.Length) > 0;
			}
			SBStringList.TElStringList files = self.CollectSourceFiles(allowEmpty);
			SBASiCContainer.TElASiCContainer container;
			SBCustomCertStorage.TElMemoryCertStorage chainStorage;
			int fileIndex;
			SBASiCContainer.TElASiCCAdESSignature cadesSignature;
			int entryIndex;
			SBASiCContainer.TElASiCManifest manifest;
			int dirIndex;
			SBArcZip.TElZipArchiveDirectoryEntry entry;
			SBASiCContainer.TElASiCXAdESSignature xadesSignature;
			SBASiCContainer.TElASiCXAdESSignatureEntry xadesEntry;
			SBASiCContainer.TElASiCTimestamp timestamp;
			try
			{
				container = self.CreateContainer();
				if (asyncSign)
				{
					// The XAdES async hook is attached only for SignAsyncBegin; CAdES async is
					// handled inside ExternalCAdESSign through asyncMode.
					container.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(this.ExternalXAdESSign);
				}
				chainStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
				try
				{
					bool createNew;
					// A new container is built only when no input of any kind is supplied.
					if (SBStrUtils.__Global.StringIsEmpty(inputFile) && (inputStream == null) && ((((inputBytes == null) ? 0 : inputBytes.Length) == 0)))
					{
						createNew = true;
					}
					else
					{
						createNew = false;
					}
					if (createNew)
					{
						container.CreateContainer();
						if (extended)
						{
							container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
						}
						else
						{
							container.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
							// The simple form holds a single document, so more than one file is
							// refused.
							if (files.Count > 1)
							{
								ga.I(1048578, "ASiC-S can only be used with a single input document");
							}
						}
					}
					else
					{
						self.OpenContainer(container);
						// An opened container in the simple form accepts no further documents at
						// all.
						if (container.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple && files.Count > 0)
						{
							ga.I(1048578, "ASiC-S can only be used with a single input document");
						}
					}
					last = files.Count - 1;
					fileIndex = 0;
					if (fileIndex <= last)
					{
						last++;
						do
						{
							// Empty entries are the in-memory placeholder added by
							// CollectSourceFiles.
							if (!SBStrUtils.__Global.StringIsEmpty(files[fileIndex]))
							{
								container.Add(files[fileIndex]);
							}
							else
							{
								int dataLength = (dataBytes == null) ? 0 : dataBytes.Length;
								if (dataLength > 0 && ((dataName == null) ? 0 : dataName.Length) > 0)
								{
									container.Add(dataBytes, 0, dataLength, dataName);
								}
							}
							fileIndex++;
						}
						while (fileIndex != last);
					}
					// chain is handed to id.T together with the fresh chainStorage, which the
					// AddCAdESSignature and AddXAdESSignature calls below receive.
					id.T(chain, chainStorage, true);
					if (self.signatureType == 1)
					{
						cadesSignature = container.AddCAdESSignature();
						entryIndex = cadesSignature.AddSignatureEntry(signingCertificate.ai_, chainStorage);
						// The digest for the new entry comes from hashAlgorithm (SHA256 by
						// default) through ZR.bh.
						cadesSignature.CMSMessage[entryIndex].DigestAlgorithm = ZR.bh(hashAlgorithm);
						// In extended form, a manifest references each top-level entry except
						// 'mimetype' and 'META-INF' and is tied to the new signature. The simple
						// form adds no manifest.
						if (extended)
						{
							manifest = container.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
							last = container.Directory.EntriesCount - 1;
							dirIndex = 0;
							if (dirIndex <= last)
							{
								last++;
								do
								{
									entry = container.Directory[dirIndex];
									if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
									{
										manifest.AddReference(entry);
									}
									dirIndex++;
								}
								while (dirIndex != last);
							}
							manifest.Signature = cadesSignature;
						}
					}
					else if (self.signatureType == 2)
					{
						xadesSignature = container.AddXAdESSignature(signingCertificate.ai_, chainStorage);
						xadesEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
						// The signature method is derived from the certificate together with the
						// configured hash.
						xadesEntry.SignatureMethod = eL.j(self.signingCertificate.ai_, ZR.bh(hashAlgorithm), false);
						if (extended)
						{
							manifest = container.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							last = container.Directory.EntriesCount - 1;
							dirIndex = 0;
							if (dirIndex <= last)
							{
								last++;
								do
								{
									entry = container.Directory[dirIndex];
									if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
									{
										manifest.AddReference(entry);
										// For XAdES the same entries are also referenced directly
										// by the signature entry, not only by the manifest.
										xadesEntry.AddReference(entry);
									}
									dirIndex++;
								}
								while (dirIndex != last);
							}
							manifest.Signature = xadesSignature;
						}
					}
					else if (self.signatureType == 3 && !SBStrUtils.__Global.StringIsEmpty(self.helper.lj()))
					{
						// helper.ll() is called before lW(), the same order used wherever a TSP
						// client is fetched in this class.
						self.helper.ll();
						timestamp = container.AddTimestamp(self.helper.lW());
						if (extended)
						{
							manifest = container.AddManifest();
							last = container.Directory.EntriesCount - 1;
							dirIndex = 0;
							if (dirIndex <= last)
							{
								last++;
								do
								{
									entry = container.Directory[dirIndex];
									if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))
									{
										manifest.AddReference(entry);
									}
									dirIndex++;
								}
								while (dirIndex != last);
							}
							manifest.Signature = timestamp;
						}
					}
					self.P(0, "ASiCSigner.BeforeSign.ASiCContainer", container);
					self.SaveContainer(container);
					container.Close();
				}
				catch (gY)
				{
					throw;
				}
				catch (System.Exception e)
				{
					Cj.bF(e);
				}
				finally
				{
					object temp = chainStorage;
					ga.L(ref temp);
					chainStorage = (SBCustomCertStorage.TElMemoryCertStorage)temp;
					// helper.SH() runs on every exit, success or failure, as in Timestamp, Upgrade
					// and SignAsyncEnd.
					this.helper.SH();
					temp = container;
					ga.L(ref temp);
					container = (SBASiCContainer.TElASiCContainer)temp;
				}
			}
			finally
			{
				object temp = files;
				ga.L(ref temp);
				files = (SBStringList.TElStringList)temp;
			}
		}

		/// <summary>
		/// StoreCertificate, StoreCRL, StoreOCSPResponse and ValidateTLSCertificate are wired into
		/// helper by the constructor. They only forward to the owner's matching Fire* event and do
		/// nothing without an owner.
		/// </summary>
		protected void StoreCertificate(byte[] data, string[] parameters)
		{
			if (owner != null)
			{
				this.owner.FireStoreCertificate(data, parameters);
			}
		}

		protected void StoreCRL(byte[] data, string[] parameters)
		{
			if (owner != null)
			{
				this.owner.FireStoreCRL(data, parameters);
			}
		}

		protected void StoreOCSPResponse(byte[] data, string[] parameters)
		{
			if (owner != null)
			{
				this.owner.FireStoreOCSPResponse(data, parameters);
			}
		}

		protected void ValidateTLSCertificate(string serverHost, string serverIP, bool[] accept)
		{
			if (owner != null)
			{
				this.owner.FireTLSCertValidate(serverHost, serverIP, accept);
			}
		}

		/// <summary>
		/// Obtains an XML signature value through the owner's FireExternalSign event. It builds a
		/// semicolon-separated parameter string, encodes the hash with ga.y, optionally wraps it
		/// with ZR.p, reads the reply from the one-element signedData array, and decodes it.
		/// Example: external hash calculation with an RSA-PSS method gives
		/// 'InputIsHash=0;Scheme=PSS' followed by ZR.bk's text for the key certificate. Any
		/// exception yields the same ga.I() value as a missing owner.
		/// </summary>
		protected byte[] ExternalSignXml(SBXMLSig.TElXMLSigner signer, byte[] hash)
		{
			if (owner == null)
			{
				return ga.I();
			}
			try
			{
				string parameters = "";
				string hashAlgorithmName = "";
				// With a null signer (XmlRemoteSign got another sender type), both the parameters
				// and the hash algorithm name stay empty.
				if (signer != null)
				{
					hashAlgorithmName = hashAlgorithm;
					if (signer.RemoteSigningParams.ExternalHashCalculation)
					{
						parameters = "InputIsHash=0";
					}
					else
					{
						parameters = "InputIsHash=1";
					}
					if (signer.RemoteSigningParams.SignatureType == 0)
					{
						if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(signer.SignatureMethod))
						{
							parameters = parameters + ";Scheme=PSS";
							SBX509.TElX509Certificate certificate = null;
							if ((signer.KeyData) is SBXMLSec.TElXMLKeyInfoX509Data)
							{
								SBXMLSec.TElXMLKeyInfoX509Data keyData = (signer.KeyData) as SBXMLSec.TElXMLKeyInfoX509Data;
								int certIndex;
								// A zero or negative CertificateIndex falls back to 0. An index
								// past the end of the storage leaves certificate null, and ZR.bk
								// still receives it.
								if (signer.RemoteSigningParams.CertificateIndex > 0)
								{
									certIndex = signer.RemoteSigningParams.CertificateIndex;
								}
								else
								{
									certIndex = 0;
								}
								if (certIndex >= 0 && keyData.CertStorage != null && keyData.CertStorage.Count > certIndex)
								{
									certificate = keyData.CertStorage[certIndex];
								}
							}
							parameters = parameters + ZR.bk(certificate);
						}
						else
						{
							parameters = parameters + ";Scheme=PKCS1";
						}
					}
				}
				string data;
				// When uf() is 3, a ZR.p wrap is applied before the event and a ZR.E step after
				// it; any other value passes the encoded hash and the reply straight through.
				if (this.externalCrypto.uf() == 3)
				{
					data = ZR.p(this.externalCrypto, "", hashAlgorithmName, parameters, ga.y(hash, 0, (hash == null) ? 0 : hash.Length));
				}
				else
				{
					data = ga.y(hash, 0, (hash == null) ? 0 : hash.Length);
				}
				// A one-element array lets the handler return its reply through FireExternalSign.
				string[] signedData = ga.Of("");
				owner.FireExternalSign("", hashAlgorithmName, parameters, data, signedData);
				if (this.externalCrypto.uf() == 3)
				{
					return ga.Ov(ZR.E(this.externalCrypto, ga.Ob(signedData)));
				}
				else
				{
					return ga.Ov(ga.Ob(signedData));
				}
			}
			catch (System.Exception)
			{
				return ga.I();
			}
		}

		/// <summary>
		/// CMS counterpart of ExternalSignXml, with the same parameter string, wrapping and failure
		/// value. The differences are that PSS is read from the processor's signature and that
		/// ZR.bk always receives signingCertificate.ai_.
		/// </summary>
		protected byte[] ExternalSignCms(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
		{
			if (owner == null)
			{
				return ga.I();
			}
			try
			{
				string parameters = "";
				string hashAlgorithmName = "";
				if (processor != null)
				{
					hashAlgorithmName = hashAlgorithm;
					if (processor.RemoteSigningParams.ExternalHashCalculation)
					{
						parameters = "InputIsHash=0";
					}
					else
					{
						parameters = "InputIsHash=1";
					}
					if (processor.Signature.UsePSS)
					{
						parameters = parameters + ";Scheme=PSS";
						parameters = parameters + ZR.bk(this.signingCertificate.ai_);
					}
					else
					{
						parameters = parameters + ";Scheme=PKCS1";
					}
				}
				string data;
				if (this.externalCrypto.uf() == 3)
				{
					data = ZR.p(this.externalCrypto, "", hashAlgorithmName, parameters, ga.y(hash, 0, (hash == null) ? 0 : hash.Length));
				}
				else
				{
					data = ga.y(hash, 0, (hash == null) ? 0 : hash.Length);
				}
				string[] signedData = ga.Of("");
				this.owner.FireExternalSign("", hashAlgorithmName, parameters, data, signedData);
				if (this.externalCrypto.uf() == 3)
				{
					return ga.Ov(ZR.E(this.externalCrypto, ga.Ob(signedData)));
				}
				else
				{
					return ga.Ov(ga.Ob(signedData));
				}
			}
			catch (System.Exception)
			{
				return ga.I();
			}
		}

		/// <summary>
		/// Runs when the container prepares an XAdES signature. In external mode only uW() 0 is
		/// allowed, mapped to PKCS#1, and signing is routed through XmlRemoteSign. helper then
		/// configures the XAdES signer from level (converted by THN.E), the signing certificate,
		/// the chain and hashAlgorithm.
		/// </summary>
		protected void PrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			TqB self = this;
			if (externalMode)
			{
				if (self.Vd().uW() == 0)
				{
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					ga.I(1048578, "Unsupported async sign method");
				}
				signer.RemoteSigningParams.ExternalHashCalculation = this.externalCrypto.uq();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.XmlRemoteSign);
			}
			self.P(0, "CASiCSigner.BeforeSign.XMLSigner", signer);
			this.helper.m();
			this.helper.IR(THN.E(level));
			this.helper.IH(3);
			this.helper.n(signingCertificate, chain);
			this.helper.P();
			this.helper.P(xadesSigner, hashAlgorithm);
			self.P(0, "CASiCSigner.BeforeSign.XAdESSigner", xadesSigner);
		}

		/// <summary>
		/// Attached only for SignAsyncBegin. Instead of signing, it builds a request and stores the
		/// resulting state in asyncState for SignAsyncBegin to serialize. Only uW() 0 (PKCS#1) is
		/// accepted. The request is authenticated with a PSK handler whose key ID and secret come
		/// from externalCrypto. It asks for the certificate chain and carries the 'neocps'
		/// parameter only when externalCrypto.M is non-empty.
		/// </summary>
		protected void ExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement element)
		{
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
			try
			{
				SBDC.TSBDCAsyncSignMethod signMethod;
				if (this.externalCrypto.uW() == 0)
				{
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}
				else
				{
					ga.I(1048578, "Unsupported async sign method");
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}
				string policy = this.externalCrypto.M;
				int policyLength;
				if (policy != null)
				{
					policyLength = policy.Length;
				}
				else
				{
					policyLength = 0;
				}
				if (policyLength > 0)
				{
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.externalCrypto.M), 0);
				}
				handler.KeyID = this.externalCrypto.uY();
				handler.KeySecret = this.externalCrypto.uL();
				parameters.AsyncSignMethod = signMethod;
				parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = handler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				parameters.SecurityParameters.HashAlgorithm = this.externalCrypto.T;
				parameters.PublicKeyAlgorithm = this.externalCrypto.D;
				signer.SignatureType = 4;
				SBXMLCore.TElXMLDOMNode node = element;
				this.asyncState = signer.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
			}
			finally
			{
				object temp = parameters;
				ga.L(ref temp);
				parameters = (SBDCSec.TElDCParameters)temp;
				temp = handler;
				ga.L(ref temp);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
			}
		}

		/// <summary>
		/// Creates the CAdES signature when the container asks for it. It wraps the CMS signature
		/// in a processor and configures it, with remote signing when externalMode is set. It sets
		/// the signing time from helper.lo() and fetches a TSP client only when a server is
		/// configured. contentType and the policy identifier become OID bytes, or empty arrays when
		/// unset. It then either starts an async signature or creates one synchronously according
		/// to level.
		/// </summary>
		protected void ExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage)
		{
			TqB self = this;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
			SBDCSec.TElDCParameters parameters = null;
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				self.ConfigureProcessor(processor, this.externalMode);
				signature.SigningTime = ga.y(this.helper.lo());
				SBHTTPTSPClient.TElHTTPTSPClient tspClient;
				if (!ga.f(this.helper.lj()))
				{
					this.helper.ll();
					tspClient = this.helper.lW();
				}
				else
				{
					tspClient = null;
				}
				self.P(0, "CASiCSigner.BeforeSign.SignatureProcessor", processor);
				self.P(0, "CASiCSigner.BeforeSign.CMSSignature", signature);
				byte[] contentTypeOid;
				if (SBStrUtils.__Global.StringIsEmpty(this.contentType))
				{
					contentTypeOid = SBUtils.__Global.EmptyArray();
				}
				else
				{
					contentTypeOid = SBStrUtils.__Global.StrToOID(this.contentType);
				}
				byte[] policyOid;
				if (SBStrUtils.__Global.StringIsEmpty(this.helper.lM()))
				{
					policyOid = SBUtils.__Global.EmptyArray();
				}
				else
				{
					policyOid = SBStrUtils.__Global.StrToOID(this.helper.lM());
				}
				// Async mode supports only levels 1, 2, 9, 13 and 14 and maps uW() 1 to PKCS#7 and
				// 0 to PKCS#1. The DC parameters are built as in ExternalXAdESSign.
				if (this.asyncMode)
				{
					SBDC.TSBDCAsyncSignMethod signMethod;
					if (this.externalCrypto.uW() == 1)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					}
					else if (this.externalCrypto.uW() == 0)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						ga.I(1048578, "Unsupported async sign method");
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					parameters = new SBDCSec.TElDCParameters();
					string policy = this.externalCrypto.M;
					int policyLength;
					if (policy != null)
					{
						policyLength = policy.Length;
					}
					else
					{
						policyLength = 0;
					}
					if (policyLength > 0)
					{
						parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(this.externalCrypto.M), 0);
					}
					handler.KeyID = this.externalCrypto.uY();
					handler.KeySecret = this.externalCrypto.uL();
					parameters.AsyncSignMethod = signMethod;
					parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					parameters.SecurityParameters.SignatureHandler = handler;
					parameters.SecurityParameters.UseAuthenticatedRequests = true;
					parameters.SecurityParameters.HashAlgorithm = this.externalCrypto.T;
					parameters.PublicKeyAlgorithm = this.externalCrypto.D;
					// hd_ reads the same level field that the synchronous switch below uses.
					switch (self.hd_)
					{
						case 1:
							this.asyncState = processor.CreateBESAsync(certificate, certStorage, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
							break;
						case 2:
							this.asyncState = processor.CreateEPESAsync(certificate, certStorage, policyOid, ZR.bh(this.helper.ld()), this.helper.lB(), this.helper.lu(), this.helper.lZ(), this.helper.lq(), this.helper.lg(), contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
							break;
						case 9:
							this.asyncState = processor.CreateBaselineBAsync(certificate, certStorage, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
							break;
						case 13:
							this.asyncState = processor.CreateExtendedBESAsync(certificate, certStorage, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
							break;
						case 14:
							this.asyncState = processor.CreateExtendedEPESAsync(certificate, certStorage, policyOid, ZR.bh(this.helper.ld()), this.helper.lB(), this.helper.lu(), this.helper.lZ(), this.helper.lq(), this.helper.lg(), contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(this.externalCrypto.uD()));
							break;
						default:
							ga.I(28311567, "Unsupported signature level");
							break;
					}
				}
				else
				{
					// Levels 3 and above that take tspClient receive null when no timestamp server
					// is set. Level 12 passes no certStorage, and level 21 passes no content type.
					// Levels 0 and 22 reach the default case.
					switch (this.level)
					{
						case 1:
							processor.CreateBES(certificate, certStorage, contentTypeOid);
							break;
						case 2:
							processor.CreateEPES(certificate, certStorage, contentTypeOid, policyOid, ZR.bh(this.helper.ld()), this.helper.lB(), this.helper.lu(), this.helper.lZ(), this.helper.lq(), this.helper.lg());
							break;
						case 3:
							processor.CreateT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case 4:
							processor.CreateC(certificate, certStorage, contentTypeOid, tspClient, true);
							break;
						case 5:
							processor.CreateXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 6:
							processor.CreateXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 7:
							processor.CreateXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 8:
							processor.CreateXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 9:
							processor.CreateBaselineB(certificate, certStorage, contentTypeOid);
							break;
						case 10:
							processor.CreateBaselineT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case 11:
							processor.CreateBaselineLT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case 12:
							processor.CreateBaselineLTA(certificate, tspClient, tspClient);
							break;
						case 13:
							processor.CreateExtendedBES(certificate, certStorage, contentTypeOid);
							break;
						case 14:
							processor.CreateExtendedEPES(certificate, certStorage, contentTypeOid, policyOid, ZR.bh(this.helper.ld()), this.helper.lB(), this.helper.lu(), this.helper.lZ(), this.helper.lq(), this.helper.lg());
							break;
						case 15:
							processor.CreateExtendedT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case 16:
							processor.CreateExtendedC(certificate, certStorage, contentTypeOid, tspClient, true);
							break;
						case 17:
							processor.CreateExtendedXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 18:
							processor.CreateExtendedXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 19:
							processor.CreateExtendedXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 20:
							processor.CreateExtendedXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case 21:
							processor.CreateExtendedA(certificate, certStorage, tspClient, tspClient);
							break;
						default:
							ga.I(16777217, "Unsupported level");
							break;
					}
				}
			}
			finally
			{
				object temp = processor;
				ga.L(ref temp);
				processor = (SBCAdES.TElCAdESSignatureProcessor)temp;
				temp = parameters;
				ga.L(ref temp);
				parameters = (SBDCSec.TElDCParameters)temp;
				temp = handler;
				ga.L(ref temp);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)temp;
			}
		}

		/// <summary>
		/// Registers the validator with helper and with the object returned by its g() before
		/// validation runs.
		/// </summary>
		protected void CertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			this.helper.a(validator);
			((ii)this.helper).g().V(validator);
		}

		/// <summary>
		/// The new log is the previous AJ() value (also read through qn()) with this validator's
		/// text appended. Validity and reason are recorded after conversion by ZR.P and ZR.a.
		/// </summary>
		protected void CertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			this.helper.hw(this.helper.AJ() + validator.InternalLogger.Log.Text);
			this.helper.hq(ZR.P(validity));
			this.helper.hG(ZR.a(reason));
			((ii)this.helper).g().E(validator);
		}

		/// <summary>
		/// Event adapter: passes the sender on only when it is a TElXMLSigner, otherwise null, and
		/// returns ExternalSignXml's bytes as signedHash.
		/// </summary>
		protected void XmlRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			TqB self = this;
			SBXMLSig.TElXMLSigner signer;
			if (sender is SBXMLSig.TElXMLSigner)
			{
				signer = sender as SBXMLSig.TElXMLSigner;
			}
			else
			{
				signer = null;
			}
			signedHash = self.ExternalSignXml(signer, hash);
		}

		/// <summary>
		/// Same adapter pattern for the CAdES processor, ending in ExternalSignCms.
		/// </summary>
		protected void CmsRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			TqB self = this;
			SBCAdES.TElCAdESSignatureProcessor processor;
			if (sender is SBCAdES.TElCAdESSignatureProcessor)
			{
				processor = sender as SBCAdES.TElCAdESSignatureProcessor;
			}
			else
			{
				processor = null;
			}
			signedHash = self.ExternalSignCms(processor, hash);
		}

		/// <summary>
		/// Joins sourceFiles with ';'. For example, ['a.xml', 'b.xml'] gives 'a.xml;b.xml', and an
		/// empty list gives ''.
		/// </summary>
		public string m()
		{
			string o;
			if (sourceFiles.Count > 0)
			{
				o = sourceFiles[0];
				int last = sourceFiles.Count - 1;
				int index = 1;
				if (index <= last)
				{
					last++;
					do
					{
						o = o + ";" + sourceFiles[index];
						index++;
					}
					while (index != last);
				}
			}
			else
			{
				o = "";
			}
			return o;
		}

		/// <summary>
		/// Replaces the whole list. Commas become semicolons before splitting, so
		/// 'a.xml,b.xml;c.xml' yields three entries, and a name containing a comma cannot be stored
		/// whole.
		/// </summary>
		public void u(string o)
		{
			sourceFiles.Clear();
			string normalized;
			normalized = SBStrUtils.__Global.StringReplace(o, ",", ";");
			string[] parts;
			parts = SBStrUtils.__Global.StringSplit(normalized, ';', true);
			int count;
			if (parts != null)
			{
				count = parts.Length;
			}
			else
			{
				count = 0;
			}
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					sourceFiles.Add(parts[index]);
					index++;
				}
				while (index != last);
			}
		}

		public string V()
		{
			return inputFile;
		}

		public void L(string o)
		{
			inputFile = o;
		}

		public System.IO.Stream g()
		{
			return inputStream;
		}

		public void d(System.IO.Stream o)
		{
			inputStream = o;
		}

		public byte[] j()
		{
			return inputBytes;
		}

		public void w(byte[] o)
		{
			inputBytes = ga.OQ(o);
		}

		public string t()
		{
			return outputFile;
		}

		public void k(string o)
		{
			outputFile = o;
		}

		public System.IO.Stream r()
		{
			return outputStream;
		}

		public void b(System.IO.Stream o)
		{
			outputStream = o;
		}

		public byte[] c()
		{
			return outputBytes;
		}

		public byte[] h()
		{
			return dataBytes;
		}

		public void c(byte[] o)
		{
			dataBytes = ga.OQ(o);
		}

		public string y()
		{
			return dataName;
		}

		public void t(string o)
		{
			dataName = o;
		}

		public string n()
		{
			return extraInfo;
		}

		public void g(string o)
		{
			extraInfo = o;
		}

		public int k()
		{
			return level;
		}

		/// <summary>
		/// Only 0 to 22 are accepted here. Combinations that SignContainer or ExternalCAdESSign do
		/// not support are rejected later, not here.
		/// </summary>
		public void X([gu("ASiCLevel")] int o)
		{
			if (o >= 0 && o <= 22)
			{
				level = o;
				return;
			}
			ga.I(16777217, "Unsupported level");
		}

		public bool P()
		{
			return extended;
		}

		public void I(bool o)
		{
			extended = o;
		}

		public int X()
		{
			return signatureType;
		}

		public void m([gu("ASiCSignatureType")] int o)
		{
			if (o != 1 && o != 2 && o != 3)
			{
				ga.I(16777219, "Unsupported signature type");
			}
			signatureType = o;
		}

		public string I()
		{
			return hashAlgorithm;
		}

		public void f(string o)
		{
			hashAlgorithm = o;
		}

		public dM f()
		{
			return signingCertificate;
		}

		/// <summary>
		/// The previous certificate is passed to ga.L first. A non-null argument is then cloned
		/// into the ai_ of a new dM, instead of the caller's object being kept.
		/// </summary>
		public void Z(dM o)
		{
			object temp = signingCertificate;
			ga.L(ref temp);
			signingCertificate = (dM)temp;
			if ((o != null))
			{
				signingCertificate = new dM();
				o.ai_.Clone(signingCertificate.ai_, true);
			}
		}

		public iF qd()
		{
			return chainRef;
		}

		/// <summary>
		/// Nothing happens when o is already chainRef. Otherwise a non-null o is passed to chain.CR
		/// and chainRef points at chain, while null clears chain and sets chainRef to null.
		/// </summary>
		public void SV(iF o)
		{
			if ((object)o != (object)chainRef)
			{
				if ((o) != null)
				{
					chain.CR(o);
					chainRef = chain;
				}
				else
				{
					chain.Clear();
					chainRef = null;
				}
			}
		}

		public MZ qq()
		{
			return externalCrypto;
		}

		public int qm()
		{
			return signatureIndex;
		}

		public void Sh(int o)
		{
			signatureIndex = o;
		}

		/// <summary>
		/// The settings from here on are stored in helper, not in fields of this class.
		/// </summary>
		public string qV()
		{
			return helper.lo();
		}

		public void Sn(string o)
		{
			helper.IL(o);
		}

		public string qg()
		{
			return helper.lj();
		}

		public void Su(string o)
		{
			helper.IA(o);
		}

		public bool ql()
		{
			return helper.AP();
		}

		public void SL(bool o)
		{
			helper.hE(o);
		}

		public bool qe()
		{
			return helper.AK();
		}

		public void Sd(bool o)
		{
			helper.hh(o);
		}

		public int qj()
		{
			return helper.Am();
		}

		public void Sw([gu("RevocationCheckOption")] int o)
		{
			helper.j(o);
		}

		public iF qW()
		{
			return helper.h();
		}

		public void Sk(iF o)
		{
			helper.o(o);
		}

		public iF qS()
		{
			return helper.AA();
		}

		public void Sb(iF o)
		{
			helper.n(o);
		}

		public iF qt()
		{
			return helper.Al();
		}

		public void Sc(iF o)
		{
			helper.I(o);
		}

		public iV qA()
		{
			return helper.Ax();
		}

		public void St(iV o)
		{
			helper.s(o);
		}

		public iq qr()
		{
			return helper.Av();
		}

		public void Sg(iq o)
		{
			helper.b(o);
		}

		public iF qO()
		{
			return ((ie)helper).u();
		}

		public void SX(iF o)
		{
			helper.P(o);
		}

		public iF qc()
		{
			return helper.L();
		}

		public int qh()
		{
			return helper.As();
		}

		public int qy()
		{
			return helper.AF();
		}

		public string qn()
		{
			return helper.AJ();
		}

		public string qk()
		{
			var Result = helper.lf();
			return Result;
		}

		public void SI(string o)
		{
			helper.IC(o);
		}

		public string qB()
		{
			var Result = helper.lM();
			return Result;
		}

		public void Sm(string o)
		{
			helper.Ip(o);
		}

		/// <summary>
		/// Converted from helper.lB()'s bytes with ga.y; Sf reverses the conversion with ga.Ov.
		/// </summary>
		public string qP()
		{
			var Result = helper.lB();
			return ga.y(Result, 0, (Result == null) ? 0 : Result.Length);
		}

		public void Sf(string o)
		{
			helper.IQ(ga.Ov(o));
		}

		public string qU()
		{
			var Result = helper.ld();
			return Result;
		}

		public void SZ(string o)
		{
			helper.Ib(o);
		}

		public string qX()
		{
			var Result = helper.lu();
			return Result;
		}

		public void OA(string o)
		{
			helper.IV(o);
		}

		public string qI()
		{
			var Result = helper.lg();
			return Result;
		}

		public void OS(string o)
		{
			helper.IS(o);
		}

		public string qf()
		{
			var Result = helper.lS();
			return Result;
		}

		public void OO(string o)
		{
			helper.IZ(o);
		}

		public string qz()
		{
			var Result = helper.lZ();
			return Result;
		}

		public void OV(string o)
		{
			helper.xI(o);
		}

		public int md()
		{
			return helper.Ac();
		}

		public void Oh(int o)
		{
			helper.hc(o);
		}

		public bool mq()
		{
			return helper.li();
		}

		public void Oq(bool o)
		{
			helper.In(o);
		}

		public bool mm()
		{
			return helper.Aq();
		}

		public void On(bool o)
		{
			helper.hD(o);
		}

		public BP mV()
		{
			return helper.Ae();
		}

		public Bo mg()
		{
			return helper.AN();
		}

		public BB ml()
		{
			return helper.Ar();
		}

		public string me()
		{
			return contentType;
		}

		public void Ou(string o)
		{
			contentType = o;
		}

		public string mj()
		{
			return extraOptions;
		}

		public void OL(string o)
		{
			extraOptions = o;
		}

		/// <summary>
		/// Defaults are CAdES (type 1), level 1, SHA256, not extended, UTF-8 filenames on, empty
		/// file names and no certificate. helper is created here and given the four forwarding
		/// callbacks, and chainRef starts equal to chain.
		/// </summary>
		public TqB(object o, object q) : base(o, q)
		{
			if ((o) is TqK)
			{
				owner = (TqK)o;
			}
			this.fileSystem = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
			sourceFiles = new SBStringList.TElStringList();
			inputFile = "";
			inputStream = null;
			inputBytes = ga.I();
			outputFile = "";
			outputStream = null;
			outputBytes = ga.I();
			extraOptions = "";
			extraInfo = "";
			extended = false;
			signatureType = 1;
			level = 1;
			signingCertificate = null;
			chain = new iF();
			chainRef = chain;
			hashAlgorithm = "SHA256";
			contentType = "";
			this.helper = new TFg();
			this.helper.xj(new TFK(StoreCertificate));
			this.helper.xy(new TFB(StoreCRL));
			this.helper.xk(new TFC(StoreOCSPResponse));
			this.helper.V(new iL(ValidateTLSCertificate));
			this.externalCrypto = new MZ();
			inputBuffer = new System.IO.MemoryStream();
			signatureIndex = 0;
			asyncState = null;
			asyncMode = false;
			externalMode = false;
			useUtf8Filenames = true;
			asicOptions = 0;
			MM.L().j();
		}

		/// <summary>
		/// Releases the objects this instance created or cloned, then defers to the base. The
		/// caller-supplied streams are not passed to ga.L here.
		/// </summary>
		public override void SU()
		{
			object o = fileSystem;
			ga.L(ref o);
			fileSystem = (SBDiskFSAdapter.TElDiskFileSystemAdapter)o;
			o = sourceFiles;
			ga.L(ref o);
			sourceFiles = (SBStringList.TElStringList)o;
			o = signingCertificate;
			ga.L(ref o);
			signingCertificate = (dM)o;
			o = chain;
			ga.L(ref o);
			chain = (iF)o;
			o = externalCrypto;
			ga.L(ref o);
			externalCrypto = (MZ)o;
			o = helper;
			ga.L(ref o);
			helper = (TFg)o;
			o = inputBuffer;
			ga.L(ref o);
			inputBuffer = (System.IO.MemoryStream)o;
			base.SU();
		}

		/// <summary>
		/// Adds a timestamp of kind o to one existing signature entry and saves the container.
		/// Entries are counted across signatures in container order, and each ASiC timestamp counts
		/// as one. Example: with a two-entry CAdES signature followed by a XAdES signature and
		/// signatureIndex 2, remaining goes 1, 0, -1, so the XAdES entry is timestamped. Landing on
		/// an ASiC timestamp fails, and running out of entries reports 'Failed to load signature
		/// data'.
		/// </summary>
		[CM("Timestamp")]
		public void OJ(int o)
		{
			TqB self = this;
			// A timestamp server is required up front because each kind of timestamp here needs
			// the TSP client.
			if (ga.f(self.mX()))
			{
				ga.I(1048578, "No timestamp server specified");
			}
			SBASiCContainer.TElASiCContainer container = self.CreateContainer();
			try
			{
				self.OpenContainer(container);
				// Without this check, a negative index would select the very first entry, because
				// remaining would already be below zero after one decrement.
				if (signatureIndex < 0)
				{
					ga.r("Failed to load signature data");
				}
				bool done = false;
				try
				{
					int remaining = signatureIndex;
					int lastSignature = container.ASiCSignatureCount - 1;
					int sigIndex = 0;
					if (sigIndex <= lastSignature)
					{
						lastSignature++;
						do
						{
							SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(sigIndex);
							if ((signature) is SBASiCContainer.TElASiCCAdESSignature)
							{
								SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature) as SBASiCContainer.TElASiCCAdESSignature;
								int lastEntry = cadesSignature.SignatureEntryCount - 1;
								int entryIndex = 0;
								if (entryIndex <= lastEntry)
								{
									lastEntry++;
									do
									{
										remaining--;
										if (remaining < 0)
										{
											SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
											this.helper.ll();
											SBHTTPTSPClient.TElHTTPTSPClient tspClient = this.helper.lW();
											int result = 0;
											// Kinds 3 and 5 add signature and content timestamps.
											// Kinds 4 and 6 to 9 add validation timestamps of the
											// listed types, and any other kind goes to ga.I.
											switch (o)
											{
												case 3:
													result = cmsSignature.AddTimestamp(tspClient);
													break;
												case 5:
													result = cmsSignature.AddContentTimestamp(tspClient);
													break;
												case 4:
													result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
													break;
												case 6:
													result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
													break;
												case 7:
													result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
													break;
												case 8:
													result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
													break;
												case 9:
													result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
													break;
												default:
													ga.I(1048578, "Invalid timestamp type");
													break;
											}
											// A nonzero result is reported together with the code
											// formatted by ga.DD.
											if (result != 0)
											{
												ga.w(28311555, "Timestamping failed: 0x{0}", new object[] { ga.DD(result, 5) });
											}
											// UpdateSignature writes the changed CMS back into the
											// container's entry before saving.
											cadesSignature.UpdateSignature();
											done = true;
											// This break leaves only the entry loop; done stops
											// the outer loop below.
											break;
										}
										entryIndex++;
									}
									while (entryIndex != lastEntry);
								}
							}
							else if (((signature) is SBASiCContainer.TElASiCXAdESSignature))
							{
								SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature) as SBASiCContainer.TElASiCXAdESSignature;
								int lastEntry = xadesSignature.SignatureEntryCount - 1;
								int entryIndex = 0;
								if (entryIndex <= lastEntry)
								{
									lastEntry++;
									do
									{
										remaining--;
										if (remaining < 0)
										{
											// XAdES timestamping is delegated to a TFY object
											// bound to the signature's XAdES processor; helper.V
											// and helper.Z are called around the work.
											TFY xadesHelper = new TFY();
											try
											{
												xadesHelper.V(new iL(this.ValidateTLSCertificate));
												this.helper.V(xadesHelper);
												xadesHelper.up((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
												if (!(xadesHelper.qB()))
												{
													ga.I(1048579, "The signature is not a XAdES signature");
												}
												xadesHelper.I(o, self.mX());
												this.helper.Z(xadesHelper);
											}
											finally
											{
												object temp = xadesHelper;
												ga.L(ref temp);
												xadesHelper = (TFY)temp;
											}
											xadesSignature.UpdateSignature();
											done = true;
											break;
										}
										entryIndex++;
									}
									while (entryIndex != lastEntry);
								}
							}
							else if (signature is SBASiCContainer.TElASiCTimestamp)
							{
								remaining--;
								if (remaining < 0)
								{
									ga.r("Timestamping failed");
								}
							}
							if (done)
							{
								break;
							}
							sigIndex++;
						}
						while (sigIndex != lastSignature);
					}
				}
				catch (gY)
				{
					throw;
				}
				catch (System.Exception e)
				{
					Cj.s(e, "Timestamping failed");
				}
				if (!done)
				{
					ga.r("Failed to load signature data");
				}
				self.SaveContainer(container);
				container.Close();
			}
			finally
			{
				this.helper.SH();
				object temp = container;
				ga.L(ref temp);
				container = (SBASiCContainer.TElASiCContainer)temp;
			}
		}

		[CM("Sign")]
		public void mW()
		{
			TqB self = this;
			self.SignContainer(false, false);
		}

		[CM("SignExternal")]
		public void mS()
		{
			TqB self = this;
			self.SignContainer(true, false);
		}

		/// <summary>
		/// First half of asynchronous signing. It runs SignContainer in async mode, which saves the
		/// container with the pending signature and fills asyncState, then returns that state as DC
		/// XML text. asyncState is released on every exit. SignAsyncEnd completes the last
		/// signature of the container its input settings load, so it expects the container saved
		/// here.
		/// </summary>
		[CM("SignAsyncBegin")]
		public string mt()
		{
			TqB self = this;
			object temp;
			try
			{
				self.SignContainer(false, true);
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try
				{
					this.asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				}
				finally
				{
					temp = stream;
					ga.L(ref temp);
					stream = (System.IO.MemoryStream)temp;
				}
			}
			finally
			{
				temp = this.asyncState;
				ga.L(ref temp);
				this.asyncState = (SBDC.TElDCAsyncState)temp;
			}
		}

		/// <summary>
		/// Second half of asynchronous signing. It reopens the container, parses the reply o as
		/// UTF-8 DC XML into an async state, and completes the last entry of the last signature.
		/// For XAdES a separate signer is built, with key data only if the state yields a signing
		/// certificate. Parse failures go to Cj.s with a load message, and completion failures with
		/// a sign message.
		/// </summary>
		[CM("SignAsyncEnd")]
		public void Op(string o)
		{
			TqB self = this;
			SBASiCContainer.TElASiCContainer container = self.CreateContainer();
			SBDC.TElDCAsyncState state = new SBDC.TElDCAsyncState();
			try
			{
				self.OpenContainer(container);
				// A container with no signatures has no pending signature to complete.
				if (container.ASiCSignatureCount <= 0)
				{
					ga.r("No signature found to complete the asynchronous signing");
				}
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try
				{
					byte[] data = SBStrUtils.__Global.StrToUTF8(o);
					SBStreams.__Global.StreamWrite(stream, data);
					SBStreams.__Global.SetStreamPosition(stream, 0);
					state.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				catch (System.Exception e)
				{
					Cj.s(e, "Failed to load the asynchronous reply");
				}
				finally
				{
					object temp = stream;
					ga.L(ref temp);
					stream = (System.IO.MemoryStream)temp;
				}
				try
				{
					// Only the last signature, and within it the last entry, is completed,
					// matching where SignContainer appended the pending one.
					SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
					if ((signature) is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature) as SBASiCContainer.TElASiCCAdESSignature;
						SBCMS.TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
						self.P(0, "ASiCSigner.BeforeCompleteSign.CMSSignature", cmsSignature);
						cmsSignature.CompleteAsyncSign(state);
						self.P(0, "ASiCSigner.AfterCompleteSign.CMSSignature", cmsSignature);
						cadesSignature.UpdateSignature();
					}
					else if (((signature) is SBASiCContainer.TElASiCXAdESSignature))
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature) as SBASiCContainer.TElASiCXAdESSignature;
						SBX509.TElX509Certificate certificate = null;
						SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
						SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner(null);
						try
						{
							certificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
							if (certificate != null)
							{
								keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
								keyData.IncludeKeyValue = false;
								keyData.Certificate = certificate;
								signer.KeyData = keyData;
							}
							self.P(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", signer);
							signer.CompleteAsyncSign(xadesSignature.XMLDocument, state);
						}
						finally
						{
							object temp = signer;
							ga.L(ref temp);
							signer = (SBXMLSig.TElXMLSigner)temp;
							temp = keyData;
							ga.L(ref temp);
							keyData = (SBXMLSec.TElXMLKeyInfoX509Data)temp;
							temp = certificate;
							ga.L(ref temp);
							certificate = (SBX509.TElX509Certificate)temp;
						}
						xadesSignature.UpdateSignature();
					}
					else
					{
						ga.r("No signature found to complete the asynchronous signing");
					}
				}
				catch (gY)
				{
					throw;
				}
				catch (System.Exception e)
				{
					Cj.s(e, "Failed to sign data");
				}
				self.SaveContainer(container);
				container.Close();
			}
			finally
			{
				this.helper.SH();
				object temp = state;
				ga.L(ref temp);
				state = (SBDC.TElDCAsyncState)temp;
				temp = container;
				ga.L(ref temp);
				container = (SBASiCContainer.TElASiCContainer)temp;
			}
		}

		/// <summary>
		/// Reads an async state from o and returns the additional data it carries as a UTF-8
		/// string; no container is opened or saved.
		/// </summary>
		[CM("ExtractAsyncData")]
		public string OY(string o)
		{
			TqB self = this;
			SBDC.TElDCAsyncState state = new SBDC.TElDCAsyncState();
			try
			{
				System.IO.MemoryStream stream = new System.IO.MemoryStream();
				try
				{
					byte[] data = SBStrUtils.__Global.StrToUTF8(o);
					int dataLength;
					if (data != null)
					{
						dataLength = data.Length;
					}
					else
					{
						dataLength = 0;
					}
					stream.Write(data, 0, dataLength);
					stream.Position = 0;
					state.LoadFromStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				finally
				{
					object temp = stream;
					ga.L(ref temp);
					stream = (System.IO.MemoryStream)temp;
				}
				self.P(0, "ASiCSigner.BeforeExtractAsyncData.AsyncState", state);
				byte[] additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(additionalData);
			}
			finally
			{
				object temp = state;
				ga.L(ref temp);
				state = (SBDC.TElDCAsyncState)temp;
			}
		}

		/// <summary>
		/// Upgrades one existing signature entry to level o, chosen by signatureIndex exactly as in
		/// Timestamp, including the negative-index check. CAdES entries get a non-remote processor
		/// and support levels 3 to 8, 12 and 21, with a null TSP client when no server is set.
		/// XAdES entries go through a TFY object. Landing on an ASiC timestamp fails.
		/// </summary>
		[CM("Upgrade")]
		public void Od(int o)
		{
			TqB self = this;
			SBASiCContainer.TElASiCContainer container = self.CreateContainer();
			try
			{
				self.OpenContainer(container);
				if (signatureIndex < 0)
				{
					ga.r("Failed to load signature data");
				}
				bool done = false;
				try
				{
					int remaining = signatureIndex;
					int lastSignature = container.ASiCSignatureCount - 1;
					int sigIndex = 0;
					if (sigIndex <= lastSignature)
					{
						lastSignature++;
						do
						{
							SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(sigIndex);
							if ((signature) is SBASiCContainer.TElASiCCAdESSignature)
							{
								SBASiCContainer.TElASiCCAdESSignature cadesSignature = (signature) as SBASiCContainer.TElASiCCAdESSignature;
								int lastEntry = cadesSignature.SignatureEntryCount - 1;
								int entryIndex = 0;
								if (entryIndex <= lastEntry)
								{
									lastEntry++;
									do
									{
										remaining--;
										if (remaining < 0)
										{
											SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
											SBHTTPTSPClient.TElHTTPTSPClient tspClient = null;
											if (!ga.f(self.mX()))
											{
												this.helper.ll();
												tspClient = this.helper.lW();
											}
											else
											{
												tspClient = null;
											}
											SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
											try
											{
												self.ConfigureProcessor(processor, false);
												switch (o)
												{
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
													case 21:
														processor.UpgradeToExtendedA(tspClient, tspClient);
														break;
													default:
														ga.I(1048577, "Unsupported signature level");
														break;
												}
											}
											finally
											{
												object temp = processor;
												ga.L(ref temp);
												processor = (SBCAdES.TElCAdESSignatureProcessor)temp;
											}
											cadesSignature.UpdateSignature();
											done = true;
											break;
										}
										entryIndex++;
									}
									while (entryIndex != lastEntry);
								}
							}
							else if (((signature) is SBASiCContainer.TElASiCXAdESSignature))
							{
								SBASiCContainer.TElASiCXAdESSignature xadesSignature = (signature) as SBASiCContainer.TElASiCXAdESSignature;
								int lastEntry = xadesSignature.SignatureEntryCount - 1;
								int entryIndex = 0;
								if (entryIndex <= lastEntry)
								{
									lastEntry++;
									do
									{
										remaining--;
										if (remaining < 0)
										{
											TFY xadesHelper = new TFY();
											try
											{
												xadesHelper.V(new iL(this.ValidateTLSCertificate));
												this.helper.V(xadesHelper);
												xadesHelper.up((SBXMLAdESIntf.TElXAdESVerifier)(object)xadesSignature[entryIndex].XAdESProcessor);
												if (!(xadesHelper.qB()))
												{
													ga.I(1048579, "The signature is not a XAdES signature");
												}
												// The level is converted by THN.E, and helper.EA()
												// is passed alongside the timestamp server.
												xadesHelper.I(THN.E(o), self.mX(), this.helper.EA());
												this.helper.Z(xadesHelper);
											}
											finally
											{
												object temp = xadesHelper;
												ga.L(ref temp);
												xadesHelper = (TFY)temp;
											}
											xadesSignature.UpdateSignature();
											done = true;
											break;
										}
										entryIndex++;
									}
									while (entryIndex != lastEntry);
								}
							}
							else if (signature is SBASiCContainer.TElASiCTimestamp)
							{
								remaining--;
								if (remaining < 0)
								{
									ga.r("Operation failed");
								}
							}
							if (done)
							{
								break;
							}
							sigIndex++;
						}
						while (sigIndex != lastSignature);
					}
				}
				catch (gY)
				{
					throw;
				}
				catch (System.Exception e)
				{
					Cj.s(e, "Timestamping failed");
				}
				if (!done)
				{
					ga.r("Failed to load signature data");
				}
				self.SaveContainer(container);
				container.Close();
			}
			finally
			{
				this.helper.SH();
				object temp = container;
				ga.L(ref temp);
				container = (SBASiCContainer.TElASiCContainer)temp;
			}
		}

		/// <summary>
		/// The protected properties below are thin wrappers over the getter and setter pairs above.
		/// </summary>
		[gN]
		protected string ContentType
		{
			get
			{
				TqB self = this;
				return self.me();
			}
			set
			{
				TqB self = this;
				self.Ou(value);
			}
		}

		[gN]
		protected string PolicyDescription
		{
			get
			{
				TqB self = this;
				return self.qk();
			}
			set
			{
				TqB self = this;
				self.SI(value);
			}
		}

		[gN]
		protected string PolicyUserNotice
		{
			get
			{
				TqB self = this;
				return self.qz();
			}
			set
			{
				TqB self = this;
				self.OV(value);
			}
		}

		[gN]
		protected string PolicyExplicitText
		{
			get
			{
				TqB self = this;
				return self.qf();
			}
			set
			{
				TqB self = this;
				self.OO(value);
			}
		}

		[gN]
		protected string PolicyNoticeOrganization
		{
			get
			{
				TqB self = this;
				return self.qI();
			}
			set
			{
				TqB self = this;
				self.OS(value);
			}
		}

		[gN]
		protected bool PolicyFlag
		{
			get
			{
				TqB self = this;
				return self.mq();
			}
			set
			{
				TqB self = this;
				self.Oq(value);
			}
		}

		[gN]
		protected int GracePeriod
		{
			get
			{
				TqB self = this;
				return self.md();
			}
			set
			{
				TqB self = this;
				self.Oh(value);
			}
		}

		[gN]
		protected bool ForceCompleteChainValidation
		{
			get
			{
				TqB self = this;
				return self.mm();
			}
			set
			{
				TqB self = this;
				self.On(value);
			}
		}

		[gN]
		protected string ExtraOptions
		{
			get
			{
				TqB self = this;
				return self.mj();
			}
			set
			{
				TqB self = this;
				self.OL(value);
			}
		}

		/// <summary>
		/// hd_ goes through k() and X(int), so its setter keeps the 0 to 22 range check.
		/// </summary>
		[gu("ASiCLevel")]
		public int hd_
		{
			get
			{
				TqB self = this;
				return self.k();
			}
			set
			{
				TqB self = this;
				self.X(value);
			}
		}

		/// <summary>
		/// C maps to the signature type with the same check that allows only 1, 2 or 3.
		/// </summary>
		[gu("ASiCSignatureType")]
		public int C
		{
			get
			{
				TqB self = this;
				return self.X();
			}
			set
			{
				TqB self = this;
				self.m(value);
			}
		}

		public string mX()
		{
			TqB self = this;
			return self.qg();
		}

		public bool mI()
		{
			TqB self = this;
			return self.qe();
		}

		public void Of(bool o)
		{
			TqB self = this;
			self.Sd(o);
		}

		/// <summary>
		/// Any nonzero value turns on revocation checking in ConfigureProcessor.
		/// </summary>
		[gu("RevocationCheckOption")]
		public int he_
		{
			get
			{
				TqB self = this;
				return self.qj();
			}
			set
			{
				TqB self = this;
				self.Sw(value);
			}
		}

		/// <summary>
		/// Read-only; taken from helper.As().
		/// </summary>
		[gu("ChainValidity")]
		public int l
		{
			get
			{
				TqB self = this;
				return self.qh();
			}
		}

		public MZ Vd()
		{
			TqB self = this;
			return self.qq();
		}

		public override gq.VR Sl() => TqB.cF.h;

		/// <summary>
		/// Descriptor class: its single static instance h reports TqB as its type and creates
		/// instances through O, passing both arguments to the constructor.
		/// </summary>
		public class cF : Cd.VN
		{
			internal static readonly TqB.cF h;

			public cF()
			{
			}

			public override System.Type SW() => typeof(TqB);

			static cF()
			{
				h = new TqB.cF();
			}

			public override object O(object o, object q) => new TqB(o, q);

			public override void SA() => base.SA();

			public override void Sp() => base.Sp();
		}
	}
}
