/*
 * Runs key generation and public-key operations on background threads, and provides static helpers
 * that convert SAML settings between text, integer codes and enum values, plus a native CRC32
 * wrapper. Each thread is built around an owner object. The owner-taking constructor passes true
 * for createSuspended, and write-only setters supply the inputs. Execute then calls the owner's
 * Internal* method and ends with owner.OnThreadTerminate, after which Success, ErrorMessage and
 * (for operations) VerificationResult can be read. Each thread type has a nested singleton
 * metaclass that reports the type and builds instances. The SAML helpers use one bit per binding:
 * 2 SOAP, 4 PAOS, 8 Redirect, 16 POST, 32 Artifact, with 1 as a fallback.
 */
using System;
using System.Windows.Forms;
namespace sbx200D
{
    /// <summary>
    /// Thread for generating key material asynchronously.
    /// </summary>
    internal sealed class KeyGenerationThread : SBThreading.TElThread
    {
        /// <summary>
        /// Execute clears this first and sets it only after the generation call returns, so a run
        /// that throws reads false.
        /// </summary>
        internal bool success;
        internal int bits;
        /// <summary>
        /// Used only for DSA key material; the constructor's 0 sends DSA keys through the
        /// one-argument InternalGenerate like every other key type.
        /// </summary>
        internal int qBits;
        internal SBPublicKeyCrypto.TElPublicKeyMaterial owner;
        /// <summary>
        /// Filled from the caught exception's Message when the handler lets Execute swallow the
        /// error.
        /// </summary>
        internal string errorMessage;

        /// <summary>
        /// Whatever total and current are, this only copies the thread's Terminated flag into
        /// cancel, so a loop reporting progress here is told to stop once termination has been
        /// requested.
        /// </summary>
        internal void OnProgress(long total, long current, object data, ref bool cancel)
        {
            KeyGenerationThread thread = this;
            cancel = thread.Terminated;
        }


        /// <summary>
        /// Runs on the worker thread and reports back through fields rather than a return value:
        /// success, errorMessage and the final OnThreadTerminate call are what the owner sees.
        /// </summary>
        protected override void Execute()
        {
            this.success = false;
            try
            {
                // Example: a TElDSAKeyMaterial owner with bits 2048 and qBits 256 gets
                // InternalGenerate(2048, 256), while qBits 0 falls back to InternalGenerate(2048).
                if ((this.owner is SBPublicKeyCrypto.TElDSAKeyMaterial) && (this.qBits != 0))
                    ((SBPublicKeyCrypto.TElDSAKeyMaterial)(this.owner)).InternalGenerate(this.bits, this.qBits);
                else
                    owner.InternalGenerate(this.bits);
                this.success = true;
            }
            catch (System.Exception ex)
            {
                // When the handler returns true the exception propagates and the OnThreadTerminate
                // call below is not reached; otherwise the message is kept and the owner is still
                // notified.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                this.errorMessage = ex.Message;
            }
            // Reached after success and after a swallowed error alike, so the owner is notified
            // once per such run and can then read Success and ErrorMessage.
            owner.OnThreadTerminate(this);
        }


        /// <summary>
        /// This is the overload the metaclass uses. Execute calls methods on owner on every path,
        /// so an instance made here needs owner assigned before it runs.
        /// </summary>
        public KeyGenerationThread(bool createSuspended)
            : base(createSuspended)
        {
            this.success = false;
            this.bits = 0;
            this.qBits = 0;
            this.errorMessage = "";
            this.owner = null;
        }


        /// <summary>
        /// Binds the owner and passes true for createSuspended, leaving room to set Bits and QBits
        /// through the write-only setters before the thread runs.
        /// </summary>
        public KeyGenerationThread(SBPublicKeyCrypto.TElPublicKeyMaterial owner)
            : this(true)
        {
            this.owner = owner;
        }


        public bool Success => this.success;
        public int Bits { set { this.bits = value; } }
        public int QBits { set { this.qBits = value; } }
        public string ErrorMessage => this.errorMessage;

        /// <summary>
        /// Returns the shared metaclass instance, so every KeyGenerationThread reports the same
        /// object.
        /// </summary>
        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return KeyGenerationThread.KeyGenerationMetaClass.Instance;
        }

