using System;
using System.IO;
using System.Text;
using SBCompoundFile;
using SBOfficeBinaryCore;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The office document the encryptor/decryptor engines open (absent from the first commit, written from its
	/// callers Core.OfficeDocumentBase, Core.OfficeDecryptor and Core.EncryptionEngine; only the members they call).
	/// A zip package is an Office Open XML, OpenXPS or OpenDocument package; a compound file holding EncryptionInfo and
	/// EncryptedPackage is an encrypted Open XML package ([MS-OFFCRYPTO] 2.3.4), any other compound file a binary
	/// document. Open XML packages are encrypted into and decrypted from the compound-file layout
	/// TElOfficeOpenXMLDocument.EncryptTo writes; binary, XPS and OpenDocument encryption are not built here.
	/// </summary>
	public partial class TElOfficeDocument : SBBaseClasses.TSBDisposableBase
	{
		internal static readonly System.Collections.ArrayList FEncryptionHandlerClasses = new System.Collections.ArrayList();

		protected internal Stream FStream;
		protected internal bool FOwnStream;
		protected internal bool FOpened;
		protected internal TSBOfficeDocumentFormat FDocumentFormat;
		protected internal TElCompoundFileStorage FCompoundFile;
		protected internal TElOfficeCustomEncryptionHandler FEncryptionHandler;
		protected internal bool FOwnEncryptionHandler;
		protected internal bool FEncrypted;

		/// <summary>Handler classes tried, in order, on an encrypted document's EncryptionInfo version.</summary>
		public static void RegisterEncryptionHandler(TElOfficeCustomEncryptionHandler.MetaClass HandlerClass)
		{
			lock (FEncryptionHandlerClasses)
			{
				if (FEncryptionHandlerClasses.IndexOf(HandlerClass) < 0)
					FEncryptionHandlerClasses.Add(HandlerClass);
			}
		}

		public void Open(string FileName, bool ReadOnly)
		{
			Open(new FileStream(FileName, FileMode.Open, ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read), true, ReadOnly);
		}

		public void Open(Stream Stream, bool OwnStream, bool ReadOnly)
		{
			Close();
			FStream = Stream;
			FOwnStream = OwnStream;
			FReadOnly = ReadOnly;
			byte[] Sig = new byte[8];
			Stream.Position = 0;
			int Len = Stream.Read(Sig, 0, 8);
			Stream.Position = 0;
			if (Len == 8 && SBBufferUtils.__Global.CompareMem(Sig, 0, SBCompoundFile.__Global.CompoundFileSignature, 0, 8))
			{
				TElCompoundFileStorage CompoundFile = new TElCompoundFileStorage();
				try
				{
					CompoundFile.Open(Stream, false, true);
				}
				catch
				{
					CompoundFile.Free();
					throw;
				}
				LoadCompoundFile(CompoundFile);
			}
			else if (Len >= 4 && Sig[0] == 0x50 && Sig[1] == 0x4B && Sig[2] == 3 && Sig[3] == 4)
				FDocumentFormat = GetPackageFormat(Stream);
			else
				throw new EElOfficeDocumentError(733199, "Invalid document format");
			FOpened = true;
		}

		/// <summary>The steps of Open after the compound file is opened: an EncryptionInfo/EncryptedPackage pair makes
		/// an encrypted Open XML package, whose handler is the registered class accepting the EncryptionInfo version.</summary>
		internal void LoadCompoundFile(TElCompoundFileStorage CompoundFile)
		{
			FCompoundFile = CompoundFile;
			TElCompoundFileStreamEntry Info = CompoundFile.RootEntry.GetStream("EncryptionInfo");
			if (Info == null || CompoundFile.RootEntry.GetStream("EncryptedPackage") == null)
			{
				FDocumentFormat = TSBOfficeDocumentFormat.Binary;
				return;
			}
			FDocumentFormat = TSBOfficeDocumentFormat.OpenXML;
			FEncrypted = true;
			MemoryStream InfoData = new MemoryStream();
			SBStreams.__Global.CopyStreamNoSeek(Info.Stream, InfoData, 0);
			InfoData.Position = 0;
			TSBOfficeVersion Version = new TSBOfficeVersion();
			Version.Major = (ushort)(InfoData.ReadByte() | (InfoData.ReadByte() << 8));
			Version.Minor = (ushort)(InfoData.ReadByte() | (InfoData.ReadByte() << 8));
			object[] Classes;
			lock (FEncryptionHandlerClasses)
				Classes = FEncryptionHandlerClasses.ToArray();
			foreach (TElOfficeCustomEncryptionHandler.MetaClass HandlerClass in Classes)
			{
				TElOfficeCustomEncryptionHandler Handler = (TElOfficeCustomEncryptionHandler)HandlerClass.@new(null);
				if (Handler.IsEncryptionVersionSupported(Version, FDocumentFormat) && Handler is TElOfficeOpenXMLCustomEncryptionHandler)
				{
					((TElOfficeOpenXMLCustomEncryptionHandler)Handler).LoadFromStream(InfoData);
					FEncryptionHandler = Handler;
					FOwnEncryptionHandler = true;
					return;
				}
				Handler.Free();
			}
		}

		/// <summary>Reads the zip's central directory names: a leading "mimetype" entry marks OpenDocument, a fixed
		/// document sequence OpenXPS, [Content_Types].xml Open XML.</summary>
		static TSBOfficeDocumentFormat GetPackageFormat(Stream Stream)
		{
			long Size = Stream.Length;
			int Tail = (int)Math.Min(Size, 65557);
			byte[] Buf = new byte[Tail];
			Stream.Position = Size - Tail;
			SBStreams.__Global.StreamRead(Stream, Buf, 0, Tail);
			Stream.Position = 0;
			int Eocd = Tail - 22;
			while (Eocd >= 0 && !(Buf[Eocd] == 0x50 && Buf[Eocd + 1] == 0x4B && Buf[Eocd + 2] == 5 && Buf[Eocd + 3] == 6))
				Eocd--;
			if (Eocd < 0)
				throw new EElOfficeDocumentError(733199, "Invalid document format");
			int Count = Buf[Eocd + 10] | (Buf[Eocd + 11] << 8);
			uint CdSize = (uint)SBOfficeBinaryCore.__Global.BufferToInt32(Buf, Eocd + 12);
			uint CdOffset = (uint)SBOfficeBinaryCore.__Global.BufferToInt32(Buf, Eocd + 16);
			byte[] Cd = new byte[CdSize];
			Stream.Position = CdOffset;
			SBStreams.__Global.StreamRead(Stream, Cd, 0, (int)CdSize);
			Stream.Position = 0;
			bool ContentTypes = false, FixedDocument = false, MimeType = false;
			for (int I = 0, P = 0; I < Count && P + 46 <= Cd.Length; I++)
			{
				int NameLen = Cd[P + 28] | (Cd[P + 29] << 8);
				int ExtraLen = Cd[P + 30] | (Cd[P + 31] << 8);
				int CommentLen = Cd[P + 32] | (Cd[P + 33] << 8);
				string Name = Encoding.UTF8.GetString(Cd, P + 46, Math.Min(NameLen, Cd.Length - P - 46));
				if (I == 0 && Name == "mimetype")
					MimeType = true;
				if (string.Equals(Name, "[Content_Types].xml", StringComparison.OrdinalIgnoreCase))
					ContentTypes = true;
				if (Name.EndsWith(".fdseq", StringComparison.OrdinalIgnoreCase))
					FixedDocument = true;
				P += 46 + NameLen + ExtraLen + CommentLen;
			}
			if (MimeType)
				return TSBOfficeDocumentFormat.OpenDocument;
			if (ContentTypes)
				return FixedDocument ? TSBOfficeDocumentFormat.OpenXPS : TSBOfficeDocumentFormat.OpenXML;
			throw new EElOfficeDocumentError(733199, "Invalid document format");
		}

		public void Close()
		{
			CloseSignatureDocuments();
			if (FCompoundFile != null)
			{
				FCompoundFile.Free();
				FCompoundFile = null;
			}
			if (FOwnEncryptionHandler && FEncryptionHandler != null)
				FEncryptionHandler.Free();
			FEncryptionHandler = null;
			FOwnEncryptionHandler = false;
			if (FOwnStream && FStream != null)
				FStream.Dispose();
			FStream = null;
			FOwnStream = false;
			FOpened = false;
			FEncrypted = false;
			FDocumentFormat = TSBOfficeDocumentFormat.Unknown;
		}

		public override void Destroy()
		{
			Close();
			base.Destroy();
		}

		void CheckOpened()
		{
			if (!FOpened)
				throw new EElOfficeDocumentError(733195, "Document is not opened");
		}

		/// <summary>Writes the package encrypted with the Open XML handler set in EncryptionHandler, in the layout of
		/// TElOfficeOpenXMLDocument.EncryptTo: the \x0006DataSpaces storage, EncryptedPackage and EncryptionInfo.</summary>
		public void EncryptTo(Stream NewStream)
		{
			CheckEncryptable();
			TElCompoundFileStorage CompoundFile = new TElCompoundFileStorage();
			try
			{
				CompoundFile.CreateNew(NewStream, 3);
				WriteEncrypted(CompoundFile);
			}
			finally
			{
				CompoundFile.Free();
			}
		}

		internal void CheckEncryptable()
		{
			CheckOpened();
			if (FEncrypted)
				throw new EElOfficeDocumentError(733215, "Cannot encrypt encrypted document");
			if (FDocumentFormat != TSBOfficeDocumentFormat.OpenXML)
				throw new EElOfficeDocumentError(733197, "Operation is not supported for this document format");
			if (!(FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler))
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
		}

		/// <summary>The steps of EncryptTo after the compound file is created.</summary>
		internal void WriteEncrypted(TElCompoundFileStorage CompoundFile)
		{
			TElOfficeOpenXMLCustomEncryptionHandler Handler = (TElOfficeOpenXMLCustomEncryptionHandler)FEncryptionHandler;
			TElCompoundFileStorageEntry DataSpaces = CompoundFile.RootEntry.CreateSubStorage("\x0006DataSpaces");
			Stream S = DataSpaces.CreateStream("Version").Stream;
			new TElOfficeDataSpaceVersionInfo().SaveToStream(S);
			S.Close();
			TElOfficeDataSpaceMapEntry MapEntry = new TElOfficeDataSpaceMapEntry();
			MapEntry.DataSpaceName = "StrongEncryptionDataSpace";
			MapEntry.Add(new TElOfficeDataSpaceReferenceComponent { ReferenceComponent = "EncryptedPackage" });
			TElOfficeDataSpaceMap Map = new TElOfficeDataSpaceMap();
			Map.Add(MapEntry);
			S = DataSpaces.CreateStream("DataSpaceMap").Stream;
			Map.SaveToStream(S);
			S.Close();
			TElOfficeDataSpaceDefinition Definition = new TElOfficeDataSpaceDefinition();
			Definition.Add("StrongEncryptionTransform");
			S = DataSpaces.CreateSubStorage("DataSpaceInfo").CreateStream("StrongEncryptionDataSpace").Stream;
			Definition.SaveToStream(S);
			S.Close();
			S = DataSpaces.CreateSubStorage("TransformInfo").CreateSubStorage("StrongEncryptionTransform").CreateStream("\x0006Primary").Stream;
			TElOfficeTransformInfoHeader Header = new TElOfficeTransformInfoHeader();
			try
			{
				TSBOfficeVersion V = new TSBOfficeVersion();
				V.Major = 1;
				V.Minor = 0;
				Header.FTransformID = "{FF9A3F03-56EF-4613-BDD5-5A41C1D07246}";
				Header.FTransformName = "Microsoft.Container.EncryptionTransform";
				Header.FTransformType = 1;
				Header.FReaderVersion = Header.FUpdaterVersion = Header.FWriterVersion = V;
				Header.SaveToStream(S);
				Handler.WriteEncryptionTransformInfo(S);
			}
			finally
			{
				Header.Free();
				S.Close();
			}
			S = CompoundFile.RootEntry.CreateStream("EncryptedPackage").Stream;
			try
			{
				FStream.Position = 0;
				Handler.EncryptStream(FStream, S);
			}
			finally
			{
				S.Close();
			}
			S = CompoundFile.RootEntry.CreateStream("EncryptionInfo").Stream;
			try
			{
				new TElOfficeEncryptionInfo { EncryptionVersionInfo = Handler.GetEncryptionVersionInfo() }.SaveToStream(S);
				Handler.SaveToStream(S);
			}
			finally
			{
				S.Close();
			}
		}

		/// <summary>Writes the decrypted package; the handler's password must have been set and checked.</summary>
		public void DecryptTo(Stream NewStream)
		{
			CheckOpened();
			if (!FEncrypted)
				throw new EElOfficeDocumentError(733196, "Document is not encrypted");
			if (!(FEncryptionHandler is TElOfficeOpenXMLCustomEncryptionHandler))
				throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
			TElCompoundFileStreamEntry Package = FCompoundFile.RootEntry.GetStream("EncryptedPackage");
			if (Package == null)
				throw new EElOfficeDocumentError(733212, "EncryptedPackage stream entry not found");
			((TElOfficeOpenXMLCustomEncryptionHandler)FEncryptionHandler).DecryptStream(Package.Stream, NewStream);
		}

		public bool IsEncrypted
		{
			get { return FOpened && FEncrypted; }
		}

		/// <summary>Only Open XML packages can be encrypted here (no binary encryption handler is built; XPS and OpenDocument encryption are not built).</summary>
		public bool Encryptable
		{
			get { return FOpened && FDocumentFormat == TSBOfficeDocumentFormat.OpenXML && FCompoundFile == null; }
		}

		public TSBOfficeDocumentFormat DocumentFormat
		{
			get { return FDocumentFormat; }
		}

		/// <summary>The handler read from an encrypted document, or the one assigned for EncryptTo (not owned).</summary>
		public TElOfficeCustomEncryptionHandler EncryptionHandler
		{
			get { return FEncryptionHandler; }
			set
			{
				if (FOwnEncryptionHandler && FEncryptionHandler != null)
					throw new EElOfficeDocumentError(733203, "Cannot change encryption handler");
				FEncryptionHandler = value;
			}
		}
	}

	/// <summary>A document operation's error (the unit's class is absent; written from its callers).</summary>
	public class EElOfficeDocumentError : EElOfficeError
	{
		public EElOfficeDocumentError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElOfficeDocumentError(int AErrorCode, string AMessageFormat, object Param1) : base(AErrorCode, string.Format(AMessageFormat, Param1)) { }
	}
}
