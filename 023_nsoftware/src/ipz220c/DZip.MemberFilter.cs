/*
 * Runs an archive component over a reader kept in archiveReader: Yh opens the archive from the
 * stream ecl, in-memory bytes or the file name ecv and mirrors its entries into V through
 * LoadFileInfos. YK writes a new archive entry by entry through IF and i(), ll appends to the file
 * through a Dbe that is read and written, and oI and oR rebuild the archive around entries picked
 * by name patterns. YN extracts one entry with a password-retry loop, and Yp exposes the settings
 * by name. ecd is set to 1 while reading and to 2 before writes.
 */
using System;
using System.IO;

namespace ipz220c
{
	class DDm : DVw, DOQ
	{
		#region Methods

		/// <summary>
		/// Yh replaces this with a DbG and ll with a Dbe, which ll also writes through; lw() closes
		/// whichever is held without clearing the field.
		/// </summary>
		protected internal DbG archiveReader;
		/// <summary>
		/// Reports the running total rather than bytesRead, together with the archive name ecv and
		/// ect.
		/// </summary>
		public void IM(byte[] buffer, int bytesRead, int totalBytesRead)
		{
			N(buffer, totalBytesRead, ecv, ect);
		}

		public void o(long value)
		{
			startingOffset = value;
		}

		public long k()
		{
			return startingOffset;
		}

		public bool x()
		{
			return inheritPermissions;
		}

		public void H(bool value)
		{
			inheritPermissions = value;
		}

		public string i()
		{
			return archivePassword;
		}
		/// <summary>
		/// Null becomes empty, and the value is pushed to every entry already in V, overriding any
		/// per-entry password set earlier; YZ calls this with "" to clear them all.
		/// </summary>
		public virtual void n(string value)
		{
			archivePassword = value == null ? "" : value;
			for (int i = 0; i < V.Count; i++)
			{
				((DVS)V[i]).i(archivePassword);
			}
		}

		public bool o()
		{
			return enableDeleteFileEvents;
		}

		public bool y()
		{
			return _closeArchiveAfterCompress;
		}

		public void m(bool value)
		{
			_closeArchiveAfterCompress = value;
		}

		public int m()
		{
			return compressionMethod;
		}

		public void A(int value)
		{
			compressionMethod = value;
		}

		public int s()
		{
			return _compressionSubAllocSize;
		}

		public void d(int value)
		{
			_compressionSubAllocSize = value;
		}

		public int e()
		{
			return _compressionMaxOrder;
		}

		public void u(int value)
		{
			_compressionMaxOrder = value;
		}

		public int u()
		{
			return encryptionAlgorithm;
		}

		public void P(int value)
		{
			encryptionAlgorithm = value;
		}

		public String r()
		{
			return archiveComment;
		}

		public void oF(String value)
		{
			if (value == null)
				value = "";
			archiveComment = value;
		}

		public override DGp Ya() {
			return V;
		}

		protected internal override void YT() {
			// LoadFileInfos calls this once per reader entry right after clearing V, so reader
			// entry i lands at index i.
			V.Add(new DDC());
		}

		private byte[] PasswordToBytes(string nam) {
			if (nam.Equals(""))
				return new byte[0];

			if (ece.Equals(""))
				return ZG.e(nam);

			return ZG.m(nam, ece);
		}

		public void ob(bool value) {
			markAsText = value;
		}

		public bool J() {
			return markAsText;
		}

		public void ol(bool value) {
			streamingEncryption = value;
		}

		public bool d() {
			return streamingEncryption;
		}

		/// <summary>
		/// Like n(), stores the value and copies it to every entry already in V; entries added
		/// later get no copy from here.
		/// </summary>
		public void oX(bool value) {
			aesUniqueKeys = value;
			for (int i = 0; i < V.Count; i++)
			{
				((DVS)V[i]).k(value);
			}
		}

		public bool z() {
			return aesUniqueKeys;
		}		

		/// <summary>
		/// Dropping archiveData makes the next Yh() use the named file, since Yh reads archiveData
		/// only when ecl is null and the bytes are non-empty.
		/// </summary>
		public override void Yh(String value)
		{
			base.Yh(value);
			archiveData = null;
		}

		/// <summary>
		/// ecv is emptied so the bytes become the source Yh() reads while ecl is null; ll and oI
		/// report an error while these bytes are non-empty.
		/// </summary>
		public void oH(byte[] value)
		{
			if (V()) s(125, "Component is busy.");
			try
			{
				base.e();
				((DVi)this).e();

				archiveData = value;
				ecv = "";
			}
			catch (IOException ioe)
			{
				H(ioe);
			}
		}

		/// <summary>
		/// Returns ZN.dve instead of null when no bytes were set.
		/// </summary>
		public byte[] lT() {
			if (archiveData == null)
				return ZN.dve;
			return archiveData;
		}

