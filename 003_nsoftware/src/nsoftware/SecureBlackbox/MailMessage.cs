/*
 * Presents a Core.MimeMessage as a public mail message with string, boolean and priority
 * properties. Each accessor forwards to one Get or Set method of the core message and turns a
 * SecureBlackboxErrorBase thrown there into a SecureBlackboxException, leaving other exceptions
 * unchanged. The public constructor creates its own empty core message, while the internal one
 * wraps an existing core message by reference. Dispose releases and drops the core object, Clone
 * wraps the result of CloneObject, and the designer methods pass through to the core object when
 * it supports Core.IDesignerProperties.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using Core;




  public class MailMessage : System.ICloneable, IDisposable, IDesignerProperties {

    /// <summary>
    /// The single core message that all properties read and write; null after Dispose.
    /// </summary>
    private Core.MimeMessage obj;


    /// <summary>
    /// Gives the wrapper a core message of its own, so its properties can be used right away.
    /// </summary>
    public MailMessage() {
      obj = new Core.MimeMessage();
    }
    /// <summary>
    /// Keeps the given reference, not a copy, so changes made through this wrapper are seen by
    /// other holders of the same core message, and the other way round.
    /// </summary>
    internal MailMessage(Core.MimeMessage obj) {
      this.obj = obj;
    }

    /// <summary>
    /// Returns the wrapped core message itself, so code in this assembly can pass it on to core
    /// routines.
    /// </summary>
    internal Core.MimeMessage Unwrap() {
      return obj;
    }
    /// <summary>
    /// Read-only and taken from GetPartCount; with no setter, the count changes only through the
    /// core message.
    /// </summary>
    [DefaultValue(0)]
    public int AttachmentCount {
      get {
        // Core errors are rewrapped with the original handed to the SecureBlackboxException
        // constructor, so callers need catch only the public type; every accessor below uses the
        // same try and catch.
        try {
          return obj.GetPartCount();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue("")]
    public string Bcc {
      get {
        try {
          return obj.GetToText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      // Setters wrap errors the same way and do no checks of their own, so null or empty strings
      // reach the core message as given.
      set {
        try {
          obj.SetToText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string Cc {
      get {
        try {
          return obj.GetCcText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetCcText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string Comments {
      get {
        try {
          return obj.GetMessageId();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetMessageId(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    /// <summary>
    /// The date travels as a string in both directions; this wrapper does no parsing or formatting.
    /// </summary>
    [DefaultValue("")]
    public string Date {
      get {
        try {
          return obj.GetDate();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetDate(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    /// <summary>
    /// For boolean properties the DefaultValue of false, like the empty string for text properties,
    /// only tells the designer what counts as the default; the actual value always comes from the
    /// core message.
    /// </summary>
    [DefaultValue(false)]
    public bool DeliveryReceipt {
      get {
        try {
          return obj.GetIsFlagged();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetIsFlagged(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string From {
      get {
        try {
          return obj.GetBccText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetBccText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string HtmlText {
      get {
        try {
          return obj.GetSubject();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetSubject(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string ID {
      get {
        try {
          return obj.GetSender();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetSender(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string InReplyTo {
      get {
        try {
          return obj.GetTextBody();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetTextBody(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string Keywords {
      get {
        try {
          return obj.GetHtmlBody();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetHtmlBody(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    /// <summary>
    /// Has a getter only, so this value cannot be set through this class.
    /// </summary>
    [DefaultValue("")]
    public string Mailer {
      get {
        try {
          return obj.GetContentId();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      
    }

    
    [DefaultValue("")]
    public string PlainText {
      get {
        try {
          return obj.GetComments();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetComments(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    /// <summary>
    /// Priority crosses to the core message as a plain int: the getter casts the stored int to
    /// MailPriorities and the setter casts it back. Enum casts are unchecked, so an int with no
    /// matching member passes through in either direction; mpNormal is only the designer default.
    /// </summary>
    [DefaultValue(MailPriorities.mpNormal)]
    public MailPriorities Priority {
      get {
        try {
          return (MailPriorities)(obj.GetPriority());
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetPriority((int)value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue(false)]
    public bool ReadReceipt {
      get {
        try {
          return obj.GetRequestReadReceipt();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetRequestReadReceipt(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string References {
      get {
        try {
          return obj.GetInReplyTo();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetInReplyTo(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string ReplyTo {
      get {
        try {
          return obj.GetReplyToText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetReplyToText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string ReturnPath {
      get {
        try {
          return obj.GetReferences();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetReferences(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string Sender {
      get {
        try {
          return obj.GetFromText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetFromText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string SendTo {
      get {
        try {
          return obj.GetOtherRecipientsText();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetOtherRecipientsText(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    
    [DefaultValue("")]
    public string Subject {
      get {
        try {
          return obj.GetCharset();
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }

      }
      set {
        try {
          obj.SetCharset(value);
        } catch (SecureBlackboxErrorBase exc) {
          throw new SecureBlackboxException(exc);
        }


      }
    }

    


    /// <summary>
    /// Disposes the core message only if it implements IDisposable at run time, then clears the
    /// field; repeated calls find it null and skip the dispose.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable)
        ((IDisposable)obj).Dispose();

      obj = null;
    }

    /// <summary>
    /// Builds a new wrapper around the result of CloneObject; it needs obj, so it must be called
    /// before Dispose.
    /// </summary>
    public object Clone() {
      return new MailMessage((Core.MimeMessage)(obj.CloneObject()));
    }


    /// <summary>
    /// Hidden from IntelliSense; returns the core object's descriptive property names, or an empty
    /// array when the core object does not implement Core.IDesignerProperties, which includes the
    /// disposed state.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is Core.IDesignerProperties) 
        return ((Core.IDesignerProperties)obj).GetDescriptiveProps();

      return new string[0];
    }

    /// <summary>
    /// True only when the core object implements Core.IDesignerProperties and reports that it
    /// should be serialized; false after Dispose.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return (obj is Core.IDesignerProperties) && ((Core.IDesignerProperties)obj).GetShouldSerialize();
    }
  }

}
