/*
 * Adapts a non-generic IEnumerator into a typed IEnumerator<T> for eight entry types, all built
 * the same way. Each raw item passes through the Wrap delegate given at construction and is cast
 * to the entry type, and a null item comes back as null without calling Wrap. MoveNext and Reset
 * go straight to the inner enumerator, so order, end of sequence and Reset support are whatever
 * that enumerator provides. Dispose only drops the inner reference, and any later call then throws
 * NullReferenceException. The constructors are internal, so instances are created only inside this
 * assembly.
 */
using System.Collections;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  #region Collections
  /// <summary>
  /// Yields SAMLIDPEntry objects that Wrap makes from the inner enumerator's raw items.
  /// </summary>
  public class SAMLIDPEntryEnumerator: System.Collections.Generic.IEnumerator<SAMLIDPEntry> {
    System.Collections.IEnumerator m_Enumerator = null;
    /// <summary>
    /// Applied to the raw item on every read of Current, not once per position.
    /// </summary>
    private Core.ObjectTransformEvent Wrap;
    internal SAMLIDPEntryEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    /// <summary>
    /// Skipping Wrap for null keeps a null raw item null in Current.
    /// </summary>
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public SAMLIDPEntry Current {
      // Throws InvalidCastException if Wrap returns an object of another type.
      get { return (SAMLIDPEntry) WrapHelper(m_Enumerator.Current); }
    }

    /// <summary>
    /// The non-generic Current applies the same wrapping but skips the typed cast.
    /// </summary>
    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// After this, MoveNext, Reset and Current throw NullReferenceException. The inner enumerator
    /// itself is not disposed.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing SAMLAssertionStatement objects.
  /// </summary>
  public class SAMLAssertionStatementEnumerator: System.Collections.Generic.IEnumerator<SAMLAssertionStatement> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal SAMLAssertionStatementEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public SAMLAssertionStatement Current {
      get { return (SAMLAssertionStatement) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }
  public class SAMLSubjectConfirmationEnumerator: System.Collections.Generic.IEnumerator<SAMLSubjectConfirmation> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    /// <summary>
    /// The delegate is stored as given. A null delegate fails only when a non-null item is read.
    /// </summary>
    internal SAMLSubjectConfirmationEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public SAMLSubjectConfirmation Current {
      get { return (SAMLSubjectConfirmation) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing SSHConnectionInfo objects.
  /// </summary>
  public class SSHConnectionInfoEnumerator: System.Collections.Generic.IEnumerator<SSHConnectionInfo> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal SSHConnectionInfoEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public SSHConnectionInfo Current {
      get { return (SSHConnectionInfo) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    /// <summary>
    /// Returns false once the inner enumerator is past its last item. Current should be read only
    /// after a call returns true.
    /// </summary>
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing SOAPSignature objects.
  /// </summary>
  public class SOAPSignatureEnumerator: System.Collections.Generic.IEnumerator<SOAPSignature> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal SOAPSignatureEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public SOAPSignature Current {
      get { return (SOAPSignature) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// Only the reference to the inner enumerator is cleared. Objects already returned through
    /// Current are left alone.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing MultipartMessagePart objects.
  /// </summary>
  public class MultipartMessagePartEnumerator: System.Collections.Generic.IEnumerator<MultipartMessagePart> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal MultipartMessagePartEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public MultipartMessagePart Current {
      get { return (MultipartMessagePart) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing XAdESSignature objects.
  /// </summary>
  public class XAdESSignatureEnumerator: System.Collections.Generic.IEnumerator<XAdESSignature> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal XAdESSignatureEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public XAdESSignature Current {
      get { return (XAdESSignature) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    public void Dispose() { m_Enumerator = null; }
  }
  /// <summary>
  /// Same adapter shape, producing XMLSignature objects.
  /// </summary>
  public class XMLSignatureEnumerator: System.Collections.Generic.IEnumerator<XMLSignature> {
    System.Collections.IEnumerator m_Enumerator = null;
    private Core.ObjectTransformEvent Wrap;
    internal XMLSignatureEnumerator(System.Collections.IEnumerator enumerator, Core.ObjectTransformEvent wrap) { m_Enumerator = enumerator; Wrap = wrap; }
    protected object WrapHelper(object o){ return o == null ? null : Wrap(o); }
    public XMLSignature Current {
      get { return (XMLSignature) WrapHelper(m_Enumerator.Current); }
    }

    object System.Collections.IEnumerator.Current { get { return WrapHelper(m_Enumerator.Current);} }
    public bool MoveNext() { return m_Enumerator.MoveNext(); }
    public void Reset() { m_Enumerator.Reset(); }
    /// <summary>
    /// A second call is harmless, since it only assigns null again.
    /// </summary>
    public void Dispose() { m_Enumerator = null; }
  }
  #endregion
}
