/*
 * Runs key generation and long big-integer public key arithmetic on background threads, so callers
 * can cancel them or be told when they finish. KeyMaterialGenerationThread asks a key material
 * object to generate itself. It records whether that worked or stores the error message, then
 * hands itself back to the material. PublicKeyComputationThread reads an operation code from its
 * token and runs one of seven routines, which write their results into the token's big-integer
 * fields. When the routine ends it calls back through the token. Both threads stop long
 * computations through progress callbacks that check Terminated. ComputationQueueEntry is a plain
 * record of an owner, tag, data and completion flag.
 */
using System;
using SBBaseClasses;
using SBMath;
using SBPKIAsync;
using SBPublicKeyCrypto;
using SBThreading;
namespace sbx240J
{
    /// <summary>
    /// Runs one key material's own generation on a separate thread. It reports the outcome through
    /// succeeded and errorMessage.
    /// </summary>
    sealed class KeyMaterialGenerationThread : TElThread
    {
        /// <summary>
        /// Starts false and becomes true only after generation returns without throwing, so after a
        /// swallowed exception it still reads false.
        /// </summary>
        internal bool succeeded;

        internal int bits;

        internal int qBits;

        internal TElPublicKeyMaterial keyMaterial;

        internal string errorMessage;

        public bool GetSucceeded() => this.succeeded;

        public void SetBits(int value) => bits = value;

        public void SetQBits(int value) => qBits = value;

        public string GetErrorMessage() => errorMessage;

        /// <summary>
        /// Progress handler matching the math progress signature: it sets cancel whenever this
        /// thread has been asked to terminate, so a generation that polls it can stop early.
        /// </summary>
        internal void OnProgress(long total, long current, object data, ref bool cancel)
        {
            KeyMaterialGenerationThread thread = this;
            cancel = thread.Terminated;
        }

        /// <summary>
        /// Clears succeeded first, so a rerun that fails cannot report an earlier success.
        /// </summary>
        protected override void Execute()
        {
            this.succeeded = false;
            try
            {
                // Only DSA material with a nonzero qBits takes the two-size call. qBits left at
                // its default 0, or any other material type, uses the single-size call with bits
                // alone.
                if (!(keyMaterial is TElDSAKeyMaterial) ? false : !(qBits == 0)) (keyMaterial as TElDSAKeyMaterial).InternalGenerate(bits, qBits);
                else keyMaterial.InternalGenerate(bits);
                this.succeeded = true;
            }
            catch (Exception ex)
            {
                // A true result from the default handler rethrows, and then OnThreadTerminate
                // below is not reached. Otherwise the message is kept and succeeded stays false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                errorMessage = ex.Message;
            }

            // Runs after both success and a swallowed failure, so the material is told of the
            // outcome either way.
            keyMaterial.OnThreadTerminate(this);
        }

        /// <summary>
        /// Sets zero sizes, an empty message and no material. A thread built this way, such as
        /// through the metaclass, needs keyMaterial set before it runs.
        /// </summary>
        public KeyMaterialGenerationThread(bool createSuspended) : base(createSuspended)
        {
            this.succeeded = false;
            bits = 0;
            qBits = 0;
            errorMessage = "";
            keyMaterial = null;
        }

        /// <summary>
        /// Always creates the thread suspended, so nothing runs until the caller starts it. By then
        /// the sizes should be set.
        /// </summary>
        public KeyMaterialGenerationThread(TElPublicKeyMaterial material) : this(true)
        {
            keyMaterial = material;
        }

        public override TElThread.MetaClass GetMetaClass()
        {
            return ThreadMetaClass.Instance;
        }

        /// <summary>
        /// Factory singleton, built once in the static constructor, that lets the threading layer
        /// create this thread type by metaclass.
        /// </summary>
        public sealed class ThreadMetaClass : TElThread.MetaClass
        {
            internal static readonly KeyMaterialGenerationThread.ThreadMetaClass Instance;

            public ThreadMetaClass()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(KeyMaterialGenerationThread);
            }

            static ThreadMetaClass()
            {
                Instance = new ThreadMetaClass();
            }

