namespace ibe160C {
    // Receiver of the validation errors the EDI schema code finds.
    internal interface Ivw {
        void s(int code, string message, int segmentIndex, string segmentName, string elementReference, string dataType, string level, int position);
    }
}
