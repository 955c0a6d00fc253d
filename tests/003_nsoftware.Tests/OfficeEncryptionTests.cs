using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using SBOfficeSecurity;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// Office Open XML standard encryption (the office encryptor's default for .docx) at the unit level: the handler
    /// encrypts a .docx the test makes into EncryptedPackage/EncryptionInfo streams of a compound file, as
    /// TElOfficeOpenXMLDocument.EncryptTo lays them out, and a second handler loaded from EncryptionInfo decrypts it.
    /// </summary>
    public class OfficeEncryptionTests
    {
        static byte[] MakeDocx()
        {
            var ms = new MemoryStream();
            using (var za = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(za.CreateEntry("[Content_Types].xml").Open()))
                    w.Write("<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                using (var w = new StreamWriter(za.CreateEntry("word/document.xml").Open()))
                    w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
            }
            return ms.ToArray();
        }

        static TElOfficeOpenXMLStandardEncryptionHandler LoadHandler(byte[] container, string password, out Stream package)
        {
            var st = CompoundFileTests.OpenBehindLicenceCheck(new MemoryStream(container));
            var info = new MemoryStream(CompoundFileTests.ReadAll(st.RootEntry.GetStream("EncryptionInfo")));
            Assert.Equal(3, info.ReadByte() | (info.ReadByte() << 8));
            Assert.Equal(2, info.ReadByte() | (info.ReadByte() << 8));
            var h = new TElOfficeOpenXMLStandardEncryptionHandler();
            h.LoadFromStream(info);
            h.Password = password;
            package = new MemoryStream(CompoundFileTests.ReadAll(st.RootEntry.GetStream("EncryptedPackage")));
            return h;
        }

        [Fact]
        public void DocxEncryptedAndDecryptedBack()
        {
            byte[] docx = MakeDocx();
            var enc = new TElOfficeOpenXMLStandardEncryptionHandler { EncryptionAlgorithm = 28679, Password = "Pa55 w0rd" };
            var ms = new MemoryStream();
            var st = CompoundFileTests.CreateBehindLicenceCheck(ms);
            enc.EncryptStream(new MemoryStream(docx), st.RootEntry.CreateStream("EncryptedPackage").Stream);
            var info = st.RootEntry.CreateStream("EncryptionInfo").Stream;
            info.Write(new byte[] { 3, 0, 2, 0 }, 0, 4); // the version record EncryptTo writes from GetEncryptionVersionInfo
            enc.SaveToStream(info);
            st.Close();

            Stream package;
            var dec = LoadHandler(ms.ToArray(), "Pa55 w0rd", out package);
            Assert.True(dec.IsPasswordValid());
            Assert.Equal(28679, dec.EncryptionAlgorithm);
            var plain = new MemoryStream();
            dec.DecryptStream(package, plain);
            Assert.Equal(docx, plain.ToArray());
            using (var za = new ZipArchive(new MemoryStream(plain.ToArray())))
                Assert.NotNull(za.GetEntry("word/document.xml"));

            var wrong = LoadHandler(ms.ToArray(), "wrong", out package);
            Assert.False(wrong.IsPasswordValid());
            var ex = Assert.Throws<SBOfficeCommon.EElOfficeSecurityError>(() => wrong.DecryptStream(package, new MemoryStream()));
            Assert.Contains("Invalid password", ex.Message);
        }

        /// <summary>Agile encryption (the encryptor's type 4): the handler and its password key encryptor set up as the engine does.</summary>
        [Fact]
        public void DocxAgileEncryptedAndDecryptedBack()
        {
            byte[] docx = MakeDocx();
            var enc = new TElOfficeOpenXMLAgileEncryptionHandler(null) { CipherAlgorithm = 28679, HashAlgorithm = 28934, SaltSize = 16 };
            var ke = (TElOfficeOpenXMLPasswordKeyEncryptor)enc[enc.AddPasswordKeyEncryptor("Pa55 w0rd")];
            ke.CipherAlgorithm = enc.CipherAlgorithm; ke.HashAlgorithm = 28934; ke.SpinCount = 10000; ke.SaltSize = 16;
            var ms = new MemoryStream();
            var st = CompoundFileTests.CreateBehindLicenceCheck(ms);
            enc.EncryptStream(new MemoryStream(docx), st.RootEntry.CreateStream("EncryptedPackage").Stream);
            var info = st.RootEntry.CreateStream("EncryptionInfo").Stream;
            info.Write(new byte[] { 4, 0, 4, 0 }, 0, 4);
            enc.SaveToStream(info);
            st.Close();

            foreach (var pw in new[] { "Pa55 w0rd", "wrong" })
            {
                var rd = CompoundFileTests.OpenBehindLicenceCheck(new MemoryStream(ms.ToArray()));
                var infoIn = new MemoryStream(CompoundFileTests.ReadAll(rd.RootEntry.GetStream("EncryptionInfo")));
                infoIn.Position = 4;
                var dec = new TElOfficeOpenXMLAgileEncryptionHandler(null);
                dec.LoadFromStream(infoIn);
                var pk = (TElOfficeOpenXMLPasswordKeyEncryptor)dec[0];
                pk.Password = pw;
                Assert.Equal(pw != "wrong", pk.IsPasswordValid());
                var plain = new MemoryStream();
                var package = new MemoryStream(CompoundFileTests.ReadAll(rd.RootEntry.GetStream("EncryptedPackage")));
                if (pw == "wrong")
                    Assert.Throws<SBOfficeCommon.EElOfficeSecurityError>(() => dec.DecryptStream(package, plain));
                else
                {
                    dec.DecryptStream(package, plain);
                    Assert.Equal(docx, plain.ToArray());
                }
            }
        }
    }
}
