/*
 * Shared base for the Office components: it keeps the input source, opens it as a
 * TElOfficeDocument and releases it again. Input can be a file path, a caller's stream or a byte
 * array. OpenInputDocument checks these and opens the document, and CloseDocument closes and
 * disposes it; a subclass such as the decryptor calls them in that order around its work. The
 * second namespace holds the public exception, the event-argument classes and the type editor for
 * these components.
 */
namespace Core
{
#pragma warning disable 1591

    using SBOfficeSecurity;
    using SBOffice;
    using System.IO;
    using SBX509;
    using SBConstants;
    using System;
    using SBUtils;
    using SBSocket;
    using SBSMTPClient;
    using SBMessages;
    using System.Runtime.InteropServices;
    using SBCustomCrypto;
    using SBStrUtils;
    using SBCustomCertStorage;
    using SBASN1;
    using SBPEM;
    using SBRandom;
    using SBEncoding;
    using SBCryptoProv;
    using SBWinCertStorage;
    using SBPDF;
    using SBPGPKeys;

    public class OfficeDocumentBase: ProviderSettings
    {
        /// <summary>
        /// Factory whose shared instance is returned by GetConverter. Open2 and Close2 route to the
        /// static RegisterConfig and UnregisterConfig.
        /// </summary>
        public class OfficeDocumentFactory: ProviderSettings.ProviderFactory
        {
            protected internal OfficeDocumentFactory()
             : base()
            {
                return;
            }

            static OfficeDocumentFactory()
            {
                Instance47 = new OfficeDocumentBase.OfficeDocumentFactory();
                return;
            }

            public static readonly OfficeDocumentBase.OfficeDocumentFactory Instance47;

            public override System.Type GetComponentType()
            {
                return typeof(OfficeDocumentBase);
            }

            public override object CreateComponent(object a, object b)
            {
                return new OfficeDocumentBase(a, b);
            }

            public override void Open2()
            {
                OfficeDocumentBase.RegisterConfig(this);
                return;
            }

            public override void Close2()
            {
                OfficeDocumentBase.UnregisterConfig(this);
                return;
            }
        }

        /// <summary>
        /// The loaded document. It is set by OpenInputDocument and disposed by CloseDocument,
        /// ResetDefaults7 and DisposeManaged.
        /// </summary>
        protected internal SBOffice.TElOfficeDocument FDocument;

        /// <summary>
        /// The stream actually handed to the document. It is either the caller's InputStreamSource,
        /// which is never disposed here, or a memory stream built from InputData, which this class
        /// disposes.
        /// </summary>
        protected internal System.IO.Stream InternalStream;

        protected internal string InputFilePath;

        protected internal byte[] InputData;

        protected internal System.IO.Stream InputStreamSource;

        /// <summary>
        /// Set only through the "TempPath" config name and returned by GetConfig.
        /// </summary>
        protected internal string TempFolder;

        /// <summary>
        /// Disposes any open document and clears the file and stream inputs. InputData is left as
        /// it is.
        /// </summary>
        internal void ResetDefaults7()
        {
            object objectLocal1;

            if ((this.FDocument != null))
            {
                objectLocal1 = this.FDocument;

                ValueUtilities.DisposeAndNull(ref objectLocal1);

                this.FDocument = (SBOffice.TElOfficeDocument)objectLocal1;
            }

            this.InputFilePath = "";
            this.InputStreamSource = null;
            this.InternalStream = null;
            this.TempFolder = "";

            return;
        }

        /// <summary>
        /// Validates the input settings and loads the document. If both are set, the file path
        /// takes precedence over InputData, and so does a stream.
        /// </summary>
        protected internal void OpenInputDocument()
        {
            bool inputFileEmptyLocal = false;

            // Fails only when no input source is set at all. An empty byte array counts as no
            // input.
            if ((ValueUtilities.IsNullOrEmptyString(this.InputFilePath) == true) && (this.InputStreamSource == null) && (this.InputData == null || this.InputData.Length == 0))
            {
                inputFileEmptyLocal = true;
            }

            if (inputFileEmptyLocal)
            {
                ValueUtilities.ThrowWithCode(1048578, "Neither input filename nor an input stream have been provided");
            }

            // A file path together with a stream is rejected, but a file path or a stream together
            // with InputData is allowed; InputData is then ignored.
            if (((ValueUtilities.IsNullOrEmptyString(this.InputFilePath) == false) && !(this.InputStreamSource == null)))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either input filename or input stream should be specified, but not both");
            }

