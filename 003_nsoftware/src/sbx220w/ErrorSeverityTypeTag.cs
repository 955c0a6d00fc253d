/*
 * Empty class marked with zT("ErrorSeverityType"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("ErrorSeverityType")]
  public class ErrorSeverityTypeTag
  {
    public ErrorSeverityTypeTag() {}
  }
}
