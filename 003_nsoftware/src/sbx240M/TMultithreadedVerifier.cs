/*
 * Runs public-key work on background threads derived from TElThread. The work covers key
 * generation for a key-material object, encrypt, sign and verify operations for a crypto
 * processor, and big-integer computations described by a computation token; the file also holds
 * small holders for progress and OCSP response data. Each thread is set up through its fields or
 * setters before it runs. Execute then does the work and passes any exception to
 * DefaultExceptionHandler, rethrowing only when that returns true, and otherwise records success
 * or an error message. If Execute does not rethrow, it ends by handing the thread back to its
 * owner through OnThreadTerminate or the token's G, so the owner can read the results.
 */
using System;
using System.IO;


namespace sbx240M
{
	#pragma warning disable 0108
	
	/// <summary>
	/// Mutable holder for a progress report: source, position, data and a cancel flag. Source has a
	/// setter but no getter, and no accessor checks its value.
	/// </summary>
	internal sealed class ThreadProgressInfo
	{
		protected internal Thr source;
		protected internal long position;
		protected internal TwL data;
		protected internal bool cancel;
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSource(Thr value)
		{
			source = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long GetPosition()
		{
			return position;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPosition(long value)
		{
			position = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TwL GetData()
		{
			return data;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetData(TwL value)
		{
			data = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetCancel()
		{
			return cancel;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCancel(bool value)
		{
			cancel = value;
		}
}
	/// <summary>
	/// Same shape as ThreadProgressInfo, with source typed as Thg and data typed as Pr.
	/// </summary>
	internal sealed class TaskProgressInfo
	{
		protected internal Thg source;
		protected internal long position;
		protected internal Pr data;
		protected internal bool cancel;
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSource(Thg value)
		{
			source = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long GetPosition()
		{
			return position;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPosition(long value)
		{
			position = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Pr GetData()
		{
			return data;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetData(Pr value)
		{
			data = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetCancel()
		{
			return cancel;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetCancel(bool value)
		{
			cancel = value;
		}
}
	/// <summary>
	/// Generates a key for one key-material object on its own thread, then reports back through
	/// that object's OnThreadTerminate.
	/// </summary>
	internal sealed class KeyGenerationThread :  SBThreading.TElThread 
	{
		/// <summary>
		/// Stays false unless InternalGenerate returns without throwing.
		/// </summary>
		internal bool success;
		internal int bits;
		/// <summary>
		/// Zero means the single-argument InternalGenerate is used, even for DSA material.
		/// </summary>
		internal int extraBits;
		internal SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial;
		internal string errorMessage;

        /// <summary>
        /// Progress callback that sets cancel to the thread's Terminated flag, so a caller polling
        /// it stops once the thread is terminated; total, current and data are ignored.
        /// </summary>
        internal void OnProgress( long total, long current, System.Object data, ref bool cancel )
        {
  var thread = this;
  cancel = thread.Terminated;
}
		
		
		protected override void Execute()
		{
			// Reset first so a failed run never keeps an earlier true value.
			success = false;
			try {
				// The two-argument form is chosen only when the material is TElDSAKeyMaterial and
				// extraBits is non-zero. For example, DSA material with extraBits 0 calls
				// InternalGenerate(bits).
				if ((!(keyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial)) || (extraBits == 0)) keyMaterial.InternalGenerate(bits); else (keyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(bits, extraBits);
				success = true;
			} catch ( System.Exception ex) {
 // When the handler returns true the exception propagates, and the OnThreadTerminate call below is
 // skipped.
 if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
   throw;
  
			  // Only the message is kept; the exception object itself is dropped.
			  errorMessage = ex.Message;
			}
			// Runs after success and errorMessage are final, so the material can read both from
			// this thread.
			keyMaterial.OnThreadTerminate(this);
		}
		/// <summary>
		/// Leaves all settings at their defaults; the metaclass uses this to build instances.
		/// </summary>
		public KeyGenerationThread(bool createSuspended) : base(createSuspended)
			{
			 success = false;
			bits = 0;
			extraBits = 0;
			errorMessage = "";
			 keyMaterial = null;
			}

		/// <summary>
		/// Created suspended, so SetBits and SetExtraBits can be applied before the thread runs.
		/// </summary>
		public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial material) : this(true)
			{
			 keyMaterial = material;
			}

	#region Property accessors

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSuccess()
{
  return success;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetBits(int value)
{
  bits = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetExtraBits(int value)
{
  extraBits = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage()
{
  return errorMessage;
}
	#endregion
	/// <summary>
	/// Returns the shared metaclass singleton, which reports this type and creates new instances.
	/// </summary>
	public override SBThreading.TElThread.MetaClass GetMetaClass() { return KeyGenerationThread.KeyGenerationThreadMetaClass.Instance; }

		public sealed class KeyGenerationThreadMetaClass : SBThreading.TElThread.MetaClass
		{
			internal static readonly KeyGenerationThreadMetaClass Instance;

			static KeyGenerationThreadMetaClass()
			{
				Instance = new KeyGenerationThreadMetaClass();
			}

			public override System.Type get_ActualType()
			{
				return typeof(KeyGenerationThread);
			}

			/// <summary>
			/// Factory used through the metaclass; it passes createSuspended straight to the
			/// constructor.
			/// </summary>
			public override object @new(bool createSuspended)
			{
				return new KeyGenerationThread(createSuspended);
			}
		}
}
	/// <summary>
	/// Runs one public-key operation of a TElPublicKeyCrypto processor on its own thread, either on
	/// the processor's own state or on supplied streams.
	/// </summary>
	internal sealed class PublicKeyOperationThread :  SBThreading.TElThread 
	{
		internal bool success;
		internal SBPublicKeyCrypto.TElPublicKeyCrypto processor;
		internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;
		internal System.IO.Stream source;
		internal System.IO.Stream destination;
		internal System.IO.Stream signature;
		/// <summary>
		/// Number of source bytes passed to each stream overload.
		/// </summary>
		internal int sourceCount;
		/// <summary>
		/// Read only by the detached-verify stream path.
		/// </summary>
		internal int signatureCount;
		/// <summary>
		/// Set only by the verify operations; other operations leave it unchanged.
		/// </summary>
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
		/// <summary>
		/// False calls the parameterless Internal* methods; true calls the stream overloads with
		/// the stream and count fields.
		/// </summary>
		internal bool useStreams;
		internal string errorMessage;

        internal void OnProgress( long total, long current, System.Object data, ref bool cancel )
        {
  var thread = this;
  cancel = thread.Terminated;
}
		
		
		protected override void Execute()
		{
			success = false;
			// Cleared on every run, so a message left from an earlier failure does not survive a
			// later success.
			errorMessage = "";
			try {
				if (!useStreams) {
					// Chooses one of six processor methods by operation. Only the verify paths
					// store a result.
					if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Encrypt) processor.InternalEncrypt(); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Decrypt) processor.InternalDecrypt(); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Sign) processor.InternalSign(); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_SignDetached) processor.InternalSignDetached(); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Verify) verificationResult = processor.InternalVerify(); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_VerifyDetached) verificationResult = processor.InternalVerifyDetached();
				} else {
					// Stream forms of the same six calls. Plain verify reads source and
					// destination, while detached verify reads source and signature with both
					// counts.
					if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Encrypt) processor.InternalEncrypt(source, destination, sourceCount); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Decrypt) processor.InternalDecrypt(source, destination, sourceCount); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Sign) processor.InternalSign(source, destination, sourceCount); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_SignDetached) processor.InternalSignDetached(source, destination, sourceCount); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_Verify) verificationResult = processor.InternalVerify(source, destination, sourceCount); else if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.SBPublicKey_VerifyDetached) verificationResult = processor.InternalVerifyDetached(source, signature, sourceCount, signatureCount);
				}

				// An operation value outside the six branches makes no call and still reaches this
				// line.
				success = true;
			} catch ( System.Exception ex) {
 if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
   throw;
  
			  errorMessage = ex.Message;
			}
			// Not reached when the handler rethrows, so in that case the processor gets no
			// callback.
			processor.OnThreadTerminate(this);
		}
		
		public PublicKeyOperationThread(bool createSuspended) : base(createSuspended)
			{
			  processor = null;
			source = null;
			destination = null;
			signature = null;
			useStreams = false;
			success = false;
			errorMessage = "";
			}
		
		/// <summary>
		/// Created suspended, so operation, streams and counts can be set before the thread runs.
		/// </summary>
		public PublicKeyOperationThread(SBPublicKeyCrypto.TElPublicKeyCrypto crypto) : this(true)
			{
			 processor = crypto;
			}
		
	#region Property accessors
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSource(System.IO.Stream value)
{
  source = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDestination(System.IO.Stream value)
{
  destination = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSignature(System.IO.Stream value)
{
  signature = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSourceCount(int value)
{
  sourceCount = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSignatureCount(int value)
{
  signatureCount = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOperation(SBPublicKeyCrypto.TSBPublicKeyOperation value)
{
  operation = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult GetVerificationResult()
{
  return verificationResult;
}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetUseStreams(bool value)
{
  useStreams = value;
}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage()
{
  return errorMessage;
}

		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSuccess()
{
  return success;
}
	#endregion
	public override SBThreading.TElThread.MetaClass GetMetaClass() { return PublicKeyOperationThread.PublicKeyOperationThreadMetaClass.Instance; }

		public sealed class PublicKeyOperationThreadMetaClass : SBThreading.TElThread.MetaClass
		{
			internal static readonly PublicKeyOperationThreadMetaClass Instance;

			static PublicKeyOperationThreadMetaClass()
			{
				Instance = new PublicKeyOperationThreadMetaClass();
			}

			public override System.Type get_ActualType()
			{
				return typeof(PublicKeyOperationThread);
			}

			public override object @new(bool createSuspended)
			{
				return new PublicKeyOperationThread(createSuspended);
			}
		}
}

	internal sealed class EKeyGenerationError :  SBBaseClasses.ESecureBlackboxError 
	{
		
		public EKeyGenerationError(string message) : base(message)
			{
			}
		
	}
	/// <summary>
	/// Carries out the big-integer computation named by token.ghq, stores results on the token,
	/// then calls token.G with itself.
	/// </summary>
	internal sealed class PublicKeyComputationThread :  SBThreading.TElThread, System.IDisposable, SBBaseClasses.IElDisposalTarget 
	{
		internal SBPKIAsync.TElPublicKeyComputationToken token;
		/// <summary>
		/// Created in both constructors and released only by Destroy.
		/// </summary>
		internal SBMath.TLInt baseValue;
		internal SBMath.TLInt baseMinusOne;
		internal int bits;
		/// <summary>
		/// True only when the chosen routine reached its end; token.G is called either way.
		/// </summary>
		internal bool completed;
		internal SBBaseClasses.TElDisposalHelper disposalHelper;

        /// <summary>
        /// Picks a random odd exponent no larger than token.r, retries until the LGCD result is
        /// one, then runs two LMModPower calls with ShouldContinue as the progress callback.
        /// </summary>
        internal void GenerateRSAPrivate()
        {
  var thread = this;
  SBMath.TLInt exponent;
  SBMath.__Global.LCreate( out exponent );
  SBMath.TLInt difference;
  SBMath.__Global.LCreate( out difference );
  SBMath.TLInt cofactor;
  SBMath.__Global.LCreate( out cofactor );
  SBMath.TLInt subtrahend;
  SBMath.__Global.LCreate( out subtrahend );
  try {
    bool coprime;
    do {
      // Random value with as many digits as token.r.
      SBMath.__Global.LGenerate( ref exponent, thread.token.r.Length );
      // Halves the value until it is not greater than token.r. For example, 0x1F0 against 0x100
      // shifts once to 0xF8 and stops, and the next step makes it 0xF9.
      while ( true )
      {
        if ( !SBMath.__Global.LGreater( exponent, thread.token.r ) )
        {
          break;
        }
        SBMath.__Global.LShr( ref exponent );
      }
      // Setting the lowest bit makes the exponent odd.
      exponent.Digits[ 0 ] = exponent.Digits[ 0 ] | 1u;
      SBMath.__Global.LSub( thread.token.r, subtrahend, ref difference );
      SBMath.__Global.LGCD( exponent, difference, ref thread.token.e, ref cofactor );
      // Accepted only when the value LGCD wrote into token.e is the single digit 1.
      coprime = thread.token.e.Length == 1 && thread.token.e.Digits[ 0 ] == 1u;
    }
    while ( !coprime );
    try {
      // Both calls pass null as progress data and write into token.n and token.e.
      SBMath.__Global.LMModPower( thread.baseValue, exponent, thread.token.r, ref thread.token.n, new SBMath.TSBMathProgressFunc( thread.ShouldContinue ), null, true );
      SBMath.__Global.LMModPower( thread.baseMinusOne, exponent, thread.token.r, ref thread.token.e, new SBMath.TSBMathProgressFunc( thread.ShouldContinue ), null, true );
    } catch ( System.Exception ex ) {
      if ( SBBaseClasses.__Global.DefaultExceptionHandler( ex, "" ) ) throw;
      // An exception the handler does not rethrow leaves completed false.
      return;
    }
    thread.completed = true;
  }
  finally {
    // Runs on every exit path, including the early return and a rethrow.
    SBMath.__Global.LDestroy( ref exponent );
    SBMath.__Global.LDestroy( ref difference );
    SBMath.__Global.LDestroy( ref cofactor );
    SBMath.__Global.LDestroy( ref subtrahend );
  }
}
		
		/// <summary>
		/// Like GenerateRSAPrivate, but token.F is computed once before the loop and only a single
		/// LMModPower into token.n follows.
		/// </summary>
		internal void GenerateRSAPrivateFromPublic()
		{
			var thread = this;
			SBMath.TLInt exponent;
			SBMath.__Global.LCreate(out exponent);
			SBMath.TLInt divisor;
			SBMath.__Global.LCreate(out divisor);
			SBMath.TLInt subtrahend;
			SBMath.__Global.LCreate(out subtrahend);
			try {
				bool coprime;
				SBMath.__Global.LSub(thread.token.r, subtrahend, ref thread.token.F);
				do {
					SBMath.__Global.LGenerate(ref exponent, thread.token.r.Length);
					while (true)
					{
						if (!SBMath.__Global.LGreater(exponent, thread.token.r))
						{
							break;
						}
						SBMath.__Global.LShr(ref exponent);
					}
					exponent.Digits[0] = exponent.Digits[0] | 1u;
					// LGCD writes into divisor and token.c; the test below looks only at divisor.
					SBMath.__Global.LGCD(exponent, thread.token.F, ref divisor, ref thread.token.c);
					coprime = divisor.Length == 1 && divisor.Digits[0] == 1u;
				} while (!coprime);
				try {
					// Passes the thread as progress data, which ShouldContinue ignores.
					SBMath.__Global.LMModPower(thread.baseValue, exponent, thread.token.r, ref thread.token.n, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), thread, true);
				} catch ( System.Exception ex) {
 if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
   throw;
  
					return;
				}
				thread.completed = true;
			}
			finally {
				SBMath.__Global.LDestroy(ref exponent);
				SBMath.__Global.LDestroy(ref divisor);
				SBMath.__Global.LDestroy(ref subtrahend);
			}
		}
		
		/// <summary>
		/// Calls LGenPrime on token.o with ShouldContinue for cancellation.
		/// </summary>
		internal void GenerateDHParameters()
		{
			var thread = this;
			try {
				// The size argument is bits shifted right by five, so 1024 bits gives 32.
				SBMath.__Global.LGenPrime(thread.token.o, bits >> 5, false, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), null, true);
			} catch ( System.Exception ex) {
 if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
   throw;
  
				return;
			}
			thread.completed = true;
		}
		
		/// <summary>
		/// Draws a random token.U, raises baseValue to it via LMModPower against token.K into
		/// token.b, then reduces with LModEx into token.d.
		/// </summary>
		internal void GenerateDHKeyPair()
		{
			var thread = this;
			SBRandom.__Global.SBRndGenerateLInt(ref thread.token.U, 18);
			try {
				SBMath.__Global.LMModPower(thread.baseValue, thread.token.U, thread.token.K, ref thread.token.b, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), null, true);
			} catch ( System.Exception ex) {
 if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
   throw;
  
				return;
			}
			// Skipped when LMModPower throws without being rethrown, so completed stays false.
			SBMath.__Global.LModEx(thread.token.b, thread.token.J, ref thread.token.d);
			thread.completed = true;
		}
		
		/// <summary>
		/// Generates an RSA key into byte buffers, decodes the key blob into its parts, and copies
		/// every part into the token as TLInt values or raw bytes.
		/// </summary>
		internal void GenerateRSAKey()
		{
			var thread = this;
			byte[] modulus = null;
			byte[] privateExponent = null;
			byte[] publicExponent = null;
			byte[] keyBlob = null;
			byte[] prime1 = null;
			byte[] prime2 = null;
			byte[] exponent1 = null;
			byte[] exponent2 = null;
			byte[] coefficient = null;
			int byteLength;
			int modulusSize;
			int privateExponentSize;
			int publicExponentSize;
			int keyBlobSize;

			try {
				// For bits 1024: byteLength 128, modulusSize 132, and keyBlobSize 512 + 65 + 5 +
				// 64 = 646.
				byteLength = thread.bits >> 3;
				modulusSize = byteLength + 4;
				privateExponentSize = modulusSize;
				publicExponentSize = modulusSize;
				keyBlobSize = ((((byteLength * 4) + ((byteLength >> 1) + 1)) + 5) + 64);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				// A false return becomes EKeyGenerationError, which Execute passes to
				// DefaultExceptionHandler.
				if (!SBRSA.__Global.Generate(thread.bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref keyBlob, ref keyBlobSize, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), thread)) throw new EKeyGenerationError("RSA generation failed");
				// Generate can change the sizes through ref, so they are reset to the buffer
				// capacities before decoding. keyBlobSize keeps the length Generate returned.
				modulusSize = byteLength + 4;
				privateExponentSize = modulusSize;
				publicExponentSize = modulusSize;
				int prime1Size = byteLength;
				int prime2Size = byteLength;
				int exponent1Size = byteLength;
				int exponent2Size = byteLength;
				int coefficientSize = byteLength;
				SBUtils.__Global.SetLength(ref prime1, prime1Size);
				SBUtils.__Global.SetLength(ref prime2, prime2Size);
				SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
				SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
				SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
				// Trims keyBlob to the length Generate produced, so DecodePrivateKey reads exactly
				// that blob.
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				SBUtils.__Global.SetLength(ref modulus, modulusSize);
				SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
				SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
				if (!SBRSA.__Global.DecodePrivateKey(keyBlob, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize)) throw new EKeyGenerationError("RSA private key decoding failed");
				// Copies the blob into token.g at its produced length.
				SBUtils.__Global.SetLength(ref thread.token.g, keyBlobSize);
				SBBufferUtils.__Global.SBMove(keyBlob, 0, thread.token.g, 0, keyBlobSize);
				// Each part is converted using the size DecodePrivateKey reported for it.
				SBMath.__Global.PointerToLInt(ref thread.token.Y, modulus, modulusSize);
				SBMath.__Global.PointerToLInt(ref thread.token.P, privateExponent, privateExponentSize);
				SBMath.__Global.PointerToLInt(ref thread.token.L, publicExponent, publicExponentSize);
				SBMath.__Global.PointerToLInt(ref thread.token.V, prime1, prime1Size);
				SBMath.__Global.PointerToLInt(ref thread.token.ghr, prime2, prime2Size);
				SBMath.__Global.PointerToLInt(ref thread.token.q, exponent1, exponent1Size);
				SBMath.__Global.PointerToLInt(ref thread.token.I, exponent2, exponent2Size);
				SBMath.__Global.PointerToLInt(ref thread.token.w, coefficient, coefficientSize);
				thread.completed = true;
			}
			finally {
				// Runs on every exit path, including a thrown EKeyGenerationError.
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
		
		/// <summary>
		/// Generates DSA parameters and keys into buffers, converts them into token fields, and
		/// copies the key blob into token.g.
		/// </summary>
		internal void GenerateDSAKey()
		{
			var thread = this;
			byte[] primeP = null;
			byte[] primeQ = null;
			byte[] generator = null;
			byte[] publicValue = null;
			byte[] privateValue = null;
			byte[] keyBlob = null;
			int byteLength;
			int primePSize;
			int primeQSize;
			int generatorSize;
			int publicValueSize;
			int privateValueSize;

			try {
				// For bits 1024: byteLength 128, primePSize 132, and keyBlobSize 528 + 85 = 613.
				byteLength = thread.bits >> 3;
				primePSize = byteLength + 4;
				// Fixed length, independent of bits.
				primeQSize = 20;
				generatorSize = primePSize;
				publicValueSize = primePSize;
				privateValueSize = primePSize;
				int keyBlobSize = ((primePSize * 4) + 85);
				SBUtils.__Global.SetLength(ref primeP, primePSize);
				SBUtils.__Global.SetLength(ref primeQ, primeQSize);
				SBUtils.__Global.SetLength(ref generator, generatorSize);
				SBUtils.__Global.SetLength(ref publicValue, publicValueSize);
				SBUtils.__Global.SetLength(ref privateValue, privateValueSize);
				SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
				if (!SBDSA.__Global.Generate(thread.bits, ref primeP, ref primePSize, ref primeQ, ref primeQSize, ref generator, ref generatorSize, ref publicValue, ref publicValueSize, ref privateValue, ref privateValueSize, ref keyBlob, ref keyBlobSize, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), thread)) throw new EKeyGenerationError("DSA generation failed");
				// The private value goes to token.h and the public value to token.m, the reverse
				// of their order in the Generate call.
				SBMath.__Global.PointerToLInt(ref thread.token.K, primeP, primePSize);
				SBMath.__Global.PointerToLInt(ref thread.token.J, primeQ, primeQSize);
				SBMath.__Global.PointerToLInt(ref thread.token.X, generator, generatorSize);
				SBMath.__Global.PointerToLInt(ref thread.token.h, privateValue, privateValueSize);
				SBMath.__Global.PointerToLInt(ref thread.token.m, publicValue, publicValueSize);
				SBUtils.__Global.SetLength(ref thread.token.g, keyBlobSize);
				SBBufferUtils.__Global.SBMove(keyBlob, 0, thread.token.g, 0, keyBlobSize);
				thread.completed = true;
			}
			finally {
				SBUtils.__Global.ReleaseArray(ref primeP);
				SBUtils.__Global.ReleaseArray(ref primeQ);
				SBUtils.__Global.ReleaseArray(ref generator);
				SBUtils.__Global.ReleaseArray(ref publicValue);
				SBUtils.__Global.ReleaseArray(ref privateValue);
				SBUtils.__Global.ReleaseArray(ref keyBlob);
			}
		}
		
		/// <summary>
		/// Passes token.r, e, F and s to the Elgamal Generate call; a false return becomes
		/// EKeyGenerationError.
		/// </summary>
		internal void GenerateElgamalKey()
		{
			var thread = this;
			if ((!SBElgamal.__Global.Generate(thread.bits, thread.token.r, thread.token.e, thread.token.F, thread.token.s, new SBMath.TSBMathProgressFunc(thread.ShouldContinue), thread))) throw new EKeyGenerationError("Elgamal generation failed");
			thread.completed = true;
		}

		/// <summary>
		/// Progress callback for the math routines. It returns false once the thread is terminated
		/// and ignores data.
		/// </summary>
		internal bool ShouldContinue(System.Object data)
{
  var thread = this;
  return !thread.Terminated;
}
		/// <summary>
		/// Dispatches on token.ghq. The DSA and Elgamal "parameters" operations run GenerateDSAKey
		/// and GenerateElgamalKey, and an unmatched value runs nothing.
		/// </summary>
		protected override void Execute()
{
  var thread = this;
  try {
 if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenRSAPrivate)
  thread.GenerateRSAPrivate();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenRSAPrivateFromPublic)
  thread.GenerateRSAPrivateFromPublic();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenerateDHParameters)
  thread.GenerateDHParameters();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenerateDHKeyPair)
  thread.GenerateDHKeyPair();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenerateDSAParameters)
  thread.GenerateDSAKey();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenerateRSAKey)
  thread.GenerateRSAKey();
 else
  if (thread.token.ghq == SBPKIAsync.TSBPublicKeyComputationOperation.SBPublicKey_GenerateElgamalParameters)
  thread.GenerateElgamalKey();
} catch ( System.Exception ex ) {
  // An exception the handler does not rethrow is dropped here, and token.G still runs.
  if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
    throw;
}
  // Called whether or not the routine completed; the token can check completed to tell the two
  // apart.
  thread.token.G(thread);
}
		
