namespace ibe160C {
    // Receiver of the segments the EDI parser reads.
    internal interface IvO {
        void Ek(IuI standard, string envelopePath);
        void Qp(string tag);
        void QQ(IlJ segment);
        void QV(IlJ segment);
        void Qs(IlJ segment);
        void Qc(IlJ segment);
        void QE(IlJ segment);
        void QO(IlJ segment);
        void Qg(IlJ segment);
        void Qh(IlJ segment);
        void Qk(string loopName);
        void QB();
    }
}
