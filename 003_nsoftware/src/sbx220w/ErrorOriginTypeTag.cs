/*
 * Empty class marked with zT("ErrorOriginType"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("ErrorOriginType")]
  public class ErrorOriginTypeTag
  {
    public ErrorOriginTypeTag() {}
  }
}
