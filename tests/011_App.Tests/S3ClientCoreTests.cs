using System.Linq;
using System.Text;
using App.Transfers;
using Xunit;

namespace App.Tests
{
  // Drives the engine the S3client component creates (new S3ClientCore(this, syncObj)); the
  // component itself stops at its licence check. The stand-in S3 server's address is given
  // through the "URL" setting.
  public class S3ClientCoreTests
  {
    private static S3ClientCore Connect(S3Server.S3Server server, string secret = "secret")
    {
      S3ClientCore core = new S3ClientCore(null, new object());
      core.g("AKIDTEST");
      core.MY(secret);
      core.m("URL=" + server.Url);
      core.WB(10);
      core.f("photos");
      return core;
    }

    [Fact]
    public void PutListGetCopyDeleteObjects()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        core.Vo();
        Assert.True(core.Vl());
        core.MW(Encoding.UTF8.GetBytes("first"));
        core.MP("a/one.txt");
        core.MW(Encoding.UTF8.GetBytes("second file"));
        core.E("note", "x y");
        core.MP("a/two.txt");
        core.VX();
        Assert.Equal("photos", ((S3BucketInfo) core.N()[0]).Name);
        core.MX("a/");
        core.Vu();
        Assert.Equal(new[] { "a/one.txt:5", "a/two.txt:11" }, core.oo().Cast<S3ObjectInfo>().Select(o => o.ObjectName + ":" + o.Size));
        core.Mn("a/two.txt");
        Assert.Equal("second file", Encoding.UTF8.GetString(core.oV()));
        Assert.Equal("x y", ((S3MetadataEntry) core.ol()[0]).Value);
        core.C("a/one.txt", "photos", "b/copy.txt");
        core.Mn("b/copy.txt");
        Assert.Equal("first", Encoding.UTF8.GetString(core.oV()));
        core.ML("a/one.txt");
        core.ML("a/two.txt");
        core.Vu();
        Assert.Empty(core.oo());
      }
    }

    [Fact]
    public void MissingObjectAndBucketReportServerErrors()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        Assert.False(core.Vl());
        core.Vo();
        LibraryException e = Assert.Throws<LibraryException>(() => core.Mn("missing.txt"));
        Assert.Equal(404, e.G());
        Assert.StartsWith("NoSuchKey:", e.Message);
        Assert.Equal(403, Assert.Throws<LibraryException>(() => Connect(server, "wrong").VX()).G());
      }
    }
  }
}
