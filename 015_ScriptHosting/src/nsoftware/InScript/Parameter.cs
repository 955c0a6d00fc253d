/*
 * Exposes script parameters as public wrappers around internal NamedValue objects. Parameter holds
 * one NamedValue and rethrows its ComponentException as InScriptException. ParameterList adapts an
 * untyped IList to both IList<Parameter> and IList: it unwraps items on the way in, wraps them on
 * the way out, and blocks every mutating member when built read-only. ParameterEnumerator and the
 * ObjectWrapper delegate apply the same wrapping lazily, one item at a time.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using nsoftware.Sys.Internal.Public;

namespace nsoftware.InScript {
  /// <summary>
  /// ExpandableObjectConverter lets designers such as a property grid show Type and Value as
  /// expandable sub-properties.
  /// </summary>
  [TypeConverter(typeof(ExpandableObjectConverter))]
  public class Parameter : ICloneable,IDisposable
#region IBuilder
                         ,ScriptHosting.IDescribable
#endregion
  {
    /// <summary>
    /// The public constructor creates a fresh NamedValue. The internal one stores the given
    /// instance as is, so list wrappers share the list's objects.
    /// </summary>
    private ScriptHosting.NamedValue obj = null;

    public Parameter() {
      this.obj = new ScriptHosting.NamedValue();
    }

    internal Parameter(ScriptHosting.NamedValue obj) {
      this.obj = obj;
    }

    internal ScriptHosting.NamedValue Unwrap() {
      return this.obj;
    }

    [System.ComponentModel.DefaultValue("")]
    public string Type {
      get {
        // Reads go straight to the wrapped object; only ComponentException is translated, and any
        // other exception passes through unchanged.
        try {
          return this.obj.GetValue();
        }
        catch(ScriptHosting.ComponentException ex) {
          throw new InScriptException(ex);
        }
      }
    }

    [System.ComponentModel.DefaultValue("")]
    public string Value {
      get {
        try {
          return this.obj.GetName();
        }
        catch(ScriptHosting.ComponentException ex) {
          throw new InScriptException(ex);
        }
      }
    }

    /// <summary>
    /// Disposes the inner object only if it implements IDisposable, then drops the reference,
    /// leaving Type, Value and Clone with nothing to use.
    /// </summary>
    public void Dispose() {
      if (this.obj != null && this.obj is IDisposable) ((IDisposable)this.obj).Dispose();
      this.obj = null;
    }

    public Object Clone() {
      return new Parameter(this.obj.Clone());
    }

    #region IBuilder
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      // Forwards to the inner object when it implements IDescribable and otherwise reports no
      // properties. GetShouldSerialize below falls back to false the same way.
      if (this.obj is ScriptHosting.IDescribable) return ((ScriptHosting.IDescribable)this.obj).GetDescriptiveProps();
      return new string[0];
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      if (this.obj is ScriptHosting.IDescribable) return ((ScriptHosting.IDescribable)this.obj).GetShouldSerialize();
      return false;
    }
    #endregion
  }

  /// <summary>
  /// Each item added or set through this class is unwrapped to its NamedValue first, so equality in
  /// Contains, IndexOf and Remove is decided on the NamedValue objects, not on wrappers.
  /// </summary>
  public sealed class ParameterList : ICloneable,IList<Parameter>,IList
  {
    static internal byte[] ScratchBuffer;
    private IList m_List = null;
    private bool readOnly = false;
    internal ParameterList(IList list, bool readOnly) {
      this.m_List = list;
      this.readOnly = readOnly;
    }

    #region IList<Parameter> members

    public void Add(Parameter value) {
      // Every mutating member repeats this check; the flag is fixed at construction and Clone
      // carries it over.
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Add(this.UnwrapHelper(value));
    }

    public bool Contains(Parameter value) {
      return this.m_List.Contains(this.UnwrapHelper(value));
    }

    public int IndexOf(Parameter value) {
      return this.m_List.IndexOf(this.UnwrapHelper(value));
    }

    public void Insert(int index, Parameter value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Insert(index, this.UnwrapHelper(value));
    }


    /// <summary>
    /// IList.Remove returns nothing, so presence is checked first to get the bool. For example,
    /// removing a Parameter whose NamedValue is absent returns false and leaves the list unchanged.
    /// </summary>
    public bool Remove(Parameter value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      bool wasThere = this.m_List.Contains(this.UnwrapHelper(value));
      this.m_List.Remove(this.UnwrapHelper(value));
      return wasThere;
    }

    /// <summary>
    /// Items come from the typed enumerator and are already Parameter, so Wrap returns them as they
    /// are. Copying stops silently when the array is full: 5 items copied into a length-4 array
    /// from index 2 copy only 2.
    /// </summary>
    public void CopyTo(Parameter[] array, int index) {
      IEnumerator enumerator = this.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    public IEnumerator<Parameter> GetEnumerator()
    {
      // Passing Wrap as the ObjectWrapper means each Parameter is built when Current is read, not
      // when the enumerator is created.
      return new ParameterEnumerator(m_List.GetEnumerator(), Wrap);
    }

    #endregion
    #region IList membrs

    public int Add(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      return this.m_List.Add(this.UnwrapHelper(value));
    }

    public bool Contains(object value) {
      return this.m_List.Contains(this.UnwrapHelper(value));
    }

    public int IndexOf(object value) {
      return this.m_List.IndexOf(this.UnwrapHelper(value));
    }

    public void Insert(int index, object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Insert(index, this.UnwrapHelper(value));
    }

    object IList.this[int index] {
      get {
        return WrapHelper(this.m_List[index]);
      }
      set {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = this.UnwrapHelper(value);
      }
    }

    public void Remove(object value) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.Remove(this.UnwrapHelper(value));
    }

    public void CopyTo(System.Array array, int index) {
      IEnumerator enumerator = m_List.GetEnumerator();
      while (enumerator.MoveNext() && index < array.Length)
        array.SetValue(WrapHelper(enumerator.Current), index++);
    }

    #endregion


    #region Helper Methods
    /// <summary>
    /// Builds a new Parameter on every call, so reading the same index twice gives two distinct
    /// wrappers around one NamedValue.
    /// </summary>
    private static object Wrap(object o) {
      if (o is Parameter) return o;
      return new Parameter((ScriptHosting.NamedValue)o);
    }

    /// <summary>
    /// Accepts either a raw NamedValue or a Parameter; any other type fails the cast with
    /// InvalidCastException.
    /// </summary>
    private static object Unwrap(object o) {
      if (o is ScriptHosting.NamedValue) return o;
      return ((Parameter)o).Unwrap();
    }

    /// <summary>
    /// Null passes through in both directions, so a null item is stored and read back as null.
    /// </summary>
    private object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }

    private object UnwrapHelper(object o)  {
      return o == null ? null : Unwrap(o);
    }

    #endregion


    public int Count {
      get { return m_List.Count; }
    }

    public bool IsSynchronized {
      get { return m_List.IsSynchronized; }
    }

    public object SyncRoot {
      get { return m_List.SyncRoot; }
    }

    // Custom methods
    public void AddRange(ParameterList coll) {
      // Adds clones rather than the source items, so this list does not hold the other list's
      // wrappers. It throws on the first item if this list is read-only.
      foreach (Parameter item in coll)
        Add((Parameter)item.Clone());
    }

    public void Clear() {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      m_List.Clear();
    }

    public bool IsFixedSize {
      get { return m_List.IsFixedSize; }
    }

    public bool IsReadOnly {
      get { return this.readOnly; }
    }

    public void RemoveAt(int index) {
      if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
      this.m_List.RemoveAt(index);
    }

    public Parameter this[int index] {
      get {
        return ((Parameter)this.WrapHelper(this.m_List[index]));
      }
      set {
        if (this.readOnly) throw new System.NotSupportedException("Operation prohibited: list is read-only.");
        this.m_List[index] = this.UnwrapHelper(value);
      }
    }

    #region IEnumerable Implementation

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() 
    {
      return new ScriptHosting.TransformingEnumerator(m_List.GetEnumerator(), Wrap);
    }

    #endregion

    /// <summary>
    /// Copies each item through Parameter.Clone into a new RawList and keeps the read-only flag, so
    /// a read-only list clones to a read-only list.
    /// </summary>
    public Object Clone() {
      ScriptHosting.RawList coll = new ScriptHosting.RawList();
      for (int i = 0; i < this.Count; ++i) {
        coll.Add(this[i].Clone());
      }
      return new ParameterList(coll, this.readOnly);
    }
  }

  /// <summary>
  /// Adapts a plain IEnumerator to IEnumerator&lt;Parameter&gt; by applying the supplied wrapper to
  /// each item as it is read.
  /// </summary>
  public class ParameterEnumerator : IEnumerator<Parameter>
  {
    ScriptHosting.ObjectWrapper Wrap;
    IEnumerator m_Enumerator = null;
    
    internal ParameterEnumerator(IEnumerator enumerator,  ScriptHosting.ObjectWrapper wrap) {
      m_Enumerator = enumerator;
      Wrap = wrap;
    }

    #region Helper Methods

    protected object WrapHelper(object o) {
      return o == null ? null : Wrap(o);
    }
    #endregion

    public Parameter Current {
      get {return (Parameter)this.WrapHelper(m_Enumerator.Current);}
    }
    object IEnumerator.Current {
      get { return WrapHelper(m_Enumerator.Current); }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    public void Dispose() {
      this.m_Enumerator = null;
    }
  }
}

namespace ScriptHosting
{
  /// <summary>
  /// Signature shared by ParameterList.Wrap and the enumerators that call it: takes one stored item
  /// and returns its wrapped form.
  /// </summary>
  internal delegate object ObjectWrapper (object o);
}
