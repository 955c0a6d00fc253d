/*
 * Carries the settings of a SAML authentication request as plain fields, so they can be read from
 * and written back to an SBXMLSAMLProtocol TElSAMLAuthnRequestElement. hS copies a parsed request
 * into the fields and appends its NotBefore and NotOnOrAfter times to a condition list. hP does
 * the reverse, filling a request from the fields and from that list. Multi-valued parts such as
 * requested context references and requester IDs are kept as CRLF-terminated strings, and three
 * Use* switches share the fqv bitmask. The constructor resets the fields through j, where -1 marks
 * an index or proxy count as unset.
 */
using System;
using System.Runtime.CompilerServices;

namespace velsaNo {
    public class UdH : ZS {
        protected internal string t;
        protected internal string e;
        protected internal string fqs;
        protected internal int w;
        protected internal int M;
        protected internal string r;
        protected internal string l;
        protected internal string q;
        protected internal bool o;
        protected internal bool p;
        protected internal int U;
        protected internal string c;
        protected internal int fqt;
        protected internal bool L;
        protected internal int D;
        protected internal string fqu;
        /// <summary>
        /// Bit flags for which optional booleans the request states explicitly: 1 for
        /// UseAllowCreate, 2 for UseForceAuthn, 4 for UseIsPassive. For example, a request with
        /// both UseForceAuthn and UseIsPassive gives 6.
        /// </summary>
        protected internal int fqv;

        public override ZS hd() => new UdH();

        /// <summary>
        /// Restores the defaults. Because w, U and fqt become -1, hP then skips writing the two
        /// service indices and does not create Scoping because of w.
        /// </summary>
        public void j() {
            t = "";
            e = "";
            fqs = "";
            w = -1;
            M = -1;
            r = "";
            l = "";
            q = "";
            o = false;
            p = false;
            U = -1;
            c = "";
            fqt = -1;
            L = false;
            D = 0;
            fqu = "";
            fqv = 0;
        }

        public override void PO(ZS source) {
            if (!(source is UdH)) ZG.bP();
            t = (source as UdH).ag();
            e = (source as UdH).aQ();
            fqs = (source as UdH).aV();
            w = (source as UdH).ax();
            r = (source as UdH).am();
            l = (source as UdH).aL();
            q = (source as UdH).ae();
            o = (source as UdH).aS();
            p = (source as UdH).aW();
            D = (source as UdH).aF();
            U = (source as UdH).ah();
            c = (source as UdH).aP();
            M = (source as UdH).aB();
            fqt = (source as UdH).aU();
            L = (source as UdH).ac();
            fqu = (source as UdH).aZ();
            fqv = (source as UdH).ti();
        }

