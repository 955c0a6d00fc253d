/*
 * Factory whose single method always returns a null object reference.
 */
namespace Core {
  using System;
  public class NullObjectFactory {
    
      public static Object GetNullObject() {
        return null;}
  }
}
