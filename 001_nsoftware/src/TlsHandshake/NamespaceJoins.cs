// Joins names the asynchronous TCP channel (ProxyTunnel, TCPClient) uses to the classes of the built core
// that do the same job: the certificate and its public wrapper, the firewall settings and their public
// wrapper, the TLS session cache. TlsHandshake/Certificate2.cs and the async crypto layer it pulls in stay out
// of the build.
global using Certificate2 = CertificateTools.Certificate2;
global using FirewallSettings = CertificateTools.FirewallSettings;
global using Certificate = nsoftware.IPWorks.Certificate;
global using Firewall = nsoftware.IPWorks.Firewall;
// The source of a running call's cancellation token that the async DOM nodes (CancellableBase) hold:
// the async engine root. TlsHandshake/2Eg.cs, which declares it among the async TLS interfaces, stays out.
global using HandshakeBase = TlsHandshake.LicenseChecker;
global using ConnectionSettings3 = CertificateTools.SessionCache;
