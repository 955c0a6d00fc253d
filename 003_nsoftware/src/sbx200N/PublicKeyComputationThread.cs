/*
 * Runs one public-key computation on a background thread and stores its results in the token it
 * was built for. Execute picks a routine by token.t: Elgamal encryption or signature preparation,
 * prime generation, DSA signing preparation, or RSA, DSA or Elgamal key generation. Each routine
 * writes into token fields and sets completed only on success. The long big-number calls take
 * IsRunning, so they stop once the thread is terminated. After the routine, Execute passes the
 * thread to token.U.
 */
using System;
using SBMath;
using SBThreading;
using SBPKIAsync;
using SBBaseClasses;
namespace sbx200N
{
	internal sealed class PublicKeyComputationThread : TElThread, IDisposable, IElDisposalTarget
	{
		/// <summary>
		/// Supplies the inputs (token.t, token.r, token.H, token.l) and receives every output, so
		/// it must be set before Execute runs.
		/// </summary>
		internal TElPublicKeyComputationToken token;
		/// <summary>
		/// generator and publicKey are created empty in the constructors and only read here, so
		/// they must hold values before an Elgamal or DSA preparation runs. Destroy frees them.
		/// </summary>
		internal TLInt generator;
		internal TLInt publicKey;
		/// <summary>
		/// Size in bits, which the routines convert to 32-bit digits (bits &gt;&gt; 5) or to bytes
		/// (bits &gt;&gt; 3).
		/// </summary>
		internal int bits;
		/// <summary>
		/// Stays false if a routine fails, is stopped, or the token type matches no case.
		/// </summary>
		internal bool completed;
		internal TElDisposalHelper disposalHelper;
		/// <summary>
		/// Picks a random odd exponent not above token.r whose GCD with token.r less one is 1. It
		/// then raises generator and publicKey to that exponent modulo token.r, storing the results
		/// in token.exw and token.exx.
		/// </summary>
		internal void PrepareElgamalEncryption()
		{
			TLInt exponent = default(TLInt);
			global::SBMath.__Global.LCreate(out exponent);
			TLInt primeMinusOne = default(TLInt);
			global::SBMath.__Global.LCreate(out primeMinusOne);
			TLInt inverse = default(TLInt);
			global::SBMath.__Global.LCreate(out inverse);
			TLInt one = default(TLInt);
			global::SBMath.__Global.LCreate(out one);
			try
			{
				bool coprime;
				do
				{
					// The random value has token.r's digit length and is halved until it no longer
					// exceeds token.r.
					global::SBMath.__Global.LGenerate(ref exponent, token.r.Length);
					while (true)
					{
						if (!global::SBMath.__Global.LGreater(exponent, token.r))
						{
							break;
						}
						global::SBMath.__Global.LShr(ref exponent);
					}
					// Forces the exponent odd, for example a low digit of 0xA4 becomes 0xA5.
					exponent.Digits[0] = (exponent.Digits[0] | 1u);
					global::SBMath.__Global.LSub(token.r, one, ref primeMinusOne);
					// token.exx briefly holds the GCD for the coprimality test and is overwritten
					// by the second modular power below.
					global::SBMath.__Global.LGCD(exponent, primeMinusOne, ref token.exx, ref inverse);
					coprime = (token.exx.Length == 1 && token.exx.Digits[0] == 1u);
				}
				while (!coprime);
				try
				{
					global::SBMath.__Global.LMModPower(generator, exponent, token.r, ref token.exw, IsRunning, null, true);
					global::SBMath.__Global.LMModPower(this.publicKey, exponent, token.r, ref token.exx, IsRunning, null, true);
				}
				catch (global::System.Exception ex)
				{
					// If the handler says the exception should propagate, it is rethrown.
					// Otherwise the method returns with completed still false.
					if (global::SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return;
				}
				completed = true;
			}
			finally
			{
				global::SBMath.__Global.LDestroy(ref exponent);
				global::SBMath.__Global.LDestroy(ref primeMinusOne);
				global::SBMath.__Global.LDestroy(ref inverse);
				global::SBMath.__Global.LDestroy(ref one);
			}
		}
		/// <summary>
		/// Uses the same exponent search as the encryption case, but keeps token.r less one in
		/// token.exy and leaves the second GCD output in token.E. It computes only generator to the
		/// exponent modulo token.r, into token.exw.
		/// </summary>
		internal void PrepareElgamalSignature()
		{
			TLInt exponent = default(TLInt);
			global::SBMath.__Global.LCreate(out exponent);
			TLInt gcd = default(TLInt);
			global::SBMath.__Global.LCreate(out gcd);
			TLInt one = default(TLInt);
			global::SBMath.__Global.LCreate(out one);
			try
			{
				global::SBMath.__Global.LSub(token.r, one, ref token.exy);
				bool coprime;
				do
				{
					global::SBMath.__Global.LGenerate(ref exponent, token.r.Length);
					while (true)
					{
						if (!global::SBMath.__Global.LGreater(exponent, token.r))
						{
							break;
						}
						global::SBMath.__Global.LShr(ref exponent);
					}
					exponent.Digits[0] = (exponent.Digits[0] | 1u);
					global::SBMath.__Global.LGCD(exponent, token.exy, ref gcd, ref token.E);
					coprime = (gcd.Length == 1 && gcd.Digits[0] == 1u);
				}
				while (!coprime);
				try
				{
					// Unlike the other calls, this passes the thread itself as callback data,
					// which IsRunning ignores.
					global::SBMath.__Global.LMModPower(generator, exponent, token.r, ref token.exw, IsRunning, this, true);
				}
				catch (global::System.Exception ex)
				{
					if (global::SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					{
						throw;
					}
					return;
				}
				completed = true;
			}
			finally
			{
				global::SBMath.__Global.LDestroy(ref exponent);
				global::SBMath.__Global.LDestroy(ref gcd);
				global::SBMath.__Global.LDestroy(ref one);
			}
		}
		/// <summary>
		/// Fills token.k with a prime of bits &gt;&gt; 5 32-bit digits. For example, 1024 bits
		/// gives 32 digits, and bit counts not divisible by 32 are rounded down.
		/// </summary>
		internal void GeneratePrime()
		{
			try
			{
				global::SBMath.__Global.LGenPrime(token.k, bits >> 5, false, IsRunning, null, true);
			}
			catch (global::System.Exception ex)
			{
				if (global::SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return;
			}
			completed = true;
		}
		/// <summary>
		/// Picks a random nonce in token.g below token.H, computes token.s as generator^token.g mod
		/// token.l, and then sets token.u to token.s mod token.H.
		/// </summary>
		internal void PrepareDSASignature()
		{
			TLInt nonceSource = default(TLInt);
			global::SBMath.__Global.LCreate(out nonceSource);
			try
			{
				// Draw 64 bits more than the subprime holds and reduce, so the nonce covers the
				// whole range below token.H with negligible bias.
				global::SBRandom.__Global.SBRndGenerateLInt(nonceSource, (token.H.Length << 2) + 8);
				global::SBMath.__Global.LModEx(nonceSource, token.H, ref token.g);
			}
			finally
			{
				global::SBMath.__Global.LDestroy(ref nonceSource);
			}
			try
			{
				global::SBMath.__Global.LMModPower(generator, token.g, token.l, ref token.s, IsRunning, null, true);
			}
			catch (global::System.Exception ex)
			{
				if (global::SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return;
			}
			// This is reached only if the exponentiation returned normally, so token.u is never
			// taken from a partial token.s.
			global::SBMath.__Global.LModEx(token.s, token.H, ref token.u);
			completed = true;
		}
		/// <summary>
		/// Generates an RSA key of the given bit length, decodes the produced private-key blob into
		/// its parts, and copies the blob and each part into token.
		/// </summary>
		internal void GenerateRSAKey()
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
				int byteLength = bits >> 3;
				// Buffers are sized as capacities, and the generator rewrites each size variable
				// with the length it used. For bits = 2048: byteLength is 256, the modulus and
				// exponent buffers are 260 bytes, and keyBlobSize is 1024 + 128 + 1 + 5 + 64 =
				// 1222.
				int modulusSize = byteLength + 4;
				int privateExponentSize = modulusSize;
				int publicExponentSize = modulusSize;
				int keyBlobSize = byteLength * 4 + (byteLength >> 1) + 1 + 5 + 64;
				global::SBUtils.__Global.SetLength(ref modulus, modulusSize);
				global::SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				global::SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				global::SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				if (!global::SBRSA.__Global.Generate(bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref keyBlob, ref keyBlobSize, IsRunning, this))
				{
					throw new ndE("RSA generation failed");
				}
				int prime1Size = byteLength;
				int prime2Size = byteLength;
				int exponent1Size = byteLength;
				int exponent2Size = byteLength;
				int coefficientSize = byteLength;
				// Generation has rewritten these sizes, so they are reset to full capacity before
				// decoding. keyBlobSize keeps the generated blob length, and that length trims
				// keyBlob at the SetLength below.
				modulusSize = byteLength + 4;
				privateExponentSize = modulusSize;
				publicExponentSize = modulusSize;
				global::SBUtils.__Global.SetLength(ref prime1, prime1Size);
				global::SBUtils.__Global.SetLength(ref prime2, prime2Size);
				global::SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
				global::SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
				global::SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
				global::SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				global::SBUtils.__Global.SetLength(ref modulus, modulusSize);
				global::SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				global::SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				if (!global::SBRSA.__Global.DecodePrivateKey(keyBlob, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
				{
					throw new ndE("RSA private key decoding failed");
				}
				// token.eyb gets its own copy of the blob bytes, because keyBlob is released in
				// the finally block.
				global::SBUtils.__Global.SetLength(ref token.eyb, keyBlobSize);
				global::SBUtils.__Global.SBMove(keyBlob, 0, token.eyb, 0, keyBlobSize);
				global::SBUtils.__Global.PointerToLInt(ref token.C, modulus, modulusSize);
				global::SBUtils.__Global.PointerToLInt(ref token.exz, privateExponent, privateExponentSize);
				global::SBUtils.__Global.PointerToLInt(ref token.Y, publicExponent, publicExponentSize);
				global::SBUtils.__Global.PointerToLInt(ref token.J, prime1, prime1Size);
				global::SBUtils.__Global.PointerToLInt(ref token.w, prime2, prime2Size);
				global::SBUtils.__Global.PointerToLInt(ref token.eya, exponent1, exponent1Size);
				global::SBUtils.__Global.PointerToLInt(ref token.d, exponent2, exponent2Size);
				global::SBUtils.__Global.PointerToLInt(ref token.I, coefficient, coefficientSize);
				completed = true;
			}
			finally
			{
				// Every temporary buffer is released whether generation succeeded or threw.
				global::SBUtils.__Global.ReleaseArray(ref modulus);
				global::SBUtils.__Global.ReleaseArray(ref privateExponent);
				global::SBUtils.__Global.ReleaseArray(ref publicExponent);
				global::SBUtils.__Global.ReleaseArray(ref keyBlob);
				global::SBUtils.__Global.ReleaseArray(ref prime1);
				global::SBUtils.__Global.ReleaseArray(ref prime2);
				global::SBUtils.__Global.ReleaseArray(ref exponent1);
				global::SBUtils.__Global.ReleaseArray(ref exponent2);
				global::SBUtils.__Global.ReleaseArray(ref coefficient);
			}
		}
		/// <summary>
		/// Generates DSA parameters and a key pair of the given bit length, then copies them and
		/// the key blob into token.
		/// </summary>
		internal void GenerateDSAKey()
		{
			byte[] prime = null;
			byte[] subprime = null;
			byte[] baseValue = null;
			byte[] publicValue = null;
			byte[] privateValue = null;
			byte[] keyBlob = null;
			try
			{
				int byteLength = bits >> 3;
				int primeSize = byteLength + 4;
				// The subprime buffer is a fixed 20 bytes (160 bits). For bits = 1024: byteLength
				// is 128, primeSize is 132, and keyBlobSize is 132 * 4 + 85 = 613.
				int subprimeSize = 20;
				int baseSize = primeSize;
				int publicSize = primeSize;
				int privateSize = primeSize;
				int keyBlobSize = primeSize * 4 + 85;
				global::SBUtils.__Global.SetLength(ref prime, primeSize);
				global::SBUtils.__Global.SetLength(ref subprime, subprimeSize);
				global::SBUtils.__Global.SetLength(ref baseValue, baseSize);
				global::SBUtils.__Global.SetLength(ref publicValue, publicSize);
				global::SBUtils.__Global.SetLength(ref privateValue, privateSize);
				global::SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				if (!global::SBDSA.__Global.Generate(bits, ref prime, ref primeSize, ref subprime, ref subprimeSize, ref baseValue, ref baseSize, ref publicValue, ref publicSize, ref privateValue, ref privateSize, ref keyBlob, ref keyBlobSize, IsRunning, this))
				{
					throw new ndE("DSA generation failed");
				}
				// token.l takes the prime, token.H the subprime, token.p the base, token.q the
				// private value and token.N the public value. PrepareDSASignature later reads l
				// and H.
				global::SBUtils.__Global.PointerToLInt(ref token.l, prime, primeSize);
				global::SBUtils.__Global.PointerToLInt(ref token.H, subprime, subprimeSize);
				global::SBUtils.__Global.PointerToLInt(ref token.p, baseValue, baseSize);
				global::SBUtils.__Global.PointerToLInt(ref token.q, privateValue, privateSize);
				global::SBUtils.__Global.PointerToLInt(ref token.N, publicValue, publicSize);
				global::SBUtils.__Global.SetLength(ref token.eyb, keyBlobSize);
				global::SBUtils.__Global.SBMove(keyBlob, 0, token.eyb, 0, keyBlobSize);
				completed = true;
			}
			finally
			{
				global::SBUtils.__Global.ReleaseArray(ref prime);
				global::SBUtils.__Global.ReleaseArray(ref subprime);
				global::SBUtils.__Global.ReleaseArray(ref baseValue);
				global::SBUtils.__Global.ReleaseArray(ref publicValue);
				global::SBUtils.__Global.ReleaseArray(ref privateValue);
				global::SBUtils.__Global.ReleaseArray(ref keyBlob);
			}
		}
		/// <summary>
		/// Generates an Elgamal key of the given bit length directly into token.r, token.exx,
		/// token.exy and token.x. A false result throws, and Execute's handler decides whether that
		/// exception propagates.
		/// </summary>
		internal void GenerateElgamalKey()
		{
			if (!global::SBElgamal.__Global.Generate(bits, token.r, token.exx, token.exy, token.x, IsRunning, this))
			{
				throw new ndE("Elgamal generation failed");
			}
			completed = true;
		}
		/// <summary>
		/// Progress callback for the long big-number routines that returns false once termination
		/// has been requested, asking them to stop.
		/// </summary>
		internal bool IsRunning(object data)
		{
			return !Terminated;
		}
		protected override void Execute()
		{
			try
			{
				// There is no default case, so any other token type does nothing and leaves
				// completed false.
				switch (token.t)
				{
				case TSBPublicKeyComputationTokenType.ttElgamalEncrypt:
					PrepareElgamalEncryption();
					break;
				case TSBPublicKeyComputationTokenType.ttElgamalSign:
					PrepareElgamalSignature();
					break;
				case TSBPublicKeyComputationTokenType.ttPrimeGeneration:
					GeneratePrime();
					break;
				case TSBPublicKeyComputationTokenType.ttDSASign:
					PrepareDSASignature();
					break;
				case TSBPublicKeyComputationTokenType.ttDSAGeneration:
					GenerateDSAKey();
					break;
				case TSBPublicKeyComputationTokenType.ttRSAGeneration:
					GenerateRSAKey();
					break;
				case TSBPublicKeyComputationTokenType.ttElgamalGeneration:
					GenerateElgamalKey();
					break;
				}
			}
			catch (global::System.Exception ex)
			{
				// Exceptions the handler suppresses still reach token.U below, while rethrown ones
				// skip it.
				if (global::SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
			}
			token.U(this);
		}
		/// <summary>
		/// Passes true to the base parameter the other constructor exposes as createSuspended.
		/// generator and publicKey start empty.
		/// </summary>
		public PublicKeyComputationThread(TElPublicKeyComputationToken token)
			: base(true)
		{
			this.token = token;
			global::SBMath.__Global.LCreate(out generator);
			global::SBMath.__Global.LCreate(out publicKey);
			completed = false;
			disposalHelper = new TElDisposalHelper();
		}
		/// <summary>
		/// Used by ThreadMetaClass.@new. It leaves token null, so token must be assigned before the
		/// thread runs.
		/// </summary>
		public PublicKeyComputationThread(bool createSuspended)
			: base(createSuspended)
		{
			token = null;
			global::SBMath.__Global.LCreate(out generator);
			global::SBMath.__Global.LCreate(out publicKey);
			completed = false;
			disposalHelper = new TElDisposalHelper();
		}
		/// <summary>
		/// Frees only the two big-number fields and leaves token untouched.
		/// </summary>
		public void Destroy()
		{
			global::SBMath.__Global.LDestroy(ref generator);
			global::SBMath.__Global.LDestroy(ref publicKey);
		}
		/// <summary>
		/// Routes disposal through disposalHelper with this thread as the target.
		/// </summary>
		public void Dispose()
		{
			disposalHelper.DisposeOfMe(this, true);
		}
		public override TElThread.MetaClass GetMetaClass()
		{
			return ThreadMetaClass.Instance;
		}
		public sealed class ThreadMetaClass : TElThread.MetaClass
		{
			internal static readonly ThreadMetaClass Instance;
			public ThreadMetaClass()
			{
			}
			public override global::System.Type get_ActualType()
			{
				return typeof(PublicKeyComputationThread);
			}
			static ThreadMetaClass()
			{
				Instance = new ThreadMetaClass();
			}
			public override object @new(bool createSuspended)
			{
				return new PublicKeyComputationThread(createSuspended);
			}
		}
	}
}