            if (((ValueUtilities.IsNullOrEmptyString(this.InputFilePath) == false) && (System.IO.File.Exists(this.InputFilePath) == false)))
            {
                ValueUtilities.ThrowWithCode(24117249, "The input file does not exist");
            }

            this.FDocument = new TElOfficeDocument();

            try
            {
                if (!ValueUtilities.IsNullOrEmptyString(this.InputFilePath))
                {
                    this.FDocument.Open(this.InputFilePath, true);
                }
                else
                {
                    if (this.InputStreamSource == null)
                    {
                        InternalStream = StreamUtils.CreateMemoryStream(this.InputData);
                    }
                    else
                    {
                        InternalStream = InputStreamSource;
                    }

                    // Only the stream path reaches this call; a file path is opened by the call
                    // above.
                    this.FDocument.Open(InternalStream, false, true);
                }
            }
            catch (System.Exception ex)
            {
                // On a load failure, the document and any internally created stream are released
                // before rethrowing, so no half-open state is left for CloseDocument.
                object objectLocal2;

                if (this.FDocument != null)
                {
                    objectLocal2 = this.FDocument;
                    ValueUtilities.DisposeAndNull(ref objectLocal2);
                    this.FDocument = (SBOffice.TElOfficeDocument)objectLocal2;
                }

                if (InternalStream != null && !(object.ReferenceEquals(InternalStream, InputStreamSource) == true))
                {
                    objectLocal2 = InternalStream;
                    ValueUtilities.DisposeAndNull(ref objectLocal2);
                    InternalStream = (System.IO.Stream)objectLocal2;
                    InternalStream = null;
                }

                StreamUtils.ThrowWithMessage(ex, "Failed to load the Office file");
            }

            return;
        }

        /// <summary>
        /// Expects a document opened by OpenInputDocument. The finally disposes the document and
        /// the internal stream even if Close throws, and the caller's own input stream is left
        /// open.
        /// </summary>
        protected internal void CloseDocument()
        {
            try
            {
                this.FDocument.Close();
            }
            finally
            {
                object objectLocal1;

                if (this.FDocument != null)
                {
                    objectLocal1 = this.FDocument;
                    ValueUtilities.DisposeAndNull(ref objectLocal1);
                    this.FDocument = (SBOffice.TElOfficeDocument)objectLocal1;
                }

                if (this.InternalStream != null && !(object.ReferenceEquals(InternalStream, InputStreamSource) == true))
                {
                    objectLocal1 = InternalStream;
                    ValueUtilities.DisposeAndNull(ref objectLocal1);
                    InternalStream = (System.IO.Stream)objectLocal1;
                    InternalStream = null;
                }
            }

            return;
        }
        public override ComponentBase.ValueConverter GetConverter()
        {
            return OfficeDocumentBase.OfficeDocumentFactory.Instance47;
        }

        public string GetInputFileName()
        {
            string a;
            a = this.InputFilePath;
            return a;
        }

        public void SetInputFileName(string a)
        {
            this.InputFilePath = a;
            return;
        }

        public System.IO.Stream GetInputStream()
        {
            System.IO.Stream a;
            a = this.InputStreamSource;
            return a;
        }

        public void SetInputStream(System.IO.Stream a)
        {
            this.InputStreamSource = a;
            return;
        }

        public byte[] GetInputBytes()
        {
            byte[] a;
            a = this.InputData;
            return a;
        }

        public void SetInputBytes(byte[] a)
        {
            this.InputData = ValueUtilities.CloneBytes(a);
            return;
        }

        /// <summary>
        /// Both document queries pass FDocument to OfficeSignatureHelper, so they depend on a
        /// document being loaded.
        /// </summary>
        public int GetDocumentFormat()
        {
            int a;
            a = OfficeSignatureHelper.GetDocumentFormat(this.FDocument);
            return a;
        }

