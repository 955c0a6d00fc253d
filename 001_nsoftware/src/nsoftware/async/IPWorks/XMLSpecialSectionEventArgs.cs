/*
 * Event data for SpecialSection handlers, pairing a section identifier with the section's text.
 * Both are read-only to handlers and are assigned only inside the assembly.
 */
using System.Threading;

namespace nsoftware.@async.IPWorks {
/// <summary>The event args object for the SpecialSection event.</summary>
public class XMLSpecialSectionEventArgs : AsyncEventArgs {
  internal string Charset;
  public XMLSpecialSectionEventArgs(CancellationToken cancellationToken) : base(cancellationToken){ }

  // fields

  internal string _SectionId; 
  public string SectionId {
    get {
      return _SectionId;
    }
  }

  internal string _Text; 
  public string Text {
    get {
      return _Text;
    }
  }

}
}
