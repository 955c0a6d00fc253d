/*
 * Static helpers that build attribute and node objects for XML output, passing empty strings for
 * the extra constructor fields and giving integer values as text.
 */
namespace braranex {
internal sealed class XmlNodeHelper {
  // convenience methods for creating attributes
  public static Mt CreateAttribute(string name, string value) {
    return new Mt(name, "", "", value);
  }

  public static Mt CreateAttribute(string name, int value) {
    dk text = new dk();
    text.a(value);
    return new Mt(name, "", "", text.h());
  }

  public static Mg CreateNode(string name, fL attributes, string text) {
    Mg node = new Mg(null, "", name, "", name, attributes, new fL(), 0, 0);
    node.asm = text;
    return node;
  }
}
}
