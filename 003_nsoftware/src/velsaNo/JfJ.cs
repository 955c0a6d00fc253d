/*
 * Holds the settings and inputs for certificate chain validation and pushes them into a
 * certificate validator or an HTTPS client. Certificates, CRLs and OCSP responses arrive through
 * five list setters that copy into owned lists, and e, P or a move those lists into five in-memory
 * storages. The validator setup v then reads the storages along with the flags, the grace period
 * and the helper objects eze, ezf and ezg. The same flags can be reached by name through xr, xO
 * and EA, where Chain* names reach state of the Jff object ezh.
 */
namespace velsaNo
{
    public class JfJ : aP
    {
        /// <summary>
        /// Owned list that O points at while set; the setter f copies into it and never keeps the
        /// caller's list, and e copies it into eyo.
        /// </summary>
        protected JJN eyg;

        /// <summary>
        /// Returned by j(): either eyg or null after a rejected list was passed to P(JJN).
        /// </summary>
        protected JJN O;

        /// <summary>
        /// Owned list behind eyi; e copies it into storage l.
        /// </summary>
        protected JJN eyh;

        /// <summary>
        /// Returned by M(): eyh, or null after s(JJN) received a rejected list.
        /// </summary>
        protected JJN eyi;

        /// <summary>
        /// Owned list behind T; both e and P copy it into eyp.
        /// </summary>
        protected JJN eyj;

        /// <summary>
        /// Returned by c(): eyj, or null after R(JJN) received a rejected list.
        /// </summary>
        protected JJN T;

        /// <summary>
        /// Owned CRL list behind eyl; e and a copy it into eyq.
        /// </summary>
        protected JJc eyk;

        /// <summary>
        /// Returned by L(): eyk, or null after Y(JJc) received a rejected list.
        /// </summary>
        protected JJc eyl;

        /// <summary>
        /// Owned OCSP response list behind eyn; e copies it into eyr.
        /// </summary>
        protected JJq eym;

        /// <summary>
        /// Returned by X(): eym, or null after o(JJq) received a rejected list.
        /// </summary>
        protected JJq eyn;

        /// <summary>
        /// Filled from eyg by e and handed to JfV.S in v.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage eyo;

        /// <summary>
        /// Filled from eyh by e; in the JfV.S call it comes last of the storages, after the CRL and
        /// OCSP ones.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage l;

        /// <summary>
        /// Filled from eyj by e and by P.
        /// </summary>
        protected SBCustomCertStorage.TElMemoryCertStorage eyp;

        /// <summary>
        /// Filled from eyk by e and by a.
        /// </summary>
        protected SBCRLStorage.TElMemoryCRLStorage eyq;

        /// <summary>
        /// Filled from eym by e.
        /// </summary>
        protected SBOCSPStorage.TElOCSPResponseStorage eyr;

        /// <summary>
        /// Exposed by name as GracePeriod through kj and Ul; default 0, and xO formats it as a
        /// long.
        /// </summary>
        protected int eys;

        /// <summary>
        /// Passed first to JfV.S; default 1, read by h and written by z, with no config name.
        /// </summary>
        protected int eyt;

        /// <summary>
        /// Passed second to JfV.S; default false, read by v() and written by UJ.
        /// </summary>
        protected bool eyu;

        /// <summary>
        /// Exposed as ForceCompleteChainValidation through kM and Uh; default true.
        /// </summary>
        protected bool eyv;

        /// <summary>
        /// Exposed as TolerateMinorChainIssues; default false, and while true it makes the third
        /// JfV.S argument true whatever d holds.
        /// </summary>
        protected bool eyw;

        /// <summary>
        /// Default false; read by kf, written by UU, and used as the third JfV.S argument only
        /// while eyw is false.
        /// </summary>
        protected bool d;

        /// <summary>
        /// Exposed as UseSystemCertificates through kL and UQ; default true, passed to JfV.S.
        /// </summary>
        protected bool eyx;

