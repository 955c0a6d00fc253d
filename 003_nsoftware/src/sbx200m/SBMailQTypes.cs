/*
 * Defines mail data objects for single addresses, attachments, whole messages and signing or
 * encryption settings, each paired with a list type built on ll. Every item class follows one
 * pattern. Reset puts fields at their defaults, the constructor calls it, MS calls Reset before
 * base.MS, and Wp copies every field from another instance of the same class or resets when given
 * null. MailMessageItem keeps its address lists, attachment list and sender for its whole life:
 * its setters hand incoming data to Wn or Wp on those instances instead of replacing the fields.
 * Its string setters parse header text into the lists, and its getters format the lists back into
 * text. Setters that validate (addresses, priority, algorithms, signature format) call lj.H on
 * input they reject.
 */
namespace sbx200m {

  /// <summary>
  /// A single mail address with an optional display name and group. The string setters wrap WQp.L
  /// (address) or WQp.J (names) in StringTrim on both sides.
  /// </summary>
  public class MailAddressItem : le {
    protected internal string address;
    protected internal string displayName;
    protected internal string groupName;

    /// <summary>
    /// Also used by both constructors, by MS and Wp(null), and by MailMessageItem to clear its
    /// sender in place.
    /// </summary>
    protected internal void Reset() {
      address = lj.I();
      displayName = lj.I();
      groupName = lj.I();
    }

    /// <summary>
    /// A null source resets this item instead of copying. A source of any other type goes to lj.L
    /// before the cast.
    /// </summary>
    public override void Wp(le source) {
      if (source == null) {
        Reset();
        return;
      }

      if (!(source is MailAddressItem)) lj.L();
      MailAddressItem other = source as MailAddressItem;
      address = other.address;
      displayName = other.displayName;
      groupName = other.groupName;
    }

    public override le Mp() => new MailAddressItem();

    public MailAddressItem() {
      Reset();
    }

    /// <summary>
    /// Assigns the field directly, so unlike SetAddress there is no lj.MA check here. Any input
    /// still produces an item.
    /// </summary>
    public MailAddressItem(string mailAddress) {
      Reset();
      address = SBStrUtils.__Global.StringTrim(WQp.L(SBStrUtils.__Global.StringTrim(mailAddress)));
    }

    /// <summary>
    /// Applies the same normalization as SetDisplayName and SetAddress, but without SetAddress's
    /// check.
    /// </summary>
    public MailAddressItem(string name, string mailAddress) {
      Reset();
      displayName = SBStrUtils.__Global.StringTrim(WQp.J(SBStrUtils.__Global.StringTrim(name)));
      address = SBStrUtils.__Global.StringTrim(WQp.L(SBStrUtils.__Global.StringTrim(mailAddress)));
    }

    public override void MS() {
      Reset();
      base.MS();
    }

    /// <summary>
    /// GroupName plays no part. An item with only a group set still counts as empty, and
    /// FormatAddress then yields lj.I() for it.
    /// </summary>
    public bool IsEmpty() => lj.MA(address) && lj.MA(displayName);

    public string GetAddress() => address;

    public string GetDisplayName() => displayName;

    public string GetGroupName() => groupName;

    /// <summary>
    /// The check runs on the normalized value, not the raw one. When lj.MA is true for it, lj.H
    /// gets code 1048577 before the field is written.
    /// </summary>
    public void SetAddress(string value) {
      string normalized = SBStrUtils.__Global.StringTrim(WQp.L(SBStrUtils.__Global.StringTrim(value)));
      if (lj.MA(normalized)) lj.H(1048577, "A mail address is required");
      address = normalized;
    }

    /// <summary>
    /// Names use WQp.J rather than WQp.L and skip any check, so any value is accepted.
    /// </summary>
    public void SetDisplayName(string value) => displayName = SBStrUtils.__Global.StringTrim(WQp.J(SBStrUtils.__Global.StringTrim(value)));

    public void SetGroupName(string value) => groupName = SBStrUtils.__Global.StringTrim(WQp.J(SBStrUtils.__Global.StringTrim(value)));

    public string Address {
      get => GetAddress();
      set => SetAddress(value);
    }

    public string DisplayName {
      get => GetDisplayName();
      set => SetDisplayName(value);
    }

    public string GroupName {
      get => GetGroupName();
      set => SetGroupName(value);
    }
  }

  /// <summary>
  /// Mn returns a fresh empty list of this type and Mt a fresh item. GetItem casts whatever H
  /// returns for the index.
  /// </summary>
  public class MailAddressItemList : ll, System.Collections.IList {
    protected internal MailAddressItem GetItem(int index) => (MailAddressItem)H(index);

    public override ll Mn() => new MailAddressItemList();

    public override le Mt() => new MailAddressItem();

