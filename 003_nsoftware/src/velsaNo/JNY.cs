/*
 * Carries out one long-running public-key computation on a worker thread, chosen by the operation
 * code in the computation token. Execute dispatches that code to one of seven methods. Each method
 * reads its inputs from the token or from the generator and publicValue fields, writes its results
 * back into token fields, and sets succeeded only when it completes. Big-number work reports
 * through OnMathProgress, so terminating the thread stops it. Execute ends by handing the thread
 * to the token's M method. Both constructors allocate the generator and publicValue integers, and
 * Destroy frees them.
 */
using sb240N;
using sb47F;
using sb47d;
using sb487;
using sbx240M;
using sbx480;
using sbx492;
using sbx493;
using sbx85E;
using sbx9a7;
using sbxAAA;
using sbxAD3;
using sbxADD;
using sbxAFD;
using sbxAFF;
using sbxAd9;
using sbxB18;
using sbxB35;
using sbxB38;
using sbxB4C;
using sbxB9F;
using sbxC82;
using sbxCB9;
using sbxCBB;
using sbxD92;
using sbxE3A;
using sbxE9C;
using sbxE9E;
using sbxEE5;
using sbxF11;
using sbxF9A;
using sbxFEB;
using sbxIAA;
using sbxIC7;
using sbxICD;
using sbxIF3;
using sbxIF5;
using sbxIF6;
using sbxIF9;
using sbxIFB;
using sbxIFD;
using sbxIFE;
using sbxIFG;
using sbxIFH;
using sbxIFI;
using sbxII5;
using sbxII6;
using sbxJB9;
using sbxJD1;
using sbxJDE;
using syspublickeycrypto;
using sysrandom;
using sysutils;
using sysx493;
using sysx494;
using sysx496;
using sysx497;
using sysx4B8;
using sysx4FE;
using sysx526;
using sysx53D;
using sysx54B;
using sysx56D;
using sysx578;
using sysx581;
using sysx59C;
using sysx5A9;
using sysx5DC;
using sysx664;
using sysxAAA;
using sysxAB3;
using sysxACA;
using sysxACB;
using sysxACE;
using sysxAD8;
using sysxAE9;
using sysxB1A;
using sysxB1C;
using sysxB37;
using sysxB39;
using sysxB49;
using sysxB4B;
using sysxB92;
using sysxB95;
using sysxBA8;
using sysxC15;
using sysxD3B;
using sysxD3D;
using sysxD40;
using sysxD48;
using sysxE12;
using sysxE85;
using sysxECC;
using sysxED7;
using sysxEEE;
using sysxF22;
using sysxF27;
using sysxF43;
using sysxF54;
using sysxF67;
using sysxF6F;
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace velsaNo
{
	internal sealed class JNY : SBThreading.TElThread, System.IDisposable, SBBaseClasses.IElDisposalTarget
	{
		internal SBPKIAsync.TElPublicKeyComputationToken token;

		internal SBMath.TLInt generator;

		internal SBMath.TLInt publicValue;

		internal int keyBits;

		internal bool succeeded;

		internal SBBaseClasses.TElDisposalHelper disposalHelper;

		/// <summary>
		/// Picks a random odd exponent k no larger than token.l whose GCD with (l minus subtrahend)
		/// is 1. It then raises both generator and publicValue to k modulo l, storing the results
		/// in token.p and token.e.
		/// </summary>
		internal void ElgamalEncrypt()
		{
			SBMath.TLInt candidate;
			SBMath.__Global.LCreate(out candidate);
			SBMath.TLInt difference;
			SBMath.__Global.LCreate(out difference);
			SBMath.TLInt cofactor;
			SBMath.__Global.LCreate(out cofactor);
			SBMath.TLInt subtrahend;
			SBMath.__Global.LCreate(out subtrahend);
			try
			{
				bool coprime;
				do
				{
					// Random candidate with as many digits as token.l; halving while it is greater
					// than l brings it down to at most l.
					SBMath.__Global.LGenerate(ref candidate, this.token.l.Length);
					while (SBMath.__Global.LGreater(candidate, this.token.l))
					{
						SBMath.__Global.LShr(ref candidate);
					}
					// Forces the candidate odd before the coprimality test.
					candidate.Digits[0] = (candidate.Digits[0] | 1u);
					SBMath.__Global.LSub(this.token.l, subtrahend, ref difference);
					// The GCD lands in token.e, which serves only as scratch here and is
					// overwritten by the second power below.
					SBMath.__Global.LGCD(candidate, difference, ref this.token.e, ref cofactor);
					// A candidate is kept only when the GCD is exactly one: a single digit equal
					// to 1.
					coprime = (this.token.e.Length == 1 && this.token.e.Digits[0] == 1u);
				}
				while (!coprime);
				try
				{
					// Both powers use the same exponent k and modulus token.l. Any exception here,
					// unless rethrown, makes the method return with succeeded still false.
					SBMath.__Global.LMModPower(this.generator, candidate, this.token.l, ref this.token.p, new SBMath.TSBMathProgressFunc(this.OnMathProgress), null, true);
					SBMath.__Global.LMModPower(this.publicValue, candidate, this.token.l, ref this.token.e, new SBMath.TSBMathProgressFunc(this.OnMathProgress), null, true);
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return;
				}
				this.succeeded = true;
			}
			finally
			{
				// Temporaries are freed on every exit path, including the early return and a
				// rethrow.
				SBMath.__Global.LDestroy(ref candidate);
				SBMath.__Global.LDestroy(ref difference);
				SBMath.__Global.LDestroy(ref cofactor);
				SBMath.__Global.LDestroy(ref subtrahend);
			}
		}

		internal void ElgamalSign()
		{
			SBMath.TLInt candidate;
			SBMath.__Global.LCreate(out candidate);
			SBMath.TLInt divisor;
			SBMath.__Global.LCreate(out divisor);
			SBMath.TLInt subtrahend;
			SBMath.__Global.LCreate(out subtrahend);
			try
			{
				// Unlike ElgamalEncrypt, the difference is stored in token.gkd, so it outlives
				// this method.
				SBMath.__Global.LSub(this.token.l, subtrahend, ref this.token.gkd);
				bool coprime;
				do
				{
					SBMath.__Global.LGenerate(ref candidate, this.token.l.Length);
					while (SBMath.__Global.LGreater(candidate, this.token.l))
					{
						SBMath.__Global.LShr(ref candidate);
					}
					candidate.Digits[0] = (candidate.Digits[0] | 1u);
					// divisor receives the GCD and token.I the other output of LGCD; the loop
					// repeats until divisor is 1.
					SBMath.__Global.LGCD(candidate, this.token.gkd, ref divisor, ref this.token.I);
					coprime = (divisor.Length == 1 && divisor.Digits[0] == 1u);
				}
				while (!coprime);
				try
				{
					// Only generator^k mod l is stored, in token.p; the exponent itself is freed
					// in the finally block.
					SBMath.__Global.LMModPower(this.generator, candidate, this.token.l, ref this.token.p, new SBMath.TSBMathProgressFunc(this.OnMathProgress), this, true);
				}
				catch (System.Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return;
				}
				this.succeeded = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref candidate);
				SBMath.__Global.LDestroy(ref divisor);
				SBMath.__Global.LDestroy(ref subtrahend);
			}
		}

		internal void GeneratePrime()
		{
			try
			{
				// keyBits >> 5 turns bits into 32-bit digits, so 1024 bits gives 32; the prime is
				// written into token.j.
				SBMath.__Global.LGenPrime(this.token.j, this.keyBits >> 5, false, new SBMath.TSBMathProgressFunc(this.OnMathProgress), null, true);
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return;
			}
			this.succeeded = true;
		}

		internal void DSASign()
		{
			SBMath.TLInt nonceSource;
			SBMath.__Global.LCreate(out nonceSource);
			try
			{
				// Random value sized from token.u's digit count as u.Length * 4 + 8, which is 28
				// for a 5-digit u; LModEx then reduces it into token.w, a value below u.
				SBRandom.__Global.SBRndGenerateLInt(ref nonceSource, this.token.u.Length * 4 + 8);
				SBMath.__Global.LModEx(nonceSource, this.token.u, ref this.token.w);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref nonceSource);
			}
			// The nonce temporary is already freed here; a failure in the random step above is not
			// caught in this method and reaches Execute.
			try
			{
				// R = generator^w mod gkf, then T = R mod u; gkf and u are the fields GenerateDSA
				// fills from P and Q.
				SBMath.__Global.LMModPower(this.generator, this.token.w, this.token.gkf, ref this.token.R, new SBMath.TSBMathProgressFunc(this.OnMathProgress), null, true);
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return;
			}
			SBMath.__Global.LModEx(this.token.R, this.token.u, ref this.token.T);
			this.succeeded = true;
		}

		internal void GenerateRSA()
		{
			byte[] modulus = null;
			byte[] privateExponent = null;
			byte[] publicExponent = null;
			byte[] keyBlob = null;
			byte[] prime1 = null;
			byte[] prime2 = null;
			byte[] exponent1 = null;
			byte[] exponent2 = null;
			byte[] coefficient = null;
			try
			{
				// Sizes follow the key length. For keyBits 2048, byteCount is 256, the modulus and
				// exponent buffers get 260 bytes, and the blob gets 256*4 + 128 + 1 + 5 + 64 =
				// 1222 bytes.
				int byteCount = this.keyBits >> 3;
				int modulusSize = byteCount + 4;
				int privateExponentSize = modulusSize;
				int publicExponentSize = modulusSize;
				int keyBlobSize = byteCount * 4 + (byteCount >> 1) + 1 + 5 + 64;
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				// Generate writes the lengths it used back through the size arguments; a false
				// result becomes a JNb exception.
				if (!SBRSA.__Global.Generate(this.keyBits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref keyBlob, ref keyBlobSize, new SBMath.TSBMathProgressFunc(this.OnMathProgress), this))
				{
					throw new JNb("RSA generation failed");
				}
				int prime1Size = byteCount;
				int prime2Size = byteCount;
				int exponent1Size = byteCount;
				int exponent2Size = byteCount;
				int coefficientSize = byteCount;
				// Sizes are reset to buffer capacity because Generate replaced them with used
				// lengths. keyBlobSize keeps the length Generate reported, so the blob is resized
				// to it.
				modulusSize = byteCount + 4;
				privateExponentSize = modulusSize;
				publicExponentSize = modulusSize;
				SBUtils.__Global.SetLength(ref prime1, prime1Size);
				SBUtils.__Global.SetLength(ref prime2, prime2Size);
				SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
				SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
				SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				// The components are read back out of the blob Generate produced, not taken from
				// Generate's own outputs.
				if (!SBRSA.__Global.DecodePrivateKey(keyBlob, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
				{
					throw new JNb("RSA private key decoding failed");
				}
				// The blob is copied into token.U before the local buffers are released in
				// finally.
				SBUtils.__Global.SetLength(ref this.token.U, keyBlobSize);
				SBBufferUtils.__Global.SBMove(keyBlob, 0, this.token.U, 0, keyBlobSize);
				// Token fields: S is the modulus, gke the private exponent, d the public exponent,
				// y and C the primes, N and h the two exponents, and V the coefficient.
				SBMath.__Global.PointerToLInt(ref this.token.S, modulus, modulusSize);
				SBMath.__Global.PointerToLInt(ref this.token.gke, privateExponent, privateExponentSize);
				SBMath.__Global.PointerToLInt(ref this.token.d, publicExponent, publicExponentSize);
				SBMath.__Global.PointerToLInt(ref this.token.y, prime1, prime1Size);
				SBMath.__Global.PointerToLInt(ref this.token.C, prime2, prime2Size);
				SBMath.__Global.PointerToLInt(ref this.token.N, exponent1, exponent1Size);
				SBMath.__Global.PointerToLInt(ref this.token.h, exponent2, exponent2Size);
				SBMath.__Global.PointerToLInt(ref this.token.V, coefficient, coefficientSize);
				this.succeeded = true;
			}
			finally
			{
				// Every buffer is released, including after a thrown JNb.
				SBUtils.__Global.ReleaseArray(ref modulus);
				SBUtils.__Global.ReleaseArray(ref privateExponent);
				SBUtils.__Global.ReleaseArray(ref publicExponent);
				SBUtils.__Global.ReleaseArray(ref keyBlob);
				SBUtils.__Global.ReleaseArray(ref prime1);
				SBUtils.__Global.ReleaseArray(ref prime2);
				SBUtils.__Global.ReleaseArray(ref exponent1);
				SBUtils.__Global.ReleaseArray(ref exponent2);
				SBUtils.__Global.ReleaseArray(ref coefficient);
			}
		}

		internal void GenerateDSA()
		{
			byte[] primeP = null;
			byte[] primeQ = null;
			byte[] generatorG = null;
			byte[] publicY = null;
			byte[] privateX = null;
			byte[] keyBlob = null;
			try
			{
				// For keyBits 1024, byteCount is 128 and the P, G, Y and X buffers are 132 bytes.
				// Q is fixed at 20 bytes, and the blob is 132*4 + 85 = 613 bytes.
				int byteCount = this.keyBits >> 3;
				int primePSize = byteCount + 4;
				int primeQSize = 20;
				int generatorGSize = primePSize;
				int publicYSize = primePSize;
				int privateXSize = primePSize;
				int keyBlobSize = primePSize * 4 + 85;
				SBUtils.__Global.SetLength(ref primeP, primePSize);
				SBUtils.__Global.SetLength(ref primeQ, primeQSize);
				SBUtils.__Global.SetLength(ref generatorG, generatorGSize);
				SBUtils.__Global.SetLength(ref publicY, publicYSize);
				SBUtils.__Global.SetLength(ref privateX, privateXSize);
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				if (!SBDSA.__Global.Generate(this.keyBits, ref primeP, ref primePSize, ref primeQ, ref primeQSize, ref generatorG, ref generatorGSize, ref publicY, ref publicYSize, ref privateX, ref privateXSize, ref keyBlob, ref keyBlobSize, new SBMath.TSBMathProgressFunc(this.OnMathProgress), this))
				{
					throw new JNb("DSA generation failed");
				}
				// Token fields: gkf is P, u is Q, G the generator, X the private value and gkg the
				// public value; DSASign later reads gkf and u.
				SBMath.__Global.PointerToLInt(ref this.token.gkf, primeP, primePSize);
				SBMath.__Global.PointerToLInt(ref this.token.u, primeQ, primeQSize);
				SBMath.__Global.PointerToLInt(ref this.token.G, generatorG, generatorGSize);
				SBMath.__Global.PointerToLInt(ref this.token.X, privateX, privateXSize);
				SBMath.__Global.PointerToLInt(ref this.token.gkg, publicY, publicYSize);
				SBUtils.__Global.SetLength(ref this.token.U, keyBlobSize);
				SBBufferUtils.__Global.SBMove(keyBlob, 0, this.token.U, 0, keyBlobSize);
				this.succeeded = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref primeP);
				SBUtils.__Global.ReleaseArray(ref primeQ);
				SBUtils.__Global.ReleaseArray(ref generatorG);
				SBUtils.__Global.ReleaseArray(ref publicY);
				SBUtils.__Global.ReleaseArray(ref privateX);
				SBUtils.__Global.ReleaseArray(ref keyBlob);
			}
		}

		internal void GenerateElgamal()
		{
			// Results go straight into token fields l, e, gkd and o; l is the modulus that
			// ElgamalEncrypt and ElgamalSign later use.
			if (!SBElgamal.__Global.Generate(this.keyBits, this.token.l, this.token.e, this.token.gkd, this.token.o, new SBMath.TSBMathProgressFunc(this.OnMathProgress), this))
			{
				throw new JNb("Elgamal generation failed");
			}
			this.succeeded = true;
		}

		internal bool OnMathProgress(object data)
		{
			// Returning false once Terminated is set tells the math routines to stop.
			return !this.Terminated;
		}

		protected override void Execute()
		{
			try
			{
				// Codes 0 to 6 each map to one method; any other code runs nothing and succeeded
				// stays false.
				switch ((int)this.token.c)
				{
				case 0:
					this.ElgamalEncrypt();
					break;
				case 1:
					this.ElgamalSign();
					break;
				case 3:
					this.GeneratePrime();
					break;
				case 2:
					this.DSASign();
					break;
				case 4:
					this.GenerateDSA();
					break;
				case 5:
					this.GenerateRSA();
					break;
				case 6:
					this.GenerateElgamal();
					break;
				}
			}
			catch (System.Exception ex)
			{
				// A swallowed exception, including a JNb from a failed generator, leaves succeeded
				// false; a rethrow skips the token callback below.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
			}
			// Called after every run that did not rethrow, successful or not, so whatever reads
			// the outcome has to go by succeeded.
			this.token.M(this);
		}

		/// <summary>
		/// Created suspended so keyBits, generator and publicValue can be set before the thread
		/// starts.
		/// </summary>
		public JNY(SBPKIAsync.TElPublicKeyComputationToken computationToken) : base(true)
		{
			this.token = computationToken;
			SBMath.__Global.LCreate(out this.generator);
			SBMath.__Global.LCreate(out this.publicValue);
			this.succeeded = false;
			this.disposalHelper = new SBBaseClasses.TElDisposalHelper();
		}

		public JNY(bool createSuspended) : base(createSuspended)
		{
			this.token = null;
			SBMath.__Global.LCreate(out this.generator);
			SBMath.__Global.LCreate(out this.publicValue);
			this.succeeded = false;
			this.disposalHelper = new SBBaseClasses.TElDisposalHelper();
		}

		public void Destroy()
		{
			// Frees only the two big integers made in the constructors; the token's fields are
			// left to the token.
			SBMath.__Global.LDestroy(ref this.generator);
			SBMath.__Global.LDestroy(ref this.publicValue);
		}

		public void Dispose()
		{
			this.disposalHelper.DisposeOfMe(this, true);
		}

		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return JNY.Vb.Instance;
		}

		public sealed class Vb : SBThreading.TElThread.MetaClass
		{
			internal static readonly JNY.Vb Instance;

			public Vb()
			{
			}

			public override System.Type get_ActualType()
			{
				return typeof(JNY);
			}

			static Vb()
			{
				JNY.Vb.Instance = new JNY.Vb();
			}

			public override object @new(bool createSuspended)
			{
				return new JNY(createSuspended);
			}
		}
	}
}
