namespace ibe160C {
  // Events of the OpenPGP engine OpenPgpEngine, passed on by IEu, GisbSenderEngine and GisbReceiverEngine.
  internal interface zY {
    void cI(string name, string value, string[] values);
    // A message was decrypted: the user id and key id of the key that opened it.
    void Es(string keyUser, string keyId);
    // A signature was checked: the user id and key id of the signer, and the hash algorithm.
    void cY(string keyUser, string keyId, string hashAlgorithm);
    // A log line and its level.
    void Ec(string message, int level);
    // A status line.
    void kI(string message);
    // Progress: total bytes, bytes done, percent done, and a flag to cancel.
    void cs(long total, int done, int percent, bool[] cancel);
  }
}