    public MailAddressItemList() {
    }

    public override void MS() => base.MS();

    /// <summary>
    /// A read-only typed accessor. The explicit cast in GetItem throws InvalidCastException if a
    /// stored entry is some other type.
    /// </summary>
    public MailAddressItem this[int index] => GetItem(index);
  }

  /// <summary>
  /// One attachment or inline image: raw bytes, a MIME type split into contentType and subType,
  /// file metadata, and three dates. The dates are stored as DateTime but set and read as text
  /// through lj.MO and lj.MG.
  /// </summary>
  public class MailAttachmentItem : le {
    protected internal string subType;
    protected internal string contentType;
    protected internal System.DateTime creationDate;
    protected internal byte[] data;
    protected internal string description;
    protected internal string fileName;
    protected internal string contentId;
    protected internal bool inline;
    protected internal System.DateTime modificationDate;
    protected internal System.DateTime readDate;
    /// <summary>
    /// -1 after Reset. Only SetFileData, SetSize and the Size property change it, so SetData leaves
    /// it as it was.
    /// </summary>
    protected internal long size;

    protected internal void Reset() {
      subType = lj.I();
      contentType = lj.I();
      creationDate = lj.s();
      data = lj.g();
      description = lj.I();
      fileName = lj.I();
      contentId = lj.I();
      inline = false;
      modificationDate = lj.s();
      readDate = lj.s();
      size = -1L;
    }

    /// <summary>
    /// Stores content as given, without lj.Dh, and derives size from it: 2048 bytes gives 2048,
    /// null gives 0. The file name is lj.DM applied to the full path.
    /// </summary>
    protected internal void SetFileData(string path, byte[] content) {
      fileName = lj.DM(path);
      data = content;
      size = data != null ? data.Length : 0;
    }

    /// <summary>
    /// Dates go through DateTimeClone and data through lj.Dh. Strings, inline and size are assigned
    /// directly.
    /// </summary>
    public override void Wp(le source) {
      if (source == null) {
        Reset();
        return;
      }

      if (!(source is MailAttachmentItem)) lj.L();
      MailAttachmentItem other = source as MailAttachmentItem;
      subType = other.subType;
      contentType = other.contentType;
      creationDate = SBUtils.__Global.DateTimeClone(other.creationDate);
      data = lj.Dh(other.data);
      description = other.description;
      fileName = other.fileName;
      contentId = other.contentId;
      inline = other.inline;
      modificationDate = SBUtils.__Global.DateTimeClone(other.modificationDate);
      readDate = SBUtils.__Global.DateTimeClone(other.readDate);
      size = other.size;
    }

    public override le Mp() => new MailAttachmentItem();

    public MailAttachmentItem() {
      Reset();
    }

    public MailAttachmentItem(bool isInline) {
      Reset();
      inline = isInline;
    }

    /// <summary>
    /// Goes through SetMimeType, so a two-part type fills subType as well.
    /// </summary>
    public MailAttachmentItem(string mimeType) {
      Reset();
      SetMimeType(mimeType);
    }

    public override void MS() {
      Reset();
      base.MS();
    }

    public bool IsInline() => inline;

    public string GetSubType() => subType;

    public string GetContentType() => contentType;

    public string GetCreationDate() => lj.MG(creationDate);

    public byte[] GetData() => data;

    public string GetDescription() => description;

    public string GetFileName() => fileName;

    public string GetContentId() => contentId;

    public string GetModificationDate() => lj.MG(modificationDate);

    public string GetReadDate() => lj.MG(readDate);

    public long GetSize() => size;

    public void SetSubType(string value) => subType = value;

    /// <summary>
    /// When StringSplit on '/' yields exactly two parts, for example {"image","png"}, contentType
    /// becomes "image" and subType "png". Any other count, including 0 for a null result, stores
    /// the whole string as contentType and leaves subType unchanged.
    /// </summary>
    public void SetMimeType(string mimeType) {
      string[] parts = SBStrUtils.__Global.StringSplit(mimeType, '/');
      int partCount = parts != null ? parts.Length : 0;
      if (partCount == 2) {
        contentType = parts[0];
        subType = parts[1];
      } else contentType = mimeType;
    }

    /// <summary>
    /// Parsing is left to lj.MO. GetCreationDate turns the stored DateTime back into text with
    /// lj.MG.
    /// </summary>
    public void SetCreationDate(string value) => creationDate = lj.MO(value);

    public void SetData(byte[] value) => data = lj.Dh(value);

    public void SetDescription(string value) => description = value;

    public void SetFileName(string value) => fileName = value;

    public void SetContentId(string value) => contentId = value;

    public void SetModificationDate(string value) => modificationDate = lj.MO(value);

    public void SetReadDate(string value) => readDate = lj.MO(value);

