/*
 * Defines the exception type used for Windows Azure data storage errors. It derives from the
 * general SecureBlackbox error class, and each constructor passes its arguments unchanged to the
 * base constructor with the same parameter list. Message building, error-code storage and
 * inner-exception handling all happen in the base class.
 */
using System;
using System.Security;

namespace SBWinAzureDataStorage {

/// <summary>
/// Catching this type selects only Azure storage errors, while catching ESecureBlackboxError also
/// catches them together with other library errors.
/// </summary>
public class EElWinAzureDataStorageError : SBBaseClasses.ESecureBlackboxError {
	/// <summary>
	/// Carries only a message text, with no error code supplied here.
	/// </summary>
	public EElWinAzureDataStorageError(string AMessage) : base(AMessage) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}
	/// <summary>
	/// ASupplErrorCode gives a second code alongside AErrorCode. Both are stored by the base class.
	/// </summary>
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}
	/// <summary>
	/// Keeps the causing exception as InnerException, so the original failure stays visible.
	/// </summary>
	public EElWinAzureDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}
	/// <summary>
	/// AInsertErrorCodeToMessage is passed to the base class, which decides whether the code is
	/// added to the message text.
	/// </summary>
	public EElWinAzureDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}
	/// <summary>
	/// From here the message is a format plus typed parameters. The overloads differ only in the
	/// number and order of string and int parameters, so pick the one that matches the
	/// placeholders.
	/// </summary>
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}
	public EElWinAzureDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}
	/// <summary>
	/// These overloads join a supplementary code with formatted parameters, in the same argument
	/// order as the base class.
	/// </summary>
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	public EElWinAzureDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
}

} // namespace SBWinAzureDataStorage
