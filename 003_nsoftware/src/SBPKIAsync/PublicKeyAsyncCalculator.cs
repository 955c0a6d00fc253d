/*
 * Runs one long public-key computation on a background thread and writes its results straight into
 * the fields of the owning TElPublicKeyComputationToken. Execute picks the computation from the
 * owner's FTokenType and runs it. It then reports back through FOwner.OnThreadTerminate, unless
 * the default exception handler asks for a rethrow. Every big-number routine gets ProgressHandler,
 * which answers false once the thread has been terminated. FFinished becomes true only when the
 * chosen computation reached its end, so a completed result can be told apart from an aborted or
 * failed one. Generation failures are raised as EElPublicKeyAsyncCalculatorError.
 */
using System;
using SBMath;
using SBThreading;
using SBRandom;
using SBConstants;
using SBTypes;
using SBUtils;
using SBRSA;
using SBDSA;
using SBElgamal;
using SBBaseClasses;

namespace SBPKIAsync
{
    /// <summary>
    /// Raised by the generation routines below when the RSA, DSA or Elgamal library call returns
    /// false. Every constructor passes its arguments unchanged to ESecureBlackboxError.
    /// </summary>
    public class EElPublicKeyAsyncCalculatorError : ESecureBlackboxError 
    {
        public EElPublicKeyAsyncCalculatorError(string AMessage) : base(AMessage) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

        public EElPublicKeyAsyncCalculatorError(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    }
    
    /// <summary>
    /// @exclude
    /// </summary>
    internal class TElPublicKeyComputationThread : TElThread, IDisposable, IElDisposalTarget
    {
        /// <summary>
        /// Token that supplies the inputs (FTokenType, the Elgamal and DSA parameters) and receives
        /// every result. Execute dereferences it, so it must be set before the thread runs.
        /// </summary>
        internal TElPublicKeyComputationToken FOwner;
        /// <summary>
        /// Base used for exponentiation by ElgamalEncrypt, ElgamalSign and also DSASign. The caller
        /// fills it after construction, because the constructors only create it empty.
        /// </summary>
        internal TLInt FElgG;
        /// <summary>
        /// Value raised to the same random exponent as FElgG in ElgamalEncrypt.
        /// </summary>
        internal TLInt FElgY;
        /// <summary>
        /// Requested size in bits. It is read by the prime, RSA, DSA and Elgamal generation
        /// branches.
        /// </summary>
        internal Int32 FBits;
        /// <summary>
        /// Starts false and is set only on the last line of a computation that ran to completion.
        /// Aborted, rejected or unknown-type runs leave it false.
        /// </summary>
        internal bool FFinished;
        internal TElDisposalHelper FDisposalHelper;
        /// <summary>
        /// Picks a random odd exponent i that is coprime to q and no greater than P. It then leaves
        /// G^i mod P in FElgA and Y^i mod P in FElgT1.
        /// </summary>
        internal void ElgamalEncrypt() {

            TLInt i, q, r, p1;
            SBMath.__Global.LCreate(out i);
            SBMath.__Global.LCreate(out q);
            SBMath.__Global.LCreate(out r);
            SBMath.__Global.LCreate(out p1);
            try
            {
                // LGCD's first output lands in FElgT1, and the loop repeats until it is exactly 1
                // (a single digit equal to 1). Only then is i coprime to q.
                do
                {

                    // Draws as many digits as P has, so the candidate can start out larger than P.
                    SBMath.__Global.LGenerate(ref i, FOwner.FElgP.Length);
                    // Halves i until it no longer exceeds P.
                    while (SBMath.__Global.LGreater(i, FOwner.FElgP))
                        SBMath.__Global.LShr(ref i);
                    // Sets the lowest bit, so every candidate is odd.
                    i.Digits[0] |= 1;
                    // p1 is used exactly as LCreate left it, so q is P minus that value.
                    SBMath.__Global.LSub(FOwner.FElgP, p1, ref q);
                    SBMath.__Global.LGCD(i, q, ref FOwner.FElgT1, ref r);

                } while (!((FOwner.FElgT1.Length == 1) && (FOwner.FElgT1.Digits[0] == 1)));
                // Both powers reuse the same i. FElgT1 is overwritten here, which drops the gcd
                // value that the loop checked.
                try
                {
                    SBMath.__Global.LMModPower(FElgG, i, FOwner.FElgP, ref FOwner.FElgA, ProgressHandler, null, true);

                    SBMath.__Global.LMModPower(FElgY, i, FOwner.FElgP, ref FOwner.FElgT1, ProgressHandler, null, true);
                }
                catch (Exception ee)
                {
                    // When the handler returns true, the exception is rethrown up to Execute.
                    // Otherwise the method returns quietly with FFinished still false.
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ee, ""))
                        throw;
                    return;
                }
                // Reached only if both exponentiations succeeded.
                FFinished = true;
            }
            finally
            {
                // Runs on every path, including a rethrow, so the temporaries are always freed.
                SBMath.__Global.LDestroy(ref i);
                SBMath.__Global.LDestroy(ref q);
                SBMath.__Global.LDestroy(ref r);
                SBMath.__Global.LDestroy(ref p1);
            }
        }