    public void SetSize(long value) => size = value;

    public string SubType {
      get => GetSubType();
      set => SetSubType(value);
    }

    /// <summary>
    /// The setter goes through SetMimeType, so assigning a two-part type changes SubType too, while
    /// the getter returns only the first part.
    /// </summary>
    public string ContentType {
      get => GetContentType();
      set => SetMimeType(value);
    }

    /// <summary>
    /// A write-only string form. The stored value is read back through CreationDateTime or
    /// GetCreationDate.
    /// </summary>
    public string CreationDate {
      set => SetCreationDate(value);
    }

    public System.DateTime CreationDateTime => creationDate;

    public byte[] Data {
      get => GetData();
      set => SetData(value);
    }

    public string Description {
      get => GetDescription();
      set => SetDescription(value);
    }

    public string FileName {
      get => GetFileName();
      set => SetFileName(value);
    }

    public string ContentId {
      get => GetContentId();
      set => SetContentId(value);
    }

    public string ModificationDate {
      set => SetModificationDate(value);
    }

    public System.DateTime ModificationDateTime => modificationDate;

    public string ReadDate {
      set => SetReadDate(value);
    }

    public System.DateTime ReadDateTime => readDate;

    public long Size {
      get => GetSize();
      set => SetSize(value);
    }
  }

  /// <summary>
  /// There is no public typed indexer here. MailMessageItem reaches items through the protected
  /// internal GetItem.
  /// </summary>
  public class MailAttachmentItemList : ll, System.Collections.IList {
    protected internal MailAttachmentItem GetItem(int index) => (MailAttachmentItem)H(index);

    public override ll Mn() => new MailAttachmentItemList();

    public override le Mt() => new MailAttachmentItem();

    public MailAttachmentItemList() {
    }

    public override void MS() => base.MS();
  }

  /// <summary>
  /// A whole message: header strings, plain and HTML body text, priority, receipt flags, address
  /// lists, sender and attachments. The list and sender fields are created once in the constructor.
  /// Reset and the setters only clear them or pass data into them, never swap them.
  /// </summary>
  public class MailMessageItem : le {
    protected internal MailAttachmentItemList attachments;
    protected internal MailAddressItemList bccList;
    protected internal MailAddressItemList ccList;
    protected internal string comments;
    protected internal System.DateTime date;
    /// <summary>
    /// dateSet and messageIdSet become true when SetDate or SetMessageId runs, and Reset clears
    /// them. The DateSet and MessageIdSet properties also let callers set them directly.
    /// </summary>
    protected internal bool dateSet;
    protected internal bool deliveryReceipt;
    protected internal MailAddressItemList fromList;
    protected internal string htmlText;
    protected internal string messageId;
    protected internal bool messageIdSet;
    protected internal string inReplyTo;
    protected internal string keywords;
    protected internal string mailer;
    protected internal lM otherHeaders;
    protected internal string plainText;
    /// <summary>
    /// Limited to 0 through 4 by SetPriority. Reset sets 2.
    /// </summary>
    protected internal int priority;
    protected internal bool readReceipt;
    protected internal string references;
    protected internal MailAddressItemList replyToList;
    protected internal string returnPath;
    protected internal MailAddressItem senderAddress;
    protected internal MailAddressItemList sendToList;
    protected internal string subject;

    /// <summary>
    /// If the assignment throws, the new item goes to lj.MY and the exception is rethrown, so
    /// nothing is added. Size stays -1 here, unlike in AddAttachmentFile and AddImage.
    /// </summary>
    protected internal int AddAttachmentData(byte[] content) {
      MailAttachmentItem attachment = new MailAttachmentItem();
      try {
        attachment.Data = content;
      } catch (System.Exception) {
        object temp = attachment;
        lj.MY(ref temp);
        throw;
      }

      return attachments.d(attachment);
    }

    /// <summary>
    /// Reads the whole stream opened by el.U before creating the attachment. The finally block
    /// hands the stream to lj.MY whether or not the read throws. FileName and Size then come from
    /// SetFileData.
    /// </summary>
    protected internal int AddAttachmentFile(string path) {
      System.IO.Stream stream = el.U(path);
      byte[] content;
      try {
        content = SBStreams.__Global.StreamReadAll(stream);
      } finally {
        object temp = stream;
        lj.MY(ref temp);
      }

      MailAttachmentItem attachment = new MailAttachmentItem();
      try {
        attachment.SetFileData(path, content);
      } catch (System.Exception) {
        object temp = attachment;
        lj.MY(ref temp);
        throw;
      }

      return attachments.d(attachment);
    }

