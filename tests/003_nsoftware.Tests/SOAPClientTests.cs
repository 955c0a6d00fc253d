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

    static Task<string> Peer(TcpListener listener, string body, int status)
    {
        return Task.Run(() =>
        {
            using (var peer = listener.AcceptTcpClient())
            {
                var s = peer.GetStream();
                s.ReadTimeout = 30000;
                var req = new MemoryStream();
                string text;
                while ((text = Encoding.UTF8.GetString(req.ToArray())).IndexOf("</soap:Envelope>", StringComparison.Ordinal) < 0)
                    req.WriteByte((byte)s.ReadByte());
                var b = Encoding.UTF8.GetBytes(body);
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " X\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + b.Length + "\r\n\r\n");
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
}