            /// <summary>
            /// Builds the thread with only the suspension flag, so keyMaterial is null until
            /// assigned.
            /// </summary>
            public override object @new(bool createSuspended)
            {
                return new KeyMaterialGenerationThread(createSuspended);
            }
        }

    }

    /// <summary>
    /// Executes the operation named by its token's gey code and stores results in the token's
    /// fields. It sets succeeded only when the chosen routine completes.
    /// </summary>
    sealed class PublicKeyComputationThread : TElThread, IDisposable, IElDisposalTarget
    {
        /// <summary>
        /// Supplies the operation code, the inputs and the output fields. It is null when built
        /// through the metaclass and must be assigned before Execute.
        /// </summary>
        internal TElPublicKeyComputationToken token;

        /// <summary>
        /// Base for the modular powers in the ElGamal and DSA precomputations. It is created in
        /// both constructors and freed in Destroy.
        /// </summary>
        internal TLInt generator;

        internal TLInt publicValue;

        internal int bits;

        internal bool succeeded;

        /// <summary>
        /// Dispose forwards to this helper rather than freeing the big integers itself.
        /// </summary>
        internal TElDisposalHelper disposalHelper;

        /// <summary>
        /// Picks a random odd exponent no larger than token.u that passes the gcd test. It then
        /// raises generator and publicValue to that exponent modulo token.u, into token.j and
        /// token.s.
        /// </summary>
        internal void PrecomputeElgamalEncryption()
        {
            SBMath.TLInt exponent;
            SBMath.__Global.LCreate(out exponent);
            SBMath.TLInt difference;
            SBMath.__Global.LCreate(out difference);
            SBMath.TLInt cofactor;
            SBMath.__Global.LCreate(out cofactor);
            SBMath.TLInt decrement;
            SBMath.__Global.LCreate(out decrement);
            try
            {
                bool coprime;
                do
                {
                    // Draws as many digits as token.u has, so the value can exceed token.u and is
                    // reduced by the loop below.
                    SBMath.__Global.LGenerate(ref exponent, token.u.Length);
                    while (true)
                    {
                        // Shifts right one bit at a time until the value is no longer greater than
                        // token.u. For example, with u = 1000 a draw of 3500 becomes 1750, then
                        // 875.
                        if (!SBMath.__Global.LGreater(exponent, token.u))
                        {
                            break;
                        }

                        SBMath.__Global.LShr(ref exponent);
                    }

                    // Setting bit 0 makes the candidate odd before the coprimality check.
                    exponent.Digits[0] = exponent.Digits[0] | 1u;
                    SBMath.__Global.LSub(token.u, decrement, ref difference);
                    // token.s is only scratch space for the gcd here. The loop repeats until it is
                    // exactly one digit equal to 1. The second power below then overwrites it, so
                    // that power must come after the loop.
                    SBMath.__Global.LGCD(exponent, difference, ref token.s, ref cofactor);
                    coprime = token.s.Length == 1 && token.s.Digits[0] == 1u;
                }
                while (!coprime);

                try
                {
                    SBMath.__Global.LMModPower(this.generator, exponent, token.u, ref token.j, new TSBMathProgressFunc(ProgressCallback), null, true);
                    SBMath.__Global.LMModPower(this.publicValue, exponent, token.u, ref token.s, new TSBMathProgressFunc(ProgressCallback), null, true);
                }
                catch (Exception ex)
                {
                    // If the default handler does not rethrow, the method returns with succeeded
                    // still false. The finally block still frees the four temporaries.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                    return;
                }

                this.succeeded = true;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref exponent);
                SBMath.__Global.LDestroy(ref difference);
                SBMath.__Global.LDestroy(ref cofactor);
                SBMath.__Global.LDestroy(ref decrement);
            }
        }

        /// <summary>
        /// Draws an odd exponent that passes the gcd test against token.b, which is computed once
        /// before the loop. It then stores generator raised to that exponent modulo token.u in
        /// token.j.
        /// </summary>
        internal void PrecomputeElgamalSigning()
        {
            SBMath.TLInt exponent;
            SBMath.__Global.LCreate(out exponent);
            SBMath.TLInt gcd;
            SBMath.__Global.LCreate(out gcd);
            SBMath.TLInt decrement;
            SBMath.__Global.LCreate(out decrement);
            try
            {
                // token.b is set once and stays fixed for every retry of the loop below.
                SBMath.__Global.LSub(token.u, decrement, ref token.b);
                bool coprime;
                do
                {
                    SBMath.__Global.LGenerate(ref exponent, token.u.Length);
                    while (true)
                    {
                        if (!SBMath.__Global.LGreater(exponent, token.u))
                        {
                            break;
                        }

                        SBMath.__Global.LShr(ref exponent);
                    }

                    exponent.Digits[0] = exponent.Digits[0] | 1u;
                    // Only gcd decides whether to retry. LGCD's other output is written into
                    // token.q and is left there after the loop.
                    SBMath.__Global.LGCD(exponent, token.b, ref gcd, ref token.q);
                    coprime = gcd.Length == 1 && gcd.Digits[0] == 1u;
                }
                while (!coprime);

                try
                {
                    // Unlike the encryption routine, this call passes the thread itself as the
                    // progress data.
                    SBMath.__Global.LMModPower(this.generator, exponent, token.u, ref token.j, new TSBMathProgressFunc(ProgressCallback), this, true);
                }
                catch (Exception ex)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                    return;
                }

                this.succeeded = true;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref exponent);
                SBMath.__Global.LDestroy(ref gcd);
                SBMath.__Global.LDestroy(ref decrement);
            }
        }

        /// <summary>
        /// Fills token.V with a generated prime. The size argument is bits shifted right by 5, that
        /// is divided by 32, so 1024 bits passes 32.
        /// </summary>
        internal void GeneratePrime()
        {
            try
            {
                SBMath.__Global.LGenPrime(token.V, this.bits >> 5, false, new TSBMathProgressFunc(ProgressCallback), null, true);
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                return;
            }

            this.succeeded = true;
        }

        internal void PrecomputeDSASigning()
        {
            // token.w gets a fresh random value below the subprime token.l for each
            // precomputation: 64 bits more than token.l holds are drawn and reduced, so the nonce
            // covers the whole range with negligible bias. The result token.D is
            // generator^w mod token.N.
            SBMath.TLInt nonceSource;
            SBMath.__Global.LCreate(out nonceSource);
            try
            {
                SBRandom.__Global.SBRndGenerateLInt(ref nonceSource, token.l.Length * 4 + 8);
                SBMath.__Global.LModEx(nonceSource, token.l, ref token.w);
            }
            finally
            {
                SBMath.__Global.LDestroy(ref nonceSource);
            }
            try
            {
                SBMath.__Global.LMModPower(this.generator, token.w, token.N, ref token.D, new TSBMathProgressFunc(ProgressCallback), null, true);
            }
            catch (Exception ex)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
                return;
            }

            // Reached only if the power did not throw: token.gfb becomes token.D reduced modulo
            // token.l, and only then is success recorded.
            SBMath.__Global.LModEx(token.D, token.l, ref token.gfb);
            this.succeeded = true;
        }

        /// <summary>
        /// Generates an RSA key into byte buffers, then decodes the returned key blob into its CRT
        /// parts. It copies the blob into token.L and converts each part into a token big integer.
        /// </summary>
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
                int byteLength = this.bits >> 3;
                int modulusSize = byteLength + 4;
                int privateExponentSize = modulusSize;
                int publicExponentSize = modulusSize;
                // Worked example: bits 1024 gives byteLength 128. Modulus and both exponent
                // buffers are then 132 bytes, and the blob is 512 + 65 + 5 + 64 = 646 bytes.
                int keyBlobSize = byteLength * 4 + ((byteLength >> 1) + 1) + 5 + 64;
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
                // The size variables go in by reference and come back as the lengths actually
                // written. A false result is turned into an exception, which Execute's handler
                // receives.
                if (!SBRSA.__Global.Generate(this.bits, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref keyBlob, ref keyBlobSize, new TSBMathProgressFunc(ProgressCallback), (object)this))
                {
                    throw new dkk("RSA generation failed");
                }

                int prime1Size = byteLength;
                int prime2Size = byteLength;
                int exponent1Size = byteLength;
                int exponent2Size = byteLength;
                int coefficientSize = byteLength;
                // Generate changed these sizes, so they are reset to full capacity before the
                // decode call writes into them again.
                modulusSize = byteLength + 4;
                privateExponentSize = modulusSize;
                publicExponentSize = modulusSize;
                SBUtils.__Global.SetLength(ref prime1, prime1Size);
                SBUtils.__Global.SetLength(ref prime2, prime2Size);
                SBUtils.__Global.SetLength(ref exponent1, exponent1Size);
                SBUtils.__Global.SetLength(ref exponent2, exponent2Size);
                SBUtils.__Global.SetLength(ref coefficient, coefficientSize);
                // keyBlobSize is not reset: it keeps the length Generate returned, so the blob is
                // cut to exactly the generated bytes before decoding.
                SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
                SBUtils.__Global.SetLength(ref modulus, modulusSize);
                SBUtils.__Global.SetLength(ref publicExponent, publicExponentSize);
                SBUtils.__Global.SetLength(ref privateExponent, privateExponentSize);
                if (!SBRSA.__Global.DecodePrivateKey(keyBlob, ref modulus, ref modulusSize, ref publicExponent, ref publicExponentSize, ref privateExponent, ref privateExponentSize, ref prime1, ref prime1Size, ref prime2, ref prime2Size, ref exponent1, ref exponent1Size, ref exponent2, ref exponent2Size, ref coefficient, ref coefficientSize))
                {
                    throw new dkk("RSA private key decoding failed");
                }

                // token.L receives a copy of exactly keyBlobSize bytes, because the local buffer
                // is released in the finally block.
                SBUtils.__Global.SetLength(ref token.L, keyBlobSize);
                SBBufferUtils.__Global.SBMove(keyBlob, 0, token.L, 0, keyBlobSize);
                SBMath.__Global.PointerToLInt(ref token.M, modulus, modulusSize);
                SBMath.__Global.PointerToLInt(ref token.I, privateExponent, privateExponentSize);
                SBMath.__Global.PointerToLInt(ref token.H, publicExponent, publicExponentSize);
                SBMath.__Global.PointerToLInt(ref token.r, prime1, prime1Size);
                SBMath.__Global.PointerToLInt(ref token.O, prime2, prime2Size);
                SBMath.__Global.PointerToLInt(ref token.A, exponent1, exponent1Size);
                SBMath.__Global.PointerToLInt(ref token.c, exponent2, exponent2Size);
                SBMath.__Global.PointerToLInt(ref token.x, coefficient, coefficientSize);
                this.succeeded = true;
            }
            finally
            {
                // Every buffer is released whether generation succeeded or threw. The SetLength
                // calls in between are needed only because these buffers start null.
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
        /// Generates DSA domain parameters and a key pair into byte buffers. It converts them into
        /// token big integers and keeps a copy of the key blob in token.L.
        /// </summary>
        internal void GenerateDSA()
        {
            byte[] p = null;
            byte[] q = null;
            byte[] g = null;
            byte[] y = null;
            byte[] x = null;
            byte[] keyBlob = null;
            try
            {
                int byteLength = this.bits >> 3;
                int pSize = byteLength + 4;
                int qSize = 20;
                int gSize = pSize;
                int ySize = pSize;
                int xSize = pSize;
                // With bits 1024: byteLength 128, so p, g, y and x get 132 bytes each and the blob
                // gets 528 + 85 = 613. q stays at 20 bytes whatever the key size.
                int keyBlobSize = pSize * 4 + 85;
                SBUtils.__Global.SetLength(ref p, pSize);
                SBUtils.__Global.SetLength(ref q, qSize);
                SBUtils.__Global.SetLength(ref g, gSize);
                SBUtils.__Global.SetLength(ref y, ySize);
                SBUtils.__Global.SetLength(ref x, xSize);
                SBUtils.__Global.SetLength(ref keyBlob, keyBlobSize);
                // A false result becomes an exception. The finally block still frees every buffer,
                // and no token field is touched.
                if (!SBDSA.__Global.Generate(this.bits, ref p, ref pSize, ref q, ref qSize, ref g, ref gSize, ref y, ref ySize, ref x, ref xSize, ref keyBlob, ref keyBlobSize, new TSBMathProgressFunc(ProgressCallback), (object)this))
                {
                    throw new dkk("DSA generation failed");
                }

                // Each conversion uses the size Generate returned, not the capacity allocated
                // above.
                SBMath.__Global.PointerToLInt(ref token.N, p, pSize);
                SBMath.__Global.PointerToLInt(ref token.l, q, qSize);
                SBMath.__Global.PointerToLInt(ref token.P, g, gSize);
                SBMath.__Global.PointerToLInt(ref token.gfa, x, xSize);
                SBMath.__Global.PointerToLInt(ref token.k, y, ySize);
                SBUtils.__Global.SetLength(ref token.L, keyBlobSize);
                SBBufferUtils.__Global.SBMove(keyBlob, 0, token.L, 0, keyBlobSize);
                this.succeeded = true;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref p);
                SBUtils.__Global.ReleaseArray(ref q);
                SBUtils.__Global.ReleaseArray(ref g);
                SBUtils.__Global.ReleaseArray(ref y);
                SBUtils.__Global.ReleaseArray(ref x);
                SBUtils.__Global.ReleaseArray(ref keyBlob);
            }
        }

        /// <summary>
        /// Lets the ElGamal generator fill token.u, token.s, token.b and token.f directly. A false
        /// result becomes an exception instead of a silent failure.
        /// </summary>
        internal void GenerateElgamal()
        {
            if (!SBElgamal.__Global.Generate(this.bits, token.u, token.s, token.b, token.f, new TSBMathProgressFunc(ProgressCallback), this))
            {
                throw new dkk("Elgamal generation failed");
            }

            this.succeeded = true;
        }

        /// <summary>
        /// Passed to every long math call. Returning false once Terminated is set asks that call to
        /// stop. The data argument is ignored.
        /// </summary>
        internal bool ProgressCallback(object data)
        {
            PublicKeyComputationThread thread = this;
            return !thread.Terminated;
        }

        /// <summary>
        /// Catches what the routine does not rethrow, then always hands the thread back through the
        /// token.
        /// </summary>
        protected override void Execute()
        {
            PublicKeyComputationThread thread = this;
            try
            {
                // A code outside 0 to 6 runs nothing, so succeeded stays false but the callback
                // below still fires.
                switch ((int)token.gey)
                {
                    case 0:
                        thread.PrecomputeElgamalEncryption();
                        break;
                    case 1:
                        thread.PrecomputeElgamalSigning();
                        break;
                    case 3:
                        thread.GeneratePrime();
                        break;
                    case 2:
                        thread.PrecomputeDSASigning();
                        break;
                    case 4:
                        thread.GenerateDSA();
                        break;
                    case 5:
                        thread.GenerateRSA();
                        break;
                    case 6:
                        thread.GenerateElgamal();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions the default handler does not rethrow are dropped here. The outcome is
                // then read from succeeded.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
            }

            // Called after every routine, successful or not, as long as no exception escaped
            // above.
            token.e(this);
        }

        /// <summary>
        /// Created suspended, with fresh big integers for generator and publicValue. The caller
        /// fills these in before starting, as the ElGamal and DSA precomputations need them.
        /// </summary>
        public PublicKeyComputationThread(TElPublicKeyComputationToken computationToken) : base(true)
        {
            token = computationToken;
            SBMath.__Global.LCreate(out this.generator);
            SBMath.__Global.LCreate(out this.publicValue);
            this.succeeded = false;
            this.disposalHelper = new TElDisposalHelper();
        }

        /// <summary>
        /// Metaclass path: it leaves token null, so token must be assigned before the thread runs.
        /// </summary>
        public PublicKeyComputationThread(bool createSuspended) : base(createSuspended)
        {
            token = null;
            SBMath.__Global.LCreate(out this.generator);
            SBMath.__Global.LCreate(out this.publicValue);
            this.succeeded = false;
            this.disposalHelper = new TElDisposalHelper();
        }

        /// <summary>
        /// Frees only the two big integers this thread owns. The token's fields are left alone.
        /// </summary>
        public void Destroy()
        {
            SBMath.__Global.LDestroy(ref this.generator);
            SBMath.__Global.LDestroy(ref this.publicValue);
        }

        /// <summary>
        /// Disposal goes through the helper with this object as target.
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
            internal static readonly PublicKeyComputationThread.ThreadMetaClass Instance;

            public ThreadMetaClass()
            {
            }

            public override Type get_ActualType()
            {
                return typeof(PublicKeyComputationThread);
            }

            static ThreadMetaClass()
            {
                Instance = new ThreadMetaClass();
            }

            /// <summary>
            /// Creates a thread without a token, leaving it to be assigned before Execute runs.
            /// </summary>
            public override object @new(bool createSuspended)
            {
                return new PublicKeyComputationThread(createSuspended);
            }
        }
    }

    /// <summary>
    /// Holds one queued item's owner, tag, data and completed flag. Each member is a plain store or
    /// read with no checks, and owner can be set but not read back through this class.
    /// </summary>
    internal sealed class ComputationQueueEntry
    {
        protected internal dkx owner;
        protected internal long tag;
        protected internal pd data;
        protected internal bool completed;

        public void SetOwner(dkx value) => owner = value;

        public long GetTag() => tag;

        public void SetTag(long value) => tag = value;

        public pd GetData() => data;

        public void SetData(pd value) => data = value;

        public bool GetCompleted() => completed;

        public void SetCompleted(bool value) => completed = value;
    }
}
