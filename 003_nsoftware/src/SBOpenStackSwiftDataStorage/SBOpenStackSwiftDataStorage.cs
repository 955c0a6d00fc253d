/*
 * Turns OpenStack Swift HTTP failures into readable message text, parses ISO 8601 timestamps, and
 * declares the exception class that roots the OpenStack Swift errors. The two formatters share one
 * prefix: FormatServerErrorDetails hands off to FormatServerError when no response body is
 * available, and otherwise appends error code and message lines taken from the JSON body.
 * ParseDateTime returns SBDateUtils' empty date for empty or unparsable input unless the default
 * exception handler asks for a rethrow. Each exception constructor only forwards its arguments to
 * the matching EElDataStorageError constructor.
 */
using Microsoft.Win32.SafeHandles;
using nsoftware.async;
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;

using SBUtils;
using SBPEM; using SBHTTPCommon; using SBHTTPConnector; using SBHTTPClientTypes; using SBHTTPClient; using SBJSON; using SBDataStorage; using SBDataStorageTypes;

namespace SBOpenStackSwiftDataStorage
{
	using TElBuffer = SBUtils.TSBBuffer;

	using TElCreateFileOptions = SBDataStorageTypes.TElCreateFileOptions;

	using TElDelDocumentOptions = SBDataStorage.TElDelDocumentOptions;

	using TElDocumentDownloadOptions = SBDataStorageTypes.TElDocumentDownloadOptions;

	using TElDocumentUploadOptions = SBDataStorageTypes.TElDocumentUploadOptions;

	using TElMakeDirectoryOptions = SBDataStorageTypes.TElMakeDirectoryOptions;

	using TElMoveCopyDocumentOptions = SBDataStorageTypes.TElMoveCopyDocumentOptions;

	using TElOverwriteFileOptions = SBDataStorageTypes.TElOverwriteFileOptions;

	using TElAbortableOperationProgressEvent = SBUtils.TSBAbortableOperationProgress;

	using TElDataStorageHttpRequestEvent = SBDataStorage.TElBaseDataStorageWrapper.TElBaseDataStorageWrapperHTTPRequestEvent;

	using TElDataStorageHttpResponseEvent = SBDataStorage.TElBaseDataStorageWrapper.TElBaseDataStorageWrapperHTTPResponseEvent;

	using TElHTTPSClient = SBHTTPClient.TElHTTPSClient;

	using TElHTTPResponse = SBHTTPClientTypes.TElHTTPResponse;

	using TElHTTPRequest = SBHTTPClientTypes.TElHTTPRequest;

	using THTTPJSONParser = SBHTTPCommon.THTTPJSONParser;

    using TDataStorageRights = SBDataStorage.TDataStorageRights;

	using TSBTransportClientHTTPEvent = SBTransportClient.TSBTransportClientHTTPEvent;

	using TElTransportClientHttpConnector = SBTransportClient.TElTransportClientHttpConnector;

    /// <summary>
    /// Holds stateless static helpers, so callers need no instance and the calls can come in any
    /// order.
    /// </summary>
    public class __Global
    {
		/// <summary>
		/// Builds the short form of the server error from the HTTP status alone; for example, 404
		/// and "Not Found" give: OpenStackSwift server reports the following error: 404 "Not
		/// Found".
		/// </summary>
		internal static string FormatServerError(int StatusCode, string StatusText)
		{
			return String.Format
			(
				"OpenStackSwift server reports the following error: {0} \"{1}\"",
				StatusCode,
				StatusText
			);
		}

		/// <summary>
		/// Builds the long form of the server error, adding CRLF-separated "Error code" and
		/// "Message" lines after the same prefix the short form uses.
		/// </summary>
		internal static string FormatServerErrorDetails(int StatusCode, string StatusText, TElJsonEntity Response)
		{
			// With no parsed body there is nothing to extract, so the result matches the short
			// form exactly and has no extra lines.
			if (Response == null)
				return FormatServerError(StatusCode, StatusText);

			// Both detail values start as SBStrUtils' empty string, so the extra lines are still
			// printed when the body lacks the fields, only without content.
			string ErrorCode = SBStrUtils.__Global.EmptyString;
			string ErrorMessage = SBStrUtils.__Global.EmptyString;
			// A body that is a JSON array or a bare value skips extraction and keeps the default
			// details.
			if (Response is TElJsonObject)
			{
				// The preceding type check makes this cast non-null; only the nested "error"
				// object is looked at, not fields at the top level.
				TElJsonObject ErrorObject = (Response as TElJsonObject).GetObjectIfExists("error");
				// The null check covers a body with no "error" member, which again leaves the
				// defaults in place.
				if (ErrorObject != null)
				{
					// The empty string is passed as the fallback argument; for
					// {"error":{"code":"x","message":"y"}} this step yields "x".
					ErrorCode = ErrorObject.GetStringValue("code", SBStrUtils.__Global.EmptyString);
					// For the same example body this step yields "y", so the two added lines read
					// "Error code: x" and "Message: y".
					ErrorMessage = ErrorObject.GetStringValue("message", SBStrUtils.__Global.EmptyString);
				}
			}
			// The status code and status text are always included, whether or not a JSON error
			// object was found.
			return String.Format
			(
				"OpenStackSwift server reports the following error: {0} \"{1}\"\r\nError code: {2}\r\nMessage: {3}",
				StatusCode,
				StatusText,
				ErrorCode,
				ErrorMessage
			);
		}

		/// <summary>
		/// Converts an ISO 8601 string to a DateTime and uses SBDateUtils' empty date to stand for
		/// both "no value" and "not parsable".
		/// </summary>
		internal static DateTime ParseDateTime(String Value)
		{
			// Empty input returns early and never reaches the parser, so it cannot raise an
			// exception.
			if (SBStrUtils.__Global.StringIsEmpty(Value))
				return SBDateUtils.__Global.EmptyDateTime();
			// Parse failures are caught here so that one malformed timestamp does not abort the
			// caller unless the handler says it should.
			try
			{
				return SBDateUtils.__Global.ISO8601TimeToDateTime(Value);
			}
			catch (Exception E)
			{
				// When the global handler returns true, the original exception is rethrown with
				// its stack trace intact.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
					throw;
				// In every other case the failure is swallowed, and callers get the same empty
				// date that empty input produces.
				return SBDateUtils.__Global.EmptyDateTime();
			}
		}

		/// <summary>
		/// Carries no state, so construction does nothing.
		/// </summary>
		public __Global()
		{
		}
    }

    /// <summary>
    /// Adds no members, so the inherited static helpers can also be reached under this class name.
    /// </summary>
    public class Unit : __Global
    {
		/// <summary>
		/// Like the base constructor, this one does nothing.
		/// </summary>
		public Unit()
		{
		}
    }
    

	/// <summary>
	///The base class for all OpenStack Swift exceptions.
	/// </summary>
	public class EElOpenStackSwiftDataStorageError : EElDataStorageError
	{
		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		/// <summary>
		///Creates an instance of EElOpenStackSwiftDataStorageError.
		/// </summary>
		public EElOpenStackSwiftDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
