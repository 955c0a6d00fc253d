/*
 * Defines the numeric error codes and message texts for the state-storage facility, and registers
 * them with the shared error registry. Initialize uses the Initialized flag so that only its first
 * call reaches InternalInitialize, which calls RegisterErrors with the description table and the
 * code range.
 */
namespace SBDCStateStorage {
  public static class __Global {
    public const int ERROR_FACILITY_DC_STORAGE = 0x20040;

    public const int SB_DC_ERROR_STORAGE_FEATURE_NOT_IMPLEMENTED = 0x20041;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_PICK_RANDOM_NAME = 0x20042;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_CREATE_TEMP_STREAM = 0x20043;
    public const int SB_DC_ERROR_STORAGE_BAD_TEMP_STREAM = 0x20044;
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_RENAME_FILE = 0x20045;
    public const int SB_DC_ERROR_STORAGE_FILE_ALREADY_EXISTS = 0x20046;
    public const int SB_DC_ERROR_STORAGE_FAILED_TO_DELETE_FILE = 0x20047;
    public const int SB_DC_ERROR_STORAGE_FILE_NOT_FOUND = 0x20048;
    public const int SB_DC_ERROR_STORAGE_COULD_NOT_OPEN_STATE_FILE = 0x20049;

    /// <summary>
    /// These bounds span nine codes, 0x20041 through 0x20049. ErrorDescriptions lists nine texts in
    /// the same order, so adding a code means extending both the table and LAST.
    /// </summary>
    public const int SB_DC_ERROR_STORAGE_FIRST = 0x20041;
    public const int SB_DC_ERROR_STORAGE_LAST = 0x20049;
  

    public const string SFeatureNotImplemented = "Feature is not implemented";
    public const string SCouldNotPickRandomName = "Could not pick a random name for temporary file";
    public const string SBadTempStream = "Bad temporary stream object";
    public const string SFileAlreadyExists = "File already exists";
    public const string SFileNotFound = "File not found";
    /// <summary>
    /// The messages below carry a {0} placeholder for one extra detail.
    /// </summary>
    public const string SCouldNotCreateTempStream = "Could not create a temporary stream: {0}";
    public const string SFailedToRenameFile = "Failed to rename file: {0}";
    public const string SFailedToDeleteFile = "Failed to delete file: {0}";
    public const string SCouldNotOpenStateFile = "Could not open state file: {0}";
  

    /// <summary>
    /// Entries for the placeholder messages are written without the {0}, so they read as plain
    /// text.
    /// </summary>
    internal static readonly string[] ErrorDescriptions = new string[] { 
      SFeatureNotImplemented, 
      SCouldNotPickRandomName, 
      "Could not create a temporary stream", 
      SBadTempStream, 
      "Failed to rename file", 
      SFileAlreadyExists, 
      "Failed to delete file", 
      SFileNotFound, 
      "Could not open state file"
      };


    internal static bool Initialized = false;

    public static void Initialize() {
      if (!Initialized) {
        // The flag is set before registration, so a nested Initialize call during it returns at
        // once.
        Initialized = true;
        InternalInitialize();
      }
    }

    /// <summary>
    /// Has no guard of its own, so each direct call registers the table again.
    /// </summary>
    public static void RegisterErrors() {
      SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_DC_ERROR_STORAGE_FIRST, SB_DC_ERROR_STORAGE_LAST);
    }

    internal static void InternalInitialize() {
      RegisterErrors();
    }
  }
}
