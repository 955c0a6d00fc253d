/*
 * Extends ArrayList with short-named wrappers for insert, add, add-range, set and remove, and adds
 * bracketed text formatting and cloning into a new QyG.
 */
using System.Text;
using System.Collections;

namespace sbx220w
{
  public class QyG:System.Collections.ArrayList
  {
    protected internal virtual void l(object value, int index)
    {
      Insert(index, value);
    } // insert
    
    protected internal virtual void Lh(object tupLValue)
    {
      Add(tupLValue);
    } // add
    
    protected internal virtual void Ls(System.Collections.ICollection tupCArray)
    {
      AddRange(tupCArray);
    } // addArray
    
    /// <summary>
    /// Takes the index before the value and forwards to l, whose order is value then index, so an
    /// override of l also changes what Q does.
    /// </summary>
    protected internal virtual void Q(int index, object value)
    {
      l(value, index);
    } // insert
    
    protected internal virtual void f(object value, int index)
    {
      this[index] = value;
    } // set
    
    /// <summary>
    /// Removes only the first element equal to tupLValue and returns whether one was found; later
    /// duplicates stay in the list.
    /// </summary>
    protected internal virtual bool Lw(object tupLValue)
    {
      int index = IndexOf(tupLValue);
      bool success = (index != -1);
      if (success)
        RemoveAt(index);
      return success;
    } // remove
    
    protected internal virtual void Le(int index)
    {
      this.RemoveAt(index);
    } // remove
    
    public QyG():base()
    {
    } // constructor
    
    public QyG(System.Collections.ICollection tupCArr):base(tupCArr)
    {
    }
    
    /// <summary>
    /// Formats as [a, b, c] from each element's ToString, with ", " only between elements; an empty
    /// list gives [].
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder tupSB = new System.Text.StringBuilder();
      
      tupSB.Append('[');
      
      for (int i = 0; i < this.Count; ++ i) 
      {
        if (i > 0)
          tupSB.Append(", ");
        tupSB.Append(this[i].ToString());
      }
      
      tupSB.Append(']');
      
      return tupSB.ToString();
    } // tostr
    
    /// <summary>
    /// Builds a new QyG from this list, so the new list is separate but holds the same element
    /// references.
    /// </summary>
    public override object Clone()
    {
      return new QyG(this);
    } // clone
}
}
