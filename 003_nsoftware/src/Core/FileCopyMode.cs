/*
 * Integer codes choosing a file copy mode: skip, overwrite or merge.
 */
namespace Core {
  [ClassName("FileCopyMode")]
  public class FileCopyMode {
  public const int Skip = 0;
  public const int Overwrite = 1;
  public const int Merge = 2;
  }
}
