using System;
using System.IO;
using SBCustomCertStorage;
using SBUtils;

namespace SBFileDataStorage
{
  /// <summary>
  /// EElFileDataStorageError class represents an error specific to File DataStorage provider
  /// Inherits <see cref="SBDataStorage.EElDataStorageError"/>
  /// </summary>
  public class EElFileDataStorageError : SBDataStorage.EElDataStorageError
  {
    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AMessage">Error message</param>
    public EElFileDataStorageError(String AMessage) :
      base(AMessage) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessage">Error message</param>
    public EElFileDataStorageError(int AErrorCode, String AMessage) :
      base(AErrorCode, AMessage) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessage">Error message</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessage) :
      base(AErrorCode, ASupplErrorCode, AMessage) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessage">Error message</param>
    /// <param name="InnerException">Inner error exception</param>
    public EElFileDataStorageError(int AErrorCode, String AMessage, Exception InnerException) :
      base(AErrorCode, AMessage, InnerException) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessage">Error message</param>
    /// <param name="AInsertErrorCodeToMessage">Specifies if AErrorCode should be placed inside error message</param>
    public EElFileDataStorageError(int AErrorCode, String AMessage, Boolean AInsertErrorCodeToMessage) :
      base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, String Param1) :
      base(AErrorCode, AMessageFormat, Param1) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, int Param1) :
      base(AErrorCode, AMessageFormat, Param1) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, String Param1, int Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, int Param1, String Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, int Param1, int Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, String Param1, String Param2) :
      base(AErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    /// <param name="Param3">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    /// <param name="Param3">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    /// <param name="Param3">Error message parameter</param>
    /// <param name="Param4">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) :
      base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

    /// <summary>
    /// EElFileDataStorageError class constructor
    /// </summary>
    /// <param name="AErrorCode">Error code</param>
    /// <param name="ASupplErrorCode">Supplementary error code</param>
    /// <param name="AMessageFormat">Format string for the error message</param>
    /// <param name="Param1">Error message parameter</param>
    /// <param name="Param2">Error message parameter</param>
    public EElFileDataStorageError(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) :
      base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
  }
}
