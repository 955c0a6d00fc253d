using System.IO;
using ibe160C;
using Xunit;

// Drives Ediwriter's engine EdiWriterEngine the way Ediwriter creates it (EdiWriterEngine(owner, syncObj) and the constructor's defaults).
public class EdiwriterTests {
    static EdiWriterEngine Writer() {
        var w = new EdiWriterEngine(null, new object());
        w.SetEDIStandard(0); w.SetFileWriteMode(0); w.SetOutputFile(""); w.SetSchemaFormat(0);
        return w;
    }

    static void Segment(EdiWriterEngine w, params string[] elements) { foreach (var e in elements) w.WriteElementString(e); w.EndSegment(); }

    [Fact]
    public void WritesAnX12InterchangeWithCountedTrailers() {
        var w = Writer();
        w.StartInterchangeHeader("00401");
        Segment(w, "00", "          ", "00", "          ", "ZZ", "SENDER         ", "ZZ", "RECEIVER       ", "240101", "1200", "U", "00401", "000000001", "0", "T", ">");
        w.StartFunctionalGroupHeader();
        Segment(w, "PO", "SENDER", "RECEIVER", "20240101", "1200", "1", "X", "004010");
        w.StartTransactionHeader("850");
        Segment(w, "850", "0001");
        w.StartSegment("BEG");
        Segment(w, "00", "SA", "PO123", "", "20240101");
        w.CreateTransactionFooter(); w.CreateFunctionalGroupFooter(); w.CreateInterchangeFooter();
        Assert.Equal("ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240101*1200*U*00401*000000001*0*T*>~" +
            "GS*PO*SENDER*RECEIVER*20240101*1200*1*X*004010~ST*850*0001~BEG*00*SA*PO123**20240101~SE*3*0001~GE*1*1~IEA*1*000000001~",
            System.Text.Encoding.ASCII.GetString(w.GetOutputDataB()));
    }

    [Fact]
    public void RefusesToOverwriteAnExistingFile() {
        string file = Path.GetTempFileName();
        try {
            var w = Writer();
            w.SetOutputFile(file);
            Assert.Equal(306, Assert.Throws<EdiEngineException>(() => w.StartInterchangeHeader("00401")).U());
        } finally { File.Delete(file); }
    }
}