    /// <summary>
    /// Creates an inline item, so HasImages counts it and HasAttachments skips it. Size is set
    /// explicitly because the Data setter leaves it alone. "image" passes through SetMimeType.
    /// </summary>
    protected internal int AddImage(string imageContentId, byte[] content) {
      MailAttachmentItem image = new MailAttachmentItem(true);
      try {
        image.ContentId = imageContentId;
        image.Data = content;
        image.Size = content != null ? content.Length : 0;
        image.ContentType = "image";
      } catch (System.Exception) {
        object temp = image;
        lj.MY(ref temp);
        throw;
      }

      return attachments.d(image);
    }

    /// <summary>
    /// Clears every collection in place, so all of them must already exist. The constructor
    /// allocates them before calling this, and MS calls this before handing them to lj.MY.
    /// </summary>
    protected internal void Reset() {
      comments = lj.I();
      date = lj.s();
      dateSet = false;
      deliveryReceipt = false;
      htmlText = lj.I();
      messageId = lj.I();
      messageIdSet = false;
      inReplyTo = lj.I();
      keywords = lj.I();
      mailer = lj.I();
      plainText = lj.I();
      priority = 2;
      readReceipt = false;
      references = lj.I();
      returnPath = lj.I();
      subject = lj.I();
      attachments.Clear();
      bccList.Clear();
      ccList.Clear();
      fromList.Clear();
      otherHeaders.Clear();
      replyToList.Clear();
      senderAddress.Reset();
      sendToList.Clear();
    }

    /// <summary>
    /// Returns the bare address when lj.MA is true for DisplayName. Otherwise it quotes the name:
    /// display name N and address A give "N" &lt;A&gt;. GroupName is ignored.
    /// </summary>
    protected internal string FormatAddress(MailAddressItem item) {
      if (item == null || item.IsEmpty()) return lj.I();
      if (lj.MA(item.DisplayName)) return item.Address;
      return "\"" + item.DisplayName + "\" <" + item.Address + ">";
    }

    /// <summary>
    /// Groups items by GroupName, then writes each group in turn. Named groups are written as
    /// "Name": members; and the groups are joined with ", ".
    /// </summary>
    protected internal string FormatAddressList(MailAddressItemList list) {
      string result = lj.I();
      if (list == null) return result;
      // Maps each group name to an ArrayList of its members. The entry seeded with "" at index 0
      // collects items whose GroupName matches it, so they come out first, followed by other
      // groups in order of first appearance.
      SBStringList.TElStringList groups = new SBStringList.TElStringList();
      try {
        groups.CaseSensitive = false;
        groups.AddObject("", new System.Collections.ArrayList());
        int addressCount = list.get_Count();
        for (int i = 0; i < addressCount; i++) {
          MailAddressItem item = list.GetItem(i);
          int groupIndex = groups.IndexOf(item.GroupName);
          System.Collections.ArrayList members;
          if (groupIndex >= 0) members = groups.get_Objects(groupIndex) as System.Collections.ArrayList; else {
            members = new System.Collections.ArrayList();
            groups.AddObject(item.GroupName, members);
          }

          members.Add(item);
        }

        int groupCount = groups.Count;
        // Worked trace, taking lj.MA as false for each written piece: an ungrouped X plus Y and Z
        // in group G build X, "G": Y, Z; where X, Y and Z are their FormatAddress strings.
        for (int i = 0; i < groupCount; i++) {
          if (!lj.MA(result)) result += ", ";
          string groupName = groups[i];
          bool isGroup = !lj.MA(groupName);
          if (isGroup) result = string.Concat(result, "\"", groupName, "\": ");
          System.Collections.ArrayList members = groups.get_Objects(i) as System.Collections.ArrayList;
          string line = lj.I();
          int memberCount = members.Count;
          for (int k = 0; k < memberCount; k++) {
            if (!lj.MA(line)) line += ", ";
            line += FormatAddress(members[k] as MailAddressItem);
          }

          // The member list is detached from groups before lj.MY receives it.
          groups.set_Objects(i, null);
          object temp = members;
          lj.MY(ref temp);
          result += line;
          if (isGroup) result += ";";
        }
      } finally {
        object temp = groups;
        lj.MY(ref temp);
      }

      return result;
    }

    /// <summary>
    /// If parser.U rejects the text, lj.H gets code 1048577. Otherwise the parser's Alias and
    /// Address go through the target's setters, so SetAddress normalizes and checks the address
    /// again.
    /// </summary>
    protected internal void ParseAddress(string text, MailAddressItem target) {
      WWt parser = new WWt();
      try {
        if (!parser.U(text)) lj.H(1048577, "Invalid mail address");
        target.DisplayName = parser.Alias;
        target.Address = parser.Address;
      } finally {
        object temp = parser;
        lj.MY(ref temp);
      }
    }

