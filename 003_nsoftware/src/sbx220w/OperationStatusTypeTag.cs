/*
 * Empty class marked with zT("OperationStatusType"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("OperationStatusType")]
  public class OperationStatusTypeTag
  {
    public OperationStatusTypeTag() {}
  }
}
