/*
 * Presents an inner RosterItem as an XMPPBuddy. Group, Id, NickName, RealName and Subscription are
 * read from the item, and NickName is also writable. Every accessor forwards to one call on the
 * item and rethrows MailException as IPWorksException. Clone copies the item into a new wrapper
 * and Dispose releases it. The descriptor methods defer to the item when it implements
 * IDescriptor.
 */
using TlsHandshake;
using System.ComponentModel;
using System.Security.Permissions;

namespace nsoftware.async.IPWorks {
  public class XMPPBuddy: System.IDisposable, System.ICloneable, IDescriptor {

    private RosterItem obj;

    public XMPPBuddy()
    {
      obj = new RosterItem();
    }

    /// <summary>
    /// Adopts the given item without copying it. Unwrap returns that same reference.
    /// </summary>
    internal XMPPBuddy(RosterItem obj)
    {
      this.obj = obj;
    }

    internal RosterItem Unwrap() 
    {
      return this.obj;
    }

    //runtime properties
    //*group*//
    [DefaultValueAttribute("")]
    public string Group
    {
      get 
      { 
        try
        {
          return this.obj.GetNickname();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*id*//
    [DefaultValueAttribute("")]
    public string Id
    {
      get 
      { 
        try
        {
          return this.obj.GetUserName();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*nickName*//
    [DefaultValueAttribute("")]
    public string NickName
    {
      get 
      { 
        try
        {
          return this.obj.GetDescription();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
      // Only NickName has a setter. The new text goes to the shared item, so other wrappers around
      // that item see the change.
      set 
      { 
        try
        {
          this.obj.SetDescription(value);
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }

    //*realName*//
    [DefaultValueAttribute("")]
    public string RealName
    {
      get 
      { 
        try
        {
          return this.obj.GetStatusMessage();
        }
        catch (MailException ex)
        {
          throw new IPWorksException(ex);
        }
      }
    }


    //*subscription*//
    [DefaultValueAttribute(XMPPBuddySubscriptions.stNone)]
    public XMPPBuddySubscriptions Subscription
    {
      get 
      { 
        try
        {
          // The item's number is cast straight to the enum with no range check. A value matching
          // no named member comes back as an unnamed XMPPBuddySubscriptions value rather than
          // throwing.
          return (XMPPBuddySubscriptions)this.obj.GetPriority();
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
      // Afterwards the field is null, so later accessors and Clone throw NullReferenceException,
      // which the MailException handlers do not catch.
      if (this.obj != null && this.obj is System.IDisposable)
        ((System.IDisposable)this.obj).Dispose();
      this.obj = null;
    }

    public object Clone() {
      return new XMPPBuddy((RosterItem)this.obj.Clone());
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
