using SBBaseClasses;
using SBThreading;
using System;
using System.IO;
namespace SBPublicKeyCrypto
{
    /// <summary>
    /// Class, representing exceptions, that are raised within SBPublicKeyCrypto
    /// library.
    /// </summary>
    public class EElPublicKeyCryptoError : ESecureBlackboxError
    {
        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AMessage">
        /// Message to display.
        /// </param>
        public EElPublicKeyCryptoError(string AMessage)
            : base(AMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessage">
        /// Message to display.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessage)
            : base(AErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessage">
        /// Message to display.
		/// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessage)
            : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessage">
        /// Message to display.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessage, Exception InnerException)
            : base(AErrorCode, AMessage, InnerException)
        {
        }

		/// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessage">
        /// Message to display.
        /// </param>
        /// 
        /// <param name="AInsertErrorCodeToMessage">
        /// If set to true, the error code is inserted to the message string.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
            : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param3">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param3">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param3">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param4">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
            : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EElPublicKeyCryptoError class.
        /// </summary>
        ///
        /// <param name="AErrorCode">
        /// Error code to display.
        /// </param>
        ///
        /// <param name="ASupplErrorCode">
        /// Supplemental error code to display.
        /// </param>
        ///
        /// <param name="AMessageFormat">
        /// Formatting string for message.
        /// </param>
        ///
        /// <param name="Param1">
        /// Parameter to insert into message.
        /// </param>
        ///
        /// <param name="Param2">
        /// Parameter to insert into message.
        /// </param>
        public EElPublicKeyCryptoError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
            : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    } // EElPublicKeyCryptoError

    /// <summary>
    /// Runs key generation for a TElPublicKeyMaterial on its own thread. The thread is created
    /// suspended, so Bits and QBits can be set before it starts. Results are read through Success
    /// and ErrorMessage, after the owner has been notified by OnThreadTerminate.
    /// </summary>
    internal class TElPublicKeyMaterialWorkingThread : TElThread
    {
        internal bool FSuccess;
        internal int FBits;
        internal int FQBits;
        internal TElPublicKeyMaterial FOwner;
        internal string FErrorMessage;

        /// <summary>
        /// Reports Terminated as the cancel flag, so a generation routine that calls this handler
        /// stops once the thread is asked to terminate.
        /// </summary>
        internal void ProgressHandler(long Total, long Current, Object Data, ref bool Cancel)
        {
            Cancel = Terminated;
        } // ProgressHandler

        /// <summary>
        /// Clears Success before the work starts, so a failed run never reports the result of an
        /// earlier run.
        /// </summary>
        protected internal override void Execute()
        {
            FSuccess = false;
            try
            {
                // A non-zero QBits is used only for DSA key material, where it sets the sub-key
                // size along with Bits. For any other material, or when QBits is 0, only Bits is
                // passed. For example, a DSA owner with Bits 2048 and QBits 256 gets the two-size
                // call.
                if (FOwner is TElDSAKeyMaterial && FQBits != 0)
                    ((TElDSAKeyMaterial)FOwner).InternalGenerate(FBits, FQBits);
                else
                    FOwner.InternalGenerate(FBits);
                FSuccess = true;
            }
            catch (Exception E)
            {
                // When the default exception handler asks for it, the exception is rethrown and
                // the owner is not notified. Otherwise the message is kept for the owner to read
                // and Success stays false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    throw;
                FErrorMessage = E.Message;
            }
            // The owner is notified after both success and a handled failure, so it can read
            // Success and ErrorMessage in either case.
            FOwner.OnThreadTerminate(this);
        } // Execute

        /// <summary>
        /// Starts with no owner, zero sizes and an empty error message. The MetaClass factory uses
        /// this form.
        /// </summary>
        public TElPublicKeyMaterialWorkingThread(bool CreateSuspended) : base(CreateSuspended)
        {
            FSuccess = false;
            FBits = 0;
            FQBits = 0;
            FErrorMessage = "";
            FOwner = null;
        } // !Create

        /// <summary>
        /// Always created suspended, so the owner can fill in Bits and QBits before generation
        /// begins.
        /// </summary>
        public TElPublicKeyMaterialWorkingThread(TElPublicKeyMaterial Owner)
            : this(true)
        {
            FOwner = Owner;
        } // !Create

        public bool Success
        {
            get
            {
                return FSuccess;
            } // get
        } // Success

        public int Bits
        {
            get
            {
                return FBits;
            } // get
            set
            {
                FBits = value;
            } // set
        } // Bits

        public int QBits
        {
            get
            {
                return FQBits;
            } // get
            set
            {
                FQBits = value;
            } // set
        } // QBits

        public string ErrorMessage
        {
            get
            {
                return FErrorMessage;
            } // get
        } // ErrorMessage

        /// <summary>
        /// Returns the shared meta class, so code that creates threads through meta classes builds
        /// this type.
        /// </summary>
        public override TElThread.MetaClass GetMetaClass()
        {
            return TElPublicKeyMaterialWorkingThread.MetaClass.Instance;
        }

        public new class MetaClass : TElThread.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass() : base()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElPublicKeyMaterialWorkingThread);
            }

