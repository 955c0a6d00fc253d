/*
 * Signs data into ASiC containers with a CAdES or XAdES signature or a standalone timestamp, and
 * timestamps or upgrades signatures already held in a container. a and X call SignOpened when G()
 * has set gho and SignNew otherwise; R always uses SignNew. Both paths gather inputs with
 * CollectInputFiles, add them with AddInputsToContainer and create the signature in
 * AddSignatureToContainer, whose container events (hooked in uO) reach
 * HandlePrepareXAdESSignature, HandleBeforeXAdESSign and HandleExternalCAdESSign. External runs
 * hand the hash out through u; asynchronous runs keep a pending request in asyncState, which R
 * serializes and G(string) later completes. s and M go through TimestampSignature and
 * UpgradeSignature, which briefly point eqe at the chosen signature's own settings, while flags
 * such as externalSigning, asyncSigning, processorActive and signedInSession carry per-call state
 * from the public methods into the event handlers.
 */
using System;
using System.IO;
using aN;

namespace velsaNo
{
	/// <summary>
	///The <b>ASiCSigner</b> component provides methods for adding an ASiC
	///signature to an existing input, or creating an ASiC container with a signature.
	///It can also be used to timestamp an existing signature.
	///</summary>
	/// <remarks>
	///The input files are placed into an ASiC container together with a CAdES or XAdES
	///signature or a timestamp token, depending on the signature type.
	///
	///The inputs are specified as a list of paths. Each entry can be an
	///existing file, or a file mask - in that case all matching files will be used as input files.
	///</remarks>
	[aU("ASiCSigner", 8193, "")]
	public class JNP : JNM
	{
		/// <summary>
		/// Error codes handed to aT.Ed (and ErrorTimestampFailed to aT.T) together with a message
		/// whenever one of the checks below fails; each method picks the code for the kind of
		/// failure, for example ErrorInvalidState when no document has been opened.
		/// </summary>
		private const int ErrorNotSupported = 1048577;
		private const int ErrorInvalidParameter = 1048578;
		private const int ErrorInvalidState = 1048579;
		private const int ErrorMissingKey = 1048581;
		private const int ErrorUnsupportedLevel = 16777217;
		private const int ErrorFileNotFound = 16777221;
		private const int ErrorFileExists = 16777222;
		private const int ErrorAlreadySigned = 16777223;
		private const int ErrorTimestampFailed = 28311555;
		private const int ErrorInvalidSignatureLevel = 28311567;

		/// <summary>
		/// Single bits of the signing option masks; SetupProcessor and ApplySigningOption test them
		/// against b().J, whose bits are switched on, and b().ghj, whose bits are switched off.
		/// </summary>
		private const int SigningOptionCertificateV2 = 128;
		private const int SigningOptionHighest = 262144;

		/// <summary>
		/// FileType value that CollectInputFiles accepts from a directory listing; entries of any
		/// other type that match a mask are left out.
		/// </summary>
		private const int VfsFileTypeFile = 1;

