/*
 * Integer transfer mode codes; 0 means unspecified, and 1 to 6 name concrete modes.
 */
namespace Core {
  [ClassName("FileTransferMode")]
  public class FileTransferMode {
  public const int Unspecified = 0;
  public const int Ascii = 1;
  public const int Binary = 2;
  public const int Image = 3;
  public const int Raw = 4;
  public const int Stream = 5;
  public const int Block = 6;
  }
}
