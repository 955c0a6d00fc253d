namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// The numbering matches the POP and SMTP mechanism lists, so a cast between them keeps the same
  /// mechanism.
  /// </summary>
  public enum ImapAuthMechanisms
  {
    /// <summary>
    /// A standard user/password authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amUserPassword = 0,
    /// <summary>
    /// The CRAM-MD5 authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amCRAMMD5 = 1,
    /// <summary>
    /// The NTLM authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amNTLM = 2,
    /// <summary>
    /// The APOP authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amAPOP = 3,
    /// <summary>
    /// The SASL Plain (RFC 2595) authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amSASLPlain = 4,
    /// <summary>
    /// The SASL DIGEST-MD5 (RFC 2831) authentication mechanism is used when connecting to the IMAP server.
    /// </summary>
    amSASLDigestMD5 = 5,
    /// <summary>
    /// The Kerberos v5 protocol is used when connecting to the IMAP server.
    /// </summary>
    amKerberos = 6,
    /// <summary>
    /// The OAuth 2.0 protocol is used when connecting to the IMAP server.
    /// </summary>
    amXOAUTH2 = 7,
  }

}
