/*
 * Holds a SAML signature handler, an X.509 certificate and an in-memory certificate store, and
 * hooks the handler's signer-prepared event to a callback that picks which X.509 key info parts
 * the signature carries. The constructor and ResetSigner both create the handler and attach that
 * callback. DisposeManaged releases all three objects.
 */
using SBBaseClasses;
using SBX509;
using SBCustomCertStorage;
using SBXMLSec;
using SBXMLSig;
using SBXMLSAMLCore;
namespace Core
{
public class SamlSigningService : DisposableBase
{
    public TElSAMLSecurityHandler SignHandler = null;
    public TElX509Certificate NativeCert = null;
    public TElMemoryCertStorage NativeSigningChain = null;
    public string IncludeOptions = null;
    protected internal void tsbsamlxmlSignerPreparedEventCallback(object Sender, ref TElXMLSigner Signer)
    {
        // The callback changes nothing unless the key data is X.509 and IncludeOptions is
        // non-empty. The flags are then zeroed, and each keyword that IndexOfOrdinal locates in
        // IncludeOptions adds one bit. For example, "SKI,Certificate" gives 0x02 | 0x08 = 0x0A.
        if ((object)Signer.KeyData is TElXMLKeyInfoX509Data && IncludeOptions != null && IncludeOptions.Length > 0)
        {
            ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams = 0;
            if (ValueUtilities.IndexOfOrdinal(IncludeOptions, "IssuerSerial") >= ValueUtilities.Zero()) ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams |= 0x01;
            if (ValueUtilities.IndexOfOrdinal(IncludeOptions, "SKI") >= ValueUtilities.Zero()) ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams |= 0x02;
            if (ValueUtilities.IndexOfOrdinal(IncludeOptions, "SubjectName") >= ValueUtilities.Zero()) ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams |= 0x04;
            if (ValueUtilities.IndexOfOrdinal(IncludeOptions, "Certificate") >= ValueUtilities.Zero()) ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams |= 0x08;
            if (ValueUtilities.IndexOfOrdinal(IncludeOptions, "CRL") >= ValueUtilities.Zero()) ((object)Signer.KeyData as TElXMLKeyInfoX509Data).IncludeDataParams |= 0x10;
        }
    }
    public SamlSigningService()
    {
        SignHandler = new TElSAMLSignatureHandler();
        NativeCert = new TElX509Certificate((TSBComponentBase)null);
        NativeSigningChain = new TElMemoryCertStorage((TSBComponentBase)null);

        ((object)SignHandler as TElSAMLSignatureHandler).OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(tsbsamlxmlSignerPreparedEventCallback);
    }

    public override void DisposeManaged()
    {
        // DisposeAndNull takes an object by ref, so each field is copied to a local, passed in,
        // and the result cast back into the field.
        object handler = SignHandler;
        ValueUtilities.DisposeAndNull(ref handler);
        SignHandler = (TElSAMLSecurityHandler)handler;
        object cert = NativeCert;
        ValueUtilities.DisposeAndNull(ref cert);
        NativeCert = (TElX509Certificate)cert;
        object chain = NativeSigningChain;
        ValueUtilities.DisposeAndNull(ref chain);
        NativeSigningChain = (TElMemoryCertStorage)chain;

        base.DisposeManaged();
    }

    public void ResetSigner()
    {
        object handler = SignHandler;
        ValueUtilities.DisposeAndNull(ref handler);
        SignHandler = (TElSAMLSecurityHandler)handler;
        // The new handler must have the callback attached again, because the old handler's
        // subscription does not carry over.
        SignHandler = new TElSAMLSignatureHandler();
        ((object)SignHandler as TElSAMLSignatureHandler).OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(tsbsamlxmlSignerPreparedEventCallback);

        object cert = NativeCert;
        ValueUtilities.DisposeAndNull(ref cert);
        NativeCert = (TElX509Certificate)cert;
        NativeCert = new TElX509Certificate((TSBComponentBase)null);
        // The store object is kept and only emptied, while the handler and certificate are
        // recreated.
        NativeSigningChain.Clear();
    }
}
}
