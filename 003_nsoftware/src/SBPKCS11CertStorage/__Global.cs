/*
 * Holds the PKCS#11 certificate storage constants and error texts, and maps a certificate back to
 * the storage context it came from. GetContextByCertificate checks that the certificate is marked
 * as PKCS#11-owned and splits its storage name with ParseStorageName. It then walks the global
 * module list, the chosen module's slots, that slot's consumers and finally the owning storage's
 * context list, matching one key at each level. Every level must match, or the lookup ends with
 * null, so a certificate whose module, token, storage or context is no longer present yields no
 * context rather than an error.
 */
#region Imports

using System;

#endregion


namespace SBPKCS11CertStorage
{
#region Constants


    public class __Global
    {
        public const TSBPKCS11StgCtxType sctCertificate  = TSBPKCS11StgCtxType.sctCertificate;
        public const TSBPKCS11StgCtxType sctKey  = TSBPKCS11StgCtxType.sctKey;
        public const TSBPKCS11CertStorageImportOrder csioAuto  = TSBPKCS11CertStorageImportOrder.csioAuto;
        public const TSBPKCS11CertStorageImportOrder csioCertificateFirst  = TSBPKCS11CertStorageImportOrder.csioCertificateFirst;
        public const TSBPKCS11CertStorageImportOrder csioKeyFirst  = TSBPKCS11CertStorageImportOrder.csioKeyFirst;
        public const TSBPKCS11CertStorageImportOrder csioPublicKeyFirst  = TSBPKCS11CertStorageImportOrder.csioPublicKeyFirst;

        public const string SPKCS11ProviderNotOpened  = "PKCS#11 storage is not opened";
        public const string SNoPKCS11ProviderSpecified  = "No PKCS#11 provider DLL has been specified";
        public const string SIndexOutOfBounds  = "Index out of bounds";
        public const string SObjectNotFound  = "Object not found";
        public const string SAlgorithmDoesNotSupportEncryption  = "Certificate algorithm ({0}) does not support encryption";
        public const string SAlgorithmDoesNotSupportSigning  = "Certificate algorithm ({0}) does not support signing";
        public const string SInternalError  = "Internal error";
        public const string SNotPKCS11Certificate  = "Not a PKCS#11 certificate";
        public const string SUnsupportedCertificateType  = "Unsupported certificate type";
        public const string SUnsupportedKeyType  = "Unsupported key type";
        public const string SOnlyOneSessionAllowed  = "Only one session allowed";
        public const string SComponentRequiresElevatedPermissions  = "The component requires elevated permissions";
        public const string SPKCS11SessionDoesNotBelongToStorage  = "The provided PKCS11 session was created by a different storage component";

#endregion


#region Routines

    public static TElPKCS11StgCtx GetContextByCertificate(SBX509.TElX509Certificate Cert)
    {
        int index, count;
        TElPKCS11StgCtx result;
        SBPKCS11Base.TElPKCS11Module mod = null;
        SBPKCS11Base.TElPKCS11SlotInfo slot = null;
        TElPKCS11CertStorage store;
        string Hash;
        string StorageToken;
        uint StorageSlot;
        byte[] StorageModule;
        byte[] StorageConsumer;
        
        Hash = null;
        StorageToken = null;
        StorageSlot = 0;
        StorageModule = null;
        StorageConsumer = null;
        // Only certificates whose BelongsTo equals 2 are handled; any other value, like an
        // unparsable storage name, raises the not-a-PKCS#11-certificate error instead of returning
        // null.
        if (Cert.BelongsTo != 2)
            throw new SBCustomCertStorage.EElCertStorageError(__Global.SNotPKCS11Certificate);

        if (!ParseStorageName(Cert.StorageName, ref StorageToken, ref StorageSlot, ref Hash, ref StorageModule, ref StorageConsumer))
            throw new SBCustomCertStorage.EElCertStorageError(__Global.SNotPKCS11Certificate);

        store = null;
        index = -1;
        // The module is found by comparing the module ID bytes from the storage name with each
        // module's UniqueID; the first match wins.
        count = SBPKCS11Base.__Global.ModuleList.ModuleCount - 1;
        for (int  i = 0, stop = count; i <= stop; i++)
        {
            mod = SBPKCS11Base.__Global.ModuleList[i];
            if (SBBufferUtils.__Global.CompareMem(StorageModule, mod.UniqueID))
            {
                index = i;
                break;
            }
        }

        if (index == -1)
            return null;

        mod = SBPKCS11Base.__Global.ModuleList[index];

        index = -1;
        count = mod.SlotCount - 1;
        for (int  i = 0, stop = count; i <= stop; i++)
        {
            // A slot needs both its numeric ID and its token serial to match, so the same slot
            // holding a different token is not accepted.
            if ((mod.get_Slot(i).SlotID == StorageSlot) && (mod.get_Slot(i).TokenSerial == StorageToken))
            {
                index = i;
                break;
            }
        }

        if (index == -1)
            return null;

        slot = mod.get_Slot(index);

        index = -1;
        count = slot.ConsumerCount - 1;
        for (int  i = 0, stop = count; i <= stop; i++)
        {
            // Consumers of other kinds are skipped; among certificate storage consumers, the
            // owning storage's UniqueID must equal the consumer ID taken from the name.
            if (slot[i] is TElPKCS11ConsumerCertStorage)
            {
                store = ((slot[i] as TElPKCS11ConsumerCertStorage)).FOwner;
                if (SBBufferUtils.__Global.CompareMem(StorageConsumer, store.UniqueID))
                {
                    index = i;
                    break;
                }
            }
        }

        if (index == -1)
            return null;

        if (slot[index] is TElPKCS11ConsumerCertStorage)
        {
            store = ((slot[index] as TElPKCS11ConsumerCertStorage)).FOwner;
            index = -1;
            count = store.FCtxList.Count - 1;
            for (int  i = 0, stop = count; i <= stop; i++)
            {
                // Within the matched storage, the context is picked by comparing its Hash with the
                // hash text parsed from the storage name.
                if ((store.FCtxList[i] as TElPKCS11StgCtx).Hash == Hash)
                {
                    index = i;
                    break;
                }
            }

            if (index == -1)
                return null;
        }

        if (store != null)
            result = store.FCtxList[index] as TElPKCS11StgCtx;
        else
            result = null;

        return result;
    }

