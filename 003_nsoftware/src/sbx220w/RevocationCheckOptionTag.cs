/*
 * Empty class marked with zT("RevocationCheckOption"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("RevocationCheckOption")]
  public class RevocationCheckOptionTag
  {
    public RevocationCheckOptionTag() {}
  }
}
