using System;
using System.ComponentModel;
using System.Text;
using Xunit;

namespace Tests003
{
    /// <summary>The Utils component's engine (Core.MultipartMessage, the object Utils creates): its encoders, name/value
    /// pairs (plain and as a distinguished name) and a multipart body written and read back; errors and the licence check.</summary>
    public class UtilsTests
    {
        static Core.MultipartMessage NewEngine() { return new Core.MultipartMessage(null, new object()); }

        [Fact]
        public void EngineEncodesParsesAndRoundTripsMultipart()
        {
            var u = NewEngine();
            byte[] bytes = { 0xFB, 0xFF, 0x00, 0x41 };
            Assert.Equal("+/8AQQ==", u.Base64Encode(bytes, false));
            Assert.Equal("-_8AQQ", u.Base64Encode(bytes, true));
            Assert.Equal(bytes, u.Base64Decode("-_8AQQ", true));
            Assert.Equal("FBFF0041", u.HexEncode(bytes));
            Assert.Equal(bytes, u.HexDecode("fbff0041"));
            Assert.Equal("a%20b%26c%3D%C3%A9", u.UrlEncode("a b&c=\u00e9"));
            Assert.Equal("a b&c=d", u.UrlDecode("a%20b%26c%3Dd"));
            Assert.Equal("1.2.840.113549", u.OidToString(u.StringToOid("1.2.840.113549")));
            Assert.Equal(new byte[] { 0x68, 0, 0xE9, 0 }, u.StringEncode("h\u00e9", "utf-16"));
            Assert.Equal("h\u00e9", u.BytesToString(Encoding.UTF8.GetBytes("h\u00e9"), "utf-8"));
            var date = new DateTime(2024, 2, 29, 13, 45, 10, DateTimeKind.Utc);
            Assert.Equal(date, u.StringToDate(u.DateToString(date)));

            u.LoadNameValuePairs("a = 1;;b=x=y", "", "=", ";", true);
            Assert.Equal("x=y", u.GetValueByName("B"));
            Assert.Equal(1, u.SetValueByName("b", "2"));
            Assert.Equal("a=1&b=2", u.SaveNameValuePairs("", "=", "&"));
            u.LoadNameValuePairs("CN=Leaf, O=Example", "rdn", "", "", false);
            Assert.Equal("Leaf", u.GetValueByName("2.5.4.3"));
            Assert.Equal("CN=Leaf, O=Example", u.SaveNameValuePairs("rdn", "", ""));
            u.LoadNameValuePairs(u.SaveNameValuePairs("rdnbinary", "", ""), "rdnbinary", "", "", false);
            Assert.Equal("Example", u.GetValueByName("2.5.4.10"));

            Assert.Equal("127.0.0.1", u.GetRemoteIP("localhost", false, 0, "", 1000));
            Assert.Contains("127.0.0.1", u.GetLocalIPs(true, false).Split('\r', '\n'));

            byte[] file = new byte[300];
            new Random(3).NextBytes(file);
            u.AddPartFromBytes(Encoding.ASCII.GetBytes("hello"));
            u.GetParts()[0].FieldName = "greeting";
            u.AddPartFromBytes(file);
            u.GetParts()[1].FieldName = "upload";
            u.GetParts()[1].FileName2 = "data.bin";
            u.GetParts()[1].ContentType2 = "application/octet-stream";
            byte[] body = u.SaveMultipartToBytes(0);

            var r = NewEngine();
            r.LoadMultipartFromBytes("multipart/form-data; boundary=\"" + u.Boundary + "\"", body);
            Assert.Equal(2, r.GetParts().Count);
            Assert.Equal("greeting", r.GetParts()[0].FieldName);
            Assert.Equal("hello", Encoding.ASCII.GetString(r.GetPartBytes(0)));
            Assert.Equal("data.bin", r.GetParts()[1].FileName2);
            Assert.Equal("application/octet-stream", r.GetParts()[1].ContentType2);
            Assert.Equal(file, r.GetPartBytes(1));
        }

        [Fact]
        public void EngineReadsBackPartsOfEqualLength()
        {
            var u = NewEngine();
            u.AddPartFromBytes(Encoding.ASCII.GetBytes("hello"));
            u.GetParts()[0].FieldName = "first";
            u.AddPartFromBytes(Encoding.ASCII.GetBytes("world"));
            u.GetParts()[1].FieldName = "second";
            byte[] body = u.SaveMultipartToBytes(0);

            var r = NewEngine();
            r.LoadMultipartFromBytes("multipart/form-data; boundary=\"" + u.Boundary + "\"", body);
            Assert.Equal("hello", Encoding.ASCII.GetString(r.GetPartBytes(0)));
            Assert.Equal("world", Encoding.ASCII.GetString(r.GetPartBytes(1)));
        }

        [Fact]
        public void EngineRefusesBadInputAndComponentRefusesWithoutKey()
        {
            var u = NewEngine();
            Assert.Equal(0x100001, Assert.Throws<Core.SecureBlackboxErrorBase>(() => u.LoadNameValuePairs("a=1;novalue", "", "=", ";", false)).GetErrorCode());
            Assert.Equal(0x100001, Assert.Throws<Core.SecureBlackboxErrorBase>(() => u.StringEncode("x", "koi8-x")).GetErrorCode());
            Assert.Equal(0x100002, Assert.Throws<Core.SecureBlackboxErrorBase>(() => u.SaveMultipartToBytes(0)).GetErrorCode());
            Assert.Equal(0x100004, Assert.Throws<Core.SecureBlackboxErrorBase>(() => u.LoadMultipartFromBytes("multipart/form-data", new byte[10])).GetErrorCode());

            using (var utils = new nsoftware.SecureBlackbox.Utils())
                Assert.Throws<LicenseException>(() => utils.HexEncode(new byte[] { 1 }));
        }
    }
}
