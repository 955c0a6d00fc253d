/*
 * Exposes a Core.ImapMailboxState to callers as a set of read-only properties. Each getter
 * forwards to the matching Get method and turns a SecureBlackboxErrorBase into a
 * SecureBlackboxException, while other exceptions pass through unchanged. Instances are built only
 * inside the assembly around an existing state object. Dispose releases that object and drops it,
 * and Clone wraps the result of CloneObject in a new wrapper.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using Core;




  public class IMAPMailboxInfo : System.ICloneable, IDisposable, IDesignerProperties {

    /// <summary>
    /// The wrapped state; Dispose sets it to null, so the properties and Clone must be used before
    /// that.
    /// </summary>
    private Core.ImapMailboxState obj;

    /// <summary>
    /// Keeps the reference it is given rather than a copy, so later Load or Update calls on that
    /// state object show through this wrapper.
    /// </summary>
    internal IMAPMailboxInfo(Core.ImapMailboxState obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Hands back the same wrapped object to other code in the assembly.
    /// </summary>
    internal Core.ImapMailboxState Unwrap() {
      return obj;
    }
    /// <summary>
    /// DefaultValue only tells the designer and serializer what counts as the default; the value
    /// returned always comes from the wrapped state.
    /// </summary>
    [DefaultValue(0)]
    public int MessageFlags {
      get {
        // The core error is passed to the SecureBlackboxException constructor, so callers need
        // catch only the public type; every getter below follows the same pattern.
        try {
          return obj.GetMessageFlags();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetName();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int NextUID {
      get {
        try {
          return obj.GetNextUid();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int PermanentFlags {
      get {
        try {
          return obj.GetPermanentFlags();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(false)]
    public bool ReadOnly {
      get {
        try {
          return obj.GetReadOnly();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int RecentMessages {
      get {
        try {
          return obj.GetRecentMessages();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int TotalMessages {
      get {
        try {
          return obj.GetTotalMessages();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int UIDValidity {
      get {
        try {
          return obj.GetUidValidity();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue(0)]
    public int UnseenMessages {
      get {
        try {
          return obj.GetUnseenMessages();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    

    /// <summary>
    /// Disposes the wrapped object only if it implements IDisposable at run time, then drops the
    /// reference; a second call finds obj null and does nothing.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable)
        ((IDisposable)obj).Dispose();

      obj = null;
    }

    /// <summary>
    /// The new wrapper gets whatever CloneObject returns, cast to Core.ImapMailboxState.
    /// </summary>
    public object Clone() {
      return new IMAPMailboxInfo((Core.ImapMailboxState)(obj.CloneObject()));
    }


    /// <summary>
    /// Hidden from IntelliSense; returns the wrapped object's list when it implements
    /// Core.IDesignerProperties and an empty array otherwise, including after Dispose.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is Core.IDesignerProperties) 
        return ((Core.IDesignerProperties)obj).GetDescriptiveProps();

      return new string[0];
    }

    /// <summary>
    /// False unless the wrapped object implements Core.IDesignerProperties and itself reports true;
    /// a null obj also gives false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
    }
  }

}
