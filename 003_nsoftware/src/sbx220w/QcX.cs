/*
 * Mirrors the settings of a SAML authentication request in plain fields. f copies a
 * TElSAMLAuthnRequestElement into them. Y writes them into a request and creates the NameIDPolicy,
 * Scoping, Conditions and RequestedAuthnContext children only when the related fields hold
 * something. Requester IDs and requested context references are kept as text with each item
 * followed by CRLF and turned back into arrays with Qar.Ir, while the context's reference type and
 * comparison are kept as int codes through Qar converters. ko copies every field from another Qcx,
 * and -1 in the index and proxy-count fields marks them as unset.
 */
using System;

namespace sbx220w
{
using SBXMLSAMLCore;	using SBXMLSAMLProtocol;

    public class Qcx : zs
{
    protected internal string fcz; protected internal string fda; protected internal string o; protected internal int fdb; protected internal int N; protected internal bool G; protected internal string F; protected internal string fdc; protected internal string fdd; protected internal bool v; protected internal bool y; protected internal int I; protected internal string L; protected internal bool fde; protected internal string X; protected internal int fdf; protected internal bool e; protected internal int fdg; protected internal string fdh; protected internal string D; protected internal bool fdi;
    public override zs Lj()
    {
        return new Qcx();
    }
    public override void ko(zs source)
    {
        if (!((source is Qcx))) zE.Y();
        // Each value is read through the source's SpecialName getter for that field.
        fcz = ((Qcx)source).CU(); fda = ((Qcx)source).CL(); o = ((Qcx)source).CX(); fdb = ((Qcx)source).CK(); G = ((Qcx)source).Cb(); F = ((Qcx)source).CA(); fdc = ((Qcx)source).Cm(); fdd = ((Qcx)source).Cy(); v = ((Qcx)source).CE(); y = ((Qcx)source).CI(); fdg = ((Qcx)source).CJ(); I = ((Qcx)source).Cn(); L = ((Qcx)source).CS(); N = ((Qcx)source).CD(); fde = ((Qcx)source).CR(); X = ((Qcx)source).Cp(); fdf = ((Qcx)source).Cw(); e = ((Qcx)source).CV(); fdh = ((Qcx)source).Cg(); D = ((Qcx)source).Ct(); fdi = ((Qcx)source).CZ();
    }
    public void f(TElSAMLAuthnRequestElement request)
    {
        // The parameter's static type makes this test fail only for null.
        if (!((request is TElSAMLAuthnRequestElement))) zE.Y();
        v = request.ForceAuthn;
        fdi = request.UseForceAuthn;
        y = request.IsPassive;
        G = request.UseIsPassive;
        F = (string)(request.ProtocolBinding);
        fdf = request.AssertionConsumerServiceIndex;
        fdd = (string)(request.AssertionConsumerServiceURL);
        I = request.AttributeConsumingServiceIndex;
        L = (string)(request.ProviderName);
        fcz = (string)(request.NameIDPolicy.Format);
        e = request.NameIDPolicy.AllowCreate;
        fde = request.NameIDPolicy.UseAllowCreate;
        o = (string)(request.NameIDPolicy.SPNameQualifier);
        int index, last;
        // Without Scoping, fdb, fdc and D keep their earlier values; with it D is rebuilt from "",
        // so IDs "a" and "b" give "a\r\nb\r\n".
        if (request.Scoping != null)
        {
            fdb = request.Scoping.ProxyCount;
            fdc = request.Scoping.IDPList.GetComplete;
            D = "";
            for (index = 0, last = request.Scoping.RequesterIDs.Count - 1; index <= last; index++)
            {
                D += request.Scoping.RequesterIDs[index] + "\r\n";
            }
        }
        if (request.Conditions != null)
        {
            // Dates become text through zE.M, and Y parses them back with zE.i.
            X = zE.M(request.Conditions.NotBefore);
            fdh = zE.M(request.Conditions.NotOnOrAfter);
        }
        // fda is cleared whether or not a context is present, but fdg and N are set only when one
        // is, so without it they keep earlier values.
        fda = "";
        if (request.RequestedAuthnContext != null)
        {
            for (index = 0, last = request.RequestedAuthnContext.List.Count - 1; index <= last; index++)
            {
                fda += request.RequestedAuthnContext.List[index] + "\r\n";
            }
            fdg = Qar.Im(request.RequestedAuthnContext.RefType);
            N = Qar.Iu(request.RequestedAuthnContext.Comparison);
        }
    }
    /// <summary>
    /// Only the count of conditions is used; none of its items are copied into the request here.
    /// </summary>
    public void Y(QTs conditions, TElSAMLAuthnRequestElement request)
    {
        request.ForceAuthn = v;
        request.UseForceAuthn = fdi;
        request.IsPassive = y;
        request.UseIsPassive = G;
        request.ProtocolBinding = F;
        request.AssertionConsumerServiceURL = fdd;
        request.ProviderName = L;
        // Negative indexes, including the -1 default, leave the request's own index values
        // unchanged.
        if (fdf >= 0) request.AssertionConsumerServiceIndex = fdf;
        if (I >= 0) request.AttributeConsumingServiceIndex = I;
        // A new NameIDPolicy replaces any existing one when zE.l fails for the format or the SP
        // name qualifier, or when UseAllowCreate is set.
        if (!zE.l(fcz) || !zE.l(o) || fde)
        {
            request.NameIDPolicy = new TElSAMLNameIDPolicyElement();
            request.NameIDPolicy.Format = fcz;
            request.NameIDPolicy.AllowCreate = e;
            request.NameIDPolicy.UseAllowCreate = fde;
            request.NameIDPolicy.SPNameQualifier = o;
        }
        string[] items = Qar.Ir(D);
        // Scoping is written when a proxy count of 0 or more is set or there are requester IDs, so
        // requester IDs alone still write fdb as the ProxyCount even when it is -1.
        if ((fdb >= 0) || (items != null && items.Length > 0))
        {
            // An existing Scoping is reused, so its IDPList is kept and the requester IDs are
            // added to those it already holds.
            if (request.Scoping == null)
            {
                request.Scoping = new TElSAMLScopingElement();
                request.Scoping.IDPList = new TElSAMLIDPListElement();
            }
            request.Scoping.ProxyCount = fdb;
            request.Scoping.IDPList.GetComplete = fdc;
            int index, last;
            for (index = 0, last = ((items != null) ? items.Length : 0) - 1; index <= last; index++)
            {
                request.Scoping.RequesterIDs.Add((string)(items[index]));
            }
        }
        // Conditions are replaced when the collection is not empty or zE.l fails for either date
        // text; both dates are then converted, even if one of them is empty.
        if (conditions.get_Count() > 0 || !zE.l(X) || !zE.l(fdh))
        {
            request.Conditions = new TElSAMLConditionsElement();
            request.Conditions.NotBefore = zE.i(X);
            request.Conditions.NotOnOrAfter = zE.i(fdh);
        }
        items = Qar.Ir(fda);
        // When fdg is 0 no RequestedAuthnContext is written, even if fda lists items.
        if ((fdg != 0) && (items != null && items.Length > 0))
        {
            request.RequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();
            int position, last;
            for (position = 0, last = ((items != null) ? items.Length : 0) - 1; position <= last; position++)
            {
                request.RequestedAuthnContext.List.Add(items[position]);
            }
            // The int codes kept by f are turned back into the element's reference type and
            // comparison values.
            request.RequestedAuthnContext.RefType = Qar.IA(fdg);
            request.RequestedAuthnContext.Comparison = Qar.Io(N);
        }
    }
    public string H()
    {
        return fcz;
    }
    public void i(string value)
    {
        fcz = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string CU()
    {
        return H();
    }
    public string C()
    {
        return fda;
    }
    public void V(string value)
    {
        fda = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string CL()
    {
        return C();
    }
    public string Q()
    {
        return o;
    }
    public void R(string value)
    {
        o = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string CX()
    {
        return Q();
    }
    public int U()
    {
        return fdb;
    }
    public void n(int value)
    {
        fdb = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int CK()
    {
        return U();
    }
    public int K()
    {
        return N;
    }
    public void g(int value)
    {
        N = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int CD()
    {
        return K();
    }
    public bool b()
    {
        return G;
    }
    public void C(bool value)
    {
        G = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool Cb()
    {
        return b();
    }
    public string E()
    {
        return F;
    }
    public void Q(string value)
    {
        F = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string CA()
    {
        return E();
    }
    public string n()
    {
        return fdc;
    }
    public void O(string value)
    {
        fdc = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Cm()
    {
        return n();
    }
    public string S()
    {
        return fdd;
    }
    public void a(string value)
    {
        fdd = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Cy()
    {
        return S();
    }
    public bool R()
    {
        return v;
    }
    public void x(bool value)
    {
        v = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool CE()
    {
        return R();
    }
    public bool p()
    {
        return y;
    }
    public void E(bool value)
    {
        y = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool CI()
    {
        return p();
    }
    public int V()
    {
        return I;
    }
    public void @if(int value)
    {
        I = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int Cn()
    {
        return V();
    }
    public string J()
    {
        return L;
    }
    public void ii(string value)
    {
        L = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string CS()
    {
        return J();
    }
    public bool g()
    {
        return fde;
    }
    public void iP(bool value)
    {
        fde = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool CR()
    {
        return g();
    }
    public string t()
    {
        return X;
    }
    public void iV(string value)
    {
        X = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Cp()
    {
        return t();
    }
    public int Z()
    {
        return fdf;
    }
    public void iR(int value)
    {
        fdf = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int Cw()
    {
        return Z();
    }
    public bool CH()
    {
        return e;
    }
    public void ih(bool value)
    {
        e = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool CV()
    {
        return CH();
    }
    public int CC()
    {
        return fdg;
    }
    public void ik(int value)
    {
        fdg = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int CJ()
    {
        return CC();
    }
    public string Co()
    {
        return fdh;
    }
    public void @in(string value)
    {
        fdh = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Cg()
    {
        return Co();
    }
    public string CF()
    {
        return D;
    }
    public void ig(string value)
    {
        D = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Ct()
    {
        return CF();
    }
    public bool CQ()
    {
        return fdi;
    }
    public void iy(bool value)
    {
        fdi = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool CZ()
    {
        return CQ();
    }
    public Qcx()
    {
        fcz = ""; fda = ""; o = ""; fdb = -1; G = false; F = ""; fdc = ""; fdd = ""; v = false; y = false; I = -1; L = ""; fde = false; X = ""; fdf = -1; e = false; fdh = ""; D = ""; fdi = false;
    }
    public override void Lu()
    {
        base.Lu();
    }
}
}
