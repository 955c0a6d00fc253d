using System;
using System.IO;
using SBOfficeCommon;
using SBXMLSec;

namespace SBOfficeSecurity
{
	/// <summary>
	/// A compound-file stream in the binary XML signature's Manifest (absent from the first commit, written from its
	/// callers: the binary XML handler and the engines' AssignSignedPart): its path ("/WordDocument",
	/// "/Macros/VBA/dir"), content type, digest method and value; a Reference URI is the path plus "?ContentType=".
	/// </summary>
	public class TElOfficeBinarySignedEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElOfficeBinaryXMLSignatureHandler FHandler;
		protected internal string FPath = "";
		protected internal string FContentType = "";
		protected internal short FDigestMethod;
		protected internal byte[] FDigestValue;
		protected internal TSBOfficeBinaryEntryValidationStatus FValidationStatus;

		public TElOfficeBinarySignedEntry(TElOfficeBinaryXMLSignatureHandler Handler)
		{
			FHandler = Handler;
		}

		public string Path { get { return FPath; } }

		public string ContentType { get { return FContentType; } }

		public short DigestMethod { get { return FDigestMethod; } }

		public byte[] DigestValue { get { return FDigestValue; } set { FDigestValue = SBBufferUtils.__Global.CloneArray(value); } }

		public TSBOfficeBinaryEntryValidationStatus ValidationStatus { get { return FValidationStatus; } }

		protected internal TElXMLReference CreateReference()
		{
			TElXMLReference Ref = new TElXMLReference();
			Ref.URI = FPath + "?ContentType=" + FContentType;
			Ref.DigestMethod = FDigestMethod;
			Ref.DigestValue = SBBufferUtils.__Global.CloneArray(FDigestValue);
			return Ref;
		}

		protected internal void LoadFromReference(TElXMLReference Ref)
		{
			int i = Ref.URI.IndexOf("?ContentType=", StringComparison.Ordinal);
			FPath = i < 0 ? Ref.URI : Ref.URI.Substring(0, i);
			FContentType = i < 0 ? "" : Ref.URI.Substring(i + 13);
			FDigestMethod = Ref.DigestMethod;
			FDigestValue = SBBufferUtils.__Global.CloneArray(Ref.DigestValue);
		}
	}

	public partial class __Global
	{
		/// <summary>Root entries a binary XML signature does not cover: its own storage, the CryptoAPI signature stream and
		/// the summary information property sets.</summary>
		public static readonly string[] EXCLUDE_XML_DSIG_STORAGE_ENTRIES = { "_xmlsignatures" };
		public static readonly string[] EXCLUDE_XML_DSIG_STREAM_ENTRIES = { "_signatures", "\u0005SummaryInformation", "\u0005DocumentSummaryInformation" };

		/// <summary>The workbook and PowerPoint Current User digests are not written: signing or checking .xls/.ppt raises.</summary>
		public static byte[] CalculateDigestForWorkbookStream(Stream Stream, short DigestMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			throw new EElOfficeSecurityError(733202, "Unsupported signature handler: workbook stream digest");
		}

		public static byte[] CalculateDigestForPowerPointCurrentUserStream(Stream Stream, short DigestMethod, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
		{
			throw new EElOfficeSecurityError(733202, "Unsupported signature handler: Current User stream digest");
		}
	}
}
