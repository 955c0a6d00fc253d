namespace nsoftware.SecureBlackbox {
    // Written from its callers (CertificateStorage's PinnedCRL and CRLs hand the engine's Core.CrlHolder out as a CRL
    // and back): a CRL made from the holder's DER keeps the holder and Unwrap returns it. A CRL the validator made keeps no DER
    // (CRL.cs keeps the parsed fields only), so it has no holder to give: Unwrap raises "unsupported".
    public partial class CRL {
        private Core.CrlHolder holder;

        internal CRL(Core.CrlHolder holder) : this(holder.SaveToBytes(), holder.Location) {
            this.holder = holder;
        }

        internal Core.CrlHolder Unwrap() {
            if (holder == null) {
                throw new SecureBlackboxException(new Core.SecureBlackboxErrorBase(1048577, "Unsupported operation: this CRL was not read from a storage"));
            }
            return holder;
        }
    }

    public sealed partial class CRLList {
        public CRLList() {
        }

        internal CRLList(Core.CrlList list, bool readOnly, int dummy) {
            for (int i = 0; i < list.Count; i++) {
                Add(new CRL(list.GetCrl(i)));
            }
        }
    }

    public sealed partial class OCSPResponseList {
        public OCSPResponseList() {
        }

        internal OCSPResponseList(Core.OcspResponseList list, bool readOnly, int dummy) {
            for (int i = 0; i < list.Count; i++) {
                byte[] der = list.GetResponse(i).GetBytes();
                Add(new OCSPResponse(der, 0, der.Length));
            }
        }
    }
}
