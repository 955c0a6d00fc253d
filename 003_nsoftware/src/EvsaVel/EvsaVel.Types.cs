/*
 * Defines the authentication result codes, two callbacks that receive data and a start time and
 * hand a value back through a ref parameter, and shared error codes and messages. Every error code
 * except the last constant is an offset from one base.
 */
using System;
using SBX509;
using Messaging;

namespace EvsaVel
{
	public enum TSBAuthResult
	{
		arSuccess = 0,
		arFailure = 1,
		arFurtherAuthNeeded = 2
	}

	/// <summary>
	/// The handler returns the certificate by assigning the ref Cert parameter.
	/// </summary>
	public delegate void TEvsaVelSigningCertNeededEvent(object Sender, byte[] Data, DateTime StartTime, ref SBX509.TElX509Certificate Cert);

	/// <summary>
	/// The handler can set DoContinue to tell the caller whether to go on.
	/// </summary>
	public delegate void TEvsaVelStartEvent(object Sender, byte[] Data, DateTime StartTime, ref bool DoContinue);

	public static class __Global
	{
		/// <summary>
		/// These constants mirror the enum members so code can name them through __Global.
		/// </summary>
		public const TSBAuthResult arSuccess = TSBAuthResult.arSuccess,
		arFailure = TSBAuthResult.arFailure,
		arFurtherAuthNeeded = TSBAuthResult.arFurtherAuthNeeded;
		/// <summary>
		/// Codes count up from 0x1100, so SB_AUTH_ERROR_INVALID_AUTH_TOKEN is 0x1100 + 6 = 0x1106.
		/// SB_DC_AUTH_NONCE_LENGTH shares this declaration but is a plain 8, not an offset.
		/// </summary>
		public const int SB_AUTH_ERROR = 0x1100, SB_AUTH_ERROR_UNSUPPORTED_OPERATION = SB_AUTH_ERROR+1, SB_AUTH_ERROR_TOKEN_READONLY = SB_AUTH_ERROR+2, SB_AUTH_ERROR_OBJECT_NOT_INITIALIZED = SB_AUTH_ERROR+3, SB_AUTH_ERROR_BAD_ASYNC_STATE = SB_AUTH_ERROR+4,
			SB_AUTH_ERROR_CANCELLED_BY_USER = SB_AUTH_ERROR+5, SB_AUTH_ERROR_INVALID_AUTH_TOKEN = SB_AUTH_ERROR+6,
			SB_DC_AUTH_NONCE_LENGTH = 8;
		public const string STokenReadOnly = "The token is read-only"/* Do not localize */,
		SObjectNotInitialized = "Object is not initialized"/* Do not localize */,
		SBadAsyncState = "Bad async state"/* Do not localize */,
		SCancelledByUser = "Cancelled by user"/* Do not localize */,
		SInvalidAuthToken = "Invalid auth token"/* Do not localize */;
	}

}
