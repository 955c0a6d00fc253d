/*
 * Carries what GrammarParser reads from one grammar file: the standard, doc type and version from
 * the file name, the root span of the structure, and the records table read from the imported
 * file.
 */
using System.Collections;

namespace braranex {
internal sealed class GrammarFile : Lz {
  private dk docType = new dk();
  private dk version = new dk();
  private int standard;
  private GrammarSpan structure;
  private Hashtable records;

  public GrammarFile() {
  }

  public string GetDocType() { return docType.h(); }
  public void SetDocType(string value) { this.docType.d(value); }

  public string GetVersion() { return this.version.h(); }
  public void SetVersion(string value) { this.version.d(value); }

  public int GetStandard() { return this.standard; }
  public void SetStandard(int value) { standard = value; }

  public GrammarSpan GetStructure() { return this.structure; }
  public void SetStructure(GrammarSpan value) { this.structure = value; }

  public void SetRecords(Hashtable value) { records = value; }
  /// <summary>
  /// The lookup goes by record name, and GrammarConverter treats a null result as a missing
  /// segment.
  /// </summary>
  public GrammarRecord GetRecord(string name) { return (GrammarRecord)At.p(records, name); }
}
}
