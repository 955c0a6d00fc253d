/*
 * Empty class marked with zT("SSLVersion"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("SSLVersion")]
  public class SSLVersionTag
  {
    public SSLVersionTag() {}
  }
}
