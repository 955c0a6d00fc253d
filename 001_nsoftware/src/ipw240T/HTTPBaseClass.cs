/*
 * Implements the shared base for an asynchronous HTTP transfer component: local-file or stream
 * sources and targets, optional symmetric encryption and compression of the payload, fragmented
 * uploads, byte-range resume, header lists and progress reporting. String configuration keys reach
 * typed setters through the L override, and Reset restores every default both at construction and
 * when It is called. Before a download, S chooses where the body goes, wrapping a caller's stream
 * in decompressing and decrypting layers or sending to a temp file that r later decrypts through
 * w. Uploads are cut by V and ReadFragment into itc-sized pieces handed to Rs. The event callbacks
 * If, H and IQ feed TrackTransfer, which turns byte counts into Progress events.
 */
namespace ipw240T {
	using System;
	using System.IO;
	using System.IO.IsolatedStorage;
	using System.Security.AccessControl;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Principal;
	using System.Security.Permissions;
	
	using nsoftware.IPWorks;

	/// <exclude/>
	internal abstract class IUa : DR {
		/// <summary>
		/// Read and written through the "AccumulatePages" setting; Reset makes it true.
		/// </summary>
		protected internal bool isw;
		/// <summary>
		/// When true, H calls vZ before firing the Transfer event.
		/// </summary>
		private bool allowTransferEventOnly;
		/// <summary>
		/// Limit set through "TransferredDataLimit"; ve passes it to Wq when a transfer starts and
		/// passes 0 when it ends.
		/// </summary>
		protected internal long isy;
		/// <summary>
		/// Algorithm index 0 to 12, checked by BM and resolved by vP; kb treats 0 specially in its
		/// IL.bej check.
		/// </summary>
		protected internal int isz;
		/// <summary>
		/// Key-derivation selector, 0 or 1, consumed by b when no explicit key and IV are both
		/// present.
		/// </summary>
		protected internal int j;
		/// <summary>
		/// Fragment size in bytes for uploads; ReadFragment never reads more than this per piece.
		/// </summary>
		protected internal int itc;
		/// <summary>
		/// Overwrite flag; kz refuses to replace an existing local file when this is false and the
		/// transfer is not a resume.
		/// </summary>
		protected internal bool W;
		/// <summary>
		/// When true, the start byte i counts toward both completed and total bytes, so percentages
		/// cover the whole resource rather than just the resumed part.
		/// </summary>
		protected internal bool B;
		/// <summary>
		/// Minimum percentage change between Progress events, 0 to 99; ReportProgress compares
		/// against it.
		/// </summary>
		protected internal int ite;
		/// <summary>
		/// Start byte for resume or partial upload, never negative thanks to vR; V resets it to 0
		/// once an upload finishes.
		/// </summary>
		protected internal long i;
		/// <summary>
		/// Platform-hash choice; changing it through vI drops the cached hash object so a picks a
		/// new one.
		/// </summary>
		protected internal bool iti;
		protected internal bool s;
		/// <summary>
		/// 0 means no compression; other values are passed minus one to the compressing and
		/// decompressing stream wrappers.
		/// </summary>
		private int compressionMethod;
		/// <summary>
		/// When true, VU surrounds each recorded request and response with BEGIN and END marker
		/// lines.
		/// </summary>
		protected internal bool ito;
		/// <summary>
		/// Total number of fragments for the current upload, computed by V and reported through tL.
		/// </summary>
		private int fragmentCount;
		private int fragmentIndex;
		/// <summary>
		/// Set by Rn and consumed once by kJ, which clears it and throws code 301.
		/// </summary>
		private bool interrupted;
		/// <summary>
		/// When false, a non-empty range in itf other than one matching "0-" is treated as a resume
		/// by kz, vu and S.
		/// </summary>
		protected internal bool itq;
		/// <summary>
		/// 0 ended, 1 tracking without a start event, 2 in progress after 1, 3 start announced, 4
		/// in progress after 3.
		/// </summary>
		private int trackingState;
		/// <summary>
		/// Bytes already folded in from finished parts; currentBytes holds the running count of the
		/// part in progress.
		/// </summary>
		private long completedBytes;
		private int lastPercent;
		private long currentBytes;
		/// <summary>
		/// Nesting count for vO, so that only the outermost EndTracking resets the counters.
		/// </summary>
		private int trackingDepth;
		private long totalBytes;
		/// <summary>
		/// Name that the cached hash object was built for; a reuses the object only while the name
		/// matches.
		/// </summary>
		private string hashAlgorithmName;

		protected internal abstract System.Threading.Tasks.Task n(string url, int action, byte[] data, int timeout, bool reuse);

		protected internal abstract System.Threading.Tasks.Task BG(IER response);

		protected internal abstract System.Threading.Tasks.Task BL(IER response);

		/// <summary>
		/// Temp file for encrypted or compressed downloads ("DownloadTempFile"), decrypted into
		/// place by r and cleared afterwards.
		/// </summary>
		protected internal IER I = new IER();
		protected internal IER e = new IER();
		protected internal IER ita = new IER();
		protected internal IER itb = new IER();
		/// <summary>
		/// Local file name; setting it clears both streams, and setting a stream clears it, so only
		/// one target is active.
		/// </summary>
		protected internal IEv itd = new IEv();
		/// <summary>
		/// Range text; vH merges it with the start byte i, and kz, vu and S use it to decide
		/// whether a download resumes.
		/// </summary>
		protected internal IER itf = new IER();
		/// <summary>
		/// Accumulated raw request text, filled by VU and readable through "RawRequest".
		/// </summary>
		protected internal IER itg = new IER();
		protected internal IER Y = new IER();
		protected internal IER ith = new IER();
		/// <summary>
		/// Flag read and written through "OAuthResetData"; defaults to true and is not restored by
		/// Reset.
		/// </summary>
		protected internal bool itj = true;

		/// <summary>
		/// Assigned only when the constructing object implements IvR; every Fire call below checks
		/// it for null first.
		/// </summary>
		private IvR events = null;
		protected internal IoY itk = null; // for transfers to/from a stream
		protected internal IoY itl = null; // stream to send from
		/// <summary>
		/// Request header list; w adds to it without replacing same-named entries.
		/// </summary>
		protected internal IEE itm = new IEE();
		/// <summary>
		/// Header list where J and z replace an entry that has the same name instead of adding a
		/// second one.
		/// </summary>
		protected internal IEE itn = new IEE();
		protected internal IER c = new IER();
		/// <summary>
		/// Cached hash object built by a and reused while hashAlgorithmName is unchanged.
		/// </summary>
		private System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
		public IUa(object obj, object threadId)
			:base(obj, threadId) {
			if (obj is IvR) this.events = (IvR)obj;
			// Reset runs after base construction so it can call base members such as Wq-related
			// and configuration methods.
			Reset();
		}

		/// <summary>
		/// Restores defaults; VV ends any tracking and VI clears the raw request and response text,
		/// so a reused component starts clean.
		/// </summary>
		private void Reset() {
			isw = true;
			ito = false;
			itk = null; // for transfers to/from a stream
			isy = 0;
			isz = 0;
			j = 0;
			fragmentCount = 0;
			fragmentIndex = 0;
			itc = 10485760; // 10MB
			interrupted = false;
			W = false;
			B = true;
			trackingDepth = 0;
			ite = 1;
			itq = false;
			i = 0;
			itl = null; // for direct uploads:
			// vI(true) drops the cached hash only if iti was false, so a later Reset keeps a hash
			// built under the platform setting.
			vI(true);
			s = false;
			VV();
			VI();
			RQ(1048576);
			hashAlgorithmName = "";
			I.q();
			e.q();
			ita.q();
			itb.q();
			itd.p();
			itm.Clear();
			itn.Clear();
			itf.q();
			c.q();
			ith.q();
			// The key string goes straight to base.L, bypassing this class's L override.
			IoU.U<string>(base.L("AlwaysFireStartTransfer=True"));
			this.allowTransferEventOnly = false;
			bem.N("utf-8");
			bem.A("utf-8");
			this.compressionMethod = 0;
		}

