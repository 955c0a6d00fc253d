/*
 * Implements RC4 password encryption for binary Office document and spreadsheet streams.
 * GenerateEncryptionKey hashes the password with a 16-byte salt into a 16-byte RC4 key for each
 * block number and caches it. EncryptBlock and DecryptBlock rekey the cipher every 512 bytes for
 * documents and every 1024 bytes otherwise. The salt, an encrypted verifier and the verifier's
 * encrypted hash are either generated randomly or loaded from a version 1.1 info record, and
 * IsPasswordValid uses them to check the password. ResetBlock sets the block size, buffers and
 * starting block number that the block methods rely on, so it is called before them.
 */
using System;
using System.IO;
using System.Text;
using SBUtils;
using SBOfficeCommon;
using SBOffice;
using SBOfficeBinaryCore;
using SBSymmetricCrypto;
using SBHashFunction;

using SBBaseClasses;
using SBCryptoProv;
using SBRandom;
using SBStreams;
using SBOffice;
using SBSymmetricCrypto;
using SBBufferUtils;
using SBConstants;
using SBStrUtils;
using SBOfficeCommon;
using SBHashFunction;
using SBOfficeBinaryCore;
using static SBUtils.__Global;
using static SBRandom.__Global;
using static SBStreams.__Global;
using static SBBufferUtils.__Global;
using static SBStrUtils.__Global;
using static SBOfficeBinaryCore.__Global;

namespace SBOfficeSecurity
{
    /// <summary>
    /// Defines encryption handler for RC4 encrypted binary Office documents.
    /// </summary>


    public class TElOfficeBinaryRC4EncryptionHandler : TElOfficeBinaryCustomEncryptionHandler
    {
        /// <summary>
        /// Cipher reused across EncryptBlock and DecryptBlock calls. It is created on first use and
        /// bound to FKeyMaterial, so assigning a new key to FKeyMaterial rekeys it.
        /// </summary>
        internal TElRC4SymmetricCrypto FCrypto;

        internal TElSymmetricKeyMaterial FKeyMaterial;

        /// <summary>
        /// Hash object kept between GenerateEncryptionKey calls. It is reset rather than recreated,
        /// and rebuilt when the crypto provider manager changes.
        /// </summary>
        internal TElHashFunction FHashFunc;

        /// <summary>
        /// Random or loaded salt. An empty salt means no encryption info exists yet: saving or
        /// encrypting generates it, while IsPasswordValid throws.
        /// </summary>
        internal byte[] FSalt;

        internal byte[] FEncryptedVerifier;

        internal byte[] FEncryptedVerifierHash;

        internal string FPassword;

        /// <summary>
        /// Key last derived by GenerateEncryptionKey, valid for block FBlock. It is released
        /// whenever the block advances, the password changes or the provider changes. An empty key
        /// tells the block loops to derive a new key and reinitialize the cipher.
        /// </summary>
        internal byte[] FEncryptionKey;

        /// <summary>
        /// Number of the block being processed, which is mixed into the key.
        /// </summary>
        internal uint FBlock;

        /// <summary>
        /// Bytes still left in the current block before the key must change. It counts down from
        /// FBlockSize.
        /// </summary>
        internal long FBlockCount;

        internal int FBlockSize;

        internal byte[] FBlockInBuffer;

        internal byte[] FBlockOutBuffer;

        /// <summary>
        /// Cached result of IsPasswordValid. It is meaningful only while FPasswordChecked is true,
        /// and SetPassword and Reset clear that flag.
        /// </summary>
        internal bool FPasswordValid;

        internal bool FPasswordChecked;

