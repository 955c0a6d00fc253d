/*
 * Carries the namespace, element name, qualified name and empty-element flag of a REST EndElement
 * event. Assembly code fills all four internal fields, and handlers read each one through a
 * matching read-only property; the cancellation token is handed to the AsyncEventArgs base.
 */
using System;
namespace nsoftware.async.IPWorks {
  public class RESTEndElementEventArgs : nsoftware.async.IPWorks.AsyncEventArgs {
    internal string Charset;
    internal String _Namespace;
    internal String _Element;
    internal String _QName;
    internal bool _IsEmpty;

    public RESTEndElementEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {}

    public String Namespace {
      get {
        return _Namespace;
      }
    }

    public String Element {
      get {
        return _Element;
      }
    }

    public String QName {
      get {
        return _QName;
      }
    }

    public bool IsEmpty {
      get {
        return _IsEmpty;
      }
    }
  }
}
