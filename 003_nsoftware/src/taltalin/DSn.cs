/*
 * Builds and edits ASiC containers: it adds CAdES, XAdES or timestamp signatures over the data
 * files, adds timestamps to existing signatures and raises their level. Each public operation runs
 * in one of two modes. When gcy is false, the ...New methods read the inputs and write the output
 * in a single call. When gcy is true, the ...Opened methods act on the container already held in
 * gcu. Source data comes from a file list (wildcards allowed), a stream or a byte array.
 * CollectSourceFiles resolves it, AddSourceFiles puts it into the container and
 * AddSignatureToContainer adds the signature and any manifest. The container and CAdES processor
 * events set up in aC and SetupCAdESProcessor call back into the Handle... methods, which do the
 * actual signing for each level: locally, through an external hash-signing callback, or as an
 * asynchronous request whose state is kept in asyncState.
 */
using System;
using System.IO;

namespace taltalin
{
	/// <summary>
	/// Signer for ASiC containers. It inherits from DSr and adds signing, timestamping and
	/// upgrading for CAdES, XAdES and timestamp-only signatures, plus the configuration names
	/// handled in rp and M.
	/// </summary>
	[pJ("ASiCSigner", 8193, "")]
	public class DSn : DSr
	{
		#region Nested types
		#region Class meta info
		/// <summary>
		/// Meta information for DSn. yZ reports the component type and W creates a new DSn for an
		/// owner and context. yn() returns the singleton held in o, and rp and M use it to convert
		/// config values with yB, G and u.
		/// </summary>
		public class Jv : DSr.Jm
		{
			/// <summary>
			/// Created once in the static constructor and shared by every DSn instance through
			/// yn().
			/// </summary>
			internal readonly static Jv o;

			public override System.Type yZ()
			{
				return typeof(DSn);
			}

			static Jv()
			{
				o = new Jv();
			}

			/// <summary>
			/// Factory used through the meta class; it passes owner and context straight to the DSn
			/// constructor, which keeps owner as ejw only when it is a DSu.
			/// </summary>
			public override object W(object owner, object context)
			{
				return new DSn(owner, context);
			}

		}
		#endregion
		#endregion
		#region Signing
		/// <summary>
		/// Level codes compared with ((DDY)b()).a when signing and with the low byte of upgradeKind
		/// when upgrading. Any value not listed here reaches a default branch that calls pW.R with
		/// an unsupported-level message.
		/// </summary>
		private const int LevelBaselineB = 2;
		private const int LevelBaselineT = 3;
		private const int LevelBaselineLT = 4;
		private const int LevelBaselineLTA = 5;
		private const int LevelBES = 6;
		private const int LevelEPES = 7;
		private const int LevelT = 8;
		private const int LevelC = 9;
		private const int LevelXType1 = 11;
		private const int LevelXType2 = 12;
		private const int LevelXLType1 = 14;
		private const int LevelXLType2 = 15;
		private const int LevelExtendedBES = 17;
		private const int LevelExtendedEPES = 18;
		private const int LevelExtendedT = 19;
		private const int LevelExtendedC = 20;
		private const int LevelExtendedXType1 = 22;
		private const int LevelExtendedXType2 = 23;
		private const int LevelExtendedXLType1 = 26;
		private const int LevelExtendedXLType2 = 27;
		private const int LevelExtendedA = 28;
		/// <summary>
		/// During wildcard expansion, only directory entries whose FileType has this value are
		/// added, so subdirectories that match a mask are dropped.
		/// </summary>
		private const int RegularFileEntryType = 1;

		/// <summary>
		/// Names or wildcard masks of the files to sign, set as one text block through i(string);
		/// entries for which pW.J is true are skipped in CollectSourceFiles.
		/// </summary>
		protected SBStringList.TElStringList sourceFiles;
		/// <summary>
		/// Stream and byte inputs each become one container entry named sourceName. Without a
		/// nonempty sourceName, CollectSourceFiles and AddSourceFiles ignore both. When both are
		/// set, the stream wins.
		/// </summary>
		protected Stream sourceStream;
		protected byte[] sourceBytes;
		protected string sourceName;
		/// <summary>
		/// Set only after SignOpened succeeds. SignOpened, TimestampOpened and UpgradeOpened then
		/// refuse to run until aC or ResetState clears it.
		/// </summary>
		protected bool signedInSession;
		/// <summary>
		/// True between SetupCAdESProcessor and EndCAdESProcessing. While it is set, yT and M route
		/// certificate-validator events to the CAdES handling instead of the base class.
		/// </summary>
		protected bool cadesProcessorActive;
		protected string contentType;
		protected string refHashAlgorithm;
		protected string refMimeType;
		protected string xmlRefId;
		/// <summary>
		/// Copied into each container created by aC. Changing it later through M does not affect a
		/// container that already exists.
		/// </summary>
		protected bool generateMetaInfEntry;
		protected int asicOptions;
		protected bool useArchivalTimestampV3;
		/// <summary>
		/// Pending asynchronous signing state. HandleExternalXAdESSign or HandleExternalCAdESSign
		/// fills it, and P serializes it and then passes it to pW.e.
		/// </summary>
		protected SBDC.TElDCAsyncState asyncState;
		/// <summary>
		/// Both flags are set at the start of SignNew or SignOpened and read later by the event
		/// handlers, which run while the signature is being produced.
		/// </summary>
		protected bool asyncSigning;
		protected bool externalSigning;
		/// <summary>
		/// Accepted values are "always", "auto" and "never"; any other value makes
		/// AddSignatureToContainer reference only entries that no manifest covers yet.
		/// </summary>
		protected string manifestHandlingMode;

		/// <summary>
		/// Restores every per-signing setting to its default. Called from the constructor (after
		/// sourceFiles exists) and from yk. The defaults are "auto" manifest mode and archival
		/// timestamp v3 on; the flags are false and the strings empty.
		/// </summary>
		private void ResetState()
		{
			sourceFiles.Clear();
			// The old async state goes through pW.e and the result is stored back, so a state left
			// over from an earlier P call does not survive a reset.
			if (asyncState != null)
			{
				object state = asyncState;
				pW.e(ref state);
				asyncState = (SBDC.TElDCAsyncState)state;
			}
			sourceStream = null;
			sourceName = "";
			contentType = "";
			refHashAlgorithm = "";
			refMimeType = "";
			xmlRefId = "";
			manifestHandlingMode = "auto";
			sourceBytes = pW.ar();
			asicOptions = 0;
			asyncSigning = false;
			externalSigning = false;
			generateMetaInfEntry = false;
			cadesProcessorActive = false;
			signedInSession = false;
			useArchivalTimestampV3 = true;
		}

		/// <summary>
		/// Creates the container through the base class, then copies GenerateMetaInfEntry and
		/// ASiCOptions into it and wires the three container events to this class's handlers. Every
		/// container obtained here therefore signs through HandlePrepareXAdESSignature,
		/// HandleBeforeXAdESSign and HandleExternalCAdESSign.
		/// </summary>
		protected override SBASiCContainer.TElASiCContainer aC()
		{
			var container = base.aC();
			container.GenerateMetaInfEntry = generateMetaInfEntry;
			container.ASiCOptions = asicOptions;
			container.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(HandlePrepareXAdESSignature);
			container.OnBeforeXAdESSign += new SBASiCContainer.TSBASiCXAdESBeforeSignEvent(HandleBeforeXAdESSign);
			container.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(HandleExternalCAdESSign);
			// emx is emptied here and later passed as the certificate storage to AddSignatureEntry
			// and AddXAdESSignature, so chain certificates from a previous container are not
			// carried over.
			ene.Gi();
			((cm)this).V();
			emx.Clear();
			// A new container starts a new session, which allows one more signing in opened mode.
			signedInSession = false;
			return container;
		}

		protected override void aE()
		{
			((cm)this).m();
		}

