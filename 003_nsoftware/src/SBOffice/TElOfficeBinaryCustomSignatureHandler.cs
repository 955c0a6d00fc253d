using System;
using System.Collections.Generic;
using System.IO;
using SBCompoundFile;
using SBCustomCertStorage;
using SBOfficeBinaryCore;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The base of the binary (compound file) signature handlers (absent from the first commit, written from its callers:
	/// TElOfficeBinaryDocument and the binary XML handler): the storage a handler is bound to, the signature stream it
	/// was loaded from or wrote, its calculated state and the document's intermediate certificates.
	/// </summary>
	public abstract class TElOfficeBinaryCustomSignatureHandler : TElOfficeCustomSignatureHandler
	{
		protected internal TElCompoundFileStorage FStorage;
		protected internal TElCompoundFileStreamEntry FSignatureStreamEntry;
		protected internal TElMemoryCertStorage FIntermediateCertificatesStorage;
		protected internal bool FCalculated;

		public TElOfficeBinaryCustomSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public bool IsCalculated { get { return FCalculated; } }

		public TElCompoundFileStreamEntry SignatureStreamEntry { get { return FSignatureStreamEntry; } }

		public override void Reset()
		{
			FSignatureStreamEntry = null;
			FCalculated = false;
		}

		/// <summary>A handler read from a signature stream is bound to that stream's storage and is calculated.</summary>
		protected internal virtual void LoadFromStream(Stream Stream, TElCompoundFileStreamEntry StreamEntry)
		{
			Reset();
			FSignatureStreamEntry = StreamEntry;
			FStorage = StreamEntry.FStorage;
			FCalculated = true;
		}

		protected internal virtual void LoadFromCertificateInfo(TElOfficeCertificateInfo CertInfo, TElCompoundFileStreamEntry StreamEntry)
		{
			LoadFromStream(null, StreamEntry);
		}

		protected internal virtual TElOfficeCertificateInfo CreateCertificateInfo()
		{
			throw new EElOfficeError(733202, "Unsupported signature handler: " + GetName());
		}

		protected internal virtual bool IsSignatureTypeSupported(string SigType, TSBOfficeDocumentFormat DocumentFormat)
		{
			return false;
		}

		public virtual void CompleteAsyncSign(SBDC.TElDCAsyncState State)
		{
			throw new EElOfficeError(733202, "Unsupported signature handler: " + GetName());
		}

		public new abstract class MetaClass : TElOfficeCustomSignatureHandler.MetaClass
		{
		}
	}

	/// <summary>A signature stream of a type no registered handler takes (absent from the first commit): listed, not
	/// validated.</summary>
	public class TElOfficeBinaryUnsupportedSignatureHandler : TElOfficeBinaryCustomSignatureHandler
	{
		public TElOfficeBinaryUnsupportedSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "BinaryUnsupported"; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { return new TElOfficeBinaryUnsupportedSignatureHandler(null); }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeError(733202, "Unsupported signature handler: " + GetName()); }
	}

	/// <summary>A signature stream its handler failed to load (absent from the first commit): the load error is kept.</summary>
	public class TElOfficeBinaryInvalidSignatureHandler : TElOfficeBinaryUnsupportedSignatureHandler
	{
		protected internal string FErrorMessage = "";

		public TElOfficeBinaryInvalidSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public string ErrorMessage { get { return FErrorMessage; } }

		public override string GetName() { return "BinaryInvalid"; }
	}

	/// <summary>The base of the binary (RC4 / RC4 CryptoAPI) encryption handlers (absent from the first commit, written
	/// from TElOfficeBinaryDocument and the first-commit RC4 handlers that override it; those are not built).</summary>
	public abstract class TElOfficeBinaryCustomEncryptionHandler : TElOfficeCustomEncryptionHandler
	{
		public TElOfficeBinaryCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		protected internal abstract void LoadFromStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract void SaveToStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract TSBOfficeVersion GetEncryptionVersionInfo();
		protected internal abstract bool CanEncrypt(TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract bool IsStreamEncrypted(string Path, TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract bool IsStreamEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract bool IsStorageEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType);
		protected internal abstract void ResetBlock(TSBOfficeBinaryDocumentType DocumentType, uint BlockNumber = 0, bool AutoIncrementBlock = true);
		protected internal abstract void DecryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false);
		protected internal abstract void EncryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false);

		public new abstract class MetaClass : TElOfficeCustomEncryptionHandler.MetaClass
		{
		}
	}

	/// <summary>Declaration of the CryptoAPI signature's certificate info (absent from the first commit; the CryptoAPI
	/// handler that makes and reads it is not built).</summary>
	public class TElOfficeCertificateInfo
	{
	}

	/// <summary>Declaration of the CryptoAPI _signatures stream record (absent from the first commit; named by
	/// TElOfficeBinaryDocument): reading or writing it raises "unsupported", so the document lists a _signatures stream as
	/// one invalid signature.</summary>
	public class TElOfficeCryptoAPIDigitalSignature : TElOfficeBinaryObject
	{
		public class TCertificate { public byte[] CertificateData; }

		public class TCertificates : List<TCertificate>
		{
			public void AddCertificate(byte[] Data) { Add(new TCertificate { CertificateData = Data }); }
		}

		public TCertificates IntermediateCertificatesStore { get; } = new TCertificates();

		readonly List<TElOfficeCertificateInfo> FCertificateInfos = new List<TElOfficeCertificateInfo>();

		public int CertificateInfoCount { get { return FCertificateInfos.Count; } }

		public TElOfficeCertificateInfo this[int Index] { get { return FCertificateInfos[Index]; } }

		public void AddCertificateInfo(TElOfficeCertificateInfo Info) { FCertificateInfos.Add(Info); }

		public override void LoadFromStream(Stream Stream) { throw new EElOfficeError(733202, "Unsupported signature handler: CryptoAPI"); }

		public override void SaveToStream(Stream Stream) { throw new EElOfficeError(733202, "Unsupported signature handler: CryptoAPI"); }
	}

	/// <summary>The unit's functions named by TElOfficeBinaryDocument (absent from the first commit).</summary>
	public partial class __Global
	{
		/// <summary>A new handler of the first registered binary class taking the signature type; null when none does.</summary>
		public static TElOfficeBinaryCustomSignatureHandler GetBinarySignatureHandler(string SigType)
		{
			lock (FSignatureHandlerClasses)
			{
				foreach (TElOfficeCustomSecurityHandler.MetaClass C in FSignatureHandlerClasses)
				{
					TElOfficeBinaryCustomSignatureHandler H = C.@new(null) as TElOfficeBinaryCustomSignatureHandler;
					if (H != null && H.IsSignatureTypeSupported(SigType, TSBOfficeDocumentFormat.Binary))
						return H;
				}
			}
			return null;
		}

		static T GetEncryptionHandler<T>(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat) where T : TElOfficeCustomEncryptionHandler
		{
			object[] Classes;
			lock (TElOfficeDocument.FEncryptionHandlerClasses)
				Classes = TElOfficeDocument.FEncryptionHandlerClasses.ToArray();
			foreach (TElOfficeCustomEncryptionHandler.MetaClass C in Classes)
			{
				T H = C.@new(null) as T;
				if (H != null && H.IsEncryptionVersionSupported(Version, DocumentFormat))
					return H;
			}
			return null;
		}

		/// <summary>A new handler of the first registered binary encryption class taking the version (none is built).</summary>
		public static TElOfficeBinaryCustomEncryptionHandler GetBinaryEncryptionHandler(TSBOfficeVersion Version)
		{
			return GetEncryptionHandler<TElOfficeBinaryCustomEncryptionHandler>(Version, TSBOfficeDocumentFormat.Binary);
		}

		public static TElOfficeOpenXMLCustomEncryptionHandler GetOpenXMLEncryptionHandler(TSBOfficeVersion Version)
		{
			return GetEncryptionHandler<TElOfficeOpenXMLCustomEncryptionHandler>(Version, TSBOfficeDocumentFormat.OpenXML);
		}

		/// <summary>A workbook is shared when it keeps the shared-workbook user list ([MS-XLS] "User Names" stream).</summary>
		public static bool IsSharedWorkbook(TElCompoundFileStorage Storage)
		{
			return Storage.RootEntry.StreamExists("Workbook") && Storage.RootEntry.StreamExists("User Names");
		}

		/// <summary>Packing entries into the binary encryption stream needs a binary encryption handler: none is built.</summary>
		public static void AddStorageEntryToEncryptionStream(TElCompoundFileStorageEntry Entry, Stream EncStream, SBLists.ArrayList Descriptors, TSBOfficeBinaryDocumentType DocumentType, TElOfficeCustomEncryptionHandler Handler)
		{
			throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
		}

		public static void AddStreamEntryToEncryptionStream(TElCompoundFileStreamEntry Entry, Stream EncStream, SBLists.ArrayList Descriptors, TSBOfficeBinaryDocumentType DocumentType, TElOfficeCustomEncryptionHandler Handler)
		{
			throw new EElOfficeDocumentError(733202, "Invalid encryption handler");
		}
	}
}