    /// <summary>
    /// Only Parse results 0 and 1 pass. Clear comes after that check, so target is untouched until
    /// the text has passed it. Ungrouped addresses are appended first, then each group's members
    /// tagged with the group name, the same ordering FormatAddressList writes.
    /// </summary>
    protected internal void ParseAddressList(string text, MailAddressItemList target) {
      SBMIME.TElMailAddressList parsed = new SBMIME.TElMailAddressList();
      try {
        int parseResult = parsed.Parse(text);
        if (parseResult != 0 && parseResult != 1) lj.H(1048577, "Invalid mail address");
        target.Clear();
        int addressCount = parsed.Count;
        for (int i = 0; i < addressCount; i++) {
          SBMIME.TElMailAddress source = parsed.GetAddress(i);
          // The constructor normalizes the address without SetAddress's check, while DisplayName
          // goes through its setter.
          MailAddressItem item = new MailAddressItem(source.Address);
          item.DisplayName = source.Alias;
          target.d(item);
        }

        int groupCount = parsed.GroupsCount;
        for (int i = 0; i < groupCount; i++) {
          SBMIME.TElMailAddressGroup group = parsed.GetGroup(i);
          int memberCount = group.AddressesCount;
          for (int k = 0; k < memberCount; k++) {
            SBMIME.TElMailAddress source = group[k];
            MailAddressItem item = new MailAddressItem(source.Address);
            item.DisplayName = source.Alias;
            item.GroupName = group.Name;
            target.d(item);
          }
        }
      } finally {
        object temp = parsed;
        lj.MY(ref temp);
      }
    }

    public override le Mp() => new MailMessageItem();

    /// <summary>
    /// The collections are allocated before Reset, because Reset calls Clear or Reset on each of
    /// them.
    /// </summary>
    public MailMessageItem() {
      attachments = new MailAttachmentItemList();
      bccList = new MailAddressItemList();
      ccList = new MailAddressItemList();
      fromList = new MailAddressItemList();
      otherHeaders = new lM();
      replyToList = new MailAddressItemList();
      senderAddress = new MailAddressItem();
      sendToList = new MailAddressItemList();
      Reset();
    }

    /// <summary>
    /// Reset must run first, while every collection still exists. Each owned object is then passed
    /// by reference to lj.MY, and the field takes back whatever temp holds afterwards, before
    /// base.MS runs.
    /// </summary>
    public override void MS() {
      Reset();
      object temp = sendToList;
      lj.MY(ref temp);
      sendToList = (MailAddressItemList)temp;
      temp = senderAddress;
      lj.MY(ref temp);
      senderAddress = (MailAddressItem)temp;
      temp = replyToList;
      lj.MY(ref temp);
      replyToList = (MailAddressItemList)temp;
      temp = otherHeaders;
      lj.MY(ref temp);
      otherHeaders = (lM)temp;
      temp = fromList;
      lj.MY(ref temp);
      fromList = (MailAddressItemList)temp;
      temp = ccList;
      lj.MY(ref temp);
      ccList = (MailAddressItemList)temp;
      temp = bccList;
      lj.MY(ref temp);
      bccList = (MailAddressItemList)temp;
      temp = attachments;
      lj.MY(ref temp);
      attachments = (MailAttachmentItemList)temp;
      base.MS();
    }

    /// <summary>
    /// Scalars are assigned directly and the date is cloned. The lists and the sender go through
    /// their setters, so this message keeps its own instances and hands the other's collections to
    /// Wn, or to Wp for the sender.
    /// </summary>
    public override void Wp(le source) {
      if (source == null) {
        Reset();
        return;
      }

      if (!(source is MailMessageItem)) lj.L();
      base.Wp(source);
      MailMessageItem other = source as MailMessageItem;
      comments = other.comments;
      date = SBUtils.__Global.DateTimeClone(other.date);
      dateSet = other.dateSet;
      deliveryReceipt = other.deliveryReceipt;
      htmlText = other.htmlText;
      messageId = other.messageId;
      messageIdSet = other.messageIdSet;
      inReplyTo = other.inReplyTo;
      keywords = other.keywords;
      mailer = other.mailer;
      plainText = other.plainText;
      priority = other.priority;
      readReceipt = other.readReceipt;
      references = other.references;
      returnPath = other.returnPath;
      subject = other.subject;
      SetAttachments(other.attachments);
      SetBccList(other.bccList);
      SetCcList(other.ccList);
      SetFromList(other.fromList);
      SetOtherHeaders(other.otherHeaders);
      SetReplyToList(other.replyToList);
      SetSenderAddress(other.senderAddress);
      SetSendToList(other.sendToList);
    }

    public int GetAttachmentCount() => attachments.get_Count();

