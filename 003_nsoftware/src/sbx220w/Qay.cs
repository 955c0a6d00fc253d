/*
 * Signs ASiC containers with a CAdES or XAdES signature or a standalone timestamp, and can later
 * timestamp, upgrade or add validation data to one signature in the container. Source data comes
 * from wildcard-capable paths, a stream or a byte buffer. It is expanded by CollectSourceFiles,
 * added by AddFilesToContainer, and signed or referenced by CreateSignature. Each operation works
 * either on a container the base class prepares and writes back, or on the container opened by
 * l(), which sets flp. SignDocument sets externalSign and asyncSign before CreateSignature runs,
 * and the container event handlers read them. cadesProcessorActive routes validator callbacks, and
 * signedInSession allows only one change to an opened container per session.
 */
namespace sbx220w
{
	/// <summary>
	/// Overrides container creation (Dv), the two validator callbacks (LB, j) and named settings
	/// (km, z). Every public operation picks between an opened-container path and a load-and-save
	/// path by testing flp.
	/// </summary>
	[zO("ASiCSigner", 8193, "")]
	public class Qay : QvD
	{
		#region Fields

		/// <summary>
		/// Paths set as newline-separated text through C(string), J() or sourceFiles.Text; entries
		/// may contain * or ? masks. DP clears the list after adding its files, and Lu frees it.
		/// </summary>
		protected SBStringList.TElStringList sourceFiles;
		/// <summary>
		/// Optional in-memory input. It is added to the container only when dataFileName is
		/// non-empty, and it takes priority over dataBytes when both are set.
		/// </summary>
		protected System.IO.Stream dataStream;
		/// <summary>
		/// Set from a copy made by zE.GT in d(byte[]). Like dataStream, it is ignored unless
		/// dataFileName is non-empty.
		/// </summary>
		protected byte[] dataBytes;
		/// <summary>
		/// Entry name used for dataStream or dataBytes inside the container; while it is empty,
		/// neither of them is added.
		/// </summary>
		protected string dataFileName;
		/// <summary>
		/// Set after one successful operation on an opened container. Later opened-container calls
		/// are refused until Dv builds a new container and clears it.
		/// </summary>
		protected bool signedInSession;
		/// <summary>
		/// True only between SetupSignatureProcessor and ReleaseSignatureProcessor; while it is
		/// true, LB and j send validator events to the CAdES handling instead of the base class.
		/// </summary>
		protected bool cadesProcessorActive;
		/// <summary>
		/// Dotted OID text for the CAdES content type; when it is empty, an empty array is passed
		/// to the Create* calls.
		/// </summary>
		protected string contentType;
		/// <summary>
		/// Hash algorithm name for manifest and XAdES references; when it is empty, the signature's
		/// own hash algorithm (Dy().dxf) is used.
		/// </summary>
		protected string refHashAlgorithm;
		protected string refMimeType;
		/// <summary>
		/// When non-empty, the same ID is written to every XML reference of the XAdES signer.
		/// </summary>
		protected string xmlRefID;
		protected bool generateMetaInfEntry;
		/// <summary>
		/// Stored as an integer; km and z convert it to and from text with QaO.Ie and QaO.Iw.
		/// </summary>
		protected int asicOptions;
		protected bool useArchivalTimestampV3;
		/// <summary>
		/// Receives the state from InitiateAsyncSign or a Create*Async call; i() serializes it and
		/// then frees it.
		/// </summary>
		protected SBDC.TElDCAsyncState asyncState;
		/// <summary>
		/// asyncSign and externalSign are set at the start of each signing call, because the
		/// container event handlers fire later, inside CreateSignature, and read them.
		/// </summary>
		protected bool asyncSign;
		protected bool externalSign;
		/// <summary>
		/// "always" and "auto" both reference every content entry in a new manifest, and "never"
		/// creates none. Any other value creates a manifest only when some content entry is not yet
		/// referenced by an existing manifest.
		/// </summary>
		protected string manifestHandlingMode;

		#endregion

		#region Other Methods

		/// <summary>
		/// Passes the variable to zE.J as an object reference and writes back whatever zE.J leaves
		/// in it, so the caller's typed variable reflects the result.
		/// </summary>
		private static void FreeObject<T>(ref T value) where T : class
		{
			object obj = value;
			zE.J(ref obj);
			value = (T)obj;
		}

		/// <summary>
		/// Builds the container through the base class, then copies the MetaInf and options
		/// settings and attaches the XAdES and CAdES event handlers. Handlers must be attached
		/// here, before any signature is created, or external and async signing would never reach
		/// this class.
		/// </summary>
		protected override SBASiCContainer.TElASiCContainer Dv()
		{
			SBASiCContainer.TElASiCContainer container = base.Dv();
			container.GenerateMetaInfEntry = generateMetaInfEntry;
			container.ASiCOptions = asicOptions;
			container.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(HandlePrepareXAdESSignature);
			container.OnBeforeXAdESSign += new SBASiCContainer.TSBASiCXAdESBeforeSignEvent(HandleBeforeXAdESSign);
			container.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(HandleExternalCAdESSign);
			eab.BT();
			base.V();
			// A new container starts a new session, so dzx is cleared and signedInSession is
			// reset, and operations on an opened document are allowed again.
			dzx.Clear();
			signedInSession = false;
			return container;
		}

		/// <summary>
		/// Ends with the same base.i() call that the finally blocks of the document operations use.
		/// </summary>
		protected override void DT()
		{
			base.i();
		}

