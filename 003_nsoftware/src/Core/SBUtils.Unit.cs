namespace Core
{
    #region Service Constants
    public class PgpServiceIds
    {
        /// <summary>
        /// The base is 512 and the PGP services follow it one by one, from 513 to 519.
        /// </summary>
        public const int SB_SA_ID_PGP_BASE = 512;
        public const int SB_SA_ID_PGP_PGPKEY = 513;
        public const int SB_SA_ID_PGP_PGPKEYRING = 514;
        public const int SB_SA_ID_PGP_PGPKEYMANAGER = 515;
        public const int SB_SA_ID_PGP_PGPWRITER = 516;
        public const int SB_SA_ID_PGP_PGPREADER = 517;
        public const int SB_SA_ID_PGP_PGPSIGNATURE = 518;
        public const int SB_SA_ID_PGP_PGPUSER = 519;
    }

    ///<summary>
    ///Specifies the PGP version.
    ///</summary>
    [ClassName("PGPVersion")]
    public class PgpVersion
    {
        ///<summary>
        ///Default version.
        ///</summary>
        public const int Default = 0;

        ///<summary>
        ///OpenPGP V3
        ///</summary>
        public const int Version3 = 3;

        ///<summary>
        ///OpenPGP V4
        ///</summary>
        public const int Version4 = 4;

        ///<summary>
        ///OpenPGP V5
        ///</summary>
        public const int Version5 = 5;

        ///<summary>
        ///OpenPGP V6
        ///</summary>
        public const int Version6 = 6;

    }

    ///<summary>
    ///Specifies the PGP key strength.
    ///</summary>
    [ClassName("PGPStrength")]
    public class PgpStrength
    {
        /// <summary>
        /// Values are plain ints rather than an enum, so any int will compile. Callers must keep to
        /// the listed values.
        /// </summary>
        public const int Standard = 0;

        public const int Strong = 1;

    }

    ///<summary>
    ///Represents a protection method for a PGPKey.
    ///</summary>
    [ClassName("PGPProtectionType")]
    public class PgpProtectionType
    {
        ///<summary>
        ///Not protected.
        ///</summary>
        public const int None = 0;

        /// <summary>
        /// Values 1 and 2 sum to 3, so PassphraseAndKey equals the combination of both.
        /// </summary>
        public const int Passphrase = 1;

        public const int PublicKey = 2;

        public const int PassphraseAndKey = 3;

    }

    ///<summary>
    ///Represents the sign buffering method.
    ///</summary>
    [ClassName("PGPSignBufferingMethod")]
    public class PgpSignBufferingMethod
    {
        /// <summary>
        /// InMemory buffers the data being signed in memory, and TempFile buffers it in a temporary
        /// file.
        /// </summary>
        public const int InMemory = 0;

        public const int TempFile = 1;

    }

    ///<summary>
    ///Specifies the type of a signature.
    ///</summary>
    [ClassName("PGPSignatureType")]
    public class PgpSignatureType
    {
        ///<summary>
        ///This signature is of binary type.
        ///</summary>
        public const int Binary = 0;

        ///<summary>
        ///This signature is of text type.
        ///</summary>
        public const int Text = 1;

        /// <summary>
        /// Binary and Text name how the data is treated. Standalone and Detached name other forms,
        /// in the same value space.
        /// </summary>
        public const int Standalone = 2;

        public const int Detached = 3;

    }

    /// <summary>
    /// Specifies the class of a signature.
    /// </summary>
    [ClassName("PGPSignatureClass")]
    public class PgpSignatureClass
    {
        /// <summary>
        /// There are sixteen classes numbered 0 to 15, and each constant's value equals its suffix.
        /// </summary>
        public const int Class0 = 0;

        public const int Class1 = 1;

        public const int Class2 = 2;

        public const int Class3 = 3;

        public const int Class4 = 4;

        public const int Class5 = 5;

        public const int Class6 = 6;

        public const int Class7 = 7;

        public const int Class8 = 8;

        public const int Class9 = 9;

        public const int Class10 = 10;

        public const int Class11 = 11;

        public const int Class12 = 12;

        public const int Class13 = 13;

        public const int Class14 = 14;

        public const int Class15 = 15;

    }

    /// <summary>
    /// Specifies the type of the certification with which the signature was created.
    /// </summary>
    [ClassName("PGPCertificationType")]
    public class PgpCertificationType
    {
        /// <summary>
        /// The values run from 0 to 3 in a single sequence, with Unspecified as 0.
        /// </summary>
        public const int Unspecified = 0;

        public const int Generic = 1;

        public const int Persona = 2;

        public const int Casual = 3;

    }

    #endregion
}
