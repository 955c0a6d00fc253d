using System.Collections.Generic;
using ibe160C;
using Xunit;

// Drives Edireader's engine EdiReaderEngine the way Edireader creates it (EdiReaderEngine(owner, syncObj), EDIStandard,
// InputData, Parse) with an owner that records the events the component would raise.
public class EdireaderTests {
    private sealed class Owner : Ium {
        public List<string> Events = new List<string>();
        public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) { Events.Add("EndGroup " + tag + " " + controlNumber + " " + count); }
        public void FireEndInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("EndInterchange " + tag + " " + controlNumber); }
        public void FireEndLoop() { Events.Add("EndLoop"); }
        public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) { Events.Add("EndTransaction " + tag + " " + controlNumber + " " + count); }
        public void FireError(int errorCode, string description) { Events.Add("Error " + errorCode + " " + description); }
        public void FireResolveSchema(string transactionCode, string standardVersion) { Events.Add("ResolveSchema " + transactionCode + " " + standardVersion); }
        public void FireSegment(string tag, string name, string loopName, string fullSegment) { Events.Add("Segment " + tag + " " + fullSegment); }
        public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) { Events.Add("StartGroup " + tag + " " + controlNumber); }
        public void FireStartInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("StartInterchange " + tag + " " + controlNumber); }
        public void FireStartLoop(string name) { Events.Add("StartLoop " + name); }
        public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) { Events.Add("StartTransaction " + tag + " " + controlNumber + " " + code); }
        public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("Warning " + warnCode + " " + segmentNumber + " " + segmentTag + " " + message); }
    }

    private static List<string> Parse(int standard, string document) {
        Owner owner = new Owner();
        EdiReaderEngine engine = new EdiReaderEngine(owner, new object());
        engine.SetEDIStandard(standard);
        engine.SetInputData(document);
        engine.Parse();
        return owner.Events;
    }

    private const string X12 = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *240101*1200*^*00501*000000001*0*T*:~" +
        "GS*PO*SENDER*RECEIVER*20240101*1200*1*X*005010~ST*850*0001~BEG*00*SA*PO123**20240101~SE*3*0001~GE*1*1~IEA*1*000000001~";

    [Fact]
    public void ParsesX12() {
        Assert.Equal(new[] { "StartInterchange ISA 000000001", "StartGroup GS 1", "ResolveSchema 850 005010", "StartTransaction ST 0001 850",
            "Segment BEG BEG*00*SA*PO123**20240101~", "EndTransaction SE 0001 3", "EndGroup GE 1 1", "EndInterchange IEA 000000001" }, Parse(0, X12));
    }

    [Fact]
    public void ParsesEdifact() {
        string edifact = "UNA:+.? 'UNB+UNOA:3+SENDER+RECEIVER+240101:1200+REF1'UNH+1+ORDERS:D:96A:UN'BGM+220+PO123+9'UNT+3+1'UNZ+1+REF1'";
        Assert.Equal(new[] { "StartInterchange UNB REF1", "ResolveSchema ORDERS D96A", "StartTransaction UNH 1 ORDERS",
            "Segment BGM BGM+220+PO123+9'", "EndTransaction UNT 1 3", "EndInterchange UNZ REF1" }, Parse(1, edifact));
    }

    [Fact]
    public void ReportsOneMalformedSegment() {
        // GS01 must be two characters; the group header is reported and the rest is read.
        List<string> events = Parse(0, X12.Replace("GS*PO*", "GS*POXYZ*"));
        Assert.Equal(new[] { "Warning 11 2 GS Value for field GS01 has length (5) outside of range [2,2]." }, events.FindAll(e => e.StartsWith("Warning")));
        Assert.Contains("EndInterchange IEA 000000001", events);
    }

    [Fact]
    public void KeepsReleasedTerminatorInTradacomsHeader() {
        // The apostrophe after the release character '?' is data, so the STX header runs on to REF1.
        List<string> events = Parse(3, "STX=ANA:1+SENDER:O?'NEIL+RECEIVER:NAME+240101:120000+REF1'END=0'");
        Assert.Equal(new[] { "StartInterchange STX ", "EndInterchange END " }, events);
    }

    [Fact]
    public void LoadsSegmentWithCompositeFromConfigSchema() {
        // A .config schema whose BEG segment holds a composite of two data elements.
        string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(dir);
        System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "850.segment"), "<segments><data name=\"E1\" type=\"string\" minLength=\"1\" maxLength=\"9\"/>" +
            "<segment name=\"ST\"><data ref=\"E1\"/><data ref=\"E1\"/></segment><segment name=\"SE\"><data ref=\"E1\"/><data ref=\"E1\"/></segment>" +
            "<segment name=\"BEG\"><data ref=\"E1\"/><composite><data ref=\"E1\"/><data ref=\"E1\"/></composite></segment></segments>");
        string config = System.IO.Path.Combine(dir, "850.config");
        System.IO.File.WriteAllText(config, "<schema><meta><agency>X12</agency><release>005010</release><messagetype>850</messagetype></meta>" +
            "<Include href=\"850.segment\"/><Group name=\"message\"><Segment ref=\"ST\"/><Segment ref=\"BEG\"/><Segment ref=\"SE\"/></Group></schema>");
        Owner owner = new Owner();
        EdiReaderEngine engine = new EdiReaderEngine(owner, new object());
        engine.SetEDIStandard(0);
        engine.SetSchemaFormat(5);
        engine.LoadSchema(config);
        engine.SetInputData(X12.Replace("BEG*00*SA*PO123**20240101~", "BEG*00*SA:PO123~"));
        engine.Parse();
        System.IO.Directory.Delete(dir, true);
        Assert.Equal(new[] { "StartInterchange ISA 000000001", "StartGroup GS 1", "StartTransaction ST 0001 850",
            "Segment BEG BEG*00*SA:PO123~", "EndTransaction SE 0001 3", "EndGroup GE 1 1", "EndInterchange IEA 000000001" }, owner.Events);
    }
}
