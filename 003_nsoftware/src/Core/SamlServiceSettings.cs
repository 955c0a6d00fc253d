/*
 * Holds a SAML provider's configuration: the IdP and SP service endpoint lists, the local entity
 * description, artifact settings, key and certificate stores, and cached SP and IdP metadata
 * objects. Adding an IdP service or a Changed event from the local entity sets IdpChanged. The two
 * reset methods dispose the cached metadata and clear the matching flag. The index helpers turn a
 * service kind and an optional list position into that entry's rank among entries of the same
 * kind. TryExtractKeyMaterial resolves CRLF-separated fingerprints against the key store first,
 * then the certificate store. The constructor builds the owned objects and acquires a pooled
 * shared resource, and DisposeManaged releases them again.
 */
using System;

namespace Core {

  public class SamlServiceSettings : ProviderSettings {
    /// <summary>
    /// Endpoint entries searched by GetIdpServiceIndex; AddIdpService appends here.
    /// </summary>
    protected internal SamlServiceInfoCollection IdpServices;
    protected internal SamlServiceInfoCollection SpServices;
    /// <summary>
    /// The constructor subscribes OnLocalEntityChanged to this object's Changed event, so entity
    /// changes mark the IdP side as changed.
    /// </summary>
    protected internal SamlEntityData LocalEntity;
    protected internal SettingsData Artifacts;
    /// <summary>
    /// Cached metadata objects; null after construction and after the matching Reset call.
    /// </summary>
    protected internal SBXMLSAMLMetadata.TElSAMLMetadata FSPMetadata;
    protected internal SBXMLSAMLMetadata.TElSAMLMetadata FIdPMetadata;
    /// <summary>
    /// Dirty flags; each is cleared only by its Reset method and set by the code paths that alter
    /// its side.
    /// </summary>
    protected internal bool SpChanged;
    protected internal bool IdpChanged;
    protected internal string ProviderName;
    /// <summary>
    /// Owned certificate list; CertificatesLink either refers to this same list or is null, and the
    /// public getter returns the link.
    /// </summary>
    protected internal CertificateList2 Certificates;
    protected internal CertificateList2 CertificatesLink;
    /// <summary>
    /// Owned key collection paired with KeysLink in the same way as Certificates and
    /// CertificatesLink.
    /// </summary>
    protected internal CryptoKeyCollection Keys;
    protected internal CryptoKeyCollection KeysLink;
    protected internal SBCustomCertStorage.TElMemoryCertStorage FNativeKnownCertificates;
    protected internal CertificateList2 TrustedStore;
    /// <summary>
    /// Acquired from the shared resource pool in the constructor and handed back with
    /// NeoReleaseAndNil in DisposeManaged.
    /// </summary>
    protected internal SBSharedResource.TElSharedResource FSharedResource;

    /// <summary>
    /// Disposes the security handler before the metadata object that refers to it. The flag is
    /// cleared even when nothing was cached.
    /// </summary>
    protected internal void ResetSpMetadata() {
      if (FSPMetadata != null) {
        SBXMLSAMLCore.TElSAMLSecurityHandler handler = FSPMetadata.Handler;
        object item;
        if (handler != null) {
          item = handler;
          ValueUtilities.DisposeAndNull(ref item);
        }
        item = FSPMetadata;
        ValueUtilities.DisposeAndNull(ref item);
        // Writes back whatever DisposeAndNull left in the local, so the field no longer points at
        // the disposed object.
        FSPMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)item;
      }
      SpChanged = false;
    }

    protected internal void ResetIdpMetadata() {
      if (FIdPMetadata != null) {
        SBXMLSAMLCore.TElSAMLSecurityHandler handler = FIdPMetadata.Handler;
        object item;
        if (handler != null) {
          item = handler;
          ValueUtilities.DisposeAndNull(ref item);
        }
        item = FIdPMetadata;
        ValueUtilities.DisposeAndNull(ref item);
        FIdPMetadata = (SBXMLSAMLMetadata.TElSAMLMetadata)item;
      }
      IdpChanged = false;
    }

    protected internal void OnLocalEntityChanged(object sender) {
      IdpChanged = true;
    }