            /// <summary>
            /// Creates the thread without an owner. The owner field stays null until it is set.
            /// </summary>
            public override Object @new(bool CreateSuspended)
            {
                return new TElPublicKeyMaterialWorkingThread(CreateSuspended);
            }

            public Object @new(TElPublicKeyMaterial Owner)
            {
                return new TElPublicKeyMaterialWorkingThread(Owner);
            }
        } // MetaClass
    } // TElPublicKeyMaterialWorkingThread

    /// <summary>
    /// Runs one public-key operation for a TElPublicKeyCrypto on its own thread. Operation picks
    /// the work. StreamInput chooses between the owner's buffer-based internal routines and the
    /// stream-based ones, which take InStream, OutStream and Count. Only detached verification
    /// reads SigStream and SigCount.
    /// </summary>
    internal class TElPublicKeyCryptoWorkingThread : TElThread
    {
        internal bool FSuccess;
        internal TElPublicKeyCrypto FOwner;
        internal TSBPublicKeyOperation FOperation;
        internal System.IO.Stream FInStream, FOutStream, FSigStream;
        internal int FCount, FSigCount;
        internal TSBPublicKeyVerificationResult FVerificationResult;
        internal bool FStreamInput;
        internal string FErrorMessage;

        /// <summary>
        /// Reports Terminated as the cancel flag, so a long operation that calls this handler stops
        /// when the thread is terminated.
        /// </summary>
        internal void ProgressHandler(long Total, long Current, Object Data, ref bool Cancel)
        {
            Cancel = Terminated;
        } // ProgressHandler

        /// <summary>
        /// Success and ErrorMessage are reset at the start, so a reused thread object does not
        /// carry results over from an earlier run.
        /// </summary>
        protected internal override void Execute()
        {
            FSuccess = false;
            FErrorMessage = "";
            try
            {
                // Without stream input, the owner's parameterless routines run on data the owner
                // already holds. An Operation value that matches none of the branches does no
                // work, and the run still counts as a success.
                if (!FStreamInput)
                {
                    if (FOperation == TSBPublicKeyOperation.pkoEncrypt)
                        FOwner.InternalEncrypt();
                    else
                        if (FOperation == TSBPublicKeyOperation.pkoDecrypt)
                            FOwner.InternalDecrypt();
                        else
                            if (FOperation == TSBPublicKeyOperation.pkoSign)
                                FOwner.InternalSign();
                            else
                                if (FOperation == TSBPublicKeyOperation.pkoSignDetached)
                                    FOwner.InternalSignDetached();
                                else
                                    if (FOperation == TSBPublicKeyOperation.pkoVerify)
                                        FVerificationResult = FOwner.InternalVerify();
                                    else
                                        if (FOperation == TSBPublicKeyOperation.pkoVerifyDetached)
                                            FVerificationResult = FOwner.InternalVerifyDetached();
                }
                else
                {
                    // With stream input, the data comes from InStream, limited by Count, and the
                    // output goes to OutStream. Plain verify also passes OutStream. Detached
                    // verify reads the data from InStream and the signature from SigStream, with
                    // SigCount as the signature's length limit.
                    if (FOperation == TSBPublicKeyOperation.pkoEncrypt)
                        FOwner.InternalEncrypt(FInStream, FOutStream, FCount);
                    else
                        if (FOperation == TSBPublicKeyOperation.pkoDecrypt)
                            FOwner.InternalDecrypt(FInStream, FOutStream, FCount);
                        else
                            if (FOperation == TSBPublicKeyOperation.pkoSign)
                                FOwner.InternalSign(FInStream, FOutStream, FCount);
                            else
                                if (FOperation == TSBPublicKeyOperation.pkoSignDetached)
                                    FOwner.InternalSignDetached(FInStream, FOutStream, FCount);
                                else
                                    if (FOperation == TSBPublicKeyOperation.pkoVerify)
                                        FVerificationResult = FOwner.InternalVerify(FInStream, FOutStream, FCount);
                                    else
                                        if (FOperation == TSBPublicKeyOperation.pkoVerifyDetached)
                                            FVerificationResult = FOwner.InternalVerifyDetached(FInStream, FSigStream, FCount, FSigCount);
                }
                FSuccess = true;
            }
            catch (Exception E)
            {
                // When the default exception handler asks for it, the exception is rethrown and
                // OnThreadTerminate is not called. Otherwise only the message is kept, and Success
                // stays false.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    throw;
                FErrorMessage = E.Message;
            }

            // The owner is notified after both success and a handled failure, so results must be
            // read from this object only once the notification arrives.
            FOwner.OnThreadTerminate(this);
        } // Execute

        /// <summary>
        /// Starts with no owner or streams and with buffer input selected. Count and SigCount keep
        /// their default of 0 until set.
        /// </summary>
        public TElPublicKeyCryptoWorkingThread(bool CreateSuspended)
            : base(CreateSuspended)
        {
            FOwner = null;
            FInStream = null;
            FOutStream = null;
            FSigStream = null;
            FStreamInput = false;
            FSuccess = false;
            FErrorMessage = "";
        } // !Create

        /// <summary>
        /// Always created suspended, so the operation, the streams and the counts can be set before
        /// the thread runs.
        /// </summary>
        public TElPublicKeyCryptoWorkingThread(TElPublicKeyCrypto Owner)
            : this(true)
        {
            FOwner = Owner;
        } // !Create

        /// <summary>
        /// The thread only uses the streams it is given. It does not open or close them, so the
        /// caller owns them and must keep them alive until the owner is notified.
        /// </summary>
        public System.IO.Stream InStream
        {
            get
            {
                return FInStream;
            }
            set
            {
                FInStream = value;
            }
        }

        public System.IO.Stream OutStream
        {
            get
            {
                return FOutStream;
            }
            set
            {
                FOutStream = value;
            }
        }

        public System.IO.Stream SigStream
        {
            get
            {
                return FSigStream;
            }
            set
            {
                FSigStream = value;
            }
        }

        public int Count
        {
            get
            {
                return FCount;
            }
            set
            {
                FCount = value;
            }
        }

        public int SigCount
        {
            get
            {
                return FSigCount;
            }
            set
            {
                FSigCount = value;
            }
        }

        public TSBPublicKeyOperation Operation
        {
            get
            {
                return FOperation;
            }
            set
            {
                FOperation = value;
            }
        }

        /// <summary>
        /// Meaningful only after a verify or verify-detached operation has finished with Success
        /// true.
        /// </summary>
        public TSBPublicKeyVerificationResult VerificationResult
        {
            get
            {
                return FVerificationResult;
            }
        }

        public bool StreamInput
        {
            get
            {
                return FStreamInput;
            }
            set
            {
                FStreamInput = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return FErrorMessage;
            }
        }

        public bool Success
        {
            get
            {
                return FSuccess;
            }
        }

        /// <summary>
        /// Returns the shared meta class, so code that creates threads through meta classes builds
        /// this type.
        /// </summary>
        public override TElThread.MetaClass GetMetaClass()
        {
            return TElPublicKeyCryptoWorkingThread.MetaClass.Instance;
        }

        public new class MetaClass : TElThread.MetaClass
        {
            public static readonly MetaClass Instance = new MetaClass();

            protected internal MetaClass() : base()
            {
            }

            public override Type ActualType()
            {
                return typeof(TElPublicKeyCryptoWorkingThread);
            }

            /// <summary>
            /// Creates the thread without an owner. Execute calls into the owner, so one must be
            /// set before the thread runs.
            /// </summary>
            public override Object @new(bool CreateSuspended)
            {
                return new TElPublicKeyCryptoWorkingThread(CreateSuspended);
            }

            public Object @new(TElPublicKeyCrypto Owner)
            {
                return new TElPublicKeyCryptoWorkingThread(Owner);
            }
        } // MetaClass
    } // TElPublicKeyCryptoWorkingThread
}