		/// <summary>
		/// Level codes compared with b().k or advanced.k; HandleExternalCAdESSign, UpgradeSignature
		/// and the asynchronous completion in G(string) switch on them to choose the processor
		/// method, so changing a value changes which method a configured level reaches.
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
		private const int LevelA = 16;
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
		/// Paths or wildcard masks set through D and expanded by CollectInputFiles; entries for
		/// which aT.a returns true are passed over there without error.
		/// </summary>
		protected SBStringList.TElStringList inputs;
		/// <summary>
		/// The stream and the byte array are only added when inputFileName is non-empty, and a set
		/// stream takes precedence over bytes in AddInputsToContainer.
		/// </summary>
		protected Stream inputStream;
		protected byte[] inputBytes;
		protected string inputFileName;
		/// <summary>
		/// Set only after a successful SignOpened and cleared by uO; while it is set, SignOpened,
		/// TimestampOpened and UpgradeOpened report ErrorAlreadySigned.
		/// </summary>
		protected bool signedInSession;
		/// <summary>
		/// True between SetupProcessor and ReleaseProcessor; Ei and p check it to send
		/// certificate-validator callbacks down the processor path instead of the base class.
		/// </summary>
		protected bool processorActive;
		protected string contentType;
		protected string refHashAlgorithm;
		protected string refMimeType;
		protected string xmlRefId;
		protected bool generateMetaInfEntry;
		/// <summary>
		/// Copied onto each container in uO; read and written as configuration text by EQ and S
		/// through the JNc conversions.
		/// </summary>
		protected int asicOptions;
		protected bool useArchivalTimestampV3;
		/// <summary>
		/// Filled by HandleExternalXAdESSign or the asynchronous branch of HandleExternalCAdESSign
		/// during SignNew, then serialized by R(), which passes it to aT.j afterwards; ResetState
		/// does the same with any leftover state.
		/// </summary>
		protected SBDC.TElDCAsyncState asyncState;
		/// <summary>
		/// Set at the start of SignNew and SignOpened and read by the container event handlers
		/// later in the same call, which is how those handlers choose between local, remote and
		/// asynchronous signing.
		/// </summary>
		protected bool asyncSigning;
		protected bool externalSigning;
		/// <summary>
		/// Compared in AddSignatureToContainer: "always" and "auto" reference every data entry,
		/// "never" creates no manifest, and any other text creates one only for entries that no
		/// existing manifest references.
		/// </summary>
		protected string manifestHandlingMode;
		/// <summary>
		/// Restores every per-operation setting to its default: inputs empty, in-memory input and
		/// names cleared, manifest mode "auto", archival timestamp v3 on and every other flag off.
		/// The constructor must create inputs before calling this, because the first step clears
		/// that list.
		/// </summary>
		private void ResetState()
		{
			this.inputs.Clear();
			if (asyncState != null)
			{
				object obj = asyncState; aT.j(ref obj); asyncState = (SBDC.TElDCAsyncState)obj;
			}
			this.inputStream = null;
			this.inputFileName = "";
			this.contentType = "";
			this.refHashAlgorithm = "";
			this.refMimeType = "";
			this.xmlRefId = "";
			this.manifestHandlingMode = "auto";
			this.inputBytes = aT.P();
			this.asicOptions = 0;
			this.asyncSigning = false;
			this.externalSigning = false;
			this.generateMetaInfEntry = false;
			this.processorActive = false;
			this.signedInSession = false;
			this.useArchivalTimestampV3 = true;
		}
		/// <summary>
		/// Takes the container from base.uO, applies this component's container settings and hooks
		/// the three container events, so XAdES preparation, XAdES pre-sign and external CAdES
		/// signing reach the handlers below. signedInSession is cleared here, so every newly
		/// created container allows one signing in an opened session. The store in base.epx is
		/// emptied and ((oU)this).e() is run; uA and the finally blocks of the signing, timestamp,
		/// upgrade and completion methods run ((oU)this).f().
		/// </summary>
		protected override SBASiCContainer.TElASiCContainer uO()
		{
			SBASiCContainer.TElASiCContainer container;
			container = base.uO();
			container.GenerateMetaInfEntry = this.generateMetaInfEntry;
			container.ASiCOptions = this.asicOptions;
			container.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(HandlePrepareXAdESSignature);
			container.OnBeforeXAdESSign += new SBASiCContainer.TSBASiCXAdESBeforeSignEvent(HandleBeforeXAdESSign);
			container.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(HandleExternalCAdESSign);
			base.eqd.lC();
			((oU)this).e();
			base.epx.Clear();
			this.signedInSession = false;
			return container;
		}
		protected override void uA()
		{
			((oU)this).f();
		}
		/// <summary>
		/// Copies the component's validation settings onto a CAdES processor and wires its
		/// validator and before-sign events. ForceSigningCertificateV2 is forced on when bit 128 is
		/// in b().J, forced off when it is only in b().ghj, and left at the processor default when
		/// it is in neither. With remote set, the signature type follows Jo().PI(): 1 gives CMS, 0
		/// gives PKCS#1, any other value is reported as ErrorInvalidParameter; the remote-sign
		/// event then goes to HandleRemoteSign. processorActive is raised last, so callers pair
		/// this with ReleaseProcessor in a finally block.
		/// </summary>
		protected void SetupProcessor(SBCAdES.TElCAdESSignatureProcessor processor, bool remote)
		{
			// Revocation checking is enabled for every nonzero o_.
			processor.PerformRevocationCheck = !(this.o_ == 0);
			processor.ForceCompleteChainValidation = base.eoc;
			processor.IgnoreChainValidationErrors = base.eod;
			processor.OfflineMode = base.eob;
			processor.GracePeriod = base.enz;
			if ((b().J & SigningOptionCertificateV2) == SigningOptionCertificateV2)
				processor.ForceSigningCertificateV2 = true;
			else if ((b().ghj & SigningOptionCertificateV2) == SigningOptionCertificateV2)
				processor.ForceSigningCertificateV2 = false;
			processor.UseArchivalTimestampV3 = this.useArchivalTimestampV3;
			// The highest option bit is only ever added here, never removed; HandleBeforeCAdESSign
			// later applies both masks bit by bit, this bit included.
			if ((b().J & SigningOptionHighest) == SigningOptionHighest)
				processor.Signature.SigningOptions = processor.Signature.SigningOptions | SigningOptionHighest;
			base.eqd.lC();
			((oU)this).e();
			processor.TrustedCertificates = base.enl;
			processor.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(I);
			processor.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(S);
			processor.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(HandleBeforeCAdESSign);
			if (remote)
			{
				if (Jo().PI() == 1)
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				else if (Jo().PI() == 0)
					processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					aT.Ed(ErrorInvalidParameter, "Unsupported async sign method");
				processor.RemoteSigningParams.ExternalHashCalculation = base.epy.Pq();
				processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(HandleRemoteSign);
				processor.RemoteSigningMode = true;
			}
			this.processorActive = true;
		}
		/// <summary>
		/// Only lowers processorActive; the caller passes the processor itself to aT.j afterwards.
		/// </summary>
		protected void ReleaseProcessor(SBCAdES.TElCAdESSignatureProcessor processor)
		{
			this.processorActive = false;
		}
		/// <summary>
		/// Expands the inputs list into concrete file paths and appends an empty string as a marker
		/// when in-memory data with a filename is present; AddInputsToContainer reads that marker.
		/// With allowEmpty false, an empty outcome is reported as ErrorInvalidParameter both before
		/// and after expansion, so a mask that matches nothing also fails. Callers pass allowEmpty
		/// true when emt, emu or emv supply an input container. On any failure the partly built
		/// list goes through aT.j before aT.Ed is called; otherwise the caller owns the returned
		/// list.
		/// </summary>
		protected SBStringList.TElStringList CollectInputFiles(bool allowEmpty)
		{
			// Only the raw settings are checked here. With no inputs and inputBytes set but
			// inputFileName empty, this check passes, yet no marker is added and the list stays
			// empty, so the second check reports the same error.
			if (!allowEmpty && (this.inputs.Count == 0) && ((this.inputBytes == null) || (this.inputBytes.Length == 0)) && (this.inputStream == null))
				aT.Ed(ErrorInvalidParameter, "No source data files");
			SBStringList.TElStringList files = new SBStringList.TElStringList();
			// Loop idiom used throughout: last is moved one past the final index and the do-while
			// stops when index reaches it, so an empty list skips the body entirely.
			int last = this.inputs.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					string path = inputs[index];
					if (!aT.a(path))
					{
						if ((SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0))
						{
							int separatorPos = SBStrUtils.__Global.StringLastIndexOf(path, ghl.PathSeparator);
							string directory, mask;
							if ((separatorPos >= 0))
							{
								directory = SBStrUtils.__Global.StringSubstring(path, 0, separatorPos + 1);
								mask = SBStrUtils.__Global.StringSubstring(path, separatorPos + 1);
							}
							else
							{
								directory = "";
								mask = path;
							}
							SBCustomFSAdapter.TElVFSEntryInformationList entries = null;
							try
							{
								int result;
								// A nonzero result is reported with that same code through aT.Ed
								// after files goes through aT.j; entries goes through aT.j in the
								// finally block either way.
								result = ghl.EnumDirectoryEntries(directory, mask, false, out entries);
								if (result != 0)
								{
									object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
									aT.Ed(result, "Failed to enumerate directory");
								}
								int lastEntry = entries.Count - 1;
								int entryIndex = 0;
								if (entryIndex <= lastEntry)
								{
									lastEntry++;
									do
									{
										// Only plain file entries are kept, and their FullName is
										// stored rather than the name relative to the mask.
										if ((int)entries[entryIndex].FileType == VfsFileTypeFile)
											files.Add(entries[entryIndex].FullName);
										entryIndex++;
									} while (!(entryIndex == lastEntry));
								}
							}
							finally
							{
								object obj = entries; aT.j(ref obj); entries = (SBCustomFSAdapter.TElVFSEntryInformationList)obj;
							}
						}
						else if (System.IO.File.Exists(path))
							files.Add(path);
						else
						{
							// A literal path that does not exist is an error, unlike a mask that
							// matches nothing, which only adds no entries.
							object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
							aT.Ed(ErrorFileNotFound, "The input file does not exist");
						}
					}
					index++;
				} while (!(index == last));
			}
			// The empty-string marker stands for the in-memory input and is added only when
			// inputFileName is non-empty; AddInputsToContainer then chooses between stream and
			// bytes.
			if ((((this.inputBytes != null) && (this.inputBytes.Length > 0)) || (this.inputStream != null)) && !(SBStrUtils.__Global.StringIsEmpty(this.inputFileName)))
				files.Add("");
			if (!allowEmpty && files.Count == 0)
			{
				object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
				aT.Ed(ErrorInvalidParameter, "No source data files");
			}
			return files;
		}
		/// <summary>
		/// Creates a signed container from scratch. Checks run in a fixed order before any file is
		/// touched: signature type, level and its compatibility, mode limits for timestamps, input
		/// and output naming conflicts, then the signing certificate. The container is then
		/// prepared, filled with inputs, signed and passed to K(ghk, false). Exceptions of type aY
		/// pass unchanged and others go to zq.kW; the finally blocks always run ((oU)this).f() and
		/// b(success), with success true only after K returned, and then pass the file list to
		/// aT.j.
		/// </summary>
		protected void SignNew(bool external, bool asynchronous)
		{
			this.externalSigning = external;
			this.asyncSigning = asynchronous;
			bool success = false;
			// b().U selects what AddSignatureToContainer adds: 1 a CAdES signature, 2 a XAdES
			// signature, 3 a timestamp, while 0 is rejected. A level is required for types 1 and 2
			// and must pass oe.q for CAdES or oe.h for XAdES.
			if (b().U == 0)
				aT.Ed(ErrorInvalidParameter, "The signature type is not set");
			if ((b().k == 0) && (b().U != 3))
				aT.Ed(ErrorInvalidParameter, "The level is not set");
			if (((b().U == 1) && !(oe.q(b().k))) || ((b().U == 2) && !(oe.h(b().k))))
				aT.Ed(ErrorInvalidParameter, "The selected level cannot be used with the signature type");
			// External and asynchronous runs are refused for type 3.
			if ((external || asynchronous) && (b().U == 3))
				aT.Ed(ErrorInvalidParameter, "The operation is not supported for this signature type");
			if (!(SBStrUtils.__Global.StringIsEmpty(base.emt)) && (base.emu != null))
				aT.Ed(ErrorInvalidParameter, "Either input filename or input stream should be specified, but not both");
			if (!(SBStrUtils.__Global.StringIsEmpty(base.emt)) && !(System.IO.File.Exists(base.emt)))
				aT.Ed(ErrorFileNotFound, "The input file does not exist");
			if (!(SBStrUtils.__Global.StringIsEmpty(base.emw)) && (base.emx != null))
				aT.Ed(ErrorInvalidParameter, "Either output filename or output stream should be specified, but not both");
			// Local signing needs a certificate from base.epu.sT() that has a private key;
			// external and asynchronous runs skip this check because their signature value comes
			// from HandleRemoteSign or from the asynchronous state, and type 3 skips it as well.
			if (!(this.externalSigning) && !(asynchronous) && !(b().U == 3))
			{
				if ((base.epu == null) || (base.epu.sT() == null))
					aT.Ed(ErrorInvalidParameter, "Certificate is required");
				if (!(base.epu.sT().PrivateKeyExists))
					aT.Ed(ErrorMissingKey, "The certificate does not have an associated private key");
			}
			// An existing output file is an error unless base.T is set; with T set, aT.qT is
			// applied to the output path first, except when that path equals the input path emt.
			if (!(SBStrUtils.__Global.StringIsEmpty(base.emw)) && System.IO.File.Exists(base.emw))
			{
				if (!(base.T))
					aT.Ed(ErrorFileExists, "The output file with this name already exists");
				else if (!(SBStrUtils.__Global.StringEquals(base.emt, base.emw)))
					aT.qT(base.emw);
			}
			// allowEmpty is true when an input container is given through emt, emu or emv, so
			// signing an existing container needs no new data files.
			SBStringList.TElStringList files = CollectInputFiles(!SBStrUtils.__Global.StringIsEmpty(base.emt) || base.emu != null || (base.emv != null && base.emv.Length > 0));
			try
			{
				try
				{
					// q receives whether more than one data file will be added.
					q((files.Count > 1));
					try
					{
						n();
						s();
						if (base.ept && (base.eqa.get_Count() > 0))
							((JNM)this).e();
						((JNM)this).h();
						AddInputsToContainer(files);
						// The asynchronous XAdES hook is attached before AddSignatureToContainer,
						// so it is in place when the XAdES signature is created.
						if (asynchronous)
							ghk.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(HandleExternalXAdESSign);
						AddSignatureToContainer();
						// Hook names are ems plus a suffix, here
						// "ASiCSigner.BeforeSign.ASiCContainer" with the prefix the constructor
						// sets.
						U(0, base.ems + ".BeforeSign.ASiCContainer", ghk);
						((JNM)this).K(ghk, false);
						success = true;
					}
					catch (aY)
					{
						throw;
					}
					catch (Exception ex)
					{
						zq.kW(ex);
					}
				}
				finally
				{
					((oU)this).f();
					((JNM)this).b(success);
				}
			}
			finally
			{
				object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
			}
		}
		/// <summary>
		/// Signs inside a container opened with G(). The type and level checks of SignNew are
		/// repeated, but not the input and output file checks, and only one signing per session is
		/// allowed: signedInSession is set after AddSignatureToContainer returns, so a second call
		/// reports ErrorAlreadySigned. No K call is made here.
		/// </summary>
		protected void SignOpened(bool external)
		{
			this.externalSigning = external;
			this.asyncSigning = false;
			if (!(this.gho))
				aT.Ed(ErrorInvalidState, "The document is not opened");
			if (this.signedInSession)
				aT.Ed(ErrorAlreadySigned, "The document has already been signed once during this session");
			if (b().U == 0)
				aT.Ed(ErrorInvalidParameter, "The signature type is not set");
			if ((b().k == 0) && (b().U != 3))
				aT.Ed(ErrorInvalidParameter, "The level is not set");
			if (((b().U == 1) && !(oe.q(b().k))) || ((b().U == 2) && !(oe.h(b().k))))
				aT.Ed(ErrorInvalidParameter, "The selected level cannot be used with the signature type");
			if (external && (b().U == 3))
				aT.Ed(ErrorInvalidParameter, "The operation is not supported for this signature type");
			// Same certificate check as SignNew; asynchronous mode does not exist on this path, so
			// only external runs and type 3 skip it.
			if (!(this.externalSigning) && (b().U != 3))
			{
				if ((base.epu == null) || (base.epu.sT() == null))
					aT.Ed(ErrorInvalidParameter, "Certificate is required");
				if (!(base.epu.sT().PrivateKeyExists))
					aT.Ed(ErrorMissingKey, "The certificate does not have an associated private key");
			}
			SBStringList.TElStringList files = CollectInputFiles(!SBStrUtils.__Global.StringIsEmpty(base.emt) || base.emu != null || (base.emv != null && base.emv.Length > 0));
			try
			{
				try
				{
					AddInputsToContainer(files);
					AddSignatureToContainer();
					this.signedInSession = true;
				}
				catch (aY)
				{
					throw;
				}
				catch (Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
			}
		}
		/// <summary>
		/// Adds each collected entry to ghk in list order. Non-empty entries are file paths; the
		/// empty marker adds the stream if one is set, otherwise the byte array, under
		/// inputFileName. When both stream and bytes are set only the stream is added, and when
		/// neither qualifies the marker is ignored.
		/// </summary>
		protected void AddInputsToContainer(SBStringList.TElStringList files)
		{
			int last = files.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					if (!(SBStrUtils.__Global.StringIsEmpty(files[index])))
						ghk.Add(files[index]);
					else if ((inputStream != null) && !(SBStrUtils.__Global.StringIsEmpty(inputFileName)))
						ghk.Add(inputStream, inputFileName);
					else if ((inputBytes != null) && (inputBytes.Length > 0) && !(SBStrUtils.__Global.StringIsEmpty(inputFileName)))
						ghk.Add(inputBytes, 0, inputBytes.Length, inputFileName);
					index++;
				} while (!(index == last));
			}
		}
		/// <summary>
		/// Adds one signature or timestamp to ghk and, when ghq and the manifest mode allow, a
		/// manifest referencing the data entries. It first gathers every path already referenced by
		/// existing manifests so the unreferenced-only mode can skip them. Data entries exclude
		/// "mimetype", the "META-INF" entry and anything whose path starts with META-INF. The
		/// reference hash defaults to the signature hash from b().F unless refHashAlgorithm is set,
		/// and for type 3 nothing is added while epm is empty.
		/// </summary>
		protected void AddSignatureToContainer()
		{
			SBASiCContainer.TElASiCManifest manifest = null;
			qq(false);
			int hashAlgorithm = JfV.kj(b().F);
			int refHashAlg;
			if (!(aT.a(this.refHashAlgorithm)))
				refHashAlg = JfV.kj(this.refHashAlgorithm);
			else
				refHashAlg = hashAlgorithm;
			SBStringList.TElStringList manifestPaths = new SBStringList.TElStringList();
			try
			{
				int last = ghk.ManifestCount - 1;
				int manifestIndex = 0;
				int lastRef, index;
				if (manifestIndex <= last)
				{
					last++;
					do
					{
						lastRef = ghk.get_Manifests(manifestIndex).ReferenceCount - 1;
						index = 0;
						if (index <= lastRef)
						{
							lastRef++;
							do
							{
								manifestPaths.Add(ghk.get_Manifests(manifestIndex)[index].Entry.Path);
								index++;
							} while (!(index == lastRef));
						}
						manifestIndex++;
					} while (!(manifestIndex == last));
				}
				bool addManifest;
				SBArcZip.TElZipArchiveDirectoryEntry entry;
				// Mode example: for a container holding mimetype, META-INF entries, a.txt and
				// b.txt with a.txt already in a manifest, any mode other than always, auto or
				// never finds b.txt unreferenced, sets addManifest and later references only
				// b.txt; had both been referenced, no manifest would be created.
				if (aT.EW(this.manifestHandlingMode, "always") || aT.EW(this.manifestHandlingMode, "auto"))
					addManifest = true;
				else if (aT.EW(this.manifestHandlingMode, "never"))
					addManifest = false;
				else
				{
					addManifest = false;
					last = ghk.Directory.EntriesCount - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							entry = ghk.Directory[index];
							if (!(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF")) && !(SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF")) && (manifestPaths.IndexOf(entry.Path) < 0))
							{
								addManifest = true;
								break;
							}
							index++;
						} while (!(index == last));
					}
				}
				// CAdES: a signature entry is added for the certificate and the epx store, its
				// digest is set to hashAlgorithm, and a created manifest is linked to this
				// signature through manifest.Signature.
				if (b().U == 1)
				{
					SBASiCContainer.TElASiCCAdESSignature cadesSignature = ghk.AddCAdESSignature();
					int entryIndex = cadesSignature.AddSignatureEntry((SBX509.TElX509Certificate)base.epu.sT(), base.epx);
					cadesSignature.CMSMessage[entryIndex].DigestAlgorithm = hashAlgorithm;
					if (this.ghq && addManifest)
					{
						manifest = ghk.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
						manifest.HashAlgorithm = refHashAlg;
						last = ghk.Directory.EntriesCount - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								entry = ghk.Directory[index];
								if (!(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF")) && !(SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF")))
									if (aT.EW(this.manifestHandlingMode, "always") || aT.EW(this.manifestHandlingMode, "auto") || (manifestPaths.IndexOf(entry.Path) < 0))
									{
										this.Ey("AddReference", entry.Path);
										manifest.AddReference(entry, this.refMimeType);
									}
								index++;
							} while (!(index == last));
						}
						manifest.Signature = cadesSignature;
					}
				}
				else if (b().U == 2)
				{
					// XAdES: AddXAdESSignature receives the certificate, epx, the result of JiH.q
					// over the certificate and hashAlgorithm, and refHashAlg; the last entry is
					// the one just added.
					SBASiCContainer.TElASiCXAdESSignature xadesSignature = ghk.AddXAdESSignature((SBX509.TElX509Certificate)base.epu.sT(), base.epx, JiH.q((SBX509.TElX509Certificate)base.epu.sT(), hashAlgorithm, false), refHashAlg);
					SBASiCContainer.TElASiCXAdESSignatureEntry xadesEntry = xadesSignature[xadesSignature.SignatureEntryCount - 1];
					// Unlike the CAdES and timestamp branches, with ghq set every data entry is
					// also referenced directly by the XAdES entry whether or not a manifest is
					// made; only the manifest applies the mode filter.
					if (this.ghq)
					{
						if (addManifest)
						{
							manifest = ghk.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
							manifest.HashAlgorithm = refHashAlg;
						}
						last = ghk.Directory.EntriesCount - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								entry = ghk.Directory[index];
								if (!(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF")) && !(SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF")))
								{
									if ((manifest != null) && (aT.EW(this.manifestHandlingMode, "always") || aT.EW(this.manifestHandlingMode, "auto") || (manifestPaths.IndexOf(entry.Path) < 0)))
									{
										this.Ey("AddReference", entry.Path);
										manifest.AddReference(entry, this.refMimeType);
									}
									xadesEntry.AddReference(entry);
								}
								index++;
							} while (!(index == last));
						}
						if (manifest != null)
							manifest.Signature = xadesSignature;
					}
				}
				else if ((b().U == 3) && !(SBStrUtils.__Global.StringIsEmpty(this.epm)))
				{
					// Timestamp branch: the TSP client comes from ((Gc)this).e(), and manifest
					// handling mirrors the CAdES branch but uses the AddManifest overload without
					// a signature type.
					SBASiCContainer.TElASiCTimestamp timestamp = ghk.AddTimestamp(((Gc)this).e());
					if (this.ghq && addManifest)
					{
						manifest = ghk.AddManifest();
						manifest.HashAlgorithm = refHashAlg;
						last = ghk.Directory.EntriesCount - 1;
						index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								entry = ghk.Directory[index];
								if (!(SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) && !(SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF")) && !(SBStrUtils.__Global.StringStartsWith(entry.UnparsedPath, "META-INF")))
									if (aT.EW(this.manifestHandlingMode, "always") || aT.EW(this.manifestHandlingMode, "auto") || (manifestPaths.IndexOf(entry.Path) < 0))
									{
										this.Ey("AddReference", entry.Path);
										manifest.AddReference(entry, this.refMimeType);
									}
								index++;
							} while (!(index == last));
						}
						manifest.Signature = timestamp;
					}
				}
			}
			finally
			{
				object obj = manifestPaths; aT.j(ref obj); manifestPaths = (SBStringList.TElStringList)obj;
			}
		}
		/// <summary>
		/// Forwards timestamp requests to the owning JNk kept in emr and does nothing when emr is
		/// null; response and suppressDefault are arrays so the handler can write results back.
		/// </summary>
		protected override void C(string task, string request, string[] response, bool[] suppressDefault)
		{
			if ((base.emr != null))
				(((object)(base.emr)) as JNk).FireTimestampRequest(task, request, response, suppressDefault);
		}
		/// <summary>
		/// Forwards an external signing request to emr; SignHashExternally reads the handler's
		/// answer from signedData after the call returns.
		/// </summary>
		protected override void u(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if ((base.emr != null))
				(((object)(base.emr)) as JNk).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		/// <summary>
		/// While a CAdES processor is active, validator preparation goes to K(validator) and epd.kJ
		/// instead of the base handling; p below does the same for the finished event with eqe.f
		/// and epd.kE.
		/// </summary>
		protected override void Ei(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			if ((this.processorActive))
			{
				K(validator);
				epd.kJ(validator);
			}
			else
				base.Ei(validator, certificate);
		}
		protected override void p(SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			if ((this.processorActive))
			{
				eqe.f(validator, validity, reason);
				epd.kE(validator);
			}
			else
				base.p(validator, certificate, validity, reason);
		}
		/// <summary>
		/// Builds the parameter string and payload for an external signing request, sends them
		/// through u, and turns the reply into signature bytes. A processor with
		/// ExternalHashCalculation false and UsePSS false yields "InputIsHash=1;Scheme=PKCS1"; with
		/// no processor both parameters and hashAlgorithm stay empty. When epy.Pd() is 3 or 4 the
		/// data is wrapped by JfV.K and the reply unwrapped by JfV.D; R() treats 4 as the JSON
		/// form. If DefaultExceptionHandler returns false, the exception is absorbed and aT.P() is
		/// returned.
		/// </summary>
		protected byte[] SignHashExternally(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
		{
			try
			{
				string parameters = "";
				string hashAlgorithm = "";
				if ((processor != null))
				{
					hashAlgorithm = base.eqd.lw();
					if ((processor.RemoteSigningParams.ExternalHashCalculation))
						parameters = "InputIsHash=0";
					else
						parameters = "InputIsHash=1";
					if ((processor.Signature.UsePSS))
					{
						parameters += ";Scheme=PSS";
						parameters += JfV.kz(base.epu.sT());
					}
					else
						parameters += ";Scheme=PKCS1";
				}
				string data;
				if ((base.epy.Pd() == 3) || (base.epy.Pd() == 4))
					data = JfV.K(base.epy, "", hashAlgorithm, parameters, aT.W(hash, 0, hash != null ? hash.Length : 0));
				else
					data = aT.W(hash, 0, hash != null ? hash.Length : 0);
				string[] result = aT.qF("");
				u("", hashAlgorithm, parameters, data, result);
				if ((base.epy.Pd() == 3) || (base.epy.Pd() == 4))
					return oe.o(JfV.D(base.epy, aT.qR(result)));
				else
					return oe.o(aT.qR(result));
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
				return aT.P();
			}
		}
		/// <summary>
		/// Runs when the container prepares a XAdES signature. In external mode only Jo().PI() 0 is
		/// accepted, giving PKCS#1, and remote signing goes to f. Each reference is logged through
		/// Ey and, when xmlRefId is set, given that ID. The settings are then applied in a fixed
		/// order: U hook on the XML signer, eqd.lC(), J set to 3 through Gi, qq(true),
		/// ((oU)this).e(), P with b().F, and finally the U hook on the XAdES signer.
		/// </summary>
		protected void HandlePrepareXAdESSignature(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			if ((this.externalSigning))
			{
				if (Jo().PI() == 0)
					signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else
					aT.Ed(ErrorInvalidParameter, "Unsupported async sign method");
				signer.RemoteSigningParams.ExternalHashCalculation = base.epy.Pq();
				signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(f);
			}
			int last = signer.References.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					Ey("AddXMLReference", signer.References.get_ReferenceDefault(index).URI);
					string refId = this.xmlRefId;
					if ((refId != null) && (refId.Length > 0))
						signer.References.get_ReferenceDefault(index).ID = this.xmlRefId;
					index++;
				} while (!(index == last));
			}
			U(0, base.ems + ".BeforeSign.XMLSigner", signer);
			base.eqd.lC();
			((Gi)(b())).J = 3;
			qq(true);
			((oU)this).e();
			P(xadesSigner, b().F);
			U(0, base.ems + ".BeforeSign.XAdESSigner", xadesSigner);
		}
		/// <summary>
		/// Runs just before XAdES signing: switches to asynchronous generation when requested, runs
		/// U and X on the signer, and, when eqe has no ekw entries and oe.M accepts its level, adds
		/// one DataObjectFormat per reference. The ID must exist first because ObjectReference is
		/// "#" plus that ID; a reference without one gets "Reference-" and a number from
		/// SBRndGenerate, for example "Reference-104729". MimeType is refMimeType escaped for XML,
		/// or application/octet-stream when refMimeType is unset.
		/// </summary>
		protected void HandleBeforeXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner)
		{
			if ((this.asyncSigning))
				signer.GenerateSignatureAsync();
			U(signer);
			X(signer);
			// TimestampSignature and UpgradeSignature point eqe at a per-signature object and set
			// it back to eqd afterwards, so this reads whichever settings are current.
			JNV current = (JNV)(base.eqe);
			if ((xadesSigner != null) && (current.ekw.Count == 0) && (oe.M(current.k)))
			{
				int last = signer.References.Count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						SBXMLSec.TElXMLReference reference = signer.References[index];
						if ((SBStrUtils.__Global.StringIsEmpty(reference.ID)))
							reference.ID = "Reference-" + aT.qj((long)(SBRandom.__Global.SBRndGenerate(2147483647)));
						SBXMLAdES.TElXMLDataObjectFormat format = new SBXMLAdES.TElXMLDataObjectFormat(xadesSigner.XAdESVersion);
						xadesSigner.QualifyingProperties.SignedProperties.SignedDataObjectProperties.DataObjectFormats.Add(format);
						format.ObjectReference = "#" + reference.ID;
						Ey("AddDataObjectFormat", reference.URI);
						if ((!(aT.a(this.refMimeType))))
							format.MimeType = SBXMLUtils.__Global.StringToXMLString(this.refMimeType);
						else
							format.MimeType = "application/octet-stream";
						index++;
					} while (!(index == last));
				}
			}
		}
		/// <summary>
		/// Used in asynchronous SignNew runs. Builds PSK-authenticated request parameters from epy
		/// (key ID and secret, hash and public-key algorithms, document ID, a request for the
		/// certificate chain), sets the signer's SignatureType to 4 and starts the asynchronous
		/// sign, keeping the returned state in asyncState for R(). Only PI() 0 is accepted; a
		/// non-empty epy.fac is added as a UTF-8 parameter under "neocps". The parameters and
		/// handler go to aT.j in the finally block.
		/// </summary>
		protected void HandleExternalXAdESSign(object sender, SBXMLSig.TElXMLSigner signer, SBXMLAdESIntf.TElXAdESSigner xadesSigner, SBXMLCore.TElXMLDOMElement element)
		{
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
			SBDCSec.TElDCParameters dcParameters = new SBDCSec.TElDCParameters();
			try
			{
				SBDC.TSBDCAsyncSignMethod signMethod;
				if ((base.epy.PI() == 0))
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				else
				{
					aT.Ed(ErrorInvalidParameter, "Unsupported async sign method");
					signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
				}
				if ((!(SBStrUtils.__Global.StringIsEmpty(base.epy.fac))))
					dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(base.epy.fac), 0);
				signatureHandler.KeyID = base.epy.h();
				signatureHandler.KeySecret = base.epy.G();
				dcParameters.AsyncSignMethod = signMethod;
				dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
				dcParameters.SecurityParameters.SignatureHandler = signatureHandler;
				dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
				dcParameters.SecurityParameters.HashAlgorithm = base.epy.faa;
				dcParameters.PublicKeyAlgorithm = base.epy.fab;
				dcParameters.DocumentID = base.epy.PO();
				signer.SignatureType = 4;
				SBXMLCore.TElXMLDOMNode node = element;
				asyncState = signer.InitiateAsyncSign(dcParameters, ref node, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
			}
			finally
			{
				object obj = dcParameters; aT.j(ref obj); dcParameters = (SBDCSec.TElDCParameters)obj;
				obj = signatureHandler; aT.j(ref obj); signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
			}
		}
		/// <summary>
		/// Builds the CAdES signature at level b().k. The CMS signature is wrapped in a processor,
		/// signing time comes from b().eqq, and a TSP client exists only when epm is set. Content
		/// type and policy become OIDs, or empty arrays when unset. Asynchronous runs support only
		/// BES, EPES, BaselineB, ExtendedBES and ExtendedEPES and store the state in asyncState;
		/// synchronous runs map each level to its Create method and report ErrorUnsupportedLevel
		/// for any level not listed.
		/// </summary>
		protected void HandleExternalCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage)
		{
			JNV advanced = (JNV)(base.eqd);
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = null;
			SBDCSec.TElDCParameters dcParameters = null;
			SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(signature);
			try
			{
				// remote is the externalSigning flag, so only external runs get the
				// HandleRemoteSign path.
				SetupProcessor(processor, this.externalSigning);
				signature.SigningTime = b().eqq;
				SBTSPClient.TElCustomTSPClient tspClient;
				if (!(aT.a(base.epm)))
					tspClient = ((Gc)this).e();
				else
					tspClient = null;
				U(0, base.ems + ".BeforeSign.SignatureProcessor", processor);
				U(0, base.ems + ".BeforeSign.CMSSignature", signature);
				byte[] contentTypeOid;
				if ((SBStrUtils.__Global.StringIsEmpty(this.contentType)))
					contentTypeOid = SBUtils.__Global.EmptyArray();
				else
					contentTypeOid = SBStrUtils.__Global.StrToOID(this.contentType);
				byte[] policyOid;
				if ((SBStrUtils.__Global.StringIsEmpty(advanced.ep())))
					policyOid = SBUtils.__Global.EmptyArray();
				else
					policyOid = SBStrUtils.__Global.StrToOID(advanced.ep());
				if ((this.asyncSigning))
				{
					SBDC.TSBDCAsyncSignMethod signMethod;
					if ((base.epy.PI() == 1))
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
					else if ((base.epy.PI() == 0))
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					else
					{
						aT.Ed(ErrorInvalidParameter, "Unsupported async sign method");
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					}
					signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					dcParameters = new SBDCSec.TElDCParameters();
					if ((!(SBStrUtils.__Global.StringIsEmpty(base.epy.fac))))
						dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(base.epy.fac), 0);
					signatureHandler.KeyID = base.epy.h();
					signatureHandler.KeySecret = base.epy.G();
					dcParameters.AsyncSignMethod = signMethod;
					dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					dcParameters.SecurityParameters.SignatureHandler = signatureHandler;
					dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
					dcParameters.SecurityParameters.HashAlgorithm = base.epy.faa;
					dcParameters.PublicKeyAlgorithm = base.epy.fab;
					dcParameters.DocumentID = base.epy.PO();
					// Only these five levels have asynchronous variants here; any other b().k is
					// reported with ErrorInvalidSignatureLevel, the same code G(string) uses when
					// completing.
					switch (b().k)
					{
						case LevelBES:
							asyncState = processor.CreateBESAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
							break;
						case LevelEPES:
							asyncState = processor.CreateEPESAsync(certificate, certStorage, policyOid, JfV.kj(advanced.W), advanced.eqv, ((oJ)advanced).U, ((oJ)advanced).C, advanced.eqx, advanced.eqw, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
							break;
						case LevelBaselineB:
							asyncState = processor.CreateBaselineBAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
							break;
						case LevelExtendedBES:
							asyncState = processor.CreateExtendedBESAsync(certificate, certStorage, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
							break;
						case LevelExtendedEPES:
							asyncState = processor.CreateExtendedEPESAsync(certificate, certStorage, policyOid, JfV.kj(advanced.W), advanced.eqv, ((oJ)advanced).U, ((oJ)advanced).C, advanced.eqx, advanced.eqw, contentTypeOid, dcParameters, SBStrUtils.__Global.StrToUTF8(base.epy.PP()));
							break;
						default:
							aT.Ed(ErrorInvalidSignatureLevel, "Unsupported signature level");
							break;
					}
				}
				else
				{
					// Timestamped levels receive tspClient, which is null when epm is empty;
					// CreateBaselineLTA takes neither the certificate store nor the content type,
					// and CreateExtendedA takes no content type.
					switch (b().k)
					{
						case LevelBES:
							processor.CreateBES(certificate, certStorage, contentTypeOid);
							break;
						case LevelEPES:
							processor.CreateEPES(certificate, certStorage, contentTypeOid, policyOid, JfV.kj(advanced.W), advanced.eqv, ((oJ)advanced).U, ((oJ)advanced).C, advanced.eqx, advanced.eqw);
							break;
						case LevelT:
							processor.CreateT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case LevelC:
							processor.CreateC(certificate, certStorage, contentTypeOid, tspClient, true);
							break;
						case LevelXType1:
							processor.CreateXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelXType2:
							processor.CreateXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelXLType1:
							processor.CreateXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelXLType2:
							processor.CreateXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelBaselineB:
							processor.CreateBaselineB(certificate, certStorage, contentTypeOid);
							break;
						case LevelBaselineT:
							processor.CreateBaselineT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case LevelBaselineLT:
							processor.CreateBaselineLT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case LevelBaselineLTA:
							processor.CreateBaselineLTA(certificate, tspClient, tspClient);
							break;
						case LevelExtendedBES:
							processor.CreateExtendedBES(certificate, certStorage, contentTypeOid);
							break;
						case LevelExtendedEPES:
							processor.CreateExtendedEPES(certificate, certStorage, contentTypeOid, policyOid, JfV.kj(advanced.W), advanced.eqv, ((oJ)advanced).U, ((oJ)advanced).C, advanced.eqx, advanced.eqw);
							break;
						case LevelExtendedT:
							processor.CreateExtendedT(certificate, certStorage, contentTypeOid, tspClient);
							break;
						case LevelExtendedC:
							processor.CreateExtendedC(certificate, certStorage, contentTypeOid, tspClient, true);
							break;
						case LevelExtendedXType1:
							processor.CreateExtendedXType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelExtendedXType2:
							processor.CreateExtendedXType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelExtendedXLType1:
							processor.CreateExtendedXLType1(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelExtendedXLType2:
							processor.CreateExtendedXLType2(certificate, certStorage, contentTypeOid, tspClient, tspClient);
							break;
						case LevelExtendedA:
							processor.CreateExtendedA(certificate, certStorage, tspClient, tspClient);
							break;
						default:
							aT.Ed(ErrorUnsupportedLevel, "Unsupported level");
							break;
					}
				}
			}
			finally
			{
				// ReleaseProcessor runs before the processor goes to aT.j, so processorActive is
				// lowered even when creation failed.
				ReleaseProcessor(processor);
				object obj = processor; aT.j(ref obj); processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
				obj = dcParameters; aT.j(ref obj); dcParameters = (SBDCSec.TElDCParameters)obj;
				obj = signatureHandler; aT.j(ref obj); signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
			}
		}
		/// <summary>
		/// Reconciles the CMS signature's option bits with the component's masks by calling
		/// ApplySigningOption for every single bit from 1 up to 262144, nineteen in all; a null
		/// signature is left alone.
		/// </summary>
		protected void HandleBeforeCAdESSign(object sender, SBCMS.TElCMSSignature signature, SBX509.TElX509Certificate certificate, SBCustomCertStorage.TElCustomCertStorage certStorage)
		{
			if (signature == null)
				return;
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
		/// The sender is used as the processor only when it is a TElCAdESSignatureProcessor;
		/// otherwise SignHashExternally runs with null and sends empty parameters and an empty hash
		/// algorithm.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] hash, ref byte[] signedHash)
		{
			SBCAdES.TElCAdESSignatureProcessor processor;
			if (sender is SBCAdES.TElCAdESSignatureProcessor)
				processor = sender as SBCAdES.TElCAdESSignatureProcessor;
			else
				processor = null;
			signedHash = SignHashExternally(processor, hash);
		}
		/// <summary>
		/// A list of paths of files to be processed.
		/// </summary>
		/// <remarks>
		///<p>
		///The list can contain specific filenames, as well as wildcards
		///(* and ?). The text holds one path per line.
		///</p>
		///</remarks>
		public string I()
		{
			return this.inputs.Text;
		}
		/// <summary>
		/// A list of paths of files to be processed.
		/// </summary>
		/// <remarks>
		///<p>
		///The list can contain specific filenames, as well as wildcards
		///(* and ?). The text holds one path per line.
		///</p>
		///</remarks>
		public void D(string value)
		{
			this.inputs.Text = value;
		}
		/// <summary>
		/// The input stream.
		/// </summary>
		/// <remarks>
		/// This property can be used to set the input stream, which contains the file which is to be signed
		/// instead of an existing file.
		/// 
		/// If you set this property, you must also set the input data filename.
		/// </remarks>
		public Stream j()
		{
			return this.inputStream;
		}
		/// <summary>
		/// The input stream.
		/// </summary>
		/// <remarks>
		/// This property can be used to set the input stream, which contains the file which is to be signed
		/// instead of an existing file.
		/// 
		/// If you set this property, you must also set the input data filename.
		/// </remarks>
		public void Y(Stream value)
		{
			// Without a non-empty inputFileName, CollectInputFiles adds no marker and the stream
			// is never read.
			this.inputStream = value;
		}
		/// <summary>
		/// The input byte array.
		/// </summary>
		public byte[] q()
		{
			return this.inputBytes;
		}
		/// <summary>
		/// The input byte array.
		/// </summary>
		public void c(byte[] value)
		{
			// An empty array counts as no byte input in CollectInputFiles.
			this.inputBytes = aT.qd(value);
		}
		/// <summary>
		/// The filename of the input data that is used when an input stream or input array is used.
		/// </summary>
		/// <remarks>
		/// This property can be used to set that filename to be created in the generated container.
		/// </remarks>
		public string h()
		{
			return this.inputFileName;
		}
		/// <summary>
		/// The filename of the input data that is used when an input stream or input array is used.
		/// </summary>
		/// <remarks>
		/// This property can be used to set that filename to be created in the generated container.
		/// </remarks>
		public void b(string value)
		{
			// An empty name disables both stream and byte input in CollectInputFiles and
			// AddInputsToContainer.
			this.inputFileName = value;
		}
		/// <summary>
		/// Returns a named configuration setting as text through the xT() converter; ASiCOptions
		/// goes through JNc.Y first, and names not handled here fall through to the base class.
		/// </summary>
		protected override string EQ(string name)
		{
			if ((aT.EW(name, "ContentType")))
				return xT().xA(contentType);
			else if ((aT.EW(name, "GenerateMetaInfEntry")))
				return xT().xA(this.generateMetaInfEntry);
			else if ((aT.EW(name, "ASiCOptions")))
				return xT().xA(JNc.Y(this.asicOptions));
			else if ((aT.EW(name, "RefMimeType")))
				return xT().xA(this.refMimeType);
			else if ((aT.EW(name, "RefHashAlgorithm")))
				return xT().xA(this.refHashAlgorithm);
			else if ((aT.EW(name, "XmlRefID")))
				return xT().xA(this.xmlRefId);
			else if ((aT.EW(name, "ManifestHandlingMode")))
				return xT().xA(this.manifestHandlingMode);
			else if ((aT.EW(name, "UseArchivalTimestampV3")))
				return xT().xA(this.useArchivalTimestampV3);
			else
				return base.EQ(name);
		}
		/// <summary>
		/// Setter counterpart of EQ for the same names, with ASiCOptions passing through JNc.I.
		/// ManifestHandlingMode accepts any text, and AddSignatureToContainer treats values other
		/// than always, auto and never as the unreferenced-only mode.
		/// </summary>
		protected override void S(string name, string value)
		{
			if ((aT.EW(name, "ContentType")))
				contentType = xT().L(value);
			else if ((aT.EW(name, "GenerateMetaInfEntry")))
				this.generateMetaInfEntry = xT().q(value);
			else if ((aT.EW(name, "ASiCOptions")))
				this.asicOptions = JNc.I(xT().L(value));
			else if ((aT.EW(name, "RefMimeType")))
				this.refMimeType = xT().L(value);
			else if ((aT.EW(name, "RefHashAlgorithm")))
				this.refHashAlgorithm = xT().L(value);
			else if ((aT.EW(name, "XmlRefID")))
				this.xmlRefId = xT().L(value);
			else if ((aT.EW(name, "ManifestHandlingMode")))
				this.manifestHandlingMode = xT().L(value);
			else if ((aT.EW(name, "UseArchivalTimestampV3")))
				this.useArchivalTimestampV3 = xT().q(value);
			else
				base.S(name, value);
		}
		/// <summary>
		/// The base state is reset first and this class's own fields after, through the same
		/// ResetState the constructor uses.
		/// </summary>
		protected override void xN()
		{
			base.xN();
			ResetState();
		}
		/// <summary>
		/// Provide access to the advanced signature properties.
		/// </summary>
		public JNV M()
		{
			// M() and b() both return eqd cast to JNV, so the type, level, hash and option masks
			// read throughout come from one object.
			return (JNV)(eqd);
		}
		/// <summary>
		/// Keeps the owner as emr only when it is a JNk, which C and u need for forwarding. ems
		/// becomes the prefix of every U hook name, and clearing ept makes SignNew, TimestampNew
		/// and UpgradeNew skip the ((JNM)this).e() step unless ept is set later; inputs is created
		/// before ResetState clears it.
		/// </summary>
		public JNP(object owner, object context) : base(owner, context)
		{
			if ((owner is JNk))
				base.emr = (JNk)owner;
			base.ems = "ASiCSigner";
			base.ept = false;
			this.inputs = new SBStringList.TElStringList();
			this.asyncState = null;
			ResetState();
		}
		public override void xC()
		{
			// The input list goes to aT.j before the base teardown runs.
			object obj = inputs; aT.j(ref obj); inputs = (SBStringList.TElStringList)obj;
			base.xC();
		}
		/// <summary>
		/// Opens a new container for editing.
		/// </summary>
		/// <remarks>
		/// No input container may be specified when calling this method.
		/// </remarks>
		public void G()
		{
			// Any emt, emu or emv is reported with ErrorInvalidParameter. q then receives ghq, and
			// setting gho routes a, X, s and M to their opened variants while G(string) and
			// R(string) refuse to run.
			if (!(SBStrUtils.__Global.StringIsEmpty(base.emt)) || (base.emu != null) || ((base.emv != null) && (base.emv.Length > 0)))
				aT.Ed(ErrorInvalidParameter, "Either input filename or input stream should be specified, but not both");
			q(this.ghq);
			this.gho = true;
		}
		/// <summary>
		/// Adds a timestamp token to the signature identified by <i>signatureId</i>.
		/// </summary>
		/// <param name="signatureId">The identifier of the signature to update.</param>
		/// <param name="timestampType">The type of timestamp to add.</param>
		/// <remarks>
		/// A timestamp server must be specified before calling this method.
		/// </remarks>
		public void s(string signatureId, int timestampType)
		{
			// A timestamp server from Jz() is required in both modes; only then is the call routed
			// by gho.
			if ((aT.a(Jz())))
				aT.Ed(ErrorInvalidParameter, "No timestamp server specified");
			if ((this.gho))
				TimestampOpened(signatureId, timestampType);
			else
				TimestampNew(signatureId, timestampType);
		}
		/// <summary>
		/// Signs the inputs, either into a new container or into the opened one.
		/// </summary>
		public void a()
		{
			// gho decides whether signing goes into the opened container or builds a new one; the
			// same split is used by X, s and M.
			if ((this.gho))
				SignOpened(false);
			else
				SignNew(false, false);
		}
		/// <summary>
		/// Signs the inputs using an external signing handler.
		/// </summary>
		public void X()
		{
			if ((this.gho))
				SignOpened(true);
			else
				SignNew(true, false);
		}
		/// <summary>
		/// Starts the asynchronous signing process.
		/// </summary>
		/// <remarks>
		/// Returns the asynchronous request state that should be passed to the signing service.
		/// </remarks>
		public string R()
		{
			// Runs SignNew in asynchronous mode, which leaves the pending request in asyncState
			// through the external sign handlers, then writes that state out as UTF-8 text: JSON
			// when epy.Pd() is 4, XML otherwise. asyncState goes to aT.j in every case. aY
			// exceptions pass unchanged; others go to zq.Ep with "Failed to sign data", and result
			// stays null if control returns from it.
			System.IO.MemoryStream stream;
			string result = null;
			try
			{
				try
				{
					SignNew(false, true);
					stream = new System.IO.MemoryStream();
					try
					{
						if (base.epy.Pd() == 4)
							asyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							asyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally
					{
						object obj = stream; aT.j(ref obj); stream = (System.IO.MemoryStream)obj;
					}
				}
				finally
				{
					object obj = asyncState; aT.j(ref obj); asyncState = (SBDC.TElDCAsyncState)obj;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Failed to sign data");
			}
			return result;
		}
		/// <summary>
		/// Completes the asynchronous signing with the response received from the signing service.
		/// </summary>
		/// <remarks>
		/// This method should be called after receiving the results of the signature operation from the server.
		/// </remarks>
		public void G(string asyncReply)
		{
			// Finishes a signature started by R(). eqt is reset before anything else, and in an
			// opened session aT.R is called with "Method not supported in edit mode". The reply is
			// parsed with the document ID and the same JSON or XML choice as R(), a container is
			// taken from uO and passed to L, and the last signature in it, which must be CAdES or
			// XAdES, is completed before K(container, false) and Close.
			JNV advanced = (JNV)(base.eqd);
			advanced.eqt = aT.P();
			advanced.lC();
			if (this.gho)
				aT.R("Method not supported in edit mode");
			try
			{
				SBDC.TElDCAsyncState state = Jfi.L(asyncReply, base.epy.PO(), base.epy.Pd() == 4);
				SBASiCContainer.TElASiCContainer container = uO();
				try
				{
					L(container);
					if ((container.ASiCSignatureCount <= 0))
						aT.R("No signature found to complete the asynchronous signing");
					SBASiCContainer.TElASiCSignature lastSignature = container.get_ASiCSignatures(container.ASiCSignatureCount - 1);
					if (((lastSignature) as SBASiCContainer.TElASiCCAdESSignature) != null)
					{
						// CAdES completion accepts only the five levels HandleExternalCAdESSign
						// can start asynchronously; the CMS signature of the last entry receives
						// the state between the BeforeCompleteSign and AfterCompleteSign hooks.
						if ((advanced.k != LevelBES) && (advanced.k != LevelEPES) && (advanced.k != LevelExtendedBES) && (advanced.k != LevelExtendedEPES) && (advanced.k != LevelBaselineB))
							aT.Ed(ErrorInvalidSignatureLevel, "Unsupported signature level");
						SBASiCContainer.TElASiCCAdESSignature cadesSignature = ((lastSignature) as SBASiCContainer.TElASiCCAdESSignature);
						SBCMS.TElCMSSignature cmsSignature = cadesSignature[cadesSignature.SignatureEntryCount - 1].Signature;
						U(0, base.ems + ".BeforeCompleteSign.CMSSignature", cmsSignature);
						cmsSignature.CompleteAsyncSign(state);
						U(0, base.ems + ".AfterCompleteSign.CMSSignature", cmsSignature);
						cadesSignature.UpdateSignature();
					}
					else if (((lastSignature) as SBASiCContainer.TElASiCXAdESSignature) != null)
					{
						// XAdES completion rejects BaselineLTA, A and ExtendedA. A fresh XML and
						// XAdES signer pair gets the same qq(true), ((oU)this).e() and P steps
						// used when preparing, and the signing certificate carried in the state is
						// set as KeyData without a key value; the final signature value is cloned
						// into eqt.
						if ((advanced.k == LevelBaselineLTA) || (advanced.k == LevelA) || (advanced.k == LevelExtendedA))
							aT.Ed(ErrorInvalidSignatureLevel, "Unsupported signature level");
						SBASiCContainer.TElASiCXAdESSignature xadesSignature = ((lastSignature) as SBASiCContainer.TElASiCXAdESSignature);
						SBX509.TElX509Certificate signingCertificate = null;
						SBXMLSec.TElXMLKeyInfoX509Data keyData = null;
						SBXMLSig.TElXMLSigner xmlSigner = new SBXMLSig.TElXMLSigner((System.ComponentModel.Component)null);
						SBXMLAdESIntf.TElXAdESSigner xadesSigner = new SBXMLAdESIntf.TElXAdESSigner((System.ComponentModel.Component)null);
						try
						{
							xmlSigner.XAdESProcessor = xadesSigner;
							qq(true);
							((oU)this).e();
							P(xadesSigner, b().F);
							signingCertificate = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(state);
							if ((signingCertificate != null))
							{
								keyData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
								keyData.IncludeKeyValue = false;
								keyData.Certificate = signingCertificate;
								xmlSigner.KeyData = keyData;
							}
							U(0, base.ems + ".BeforeCompleteAsyncSign.XMLSigner", xmlSigner);
							xmlSigner.CompleteAsyncSign(xadesSignature.XMLDocument, state);
							advanced.eqt = SBBufferUtils.__Global.CloneArray(xmlSigner.Signature.SignatureValue.Value);
						}
						finally
						{
							object obj = xadesSigner; aT.j(ref obj); xadesSigner = (SBXMLAdESIntf.TElXAdESSigner)obj;
							obj = xmlSigner; aT.j(ref obj); xmlSigner = (SBXMLSig.TElXMLSigner)obj;
							obj = keyData; aT.j(ref obj); keyData = (SBXMLSec.TElXMLKeyInfoX509Data)obj;
							obj = signingCertificate; aT.j(ref obj); signingCertificate = (SBX509.TElX509Certificate)obj;
						}
						xadesSignature.UpdateSignature();
					}
					else
						aT.R("No signature found to complete the asynchronous signing");
					K(container, false);
					container.Close();
				}
				finally
				{
					((oU)this).f();
					object obj = state; aT.j(ref obj); state = (SBDC.TElDCAsyncState)obj;
					obj = container; aT.j(ref obj); container = (SBASiCContainer.TElASiCContainer)obj;
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Failed to sign data");
			}
		}
		/// <summary>
		/// Obtains the additional data transferred when the document was signed with external signature.
		/// </summary>
		public string R(string asyncReply)
		{
			// Refuses in edit mode and parses the reply like G(string), but only reads the
			// additional data stored in the state and returns it decoded from UTF-8; no container
			// is touched.
			if ((this.gho))
				aT.R("Method not supported in edit mode");
			SBDC.TElDCAsyncState state = Jfi.L(asyncReply, base.epy.PO(), base.epy.Pd() == 4);
			try
			{
				U(0, base.ems + ".BeforeExtractAsyncData.AsyncState", state);
				byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				object obj = state; aT.j(ref obj); state = (SBDC.TElDCAsyncState)obj;
			}
		}
		/// <summary>
		/// Upgrades the signature identified by <i>signatureId</i>.
		/// </summary>
		/// <param name="signatureId">The identifier of the signature to update.</param>
		/// <param name="level">The target level, optionally combined with upgrade flags.</param>
		public void M(string signatureId, int level)
		{
			// The level argument's low byte is the target level, and its bits in mask 3840 are
			// passed on only to XAdES upgrades, as traced in UpgradeSignature.
			if ((this.gho))
				UpgradeOpened(signatureId, level);
			else
				UpgradeNew(signatureId, level);
		}
		/// <summary>
		/// Adds the current inputs to the opened container.
		/// </summary>
		/// <remarks>
		/// The list of inputs, the input stream, the input array and the input filename are cleared afterwards.
		/// </remarks>
		public void w()
		{
			// Adds data to an opened container without signing. Because the inputs are emptied
			// after AddInputsToContainer returns, a following a() with no new inputs and no input
			// container reports "No source data files" from CollectInputFiles.
			if (!(this.gho))
				aT.Ed(ErrorInvalidState, "The document is not opened");
			SBStringList.TElStringList files = CollectInputFiles(!SBStrUtils.__Global.StringIsEmpty(base.emt) || base.emu != null || (base.emv != null && base.emv.Length > 0));
			try
			{
				try
				{
					AddInputsToContainer(files);
				}
				catch (aY)
				{
					throw;
				}
				catch (Exception ex)
				{
					zq.kW(ex);
				}
				inputs.Clear();
				inputStream = null;
				inputBytes = aT.P();
				inputFileName = "";
			}
			finally
			{
				object obj = files; aT.j(ref obj); files = (SBStringList.TElStringList)obj;
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public JNV b()
		{
			return M();
		}
		/// <summary>
		/// Every instance shares the static Vw.L as its configuration converter.
		/// </summary>
		public override aN.sd xT()
		{
			return JNP.Vw.L;
		}
		/// <summary>
		/// A bit present in b().J is set, otherwise a bit present in b().ghj is cleared, otherwise
		/// the signature keeps it; J wins when both masks hold the bit. With J 128, ghj 2 and
		/// signature options 3, option 2 clears its bit giving 1, then option 128 sets its bit
		/// giving 129.
		/// </summary>
		private void ApplySigningOption(int option, SBCMS.TElCMSSignature signature)
		{
			if ((b().J & option) == option)
				signature.SigningOptions = signature.SigningOptions | option;
			else if ((b().ghj & option) == option)
				signature.SigningOptions = signature.SigningOptions & ~option;
		}
		/// <summary>
		/// Finds the signature whose position in eqa matches signatureId and adds a timestamp of
		/// timestampType to it. Container signatures are walked in order and every CAdES or XAdES
		/// entry, and every standalone timestamp, uses one slot; the target is where remaining
		/// drops below zero. With a two-entry CAdES signature followed by a one-entry XAdES
		/// signature and sigIndex 2, remaining goes 1, 0, then -1 at the XAdES entry. Landing on a
		/// timestamp is an error, and reaching no slot ends in "Index out of bounds".
		/// </summary>
		private void TimestampSignature(string signatureId, int timestampType)
		{
			// A negative index from eqa.q also runs oe.n(), and any index outside eqa's range
			// reaches aT.R with "Index out of bounds".
			int sigIndex = eqa.q(oe.I(signatureId));
			if ((sigIndex < 0))
				oe.n();
			if ((sigIndex < 0) || (sigIndex >= eqa.get_Count()))
				aT.R("Index out of bounds");
			bool done = false;
			try
			{
				int remaining = sigIndex;
				int lastSignature = ghk.ASiCSignatureCount - 1;
				int signatureIndex = 0;
				if (signatureIndex <= lastSignature)
				{
					lastSignature++;
					do
					{
						SBASiCContainer.TElASiCSignature signature = ghk.get_ASiCSignatures(signatureIndex);
						if (((signature) as SBASiCContainer.TElASiCCAdESSignature) != null)
						{
							SBASiCContainer.TElASiCCAdESSignature cadesSignature = ((signature) as SBASiCContainer.TElASiCCAdESSignature);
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
										// eqe is switched to this signature's own settings from
										// D().L(sigIndex) for the duration of the work and set
										// back to eqd in the finally block, so handlers reading
										// eqe see the target signature.
										JNV advanced = D().L(sigIndex);
										base.eqe = advanced;
										try
										{
											SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
											SBTSPClient.TElCustomTSPClient tspClient = ((Gc)this).e();
											int result = 0;
											// CAdES type codes: 3 signature timestamp, 5 content
											// timestamp, 4 ESC, 6 certificates and CRLs, 7, 8 and
											// 9 the three archive variants; anything else is
											// reported with ErrorInvalidParameter. A nonzero
											// result is reported as ErrorTimestampFailed, with
											// aT.xE(result, 5) filling the 0x{0} placeholder.
											switch (timestampType)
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
													aT.Ed(ErrorInvalidParameter, "Invalid timestamp type");
													break;
											}
											if ((result != 0))
												aT.T(ErrorTimestampFailed, "Timestamping failed: 0x{0}", new object[] { aT.xE(result, 5) });
											cadesSignature.UpdateSignature();
										}
										finally
										{
											base.eqe = base.eqd;
										}
										done = true;
										// This break leaves only the entry loop; done then stops
										// the outer signature loop.
										break;
									}
									entryIndex++;
								} while (!(entryIndex == lastEntry));
							}
						}
						else if (((signature) as SBASiCContainer.TElASiCXAdESSignature) != null)
						{
							SBASiCContainer.TElASiCXAdESSignature xadesSignature = ((signature) as SBASiCContainer.TElASiCXAdESSignature);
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
										JNV advanced = D().L(sigIndex);
										// XAdES targets also need oe.h to accept the settings' S
										// value, else ErrorInvalidState; the entry's XAdES
										// processor is passed to e and then to P together with the
										// timestamp type.
										if (!(oe.h(advanced.S)))
											aT.Ed(ErrorInvalidState, "The signature is not a XAdES signature");
										base.eqe = advanced;
										try
										{
											e((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
											P((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, advanced, timestampType);
											xadesSignature.UpdateSignature();
										}
										finally
										{
											base.eqe = base.eqd;
										}
										done = true;
										break;
									}
									entryIndex++;
								} while (!(entryIndex == lastEntry));
							}
						}
						else if (((signature) as SBASiCContainer.TElASiCTimestamp) != null)
						{
							// A standalone timestamp counts as one slot but cannot itself be
							// timestamped.
							remaining--;
							if (remaining < 0)
								aT.R("Timestamping failed");
						}
						if (done)
						{
							break;
						}
						signatureIndex++;
					} while (!(signatureIndex == lastSignature));
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Timestamping failed");
			}
			if ((!(done)))
				aT.R("Index out of bounds");
		}
		/// <summary>
		/// Same preparation and output sequence as SignNew (f, n, s, optional ((JNM)this).e(), h)
		/// around TimestampSignature and K(ghk, false); b(success) always runs last, with success
		/// true only after K returned.
		/// </summary>
		private void TimestampNew(string signatureId, int timestampType)
		{
			bool success = false;
			try
			{
				f();
				try
				{
					n();
					s();
					if (base.ept && (base.eqa.get_Count() > 0))
						((JNM)this).e();
					((JNM)this).h();
					TimestampSignature(signatureId, timestampType);
					((JNM)this).K(ghk, false);
					success = true;
				}
				catch (aY)
				{
					throw;
				}
				catch (Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				((oU)this).f();
				((JNM)this).b(success);
			}
		}
		/// <summary>
		/// Works on the opened container, is refused once this session has signed, and makes no K
		/// call.
		/// </summary>
		private void TimestampOpened(string signatureId, int timestampType)
		{
			if (!(this.gho))
				aT.Ed(ErrorInvalidState, "The document is not opened");
			if ((this.signedInSession))
				aT.Ed(ErrorAlreadySigned, "The document has already been signed once during this session");
			try
			{
				TimestampSignature(signatureId, timestampType);
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.kW(ex);
			}
		}
		/// <summary>
		/// Locates the target signature exactly as TimestampSignature does and raises it to the
		/// requested level. upgradeKind 268 gives level 12 (LevelXType2) and flag bits 256; a CAdES
		/// target uses only 12, while a XAdES target receives 12 | 256 = 268. For CAdES, the last
		/// validator log, validity and reason are copied into the signature's settings afterwards.
		/// </summary>
		private void UpgradeSignature(string signatureId, int upgradeKind)
		{
			int sigIndex = eqa.q(oe.I(signatureId));
			if ((sigIndex < 0))
				oe.n();
			if ((sigIndex < 0) || (sigIndex >= eqa.get_Count()))
				aT.R("Index out of bounds");
			int level = upgradeKind & 255;
			bool done = false;
			try
			{
				int remaining = sigIndex;
				int lastSignature = ghk.ASiCSignatureCount - 1;
				int signatureIndex = 0;
				if (signatureIndex <= lastSignature)
				{
					lastSignature++;
					do
					{
						SBASiCContainer.TElASiCSignature signature = ghk.get_ASiCSignatures(signatureIndex);
						if (((signature) as SBASiCContainer.TElASiCCAdESSignature) != null)
						{
							SBASiCContainer.TElASiCCAdESSignature cadesSignature = ((signature) as SBASiCContainer.TElASiCCAdESSignature);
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
										JNV advanced = D().L(sigIndex);
										base.eqe = advanced;
										try
										{
											SBCMS.TElCMSSignature cmsSignature = cadesSignature[entryIndex].Signature;
											// When ((oJ)advanced).J is nonzero and the target
											// level is none of the C, X, XL, LT, LTA or ExtendedA
											// levels listed, ghk.Validate runs first and any
											// exception from it is ignored.
											if ((((oJ)advanced).J != 0) && (level != LevelC) && (level != LevelExtendedC) && (level != LevelXType1) && (level != LevelXType2) && (level != LevelXLType1) && (level != LevelXLType2) && (level != LevelExtendedXType1) && (level != LevelExtendedXType2) &&
												(level != LevelExtendedXLType1) && (level != LevelExtendedXLType2) && (level != LevelBaselineLT) && (level != LevelBaselineLTA) && (level != LevelExtendedA))
											{
												try
												{
													ghk.Validate(cadesSignature);
												}
												catch (Exception)
												{
												}
											}
											SBTSPClient.TElCustomTSPClient tspClient;
											if (!(aT.a(Jz())))
												tspClient = ((Gc)this).e();
											else
												tspClient = null;
											SBCAdES.TElCAdESSignatureProcessor processor = new SBCAdES.TElCAdESSignatureProcessor(cmsSignature);
											try
											{
												SetupProcessor(processor, false);
												SBTSPClient.TElCustomTSPClient signatureTspClient;
												// For a signature where processor.IsT() is true, the
												// upgrades below receive null as their first client;
												// UpgradeToT always gets tspClient, which is itself
												// null when Jz() is empty.
												if (!(processor.IsT()))
													signatureTspClient = tspClient;
												else
													signatureTspClient = null;
												switch (level)
												{
													case LevelBaselineT:
													case LevelT:
													case LevelExtendedT:
														processor.UpgradeToT(tspClient);
														break;
													case LevelC:
													case LevelExtendedC:
														processor.UpgradeToC(signatureTspClient, true);
														break;
													case LevelXType1:
													case LevelExtendedXType1:
														processor.UpgradeToXType1(signatureTspClient, tspClient);
														break;
													case LevelXType2:
													case LevelExtendedXType2:
														processor.UpgradeToXType2(signatureTspClient, tspClient);
														break;
													case LevelXLType1:
													case LevelExtendedXLType1:
														processor.UpgradeToXLType1(signatureTspClient, tspClient);
														break;
													case LevelXLType2:
													case LevelExtendedXLType2:
														processor.UpgradeToXLType2(signatureTspClient, tspClient);
														break;
													case LevelBaselineLT:
														processor.UpgradeToBaselineLT(signatureTspClient);
														break;
													case LevelBaselineLTA:
														processor.UpgradeToBaselineLTA(signatureTspClient, tspClient);
														break;
													case LevelExtendedA:
														processor.UpgradeToExtendedA(signatureTspClient, tspClient);
														break;
													default:
														// Levels with no UpgradeTo mapping, such as BES or
														// BaselineB, are reported with ErrorNotSupported.
														aT.Ed(ErrorNotSupported, "Unsupported signature level");
														break;
												}
												// Outcomes of the last validator run are stored on
												// this signature's settings object, so they can be
												// read per signature after the upgrade.
												advanced.m = cmsSignature.LastValidatorLog;
												advanced.eqn = JfV.X(cmsSignature.LastValidatorValidity);
												((oJ)advanced).S = JfV.M(cmsSignature.LastValidatorReason);
											}
											finally
											{
												ReleaseProcessor(processor);
												object obj = processor; aT.j(ref obj); processor = (SBCAdES.TElCAdESSignatureProcessor)obj;
											}
											cadesSignature.UpdateSignature();
										}
										finally
										{
											base.eqe = base.eqd;
										}
										done = true;
										break;
									}
									entryIndex++;
								} while (!(entryIndex == lastEntry));
							}
						}
						else if (((signature) as SBASiCContainer.TElASiCXAdESSignature) != null)
						{
							SBASiCContainer.TElASiCXAdESSignature xadesSignature = ((signature) as SBASiCContainer.TElASiCXAdESSignature);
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
										JNV advanced = D().L(sigIndex);
										if (!(oe.h(advanced.S)))
											aT.Ed(ErrorInvalidState, "The signature is not a XAdES signature");
										base.eqe = advanced;
										try
										{
											// The XAdES upgrade is bracketed by ((oU)this).e() and
											// ((oU)this).f(), and the bits in mask 3840 travel
											// with the level into a.
											e((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor);
											((oU)this).e();
											try
											{
												a((SBXMLAdESIntf.TElXAdESVerifier)xadesSignature[entryIndex].XAdESProcessor, advanced, level | (upgradeKind & 3840));
											}
											finally
											{
												((oU)this).f();
											}
											xadesSignature.UpdateSignature();
										}
										finally
										{
											base.eqe = base.eqd;
										}
										done = true;
										break;
									}
									entryIndex++;
								} while (!(entryIndex == lastEntry));
							}
						}
						else if (((signature) as SBASiCContainer.TElASiCTimestamp) != null)
						{
							remaining--;
							if (remaining < 0)
								aT.R("Operation failed");
						}
						if (done)
						{
							break;
						}
						signatureIndex++;
					} while (!(signatureIndex == lastSignature));
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
			if ((!(done)))
				aT.R("Index out of bounds");
		}
		/// <summary>
		/// Same sequence as TimestampNew, with UpgradeSignature as the middle step.
		/// </summary>
		private void UpgradeNew(string signatureId, int upgradeKind)
		{
			bool success = false;
			try
			{
				f();
				try
				{
					n();
					s();
					if (base.ept && (base.eqa.get_Count() > 0))
						((JNM)this).e();
					((JNM)this).h();
					UpgradeSignature(signatureId, upgradeKind);
					((JNM)this).K(ghk, false);
					success = true;
				}
				catch (aY)
				{
					throw;
				}
				catch (Exception ex)
				{
					zq.kW(ex);
				}
			}
			finally
			{
				((oU)this).f();
				((JNM)this).b(success);
			}
		}
		/// <summary>
		/// Same guards as TimestampOpened: requires gho, is refused once this session has signed,
		/// and makes no K call.
		/// </summary>
		private void UpgradeOpened(string signatureId, int upgradeKind)
		{
			if (!(this.gho))
				aT.Ed(ErrorInvalidState, "The document is not opened");
			if ((this.signedInSession))
				aT.Ed(ErrorAlreadySigned, "The document has already been signed once during this session");
			try
			{
				UpgradeSignature(signatureId, upgradeKind);
			}
			catch (aY)
			{
				throw;
			}
			catch (Exception ex)
			{
				zq.kW(ex);
			}
		}
		/// <summary>
		/// Factory for JNP: L is the single static instance returned by xT, xH reports the created
		/// type, and p builds a new JNP for a given owner and context.
		/// </summary>
		public class Vw : JNM.VN
		{
			internal static readonly JNP.Vw L;
			public Vw() {}
			public override System.Type xH()
			{
				return typeof(velsaNo.JNP);
			}
			static Vw()
			{
				L = new JNP.Vw();
			}
			public override object p(object owner, object context)
			{
				return new JNP(owner, context);
			}
		}
	}
}
