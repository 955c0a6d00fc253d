// Stands in for the IRP activation/registration server that 002 signs in to and registers the device with (absent here):
// one user, one RSA device profile, no feature licence (every capability is answered INVALID), the nodes the device
// registers (given the status NodeStatusOnRegister) and a CA that issues the device certificate of a provisioned node.
// The app finds it by DNS SRV (_irp._tcp.<domain>).
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using IRP.Common;
using IRP.Common.Enumerator;
using IRP.Message;

namespace IrpServer
{
    public sealed class IrpServerStandIn : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Dictionary<string, Node> _nodes = new();
        private readonly Dictionary<string, byte[]> _certificates = new();
        private readonly X509Certificate2 _ca;
        public NodeStatus NodeStatusOnRegister = NodeStatus.PROVISIONED;
        public const string UserId = "alice@corp.test", Password = "secret";

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public IrpServerStandIn(IPEndPoint endPoint)
        {
            _listener = new TcpListener(endPoint);
            using RSA key = RSA.Create(2048);
            var req = new CertificateRequest("CN=Corp Test CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            _ca = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(2));
            _listener.Start();
            Task.Run(Accept);
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = await _listener.AcceptTcpClientAsync(); } catch (Exception) { return; }
                _ = Task.Run(() => Serve(tcp));
            }
        }

        private void Serve(TcpClient tcp)
        {
            using (tcp)
            {
                var stream = tcp.GetStream();
                stream.ReadTimeout = 20000;
                try
                {
                    for (Envelope req; (req = Envelope.Read(stream)) != null;)
                        Answer(req).Write(stream);
                }
                catch (IOException) { }
            }
        }

        private Envelope Answer(Envelope req)
        {
            var ok = new Envelope { Operation = req.Operation };
            lock (_nodes)
            {
                switch (req.Operation)
                {
                    case "Hello":
                        ok.Arguments.Add(new Argument { Name = "Capabilities", Value = ((int)ServerCapabilities.UPA).ToString() });
                        return ok;
                    case "Authenticate":
                        var cred = Envelope.FromXml<Credential>(req.Body);
                        return cred.EntityId == UserId && cred.Passphrase == Password ? ok
                            : new Envelope { Operation = req.Operation, Status = ResponseStatus.ACCESS_FAILURE, Error = "Invalid credentials." };
                    case "GetUser":
                        ok.Body = Envelope.ToXml(new User { Id = UserId, Name = "Alice", EmailAddress = UserId, Organization = "Corp", CountryCode = "NZ" });
                        return ok;
                    case "GetHierarchy":
                        ok.Body = Envelope.ToXml(new Hierarchy { Name = "Corp", ContactName = "Help desk", ContactEmail = "help@corp.test", ContactPhone = "100" });
                        return ok;
                    case "GetProfile":
                        ok.Body = Envelope.ToXml(new List<Profile> { new Profile { HierarchyName = "Corp", ProfileName = "Device RSA", CertType = CertificateType.RSA,
                            RenewalThresholdDays = 30, ValidationThresholdHours = 24, ValidityDays = 365, KeyAlgorithm = "RSA", HashAlgorithm = "SHA256" } });
                        return ok;
                    case "GetEntityCapability":
                        ok.Body = Envelope.ToXml(new EntityCapability { Token = LicenceToken(req["Capability"]) });
                        return ok;
                    case "GetNode":
                        if (!_nodes.TryGetValue(req["Id"], out Node node))
                            return new Envelope { Operation = "NotFound", Status = ResponseStatus.REQUEST_FAILURE, Error = "No such node." };
                        ok.Body = Envelope.ToXml(node);
                        return ok;
                    case "RegisterNode":
                    case "UpdateNode":
                        var n = Envelope.FromXml<Node>(req.Body);
                        n.Status = NodeStatusOnRegister;
                        _nodes[n.Id] = n;
                        if (n.Status == NodeStatus.PROVISIONED)
                            _certificates[n.Id] = Issue(n.Id);
                        return ok;
                    case "GetCertificate":
                        if (!_certificates.TryGetValue(req["Serial"], out byte[] raw))
                            return new Envelope { Operation = "NotFound", Status = ResponseStatus.REQUEST_FAILURE, Error = "No certificate." };
                        ok.Body = Envelope.ToXml(new Certificate { Status = IRP.Common.Enumerator.CertificateStatus.VALID, RawContent = raw });
                        return ok;
                }
            }
            return new Envelope { Operation = req.Operation, Status = ResponseStatus.REQUEST_FAILURE, Error = "Unsupported." };
        }

        /// <summary>
        /// An unsigned JWT carrying the licence information of the capability asked for. This stand-in holds no licence for
        /// any entity: every feature is INVALID, expiring now (the app shows the product unavailable).
        /// </summary>
        private static string LicenceToken(string feature)
        {
            static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string info = $"{{\\\"Feature\\\":\\\"{feature}\\\",\\\"ExpiresOn\\\":\\\"{DateTime.UtcNow:o}\\\",\\\"Status\\\":\\\"INVALID\\\"}}";
            return B64("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + B64($"{{\"LICENSE_INFORMATION\":\"{info}\"}}") + ".";
        }

        private byte[] Issue(string nodeId)
        {
            using RSA key = RSA.Create(2048);
            var req = new CertificateRequest($"CN={nodeId}, E={UserId}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var san = new SubjectAlternativeNameBuilder();
            san.AddEmailAddress(UserId);
            req.CertificateExtensions.Add(san.Build());
            using X509Certificate2 cert = req.Create(_ca, DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddDays(365), RandomNumberGenerator.GetBytes(8));
            return cert.RawData;
        }

        public void Dispose() => _listener.Stop();
    }
}
