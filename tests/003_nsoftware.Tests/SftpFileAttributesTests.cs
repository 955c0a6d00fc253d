using System;
using System.Text;
using SBSftpCommon;
using Xunit;

namespace Tests003
{
    /// <summary>The SFTP common unit (SBSftpCommon; the SFTP client/server components' transport is absent): file attributes in the
    /// SFTP v6 and v3 wire forms, written and read back.</summary>
    public class SftpFileAttributesTests
    {
        [Fact]
        public void AttributesRoundTripInVersion6AndVersion3()
        {
            var a = new TElSftpFileAttributes();
            a.IncludedAttributes = 1 | 2 | 4 | 32 | 128 | 512 | 0x800; // size, owner, group, permissions, mtime, sub-seconds, ACL
            a.Size = 123456789012L;
            a.Owner = Encoding.UTF8.GetBytes("alice");
            a.Group = Encoding.UTF8.GetBytes("staff");
            a.Permissions = 0x1A4; // rw-r--r--
            a.MTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc).AddTicks(1234567);
            var ace = a.get_ACEs(a.AddACE());
            ace.ACEMask = 3;
            ace.Who = Encoding.UTF8.GetBytes("bob");

            byte[] wire = a.SaveToBuffer(6);
            var b = new TElSftpFileAttributes();
            Assert.Equal(wire.Length, b.LoadFromBuffer(wire, wire.Length, 6));
            Assert.Equal(123456789012L, b.Size);
            Assert.Equal("alice", Encoding.UTF8.GetString(b.Owner));
            Assert.Equal("staff", Encoding.UTF8.GetString(b.Group));
            Assert.Equal(a.MTime, b.MTime);
            Assert.True(b.UserWrite && b.OtherRead && !b.OtherWrite);
            Assert.Equal(1, b.ACECount);
            Assert.Equal("bob", Encoding.UTF8.GetString(b.get_ACEs(0).Who));

            // Version 3: 64-bit size, uint32 seconds, no owner names or ACL.
            byte[] v3 = a.SaveToBuffer(3);
            var c = new TElSftpFileAttributes();
            c.LoadFromBuffer(v3, v3.Length, 3);
            Assert.Equal(123456789012L, c.Size);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), c.MTime);
        }

        [Fact]
        public void Version6TextHintIsReadAndWritten()
        {
            // Version 6 block as a server sends it: flags SIZE | TEXT_HINT, type regular, 64-bit size, then the hint byte.
            byte[] wire = { 0, 0, 0x08, 0x01, 1, 0, 0, 0, 0, 0, 0, 0x30, 0x39, 2 };
            var b = new TElSftpFileAttributes();
            Assert.Equal(wire.Length, b.LoadFromBuffer(wire, wire.Length, 6));
            Assert.Equal(12345L, b.Size);
            Assert.Equal(TSBSftpTextHint.thKnownBinary, b.TextHint);
            Assert.False(b.IsAttributeIncluded(0x10000)); // no mime type was sent

            Assert.Equal(wire, b.SaveToBuffer(6));
        }

        [Fact]
        public void TruncatedAttributesAreRefused()
        {
            var a = new TElSftpFileAttributes();
            a.IncludedAttributes = 1;
            a.Size = 42;
            byte[] wire = a.SaveToBuffer(6);
            Assert.Throws<SBBaseClasses.ESecureBlackboxError>(() => new TElSftpFileAttributes().LoadFromBuffer(wire, wire.Length - 3, 6));
        }
    }
}
