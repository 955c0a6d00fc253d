namespace nsoftware.@async.GardeLia {
  /// <summary>
  /// Values skip 3 to 5: Kerberos is 6 and SASL External 7, so code must not assume a dense range.
  /// </summary>
  public enum LdapAuthMechanisms
  {
    /// <summary>
    /// LDAP Simple authentication is used when connecting to the the server. This mechanism does not perform any encryption of the password, unless SSL is used, in which case the password is encrypted by SSL.
    /// </summary>
    lamSimple = 0,
    /// <summary>
    /// LDAP SASL Digest MD5 authentication is used when connecting to the the server.
    /// </summary>
    lamDigestMD5 = 1,
    /// <summary>
    /// Integrated Windows authentication is used when connecting to the server. This means that if Windows is use for authentication, the Kerberos protocol will be used. If NTLM is used for authentication, the NTLM protocol will be used.
    /// </summary>
    lamNegotiate = 2,
    /// <summary>
    /// LDAP SASL Kerberos authentication is used when connecting to the server.
    /// </summary>
    lamKerberos = 6,
    /// <summary>
    /// LDAP SASL External authentication is used when connecting to the server. This mechanism extracts the credentials from the SSL certificate and does not perform any encryption of the password.
    /// </summary>
    lamSASLExternal = 7,
  }

}
