namespace ibe160C {
    // X12 standard of the EDI parser: ISA/GS/ST envelopes. The ISA header has fixed widths, so its
    // delimiters are read by position: element separator at 3, repetition separator (ISA11, from
    // version 00402 on) at 82, component separator at 104 and segment terminator at 105.
    internal sealed class X12StandardHandler : EdiStandardHandler {
        private bool repetitionSeparator = true;
        private bool strict;
        private IuE headerParser = new IuE();
        private EdifactSegment isa = new EdifactSegment();
        private EdifactSegment gs = new EdifactSegment();
        private EdifactSegment ge = new EdifactSegment();
        private EdifactSegment iea = new EdifactSegment();

        public X12StandardHandler() {
            p = new string[] { "ISA", "GS", "ST", "SE", "GE", "IEA" };
            headerParser.e(null);
            BuildSegments();
        }

        public X12StandardHandler(bool repetitionSeparator) : this() {
            this.repetitionSeparator = repetitionSeparator;
        }

        /// <summary>Sets whether ISA11 is read as the repetition separator.</summary>
        public void w(bool value) { repetitionSeparator = value; }

        /// <summary>Sets whether segments end at line breaks (the ISA header ended with one).</summary>
        public void i(bool lineBreaks) {
            if (lineBreaks) j().S('\0');
        }

        /// <summary>Sets whether the ISA header must keep its fixed widths exactly.</summary>
        public void S(bool value) { strict = value; }

        public override int pg() { return 0; }

        public override void QN(EdiDelimiters o) {
            o.P('*');
            o.S('~');
            o.C(':');
            o.b('^');
        }

        /// <summary>Interchange control number (ISA13).</summary>
        public override string Qf(EdiSegment t) { return t.QM(12); }

        /// <summary>Group control number (GS06).</summary>
        public override string QJ(EdiSegment t) { return t.QM(5); }

        /// <summary>Transaction set control number (ST02).</summary>
        public override string Qu(EdiSegment t) { return t.QM(1); }

        /// <summary>Transaction set identifier code (ST01).</summary>
        public override string QB(EdiSegment t) { return t.QM(0); }

        /// <summary>Keeps the version of the group (GS08), or the one a transaction set names (ST03), as the control version.</summary>
        public override void QD(EdiSegment t) {
            if ("GS".Equals(t.T()) && t.QD(7)) QL(t.QM(7));
            if ("ST".Equals(t.T()) && t.QD(2)) QL(t.QM(2));
        }

        public override EdifactSegment QW(string t) {
            switch (t) {
                case "ISA": return isa;
                case "GS": return gs;
                case "GE": return ge;
                case "IEA": return iea;
            }
            return null;
        }

        /// <summary>Reads the ISA header: takes the delimiters from their fixed places and parses it.</summary>
        public override EdiSegment QM(string t) {
            if (!t.StartsWith("ISA") || t.Length < 106) throw new EdiEngineException(1099, "Could not locate a complete ISA segment.");
            if (strict && t[103] != t[3]) throw new EdiEngineException(1100, "Invalid ISA segment: fixed widths are not kept.");
            EdiDelimiters o = j();
            o.P(t[3]);
            o.C(t[104]);
            char terminator = t[105];
            o.S(terminator == '\r' || terminator == '\n' ? '\0' : terminator);
            string version = t.Substring(84, 5);
            char repetition = t[82];
            o.b(repetitionSeparator && string.CompareOrdinal(version, "00402") >= 0 && repetition != 'U' && !char.IsLetterOrDigit(repetition) ? repetition : '\0');
            QI(o);
            headerParser.m();
            // ISA11 and ISA16 hold the repetition and component separators themselves, so the header is read without them.
            EdiDelimiters header = new EdiDelimiters();
            header.cc(o);
            header.C('\0');
            header.b('\0');
            headerParser.r(header);
            headerParser.pO(isa);
            headerParser.C(t.Substring(0, 106));
            headerParser.pY();
            return headerParser.K();
        }

        /// <summary>The ISA header has no separate delimiter advice.</summary>
        public override string ph() { return ""; }

        public override void Qa(EdiSegment t) { t.QL(isa); }

        public override void Qz(EdiSegment t) { t.QL(gs); }

        /// <summary>Starts a transaction set header (ST) for the transaction named.</summary>
        public override void cB(EdifactMessageDescriptor bf, string t, EdiSegment o) {
            if (bf != null) o.QL(bf.QW(0));
            else o.QN("ST");
            o.y(0, t);
        }

        /// <summary>ISA13, GS06 and ST02 must be there.</summary>
        public override void ps(EdiSegment t) {
            if ("ISA".Equals(t.T()) && !t.QD(12)) throw Iul.TT(t.x(), "Control Number");
            if ("GS".Equals(t.T()) && !t.QD(5)) throw Iul.TT(t.x(), "Control Number");
            if ("ST".Equals(t.T()) && !t.QD(1)) throw Iul.TT(t.x(), "Control Number");
        }

        private void Simple(EdifactSegment segment, string name, int type, int min, int max, string description) {
            segment.X(name, type, min, max, false, description);
        }

        private void BuildSegments() {
            isa.o(); gs.o(); ge.o(); iea.o();
            isa.QI("ISA"); isa.F("ISA");
            string[] names = { "Authorization Information Qualifier", "Authorization Information", "Security Information Qualifier", "Security Information",
                "Interchange ID Qualifier", "Interchange Sender ID", "Interchange ID Qualifier", "Interchange Receiver ID", "Interchange Date", "Interchange Time",
                "Repetition Separator", "Interchange Control Version Number", "Interchange Control Number", "Acknowledgment Requested", "Usage Indicator", "Component Element Separator" };
            int[] widths = { 2, 10, 2, 10, 2, 15, 2, 15, 6, 4, 1, 5, 9, 1, 1, 1 };
            int[] types = { 3, 3, 3, 3, 3, 3, 3, 3, 5, 6, 3, 3, 4, 3, 3, 3 };
            for (int i = 0; i < names.Length; i++) Simple(isa, "ISA" + (i + 1).ToString("00"), types[i], widths[i], widths[i], names[i]);
            gs.QI("GS"); gs.F("GS");
            Simple(gs, "GS01", 3, 2, 2, "Functional Identifier Code");
            Simple(gs, "GS02", 3, 2, 15, "Application Sender's Code");
            Simple(gs, "GS03", 3, 2, 15, "Application Receiver's Code");
            Simple(gs, "GS04", 5, 8, 8, "Date");
            Simple(gs, "GS05", 6, 4, 8, "Time");
            Simple(gs, "GS06", 4, 1, 9, "Group Control Number");
            Simple(gs, "GS07", 3, 1, 2, "Responsible Agency Code");
            Simple(gs, "GS08", 3, 1, 12, "Version / Release / Industry Identifier Code");
            ge.QI("GE"); ge.F("GE");
            Simple(ge, "GE01", 4, 1, 6, "Number of Transaction Sets Included");
            Simple(ge, "GE02", 4, 1, 9, "Group Control Number");
            iea.QI("IEA"); iea.F("IEA");
            Simple(iea, "IEA01", 4, 1, 5, "Number of Included Functional Groups");
            Simple(iea, "IEA02", 4, 9, 9, "Interchange Control Number");
        }
    }
}
