/*
 * Declares seven sequential integer stage constants whose values run from 0 to 6.
 */
namespace Core
{
 public class MailStageCodes
 {
  public const int Stage0 = 0;
  public const int Stage1 = 1;
  public const int Stage2 = 2;
  public const int Stage3 = 3;
  public const int Stage4 = 4;
  public const int Stage5 = 5;
  public const int Stage6 = 6;
 }
}
