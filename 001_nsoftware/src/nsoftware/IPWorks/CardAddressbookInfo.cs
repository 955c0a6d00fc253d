/*
 * Exposes a DavPropertyList through string properties and an indexed view of its entries. Every
 * getter and setter forwards to the wrapped list and rethrows a NativeException as
 * IPWorksException. PropertyCount, PropertyName and PropertyValue have no setters, while
 * PropertyIndex can be both read and written. Nothing is cached, so each read reflects the wrapped
 * list's state at that moment.
 */
using System;
using System.ComponentModel;
using CertificateTools;
namespace nsoftware.IPWorks{
  [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class CardAddressbookInfo:System.ICloneable,System.IDisposable,IDescriptiveProps
  {
    /// <summary>
    /// The only state; every property, Clone and both IDescriptiveProps members read it, and
    /// Dispose clears it.
    /// </summary>
    private DavPropertyList obj;

    public CardAddressbookInfo()
    {
      obj = new DavPropertyList();
    }
    /// <summary>
    /// Keeps the given list without copying, so changes through this wrapper reach the caller's
    /// object.
    /// </summary>
    internal CardAddressbookInfo(DavPropertyList obj)
    {
      this.obj = obj;
    }
    /// <summary>
    /// Returns the same instance, not a copy.
    /// </summary>
    internal DavPropertyList Unwrap()
    {
      return obj;
    }


    [DefaultValue("")]
    public String CTag{
      get{
        try
        {
          return obj.GetCtag();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetCtag(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// Backed by the wrapped list's address-book description accessor pair.
    /// </summary>
    [DefaultValue("")]
    public String Description{
      get{
        try
        {
          return obj.GetAddressbookDescription();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetAddressbookDescription(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String DisplayName{
      get{
        try
        {
          return obj.GetDisplayName();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDisplayName(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int PropertyCount{
      get{
        try
        {
          // Returns whatever obj.Count() reports; it cannot be set here.
          return obj.Count();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int PropertyIndex{
      get{
        try
        {
          // PropertyName and PropertyValue below are read through obj's current-position
          // accessors, whose position this property gets and sets.
          return obj.GetCurrentIndex();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetCurrentIndex(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("0")]
    public String PropertyName{
      get{
        try
        {
          return obj.GetCurrentName();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String PropertyValue{
      get{
        try
        {
          return obj.GetCurrentValue();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String URL{
      get{
        try
        {
          // URL is backed by the wrapped list's Href accessor pair.
          return obj.GetHref();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetHref(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    public void Dispose() {
      // A second call does nothing because obj is already null; properties and Clone must not be
      // used after Dispose.
      if(obj != null && obj is System.IDisposable) ((System.IDisposable)obj).Dispose();
      obj = null;
    }
        public object Clone() {
          // Wraps a clone of the list instead of sharing obj with the original.
          return new CardAddressbookInfo((DavPropertyList)obj.Clone());
        }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      // Returns an empty array when the wrapped list does not implement IDescriptiveProps.
      if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps();
      else return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // False unless the wrapped list implements IDescriptiveProps and itself reports true.
      return ((obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize());
    }
  }
}
