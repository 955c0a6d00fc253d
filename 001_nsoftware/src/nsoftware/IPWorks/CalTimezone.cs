/*
 * Exposes a TimeZoneComponent through string properties for its daylight-time part, its
 * standard-time part and its identifying fields. Every getter and setter forwards to a matching
 * method on the wrapped component and rethrows a NativeException as IPWorksException, so callers
 * see one exception type. Nothing is cached here, so each read returns what the component holds at
 * that moment. The component is either created by the public constructor or handed in by internal
 * code such as CalTimezoneList. In the second case the wrapper and the list entry share one stored
 * object.
 */
using System;
using System.ComponentModel;
using CertificateTools;
namespace nsoftware.IPWorks{
  /// <summary>
  /// ExpandableObjectConverter lets a property grid show this object as an expandable node listing
  /// its properties.
  /// </summary>
  [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class CalTimezone:System.ICloneable,System.IDisposable,IDescriptiveProps
  {
    /// <summary>
    /// The only state here: every property, Clone and both IDescriptiveProps members go through it,
    /// and Dispose sets it to null.
    /// </summary>
    private TimeZoneComponent obj;

    public CalTimezone()
    {
      obj = new TimeZoneComponent();
    }
    /// <summary>
    /// Stores the component as given, without copying, so property changes made through this
    /// wrapper reach the component held by whoever passed it in.
    /// </summary>
    internal CalTimezone(TimeZoneComponent obj)
    {
      this.obj = obj;
    }
    /// <summary>
    /// Returns the same instance, not a copy; CalTimezoneList relies on this to store and compare
    /// the component behind a wrapper.
    /// </summary>
    internal TimeZoneComponent Unwrap()
    {
      return obj;
    }


    /// <summary>
    /// DefaultValue tells designers and serializers that an empty string is the default, so an
    /// empty value need not be written out.
    /// </summary>
    [DefaultValue("")]
    public String DSTName{
      get{
        try
        {
          // Values are passed to and from the component as strings; this class does no parsing or
          // range checking of its own.
          return obj.GetDaylightName();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDaylightName(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String DSTOffsetFrom{
      get{
        try
        {
          return obj.GetDaylightOffsetFrom();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDaylightOffsetFrom(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String DSTOffsetTo{
      get{
        try
        {
          return obj.GetDaylightOffsetTo();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDaylightOffsetTo(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String DSTRule{
      get{
        try
        {
          return obj.GetDaylightRule();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDaylightRule(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String DSTStart{
      get{
        try
        {
          return obj.GetDaylightStart();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetDaylightStart(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String LastModified{
      get{
        try
        {
          return obj.GetLastModified();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetLastModified(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    /// <summary>
    /// Mirrors the DST properties above, reaching the component's standard-time accessors instead
    /// of the daylight ones.
    /// </summary>
    [DefaultValue("")]
    public String StdName{
      get{
        try
        {
          return obj.GetStandardName();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetStandardName(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String StdOffsetFrom{
      get{
        try
        {
          return obj.GetStandardOffsetFrom();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetStandardOffsetFrom(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String StdOffsetTo{
      get{
        try
        {
          return obj.GetStandardOffsetTo();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetStandardOffsetTo(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String StdRule{
      get{
        try
        {
          return obj.GetStandardRule();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetStandardRule(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String StdStart{
      get{
        try
        {
          return obj.GetStandardStart();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetStandardStart(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    [DefaultValue("")]
    public String TimezoneId{
      get{
        try
        {
          // TimezoneId is backed by the component's Tzid accessor pair.
          return obj.GetTzid();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetTzid(value);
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
          return obj.GetUrl();
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set{
        try
        {
          obj.SetUrl(value);
        }
        catch(NativeException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    public void Dispose() {
      // A second Dispose does nothing because obj is then null; after Dispose, properties and
      // Clone must not be used. The IDisposable test leaves it to the component type whether there
      // is anything to release.
      if(obj != null && obj is System.IDisposable) ((System.IDisposable)obj).Dispose();
      obj = null;
    }
        public object Clone() {
          // Wraps the component's clone in a new CalTimezone instead of sharing obj with the
          // original.
          return new CalTimezone((TimeZoneComponent)obj.Clone());
        }
    /// <summary>
    /// EditorBrowsable(Never) hides this member from IntelliSense listings, but it can still be
    /// called.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps()
    {
      // Falls back to an empty array when the component does not implement IDescriptiveProps.
      if (obj is IDescriptiveProps) return ((IDescriptiveProps)obj).GetDescriptiveProps();
      else return new string[0];
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize()
    {
      // False when the component does not implement IDescriptiveProps; otherwise the component
      // decides.
      return ((obj is IDescriptiveProps) && ((IDescriptiveProps)obj).GetShouldSerialize());
    }
  }
}