    /// <summary>
    /// The address getters rebuild header text from the lists on every call. Edits made through
    /// BccAddresses and the similar properties therefore show up here.
    /// </summary>
    public string GetBcc() => FormatAddressList(bccList);

    public string GetCc() => FormatAddressList(ccList);

    public string GetComments() => comments;

    public string GetDate() => lj.MG(date);

    public bool GetDeliveryReceipt() => deliveryReceipt;

    public string GetFrom() => FormatAddressList(fromList);

    public string GetHtmlText() => htmlText;

    public string GetMessageId() => messageId;

    public string GetInReplyTo() => inReplyTo;

    public string GetKeywords() => keywords;

    public string GetMailer() => mailer;

    public string GetPlainText() => plainText;

    public int GetPriority() => priority;

    public bool GetReadReceipt() => readReceipt;

    public string GetReferences() => references;

    public string GetReplyTo() => FormatAddressList(replyToList);

    public string GetReturnPath() => returnPath;

    /// <summary>
    /// The sender is a single item, so it uses FormatAddress and never shows a group.
    /// </summary>
    public string GetSender() => FormatAddress(senderAddress);

    public string GetSendTo() => FormatAddressList(sendToList);

    public string GetSubject() => subject;

    /// <summary>
    /// Returns true at the first non-inline item. An empty list, or one holding only inline images,
    /// gives false.
    /// </summary>
    public bool HasAttachments() {
      int count = attachments.get_Count();
      for (int i = 0; i < count; i++) {
        if (!attachments.GetItem(i).IsInline()) return true;
      }

      return false;
    }

    /// <summary>
    /// Mirrors HasAttachments, but looks for the first inline item.
    /// </summary>
    public bool HasImages() {
      int count = attachments.get_Count();
      for (int i = 0; i < count; i++) {
        if (attachments.GetItem(i).IsInline()) return true;
      }

      return false;
    }

    /// <summary>
    /// Passing the list this message already owns does nothing, and null clears it. Any other list
    /// goes to Wn on the existing instance, so the field keeps referring to the same object.
    /// </summary>
    public void SetAttachments(MailAttachmentItemList value) {
      if ((object)value == (object)attachments) return;
      if (value == null) attachments.Clear(); else attachments.Wn(value);
    }

    /// <summary>
    /// The same scheme serves Cc, From, ReplyTo and SendTo. Text for which lj.MA is true clears the
    /// list. Other text is parsed into it, and rejected text reaches lj.H before the list is
    /// cleared.
    /// </summary>
    public void SetBcc(string value) {
      if (lj.MA(value)) bccList.Clear(); else ParseAddressList(value, bccList);
    }

    public void SetBccList(MailAddressItemList value) {
      if ((object)value == (object)bccList) return;
      if (value == null) bccList.Clear(); else bccList.Wn(value);
    }

    public void SetCc(string value) {
      if (lj.MA(value)) ccList.Clear(); else ParseAddressList(value, ccList);
    }

    public void SetCcList(MailAddressItemList value) {
      if ((object)value == (object)ccList) return;
      if (value == null) ccList.Clear(); else ccList.Wn(value);
    }

    public void SetComments(string value) => comments = value;

    /// <summary>
    /// Marks dateSet whatever value lj.MO produced.
    /// </summary>
    public void SetDate(string value) {
      date = lj.MO(value);
      dateSet = true;
    }

    public void SetDeliveryReceipt(bool value) => deliveryReceipt = value;

    public void SetFrom(string value) {
      if (lj.MA(value)) fromList.Clear(); else ParseAddressList(value, fromList);
    }

    public void SetFromList(MailAddressItemList value) {
      if ((object)value == (object)fromList) return;
      if (value == null) fromList.Clear(); else fromList.Wn(value);
    }

    public void SetHtmlText(string value) => htmlText = value;

    /// <summary>
    /// messageIdSet becomes true for any value, including null.
    /// </summary>
    public void SetMessageId(string value) {
      messageId = value;
      messageIdSet = true;
    }

    public void SetInReplyTo(string value) => inReplyTo = value;

    public void SetKeywords(string value) => keywords = value;

    public void SetOtherHeaders(lM value) {
      if ((object)value == (object)otherHeaders) return;
      if (value == null) otherHeaders.Clear(); else otherHeaders.Wn(value);
    }

    public void SetPlainText(string value) => plainText = value;

    /// <summary>
    /// Accepts 0 through 4. For example, 5 or -1 reaches lj.H with code 1048580 before the
    /// assignment.
    /// </summary>
    public void SetPriority(int value) {
      if (value < 0 || value > 4) lj.H(1048580, "Unsupported mail message priority");
      priority = value;
    }

    public void SetReadReceipt(bool value) => readReceipt = value;

    public void SetReferences(string value) => references = value;

