using System;
using System.IO;
using SBCompoundFile;
using SBHashFunction;
using SBOfficeCommon;

namespace SBOfficeSecurity
{
	/// <summary>The order the CryptoAPI signature hashes a storage's streams and sub-storages in (absent from the first
	/// commit, written from the handler): by name without its leading control characters (the "\u0005" of the property
	/// set streams), then ordinal.</summary>
	public class TEntriesSortByPrintableName : System.Collections.IComparer
	{
		static string PrintableName(object Entry)
		{
			return ((TElCompoundFileCustomEntry)Entry).Name.TrimStart('\u0001', '\u0002', '\u0003', '\u0004', '\u0005', '\u0006');
		}

		public int Compare(object X, object Y)
		{
			return string.CompareOrdinal(PrintableName(X), PrintableName(Y));
		}
	}

	public partial class __Global
	{
		/// <summary>Root entries a CryptoAPI signature does not cover: its own stream, the XML signatures and the summary
		/// information property sets (as the binary XML signature).</summary>
		public static readonly string[] EXCLUDE_CRYPTOAPI_SIG_STORAGE_ENTRIES = { "_xmlsignatures" };
		public static readonly string[] EXCLUDE_CRYPTOAPI_SIG_STREAM_ENTRIES = { "_signatures", "\u0005SummaryInformation", "\u0005DocumentSummaryInformation" };

		/// <summary>The workbook digest is not written: signing or checking .xls with the CryptoAPI handler raises.</summary>
		public static void UpdateDigestForWorkbookStream(Stream Stream, TElHashFunction HashFunc)
		{
			throw new EElOfficeSecurityError(733202, "Unsupported signature handler: workbook stream digest");
		}
	}
}