		/// <summary>
		/// When setting.y() is true the current value is returned as text; otherwise the value is
		/// applied and "" is returned, and unmatched names go to the base class. Files.* names use
		/// setting.J() as the index into V, and Files.FileHash and VerifyPassword only answer
		/// reads.
		/// </summary>
		protected internal override string Yp(Zb setting) {
			if (setting.t("StartingOffset")) {
				if (setting.y()) {
					return k().ToString() ?? "";
				} else {
					o(setting.o());
				}
			} else if (setting.t("markastext")) {
				if (setting.y()) {
					return J().ToString() ?? "";
				} else {
					ob(setting.A());
				}
			} else if (setting.t("writetoprogressevent")) {
				if (setting.y()) {
					return base.m().ToString() ?? "";
				} else {
					G(setting.A());
				}
			} else if (setting.t("enablestreamingencryption")) {
				if (setting.y()) {
					return d().ToString() ?? "";
				} else {
					ol(setting.A());
				}
			} else if (setting.t("aesgenerateuniquekeys")) {
				if (setting.y()) {
					return z().ToString() ?? "";
				} else {
					oX(setting.A());
				}
			} else if (setting.t("ignoreversion")) {
				if (setting.y()) {
					return ignoreVersion.ToString() ?? "";
				} else {
					ignoreVersion = setting.A();
				}
			} else if (setting.t("Files.CompressionLevel")) {
				if (setting.y() && setting.J() < V.Count) {
					return ((DDC)V[setting.J()]).i().ToString() ?? "";
				} else {
					((DDC)V[setting.J()]).e(setting.n());
				}
			} else if (setting.t("Files.Salt")) {
				byte[] val;
				if (setting.y() && setting.J() < V.Count) {
					val = ((DDC)V[setting.J()]).cx();
					return ZG.A(ZG.Q(8, val));
				} else {
					byte[] val2 = ZG.t(8, ZG.f(setting.Q()));
					((DDC)V[setting.J()]).gt(val2);
				}
			} else if (setting.t("UseFileModifiedByte")) {
				if (setting.y()) {
					return useFileModifiedByte.ToString() ?? "";
				} else {
					useFileModifiedByte = setting.A();
				}
			} else if (setting.t("InheritPermissions")) {
				if (setting.y()) {
					return inheritPermissions.ToString() ?? "";
				} else {
					inheritPermissions = setting.A();
				}
			} else if (setting.t("CompressionMethod")) {
				if (setting.y()) {
					return m().ToString() ?? "";
				} else {
					A(setting.n());
				}
			} else if (setting.t("SubAllocSize")) {
				if (setting.y()) {
					return s().ToString() ?? "";
				} else {
					d(setting.n());
				}
			} else if (setting.t("MaximumModelOrder")) {
				if (setting.y()) {
					return e().ToString() ?? "";
				} else {
					u(setting.n());
				}
			} else if (setting.t("BlockSize")) {
				if (setting.y()) {
					return blockSize.ToString() ?? "";
				} else {
					blockSize = setting.n();
				}
			} else if (setting.t("CloseArchiveAfterCompress")) {
				if (setting.y()) {
					return y().ToString() ?? "";
				} else {
					m(setting.A());
				}
			} else if (setting.t("Files.FileHash")) {
				if (setting.y() && setting.J() < V.Count) {
					return ((DDC)V[setting.J()]).cs();
				}
			} else if (setting.t("forceZip64Format")) {
				if (setting.y()) {
					return forceZip64.ToString() ?? "";
				} else {
					forceZip64 = setting.A();
				}
			} else if (setting.t("usePlatformCompressionApi")) {
				if (setting.y()) {
					return usePlatformCompressionApi.ToString() ?? "";
				} else {
					usePlatformCompressionApi = setting.A();
				}
			} else if (setting.t("EnableDeleteFileEvents")) {
				if (setting.y()) {
					return enableDeleteFileEvents.ToString() ?? "";
				} else {
					enableDeleteFileEvents = setting.A();
				}
			} else if (setting.t("VerifyPassword")) {
				if (setting.y()) {
					int index = setting.J();
					return om(index).ToString() ?? "";
				}
			} else if (setting.t("UseIBM437AsDefaultEncoding")) {
				if (setting.y()) {
					return useIbm437ByDefault.ToString() ?? "";
				} else {
					useIbm437ByDefault = setting.A();
				}
			} else {
				return base.Yp(setting);
			}

			return "";
		}
		#endregion		

		#region Instance fields and constructors

		/* members related to actions */
		private byte[] archiveData = null; /* the byte[] data of a zip file which has not been saved to disk */
		protected internal String archiveComment = ""; /* the comment for the archive */
		internal bool markAsText = false;
		internal bool streamingEncryption = false;
		internal bool aesUniqueKeys = false;
		private bool ignoreVersion = false; /* ignore file format version requirements */
		private bool useFileModifiedByte = false;
		private bool inheritPermissions = false; /* Inherit Security Permissions */
		private string archivePassword = "";
		private int encryptionAlgorithm = 0;
		private long startingOffset = 0;

		/// <summary>
		/// 0, 1 and 2 choose both the codec lk() builds and the method id i() records (8, 98, 12);
		/// any other value gets lk()'s default codec and no method id from i().
		/// </summary>
		private int compressionMethod = 0; /* Compression Algorithm */
		/// <summary>
		/// Read only for compressionMethod 1, where lk() passes it with _compressionMaxOrder to
		/// DOO; blockSize likewise serves only method 2.
		/// </summary>
		private int _compressionSubAllocSize = 64; /* Sub-allocator suballocator size in MB */
		private int _compressionMaxOrder = 16; /* Sub-allocator maximum model order */
		private int blockSize = 9; /* Compression block size */

