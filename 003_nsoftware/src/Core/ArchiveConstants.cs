/*
 * Defines the archive layer's exception type, its numeric error codes, its component ids and
 * several sets of integer constants for archive kind, data source, action, encryption and user
 * choice. It also holds AlgorithmConverter, which turns symmetric algorithm names into numeric ids
 * and back. The constant sets are plain int fields rather than C# enums, so any int can be passed
 * where one is expected, and the converter methods return a fallback value for ids they do not
 * list. ParseAlgorithm feeds GetAlgorithmName and GetKeySize: the input "aes128" becomes 26126,
 * which names back as "AES128" and sizes as 128. AlgorithmConverter keeps no state, and all of its
 * methods are static.
 */
using System;

namespace Core {
	/// <summary>
	/// Each constructor forwards its arguments to the base constructor with the same parameter list
	/// and adds no logic of its own.
	/// </summary>
	public class ArchiveException : SecureBlackboxErrorBase {
		
		public ArchiveException(int p_errcode, String p_errorText) : base(p_errcode, p_errorText) { }
		public ArchiveException(String p_errorText) : base(p_errorText) { }
		public ArchiveException(Exception p_ex, String p_errorText) : base(p_ex, p_errorText) { }
		public ArchiveException(Exception p_ex) : base(p_ex) { }
		public ArchiveException(Exception p_ex, int p_errcode, String p_errorText) : base(p_ex, p_errcode, p_errorText) { }
		
	}

/// <summary>
/// The error codes form one block of sixteen consecutive values, from 40894465 to 40894480.
/// </summary>
public class ArchiveErrorCodes
  {
    public const int SB_ERROR_ARCHIVE_FILE_NOT_EXISTS                  = 40894465;
    public const int SB_ERROR_ARCHIVE_CANNOT_CHANGE_METHOD             = 40894466;
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_TYPE                 = 40894467;
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_SOURCE               = 40894468;
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_ACTION               = 40894469;
    public const int SB_ERROR_ARCHIVE_NOT_DELETE_FILE_IN_ARCHIVE       = 40894470;
    public const int SB_ERROR_ARCHIVE_FILE_ALREADY_IN_ARCHIVE          = 40894471;
    public const int SB_ERROR_ARCHIVE_FILES_NOT_SET                    = 40894472;
    public const int SB_ERROR_ARCHIVE_TYPE_NOT_MODIFYING               = 40894473;
    public const int SB_ERROR_ARCHIVE_CAN_CONTAINE_ONE_FILE            = 40894474;
    public const int SB_ERROR_ARCHIVE_FILE_NOT_FOUND                   = 40894475;
    public const int SB_ERROR_ARCHIVE_NOT_UPDATE_NEW_FILE              = 40894476;
    public const int SB_ERROR_ARCHIVE_INVALID                          = 40894477;
    public const int SB_ERROR_ARCHIVE_OUTPUTFILE_ALREADY_EXISTS        = 40894478;
    public const int SB_ERROR_ARCHIVE_UNSUPPORTED_ENCRYPTION_TYPE      = 40894479;
    public const int SB_ERROR_ARCHIVE_CANNOT_CONTAINE_FOLDER           = 40894480;
    /// <summary>
    /// FIRST and LAST repeat the lowest and highest codes above, so code &gt;=
    /// SB_ERROR_ARCHIVE_FIRST &amp;&amp; code &lt;= SB_ERROR_ARCHIVE_LAST tells whether a code
    /// belongs to this set. A new code added past 40894480 needs LAST raised with it.
    /// </summary>
    public const int SB_ERROR_ARCHIVE_FIRST                            = 40894465;
    public const int SB_ERROR_ARCHIVE_LAST                             = 40894480;
  }
  // Interfaces Control IDs
public class ArchiveComponentIds
  {
    /// <summary>
    /// The ids run consecutively from 8704 to 8709, with the base id first.
    /// </summary>
    public const int SB_SA_ID_ARCHIVE_BASE                 = 8704;
    public const int SB_SA_ID_ARCHIVE_FILE                 = 8705;
    public const int SB_SA_ID_ARCHIVE_WRITER               = 8706;
    public const int SB_SA_ID_ARCHIVE_READER               = 8707;
    public const int SB_SA_ID_ARCHIVE_SECURITY_SETTINGS    = 8708;
    public const int SB_SA_ID_ARCHIVE_SIGNATURE            = 8709;
  }
  // Archive types
  [ClassName("ArchiveTypeEnum")]
public class ArchiveTypeEnum
  {
    /// <summary>
    /// None is 0, so a zero-initialised int field reads as no archive type.
    /// </summary>
    public const int None           = 0;
    public const int Zip          = 1;
    public const int Tar           = 2;
    public const int GZip     = 3;
    public const int BZip2      = 4;
    public const int Rar     = 5;
    public const int SevenZip       = 6;
  }
  // Sources of file data
  [ClassName("FileDataSource")]
public class FileDataSource
  {
    public const int FromFile            = 0;
    public const int FromStream             = 1;
    public const int FromBuffer              = 2;
  }
  // Archive action types
  [ClassName("ArchiveActionType")]
public class ArchiveActionType
  {
    /// <summary>
    /// Delete, Rename and Extract are not cases in the Map methods of AlgorithmConverter, so they
    /// reach each method's default branch.
    /// </summary>
    public const int Add                = 0;
    public const int Delete                 = 1;
    public const int Update                = 2;
    public const int Replace                = 3;
    public const int Rename                  = 4;
    public const int Extract  = 5;
  }
  //The encryption algorithms
  [ClassName("ArchiveEncryptionType")]
public class ArchiveEncryptionType
  {
    /// <summary>
    /// Aes128 to Aes256 are 2 to 4 here and are separate from the 26126 to 26128 ids used by
    /// AlgorithmConverter; nothing in this file converts between the two sets.
    /// </summary>
    public const int None                = 0;
    public const int Standard               = 1;
    public const int Aes128               = 2;
    public const int Aes192 = 3;
    public const int Aes256                = 4;
  }
  //Archive user actions types
  [ClassName("ArchiveUserAction")]
public class ArchiveUserAction
  {
    /// <summary>
    /// Ask is 0, the default value of an int field.
    /// </summary>
    public const int Ask = 0;
    public const int Overwrite = 1;
    public const int Skip = 2;
    public const int Cancel = 3;
  }
public class AlgorithmConverter
  {
    /// <summary>
    /// Each branch accepts either the id's own decimal text from ValueUtilities.IntToString, such
    /// as "26126", or one or more names, such as "AES128"; both of those inputs return 26126.
    /// Branches are tried in order and the first match wins. Input that matches no branch returns
    /// 0xffff (65535), which GetAlgorithmName reports as "Unknown" and GetKeySize as 0.
    /// </summary>
    public static uint ParseAlgorithm(string symmetricAlgorithm)
    {
      if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26113), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "DES", true))
        return 26113;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26115), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "3DES168", true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "3DES", true))
        return 26115;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26121), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "3DES112", true))
        return 26121;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26126), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "AES128", true))
        return 26126;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26127), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "AES192", true))
        return 26127;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26128), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "AES256", true))
        return 26128;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26370), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "RC2", true))
        return 26370;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26400), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "BLOWFISH", true))
        return 26400;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26401), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "TWOFISH", true))
        return 26401;
      else if(SBStrUtils.__Global.StringEquals(symmetricAlgorithm, ValueUtilities.IntToString(26625), true) || SBStrUtils.__Global.StringEquals(symmetricAlgorithm, "RC4", true))
        return 26625;

      return 0xffff;
    }

    /// <summary>
    /// Ids that are not listed, including 0xffff, fall through to "Unknown".
    /// </summary>
    public static string GetAlgorithmName(uint symmetricAlgorithm)
    {
      switch (symmetricAlgorithm)
      {
        case 26113  : return "DES";

        // 26114 and 26370 both name as "RC2", so the name alone cannot tell them apart, and
        // parsing "RC2" again yields 26370.
        case 26114  : return "RC2";

        case 26115  : return "3DES";

        case 26121  : return "3DES112";

        case 26126  : return "AES128";

        case 26127  : return "AES192";

        case 26128  : return "AES256";

        case 26370  : return "RC2";

        case 26400  : return "BLOWFISH";

        case 26401  : return "TWOFISH";

        case 26625  : return "RC4";
      }

      return "Unknown";
    }

    /// <summary>
    /// Returns a fixed number for each id, for example 256 for 26128 (AES256) and 192 for 26115
    /// (3DES); the result does not depend on any key actually supplied.
    /// </summary>
    public static uint GetKeySize(uint symmetricAlgorithm)
    {
      switch (symmetricAlgorithm)
      {
        // DES
        case 26113:
          return 64;

        // RC2
        case 26114:
          return 64;

        // RC2
        case 26370: 
          return 64;

        // 3DES-168
        case 26115: 
          return 192;

        // 3DES-112
        case 26121: 
          return 128;

        // AES-128
        case 26126: 
          return 128;

        // AES-192
        case 26127: 
          return 192;

        // AES-256
        case 26128: 
          return 256;

        // Blowfish
        case 26400: 
          return 128;

        // Twofish
        case 26401: 
          return 128;

        // RC4
        case 26625: 
          return 64;
      }
      // Any unlisted id, including the 0xffff from a failed ParseAlgorithm, yields 0, so callers
      // can check for 0 before sizing a key.
      return 0;
    }

    /// <summary>
    /// Inverts the flag: true gives 0 and false gives 1.
    /// </summary>
    public static int BoolToFlag(bool canDelete)
    {
      return (canDelete ? 0 : 1);
    }
    
    /// <summary>
    /// Translates an ArchiveActionType value to a mode number: Add gives 4097, Update 4099 and
    /// Replace 4100. Every other value, including Delete, Rename, Extract and ints outside the set,
    /// gives 4098. MapCreateMode, MapAppendMode and MapExtractMode repeat this table separately, so
    /// a change here must be made in each of them to keep them equal.
    /// </summary>
    public static int MapOpenMode(int actionType)
    {      
      switch(actionType)
      {
        case Core.ArchiveActionType.Add:
          return 4097;
        
        case Core.ArchiveActionType.Update:
          return 4099;
        
        case Core.ArchiveActionType.Replace:
          return 4100;
          
        default:
          return 4098;
      }
    }

    /// <summary>
    /// Same mapping as MapOpenMode, value for value; for example Update (2) gives 4099.
    /// </summary>
    public static int MapCreateMode(int actionType)
    {      
      switch(actionType)
      {
        case Core.ArchiveActionType.Add:
          return 4097;
        
        case Core.ArchiveActionType.Update:
          return 4099;
        
        case Core.ArchiveActionType.Replace:
          return 4100;
          
        default:
          return 4098;
      }
    }

    /// <summary>
    /// Same table again; Extract (5) reaches the default branch and gives 4098.
    /// </summary>
    public static int MapAppendMode(int actionType)
    {
      switch(actionType)
      {
        case Core.ArchiveActionType.Add:
          return 4097;
        
        case Core.ArchiveActionType.Update:
          return 4099;
        
        case Core.ArchiveActionType.Replace:
          return 4100;
          
        default:
          return 4098;
      }
    }

    /// <summary>
    /// Same table; Extract is not a case here, so extraction gets the shared default 4098 rather
    /// than a value of its own.
    /// </summary>
    public static int MapExtractMode(int actionType)
    {
      switch(actionType)
      {
        case Core.ArchiveActionType.Add:
          return 4097;
        
        case Core.ArchiveActionType.Update:
          return 4099;
        
        case Core.ArchiveActionType.Replace:
          return 4100;
          
        default:
          return 4098;
      }
    }
  }
}
