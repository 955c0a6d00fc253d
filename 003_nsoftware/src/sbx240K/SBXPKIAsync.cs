/*
 * Runs public-key work on background threads and keeps small records for pending asynchronous
 * operations. The two entry classes only hold a worker, a handle, a result or client, and a
 * finished flag. Each thread class takes its inputs through fields or setters before it runs, does
 * the work in Execute, turns a swallowed exception into Succeeded staying false, and then calls
 * back its owner (OnThreadTerminate on the key material or crypto object, or Token.m on the
 * token). Cancellation goes through progress callbacks that read Terminated, and each thread class
 * has a nested singleton metaclass that builds instances through its bool constructor.
 */
using System;

namespace sbx240k
{
	/// <summary>
	/// Record for one pending operation: a worker of type AEw, a numeric handle, a result of type
	/// ApG and a completion flag. Worker has a setter but no getter here, so it is read through the
	/// field. The empty constructor leaves the fields at their defaults (null, 0, false).
	/// </summary>
	internal sealed class PendingOperationEntry
	{
		protected internal AEw Worker;
		
		protected internal long Handle;
		
		protected internal ApG Result;
		
		protected internal bool Finished;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetWorker(AEw value) => Worker = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public long GetHandle() => this.Handle;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetHandle(long value) => this.Handle = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public ApG GetResult() => this.Result;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetResult(ApG value) => this.Result = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetFinished() => Finished;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFinished(bool value) => Finished = value;
		
		public PendingOperationEntry()
			{
			}
			
		
	}
	
	/// <summary>
	/// Record for one pending client, shaped like PendingOperationEntry but holding an AEY worker
	/// and a Cw client instead of a result; the constructor leaves every field at its default.
	/// </summary>
	internal sealed class PendingClientEntry
	{
		protected internal AEY Worker;
		
		protected internal long Handle;
		
		protected internal Cw Client;
		
		protected internal bool Finished;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetWorker(AEY value) => Worker = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public long GetHandle() => Handle;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetHandle(long value) => Handle = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public Cw GetClient() => Client;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetClient(Cw value) => Client = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetFinished() => Finished;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFinished(bool value) => Finished = value;
		
		public PendingClientEntry()
			{
			}
			
		
	}
	
	/// <summary>
	/// Background thread that generates key material for the TElPublicKeyMaterial it was built
	/// with, using Bits and, for DSA, QBits; the owner reads GetSucceeded and GetErrorMessage after
	/// it is notified.
	/// </summary>
	internal sealed class KeyGenerationThread : SBThreading.TElThread
	{
		/// <summary>
		/// Metaclass that lets thread code create and identify this type without a direct
		/// constructor call; the static constructor builds the one shared Instance that
		/// GetMetaClass returns.
		/// </summary>
		public sealed class ThreadMetaClass : SBThreading.TElThread.MetaClass
			{
				internal static readonly KeyGenerationThread.ThreadMetaClass Instance;
				
				public ThreadMetaClass()
					{
					}
					
				
				public override System.Type get_ActualType() => typeof(KeyGenerationThread);
				
				
				static ThreadMetaClass() => Instance = new KeyGenerationThread.ThreadMetaClass();
				
				
				/// <summary>
				/// Builds through the bool constructor, so the result has no key material until one
				/// is assigned to KeyMaterial.
				/// </summary>
				public override object @new(bool createSuspended) => new KeyGenerationThread(createSuspended);
				
			}
		
		internal bool Succeeded;
		
		internal int Bits;
		
		internal int QBits;
		
		internal SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial;
		
		internal string ErrorMessage;
		
		/// <summary>
		/// Progress callback: it sets cancel to the thread's Terminated flag, so terminating the
		/// thread asks the running computation to stop.
		/// </summary>
		internal void OnProgress(long total, long current, object data, ref bool cancel) => cancel = this.Terminated;
		
