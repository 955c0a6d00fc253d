namespace ibe160C {
  // Events of the SSH layer an SSH engine (rf) raises on the component that owns it.
  internal interface rg {
    void FireSSHServerAuthentication(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSHStatus(string message);
  }
}