        public sealed class KeyGenerationMetaClass : SBThreading.TElThread.MetaClass
        {
            /// <summary>
            /// Created once in the static constructor below.
            /// </summary>
            internal static readonly KeyGenerationThread.KeyGenerationMetaClass Instance;
            public KeyGenerationMetaClass() { }


            public override System.Type get_ActualType()
            {
                return typeof(KeyGenerationThread);
            }


            static KeyGenerationMetaClass()
            {
                Instance = new KeyGenerationThread.KeyGenerationMetaClass();
            }


            /// <summary>
            /// Builds an owner-less thread through the first constructor, passing the flag straight
            /// through.
            /// </summary>
            public override object @new(bool createSuspended)
            {
                return new KeyGenerationThread(createSuspended);
            }
        }
    }

    /// <summary>
    /// Thread for performing asynchronous public key operations.
    /// </summary>
    internal sealed class PublicKeyOperationThread : SBThreading.TElThread
    {
        /// <summary>
        /// Cleared at the start of each run and set once the chosen owner call returns. It is
        /// therefore also true when operation matches none of the six cases and nothing is called.
        /// </summary>
        internal bool success;
        internal SBPublicKeyCrypto.TElPublicKeyCrypto owner;
        internal SBPublicKeyCrypto.TSBPublicKeyOperation operation;
        /// <summary>
        /// The three streams are read only when streamMode is true; the constructor starts them as
        /// null.
        /// </summary>
        internal System.IO.Stream inputStream;
        internal System.IO.Stream outputStream;
        internal System.IO.Stream signatureStream;
        /// <summary>
        /// No constructor sets the counts, so they keep C#'s default 0 until InputCount and
        /// SignatureCount are assigned.
        /// </summary>
        internal int inputCount;
        internal int signatureCount;
        /// <summary>
        /// Written only by the two verify operations; the other four leave it unchanged.
        /// </summary>
        internal SBPublicKeyCrypto.TSBPublicKeyVerificationResult verificationResult;
        internal bool streamMode;
        internal string errorMessage;

        /// <summary>
        /// Same pattern as the key thread: cancel mirrors Terminated regardless of the progress
        /// figures.
        /// </summary>
        internal void OnProgress(long total, long current, object data, ref bool cancel)
        {
            PublicKeyOperationThread thread = this;
            cancel = thread.Terminated;
        }

        protected override void Execute()
        {
            success = false;
            // The message is reset on every run, so a reused instance does not report an earlier
            // error after a later success.
            this.errorMessage = "";
            try
            {
                // False selects the owner's parameterless overloads. True selects the stream
                // overloads: encrypt, decrypt, sign, sign-detached and verify take inputStream,
                // outputStream and inputCount, while detached verify takes inputStream and
                // signatureStream with both counts and no output stream.
                if (!this.streamMode)
                {
                    if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
                        this.owner.InternalEncrypt();
                    else
                        if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
                            this.owner.InternalDecrypt();
                        else
                            if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
                                this.owner.InternalSign();
                            else
                                if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
                                    this.owner.InternalSignDetached();
                                else
                                    if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
                                        this.verificationResult = this.owner.InternalVerify();
                                    else
                                        if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
                                            this.verificationResult = this.owner.InternalVerifyDetached();
                }
                else
                    if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoEncrypt)
                        this.owner.InternalEncrypt(this.inputStream, this.outputStream, this.inputCount);
                    else
                        if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoDecrypt)
                            this.owner.InternalDecrypt(this.inputStream, this.outputStream, this.inputCount);
                        else
                            if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSign)
                                this.owner.InternalSign(this.inputStream, this.outputStream, this.inputCount);
                            else
                                if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoSignDetached)
                                    this.owner.InternalSignDetached(this.inputStream, this.outputStream, this.inputCount);
                                else
                                    if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerify)
                                        this.verificationResult = this.owner.InternalVerify(this.inputStream, this.outputStream, this.inputCount);
                                    else
                                        if (operation == SBPublicKeyCrypto.TSBPublicKeyOperation.pkoVerifyDetached)
                                            this.verificationResult = this.owner.InternalVerifyDetached(this.inputStream, this.signatureStream, this.inputCount, this.signatureCount);
                this.success = true;
            }
            catch (System.Exception ex)
            {
                // Same handler rule as key generation: a true result rethrows and skips
                // OnThreadTerminate, while false keeps ex.Message for ErrorMessage.
                if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
                    throw;
                this.errorMessage = ex.Message;
            }
            owner.OnThreadTerminate(this);
        }


        /// <summary>
        /// A fresh instance takes the non-stream path unless StreamMode is set.
        /// </summary>
        public PublicKeyOperationThread(bool createSuspended)
            : base(createSuspended)
        {
            owner = null;
            inputStream = null;
            outputStream = null;

            signatureStream = null;

            streamMode = false;

            success = false;
            errorMessage = "";
        }


        /// <summary>
        /// Binds the owner and passes true for createSuspended, so Operation, the streams and the
        /// counts can be set through the setters before the thread runs.
        /// </summary>
        public PublicKeyOperationThread(SBPublicKeyCrypto.TElPublicKeyCrypto owner)
            : this(true)
        {
            this.owner = owner;
        }


        public System.IO.Stream InputStream { set { inputStream = value; } }
        public System.IO.Stream OutputStream { set { outputStream = value; } }
        /// <summary>
        /// For a stream-mode detached verify, set InputStream, SignatureStream, InputCount and
        /// SignatureCount; OutputStream is not read on that path.
        /// </summary>
        public System.IO.Stream SignatureStream { set { signatureStream = value; } }
        public int InputCount { set { inputCount = value; } }
        public int SignatureCount { set { signatureCount = value; } }
        public SBPublicKeyCrypto.TSBPublicKeyOperation Operation { set { operation = value; } }
        public SBPublicKeyCrypto.TSBPublicKeyVerificationResult VerificationResult => verificationResult;
        public bool StreamMode { set { streamMode = value; } }
        public string ErrorMessage => errorMessage;
        public bool Success => success;
        public override SBThreading.TElThread.MetaClass GetMetaClass()
        {
            return PublicKeyOperationThread.PublicKeyOperationMetaClass.Instance;
        }

        public sealed class PublicKeyOperationMetaClass : SBThreading.TElThread.MetaClass
        {
            public PublicKeyOperationMetaClass() { }
            internal static readonly PublicKeyOperationThread.PublicKeyOperationMetaClass Instance;


            public override System.Type get_ActualType()
            {
                return typeof(PublicKeyOperationThread);
            }


            static PublicKeyOperationMetaClass()
            {
                Instance = new PublicKeyOperationThread.PublicKeyOperationMetaClass();
            }


            /// <summary>
            /// Builds an owner-less thread, so owner stays null until it is assigned.
            /// </summary>
            public override object @new(bool createSuspended)
            {
                return new PublicKeyOperationThread(createSuspended);
            }
        }
    }

    /// <summary>
    /// Stateless conversion helpers. Unknown inputs are passed to TP.d with a numeric code and a
    /// message; if that call returns, each method yields its fallback value.
    /// </summary>
    public class SamlConversion
    {
        /// <summary>
        /// Converts the binding string representation to int.
        /// </summary>
        /// <param name="bindingsText">The comma-separated list of bindings.</param>
        /// <returns></returns>
        public static short ParseBindings(string bindingsText)
        {
            short bindings = 0;
            // Turning commas into semicolons lets both act as separators for the single-character
            // split. Upper-casing makes "post;Soap" and "POST,SOAP" parse alike.
            string item = SBStrUtils.__Global.StringReplace(bindingsText, ",", ";");
            item = SBStrUtils.__Global.StringToUpper(item);
            string[] parts = SBStrUtils.__Global.StringSplit(item, ';', true);
            int count;
            // A null split result counts as an empty list, so the loop is skipped and 0 is
            // returned.
            if (parts != null)
                count = parts.Length;
            else
                count = 0;
            // last is raised by one inside the if, so the do-while visits indexes 0 to count-1 and
            // stops when index equals count.
            int last = count - 1;
            int index = 0;
            if (index <= last)
            {
                last++;
                do
                {
                    item = parts[index];

                    // The character at index TP.w() is checked: '-' clears the named bit, and '+'
                    // or anything else sets it. A '-' or '+' found there is removed with
                    // StringRemove before the name is matched.
                    bool enable = true;
                    if (item[TP.w()] == '-')
                        enable = false;
                    if (item[TP.w()] == '-' || item[TP.w()] == '+')
                        item = SBStrUtils.__Global.StringRemove(item, TP.w(), 1);
                    // Items apply left to right on a value that starts at 0, so order matters.
                    // "SOAP,POST" gives 2 | 16 = 18; a later SOAP item carrying '-' clears bit 2
                    // again, giving 16.
                    if ((item == "SOAP"))
                    {
                        if (enable)
                            bindings = (short)(bindings | 2);
                        else
                            bindings = (short)(bindings & ~2);
                    }
                    else
                        if ((item == "PAOS"))
                        {
                            if (enable)
                                bindings = (short)(bindings | 4);
                            else
                                bindings = (short)(bindings & ~4);
                        }
                        else
                            if ((item == "REDIRECT"))
                            {
                                if (enable)
                                    bindings = (short)(bindings | 8);
                                else
                                    bindings = (short)(bindings & ~8);
                            }
                            else
                                if ((item == "POST"))
                                {
                                    if (enable)
                                        bindings = (short)(bindings | 16);
                                    else
                                        bindings = (short)(bindings & ~16);
                                }
                                else
                                    if ((item == "ARTIFACT"))
                                    {
                                        if (enable)
                                            bindings = (short)(bindings | 32);
                                        else
                                            bindings = (short)(bindings & ~32);
                                    }
                                    else
                                        TP.d(30408705, "Invalid binding name: " + item);
                    index++;
                } while (index != last);
            }
            // Bit 1 is never set here, since no name maps to it.
            return bindings;
        }

        /// <summary>
        /// Converts int representation to bindings string.
        /// </summary>
        /// <param name="bindings">The combination of int values that represent 
        /// the bindings</param>
        /// <returns></returns>
        public static string BindingsToString(short bindings)
        {
            // Adds one sign-and-name entry per binding in a fixed order, whatever the input. For
            // bindings 18 that gives +SOAP, -PAOS, -Redirect, +POST and -Artifact, each followed
            // by a comma.
            string result = TP.J();
            result = result + new string(BindingSign((short)2, bindings), 1) + "SOAP,";
            result = result + new string(BindingSign((short)4, bindings), 1) + "PAOS,";
            result = result + new string(BindingSign((short)8, bindings), 1) + "Redirect,";
            result = result + new string(BindingSign((short)16, bindings), 1) + "POST,";
            result = result + new string(BindingSign((short)32, bindings), 1) + "Artifact,";
            // Bit 1 and any bits above 32 are not represented in the text.
            int length;
            if (((object)result != null))
                length = result.Length;
            else
                length = 0;
            if (length > 0)
            {
                int start = TP.w();
                int fullLength;
                if (((object)result != null))
                    fullLength = result.Length;
                else
                    fullLength = 0;
                // fullLength - 1 is one less than the built length, whose last character is the
                // comma after Artifact.
                result = TP.d(result, start, fullLength - 1);
            }
            return result;
        }
        /// <summary>
        /// Tests one flag with a bitwise AND. For example, binding 8 against bindings 10 gives 8
        /// &amp; 10 = 8, so '+'; against 18 it gives 0, so '-'.
        /// </summary>
        static char BindingSign(short binding, short bindings)
        {
            if ((bindings & binding) > 0)
                return '+';
            else
                return '-';
        }


        /// <summary>
        /// Matches a single name case-insensitively and accepts no sign or list. An unknown name
        /// goes to TP.d and, if that returns, yields 1.
        /// </summary>
        public static short ParseBinding(string name)
        {
            name = SBStrUtils.__Global.StringToUpper(name);
            short binding;
            if ((name == "SOAP"))
                binding = (short)2;
            else
                if ((name == "PAOS"))
                    binding = (short)4;
                else
                    if ((name == "REDIRECT"))
                        binding = (short)8;
                    else
                        if ((name == "POST"))
                            binding = (short)16;
                        else
                            if ((name == "ARTIFACT"))
                                binding = (short)32;
                            else
                            {
                                binding = (short)1;
                                TP.d(30408705, "Invalid SAML binding type: " + name);
                            }
            return binding;
        }


        /// <summary>
        /// Index i from 0 to 5 maps to 1 shifted left by i (0 to 1, 3 to 8, 5 to 32). Other indexes
        /// fall back to 1, the same value as index 0.
        /// </summary>
        public static short BindingFromIndex(int index)
        {
            short binding;
            if ((index == 0))
                binding = (short)1;
            else
                if ((index == 1))
                    binding = (short)2;
                else
                    if ((index == 2))
                        binding = (short)4;
                    else
                        if ((index == 3))
                            binding = (short)8;
                        else
                            if ((index == 4))
                                binding = (short)16;
                            else
                                if ((index == 5))
                                    binding = (short)32;
                                else
                                {
                                    binding = (short)1;
                                    TP.d(30408706, "Invalid SAML binding type: " + TP.Xd(index));
                                }
            return binding;
        }


        /// <summary>
        /// Inverse of BindingFromIndex for single flags only. A combined value such as 18 matches
        /// no case and falls back to index 0.
        /// </summary>
        public static int BindingToIndex(short binding)
        {
            int index;
            if ((binding == 1))
                index = 0;
            else
                if ((binding == 2))
                    index = 1;
                else
                    if ((binding == 4))
                        index = 2;
                    else
                        if ((binding == 8))
                            index = 3;
                        else
                            if ((binding == 16))
                                index = 4;
                            else
                                if ((binding == 32))
                                    index = 5;
                                else
                                {
                                    index = 0;
                                    TP.d(30408706, "Invalid SAML binding type: ");
                                }
            return index;
        }


        /// <summary>
        /// Reads the enum as its integer and passes 0, 1 and 2 through unchanged, with 0 as the
        /// fallback.
        /// </summary>
        public static int DataTypeToInt(SBXMLSAMLBind.TSBSAMLDataType dataType)
        {
            int result;
            if (((int)dataType == 0))
                result = 0;
            else
                if (((int)dataType == 1))
                    result = 1;
                else
                    if (((int)dataType == 2))
                        result = 2;
                    else
                    {
                        result = 0;
                        TP.d(30408708, "Invalid SAML binding type: ");
                    }
            return result;
        }


        /// <summary>
        /// CodeFromIndex and CodeToIndex are identity maps over 0 to 2, with 0 as the fallback in
        /// both directions.
        /// </summary>
        public static short CodeFromIndex(int index)
        {
            short code;
            if ((index == 0))
                code = (short)0;
            else
                if ((index == 1))
                    code = (short)1;
                else
                    if ((index == 2))
                        code = (short)2;
                    else
                    {
                        code = (short)0;
                        TP.d(30408708, "Invalid SAML binding type: ");
                    }
            return code;
        }


        public static int CodeToIndex(short code)
        {
            int index;
            if ((code == 0))
                index = 0;
            else
                if ((code == 1))
                    index = 1;
                else
                    if ((code == 2))
                        index = 2;
                    else
                    {
                        index = 0;
                        TP.d(30408708, "Invalid SAML binding type: ");
                    }
            return index;
        }


        /// <summary>
        /// Identity map over 0 to 4; out-of-range indexes fall back to 0.
        /// </summary>
        public static short ExtendedCodeFromIndex(int index)
        {
            short code;
            if ((index == 0))
                code = (short)0;
            else
                if ((index == 1))
                    code = (short)1;
                else
                    if ((index == 2))
                        code = (short)2;
                    else
                        if ((index == 3))
                            code = (short)3;
                        else
                            if ((index == 4))
                                code = (short)4;
                            else
                            {
                                code = (short)0;
                                TP.d(30408708, "Invalid SAML binding type: ");
                            }
            return code;
        }


        /// <summary>
        /// Identity map over 0 to 4, but the fallback here is -1 rather than 0, so an unknown code
        /// differs from code 0.
        /// </summary>
        public static int ExtendedCodeToIndex(short code)
        {
            int index;
            if ((code == 0))
                index = 0;
            else
                if ((code == 1))
                    index = 1;
                else
                    if ((code == 2))
                        index = 2;
                    else
                        if ((code == 3))
                            index = 3;
                        else
                            if ((code == 4))
                                index = 4;
                            else
                            {
                                index = -1;
                                TP.d(30408708, "Invalid SAML binding type: ");
                            }
            return index;
        }


        /// <summary>
        /// 0 selects spmClient and 1 selects spmServer; any other value falls back to spmClient.
        /// </summary>
        public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode PostBindingModeFromInt(int value)
        {
            SBXMLSAMLBind.TSBSAMLPOSTBindingMode mode;
            if ((value == 0))
                mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
            else
                if ((value == 1))
                    mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
                else
                {
                    mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
                    TP.d(30408708, "Invalid SAML binding type: ");
                }
            return mode;
        }


        /// <summary>
        /// Assigns the text to a string list and copies its entries into the array from TP.M, one
        /// by one. The finally block passes the list to TP.d even when the Text assignment throws.
        /// </summary>
        public static string[] SplitLines(string text)
        {
            SBStringList.TElStringList list = new SBStringList.TElStringList();
            string[] lines = default(string[]);
            try
            {
                list.Text = text;
                lines = TP.M(lines, list.Count);
                // Same bounded do-while as ParseBindings: it runs for indexes 0 to Count-1 and is
                // skipped for an empty list.
                int last = list.Count - 1;
                int index = 0;
                if (index <= last)
                {
                    last++;
                    do
                    {
                        lines[index] = list[index];
                        index++;
                    } while (index != last);
                }
            }
            finally
            {
                // TP.d takes an object by reference, so the list goes through an object variable
                // and the possibly changed reference is cast back.
                object listObject = list;
                TP.d(ref listObject);
                list = (SBStringList.TElStringList)listObject;
            }
            return lines;
        }

        /// <summary>
        /// 0, 1 and 2 map to Permit, Deny and Indeterminate; any other value falls back to Permit.
        /// </summary>
        public static SBXMLSAMLCore.TSBSAMLDecision DecisionFromInt(int value)
        {
            SBXMLSAMLCore.TSBSAMLDecision decision;
            if ((value == 0))
                decision = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
            else
                if ((value == 1))
                    decision = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
                else
                    if ((value == 2))
                        decision = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
                    else
                    {
                        decision = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
                        TP.d(30408708, "Invalid SAML binding type: ");
                    }
            return decision;
        }


        /// <summary>
        /// An enum value outside the three yields -1, which DecisionFromInt would in turn map to
        /// Permit.
        /// </summary>
        public static int DecisionToInt(SBXMLSAMLCore.TSBSAMLDecision decision)
        {
            int value;
            if ((decision == SBXMLSAMLCore.TSBSAMLDecision.sadnPermit))
                value = 0;
            else
                if ((decision == SBXMLSAMLCore.TSBSAMLDecision.sadnDeny))
                    value = 1;
                else
                    if ((decision == SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate))
                        value = 2;
                    else
                    {
                        value = -1;
                        TP.d(30408708, "Invalid SAML binding type: ");
                    }
            return value;
        }


        /// <summary>
        /// Stage values 0 to 10 map to fixed names, and any other value yields an empty string
        /// without calling TP.d.
        /// </summary>
        public static string StageToString(SBSAMLServiceProvider.TSBSAMLSPStage stage)
        {
            switch ((int)stage)
            {
                case 0:
                    return "Start";
                case 1:
                    return "AuthnRequestSent";
                case 2:
                    return "ResponseReceived";
                case 3:
                    return "ResourceSupplied";
                case 4:
                    return "LogoutRequestSent";
                case 5:
                    return "LogoutResponseReceived";
                case 6:
                    return "LogoutRequestRecv";
                case 7:
                    return "LogoutResponseSent";
                case 8:
                    return "ArtifactResolveRecv";
                case 9:
                    return "ArtifactResponseSent";
                case 10:
                    return "Finish";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// Forwards its message to the base error class and adds nothing else.
    /// </summary>
    internal sealed class InternalError : SBBaseClasses.ESecureBlackboxError
    {
        public InternalError(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// This class implements hardware-accelerated CRC32 calculation.
    /// </summary>
    internal sealed class HardwareCrc32 : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Native stdcall entry points. The bool result uses the default four-byte Win32 BOOL
        /// marshalling, and the CRC functions take a raw pointer, a length and a starting value as
        /// int.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("SBHWCrypto.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "IsHardwareCRC32Supported"), System.Security.SecurityCritical]
        protected static extern bool IsHardwareCrc32Supported();
        [System.Runtime.InteropServices.DllImport("SBHWCrypto.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CRC32HW"), System.Security.SecurityCritical]
        protected static extern uint Crc32Hw(nint data, int size, int initialCrc);
        [System.Runtime.InteropServices.DllImport("SBHWCrypto.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, EntryPoint = "CRC32CHW"), System.Security.SecurityCritical]
        protected static extern uint Crc32cHw(nint data, int size, int initialCrc);
        /// <summary>
        /// Checks whether CRC32 is supported by the system's hardware.
        /// </summary>
        /// <returns>True, if hardware-accelerated CRC32 calculation is supported.
        /// </returns>
        [System.Security.SecuritySafeCritical]

        public static bool IsSupported()
        {
            bool supported;
            // A global switch can rule out acceleration before the native library is touched.
            if (!SBUtils.__Global.HardwareCRC32CryptoAccelerationAllowed())
            {
                supported = false;
                return supported;
            }
            // Any exception from the native call, such as a missing library or entry point, is
            // read as no support rather than passed on.
            try
            {
                supported = IsHardwareCrc32Supported();
            }
            catch (System.Exception)
            {
                supported = false;
            }
            return supported;
        }
        /// <summary>
        /// Calculates CRC32 using hardware acceleration.
        /// </summary>
        /// <param name="buffer">Buffer for calculation.</param>
        /// <param name="offset">The starting offset for calculation.</param>
        /// <param name="size">The length of data to be calculate.</param>
        /// <param name="initialCrc">Initial CRC32 value.</param>
        /// <returns>The calculated CRC32 value.</returns>
        [System.Security.SecuritySafeCritical]
        public static uint Crc32(byte[] buffer, int offset, int size, uint initialCrc)
        {
            // Starts at zero, so if AllocHGlobal itself throws, FreeHGlobal receives a zero
            // pointer, which it ignores.
            nint memory = default;
            try
            {
                // The native function reads unmanaged memory, so size bytes from buffer[offset]
                // are copied into a fresh block first; offset 4 and size 16 copy bytes 4 to 19. If
                // that range runs past the buffer, Marshal.Copy throws and the block is still
                // freed.
                memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                System.Runtime.InteropServices.Marshal.Copy(buffer, offset, memory, size);
                // The uint start value is cast to int, which keeps its 32 bits in an unchecked
                // context, so 0xFFFFFFFF is passed as -1.
                return Crc32Hw(memory, size, (int)initialCrc);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(memory);
            }
        }


        /// <summary>
        /// Calculates CRC32C using hardware acceleration.
        /// </summary>
        /// <param name="buffer">Buffer for calculation.</param>
        /// <param name="offset">The starting offset for calculation.</param>
        /// <param name="size">The length of data to be calculate.</param>
        /// <param name="initialCrc">Initial CRC32 value.</param>
        /// <returns>The calculated CRC32C value.</returns>
        [System.Security.SecuritySafeCritical]
        public static uint Crc32C(byte[] buffer, int offset, int size, uint initialCrc)
        {
            nint memory = default;
            try
            {
                // Same copy-then-call pattern as Crc32, using the CRC32C entry point. The
                // unmanaged copy lives only for this call and is freed in finally whether the call
                // returns or throws.
                memory = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                System.Runtime.InteropServices.Marshal.Copy(buffer, offset, memory, size);
                return Crc32cHw(memory, size, (int)initialCrc);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(memory);
            }
        }
    }
}