    public void SetReplyTo(string value) {
      if (lj.MA(value)) replyToList.Clear(); else ParseAddressList(value, replyToList);
    }

    public void SetReplyToList(MailAddressItemList value) {
      if ((object)value == (object)replyToList) return;
      if (value == null) replyToList.Clear(); else replyToList.Wn(value);
    }

    public void SetReturnPath(string value) => returnPath = value;

    /// <summary>
    /// Unlike the list setters, this parses one address with ParseAddress and fills senderAddress
    /// in place.
    /// </summary>
    public void SetSender(string value) {
      if (lj.MA(value)) senderAddress.Reset(); else ParseAddress(value, senderAddress);
    }

    /// <summary>
    /// Copies into the owned sender item through Wp. Passing that same item does nothing, and null
    /// resets it.
    /// </summary>
    public void SetSenderAddress(MailAddressItem value) {
      if ((object)value == (object)senderAddress) return;
      if (value == null) senderAddress.Reset(); else senderAddress.Wp(value);
    }

    public void SetSendTo(string value) {
      if (lj.MA(value)) sendToList.Clear(); else ParseAddressList(value, sendToList);
    }

    public void SetSendToList(MailAddressItemList value) {
      if ((object)value == (object)sendToList) return;
      if (value == null) sendToList.Clear(); else sendToList.Wn(value);
    }

    public void SetSubject(string value) => subject = value;

    public MailAttachmentItemList Attachments {
      get => attachments;
      set => SetAttachments(value);
    }

    public MailAddressItemList BccAddresses {
      get => bccList;
      set => SetBccList(value);
    }

    public MailAddressItemList CcAddresses {
      get => ccList;
      set => SetCcList(value);
    }

    public string Comments {
      get => GetComments();
      set => SetComments(value);
    }

    public string Date {
      get => GetDate();
      set => SetDate(value);
    }

    /// <summary>
    /// Works on the flag alone. Clearing it leaves the stored date unchanged.
    /// </summary>
    public bool DateSet {
      get => dateSet;
      set => dateSet = value;
    }

    public bool DeliveryReceipt {
      get => GetDeliveryReceipt();
      set => SetDeliveryReceipt(value);
    }

    public MailAddressItemList FromAddresses {
      get => fromList;
      set => SetFromList(value);
    }

    public string HtmlText {
      get => GetHtmlText();
      set => SetHtmlText(value);
    }

    public string MessageId {
      get => GetMessageId();
      set => SetMessageId(value);
    }

    public bool MessageIdSet {
      get => messageIdSet;
      set => messageIdSet = value;
    }

    public string InReplyTo {
      get => GetInReplyTo();
      set => SetInReplyTo(value);
    }

    public string Keywords {
      get => GetKeywords();
      set => SetKeywords(value);
    }

    /// <summary>
    /// Read-only. In this class mailer is only reset, or copied by Wp.
    /// </summary>
    public string Mailer => GetMailer();

    public lM OtherHeaders {
      get => otherHeaders;
      set => SetOtherHeaders(value);
    }

    public string PlainText {
      get => GetPlainText();
      set => SetPlainText(value);
    }

    public int Priority {
      get => GetPriority();
      set => SetPriority(value);
    }

    public bool ReadReceipt {
      get => GetReadReceipt();
      set => SetReadReceipt(value);
    }

    public string References {
      get => GetReferences();
      set => SetReferences(value);
    }

    public MailAddressItemList ReplyToAddresses {
      get => replyToList;
      set => SetReplyToList(value);
    }

    public string ReturnPath {
      get => GetReturnPath();
      set => SetReturnPath(value);
    }

    public MailAddressItem SenderAddress {
      get => senderAddress;
      set => SetSenderAddress(value);
    }

    public MailAddressItemList SendToAddresses {
      get => sendToList;
      set => SetSendToList(value);
    }

    public string Subject {
      get => GetSubject();
      set => SetSubject(value);
    }
  }

  /// <summary>
  /// Unlike the address list, this has no typed accessor. Mt supplies a new MailMessageItem with
  /// its collections already allocated.
  /// </summary>
  public class MailMessageItemList : ll, System.Collections.IList {
    public override ll Mn() => new MailMessageItemList();

    public override le Mt() => new MailMessageItem();

    public MailMessageItemList() {
    }

    public override void MS() => base.MS();
  }

  /// <summary>
  /// Signing and encryption options: algorithm names kept as strings, on/off flags, a signature
  /// format of 0 or 1, and a claimed signing time. Tag is the only public property with a setter.
  /// Every other value changes through its Set method.
  /// </summary>
  public class MailSecuritySettings : le {
    protected internal int tag;
    protected internal System.DateTime claimedSigningTime;
    protected internal bool encrypt;
    protected internal string encryptionAlgorithm;
    protected internal string hashAlgorithm;
    protected internal bool sign;
    protected internal int signatureFormat;
    protected internal bool signBeforeEncrypt;
    protected internal bool signMessageHeader;