    /// <summary>
    /// Returns the rank of the chosen entry among entries of the same service kind, or -1 when none
    /// matches. A negative index picks the highest-priority match; ties keep the earliest entry
    /// because the comparison is strict. Example: entries [A p1, B, A p5, A p5] with service A and
    /// index -1: found becomes 0, then 2, and stays 2 at the tie. One earlier A precedes it, so the
    /// result is 1.
    /// </summary>
    protected internal int GetIdpServiceIndex(int service, int index) {
      // Only the upper bound is checked here, because a negative index means "pick by priority".
      if (index >= IdpServices.Count) {
        ValueUtilities.ThrowWithCode(30408716, "IdP service index is out of bounds");
      }
      int found = -1;
      if (index < 0) {
        int bestPriority = -1;
        int count = IdpServices.Count;
        for (int i = 0; i < count; i++) {
          SamlServiceCore info = IdpServices.GetServiceInfo(i);
          // The found<0 test makes the first match win even when its priority is below the -1
          // starting value.
          if (info.GetService() == service && (found < 0 || info.Priority > bestPriority)) {
            found = i;
            bestPriority = info.Priority;
          }
        }
      } else if (IdpServices.GetServiceInfo(index).GetService() != service) {
        ValueUtilities.ThrowWithCode(30408716, "The selected service is not a valid IdP service");
      } else {
        found = index;
      }
      if (found < 0) {
        return -1;
      }
      // Counts earlier entries of the same kind to give a zero-based rank within that kind rather
      // than a list position.
      int alternative = 0;
      for (int i = found - 1; i >= 0; i--) {
        if (IdpServices.GetServiceInfo(i).GetService() == service) {
          alternative++;
        }
      }
      return alternative;
    }

    /// <summary>
    /// Same algorithm as GetIdpServiceIndex, applied to SpServices with SP error texts.
    /// </summary>
    protected internal int GetSpServiceIndex(int service, int index) {
      if (index >= SpServices.Count) {
        ValueUtilities.ThrowWithCode(30408716, "SP service index is out of bounds");
      }
      int found = -1;
      if (index < 0) {
        int bestPriority = -1;
        int count = SpServices.Count;
        for (int i = 0; i < count; i++) {
          SamlServiceCore info = SpServices.GetServiceInfo(i);
          if (info.GetService() == service && (found < 0 || info.Priority > bestPriority)) {
            found = i;
            bestPriority = info.Priority;
          }
        }
      } else if (SpServices.GetServiceInfo(index).GetService() != service) {
        ValueUtilities.ThrowWithCode(30408716, "The selected service is not a valid SP service");
      } else {
        found = index;
      }
      if (found < 0) {
        return -1;
      }
      int alternative = 0;
      for (int i = found - 1; i >= 0; i--) {
        if (SpServices.GetServiceInfo(i).GetService() == service) {
          alternative++;
        }
      }
      return alternative;
    }

    /// <summary>
    /// Passes result codes 1 to 6 through unchanged and maps every other value to 0. For example, 3
    /// stays 3, while 7 or -1 becomes 0.
    /// </summary>
    protected internal int ConvertProcessingResult(SBXMLSAMLCommon.TSBSAMLRequestProcessingResult Res) {
      int value = (int)Res;
      if (value >= 1 && value <= 6) {
        return value;
      }
      return 0;
    }

