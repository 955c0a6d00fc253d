using System;
using System.IO;
using Org.BouncyCastle.Bcpg.OpenPgp;

namespace ibe160C {
  /// <summary>
  /// An OpenPGP key of the engine OpenPgpEngine, named by its user id and found in the keyrings of a home
  /// directory (pubring.gpg, secring.gpg). An empty user id takes the first key of the ring.
  /// </summary>
  internal sealed class OpenPgpKey {
    private string homeDir;
    private string passphrase = "";
    private string userId = "";

    public OpenPgpKey(string homeDir) {
      this.homeDir = (homeDir == null ? "" : homeDir);
    }

    public void e(string value) {
      passphrase = (value == null ? "" : value);
    }

    public void G(string value) {
      userId = (value == null ? "" : value);
    }

    public string UserId() {
      return userId;
    }

    private string Ring(string name) {
      string path = Path.Combine(homeDir, name);
      if (!File.Exists(path)) throw new EdiEngineException(665, "Keyring not found: " + path);
      return path;
    }

    public PgpPublicKeyRingBundle PublicRing() {
      using (Stream s = File.OpenRead(Ring("pubring.gpg"))) return new PgpPublicKeyRingBundle(PgpUtilities.GetDecoderStream(s));
    }

    public PgpSecretKeyRingBundle SecretRing() {
      using (Stream s = File.OpenRead(Ring("secring.gpg"))) return new PgpSecretKeyRingBundle(PgpUtilities.GetDecoderStream(s));
    }

    /// <summary>The public key to encrypt to: the first encryption key of the ring named by the user id.</summary>
    public PgpPublicKey EncryptionKey() {
      foreach (PgpPublicKeyRing ring in PublicRing().GetKeyRings(userId, true, true)) {
        foreach (PgpPublicKey key in ring.GetPublicKeys()) {
          if (key.IsEncryptionKey && !key.IsRevoked()) return key;
        }
      }
      throw new EdiEngineException(665, "No encryption key found for " + userId + ".");
    }

    /// <summary>The secret key to sign with: the first signing key of the ring named by the user id.</summary>
    public PgpSecretKey SigningKey() {
      foreach (PgpSecretKeyRing ring in SecretRing().GetKeyRings(userId, true, true)) {
        foreach (PgpSecretKey key in ring.GetSecretKeys()) {
          if (key.IsSigningKey && !key.IsPrivateKeyEmpty) return key;
        }
      }
      throw new EdiEngineException(665, "No signing key found for " + userId + ".");
    }

    /// <summary>The private part of a secret key, opened with the passphrase.</summary>
    public PgpPrivateKey Open(PgpSecretKey key) {
      try {
        return key.ExtractPrivateKey(passphrase.ToCharArray());
      } catch (PgpException ex) {
        throw new EdiEngineException(ex, 665, "Unable to open the secret key (bad passphrase?).");
      }
    }

    /// <summary>The first user id of a (master) key.</summary>
    public static string UserOf(PgpPublicKey key) {
      foreach (string id in key.GetUserIds()) return id;
      return "";
    }
  }
}
