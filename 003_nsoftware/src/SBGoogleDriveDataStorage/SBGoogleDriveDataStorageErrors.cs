/*
 * Defines two exception types for Google Drive storage. The general error adds no behavior: each
 * of its constructors passes its arguments unchanged to the matching EElDataStorageError
 * constructor. Those arguments are an error code, an optional supplementary code, and a message or
 * message format with up to four int or string parameters. The server error derives from
 * ESecureBlackboxError instead, holds a code, description and domain as strings, and is built from
 * an error code plus a JSON error object.
 */
using System;

using SBBaseClasses;
using SBConstants;
using SBUtils;
using SBDataStorage;
using SBJSON;

namespace SBGoogleDriveDataStorage
{
	/// <summary>
	/// EElGoogleDriveDataStorageError class.
	/// <para>The Google Drive data storage-specific exception.</para>
	/// </summary>
	public class EElGoogleDriveDataStorageError : EElDataStorageError
	{
		public EElGoogleDriveDataStorageError(string AMessage) : base(AMessage) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {}

		/// <summary>
		/// ASupplErrorCode is a second numeric code carried next to AErrorCode, and both reach the
		/// base untouched.
		/// </summary>
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {}

		/// <summary>
		/// The flag is only forwarded, so whether the code shows up in the message text is decided
		/// by the base constructor.
		/// </summary>
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {}

		/// <summary>
		/// From here on AMessageFormat is handed to the base together with Param1 onward, in order;
		/// the parameter types of each overload decide which values go as ints and which as
		/// strings.
		/// </summary>
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {}

		/// <summary>
		/// Only the all-int form reaches four parameters; forms that mix string and int stop at
		/// three.
		/// </summary>
		public EElGoogleDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {}

		/// <summary>
		/// These overloads add the supplementary code to forms with one or two parameters.
		/// </summary>
		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}

		public EElGoogleDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {}
	}

	/// <summary>
	/// EElGoogleDriveServerError class.
	/// <para>The Google Drive data storage server error.</para>
	/// </summary>
	public partial class EElGoogleDriveServerError : ESecureBlackboxError
	{
		/// <summary>
		/// These fields are protected and only read here, so their values must be set by
		/// constructor code or by derived classes.
		/// </summary>
		protected string FCode;
		protected string FDescription;
		protected string FDomain;

		/// <summary>
		/// Supplies 0 as the supplementary code and chains to the three-argument constructor, which
		/// receives the JSON error object.
		/// </summary>
		public EElGoogleDriveServerError(int AErrorCode, TElJsonObject AError) : this(AErrorCode, 0, AError) {}

		/// <summary>
		/// Code and Description are read-only views of FCode and FDescription, and FDomain has no
		/// property in this class.
		/// </summary>
		public string Code { get => FCode; }
		public string Description { get => FDescription; }
	}
}
