/*
 * Converts between strings and bytes using UTF-8. A null or empty input gives the zE.d() result
 * from Q and an empty string from n.
 */
using System.Text;

namespace sbx220w
{
  public class Qyn
  {
    public static byte[] Q(string tuText, string tuCharset)
    {
      string value = tuText;
      int length;
      if (tuText != null)
        length = value.Length;
      else
        length = 0;
      if (length > 0)
        return Encoding.UTF8.GetBytes(tuText);
      else
        return zE.d();
    }
    
    public static string n(byte[] tunValue, string tuCharset)
    {
      byte[] value = tunValue;
      int length;
      if (tunValue != null)
        length = value.Length;
      else
        length = 0;
      if (length > 0)
        return Encoding.UTF8.GetString(tunValue);
      else
        return "";
    }
}
}
