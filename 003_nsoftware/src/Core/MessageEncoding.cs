/*
 * Integer codes for message encoding: plain, Base64 or quoted-printable.
 */
namespace Core {
  [ClassName("MessageEncoding")]
  public class MessageEncoding {
  public const int Plain = 0;
  public const int Base64 = 1;
  public const int QuotedPrintable = 2;
  }
}
