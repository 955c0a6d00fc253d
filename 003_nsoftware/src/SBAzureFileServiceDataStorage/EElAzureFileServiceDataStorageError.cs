/*
 * Defines the exception type raised for Azure File Service data storage failures. Every
 * constructor forwards its arguments, in the same order, to the matching constructor of
 * SBDataStorage.EElDataStorageError. Message building and the handling of error codes therefore
 * happen in the base class. Callers pick an overload by the mix of code, supplementary code,
 * format string and string or int parameters they have.
 */
namespace SBAzureFileServiceDataStorage {

/// <summary>
/// Handlers that catch SBDataStorage.EElDataStorageError also catch this type, while catching this
/// type limits handling to Azure File Service failures.
/// </summary>
public class EElAzureFileServiceDataStorageError : SBDataStorage.EElDataStorageError {
 public EElAzureFileServiceDataStorageError(string AMessage) : base(AMessage)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
 {}

 /// <summary>
 /// ASupplErrorCode is passed alongside AErrorCode, and how the two are combined is left to the
 /// base constructor.
 /// </summary>
 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
 {}

 /// <summary>
 /// Keeps the causing exception as InnerException, so the original failure can still be reached
 /// from the thrown error.
 /// </summary>
 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
 {}

 /// <summary>
 /// From here on, AMessageFormat and its parameters are passed on unchanged, and placeholders are
 /// filled by the base class. Choosing a string or int parameter decides which base overload runs.
 /// </summary>
 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
 {}

 /// <summary>
 /// These overloads add the supplementary code to a format string with one or two parameters.
 /// </summary>
 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
 {}

 public EElAzureFileServiceDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
 {}
}
}
