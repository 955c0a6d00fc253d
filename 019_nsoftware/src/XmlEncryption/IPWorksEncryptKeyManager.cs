/*
 * Provides two bases. DecryptionListenerBase has empty, overridable hooks for reports and settings
 * during decryption, and AesAlgorithmInfo holds an algorithm name and sorts it into the AES
 * variants.
 */
namespace XmlEncryption
{
    class DecryptionListenerBase : XmlEncryptionProcessor, IEncryptedDataEvents 
    {
        public DecryptionListenerBase(object initManager, object initEncryptManager) : base(initManager, initEncryptManager) {}    

        public virtual void FireEncryptedDataInfo(string encryptedDataId, int type, string mimeType) {}
        
        public virtual string GetDefaultAlgorithm()
        {
            // Returns "3DES" when CipherEngine2.Vl() is true, else "AES256"; the same test
            // controls whether DataDecryptor accepts 3DES.
            return CipherEngine2.Vl() ? "3DES" : "AES256";
        }

        public virtual void SetAlgorithmName(string data) 
        {
        }

        public virtual bool GetAllowFallback()
        {
            return false;
        }

        public virtual void SetAllowFallback(bool data)
        {
        }

        public virtual string GetDigestAlgorithm()
        {
            return "";
        }

        public virtual void SetDigestAlgorithm(string data)
        {
        }

        public virtual string GetKeyName()
        {
            return "";
        }

        public virtual void SetKeyName(string data)
        {
        }
    }

    class AesAlgorithmInfo : PipeBase
    {
        protected internal ByteBuffer Algorithm = new ByteBuffer(); // encryption algorithm

        public AesAlgorithmInfo(object initManager, object initEncryptManager) : base(initManager, initEncryptManager) {}    


        protected internal bool IsAesCbc()
        {
		    // Also true for the three GCM names, so callers test IsAesGcm after this to tell the
		    // two modes apart.
		    return PipeBase.p(Algorithm.c(), "AES128") || PipeBase.p(Algorithm.c(), "AES192") || PipeBase.p(Algorithm.c(), "AES256") || IsAesGcm();
        }

	    protected internal bool IsAesGcm()
	    {
		    return PipeBase.p(Algorithm.c(), "AES128GCM") || PipeBase.p(Algorithm.c(), "AES192GCM") || PipeBase.p(Algorithm.c(), "AES256GCM");
	    }
    }
}
