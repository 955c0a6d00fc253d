using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace PaymentGateway.Tests {
  public class Check21Tests {
    static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    // The builder as the Check21 component creates and seeds it (collection type 1, forward presentment).
    internal static X9FileBuilder Builder() {
      var b = Engines.Of<X9FileBuilder>(new nsoftware.InPay.Check21());
      b.SetCollectionType(1);
      b.SetRecordType(2);
      b.SetFileHeader(new StringSlots("ORIGIN BANK", "111000025", "JANE DOE", "5551234567"));
      b.SetDestinationRouting("021000021"); b.SetDestinationName("DEST BANK");
      b.SetBusinessDate("20240115"); b.SetCashLetterId("CL000001"); b.SetDocumentationType("G");
      b.m("FileCreationDate=20240115"); b.m("FileCreationTime=0930");
      b.m("CashLetterCreationDate=20240116"); b.m("CashLetterCreationTime=0931");
      return b;
    }

    internal static CheckDetailCore Check(string amount, string sequence, int imageSize) {
      var c = new CheckDetailCore();
      c.SetAmount(amount); c.SetMICRRoutingNumber("06100014"); c.SetMICROnUs("123456789/"); c.SetSequenceNumber(sequence); c.SetPayeeName("ACME");
      c.SetFrontImageData(Enumerable.Repeat((byte)0xAB, imageSize).ToArray()); c.SetBackImageData(new byte[imageSize + 2]);
      return c;
    }

    // Splits the 4-byte length framing; the record text is ASCII here.
    internal static List<byte[]> Records(byte[] file) {
      var list = new List<byte[]>();
      for (int at = 0; at < file.Length;) {
        int n = file[at] << 24 | file[at + 1] << 16 | file[at + 2] << 8 | file[at + 3];
        list.Add(file.Skip(at + 4).Take(n).ToArray());
        at += 4 + n;
      }
      return list;
    }

    [Fact]
    public void BuildsFileOfTwoItemsWithX937Layout() {
      var b = Builder();
      b.m("ASCIIOutput=true");
      b.GetBundles().Add(Check("1250", "000000000000001", 10));
      b.GetBundles().Add(Check("9999", "000000000000002", 20));
      b.BuildFile();

      var recs = Records(b.GetImageData());
      var text = recs.Select(r => Latin1.GetString(r)).ToList();
      Assert.Equal(new[] { "01", "10", "20", "25", "26", "50", "52", "50", "52", "25", "26", "50", "52", "50", "52", "70", "90", "99" },
        text.Select(t => t.Substring(0, 2)));
      Assert.All(text.Where(t => !t.StartsWith("52")), t => Assert.Equal(80, t.Length));
      Assert.Equal("0103P021000021111000025202401150930NDEST BANK         ORIGIN BANK       0US     ", text[0]);
      Assert.Equal("100102100002111100002520240115202401160931IGCL000001JANE DOE      5551234567    ", text[1]);
      // Detail: on-us (right-aligned), amount (10 digits), sequence; addendum A carries the payee.
      Assert.Equal("          123456789/0000001250000000000000001", text[3].Substring(27, 45));
      Assert.Contains("ACME", text[4]);
      // Image view data: the front image bytes follow the 117-character fixed part, length in the last 7 digits.
      Assert.Equal("0000010", text[6].Substring(110, 7));
      Assert.Equal(Enumerable.Repeat((byte)0xAB, 10), recs[6].Skip(117));
      Assert.Equal("0000022", text[14].Substring(110, 7));
      // Controls: items, totals (11249) and images; the file control counts all 18 records.
      Assert.Equal("70000200000001124900000001124900004", text[15].Substring(0, 35));
      Assert.Equal("900000010000000200000000011249000000004ORIGIN BANK", text[16].Substring(0, 50));
      Assert.Equal("9900000100000018000000020000000000011249JANE DOE", text[17].Substring(0, 48));

      // Without ASCIIOutput the records are EBCDIC: "01" is F0 F1.
      var e = Builder();
      e.GetBundles().Add(Check("1", "1", 1));
      e.BuildFile();
      Assert.Equal(new byte[] { 0, 0, 0, 80, 0xF0, 0xF1, 0xF0, 0xF3, 0xD7 }, e.GetImageData().Take(9));
    }

    [Fact]
    public void RefusesMoreCreditsThanChecksAndAnEmptyCashLetter() {
      var b = Builder();
      Assert.Contains("no Checks are present", Assert.Throws<GatewayException>(() => b.BuildFile()).Message);
      b.GetBundles().Add(Check("500", "1", 4));
      b.m("CheckIsCredit[0]=true");
      Assert.Equal("True", b.m("CheckIsCredit[0]"));
      Assert.Contains("cannot exceed", Assert.Throws<GatewayException>(() => b.BuildFile()).Message);
    }

    [Fact]
    public void WritesToFileAndKeepsAnExistingOneWithoutOverwrite() {
      string path = Path.Combine(Path.GetTempPath(), "x937-" + Guid.NewGuid().ToString("N") + ".dat");
      try {
        var b = Builder();
        b.SetFileName(path);
        b.GetBundles().Add(Check("700", "1", 8));
        b.BuildFile();
        Assert.Equal(12, Records(File.ReadAllBytes(path)).Count);
        b.m("Overwrite=false");
        Assert.Equal(8, Assert.Throws<GatewayException>(() => b.BuildFile()).T());
      } finally { File.Delete(path); }
    }

    [Fact]
    public void SecondBuildInMemoryHoldsOneFile() {
      var b = Builder();
      b.GetBundles().Add(Check("700", "1", 8));
      b.BuildFile();
      b.BuildFile();
      Assert.Equal(12, Records(b.GetImageData()).Count);
    }

    [Fact]
    public void NoDetailFileCountsOnlyWrittenRecords() {
      var b = Builder();
      b.m("ASCIIOutput=true");
      b.SetCollectionType(20);
      b.GetBundles().Add(Check("700", "1", 8));
      b.BuildFile();
      var text = Records(b.GetImageData()).Select(r => Latin1.GetString(r)).ToList();
      Assert.Equal(6, text.Count);
      Assert.Equal("00000006", text[5].Substring(8, 8));
    }

    [Fact]
    public void CreditRecordKeepsItsLengthWithEmptyTypeIndicator() {
      var b = Builder();
      b.m("ASCIIOutput=true");
      b.SetDocumentationType("");
      b.GetBundles().Add(Check("500", "1", 4));
      b.GetBundles().Add(Check("700", "2", 4));
      b.m("CheckIsCredit[0]=true");
      b.BuildFile();
      var credit = Records(b.GetImageData()).Select(r => Latin1.GetString(r)).Single(t => t.StartsWith("61"));
      Assert.Equal(80, credit.Length);
    }
  }
}

