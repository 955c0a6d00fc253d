/*
 * Connects a TElX509CertificateValidator's events to caller-supplied delegates, and prepares the
 * HTTP and LDAP TLS clients that the validator's retrievers and OCSP clients use. kJ subscribes
 * the handlers after kE removes any earlier subscription. Each handler stores the certificate, CA
 * certificate, CRL, OCSP response and signer in fields through y for the length of the delegate
 * call, then clears them in a finally block, so the getters return that context only while a
 * delegate is running. Delegates reply through one-element arrays that are read back with aT.qa,
 * where 1 and 2 set or clear a flag. Jfd registers retriever factories once, under a global lock,
 * and Jfe and Jfs hold a ten-field record and a list of such records.
 */
using System;

#pragma warning disable CS1591

namespace velsaNo
{

#region Used classes
    /// <summary>
    /// Holds the delegate lists, the connection, proxy and socket settings, and the per-event
    /// context shared by the validator handlers and the TLS client handlers below.
    /// </summary>
    public class Jff : aP
    {
    /// <summary>
    /// Called from the CRL-needed and CA-needed handlers, with kind 2 or 1, before ezs is read back
    /// for results.
    /// </summary>
    protected JJb J;
    /// <summary>
    /// Called before a CRL retriever, certificate retriever or OCSP client is used; kinds 2, 1 and
    /// 3 select the ezs collection that is checked for growth afterwards.
    /// </summary>
    protected JJY I;
    /// <summary>
    /// Receives the event name as a string plus the certificate and CA text, and answers through
    /// the result array.
    /// </summary>
    protected JJl L;
    /// <summary>
    /// Receives a fixed numeric code and a formatted message for CRL and OCSP errors.
    /// </summary>
    protected JJG ezl;
    /// <summary>
    /// The next three delegates receive a TLS client's prepare, established and shutdown
    /// notifications, keyed by the connection id that Jfw.sV.U() produces for the sender.
    /// </summary>
    protected JJo ezm;
    protected JJX ezn;
    protected JJa ezo;
    /// <summary>
    /// Receives the connection id and the CA names list the first time a hooked TLS client asks for
    /// a certificate.
    /// </summary>
    protected JJz ezp;
    /// <summary>
    /// Gets first refusal on configuring each HTTP or LDAP client; setting handled to true skips
    /// the built-in settings and event hookup.
    /// </summary>
    protected JfU ezq;
    /// <summary>
    /// Settings applied to each retriever's client through bH.W (HTTP) or Jfc.p (LDAP) when ezq
    /// does not handle it.
    /// </summary>
    protected Xq ezr;
    protected XM b;
    protected Xa u;
    /// <summary>
    /// Supplied to the constructor. Its L(), c() and X() collections are checked before and after
    /// delegate calls to pick up CRLs, certificates and OCSP responses.
    /// </summary>
    protected JfJ ezs;
    /// <summary>
    /// Validity and reason as integers, converted through JfV, so that delegates can read and
    /// change them with w/kx and c/kk during the processing events.
    /// </summary>
    protected int ezt;
    protected int R;
    /// <summary>
    /// The five context fields below are filled by y and cleared after each delegate call.
    /// </summary>
    protected SBX509.TElX509Certificate ezu;
    protected SBX509.TElX509Certificate ezv;
    protected SBCRL.TElAbstractCRL ezw;
    protected SBOCSPClient.TElOCSPResponse C;
    protected SBX509.TElX509Certificate ezx;
    /// <summary>
    /// Reusable certificate that a() clones a found issuer into; every match is written into this
    /// one object, so a caller that keeps it sees it overwritten by the next match.
    /// </summary>
    protected SBX509.TElX509Certificate X;
    /// <summary>
    /// Client certificates handed out in order by M; ezz is the next index, and -1 means the
    /// CA-names step has not yet run for the current client hookup.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage ezy;
    protected int ezz;
    /// <summary>
    /// Sets all five context fields at once; handlers pass nulls for the parts that do not apply
    /// and call it with all nulls to clear.
    /// </summary>
    protected void y(SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBCRL.TElAbstractCRL crl, SBOCSPClient.TElOCSPResponse ocspResponse, SBX509.TElX509Certificate signerCertificate)
    {
    ezu = certificate;
    ezv = caCertificate;
    ezw = crl;
    C = ocspResponse;
    ezx = signerCertificate;
    }
    /// <summary>
    /// OnCRLNeeded handler. It makes sure crls is non-null by creating a memory storage, asks J for
    /// kind 2, then copies any CRLs held in ezs.L() into crls through JfM.e.
    /// </summary>
    protected void H(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, ref SBCRLStorage.TElCustomCRLStorage crls)
    {
    Jff self = this;
    if (crls == null)
    crls = new SBCRLStorage.TElMemoryCRLStorage();
    if (((JJb)self.J) != null)
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    self.J((int) (2), JfV.a(certificate),  JfV.a(caCertificate));
    if ((self.ezs != null) && (self.ezs.L() != null)) 
    { 
    // An empty or absent collection leaves crls untouched, apart from the new empty storage
    // created above.
    if (self.ezs.L().get_Count() > (int) (0)) {
    JfM.e(self.ezs.L(), crls, false);
    } /* if */ 
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// OnCACertificateNeeded handler. It starts with no result, lets J run with kind 1, then
    /// searches ezs.c() for the first issuer of certificate.
    /// </summary>
    protected void a(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TElX509Certificate caCertificate)
    {
    Jff self = this;
    caCertificate = null;
    if (((JJb)self.J) != null)
    {
    self.y(certificate, null, null, null, null);
    try
    {
    self.J((int) (1), JfV.a(certificate),  "");
    if ((self.ezs != null) && (self.ezs.c() != null))
    { 
    int last = self.ezs.c().get_Count() - 1;
    int index = 0;
    // The do-while with last incremented visits indices 0 to Count-1; with Count 3, last becomes 2
    // and then 3, so indices 0, 1 and 2 are tried, and an empty list skips the loop.
    if (index <= last)
    {
    last++;
    do
    {
    if (SBCustomCertStorage.__Global.IsIssuerCertificate(certificate, self.ezs.c().Y(index).sT(), true))
    {
    // The issuer is cloned into the shared X rather than returned directly, so the stored object
    // is never handed to the validator.
    self.ezs.c().Y(index).sT().Clone(self.X, false);
    caCertificate = self.X;
    break;
    }
    index++;
    } while(index != last);
    } /* if */ 
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    protected void f(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBX509Ext.TSBGeneralName location, string locationText, ref SBCRLStorage.TElCustomCRLRetriever retriever)
    {
    Jff self = this;
    if ((((retriever) is SBHTTPCRL.TElHTTPCRLRetriever) && (((SBHTTPCRL.TElHTTPCRLRetriever)retriever).HTTPClient != null)))
    {
    SBHTTPSClient.TElHTTPSClient httpClient = ((SBHTTPCRL.TElHTTPCRLRetriever)retriever).HTTPClient;
    bool handled = false;
    // ezq may configure the client itself; only when it leaves handled false are the stored
    // settings applied and the TLS events hooked.
    if (((JfU)self.ezq) != null)
    self.ezq(httpClient,  ref handled);
    if (!handled)
    {
    bH.W(httpClient, self.ezr, self.b, self.u);
    self.xZ(httpClient);
    }
    } /* if */ 
    else if ((((retriever) is SBLDAPCRL.TElLDAPCRLRetriever) && (((SBLDAPCRL.TElLDAPCRLRetriever)retriever).LDAPSClient != null)))
    {
    SBSimpleSSL.TElCustomSimpleSSLClient ldapClient = ((SBLDAPCRL.TElLDAPCRLRetriever)retriever).LDAPSClient;
    bool handled = false;
    if (((JfU)self.ezq) != null)
    self.ezq(ldapClient,  ref handled);
    if (!handled)
    {
    Jfc.p(ldapClient, self.ezr, self.b, self.u);
    self.xZ(ldapClient);
    }
    } /* if */ 
    // A null retriever skips the delegate call; the type checks above are false for null as well.
    if ((((JJY)self.I) != null && retriever != null))
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    // Counts are taken before and after the call because a change in count is the only sign that
    // the delegate added CRLs; for example, 2 before and 3 after triggers ezs.a(), while 3 and 3
    // does not.
    int countBefore = ((self.ezs != null) && (self.ezs.L() != null)) ? self.ezs.L().get_Count() : (int) (0);
    int[] result = aT.z((int) (0));
    self.I((int) (2), JfV.a(certificate),  JfV.a(caCertificate),  locationText,  result);
    int countAfter = ((self.ezs != null) && (self.ezs.L() != null)) ? self.ezs.L().get_Count() : (int) (0);
    if ((self.ezs != null) && (countAfter != countBefore) && (countAfter > (int) (0))) 
    {
    self.ezs.a();
    } /* if */ 
    // A reply of 2 sets the retriever to null; any other reply keeps it.
    int action = aT.qa(result);
    if (action == 2)
    {
    retriever = null;
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// Same flow as f, but for certificate retrievers: the delegate kind is 1, no CA certificate is
    /// passed, and growth of ezs.c() triggers ezs.P().
    /// </summary>
    protected void g(object sender, SBX509.TElX509Certificate certificate, SBX509Ext.TSBGeneralName location, string locationText, ref SBCertRetriever.TElCustomCertificateRetriever retriever)
    {
    Jff self = this;
    if ((((retriever) is SBHTTPCertRetriever.TElHTTPCertificateRetriever) && (((SBHTTPCertRetriever.TElHTTPCertificateRetriever)retriever).HTTPClient != null)))
    {
    SBHTTPSClient.TElHTTPSClient httpClient = ((SBHTTPCertRetriever.TElHTTPCertificateRetriever)retriever).HTTPClient;
    bool handled = false;
    if (((JfU)self.ezq) != null)
    self.ezq(httpClient,  ref handled);
    if (!handled)
    {
    bH.W(httpClient, self.ezr, self.b, self.u);
    self.xZ(httpClient);
    }
    } /* if */ 
    else if ((((retriever) is SBLDAPCertRetriever.TElLDAPCertificateRetriever) && (((SBLDAPCertRetriever.TElLDAPCertificateRetriever)retriever).LDAPSClient != null)))
    {
    SBSimpleSSL.TElCustomSimpleSSLClient ldapClient = ((SBLDAPCertRetriever.TElLDAPCertificateRetriever)retriever).LDAPSClient;
    bool handled = false;
    if (((JfU)self.ezq) != null)
    self.ezq(ldapClient,  ref handled);
    if (!handled)
    {
    Jfc.p(ldapClient, self.ezr, self.b, self.u);
    self.xZ(ldapClient);
    }
    } /* if */ 
    if ((((JJY)self.I) != null && retriever != null))
    {
    self.y(certificate, null, null, null, null);
    try
    {
    int countBefore = ((self.ezs != null) && (self.ezs.c() != null)) ? self.ezs.c().get_Count() : (int) (0);
    int[] result = aT.z((int) (0));
    self.I((int) (1), JfV.a(certificate),  "",  locationText,  result);
    int countAfter = ((self.ezs != null) && (self.ezs.c() != null)) ? self.ezs.c().get_Count() : (int) (0);
    if ((self.ezs != null) && (countAfter != countBefore) && (countAfter > (int) (0))) 
    {
    self.ezs.P();
    } /* if */ 
    int action = aT.qa(result);
    if (action == 2)
    {
    retriever = null;
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// Runs before an OCSP client is used. Only HTTP OCSP clients get client setup, and the
    /// delegate is called with kind 3.
    /// </summary>
    protected void m(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, string locationText, ref SBOCSPClient.TElOCSPClient ocspClient)
    {
    Jff self = this;
    if ((((ocspClient) is SBHTTPOCSPClient.TElHTTPOCSPClient) && (((SBHTTPOCSPClient.TElHTTPOCSPClient)ocspClient).HTTPClient != null)))
    {
    SBHTTPSClient.TElHTTPSClient httpClient = ((SBHTTPOCSPClient.TElHTTPOCSPClient)ocspClient).HTTPClient;
    bool handled = false;
    if (((JfU)self.ezq) != null)
    self.ezq(httpClient,  ref handled);
    if (!handled)
    {
    bH.W(httpClient, self.ezr, self.b, self.u);
    self.xZ(httpClient);
    }
    } /* if */ 
    if ((((JJY)self.I) != null && ocspClient != null))
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    int countBefore = ((self.ezs != null) && (self.ezs.X() != null)) ? self.ezs.X().get_Count() : (int) (0);
    int[] result = aT.z((int) (0));
    self.I((int) (3), JfV.a(certificate),  JfV.a(caCertificate),  locationText,  result);
    int countAfter = ((self.ezs != null) && (self.ezs.X() != null)) ? self.ezs.X().get_Count() : (int) (0);
    // When ezs.X() changed, every entry is given to the validator, not just the new ones; for
    // example, 1 before and 3 after passes indices 0, 1 and 2. sender must be the validator for
    // this cast.
    if ((self.ezs != null) && (countAfter != countBefore) && (countAfter > (int) (0))) 
    {
    int last = self.ezs.X().get_Count() - 1;
    int index;
    for (index = 0 ; index <= last ; index ++)
    {
    ((SBCertValidator.TElX509CertificateValidator)sender).AddKnownOCSPResponses(self.ezs.X().e(index).U);
    }  /* for */ 
    } /* if */ 
    int action = aT.qa(result);
    if (action == 2)
    {
    ocspClient = null;
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// OnAfterCertificateProcessing handler. validity and reason go into ezt and R before the
    /// delegate runs and are read back afterwards, so the delegate can change the outcome through
    /// kx and kk.
    /// </summary>
    protected void N(object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason, ref bool doContinue)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    int[] result = aT.z((int) (0));
    self.ezt = JfV.X(validity);
    self.R = JfV.M(reason);
    self.y(certificate, null, null, null, null);
    try
    {
    self.L("CertProcessingCompleted",  JfV.a(certificate),  "",  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    // The values are read back after the finally block, because y clears only the context fields
    // and not ezt or R. A reply of 1 or 2 sets or clears doContinue, and 0 leaves the validator's
    // value.
    int action = aT.qa(result);
    validity = JfV.w(self.ezt);
    reason = JfV.c(self.R);
    if (action == 1)
    {
    doContinue = true;
    }
    else
    {
    if (action == 2)
    {
    doContinue = false;
    } /* if */ 
    } /* if */ 
    } /* if */ 
    }
    /// <summary>
    /// Same round trip as N for the CertValidationCompleted event, with the CA certificate passed
    /// as well.
    /// </summary>
    protected void k(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, ref SBX509.TSBCertificateValidity validity, ref int reason, ref bool doContinue)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    int[] result = aT.z((int) (0));
    self.ezt = JfV.X(validity);
    self.R = JfV.M(reason);
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    self.L("CertValidationCompleted",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    int action = aT.qa(result);
    validity = JfV.w(self.ezt);
    reason = JfV.c(self.R);
    if (action == 1)
    {
    doContinue = true;
    }
    else
    {
    if (action == 2)
    {
    doContinue = false;
    } /* if */ 
    } /* if */ 
    } /* if */ 
    }
    /// <summary>
    /// OnCertificateNeededEx handler for hooked TLS clients. On the first call after a hookup, it
    /// reports the acceptable CA names to ezp, then returns one certificate from ezy per call.
    /// </summary>
    protected void M(object sender, ref SBX509.TElX509Certificate certificate)
    {
    certificate = null;
    // ezp runs at most once per hookup, because ezz is set to 0 afterwards; the delegate can fill
    // ezy through P() before the first certificate is taken.
    if ((ezz < (int) (0)) && (((JJz)ezp) != null))
    {
    string connectionId = Jfw.sV.U().a(sender);
    string caNames = "";
    int last = ((SBSimpleSSL.TElCustomSimpleSSLClient)sender).Extensions.AcceptableCACount - 1;
    int index = 0;
    if (index <= last)
    {
    last++;
    do
    {
    // Each name is written as a DN string followed by CRLF, so two entries give "dn1\r\ndn2\r\n".
    caNames = caNames + ((SBSimpleSSL.TElCustomSimpleSSLClient)sender).Extensions[index].SaveToDNString() + "\r\n";
    index++;
    } while(index != last);
    } /* if */ 
    ezp(connectionId,  caNames);
    ezz = (int) (0);
    } /* if */ 
    // Without ezp, ezz is moved from -1 to 0 here so that handing out starts at the first
    // certificate.
    if (ezz < 0) ezz = 0;
    // With two stored certificates, successive calls return index 0, then index 1, then null.
    if (ezz < ezy.Count)
    {
    certificate = ezy[ezz];
    ezz++;
    } /* if */ 
    }
    protected void xl(object sender)
    {
    if (((JJo)ezm) != null)
    {
    string connectionId = Jfw.sV.U().a(sender);
    bool[] result = aT.qg(false);
    ezm(connectionId,  result);
    } /* if */ 
    }
    /// <summary>
    /// Fills a JfN from the sender's connection through Jfw.sV.U() and passes four of its fields to
    /// ezn; info is released through aT.j even if the delegate throws.
    /// </summary>
    protected void xF(object sender)
    {
    if (((JJX)ezn) != null)
    {
    JfN info = new JfN();
    try
    {
    Jfw.sV.U().L(sender, info);
    bool[] result = aT.qg(false);
    ezn(info.L,  info.J,  info.S,  info.b,  result);
    }
    finally
    {
    object disposable = info;
    aT.j(ref disposable);
    info = (JfN) disposable;
    } /* try-finally */
    } /* if */ 
    }
    protected void xi(object sender)
    {
    if (((JJa)ezo) != null)
    {
    string connectionId = Jfw.sV.U().a(sender);
    ezo(connectionId);
    } /* if */ 
    }
    /// <summary>
    /// The next handlers (CRL retrieved, certificate retrieved, processing started, validation
    /// started, CRL and OCSP use completed) only report the event name and context to L. They do
    /// not read the reply back.
    /// </summary>
    protected void s(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBX509Ext.TSBGeneralName location, string locationText, SBCRL.TElAbstractCRL crl)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, crl, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("CRLRetrieved",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    protected void T(object sender, SBX509.TElX509Certificate certificate, SBX509Ext.TSBGeneralName location, string locationText, SBX509.TElX509Certificate caCertificate)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("CertRetrieved",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// ezt and R are loaded so that the delegate can read the incoming validity and reason; changes
    /// it makes are not passed back to the validator from this event.
    /// </summary>
    protected void d(object sender, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, null, null, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.ezt = JfV.X(validity);
    self.R = JfV.M(reason);
    self.L("CertProcessingStarted",  JfV.a(certificate),  "",  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    protected void q(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("CertValidationStarted",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// OnCACertificateFound handler. A reply of 1 or 2 sets or clears doContinue; without an L
    /// delegate, doContinue is set to true.
    /// </summary>
    protected void H(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, bool valid, ref bool doContinue)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, null, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("CACertLocated",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    int action = aT.qa(result);
    if (action == 1)
    {
    doContinue = true;
    }
    else
    {
    if (action == 2)
    {
    doContinue = false;
    } /* if */ 
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    }
    else
    {
    doContinue = true;
    } /* if */ 
    }
    protected void S(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBCRL.TElAbstractCRL crl)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, crl, null, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("CRLCheckCompleted",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    protected void p(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBOCSPClient.TElOCSPResponse ocspResponse)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, null, ocspResponse, null);
    try
    {
    int[] result = aT.z((int) (0));
    self.L("OCSPCheckCompleted",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// The reply array starts at 1 when the validator has IgnoreBadOCSPChains set, so a delegate
    /// that leaves it alone keeps that choice; when the setting is off, the start value 0 leaves
    /// ignoreBadChain unchanged.
    /// </summary>
    protected void r(object sender, SBX509.TElX509Certificate certificate, SBX509.TElX509Certificate caCertificate, SBOCSPClient.TElOCSPResponse ocspResponse, SBX509.TElX509Certificate signerCertificate, ref bool ignoreBadChain)
    {
    Jff self = this;
    if (((JJl)self.L) != null)
    {
    self.y(certificate, caCertificate, null, ocspResponse, signerCertificate);
    try
    {
    int[] result;
    if ((((SBCertValidator.TElX509CertificateValidator)sender).IgnoreBadOCSPChains))
    result = aT.z((int) (1));
    else
    result = aT.z((int) (0));
    self.L("NonCompliantOCSPIssuer",  JfV.a(certificate),  JfV.a(caCertificate),  result);
    int action = aT.qa(result);
    if (action == 1)
    {
    ignoreBadChain = true;
    }
    else
    {
    if (action == 2)
    {
    ignoreBadChain = false;
    } /* if */ 
    } /* if */ 
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    }
    else
    {
    // Without an L delegate, the validator's own IgnoreBadOCSPChains value is used directly.
    ignoreBadChain = ((SBCertValidator.TElX509CertificateValidator)sender).IgnoreBadOCSPChains;
    } /* if */ 
    }
    /// <summary>
    /// OnCRLError handler. For error code 1003 with an HTTP retriever, the server status and reason
    /// phrase are first written to the validator's log. ezl then gets a fixed code and a message
    /// such as "CRL error 1003 (location: " + location + ")".
    /// </summary>
    protected void d(object sender, SBX509.TElX509Certificate certificate, string location, SBCRLStorage.TElCustomCRLRetriever retriever, int errorCode)
    {
    Jff self = this;
    if (((JJG)self.ezl) != null)
    {
    if (errorCode == 1003)
    {
    SBCertValidator.TElX509CertificateValidator validator = (SBCertValidator.TElX509CertificateValidator) (sender);
    if (((retriever) is SBHTTPCRL.TElHTTPCRLRetriever))
    validator.InternalLogger.AddLogEntry("HTTP CRL retriever status code: " + SBStrUtils.__Global.IntToStr(((SBHTTPCRL.TElHTTPCRLRetriever)retriever).HTTPClient.ServerStatusCode) + ", reason: " + ((SBHTTPCRL.TElHTTPCRLRetriever)retriever).HTTPClient.ServerReasonPhrase);
    } /* if */ 
    self.y(certificate, null, null, null, null);
    try
    {
    self.ezl(28311556,  "CRL error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// OCSP counterpart of the CRL error handler; the log entry is written for error code 2003 with
    /// an HTTP OCSP client.
    /// </summary>
    protected void S(object sender, SBX509.TElX509Certificate certificate, string location, SBOCSPClient.TElOCSPClient ocspClient, int errorCode)
    {
    Jff self = this;
    if (((JJG)self.ezl) != null)
    {
    if (errorCode == 2003)
    {
    SBCertValidator.TElX509CertificateValidator validator = (SBCertValidator.TElX509CertificateValidator) (sender);
    if (((ocspClient) is SBHTTPOCSPClient.TElHTTPOCSPClient))
    validator.InternalLogger.AddLogEntry("HTTP OCSP client status code: " + SBStrUtils.__Global.IntToStr(((SBHTTPOCSPClient.TElHTTPOCSPClient)ocspClient).HTTPClient.ServerStatusCode) + ", reason: " + ((SBHTTPOCSPClient.TElHTTPOCSPClient)ocspClient).HTTPClient.ServerReasonPhrase);
    } /* if */ 
    self.y(certificate, null, null, null, null);
    try
    {
    self.ezl(28311557,  "OCSP error " + SBStrUtils.__Global.IntToStr(errorCode) + " (location: " + location + ")");
    }
    finally
    {
    self.y(null, null, null, null, null);
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// Removes the TLS handlers from a client; newly created delegates with the same target and
    /// method compare equal, so -= removes the earlier subscriptions. It also clears ezy and resets
    /// ezz.
    /// </summary>
    protected void xB(SBSimpleSSL.TElCustomSimpleSSLClient client)
    {
    client.OnTLSPrepare -= new SBSSLClient.TSBTLSPrepareEvent(xl);
    client.OnTLSEstablished -= new SBSSLClient.TSBTLSEstablishedEvent(xF);
    client.OnTLSShutdown -= new SBSSLClient.TSBTLSShutdownEvent(xi);
    client.OnCertificateNeededEx -= new SBSSLClient.TSBCertificateNeededExEvent(M);
    ezy.Clear();
    ezz = -1;
    }
    protected void xZ(SBSimpleSSL.TElCustomSimpleSSLClient client)
    {
    Jff self = this;
    // Unhooking first means a client configured more than once still gets each handler only once.
    self.xB(client);
    client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(xl);
    client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(xF);
    client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(xi);
    client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(M);
    // ezy is shared by every hooked client, and each hookup empties it and restarts the CA-names
    // step.
    ezy.Clear();
    ezz = -1;
    }
    /// <summary>
    /// Stores the settings and the JfJ collection holder, starts with empty context, and creates
    /// the reusable issuer certificate and the client certificate storage with no owner.
    /// </summary>
    public Jff(Xq connectionSettings, XM proxySettings, Xa socketSettings, JfJ knownObjects)
    {
    ezr = connectionSettings;
    b = proxySettings;
    u = socketSettings;
    ezs = knownObjects;
    ezt = (int) (0);
    R = (int) (0);
    ezu = null;
    ezv = null;
    ezw = null;
    C = null;
    ezx = null;
    X = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase) null);
    ezy = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
    }
    /// <summary>
    /// Drops the settings and releases X and ezy through aT.j before the base cleanup; validators
    /// subscribed with kJ are not unhooked here.
    /// </summary>
    public override void xC()
    {
    ezr = null;
    b = null;
    u = null;
    object disposable = X;
    aT.j(ref disposable);
    X = (SBX509.TElX509Certificate) disposable;
    disposable = ezy;
    aT.j(ref disposable);
    ezy = (SBCustomCertStorage.TElMemoryCertStorage) disposable;
    base.xC();
    }
    /// <summary>
    /// Calls kE first so that repeated calls do not add duplicate subscriptions, and so that ezt
    /// and R start at 3 and 0.
    /// </summary>
    public void kJ(SBCertValidator.TElX509CertificateValidator validator)
    {
    Jff self = this;
    if (validator == null)
    return;
    self.kE(validator);
    validator.OnCRLNeeded += new SBCertValidator.TSBCRLNeededEvent(H);
    validator.OnCRLRetrieved += new SBCertValidator.TSBCRLRetrievedEvent(s);
    validator.OnBeforeCRLRetrieverUse += new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(f);
    validator.OnBeforeCertificateRetrieverUse += new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(g);
    validator.OnCACertificateRetrieved += new SBCertValidator.TSBCACertificateRetrievedEvent(T);
    validator.OnBeforeOCSPClientUse += new SBCertValidator.TSBBeforeOCSPClientUseEvent(m);
    validator.OnBeforeCertificateProcessing += new SBCertValidator.TSBBeforeCertificateProcessingEvent(d);
    validator.OnAfterCertificateProcessing += new SBCertValidator.TSBAfterCertificateProcessingEvent(N);
    validator.OnBeforeCertificateValidation += new SBCertValidator.TSBBeforeCertificateValidationEvent(q);
    validator.OnAfterCertificateValidation += new SBCertValidator.TSBAfterCertificateValidationEvent(k);
    validator.OnCACertificateNeeded += new SBCertValidator.TSBCACertificateNeededEvent(a);
    // H, d and S each have two overloads; the delegate type in each line selects the one whose
    // signature matches.
    validator.OnCACertificateFound += new SBCertValidator.TSBCACertificateFoundEvent(H);
    validator.OnAfterCRLUse += new SBCertValidator.TSBAfterCRLUseEvent(S);
    validator.OnAfterOCSPResponseUse += new SBCertValidator.TSBAfterOCSPResponseUseEvent(p);
    validator.OnOCSPResponseSignerValid += new SBCertValidator.TSBOCSPResponseSignerValidEvent(r);
    validator.OnCRLError += new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(d);
    validator.OnOCSPError += new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(S);
    }
    /// <summary>
    /// Resets ezt and R even when validator is null, then removes every subscription made by kJ.
    /// </summary>
    public void kE(SBCertValidator.TElX509CertificateValidator validator)
    {
    ezt = (int) (3);
    R = (int) (0);
    if (validator == null)
    return;
    validator.OnCRLNeeded -= new SBCertValidator.TSBCRLNeededEvent(H);
    validator.OnCRLRetrieved -= new SBCertValidator.TSBCRLRetrievedEvent(s);
    validator.OnBeforeCRLRetrieverUse -= new SBCertValidator.TSBBeforeCRLRetrieverUseEvent(f);
    validator.OnBeforeCertificateRetrieverUse -= new SBCertValidator.TSBBeforeCertificateRetrieverUseEvent(g);
    validator.OnCACertificateRetrieved -= new SBCertValidator.TSBCACertificateRetrievedEvent(T);
    validator.OnBeforeOCSPClientUse -= new SBCertValidator.TSBBeforeOCSPClientUseEvent(m);
    validator.OnBeforeCertificateProcessing -= new SBCertValidator.TSBBeforeCertificateProcessingEvent(d);
    validator.OnAfterCertificateProcessing -= new SBCertValidator.TSBAfterCertificateProcessingEvent(N);
    validator.OnBeforeCertificateValidation -= new SBCertValidator.TSBBeforeCertificateValidationEvent(q);
    validator.OnAfterCertificateValidation -= new SBCertValidator.TSBAfterCertificateValidationEvent(k);
    validator.OnCACertificateNeeded -= new SBCertValidator.TSBCACertificateNeededEvent(a);
    validator.OnCACertificateFound -= new SBCertValidator.TSBCACertificateFoundEvent(H);
    validator.OnAfterCRLUse -= new SBCertValidator.TSBAfterCRLUseEvent(S);
    validator.OnAfterOCSPResponseUse -= new SBCertValidator.TSBAfterOCSPResponseUseEvent(p);
    validator.OnOCSPResponseSignerValid -= new SBCertValidator.TSBOCSPResponseSignerValidEvent(r);
    validator.OnCRLError -= new SBCertValidator.TSBCertificateValidatorCRLErrorEvent(d);
    validator.OnOCSPError -= new SBCertValidator.TSBCertificateValidatorOCSPErrorEvent(S);
    }
    /// <summary>
    /// The five context getters below return what y stored for the delegate call in progress.
    /// </summary>
    public SBX509.TElX509Certificate U()
    {
    return ezu;
    }
    public SBX509.TElX509Certificate f()
    {
    return ezv;
    }
    public SBCRL.TElAbstractCRL e()
    {
    return ezw;
    }
    public SBOCSPClient.TElOCSPResponse s()
    {
    return C;
    }
    public SBX509.TElX509Certificate M()
    {
    return ezx;
    }
    public SBCustomCertStorage.TElMemoryCertStorage P()
    {
    return ezy;
    }
    public int w()
    {
    return ezt;
    }
    public void kx(int value)
    {
    ezt = value;
    }
    public int c()
    {
    return R;
    }
    public void kk(int value)
    {
    R = value;
    }
    /// <summary>
    /// Each adder appends to a multicast delegate; all combined handlers share one result array per
    /// event, so the last handler to write it decides the reply.
    /// </summary>
    public void ku(JJb value)
    {
    J = (JJb) System.Delegate.Combine(J, value);
    }
    public void kr(JJY value)
    {
    I = (JJY) System.Delegate.Combine(I, value);
    }
    public void kO(JJl value)
    {
    L = (JJl) System.Delegate.Combine(L, value);
    }
    public void kA(JJG value)
    {
    ezl = (JJG) System.Delegate.Combine(ezl, value);
    }
    public void kV(JJo value)
    {
    ezm = (JJo) System.Delegate.Combine(ezm, value);
    }
    public void kC(JJX value)
    {
    ezn = (JJX) System.Delegate.Combine(ezn, value);
    }
    public void ky(JJa value)
    {
    ezo = (JJa) System.Delegate.Combine(ezo, value);
    }
    public void kg(JJz value)
    {
    ezp = (JJz) System.Delegate.Combine(ezp, value);
    }
    public void km(JfU value)
    {
    ezq = (JfU) System.Delegate.Combine(ezq, value);
    }
}

    /// <summary>
    /// Process-wide helper that registers the HTTP and LDAP retriever and OCSP client factories.
    /// </summary>
    public class Jfd
    {
    private bool initialized;
    private void RegisterFactories()
    {
    Jfd self = this;
    // Registration happens only when zX.q().I() is true; otherwise nothing is registered, yet X
    // still marks the work as done.
    if (zX.q().I())
    {
    // Each registration has its own try block, so a failure in one still lets the rest run.
    try
    {
    self.RegisterHttpCertificateRetriever();
    }
    catch (Exception)
    {
    } /* try-except */
    try
    {
    self.RegisterHttpCrlRetriever();
    }
    catch (Exception)
    {
    } /* try-except */
    try
    {
    self.RegisterHttpOcspClient();
    }
    catch (Exception)
    {
    } /* try-except */
    try
    {
    self.RegisterLdapCertificateRetriever();
    }
    catch (Exception)
    {
    } /* try-except */
    try
    {
    self.RegisterLdapCrlRetriever();
    }
    catch (Exception)
    {
    } /* try-except */
    } /* if */ 
    }
    public Jfd()
    {
    }
    /// <summary>
    /// Double-checked flag: the unlocked test skips the lock after the first success, and the test
    /// under the lock stops two threads from both registering.
    /// </summary>
    public void X()
    {
    Jfd self = this;
    if (!(self.initialized))
    {
    SBUtils.__Global.AcquireGlobalLock();
    try
    {
    if (!(self.initialized))
    {
    try
    {
    self.RegisterFactories();
    // Set only after RegisterFactories returns, so an exception that escapes it leaves the flag
    // false and a later call tries again.
    self.initialized = true;
    }
    catch (Exception)
    {
    } /* try-except */
    } /* if */ 
    }
    finally
    {
    SBUtils.__Global.ReleaseGlobalLock();
    } /* try-finally */
    } /* if */ 
    }
    /// <summary>
    /// Returns the single instance stored in JfP.L, created under the global lock with the same
    /// double check and registered as a global object.
    /// </summary>
    public static Jfd e()
    {
    if (((Jfd)JfP.L) == null)
    {
    SBUtils.__Global.AcquireGlobalLock();
    try
    {
    if (((Jfd)JfP.L) == null)
    {
    JfP.L = new Jfd();
    SBUtils.__Global.RegisterGlobalObject(JfP.L);
    } /* if */ 
    }
    finally
    {
    SBUtils.__Global.ReleaseGlobalLock();
    } /* try-finally */
    } /* if */ 
    return JfP.L;
    }
    private void RegisterHttpCertificateRetriever()
    {
    SBHTTPCertRetriever.__Global.RegisterHTTPCertificateRetrieverFactory();
    }
    private void RegisterHttpCrlRetriever()
    {
    SBHTTPCRL.__Global.RegisterHTTPCRLRetrieverFactory();
    }
    private void RegisterHttpOcspClient()
    {
    SBHTTPOCSPClient.__Global.RegisterHTTPOCSPClientFactory();
    }
    private void RegisterLdapCertificateRetriever()
    {
    SBLDAPCertRetriever.__Global.RegisterLDAPCertificateRetrieverFactory();
    }
    private void RegisterLdapCrlRetriever()
    {
    SBLDAPCRL.__Global.RegisterLDAPCRLRetrieverFactory();
    }
    }
    /// <summary>
    /// Record of ten fields used as the item type of Jfs; some are stored as integers and exposed
    /// as text through JfV conversions.
    /// </summary>
    [aJ("ExternalCrypto", 286, "")]
    public class Jfe : aw
    {
    public string C;
    public string J;
    public int faa;
    public int fab;
    public int S;
    public string W;
    public string fac;
    public bool f;
    public int fad;
    public string o;
    /// <summary>
    /// Creates a fresh record of the same type; ES then fills it from another record.
    /// </summary>
    public override aw xV()
    {
    return new velsaNo.Jfe();
    }
    /// <summary>
    /// Copies every field from the source record.
    /// </summary>
    public override void ES(aw source)
    {
    // A source of any other type is sent to aT.c() before the field casts below.
    if (!((source) is velsaNo.Jfe))
    aT.c();
    C = ((velsaNo.Jfe)source).C;
    J = ((velsaNo.Jfe)source).J;
    faa = ((velsaNo.Jfe)source).faa;
    S = ((velsaNo.Jfe)source).S;
    fab = ((velsaNo.Jfe)source).fab;
    W = ((velsaNo.Jfe)source).W;
    fac = ((velsaNo.Jfe)source).fac;
    f = ((velsaNo.Jfe)source).f;
    fad = ((velsaNo.Jfe)source).fad;
    o = ((velsaNo.Jfe)source).o;
    }
    /// <summary>
    /// Restores the defaults; the constructor calls this, and X(string) restores the same faa
    /// default, so the two values must be kept in step.
    /// </summary>
    public void I()
    {
    C = "";
    J = "";
    faa = (int) (28932);
    fab = (int) (32767);
    S = (int) (0);
    W = "";
    fac = "";
    f = false;
    fad = (int) (0);
    o = "";
    }
    public string P()
    {
    return C;
    }
    public string q()
    {
    return J;
    }
    public void n(string value)
    {
    C = value;
    }
    public void q(string value)
    {
    J = value;
    }
    /// <summary>
    /// faa is kept as an integer and converted to and from text through JfV.kU and JfV.kj.
    /// </summary>
    public string X()
    {
    return JfV.kU(faa);
    }
    public void X(string value)
    {
    // When aT.a(value) is true, faa returns to the default from I() instead of being converted.
    if (aT.a(value))
    faa = (int) (28932);
    else
    faa = JfV.kj(value);
    }
    public int L()
    {
    return S;
    }
    public void P(int value)
    {
    S = value;
    }
    public string j()
    {
    return W;
    }
    public void L(string value)
    {
    W = value;
    }
    public string n()
    {
    return fac;
    }
    public void w(string value)
    {
    fac = value;
    }
    /// <summary>
    /// fab uses the JfV.kg and JfV.kY conversions, and unlike X(string) it has no fallback to the
    /// default.
    /// </summary>
    public string M()
    {
    return JfV.kg(fab);
    }
    public void G(string value)
    {
    fab = JfV.kY(value);
    }
    public bool t()
    {
    return f;
    }
    public void D(bool value)
    {
    f = value;
    }
    public int U()
    {
    return fad;
    }
    public void a(int value)
    {
    fad = value;
    }
    public string e()
    {
    return o;
    }
    public void v(string value)
    {
    o = value;
    }
    public Jfe()
    {
    Jfe self = this;
    self.I();
    }
    public override void xC()
    {
    base.xC();
    }
    /// <summary>
    /// The accessors from here to z(string) each forward to one of the plain getters or setters
    /// above, so both names reach the same field.
    /// </summary>
    public string h()
    {
    Jfe self = this;
    return self.P();
    }
    public string G()
    {
    Jfe self = this;
    return self.q();
    }
    public int PI()
    {
    Jfe self = this;
    return self.L();
    }
    public string PP()
    {
    Jfe self = this;
    return self.j();
    }
    public void j(string value)
    {
    Jfe self = this;
    self.L(value);
    }
    public bool Pq()
    {
    Jfe self = this;
    return self.t();
    }
    public int Pd()
    {
    Jfe self = this;
    return self.U();
    }
    public void K(int value)
    {
    Jfe self = this;
    self.a(value);
    }
    public string PO()
    {
    Jfe self = this;
    return self.e();
    }
    public void z(string value)
    {
    Jfe self = this;
    self.v(value);
    }
    }
    /// <summary>
    /// List of Jfe records; the attribute pairs the list name with its item name.
    /// </summary>
    [ad("ExternalCryptoList", "ExternalCrypto")]
    public class Jfs : ac, System.Collections.IList
    {
    public override ac xy()
    {
    return new velsaNo.Jfs();
    }
    /// <summary>
    /// Supplies new items of type Jfe when the base list needs to create one.
    /// </summary>
    public override aw xg()
    {
    return new velsaNo.Jfe();
    }
    public Jfs()
    {
    }
    public override void xC()
    {
    base.xC();
    }
    /// <summary>
    /// A source of another type is first sent to aT.c(); the base class then copies the items.
    /// </summary>
    public override void Ep(ac source)
    {
    if (!((source) is velsaNo.Jfs))
    aT.c();
    base.Ep(source);
    }
    }
#endregion
}
