/*
 * Wraps a NamespaceDeclaration so that callers get a prefix and URI pair whose reads and writes go
 * straight to the inner object. Any NativeException that object raises is rethrown as
 * IPWorksException. The list classes build these wrappers around declarations they store, and they
 * use the internal Unwrap to get the inner object back, so several wrappers can share one
 * declaration. Dispose releases the inner object and clears the field, after which the properties
 * and Clone reach a null reference.
 */
using System;
using System.ComponentModel;

using nsoftware.IPWorks;
using CertificateTools;

namespace nsoftware.IPWorks {

  /// <summary>
/// An XMLNamespace stores the information needed to identify an XML namespace.
/// </summary>
/// <remarks>
/// The <i>Prefix</i> and <i>URI</i> fields must be set explicitly ([e.g. myNamespace.URI =
/// "some-namesapce"]). The constructor can also be used to set both at once ([XMLNamespace myNamespace
/// = new XMLNamespace("http://www.w3.org/2001/XMLSchema-instance", "xsi");]).
///
/// </remarks>
[TypeConverter(typeof(ExpandableObjectConverter))]
  public class XMLNamespace : System.ICloneable, System.IDisposable, IDescriptiveProps
  {
    /// <summary>
    /// The wrapped declaration, which every member reads or writes through; Dispose sets it to
    /// null.
    /// </summary>
    private NamespaceDeclaration obj;

    public XMLNamespace() {
      obj = new NamespaceDeclaration();
    }

    /// <summary>
    /// The arguments are passed on in the same order, URI first and prefix second.
    /// </summary>
    public XMLNamespace(string URI, string prefix) {
      obj = new NamespaceDeclaration(URI, prefix);
    }

    /// <summary>
    /// Adopts an existing declaration without copying it, so edits made through this wrapper show
    /// for anyone else holding obj.
    /// </summary>
    internal XMLNamespace(NamespaceDeclaration obj) {
      this.obj = obj;
    }

    internal NamespaceDeclaration Unwrap() {
      return obj;
    }

    [DefaultValue("")]
    public string Prefix {
      get {
        try {
          return obj.GetPrefix();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
      set {
        try {
          obj.SetPrefix(value);
        }
        catch (NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    [DefaultValue("")]
    public string URI {
      get {
        try {
          return obj.GetNamespaceUri();
        }
        catch(NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
      set {
        try {
          obj.SetNamespaceUri(value);
        }
        catch (NativeException __ex) {
          throw new IPWorksException(__ex);
        }
      }
    }

    public void Dispose() {
      // The inner object is disposed only if it implements IDisposable, and the null check makes a
      // second Dispose call do nothing.
      if (obj != null && obj is System.IDisposable) ((System.IDisposable)(object)(obj)).Dispose();
      obj = null;
    }

    public object Clone() {
      // The copying is left to obj's own Clone, and the new wrapper holds its result.
      return new XMLNamespace((NamespaceDeclaration) (this.obj.Clone()));
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if(obj is IDescriptiveProps) {
        return ((IDescriptiveProps)(object)(obj)).GetDescriptiveProps();
      }
      // Returns an empty array, not null, when the inner object does not implement
      // IDescriptiveProps.
      return new string[]{};
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false unless obj implements IDescriptiveProps and itself reports true.
      return (obj is IDescriptiveProps) && ((IDescriptiveProps)(object)(obj)).GetShouldSerialize();
    }

  }

}
