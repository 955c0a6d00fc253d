namespace sbx220w
{
  /// <summary>
  /// Empty marker type carrying only its zT attribute.
  /// </summary>
  [zT("SecureTransportPredefinedConfiguration")]
  public class SecureTransportPredefinedConfigurationTag
  {
    public SecureTransportPredefinedConfigurationTag() {}
  }
}