		/// <summary>
		/// Created suspended with its token already set, so the thread can be resumed without
		/// further setup.
		/// </summary>
		public PublicKeyComputationThread(SBPKIAsync.TElPublicKeyComputationToken computationToken) : base(true)
		{
			token = computationToken;
			SBMath.__Global.LCreate(out this.baseValue);
			SBMath.__Global.LCreate(out baseMinusOne);
			completed = false;
			disposalHelper = new SBBaseClasses.TElDisposalHelper();
		}
		
		/// <summary>
		/// Metaclass factory path; the token stays null until it is assigned.
		/// </summary>
		public PublicKeyComputationThread(bool createSuspended) : base(createSuspended)
		{
			token = null;
			SBMath.__Global.LCreate(out this.baseValue);
			SBMath.__Global.LCreate(out baseMinusOne);
			completed = false;
			disposalHelper = new SBBaseClasses.TElDisposalHelper();
		}
		
		/// <summary>
		/// Releases the two TLInt values created in the constructor.
		/// </summary>
		public void Destroy()
		{
			SBMath.__Global.LDestroy(ref this.baseValue);
			SBMath.__Global.LDestroy(ref baseMinusOne);
		}

		/// <summary>
		/// Hands disposal to disposalHelper with this thread as the target.
		/// </summary>
		public void Dispose()
{
  disposalHelper.DisposeOfMe(this, true);
}
		
