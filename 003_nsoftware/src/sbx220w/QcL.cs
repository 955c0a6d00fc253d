/*
 * Keeps one SAML condition as a kind code P, a count D and an audience list y held as text with
 * each value followed by CRLF. Q fills these from a condition object, M builds a new condition
 * from them, and V clears the count and audiences.
 */
using SBXMLSAMLCore;

namespace sbx220w
{
    public class QcL : zs
{
    /// <summary>
    /// P is 0 for an audience restriction, 1 for one-time use and 2 for a proxy restriction, as
    /// both Q and M read it.
    /// </summary>
    protected internal int P; protected internal int D; protected internal string y;
    public override zs Lj()
    {
        return new QcL();
    }
    public override void ko(zs source)
    {
        if (!(source is QcL)) zE.Y();
        P = ((QcL)source).W(); D = ((QcL)source).d(); y = ((QcL)source).g();
    }
    public void Q(TElSAMLConditionAbstractType condition)
    {
        QcL self = this; if (!(condition is TElSAMLConditionAbstractType)) zE.Y();
        // Clearing first keeps audiences from an earlier call from being appended to; P is not
        // cleared, so a condition of any other type leaves the previous kind in place.
        self.V();
        int index;	int last;	TElSAMLAudienceElement audience;
        if (condition is TElSAMLAudienceRestrictionElement)
        {
            P = 0;
            for (index = 0, last = ((TElSAMLAudienceRestrictionElement)(condition)).AudienceCount - 1; index <= last; index++)
            {
                audience = ((TElSAMLAudienceRestrictionElement)(condition))[index];
                // Two audiences "a" and "b" give y = "a\r\nb\r\n".
                y += ((string)(audience.Value)) + "\r\n";
            }
        }
        else if (condition is TElSAMLOneTimeUseElement) P = 1;
        else if (condition is TElSAMLProxyRestrictionElement)
        {
            P = 2;
            // D is set only for proxy restrictions; the other kinds keep the 0 that V wrote.
            D = ((TElSAMLProxyRestrictionElement)(condition)).Count;
            for (index = 0, last = ((TElSAMLProxyRestrictionElement)(condition)).AudienceCount - 1; index <= last; index++)
            {
                audience = ((TElSAMLProxyRestrictionElement)(condition))[index];
                y += ((string)(audience.Value)) + "\r\n";
            }
        }
    }
    public TElSAMLConditionAbstractType M()
    {
        TElSAMLConditionAbstractType condition = null;		string[] values;	int last;	int index;	int slot;
        // Any P outside 0 to 2 matches no branch, so M returns null.
        if (P == 0)
        {
            condition = new TElSAMLAudienceRestrictionElement();
            values = Qar.Ir(y);
            // Qar.Ir supplies the audience values from y; a null result counts as no audiences.
            for (index = 0, last = ((values != null) ? values.Length : 0) - 1; index <= last; index++)
            {
                slot = ((TElSAMLAudienceRestrictionElement)(condition)).AddAudience();
                ((TElSAMLAudienceRestrictionElement)(condition))[slot].Value = values[index];
            }
        }
        else if (P == 1) condition = new TElSAMLOneTimeUseElement();
        else if (P == 2)
        {
            condition = new TElSAMLProxyRestrictionElement();
            ((TElSAMLProxyRestrictionElement)(condition)).Count = D;
            values = Qar.Ir(y);
            for (index = 0, last = ((values != null) ? values.Length : 0) - 1; index <= last; index++)
            {
                slot = ((TElSAMLProxyRestrictionElement)(condition)).AddAudience();
                ((TElSAMLProxyRestrictionElement)(condition))[slot].Value = values[index];
            }
        }
        return condition;
    }
    public void V()
    {
        D = 0; y = "";
    }
    public int H()
    {
        return P;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int W()
    {
        return H();
    }
    public void n(int value)
    {
        P = value;
    }
    public int J()
    {
        return D;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int d()
    {
        return J();
    }
    public void O(int value)
    {
        D = value;
    }
    public string R()
    {
        return y;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string g()
    {
        return R();
    }
    public void f(string value)
    {
        y = value;
    }
    public QcL()
    {
        QcL self = this;
        // P is never set here and starts at 0, so a new instance describes an audience restriction
        // with no audiences.
        self.V();
    }
    public override void Lu()
    {
        base.Lu();
    }
}
}