namespace PaymentGateway.Tests {
  /// <summary>Stand-in FTP server on 127.0.0.1 (passive mode): keeps stored files in memory.</summary>
  sealed class StandInFtp : IDisposable {
    readonly System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
    public int Port { get { return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port; } }

    public StandInFtp() { listener.Start(); System.Threading.Tasks.Task.Run(() => { try { while (true) Serve(listener.AcceptTcpClient()); } catch { } }); }

    void Serve(System.Net.Sockets.TcpClient client) {
      using (client) {
        var s = client.GetStream(); s.ReadTimeout = 5000;
        var r = new StreamReader(s, Encoding.ASCII); var w = new StreamWriter(s, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        System.Net.Sockets.TcpListener data = null;
        w.WriteLine("220 ready");
        for (string line; (line = r.ReadLine()) != null;) {
          string cmd = line.Split(' ')[0].ToUpperInvariant(), arg = line.Length > cmd.Length ? line.Substring(cmd.Length + 1).TrimStart('/') : "";
          if (cmd == "USER") w.WriteLine("331 password");
          else if (cmd == "PASS") w.WriteLine(arg == "secret" ? "230 logged on" : "530 denied");
          else if (cmd == "PWD") w.WriteLine("257 \"/\"");
          else if (cmd == "SIZE") w.WriteLine(Files.ContainsKey(arg) ? "213 " + Files[arg].Length : "550 no file");
          else if (cmd == "PASV") {
            data = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); data.Start();
            int p = ((System.Net.IPEndPoint)data.LocalEndpoint).Port;
            w.WriteLine("227 Entering Passive Mode (127,0,0,1," + p / 256 + "," + p % 256 + ")");
          } else if (cmd == "STOR") {
            w.WriteLine("150 send");
            using (var c = data.AcceptTcpClient()) { var m = new MemoryStream(); c.GetStream().CopyTo(m); Files[arg] = m.ToArray(); }
            data.Stop(); w.WriteLine("226 stored");
          } else if (cmd == "QUIT") { w.WriteLine("221 bye"); return; }
          else if (cmd == "TYPE" || cmd == "OPTS" || cmd == "CWD") w.WriteLine("200 ok");
          else w.WriteLine("502 not implemented");
        }
      }
    }
    public void Dispose() { listener.Stop(); }
  }

  public class Check21UploadTests {
    [Fact]
    public void UploadsBuiltFileAndKeepsExistingRemoteFile() {
      using (var ftp = new StandInFtp()) {
        var b = Check21Tests.Builder();
        var options = b.GetFileOptions();
        options.SetRemoteHost("127.0.0.1"); options.SetRemotePort(ftp.Port);
        options.SetUser("clerk"); options.SetPassword("secret"); options.SetRemoteFile("x937.dat");
        b.GetBundles().Add(Check21Tests.Check("700", "1", 8));
        b.SaveFile();
        Assert.Equal(12, Check21Tests.Records(ftp.Files["x937.dat"]).Count);
        Assert.Equal("", b.GetFileName());
        b.m("OverwriteRemoteFile=false");
        Assert.Equal(8, Assert.Throws<GatewayException>(() => b.SaveFile()).T());
      }
    }

    [Fact]
    public void UploadKeepsAFullLocalPath() {
      string path = Path.Combine(Path.GetTempPath(), "x937-" + Guid.NewGuid().ToString("N") + ".dat");
      try {
        using (var ftp = new StandInFtp()) {
          var b = Check21Tests.Builder();
          var options = b.GetFileOptions();
          options.SetRemoteHost("127.0.0.1"); options.SetRemotePort(ftp.Port);
          options.SetUser("clerk"); options.SetPassword("secret"); options.SetRemoteFile("x937.dat");
          b.SetFileName(path);
          b.GetBundles().Add(Check21Tests.Check("700", "1", 8));
          b.SaveFile();
          Assert.Equal(12, Check21Tests.Records(ftp.Files["x937.dat"]).Count);
          Assert.Equal(12, Check21Tests.Records(File.ReadAllBytes(path)).Count);
        }
      } finally { File.Delete(path); }
    }
  }
}
