/*
 * Wraps an Office document for loading: one of an input file name, a caller stream or a byte array
 * is set through the setters, and OpenDocument checks that choice and opens a TElOfficeDocument
 * from it. CloseDocument closes the document and releases what was opened. The document and
 * workStream fields are the state shared by those two methods, so CloseDocument relies on a
 * successful OpenDocument. Format queries and SignatureLine named values read the open document,
 * while TempPath is kept as a plain string. ClassInfo supplies the shared metadata instance and
 * the factory that builds instances.
 */
using System;
using SBStrUtils;
using SBUtils;
using SBConstants;
using SBOffice;
using ECA33A73E09D20A6BFD9B3F00CE34E5E2BE45EE144C927EE06DFBE5D68019882E;
#pragma warning disable 0219
#pragma warning disable 0414
namespace sbx220v
{
    public class OfficeDocument : dyM
    {
        [Zp("OfficeDocumentFormat")]
        public int DocumentFormat
        {
            get
            {
                OfficeDocument self = this;
                return self.GetDocumentFormat();
            }
        }
        protected SBOffice.TElOfficeDocument document;
        protected System.IO.Stream workStream;
        protected string inputFile;
        protected byte[] inputBytes;
        protected System.IO.Stream inputStream;
        protected string tempPath;
        /// <summary>
        /// Picks the source in a fixed order. A file name is used when ZS.sf reports false for
        /// inputFile; otherwise inputStream is used, and inputBytes are wrapped through dyH.X only
        /// when inputStream is null. All three ZS.j checks run before any document object is
        /// created.
        /// </summary>
        protected void OpenDocument()
        {
            bool noInput;
            // noInput can be true only when ZS.sf reports true for inputFile and no stream is set.
            // In that case a null inputBytes counts as length 0, so null and an empty array both
            // reach the first error.
            if (!ZS.sf(this.inputFile) ? false : this.inputStream == null)
            {
                byte[] bytes = this.inputBytes;
                int length;
                if (bytes != null) length = ((System.Array) bytes).Length; else
                {
                    length = 0;
				}

                noInput = length == 0;
			} else noInput = false;
            if (noInput) ZS.j(1048578, "Neither input filename nor an input stream have been provided");
            if (ZS.sf(this.inputFile) ? false : !(this.inputStream == null)) ZS.j(1048578, "Either input filename or input stream should be specified, but not both");
            if (ZS.sf(this.inputFile) ? false : !System.IO.File.Exists(this.inputFile)) ZS.j(24117249, "The input file does not exist");
            this.document = new SBOffice.TElOfficeDocument();
            try
            {
                if (!ZS.sf(this.inputFile)) this.document.Open(this.inputFile, true); else
                {
                    // workStream either aliases the caller's inputStream or is a stream built here
                    // from inputBytes. That difference later decides whether the stream gets
                    // released.
                    if (this.inputStream == null) this.workStream = dyH.X(this.inputBytes); else this.workStream = this.inputStream;
                    this.document.Open(this.workStream, false, true);
                }
            } catch (System.Exception ex)
            {
                // On failure the half-opened document is passed to ZS.sh and the returned value is
                // stored. The error then goes to dyH.T with the load message.
                object obj = (object)this.document;
                ZS.sh(ref obj);
                this.document = (SBOffice.TElOfficeDocument)obj;
                // If workStream is the caller's own inputStream, it is left alone. Only a stream
                // built from inputBytes is passed to ZS.sh and then cleared.
                if (this.workStream != null ? !((object)this.workStream == (object)this.inputStream) : false)
                {
                    obj = (object)this.workStream;
                    ZS.sh(ref obj);
                    this.workStream = (System.IO.Stream)obj;
                    this.workStream = (System.IO.Stream)null;
                }

                dyH.T(ex, "Failed to load the Office file");
            }
        }

