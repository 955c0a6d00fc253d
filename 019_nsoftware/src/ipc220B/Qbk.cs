/*
 * Runs OpenPGP message operations for an owning component. Encoding can encrypt, sign, sign and
 * encrypt, clear-sign or detach-sign, and decoding can decrypt, verify or only list recipients. A
 * caller sets keys, algorithms and sources through the accessor pairs and wX, then calls one entry
 * method. RunOperation rejects a second call while one is active, opens the input and output,
 * picks algorithms, and sends control either to a streaming path or, with UseMemoryMode, to a path
 * that holds the whole message in memory. The decode paths walk the packet structure, recursing
 * through decryption, decompression and optionally nested literal data, and they feed the hashes
 * that the signature checks read. Status, errors, progress and key lookups are raised as events on
 * the QbA owner, if the constructor received one.
 */
using System;
using System.Security.Cryptography;

namespace ipc220B {
	/// <summary>
	/// Only one operation runs at a time: the operation field is non-zero only while RunOperation
	/// is active, and most fields below are per-run state that ResetState puts back to defaults.
	/// </summary>
	internal sealed class Qbk : QbR, QbG, QbL {
		#region Public vars

		private bool detachedSigning = false;
		private bool clearSigning = false;
		private bool asciiArmor = false;
		/// <summary>
		/// Checked before an output file or PGPZip temporary file is created, and handed to pgpZip;
		/// when false, an existing file makes PrepareStreams throw 135.
		/// </summary>
		private bool overwrite;
		/// <summary>
		/// Default true from the constructor; these two flags only decide whether a caller-supplied
		/// stream is closed after a run, since streams that PrepareStreams opens itself are always
		/// marked for closing.
		/// </summary>
		private bool closeInputStream;
		private bool closeOutputStream;
		/// <summary>
		/// Verbosity threshold for the logging helpers: 1 logs info, 2 adds verbose lines and
		/// packet summaries, 3 adds debug lines and full packet text; ResetState sets 1.
		/// </summary>
		private int logLevel;
		/// <summary>
		/// ResetState sets this true, and then VerifySignature throws when the signer key is
		/// missing or the check fails, instead of only reporting the status.
		/// </summary>
		private bool requireValidSignature;
		private bool requireEncryption;
		private bool requireSignature;
		/// <summary>
		/// Both flags are cleared by RunOperation at the start of each decode; a() sets
		/// signatureVerified on a status-0 result, the decrypt methods set messageDecrypted, and
		/// CheckRequirements reads them afterwards.
		/// </summary>
		private bool signatureVerified;
		private bool messageDecrypted;
		/// <summary>
		/// Code of the running operation, 0 when idle; judged by the flags the paths derive from
		/// it: 1 reset, 2 encrypt, 3 sign, 4 sign and encrypt, 5 decrypt, 6 verify, 7 decrypt and
		/// verify, 8 recipients only.
		/// </summary>
		private int operation;
		/// <summary>
		/// Passed to the compressed packet before it is written; 4 both here and after ResetState.
		/// </summary>
		private int compressionLevel = 4;
		/// <summary>
		/// Chooses EncodeInMemory and DecodeInMemory over the streaming paths; ResetState does not
		/// touch it.
		/// </summary>
		private bool useMemoryMode;
		/// <summary>
		/// Length reported by the input stream, or -1 when asking for it throws; UpdateProgress
		/// computes a percentage only when it is positive.
		/// </summary>
		private long inputLength;
		private long bytesProcessed;
		/// <summary>
		/// ReportProgress adds byte counts to progressPending and fires only once the total reaches
		/// progressThreshold, so a threshold of 0 fires on every call.
		/// </summary>
		private int progressThreshold;
		private long progressPending;
		/// <summary>
		/// True after ResetState; lets SelectAlgorithms adjust the signature hash per signing key
		/// through QDT.p.
		/// </summary>
		private bool autoSelectHashAlgorithm;
		/// <summary>
		/// Bit mask that ApplyAutoSelectFlags splits into the three flags that follow.
		/// </summary>
		private int autoSelectFlags;
		private bool autoSelectCompression;
		private bool autoSelectEncryption;
		private bool autoSelectSignatureHash;
		/// <summary>
		/// Packs pgpZipDir before an encode and unpacks the decoded output into it after a decrypt
		/// or verify.
		/// </summary>
		private Qbo pgpZip;
		/// <summary>
		/// When set, PrepareStreams replaces the input or output with adapters built on this
		/// instance, and data then moves through Dw and Do.
		/// </summary>
		private bool readFromProgressEvent;
		private bool writeToProgressEvent;
		/// <summary>
		/// Set from the finished flag that the Progress handler leaves in the array passed by Dw;
		/// once true, Dw returns at once.
		/// </summary>
		private bool inputFinished;
		private bool allowEmptyInput;
		private bool splitHeaders;
		/// <summary>
		/// recursiveDecode is the working flag; recursiveDecryptMode 1 forces it on, 2 forces it
		/// off, and 0 lets the decoders turn it on only when an armor header value holds the marker
		/// text they search for.
		/// </summary>
		private bool recursiveDecode;
		private int recursiveDecryptMode;
		private bool allowOldPacketType;
		private bool forceV3Signature;
		/// <summary>
		/// True after ResetState; chooses the integrity-protected data packet over the plain one
		/// when encoding, and SelectAlgorithms clears it for a recipient reporting Qo() of 0 when
		/// old packet types are allowed.
		/// </summary>
		private bool useIntegrityProtection;
		private bool requireIntegrityProtection;
		private bool deleteOutputFileOnError;
		/// <summary>
		/// Set by hU while an operation runs and consumed by Dv, which throws 301 at the next
		/// progress point.
		/// </summary>
		private bool interruptRequested;
		/// <summary>
		/// Passed to key methods when signing and when building session key packets; 2 from the
		/// constructor and not changed by ResetState.
		/// </summary>
		private int keySelectionMethod;

		/// <summary>
		/// keys supplies signing keys and decryption keys, recipientKeys the encryption targets,
		/// signerKeys the keys for signature checks, and headers the armor headers copied into
		/// output or read from input.
		/// </summary>
		private QkY keys = new QkY();
		private QkY recipientKeys = new QkY();
		private QkY signerKeys = new QkY();
		private QkY headers = new QkY();

		/// <summary>
		/// Defaults that SelectAlgorithms copies into the working fields below before an encode;
		/// the getters j, W and hr return the working value when it has content and the default
		/// otherwise.
		/// </summary>
		private jEW signingAlgorithmDefault = new jEW();
		private jEW passphrase = new jEW();
		private jEW encryptionAlgorithmDefault = new jEW();
		private jEW compressionMethodDefault = new jEW();

		private jEW inputMessage = new jEW();
		private jEY outputMessage = new jEY();
		private jEW inputFile = new jEW();
		private jEW outputFile = new jEW();

		/// <summary>
		/// Per-run decisions made by PrepareStreams about which streams FinishStreams must close.
		/// </summary>
		private bool closeInput = false;
		private bool closeOutput = false;

		/// <summary>
		/// Either set by the caller through Ot and OS or created by PrepareStreams; FinishStreams
		/// sets a stream back to null only when it closes it.
		/// </summary>
		private QEE inputStream = null;
		private QEE outputStream = null;

		/// <summary>
		/// Signature bytes, or a path to them, given through OC; when the value names an existing
		/// file, the decoders read that file as the signature.
		/// </summary>
		private jEW detachedSignatureData = new jEW();
		private jEW publicKeyringFile = new jEW();
		private jEW secretKeyringFile = new jEW();
		private jEW signingAlgorithm = new jEW();
		private jEW encryptionAlgorithm = new jEW();
		private jEW compressionMethod = new jEW();
		private jEW pgpZipDir = new jEW();
		/// <summary>
		/// Name written into the literal packet on encode, and replaced by the literal packet's
		/// name on decode.
		/// </summary>
		private jEW fileName = new jEW();

		/// <summary>
		/// Receiver of the events raised by the dispatchers at the end of the class; left null when
		/// csp is not a QbA.
		/// </summary>
		private QbA owner = null;

		/// <summary>
		/// Sets the options that ResetState leaves alone, such as memory mode, the requirement
		/// flags, stream closing, keySelectionMethod and the progress threshold, and only then
		/// calls ResetState for the rest, so these options survive a later reset through hF.
		/// </summary>
		public Qbk(object csp, object ctOwner) : base(ctOwner) {
			if (csp is QbA) owner = (QbA)csp;

			pgpZip = new Qbo(csp, ctOwner);

			useMemoryMode = false;
			allowOldPacketType = false;
			forceV3Signature = false;
			recursiveDecode = false;
			requireEncryption = false;
			requireSignature = false;
			requireIntegrityProtection = false;
			deleteOutputFileOnError = false;
			keySelectionMethod = 2;
			closeInputStream = true;
			closeOutputStream = true;
			recursiveDecryptMode = 0;
			progressThreshold = 0;
			this.progressPending = 0L;
			ResetState();

		}

		#endregion
		
		#region Private/internal functions
		/// <summary>
		/// asciiArmor decides whether encoded output is wrapped in ASCII armor; this and the
		/// accessor pairs that follow read or write a single field without checks and are consulted
		/// when the next operation runs.
		/// </summary>
		public bool r() {
			return asciiArmor;
		}
		public void G(bool g) {
			asciiArmor = g;
		}
		
		public bool p() {
			return clearSigning;
		}
		public void O(bool g) {
			clearSigning = g;
		}
		
		/// <summary>
		/// Effective compression name: the working value that SelectAlgorithms filled in, or the
		/// default from a() when the working value is empty, as it is after ResetState.
		/// </summary>
		public string j() {
			if (compressionMethod.N() > 0) {
				return compressionMethod.Q();
			} else {
				return a();
			}
		}
		public string a() {
			return compressionMethodDefault.Q();
		}
		public void p(string g) {
			compressionMethodDefault.W(g);
		}
		
		public bool U() {
			return detachedSigning;
		}
		public void M(bool g) {
			detachedSigning = g;
		}
		
		public string d() {
			return passphrase.Q();
		}
		public void Y(string g) {
			passphrase.W(g);
		}
		
		/// <summary>
		/// Same rule as j for the encryption algorithm name, falling back to x().
		/// </summary>
		public string W() {
			if (encryptionAlgorithm.N() > 0) {
				return encryptionAlgorithm.Q();
			} else {
				return x();
			}
		}
		public string x() {
			return encryptionAlgorithmDefault.Q();
		}
		public void I(string g) {
			encryptionAlgorithmDefault.W(g);
		}
		
		public bool G() {
			return overwrite;
		}
		public void W(bool g) {
			overwrite = g;
		}
		
		/// <summary>
		/// Stores the mask and splits it at once into the per-feature flags; for example 5 turns on
		/// compression and signature-hash selection but not encryption.
		/// </summary>
		public void e(int g) {
			autoSelectFlags = g;
			ApplyAutoSelectFlags(autoSelectFlags);
		}
		public int Z() {
			return autoSelectFlags;
		}
		
		public bool @or() {
			return allowOldPacketType;
		}
		public void r(bool g) {
			allowOldPacketType = g;
		}
		public bool op() {
			return forceV3Signature;
		}
		public void U(bool g) {
			forceV3Signature = g;
		}

		public bool oj() {
			return requireIntegrityProtection;
		}
		public void d(bool g) {
			requireIntegrityProtection = g;
		}

		public bool oa() {
			return requireEncryption;
		}
		public void x(bool g) {
			requireEncryption = g;
		}

		public bool oU() {
			return requireSignature;
		}
		public void OG(bool g) {
			requireSignature = g;
		}
		
		public int od() {
			return keySelectionMethod;
		}
		public void OO(int g) {
			keySelectionMethod = g;
		}
		
		/// <summary>
		/// These return the list objects themselves, so callers add keys and headers to them
		/// directly, and ResetState calls Clear on the same objects.
		/// </summary>
		public QkY oW() { return keys; }
		public QkY ox() { return headers; }
		public QkY oG() { return recipientKeys; }
		public QkY oZ() { return signerKeys; }
		
			/// <summary>
			/// Message buffers that PrepareStreams falls back to when no stream or file is given;
			/// outputMessage is filled from the in-memory output stream by FinishStreams.
			/// </summary>
			public byte[] hi() { return inputMessage.H(); }
			public void On(byte[] g) {
				inputMessage.p(g);
			}
			
			public byte[] ho() { return outputMessage.p(); }
			public void Op(byte[] g) {
				outputMessage.H(g);
			}
			
			/// <summary>
			/// An empty inputFile or outputFile makes PrepareStreams fall back to the message
			/// buffers.
			/// </summary>
			public string hh() { return inputFile.Q(); }
			public void OJ(string g) {
				inputFile.W(g);
			}
			
			public string hl() { return outputFile.Q(); }
			public void OM(string g) {
				outputFile.W(g);
			}
			
			public string hk() {
				return signingAlgorithmDefault.Q();
			}
			public void Oq(string g) {
				signingAlgorithmDefault.W(g);
			}
			
			/// <summary>
			/// Effective signature hash name, falling back to the default from hk().
			/// </summary>
			public string hr() {
				if (signingAlgorithm.N() > 0) return signingAlgorithm.Q();
				else return hk();
			}
			
			/// <summary>
			/// The value is kept as given unless it has at least two characters that both pass
			/// QDT.Qe and QDT.QF reports no file by that name; in that case it is rebuilt from the
			/// string by QDT.oF. A value that does name a file is read as the signature when
			/// decoding.
			/// </summary>
			public void OC(string g) {
				detachedSignatureData.W(g);
				if ((detachedSignatureData.N() >= 2) && (QDT.Qe(detachedSignatureData.QG(0)) && QDT.Qe(detachedSignatureData.QG(1))) && (!QDT.QF(detachedSignatureData.Q()))) {
					detachedSignatureData.a();
					QDT.oF(g, detachedSignatureData);
				}
			}
			
