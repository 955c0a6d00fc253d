/*
 * Holds the USTAR extension fields of a tar header as raw byte arrays and converts them to and
 * from a 243-byte block. LoadFromBuffer cuts fixed-size slices out of the caller's buffer at fixed
 * offsets, and SaveToBuffer writes the arrays back at those same offsets. Setters and Assign store
 * the result of CloneArray instead of the caller's reference. Destroy releases all six arrays
 * before the base teardown runs.
 */
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBStreams;
using SBASN1Tree;
using SBASN1;
using SBX509;
using SBCustomCertStorage;
using SBRandom;
using SBPEM;
using SBOCSPCommon;
using SBPKCS7Utils;
using SBCMSUtils;
using SBPKCS12;
using SBCMS;
using SBPublicKeyCrypto;
using SBBufferUtils;
using SBCryptoProv;
using SBSocket;
using SBEncoding;

namespace SBTarEntities
{
    public class TElUStarTarHeader : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// These fields hold raw bytes with no text decoding or number parsing. After
        /// LoadFromBuffer their lengths are 8 for the magic, 32 for each name, 8 for each device
        /// number and 155 for the prefix.
        /// </summary>
        protected internal byte[] FMagic;
        protected internal byte[] FUName;
        protected internal byte[] FGName;
        protected internal byte[] FDevMajor;
        protected internal byte[] FDevMinor;
        protected internal byte[] FPrefix;

        protected internal void SetMagic(byte[] Value)
        {
            FMagic = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetUName(byte[] Value)
        {
            FUName = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetGName(byte[] Value)
        {
            FGName = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetDevMajor(byte[] Value)
        {
            FDevMajor = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetDevMinor(byte[] Value)
        {
            FDevMinor = SBBufferUtils.__Global.CloneArray(Value);
        }

        protected internal void SetPrefix(byte[] Value)
        {
            FPrefix = SBBufferUtils.__Global.CloneArray(Value);
        }
        /// <summary>
        /// Every field starts at length zero, so SaveToBuffer on a new header copies no field bytes
        /// into its 243-byte result.
        /// </summary>
        public TElUStarTarHeader() : base()
        {
            SBUtils.__Global.SetLength(ref FMagic, 0);
            SBUtils.__Global.SetLength(ref FUName, 0);
            SBUtils.__Global.SetLength(ref FGName, 0);
            SBUtils.__Global.SetLength(ref FDevMajor, 0);
            SBUtils.__Global.SetLength(ref FDevMinor, 0);
            SBUtils.__Global.SetLength(ref FPrefix, 0);
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FMagic);
            SBUtils.__Global.ReleaseArray(ref FUName);
            SBUtils.__Global.ReleaseArray(ref FGName);
            SBUtils.__Global.ReleaseArray(ref FDevMajor);
            SBUtils.__Global.ReleaseArray(ref FDevMinor);
            SBUtils.__Global.ReleaseArray(ref FPrefix);
            base.Destroy();
        }

        public void Assign(TElUStarTarHeader Source)
        {
            // The parameter is already typed, so this test only rejects null: a null Source throws
            // EElTarError instead of failing on field access.
            if (!(Source is TElUStarTarHeader))
                throw new SBTarUtils.EElTarError("Invalid type cast");
            FMagic = SBBufferUtils.__Global.CloneArray(Source.FMagic);
            FUName = SBBufferUtils.__Global.CloneArray(Source.FUName);
            FGName = SBBufferUtils.__Global.CloneArray(Source.FGName);
            FDevMajor = SBBufferUtils.__Global.CloneArray(Source.FDevMajor);
            FDevMinor = SBBufferUtils.__Global.CloneArray(Source.FDevMinor);
            FPrefix = SBBufferUtils.__Global.CloneArray(Source.FPrefix);
        }

        public void AssignTo(TElUStarTarHeader Dest)
        {
            // As in Assign, a null Dest raises EElTarError.
            if (!(Dest is TElUStarTarHeader))
                throw new SBTarUtils.EElTarError("Invalid type cast");
            Dest.Assign(this);
        }

        /// <summary>
        /// B must hold at least 243 bytes, because the prefix slice ends at 88 + 155 = 243. Each
        /// slice begins where the previous one ends: magic 0 to 8, user name 8 to 40, group name 40
        /// to 72, major 72 to 80, minor 80 to 88.
        /// </summary>
        public void LoadFromBuffer(byte[] B)
        {
            SBUtils.__Global.SetLength(ref FMagic, 8);
            SBBufferUtils.__Global.SBMove(B, 0, FMagic, 0, FMagic != null?FMagic.Length:  0);
            SBUtils.__Global.SetLength(ref FUName, 32);
            SBBufferUtils.__Global.SBMove(B, 8, FUName, 0, FUName != null?FUName.Length:  0);
            SBUtils.__Global.SetLength(ref FGName, 32);
            SBBufferUtils.__Global.SBMove(B, 40, FGName, 0, FGName != null?FGName.Length:  0);
            SBUtils.__Global.SetLength(ref FDevMajor, 8);
            SBBufferUtils.__Global.SBMove(B, 72, FDevMajor, 0, FDevMajor != null?FDevMajor.Length:  0);
            SBUtils.__Global.SetLength(ref FDevMinor, 8);
            SBBufferUtils.__Global.SBMove(B, 80, FDevMinor, 0, FDevMinor != null?FDevMinor.Length:  0);
            SBUtils.__Global.SetLength(ref FPrefix, 155);
            SBBufferUtils.__Global.SBMove(B, 88, FPrefix, 0, FPrefix != null?FPrefix.Length:  0);
        }

        /// <summary>
        /// Each field is written at the offset LoadFromBuffer reads it from, so a load followed by
        /// a save reproduces the first 243 bytes of the input. A null or empty field copies nothing
        /// and leaves its slot as SetLength produced it.
        /// </summary>
        public byte[] SaveToBuffer()
        {
            byte[] Result = null;
            SBUtils.__Global.SetLength(ref Result, 0);
            SBUtils.__Global.SetLength(ref Result, 243);
            SBBufferUtils.__Global.SBMove(FMagic, 0, Result, 0, FMagic != null?FMagic.Length:  0);
            SBBufferUtils.__Global.SBMove(FUName, 0, Result, 8, FUName != null?FUName.Length:  0);
            SBBufferUtils.__Global.SBMove(FGName, 0, Result, 40, FGName != null?FGName.Length:  0);
            SBBufferUtils.__Global.SBMove(FDevMajor, 0, Result, 72, FDevMajor != null?FDevMajor.Length:  0);
            SBBufferUtils.__Global.SBMove(FDevMinor, 0, Result, 80, FDevMinor != null?FDevMinor.Length:  0);
            SBBufferUtils.__Global.SBMove(FPrefix, 0, Result, 88, FPrefix != null?FPrefix.Length:  0);
            return Result;
        }

        /// <summary>
        /// Getters return the stored array itself, so writing into it changes the header, while
        /// assignment goes through the Set methods.
        /// </summary>
        public byte[] Magic { get { return FMagic;} set { SetMagic(value); } }

        public byte[] UName { get { return FUName;} set { SetUName(value); } }

        public byte[] GName { get { return FGName;} set { SetGName(value); } }

        public byte[] DevMajor { get { return FDevMajor;} set { SetDevMajor(value); } }

        public byte[] DevMinor { get { return FDevMinor;} set { SetDevMinor(value); } }

        public byte[] Prefix { get { return FPrefix;} set { SetPrefix(value); } }
    }
}
