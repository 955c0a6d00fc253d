/*
 * Node of the schema tree that IJJ reads: a name, minimum and maximum occurrences (both 1 by
 * default), a flag, and an ordered list of child nodes. IJJ converts a node with any children into
 * a container, an IJq when the flag is set, and a childless node into a segment.
 */
using System;

namespace ibe160C {

internal sealed class IJn : uK
{
    public IJn() {
        this.minOccurs = 1;
        maxOccurs = 1;
        this.flag = false;
    }

    string name = "";

    public string K() {
        return this.name;
    }

    public void m(String value) {
        this.name = value;
    }

    int minOccurs;
    int maxOccurs;
    bool flag;

    public int m() {
        return this.minOccurs;
    }

    public void F(int value) {
        this.minOccurs = value;
    }

    public int F() {
        return maxOccurs;
    }

    public void w(int value) {
        maxOccurs = value;
    }

    public bool H() {
        return this.flag;
    }

    public void P(bool value) {
        this.flag = value;
    }

    EngineArrayList children = new EngineArrayList();

    public EngineArrayList P() {
        return children;
    }

    public void q(IJn child) {
        children.Add((Object) child);
    }

    public bool C() {
        return children.j() > 0;
    }
}
}
