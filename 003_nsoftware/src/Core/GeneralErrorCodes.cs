/*
 * General error codes at SB_ERROR_BASE + 1 through + 9 (1048577 to 1048585). SB_ERROR_FIRST and
 * SB_ERROR_LAST repeat the two ends, so a code belongs here when FIRST <= code <= LAST.
 */
namespace Core {
  public class GeneralErrorCodes {
  public const int SB_ERROR_INVALID_PARAMETER = 1048577;
  public const int SB_ERROR_INVALID_SETUP = 1048578;
  public const int SB_ERROR_INVALID_STATE = 1048579;
  public const int SB_ERROR_INVALID_VALUE = 1048580;
  public const int SB_ERROR_NO_PRIVATE_KEY = 1048581;
  public const int SB_ERROR_CANCELLED_BY_USER = 1048582;
  public const int SB_ERROR_NO_SUCH_FILE = 1048583;
  public const int SB_ERROR_UNSUPPORTED_FEATURE = 1048584;
  public const int SB_ERROR_GENERAL_ERROR = 1048585;
  public const int SB_ERROR_FIRST = 1048577;
  public const int SB_ERROR_LAST = 1048585;
  }
}