        public string GetDocumentType()
        {
            string a;
            a = OfficeSignatureHelper.GetDocumentType(this.FDocument);
            return a;
        }

        /// <summary>
        /// Names starting with "SignatureLine" are answered from the loaded document, and
        /// "TempPath" returns the stored folder. Anything else goes to the base class.
        /// </summary>
        protected internal override string GetConfig(string a)
        {
            string b;
            if (SBStrUtils.__Global.StringStartsWith(a, "SignatureLine", true))
            {
                b = OfficeSignatureHelper.GetSignatureLineConfigProp(this.FDocument, a);
            }
            else
            {
                if (SBStrUtils.__Global.StringEquals(a, "TempPath", true))
                {
                    b = this.GetConverter().FormatString(this.TempFolder);
                }
                else
                {
                    b = base.GetConfig(a);
                }
            }

            return b;
        }

        /// <summary>
        /// Only "TempPath" is stored here; the value is kept as given, through FormatRaw.
        /// </summary>
        protected internal override void SetConfig(string a, string b)
        {
            if (SBStrUtils.__Global.StringEquals(a, "TempPath", true))
            {
                this.TempFolder = this.GetConverter().FormatRaw(b);
            }
            else
            {
                base.SetConfig(a, b);
            }

            return;
        }

        /// <summary>
        /// The provider settings are cleared first and then the document state, in the same order
        /// that the subclass builds on.
        /// </summary>
        protected internal override void ClearState()
        {
            OfficeDocumentBase cfLocal1 = this;
            base.ClearState();
            cfLocal1.ResetDefaults7();
            return;
        }

        /// <summary>
        /// FDocument is set to null before ResetDefaults7, so that its dispose check sees no
        /// document on a new instance.
        /// </summary>
        public OfficeDocumentBase(object a, object b)
         : base(a, b)
        {
            OfficeDocumentBase cfLocal1 = this;
            this.FDocument = null;
            cfLocal1.ResetDefaults7();
            SBOfficeSecurity.__Global.Initialize();
            return;
        }

        /// <summary>
        /// Disposes the document before the base class releases its own resources.
        /// </summary>
        public override void DisposeManaged()
        {
            object objectLocal1;
            objectLocal1 = this.FDocument;
            ValueUtilities.DisposeAndNull(ref objectLocal1);

            this.FDocument = (SBOffice.TElOfficeDocument)objectLocal1;

            base.DisposeManaged();

            return;
        }

        public byte[] InputBytes
        {
            get
            {
                OfficeDocumentBase cfLocal1 = this;
                return cfLocal1.GetInputBytes();
            }

            set
            {
                OfficeDocumentBase cfLocal1 = this;
                cfLocal1.SetInputBytes(value);
                return;
            }
        }

        public string InputFileName
        {
            get
            {
                OfficeDocumentBase cfLocal1 = this;
                return cfLocal1.GetInputFileName();
            }

            set
            {
                OfficeDocumentBase cfLocal1 = this;
                cfLocal1.SetInputFileName(value);
                return;
            }
        }

        public Stream InputStream
        {
            get
            {
                OfficeDocumentBase cfLocal1 = this;
                return cfLocal1.GetInputStream();
            }

            set
            {
                OfficeDocumentBase cfLocal1 = this;
                cfLocal1.SetInputStream(value);
                return;
            }
        }

        [LabelAttribute("OfficeDocumentFormat")]
        public int DocumentFormat
        {
            get
            {
                OfficeDocumentBase cfLocal1 = this;
                return cfLocal1.GetDocumentFormat();
            }

        }

        public string DocumentType
        {
            get
            {
                OfficeDocumentBase cfLocal1 = this;
                return cfLocal1.GetDocumentType();
            }

        }