			/// <summary>
			/// Each entry point is one RunOperation code: hp 5, hj 7, hE 2, hS 8, hF 1 (reset), and
			/// further down ha 3, hm 4 and hC 6.
			/// </summary>
			public void hp() { RunOperation(5); }
			public void hj() { RunOperation(7); }
			public void hE() { RunOperation(2); }
			public void hS() { RunOperation(8); }
			public void hF() { RunOperation(1); }
			
			/// <summary>
			/// Caller streams take precedence over inputFile and outputFile but not over the
			/// progress-event options; whether they are closed after a run follows closeInputStream
			/// and closeOutputStream.
			/// </summary>
			public void Ot(QEE stream) {
				inputStream = stream;
			}
			public void OS(QEE stream) {
				outputStream = stream;
			}
			
			public void ha() { RunOperation(3); }
			public void hm() { RunOperation(4); }
			public void hC() { RunOperation(6); }
			
			/// <summary>
			/// Has no effect when idle; otherwise the request is acted on at the next Dv call, not
			/// immediately.
			/// </summary>
			public void hU() {
				if (operation != 0)
					interruptRequested = true;
			}
		#endregion

		#region Config functions
		/// <summary>
		/// Get or set of a named option: when ConfigurationString.H() is true the branch returns
		/// the current value as text, otherwise it stores the value taken from ConfigurationString
		/// and falls through to return an empty string. Names not matched here go to the base
		/// class.
		/// </summary>
		protected internal override string wX(jAT ConfigurationString) {
			// Only setting is handled; a read of this name matches no later branch and ends in the
			// base class.
			if (ConfigurationString.B("DetachedSignatureData") && !ConfigurationString.H()) {
				OC(ConfigurationString.N());
			}
			else if (ConfigurationString.B("VersionHeader")) {
				// This setting, KeyIdLength, UseFipsCompliantAlgorithms and UsePlatformAES are
				// kept through QDT rather than in fields of this instance, so ResetState does not
				// undo them.
				if (ConfigurationString.H()) return QDT.d();
				QDT.G((string)ConfigurationString.N());
			}
			
			else if (ConfigurationString.B("KeyIdLength")) {
				if (ConfigurationString.H()) return QDT.ngn.ToString() ?? "";
				// Only 8 is kept; any other value, for example 16 or 0, stores 4.
				QDT.ngn = (ConfigurationString.e() == 8) ? 8 : 4;
			}
			
			else if (ConfigurationString.B("CloseInputStreamAfterProcess") || ConfigurationString.B("CloseInputStreamAfterProcessing")) {
				if (ConfigurationString.H()) return closeInputStream.ToString() ?? "";
				closeInputStream = ConfigurationString.Y();
			}
			else if (ConfigurationString.B("CloseOutputStreamAfterProcess") || ConfigurationString.B("CloseOutputStreamAfterProcessing")) {
				if (ConfigurationString.H()) return closeOutputStream.ToString() ?? "";
				closeOutputStream = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("RequireValidSignature")) {
				if (ConfigurationString.H()) return requireValidSignature.ToString() ?? "";
				requireValidSignature = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("")) {
				if (ConfigurationString.H()) return d();
				Y(ConfigurationString.N());
			}

			else if (ConfigurationString.B("LogLevel")) {
				if (ConfigurationString.H()) return logLevel.ToString() ?? "";
				logLevel = ConfigurationString.e();
			}

			else if (ConfigurationString.B("CompressionLevel")) {
				if (ConfigurationString.H()) return compressionLevel.ToString() ?? "";
				compressionLevel = ConfigurationString.e();
			}

			else if (ConfigurationString.B("UseMemoryMode")) {
				if (ConfigurationString.H()) return useMemoryMode.ToString() ?? "";
				useMemoryMode = ConfigurationString.Y();
			}
			else if (ConfigurationString.B("PublicKeyringFile")) {
				// Reads report pubring.kbx when nothing has been stored.
				if (ConfigurationString.H()) return GetPublicKeyringFile();
				SetPublicKeyringFile(ConfigurationString.N());
			}
			else if (ConfigurationString.B("SecretKeyringFile")) {
				if (ConfigurationString.H()) return secretKeyringFile.Q();
				secretKeyringFile.W(ConfigurationString.N());
			}

			else if (ConfigurationString.B("AutoSelectDSASignatureHashAlgorithm") || ConfigurationString.B("EnsureValidDSASignatureHashAlgorithm")) {
				if (ConfigurationString.H()) return autoSelectHashAlgorithm.ToString() ?? "";
				autoSelectHashAlgorithm = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("PGPZipDir")) {
				if (ConfigurationString.H()) return pgpZipDir.Q();
				pgpZipDir.W(ConfigurationString.N());
			}

			else if (ConfigurationString.B("ReadFromProgressEvent")) {
				if (ConfigurationString.H()) return readFromProgressEvent.ToString() ?? "";
				readFromProgressEvent = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("WriteToProgressEvent")) {
				if (ConfigurationString.H()) return writeToProgressEvent.ToString() ?? "";
				writeToProgressEvent = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("ProgressEventThreshold")) {
				if (ConfigurationString.H()) return progressThreshold.ToString() ?? "";
				progressThreshold = ConfigurationString.e();
			}

			else if (ConfigurationString.B("AllowEmptyInput")) {
				if (ConfigurationString.H()) return allowEmptyInput.ToString() ?? "";
				allowEmptyInput = ConfigurationString.Y();
			}
			else if (ConfigurationString.B("UseFipsCompliantAlgorithms")) {
				if (ConfigurationString.H()) return QDT.N().ToString() ?? "";
				QDT.Q(ConfigurationString.Y());
			}

			else if (ConfigurationString.B("RecursiveDecryptMode")) {
				if (ConfigurationString.H()) return recursiveDecryptMode.ToString() ?? "";
				recursiveDecryptMode = ConfigurationString.e();
			}

			else if (ConfigurationString.B("SplitHeaders")) {
				if (ConfigurationString.H()) return splitHeaders.ToString() ?? "";
				splitHeaders = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("AllowOldPacketType")) {
				if (ConfigurationString.H()) return @or().ToString() ?? "";
				r(ConfigurationString.Y());
			}
			else if (ConfigurationString.B("ForceV3Signature")) {
				if (ConfigurationString.H()) return op().ToString() ?? "";
				U(ConfigurationString.Y());
			}

			else if (ConfigurationString.B("RequireIntegrityProtectedPacket")) {
				if (ConfigurationString.H()) return oj().ToString() ?? "";
				d(ConfigurationString.Y());
			}

			else if (ConfigurationString.B("DeleteOutputFileOnError")) {
				if (ConfigurationString.H()) return deleteOutputFileOnError.ToString() ?? "";
				deleteOutputFileOnError = ConfigurationString.Y();
			}

			else if (ConfigurationString.B("RequireEncryption")) {
				if (ConfigurationString.H()) return oa().ToString() ?? "";
				x(ConfigurationString.Y());
			}
			else if (ConfigurationString.B("RequireSignature")) {
				if (ConfigurationString.H()) return oU().ToString() ?? "";
				OG(ConfigurationString.Y());
			}

			else if (ConfigurationString.B("Filename")) {
				if (ConfigurationString.H()) return fileName.Q() ?? "";
				fileName.W(ConfigurationString.N());
			}

			else if (ConfigurationString.B("KeySelectionMethod")) {
				if (ConfigurationString.H()) return od().ToString() ?? "";
				OO(ConfigurationString.e());
			}
			else if (ConfigurationString.B("UsePlatformAES")) {
				if (ConfigurationString.H()) return QDT.a().ToString() ?? "";
				QDT.T(ConfigurationString.Y());
			}	
			else return base.wX(ConfigurationString);

			// Reached after every handled set; handled reads return earlier.
			return "";
		} // Config
		#endregion
		
		#region Private/internal methods (main)
		private void RunOperation(int requested) {
			// Re-entry guard: a call made while another operation is still running throws 129 with
			// the text from QDT.QH.
			if (operation != 0) throw new jAv(129, QDT.QH(129));
			jAv error = null;
			try {
				operation = requested;
				// Reset needs no streams, so PrepareStreams and FinishStreams are skipped for
				// codes 0 and 1.
				if (operation != 0 && operation != 1)
					PrepareStreams();
				switch (operation) {
				case 0:
				case 1: {
						ResetState();
						break;
					}
				case 2:
				case 3:
				case 4: {
						LogInfo("Starting PGP message encoding");
						// Fills the working algorithm fields that the encoders read through j, W
						// and hr.
						SelectAlgorithms();
						if (useMemoryMode) EncodeInMemory();
						else EncodeStream();
						LogInfo("Finished PGP message encoding");
						break;
					}
				case 5:
				case 6:
				case 7:
				case 8: {
						LogInfo("Starting PGP message decoding");
						// Applies the forced recursion modes; mode 0 leaves recursiveDecode to the
						// decoders' header check.
						if (recursiveDecryptMode == 2) recursiveDecode = false;
						else if (recursiveDecryptMode == 1) recursiveDecode = true;
						signatureVerified = false;
						messageDecrypted = false;
						if (useMemoryMode) DecodeInMemory();
						else DecodeStream();
						// Runs only when decoding returned normally, so a missing signature or
						// encryption is reported after the output has already been written.
						CheckRequirements(operation);
						LogInfo("Finished PGP message decoding");
						break;
					}
				}
			} catch (jAv ex) {
				error = ex;
			} finally {
				// The error event is raised before stream cleanup with the failure flag, so any
				// DeleteOutputFileOnError delete happens after handlers have seen the error.
				if (error != null) T(error.W(), error.x());
				if (operation != 0 && operation != 1) FinishStreams(error != null);
				// Cleared last because FinishStreams reads operation to decide on PGPZip
				// extraction; clearing it in finally lets the next call proceed even after a
				// failure.
				operation = 0;
			}
			// The same jAv is rethrown only after cleanup has finished.
			if (error != null) throw error;
		}
		
