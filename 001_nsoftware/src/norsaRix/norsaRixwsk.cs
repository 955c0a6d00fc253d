/*
 * Defines the public enums for websocket options and wraps an inner norsaRix.Hi object as a public
 * Comment, with a list and an enumerator that hold inner objects and hand out Comment wrappers.
 * Comment forwards its members to the inner object and rethrows norsaRix.ZQ as IPWorksException.
 * CommentList keeps unwrapped inner objects in a backing IList. It unwraps every value on the way
 * in and wraps every value on the way out. When the list was built read-only, each mutating member
 * throws NotSupportedException before it touches the backing list. Enumeration passes the static
 * Wrap function as a ppG delegate, so the conversion happens lazily per element.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
namespace norsaRix
{
internal sealed class pJS
{
   internal static System.Collections.Generic.Dictionary<string, int> dik;
}

    internal interface pTD {
      void Wd (bool bV);
      void Vi (byte[] aB, int iC, int iD);
      void WL (int i);
      void Lu ();
      void LE ();
      void WF (string sK);
      bool WW (string sK);
      void Lb ();
      bool LP ();
    }

    /// <summary>
    /// Maps one object to another; CommentList passes its Wrap method as this delegate so
    /// enumerators can turn stored inner objects into Comment wrappers.
    /// </summary>
    internal delegate object ppG(object o);
}

namespace nsoftware.IPWorks {
    using ppG = norsaRix.ppG;

    public enum WebsocketAuthSchemes
    {
      authBasic,
      authDigest,
      authProprietary,
      authNone,
      authNtlm,
      authNegotiate,
      authOAuth
    }

    public enum WebsocketDataFormats
    {
      dfAutomatic,
      dfText,
      dfBinary,
      /// <summary>
      /// Values are explicit from here, so the numbering skips: dfAutomatic 0, dfText 1, dfBinary
      /// 2, dfPing 9, dfPong 10.
      /// </summary>
      dfPing = 9,
      dfPong
    }

    public enum WebsocketFollowRedirects
    {
      frNever,
      frAlways,
      frSameScheme
    }

    public enum IpdaemonSSLStartModes
    {
      sslAutomatic,
      sslImplicit,
      sslExplicit,
      sslNone
    }

    public enum IpportSSLStartModes
    {
      sslAutomatic,
      sslImplicit,
      sslExplicit,
      sslNone
    }

    /// <summary>
    /// ExpandableObjectConverter lets a property grid expand a Comment into its own properties.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Comment : ICloneable, IDisposable, norsaRix.EA
    {
      /// <summary>
      /// Becomes null after Dispose; any later member access then throws NullReferenceException,
      /// which the ZQ catch blocks do not convert.
      /// </summary>
      private norsaRix.Hi obj = null;

      public Comment () {
        obj = new norsaRix.Hi();
      }

      public Comment (string text){
        obj = new norsaRix.Hi(text);
      }

      /// <summary>
      /// Adopts the given inner object without copying it, so edits through this wrapper change the
      /// item stored in a CommentList.
      /// </summary>
      internal Comment (norsaRix.Hi obj) {
        this.obj = obj;
      }

      internal norsaRix.Hi Unwrap() {
        return obj;
      }

      [DefaultValue("")]
      public string Text {
        get {
          try {
            return obj.s();
          }catch(norsaRix.ZQ e) { 
            throw new IPWorksException(e);
          }
        }
        set {
          try {
            obj.I(value);
           }catch(norsaRix.ZQ e) { 
            throw new IPWorksException(e);
          }
        }
      }
  
      
      /// <summary>
      /// Disposes the inner object only when it implements IDisposable; nulling it makes a second
      /// Dispose a no-op.
      /// </summary>
      public void Dispose() {
        if (obj != null && obj is IDisposable) {
         ((IDisposable)obj).Dispose();
        }
        obj = null;
      }
  
      
      /// <summary>
      /// Clones the inner object and wraps the copy, so the clone shares no state with the
      /// original.
      /// </summary>
      public object Clone() {
        return new Comment((norsaRix.Hi)obj.Clone());
      }
  
      [EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
        if (obj is norsaRix.EA)
          return ((norsaRix.EA)obj).GetDescriptiveProps();
        else return new string[0];
      } 

      [EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
        if (obj is norsaRix.EA)
          return ((norsaRix.EA)obj).GetShouldSerialize();
        else return false;
      }
    } //Comment

    
    /* CommentList */
    public sealed class CommentList : ICloneable, IList<Comment>, IList {
      /// <summary>
      /// Holds norsaRix.Hi objects, never Comment wrappers; each accessor converts at the boundary.
      /// </summary>
      IList m_List = null;

      private bool readOnly = false;

      #region IList

      public void Add(Comment value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(Comment value) {
        return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(Comment value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, Comment value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.Insert(index, UnwrapHelper(value));
      }

      /// <summary>
      /// IList.Remove returns nothing, so presence is tested first to produce the bool result.
      /// </summary>
      public bool Remove(Comment value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        bool was_there = m_List.Contains(UnwrapHelper(value));
        m_List.Remove(UnwrapHelper(value));
        return was_there;
      }

      /// <summary>
      /// Elements from the enumerator are already Comments, and Wrap returns them unchanged;
      /// copying stops silently at the array's end, so 5 items into a length-4 array at index 2
      /// copies only 2.
      /// </summary>
      public void CopyTo(Comment[] array, int index) {
        IEnumerator enumerator = GetEnumerator();

        while(enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index ++);
      }

      public IEnumerator<Comment> GetEnumerator() {
        return new CommentEnumerator(m_List.GetEnumerator(), new ppG(Wrap));
      }

      public int Add(object value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        return m_List.Add(UnwrapHelper(value));
      }

      public bool Contains(object value) {
        return m_List.Contains(UnwrapHelper(value));
      }

      public int IndexOf(object value) {
        return m_List.IndexOf(UnwrapHelper(value));
      }

      public void Insert(int index, object value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.Insert(index, UnwrapHelper(value));
      }

      object IList.this[int index] {
        get {
          return WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");

          m_List[index] = UnwrapHelper(value);
        }
      }

      public void Remove(object value) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.Remove(UnwrapHelper(value));
      }

      /// <summary>
      /// Reads raw inner objects from the backing list and wraps each one before storing it.
      /// </summary>
      public void CopyTo(Array array, int index) {
        IEnumerator enumerator = m_List.GetEnumerator();

        while(enumerator.MoveNext() && index < array.Length)
          array.SetValue(WrapHelper(enumerator.Current), index ++);
      }

      /// <summary>
      /// Builds a new Comment on every call, so reading the same index twice gives two distinct
      /// wrappers over one inner object.
      /// </summary>
      private static object Wrap(object o) {
        if(o is Comment)
          return o;
        return new Comment((norsaRix.Hi) o);
      }
   
      /// <summary>
      /// Anything that is neither norsaRix.Hi nor Comment fails the cast with InvalidCastException.
      /// </summary>
      private static object Unwrap(object o) {
        if(o is norsaRix.Hi)
          return o;
        return ((Comment) o).Unwrap();
      }
      private object WrapHelper(object o) {
        return o == null ? null : Wrap(o);
      }
      /// <summary>
      /// Nulls pass through both helpers, so the list can store and return null entries.
      /// </summary>
      private object UnwrapHelper(object o) {
        return o == null ? null : Unwrap(o);
      }
      #endregion

      #region ICollection

      public int Count {
        get {
          return m_List.Count;
        }
      }
      public bool IsSynchronized {
        get {
          return m_List.IsSynchronized;
        }
      }
      public object SyncRoot {
        get {
          return m_List.SyncRoot;
        }
      }

      #endregion
    
    /* Collection Extensions */
      public void AddRange(CommentList coll) {
        foreach (Comment item in coll) {
          Add((Comment) item.Clone());
        }
      }

    #region IList

      public void Clear() {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.Clear();
      }

      public bool IsFixedSize {
        get {
          return m_List.IsFixedSize;
        }
      }
      /// <summary>
      /// Reports the wrapper's own flag, not the backing list's read-only state.
      /// </summary>
      public bool IsReadOnly {
        get {
          return readOnly;
        }
      }

      public void RemoveAt(int index) {
        if (readOnly)
          throw new NotSupportedException("Operation prohibited: list is read-only.");

        m_List.RemoveAt(index);
      }

      public Comment this[int index] {
        get {
          return (Comment) WrapHelper(m_List[index]);
        }
        set {
          if (readOnly)
            throw new NotSupportedException("Operation prohibited: list is read-only.");

          m_List[index] = UnwrapHelper(value);
        }
      }

    #endregion

      #region IEnumerable
      IEnumerator IEnumerable.GetEnumerator() {
        return new norsaRix.ppZ(m_List.GetEnumerator(), new ppG(Wrap));
      }
      #endregion
      
      #region ICloneable

      /// <summary>
      /// Builds a fresh norsaRix.EY, cloning each non-null element and keeping nulls, and carries
      /// over the read-only flag.
      /// </summary>
      public object Clone() {
        norsaRix.EY clone = new norsaRix.EY();
        for (int i=0; i<this.Count; i++) {
          clone.Add(this[i] == null ? null : UnwrapHelper((this[i]).Clone()));
        }
        return new CommentList(clone, readOnly);
      }
      #endregion

      #region Factories

      /// <summary>
      /// Uses the given list directly, so later changes to it are visible through this wrapper.
      /// </summary>
      internal CommentList(IList list, bool readOnly) {
        m_List = list;
        this.readOnly = readOnly;
      }
      #endregion
    }

    
    /* CommentEnumerator */
    public class CommentEnumerator : IEnumerator<Comment>
    {
      IEnumerator m_Enumerator = null;
      /// <summary>
      /// Conversion supplied by the owning list, applied to each non-null element read from the
      /// inner enumerator.
      /// </summary>
      private ppG Wrap;

      internal CommentEnumerator(IEnumerator enumerator, ppG wrap) {
        m_Enumerator = enumerator;
        Wrap = wrap;
      }

      protected object WrapHelper(object o) {
        return o == null ? null : Wrap(o);
      }

      #region IEnumerator
      public Comment Current {
        get {
          return (Comment) WrapHelper(m_Enumerator.Current);
        }
      }
      object IEnumerator.Current {
        get {
          return WrapHelper(m_Enumerator.Current);
        }
      }

      public bool MoveNext() {
        return m_Enumerator.MoveNext();
      }
      
      public void Reset() {
        m_Enumerator.Reset();
      }
      /// <summary>
      /// Only drops the reference; afterwards Current, MoveNext and Reset throw
      /// NullReferenceException.
      /// </summary>
      public void Dispose() {
        m_Enumerator = null;
      }
      #endregion
    }
}
