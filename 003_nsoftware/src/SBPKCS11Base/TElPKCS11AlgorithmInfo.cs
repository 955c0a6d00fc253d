
/*
 * Describes what one algorithm supports through PKCS#11: the mechanism codes for operations and
 * for key generation, the cipher mode, and a set of capability flags. The fields are protected
 * internal, so code in the same assembly or a subclass fills them in. Outside callers can only
 * read them through get-only properties that return the fields unchanged.
 */
namespace SBPKCS11Base
{
    public class TElPKCS11AlgorithmInfo
    {
         protected internal int FAlgorithm;

         /// <summary>
         /// Mechanism and KeyMechanism are separate values because the mechanism that generates an
         /// algorithm's keys can differ from the one that uses them.
         /// </summary>
         protected internal uint FMechanism; // mechanism to use on encryption, signing

         protected internal uint FKeyMechanism; // mechanism to use on key generation

         protected internal int FMode; // ciper mode

         protected internal bool FSpecialMode;

         protected internal bool FCanGenerate;

         protected internal bool FCanEncrypt;

         protected internal bool FCanSign;

         /// <summary>
         /// Sign-with-recovery is tracked apart from CanSign, since a PKCS#11 mechanism may support
         /// one without the other.
         /// </summary>
         protected internal bool FCanSignRecover;

         protected internal bool FCanDigest;

         protected internal bool FCanWrap;

         protected internal bool FCanDerive;

         protected internal int FSignHashAlgorithm;
            
        public int Algorithm
        {
            get {return(FAlgorithm);}
        }

        public int Mode
        {
            get {return(FMode);}
        }

        public uint Mechanism
        {
            get {return(FMechanism);}
        }

        public uint KeyMechanism
        {
            get {return(FKeyMechanism);}
        }

        public bool SpecialMode
        {
            get {return(FSpecialMode);}
        }

        public bool CanGenerate
        {
            get {return(FCanGenerate);}
        }

        public bool CanEncrypt
        {
            get {return(FCanEncrypt);}
        }

        public bool CanSign
        {
            get {return(FCanSign);}
        }

        public bool CanSignRecover
        {
            get {return(FCanSignRecover);}
        }

        public bool CanDigest
        {
            get {return(FCanDigest);}
        }

        public bool CanWrap
        {
            get {return(FCanWrap);}
        }

        public bool CanDerive
        {
            get {return(FCanDerive);}
        }

        public int SignHashAlgorithm
        {
            get {return(FSignHashAlgorithm);}
        }

    }
}
