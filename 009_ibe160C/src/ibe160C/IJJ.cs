/*
 * Builds an EdifactMessageDescriptor from the schema that IJE.i reads for the given path and
 * option. The IJl node tree is walked recursively. Nodes with children become containers: IJq when
 * the node's H() flag is set, otherwise Ilg. Childless nodes become EdifactSegment objects, filled
 * from the IJC definition of the same name. Each element definition is emitted b() times, as an
 * Ivf composite when i() is true or an IJO otherwise, and composites recurse into their own
 * children. A null node or a segment without a definition stops the conversion with an exception.
 */
using System;

namespace ibe160C {

internal sealed class IJJ : uK
{
    public EdifactMessageDescriptor e(string schemaPath, string option) {
        IJl source = IJE.i(schemaPath, option);

        // Convert the IJl schema to an EdifactMessageDescriptor schema
        EdifactMessageDescriptor schema = new EdifactMessageDescriptor();
        schema.m("JSON");
        schema.w(source.T());
        schema.o(source.q());

        // Name the schema after its parts
        String name = schema.v() + "_" + schema.C() + "_" + schema.o();
        // For example, parts "A", "B" and "C" give the name "A_B_C".
        schema.QI(name);

        AddNodes(schema, source);

        return schema;
    }

    private void AddNodes(IlP parent, IJl source) {
        for(int index = 0; index < source.x(); index++){
            IJn node = source.w(index);
            if(node == null) {
                throw new EdiEngineException(1044, "Cannot find schema.");
            }

            // Convert IJn to IlP
            ConvertNode(parent, source, node);
        }
    }

    private void ConvertNode(IlP parent, IJl source, IJn node) {
        if (node.C()) {
            IlP container = null;
            if (node.H()) {
                container = new IJq();
            }
            else {
                container = new Ilg();
            }
            // The container is attached to its parent before its children are converted, so the
            // recursive calls below fill a container that is already linked.
            parent.QD(container);
            String name = node.K();
                if (!Iul.w(name)) {
                    container.QI(name);
                }

            container.QN(node.F());
            container.QY(node.m());
            EngineArrayList children = node.P();
            for(int index = 0; index < children.j(); index++){
                IJn child = (IJn) children.T(index);
                ConvertNode(container, source, child);
            }
        }
        else {
            EdifactSegment segment = new EdifactSegment();
            parent.QD(segment);

            segment.F(node.K());
            segment.QY(node.m());
            segment.QN(node.F());
            // The display name comes from the segmentNames table through Iul.e, keyed by the node
            // name.
            segment.QI(Iul.e(segmentNames, node.K(), false));
            // Every leaf node needs a matching IJC in the source; a missing one raises the
            // exception built by Iul.wj, which names the segment.
            IJC definition = source.T(node.K());
            if (definition == null) {
                throw Iul.wj("Could not find segment " + node.K());
            }
            AddElements(segment, definition);
        }
    }

    private void AddElements(EdifactSegment segment, IJC definition) {
        // position runs across every element and every repeat of the segment, so fallback names
        // are numbered in sequence: definitions A with b() = 2 and B with b() = 1 get positions 1,
        // 2, 3 and repeats 1, 2, 1.
        int index = 0;
        int position = 0;

        for(index = 0; index < definition.d(); index++){
            IJv elementDef = definition.v(index);
            IvA element;
            int repeat = 0;
            // Both counters advance inside the call arguments, so the loop header has no
            // increment; a b() of zero adds no element for that definition.
            for(repeat = 0; repeat < elementDef.b(); ){
                if (elementDef.i()) {
                    element = CreateComposite(elementDef, segment.ps(), ++position, ++repeat);
                }
                else {
                    element = this.CreateElement(elementDef, segment.ps(), ++position, ++repeat);
                }
                segment.d(element);
            }
        }
    }

    // Convert an IJv to a Ivf
    private Ivf CreateComposite(IJv definition, String parentName, int position, int repeat) {
        Ivf composite = new Ivf();
        String name = GetName(definition, parentName, position);
        String id = GetId(definition, repeat);
        int index = 0;
        // Children are numbered by their definition index plus one, so all repeats of one child
        // share a position: a first child with b() = 2 yields two entries at position 1, with
        // repeats 1 and 2.
        for(index = 0; index < definition.r(); index++){
            IJv childDef = definition.d(index);
            int childRepeat = 0;
            for(childRepeat = 0; childRepeat < childDef.b(); ){
                if (childDef.i()) {
                    composite.m(CreateComposite(childDef, name, index + 1, ++childRepeat));
                }
                else {
                    composite.m(this.CreateElement(childDef, name, index + 1, ++childRepeat));
                }
            }
        }
        // The name was computed before the children so that they can use it as their parentName
        // fallback.
        composite.b(name);
        composite.l(id);
        composite.i(definition.d());
        composite.S(ToInt(definition.H()));
        composite.y(definition.n());
        return composite;
    }

    // Convert an IJv to an IJO
    private IJO CreateElement(IJv definition, String parentName, int position, int repeat) {
        IJO element = new IJO();
        ((IvA) element).b(GetName(definition, parentName, position));
        element.l(GetId(definition, repeat));
        element.i(definition.d());
        element.w(definition.G());
        element.A(definition.e());
        element.m(Iul.b(definition.A()));
        element.S(ToInt(definition.H()));
        element.y(definition.n());
        // Code values are copied only from the first list, UO(0), and only when q() reports at
        // least one list.
        if (definition.q() > 0) {
            IJu codes = definition.UO(0);
            int count = codes.l();
            for(int index = 0; index < count; index++){
                element.w(codes.q(index), codes.P(index));
            }
        }
        return element;
    }

    private String GetName(IJv definition, String parentName, int position) {
        // An explicit name is used after '#' is replaced; otherwise the name comes from
        // Iul.C(parentName, position).
        if (!Iul.w(definition.m())) {
            return Sanitize(definition.m());
        }
        else {
            return Iul.C(parentName, position);
        }
    }

    private String GetId(IJv definition, int repeat) {
        if (!Iul.w(definition.w())) {
            return Sanitize(definition.w());
        }
        else return "";
    }

    private String Sanitize(String value) {
        // For example, "A#1" becomes "A_1".
        return value.Replace('#', '_');
    }

    private int ToInt(bool value) {
        if (value) return 1;
        else return 0;
    }

System.Collections.Hashtable segmentNames = new System.Collections.Hashtable();
}
}