		public int V() {
			return isz;
		}

		/// <summary>
		/// Sets what encryption algorithm can be used when encrypting data going up, and decrypting data coming down.
		/// </summary>
		public void BM(int value) {
			// Values outside 0 to 12 are rejected with code 202 before the algorithm index
			// changes.
			if (value < 0 || value > 12) throw new IKZ(202, "Invalid encryption algorithm.");
			isz = value;
		}

		/// <summary>
		/// IV (initial vector) for encryption/decryption. 
		/// </summary>
		public string J() {
			return e.x();
		}

		/// <summary>
		/// IV (initial vector) for encryption/decryption. 
		/// </summary>
		public void Ba(string value) {
			e.q(value);
		}

		/// <summary>
		/// Encryption/decryption key, used with the EncryptionIV property.
		/// </summary>
		public string U() {
			return ita.x();
		}

		/// <summary>
		/// Encryption/decryption key, used with the EncryptionIV property.
		/// </summary>
		public void BO(string value) {
			ita.q(value);
		}

		/// <summary>
		/// The password to be used in encryption/decryption.
		/// </summary>
		public string g() {
			return itb.x();
		}

		/// <summary>
		/// The password to be used in encryption/decryption.
		/// </summary>
		public void Bn(string value) {
			itb.q(value);
		}

		/// <summary>
		/// The Key derivation function (KDF) used to generate the key and initialization vector (IV) based on the given encryption password.
		/// </summary>
		public int y() {
			return j;
		}

		/// <summary>
		/// The Key derivation function (KDF) used to generate the key and initialization vector (IV) based on the given encryption password.
		/// </summary>
		public void Bf(int value) {
			// Only 0 and 1 are accepted, matching the two branches in b.
			if (value < 0 || value > 1) throw new IKZ(202, "Invalid KDF algorithm.");
			j = value;
		}

		/// <summary>
		/// The size of the portion that is being requested per upload.
		/// </summary>
		public virtual int BH() {
			return itc;
		}

