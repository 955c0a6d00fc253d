/*
 * Segment definition: a name plus an ordered list of IJv element definitions, which IJJ fetches by
 * segment name and expands into an EdifactSegment's elements.
 */
using System;

namespace ibe160C {

internal sealed class IJC : uK
{
    public IJC() {
    }

    public IJC(String name) {
        this.name = name;
    }

    string name = "";
    public string x() {
        return this.name;
    }

    EngineArrayList elements = new EngineArrayList();
    public int d() {
        return elements.j();
    }

    public IJv v(int index) {
        return (IJv) elements.T(index);
    }

    public void e(IJv element) {
        elements.Add((Object) element);
    }
}
}