		/// <summary>
		/// Restores per-message data, algorithm defaults, key lists and most options;
		/// detachedSignatureData, the stream fields and the options set in the constructor are left
		/// as they are.
		/// </summary>
		private void ResetState() { // Reset Internal Vars
			operation = 0;
			
			detachedSigning = false;
			clearSigning = false;
			
			// Defaults used while no working algorithm has been chosen: SHA256, AES128 and zip.
			signingAlgorithmDefault.W("SHA256");
			passphrase.a();
			encryptionAlgorithmDefault.W("AES128");
			compressionMethodDefault.W("zip");
			
			inputMessage.a();
			outputMessage.a();
			inputFile.a();
			outputFile.a();
			
			publicKeyringFile.a();
			
			secretKeyringFile.a();
			signingAlgorithm.a();
			encryptionAlgorithm.a();
			compressionMethod.a();
			pgpZipDir.a();
			
			pgpZip.G();
			fileName.a();
			
			asciiArmor = false;
			overwrite = false;
			
			recipientKeys.Clear();
			keys.Clear();
			signerKeys.Clear();
			headers.Clear();
			
			closeInput = false;
			closeOutput = false;
			
			logLevel = 1;
			// Strict verification and per-key hash adjustment are on by default.
			requireValidSignature = true;
	
			compressionLevel = 4;
			inputLength = 0L;
			this.bytesProcessed = 0L;
			this.progressPending = 0L;
			autoSelectHashAlgorithm = true;
			
			autoSelectFlags = 0;
			autoSelectCompression = false;
			autoSelectEncryption = false;
			autoSelectSignatureHash = false;
			
			readFromProgressEvent = false;
			writeToProgressEvent = false;
			inputFinished = false;
			allowEmptyInput = false;
			splitHeaders = true;
			
			// Restores integrity protection, which SelectAlgorithms may have turned off for a
			// recipient during an earlier run.
			useIntegrityProtection = true;
			
			signatureVerified = false;
			messageDecrypted = false;
			
			interruptRequested = false;
		}
		/// <summary>
		/// Resets the counters and picks the run's input and output. For both sides the progress
		/// event comes first, then a caller stream, then the file, then the in-memory buffer, and
		/// closeInput and closeOutput record which of them FinishStreams must close.
		/// </summary>
		private void PrepareStreams() {
			jEW message = new jEW();
			inputLength = bytesProcessed = 0L; progressPending = 0L; inputFinished = false;
			// The overwrite check applies only when output will go to outputFile, that is, with no
			// progress-event output and no caller stream.
			if (!writeToProgressEvent && outputStream == null && outputFile.N() > 0 && !overwrite && QDT.QF(outputFile.Q())) {
				throw new jAv(135, "OutputFile already exists and Overwrite is False.");
			}
			// Before encoding, the PGPZip directory is packed into inputFile, or into inputMessage
			// when no input file is set, so the encoder then reads the archive as its input.
			if ((pgpZipDir.N() > 0) && ((operation == 2 || operation == 3) || operation == 4)) {
				if ((inputFile.N() > 0) && !overwrite && QDT.QF(inputFile.Q())) {
					throw new jAv(135, "PGPZip temp file already exists and Overwrite is False.");
				}
				pgpZip.G();
				pgpZip.M(overwrite);
				message.W("Starting to compress PGPZip files \"");
				message.Q(pgpZipDir.Q());
				message.Q("\" to ");
				if (inputFile.N() > 0) {
					pgpZip.qA(inputFile.Q());
					message.Q("\"");
					message.Q(inputFile.Q());
					message.Q("\"");
				} else {
					inputMessage.a();
					pgpZip.G(inputMessage);
					message.Q("memory");
				}
				LogInfo(message.Q());
				pgpZip.I(pgpZipDir.Q());
				pgpZip.qk();
				LogInfo("Finished compressing PGPZip files");
			}
			closeInput = closeOutput = false;
			if (readFromProgressEvent) {
				LogVerbose("Starting to read data from Progress event");
				// The adapter is built on this instance, and closeInput is set so FinishStreams
				// closes it.
				inputStream = new QDi(this);
				closeInput = true;
			} else if (inputStream == null) {
				if (inputFile.N() > 0) {
					try {
						LogInfo("Starting to read data from \"" + inputFile.Q() + "\"");
						inputStream = new QES(inputFile.Q());
					} catch (System.IO.FileNotFoundException ex) {
						throw new jAv(115, "An I/O exception has occurred: " + jAv.d(ex));
					}
				} else {
					LogVerbose("Starting to read data from InputMessage property");
					inputStream = new QEG(inputMessage.H());
				}
				closeInput = true;
			} else {
				LogVerbose("Starting to read data from InputStream property");
				// A caller stream is closed afterwards only if closeInputStream allows it.
				closeInput = closeInputStream;
			}
			try {
				// Any failure to get the length leaves -1, which turns off percentage reporting.
				inputLength = inputStream.vg();
			} catch (System.Exception) {
				inputLength = -1;
			}

			if (writeToProgressEvent) {
				LogVerbose("Starting to write data to Progress event");
				outputStream = new QDH(this);
				closeOutput = true;
			} else if (outputStream == null) {
				if (outputFile.N() > 0) {
					try {
						LogInfo("Starting to write data to \"" + outputFile.Q() + "\"");
						outputStream = new QEX(outputFile.Q());
					} catch (System.IO.FileNotFoundException ex) {
						throw new jAv(116, "An I/O exception has occurred: " + jAv.d(ex));
					}
				} else {
					LogVerbose("Starting to write data to OutputMessage property");
					// In-memory output; FinishStreams copies its content into outputMessage before
					// closing it.
					outputStream = new QEA();
				}
				closeOutput = true;
			} else {
				LogVerbose("Starting to write data to OutputStream property");
				closeOutput = closeOutputStream;
			}
		}
		/// <summary>
		/// Logs, closes the streams this run owns, optionally deletes a failed output file, then
		/// unpacks PGPZip output; RunOperation calls it from finally whether or not the operation
		/// failed.
		/// </summary>
		private void FinishStreams(bool failed) {
			jEW message = new jEW();
			if (inputFile.N() > 0) {
				message.W("Finished reading data from file \"");
				message.Q(inputFile.Q());
				message.Q("\"");
				LogInfo(message.Q());
			} else {
				LogVerbose("Finished reading data");
			}
			if (outputFile.N() > 0) {
				message.W("Finished writing data to file \"");
				message.Q(outputFile.Q());
				message.Q("\"");
				LogInfo(message.Q());
			} else {
				LogVerbose("Finished writing data");
			}
			try {
				if (closeInput && inputStream != null) {
					LogDebug("Closing input stream");
					inputStream.vP();
					inputStream = null;
				}
				if (closeOutput && outputStream != null) {
					LogDebug("Closing output stream");
					// The in-memory buffer is read into outputMessage before vP is called on it.
					if (outputStream is QEA) outputMessage.H(((QEA)outputStream).T());
					outputStream.vP();
					try {
						// Deletion needs all of these: the option set, a failed run, output not
						// going to the progress event, a QEX file stream and a non-empty
						// outputFile; any exception from QDT.QR is swallowed.
						if ((deleteOutputFileOnError && failed) && (!writeToProgressEvent) && outputStream is QEX && outputFile.N() > 0)
							QDT.QR(outputFile.Q());
					} catch (System.Exception) {
					}
					// Only streams closed here are set to null; a caller stream that is kept open
					// stays assigned for the next run.
					outputStream = null;
				}
			} catch (System.IO.IOException) {
				throw new jAv(116, "Error writing data.");
			}
			// After a decrypt or verify, the decoded output is unpacked into pgpZipDir, read from
			// outputFile or from outputMessage; operation 8 is excluded.
			if ((pgpZipDir.N() > 0) && ((operation == 5 || operation == 6) || operation == 7)) {
				pgpZip.G();
				pgpZip.M(overwrite);
				pgpZip.r(pgpZipDir.Q());
				message.W("Starting to extract PGPZip files from ");
				if (outputFile.N() > 0) {
					pgpZip.qA(outputFile.Q());
					message.Q("\"");
					message.Q(outputFile.Q());
					message.Q("\"");
				} else {
					pgpZip.OG(outputMessage.p());
					message.Q("memory");
				}
				message.Q(" to \"");
				message.Q(pgpZipDir.Q());
				message.Q("\"");
				bool extracted = false;
				// A jAv from qz skips the extraction log and pgpZip.N() without failing the run.
				try {
					pgpZip.qz();
					extracted = true;
				} catch (jAv) {
				}
				if (extracted) {
					LogInfo(message.Q());
					pgpZip.N();
					LogInfo("Finished extracting PGPZip files");
				}
			}
		}
		/// <summary>
		/// Copies the defaults into the working algorithm fields, then lets key preferences replace
		/// them when auto-selection is on. Compression starts from the id of the default name and
		/// may be overwritten by a signer, only when not encrypting, and then by the recipients.
		/// </summary>
		private void SelectAlgorithms() {
			signingAlgorithm.QB(signingAlgorithmDefault);
			compressionMethod.QB(compressionMethodDefault);
			encryptionAlgorithm.QB(encryptionAlgorithmDefault);
			jEW buffer = new jEW();
			byte compression = QDT.Tj(a());
			bool sign = (operation == 3 || operation == 4);
			bool encrypt = (operation == 2 || operation == 4);
			// An encryption name whose id from QDT.TS is 0 turns encryption off here, so no
			// recipient preferences are consulted.
			if (encrypt && QDT.TS(x()) == 0) encrypt = false;
			if (sign && ((autoSelectHashAlgorithm || autoSelectSignatureHash) || autoSelectCompression)) {
				byte hashId = 0;
				bool hasSigningKey = false;
				QkY signingKeys = keys;
				// Keys whose x() is false are skipped. The last usable key decides the signature
				// hash and the compression; with only autoSelectHashAlgorithm, hashId carries from
				// key to key through QDT.p, starting from the default hash id.
				for (int index = 0; index < signingKeys.Count; index++) {
					Qbm key = (Qbm)signingKeys[index];
					if (!key.x()) {
						continue;
					}
					hasSigningKey = true;
					if (autoSelectSignatureHash) {
						buffer.a();
						key.Z(buffer);
						// Takes the first byte of the list that key.Z fills.
						hashId = (byte)buffer.QG(0);
					}
					if (!encrypt && autoSelectCompression) {
						buffer.a();
						key.od(buffer);
						compression = (byte)buffer.QG(0);
					}
					if (autoSelectHashAlgorithm) {
						if (hashId == 0)
							hashId = QDT.QZ(hk());
						hashId = QDT.p(key.K(), key.c(), hashId);
					}
				}
				// The working hash name changes only if at least one usable signing key was found.
				if ((autoSelectHashAlgorithm || autoSelectSignatureHash) && hasSigningKey) {
					signingAlgorithm.W(QDT.TA(hashId));
					buffer.W("Automatically selected signature hash algorithm: \"");
					buffer.Q(signingAlgorithm.Q());
					buffer.Q("\"");
					LogInfo(buffer.Q());
				}
			}
			if (encrypt) {
				byte symmetricAlgorithm = 0;
				QkY recipients = recipientKeys;
				for (int index = 0; index < recipients.Count; index++) {
					Qbm recipient = (Qbm)recipients[index];
					// Recipients count when p() or x() is true; as with signers, the last usable
					// one decides.
					if (!recipient.p() && !recipient.x()) {
						continue;
					}
					if (autoSelectEncryption) {
						buffer.a();
						recipient.H(buffer);
						symmetricAlgorithm = (byte)buffer.QG(0);
					}
					if (autoSelectCompression) {
						buffer.a();
						recipient.od(buffer);
						compression = (byte)buffer.QG(0);
					}
					// A recipient reporting Qo() of 0 turns integrity protection off, and only
					// ResetState turns it back on.
					if (allowOldPacketType) {
						int features = recipient.Qo();
						if (features == 0) this.useIntegrityProtection = false;
					}
				}
				if (autoSelectEncryption) {
					encryptionAlgorithm.W(QDT.TR(symmetricAlgorithm));
					buffer.W("Automatically selected encryption algorithm: \"");
					buffer.Q(encryptionAlgorithm.Q());
					buffer.Q("\"");
					LogInfo(buffer.Q());
				}
			}
			if (autoSelectCompression) {
				compressionMethod.W(QDT.TF(compression));
				buffer.W("Automatically selected compression method: \"");
				buffer.Q(compressionMethod.Q());
				buffer.Q("\"");
				LogInfo(buffer.Q());
			}
		}
		/// <summary>
		/// Streaming decode: either checks a detached signature against the input, or reads the
		/// input through a Qbb armor reader, copies the armor headers, and then handles a
		/// clear-signed body or walks the packets.
		/// </summary>
		private void DecodeStream() {
			bool detached = false;
			bool clearSigned = false;
			Qbb armor = new Qbb();
			headers.Clear();
			// The detached path applies only to verify codes 6 and 7; for 5 and 8,
			// detachedSignatureData is not consulted.
			if (detachedSignatureData != null && detachedSignatureData.N() > 0 && (operation == 6 || operation == 7)) {
				detached = true;
				LogInfo("Detached signature specified.");
				// A value naming an existing file is replaced by that file's contents before use.
				if (QDT.QF(detachedSignatureData.Q())) {
					jEW signatureFile = new jEW();
					signatureFile.W("Read deatched signature data from: \"");
					signatureFile.G(detachedSignatureData.Q(), detachedSignatureData.N());
					signatureFile.Q("\"");
					LogInfo(signatureFile.Q());
					signatureFile.a();
					QDT.oi(detachedSignatureData.Q(), signatureFile);
					detachedSignatureData.QB(signatureFile);
				}
				LogVerbose("Checking if detached signature is ASCII armored or not");
				// The first byte decides, through QDT.Ql, whether the armored branch is taken; an
				// armored detached signature must decode to armor type 5, or 119 is thrown.
				if (QDT.Ql(detachedSignatureData.H()[0])) {
					LogVerbose("Detached signature is ASCII armored, starting to decode");
					armor.El(detachedSignatureData, false);
					LogVerbose("ASCII armored decoding complete");
					if (!(armor.s() == 5)) {
						throw new jAv(119, "Not a signature message.");
					}
					VerifyDetachedSignature(armor.Y(), armor.r());
				} else {
					LogVerbose("Detached signature is not ASCII armored");
					VerifyDetachedSignature(detachedSignatureData.H(), detachedSignatureData.N());
				}
				detachedSignatureData.a();
			} else {
				// Normal path: the armor reader gets this instance and reads the input stream,
				// with allowEmptyInput passed along.
				armor.I(this);
				armor.EX(inputStream, allowEmptyInput);
			}
			// Armor type 99 marks input that was not armored, so no headers are copied then.
			if (!(armor.s() == 99)) {
				LogVerbose("Starting to read message headers");
				for (int index = 0; index < armor.Q(); index++) {
					headers.Add(new jLN(armor.s(index), armor.L(index)));
				}
				LogVerbose("Finished reading message headers");
			}
			// Auto mode: recursion is turned on only when an armor header value contains the
			// marker text searched for here.
			if (recursiveDecryptMode == 0) {
				recursiveDecode = false;
				for (int count = armor.Q(), index = 0; index < count; index++) {
					jEW header = new jEW();
					header.W(armor.L(index));
					if (header.QL("PGP Command Line") >= 0) {
						recursiveDecode = true;
						LogVerbose("Found special version header, will recursive decode the message.");
						break;
					}
				}
			}
			if (!detached) {
				if (!(armor.s() == 99)) {
					LogVerbose("Message is ASCII armored, starting to decode");
					// Type 6 is a clear-signed message, verified and written by VerifyClearSigned;
					// type 5 only logs a warning and then goes on to packet reading.
					if (armor.s() == 6) {
						clearSigned = true;
						VerifyClearSigned(armor);
					} else if (armor.s() == 5)
						LogInfo("Warning: Not a signed message.");
				}
			}
			if ((!detached) && (!clearSigned)) {
				QbD state = new QbD();
				LogInfo("Starting to read packets");
				// The decode flags come from the code: recipients only for 8, decrypt for 5 and 7,
				// verify for 6 and 7.
				ReadPackets(armor, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7, state);
				LogInfo("Finished reading packets");
			}
		}
		/// <summary>
		/// Streaming packet walk. QmX.G appends the next packet from source to packets, and in mode
		/// 0 that packet picks the mode: 1 encrypted, 2 signature, 5 one-pass, 3 compressed, 4
		/// literal, with marker packets skipped. Decryption and decompression recurse with the
		/// inner packet source and the same state, so hashes and the count of open one-pass packets
		/// carry across nesting levels.
		/// </summary>
		private void ReadPackets(QbS source, bool recipientsOnly, bool decrypt, bool verify, QbD state) {
			int mode = 0;
			QkY packets = new QkY();
			QkY pendingSignatures = new QkY();
			// Literal content is copied in 128 KiB chunks.
			byte[] buffer = new byte[131072];
			int start = 0;

			while (true) {
				start = packets.Count;
				LogVerbose("Reading next packet");
				QmX.G(source, packets);
				// No packet appended means the source is exhausted.
				if (packets.Count <= start) {
					LogVerbose("No more packets");
					break;
				}
				// packets keeps every packet read at this level; only the newest is examined here,
				// but DecryptStream scans the whole list for session key packets.
				QmD packet = (QmD)packets[start];
				LogPacket(packet);
				// A mode stays in force for later packets until a one-pass packet sets it back to
				// 0; only in mode 0 is a marker skipped or an unknown type rejected with 123.
				if (mode == 0) {
					if (packet.M() == 1 || packet.M() == 3 || packet.M() == 9 || packet.M() == 18) {
						mode = 1;
						LogInfo("Found encrypted packet");
					} else if (packet.M() == 2) {
						mode = 2;
						LogInfo("Found signed packet");
					} else if (packet.M() == 4) {
						mode = 5;
						LogInfo("Found one-pass signature packet");
					} else if (packet.M() == 8) {
						mode = 3;
						LogInfo("Found compressed packet");
					} else if (packet.M() == 11) {
						mode = 4;
						LogInfo("Found literal packet");
					} else if (packet.M() == 10) {
						LogInfo("Skip marker packet");
						continue;
					} else {
						throw new jAv(123, "Unknown PGP message type");
					}
				}
				switch (mode) {
				case 1: {
						jEW keyId = new jEW();
						// Type-1 session key packets are reported as recipient info as they
						// arrive; the data packet of type 9 or 18 ends a recipients-only run and
						// otherwise is decrypted.
						if (packet.M() == 1) {
							Qmo keyPacket = (Qmo)packet;
							keyId.a();
							QDT.Oq(keyPacket.L(), 8, keyId);
							K(keyId.Q(), QDT.Ty(keyPacket.x()));
						} else if (packet.M() == 9 || packet.M() == 18) {
							if (recipientsOnly) return;
							DecryptStream(packet, packets, recipientsOnly, decrypt, verify, state);
						}
						break;
					}
				case 2:
				case 4: {
						if (packet.M() == 11) {
							LogInfo("Starting to output message");
							Qmm literal = (Qmm)packet;
							// The literal's content is first tried as a nested packet source with
							// fresh state; any exception is logged and Y() is called on the
							// literal. The copy loop below runs afterwards in both cases.
							if (recursiveDecode) {
								try {
									LogInfo("trying to recursive decode.");
									QbD nestedState = new QbD();
									ReadPackets(literal, recipientsOnly, decrypt, verify, nestedState);
								} catch (System.Exception) {
									LogInfo("Recursive decode fail, rolling back.");
									((Qmk)literal).Y();
								}
							}

							try {
								int read = 0;
								do {
									// A read of 0 keeps the loop going; it ends on a negative
									// result.
									read = literal.ED(buffer, 131072);
									if (read > 0) {
										if (verify) {
											// When no earlier one-pass or signature packet
											// prepared hashes, one hash for each of the first
											// seven entries of Qbz.P is started, so a signature
											// arriving after the literal can still be matched by
											// id.
											if (state.G.Count <= 0) {
												for (int index = 0; index < 7; index++) {
													state.B.I(Qbz.P[index]);
													HashAlgorithm hash = QDT.H(Qbz.P[index]);
													state.G.Add(hash);
												}
											}
											try {
												for (int index = 0; index < state.G.Count; index++) {
													HashAlgorithm hash = (HashAlgorithm)state.G[index];
													// state.B holds hash ids in the same order as the
													// hash objects in state.G, and VerifyWithHashes
													// relies on that pairing.
													QDT.r(hash, buffer, 0, read);
												}
											} catch (System.Security.Cryptography.CryptographicException cryptoEx) {
												throw new jAv(cryptoEx);
											}
										}
										// Output receives the content even when verification later
										// fails.
										outputStream.Fk(buffer, 0, read);
									}
								} while (read >= 0);
							} catch (System.IO.IOException ioEx) {
								throw new jAv(ioEx, 116, "Error writing data.");
							}
							// The decoded file name replaces fileName, so the caller can read it
							// after decoding.
							fileName.W(literal.O());
							LogInfo("Finished outputting message");
							// Signatures that came before the literal are checked here against the
							// accumulated hashes.
							for (int index = 0; index < pendingSignatures.Count; index++) {
								LogInfo("Starting to verify message");
								Qmz signature = (Qmz)pendingSignatures[index];
								VerifyWithHashes(signature, state.B, state.G);
								LogInfo("Finished verifying message");
								pendingSignatures.Clear();
							}
						} else if (packet.M() == 2) {
							if (verify) {
								// With no open one-pass packet, a signature comes before the data
								// it signs, so it is queued and its hash started; otherwise it
								// closes the latest one-pass and is checked now.
								if (state.E <= 0) {
									Qmz signature = (Qmz)packet;
									int hashId = signature.gC();
									pendingSignatures.Add(packet);
									state.B.I((byte)(hashId & 0xFF));
									HashAlgorithm hash = QDT.H(hashId);
									state.G.Add(hash);
								} else {
									LogInfo("Starting to verify message");
									state.E--;
									Qmz signature = (Qmz)packet;
									VerifyWithHashes(signature, state.B, state.G);
									LogInfo("Finished verifying message");
								}
							} else {
								// Without verification, a signature only raises error event 119
								// and decoding continues.
								T(119, "A signature was detected, but not verified.");
							}
						}
						break;
					}
				case 3: {
						if (packet.M() == 8) {
							LogInfo("Starting to decompress message");
							// The recursion shares state with the outer level.
							ReadPackets((Qbf)packet, recipientsOnly, decrypt, verify, state);
							LogInfo("Finished decompressing message");
						}
						break;
					}
				case 5: {
						LogInfo("Found One-pass signature, starting to compute hash");
						if (verify) {
							// Counts an open one-pass and starts its hash; mode returns to 0 so
							// the next packet picks the mode again.
							state.E++;
							QmN onePass = (QmN)packet;
							state.B.I((byte)(onePass.N() & 0xFF));
							HashAlgorithm hash = QDT.H(onePass.N());
							state.G.Add(hash);
						}
						mode = 0;
						break;
					}
				}

			}
			// Checked at the end of each call that finishes its loop: a one-pass without its
			// closing signature, or a queued signature with no literal after it, throws 134.
			if (state.E > 0 || pendingSignatures.Count > 0) {
				throw new jAv(134, "Unsupported signature structure.");
			}

		}
		/// <summary>
		/// Recovers the session key from the packets read so far, decrypts the data packet and
		/// walks its content with ReadPackets. The key search has two passes, both stopping once
		/// sessionKey.U() is positive: first exact key-id matches and passphrase packets, then
		/// type-1 packets only, with wildcard lookups allowed.
		/// </summary>
		private void DecryptStream(QmD encrypted, QkY packets, bool recipientsOnly, bool decrypt, bool verify, QbD state) {
			jEW keyId = new jEW();
			jEY sessionKey = new jEY();
			byte algorithm = 0;
			for (int index = 0; sessionKey.U() <= 0 && index < packets.Count; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 1) {
					Qmo keyPacket = (Qmo)packet;
					keyId.a();
					QDT.Oq(keyPacket.L(), 8, keyId);
					Qbm key = null;
					key = FindDecryptionKey(keyId.Q(), false);
					if (key != null) {
						key.oZ(this);
						key.oM(keyPacket);
						// The algorithm id comes from the packet that yielded the key.
						sessionKey.to(keyPacket.a(), keyPacket.W());
						algorithm = keyPacket.N();
					}
				} else if (packet.M() == 3) {
					// Passphrase packets are tried only when QDT.Qv(d()) is false.
					if (!QDT.Qv(d())) {
						QDQ passphrasePacket = (QDQ)packet;
						passphrasePacket.B(d(), sessionKey);
						algorithm = passphrasePacket.L();
					}
				}
			}
			jEW message = new jEW();
			message.W("Symmetric algorithm is: ");
			message.Q(QDT.TR(algorithm));
			LogInfo(message.Q());
			for (int index = 0; sessionKey.U() <= 0 && index < packets.Count; index ++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 1) {
					Qmo keyPacket = (Qmo)packet;
					keyId.a();
					QDT.Oq(keyPacket.L(),8, keyId);
					Qbm key = null;
					key = FindDecryptionKey(keyId.Q(),true);
					if (key != null) {
						key.oZ(this);
						key.oM(keyPacket);
						sessionKey.to(keyPacket.a(), keyPacket.W());
					}
				}
			}
			// When neither pass produced a key, error 130 is thrown.
			if (!(sessionKey.U() > 0)) {
				throw new jAv(130, "The required decryption key was not specified.");
			}
			// The symmetric algorithm id must pass QDT.On against Qbz.b, or error 125 names it.
			if (!QDT.On(Qbz.b, 8, algorithm)) {
				jEW error = new jEW();
				error.W("Unsupported symmetric algorithm: ");
				error.Q(QDT.TR(algorithm));
				error.Q(".");
				throw new jAv(125, error.Q());
			}
			LogVerbose("Decrypted packets:");
			if (encrypted.M() == 9) {
				// Type 9 carries no integrity protection, so RequireIntegrityProtectedPacket
				// rejects it with 146 before decryption.
				if (requireIntegrityProtection)
					throw new jAv(146,"Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
				QDC dataPacket = (QDC)encrypted;
				dataPacket.T(sessionKey.p(), sessionKey.U(), algorithm);
				ReadPackets(dataPacket, recipientsOnly, decrypt, verify, state);
			} else if (encrypted.M() == 18) {
				QDj protectedPacket = (QDj)encrypted;
				protectedPacket.L(sessionKey.p(), sessionKey.U(), (int)algorithm);
				ReadPackets(protectedPacket, recipientsOnly, decrypt, verify, state);
				// protectedPacket.c() runs only after the inner walk has returned.
				protectedPacket.c();
			}
			// Set only when decryption and the inner walk returned normally.
			messageDecrypted = true;
		}
		/// <summary>
		/// Verifies a clear-signed armored message from the stream. Hashes are prepared from the
		/// armor's hash header, the text part is canonicalized and hashed while the original bytes
		/// go to output, and the trailing signature part is parsed and matched to those hashes.
		/// </summary>
		private void VerifyClearSigned(Qbb armor) {
			jEW message = new jEW();
			jEW hashHeader = new jEW();
			hashHeader.W(armor.B());
			QkY hashes = new QkY();
			jEW hashIds = new jEW();
			// The header is split on commas into one id and one hash per name; a negative search
			// result takes the rest of the header, and end++ steps past the separator, so for
			// "SHA256,SHA512" two entries are made.
			if (hashHeader.N() > 0) {
				int end = 0;
				int start = 0;
				jEW name = new jEW();
				do {
					start = end;
					end = hashHeader.Q(",", start);
					end = (end < 0) ? hashHeader.N() : end;
					name.a(hashHeader.Qp(start), end - start);
					name.O();
					hashIds.I(QDT.QZ(name.Q()));
					HashAlgorithm hash = QDT.H(QDT.QZ(name.Q()));
					hashes.Add(hash);
					end++;
				} while (end <= hashHeader.N());
			} else {
				// With no hash header, the first seven entries of Qbz.P are prepared so that any
				// of them can match.
				for (int index = 0; index < 7; index++) {
					hashIds.I(Qbz.P[index]);
					HashAlgorithm hash = QDT.H(Qbz.P[index]);
					hashes.Add(hash);
				}
			}
			byte[] buffer = new byte[131072];
			jEW canonical = new jEW();
			jEW pending = new jEW();
			int read = 0;
			do {
				try {
					// tg with true yields the text part; pending carries a partial result from one
					// chunk to the next, and QDT.oh turns what is left into final bytes once tg
					// returns no more data.
					read = armor.tg(buffer, 131072, true);
					if (read > 0) {
						canonical.a();
						QDT.O(buffer, read, false, canonical, pending);
						for (int index = 0; index < hashes.Count; index++) {
							HashAlgorithm hash = (HashAlgorithm)hashes[index];
							QDT.r(hash, canonical.H(), 0, canonical.N());
						}
						// The original chunk, not the canonical form, goes to output.
						outputStream.Fk(buffer, 0, read);
					} else {
						jEW remaining = new jEW();
						QDT.oh(pending, remaining);
						if (remaining.N() > 0) {
							for (int index = 0; index < hashes.Count; index++) {
								HashAlgorithm hash = (HashAlgorithm)hashes[index];
								QDT.G(hash, remaining.H(), remaining.N());
							}
						}
					}
				} catch (System.IO.IOException e) {
					throw new jAv(e, 116, "Error writing data.");
				} catch (System.Security.Cryptography.CryptographicException e) {
					throw new jAv(e);
				}
			} while (read >= 0);
			jEW signatureData = new jEW();
			do {
				// tg with false yields the signature part, which is collected whole before
				// parsing.
				read = armor.tg(buffer, 131072,false);
				if (read > 0)
					signatureData.O(buffer, read);
			} while (read >= 0);
			QkY signaturePackets = new QkY();
			QmX.B(signaturePackets, signatureData.H(), signatureData.N());
			message.W("Packets in clear signature: count = ");
			message.L(signaturePackets.Count);
			LogVerbose(message.Q());
			LogPackets(signaturePackets);
			// Only type-2 packets are checked; VerifyWithHashes throws 119 when a signature's hash
			// id was not prepared.
			for (int index = 0; index < signaturePackets.Count; index++) {
				QmD packet = (QmD)signaturePackets[index];
				if (packet.M() == 2) {
					Qmz signature = (Qmz)packet;
					VerifyWithHashes(signature, hashIds, hashes);
				}
			}
		}
		/// <summary>
		/// Finds the signer key by the signature's key id, checks the signature against the given
		/// hash and reports the result. Status is 2 when no key is found, 0 or 1 from key.ty, and 3
		/// when verification succeeded and key.QH().f(keyId) is true.
		/// </summary>
		private void VerifySignature(Qmz signature, System.Security.Cryptography.HashAlgorithm hash) {
			jEW keyId = new jEW();
			QDT.Oq(signature.PS(), 8, keyId);
			// Signature info is reported before the key lookup, so handlers see it even when the
			// lookup fails.
			B(keyId.Q(), QDT.TA(signature.gC()), QDT.Ty(signature.gJ()));
			int status = 2;
			Qbm key = null;
			key = FindSignerKey(keyId.Q());
			if (key != null) {
				bool verified = false;
				verified = key.ty(signature, keyId.Q(), hash);
				status = (verified) ? 0 : 1;
				if (verified && key.QH().f(keyId.Q())) status = 3;
			}
			// With requireValidSignature, statuses 2 and 1 throw 114 and 119 and no verification
			// event is raised; status 3 passes.
			if (requireValidSignature) {
				if (status == 2) {
					throw new jAv(114, "The required signer key could not be found.");
				}
				if (status == 1) {
					throw new jAv(119, "The signature could not be verified.");
				}
			}
			// Only status 0 sets signatureVerified inside a().
			a(keyId.Q(), status);
		}
		/// <summary>
		/// Parses the detached signature and starts one hash per signature packet in order. It then
		/// reads the whole input through those hashes, copying it to output and reporting progress,
		/// and verifies the signatures in the same order, so for packets [sig, other, sig] the two
		/// signatures use hashes 0 and 1.
		/// </summary>
		private void VerifyDetachedSignature(byte[] data, int length) {
			QkY packets = new QkY();
			jEW message = new jEW();
			QmX.B(packets, data, length);
			message.W("Packets in detached signature: count = ");
			message.L(packets.Count);
			LogVerbose(message.Q());
			LogPackets(packets);
			QkY hashes = new QkY();
			for (int index = 0; index < packets.Count; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 2) {
					Qmz signature = (Qmz)packet;
					System.Security.Cryptography.HashAlgorithm hash = QDT.H(signature.gC());
					hashes.Add(hash);
				}
			}
			try {
				byte[] buffer = new byte[131072];
				bool hasInput = false;
				int read = 0;
				while ((read = inputStream.ow(buffer)) > 0) {
					if (!hasInput) hasInput = true;
					for (int index = 0; index < hashes.Count; index++) {
						HashAlgorithm hash = (HashAlgorithm)hashes[index];
						QDT.r(hash, buffer, 0, read);
					}
					outputStream.Fk(buffer, 0, read);
					this.Dv(read);
				}
				// Empty input is error 141 unless AllowEmptyInput is set.
				if (!allowEmptyInput && !hasInput) {
					throw new jAv(141, QDT.QH(141));
				}
			} catch (System.IO.IOException e) {
				throw new jAv(115, "An I/O exception has occurred: " + jAv.d(e));
			} catch (System.Security.Cryptography.CryptographicException e) {
				throw new jAv(e);
			}