		/// <summary>
		/// Copies revocation, chain-validation, offline and grace-period settings into a CAdES
		/// processor and hooks its validator and before-sign events. When remoteSigning is true, it
		/// also switches the processor to remote signing through HandleCAdESRemoteSign. It must be
		/// paired with EndCAdESProcessing, which the callers run in finally blocks.
		/// </summary>
		protected void SetupCAdESProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remoteSigning)
		{
			processor.PerformRevocationCheck = q_ != 0;
			processor.ForceCompleteChainValidation = elg;
			processor.IgnoreChainValidationErrors = elh;
			processor.OfflineMode = elf;
			processor.GracePeriod = eld;
			// Bit 128 in b().R forces SigningCertificateV2 on, and the same bit in b().gct forces
			// it off. R is checked first, so it wins if both are set; if neither is set, the
			// processor keeps its own default.
			if ((b().R & 128) == 128)
			{
				processor.ForceSigningCertificateV2 = true;
			}
			else if ((b().gct & 128) == 128)
			{
				processor.ForceSigningCertificateV2 = false;
			}
			processor.UseArchivalTimestampV3 = useArchivalTimestampV3;
			// Bit 262144 of b().R is added to the signature's SigningOptions here as well as in
			// HandleCAdESBeforeSign.
			if ((b().R & 262144) == 262144)
			{
				processor.Signature.SigningOptions = processor.Signature.SigningOptions + 262144;
			}

			ene.Gi();
			((cm)this).V();
			processor.TrustedCertificates = ekp;
			processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(G);
			processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(u);
			processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(HandleCAdESBeforeSign);
			// Il().DJ() picks the remote signature format: 1 gives a CMS signature and 0 gives a
			// raw PKCS#1 signature. Any other value calls pW.R.
			if (remoteSigning)
			{
				if (Il().DJ() == 1)
				{
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				}
				else if (Il().DJ() == 0)
				{
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					pW.R(1048578, "Unsupported async sign method");
				}

				// emy.Da() decides whether the hash is computed externally; ExternalSignHash reads
				// this back to build its InputIsHash parameter.
				processor.RemoteSigningParams.ExternalHashCalculation = emy.Da();
				processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(HandleCAdESRemoteSign);
				processor.RemoteSigningMode = true;
			}

			// Set last, after all handlers are attached, so validator callbacks are redirected
			// only for a fully configured processor.
			cadesProcessorActive = true;
		}

		/// <summary>
		/// Clears the redirect flag so later validator events go back to the base class handling.
		/// </summary>
		protected void EndCAdESProcessing(SBCAdES.TElCAdESSignatureProcessor processor)
		{
			cadesProcessorActive = false;
		}

		protected SBStringList.TElStringList CollectSourceFiles(bool allowEmpty)
		{
			bool noSources;
			// First check: with no file names and no bytes, a missing stream as well calls pW.R
			// before any file access.
			if (!allowEmpty && sourceFiles.Count == 0)
			{
				noSources = ((sourceBytes == null) ? 0 : sourceBytes.Length) == 0;
			}
			else
			{
				noSources = false;
			}

			if (noSources && sourceStream == null)
			{
				pW.R(1048578, "No source data files");
			}

			SBStringList.TElStringList result = new SBStringList.TElStringList();
			object released;
			int lastIndex = sourceFiles.Count - 1;
			for (int index = 0; index <= lastIndex; index++)
			{
				string fileName = sourceFiles[index];
				if (pW.J(fileName))
				{
					continue;
				}

				if (SBStrUtils.__Global.StringIndexOf(fileName, '*') >= 0 || SBStrUtils.__Global.StringIndexOf(fileName, '?') >= 0)
				{
					string directory;
					string mask;
					int separatorIndex = SBStrUtils.__Global.StringLastIndexOf(fileName, gcv.PathSeparator);
					if (!(separatorIndex < 0))
					{
						directory = SBStrUtils.__Global.StringSubstring(fileName, 0, separatorIndex + 1);
						mask = SBStrUtils.__Global.StringSubstring(fileName, separatorIndex + 1);
					}
					else
					{
						directory = "";
						mask = fileName;
					}

					SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
					try
					{
						// A nonzero code from EnumDirectoryEntries is passed to pW.R as the error
						// code, after the partial result has gone through pW.e.
						int errorCode = gcv.EnumDirectoryEntries(directory, mask, false, out entries);
						if (errorCode != 0)
						{
							released = result;
							pW.e(ref released);
							result = (SBStringList.TElStringList)released;
							pW.R(errorCode, "Failed to enumerate directory");
						}

						int lastEntry = entries.Count - 1;
						for (int entry = 0; entry <= lastEntry; entry++)
						{
							if ((int)entries[entry].FileType == RegularFileEntryType)
							{
								result.Add(entries[entry].FullName);
							}
						}
					}
					finally
					{
						// The enumeration list goes through pW.e on every path, including when the
						// error call is made.
						released = entries;
						pW.e(ref released);
						entries = (SBCustomFSAdapter.TElVFSEntryInformationList)released;
					}
				}
				else if (System.IO.File.Exists(fileName))
				{
					result.Add(fileName);
				}
				else
				{
					released = result;
					pW.e(ref released);
					result = (SBStringList.TElStringList)released;
					pW.R(16777221, "The input file does not exist");
				}
			}

			// The empty string marks where AddSourceFiles adds the stream or byte input; it is
			// added only when sourceName is nonempty.
			int bytesLength = (sourceBytes == null) ? 0 : sourceBytes.Length;
			int nameLength = (sourceName == null) ? 0 : sourceName.Length;
			if ((bytesLength > 0 || sourceStream != null) && nameLength > 0)
			{
				result.Add("");
			}

			// Second check: it also catches a non-empty list whose names were all skipped, masks
			// that matched nothing, and bytes or a stream without a name.
			if (!allowEmpty && result.Count == 0)
			{
				released = result;
				pW.e(ref released);
				result = (SBStringList.TElStringList)released;
				pW.R(1048578, "No source data files");
			}

			return result;
		}

		/// <summary>
		/// Signs in one pass from the configured inputs to the output. It validates the settings,
		/// collects the source files, and runs D, t, optionally S, and V. It then adds the files
		/// and signature to gcu and finishes with H(gcu, false). external selects the external-hash
		/// path and async the asynchronous-request path; both are stored for the handlers that run
		/// during signing.
		/// </summary>
		protected void SignNew(bool external, bool async)
		{
			externalSigning = external;
			asyncSigning = async;
			bool succeeded = false;
			// All configuration checks come before any file I/O or container work.
			if ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astUnknown)
			{
				pW.R(1048578, "The signature type is not set");
			}

			// Timestamp-only containers have no level, so the level is required only for CAdES and
			// XAdES.
			if (((DDY)b()).a == 0 && (SBASiCContainer.TSBASiCSignatureType)b().gcs != SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				pW.R(1048578, "The level is not set");
			}

			// The level must be accepted by cT.yl for CAdES or by cT.yg for XAdES.
			if (((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astCAdES && !cT.yl(((DDY)b()).a)) || ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astXAdES && !cT.yg(((DDY)b()).a)))
			{
				pW.R(1048578, "The selected level cannot be used with the signature type");
			}

