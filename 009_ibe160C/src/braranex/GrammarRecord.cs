/*
 * Groups the elements of one record definition under the record's name, in the order ParseRecord
 * adds them; that order becomes the item order in the converted segment.
 */
namespace braranex {
internal sealed class GrammarRecord : Lz {
  private dk name = new dk();
  private fL elements = new fL();

  public GrammarRecord() {
  }

  public GrammarRecord(string value) {
    this.name.d(value);
  }

  public string GetName() { return this.name.h(); }
  public fL GetElements() { return elements; }

  public void AddElement(GrammarElement element) {
    elements.Add((object)element);
  }
}
}
