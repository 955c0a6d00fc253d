/*
 * Wraps a NamedTag to expose a recipient's address, name, options and type as read-write
 * properties. Each getter and setter delegates to one fixed inner method and turns any
 * MailException into IPWorksException. Public constructors build a new NamedTag from an optional
 * address and type. The internal one adopts an existing tag, which is how MessageRecipientList
 * wraps its stored items, and Unwrap returns that same tag. RecipientType is kept inside as an int
 * rank and cast to and from EmailRecipientTypes.
 */
using System;
using System.ComponentModel;

using TlsHandshake;
namespace nsoftware.async.IPWorks {
  public class MessageRecipient: IDisposable, ICloneable, TlsHandshake.IDescriptor{
    /// <summary>
    /// The wrapped tag. A constructor sets it and only Dispose clears it.
    /// </summary>
    private NamedTag obj;

    public MessageRecipient() {
      obj = new NamedTag();
    }

    public MessageRecipient(string address) {
      obj = new NamedTag(address);
    }

    /// <summary>
    /// The type is handed to NamedTag as a raw int, with no check against the EmailRecipientTypes
    /// members here.
    /// </summary>
    public MessageRecipient(string address, int recipientType) {
      obj = new NamedTag(address, recipientType);
    }

    internal MessageRecipient(NamedTag obj) {
        // Stores the caller's reference, so this wrapper and the list holding the tag share its
        // state.
        this.obj = obj;
    }

    internal NamedTag Unwrap() {
        return (NamedTag) obj;
    }

    /// <summary>
    ///   The email address of the recipient.
    /// </summary>
    [DefaultValue("")]
    public string Address {
      get {
        try {
          return obj.GetText();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetText(value);
        }
        catch (MailException ex) {
          // Setters convert MailException just as getters do, so a value the inner tag rejects
          // surfaces as IPWorksException.
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   The full name of the email recipient.
    /// </summary>
    [DefaultValue("")]
    public string Name {
      get {
        try {
          return obj.GetKey();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetKey(value);
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   Email recipient options.
    /// </summary>
    [DefaultValue("")]
    public string Options {
      get {
        try {
          return obj.GetUrl();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
      set {
        try {
          obj.SetUrl(value);
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    /// <summary>
    ///   How to categorize the recipient.
    /// </summary>
    [DefaultValue(EmailRecipientTypes.rtTo)]
    public EmailRecipientTypes RecipientType {
      get {
        try {
          // An enum cast does not validate, so a rank with no named EmailRecipientTypes member
          // comes back as an unnamed enum value.
          return (EmailRecipientTypes) obj.GetRank();
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
      set {
        try {
          // The enum's underlying int value is what the inner tag stores.
          obj.SetRank((int) value);
        }
        catch (MailException ex) {
          throw new IPWorks.IPWorksException(ex);
        }
      }
    }

    public void Dispose() {
        if (obj != null && obj is IDisposable) {
            ((IDisposable)obj).Dispose();
        }
        // The field is cleared whether or not the tag is disposable, so the instance is not meant
        // to be used afterwards.
        obj = null;
    }

      /// <summary>
      ///   Deep copy this object.
      /// </summary>
      public object Clone() {
          // The new wrapper holds the result of NamedTag.Clone rather than this instance's tag.
          return new MessageRecipient((NamedTag) obj.Clone());
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public string[] GetDescriptiveProps() {
          IDescriptor o = obj as IDescriptor;
          // Falls back to an empty array when the inner tag is not an IDescriptor.
          // GetShouldSerialize below returns false in that case.
          return (o != null) ? o.GetDescriptiveProps() : new string[]{};
      }

      [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
      public bool GetShouldSerialize() {
          IDescriptor o = obj as IDescriptor;
          return (o != null) && o.GetShouldSerialize();
      }
  }
}
