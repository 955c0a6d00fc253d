/*
 * Builds and parses SNMP v1, v2c and v3 messages, using the same header, USM, PDU and varbind
 * fields for both directions. For received bytes, k runs v (header and security parameters), m
 * (user and signature checks), l (decryption and PDU decoding), r (observer hand-off) and t
 * (engine role, then the time window in q), and failures leave a code in hv. j then routes by hv
 * and the PDU tag ar to observer callbacks, may set hu to reply with a response or report, and
 * passes the object to observer.h. o encodes the fields, encrypting and then signing v3 messages.
 */
using System;

namespace nsoftware.core {
    internal class ipn60g : ipn60f {
        private ipn60y observer;
        /// <summary>
        /// Set by a(ipn60g) when this object is attached to another one; s reads its hu, and j
        /// copies a reported engine ID or learned time offset back onto it.
        /// </summary>
        internal ipn60g hs; // master request
        internal nsoftware.core.j2cs.ipn60f ht;
        /// <summary>
        /// Zero means nothing to send. o and Pdu choose the layout from it, and j resets it to 0
        /// after handing the object to observer.h.
        /// </summary>
        internal int hu; // outgoing request type
        /// <summary>
        /// Zero means no error. v and l only set 8 when no code is present yet, so an earlier, more
        /// specific code such as 7 survives. j dispatches on it.
        /// </summary>
        internal int hv; // processing error
        /// <summary>
        /// m overwrites the received authentication parameters inside this buffer before verifying
        /// the signature, so the bytes are not kept intact.
        /// </summary>
        internal byte[] hw; // incoming packet bytes
        internal ipn60x hy;
        internal ipn60v hz; // remote engine
        internal ipn60au ia;

        // incoming user (result of parsing a packet)
        internal ipn60z hx = new ipn60z();
        // incoming engine times (result of parsing a packet)
        internal long ih; /* totalSeconds */

        /* other incoming packet fields */
        internal ipn60ac im; /* incomingPacket */
        internal ipn60ac io; /* scopedPdu */
        internal ipn60ac w; /* incomingPdu */
        internal ipn60ac ip; /* varbinds */
        /// <summary>
        /// Wire values: 0 for v1, 1 for v2c, 3 for v3. p and g translate these to and from 1, 2 and
        /// 3.
        /// </summary>
        internal int ib; /* version */
        /// <summary>
        /// Message ID, read from the v3 header by v and written back by GlobalData.
        /// </summary>
        internal int ic;
        /// <summary>
        /// Sent as the size field of the v3 header. The outgoing constructor takes it from
        /// observer.ab().
        /// </summary>
        internal int id;
        /// <summary>
        /// Flags byte of an incoming v3 header: bit 1 auth, bit 2 priv, bit 4 reportable, as tested
        /// in m, q and j.
        /// </summary>
        internal int ie;
        internal int ig; /* securityModel */
        /// <summary>
        /// Stay at ipn60u.b until v reads them. m rejects a packet whose auth or priv flag is set
        /// while the matching field is empty.
        /// </summary>
        internal byte[] ii = ipn60u.b; /* authParams */
        internal byte[] ij = ipn60u.b; /* privParams */
        internal byte[] ik = ipn60u.b;
        internal System.Random il = new System.Random();

        // result of parsing packet
        internal int ar;
        internal int au;

        // PDU
        internal int y = 0, z = -1, aa = -1;
        /// <summary>
        /// Community string, read by v for v1/v2c and encoded by CommunityHeader.
        /// </summary>
        internal nsoftware.core.j2cs.ipn60k ab = nsoftware.core.j2cs.ipn60k.a("");
        /// <summary>
        /// ac, ad and ae receive the third to fifth fields of an incoming v1 trap. af and ag are
        /// the two getBulk integers that follow the request ID.
        /// </summary>
        internal int ac = 0, ad = 0, ae = 0, af = 0, ag = 0;
        /// <summary>
        /// ah is written with tag 64 and ai first in an outgoing v1 trap. For v2 traps, l fills ah
        /// from a varbind whose OID matches ipn60af.i.
        /// </summary>
        internal nsoftware.core.j2cs.ipn60k ah = nsoftware.core.j2cs.ipn60k.a(""), ai = nsoftware.core.j2cs.ipn60k.a(""); // cached for convenience
        /// <summary>
        /// aj, ak and al are written after the address in an outgoing v1 trap; al is tagged 67.
        /// </summary>
        internal int aj;
        internal int ak;
        internal int al;
        /// <summary>
        /// When true, SecurityFlags adds bit 4, the reportable flag.
        /// </summary>
        internal bool am;
        internal int an = 0; // number of elements in the following array
        /// <summary>
        /// Parallel arrays indexed 0..an-1 hold the OID, type tag and value bytes of each varbind.
        /// The public accessors take 1-based indexes.
        /// </summary>
        internal nsoftware.core.j2cs.ipn60k[] ao = new nsoftware.core.j2cs.ipn60k[256];
        internal int[] ap = new int[256];
        internal byte[][] aq = new byte[256][];
        /// <summary>
        /// 0 none, 1 auth, 2 auth plus priv. m raises it from 0 by one for each of the incoming
        /// auth and priv flags.
        /// </summary>
        internal int @as = 0; // security level
        internal bool at = false;

        /// <summary>
        /// Shared setup for both other constructors. The observer's t goes to the base, and x later
        /// locks on it. hy, taken from the observer, does the encryption and signing.
        /// </summary>
        private ipn60g(ipn60y observerMaster /* Observer */, int unused) : base(((ipn60u)observerMaster).t) {
            // Observer
            observer = observerMaster;

            // UDP
            hy = observerMaster.hq;
        }
        /// <summary>
        /// Outgoing request. It defaults to v3 and takes the size field from observer.ab(). An
        /// ipn60c from either call is caught and ignored.
        /// </summary>
        internal ipn60g(ipn60y observerMaster /* Observer */)
            : this(observerMaster, 0) {
            try {
                // Observer
                g(3);
                id = observerMaster.ab();
            }
            catch (ipn60c) { }
        }
        /// <summary>
        /// Incoming packet. Keeps the raw bytes in hw for signature checks and the wrapped form in
        /// im, and records the sender on hx. Parsing waits until k is called.
        /// </summary>
        internal ipn60g(ipn60y observerMaster /* Observer */,
            nsoftware.core.j2cs.ipn60k destIPAddr, int destPort, byte[] inPacketBytes /*Incoming*/)
            : this(observerMaster, 0) {
            hx.iv = destIPAddr;
            hx.b = destPort;
            hw = inPacketBytes;
            im = new ipn60ac(inPacketBytes);
        }

