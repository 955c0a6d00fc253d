/*
 * Holds one element parsed from a records file: its name, usage character, length limits, data
 * type and, for a composite, its sub-elements. An element with at least one child is treated as
 * composite by the converter.
 */
namespace braranex {
internal sealed class GrammarElement : Lz {
  private dk name = new dk();
  private dk dataType = new dk();

  private char usage;
  private int minLength;
  private int maxLength;

  private fL children = new fL();

  /// <summary>
  /// Lengths default to 1..1, so a bare max-length form leaves min at 1 and a composite, which has
  /// no length fields, keeps 1..1.
  /// </summary>
  public GrammarElement() {
    this.minLength = 1;
    this.maxLength = 1;
    this.usage = '\0';
  }

  public string GetName() { return this.name.h(); }
  public void SetName(string value) { this.name.d(value); }

  public char GetUsage() { return this.usage; }
  public void SetUsage(char value) { this.usage = value; }

  public int GetMinLength() { return this.minLength; }
  public void SetMinLength(int value) { this.minLength = value; }

  public int GetMaxLength() { return this.maxLength; }
  public void SetMaxLength(int value) { this.maxLength = value; }

  public string GetDataType() { return this.dataType.h(); }
  public void SetDataType(string value) { this.dataType.d(value); }

  public bool HasChildren() { return children.e() > 0; }
  public fL GetChildren() { return this.children; }

  public void AddChild(GrammarElement child) {
    children.Add((object)child);
    dataType.w();
  }
}
}