        /// <summary>
        /// Exposed as IgnoreSystemTrust through kX and UT; default false, passed to JfV.S.
        /// </summary>
        protected bool eyy;

        /// <summary>
        /// Exposed as UseMicrosoftCTL through kB and UN; default false, passed to JfV.S.
        /// </summary>
        protected bool H;

        /// <summary>
        /// Exposed as UseEnvStorages through kh and Uv; default false, copied to
        /// validator.UseEnvStorages.
        /// </summary>
        protected bool V;

        /// <summary>
        /// EvaluateSystemTrust, default false; reached only through the config names, with no
        /// accessor pair.
        /// </summary>
        protected bool i;

        /// <summary>
        /// EvaluateSystemTrustForSSL, default true; reached only through the config names.
        /// </summary>
        protected bool r;

        /// <summary>
        /// EvaluateSystemTrustForSelfSignedCertificates, default true; reached only through the
        /// config names.
        /// </summary>
        protected bool eyz;

        /// <summary>
        /// ImplicitlyTrustSelfSignedCertificates through kv and Ui; default false, copied to the
        /// validator property of that name.
        /// </summary>
        protected bool k;

        /// <summary>
        /// IgnoreOCSPNoCheckExtension through kZ and Um; default false, copied to the validator.
        /// </summary>
        protected bool eza;

        /// <summary>
        /// PromoteLongOCSPResponses through sf and Ud; default false, copied to the validator.
        /// </summary>
        protected bool N;

        /// <summary>
        /// CheckValidityPeriodForTrusted through sk and Uc; default true, copied to the validator.
        /// </summary>
        protected bool w;

        /// <summary>
        /// ForceCompleteChainValidationForTrusted through ss and Uk; default true, copied to the
        /// validator.
        /// </summary>
        protected bool ezb;

        /// <summary>
        /// UseValidationCache through sr and Ug; default true, copied to
        /// validator.CacheValidationResults.
        /// </summary>
        protected bool ezc;

        /// <summary>
        /// IgnoreChainLoops, default false; set by name in EA and copied to the validator.
        /// </summary>
        protected bool ezd;

        /// <summary>
        /// DislikeOpenEndedOCSPs, default false; set by name in EA and copied to the validator.
        /// </summary>
        protected bool b;

        /// <summary>
        /// Helper handed to the Jff constructor and to bH.W; f calls its kF.
        /// </summary>
        protected XM eze;

        /// <summary>
        /// Helper handed to the Jff constructor and to bH.W; f calls its ki.
        /// </summary>
        protected Xq ezf;

        /// <summary>
        /// Helper whose kL, sN and sd values are the last three JfV.S arguments; also given to Jff
        /// and bH.W.
        /// </summary>
        protected Xa ezg;

        /// <summary>
        /// Built in f from ezf, eze, ezg and this; Chain* names in xr, xO and EA are recognised
        /// only while zq.ka accepts it.
        /// </summary>
        protected Jff ezh;

        /// <summary>
        /// Default 3, restored by f and s; read by kP, written by UX.
        /// </summary>
        protected int ezi;

        /// <summary>
        /// Default 0, restored by f and s; read by ka, written by UW.
        /// </summary>
        protected int ezj;

        /// <summary>
        /// Default empty, restored by f and s; read by kU, written by Ue.
        /// </summary>
        protected string ezk;

        /// <summary>
        /// Setter behind s(JJN). Passing the list eyi already points at does nothing, so handing
        /// back what M() returned costs no copy. Any other list that zq.ka accepts is copied into
        /// the owned eyh through Ep, and eyi points at eyh again; a rejected one, such as null,
        /// clears eyh and sets eyi to null, so M() then returns null while e() finds eyh empty.
        /// </summary>
        protected void U(JJN list) {
            if (list != eyi) {
                if (zq.ka(list)) {
                    eyh.Ep(list);
                    eyi = eyh;
                } else {
                    eyh.Clear();
                    eyi = null;
                }
            }
        }

