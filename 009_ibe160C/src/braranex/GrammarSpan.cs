/*
 * Represents one node of a grammar structure: a segment tag, its occurrence bounds and nested
 * child spans, which GrammarConverter turns into a loop.
 */
namespace braranex {
internal sealed class GrammarSpan : Lz {
  private dk tag = new dk();
  private fL children = new fL();

  private int minOccurs;
  private int maxOccurs;

  /// <summary>
  /// Occurrence bounds stay 0 unless the structure gives MIN or MAX fields.
  /// </summary>
  public GrammarSpan() {
    this.minOccurs = 0;
    this.maxOccurs = 0;
  }

  public string GetTag() { return this.tag.h(); }
  public void SetTag(string value) { this.tag.d(value); }

  public int GetMinOccurs() { return this.minOccurs; }
  public void SetMinOccurs(int value) { this.minOccurs = value; }

  public int GetMaxOccurs() { return this.maxOccurs; }
  public void SetMaxOccurs(int value) { this.maxOccurs = value; }

  public fL GetChildren() { return this.children; }

  public void AddChild(GrammarSpan child) { this.children.Add((object)child); }

  public bool HasChildren() { return children.e() > 0; }
}
}
