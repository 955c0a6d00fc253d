/*
 * Carries a numeric status code and a message as a NativeException, and turns codes into text.
 * MapErrorCode folds one set of codes into the codes this class uses, and GetErrorMessage gives
 * the fixed text for a code. The single-argument constructor relies on GetErrorMessage, so a code
 * with no case there gets "Unknown.". The three-argument constructor also keeps an extra detail
 * string.
 */
using System;

namespace App.Transactions {
	/// <summary>
	/// Exception thrown by the ZenviRio component.
	/// </summary>
	internal sealed class QbStatus : NativeException {
    /// <summary>
    /// Translates an incoming code to a local one by exact match, and any code not listed,
    /// including zero and negative values, becomes 899. For example, 2010 maps to 652, which
    /// GetErrorMessage reads as "Access not authorized.", while the 8xx results have no case there
    /// and read as "Unknown.".
    /// </summary>
    internal static int MapErrorCode(int code) {
        switch (code) {
            case 1000:
                return 801;
            case 1010:
                return 802;
            case 2000:
                return 651;
            case 2010:
                return 652;
            case 2020:
                return 653;
            case 2030:
                return 654;
            case 2040:
                return 655;
            case 3000:
                return 803;
            case 3090:
                return 804;
            case 3100:
                return 805;
            // This is the only mapping into the 1xx range, and its result 106 reads as "Invalid
            // dollar amount.".
            case 3101:
                return 106;
            case 3120:
                return 807;
            // Two source codes share one result, so 808 cannot be traced back to a single source
            // code.
            case 3130:
            case 3140:
                return 808;
            case 3170:
                return 819;
            case 3175:
                return 809;
            case 3180:
                return 810;
            case 3200:
                return 811;
            case 3205:
                return 812;
            case 3220:
                return 813;
            case 3231:
                return 814;
            case 3240:
                return 815;
            case 3250:
                return 816;
            case 3260:
                return 817;
            case 3280:
                return 818;
            default:
                return 899;
        }
    }
    
    /// <summary>
    /// Looks up a fixed message by exact code. The cases are grouped by hundreds, and the 651 to
    /// 655 block, which holds the targets of the 2000 to 2040 mappings above, is placed after 701
    /// and 702.
    /// </summary>
    internal static string GetErrorMessage(int code) {
        switch (code)
        {
            case 0:
              return "No error.";
            case 101:
                return "String too long.";
            case 102:
                return "Tax identity must be in format ##-#######. (If working with the Canadian edition please set QBXMLVersion first.)";
            case 103:
                return "Invalid date format.";
            case 104:
                return "Invalid value for enumerated field.";
            case 105:
                return "Invalid integer.";
            case 106:
                return "Invalid dollar amount.";
            case 107:
                return "Invalid boolean value (must be 'true' or 'false').";
            case 108:
                return "Invalid number.";
            case 109:
                return "Valid US address with City, State, Zip must be specified for 1099 Vendors.";
            case 110:
                return "Bad string format.";
            case 201:
                return "Required field unspecified.";
            case 301:
                return "Array line count must be nonnegative.";
            case 302:
                return "Array index out of bounds.";
            case 303:
                return "Invalid field index.";
            case 304:
                return "Unknown query field.";
            case 401:
                return "Field not accessible as a special field.";
            case 402:
                return "Write access attempted of readonly field.";
            case 403:
                return "Read access attempted of writeonly field.";
            case 501:
                return "Only one of BalanceMinimum and BalanceMaximum may be specified.";
            case 601:
                return "Could not access QuickBooks.";
            case 602:
                return "Could not open specified file.";
            case 603:
                return "The version of QuickBooks currently being used is not supported.";
            case 604:
                return "QuickBooks has not been installed properly.";
            case 605:
                return "The specified file was of an incorrect version.";
            case 606:
                return "Could not start QuickBooks. (Possible solution: If QuickBooks is not running you must specify a CompanyFile.)";
            case 607:
                return "QuickBooks is open in a mode different than the one requested.";
            case 608:
                return "QuickBooks cannot currently be accessed.";
            case 609:
                return "An application name must be specified.";
            case 610:
                return "A file name must be specified if one is not currently open in QuickBooks.";
            case 611:
                return "Access denied.";
            case 612:
                return "QuickBooks is busy and cannot open your application in the mode requested.";
            case 613:
                return "A company file must be open for this operation.";
            case 699:
                return "The connection to QuickBooks has failed for an unknown reason.";
            case 701:
                return "QuickBooks does not have a record of the specified message.";
            case 702:
                return "The object requested does not exist in QuickBooks.";
            case 651:
                return "Authentication failed.";
            case 652:
                return "Access not authorized.";
            case 653:
                return "Session authentication is required before connecting.";
            case 654:
                return "Unsupported signon version.";
            case 655:
                return "An internal QuickBooks Online error has occurred.";

            // A code with no case here returns "Unknown.", for example 899 or any of the 8xx codes
            // that MapErrorCode produces.
            default:
                return code == 0 ? "No error." : "Unknown.";
        }
    }
    
    /// <summary>
    /// Only the three-argument constructor sets this extra text, and every other constructor leaves
    /// it empty.
    /// </summary>
    internal string detail = "";
    
    /// <summary>
    /// Uses a fixed code with the "Unknown." message and no detail.
    /// </summary>
    public QbStatus() : base(0x3e7, "Unknown.")
    {
    }

    public QbStatus(int code, string message) : base(code, message)
    {
    }
    
    public QbStatus(int code, string message, string detailText) : base(code, message)
    {
    detail = detailText;
    }
    
    /// <summary>
    /// The message comes from GetErrorMessage, so, for example, new QbStatus(611) carries "Access
    /// denied.".
    /// </summary>
    public QbStatus(int code) : base(code, GetErrorMessage(code))
    {
    }
	}
}
