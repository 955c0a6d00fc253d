/*
 * Reads a CMS message from a stream and reports who it is addressed to. The input may be
 * PEM-wrapped, bare base64 or raw bytes. The public x reads the stream chunk by chunk, works out
 * the format from the first bytes, strips the PEM markers and base64-decodes when needed. It
 * passes the bytes through the buffering x(byte[],int,int) to the CMS parser. Once an
 * enveloped-data structure's recipient list is parsed, the parameterless x hands each recipient's
 * distinguished name and serial-number hex string to the Kt given at construction. The format
 * flags and both buffers persist on the instance, so format detection happens only once per
 * instance.
 */
namespace ibe160C {
using System;
using System.Collections;
using System.IO;
    internal sealed class tP {
        internal tP(Kt a) {
            _pk = a;
            _p = new CmsContentInfoParser();
            // Maps attribute OIDs to short names for the DN strings; an OID not listed here stays
            // in dotted form.
            wx.M(_OIDToNameMap, "1.2.840.113549.1.9.1", "E");
            wx.M(_OIDToNameMap, "2.5.4.3", "CN");
            wx.M(_OIDToNameMap, "2.5.4.6", "C");
            wx.M(_OIDToNameMap, "2.5.4.7", "L");
            wx.M(_OIDToNameMap, "2.5.4.8", "S");
            wx.M(_OIDToNameMap, "2.5.4.9", "STREET");
            wx.M(_OIDToNameMap, "2.5.4.10", "O");
            wx.M(_OIDToNameMap, "2.5.4.11", "OU");
            wx.M(_OIDToNameMap, "2.5.4.12", "T");
            wx.M(_OIDToNameMap, "2.5.4.17", "PostalCode");
        }

        /// <summary>
        /// Both markers end in CRLF, so a header ending in a bare LF does not match and the input
        /// takes the non-PEM path.
        /// </summary>
        private static byte[] _AscDMBEGIN = Pb.DS("-----BEGIN CMS-----\r\n");
        private static byte[] _AscDMEND = Pb.DS("-----END CMS-----\r\n");

        private Kt _pk = null;
        private CmsContentInfoParser _p = null;
        /// <summary>
        /// Bytes the parser has not consumed yet; they are put in front of the next chunk.
        /// </summary>
        private byte[] _buffer = new byte[0];

        // this map stores the OID to NAME mapping
        protected internal Hashtable _OIDToNameMap = new Hashtable();

        /// <summary>
        /// _blank stays true until the format is decided. Before that, _pemBuffer gathers the head
        /// of the stream; afterwards it holds a possible END-marker tail.
        /// </summary>
        private bool _blank = true;
        private bool _pem = false;
        private ByteBuffer _pemBuffer = new ByteBuffer();

        public void x(string password, EngineStream secMime) {
            IncrementalBase64Decoder decoder = null;

            bool MAYBE_BASE64 = true;
            int offset = 0;
            byte[] data = new byte[4096];

            try {
                while ((offset = secMime.ca(data)) > 0) {
                    if (_blank) {
                        _pemBuffer.o(data, 0, offset); // Add the rest of the data
                        // No decision is made until there are as many bytes as the marker. A
                        // stream shorter than the marker ends without anything being parsed.
                        if (_pemBuffer.U() < _AscDMBEGIN.Length) continue;

                        if (_pemBuffer.KX(_AscDMBEGIN)) {
                            data = _pemBuffer.Kj(_AscDMBEGIN.Length);
                            _blank = false;
                            this._pem = true;
                            // A PEM body is always treated as base64, so the base64 check below is
                            // skipped.
                            MAYBE_BASE64 = false;
                            decoder = new IncrementalBase64Decoder(); // Create a new base64 decoder
                        }
                        else {
                            data = _pemBuffer.S();
                            _blank = this._pem = false;
                        }

                        // Emptied so that, in PEM mode, an empty buffer means no END tail is
                        // pending.
                        _pemBuffer.x();
                        offset = data.Length;
                    }

                    if (this._pem) {
                        if (_pemBuffer.U() > 0) {
                            _pemBuffer.o(data, 0, offset); // Add the rest of the data

                            // Once a tail starting with '-' is held, later data are added to it.
                            // Holding more bytes than the END marker's length throws.
                            if (_pemBuffer.U() < _AscDMEND.Length) continue;

                            if (_pemBuffer.U() > _AscDMEND.Length)
                                throw new EdiEngineException(10000, "Invalid PEM data.");
                        }
                        else {
                            // Find the index where _AscDMEND may begin
                            int start = Math.Max(0, offset - _AscDMEND.Length);
                            // Only the last marker-length bytes are scanned; the marker is 19
                            // bytes, so in a 4096-byte chunk the scan starts at index 4077. The
                            // first '-' found begins the held-back tail, and offset is cut so that
                            // tail is never decoded.
                            for (int i = start; i < offset; i++) {
                                if (data[i] == (byte)'-') {
                                    // Found, so keep the trailing data and stop
                                    _pemBuffer.o(data, i, offset);
                                    offset = i;
                                    break;
                                }
                            }
                        }
                    }

                    if (MAYBE_BASE64) {
                        // Only the first non-PEM chunk is checked. If tC.K accepts it, every later
                        // chunk is decoded too.
                        if (tC.K(data, 0, offset)) {
                            decoder = new IncrementalBase64Decoder(); // Create a new base64 decoder
                        }
                        MAYBE_BASE64 = false;
                    }

                    if (decoder != null) {
                        data = decoder.b(data, 0, offset);
                        offset = data.Length;
                    }

                    x(data, 0, offset);

                    // Reading stops as soon as the envelope's recipient value reports G; the rest
                    // of the stream is left unread.
                    if ((_p.e.x is CmsEnvelopedData) && ((Asn1Value)((CmsEnvelopedData)_p.e.x).a).G) {
                        x();
                        break;
                    }
                }
            }
            catch (IOException e) {
                throw new EdiEngineException(e);
            }
        }

