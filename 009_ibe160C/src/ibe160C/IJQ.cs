/*
 * Loop node of the schema tree, tagged with type code 2, which IJh treats as a loop; it serializes
 * as a loop element carrying minOccurs and maxOccurs attributes.
 */
using System;

namespace ibe160C {

internal sealed class IJq : IlP
{
    public IJq() {
        QL(2);
    }

    // The name is taken from the first child
    public override string ps() {
        // Reads the first child through Qa(0) when ps(0) is true, otherwise through QM(0), and
        // gives empty when there are no children.
        if (ps(0)) {
            return Qa(0).ps();
        }
        else if (this.S() > 0) {
            return QM(0).ps();
        }
        else return "";
    }

    public override string ToString() {
        // Gives text such as "{ X[0,5] }" from the name, v() and C().
        return "{ " + ps() + "[" + this.v() + "," + C() + "] }";
    }

    public override XmlElementNode pc() {
        EngineArrayList attributes = new EngineArrayList();
        attributes.Add((Object) XmlNodeFactory.r("name", o()));
        attributes.Add((Object) XmlNodeFactory.P("minOccurs", this.v()));
        attributes.Add((Object) XmlNodeFactory.P("maxOccurs", C()));
        XmlElementNode node = XmlNodeFactory.K("loop", attributes, "");
        pE(node);
        return node;
    }
}
}