        /// <summary>
        /// Uses the document set by OpenDocument. The finally block runs the same document and
        /// workStream cleanup as the failure path, even when Close throws, and it leaves a
        /// caller-supplied inputStream to the caller.
        /// </summary>
        protected void CloseDocument()
        {
            try
            {
                this.document.Close();
            } finally
            {
                object obj = (object)this.document;
                ZS.sh(ref obj);
                this.document = (SBOffice.TElOfficeDocument)obj;
                if (this.workStream != null ? !((object)this.workStream == (object)this.inputStream) : false)
                {
                    obj = (object)this.workStream;
                    ZS.sh(ref obj);
                    this.workStream = (System.IO.Stream)obj;
                    this.workStream = (System.IO.Stream)null;
                }
            }
        }

        public string GetInputFile()
        {
            return this.inputFile;
        }

        public void SetInputFile(string value)
        {
            this.inputFile = value;
        }

        public System.IO.Stream GetInputStream()
        {
            return this.inputStream;
        }

        public void SetInputStream(System.IO.Stream value)
        {
            this.inputStream = value;
        }

        public byte[] GetInputBytes()
        {
            return this.inputBytes;
        }

        /// <summary>
        /// Stores whatever ZS.rG returns for value, not value itself.
        /// </summary>
        public void SetInputBytes(byte[] value)
        {
            this.inputBytes = ZS.rG(value);
        }

        /// <summary>
        /// Reads the document field through dJC.e, so DocumentFormat depends on OpenDocument having
        /// run. GetDocumentFormatText does the same through dJC.Z.
        /// </summary>
        public int GetDocumentFormat()
        {
            return dJC.e(this.document);
        }

        public string GetDocumentFormatText()
        {
            return dJC.Z(this.document);
        }

        /// <summary>
        /// Any name starting with SignatureLine goes to dJC.P together with the open document.
        /// TempPath returns tempPath converted by the class info's so, and every other name falls
        /// through to base.Cw.
        /// </summary>
        protected override string Cw(string name)
        {
            if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true)) return dJC.P(this.document, name); else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return this.si().so(this.tempPath); else
                return base.Cw(name);
        }

        /// <summary>
        /// Only TempPath can be written at this level. SignatureLine names have no setter here, and
        /// every other name goes to base.z.
        /// </summary>
        protected override void z(string name, string value)
        {
            if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) this.tempPath = this.si().X(value); else
                base.z(name, value);
        }
        /// <summary>
        /// inputBytes is left null, which OpenDocument treats like an empty array.
        /// SBOfficeSecurity.__Global.Initialize runs on every construction.
        /// </summary>
        public OfficeDocument(object owner, object context) : base(owner, context)
        {
            this.document = (SBOffice.TElOfficeDocument)null;
            this.workStream = (System.IO.Stream)null;
            this.inputFile = "";
            this.inputStream = (System.IO.Stream)null;
            this.tempPath = "";
            SBOfficeSecurity.__Global.Initialize();
        }

        /// <summary>
        /// Passes the document field to ZS.sh and keeps the result before base.sG runs. workStream
        /// is not touched here.
        /// </summary>
        public override void sG()
        {
            object obj = (object)this.document;
            ZS.sh(ref obj);
            this.document = (SBOffice.TElOfficeDocument)obj;
            base.sG();
        }

        public override ZE.LR si()
        {
            return OfficeDocument.ClassInfo.Instance;
        }

        /// <summary>
        /// One shared Instance is created in the static constructor and returned by si. Cq builds a
        /// new OfficeDocument from owner and context, and sz and rq only call their base versions.
        /// </summary>
        public class ClassInfo : dyM.LZ
        {
            internal static readonly OfficeDocument.ClassInfo Instance;
            public ClassInfo() : base()
            {
            }

            public override System.Type sn()
            {
                return typeof(OfficeDocument);
            }
            static ClassInfo()
            {
                Instance = new OfficeDocument.ClassInfo();
            }
            public override object Cq(object owner, object context)
            {
                return (object)new OfficeDocument(owner, context);
            }

            public override void sz()
            {
                base.sz();
            }

            public override void rq()
            {
                base.rq();
            }
        }
    }
}
