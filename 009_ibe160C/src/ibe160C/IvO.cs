namespace ibe160C {
    // Receiver of the segments the EDI parser reads.
    internal interface IvO {
        void Ek(EdiStandardHandler standard, string envelopePath);
        void Qp(string tag);
        void QQ(EdiSegment segment);
        void QV(EdiSegment segment);
        void Qs(EdiSegment segment);
        void Qc(EdiSegment segment);
        void QE(EdiSegment segment);
        void QO(EdiSegment segment);
        void Qg(EdiSegment segment);
        void Qh(EdiSegment segment);
        void Qk(string loopName);
        void QB();
    }
}
