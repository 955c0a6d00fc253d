/*
 * Im always returns null; Qyw holds no fields or state.
 */
namespace sbx220w
{
  public class Qyw
  {
    public static object Im() {
      return null;
    } // instance   
}
}
