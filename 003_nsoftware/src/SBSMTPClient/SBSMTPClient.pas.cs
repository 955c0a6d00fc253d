/*
 * Declares the SMTP client's error type and a Unit alias. EElSMTPError adds no state or behaviour
 * of its own. Each constructor hands its error code, optional supplementary code, message or
 * format string, parameters and inner exception unchanged to the matching EElSSLCmdClientError
 * constructor. Formatting and storage of the codes therefore happen in the base class.
 */
using System;

using SBUtils;
using SBASN1Tree;
using SBCustomCertStorage;
using SBX509;
using SBRDN;
using SBCryptoProv;
using SBRSA;
using SBPKCS7;
using SBPKCS7Utils;
using SBConstants;
using SBRandom;
using SBMIME;
using SBSHA;
using SBMessages;
using SBSocket;
using SBDSA;
using SBTypes;
using SBBaseClasses;


using SBDateUtils;
using SBBufferUtils;
using SBCmdSSLClient;
using SBSMTPClient;


namespace SBSMTPClient
{
	/// <summary>
	/// Unit declares nothing of its own; it makes the members inherited from __Global reachable
	/// under the name Unit.
	/// </summary>
	public class Unit : __Global
	{
	}


	/// <summary>
	/// Deriving from EElSSLCmdClientError lets handlers that catch the command-client error also
	/// catch SMTP failures.
	/// </summary>
	public class EElSMTPError : SBCmdSSLClient.EElSSLCmdClientError
	{
    /// <summary>
    /// Message-only form: no error code is supplied here.
    /// </summary>
    public EElSMTPError(string AMessage)
      : base(AMessage)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessage)
      : base(AErrorCode, AMessage)
    {
    }
    /// <summary>
    /// ASupplErrorCode carries a second code alongside AErrorCode, and both are passed through as
    /// given.
    /// </summary>
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessage)
      : base(AErrorCode, ASupplErrorCode, AMessage)
    {
    }
    /// <summary>
    /// Passes the causing exception on to the base class as the inner exception.
    /// </summary>
    public EElSMTPError(int AErrorCode, string AMessage, Exception InnerException)
      : base(AErrorCode, AMessage, InnerException)
    {
    }
    /// <summary>
    /// AInsertErrorCodeToMessage is forwarded, and the base class decides whether the code appears
    /// in the text.
    /// </summary>
    public EElSMTPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
      : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
    {
    }
    /// <summary>
    /// From here on, AMessageFormat and its typed Param values are passed through as given. The
    /// overloads differ only in the number and types of parameters, up to four.
    /// </summary>
    public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, AMessageFormat, Param1)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
    {
    }
    public EElSMTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
      : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
    {
    }
    /// <summary>
    /// These are the same format-and-parameters forms, with a supplementary code placed before the
    /// format string.
    /// </summary>
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
    {
    }
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
    public EElSMTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
      : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
    {
    }
	}
}
