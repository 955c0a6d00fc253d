using System.Collections;
using System.ComponentModel.Design.Serialization;
using App.Transactions;
namespace nsoftware.ZenviRio
{
  /// <summary>
  /// List of Adjustments that can be enumerated in a foreach statement.
  /// </summary>
  public class AdjustmentEnumerator : System.Collections.Generic.IEnumerator<Adjustment>
  {
    private System.Collections.IEnumerator m_Enumerator = null;
    private App.Transactions.WrapDelegate Wrap;
    internal AdjustmentEnumerator(System.Collections.IEnumerator enumerator, App.Transactions.WrapDelegate wrap)
    {
      m_Enumerator = enumerator;
			Wrap = wrap;
    }

    protected object WrapHelper(object o)
    {
      // A null raw item passes through as null, so Wrap is only ever called with a non-null item.
      if (o == null)
        return null;
      return Wrap(o);
		}

    /// <summary>
    /// The Adjustment in the collection that is the current one in the enumeration.
    /// </summary>
    public Adjustment Current
    {
      get 
			{ 
        // Wrapping runs on every read, with no caching; the cast throws InvalidCastException if
        // Wrap returns anything other than an Adjustment.
        return (Adjustment)WrapHelper(m_Enumerator.Current);
      }
    }
    object IEnumerator.Current
    {
      get 
      { 
        return WrapHelper(m_Enumerator.Current);
      }
    }

    /// <summary>
    /// Called to move on to the next Adjustment in the enumeration.
    /// </summary>
    public bool MoveNext()
    {
      return m_Enumerator.MoveNext();
    }
    
    /// <summary>
    /// Used to set the enumeration back to the beginning.
    /// </summary>
    public void Reset()
    {
      m_Enumerator.Reset();
    }

    public void Dispose()
    {
      // Any member called after this throws NullReferenceException.
      m_Enumerator = null;
    }
  }
}