        public static void RegisterComponent()
        {
            OfficeDocumentBase.RegisterConfig(OfficeDocumentBase.OfficeDocumentFactory.Instance47);

            return;
        }
        /// <summary>
        /// Ignores its argument and opens the shared ProviderSettings factory. UnregisterConfig
        /// mirrors this with Close2.
        /// </summary>
        public static void RegisterConfig(ComponentBase.ValueConverter a)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
            return;
        }

        public static void UnregisterComponent()
        {
            OfficeDocumentBase.UnregisterConfig(OfficeDocumentBase.OfficeDocumentFactory.Instance47);

            return;
        }
        public static void UnregisterConfig(ComponentBase.ValueConverter a)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
            return;
        }
    }
}

namespace nsoftware.SecureBlackbox
{
#pragma warning disable 1591

    using SBOfficeSecurity;
    using SBOffice;
    using System.IO;
    using SBX509;
    using SBConstants;
    using System;
    using SBUtils;
    using SBSocket;
    using SBSMTPClient;
    using SBMessages;
    using System.Runtime.InteropServices;
    using SBCustomCrypto;
    using SBStrUtils;
    using SBCustomCertStorage;
    using SBASN1;
    using SBPEM;
    using SBRandom;
    using SBEncoding;
    using SBCryptoProv;
    using SBWinCertStorage;
    using SBPDF;
    using SBPGPKeys;

    [ComVisible(false)]
    public class AboutOfficeDecryptorTypeEditor: Core.TypeEditorBase
    {
        public AboutOfficeDecryptorTypeEditor()
        {
        }
    }

    /// <summary>
    /// Public exception type for the encryptor component. The internal constructor wraps a
    /// Core.SecureBlackboxException2.
    /// </summary>
    [Serializable]
    public class SecureBlackboxOfficeEncryptorException: SecureBlackboxException
    {
        public SecureBlackboxOfficeEncryptorException()
            : base()
        {
        }

        public SecureBlackboxOfficeEncryptorException(string msg)
            : base(msg)
        {
        }

        public SecureBlackboxOfficeEncryptorException(string msg, System.Exception e)
            : base(msg, e)
        {
        }

        internal SecureBlackboxOfficeEncryptorException(Core.SecureBlackboxException2 e)
            : base(e)
        {
            return;
        }
    }

    /// <summary>
    /// Read-only to callers except Charset. The values come from the internal fields, which are set
    /// inside the assembly.
    /// </summary>
    public class OfficeEncryptorSupercoreInterceptEventArgs: EventArgs
    {
        public int OpId
        {
            get
            {
                return this._opId;
            }
        }

        public string Id
        {
            get
            {
                return this._id;
            }
        }

        public object Obj
        {
            get
            {
                return this._obj;
            }
        }

        public string Charset
        {
            get
            {
                return _charset;
            }

            set
            {
                _charset = value;
                return;
            }
        }
        internal string _charset;

        internal int _opId;

        internal string _id;

        internal object _obj;

        public OfficeEncryptorSupercoreInterceptEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Carries an error code and description. Both properties are read-only and come from the
    /// internal fields.
    /// </summary>
    public class OfficeEncryptorErrorEventArgs: EventArgs
    {
        public int ErrorCode
        {
            get
            {
                return this._ErrorCode;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }
        }

        internal string Charset;

        internal int _ErrorCode;

        internal string _Description;

        public OfficeEncryptorErrorEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Carries a notification id and parameter, such as the "DocumentLoaded" id that Decrypt raises
    /// after opening.
    /// </summary>
    public class OfficeEncryptorNotificationEventArgs: EventArgs
    {
        public string EventID
        {
            get
            {
                return this._EventID;
            }
        }

        public string EventParam
        {
            get
            {
                return this._EventParam;
            }
        }

        internal string Charset;

        internal string _EventID;

        internal string _EventParam;

        public OfficeEncryptorNotificationEventArgs()
            : base()
        {
        }
    }

    /// <summary>
    /// Reports how an asynchronous operation ended, through an error code and a description.
    /// </summary>
    public class OfficeEncryptorAsyncCompletedEventArgs: EventArgs
    {
        public int ErrorCode
        {
            get
            {
                return this._ErrorCode;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }
        }

        internal int _ErrorCode;

        internal string _Description;

        public OfficeEncryptorAsyncCompletedEventArgs()
            : base()
        {
        }
    }
}
