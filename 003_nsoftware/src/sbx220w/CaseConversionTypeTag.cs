/*
 * Empty class marked with zT("CaseConversionType"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("CaseConversionType")]
  public class CaseConversionTypeTag
  {
    public CaseConversionTypeTag() {}
  }
}
