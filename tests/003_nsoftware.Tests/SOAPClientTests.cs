using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Core;
using SBHTTPSClient;
using Xunit;

// The SOAPClient engine Core.SoapClient (the component creates it; its licence check refuses) against a TCP peer on
// 127.0.0.1 answering one raw HTTP/1.1 exchange. SendMessage reaches TElHTTPSClient.Post, whose PerformRequest starts
// with the refusing CheckLicenseKey, so the test takes SendMessage's steps around it and PerformRequest's after the check.
public class SOAPClientTests
{
    const string Soap11 = "http://schemas.xmlsoap.org/soap/envelope/";

    static Task<string> Peer(TcpListener listener, string body, int status, string type = "text/xml; charset=utf-8", string end = "</soap:Envelope>")
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                var s = peer.GetStream();
                s.ReadTimeout = 30000;
                var req = new MemoryStream();
                string text;
                while ((text = Encoding.UTF8.GetString(req.ToArray())).IndexOf(end, StringComparison.Ordinal) < 0)
                    req.WriteByte((byte)s.ReadByte());
                var b = Encoding.UTF8.GetBytes(body);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Type: " + type + "\r\nContent-Length: " + b.Length + "\r\n\r\n");
                s.Write(head, 0, head.Length);
                s.Write(b, 0, b.Length);
                return text;
            }
        });
    }

    static void Send(SoapClient engine, string url)
    {
        var request = new MemoryStream();
        engine.WriteRequestToStream(request);
        engine.BeginSession();
        TElHTTPSClient client = engine.FClient;
        client.SocketTimeout = 30000;
        client.OutputStream = new MemoryStream();
        engine.ApplyContentType();
        try
        {
            client.FDataStreams.Add(new SBStreams.TElDataStream(request.ToArray()));
            client.RequestParameters.ContentLength = request.Length;
            client.FRequestMethod = 2;
            client.ResetConnectionComplete();
            client.InitiateRequest(2, url);
            client.InitBeforeSending();
            client.Open();
            client.FConnStage = TSBHTTPClientConnStage.csRequest;
            Assert.Equal(0, client.PerformExchange());
            engine.ProcessReply();
        }
        finally
        {
            engine.StartSession();
            client.Close(true);
            client.OutputStream = null;
        }
    }

    [Fact]
    public void CallAndFaultThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/svc";
            var engine = new SoapClient(null, null);
            engine.SetSoapVersion(1);
            engine.SetSoapAction("urn:calc#Add");
            engine.SetInputBytes(Encoding.UTF8.GetBytes("<Add xmlns=\"urn:calc\"><a>2</a><b>3</b></Add>"));
            var peer = Peer(listener, "<soap:Envelope xmlns:soap=\"" + Soap11 + "\"><soap:Body><AddResponse xmlns=\"urn:calc\"><r>5</r></AddResponse></soap:Body></soap:Envelope>", 200);
            Send(engine, url);
            string req = peer.Result;
            Assert.StartsWith("POST /svc HTTP/1.1\r\n", req);
            Assert.Contains("SOAPAction: urn:calc#Add\r\n", req);
            Assert.Contains("Content-Type: text/xml; charset=utf-8\r\n", req);
            Assert.Contains("<soap:Envelope xmlns:soap=\"" + Soap11 + "\"><soap:Body", req);
            Assert.Contains("<Add xmlns=\"urn:calc\"><a>2</a><b>3</b></Add></soap:Body></soap:Envelope>", req);
            Assert.Equal("AddResponse", engine.GetOperationName());
            Assert.Equal("5", engine.GetOperationText());

            // Error path: a SOAP 1.1 fault in a 500 answer raises with the fault's code and string.
            peer = Peer(listener, "<soap:Envelope xmlns:soap=\"" + Soap11 + "\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>bad operand</faultstring></soap:Fault></soap:Body></soap:Envelope>", 500);
            var e = Assert.ThrowsAny<Exception>(() => Send(engine, url));
            Assert.Contains("code: soap:Client, message: bad operand", e.Message);
            Assert.Equal("soap:Client", engine.GetFaultCode());
            Assert.Equal("bad operand", engine.GetFaultString());

            // The public call stops at the HTTP client's refusing licence check.
            e = Assert.ThrowsAny<Exception>(() => engine.SendMessage(url));
            Assert.Contains("Failed to send the message", e.Message);
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);
        }
        finally
        {
            listener.Stop();
        }
    }

    // SendMessageWithAttachments builds the root and attachment parts and hands them to the intercept before
    // TElHTTPSClient.PostMultipart, which queues them and stops at PerformRequest's refusing licence check; the
    // intercept takes PostMultipart with the same arguments and PerformRequest's steps after the check, then ProcessReply.
    class Sink : ISupercoreEvents
    {
        public SoapClient Engine;
        public string Url;
        public void FireSupercoreIntercept(int OpId, string Id, object Obj)
        {
            if (Id != "SOAPClient.BeforeSendMessageWithAttachments.HTTPMultipartWriterList")
                return;
            TElHTTPSClient client = Engine.FClient;
            Assert.Throws<SBBaseClasses.EElLicenseError>(() => client.PostMultipart(Url, SBHTTPSCommon.TSBHTTPMultipartMode.hmpRelated, "<env>", "", "text/xml", (SBHTTPSCommon.TElHTTPMultipartWriterList)Obj));
            client.SocketTimeout = 30000;
            client.FRequestMethod = 2;
            client.ResetConnectionComplete();
            client.InitiateRequest(2, Url);
            client.InitBeforeSending();
            client.Open();
            client.FConnStage = TSBHTTPClientConnStage.csRequest;
            Assert.Equal(0, client.PerformExchange());
            Engine.ProcessReply();
        }
    }

    [Fact]
    public void AttachmentsThroughEngine()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var sink = new Sink { Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/svc" };
            var engine = sink.Engine = new SoapClient(sink, null);
            engine.SetSoapVersion(1);
            engine.SetInputBytes(Encoding.UTF8.GetBytes("<Put xmlns=\"urn:st\"/>"));
            engine.SetAttachmentBytes(new byte[] { 0, 1, 0xFF, 13, 10, 45 });
            engine.AttachmentContentId = "<att1>";
            engine.AttachmentContentType = "application/octet-stream";
            string env = "<soap:Envelope xmlns:soap=\"" + Soap11 + "\"><soap:Body><PutResponse xmlns=\"urn:st\"/></soap:Body></soap:Envelope>";
            var peer = Peer(listener, "--r\r\nContent-Type: text/xml\r\n\r\n" + env + "\r\n--r\r\nContent-Disposition: attachment; filename=\"a.bin\"\r\n\r\n\u00ff\r\n--r--\r\n", 200, "multipart/related; type=\"text/xml\"; boundary=r", "--\r\n");
            var e = Assert.ThrowsAny<Exception>(() => engine.SendMessageWithAttachments(sink.Url, "<env>"));
            Assert.IsType<SBBaseClasses.EElLicenseError>(e.InnerException);
            string req = peer.Result;
            Assert.Contains("Content-Type: multipart/related; boundary=---------------------------114781935816962; start=\"<env>\"; type=\"text/xml\"\r\n", req);
            Assert.Contains("\r\nContent-Type: text/xml; charset=utf-8\r\nContent-ID: <env>\r\nContent-Transfer-Encoding: 8bit\r\n\r\n<soap:Envelope", req);
            Assert.Contains("<Put xmlns=\"urn:st\"/></soap:Body></soap:Envelope>\r\n-----------------------------114781935816962\r\nContent-Type: application/octet-stream\r\nContent-ID: <att1>\r\n\r\n\u0000\u0001", req);
            Assert.Equal(env, Encoding.UTF8.GetString(engine.GetResponseBytes()));
            Assert.Equal("PutResponse", engine.GetOperationName());
            Assert.Equal("a.bin", engine.AttachmentFilename);
            Assert.Equal(new byte[] { 0xC3, 0xBF }, engine.GetAttachmentResponseBytes());

            // Error path: a multipart reply without the root envelope part is refused (its raw body kept).
            peer = Peer(listener, "--r--\r\n", 200, "multipart/related; boundary=r", "--\r\n");
            e = Assert.ThrowsAny<Exception>(() => engine.SendMessageWithAttachments(sink.Url, "<env>"));
            Assert.IsType<SBHTTPSCommon.EElHTTPSContentError>(e.InnerException);
            Assert.Equal("--r--\r\n", Encoding.UTF8.GetString(engine.GetResponseBytes()));
        }
        finally
        {
            listener.Stop();
        }
    }
}
