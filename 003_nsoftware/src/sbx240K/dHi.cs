/*
 * Models a mail message: header text fields, a plain and an HTML body, address lists for from, to,
 * cc, bcc and reply-to, a single sender, custom headers and a list of content parts. Address lists
 * are dHu collections of dHr entries. String setters parse text into them through ParseAddressList
 * or ParseAddress, and string getters rebuild the text through FormatAddressList or FormatAddress,
 * which groups entries by group name. Collection setters keep this object's own collection
 * instances and copy into them, and YB reuses those setters to copy a whole message. The
 * constructor must create every collection before ResetFields runs, because ResetFields clears
 * them.
 */
namespace sbx240K {
  using System;
  using System.Collections;
  using System.IO;

  public class dHi :  Qm {
    /// <summary>
    /// Owned list of content parts; each entry is a dHX, which is how GetContent casts it.
    /// </summary>
    protected internal dHt contents;
    protected internal dHu bccAddresses;
    protected internal dHu ccAddresses;
    protected internal string comments;
    protected internal DateTime date;
    /// <summary>
    /// Set to true by X(string) and settable directly through GU; ResetFields clears it.
    /// </summary>
    protected internal bool dateSet;
    protected internal bool deliveryReceipt;
    protected internal dHu fromAddresses;
    protected internal string htmlText;
    protected internal string messageId;
    /// <summary>
    /// Set to true by Gt and settable directly through st; ResetFields clears it.
    /// </summary>
    protected internal bool messageIdSet;
    protected internal string inReplyTo;
    protected internal string keywords;
    protected internal string mailer;
    protected internal zt headers;
    protected internal string plainText;
    /// <summary>
    /// GH keeps this in the range 0 to 4; ResetFields sets it to 2.
    /// </summary>
    protected internal int priority;
    protected internal bool readReceipt;
    protected internal string references;
    protected internal dHu replyToAddresses;
    protected internal string returnPath;
    protected internal dHr sender;
    protected internal dHu sendToAddresses;
    protected internal string subject;
    
    /// <summary>
    /// Wraps the bytes in a new part and adds it to contents, returning what contents.df returns.
    /// If setting the data throws, the part is passed through Qe.G by reference, the exception is
    /// rethrown and nothing is added. The part's size stays at -1, since only SetFileData and the
    /// explicit size setters change it.
    /// </summary>
    protected internal int AddAttachmentData(byte[] data) {
      dHX content = new dHX();
      try {
        content.DD(data);
      } catch (Exception) {
        object obj = content;
        Qe.G(ref obj);
        content = (dHX)obj;
        throw;
      }
      return contents.df(content);
    }
    
    /// <summary>
    /// Reads the whole stream first, and the finally block hands the stream to Qe.G whether or not
    /// reading succeeded. SetFileData then fills in file name, data and size, so a 500-byte file
    /// gives a part with size 500.
    /// </summary>
    protected internal int AddAttachmentFile(string fileName) {
      Stream stream = zs.d(fileName);
      byte[] data;
      object obj;
      try {
        data = SBStreams.__Global.StreamReadAll(stream);
      } finally {
        obj = stream;
        Qe.G(ref obj);
        stream = (Stream)obj;
      }
      dHX content = new dHX();
      try {
        content.SetFileData(fileName, data);
      } catch (Exception) {
        obj = content;
        Qe.G(ref obj);
        content = (dHX)obj;
        throw;
      }
      return contents.df(content);
    }
    
    /// <summary>
    /// Builds an embedded part (the true constructor argument) with the content id and data. Size
    /// is set from the data length, or 0 for null, and the media type is set to "image" through V.
    /// Since "image" has no slash, the subtype keeps its reset value. On an exception the part goes
    /// through Qe.G before the exception is rethrown.
    /// </summary>
    protected internal int AddImage(string contentId, byte[] data) {
      dHX content = new dHX(true);
      try {
        content.DW(contentId);
        content.DD(data);
        dHX image = content;
        byte[] bytes = data;
        int length;
        if (bytes != null) {
          length = bytes.Length;
        } else {
          length = 0;
        }
        image.DG(length);
        content.V("image");
      } catch (Exception) {
        object obj = content;
        Qe.G(ref obj);
        content = (dHX)obj;
        throw;
      }
      return contents.df(content);
    }
    
