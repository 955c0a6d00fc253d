/*
 * Wraps an XmlNamespace as a public XMLNamespace whose Prefix and URI can be read and written.
 * Every get and set forwards to the inner object and converts MailException into IPWorksException.
 * The two-argument constructor passes the URI and prefix straight through. The internal
 * constructor adopts an existing inner object, which Unwrap later returns to the list classes.
 */
using TlsHandshake;
using System.ComponentModel;
using System.Security.Permissions;

namespace nsoftware.async.IPWorks {
  public class XMLNamespace: System.IDisposable, System.ICloneable, IDescriptor {

    private XmlNamespace obj;

    public XMLNamespace()
    {
      obj = new XmlNamespace();
    }
    public XMLNamespace(string URI, string prefix)
    {
      obj = new XmlNamespace(URI, prefix);
    }

    internal XMLNamespace(XmlNamespace obj)
    {
      this.obj = obj;
    }

    internal XmlNamespace Unwrap() 
    {
      return this.obj;
    }

    //runtime properties
    //*prefix*//
    [DefaultValueAttribute("")]
    public string Prefix
    {
      get 
      { 
        try
        {
          return this.obj.GetPrefix();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      // Writes go to the shared inner object. A change made through one wrapper therefore shows
      // through every other wrapper around the same namespace, including ones read from a list.
      set 
      { 
        try
        {
          this.obj.SetPrefix(value);
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*URI*//
    [DefaultValueAttribute("")]
    public string URI
    {
      get 
      { 
        try
        {
          return this.obj.GetUri();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      set 
      { 
        try
        {
          this.obj.SetUri(value);
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }


    //methods
    /// <summary>
    /// Disposes the object
    /// </summary>	
    public void Dispose()
    {
      // Leaves the field null, so later property access or Clone throws NullReferenceException.
      if (this.obj != null && this.obj is System.IDisposable)
        ((System.IDisposable)this.obj).Dispose();
      this.obj = null;
    }

    public object Clone() {
      return new XMLNamespace((XmlNamespace)this.obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never) ]
    public string[] GetDescriptiveProps()
    {
      if(obj is IDescriptor) return ((IDescriptor)obj).GetDescriptiveProps();
      return new string[0];
    }

    [EditorBrowsable(EditorBrowsableState.Never) ]
    public bool GetShouldSerialize()
    {
      if (this.obj is IDescriptor) return ((IDescriptor)this.obj).GetShouldSerialize();
      else return false;
    }


  }
}