    /// <summary>
    /// Splits a storage name made of CRLF-terminated fields: a leading field that is skipped, then
    /// token serial, hash, decimal slot ID, module ID and consumer ID, each needing its own
    /// trailing CRLF. Returns false as soon as a terminator is missing or a field fails to convert,
    /// and ref outputs set before that point keep their new values. For example, a slot field of 3
    /// sets SlotID to 3, while a non-numeric one makes uint.Parse throw, and unless the default
    /// handler asks for a rethrow the method returns false.
    /// </summary>
    internal static bool ParseStorageName(string S, ref string TokenSerial, ref uint SlotID, ref string Hash, ref byte[] ModuleID, ref byte[] ConsumerID)
    {
        int Index, Size;
        string Rest;
        bool result = false;

        Index = SBStrUtils.__Global.StringIndexOf(S, "\r\n");
        if (Index < 0)
            return result;
        // Rest starts just past the CRLF; each later step cuts the next field off the front of
        // Rest in the same way.
        Rest = SBStrUtils.__Global.StringSubstring(S, Index + 2, (S == null) ? 0 : S.Length);

        Index = SBStrUtils.__Global.StringIndexOf(Rest, "\r\n");
        if (Index < 0)
            return result;
        TokenSerial = SBStrUtils.__Global.StringSubstring(Rest, 0, Index);
        Rest = SBStrUtils.__Global.StringSubstring(Rest, Index + 2, (Rest == null) ? 0 : Rest.Length);

        Index = SBStrUtils.__Global.StringIndexOf(Rest, "\r\n");
        if (Index < 0)
            return result;
        Hash = SBStrUtils.__Global.StringSubstring(Rest, 0, Index);
        Rest = SBStrUtils.__Global.StringSubstring(Rest, Index + 2, (Rest == null) ? 0 : Rest.Length);

        Index = SBStrUtils.__Global.StringIndexOf(Rest, "\r\n");
        if (Index < 0)
            return result;
        try
        {
            SlotID = uint.Parse(SBStrUtils.__Global.StringSubstring(Rest, 0, Index));
        }
        catch (Exception E)
        {
            // The default exception handler decides whether the error propagates; if it returns
            // false, the parse simply fails.
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                throw;
            return result;
        }
        Rest = SBStrUtils.__Global.StringSubstring(Rest, Index + 2, (Rest == null) ? 0 : Rest.Length);

        Index = SBStrUtils.__Global.StringIndexOf(Rest, "\r\n");
        if (Index < 0)
            return result;
        try
        {
            // The buffer starts at half the field's character count, so 32 characters give 16
            // bytes. StringToBinary reports the bytes actually written in Size, and the array is
            // then trimmed to that length.
            Size = Index >> 1;
            SBUtils.__Global.SetLength(ref ModuleID, Size);
            SBBufferUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(Rest, 0, Index), ref ModuleID, ref Size);
            SBUtils.__Global.SetLength(ref ModuleID, Size);
        }
        catch (Exception E)
        {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                throw;
            return result;
        }
        Rest = SBStrUtils.__Global.StringSubstring(Rest, Index + 2, (Rest == null) ? 0 : Rest.Length);

        Index = SBStrUtils.__Global.StringIndexOf(Rest, "\r\n");
        if (Index < 0)
            return result;
        try
        {
            Size = Index >> 1;
            SBUtils.__Global.SetLength(ref ConsumerID, Size);
            SBBufferUtils.__Global.StringToBinary(SBStrUtils.__Global.StringSubstring(Rest, 0, Index), ref ConsumerID, ref Size);
            SBUtils.__Global.SetLength(ref ConsumerID, Size);
        }
        catch (Exception E)
        {
            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                throw;
            return result;
        }

        result = true;
        return result;
    }
#endregion
}
}