        /// <summary>
        /// Same rule as U for eyj and T, behind R(JJN).
        /// </summary>
        protected void X(JJN list) {
            if (list != T) {
                if (zq.ka(list)) {
                    eyj.Ep(list);
                    T = eyj;
                } else {
                    eyj.Clear();
                    T = null;
                }
            }
        }

        /// <summary>
        /// Same rule for the CRL list eyk and eyl, behind Y(JJc).
        /// </summary>
        protected void e(JJc list) {
            if (list != eyl) {
                if (zq.ka(list)) {
                    eyk.Ep(list);
                    eyl = eyk;
                } else {
                    eyk.Clear();
                    eyl = null;
                }
            }
        }

        /// <summary>
        /// Same rule for the OCSP list eym and eyn, behind o(JJq).
        /// </summary>
        protected void h(JJq list) {
            if (list != eyn) {
                if (zq.ka(list)) {
                    eym.Ep(list);
                    eyn = eym;
                } else {
                    eym.Clear();
                    eyn = null;
                }
            }
        }

        /// <summary>
        /// Same rule for eyg and O, behind P(JJN).
        /// </summary>
        protected void f(JJN list) {
            if (list != O) {
                if (zq.ka(list)) {
                    eyg.Ep(list);
                    O = eyg;
                } else {
                    eyg.Clear();
                    O = null;
                }
            }
        }

        /// <summary>
        /// The owned lists, storages and helpers have to exist before f() runs, since f clears each
        /// of them and builds ezh from ezf, eze and ezg; ezh starts null, so the first aT.j call in
        /// f receives null.
        /// </summary>
        public JfJ() {
            eyg = new JJN();
            eyh = new JJN();
            eyj = new JJN();
            eyk = new JJc();
            eym = new JJq();
            O = eyg;
            eyi = eyh;
            T = eyj;
            eyl = eyk;
            eyn = eym;
            eyo = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            l = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            eyp = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
            eyq = new SBCRLStorage.TElMemoryCRLStorage();
            eyr = new SBOCSPStorage.TElOCSPResponseStorage();
            eze = new XM();
            ezf = new Xq();
            ezg = new Xa();
            ezh = null;
            f();
        }

        /// <summary>
        /// Each owned object is put into obj, passed by ref to aT.j and cast back from whatever
        /// aT.j leaves; ezh goes first, ahead of eze, ezf and ezg, which were passed to its
        /// constructor. The five reference fields are set to null directly, as they only ever point
        /// at owned lists already handled above.
        /// </summary>
        public override void xC() {
            object obj = ezh;
            aT.j(ref obj);
            ezh = (Jff)obj;
            obj = eyo;
            aT.j(ref obj);
            eyo = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = l;
            aT.j(ref obj);
            l = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = eyp;
            aT.j(ref obj);
            eyp = (SBCustomCertStorage.TElMemoryCertStorage)obj;
            obj = eyq;
            aT.j(ref obj);
            eyq = (SBCRLStorage.TElMemoryCRLStorage)obj;
            obj = eyr;
            aT.j(ref obj);
            eyr = (SBOCSPStorage.TElOCSPResponseStorage)obj;
            obj = eyg;
            aT.j(ref obj);
            eyg = (JJN)obj;
            obj = eyh;
            aT.j(ref obj);
            eyh = (JJN)obj;
            obj = eyj;
            aT.j(ref obj);
            eyj = (JJN)obj;
            obj = eyk;
            aT.j(ref obj);
            eyk = (JJc)obj;
            obj = eym;
            aT.j(ref obj);
            eym = (JJq)obj;
            O = null;
            eyi = null;
            T = null;
            eyl = null;
            eyn = null;
            obj = eze;
            aT.j(ref obj);
            eze = (XM)obj;
            obj = ezf;
            aT.j(ref obj);
            ezf = (Xq)obj;
            obj = ezg;
            aT.j(ref obj);
            ezg = (Xa)obj;
            base.xC();
        }

