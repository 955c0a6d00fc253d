namespace nsoftware.SecureBlackbox {
    // Written from its callers (MailWriter/MailReader hand the engine's Core.CertificateList2 out as a CertificateList
    // and back): the list made from the engine's entries (a copy: each entry wrapped as a Certificate), and the engine list
    // made from the certificates.
    public sealed partial class CertificateList {
        public CertificateList() {
        }

        internal CertificateList(Core.CertificateList2 list, bool readOnly, int dummy) {
            for (int i = 0; i < list.Count; i++)
                Add(new Certificate(list[i]));
        }

        internal Core.CertificateList2 GetUnderlyingObject() {
            Core.CertificateList2 list = new Core.CertificateList2();
            foreach (Certificate c in this)
                list.Add(c.Unwrap());
            return list;
        }
    }
}
