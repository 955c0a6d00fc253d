/*
 * Event data describing a server certificate during SSL negotiation. The encoded bytes, subject,
 * issuer and status are read-only, while Accept has a setter so a handler can change the decision.
 */
using System;
using System.Security;
using nsoftware.IPWorks;
using Asn1Support;

namespace nsoftware.IPWorks {
public class POPSSLServerAuthenticationEventArgs : EventArgs {
internal string Charset;
internal byte[] _CertEncodedB;
public byte[] CertEncodedB {
 get {
  return _CertEncodedB;
 }
}

/// <summary>
/// CertEncodedB is decoded through EncodingHelper with the Charset field on every read, and nothing
/// is cached.
/// </summary>
public string CertEncoded {
  get { return EncodingHelper.ToText(CertEncodedB, Charset); }
}

internal string _CertSubject;
public string CertSubject {
 get {
  return _CertSubject;
 }
}

internal string _CertIssuer;
public string CertIssuer {
 get {
  return _CertIssuer;
 }
}

internal string _Status;
public string Status {
 get {
  return _Status;
 }
}

internal bool _Accept;
public bool Accept {
 get {
  return _Accept;
 }
 set {
  _Accept = value;
 }
}

}
}