        /// <summary>
        /// Restores the defaults: owned lists and storages are cleared, kF and ki are called on the
        /// helpers, ezh is replaced, and the flags get their starting values. GracePeriod is 0;
        /// ForceCompleteChainValidation, UseSystemCertificates, EvaluateSystemTrustForSSL,
        /// EvaluateSystemTrustForSelfSignedCertificates, CheckValidityPeriodForTrusted,
        /// ForceCompleteChainValidationForTrusted and UseValidationCache are true, and the other
        /// named flags false. O, eyi, T, eyl and eyn keep their current target, so one set to null
        /// by a setter stays null.
        /// </summary>
        public void f() {
            eyg.Clear();
            eyh.Clear();
            eyj.Clear();
            eyk.Clear();
            eym.Clear();
            eyo.Clear();
            l.Clear();
            eyp.Clear();
            eyq.Clear();
            eyr.Clear();
            eze.kF();
            ezf.ki();
            ezg.ki();
            // The old Jff goes through aT.j before the new one, built from the just-reset helpers
            // and this object, takes its place.
            object obj = ezh;
            aT.j(ref obj);
            ezh = (Jff)obj;
            ezh = new Jff(ezf, eze, ezg, this);
            eys = 0;
            eyt = 1;
            eyu = false;
            eyv = true;
            eyw = false;
            this.d = false;
            eyx = true;
            eyy = false;
            H = false;
            V = false;
            i = false;
            r = true;
            eyz = true;
            k = false;
            eza = false;
            N = false;
            w = true;
            ezb = true;
            ezd = false;
            b = false;
            ezi = 3;
            ezj = 0;
            ezk = "";
            ezc = true;
        }

        /// <summary>
        /// Pushes settings into validator: JfV.S gets eyt, eyu, the combined flag, eys, eyx, eyy,
        /// H, the storages eyo, eyp, eyq, eyr and l, and three values from ezg, and the other flags
        /// are set directly as validator properties. Only the storages are read here, not the
        /// lists, so list changes reach the validator only after e (or P and a for their pairs) has
        /// run.
        /// </summary>
        public void v(SBCertValidator.TElX509CertificateValidator validator) {
            // The third argument is true whenever eyw is set and d otherwise: eyw false with d
            // true gives true, both false gives false.
            JfV.S(validator, eyt, eyu, !eyw ? this.d : true, eys, eyx, eyy, H, eyo, eyp, eyq, eyr, l, ezg.kL(), ezg.sN(), ezg.sd());
            validator.ImplicitlyTrustSelfSignedCertificates = k;
            validator.IgnoreOCSPNoCheckExtension = eza;
            validator.PromoteLongOCSPResponses = N;
            validator.CheckValidityPeriodForTrusted = w;
            validator.ForceCompleteChainValidationForTrusted = ezb;
            validator.CacheValidationResults = ezc;
            validator.IgnoreChainLoops = ezd;
            validator.DislikeOpenEndedOCSPs = b;
            validator.UseEnvStorages = V;
        }

        /// <summary>
        /// Hands ezf, eze and ezg to bH.W with client; no certificates, storages or flags are
        /// passed here.
        /// </summary>
        public void c(SBHTTPSClient.TElHTTPSClient client) {
            bH.W(client, ezf, eze, ezg);
        }

