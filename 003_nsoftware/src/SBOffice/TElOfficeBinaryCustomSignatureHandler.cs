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

	/// <summary>One signature of the CryptoAPI _signatures stream (absent from the first commit, written from the CryptoAPI
	/// handler that makes and reads it): [MS-OSHARED] 2.3.2.1 CertificateInfo. Times are FILETIME values; the signature
	/// and serial number are held in PKCS#1 / X.509 (big-endian) order and stored little-endian as CryptoAPI keeps them.</summary>
	public class TElOfficeCertificateInfo
	{
		public long ExpireTime;
		public long SignTime;
		public int AlgIDHash;
		public byte[] EncodedCertificate;
		public byte[] Signature;
		public byte[] SerialNumber;
		public byte[] IssuerBlob;
		public string SignerName = "";
		public string IssuerName = "";
	}

	/// <summary>The CryptoAPI _signatures stream record (absent from the first commit; named by TElOfficeBinaryDocument):
	/// [MS-OSHARED] 2.3.2.2, the certificate infos ended by a zero size, then the intermediate certificates as a serialized
	/// CryptoAPI store ("CERT" file type, one certificate element (0x20) each, a zero end marker).</summary>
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

		byte[] ReadBytes(Stream Stream, int Count)
		{
			byte[] Buf = new byte[Count];
			int Done = 0, Read = 0;
			while (Done < Count && (Read = Stream.Read(Buf, Done, Count - Done)) > 0)
				Done += Read;
			if (Count < 0 || Done != Count)
				throw new EElOfficeReadError(733954, "Failed to read value");
			return Buf;
		}

		static byte[] Reversed(byte[] Data)
		{
			byte[] Result = (byte[])(Data ?? new byte[0]).Clone();
			Array.Reverse(Result);
			return Result;
		}

		long ReadTime(Stream Stream)
		{
			long High = ReadUInt32(Stream);
			return (High << 32) | ReadUInt32(Stream);
		}

		string ReadName(Stream Stream, int Length)
		{
			return System.Text.Encoding.Unicode.GetString(ReadBytes(Stream, Length * 2)).TrimEnd('\0');
		}

		public override void LoadFromStream(Stream Stream)
		{
			int Size;
			while ((Size = ReadInt32(Stream)) != 0)
			{
				MemoryStream S = new MemoryStream(ReadBytes(Stream, Size));
				TElOfficeCertificateInfo Info = new TElOfficeCertificateInfo();
				int SignerLength = ReadInt32(S), IssuerLength = ReadInt32(S);
				Info.ExpireTime = ReadTime(S);
				Info.SignTime = ReadTime(S);
				Info.AlgIDHash = ReadInt32(S);
				int SignatureSize = ReadInt32(S), CertificateSize = ReadInt32(S);
				ReadInt32(S); // Version
				int SerialSize = ReadInt32(S), IssuerBlobSize = ReadInt32(S);
				ReadInt32(S); // Reserved
				Info.SignerName = ReadName(S, SignerLength);
				Info.IssuerName = ReadName(S, IssuerLength);
				Info.Signature = Reversed(ReadBytes(S, SignatureSize));
				Info.EncodedCertificate = ReadBytes(S, CertificateSize);
				Info.SerialNumber = Reversed(ReadBytes(S, SerialSize));
				Info.IssuerBlob = ReadBytes(S, IssuerBlobSize);
				FCertificateInfos.Add(Info);
			}
			if (Stream.Position >= Stream.Length)
				return;
			if (ReadInt32(Stream) != 0 || ReadUInt32(Stream) != 0x54524543)
				throw new EElOfficeReadError(733954, "Invalid intermediate certificates store");
			int Id;
			while ((Id = ReadInt32(Stream)) != 0)
			{
				ReadInt32(Stream); // encoding type
				byte[] Data = ReadBytes(Stream, ReadInt32(Stream));
				if (Id == 0x20)
					IntermediateCertificatesStore.AddCertificate(Data);
			}
		}

		void WriteTime(Stream Stream, long Value)
		{
			GetBytes32(Stream, (uint)(Value >> 32));
			GetBytes32(Stream, (uint)Value);
		}

		void WriteData(Stream Stream, byte[] Data)
		{
			if (Data != null)
				Stream.Write(Data, 0, Data.Length);
		}

		public override void SaveToStream(Stream Stream)
		{
			foreach (TElOfficeCertificateInfo Info in FCertificateInfos)
			{
				byte[] Signer = System.Text.Encoding.Unicode.GetBytes(Info.SignerName + "\0"), Issuer = System.Text.Encoding.Unicode.GetBytes(Info.IssuerName + "\0");
				byte[] Signature = Reversed(Info.Signature), Serial = Reversed(Info.SerialNumber);
				byte[] Certificate = Info.EncodedCertificate ?? new byte[0], IssuerBlob = Info.IssuerBlob ?? new byte[0];
				MemoryStream S = new MemoryStream();
				WriteInt32(S, Signer.Length / 2);
				WriteInt32(S, Issuer.Length / 2);
				WriteTime(S, Info.ExpireTime);
				WriteTime(S, Info.SignTime);
				WriteInt32(S, Info.AlgIDHash);
				WriteInt32(S, Signature.Length);
				WriteInt32(S, Certificate.Length);
				WriteInt32(S, 0); // Version
				WriteInt32(S, Serial.Length);
				WriteInt32(S, IssuerBlob.Length);
				WriteInt32(S, 0); // Reserved
				foreach (byte[] Data in new[] { Signer, Issuer, Signature, Certificate, Serial, IssuerBlob, new byte[8] })
					WriteData(S, Data);
				WriteInt32(Stream, (int)S.Length);
				S.WriteTo(Stream);
			}
			WriteInt32(Stream, 0);
			WriteInt32(Stream, 0);
			GetBytes32(Stream, 0x54524543);
			foreach (TCertificate Cert in IntermediateCertificatesStore)
			{
				WriteInt32(Stream, 0x20);
				WriteInt32(Stream, 1);
				WriteInt32(Stream, Cert.CertificateData != null ? Cert.CertificateData.Length : 0);
				WriteData(Stream, Cert.CertificateData);
			}
			WriteData(Stream, new byte[12]);
		}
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