        /// <summary>
        /// Like ElgamalEncrypt, but the coprimality test is against FElgT2. It computes only A =
        /// G^i mod P and passes this thread as the progress data.
        /// </summary>
        internal void ElgamalSign() {
            TLInt i, q, r;
            SBMath.__Global.LCreate(out i);
            SBMath.__Global.LCreate(out q);
            SBMath.__Global.LCreate(out r);
            try
            {
                // FElgT2 is P minus the freshly created r. It is written to the owner before the
                // loop and stays there as a result.
                SBMath.__Global.LSub(FOwner.FElgP, r, ref FOwner.FElgT2);
                do
                {
                    SBMath.__Global.LGenerate(ref i, FOwner.FElgP.Length);
                    while (SBMath.__Global.LGreater(i, FOwner.FElgP))
                        SBMath.__Global.LShr(ref i);
                    i.Digits[0] |= 1;
                    // The loop ends when q, the first output, is 1. The second output of the final
                    // pass remains in the owner's FElgKInv.
                    SBMath.__Global.LGCD(i, FOwner.FElgT2, ref q, ref FOwner.FElgKInv);
                } while (!((q.Length == 1) && (q.Digits[0] == 1)));
                try
                {
                    SBMath.__Global.LMModPower(FElgG, i, FOwner.FElgP, ref FOwner.FElgA, ProgressHandler, this, true);
                }
                catch (Exception ee)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(ee, ""))
                        throw;
                    return;
                }
                FFinished = true;
            }
            finally
            {
                SBMath.__Global.LDestroy(ref i);
                SBMath.__Global.LDestroy(ref q);
                SBMath.__Global.LDestroy(ref r);
            }
        }

        /// <summary>
        /// Fills the owner's FPrime through LGenPrime.
        /// </summary>
        internal void PrimeGeneration() {
            try
            {
                // The size argument is FBits >> 5. For example, FBits = 1024 gives 32.
                SBMath.__Global.LGenPrime(FOwner.FPrime, FBits >> 5, false, ProgressHandler, null, true);
            }
            catch (Exception ee)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ee, ""))
                    throw;
                return;
            }
            FFinished = true;
        }

        /// <summary>
        /// Sets K to a random value reduced mod Q, computes T1 = G^K mod P, and then sets R = T1
        /// mod Q.
        /// </summary>
        internal void DSASign() {
            TLInt t;
            SBMath.__Global.LCreate(out t);
            try
            {
                // The random value is FDSAQ.Length * 4 + 8 long. A Q of length 5 gives 28, so it
                // is much longer than Q before the reduction.
                SBRandom.Unit.SBRndGenerateLInt(ref t, FOwner.FDSAQ.Length * 4 + 8);
                SBMath.__Global.LModEx(t, FOwner.FDSAQ, ref FOwner.FDSAK);
            }
            finally
            {
                // t is freed before the exponentiation, so its finally block cannot see a later
                // failure.
                SBMath.__Global.LDestroy(ref t);
            }
            try
            {
                // The base is this thread's FElgG, not the owner's FDSAG. It must therefore hold
                // the DSA generator before the thread starts.
                SBMath.__Global.LMModPower(FElgG, FOwner.FDSAK, FOwner.FDSAP, ref FOwner.FDSAT1, ProgressHandler, null, true);
            }
            catch (Exception ee)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ee, ""))
                    throw;
                return;
            }
            // Runs only when the exponentiation returned normally. On the quiet-return path, FDSAK
            // is already set but R is not.
            SBMath.__Global.LModEx(FOwner.FDSAT1, FOwner.FDSAQ, ref FOwner.FDSAR);
            FFinished = true;
        }

        /// <summary>
        /// Generates an RSA key into byte buffers, decodes its private parts, and then converts
        /// every part into the owner's TLInt fields. The raw key blob is copied into FKeyBlob.
        /// </summary>
        internal void RSAGeneration() {
            byte[] pr = null;
            byte[] pv = null;
            byte[] pb = null;
            byte[] rkb = null;
            byte[] p1 = null;
            byte[] q1 = null;
            byte[] dp1 = null;
            byte[] dq1 = null;
            byte[] iqmp1 = null;

			try 
            {
                // The bit size is converted to bytes. For example, 2048 bits gives 256, and each
                // modulus or exponent buffer then gets 260.
                Int32 LBits = FBits >> 3;
			    Int32 Lpr = LBits + 4;
                Int32 Lpv = Lpr;
                Int32 Lpb = Lpr;
			    // For LBits = 256 the blob buffer is 1024 + 129 + 69 = 1222 bytes.
			    Int32 Lrkb = ((LBits * 4) + ((LBits >> 1) + 1) + (5 + 16 * 4));

	            SBUtils.Unit.SetLength(ref pr, Lpr);
                SBUtils.Unit.SetLength(ref pv, Lpv);
                SBUtils.Unit.SetLength(ref pb, Lpb);
                SBUtils.Unit.SetLength(ref rkb, Lrkb);

                // Every length is passed by ref. On success each one holds the number of bytes
                // actually written.
                if (!SBRSA.Unit.Generate(FBits, ref pr, ref Lpr, ref pb, ref Lpb, ref pv, ref Lpv, ref rkb, ref Lrkb,
                    ProgressHandler, this))
                    throw new EElPublicKeyAsyncCalculatorError("RSA generation failed");

                Int32 Lp1 = LBits;
                Int32 Lq1 = LBits;
                Int32 Ldp1 = LBits;
                Int32 Ldq1 = LBits;
                Int32 Liqmp1 = LBits;
                // Generate may have shrunk these lengths, so they are reset to full capacity
                // before DecodePrivateKey fills the buffers again.
                Lpr = LBits + 4; Lpv = Lpr; Lpb = Lpr;
                SBUtils.Unit.SetLength(ref p1, Lp1);
                SBUtils.Unit.SetLength(ref q1, Lq1);
                SBUtils.Unit.SetLength(ref dp1, Ldp1);
                SBUtils.Unit.SetLength(ref dq1, Ldq1);
                SBUtils.Unit.SetLength(ref iqmp1, Liqmp1);

                // Lrkb is not reset. It keeps the size that Generate reported, so only the bytes
                // actually produced are decoded and copied.
                SBUtils.Unit.SetLength(ref rkb, Lrkb);
                SBUtils.Unit.SetLength(ref pr, Lpr);
                SBUtils.Unit.SetLength(ref pb, Lpb);
                SBUtils.Unit.SetLength(ref pv, Lpv);

                // Extracts the modulus, both exponents, both primes, the two CRT exponents and the
                // coefficient from the blob. Each length is updated to its real size.
                if (!SBRSA.Unit.DecodePrivateKey(rkb, ref pr, ref Lpr, ref pb, ref Lpb, ref pv, ref Lpv, ref p1, ref Lp1, ref q1, ref Lq1,
                    ref dp1, ref Ldp1, ref dq1, ref Ldq1, ref iqmp1, ref Liqmp1))
                    throw new EElPublicKeyAsyncCalculatorError("RSA private key decoding failed");

                SBUtils.Unit.SetLength(ref FOwner.FKeyBlob, Lrkb);
                SBBufferUtils.Unit.SBMove(rkb, 0, FOwner.FKeyBlob, 0, Lrkb);

                // Each conversion uses the length returned by the decoder, not the buffer
                // capacity.
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAM, pr, Lpr);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAPrivExp, pv, Lpv);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAPubExp, pb, Lpb);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAPrime1, p1, Lp1);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAPrime2, q1, Lq1);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAExp1, dp1, Ldp1);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSAExp2, dq1, Ldq1);
                SBMath.__Global.PointerToLInt(ref FOwner.FRSACoeff, iqmp1, Liqmp1);

                FFinished = true;
			} finally 
            {
                // Every working buffer is released, on success and on failure alike.
                SBUtils.Unit.ReleaseArray(ref pr);
                SBUtils.Unit.ReleaseArray(ref pv);
                SBUtils.Unit.ReleaseArray(ref pb);
                SBUtils.Unit.ReleaseArray(ref rkb);
                SBUtils.Unit.ReleaseArray(ref p1);
                SBUtils.Unit.ReleaseArray(ref q1);
                SBUtils.Unit.ReleaseArray(ref dp1);
                SBUtils.Unit.ReleaseArray(ref dq1);
                SBUtils.Unit.ReleaseArray(ref iqmp1);
			}
        }

        /// <summary>
        /// Generates DSA domain parameters and a key pair into byte buffers, then copies them into
        /// the owner's FDSA fields and FKeyBlob.
        /// </summary>
        internal void DSAGeneration() {
            Int32 Lp,  Lq,  Lg,
                Ly,  Lx;
            byte[] pp = null, pq = null, pg = null,
                py = null, px = null;
            Int32 LBits;
            byte[] pr = null;
            Int32 Lpr;
            try
            {
                LBits = FBits >> 3;
                Lp = LBits + 4;
                // The Q buffer is fixed at 20 bytes, whatever FBits is.
                Lq = 20;
                Lg = Lp; Ly = Lp; Lx = Lp;
                // For FBits = 1024: LBits = 128, Lp = 132, and the blob buffer is 528 + 85 = 613
                // bytes.
                Lpr = Lp * 4 + 64 + 16 + 5;

                SBUtils.Unit.SetLength(ref pp, Lp);
                SBUtils.Unit.SetLength(ref pq, Lq);
                SBUtils.Unit.SetLength(ref pg, Lg);
                SBUtils.Unit.SetLength(ref py, Ly);
                SBUtils.Unit.SetLength(ref px, Lx);
                SBUtils.Unit.SetLength(ref pr, Lpr);

                
                // As in RSAGeneration, the ref lengths come back as the sizes actually written,
                // and those sizes are used below.
                if (!SBDSA.Unit.Generate(FBits, ref pp, ref Lp, ref pq, ref Lq, ref pg, ref Lg, ref py, ref Ly, ref px, ref Lx,
                    ref pr, ref Lpr, ProgressHandler, this))
                    throw new EElPublicKeyAsyncCalculatorError("DSA generation failed");

                SBMath.__Global.PointerToLInt(ref FOwner.FDSAP, pp, Lp);
                SBMath.__Global.PointerToLInt(ref FOwner.FDSAQ, pq, Lq);
                SBMath.__Global.PointerToLInt(ref FOwner.FDSAG, pg, Lg);
                SBMath.__Global.PointerToLInt(ref FOwner.FDSAX, px, Lx);
                SBMath.__Global.PointerToLInt(ref FOwner.FDSAY, py, Ly);

                // Only the Lpr bytes reported by Generate are copied into the owner's blob.
                SBUtils.Unit.SetLength(ref FOwner.FKeyBlob, Lpr);
                SBBufferUtils.Unit.SBMove(pr, 0, FOwner.FKeyBlob, 0, Lpr);

                FFinished = true;
            }
            finally 
            {
                SBUtils.Unit.ReleaseArray(ref pp);
                SBUtils.Unit.ReleaseArray(ref pq);
                SBUtils.Unit.ReleaseArray(ref pg);
                SBUtils.Unit.ReleaseArray(ref py);
                SBUtils.Unit.ReleaseArray(ref px);
                SBUtils.Unit.ReleaseArray(ref pr);
            }
        }
        
        /// <summary>
        /// SBElgamal.Generate writes directly into the owner's FElgP, FElgT1, FElgT2 and FElgT3.
        /// </summary>
        internal void ElgamalGeneration() {
            if (!SBElgamal.Unit.Generate(FBits, FOwner.FElgP, FOwner.FElgT1, FOwner.FElgT2, FOwner.FElgT3,
                ProgressHandler, this))
                throw new EElPublicKeyAsyncCalculatorError("Elgamal generation failed");
            FFinished = true;
        }

        /// <summary>
        /// Returns true while no termination has been requested, and false after it.
        /// </summary>
        internal bool ProgressHandler(object Data) {
            return !Terminated;
        }

        /// <summary>
        /// Thread body. It runs one computation, then notifies the owner.
        /// </summary>
        protected internal override void Execute()
        {
        
            try
            {
                // The mapping is 0 Elgamal encrypt, 1 Elgamal sign, 2 DSA sign, 3 prime, 4 DSA
                // key, 5 RSA key and 6 Elgamal key. Any other value runs nothing and leaves
                // FFinished false.
                switch ((short)FOwner.FTokenType)
                {
                    case 0
                       :ElgamalEncrypt();
                       break;
                    case 1
                       :ElgamalSign();
                       break;
                    case 3
                       :PrimeGeneration();
                       break;
                    case 2
                       :DSASign();
                       break;
                    case 4
                       :DSAGeneration();
                       break;
                    case 5
                       :RSAGeneration();
                       break;
                    case 6
                       :ElgamalGeneration();
                       break;
                }

            }
            catch(Exception e)
            {
                // A rethrow here leaves the method before OnThreadTerminate, so the owner is then
                // not notified.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(e, ""))
                    throw;
            }
            // Called after both success and swallowed failures. The owner must check FFinished.
            FOwner.OnThreadTerminate(this);

        }
        /// <summary>
        /// Passes true to the base (the same flag the other constructor calls CreateSuspended).
        /// FElgG and FElgY start empty.
        /// </summary>
        public TElPublicKeyComputationThread(TElPublicKeyComputationToken Owner) : base(true)
        {
            
            this.FOwner = Owner;
            SBMath.Unit.LCreate(out this.FElgG);
            SBMath.Unit.LCreate(out this.FElgY);
            this.FFinished = false;
            this.FDisposalHelper = new TElDisposalHelper();
        }

        /// <summary>
        /// Leaves FOwner null, so the owner must be assigned before Execute runs.
        /// </summary>
        public TElPublicKeyComputationThread(bool CreateSuspended) : base(CreateSuspended)
        {
            
            this.FOwner = null;
            SBMath.Unit.LCreate(out this.FElgG);
            SBMath.Unit.LCreate(out this.FElgY);
            this.FFinished = false;
            this.FDisposalHelper = new TElDisposalHelper();
        }

        /// <summary>
        /// Frees the two big integers that the constructors created.
        /// </summary>
        public virtual void Destroy()
        {
            SBMath.Unit.LDestroy(ref this.FElgG);
            SBMath.Unit.LDestroy(ref this.FElgY);
        }

        /// <summary>
        /// Hands disposal to FDisposalHelper with this object as the target.
        /// </summary>
        public void Dispose()
        {
            FDisposalHelper.DisposeOfMe(this as IElDisposalTarget, true);
        }
        
        
        public override TElThread.MetaClass GetMetaClass()
        {
            return TElPublicKeyComputationThread.MetaClass.Instance;
        }
        
        /// <summary>
        /// Factory type with a single shared Instance, so the thread can be created through
        /// TElThread.MetaClass.
        /// </summary>
        public new class MetaClass : TElThread.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();
            
            protected internal MetaClass()
            {
            }
            
            public override Type ActualType()
            {
                return typeof(TElPublicKeyComputationThread);
            }
            
            /// <summary>
            /// Builds a thread already bound to its token.
            /// </summary>
            public object CreateForOwner(TElPublicKeyComputationToken Owner)
            {
                return new TElPublicKeyComputationThread(Owner);
            }
            
            /// <summary>
            /// Builds a thread with no owner, using the given suspension flag.
            /// </summary>
            public override object @new(bool CreateSuspended)
            {
                return new TElPublicKeyComputationThread(CreateSuspended);
            }
        }
    }

}