			int hashIndex = 0;
			for (int index = 0; index < packets.Count; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 2) {
					Qmz signature = (Qmz)packet;
					HashAlgorithm hash = (HashAlgorithm)hashes[hashIndex++];
					VerifySignature(signature, hash);
				}
			}
		}
		/// <summary>
		/// In-memory decode: loads the whole message, or the detached signature, into data and
		/// removes armor when the first byte shows it. It copies headers, handles clear-signed and
		/// detached signatures directly, and otherwise parses the packets and hands the list to
		/// DecodePackets.
		/// </summary>
		private void DecodeInMemory() { // Decode PGP message using memory
			jEW data = new jEW();
			bool detached = false;
			if (detachedSignatureData != null && detachedSignatureData.N() > 0 && (operation == 6 || operation == 7)) {
				detached = true;
				LogInfo("Detached signature specified, starting to verify detached signature");
				if (QDT.QF(detachedSignatureData.Q())) {
					jEW signatureFile = new jEW();
					signatureFile.W("Read deatched signature data from: \"");
					signatureFile.G(detachedSignatureData.Q(), detachedSignatureData.N());
					signatureFile.Q("\"");
					LogInfo(signatureFile.Q());
					signatureFile.a();
					QDT.oi(detachedSignatureData.Q(), signatureFile);
					detachedSignatureData.QB(signatureFile);
				}
				// In the detached case data holds the signature; the input itself is read later by
				// VerifyDetachedSignature.
				data.QB(detachedSignatureData);
				detachedSignatureData.a();
			} else {
				ReadAll(inputStream, data);
				if (!allowEmptyInput && !(data.N() > 0)) {
					throw new jAv(141, QDT.QH(141));
				}
			}
			// Empty data ends the decode without error; when allowEmptyInput is false, empty input
			// has already thrown above.
			if (!(data.N() > 0)) return;
			headers.Clear();
			if (QDT.Ql(data.H()[0])) {
				Qbb armor = new Qbb();
				LogInfo("Message is ASCII armored, starting to decode ASCII armor");
				armor.El(data,false);
				// From here on, data holds the armor body instead of the armored text.
				data.c(armor.Y(), armor.r());
				for (int index = 0; index < armor.Q(); index++) {
					headers.Add(new jLN(armor.s(index), armor.L(index)));
				}
				// Clear-signed (6) and detached (5 with a detached request) messages finish here;
				// type 5 without a detached request only logs a warning and is decoded as packets.
				if (armor.s() == 6) {
					VerifyClearSignedInMemory(armor.L(), armor.Y(), armor.r());
					return;
				} else if (armor.s() == 5) {
					if (detached) {
						VerifyDetachedSignature(armor.Y(), armor.r());
						return;
					} else LogInfo("Warning: Not a signed message.");
				}
				if (recursiveDecryptMode == 0) {
					recursiveDecode = false;
					for (int count = armor.Q(), index = 0; index < count; index++) {
						jEW header = new jEW();
						header.W(armor.L(index));
						if (header.QL("PGP Command Line") >= 0) {
							recursiveDecode = true;
							LogVerbose("Found special Version header, will recursive decode the message.");
							break;
						}
					}
				}
			} else if (detached) {
				VerifyDetachedSignature(data.H(), data.N());
			}
			QkY packets = new QkY();
			QmX.B(packets, data.H(), data.N());
			LogInfo("Starting to decode packets");
			LogPackets(packets);
			// Same flag derivation as the streaming path: 8 recipients only, 5 and 7 decrypt, 6
			// and 7 verify.
			DecodePackets(packets, operation == 8, operation == 5 || operation == 7, operation == 6 || operation == 7);
			LogInfo("Finished decoding packets");
		}
		/// <summary>
		/// In-memory packet walk over a list that is edited in place. State 0 classifies the packet
		/// at index, records start and steps index back, so the same packet is handled again in the
		/// new state. States 1 to 4 then decrypt, verify, decompress or output, replace what they
		/// consumed, and step back once more so the result is classified again.
		/// </summary>
		private void DecodePackets(QkY packets, bool recipientsOnly, bool decrypt, bool verify) {
			if (packets == null || !(packets.Count > 0)) return;
			int state = 0, start = 0;
			jEW message = new jEW();
			// index runs one past the end, where packet is null; this lets state 1 finish a run of
			// encryption packets that reaches the end of the list.
			for (int index = 0; index <= packets.Count; index++) {
				QmD packet = index < packets.Count ? (QmD)packets[index] : null;
				switch (state) {
				case 0: {
						if (packet == null) {
							return;
						}
						if (packet.M() == 1 || packet.M() == 3 || packet.M() == 9 || packet.M() == 18) {
							state = 1;
							LogInfo("Found encrypted packet");
						} else if (packet.M() == 2 || packet.M() == 4) {
							state = 2;
							LogInfo("Found signed packet");
						} else if (packet.M() == 8) {
							state = 3;
							LogInfo("Found compressed packet");
						} else if (packet.M() == 11) {
							state = 4;
							LogInfo("Found literal packet");
						} else if (packet.M() == 10) {
							// A marker packet keeps state 0 and is passed over.
							LogInfo("Skip marker packet");
						} else {
							throw new jAv(123, "Unknown PGP message type");
						}
						if (state != 0) {
							start = index;
							index--;
						}
						break;
					}
				case 1: {
						// The run of types 1, 3, 9 and 18 that began at start ends at the first
						// other packet or at the null position.
						if (packet == null || !(packet.M() == 1 || packet.M() == 3
						                    || packet.M() == 9 || packet.M() == 18)) {
							// In a verify-only run the encrypted packets are left in place and the
							// walk only returns to state 0.
							if (recipientsOnly || decrypt) {
								QkY decrypted = new QkY();
								LogInfo("Starting to decrypt message");
								// Range [start, index) is decrypted into decrypted; with start 0
								// and index 3, W(0) is called three times and index ends at 0, and
								// the decrypted packets are placed from position 0 with G.
								DecryptPackets(packets, start, index, recipientsOnly, decrypted);
								while (index > start) {
									packets.W(start);
									index--;
								}

								for (int offset = 0; offset < decrypted.Count; offset++) {
									packets.G(decrypted[offset],index + offset);
								}
								LogInfo("Finished decrypting message");
							}
							state = 0;
							// Stepping back makes the packet now at index be classified in state
							// 0.
							index--;
						}
						break;
					}
				case 2: {
						if (packet != null) {
							LogInfo("Starting to verify message");
							// A one-pass packet is matched to its closing signature by counting
							// nesting: a one-pass adds one, a signature subtracts one, and the
							// scan stops at 0; for [4, 11, 2] starting at 0 the depth goes 1,
							// stays 1 at the literal, and reaches 0 at position 2.
							if (packet.M() == 4) {
								if (verify) {
									Qmm literal = null;
									int depth = 0;
									int end = index;
									for (end = index; end < packets.Count; end++) {
										QmD current = (QmD)packets[end];
										if (current.M() == 4) {
											depth++;
										} else if (current.M() == 11) {
											literal = (Qmm)current;
										} else if (current.M() == 2) {
											depth--;
											if (depth == 0) {
												break;
											}
										}
									}
									// With no literal inside, or no closing signature, error 134
									// is thrown.
									if (literal == null || !(end < packets.Count))
										throw new jAv(134,"Unsupported signature structure.");
									VerifyLiteral((Qmz)packets[end], literal);
									// W is called on end before index, the larger position first.
									packets.W(end);
									packets.W(index);
									state = 0;
									index--;
								}
							} else if (packet.M() == 2) {
								if (verify) {
									// A signature is checked here only when a literal directly
									// follows it; otherwise state stays 2 and the walk moves on.
									if (index + 1 < packets.Count) {
										QmD next = (QmD)packets[index + 1];
										if (next.M() == 11) {
											Qmm literal = (Qmm)next;
											VerifyLiteral((Qmz)packet, literal);
											packets.W(index);
											state = 0;
											index--;
										}
									}
								} else {
									T(119, "A signature was detected, but not verified.");
								}
							}
							LogInfo("Finished verifying message");
						}
						break;
					}
				case 3: {
						// The compressed packet is expanded with p and parsed, and the result is
						// placed from its own position, so those packets are classified next.
						if (packet != null && packet.M() == 8) {
							QkY decompressed = new QkY();
							jEW data = new jEW();
							LogInfo("Starting to decompress message");
							((Qbf)packet).p(data);
							QmX.B(decompressed, data.H(), data.N());
							message.W("Decompressed packets: count = ");
							message.L(decompressed.Count);
							LogVerbose(message.Q());
							LogPackets(decompressed);
							packets.W(index);
							for (int offset = 0; offset < decompressed.Count; offset++) {
								packets.G(decompressed[offset], index + offset);
							}
							state = 0;
							index--;
							LogInfo("Finished decompressing message");
						}
						break;
					}
				case 4: {
						if (packet != null && packet.M() == 11) {
							LogInfo("Starting to output message");
							Qmm literal = (Qmm)packet;
							// Recursive decode treats the literal's content as a packet list; on
							// success the literal itself is not written, and on any exception the
							// raw content is written instead.
							if (recursiveDecode) {
								bool decoded = false;
								try {
									LogInfo("trying to recursive decode.");
									QkY nested = new QkY();
									QmX.B(nested, literal.M(), literal.Y());
									LogInfo("Starting to decode packets");
									LogPackets(packets);
									DecodePackets(nested, recipientsOnly, decrypt, verify);
									decoded = true;
								} catch (System.Exception) {
									LogInfo("Recursive decode finished.");
								}
								if (decoded) break;
							}
							try {
								outputStream.Fk(literal.M(), 0, literal.Y());
							} catch (System.IO.IOException e) {
								throw new jAv(e, 116, "Error writing data.");
							}
							// The literal's file name goes into fileName; state stays 4, so later
							// literal packets are written too.
							fileName.W(literal.O());
							LogInfo("Finished outputing message");
						}
						break;
					}
				}
			}
		}
		/// <summary>
		/// Finds the prepared hash whose id matches the signature's hash id, with hashIds and
		/// hashes paired by position; index reaching hashIds.N() means no match and throws 119.
		/// VerifySignature receives the result of QDT.N on the matched hash.
		/// </summary>
		private void VerifyWithHashes(Qmz signature, jEW hashIds, QkY hashes) {
			for (int index = 0; index <= hashIds.N(); index++) {
				if (!(index < hashIds.N()))
					throw new jAv(119, "Cannot find hash value.");
				if ((hashIds.QG(index) & 0xFF) == signature.gC()) {
					System.Security.Cryptography.HashAlgorithm hash = (System.Security.Cryptography.HashAlgorithm)hashes[index];
					System.Security.Cryptography.HashAlgorithm copy = QDT.N(hash);
					VerifySignature(signature, copy);
					break;
				}
			}
		}
		/// <summary>
		/// Hashes the literal's content from scratch with the signature's own hash id, so no
		/// prepared hash list is needed.
		/// </summary>
		private void VerifyLiteral(Qmz signature, Qmm literal) {
			System.Security.Cryptography.HashAlgorithm hash = QDT.H(signature.gC());
			try {
				QDT.G(hash, literal.M(), literal.Y());
			} catch (System.Security.Cryptography.CryptographicException e) {
				throw new jAv(e);
			}
			VerifySignature(signature, hash);
		}
		/// <summary>
		/// Writes the clear-signed text from QDT.ok to output, then checks each type-2 packet in
		/// the signature block against a literal packet built from that text after QDT.oh and given
		/// Q(116).
		/// </summary>
		private void VerifyClearSignedInMemory(string text, byte[] data, int length) {
			jEW content = new jEW();
			jEW message = new jEW();
			QDT.ok(content, text);
			try {
				outputStream.Fk(content.H(), 0, content.N());
			} catch (System.IO.IOException e) {
				throw new jAv(e, 116, "Error writing data.");
			}
			QkY packets = new QkY();
			QmX.B(packets, data, length);
			message.W("Packets in clear signature: count = ");
			message.L(packets.Count);
			LogVerbose(message.Q());
			LogPackets(packets);
			jEW canonical = new jEW();
			Qmm literal = new Qmm();
			QDT.oh(content, canonical);
			literal.Q(canonical.H(), canonical.N());
			literal.Q(116);
			for (int index = 0; index < packets.Count; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 2) {
					Qmz signature = (Qmz)packet;
					VerifyLiteral(signature, literal);
				}
			}
		}
		/// <summary>
		/// Range-based counterpart of DecryptStream for in-memory decoding. It reports every type-1
		/// packet in [start, end) as recipient info and stops there for recipients-only runs;
		/// otherwise it finds the session key with the same two passes and decrypts the type 9 and
		/// 18 packets in the range, parsing the plaintext into output.
		/// </summary>
		private void DecryptPackets(QkY packets, int start, int end, bool recipientsOnly, QkY output) {
			jEW keyId = new jEW();
			for (int index = start; index < end; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 1) {
					Qmo keyPacket = (Qmo)packet;
					keyId.a();
					QDT.Oq(keyPacket.L(), 8, keyId);
					K(keyId.Q(), QDT.Ty(keyPacket.x()));
				}
			}
			if (recipientsOnly) return;
			jEY sessionKey = new jEY();
			byte algorithm = 0;
			// First pass: exact key-id matches and passphrase packets; the second pass below takes
			// type-1 packets only and allows wildcard keys.
			for (int index = start; sessionKey.U() <= 0 && index < end; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 1) {
					Qmo keyPacket = (Qmo)packet;
					keyId.a();
					QDT.Oq(keyPacket.L(), 8, keyId);
					Qbm key = null;
					key = FindDecryptionKey(keyId.Q(), false);
					if (key != null) {
						key.oZ(this);
						key.oM(keyPacket);
						sessionKey.to(keyPacket.a(), keyPacket.W());
						algorithm = keyPacket.N();
					}
				} else if (packet.M() == 3) {
					if (!QDT.Qv(d())) {
						QDQ passphrasePacket = (QDQ)packet;
						passphrasePacket.B(d(), sessionKey);
						algorithm = passphrasePacket.L();
					}
				}
			}

			jEW message = new jEW();
			message.W("Symmetric algorithm is: ");
			message.Q(QDT.TR(algorithm));
			LogInfo(message.Q());
			for (int index = start; sessionKey.U() <= 0 && index < end; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 1) {
					Qmo keyPacket = (Qmo)packet;
					keyId.a();
					QDT.Oq(keyPacket.L(), 8, keyId);
					Qbm key = null;
					key = FindDecryptionKey(keyId.Q(), true);
					if (key != null) {
						key.oZ(this);
						key.oM(keyPacket);
						sessionKey.to(keyPacket.a(),keyPacket.W());
					}
				}
			}
			if (!(sessionKey.U() > 0)) {
				throw new jAv(130, "The required decryption key was not specified.");
			}
			if (!QDT.On(Qbz.b, 8, algorithm)) {
				jEW error = new jEW();
				error.W("Unsupported symmetric algorithm: ");
				error.Q(QDT.TR(algorithm));
				error.Q(".");
				throw new jAv(125, error.Q());
			}
			LogVerbose("Decrypted packets:");
			jEW decrypted = new jEW();
			for (int index = start; index < end; index++) {
				QmD packet = (QmD)packets[index];
				decrypted.a();
				// Type 9 is rejected with 146 when integrity protection is required; other packet
				// types in the range yield no plaintext.
				if (packet.M() == 9) {
					if (requireIntegrityProtection)
						throw new jAv(146,"Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
					QDC dataPacket = (QDC)packet;
					dataPacket.f(sessionKey.p(), sessionKey.U(), algorithm, decrypted);
				} else if (packet.M() == 18) {
					QDj protectedPacket = (QDj)packet;
					protectedPacket.I(sessionKey.p(), sessionKey.U(), algorithm, decrypted);
					protectedPacket.c();
				}
				// Only non-empty plaintext is parsed; several data packets add to the same output
				// list.
				if (decrypted.N() > 0)
					QmX.B(output, decrypted.H(), decrypted.N());
			}
			messageDecrypted = true;
			LogPackets(output);
		}
		/// <summary>
		/// Streaming encode. Clear signing and detached signing go elsewhere; otherwise a chain of
		/// writers is built over the output, with armor at the bottom, then the encrypted data
		/// packet, then the compressed packet, and the literal packet writes into whatever is on
		/// top. One-pass packets go before the literal, signatures after it, and target.qk(true)
		/// ends the chain from the top.
		/// </summary>
		private void EncodeStream() {
			bool sign = (operation == 3 || operation == 4);
			if (sign && clearSigning) {
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignStream();
			} else if (sign && detachedSigning) {
				// Detached signing in streaming mode still goes through the in-memory encoder,
				// whose detached path hashes the input in chunks.
				EncodeInMemory();
			} else {
				Qbb armor = new Qbb();
				CopyHeaders(armor);
				armor.Y(splitHeaders);
				// Armor type 0 is written when armoring is on; 99 leaves the bytes unarmored.
				armor.B(r() ? 0 : 99);
				armor.U(outputStream);
				// A compression id of 0 from QDT.Tj means no compressed layer.
				bool compress = (QDT.Tj(j()) != 0);
				bool encrypt = (operation == 2 ||		// Encrypt
				           operation == 4);		// Sign & Encrypt
				// Encryption is dropped when the default encryption name's id is 0.
				if (encrypt && QDT.TS(x()) == 0) encrypt = false;
				QbX target = armor;
				jEW message = new jEW();
				QDC dataPacket = new QDC();
				QDj protectedPacket = new QDj();
				Qbf compressed = new Qbf();
				if (encrypt) {
					message.W("Starting to encrypt, encryption algorithm is ");
					message.Q(W());
					LogInfo(message.Q());
					if (useIntegrityProtection) {
						protectedPacket.c(target);
						// Session key packets are written to the layer below before the encrypted
						// packet becomes the target, so they come before it in the output.
						WriteSessionKeys(target, protectedPacket);
						target = protectedPacket;
					} else {
						dataPacket.c(target);
						WriteSessionKeys(target, dataPacket);
						target = dataPacket;
					}
				}
				if (compress) {
					message.W("Starting to compress, compression algorithm is ");
					message.Q(j());
					LogInfo(message.Q());
					compressed.c(target);
					compressed.O(compressionLevel);
					compressed.G(QDT.Tj(j()));
					LogPacket(compressed);
					target = compressed;
				}
				QkY signingKeys = keys;
				System.Security.Cryptography.HashAlgorithm hash = null;
				if (sign) {
					message.W("Starting one pass signature, signing algorithm is ");
					message.Q(hr());
					LogInfo(message.Q());
					// The hash id must pass QDT.On against Qbz.P, or error 126; one hash object is
					// fed the input, and CreateSignatures later signs from QDT.N of it for each
					// key.
					byte hashId = QDT.QZ(hr());
					if (!QDT.On(Qbz.P, 7, hashId)) {
						jEW error = new jEW();
						error.W("Unsupported signing algorithm: ");
						error.Q(hr());
						error.Q(".");
						throw new jAv(126, error.Q());
					}
					jEW onePass = new jEW();
					QkY onePassPackets = new QkY();
					hash = QDT.H(hashId);
					CreateSignatures(hash, signingKeys, onePassPackets, true, false);
					LogPackets(onePassPackets);
					QmX.O(onePassPackets, onePass);
					// One-pass packets are written into the top layer before the literal starts,
					// so they sit inside compression and encryption.
					target.Eg(onePass.H(), onePass.N());
				}
				LogInfo("Starting to write PGPLiteralDataPacket");
				Qmm literal = new Qmm();
				// An explicit fileName wins; otherwise the name is derived from inputFile through
				// QDT.@or, which fills fileName.
				if (fileName.N() > 0) literal.r(fileName.Q());
				else if (inputFile.N() > 0 ) {
					QDT.@or(inputFile.Q(), fileName);
					literal.r(fileName.Q());
				}
				literal.c(target);
				LogPacket(literal);
				int read = 0;
				byte[] buffer = new byte[131072];
				bool hasInput = false;
				do {
					try {
						// Raw input bytes, not a canonical form, are hashed here.
						read = inputStream.Fl(buffer, 0, 131072);
					} catch (System.IO.IOException e) {
						throw new jAv(115, "An I/O exception has occurred: " + jAv.d(e));
					}
					if (read > 0) {
						if (!hasInput) hasInput = true;
						literal.Eg(buffer, read);
						if (sign) {
							try {
								QDT.G(hash, buffer, read);
							} catch (System.Security.Cryptography.CryptographicException e) {
								throw new jAv(e);
							}
						}
					}
					// Dv ignores counts of 0 or less, so the final negative read reports nothing,
					// and it throws 301 if hU was called.
					this.Dv(read);

				} while (read >= 0);
				if (!allowEmptyInput && !hasInput)
					throw new jAv(141, QDT.QH(141));
				// The literal is finished with false, leaving the layers below open for the
				// signatures that follow.
				literal.qk(false);
				LogInfo("Finished writing PGPLiteralDataPacket");
				if (sign) {
					message.W("Starting signing, signing algorithm is ");
					message.Q(hr());
					LogInfo(message.Q());
					jEW signatures = new jEW();
					QkY signaturePackets = new QkY();
					CreateSignatures(hash, signingKeys, signaturePackets, false, true);
					LogPackets(signaturePackets);
					QmX.O(signaturePackets, signatures);
					target.Eg(signatures.H(), signatures.N());
					LogInfo("Finished signing");
				}
				target.qk(true);
				if (compress) {
					LogInfo("Finished compressing data");
				}
				if (encrypt) {
					LogInfo("Finished encrypting data");
				}
			}
		}
		/// <summary>
		/// Writes session key packets into target and gives the same session key to the data
		/// packet; the cast follows useIntegrityProtection, which must match the packet
		/// EncodeStream created. An algorithm id of 0 does nothing.
		/// </summary>
		private void WriteSessionKeys(QbX target, Qmk dataPacket) {
			byte algorithm = QDT.TS(W());
			if (algorithm != 0) {
				if (!QDT.On(Qbz.b, 8, algorithm)) {
					jEW error = new jEW();
					error.W("Unsupported symmetric algorithm: ");
					error.Q(W());
					error.Q(".");
					throw new jAv(125, error.Q());
				}
				jEY sessionKey = new jEY();
				QkY packets = new QkY();
				CreateSessionKeyPackets(packets, sessionKey);
				LogPackets(packets);
				jEW data = new jEW();
				QmX.O(packets, data);
				target.Eg(data.H(), data.N());
				if (useIntegrityProtection) {
					QDj protectedPacket = (QDj)dataPacket;
					protectedPacket.p(sessionKey.p(), sessionKey.U(), algorithm);
				} else {
					QDC plainPacket = (QDC)dataPacket;
					plainPacket.e(sessionKey.p(), sessionKey.U(), algorithm);
				}
			}
		}
		/// <summary>
		/// Streaming clear signing: the input text is written through the armor as type 6 with the
		/// hash name header while a normalized, canonicalized copy is hashed; afterwards signatures
		/// from CreateSignatures go into the armor and it is finished. Encryption, compression and
		/// the armor option are not used.
		/// </summary>
		private void ClearSignStream() {
			byte hashId = QDT.QZ(hr());
			if (!QDT.On(Qbz.P, 7, hashId)) {
				jEW error = new jEW();
				error.W("Unsupported signing algorithm: ");
				error.Q(hr());
				error.Q(".");
				throw new jAv(126, error.Q());
			}
			Qbb armor = new Qbb();
			CopyHeaders(armor);
			armor.B(6);
			armor.W(hr());
			HashAlgorithm hash = QDT.H(hashId);
			armor.U(outputStream);
			LogInfo("Starting to write message");
			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasInput = false;
			jEW canonical = new jEW();
			jEW normalized = new jEW();
			jEW pending = new jEW();
			do {
				try {
					read = inputStream.Fl(buffer, 0, 131072);
				} catch (System.IO.IOException e) {
					throw new jAv(115, "An I/O exception has occurred: " + jAv.d(e));
				}
				if (read > 0) {
					if (!hasInput) hasInput = true;
					// The armor gets the original chunk; only the hash sees QDT.x normalization
					// followed by QDT.O, with pending holding the part carried to the next chunk.
					armor.tP(buffer, read, true);
					try {
						canonical.a();
						normalized.a();
						QDT.x(buffer, read, normalized);
						QDT.O(normalized.H(), normalized.N(), false, canonical, pending);
						QDT.G(hash, canonical.H(), canonical.N());
					} catch (System.Security.Cryptography.CryptographicException e) {
						throw new jAv(e);
					}
				} else {
					// add the remaining data to the hash
					jEW remaining = new jEW();
					// At end of input the carried part is normalized and finished with QDT.oh, and
					// only a non-empty result is hashed.
					normalized.a();
					QDT.x(pending.H(), pending.N(), normalized);
					QDT.oh(normalized, remaining);
					if (remaining.N() > 0) {
						try {
							QDT.G(hash, remaining.H(), remaining.N());
						} catch (System.Security.Cryptography.CryptographicException e) {
							throw new jAv(e);
						}
					}
				}
				this.Dv(read);
			} while (read >= 0);
			if (!allowEmptyInput && !hasInput) {
				throw new jAv(141, QDT.QH(141));
			}
			LogInfo("Finished writing message");
			jEW message = new jEW();
			message.W("Starting signing, signing algorithm is ");
			message.Q(hr());
			LogInfo(message.Q());
			QkY signingKeys = keys;
			QkY signatures = new QkY();
			CreateSignatures(hash, signingKeys, signatures, false, true);
			LogInfo("Finished signing");
			jEW data = new jEW();
			QmX.O(signatures, data);
			armor.Eg(data.H(), data.N());
			armor.qk(true);
		}
		
		/// <summary>
		/// Builds either one-pass packets or signature packets for each usable signing key. Exactly
		/// one of onePass and signatures must be true: both false returns at once, both true throws
		/// 508. With no usable key, 120 is thrown.
		/// </summary>
		private void CreateSignatures(System.Security.Cryptography.HashAlgorithm hash, QkY signingKeys, QkY output, bool onePass, bool signatures) {
			if (!onePass && !signatures) return;
			if (onePass && signatures) throw new jAv(508, "Should not happen!");
			byte hashId = QDT.QZ(hr());
			int count = 0;
			for (int index = 0; index < signingKeys.Count; index ++) {
				Qbm key = (Qbm)signingKeys[index];
				if (key.x()) {
					count++;
					if (onePass) {
						// Before a one-pass packet is added, O(true) is applied to those already
						// in output, so the newest one is the only one left without that call.
						for (int position = 0; position < output.Count; position++) {
							QmD packet = (QmD)output[position];
							if (packet.M() == 4) {
								QmN previous = (QmN)packet;
								previous.O(true);
							}
						}
						QmN onePassPacket = new QmN();
						key.th(hashId, onePassPacket, keySelectionMethod);
						output.Add(onePassPacket);
					}
					if (signatures) {
						Qmz signature = new Qmz();
						// Each key signs from QDT.N(hash) after oZ gives it this instance, using
						// the hash id from hr, keySelectionMethod and the ForceV3Signature
						// setting.
						System.Security.Cryptography.HashAlgorithm copy = QDT.N(hash);
						key.oZ(this);
						key.Fo(copy, hashId, signature, keySelectionMethod, op());
						output.Add(signature);
					}
				}
			}
			if (count == 0) {
				throw new jAv(120, "A signing key was not specified.");
			}
		}
		/// <summary>
		/// In-memory encode. Clear and detached signing bypass compression and encryption.
		/// Otherwise the literal packet is built from the whole input and wrapped inside out:
		/// signing adds one-pass and signature packets around it, compression packs the list into
		/// one compressed packet, and encryption replaces the list with session key packets and one
		/// data packet. The result is serialized, armored if r() is true, and written in one call.
		/// </summary>
		private void EncodeInMemory() {
			bool sign = (operation == 3 || operation == 4);
			if (sign && clearSigning) {
				LogInfo("Clear signature selected, encryption and compression will be ignored");
				ClearSignInMemory();
			} else {
				QkY packets = new QkY();
				if (detachedSigning) {
					LogInfo("Detached signature selected, encryption and compression will be ignored");
					CreateDetachedSignatures(packets);
				} else {
					bool compress = (QDT.Tj(j()) != 0);
					bool encrypt = (operation == 2 ||		// Encrypt
					           operation == 4);		// Sign & Encrypt
					if (encrypt && QDT.TS(x()) == 0)
						encrypt = false;
					Qmm literal = new Qmm();
					jEW data = new jEW();
					LogInfo("Starting to build PGPLiteralDataPacket");
					ReadAll(inputStream, data);
					if (!allowEmptyInput && !(data.N() > 0)) {
						throw new jAv(141, QDT.QH(141));
					}
					if (fileName.N() > 0) {
						literal.r(fileName.Q());
					} else if (inputFile.N() > 0) {
						QDT.@or(inputFile.Q(), fileName);
						literal.r(fileName.Q());
					}
					literal.Q(data.H(), data.N());
					LogPacket(literal);
					LogInfo("Finished building PGPLiteralDataPacket");
					jEW message = new jEW();
					if (sign) {
						message.W("Starting signing, signing algorithm is ");
						message.Q(hr());
						LogInfo(message.Q());
						packets.Clear();
						SignLiteral(literal,packets);
						LogPackets(packets);
						LogInfo("Finished signing");
					} else {
						packets.Add(literal);
					}
					if (compress) {
						message.W("Starting to compress, compression algorithm is ");
						message.Q(j());
						LogInfo(message.Q());
						Qbf compressed = new Qbf();
						jEW compressedData = new jEW();
						compressed.O(compressionLevel);
						compressed.G(QDT.Tj(j()));
						QmX.O(packets, compressedData);
						compressed.r(compressedData.H(), compressedData.N());
						packets.Clear();
						packets.Add(compressed);
						LogPackets(packets);
						LogInfo("Finished compressing data");
					}
					if (encrypt) {
						message.W("Starting to encrypt, encryption algorithm is ");
						message.Q(W());
						LogInfo(message.Q());
						EncryptPackets(packets);
						LogPackets(packets);
						LogInfo("Finished encrypting data");
					}
				}
				LogInfo("Starting to write output");
				LogPackets(packets);
				jEW output = new jEW();
				QmX.O(packets,output);
				packets.Clear();
				if (r()) {
					Qbb armor = new Qbb();
					CopyHeaders(armor);
					armor.Y(splitHeaders);
					// Armor type 5 for a detached signature, 0 for a message.
					armor.B(detachedSigning ? 5 : 0);
					armor.Ey(output.H(), output.N());
					output.a();
					armor.p(output);
				}
				try {
					outputStream.Fk(output.H(), 0, output.N());
				} catch (System.IO.IOException e) {
					jEW error = new jEW();
					error.W("An I/O exception has occurred: ");
					error.Q(jAv.d(e));
					throw new jAv(116, error.Q());
				}
				LogInfo("Finished writing output");
			}
		}
		/// <summary>
		/// Copies headers into the armor, skipping a name that armor.G already finds; a new header
		/// grows the count by one and fills the new last slot, so with 2 headers present it sets
		/// the count to 3 and writes position 2.
		/// </summary>
		private void CopyHeaders(Qbb armor) {
			for (int index = 0; index < headers.Count; index++) {
				string name = null;
				string value = null;
				jLN header = (jLN)headers[index];
				name = header.d();
				value = header.G();
				if (armor.G(name) < 0) {
					int position = armor.Q();
					armor.Q(position + 1);
					armor.EP(position, name);
					armor.Eh(position, value);
				}
			}
		}
		/// <summary>
		/// Detached signing: one hash per signing key, with null and a 0 in enabled for unusable
		/// keys so that positions stay aligned with signingKeys in the second loop. The input is
		/// read once through the enabled hashes and is not copied to output; only signature packets
		/// go to output.
		/// </summary>
		private void CreateDetachedSignatures(QkY output) {
			byte hashId = QDT.QZ(hr());
			if (!QDT.On(Qbz.P, 7, hashId)) {
				jEW error = new jEW();
				error.W("Unsupported signing algorithm: ");
				error.Q(hr());
				error.Q(".");
				throw new jAv(126, error.Q());
			}
			QkY signingKeys = keys;
			int count = 0;
			QkY hashes = new QkY();
			jEW enabled = new jEW();
			for (int index = 0; index < signingKeys.Count; index ++) {
				Qbm key = (Qbm)signingKeys[index];
				if (key.x()) {
					System.Security.Cryptography.HashAlgorithm hash = QDT.H(hashId);
					enabled.I((byte)1);
					hashes.Add(hash);
					count++;
				} else {
					hashes.Add(null);
					enabled.I((byte)0);
				}
			}
			if (count == 0) {
				throw new jAv(120, "A signing key was not specified.");
			}
			try {
				byte[] buffer = new byte[131072];
				bool hasInput = false;
				int read = 0;
				while ((read = inputStream.ow(buffer)) > 0) {
					if (!hasInput) hasInput = true;
					for (int index = 0; index < hashes.Count; index++) {
						if (enabled.QG(index) != 0 && hashes[index] != null) {
							System.Security.Cryptography.HashAlgorithm hash = (System.Security.Cryptography.HashAlgorithm)hashes[index];
							QDT.r(hash, buffer, 0, read);
						}
					}
					this.Dv(read);
				}
				if (!allowEmptyInput && !hasInput)
					throw new jAv(141, QDT.QH(141));
			} catch (System.IO.IOException e) {
				throw new jAv(115, "An I/O exception has occurred: " + jAv.d(e));
			} catch (System.Security.Cryptography.CryptographicException e) {
				throw new jAv(e);
			}

			for (int index = 0; index < signingKeys.Count; index++) {
				Qbm key = (Qbm)signingKeys[index];
				if (key.x()) {
					Qmz signature = new Qmz();
					key.oZ(this);
					// hashes[index] lines up with this key because of the null placeholders.
					key.Fo((System.Security.Cryptography.HashAlgorithm)hashes[index], hashId, signature, keySelectionMethod, op());
					output.Add(signature);
				}
			}
		}
		/// <summary>
		/// In-memory clear signing: the input is normalized with QDT.x and QDT.oh, signed as a
		/// literal through SignLiteral, and only the signature packets are kept. The armor then
		/// gets type 6, the text from QDT.p over the original bytes, the hash name and the
		/// signatures, and is written in one call.
		/// </summary>
		private void ClearSignInMemory() {
			jEW data = new jEW();
			jEW normalized = new jEW();
			jEW buffer = new jEW();
			ReadAll(inputStream,data);
			QDT.x(data.H(), data.N(), buffer);
			QDT.oh(buffer,normalized);
			// The empty check uses the normalized text, so input that normalization reduces to
			// nothing counts as empty.
			if (!allowEmptyInput && !(normalized.N() > 0)) {
				throw new jAv(141, QDT.QH(141));
			}
			Qmm literal = new Qmm();
			literal.Q(normalized.H(), normalized.N());
			literal.Q(116);
			QkY signatures = new QkY();
			QkY packets = new QkY();
			SignLiteral(literal, packets);
			for (int index = 0; index < packets.Count; index++) {
				QmD packet = (QmD)packets[index];
				if (packet.M() == 2) {
					signatures.Add(packet);
				}
			}
			Qbb armor = new Qbb();
			jEW text = new jEW();
			jEW output = new jEW();
			CopyHeaders(armor);
			armor.B(6);
			QDT.p(text, data.H(), 0, data.N());
			armor.r(text.Q());
			armor.W(hr());
			buffer.a();
			QmX.O(signatures,buffer);
			armor.Ey(buffer.H(), buffer.N());
			armor.p(output);
			try {
				outputStream.Fk(output.H(), 0, output.N());
			} catch (System.IO.IOException e) {
				jEW error = new jEW();
				error.W("An I/O exception has occurred: ");
				error.Q(jAv.d(e));
				throw new jAv(e, 116, error.Q());
			}
		}
		/// <summary>
		/// Signs a literal with every usable key: output starts with the literal, and for each key
		/// a one-pass packet and a signature over the literal content, from a fresh hash, are
		/// placed around the literal, with O(true) applied to earlier one-pass packets first.
		/// </summary>
		private void SignLiteral(Qmm literal, QkY output) {
			byte hashId = QDT.QZ(hr());
			if (!QDT.On(Qbz.P, 7, hashId)) {
				jEW error = new jEW();
				error.W("Unsupported signing algorithm: ");
				error.Q(hr());
				error.Q(".");
				throw new jAv(126, error.Q());
			}
			QkY signingKeys = keys;
			int count = 0;
			output.Add(literal);
			for (int index = 0; index < signingKeys.Count; index++) {
				Qbm key = (Qbm)signingKeys[index];
				if (key.x()) {
					QmN onePass = new QmN();
					key.th(hashId, onePass, keySelectionMethod);
					System.Security.Cryptography.HashAlgorithm hash = QDT.H(hashId);
					Qmz signature = new Qmz();
					try {
						QDT.G(hash, literal.M(), literal.Y());
					} catch (System.Security.Cryptography.CryptographicException e) {
						throw new jAv(e);
					}
					key.oZ(this);
					key.Fo(hash, hashId, signature, keySelectionMethod, op());
					count++;
					for (int position = 0; position < output.Count; position++) {
						QmD packet = (QmD)output[position];
						if (packet.M() == 4) {
							QmN onePassPacket = (QmN)packet;
							onePassPacket.O(true);
						} else if (packet.M() == 11) {
							// The signature is placed at position + 1 before the one-pass goes to
							// position, so position still refers to the literal for the first
							// call.
							output.G(signature, position + 1);
							output.G(onePass, position);
							break;
						}
					}
				}
			}
			if (count == 0) {
				throw new jAv(120, "A signing key was not specified.");
			}
		}
		/// <summary>
		/// Serializes the current packets, then replaces the list with session key packets followed
		/// by one data packet holding those bytes, integrity-protected or plain according to
		/// useIntegrityProtection; an algorithm id of 0 leaves the list unchanged.
		/// </summary>
		private void EncryptPackets(QkY packets) {
			byte algorithm = QDT.TS(W());
			if (algorithm != 0) {
				if (!QDT.On(Qbz.b, 8, algorithm)) {
					jEW error = new jEW();
					error.W("Unsupported symmetric algorithm: ");
					error.Q(W());
					error.Q(".");
					throw new jAv(125, error.Q());
				}
				jEW data = new jEW();
				QmX.O(packets,data);
				packets.Clear();
				jEY sessionKey = new jEY();
				CreateSessionKeyPackets(packets, sessionKey);
				if (useIntegrityProtection) {
					QDj protectedPacket = new QDj();
					protectedPacket.W(sessionKey.p(), sessionKey.U(), algorithm, data.H(), data.N());
					packets.Add(protectedPacket);
				} else {
					QDC dataPacket = new QDC();
					dataPacket.Q(sessionKey.p(), sessionKey.U(), algorithm, data.H(), data.N());
					packets.Add(dataPacket);
				}
			}
		}
		/// <summary>
		/// A passphrase takes precedence: when QDT.Qv(d()) is false, one passphrase-based packet is
		/// made and recipients are not used. Otherwise a session key of QDT.QN(algorithm)/8 bytes
		/// is filled by QDT.x, for example 16 bytes for 128, and each recipient whose p() or x()
		/// holds gets a type-1 packet carrying it; none gives 123.
		/// </summary>
		private void CreateSessionKeyPackets(QkY packets, jEY sessionKey) {
			byte algorithm = QDT.TS(W());
			if (!QDT.Qv(d())) {
				QDQ passphrasePacket = new QDQ();
				passphrasePacket.B(algorithm);
				passphrasePacket.B(d(), sessionKey);
				packets.Add(passphrasePacket);
			} else {
				int keyLength = QDT.QN(algorithm) / 8;
				sessionKey.a();
				QDT.x(sessionKey,keyLength);
				QkY recipients = recipientKeys;
				int count = 0;
				for (int index = 0; index < recipients.Count; index++) {
					Qbm key = (Qbm)recipients[index];
					if (key.p() || key.x()) {
						count++;
						Qmo keyPacket = new Qmo();
						keyPacket.d(algorithm);
						keyPacket.M(sessionKey.p(), sessionKey.U());
						key.L(keyPacket, keySelectionMethod);
						packets.Add(keyPacket);
					}
				}
				if (count == 0) {
					throw new jAv(123, "An encryption key was not specified.");
				}
			}
		}
		/// <summary>
		/// Signer lookup: first a key in signerKeys that matches the id through bL and has a
		/// non-null QH(); failing that, entries whose Q() value passes U("*") are asked through oc
		/// for a key with that id. Returns null when neither finds one.
		/// </summary>
		private Qbm FindSignerKey(string keyId) {
			QkY signers = signerKeys;
			for (int index = 0; index < signers.Count; index++) {
				Qbm key = (Qbm)signers[index];
				if (key.bL(keyId) && key.QH() != null) {
					return key;
				}
			}
			jEW userId = new jEW();
			for (int index = 0; index < signers.Count; index++) {
				Qbm key = (Qbm)signers[index];
				userId.W(key.Q());
				if (userId.U("*")) {
					key = key.oc(keyId);
					if (key != null && key.QH() != null) {
						return key;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Decryption lookup over keys, requiring x(); the second, U("*")-based pass runs only when
		/// allowWildcard is true, as in the second session key pass.
		/// </summary>
		private Qbm FindDecryptionKey(string keyId, bool allowWildcard) {
			QkY candidates = keys;
			for (int index = 0; index < candidates.Count; index++) {
				Qbm key = (Qbm)candidates[index];
				if (key.bL(keyId) && key.x()) {
					return key;
				}
			}
			if (!allowWildcard) return null;
			jEW userId = new jEW();
			for (int index = 0; index < candidates.Count; index++) {
				Qbm key = (Qbm)candidates[index];
				userId.W(key.Q());
				if (userId.U("*")) {
					key = key.oc(keyId);
					if (key != null && key.x()) {
						return key;
					}
				}
			}
			return null;
		}
		private string GetPublicKeyringFile() {
			if (publicKeyringFile.N() == 0) {
				return "pubring.kbx";
			} else return publicKeyringFile.Q();
		}
		/// <summary>
		/// Storing a name for which I("pubring.gpg", file) returns 0 applies a() instead, so reads
		/// fall back to the pubring.kbx default.
		/// </summary>
		private void SetPublicKeyringFile(string file) {
			if (I("pubring.gpg", file) == 0) {
				publicKeyringFile.a();
			} else {
				publicKeyringFile.W(file);
			}
		}
		/// <summary>
		/// Levels are cumulative: level 2 also logs info, level 3 logs everything, and 0 logs
		/// nothing.
		/// </summary>
		private void LogInfo(string message) { if (logLevel >= 1) nG(message); }
		private void LogVerbose(string message) { if (logLevel >= 2) nG(message); }
		private void LogDebug(string message) { if (logLevel >= 3) nG(message); }
		private void LogPackets(QkY packets) {
			if (logLevel >= 2) {
				jEW message = new jEW();
				// Level 3 passes true for fuller packet output.
				QmD.M(message,packets,(logLevel >= 3));
				nG(message.Q());
			}
		}
		private void LogPacket(QmD packet) {
			if (logLevel >= 2) {
				nG((logLevel >= 3) ? packet.ToString() : packet.OM());
			}
		}
		/// <summary>
		/// Adds count and returns a percentage, or -1 when the length is unknown; for example 250
		/// of 1000 bytes gives 25, and counts past the length are capped at 100.
		/// </summary>
		private int UpdateProgress(long count) {
			bytesProcessed += count;
			int percent = -1;
			if (inputLength > 0L) {
				percent = (int)((bytesProcessed * 100L) / inputLength);
				if (percent > 100) percent = 100;
			}
			return percent;
		}
		/// <summary>
		/// Bit 1 selects compression, bit 2 encryption, bit 4 the signature hash.
		/// </summary>
		private void ApplyAutoSelectFlags(int flags) {
			autoSelectCompression = ((flags & 1) == 1);
			autoSelectEncryption = ((flags & 2) == 2);
			autoSelectSignatureHash = ((flags & 4) == 4);
		}
		/// <summary>
		/// Codes 5 and 7 need a decrypted message when RequireEncryption is set (143); 6 and 7 need
		/// a verified signature when RequireSignature is set (142).
		/// </summary>
		private void CheckRequirements(int requested) {
			if (requested == 5 || requested == 7) {
				if (requireEncryption && !messageDecrypted) {
					throw new jAv(143, "The message is not encrypted.");
				}
			}
			if (requested == 6 || requested == 7) {
				// Signature verification
				if (requireSignature && !signatureVerified) {
					throw new jAv(142, "The message is not signed.");
				}
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// Forwards to L, which logs and raises the passphrase event.
		/// </summary>
		public override void tg(string g, string w, string[] aa) {
			L(g, w, aa);
		}

		#region Methods for componet no longer allow as public
		// Input a Stream for PGP message
		public void Dw(jEW g) {
			// Pull side of ReadFromProgressEvent: once the end has been reported it returns
			// without raising the event. Otherwise it raises Progress with direction 1 and the
			// current count, keeps the finished flag the handler set, and moves whatever is in
			// inputMessage, for example bytes given through On, into g.
			if (inputFinished) return;
			if (!readFromProgressEvent) throw new jAv(508, "ReadFromProgressEvent is false, should not happen");
			bool[] finished = new bool[] {inputFinished};
			int percent = UpdateProgress(0);
			L(bytesProcessed, percent, 1, finished);

			inputFinished = finished[0];
			g.QB(inputMessage);
			inputMessage.a();
		}
		// Output a message encoded/decoded
		public void Do(jEW g) {
			// Push side of WriteToProgressEvent: g goes into outputMessage through tm, an empty g
			// marks the last call, and Progress with direction 2 fires once the buffered length
			// meets the threshold; a() is applied to outputMessage only after a firing, so data
			// builds up between events.
			if (!writeToProgressEvent) throw new jAv(508, "WriteToProgressEvent is false, should not happen");
			outputMessage.tm(g.H(), g.N());
			bool[] last = new bool[] {(g.N() <= 0)};
			int percent = UpdateProgress(0);
			if (ReportProgress(outputMessage.U(), bytesProcessed, percent, 2, last))
				outputMessage.a();
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Reads until ow returns 0 or less; only IOException becomes error 115.
		/// </summary>
		private static void ReadAll(QEE stream, jEW output) {
			int read = 0;
			byte[] buffer = new byte[131072];
			try {
				while ((read = stream.ow(buffer)) > 0) {
					output.O(buffer, read);
				}
			} catch (System.IO.IOException e) {
				throw new jAv(115, "An I/O exception has occurred: " + jAv.d(e));
			}
		}
		/// <summary>
		/// Logs the lookup, passes the key id through QDT.O, then raises the passphrase event with
		/// passphraseValue.
		/// </summary>
		public void L(string userId, string keyId, string[] passphraseValue) {
			jEW id = new jEW();
			jEW message = new jEW();
			message.W("Trying passphrase for key(");
			message.Q(userId);
			message.Q(", id=");
			message.Q(keyId);
			message.Q(")");
			LogVerbose(message.Q());
			id.W(keyId);
			QDT.O(id);
			Y(userId, id.Q(), passphraseValue);
		}
		/// <summary>
		/// The recipient, signature and status helpers follow the same order: log with the raw id,
		/// pass it through QDT.O, raise the event.
		/// </summary>
		public void K(string keyId, string publicKeyAlgorithm) {
			jEW id = new jEW();
			jEW message = new jEW();
			message.W("Found recipient info. Key id is \"");
			message.Q(keyId);
			message.Q("\", public key algorithm is \"");
			message.Q(publicKeyAlgorithm);
			message.Q("\"");
			LogVerbose(message.Q());
			id.W(keyId);
			QDT.O(id);
			O(id.Q(), publicKeyAlgorithm);
		}
		public void B(string keyId, string hashAlgorithm, string publicKeyAlgorithm) {
			jEW id = new jEW();
			jEW message = new jEW();
			message.W("Found signature info. Key id is \"");
			message.Q(keyId);
			message.Q("\", signing algorithm is \"");
			message.Q(hashAlgorithm);
			message.Q("\", public key algorithm is \"");
			message.Q(publicKeyAlgorithm);
			message.Q("\"");
			LogVerbose(message.Q());
			id.W(keyId);
			QDT.O(id);
			r(id.Q(), hashAlgorithm, publicKeyAlgorithm);
		}
		/// <summary>
		/// Only status 0 marks the message as verified; status 3 adds no status text to the log
		/// line.
		/// </summary>
		public void a(string keyId, int status) {
			jEW id = new jEW();
			jEW message = new jEW();
			message.W("The signature of key(id=");
			message.Q(keyId);
			message.Q(") ");
			switch (status) {
			case 0:
				message.Q("verification succeeded");
				signatureVerified = true;
				break;
			case 1:
				message.Q("verification failed");
				break;
			case 2:
				message.Q("required key could not be found");
				break;
			}
			LogVerbose(message.Q());
			id.W(keyId);
			QDT.O(id);
			d(id.Q(), status);
		}
		/// <summary>
		/// Logs at info level and raises the Error event; RunOperation uses it for thrown errors
		/// and the decoders for the non-fatal 119 notice.
		/// </summary>
		public void T(int code, string description) {
			jEW message = new jEW();
			message.W("Error[");
			message.L(code);
			message.Q("]: ");
			message.Q(description);
			LogInfo(message.Q());
			FireError(code, description);
		}
		/// <summary>
		/// Fires when the pending count reaches the threshold, the percentage hits 100, or
		/// cancel[0] is already true, and returns whether it fired; with threshold 65536,
		/// 131072-byte chunks fire every time, while 1000-byte chunks fire on every 66th.
		/// </summary>
		private bool ReportProgress(long bytes, long total, int percent, int direction, bool[] cancel) {
			progressPending += bytes;
			if ((progressPending < progressThreshold && percent < 100) && !(cancel[0]) ) return false;
			L(total, percent, direction, cancel);
			progressPending = 0L;
			return true;
		}
		/// <summary>
		/// Called from the read loops; counts of 0 or less change nothing and skip the interrupt
		/// check, and after reporting, a pending hU request is cleared and raised as error 301.
		/// </summary>
		public void Dv(long count) {
			if (count <= 0) return;
			bool[] cancel = new bool[1];
			int percent = UpdateProgress(count);
			ReportProgress(count, bytesProcessed, percent, 0, cancel);
			if (interruptRequested) {
				interruptRequested = false;
				throw new jAv(301, "Interrupted");
			}
		}
		#endregion

		#region Event dispatchers
		/// <summary>
		/// Fires the Error event.
		/// </summary>
		/// <param name="g">A code indicating the error condition.</param>
		/// <param name="w">A text description of the error condition.</param>
		public override void FireError(int g, string w) {
			// Events go nowhere when the constructor received no QbA.
			if (owner != null) {
				owner.FireError(g, w);
			}
		}
		/// <summary>
		/// Fired when the passphrase for a key is needed.
		/// </summary>
		public void Y(string g, string w, string[] aa) {
			if (owner != null)
				owner.FireKeyPassphrase(g, w, aa);
		}
		/// <summary>
		/// This event is fired when a recipient has been found.
		/// </summary>
		public void O(string g, string w) {
			if (owner != null)
				owner.FireRecipientInfo(g, w);
		}
		/// <summary>
		/// This event is fired when a signer has been found.
		/// </summary>
		public void r(string g, string w, string aa) {
			if (owner != null)
				owner.FireSignatureInfo(g, w, aa);
		}
		/// <summary>
		/// This event is fired when a verification has finished.
		/// </summary>
		public void d(string g, int w) {
			if (owner != null)
				owner.FireVerificationStatus(g, w);
		}
		/// <summary>
		/// Fired whenever status information is received.
		/// </summary>
		public void nG(string g) {
			if (owner != null)
				owner.FireStatus(g);
		}
		/// <summary>
		/// Used to report the progress of an ongoing Encode/Decode operation.
		/// </summary>
		public void L(long g, int w, int aa, bool[] ab) {
			if (owner != null)
				owner.FireProgress(g, w, aa, ab);
		}
		#endregion //event dispatchers
		#endregion
	}
	
}