        /// <summary>
        /// Creates fresh encryption info: a 16-byte random salt and a 16-byte random verifier. It
        /// hashes the verifier, then encrypts the verifier and its hash with the block 0 key.
        /// IsPasswordValid reverses these steps.
        /// </summary>
        internal void GenerateEncryptionInfo()
        {
            byte[] UVSalt = null;

            SetLength(ref FSalt, 16);

            SetLength(ref UVSalt, 16);

            // FSalt is filled before GenerateEncryptionKey(0) is called below, because the key
            // derivation hashes the salt.
            SBRndGenerate(ref FSalt, FSalt != null ? FSalt.Length : 0);

            SBRndGenerate(ref UVSalt, UVSalt != null ? UVSalt.Length : 0);

            TElHashFunction Hash = null;

            var UVHash = default(byte[]);

            try
            {
                Hash = new TElHashFunction(28930, null, FCryptoProviderManager, null);

                try
                {
                    Hash.Update(UVSalt, 0, UVSalt != null ? UVSalt.Length : 0);

                    UVHash = Hash.Finish();
                }

                finally
                {
                    object _TmpVariable0 = Hash;
                    FreeAndNil(ref _TmpVariable0);
                    Hash = (TElHashFunction)_TmpVariable0;
                }

                var Key = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);

                var TmpCrypto = new TElRC4SymmetricCrypto(28673, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);

                try
                {
                    // The key depends on FPassword, so the password has to be set before
                    // encryption info is generated.
                    Key.Key = GenerateEncryptionKey(0);

                    TmpCrypto.KeyMaterial = Key;

                    TmpCrypto.Padding = TSBSymmetricCipherPadding.cpNone;

                    TmpCrypto.InitializeEncryption();

                    SetLength(ref FEncryptedVerifier, UVSalt != null ? UVSalt.Length : 0);

                    int _Len = FEncryptedVerifier != null ? FEncryptedVerifier.Length : 0;

                    // The verifier and its hash go through one cipher instance in this order. The
                    // hash is therefore encrypted with the keystream that continues after the 16
                    // verifier bytes, and decryption must use the same order.
                    TmpCrypto.EncryptUpdate(UVSalt, 0, UVSalt != null ? UVSalt.Length : 0, ref FEncryptedVerifier, 0, ref _Len);

                    SetLength(ref FEncryptedVerifierHash, UVHash != null ? UVHash.Length : 0);

                    _Len = FEncryptedVerifierHash != null ? FEncryptedVerifierHash.Length : 0;

                    TmpCrypto.EncryptUpdate(UVHash, 0, UVHash != null ? UVHash.Length : 0, ref FEncryptedVerifierHash, 0, ref _Len);
                }

                finally
                {
                    object _TmpVariable1 = TmpCrypto;
                    FreeAndNil(ref _TmpVariable1);
                    TmpCrypto = (TElRC4SymmetricCrypto)_TmpVariable1;

                    object _TmpVariable2 = Key;
                    FreeAndNil(ref _TmpVariable2);
                    Key = (TElSymmetricKeyMaterial)_TmpVariable2;
                }
            }

            finally
            {
                ReleaseArray(ref UVSalt);

                ReleaseArray(ref UVHash);
            }
        }

