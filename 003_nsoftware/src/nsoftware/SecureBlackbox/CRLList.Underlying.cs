namespace nsoftware.SecureBlackbox {
    // Written from its callers (MailReader, like the other validating components, hands a CRLList/OCSPResponseList back
    // to its engine as the engine's list): the engine list made from the public items, each item's own holder (a CRL the validator
    // made has none, and its Unwrap raises "unsupported").
    public sealed partial class CRLList {
        internal Core.CrlList GetUnderlyingObject() {
            Core.CrlList list = new Core.CrlList();
            foreach (CRL crl in this)
                list.Add(crl.Unwrap());
            return list;
        }
    }

    public sealed partial class OCSPResponseList {
        internal Core.OcspResponseList GetUnderlyingObject() {
            Core.OcspResponseList list = new Core.OcspResponseList();
            foreach (OCSPResponse response in this)
                list.Add(response.Unwrap());
            return list;
        }
    }
}
