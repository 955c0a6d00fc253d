/*
 * Holds the settings of one list request, plus the progress marker and executed flag for that
 * request. The constructor copies the caller's prefix and header lists into lists this object
 * owns, Dispose frees them, and Completed reads the marker and flag to tell whether the listing is
 * finished.
 */
namespace SBWinAzureDataStorage
{
	public class TElWinAzureDataStorageListState : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FContainerName;
		protected internal string FSharedAccessSignature;
		protected internal string FPrefix;
		protected internal string FDelimiter;
		protected internal SBStringList.TElStringList FPrefixes;
		protected internal bool FIncludeSnapshots;
		protected internal bool FIncludeMetadata;
		protected internal bool FIncludeUncommittedBlobs;
		protected internal SBStringList.TElStringList FHeaders;
		protected internal string FLastMarker;
		/// <summary>
		/// Starts false in the constructor; Completed cannot return true until this is set.
		/// </summary>
		protected internal bool FExecuted;

		protected override void Dispose(bool Disposing)
		{
			if (!FDisposed)
			{
				try
				{

					// The lists are freed only when Disposing is true; finally still runs
					// base.Dispose if freeing throws.
					if (Disposing)
					{
						// FreeAndNil takes an object by ref, so each field goes through a
						// temporary and gets the result written back.
						object tempVar = FPrefixes;
						SBUtils.__Global.FreeAndNil(ref tempVar);
						FPrefixes = (SBStringList.TElStringList)tempVar;
						object tempVar2 = FHeaders;
						SBUtils.__Global.FreeAndNil(ref tempVar2);
						FHeaders = (SBStringList.TElStringList)tempVar2;
					}
				}
				finally
				{
					base.Dispose(Disposing);
				}
			}
		}

		public TElWinAzureDataStorageListState(string ContainerName, string SharedAccessSignature, string Prefix, string Delimiter, SBStringList.TElStringList Prefixes, bool IncludeSnapshots, bool IncludeMetadata, bool IncludeUncommittedBlobs, SBStringList.TElStringList Headers)
		{
			FContainerName = ContainerName;
			FSharedAccessSignature = SharedAccessSignature;
			FPrefix = Prefix;
			FDelimiter = Delimiter;
			// Assign copies the entries, so the caller keeps its own list; a null argument leaves
			// an empty list.
			FPrefixes = new SBStringList.TElStringList();
			if (Prefixes != null)
				FPrefixes.Assign(Prefixes);
			FIncludeSnapshots = IncludeSnapshots;
			FIncludeMetadata = IncludeMetadata;
			FIncludeUncommittedBlobs = IncludeUncommittedBlobs;
			FHeaders = new SBStringList.TElStringList();
			if (Headers != null)
				FHeaders.Assign(Headers);
			FExecuted = false;
		}

		public bool Completed()
		{
			// Needs both conditions: a fresh state with no marker gives false, an executed state
			// with a null or empty marker gives true, and a non-empty marker gives false.
			return FExecuted && string.IsNullOrEmpty(FLastMarker);
		}
	} /* TElWinAzureDataStorageListState */
} // SBWinAzureDataStorage
