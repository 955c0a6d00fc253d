/*
 * Wraps an enumerator and passes each element through an ObjectTransformEvent when Current is
 * read. MoveNext and Reset go straight to the inner enumerator.
 */
using System.Collections;

namespace sbx220w
{
  public class TransformingEnumerator:IEnumerator
  {
    private IEnumerator iter;
    private Core.ObjectTransformEvent macro;

    protected object Q(object tuObj)
    {
      // Null elements come back as null without invoking macro.
      if (tuObj == null)
        return null;

      return macro.Invoke(tuObj);
    }

    protected object C()
    {
      TransformingEnumerator _this = this;
      return _this.Q(iter.Current);
    }

    public TransformingEnumerator(IEnumerator tuIterCtor, Core.ObjectTransformEvent tuMacroCtor)
    {
      iter = tuIterCtor;
      macro = tuMacroCtor;
    }

    public bool MoveNext()
    {
      return iter.MoveNext();
    }
    
    public void Reset()
    {
      iter.Reset();
    }
    
    /// <summary>
    /// Recomputed on every read, so macro runs again each time Current is read at the same
    /// position.
    /// </summary>
    public object Current 
    {
      get
      {
        TransformingEnumerator _this = this;
        return _this.C();
      }
    }
}
}