		/// <summary>
		/// When false, YK leaves outputStream open in StateArchiveOpen, so the next YK call keeps
		/// writing to the same output instead of creating one.
		/// </summary>
		private bool _closeArchiveAfterCompress = true;
		private const int StateNewArchive = 0;
		private const int StateArchiveOpen = 1;
		private int compressState = StateNewArchive;
		private bool forceZip64 = false;
		private bool useIbm437ByDefault = true;
		/// <summary>
		/// Set by LoadFileInfos and cleared by YZ; oR reports an error until it is set, and om
		/// scans first when it is not.
		/// </summary>
		private bool archiveScanned = false;
		private bool enableDeleteFileEvents = false;
		private bool usePlatformCompressionApi = false;
		/// <summary>
		/// Built by YK; it outlives a YK call only while compressState is StateArchiveOpen.
		/// </summary>
		internal DbL outputStream = null;

		/// <summary>
		/// ecn is assigned only for a DkO owner, and i(int, string[]) raises password events only
		/// in that case.
		/// </summary>
		public DDm(object owner, object lockVar) : base(lockVar)
		{
			if (owner is DkO)
			{
				ecn = (DkO)owner;
			}
		}
		#endregion

		#region Private methods
		// Compute crc for the source file in an seekable stream and move the stream cursor back to original position
		private long ComputeCrc(String sourcePath, DGm istream) {
			if (istream == null) {
				// file input stream reopened and crc computed
				var file = new DGX(sourcePath);
				byte[] buffer = new byte[DVi.ecm];
				int bytesRead = 0;
				ZS crc32 = new ZS();
				while ((bytesRead = file.Iv(buffer, 0, DVi.ecm)) != -1)
					crc32.IY(buffer, 0, bytesRead);
				file.Yb();
				return crc32.Yg();
			}
			else {
				// same input stream, move the stream cursor back to original position
				long bytesOffset = 0;
				byte[] buffer = new byte[DVi.ecm];
				int bytesRead = 0;
				ZS crc32 = new ZS();
				while ((bytesRead = istream.Iv(buffer, 0, DVi.ecm)) != -1) {
					bytesOffset += bytesRead;
					crc32.IY(buffer, 0, bytesRead);
				}

				// The stream is moved back by exactly the bytes read so i() can copy the same data
				// afterwards; i() needs the CRC before it calls os.MX(fi).
				istream.YU(-bytesOffset);
				if (!istream.YD()) {
					throw new Zy(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
				}
				return crc32.Yg();
			}
		}

		/// <summary>
		/// Writes one entry to os and returns its DbA, or null when Y became true during the copy.
		/// Data comes from istream, or from a DGX opened on sourcePath when istream is null and
		/// useSourceFile is set; with neither, nothing is copied between MX and MZ. The source
		/// stream is closed at the end, even one the caller passed in.
		/// </summary>
		public DbA i(string fname, string sourcePath, int attr, string uname, DGm istream, long modifiedTime, DbL os, int encryptionMethod, string pwd, bool uniqueKeys, int clevel, bool useSourceFile, byte[] salt) {
			// Only Dbm and Dbe outputs get N fired here after each block read.
			bool isDeflateStream = (os is Dbm) || (os is Dbe);

			// create the output stream
			DbA fi = new DbA(fname);
			// The caller's modifiedTime is used unless the data is read straight from sourcePath,
			// in which case DGO(sourcePath).r() supplies it.
			if (istream != null || !useSourceFile)
			{
				fi.yk(modifiedTime);
			}
			else
			{
				fi.yk(new DGO(sourcePath).r());
			}
			fi.yF(attr);
			fi.yc(uname);
			fi.ys(J());

			// Such entries get method 0 and zero sizes and go to MX with no data and no MZ call;
			// attribute bit 0x10 marks one even when Sr() is false.
			if (Sr(sourcePath) || (attr & 0x10/*directory*/) == 0x10)
			{
				// directory, we will not actually compress
				fi.d(0);
				fi.yw(10);
				fi.A(0);	// compressed data
				fi.k(0);	// uncompressed data
				os.MX(fi);
			}
			else
			{
				// A negative level means the entry has none of its own, so ecr applies; level 0
				// then forces method 0 whatever compressionMethod is.
				if (clevel < 0)
					clevel = ecr;	// if the per-file level is not specified
				fi.e(clevel);

				if (clevel == 0)	// stored
				{
					fi.d(0);
					fi.yw(10);
				}
				else {
					// Method ids as in the ZIP format: 8 Deflate, which also takes the level
					// through Ma, 98 PPMd and 12 BZip2.
					switch (compressionMethod) {
						case 0:
							fi.d(8);
							os.Ma(clevel);
							break;

						case 1:
							fi.d(98);
							break;

						case 2:
							fi.d(12);
							break;
					}
				}
				// When archivePassword is set, it, aesUniqueKeys and encryptionAlgorithm replace
				// the per-file pwd, uniqueKeys and encryptionMethod; otherwise the per-file values
				// are used.
				if (!archivePassword.Equals("") || !pwd.Equals("")) {
					fi.yQ(ece);
					fi.yy(archivePassword.Equals("") ? pwd : archivePassword);
					fi.J(true);

					fi.i(archivePassword.Equals("") ? uniqueKeys : aesUniqueKeys);
					fi.z(salt);

					encryptionMethod = archivePassword.Equals("") ? encryptionMethod : encryptionAlgorithm;

					// For method 0 the CRC is computed up front by reading the data one extra time
					// (0 when there is no data source), unless useFileModifiedByte is set, in
					// which case fi.V(true) is set instead.
					if (encryptionMethod == 0) {
						if (!useFileModifiedByte) {
							fi.s(istream != null || useSourceFile ? ComputeCrc(sourcePath, istream) : 0L); // we use the passed in stream here if is set.
						}
						else {
							fi.V(true);
						}
					}
					else
						fi.t(encryptionMethod);
				}

				if (istream != null)
				{
					// A source whose istream.I.Length or DGO.V() exceeds 4,200,000,000, just under
					// the 4,294,967,296 that 32-bit sizes can hold, sets fi.Q(true), as forceZip64
					// does for every entry.
					if (istream.I.Length > 4200000000L)
						fi.Q(true);
				}
				else
				{
					DGO fs = new DGO(sourcePath);
					if (fs.V() > 4200000000L)
						fi.Q(true);
				}

				if (forceZip64)
					fi.Q(true);

				os.MX(fi);

				/* copy the raw data of the file, compressing it as we go */
				if (istream == null & useSourceFile)
					istream = new DGX(sourcePath);

				if (istream != null)
				{
					System.Security.Cryptography.HashAlgorithm hash = null;
					// Unless ZG.tI(Q()) holds, XH.y(Q()) supplies the HashAlgorithm fed with every
					// block; a CryptographicException there becomes Zy 300 before any data is
					// copied, and the final hash is stored with fi.P.
					if (!ZG.tI(Q())) {
						try {
							hash = XH.y(Q());
						}
						catch (System.Security.Cryptography.CryptographicException) {
							throw new Zy(300, "Not supported hash algorithm:" + Q());
						}
					}

					byte[] buffer = new byte[DVi.ecm];
					int bytesRead = 0;
					try {
						byte[] hashBuffer = new byte[DVi.ecm];
						// Y is checked after each read, so a set Y stops the copy with the block
						// just read left unwritten; ect grows by every block read before that
						// point.
						while ((bytesRead = istream.Iv(buffer, 0, DVi.ecm)) != -1) {
							if (Y) {
								break;
							}

							ect += bytesRead;
							if (isDeflateStream) {
								N(null, 0, ecv, ect);	// Fire event when using data caching streaming compression method
							}
							if (bytesRead > 0 && hash != null) {
								try {
									hash.TransformBlock(buffer, 0, bytesRead, hashBuffer, 0);
								}
								catch (System.Security.Cryptography.CryptographicException ce) {
									throw new Zy(301, "Error computing hash:" + Zy.i(ce));
								}
							}

							os.Iq(buffer, 0, bytesRead);
							V(0);
						}

						if (hash != null) {
							try {
								hash.TransformFinalBlock(ZN.dve, 0, 0);
							}
							catch (System.Security.Cryptography.CryptographicException ce) {
								throw new Zy(301, "Error computing hash:" + Zy.i(ce));
							}
							fi.P(hash.Hash);
						}
					}
					finally {
						// Runs even on exceptions, and also closes a stream the caller supplied.
						istream.Yb();
					}
				}

				// When Y ended the copy, MZ is not called and null is returned.
				if (Y) {
					return null;
				}

				os.MZ();
			}

			return fi;
		}

		/// <summary>
		/// Writes entry index to os unless it is skipped: eventSent is a one-element array so Ip's
		/// result, the root check and B can share one flag, and any true value ends the call. The
		/// password event may replace pwd before i() runs, and unless Y is set the values from the
		/// returned fi are copied back into the entry before L(index).
		/// </summary>
		protected internal virtual void IF(int index, DbL os) {
			bool[] eventSent = { Ip(((DVS)V[index]).y(), index) };

			if (!base.A(index)) {
				// file outside of the root
				eventSent[0] = true;
				o("File has relative path outside the root folder.", 136, index, ((DVS)V[index]).r(), true);
			}
			B(index, eventSent);

			if (eventSent[0])
				return;

			if (((DVS)V[index]).cn() == null && Sr(((DVS)V[index]).y())) {
				int attr = x(new DGO(((DVS)V[index]).y()), true);
				((DVS)V[index]).u(attr);
			}
			int attrs = ((DVS)V[index]).n();
			string pwd = ((DVS)V[index]).f();
			if (pwd == null)
				pwd = "";

			string[] password = { pwd };
			// The handler may overwrite password[0]; the value left there is what i() uses.
			this.i(index, password);
			if (!pwd.Equals(password[0])) { // pwd has been changed
				pwd = password[0];
			}
			DbA fi = this.i(((DVS)V[index]).r(), ((DVS)V[index]).y(), attrs, ((DVS)V[index]).B(), ((DVS)V[index]).cn(), DGD.MZ(((DVS)V.y(index)).V()), os, ((DVS)V[index]).P(), pwd, ((DVS)V[index]).s(), ((DVS)V[index]).i(), ((DVS)V[index]).x(), ((DVS)V[index]).cx());

			if (!Y)
				// update metadata on the fly
			{
				((DVS)V[index]).V(fi.n());
				((DVS)V[index]).d(fi.e());
				((DVS)V[index]).f(fi.d());
				((DVS)V[index]).t(true);
				((DVS)V[index]).gu(fi.J());
				L(index);
			}
		}

		/// <summary>
		/// Exact, case-sensitive name match by linear scan over V; ll runs it on a copy loaded from
		/// the file to find names already in the archive.
		/// </summary>
		public bool on(string qn)
		{
			int opt = 0;
			for (; opt < V.Count; ++opt)
				if (((DVS)V[opt]).r().Equals(qn))
					return true;
			return false;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Appends entries of V to the archive file ecv. s() is called for in-memory bytes, ecl
		/// streams or an empty or unusable ecv; the existing entries are loaded into a separate DDm
		/// for name checks, replaced entries may be removed first, new entries are written through
		/// the Dbe, and V is reloaded from the file at the end.
		/// </summary>
		public void ll()
		{
			if (V()) s(125, "Component is busy.");

			if (archiveData != null && archiveData.Length != 0)
			{
				s(121, "Append not supported for in-memory archives.");
			}
			else if (ecl != null) {
				s(121, "Append not supported for streamed archives.");
			}
			else if (ecv.Length == 0) {
				s(121, "Append not supported for in-memory archives.");
			}
			else if (!new DGO(ecv).n()) {
				s(119, "A valid archive filename must be specified.");
			}

			bool ok = false;
			try {
				// newZip holds the entries already in the file, so on() tests names against the
				// archive rather than against V.
				DDm newZip = new DDm(ecn, new object());

				newZip.H(x());
				newZip.y(base.i());
				newZip.Yh(((DVi)this).C());

				if (V()) {
					s(125, "Component is busy.");
				}

				// always recreate the archive reader
				if (ecd == 1 && !this.archiveReader.P())
				{
					archiveReader = new Dbe(ecv, lk(), ece, ecn);
					newZip.LoadFileInfos(archiveReader);
				}
				else {
					ecd = 1;
					archiveReader = new Dbe(ecv, lk(), ece, ecn);
					newZip.LoadFileInfos(archiveReader);
				}

				// remove existing files in the zipstream
				bool[] flags = new bool[V.Count];
				bool[] removeflag = new bool[this.archiveReader.elv];
				bool remove = false;
				int ct = 0;
				ecu = 0;
				ect = 0;
				for (int i = 0; i < V.Count; ++i) {
					flags[i] = false;
					if (!base.P(i)) // skip files removed from the collection
					{
						DVS fl = (DVS)V[i];
						if (!fl.u() && ZG.tI(fl.y()) && fl.cn() == null) {
							fl.L(false);
							if (fl.r().EndsWith("/", System.StringComparison.Ordinal) || fl.r().EndsWith("\\", System.StringComparison.Ordinal))
								fl.u(fl.n() | 0x10/*FileAttrDirectory*/);
							if (fl.V() == 0) {
								// cache modified time if not assigned
								long val = DGV.V();
								val = DGD.jO(val);
								fl.n(val);
							}
						}
						else {
							fl.L(true);
						}

						// A name not yet in the archive is added. On a clash the n() handler may
						// rename the entry, which adds it under the new name, or set the adjust
						// flag, which adds it and marks the archive entry with the old name for
						// removal; otherwise Q reports error 133 and the entry is not flagged.
						bool add = !fl.x();
						if (!fl.u() && !Ip(fl.y(), i)) {
							if (!newZip.on(fl.r())) {
								add = true;
							}
							else {
								String orgName = fl.r();
								String[] name = { orgName };
								bool[] doAdjust = { ecp };

								n(name, doAdjust);

								bool renamed = !orgName.Equals(name[0]);
								bool adjusted = doAdjust[0];

								if (adjusted | renamed)
								{
									if (renamed) {
										add = true;
										fl.A(name[0]);
									}
									else if (adjusted)
									{
										add = true;

										for (int k = 0; k < archiveReader.elv; ++k) {
											if (orgName.Equals(archiveReader.m(k).L())) {
												removeflag[k] = true;
												break;
											}
										}
										remove = true;
									}
								}
							}

							if (!add)
								Q("File already exists in the archive.", 133, i, fl.r());
						}

						// ecu sums each flagged entry's input size (stream length or d()) for the
						// 4,200,000,000 check below.
						if (add) {
							flags[i] = true;
							if (fl.cn() != null)
								ecu += fl.cn().I.Length;
							else
								ecu += fl.d();
							ct++;
						}
					}
				}

				// archiveReader.k(removeflag, newZip) runs first, then the reader is closed and a
				// new Dbe is opened on ecv before anything is appended.
				if (remove)
				{
					// recreate zipstream
					ecd = 2;
					archiveReader.k(removeflag, newZip);
					lw();
					archiveReader = new Dbe(ecv, lk(), ece, ecn);
					ecd = 1;
				}

				if (ct > 0) {
					((Dbe)archiveReader).Mc(r());
					// DGO(ecv).V() plus ecu above 4,200,000,000, or more than 65,534 entries
					// counting all of V rather than only flagged ones, sets ME(true); e.g. 65,000
					// archived plus 600 in V gives 65,600.
					if (new DGO(ecv).V() + ecu > 4200000000L)
						((Dbe)archiveReader).ME(true);
					if (V.Count + this.archiveReader.elv > 65534)
						((Dbe)archiveReader).ME(true);
					ecd = 2;

					for (int i = 0; i < V.Count; ++i)
					{
						if (flags[i]) {
							bool[] skipadd = { false };
							if (!base.A(i)) {
								// file outside of the root
								skipadd[0] = true;
								o("File has relative path outside the root folder.", 136, i, ((DVS)V[i]).r(), true);
							}
							B(i, skipadd);

							if (skipadd[0])
								continue;

							DVS fl = (DVS)V[i];
							int attrs = fl.n();
							// Each flagged entry is written through the reader itself cast to DbL,
							// with an empty uname, unlike IF, which passes B().
							this.i(fl.r(), fl.y(), attrs, "", fl.cn(), DGD.MZ(fl.V()), (DbL)(Dbe)archiveReader, fl.P(), fl.f(), fl.s(), fl.i(), fl.x(), fl.cx());

							if (!Y)
							{
								fl.t(true);
								L(i);
							}
						}
					}

					if (Y) {
						((Dbe)archiveReader).Q();
					}
					else
						((Dbe)archiveReader).jO();
				}

				// After closing, Yh() reloads V from the rewritten file unless Y is set; Y is
				// cleared either way.
				lw();
				ok = true;
				ecd = 0;
				if (!Y)
					Yh();
				Y = false;
			}
			catch (IOException ioe) {
				H(ioe);
			}
			finally {
				// ecd returns to 0 unless it is 1, and a failed run still closes the reader.
				if (!(ecd == 1))
					ecd = 0;
				if (!ok) {
					try {
						lw();
					}
					catch (IOException ioe) {
						H(ioe);
					}
				}
			}
		}

		/// <summary>
		/// Removes entries for which x(name, spn, false) is true and x(name, base.I, false) is
		/// false. Yh() runs first so V and the reader hold the same entries in the same order,
		/// which the flags array passed to k() relies on; V is reloaded afterwards unless Y is set.
		/// </summary>
		public void oI(String spn)
		{
			if (V())
			{
				s(125, "Component is busy.");
			}

			if (archiveData != null && archiveData.Length != 0)
			{
				s(122, "Delete not supported for in-memory archives.");
			}

			try
			{
				Yh();
				archiveReader.s();

				ecd = 2;
				bool[] flags = new bool[V.Count];
				for (int i = 0; i < V.Count; ++i)
					flags[i] = x(((DVS)V[i]).r(), spn, false) && !x(((DVS)V[i]).r(), base.I, false);

				archiveReader.k(flags, this);
				ecd = 1;
				if (!Y)
					Yh();
				Y = false;
			}

			catch (IOException ioe)
			{
				H(ioe);
			}
			finally
			{
				if (ecd != 1)
					ecd = 0;
			}
		}

		/// <summary>
		/// Like oI, but passes u() a copy of the entries taken before Yh() rebuilds V, so that copy
		/// is the only record of V as it stood; each entry is cloned, and if Clone throws, the
		/// entry itself is kept.
		/// </summary>
		public void oR(String spn)
		{
			if (V())
			{
				s(125, "Component is busy.");
			}

			if (archiveData != null && archiveData.Length != 0)
			{
				s(122, "Delete not supported for in-memory archives.");
			}

			if (!archiveScanned)
				s(116, "Please scan the archive first before updating.");

			try
			{
				DGp oldFileInfos = new DGp();
				for (int i = 0; i < V.Count; ++i)
				{
					try {
						oldFileInfos.Add(((DVS)V[i]).Clone());
					}
					catch (System.Exception) {
						oldFileInfos.Add(V[i]);
					}
				}

				Yh();
				archiveReader.s();

				ecd = 2;
				bool[] flags = new bool[V.Count];
				for (int i = 0; i < V.Count; ++i)
					flags[i] = x(((DVS)V[i]).r(), spn, false) && !x(((DVS)V[i]).r(), base.I, false);

				archiveReader.u(flags, oldFileInfos, this);
				ecd = 1;
				if (!Y)
					Yh();
				Y = false;
			}

			catch (IOException ioe)
			{
				H(ioe);
			}
		}

		/// <summary>
		/// compressionMethod 1 passes e() and s() (maximum order and sub-alloc size) to DOO, 2
		/// passes blockSize to DDt, and 0 or any other value gives Dkb.
		/// </summary>
		public DDS lk() {
			DDS cf;
			switch (compressionMethod) {
				case 0:
					cf = new Dkb();
					break;
				case 1:
					cf = new DOO(e(), s());
					break;
				case 2:
					cf = new DDt(blockSize);
					break;
				default:
					cf = new Dkb();
					break;
			}

			return cf;
		}

		public override void YK()
		{

			/* two possible paths, one for just adding new files
			   to an existing zip, or for creating a new archive */
			try {
				// Setup runs only from StateNewArchive, and Yc() returning false ends the call. A
				// supplied eck, or ecs, gives a DbH, which gets this object as its DOQ only when
				// ecs is set; otherwise a Dbm writes to the file ecv. Calls made in
				// StateArchiveOpen skip setup and call base.y().
				if (compressState == StateNewArchive) {
					if (!Yc()) {
						return;
					}

					ecd = 2;

					DGO dest = ecv.Equals("") ? null : new DGO(ecv);
					DDS cf = lk();

					// finish setting up the zip output
					if (ecs && eck != null) {
						outputStream = new DbH(eck, cf, ece, (DOQ)this);
					}
					else if (eck != null) {
						outputStream = new DbH(eck, cf, ece, (DOQ)null);
					}
					else if (ecs && dest == null)
						outputStream = new DbH((DGm)null, cf, ece, (DOQ)this);
					else if (ecs) {
						outputStream = new DbH(new DGi(dest), cf, ece, (DOQ)this);
					}
					else {
						outputStream = new Dbm(new DGS(dest, "rw"), cf, ece);			// works with a file
					}

					outputStream.MK(this.k());
					outputStream.Mw(true);

					outputStream.Mc(archiveComment);

					if (ecu > 4200000000L || forceZip64)
						outputStream.ME(true);
					if (V.Count >= 65534)
						outputStream.ME(true);

					// Writing with a password to a stream (ecs or eck) is accepted only with
					// streamingEncryption; otherwise error 106 goes through s().
					if (!archivePassword.Equals("") && (ecs || eck != null)) {
						if (!streamingEncryption) {
							s(106, "Streaming not supported while encrypting zip files.");
						}
					}

					if (!_closeArchiveAfterCompress)
						compressState = StateArchiveOpen;
				}
				else {
					base.y();
				}

				// Only entries with ebu[i] set are written, and once Y is true the remaining ones
				// are skipped.
				for (int i = 0; i < V.Count; ++i)
					if (ebu[i])
						if (!Y)
							IF(i, outputStream);

				// Closing finishes with jO() unless Y is set, closes the output unless it is a
				// caller's eck with ecg false, and returns to StateNewArchive.
				if (_closeArchiveAfterCompress) {
					if (!Y)
						outputStream.jO();

					if ((eck == null || ecg))
						outputStream.Yb();
					outputStream = null;
					compressState = StateNewArchive;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure drops back to StateNewArchive and quietly closes output the
				// component owns. IOExceptions go to H and Zy is rethrown as is; anything else
				// becomes Zy 700 whose text is "Unknown exception type
				// (InvalidOperationException): " plus Zy.i(ex) for an InvalidOperationException.
				compressState = StateNewArchive;

				try {
					if ((eck == null || ecg) && outputStream != null)
						outputStream.Yb();
				}
				catch (System.Exception) {
				}

				ecd = 0;

				if (ex is IOException) {
					H((IOException)ex);
				}
				else {
					if (ex is Zy) {
						throw (Zy)ex;
					}
					else {
						String typeStr = ex.GetType().Name;
						String msg = "Unknown exception type (" + typeStr + "): " + Zy.i(ex);
						throw new Zy(700, msg);
					}
				}
			}

			ecd = 0;

			// With Y set, B() is called on DGO(ecv) with failures ignored, and YZ() then resets
			// the settings.
			if (Y)
			{
				try {
					new DGO(ecv).B();
				}
				catch (System.Exception) {
				}
				YZ();
			}
		}

		/// <summary>
		/// ece is used whenever ZG.tI(ece) is false; otherwise IBM437, the default code page for
		/// ZIP names, unless useIbm437ByDefault is false.
		/// </summary>
		private string GetArchiveEncoding() {
			if (!ZG.tI(ece)) {
				return ece;
			}
			else if (useIbm437ByDefault) {
				return "IBM437";
			}
			else
				return ece;
		}

		/// <summary>
		/// V is cleared and each reader entry i gets a new DDC at index i through YT(), filled from
		/// its DbA; names pass through DVi.r and J with U+00A0 changed to 'á', and every entry gets
		/// archivePassword. The comment and archiveScanned are set after the loop.
		/// </summary>
		private void LoadFileInfos(DbG qw)
		{
			V.Clear();
			for (int i = 0; i < qw.elv; ++i)
			{
				DbA fi = qw.m(i);
				YT();
				((DVS)V.y(i)).n(DGD.jO(fi.ge()));
				((DVS)V[i]).A(((DVi)this).r(fi.L()).Replace('\u00A0', 'á'));
				((DVS)V[i]).Q(J(fi.L()).Replace('\u00A0', 'á'));
				((DVS)V[i]).d(fi.e());
				((DVS)V[i]).f(fi.d());
				((DVS)V[i]).u(fi.gu());
				((DVS)V[i]).J(fi.gJ());
				((DVS)V[i]).i(archivePassword);
				((DVS)V[i]).gr(fi.V());
				((DVS)V[i]).V(fi.n());
				((DVS)V[i]).y(fi.x() ? fi.i() : 0);
				((DVS)V[i]).t(true);
			}
			archiveComment = qw.S;
			archiveScanned = true;
		}

		/// <summary>
		/// Sources are tried in the order ecl, archiveData when non-empty, then ecv, with error 119
		/// for an empty ecv. Any reader still held is closed first and ecd is left at 1; on any
		/// exception V is emptied, DVi.e() runs and H(ex) handles it.
		/// </summary>
		public override void Yh()
		{
			if (V())
				s(125, "Component is busy.");

			ecd = 1;

			try {
				if (archiveReader != null)
					lw();

				if (ecl != null) {
					archiveReader = new DbG(ecl, GetArchiveEncoding(), ecn, ignoreVersion);
				}
				else if (archiveData == null || archiveData.Length == 0) {
					if (ecv.Equals(""))
						s(119, "A valid archive filename must be specified.");
					archiveReader = new DbG(ecv, GetArchiveEncoding(), ecn, ignoreVersion);
				}
				else {
					archiveReader = new DbG(archiveData, GetArchiveEncoding(), ecn, ignoreVersion);
				}

				archiveReader.i(usePlatformCompressionApi);
				LoadFileInfos(archiveReader);
				archiveReader.A();
			}
			catch (System.Exception ex) {
				V.Clear();
				((DVi)this).e();
				H(ex);
			}
		}

		/// <summary>
		/// Called before entry v is read (YN retry, om); an empty password makes no call, otherwise
		/// PasswordToBytes converts it, using ece when it is non-empty.
		/// </summary>
		protected internal override void Yl(int v)
		{
			String pwd = ((DVS)V[v]).f();
			if (!pwd.Equals(""))
				archiveReader.Q(PasswordToBytes(pwd));
		}

		protected internal override void YR() {
			archiveReader.s();
		}

		protected internal override void YN() {
			archiveReader.A();
		}

		/// <summary>
		/// Keeps the reference after k(), so a closed reader stays in archiveReader until Yh or ll
		/// replaces it.
		/// </summary>
		protected internal void lw() {
			if (archiveReader != null) {
				archiveReader.k();
			}
		}

		/// <summary>
		/// Entries with attribute bit 0x10 only get the folder O + y() created, and only when eci
		/// is set and cB() is null; other entries are written by C() and then get attributes n()
		/// through u() under the same conditions. A Zy 105 asks the password event for a new
		/// password: an empty reply rethrows, which is also the result when ecn is not a DkO;
		/// otherwise the entry takes the reply and YN retries, repeating until it works, the reply
		/// is empty or another error arises.
		/// </summary>
		protected internal override void YN(int v)
		{
			try
			{
				DbA fi = archiveReader.m(v);
				if ((fi.gu() & (int)0x10) != 0)
				{
					// is a directory extract it into the root
					if (((DVS)V[v]).y().Length > 0 && eci && ((DVS)V[v]).cB() == null)
					{
						string dir = this.O + ((DVS)V[v]).y();

						DGO fl = new DGO(dir);

						if (!fl.n()) {
							bool ok = fl.m();

							if (!ok)
								s(113, "Failed to create necessary directories.");
						}
					}
				}
				else {
					bool ok = this.C(((DVS)V[v]).y(), ((DVS)V[v]).r(), archiveReader.C(v), archiveReader.m(v).ge(), v, ((DVS)V[v]).cB());

					if (((DVS)V[v]).cB() == null &
						ok && !Y && eci
						&& !((DVS)V[v]).y().Equals(""))
						u(new DGO(this.O + ((DVS)V[v]).y()), ((DVS)V[v]).n());
				}
			}
			catch (IOException ioe)
			{
				H(ioe);
			}
			catch (Zy ze) {
				if (ze.P() == 105) {
					// Password is the cause of the exception. Try again.
					string[] pwd = { "" };
					this.i(v, pwd);

					if (pwd[0].Length == 0) {
						throw ze;
					}

					((DVS)V[v]).i(pwd[0]);

					Yl(v);
					YN(v);
				}
				else
					throw ze;
			}
		}

		protected internal override void MI() {
			if (archiveReader != null)
				lw();
		}

		/// <summary>
		/// Besides base.YZ(), this clears the password, and with it every entry's password, plus
		/// the comment, the text flag, the offset, the scan flag and a few switches; private
		/// settings not listed, such as compressionMethod, blockSize or ignoreVersion, keep their
		/// values.
		/// </summary>
		public override void YZ()
		{
			base.YZ();
			n("");
			oF("");
			ob(false);
			startingOffset = 0;
			archiveScanned = false;
			usePlatformCompressionApi = false;
			forceZip64 = false;
			enableDeleteFileEvents = false;
			compressState = StateNewArchive;
		}

		/// <summary>
		/// Tries entry i, or every entry when i is negative, scanning first if needed. Only entries
		/// with fi.V() true are opened, and each stream is closed at once; false comes only from a
		/// failing C(q), while an exception elsewhere is swallowed and leaves true.
		/// </summary>
		public bool om(int i)
		{
			bool ok = true;
			/* extract the file */
			if (!archiveScanned)
			{
				Yh();
			}

			try
			{
				archiveReader.s();

				for (int q = 0; q < archiveReader.elr.Length; q++)
				{
					if (i >= 0 && i != q) continue;

					DbA fi = (DbA)archiveReader.elr[q];
					Yl(q);
					if (fi.V())
					{
						DGm istream = null;
						try {
							istream = archiveReader.C(q);
						}
						catch (System.Exception) {
							ok = false;
							break;
						}
						finally {
							if (istream != null) {
								try {
									istream.Yb();
								}
								catch (System.Exception) {
								}
							}
						}
					}
				}
			}
			catch (System.Exception) {
			}
			finally
			{
				try
				{
					archiveReader.A();
				}
				catch (System.Exception) {
				}
			}

			return ok;
		}

		/// <summary>
		/// Raises FirePassword on the owner, with pwd[0] used both as input and as the reply; when
		/// ecn is not a DkO, pwd stays as passed.
		/// </summary>
		public void i(int v, string[] pwd)
		{
			if (ecn != null && ecn is DkO)
			{
				((DkO)ecn).FirePassword(v, pwd);
			}
		}
		#endregion
	}
}
