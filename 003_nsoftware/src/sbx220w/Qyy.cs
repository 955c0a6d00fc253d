/*
 * H returns false, and C returns default(bool), also false.
 */
namespace sbx220w
{
  public class Qyy
  {
    public static bool H()
    {
      return false;
    }
    
    public static bool C()
    {
      bool Result = default(bool);
      return Result;
    }
}
}
