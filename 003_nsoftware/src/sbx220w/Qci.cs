/*
 * Stores a flat set of strings, flags and ints, each with a getter and a setter, plus SpecialName
 * forwarders that ko reads from the source. n puts the values back to their defaults, and the
 * constructor calls it, so a new instance starts with O = "2.0", fcy = 3 and the rest empty, false
 * or zero. Lj and ko let a caller make a blank instance and fill it from another Qci.
 */
namespace sbx220w
{
using SBXMLSAMLProtocol;
    public class Qci : zs
{
    protected internal string O; protected internal string N; protected internal bool X; protected internal string I; protected internal int fcu; protected internal int G; protected internal string fcv; protected internal string fcw; protected internal string fcx; protected internal string r; protected internal string F; protected internal int fcy; protected internal int o; protected internal int w; protected internal string e;
    public override zs Lj()
    {
        return new Qci();
    }
    public override void ko(zs source)
    {
        // The parameter is typed zs, so null and any other zs subclass reach zE.Y here.
        if (!(source is Qci)) zE.Y();
        this.O = (string)(((Qci)source).Dq()); X = (bool)(((Qci)source).DC()); I = (string)(((Qci)source).Ds()); fcv = (string)(((Qci)source).Dl()); fcx = (string)(((Qci)source).DA()); r = (string)(((Qci)source).DE()); F = (string)(((Qci)source).DK()); N = (string)(((Qci)source).DV()); fcw = (string)(((Qci)source).DW()); fcu = (int)(((Qci)source).DU()); fcy = (int)(((Qci)source).DT()); o = (int)(((Qci)source).Do()); w = (int)(((Qci)source).DG()); e = (string)(((Qci)source).Dh());
    }
    public void n()
    {
        // Calling n on a live instance also overwrites every value it lists that was set through
        // the setters.
        O = "2.0"; X = false; I = ""; fcv = ""; fcx = ""; r = ""; F = ""; N = ""; fcw = ""; fcu = 0; fcy = 3; o = 0; w = 0; e = "";
    }
    public string J()
    {
        return O;
    }
    public void H(string value)
    {
        O = value;
    }
    public string C()
    {
        return N;
    }
    public void C(string value)
    {
        N = value;
    }
    public bool K()
    {
        return X;
    }
    public void Q(bool value)
    {
        X = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool DC()
    {
        return K();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void Z(bool value)
    {
        Q(value);
    }
    /// <summary>
    /// V() reads I, but V(int) sets fcy.
    /// </summary>
    public string V()
    {
        return I;
    }
    public void U(string value)
    {
        I = value;
    }
    /// <summary>
    /// U() reads fcu, while K(int) is the setter that writes fcu.
    /// </summary>
    public int U()
    {
        return fcu;
    }
    public void K(int value)
    {
        fcu = value;
    }
    public int l()
    {
        return G;
    }
    public void b(int value)
    {
        G = value;
    }
    public string W()
    {
        return fcv;
    }
    public void E(string value)
    {
        fcv = value;
    }
    public string E()
    {
        return fcw;
    }
    /// <summary>
    /// n(string) sets fcw, unlike n(), which resets every field it lists.
    /// </summary>
    public void n(string value)
    {
        fcw = value;
    }
    public string i()
    {
        return fcx;
    }
    public void S(string value)
    {
        fcx = value;
    }
    /// <summary>
    /// Dr reads w and Dm reads o, and the forwarders DG and Do keep that pairing, which ko relies
    /// on when it copies o and w.
    /// </summary>
    public string DP()
    {
        return r;
    }
    public void R(string value)
    {
        r = value;
    }
    public string Dy()
    {
        return F;
    }
    public void p(string value)
    {
        F = value;
    }
    public int Dn()
    {
        return fcy;
    }
    public void V(int value)
    {
        fcy = value;
    }
    public int Dr()
    {
        return w;
    }
    /// <summary>
    /// J(int) sets w, while J() reads O.
    /// </summary>
    public void J(int value)
    {
        w = value;
    }
    public int Dm()
    {
        return o;
    }
    public void g(int value)
    {
        o = value;
    }
    public string DJ()
    {
        return e;
    }
    public void t(string value)
    {
        e = value;
    }
    /// <summary>
    /// Each getter forwarder has a setter forwarder for the same field, so DG and CH both work on
    /// w, and DX and CC both work on G.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int DG()
    {
        return Dr();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CH(int value)
    {
        J(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int DX()
    {
        return l();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CC(int value)
    {
        b(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string DK()
    {
        return Dy();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void Co(string value)
    {
        p(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int DT()
    {
        return Dn();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CF(int value)
    {
        V(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Dq()
    {
        return J();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CQ(string value)
    {
        H(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string DV()
    {
        return C();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CU(string value)
    {
        C(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Ds()
    {
        return V();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CL(string value)
    {
        U(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int DU()
    {
        return U();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CX(int value)
    {
        K(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Dl()
    {
        return W();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CK(string value)
    {
        E(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int Do()
    {
        return Dm();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CD(int value)
    {
        g(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string DW()
    {
        return E();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void Cb(string value)
    {
        n(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string DA()
    {
        return i();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void CA(string value)
    {
        S(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string DE()
    {
        return DP();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void Cm(string value)
    {
        R(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Dh()
    {
        return DJ();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void Cy(string value)
    {
        t(value);
    }
    public Qci()
    {
        // The constructor goes through n, so new instances and reset ones get the same defaults.
        Qci self = this;
        self.n();
    }
    public override void Lu()
    {
        base.Lu();
    }
}
}
