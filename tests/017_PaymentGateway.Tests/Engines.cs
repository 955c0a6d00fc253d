using System.Reflection;

namespace PaymentGateway.Tests {
  /// <summary>The engine a component builds in its constructor (tests start behind the licence check).</summary>
  static class Engines {
    public static T Of<T>(object component) {
      return (T)component.GetType().GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);
    }
  }
}