        //
        // Essentially syncronized (VB case 1)
        //
        internal void x() {
            // Locks on the same t object given to the base, so the base reset, ipn60u.d and the
            // new ht happen as one step for other users of that lock.
            lock (((ipn60u)this).t) {
                base.x();
                try {
                    ((ipn60u)this).d(observer.a4());
                }
                catch (ipn60c) { }
                // Replaces ht, so requests attached earlier through a(ipn60g) no longer belong to
                // this object.
                ht = new nsoftware.core.j2cs.ipn60f();
            }
        }

        //
        // NonBlockUDPSocket (VB case 3)
        //
        internal void a(ipn60g req /*NonBlockUDPSocket*/) {
            // Adds req to ht and points req.hs back here. A report received for req can then
            // update this object's engine ID and time in j.
            ht.a(req);
            req.hs = this; // assign master
        }

        //
        // Public Properties
        //
        public int p() {
            // Any ib other than 0, 1 or 3 gives 0.
            int n;
            switch (ib) {
                case 0: n = 1; break;
                case 1: n = 2; break;
                case 3: n = 3; break;
                default: n = 0; break;
            }
            return n;
        }

        /// <summary>
        /// 2 is stored as 1, and 3 as 3, so the wire never holds 2. Any other input throws ipn60c
        /// and leaves ib unchanged.
        /// </summary>
        public void g(int /*SNMPVersions*/ nsnmpVersion /*SNMPVersions*/)
        {
            switch (nsnmpVersion) {
                case 1: ib = 0; break;
                case 2: ib = 1; break;
                case 3: ib = 3; break;
                default: throw new ipn60c(nsoftware.core.j2cs.ipn60k.a("Bad SNMP version value."));
            }
        }

        /// <summary>
        /// Valid indexes are 1..an, so with an equal to 0 every index fails with 301.
        /// </summary>
        private void CheckObjectIndex(int j) {
            if (j > an || j < 1)
                throw new ipn60ar(301, nsoftware.core.j2cs.ipn60k.a("Bad Object Index."));
        }

        /// <summary>
        /// When growing, only slots from the old count up to n are reset to ipn60u.dh, type 4 and
        /// empty bytes. For example, an 2 with d(4) resets slots 2 and 3, which callers see as
        /// indexes 3 and 4. Shrinking leaves the slots untouched, and a later grow resets them.
        /// </summary>
        public void d(int n) {
            if (n > 256)
                throw new ipn60ar(302, nsoftware.core.j2cs.ipn60k.a("Value exceeds maximum number of objects allowed."));
            for (int j = an; j < n; j++) {
                ao[j] = ipn60u.dh;
                ap[j] = 4;
                aq[j] = ipn60u.b;
            }
            an = n;
        }

        public int u() {
            int n = an;
            return n;
        }

        /// <summary>
        /// Validates j, then --j turns it into the 0-based slot. The stored value is whatever
        /// ipn60q.g returns.
        /// </summary>
        public void a(int j, nsoftware.core.j2cs.ipn60k sVal) {
            CheckObjectIndex(j);
            ao[--j] = ipn60q.g(sVal);
        }

        /// <summary>
        /// Unlike the setters, the getters return a default for an out-of-range index instead of
        /// throwing.
        /// </summary>
        public nsoftware.core.j2cs.ipn60k c(int j) {
            nsoftware.core.j2cs.ipn60k s = (j > 0 && j <= an) ? ao[--j] : ipn60u.dh;
            return s;
        }

        public void a(int j, int ValType) {
            CheckObjectIndex(j);
            ap[--j] = ValType;
        }

        public int e(int j) {
            int n = (j > 0 && j <= an) ? ap[--j] : 0;
            return n;
        }

        public void a(int j, byte[] VVal) {
            CheckObjectIndex(j);
            aq[--j] = ipn60q.d(VVal);
        }

        public byte[] f(int j) {
            byte[] v = (j > 0 && j <= an) ? aq[--j] : ipn60u.b;
            return v;
        }