	public override SBThreading.TElThread.MetaClass GetMetaClass() { return PublicKeyComputationThread.PublicKeyComputationThreadMetaClass.Instance; }

		public sealed class PublicKeyComputationThreadMetaClass : SBThreading.TElThread.MetaClass
		{
			internal static readonly PublicKeyComputationThreadMetaClass Instance;

			static PublicKeyComputationThreadMetaClass()
			{
				Instance = new PublicKeyComputationThreadMetaClass();
			}

			public override System.Type get_ActualType()
			{
				return typeof(PublicKeyComputationThread);
			}

			public override object @new(bool createSuspended)
			{
				return new PublicKeyComputationThread(createSuspended);
			}
		}
}
	/// <summary>
	/// Error type carrying only a message to its base class.
	/// </summary>
	internal sealed class EComputationError :  SBBaseClasses.ESecureBlackboxError 
	{
		
		public EComputationError(string message) : base(message)
			{
			}
		
	}
	/// <summary>
	/// Holds an OCSP response with step, batch size and error text. It exposes getters only, and
	/// its fields are internal.
	/// </summary>
	internal sealed class OCSPResponseInfo
	{
		internal SBOCSPClient.TElOCSPResponse response;
		internal int step;
		internal int batchSize;
		internal string errorMessage;
		/// <summary>
		/// Starts with no response, zero counters and an empty message.
		/// </summary>
		public OCSPResponseInfo()
			{
			 this.response = null;
			step = 0;
			batchSize = 0;
			errorMessage = "";
			}

	#region Property accessors

		[System.Runtime.CompilerServices.SpecialName]
		public SBOCSPClient.TElOCSPResponse GetResponse()
{
  return this.response;
}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetBatchSize()
{
  return batchSize;
}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage()
{
  return errorMessage;
}
	#endregion
}
}