    /// <summary>
    /// Calls Clear on each collection and ResetFields on sender, so all of them must already exist;
    /// the constructor creates them first for this reason.
    /// </summary>
    protected internal void ResetFields() {
      this.comments = Qe.G();
      this.date = Qe.X();
      this.dateSet = false;
      this.deliveryReceipt = false;
      this.htmlText = Qe.G();
      this.messageId = Qe.G();
      this.messageIdSet = false;
      this.inReplyTo = Qe.G();
      this.keywords = Qe.G();
      this.mailer = Qe.G();
      this.plainText = Qe.G();
      this.priority = 2;
      this.readReceipt = false;
      this.references = Qe.G();
      this.returnPath = Qe.G();
      this.subject = Qe.G();
      this.contents.Clear();
      this.bccAddresses.Clear();
      this.ccAddresses.Clear();
      this.fromAddresses.Clear();
      this.headers.Clear();
      this.replyToAddresses.Clear();
      this.sender.ResetFields();
      this.sendToAddresses.Clear();
    }
    
    /// <summary>
    /// Returns Qe.G() for a null address or one whose pC is true. If Qe.W reports true for the
    /// display name, only the address is returned; otherwise display name D and address A give
    /// "\"D\" &lt;A&gt;".
    /// </summary>
    protected internal string FormatAddress(dHr address) {
      string result;
      if (address == null || address.pC()) {
        result = Qe.G();
        return result;
      }
      if (Qe.W(address.pD())) {
        result = address.pp();
        return result;
      }
      return "\"" + address.pD() + "\" <" + address.pp() + ">";
    }
    