        /// <summary>
        /// For v2c and v3 the value comes from the varbind with this OID, converted by ipn60q.c.
        /// For v1 it is built from ai. When ai.c matches the prefix, ac+1 is appended: ac 2 gives
        /// ai + ".3". Otherwise ac and ad are appended: ac 6 and ad 17 give ai + ".6.17".
        /// </summary>
        public nsoftware.core.j2cs.ipn60k i() {
            if (ib != 0) {
                byte[] v = VarBindValue(nsoftware.core.j2cs.ipn60k.a("1.3.6.1.6.3.1.1.4.1.0"));
                return ipn60q.c(v);
            }
            if (ai.c("1.3.6.1.6.3.1.1.5"))
                return nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a(ai, nsoftware.core.j2cs.ipn60k.a("."))) + (ac + 1));
            return nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a(ai, nsoftware.core.j2cs.ipn60k.a("."))) + ac + "." + ad);
        }

        /// <summary>
        /// v1 carries the timestamp in the PDU itself (ae). Later versions read it from the
        /// varbind, converting all of its bytes.
        /// </summary>
        public int n() {
            if (ib == 0)
                return ae;
            byte[] v = VarBindValue(nsoftware.core.j2cs.ipn60k.a("1.3.6.1.2.1.1.3.0")); // sysuptime
            return ipn60q.c(v, 0, v.Length);
        }

        /// <summary>
        /// Linear search that returns the first matching slot's bytes, or ipn60u.b when none
        /// matches.
        /// </summary>
        private byte[] VarBindValue(nsoftware.core.j2cs.ipn60k OID) {
            for (int j = 0; j < an; j++)
                if (ao[j].c(nsoftware.core.j2cs.ipn60k.a(OID))) {
                    return aq[j];
                }
            return ipn60u.b;
        }

        /// <summary>
        /// Encodes community ab as the element that follows the version, and gives it tag 4 via m.
        /// </summary>
        private ipn60ac CommunityHeader() {
            ipn60ac aSequence = new ipn60ac();
            aSequence.b(ipn60q.b(ab));
            aSequence.m(4);
            ipn60ac header = aSequence;
            return header;
        }

        /// <summary>
        /// Level 1 gives flag 1 and level 2 gives 3; any other level gives 0. am adds 4, so level 2
        /// with am set gives 7.
        /// </summary>
        private byte SecurityFlags() {
            byte securityLevel = (byte)0;
            switch (@as) {
                case 1:
                    securityLevel = (byte)1;
                    break;
                case 2:
                    securityLevel = (byte)3;
                    break;
            }
            if (am)
                securityLevel |= (byte)4;
            return securityLevel;
        }

        /// <summary>
        /// Only the low byte of flags is sent. The security model is fixed at 3, the same value v
        /// requires on input.
        /// </summary>
        private ipn60ac GlobalData(int flags) {
            ipn60ac header = new ipn60ac();
            header.d(ic); // msgID
            header.d(id); // msgSize
            ipn60ac flagsTarget = header;
            byte[] bytes = new byte[1];
            bytes[0] = (byte)flags;
            flagsTarget.a(bytes); // msgflags

            header.d(3); // securityModel
            header.d(); // complete header
            ipn60ac globalData = header;
            return globalData;
        }

        /// <summary>
        /// Engine time to send: the stored offset hx.h plus the clock value from ipn60g.a() divided
        /// by 1000. It is split into the part from bit 31 up and the low 31 bits. Requests compute
        /// it only when the user has an auth key. Responses, traps and reports always compute it,
        /// and other types send zeros.
        /// </summary>
        private ipn60ac OutgoingSecurityParameters() {
            int seconds = 0, partial = 0;
            long now = 0;
            switch (hu) {
                case 1: // get
                case 2: // getNext
                case 3: // set
                case 6: // getBulk
                case 7: // inform
                    if (hx.e.Length > 0) // have to have an authID before using the seconds timer
                        {
                        // An hx.h of 0 means the offset is unknown. Code that learns an offset
                        // turns a computed 0 into 1 so that this test stays meaningful.
                        if (hx.h == 0)
                            throw new ipn60ar(311, nsoftware.core.j2cs.ipn60k.a("RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first."));
                        now = hx.h + nsoftware.core.j2cs.ipn60g.a() / 1000L;
                    }
                    break;
                case 4: // response
                case 5: // trap
                case 10: // report
                case 11: // report
                    now = hx.h + nsoftware.core.j2cs.ipn60g.a() / 1000L;
                    break;
            }
            // For example, now = 2^31 + 5 gives seconds 1 and partial 5. v rebuilds the value with
            // (seconds << 31) + partial.
            seconds = (int)(now >> 31);
            partial = (int)(now & 2147483647L);

            // The placeholders ipn60af.a and ipn60af.b reserve room in the encoding. o later finds
            // the auth placeholder in the finished bytes and overwrites it with the MAC.
            byte[] auth = (hx.e.Length > 0) ? ipn60af.a : ipn60u.b;
            byte[] priv = (hx.f.Length > 0) ? ipn60af.b : ipn60u.b;

            ipn60ac securityParameters = SecurityParameters(hx.g, seconds, partial, hx.c, auth, priv);
            return securityParameters;
        }

        /// <summary>
        /// Writes the USM fields in fixed order, closes the sequence, then wraps it in an outer
        /// element tagged 4 so it sits as a single field of the message.
        /// </summary>
        private static ipn60ac SecurityParameters(byte[] authEngineID, int authEngineTimeSecs, int authEngineTimePartSecs, byte[] userName, byte[] authParams, byte[] privParams) {
            ipn60ac usp = new ipn60ac();
            usp.a(authEngineID);
            usp.d(authEngineTimeSecs);
            usp.d(authEngineTimePartSecs);
            usp.a(userName);
            usp.a(authParams); // msgAuthenticationParameters
            usp.a(privParams); // msgPrivacyParameters
            usp.d();
            ipn60ac wrapper = new ipn60ac();
            wrapper.a(usp);
            wrapper.m(4);
            ipn60ac result = wrapper;
            return result;
        }

        /// <summary>
        /// Encodes slots 0..an-1 as OID and value pairs, choosing the encoder from the type tag.
        /// Numeric types are parsed from decimal text by Long32FromByteArray, so non-numeric bytes
        /// throw 327.
        /// </summary>
        private ipn60ac VarBindList() {
            ipn60ac valueSequence = new ipn60ac();
            for (int j = 0; j < an; j++) {
                ipn60ac value = new ipn60ac();
                value.b(ao[j]);
                int valueType = ap[j];
                byte[] asnPayload = aq[j];
                switch (valueType) {
                    case 128: // noSuchObject
                    case 129: // noSuchInstance
                    case 130: // endOfMibView
                        // The three exception tags are written as two raw bytes: the tag and a
                        // zero length.
                        ipn60ac target = value;
                        byte[] bytes = new byte[2];
                        bytes[0] = (byte)valueType;
                        target.b(bytes);
                        break;
                    case 2: // Integer
                        value.b((int)Long32FromByteArray(asnPayload), valueType);
                        break;
                    case 4: // OctetString
                        value.b(asnPayload, valueType);
                        break;
                    case 6: // ObjectIdentifier
                        value.a(ipn60q.a(asnPayload), valueType);
                        break;
                    case 65: // Counter32
                    case 66: // Gauge32
                    case 67: // TimeTicks
                    case 71: // UInteger32
                        value.a((int)Long32FromByteArray(asnPayload), valueType);
                        break;
                    case 70: // Counter64
                        value.a(Long32FromByteArray(asnPayload), valueType);
                        break;
                    case 64: // IpAddress
                        value.b(ipn60q.a(asnPayload), valueType);
                        break;
                    case 5: // Null
                        value.c(valueType);
                        break;
                    default:
                        // Any other tag, such as boolean or opaque, keeps its raw bytes under its
                        // own tag.
                        value.a(asnPayload, valueType);
                        break;
                }
                value.d();
                valueSequence.b(value.b());
            }
            valueSequence.d();
            ipn60ac varBinds = valueSequence;
            return varBinds;
        }

        /// <summary>
        /// Lays out the fields that precede the varbinds according to hu, then sets the PDU tag and
        /// appends the varbind list. Most types send y with two zeros. Responses add z and aa,
        /// getBulk adds af and ag, and a v1 trap uses its own layout.
        /// </summary>
        private ipn60ac Pdu() {
            ipn60ac pdu = new ipn60ac();
            switch (hu) {
                case 1: // get
                case 2: // getNext
                case 3: // set
                case 7: // inform
                case 8: // engine discovery
                case 9: // time synchronization
                case 10: // report
                case 11: // report
                    pdu.d(y);// defaults
                    pdu.d(0);
                    pdu.d(0);
                    break;
                case 4: // response
                    pdu.d(y);
                    pdu.d(z);
                    pdu.d(aa);
                    break;
                case 5: // trap
                    if (ib == 0) // v1 - includes enterprise OID, agent address, trap types and timestamp
                        {
                        pdu.b(ai);
                        // With no address set, the observer's address is used. observer.a(true) is
                        // called first whenever observer.at() is false.
                        if (ah.c() == 0) {
                            if (!observer.at())
                                observer.a(true);
                            ah = nsoftware.core.j2cs.ipn60k.a(observer.ak());
                        }
                        // The address uses tag 64 and the time uses tag 67, the same tags
                        // VarBindList uses for IpAddress and TimeTicks.
                        pdu.b(ah, 64);
                        pdu.d(aj);
                        pdu.d(ak);
                        pdu.b(al, 67);
                    }
                    else // includes just the Request ID at the front
                        {
                        pdu.d(y);
                        pdu.d(0);
                        pdu.d(0);
                    }
                    break;
                case 6: // getBulk
                    pdu.d(y);
                    pdu.d(af);
                    pdu.d(ag);
                    break;
            }
            // Discovery and time synchronization go out tagged as a get (160). An hu outside the
            // listed cases leaves the tag at 0.
            int smiPDUType = 0;
            switch (hu) {
                case 1: // get
                case 8: // engine discovery
                case 9: // time synchronization
                    smiPDUType = 160;
                    break;
                case 2: // getNext
                    smiPDUType = 161;
                    break;
                case 3: // set
                    smiPDUType = 163;
                    break;
                case 4: // response
                    smiPDUType = 162;
                    break;
                case 5: // trap
                    smiPDUType = ib == 0 ? 164 : 167; // v1 trap : v2 trap
                    break;
                case 6: // getBulk
                    smiPDUType = 165;
                    break;
                case 7: // inform
                    smiPDUType = 166;
                    break;
                case 10: // report
                case 11: // report
                    smiPDUType = 168;
                    break;
            }
            pdu.m(smiPDUType);
            pdu.a(hu == 8 || hu == 9 ? ipn60af.j : VarBindList()); // discovery packets have no varbinds
            ipn60ac result = pdu;
            return result;
        }

        /// <summary>
        /// Scoped PDU made of the remote engine ID from hx.g, an empty context name and the PDU. o
        /// encrypts its encoding when the priv flag is set.
        /// </summary>
        private ipn60ac ScopedPdu() {
            ipn60ac scopedPdu = new ipn60ac();
            byte[] engineID = hx.g;
            byte[] contextName = ipn60u.b;
            scopedPdu.a(engineID);
            scopedPdu.a(contextName);
            scopedPdu.a(Pdu());
            scopedPdu.d();
            ipn60ac result = scopedPdu;
            return result;
        }

        /// <summary>
        /// Same content as ScopedPdu. It is used for discovery, where o has just emptied hx.g.
        /// </summary>
        private ipn60ac UnsecuredScopedPdu() {
            ipn60ac scopedPdu = new ipn60ac();
            byte[] engineID = hx.g;
            scopedPdu.a(engineID);
            scopedPdu.a(ipn60u.b); // no contextName;
            scopedPdu.a(Pdu());
            scopedPdu.d();
            ipn60ac result = scopedPdu;
            return result;
        }

        /// <summary>
        /// v1 and v2c send the version, the community and the PDU. v3 discovery (hu 8) clears the
        /// stored engine ID and time, then sends flags 4 with empty security parameters. Other v3
        /// messages take their flags from SecurityFlags.
        /// </summary>
        internal byte[] o() {
            ipn60ac packet = new ipn60ac();
            packet.d(ib);
            switch (ib) {
                case 0:
                case 1:
                    packet.a(CommunityHeader());
                    packet.a(Pdu());
                    packet.d();
                    return packet.b();
                case 3:
                    byte[] salt = null;
                    byte[] securityParams = null;
                    if (hu == 8) { // engine discovery - no security
                        hx.g = ipn60u.b;
                        hx.h = 0;
                        packet.a(GlobalData(4));
                        packet.a(SecurityParameters(ipn60u.b, 0, 0, ipn60u.b, ipn60u.b, ipn60u.b));
                        packet.a(UnsecuredScopedPdu());
                        packet.d();
                        return packet.b();
                    }
                    byte securityFlags = SecurityFlags();
                    switch (hu) {
                        case 9: // time synchronization
                            // Resets the stored offset to the unknown value 0.
                            hx.h = 0;
                            break;
                        case 11: // report
                            // Reports go out with bit 4, the reportable flag, cleared.
                            securityFlags = SetFlag(securityFlags, 4, false);
                            break;
                        case 10: // report
                            securityFlags = SetFlag(securityFlags, 4, false);
                            break;
                    }
                    packet.a(GlobalData(securityFlags));
                    packet.a(OutgoingSecurityParameters());
                    ipn60ac scopedPDU = ScopedPdu();
                    // Priv bit: hy is handed hx, and the encoded scoped PDU is encrypted with a
                    // fresh 8-byte random salt. The result replaces the scoped PDU as an element
                    // tagged 4.
                    if ((securityFlags & 2) != 0) {
                        hy.a(hx);
                        salt = new byte[8];
                        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(salt); // create salt/privParams
                        byte[] encryptedPDU = hy.a(scopedPDU.b(), salt);
                        scopedPDU = new ipn60ac();
                        scopedPDU.b(encryptedPDU);
                        scopedPDU.m(4);
                    }
                    packet.a(scopedPDU);
                    packet.d(); // outer sequence
                    byte[] outgoingPacketBytes = packet.b();
                    // Auth bit: signing runs on the final bytes. The placeholder is located and
                    // the salt is copied 14 bytes past its start, so the MAC covers the salt. The
                    // MAC is computed with the placeholder still present, and its first 12 bytes
                    // then overwrite the placeholder.
                    if ((securityFlags & 1) != 0) {
                        // authenticate the packet
                        ipn60l authValuesOffset = new ipn60l().b(outgoingPacketBytes);
                        int authValuesOffsetIndex = authValuesOffset.c(ipn60af.a); // locate the authentication parameters placeholder
                        if (salt != null)
                            System.Buffer.BlockCopy(salt, 0, outgoingPacketBytes, authValuesOffsetIndex + 14, 8); // insert salt/privParams
                        hy.a(hx);
                        securityParams = hy.d(outgoingPacketBytes);
                        System.Buffer.BlockCopy(securityParams, 0, outgoingPacketBytes, authValuesOffsetIndex, 12); // insert new hash [mac]
                    }
                    return outgoingPacketBytes;
                default:
                    // Any version other than 0, 1 or 3 cannot be encoded.
                    throw new ipn60c();
            }
        }

        /// <summary>
        /// Each stage uses fields set by the one before, so the order matters. Observer handling in
        /// r happens before the engine and time checks in t. A failure with hv 9 goes to the
        /// observer's error handler, and any other failure goes to base.a.
        /// </summary>
        internal void k() {
            // this method parses an incoming packet in preparation for further processing
            try {
                v(); // read the outer sequence and the header
                m(); // snmpV3 security checks - USM checks
                l(); // read pdu and varbinds
                r(); // hand the packet to the observer
                t(); // snmpV3 engine and time window checks
            }
            catch (ipn60c px) {
                if (hv == 9) {
                    ((ipn60h)observer).a(px.b(), px.a());
                } else
                    base.a(px);
            }
        }

        internal void l() {
            // this method parses the pdu and its varbinds
            //the PDU is an array that looks like:-  [sequence][RequestID][Error][ErrorIndex],[valuesqequence][varbinds]
            try {
                switch (ib) {
                    case 0:
                    case 1:
                        // For v1 and v2c the PDU is the third element of the message.
                        w = im.l(2); //pdu
                        break;
                    case 3:
                        // decrypt scopedpdu
                        DecryptScopedPdu();
                        // For v3, DecryptScopedPdu has just filled io, and the PDU is its third
                        // element.
                        w = io.l(2);
                        break;
                }
                ar = w.g(); // PDU
                // Fields are read by position for each PDU type. Responses and reports read y, z,
                // aa and varbinds at 3. Requests and informs read only y. getBulk reads af and ag.
                // A v1 trap reads enterprise, address, two integers and time, with varbinds at 5.
                switch (ar) {
                    case 162: // response
                    case 168: // report
                        y = w.g(0);
                        z = w.g(1);
                        aa = w.g(2);
                        ip = w.l(3);
                        break;
                    case 160: // get
                    case 161: // getNext
                    case 163: // set
                    case 166: // inform
                        y = w.g(0);
                        ip = w.l(3);
                        break;
                    case 165: // getBulk
                        y = w.g(0);
                        af = w.g(1);
                        ag = w.g(2);
                        ip = w.l(3);
                        break;
                    case 164: // v1 trap
                    case 167: // v2 trap
                        if (ib == 0) {
                            y = -1;
                            ai = w.e(0);
                            ah = w.b(1);
                            ac = w.g(2);
                            ad = w.g(3);
                            ae = w.g(4);
                            ip = w.l(5);
                        }
                        else {
                            y = w.g(0);
                            ip = w.l(3);
                        }
                        break;
                    default:
                        throw new ipn60ar(306, nsoftware.core.j2cs.ipn60k.a("Unknown PDU type."));
                }
                // Replaces the whole varbind table with the decoded list.
                a(ip);

                switch (ar) {
                    case 164:
                    case 167:
                        // For v2 traps, ah is taken from any varbind whose OID matches ipn60af.i;
                        // the last match wins.
                        if (ib != 0) {
                            for (int j = 0; j < an; j++) {
                                if (ao[j].c(nsoftware.core.j2cs.ipn60k.a(ipn60af.i)))
                                    ah = ipn60q.c(aq[j]);
                            }
                        }
                        break;
                }
            }
            catch (ipn60c px) {
                // Keeps a code set earlier, such as 7 from DecryptScopedPdu.
                if (hv == 0)
                    hv = 8; // ipnErrorBadIncomingPacket
                throw px;
            }
        }

        internal void r()
        {
            observer.i(this); //Observer
        }

        /// <summary>
        /// Resets an to 0 and counts up to 256 decoded varbinds. Values are stored as bytes:
        /// numbers as decimal text via Long32ToByteArray, OIDs and addresses via ipn60q.b, and the
        /// exception tags as fixed error text.
        /// </summary>
        internal void a(ipn60ac A_0) {
            an = 0;
            for (; an < 256; an++) {
                ipn60ac ov;
                try {
                    ov = A_0.l(an);
                }
                catch (ipn60c px) {
                    // Code 447 from l(an) marks the end of the list. Any other error propagates.
                    if (px.b() == 447)
                        break; // we've finished so we escape: don't rethrow this.
                    throw px;
                }
                ao[an] = ov.e(0);
                int vv = ov.a(1);
                ap[an] = vv;
                int culprit = vv;
                switch (culprit) {
                    case 128: // noSuchObject
                        aq[an] = ipn60q.a(nsoftware.core.j2cs.ipn60k.a("Error: noSuchObject"));
                        break;

                    case 129: // noSuchInstance
                        aq[an] = ipn60q.a(nsoftware.core.j2cs.ipn60k.a("Error: noSuchInstance"));
                        break;

                    case 130: // endOfMibView
                        aq[an] = ipn60q.a(nsoftware.core.j2cs.ipn60k.a("Error: endOfMibView"));
                        break;

                    case 2: // utInteger

                        aq[an] = Long32ToByteArray(ov.g(1));
                        break;

                    case 4: // utOctetString
                        aq[an] = ov.k(1);
                        break;

                    case 6: // utObjectIdentifier
                        aq[an] = ipn60q.b(ov.e(1));
                        break;

                    case 65: // Counter32
                    case 66: // Gauge32
                    case 67: // TimeTicks
                    case 71: // UInteger32
                        aq[an] = Long32ToByteArray(ov.j(1));
                        break;

                    case 70: // Counter64
                        aq[an] = Long32ToByteArray(ov.i(1));
                        break;

                    case 64: // IpAddress
                        try {
                            aq[an] = ipn60q.b(ov.b(1));
                        }
                        catch (System.Exception) {
                            // Any failure decoding the address is reported as ipn60ar 303.
                            throw new ipn60ar(303);
                        }
                        break;

                    case 5: // utNull
                        aq[an] = ipn60u.b;
                        break;

                    case 3: // utBoolean
                    case 68: // Opaque
                    case 69: // NsapAddress
                    default:
                        aq[an] = ov.k(1);
                        break;
                }
            }
        }

        /// <summary>
        /// Parses the bytes as decimal text, so the bytes of "123" give 123. Text that Int64.Parse
        /// rejects with a format error throws 327 quoting the text.
        /// </summary>
        private static long Long32FromByteArray(byte[] obj) {
            nsoftware.core.j2cs.ipn60k s = ipn60q.a(obj);
            try {
                long i = Int64.Parse(nsoftware.core.j2cs.ipn60k.a(s));
                return i;

            }
            catch (System.FormatException) {
                throw new ipn60ar(327, nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a(nsoftware.core.j2cs.ipn60k.a("Value \""), s), nsoftware.core.j2cs.ipn60k.a("\" could not be converted to a numeric value.")));
            }
        }

        /// <summary>
        /// Decryption only happens at level 2, which m sets from the flags. The fourth message
        /// element is then decrypted with the received privacy parameters and parsed. On failure,
        /// the level drops to 1 and the observer counter rises. That counter becomes the only
        /// varbind, so a report sent by j carries it, and hv is set to 7.
        /// </summary>
        private void DecryptScopedPdu() {
            if (@as == 2) {  // authPriv
                try {
                    io = new ipn60ac(hy.c(im.k(3) /*ScopedPDU*/, ij /*privParams*/));
                    io.i();
                }
                catch (ipn60c) {
                    @as = 1;
                    observer.hp++; //++DecryptionErrors;
                    a(ipn60af.h, observer.hp);
                    hv = 7; //ipnErrorDecryption
                    throw new ipn60ar(313);
                }
            }
            else
                io = im.l(3); //ScopedPDU;
        }

        /// <summary>
        /// Each rejection raises an observer counter, loads it as the single varbind and sets hv
        /// before throwing. That gives j what it needs to answer with a report.
        /// </summary>
        internal void m() {
            // this method handles snmpV3 specific securityChecks - USM checks
            if (ib != 3)
                return;
            bool authFlag = (ie & 1 /*auth*/) != 0;
            bool privFlag = (ie & 2 /*priv*/) != 0;
            if (authFlag && ii.Length == 0)
                throw new ipn60ar(323);
            if (privFlag && ij.Length == 0)
                throw new ipn60ar(310);

            if (privFlag && !authFlag)
                throw new ipn60ar(320, nsoftware.core.j2cs.ipn60k.a("Bad packet. Encryption can only be used on authenticated packets."));

            // hz is null when the engine ID is unknown locally; t later turns that into hv 4.
            hz = observer.d(hx.g); //engine
            if (hz != null) {
                hx.h = hz.d;
                // Takes the engine's stored offset and looks up the user by name in that engine. A
                // found entry is applied to hx through hx.a.
                ia = hz.b(hx.c);
            }
            if (ia != null)
                hx.a(ia);

            // Flags 1 give level 1 and flags 3 give level 2.
            if (authFlag) {
                @as++; // securityLevel
                if (privFlag)
                    @as++;
            }
            // The single-element array lets the observer change the level. A result of -1 means
            // the user does not exist.
            int[] usmNumDefined = new int[] { @as };
            observer.a(hx, usmNumDefined);
            if (usmNumDefined[0] == -1) { // userDoesNotExist
                @as = 0;

                observer.hm++;//++UnknownUserNames;
                a(ipn60af.e /*UNKUSERNAMES*/, observer.hm);

                hv = 5; //ipnErrorNoSuchUser
                throw new ipn60ar(308, nsoftware.core.j2cs.ipn60k.a("User \"" + nsoftware.core.j2cs.ipn60k.a(ipn60q.a(hx.c)) + "\" not known. Packet discarded."));
            }
            observer.a(hx, usmNumDefined[0]);
            if (hx.d == 0)
                hx.d = 1;
            // Without auth there is nothing left to verify. auth plus priv also needs a local
            // privacy key on hx.
            switch (@as) {
                case 1: // authNoPriv
                    break;
                case 2: // authPriv
                    if (hx.f.Length == 0) {
                        observer.hl++;
                        a(ipn60af.c, observer.hl);
                        hv = 1;
                        throw new ipn60ar(326);
                    }
                    break;
                default: // noAuthNoPriv
                    return;
            }

            if (hx.e.Length == 0) {
                observer.hl++;
                a(ipn60af.c, observer.hl);
                hv = 1;
                throw new ipn60ar(309, nsoftware.core.j2cs.ipn60k.a("User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password)."));
            }

            // Finds the received auth parameters in the raw bytes and overwrites 12 bytes with the
            // placeholder ipn60af.a. This rebuilds the bytes as they were signed, and hy.b then
            // checks ii against them.
            int authValuesOffset = new ipn60l().a(hw).c(ii);
            System.Buffer.BlockCopy(ipn60af.a, 0, hw, authValuesOffset, 12);

            hy.a(hx);
            if (!hy.b(hw, ii)) { // if the signature has not been verified
                @as = 0; // clear securityLevel
                observer.ho++;//++WrongDigests;
                a(ipn60af.g /*WRONGDIGESTS*/, observer.ho);

                hv = 6; //ipnErrorNoAuth
                throw new ipn60ar(308, nsoftware.core.j2cs.ipn60k.a("User authentication failed (signature of incoming packet could not be verified with the local user credentials)."));
            }
        }

        /// <summary>
        /// ih holds the sender's time, split the same way as in OutgoingSecurityParameters.
        /// Unauthenticated packets never count as within the window. Authenticated packets from an
        /// unknown engine pass. For a known engine, the time is compared with the local estimate
        /// hx.h plus the clock.
        /// </summary>
        internal void q()
        // this method is an snmpV3 specific datagram processing
        {
            int seconds = (int)(ih >> 31); // engine boots of the incoming packet

            int partial = (int)(ih & 2147483647L);

            int hz_seconds = 0;
            int hz_partial = 0;
            bool withinTimeWindow;
            long hz_now = 0;
            if ((ie & 1 /*authentication*/) != 0) // if packet is authenticated
                {
                if (hz == null) {
                    withinTimeWindow = true;
                }
                else {
                    if (hx.h == 0)
                        withinTimeWindow = false; // clockError;
                    else {
                        hz_now = nsoftware.core.j2cs.ipn60g.a() / 1000L + hx.h;
                        hz_seconds = (int)(hz_now >> 31);
                        hz_partial = (int)(hz_now & 2147483647L);

                        // When hz.e is not 1, a higher sender high part passes, and an equal one
                        // passes if partial is at least hz_partial minus gz. When hz.e is 1, the
                        // high parts must match and partial must lie within gz of hz_partial. For
                        // example, with hz_partial 1000 and gz 150, the range is 850..1150.
                        if (hz.e != 1) {
                            if (hz_seconds != int.MaxValue) {
                                if (seconds <= hz_seconds) {
                                    if (seconds == hz_seconds) // timeAtLimit
                                        withinTimeWindow = (hz_partial - observer.gz) <= partial;
                                    else
                                        withinTimeWindow = false; // timeTooLate
                                }
                                else
                                    withinTimeWindow = true;
                            }
                            else
                                withinTimeWindow = false;

                        }
                        else {
                            if (hz_seconds != int.MaxValue && seconds == hz_seconds && (hz_partial - observer.gz) <= partial)
                                withinTimeWindow = partial <= (hz_partial + observer.gz);
                            else
                                withinTimeWindow = false;
                        }
                    }
                    if (!withinTimeWindow)
                        hv = 2; // usmStatsNotInTimeWindows
                }
            }
            else {
                // Ubribemexated packets are never treated as within the window. Whether to
                // update locals is then left to the observer's decision.
                withinTimeWindow = false;
            }

            bool[] willUpdateLocals;
            // The observer receives the window result and whether the engine is unknown, and
            // decides whether local time data is updated.
            bool[] usmWillUpdateLocals = new bool[] { withinTimeWindow };
            observer.a(this, hz == null, usmWillUpdateLocals);
            willUpdateLocals = usmWillUpdateLocals;
            if (willUpdateLocals[0]) {
                hv = 0;
                // Authenticated packets store the offset ih minus the local seconds, with 0 bumped
                // to 1, and register hx. Unauthenticated packets pass the engine ID and time to
                // observer.c, and an ipn60c from it is ignored.
                if (hz == null) // update locals if there is nothing in the engine table yet
                    {
                    if ((ie & 1 /*authFlag*/) != 0) {
                        hx.h = ih - nsoftware.core.j2cs.ipn60g.a() / 1000L;
                        if (hx.h == 0)
                            hx.h++;

                        observer.a(hx);
                    }
                    else {
                        try {
                            observer.c(hx.g, seconds, partial);
                        }
                        catch (ipn60c) { }
                    }
                }
                else {
                    // A known engine with e equal to 2 only moves its offset when the packet's
                    // time is later than the local estimate.
                    if (hz.e == 2)
                        {
                        if (seconds > hz_seconds || seconds == hz_seconds && partial > hz_partial) {
                            hz.d = ih - nsoftware.core.j2cs.ipn60g.a() / 1000L;
                            if (hz.d == 0)
                                hz.d++;
                        }
                    }
                }
            }
            else {
                // Nothing updated: hv 2 throws 324 and hv 4 throws 333. Any other code returns
                // quietly.
                switch (hv) {
                    case 2: // not in time window
                        throw new ipn60ar(324);
                    case 3:
                        break;
                    case 4: // unknown engine
                        throw new ipn60ar(333);
                }
            }
        }

        /// <summary>
        /// A known engine's role e must suit the PDU: responses, traps and reports need 2, and
        /// requests and informs need 1. A mismatch sets hv 4 and throws 333. An unknown engine only
        /// sets hv 4, which q clears again if the observer accepts the update.
        /// </summary>
        internal void t() {
            // this method is an snmpV3 specific datagram processing
            if (ib != 3)
                return;
            if (hz == null)
                hv = 4; // unknown engine
            else {
                switch (ar) {
                    case 162:
                    case 164:
                    case 167:
                    case 168:
                        if (hz.e != 2) {
                            hv = 4;
                            throw new ipn60ar(333);
                        }
                        break;
                    case 160:
                    case 161:
                    case 163:
                    case 165:
                    case 166:
                        if (hz.e != 1) {
                            hv = 4;
                            throw new ipn60ar(333);
                        }
                        break;
                }
            }
            q();
        }

        /// <summary>
        /// Default for the report callbacks, based on observer.hc. 3 accepts. 2 accepts only when
        /// the master is doing discovery, or time synchronization at a nonzero level. Any other
        /// value refuses.
        /// </summary>
        internal bool[] s() {
            bool v;
            bool[] usmResult;
            switch (observer.hc) { //SNMPManager
                case 3: // nsnmpUSMmanagerSet
                    v = true;
                    break;
                case 2: // nsnmpUSMmanager
                    v = hs != null && (hs.hu == 8 || hs.hu == 9 && @as > 0);
                    break;
                case 1: // nsnmpUSMnoManager
                default:
                    v = false;
                    break;
            }
            bool[] result = new bool[] { v };
            usmResult = result;
            return usmResult;
        }

        /// <summary>
        /// Replaces the whole table with one entry of type 65 whose value is the counter's decimal
        /// text, so 12 is stored as "12". That is the form VarBindList parses back.
        /// </summary>
        internal void a(nsoftware.core.j2cs.ipn60k oid, int counter) {
            // this method creates a single counter varbind
            an = 1;
            ap[0] = 65;
            ao[0] = oid;
            aq[0] = ipn60q.a(nsoftware.core.j2cs.ipn60k.a("" + counter));
        }

        /// <summary>
        /// Makes this object observer.hf for the duration of the call and restores the previous one
        /// at the end. Security errors 1, 5, 6, 7 and 8 ask the observer about a report. Codes 4
        /// and 2 handle an unknown engine or time window by PDU class. Everything else goes to the
        /// callback for that PDU type. At the end, any nonzero hu is passed to observer.h.
        /// </summary>
        internal void j() {
            ipn60g oldReqInCheckList = observer.hf;
            observer.hf = this; // Observer

            switch (hv) {
                case 1:
                case 5:
                case 6:
                case 7:
                case 8:
                    // Starts from the packet's reportable bit; the callback can change it before
                    // hu becomes 11.
                    bool[] sendReport = new bool[] { (ie & 4 /*reportablePacket*/) != 0 };
                    observer.b(this, sendReport);
                    base.a((ipn60c)null); // ThreadError
                    if (sendReport[0]) {
                        hu = 11; // report
                    }
                    break;
                case 4: // unknown engine
                    switch (ar) {
                        case 160: // get
                        case 161: // getNext
                        case 163: // set
                        case 165: // getBulk
                        case 166: // inform
                            observer.hn++;//++UnknownEngineIDs;
                            bool[] handleAgent = new bool[] { (ie & 4 /*reportablePacket*/) != 0 };
                            observer.c(this, handleAgent);
                            base.a((ipn60c)null); // ThreadError
                            if (handleAgent[0]) {
                                // Before reporting, hx takes the engine ID from observer.g() and
                                // the offset of the first engine table entry. The varbind table
                                // then becomes the counter.
                                hx.g = observer.g();
                                hx.h = (observer.he.b(0) as ipn60v).d;
                                a(ipn60af.f, observer.hn);
                                hu = 10; // report
                            }
                            break;

                        case 168: // report
                            bool[] handleReceiverUSM = s();
                            observer.e(this, handleReceiverUSM);
                            base.a((ipn60c)null); // ThreadError
                            if (handleReceiverUSM[0]) {
                                ipn60v usm;
                                nsoftware.core.j2cs.ipn60k subject;

                                // A report for an attached request copies the engine ID to the
                                // master and to the second table entry, and the lookup uses the
                                // master's address.
                                if (hs != null)
                                    {
                                    hs.hx.g = hx.g;
                                    (observer.he.b(1) as ipn60v).iu = hx.g;
                                    subject = hs.hx.iv;
                                }
                                else
                                    subject = hx.iv;

                                // When no entry exists for the address, hx is registered through
                                // observer.a(hx); otherwise the entry's iu takes the reported
                                // engine ID.
                                usm = observer.i(subject);
                                if (usm == null)
                                    observer.a(hx);
                                else
                                    usm.iu = hx.g;
                            }
                            break;

                        default:
                            ((ipn60h)observer).a(320, nsoftware.core.j2cs.ipn60k.a("Invalid or unknown EngineId in packet. Packet ignored."));
                            break;
                    }
                    break;
                case 2: // ipnErrorNotInTimeWindow
                    switch (ar) {
                        case 160: // get
                        case 161: // getNext
                        case 163: // set
                        case 165: // getBulk
                        case 166: // inform
                            bool[] handleAgent = new bool[] { (ie & 4 /*reportablePacket*/) != 0 };
                            observer.a(this, handleAgent);
                            base.a((ipn60c)null); // ThreadError
                            if (handleAgent[0]) {
                                hu = 10; // report
                            }
                            break;
                        case 168: // report
                            bool[] handleReceiverTimer = s();
                            observer.d(this, handleReceiverTimer);
                            base.a((ipn60c)null); // ThreadError
                            if (handleReceiverTimer[0]) {
                                // Learned offset: sender time minus local seconds, with 0 bumped
                                // to 1 to keep 0 meaning unknown. It is stored on the master and
                                // on the engine entry, which observer.a creates when missing.
                                long time = ih - nsoftware.core.j2cs.ipn60g.a() / 1000L;
                                if (time == 0)
                                    time++;
                                if (hs != null)
                                    hs.hx.h = time;
                                ipn60v usm = observer.d(hx.g);
                                if (usm == null)
                                    usm = observer.a(hx.g);
                                usm.d = time;
                            }
                            break;
                        default:
                            ((ipn60h)observer).a(320, nsoftware.core.j2cs.ipn60k.a("Invalid packet timing paramters. Packet ignored."));
                            break;
                    }
                    break;
                default:
                    switch (ar) {
                        case 160: // get
                            observer.f(this);
                            // A response is sent only when the callback has set z.
                            if (z != -1)
                                hu = 4;  // response
                            break;
                        case 161: // getNext
                            observer.g(this);
                            if (z != -1)
                                hu = 4; // response
                            break;
                        case 162: // response
                            observer.c(this);
                            break;
                        case 166: // inform
                            observer.b(this);
                            if (z != -1)
                                hu = 4; // response
                            break;
                        case 163: // set
                            observer.d(this);
                            if (z != -1)
                                hu = 4; // response
                            break;
                        case 165: // getBulk
                            observer.e(this);
                            if (z != -1)
                                hu = 4; // response
                            break;
                        case 164: // v1 trap
                        case 167: // v2 trap
                            observer.a(this);
                            break;
                        case 168: // report;
                            observer.j(this);
                            break;
                        default:
                            z = -1;
                            break;
                    }
                    break;
            }
            if (dl != null) {
                observer.b(this, new bool[] { false });
            }
            // The finally block returns hu to 0 even when observer.h throws something other than
            // ipn60c.
            if (hu != 0) {
                try {
                    try {
                        observer.h(this);
                    }
                    catch (ipn60c px) {
                        ((ipn60h)observer).a(px.b(), px.a());
                    }
                }
                finally {
                    hu = 0;
                }
            }
            observer.hf = oldReqInCheckList; // Observer
        }

        /// <summary>
        /// Checks the outer structure with im.i(), then reads the version. Errors keep an earlier
        /// hv or set 8. An ipn60aw with code 447 is rethrown as a possible buffer size problem.
        /// </summary>
        internal void v()
        // this method reads the outer sequence of the incoming packet: the version, then the community or the v3 header and security parameters.
        {
            try {
                im.i();
                ib = im.g(0);
                switch (ib) {
                    case 0:
                    case 1:
                        ab = ipn60q.a(im.k(1));
                        w = im.l(2);
                        break;
                    case 3: // Version3 - reads msgGlobalData and the security parameters
                        ipn60ac globalData = im.l(1); // get message globalData
                        ic = globalData.g(0);
                        id = globalData.g(1);
                        // ie takes the first byte of the flags field.
                        ie = globalData.k(2)[0];
                        ig = globalData.g(3);

                        if (ig != 3) // usm
                        {
                            observer.hl++;
                            a(ipn60af.c, observer.hl);
                            hv = 1;
                            throw new ipn60ar(316, nsoftware.core.j2cs.ipn60k.a("Security model used in incoming packed is not supported."));
                        }
                        // The security parameters are a separate encoding carried inside element
                        // 2, so they are parsed on their own.
                        ipn60ac secParams = new ipn60ac(im.k(2)); // security parameters is a sequence
                        secParams.i();
                        hx.g = secParams.k(0);
                        // Rebuilds the time value: a high part of 1 and a low part of 5 give 2^31
                        // + 5. The mask limits the low part to 31 bits.
                        ih = ((long)secParams.g(1) << 31) + (secParams.g(2) & 2147483647L);
                        hx.c = secParams.k(3);
                        ii = secParams.k(4);
                        ij = secParams.k(5);
                        break;
                    default:
                        throw new ipn60ar(305, nsoftware.core.j2cs.ipn60k.a("Unsupported SNMP version (" + ib + ")."));
                }
            }
            catch (ipn60c px) {
                if (hv == 0)
                    hv = 8; // ipnErrorBadIncomingPacket
                if (px is ipn60aw && px.de == 447)
                    throw new ipn60ar(317, nsoftware.core.j2cs.ipn60k.a("Buffer size (" + observer.a0() + ") might be too small."));
                throw px;
            }
        }

        /// <summary>
        /// Stores the number as decimal text, the form Long32FromByteArray parses; -7 becomes "-7".
        /// </summary>
        private static byte[] Long32ToByteArray(long val) {
            byte[] integer = ipn60q.b(nsoftware.core.j2cs.ipn60k.a(val.ToString()));
            return integer;
        }

        /// <summary>
        /// Sets or clears the bits in flagtoSet: b 7 with flag 4 and Yes false gives 3.
        /// </summary>
        private byte SetFlag(byte b, int flagtoSet, bool Yes) {
            byte flag = Yes ? (byte)(b | flagtoSet) : (byte)(b & ~flagtoSet);
            return flag;
        }
    }
}
