namespace sbx220w
{
  /// <summary>
  /// Empty marker type carrying only its zT attribute.
  /// </summary>
  [zT("CaseConversionType")]
  public class Qyc
  {
    public Qyc() {}
  }
}