		/// <summary>
		/// Copies validation settings onto a CAdES processor and attaches this class's validator,
		/// before-sign and, when remoteSigning is set, remote-sign handlers. Callers must pair it
		/// with ReleaseSignatureProcessor in a finally block so that cadesProcessorActive does not
		/// stay true.
		/// </summary>
		protected void SetupSignatureProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remoteSigning)
		{
			processor.PerformRevocationCheck = base.B != 0;
			processor.ForceCompleteChainValidation = s;
			processor.IgnoreChainValidationErrors = dyn;
			processor.OfflineMode = dym;
			processor.GracePeriod = dyk;
			// Bit 128 in Dy().A forces SigningCertificateV2 on, and otherwise bit 128 in Dy().x
			// forces it off. With neither bit set, the processor keeps its own default; for
			// example, A=0x80 and x=0x80 gives true, because A is tested first.
			if ((Dy().A & 128) == 128)
				processor.ForceSigningCertificateV2 = true;
			else if ((Dy().x & 128) == 128)
				processor.ForceSigningCertificateV2 = false;
			processor.UseArchivalTimestampV3 = useArchivalTimestampV3;
			// Bit 262144 of Dy().A is carried over by adding 262144 to the signature's
			// SigningOptions.
			if ((Dy().A & 262144) == 262144)
				processor.Signature.SigningOptions = processor.Signature.SigningOptions + 262144;
			eab.BT();
			base.V();
			processor.TrustedCertificates = dyc;
			processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(j);
			processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(R);
			processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(HandleCAdESBeforeSign);
			// Remote mode chooses the signature form from iz().R(): 1 selects CMS, 0 selects
			// PKCS#1, and any other value is reported as an unsupported async sign method. Hashes
			// then come back through HandleRemoteSign.
			if (remoteSigning)
			{
				if (iz().R() == 1)
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				else if (iz().R() == 0)
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					zE.R(1048578, "Unsupported async sign method");
				processor.RemoteSigningParams.ExternalHashCalculation = dzy.YO();
				processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);
				processor.RemoteSigningMode = true;
			}
			cadesProcessorActive = true;
		}

		/// <summary>
		/// Clears the flag so that validator events arriving after the processor is gone go back to
		/// the base handlers.
		/// </summary>
		protected void ReleaseSignatureProcessor(SBCAdES.TElCAdESSignatureProcessor processor)
		{
			cadesProcessorActive = false;
		}

		/// <summary>
		/// Returns a new list that the caller must free, holding existing file paths plus one empty
		/// string when stream or byte data should be added. When allowEmpty is false, having no
		/// usable source at all is reported as "No source data files", both before and after
		/// expansion.
		/// </summary>
		protected SBStringList.TElStringList CollectSourceFiles(bool allowEmpty)
		{
			// This early check counts stream and byte data even without a name, so the
			// empty-result check at the end is still needed. For example, bytes with an empty
			// dataFileName pass here but add nothing, and are rejected there.
			if (!allowEmpty && sourceFiles.Count == 0 && (dataBytes == null || dataBytes.Length == 0) && dataStream == null)
				zE.R(1048578, "No source data files");
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			int lastIndex = sourceFiles.Count - 1;
			for (int index = 0; index <= lastIndex; index++)
			{
				string fileName = sourceFiles[index];
				// Blank entries in the source list are skipped silently.
				if (zE.l(fileName))
					continue;
				if (SBStrUtils.__Global.StringIndexOf(fileName, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(fileName, '?') >= 0)
				{
					int separatorPos = SBStrUtils.__Global.StringLastIndexOf(fileName, flm.PathSeparator);
					string directory, mask;
					if (separatorPos >= 0)
					{
						directory = SBStrUtils.__Global.StringSubstring(fileName, 0, separatorPos + 1);
						mask = SBStrUtils.__Global.StringSubstring(fileName, separatorPos + 1);
					}
					else
					{
						directory = "";
						mask = fileName;
					}
					SBCustomFSAdapter.TElVFSEntryInformationList entries = default(SBCustomFSAdapter.TElVFSEntryInformationList);
					try
					{
						// On a non-zero result, the partly filled list is freed before the failure
						// is reported, because the caller never receives it.
						int result = flm.EnumDirectoryEntries(directory, mask, false, out entries);
						if (result != 0)
						{
							FreeObject(ref files);
							zE.R(result, "Failed to enumerate directory");
						}
						int lastEntry = entries.Count - 1;
						// Only entries of type fsetFile are kept, so directories that match the
						// mask are dropped.
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							if (entries[entryIndex].FileType == SBCustomFSAdapter.TSBVFSEntryType.fsetFile)
								files.Add(entries[entryIndex].FullName);
						}
					}
					finally
					{
						// The enumeration list is freed in every case, including after a failed
						// enumeration.
						FreeObject(ref entries);
					}
				}
				else if (System.IO.File.Exists(fileName))
					files.Add(fileName);
				else
				{
					// A plain path must exist, so one missing file stops the whole collection and
					// frees the list.
					FreeObject(ref files);
					zE.R(16777221, "The input file does not exist");
				}
			}
			// The empty string is a placeholder that AddFilesToContainer turns into a stream or
			// byte entry named dataFileName.
			if (((dataBytes != null && dataBytes.Length > 0) || dataStream != null) && !SBStrUtils.__Global.StringIsEmpty(dataFileName))
				files.Add("");
			if (!allowEmpty && files.Count == 0)
			{
				FreeObject(ref files);
				zE.R(1048578, "No source data files");
			}
			return files;
		}

		/// <summary>
		/// Checks the requested type, level, input, output and certificate, collects the sources,
		/// then runs the container setup steps, adds files, signs and writes out the result. The
		/// finally blocks always call base.i() and then i(succeeded), and always free the file
		/// list.
		/// </summary>
		protected void SignDocument(bool external, bool asyncMode)
		{
			externalSign = external;
			asyncSign = asyncMode;
			bool succeeded = false;
			// Judging by the branches in CreateSignature, flj 1 is CAdES, 2 is XAdES and 3 is a
			// timestamp only. Only the timestamp form may have level 0.
			if (Dy().flj == 0)
				zE.R(1048578, "The signature type is not set");
			if (Dy().J == 0 && Dy().flj != 3)
				zE.R(1048578, "The level is not set");
			// Level 22 is refused for CAdES, and levels 9 to 12 are refused for XAdES.
			if ((Dy().flj == 1 && Dy().J == 22) || (Dy().flj == 2 && (Dy().J == 9 || Dy().J == 10 || Dy().J == 11 || Dy().J == 12)))
				zE.R(1048578, "The selected level cannot be used with the signature type");
			if ((external || asyncMode) && Dy().flj == 3)
				zE.R(1048578, "The operation is not supported for this signature type");
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) && dxm != null)
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) && !System.IO.File.Exists(dxl))
				zE.R(16777221, "The input file does not exist");
			if (!SBStrUtils.__Global.StringIsEmpty(dxo) && dxp != null)
				zE.R(1048578, "Either output filename or output stream should be specified, but not both");
			// An existing output file is refused unless it has the same name as the input file,
			// which allows a document to be signed in place.
			if (!SBStrUtils.__Global.StringIsEmpty(dxo) && System.IO.File.Exists(dxo) && !SBStrUtils.__Global.StringEquals(dxl, dxo))
				zE.R(16777222, "The output file with this name already exists");
			// A certificate with a private key is required only for local signing; external and
			// async signing and timestamp-only containers skip this check.
			if (!externalSign && !asyncMode && Dy().flj != 3)
			{
				if (dzu == null || dzu.A == null)
					zE.R(1048578, "Certificate is required");
				if (!dzu.A.PrivateKeyExists)
					zE.R(1048581, "The certificate does not have an associated private key");
			}
			// When an input container is given through dxl, dxm or non-empty dxn, the source list
			// may be empty, because signing existing content is allowed.
			bool hasInput;
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) || dxm != null)
				hasInput = true;
			else
				hasInput = dxn != null && dxn.Length > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					Q(files.Count > 1);
					try
					{
						Y();
						d();
						if (dzt && eaa.get_Count() > 0)
							x();
						b();
						AddFilesToContainer(files);
						// Async mode needs the external XAdES handler, which captures asyncState
						// while CreateSignature runs; it is attached only for this call's
						// container.
						if (asyncMode)
							fll.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(HandleExternalXAdESSign);
						CreateSignature();
						l(0, dxk + ".BeforeSign.ASiCContainer", fll);
						C(fll, false);
						succeeded = true;
					}
					catch (zi)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						Qys.Pm(ex);
					}
				}
				finally
				{
					base.i();
					i(succeeded);
				}
			}
			finally
			{
				FreeObject(ref files);
			}
		}

		/// <summary>
		/// Adds the sources to the already opened container fll and signs it, without the load and
		/// save steps. Only one such change is allowed per session, and async mode is not available
		/// here.
		/// </summary>
		protected void SignOpenedDocument(bool external)
		{
			externalSign = external;
			asyncSign = false;
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			if (Dy().flj == 0)
				zE.R(1048578, "The signature type is not set");
			if (Dy().J == 0 && Dy().flj != 3)
				zE.R(1048578, "The level is not set");
			if ((Dy().flj == 1 && Dy().J == 22) || (Dy().flj == 2 && (Dy().J == 9 || Dy().J == 10 || Dy().J == 11 || Dy().J == 12)))
				zE.R(1048578, "The selected level cannot be used with the signature type");
			if (external && Dy().flj == 3)
				zE.R(1048578, "The operation is not supported for this signature type");
			if (!externalSign && Dy().flj != 3)
			{
				if (dzu == null || dzu.A == null)
					zE.R(1048578, "Certificate is required");
				if (!dzu.A.PrivateKeyExists)
					zE.R(1048581, "The certificate does not have an associated private key");
			}
			bool hasInput;
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) || dxm != null)
				hasInput = true;
			else
				hasInput = dxn != null && dxn.Length > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					AddFilesToContainer(files);
					CreateSignature();
					signedInSession = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				FreeObject(ref files);
			}
		}

		/// <summary>
		/// Non-empty entries are added by path, and each empty placeholder becomes a stream entry
		/// or, when there is no stream, a byte entry. If both a stream and bytes are set, only the
		/// stream is added.
		/// </summary>
		protected void AddFilesToContainer(SBStringList.TElStringList files)
		{
			int lastIndex = files.Count - 1;
			for (int index = 0; index <= lastIndex; index++)
			{
				if (!SBStrUtils.__Global.StringIsEmpty(files[index]))
					fll.Add(files[index]);
				else if (dataStream != null && !SBStrUtils.__Global.StringIsEmpty(dataFileName))
					fll.Add(dataStream, dataFileName);
				else if (dataBytes != null && dataBytes.Length > 0 && !SBStrUtils.__Global.StringIsEmpty(dataFileName))
					fll.Add(dataBytes, 0, dataBytes.Length, dataFileName);
			}
		}

		/// <summary>
		/// Adds one CAdES signature, XAdES signature or timestamp to fll, chosen by Dy().flj. When
		/// flq is set, it may also add a manifest that references the content entries, skipping
		/// "mimetype" and anything under META-INF.
		/// </summary>
		protected void CreateSignature()
		{
			SBASiCContainer.TElASiCManifest manifest = null;
			QOf.R(dzv, dzx, true);
			int hashAlgorithm = QOG.Ys(Dy().dxf);
			int referenceHashAlgorithm;
			// zE.l decides whether refHashAlgorithm was given; if it was not, references use the
			// signature hash.
			if (!zE.l(refHashAlgorithm))
				referenceHashAlgorithm = QOG.Ys(refHashAlgorithm);
			else
				referenceHashAlgorithm = hashAlgorithm;
			SBStringList.TElStringList referencedPaths = new SBStringList.TElStringList();
			try
			{
				// Collects every path already referenced by existing manifests, so that the other
				// manifest modes add only what is still unreferenced.
				int lastManifest = fll.ManifestCount - 1;
				for (int manifestIndex = 0; manifestIndex <= lastManifest; manifestIndex++)
				{
					int lastReference = fll.get_Manifests(manifestIndex).ReferenceCount - 1;
					for (int referenceIndex = 0; referenceIndex <= lastReference; referenceIndex++)
						referencedPaths.Add(fll.get_Manifests(manifestIndex)[referenceIndex].Entry.Path);
				}
				bool createManifest;
				SBArcZip.TElZipArchiveDirectoryEntry entry;
				if (zE.K(manifestHandlingMode, "always") || zE.K(manifestHandlingMode, "auto"))
					createManifest = true;
				else if (zE.K(manifestHandlingMode, "never"))
					createManifest = false;
				else
				{
					createManifest = false;
					int lastEntry = fll.Directory.EntriesCount - 1;
					for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
					{
						entry = fll.Directory[entryIndex];
						if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && referencedPaths.IndexOf(entry.Path) < 0)
						{
							createManifest = true;
							break;
						}
					}
				}
				if (Dy().flj == 1)
				{
					SBASiCContainer.TElASiCCAdESSignature cadesSignature = fll.AddCAdESSignature();
					// The certificate dzu.A is used directly, so this branch assumes the
					// certificate checks in the signing methods have passed, or that external
					// signing supplies the signature later.
					int signatureEntry = cadesSignature.AddSignatureEntry(dzu.A, dzx);
					cadesSignature.CMSMessage[signatureEntry].DigestAlgorithm = hashAlgorithm;
					if (flq && createManifest)
					{
						manifest = fll.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
						manifest.HashAlgorithm = referenceHashAlgorithm;
						int lastEntry = fll.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = fll.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && (zE.K(manifestHandlingMode, "always") || zE.K(manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0))
							{
								ke("AddReference", entry.Path);
								manifest.AddReference(entry, refMimeType);
							}
						}
						manifest.Signature = cadesSignature;
					}
				}
				else if (Dy().flj == 2)
				{
					SBASiCContainer.TElASiCXAdESSignature xadesSignature = fll.AddXAdESSignature(dzu.A, dzx,
						QGH.S(dzu.A, hashAlgorithm, false), referenceHashAlgorithm);
					SBASiCContainer.TElASiCXAdESSignatureEntry signatureEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
					// Unlike CAdES, the XAdES signature entry references every content entry
					// whenever flq is set, even if no manifest is created.
					if (flq)
					{
						if (createManifest)
						{
							manifest = fll.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							manifest.HashAlgorithm = referenceHashAlgorithm;
						}
						int lastEntry = fll.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = fll.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF"))
							{
								if (manifest != null)
								{
									if (zE.K(manifestHandlingMode, "always") || zE.K(manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0)
									{
										ke("AddReference", entry.Path);
										manifest.AddReference(entry, refMimeType);
									}
								}
								signatureEntry.AddReference(entry);
							}
						}
						if (manifest != null)
							manifest.Signature = xadesSignature;
					}
				}
				else if (Dy().flj == 3 && !SBStrUtils.__Global.StringIsEmpty(dzm))
				{
					SBASiCContainer.TElASiCTimestamp timestamp = fll.AddTimestamp(R());
					if (flq && createManifest)
					{
						manifest = fll.AddManifest();
						manifest.HashAlgorithm = referenceHashAlgorithm;
						int lastEntry = fll.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = fll.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && (zE.K(manifestHandlingMode, "always") || zE.K(manifestHandlingMode, "auto") || referencedPaths.IndexOf(entry.Path) < 0))
							{
								ke("AddReference", entry.Path);
								manifest.AddReference(entry, refMimeType);
							}
						}
						manifest.Signature = timestamp;
					}
				}
			}
			finally
			{
				FreeObject(ref referencedPaths);
			}
		}

		/// <summary>
		/// Forwards the timestamp request to the owning Qvz, which the constructor stores in dxj
		/// only when the owner has that type.
		/// </summary>
		protected override void w(string url, string request, string[] response, bool[] handled)
		{
			if (dxj != null)
				(dxj as Qvz).FireTimestampRequest(url, request, response, handled);
		}

		/// <summary>
		/// Passes the signing request to the owner; the signed result comes back through the
		/// signedData array.
		/// </summary>
		protected override void h(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (dxj != null)
				(dxj as Qvz).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}

		/// <summary>
		/// While a CAdES processor is active, validator preparation goes to J and dzd.H instead of
		/// the base class.
		/// </summary>
		protected override void LB(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			if (cadesProcessorActive)
			{
				J(validator);
				dzd.H(validator);
			}
			else
				base.LB(validator, certificate);
		}

		/// <summary>
		/// While a CAdES processor is active, the validator's log text, validity and reason go to
		/// eac.y, and dzd.U is called, instead of the base handler.
		/// </summary>
		protected override void j(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			if (cadesProcessorActive)
			{
				eac.y(validator.InternalLogger.Log.Text, validity, reason);
				dzd.U(validator);
			}
			else
				base.j(validator, certificate, validity, reason);
		}

		/// <summary>
		/// Builds the request for the owner's external signer and returns the decoded reply. Any
		/// exception is caught and returns zE.d() instead of propagating.
		/// </summary>
		protected byte[] SignExternally(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
		{
			try
			{
				string pars = "";
				string hashAlgorithm = "";
				if (processor != null)
				{
					hashAlgorithm = eab.BD();
					// The flag is inverted in the text: when the processor calculates the hash
					// externally, raw data is sent ("InputIsHash=0"); otherwise the input is
					// already a hash. Example: a PKCS#1 processor that hashes itself produces
					// "InputIsHash=1;Scheme=PKCS1".
					if (processor.RemoteSigningParams.ExternalHashCalculation)
						pars = "InputIsHash=0";
					else
						pars = "InputIsHash=1";
					if (processor.Signature.UsePSS)
					{
						pars += ";Scheme=PSS";
						pars += QOG.YE(dzu.A);
					}
					else
						pars += ";Scheme=PKCS1";
				}
				string data;
				// For dzy.YY() values 3 and 4, the request is wrapped by QOG.H and the reply
				// unwrapped by QOG.kq; any other value sends and returns the zE.H/zE.GA forms
				// directly.
				if (dzy.YY() == 3 || dzy.YY() == 4)
					data = QOG.H(dzy, "", hashAlgorithm, pars, zE.H(hash, 0, hash != null ? hash.Length : 0));
				else
					data = zE.H(hash, 0, hash != null ? hash.Length : 0);
				string[] signedData = zE.Gc("");
				h("", hashAlgorithm, pars, data, signedData);
				if (dzy.YY() == 3 || dzy.YY() == 4)
					return xf.i(QOG.kq(dzy, zE.GA(signedData)));
				else
					return xf.i(zE.GA(signedData));
			}
			catch (System.Exception)
			{
				return zE.d();
			}
		}

		/// <summary>
		/// Configures the XML signer just before a XAdES signature is built: remote signing in
		/// external mode, reference IDs, hook calls, and XAdES settings taken from Dy().
		/// </summary>
		protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			if (externalSign)
			{
				// Only method 0 (PKCS#1) is accepted for external XAdES signing; any other value
				// is reported as unsupported.
				if (iz().R() == 0)
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					zE.R(1048578, "Unsupported async sign method");
				signer.RemoteSigningParams.ExternalHashCalculation = dzy.YO();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(base.O);
			}
			int lastReference = signer.References.Count - 1;
			for (int index = 0; index <= lastReference; index++)
			{
				// Every reference URI is passed to ke, and xmlRefID is applied to each one, so all
				// references share that ID.
				ke("AddXMLReference", signer.References.get_ReferenceDefault(index).URI);
				if (!SBStrUtils.__Global.StringIsEmpty(xmlRefID))
					signer.References.get_ReferenceDefault(index).ID = xmlRefID;
			}
			l(0, dxk + ".BeforeSign.XMLSigner", signer);
			// The level settings go through eab.BT(), then J(true), m_ and l_ on Dy(), then f(),
			// between eab.BT() and base.V(). Only after that does ko apply them to the XAdES
			// signer with the configured hash.
			eab.BT();
			Dy().J(true);
			Dy().m_ = QaO.Ih(Dy().J);
			Dy().l_ = 3;
			f();
			base.V();
			ko(xadesSigner, Dy().dxf);
			l(0, dxk + ".BeforeSign.XAdESSigner", xadesSigner);
		}

		/// <summary>
		/// In async mode, the signer is switched to asynchronous generation before V and R run on
		/// it.
		/// </summary>
		protected void HandleBeforeXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			if (asyncSign)
				signer.GenerateSignatureAsync();
			V(signer);
			R(signer);
		}

		/// <summary>
		/// Starts an async XAdES signature on the target element and stores the resulting state in
		/// asyncState, which i() serializes. The request parameters and the PSK handler are freed
		/// in every case.
		/// </summary>
		protected void HandleExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement target)
		{
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
			try
			{
				SBDC.TSBDCAsyncSignMethod signMethod;
				// Only sign method 0 maps to PKCS#1; other values are reported, and the assignment
				// after the report only keeps signMethod definitely assigned.
				if (dzy.R() == 0)
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				else
				{
					zE.R(1048578, "Unsupported async sign method");
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}
				// The "neocps" parameter is sent only when dzy.eic is non-empty, encoded as UTF-8.
				if (!SBStrUtils.__Global.StringIsEmpty(dzy.eic))
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(dzy.eic), 0);
				signatureHandler.KeyID = dzy.n();
				signatureHandler.KeySecret = dzy.E();
				parameters.AsyncSignMethod = signMethod;
				parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = signatureHandler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				parameters.SecurityParameters.HashAlgorithm = dzy.ehy;
				parameters.PublicKeyAlgorithm = dzy.ehz;
				parameters.DocumentID = dzy.Yd();
				signer.SignatureType = 4;
				SBXMLCore.TElXMLDOMNode node = target;
				asyncState = signer.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(dzy.H()));
			}
			finally
			{
				FreeObject(ref parameters);
				FreeObject(ref signatureHandler);
			}
		}

		/// <summary>
		/// Creates the CMS signature for a CAdES entry at the configured level, either
		/// synchronously or as an async request whose state goes into asyncState. The processor is
		/// set up in remote mode when externalSign is set, and it is always released and freed.
		/// </summary>
		protected void HandleExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
		{
			QvL settings = (QvL)eab;
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = null;
			SBDCSec.TElDCParameters parameters = null;
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				SetupSignatureProcessor(processor, externalSign);
				signature.SigningTime = Dy().dxa;
				SBTSPClient.TElCustomTSPClient tspClient;
				// A TSP client is created only when dzm is set; otherwise the T-level and higher
				// Create* calls receive null.
				if (!zE.l(dzm))
					tspClient = R();
				else
					tspClient = null;
				l(0, dxk + ".BeforeSign.SignatureProcessor", processor);
				l(0, dxk + ".BeforeSign.CMSSignature", signature);
				byte[] contentTypeOid;
				if (SBStrUtils.__Global.StringIsEmpty(contentType))
					contentTypeOid = SBUtils.__Global.EmptyArray();
				else
					contentTypeOid = SBStrUtils.__Global.StrToOID(contentType);
				byte[] policyOid;
				if (SBStrUtils.__Global.StringIsEmpty(settings.Bk()))
					policyOid = SBUtils.__Global.EmptyArray();
				else
					policyOid = SBStrUtils.__Global.StrToOID(settings.Bk());
				// Async signing supports only levels 1, 2, 9, 13 and 14; any other level is
				// reported as "Unsupported signature level".
				if (asyncSign)
				{
					SBDC.TSBDCAsyncSignMethod signMethod;
					// Method 1 selects PKCS#7 and method 0 selects PKCS#1; this is wider than the
					// XAdES handler, which accepts only 0.
					if (dzy.R() == 1)
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					else if (dzy.R() == 0)
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					else
					{
						zE.R(1048578, "Unsupported async sign method");
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					parameters = new SBDCSec.TElDCParameters();
					if (!SBStrUtils.__Global.StringIsEmpty(dzy.eic))
						parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(dzy.eic), 0);
					signatureHandler.KeyID = dzy.n();
					signatureHandler.KeySecret = dzy.E();
					parameters.AsyncSignMethod = signMethod;
					parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					parameters.SecurityParameters.SignatureHandler = signatureHandler;
					parameters.SecurityParameters.UseAuthenticatedRequests = true;
					parameters.SecurityParameters.HashAlgorithm = dzy.ehy;
					parameters.PublicKeyAlgorithm = dzy.ehz;
					parameters.DocumentID = dzy.Yd();
					switch (Dy().J)
					{
						case 1:
							asyncState = processor.CreateBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(dzy.H()));
							break;

						case 2:
							asyncState = processor.CreateEPESAsync(certificate, chain, policyOid, QOG.Ys(settings.h), ((xO)settings).k, settings.T, settings.s, settings.dxi, settings.m, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(dzy.H()));
							break;

						case 9:
							asyncState = processor.CreateBaselineBAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(dzy.H()));
							break;

						case 13:
							asyncState = processor.CreateExtendedBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(dzy.H()));
							break;

						case 14:
							asyncState = processor.CreateExtendedEPESAsync(certificate, chain, policyOid, QOG.Ys(settings.h), ((xO)settings).k, settings.T, settings.s, settings.dxi, settings.m, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(dzy.H()));
							break;

						default:
							zE.R(28311567, "Unsupported signature level");
							break;
					}
				}
				else
				{
					// Synchronous levels 1 to 21 each map to one Create* call. Level 12 (baseline
					// LTA) is the only one that is not passed the chain.
					switch (Dy().J)
					{
						case 1:
							processor.CreateBES(certificate, chain, contentTypeOid);
							break;

						case 2:
							processor.CreateEPES(certificate, chain, contentTypeOid, policyOid, QOG.Ys(settings.h), ((xO)settings).k, settings.T, settings.s, settings.dxi, settings.m);
							break;

						case 3:
							processor.CreateT(certificate, chain, contentTypeOid, tspClient);
							break;

						case 4:
							processor.CreateC(certificate, chain, contentTypeOid, tspClient, true);
							break;

						case 5:
							processor.CreateXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 6:
							processor.CreateXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 7:
							processor.CreateXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 8:
							processor.CreateXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 9:
							processor.CreateBaselineB(certificate, chain, contentTypeOid);
							break;

						case 10:
							processor.CreateBaselineT(certificate, chain, contentTypeOid, tspClient);
							break;

						case 11:
							processor.CreateBaselineLT(certificate, chain, contentTypeOid, tspClient);
							break;

						case 12:
							processor.CreateBaselineLTA(certificate, tspClient, tspClient);
							break;

						case 13:
							processor.CreateExtendedBES(certificate, chain, contentTypeOid);
							break;

						case 14:
							processor.CreateExtendedEPES(certificate, chain, contentTypeOid, policyOid, QOG.Ys(settings.h), ((xO)settings).k, settings.T, settings.s, settings.dxi, settings.m);
							break;

						case 15:
							processor.CreateExtendedT(certificate, chain, contentTypeOid, tspClient);
							break;

						case 16:
							processor.CreateExtendedC(certificate, chain, contentTypeOid, tspClient, true);
							break;

						case 17:
							processor.CreateExtendedXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 18:
							processor.CreateExtendedXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 19:
							processor.CreateExtendedXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 20:
							processor.CreateExtendedXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;

						case 21:
							processor.CreateExtendedA(certificate, chain, tspClient, tspClient);
							break;

						default:
							zE.R(16777217, "Unsupported level");
							break;
					}
				}
			}
			finally
			{
				ReleaseSignatureProcessor(processor);
				FreeObject(ref processor);
				FreeObject(ref parameters);
				FreeObject(ref signatureHandler);
			}
		}

		/// <summary>
		/// Applies each of the 19 bit flags from 1 to 262144 to the CMS signature's SigningOptions
		/// just before signing. Nothing happens when no signature is supplied.
		/// </summary>
		protected void HandleCAdESBeforeSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
		{
			if (signature == null)
				return;
			// For each bit, a bit set in Dy().A wins over Dy().x. Example: A=5 and x=4 sets bits 1
			// and 4, and leaves every other bit as it was.
			ApplySigningOption(1, signature);
			ApplySigningOption(2, signature);
			ApplySigningOption(4, signature);
			ApplySigningOption(8, signature);
			ApplySigningOption(16, signature);
			ApplySigningOption(32, signature);
			ApplySigningOption(64, signature);
			ApplySigningOption(128, signature);
			ApplySigningOption(256, signature);
			ApplySigningOption(512, signature);
			ApplySigningOption(1024, signature);
			ApplySigningOption(2048, signature);
			ApplySigningOption(4096, signature);
			ApplySigningOption(8192, signature);
			ApplySigningOption(16384, signature);
			ApplySigningOption(32768, signature);
			ApplySigningOption(65536, signature);
			ApplySigningOption(131072, signature);
			ApplySigningOption(262144, signature);
		}

		/// <summary>
		/// If the sender is not a CAdES processor, the cast gives null, and SignExternally then
		/// sends empty parameters and an empty algorithm name.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			signedHash = SignExternally(sender as SBCAdES.TElCAdESSignatureProcessor, hash);
		}

		#endregion

		#region Public Methods

		public string J()
		{
			return sourceFiles.Text;
		}

		/// <summary>
		/// Replaces the whole source list from text, one path per line as the string list parses
		/// it.
		/// </summary>
		public void C(string value)
		{
			sourceFiles.Text = value;
		}

		public System.IO.Stream C()
		{
			return dataStream;
		}

		public void Q(System.IO.Stream value)
		{
			dataStream = value;
		}

		public byte[] K()
		{
			return dataBytes;
		}

		/// <summary>
		/// Stores a copy from zE.GT, not the caller's array.
		/// </summary>
		public void d(byte[] value)
		{
			dataBytes = zE.GT(value);
		}

		public string V()
		{
			return dataFileName;
		}

		public void p(string value)
		{
			dataFileName = value;
		}

		/// <summary>
		/// Returns this class's settings by name through the Ly() converter; any unknown name goes
		/// to the base class.
		/// </summary>
		protected override string km(string name)
		{
			if (zE.K(name, "ContentType"))
				return Ly().LB(contentType);
			else if (zE.K(name, "GenerateMetaInfEntry"))
				return Ly().LB(generateMetaInfEntry);
			else if (zE.K(name, "ASiCOptions"))
				return Ly().LB(QaO.Ie(asicOptions));
			else if (zE.K(name, "RefMimeType"))
				return Ly().LB(refMimeType);
			else if (zE.K(name, "RefHashAlgorithm"))
				return Ly().LB(refHashAlgorithm);
			else if (zE.K(name, "XmlRefID"))
				return Ly().LB(xmlRefID);
			else if (zE.K(name, "ManifestHandlingMode"))
				return Ly().LB(manifestHandlingMode);
			else if (zE.K(name, "UseArchivalTimestampV3"))
				return Ly().LB(useArchivalTimestampV3);
			else
				return base.km(name);
		}

		/// <summary>
		/// Parses and stores this class's settings by name; any unknown name goes to the base
		/// class.
		/// </summary>
		protected override void z(string name, string value)
		{
			if (zE.K(name, "ContentType"))
				contentType = Ly().R(value);
			else if (zE.K(name, "GenerateMetaInfEntry"))
				generateMetaInfEntry = Ly().S(value);
			else if (zE.K(name, "ASiCOptions"))
				asicOptions = QaO.Iw(Ly().R(value));
			else if (zE.K(name, "RefMimeType"))
				refMimeType = Ly().R(value);
			else if (zE.K(name, "RefHashAlgorithm"))
				refHashAlgorithm = Ly().R(value);
			else if (zE.K(name, "XmlRefID"))
				xmlRefID = Ly().R(value);
			else if (zE.K(name, "ManifestHandlingMode"))
				manifestHandlingMode = Ly().R(value);
			else if (zE.K(name, "UseArchivalTimestampV3"))
				useArchivalTimestampV3 = Ly().S(value);
			else
				base.z(name, value);
		}

		/// <summary>
		/// Dy() returns the same object, so both give the eab settings cast to QvL.
		/// </summary>
		public QvL U()
		{
			return (QvL)eab;
		}

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// dxk becomes the prefix of every hook name, such as
		/// "ASiCSigner.BeforeSign.ASiCContainer"; manifestHandlingMode starts as "auto" and
		/// generateMetaInfEntry as true.
		/// </summary>
		public Qay(object owner, object control) : base(owner, control)
		{
			if (owner is Qvz)
				dxj = (Qvz)owner;
			dxk = "ASiCSigner";
			dzt = false;
			sourceFiles = new SBStringList.TElStringList();
			dataStream = null;
			dataBytes = zE.d();
			dataFileName = "";
			asyncState = null;
			asyncSign = false;
			externalSign = false;
			contentType = "";
			refHashAlgorithm = "";
			refMimeType = "";
			xmlRefID = "";
			generateMetaInfEntry = true;
			asicOptions = 0;
			cadesProcessorActive = false;
			signedInSession = false;
			manifestHandlingMode = "auto";
			useArchivalTimestampV3 = false;
		}

		/// <summary>
		/// Frees the source list before the base class tears down the rest.
		/// </summary>
		public override void Lu()
		{
			FreeObject(ref sourceFiles);
			base.Lu();
		}

		#endregion

		#region Operations

		/// <summary>
		/// Refuses an input filename together with an input stream, then calls Q(flq) and sets flp.
		/// Every later operation tests flp to work on this opened container.
		/// </summary>
		public void l()
		{
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) && dxm != null)
				zE.R(1048578, "Either input filename or input stream should be specified, but not both");
			Q(flq);
			flp = true;
		}

		/// <summary>
		/// A timestamp server from PP() is required; the index selects a signature entry, counted
		/// as in AddTimestampToSignature.
		/// </summary>
		public void R(int index, int timestampType)
		{
			if (zE.l(PP()))
				zE.R(1048578, "No timestamp server specified");
			if (flp)
				TimestampOpenedDocument(index, timestampType);
			else
				TimestampDocument(index, timestampType);
		}

		public void W()
		{
			if (flp)
				SignOpenedDocument(false);
			else
				SignDocument(false, false);
		}

		public void E()
		{
			if (flp)
				SignOpenedDocument(true);
			else
				SignDocument(true, false);
		}

		/// <summary>
		/// Runs an async signing pass and returns its state as text: JSON when dzy.YY() is 4, XML
		/// otherwise, decoded as UTF-8. asyncState is freed even when signing fails.
		/// </summary>
		public string i()
		{
			System.IO.MemoryStream memoryStream;
			try
			{
				SignDocument(false, true);
				memoryStream = new System.IO.MemoryStream();
				try
				{
					if (dzy.YY() == 4)
						asyncState.SaveToStream(memoryStream, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						asyncState.SaveToStream(memoryStream, SBDCXMLEnc.__Global.DCXMLEncoding());
					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(memoryStream));
				}
				finally
				{
					FreeObject(ref memoryStream);
				}
			}
			finally
			{
				FreeObject(ref asyncState);
			}
		}

		/// <summary>
		/// Completes async signing from the server reply on a fresh container from Dv, applying it
		/// only to the last signature, whether CAdES or XAdES. The method is refused while a
		/// document is open through l().
		/// </summary>
		public void M(string asyncReply)
		{
			if (flp)
				zE.f("Method not supported in edit mode");
			SBDC.TElDCAsyncState state = QOw.O(asyncReply, dzy.Yd(), dzy.YY() == 4);
			SBASiCContainer.TElASiCContainer container = Dv();
			try
			{
				l(container);
				if (container.ASiCSignatureCount <= 0)
					zE.f("No signature found to complete the asynchronous signing");
				try
				{
					SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						// The last CMS entry is the one completed; an earlier async request on
						// another entry would not be matched.
						SBCMS.TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
						l(0, dxk + ".BeforeCompleteSign.CMSSignature", cmsSignature);
						cmsSignature.CompleteAsyncSign(state);
						l(0, dxk + ".AfterCompleteSign.CMSSignature", cmsSignature);
						cadesSignature.UpdateSignature();
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						SBX509.TElX509Certificate certificate = null;
						SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
						SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
						try
						{
							// The signing certificate comes from the reply itself, and is attached
							// as X.509 key data without a key value only when the reply contains
							// one.
							certificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
							if (certificate != null)
							{
								keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
								keyData.IncludeKeyValue = false;
								keyData.Certificate = certificate;
								signer.KeyData = keyData;
							}
							l(0, dxk + ".BeforeCompleteAsyncSign.XMLSigner", signer);
							signer.CompleteAsyncSign(xadesSignature.XMLDocument, state);
						}
						finally
						{
							FreeObject(ref signer);
							FreeObject(ref keyData);
							FreeObject(ref certificate);
						}
						xadesSignature.UpdateSignature();
					}
					else
						zE.f("No signature found to complete the asynchronous signing");
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.H(ex, "Failed to sign data");
				}
				C(container, false);
				container.Close();
			}
			finally
			{
				base.i();
				FreeObject(ref state);
				FreeObject(ref container);
			}
		}

		/// <summary>
		/// Returns the additional data carried in an async reply, decoded from UTF-8, without
		/// touching any container.
		/// </summary>
		public string g(string asyncReply)
		{
			if (flp)
				zE.f("Method not supported in edit mode");
			SBDC.TElDCAsyncState state = QOw.O(asyncReply, dzy.Yd(), dzy.YY() == 4);
			try
			{
				l(0, dxk + ".BeforeExtractAsyncData.AsyncState", state);
				byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				FreeObject(ref state);
			}
		}

		public void n(int index, int level)
		{
			if (flp)
				UpgradeOpenedDocument(index, level);
			else
				UpgradeDocument(index, level);
		}

		/// <summary>
		/// Adds the current sources to the opened container, then clears them all so that a second
		/// call does not add them again. This method does not change signedInSession.
		/// </summary>
		public void DP()
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			bool hasInput;
			if (!SBStrUtils.__Global.StringIsEmpty(dxl) || dxm != null)
				hasInput = true;
			else
				hasInput = dxn != null && dxn.Length > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					AddFilesToContainer(files);
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
				sourceFiles.Clear();
				dataStream = null;
				dataBytes = zE.d();
				dataFileName = "";
			}
			finally
			{
				FreeObject(ref files);
			}
		}

		[zf("AddValidationDataRefs")]
		public void K(int index)
		{
			if (flp)
				AddValidationDataRefsToOpenedDocument(index);
			else
				AddValidationDataRefsToDocument(index);
		}

		[zf("AddValidationDataValues")]
		public void U(int index)
		{
			if (flp)
				AddValidationDataValuesToOpenedDocument(index);
			else
				AddValidationDataValuesToDocument(index);
		}

		[zf("AddTimestampValidationData")]
		public void n(int index)
		{
			if (flp)
				AddTimestampValidationDataToOpenedDocument(index);
			else
				AddTimestampValidationDataToDocument(index);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public QvL Dy()
		{
			return U();
		}

		public override zp.GL Ly()
		{
			return Qay.fw.y;
		}

		/// <summary>
		/// Sets the bit when Dy().A has it and clears it when only Dy().x has it; when neither has
		/// it, the signature is left unchanged.
		/// </summary>
		private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature)
		{
			if ((Dy().A & option) == option)
				signature.SigningOptions = signature.SigningOptions | option;
			else if ((Dy().x & option) == option)
				signature.SigningOptions = signature.SigningOptions & ~option;
		}

		/// <summary>
		/// Adds a timestamp of the given type to one signature entry. index counts entries across
		/// all container signatures in order, with each ASiC timestamp counting as one. eac is
		/// swapped to that signature's info during the work and restored to eab afterwards.
		/// </summary>
		private void AddTimestampToSignature(int index, int timestampType)
		{
			if (index < 0 || index >= eaa.get_Count())
				zE.f("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = index;
				int lastSignature = fll.ASiCSignatureCount - 1;
				for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
				{
					SBASiCContainer.TElASiCSignature signature = fll.get_ASiCSignatures(signatureIndex);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							// Example: a CAdES signature with two entries followed by a XAdES
							// signature, and index 2. remaining goes 1 and 0 for the CAdES
							// entries, then -1 at the XAdES entry, which is the target.
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							eac = info;
							try
							{
								SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
								SBTSPClient.TElCustomTSPClient tspClient = R();
								int result = 0;
								switch (timestampType)
								{
									// Type 3 is a signature timestamp, 5 a content timestamp, and
									// 4 and 6 to 9 validation timestamps of the matching CMS
									// kinds; any other value is reported as an invalid type.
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
										zE.R(1048578, "Invalid timestamp type");
										break;
								}
								if (result != 0)
									zE.S(28311555, "Timestamping failed: 0x{0}", new object[] { zE.f(result, 5) });
								cadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							if (!info.M())
								zE.R(1048579, "The signature is not a XAdES signature");
							eac = info;
							try
							{
								J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
								U((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, (iD)info, timestampType);
								xadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						remaining = remaining - 1;
						if (remaining >= 0)
							continue;
						// The index selected a standalone ASiC timestamp, which cannot itself
						// receive a timestamp.
						zE.f("Timestamping failed");
					}
					if (done)
						break;
				}
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.H(ex, "Timestamping failed");
			}
			// done stays false when the index passes the eaa count check but no entry in the
			// container matches it.
			if (!done)
				zE.f("Index out of bounds");
		}

		/// <summary>
		/// Same load, change and save sequence as SignDocument, but it starts with O() and checks
		/// only the lower index bound here; AddTimestampToSignature checks the upper bound after
		/// loading.
		/// </summary>
		private void TimestampDocument(int index, int timestampType)
		{
			if (index < 0)
				zE.f("Index out of bounds");
			bool succeeded = false;
			try
			{
				O();
				try
				{
					Y();
					d();
					if (dzt && eaa.get_Count() > 0)
						x();
					b();
					AddTimestampToSignature(index, timestampType);
					C(fll, false);
					succeeded = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				base.i();
				i(succeeded);
			}
		}

		/// <summary>
		/// Works on the opened container; a success counts as this session's one change.
		/// </summary>
		private void TimestampOpenedDocument(int index, int timestampType)
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			try
			{
				AddTimestampToSignature(index, timestampType);
				signedInSession = true;
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Raises one signature entry, selected as in AddTimestampToSignature, to the given level.
		/// CAdES entries go through a signature processor, and XAdES entries go through the J
		/// overload with QaO.Ih(level).
		/// </summary>
		private void UpgradeSignature(int index, int level)
		{
			if (index < 0 || index >= eaa.get_Count())
				zE.f("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = index;
				int lastSignature = fll.ASiCSignatureCount - 1;
				for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
				{
					SBASiCContainer.TElASiCSignature signature = fll.get_ASiCSignatures(signatureIndex);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							eac = info;
							try
							{
								SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
								// When ((xO)info).V is non-zero and the target level needs
								// validation data, the signature is validated first. Any
								// validation error is ignored so that the upgrade still runs.
								if (((xO)info).V != 0 &&
								(level == 4 || level == 16 || level == 5
								|| level == 6 || level == 7 || level == 8
								|| level == 17 || level == 18 || level == 19
								|| level == 20 || level == 11 || level == 12
								|| level == 21))
								{
									try
									{
										fll.Validate(cadesSignature);
									}
									catch (System.Exception)
									{
									}
								}
								SBTSPClient.TElCustomTSPClient tspClient;
								if (!zE.l(PP()))
									tspClient = R();
								else
									tspClient = null;
								SBCAdES.TElCAdESSignatureProcessor processor =
									new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
								try
								{
									SetupSignatureProcessor(processor, false);
									SBTSPClient.TElCustomTSPClient validationTspClient;
									// A signature that is already at T level gets no new signature
									// timestamp, so validationTspClient is null for it.
									if (processor.IsT())
										validationTspClient = null;
									else
										validationTspClient = tspClient;
									switch (level)
									{
										// Levels 3, 10 and 15 all lead to the same UpgradeToT
										// call.
										case 3:
										case 10:
											processor.UpgradeToT(tspClient);
											break;

										case 4:
											processor.UpgradeToC(validationTspClient, true);
											break;

										case 5:
											processor.UpgradeToXType1(validationTspClient, tspClient);
											break;

										case 6:
											processor.UpgradeToXType2(validationTspClient, tspClient);
											break;

										case 7:
											processor.UpgradeToXLType1(validationTspClient, tspClient);
											break;

										case 8:
											processor.UpgradeToXLType2(validationTspClient, tspClient);
											break;

										case 11:
											processor.UpgradeToBaselineLT(validationTspClient);
											break;

										case 12:
											processor.UpgradeToBaselineLTA(validationTspClient, tspClient);
											break;

										case 15:
											processor.UpgradeToT(tspClient);
											break;

										case 16:
											processor.UpgradeToC(validationTspClient, true);
											break;

										case 17:
											processor.UpgradeToXType1(validationTspClient, tspClient);
											break;

										case 18:
											processor.UpgradeToXType2(validationTspClient, tspClient);
											break;

										case 19:
											processor.UpgradeToXLType1(validationTspClient, tspClient);
											break;

										case 20:
											processor.UpgradeToXLType2(validationTspClient, tspClient);
											break;

										case 21:
											processor.UpgradeToExtendedA(validationTspClient, tspClient);
											break;

										default:
											zE.R(1048577, "Unsupported signature level");
											break;
									}

									// The validator's log, validity and reason are copied into
									// info so they can be read after the upgrade.
									info.dwz = cmsSignature.LastValidatorLog;
									info.dwy = QOG.d(cmsSignature.LastValidatorValidity);
									info.q = QOG.C(cmsSignature.LastValidatorReason);
								}
								finally
								{
									ReleaseSignatureProcessor(processor);
									FreeObject(ref processor);
								}
								cadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							if (!info.M())
								zE.R(1048579, "The signature is not a XAdES signature");
							eac = info;
							try
							{
								J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
								base.V();
								try
								{
									J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, (iD)info, QaO.Ih(level));
								}
								finally
								{
									base.i();
								}
								xadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						remaining = remaining - 1;
						if (remaining >= 0)
							continue;
						zE.f("Operation failed");
					}
					if (done)
						break;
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
			if (!done)
				zE.f("Index out of bounds");
		}

		/// <summary>
		/// Load, upgrade and save wrapper with the same sequence and finalization as
		/// TimestampDocument.
		/// </summary>
		private void UpgradeDocument(int index, int level)
		{
			if (index < 0)
				zE.f("Index out of bounds");
			bool succeeded = false;
			try
			{
				O();
				try
				{
					Y();
					d();
					if (dzt && eaa.get_Count() > 0)
						x();
					b();
					UpgradeSignature(index, level);
					C(fll, false);
					succeeded = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				base.i();
				i(succeeded);
			}
		}

		/// <summary>
		/// Upgrades within the opened container; a success counts as this session's one change.
		/// </summary>
		private void UpgradeOpenedDocument(int index, int level)
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			try
			{
				UpgradeSignature(index, level);
				signedInSession = true;
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Supported only for XAdES entries; an index that lands on a CAdES entry or an ASiC
		/// timestamp is reported as "Operation failed".
		/// </summary>
		private void AddTimestampValidationDataToSignature(int index)
		{
			if (index < 0 || index >= eaa.get_Count())
				zE.f("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = index;
				int lastSignature = fll.ASiCSignatureCount - 1;
				for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
				{
					SBASiCContainer.TElASiCSignature signature = fll.get_ASiCSignatures(signatureIndex);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							zE.f("Operation failed");
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							if (!info.M())
								zE.R(1048579, "The signature is not a XAdES signature");
							eac = info;
							try
							{
								J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
								base.V();
								try
								{
									// kz does the XAdES-specific work between base.V() and
									// base.i(), and UpdateSignature then writes the change back
									// into the container.
									kz((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, info);
								}
								finally
								{
									base.i();
								}
								xadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						remaining = remaining - 1;
						if (remaining >= 0)
							continue;
						zE.f("Operation failed");
					}
					if (done)
						break;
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
			if (!done)
				zE.f("Index out of bounds");
		}

		/// <summary>
		/// Load, change and save wrapper, structured like UpgradeDocument.
		/// </summary>
		private void AddTimestampValidationDataToDocument(int index)
		{
			if (index < 0)
				zE.f("Index out of bounds");
			bool succeeded = false;
			try
			{
				O();
				try
				{
					Y();
					d();
					if (dzt && eaa.get_Count() > 0)
						x();
					b();
					AddTimestampValidationDataToSignature(index);
					C(fll, false);
					succeeded = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				base.i();
				i(succeeded);
			}
		}

		private void AddTimestampValidationDataToOpenedDocument(int index)
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			try
			{
				AddTimestampValidationDataToSignature(index);
				signedInSession = true;
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Same entry selection as AddTimestampValidationDataToSignature, but kc adds the
		/// validation data references to the XAdES entry.
		/// </summary>
		private void AddValidationDataRefsToSignature(int index)
		{
			if (index < 0 || index >= eaa.get_Count())
				zE.f("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = index;
				int lastSignature = fll.ASiCSignatureCount - 1;
				for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
				{
					SBASiCContainer.TElASiCSignature signature = fll.get_ASiCSignatures(signatureIndex);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							zE.f("Operation failed");
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							if (!info.M())
								zE.R(1048579, "The signature is not a XAdES signature");
							eac = info;
							try
							{
								J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
								base.V();
								try
								{
									kc((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, info);
								}
								finally
								{
									base.i();
								}
								xadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						remaining = remaining - 1;
						if (remaining >= 0)
							continue;
						zE.f("Operation failed");
					}
					if (done)
						break;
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
			if (!done)
				zE.f("Index out of bounds");
		}

		/// <summary>
		/// Load, change and save wrapper around AddValidationDataRefsToSignature.
		/// </summary>
		private void AddValidationDataRefsToDocument(int index)
		{
			if (index < 0)
				zE.f("Index out of bounds");
			bool succeeded = false;
			try
			{
				O();
				try
				{
					Y();
					d();
					if (dzt && eaa.get_Count() > 0)
						x();
					b();
					AddValidationDataRefsToSignature(index);
					C(fll, false);
					succeeded = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				base.i();
				i(succeeded);
			}
		}

		/// <summary>
		/// Works on the opened container; a success counts as this session's one change.
		/// </summary>
		private void AddValidationDataRefsToOpenedDocument(int index)
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			try
			{
				AddValidationDataRefsToSignature(index);
				signedInSession = true;
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		/// <summary>
		/// Same entry selection as the references variant, but kq adds the validation data values.
		/// </summary>
		private void AddValidationDataValuesToSignature(int index)
		{
			if (index < 0 || index >= eaa.get_Count())
				zE.f("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = index;
				int lastSignature = fll.ASiCSignatureCount - 1;
				for (int signatureIndex = 0; signatureIndex <= lastSignature; signatureIndex++)
				{
					SBASiCContainer.TElASiCSignature signature = fll.get_ASiCSignatures(signatureIndex);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							zE.f("Operation failed");
						}
					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							remaining = remaining - 1;
							if (remaining >= 0)
								continue;
							QvL info = base.E().H(index);
							if (!info.M())
								zE.R(1048579, "The signature is not a XAdES signature");
							eac = info;
							try
							{
								J((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
								base.V();
								try
								{
									kq((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, info);
								}
								finally
								{
									base.i();
								}
								xadesSignature.UpdateSignature();
							}
							finally
							{
								eac = eab;
							}
							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						remaining = remaining - 1;
						if (remaining >= 0)
							continue;
						zE.f("Operation failed");
					}
					if (done)
						break;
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
			if (!done)
				zE.f("Index out of bounds");
		}

		/// <summary>
		/// Load, change and save wrapper around AddValidationDataValuesToSignature.
		/// </summary>
		private void AddValidationDataValuesToDocument(int index)
		{
			if (index < 0)
				zE.f("Index out of bounds");
			bool succeeded = false;
			try
			{
				O();
				try
				{
					Y();
					d();
					if (dzt && eaa.get_Count() > 0)
						x();
					b();
					AddValidationDataValuesToSignature(index);
					C(fll, false);
					succeeded = true;
				}
				catch (zi)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					Qys.Pm(ex);
				}
			}
			finally
			{
				base.i();
				i(succeeded);
			}
		}

		/// <summary>
		/// Works on the opened container; a success counts as this session's one change.
		/// </summary>
		private void AddValidationDataValuesToOpenedDocument(int index)
		{
			if (!flp)
				zE.R(1048579, "The document is not opened");
			if (signedInSession)
				zE.R(16777223, "The document has already been signed once during this session");
			try
			{
				AddValidationDataValuesToSignature(index);
				signedInSession = true;
			}
			catch (zi)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				Qys.Pm(ex);
			}
		}

		#endregion

		/// <summary>
		/// Factory that reports the Qay type through Lr and creates instances through kF; the
		/// single static instance y is what Ly() returns.
		/// </summary>
		public new class fw : QvD.fG
		{
			internal static readonly Qay.fw y = new Qay.fw();

			public fw()
			{
			}

			public override System.Type Lr()
			{
				return typeof(Qay);
			}

			public override object kF(object owner, object control)
			{
				return new Qay(owner, control);
			}
		}
	}
}
