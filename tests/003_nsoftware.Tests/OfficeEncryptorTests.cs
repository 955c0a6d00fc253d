using System;
using System.IO;
using System.IO.Compression;
using SBOffice;
using SBOfficeSecurity;
using Xunit;

namespace Tests003
{
    /// <summary>
    /// OfficeEncryptor's engine (Core.EncryptionEngine) and the OfficeDecryptor engine (Core.OfficeDecryptor) over
    /// TElOfficeDocument and the Open XML handlers, on a .docx the test makes. The compound file's CreateNew/Open begin
    /// with the refusing licence check, so the engines stop there; the test takes the document's steps after it: the
    /// encryptor's BeforeEncrypt intercept hands over the document with the engine's handler set.
    /// </summary>
    public class OfficeEncryptorTests
    {
        class Host : Core.ISupercoreEvents
        {
            public MemoryStream Encrypted;
            public void FireSupercoreIntercept(int opId, string id, object obj)
            {
                if (id != "OfficeEncryptor.BeforeEncrypt.OfficeDocument") return;
                var doc = (TElOfficeDocument)obj;
                Encrypted = new MemoryStream();
                var storage = CompoundFileTests.CreateBehindLicenceCheck(Encrypted);
                doc.CheckEncryptable();
                doc.WriteEncrypted(storage); // EncryptTo after CreateNew
                storage.Close();
            }
        }

        [Theory]
        [InlineData(0)] // standard encryption, the default for Open XML
        [InlineData(4)] // agile
        public void DocxEncryptedByTheEngineAndDecryptedBack(int type)
        {
            var docx = new MemoryStream();
            using (var za = new ZipArchive(docx, ZipArchiveMode.Create, true))
            {
                using (var w = new StreamWriter(za.CreateEntry("[Content_Types].xml").Open()))
                    w.Write("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"/>");
                using (var w = new StreamWriter(za.CreateEntry("word/document.xml").Open()))
                    w.Write("<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>Hello</w:t></w:r></w:p></w:body></w:document>");
            }
            var host = new Host();
            var enc = new Core.EncryptionEngine(host, new object()) { InputBytes = docx.ToArray(), Password = "Pa55 w0rd", EncryptionType = type };
            enc.SetConfig("SpinCount", "10000");
            var e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => enc.EncryptDocument());
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException); // EncryptTo's CreateNew

            byte[] encrypted = host.Encrypted.ToArray();
            var dec = new Core.OfficeDecryptor(null, new object()) { InputBytes = encrypted, Password = "Pa55 w0rd" };
            e = Assert.Throws<Core.SecureBlackboxErrorBase>(() => dec.Decrypt()); // the compound file's Open
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);

            foreach (var password in new[] { "Pa55 w0rd", "wrong" })
            {
                // TElOfficeDocument.Open after TElCompoundFileStorage.Open
                var doc = new TElOfficeDocument { FStream = new MemoryStream(encrypted), FOpened = true };
                doc.LoadCompoundFile(CompoundFileTests.OpenBehindLicenceCheck(doc.FStream));
                Assert.True(doc.IsEncrypted);
                Assert.False(doc.Encryptable);
                bool valid;
                if (type == 4)
                {
                    dec.Password = password;
                    valid = dec.TryAgilePassword((TElOfficeOpenXMLAgileEncryptionHandler)doc.EncryptionHandler);
                }
                else
                {
                    var handler = (TElOfficeOpenXMLStandardEncryptionHandler)doc.EncryptionHandler;
                    Assert.Equal(28679, handler.EncryptionAlgorithm);
                    handler.Password = password;
                    valid = handler.IsPasswordValid();
                }
                Assert.Equal(password != "wrong", valid);
                var plain = new MemoryStream();
                if (!valid)
                    Assert.Throws<SBOfficeCommon.EElOfficeSecurityError>(() => doc.DecryptTo(plain));
                else
                {
                    doc.DecryptTo(plain);
                    Assert.Equal(docx.ToArray(), plain.ToArray());
                }
                doc.Close();
            }
        }
    }
}
