using System.Collections.Generic;
using System.Text;
using ibe160C;
using Xunit;

// Drives As3receiver's engine As3ReceiverEngine the way the component wires it (As3ReceiverEngine(owner, syncObj), the FTP
// settings, Logon, ReadRequest, ParseRequest, CreateMDNReceipt, SendResponse) against an FTP peer on 127.0.0.1.
public class As3receiverTests : System.IDisposable {
    // The engine's log directory: the request and receipt files are kept there.
    private readonly string logs = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName())).FullName;

    public void Dispose() { System.IO.Directory.Delete(logs, true); }

    private (As3ReceiverEngine, Dictionary<string, byte[]>, System.Threading.Tasks.Task<string>) Receive(string receiptTo) {
        var files = new Dictionary<string, byte[]> { ["in.as3"] = Encoding.ASCII.GetBytes("AS3-From: PartnerA\r\nAS3-To: PartnerB\r\nAS3-Version: 1.0\r\n" +
            "Message-ID: <m1@partnera>\r\n" + receiptTo + "Content-Type: application/edi-x12\r\n\r\nISA*00*...~") };
        var (port, commands) = FtpTests.Peer(files);
        var engine = new As3ReceiverEngine(null, new object());
        engine.SetRemoteHost("127.0.0.1"); engine.SetRemotePort(port); engine.SetUser("edi"); engine.SetPassword("secret"); engine.SetTimeout(10); engine.SetLogDirectory(logs);
        engine.Logon();
        engine.ReadRequest("in.as3");
        engine.ParseRequest();
        engine.CreateMDNReceipt("", "", "");
        return (engine, files, commands);
    }

    [Fact]
    public void ReadsARequestAndSendsTheReceiptBack() {
        var (engine, files, commands) = Receive("Disposition-Notification-To: ftp://partnera/mdn\r\n");
        Assert.Equal("ISA*00*...~", Encoding.ASCII.GetString(engine.GetEDIData().K()));
        engine.SendResponse("out.mdn");
        engine.Logoff();
        string mdn = Encoding.ASCII.GetString(files["out.mdn"]);
        Assert.StartsWith("AS3-From: PartnerB\r\nAS3-To: PartnerA\r\n", mdn);
        Assert.Contains("Original-Message-ID: <m1@partnera>\r\nDisposition: automatic-action/MDN-sent-automatically; processed", mdn);
        Assert.Equal("USER edi\nPASS secret\nTYPE I\nPASV\nRETR in.as3\nPASV\nSTOR out.mdn\nQUIT\n", commands.Result);
    }

    [Fact]
    public void NoReceiptIsSentWhenNoneWasAskedFor() {
        var (engine, files, _) = Receive("");
        Assert.Equal(1002, Assert.Throws<EdiEngineException>(() => engine.SendResponse("out.mdn")).U());
        engine.Logoff();
        Assert.False(files.ContainsKey("out.mdn"));
    }
}