        public void hS(UdZ conditionList, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request) {
            if (!(request is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)) ZG.bP();

            // Cleared first because the bits below are only ever set, never removed, so a value
            // left from an earlier call would leak into this one.
            fqv = 0;
            o = request.ForceAuthn;
            if (request.UseForceAuthn) fqv |= 2;
            p = request.IsPassive;
            if (request.UseIsPassive) fqv |= 4;
            r = request.ProtocolBinding;
            fqt = request.AssertionConsumerServiceIndex;
            q = request.AssertionConsumerServiceURL;
            U = request.AttributeConsumingServiceIndex;
            c = request.ProviderName;

            // Without a NameIDPolicy, the format, AllowCreate and SP name qualifier fall back to
            // their defaults, and bit 1 stays clear.
            if (request.NameIDPolicy != null) {
                t = request.NameIDPolicy.Format;
                L = request.NameIDPolicy.AllowCreate;
                if (request.NameIDPolicy.UseAllowCreate) fqv |= 1;
                fqs = request.NameIDPolicy.SPNameQualifier;
            } else {
                t = "";
                L = false;
                fqs = "";
            }

            if (request.Scoping != null) {
                w = request.Scoping.ProxyCount;
                l = request.Scoping.IDPList.GetComplete;

                fqu = "";
                // Each requester ID is followed by CRLF, so IDs "a" and "b" give "a\r\nb\r\n". fqu
                // is emptied just before, so IDs from earlier calls do not pile up.
                for (int index = 0; index < request.Scoping.RequesterIDs.Count; index++) {
                    fqu += request.Scoping.RequesterIDs[index] + "\r\n";
                }
            }

            // Both limits go into the caller's list under kind codes 3 (NotBefore) and 4
            // (NotOnOrAfter), the codes hP looks for when reading the list back. One UdT is filled
            // and added twice, then retargeted from kind 3 to kind 4. The finally block hands it
            // to ZG.I by reference even when an Add throws.
            if (request.Conditions != null && conditionList != null) {
                UdT condition = new UdT();
                try {
                    condition.K(3);
                    condition.T(ZG.H(request.Conditions.NotBefore));
                    conditionList.Add(condition);
                    condition.K(4);
                    condition.T(ZG.H(request.Conditions.NotOnOrAfter));
                    conditionList.Add(condition);
                } finally {
                    object temp = condition;
                    ZG.I(ref temp);
                    condition = (UdT)temp;
                }
            }

            e = "";
            if (request.RequestedAuthnContext != null) {
                for (int index = 0; index < request.RequestedAuthnContext.List.Count; index++) {
                    e += request.RequestedAuthnContext.List[index] + "\r\n";
                }
                // Converted through Uid.Y and Uid.l into the integers that hP later passes to
                // Uid.T and Uid.I.
                D = Uid.Y(request.RequestedAuthnContext.RefType);
                M = Uid.l(request.RequestedAuthnContext.Comparison);
            }
        }

        /// <summary>
        /// Existing child elements of the request are reused and only created when missing, so a
        /// request that already holds values is updated in place.
        /// </summary>
        public void hP(UdZ conditionList, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement request) {
            request.ForceAuthn = o;
            request.UseForceAuthn = (fqv & 2) == 2;
            request.IsPassive = p;
            request.UseIsPassive = (fqv & 4) == 4;
            request.ProtocolBinding = r;
            request.AssertionConsumerServiceURL = q;
            request.ProviderName = c;
            // -1 means unset, so the request keeps whatever index it already has.
            if (fqt >= 0) request.AssertionConsumerServiceIndex = fqt;
            if (U >= 0) request.AttributeConsumingServiceIndex = U;

            // The policy is touched only when a format or SP name qualifier is given, or when bit
            // 1 asks for an explicit AllowCreate. With t and fqs empty and fqv of 0, no policy is
            // created and an existing one is left unchanged.
            if (!((t is null || t.Length == 0) && (fqs is null || fqs.Length == 0)) || ((fqv & 1) == 1)) {
                if (request.NameIDPolicy == null)
                    request.NameIDPolicy = new SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement();
                request.NameIDPolicy.Format = t;
                request.NameIDPolicy.AllowCreate = L;
                request.NameIDPolicy.UseAllowCreate = (fqv & 1) == 1;
                request.NameIDPolicy.SPNameQualifier = fqs;
            }

            // Uid.B turns the stored requester ID text into an array. Scoping is needed when a
            // proxy count is set or when at least one ID comes back.
            string[] ids = Uid.B(fqu);
            if (w >= 0 || (ids != null && ids.Length > 0)) {
                if (request.Scoping == null) {
                    request.Scoping = new SBXMLSAMLProtocol.TElSAMLScopingElement();
                    // A new Scoping gets its IDPList here because GetComplete is written just
                    // below. An existing Scoping is used with whatever IDPList it already has.
                    request.Scoping.IDPList = new SBXMLSAMLProtocol.TElSAMLIDPListElement();
                }
                request.Scoping.ProxyCount = w;
                request.Scoping.IDPList.GetComplete = l;
                request.Scoping.RequesterIDs.Clear();
                for (int index = 0; index < (ids?.Length ?? 0); index++) {
                    request.Scoping.RequesterIDs.Add(ids[index]);
                }
            }

            // Entries of kind 3 and 4 set the two time limits after conversion by ZG.f. Any other
            // kind is added as a further condition using that entry's T value. A later entry of
            // the same kind overwrites an earlier one.
            if (conditionList.get_Count() > 0) {
                if (request.Conditions == null)
                    request.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
                for (int index = 0; index < conditionList.get_Count(); index++) {
                    if (conditionList.m(index).V() == 3)
                        request.Conditions.NotBefore = ZG.f(conditionList.m(index).R());
                    else if (conditionList.m(index).V() == 4)
                        request.Conditions.NotOnOrAfter = ZG.f(conditionList.m(index).R());
                    else
                        request.Conditions.AddCondition(conditionList.m(index).T());
                }
            }

            ids = Uid.B(e);
            // Needs both a nonzero D and at least one reference; otherwise the request's
            // RequestedAuthnContext is left as it was.
            if (D != 0 && ids != null && ids.Length > 0) {
                if (request.RequestedAuthnContext == null)
                    request.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
                request.RequestedAuthnContext.List.Clear();
                for (int index = 0; index < ids.Length; index++) {
                    request.RequestedAuthnContext.List.Add(ids[index]);
                }
                request.RequestedAuthnContext.RefType = Uid.T(D);
                request.RequestedAuthnContext.Comparison = Uid.I(M);
            }
        }

