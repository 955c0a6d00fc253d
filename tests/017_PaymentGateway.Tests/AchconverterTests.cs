using System;
using System.IO;
using nsoftware.InPay;
using Xunit;

namespace PaymentGateway.Tests {
  public class AchconverterTests {
    // One batch: a credit of 100.00 and a debit of 25.50 with an addenda record; the control records agree.
    static readonly string Ach = string.Join("\r\n",
      "101 0910000191234567890" + "2401011200A094101" + "DEST BANK".PadRight(23) + "ORIGIN CO".PadRight(23) + "        ",
      "5200ORIGIN CO".PadRight(40) + "1234567890PPDPAYROLL   " + "      240102   1091000010000001",
      "622091000019" + "12345678".PadRight(17) + "0000010000" + "ID1".PadRight(15) + "JANE DOE".PadRight(22) + "  1" + "091000010000001",
      "705" + "NOTE".PadRight(80) + "00010000001",
      "627071000013" + "87654321".PadRight(17) + "0000002550" + "ID2".PadRight(15) + "JOHN ROE".PadRight(22) + "  0" + "091000010000002",
      "820000000300162000020000000025500000000100001234567890" + new string(' ', 25) + "091000010000001",
      "9000001000001000000030016200002000000002550000000010000" + new string(' ', 39)) + "\r\n";

    [Fact]
    public void ConvertsAchToXmlAndBack() {
      var core = Engines.Of<ConverterCore>(new Achconverter());
      core.SetInputString(Ach);
      core.ConvertACH();
      string xml = core.GetOutputString();
      Assert.Contains("<IndividualName>JANE DOE</IndividualName>", xml);
      Assert.Equal("10000", core.GetFileCreditTotal());
      Assert.Equal("2550", core.GetFileDebitTotal());
      Assert.Equal(3, core.GetFileEntryCount());
      Assert.Equal("16200002", core.GetFileEntryHash());

      core.SetInputString(xml);
      string file = Path.GetTempFileName();
      core.SetOutputFile(file);
      core.ConvertXML();
      string[] lines = File.ReadAllLines(file);
      File.Delete(file);
      Assert.Equal(10, lines.Length);
      Assert.Equal(Ach, string.Join("\r\n", lines, 0, 7) + "\r\n");
      Assert.Equal(new string('9', 94), lines[9]);
    }

    [Fact]
    public void WrongControlTotalIsRejectedOrRecalculated() {
      var core = Engines.Of<ConverterCore>(new Achconverter());
      core.SetInputString(Ach.Replace("000000002550000000010000", "000000002551000000010000"));
      Assert.Throws<GatewayException>(() => core.ConvertACH());
      core.SetVerifyMode((int)AchconverterVerifyModes.vmCalculateTotals);
      core.ConvertACH();
      Assert.Contains("<TotalDebitAmount>2550</TotalDebitAmount>", core.GetOutputString());
    }
  }
}
