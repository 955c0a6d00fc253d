namespace ibe160C {
    // CMS EnvelopedData: recipient infos (a, of CmsKeyTransRecipientInfo) and the encrypted content info (v).
    internal sealed class CmsEnvelopedData : Asn1Value {
        public Asn1Value a;
        public Content v;

        public CmsEnvelopedData(Asn1Value node) : base(node) {
            int index = 1;
            Asn1Value next = At(index);
            if (next != null && next.tagClass == 0x80 && next.ado == 0) next = At(++index);
            if (next != null) {
                a = next;
                EngineArrayList infos = new EngineArrayList();
                for (int i = 0; i < next.m(); i++) infos.Add(new CmsKeyTransRecipientInfo(next.r(i)));
                a.adt = infos;
            }
            Asn1Value content = At(index + 1);
            if (content != null) v = new Content(content);
        }

        // EncryptedContentInfo: content type (x), algorithm (bdg) and the encrypted octets.
        internal sealed class Content : Asn1Value {
            public Asn1Value x;
            public Alg bdg;
            public Asn1Value content;

            public Content(Asn1Value node) : base(node) {
                x = At(0);
                if (At(1) != null) bdg = new Alg(At(1));
                content = At(2);
            }
        }
    }
}
