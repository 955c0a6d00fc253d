/*
 * Windows certificate, key and SSPI security-context services are reached through P/Invoke
 * declarations and thin wrappers that pick between schannel.dll/ANSI and security.dll/Unicode
 * entry points, using a flag computed once from the OS platform. Managed helpers build on these.
 * One parses an in-memory RSA key blob into byte arrays. Another reads a PEM-wrapped RSA private
 * key from bytes or a file, decrypting it when its headers say it is encrypted, with a key derived
 * from the password by repeated MD5 hashing. The rest open certificate stores by name, file or
 * in-memory bytes. Each instance keeps one store handle, which its finalizer releases through the
 * same replace-and-close path used at run time.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web.Security.AntiXss;
using System.Windows.Forms;
using nsoftware.core.j2cs;
using nsoftware.Sys.Internal.Private;

namespace nsoftware.core {
	internal partial class ibq42c0 {
		/// <summary>
		/// Security package name kept as a string constant, beside the integer flags and codes that
		/// follow.
		/// </summary>
		internal const string uv = "Microsoft Unified Security Protocol Provider";

		/// <summary>
		/// Small sequential codes 0, 1 and 2.
		/// </summary>
		internal const int uw = 0;

		internal const int ux = 1;

		internal const int uy = 2;

		/// <summary>
		/// Descending powers of two from 128 down to 1. k and l share the value 2, so a test
		/// against either matches the same bit.
		/// </summary>
		internal const int uz = 128;

		internal const int va = 64;

		internal const int g = 32;

		internal const int h = 16;

		internal const int i = 8;

		internal const int j = 4;

		internal const int k = 2;

		internal const int l = 2;

		internal const int m = 1;

		/// <summary>
		/// Sequential codes 0 to 4, followed by a separate 1/2 pair.
		/// </summary>
		internal const int n = 0;

		internal const int o = 1;

		internal const int p = 2;

		internal const int q = 3;

		internal const int r = 4;

		internal const int s = 1;

		internal const int t = 2;

		/// <summary>
		/// Single bits 16, 65536 (bit 16) and 131072 (bit 17). Callers can OR them together without
		/// overlap.
		/// </summary>
		internal const int u = 16;

		internal const int v = 65536;

		internal const int w = 131072;

		internal const int x = 1;

		/// <summary>
		/// z is y plus one (65536 + 1), so z carries both the y bit and the low bit.
		/// </summary>
		internal const int y = 65536;

		internal const int z = 65537;

		/// <summary>
		/// Bit flags 1, 2, 4 and 8, plus 32768 (bit 15), which is clear of the low four.
		/// </summary>
		internal const int aa = 1;

		internal const int ab = 2;

		internal const int ac = 4;

		internal const int ad = 8;

		internal const int ae = 32768;

		internal const int af = 1;

		internal const int ag = 2;

		internal const int ah = 4;

		/// <summary>
		/// Codes 1 and then 6 through 11, with 2 to 5 skipped.
		/// </summary>
		internal const int ai = 1;

		internal const int aj = 6;

		internal const int ak = 7;

		internal const int al = 8;

		internal const int am = 9;

		internal const int an = 10;

		internal const int ao = 11;

		/// <summary>
		/// Dotted object-identifier strings. ap is the shared root, and each later string extends a
		/// shorter one by one or more numeric components. Identifiers must be compared as whole
		/// strings, because a prefix match would also hit its longer children.
		/// </summary>
		internal const string ap = "1.2.840.113549";

		internal const string aq = "1.2.840.113549.1";

		internal const string ar = "1.2.840.113549.2";

		internal const string @as = "1.2.840.113549.3";

		internal const string at = "1.2.840.113549.1.1";

		internal const string au = "1.2.840.113549.1.2";

		internal const string av = "1.2.840.113549.1.3";

		internal const string aw = "1.2.840.113549.1.4";

		internal const string ax = "1.2.840.113549.1.5";

		internal const string ay = "1.2.840.113549.1.6";

		internal const string az = "1.2.840.113549.1.7";

		internal const string a0 = "1.2.840.113549.1.8";

		internal const string a1 = "1.2.840.113549.1.9";

		internal const string a2 = "1.2.840.113549.1.10";

		internal const string a3 = "1.2.840.113549.1.12";

		internal const string a4 = "1.2.840.113549.1.1.1";

		internal const string a5 = "1.2.840.113549.1.1.2";

		internal const string a6 = "1.2.840.113549.1.1.3";

		internal const string a7 = "1.2.840.113549.1.1.4";

		internal const string a8 = "1.2.840.113549.1.1.5";

		internal const string a9 = "1.2.840.113549.1.1.6";

		internal const string ba = "1.2.840.113549.1.3.1";

		internal const string bb = "1.2.840.113549.1.7.1";

		internal const string bc = "1.2.840.113549.1.7.2";

		internal const string bd = "1.2.840.113549.1.7.3";

		internal const string be = "1.2.840.113549.1.7.4";

		internal const string bf = "1.2.840.113549.1.7.5";

		internal const string bg = "1.2.840.113549.1.7.5";

		internal const string bh = "1.2.840.113549.1.7.6";

		internal const string bi = "1.2.840.113549.1.9.1";

		internal const string bj = "1.2.840.113549.1.9.2";

		internal const string bk = "1.2.840.113549.1.9.3";

		internal const string bl = "1.2.840.113549.1.9.4";

		internal const string bm = "1.2.840.113549.1.9.5";

		internal const string bn = "1.2.840.113549.1.9.6";

		internal const string bo = "1.2.840.113549.1.9.7";

		internal const string bp = "1.2.840.113549.1.9.8";

		internal const string bq = "1.2.840.113549.1.9.9";

		internal const string br = "1.2.840.113549.1.9.14";

		internal const string bs = "1.2.840.113549.1.9.15";

		internal const string bt = "1.2.840.113549.1.9.15.1";

		internal const string bu = "1.2.840.113549.1.9.16.3";

		internal const string bv = "1.2.840.113549.1.9.16.3.5";

		internal const string bw = "1.2.840.113549.1.9.16.3.6";

		internal const string bx = "1.2.840.113549.1.9.16.3.7";

		internal const string by = "1.2.840.113549.2.2";

		internal const string bz = "1.2.840.113549.2.4";

		internal const string b0 = "1.2.840.113549.2.5";

		internal const string b1 = "1.2.840.113549.3.2";

		internal const string b2 = "1.2.840.113549.3.4";

		internal const string b3 = "1.2.840.113549.3.7";

		internal const string b4 = "1.2.840.113549.3.9";

		/// <summary>
		/// Identifier strings under two further roots, each listed first and followed by its longer
		/// children.
		/// </summary>
		internal const string b5 = "1.2.840.10046";

		internal const string b6 = "1.2.840.10046.2.1";

		internal const string b7 = "1.2.840.10040";

		internal const string b8 = "1.2.840.10040.4.1";

		internal const string b9 = "1.2.840.10040.4.3";

		/// <summary>
		/// Codes running from 1 to 16. Several names share a value (ch/ci, ck/cl, co/cp, cq/cr,
		/// cs/ct, cu/cv), so a switch cannot list both names of a pair as separate cases.
		/// </summary>
		internal const int ca = 1;

		internal const int cb = 2;

		internal const int cc = 3;

		internal const int cd = 4;

		internal const int ce = 5;

		internal const int cf = 6;

		internal const int cg = 7;

		internal const int ch = 8;

		internal const int ci = 8;

		internal const int cj = 9;

		internal const int ck = 10;

		internal const int cl = 10;

		internal const int cm = 11;

		internal const int cn = 12;

		internal const int co = 13;

		internal const int cp = 13;

		internal const int cq = 14;

		internal const int cr = 14;

		internal const int cs = 15;

		internal const int ct = 15;

		internal const int cu = 16;

		internal const int cv = 16;

		/// <summary>
		/// Path-style prefixes ending in a backslash. Anything appended to them becomes a child
		/// segment of the prefix.
		/// </summary>
		internal const string cw = "LOCAL_MACHINE\\";

		internal const string cx = "PFX\\";

		internal const int cy = 3;

		internal const int cz = 4;

		internal const int c0 = 1;

		internal const int c1 = 2;

		/// <summary>
		/// Sequential codes 0 to 8, then a second run from 1 to 7.
		/// </summary>
		internal const int c2 = 0;

		internal const int c3 = 1;

		internal const int c4 = 2;

		internal const int c5 = 3;

		internal const int c6 = 4;

		internal const int c7 = 5;

		internal const int c8 = 6;

		internal const int c9 = 7;

		internal const int da = 8;

		internal const int db = 1;

		internal const int dc = 2;

		internal const int dd = 3;

		internal const int de = 4;

		internal const int df = 5;

		internal const int dg = 6;

		internal const int dh = 7;

		internal const int di = 1;

		internal const int dj = 2;

		internal const int dk = 4;

		internal const int dl = 8;

		internal const int dm = 16;

		internal const int dn = 64;

		internal const int @do = 16;

		internal const int dp = 64;

		internal const int dq = 128;

		internal const int dr = 256;

		internal const int ds = 512;

		internal const int dt = 1024;

		internal const int du = 2048;

		internal const int dv = 4096;

		internal const int dw = 8192;

		/// <summary>
		/// Unsigned single-bit flags 1, 2 and 4. d0 equals 0xFFFF0000, a mask over the upper 16
		/// bits of a 32-bit value.
		/// </summary>
		internal const uint dx = 1u;

		internal const uint dy = 2u;

		internal const uint dz = 4u;

		internal const uint d0 = 4294901760u;

		internal const int d1 = 1;

		internal const int d2 = 2;

		internal const int d3 = 1;

		internal const int d4 = 2;

		internal const int d5 = 3;

		internal const int d6 = 4;

		internal const int d7 = 4;

		internal const int d8 = 0;

		internal const int d9 = 67108864;

		internal const int ea = 7;

		internal const int eb = 16;

		internal const int ec = 0;

		internal const int ed = 2;

		internal const int ee = 7;

		internal const int ef = 8;

		internal const int eg = 0;

		/// <summary>
		/// In hexadecimal these are 0x20007, 0x70007 and 0x80007. Each keeps 7 in its low 16 bits
		/// and differs only in its upper half.
		/// </summary>
		internal const int eh = 131079;

		internal const int ei = 458759;

		internal const int ej = 524295;

		internal const int ek = 2;

		internal const int el = 6;

		internal const int em = 1;

		internal const int en = 2;

		internal const int eo = 4;

		/// <summary>
		/// Bit flags from 16 up to 32768, not in numeric order. Each has exactly one bit set, so
		/// they can be combined freely.
		/// </summary>
		internal const int ep = 16;

		internal const int eq = 64;

		internal const int er = 128;

		internal const int es = 256;

		internal const int et = 512;

		internal const int eu = 1024;

		internal const int ev = 2048;

		internal const int ew = 32768;

		internal const int ex = 16384;

		internal const int ey = 8192;

		internal const int ez = 4096;

		/// <summary>
		/// A second set of single-bit flags from 2 to 4096.
		/// </summary>
		internal const int e0 = 2;

		internal const int e1 = 4;

		internal const int e2 = 8;

		internal const int e3 = 16;

		internal const int e4 = 32;

		internal const int e5 = 64;

		internal const int e6 = 256;

		internal const int e7 = 512;

		internal const int e8 = 1024;

		internal const int e9 = 2048;

		internal const int fa = 4096;

		internal const int fb = 4;

		internal const int fc = 0;

		internal const int fd = 1;

		internal const int fe = 2;

		internal const int ff = 1;

		internal const int fg = 2;

		internal const int fh = 3;

		internal const int fi = 0;

		internal const int fj = 0;

		internal const int fk = 1;

		internal const int fl = 2;

		internal const int fm = 5;

		internal const int fn = 6;

		internal const int fo = 7;

		internal const int fp = 4;

		/// <summary>
		/// Bit flags 1 to 32 and then 256 to 131072, with the bits between 64 and 128 left unused.
		/// </summary>
		internal const int fq = 1;

		internal const int fr = 2;

		internal const int fs = 4;

		internal const int ft = 8;

		internal const int fu = 16;

		internal const int fv = 32;

		internal const int fw = 256;

		internal const int fx = 512;

		internal const int fy = 1024;

		internal const int fz = 2048;

		internal const int f0 = 32768;

		internal const int f1 = 65536;

		internal const int f2 = 131072;

		internal const int f3 = 4;

		internal const int f4 = 8;

		internal const int f5 = 16;

		internal const int f6 = 256;

		internal const int f7 = 16384;

		internal const int f8 = 32768;

		internal const int f9 = 16;

		/// <summary>
		/// Unsigned status values. Those above 2^31 are written as uint because they would be
		/// negative as int.
		/// </summary>
		internal const uint ga = 0u;

		internal const uint gb = 1359u;

		internal const uint gc = 2148074264u;

		internal const uint gd = 2148074263u;

		internal const uint ge = 2148074274u;

		internal const uint gf = 2148074272u;

		internal const uint gg = 590610u;

		internal const uint gh = 590624u;

		internal const uint gi = 590615u;

		internal const uint gj = 590625u;

		internal const uint gk = 83u;

		internal const uint gl = 90u;

		internal const int gm = 1;

		internal const int gn = 2;

		internal const int go = 3;

		internal const uint gp = 4u;

		internal const uint gq = 536870912u;

		internal const uint gr = 1u;

		internal const uint gs = 2u;

		internal const uint gt = 1u;

		internal const uint gu = 2u;

		internal const uint gv = 3u;

		internal const uint gw = 4u;

		internal const uint gx = 8u;

		/// <summary>
		/// Several values here are unions of earlier ones. For example, gy = gw | gx (4 + 8), g1 =
		/// gz | g0 (16 + 32), g4 = g2 | g3 (64 + 128) and g7 = 16 + 32 + 64 + 128.
		/// </summary>
		internal const uint gy = 12u;

		internal const uint gz = 16u;

		internal const uint g0 = 32u;

		internal const uint g1 = 48u;

		internal const uint g2 = 64u;

		internal const uint g3 = 128u;

		internal const uint g4 = 192u;

		internal const uint g5 = 160u;

		internal const uint g6 = 80u;

		internal const uint g7 = 240u;

		/// <summary>
		/// g8 is bit 30 and g9 is bit 31, so ha = g8 | g9 covers the top two bits.
		/// </summary>
		internal const uint g8 = 1073741824u;

		internal const uint g9 = 2147483648u;

		internal const uint ha = 3221225472u;

		/// <summary>
		/// 16-bit values. hb to he are multiples of 8192 and hg to hj are multiples of 512, so they
		/// occupy separate bit ranges of a ushort.
		/// </summary>
		internal const ushort hb = 8192;

		internal const ushort hc = 24576;

		internal const ushort hd = 32768;

		internal const ushort he = 40960;

		internal const ushort hf = 0;

		internal const ushort hg = 1024;

		internal const ushort hh = 1536;

		internal const ushort hi = 2048;

		internal const ushort hj = 2560;

		internal const ushort hk = 0;

		internal const ushort hl = 2;

		internal const ushort hm = 2;

		internal const ushort hn = 1;

		internal const ushort ho = 1;

		internal const ushort hp = 3;

		internal const ushort hq = 12;

		internal const ushort hr = 10;

		internal const ushort hs = 3;

		internal const ushort ht = 4;

		internal const ushort hu = 4;

		internal const ushort hv = 43524;

		internal const ushort hw = 41984;

		internal const ushort hx = 9216;

		internal const ushort hy = 43522;

		internal const ushort hz = 32771;

		internal const ushort h0 = 32772;

		internal const ushort h1 = 26113;

		internal const ushort h2 = 26115;

		internal const ushort h3 = 26114;

		internal const ushort h4 = 26625;

		internal const ushort h5 = 26124;

		internal const ushort h6 = 26122;

		/// <summary>
		/// h7 equals 0xF0000000, a mask over the top four bits of a 32-bit value.
		/// </summary>
		internal const uint h7 = 4026531840u;

		internal const uint h8 = 8u;

		internal const uint h9 = 16u;

		internal const uint ia = 32u;

		internal const uint ib = 64u;

		internal const uint ic = 1u;

		internal const uint id = 2u;

		internal const uint ie = 3u;

		internal const uint @if = 4u;

		internal const uint ig = 1u;

		internal const uint ih = 2u;

		internal const uint ii = 3u;

		internal const uint ij = 4u;

		internal const uint ik = 5u;

		internal const uint il = 6u;

		internal const uint im = 7u;

		internal const uint @in = 8u;

		internal const uint io = 9u;

		internal const uint ip = 10u;

		internal const uint iq = 11u;

		internal const uint ir = 12u;

		internal const uint @is = 13u;

		internal const uint it = 14u;

		internal const uint iu = 15u;

		internal const uint iv = 1u;

		internal const uint iw = 2u;

		/// <summary>
		/// Library names. The DllImport attributes below repeat them as literals, so renaming a
		/// library means editing both places.
		/// </summary>
		internal const string ix = "crypt32.dll";

		internal const string iy = "schannel.dll";

		internal const string iz = "security.dll";

		internal const string i0 = "advapi32.dll";

		/// <summary>
		/// Computed once at type load: true when the platform is not Win32NT. Every wrapper below
		/// uses it to route to the schannel.dll or ANSI entry point when true, and to the
		/// security.dll or Unicode one otherwise.
		/// </summary>
		private static bool i1 = !(Environment.OSVersion.Platform == PlatformID.Win32NT);

		/// <summary>
		/// Store handle retained by this instance. b(IntPtr) never closes it, and a(IntPtr, bool)
		/// replaces it.
		/// </summary>
		private IntPtr i2;

		/// <summary>
		/// Captures DateTime.Now.Ticks once, when the type is initialized.
		/// </summary>
		private static long i3 = DateTime.Now.Ticks;

		private static object i4 = new object();

		/// <summary>
		/// Same native entry point bound from two libraries under different overload names (f and e
		/// here). The wrapper a(ibq42bh) selects between them with i1.
		/// </summary>
		[DllImport("schannel.dll", EntryPoint = "DeleteSecurityContext")]
		internal static extern int f(ibq42bh context);

		[DllImport("security.dll", EntryPoint = "DeleteSecurityContext")]
		internal static extern int e(ibq42bh context);

		/// <summary>
		/// FreeContextBuffer bound from both libraries. The wrapper a(void*) chooses which one to
		/// call.
		/// </summary>
		[DllImport("schannel.dll", EntryPoint = "FreeContextBuffer")]
		internal unsafe static extern int c(void* buffer);

		[DllImport("security.dll", EntryPoint = "FreeContextBuffer")]
		internal unsafe static extern int b(void* buffer);

		[DllImport("schannel.dll", EntryPoint = "QueryContextAttributes")]
		internal unsafe static extern int c(ibq42bh context, uint attribute, void* buffer);

		[DllImport("security.dll", EntryPoint = "QueryContextAttributes")]
		internal unsafe static extern int b(ibq42bh context, uint attribute, void* buffer);

		/// <summary>
		/// On the schannel.dll path, message unprotect and protect bind to UnsealMessage and
		/// SealMessage. The security.dll counterparts below bind to DecryptMessage and
		/// EncryptMessage with the same parameter lists.
		/// </summary>
		[DllImport("schannel.dll", EntryPoint = "UnsealMessage")]
		internal unsafe static extern int c(ibq42bh context, void* message, uint sequence, int* qualityOfProtection);

		[DllImport("schannel.dll", EntryPoint = "SealMessage")]
		internal unsafe static extern int c(ibq42bh context, uint qualityOfProtection, void* message, uint sequence);

		[DllImport("security.dll", EntryPoint = "DecryptMessage")]
		internal unsafe static extern int b(ibq42bh context, void* message, uint sequence, int* qualityOfProtection);

		[DllImport("security.dll", EntryPoint = "EncryptMessage")]
		internal unsafe static extern int b(ibq42bh context, uint qualityOfProtection, void* message, uint sequence);

		[DllImport("schannel.dll", EntryPoint = "ApplyControlToken")]
		internal static extern int c(ibq42bh context, ref ibq42bz input);

		[DllImport("security.dll", EntryPoint = "ApplyControlToken")]
		internal static extern int b(ibq42bh context, ref ibq42bz input);

		/// <summary>
		/// Certificate-context lifetime calls. A context created or duplicated through these must
		/// be released with CertFreeCertificateContext, as the instance method a(ref ibq42b2*,
		/// byte[]) does before replacing one.
		/// </summary>
		[DllImport("crypt32.dll", EntryPoint = "CertDuplicateCertificateContext")]
		internal static extern IntPtr CertDuplicateCertificateContext(IntPtr certContext);

		[DllImport("crypt32.dll", EntryPoint = "CertFreeCertificateContext")]
		internal static extern int CertFreeCertificateContext(IntPtr certContext);

		[DllImport("crypt32.dll", EntryPoint = "CertCloseStore")]
		internal static extern bool CertCloseStore(IntPtr store, int flags);

		[DllImport("crypt32.dll", EntryPoint = "CertNameToStr", CharSet = CharSet.Unicode)]
		internal unsafe static extern int CertNameToStr(int encodingType, ref ibq42ch name, uint stringType, char* output, int outputLength);

		[DllImport("crypt32.dll", EntryPoint = "CertFindCertificateInStore")]
		internal static extern IntPtr CertFindCertificateInStore(IntPtr store, int encodingType, int findFlags, int findType, IntPtr findPara, IntPtr previousContext);

		[DllImport("crypt32.dll", EntryPoint = "CertStrToName", CharSet = CharSet.Unicode)]
		internal static extern bool CertStrToName(int encodingType, string name, int stringType, IntPtr reserved, IntPtr encoded, ref int encodedLength, IntPtr error);

		/// <summary>
		/// ANSI and wide variants of the system-store opener. The wrapper a(IntPtr, string) picks
		/// one with i1.
		/// </summary>
		[DllImport("crypt32.dll", EntryPoint = "CertOpenSystemStoreA")]
		internal static extern IntPtr CertOpenSystemStoreA(IntPtr provider, string storeName);

		[DllImport("crypt32.dll", EntryPoint = "CertOpenSystemStoreW", CharSet = CharSet.Auto)]
		internal static extern IntPtr CertOpenSystemStoreW(IntPtr provider, string storeName);

		[DllImport("crypt32.dll", EntryPoint = "CertOpenStore", CharSet = CharSet.Unicode)]
		internal static extern unsafe IntPtr CertOpenStore(int storeProvider, int encodingType, IntPtr cryptProvider, int flags, void* para);

		[DllImport("crypt32.dll", EntryPoint = "CertOpenSystemStore", CharSet = CharSet.Unicode)]
		internal static extern IntPtr CertOpenSystemStore(int provider, string storeName);

		[DllImport("crypt32.dll", EntryPoint = "PFXImportCertStore", CharSet = CharSet.Auto)]
		internal unsafe static extern IntPtr PFXImportCertStore(void* pfx, string password, uint flags);

		[DllImport("crypt32.dll", EntryPoint = "PFXExportCertStore", CharSet = CharSet.Auto)]
		internal unsafe static extern bool PFXExportCertStore(IntPtr store, void* pfx, string password, uint flags);

		[DllImport("crypt32.dll", EntryPoint = "CertSaveStore", CharSet = CharSet.Auto)]
		internal unsafe static extern bool CertSaveStore(IntPtr store, int encodingType, int saveAs, int saveTo, void* saveToPara, int flags);

		[DllImport("crypt32.dll", EntryPoint = "CertVerifyCertificateChainPolicy")]
		internal unsafe static extern bool CertVerifyCertificateChainPolicy(void* policyOid, void* chainContext, void* policyPara, void* policyStatus);

		[DllImport("crypt32.dll", EntryPoint = "CertVerifyTimeValidity")]
		internal unsafe static extern int CertVerifyTimeValidity(ibq42gi* time, ibq42gb* certInfo);

		[DllImport("crypt32.dll", EntryPoint = "CertDeleteCertificateFromStore")]
		internal static extern bool CertDeleteCertificateFromStore(IntPtr certContext);

		[DllImport("crypt32.dll", EntryPoint = "CertGetCertificateChain")]
		internal unsafe static extern int CertGetCertificateChain(IntPtr chainEngine, ibq42b2* certContext, IntPtr time, void* additionalStore, void* chainPara, int flags, IntPtr reserved, ref ibq42ay* chainContext);

		[DllImport("crypt32.dll", EntryPoint = "CertFreeCertificateChain")]
		internal static extern void CertFreeCertificateChain(IntPtr chainContext);

		[DllImport("crypt32.dll", EntryPoint = "CertEnumSystemStore")]
		internal static extern bool CertEnumSystemStore(int flags, IntPtr storeLocationPara, IntPtr argument, ibq42c0.ja callback);

		[DllImport("crypt32.dll", EntryPoint = "CertGetPublicKeyLength")]
		internal static extern int CertGetPublicKeyLength(int encodingType, IntPtr publicKey);

		[DllImport("crypt32.dll", EntryPoint = "CertGetIntendedKeyUsage")]
		internal static extern bool CertGetIntendedKeyUsage(int encodingType, IntPtr certInfo, ref short keyUsage, int keyUsageLength);

		[DllImport("crypt32.dll", EntryPoint = "CertCreateCertificateContext")]
		internal unsafe static extern IntPtr CertCreateCertificateContext(int encodingType, void* encoded, int encodedLength);

		[DllImport("crypt32.dll", EntryPoint = "CertGetCertificateContextProperty")]
		internal static extern bool CertGetCertificateContextProperty(IntPtr certContext, int propertyId, IntPtr data, ref int dataLength);

		/// <summary>
		/// Second binding of CertGetCertificateContextProperty that types the output buffer as
		/// ibq42at* instead of IntPtr.
		/// </summary>
		[DllImport("crypt32.dll", EntryPoint = "CertGetCertificateContextProperty")]
		internal unsafe static extern bool a(IntPtr certContext, int propertyId, ibq42at* data, ref int dataLength);

		/// <summary>
		/// ANSI and wide CryptAcquireContext bindings. The wrapper a(ref IntPtr, ...) chooses
		/// between them.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextA")]
		internal static extern bool CryptAcquireContextA(ref IntPtr provider, string container, string providerName, uint providerType, uint flags);

		[DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", CharSet = CharSet.Auto)]
		internal static extern bool CryptAcquireContextW(ref IntPtr provider, string container, string providerName, uint providerType, uint flags);

		[DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext")]
		internal static extern bool CryptReleaseContext(IntPtr provider, uint flags);

		[DllImport("advapi32.dll", EntryPoint = "CryptGenKey")]
		internal static extern bool CryptGenKey(IntPtr provider, int algorithm, uint flags, ref IntPtr key);

		[DllImport("advapi32.dll", EntryPoint = "CryptDestroyKey")]
		internal static extern bool CryptDestroyKey(IntPtr key);

		[DllImport("crypt32.dll", EntryPoint = "CryptAcquireCertificatePrivateKey")]
		internal unsafe static extern bool CryptAcquireCertificatePrivateKey(ibq42b2* certContext, int flags, void* reserved, ref IntPtr provider, ref int keySpec, ref bool callerFree);

		[DllImport("advapi32.dll", EntryPoint = "CryptGetUserKey")]
		internal static extern bool CryptGetUserKey(IntPtr provider, int keySpec, ref IntPtr key);

		[DllImport("advapi32.dll", EntryPoint = "CryptExportKey")]
		internal static extern bool CryptExportKey(IntPtr key, IntPtr exportKey, int blobType, int flags, byte[] data, ref int dataLength);

		[DllImport("advapi32.dll", EntryPoint = "CryptImportKey")]
		internal static extern bool CryptImportKey(IntPtr provider, byte[] data, int dataLength, IntPtr publicKey, uint flags, ref IntPtr key);

		[DllImport("crypt32.dll", EntryPoint = "CryptExportPublicKeyInfo")]
		internal unsafe static extern bool CryptExportPublicKeyInfo(IntPtr provider, int keySpec, int encodingType, ibq42gk* info, ref int infoLength);

		[DllImport("crypt32.dll", EntryPoint = "CryptEncryptMessage")]
		internal unsafe static extern bool CryptEncryptMessage(void* encryptPara, int recipientCount, ibq42b2** recipients, byte* plain, int plainLength, byte* encrypted, int* encryptedLength);

		[DllImport("crypt32.dll", EntryPoint = "CryptDecryptMessage")]
		internal unsafe static extern bool CryptDecryptMessage(void* decryptPara, byte* encrypted, int encryptedLength, byte* decrypted, int* decryptedLength, int** certificate);

		[DllImport("crypt32.dll", EntryPoint = "CryptSignMessage")]
		internal unsafe static extern bool CryptSignMessage(void* signPara, bool detached, int contentCount, byte** contents, int* contentLengths, byte* signedBlob, int* signedLength);

		[DllImport("crypt32.dll", EntryPoint = "CryptSignAndEncodeCertificate")]
		internal unsafe static extern bool CryptSignAndEncodeCertificate(IntPtr provider, int keySpec, int encodingType, int structType, void* info, ibq42bb* algorithm, IntPtr reserved, byte* encoded, ref int encodedLength);

		[DllImport("crypt32.dll", EntryPoint = "CryptDecodeObject")]
		internal static extern bool CryptDecodeObject(int encodingType, int structType, byte[] encoded, int encodedLength, int flags, byte[] decoded, ref int decodedLength);

		[DllImport("crypt32.dll", EntryPoint = "CryptFindOIDInfo")]
		internal unsafe static extern ibq42a3* CryptFindOIDInfo(uint keyType, byte[] key, int groupId);

		[DllImport("advapi32.dll", EntryPoint = "CryptGetProvParam")]
		public static extern bool CryptGetProvParam(IntPtr provider, uint parameter, byte[] data, ref int dataLength, uint flags);

		[DllImport("advapi32.dll", EntryPoint = "CryptGetKeyParam")]
		public static extern bool CryptGetKeyParam(IntPtr key, uint parameter, byte[] data, ref int dataLength, uint flags);

		[DllImport("crypt32.dll", EntryPoint = "CertAddEncodedCertificateToStore")]
		internal unsafe static extern bool CertAddEncodedCertificateToStore(IntPtr store, int encodingType, byte* encoded, int encodedLength, int disposition, ref ibq42b2* certContext);

		[DllImport("crypt32.dll", EntryPoint = "CertAddCertificateContextToStore")]
		internal unsafe static extern bool CertAddCertificateContextToStore(IntPtr store, ibq42b2* certContext, int disposition, ibq42b2** storeContext);

		[DllImport("crypt32.dll", EntryPoint = "CertSetCertificateContextProperty")]
		internal unsafe static extern bool CertSetCertificateContextProperty(ibq42b2* certContext, int propertyId, int flags, void* data);

		[DllImport("crypt32.dll", EntryPoint = "CryptVerifyMessageSignature")]
		internal unsafe static extern bool CryptVerifyMessageSignature(ref ibq42ab verifyPara, uint signerIndex, void* signedBlob, int signedLength, byte* decoded, int* decodedLength, ibq42b2** signer);

		[DllImport("crypt32.dll", EntryPoint = "CryptVerifyDetachedMessageSignature")]
		internal unsafe static extern bool CryptVerifyDetachedMessageSignature(ref ibq42ab verifyPara, uint signerIndex, byte* signature, int signatureLength, uint contentCount, byte** contents, int* contentLengths, ibq42b2** signer);

		/// <summary>
		/// FreeCredentialsHandle from both libraries, selected by the wrapper b(ibq42bh).
		/// </summary>
		[DllImport("schannel.dll", EntryPoint = "FreeCredentialsHandle")]
		internal static extern int d(ibq42bh credentials);

		[DllImport("security.dll", EntryPoint = "FreeCredentialsHandle")]
		internal static extern int c(ibq42bh credentials);

		[DllImport("schannel.dll", EntryPoint = "AcceptSecurityContext")]
		internal unsafe static extern int AcceptSecurityContext(ibq42bh credentials, ibq42bh context, ibq42bz* input, uint contextRequirements, uint targetDataRep, ibq42bh newContext, ibq42bz* output, ref uint contextAttributes, ref ulong expiry);

		/// <summary>
		/// Credential acquisition uses the wide entry point from security.dll and the ANSI one from
		/// schannel.dll, matching the routing rule held in i1.
		/// </summary>
		[DllImport("security.dll", EntryPoint = "AcquireCredentialsHandleW", CharSet = CharSet.Auto)]
		internal unsafe static extern int AcquireCredentialsHandleW(string principal, string package, int credentialUse, void* logonId, void* authData, uint getKeyFunction, uint getKeyArgument, ibq42bh credentials, void* expiry);

		[DllImport("schannel.dll", EntryPoint = "AcquireCredentialsHandleA")]
		internal unsafe static extern int AcquireCredentialsHandleA(string principal, string package, int credentialUse, void* logonId, void* authData, uint getKeyFunction, uint getKeyArgument, ibq42bh credentials, void* expiry);

		[DllImport("security.dll", EntryPoint = "InitializeSecurityContextW", CharSet = CharSet.Auto)]
		internal unsafe static extern int InitializeSecurityContextW(ibq42bh credentials, ibq42bh context, string targetName, uint contextRequirements, uint reserved1, uint targetDataRep, ibq42bz* input, uint reserved2, ibq42bh newContext, ibq42bz* output, ref uint contextAttributes, ref ulong expiry);

		[DllImport("schannel.dll", EntryPoint = "InitializeSecurityContextA")]
		internal unsafe static extern int InitializeSecurityContextA(ibq42bh credentials, ibq42bh context, string targetName, uint contextRequirements, uint reserved1, uint targetDataRep, ibq42bz* input, uint reserved2, ibq42bh newContext, ibq42bz* output, ref uint contextAttributes, ref ulong expiry);

		/// <summary>
		/// Forwards to AcquireCredentialsHandleW, or to AcquireCredentialsHandleA when i1 is set.
		/// It passes every argument unchanged, casting the typed authData pointer to void*.
		/// </summary>
		internal unsafe static int a(string principal, string package, int credentialUse, void* logonId, ibq42n* authData, uint getKeyFunction, uint getKeyArgument, ibq42bh credentials, void* expiry) {
			int result = (!ibq42c0.i1) ? ibq42c0.AcquireCredentialsHandleW(principal, package, credentialUse, logonId, (void*)authData, getKeyFunction, getKeyArgument, credentials, expiry) : ibq42c0.AcquireCredentialsHandleA(principal, package, credentialUse, logonId, (void*)authData, getKeyFunction, getKeyArgument, credentials, expiry);
			return result;
		}

		/// <summary>
		/// Releases a credentials handle through the security.dll binding c, or through the
		/// schannel.dll binding d when i1 is set.
		/// </summary>
		internal static int b(ibq42bh credentials) {
			int result = (!ibq42c0.i1) ? ibq42c0.c(credentials) : ibq42c0.d(credentials);
			return result;
		}

		/// <summary>
		/// Routes security-context initialization to InitializeSecurityContextW or
		/// InitializeSecurityContextA according to i1. The ref attribute and expiry values are
		/// written back to the caller.
		/// </summary>
		internal unsafe static int a(ibq42bh credentials, ibq42bh context, string targetName, uint contextRequirements, uint reserved1, uint targetDataRep, ibq42bz* input, uint reserved2, ibq42bh newContext, ibq42bz* output, ref uint contextAttributes, ref ulong expiry) {
			int result = (!ibq42c0.i1) ? ibq42c0.InitializeSecurityContextW(credentials, context, targetName, contextRequirements, reserved1, targetDataRep, input, reserved2, newContext, output, ref contextAttributes, ref expiry) : ibq42c0.InitializeSecurityContextA(credentials, context, targetName, contextRequirements, reserved1, targetDataRep, input, reserved2, newContext, output, ref contextAttributes, ref expiry);
			return result;
		}

		/// <summary>
		/// Frees a buffer returned by a context call using the same library family chosen
		/// everywhere else. Freeing through the matching library keeps the allocation and the
		/// release on one side.
		/// </summary>
		internal unsafe static int a(void* buffer) {
			int result = (!ibq42c0.i1) ? ibq42c0.b(buffer) : ibq42c0.c(buffer);
			return result;
		}

		/// <summary>
		/// Deletes a security context through security.dll, or through schannel.dll when i1 is set.
		/// </summary>
		internal static int a(ibq42bh context) {
			int result = (!ibq42c0.i1) ? ibq42c0.e(context) : ibq42c0.f(context);
			return result;
		}

		/// <summary>
		/// Queries a context attribute into the caller's buffer through the library chosen by i1.
		/// </summary>
		internal unsafe static int a(ibq42bh context, uint attribute, void* buffer) {
			int result = (!ibq42c0.i1) ? ibq42c0.b(context, attribute, buffer) : ibq42c0.c(context, attribute, buffer);
			return result;
		}

		/// <summary>
		/// Opens a system store by name with the wide or ANSI entry point, depending on i1.
		/// </summary>
		internal static IntPtr a(IntPtr provider, string storeName) {
			IntPtr result = ((!ibq42c0.i1) ? ibq42c0.CertOpenSystemStoreW(provider, storeName) : ibq42c0.CertOpenSystemStoreA(provider, storeName));
			return result;
		}

		/// <summary>
		/// Unprotects a message: DecryptMessage on the security.dll path, UnsealMessage when i1 is
		/// set.
		/// </summary>
		internal unsafe static int a(ibq42bh context, void* message, uint sequence, int* qualityOfProtection) {
			int result = ((!ibq42c0.i1) ? ibq42c0.b(context, message, sequence, qualityOfProtection) : ibq42c0.c(context, message, sequence, qualityOfProtection));
			return result;
		}

		/// <summary>
		/// Protects a message: EncryptMessage on the security.dll path, SealMessage when i1 is set.
		/// </summary>
		internal unsafe static int a(ibq42bh context, uint qualityOfProtection, void* message, uint sequence) {
			int result = (!ibq42c0.i1) ? ibq42c0.b(context, qualityOfProtection, message, sequence) : ibq42c0.c(context, qualityOfProtection, message, sequence);
			return result;
		}

		/// <summary>
		/// Applies a control token to a context through the library chosen by i1.
		/// </summary>
		internal static int a(ibq42bh context, ref ibq42bz input) {
			int result = ((!ibq42c0.i1) ? ibq42c0.b(context, ref input) : ibq42c0.c(context, ref input));
			return result;
		}

		/// <summary>
		/// Acquires a cryptographic provider handle with the wide or ANSI call, according to i1.
		/// The handle is returned through the ref parameter.
		/// </summary>
		internal static bool a(ref IntPtr provider, string container, string providerName, uint providerType, uint flags) {
			bool result = ((!ibq42c0.i1) ? ibq42c0.CryptAcquireContextW(ref provider, container, providerName, providerType, flags) : ibq42c0.CryptAcquireContextA(ref provider, container, providerName, providerType, flags));
			return result;
		}

		/// <summary>
		/// Copies the blob into unmanaged memory, reads two header structures in sequence, and
		/// checks a fixed value in the second one. It then slices seven byte arrays whose sizes
		/// derive from the second header's b field. For example, with b = 2048, c and i take 256
		/// bytes each and d to h take 128 bytes each, so 1152 bytes follow the headers.
		/// </summary>
		internal static ibq42gj a(byte[] blob, int length) {
			IntPtr buffer = Marshal.AllocHGlobal(length);
			Marshal.Copy(blob, 0, buffer, length);
			long address = (long)buffer;
			ibq42gj result = default(ibq42gj);
			// Fields are read strictly in order, and address advances by each structure's
			// marshalled size. Reordering these reads would shift every later slice.
			result.a = (ibq42dl)Marshal.PtrToStructure(new IntPtr(address), typeof(ibq42dl));
			address += Marshal.SizeOf((object)result.a);
			result.b = (ibq42fs)Marshal.PtrToStructure(new IntPtr(address), typeof(ibq42fs));
			address += Marshal.SizeOf((object)result.b);
			// Rejects the blob when the second header's identifying field does not hold the
			// expected constant.
			if (result.b.a != 843141970) {
				throw new ibq42az(10280, ibq42d.a("Corrupt RSA Key Blob."));
			}
			ibq42c0.a(ref address, ref result.c, (int)(result.b.b / 8));
			ibq42c0.a(ref address, ref result.d, (int)(result.b.b / 16));
			ibq42c0.a(ref address, ref result.e, (int)(result.b.b / 16));
			ibq42c0.a(ref address, ref result.f, (int)(result.b.b / 16));
			ibq42c0.a(ref address, ref result.g, (int)(result.b.b / 16));
			ibq42c0.a(ref address, ref result.h, (int)(result.b.b / 16));
			ibq42c0.a(ref address, ref result.i, (int)(result.b.b / 8));
			Marshal.FreeHGlobal(buffer);
			return result;
		}

		/// <summary>
		/// Allocates target at the requested length, copies that many bytes from the current
		/// unmanaged address, and advances the address so the next call reads the following field.
		/// </summary>
		private static void a(ref long address, ref byte[] target, int length) {
			target = new byte[length];
			Marshal.Copy(new IntPtr(address), target, 0, length);
			address += length;
		}

		/// <summary>
		/// Finalizer: hands IntPtr.Zero to a(IntPtr, bool) with closePrevious set, so any retained
		/// store handle is passed on for release and the field is cleared.
		/// </summary>
		~ibq42c0() {
			a(IntPtr.Zero, true);
		}

		/// <summary>
		/// Replaces the context the caller holds. Any existing context is freed and nulled first,
		/// so a null certificate simply leaves the caller with no context.
		/// </summary>
		internal unsafe void a(ref ibq42b2* context, byte[] certificate) {
			if ((IntPtr)context != IntPtr.Zero) {
				CertFreeCertificateContext((IntPtr)context);
				context = null;
			}
			if (certificate != null) {
				// The input is run through ibq42bt.b with the "CERTIFICATE" label before the
				// native call receives the encoded bytes.
				byte[] encoded = ibq42bt.b(certificate, ibq42d.a("CERTIFICATE"));
				// The array is pinned only for the native call. CertCreateCertificateContext
				// returns its own context, so the managed buffer need not outlive this block.
				fixed (byte* ptr = &encoded[0]) {
					void* data = ptr;
					context = (ibq42b2*)(void*)CertCreateCertificateContext(65537, data, encoded.Length);
				}
				// A zero result means decoding failed. The thrown error carries the text from
				// ibq42a.a().
				if ((IntPtr)context == IntPtr.Zero) {
					string text = string.Format("The certificate could not be decoded: {0}", (object)ibq42a.a());
					throw new ibq42az(10280, ibq42d.a(text));
				}
			}
		}

		/// <summary>
		/// Loads an RSA private key from PEM bytes or, when the bytes contain no "-----" marker,
		/// treats them as a file path and reads the whole file first. The PEM body is then
		/// decrypted if needed and parsed as an ASN.1 sequence into an ibq42b9.
		/// </summary>
		internal static ibq42b9 a(byte[] keyData, string password) {
			int markerIndex = ibq42ap.c(keyData, ibq42bt.c(ibq42d.a("-----")));
			// Empty input skips the path branch, so it reaches the PEM decoder, which returns
			// ibq42ec.p for empty data.
			if (keyData.Length > 0 && markerIndex == -1) {
				if (!File.Exists(ibq42d.a(ibq42bt.c(keyData)))) {
					throw new Exception("Cannot read RSA private key.");
				}
				FileInfo fileInfo = new FileInfo(ibq42d.a(ibq42bt.c(keyData)));
				byte[] contents = new byte[(int)fileInfo.Length];
				FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
				int read = 0;
				int total = 0;
				// Loops until Read returns 0, because a single Read may return fewer bytes than
				// requested.
				while ((read = fileStream.Read(contents, total, contents.Length - total)) > 0) {
					total += read;
				}
				fileStream.Close();
				keyData = contents;
			}
			try {
				ibq42gd reader = new ibq42gd(a(keyData, ibq42d.a(password), "RSA PRIVATE KEY"));
				// After t() and a read of element 0, elements 1 to 8 fill the result fields.
				// Element 2 is read with k and cast to uint, and the rest are read with l. The
				// field letters do not follow element order (for example, element 3 goes to h), so
				// keep this mapping when editing.
				reader.t();
				reader.l(0);
				return new ibq42b9 {
					b = reader.l(1),
					a = (uint)reader.k(2),
					h = reader.l(3),
					c = reader.l(4),
					d = reader.l(5),
					e = reader.l(6),
					f = reader.l(7),
					g = reader.l(8)
				};
			} catch (ibq42ez ex) {
				string text = string.Format("Error parsing PEM ASN.1 structure: {0}", (object)ex.dx());
				throw new ibq42az(10280, ibq42d.a(text));
			}
		}

		/// <summary>
		/// Reverses the array in place and returns the same instance, so the caller's array is
		/// changed too.
		/// </summary>
		private static byte[] a(byte[] data) {
			Array.Reverse(data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// Null or empty input yields ibq42ec.p. Otherwise the labelled section is cut out
		/// leniently (strict = false) and passed to the header-aware decoder a(byte[], ibq42d).
		/// </summary>
		internal static byte[] a(byte[] data, ibq42d password, string label) {
			byte[] result = ((data != null && data.Length != 0) ? ibq42c0.a(ibq42c0.b(data, label, false), password) : ibq42ec.p);
			return result;
		}

		/// <summary>
		/// Returns the bytes between the BEGIN and END lines for the upper-cased label. For
		/// "-----BEGIN X-----ABC-----END X-----", start is 17, just past the 17-byte begin marker,
		/// and the END search gives 20, so the range 17..20 covers "ABC".
		/// </summary>
		internal static byte[] b(byte[] data, string label, bool strict) {
			byte[] beginMarker = ibq42bt.b(ibq42d.a("-----BEGIN " + label.ToUpper() + "-----"));
			byte[] endMarker = ibq42bt.b(ibq42d.a("-----END " + label.ToUpper() + "-----"));
			ibq42ap finder = new ibq42ap().a(data);
			int start = finder.d(beginMarker);
			// A missing BEGIN marker gives an empty result in strict mode. In lenient mode,
			// extraction starts from byte 0.
			if (start == -1) {
				if (!strict) {
					start = 0;
				} else {
					return ibq42ec.p;
				}
			} else {
				start += beginMarker.Length;
			}
			int end = finder.b(endMarker);
			// An END marker that is missing (-1) or lies before start fails in strict mode. In
			// lenient mode, extraction runs to the end of the data.
			if (end < start) {
				if (!strict) {
					end = data.Length;
				} else {
					return ibq42ec.p;
				}
			}
			return finder.b(start, end);
		}

		/// <summary>
		/// Decodes a PEM body. If a Proc-Type header exists, the body starts after the first blank
		/// line (CRLF CRLF, else LF LF) that follows it, and the headers must declare "4,ENCRYPTED"
		/// with a DEK-Info line. Without Proc-Type, all of the data is the body and nothing is
		/// decrypted.
		/// </summary>
		internal static byte[] a(byte[] data, ibq42d password) {
			int errorCode = 10280;
			int bodyStart = 0;
			byte[] procType = ibq42bt.b(ibq42d.a("Proc-Type:"));
			byte[] encryptedMarker = ibq42bt.b(ibq42d.a("4,ENCRYPTED"));
			byte[] dekInfo = ibq42bt.b(ibq42d.a("DEK-Info:"));
			byte[] pattern = ibq42bt.b(ibq42d.a("\r\n\r\n"));
			byte[] pattern2 = ibq42bt.b(ibq42d.a("\n\n"));
			int index = ibq42ap.c(data, procType);
			// bodyStart is still 0 here, so this branch runs exactly when Proc-Type was found.
			if (index >= bodyStart) {
				index += procType.Length;
				int separator = -1;
				if ((separator = ibq42ap.a(data, pattern, index)) >= index) {
					bodyStart = separator + pattern.Length;
				} else {
					if ((separator = ibq42ap.a(data, pattern2, index)) >= index) {
						bodyStart = separator + pattern2.Length;
					} else {
						throw new ibq42az(errorCode, ibq42d.a("Invalid PEM structure."));
					}
				}
			}
			ICryptoTransform iCryptoTransform = null;
			if (index >= 0) {
				// The whitespace scans and the loops after them index data without a bounds check,
				// so they depend on the headers being followed by more text.
				while (char.IsWhiteSpace((char)data[index])) {
					index++;
				}
				index = ibq42ap.a(data, encryptedMarker, index);
				if (index < 0) {
					throw new ibq42az(errorCode, ibq42d.a("Invalid Proc-Type header in PEM structure."));
				}
				index = ibq42ap.a(data, dekInfo, index + encryptedMarker.Length);
				if (index < 0) {
					throw new ibq42az(errorCode, ibq42d.a("Missing DEK-Info header in PEM structure."));
				}
				index += dekInfo.Length;
				while (char.IsWhiteSpace((char)data[index])) {
					index++;
				}
				string text = "";
				// Collects the algorithm name from upper-case letters, digits and '-' (45). The
				// first other byte must be ',' (44), or the header is rejected.
				while (true) {
					char value = (char)data[index];
					if (!char.IsUpper((char)data[index]) && !char.IsDigit((char)data[index]) && data[index] != 45) {
						break;
					}
					text += value;
					index++;
				}
				if (data[index] != 44) {
					throw new ibq42az(errorCode, ibq42d.a("Invalid DEK-Info header in PEM structure."));
				}
				index++;
				int ivStart = index;
				// The text after the comma, up to the next CR or LF, is converted by ibq42bt.b(8,
				// ...) into the iv array.
				while (data[index] != 13 && data[index] != 10) {
					index++;
				}
				byte[] iv = ibq42bt.b(8, data, ivStart, index - ivStart);
				byte[] key = null;
				// Only DES-EDE3-CBC is accepted. Its 24-byte key comes from the password with the
				// iv as salt and 0 extra iterations, so the iv serves both as the CBC vector and
				// as the key-derivation salt.
				if (text == "DES-EDE3-CBC") {
					key = new byte[24];
					TripleDESCryptoServiceProvider tripleDESCryptoServiceProvider = new TripleDESCryptoServiceProvider();
					tripleDESCryptoServiceProvider.Mode = CipherMode.CBC;
					a(ibq42d.a(password), iv, 0, key, null);
					// Padding is off, so TransformBlock below returns every byte and any padding
					// bytes stay in the decrypted output.
					tripleDESCryptoServiceProvider.Padding = PaddingMode.None;
					iCryptoTransform = tripleDESCryptoServiceProvider.CreateDecryptor(key, iv);
				} else {
					throw new ibq42az(errorCode, ibq42d.a("Unknown algorithm identifer in PEM structure."));
				}
			}
			byte[] body = new byte[data.Length - bodyStart];
			Array.Copy(data, bodyStart, body, 0, data.Length - bodyStart);
			data = body;
			// When ibq42bt.d reports false for the body, it is first passed through ibq42bt.i, and
			// decryption works on that result.
			if (!ibq42bt.d(data)) {
				data = ibq42bt.i(data);
			}
			if (iCryptoTransform != null) {
				// Decrypts in place into the same array. The output length therefore equals the
				// body length.
				iCryptoTransform.TransformBlock(data, 0, data.Length, data, 0);
			}
			return data;
		}

		/// <summary>
		/// Fills key and then iv from a chain of MD5 digests. Round n hashes the previous digest
		/// (from round 1 on), the password bytes and the salt, then rehashes the digest
		/// 'iterations' more times. Bytes go to key first and then to iv. For a 24-byte key with no
		/// iv, round 0 supplies key[0..15], round 1 supplies key[16..23], and its last 8 bytes are
		/// dropped.
		/// </summary>
		internal static void a(string password, byte[] salt, int iterations, byte[] key, byte[] iv) {
			int keyRemaining = ((key != null) ? key.Length : 0);
			int ivRemaining = ((iv != null) ? iv.Length : 0);
			int position = 0;
			HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
			byte[] digest = null;
			// A null password is hashed as zero bytes rather than rejected.
			byte[] passwordBytes = ((password != null) ? ibq42bt.c(ibq42d.a(password)) : new byte[0]);
			int round = 0;
			while (keyRemaining > 0 || ivRemaining > 0) {
				hashAlgorithm.Initialize();
				if (round > 0) {
					hashAlgorithm.TransformBlock(digest, 0, digest.Length, digest, 0);
				}
				hashAlgorithm.TransformBlock(passwordBytes, 0, passwordBytes.Length, passwordBytes, 0);
				if (salt != null) {
					hashAlgorithm.TransformBlock(salt, 0, salt.Length, salt, 0);
				}
				hashAlgorithm.TransformFinalBlock(new byte[0], 0, 0);
				digest = hashAlgorithm.Hash;
				position = 0;
				while (position < iterations) {
					hashAlgorithm.Initialize();
					hashAlgorithm.TransformFinalBlock(digest, 0, digest.Length);
					digest = hashAlgorithm.Hash;
					position++;
				}
				position = 0;
				// position carries over from the key loop to the iv loop, so one digest can finish
				// the key and start the iv.
				while (keyRemaining > 0 && position < digest.Length) {
					key[key.Length - keyRemaining] = digest[position];
					position++;
					keyRemaining--;
				}
				while (ivRemaining > 0 && position < digest.Length) {
					iv[iv.Length - ivRemaining] = digest[position];
					position++;
					ivRemaining--;
				}
				round++;
			}
		}

		/// <summary>
		/// Reads the whole file at path and opens it as a store with the given password.
		/// IOException becomes ibq42as with code 305, and errors while closing the stream are
		/// ignored.
		/// </summary>
		internal IntPtr a(string path, string password, bool readOnly) {
			FileStream fileStream = null;
			byte[] contents;
			try {
				fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				contents = new byte[(int)fileStream.Length];
				fileStream.Read(contents, 0, contents.Length);
			} catch (IOException ex) {
				throw new ibq42as(305, ibq42d.a(ex.Message));
			} finally {
				if (fileStream != null) {
					try {
						fileStream.Close();
					} catch {
					}
				}
			}
			IntPtr result = a(contents, password, readOnly);
			return result;
		}

		/// <summary>
		/// When ibq42bt.d reports false for the data, it is first converted with ibq42bt.b(1, ...).
		/// The buffer is then pinned and described by an ibq42ch length/pointer pair for a(ibq42ch,
		/// ...). The pointer is valid only inside the fixed block, so that call must finish using
		/// it before returning.
		/// </summary>
		private unsafe IntPtr a(byte[] data, string password, bool readOnly) {
			if (!ibq42bt.d(data)) {
				data = ibq42bt.b(1, data);
			}
			fixed (byte* ptr = &data[0]) {
				ibq42ch blob = default(ibq42ch);
				blob.a = data.Length;
				blob.b = (IntPtr)ptr;
				IntPtr result = a(blob, password, readOnly);
				return result;
			}
		}

		/// <summary>
		/// Opens a store by name with provider code 10 and base flags 81920, adding 32768 when
		/// readOnly. The character array is pinned only for the call.
		/// </summary>
		private unsafe IntPtr b(string storeName, bool readOnly) {
			char[] name = ibq42bt.a(storeName);
			fixed (char* ptr = &name[0]) {
				char* para = ptr;
				IntPtr result = CertOpenStore(10, 0, IntPtr.Zero, (int)(81920u | (readOnly ? 32768u : 0u)), para);
				return result;
			}
		}

		/// <summary>
		/// Same as b(string, bool) except for base flags 147456. storeType 1 selects this variant
		/// and storeType 0 selects the other.
		/// </summary>
		private unsafe IntPtr a(string storeName, bool readOnly) {
			char[] name = ibq42bt.a(storeName);
			fixed (char* ptr = &name[0]) {
				char* para = ptr;
				IntPtr result = CertOpenStore(10, 0, IntPtr.Zero, (int)(147456u | (readOnly ? 32768u : 0u)), para);
				return result;
			}
		}

		/// <summary>
		/// Dispatches on storeType. A null store yields IntPtr.Zero, 0 and 1 treat the bytes as a
		/// store name, 2 treats them as a file path to read, 3 treats them as the store contents
		/// themselves, and any other value goes to c(...).
		/// </summary>
		internal IntPtr a(byte[] store, int storeType, string password, bool readOnly) {
			IntPtr result;
			if (store == null) {
				result = IntPtr.Zero;
			} else {
				switch (storeType) {
				case 0:
					result = b(ibq42d.a(ibq42bt.c(store)), readOnly);
					break;
				case 1:
					result = a(ibq42d.a(ibq42bt.c(store)), readOnly);
					break;
				case 2:
					result = a(ibq42d.a(ibq42bt.c(store)), password, readOnly);
					break;
				case 3:
					result = a(store, password, readOnly);
					break;
				default:
					result = c(store, password, readOnly);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Closes a store unless it is the handle this instance retains in i2. That lets callers
		/// release temporary stores without invalidating the retained one.
		/// </summary>
		internal void b(IntPtr store) {
			if (store != i2) {
				CertCloseStore(store, 0);
			}
		}

		/// <summary>
		/// Makes store the retained handle. When closePrevious is set and a handle is already held,
		/// the old one is passed to a(IntPtr) first. Without that flag, the previous handle is just
		/// overwritten.
		/// </summary>
		internal void a(IntPtr store, bool closePrevious) {
			if (closePrevious && i2 != IntPtr.Zero) {
				a(i2);
			}
			i2 = store;
		}

		/// <summary>
		/// Converts the ibq42d store description to bytes with d() and defers to the byte[]
		/// overload.
		/// </summary>
		internal void a(ibq42go certificate, ibq42d store, ref string subject, bool readOnly) {
			a(certificate, store.d(), ref subject, readOnly);
		}

		internal void a(ibq42go certificate, byte[] store, ref string subject, bool readOnly) {
			// Does nothing unless both the store bytes and the subject are non-empty.
			if (store != null && store.Length != 0 && subject != null && subject.Length != 0) {
				// Store type and password come from the certificate object. A zero handle becomes
				// ibq42gv with code 10271, and a valid handle is handed on without being closed
				// here.
				IntPtr handle = a(store, certificate.at(), ibq42d.a(certificate.au()), readOnly);
				if (handle == IntPtr.Zero) {
					throw new ibq42gv(10271);
				}
				a(certificate, handle, ref subject);
			}
		}

		/// <summary>
		/// Signature of the callback taken by the CertEnumSystemStore declaration above.
		/// </summary>
		internal delegate bool ja(IntPtr systemStore, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr argument);

		/// <summary>
		/// Unsafe delegate that takes raw data, flags, an ibq42gb pointer and an argument pointer,
		/// and returns an ibq42b2 pointer.
		/// </summary>
		internal unsafe delegate ibq42b2* jb(void* data, uint flags, ibq42gb* info, IntPtr argument);
	}
}