        private void x() {
            try {
                CmsEnvelopedData envelope = (CmsEnvelopedData)_p.e.x;
                // Only the PKCS#7 data content type is accepted.
                if (!envelope.v.x.p.Equals(@"1.2.840.113549.1.7.1"))
                    throw new EdiEngineException(193, "Unrecognized encrypted content type.");

                if (envelope.a.m() == 0)
                    throw new EdiEngineException(192, "No RecipientInfos specified!");

                for (int i = 0; i < envelope.a.m(); i++) {
                    // Extract the recipient's issuer name & SN - get hex-string cert ref.
                    byte[] content = ((CmsKeyTransRecipientInfo)envelope.a.r(i)).x.M.adp;
                    string certref = new EA(1, content).HL(16).ToUpper();
                    // Example: "ABC" becomes "0ABC", so the string always has whole byte pairs.
                    certref = certref.Length % 2 == 1 ? "0" + certref : certref;  // just to be sure this is the right length

                    EngineArrayList rdn = ((CmsKeyTransRecipientInfo)envelope.a.r(i)).x.x.v.adt;
                    string DN = "";

                    // Build DistinguishedName string according to extracted info from CertID
                    for (int j = 0; j < rdn.j(); j++) {
                        RelativeDistinguishedName seq = (RelativeDistinguishedName)rdn.T(j);
                        EngineArrayList set = seq.adt;

                        for (int k = 0; k < set.j(); k++) {
                            AttributeTypeAndValue attribute = (AttributeTypeAndValue)set.T(k);

                            String id = attribute.D.p;
                            String value = "";

                            // ASN.1 tag 30 is BMPString, which is UTF-16BE; every other tag goes
                            // through Pb.Dj.
                            if (attribute.b.ado == 30)
                            {
                                value = Pb.fR(attribute.b.adp, "UTF-16BE");
                            }
                            else {
                                value = Pb.Dj(attribute.b.adp);
                            }

                            if (wx.M(_OIDToNameMap, id) != null) {
                                id = (string)wx.M(_OIDToNameMap, id);
                            }

                            // Each attribute is put in front, so the order is reversed. C=US
                            // followed by CN=x yields "CN=x\r\nC=US".
                            DN = id + "=" + value + (DN.Length > 0 ? "\r\n" + DN : DN);
                        }
                    }

                    _pk.ch(DN, certref, envelope.v.bdg.X.p);
                }
            }
            catch (Exception e) {
                String eMsg = "Unable to decrypt message: get recipient info - " + EdiEngineException.G(e);
                if (e is EdiEngineException) eMsg += " (Code " + ((EdiEngineException)e).U() + ")";
                // Every failure, including the checks above, is rethrown as tt with code 192. The
                // message keeps any original engine code.
                throw new tt(192, eMsg);
            }
        }

        /// <summary>
        /// Example: 10 leftover bytes plus a 4096-byte chunk make 4106 bytes. If the parser
        /// consumes 4000, the other 106 are kept for the next call.
        /// </summary>
        private int x(byte[] data, int offset, int len) {
            byte[] temp = new byte[_buffer.Length + len];

            Array.Copy(_buffer, 0, temp, 0, _buffer.Length);
            Array.Copy(data, offset, temp, _buffer.Length, len);

            int bufcount = _p.g(temp, 0);

            _buffer = new byte[temp.Length - bufcount];
            Array.Copy(temp, bufcount, _buffer, 0, temp.Length - bufcount);

            return bufcount;
        }
    }
}
