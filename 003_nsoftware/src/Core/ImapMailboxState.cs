/*
 * Holds a snapshot of an IMAP mailbox's status: its name, the message and permanent flag sets as
 * integers, the read-only state, the next UID, the UID validity and the total, recent and unseen
 * message counts. Load fills every status field from an SBIMAPClient.TElIMAPMailBoxState. Update
 * refreshes only the counters and UID values and leaves the flags and the read-only state as they
 * were. Reset zeroes the status fields but keeps the name, and the constructor falls back to it,
 * as does a null source for Load or CopyFrom. The Get methods back the public properties, while
 * CopyFrom and NewInstance are the CloneableItem overrides for a field-by-field copy and a blank
 * instance.
 */
namespace Core {
  using System;

  public class ImapMailboxState : CloneableItem {
    /// <summary>
    /// Message flags as one int, produced by CommonHelpers.ConvertFlagsToInt in Load; zero after
    /// Reset.
    /// </summary>
    protected internal int MessageFlagBits;
    protected internal string MailboxName;
    protected internal int NextUidValue;
    protected internal int PermanentFlagBits;
    /// <summary>
    /// True when the source reported the mailbox as not read-write; false after Reset, so a fresh
    /// instance reads as writable.
    /// </summary>
    protected internal bool IsReadOnlyFlag;
    protected internal int RecentCount;
    protected internal int TotalCount;
    protected internal int UidValidityValue;
    protected internal int UnseenCount;
    /// <summary>
    /// Zeroes every status field and clears the read-only flag but never touches MailboxName, so a
    /// reset mailbox keeps its name.
    /// </summary>
    protected internal void Reset() {
      
      this.MessageFlagBits = 0;
      this.NextUidValue = 0;
      this.PermanentFlagBits = 0;
      this.IsReadOnlyFlag = false;
      this.RecentCount = 0;
      this.TotalCount = 0;
      this.UidValidityValue = 0;
      this.UnseenCount = 0;
    }
    /// <summary>
    /// Takes the full server-side state; a null source resets the status fields rather than leaving
    /// stale values from an earlier load.
    /// </summary>
    protected internal void Load(SBIMAPClient.TElIMAPMailBoxState Source) {
      ImapMailboxState localThis = this;

      if (Source == null) {
        localThis.Reset();
        return;
      }

      // Both flag collections go through CommonHelpers.ConvertFlagsToInt and are cast to int
      // before being stored.
      localThis.MessageFlagBits = (int)(CommonHelpers.ConvertFlagsToInt(Source.Flags));
      localThis.NextUidValue = Source.NextUID;
      localThis.PermanentFlagBits = (int)(CommonHelpers.ConvertFlagsToInt(Source.PermanentFlags));
      // Stored inverted: a source with ReadWrite true gives IsReadOnlyFlag false, and ReadWrite
      // false gives true.
      localThis.IsReadOnlyFlag = !Source.ReadWrite;
      localThis.RecentCount = Source.RecentMessages;
      localThis.TotalCount = Source.TotalMessages;
      localThis.UidValidityValue = Source.UIDValidity;
      localThis.UnseenCount = Source.UnseenMessages;
      
    }
    /// <summary>
    /// Partial refresh that copies only the UID values and message counts, so flags and the
    /// read-only state from an earlier Load survive. Unlike Load, a null source leaves every field
    /// unchanged.
    /// </summary>
    protected internal void Update(SBIMAPClient.TElIMAPMailBoxState Source) {
      if (Source == null) {
        return;
      }

      this.NextUidValue = Source.NextUID;
      this.RecentCount = Source.RecentMessages;
      this.TotalCount = Source.TotalMessages;
      this.UidValidityValue = Source.UIDValidity;
      this.UnseenCount = Source.UnseenMessages;
      
      

      
    }
    /// <summary>
    /// The Set methods back the writable properties and store the value with no range check, so a
    /// negative count is kept as given until the next Load, Update, CopyFrom or Reset.
    /// </summary>
    protected internal void SetNextUid(int value) {
      this.NextUidValue = value;
    }
    protected internal void SetRecentMessages(int value) {
      this.RecentCount = value;
    }
    protected internal void SetTotalMessages(int value) {
      this.TotalCount = value;
    }
    protected internal void SetUidValidity(int value) {
      this.UidValidityValue = value;
    }
    protected internal void SetUnseenMessages(int value) {
      this.UnseenCount = value;
    }
    /// <summary>
    /// The name starts from ValueUtilities.Empty() and the status fields from Reset, so a new
    /// instance reads as zero counts, no flags and writable.
    /// </summary>
    public ImapMailboxState(): base() {
      ImapMailboxState localThis = this;

      localThis.MailboxName = ValueUtilities.Empty();

      localThis.Reset();
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the given name replaces the Empty()
    /// default after Reset has run.
    /// </summary>
    public ImapMailboxState(string name): this() {
      MailboxName = name;
    }

    public override void DisposeManaged() {
      
      base.DisposeManaged();
    }

    /// <summary>
    /// A null source resets the status fields and keeps this instance's name. A source of another
    /// type goes to ValueUtilities.ThrowInvalidObjectType before any field is copied. Otherwise
    /// base.CopyFrom runs first, then every field, the name included, is taken from the source.
    /// </summary>
    public override void CopyFrom(CloneableItem source) {
      
      ImapMailboxState localThis = this;

      if (source == null) {
        localThis.Reset();
        return;
      }

      if (!(source is ImapMailboxState))
        ValueUtilities.ThrowInvalidObjectType();

      base.CopyFrom(source);

      MessageFlagBits = ((ImapMailboxState)(source)).MessageFlagBits;
      MailboxName = ((ImapMailboxState)(source)).MailboxName;
      NextUidValue = ((ImapMailboxState)(source)).NextUidValue;
      PermanentFlagBits = ((ImapMailboxState)(source)).PermanentFlagBits;
      IsReadOnlyFlag = ((ImapMailboxState)(source)).IsReadOnlyFlag;
      RecentCount = ((ImapMailboxState)(source)).RecentCount;
      TotalCount = ((ImapMailboxState)(source)).TotalCount;
      UidValidityValue = ((ImapMailboxState)(source)).UidValidityValue;
      UnseenCount = ((ImapMailboxState)(source)).UnseenCount;
    }

    /// <summary>
    /// Returns a blank instance with the default name and zeroed status, not a copy of this one.
    /// </summary>
    public override CloneableItem NewInstance() {
      CloneableItem result = new ImapMailboxState();
      return result;
    }

    /// <summary>
    /// Each Get method returns its stored field unchanged; the properties below read through them.
    /// </summary>
    public int GetMessageFlags() {
      int result = MessageFlagBits;

      return result;
    }

    public string GetName() {
      string result = MailboxName;

      return result;
    }

    public int GetNextUid() {
      int result = NextUidValue;

      return result;
    }

    public int GetPermanentFlags() {
      int result = PermanentFlagBits;

      return result;
    }

    public bool GetReadOnly() {
      bool result = IsReadOnlyFlag;

      return result;
    }

    public int GetRecentMessages() {
      int result = RecentCount;

      return result;
    }

    public int GetTotalMessages() {
      int result = TotalCount;

      return result;
    }

    public int GetUidValidity() {
      int result = UidValidityValue;

      return result;
    }

    public int GetUnseenMessages() {
      int result = UnseenCount;

      return result;
    }









    /// <summary>
    /// MessageFlags, PermanentFlags and IsReadOnly have no setter; from outside they change only
    /// through Load, CopyFrom or Reset.
    /// </summary>
    public int MessageFlags {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetMessageFlags();
      }
      
    }

    
    /// <summary>
    /// The setter writes the field directly with no check, so null is stored as given and later
    /// returned by GetName.
    /// </summary>
    public string Name {
      get {
        ImapMailboxState localThis = this;

        return localThis.GetName();
      }
      set {
        MailboxName = value;
      }
    }

    
    /// <summary>
    /// The setters of this and the following count properties go through the Set methods; a later
    /// Load or Update overwrites what they wrote.
    /// </summary>
    public int NextUid {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetNextUid();
      }
      set {
        

        ImapMailboxState localThis = this;

        
        localThis.SetNextUid(value);
      }             
    }

    
    public int PermanentFlags {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetPermanentFlags();
      }
      
    }

    
    public bool IsReadOnly {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetReadOnly();
      }
      
    }

    
    public int RecentMessages {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetRecentMessages();
      }
      set {
        

        ImapMailboxState localThis = this;

        
        localThis.SetRecentMessages(value);
      }             
    }

    
    public int TotalMessages {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetTotalMessages();
      }
      set {
        

        ImapMailboxState localThis = this;

        
        localThis.SetTotalMessages(value);
      }             
    }

    
    public int UidValidity {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetUidValidity();
      }
      set {
        

        ImapMailboxState localThis = this;

        
        localThis.SetUidValidity(value);
      }             
    }

    
    public int UnseenMessages {
      get {
               
        ImapMailboxState localThis = this;

        
        return localThis.GetUnseenMessages();
      }
      set {
        

        ImapMailboxState localThis = this;

        
        localThis.SetUnseenMessages(value);
      }             
    }
  }
}
