using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using IRP.Common;
using IRP.Common.CustomException;
using IRP.Common.Enumerator;
using IRP.Common.Interface;
using IRP.Message;

namespace IRP
{
	/// <summary>
	/// Absent from the first commit: the IRP client the app talks to its server with, written from its callers in 002.
	/// It connects to the first reachable service record (DNS SRV _irp._tcp.domain), reads the server's greeting with its
	/// capabilities (explicit TLS when the server offers ServerCapabilities.TLS, the server certificate checked by the
	/// trust validation), then exchanges one IRP.Message.Envelope per request.
	/// </summary>
	public class Client
	{
		private const int TIMEOUT_MS = 15000;
		private readonly List<IPEndPoint> _serviceRecords;
		private readonly ITrustValidation _trustValidation;
		private readonly ProtocolVersion _protocolVersion;
		private readonly string _domain;
		private TcpClient _tcp;
		private Stream _stream;
		private bool _authenticated;

		public IPEndPoint ConnectedEndPoint { get; private set; }

		public ServerCapabilities Capabilities { get; private set; }

		public Client(List<IPEndPoint> serviceRecords, ITrustValidation trustValidation, ProtocolVersion protocolVersion, string domain)
		{
			_serviceRecords = serviceRecords;
			_trustValidation = trustValidation;
			_protocolVersion = protocolVersion;
			_domain = domain;
		}

		/// <summary>Connects to the first service record that answers; throws when none does.</summary>
		public void TryConnect()
		{
			Exception last = null;
			foreach (IPEndPoint ep in _serviceRecords)
			{
				try
				{
					var tcp = new TcpClient(ep.AddressFamily) { ReceiveTimeout = TIMEOUT_MS, SendTimeout = TIMEOUT_MS };
					tcp.Connect(ep);
					_tcp = tcp;
					_stream = tcp.GetStream();
					ConnectedEndPoint = ep;
					Envelope hello = Send("Hello", null, ("Version", ((int)_protocolVersion).ToString()), ("Domain", _domain));
					Capabilities = (ServerCapabilities)int.Parse(hello["Capabilities"]);
					if (Capabilities.HasFlag(ServerCapabilities.TLS))
						StartTls();
					return;
				}
				catch (Exception ex)
				{
					last = ex;
					Disconnect();
				}
			}
			throw new IOException($"Unable to connect to any IRP service record of {_domain}.", last);
		}

		private void StartTls()
		{
			Send("StartTls", null);
			var ssl = new SslStream(_stream, false, (s, cert, chain, errors) =>
				cert != null && _trustValidation.ValidateTrust(new X509Certificate2(cert)));
			ssl.AuthenticateAsClient(_domain ?? ConnectedEndPoint.Address.ToString());
			_stream = ssl;
		}

		/// <summary>Authenticates the entity; a refused credential throws InvalidCredentialException.</summary>
		public void Connect(Credential credential)
		{
			try
			{
				Send("Authenticate", Envelope.ToXml(credential));
				_authenticated = true;
			}
			catch (IrpException ex) when (ex.Status == ResponseStatus.ACCESS_FAILURE)
			{
				throw new InvalidCredentialException(ex.OriginalMessage, ex);
			}
		}

		public bool IsAuthenticated() => _authenticated && _tcp != null && _tcp.Connected;

		public void Disconnect()
		{
			_authenticated = false;
			ConnectedEndPoint = null;
			_stream?.Dispose();
			_tcp?.Dispose();
			_stream = null;
			_tcp = null;
		}

		public User GetUser(string userId) =>
			Envelope.FromXml<User>(Send("GetUser", null, ("Id", userId)).Body);

		public Hierarchy GetHierarchy() =>
			Envelope.FromXml<Hierarchy>(Send("GetHierarchy", null).Body);

		public List<Profile> GetProfile(ProfileType profileType) =>
			Envelope.FromXml<List<Profile>>(Send("GetProfile", null, ("Type", profileType.ToString())).Body) ?? new List<Profile>();

		public EntityCapability GetEntityCapability(EntityCapabilities capability, string entityId) =>
			Envelope.FromXml<EntityCapability>(Send("GetEntityCapability", null, ("Capability", capability.ToString()), ("Id", entityId)).Body);

		/// <summary>The node of the device id; ObjectNotFoundException when the server has none.</summary>
		public Node GetNode(string nodeId) =>
			Envelope.FromXml<Node>(Send("GetNode", null, ("Id", nodeId)).Body);

		public void RegisterNode(Node node) => Send("RegisterNode", Envelope.ToXml(node));

		public void UpdateNode(Node node) => Send("UpdateNode", Envelope.ToXml(node));

		public Certificate GetCertificate(string serial, CertificateType certType) =>
			Envelope.FromXml<Certificate>(Send("GetCertificate", null, ("Serial", serial), ("CertType", certType.ToString())).Body);

		public Certificate GetCertificate(DateTime since, string nodeId, string serial, string profileName) =>
			Envelope.FromXml<Certificate>(Send("GetCertificate", null, ("Since", since.ToString("o")), ("Serial", nodeId),
				("CertSerial", serial), ("Profile", profileName)).Body);

		/// <summary>Sends the PEM certificate request of the node for the profile; returns the issued certificate.</summary>
		public Certificate RequestNewCertificate(byte[] csr, string nodeId, string profileName) =>
			Envelope.FromXml<Certificate>(Send("RequestCertificate", Convert.ToBase64String(csr), ("Serial", nodeId), ("Profile", profileName)).Body);

		public List<X509Certificate2> GetCaCertificates(string issuer, bool includeRoot) =>
			(Envelope.FromXml<List<byte[]>>(Send("GetCaCertificates", null, ("Issuer", issuer), ("IncludeRoot", includeRoot.ToString())).Body) ?? new List<byte[]>())
				.Select(b => X509CertificateLoader.LoadCertificate(b)).ToList();

		public OIDCParams GetOidcParameters(bool refresh) =>
			Envelope.FromXml<OIDCParams>(Send("GetOidcParameters", null, ("Refresh", refresh.ToString())).Body);

		/// <summary>One request and its answer; a failure status throws IrpException (ObjectNotFoundException for a missing object).</summary>
		private Envelope Send(string operation, string body, params (string Name, string Value)[] args)
		{
			if (_stream == null)
				throw new InvalidOperationException("IRP client is not connected.");
			var request = new Envelope { Operation = operation, Body = body };
			foreach (var (name, value) in args)
				request.Arguments.Add(new Argument { Name = name, Value = value });
			request.Write(_stream);
			Envelope response = Envelope.Read(_stream) ?? throw new IOException("IRP server closed the connection.");
			if (response.Status == ResponseStatus.SUCCESS)
				return response;
			if (response.Status == ResponseStatus.REQUEST_FAILURE && response.Operation == "NotFound")
				throw new ObjectNotFoundException(response.Error);
			throw new IrpException(response.Status, response.Error);
		}
	}
}
