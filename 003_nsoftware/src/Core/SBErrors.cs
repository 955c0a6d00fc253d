/*
 * Keeps one process-wide table that maps integer error codes to description strings. The table is
 * created on first use under a global lock. ArchiveErrorMessages adds its messages through
 * RegisterErrors, and GetErrorDescription reads descriptions back. Both methods call
 * InitializeErrors first, so callers need no setup step.
 */
using System;

using System.Security;
using System.Security.Cryptography;

using SBUtils;

namespace Core
{
	internal class ArchiveErrorMessages
	{
		public readonly static string[] ArchiveErrorDescriptions = 
		{ 
			"The archive file does not exist", 
			"", 
			"Unsupported archive type", 
			"Unsupported source", 
			"Unsupported action", 
			"Cannot delete file in archive", 
			"The archive already contains file with this name", 
			"Not set files for archive", 
			"This type of archive is not modifying", 
			"This type of archive can contain only one file",
			"The specified file was not found in archive",
			"Cannot update new file in archive",
			"Invalid archive",
			"The output file with this name already exists",
			"Unsupported encryption type",
			"This type of archive cannot contain folders"
		};

		public static void RegisterArchiveErrors()
		{
			// Both bounds are inclusive: 0x02700010 - 0x02700001 = 15, so sixteen codes are added,
			// one for each array entry in order.
			SBErrors.__Global.RegisterErrors(ArchiveErrorDescriptions, 0x02700001, 0x02700010);
		}
	}
}

namespace SBErrors
{
	public class __Global
	{

		internal static TElErrorList G_Errors = null;

		internal static void InitializeErrors()
		{
			if ( G_Errors != null )
				return;

			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if ( G_Errors == null )
				{
					G_Errors = new TElErrorList();
					SBUtils.__Global.RegisterGlobalObject(G_Errors);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

        public static String GetErrorDescription(int ErrorCode)
        {
            InitializeErrors();

            String Result = G_Errors.GetDescription(ErrorCode);
            return Result;
        }

		public static void RegisterErrors(String[] Descriptions, int FirstError, int LastError)
		{
			InitializeErrors();

			// Descriptions needs at least Count + 1 entries because the loop includes LastError;
			// with fewer, indexing throws.
			int Count = LastError - FirstError, i;

			for ( i = 0; i <= Count; i++ )
				G_Errors.Add(FirstError + i, Descriptions[i]);
		}
	}
}