        /// <summary>
        /// Derives the 16-byte RC4 key for a block number. It hashes the UTF-16 little-endian
        /// password bytes. It then hashes the first 5 bytes of that result followed by the salt, 16
        /// times over, into one digest. Finally it hashes the first 5 bytes of that digest with the
        /// 4-byte block number and sizes the result to 16 bytes. A copy is cached in
        /// FEncryptionKey.
        /// </summary>
        internal byte[] GenerateEncryptionKey(uint Block)
        {
            byte[] PasswordBytes = null;

            byte[] Result;

            try
            {
                // The cache is checked against FBlock, not against the key's own block. A cached
                // key is returned for Block only when FBlock already equals Block.
                if ((FEncryptionKey != null ? FEncryptionKey.Length : 0) > 0 && FBlock == Block)
                    return FEncryptionKey;

                if (FHashFunc == null)
                    FHashFunc = new TElHashFunction(28930, null, FCryptoProviderManager, null);
                else
                    FHashFunc.Reset();

                PasswordBytes = Encoding.Unicode.GetBytes(FPassword);

                FHashFunc.Update(PasswordBytes, 0, PasswordBytes != null ? PasswordBytes.Length : 0);

                byte[] Hash = FHashFunc.Finish();

                FHashFunc.Reset();

                // These counters run the loop for i_ = 0 to 15. i becomes 16 and the body executes
                // 16 times, each time feeding 5 hash bytes plus the whole salt into a single
                // running hash.
                int i = 15;

                int i_ = 0;

                if (i >= i_)
                {
                    ++i;

                    do
                    {
                        FHashFunc.Update(Hash, 0, 5);
                        FHashFunc.Update(FSalt, 0, FSalt != null ? FSalt.Length : 0);

                        ++i_;
                    } while (i_ != i);
                }

                Hash = FHashFunc.Finish();

                FHashFunc.Reset();

                FHashFunc.Update(Hash, 0, 5);

                // The password byte array is reused as a 4-byte scratch buffer for the block
                // number.
                SetLength(ref PasswordBytes, 4);

                UInt32ToBuffer(ref PasswordBytes, 0, Block);

                FHashFunc.Update(PasswordBytes, 0, PasswordBytes != null ? PasswordBytes.Length : 0);

                Hash = FHashFunc.Finish();

                // The digest is cut or extended to 16 bytes to form the RC4 key.
                SetLength(ref Hash, 16);

                Result = Hash;

                FEncryptionKey = CloneArray(Result);
            }

            finally
            {
                ReleaseArray(ref PasswordBytes);
            }
            return Result;
        }

        /// <summary>
        /// Accepts passwords of 1 to 255 characters and throws otherwise, including for null. A new
        /// password invalidates the cached verification result and the cached key.
        /// </summary>
        internal void SetPassword(string Value)
        {
            if ((Value != null ? Value.Length : 0) <= 0)
                throw new EElOfficeSecurityError(733466, "Password is too short");

            if ((Value != null ? Value.Length : 0) > 255)
                throw new EElOfficeSecurityError(733467, "Password is too long");

            FPassword = Value;

            FPasswordChecked = false;

            ReleaseArray(ref FEncryptionKey, true);
        }

