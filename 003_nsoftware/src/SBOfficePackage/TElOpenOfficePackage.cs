using System.Collections.Generic;
using System.IO;

namespace SBOfficePackage
{
	/// <summary>
	/// The zip package of an OpenDocument document (absent from the first commit), written from its caller
	/// TElOpenOfficeDocument over the zip package: entries are read and written by their path; it has no OPC
	/// relationships, content types or core properties (opening checks the licence only), and the mimetype entry is
	/// written first.
	/// </summary>
	public class TElOpenOfficePackage : TElOfficeZipPackage
	{
		protected internal override void ExtractPackageInfo()
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(21))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
		}

		protected internal override void FlushParts()
		{
		}

		public IList<string> EntryNames { get { return FNames.AsReadOnly(); } }

		/// <summary>The bytes of an entry, or null when the package has none.</summary>
		public byte[] ReadEntry(string Path)
		{
			MemoryStream Data;
			return FEntries.TryGetValue(Path, out Data) ? Data.ToArray() : null;
		}

		public void WriteEntry(string Path, byte[] Data)
		{
			CreateStream(Path, Data.Length).Write(Data, 0, Data.Length);
		}
	}
}
