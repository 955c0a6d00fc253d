/*
 * Defines integer codes for mail assembly failure, parsing failure and a missing decryption
 * certificate, plus FIRST and LAST bounds of that range.
 */
namespace Core
{
    public class MailErrorCodes
    {
  public const int SB_ERROR_MAIL_ASSEMBLY_FAILED = 22020097;
  public const int SB_ERROR_MAIL_PARSING_FAILED = 22020098;
  public const int SB_ERROR_MAIL_NO_DECRYPTION_CERTIFICATE = 22020099;
  /// <summary>
  /// FIRST and LAST match the lowest and highest specific codes, so the range holds exactly three
  /// values.
  /// </summary>
  public const int SB_ERROR_MAIL_FIRST = 22020097;
  public const int SB_ERROR_MAIL_LAST = 22020099;
        public MailErrorCodes()
        {
        }
    }
}
