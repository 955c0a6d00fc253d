namespace nsoftware.InEDI {
  // Enums name only the members the code names; other values are taken as numbers.
  /// <summary>OFTP protocol version; 3 is OFTP 2.0 (the value the component sets).</summary>
  public enum OftpclientVersions {
    oftpVer20 = 3
  }

  /// <summary>Virtual file format, in the order F (fixed), V (variable), U (unstructured), T (text).</summary>
  public enum OftpclientVirtualFileFormats {
    ffUnstructured = 2
  }

  /// <summary>Virtual file security level (SFIDSEC); 0 is none.</summary>
  public enum OftpclientVirtualFileSecurityLevels {
    slNone = 0
  }

  /// <summary>Cipher suite for file encryption (SFIDCIPH is the value plus 1); 0 is 3DES.</summary>
  public enum OftpclientEncryptionAlgorithms {
    encra3DES = 0
  }
}
