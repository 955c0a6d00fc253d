/*
 * Holds the fields of one FTP listing entry (name, path, size, type, three dates, entry format and
 * the raw listing text) as a disposable object. The constructor sets the dates to the library's
 * empty date and the name and raw text to empty strings. Assign copies every field from another
 * instance, and Destroy releases the name and raw text before the base teardown.
 */
using SBBaseClasses;
using System;
using SBUtils;

namespace SBSimpleFTPS {
	public class TElFTPFileInfo: TSBDisposableBase {
		protected internal string FName;
		protected internal string FPath;
		protected internal long FSize;
		protected internal short FFileType;
		protected internal DateTime FCreationDate;
		protected internal DateTime FModificationDate;
		protected internal DateTime FAccessDate;
		protected internal short FEntryFormat;
		protected internal string FRawData;

		/// <summary>
		/// FPath is not set here, so Path stays null until it is assigned, unlike Name and RawData,
		/// which start empty.
		/// </summary>
		public TElFTPFileInfo() {
			FCreationDate = SBDateUtils.__Global.EmptyDateTime();
			FModificationDate = SBDateUtils.__Global.EmptyDateTime();
			FAccessDate = SBDateUtils.__Global.EmptyDateTime();
			FFileType = 0;
			FName = "";
			FSize = 0;
			FEntryFormat = 0;
			FRawData = "";
		}

		public override void Destroy() {
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FRawData);
			base.Destroy();
		}

		/// <summary>
		/// Copies all nine fields, overwriting this object's values; a null Source throws
		/// NullReferenceException on the first access.
		/// </summary>
		public void Assign(TElFTPFileInfo Source) {
			FName = Source.Name;
			FPath = Source.Path;
			FSize = Source.Size;
			FFileType = (short)Source.FileType;
			FCreationDate = Source.CreationDate;
			FModificationDate = Source.ModificationDate;
			FAccessDate = Source.AccessDate;
			FEntryFormat = (short)Source.FEntryFormat;
			FRawData = Source.FRawData;
		}

		public DateTime CreationDate { get { return FCreationDate; } set { FCreationDate = value; } }
		public DateTime ModificationDate { get { return FModificationDate; } set { FModificationDate = value; } }
		public DateTime AccessDate { get { return FAccessDate; } set { FAccessDate = value; } }
		public short FileType { get { return FFileType; } set { FFileType = value; } }
		public string Name { get { return FName; } set { FName = value; } }
		public string Path { get { return FPath; } set { FPath = value; } }

		public long Size { get { return FSize; } set { FSize = value; } }
		public short EntryFormat { get { return FEntryFormat; } set { FEntryFormat = value; } }
		public string RawData { get { return FRawData; } set { FRawData = value; } }
	}
}