    protected internal void Reset() {
      tag = 0;
      claimedSigningTime = lj.s();
      encrypt = false;
      encryptionAlgorithm = "AES128";
      hashAlgorithm = "SHA256";
      sign = false;
      signatureFormat = 0;
      signBeforeEncrypt = true;
      signMessageHeader = false;
    }

    /// <summary>
    /// Like MailMessageItem.Wp and unlike MailAddressItem.Wp, this calls base.Wp before copying its
    /// own fields.
    /// </summary>
    public override void Wp(le source) {
      if (source == null) {
        Reset();
        return;
      }

      if (!(source is MailSecuritySettings)) lj.L();
      base.Wp(source);
      MailSecuritySettings other = source as MailSecuritySettings;
      tag = other.tag;
      claimedSigningTime = SBUtils.__Global.DateTimeClone(other.claimedSigningTime);
      encrypt = other.encrypt;
      encryptionAlgorithm = other.encryptionAlgorithm;
      hashAlgorithm = other.hashAlgorithm;
      sign = other.sign;
      signatureFormat = other.signatureFormat;
      signBeforeEncrypt = other.signBeforeEncrypt;
      signMessageHeader = other.signMessageHeader;
    }

    public override le Mp() => new MailSecuritySettings();

    public MailSecuritySettings() {
      Reset();
    }

    public override void MS() {
      Reset();
      base.MS();
    }

    public string GetClaimedSigningTime() => lj.MG(claimedSigningTime);

    public bool GetEncrypt() => encrypt;

    public string GetEncryptionAlgorithm() => encryptionAlgorithm;

    public string GetHashAlgorithm() => hashAlgorithm;

    public bool GetSign() => sign;

    public int GetSignatureFormat() => signatureFormat;

    public bool GetSignBeforeEncrypt() => signBeforeEncrypt;

    public bool GetSignMessageHeader() => signMessageHeader;

    public void SetClaimedSigningTime(string value) => claimedSigningTime = lj.MO(value);

    public void SetEncrypt(bool value) => encrypt = value;

    /// <summary>
    /// Input for which lj.MA is true restores the AES128 default instead of failing. Other names
    /// are looked up with Zk.DY, and a result of 32767 leads to lj.H with code 1048580. The name is
    /// stored as given, not the looked-up number.
    /// </summary>
    public void SetEncryptionAlgorithm(string value) {
      if (lj.MA(value)) {
        encryptionAlgorithm = "AES128";
        return;
      }

      int algorithmId = Zk.DY(value);
      if (algorithmId == 32767) lj.H(1048580, "Unsupported encryption algorithm");
      encryptionAlgorithm = value;
    }

    /// <summary>
    /// Follows the same scheme as SetEncryptionAlgorithm, using Zk.Dh and the SHA256 default.
    /// </summary>
    public void SetHashAlgorithm(string value) {
      if (lj.MA(value)) {
        hashAlgorithm = "SHA256";
        return;
      }

      int algorithmId = Zk.Dh(value);
      if (algorithmId == 32767) lj.H(1048580, "Unsupported hash algorithm");
      hashAlgorithm = value;
    }

    public void SetSign(bool value) => sign = value;

    /// <summary>
    /// Only 0 and 1 pass. For example, 2 reaches lj.H with code 1048580.
    /// </summary>
    public void SetSignatureFormat(int value) {
      if (value != 0 && value != 1) lj.H(1048580, "Unsupported signature format");
      signatureFormat = value;
    }

    public void SetSignBeforeEncrypt(bool value) => signBeforeEncrypt = value;

    public void SetSignMessageHeader(bool value) => signMessageHeader = value;

    public int Tag {
      get => tag;
      set => tag = value;
    }

    public System.DateTime ClaimedSigningTimeValue => claimedSigningTime;

    public bool Encrypt => GetEncrypt();

    public string EncryptionAlgorithm => GetEncryptionAlgorithm();

    public string HashAlgorithm => GetHashAlgorithm();

    public bool Sign => GetSign();

    public int SignatureFormat => GetSignatureFormat();

    public bool SignBeforeEncrypt => GetSignBeforeEncrypt();

    public bool SignMessageHeader => GetSignMessageHeader();
  }

  /// <summary>
  /// Mn and Mt supply a new list and a new settings object already at its Reset defaults.
  /// </summary>
  public class MailSecuritySettingsList : ll, System.Collections.IList {
    public override ll Mn() => new MailSecuritySettingsList();

    public override le Mt() => new MailSecuritySettings();

    public MailSecuritySettingsList() {
    }

    public override void MS() => base.MS();
  }
}
