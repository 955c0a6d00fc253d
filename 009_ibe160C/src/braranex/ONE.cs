/*
 * Holds one node of a schema tree. Each node has four text fields (name, description, code and
 * text value) kept in dk buffers, integer settings for repeat count, maximum length, position and
 * usage, a required flag, and ordered lists of child nodes and attributes. Adding a child calls
 * w() on the node's text buffer, the same call other code here uses to empty a buffer, so the text
 * value is cleared each time a child is added.
 */
using System;
using System.Web.SessionState;
using System.Security.Cryptography;

namespace braranex {
internal sealed class ONE : Lz {
    private bool required;
    private int repeatCount;
    private int maxLength;
    private dk name = new dk();
    private dk description = new dk();
    private dk code = new dk();
    private dk text = new dk ();
    private int position;
    private int usage;
    internal static byte[] Ie;
    private fL attributes = new fL();
    private fL children = new fL();

    /// <summary>
    /// Defaults: position -1 lies outside any valid index, repeat count and usage start at 1, and
    /// there is no length limit of 0.
    /// </summary>
    public ONE() {
        maxLength = 0;
        position = -1;
        required = false;
        repeatCount = 1;
        usage = 1;
    }

    // text value, accessor methods
    public String X() {
        return text.h();
    }

    public void v(String x) {
        text.d(x);
    }

    public String h() {
        return name.h();
    }

    public void k(String n) {
        name.d(n);
    }

    public String M() {
        return description.h();
    }

    public void c(String x) {
        description.d(x);
    }

    public String a() {
        return code.h();
    }

    public void P(String c) {
        code.d(c);
    }
    
    public bool t() {
        return required;
    }

    // throws exception if not valid
    public void j(String cS) {
        dk dk = new dk();
        dk.d (cS);
        dk.e();
        dk.a();
        if (dk.R("1") || dk.R("yes") || dk.R("true")) {
            required = true;
        }
        else if (dk.R("0") || dk.R("no") || dk.R("false")) {
            required = false;
        }
        else {
            throw new Mz (202, "Error parsing boolean value.");
        }
    }

    // accessor methods for int values
    public int P() {
        return repeatCount;
    }

    public void g(int valper) {
        repeatCount = valper;
    }

    public int w() {
        return maxLength;
    }

    public void n(int ml) {
        maxLength = ml;
    }

    public int v() {
        return position;
    }

    public void X(int c) {
        position = c;
    }

    public int c() {
        return usage;
    }

    public void M(int cid) {
        usage = cid;
    }

    public bool L() {
        return children.e() > 0;
    }

    public int b() {
        return children.e();
    }

    /// <summary>
    /// An out-of-range index returns null instead of throwing, for example h(-1) or h(b()).
    /// </summary>
    public ONE h(int i) {
        return (i < 0 || i >= children.e()) ? null : (ONE)children.d(i);
    }

    public void F(ONE c) {
        children.Add (c);
        text.w();
    }

    public void vs(ONi a) {
        attributes.Add(a);
    }

    public int S() {
        return attributes.e();
    }

    /// <summary>
    /// Same bounds rule as the child lookup: an index outside 0..S()-1 yields null.
    /// </summary>
    public ONi vv(int i) {
        return (i < 0 || i >= attributes.e()) ? null : (ONi)attributes.d(i);
    }
}    // class
}