    /// <summary>
    /// Returns null for a null or empty Key, or when nothing matches. The outer loops run over
    /// stored items, so the earliest matching item wins, not the earliest listed fingerprint.
    /// </summary>
    protected internal SBPublicKeyCrypto.TElPublicKeyMaterial TryExtractKeyMaterial(string Key) {
      SBPublicKeyCrypto.TElPublicKeyMaterial result = null;
      if (string.IsNullOrEmpty(Key)) {
        return result;
      }
      string[] parts = ValueUtilities.SplitByString(Key, "\r\n", true);
      if (parts == null) {
        return result;
      }
      for (int i = 0; i < Keys.Count; i++) {
        foreach (string part in parts) {
          // "*" acts as a wildcard only for keys: it returns the first key whose native key is
          // public key material. Fingerprints are compared case-insensitively.
          if ((ValueUtilities.EqualsIgnoreCase(Keys[i].GetFingerprintHex(), part) || ValueUtilities.EqualsIgnoreCase(part, "*"))
              && Keys[i].NativeKey is SBPublicKeyCrypto.TElPublicKeyMaterial) {
            return Keys[i].NativeKey as SBPublicKeyCrypto.TElPublicKeyMaterial;
          }
        }
      }
      // Certificates are tried only after no key matched, and they match by SHA-1 thumbprint
      // alone.
      for (int i = 0; i < Certificates.Count; i++) {
        foreach (string part in parts) {
          if (ValueUtilities.EqualsIgnoreCase(Certificates[i].GetThumbprintSha1(), part)
              && Certificates[i].NativeCertificate.KeyMaterial != null) {
            return Certificates[i].NativeCertificate.KeyMaterial;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Both links start out pointing at the owned collections, so the getters return non-null
    /// stores until a setter is given null.
    /// </summary>
    public SamlServiceSettings(object owner, object parameters) : base(owner, parameters) {
      IdpServices = new SamlServiceInfoCollection();
      SpServices = new SamlServiceInfoCollection();
      LocalEntity = new SamlEntityData();
      LocalEntity.Changed += new SimpleEventHandler2(OnLocalEntityChanged);
      Artifacts = new SettingsData();
      Certificates = new CertificateList2();
      CertificatesLink = Certificates;
      Keys = new CryptoKeyCollection();
      KeysLink = Keys;
      TrustedStore = new CertificateList2();
      FNativeKnownCertificates = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase)null);
      FSPMetadata = null;
      FIdPMetadata = null;
      SpChanged = false;
      IdpChanged = false;
      FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
    }

    /// <summary>
    /// Cached metadata is reset first, then the owned objects are disposed, the shared resource is
    /// returned to the pool, and the base class is disposed last.
    /// </summary>
    public override void DisposeManaged() {
      ResetSpMetadata();
      ResetIdpMetadata();
      object item = Artifacts;
      ValueUtilities.DisposeAndNull(ref item);
      Artifacts = (SettingsData)item;
      item = LocalEntity;
      ValueUtilities.DisposeAndNull(ref item);
      LocalEntity = (SamlEntityData)item;
      item = SpServices;
      ValueUtilities.DisposeAndNull(ref item);
      SpServices = (SamlServiceInfoCollection)item;
      item = IdpServices;
      ValueUtilities.DisposeAndNull(ref item);
      IdpServices = (SamlServiceInfoCollection)item;
      item = Certificates;
      ValueUtilities.DisposeAndNull(ref item);
      Certificates = (CertificateList2)item;
      item = Keys;
      ValueUtilities.DisposeAndNull(ref item);
      Keys = (CryptoKeyCollection)item;
      item = TrustedStore;
      ValueUtilities.DisposeAndNull(ref item);
      TrustedStore = (CertificateList2)item;
      item = FNativeKnownCertificates;
      ValueUtilities.DisposeAndNull(ref item);
      FNativeKnownCertificates = (SBCustomCertStorage.TElMemoryCertStorage)item;
      SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
      base.DisposeManaged();
    }

    public SamlServiceInfoCollection GetIdpServices() {
      return IdpServices;
    }

    public SamlServiceInfoCollection GetSpServices() {
      return SpServices;
    }

    public SamlEntityData GetLocalEntity() {
      return LocalEntity;
    }

    public SettingsData GetArtifacts() {
      return Artifacts;
    }

    public string GetProviderName() {
      return ProviderName;
    }

    public void SetProviderName(string value) {
      ProviderName = value;
    }

    public CertificateList2 GetCertificatesLink() {
      return CertificatesLink;
    }

    /// <summary>
    /// Never keeps the caller's list. A non-null value has its contents copied into the owned list,
    /// which then becomes the link. Null empties the owned list and makes the getter return null.
    /// Passing the object already linked does nothing.
    /// </summary>
    public void SetCertificatesLink(CertificateList2 value) {
      if (!object.ReferenceEquals(value, CertificatesLink)) {
        if (StreamUtils.IsNotNull(value)) {
          Certificates.CopyFrom(value);
          CertificatesLink = Certificates;
        } else {
          Certificates.Clear();
          CertificatesLink = null;
        }
      }
    }

    public CryptoKeyCollection GetKeysLink() {
      return KeysLink;
    }

    /// <summary>
    /// Same copy-or-clear rule as SetCertificatesLink, applied to the key collection.
    /// </summary>
    public void SetKeysLink(CryptoKeyCollection value) {
      if (!object.ReferenceEquals(value, KeysLink)) {
        if (StreamUtils.IsNotNull(value)) {
          Keys.CopyFrom(value);
          KeysLink = Keys;
        } else {
          Keys.Clear();
          KeysLink = null;
        }
      }
    }

    public CertificateList2 GetTrustedStore() {
      return TrustedStore;
    }

    /// <summary>
    /// Appends a new entry without checking for duplicates. Priority is what GetIdpServiceIndex
    /// uses to choose among entries of the same kind.
    /// </summary>
    public void AddIdpService(int service, int binding, string location, int priority, int index) {
      SamlServiceCore info = new SamlServiceCore();
      info.Service = service;
      info.Binding = binding;
      info.Location = location;
      info.Index = index;
      info.Priority = priority;
      IdpServices.Add(info);
      IdpChanged = true;
    }

    public virtual void OnSaving() {
    }

    public CertificateList2 CertificateStore {
      get {
        return GetCertificatesLink();
      }
      set {
        SetCertificatesLink(value);
      }
    }

    public CryptoKeyCollection KeyStore {
      get {
        return GetKeysLink();
      }
      set {
        SetKeysLink(value);
      }
    }

    public CertificateList2 TrustedCertificates {
      get {
        return GetTrustedStore();
      }
    }

    public override ComponentBase.ValueConverter GetConverter() {
      return ComponentFactory.Instance22;
    }

    /// <summary>
    /// One shared instance, Instance22, is created by the static constructor and returned by
    /// GetConverter. CreateComponent builds a new settings object for each call.
    /// </summary>
    public class ComponentFactory : ProviderSettings.ProviderFactory {
      public static readonly ComponentFactory Instance22;

      protected internal ComponentFactory() {
      }

      static ComponentFactory() {
        Instance22 = new ComponentFactory();
      }

      public override Type GetComponentType() {
        return typeof(SamlServiceSettings);
      }

      public override object CreateComponent(object owner, object parameters) {
        return new SamlServiceSettings(owner, parameters);
      }
    }
  }

}
