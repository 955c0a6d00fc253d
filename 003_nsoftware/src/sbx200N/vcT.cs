/*
 * Models a mail address made of an address, a display name and a comment, plus a DQ-based list of
 * such items. Each text value is trimmed, passed through a viv helper, and trimmed again: tH for
 * the address and tD for the other two. Only SetAddress checks the result with Di.N and Di.w; the
 * constructors and tG assign the fields directly.
 */
namespace sbx200N {
public class MailAddressItem : Dy
{
    protected internal string address;
    public string GetAddress() => address;
    public void SetAddress(string a) {
        string d = SBStrUtils.__Global.StringTrim(
            viv.tH( SBStrUtils.__Global.StringTrim(a) )
        );
        if (Di.N(d)) {
            Di.w(0x100001, "A mail address is required");
        }
        address = d;
    }
    
    protected internal string displayName;
    public string GetDisplayName() => displayName;
    public void SetDisplayName(string a) {
        displayName = SBStrUtils.__Global.StringTrim(
            viv.tD( SBStrUtils.__Global.StringTrim(a) )
        );
    }
    
    protected internal string comment;
    public string GetComment() => comment;
    public void SetComment(string a) {
        comment = SBStrUtils.__Global.StringTrim(
            viv.tD( SBStrUtils.__Global.StringTrim(a) )
        );
    }
    
    /// <summary>
    /// The constructors call this first, so any field the chosen overload does not set still holds
    /// the Di.q() value.
    /// </summary>
    protected internal void Reset() {
        address = Di.q();
        displayName = Di.q();
        comment = Di.q();
    }
    
    /// <summary>
    /// Copies from another item. Null resets all three fields, and a non-MailAddressItem goes to
    /// Di.D. A matching item has its fields copied as stored, without the setters' trimming or
    /// checks.
    /// </summary>
    public override void tG(Dy a) {
        MailAddressItem d = this;
        
        if (a == null) {
            d.Reset();
            return;
        }

        if (!(a is MailAddressItem)) {
            Di.D();
        }

        this.address = ((a as MailAddressItem)).address;
        this.displayName = ((a as MailAddressItem)).displayName;
        comment = ((a as MailAddressItem)).comment;
    }
    
    public override Dy oG() => new MailAddressItem();
    
    public MailAddressItem() {
        MailAddressItem a = this;
        a.Reset();
    }
    
    public MailAddressItem(string a) {
        MailAddressItem d = this;
        d.Reset();
        address = SBStrUtils.__Global.StringTrim(
            viv.tH( SBStrUtils.__Global.StringTrim(a) )
        );
    }

    /// <summary>
    /// Note the parameter order: a is the display name and d is the address.
    /// </summary>
    public MailAddressItem(string a, string d) {
        MailAddressItem e = this;
        e.Reset();
        displayName = SBStrUtils.__Global.StringTrim(
            viv.tD( SBStrUtils.__Global.StringTrim(a) )
        );
        address = SBStrUtils.__Global.StringTrim(
            viv.tH( SBStrUtils.__Global.StringTrim(d) )
        );
    }

    public override void oh() {
        MailAddressItem a = this;
        a.Reset();
        base.oh();
    }
    
    /// <summary>
    /// The comment is not considered, so an item that holds only a comment counts as empty.
    /// </summary>
    public bool IsEmpty() => Di.N(address) && Di.N(displayName);

    public string Address {
        get {
            MailAddressItem a = this;
            return a.GetAddress();
        }
        set {
            MailAddressItem d = this;
            d.SetAddress(value);
        }
    }
    
    public string DisplayName {
        get {
            MailAddressItem a = this;
            return a.GetDisplayName();
        }
        set {
            MailAddressItem d = this;
            d.SetDisplayName(value);
        }
    }
    
    public string Comment {
        get {
            MailAddressItem a = this;
            return a.GetComment();
        }
        set {
            MailAddressItem d = this;
            d.SetComment(value);
        }
    }
}

public class MailAddressItemList: DQ, System.Collections.IList
{
    /// <summary>
    /// Casts whatever O returns for the index; an element that is not a MailAddressItem fails the
    /// cast.
    /// </summary>
    protected internal MailAddressItem GetItem(int a) {
        MailAddressItemList d = this;
        return (MailAddressItem)(d.O(a));
    }
    
    /// <summary>
    /// Return a fresh MailAddressItemList and a fresh MailAddressItem respectively.
    /// </summary>
    public override DQ oW() => new MailAddressItemList();
    
    public override Dy oJ() => new MailAddressItem();
    
    public MailAddressItemList() { }
    
    public override void oh() => base.oh();
    
    public MailAddressItem this[int a] {
        get {
            MailAddressItemList d = this;
            return d.GetItem(a);
        }
    }
}
}
