/*
 * Manages Windows CryptoAPI certificates and key containers. A store name, store type and password
 * pick a store, and setting a subject selects a certificate whose context pointer is held in wi.
 * Getters read serial, version, key usage, algorithms and encoding from that context, or fall back
 * to stored values when nothing is selected. The enumeration methods cover system stores,
 * certificates in a store and key containers. Each writes tab-separated lines into the shared
 * StringWriter ae and raises a per-item callback, which reaches the listener af only when one was
 * supplied. Configuration names not handled in dw go to the base class.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace nsoftware.core
{
	internal partial class ibq42b4 : ibq42ec, ibq42go
	{

		/// <summary>
		/// Values for vx. Only 4 is tested, in the store callback, where it prefixes store names
		/// with LOCAL_MACHINE.
		/// </summary>
		private const int vs = 0;
		private const int vt = 1;
		private const int vu = 2;
		private const int vv = 3;
		private const int vw = 4;
	
		/// <summary>
		/// Read by ar(). It is reset to 0 by b() and in the finally block of every enumeration
		/// method.
		/// </summary>
		private int vx;
		/// <summary>
		/// Error slot, cleared at the start of each enumeration. Once it is set, the store callback
		/// returns false to stop the walk, and d() throws it on its next pass.
		/// </summary>
		private ibq42ez vy;
		/// <summary>
		/// Delegate passed to CertEnumSystemStore. The constructor binds it to the five-argument
		/// store callback below.
		/// </summary>
		private ibq42c0.ja vz;

		/// <summary>
		/// Adds a handler to vz. Synchronized takes the instance lock, so this cannot interleave
		/// with the remover below.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[System.Runtime.CompilerServices.SpecialName]
		private void b(ibq42c0.ja handler)
		{ vz += handler; }
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		[System.Runtime.CompilerServices.SpecialName]
		private void a(ibq42c0.ja handler)
		{ vz -= handler; }
		
		
		/// <summary>
		/// Exponent value returned by l(). b() resets it.
		/// </summary>
		private int wa;
		/// <summary>
		/// Context of the selected certificate. Null means nothing is selected: most getters then
		/// fall back to stored values, while aq and ab throw.
		/// </summary>
		internal unsafe ibq42b2 * wi;
		/// <summary>
		/// Receives the forwarded callbacks. It stays null when the constructor's listener does not
		/// implement ibq42ge, and every callback then does nothing.
		/// </summary>
		private ibq42ge af;
		private byte [] wr;

		/// <summary>
		/// Keeps the listener only if it has the right type and binds vz to the store callback. It
		/// fills the month table so that month numbers 1 to 12 index it directly, with slot 0
		/// unused. b() then puts the certificate fields into their reset state.
		/// </summary>
		internal ibq42b4(object listener, object parent) : base(parent)
		{
			if (listener is ibq42ge)
			{
				af = (ibq42ge)listener;
			}
			
			
			vz = new ibq42c0.ja(this.a);

			ah[0] = "";
			ah[1] = "Jan";
			ah[2] = "Feb";
			ah[3] = "Mar";
			ah[4] = "Apr";
			ah[5] = "May";
			ah[6] = "Jun";
			ah[7] = "Jul";
			ah[8] = "Aug";
			ah[9] = "Sep";
			ah[10] = "Oct";
			ah[11] = "Nov";
			ah[12] = "Dec";

			b();
			return;
		}


		/// <summary>
		/// Before disposing the base: resets the store name, passes a null subject (which clears
		/// the selection through a(null) and reselects), and clears the handle once more.
		/// </summary>
		internal override void cm(bool disposing)
		{
			
			this.f(j2cs.ibq42d.a((string)null));
			b((j2cs.ibq42d)null);
			this.a((object)null);

			base.cm(disposing);
		}
		
		/// <summary>
		/// Default store name; f() and b(byte[]) replace it.
		/// </summary>
		private byte [] wb = ibq42bt.c(j2cs.ibq42d.a("MY"));
		private int wc = 0;
		private string wd = "";
		private string u = "Microsoft Base Cryptographic Provider v1.0";
		private string v = "";
		private string we = "";
		private string wf = "";
		private string wg = "";
		private string wh = "";
		/// <summary>
		/// Key type. e(int) allows only 1 or 2.
		/// </summary>
		private int wj = 1;
		/// <summary>
		/// Validity period in days, exposed through g() and CertValidityTime.
		/// </summary>
		private int wk = 365;
		private int wl = 1024;
		private string wm = "";
		private string x = "";
		private int y = 0;
		/// <summary>
		/// Key length that g(container) places in the upper 16 bits of the CryptGenKey flags. b()
		/// resets it to 1024.
		/// </summary>
		private int wn = 1024;
		private string aa = "";
		private byte [] wo = ibq42ec.p;
		private byte [] ac = ibq42ec.p;
		private byte [] wp = ibq42ec.p;
		/// <summary>
		/// Output buffer that each enumeration method replaces with a new writer, so results never
		/// carry over between calls.
		/// </summary>
		private System.IO.StringWriter ae = null;
		private ibq42c0 wq = new ibq42c0();
		private string [] ah = new string[13];

		/// <summary>
		/// Copies length bytes from unmanaged memory, then converts them through ibq42bt.a(8, ...)
		/// and ibq42bt.c. d() uses it for serial numbers, taking the bytes in stored order. A
		/// negative length makes the checked cast throw OverflowException.
		/// </summary>
		private unsafe string a(byte * data, int length)
		{
			byte [] bytes = new byte[(int)(checked((uint)length))];
			int i = 0;

			for (i = 0; i < length; i++)
			{
				bytes[i] = *(data + i);
			}

			string text = j2cs.ibq42d.a(ibq42bt.c(ibq42bt.a(8, bytes)));
			return text;
		}

		/// <summary>
		/// A null store name is replaced with ibq42ec.r before conversion to bytes.
		/// </summary>
		internal void f(j2cs.ibq42d storeName)
		{
			b(ibq42bt.c(storeName == null ? ibq42ec.r : storeName));
			return;
		}

		internal void b(byte [] storeName)
		{
			wb = storeName;
			return;
		}

		/// <summary>
		/// Stores a copy of the slice, so later changes to the caller's array do not alter the
		/// store name. Array.Copy throws if offset and length fall outside data.
		/// </summary>
		internal void a(byte [] data, int offset, int length)
		{
			byte [] storeName = new byte[(int)(checked((uint)length))];
			Array.Copy((Array)data, offset, (Array)storeName, 0, length);
			b(storeName);
			return;
		}

		internal byte [] t()
		{
			byte [] storeName = wb;
			return storeName;
		}

		/// <summary>
		/// Clears the selection first, so a lookup that finds nothing leaves no stale certificate
		/// selected. wq.a then receives the current store name and the subject by reference, with
		/// true.
		/// </summary>
		internal void b(j2cs.ibq42d subject)
		{
			this.a((object)null);
			we = j2cs.ibq42d.a(subject == null ? ibq42ec.r : subject);
			wq.a((ibq42go)this, wb, ref we, true);
			return;
		}

		internal j2cs.ibq42d ag()
		{
			j2cs.ibq42d subject = j2cs.ibq42d.a(we);
			return subject;
		}

		internal int ar()
		{
			int state = vx;
			return state;
		}

		internal int g()
		{
			int days = wk;
			return days;
		}

		internal void g(int days)
		{
			wk = days;
			return;
		}

		internal int r()
		{
			int length = wl;
			return length;
		}

		internal void a(int length)
		{
			wl = length;
			return;
		}

		internal int z()
		{
			int keyType = wj;
			return keyType;
		}

		/// <summary>
		/// Only 1 and 2 are accepted; any other value throws error 202 and leaves wj unchanged.
		/// </summary>
		internal void e(int keyType)
		{
			if (keyType != 2 && keyType != 1)
			{
				throw new ibq42ez(202, j2cs.ibq42d.a("KeyType must be either 1 or 2."));
			}
			wj = keyType;
			return;
		}

		internal string a1()
		{
			string provider = u;
			return provider;
		}

		internal void b(string provider)
		{
			u = provider;
		}
		
		
		/// <summary>
		/// Throws 10272 when nothing is selected. A null time makes CertVerifyTimeValidity compare
		/// against the current system time: it returns -1 before the validity period, 0 within it
		/// and 1 after it.
		/// </summary>
		internal unsafe int aq()
		{
			if (wi == null)
			{
				throw new ibq42ez(10272);
			}

			int validity = ibq42c0.CertVerifyTimeValidity(null, wi->d);
			return validity;
		}

		/// <summary>
		/// Returns ibq42ec.p when nothing is selected. Otherwise it places ibq42bt.a(1, ...) of the
		/// encoded bytes from ai() between CRLF-terminated BEGIN and END CERTIFICATE lines.
		/// </summary>
		internal unsafe byte [] av()
		{
			ibq42ap writer;
			byte [] pem;

			if (wi == null)
			{
				pem = ibq42ec.p;
			}
			else
			{
				writer = new ibq42ap();
				writer.a(ibq42bt.c(j2cs.ibq42d.a("-----BEGIN CERTIFICATE-----\r\n")));
				writer.e(ibq42bt.a(1, ai()));
				writer.e(ibq42bt.c(j2cs.ibq42d.a("\r\n-----END CERTIFICATE-----\r\n")));
				pem = writer.f();
			}

			return pem;
		}

		/// <summary>
		/// Copies wi-&gt;c bytes, starting at the pointer wi-&gt;b, into a managed array so the
		/// result stays valid after the context is freed.
		/// </summary>
		internal unsafe byte [] ai()
		{
			byte [] encoded, result;

			if (wi == null)
			{
				result = ibq42ec.p;
			}
			else
			{
				encoded = new byte[(int)wi->c];

				fixed (byte * target = &encoded[0])
				{
					ibq42en.RtlMoveMemory(target, wi->b, encoded.Length);
				}

				result = encoded;
			}

			return result;
		}

		/// <summary>
		/// Passes the slice copied by ibq42bt.h to c, the same call a(fileName) makes with a whole
		/// file's contents.
		/// </summary>
		internal void b(byte [] data, int offset, int length)
		{
			c(ibq42bt.h(data, offset, length));
		}

		/// <summary>
		/// wc also decides cleanup in the enumeration finally blocks: 0 and 1 close the opened
		/// store, while 2 and 3 call wq.a(IntPtr.Zero, true).
		/// </summary>
		internal void c(int storeType)
		{
			wc = storeType;
		}

		/// <summary>
		/// Same value as at(); both return wc.
		/// </summary>
		internal int p()
		{
			int storeType = at();
			return storeType;
		}

		public int at()
		{
			int storeType = wc;
			return storeType;
		}

		/// <summary>
		/// Stored as given. au() converts it when the store is opened.
		/// </summary>
		internal void d(string password)
		{
			wd = password;
		}

		internal string ap()
		{
			string password = j2cs.ibq42d.a(au());
			return password;
		}

		public j2cs.ibq42d au()
		{
			j2cs.ibq42d password = j2cs.ibq42d.a(wd);
			return password;
		}

		internal int l()
		{
			int exponent = wa;
			return exponent;
		}

		internal void f(int exponent)
		{
			wa = exponent;
		}

		/// <summary>
		/// Boxed IntPtr of wi, so IntPtr.Zero means nothing is selected.
		/// </summary>
		internal object h()
		{
			object handle = aw();
			return handle;
		}


		/// <summary>
		/// Forwards to av(object). Passing null clears the selection before a reselect, deletion or
		/// enumeration.
		/// </summary>
		internal void a(object handle)
		{
			av(handle);
			return;
		}
		
		public unsafe object aw()
		{
			object handle = new IntPtr((void *)wi);
			return handle;
		}

		/// <summary>
		/// Null is stored as an empty string.
		/// </summary>
		internal void c(string value)
		{
			wm = value != null ? value : "";
			return;
		}

		/// <summary>
		/// Queries only the size of context property 6, with no buffer. Any positive size counts as
		/// present. d() applies the same test for its last column.
		/// </summary>
		internal unsafe bool e()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			bool hasKey;

			if (info == null)
			{
				hasKey = false;
			}
			else
			{
				int size = 0;
				ibq42c0.CertGetCertificateContextProperty((IntPtr)(void *)wi, 6, IntPtr.Zero, ref size);
				hasKey = size > 0;
			}

			return hasKey;
		}

		/// <summary>
		/// Cached in wg once filled. The first call with a selection exports the key through ab()
		/// and converts it with ibq42bt.a(8, ...) and ibq42bt.c. Only b() clears the cache. An
		/// empty export leaves wg at ibq42ec.r.
		/// </summary>
		internal unsafe j2cs.ibq42d a4()
		{
			j2cs.ibq42d key, result;

			if (wg.Length > 0)
			{
				key = j2cs.ibq42d.a(wg);
			}
			else
			{
				if (wi == null)
				{
					key = ibq42ec.r;
				}
				else
				{
					wg = j2cs.ibq42d.a(ibq42ec.r);
					byte [] blob = ab();

					if (blob.Length > 0)
					{
						blob = ibq42bt.a(8, blob);
						wg = j2cs.ibq42d.a(ibq42bt.c(blob));
					}

					key = j2cs.ibq42d.a(wg);
				}
			}

			result = key;
			return result;
		}

		/// <summary>
		/// Acquires the private key of the selected certificate and fetches the user key for the
		/// keySpec that the acquire returned. It then exports blob type 7 into a fixed 2000-byte
		/// buffer. size is updated to the real length, and ibq42bt.h trims the buffer to it. Every
		/// failing step throws ibq42s with GetLastError.
		/// </summary>
		internal unsafe byte [] ab()
		{
			if (wi == null)
			{
				throw new ibq42az(10144);
			}

			IntPtr key = IntPtr.Zero;
			bool callerFree = false;
			IntPtr provider = IntPtr.Zero;
			int keySpec = 0;
			// If the blob needs more than 2000 bytes, CryptExportKey fails and this method throws
			// rather than growing the buffer.
			int size = 2000;
			byte [] blob = new byte[(int)(checked((uint)size))];

			if (!ibq42c0.CryptAcquireCertificatePrivateKey(wi, 1, null, ref provider, ref keySpec, ref callerFree))
			{
				throw new ibq42s(ibq42en.GetLastError(), ibq42en.a());
			}

			if (!ibq42c0.CryptGetUserKey(provider, keySpec, ref key))
			{
				throw new ibq42s(ibq42en.GetLastError(), ibq42en.a());
			}

			if (!ibq42c0.CryptExportKey(key, IntPtr.Zero, 7, 0, blob, ref size))
			{
				throw new ibq42s(ibq42en.GetLastError(), ibq42en.a());
			}

			if (key != IntPtr.Zero)
			{
				ibq42c0.CryptDestroyKey(key);
			}

			byte [] result = ibq42bt.h(blob, 0, size);
			return result;
		}

		/// <summary>
		/// Builds hex from the bit string at h.b, where a is the byte count, b the data and c the
		/// unused-bit count. Every byte but the last becomes two hex digits. The last byte is first
		/// halved once per unused bit. Example: a final 0xF0 with 4 unused bits becomes 0x0F,
		/// giving "0F".
		/// </summary>
		internal unsafe string c()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			string result;

			if (info == null)
			{
				result = "";
			}
			else
			{
				string hex = "";
				int length = (info)->h.b.a;
				int i = 0;

				for (i = 0; i < length - 1; i++)
				{
					int value = (info)->h.b.b[i];
					hex = hex + value.ToString("X2");
				}

				int last = (info)->h.b.b[length - 1];
				int unusedBits;

				for (unusedBits = (info)->h.b.c; unusedBits > 0; unusedBits--)
				{
					last /= 2;
				}

				result = hex + last.ToString("X2");
			}

			return result;
		}
		
		/// <summary>
		/// Reads the ANSI OID string at h.a.a and maps it to a name through the table below;
		/// unknown OIDs come back unchanged.
		/// </summary>
		internal unsafe string aj()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			string oid;
			string result;

			if (info == null)
			{
				result = "";
			}
			else
			{
				oid = new string((sbyte *)(info)->h.a.a);
				result = a(oid);
			}

			return result;
		}

		internal void b(int length)
		{
			wn = length;
			return;
		}

		/// <summary>
		/// Null becomes an empty string before conversion through ibq42bt.a(8, ...). b() seeds this
		/// field with the current tick count as a decimal string.
		/// </summary>
		internal void f(string serial)
		{
			if (serial == null)
			{
				serial = "";
			}
			
			wf = j2cs.ibq42d.a(ibq42bt.a(8, j2cs.ibq42d.a(serial)));
			return;
		}

		/// <summary>
		/// With a selection, the hex is written from the last serial byte to the first, because
		/// CryptoAPI stores the serial in little-endian order. Example: bytes {0x01, 0x02} give
		/// "0201". Without a selection, the stored wf is returned.
		/// </summary>
		internal unsafe string q()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			string hex;
			byte * serial;
			int length;
			string result;

			if (info == null)
			{
				result = wf != null ? wf : "";
			}
			else
			{
				hex = "";
				serial = (byte *)(void *)(IntPtr)(info)->b.b;
				length = (info)->b.a;

				while (length > 0)
				{
					int value = serial[--length];
					hex = hex + value.ToString("X2");
				}

				result = hex;
			}

			return result;
		}

		internal void g(string algorithm)
		{
			aa = algorithm != null ? algorithm : "";
		}

		/// <summary>
		/// With no selection, returns the algorithm set through g(string). Otherwise it maps the
		/// OID string at c.a through the table.
		/// </summary>
		internal unsafe string ax()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			string result;

			if (info == null)
			{
				result = aa;
			}
			else
			{
				result = a(new string((sbyte *)(info)->c.a));
			}

			return result;
		}

		/// <summary>
		/// Appends label when flag is set and clears that bit, so whatever remains after all checks
		/// can be reported as other purposes.
		/// </summary>
		private static void a(int flag, string label, ref string text, ref int usage)
		{
			if ((usage & flag) != 0)
			{
				usage = usage & ~flag;
				text = text + label;
			}

			return;
		}

		/// <summary>
		/// Flags are checked from 128 down to 2. Example: 0xA0 gives "Digital Signatures, Key
		/// Encryption". 0x81 gives "Digital Signatures, Other Purposes: 00000001" and keeps the
		/// comma, because the text no longer ends with ", ".
		/// </summary>
		internal string k()
		{
			int usage = az();
			string text = "";

			a(128, "Digital Signatures, ", ref text, ref usage);
			a(64, "Key Authentication, ", ref text, ref usage);
			a(32, "Key Encryption, ", ref text, ref usage);
			a(16, "Data Encryption, ", ref text, ref usage);
			a(8, "Key Agreement, ", ref text, ref usage);
			a(4, "Certificate Signing, ", ref text, ref usage);
			a(2, "Key Signing, ", ref text, ref usage);

			if (usage != 0)
			{
				text = text + "Other Purposes: " + usage.ToString("X8");
			}

			if (text.EndsWith(", "))
			{
				text = text.Substring(0, text.Length - 2);
			}

			string result = text;
			return result;
		}

		internal void d(int usage)
		{
			y = usage;
		}

		/// <summary>
		/// Passes a short with a size of 1, so the usage value lies between 0 and 255. usage starts
		/// at 0 and stays 0 if the call writes nothing.
		/// </summary>
		internal unsafe int az()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			short usage;
			int result;

			if (info == null)
			{
				result = 0;
			}
			else
			{
				usage = 0;
				ibq42c0.CertGetIntendedKeyUsage(wi->a, (IntPtr)(void *)info, ref usage, 1);
				result = usage;
			}

			return result;
		}

		/// <summary>
		/// Null is stored as an empty string.
		/// </summary>
		internal void e(string version)
		{
			v = version != null ? version : "";
		}

		/// <summary>
		/// Stored values 0, 1 and 2 show as V1, V2 and V3; any other value is shown as its raw
		/// number. With no selection, v is returned.
		/// </summary>
		internal unsafe string w()
		{
			ibq42gb * info = wi == null ? null : wi->d;
			string version;
			string result;

			if (info == null)
			{
				result = v != null ? v : "";
			}
			else
			{
				switch ((info)->a)
				{
					case 0:
					{
						version = "V1";
						break;
					}

					case 1:
					{
						version = "V2";
						break;
					}

					case 2:
					{
						version = "V3";
						break;
					}

					default:
					{
						version = (info)->a.ToString();
						break;
					}

				}

				result = version;
			}

			return result;
		}

		/// <summary>
		/// When setting.a() is true, the current value is returned as text. Otherwise the value
		/// from setting.d() (setting.b() for CSP) is stored and ibq42ec.r is returned. CertKeyType
		/// goes through e(int), so an invalid value throws error 202.
		/// </summary>
		protected internal override j2cs.ibq42d dw(ibq42bg setting)
		{
			j2cs.ibq42d result;

			if (setting.a(j2cs.ibq42d.a("CertValidityTime")))
			{
				if (setting.a())
				{
					result = j2cs.ibq42d.a(j2cs.ibq42d.a(ibq42ec.r) + g());
				}
				else
				{
					g(setting.d());
					result = ibq42ec.r;
				}
			}
			else if (setting.a(j2cs.ibq42d.a("CertKeyLength")))
			{
				if (setting.a())
				{
					result = j2cs.ibq42d.a(j2cs.ibq42d.a(ibq42ec.r) + r());
				}
				else
				{
					this.a(setting.d());
					result = ibq42ec.r;
				}
			}
			else if (setting.a(j2cs.ibq42d.a("CSP")))
			{
				if (setting.a())
				{
					result = j2cs.ibq42d.a(a1());
				}
				else
				{
					b(j2cs.ibq42d.a(setting.b()));
					result = ibq42ec.r;
				}
			}
			else if (setting.a(j2cs.ibq42d.a("CertKeyType")))
			{
				if (setting.a())
				{
					result = j2cs.ibq42d.a("" + z());
				}
				else
				{
					e(setting.d());
					result = ibq42ec.r;
				}
			}
			else
			{
				result = base.dw(setting);
			}

			return result;
		}

		/// <summary>
		/// Reads the whole file in 1024-byte chunks until c returns 0, then resets the fields with
		/// a2() before loading the bytes through c. Any ibq42ez becomes error 303 if the file never
		/// opened, otherwise 305, which also covers failures inside a2() or c(). The input is
		/// closed in every case.
		/// </summary>
		internal void a(j2cs.ibq42d fileName)
		{
			j2cs.ibq42t input = null;

			try
			{
				input = new j2cs.ibq42t(j2cs.ibq42d.a(fileName));
				byte [] buffer = new byte[1024];
				ibq42ap data = new ibq42ap();
				int count = 0;

				while ((count = input.c(buffer)) > 0)
				{
					data.a(buffer, 0, count);
				}

				a2();
				c(data.f());
			}
			catch (ibq42ez)
			{
				if (input == null)
				{
					throw new ibq42as(303, j2cs.ibq42d.a("Can't open certificate file."));
				}
				else
				{
					throw new ibq42as(305, j2cs.ibq42d.a("Can't read from certificate file."));
				}

			}
			finally
			{
				if (input != null)
				{
					input.c();
				}
			}

			return;
		}

		/// <summary>
		/// Writes the PEM text from av(). When nothing is selected, av() returns ibq42ec.p and that
		/// is what gets written. Errors map to 303 or 305 the same way as in the reader.
		/// </summary>
		internal void d(j2cs.ibq42d fileName)
		{
			j2cs.ibq42h output = null;

			try
			{
				output = new j2cs.ibq42h(j2cs.ibq42d.a(fileName));
				output.b(av());
			}
			catch (ibq42ez)
			{
				if (output == null)
				{
					throw new ibq42as(303, j2cs.ibq42d.a("Can't open certificate file."));
				}
				else
				{
					throw new ibq42as(305, j2cs.ibq42d.a("Can't read from certificate file."));
				}

			}
			finally
			{
				if (output != null)
				{
					output.c();
				}
			}

			return;
		}

		/// <summary>
		/// Forwards to the three-argument overload with true; the overload below passes false.
		/// </summary>
		internal void a(j2cs.ibq42d name, int value)
		{
			a(name, value, true);
			return;
		}

		internal void b(j2cs.ibq42d name, int value)
		{
			a(name, value, false);
			return;
		}

		/// <summary>
		/// Reselects using the current store and subject, with false, before deleting, so the
		/// certificate removed is the one that subject currently matches.
		/// CertDeleteCertificateFromStore frees the context it is given, so wi is cleared
		/// afterwards instead of being freed again.
		/// </summary>
		internal unsafe void s()
		{
			wq.a((ibq42go)this, t(), ref we, false);

			if (wi == null)
			{
				throw new ibq42gv(10272, j2cs.ibq42d.a("Please select a certificate first."));
			}

			if (!ibq42c0.CertDeleteCertificateFromStore((IntPtr)(void *)wi))
			{
				throw new ibq42gv(10287, j2cs.ibq42d.a("Can't delete certificate."));
			}

			this.av((object)null);
			return;
		}

		/// <summary>
		/// Acquires the container under CSP u, trying flags 0 and then flags 8. If a key of type wj
		/// already exists it throws 10221 rather than replacing it. The CryptGenKey flags carry wn
		/// in their upper 16 bits: 1024 gives 0x04000001. The handles are released on every path.
		/// </summary>
		internal void g(j2cs.ibq42d container)
		{
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;

			try
			{
				if (!ibq42c0.a(ref provider, j2cs.ibq42d.a(container), u, 1, 0) && !ibq42c0.a(ref provider, j2cs.ibq42d.a(container), u, 1, 8))
				{
					string message = String.Format("Could not create new keyset: {0}", nsoftware.Sys.Internal.Private.ibq42a.a());
					throw new ibq42gv(10221, j2cs.ibq42d.a(message));
				}

				if (ibq42c0.CryptGetUserKey(provider, wj, ref key))
				{
					string message = "Could not generate key: a key with that name already exists.";
					throw new ibq42gv(10221, j2cs.ibq42d.a(message));
				}

				if (!ibq42c0.CryptGenKey(provider, wj, (uint)(wn << 16 | 1), ref key))
				{
					string error = nsoftware.Sys.Internal.Private.ibq42a.a();
					throw new ibq42gv(10222, j2cs.ibq42d.a("Could not generate key: " + error));
				}

			}
			finally
			{
				if (provider != IntPtr.Zero)
				{
					ibq42c0.CryptReleaseContext(provider, 0);
				}

				if (key != IntPtr.Zero)
				{
					ibq42c0.CryptDestroyKey(key);
				}

			}

			return;
		}

		/// <summary>
		/// Acquiring with flags 16 removes the container. A failure throws 10221.
		/// </summary>
		internal void c(j2cs.ibq42d container)
		{
			IntPtr provider = IntPtr.Zero;

			try
			{
				if (!ibq42c0.a(ref provider, j2cs.ibq42d.a(container), u, 1, 16))
				{
					throw new ibq42gv(10221, j2cs.ibq42d.a("Could not delete keyset."));
				}

			}
			finally
			{
				if (provider != IntPtr.Zero)
				{
					ibq42c0.CryptReleaseContext(provider, 0);
				}

			}

			return;
		}

		/// <summary>
		/// ibq42bt.b extracts the bytes labelled NEW CERTIFICATE REQUEST, and CryptDecodeObject
		/// decodes them with struct type 4 into a 2048-byte buffer, failing if the result is
		/// larger. A struct copied from the start of that buffer supplies b for building the
		/// certificate with serial, and c, which becomes its h field. The encoded certificate is
		/// returned wrapped with the CERTIFICATE label.
		/// </summary>
		internal unsafe j2cs.ibq42d a(byte [] request, long serial)
		{
			byte [] der = ibq42bt.b(request, j2cs.ibq42d.a("NEW CERTIFICATE REQUEST"));
			int size = 2048;
			byte [] decoded = new byte[(int)(checked((uint)size))];
			bool ok = ibq42c0.CryptDecodeObject(65537, 4, der, der.Length, 0, decoded, ref size);

			if (!ok)
			{
				throw new nsoftware.Sys.Internal.Private.ibq42b();
			}

			ibq42a4 requestInfo;

			fixed (byte * buffer = &decoded[0])
			{
				requestInfo = *(ibq42a4 *)buffer;
			}

			ibq42gb certInfo = this.a(requestInfo.b, serial);
			certInfo.h = requestInfo.c;
			byte [] encoded = this.a(certInfo);
			byte [] pem = ibq42bt.c(encoded, j2cs.ibq42d.a("CERTIFICATE"));
			j2cs.ibq42d result = ibq42bt.c(pem);
			return result;
		}

		/// <summary>
		/// Lists every container of CSP u. flags is 1 on the first CryptGetProvParam call and 0
		/// after it, and size is restored each pass because the call shrinks it. Each container is
		/// checked for key specs 1 and 2. If opening or inspecting a container throws, it is
		/// reported with spec 0, an empty algorithm and length 0.
		/// </summary>
		internal j2cs.ibq42d n()
		{
			IntPtr provider = IntPtr.Zero;
			IntPtr key = IntPtr.Zero;
			uint flags = 1;
			int size = 256;
			byte [] buffer = new byte[(int)(checked((uint)size))];
			ae = new System.IO.StringWriter();
			string container;

			try
			{
				if (!ibq42c0.a(ref provider, (string)null, u, 1, 0xf0000000))
				{
					throw new ibq42gv(10221, j2cs.ibq42d.a("Could not acquire CSP."));
				}

				container = "";

				while (ibq42c0.CryptGetProvParam(provider, 2, buffer, ref size, flags))
				{
					flags = 0;
					container = a(buffer);
					ibq42an keyset = new ibq42an();

					try
					{
						keyset.a(u, container, 0);

						if (ibq42c0.CryptGetUserKey(keyset.b(), 1, ref key))
						{
							a(keyset.b(), container, 1);

							if (key != IntPtr.Zero)
							{
								ibq42c0.CryptDestroyKey(key);
							}
						}

						if (ibq42c0.CryptGetUserKey(keyset.b(), 2, ref key))
						{
							a(keyset.b(), container, 2);

							if (key != IntPtr.Zero)
							{
								ibq42c0.CryptDestroyKey(key);
							}
						}
					}
					catch
					{
						a(j2cs.ibq42d.a(container), 0, j2cs.ibq42d.a(""), 0);
					}

					size = buffer.Length;
				}
			}
			finally
			{
				if (provider != IntPtr.Zero)
				{
					ibq42c0.CryptReleaseContext(provider, 0);
				}

			}

			j2cs.ibq42d result = j2cs.ibq42d.a(ae.ToString());
			return result;
		}

		/// <summary>
		/// The string ends before the first zero byte. Example: "abc" followed by 0 gives length 3.
		/// </summary>
		private string a(byte [] data)
		{
			byte [] source = data;
			int length;
			string text;
			byte [] terminator = new byte[1];

			length = ibq42ap.c(source, terminator);
			text = j2cs.ibq42d.a(ibq42bt.c(data, 0, length));
			return text;
		}

		/// <summary>
		/// Writes one line, container, keySpec, algorithm and key length separated by tabs, and
		/// raises the container callback, but only when a user key exists; otherwise it returns
		/// false with no output. A failed parameter query still writes the line, with an empty
		/// algorithm or length 0.
		/// </summary>
		internal unsafe bool a(IntPtr provider, string container, int keySpec)
		{
			ibq42a3 * oidInfo = null;
			IntPtr key = IntPtr.Zero;
			int size = 256;
			byte [] buffer = new byte[(int)(checked((uint)size))];
			string algorithm = "";
			int keyLength = 0;
			bool ok = false;

			if (provider != IntPtr.Zero)
			{
				ok = ibq42c0.CryptGetUserKey(provider, keySpec, ref key);
			}

			if (!ok)
			{
				key = IntPtr.Zero;
			}

			try
			{
				if (key != IntPtr.Zero)
				{
					size = buffer.Length;
					ok = ibq42c0.CryptGetKeyParam(key, 7, buffer, ref size, 0);

					if (ok)
					{
						oidInfo = ibq42c0.CryptFindOIDInfo(3, buffer, 0);

						if (oidInfo != null)
						{
							// The OID info entry found for the buffer gives a string that is run
							// through the OID table.
							algorithm = a(new string((oidInfo)->b));
						}
					}

					size = buffer.Length;
					ok = ibq42c0.CryptGetKeyParam(key, 9, buffer, ref size, 0);

					if (ok)
					{
						// Key length is read from the first four bytes of the buffer,
						// little-endian.
						keyLength = BitConverter.ToInt32(buffer, 0);
					}

					ae.Write("{0}\t", container);
					ae.Write("{0}\t", keySpec);
					ae.Write("{0}\t", algorithm);
					ae.WriteLine("{0}", keyLength);
					a(j2cs.ibq42d.a(container), keySpec, j2cs.ibq42d.a(algorithm), keyLength);
					return true;
				}
				else
				{
					return false;
				}

			}
			finally
			{
				if (key != IntPtr.Zero)
				{
					ibq42c0.CryptDestroyKey(key);
				}
			}
		}

		/// <summary>
		/// Public entry point to the reset in b(); a(fileName) calls it before loading a file.
		/// </summary>
		internal void a2()
		{
			b();
		}

		/// <summary>
		/// Resets the per-certificate fields and the cached key. The store name, store type,
		/// password, CSP, key type, validity and key length are left as they are. The serial
		/// default is reseeded from DateTime.Now.Ticks, so each reset gets a new value.
		/// </summary>
		private void b()
		{
			vx = 0;
			v = j2cs.ibq42d.a(ibq42ec.r);
			wa = 65537;
			we = j2cs.ibq42d.a(ibq42ec.r);
			wm = j2cs.ibq42d.a(ibq42ec.r);
			wo = ibq42ec.p;
			wn = 1024;
			wg = j2cs.ibq42d.a(ibq42ec.r);
			wh = j2cs.ibq42d.a(ibq42ec.r);
			f("" + DateTime.Now.Ticks);
			x = j2cs.ibq42d.a(ibq42ec.r);
			y = 0;
			ac = ibq42ec.p;
			wp = ibq42ec.p;
		}

		/// <summary>
		/// Enumerates system stores with flags 65536, sending each name through the callback. A
		/// false result or any exception is rethrown as System.Exception carrying GetLastError. The
		/// pointers freed in finally are never set here, so only the wc cleanup can act.
		/// </summary>
		internal unsafe j2cs.ibq42d al()
		{
			vy = null;
			ibq42b2 * context = null;
			ibq42b2 * previous = null;
			ibq42ay * chain = null;
			ae = new System.IO.StringWriter();
			IntPtr store = IntPtr.Zero;

			try
			{
				if (!ibq42c0.CertEnumSystemStore(65536, IntPtr.Zero, IntPtr.Zero, vz))
				{
					String message = String.Format("Error enumerating certificate stores (error {0}).", nsoftware.Sys.Internal.Private.ibq42a.GetLastError());
					throw new System.Exception(message);
				}

			}
			catch
			{
				String message = String.Format("Error enumerating certificate stores (error {0}).", nsoftware.Sys.Internal.Private.ibq42a.GetLastError());
				throw new System.Exception(message);
			}
			finally
			{
				vx = 0;

				if (context != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)context);
				}

				if (previous != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)previous);
				}

				if (chain != null)
				{
					ibq42c0.CertFreeCertificateChain((IntPtr)(void *)chain);
				}

				switch (wc)
				{
					case 0:
					case 1:
					{
						if (store != IntPtr.Zero)
						{
							ibq42c0.CertCloseStore(store, 0);
						}

						break;
					}

					case 2:
					case 3:
					{
						wq.a(IntPtr.Zero, true);
						break;
					}

				}

			}

			j2cs.ibq42d result = j2cs.ibq42d.a(ae.ToString());
			return result;
		}

		/// <summary>
		/// Same walk as al() with flags 131072. Here only a false result is turned into an
		/// exception; other exceptions pass through unchanged.
		/// </summary>
		internal unsafe j2cs.ibq42d f()
		{
			vy = null;
			ibq42b2 * context = null;
			ibq42b2 * previous = null;
			ibq42ay * chain = null;
			ae = new System.IO.StringWriter();
			IntPtr store = IntPtr.Zero;

			try
			{
				if (!ibq42c0.CertEnumSystemStore(131072, IntPtr.Zero, IntPtr.Zero, vz))
				{
					throw new System.Exception("Error enumerating certificate stores (error 0x%x).");
				}

			}
			finally
			{
				vx = 0;

				if (context != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)context);
				}

				if (previous != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)previous);
				}

				if (chain != null)
				{
					ibq42c0.CertFreeCertificateChain((IntPtr)(void *)chain);
				}

				switch (wc)
				{
					case 0:
					case 1:
					{
						if (store != IntPtr.Zero)
						{
							ibq42c0.CertCloseStore(store, 0);
						}

						break;
					}

					case 2:
					case 3:
					{
						wq.a(IntPtr.Zero, true);
						break;
					}

				}

			}

			j2cs.ibq42d result = j2cs.ibq42d.a(ae.ToString());
			return result;
		}

		/// <summary>
		/// Lists every certificate in the store chosen by store name, type and password. Each line
		/// holds subject, issuer, serial, and 1 or 0 for whether property 6 is present.
		/// </summary>
		internal unsafe j2cs.ibq42d d()
		{
			vy = null;
			ibq42b2 * context = null;
			ibq42b2 * previous = null;
			ibq42ay * chain = null;
			ae = new System.IO.StringWriter();
			IntPtr store = IntPtr.Zero;
			string subject = "";
			string issuer = "";

			try
			{
				this.av((object)null);
				// Clears the selection before opening the store, so no earlier certificate stays
				// selected during or after the walk. A zero store handle throws 10271.
				store = wq.a(t(), at(), j2cs.ibq42d.a(au()), true);

				if (store == IntPtr.Zero)
				{
					throw new ibq42az(10271);
				}

				// Each find call receives the previous context and returns the next one, or null
				// at the end.
				while ((context = (ibq42b2 *)(void *)(IntPtr)ibq42c0.CertFindCertificateInStore(store, 65537, 0, 0, IntPtr.Zero, (IntPtr)(void *)previous)) != null)
				{
					// The find call has already released the previous context.
					previous = null;

					if (vy != null)
					{
						throw vy;
					}

					// The buffer's own length is the limit given to CertNameToStr, terminator
					// included; the string is cut at the first NUL.
					char [] nameBuffer = new char[1001];

					fixed (char * name = &nameBuffer[0])
					{
						if (ibq42c0.CertNameToStr(context->a, ref context->d->g, 0x20000003, name, nameBuffer.Length) != 0)
						{
							subject = new string(name);
						}
					}

					nameBuffer = new char[1001];

					fixed (char * name = &nameBuffer[0])
					{
						if (ibq42c0.CertNameToStr(context->a, ref context->d->d, 0x20000003, name, nameBuffer.Length) != 0)
						{
							issuer = new string(name);
						}
					}

					// Serial bytes are converted in stored order, unlike q(), which reverses them.
					string serial = a((byte *)(void *)(IntPtr)context->d->b.b, context->d->b.a);
					int keySize = 0;
					ibq42c0.CertGetCertificateContextProperty((IntPtr)(void *)context, 6, IntPtr.Zero, ref keySize);
					ae.Write("{0}\t", subject);
					ae.Write("{0}\t", issuer);
					ae.Write("{0}\t", serial);
					ae.WriteLine("{0}", keySize > 0 ? "1" : "0");
					// Copies the encoded bytes out of the context and wraps them with the
					// CERTIFICATE label for the callback.
					byte [] encoded = nsoftware.Sys.Internal.Private.ibq42a.a((IntPtr)(void *)context->b, (int)(context->c));
					encoded = ibq42bt.c(encoded, j2cs.ibq42d.a("CERTIFICATE"));
					// wi points at the listed certificate only while the callback runs, so the
					// listener's getters read it. The earlier selection is restored even if the
					// callback throws.
					ibq42b2 * selected = wi;
					wi = context;
					try
					{
						a(encoded, j2cs.ibq42d.a(subject), j2cs.ibq42d.a(issuer), j2cs.ibq42d.a(serial), keySize > 0);
					}
					finally
					{
						wi = selected;
					}
					previous = context;
				}

				// At loop end context is null and the last find call has consumed previous, so
				// finally frees neither.
				previous = null;
			}
			finally
			{
				vx = 0;

				if (context != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)context);
				}

				if (previous != null)
				{
					ibq42c0.CertFreeCertificateContext((IntPtr)(void *)previous);
				}

				if (chain != null)
				{
					ibq42c0.CertFreeCertificateChain((IntPtr)(void *)chain);
				}

				switch (wc)
				{
					case 0:
					case 1:
					{
						if (store != IntPtr.Zero)
						{
							ibq42c0.CertCloseStore(store, 0);
						}

						break;
					}

					case 2:
					case 3:
					{
						wq.a(IntPtr.Zero, true);
						break;
					}

				}

			}

			j2cs.ibq42d result = j2cs.ibq42d.a(ae.ToString());
			return result;
		}


		/// <summary>
		/// Store callback for CertEnumSystemStore. It marshals the Unicode name, writes it as a
		/// line and raises h. Returning false once vy is set stops the enumeration.
		/// </summary>
		private bool a(IntPtr storeName, uint flags, IntPtr storeInfo, IntPtr reserved, IntPtr arg)
		{
			string name = Marshal.PtrToStringUni(storeName);

			if (vx == 4)
			{
				name = "LOCAL_MACHINE\\" + name;
			}

			ae.WriteLine(name);
			h(j2cs.ibq42d.a(name));
			bool proceed = vy == null;
			return proceed;
		}

		/// <summary>
		/// Maps a dotted OID string to a short name; any OID not listed is returned unchanged.
		/// </summary>
		private static string a(string oid)
		{
			string name;

			switch (oid)
			{
				case "1.2.840.113549": name = "RSA"; break;
				case "1.2.840.113549.1": name = "PKCS"; break;
				case "1.2.840.113549.2": name = "RSA_HASH"; break;
				case "1.2.840.113549.3": name = "RSA_ENCRYPT"; break;
				case "1.2.840.113549.1.1": name = "PKCS_1"; break;
				case "1.2.840.113549.1.2": name = "PKCS_2"; break;
				case "1.2.840.113549.1.3": name = "PKCS_3"; break;
				case "1.2.840.113549.1.4": name = "PKCS_4"; break;
				case "1.2.840.113549.1.5": name = "PKCS_5"; break;
				case "1.2.840.113549.1.6": name = "PKCS_6"; break;
				case "1.2.840.113549.1.7": name = "PKCS_7"; break;
				case "1.2.840.113549.1.8": name = "PKCS_8"; break;
				case "1.2.840.113549.1.9": name = "PKCS_9"; break;
				case "1.2.840.113549.1.10": name = "PKCS_10"; break;
				case "1.2.840.113549.1.12": name = "PKCS_12"; break;
				case "1.2.840.113549.1.1.2": name = "RSA_MD2"; break;
				case "1.2.840.113549.1.1.3": name = "RSA_MD4"; break;
				case "1.2.840.113549.1.1.4": name = "RSA_MD5"; break;
				case "1.2.840.113549.1.1.1": name = "RSA_RSA"; break;
				case "1.2.840.113549.1.1.5": name = "RSA_SHA1RSA"; break;
				case "1.2.840.113549.1.3.1": name = "RSA_DH"; break;
				case "1.2.840.113549.1.7.1": name = "RSA_data"; break;
				case "1.2.840.113549.1.7.2": name = "RSA_signedData"; break;
				case "1.2.840.113549.1.7.3": name = "RSA_envelopedData"; break;
				case "1.2.840.113549.1.7.4": name = "RSA_signEnvData"; break;
				case "1.2.840.113549.1.7.5": name = "RSA_digestedData"; break;
				case "1.2.840.113549.1.7.6": name = "RSA_encryptedData"; break;
				case "1.2.840.113549.1.9.1": name = "RSA_emailAddr"; break;
				case "1.2.840.113549.1.9.2": name = "RSA_unstructName"; break;
				case "1.2.840.113549.1.9.3": name = "RSA_contentType"; break;
				case "1.2.840.113549.1.9.4": name = "RSA_messageDigest"; break;
				case "1.2.840.113549.1.9.5": name = "RSA_signingTime"; break;
				case "1.2.840.113549.1.9.6": name = "RSA_counterSign"; break;
				case "1.2.840.113549.1.9.7": name = "RSA_challengePwd"; break;
				case "1.2.840.113549.1.9.8": name = "RSA_unstructAddr"; break;
				case "1.2.840.113549.1.9.9": name = "RSA_extCertAttrs"; break;
				case "1.2.840.113549.1.9.15": name = "RSA_SMIMECapabilities"; break;
				case "1.2.840.113549.1.9.15.1": name = "RSA_preferSignedData"; break;
				case "1.2.840.113549.3.2": name = "RSA_RC2CBC"; break;
				case "1.2.840.113549.3.4": name = "RSA_RC4"; break;
				case "1.2.840.113549.3.7": name = "RSA_DES_EDE3_CBC"; break;
				case "1.2.840.113549.3.9": name = "RSA_RC5_CBCPad"; break;
				case "1.2.840.10046": name = "ANSI_x942"; break;
				case "1.2.840.10046.2.1": name = "ANSI_x942_DH"; break;
				case "1.2.840.10040": name = "X957"; break;
				case "1.2.840.10040.4.1": name = "X957_DSA"; break;
				case "1.2.840.10040.4.3": name = "DATA_STRUCTURE"; break;
				case "2.5": name = "DS"; break;
				case "2.5.8": name = "DSALG"; break;
				case "2.5.8.1": name = "DSALG_CRPT"; break;
				case "2.5.8.2": name = "DSALG_HASH"; break;
				case "2.5.8.3": name = "DSALG_SIGN"; break;
				case "2.5.8.1.1": name = "DSALG_RSA"; break;
				case "1.3.14": name = "OIW"; break;
				case "1.3.14.3.2": name = "OIWSEC"; break;
				case "1.3.14.3.2.2": name = "OIWSEC_md4RSA"; break;
				case "1.3.14.3.2.3": name = "OIWSEC_md5RSA"; break;
				case "1.3.14.3.2.4": name = "OIWSEC_md4RSA2"; break;
				case "1.3.14.3.2.6": name = "OIWSEC_desECB"; break;
				case "1.3.14.3.2.7": name = "OIWSEC_desCBC"; break;
				case "1.3.14.3.2.8": name = "OIWSEC_desOFB"; break;
				case "1.3.14.3.2.9": name = "OIWSEC_desCFB"; break;
				case "1.3.14.3.2.10": name = "OIWSEC_desMAC"; break;
				case "1.3.14.3.2.11": name = "OIWSEC_rsaSign"; break;
				case "1.3.14.3.2.12": name = "OIWSEC_dsa"; break;
				case "1.3.14.3.2.13": name = "OIWSEC_shaDSA"; break;
				case "1.3.14.3.2.14": name = "OIWSEC_mdc2RSA"; break;
				case "1.3.14.3.2.15": name = "OIWSEC_shaRSA"; break;
				case "1.3.14.3.2.16": name = "OIWSEC_dhCommMod"; break;
				case "1.3.14.3.2.17": name = "OIWSEC_desEDE"; break;
				case "1.3.14.3.2.18": name = "OIWSEC_sha"; break;
				case "1.3.14.3.2.19": name = "OIWSEC_mdc2"; break;
				case "1.3.14.3.2.20": name = "OIWSEC_dsaComm"; break;
				case "1.3.14.3.2.21": name = "OIWSEC_dsaCommSHA"; break;
				case "1.3.14.3.2.22": name = "OIWSEC_rsaXchg"; break;
				case "1.3.14.3.2.23": name = "OIWSEC_keyHashSeal"; break;
				case "1.3.14.3.2.24": name = "OIWSEC_md2RSASign"; break;
				case "1.3.14.3.2.25": name = "OIWSEC_md5RSASign"; break;
				case "1.3.14.3.2.26": name = "OIWSEC_sha1"; break;
				case "1.3.14.3.2.27": name = "OIWSEC_dsaSHA1"; break;
				case "1.3.14.3.2.28": name = "OIWSEC_dsaCommSHA1"; break;
				case "1.3.14.3.2.29": name = "OIWSEC_sha1RSASign"; break;
				case "1.3.14.7.2": name = "OIWDIR"; break;
				case "1.3.14.7.2.1": name = "OIWDIR_CRPT"; break;
				case "1.3.14.7.2.2": name = "OIWDIR_HASH"; break;
				case "1.3.14.7.2.3": name = "OIWDIR_SIGN"; break;
				case "1.3.14.7.2.2.1": name = "OIWDIR_md2"; break;
				case "1.3.14.7.2.3.1": name = "OIWDIR_md2RSA"; break;
				case "2.16.840.1.101.2.1": name = "INFOSEC"; break;
				case "2.16.840.1.101.2.1.1.1": name = "INFOSEC_sdnsSignature"; break;
				case "2.16.840.1.101.2.1.1.2": name = "INFOSEC_mosaicSignature"; break;
				case "2.16.840.1.101.2.1.1.3": name = "INFOSEC_sdnsConfidentiality"; break;
				case "2.16.840.1.101.2.1.1.4": name = "INFOSEC_mosaicConfidentiality"; break;
				case "2.16.840.1.101.2.1.1.5": name = "INFOSEC_sdnsIntegrity"; break;
				case "2.16.840.1.101.2.1.1.6": name = "INFOSEC_mosaicIntegrity"; break;
				case "2.16.840.1.101.2.1.1.7": name = "INFOSEC_sdnsTokenProtection"; break;
				case "2.16.840.1.101.2.1.1.8": name = "INFOSEC_mosaicTokenProtection"; break;
				case "2.16.840.1.101.2.1.1.9": name = "INFOSEC_sdnsKeyManagement"; break;
				case "2.16.840.1.101.2.1.1.10": name = "INFOSEC_mosaicKeyManagement"; break;
				case "2.16.840.1.101.2.1.1.11": name = "INFOSEC_sdnsKMandSig"; break;
				case "2.16.840.1.101.2.1.1.12": name = "INFOSEC_mosaicKMandSig"; break;
				case "2.16.840.1.101.2.1.1.13": name = "INFOSEC_SuiteASignature"; break;
				case "2.16.840.1.101.2.1.1.14": name = "INFOSEC_SuiteAConfidentiality"; break;
				case "2.16.840.1.101.2.1.1.15": name = "INFOSEC_SuiteAIntegrity"; break;
				case "2.16.840.1.101.2.1.1.16": name = "INFOSEC_SuiteATokenProtection"; break;
				case "2.16.840.1.101.2.1.1.17": name = "INFOSEC_SuiteAKeyManagement"; break;
				case "2.16.840.1.101.2.1.1.18": name = "INFOSEC_SuiteAKMandSig"; break;
				case "2.16.840.1.101.2.1.1.19": name = "INFOSEC_mosaicUpdatedSig"; break;
				case "2.16.840.1.101.2.1.1.20": name = "INFOSEC_mosaicKMandUpdSig"; break;
				case "2.16.840.1.101.2.1.1.21": name = "INFOSEC_mosaicUpdatedInteg"; break;
				default: name = oid; break;
			}

			return name;
		}

		/// <summary>
		/// Every callback below is virtual, so a subclass can handle events directly. The base
		/// versions forward to af only when it is set.
		/// </summary>
		internal virtual void a(byte [] data, j2cs.ibq42d subject, j2cs.ibq42d issuer, j2cs.ibq42d serial, int keyUsage, int keyLength)
		{
			if (af != null)
			{
				af.a(data, subject, issuer, serial, keyUsage, keyLength);
			}

			return;
		}

		/// <summary>
		/// Raised by d() for each certificate, while wi temporarily points at it.
		/// </summary>
		internal virtual void a(byte [] data, j2cs.ibq42d subject, j2cs.ibq42d issuer, j2cs.ibq42d serial, bool hasPrivateKey)
		{
			if (af != null)
			{
				af.a(data, subject, issuer, serial, hasPrivateKey);
			}

			return;
		}

		/// <summary>
		/// Raised for each key found in a container, and once with spec 0 when a container cannot
		/// be read.
		/// </summary>
		internal virtual void a(j2cs.ibq42d container, int keySpec, j2cs.ibq42d algorithm, int keyLength)
		{
			if (af != null)
			{
				af.a(container, keySpec, algorithm, keyLength);
			}

			return;
		}

		internal virtual void a(int code, j2cs.ibq42d message)
		{
			if (af != null)
			{
				af.a(code, message);
			}

			return;
		}

		/// <summary>
		/// Raised by the store callback with each store name.
		/// </summary>
		internal virtual void h(j2cs.ibq42d storeName)
		{
			if (af != null)
			{
				af.a(storeName);
			}

			return;
		}

	}
}