        protected internal override bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat)
        {
            // Only binary documents with encryption version 1.1 are handled, which matches
            // GetEncryptionVersionInfo.
            bool Result = DocumentFormat == TSBOfficeDocumentFormat.Binary && Version.Major == 1 && Version.Minor == 1;
            return Result;
        }

        protected internal override TElOfficeCustomSecurityHandler NewInstance()
        {
            TElOfficeCustomSecurityHandler Result = new TElOfficeBinaryRC4EncryptionHandler();
            return Result;
        }

        /// <summary>
        /// Reads a version 1 encryption info record and takes its salt, encrypted verifier and
        /// encrypted verifier hash. The password is checked later against these values.
        /// </summary>
        protected internal override void LoadFromStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType)
        {
            var EncInfo = new TElOfficeEncryptionInfoV1();

            try
            {
                EncInfo.LoadFromStream(Stream);

                FSalt = EncInfo.Salt;

                FEncryptedVerifier = EncInfo.EncryptedVerifier;

                FEncryptedVerifierHash = EncInfo.EncryptedVerifierHash;
            }

            finally
            {
                object _TmpVariable0 = EncInfo;
                FreeAndNil(ref _TmpVariable0);
                EncInfo = (TElOfficeEncryptionInfoV1)_TmpVariable0;
            }
        }

        protected internal override void SaveToStream(Stream Stream, TSBOfficeBinaryDocumentType DocumentType)
        {
            // When nothing has been loaded or generated yet, new random encryption info is created
            // first. The saved record therefore always carries a salt.
            if ((FSalt != null ? FSalt.Length : 0) == 0)
                GenerateEncryptionInfo();

            var EncInfo = new TElOfficeEncryptionInfoV1();

            try
            {
                EncInfo.Salt = FSalt;

                EncInfo.EncryptedVerifier = FEncryptedVerifier;

                EncInfo.EncryptedVerifierHash = FEncryptedVerifierHash;

                EncInfo.SaveToStream(Stream);
            }

            finally
            {
                object _TmpVariable0 = EncInfo;
                FreeAndNil(ref _TmpVariable0);
                EncInfo = (TElOfficeEncryptionInfoV1)_TmpVariable0;
            }
        }

        protected internal override TSBOfficeVersion GetEncryptionVersionInfo()
        {
            TSBOfficeVersion Result;
            Result.Major = 1;

            Result.Minor = 1;

            return Result;
        }

        protected internal override bool CanEncrypt(TSBOfficeBinaryDocumentType DocumentType)
        {
            // Only document and spreadsheet types can be encrypted with this handler.
            bool Result = DocumentType == TSBOfficeBinaryDocumentType.Document || DocumentType == TSBOfficeBinaryDocumentType.Spreadsheet;
            return Result;
        }

        /// <summary>
        /// Lists the streams whose contents are RC4-encrypted. For spreadsheets these are the
        /// workbook, the revision log and anything under "/_SX_DB_CUR/". For documents they are the
        /// table, main document and data streams. All other paths and types stay in the clear.
        /// </summary>
        protected internal override bool IsStreamEncrypted(string Path, TSBOfficeBinaryDocumentType DocumentType)
        {
            bool Result;
            if (DocumentType == TSBOfficeBinaryDocumentType.Spreadsheet)
                Result = Path == "/Workbook" || StringStartsWith(Path, "/_SX_DB_CUR/") || Path == "/Revision Log";
            else if (DocumentType == TSBOfficeBinaryDocumentType.Document)
                Result = Path == "/1Table" || Path == "/0Table" || Path == "/WordDocument" || Path == "/Data";
            else
                Result = false;

            return Result;
        }

        protected internal override bool IsStreamEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType)
        {

            // This handler places no streams inside a separate encryption stream.
            bool Result = false;

            return Result;
        }

        protected internal override bool IsStorageEncryptedInEncryptionStream(string Path, TSBOfficeBinaryDocumentType DocumentType)
        {

            bool Result = false;

            return Result;
        }

        /// <summary>
        /// Starts a new run at block BlockNumber with a block size of 512 bytes for documents and
        /// 1024 otherwise. It resizes both buffers to one block and clears the cached key, so the
        /// next block call derives the key for BlockNumber. Passing false for AutoIncrementBlock
        /// throws.
        /// </summary>
        protected internal override void ResetBlock(TSBOfficeBinaryDocumentType DocumentType, uint BlockNumber = 0, bool AutoIncrementBlock = true)
        {

            FBlock = BlockNumber;

            if (!AutoIncrementBlock)
                throw new EElOfficeSecurityError(733470, "Unsupported auto increment parameter value");

            if (DocumentType == TSBOfficeBinaryDocumentType.Document)
                FBlockSize = 512;
            else
                FBlockSize = 1024;

            FBlockCount = FBlockSize;

            SetLength(ref FBlockInBuffer, FBlockSize);

            SetLength(ref FBlockOutBuffer, FBlockSize);

            ReleaseArray(ref FEncryptionKey, true);
        }

        /// <summary>
        /// Decrypts Count bytes from Source to Dest block by block. It throws if the password does
        /// not verify or if Source holds fewer than Count bytes. With IgnoreData, nothing is read
        /// or written, but the cipher still runs over Count bytes so the keystream stays at the
        /// right position.
        /// </summary>
        protected internal override void DecryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false)
        {
            if (!IsPasswordValid())
                throw new EElOfficeSecurityError(733444, "Invalid password");

            if (!(IgnoreData) && (StreamBytesRemaining(Source)) < Count)
                throw new EElOfficeSecurityError(733460, "Insufficient data");

            if (FCrypto == null)
            {
                FKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);

                FCrypto = new TElRC4SymmetricCrypto(28673, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);

                FCrypto.KeyMaterial = FKeyMaterial;

                FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
            }

            while (Count > 0)
            {
                // The key is derived again, and the cipher restarted from the start of its
                // keystream, whenever the cached key has been released at a block boundary.
                if ((FEncryptionKey != null ? FEncryptionKey.Length : 0) == 0 || (FKeyMaterial.Key != null ? FKeyMaterial.Key.Length : 0) == 0)
                {
                    FKeyMaterial.Key = GenerateEncryptionKey(FBlock);

                    FCrypto.InitializeDecryption();
                }

                int i;

                // Each chunk is capped at the bytes left in the current block, so a single chunk
                // never spans two keys.
                if (FBlockCount > Count)
                    i = (int)Count;
                else
                    i = (int)FBlockCount;

                if (IgnoreData)
                    FillChar(FBlockInBuffer, 0, (byte)i, 0);
                else
                    i = Source.Read(FBlockInBuffer, 0, i);

                int j = FBlockSize;

                FCrypto.DecryptUpdate(FBlockInBuffer, 0, i, ref FBlockOutBuffer, 0, ref j);

                if (!IgnoreData)
                    Dest.Write(FBlockOutBuffer, 0, j);

                Count -= i;

                FBlockCount -= i;

                // At a block boundary the key is dropped and the block number advances, so the
                // next chunk uses a new key. For example, a document with Count = 700 from block 0
                // decrypts 512 bytes with key 0, then 188 bytes with key 1, leaving FBlockCount =
                // 324.
                if (FBlockCount == 0)
                {
                    ReleaseArray(ref FEncryptionKey, true);

                    FBlockCount = FBlockSize;

                    ++FBlock;
                }
            }
        }

        /// <summary>
        /// Mirror of DecryptBlock for encryption. It does not check the password, because it
        /// creates the encryption info from the current password when no salt exists yet.
        /// </summary>
        protected internal override void EncryptBlock(Stream Source, Stream Dest, long Count, bool IgnoreData = false)
        {
            if ((FSalt != null ? FSalt.Length : 0) == 0)
            {
                GenerateEncryptionInfo();

                // GenerateEncryptionInfo leaves the block 0 key cached, so the cache is cleared
                // here. That forces the loop below to assign the key and call InitializeEncryption
                // before the first chunk.
                FEncryptionKey = null;
            }

            if (!(IgnoreData) && (StreamBytesRemaining(Source)) < Count)
                throw new EElOfficeSecurityError(733460, "Insufficient data");

            if (FCrypto == null)
            {
                FKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);

                FCrypto = new TElRC4SymmetricCrypto(28673, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);

                FCrypto.KeyMaterial = FKeyMaterial;

                FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
            }

            while (Count > 0)
            {
                if ((FEncryptionKey != null ? FEncryptionKey.Length : 0) == 0)
                {
                    FKeyMaterial.Key = GenerateEncryptionKey(FBlock);

                    FCrypto.InitializeEncryption();
                }

                int i;

                if (FBlockCount > Count)
                    i = (int)Count;
                else
                    i = (int)FBlockCount;

                if (IgnoreData)
                    FillChar(FBlockInBuffer, i, 0, 0);
                else
                    i = Source.Read(FBlockInBuffer, 0, i);

                int j = FBlockSize;

                FCrypto.EncryptUpdate(FBlockInBuffer, 0, i, ref FBlockOutBuffer, 0, ref j);

                if (!IgnoreData)
                    Dest.Write(FBlockOutBuffer, 0, j);

                Count -= i;

                FBlockCount -= i;

                if (FBlockCount == 0)
                {
                    ReleaseArray(ref FEncryptionKey, true);

                    FBlockCount = FBlockSize;

                    ++FBlock;
                }
            }
        }

        /// <summary>
        /// When the provider manager changes, a hash or cipher that already exists is recreated on
        /// the new manager, together with its key material. The cached key is cleared so the next
        /// block derives it again.
        /// </summary>
        protected internal override void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            base.SetCryptoProviderManager(Value);

            if (FHashFunc != null)
            {
                object _TmpVariable1 = FHashFunc;
                FreeAndNil(ref _TmpVariable1);
                FHashFunc = (TElHashFunction)_TmpVariable1;

                FHashFunc = new TElHashFunction(28930, null, FCryptoProviderManager, null);
            }

            if (FCrypto != null)
            {
                object _TmpVariable2 = FCrypto;
                FreeAndNil(ref _TmpVariable2);
                FCrypto = (TElRC4SymmetricCrypto)_TmpVariable2;

                object _TmpVariable3 = FKeyMaterial;
                FreeAndNil(ref _TmpVariable3);
                FKeyMaterial = (TElSymmetricKeyMaterial)_TmpVariable3;

                FKeyMaterial = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);

                FCrypto = new TElRC4SymmetricCrypto(28673, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);

                FCrypto.KeyMaterial = FKeyMaterial;

                FCrypto.Padding = TSBSymmetricCipherPadding.cpNone;
            }

            ReleaseArray(ref FEncryptionKey, true);
        }

        /// <summary>
        /// Starts with empty arrays and a zero block size. ResetBlock supplies the block size and
        /// buffers, and a password plus loaded or generated info supply the key inputs.
        /// </summary>
        public TElOfficeBinaryRC4EncryptionHandler(TSBComponentBase Owner) : base(Owner)
        {
            FCrypto = null;

            FKeyMaterial = null;

            FHashFunc = null;

            FSalt = EmptyArray();

            FEncryptedVerifier = EmptyArray();

            FEncryptedVerifierHash = EmptyArray();

            FPassword = "";

            FEncryptionKey = EmptyArray();

            FBlock = 0;

            FBlockCount = 0;

            FBlockSize = 0;

            FBlockInBuffer = EmptyArray();

            FBlockOutBuffer = EmptyArray();

            FPasswordValid = false;

            FPasswordChecked = false;
        }

        public TElOfficeBinaryRC4EncryptionHandler() : this(null)
        {
        }

        /// <summary>
        /// Frees the hash, cipher and key material objects and releases every buffer, the key and
        /// the password before the base class cleans up.
        /// </summary>
        public override void Destroy()
        {
            object _TmpVariable0 = FHashFunc;
            FreeAndNil(ref _TmpVariable0);
            FHashFunc = (TElHashFunction)_TmpVariable0;

            object _TmpVariable1 = FCrypto;
            FreeAndNil(ref _TmpVariable1);
            FCrypto = (TElRC4SymmetricCrypto)_TmpVariable1;

            object _TmpVariable2 = FKeyMaterial;
            FreeAndNil(ref _TmpVariable2);
            FKeyMaterial = (TElSymmetricKeyMaterial)_TmpVariable2;

            ReleaseArray(ref FSalt);

            ReleaseArray(ref FEncryptedVerifier);

            ReleaseArray(ref FEncryptedVerifierHash);

            ReleaseArray(ref FEncryptionKey, true);

            ReleaseArray(ref FBlockInBuffer);

            ReleaseArray(ref FBlockOutBuffer);

            ReleaseString(ref FPassword, true);

            base.Destroy();
        }

        public override string GetName()
        {
            string Result = "Binary RC4 Encryption";
            return Result;
        }

        /// <summary>
        /// Returns the handler to having no password and no encryption info. A later save or
        /// encrypt therefore generates a new salt and verifier.
        /// </summary>
        public override void Reset()
        {
            FPassword = "";

            FPasswordChecked = false;

            SetLength(ref FSalt, 0);

            SetLength(ref FEncryptedVerifier, 0);

            SetLength(ref FEncryptedVerifierHash, 0);

            ReleaseArray(ref FEncryptionKey, true);
        }

        /// <summary>
        /// Checks the password by deriving the block 0 key and decrypting the verifier and then its
        /// hash with one cipher instance, in the order they were encrypted. It hashes the decrypted
        /// verifier and compares that digest with the decrypted hash. The result is cached until
        /// the password changes. It throws if there is no salt.
        /// </summary>
        public bool IsPasswordValid()
        {
            byte[] ThisHash = default;

            if ((FSalt != null ? FSalt.Length : 0) == 0)
                throw new EElOfficeSecurityError(733196, "Document is not encrypted");

            byte[] Verif = null;

            byte[] VerifHash = null;

            bool Result;

            try
            {
                // The cached result is returned early. The finally block still runs and releases
                // the local arrays.
                if (FPasswordChecked)
                    return FPasswordValid;

                var Key = new TElSymmetricKeyMaterial(FCryptoProviderManager, null);

                var TmpCrypto = new TElRC4SymmetricCrypto(28673, TSBSymmetricCryptoMode.cmDefault, FCryptoProviderManager, null);

                try
                {
                    Key.Key = GenerateEncryptionKey(0);

                    TmpCrypto.KeyMaterial = Key;

                    TmpCrypto.Padding = TSBSymmetricCipherPadding.cpNone;

                    TmpCrypto.InitializeDecryption();

                    SetLength(ref Verif, FEncryptedVerifier != null ? FEncryptedVerifier.Length : 0);

                    int Len = Verif != null ? Verif.Length : 0;

                    TmpCrypto.DecryptUpdate(FEncryptedVerifier, 0, FEncryptedVerifier != null ? FEncryptedVerifier.Length : 0, ref Verif, 0, ref Len);

                    SetLength(ref VerifHash, FEncryptedVerifierHash != null ? FEncryptedVerifierHash.Length : 0);

                    Len = VerifHash != null ? VerifHash.Length : 0;

                    TmpCrypto.DecryptUpdate(FEncryptedVerifierHash, 0, FEncryptedVerifierHash != null ? FEncryptedVerifierHash.Length : 0, ref VerifHash, 0, ref Len);
                }

                finally
                {
                    object _TmpVariable0 = TmpCrypto;
                    FreeAndNil(ref _TmpVariable0);
                    TmpCrypto = (TElRC4SymmetricCrypto)_TmpVariable0;

                    object _TmpVariable1 = Key;
                    FreeAndNil(ref _TmpVariable1);
                    Key = (TElSymmetricKeyMaterial)_TmpVariable1;
                }

                var Hash = new TElHashFunction(28930, null, FCryptoProviderManager, null);

                try
                {
                    Hash.Update(Verif, 0, Verif != null ? Verif.Length : 0);

                    ThisHash = Hash.Finish();
                }

                finally
                {
                    object _TmpVariable2 = Hash;
                    FreeAndNil(ref _TmpVariable2);
                    Hash = (TElHashFunction)_TmpVariable2;
                }

                // Only as many bytes as the computed digest has are compared with the decrypted
                // hash.
                Result = CompareMem(VerifHash, 0, ThisHash, 0, ThisHash != null ? ThisHash.Length : 0);

                FPasswordValid = Result;

                FPasswordChecked = true;
            }

            finally
            {
                ReleaseArray(ref Verif);

                ReleaseArray(ref VerifHash);

                ReleaseArray(ref ThisHash);
            }
            return Result;
        }

        public string Password
        {
            get
            {
                return FPassword;
            }

            set
            {
                SetPassword(value);
            }
        }

        public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }
    
        /// <summary>
        /// Class descriptor that lets the framework find this handler type and create instances of
        /// it, with or without an owner, through the single shared Instance.
        /// </summary>
        public new class MetaClass : TElOfficeBinaryCustomEncryptionHandler.MetaClass
        {
            public static readonly MetaClass Instance;
            protected internal MetaClass() : base() { }

            static MetaClass()
            {
                Instance = new MetaClass();
            }
            
            public override Type ActualType()
            {
                return typeof(TElOfficeBinaryRC4EncryptionHandler);
            }
            
            public override object @new(TSBComponentBase Owner)
            {
                return new TElOfficeBinaryRC4EncryptionHandler(Owner);
            }
            
            public override object @new()
            {
                return new TElOfficeBinaryRC4EncryptionHandler();
            }
        }
        
    }

}
