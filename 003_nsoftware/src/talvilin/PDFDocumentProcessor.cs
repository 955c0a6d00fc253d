/*
 * Base for the encryptor and decryptor. It holds input and output settings (file, stream or
 * bytes), the opened document, the source stream and a list of temporary files. Subclasses open
 * sourceStream from the input settings and route the document's temporary streams to
 * HandleCreateTemporaryStream. They call NotifyDocumentLoaded, then finish through FinishOutput.
 * The constructor and aO both go through ResetDocumentState.
 */
using System;
using System.IO;

#pragma warning disable 1591

namespace talvilin {
	public abstract class PDFDocumentProcessor : yZ
	{
		protected SBPDF.TElPDFDocument document;
		protected Stream sourceStream;
		protected Ivh securityInfo;
		protected string inputFile;
		protected string outputFile;
		protected Stream inputStream;
		protected Stream outputStream;
		protected byte[] inputBytes;
		protected byte[] outputBytes;
		protected string tempPath;
		protected SBStringList.TElStringList tempFiles;

		protected abstract void DoDocumentLoaded(bool[] cancel);

		/// <summary>
		/// Goes through an object local because a ref T argument cannot bind to a ref object
		/// parameter. Whatever Ol.f leaves in the local is cast back into the caller's field.
		/// </summary>
		protected static void FreeAndNil<T>(ref T instance) where T : class
		{
			object obj = instance;
			Ol.f(ref obj);
			instance = (T)obj;
		}

		/// <summary>
		/// securityInfo is replaced with a new Ivh, so it is present after every reset. inputBytes
		/// and outputBytes are not touched here.
		/// </summary>
		private void ResetDocumentState()
		{
			FreeAndNil(ref securityInfo);
			securityInfo = new Ivh();
			FreeAndNil(ref document);
			FreeAndNil(ref sourceStream);
			inputFile = "";
			outputFile = "";
			inputStream = null;
			outputStream = null;
			tempPath = "";
			Ivs.eU(tempFiles);
		}

		/// <summary>
		/// yW.K runs only on success, and its result becomes outputBytes. sourceStream is released
		/// either way.
		/// </summary>
		protected void FinishOutput(bool success)
		{
			if (success)
				outputBytes = yW.K(sourceStream, outputFile, outputStream, tempPath);
			FreeAndNil(ref sourceStream);
		}

		/// <summary>
		/// A handler that sets cancel leads to the cancel Ol.C call. Both subclasses call this
		/// inside a try whose success flag is then still false, so the document closes without
		/// saving.
		/// </summary>
		protected void NotifyDocumentLoaded()
		{
			DoNotification("DocumentLoaded", "");
			bool[] cancel = Ol.Ia(false);
			DoDocumentLoaded(cancel);
			if (Ol.IC(cancel))
				Ol.C(1048582, "Cancelled by the user");
		}

		/// <summary>
		/// Depending on Ol.h(tempPath), the document gets either a MemoryStream or a stream from
		/// yW.h on a name derived from tempPath. That name is recorded in tempFiles so the later
		/// Ivs.eU(tempFiles) calls cover it.
		/// </summary>
		protected void HandleCreateTemporaryStream(object sender, ref Stream stream, ref bool freeOnFinalize)
		{
			if (Ol.h(tempPath))
			{
				stream = new MemoryStream();
				freeOnFinalize = true;
			}
			else
			{
				string fileName = Ivs.ec(tempPath);
				tempFiles.Add(fileName);
				stream = yW.h(fileName);
				freeOnFinalize = true;
			}
		}

		protected virtual void DoNotification(string eventID, string eventParam)
		{
		}

		public string GetInputFile()
		{
			return inputFile;
		}

		public void SetInputFile(string value)
		{
			inputFile = value;
		}

		public Stream GetInputStream()
		{
			return inputStream;
		}

		public void SetInputStream(Stream value)
		{
			inputStream = value;
		}

		public byte[] GetInputBytes()
		{
			return inputBytes;
		}

		public void SetInputBytes(byte[] value)
		{
			inputBytes = Ol.Iy(value);
		}

		public string GetOutputFile()
		{
			return outputFile;
		}

		public void SetOutputFile(string value)
		{
			outputFile = value;
		}

		public Stream GetOutputStream()
		{
			return outputStream;
		}

		public void SetOutputStream(Stream value)
		{
			outputStream = value;
		}

		public byte[] GetOutputBytes()
		{
			return outputBytes;
		}

		public Ivh GetSecurityInfo()
		{
			return securityInfo;
		}

		/// <summary>
		/// PageInfo and EmptySignatureField are prefix matches handed to Ivs with the document. The
		/// two document properties yield an empty value when no document is open.
		/// </summary>
		protected override string Dk(string name)
		{
			if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true))
				return Ivs.l(document, name);
			else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true))
				return Ivs.x(document, name);
			else if (Ol.E(name, "XMPMetadataContent"))
			{
				if (document == null)
					return am().aX("");
				else
					return am().aX(document.XMPMetadataContent);
			}
			else if (Ol.E(name, "DocumentVersion"))
			{
				if (document == null)
					return am().aX("");
				else
					return am().aX(Ivs.ef(document.DocumentVersion));
			}
			else if (Ol.E(name, "TempPath"))
				return am().aX(tempPath);
			else
				return base.Dk(name);
		}

		/// <summary>
		/// Setting either document property needs an open document and otherwise throws Os.
		/// TempPath can be set at any time.
		/// </summary>
		protected override void I(string name, string value)
		{
			if (Ol.E(name, "XMPMetadataContent"))
			{
				if (yW.Oi(document))
					document.XMPMetadataContent = am().aG(value);
				else
					throw new Os(1048579, "The document is not opened");
			}
			else if (Ol.E(name, "DocumentVersion"))
			{
				if (yW.Oi(document))
					document.DocumentVersion = Ivs.eN(am().aJ(value));
				else
					throw new Os(1048579, "The document is not opened");
			}
			else if (Ol.E(name, "TempPath"))
				tempPath = am().aJ(value);
			else
				base.I(name, value);
		}

		protected override void aO()
		{
			base.aO();
			ResetDocumentState();
		}

		public PDFDocumentProcessor(object owner, object context) : base(owner, context)
		{
			document = null;
			sourceStream = null;
			securityInfo = null;
			// Must exist before ResetDocumentState, which passes it to Ivs.eU.
			tempFiles = new SBStringList.TElStringList();
			ResetDocumentState();
		}

		public override void av()
		{
			FreeAndNil(ref document);
			FreeAndNil(ref securityInfo);
			Ivs.eU(tempFiles);
			FreeAndNil(ref tempFiles);
			base.av();
		}

		public string OutputFile
		{
			get { return GetOutputFile(); }
		}

		public Stream OutputStream
		{
			get { return GetOutputStream(); }
		}

		public override Of.BM am()
		{
			return ProcessorInfo.Instance;
		}

		public class ProcessorInfo : yZ.By
		{
			internal static readonly ProcessorInfo Instance;

			static ProcessorInfo()
			{
				Instance = new ProcessorInfo();
			}

			public ProcessorInfo()
			{
			}

			public override Type az()
			{
				return typeof(PDFDocumentProcessor);
			}

			public override object y(object owner, object context)
			{
				// The abstract processor cannot be created through its info object. Each subclass
				// info overrides y.
				throw new Exception("abstract method");
			}

			public override void LN()
			{
				base.LN();
			}

			public override void LD()
			{
				base.LD();
			}
		}
	}
}