        /// <summary>
        /// Getter and setter names do not line up across the pairs below. For example, R() reads e
        /// while R(int) writes w, and m(string) writes t while m() in no pair here is defined.
        /// </summary>
        public string N() => t;
        public void m(string value) => t = value;

        public string R() => e;
        public void T(string value) => e = value;

        public string g() => fqs;
        public void s(string value) => fqs = value;

        public int Q() => w;
        public void R(int value) => w = value;

        public int V() => M;
        public void f(int value) => M = value;

        public string B() => r;
        public void E(string value) => r = value;

        public string m() => l;
        public void j(string value) => l = value;

        public string ai() => q;
        public void Q(string value) => q = value;

        public bool aa() => o;
        public void Y(bool value) => o = value;

        public bool at() => p;
        public void H(bool value) => p = value;

        public int aj() => U;
        public void z(int value) => U = value;

        public string ak() => c;
        public void cx(string value) => c = value;

        public int aO() => fqt;
        public void cc(int value) => fqt = value;

        public bool ay() => L;
        public void cn(bool value) => L = value;

        public int aN() => D;
        public void cO(int value) => D = value;

        public string aR() => fqu;
        public void cm(string value) => fqu = value;

        public int ad() => fqv;
        public void cT(int value) => fqv = value;

        public UdH() {
            UdH self = this;
            self.j();
        }

        public override void ha() => base.ha();

        /// <summary>
        /// These second accessors each forward to a first-level getter. PO reads the source only
        /// through them; for example, ag goes through N to t.
        /// </summary>
        public string ag() {
            UdH self = this;
            return self.N();
        }
        public string aQ() {
            UdH self = this;
            return self.R();
        }
        public string aV() {
            UdH self = this;
            return self.g();
        }
        public int ax() {
            UdH self = this;
            return self.Q();
        }
        public int aB() {
            UdH self = this;
            return self.V();
        }
        public string am() {
            UdH self = this;
            return self.B();
        }
        public string aL() {
            UdH self = this;
            return self.m();
        }
        public string ae() {
            UdH self = this;
            return self.ai();
        }
        public bool aS() {
            UdH self = this;
            return self.aa();
        }
        public bool aW() {
            UdH self = this;
            return self.at();
        }
        public int ah() {
            UdH self = this;
            return self.aj();
        }
        public string aP() {
            UdH self = this;
            return self.ak();
        }
        public int aU() {
            UdH self = this;
            return self.aO();
        }
        public bool ac() {
            UdH self = this;
            return self.ay();
        }
        public int aF() {
            UdH self = this;
            return self.aN();
        }
        public string aZ() {
            UdH self = this;
            return self.aR();
        }
        public int ti() {
            UdH self = this;
            return self.ad();
        }
    }
}
