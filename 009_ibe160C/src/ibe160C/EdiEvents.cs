namespace ibe160C {
    // Events the EDI reader engine (EdiReaderEngine) raises on the component that owns it.
    internal interface Ium {
        void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment);
        void FireEndInterchange(string tag, string controlNumber, string fullSegment);
        void FireEndLoop();
        void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment);
        void FireError(int errorCode, string description);
        void FireResolveSchema(string transactionCode, string standardVersion);
        void FireSegment(string tag, string name, string loopName, string fullSegment);
        void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment);
        void FireStartInterchange(string tag, string controlNumber, string fullSegment);
        void FireStartLoop(string name);
        void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment);
        void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition);
    }

    // Events the EDI translator engine (Ivr) raises on its owner.
    internal interface IuO {
        void s(int code, string message);
        void c(string errorChars, string message);
        void T(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition);
        void h(string tag, string controlNumber, string fullSegment);
        void o(string tag, string controlNumber, string fullSegment);
        void X(string tag, string controlNumber, string code, string fullSegment);
        void T(string name);
        void X();
        void T(string tag, string controlNumber, int count, string fullSegment);
        void K(string tag, string controlNumber, int count, string fullSegment);
        void x(string tag, string controlNumber, string fullSegment);
        void L(string tag, string name, string loopName, string fullSegment);
    }

    // Events the EDI writer engine (EdiWriterEngine) raises on its owner.
    internal interface Ivt {
        void FireError(int code, string message);
        void FireWarning(int code, string message, int segmentNumber, string segmentTag, string elementPosition, string componentPosition, int errorCode);
        void FireOutput(byte[] data);
    }
}