			// External and asynchronous signing need a signature value from outside, so they are
			// not allowed for the timestamp-only type.
			if ((external || async) && (SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				pW.R(1048578, "The operation is not supported for this signature type");
			}

			// ejy and ejz are mutually exclusive input sources; the same rule is applied to the
			// output pair ekb and ekc below.
			if (!SBStrUtils.__Global.StringIsEmpty(ejy) && ejz != null)
			{
				pW.R(1048578, "Either input filename or input stream should be specified, but not both");
			}

			if (!SBStrUtils.__Global.StringIsEmpty(ejy) && !System.IO.File.Exists(ejy))
			{
				pW.R(16777221, "The input file does not exist");
			}

			if (!SBStrUtils.__Global.StringIsEmpty(ekb) && ekc != null)
			{
				pW.R(1048578, "Either output filename or output stream should be specified, but not both");
			}

			// A certificate with a private key is needed only for plain local CAdES or XAdES
			// signing; the external and async paths get the signature value from elsewhere.
			if (!externalSigning && !async && (SBASiCContainer.TSBASiCSignatureType)b().gcs != SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				if (emu == null || emu.ms() == null)
				{
					pW.R(1048578, "Certificate is required");
				}

				if (!emu.ms().PrivateKeyExists)
				{
					pW.R(1048581, "The certificate does not have an associated private key");
				}
			}

			// When the output file exists, gdc must be true. In that case pW.We is called on it
			// only when it is not the same path as the input file.
			if (!SBStrUtils.__Global.StringIsEmpty(ekb) && System.IO.File.Exists(ekb))
			{
				if (!gdc)
				{
					pW.R(16777222, "The output file with this name already exists");
				}
				else if (!SBStrUtils.__Global.StringEquals(ejy, ekb))
				{
					pW.We(ekb);
				}

			}

			// Any existing container input (file, stream or bytes) allows an empty source list,
			// such as when only a signature is added to existing content.
			bool hasInput = !SBStrUtils.__Global.StringIsEmpty(ejy) || ejz != null || ((eka == null) ? 0 : eka.Length) > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					((DSr)this).u(files.Count > 1);
					try
					{
						// The order D, t, optional S, V prepares gcu before the source files are
						// added to it. S runs only when emt is set and ena already holds entries.
						D();
						((DSr)this).t();
						if (emt && ena.get_Count() > 0)
						{
							S();
						}

						V();
						AddSourceFiles(files);
						// Hooked before the signature is added, so it is in place when the
						// container raises the external XAdES event; aC does not hook it for other
						// calls.
						if (async)
						{
							gcu.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(HandleExternalXAdESSign);
						}

						// Source files are added first so that the manifest and XAdES reference
						// loops in AddSignatureToContainer see them in gcu.Directory.
						AddSignatureToContainer();
						k(0, string.Concat(ejx, ".BeforeSign.ASiCContainer"), gcu);
						H(gcu, false);
						succeeded = true;
					}
					catch (pT)
					{
						// pT exceptions pass through unchanged; any other exception is handed to
						// lm.lh.
						throw;
					}
					catch (Exception ex)
					{
						lm.lh(ex);
					}
				}
				finally
				{
					((cm)this).m();
					// m() and i(succeeded) run whether or not signing finished; succeeded is set
					// only after H(gcu, false) returns.
					i(succeeded);
				}
			}
			finally
			{
				// The file list from CollectSourceFiles goes through pW.e on every path.
				object released = files;
				pW.e(ref released);
				files = (SBStringList.TElStringList)released;
			}
		}

		/// <summary>
		/// Adds one signature to the container already opened in gcu. It runs the same
		/// signature-type, level and certificate checks as SignNew, but skips the input and output
		/// file checks and does not save. signedInSession is set only after AddSignatureToContainer
		/// returns, which blocks a second signing, timestamping or upgrade in this session.
		/// </summary>
		protected void SignOpened(bool external)
		{
			externalSigning = external;
			if (!gcy)
			{
				pW.R(1048579, "The document is not opened");
			}

			if (signedInSession)
			{
				pW.R(16777223, "The document has already been signed once during this session");
			}

			if ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astUnknown)
			{
				pW.R(1048578, "The signature type is not set");
			}

			if (((DDY)b()).a == 0 && (SBASiCContainer.TSBASiCSignatureType)b().gcs != SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				pW.R(1048578, "The level is not set");
			}

			if (((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astCAdES && !cT.yl(((DDY)b()).a)) || ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astXAdES && !cT.yg(((DDY)b()).a)))
			{
				pW.R(1048578, "The selected level cannot be used with the signature type");
			}

			if (external && (SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				pW.R(1048578, "The operation is not supported for this signature type");
			}

			if (!externalSigning && (SBASiCContainer.TSBASiCSignatureType)b().gcs != SBASiCContainer.TSBASiCSignatureType.astTimestamp)
			{
				if (emu == null || emu.ms() == null)
				{
					pW.R(1048578, "Certificate is required");
				}

				if (!emu.ms().PrivateKeyExists)
				{
					pW.R(1048581, "The certificate does not have an associated private key");
				}
			}

			// Source data given at this point is added to the opened container just before it is
			// signed.
			bool hasInput = !SBStrUtils.__Global.StringIsEmpty(ejy) || ejz != null || ((eka == null) ? 0 : eka.Length) > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					AddSourceFiles(files);
					AddSignatureToContainer();
					signedInSession = true;
				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.lh(ex);
				}
			}
			finally
			{
				object released = files;
				pW.e(ref released);
				files = (SBStringList.TElStringList)released;
			}
		}

		/// <summary>
		/// Adds each entry from CollectSourceFiles to gcu. A nonempty string is a file path. The
		/// empty marker adds the stream if set, otherwise the byte array, both under sourceName.
		/// Blank entries with neither input add nothing.
		/// </summary>
		protected void AddSourceFiles(SBStringList.TElStringList files)
		{
			int lastIndex = files.Count - 1;
			for (int index = 0; index <= lastIndex; index++)
			{
				int nameLength = (sourceName == null) ? 0 : sourceName.Length;
				if (!SBStrUtils.__Global.StringIsEmpty(files[index]))
				{
					gcu.Add(files[index]);
				}
				else if (sourceStream != null && nameLength > 0)
				{
					gcu.Add(sourceStream, sourceName);
				}
				else if (((sourceBytes == null) ? 0 : sourceBytes.Length) > 0 && nameLength > 0)
				{
					gcu.Add(sourceBytes, 0, sourceBytes.Length, sourceName);
				}
			}
		}

		/// <summary>
		/// Adds one new signature of the configured type to gcu, together with a manifest when
		/// manifests are enabled (gda) and the manifest mode calls for one. The digest comes from
		/// b().eny, and references use refHashAlgorithm when it is set, otherwise the same digest.
		/// Entries named "mimetype" or "META-INF", or whose path starts with "META-INF", are never
		/// referenced.
		/// </summary>
		protected void AddSignatureToContainer()
		{
			SBASiCContainer.TElASiCManifest manifest = null;
			((cm)this).u(false);
			int hashAlgorithm = DJz.dO(b().eny);
			int referenceHashAlgorithm;
			if (!pW.J(refHashAlgorithm))
			{
				referenceHashAlgorithm = DJz.dO(refHashAlgorithm);
			}
			else
			{
				referenceHashAlgorithm = hashAlgorithm;
			}

			SBStringList.TElStringList referencedPaths = new SBStringList.TElStringList();
			try
			{
				// Paths already covered by any existing manifest. Modes other than "always" and
				// "auto" use them to add only new entries.
				int lastManifest = gcu.ManifestCount - 1;
				for (int manifestIndex = 0; manifestIndex <= lastManifest; manifestIndex++)
				{
					int lastReference = gcu.get_Manifests(manifestIndex).ReferenceCount - 1;
					for (int referenceIndex = 0; referenceIndex <= lastReference; referenceIndex++)
					{
						referencedPaths.Add(gcu.get_Manifests(manifestIndex)[referenceIndex].Entry.Path);
					}
				}

				// "always" and "auto" behave the same here: a manifest is made and lists every
				// data entry. "never" makes none. Any other value, such as "missing", makes one
				// only if some data entry is not yet referenced. For example, with a.txt already
				// in a manifest and b.txt newly added, "auto" lists both and "missing" lists only
				// b.txt.
				bool referenceAllEntries = pW.x(manifestHandlingMode, "always") || pW.x(manifestHandlingMode, "auto");
				bool includeManifest;
				int lastEntry;
				SBArcZip.TElZipArchiveDirectoryEntry entry;
				if (referenceAllEntries)
				{
					includeManifest = true;
				}
				else if (pW.x(manifestHandlingMode, "never"))
				{
					includeManifest = false;
				}
				else
				{
					includeManifest = false;
					lastEntry = gcu.Directory.EntriesCount - 1;
					for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
					{
						entry = gcu.Directory[entryIndex];
						if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && referencedPaths.IndexOf(entry.Path) < 0)
						{
							includeManifest = true;
							break;
						}
					}
				}

				if ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astCAdES)
				{
					SBASiCContainer.TElASiCCAdESSignature cadesSignature = gcu.AddCAdESSignature();
					// The new entry is signed with the certificate from emu.ms() and the chain
					// storage emx; its digest algorithm is set through the index AddSignatureEntry
					// returns.
					int entryNumber = cadesSignature.AddSignatureEntry((SBX509.TElX509Certificate)emu.ms(), (SBCustomCertStorage.TElCustomCertStorage)emx);
					cadesSignature.CMSMessage[entryNumber].DigestAlgorithm = hashAlgorithm;
					// A CAdES manifest is created only with gda set; without it, the signature
					// carries no manifest.
					if (gda && includeManifest)
					{
						manifest = gcu.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
						manifest.HashAlgorithm = referenceHashAlgorithm;
						lastEntry = gcu.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = gcu.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && (referenceAllEntries || referencedPaths.IndexOf(entry.Path) < 0))
							{
								this.rl("AddReference", entry.Path);
								manifest.AddReference(entry, refMimeType);
							}
						}

						// Linking the manifest to the signature makes the CAdES signature cover
						// the manifest, and through it the listed entries.
						manifest.Signature = cadesSignature;
					}

				}
				else if ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astXAdES)
				{
					// The signature entry just added is the last one, and the references are
					// attached to it below.
					SBASiCContainer.TElASiCXAdESSignature xadesSignature = gcu.AddXAdESSignature((SBX509.TElX509Certificate)emu.ms(), (SBCustomCertStorage.TElCustomCertStorage)emx, DXz.G((SBX509.TElX509Certificate)emu.ms(), hashAlgorithm, false), referenceHashAlgorithm);
					SBASiCContainer.TElASiCXAdESSignatureEntry signatureEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
					// Without gda, no data references are added here for XAdES.
					if (gda)
					{
						if (includeManifest)
						{
							manifest = gcu.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							manifest.HashAlgorithm = referenceHashAlgorithm;
						}

						lastEntry = gcu.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = gcu.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF"))
							{
								// The manifest gets only the entries chosen by the mode, while the
								// XAdES entry itself references every data entry directly.
								if (manifest != null && (referenceAllEntries || referencedPaths.IndexOf(entry.Path) < 0))
								{
									this.rl("AddReference", entry.Path);
									manifest.AddReference(entry, refMimeType);
								}

								signatureEntry.AddReference(entry);
							}
						}

						if (manifest != null)
						{
							manifest.Signature = xadesSignature;
						}
					}

				}
				else if ((SBASiCContainer.TSBASiCSignatureType)b().gcs == SBASiCContainer.TSBASiCSignatureType.astTimestamp && !SBStrUtils.__Global.StringIsEmpty(emm))
				{
					// A timestamp-only signature is added only when emm is nonempty; otherwise
					// none of the branches adds anything.
					SBASiCContainer.TElASiCTimestamp timestamp = gcu.AddTimestamp(aW());
					if (gda && includeManifest)
					{
						manifest = gcu.AddManifest();
						manifest.HashAlgorithm = referenceHashAlgorithm;
						lastEntry = gcu.Directory.EntriesCount - 1;
						for (int entryIndex = 0; entryIndex <= lastEntry; entryIndex++)
						{
							entry = gcu.Directory[entryIndex];
							if (!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype") && !SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF") && !SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF") && (referenceAllEntries || referencedPaths.IndexOf(entry.Path) < 0))
							{
								this.rl("AddReference", entry.Path);
								manifest.AddReference(entry, refMimeType);
							}
						}

						manifest.Signature = timestamp;
					}

				}
			}
			finally
			{
				// The referenced-path list goes through pW.e even if adding the signature fails.
				object released = referencedPaths;
				pW.e(ref released);
				referencedPaths = (SBStringList.TElStringList)released;
			}

		}

		/// <summary>
		/// Forwards a timestamp request to the owning DSu, if the constructor stored one in ejw.
		/// </summary>
		protected override void v(string _p0, string _p1, string[] _p2, bool[] _p3)
		{
			if (ejw != null)
			{
				(ejw as DSu).FireTimestampRequest(_p0, _p1, _p2, _p3);
			}

		}

		/// <summary>
		/// Forwards an external signing request to the owning DSu. ExternalSignHash reads the reply
		/// back from signedData after this call.
		/// </summary>
		protected override void h(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (ejw != null)
			{
				(ejw as DSu).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
			}

		}

		/// <summary>
		/// While a CAdES processor is configured, a prepared validator goes to L and emd.m instead
		/// of the base handling.
		/// </summary>
		protected override void yT(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			if (cadesProcessorActive)
			{
				L(validator);
				emd.m(validator);
			}
			else
			{
				base.yT(validator, certificate);
			}

		}

		/// <summary>
		/// While a CAdES processor is configured, validator results go to enf.J and emd.Y instead
		/// of the base handling.
		/// </summary>
		protected override void M(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			if (cadesProcessorActive)
			{
				enf.J(validator, validity, reason);
				emd.Y(validator);
			}
			else
			{
				base.M(validator, certificate, validity, reason);
			}

		}

		/// <summary>
		/// Signs a hash through the owner's external-sign event and returns the signature bytes.
		/// When processor is null, hashAlgorithm and parameters stay empty.
		/// </summary>
		protected byte[] ExternalSignHash(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
		{
			try
			{
				string parameters = "";
				string hashAlgorithm = "";
				if (processor != null)
				{
					hashAlgorithm = ene.Gx();
					// InputIsHash=0 when the hash is computed externally (the data sent is not a
					// hash), otherwise 1. For example, no external hashing and no PSS gives
					// "InputIsHash=1;Scheme=PKCS1".
					if (processor.RemoteSigningParams.ExternalHashCalculation)
					{
						parameters = "InputIsHash=0";
					}
					else
					{
						parameters = "InputIsHash=1";
					}

					// For PSS, DJz.aT appends further parameters derived from the signing
					// certificate.
					if (processor.Signature.UsePSS)
					{
						parameters += ";Scheme=PSS";
						parameters += DJz.aT(emu.ms());
					}
					else
					{
						parameters += ";Scheme=PKCS1";
					}

				}

				int hashLength = (hash == null) ? 0 : hash.Length;
				string data;
				// When emy.DI() is 3 or 4, the encoded hash is wrapped by DJz.b before sending and
				// the reply is unwrapped by DJz.V. For other modes, the raw encoded data is sent
				// and read back directly.
				if (emy.DI() == 3 || emy.DI() == 4)
				{
					data = DJz.b(emy, "", hashAlgorithm, parameters, pW.V(hash, 0, hashLength));
				}
				else
				{
					data = pW.V(hash, 0, hashLength);
				}

				// h passes this array to FireExternalSign, and the reply is read back from it
				// after the call.
				string[] signedData = pW.Wi("");
				h("", hashAlgorithm, parameters, data, signedData);
				if (emy.DI() == 3 || emy.DI() == 4)
				{
					return cT.yj(DJz.V(emy, pW.Wu(signedData)));
				}
				else
				{
					return cT.yj(pW.Wu(signedData));
				}

			}
			catch (Exception ex)
			{
				// If DefaultExceptionHandler returns true, the exception is rethrown; otherwise
				// the result is the value of pW.ar().
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}

				return pW.ar();
			}
		}

		/// <summary>
		/// Handles the container's prepare-XAdES event. For external signing, it switches the XML
		/// signer to remote PKCS#1 signing through G. It then reports each reference, applies
		/// xmlRefId, and configures the XAdES signer, with hooks before and after the
		/// configuration.
		/// </summary>
		protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			if (externalSigning)
			{
				// Only method 0 (PKCS#1) is accepted for XAdES; CAdES in SetupCAdESProcessor also
				// accepts CMS.
				if (Il().DJ() == 0)
				{
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					pW.R(1048578, "Unsupported async sign method");
				}

				signer.RemoteSigningParams.ExternalHashCalculation = emy.Da();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(G);
			}

			int lastReference = signer.References.Count - 1;
			for (int index = 0; index <= lastReference; index++)
			{
				this.rl("AddXMLReference", signer.References.get_ReferenceDefault(index).URI);
				// When xmlRefId is set, every reference on the signer gets that same ID.
				int idLength = (xmlRefId == null) ? 0 : xmlRefId.Length;
				if (idLength > 0)
				{
					signer.References.get_ReferenceDefault(index).ID = xmlRefId;
				}
			}

			// This hook runs before the XAdES configuration; the XAdESSigner hook at the end sees
			// the configured signer.
			k(0, string.Concat(ejx, ".BeforeSign.XMLSigner"), signer);
			ene.Gi();
			// Sets w_ to 3 and runs u(true) and V() before o configures the XAdES signer with the
			// digest from eny.
			b().w_ = 3;
			((cm)this).u(true);
			((cm)this).V();
			o(xadesSigner, b().eny);
			k(0, string.Concat(ejx, ".BeforeSign.XAdESSigner"), xadesSigner);
		}

		/// <summary>
		/// Handles the container's before-XAdES-sign event. It starts asynchronous generation when
		/// requested, runs G and u on the signer, and may add a DataObjectFormat for each
		/// reference.
		/// </summary>
		protected void HandleBeforeXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			// Async generation is switched on before G and u run.
			if (asyncSigning)
			{
				signer.GenerateSignatureAsync();
			}

			G(signer);
			u(signer);
			DSV signatureInfo = (DSV)enf;
			// DataObjectFormats are added only when enf's b list is empty and cT.yI accepts the
			// level, so existing formats are not duplicated.
			if (xadesSigner != null && ((DDY)signatureInfo).b.Count == 0 && cT.yI(((DDY)signatureInfo).a))
			{
				int lastReference = signer.References.Count - 1;
				for (int index = 0; index <= lastReference; index++)
				{
					SBXMLSec.TElXMLReference reference = signer.References[index];
					// A DataObjectFormat points at its reference by ID, so a missing ID is filled
					// with "Reference-" plus a random number below 2147483647, such as
					// "Reference-81234".
					if (SBStrUtils.__Global.StringIsEmpty(reference.ID))
					{
						reference.ID = string.Concat("Reference-", pW.Wb((long)SBRandom.__Global.SBRndGenerate(2147483647U)));
					}

					SBXMLAdES.TElXMLDataObjectFormat dataObjectFormat = new SBXMLAdES.TElXMLDataObjectFormat(xadesSigner.XAdESVersion);
					xadesSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(dataObjectFormat);
					dataObjectFormat.ObjectReference = string.Concat("#", reference.ID);
					this.rl("AddDataObjectFormat", reference.URI);
					// The MIME type is refMimeType escaped for XML, or "application/octet-stream"
					// when refMimeType is not set.
					if (!pW.J(refMimeType))
					{
						dataObjectFormat.MimeType = SBXMLUtils.__Global.StringToXMLString(refMimeType);
					}
					else
					{
						dataObjectFormat.MimeType = "application/octet-stream";
					}
				}

			}

		}

		/// <summary>
		/// Handles the container's external XAdES event during async signing. It builds the request
		/// parameters and key credentials, makes the signature enveloped, and stores the state
		/// returned by InitiateAsyncSign in asyncState for P to serialize.
		/// </summary>
		protected void HandleExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement signatureNode)
		{
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
			try
			{
				SBDC.TSBDCAsyncSignMethod signMethod;
				// Only method 0 is supported; the assignment after the pW.R call keeps signMethod
				// definitely assigned.
				if (emy.DJ() == 0)
				{
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}
				else
				{
					pW.R(1048578, "Unsupported async sign method");
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}

				// A nonempty emy.q is sent as the "neocps" request parameter.
				string policy = emy.q;
				int policyLength = (policy == null) ? 0 : policy.Length;
				if (policyLength > 0)
				{
					parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(emy.q), 0);
				}

				handler.KeyID = emy.H();
				handler.KeySecret = emy.z();
				parameters.AsyncSignMethod = signMethod;
				parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				parameters.SecurityParameters.SignatureHandler = handler;
				parameters.SecurityParameters.UseAuthenticatedRequests = true;
				parameters.SecurityParameters.HashAlgorithm = emy.eyc;
				parameters.PublicKeyAlgorithm = emy.eyd;
				parameters.DocumentID = emy.Df();
				signer.SignatureType = SBXMLSig.TSBXMLSignatureType.xstEnveloped;
				SBXMLCore.TElXMLDOMNode node = signatureNode;
				asyncState = signer.InitiateAsyncSign(parameters, ref node, SBStrUtils.__Global.StrToUTF8(emy.DD()));
			}
			finally
			{
				// The parameters and handler go through pW.e once the request state has been
				// created.
				object released = parameters;
				pW.e(ref released);
				parameters = (SBDCSec.TElDCParameters)released;
				released = handler;
				pW.e(ref released);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)released;
			}
		}

		/// <summary>
		/// Handles the container's external CAdES event. It runs a fresh processor over the CMS
		/// signature and creates the configured level, either locally (including the remote-hash
		/// path when externalSigning is set) or as an async request saved in asyncState.
		/// </summary>
		protected void HandleExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
		{
			DSV signatureInfo = (DSV)ene;
			SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
			SBDCSec.TElDCParameters parameters = null;
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				// Remote signing mode follows externalSigning, so an external call routes the hash
				// through HandleCAdESRemoteSign.
				SetupCAdESProcessor(processor, externalSigning);
				// The signing time is taken from the component settings rather than from the clock
				// at this point.
				signature.SigningTime = ((cW)b()).l;
				SBTSPClient.TElCustomTSPClient tspClient;
				// A TSP client is created only when emm is nonempty. Levels that need a timestamp
				// otherwise get null.
				if (!pW.J(emm))
				{
					tspClient = aW();
				}
				else
				{
					tspClient = null;
				}

				k(0, ejx + ".BeforeSign.SignatureProcessor", processor);
				k(0, ejx + ".BeforeSign.CMSSignature", signature);
				byte[] contentTypeOid;
				// An empty contentType or policy ID gives an empty OID rather than a parsed one.
				if (SBStrUtils.__Global.StringIsEmpty(contentType))
				{
					contentTypeOid = SBUtils.__Global.EmptyArray();
				}
				else
				{
					contentTypeOid = SBStrUtils.__Global.StrToOID(contentType);
				}

				byte[] policyOid;
				if (SBStrUtils.__Global.StringIsEmpty(signatureInfo.Gz()))
				{
					policyOid = SBUtils.__Global.EmptyArray();
				}
				else
				{
					policyOid = SBStrUtils.__Global.StrToOID(signatureInfo.Gz());
				}

				// The async path supports only BES, EPES, BaselineB, ExtendedBES and ExtendedEPES;
				// every other level reaches the default branch.
				if (asyncSigning)
				{
					SBDC.TSBDCAsyncSignMethod signMethod;
					if (emy.DJ() == 1)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					}
					else if (emy.DJ() == 0)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					else
					{
						pW.R(1048578, "Unsupported async sign method");
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}

					handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					parameters = new SBDCSec.TElDCParameters();
					string policy = emy.q;
					int policyLength = (policy == null) ? 0 : policy.Length;
					if (policyLength > 0)
					{
						parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(emy.q), 0);
					}

					handler.KeyID = emy.H();
					handler.KeySecret = emy.z();
					parameters.AsyncSignMethod = signMethod;
					parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					parameters.SecurityParameters.SignatureHandler = handler;
					parameters.SecurityParameters.UseAuthenticatedRequests = true;
					parameters.SecurityParameters.HashAlgorithm = emy.eyc;
					parameters.PublicKeyAlgorithm = emy.eyd;
					parameters.DocumentID = emy.Df();
					// EPES variants also receive the policy hash (algorithm from eoa) and the
					// policy fields of the signature info.
					switch ((int)((DDY)b()).a)
					{
						case LevelBES:
						{
							asyncState = processor.CreateBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							break;
						}

						case LevelEPES:
						{
							asyncState = processor.CreateEPESAsync(certificate, chain, policyOid, DJz.dO(signatureInfo.eoa), signatureInfo.enz, signatureInfo.C, signatureInfo.eod, signatureInfo.eoc, ((cW)signatureInfo).a, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							break;
						}

						case LevelBaselineB:
						{
							asyncState = processor.CreateBaselineBAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							break;
						}

						case LevelExtendedBES:
						{
							asyncState = processor.CreateExtendedBESAsync(certificate, chain, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							break;
						}

						case LevelExtendedEPES:
						{
							asyncState = processor.CreateExtendedEPESAsync(certificate, chain, policyOid, DJz.dO(signatureInfo.eoa), signatureInfo.enz, signatureInfo.C, signatureInfo.eod, signatureInfo.eoc, ((cW)signatureInfo).a, contentTypeOid, parameters, SBStrUtils.__Global.StrToUTF8(emy.DD()));
							break;
						}

						default:
						{
							pW.R(28311567, "Unsupported signature level");
							break;
						}
					}
				}
				else
				{
					// Synchronous creation supports every level constant. The same TSP client
					// serves both timestamp arguments where two are taken.
					switch ((int)((DDY)b()).a)
					{
						case LevelBES:
						{
							processor.CreateBES(certificate, chain, contentTypeOid);
							break;
						}

						case LevelEPES:
						{
							processor.CreateEPES(certificate, chain, contentTypeOid, policyOid, DJz.dO(signatureInfo.eoa), signatureInfo.enz, signatureInfo.C, signatureInfo.eod, signatureInfo.eoc, ((cW)signatureInfo).a);
							break;
						}

						case LevelT:
						{
							processor.CreateT(certificate, chain, contentTypeOid, tspClient);
							break;
						}

						case LevelC:
						{
							processor.CreateC(certificate, chain, contentTypeOid, tspClient, true);
							break;
						}

						case LevelXType1:
						{
							processor.CreateXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelXType2:
						{
							processor.CreateXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelXLType1:
						{
							processor.CreateXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelXLType2:
						{
							processor.CreateXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelBaselineB:
						{
							processor.CreateBaselineB(certificate, chain, contentTypeOid);
							break;
						}

						case LevelBaselineT:
						{
							processor.CreateBaselineT(certificate, chain, contentTypeOid, tspClient);
							break;
						}

						case LevelBaselineLT:
						{
							processor.CreateBaselineLT(certificate, chain, contentTypeOid, tspClient);
							break;
						}

						// BaselineLTA and ExtendedA are created without the content-type OID, and
						// BaselineLTA also without the chain storage.
						case LevelBaselineLTA:
						{
							processor.CreateBaselineLTA(certificate, tspClient, tspClient);
							break;
						}

						case LevelExtendedBES:
						{
							processor.CreateExtendedBES(certificate, chain, contentTypeOid);
							break;
						}

						case LevelExtendedEPES:
						{
							processor.CreateExtendedEPES(certificate, chain, contentTypeOid, policyOid, DJz.dO(signatureInfo.eoa), signatureInfo.enz, signatureInfo.C, signatureInfo.eod, signatureInfo.eoc, ((cW)signatureInfo).a);
							break;
						}

						case LevelExtendedT:
						{
							processor.CreateExtendedT(certificate, chain, contentTypeOid, tspClient);
							break;
						}

						case LevelExtendedC:
						{
							processor.CreateExtendedC(certificate, chain, contentTypeOid, tspClient, true);
							break;
						}

						case LevelExtendedXType1:
						{
							processor.CreateExtendedXType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelExtendedXType2:
						{
							processor.CreateExtendedXType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelExtendedXLType1:
						{
							processor.CreateExtendedXLType1(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelExtendedXLType2:
						{
							processor.CreateExtendedXLType2(certificate, chain, contentTypeOid, tspClient, tspClient);
							break;
						}

						case LevelExtendedA:
						{
							processor.CreateExtendedA(certificate, chain, tspClient, tspClient);
							break;
						}

						default:
						{
							pW.R(16777217, "Unsupported level");
							break;
						}
					}
				}

			}
			finally
			{
				// The redirect flag is cleared before the processor goes through pW.e, on every
				// path.
				EndCAdESProcessing(processor);
				object released = processor;
				pW.e(ref released);
				processor = (SBCAdES.TElCAdESSignatureProcessor)released;
				released = parameters;
				pW.e(ref released);
				parameters = (SBDCSec.TElDCParameters)released;
				released = handler;
				pW.e(ref released);
				handler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)released;
			}
		}

		/// <summary>
		/// Applies each of the 19 single-bit signing options, from 1 to 262144, to the CMS
		/// signature before signing; a null signature is ignored.
		/// </summary>
		protected void HandleCAdESBeforeSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage chain)
		{
			if (signature == null)
			{
				return;
			}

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
		/// Only a CAdES processor sender gives ExternalSignHash a processor; any other sender gives
		/// null, so the parameters are sent empty.
		/// </summary>
		protected void HandleCAdESRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			signedHash = ExternalSignHash((sender is SBCAdES.TElCAdESSignatureProcessor) ? ((SBCAdES.TElCAdESSignatureProcessor)sender) : null, hash);
		}

		#endregion
		#region Public properties
		/// <summary>
		/// Reads and writes the source file list as one text block; the setter replaces the whole
		/// list.
		/// </summary>
		public string L()
		{
			return sourceFiles.Text;
		}

		public void i(string value)
		{
			sourceFiles.Text = value;
		}

		public Stream K()
		{
			return sourceStream;
		}

		public void t(Stream value)
		{
			sourceStream = value;
		}

		public byte[] i()
		{
			return sourceBytes;
		}

		/// <summary>
		/// The stored array is what pW.Wh returns for value.
		/// </summary>
		public void f(byte[] value)
		{
			sourceBytes = pW.Wh(value);
		}

		public string t()
		{
			return sourceName;
		}

		public void Q(string value)
		{
			sourceName = value;
		}

		#endregion
		#region Public methods
		#region Config
		/// <summary>
		/// Reads this class's config names and converts them to text through yn().yB. ASiCOptions
		/// goes through DSY.Y first, and unknown names go to the base class.
		/// </summary>
		protected override string rp(string name)
		{
			if (pW.x(name, "ContentType"))
			{
				return yn().yB(contentType);
			}
			else if (pW.x(name, "GenerateMetaInfEntry"))
			{
				return yn().yB(generateMetaInfEntry);
			}
			else if (pW.x(name, "ASiCOptions"))
			{
				return yn().yB(DSY.Y(asicOptions));
			}
			else if (pW.x(name, "RefMimeType"))
			{
				return yn().yB(refMimeType);
			}
			else if (pW.x(name, "RefHashAlgorithm"))
			{
				return yn().yB(refHashAlgorithm);
			}
			else if (pW.x(name, "XmlRefID"))
			{
				return yn().yB(xmlRefId);
			}
			else if (pW.x(name, "ManifestHandlingMode"))
			{
				return yn().yB(manifestHandlingMode);
			}
			else if (pW.x(name, "UseArchivalTimestampV3"))
			{
				return yn().yB(useArchivalTimestampV3);
			}
			else
			{
				return base.rp(name);
			}

		}

		/// <summary>
		/// Sets this class's config names from text. GenerateMetaInfEntry and ASiCOptions take
		/// effect only on containers that aC creates afterwards.
		/// </summary>
		protected override void M(string name, string value)
		{
			if (pW.x(name, "ContentType"))
			{
				contentType = yn().G(value);
			}
			else if (pW.x(name, "GenerateMetaInfEntry"))
			{
				generateMetaInfEntry = yn().u(value);
			}
			else if (pW.x(name, "ASiCOptions"))
			{
				// DSY.V converts the text form of ASiCOptions, the reverse of DSY.Y in rp.
				asicOptions = DSY.V(yn().G(value));
			}
			else if (pW.x(name, "RefMimeType"))
			{
				refMimeType = yn().G(value);
			}
			else if (pW.x(name, "RefHashAlgorithm"))
			{
				refHashAlgorithm = yn().G(value);
			}
			else if (pW.x(name, "XmlRefID"))
			{
				xmlRefId = yn().G(value);
			}
			else if (pW.x(name, "ManifestHandlingMode"))
			{
				manifestHandlingMode = yn().G(value);
			}
			else if (pW.x(name, "UseArchivalTimestampV3"))
			{
				useArchivalTimestampV3 = yn().u(value);
			}
			else
			{
				base.M(name, value);
			}

		}

		/// <summary>
		/// Resets the base class first, then this class's own state.
		/// </summary>
		protected override void yk()
		{
			base.yk();
			ResetState();
		}

		/// <summary>
		/// Both f() and b() return ene viewed as DSV.
		/// </summary>
		public DSV f()
		{
			return (DSV)ene;
		}

		#endregion
		#region Init
		/// <summary>
		/// The list must exist before ResetState clears it, and asyncState is nulled first so
		/// ResetState skips its cleanup.
		/// </summary>
		public DSn(object owner, object context) : base(owner, context)
		{
			if (owner is DSu)
			{
				ejw = (DSu)owner;
			}

			// ejx prefixes every hook name, giving names such as
			// "ASiCSigner.BeforeSign.ASiCContainer".
			ejx = "ASiCSigner";
			emt = false;
			sourceFiles = new SBStringList.TElStringList();
			asyncState = null;
			ResetState();
		}

		/// <summary>
		/// The source list goes through pW.e before the base cleanup.
		/// </summary>
		public override void ys()
		{
			object released = sourceFiles;
			pW.e(ref released);
			sourceFiles = (SBStringList.TElStringList)released;
			base.ys();
		}

		#endregion
		#region Common methods
		/// <summary>
		/// Opens for editing. Calls pW.R when ejy, ejz or eka is set; otherwise calls u(gda) and
		/// sets gcy, which makes later operations use their Opened variants.
		/// </summary>
		public void Q()
		{
			bool hasInput = !SBStrUtils.__Global.StringIsEmpty(ejy) || ejz != null || ((eka == null) ? 0 : eka.Length) > 0;
			if (hasInput)
			{
				pW.R(1048578, "Either input filename or input stream should be specified, but not both");
			}

			((DSr)this).u(gda);
			gcy = true;
		}

		/// <summary>
		/// Adds a timestamp to the signature identified by signatureId. It requires Iq() to pass
		/// pW.J's check and picks the opened or new path from gcy.
		/// </summary>
		public void R(string signatureId, int timestampType)
		{
			if (pW.J(Iq()))
			{
				pW.R(1048578, "No timestamp server specified");
			}

			if (gcy)
			{
				TimestampOpened(signatureId, timestampType);
			}
			else
			{
				TimestampNew(signatureId, timestampType);
			}

		}

		/// <summary>
		/// Signs locally, using the opened container when gcy is true.
		/// </summary>
		public void m()
		{
			if (gcy)
			{
				SignOpened(false);
			}
			else
			{
				SignNew(false, false);
			}

		}

		/// <summary>
		/// Signs through the external-sign event, using the opened container when gcy is true.
		/// </summary>
		public void w()
		{
			if (gcy)
			{
				SignOpened(true);
			}
			else
			{
				SignNew(true, false);
			}

		}

		/// <summary>
		/// Starts asynchronous signing. It writes the container with the pending signature through
		/// SignNew and returns the async state serialized as text: JSON when emy.DI() is 4,
		/// otherwise XML. The state goes through pW.e afterwards, so the returned text is the only
		/// copy of it.
		/// </summary>
		public string P()
		{
			MemoryStream stream;
			object released;
			try
			{
				SignNew(false, true);
				stream = new MemoryStream();
				try
				{
					if (emy.DI() == 4)
					{
						asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
					}
					else
					{
						asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
					}

					return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
				}
				finally
				{
					released = stream;
					pW.e(ref released);
					stream = (MemoryStream)released;
				}

			}
			finally
			{
				released = asyncState;
				pW.e(ref released);
				asyncState = (SBDC.TElDCAsyncState)released;
			}

		}

		/// <summary>
		/// Completes asynchronous signing from the reply text. The container is created through aC
		/// and filled by G, and the pending signature must be its last one. The CMS signature or
		/// XML document is completed, then written through H(container, false) and closed. Calls
		/// pW.i in edit mode.
		/// </summary>
		public void m(string asyncReply)
		{
			if (gcy)
			{
				pW.i("Method not supported in edit mode");
			}

			// The reply is parsed with emy.Df() and, when emy.DI() is 4, as JSON; otherwise as
			// XML.
			SBDC.TElDCAsyncState state = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
			SBASiCContainer.TElASiCContainer container = aC();
			object released;
			try
			{
				G(container);
				if (container.ASiCSignatureCount <= 0)
				{
					pW.i("No signature found to complete the asynchronous signing");
				}

				try
				{
					// Only the last signature, and for CAdES only its last entry, is completed, so
					// the pending signature must have been added last.
					SBASiCContainer.TElASiCSignature signature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						SBCMS.TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
						k(0, string.Concat(ejx, ".BeforeCompleteSign.CMSSignature"), cmsSignature);
						cmsSignature.CompleteAsyncSign(state);
						k(0, string.Concat(ejx, ".AfterCompleteSign.CMSSignature"), cmsSignature);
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
							// The signing certificate comes from the async state. If there is one,
							// it becomes the signer's key data without a KeyValue element.
							certificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
							if (certificate != null)
							{
								keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
								keyData.IncludeKeyValue = false;
								keyData.Certificate = certificate;
								signer.KeyData = keyData;
							}

							k(0, string.Concat(ejx, ".BeforeCompleteAsyncSign.XMLSigner"), signer);
							signer.CompleteAsyncSign(xadesSignature.XMLDocument, state);
						}
						finally
						{
							released = signer;
							pW.e(ref released);
							signer = (SBXMLSig.TElXMLSigner)released;
							released = keyData;
							pW.e(ref released);
							keyData = (SBXMLSec.TElXMLKeyInfoX509Data)released;
							released = certificate;
							pW.e(ref released);
							certificate = (SBX509.TElX509Certificate)released;
						}

						xadesSignature.UpdateSignature();
					}
					else
					{
						pW.i("No signature found to complete the asynchronous signing");
					}

				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.b(ex, "Failed to sign data");
				}

				// The container is written and closed only after the completion step.
				H(container, false);
				container.Close();
			}
			finally
			{
				((cm)this).m();
				released = state;
				pW.e(ref released);
				state = (SBDC.TElDCAsyncState)released;
				released = container;
				pW.e(ref released);
				container = (SBASiCContainer.TElASiCContainer)released;
			}
		}

		/// <summary>
		/// Returns the additional data carried in an async reply, decoded from UTF-8, without
		/// touching any container; not allowed in edit mode.
		/// </summary>
		public string w(string asyncReply)
		{
			if (gcy)
			{
				pW.i("Method not supported in edit mode");
			}

			SBDC.TElDCAsyncState state = DDJ.x(asyncReply, emy.Df(), emy.DI() == 4);
			try
			{
				k(0, ejx + ".BeforeExtractAsyncData.AsyncState", state);
				byte[] additionalData = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(additionalData);
			}
			finally
			{
				object released = state;
				pW.e(ref released);
				state = (SBDC.TElDCAsyncState)released;
			}

		}

		/// <summary>
		/// Upgrades the signature identified by signatureId. upgradeKind holds the target level in
		/// its low byte; see UpgradeSignature.
		/// </summary>
		public void H(string signatureId, int upgradeKind)
		{
			if (gcy)
			{
				UpgradeOpened(signatureId, upgradeKind);
			}
			else
			{
				UpgradeNew(signatureId, upgradeKind);
			}

		}

		/// <summary>
		/// Adds the configured source data to the opened container without signing it.
		/// </summary>
		public void x()
		{
			if (!gcy)
			{
				pW.R(1048579, "The document is not opened");
			}

			bool hasInput = !SBStrUtils.__Global.StringIsEmpty(ejy) || ejz != null || ((eka == null) ? 0 : eka.Length) > 0;
			SBStringList.TElStringList files = CollectSourceFiles(hasInput);
			try
			{
				try
				{
					AddSourceFiles(files);
				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.lh(ex);
				}

				// The inputs are cleared once they are in the container, so a repeated call does
				// not add the same data again.
				sourceFiles.Clear();
				sourceStream = null;
				sourceBytes = pW.ar();
				sourceName = "";
			}
			finally
			{
				object released = files;
				pW.e(ref released);
				files = (SBStringList.TElStringList)released;
			}
		}

		#endregion
		#endregion
		#region Internal methods
		#region Properties
		/// <summary>
		/// Shortcut used throughout for the signature settings object returned by f().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public DSV b()
		{
			return f();
		}

		public override pu.wy yn()
		{
			return DSn.Jv.o;
		}

		#endregion
		#endregion
		#region Private methods
		#region Config
		/// <summary>
		/// Sets the option bit when b().R has it and clears it when only b().gct has it. With
		/// neither, the signature's existing value stays. For example, R = 4 and gct = 4 for option
		/// 4 still sets it, because R is checked first.
		/// </summary>
		private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature)
		{
			if ((b().R & option) == option)
			{
				signature.SigningOptions = signature.SigningOptions | option;
			}
			else if ((b().gct & option) == option)
			{
				signature.SigningOptions = signature.SigningOptions & ~option;
			}

		}

		#endregion
		#region General
		/// <summary>
		/// Adds one timestamp of the given type to the signature that signatureId resolves to in
		/// ena. It counts through the container's signatures entry by entry until the flat index is
		/// reached. enf points at that signature's info while the timestamp is added.
		/// </summary>
		private void AddTimestampToSignature(string signatureId, int timestampType)
		{
			// A negative index from ena.A leads to cT.m(), and then to the bounds check with pW.i.
			int signatureIndex = ena.A(cT.yv(signatureId));
			if (signatureIndex < 0)
			{
				cT.m();
			}

			if (signatureIndex < 0 || signatureIndex >= ena.get_Count())
			{
				pW.i("Index out of bounds");
			}

			bool done = false;
			try
			{
				// Every CAdES or XAdES entry and every timestamp counts as one position. For
				// signatures [CAdES with 2 entries, XAdES with 1] and index 2, the CAdES entries
				// take remaining from 2 to 0 and are skipped; the XAdES entry takes it to -1 and
				// is the target.
				int remaining = signatureIndex;
				int lastSignature = gcu.ASiCSignatureCount - 1;
				for (int index = 0; index <= lastSignature; index++)
				{
					SBASiCContainer.TElASiCSignature signature = gcu.get_ASiCSignatures(index);
					DSV signatureInfo;
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entry = 0; entry <= lastEntry; entry++)
						{
							remaining--;
							if (remaining >= 0)
							{
								continue;
							}

							signatureInfo = ((DSr)this).f().G(signatureIndex);
							enf = signatureInfo;
							try
							{
								SBCMS.TElCMSSignature cmsSignature = cadesSignature[entry].Signature;
								SBTSPClient.TElCustomTSPClient tspClient = aW();
								int result = 0;
								// Types 3 and 5 add a signature and a content timestamp; 4, 6, 7,
								// 8 and 9 add ESC, certificates-and-CRLs, archive, archive2 and
								// archive3 validation timestamps.
								switch (timestampType)
								{
									case 3:
									{
										result = cmsSignature.AddTimestamp(tspClient);
										break;
									}

									case 5:
									{
										result = cmsSignature.AddContentTimestamp(tspClient);
										break;
									}

									case 4:
									{
										result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
										break;
									}

									case 6:
									{
										result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
										break;
									}

									case 7:
									{
										result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
										break;
									}

									case 8:
									{
										result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
										break;
									}

									case 9:
									{
										result = cmsSignature.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
										break;
									}

									default:
									{
										pW.R(1048578, "Invalid timestamp type");
										break;
									}

								}

								// A nonzero result from the CMS call goes to pW.J with the code
								// formatted by pW.c into the message.
								if (result != 0)
								{
									pW.J(28311555, "Timestamping failed: 0x{0}", new object[] { pW.c(result, 5) });
								}

								cadesSignature.UpdateSignature();
							}
							finally
							{
								// enf goes back to ene on every path, so later steps work on the
								// component's own settings again.
								enf = ene;
							}

							done = true;
							break;
						}

					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entry = 0; entry <= lastEntry; entry++)
						{
							remaining--;
							if (remaining >= 0)
							{
								continue;
							}

							signatureInfo = ((DSr)this).f().G(signatureIndex);
							// The signature info at this index must pass cT.yg, the XAdES level
							// check.
							if (!cT.yg(signatureInfo.y))
							{
								pW.R(1048579, "The signature is not a XAdES signature");
							}

							enf = signatureInfo;
							try
							{
								L((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entry].XAdESProcessor);
								L((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entry].XAdESProcessor, (DDY)signatureInfo, timestampType);
								xadesSignature.UpdateSignature();
							}
							finally
							{
								enf = ene;
							}

							done = true;
							break;
						}

					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						// Timestamps count as one position but cannot themselves be the target.
						remaining--;
						if (remaining < 0)
						{
							pW.i("Timestamping failed");
						}
					}

					if (done)
					{
						break;
					}
				}

			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Timestamping failed");
			}

			// done stays false when the index runs past the last entry.
			if (!done)
			{
				pW.i("Index out of bounds");
			}

		}

		/// <summary>
		/// Timestamps a signature in one pass from input to output, with the same preparation and
		/// finish as SignNew but starting with J().
		/// </summary>
		private void TimestampNew(string signatureId, int timestampType)
		{
			bool succeeded = false;
			try
			{
				J();
				try
				{
					D();
					((DSr)this).t();
					if (emt && ena.get_Count() > 0)
					{
						S();
					}

					V();
					AddTimestampToSignature(signatureId, timestampType);
					H(gcu, false);
					succeeded = true;
				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.lh(ex);
				}
			}
			finally
			{
				((cm)this).m();
				i(succeeded);
			}
		}

		/// <summary>
		/// Timestamps a signature in the opened container. It refuses once the session has signed,
		/// and does not itself set signedInSession.
		/// </summary>
		private void TimestampOpened(string signatureId, int timestampType)
		{
			if (!gcy)
			{
				pW.R(1048579, "The document is not opened");
			}

			if (signedInSession)
			{
				pW.R(16777223, "The document has already been signed once during this session");
			}

			try
			{
				AddTimestampToSignature(signatureId, timestampType);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.lh(ex);
			}
		}

		/// <summary>
		/// Upgrades the signature that signatureId resolves to, using the same flat counting as
		/// AddTimestampToSignature. CAdES entries are upgraded through a configured processor, and
		/// the validation results are stored back into the signature info. XAdES entries go to Q
		/// with the target level and the flag bits.
		/// </summary>
		private void UpgradeSignature(string signatureId, int upgradeKind)
		{
			int signatureIndex = ena.A(cT.yv(signatureId));
			if (signatureIndex < 0)
			{
				cT.m();
			}

			if (signatureIndex < 0 || signatureIndex >= ena.get_Count())
			{
				pW.i("Index out of bounds");
			}

			// The target level is the low byte of upgradeKind; bits 8 to 10 (mask 1792) are extra
			// flags used only for XAdES. For example, 260 (256 + 4) targets BaselineLT, and XAdES
			// receives 4 | 256 = 260.
			int targetLevel = upgradeKind & 255;
			bool done = false;
			try
			{
				int remaining = signatureIndex;
				int lastSignature = gcu.ASiCSignatureCount - 1;
				for (int index = 0; index <= lastSignature; index++)
				{
					SBASiCContainer.TElASiCSignature signature = gcu.get_ASiCSignatures(index);
					DSV signatureInfo;
					if (signature is SBASiCContainer.TElASiCCAdESSignature)
					{
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = signature as SBASiCContainer.TElASiCCAdESSignature;
						int lastEntry = cadesSignature.SignatureEntryCount - 1;
						for (int entry = 0; entry <= lastEntry; entry++)
						{
							remaining--;
							if (remaining >= 0)
							{
								continue;
							}

							signatureInfo = ((DSr)this).f().G(signatureIndex);
							enf = signatureInfo;
							try
							{
								SBCMS.TElCMSSignature cmsSignature = cadesSignature[entry].Signature;
								// These target levels add validation data. When r_ is nonzero, the
								// signature is validated first and any exception from that step is
								// ignored.
								bool needsValidation = targetLevel == LevelC || targetLevel == LevelExtendedC || targetLevel == LevelXType1 || targetLevel == LevelXType2 || targetLevel == LevelXLType1 || targetLevel == LevelXLType2 || targetLevel == LevelExtendedXType1 || targetLevel == LevelExtendedXType2 || targetLevel == LevelExtendedXLType1 || targetLevel == LevelExtendedXLType2 || targetLevel == LevelBaselineLT || targetLevel == LevelBaselineLTA || targetLevel == LevelExtendedA;
								if (signatureInfo.r_ != 0 && needsValidation)
								{
									try
									{
										gcu.Validate((SBASiCContainer.TElASiCSignature)cadesSignature);
									}
									catch (Exception)
									{
									}

								}

								SBTSPClient.TElCustomTSPClient tspClient;
								// The TSP client exists only when Iq() passes pW.J's check;
								// otherwise null is passed to the upgrade.
								if (!pW.J(Iq()))
								{
									tspClient = aW();
								}
								else
								{
									tspClient = null;
								}

								SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
								try
								{
									SetupCAdESProcessor(processor, false);
									SBTSPClient.TElCustomTSPClient signatureTspClient;
									// When processor.IsT() is true, the first TSP argument of the
									// C, X, XL, LT, LTA and A upgrades is null; UpgradeToT always
									// gets tspClient.
									if (processor.IsT())
									{
										signatureTspClient = null;
									}
									else
									{
										signatureTspClient = tspClient;
									}

									switch (targetLevel)
									{
										case LevelBaselineT:
										case LevelT:
										case LevelExtendedT:
										{
											processor.UpgradeToT(tspClient);
											break;
										}

										case LevelC:
										case LevelExtendedC:
										{
											processor.UpgradeToC(signatureTspClient, true);
											break;
										}

										case LevelXType1:
										case LevelExtendedXType1:
										{
											processor.UpgradeToXType1(signatureTspClient, tspClient);
											break;
										}

										case LevelXType2:
										case LevelExtendedXType2:
										{
											processor.UpgradeToXType2(signatureTspClient, tspClient);
											break;
										}

										case LevelXLType1:
										case LevelExtendedXLType1:
										{
											processor.UpgradeToXLType1(signatureTspClient, tspClient);
											break;
										}

										case LevelXLType2:
										case LevelExtendedXLType2:
										{
											processor.UpgradeToXLType2(signatureTspClient, tspClient);
											break;
										}

										case LevelBaselineLT:
										{
											processor.UpgradeToBaselineLT(signatureTspClient);
											break;
										}

										case LevelBaselineLTA:
										{
											processor.UpgradeToBaselineLTA(signatureTspClient, tspClient);
											break;
										}

										case LevelExtendedA:
										{
											processor.UpgradeToExtendedA(signatureTspClient, tspClient);
											break;
										}

										default:
										{
											pW.R(1048577, "Unsupported signature level");
											break;
										}
									}

									// The validator log, validity and reason of the upgrade are
									// copied into the signature info through DJz.yO and DJz.yE.
									signatureInfo.ent = cmsSignature.LastValidatorLog;
									signatureInfo.enq = DJz.yO(cmsSignature.LastValidatorValidity);
									signatureInfo.enr = DJz.yE(cmsSignature.LastValidatorReason);
								}
								finally
								{
									// The processor flag is cleared and the processor goes through
									// pW.e before UpdateSignature writes the result into the
									// container.
									EndCAdESProcessing(processor);
									object released = processor;
									pW.e(ref released);
									processor = (SBCAdES.TElCAdESSignatureProcessor)released;
								}

								cadesSignature.UpdateSignature();
							}
							finally
							{
								enf = ene;
							}

							done = true;
							break;
						}

					}
					else if (signature is SBASiCContainer.TElASiCXAdESSignature)
					{
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = signature as SBASiCContainer.TElASiCXAdESSignature;
						int lastEntry = xadesSignature.SignatureEntryCount - 1;
						for (int entry = 0; entry <= lastEntry; entry++)
						{
							remaining--;
							if (remaining >= 0)
							{
								continue;
							}

							signatureInfo = ((DSr)this).f().G(signatureIndex);
							if (!cT.yg(signatureInfo.y))
							{
								pW.R(1048579, "The signature is not a XAdES signature");
							}

							enf = signatureInfo;
							try
							{
								L((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entry].XAdESProcessor);
								((cm)this).V();
								try
								{
									// V() and m() bracket Q, so m() runs even when the XAdES
									// upgrade fails.
									Q((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entry].XAdESProcessor, (DDY)signatureInfo, targetLevel | upgradeKind & 1792);
								}
								finally
								{
									((cm)this).m();
								}

								xadesSignature.UpdateSignature();
							}
							finally
							{
								enf = ene;
							}

							done = true;
							break;
						}
					}
					else if (signature is SBASiCContainer.TElASiCTimestamp)
					{
						// As in timestamping, a timestamp entry counts as one position but cannot
						// be upgraded.
						remaining--;
						if (remaining < 0)
						{
							pW.i("Operation failed");
						}
					}

					if (done)
					{
						break;
					}
				}
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.b(ex, "Operation failed");
			}

			if (!done)
			{
				pW.i("Index out of bounds");
			}

		}

		/// <summary>
		/// Upgrades a signature in one pass from input to output, with the same preparation and
		/// finish as TimestampNew.
		/// </summary>
		private void UpgradeNew(string signatureId, int upgradeKind)
		{
			bool succeeded = false;
			try
			{
				J();
				try
				{
					D();
					((DSr)this).t();
					if (emt && ena.get_Count() > 0)
					{
						S();
					}

					V();
					UpgradeSignature(signatureId, upgradeKind);
					H(gcu, false);
					succeeded = true;
				}
				catch (pT)
				{
					throw;
				}
				catch (Exception ex)
				{
					lm.lh(ex);
				}
			}
			finally
			{
				((cm)this).m();
				i(succeeded);
			}
		}

		/// <summary>
		/// Upgrades a signature in the opened container. It refuses once the session has signed,
		/// and does not itself set signedInSession.
		/// </summary>
		private void UpgradeOpened(string signatureId, int upgradeKind)
		{
			if (!gcy)
			{
				pW.R(1048579, "The document is not opened");
			}

			if (signedInSession)
			{
				pW.R(16777223, "The document has already been signed once during this session");
			}

			try
			{
				UpgradeSignature(signatureId, upgradeKind);
			}
			catch (pT)
			{
				throw;
			}
			catch (Exception ex)
			{
				lm.lh(ex);
			}
		}

		#endregion
		#endregion
	}
}