		/// <summary>
		/// Succeeded is cleared first so a run that throws before the end reports failure.
		/// ErrorMessage is not reset here, only in the constructor.
		/// </summary>
		protected override void Execute()
			{
				Succeeded = false;
				try
					{
						// The two-argument overload is used only when the material is DSA and
						// QBits is nonzero; every other material, and DSA with QBits 0, takes the
						// one-argument path with Bits alone.
						if (!(this.KeyMaterial is SBPublicKeyCrypto.TElDSAKeyMaterial) ? false : !(this.QBits == 0))
							{
								(this.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).InternalGenerate(Bits, this.QBits);
							}
						else
							{
								this.KeyMaterial.InternalGenerate(Bits);
							}
							
						Succeeded = true;
					}
				catch (System.Exception ex)
					{
						// When the default handler returns true the exception is rethrown and
						// OnThreadTerminate below is skipped; otherwise the message is kept for
						// GetErrorMessage and the owner is still notified.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
							{
								throw;
							}
							
						ErrorMessage = ex.Message;
					}
					
				// Reached after success or a swallowed error, so the key material gets its
				// callback in both cases and can read Succeeded.
				this.KeyMaterial.OnThreadTerminate(this);
			}
		
		public KeyGenerationThread(bool createSuspended)
			 : base(createSuspended)
			{
				this.Succeeded = false;
				this.Bits = 0;
				this.QBits = 0;
				ErrorMessage = "";
				this.KeyMaterial = null;
			}
		
