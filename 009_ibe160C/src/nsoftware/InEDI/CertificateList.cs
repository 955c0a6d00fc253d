namespace nsoftware.InEDI {
    /// <summary>A list of certificates (a view over the component's list).</summary>
    public sealed class CertificateList : System.Collections.ObjectModel.Collection<Certificate> {
        internal CertificateList(ibe160C.EngineArrayList list, bool readOnly)
            : base(new EngineList<Certificate>(list, readOnly, item => new Certificate((ibe160C.CertificateObject)item), cert => cert.Unwrap())) {
        }
    }
}
