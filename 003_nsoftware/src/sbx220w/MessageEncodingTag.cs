/*
 * Empty class marked with zT("MessageEncoding"); it holds no state or behaviour.
 */
namespace sbx220w
{
  [zT("MessageEncoding")]
  public class MessageEncodingTag
  {
    public MessageEncodingTag() {}

  }
}
