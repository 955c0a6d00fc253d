/*
 * Integer codes naming a file operation: upload, download, delete or rename.
 */
namespace Core {
  [ClassName("FileTransferOperation")]
  public class FileTransferOperation {
  public const int Upload = 0;
  public const int Download = 1;
  public const int Delete = 2;
  public const int Rename = 3;
  }
}
