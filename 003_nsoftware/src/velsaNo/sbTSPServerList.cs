/*
 * Holds plain data records and the lists that hold them: Jsi keeps POP3 extension support reported
 * by a TElPOP3Client as bit flags plus a few values, and JsM keeps an int, a long and a string.
 * Each record's ES copies another record of the same type, or resets itself when given null. Jsr
 * and Jsk are list types whose factory methods xg create Jsi and JsM items respectively.
 */
namespace velsaNo { 
public class Jsi : aw


{
    /// <summary>
    /// True only after kJ has read a non-null client.
    /// </summary>
    protected internal bool a;

    /// <summary>
    /// Expire value from the client; -1 after a reset.
    /// </summary>
    protected internal int J;

    /// <summary>
    /// Extension bit set: APOP 1, EXPIRE 2, IMPLEMENTATION 4, LOGIN_DELAY 8, RESP-CODES 16, SASL
    /// 32, TOP 64, UIDL 128, USER 256; e.g. APOP, TOP and UIDL give 193.
    /// </summary>
    protected internal long I;

    protected internal int fkv;

    protected internal string L;

    /// <summary>
    /// SASL mechanisms joined with commas, set only when SASL is supported.
    /// </summary>
    protected internal string fkw;

    protected internal void U()
    {
        a = false;
        J = -1;
        I = 0L;
        fkv = 0;
        L = aT.e();
        fkw = aT.e();
    }

    /// <summary>
    /// Always resets first, so a null client leaves the record empty rather than holding stale
    /// flags from an earlier load.
    /// </summary>
    protected internal void kJ(SBPOP3Client.TElPOP3Client client)
    {
        Jsi info = this;
        info.U();
        if (client == null) return;
        a = true;
        if (client.ExtAPOPSupported) I |= 1L;
        if (client.ExtEXPIRESupported) I |= 2L;
        if (client.ExtIMPLEMENTATIONSupported) I |= 4L;
        if (client.ExtLOGIN_DELAYSupported) I |= 8L;
        if (client.ExtRESP_CODESSupported) I |= 16L;
        if (client.ExtSASLSupported)
        {
            I |= 32L;
            fkw = SBStrUtils.__Global.StringJoin(',', client.ExtSASLMechanisms);
        }
        if (client.ExtTOPSupported) I |= 64L;
        if (client.ExtUIDLSupported) I |= 128L;
        if (client.ExtUSERSupported) I |= 256L;
        J = client.ExtExpire;
        fkv = client.ExtLoginDelay;
        L = client.ExtImplementation;
    }

    /// <summary>
    /// A null source resets this record; a source that is not a Jsi goes to aT.c() before the
    /// fields are copied.
    /// </summary>
    public override void ES(aw source)
    {
        Jsi info = this;
        if (source == null)
        {
            info.U();
            return;
        }
        if (!((object)source is Jsi)) aT.c();
        base.ES(source);
        a = ((object)source as Jsi).a;
        J = ((object)source as Jsi).J;
        I = ((object)source as Jsi).I;
        fkv = ((object)source as Jsi).fkv;
        L = ((object)source as Jsi).L;
        fkw = ((object)source as Jsi).fkw;
    }

    public override aw xV() => new Jsi();

    public Jsi()
    {
        Jsi info = this;
        info.U();
    }

    public override void xC() => base.xC();

    public bool f() => a;

    public long e() => I;

    public int s() => J;

    public int M() => fkv;

    public string P() => L;

    public string w() => fkw;
}

public class Jsr : ac, System.Collections.IList
{
    public override ac xy() => new Jsr();

    public override aw xg() => new Jsi();

    public Jsr()
    {
    }

    public override void xC() => base.xC();
}

/// <summary>
/// Item with one int, one long and one string value; S is readable through both q and e.
/// </summary>
public class JsM : aw
{
    protected internal int S;

    protected internal long fkx;

    protected internal string b;

    protected internal void a()
    {
        S = 0;
        fkx = 0L;
        b = aT.e();
    }

    /// <summary>
    /// A null source resets all three fields; a non-JsM source goes to aT.c() before copying.
    /// </summary>
    public override void ES(aw source)
    {
        JsM item = this;
        if (source == null)
        {
            item.a();
            return;
        }
        if (!((object)source is JsM)) aT.c();
        base.ES(source);
        S = ((object)source as JsM).S;
        fkx = ((object)source as JsM).fkx;
        b = ((object)source as JsM).b;
    }

    public override aw xV() => new JsM();

    public JsM()
    {
        JsM item = this;
        item.a();
    }

    public override void xC() => base.xC();

    public int q() => S;

    public long R() => fkx;

    public string U() => b;

    [System.Runtime.CompilerServices.SpecialName]
    public int e()
    {
        JsM item = this;
        return item.q();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public void I(int value) => S = value;

    [System.Runtime.CompilerServices.SpecialName]
    public void a(long value) => fkx = value;

    [System.Runtime.CompilerServices.SpecialName]
    public void X(string value) => b = value;
}

/// <summary>
/// List whose items are JsM records created by xg.
/// </summary>
public class Jsk : ac, System.Collections.IList
{
    /// <summary>
    /// Returns the item at index as JsM, or null if the stored item is some other type.
    /// </summary>
    protected internal JsM U(int index)
    {
        Jsk list = this;
        return list.c(index) as JsM;
    }

    public override ac xy() => new Jsk();

    public override aw xg() => new JsM();

    public Jsk()
    {
    }

    public override void xC() => base.xC();
}

}
