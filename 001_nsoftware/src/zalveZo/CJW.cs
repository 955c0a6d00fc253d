/*
 * Provides the shared plumbing for HTTP transfer components: the local file or stream a download
 * writes to or an upload reads from, optional symmetric encryption and compression, byte-range
 * resume state, collected request parameters and a progress tracker. Settings arrive through the
 * getter/setter pairs or as name=value strings parsed in Y, and Initialize restores the defaults
 * when the object is built and again in km. For a download, o(bool,long,bool) picks the output
 * target. When decryption or decompression is needed and no stream is given, the body goes to a
 * temporary file, and o(CpS,bool) then turns that file into the real result and deletes it.
 * Uploads go through V, which reads the source in FragmentSize pieces and passes each one to Iq.
 * Start, transfer and end events from the base class drive the progress state machine and are
 * forwarded to the CSA component when the constructor received one.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Threading.Tasks;
namespace zalveZo {
using zalveZo;
internal abstract class CJW : uX {
	public static byte[] ist = { (byte)0xEF, (byte)0xBB, (byte)0xBF }; // UTF-8 BOM

	/// <summary>
	/// Backs the AccumulatePages setting in Y; Initialize sets it to true.
	/// </summary>
	protected internal bool h;
	/// <summary>
	/// When true, P calls JI before forwarding each transfer event.
	/// </summary>
	bool allowTransferEventOnly = false;

	/// <summary>
	/// R calls this with the body text already encoded to bytes by bjj and -1 as the fourth
	/// argument.
	/// </summary>
	protected internal abstract System.Threading.Tasks.Task W(string p0, int p1, byte[] p2, int p3, bool p4);

	/// <summary>
	/// p calls this with a failed response's body when that body is non-empty and the error code is
	/// neither 301 nor 201, then rethrows the error.
	/// </summary>
	protected internal abstract System.Threading.Tasks.Task vL(CpY p0);

	protected internal abstract System.Threading.Tasks.Task vP(CpY p0);

	/// <summary>
	/// Holds the DownloadTempFile path. o(bool,long,bool) fills it through ro when it is empty, and
	/// o(CpS,bool) clears it after the file has been processed and removed.
	/// </summary>
	protected internal CpY isv = new CpY();
	/// <summary>
	/// The next three fields hold the IV, key and password text; Lv treats any non-empty one as
	/// turning encryption on.
	/// </summary>
	protected internal CpY isx = new CpY();
	protected internal CpY S = new CpY();
	protected internal CpY isy = new CpY();
	/// <summary>
	/// Holds the local file path. Setting a non-empty path clears both the output stream itm and
	/// the upload stream L, and setting either stream clears this path.
	/// </summary>
	protected internal CpE itb = new CpE();
	/// <summary>
	/// Holds the Range text, such as "500-999", that rU combines with StartByte (itg).
	/// </summary>
	protected internal CpY A = new CpY();
	protected internal CpY ite = new CpY();
	protected internal CpY itf = new CpY();
	protected internal CpY ith = new CpY();
	protected internal bool itk = true;
	protected internal long q = 0;
	/// <summary>
	/// Encryption algorithm index from 0 to 12, mapped to a cipher name in rr.
	/// </summary>
	protected internal int isw = (int)0;
	protected internal int isz = (int)0;
	/// <summary>
	/// FragmentSize in bytes, which caps each piece read by ReadFragment; Initialize sets it to
	/// 10485760.
	/// </summary>
	protected internal int ita;
	/// <summary>
	/// Set by IW and consumed once by LW.
	/// </summary>
	bool interrupted = false;
	/// <summary>
	/// Overwrite flag; LG refuses to replace an existing local file while it is false and the
	/// download is not a resume.
	/// </summary>
	protected internal bool r = false;
	protected internal bool itc;
	/// <summary>
	/// 0 means no compression. The values 1 to 3 are passed to CJu and CJr after subtracting one.
	/// </summary>
	int compressionMethod = (int)0;
	/// <summary>
	/// ProgressStep: the smallest rise in percent that makes ReportProgress fire another event.
	/// </summary>
	protected internal int itd;
	/// <summary>
	/// When true, LG treats a non-empty Range as a fresh download, and re and o do not treat the
	/// Range as a resume.
	/// </summary>
	protected internal bool I = false;
	/// <summary>
	/// StartByte: the offset where a ranged download or fragmented upload begins. V resets it to 0
	/// when the upload finishes.
	/// </summary>
	protected internal long itg = 0;
	CSA component = null;
	protected internal COS itm = null;
	protected internal COS L = null;
	/// <summary>
	/// UsePlatformHash; changing it through s(bool) drops the cached hash object.
	/// </summary>
	protected internal bool iti;
	protected internal bool itj = false;

	/// <summary>
	/// Parameters added through Q are always appended; those added through D and i replace an item
	/// with the same name.
	/// </summary>
	protected internal Cpm itn = new Cpm();
	protected internal Cpm ito = new Cpm();
	protected internal bool itp = false;
	int fragmentCount = (int)0;
	int fragmentIndex = (int)0;
	protected internal CpY its = new CpY();

	/// <summary>
	/// Progress state: 0 idle, 1 and 2 for upload start and running, 3 and 4 for download start and
	/// running. Offset, current and total are -1 while idle.
	/// </summary>
	int progressState = (int)0;
	long progressOffset = 0;
	int progressPercent = (int)0;
	long progressCurrent = 0;
	int progressDepth = (int)0;
	long progressTotal = 0;

	/// <summary>
	/// Name of the algorithm behind hashAlgorithm, so v can reuse the object while the name stays
	/// the same.
	/// </summary>
	string hashName;
	HashAlgorithm hashAlgorithm = null;

	public CJW(Object oc, Object oa) : base(oc, oa)
	{
		// Only a CSA owner receives events; with any other owner, each event method skips its Fire
		// call.
		if (oc is CSA) component = (CSA)oc;
		Initialize();
	}

	private void Initialize()
	{
		h = true;
		itp = false;
		itm = null;
		q = 0;
		isw = 0;
		isz = 0;
		fragmentCount = 0;
		fragmentIndex = 0;
		ita = 10485760;
		interrupted = false;
		r = false;
		itc = true;
		progressDepth = 0;
		itd = 1;
		I = false;
		itg = 0;
		L = null;
		// Runs before hashName is reset, and clears the cached hash only when the value of iti
		// actually changes.
		s(true);
		itj = false;

		// Lc resets progress tracking and Ld empties the recorded raw request and response text.
		Lc();
		Ld();

		Ir(1048576);

		hashName = "";

		isv.F();
		isx.F();
		S.F();
		isy.F();
		itb.D();
		itn.Clear();
		ito.Clear();
		A.F();
		its.F();
		ith.F();

		// Sets AlwaysFireStartTransfer through the base configuration handler and hands the result
		// to COd.e; bjj is then set to utf-8 for both directions.
		COd.e<string>(base.Y("AlwaysFireStartTransfer=True"));
		allowTransferEventOnly = false;
		bjj.c("utf-8"); bjj.B("utf-8");
		compressionMethod = 0;
	}

	public int s()
	{
		return isw;
	}

	public void M(int oiD)
	{
		// Accepts exactly the indices that rr handles, from 0 to 12.
		if (oiD < 0 || oiD > 12) throw new CpJ(202, "Invalid encryption algorithm.");
		isw = oiD;
	}

	public string n()
	{
		return isx.c();
	}

	public void o(string o)
	{
		isx.D(o);
	}

	public string c()
	{
		return S.c();
	}

	public void V(string o)
	{
		S.D(o);
	}

	public string p()
	{
		return isy.c();
	}

	public void e(string o)
	{
		isy.D(o);
	}

	public int a()
	{
		return isz;
	}

	public void D(int oiD)
	{
		// 0 selects the SE-based derivation in l; 1 selects HMACSHA256 with 1000 iterations.
		if (oiD < 0 || oiD > 1) throw new CpJ(202, "Invalid KDF algorithm.");
		isz = oiD;
	}

	public virtual int vP()
	{
		return ita;
	}

	public virtual void vx(int oiD)
	{
		if (oiD < 1 || oiD > int.MaxValue) throw new CpJ(202, "Valid values for FragmentSize are 1 to 2147483647, inclusive.");
		ita = oiD;
	}

	public string K()
	{
		return J();
	}

	/// <summary>
	/// A non-empty path detaches both streams through J(null) and w(null), so the file becomes the
	/// only target or source.
	/// </summary>
	public void a(string o)
	{
		itb.V(o);
		if (itb.c() != 0) {
			COd.u(J((COS)null));
			COd.u(w((COS)null));
		}
	}

	public string J()
	{
		return itb.F();
	}

	/// <summary>
	/// Awaiting variant of a(string), taking a CpE value.
	/// </summary>
	public async Task X(CpE oE)
	{
		itb.M(oE);
		if (itb.c() != 0) {
			await J((COS)null);
			await w((COS)null);
		}
	}

	protected internal virtual void p(CpE oE)
	{
	}

	public bool X()
	{
		return r;
	}

	public void F(bool oiK)
	{
		r = oiK;
	}

	public int H()
	{
		return itd;
	}

	public void y(int oiD)
	{
		if (oiD < 0 || oiD > 99) throw new CpJ(202, "Valid values for ProgressStep are 0 to 99, inclusive.");
		itd = oiD;
	}

	public long i()
	{
		return itg;
	}

	/// <summary>
	/// Negative values are clamped, so T(-5) stores 0.
	/// </summary>
	public void T(long oiL)
	{
		itg = (oiL < 0 ? 0 : oiL);
	}

	public void s(bool oiK)
	{
		if (oiK != iti) {
			hashAlgorithm = null;
			iti = oiK;
		}
	}

	/// <summary>
	/// Compression method 0 disables compression; 1, 2 and 3 select the stream wrappers' modes 0, 1
	/// and 2.
	/// </summary>
	public void H(int oiD)
	{
		if (oiD < 0 || oiD > 3) {
			throw new CpJ(202, "Invalid compression method.");
		}
		compressionMethod = oiD;
	}

	public int B()
	{
		return compressionMethod;
	}

	/// <summary>
	/// Resets the base state, clears the limit passed to pv, and then restores this class's
	/// defaults.
	/// </summary>
	public async override Task km()
	{
		await base.km();
		pv(0);
		Initialize();
	}

	/// <summary>
	/// Each known name is handled in two ways: when ochn.y() is true the current value comes back
	/// as text, otherwise the parsed value is stored and "" is returned. For example, querying
	/// FragmentSize by default returns "10485760". Names that match nothing here go to the base Y.
	/// </summary>
	protected internal async override Task<string> Y(Chn ochn)
	{
		if (ochn.Uj("AccumulatePages")) {
			if (ochn.y())
				return h ? "True" : "False";
			h = ochn.s();
			return ""; 
		}
		if (ochn.Uj("AllowTransferEventOnly")) {
			if (ochn.y())
				return allowTransferEventOnly ? "True" : "False";
			allowTransferEventOnly = ochn.s();
			return ""; 
		}
		if (ochn.Uj("DownloadTempFile")) {
			if (ochn.y())
				return isv.c();
			isv.D(ochn.n());
			return ""; 
		}
		if (ochn.Uj("EncryptionIV")) {
			if (ochn.y())
				return n();
			o(ochn.n());
			return ""; 
		}
		if (ochn.Uj("EncryptionKey")) {
			if (ochn.y())
				return c();
			V(ochn.n());
			return ""; 
		}
		if (ochn.Uj("EncryptionPasswordKDF")) {
			if (ochn.y())
				return a() + "";
			D(ochn.o());
			return ""; 
		}
		if (ochn.Uj("FragmentSize")) {
			if (ochn.y())
				return vP() + "";
			vx(ochn.o());
			return ""; 
		}
		// Interrupt acts only in the query form, and calls the base IW directly.
		if (ochn.Uj("Interrupt")) {
			if (ochn.y())
				await base.IW();
			return ""; 
		}

		if (ochn.Uj("ProgressAbsolute")) {
			if (ochn.y())
				return itc ? "True" : "False";
			itc = ochn.s();
			return ""; 
		}
		if (ochn.Uj("ProgressStep")) {
			if (ochn.y())
				return H() + "";
			y(ochn.o());
			return ""; 
		}
		// The raw request and response settings are read-only and require CF(); in the set form
		// they do nothing.
		if (ochn.Uj("RawRequest") || ochn.Uj("FullRequest")) {
			if (!CF()) throw new CpJ(602, "You must set TransferredRequest to On first.");
			if (ochn.y())
				return ite.c();
			return ""; 
		}
		if (ochn.Uj("RawResponse") || ochn.Uj("FullResponse")) {
			if (!CF()) throw new CpJ(602, "You must set TransferredRequest to On first.");
			if (ochn.y())
				return itf.c();
			return ""; 
		}
		if (ochn.Uj("TempPath")) {
			if (ochn.y())
				return ith.c();
			ith.D(ochn.n());
			return ""; 
		}
		if (ochn.Uj("TransferredDataLimit")) {
			if (ochn.y())
				return q + "";
			q = ochn.D();
			return ""; 
		}
		if (ochn.Uj("UsePlatformHash")) {
			if (ochn.y())
				return iti ? "True" : "False";
			s(ochn.s());
			return ""; 
		}

		// itk + "" yields "True" or "False", the same as the other boolean settings.
		if (ochn.Uj("OAuthResetData")) {
			if (ochn.y())
				return itk + "";
			itk = ochn.s();
			return "";
		}
		return await base.Y(ochn);
	}

	/// <summary>
	/// Sets the flag first, so the next LW check throws "Interrupted." even if the base interrupt
	/// ends the current step.
	/// </summary>
	public async override Task IW()
	{
		interrupted = true;
		await base.IW();
	}

	/// <summary>
	/// A non-null stream replaces the local file as the download target; passing null leaves the
	/// file path as it is.
	/// </summary>
	public async Task J(COS iFS)
	{
		this.itm = iFS;
		if (this.itm != null) this.itb.D();
	}

	public async Task w(COS iFS)
	{
		L = iFS;
		if (L != null) itb.D();
	}

	/// <summary>
	/// Clears the flag before throwing, so only the first check after an interrupt fails.
	/// </summary>
	protected internal void LW()
	{
		if (interrupted) {
			interrupted = false;
			throw new CpJ(301, "Interrupted.");
		}
	}

	/// <summary>
	/// Converts a verb name to its action code, for example "PUT" to 5. Code 4 is never produced,
	/// and an unknown verb returns def.
	/// </summary>
	protected internal int e(string s, int def)
	{
		if (base.I("GET", s) == 0) return 1;
		else if (base.I("POST", s) == 0) return 2;
		else if (base.I("HEAD", s) == 0) return 3;
		else if (base.I("PUT", s) == 0) return 5;
		else if (base.I("DELETE", s) == 0) return 6;
		else if (base.I("PATCH", s) == 0) return 7;
		else if (base.I("MOVE", s) == 0) return 8;
		else return def;
	}

	/// <summary>
	/// Does the reverse of e(string,int); code 4 or any unlisted code throws 202.
	/// </summary>
	protected internal void R(int action, CpY s)
	{
		switch (action)
		{
		case 1:
			s.D("GET");
			break;
		case 2:
			s.D("POST");
			break;
		case 3:
			s.D("HEAD");
			break;
		case 5:
			s.D("PUT");
			break;
		case 6:
			s.D("DELETE");
			break;
		case 7:
			s.D("PATCH");
			break;
		case 8:
			s.D("MOVE");
			break;
		default:
			throw new CpJ(202, "Invalid HTTP action.");
		}
	}

	/// <summary>
	/// Does nothing without an upload stream or for a negative position, which is the -1 that LL
	/// returns when no stream is set.
	/// </summary>
	protected internal void Z(long soL)
	{
		if (L == null || soL < 0) return;
		try
		{
			L.mgg.Seek(soL, SeekOrigin.Begin);
		}
		catch (IOException ex)
		{
			throw new CpJ(612, CpJ.s(ex));
		}
	}

	/// <summary>
	/// Returns -1 when no upload stream is set; a stream that cannot seek is refused because v must
	/// rewind it after hashing.
	/// </summary>
	protected internal long LL()
	{
		if (L == null) {
			return -1;
		}
		else {
			if (!L.vm()) throw new CpJ(612, "Upload stream must support seeking.");
			return L.mgg.Position;
		}

	}

	/// <summary>
	/// Passes TransferredDataLimit to the base pv when oD is true, and 0 otherwise.
	/// </summary>
	protected internal void rq(bool oD)
	{
		this.pv(oD ? this.q : 0);
	}

	/// <summary>
	/// Hashes one source with algorithm s and writes the result to uh, as text through CpX when uf
	/// is set, or as raw bytes otherwise. Sources are checked in this order: the oS buffer, the
	/// file path sp, the upload stream L, the local file, and finally oS2.
	/// </summary>
	protected internal void v(string s, string sp, CpS oS, CpS oS2, bool pf, bool uf, CpY uh)
	{
		try
		{
			// The cached object is reused with Initialize while the algorithm name stays the same,
			// which avoids creating a new one for every call.
			if (hashAlgorithm == null || !s.Equals(hashName))
			{
				if (zalveZo.JJ.M) {
					hashAlgorithm = Qu.G(s, 2);
				}
				// Qu.G receives 3 when UsePlatformHash is set and 1 otherwise.
				if (iti) {
					hashAlgorithm = Qu.G(s, 3);
				}
				else {
					hashAlgorithm = Qu.G(s, 1);
				}
				hashName = s;
			}
			else
			{
				hashAlgorithm.Initialize();
			}
		}
		catch (CryptographicException ex)
		{
			throw new CpJ(2801, ex.Message);
		}
		byte[] hash = null;
		COS file = null;
		try
		{
			if (oS != null)
			{
				hash = hashAlgorithm.ComputeHash(oS.X(), 0, oS.Q());
			}
			else if (sp.Length > 0)
			{
				file = new COI(sp);
				hash = hashAlgorithm.ComputeHash((Stream)file);
			}
			else if (L != null)
			{
				// Remembers the position so the stream is rewound after hashing and can still be
				// uploaded.
				long position = this.LL();
				hash = hashAlgorithm.ComputeHash((Stream)L);
				this.Z(position);
				// With pf set, the stream is closed and detached after hashing.
				if (pf) {
					L.St();
					L = null;
				}
			}
			else if (itb.c() > 0)
			{
				file = new COI(this.J());
				hash = hashAlgorithm.ComputeHash((Stream)file);
			}
			else
			{
				hash = hashAlgorithm.ComputeHash(oS2.X(), 0, oS2.Q());
			}
		}
		catch (Exception ex2)
		{
			throw new CpJ(ex2);
		}
		finally
		{
			// Closes only readers that v itself opened, and ignores errors on close so they cannot
			// replace the hashing result or exception.
			if (file != null)
			{
				try
				{
					file.St();
				}
				catch (Exception) { }
			}
		}
		if (uf)
		{
			uh.D(CpX.st(CpX.s(hash, false)));
			return;
		}
		uh.F();
		uh.oa(hash);
		uh.a();
	}

	/// <summary>
	/// Any one of password, IV or key turns encryption on; l later decides whether to derive the
	/// key or use the given values.
	/// </summary>
	protected internal bool Lv()
	{
		return isy.e() > 0 || isx.e() > 0 || this.S.e() > 0;
	}

	protected internal bool LF()
	{
		return this.compressionMethod > 0;
	}

	/// <summary>
	/// Maps the algorithm index to a Qu cipher name. Blowfish, 3DES, RC2 and RC4 also get a fixed
	/// key size in bits: 448, 192, 128 and 2048. Any index outside 0 to 12 throws 601.
	/// </summary>
	protected internal SymmetricAlgorithm rr(int action)
	{
		try
		{
			switch (action)
			{
			case 0:
				return Qu.p("aes");
			case 1:
				{
					SymmetricAlgorithm alg = Qu.p("blowfish");
					Qu.u(alg, 448);
					return alg;
				}
			case 8:
				{
					SymmetricAlgorithm alg = Qu.p("3des");
					Qu.u(alg, 192);
					return alg;
				}
			case 2:
				return Qu.p("cast5");
			case 3:
				return Qu.p("des");
			case 4:
				return Qu.p("idea");
			case 5:
				{
					SymmetricAlgorithm alg = Qu.p("rc2");
					Qu.u(alg, 128);
					return alg;
				}
			case 6:
				{
					SymmetricAlgorithm alg = Qu.p("rc4");
					Qu.u(alg, 2048);
					return alg;
				}
			case 9:
				return Qu.p("twofish");
			case 7:
				return Qu.p("xxtea");
			case 10:
				return Qu.p("Rijndael");
			case 11:
				return Qu.p("chacha20");
			case 12:
				return Qu.p("salsa20");
			}
			throw new CpJ(601, "Unsupported algorithm");
		}
		catch (CryptographicException ex) {
			throw new CpJ(601, ex.Message);
		}
	}
	
	/// <summary>
	/// Returns the IV length in bytes: 12 for chacha20 (11), 24 for salsa20 (12), and otherwise the
	/// block size divided by 8, so a 128-bit block gives 16.
	/// </summary>
	internal int u(int oiD, int ouL)
	{
		if (oiD == 11)
		{
			return 12;
		}
		else if (oiD == 12)
		{
			return 24;
		} else
		{
			return ouL / 8;
		}
	}

	/// <summary>
	/// Encrypts (mode true) or decrypts iFS into oFS in CBC mode with PKCS7 padding, reading
	/// 262144-byte chunks. Key and IV come from l.
	/// </summary>
	private async Task Transform(COS iFS, COS oFS, bool mode)
	{
		SymmetricAlgorithm algorithm = this.rr(this.isw);
		Qu.C(algorithm, CipherMode.CBC);
		Qu.Y(algorithm, PaddingMode.PKCS7);
		bool streamCipher = this.isw == 6 || isw == 11 || isw == 12;
		CpY key = new CpY();
		CpY iv = new CpY();
		this.l(key, iv);
		try
		{
			Qu.D(algorithm, iv.D());
			Qu.Q(algorithm, key.D());
		}
		catch (CryptographicException)
		{
			throw new CpJ(2801, "Error when generating Key and IV.");
		}
		byte[] buffer = new byte[262144];
		int read = 0;
		CpS output = new CpS();
		CpS pending = new CpS();
		int stage = 0;
		ICryptoTransform cryptoTransform;
		try
		{
			if (mode)
			{
				cryptoTransform = algorithm.CreateEncryptor();
			}
			else
			{
				cryptoTransform = algorithm.CreateDecryptor();
			}
		}
		catch (CryptographicException ex)
		{
			throw new CpJ(ex);
		}
		try
		{
			do
			{
				read = await iFS.SS(buffer);
				if (read > 0)
				{
					output.V();
					// The block size is read on every chunk.
					int blockSize = Qu.J(algorithm) / 8;
					stage = (mode ? 2 : 3);
					pending.e(buffer, read);
					int count;
					if (streamCipher)
					{
						count = pending.Q();
					}
					else
					{
						// A block cipher keeps at least one whole block unprocessed, so
						// TransformFinalBlock still has data to pad or unpad. For example, with
						// 16-byte blocks and 40 bytes pending, count is (40/16 - 1) * 16 = 16 and
						// 24 bytes wait for the next chunk. Stream ciphers process everything at
						// once.
						count = (pending.Q() / blockSize - 1) * blockSize;
					}
					if (count > 0)
					{
						try
						{
							byte[] block = new byte[count];
							int written = cryptoTransform.TransformBlock(pending.D(), 0, count, block, 0);
							output.e(block, written);
						}
						catch (Exception ex2)
						{
							throw new CpJ(CpJ.s(ex2));
						}
						pending.M(count);
					}
					oFS.St(output.D());
				}
			} while (read > 0);
			// stage becomes 3 only after a chunk has been read in decrypt mode, so decrypting
			// empty input throws here, unless the algorithm is RC4.
			if (read <= 0 && ((!mode && stage != 3) && this.isw != 6))
			{
				throw new CpJ("Input cannot be empty.");
			}
			byte[] last;
			try
			{
				last = cryptoTransform.TransformFinalBlock(pending.D(), 0, pending.Q());
			}
			catch (Exception ex3)
			{
				int code = CpJ.B(ex3);
				throw new CpJ(code, CpJ.s(ex3));
			}
			oFS.St(last);
		}
		catch (IOException ex4)
		{
			throw new CpJ(305, "An I/O exception has occurred: " + CpJ.s(ex4));
		}
	}

	/// <summary>
	/// Encrypts (mode true) or decrypts (mode false). When encrypting, filePath is the output and
	/// the input is oFS, then oUl's data, then the local file, compressed first when compression is
	/// on. When decrypting, filePath is the input and the output is the local file or a memory
	/// buffer copied into oUl, decompressed after decryption. Without encryption settings the bytes
	/// are just copied through the compression wrapper.
	/// </summary>
	protected internal async Task e(string filePath, bool mode, CpS oUl, COS oFS)
	{
		// Without oUl a local file is required; this runs before mode is checked.
		if (oUl == null && ((JJ)this).o(J()) == 0) throw new CpJ(508, "Must provide either a file or data to encrypt/decrypt.");
		bool flag = true;
		bool flag2 = true;
		COS input = null;
		COS cos = null;
		COA memOut = null;
		if (mode) {
			try
			{
				cos = new COg(filePath);
			}
			catch (FileNotFoundException ex)
			{
				throw new CpJ(306, "An I/O exception has occurred: " + CpJ.s(ex));
			}
			if (oFS != null) {
				// sk() decides whether the caller's stream is closed in the finally block; inputs
				// opened here are always closed.
				flag = sk();
				input = oFS;
			} else if (oUl != null && oUl.Q() > 0) {
				input = new COE(oUl.D());
			} else {
				try
				{
					input = new COI(J());
				}
				catch (FileNotFoundException ex)
				{
					throw new CpJ(305, "An I/O exception has occurred: " + CpJ.s(ex));
				}
			}
			if (LF()) input = new CJu(input, compressionMethod - 1);
		} else {
			try
			{
				input = new COI(filePath);
			}
			catch (FileNotFoundException ex)
			{
				throw new CpJ(305, "An I/O exception has occurred: " + CpJ.s(ex));
			}
			if (((JJ)this).o(J()) > 0) {
				try
				{
					cos = new COg(J());
				}
				catch (FileNotFoundException ex)
				{
					throw new CpJ(306, "An I/O exception has occurred: " + CpJ.s(ex));
				}
			}
			else {
				cos = memOut = new COA();
			}
			if (LF()) cos = new CJr(cos, compressionMethod - 1);
		}
		try
		{
			if (Lv())
			{
				await Transform(input, cos, mode);
			}
			else
			{
				byte[] buffer = new byte[262144];
				int read = 0;
				while ((read = await input.SS(buffer)) > 0)
				{
					await cos.qm(buffer, 0, read);
				}
			}
		}
		catch (IOException ex)
		{
			throw new CpJ(305, "An I/O exception has occurred: " + CpJ.s(ex));
		}
		finally
		{
			try
			{
				if (flag && input != null)
				{
					input.St();
					input = null;
				}
				if (flag2 && cos != null)
				{
					// When decrypting to memory with no LocalFile, the bytes are copied out of the
					// buffer stream after the decompressor has written its last block on close.
					cos.St();
					cos = null;
					// The in-memory result is copied only after cos.St(), so the final output from
					// the wrappers is included.
					if (memOut != null && !mode && ((JJ)this).o(J()) == 0)
					{
						oUl.s(memOut.o());
					}
				}

			}
			catch (IOException)
			{
				throw new CpJ(304, "Error writing data.");
			}
		}
	}

	/// <summary>
	/// vC passes the output stream it took from the base class. A CJF decrypting wrapper gets Sh
	/// when sk() is false, and any failure becomes error 2801.
	/// </summary>
	private void CompleteDecryption(COS iFS)
	{
		if (iFS != null && iFS is CJF && !this.sk())
		{
			try
			{
				iFS.Sh();
			}
			catch (Exception ex)
			{
				throw new CpJ(ex, 2801, "Error during decryption.");
			}
		}
	}

	/// <summary>
	/// Builds a CBC/PKCS7 decryptor for wrapping a download stream in CJF. Under JJ.M only
	/// algorithm 0, or 8 when YW.YS() is true, is allowed.
	/// </summary>
	protected internal ICryptoTransform Ls()
	{
		CpY key = new CpY();
		CpY iv = new CpY();
		this.l(key, iv);
		if (zalveZo.JJ.M && isw != 0 && (isw != 8 || !YW.YS())) {
			throw new CpJ("FIPS does not support this algorithm.");
		}
		try
		{
			SymmetricAlgorithm algorithm = this.rr(this.isw);
			Qu.C(algorithm, CipherMode.CBC);
			Qu.Y(algorithm, PaddingMode.PKCS7);
			return algorithm.CreateDecryptor(key.D(), iv.D());
		}
		catch (Exception ex)
		{
			throw new CpJ(ex.Message);
		}
	}

	/// <summary>
	/// Fills pW and qW with the key and IV bytes.
	/// </summary>
	protected internal void l(CpY pW, CpY qW)
	{
		// The explicit key and IV are used only when both are set; with just one of them, the
		// password derivation below runs instead.
		if (S.e() > 0 && isx.e() > 0)
		{
			this.B(S.D(), pW);
			this.B(isx.D(), qW);
			return;
		}
		if (zalveZo.JJ.M && this.isz == 0) {
			throw new CpJ(601, "The specified EncryptionPasswordKDF is not FIPS compliant.");
		}
		try
		{
			SymmetricAlgorithm algorithm = this.rr(this.isw);
			int keyLength = Qu.X(algorithm) / 8;
			int ivLength = this.u(this.isw, Qu.J(algorithm));
			byte[] key = new byte[keyLength];
			byte[] iv = new byte[ivLength];
			// Lengths come from the chosen cipher. For example, a 256-bit key with a 128-bit block
			// gives 32 + 16 = 48 derived bytes: the first 32 become the key and the last 16 the
			// IV.
			if (this.isz == 0)
			{
				SE se = new SE();
				se.V(isy.c());
				se.x(10, key, iv, false);
			}
			else if (this.isz == 1)
			{
				// The salt is the SHA-256 of the password itself, so the same password always
				// derives the same key and IV.
				byte[] salt = Qu.n("sha256", isy.D());
				byte[] derived = YW.X("HMACSHA256", this.isy.D(), salt, 1000, keyLength + ivLength);
				Array.Copy(derived, 0, key, 0, key.Length);
				Array.Copy(derived, key.Length, iv, 0, iv.Length);
			}
			pW.J(key);
			qW.J(iv);
		}
		catch (Exception)
		{
				throw new CpJ(2801, "Error when generating Key and IV.");
		}
	}

	/// <summary>
	/// Decodes the key or IV text with nI set to 8. If decoding fails, JJ.biy is stored instead of
	/// throwing.
	/// </summary>
	protected internal void B(byte[] pWData, CpY pW)
	{
		nI codec = new nI(null, bjo);
		codec.M(false);
		codec.o(pWData);
		codec.qy(8);
		try
		{
			codec.g();
		}
		catch (CpJ) {
			pW.J(zalveZo.JJ.biy);
			return;
		}
		pW.J(codec.Q());
	}

	/// <summary>
	/// Called after a download to the local file. When gfc[1].h is 0, the local file's Cpp still
	/// gets cN, and I/O errors become 611.
	/// </summary>
	protected internal void LE()
	{
		if (gfc[1].h == 0)
		{
			try
			{
				new Cpp(J()).cN();
			}
			catch (IOException ex)
			{
				throw new CpJ(611, CpJ.s(ex));
			}
		}
	}

	/// <summary>
	/// Ignores empty paths and swallows every error, so cleanup in o(CpS,bool)'s finally block
	/// cannot hide the original exception.
	/// </summary>
	protected internal void rI(string fp)
	{
		if (fp == null || fp.Length == 0)
		{
			return;
		}
		try
		{
			new Cpp(fp).Z();
		}
		catch (Exception) { }
	}

	/// <summary>
	/// Produces a file name from TempPath through Cpp.u and writes it into pN.
	/// </summary>
	protected internal void ro(CpY pN)
	{
		Cpp cpp = Cpp.u(ith.c());
		string text = cpp.cj();
		pN.D(text);
	}

	/// <summary>
	/// Returns 0 for an empty path instead of touching the file system.
	/// </summary>
	protected internal long rk(string fp)
	{
		if (((JJ)this).o(fp) > 0)
		{
			return new Cpp(fp).ch();
		}
		return 0L;
	}

	/// <summary>
	/// Bytes still to upload: what remains of the stream after its current position, then the local
	/// file size, then the buffer length, or 0.
	/// </summary>
	protected internal long rV(CpS iFS)
	{
		if (L != null) {
			return L.mgg.Length - L.mgg.Position;
		} else if (itb.c() != 0)
		{
			return new Cpp(J()).ch();
		}
		else if (iFS.Q() != 0) return iFS.Q();
		return 0L;
	}

	protected internal void Lm()
	{
		if (itb.c() > 0)
		{
			Cpp cpp = new Cpp(J());
			if (!cpp.e())
			{
				throw new CpJ(611, "Cannot open file \"" + J() + "\" for reading.");
			}
		}
	}

	protected internal void LG()
	{
		if (itb.c() > 0)
		{
			Cpp cpp = new Cpp(J());
			bool exists = cpp.e();
			if (!r && exists && (itg == 0 && (I || A.e() == 0 || this.A.oE("0-"))))
			{
				throw new CpJ(608, "LocalFile exists and Overwrite is set to False.");
			}
		}
	}

	/// <summary>
	/// Builds the Range header value in oM. For example, StartByte 100 with Range "500-999" gives
	/// start 600 and "bytes=600-999". StartByte 100 with no Range gives "bytes=100-". No StartByte
	/// copies the Range after "bytes=". oM is also used as scratch space while parsing.
	/// </summary>
	protected internal void rU(CpY oM)
	{
		oM.F();
		if (itg <= 0 && A.e() > 0)
		{
			oM.D("bytes=");
			oM.o(A.c());
		}
		else if (itg > 0)
		{
			long start = itg;
			long end = -1;
			if (A.e() > 0)
			{
				int dash = A.op('-');
				// A Range with no dash, or starting with "-", cannot be offset by StartByte.
				if (dash <= 0) throw new CpJ(202, "The Range property's value is not formatted correctly.");
				oM.oC(A);
				oM.D(0, dash);
				start += oM.w();
				if (A.e() > dash + 1)
				{
					oM.D(A.oJ(dash + 1));
					end = oM.w();
					if (start >= end) throw new CpJ(202, "The StartByte property must be less than the size of the byte range specified by the Range property.");
				}
			}
			oM.D("bytes=");
			oM.T(start);
			oM.M('-');
			if (end > -1)
			{
				oM.T(end);
			}
		}
	}

	/// <summary>
	/// For a resumed download: plain output calls J(true) when a local file is set. When decryption
	/// applies (fl with Lv) or compression is on, a stream target is refused with 609, and a set
	/// DownloadTempFile leads to J(true).
	/// </summary>
	protected internal void re(bool fl)
	{
		if (itg > 0 || !I && A.e() > 0 && !A.oE("0-"))
		{
			if (!fl || !Lv())
			{
				if (!LF()) {
					if (itb.c() > 0)
					{
						J(true);
					}
					return;
				}
			}
			if (itm != null)
			{
				throw new CpJ(609, "Resuming a download of an encrypted file to a stream is not supported.");
			}
			else
			{
				if (isv.e() > 0)
				{
					J(true);
					return;
				}
			}
		}
	}

	protected internal void rD(bool bW)
	{
		w(bW, -1);
	}

	protected internal void w(bool bW, long oL)
	{
		o(bW, oL, true);
	}

	/// <summary>
	/// Chooses where the response body goes and starts progress tracking for oL bytes when impl is
	/// set. The overwrite check applies only to a local file target.
	/// </summary>
	protected internal void o(bool bW, long oL, bool impl)
	{
		if (this.itm == null && itb.c() > 0)
		{
			LG();
		}
		rq(true);
		// Reads as (bW && Lv()) || LF(): compression alone also needs post-processing.
		if (bW && this.Lv() || LF())
		{
			if (this.itm != null)
			{
				COS cos = this.itm;
				// Decompression is wrapped first and decryption outermost, so incoming bytes are
				// decrypted and then decompressed.
				if (this.LF()) cos = new CJr(cos, this.compressionMethod - 1);
				if (bW && this.Lv()) cos = new CJF(cos, Ls());
				base.n((COS)cos);
			}
			else
			{
				if (this.isv.e() == 0)
				{
					// A generated temp name would not match the earlier partial data, so resuming
					// needs an explicit DownloadTempFile.
					if (itg > 0 || !I && A.e() > 0 && !A.oE("0-")) throw new CpJ(610, "DownloadTempFile must be specified when resuming download of an encrypted file.");

					ro(isv);
				}
				base.Sr(this.isv.c());
			}
		}
		else
		{
			if (this.itm != null) {
				base.n(this.itm);
			}
			else if (this.itb.c() > 0) {
				base.Sr(this.K());
			}
		}
		if (impl) this.rX(oL);
	}

	/// <summary>
	/// Tidies up after a transfer: resets progress, clears the data limit, and detaches targets in
	/// vC.
	/// </summary>
	protected internal void Ln()
	{
		Lc();
		J(false);
		rq(false);
		this.vC();
	}
	
	/// <summary>
	/// Finishes a download. A body kept in memory is copied into oS, and a local file target goes
	/// through LE. When post-processing is needed and a temp file exists, it is decrypted or
	/// decompressed into place.
	/// </summary>
	protected internal async Task o(CpS oS, bool tm)
	{
		if (((!tm && !this.LF()) || this.isv.e() == 0) && this.itm == null) {
			if (itb.c() == 0) {
				rs(oS);
			}
			else {
				LE();
			}
		}
		// The temp file is removed and its path cleared even when e throws, so a later download
		// makes a new one.
		if ((tm || this.LF()) && this.isv.e() > 0)
		{
			try
			{
				await e(isv.c(), false, oS, null);
			}
			finally
			{
				rI(isv.c());
				isv.F();
			}
		}
	}

	/// <summary>
	/// Chooses the upload body in this order: the dir path, the upload stream, then the local file.
	/// Returns true only when none is set.
	/// </summary>
	protected internal async Task<bool> ra(string dir)
	{
		if (((JJ)this).o(dir) > 0)
		{
			((rl)this).i(dir);
		}
		else if (L != null)
		{
			await base.qx(this.L);
		}
		else if (itb.c() > 0)
		{
			((rl)this).i(J());
		}
		else
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads the next piece into dU, of size min(FragmentSize, fileSize - itg). For example, a 25
	/// MiB file with a 10 MiB FragmentSize and itg at 20 MiB gives a 5 MiB piece.
	/// </summary>
	private async Task ReadFragment(COS IS, CpS oS, bool tm, long soL, CpS dU)
	{
		int iRL;
		if (soL - this.itg > this.ita) {
			iRL = this.ita;
		} else {
			iRL = (int)(soL - itg);
		}
		// Stream and file sources are read until the piece is full; a short read throws 611 for a
		// file or 612 for a stream.
		if (this.L != null || tm)
		{
			dU.B(iRL);
			int remaining = iRL;
			while (remaining > 0)
			{
				try
				{
					int count = await IS.qq(dU.X(), iRL - remaining, remaining);
					if (count <= 0) throw new IOException("Unexpected end of data.");
					remaining = remaining - count;
				}
				catch (IOException ex)
				{
					dU.V();
					if (tm) throw new CpJ(611, "Error when reading file: " + CpJ.s(ex));
					throw new CpJ(612, "Error when reading stream: " + CpJ.s(ex));
				}
			}
			return;
		}
		// In-memory data is taken from oS, using itg as the position.
		dU.R(oS.Q((int)itg), iRL);
	}

	/// <summary>
	/// Uploads fileSize bytes in fragments, starting at StartByte, from filePath, the local file,
	/// the upload stream or data. Nothing here or in ReadFragment advances itg, so the loop ends
	/// only if an Iq or mG override moves it forward.
	/// </summary>
	protected internal async Task V(long fileSize, CpS data, string filePath)
	{
		// An empty upload still reports progress at 0 and 100 percent, and ignores errors from
		// those events.
		if (fileSize == 0)
		{
			try
			{
				this.l(0, 0L, 0L, 0);
			}
			catch (Exception) { }
			try
			{
				this.l(0, 0L, 0L, 100);
			}
			catch (Exception) { }
			return;
		}
		bool fromFile = false;
		COI file = null;
		if (((JJ)this).o(filePath) > 0 || L == null && itb.c() > 0)
		{
			string path = ((JJ)this).o(filePath) > 0 ? filePath : J();
			try
			{
				file = new COI(path);
				if (itg > 0) file.Sf(itg);
			}
			catch (Exception)
			{
				if (file != null)
				{
					try
					{
						file.St();
					}
					catch (IOException) { }
				}
				throw new CpJ(611, "Cannot open file \"" + path + "\" for reading.");
			}
			fromFile = true;
		}
		else if (L != null && itg > 0)
		{
			try
			{
				L.Sf(itg);
			}
			catch (Exception)
			{
				throw new CpJ(612, "Could not seek upload stream to StartByte.");
			}
		}
		// Rounds up: 25 MiB with 10 MiB fragments gives 3 fragments, and a StartByte of 10 MiB
		// starts at index 1.
		fragmentCount = (int)(fileSize / ita) + (fileSize % ita == 0 ? 0 : 1);
		fragmentIndex = (int)(itg / ita);
		if (itg < fileSize)
		{
			rp(fileSize);
			try
			{
				try
				{
					CpS fragment = new CpS();
					while (itg < fileSize)
					{
						await ReadFragment(fromFile ? file : L, data, fromFile, fileSize, fragment);
						await Iq(fragment, fileSize);
						fragmentIndex = fragmentIndex + 1;
						bool[] abort = new bool[1];
						// An override may set abort[0] after any fragment to stop the upload with
						// error 606.
						mG(fragmentIndex, fragmentCount, abort);
						if (abort[0])
						{
							throw new CpJ(606, "Upload was aborted by user.");
						}
					}
				}
				catch (CpJ)
				{
					// Closes the file only when the loop throws, then rethrows; the normal close
					// happens after the loop.
					if (fromFile)
					{
						try
						{
							file.St();
						}
						catch (IOException) { }
					}
					throw;
				}
			}
			finally
			{
				// Balances the rp call above, so the nesting depth goes back down.
				Lc();
			}
		}
		// After success StartByte returns to 0, so the next transfer starts from the beginning.
		itg = 0;
		fragmentIndex = fragmentCount = 0;
		// sk() decides whether the caller's upload stream is closed.
		if (L != null && sk())
		{
			try
			{
				L.St();
			}
			catch (Exception ex)
			{
				throw new CpJ(612, "Error when closing stream: " + CpJ.s(ex));
			}
		}
		if (fromFile)
		{
			try
			{
				file.St();
			}
			catch (IOException ex)
			{
				throw new CpJ(611, "Error when closing file: " + CpJ.s(ex));
			}
		}
	}

	/// <summary>
	/// Receives each fragment from V; this default does nothing.
	/// </summary>
	protected internal virtual async Task Iq(CpS fragment, long fileSize)
	{
	}

	/// <summary>
	/// Sets up download progress. A negative theSize leaves the total at -1 for case 3 of
	/// UpdateProgress to fill in. Absolute mode starts the count at StartByte, and relative mode
	/// takes StartByte off the total.
	/// </summary>
	protected internal void rX(long theSize)
	{
		Lc();
		progressOffset = (itc ? itg : 0);
		progressCurrent = 0;
		if (theSize >= 0) {
			progressTotal = theSize;
			if (!itc) progressTotal -= itg;
		}
		progressState = 3;
	}

	/// <summary>
	/// Nested calls only increase the depth. Only the outermost call resets and sets up upload
	/// progress, and each Lc undoes one level.
	/// </summary>
	protected internal void rp(long theSize)
	{
		if (progressDepth == 0)
		{
			Lc();
			progressDepth = progressDepth + 1;
			progressOffset = (itc ? itg : 0);
			progressCurrent = 0;
			progressTotal = theSize;
			if (!itc) progressTotal -= itg;
			progressState = 1;
		}
		else
		{
			progressDepth = progressDepth + 1;
		}
	}

	/// <summary>
	/// For example, offset 0, current 250 and total 1000 give 25. An unknown total gives -1, and a
	/// zero-length transfer reports 100 once it has started.
	/// </summary>
	private int GetProgressPercent()
	{
		long done = progressOffset + progressCurrent;
		if (progressTotal == -1) return -1;
		if (done == 0)
		{
			if (progressTotal == 0 && (progressState == 2 || progressState == 4)) return 100;
			else return 0;
		} else if (done == progressTotal) return 100;
		else return ((int)((double)(done) / progressTotal * 100));
	}

	/// <summary>
	/// Fires when the percent is -1 or 100, or has risen by at least ProgressStep. With a step of 5
	/// and a last value of 20, a new value of 23 is skipped and 25 is reported.
	/// </summary>
	private void ReportProgress(int mode)
	{
		int percent = GetProgressPercent();
		if (!(percent != -1 && percent != 100) || !(percent - progressPercent < itd))
		{
			progressPercent = percent;
			this.l(mode, this.progressOffset + progressCurrent, this.progressTotal, this.progressPercent);
		}
	}

	protected internal void Lc()
	{
		ResetProgress(false);
	}

	/// <summary>
	/// nh forces a full reset whatever the nesting depth.
	/// </summary>
	private void ResetProgress(bool nh)
	{
		progressDepth = progressDepth - 1;
		if (nh || progressDepth <= 0)
		{
			progressDepth = 0;
			progressState = 0;
			progressOffset = progressCurrent = progressTotal = -1;
			progressPercent = -1;
		}
	}

	/// <summary>
	/// op is -1 for a start event, -2 for an end event, and otherwise the byte count from the base
	/// class.
	/// </summary>
	private void UpdateProgress(int mode, long op)
	{
		// Upload states 1 and 2 react only to mode 0, download states 3 and 4 only to mode 1, and
		// the idle state to nothing.
		bool skip = true;
		if (progressState != 0 && (progressState > 2 || mode == 0))
		{
			skip = progressState >= 3 && mode != 1;
		}
		if (skip)
		{
			return;
		}
		switch (progressState)
		{
		case 1:
			try
			{
				ReportProgress(mode);
			}
			finally
			{
				progressState++;
			}
			break;
		case 2:
			if (op == -1)
			{
				return;
			}
			// When an upload fragment ends short of the total, its count is added to the offset,
			// so the next fragment's counts build on it.
			if (op == -2)
			{
				if (progressOffset + progressCurrent == progressTotal)
				{
					op = 0;
				}
				else
				{
					progressOffset += progressCurrent;
					progressCurrent = 0;
					break;
				}
			}
			else if (progressOffset + op > progressTotal)
			{
				op = progressTotal - progressOffset;
			}
			if (op >= 0)
			{
				progressCurrent = op;
			}
			try
			{
				ReportProgress(mode);
			}
			finally
			{
				if (progressOffset + progressCurrent == progressTotal)
				{
					ResetProgress(true);
				}
			}
			break;
		// The download total is filled in lazily: -1 when u() and base.n() both return 2,
		// otherwise gfc[1].h, plus StartByte in absolute mode.
		case 3:
			if (progressTotal < 0)
			{
				if (u() == 2 && base.n() == 2)
				{
					progressTotal = -1;
				}
				else
				{
					progressTotal = gfc[1].h;
					if (itc) progressTotal += itg;
				}
			}
			try
			{
				ReportProgress(mode);
			}
			finally
			{
				progressState++;
			}
			break;
		case 4:
			// An end event with an unknown total closes the tracking without a final report.
			if (op == -2)
			{
				if (progressOffset + progressCurrent == progressTotal)
				{
					op = 0;
				}
				else if (progressTotal == -1)
				{
					ResetProgress(true);
					break;
				}
			}
			if (op >= 0)
			{
				progressCurrent = op;
			}
			try
			{
				ReportProgress(mode);
			}
			finally
			{
				if (progressOffset + progressCurrent == progressTotal)
				{
					ResetProgress(true);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Sends data as text: R encodes it through bjj and passes it to W.
	/// </summary>
	protected internal async Task e(string url, int action, string data)
	{
		await R(url, action, data, true);
	}

	protected internal async Task R(string url, int action, string data, bool flag)
	{
		await W(url, action, bjj.w(data), -1, flag);
	}

	/// <summary>
	/// Takes the output stream before detaching it from the base class, so CompleteDecryption can
	/// still finish it.
	/// </summary>
	protected internal virtual void vC()
	{
		itn.Clear();
		ito.Clear();
		base.Sr("");
		((rl)this).i("");
		COS stream = base.i();
		base.n((COS)null);
		base.y((COS)null);
		CompleteDecryption(stream);
	}

	/// <summary>
	/// Removes a leading UTF-8 BOM: a body EF BB BF 41 is decoded from offset 3 with length 1.
	/// </summary>
	protected internal void rT(CpY oT)
	{
		byte[] body = this.JA();
		if (Cpb.fb(body, ist)) oT.D(bjj.u(body, ist.Length, body.Length - ist.Length));
		else oT.D(bjj.D(body));
	}

	protected internal virtual void Lr()
	{
	}

	protected internal void rs(CpS oS)
	{
		oS.s(this.JA());
	}

	/// <summary>
	/// PATCH and MOVE are sent as action 5, with pg overriding the verb. The finally block clears
	/// the override, even when qP throws.
	/// </summary>
	protected internal async Task p(int action, bool readResponse)
	{
		CpJ error = null;
		try
		{
			if (action == 7)
			{
				pg("PATCH");
				action = 5;
			}
			else if (action == 8)
			{
				pg("MOVE");
				action = 5;
			}
			await qP(action);
		}
		catch (CpJ ex)
		{
			error = ex;
		}
		finally
		{
			pg("");
		}
		CpY body = new CpY();
		// A failure still reads the body so vL can inspect it. For a HEAD request (3), Lr runs
		// before the error is rethrown.
		if (error != null)
		{
			rT(body);
			if (body.e() > 0 && error.c() != 301 && error.c() != 201)
			{
				await vL(body);
				throw error;
			}
			if (action == 3)
			{
				Lr();
			}
			throw error;
		}
		if (readResponse)
		{
			rT(body);
			await vP(body);
		}
	}

	private void AppendRequest(CpY oR)
	{
		if (!this.CF()) throw new CpJ(602, "You must set TransferredRequest to ON first.");
		oR.o((fjx != null ? CpX.si(fjx) : "") + CpX.si(fjy.X()));
	}

	private void AppendResponse(CpY oR)
	{
		if (!this.CF()) throw new CpJ(602, "You must set TransferredRequest to ON first.");
		oR.o(this.JC() + "\r\n" + this.JE() + "\r\n" + CpX.st(this.JA()));
	}

	protected internal string rN(string name)
	{
		Cpm headers = this.JY();
		for (int index = 0; index < headers.Count; index++)
		{
			mm header = (mm)headers[index];
			if (header.l(name)) return header.R();
		}
		return "";
	}

	/// <summary>
	/// Records raw traffic only when CF() is true; itp adds banners around it. Errors are swallowed
	/// so recording cannot fail a transfer.
	/// </summary>
	protected internal void LU()
	{
		if (!this.CF()) return;
		try
		{
			if (itp) ite.o("*********BEGIN REQUEST*********\r\n");
			AppendRequest(ite);
			if (itp)
			{
				ite.o("\r\n*********END REQUEST*********\r\n");
				itf.o("*********BEGIN RESPONSE*********\r\n");
			}
			AppendResponse(itf);
			if (itp) itf.o("\r\n*********END RESPONSE*********\r\n");
		}
		catch (Exception) { }
	}

	protected internal void Ld()
	{
		ite.F();
		itf.F();
	}

	/// <summary>
	/// Always appends, so Q("a","1") followed by Q("a","2") keeps two items, while the same calls
	/// through D leave one item with value "2".
	/// </summary>
	protected internal void Q(string t, string v)
	{
		this.u(this.itn, t, v, true);
	}

	protected internal void g(string t, string v)
	{
		if (v != null && ((JJ)this).o(v) > 0)
		{
			Q(t, v);
		}
	}

	protected internal void i(string t, int v)
	{
		CKJ item = new CKJ();
		item.y(t);
		item.K(v);
		AddItem(ito, item, false);
	}
	
	protected internal void D(string t, string v)
	{
		this.u(this.ito, t, v, false);
	}

	protected internal void u(Cpm a, string t, string v, bool al)
	{
		CKJ item = new CKJ();
		item.y(t);
		item.M(v);
		AddItem(a, item, al);
	}

	/// <summary>
	/// Items with an empty name are dropped. With alw the lookup is skipped and the item is always
	/// added.
	/// </summary>
	private void AddItem(Cpm a, CKJ oKJ, bool alw)
	{
		if (((JJ)this).o(oKJ.X()) == 0) return;
		int index;
		if (alw) index = -1; else index = ee(a, oKJ.X());
		if (index >= 0)
		{
			((CKJ)a[index]).M(oKJ.J());
		}
		else
		{
			a.Add(oKJ);
		}
	}

	protected internal void a(bool bl, string t, int v)
	{
		if (bl) i(t, v);
	}

	protected internal void X(bool bl, string t, string v)
	{
		if (bl) this.D(t, v);
	}

	protected internal void T(string t, string v)
	{
		X(v != null && ((JJ)this).o(v) > 0, t, v);
	}

	protected internal bool ev(Cpm a, string t)
	{
		return (ee(a, t) >= 0);
	}

	/// <summary>
	/// Returns the first index whose name compares equal through k, or -1.
	/// </summary>
	protected internal int ee(Cpm a, string t)
	{
		for (int i = 0; i < a.Count; i++)
		{
			CKJ item = (CKJ)a[i];
			if (k(t, item.X()) == 0)
			{
				return i;
			}
		}
		return -1;
	}

	protected internal void eS(Cpm a, string t)
	{
		int index = ee(a, t);
		if (index >= 0) a.RemoveAt(index);
	}

	protected internal void p(string t, string v, CpA ary)
	{
		x(t, v, ary, true, false, false);
	}

	/// <summary>
	/// Clears ary and refills it with the pieces Cpg yields for t and v. With bWU each piece goes
	/// through B, and empty ones are skipped unless alW is set. Unless uaf is set, values already
	/// present are not added again.
	/// </summary>
	protected internal void x(string t, string v, CpA ary, bool bWU, bool alW, bool uaf)
	{
		// An empty t returns before ary is cleared, so its contents stay as they were.
		if (((JJ)this).o(t) == 0) return;
		Cpg cpg = new Cpg(t, v, false);
		cpg.s(!alW);
		ary.R();
		CpY oLB = new CpY();
		while (cpg.l())
		{
			oLB.D(cpg.R());
			if (bWU)
			{
				oLB.B();
				if (!alW && oLB.e() == 0)
				{
					continue;
				}
			}
			if (!uaf && ary.H(oLB.c()) >= 0) {
			} else {
				ary.y(oLB.c());
			}
		}
	}

	protected internal void eR(string v, string e)
	{
		F(v, e, false);
	}

	/// <summary>
	/// A null or empty value throws 604 when iRE is set and 202 otherwise, with e as the message.
	/// </summary>
	protected internal void F(string v, string e, bool iRE)
	{
		if (v == null || ((JJ)this).o(v) == 0) throw new CpJ(iRE ? 604 : 202, e);
	}

	/// <summary>
	/// The end event is forwarded before progress handles it as op -2.
	/// </summary>
	public override void kb(int st)
	{
		if (component != null) component.FireEndTransfer(st);
		UpdateProgress(st, -2);
	}

	public override void m(int errorCode, string description)
	{
		if (component != null) component.FireError(errorCode, description);
	}

	/// <summary>
	/// Override hook called after each upload fragment; setting pIX[0] to true aborts V.
	/// </summary>
	public virtual void mG(int pIS, int pIT, bool[] pIX)
	{
	}

	public override void O(string o, string f)
	{
		if (component != null) component.FireHeader(o, f);
	}

	public override void N(int lst, string t, string m)
	{
		if (component != null) component.FireLog(lst, t, m);
	}

	public void l(int st, long loL, long toL, int tAE) {
		if (component != null) component.FireProgress(st, loL, toL, tAE);
	}

	public override void kO(int st)
	{
		if (component != null) component.FireStartTransfer(st);
		UpdateProgress(st, -1);
	}

	/// <summary>
	/// The base K() value becomes the progress byte count for the active state.
	/// </summary>
	public override void P(int d, long loL, int byL, byte[] ab)
	{
		if (this.allowTransferEventOnly) {
			JI();
		}
		if (component != null) component.FireTransfer(d, loL, byL, ab);
		UpdateProgress(d, base.K());
	}

}// end of class CJW
}// end of namespace zalveZo
