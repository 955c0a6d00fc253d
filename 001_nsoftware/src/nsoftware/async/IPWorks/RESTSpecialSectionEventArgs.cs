/*
 * Carries the section id and text of a REST SpecialSection event; assembly code fills both
 * internal fields, and handlers read them through read-only properties.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTSpecialSectionEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _SectionId;
    internal String _Text;

    public RESTSpecialSectionEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String SectionId {
      get {
        return _SectionId;
      }
    }

    public String Text {
      get {
        return _Text;
      }
    }
  }
}
