namespace ibe160C {
    // The short names the engines call EdiSegment (the EDI segment) by, on its members in EdiSegment.cs.
    internal sealed partial class EdiSegment {
        public void QL(EdifactSegment schema) { Reset(schema); }
        public void QY(EdifactSegment schema) { SetSchema(schema); }
        public EdifactSegment w() { return GetSchema(); }
        public int C() { return GetPosition(); }
        public string T() { return GetTag(); }
        public void QN(string tag) { SetTag(tag); }
        public string F() { return GetReference(); }
        public void QB(string reference) { SetReference(reference); }
        public string x() { return GetName(); }
        public Ivm Qu(int index) { return GetElement(index); }
        public int i() { return GetElementCount(); }
        public int q() { return GetUsedElementCount(); }
        public bool QD(int index) { return HasElementValue(index); }
        public string QM(int index) { return GetElementValue(index); }
        public Ivm j() { return GetLastElement(); }
        public void H(int index, int value) { SetElementValue(index, value); }
        public void y(int index, string value) { SetElementValue(index, value); }
        public void e(int index, int component, string value) { SetComponentValue(index, component, value); }
        public IvA QW(int index) { return GetElementSchema(index); }
        public void Qa(Ivm element) { AddElement(element); }
        public void Qz(Ivg component) { AddComponentToLastElement(component); }
        public void ps(Ivg subComponent) { AddSubComponentToLastComponent(subComponent); }
        public void d() { FinishLastElement(); }
        public void pc(EdiDelimiters delimiters) { RebuildLastElementValue(delimiters); }
        public void pE(EdiDelimiters delimiters) { RebuildLastComponentValue(delimiters); }
        public string b() { return GetParentName(); }
        public void QI(int position) { SetPosition(position); }
        public Ivm QJ(string name) { return FindElement(name); }
        public void r(int index, int component, int subComponent, string value) { SetSubComponentValue(index, component, subComponent, value); }
        public void pO(int index) { EnsureElement(index); }
        public void Z() { ResetRepetitions(); }
        public EngineArrayList v() { return GetElements(); }
        public void Qf(object value) { SetUserData(value); }
        public object y() { return GetUserData(); }
        public void P(EdiDelimiters delimiters, int start, bool full, TextBuilder output) { Write(delimiters, start, full, output); }
        public void S(Ivw validator, bool ignoreTrailing) { Validate(validator, ignoreTrailing); }
        public void m(EdifactSegment schema, Ivw validator) { ValidateAgainstSchema(schema, validator); }
        public void pg(Ivw validator) { ValidateRules(validator); }
        public static void M(EdiSegment segment, Ivw validator, Ivf composite, int position, IvP components) { ValidateComposite(segment, validator, composite, position, components); }
        public static void e(EdiSegment segment, Ivw validator, IJO schema, string value, int position, int component) { ValidateElementValue(segment, validator, schema, value, position, component); }
    }

    // The short name of the segment factory's Create.
    internal sealed partial class IlC {
        public EdiSegment x() { return Create(); }
    }
}
