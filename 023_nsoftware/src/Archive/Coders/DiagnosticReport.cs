/*
 * Defines an archive entry type that adds no members; each constructor forwards its arguments
 * unchanged to the matching ArchiveEntryBase constructor.
 */
namespace Archive.Coders
{
  class DiagnosticReport : ArchiveEntryBase
  {
    public DiagnosticReport() : base() { }
    public DiagnosticReport(string e) : base(e) { }
    public DiagnosticReport(string e, string o) : base(e, o) { }
    public DiagnosticReport(string e, FileWriting.ByteStream o) : base(e, o) { }
  }
}
