/*
 * Holds a SAML subject confirmation as plain strings plus a nested QcD identifier. O reads a
 * TElSAMLSubjectConfirmationElement into the fields, turning its dates into text with zE.M. Y
 * builds the element back, parsing that text with zE.i and choosing the identifier element type
 * from A's values. Lj supplies a blank instance for ko to fill from another Qcb, and Lu hands A to
 * zE.J before the base cleanup.
 */
namespace sbx220w
{
using SBXMLSAMLCore;

    public class Qcb : zs
{
    /// <summary>
    /// As O fills them: Q is the Method, F Recipient, fcs InResponseTo, fct AType, L Address, o the
    /// NotBefore text and H the NotOnOrAfter text; A holds the identifier.
    /// </summary>
    protected internal string H; protected internal string fcs; protected internal string o; protected internal string F; protected internal string Q; protected internal string fct; protected internal string L; protected internal QcD A;
    public override zs Lj()
    {
        return new Qcb();
    }
    public override void ko(zs source)
    {
        if (!(source is Qcb)) zE.Y();
        // The source's identifier goes into this instance's own A through ko, so the A object
        // itself is not replaced.
        A.ko((zs)((Qcb)source).A);
        H = ((Qcb)source).O(); fcs = ((Qcb)source).J(); o = ((Qcb)source).Z(); F = ((Qcb)source).BR(); Q = ((Qcb)source).BB(); fct = ((Qcb)source).By(); L = ((Qcb)source).BA();
    }
    public void O(TElSAMLSubjectConfirmationElement element, TElSAMLSecurityHandler handler)
    {
        if (!(element is TElSAMLSubjectConfirmationElement)) zE.Y();
        Q = element._Method;
        if (element.ID != null) A.Q(element.ID, handler);
        // Without confirmation data the six data fields keep whatever values they held before this
        // call.
        if (element.SubjectConfirmationData == null) return;
        F = element.SubjectConfirmationData.Recipient;
        fcs = element.SubjectConfirmationData.InResponseTo;
        fct = element.SubjectConfirmationData.AType;
        L = element.SubjectConfirmationData.Address;
        o = zE.M(element.SubjectConfirmationData.NotBefore);
        H = zE.M(element.SubjectConfirmationData.NotOnOrAfter);
    }
    public void Y(TElSAMLSubjectConfirmationElement element, TElSAMLSecurityHandler handler)
    {
        // Method is required: null or "" throws zi with code 1048580 before anything is written to
        // the element.
        if (((string)(Q)) != null && ((string)(Q)).Length > 0) element._Method = Q; else throw new zi(1048580, "Invalid value : SubjectConfirmation.Method");
        if ((!(A.n())))
        {
            // A NameID element is chosen when zE.l holds for A.d() or A.GG(), or fails for any of
            // A.Z(), A.GX(), A.Gl() or A.S(); otherwise a base ID element is used.
            if ((zE.l(A.d()) || zE.l(A.GG()) || (!(zE.l(A.Z()))) || (!(zE.l(A.GX()))) || (!(zE.l(A.Gl())))) || (!(zE.l(A.S())))) element.ID = new TElSAMLNameIDElement(); else element.ID = new TElSAMLBaseIDElement();
            A.n(element.ID, handler);
        }
        // A data element is created only when zE.l fails for at least one of the six values;
        // otherwise the element's SubjectConfirmationData is left as it was.
        if (!zE.l(F) || !zE.l(fcs) || !zE.l(fct) || !zE.l(L) || !zE.l(o) || !zE.l(H))
        {
            element.SubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
            element.SubjectConfirmationData.Recipient = F;
            element.SubjectConfirmationData.InResponseTo = fcs;
            element.SubjectConfirmationData.AType = fct;
            element.SubjectConfirmationData.Address = L;
            // Empty date strings are skipped, so o = "" leaves NotBefore at the new element's
            // default rather than passing "" to zE.i.
            if (((string)(o)) != null && ((string)(o)).Length > 0) element.SubjectConfirmationData.NotBefore = zE.i(o);
            if (((string)(H)) != null && ((string)(H)).Length > 0) element.SubjectConfirmationData.NotOnOrAfter = zE.i(H);
        }
    }
    public string R()
    {
        return A.ToString();
    }
    public void V(string text)
    {
        // Counterpart of R: fills A from text through the shared QTx.rm helper.
        QTx.rm.l().O(text, A);
    }
    public string S()
    {
        return H;
    }
    public void b(string value)
    {
        H = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string O()
    {
        return S();
    }
    public string C()
    {
        return fcs;
    }
    public void l(string value)
    {
        fcs = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string J()
    {
        return C();
    }
    public string x()
    {
        return o;
    }
    public void i(string value)
    {
        o = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string Z()
    {
        return x();
    }
    public string E()
    {
        return F;
    }
    public void U(string value)
    {
        F = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string BR()
    {
        return E();
    }
    public string M()
    {
        return Q;
    }
    public void J(string value)
    {
        Q = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string BB()
    {
        return M();
    }
    public string U()
    {
        return fct;
    }
    public void K(string value)
    {
        fct = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string By()
    {
        return U();
    }
    public string l()
    {
        return L;
    }
    public void d(string value)
    {
        L = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string BA()
    {
        return l();
    }
    public Qcb()
    {
        // Every string starts empty, so Y throws until the Method is set through J(string).
        H = ""; fcs = ""; o = ""; F = ""; Q = ""; fct = ""; L = "";
        A = new QcD();
    }
    public override void Lu()
    {
        object identifier = A;
        // A is passed by reference and the result is cast back, so whatever zE.J leaves in the
        // variable replaces A.
        zE.J(ref identifier);
        A = (QcD)identifier;
        base.Lu();
    }
}
}
