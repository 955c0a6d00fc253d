namespace nsoftware.DraviNix {
using System;
using System.ComponentModel;
using System.Text;
using Records;

// Written from their callers (SNMPMgr, SNMPTCPMgr, SNMPTCPTrapMgr; absent from the repo): the types of the components'
// properties. The enums carry the engine's numbers (versions 1-3; authentication 1 MD5, 2 SHA-1, 3 SHA-256,
// 4 SHA-512; encryption 1 DES, 2 AES, 3 3DES, 4 AES-192, 5 AES-256).
public enum SNMPMgrSNMPVersions { snmpverV1 = 1, snmpverV2c = 2, snmpverV3 = 3 }
public enum SNMPMgrAuthenticationProtocols { authpHMACMD596 = 1, authpHMACSHA96 = 2, authpHMAC192SHA256 = 3, authpHMAC384SHA512 = 4 }
public enum SNMPMgrEncryptionAlgorithms { encraDES = 1, encraAES = 2, encra3DES = 3, encraAES192 = 4, encraAES256 = 5 }
public enum SNMPTCPMgrSNMPVersions { snmpverV1 = 1, snmpverV2c = 2, snmpverV3 = 3 }
public enum SNMPTCPMgrAuthenticationProtocols { authpHMACMD596 = 1, authpHMACSHA96 = 2, authpHMAC192SHA256 = 3, authpHMAC384SHA512 = 4 }
public enum SNMPTCPMgrEncryptionAlgorithms { encraDES = 1, encraAES = 2, encra3DES = 3, encraAES192 = 4, encraAES256 = 5 }

// The component-side certificate: it wraps the engine's one.
public class Certificate {
  private readonly Certificate2 certificate;
  internal Certificate(Certificate2 certificate) { this.certificate = certificate; }
  internal Certificate2 Unwrap() { return certificate; }
}

// The objects of a request or a received message: the engine's list.
public class SNMPObjectList {
  private readonly ConnectionList objects;
  private readonly bool readOnly;
  internal SNMPObjectList(ConnectionList objects, bool readOnly) { this.objects = objects; this.readOnly = readOnly; }
}

// A collection of key value pairs (the Tags of the trap manager's events).
public class KeyValuePairList : System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> {
}

// A charset named by its text: Decode decodes bytes, Encode encodes text (the byte values of the trap manager's events).
internal sealed class DraviNixCharset {
  private readonly Encoding encoding;
  private DraviNixCharset(string charset) { encoding = Encoding.GetEncoding(charset); }
  public static explicit operator DraviNixCharset(string charset) { return new DraviNixCharset(charset); }
  public string Decode(byte[] data) { return data == null ? null : encoding.GetString(data); }
  public byte[] Encode(string text) { return text == null ? null : encoding.GetBytes(text); }
}

// The licence providers: a licence only for a key that LicenseHelper gives, and it gives none.
internal sealed class SNMPMgrExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    return SnmpLicense.For(64, type);
  }
}

internal sealed class SNMPTCPMgrExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    return SnmpLicense.For(66, type);
  }
}

internal sealed class SNMPTCPTrapMgrExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    return SnmpLicense.For(76, type);
  }
}

internal static class SnmpLicense {
  internal static License For(int product, Type type) {
    int status = 0;
    string key = LicenseHelper.T(product, type, ref status);
    return key == null ? null : new ValidatedLicense(Encoding.Default.GetBytes(key + "\0"));
  }
}
}