        /// <summary>
        /// Reports whether name is one of the 18 settings handled by xO and EA, each compared
        /// through aT.EW. The eight Chain* names count only while zq.ka accepts U(), the same check
        /// those two methods make.
        /// </summary>
        public virtual bool xr(string name) {
            bool result = aT.EW(name, "GracePeriod") || aT.EW(name, "ForceCompleteChainValidation") || aT.EW(name, "TolerateMinorChainIssues") || aT.EW(name, "UseSystemCertificates") || aT.EW(name, "IgnoreSystemTrust") || aT.EW(name, "UseMicrosoftCTL") || aT.EW(name, "UseEnvStorages") || aT.EW(name, "EvaluateSystemTrust") || aT.EW(name, "EvaluateSystemTrustForSSL") || aT.EW(name, "EvaluateSystemTrustForSelfSignedCertificates") || aT.EW(name, "ImplicitlyTrustSelfSignedCertificates") || aT.EW(name, "IgnoreOCSPNoCheckExtension") || aT.EW(name, "PromoteLongOCSPResponses") || aT.EW(name, "CheckValidityPeriodForTrusted") || aT.EW(name, "ForceCompleteChainValidationForTrusted") || aT.EW(name, "UseValidationCache") || aT.EW(name, "IgnoreChainLoops") || aT.EW(name, "DislikeOpenEndedOCSPs");
            if (!result && zq.ka(U())) {
                result = aT.EW(name, "ChainInterimResult") || aT.EW(name, "ChainInterimDetails") || aT.EW(name, "ChainCurrentCert") || aT.EW(name, "ChainCurrentCACert") || aT.EW(name, "ChainCurrentCRLSize") || aT.EW(name, "ChainCurrentCRL") || aT.EW(name, "ChainCurrentOCSP") || aT.EW(name, "ChainCurrentOCSPSigner");
            }
            return result;
        }

