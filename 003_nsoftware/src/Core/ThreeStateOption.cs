/*
 * Integer codes for a three-way option, numbered 0 to 2.
 */
namespace Core {
  public class ThreeStateOption {
  public const int ModeFirst = 0;
  public const int ModeSecond = 1;
  public const int ModeThird = 2;
  }
}