		/// <summary>
		/// The size of the portion that is being requested per upload.
		/// </summary>
		public virtual void Bj(int value) {
			// Values below 1 are rejected with code 202, so a fragment always holds at least one
			// byte.
			if (value < 1 || value > Int32.MaxValue) throw new IKZ(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
			itc = value;
		}

		/// <summary>
		/// The local path and name of the file to be transferred.
		/// </summary>
		public string b() {
			return l();
		}

		/// <summary>
		/// The local path and name of the file to be transferred.
		/// </summary>
		public void BQ(string value) {
			itd.d(value);
			// A non-empty file name clears both the download and the upload stream; setting an
			// empty name leaves them as they are.
			if (itd.w() != 0) {
				IoU.C(vk(null));
				IoU.C(vB(null));
			}
		}

		public string l() {
			return itd.S();
		}

		/// <exclude/>
		public async System.Threading.Tasks.Task BX(IEv dataBytes) {
			itd.V(dataBytes);
			// Same rule as BQ: non-empty data replaces any stream target.
			if (itd.w() != 0) {
				await vk(null);
				await vB(null);
			}
		}

		/// <exclude/>
		protected internal virtual void BZ(IEv dataBytes) {
		}

		/// <summary>
		/// Whether an existing local file may be overwritten.
		/// </summary>
		public bool o() {
			return W;
		}

		/// <summary>
		/// Whether an existing local file may be overwritten.
		/// </summary>
		public void vW(bool value) {
			W = value;
		}
		/// <summary>
		/// The minimum change in percent done between two progress notifications.
		/// </summary>
		public int z() {
			return ite;
		}

		/// <summary>
		/// The minimum change in percent done between two progress notifications.
		/// </summary>
		public void vt(int value) {
			// Values outside 0 to 99 throw 202; 0 makes every change in percentage fire a Progress
			// event.
			if (value < 0 || value > 99) {
				throw new IKZ(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
			}

			ite = value;
		}

		/// <summary>
		/// Specifies the start of the portion of the file or stream to transfer.
		/// </summary>
		public long kd() {
			return i;
		}

		/// <summary>
		/// Specifies the start of the portion of the file or stream to transfer.
		/// </summary>
		public void vR(long value) {
			// A negative start byte is clamped to 0, for example -5 becomes 0.
			i = value < 0 ? 0 : value;
		}

		/// <summary>
		/// Chooses whether the platform hash library will be used.
		/// </summary>
		public void vI(bool value) {
			// The cache is dropped only on a real change, so setting the same value twice keeps
			// the existing hash object.
			if(value != iti) {
				hashAlgorithm = null;
				iti = value;
			}
		}

		public void vs(int value) {
			// Values outside 0 to 3 throw 202.
			if (value < 0 || value > 3) {
				throw new IKZ(202, "Invalid compression method.");
			}

			compressionMethod = value;
		}

		public int kV() {
			return compressionMethod;
		}

		/// <exclude/>
		public override async System.Threading.Tasks.Task It() {
			// The base is reset first, then the limit is cleared and this class's defaults
			// restored.
			await base.It();
			Wq(0);
			Reset();
		}

		/// <summary>
		/// The current configuration setting of a component property.
		/// </summary>
		/// <param name="key">Name of the configuration setting to set or retrieve.</param>
		protected internal override async System.Threading.Tasks.Task<string> L(IKL key) {
			// For every key handled here, key.F() selects returning the current value; otherwise
			// the parsed value is stored and an empty string is returned, and unknown keys fall
			// through to base.L.
			if (key.y("AccumulatePages")) {
				if (key.F()) return isw ? "True" : "False";
				isw = key.x();
				return "";
			}
			if (key.y("AllowTransferEventOnly")) {
				if (key.F()) return allowTransferEventOnly ? "True" : "False";
				allowTransferEventOnly = key.x();
				return "";
			}
			if (key.y("DownloadTempFile")) {
				if (key.F()) return I.x();
				I.q(key.h());
				return "";
			}
			if (key.y("EncryptionIV")) {
				if (key.F()) return J();
				Ba(key.h());
				return "";
			}
			if (key.y("EncryptionKey")) {
				if (key.F()) return U();
				BO(key.h());
				return "";
			}
			if (key.y("EncryptionPasswordKDF")) {
				if (key.F()) return y().ToString();
				Bf(key.C());
				return "";
			}
			if (key.y("FragmentSize")) {
				if (key.F()) return BH().ToString();
				Bj(key.C());
				return "";
			}
			if (key.y("Interrupt")) {
				// This calls base.Rn rather than the override, so the interrupted flag that kJ
				// checks is not set this way.
				if (key.F()) await base.Rn();
				return "";
			}
			if (key.y("ProgressAbsolute")) {
				if (key.F()) return B ? "True" : "False";
				B = key.x();
				return "";
			}
			if (key.y("ProgressStep")) {
				if (key.F()) return z().ToString();
				vt(key.C());
				return "";
			}
			if (key.y("RawRequest") || key.y("FullRequest")) {
				// Raw request and response text are available only when vt() is true; otherwise
				// code 602, and assigning a value is ignored.
				if (!vt()) throw new IKZ(602, "You must set TransferredRequest to On first.");
				if (key.F()) return itg.x();
				return "";
			}
			if (key.y("RawResponse") || key.y("FullResponse")) {
				if (!vt()) throw new IKZ(602, "You must set TransferredRequest to On first.");
				if (key.F()) return Y.x();
				return "";
			}
			if (key.y("TempPath")) {
				if (key.F()) return ith.x();
				ith.q(key.h());
				return "";
			}
			if (key.y("TransferredDataLimit")) {
				if (key.F()) return isy.ToString();
				isy = key.i();
				return "";
			}
			if (key.y("UsePlatformHash")) {
				if (key.F()) return iti ? "True" : "False";
				vI(key.x());
				return "";
			}
			if (key.y("OAuthResetData")) {
				if (key.F()) return itj.ToString();
				itj = key.x();
				return "";
			}
			return await base.L(key);
		}

		/// <summary>
		/// Interrupt the current method.
		/// </summary>
		public override async System.Threading.Tasks.Task Rn() {
			// The flag is set before the base interrupt so that the next kJ call raises code 301
			// even if the base call returns normally.
			interrupted = true;
			await base.Rn();
		}

		/// <summary>
		/// Output stream for the downloaded data.
		/// </summary>
		public async System.Threading.Tasks.Task vk(IoY value) {
			itk = value;
			// A non-null download stream clears the local file name so the stream becomes the only
			// target.
			if (itk != null) itd.p();
		}

		/// <summary>
		/// Input stream containing the data to be uploaded.
		/// </summary>
		public async System.Threading.Tasks.Task vB(IoY value) {
			itl = value;
			// A non-null upload stream likewise clears the local file name.
			if (itl != null) itd.p();
		}

		protected internal void kJ() {
			// The flag is reset before throwing, so one interrupt aborts only one operation.
			if (interrupted) {
				interrupted = false;
				throw new IKZ(301, "Interrupted.");
			}
		}

		/// <summary>
		/// Verb names are compared with IL.h in a fixed order; "PATCH" yields actPatch (7), while
		/// an unlisted name such as "OPTIONS" returns defHttpAction.
		/// </summary>
		protected internal int F(string value, int defHttpAction) {
			// convert string to the http action enum value
			if (((IL)this).h("GET", value) == 0)
				return HTTPActions.actGet;
			else if (((IL)this).h("POST", value) == 0)
				return HTTPActions.actPost;
			else if (((IL)this).h("HEAD", value) == 0)
				return HTTPActions.actHead;
			else if (((IL)this).h("PUT", value) == 0)
				return HTTPActions.actPut;
			else if (((IL)this).h("DELETE", value) == 0)
				return HTTPActions.actDelete;
			else if (((IL)this).h("PATCH", value) == 0)
				return HTTPActions.actPatch;
			else if (((IL)this).h("MOVE", value) == 0)
				return HTTPActions.actMove;
			else
				return defHttpAction;
		}

		protected internal void E(int value, IER r) {
			// Inverse of F: writes the verb for an action constant into r; any other value,
			// including 4, throws code 202.
			switch (value) {
				case HTTPActions.actGet:
					r.q("GET");
					break;
				case HTTPActions.actPost:
					r.q("POST");
					break;
				case HTTPActions.actHead:
					r.q("HEAD");
					break;
				case HTTPActions.actPut:
					r.q("PUT");
					break;
				case HTTPActions.actDelete:
					r.q("DELETE");
					break;
				case HTTPActions.actPatch:
					r.q("PATCH");
					break;
				case HTTPActions.actMove:
					r.q("MOVE");
					break;
				default:
					throw new IKZ(202, "Invalid HTTP action.");
			}
		}

		protected internal void vv(long position) {
			// A position of -1 from kU, meaning no stream, skips the seek; seek failures become
			// code 612.
			if (itl != null && position >= 0) {
				try {
					itl.mhb.Seek(position, System.IO.SeekOrigin.Begin);
				}
				catch (System.IO.IOException ex) {
					throw new IKZ(612, IKZ.N(ex));
				}
			}
		}

		// returns -1 if there is no upload stream
		protected internal long kU() {
			// Returns -1 without an upload stream; a stream that cannot seek throws 612, because a
			// rewinds to this position after hashing.
			if (itl == null) return -1;
			if (!itl.Bt()) throw new IKZ(612, "Upload stream must support seeking.");

			return itl.mhb.Position;
		}

		protected internal void ve(bool doset) {
			// Applies the transfer limit at start (true) and clears it to 0 at end (false).
			Wq(doset ? isy : 0);
		}

		protected internal void a(string password, string encSalt, IEY encKey, IEY encIV, bool ownEnc, bool params_, IER md5) {
			try {
				// The hash object is rebuilt only when none is cached or the password argument
				// differs from the cached name; otherwise Initialize resets it for reuse.
				if (hashAlgorithm == null || !password.Equals(hashAlgorithmName)) {
					if(IL.bej) {
						hashAlgorithm = RM.J(password, 2);
					} else if (iti) {
						hashAlgorithm = RM.J(password, 3);
					} else {
						hashAlgorithm = RM.J(password, 1);
					}
					hashAlgorithmName = password;
				} else {
					hashAlgorithm.Initialize();
				}
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new IKZ(2801, ex.Message);
			}

			byte[] digValue = null;
			IoY itstream = null;
			try {
				// The digest input is the first source present, in this order: encKey, encSalt,
				// upload stream, local file, then encIV.
				if (encKey != null) {
					digValue = hashAlgorithm.ComputeHash(encKey.x(), 0, encKey.w());
				} else if (encSalt.Length > 0) {
					itstream = new IoN(encSalt);
					digValue = hashAlgorithm.ComputeHash(itstream);
				} else if (itl != null) {
					// The stream position is saved and restored so that the upload later starts
					// from the same byte the hash started from.
					long pos = kU();
					digValue = hashAlgorithm.ComputeHash(itl);
					vv(pos);
					// With ownEnc the stream is closed and dropped after hashing, so later steps
					// no longer see an upload stream.
					if (ownEnc) {
						itl.se();
						itl = null;
					}
				} else if (itd.w() > 0) { // UploadFile
					itstream = new IoN(l());
					digValue = hashAlgorithm.ComputeHash(itstream);
				} else {
					digValue = hashAlgorithm.ComputeHash(encIV.x(), 0, encIV.w());
				}
			} catch (System.Exception ex) {
				throw new IKZ(ex);
			} finally {
				// Only streams opened here are closed; close failures are ignored so they cannot
				// hide the hashing result or error.
				if (itstream != null) {
					try {
						itstream.se();
					} catch (System.Exception) {}
				}
			}

			// params_ chooses a text form built through IKq.i and IKq.Vp; otherwise md5 is cleared
			// and receives the raw digest bytes.
			if (params_) {
				md5.q(IKq.Vp(IKq.i(digValue, false)));
			} else {
				md5.q();
				md5.pe(digValue);
				md5.T();
			}
		}

		protected internal bool kg() {
			// Encryption counts as active when any one of password, IV or key is non-empty.
			return (itb.p() > 0 || e.p() > 0 || ita.p() > 0);
		}
		protected internal bool ky() {
			return compressionMethod > 0;
		}

		/// <summary>
		/// Maps an algorithm index to an object created by RM.i; RC2, RC4, 3DES and Blowfish are
		/// also passed 128, 2048, 192 and 448 through RM.E. Cryptographic failures and unknown
		/// indexes become code 601.
		/// </summary>
		protected internal System.Security.Cryptography.SymmetricAlgorithm vP(int alg) {
			try {
				switch (alg) {
					case TransformAlgorithm.aaAES:
						return RM.i("aes");
					case TransformAlgorithm.aaDES:
						return RM.i("des");
					case TransformAlgorithm.aaIDEA:
						return RM.i("idea");
					case TransformAlgorithm.aaRC2:
						System.Security.Cryptography.SymmetricAlgorithm rc2 = RM.i("rc2");
						RM.E(rc2, 128);
						return rc2;
					case TransformAlgorithm.aaRC4:
						System.Security.Cryptography.SymmetricAlgorithm rc4 = RM.i("rc4");
						RM.E(rc4, 2048);
						return rc4;
					case TransformAlgorithm.aaChaCha20:
						return RM.i("chacha20");
					case TransformAlgorithm.aa3DES:
						System.Security.Cryptography.SymmetricAlgorithm tripleDes = RM.i("3des");
						RM.E(tripleDes, 192);
						return tripleDes;
					case TransformAlgorithm.aaBlowfish:
						System.Security.Cryptography.SymmetricAlgorithm blowfish = RM.i("blowfish");
						RM.E(blowfish, 448);
						return blowfish;
					case TransformAlgorithm.aaTwofish:
						return RM.i("twofish");
					case TransformAlgorithm.aaCAST128:
						return RM.i("cast5");
					case TransformAlgorithm.aaXXTEA:
						return RM.i("xxtea");
					case TransformAlgorithm.aaRijndael:
						return RM.i("Rijndael");
					case TransformAlgorithm.aaSalsa20:
						return RM.i("salsa20");
					default:
						throw new IKZ(601, "Unsupported algorithm");
				}
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new IKZ(601, ex.Message);
			}
		}

		internal int V(int alg, int defIVLength) {
			// IV length in bytes: 12 for ChaCha20, 24 for Salsa20, otherwise defIVLength divided
			// by 8, so 128 gives 16.
			if (alg == TransformAlgorithm.aaChaCha20) {
				return 12;
			} else if (alg == TransformAlgorithm.aaSalsa20) {
				return 24;
			} else return defIVLength / 8;
		}

		/// <summary>
		/// Encrypts or decrypts instream into outstream in 256 KiB reads with CBC and PKCS7, using
		/// the key and IV from b.
		/// </summary>
		private async System.Threading.Tasks.Task TransformStream(IoY instream, IoY outstream, bool isEncryption) {
			System.Security.Cryptography.SymmetricAlgorithm symAlg = vP(isz);
			RM.w(symAlg, System.Security.Cryptography.CipherMode.CBC);
			RM.U(symAlg, PaddingMode.PKCS7);
			bool streamCipher = isz == TransformAlgorithm.aaRC4 || isz == TransformAlgorithm.aaChaCha20 || isz == TransformAlgorithm.aaSalsa20;

			IER keyBytes = new IER();
			IER ivBytes = new IER();
			b(keyBytes, ivBytes);
			try {
				RM.x(symAlg, ivBytes.K());
				RM.T(symAlg, keyBytes.K());
			} catch (System.Security.Cryptography.CryptographicException) {
				throw new IKZ(2801, "Error when generating Key and IV.");
			}

			byte[] buffer = new byte[262144];
			int read = 0;
			IEY transformed = new IEY();
			IEY pending = new IEY();
			bool dataRead = false;
			System.Security.Cryptography.ICryptoTransform transform;
			try {
				if (isEncryption) {
					transform = symAlg.CreateEncryptor();
				} else {
					transform = symAlg.CreateDecryptor();
				}
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new IKZ(ex);
			}

			try {
				do {
					read = await instream.sI(buffer);
					if (read > 0) {
						int blockLength = 0;
						int outLength = 0;
						transformed.S();
						int blockSize = RM.F(symAlg) / 8;
						dataRead = true;
						pending.b(buffer, read);
						if (streamCipher) {
							// Stream ciphers have no padding, so all pending bytes are transformed
							// at once.
							blockLength = pending.w();
						} else {
							// Block ciphers hold back at least one block for TransformFinalBlock,
							// which handles padding. With 16-byte blocks and 40 pending bytes,
							// (40/16 - 1)*16 = 16 bytes are transformed and 24 kept; 16 pending
							// bytes transform nothing yet.
							blockLength = (pending.w() / blockSize - 1) * blockSize;
						}
						if (blockLength > 0) {
							try {
								byte[] outBytes = new byte[blockLength];
								outLength = transform.TransformBlock(pending.F(), 0, blockLength, outBytes, 0);
								transformed.b(outBytes, outLength);
							} catch (System.Exception ex) {
								throw new IKZ(IKZ.N(ex));
							}
							// Transformed bytes are removed from the front of pending, so the
							// remainder stays ordered ahead of the next read.
							pending.C(blockLength);
						}
						outstream.sv(transformed.F());
					}
				} while (read > 0);

				// Decrypting empty input is refused except with RC4; encrypting empty input still
				// emits the final padding block.
				if (!isEncryption && !dataRead && isz != TransformAlgorithm.aaRC4) {
					throw new IKZ("Input cannot be empty.");
				}

				byte[] finalBytes;
				try {
					finalBytes = transform.TransformFinalBlock(pending.F(), 0, pending.w());
				} catch (System.Exception ex) {
					throw new IKZ(IKZ.h(ex), IKZ.N(ex));
				}
				outstream.sv(finalBytes);
			} catch (System.IO.IOException ex) {
				throw new IKZ(305, "An I/O exception has occurred: " + IKZ.N(ex));
			}
		}

		/// <summary>
		/// With fileArgUsed, input (caller stream, data or local file, compressed if enabled) is
		/// encrypted into fileArg. Otherwise fileArg is decrypted into the local file or into
		/// memory, decompressed if enabled. Without key material the bytes are copied unchanged.
		/// </summary>
		protected internal async System.Threading.Tasks.Task w(string fileArg, bool fileArgUsed, IEY dataArg, IoY ostream) {
			// Fails with code 508 when there is neither data nor a local file name.
			if (dataArg == null && ((IL)this).m(l()) == 0) throw new IKZ(508, "Must provide either a file or data to encrypt/decrypt.");
			bool closeInput = true;
			IoY input = null;
			IoY output = null;
			Iob memOutput = null;

			if (fileArgUsed) {
				try {
					output = new IoH(fileArg);
				} catch (System.IO.FileNotFoundException ex) {
					throw new IKZ(306, "An I/O exception has occurred: " + IKZ.N(ex));
				}
				if (ostream != null) {
					// A caller-supplied stream is closed afterwards only when sZ() is true.
					closeInput = sZ();
					input = ostream;
				} else if (dataArg != null && dataArg.w() > 0) {
					input = new Iov(dataArg.F());
				} else {
					try {
						input = new IoN(l());
					} catch (System.IO.FileNotFoundException ex) {
						throw new IKZ(305, "An I/O exception has occurred: " + IKZ.N(ex));
					}
				}
				// Compression wraps the input, so data is compressed before it is encrypted; the
				// download path undoes this in the reverse order.
				if (ky()) input = new IIt(input, compressionMethod - 1);
			} else {
				try {
					input = new IoN(fileArg);
				} catch (System.IO.FileNotFoundException ex) {
					throw new IKZ(305, "An I/O exception has occurred: " + IKZ.N(ex));
				}
				if (((IL)this).m(l()) > 0) {
					try {
						output = new IoH(l());
					} catch (System.IO.FileNotFoundException ex) {
						throw new IKZ(306, "An I/O exception has occurred: " + IKZ.N(ex));
					}
				} else {
					output = memOutput = new Iob();
				}
				if (ky()) output = new IIZ(output, compressionMethod - 1);
			}

			try {
				try {
					if (kg()) {
						// The encryption flag is fileArgUsed, so writing to fileArg always
						// encrypts and reading from it always decrypts.
						await TransformStream(input, output, fileArgUsed);
					} else {
						byte[] buffer = new byte[262144];
						int read = 0;
						do {
							read = await input.sI(buffer);
							if (read > 0) {
								await output.sZ(buffer, 0, read);
							}
						} while (read > 0);
					}
				} catch (System.IO.IOException ex) {
					throw new IKZ(305, "An I/O exception has occurred: " + IKZ.N(ex));
				}
			} finally {
				try {
					if (closeInput && input != null) {
						input.se();
						input = null;
					}
					if (output != null) {
						// The decompressor holds its last block until it is closed, so the memory
						// buffer is read only after output is closed.
						output.se();
						output = null;
						// The decrypted bytes are copied into dataArg only when memory was the
						// target, which happens when there is no local file name.
						if (memOutput != null && !fileArgUsed && ((IL)this).m(l()) == 0) {
							dataArg.b(memOutput.g());
						}
					}
				} catch (System.IO.IOException) {
					throw new IKZ(304, "Error writing data.");
				}
			}
		}

		private void FinishDecryptor(IoY encryptor) {
			// Finishes only decrypting wrappers of type IIE, and only when sZ() is false; failures
			// are reported as code 2801.
			if (encryptor != null && encryptor is IIE && !sZ()) {
				try {
					encryptor.sj();
				} catch (System.Exception ex) {
					throw new IKZ(ex, 2801, "Error during decryption.");
				}
			}
		}

		protected internal System.Security.Cryptography.ICryptoTransform kb() {
			IER keyBytes2 = new IER();
			IER ivBytes = new IER();

			// Key and IV are derived before the checks, so derivation errors (2801) come before
			// algorithm errors.
			b(keyBytes2, ivBytes);

			// With IL.bej set and a non-zero algorithm, only 3DES is allowed, and only while
			// vX.VC() returns true.
			if (IL.bej && isz != 0 && (isz != TransformAlgorithm.aa3DES || !global::ipw240T.vX.VC())) {
				throw new IKZ("FIPS does not support this algorithm.");
			}
			try {
				System.Security.Cryptography.SymmetricAlgorithm symAlg = vP(isz);

				RM.w(symAlg, System.Security.Cryptography.CipherMode.CBC);

				RM.U(symAlg, PaddingMode.PKCS7);


				return symAlg.CreateDecryptor(keyBytes2.K(), ivBytes.K());

			} catch (System.Exception ex) {
				// Any failure, including the 601 from vP, is rethrown with only its message.
				throw new IKZ(ex.Message);
			}
		}

		protected internal void b(IER key, IER iv) {
			// Explicit key and IV are used only when both are present; if just one is set, both
			// are derived from the password instead.
			if (ita.p() > 0 && e.p() > 0) {
				m(ita.K(), key);
				m(e.K(), iv);
			} else {
				// With IL.bej set, derivation mode 0 is rejected with code 601.
				if (IL.bej && j == 0) {
					throw new IKZ(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
				}

				try {
					System.Security.Cryptography.SymmetricAlgorithm symAlg = vP(isz);

					// Sizes come from the algorithm object: ks key bytes and vs IV bytes from V.
					int ks = RM.g(symAlg) / 8;
					int vs = V(isz, RM.F(symAlg));
					byte[] b3 = new byte[ks];
					byte[] b4 = new byte[vs];

					if (j == 0) {
						vK rk = new vK();
						rk.E(itb.x());

						rk.d(10, b3, b4, false);
					} else if (j == 1) {
						// Mode 1 salts with the SHA-256 of the password itself and derives ks+vs
						// bytes with HMACSHA256 over 1000 iterations; for a 32-byte key and
						// 16-byte IV the first 32 bytes become the key and the next 16 the IV.
						byte[] salt = RM.F("sha256", itb.K());
						byte[] derivedBytes = global::ipw240T.vX.p("HMACSHA256", itb.K(), salt, 1000, ks + vs);

						System.Array.Copy(derivedBytes, 0, b3, 0, b3.Length);
						System.Array.Copy(derivedBytes, b3.Length, b4, 0, b4.Length);
					}

					key.g(b3);
					iv.g(b4);

				} catch (System.Exception) {
					// Any failure in derivation, whatever its cause, becomes code 2801.
					throw new IKZ(2801, "Error when generating Key and IV.");
				}
			}
		}

		/// <summary>
		/// Decodes pass through qK into bytes; if decoding throws IKZ, bytes receives IL.bea
		/// instead of failing.
		/// </summary>
		protected internal void m(byte[] pass, IER bytes) {
			qK x = new qK(null, ber);

			x.V(false);
			x.x(pass);
			x.m(8);
			try {
				x.m();
			} catch (IKZ) {
				// If decoding fails, bytes is set to IL.bea.
				bytes.g(IL.bea);
				return;
			}
			bytes.g(x.q());
		}

		protected internal void kl() {
			// Runs only when v[1].gds is 0, calling J on the local file; I/O errors become code
			// 611.
			if (v[1].gds == 0) {
				try {
					IEs f = new IEs(l());

					f.J();
				} catch (System.IO.IOException ex) {
					throw new IKZ(611, IKZ.N(ex));
				}
			}
		}

		protected internal void vD(string f) {
			// Null or empty names are ignored and all exceptions are swallowed, so cleanup in r's
			// finally cannot replace an earlier error.
			if (f == null || f.Length == 0) return;
			try {
				IEs file = new IEs(f);

				file.m();
			} catch (System.Exception) {}
		}

		protected internal void vY(IER f) {
			// Builds a path from TempPath through IEs.b and ep; S uses it when DownloadTempFile is
			// empty.
			IEs x = IEs.b(ith.x());
			string path = x.ep(); 
			f.q(path);
		}

		// Returns the file size, or 0 if no file name is given
		protected internal long vj(string file) {
			// A file name that is empty per IL.m gives 0 without touching the file system.
			if (((IL)this).m(file) > 0) {
				return new IEs(file).x();
			}
			return 0;
		}

		protected internal long vG(IEY data) {
			// Bytes left to upload: the rest of the stream from its current position, else the
			// local file size, else the data length, else 0.
			if (itl != null) {
				return (itl.mhb.Length - itl.mhb.Position);
			} else if (itd.w() != 0) {
				return new IEs(l()).x();
			} else if (data.w() != 0) return data.w();
			return 0;
		}

		protected internal void ko() {
			// With a local file name set, throws 611 when IEs.b reports false for it.
			if (itd.w() > 0) {
				IEs f = new IEs(l());

				if (!f.b()) throw new IKZ(611, "Cannot open file \"" + l() + "\" for reading.");
			}
		}

		// Checks additional transfer criteria that are not checked in pre-transfer method checks.
		protected internal void kz() {
			// Throws 608 only when overwrite is off, the file exists, i is 0, and either itq is
			// true, itf is empty, or itf passes pF("0-"); any other range counts as a resume and
			// is allowed.
			if (itd.w() > 0) {
				IEs down = new IEs(l());
				bool downLoc = down.b();
				
				if ((!W) && downLoc) { // Overwrite is 0 and the file exists
					if ((i == 0 && (!(!itq && itf.p() != 0) || itf.pF("0-")))) {
						throw new IKZ(608, "LocalFile exists and Overwrite is set to False.");
					}
				}
			}
		}

		/// <summary>
		/// Builds the Range header value. With no start byte, itf is used as given. With i=100 and
		/// itf "500-999", start becomes 600 and the result is "bytes=600-999"; with i=100 and no
		/// range it is "bytes=100-".
		/// </summary>
		protected internal void vH(IER range) {
			range.q();
			if ((i <= 0) && itf.p() > 0) {
				// add range header lines
				range.q("bytes=");
				range.F(itf.x());
			}
			else if (i > 0) {
				long startByte = i; // Download's StartByte property.
				long endByte = -1; // -1 indicates end of payload.

				if (itf.p() > 0) {
					int dashpos = itf.pX('-');

					// When resuming, a range with no start before the dash, such as "-500", throws
					// 202 because the offset cannot be added.
					if (dashpos <= 0) throw new IKZ(202, "The Range property's value is not formatted correctly.");

					// See if the Range header can provide values for OutputFile resume (supersedes StartByte).
					range.pO(itf);
					range.i(0, dashpos);
					startByte += range.i();
					if (itf.p() > dashpos + 1) {
						// The user requested an end byte.
						range.q(itf.pq(dashpos + 1));
						endByte = range.i();
						// An explicit end must lie past the shifted start; i=600 with "500-999"
						// gives 1100, which is not below 999, so it throws 202.
						if (!(startByte < endByte)) throw new IKZ(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
					}
				}

				// form resume range header
				range.q("bytes=");
				range.r(startByte);
				range.i('-');
				if (endByte > -1) { // Range tells what bytes to download
					range.r(endByte);
				}
			}
		}

		protected internal void vu(bool tunnel) {
			// Acts only on a resume, meaning i > 0 or a range that is not just "0-" while itq is
			// false.
			if (i > 0 || (!itq && itf.p() > 0 && !itf.pF("0-"))) {
				// download with custom Range always resumes
				if ((tunnel && kg()) || ky()) {
					// Encrypted or compressed data cannot be resumed into a stream, since the
					// earlier part would need to be decrypted again; throws 609.
					if (itk != null) throw new IKZ(609, "Resuming a download of an encrypted file to a stream is not supported.");
					if (I.p() > 0) {
						E(true);
					}
				}
				else {
					//No encryption. Resume download using the OutputFile/LocalFile
					if (itd.w() > 0) {
						E(true);
					}
				}
			}
		}

		protected internal void vL(bool doLocalFiles) {
			T(doLocalFiles, -1);
		}
		/// <summary>
		/// Same as S with the tracking start enabled.
		/// </summary>
		protected internal void T(bool doLocalFiles, long length) {
			S(doLocalFiles, length, true);
		}
		/// <summary>
		/// Sets the download destination before the request; must run before data arrives, and Vd
		/// undoes it.
		/// </summary>
		protected internal void S(bool doLocalFiles, long length, bool startTransfer) {
			// The overwrite check applies only to local-file targets, not to streams.
			if (itk == null && itd.w() > 0) {
				kz();
			}
			ve(true);

			if ((doLocalFiles && kg()) || ky()) {
				// encryption in use. Create a local file for the encrypted data and rename it to LocalFile upon successful download
				if (itk != null) { // stream transfer
					IoY os = itk;
					// The decompressor wraps the caller's stream and the decryptor wraps that, so
					// incoming data is decrypted first and decompressed second.
					if (ky()) {
						os = new IIZ(os, compressionMethod - 1); // decompress
					}
					if (doLocalFiles && kg()) {
						os = new IIE(os, kb()); // decrypt
					}
					base.q(os);
				}
				else {
					// localfile transfer
					if (I.p() == 0) { // encryptFile
						// if resuming, and Ostream or LocalFile was not used, throw an exception
						if (i > 0 || (!itq && itf.p() > 0 && !itf.pF("0-"))) throw new IKZ(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");

						vY(I);
					}
					base.sn(I.x());
				}
			} else {
				// no encryption		
				if (itk != null) {
					base.q(itk);
				}
				else if (itd.w() > 0) {
					base.sn(b());
				}
			}
			// va receives the length, which may be -1 for an unknown size.
			if (startTransfer) va(length);
		}

		protected internal void Vd() {
			// Ends tracking before the limit is cleared and Bu detaches the streams, so no late
			// Progress event refers to a closed target.
			VV();
			E(false);
			ve(false);
			Bu();
		}

		protected internal async System.Threading.Tasks.Task r(IEY postData, bool uploadFile) {
			if ((!uploadFile && !ky() || I.p() == 0) && itk == null) {
				if (itd.w() == 0) {
					vX(postData);
				} else {
					kl();
				}
			}
			if ((uploadFile || ky()) && I.p() > 0) {
				try {
					await w(I.x(), false, postData, (IoY)null);
				} finally {
					vD(I.x());
					I.q();
				}
			}
		}

		protected internal async System.Threading.Tasks.Task<bool> vM(string value) {
			// Picks the upload source: an explicit non-empty value, then the upload stream, then
			// the local file. Returns true only when none applies, leaving the caller to send data
			// itself.
			if (((IL)this).m(value) > 0) {
				E(value);
				return false;
			}
			if (itl != null) {
				await base.kc(itl);
				return false;
			}
			if (itd.w() > 0) {
				E(l());
				return false;
			}
			return true;
		}

		private async System.Threading.Tasks.Task ReadFragment(IoY encryptor, IEY postData, bool uploadFile, long offset, IEY input) {
			// Reads min(itc, offset - i) bytes; with itc 10485760, offset 25000000 and i 20971520
			// that gives 4028480.
			int length = (int)(offset - i > itc ? itc : offset - i);
			if (itl != null | uploadFile) {
				input.x(length);
				int remaining = length;
				while (remaining > 0) {
					try {
						int toRead = remaining;
						// Reads continue until the fragment is full; a read of 0 or less is
						// treated as premature end and reported as 611 for files or 612 for
						// streams.
						int read = await encryptor.b(input.x(), length - remaining, remaining);
						if (read <= 0) throw new System.IO.IOException("Unexpected end of data.");
						remaining = toRead - read;
					} catch (System.IO.IOException ex) {
						input.S();
						if (uploadFile) throw new IKZ(611, "Error when reading file: " + IKZ.N(ex));
						throw new IKZ(612, "Error when reading stream: " + IKZ.N(ex));
					}
				}
			} else {
				// In-memory data is sliced directly from postData starting at i.
				input.g(postData.h((int)i), length);
			}
		}

		protected internal async System.Threading.Tasks.Task V(long runningOffset, IEY staticData, string chunkedFile) {
			// An empty upload still reports progress as 0 and then 100; errors from those events
			// are ignored.
			if (runningOffset == 0) {
				try {
					U(0, 0, 0, 0);
				} catch (System.Exception) {}
				try {
					U(0, 0, 0, 100);
				} catch (System.Exception) {}
				return;
			}

			bool fromFile = false;
			IoN file = null;
			// A chunked file, or the local file when no stream is set, is opened and positioned at
			// i; otherwise the stream itself is moved to i.
			if (((IL)this).m(chunkedFile) > 0 || itl == null && itd.w() > 0) {
				string fileName = ((IL)this).m(chunkedFile) > 0 ? chunkedFile : l();
				try {
					file = new IoN(fileName);
					if (i > 0) file.sB(i);
				} catch (System.Exception) {
					if (file != null) {
						try {
							file.se();
						} catch (System.IO.IOException) {}
					}
					throw new IKZ(611, "Cannot open file \"" + fileName + "\" for reading.");
				}
				fromFile = true;
			} else if (itl != null && i > 0) {
				try {
					itl.sB(i);
				} catch (System.Exception) {
					throw new IKZ(612, "Could not seek upload stream to StartByte.");
				}
			}

			// Fragment count rounds up: 25000000 bytes in 10485760-byte pieces gives 2 full pieces
			// plus a remainder, so 3.
			fragmentCount = (int)(runningOffset / itc) + (runningOffset % itc == 0 ? 0 : 1);
			fragmentIndex = (int)(i / itc);
			if (i < runningOffset) {
				vO(runningOffset);
				try {
					try {
						IEY fragment = new IEY();
						// Nothing in this loop other than the virtual Rs and tL calls can change
						// i, so they must advance it for the loop to end.
						while (i < runningOffset) {
							await ReadFragment(fromFile ? (IoY)file : itl, staticData, fromFile, runningOffset, fragment);
							await Rs(fragment, runningOffset);
							fragmentIndex++;
							bool[] cancel = new bool[1];
							// tL receives a one-element array that an override can set to cancel;
							// cancelling throws 606.
							tL(fragmentIndex, fragmentCount, cancel);
							if (cancel[0]) {
								throw new IKZ(606, "Upload was aborted by user.");
							}
						}
					} catch (IKZ) {
						if (fromFile) {
							try {
								file.se();
							} catch (System.IO.IOException) {}
						}
						throw;
					}
				} finally {
					// Tracking is ended even on failure, balancing the vO call above.
					VV();
				}
			}

			// Start byte and counters are reset only after success, so a failed upload keeps its
			// start byte for a retry.
			i = 0;
			fragmentIndex = fragmentCount = 0;
			if (itl != null && sZ()) {
				try {
					itl.se();
				} catch (System.Exception ex) {
					throw new IKZ(612, "Error when closing stream: " + IKZ.N(ex));
				}
			}
			if (fromFile) {
				try {
					file.se();
				} catch (System.IO.IOException ex) {
					throw new IKZ(611, "Error when closing file: " + IKZ.N(ex));
				}
			}
		}

		/// <summary>
		/// Called once per fragment with its bytes and the total offset; the base version does
		/// nothing.
		/// </summary>
		protected internal virtual async System.Threading.Tasks.Task Rs(IEY postData, long offset) {
		}

		// returns the percent progress
		private int GetPercentDone() {
			// Returns -1 when the total is unknown. A zero-byte resource reports 100 only in
			// states 2 or 4; otherwise the percentage is truncated, so 333 of 1000 gives 33.
			long transferred = completedBytes + currentBytes;
			if (totalBytes == -1) {
				// unknown progress
				return -1;
			} else if (transferred == 0) {
				// no bytes were transferred ...
				if (totalBytes == 0 && (trackingState == 2 || trackingState == 4)) {
					// resource is zero bytes and they are not transferring any
					return 100;
				} else {
					return 0;
				}
			} else if (transferred == totalBytes) {
				return 100;
			} else {
				return (int)(((double)transferred / totalBytes) * 100);
			}
		}

		// Starts transfer tracking.
		protected internal void va(long total) {
			// Starts tracking in state 3. With i=100 and total 1000, B true gives completed 100 of
			// 1000, while B false gives 0 of 900.
			VV();

			completedBytes = B ? i : 0;
			currentBytes = 0;
			// A negative total leaves totalBytes at -1 from VV, so state 3 of TrackTransfer
			// decides it later.
			if (total >= 0) {
				totalBytes = total;
				if (!B) totalBytes -= i;
			}
			trackingState = 3; // Start initiated, no data transferred yet.
		}

		// Starts tracking on the first call; later calls only increase the tracking depth.
		protected internal void vO(long total) {
			// Only the outermost call resets counters; nested calls just deepen the count so
			// EndTracking does not end early.
			if (trackingDepth == 0) {
				VV();
				trackingDepth++;

				completedBytes = B ? i : 0;
				currentBytes = 0;
				totalBytes = total;
				if (!B) totalBytes -= i;
				trackingState = 1; // Tracking initiated, no start event is sent.
			} else trackingDepth++;
		}

		private void ReportProgress(int direction) {
			int p = GetPercentDone();
			// Fires on unknown (-1), on 100, or when the change reaches ite; with ite 5 and last
			// 10, 14 is skipped and 15 fires. lastPercent starts at -1, so the first call fires at
			// 4 or more.
			if ((p == -1 || p == 100) || (p - lastPercent) >= ite) {
				lastPercent = p;
				U(direction, completedBytes + currentBytes, totalBytes, lastPercent);
			}
		}

		// finish transfer tracking.
		protected internal void VV() {
			EndTracking(false);
		}
		private void EndTracking(bool completed) {
			// A completed transfer resets regardless of depth; otherwise only the last EndTracking
			// resets the counters to -1.
			trackingDepth--;
			if (completed || trackingDepth <= 0) {
				trackingDepth = 0;

				trackingState = 0; // Transfer ended.

				currentBytes = completedBytes = totalBytes = -1;
				lastPercent = -1;
			}
		}

		private void TrackTransfer(int direction, long addBytes) {
			// States 1 and 2 accept only direction 0 and states 3 and 4 only direction 1; all
			// other calls are ignored. addBytes is -1 from If, -2 from IQ, otherwise ka() from H.
			if (trackingState == 0 || (trackingState <= 2 && direction != 0) || (trackingState >= 3 && direction != 1)) return;

			switch (trackingState) {
				case 1: // tracking initiated but not yet started
					try {
						ReportProgress(direction);
					} finally {
						trackingState = 2;
					}
					break;
				case 2: // tracking in progress
					if (addBytes == -1) return;
					else if (addBytes == -2) { // end transfer (do not append addBytes to Completed count)
						// If the declared total is reached the transfer ends; otherwise the
						// finished part is folded into completedBytes and tracking continues with
						// the next part, as in multi-fragment uploads.
						if (completedBytes + currentBytes == totalBytes) {
							// we're done with our declared total, so we can signal end of transfer
							addBytes = 0;
						}
						else {
							// transfer complete, but we want to update currentBytes and then continue
							completedBytes += currentBytes; // add previous chunk to Completed count
							currentBytes = 0;
							break;
						}
					} else if ((completedBytes + addBytes) > totalBytes) {
						//we want to ensure that our total number of bytes is 100%
						addBytes = totalBytes - completedBytes;
					}

					if (addBytes >= 0) {
						// addBytes replaces currentBytes rather than adding to it, so it is the
						// running count within the current part.
						currentBytes = addBytes;
					}

					try {
						ReportProgress(direction);
					} finally {
						if (completedBytes + currentBytes == totalBytes) EndTracking(true);
					}

					break;
				case 3: // Start initiated, no bytes transferred yet.
					if (totalBytes < 0) {
						// When both BI() and Bs() report undefined, the total stays -1; otherwise
						// it comes from v[1].gds, plus i when B is true.
						if ((BI() == HTTPChunkedTransferOption.collUndefined) && (Bs() == HTTPChunkedTransferOption.sendUndefined)) {
							totalBytes = -1;
						} else {
							// We know our total will be the size of the file (or data) that we're transferring, provided we're not chunking.
							totalBytes = v[1].gds;
							if (B) totalBytes += i;
						}
					}

					try {
						ReportProgress(direction);
					} finally {
						trackingState = 4;
					}
					break;
				case 4: // start event, begin tracking
					// An end signal with an unknown total ends tracking at once without a final
					// report.
					if (addBytes == -2) {
						// this is a complete (end) indication, but we haven't yet counted the bytes
						if (completedBytes + currentBytes == totalBytes) {
							// nothing left to add--we just finished
							addBytes = 0;							
						} else if (totalBytes == -1) {
							EndTracking(true);
							break;
						}
					}

					if (addBytes >= 0) {
						currentBytes = addBytes;
					}

					try {
						ReportProgress(direction);
					} finally {
						if (completedBytes + currentBytes == totalBytes) EndTracking(true);
					}

					break;
			}
		}

		protected internal async System.Threading.Tasks.Task w(string url, int actn, string data) {
			await p(url, actn, data, true);
		}

		protected internal async System.Threading.Tasks.Task p(string url, int actn, string data, bool reuse) {
			// The string body is encoded with bem.S and sent with timeout -1.
			await n(url, actn, bem.S(data), -1, reuse);
		}

		protected internal virtual void Bu() {
			// Clears headers and both base stream slots before finishing the decryptor, so
			// FinishDecryptor works on a stream that is no longer attached.
			itm.Clear();
			itn.Clear();
			base.sn("");
			E("");
			IoY encryptor = F();
			base.q((IoY)null);
			base.N((IoY)null);
			FinishDecryptor(encryptor);
		}

		/// <summary>
		/// Prefix that vQ removes from response bodies before decoding.
		/// </summary>
		public static byte[] isv = { 239, 187, 191 }; // Byte Order Mark

		protected internal void vQ(IER r) {
			// When the body starts with the prefix, only the bytes after it are decoded.
			byte[] result = vf();
			if (IEX.U(result, isv))
				r.q(bem.g(result, isv.Length, result.Length - isv.Length));
			else
				r.q(bem.h(result));
		}

		/// <summary>
		/// Hook run by q after a failed HEAD request; the base version does nothing.
		/// </summary>
		protected internal virtual void VJ() {

		}

		protected internal void vX(IEY d) {
			d.b(vf());
		}

		protected internal async System.Threading.Tasks.Task q(int url, bool reuse) {
			IKZ error = null;
			try {
				// PATCH and MOVE are sent as PUT with the verb overridden through Wu; the override
				// is cleared in finally even when kG throws.
				if (url == HTTPActions.actPatch) {
					Wu("PATCH");
					url = HTTPActions.actPut;
				} else if (url == HTTPActions.actMove) {
					Wu("MOVE");
					url = HTTPActions.actPut;
				}
				await kG(url);
			} catch (IKZ ex) {
				error = ex;
			} finally {
				Wu("");
			}

			IER response = new IER();
			if (error != null) {
				vQ(response);
				// A non-empty error body is passed to BG before rethrowing, except for codes 301
				// and 201.
				if (response.p() > 0 && error.b() != 301 && error.b() != 201) {
					await BG(response);
					throw error;
				}
				if (url == HTTPActions.actHead) {
					VJ();
				}
				throw error;
			}

			// On success the decoded body is passed to BL only when reuse is true.
			if (reuse) {
				vQ(response);
				await BL(response);
			}
		}
		
		private void AppendRawRequest(IER r) {
			if (!vt()) throw new IKZ(602, "You must set TransferredRequest to ON first.");
			// Appends the stored request header (when fev is set) followed by few, both converted
			// through IKq.VF.
			r.F(((fev != null) ? IKq.VF(fev) : "") + IKq.VF(few.N()));
		}

		private void AppendRawResponse(IER r) {
			if (!vt()) throw new IKZ(602, "You must set TransferredRequest to ON first.");
			// Response text is vG(), a line break, vQ(), a line break, then the body converted
			// through IKq.Vp.
			r.F(vG() + "\r\n" + vQ() + "\r\n" + IKq.Vp(vf()));
		}

		protected internal string et(string hdrName) {
			// Returns the value of the first header that matches the name, or an empty string when
			// none matches.
			IEE hdrsList = vO();
			for (int i = 0; i < hdrsList.Count; i++) {
				jt hs = (jt)hdrsList[i];
				if (hs.T(hdrName)) return hs.p();
			}
			return "";
		}

		// record the raw request and response.
		protected internal void VU() {
			// Recording is skipped unless vt() is true; any exception is swallowed so a failure
			// while recording does not fail the request.
			if (!vt()) return;

			try {
				if (ito) itg.F("*********BEGIN REQUEST*********\r\n");
				AppendRawRequest(itg);
				if (ito) {
					itg.F("\r\n*********END REQUEST*********\r\n");
					Y.F("*********BEGIN RESPONSE*********\r\n");
				}
				AppendRawResponse(Y);
				if (ito) Y.F("\r\n*********END RESPONSE*********\r\n");
			} catch (System.Exception) {}
		}

		protected internal void VI() {
			itg.q();
			Y.q();
		}

		protected internal void w(string name, string value) {
			// Request headers are always appended, so the same name can appear more than once.
			S(itm, name, value, true);
		}

		protected internal void p(string name, string value) {
			// Adds the header only when the value is non-null and non-empty.
			if (value != null && ((IL)this).m(value) > 0)
				w(name, value);
		}

		protected internal void J(string name, int value) {
			IUY header = new IUY();
			header.d(name);
			header.T(value);
			AddHeader(itn, header, false);
		}

		protected internal void z(string name, string value) {
			S(itn, name, value, false);
		}

		protected internal void S(IEE itH, string name, string value, bool isReqHeader) {
			IUY ht = new IUY();
			ht.d(name);
			ht.U(value);
			AddHeader(itH, ht, isReqHeader);
		}

		private void AddHeader(IEE itH, IUY ht, bool isReqHeader) {
			// Headers with an empty name are dropped. For lists other than request headers, an
			// existing entry found by kD gets the new value instead of a duplicate being added.
			if (((IL)this).m(ht.o()) == 0)
				return;

			int index = isReqHeader ? -1 : kD(itH, ht.o());
			if (index >= 0)
				((IUY)itH[index]).U(ht.V());
			else
				itH.Add(ht);
		}

		protected internal void C(bool add, string name, int value) {
			if (add)
				J(name, value);
		}

		protected internal void N(bool add, string name, string value) {
			if (add)
				z(name, value);
		}

		protected internal void kF(string name, string value) {
			N(value != null && ((IL)this).m(value) > 0, name, value);
		}

		protected internal bool kk(IEE coll, string hdrName) {
			return (kD(coll, hdrName) >= 0);
		}
		/// <summary>
		/// Linear search comparing names with IL.w; returns the first index or -1.
		/// </summary>
		protected internal int kD(IEE coll, string hdrName) {
			for (int i = 0; i < coll.Count; i++) {
				IUY ha = (IUY)coll[i];
				if (((IL)this).w(hdrName, ha.o()) == 0) {
					return i;
				}
			}
			return -1;
		}

		protected internal void kE(IEE coll, string hdrName) {
			// Removes only the first matching entry; later duplicates stay.
			int pos = kD(coll, hdrName);
			if (pos >= 0)
				coll.RemoveAt(pos);
		}

		protected internal void p(string name, string itH, IEb delimiter) {
			a(name, itH, delimiter, true, false, false);
		}

		/// <summary>
		/// Splits itH with IEH into delimiter after clearing it. With addCRLF, value.h() runs and
		/// empty results are skipped unless allowEmpty; repeated values are skipped unless
		/// allowDupVal.
		/// </summary>
		protected internal void a(string name, string itH, IEb delimiter, bool addCRLF, bool allowEmpty, bool allowDupVal) {
			if (((IL)this).m(name) == 0) return;

			IEH r = new IEH(name, itH, false);

			r.U(!allowEmpty);
			delimiter.g();

			IER value = new IER();
			while (r.U()) {
				value.q(r.V());

				if (addCRLF) {
					value.h();
					if ((!allowEmpty && value.p() == 0)) continue;
				}

				if (!allowDupVal && delimiter.N(value.x()) >= 0) continue; // skip non-unique values
	
				delimiter.E(value.x());
			}
		}

		protected internal void kI(string a, string b) {
			o(a, b, false);
		}

		protected internal void o(string input, string msg, bool isSilent) {
			// A null or empty input throws with msg, code 604 when isSilent and 202 otherwise.
			if ((input == null || ((IL)this).m(input) == 0))
				throw new IKZ((isSilent ? 604 : 202), msg);
		}

		public override void IQ(int direction) {
			if (events != null) events.FireEndTransfer(direction);
			// The end-of-transfer event is fired before tracking receives -2, so the final
			// Progress event follows EndTransfer.
			TrackTransfer(direction, -2);
		}

		public override void t(int errorCode, string description) {
			if (events != null) events.FireError(errorCode, description);
		}

		/// <summary>
		/// Per-fragment hook called by V; setting cancel[0] aborts the upload.
		/// </summary>
		public virtual void tL(int transferNum, int total, bool[] cancel) {
		}

		public override void Q(string hname, string hvalue) {
			if (events != null) events.FireHeader(hname, hvalue);
		}

		public override void G(int logLevel, string message, string logType) {
			if (events != null) events.FireLog(logLevel, message, logType);
		}

		public void U(int direction, long bytesTransferred, long partSize, int percentDone) {
			if (events != null) events.FireProgress(direction, bytesTransferred, partSize, percentDone);
		}

		public override void If(int direction) {
			if (events != null) events.FireStartTransfer(direction);
			// Tracking receives -1, which only moves the state forward without counting bytes.
			TrackTransfer(direction, -1);
		}

		public override void H(int direction, long bytesTransferred, int totalSize, byte[] text) {
			// vZ runs before the Transfer event fires; tracking then uses ka() as the byte count.
			if (allowTransferEventOnly) vZ();
			if (events != null) events.FireTransfer(direction, bytesTransferred, totalSize, text);
			TrackTransfer(direction, ka());
		}
	}
	
	/// <exclude/>
	public static class HTTPActions
	{
		/// <summary>
		/// q sends actPatch and actMove as actPut with the verb replaced; F and E convert these
		/// values to and from verb names.
		/// </summary>
		public const int actGet = 1;
		public const int actPost = 2;
		public const int actHead = 3;
		public const int actPut = 5;
		public const int actDelete = 6;
		public const int actPatch = 7;
		public const int actMove = 8;
	}
}
