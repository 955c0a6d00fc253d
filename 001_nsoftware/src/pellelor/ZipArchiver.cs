/*
 * Builds, scans, appends to, deletes from and extracts ZIP archives, on top of a base archiver
 * that holds the file list (lmm), the archive name (lpa), the optional stream and the abort flag
 * (loo). Compression creates a writer (mcy), has each selected file's entry built and its data
 * copied through J or M, then finishes and closes the writer. Scanning opens a reader (i) over a
 * stream, a file or an in-memory byte array and copies its entries into lmm. Extraction, password
 * checks and deletion all use that reader, so a scan must come first. Most operations come in a
 * synchronous and an asynchronous form that follow the same steps.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace pellelor {
	/// <summary>
	/// Implements rpp, so it can pass itself to the writers it creates as their rpp argument.
	/// </summary>
	internal class ZipArchiver : rtQ, rpp {
		/// <summary>
		/// Archive reader set by a scan (pp or pV) or by Vw; extraction, deletion and password
		/// checks all read through it.
		/// </summary>
		protected internal rVA i = null;
		/// <summary>
		/// Passes the chunk, the archive name and the running byte count F to the base E call, the
		/// same call the copy loops use with a null buffer to report progress.
		/// </summary>
		public void yj(byte[] buffer, int offset, int count) {
			E(buffer, count, lpa, this.F);
		}
		public void v(long value) {
			startingOffset = value;
		}
		public long pe() {
			return startingOffset;
		}
		public bool pA() {
			return inheritPermissions;
		}
		public void I(bool value) {
			inheritPermissions = value;
		}
		/// <summary>
		/// A null value is stored as an empty string, and an empty string means no archive-wide
		/// password. The new value is also copied onto every file already in the list, so files
		/// loaded by a scan get it as well.
		/// </summary>
		public virtual void Y(string value) {
			password = value == null ? "" : value;
			for (int index = 0; index < this.lmm.Count; index++) {
				((rtj)this.lmm[index]).MM(password);
			}
		}
		public bool pS() {
			return this.enableDeleteFileEvents;
		}
		public bool pd() {
			return this.closeArchiveAfterCompress;
		}
		public void G(bool value) {
			this.closeArchiveAfterCompress = value;
		}
		public int pU() {
			return compressionMethod;
		}
		public void L(int value) {
			compressionMethod = value;
		}
		public int pZ() {
			return subAllocSize;
		}
		public void M(int value) {
			subAllocSize = value;
		}
		public int Vi() {
			return maxModelOrder;
		}
		public void q(int value) {
			maxModelOrder = value;
		}
		public string Vr() {
			return mcm;
		}
		/// <summary>
		/// Stored in mcm. Compression passes it to the writer through mm, LoadEntries fills it from
		/// the archive that was read, and Vw passes it to the writer through Vr.
		/// </summary>
		public void E(string value) {
			if (value == null) value = "";
			mcm = value;
		}
		public override rmp py() {
			return this.lmm; 
		}
		/// <summary>
		/// Adds one empty rKj to the file list. LoadEntries calls this once per archive entry and
		/// then fills the new item by its index.
		/// </summary>
		protected internal override void pF() {
			this.lmm.Add((rKj) new rKj());
		}
		/// <summary>
		/// Turns a password into bytes for the reader. An empty password gives an empty array.
		/// Otherwise the conversion takes the lon setting as a second argument when lon is not
		/// empty, and the one-argument form when it is.
		/// </summary>
		private byte[] PasswordBytes(string value) {
			    if (value.Equals("")) return new byte[0];
			    else if (this.lon.Equals("")) return rQF.lW(value);
			    else return rQF.Fq(value, this.lon);
		}   
		public void z(bool value) {
			mcn = value;
		}
		public bool VH() {
			return mcn;
		}
		public void vB(bool value) {
			mco = value;
		}
		public bool VB() {
			return mco;
		}
		/// <summary>
		/// Like the password setter, this stores the flag and also copies it onto every file in the
		/// list. J and M use the stored value, not the per-file one, whenever an archive-wide
		/// password is set.
		/// </summary>
		public void vv(bool value) {
			mcp = value;
			for (int index = 0; index < this.lmm.Count; index++) {
				((rtj)this.lmm[index]).h(value);
			}
		}
		public bool Vy() {
			return mcp;
		}
		/// <summary>
		/// Setting this value also drops any in-memory archive, so the next scan reads from the
		/// file or stream instead of old bytes.
		/// </summary>
		public override void QS(string value) {
			base.QS(value);
			memoryArchive = null;
		}
		/// <summary>
		/// Handles named settings. J(name) picks the branch, and E() tells a read from a write. A
		/// read returns the current value as a string. A write parses the input with Y (long), x
		/// (bool), D (int) or n (string) and returns "". Settings whose names begin with "Files."
		/// work on the file at index J(). Names not listed here go to the base class.
		/// </summary>
		protected async internal override Task<string> B(rQm setting) {
			if (setting.J("StartingOffset")) {
			    if (setting.E()) return this.pe().ToString();
			    this.v(setting.Y());
			    return "";
			}
			if (setting.J("markastext")) {
			    if (setting.E()) return this.VH().ToString();
			    this.z(setting.x());
			    return "";
			}
			if (setting.J("writetoprogressevent")) {
			    if (setting.E()) return this.L().ToString();
			    this.b(setting.x());
			    return "";
			}
			if (setting.J("enablestreamingencryption")) {
			    if (setting.E()) return this.VB().ToString();
			    this.vB(setting.x());
			    return "";
			}
			if (setting.J("aesgenerateuniquekeys")) {
			    if (setting.E()) return this.Vy().ToString();
			    this.vv(setting.x());
			    return "";
			}
			if (setting.J("ignoreversion")) {
			    if (setting.E()) return this.ignoreVersion.ToString();
			    this.ignoreVersion = setting.x();
			    return "";
			}
			// Reads and writes the compression level stored on one rKj file item.
			if (setting.J("Files.CompressionLevel")) {
			    if (setting.E() && setting.J() < this.lmm.Count) return ((rKj) this.lmm[setting.J()]).W().ToString();
			    ((rKj) this.lmm[setting.J()]).L(setting.D());
			    return "";
			}
			// The salt is read back as text through lb after L(8, ...) is applied, and a written
			// value goes through lr and then s(8, ...) before it is stored on the file.
			if (setting.J("Files.Salt")) {
			    if (setting.E() && setting.J() < this.lmm.Count) {
			    	byte[] org = ((rKj) this.lmm[setting.J()]).lc();
			    	return rQF.lb(rQF.L(8, org));
			    }
			    byte[] setVal = rQF.s(8, rQF.lr(setting.n()));
			    ((rKj) this.lmm[setting.J()]).MS(setVal);
			    return "";
			}
			if (setting.J("UseFileModifiedByte")) {
			    if (setting.E()) return this.useFileModifiedByte.ToString();
			    this.useFileModifiedByte = setting.x();
			    return "";
			}
			if (setting.J("InheritPermissions")) {
			 	if (setting.E()) return this.inheritPermissions.ToString();
			 	this.inheritPermissions = setting.x();
			 	return "";
			}
			if (setting.J("CompressionMethod")) {
			    if (setting.E()) return this.pU().ToString();
			    this.L(setting.D());
			    return "";
			}
			if (setting.J("SubAllocSize")) {
			    if (setting.E()) return this.pZ().ToString();
			    this.M(setting.D());
			    return "";
			}
			if (setting.J("MaximumModelOrder")) {
			    if (setting.E()) return this.Vi().ToString();
			    this.q(setting.D());
			    return "";
			}
			if (setting.J("BlockSize")) {
			    if (setting.E()) return this.blockSize.ToString();
			    this.blockSize = setting.D();
			    return "";
			}
			if (setting.J("CloseArchiveAfterCompress")) {
			    if (setting.E()) return this.pd().ToString();
			    this.G(setting.x());
			    return "";
			}
			// Read-only. It returns the hash that J or M stored on the file after copying its
			// data. Writing this setting does nothing.
			if (setting.J("Files.FileHash")) {
			    if (setting.E() && setting.J() < this.lmm.Count) return ((rKj)this.lmm[setting.J()]).lI();
			    return "";
			}
			if (setting.J("forceZip64Format")) {
			    if (setting.E()) return this.forceZip64.ToString();
			    this.forceZip64 = setting.x();
			    return "";
			}
			if (setting.J("usePlatformCompressionApi")) {
			    if (setting.E()) return this.usePlatformCompressionApi.ToString();
			    this.usePlatformCompressionApi = setting.x();
			    return "";
			}
			if (setting.J("EnableDeleteFileEvents")) {
				if (setting.E()) return this.enableDeleteFileEvents.ToString();
				this.enableDeleteFileEvents = setting.x();
				return "";
			}
			// Read-only. Reading it runs vj for the entry at index J(); vj checks only that one
			// entry when the index is 0 or more.
			if (setting.J("VerifyPassword")) {
			    if (setting.E()) {
			      int index = setting.J();
			      bool verified = await vj(index);
			      return verified.ToString();
			    }
			    return "";
			}
			if (setting.J("UseIBM437AsDefaultEncoding")) {
			    if (setting.E()) return this.useIbm437Default.ToString();
			    this.useIbm437Default = setting.x();
			    return "";
			}
			// No name matched, so the base class handles the setting.
			string result = await base.B(setting);
			return result;
		}
		internal bool mcn = false;
		internal bool mco = false;
		internal bool mcp = false;
		bool ignoreVersion = false;
		bool useFileModifiedByte = false;
		bool inheritPermissions = false;
		string password = "";
		int encryptionAlgorithm = 0;
		long startingOffset = 0L;
		protected internal string mcm = "";
		int compressionMethod = 0;
		/// <summary>
		/// The next three values are passed to the compressor that Vt builds: subAllocSize and
		/// maxModelOrder go to rpr (method 1), and blockSize goes to rKd (method 2).
		/// </summary>
		int subAllocSize = 64;
		int maxModelOrder = 16;
		int blockSize = 9;
		/// <summary>
		/// When true, pt and pK finish and close the writer at the end of each call. When false,
		/// the writer stays open in mcy and compressState is set to stateOpen, so the next call
		/// adds files to the same archive.
		/// </summary>
		bool closeArchiveAfterCompress = true;
		int compressState = ZipArchiver.stateIdle;
		static int stateIdle = 0;
		static int stateOpen = 1;
		bool forceZip64 = false;
		bool useIbm437Default = true;
		bool scanned = false;
		bool enableDeleteFileEvents = false;
		bool usePlatformCompressionApi = false;
		/// <summary>
		/// Bytes of an archive held in memory. When this array is non-empty, scans read from it,
		/// and Vw, vY and vw refuse to run.
		/// </summary>
		byte[] memoryArchive = null;
		/// <summary>
		/// Writer shared across pt or pK calls while compressState is stateOpen. It is null when no
		/// compression is in progress.
		/// </summary>
		internal rQi mcy = null;
		/// <summary>
		/// The owner is kept in lov only when it is an rpd; password prompts and the other owner
		/// calls go through lov.
		/// </summary>
		public ZipArchiver(object owner, object context) : base(context) {
			if (owner is rpd) {
				this.lov = (rpd) owner;
			}
		}
		/// <summary>
		/// Runs the data through an AX checksum before the data is written. With no stream, it
		/// opens the named file, reads it in rtg.lou-byte chunks until o returns -1, and closes it.
		/// With a stream, it adds up the bytes read and moves the stream back by that total, so the
		/// copy that follows starts from the beginning again. A stream whose tA() is false then
		/// raises error 106.
		/// </summary>
		private long ComputeChecksum(string fileName, rmU input) {
		  if (input == null) {
		    rgH file = new rgH(fileName);
		    byte[] buffer = new byte[rtg.lou];
		    int count = 0;
		    AX checksum = new AX();
		    while (!((count = file.o(buffer, 0, rtg.lou)) == - 1)) checksum.rK(buffer, 0, count);
		    file.wy();
		    return checksum.Ki();
		  }
		  else {
		    long total = 0L;
		    byte[] buffer = new byte[rtg.lou];
		    int count = 0;
		    AX checksum = new AX();
		    while (!((count = input.o(buffer, 0, rtg.lou)) == - 1)) {
		      total +=  count;
		      checksum.rK(buffer, 0, count);
		    }
		    // Moves the stream back by the total read; for example, after reading 5000 bytes the
		    // call is Ki(-5000).
		    input.Ki(-total);
		    if (!input.tA()) {
		      throw new rQX(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
		    }
		    return checksum.Ki();
		  }
		}
		/// <summary>
		/// Async twin of ComputeChecksum. It reads with J instead of o and follows the same rules
		/// for rewinding and for error 106.
		/// </summary>
		private async Task<long> ComputeChecksumAsync(string fileName, rmU input) {
		  if (input == null) {
		    rgH file = new rgH(fileName);
		    byte[] buffer = new byte[rtg.lou];
		    int count = 0;
		    AX checksum = new AX();
		    while (!((count = await file.J(buffer, 0, rtg.lou)) == - 1)) checksum.rK(buffer, 0, count);
		    file.wy();
		    return checksum.Ki();
		  }
		  else {
		    long total = 0L;
		    byte[] buffer = new byte[rtg.lou];
		    int count = 0;
		    AX checksum = new AX();
		    while (!((count = await input.J(buffer, 0, rtg.lou)) == - 1)) {
		      total +=  count;
		      checksum.rK(buffer, 0, count);
		    }
		    input.Ki(-total);
		    if (!input.tA()) {
		      throw new rQX(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
		    }
		    return checksum.Ki();
		  }
		}
		/// <summary>
		/// Writes one entry with the given writer and returns the entry, or null if the run was
		/// aborted. It sets the header fields first, writes the header with mp, then copies the
		/// data in rtg.lou-byte chunks and updates the running count F. It also feeds an optional
		/// hash and ends the entry with Vy. A folder gets a header with zero sizes and no data.
		/// </summary>
		public rVe J(string entryName, string fileName, int attributes, string extra, rmU input, long modified, rQi writer, int encryption, string entryPassword, bool uniqueKeys, int level, bool fromFile, byte[] salt) {
			// Progress is reported for each chunk only when the writer is an rQB or an rVZ.
			bool reportProgress = writer is rQB || writer is rVZ;
			rVe entry = new rVe(entryName);
			// The time passed in is used for streamed or non-file input. A file read from disk
			// uses its own time from rmt.h().
			if (input != null || !fromFile) {
				entry.Wf(modified);
			}
			else {
				entry.Wf(new rmt(fileName).h());
			}
			entry.WS(attributes);
			entry.Wv(extra);
			entry.Wa(this.VH());
			// An entry is a folder when Fk says so or attribute bit 16 is set. It is written with
			// method code 0 and both sizes 0, and no data is read.
			if (Fk(fileName) || (attributes & 16) == 16) {
				entry.q(0);
				entry.Wj(10);
				entry.u(0L);
				entry.E(0L);
				writer.mp(entry);
			}
			else {
				// A negative level means the default level loy.
				if (level < 0) {
					level = loy;
				}
				entry.a(level);
				// Level 0 stores the data with method code 0 whatever compressionMethod is.
				// Otherwise compressionMethod 0, 1 and 2 give codes 8, 98 and 12, and only method
				// 0 passes the level on to the writer.
				if (level == 0) {
					entry.q(0);
					entry.Wj(10);
				}
				else {      
					switch (compressionMethod) {
						case 0: 
							entry.q(8);
							writer.mQ(level);
							break;
						case 1: 
							entry.q(98);
							break;
						case 2: 
							entry.q(12);
							break;
					}
				}
				// Encryption applies when either password is set. The archive-wide password takes
				// priority: when it is set, the password, the unique-keys flag (mcp) and the
				// algorithm (encryptionAlgorithm) all come from this archiver. When it is empty,
				// all three come from the file's own arguments.
				if (!password.Equals("") || !entryPassword.Equals("")) {
					entry.Wq(this.lon);
					entry.WN(password.Equals("") ? entryPassword : password);
					entry.M(true);
					entry.WW(password.Equals("") ? uniqueKeys : mcp);
					entry.WP(salt);
					encryption = password.Equals("") ? encryption : encryptionAlgorithm;
			        if (encryption == 0) {
			            // For algorithm 0, the entry needs a checksum of all the data before any
			            // data is written. That checksum is computed in advance from the file or
			            // stream, or is 0 when there is neither. With useFileModifiedByte on,
			            // f(true) is set on the entry and no checksum is computed in advance.
			            if (!this.useFileModifiedByte) {
			                entry.L(input != null || fromFile ? ComputeChecksum(fileName, input) : 0L);
			            } else {
			                entry.f(true);
			            }
			        }
			        else {
			            entry.T(encryption);
			        }
				}
				if (input != null) {
					// Sets W(true) on the entry when the input is larger than 4200000000 bytes,
					// the same flag forceZip64 always sets.
					if (input.d.Length > 4200000000L) {
						entry.W(true);
					}
				}
				else {
					if (new rmt(fileName).D() > 4200000000L) {
						entry.W(true);
					}
				}
				if (forceZip64) {
					entry.W(true);
				}
				writer.mp(entry);
				// The header is already written. Only now is a disk file opened as the data
				// source, so folders and headers never hold it open.
				if (input == null & fromFile) {
					input = new rgH(fileName);
				}
				if (input != null) {
					System.Security.Cryptography.HashAlgorithm hash = null;
					// A hash is computed only when this.E() names an algorithm. A name that ty.L
					// cannot resolve becomes error 300.
					if (!rQF.Hb(this.E())) {
						try {
							hash = ty.L(this.E());
						}
						catch (System.Security.Cryptography.CryptographicException) {
							throw new rQX(300, "Not supported hash algorithm:" + this.E());
						}    
					}
					byte[] buffer = new byte[rtg.lou];
					int count =  0;
					try {
						byte[] hashOutput = new byte[rtg.lou];
						// The loop stops at end of input (-1) or as soon as loo (abort) is set,
						// which can happen between chunks.
						while ((count = input.o(buffer, 0, rtg.lou)) != - 1 && !loo) {
							this.F = this.F + count;
							if (reportProgress) {
								E(null, 0, lpa, this.F); 
							}
							if (count > 0 && hash != null) {
								try {
									hash.TransformBlock(buffer, 0, count, hashOutput, 0);
								}
								catch (System.Security.Cryptography.CryptographicException ex) {
									throw new rQX(301, "Error computing hash:" + rQX.mo(ex));
								}
							}
							writer.S(buffer, 0, count);
				        	((ab) this).T(0);
						}
						// TransformFinalBlock with zero bytes closes the hash, and the result is
						// stored on the entry so the Files.FileHash setting can return it.
						if (hash != null) {
							try {
								hash.TransformFinalBlock(rm.V, 0, 0);
							}
							catch (System.Security.Cryptography.CryptographicException ex) {
								throw new rQX(301, "Error computing hash:" + rQX.mo(ex));
							}
							entry.v(hash.Hash);
						}
					}
					finally {       
						// The input is closed even when hashing or writing throws. This includes a
						// caller's stream passed in the file item.
						input.wy();
					}
				}
				// On abort the entry is not ended with Vy and null is returned; pi and pr check
				// loo and then skip their update step.
				if (loo) {
					return null;
				}        
				writer.Vy();
			}
			return entry;
		}
		/// <summary>
		/// Async twin of J. It writes the header with mV and the data with yS, reads with J, and
		/// ends the entry with Vw. Its checks and outcomes are the same.
		/// </summary>
		public async Task<rVe> M(string entryName, string fileName, int attributes, string extra, rmU input, long modified, rQi writer, int encryption, string entryPassword, bool uniqueKeys, int level, bool fromFile, byte[] salt) {
			bool reportProgress = writer is rQB || writer is rVZ;
			rVe entry = new rVe(entryName);
			if (input != null || !fromFile) {
				entry.Wf(modified);
			}
			else {
				entry.Wf(new rmt(fileName).h());
			}
			entry.WS(attributes);
			entry.Wv(extra);
			entry.Wa(this.VH());
			if (Fk(fileName) || (attributes & 16) == 16) {
				entry.q(0);
				entry.Wj(10);
				entry.u(0L);
				entry.E(0L);
				await writer.mV(entry);
			}
			else {
				if (level < 0) {
					level = loy;
				}
				entry.a(level);
				if (level == 0) {
					entry.q(0);
					entry.Wj(10);
				}
				else {      
					switch (compressionMethod) {
						case 0: 
							entry.q(8);
							writer.mQ(level);
							break;
						case 1: 
							entry.q(98);
							break;
						case 2: 
							entry.q(12);
							break;
					}
				}
				if (!password.Equals("") || !entryPassword.Equals("")) {
					entry.Wq(this.lon);
					entry.WN(password.Equals("") ? entryPassword : password);
					entry.M(true);
					entry.WW(password.Equals("") ? uniqueKeys : mcp);
					entry.WP(salt);
					encryption = password.Equals("") ? encryption : encryptionAlgorithm;
			        if (encryption == 0) {
			            if (!this.useFileModifiedByte) {
			                entry.L(input != null || fromFile ? await this.ComputeChecksumAsync(fileName, input) : 0L);
			            } else {
			                entry.f(true);
			            }
			        }
			        else {
			            entry.T(encryption);
			        }
				}
				if (input != null) {
					if (input.d.Length > 4200000000L) {
						entry.W(true);
					}
				}
				else {
					if (new rmt(fileName).D() > 4200000000L) {
						entry.W(true);
					}
				}
				if (forceZip64) {
					entry.W(true);
				}
				await writer.mV(entry);
				if (input == null & fromFile) {
					input = new rgH(fileName);
				}
				if (input != null) {
					System.Security.Cryptography.HashAlgorithm hash = null;
					if (!rQF.Hb(this.E())) {
						try {
							hash = ty.L(this.E());
						}
						catch (System.Security.Cryptography.CryptographicException) {
							throw new rQX(300, "Not supported hash algorithm:" + this.E());
						}    
					}
					byte[] buffer = new byte[rtg.lou];
					int count =  0;
					try {
						byte[] hashOutput = new byte[rtg.lou];
						while ((count = await input.J(buffer, 0, rtg.lou)) != - 1 && !loo) {
							this.F = this.F + count;
							if (reportProgress) {
								E(null, 0, lpa, this.F); 
							}
							if (count > 0 && hash != null) {
								try {
									hash.TransformBlock(buffer, 0, count, hashOutput, 0);
								}
								catch (System.Security.Cryptography.CryptographicException ex) {
									throw new rQX(301, "Error computing hash:" + rQX.mo(ex));
								}
							}
							await writer.yS(buffer, 0, count);
				        	await ((ab) this).i(0);
						}
						if (hash != null) {
							try {
								hash.TransformFinalBlock(rm.V, 0, 0);
							}
							catch (System.Security.Cryptography.CryptographicException ex) {
								throw new rQX(301, "Error computing hash:" + rQX.mo(ex));
							}
							entry.v(hash.Hash);
						}
					}
					finally {       
						input.wy();
					}
				}
				if (loo) {
					return null;
				}        
				await writer.Vw();
			}
			return entry;
		}
		protected internal virtual void pi(int index, rQi writer) {
			// A one-item array carries the default skip decision into the L handler and its
			// possibly changed value back out.
			bool[] skip = new bool [] {this.pH(((rtj)this.lmm[index]).ll(), index)};
			this.L(index, skip);
			if (skip[0]) {
				return;
			}
			if (((rtj)this.lmm[index]).lU() == null && this.Fk(((rtj)this.lmm[index]).ll())) {
				int type = this.v(new rmt(((rtj)this.lmm[index]).ll()), true);
				((rtj)this.lmm[index]).I(type);
			}
			int attributes =  ((rtj)this.lmm[index]).n();
			string entryPassword =  ((rtj)this.lmm[index]).la();
			if (entryPassword == null) entryPassword = "";
			string [] passwordHolder = new string[] {entryPassword};
			this.I(index, passwordHolder);
			if (!entryPassword.Equals(passwordHolder[0])) {
				entryPassword = passwordHolder[0];
			}
			// The stored time goes through rmB.a before it reaches J, which sets it on the entry.
			rVe entry = this.J(((rtj)this.lmm[index]).s(), ((rtj)this.lmm[index]).ll(), attributes, ((rtj)this.lmm[index]).f(), ((rtj)this.lmm[index]).lU(), rmB.a(((rtj)this.lmm.k(index)).P()), writer, ((rtj)this.lmm[index]).lj(), entryPassword, ((rtj)this.lmm[index]).I(), ((rtj)this.lmm[index]).W(), ((rtj)this.lmm[index]).a(), ((rtj)this.lmm[index]).lc());
			if (!loo) {
				((rtj)this.lmm[index]).W(entry.C());
				((rtj)this.lmm[index]).Y(entry.x());
				((rtj)this.lmm[index]).f(entry.v());
				((rtj)this.lmm[index]).E(true);
				((rtj)this.lmm[index]).Mh(entry.P());
				this.x(index);
			}
		}
		/// <summary>
		/// Async twin of pi. It calls M in place of J and follows the same rules for skipping,
		/// passwords and updates.
		/// </summary>
		protected internal async virtual Task pr(int index, rQi writer) {
			bool[] skip = new bool [] {this.pH(((rtj)this.lmm[index]).ll(), index)};
			this.L(index, skip);
			if (skip[0]) {
				return;
			}
			if (((rtj)this.lmm[index]).lU() == null && this.Fk(((rtj)this.lmm[index]).ll())) {
				int type = this.v(new rmt(((rtj)this.lmm[index]).ll()), true);
				((rtj)this.lmm[index]).I(type);
			}
			int attributes =  ((rtj)this.lmm[index]).n();
			string entryPassword =  ((rtj)this.lmm[index]).la();
			if (entryPassword == null) entryPassword = "";
			string [] passwordHolder = new string[] {entryPassword};
			this.I(index, passwordHolder);
			if (!entryPassword.Equals(passwordHolder[0])) {
				entryPassword = passwordHolder[0];
			}
			rVe entry = await this.M(((rtj)this.lmm[index]).s(), ((rtj)this.lmm[index]).ll(), attributes, ((rtj)this.lmm[index]).f(), ((rtj)this.lmm[index]).lU(), rmB.a(((rtj)this.lmm.k(index)).P()), writer, ((rtj)this.lmm[index]).lj(), entryPassword, ((rtj)this.lmm[index]).I(), ((rtj)this.lmm[index]).W(), ((rtj)this.lmm[index]).a(), ((rtj)this.lmm[index]).lc());
			if (!loo) {
				((rtj)this.lmm[index]).W(entry.C());
				((rtj)this.lmm[index]).Y(entry.x());
				((rtj)this.lmm[index]).f(entry.v());
				((rtj)this.lmm[index]).E(true);
				((rtj)this.lmm[index]).Mh(entry.P());
				this.x(index);
			}
		}
		/// <summary>
		/// Matches exact, case-sensitive entry names from s(). Vw uses it to find files that are
		/// already in the archive.
		/// </summary>
		public bool vI(string name) {
			for (int index = 0; index < this.lmm.Count; index++) if (((rtj)this.lmm[index]).s().Equals(name)) return true;
			return false;
		}
		/// <summary>
		/// Appends files to an existing archive.
		/// </summary>
		public async Task Vw() {
		  // The checks below reject busy, in-memory or streamed archives and a missing archive
		  // file before any work starts.
		  if (J()) this.Y(125, "Component is busy.");
		  if (this.memoryArchive != null && this.memoryArchive.Length != 0) {
		    this.Y(121, "Append not supported for in-memory archives.");
		  }
		  else if (base.r != null) {
		    this.Y(121, "Append not supported for streamed archives.");
		  }
		  else if (this.lpa.Length == 0) {
		    this.Y(121, "Append not supported for in-memory archives.");
		  }
		  else if (!new rmt(lpa).G()) {
		    this.Y(119, "A valid archive filename must be specified.");
		  }
		  bool closed =  false;
		  try {
		    // A second archiver, sharing the same owner, loads the existing entries so that names
		    // can be compared without touching this instance's own list of files to add.
		    ZipArchiver appender = new ZipArchiver(this.lov, new object());
		    appender.I(this.pA());
		    appender.T(this.Y());
		    appender.QS(this.W());
		    if (this.J()) {
		      this.Y(125, "Component is busy.");
		    }
		    // The reader in i is replaced by an rVZ over the same file with the current
		    // compressor, because rVZ can also write the new entries.
		    if (this.lom == 1 && !this.i.VN()) {
		      this.i = new rVZ(this.lpa, this.Vt(), this.lon, this.lov);
		      appender.LoadEntries(this.i);
		    }
		  else {
		      this.lom = 1;
		      this.i = new rVZ(this.lpa, this.Vt(), this.lon, this.lov);
		      appender.LoadEntries(this.i);
		  }
		    // selected marks the files to write, one per item in lmm. replaced marks existing
		    // archive entries that an overwrite must remove, one per entry in i.mlj. V collects
		    // the bytes to add.
		    bool[] selected = new bool [this.lmm.Count];
		    bool[] replaced = new bool[this.i.mlj];
		    bool removeReplaced = false; int count = 0;
		    this.V = 0;
		    this.F = 0;
		    for (int index = 0 ; index < this.lmm.Count; index++) {
		      selected[index] = false;
		      if (!base.L(index)) {
		        rtj file = (rtj)this.lmm[index];
		        // A file with no disk path and no stream gets M(false), a folder attribute (bit
		        // 16) when its name ends in '/' or '\', and the current time when it has none. Any
		        // other file gets M(true).
		        if (file.k() == false && rQF.Hb(file.ll()) && file.lU() == null) {
		          file.M(false);
		          if (file.s().EndsWith("/", StringComparison.Ordinal) || file.s().EndsWith("\\", StringComparison.Ordinal)) {
		            file.I((file.n() | 16));
		          }
		          if (file.P() == 0L) {
		            long now = rmH.v();
		            now = rmB.k(now);
		            file.x(now);
		          }
		        } else {
		          file.M(true);
		        }
		        bool include = !file.a();
		        // Only files that pH does not skip are checked for name clashes. A name that is
		        // not in the archive yet is always included.
		        if (!file.k() && !this.pH(file.ll(), index)) {
		          if (!appender.vI(file.s())) {
		            include = true;
		          }
			      else {
			        string originalName =  file.s();
			        string [] newName =  new string [] {originalName};
			        bool [] overwrite =  new bool [] {((rtg)this).K};
			        // On a name clash, the G event may change the name or set overwrite, which
			        // starts from the K default. A rename wins over an overwrite.
			        this.G(newName, overwrite);
			        bool renamed =  !originalName.Equals(newName[0]);
			        bool overwritten =  overwrite[0];
			        if (overwritten || renamed) {
			          if (renamed) {
				        include = true;
				        file.D(newName[0]);
			          } else if (overwritten) {
			            include = true;
				          // Marks only the first existing entry with the same name for removal.
				          for (int existing = 0; existing < this.i.mlj; existing += 1) {
				            if (originalName.Equals(this.i.x(existing).n())) {
				              replaced[existing] = true;
				              break;
				            }
				          }
			            removeReplaced = true;
			          }
			        }
			      }
				    // With neither a rename nor an overwrite, the clash is reported as error 133
				    // through R and the file is not added.
				    if (!include) {
				      this.R("File already exists in the archive.", 133, index, file.s());
				    }
		        }
		        if (include) {
		          selected[index] = true;
		          if (file.lU() != null) this.V = this.V + file.lU().d.Length;
		          else this.V = this.V + file.lH();
		          count = count + 1;
		        }
		      }
		    }
		    // Replaced entries are deleted first. The archive is then closed and reopened, so the
		    // new entries are added to the file as it is after the deletion.
		    if (removeReplaced) {
			  this.lom = 2;
		      await this.i.n(replaced, appender);
		      // re-create the archiver on the updated archive
		      this.Vp();
		      this.i = new rVZ(this.lpa, this.Vt(), this.lon, this.lov);
		      this.lom = 1;
		    }
		    if (count > 0) {
		      ((rVZ)this.i).mm(this.Vr());
		      // Sets mt(true) on the writer when the current archive size plus the new bytes would
		      // exceed 4200000000, or when the entry count would exceed 65534.
		      if (new rmt(this.lpa).D() + this.V > 4200000000L) {
		        ((rVZ)this.i).mt(true);
		      }
		      if ((this.i.mlj + this.lmm.Count) > 65534) {
		        ((rVZ)this.i).mt(true);
		      }
		      this.lom = 2;
		      for (int index = 0; index < this.lmm.Count; index += 1) {
		        if (selected[index]) {
		          bool[] skip = new bool [1];
		          L(index, skip);
		          if (!skip[0]) {
		            rtj file = (rtj)this.lmm[index];
		            int attributes =  file.n();
		            await this.M(file.s(), file.ll(), attributes,"",file.lU(), rmB.a(file.P()), (rQi)(rVZ)this.i, file.lj(), file.la(), file.I(), file.W(), file.a(), file.lc());
		            if (!this.loo) {
		              file.E(true);
		              this.x(index);
		            }
		          }
		        }
		      }
		      // VK finishes the appended archive; after an abort J() is called instead.
		      if (!this.loo) {
		        await ((rVZ)this.i).VK();
		      }
		      else {
		        await ((rVZ)this.i).J();
		      }
		    }
		    // Closes the writer and, unless the run was aborted, rescans so the file list shows
		    // the updated archive; loo is cleared for the next call.
		    this.Vp();
		    closed = true;
		    this.lom = 0;
		    if (!this.loo) {
		      await this.pp();
		    }
		    this.loo = false;
		  }
		  catch (System.IO.IOException e) { // catching file exceptions
		    this.Y(e);
		  }
		  finally { // ensure archiver is always closed
		    // The lom state of 1 set by the rescan is kept; any other value goes back to 0. The
		    // writer is closed here only if the normal path did not close it.
		    if (this.lom != 1) this.lom = 0;
		    if (!closed) {
		      try {
		        this.Vp();
		      }
		      catch (System.IO.IOException e) {
		        this.Y(e);
		      }
		    }
		  }
		}
		/// <summary>
		/// Deletes an archive entry.
		/// </summary>
		public async Task vY(string pattern) {
		  if (this.J()) {
		    this.Y(125, "Component is busy.");
		  }
		  if (this.memoryArchive != null && this.memoryArchive.Length != 0) {
		    this.Y(122, "Delete not supported for in-memory archives.");
		  }
		  try {
		    // A fresh scan makes sure the file list and the reader's entry indexes match before
		    // entries are selected by position.
		    await this.pp();
		    await this.i.Vc();
		    this.lom = 2;
		    bool[] selected = new bool [this.lmm.Count];
		    // An entry is deleted when its name matches the pattern and does not match the
		    // exclusion pattern lmn.
		    for (int index = 0; index < this.lmm.Count; index++)
		      selected[index] = this.yo(((rtj)this.lmm[index]).s(), pattern, false) && !this.yo(((rtj)this.lmm[index]).s(), this.lmn, false);
		    // Removes the selected entries and then rescans, unless the run was aborted.
		    await this.i.n(selected, this);
		    this.lom = 1;
		    if (!this.loo) {
		      await this.pp();
		    }
		    this.loo = false;
		  }
		  catch (System.IO.IOException e) { // catching file exceptions
		    this.Y(e);
		  }
		  finally {
		    if (this.lom != 1) this.lom = 0;
		  }
		}
		/// <summary>
		/// Deletes an archive entry.
		/// </summary>
		public async Task vw(string pattern) {
			if (this.J()) {
				this.Y(125, "Component is busy.");
			}
			if (this.memoryArchive != null && this.memoryArchive.Length != 0) {
				this.Y(122, "Delete not supported for in-memory archives.");
			}
			// Needs an earlier scan. The file items are copied into a separate collection, and an
			// item whose Clone throws is added as it is, so wr gets the file data as it was before
			// the rescan below replaced lmm.
			if (!this.scanned) {
				this.Y(116, "Please scan the archive first before updating.");
			}
			try {
				rmp files = new rmp();
				// create a temp collection
				for (int index = 0; index < this.lmm.Count; index++) {
					try {
						files.Add(((rtj)this.lmm[index]).Clone());
					}
					catch (Exception) {
						files.Add((rtj)this.lmm[index]);
					}
				}
				await this.pp();
				await this.i.Vc();
				this.lom = 2;
				bool[] selected = new bool [this.lmm.Count];
				for (int index = 0; index < this.lmm.Count; index++) selected[index] = this.yo(((rtj)this.lmm[index]).s(), pattern, false) && !this.yo(((rtj)this.lmm[index]).s(), this.lmn, false);
				// Unlike vY, this passes the saved copies of the file items along with the
				// selection.
				await this.i.wr(selected,files,this);
				this.lom = 1;
				if (!this.loo) {
					await this.pp();
				}
				this.loo = false;
			}
			catch (System.IO.IOException e) { // catching file exceptions
				this.Y(e);
			}
			finally {
				if (this.lom != 1) this.lom = 0;
			}
		}
		/// <summary>
		/// Builds the compressor for compressionMethod: 0 gives rVi, 1 gives rpr built from
		/// maxModelOrder and subAllocSize, and 2 gives rKd built from blockSize. Any other value
		/// falls back to rVi.
		/// </summary>
		public rKS Vt() {
			rKS compressor;
			switch (compressionMethod) {
				case 0:
					compressor = new rVi();
					break;
				case 1:
					compressor = new rpr(this.Vi(), this.pZ());
					break;
				case 2:
					compressor = new rKd(blockSize);
					break;
				default:
					compressor = new rVi();
					break;
			}
			return compressor;
		}
		/// <summary>
		/// Compresses the selected files (base.c) into a new archive, asynchronously. While idle it
		/// creates and sets up the writer. In the open state it reuses mcy and calls q(). When
		/// closeArchiveAfterCompress is set it finishes and closes the writer. On abort it deletes
		/// the output file and resets all settings.
		/// </summary>
		public override async Task pt() {
			try {
				if (compressState == stateIdle) {
					if (!this.pw()) return;
					lom = 2;
					rmt file = lpa.Equals("") ? null : new rmt(lpa);
					rKS compressor = this.Vt();
					// Writer choice: with an output stream (base.i) or with loz set, an rQw is
					// used, and it gets this archiver as its rpp only when loz is set. When
					// neither holds, an rQB opens the named file for reading and writing.
					if (loz && base.i != null) {
						mcy = new rQw(base.i, compressor, lon, this);
					}
					else if (base.i != null) {
						mcy = new rQw(base.i, compressor, lon, (rpp)null);
					}
					else if (loz && file == null) {
						mcy = new rQw((rmU)null, compressor, lon, this);
					}
					else if (loz) {
						mcy = new rQw(new rgB(file), compressor, lon, this);
					}
					else {
						mcy = new rQB(new rmr(file, "rw"), compressor, lon);
					}
					mcy.mg(this.pe());
					mcy.mK(true);
					mcy.mm(mcm);
					// Sets mt(true) on the writer when the total size V is over 4200000000, when
					// forceZip64 is set, or when there are 65534 or more files.
					if (this.V > 4200000000L || forceZip64) mcy.mt(true);
					if (!(lmm.Count < 65534)) mcy.mt(true);
					// A password together with streamed output raises error 106 unless streaming
					// encryption (mco) is enabled.
					if (!password.Equals("") && (loz || base.i != null)) {
						if (!mco) {
							Y(106, "Streaming not supported while encrypting zip files.");
						}
					}
					if (!this.pd()) {
						compressState = stateOpen;
					}
				}
				else {
					// In the open state, the writer from the previous call is reused as it is.
					this.q();
				}
				for (int index = 0; index < lmm.Count; index++) {
					if (base.c[index] && !loo) await this.pr(index, mcy);
				}
				if (this.pd()) {
					if (!loo) await mcy.VK();
					// A writer over a caller's stream is closed only when base.A is set. A
					// file-backed writer is always closed.
					if (base.i == null || base.A) mcy.wy();
					mcy = null;
					compressState = stateIdle;
				}
			}
			catch (Exception ex) {
				// On failure the state goes back to idle and the writer is closed as far as that
				// is possible. IOExceptions go to Y, rQX errors are rethrown, and any other
				// exception is wrapped as error 700 with its type name.
				compressState = stateIdle;
				try {
					if ((base.i == null || base.A) && mcy != null) mcy.wy();
				}
				catch (Exception) {
				}
				lom = 0;
				if (ex is IOException) {
					Y(ex);
				}
				else {
					if (ex is rQX) {
						throw;
					}
					string typeName = ex.GetType().Name;
					throw new rQX(700, "Unknown exception type (" + typeName + "): " + rQX.mo(ex));
				}
			}
			lom = 0;
			// After an abort, the partly written archive file is deleted, ignoring any failure,
			// and every setting is reset through pl.
			if (loo) {
				try {
					new rmt(lpa).L();
				}
				catch (Exception) {
				}
				await this.pl();
			}
		}
		/// <summary>
		/// Synchronous twin of pt. It writes files with pi, finishes with Vt instead of VK, and
		/// resets with pX.
		/// </summary>
		public override void pK() {
			try {
				if (compressState == stateIdle) {
					if (!this.pw()) return;
					lom = 2;
					rmt file = lpa.Equals("") ? null : new rmt(lpa);
					rKS compressor = this.Vt();
					if (loz && base.i != null) {
						mcy = new rQw(base.i, compressor, lon, this);
					}
					else if (base.i != null) {
						mcy = new rQw(base.i, compressor, lon, (rpp)null);
					}
					else if (loz && file == null) {
						mcy = new rQw((rmU)null, compressor, lon, this);
					}
					else if (loz) {
						mcy = new rQw(new rgB(file), compressor, lon, this);
					}
					else {
						mcy = new rQB(new rmr(file, "rw"), compressor, lon);
					}
					mcy.mg(this.pe());
					mcy.mK(true);
					mcy.mm(mcm);
					if (this.V > 4200000000L || forceZip64) mcy.mt(true);
					if (!(lmm.Count < 65534)) mcy.mt(true);
					if (!password.Equals("") && (loz || base.i != null)) {
						if (!mco) {
							Y(106, "Streaming not supported while encrypting zip files.");
						}
					}
					if (!this.pd()) {
						compressState = stateOpen;
					}
				}
				else {
					this.q();
				}
				for (int index = 0; index < lmm.Count; index++) {
					if (base.c[index] && !loo) this.pi(index, mcy);
				}
				if (this.pd()) {
					if (!loo) mcy.Vt();
					if (base.i == null || base.A) mcy.wy();
					mcy = null;
					compressState = stateIdle;
				}
			}
			catch (Exception ex) {
				compressState = stateIdle;
				try {
					if ((base.i == null || base.A) && mcy != null) mcy.wy();
				}
				catch (Exception) {
				}
				lom = 0;
				if (ex is IOException) {
					Y(ex);
				}
				else {
					if (ex is rQX) {
						throw;
					}
					string typeName = ex.GetType().Name;
					throw new rQX(700, "Unknown exception type (" + typeName + "): " + rQX.mo(ex));
				}
			}
			lom = 0;
			if (loo) {
				try {
					new rmt(lpa).L();
				}
				catch (Exception) {
				}
				this.pX();
			}
		}
		/// <summary>
		/// Picks the text encoding for entry names: lon when Hb(lon) is false, otherwise "IBM437"
		/// when useIbm437Default is set (the default), otherwise lon.
		/// </summary>
		private string GetEncodingName() {
			if (!rQF.Hb(lon)) {
				return lon;
			}
			else if (this.useIbm437Default) {
				return "IBM437";
			}
			else return lon;
		}
		/// <summary>
		/// Replaces the file list with one rKj per archive entry. Each item gets the entry's time,
		/// names, sizes, attributes, the current archive password, the O() flag, the level and,
		/// when wn() holds, the wG() value (otherwise 0). In the two name fields, U+00A0 is
		/// replaced with U+00E1. The archive's T value then goes into mcm, and scanned is set,
		/// which vw requires.
		/// </summary>
		private void LoadEntries(rVA archive) {
			lmm.Clear();
			for (int index = 0; index < archive.mlj; index++) {
				rVe entry = archive.x(index);
				this.pF();
				((rtj)lmm.k(index)).x(rmB.k(entry.nG()));
				((rtj)lmm[index]).D(O(entry.n()).Replace('\u00A0', '\u00E1'));
				((rtj)lmm[index]).q(((rtg)this).M(entry.n()).Replace('\u00A0', '\u00E1'));
				((rtj)lmm[index]).Y(entry.x());
				((rtj)lmm[index]).f(entry.v());
				((rtj)lmm[index]).I(entry.wO());
				((rtj)lmm[index]).n(entry.wf());
				((rtj)lmm[index]).MM(password);
				((rtj)lmm[index]).MA(entry.O());
				((rtj)lmm[index]).W(entry.C());
				((rtj)lmm[index]).T(entry.wn() ? entry.wG() : 0);
				((rtj)lmm[index]).E(true);
			}
			mcm = archive.T;
			this.scanned = true;
		}
		/// <summary>
		/// Scans the archive and loads its entries into the Files collection.
		/// </summary>
		public override async Task pp() {
		  // Scans the archive asynchronously. Any earlier reader is closed first. The source is
		  // the stream base.r when set, else the named file (error 119 if lpa is empty), else
		  // memoryArchive. After Vl reads the entries they are loaded into lmm, and VX is called
		  // on the reader.
		  if (J()) this.Y(125, "Component is busy.");
		  this.lom = 1;
		  try {
			if (this.i != null) this.Vp();
			if (base.r != null) {
			  this.i = new rVA(base.r, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			else if (memoryArchive == null || memoryArchive.Length == 0) {
			  if (lpa.Equals("")) this.Y(119, "A valid archive filename must be specified.");
			  this.i = new rVA(lpa, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			else {
			  this.i = new rVA(memoryArchive, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			await this.i.Vl();
			((rVA)(this.i)).E(this.usePlatformCompressionApi);
			this.LoadEntries(this.i);
			this.i.VX();
		  }
		  catch (Exception e) {
		    // On failure the file list is cleared and the base x() is called before Y reports the
		    // exception, so no half-loaded list remains.
		    this.lmm.Clear();
		    ((rtg)(this)).x();
		    this.Y(e);
		  }
		}
		/// <summary>
		/// Synchronous twin of pp. It reads the entries with VF instead of Vl.
		/// </summary>
		public override void pV() {
		  if (J()) this.Y(125, "Component is busy.");
		  this.lom = 1;
		  try {
			if (this.i != null) this.Vp();
			if (base.r != null) {
			  this.i = new rVA(base.r, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			else if (memoryArchive == null || memoryArchive.Length == 0) {
			  if (lpa.Equals("")) this.Y(119, "A valid archive filename must be specified.");
			  this.i = new rVA(lpa, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			else {
			  this.i = new rVA(memoryArchive, this.GetEncodingName(), this.lov, this.ignoreVersion);
			}
			this.i.VF();
			this.i.E(this.usePlatformCompressionApi);
			this.LoadEntries(this.i);
			this.i.VX();
		  }
		  catch (Exception e) {
		    this.lmm.Clear();
		    ((rtg)(this)).x();
		    this.Y(e);
		  }
		}
		/// <summary>
		/// Before an entry is read, its own password is converted with PasswordBytes and given to
		/// the reader. An empty password leaves the reader as it is.
		/// </summary>
		protected internal override void QZ(int index) {
			string entryPassword = ((rtj)this.lmm[index]).la();
			// pass password if provided
			if (!entryPassword.Equals("")) this.i.R(this.PasswordBytes(entryPassword));
		}
	    protected internal override void pQ() {
	      this.i.Vo();
	    }
		protected internal override async Task pm() {
			await this.i.Vc();
		}
	    protected internal override void pg() {
	      this.i.VX();
	    }
		protected internal void Vp() {
		  if (this.i != null) {
		    this.i.Vj();
		  }
		}
		/// <summary>
		/// Extracts the entry at index. A folder entry (attribute bit 16) only creates its
		/// directory under base.v, and only when loq is set, the path is not empty and the item has
		/// no output stream (lo). A file entry is written through a, and when it went to disk its
		/// attributes are applied afterwards.
		/// </summary>
		protected internal override void Qd(int index) {
			try {
				rVe entry = this.i.x(index);
				if ((entry.wO() & 16) != 0) { // folder
					if (((rtj)this.lmm[index]).ll().Length > 0 && this.loq && ((rtj)this.lmm[index]).lo() == null) {
						string path = base.v + ((rtj)this.lmm[index]).ll();
						if (!new rmt(path).G()) {
							bool created = new rmt(path).XC();
							if (!created) this.Y(113, "Failed to create necessary directories.");
						}
					}
				}
				else {
					bool extracted = a(((rtj)this.lmm[index]).ll(), ((rtj)this.lmm[index]).s(), this.i.n(index), this.i.x(index).nG(),index,((rtj)lmm[index]).lo());
					if (((rtj)this.lmm[index]).lo() == null & extracted && !this.loo && this.loq && !((rtj)this.lmm[index]).ll().Equals("")) this.I(new rmt(base.v + ((rtj)this.lmm[index]).ll()), ((rtj)this.lmm[index]).n());
				}
			}
			catch (System.IO.IOException e) { // catching file exceptions
				this.Y(e);
			}
			catch (rQX e) {
				// Error 105 makes the owner prompt for a password through I. An empty reply
				// rethrows the error. Otherwise the password is stored, given to the reader, and
				// extraction starts again. Each further 105 prompts again, so this repeats until
				// it succeeds, the reply is empty, or another error occurs.
				if (e.a() == 105) {
					string[] newPassword = new string[] {""};
					I(index, newPassword);
					if (newPassword[0].Length == 0) {
						throw e;
					}
					((rtj)this.lmm[index]).MM(newPassword[0]);
					this.QZ(index);
					this.Qd(index);
				}
				else {
					throw e;
				}
			}
		}
		/// <summary>
		/// Async twin of Qd. It extracts through k and retries through QU, with the same rules for
		/// folders and error 105.
		/// </summary>
		protected internal async override Task QU(int index) {
		    try {
		      rVe entry = this.i.x(index);
		      if ((entry.wO() & 16) != 0) { // folder
		        if (((rtj)this.lmm[index]).ll().Length > 0 && this.loq && ((rtj)this.lmm[index]).lo() == null) {
		          string path = base.v + ((rtj)this.lmm[index]).ll();
		          if (!new rmt(path).G()) {
		            bool created = new rmt(path).XC();
		            if (!created) this.Y(113, "Failed to create necessary directories.");
		          }
		        }
		      }
		      else {
		        bool extracted = await this.k(((rtj)this.lmm[index]).ll(), ((rtj)this.lmm[index]).s(), this.i.n(index), this.i.x(index).nG(),index,((rtj)lmm[index]).lo());
		        if (((rtj)this.lmm[index]).lo() == null & extracted && !this.loo && this.loq && !((rtj)this.lmm[index]).ll().Equals("")) this.I(new rmt(base.v + ((rtj)this.lmm[index]).ll()), ((rtj)this.lmm[index]).n());
		      }
		    }
		    catch (System.IO.IOException ex) { // catching file exceptions
		      this.Y(ex);
		    }
		    catch (rQX ex) {
		      if (ex.a() == 105) {
		        string[] newPassword = new string[] {""};
		        this.I(index, newPassword);
		        if (newPassword[0].Length == 0) {
		          throw ex;
		        }
		        ((rtj)this.lmm[index]).MM(newPassword[0]);
		        this.QZ(index);
		        await this.QU(index);
		      }
		      else {
		        throw ex;
		      }
		    }
		}
		protected internal override void po() {
			if (this.i != null) this.Vp();
		}
		/// <summary>
		/// Resets the archive settings to their defaults.
		/// </summary>
		public override async Task pl() {
			// The base reset runs first; then the password, the comment and the flags here are
			// cleared, and compressState goes back to idle, so mcy is not reused on the next pt
			// call.
			await base.pl();
			this.Y("");
			this.E("");
			this.z(false);
			this.startingOffset = 0;
			this.scanned = false;
			this.usePlatformCompressionApi = false;
			forceZip64 = false;
			this.enableDeleteFileEvents = false;
			this.compressState = ZipArchiver.stateIdle;
		}
		/// <summary>
		/// Synchronous twin of pl; it resets the same fields after base.pX.
		/// </summary>
		public override void pX() {
			base.pX();
			this.Y("");
			this.E("");
			this.z(false);
			this.startingOffset = 0;
			this.scanned = false;
			this.usePlatformCompressionApi = false;
			forceZip64 = false;
			this.enableDeleteFileEvents = false;
			this.compressState = ZipArchiver.stateIdle;
		}
		/// <summary>
		/// Verify the archive can be decrypted with the supplied password.
		/// </summary>
		public async Task<bool> vj(int entryIndex) {
		  // Returns true unless opening an entry throws. It scans first if needed and sets each
		  // entry's password through QZ. For each entry with O() set it tries to open the data
		  // stream and closes the stream at once. A negative entryIndex checks every entry;
		  // otherwise only that one. The first failure gives false and stops the loop.
		  bool verified = true;
		  if (!this.scanned) {
		    await this.pp();
		  }
		  try {
		    await this.i.Vc();
		    for (int index = 0; index < this.i.B.Length; index++) {
		      if (entryIndex >= 0 && entryIndex != index) continue;
		      rVe entry = (rVe)this.i.B[index];
		      this.QZ(index);
		      if (entry.O()) {
		        rmU stream = null;
		        try {
		          stream = this.i.n(index);
		        }
		        catch (Exception) {
		          verified = false;
		          break;
		        }
		        finally {
		          if (stream != null) {
		            try {
		              stream.wy();
		            }
		            catch (Exception) {
		            }
		          }
		        }
		      }
		    }
		  }
		  catch (Exception) {
		  }
		  finally {
		    try {
		      this.i.VX();
		    }
		    catch (Exception) {
		    }
		  }
		  return verified;
		}
		
		/// <summary>
		/// Lets the owner change a password through the one-item array. When the owner is not an
		/// rpd, the array keeps its value, which makes Qd and QU rethrow error 105 at once because
		/// they pass in "".
		/// </summary>
		public void I(int index, string[] passwordHolder) {
			if ((object)this.lov != null && this.lov is rpd) {
				((rpd) this.lov).pH(index, passwordHolder);
			}
		}    
	}
}
