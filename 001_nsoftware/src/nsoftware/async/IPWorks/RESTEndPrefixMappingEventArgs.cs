/*
 * Carries the prefix of a REST EndPrefixMapping event, set internally in _Prefix and read by
 * handlers through the read-only Prefix property.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTEndPrefixMappingEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Prefix;

    public RESTEndPrefixMappingEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Prefix {
      get {
        return _Prefix;
      }
    }
  }
}
