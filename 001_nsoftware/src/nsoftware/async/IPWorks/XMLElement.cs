/*
 * Exposes an inner XmlNode as an XMLElement with four read-only string properties. Each property
 * forwards to one getter on the node and rethrows any MailException as IPWorksException. Clone
 * copies the node into a new wrapper and Dispose releases it. The descriptor methods defer to the
 * node when it implements IDescriptor.
 */
using TlsHandshake;
using System.ComponentModel;
using System.Security.Permissions;

namespace nsoftware.async.IPWorks {
  public class XMLElement: System.IDisposable, System.ICloneable, IDescriptor {

    private XmlNode obj;

    public XMLElement()
    {
      obj = new XmlNode();
    }

    /// <summary>
    /// Keeps the given node reference. Unwrap hands back that same object, which is how the list
    /// classes store and retrieve elements.
    /// </summary>
    internal XMLElement(XmlNode obj)
    {
      this.obj = obj;
    }

    internal XmlNode Unwrap() 
    {
      return this.obj;
    }

    //runtime properties
    //*name*//
    [DefaultValueAttribute("")]
    public string Name
    {
      get 
      { 
        try
        {
          return this.obj.GetName5();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*namespace*//
    [DefaultValueAttribute("")]
    public string Namespace
    {
      get 
      { 
        try
        {
          return this.obj.GetValue();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*prefix*//
    [DefaultValueAttribute("")]
    public string Prefix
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
    }

    //*xtext*//
    [DefaultValueAttribute("")]
    public string XText
    {
      get 
      { 
        try
        {
          return this.obj.GetContent();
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
      // Afterwards the field is null, so any later property read or Clone throws
      // NullReferenceException. The MailException handlers do not catch it.
      if (this.obj != null && this.obj is System.IDisposable)
        ((System.IDisposable)this.obj).Dispose();
      this.obj = null;
    }

    public object Clone() {
      return new XMLElement((XmlNode)this.obj.Clone());
    }

    [EditorBrowsable(EditorBrowsableState.Never) ]
    public string[] GetDescriptiveProps()
    {
      // A node that is not a descriptor reports an empty property list.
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
