using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Read-only view of one message summary; every core error is rethrown as
  /// SecureBlackboxException.
  /// </summary>
  public class IMAPMessageInfo : ICloneable, IDisposable, Core.IDesignerProperties {
    private Core.IMAPMessageCore obj;

    internal IMAPMessageInfo(Core.IMAPMessageCore obj) { this.obj = obj;}
    internal Core.IMAPMessageCore Unwrap() { return this.obj; }

    #region Properties
    [DefaultValue("")]
    public string Date
    {
      get {
        try {
          return obj.GetDateString();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int Flags
    {
      get {
        try {
          return obj.GetFlags();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string From
    {
      get {
        try {
          return obj.GetFrom();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string InternalDate
    {
      get {
        try {
          return obj.GetInternalDate();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    /// <summary>
    /// The core keeps 2 as the default priority, which this attribute takes to be mpNormal.
    /// </summary>
    [DefaultValue(MailPriorities.mpNormal)]
    public MailPriorities Priority
    {
      get {
        try {
          return (MailPriorities)obj.GetPriority();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string SentTo
    {
      get {
        try {
          return obj.GetTo();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public long Size
    {
      get {
        try {
          return obj.GetSize();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue("")]
    public string Subject
    {
      get {
        try {
          return obj.GetSubject();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }

    [DefaultValue(0)]
    public int UID
    {
      get {
        try {
          return obj.GetUid();
        }
        catch (Core.SecureBlackboxErrorBase ex) {
          throw new SecureBlackboxException(ex);
        }
      }
    }
    #endregion

    #region Methods
    public void Dispose() {
      // Setting obj to null makes a second Dispose do nothing, but any property read after Dispose
      // fails.
      if (obj != null && obj != null) obj.Dispose();
      obj = null;
    }

    public object Clone() { return new IMAPMessageInfo((Core.IMAPMessageCore)obj.CloneObject()); }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      if (obj is Core.IDesignerProperties) return ((Core.IDesignerProperties)obj).GetDescriptiveProps();
      return new string[] { };
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      return obj is Core.IDesignerProperties && ((Core.IDesignerProperties)obj).GetShouldSerialize();
    }
    #endregion
  }
}

namespace Core {
    /// <summary>
    /// Summary of one fetched message, filled from a fetch reply line by Load.
    /// </summary>
    public class IMAPMessageCore : CloneableItem {
      protected internal DateTime DateValue;
      protected internal int FlagsValue;
      protected internal StringNameValuePairCollection HeadersValue;
      protected internal string FromValue;
      protected internal DateTime InternalDateValue;
      protected internal long SequenceValue;
      protected internal int PriorityValue;
      protected internal string ToValue;
      protected internal long SizeValue;
      protected internal string SubjectValue;
      protected internal int UidValue;
 
      /// <summary>
      /// Priority resets to 2, not 0, and the headers collection is disposed, not just cleared.
      /// </summary>
      protected internal void ResetFields()  {
        DateValue = ValueUtilities.ZeroDate();
        FlagsValue = 0;
        FromValue = ValueUtilities.Empty();
        InternalDateValue = ValueUtilities.ZeroDate();
        SequenceValue = 0;
        PriorityValue = 2;
        ToValue = ValueUtilities.Empty();
        SizeValue = 0;
        SubjectValue = ValueUtilities.Empty();
        UidValue = 0;
        object headers = HeadersValue;
        ValueUtilities.DisposeAndNull(ref headers);
        HeadersValue = (StringNameValuePairCollection)headers;
      } // ResetFields()

      /// <summary>
      /// The name is compared without regard to case against stored names, which AddHeader
      /// upper-cases with dashes removed.
      /// </summary>
      protected internal bool ContainsHeader(string name) {
        int index;
        bool result = false;
        if (HeadersValue == null) return result;
        for (var i = 0; i <= HeadersValue.Count - 1; i++) {
          index = i;
          if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, HeadersValue.ItemAt(index).Name)) {
            result = true;
            return result;
          }
        }
        return result;
      } // ContainsHeader()

      /// <summary>
      /// Loads with an empty field list, so no extra headers are kept, only the fixed fields.
      /// </summary>
      protected internal void Load(SBIMAPClient.TElIMAPFetchResponseLine Source) {
        string[] fieldNames = null;
        SBUtils.__Global.SetLength(ref fieldNames, 0);
        Load(Source, fieldNames);
      } // Load()

      protected internal void Load(SBIMAPClient.TElIMAPFetchResponseLine Source, string[] FieldNames) {
        SBIMAPClient.TElIMAPFetchResponseItem item;
        int itemIndex, fieldIndex;
        string itemName, fieldName;
        SBMIME.TElMessageHeader header;
        SBMIME.TElMessageHeaderField field;
        SBMIME.TElMailAddressList addresses;
        string charset;
        // A null line clears every field, including the sequence number.
        if (Source == null) {
          ResetFields();
          return;
        }
        // The sequence number is set only on the first load, so a later load cannot overwrite a
        // number that DecrementSequence has already changed.
        if (SequenceValue == 0) SequenceValue = Source.ID;
        for (var i = 0; i <= Source.Count - 1; i++) {
          itemIndex = i;
          item = Source.Get(itemIndex);
          itemName = item.Name;
          if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "FLAGS")) FlagsValue = CommonHelpers.ConvertFlagsToInt(item.Flags);
          else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "INTERNALDATE")) InternalDateValue = item.DateTime;
          else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "RFC822.SIZE")) SizeValue = item.Number;
          else if (SBStrUtils.__Global.StringEqualsIgnoreCase(itemName, "UID")) UidValue = (int)item.Number;
          else if (SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER]", true) || SBStrUtils.__Global.StringStartsWith(itemName, "BODY[HEADER.FIELDS", true)) {
            // Both full-header and partial-header replies are parsed the same way, and the header
            // is disposed even if parsing throws.
            header = new SBMIME.TElMessageHeader();
            try {
              // UTF-8 is only the starting charset, passed by ref so Parse can change it.
              charset = "utf-8";
              header.Parse(SBUtils.__Global.AnsiStringOfString(item.RawValue), ref charset, false);
              // Address fields come first, so From and To are set from parsed address lists and
              // not from raw text.
              for (var j = 0; j <= header.MailAddressListCount - 1; j++) {
                fieldIndex = j;
                addresses = header.GetMailAddressList(fieldIndex);
                fieldName = addresses.FieldName;
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "From")) FromValue = CommonHelpers.FormatMailAddresses(addresses);
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "To")) ToValue = CommonHelpers.FormatMailAddresses(addresses);
                else if (ShouldIncludeField(fieldName, FieldNames)) AddHeader(fieldName, CommonHelpers.FormatMailAddresses(addresses));
              }
              // Date, Subject and X-Priority go to their own fields; the field list decides which
              // other fields are kept.
              for (var k = 0; k <= header.FieldsCount - 1; k++) {
                fieldIndex = k;
                field = header.GetField(fieldIndex);
                fieldName = field.Name;
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Date")) ParseDate(field.Value);
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "Subject")) SubjectValue = field.Value;
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(fieldName, "X-Priority")) ParsePriority(field.Value);
                else if (ShouldIncludeField(fieldName, FieldNames)) AddHeader(fieldName, CommonHelpers.FormatHeaderField(field));
              }
            }
            finally {
              object headerObj = header;
              ValueUtilities.DisposeAndNull(ref headerObj);
              header = (SBMIME.TElMessageHeader)headerObj;
            }
          }
        }
      }

      /// <summary>
      /// Decides whether an extra header is kept. A list holding only "*" keeps every field;
      /// otherwise the name must match an entry once dashes are removed, e.g. "X-Mailer" matches
      /// "XMAILER". Either way a name already stored is skipped, so the first value wins.
      /// </summary>
      protected internal bool ShouldIncludeField(string fieldName, string[] fieldNames) {
        int i, count;
        string normalizedName, candidate;
        bool result = false;
        string[] names = fieldNames;
        if (fieldNames != null) count = names.Length;
        else count = 0;
        if (count == 0) return result;
        normalizedName = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(fieldName, new string('-', 1), ""));
        if (count == 1 && fieldNames[0] == new string('*', 1)) {
          result = !ContainsHeader(normalizedName);
          return result;
        }
        if (fieldNames != null) {
          for (i = 0; i < fieldNames.Length; i++) {
            // Entries lose their dashes and are upper-cased, like the name they are compared to.
            candidate = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(fieldNames[i], new string('-', 1), ""));
            if (SBStrUtils.__Global.StringEquals(candidate, normalizedName)) {
              result = !ContainsHeader(normalizedName);
              return result;
            }
          }
        }
        return result;
      } // ShouldIncludeField()

      protected internal void AddHeader(string name, string value) {
        if (HeadersValue == null) HeadersValue = new StringNameValuePairCollection();
        // The name is stored without dashes and in upper case, so GetHeader must be asked with
        // that form.
        HeadersValue.AddPair(SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringReplace(name, new string('-', 1), "")), value);
      } // AddHeader()      

      public IMAPMessageCore() {
        HeadersValue = null;
        ResetFields();
      }

      public override void DisposeManaged() { base.DisposeManaged(); }

      /// <summary>
      /// A null source resets this object; a source of any other type throws.
      /// </summary>
      public override void CopyFrom(CloneableItem source) {
        if (source == null) {
          ResetFields();
          return;
        }
        if (!(source is IMAPMessageCore)) ValueUtilities.ThrowInvalidObjectType();
        base.CopyFrom(source);
        DateValue = SBDateUtils.__Global.DateTimeClone(((IMAPMessageCore)source).DateValue);
        FlagsValue = ((IMAPMessageCore)source).FlagsValue;
        FromValue = ((IMAPMessageCore)source).FromValue;
        InternalDateValue = SBDateUtils.__Global.DateTimeClone(((IMAPMessageCore)source).InternalDateValue);
        SequenceValue = ((IMAPMessageCore)source).SequenceValue;
        PriorityValue = ((IMAPMessageCore)source).PriorityValue;
        ToValue = ((IMAPMessageCore)source).ToValue;
        SizeValue = ((IMAPMessageCore)source).SizeValue;
        SubjectValue = ((IMAPMessageCore)source).SubjectValue;
        UidValue = ((IMAPMessageCore)source).UidValue;
        // Headers are copied into this object's own collection, never shared; if the source has
        // none, ours is disposed.
        if (HeadersValue == null) {
          if (((IMAPMessageCore)source).HeadersValue != null) {
            HeadersValue = new StringNameValuePairCollection();
            HeadersValue.CopyFrom(((IMAPMessageCore)source).HeadersValue);
          }
        }
        else if (((IMAPMessageCore)source).HeadersValue != null) HeadersValue.CopyFrom(((IMAPMessageCore)source).HeadersValue);
        else {
          object headers = HeadersValue;
          ValueUtilities.DisposeAndNull(ref headers);
          HeadersValue = (StringNameValuePairCollection)headers;
        }
      } // CopyFrom()

      public override CloneableItem NewInstance() {
        CloneableItem instance = new IMAPMessageCore();
        return instance;
      }

      /// <summary>
      /// Moves this message down by one when a message with a lower sequence number is removed,
      /// e.g. 7 becomes 6 after 3 is removed; a 0 value is never changed.
      /// </summary>
      public void DecrementSequence(long sequence) {
        if (SequenceValue > 0 && SequenceValue > sequence) SequenceValue = SequenceValue - 1;
      }

      public string GetHeader(string name) {
        string result;
        // "Priority" returns the mapped number, not the raw X-Priority text, e.g. "1" gives "4".
        if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "Priority")) result = SBStrUtils.__Global.IntToStr(PriorityValue);
        else if (HeadersValue == null) result = ValueUtilities.Empty();
        else result = HeadersValue.FindValue(name);
        return result;
      } // GetHeader()

      public void ParseDate(string value) { SBDateUtils.__Global.ParseRFC822TimeString(value, ref DateValue); }

      /// <summary>
      /// Maps the first word of X-Priority: 1→4, 2→3, 4→1, 5→0; 3, an empty value or anything else
      /// gives 2.
      /// </summary>
      public void ParsePriority(string value) {
        string[] parts;
        string first;
        PriorityValue = 2;
        if (ValueUtilities.IsNullOrEmptyString(value)) return;
        parts = SBStrUtils.__Global.StringSplit(value, ' ', true);
        if (parts == null || parts.Length == 0) return;
        first = parts[0];
        if (first == new string('1', 1)) PriorityValue = 4;
        else if (first == new string('2', 1)) PriorityValue = 3;
        else if (first == new string('4', 1)) PriorityValue = 1;
        else if (first == new string('5', 1)) PriorityValue = 0;
      } // ParsePriority()

      public string GetDateString() {
        string result = ValueUtilities.FormatDateTime(DateValue);
        return result;
      }

      public int GetFlags() {
        int result = FlagsValue;
        return result;
      }

      public string GetFrom() {
        string result = FromValue;
        return result;
      }

      public string GetInternalDate() {
        string result = ValueUtilities.FormatDateTime(InternalDateValue);
        return result;
      }

      public int GetPriority() {
        int result = PriorityValue;
        return result;
      }

      public string GetTo() {
        string result = ToValue;
        return result;
      }

      public long GetSize() {
        long result = SizeValue;
        return result;
      }

      public string GetSubject() {
        string result = SubjectValue;
        return result;
      }

      public int GetUid() {
        int result = UidValue;
        return result;
      }

      public string DateString {
        get {
          return GetDateString();
        }
      }

      public int Flags {
        get {
          return GetFlags();
        }
        set {
          FlagsValue = value;
        }
      }

      public string FromAddress {
        get {
          return GetFrom();
        }
      }

      public string InternalDateString {
        get {
          return GetInternalDate();
        }
      }

      public long SequenceNumber {
        get {
          return SequenceValue;
        }
      }

      public int Priority {
        get {
          return GetPriority();
        }
      }

      public string ToAddress {
        get {
          return GetTo();
        }
      }

      public long MessageSize {
        get {
          return GetSize();
        }
      }

      public string SubjectText {
        get {
          return GetSubject();
        }
      }

      public int Uid {
        get {
          return GetUid();
        }
      }

    } // IMAPMessageCore
} // Core
