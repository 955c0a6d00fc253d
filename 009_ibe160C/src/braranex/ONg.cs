using System;
using System.Collections;
using System.Web.SessionState;


namespace braranex {
/// <summary>
/// Schema with its ordered element list and a lookup table, which must be set before it is used.
/// </summary>
internal sealed class ONg : Lz {
    private dk name = new dk();
    private dk description = new dk();      // description of the schema
    private fL elements = new fL();      // vector of elements used by the schema
    private Hashtable table;

    // accessor methods for fields

    public String h() {
        return name.h();
    }

    public void F(String n) {
        name.d(n);
    }

    public String v() {
        return description.h();
    }

    public void L(String cf) {
        description.d(cf);
    }

    public ONy P (int index) {
        return (ONy)elements.d (index);
    }

    public int S() {
        return elements.e();
    }

    public void v(fL vce) {
        elements = vce;
    }

    public void Y(Hashtable sE1) {
        table = sE1;
    }

    /// <summary>
    /// Throws if no table has been assigned.
    /// </summary>
    public ONH X(String p) {
        // returns null if not found
        return (ONH) table [p];
    }
}    // class
}