        /// <summary>
        /// Tests names in the same order as xr and formats the value with an xA overload from
        /// aN.sd.R(): flags as bools, and GracePeriod, ChainInterimResult, ChainInterimDetails and
        /// ChainCurrentCRLSize as longs. Certificate, CRL and OCSP values taken from U() are first
        /// turned into strings by JfV.aX, aN and aF. Unknown names go to aT.R with the name
        /// appended, and result keeps its default null if that call returns.
        /// </summary>
        public virtual string xO(string name) {
            string result = default(string);
            if (aT.EW(name, "GracePeriod")) {
                result = aN.sd.R().xA((long)kj());
            } else {
                if (aT.EW(name, "ForceCompleteChainValidation")) {
                    result = aN.sd.R().xA(kM());
                } else {
                    if (aT.EW(name, "TolerateMinorChainIssues")) {
                        result = aN.sd.R().xA(kc());
                    } else {
                        if (aT.EW(name, "UseSystemCertificates")) {
                            result = aN.sd.R().xA(kL());
                        } else {
                            if (aT.EW(name, "IgnoreSystemTrust")) {
                                result = aN.sd.R().xA(kX());
                            } else {
                                if (aT.EW(name, "UseMicrosoftCTL")) {
                                    result = aN.sd.R().xA(kB());
                                } else {
                                    if (aT.EW(name, "UseEnvStorages")) {
                                        result = aN.sd.R().xA(kh());
                                    } else {
                                        if (aT.EW(name, "EvaluateSystemTrust")) {
                                            result = aN.sd.R().xA(i);
                                        } else {
                                            if (aT.EW(name, "EvaluateSystemTrustForSSL")) {
                                                result = aN.sd.R().xA(r);
                                            } else {
                                                if (aT.EW(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
                                                    result = aN.sd.R().xA(eyz);
                                                } else {
                                                    if (aT.EW(name, "ImplicitlyTrustSelfSignedCertificates")) {
                                                        result = aN.sd.R().xA(kv());
                                                    } else {
                                                        if (aT.EW(name, "IgnoreOCSPNoCheckExtension")) {
                                                            result = aN.sd.R().xA(kZ());
                                                        } else {
                                                            if (aT.EW(name, "PromoteLongOCSPResponses")) {
                                                                result = aN.sd.R().xA(sf());
                                                            } else {
                                                                if (aT.EW(name, "CheckValidityPeriodForTrusted")) {
                                                                    result = aN.sd.R().xA(sk());
                                                                } else {
                                                                    if (aT.EW(name, "ForceCompleteChainValidationForTrusted")) {
                                                                        result = aN.sd.R().xA(ss());
                                                                    } else {
                                                                        if (aT.EW(name, "UseValidationCache")) {
                                                                            result = aN.sd.R().xA(sr());
                                                                        } else {
                                                                            if (aT.EW(name, "IgnoreChainLoops")) {
                                                                                result = aN.sd.R().xA(ezd);
                                                                            } else {
                                                                                if (aT.EW(name, "DislikeOpenEndedOCSPs")) {
                                                                                    result = aN.sd.R().xA(b);
                                                                                } else {
                                                                                    if (zq.ka(U())) {
                                                                                        if (aT.EW(name, "ChainInterimResult")) {
                                                                                            result = aN.sd.R().xA((long)U().w());
                                                                                        } else {
                                                                                            if (aT.EW(name, "ChainInterimDetails")) {
                                                                                                result = aN.sd.R().xA((long)U().c());
                                                                                            } else {
                                                                                                if (aT.EW(name, "ChainCurrentCert")) {
                                                                                                    result = aN.sd.R().xA(JfV.aX(U().U()));
                                                                                                } else {
                                                                                                    if (aT.EW(name, "ChainCurrentCACert")) {
                                                                                                        result = aN.sd.R().xA(JfV.aX(U().f()));
                                                                                                    } else {
                                                                                                        if (aT.EW(name, "ChainCurrentCRLSize")) {
                                                                                                            result = aN.sd.R().xA((long)U().e().CRLSize);
                                                                                                        } else {
                                                                                                            if (aT.EW(name, "ChainCurrentCRL")) {
                                                                                                                result = aN.sd.R().xA(JfV.aN(U().e()));
                                                                                                            } else {
                                                                                                                if (aT.EW(name, "ChainCurrentOCSP")) {
                                                                                                                    result = aN.sd.R().xA(JfV.aF(U().s()));
                                                                                                                } else {
                                                                                                                    if (aT.EW(name, "ChainCurrentOCSPSigner")) {
                                                                                                                        result = aN.sd.R().xA(JfV.aX(U().M()));
                                                                                                                    } else {
                                                                                                                        aT.R("Unknown config property name: " + name);
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    } else {
                                                                                        // Reached for each Chain* name while U() is
                                                                                        // rejected, so those names read as unknown then.
                                                                                        aT.R("Unknown config property name: " + name);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses value with aN.sd.R(): K for GracePeriod and the two interim numbers, q for every
        /// flag. The value is stored through the setter or straight into the field, which has the
        /// same effect since each setter shown only assigns. Of the Chain* names, only
        /// ChainInterimResult and ChainInterimDetails can be written, through U().kx and U().kk;
        /// the other six reach aT.R as unknown, although xr and xO accept them.
        /// </summary>
        public virtual void EA(string name, string value) {
            if (aT.EW(name, "GracePeriod")) {
                Ul(aN.sd.R().K(value));
            } else {
                if (aT.EW(name, "ForceCompleteChainValidation")) {
                    Uh(aN.sd.R().q(value));
                } else {
                    if (aT.EW(name, "TolerateMinorChainIssues")) {
                        Uf(aN.sd.R().q(value));
                    } else {
                        if (aT.EW(name, "UseSystemCertificates")) {
                            UQ(aN.sd.R().q(value));
                        } else {
                            if (aT.EW(name, "IgnoreSystemTrust")) {
                                UT(aN.sd.R().q(value));
                            } else {
                                if (aT.EW(name, "UseMicrosoftCTL")) {
                                    UN(aN.sd.R().q(value));
                                } else {
                                    if (aT.EW(name, "UseEnvStorages")) {
                                        Uv(aN.sd.R().q(value));
                                    } else {
                                        if (aT.EW(name, "EvaluateSystemTrust")) {
                                            i = aN.sd.R().q(value);
                                        } else {
                                            if (aT.EW(name, "EvaluateSystemTrustForSSL")) {
                                                r = aN.sd.R().q(value);
                                            } else {
                                                if (aT.EW(name, "EvaluateSystemTrustForSelfSignedCertificates")) {
                                                    eyz = aN.sd.R().q(value);
                                                } else {
                                                    if (aT.EW(name, "ImplicitlyTrustSelfSignedCertificates")) {
                                                        Ui(aN.sd.R().q(value));
                                                    } else {
                                                        if (aT.EW(name, "IgnoreOCSPNoCheckExtension")) {
                                                            Um(aN.sd.R().q(value));
                                                        } else {
                                                            if (aT.EW(name, "PromoteLongOCSPResponses")) {
                                                                Ud(aN.sd.R().q(value));
                                                            } else {
                                                                if (aT.EW(name, "CheckValidityPeriodForTrusted")) {
                                                                    Uc(aN.sd.R().q(value));
                                                                } else {
                                                                    if (aT.EW(name, "ForceCompleteChainValidationForTrusted")) {
                                                                        Uk(aN.sd.R().q(value));
                                                                    } else {
                                                                        if (aT.EW(name, "UseValidationCache")) {
                                                                            Ug(aN.sd.R().q(value));
                                                                        } else {
                                                                            if (aT.EW(name, "IgnoreChainLoops")) {
                                                                                ezd = aN.sd.R().q(value);
                                                                            } else {
                                                                                if (aT.EW(name, "DislikeOpenEndedOCSPs")) {
                                                                                    b = aN.sd.R().q(value);
                                                                                } else {
                                                                                    if (zq.ka(U())) {
                                                                                        if (aT.EW(name, "ChainInterimResult")) {
                                                                                            U().kx(aN.sd.R().K(value));
                                                                                        } else {
                                                                                            if (aT.EW(name, "ChainInterimDetails")) {
                                                                                                U().kk(aN.sd.R().K(value));
                                                                                            } else {
                                                                                                aT.R("Unknown config property name: " + name);
                                                                                            }
                                                                                        }
                                                                                    } else {
                                                                                        aT.R("Unknown config property name: " + name);
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets only ezk, ezi and ezj to the values f gives them (empty, 3 and 0), leaving lists,
        /// storages and flags alone.
        /// </summary>
        public void s() {
            ezk = "";
            ezi = 3;
            ezj = 0;
        }

        /// <summary>
        /// Empties the five storages but not the lists, so a later e() fills them again from the
        /// unchanged lists.
        /// </summary>
        public virtual void kr() {
            eyo.Clear();
            l.Clear();
            eyp.Clear();
            eyq.Clear();
            eyr.Clear();
        }

        /// <summary>
        /// Copies each owned list into its storage, each call passing true: eyg into eyo, eyh into
        /// l, eyj into eyp, eyk into eyq and eym into eyr. It reads the owned lists rather than O,
        /// eyi and the other references; a list set to null was cleared by its setter, so an empty
        /// list is passed for it.
        /// </summary>
        public void e() {
            JfM.f(eyg, eyo, true);
            JfM.f(eyh, l, true);
            JfM.f(eyj, eyp, true);
            JfM.e(eyk, eyq, true);
            JfM.W(eym, eyr, true);
        }

        /// <summary>
        /// Refreshes only eyp from eyj, the same call e makes for that pair.
        /// </summary>
        public void P() {
            JfM.f(eyj, eyp, true);
        }

        /// <summary>
        /// Refreshes only eyq from eyk, as e does for the CRL pair.
        /// </summary>
        public void a() {
            JfM.e(eyk, eyq, true);
        }

        /// <summary>
        /// Returns ezh, which xr, xO and EA test with zq.ka before handling any Chain* name.
        /// </summary>
        public Jff U() {
            return ezh;
        }

        /// <summary>
        /// O is eyg or null, so changes made through the returned list land in the owned eyg.
        /// </summary>
        public JJN j() {
            return O;
        }

        /// <summary>
        /// Copies value into eyg through f and does not keep the caller's reference.
        /// </summary>
        public void P(JJN value) {
            f(value);
        }

        /// <summary>
        /// Returns eyh, or null after a rejected list was set.
        /// </summary>
        public JJN M() {
            return eyi;
        }

        /// <summary>
        /// Copies value into eyh through U.
        /// </summary>
        public void s(JJN value) {
            U(value);
        }

        /// <summary>
        /// Returns eyj, or null after a rejected list was set.
        /// </summary>
        public JJN c() {
            return T;
        }

        /// <summary>
        /// Copies value into eyj through X; P() then moves it into eyp.
        /// </summary>
        public void R(JJN value) {
            X(value);
        }

        /// <summary>
        /// Returns eyk, or null after a rejected list was set.
        /// </summary>
        public JJc L() {
            return eyl;
        }

        /// <summary>
        /// Copies value into eyk through e; a() then moves it into eyq.
        /// </summary>
        public void Y(JJc value) {
            e(value);
        }

        /// <summary>
        /// Returns eym, or null after a rejected list was set.
        /// </summary>
        public JJq X() {
            return eyn;
        }

        /// <summary>
        /// Copies value into eym through h.
        /// </summary>
        public void o(JJq value) {
            h(value);
        }

        public int h() {
            return eyt;
        }

        public void z(int value) {
            eyt = value;
        }

        /// <summary>
        /// Reads eyu; this is not the v overload that configures a validator.
        /// </summary>
        public bool v() {
            return eyu;
        }

        public void UJ(bool value) {
            eyu = value;
        }

        /// <summary>
        /// d matters to JfV.S only while eyw is false.
        /// </summary>
        public bool kf() {
            return d;
        }

        public void UU(bool value) {
            d = value;
        }

        /// <summary>
        /// The helpers are returned directly, so callers change the same objects that v, c and ezh
        /// use.
        /// </summary>
        public XM ks() {
            return eze;
        }

        public Xq ke() {
            return ezf;
        }

        public Xa ki() {
            return ezg;
        }

        public int kP() {
            return ezi;
        }

        public void UX(int value) {
            ezi = value;
        }

        public int ka() {
            return ezj;
        }

        public void UW(int value) {
            ezj = value;
        }

        public string kU() {
            return ezk;
        }

        public void Ue(string value) {
            ezk = value;
        }

        /// <summary>
        /// GracePeriod, handed to JfV.S as is; EA parses it with K before calling Ul.
        /// </summary>
        public int kj() {
            return eys;
        }

        public void Ul(int value) {
            eys = value;
        }

        public bool kM() {
            return eyv;
        }

        public void Uh(bool value) {
            eyv = value;
        }

        /// <summary>
        /// TolerateMinorChainIssues; while true, d is ignored by v.
        /// </summary>
        public bool kc() {
            return eyw;
        }

        public void Uf(bool value) {
            eyw = value;
        }

        public bool kL() {
            return eyx;
        }

        public void UQ(bool value) {
            eyx = value;
        }

        public bool kX() {
            return eyy;
        }

        public void UT(bool value) {
            eyy = value;
        }

        public bool kB() {
            return H;
        }

        public void UN(bool value) {
            H = value;
        }

        /// <summary>
        /// UseEnvStorages, copied to the validator property of the same name.
        /// </summary>
        public bool kh() {
            return V;
        }

        public void Uv(bool value) {
            V = value;
        }

        public bool kv() {
            return k;
        }

        public void Ui(bool value) {
            k = value;
        }

        public bool kZ() {
            return eza;
        }

        public void Um(bool value) {
            eza = value;
        }

        public bool sf() {
            return N;
        }

        public void Ud(bool value) {
            N = value;
        }

        public bool sk() {
            return w;
        }

        public void Uc(bool value) {
            w = value;
        }

        public bool ss() {
            return ezb;
        }

        public void Uk(bool value) {
            ezb = value;
        }

        /// <summary>
        /// UseValidationCache, copied to validator.CacheValidationResults.
        /// </summary>
        public bool sr() {
            return ezc;
        }

        public void Ug(bool value) {
            ezc = value;
        }
    }
}
