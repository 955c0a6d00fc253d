/*
 * Holds support types for key and signature work. bVS maps between two integer level codes and
 * between a comma-separated option list and a bit set. bVY and bVT are threads: bVY generates key
 * material, and bVT runs one public-key operation chosen by fnn. Each thread records whether it
 * finished, stores any error message, and notifies its owner when Execute ends. bVW is an error
 * type, and bVf groups buffers with a release method.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBThreading;

namespace sbx220k
{
	public class bVS
	{
		/// <summary>
		/// Maps one level code to another. Some inputs share an output: 5 and 6 both give 6, 7 and
		/// 8 give 7, and 19 and 20 give 15. Unlisted codes raise "Unsupported level", and 0 is
		/// returned only if jV.n returns.
		/// </summary>
		public static int A(int level)
		{
			switch (level)
			{
				default:
					jV.n(16777217, "Unsupported level");
					return 0;
				case 1:
					return 2;
				case 2:
					return 3;
				case 3:
					return 4;
				case 4:
					return 5;
				case 5:
				case 6:
					return 6;
				case 7:
				case 8:
					return 7;
				case 13:
					return 9;
				case 14:
					return 10;
				case 15:
					return 11;
				case 16:
					return 12;
				case 17:
				case 18:
					return 13;
				case 19:
				case 20:
					return 15;
				case 22:
					return 8;
				case 21:
					return 16;
			}
		}

		/// <summary>
		/// Maps in the reverse direction from A but is not always its inverse. A(6)=6 while L(6)=5,
		/// and A(20)=15 while L(15)=19. Any unlisted value gives 0 without raising an error.
		/// </summary>
		public static int L(short level)
		{
			switch (level)
			{
				default:
					return 0;
				case 2:
					return 1;
				case 3:
					return 2;
				case 4:
					return 3;
				case 5:
					return 4;
				case 6:
					return 5;
				case 7:
					return 7;
				case 8:
					return 22;
				case 9:
					return 13;
				case 10:
					return 14;
				case 11:
					return 15;
				case 12:
					return 16;
				case 13:
					return 17;
				case 15:
					return 19;
				case 16:
					return 21;
			}
		}

		/// <summary>
		/// Parses a comma-separated option list into bits, comparing each token without regard to
		/// case. Empty input or "none" gives 0. Example:
		/// "EncodeIRI,UseP7MExtensionForExtendedCAdES" gives 2|1 = 3, and a repeated token leaves
		/// the result unchanged.
		/// </summary>
		public static int h(string value)
		{
			string rest = jV.jq(jV.L(value));
			if (jV.V(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				return 0;
			}
			int result = 0;
			while (!jV.V(rest))
			{
				string text;
				int separator = jV.p(rest, ",");
				// Without a comma, the rest of the string is the last token and the loop ends.
				if (separator >= jV.t())
				{
					text = jV.L(jV.W(rest, jV.t(), separator - jV.t()));
					rest = jV.L(jV.t(rest, separator + 1));
				}
				else
				{
					text = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(text, "usep7mextensionforextendedcades", true))
				{
					result |= 1;
				}
				else if (SBStrUtils.__Global.StringEquals(text, "encodeiri", true))
				{
					result |= 2;
				}
				else
				{
					// One unknown token makes the whole parse fail, and no partial result is
					// returned.
					throw new jP(1048580, "Invalid value");
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the list that h parses, always in a fixed order. Flags 3 give
		/// "UseP7MExtensionForExtendedCAdES,EncodeIRI", and bits other than 1 and 2 are ignored.
		/// </summary>
		public static string V(int flags)
		{
			string text = "";
			if ((1 & flags) > 0)
			{
				text = "UseP7MExtensionForExtendedCAdES";
			}
			if ((2 & flags) > 0)
			{
				if (!jV.V(text))
				{
					text += ",";
				}
				text += "EncodeIRI";
			}
			return text;
		}
	}
	/// <summary>
	/// Worker thread that generates key material in fnk with the bit size fnj, plus o when it is
	/// set.
	/// </summary>
	internal sealed class bVY : TElThread
	{
		/// <summary>
		/// True only when generation returned without throwing.
		/// </summary>
		internal bool fni;

		internal int fnj;

		internal int o;

		internal SBPublicKeyCrypto.TElPublicKeyMaterial fnk;

		internal string G;

		internal void A(long total, long current, object data, ref bool cancel)
		{
			bVY thread = this;
			// Progress callback that asks for cancellation once the thread is terminated.
			cancel = thread.Terminated;
		}

		protected override void Execute()
		{
			fni = false;
			try
			{
				// DSA material uses the overload that takes both sizes, but only when oG set a
				// non-zero o. All other material uses the single-size call.
				if (fnk is SBPublicKeyCrypto.TElDSAKeyMaterial && o != 0)
				{
					(fnk as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(fnj, o);
				}
				else
				{
					fnk.InternalGenerate(fnj);
				}
				fni = true;
			}
			catch (Exception ex)
			{
				// If the default handler returns true the exception is rethrown. Otherwise its
				// message is kept for h().
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				this.G = ex.Message;
			}
			// The owning key material is notified after success and after a caught failure.
			fnk.OnThreadTerminate(this);
		}

		public bVY(bool createSuspended) : base(createSuspended)
		{
			fni = false;
			fnj = 0;
			o = 0;
			this.G = "";
			fnk = null;
		}

		/// <summary>
		/// Passes true for createSuspended, so oU and oG can be called before the thread runs.
		/// </summary>
		public bVY(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial) : this(true)
		{
			this.fnk = keyMaterial;
		}

		[SpecialName]
		public bool J()
		{
			return fni;
		}

		[SpecialName]
		public void oU(int bits)
		{
			fnj = bits;
		}

		[SpecialName]
		public void oG(int qBits)
		{
			o = qBits;
		}

		[SpecialName]
		public string h()
		{
			return this.G;
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return bVY.wC.J;
		}

		/// <summary>
		/// Factory that TElThread uses to create bVY, with one shared instance J.
		/// </summary>
		public sealed class wC : TElThread.MetaClass
		{
			internal static readonly bVY.wC J;

			public wC()
			{
			}

			public override Type get_ActualType()
			{
				return typeof(bVY);
			}

			static wC()
			{
				J = new bVY.wC();
			}

			public override object @new(bool createSuspended)
			{
				return new bVY(createSuspended);
			}
		}
	}
	/// <summary>
	/// Worker thread that runs the operation fnn on fnm and reports success through A(), the error
	/// text through h(), and a verification result through J().
	/// </summary>
	internal sealed class bVT : TElThread
	{
		internal bool fnl;

		internal SBPublicKeyCrypto.TElPublicKeyCrypto fnm;

		internal SBPublicKeyCrypto.TSBPublicKeyOperation fnn;

		internal Stream fno;

		internal Stream b;

		internal Stream R;

		internal int K;

		internal int x;

		/// <summary>
		/// Set only by the two verify operations. Other operations leave it as it was.
		/// </summary>
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult y;

		internal bool o;

		internal string fnp;

		internal void V(long total, long current, object data, ref bool cancel)
		{
			bVT thread = this;
			cancel = thread.Terminated;
		}

		protected override void Execute()
		{
			fnl = false;
			fnp = "";
			try
			{
				// When M(true) was called, the stream overloads get fno as input, b as output and
				// K as a count. verify_hash instead passes R and a second count x.
				if (o)
				{
					switch (fnn)
					{
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_encrypt:
							fnm.InternalEncrypt(fno, this.b, K);
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_decrypt:
							fnm.InternalDecrypt(fno, this.b, K);
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_sign:
							fnm.InternalSign(fno, this.b, K);
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_sign_hash:
							fnm.InternalSignDetached(fno, this.b, K);
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_verify:
							y = fnm.InternalVerify(fno, this.b, K);
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_verify_hash:
							y = fnm.InternalVerifyDetached(fno, R, K, x);
							break;
					}
				}
				else
				{
					// Without streams, each operation is called with no arguments.
					switch (fnn)
					{
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_encrypt:
							fnm.InternalEncrypt();
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_decrypt:
							fnm.InternalDecrypt();
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_sign:
							fnm.InternalSign();
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_sign_hash:
							fnm.InternalSignDetached();
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_verify:
							y = fnm.InternalVerify();
							break;
						case SBPublicKeyCrypto.TSBPublicKeyOperation.operation_verify_hash:
							y = fnm.InternalVerifyDetached();
							break;
					}
				}

				// Set whenever no exception occurred, including when fnn matches none of the
				// cases.
				fnl = true;
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				fnp = ex.Message;
			}
			fnm.OnThreadTerminate(this);
		}

		public bVT(bool createSuspended) : base(createSuspended)
		{
			fnm = null;
			fno = null;
			this.b = null;
			R = null;
			o = false;
			fnl = false;
			fnp = "";
		}

		public bVT(SBPublicKeyCrypto.TElPublicKeyCrypto crypto) : this(true)
		{
			this.fnm = crypto;
		}

		[SpecialName]
		public void d(Stream stream)
		{
			fno = stream;
		}

		[SpecialName]
		public void n(Stream stream)
		{
			this.b = stream;
		}

		[SpecialName]
		public void V(Stream stream)
		{
			R = stream;
		}

		[SpecialName]
		public void q(int count)
		{
			K = count;
		}

		[SpecialName]
		public void Y(int count)
		{
			x = count;
		}

		[SpecialName]
		public void O(SBPublicKeyCrypto.TSBPublicKeyOperation operation)
		{
			fnn = operation;
		}

		[SpecialName]
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult J()
		{
			return y;
		}

		[SpecialName]
		public void M(bool useStreams)
		{
			o = useStreams;
		}

		[SpecialName]
		public string h()
		{
			return fnp;
		}

		[SpecialName]
		public bool A()
		{
			return fnl;
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return bVT.wK.J;
		}

		public sealed class wK : TElThread.MetaClass
		{
			internal static readonly bVT.wK J;

			public wK()
			{
			}

			public override Type get_ActualType()
			{
				return typeof(bVT);
			}

			static wK()
			{
				J = new bVT.wK();
			}

			public override object @new(bool createSuspended)
			{
				return new bVT(createSuspended);
			}
		}
	}
	internal sealed class bVW : SBBaseClasses.ESecureBlackboxError
	{
		public bVW(string message) : base(message)
		{
		}
	}
	/// <summary>
	/// Groups two byte buffers, two integers and a ulong buffer. A releases the three buffers and
	/// leaves H and d unchanged.
	/// </summary>
	internal struct bVf
	{
		internal byte[] q;

		internal byte[] b;

		internal int H;

		internal int d;

		internal ulong[] t;

		internal void A()
		{
			SBUtils.__Global.ReleaseArrays(ref this.q, ref this.b);
			SBUtils.__Global.ReleaseArray(ref t);
		}
	}
}
