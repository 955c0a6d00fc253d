using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using App.Transfers;
using nsoftware.IPWorksS3;
using Xunit;

namespace App.Tests
{
  // The component's methods stop at its licence check (no key passes), so the tests drive the
  // engine its constructor creates (new S3ClientCore(this, syncObj)); properties and events go
  // through the component. The stand-in S3 server's address is given by the "URL" setting.
  public class S3clientTests
  {
    private readonly S3client component = new S3client();
    private S3ClientCore Engine => (S3ClientCore) typeof(S3client).GetField("obj", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(component);

    private S3ClientCore Connect(S3Server.S3Server server, string secret = "secret")
    {
      component.AccessKey = "AKIDTEST";
      component.SecretKey = secret;
      component.UseVirtualHosting = false;
      component.Timeout = 10;
      component.Bucket = "photos";
      Engine.Config("URL=" + server.Url);
      return Engine;
    }

    [Fact]
    public void PutListGetDeleteTwoObjects()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        var listed = new List<string>();
        component.OnObjectList += (s, e) => listed.Add(e.ObjectName + ":" + e.Size);
        core.CreateBucket();
        Assert.True(core.BucketExists());
        component.ObjectData = "first";
        core.CreateObject("a/one.txt");
        component.ObjectData = "second file";
        Assert.Throws<LicenseException>(() => component.CreateObject("a/two.txt"));
        core.AddMetadata("note", "x y");
        core.CreateObject("a/two.txt");
        component.ObjectPrefix = "a/";
        core.ListObjects();
        Assert.Equal(new[] { "a/one.txt:5", "a/two.txt:11" }, listed);
        Assert.Equal("a/two.txt", component.Objects[1].Name);
        core.ListBuckets();
        Assert.Equal("photos", component.Buckets[0].Name);
        core.GetObject("a/two.txt");
        Assert.Equal("second file", component.ObjectData);
        Assert.Equal("x y", component.Metadata[0].Value);
        core.CopyObject("a/one.txt", "photos", "b/copy.txt");
        core.GetObject("b/copy.txt");
        Assert.Equal("first", component.ObjectData);
        core.DeleteObject("a/one.txt");
        core.DeleteObject("a/two.txt");
        core.ListObjects();
        Assert.Empty(component.Objects);
      }
    }

    [Fact]
    public void MissingObjectBucketAndBadKeyReportErrors()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        Assert.False(core.BucketExists());
        core.CreateBucket();
        LibraryException e = Assert.Throws<LibraryException>(() => core.GetObject("missing.txt"));
        Assert.Equal(404, e.GetCode());
        Assert.StartsWith("NoSuchKey:", e.Message);
        Assert.Equal(403, Assert.Throws<LibraryException>(() => Connect(server, "wrong").ListBuckets()).GetCode());
      }
    }

    [Fact]
    public void LargeFileGoesUpInPartsWithProgress()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        core.CreateBucket();
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "0123456789");
        var fragments = new List<string>();
        int lastPercent = -1;
        component.OnFragmentComplete += (s, e) => fragments.Add(e.FragmentNumber + "/" + e.FragmentCount);
        component.OnProgress += (s, e) => { if (e.Direction == 0) lastPercent = e.PercentDone; };
        core.Config("FragmentSize=4");
        component.LocalFile = file;
        core.CreateObject("big.bin");
        Assert.Equal(new[] { "1/3", "2/3", "3/3" }, fragments);
        Assert.Equal(100, lastPercent);
        component.LocalFile = "";
        core.GetObject("big.bin");
        Assert.Equal("0123456789", component.ObjectData);
        File.Delete(file);
      }
    }

    [Fact]
    public void EncryptedObjectIsStoredEncryptedAndReadBackPlain()
    {
      using (var server = new S3Server.S3Server("AKIDTEST", "secret"))
      {
        S3ClientCore core = Connect(server);
        core.CreateBucket();
        component.EncryptionPassword = "pass phrase";
        component.ObjectData = "plain text to hide";
        core.CreateObject("secret.bin");
        core.GetObject("secret.bin");
        Assert.Equal("plain text to hide", component.ObjectData);
        component.EncryptionPassword = "";
        core.GetObject("secret.bin");
        Assert.Equal(32, component.ObjectDataB.Length);
        Assert.DoesNotContain("plain", Encoding.ASCII.GetString(component.ObjectDataB));
      }
    }
  }
}