    /// <summary>
    /// Works in two passes. The first pass buckets addresses by group name in a string list with
    /// case-insensitive lookup, seeded with an empty-key bucket so that ungrouped entries come
    /// first; the other buckets follow in order of first appearance. The second pass writes each
    /// bucket with its members joined by ", ", adding the prefix "\"G\": " and a trailing ";" for a
    /// named bucket. For example, with A and C ungrouped and B in group G, the output lists A and
    /// C, then "\"G\": B;".
    /// </summary>
    protected internal string FormatAddressList(dHu addresses) {
      dHi self = this;
      string result = Qe.G();
      if (addresses == null) {
        return result;
      }
      SBStringList.TElStringList groups = new SBStringList.TElStringList();
      int last;
      int i;
      dHr address;
      int index;
      ArrayList members;
      string text;
      bool named;
      int lastMember;
      object obj;
      try {
        groups.CaseSensitive = false;
        groups.AddObject("", new ArrayList());
        // The count-minus-one, increment, do-while pattern visits indexes 0 to Count-1 and skips
        // the body entirely when the list is empty.
        last = addresses.get_Count() - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            address = addresses.GetAddress(i);
            // Group names are compared case-insensitively, so "Team" and "team" share one bucket
            // under whichever spelling appears first.
            index = groups.IndexOf(address.pK());
            if (index >= 0) {
              members = groups.get_Objects(index) as ArrayList;
            } else {
              members = new ArrayList();
              groups.AddObject(address.pK(), members);
            }
            members.Add(address);
            i++;
          } while (i != last);
        }
        last = groups.Count - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            // The ", " between buckets is added only when Qe.W reports false for the text built so
            // far.
            if (!Qe.W(result)) {
              result += ", ";
            }
            text = groups[i];
            named = !Qe.W(text);
            if (named) {
              result = result + "\"" + text + "\": ";
            }
            members = groups.get_Objects(i) as ArrayList;
            text = Qe.G();
            lastMember = members.Count - 1;
            index = 0;
            if (index <= lastMember) {
              lastMember++;
              do {
                if (!Qe.W(text)) {
                  text += ", ";
                }
                text += self.FormatAddress(members[index] as dHr);
                index++;
              } while (index != lastMember);
            }
            // Each bucket's ArrayList is detached from the string list and passed through Qe.G
            // once its text is built; the string list itself goes through Qe.G in the finally
            // block.
            groups.set_Objects(i, null);
            obj = members;
            Qe.G(ref obj);
            members = (ArrayList)obj;
            result += text;
            if (named) {
              result += ";";
            }
            i++;
          } while (i != last);
        }
      } finally {
        obj = groups;
        Qe.G(ref obj);
        groups = (SBStringList.TElStringList)obj;
      }
      return result;
    }
    
    /// <summary>
    /// Parses one address with dHa and writes its alias and address into target through d and M. A
    /// false result from parser.J goes to Qe.y with code 1048577, and M goes through dHr.X, which
    /// reports an address that is empty after trimming.
    /// </summary>
    protected internal void ParseAddress(string text, dHr target) {
      dHa parser = new dHa();
      try {
        if (!parser.J(text)) {
          Qe.y(1048577, "Invalid mail address");
        }
        target.d(parser.Alias);
        target.M(parser.Address);
      } finally {
        object obj = parser;
        Qe.G(ref obj);
        parser = (dHa)obj;
      }
    }
    
    /// <summary>
    /// Accepts Parse status 0 or 1; any other status goes to Qe.y before target is touched, so
    /// target is cleared only after that check. Ungrouped addresses are added first and grouped
    /// ones after them, each tagged with its group name through I, so the input order is not kept
    /// when the two kinds are mixed. FormatAddressList also writes ungrouped entries first.
    /// </summary>
    protected internal void ParseAddressList(string text, dHu target) {
      SBMIME.TElMailAddressList parsed = new SBMIME.TElMailAddressList();
      try {
        int status = parsed.Parse(text);
        if (status != 0 && status != 1) {
          Qe.y(1048577, "Invalid mail address");
        }
        target.Clear();
        int last = parsed.Count - 1;
        int i = 0;
        SBMIME.TElMailAddress mailAddress;
        dHr address;
        if (i <= last) {
          last++;
          do {
            mailAddress = parsed.GetAddress(i);
            address = new dHr(mailAddress.Address);
            address.d(mailAddress.Alias);
            target.df(address);
            i++;
          } while (i != last);
        }
        last = parsed.GroupsCount - 1;
        i = 0;
        if (i <= last) {
          last++;
          do {
            SBMIME.TElMailAddressGroup group = parsed.GetGroup(i);
            int lastMember = group.AddressesCount - 1;
            int member = 0;
            if (member <= lastMember) {
              lastMember++;
              do {
                mailAddress = group[member];
                address = new dHr(mailAddress.Address);
                address.d(mailAddress.Alias);
                address.I(group.Name);
                target.df(address);
                member++;
              } while (member != lastMember);
            }
            i++;
          } while (i != last);
        }
      } finally {
        // The parsed list is handed to Qe.G on every exit, including a failed parse.
        object obj = parsed;
        Qe.G(ref obj);
        parsed = (SBMIME.TElMailAddressList)obj;
      }
    }
    
    public override Qm vS() {
      return new dHi();
    }
    
    /// <summary>
    /// The collections are created before ResetFields because ResetFields clears them.
    /// </summary>
    public dHi() {
      dHi self = this;
      self.contents = new dHt();
      self.bccAddresses = new dHu();
      self.ccAddresses = new dHu();
      self.fromAddresses = new dHu();
      self.headers = new zt();
      self.replyToAddresses = new dHu();
      self.sender = new dHr();
      self.sendToAddresses = new dHu();
      self.ResetFields();
    }
    /// <summary>
    /// Resets first, then passes each owned collection and the sender through Qe.G by reference and
    /// stores back what it leaves, before calling the base vo.
    /// </summary>
    public override void vo() {
      dHi self = this;
      self.ResetFields();
      object obj = self.sendToAddresses;
      Qe.G(ref obj);
      self.sendToAddresses = (dHu)obj;
      obj = self.sender;
      Qe.G(ref obj);
      self.sender = (dHr)obj;
      obj = self.replyToAddresses;
      Qe.G(ref obj);
      self.replyToAddresses = (dHu)obj;
      obj = self.headers;
      Qe.G(ref obj);
      self.headers = (zt)obj;
      obj = self.fromAddresses;
      Qe.G(ref obj);
      self.fromAddresses = (dHu)obj;
      obj = self.ccAddresses;
      Qe.G(ref obj);
      self.ccAddresses = (dHu)obj;
      obj = self.bccAddresses;
      Qe.G(ref obj);
      self.bccAddresses = (dHu)obj;
      obj = self.contents;
      Qe.G(ref obj);
      self.contents = (dHt)obj;
      base.vo();
    }
    
    /// <summary>
    /// A null source resets this message. Otherwise the scalar fields are copied directly and the
    /// date through DateTimeClone, while the collections and sender go through their setters, which
    /// copy into this message's own instances instead of sharing the source's.
    /// </summary>
    public override void YB(Qm source) {
      dHi self = this;
      if (source == null) {
        self.ResetFields();
        return;
      }
      if (!(source is dHi)) {
        Qe.Q();
      }
      base.YB(source);
      self.comments = (source as dHi).comments;
      self.date = SBDateUtils.__Global.DateTimeClone((source as dHi).date);
      self.dateSet = (source as dHi).dateSet;
      self.deliveryReceipt = (source as dHi).deliveryReceipt;
      self.htmlText = (source as dHi).htmlText;
      self.messageId = (source as dHi).messageId;
      self.messageIdSet = (source as dHi).messageIdSet;
      self.inReplyTo = (source as dHi).inReplyTo;
      self.keywords = (source as dHi).keywords;
      self.mailer = (source as dHi).mailer;
      self.plainText = (source as dHi).plainText;
      self.priority = (source as dHi).priority;
      self.readReceipt = (source as dHi).readReceipt;
      self.references = (source as dHi).references;
      self.returnPath = (source as dHi).returnPath;
      self.subject = (source as dHi).subject;
      self.E((source as dHi).contents);
      self.L((source as dHi).bccAddresses);
      self.M((source as dHi).ccAddresses);
      self.b((source as dHi).fromAddresses);
      self.GF((source as dHi).headers);
      self.Gv((source as dHi).replyToAddresses);
      self.GQ((source as dHi).sender);
      self.GM((source as dHi).sendToAddresses);
    }
    
    public int s() {
      return this.contents.get_Count();
    }
    
    /// <summary>
    /// G, u, J, dG and dX rebuild the bcc, cc, from, reply-to and to text from the stored entries
    /// on every call, so the output can differ in form from the text given to the setters.
    /// </summary>
    public string G() {
      dHi self = this;
      return self.FormatAddressList(self.bccAddresses);
    }
    
    public string u() {
      dHi self = this;
      return self.FormatAddressList(self.ccAddresses);
    }
    
    public string X() {
      return this.comments;
    }
    
    /// <summary>
    /// L() returns the date as text through Qe.M, while L(dHu) sets the bcc list. Likewise, X()
    /// returns comments while X(string) sets the date.
    /// </summary>
    public string L() {
      return Qe.M(this.date);
    }
    
    public bool O() {
      return this.deliveryReceipt;
    }
    
    public string J() {
      dHi self = this;
      return self.FormatAddressList(self.fromAddresses);
    }
    
    public string Q() {
      return this.htmlText;
    }
    
    public string dY() {
      return this.messageId;
    }
    
    public string dd() {
      return this.inReplyTo;
    }
    
    public string df() {
      return this.keywords;
    }
    
    public string dH() {
      return this.mailer;
    }
    
    public string dm() {
      return this.plainText;
    }
    
    public int dC() {
      return this.priority;
    }
    
    public bool de() {
      return this.readReceipt;
    }
    
    public string ds() {
      return this.references;
    }
    
    public string dG() {
      dHi self = this;
      return self.FormatAddressList(self.replyToAddresses);
    }
    
    public string dr() {
      return this.returnPath;
    }
    
    public string du() {
      dHi self = this;
      return self.FormatAddress(self.sender);
    }
    
    public string dX() {
      dHi self = this;
      return self.FormatAddressList(self.sendToAddresses);
    }
    
    public string dt() {
      return this.subject;
    }
    
    /// <summary>
    /// True only when there is at least one part and every part reports pC (embedded); an empty
    /// list gives false.
    /// </summary>
    public bool di() {
      if (this.contents.get_Count() == 0) {
        return false;
      }
      int last = this.contents.get_Count() - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          if (!this.contents.GetContent(i).pC()) {
            return false;
          }
          i++;
        } while (i != last);
      }
      return true;
    }
    
    /// <summary>
    /// The opposite test: true only when parts exist and none is embedded. A mix of embedded and
    /// non-embedded parts makes both di and dw return false.
    /// </summary>
    public bool dw() {
      if (this.contents.get_Count() == 0) {
        return false;
      }
      int last = this.contents.get_Count() - 1;
      int i = 0;
      if (i <= last) {
        last++;
        do {
          if (this.contents.GetContent(i).pC()) {
            return false;
          }
          i++;
        } while (i != last);
      }
      return true;
    }
    
    /// <summary>
    /// Passing this message's own contents back does nothing, null clears the list, and any other
    /// list goes to contents.Ya while the existing instance is kept. The other collection setters
    /// below follow the same three cases.
    /// </summary>
    public void E(dHt value) {
      if ((object)value == (object)this.contents) {
        return;
      }
      if (value == null) {
        this.contents.Clear();
      } else {
        this.contents.Ya(value);
      }
    }
    
    /// <summary>
    /// Text for which Qe.W reports true clears bcc; any other text replaces its entries by parsing.
    /// The string setters for cc, from, reply-to and to work the same way.
    /// </summary>
    public void W(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.bccAddresses.Clear();
      } else {
        self.ParseAddressList(value, self.bccAddresses);
      }
    }
    
    public void L(dHu value) {
      if ((object)value == (object)this.bccAddresses) {
        return;
      }
      if (value == null) {
        this.bccAddresses.Clear();
      } else {
        this.bccAddresses.Ya(value);
      }
    }
    
    /// <summary>
    /// Q(string) sets cc, while the parameterless Q returns the HTML text.
    /// </summary>
    public void Q(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.ccAddresses.Clear();
      } else {
        self.ParseAddressList(value, self.ccAddresses);
      }
    }
    
    public void M(dHu value) {
      if ((object)value == (object)this.ccAddresses) {
        return;
      }
      if (value == null) {
        this.ccAddresses.Clear();
      } else {
        this.ccAddresses.Ya(value);
      }
    }
    
    public void d(string value) {
      this.comments = value;
    }
    
    /// <summary>
    /// Also sets dateSet; GU can change that flag on its own.
    /// </summary>
    public void X(string value) {
      this.date = Qe.N(value);
      this.dateSet = true;
    }
    
    public void J(bool value) {
      this.deliveryReceipt = value;
    }
    
    public void y(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.fromAddresses.Clear();
      } else {
        self.ParseAddressList(value, self.fromAddresses);
      }
    }
    
    public void b(dHu value) {
      if ((object)value == (object)this.fromAddresses) {
        return;
      }
      if (value == null) {
        this.fromAddresses.Clear();
      } else {
        this.fromAddresses.Ya(value);
      }
    }
    
    public void Z(string value) {
      this.htmlText = value;
    }
    
    /// <summary>
    /// Also sets messageIdSet; st can change that flag on its own.
    /// </summary>
    public void Gt(string value) {
      this.messageId = value;
      this.messageIdSet = true;
    }
    
    public void GG(string value) {
      this.inReplyTo = value;
    }
    
    public void Gs(string value) {
      this.keywords = value;
    }
    
    public void GF(zt value) {
      if ((object)value == (object)this.headers) {
        return;
      }
      if (value == null) {
        this.headers.Clear();
      } else {
        this.headers.Ya(value);
      }
    }
    
    public void GO(string value) {
      this.plainText = value;
    }
    
    /// <summary>
    /// Accepts 0 to 4. For example, 5 or -1 goes to Qe.y with code 1048580 and is stored only if
    /// that call returns.
    /// </summary>
    public void GH(int value) {
      if (value < 0 || value > 4) {
        Qe.y(1048580, "Unsupported mail message priority");
      }
      this.priority = value;
    }
    
    public void GE(bool value) {
      this.readReceipt = value;
    }
    
    public void GW(string value) {
      this.references = value;
    }
    
    public void GL(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.replyToAddresses.Clear();
      } else {
        self.ParseAddressList(value, self.replyToAddresses);
      }
    }
    
    public void Gv(dHu value) {
      if ((object)value == (object)this.replyToAddresses) {
        return;
      }
      if (value == null) {
        this.replyToAddresses.Clear();
      } else {
        this.replyToAddresses.Ya(value);
      }
    }
    
    public void Gn(string value) {
      this.returnPath = value;
    }
    
    /// <summary>
    /// The sender is a single dHr rather than a list: text for which Qe.W reports true resets it,
    /// and any other text goes through ParseAddress.
    /// </summary>
    public void Gi(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.sender.ResetFields();
      } else {
        self.ParseAddress(value, self.sender);
      }
    }
    
    /// <summary>
    /// Passing the same instance does nothing, null resets the sender, and otherwise the fields are
    /// copied in through sender.YB.
    /// </summary>
    public void GQ(dHr value) {
      if ((object)value == (object)this.sender) {
        return;
      }
      if (value == null) {
        this.sender.ResetFields();
      } else {
        this.sender.YB(value);
      }
    }
    
    public void Gr(string value) {
      dHi self = this;
      if (Qe.W(value)) {
        self.sendToAddresses.Clear();
      } else {
        self.ParseAddressList(value, self.sendToAddresses);
      }
    }
    
    public void GM(dHu value) {
      if ((object)value == (object)this.sendToAddresses) {
        return;
      }
      if (value == null) {
        this.sendToAddresses.Clear();
      } else {
        this.sendToAddresses.Ya(value);
      }
    }
    
    public void Ga(string value) {
      this.subject = value;
    }
    /// <summary>
    /// The accessors from here on forward to the ones above, with two kinds of exception. dJ/GU and
    /// dz/st read and write the two set flags directly, and the collection getters return the live
    /// collections and sender rather than text.
    /// </summary>
    public dHt dB() {
      return this.contents;
    }
    public void Gd(dHt value) {
      dHi self = this;
      self.E(value);
    }
    public dHu dn() {
      return this.bccAddresses;
    }
    public void GX(dHu value) {
      dHi self = this;
      self.L(value);
    }
    public dHu dp() {
      return this.ccAddresses;
    }
    public void Gp(dHu value) {
      dHi self = this;
      self.M(value);
    }
    public string dL() {
      dHi self = this;
      return self.X();
    }
    public void GJ(string value) {
      dHi self = this;
      self.d(value);
    }
    public string dO() {
      dHi self = this;
      return self.L();
    }
    public void Gy(string value) {
      dHi self = this;
      self.X(value);
    }
    public bool dJ() {
      return this.dateSet;
    }
    public void GU(bool value) {
      this.dateSet = value;
    }
    public bool dv() {
      dHi self = this;
      return self.O();
    }
    public void GK(bool value) {
      dHi self = this;
      self.J(value);
    }
    public dHu dK() {
      return this.fromAddresses;
    }
    public void Gb(dHu value) {
      dHi self = this;
      self.b(value);
    }
    public string da() {
      dHi self = this;
      return self.Q();
    }
    public void GC(string value) {
      dHi self = this;
      self.Z(value);
    }
    public string dQ() {
      dHi self = this;
      return self.dY();
    }
    public void GZ(string value) {
      dHi self = this;
      self.Gt(value);
    }
    public bool dz() {
      return this.messageIdSet;
    }
    public void st(bool value) {
      this.messageIdSet = value;
    }
    public string fY() {
      dHi self = this;
      return self.dd();
    }
    public void sG(string value) {
      dHi self = this;
      self.GG(value);
    }
    public string fd() {
      dHi self = this;
      return self.df();
    }
    public void ss(string value) {
      dHi self = this;
      self.Gs(value);
    }
    public string ff() {
      dHi self = this;
      return self.dH();
    }
    public zt fH() {
      return this.headers;
    }
    public void sF(zt value) {
      dHi self = this;
      self.GF(value);
    }
    public string fm() {
      dHi self = this;
      return self.dm();
    }
    public void sO(string value) {
      dHi self = this;
      self.GO(value);
    }
    public int fC() {
      dHi self = this;
      return self.dC();
    }
    public void sH(int value) {
      dHi self = this;
      self.GH(value);
    }
    public bool fe() {
      dHi self = this;
      return self.de();
    }
    public void sE(bool value) {
      dHi self = this;
      self.GE(value);
    }
    public string fs() {
      dHi self = this;
      return self.ds();
    }
    public void sW(string value) {
      dHi self = this;
      self.GW(value);
    }
    public dHu fG() {
      return this.replyToAddresses;
    }
    public void sL(dHu value) {
      dHi self = this;
      self.Gv(value);
    }
    public string fr() {
      dHi self = this;
      return self.dr();
    }
    public void sv(string value) {
      dHi self = this;
      self.Gn(value);
    }
    public dHr fu() {
      return this.sender;
    }
    public void sn(dHr value) {
      dHi self = this;
      self.GQ(value);
    }
    public dHu fX() {
      return this.sendToAddresses;
    }
    public void si(dHu value) {
      dHi self = this;
      self.GM(value);
    }
    public string ft() {
      dHi self = this;
      return self.dt();
    }
    public void sQ(string value) {
      dHi self = this;
      self.Ga(value);
    }
  }
}