		/// <summary>
		/// Passes true to create the thread suspended, so SetBits and SetQBits can fill the fields
		/// before it is started.
		/// </summary>
		public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial)
			 : this(true)
			{
				this.KeyMaterial = keyMaterial;
			}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSucceeded() => this.Succeeded;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetBits(int value) => this.Bits = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetQBits(int value) => this.QBits = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage() => ErrorMessage;
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()=>KeyGenerationThread.ThreadMetaClass.Instance;
		
	}
	
	/// <summary>
	/// Background thread that runs one encrypt, decrypt, sign or verify step on a
	/// TElPublicKeyCrypto object, either on state held by that object or on streams given through
	/// the setters.
	/// </summary>
	internal sealed class CryptoOperationThread : SBThreading.TElThread
	{
		public sealed class ThreadMetaClass : SBThreading.TElThread.MetaClass
			{
				internal static readonly CryptoOperationThread.ThreadMetaClass Instance;
				
				public ThreadMetaClass()
					{
					}
					
				
				public override System.Type get_ActualType() => typeof(CryptoOperationThread);
				
				
				static ThreadMetaClass() => Instance = new CryptoOperationThread.ThreadMetaClass();
				
				
				public override object @new(bool createSuspended) => new CryptoOperationThread(createSuspended);
				
			}
		
		internal bool Succeeded;
		
		internal SBPublicKeyCrypto.TElPublicKeyCrypto Crypto;
		
		internal SBPublicKeyCrypto.TSBPublicKeyOperation Operation;
		
		internal System.IO.Stream InputStream;
		
		internal System.IO.Stream OutputStream;
		
		internal System.IO.Stream DetachedStream;
		
		internal int InputCount;
		
		internal int DetachedCount;
		
		internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerificationResult;
		
		internal bool UseStreams;
		
		internal string ErrorMessage;
		
		/// <summary>
		/// Progress callback that copies Terminated into cancel, so terminating the thread asks the
		/// running operation to stop.
		/// </summary>
		internal void OnProgress(long total, long current, object data, ref bool cancel) => cancel = this.Terminated;
		
		/// <summary>
		/// Both result fields are reset at the start, so each run reports only its own outcome.
		/// </summary>
		protected override void Execute()
			{
				Succeeded = false;
				ErrorMessage = "";
				try
					{
						// Without streams the parameterless Internal methods run on whatever state
						// Crypto already holds. Only the two verify branches write
						// VerificationResult; the others leave its previous value.
						if (!this.UseStreams)
							{
								if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
									{
										this.Crypto.InternalEncrypt();
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
									{
										this.Crypto.InternalDecrypt();
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
									{
										this.Crypto.InternalSign();
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
									{
										this.Crypto.InternalSignDetached();
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
									{
										VerificationResult = this.Crypto.InternalVerify();
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
									{
										VerificationResult = this.Crypto.InternalVerifyDetached();
									}
									
							}
						else
							{
								// With streams, every branch but detached verification reads
								// InputCount bytes from InputStream and writes to OutputStream.
								// Detached verification reads from InputStream and DetachedStream
								// with their own counts and takes no output stream.
								if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
									{
										this.Crypto.InternalEncrypt(InputStream, OutputStream, InputCount);
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
									{
										this.Crypto.InternalDecrypt(InputStream, OutputStream, InputCount);
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
									{
										this.Crypto.InternalSign(InputStream, OutputStream, InputCount);
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
									{
										this.Crypto.InternalSignDetached(InputStream, OutputStream, InputCount);
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
									{
										VerificationResult = this.Crypto.InternalVerify(InputStream, OutputStream, InputCount);
									}
								else if (this.Operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
									{
										VerificationResult = this.Crypto.InternalVerifyDetached(InputStream, DetachedStream, InputCount, DetachedCount);
									}
									
							}
							
						// Also reached when Operation matches none of the branches, so an unlisted
						// operation does nothing yet reports success.
						Succeeded = true;
					}
				catch (System.Exception ex)
					{
						// A true return from the default handler rethrows and skips
						// OnThreadTerminate; otherwise the message is stored and the crypto object
						// is still notified.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
							{
								throw;
							}
							
						ErrorMessage = ex.Message;
					}
					
				this.Crypto.OnThreadTerminate(this);
			}
		
		public CryptoOperationThread(bool createSuspended)
			 : base(createSuspended)
			{
				this.Crypto = null;
				this.InputStream = null;
				this.OutputStream = null;
				this.DetachedStream = null;
				this.UseStreams = false;
				this.Succeeded = false;
				ErrorMessage = "";
			}
		
		/// <summary>
		/// Creates the thread suspended so Operation, UseStreams, the streams and counts can be set
		/// before it starts.
		/// </summary>
		public CryptoOperationThread(SBPublicKeyCrypto.TElPublicKeyCrypto crypto)
			 : this(true)
			{
				this.Crypto = crypto;
			}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetInputStream(System.IO.Stream value) => this.InputStream = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetOutputStream(System.IO.Stream value) => this.OutputStream = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetDetachedStream(System.IO.Stream value) => this.DetachedStream = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetInputCount(int value) => InputCount = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetDetachedCount(int value) => this.DetachedCount = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetOperation(SBPublicKeyCrypto.TSBPublicKeyOperation value) => Operation = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public SBPublicKeyCrypto.TSBPublicKeyVerificationResult GetVerificationResult() => VerificationResult;
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetUseStreams(bool value) => this.UseStreams = value;
		
		[System.Runtime.CompilerServices.SpecialName]
		public string GetErrorMessage() => ErrorMessage;
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetSucceeded() => Succeeded;
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()=>CryptoOperationThread.ThreadMetaClass.Instance;
		
	}
	
	/// <summary>
	/// Error raised by PublicKeyComputationThread when an RSA, DSA or Elgamal generation call
	/// returns false; Execute catches it like any other exception.
	/// </summary>
	internal sealed class AsyncComputationError : SBBaseClasses.ESecureBlackboxError
	{
		public AsyncComputationError(string message)
			 : base(message)
			{
			}
			
		
	}
	
	/// <summary>
	/// Worker thread for a TElPublicKeyComputationToken: Execute picks one computation by Token.p,
	/// reads its inputs from FirstValue, SecondValue, Bits and the token's fields, and writes its
	/// results back into token fields. Succeeded is set only when the chosen computation finishes.
	/// </summary>
	internal sealed class PublicKeyComputationThread : SBThreading.TElThread, System.IDisposable, SBBaseClasses.IElDisposalTarget
	{
		public sealed class ThreadMetaClass : SBThreading.TElThread.MetaClass
			{
				internal static readonly PublicKeyComputationThread.ThreadMetaClass Instance;
				
				public ThreadMetaClass()
					{
					}
					
				
				public override System.Type get_ActualType() => typeof(PublicKeyComputationThread);
				
				
				static ThreadMetaClass() => Instance = new PublicKeyComputationThread.ThreadMetaClass();
				
				
				public override object @new(bool createSuspended) => new PublicKeyComputationThread(createSuspended);
				
			}
		
		/// <summary>
		/// Shared with the caller: inputs are read from it and every result is written into its
		/// fields, and its m member is called when Execute ends.
		/// </summary>
		internal SBPKIAsync.TElPublicKeyComputationToken Token;
		
		internal SBMath.TLInt FirstValue;
		
		internal SBMath.TLInt SecondValue;
		
		internal int Bits;
		
		internal bool Succeeded;
		
		internal SBBaseClasses.TElDisposalHelper DisposalHelper;
		
		/// <summary>
		/// Picks a random odd exponent whose GCD with Token.b minus offset is 1, then raises
		/// FirstValue and SecondValue to it modulo Token.b. The four temporaries are always freed
		/// in the finally block.
		/// </summary>
		internal void ComputeBlindingPair()
			{
				SBMath.TLInt exponent;
				SBMath.__Global.LCreate(out exponent);
				SBMath.TLInt difference;
				SBMath.__Global.LCreate(out difference);
				SBMath.TLInt cofactor;
				SBMath.__Global.LCreate(out cofactor);
				SBMath.TLInt offset;
				SBMath.__Global.LCreate(out offset);
				try
					{
						bool coprime;
						do
							{
								// Each try draws a value of Token.b's length and halves it until
								// it is no longer greater than Token.b, so the exponent never
								// exceeds the modulus.
								SBMath.__Global.LGenerate(ref exponent, Token.b.Length);
								while (true)
									{
										if (!SBMath.__Global.LGreater(exponent, Token.b))
											{
												break;
											}
											
										SBMath.__Global.LShr(ref exponent);
									}
									
								// Setting the low bit makes the exponent odd; for example a draw
								// ending in 6 becomes 7.
								exponent.Digits[0] = exponent.Digits[0] | 1u;
								SBMath.__Global.LSub(Token.b, offset, ref difference);
								// The GCD is written into Token.t, which is free until the second
								// power below overwrites it; the loop repeats until that GCD is a
								// single digit equal to 1.
								SBMath.__Global.LGCD(exponent, difference, ref Token.t, ref cofactor);
								coprime = Token.t.Length == 1 && Token.t.Digits[0] == 1u;
							}
						while (!(coprime));
						try
							{
								// Both powers use the same exponent: FirstValue goes to Token.X
								// and SecondValue to Token.t. An error the handler does not
								// rethrow returns early with Succeeded still false.
								SBMath.__Global.LMModPower(FirstValue, exponent, Token.b, ref Token.X, new SBMath.TSBMathProgressFunc(OnMathProgress), null, true);
								SBMath.__Global.LMModPower(this.SecondValue, exponent, Token.b, ref Token.t, new SBMath.TSBMathProgressFunc(OnMathProgress), null, true);
							}
						catch (System.Exception ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
									{
										throw;
									}
									
								return;
							}
							
						this.Succeeded = true;
					}
				finally
					{
						SBMath.__Global.LDestroy(ref exponent);
						SBMath.__Global.LDestroy(ref difference);
						SBMath.__Global.LDestroy(ref cofactor);
						SBMath.__Global.LDestroy(ref offset);
					}
					
			}
		
		/// <summary>
		/// Like ComputeBlindingPair but with a single power: Token.Q is computed once as Token.b
		/// minus offset, a random odd exponent up to Token.b is drawn until its GCD with Token.Q is
		/// 1, and the last try's cofactor stays in Token.u.
		/// </summary>
		internal void ComputeBlindingValue()
			{
				SBMath.TLInt exponent;
				SBMath.__Global.LCreate(out exponent);
				SBMath.TLInt gcd;
				SBMath.__Global.LCreate(out gcd);
				SBMath.TLInt offset;
				SBMath.__Global.LCreate(out offset);
				try
					{
						SBMath.__Global.LSub(Token.b, offset, ref Token.Q);
						bool coprime;
						do
							{
								SBMath.__Global.LGenerate(ref exponent, Token.b.Length);
								while (true)
									{
										if (!SBMath.__Global.LGreater(exponent, Token.b))
											{
												break;
											}
											
										SBMath.__Global.LShr(ref exponent);
									}
									
								exponent.Digits[0] = exponent.Digits[0] | 1u;
								SBMath.__Global.LGCD(exponent, Token.Q, ref gcd, ref Token.u);
								coprime = gcd.Length == 1 && gcd.Digits[0] == 1u;
							}
						while (!(coprime));
						try
							{
								// Only FirstValue is raised to the exponent modulo Token.b, into
								// Token.X; this thread is passed as the progress data, where the
								// other calls pass null.
								SBMath.__Global.LMModPower(FirstValue, exponent, Token.b, ref Token.X, new SBMath.TSBMathProgressFunc(OnMathProgress), this, true);
							}
						catch (System.Exception ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
									{
										throw;
									}
									
								return;
							}
							
						this.Succeeded = true;
					}
				finally
					{
						SBMath.__Global.LDestroy(ref exponent);
						SBMath.__Global.LDestroy(ref gcd);
						SBMath.__Global.LDestroy(ref offset);
					}
					
			}
		
		/// <summary>
		/// Generates a prime into Token.D; Bits is shifted right by 5, so 1024 becomes 32 for the
		/// second argument. A swallowed error returns before Succeeded is set.
		/// </summary>
		internal void GeneratePrime()
			{
				try
					{
						SBMath.__Global.LGenPrime(Token.D, this.Bits >> 5, false, new SBMath.TSBMathProgressFunc(OnMathProgress), null, true);
					}
				catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
							{
								throw;
							}
							
						return;
					}
					
				this.Succeeded = true;
			}
		
		/// <summary>
		/// Draws a random Token.fxb, computes Token.V as FirstValue to that power modulo Token.y,
		/// then Token.J as Token.V modulo Token.k. The reduction runs only after the power
		/// succeeds.
		/// </summary>
		internal void ComputeRandomPower()
			{
				SBRandom.__Global.SBRndGenerateLInt(ref Token.fxb, 18);
				try
					{
						SBMath.__Global.LMModPower(FirstValue, Token.fxb, Token.y, ref Token.V, new SBMath.TSBMathProgressFunc(OnMathProgress), null, true);
					}
				catch (System.Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
							{
								throw;
							}
							
						return;
					}
					
				SBMath.__Global.LModEx(Token.V, Token.k, ref Token.J);
				this.Succeeded = true;
			}
		
		/// <summary>
		/// Generates an RSA key into byte buffers, decodes the private-key blob into its parts, and
		/// copies each part into a token field. Any failure throws AsyncComputationError to
		/// Execute, and the finally block always releases the nine buffers.
		/// </summary>
		internal void GenerateRSA()
			{
				byte[] modulus = null;
				byte[] privateExponent = null;
				byte[] publicExponent = null;
				byte[] blob = null;
				byte[] prime1 = null;
				byte[] prime2 = null;
				byte[] exponent1 = null;
				byte[] exponent2 = null;
				byte[] coefficient = null;
				try
					{
						// Worked sizes for Bits 2048: byteLength 256, the three number buffers 260
						// bytes each, and blobSize 1024 + 129 + 5 + 64 = 1222.
						int byteLength = this.Bits >> 3;
						int modulusSize = byteLength + 4;
						int privateExponentSize = modulusSize;
						int publicExponentSize = modulusSize;
						int blobSize = byteLength * 4 + ((byteLength >> 1) + 1) + 5 + 64;
						SBUtils.__Global.SetLength(ref modulus, modulusSize);
						SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
						SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
						SBUtils.__Global.SetLength(ref blob, blobSize);
						if (!SBRSA.__Global.Generate(this.Bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref blob, ref blobSize, new SBMath.TSBMathProgressFunc(OnMathProgress), (object)this))
							{
								throw new AsyncComputationError("RSA generation failed");
							}
							
						// Generate wrote the used lengths back into the size variables, so the
						// number buffers are given fresh capacities before decoding. Blob is cut
						// to the length Generate reported, which the decode and the copy into
						// Token.fxc then use.
						int prime1Size = byteLength;
						int prime2Size = byteLength;
						int exponent1Size = byteLength;
						int exponent2Size = byteLength;
						int coefficientSize = byteLength;
						modulusSize = byteLength + 4;
						privateExponentSize = modulusSize;
						publicExponentSize = modulusSize;
						SBUtils.__Global.SetLength(ref prime1, prime1Size);
						SBUtils.__Global.SetLength(ref prime2, prime2Size);
						SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
						SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
						SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
						SBUtils.__Global.SetLength(ref blob, blobSize);
						SBUtils.__Global.SetLength(ref modulus, modulusSize);
						SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
						SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
						if (!SBRSA.__Global.DecodePrivateKey(blob, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
							{
								throw new AsyncComputationError("RSA private key decoding failed");
							}
							
						SBUtils.__Global.SetLength(ref Token.fxc, blobSize);
						SBBufferUtils.__Global.SBMove(blob, 0, Token.fxc, 0, blobSize);
						// Each decoded buffer becomes a token integer using the size
						// DecodePrivateKey reported, in the order h, fwx, C, F, l, O, fwy, e;
						// Succeeded is set only after all of them.
						SBMath.__Global.PointerToLInt(ref Token.h, modulus, modulusSize);
						SBMath.__Global.PointerToLInt(ref Token.fwx, privateExponent, privateExponentSize);
						SBMath.__Global.PointerToLInt(ref Token.C, publicExponent, publicExponentSize);
						SBMath.__Global.PointerToLInt(ref Token.F, prime1, prime1Size);
						SBMath.__Global.PointerToLInt(ref Token.l, prime2, prime2Size);
						SBMath.__Global.PointerToLInt(ref Token.O, exponent1, exponent1Size);
						SBMath.__Global.PointerToLInt(ref Token.fwy, exponent2, exponent2Size);
						SBMath.__Global.PointerToLInt(ref Token.e, coefficient, coefficientSize);
						this.Succeeded = true;
					}
				finally
					{
						SBUtils.__Global.ReleaseArray(ref modulus);
						SBUtils.__Global.ReleaseArray(ref privateExponent);
						SBUtils.__Global.ReleaseArray(ref publicExponent);
						SBUtils.__Global.ReleaseArray(ref blob);
						SBUtils.__Global.ReleaseArray(ref prime1);
						SBUtils.__Global.ReleaseArray(ref prime2);
						SBUtils.__Global.ReleaseArray(ref exponent1);
						SBUtils.__Global.ReleaseArray(ref exponent2);
						SBUtils.__Global.ReleaseArray(ref coefficient);
					}
					
			}
		
		/// <summary>
		/// Generates DSA domain values and a key pair into byte buffers and copies them into token
		/// fields; a false return from Generate throws AsyncComputationError, and the six buffers
		/// are always released.
		/// </summary>
		internal void GenerateDSA()
			{
				byte[] prime = null;
				byte[] subprime = null;
				byte[] generator = null;
				byte[] publicValue = null;
				byte[] privateValue = null;
				byte[] blob = null;
				try
					{
						// For Bits 1024: byteLength 128, prime, generator and key buffers of 132
						// bytes, subprime fixed at 20, and blobSize 132 * 4 + 85 = 613.
						int byteLength = this.Bits >> 3;
						int primeSize = byteLength + 4;
						int subprimeSize = 20;
						int generatorSize = primeSize;
						int publicValueSize = primeSize;
						int privateValueSize = primeSize;
						int blobSize = primeSize * 4 + 85;
						SBUtils.__Global.SetLength(ref prime, primeSize);
						SBUtils.__Global.SetLength(ref subprime, subprimeSize);
						SBUtils.__Global.SetLength(ref generator, generatorSize);
						SBUtils.__Global.SetLength(ref publicValue, publicValueSize);
						SBUtils.__Global.SetLength(ref privateValue, privateValueSize);
						SBUtils.__Global.SetLength(ref blob, blobSize);
						if (!SBDSA.__Global.Generate(this.Bits, ref prime, ref primeSize, ref subprime, ref subprimeSize, ref generator, ref generatorSize, ref publicValue, ref publicValueSize, ref privateValue, ref privateValueSize, ref blob, ref blobSize, new SBMath.TSBMathProgressFunc(OnMathProgress), (object)this))
							{
								throw new AsyncComputationError("DSA generation failed");
							}
							
						// Conversions use the sizes written back by Generate. The private value
						// goes to Token.N before the public value goes to Token.fxa, and the blob
						// is copied whole into Token.fxc.
						SBMath.__Global.PointerToLInt(ref this.Token.y, prime, primeSize);
						SBMath.__Global.PointerToLInt(ref this.Token.k, subprime, subprimeSize);
						SBMath.__Global.PointerToLInt(ref this.Token.fwz, generator, generatorSize);
						SBMath.__Global.PointerToLInt(ref this.Token.N, privateValue, privateValueSize);
						SBMath.__Global.PointerToLInt(ref this.Token.fxa, publicValue, publicValueSize);
						SBUtils.__Global.SetLength(ref this.Token.fxc, blobSize);
						SBBufferUtils.__Global.SBMove(blob, 0, this.Token.fxc, 0, blobSize);
						this.Succeeded = true;
					}
				finally
					{
						SBUtils.__Global.ReleaseArray(ref prime);
						SBUtils.__Global.ReleaseArray(ref subprime);
						SBUtils.__Global.ReleaseArray(ref generator);
						SBUtils.__Global.ReleaseArray(ref publicValue);
						SBUtils.__Global.ReleaseArray(ref privateValue);
						SBUtils.__Global.ReleaseArray(ref blob);
					}
					
			}
		
		/// <summary>
		/// Hands Token.b, Token.t, Token.Q and Token.w straight to Elgamal generation with no byte
		/// buffers; a false return throws AsyncComputationError to Execute.
		/// </summary>
		internal void GenerateElgamal()
			{
				if (!SBElgamal.__Global.Generate(this.Bits, Token.b, Token.t, Token.Q, Token.w, new SBMath.TSBMathProgressFunc(OnMathProgress), this))
					{
						throw new AsyncComputationError("Elgamal generation failed");
					}
					
				this.Succeeded = true;
			}
		
		/// <summary>
		/// Math progress callback: it returns true until the thread is terminated, then false.
		/// </summary>
		internal bool OnMathProgress(object data)
			{
				return !Terminated;
			}
		
		/// <summary>
		/// Dispatches on Token.p: 0 and 1 are the two blinding computations, 2 the random power, 3
		/// the prime, 4 DSA, 5 RSA and 6 Elgamal. Any other value runs nothing and leaves Succeeded
		/// false.
		/// </summary>
		protected override void Execute()
			{
				try
					{
						switch ((int)this.Token.p)
							{
								case 0:
									ComputeBlindingPair();
									break;
								case 1:
									ComputeBlindingValue();
									break;
								case 3:
									GeneratePrime();
									break;
								case 2:
									ComputeRandomPower();
									break;
								case 4:
									GenerateDSA();
									break;
								case 5:
									GenerateRSA();
									break;
								case 6:
									GenerateElgamal();
									break;
							}
							
					}
				catch (System.Exception ex)
					{
						// A swallowed exception lets execution fall through to Token.m with
						// Succeeded false; when the handler rethrows, Token.m is not reached.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
							{
								throw;
							}
							
					}
					
				// Called after every finished or swallowed run, so the token can read Succeeded
				// and the results from this thread.
				this.Token.m(this);
			}
		
		/// <summary>
		/// Created suspended so FirstValue, SecondValue and Bits can be set before the thread
		/// starts; both integers are allocated here and freed by Destroy.
		/// </summary>
		public PublicKeyComputationThread(SBPKIAsync.TElPublicKeyComputationToken token)
			 : base(true)
			{
				this.Token = token;
				SBMath.__Global.LCreate(out this.FirstValue);
				SBMath.__Global.LCreate(out this.SecondValue);
				this.Succeeded = false;
				this.DisposalHelper = new SBBaseClasses.TElDisposalHelper();
			}
		
		public PublicKeyComputationThread(bool createSuspended)
			 : base(createSuspended)
			{
				this.Token = null;
				SBMath.__Global.LCreate(out this.FirstValue);
				SBMath.__Global.LCreate(out this.SecondValue);
				this.Succeeded = false;
				this.DisposalHelper = new SBBaseClasses.TElDisposalHelper();
			}
		
		/// <summary>
		/// Frees the two integers made by the constructors; the token and its fields are left
		/// alone.
		/// </summary>
		public void Destroy()
			{
				SBMath.__Global.LDestroy(ref this.FirstValue);
				SBMath.__Global.LDestroy(ref this.SecondValue);
			}
		
		/// <summary>
		/// Disposal goes through DisposalHelper with this object and true as arguments.
		/// </summary>
		public void Dispose() => this.DisposalHelper.DisposeOfMe(this, true);
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()=>PublicKeyComputationThread.ThreadMetaClass.Instance;
		
	}
	
	/// <summary>
	/// Error type for failed asynchronous operations, holding only a message; this file never
	/// raises it.
	/// </summary>
	internal sealed class AsyncOperationError : SBBaseClasses.ESecureBlackboxError
	{
		public AsyncOperationError(string message)
			 : base(message)
			{
			}
			
		
	}
	
}
