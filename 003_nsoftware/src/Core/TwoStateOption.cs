/*
 * Integer codes for a two-way option, 0 or 1.
 */
namespace Core {
  public class TwoStateOption {
  public const int OptionFirst = 0;
  public const int OptionSecond = 1;
  }
}
