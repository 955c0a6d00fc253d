using System;
using System.IO;
using SBCompoundFile;
using SBCompoundFileBase;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// The compound file unit the office encryptor/decryptor store their EncryptionInfo/EncryptedPackage streams in.
    /// CreateNew and Open begin with the refusing licence check; behind it the tests follow their own steps.
    /// </summary>
    public class CompoundFileTests
    {
        internal static TElCompoundFileStorage CreateBehindLicenceCheck(Stream s)
        {
            var st = new TElCompoundFileStorage();
            st.FStream = s;
            st.FHeader.Initialize();
            Buffer.BlockCopy(SBCompoundFile.__Global.CompoundFileSignature, 0, st.FHeader.Signature, 0, 8);
            st.FHeader.MinorVersion = 0x3E; st.FHeader.MajorVersion = 3; st.FHeader.ByteOrder = 0xFFFE;
            st.FHeader.SectorShift = 9; st.FHeader.MiniSectorShift = 6; st.FHeader.MiniStreamCutoffSize = 4096;
            st.FSectorSize = 512; st.FMiniSectorSize = 64; st.FMiniSectorCutoffSize = 4096;
            s.Write(new byte[512], 0, 512);
            for (int i = 0; i < st.FHeader.DIFAT.Length; i++) st.FHeader.DIFAT[i] = uint.MaxValue;
            st.FHeader.FirstDIFATSector = st.FHeader.FirstDirectorySector = st.FHeader.FirstMiniFATSector = st.FDIFSectorLast = 0xFFFFFFFE;
            st.FFATStream = new TElCompoundFileTableStream(st);
            st.FMiniFATStream = new TElCompoundFileTableStream(st);
            st.FDirectoryStream = new TElCompoundFileDirectoryStream(st);
            st.FMiniStream = new TElCompoundFileVirtualStream(st);
            var root = new TSBCompoundFileDirectoryEntry();
            root.Initialize();
            "Root Entry".CopyTo(0, root.Name, 0, 10);
            root.NameLength = 22; root.ObjectType = 5; root.ColorFlag = 1; root.StartingSector = 0xFFFFFFFE;
            root.LeftSiblingID = root.RightSiblingID = root.ChildID = uint.MaxValue;
            st.FDirectoryStream.Write(root);
            st.FRootEntry = new TElCompoundFileStorageEntry(st);
            st.FRootEntry.FLeftEntry = st.FRootEntry.FRightEntry = SBCompoundFile.__Global.SentinelNode;
            st.FRootEntry.Init(0, root);
            st.SetEntry(0, st.FRootEntry);
            st.FHeader.FirstDirectorySector = st.FDirectoryStream.FSectors[0];
            st.WriteHeader();
            return st;
        }

        internal static TElCompoundFileStorage OpenBehindLicenceCheck(Stream s)
        {
            var st = new TElCompoundFileStorage();
            st.FStream = s; st.FIsReadOnly = true;
            st.ReadHeader();
            Assert.Equal(SBCompoundFile.__Global.CompoundFileSignature, st.FHeader.Signature);
            st.FSectorSize = 1 << st.FHeader.SectorShift; st.FMiniSectorSize = 1 << st.FHeader.MiniSectorShift;
            st.FMiniSectorCutoffSize = st.FHeader.MiniStreamCutoffSize;
            st.FFATStream = new TElCompoundFileTableStream(st);
            for (int i = 0; i < st.FHeader.FATSectorsCount; i++) st.FFATStream.AddSector(st.FHeader.DIFAT[i]);
            st.FFATStream.FSize = st.FFATStream.FSectorsCount * st.FSectorSize;
            st.FMiniFATStream = new TElCompoundFileTableStream(st);
            st.FMiniFATStream.Init(st.FHeader.FirstMiniFATSector);
            st.FDirectoryStream = new TElCompoundFileDirectoryStream(st);
            st.FDirectoryStream.Init(st.FHeader.FirstDirectorySector);
            var root = new TSBCompoundFileDirectoryEntry();
            root.Initialize();
            st.FDirectoryStream.Read(ref root);
            st.FRootEntry = new TElCompoundFileStorageEntry(st);
            st.FRootEntry.FLeftEntry = st.FRootEntry.FRightEntry = SBCompoundFile.__Global.SentinelNode;
            st.FRootEntry.Init(0, root);
            st.SetEntry(0, st.FRootEntry);
            st.FMiniStream = new TElCompoundFileVirtualStream(st);
            st.FMiniStream.Init(root.StartingSector, root.StreamSize, false);
            st.ReadSiblings(st.FRootEntry, root.ChildID);
            return st;
        }

        internal static byte[] ReadAll(TElCompoundFileStreamEntry e)
        {
            var vs = e.Stream;
            var b = new byte[vs.Length];
            Assert.Equal(b.Length, vs.Read(b, 0, b.Length));
            return b;
        }

        [Fact]
        public void StorageWrittenAndReadBack()
        {
            var ms = new MemoryStream();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new TElCompoundFileStorage().CreateNew(ms, 3));

            var small = new byte[300];
            var large = new byte[70000];
            new Random(5).NextBytes(small); new Random(6).NextBytes(large);
            var st = CreateBehindLicenceCheck(ms);
            st.RootEntry.CreateStream("EncryptionInfo").Stream.Write(small, 0, small.Length);
            st.RootEntry.CreateStream("EncryptedPackage").Stream.Write(large, 0, large.Length);
            var sub = st.RootEntry.CreateSubStorage("\u0006DataSpaces");
            sub.CreateStream("Version").Stream.Write(small, 0, 76);
            for (int i = 0; i < 5; i++) sub.CreateStream("S" + i);
            st.Close();

            var data = ms.ToArray();
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => new TElCompoundFileStorage().Open(new MemoryStream(data)));
            var rd = OpenBehindLicenceCheck(new MemoryStream(data));
            Assert.Equal(small, ReadAll(rd.RootEntry.GetStream("encryptioninfo")));
            Assert.Equal(large, ReadAll(rd.RootEntry.GetStream("EncryptedPackage")));
            var rsub = rd.RootEntry.GetSubStorage("\u0006DataSpaces");
            Assert.Equal(6, rsub.Count);
            Assert.Equal(76, ReadAll(rsub.GetStream("Version")).Length);
            Assert.Equal("S0", rsub.GetFirstChild().Name);
            Assert.Throws<EElCompoundFileError>(() => rd.RootEntry.CreateStream("X"));
        }

        [Fact]
        public void CorruptSectorChainIsRefused()
        {
            var ms = new MemoryStream();
            var st = CreateBehindLicenceCheck(ms);
            st.RootEntry.CreateStream("Big").Stream.Write(new byte[5000], 0, 5000);
            st.Close();
            var data = ms.ToArray();
            uint fat = BitConverter.ToUInt32(data, 76);
            for (int i = 0; i < 128; i++) // every FAT link points to sector 0: a loop
                BitConverter.GetBytes(0u).CopyTo(data, 512 + (int)fat * 512 + i * 4);
            Assert.Throws<EElCompoundFileStructureError>(() => OpenBehindLicenceCheck(new MemoryStream(data)));
        }
    }
}
