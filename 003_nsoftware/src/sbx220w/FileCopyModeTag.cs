/*
 * Empty class marked with zT("FileCopyMode"); it holds no state or behaviour.
 */
using SBTypes;

namespace sbx220w {
  [zT("FileCopyMode")]
  public class FileCopyModeTag
  {
    public FileCopyModeTag() {}
  }
}
